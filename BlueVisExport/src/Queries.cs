/*
 * Builds the SQL texts the database class runs: sensors per fermenter, distinct fermenter names,
 * group names and one sensor's values in a time window.
 */
using System;
using System.Linq;
using System.Timers;
using MySqlConnector;

namespace BlueVisExport
{
    public class Queries
    {
        public static string GetSensorListQuery(Fermenter fermenter)
        {
            // The name is escaped before it is quoted; null becomes empty, which matches the
            // unassigned query.
            return "select * from sensor where `Fermenter`='" + MySqlHelper.EscapeString(fermenter.Name ?? string.Empty) + "';";
        }

        public static string GetSensorListQueryUnassigned()
        {
            return "SELECT * FROM sensor WHERE `Fermenter`='';";
        }

        public static string GetSensorValueQuery(Sensor sensor, DateTime from, DateTime to, TimeSpan timezone)
        {
            // myTime is stored as Unix seconds, and the second column adds the offset in seconds
            // before conversion, e.g. +7200 for +02:00.
            string fromUnixTime = $"from_unixtime(`myTime`) as 'myTime'," +
                                  $"from_unixtime(`myTime`+{(int)timezone.TotalSeconds}) as 'localTime', ";

            // Both bounds are exclusive. DateTime values reach Unix seconds through
            // DateTimeOffset, which treats non-UTC kinds as machine-local time.
            string query = "select "+ fromUnixTime + "`Value` from sensorvalues where `Sensor_idSensor`= " + sensor.Id + " " +
                           $"and `myTime`>{((DateTimeOffset)from).ToUnixTimeSeconds()} " +
                           $"and `myTime`<{((DateTimeOffset)to).ToUnixTimeSeconds()};";
            return query;
        }

        public static string GetReactorsQuery()
        {
            return "select distinct `Fermenter` from sensor where `Fermenter`<>''";
        }

        public static string GetGroupsQuery()
        {
            return "SELECT distinct `Name` FROM sensorgroup WHERE `Typ`='group'";
        }
    }
}
