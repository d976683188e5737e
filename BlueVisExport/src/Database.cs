/*
 * Reads fermenters, sensors and sensor values from a MySQL database whose connection settings come
 * from the application settings. Each public method opens its own connection from the shared
 * builder, runs a query text from the inherited Queries helpers, maps the rows into objects and
 * closes the connection, so calls need no particular order. GetValuesFromSensor also fills the
 * sensor's time dictionaries that CSV building reads later. Errors while listing fermenters or
 * sensors are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using EvteRexLogger;
using BlueVisExport.Properties;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;

namespace BlueVisExport
{
    public class Database : Queries
    {
        private static ILog<Database> Log { get; } = LogProvider.GetLogger().GetService<ILog<Database>>();

        private MySqlConnectionStringBuilder ConnectionStringBuilder { get; }

        public Database()
        {
            // Settings are read once here, and every connection below uses this builder's
            // ConnectionString.
            ConnectionStringBuilder = new MySqlConnectionStringBuilder
            {
                Database          = Settings.Default.dbDatabase,
                UserID            = Settings.Default.dbUser,
                Password          = Settings.Default.dbPassword,
                Port              = Settings.Default.dbPort,
                Server            = Settings.Default.dbServer,
                SslMode           = MySqlSslMode.None,
                AllowPublicKeyRetrieval = true
            };
        }

        /// <summary>
        /// Returns the sensors of the given fermenters in list order, with one query and one
        /// connection per fermenter. A fermenter named exactly "unassigned" selects sensors whose
        /// Fermenter column is empty. An empty input gives an empty list, and a failure on any
        /// fermenter is rethrown, so sensors already read are lost.
        /// </summary>
        public List<Sensor> GetSensorList(List<Fermenter> fermenterList)
        {
            var sensorList = new List<Sensor>();

            foreach (var fermenter in fermenterList)
            {
                try
                {
                    string query;

                    if (fermenter.Name.Equals("unassigned"))
                    {
                        query = GetSensorListQueryUnassigned();
                    }
                    else
                    {
                        query = GetSensorListQuery(fermenter);
                    }

                    using (var conn = new MySqlConnection(ConnectionStringBuilder.ConnectionString))
                    {
                        conn.Open();

                        using var comm = new MySqlCommand(query, conn);
                        using var reader = comm.ExecuteReader();
                        while (reader.Read())
                        {
                            sensorList.Add(new Sensor(reader.GetString("Fermenter"), reader.GetString("Name"), reader.GetString("Element"), reader.GetString("Unit"), reader.GetUInt32("idSensor").ToString(), reader.GetString("Serial")));
                        }
                        reader.Close();
                        conn.Close();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex.Message, ex);
                    throw;
                }
            }

            return sensorList;
        }

        /// <summary>
        /// Returns one sensor's values strictly between from and to as "time;value;;" lines. It
        /// also records each time text in the sensor's DateToValue and UtcToLocal dictionaries.
        /// </summary>
        public List<string> GetValuesFromSensor(Sensor sensor, DateTime from, DateTime to, TimeSpan timezone)
        {
            var sensorValues = new List<string>();

            using (var conn = new MySqlConnection(ConnectionStringBuilder.ConnectionString))
            {
                conn.Open();

                // before executing query reset MySQL timezone to UTC
                using (MySqlCommand resetTimezoneCommand = new MySqlCommand("SET time_zone = '+00:00'; ", conn))
                {
                    // This runs on the same connection as the value query because the session time
                    // zone decides how from_unixtime renders myTime.
                    resetTimezoneCommand.ExecuteNonQuery();
                }

                using var comm = new MySqlCommand(GetSensorValueQuery(sensor, from, to, timezone), conn);
                using var reader = comm.ExecuteReader();
                while (reader.Read())
                {
                    // localTime holds the myTime column, rendered as UTC, and utcTime holds the
                    // offset-shifted column. Both are formatted in the current culture, and those
                    // strings later serve as CSV row keys.
                    var localTime = reader.GetDateTime("myTime").ToString();
                    var utcTime = reader.GetDateTime("localTime").ToString();
                    var value = reader.GetDouble("Value").ToString();

                    sensorValues.Add(localTime + ";" + value + ";;");

                    // If the same time text comes back again, the first value stays in the
                    // dictionaries and the later one is only logged, but the returned list keeps
                    // both lines.
                    if (!sensor.DateToValue.ContainsKey(localTime))
                    {
                        sensor.DateToValue.Add(localTime, value);
                        sensor.UtcToLocal.Add(localTime, utcTime);
                    }
                    else
                    {
                        Log.Information($"myTime >{localTime}< already exists for sensor {sensor.Id}::{sensor.Name}.{sensor.Element} New Value = {value}");
                    }
                }

                conn.Close();
            }

            return sensorValues;
        }

        /// <summary>
        /// Returns each distinct non-empty Fermenter name, so "unassigned" never appears here.
        /// </summary>
        public List<Fermenter> GetFermenterList()
        {
            var fermenterList = new List<Fermenter>();

            try
            {
                using (var conn = new MySqlConnection(ConnectionStringBuilder.ConnectionString))
                {
                    conn.Open();

                    using var comm = new MySqlCommand(GetReactorsQuery(), conn);
                    using var reader = comm.ExecuteReader();
                    while (reader.Read())
                    {
                        fermenterList.Add(new Fermenter(reader.GetString("Fermenter")));
                    }

                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                throw;
            }

            return fermenterList;
        }
    }

    [Serializable]
    internal class DatabaseException : Exception
    {
        public DatabaseException()
        {
        }

        public DatabaseException(string message) : base(message)
        {
        }

        public DatabaseException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DatabaseException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
