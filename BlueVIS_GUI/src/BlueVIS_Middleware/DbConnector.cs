/*
 * Defines the abstract database layer for sensors, sensor groups, users, roles, rights, alarms and
 * measurings, and builds the SQL text that concrete subclasses run. Subclasses supply the
 * connection, ExecuteSQL and the abstract read/write operations, and the virtual *Query methods
 * here produce the statements those operations need. InitDB creates every table if it is absent,
 * seeds user 1, calls InsertRights, resets roles 1 and 2, and adds any missing role-right rows, so
 * it has to run before the other operations can find their tables. Values reach the SQL through
 * Utilities.QuoteString or as bare integers. Several builders replace commas with dots so numbers
 * formatted under a comma-decimal culture still form valid SQL literals.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using Microsoft.Extensions.DependencyInjection;

namespace BlueVIS_Middleware
{
    /// <summary>
    /// Holds no logic of its own for connecting. Most abstract operations have a matching builder
    /// below that produces their SQL text, for example MarkSensorsDead and MarkSensorsDeadQuery, or
    /// InsertUpdateGroup and InsertUpdateGroupQuery.
    /// </summary>
    public abstract class DbConnector
    {
        /// <summary>
        /// No member of this class reads or writes these two fields. They are protected so that
        /// subclasses can keep their connection details on the shared base.
        /// </summary>
        protected string connectionString;
        protected SqlConnection sqlConnection;

        abstract protected bool ConnectDB();
        /// <summary>
        /// The logger is resolved once for the type from the EvteRexLogger service provider. Within
        /// this class, only the list overload of InsertSensorValueQuery writes to it.
        /// </summary>
        private static EvteRexLogger.ILog<DbConnector> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<DbConnector>>();

        internal abstract bool CloseDB();

        #region sensor

        internal abstract bool InsertUpdateSensor(Sensor sensor);
        internal abstract bool MarkSensorsDead(int ID);

        internal abstract bool InsertSensorValue(Sensor sensor);
        internal abstract bool InsertSensorValue(List<Sensor> sensors);

        /// <summary>
        /// The double overloads take to = -1 to mean that there is no upper bound, which matches
        /// the default in ReadValuesForSensorQuery.
        /// </summary>
        internal abstract Dictionary<DateTime, double> ReadValuesForSensor(int sensorID, double from, double to = -1);
        internal abstract Dictionary<DateTime, double> ReadValuesForSensor(int sensorID, DateTime from, DateTime to);
        internal abstract Dictionary<int, Dictionary<DateTime, double>> ReadValuesForSensor(int[] sensorID, double from, double to = -1);

        #endregion

        #region group

        internal abstract bool InsertUpdateGroup(Group group);

        internal abstract List<Sensor> GetSensorsFromDB();

        internal abstract List<Group> GetGroupsFromDB();
        internal abstract bool RemoveSensorsFromGroup(Group group);
        internal abstract bool DeleteGroup(Group group);
        internal abstract Dictionary<int, string> GetGroupColorsForSensor(Sensor sensor);
        internal abstract Dictionary<int, bool> GetGroupIDsForSensor(Sensor sensor);

        #endregion

        #region rights

        internal abstract Dictionary<Rights.ListOfRights, BindableDynamicDictionary> GetRolesPerRightDynamic();
        internal abstract Dictionary<Rights.ListOfRights, Dictionary<int, bool>> GetRolesPerRight();
        internal abstract Dictionary<int, Dictionary<Rights.ListOfRights, bool>> GetRightsPerRole();
        internal abstract bool InsertUpdateRolesRights(List<BindableDynamicDictionary> list);
        internal abstract Dictionary<int, string[]> GetRoles();
        internal abstract bool InsertRights();
        internal abstract string InsertRightsQuery();
        internal abstract bool InsertUpdateRole(string Name, string Description, int id = -1);
        internal abstract List<int> GetRightFromUser(int userID);

        #endregion

        #region user

        internal abstract List<int> GetRolesFromUser(int userID);

        internal abstract bool RemoveRolesFromUser(User user);

        internal abstract bool InsertRolesFromUser(int userID, List<int> userRoleIDs);

        internal abstract bool InsertUpdateUser(User user);

        internal abstract List<User> GetAllUserFromDB();

        internal abstract User CheckUserLogin(string username, string password);

        #endregion

        #region alarm

        internal abstract bool InsertAlarm(Alert _alert);

        #endregion

        /// <summary>
        /// A negative measuringId starts a new measuring and any other value rewrites the existing
        /// one, as InsertMeasuringQuery shows.
        /// </summary>
        internal abstract int InsertMeasuring(string name, int measuringId, int groupID, int userID, int state);

        internal abstract Dictionary<int, string> GetMeasuringFromGroup(int groupID, int state);

        internal abstract Dictionary<string, DateTime> GetValuesForMeasuring(int measuringID);

        /// <summary>
        /// InitDB and WriteRightsToDB ignore the bool this returns and simply continue with the
        /// next statement.
        /// </summary>
        abstract protected bool ExecuteSQL(string commandText);

        internal abstract bool RemoveSensorFromGroup(int idSensor, int idGroup);

        protected abstract bool CloseConnection();

        /// <summary>
        /// The order is fixed: all tables are created first, then the admin user is seeded, then
        /// InsertRights runs, then roles are reset, and finally the role-right rows are filled. The
        /// later steps insert into tables that the first step creates.
        /// </summary>
        protected virtual bool InitDB()
        {
            // CREATE TABLE IF NOT EXISTS lets InitDB run at every start without failing on tables
            // that already exist. It also never alters a table that exists with different columns.
            string sensorGroupCreateQuery = "CREATE TABLE IF NOT EXISTS SensorGroup (" +
                "idSensorGroup INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "Name VARCHAR(500) NOT NULL, " +
                "Typ VARCHAR(500) NOT NULL, " +
                "PRIMARY KEY(idSensorGroup)" +
                ");";

            // DOUBLE PRECISION (10,5) keeps ten digits, five of them after the point. For example,
            // 123.456789 is stored as 123.45679, and values need fewer than six integer digits.
            string sensorCreateQuery = "CREATE TABLE IF NOT EXISTS Sensor (" +
                "idSensor INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "Name VARCHAR(500) NOT NULL, " +
                "Element VARCHAR(500) NOT NULL, " +
                " Unit VARCHAR(500), " +
                "Fermenter VARCHAR(500), " +
                "myMinValue DOUBLE PRECISION (10, 5), " +
                "myMaxValue DOUBLE PRECISION (10,5), " +
                "Position VARCHAR(500), " +
                "Sensor_Type VARCHAR(500), " +
                "Status VARCHAR(500) NOT NULL, " +
                "Serial VARCHAR(2000) NOT NULL, " +
                "PRIMARY KEY(idSensor)" +
                ");";

            // myTime is stored as text, so range filters on it compare strings rather than numbers
            // or dates. The composite index serves lookups by sensor id first.
            string sensorValuesCreateQuery = "CREATE TABLE IF NOT EXISTS SensorValues (" +
                "idSensorValues INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "Sensor_Name VARCHAR(500) NOT NULL, " +
                "Element VARCHAR(500) NOT NULL, " +
                " Sensor_idSensor INTEGER UNSIGNED NOT NULL, " +
                "myTime VARCHAR(2000) NOT NULL, " +
                "Value DOUBLE PRECISION (10,5) NOT NULL, " +
                "PRIMARY KEY(idSensorValues), " +
                "INDEX SensorValues_FKIndex1(Sensor_idSensor, Sensor_Name) " +
                ");";

            string sensorAlarmCreateQuery = "CREATE TABLE IF NOT EXISTS Alarm (" +
                "idAlarm INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "Sensor_idSensor INTEGER UNSIGNED NOT NULL, " +
                "AlarmType VARCHAR(500) NOT NULL, " +
                "Value DOUBLE PRECISION (10,5) NULL, " +
                "myMinValue DOUBLE PRECISION (10,5) NULL, " +
                "myMaxValue DOUBLE PRECISION (10,5) NULL, " +
                "SollValue DOUBLE PRECISION (10,5) NULL, " +
                "myTime VARCHAR(2000) NOT NULL, " +
                "Fermenter VARCHAR(500) NULL, " +
                "PRIMARY KEY(idAlarm), " +
                "INDEX Alarm_FKIndex1(Sensor_idSensor) " +
                ");";

            // Each group membership is one row, so a sensor in three groups has three rows, each
            // with its own isFavorite value of 0 or 1.
            string sensorSensorGroupCreateQuery = "CREATE TABLE IF NOT EXISTS Sensor_SensorGroup (idSensor_SensorGroup INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "SensorGroup_idSensorGroup INTEGER UNSIGNED NOT NULL, " +
                "Sensor_Name VARCHAR(500) NOT NULL, " +
                "Sensor_idSensor INTEGER UNSIGNED NOT NULL," +
                "isFavorite  INTEGER UNSIGNED NOT NULL, " +
                "PRIMARY KEY(idSensor_SensorGroup), " +
                "INDEX Sensor_SensorGroup_FKIndex1(SensorGroup_idSensorGroup), " +
                "INDEX Sensor_SensorGroup_FKIndex2(Sensor_idSensor, Sensor_Name));";

            // is_active is stored as 0 or 1, and CheckUserLoginQuery only matches rows where it is
            // 1.
            string sEvteRex_User = "CREATE TABLE IF NOT EXISTS EvteRex_User ( " +
                "idEvteRex_User INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "UserPassword VARCHAR(500) NOT NULL, " +
                "UserName VARCHAR(500) NOT NULL, " +
                "FirstName VARCHAR(500) NULL, " +
                "LastName VARCHAR(500) NULL, " +
                "Street VARCHAR(500) NULL, " +
                "Housenumber VARCHAR(500) NULL, " +
                "postcode VARCHAR(500) NULL, " +
                "city VARCHAR(500) NULL, " +
                "phone VARCHAR(500), " +
                "mobile VARCHAR(500), " +
                "email VARCHAR(500), " +
                "is_active INTEGER UNSIGNED NOT NULL, " +
                "PRIMARY KEY(idEvteRex_User));";

            string sRights = "CREATE TABLE IF NOT EXISTS Rights (" +
                "idRights INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "Name VARCHAR(500) NOT NULL, " +
                "Description VARCHAR(2000) NULL, " +
                "PRIMARY KEY(idRights));";

            string sRoles = "CREATE TABLE IF NOT EXISTS Roles (" +
                "idRoles INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "Name VARCHAR(500) NOT NULL, " +
                "Description VARCHAR(2000) NULL, " +
                "PRIMARY KEY(idRoles));";

            // Each row holds one role's flag for one right. isSet is 1 when the role grants the
            // right and 0 when it does not.
            string sRolesRights = "CREATE TABLE IF NOT EXISTS RolesRights (" +
                "idRolesRights INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "Rights_idRights INTEGER UNSIGNED NOT NULL, " +
                "Roles_idRoles INTEGER UNSIGNED NOT NULL, " +
                "isSet INTEGER UNSIGNED NOT NULL, " +
                "PRIMARY KEY(idRolesRights), " +
                "INDEX RolesRights_FKIndex1(Roles_idRoles), " +
                "INDEX RolesRights_FKIndex2(Rights_idRights));";

            string sUserRoles = "CREATE TABLE IF NOT EXISTS UserRoles (" +
                "idUserRoles INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "Roles_idRoles INTEGER UNSIGNED NOT NULL, " +
                "EvteRex_User_idEvteRex_User INTEGER UNSIGNED NOT NULL, " +
                "PRIMARY KEY(idUserRoles), " +
                "INDEX UserRoles_FKIndex1(EvteRex_User_idEvteRex_User), " +
                "INDEX UserRoles_FKIndex2(Roles_idRoles));";

            string sUserGroups = "CREATE TABLE IF NOT EXISTS UserGroups (" +
                "idUserGroups INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "SensorGroup_idSensorGroup INTEGER UNSIGNED NOT NULL, " +
                "EvteRex_User_idEvteRex_User INTEGER UNSIGNED NOT NULL, " +
                "PRIMARY KEY(idUserGroups), " +
                "INDEX UserGroups_FKIndex1(EvteRex_User_idEvteRex_User), " +
                "INDEX UserGroups_FKIndex2(SensorGroup_idSensorGroup));";

            string sChangeLog = "CREATE TABLE IF NOT EXISTS ChangeLog (" +
                "idChangeLog INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "EvteRex_User_idEvteRex_User INTEGER UNSIGNED NOT NULL, " +
                "myTime VARCHAR(2000) NOT NULL, " +
                "TableName VARCHAR(500) NOT NULL, " +
                "ColumnName VARCHAR(500) NOT NULL, " +
                "PRIMARY KEY(idChangeLog), " +
                "INDEX ChangeLog_FKIndex1(EvteRex_User_idEvteRex_User));";

            string sConfiguration_Chart = "CREATE TABLE IF NOT EXISTS Configuration_Chart (" +
                "idConfiguration_Chart INTEGER UNSIGNED NOT NULL AUTO_INCREMENT,  " +
                "UserGroups_idUserGroups INTEGER UNSIGNED NOT NULL,  " +
                "Sensor_SensorGroup_idSensor_SensorGroup INTEGER UNSIGNED NOT NULL,  " +
                "conf_key VARCHAR(500) NOT NULL,  " +
                "conf_value VARCHAR(500) NOT NULL,  " +
                "PRIMARY KEY(idConfiguration_Chart),  " +
                "INDEX Configuration_Chart_FKIndex1(Sensor_SensorGroup_idSensor_SensorGroup),  " +
                "INDEX Configuration_Chart_FKIndex2(UserGroups_idUserGroups));";

            // timestart and timestop are integer columns filled from Utilities.GetTimestamp.
            // timestop stays NULL until InsertMeasuringQuery rewrites the row.
            string sMeasurings = "CREATE TABLE IF NOT EXISTS Measurings (" +
                "idMeasurings INTEGER UNSIGNED NOT NULL AUTO_INCREMENT, " +
                "EvteRex_User_idEvteRex_User INTEGER UNSIGNED NOT NULL,  " +
                "SensorGroup_idSensorGroup INTEGER UNSIGNED NOT NULL,  " +
                "timestart INTEGER UNSIGNED NULL,  " +
                "Name VARCHAR(500) NULL,  " +
                "timestop INTEGER UNSIGNED NULL,  " +
                "state INTEGER UNSIGNED NULL,  " +
                "PRIMARY KEY(idMeasurings),  " +
                "INDEX StartStopTimes_FKIndex1(SensorGroup_idSensorGroup),  " +
                "INDEX StartStopTimes_FKIndex2(EvteRex_User_idEvteRex_User)); ";

            //create tables if tables not exists
            ExecuteSQL(sensorGroupCreateQuery);
            ExecuteSQL(sensorCreateQuery);
            ExecuteSQL(sensorValuesCreateQuery);
            ExecuteSQL(sensorSensorGroupCreateQuery);
            ExecuteSQL(sensorAlarmCreateQuery);

            // The FKIndex names are only indexes and no FOREIGN KEY constraint is declared. The
            // creation order is therefore not enforced, and deleting a parent row leaves its child
            // rows in place.
            ExecuteSQL(sEvteRex_User);
            ExecuteSQL(sRights);
            ExecuteSQL(sRoles);
            ExecuteSQL(sRolesRights);
            ExecuteSQL(sUserRoles);
            ExecuteSQL(sUserGroups);
            ExecuteSQL(sChangeLog);
            ExecuteSQL(sConfiguration_Chart);
            ExecuteSQL(sMeasurings);

            #region init Tables

            // The explicit id 1 and the NOT EXISTS guard make this seed happen only once, so later
            // InitDB runs neither duplicate nor overwrite an edited account. The password column
            // gets the output of Utilities.EncryptPassword, which is the form that
            // CheckUserLoginQuery later compares against.
            string commandText = "INSERT INTO EvteRex_User (idEvteRex_User, UserPassword, UserName, FirstName, LastName, Street, Housenumber, postcode, city, phone, mobile, email, is_active) ";
            commandText += "SELECT ";
            commandText += "'1', ";
            commandText += Utilities.QuoteString(Utilities.EncryptPassword("admin")) + ", ";
            commandText += "'admin', ";
            commandText += "'FirstNameAdministrator', ";
            commandText += "'LastNameAdministrator', ";
            commandText += "'StreetAdministrator', ";
            commandText += "'HousenumberAdministrator', ";
            commandText += "'postcodeAdministrator', ";
            commandText += "'cityAdministrator', ";
            commandText += "'phoneAdministrator', ";
            commandText += "'mobileAdministrator', ";
            commandText += "'emailAdministrator', ";
            commandText += "'1' ";
            commandText += "WHERE NOT EXISTS(SELECT * FROM EvteRex_User WHERE idEvteRex_User = 1);";
            ExecuteSQL(commandText);
            // The RolesRights loops below take their right ids from Rights.RightsID in memory, not
            // from rows read back from the Rights table.
            InsertRights();

            // REPLACE deletes and re-inserts roles 1 and 2 on every InitDB call. This resets their
            // names and descriptions even if they were edited through InsertUpdateRole.
            // RolesRights rows for these ids survive because no constraint links them.
            commandText = "REPLACE INTO Roles (idRoles, Name, Description) VALUES (";
            commandText += "'1', ";
            commandText += "'Admin', ";
            commandText += "'Administrator Description');";
            ExecuteSQL(commandText);

            commandText = "REPLACE INTO Roles (idRoles, Name, Description) VALUES (";
            commandText += "'2', ";
            commandText += "'User', ";
            commandText += "'User Description');";
            ExecuteSQL(commandText);

            // The admin role (id 1) gets isSet 1 only for rights that have no row yet, so an
            // existing row that was set to 0 stays 0. For example, with rights 1 to 3 and an
            // existing row for right 2, only rights 1 and 3 are inserted.
            foreach (var key in Rights.RightsID.Keys)
            {
                // adding admin rights that are missing
                string commandText2 = "INSERT INTO RolesRights (Rights_idRights, Roles_idRoles, isSet) " +
                    "SELECT " +
                    Utilities.QuoteString(Rights.RightsID[key].ToString()) + ", " +
                    "1, " +
                    "1 " +
                    "WHERE NOT EXISTS(SELECT * FROM RolesRights WHERE Roles_idRoles = 1 AND Rights_idRights = " + Utilities.QuoteString(Rights.RightsID[key].ToString()) + ");";
                ExecuteSQL(commandText2);
            }
            #endregion
            #region Rolerightsinit
            {
                // The user role (id 2) gets isSet 0 for every missing right. Ids added to
                // Rights.RightsID therefore gain rows for both roles on the next InitDB run.
                foreach (var key in Rights.RightsID.Keys)
                {
                    // adding user rights that are missing
                    string commandText1 = "INSERT INTO RolesRights (Rights_idRights, Roles_idRoles, isSet) " +
                "SELECT " +
                Utilities.QuoteString(Rights.RightsID[key].ToString()) + ", " +
                "2, " +
                "0 " +
                "WHERE NOT EXISTS(SELECT * FROM RolesRights WHERE Roles_idRoles = 2 AND Rights_idRights = " + Utilities.QuoteString(Rights.RightsID[key].ToString()) + ");";
                    ExecuteSQL(commandText1);
                }
            }
            #endregion
            // Returns true whatever the individual ExecuteSQL calls reported.
            return true;
        }

        #region sensor

        internal string InsertUpdateSensorQuery(Sensor sensor)
        {
            // NaN limits are stored as 0.0 because the columns need a number. For example, an
            // unset MaxValue becomes '0'.
            double _MinValue = double.IsNaN(sensor.MinValue) ? 0.0 : sensor.MinValue;
            double _MaxValue = double.IsNaN(sensor.MaxValue) ? 0.0 : sensor.MaxValue;
            // Under a comma-decimal culture, 12.5 formats as "12,5", and the Replace turns it into
            // "12.5" so the SQL sees a decimal point.
            var min = _MinValue.ToString().Replace(",", ".");
            var max = _MaxValue.ToString().Replace(",", ".");
            // Status is always written as ALIVE, so writing a sensor that was marked DEAD makes it
            // visible to GetSensorsFromDBQuery again. The order of the elements must match the
            // column lists below.
            string[] arr = { Utilities.QuoteString(sensor.Name),
                             Utilities.QuoteString(sensor.Element),
                             Utilities.QuoteString(sensor.Unit),
                             Utilities.QuoteString(sensor.Fermenter),
                             Utilities.QuoteString(min),
                             Utilities.QuoteString(max),
                             Utilities.QuoteString(sensor.Position),
                             Utilities.QuoteString(sensor.SensorType),
                             Utilities.QuoteString("ALIVE"),
                             Utilities.QuoteString(sensor.Serial),
                             Utilities.QuoteString(sensor.Color) };

            string arrStr = String.Join(", ", arr);

            // An ID of 0 or more writes that exact id: for ID 7, row 7 is replaced by these
            // values. An ID of -1 inserts a new row with an auto-increment id.
            if (sensor.ID > -1)
            {
                return "REPLACE INTO Sensor (idSensor, Name,Element, Unit, Fermenter, myMinValue, myMaxValue, Position, Sensor_Type, Status, Serial, Color) values (" +
                    Utilities.QuoteString(sensor.ID.ToString()) + ", " +
                     arrStr + "); ";
            }
            else
            {
                return "INSERT INTO Sensor (Name,Element, Unit, Fermenter, myMinValue, myMaxValue, Position, Sensor_Type, Status, Serial, Color) values (" +
                         arrStr + "); ";
            }
        }

        /// <summary>
        /// Returns true even when single writes report failure, because the per-sensor results are
        /// not inspected.
        /// </summary>
        internal bool InsertUpdateSensor(List<Sensor> sensors)
        {
            foreach (Sensor sensor in sensors)
            {
                InsertUpdateSensor(sensor);
            }
            return true;
        }

        internal virtual string MarkSensorsDeadQuery(int ID)
        {
            // Marking a sensor DEAD keeps its row and its SensorValues, but GetSensorsFromDBQuery
            // no longer returns it.
            return "UPDATE Sensor SET Status = 'DEAD' WHERE idSensor = '" + ID.ToString() + "';";
        }

        /// <summary>
        /// Issues one statement per sensor through the single-sensor InsertSensorValue. The list
        /// overload of InsertSensorValueQuery builds a single multi-row statement instead.
        /// </summary>
        internal bool InsertSensorValue2(List<Sensor> sensors)
        {
            for (int i = 0; i < sensors.Count; i++)
            {
                InsertSensorValue(sensors[i]);
            }
            return true;
        }

        internal string InsertSensorValueQuery(Sensor sensor)
        {
            // Quoting happens before the comma replacement, so "'3,7'" becomes "'3.7'". NaN and
            // infinities are not filtered out here.
            var value = Utilities.QuoteString(sensor.Value.ToString()).Replace(",", ".");
            // Each call stamps its own UTC time with milliseconds and invariant formatting, in the
            // pattern yyyy-MM-dd HH:mm:ss.fff.
            var time = Utilities.QuoteString(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo));
            string[] arr = { Utilities.QuoteString(sensor.Name),
                             Utilities.QuoteString(sensor.Element),
                             Utilities.QuoteString(sensor.ID.ToString()),
                             value,
                             time };
            string arrStr = String.Join(", ", arr);

            return "INSERT INTO SensorValues (Sensor_Name, Element, Sensor_idSensor, Value, myTime) VALUES (" + arrStr + ")";
        }

        /// <summary>
        /// Returns an empty string when the list is null, empty, or holds only NaN or infinite
        /// values, so callers must not execute the result in those cases.
        /// </summary>
        internal virtual string InsertSensorValueQuery(List<Sensor> sensors)
        {
            string query = string.Empty;

            if (sensors != null && sensors.Count > 0)
            {
                // The timestamp is taken once, so every row of the batch gets the same myTime.
                string time = Utilities.QuoteString(Utilities.GetTimestamp(DateTime.UtcNow));

                // The stored zone label is the local daylight name when the local clock is
                // currently in daylight saving time, and the standard name otherwise. The
                // timestamp itself comes from UtcNow.
                var tzone = TimeZone.CurrentTimeZone;

                string tzname = tzone.StandardName;

                if (tzone.IsDaylightSavingTime(DateTime.Now))
                {
                    tzname = tzone.DaylightName;
                }

                var values = new List<string>();
                foreach (var sensor in sensors)
                {
                    // Non-finite readings are dropped. For values {1.5, NaN, 2.0}, only two tuples
                    // are added.
                    if (double.IsNaN(sensor.Value) || double.IsInfinity(sensor.Value))
                        continue;
                    string[] arr = { Utilities.QuoteString(sensor.Name),
                                     Utilities.QuoteString(sensor.Element),
                                     Utilities.QuoteString(sensor.ID.ToString()),
                                     Utilities.QuoteString(sensor.Value.ToString()).Replace(",", "."),
                                     time,
                                     Utilities.QuoteString(tzname)};
                    // The tuple order must match the column list in the INSERT below: name,
                    // element, id, value, time, zone.
                    string sub = "(" + string.Join(", ", arr) + ")";
                    values.Add(sub);
                }
                if (values.Count > 0)
                {
                    string valuesString = string.Join(", ", values);
                    query = "INSERT INTO SensorValues (Sensor_Name, Element, Sensor_idSensor, Value, myTime, timezone) VALUES " + valuesString;
                }
                else
                {
                    Log.Debug("After sanitizing sensor values no values left. Not writing to db.");
                }
            }

            return query;
        }

        /// <summary>
        /// Both bounds are inclusive. Any to of -1 or below leaves the range open-ended, so for
        /// sensor 4 and from = 100 the query ends with "AND myTime &gt;= '100';". DISTINCT
        /// collapses rows that repeat the same time and value.
        /// </summary>
        internal virtual string ReadValuesForSensorQuery(int sensorID, double from, double to = -1)
        {
            string query = "";
            query += "SELECT DISTINCT myTime, Value FROM SensorValues WHERE ";
            query += "Sensor_idSensor = " + Utilities.QuoteString(sensorID.ToString()) + " ";
            query += "AND myTime >= " + Utilities.QuoteString(from.ToString()) + " ";
            if (to > -1)
            {
                query += "AND myTime <= " + Utilities.QuoteString(to.ToString());
            }
            query += ";";
            return query;
        }

        /// <summary>
        /// Both bounds are formatted as yyyy-MM-dd HH:mm:ss.fff to match the single-value insert,
        /// and because myTime is text they compare as strings.
        /// </summary>
        internal virtual string ReadValuesForSensorQuery(int sensorID, DateTime from, DateTime to)
        {
            string query = "";
            query += "SELECT DISTINCT myTime, Value FROM SensorValues WHERE ";
            query += "Sensor_idSensor = " + Utilities.QuoteString(sensorID.ToString()) + " ";
            query += "AND myTime >= " + Utilities.QuoteString(from.ToString("yyyy-MM-dd HH:mm:ss.fff")) + " ";
            query += "AND myTime <= " + Utilities.QuoteString(to.ToString("yyyy-MM-dd HH:mm:ss.fff"));
            query += ";";
            return query;
        }

        #endregion

        #region group

        /// <summary>
        /// A negative ID inserts a new group with an auto-increment id. Any other ID replaces that
        /// row with the given name and type.
        /// </summary>
        internal virtual string InsertUpdateGroupQuery(Group group)
        {
            string[] arr = { Utilities.QuoteString(group.Name),
                             Utilities.QuoteString(group.Type)};

            string arrStr = String.Join(", ", arr);

            string groupUpd = "";
            if (group.ID < 0)
            {
                groupUpd = "INSERT INTO SensorGroup (Name, Typ) values (" +
                            arrStr + "); ";
            }
            else
            {
                groupUpd = "REPLACE INTO SensorGroup (" +
                "idSensorGroup, " +
                "Name, " +
                "Typ) values (" +
                Utilities.QuoteString(group.ID.ToString()) + ", " +
                arrStr + "); ";
            }
            return groupUpd;
        }

        /// <summary>
        /// Returns true regardless of the per-group results.
        /// </summary>
        internal bool InsertUpdateGroup(List<Group> groups)
        {
            foreach (Group group in groups)
            {
                InsertUpdateGroup(group);
            }
            return true;
        }

        internal virtual string GetSensorsFromDBQuery()
        {
            // Only sensors with Status ALIVE are loaded. Sensors marked by MarkSensorsDeadQuery
            // are left out.
            return "SELECT * FROM Sensor WHERE Status = 'ALIVE';";
        }

        internal virtual string GetSensorFromDBQuery(Sensor sensor)
        {
            // Looks up a sensor by its Name and Element pair rather than by id. If several rows
            // share that pair, all of them come back.
            return "SELECT * FROM Sensor WHERE Name = " + Utilities.QuoteString(sensor.Name) + " AND Element = " + Utilities.QuoteString(sensor.Element) + ";";
        }

        internal virtual string GetGroupsFromDBQuery()
        {
            return "SELECT * from SensorGroup;";
        }

        internal virtual string GetGroupFromDBQuery(Group group)
        {
            return "SELECT * from SensorGroup WHERE idSensorGroup = " + Utilities.QuoteString(group.ID.ToString()) + ";";
        }

        /// <summary>
        /// The subquery finds the existing row id for this group and sensor pair. If there is none,
        /// NULL goes into the auto-increment column and a new row is created. If there is one,
        /// REPLACE rewrites that row, so the pair never gets a second row.
        /// </summary>
        internal virtual string InsertSensorToGroupQuery(int groupID, Sensor sensor)
        {
            // The favorite flag is stored per group, so the same sensor can be a favorite in one
            // group and not in another.
            int isFavorite = 0;
            if (sensor.GetIsFavoriteInGroup(groupID))
            {
                isFavorite = 1;
            }
            return "REPLACE INTO Sensor_SensorGroup " +
                "(idSensor_SensorGroup, " +
                "SensorGroup_idSensorGroup, " +
                "Sensor_Name, " +
                "Sensor_idSensor, " +
                "isFavorite) " +
                "values ((SELECT idSensor_SensorGroup FROM Sensor_SensorGroup " +
                "WHERE SensorGroup_idSensorGroup = " + Utilities.QuoteString(groupID.ToString()) +
                " AND Sensor_idSensor = " + Utilities.QuoteString(sensor.ID.ToString()) + "), " +
                Utilities.QuoteString(groupID.ToString()) + ", " +
                Utilities.QuoteString(sensor.Name) + ", " +
                Utilities.QuoteString(sensor.ID.ToString()) + ", " +
                Utilities.QuoteString(isFavorite.ToString()) + ");";
        }

        /// <summary>
        /// Removes every membership row of the group. The id is written as a bare integer.
        /// </summary>
        internal virtual string RemoveSensorsFromGroupQeury(int groupID)
        {
            return "DELETE FROM Sensor_SensorGroup WHERE SensorGroup_idSensorGroup = " + groupID.ToString() + ";";
        }

        internal virtual string DeleteGroupQuery(Group group)
        {
            string commandText = "";
            // Deletes only the SensorGroup row. Its Sensor_SensorGroup rows remain unless
            // RemoveSensorsFromGroupQeury is also run.
            commandText += "DELETE FROM SensorGroup WHERE idSensorGroup = " + Utilities.QuoteString(group.ID.ToString()) + "; ";
            return commandText;
        }

        /// <summary>
        /// This query is identical to GetGroupIDsForSensorQuery. Both return every membership row
        /// of the sensor, and the two callers differ only in the columns they read.
        /// </summary>
        internal virtual string GetGroupColoursForSensorQuery(Sensor sensor)
        {
            return "Select * FROM Sensor_SensorGroup WHERE Sensor_idSensor =  " + Utilities.QuoteString(sensor.ID.ToString()) + ";";
        }

        internal virtual string GetGroupIDsForSensorQuery(Sensor sensor)
        {
            return "Select * FROM Sensor_SensorGroup WHERE Sensor_idSensor =  " + Utilities.QuoteString(sensor.ID.ToString()) + ";";
        }

        #endregion



        #region rights

        /// <summary>
        /// Writes one REPLACE per entry of Rights.RightsName, using its key as idRights.
        /// Rights.RightsDescription must hold every one of those keys, or the indexer throws
        /// KeyNotFoundException. The Replace runs on the quoted name, so a name such as "Read,
        /// Write" is stored as "Read. Write".
        /// </summary>
        internal virtual bool WriteRightsToDB()
        {
            string commandText = "";
            foreach (var rig in Rights.RightsName)
            {
                commandText = "REPLACE INTO Rights (idRights, Name, Description) VALUES (";

                commandText += Utilities.QuoteString(rig.Key.ToString()) + ", ";
                commandText += Utilities.QuoteString(rig.Value).Replace(",", ".") + ", ";
                commandText += Utilities.QuoteString(Rights.RightsDescription[rig.Key]) + " ";

                commandText += ");";
                ExecuteSQL(commandText);
            }
            return true;
        }

        internal virtual string GetRightsPerRoleQuery()
        {
            string commandText = "";
            // With the LEFT JOIN, a role that has no RolesRights rows still appears once, with
            // idRights and isSet set to NULL.
            commandText += "SELECT Roles.Name as nameRole, RolesRights.Rights_idRights as idRights, ";
            commandText += "Roles.idRoles as idRole, RolesRights.isSet as isSet FROM Roles";
            commandText += " LEFT JOIN RolesRights ON Roles.idRoles = RolesRights.Roles_idRoles;";
            return commandText;
        }

        internal virtual string GetRolesQuery()
        {
            string commandText = "";
            commandText += "SELECT * FROM Roles;";
            return commandText;
        }

        /// <summary>
        /// With a negative id, REPLACE acts as a plain insert with a new auto-increment id, because
        /// only the primary key is unique. With any other id, the row with that id is rewritten.
        /// </summary>
        internal virtual string InsertRoleQuery(string Name, string Description, int id = -1)
        {
            string commandText = "";
            if (id < 0)
            {
                commandText += "REPLACE INTO Roles (Name, Description) VALUES (";

                commandText += Utilities.QuoteString(Name) + ", ";
                commandText += Utilities.QuoteString(Description) + " ";

                commandText += ");";
            }
            else
            {
                commandText += "REPLACE INTO Roles (idRoles, Name, Description) VALUES (";

                commandText += Utilities.QuoteString(id.ToString()) + ", ";
                commandText += Utilities.QuoteString(Name) + ", ";
                commandText += Utilities.QuoteString(Description) + " ";

                commandText += ");";
            }
            return commandText;
        }

        internal virtual string GetRightFromUserQuery(int userID)
        {
            string commandText = "";
            // The isSet = 1 filter also drops the NULL rows that the LEFT JOIN produces. A right
            // granted by two of the user's roles is returned twice because the query has no
            // DISTINCT.
            commandText += "SELECT Rights_idRights as idRights ";
            commandText += "FROM";
            commandText += " UserRoles Left JOIN RolesRights on UserRoles.Roles_idRoles = RolesRights.Roles_idRoles ";
            commandText += " WHERE EvteRex_User_idEvteRex_User = " + Utilities.QuoteString(userID.ToString()) + " AND isSet = 1;";
            return commandText;
        }
        #endregion

        #region user

        internal virtual string GetRolesFromUserQuery(int userID)
        {
            string commandText = "";
            // Returns only role ids. Names and descriptions come from GetRolesQuery.
            commandText += "SELECT UserRoles.Roles_idRoles as idRole FROM UserRoles WHERE ";
            commandText += "UserRoles.EvteRex_User_idEvteRex_User = " + Utilities.QuoteString(userID.ToString()) + ";";
            return commandText;
        }

        internal virtual string RemoveRolesFromUserQeury(int userID)
        {
            return "DELETE FROM UserRoles WHERE EvteRex_User_idEvteRex_User = " + Utilities.QuoteString(userID.ToString()) + ";";
        }

        /// <summary>
        /// An empty list yields an empty string. For user 5 with roles [1, 2], it yields VALUES
        /// ('1', '5'), ('2', '5'). Deleting first with RemoveRolesFromUserQeury keeps the set free
        /// of duplicates.
        /// </summary>
        internal virtual string InsertRolesFromUserQuery(int userID, List<int> userRoleIDs)
        {
            string commandText = "";
            if (userRoleIDs.Count > 0)
            {
                commandText += "INSERT INTO UserRoles (Roles_idRoles, EvteRex_User_idEvteRex_User) VALUES ";
                var values = new List<string>();
                foreach (int userRoleID in userRoleIDs)
                {
                    values.Add("(" + Utilities.QuoteString(userRoleID.ToString()) + ", " + Utilities.QuoteString(userID.ToString()) + ")");
                }
                commandText += string.Join(", ", values);
                commandText += " ;";
            }
            return commandText;
        }

        /// <summary>
        /// A negative UserID inserts a new user. Any other UserID replaces the row with that id.
        /// user.Password is written exactly as given, so it must already be in the form
        /// CheckUserLoginQuery compares. PLZ goes into the postcode column, and IsActive is written
        /// as '1' or '0'.
        /// </summary>
        internal virtual string InsertUpdateUserQuery(User user, bool setPW = false)
        {
            string commandText = "";

            if (user.UserID < 0)
            {
                commandText += "INSERT INTO EvteRex_User (UserPassword, UserName, FirstName, LastName, Street, Housenumber, postcode, city, phone, mobile, email, is_active) VALUES( ";
                commandText += Utilities.QuoteString(user.Password) + ", ";
            }
            else
            {
                commandText += "REPLACE INTO EvteRex_User (idEvteRex_User, UserPassword, UserName, FirstName, LastName, Street, Housenumber, postcode, city, phone, mobile, email, is_active) VALUES( ";
                commandText += Utilities.QuoteString(user.UserID.ToString()) + ", ";
                commandText += Utilities.QuoteString(user.Password) + ", ";
            }

            commandText += Utilities.QuoteString(user.UserName) + ", ";
            commandText += Utilities.QuoteString(user.FirstName) + ", ";
            commandText += Utilities.QuoteString(user.LastName) + ", ";
            commandText += Utilities.QuoteString(user.Street) + ", ";
            commandText += Utilities.QuoteString(user.Housenumber) + ", ";
            commandText += Utilities.QuoteString(user.PLZ) + ", ";
            commandText += Utilities.QuoteString(user.City) + ", ";
            commandText += Utilities.QuoteString(user.Phone) + ", ";
            commandText += Utilities.QuoteString(user.Mobile) + ", ";
            commandText += Utilities.QuoteString(user.Email) + ", ";

            if (user.IsActive)
                commandText += Utilities.QuoteString("1");
            else
                commandText += Utilities.QuoteString("0");
            commandText += " );";
            return commandText;
        }

        internal virtual string GetAllUserFromDBQuery()
        {
            string commandText = "";

            commandText += "SELECT * FROM EvteRex_User";

            return commandText;
        }

        /// <summary>
        /// A row matches only when the name, the stored password text and is_active = 1 all match.
        /// An inactive user therefore gets no rows, just like a wrong password.
        /// </summary>
        internal virtual string CheckUserLoginQuery(string username, string password)
        {
            string commandText = "";
            commandText += "SELECT * FROM EvteRex_User WHERE ";
            commandText += "UserName = " + Utilities.QuoteString(username) + " AND ";
            commandText += "UserPassword = " + Utilities.QuoteString(password) + " AND ";
            commandText += "is_active = 1";
            return commandText;
        }

        internal virtual string InsertAlarmQuery(Alert _alert)
        {
            // The value is cast to float before formatting, so it keeps about seven significant
            // digits. A comma-decimal "3,25" becomes "3.25". NaN is written as an unquoted NULL,
            // which the nullable Value column accepts.
            string val = ((float)_alert.Value).ToString().Replace(",", ".");

            if (val == "NaN")
            {
                val = "NULL";
            }
            // AlarmType is always "Min/Max failed" and SollValue is always "00". The time uses the
            // sortable "s" format, yyyy-MM-ddTHH:mm:ss, and the min and max limits also go through
            // float with the comma-to-dot replacement.
            string[] arr = {Utilities.QuoteString(_alert.AffectedSensor.ID.ToString()),
                            Utilities.QuoteString(@"Min/Max failed"),
                            val == "NULL" ? val : Utilities.QuoteString(val),
                            Utilities.QuoteString(((float)_alert.MinValue).ToString()).Replace(",", "."),
                            Utilities.QuoteString(((float)_alert.MaxValue).ToString()).Replace(",", "."),
                            Utilities.QuoteString("00"),
                            Utilities.QuoteString(_alert.Time.ToString("s")),
                            Utilities.QuoteString(_alert.Fermenter)};

            string arrStr = String.Join(", ", arr);

            string query = "INSERT INTO Alarm (Sensor_idSensor, AlarmType, Value, myMinValue, myMaxValue, SollValue, myTime, Fermenter) VALUES (" + arrStr + ");";

            return query;
        }

        /// <summary>
        /// A new measuring gets timestart set to now and timestop set to NULL. For an existing id,
        /// REPLACE rewrites the whole row, so the subquery copies the old timestart back and
        /// timestop becomes now. Both timestamps are inserted unquoted.
        /// </summary>
        internal virtual string InsertMeasuringQuery(string name, int measuringId, int groupID, int userID, int state)
        {
            string commandText = "";

            if (measuringId < 0)
            {
                commandText += "INSERT INTO Measurings";
                commandText += "(EvteRex_User_idEvteRex_User, SensorGroup_idSensorGroup, timestart, Name, timestop, state) ";
                commandText += "VALUES";
                commandText += "(" + Utilities.QuoteString(userID.ToString()) + ", ";
                commandText += Utilities.QuoteString(groupID.ToString()) + ", ";
                commandText += Utilities.GetTimestamp(DateTime.UtcNow) + ", ";

                commandText += Utilities.QuoteString(name) + ", ";

                commandText += "NULL, ";

                commandText += Utilities.QuoteString(state.ToString());
                commandText += ");";
            }
            else
            {
                commandText += "REPLACE INTO Measurings ";
                commandText += "(idMeasurings, EvteRex_User_idEvteRex_User, SensorGroup_idSensorGroup, timestart, Name, timestop, state) VALUES";
                commandText += "(" + Utilities.QuoteString(measuringId.ToString()) + ", ";
                commandText += Utilities.QuoteString(userID.ToString()) + ", ";
                commandText += Utilities.QuoteString(groupID.ToString()) + ", ";
                commandText += "(SELECT timestart FROM Measurings WHERE idMeasurings = " + Utilities.QuoteString(measuringId.ToString()) + "), ";
                commandText += Utilities.QuoteString(name) + ", ";
                commandText += Utilities.GetTimestamp(DateTime.UtcNow) + ", ";
                commandText += Utilities.QuoteString(state.ToString());
                commandText += ");";
            }
            return commandText;
        }

        internal virtual string GetMeasuringFromGroupQuery(int groupID, int state)
        {
            // Both the group id and the state are quoted, and only measurings of that group in
            // exactly that state are returned.
            var gID = Utilities.QuoteString(groupID.ToString());
            var istate = Utilities.QuoteString(state.ToString());
            return "SELECT * FROM Measurings WHERE SensorGroup_idSensorGroup = " + gID + " AND state = " + istate + ";";
        }

        internal virtual string GetValuesForMeasuringQuery(int mID)
        {
            // Selects the single measuring row with this id, or no row if the id does not exist.
            return "SELECT * FROM Measurings WHERE idMeasurings = " + Utilities.QuoteString(mID.ToString()) + " ;";
        }

        #endregion
    }
}
