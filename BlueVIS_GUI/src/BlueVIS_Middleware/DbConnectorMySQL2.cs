/*
 * Stores and reads users, rights, roles, sensor groups, sensors, measurements and sensor values in
 * MySQL through the MySqlConnector library. Each read or write opens its own short-lived
 * connection from a connection string fixed in the constructor, runs one command and maps the
 * reader rows into the program's objects. Most statement text comes from the *Query methods.
 * ExecuteSQL runs any statement whose rows are not needed, and it logs and swallows failures.
 * Writes that must learn a new auto-increment key append SELECT LAST_INSERT_ID() and copy that
 * value into the caller's object. Construction runs InitDB, so tables and seed rows exist before
 * any other method is called.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using static BlueVIS_Middleware.Rights;

namespace BlueVIS_Middleware
{
    #region internal methods

    /// <summary>
    /// MySQL implementation of DbConnector. Every method that opens a connection disposes it before
    /// returning. The only instance state is the connection string, so the class never holds an
    /// open connection between calls. Connection pooling, which MySqlConnector enables unless the
    /// connection string turns it off, keeps this per-call pattern cheap.
    /// </summary>
    class DbConnectorMySQL2 : DbConnector
    {
        /// <summary>
        /// Resolved once per type from the logger's service provider. It is used only for warnings
        /// from ExecuteSQL and from the insert/update paths that catch exceptions.
        /// </summary>
        private static ILog<DbConnectorMySQL2> Log { get; } = LogProvider.GetLogger().GetService<ILog<DbConnectorMySQL2>>();
        /// <summary>
        /// Set once in the constructor and never changed. Every `new MySqlConnection` in this class
        /// uses it, so all calls reach the same server, database and user.
        /// </summary>
        readonly string _connectionString;
        /// <summary>
        /// Constructor For Database MySQL.
        /// </summary>
        public DbConnectorMySQL2()
        {
            // Builds the connection string from the Configuration singleton. Port is parsed with
            // the invariant culture, so a non-numeric or negative DBPort throws from uint.Parse
            // and the instance is never created. SslMode None and AllowPublicKeyRetrieval are
            // passed to the server handshake unchanged.
            _connectionString = new MySqlConnectionStringBuilder()
            {
                Server = Configuration.GetInstance().DBServer,
                Port = uint.Parse(Configuration.GetInstance().DBPort, CultureInfo.InvariantCulture),
                UserID = Configuration.GetInstance().DBUser,
                Password = Configuration.GetInstance().DBPassword,
                Database = Configuration.GetInstance().DBName,
                SslMode = MySqlSslMode.None,
                AllowPublicKeyRetrieval = true,
            }.ConnectionString;
            // ConnectDB only returns true here. InitDB therefore does the real work: every new
            // instance re-runs the whole schema creation and seeding sequence against the server.
            ConnectDB();
            InitDB();
        }

        /// <summary>
        /// ADO.NET does not need any connection before read / write (using does-construct does it)
        /// </summary>
        /// <returns></returns>
        protected override bool ConnectDB()
        {
            // Returns true without opening anything, because each operation creates and disposes
            // its own MySqlConnection inside a using block.
            return true;
        }

        // ADO.NET does no need any open or closed connection
        protected override bool CloseConnection()
        {
            // No connection outlives a single method call, so there is nothing to close and the
            // method always reports success.
            return true;
        }

        /// <summary>
        /// Execute SQL statement in reader mode. It reads all rows.
        /// </summary>
        /// <param name="commandText"></param>
        protected override bool ExecuteSQL(string commandText)
        {
            // Whitespace-only or empty text is skipped and still reports true. A null commandText
            // throws NullReferenceException from Trim before the try block, so that exception
            // reaches the caller.
            if (commandText.Trim().Length > 0)
            {
                // Any exception from opening, executing or reading is caught and logged together
                // with the full statement text. Callers therefore never see a database failure
                // from this path.
                try
                {
                    using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                    {
                        dbConn.Open();
                        using (var cmd = new MySqlConnector.MySqlCommand(commandText, dbConn))
                        {
                            // ExecuteReader is used even for statements that return no rows, so
                            // batches ending in a SELECT (for example LAST_INSERT_ID) are also
                            // accepted. The empty loop reads and discards every row of the first
                            // result.
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                }
                            }
                        }

                        // Redundant with the using block's dispose, but harmless. The connection
                        // returns to the pool either way.
                        dbConn.Close();
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning("Unexpected Exception, commandText: " + commandText, ex);
                }
            }

            // Always true, whether the statement ran, failed or was skipped. A caller cannot tell
            // from this value that anything went wrong.
            return true;
        }

        /// <summary>
        /// Writes one row per right with REPLACE, so an existing row with the same idRights is
        /// deleted and rewritten with the current name and description. Every ExecuteSQL result is
        /// ignored, and the method always returns true.
        /// </summary>
        internal override bool WriteRightsToDB()
        {

            string query;
            // Keys come from RightsName and are used to index RightsID and RightsDescription. All
            // three dictionaries must share the same keys, or the indexer throws
            // KeyNotFoundException.
            foreach (var item in Rights.RightsName)
            {
                query = "REPLACE INTO Rights (idRights, Name, Description) SELECT " + Utilities.QuoteString(Rights.RightsID[item.Key].ToString()) + ", " + Utilities.QuoteString(item.Value) + ", " + Utilities.QuoteString(Rights.RightsDescription[item.Key]) + " ;";
                ExecuteSQL(query);
            }

            return true;
        }

        /// <summary>
        /// Looks up an active user whose stored password column equals the given password exactly.
        /// The password is compared as passed in; nothing here transforms it. Name and password are
        /// sent as command parameters, not spliced into the statement text.
        /// </summary>
        internal override User CheckUserLogin(string username, string password)
        {
            // Placeholder returned when no active row matches: every text field is empty and the
            // flag argument is true. Callers must recognise this object as a failed login, because
            // no exception or null is returned.
            User foundUser = new User("", "", "", "", "", "", "", "", "", "", "", true);
            string sql_statement_to_perform = "SELECT * FROM EvteRex_User WHERE UserName = @User AND UserPassword = @Password AND is_active = 1";
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    cmd.Parameters.AddWithValue("User", username);
                    cmd.Parameters.AddWithValue("Password", password);
                    using (var reader = cmd.ExecuteReader())
                    {
                        // If several active rows share the same name and password, each replaces
                        // the previous one, so the last row read is returned.
                        while (reader.Read())
                        {
                            // The id column is converted through its string form. A user id such
                            // as 7 arrives as "7" and becomes the int 7.
                            int userID = Convert.ToInt32(reader["idEvteRex_User"]?.ToString() ?? "");
                            string userName = (string)reader["UserName"];
                            string userPassword = (string)reader["UserPassword"];
                            string firstName = (string)reader["FirstName"];
                            string lastName = (string)reader["LastName"];
                            string street = (string)reader["Street"];
                            string houseNumber = (string)reader["Housenumber"];
                            string postcode = (string)reader["postcode"];
                            string city = (string)reader["city"];
                            string phone = (string)reader["phone"];
                            string mobile = (string)reader["mobile"];
                            string email = (string)reader["email"];
                            bool isActive = Convert.ToBoolean(reader["is_active"]);
                            foundUser = new User(userID, userName, userPassword, firstName, lastName, street, houseNumber, postcode, city, phone, mobile, email, isActive);
                        }
                    }

                }
            }

            return foundUser;
        }

        internal override bool DeleteGroup(Group @group)
        {
            // The result of ExecuteSQL is ignored, so the method always returns true even when the
            // delete fails and is only logged.
            ExecuteSQL(DeleteGroupQuery(group));
            return true;
        }

        /// <summary>
        /// Returns one User per row of GetAllUserFromDBQuery in reader order. Inactive users are
        /// included if that query returns them, because is_active is only copied into each User. An
        /// empty table gives an empty list, not null.
        /// </summary>
        internal override List<User> GetAllUserFromDB()
        {
            List<User> Users = new List<User>();
            string sql_statement_to_perform = GetAllUserFromDBQuery();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int userID = Convert.ToInt32(reader["idEvteRex_User"]);
                            string userPassword = (string)reader["UserPassword"];
                            string userName = (string)reader["UserName"];
                            string firstName = (string)reader["FirstName"];
                            string lastName = (string)reader["LastName"];
                            string street = (string)reader["Street"];
                            string houseNumber = (string)reader["Housenumber"];
                            string postcode = (string)reader["postcode"];
                            string city = (string)reader["city"];
                            string phone = (string)reader["phone"];
                            string mobile = (string)reader["mobile"];
                            string email = (string)reader["email"];
                            bool isActive = Convert.ToBoolean(reader["is_active"]);
                            Users.Add(new User(userID, userName, userPassword, firstName, lastName, street, houseNumber, postcode, city, phone, mobile, email, isActive));
                        }
                    }

                }
            }

            return Users;
        }

        /// <summary>
        /// Maps each group id that contains the sensor to whether the sensor is a favourite there:
        /// isFavorite 1 gives true, any other number gives false. The same group id appearing twice
        /// in the result makes Dictionary.Add throw ArgumentException.
        /// </summary>
        internal override Dictionary<int, bool> GetGroupIDsForSensor(Sensor sensor)
        {
            Dictionary<int, bool> groupIDs = new Dictionary<int, bool>();
            string sql_statement_to_perform = GetGroupIDsForSensorQuery(sensor);
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            groupIDs.Add(Convert.ToInt32(reader["SensorGroup_idSensorGroup"]), Convert.ToInt32(reader["isFavorite"]) == 1);
                        }
                    }

                }
            }

            return groupIDs;
        }

        /// <summary>
        /// Runs the same query as GetGroupIDsForSensor and reads its Color column instead. Both
        /// methods return the same group ids as keys, and a duplicate group id throws from Add here
        /// too.
        /// </summary>
        internal override Dictionary<int, string> GetGroupColorsForSensor(Sensor sensor)
        {
            Dictionary<int, string> groupIDs = new Dictionary<int, string>();
            string sql_statement_to_perform = GetGroupIDsForSensorQuery(sensor);
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            groupIDs.Add(Convert.ToInt32(reader["SensorGroup_idSensorGroup"]), (string)reader["Color"]);
                        }
                    }

                }
            }

            return groupIDs;
        }

        /// <summary>
        /// Builds Group objects from name, Typ and idSensorGroup only. Sensor membership is not
        /// loaded here and has to be read separately, for example through GetGroupIDsForSensor.
        /// </summary>
        internal override List<Group> GetGroupsFromDB()
        {
            List<Group> Groups = new List<Group>();
            string sql_statement_to_perform = GetGroupsFromDBQuery();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string name = (string)reader["Name"];
                            int groupID = Convert.ToInt32(reader["idSensorGroup"]);
                            string typ = (string)reader["Typ"];
                            Groups.Add(new Group(name, typ, groupID));
                        }
                    }

                }
            }

            return Groups;
        }

        /// <summary>
        /// Returns dictionary of all Measurings with ID and name.
        /// </summary>
        /// <param name="groupID"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        internal override Dictionary<int, string> GetMeasuringFromGroup(int groupID, int state)
        {

            // Keys are idMeasurings values, so each measuring appears once. Which rows qualify for
            // groupID and state is decided entirely by GetMeasuringFromGroupQuery.
            var measurings = new Dictionary<int, string>();
            string sql_statement_to_perform = GetMeasuringFromGroupQuery(groupID, state);
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            measurings.Add(Convert.ToInt32(reader["idMeasurings"]), (string)reader["Name"]);
                        }
                    }

                }
            }
            return measurings;
        }

        /// <summary>
        /// Returns the raw idRights numbers produced by GetRightFromUserQuery. A right reachable
        /// through two of the user's roles appears twice if that query does not remove duplicates.
        /// </summary>
        internal override List<int> GetRightFromUser(int userID)
        {
            List<int> userRights = new List<int>();
            string sql_statement_to_perform = GetRightFromUserQuery(userID);
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            userRights.Add(Convert.ToInt32(reader["idRights"]));
                        }
                    }

                }
            }
            return userRights;
        }

        /// <summary>
        /// Groups the RolesRights rows by role: outer key is the role id, inner key is the right,
        /// value is the isSet flag. For example, rows (right 3, role 1, isSet 1) and (right 4, role
        /// 1, isSet 0) become {1: {right3: true, right4: false}}.
        /// </summary>
        internal override Dictionary<int, Dictionary<Rights.ListOfRights, bool>> GetRightsPerRole()
        {
            Dictionary<int, Dictionary<Rights.ListOfRights, bool>> rolesDictionary = new Dictionary<int, Dictionary<Rights.ListOfRights, bool>>();
            string sql_statement_to_perform = GetRightsPerRoleQuery();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            int idRight = Convert.ToInt32(reader["idRights"]);
                            int roleId = Convert.ToInt32(reader["idRole"]);
                            bool isSet = false;
                            // Only the exact value 1 counts as set. Any other number, such as 2,
                            // is stored as false.
                            if (Convert.ToInt32(reader["isSet"]) == 1)
                            {
                                isSet = true;
                            }

                            // This dictionary is allocated for every row but only kept when the
                            // row is the first one seen for its role. For later rows of the same
                            // role it is discarded.
                            Dictionary<Rights.ListOfRights, bool> right = new Dictionary<Rights.ListOfRights, bool>();
                            // Reverse lookup from the numeric id to the right key. If no entry has
                            // that value, FirstOrDefault returns the default key, so unknown ids
                            // all map to that default right and can collide on Add.
                            var rId = Rights.RightsID.FirstOrDefault(x => x.Value == idRight).Key;


                            if (rolesDictionary.ContainsKey(roleId))
                            {
                                // A role listing the same right twice makes Add throw
                                // ArgumentException and ends the whole read.
                                rolesDictionary[roleId].Add(rId, isSet);
                            }
                            else
                            {
                                right.Add(rId, isSet);
                                rolesDictionary.Add(roleId, right);
                            }


                        }
                    }

                }
            }
            return rolesDictionary;
        }

        /// <summary>
        /// Maps idRoles to a two-element array holding Name at index 0 and Description at index 1.
        /// A NULL Description fails the string cast, because Description is a nullable column in
        /// InitDB's Roles table.
        /// </summary>
        internal override Dictionary<int, string[]> GetRoles()
        {
            Dictionary<int, string[]> Roles = new Dictionary<int, string[]>();
            string sql_statement_to_perform = GetRolesQuery();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            Roles.Add(Convert.ToInt32(reader["idRoles"]), new string[] { (string)reader["Name"], (string)reader["Description"] });
                        }
                    }

                }
            }

            return Roles;
        }

        /// <summary>
        /// Returns the role ids assigned to the user, in reader order, as produced by
        /// GetRolesFromUserQuery. A user with no roles gets an empty list.
        /// </summary>
        internal override List<int> GetRolesFromUser(int userID)
        {
            List<int> userRoles = new List<int>();
            string sql_statement_to_perform = GetRolesFromUserQuery(userID);
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            userRoles.Add(Convert.ToInt32(reader["idRole"]));
                        }
                    }

                }
            }
            return userRoles;
        }

        /// <summary>
        /// Same rows as GetRightsPerRole, grouped the other way: outer key is the right, inner key
        /// is the role id. A row for right 3 with roles 1 and 2 gives {right3: {1: isSet, 2:
        /// isSet}}. The same reverse lookup and duplicate-key rules apply.
        /// </summary>
        internal override Dictionary<Rights.ListOfRights, Dictionary<int, bool>> GetRolesPerRight()
        {
            Dictionary<Rights.ListOfRights, Dictionary<int, bool>> rightsDictionary = new Dictionary<Rights.ListOfRights, Dictionary<int, bool>>();
            string sql_statement_to_perform = GetRightsPerRoleQuery();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            int idRight = Convert.ToInt32(reader["idRights"]);
                            int roleId = Convert.ToInt32(reader["idRole"]);
                            bool isSet = false;
                            if (Convert.ToInt32(reader["isSet"]) == 1)
                            {
                                isSet = true;
                            }

                            Dictionary<int, bool> roles = new Dictionary<int, bool>();
                            var rId = Rights.RightsID.FirstOrDefault(x => x.Value == idRight).Key;
                            if (rightsDictionary.ContainsKey(rId))
                            {
                                rightsDictionary[rId].Add(roleId, isSet);
                            }
                            else
                            {
                                roles.Add(roleId, isSet);
                                rightsDictionary.Add(rId, roles);
                            }
                        }
                    }

                }
            }
            return rightsDictionary;
        }

        /// <summary>
        /// Builds one BindableDynamicDictionary per right for a bindable grid. Name, Description
        /// and ID describe the right, and one dynamic member per role name holds that role's isSet
        /// flag. GetRightsPerRoleQuery must also return a nameRole column for this method to work.
        /// </summary>
        internal override Dictionary<Rights.ListOfRights, BindableDynamicDictionary> GetRolesPerRightDynamic()
        {

            Dictionary<Rights.ListOfRights, BindableDynamicDictionary> rigthsDictionary = new Dictionary<Rights.ListOfRights, BindableDynamicDictionary>();
            string sql_statement_to_perform = GetRightsPerRoleQuery();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();

                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {

                            int idRight = Convert.ToInt32(reader["idRights"]);
                            int roleId = Convert.ToInt32(reader["idRole"]);
                            string roleName = (string)reader["nameRole"];

                            bool isSet = false;
                            if (Convert.ToInt32(reader["isSet"]) == 1)
                            {
                                isSet = true;
                            }

                            // Allocated for every row but never used in this method.
                            Dictionary<int, bool> roles = new Dictionary<int, bool>();
                            var rId = Rights.RightsID.FirstOrDefault(x => x.Value == idRight).Key;
                            if (rigthsDictionary.ContainsKey(rId))
                            {
                                // The indexer assignment overwrites, so a repeated role name for
                                // the same right keeps the last flag instead of throwing as Add
                                // does in GetRolesPerRight.
                                rigthsDictionary[rId][roleName] = isSet;
                            }
                            else
                            {
                                // The first row for a right creates its entry and fills the fixed
                                // properties from the static Rights tables. Rights.RightsName and
                                // RightsDescription must contain rId, or the indexer throws.
                                rigthsDictionary.Add(rId, new BindableDynamicDictionary());
                                rigthsDictionary[rId].Name = Rights.RightsName[rId];
                                rigthsDictionary[rId].Description = Rights.RightsDescription[rId];
                                // ID keeps the numeric database id, not the key.
                                // InsertUpdateRolesRights later writes it back as Rights_idRights.
                                rigthsDictionary[rId].ID = idRight;
                                rigthsDictionary[rId][roleName] = isSet;
                            }
                        }
                    }

                }
            }
            return rigthsDictionary;
        }

        /// <summary>
        /// Maps every row of GetSensorsFromDBQuery to a Sensor. The Fermenter column fills the
        /// position argument, and the minimum and maximum become doubles.
        /// </summary>
        internal override List<Sensor> GetSensorsFromDB()
        {
            List<Sensor> Sensors = new List<Sensor>();
            string sql_statement_to_perform = GetSensorsFromDBQuery();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            int sensorID = Convert.ToInt32(reader["idSensor"]);
                            string name = (string)reader["Name"];
                            string element = (string)reader["Element"];
                            string unit = (string)reader["Unit"];
                            double minValue = Convert.ToDouble(reader["myMinValue"]);
                            double maxValue = Convert.ToDouble(reader["myMaxValue"]);
                            string position = (string)reader["Fermenter"];
                            string sensorType = (string)reader["Sensor_Type"];
                            string serial = (string)reader["Serial"];
                            string color = (string)reader["Color"];
                            // New Sensor objects start with current value 0 and the literal state
                            // text "state". Live values are not loaded here; ReadValuesForSensor
                            // reads them from SensorValues.
                            Sensors.Add(new Sensor(sensorID, name, 0, unit, minValue, maxValue, position, "state", sensorType, element, serial, color));
                        }
                    }
                }
            }

            return Sensors;
        }

        /// <summary>
        /// Return start and stop time of measuring with the key "timestart" and "timestop"
        /// </summary>
        /// <param name="measuringID"></param>
        /// <returns></returns>
        internal override Dictionary<string, DateTime> GetValuesForMeasuring(int measuringID)
        {
            // Converts stored numeric times with Utilities.GetDateTime. A NULL timestop means the
            // measuring is still running, so the current time from Utilities.GetDateTimeNow stands
            // in as its end.
            var returnValue = new Dictionary<string, DateTime>();
            string sql_statement_to_perform = GetValuesForMeasuringQuery(measuringID);
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();

                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            DateTime start = Utilities.GetDateTime(Convert.ToDouble(reader["timestart"]));
                            DateTime stop = Utilities.GetDateTimeNow();
                            if (reader["timestop"] != System.DBNull.Value)
                            {
                                stop = Utilities.GetDateTime(Convert.ToDouble(reader["timestop"]));
                            }
                            // Add expects at most one row. A second row for the same measuringID
                            // would make Add throw because the "timestart" key already exists. No
                            // row gives an empty dictionary.
                            returnValue.Add("timestart", start);
                            returnValue.Add("timestop", stop);
                        }
                    }
                }
            }
            return returnValue;
        }

        internal override bool InsertAlarm(Alert _alert)
        {

            // ExecuteSQL catches every exception itself, so the catch below only sees a
            // MySqlException raised while InsertAlarmQuery builds the statement.
            try
            {
                string query = InsertAlarmQuery(_alert);
                ExecuteSQL(query);
                return true;
            }
            catch (MySqlException ex)
            {
                Log.Warning("Error - 0000 DB5.3, _dbConnector.InsertAlarm(alert), $alert.Min: {_alert.MinValue} alert.Max: {_alert.MaxValue}  alert.Value: {_alert.Value} alert.AffectedSemsor.ID: {_alert.AffectedSensor.ID}", ex);
                return false;
            }
        }

        /// <summary>
        /// Inserts a new measuring when measuringId is negative, otherwise updates the existing
        /// one. Returns the new auto-increment id from LAST_INSERT_ID, or the given measuringId.
        /// new_ID stays -1 if the insert batch returns no row.
        /// </summary>
        internal override int InsertMeasuring(string name, int measuringId, int groupID, int userID, int state)
        {
            int new_ID = -1;
            // The appended SELECT runs in the same batch and session as the INSERT, which
            // LAST_INSERT_ID needs. It is appended on the update path too, but that value is then
            // ignored.
            string sql_statement_to_perform = InsertMeasuringQuery(name, measuringId, groupID, userID, state) + "SELECT LAST_INSERT_ID();";
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            //Last Inserted ID
                            new_ID = Convert.ToInt32(reader[0]?.ToString() ?? "");
                        }
                    }

                    // For updates the caller's id is returned unchanged. For inserts the id read
                    // back is returned; for example, measuringId -1 with a new row numbered 42
                    // returns 42.
                    return measuringId < 0 ? new_ID : measuringId;
                }
            }
        }

        /// <summary>
        /// Negative measuringId builds an INSERT that opens a measuring: timestart is the current
        /// UTC timestamp and timestop is NULL. Otherwise it builds two UPDATE statements that close
        /// the measuring with a UTC timestop and then set its state, both in one batch.
        /// </summary>
        internal override string InsertMeasuringQuery(string name, int measuringId, int groupID, int userID, int state)
        {
            string query = "";
            // The sign of measuringId alone selects the branch. Id 0 is treated as an existing row
            // and produces the UPDATE batch.
            if (measuringId < 0)
            {   // Insert query
                query += "INSERT INTO Measurings(EvteRex_User_idEvteRex_User, SensorGroup_idSensorGroup, timestart, Name, timestop, state) VALUES(";
                query += Utilities.QuoteString(userID.ToString()) + ", ";
                query += Utilities.QuoteString(groupID.ToString()) + ", ";
                query += Utilities.GetTimestamp(DateTime.UtcNow) + ", ";
                query += Utilities.QuoteString(name) + ", ";
                query += "NULL, ";
                query += Utilities.QuoteString(state.ToString());
                query += ");";
            }
            else
            {   // Update query
                query = "UPDATE Measurings SET timestop=" + Utilities.QuoteString(Utilities.GetTimestamp(DateTime.UtcNow)) + " WHERE idMeasurings = " + Utilities.QuoteString(measuringId.ToString()) + ";";
                query = query + "UPDATE Measurings SET state=" + Utilities.QuoteString(state.ToString()) + " WHERE idMeasurings = " + Utilities.QuoteString(measuringId.ToString()) + ";";
            }
            return query;
        }

        /// <summary>
        /// Writes the whole rights table in one multi-row REPLACE statement. It is the batched form
        /// of WriteRightsToDB, and InitDB uses it on every start.
        /// </summary>
        internal override bool InsertRights()
        {
            ExecuteSQL(InsertRightsQuery());
            return true;
        }

        internal override string InsertRightsQuery()
        {
            string query = "";
            // REPLACE keyed on idRights rewrites names and descriptions of existing rights and
            // adds new ones. Rows whose ids are no longer in RightsID are left untouched.
            query = query + "REPLACE INTO Rights (idRights, Name, Description) VALUES ";
            int counter = 0;
            foreach (var key in RightsID.Keys)
            {
                query = query + "(";
                query = query + Utilities.QuoteString(RightsID[key].ToString()) + ", ";
                query = query + Utilities.QuoteString(RightsName[key]) + ", ";
                query = query + Utilities.QuoteString(RightsDescription[key]) + " ";
                query = query + ")";
                counter++;
                // The counter adds a comma between tuples but not after the last one. For three
                // rights the text becomes VALUES (..), (..), (..); and with no keys nothing
                // follows VALUES before the semicolon.
                if (counter != RightsID.Keys.Count) query = query + ", ";
            }
            query = query + ";";
            return query;
        }

        //this is a Insert-Update-MySQL-Statement
        internal override bool InsertRolesFromUser(int userID, List<int> userRoleIDs)
        {
            // Runs whatever batch InsertRolesFromUserQuery builds; this method does not clear the
            // user's existing roles. The result is ignored and the method always returns true.
            ExecuteSQL(InsertRolesFromUserQuery(userID, userRoleIDs));
            return true;
        }

        //this is a Insert-Update-MySQL-Statement
        internal override bool InsertSensorValue(List<Sensor> sensors)
        {
            // Writes all given sensors' values through the one statement built by
            // InsertSensorValueQuery, so the whole list succeeds or fails together as a single
            // ExecuteSQL call.
            ExecuteSQL(InsertSensorValueQuery(sensors));
            return true;
        }

        //this is a Insert-Update-MySQL-Statement
        /// <summary>
        /// It inserts the current value of one (!) sensor into the MySQL-Table SensorValues.
        /// </summary>
        /// <param name="sensor">A sensor with a new CurrentValue.</param>
        /// <returns></returns>
        internal override bool InsertSensorValue(Sensor sensor)
        {
            // Same as the list overload but for one sensor. A failure is logged inside ExecuteSQL
            // and still returns true.
            ExecuteSQL(InsertSensorValueQuery(sensor));
            return true;
        }

        /// <summary>
        /// Makes sure the group row exists and that group.ID holds its database id, then writes one
        /// Sensor_SensorGroup link per sensor in group.Sensors. Linking comes after the id is
        /// resolved because every link row stores group.ID. It always returns true.
        /// </summary>
        internal override bool InsertUpdateGroup(Group group)
        {
            try
            {
                // A non-negative ID is trusted as an existing row and goes straight to the update
                // statement without a lookup.
                if (group.ID >= 0)
                {
                    ExecuteSQL(InsertUpdateGroupQuery(group));
                }
                else
                {
                    // A negative ID first looks for an existing group with the same name. If
                    // found, that row's id is adopted instead of inserting a duplicate; when
                    // several rows share the name, the last one read wins.
                    bool isinside = false;
                    string sql_statement_to_perform = "SELECT * FROM SensorGroup WHERE Name = @Name";
                    using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                    {
                        dbConn.Open();
                        using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                        {
                            cmd.Parameters.AddWithValue("@Name", group.Name);
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    group.ID = Convert.ToInt32(reader["idSensorGroup"]);
                                    isinside = true;
                                }
                            }
                        }
                    }
                    if (isinside)
                    {
                        ExecuteSQL(InsertUpdateGroupQuery(group));
                    }
                    else
                    {
                        // No group with that name exists, so the insert is sent with SELECT
                        // LAST_INSERT_ID() in the same batch. The new key is written back into
                        // group.ID.
                        sql_statement_to_perform = InsertUpdateGroupQuery(group) + "SELECT LAST_INSERT_ID();";
                        using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                        {
                            dbConn.Open();
                            using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                            {
                                using (var reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        //Last Inserted ID
                                        var idGroup = Convert.ToInt32(reader[0]?.ToString() ?? "");
                                        group.ID = idGroup;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure while resolving or writing the group is only logged. Sensor linking
                // below still runs, possibly with a group.ID that is still negative.
                Log.Warning("Error - 0000 DB7a, $InsertUpdateGroup ", ex);
            }


            // Each sensor is linked on its own, so one failing link is logged and the remaining
            // sensors are still processed.
            foreach (var item in group.Sensors)
            {
                try
                {
                    // InsertSensorToGroupQuery queries the database itself before returning the
                    // statement. It runs one lookup per sensor in addition to the write.
                    ExecuteSQL(InsertSensorToGroupQuery(group.ID, item));
                }
                catch (Exception ex)
                {
                    Log.Warning("Error - 0000 DB7b, $InsertUpdateGroup: insertSensortoGroup:", ex);
                }
            }
            return true;
        }

        internal override bool RemoveSensorFromGroup(int idSensor, int idGroup)
        {
            ExecuteSQL(RemoveSensorFromGroupQuery(idSensor, idGroup));
            return true;
        }

        /// <summary>
        /// Deletes the link rows between one sensor and one group. With no matching link the DELETE
        /// affects nothing and nothing reports it.
        /// </summary>
        internal string RemoveSensorFromGroupQuery(int idSensor, int idGroup)
        {
            return "DELETE FROM sensor_sensorgroup WHERE Sensor_idSensor = " + Utilities.QuoteString(idSensor.ToString()) + " AND SensorGroup_idSensorGroup = " + Utilities.QuoteString(idGroup.ToString()) + ";";
        }

        internal override bool InsertUpdateRole(string Name, string Description, int id = -1)
        {
            // Which row is written, and how a negative id is handled, is decided entirely by
            // InsertRoleQuery. The result is ignored and the method always returns true.
            ExecuteSQL(InsertRoleQuery(Name, Description, id));
            return true;
        }


        /// <summary>
        /// Saves the role-by-right grid built by GetRolesPerRightDynamic. Each item is one right,
        /// and each of its dynamic members is a role name with a bool flag. Role names are first
        /// mapped to idRoles, then each (right, role) pair is written as one RolesRights row.
        /// </summary>
        internal override bool InsertUpdateRolesRights(List<BindableDynamicDictionary> list)
        {

            Dictionary<string, int> roleIDs = new Dictionary<string, int>();

            string sql_statement_to_perform = GetRolesQuery();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Role names are the keys. Two roles with the same name make Add throw
                            // before anything is written.
                            roleIDs.Add((string)reader["Name"], Convert.ToInt32(reader["idRoles"]));
                        }
                    }

                }
            }

            foreach (var item in list)
            {


                int rightID = item.ID;
                // Every dynamic member name must be an existing role name and every value a bool.
                // Otherwise roleIDs[role] throws KeyNotFoundException or the cast throws
                // InvalidCastException, and writing stops partway.
                foreach (string role in item.GetDynamicMemberNames())
                {
                    int isSet;
                    // The bool is stored as 1 or 0 because isSet is an unsigned integer column in
                    // RolesRights.
                    if ((bool)item[role])
                    {
                        isSet = 1;
                    }
                    else
                    {
                        isSet = 0;
                    }
                    int roleID = roleIDs[role];
                    string values = Utilities.QuoteString(rightID.ToString()) + ", " + Utilities.QuoteString(roleID.ToString()) + ", " + Utilities.QuoteString(isSet.ToString());

                    // Stays -1 when no row exists for this right and role. The last matching row
                    // wins if there are several.
                    int rolesRightsID = -1;
                    sql_statement_to_perform = "SELECT idRolesRights FROM RolesRights WHERE Rights_idRights = " + Utilities.QuoteString(rightID.ToString()) + " AND Roles_idRoles = " + Utilities.QuoteString(roleID.ToString()) + ";";
                    using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                    {
                        dbConn.Open();
                        using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                        {
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    rolesRightsID = Convert.ToInt32(reader["idRolesRights"]);
                                }
                            }
                        }
                    }

                    if (rolesRightsID > 0)
                    {
                        // Passing the existing idRolesRights makes REPLACE overwrite that same
                        // row, so the pair keeps its primary key instead of gaining a duplicate.
                        string query = "REPLACE INTO RolesRights (idRolesRights, Rights_idRights, Roles_idRoles, isSet) values(" + Utilities.QuoteString(rolesRightsID.ToString()) + ", " + values + "); ";
                        ExecuteSQL(query);
                    }
                    else
                    {
                        // Without an id, REPLACE can only match on the auto-increment primary key,
                        // so it always inserts a new row.
                        string query = "REPLACE INTO RolesRights (Rights_idRights, Roles_idRoles, isSet) values(" + values + "); ";
                        ExecuteSQL(query);
                    }
                }

            }



            return true;
        }

        /// <summary>
        /// Resolves the sensor's database id and then writes it, updating an existing row or
        /// inserting a new one and copying the new key into sensor.ID. A sensor with a negative ID
        /// is first matched by Name plus Element. Errors are only logged, and the method always
        /// returns true.
        /// </summary>
        internal override bool InsertUpdateSensor(Sensor sensor)
        {
            try
            {
                if (sensor.ID < 0)
                {
                    // Holds the looked-up idSensor, not a serial number. It stays -1 when no
                    // sensor has this Name and Element, which sends the code down the insert path
                    // below.
                    int Serial = -1;
                    string sql_statement_to_perform = "SELECT idSensor from sensor WHERE Name=@Name AND Element=@Element;";
                    using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                    {
                        dbConn.Open();
                        using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                        {
                            cmd.Parameters.AddWithValue("@Name", sensor.Name);
                            cmd.Parameters.AddWithValue("@Element", sensor.Element);
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    //LastID
                                    Serial = Convert.ToInt32(reader[0]?.ToString() ?? "");
                                }
                            }
                        }
                    }
                    sensor.ID = Serial;
                }

                try
                {
                    // A non-negative ID, either given or found by the lookup, means the row
                    // already exists and only needs updating.
                    if (sensor.ID >= 0)
                    {
                        ExecuteSQL(InsertUpdateSensorQuery(sensor));
                    }
                    else
                    {
                        // Insert and LAST_INSERT_ID run in one batch on one connection, because
                        // LAST_INSERT_ID is per session.
                        string sql_statement_to_perform = InsertUpdateSensorQuery(sensor) + "SELECT LAST_INSERT_ID();";
                        using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                        {
                            dbConn.Open();

                            using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                            {
                                using (var reader = cmd.ExecuteReader())
                                {
                                    while (reader.Read())
                                    {
                                        //Last Inserted ID
                                        var idSensor = Convert.ToInt32(reader[0]?.ToString() ?? "");
                                        sensor.ID = idSensor;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures of the write step are logged as DB5.2 and failures of the lookup as
                    // DB5.1, so the log shows which stage failed for Name.Element.
                    Log.Warning("Error - 0000 DB5.2," + sensor.Name + "." + sensor.Element, ex);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Error - 0000 DB5.1," + sensor.Name + "." + sensor.Element, ex);
            }
            return true;
        }

        /// <summary>
        /// Existing users (UserID 0 or more) are written through ExecuteSQL, which reads and
        /// discards the appended LAST_INSERT_ID. New users run the same batch directly so the
        /// generated key can be copied into user.UserID.
        /// </summary>
        internal override bool InsertUpdateUser(User user)
        {
            if (user.UserID >= 0)
            {
                // Any failure here is only logged by ExecuteSQL. On the new-user path below
                // nothing is caught, so database exceptions reach the caller.
                ExecuteSQL(InsertUpdateUserQuery(user, false) + "SELECT LAST_INSERT_ID();");
            }
            else
            {
                string sql_statement_to_perform = InsertUpdateUserQuery(user, false) + "SELECT LAST_INSERT_ID();";
                using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                {
                    dbConn.Open();
                    using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                //Last Inserted ID
                                var idUser = Convert.ToInt32(reader[0]?.ToString() ?? "");
                                user.UserID = idUser;
                            }
                        }
                    }
                }
            }

            return true;
        }

        internal override bool MarkSensorsDead(int ID)
        {
            // Which sensors change and how is defined entirely by MarkSensorsDeadQuery. The result
            // is ignored and the method always returns true.
            ExecuteSQL(MarkSensorsDeadQuery(ID));
            return true;
        }


        /// <summary>
        /// Reads values for several sensors over one shared connection, one command per sensor id.
        /// Each reader is disposed before the next command runs, because a MySQL connection allows
        /// only one open reader. A repeated id in sensorID makes the outer Add throw.
        /// </summary>
        internal override Dictionary<int, Dictionary<DateTime, double>> ReadValuesForSensor(int[] sensorID, double from, double to = -1)
        {

            var _SensorData = new Dictionary<int, Dictionary<DateTime, double>>();
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();

                foreach (var ID in sensorID)
                {
                    var m_SensorData = new Dictionary<DateTime, double>();
                    using (var cmd = new MySqlConnector.MySqlCommand(ReadValuesForSensorQuery(ID, from, to), dbConn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {

                            while (reader.Read())
                            {
                                // Unlike the single-sensor overloads, these times are not
                                // converted to local time, so callers get the value exactly as
                                // Utilities.GetDateTime returns it.
                                var myTime = Utilities.GetDateTime(Convert.ToDouble(reader["myTime"]));
                                double myValue = Convert.ToDouble(reader["Value"]);
                                // Only the first value for a timestamp is kept. Later rows with
                                // the same myTime are dropped instead of throwing.
                                if (!m_SensorData.Keys.Contains(myTime)) { m_SensorData.Add(myTime, myValue); }
                            }
                        }


                    }
                    _SensorData.Add(ID, m_SensorData);
                }
            }
            return _SensorData;
        }

        /// <summary>
        /// Reads one sensor's values between two numeric times. The default to of -1 is passed on
        /// unchanged to ReadValuesForSensorQuery, which decides what it means.
        /// </summary>
        internal override Dictionary<DateTime, double> ReadValuesForSensor(int sensorID, double from, double to = -1)
        {

            var m_SensorData = new Dictionary<DateTime, double>();
            string sql_statement_to_perform = ReadValuesForSensorQuery(sensorID, from, to);
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();

                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            var myTime = Utilities.GetDateTime(Convert.ToDouble(reader["myTime"]));
                            // Results are keyed by local time, and duplicates are checked after
                            // the conversion. Two stored times that map to the same local time
                            // therefore keep only the first value.
                            myTime = myTime.ToLocalTime();
                            double myValue = Convert.ToDouble(reader["Value"]);
                            if (!m_SensorData.Keys.Contains(myTime)) { m_SensorData.Add(myTime, myValue); }
                        }
                    }
                }
            }
            return m_SensorData;
        }


        /// <summary>
        /// DateTime overload of the single-sensor read. Here myTime must come back as text that
        /// DateTime.Parse can read with the current culture, unlike the numeric column that the
        /// other overloads convert.
        /// </summary>
        internal override Dictionary<DateTime, double> ReadValuesForSensor(int sensorID, DateTime from, DateTime to)
        {

            var m_SensorData = new Dictionary<DateTime, double>();
            string sql_statement_to_perform = ReadValuesForSensorQuery(sensorID, from, to);
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();

                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {

                        while (reader.Read())
                        {
                            // Parsing uses the current thread culture. The same stored text can
                            // parse differently, or fail, on machines with other regional
                            // settings.
                            DateTime myTime = DateTime.Parse((string)reader["myTime"]);
                            myTime = myTime.ToLocalTime();
                            double myValue = Convert.ToDouble(reader["Value"]);
                            if (!m_SensorData.Keys.Contains(myTime)) { m_SensorData.Add(myTime, myValue); }
                        }
                    }
                }
            }
            return m_SensorData;
        }

        internal override bool RemoveRolesFromUser(User user)
        {
            // Deletes the user's role links through RemoveRolesFromUserQeury. It is commonly
            // paired with InsertRolesFromUser to replace a user's roles, since that method only
            // adds.
            ExecuteSQL(RemoveRolesFromUserQeury(user.UserID));
            return true;
        }

        internal override bool RemoveSensorsFromGroup(Group group)
        {
            // Removes all sensor links of the group by id only. The group row itself stays;
            // DeleteGroup removes that.
            ExecuteSQL(RemoveSensorsFromGroupQeury(group.ID));
            return true;
        }

        // ADO.NET no need to  close
        internal override bool CloseDB()
        {
            return true;
        }

        //this is a Insert-Update-MySQL-Statement
        internal override string InsertSensorToGroupQuery(int groupID, Sensor sensor)
        {
            // Builds an insert or replace statement for one sensor-to-group link, running a lookup
            // first. If a Sensor_SensorGroup row already exists, its id is reused so REPLACE
            // rewrites that row; otherwise a plain INSERT adds a new one. The returned text is run
            // by the caller.
            int sensorId = Convert.ToInt32(sensor.ID);

            int isFavorite = 0;
            // The favourite flag is per group and stored as 1 or 0 in the unsigned isFavorite
            // column.
            if (sensor.GetIsFavoriteInGroup(groupID)) isFavorite = 1;

            int id = -1;
            string sql_statement_to_perform = "(SELECT idSensor_SensorGroup FROM Sensor_SensorGroup WHERE SensorGroup_idSensorGroup = " + Utilities.QuoteString(groupID.ToString()) + " AND Sensor_idSensor = " + Utilities.QuoteString(sensorId.ToString()) + ");";
            using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
            {
                dbConn.Open();
                using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                {
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // When several link rows exist for this pair, the last one read is the
                            // one rewritten.
                            id = Convert.ToInt32(reader["idSensor_SensorGroup"]);
                        }
                    }
                }
            }

            if (id < 0)
            {
                // The new-link and existing-link branches pass true and false respectively as
                // GetColor's second argument. Otherwise the two statements differ only in the
                // explicit id.
                return "INSERT INTO Sensor_SensorGroup (SensorGroup_idSensorGroup, Sensor_Name, Sensor_idSensor, isFavorite, Color) values (" + Utilities.QuoteString(groupID.ToString()) + ", " + Utilities.QuoteString(sensor.Name) + ", " + Utilities.QuoteString(sensorId.ToString()) + ", " + Utilities.QuoteString(isFavorite.ToString()) + ", " + Utilities.QuoteString(sensor.GetColor(groupID, true)) + ");";
            }
            else
            {
                return "REPLACE INTO Sensor_SensorGroup (idSensor_SensorGroup, SensorGroup_idSensorGroup, Sensor_Name, Sensor_idSensor, isFavorite, Color) values (" + Utilities.QuoteString(id.ToString()) + ", " + Utilities.QuoteString(groupID.ToString()) + ", " + Utilities.QuoteString(sensor.Name) + ", " + Utilities.QuoteString(sensorId.ToString()) + ", " + Utilities.QuoteString(isFavorite.ToString()) + ", " + Utilities.QuoteString(sensor.GetColor(groupID, false)) + ");";
            }
        }

        /// <summary>
        /// Creates every table with CREATE TABLE IF NOT EXISTS, so repeated starts do not alter
        /// existing tables or data. It then seeds the default user, the rights, the Admin and User
        /// roles and their default RolesRights rows. Every statement goes through ExecuteSQL, so a
        /// failing step is logged and the rest still run.
        /// </summary>
        protected override bool InitDB()
        {


            string create_table_command = "CREATE TABLE IF NOT EXISTS SensorGroup (idSensorGroup INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, Name VARCHAR(500) NOT NULL, Typ VARCHAR(500) NOT NULL, PRIMARY KEY(idSensorGroup));";
            ExecuteSQL(create_table_command);


            create_table_command = "CREATE TABLE IF NOT EXISTS Sensor (idSensor INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, Name VARCHAR(500) NOT NULL, Element VARCHAR(500) NOT NULL,  Unit VARCHAR(500), Fermenter VARCHAR(500), myMinValue Float, myMaxValue FLOAT, Position VARCHAR(500), Sensor_Type VARCHAR(500), Status VARCHAR(500) NOT NULL, Serial VARCHAR(2000) NOT NULL, Color VARCHAR(500) NOT NULL, PRIMARY KEY(idSensor));";
            ExecuteSQL(create_table_command);


            // SensorValues stores myTime as BIGINT with indexes on myTime and (myTime,
            // Sensor_idSensor), which serve the time-range reads in ReadValuesForSensor.
            create_table_command = "CREATE TABLE IF NOT EXISTS SensorValues (idSensorValues INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, Sensor_Name VARCHAR(500) NOT NULL, Element VARCHAR(500) NOT NULL,  Sensor_idSensor INTEGER UNSIGNED NOT NULL, myTime BIGINT(13) NOT NULL, Value DOUBLE PRECISION NOT NULL, timezone VARCHAR(100), PRIMARY KEY(idSensorValues), INDEX SensorValues_FKIndex1(Sensor_idSensor, Sensor_Name), INDEX SensorValues_myTime(myTime), INDEX SensorValues_myTime2(myTime, Sensor_idSensor) );";
            ExecuteSQL(create_table_command);


            string create_table_command2 = "CREATE TABLE IF NOT EXISTS Sensor_SensorGroup (idSensor_SensorGroup INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, SensorGroup_idSensorGroup INTEGER UNSIGNED NOT NULL, Sensor_Name VARCHAR(500) NOT NULL, Sensor_idSensor INTEGER UNSIGNED NOT NULL,isFavorite  INTEGER UNSIGNED NOT NULL, Color VARCHAR(500) NOT NULL, PRIMARY KEY(idSensor_SensorGroup), INDEX Sensor_SensorGroup_FKIndex1(SensorGroup_idSensorGroup), INDEX Sensor_SensorGroup_FKIndex2(Sensor_idSensor, Sensor_Name));";
            ExecuteSQL(create_table_command2);


            create_table_command = "CREATE TABLE IF NOT EXISTS Alarm (idAlarm INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, Sensor_idSensor INTEGER UNSIGNED NOT NULL, AlarmType VARCHAR(500) NOT NULL, Value FLOAT NULL, myMinValue FLOAT NULL, myMaxValue FLOAT NULL, SollValue FLOAT NULL, myTime VARCHAR(2000) NOT NULL, Fermenter VARCHAR(500) NULL, PRIMARY KEY(idAlarm), INDEX Alarm_FKIndex1(Sensor_idSensor) );";
            ExecuteSQL(create_table_command);


            string create_table_EvteRexUser = "CREATE TABLE IF NOT EXISTS EvteRex_User ( idEvteRex_User INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, UserPassword VARCHAR(500) NOT NULL, UserName VARCHAR(500) NOT NULL, FirstName VARCHAR(500) NULL, LastName VARCHAR(500) NULL, Street VARCHAR(500) NULL, Housenumber VARCHAR(500) NULL, postcode VARCHAR(500) NULL, city VARCHAR(500) NULL, phone VARCHAR(500), mobile VARCHAR(500), email VARCHAR(500), is_active INTEGER UNSIGNED NOT NULL, PRIMARY KEY(idEvteRex_User));";
            ExecuteSQL(create_table_EvteRexUser);


            string create_table_RightType = "CREATE TABLE IF NOT EXISTS Rights (idRights INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, Name VARCHAR(500) NOT NULL, Description VARCHAR(2000) NULL, PRIMARY KEY(idRights));";
            ExecuteSQL(create_table_RightType);


            string create_table_UserRoleType = "CREATE TABLE IF NOT EXISTS Roles (idRoles INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, Name VARCHAR(500) NOT NULL, Description VARCHAR(2000) NULL, PRIMARY KEY(idRoles));";
            ExecuteSQL(create_table_UserRoleType);


            string create_table_RightsUserRoles = "CREATE TABLE IF NOT EXISTS RolesRights (idRolesRights INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, Rights_idRights INTEGER UNSIGNED NOT NULL, Roles_idRoles INTEGER UNSIGNED NOT NULL, isSet INTEGER UNSIGNED NOT NULL, PRIMARY KEY(idRolesRights), INDEX RolesRights_FKIndex1(Roles_idRoles), INDEX RolesRights_FKIndex2(Rights_idRights));";
            ExecuteSQL(create_table_RightsUserRoles);


            string create_table_UserRoles = "CREATE TABLE IF NOT EXISTS UserRoles (idUserRoles INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, Roles_idRoles INTEGER UNSIGNED NOT NULL, EvteRex_User_idEvteRex_User INTEGER UNSIGNED NOT NULL, PRIMARY KEY(idUserRoles), INDEX UserRoles_FKIndex1(EvteRex_User_idEvteRex_User), INDEX UserRoles_FKIndex2(Roles_idRoles));";
            ExecuteSQL(create_table_UserRoles);


            string create_table_Sensor_User_Group = "CREATE TABLE IF NOT EXISTS UserGroups (idUserGroups INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, SensorGroup_idSensorGroup INTEGER UNSIGNED NOT NULL, EvteRex_User_idEvteRex_User INTEGER UNSIGNED NOT NULL, PRIMARY KEY(idUserGroups), INDEX UserGroups_FKIndex1(EvteRex_User_idEvteRex_User), INDEX UserGroups_FKIndex2(SensorGroup_idSensorGroup));";
            ExecuteSQL(create_table_Sensor_User_Group);


            string create_table_ChangeLog = "CREATE TABLE IF NOT EXISTS ChangeLog (idChangeLog INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, EvteRex_User_idEvteRex_User INTEGER UNSIGNED NOT NULL, myTime VARCHAR(2000) NOT NULL, TableName VARCHAR(500) NOT NULL, ColumnName VARCHAR(500) NOT NULL, PRIMARY KEY(idChangeLog), INDEX ChangeLog_FKIndex1(EvteRex_User_idEvteRex_User));";
            ExecuteSQL(create_table_ChangeLog);


            string create_table_Configuration_Chart = "CREATE TABLE IF NOT EXISTS Configuration_Chart (idConfiguration_Chart INTEGER UNSIGNED NOT NULL AUTO_INCREMENT,  UserGroups_idUserGroups INTEGER UNSIGNED NOT NULL,  Sensor_SensorGroup_idSensor_SensorGroup INTEGER UNSIGNED NOT NULL,  conf_key VARCHAR(500) NOT NULL,  conf_value VARCHAR(500) NOT NULL,  PRIMARY KEY(idConfiguration_Chart),  INDEX Configuration_Chart_FKIndex1(Sensor_SensorGroup_idSensor_SensorGroup),  INDEX Configuration_Chart_FKIndex2(UserGroups_idUserGroups));";
            ExecuteSQL(create_table_Configuration_Chart);


            // timestart and timestop are unsigned integers. This matches the timestamps written by
            // InsertMeasuringQuery and the NULL timestop that GetValuesForMeasuring treats as
            // still running.
            string create_table_Measurings = "CREATE TABLE IF NOT EXISTS Measurings (idMeasurings INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, EvteRex_User_idEvteRex_User INTEGER UNSIGNED NOT NULL,  SensorGroup_idSensorGroup INTEGER UNSIGNED NOT NULL,  timestart INTEGER UNSIGNED NULL,  Name VARCHAR(500) NULL,  timestop INTEGER UNSIGNED NULL,  state INTEGER UNSIGNED NULL,  PRIMARY KEY(idMeasurings),  INDEX StartStopTimes_FKIndex1(SensorGroup_idSensorGroup),  INDEX StartStopTimes_FKIndex2(EvteRex_User_idEvteRex_User)); ";
            ExecuteSQL(create_table_Measurings);




            // The WHERE NOT EXISTS guard inserts user id 1 only when no such row exists, so an
            // existing user 1, including one with a changed password, is never overwritten on
            // startup.
            string insert_default_user = "INSERT INTO EvteRex_User (idEvteRex_User, UserPassword, UserName, FirstName, LastName, Street, Housenumber, postcode, city, phone, mobile, email, is_active) ";
            insert_default_user += "SELECT ";
            insert_default_user += "'1', ";
            // The password literal goes through Utilities.EncryptPassword before storage, so the
            // column holds that function's output and not the plain text.
            insert_default_user += Utilities.QuoteString(Utilities.EncryptPassword("admin")) + ", ";
            insert_default_user += "'admin', ";
            insert_default_user += "'FirstNameAdministrator', ";
            insert_default_user += "'LastNameAdministrator', ";
            insert_default_user += "'StreetAdministrator', ";
            insert_default_user += "'HousenumberAdministrator', ";
            insert_default_user += "'postcodeAdministrator', ";
            insert_default_user += "'cityAdministrator', ";
            insert_default_user += "'phoneAdministrator', ";
            insert_default_user += "'mobileAdministrator', ";
            insert_default_user += "'emailAdministrator', ";
            insert_default_user += "'1' ";
            insert_default_user += "WHERE NOT EXISTS(SELECT * FROM EvteRex_User WHERE idEvteRex_User = 1);";
            ExecuteSQL(insert_default_user);

            //RightTypes
            InsertRights();


            //Create Admin UserType
            string insert_defaulttype = "REPLACE INTO Roles (idRoles, Name, Description) VALUES (";
            // REPLACE with fixed ids 1 and 2 rewrites the Admin and User roles on every start. Any
            // edits to their names or descriptions are reset, while other roles are left alone.
            insert_defaulttype += "'1', ";
            insert_defaulttype += "'Admin', ";
            insert_defaulttype += "'Administrator Description');";
            ExecuteSQL(insert_defaulttype);

            //Create User UserType
            insert_defaulttype = "REPLACE INTO Roles (idRoles, Name, Description) VALUES (";
            insert_defaulttype += "'2', ";
            insert_defaulttype += "'User', ";
            insert_defaulttype += "'User Description');";
            ExecuteSQL(insert_defaulttype);

            //Insert RightTypes Admin
            foreach (var item in Rights.RightsID.Keys)
            {

                // Stays -1 unless role 1 already has a RolesRights row for this right. The check
                // runs once per right, so a new right gains exactly one default row.
                int id = -1;
                //check for missing Rights for Admin
                string sql_statement_to_perform = "SELECT * FROM RolesRights WHERE Roles_idRoles = 1 AND Rights_idRights = " + Utilities.QuoteString(Rights.RightsID[item].ToString()) + ";";
                using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                {
                    dbConn.Open();
                    using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                id = Convert.ToInt32(reader["idRolesRights"]);
                            }
                        }
                    }
                }

                if (id < 0)
                {
                    // Missing rights are granted to Admin with isSet 1. Existing rows are skipped,
                    // so flags changed through InsertUpdateRolesRights survive a restart.
                    string query = "REPLACE INTO RolesRights (Rights_idRights, Roles_idRoles, isSet) SELECT " + Utilities.QuoteString(Rights.RightsID[item].ToString()) + ", 1, 1; ";
                    ExecuteSQL(query);
                }
            }

            //Insert RightTypes User
            foreach (var item in Rights.RightsID.Keys)
            {

                // Same existence check as for Admin, repeated for role 2.
                int id = -1;
                //check for missing Rights for User
                string sql_statement_to_perform = "SELECT * FROM RolesRights WHERE Roles_idRoles = 2 AND Rights_idRights = " + Utilities.QuoteString(Rights.RightsID[item].ToString()) + ";";
                using (var dbConn = new MySqlConnector.MySqlConnection(_connectionString))
                {
                    dbConn.Open();
                    using (var cmd = new MySqlConnector.MySqlCommand(sql_statement_to_perform, dbConn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                id = Convert.ToInt32(reader["idRolesRights"]);
                            }
                        }
                    }
                }

                if (id < 0)
                {
                    // Missing rights are added for the User role with isSet 0. New rights
                    // therefore start denied for User and granted for Admin.
                    string query = "REPLACE INTO RolesRights (Rights_idRights, Roles_idRoles, isSet) SELECT " + Utilities.QuoteString(Rights.RightsID[item].ToString()) + ", 2, 0; ";
                    ExecuteSQL(query);
                }
            }

            // Always returns true, even if some steps failed and were only logged by ExecuteSQL.
            return true;
        }
    }

    #endregion
}
