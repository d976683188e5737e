/*
 * Exercises the GUI middleware's users, roles, rights, groups, measurings, stored values and
 * alerts on one shared ControllerMain. MiddlewareFixture writes a temporary main.conf that points
 * the middleware at the test database in demo mode, starts the controller, and then puts the
 * machine's own main.conf back. It shuts the controller down after the last test. The collection
 * definition hands this single fixture to every test in the Gui middleware collection. Tests
 * create their users, roles and groups under unique names because they share both the controller
 * and the database, and their rows are not deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using BlueVIS_Middleware;
using Xunit;

namespace Tests.Gui
{
    /// <summary>
    /// Starts the GUI's middleware once, as the splash screen does (ControllerMain.GetInstance), against the
    /// MariaDB of .ci/mariadb. main.conf puts it in its demo mode (useDummyValues/createDummyValues), so the
    /// acquisition runs without the service's pipe; the file the machine had is put back once it has started.
    /// </summary>
    public class MiddlewareFixture : IDisposable
    {
        /// <summary>
        /// Path of main.conf in the common application data folder, the file the middleware reads
        /// when it starts.
        /// </summary>
        private readonly string confPath = Utilities.CreateFilePath("main.conf", Environment.SpecialFolder.CommonApplicationData);
        private readonly string savedConf;

        public ControllerMain Controller { get; }
        /// <summary>
        /// Set one second before construction, so that timestamps written during start-up still
        /// fall after Started.
        /// </summary>
        public DateTime Started { get; } = DateTime.UtcNow.AddSeconds(-1);

        public MiddlewareFixture()
        {
            // A null value records that no main.conf existed, so the finally block deletes the
            // test's file instead of restoring one.
            savedConf = File.Exists(confPath) ? File.ReadAllText(confPath) : null;
            // The config holds the database password as the Base64 of its UTF-8 bytes.
            var password = Convert.ToBase64String(Encoding.UTF8.GetBytes("<db-password>"));
            File.WriteAllText(confPath, "<Configuration><_dbType>mysql2</_dbType><_dbServer>127.0.0.1</_dbServer><_dbPort>3306</_dbPort>" +
                "<_dbUser>BlueVis</_dbUser><_dbPassword>" + password + "</_dbPassword><_dbName>bluevis</_dbName>" +
                "<_intervalRefreshValues>2000</_intervalRefreshValues><useDummyValues>True</useDummyValues><createDummyValues>True</createDummyValues>" +
                "<_setDefault>False</_setDefault><_ConfigurationVersion>1</_ConfigurationVersion><_language>english</_language>" +
                "<_setDefaults>False</_setDefaults><_decimalToUse>5</_decimalToUse></Configuration>");
            try
            {
                // GetInstance reads the config and starts the acquisition, so it must run while
                // the test's main.conf is in place.
                Controller = ControllerMain.GetInstance(new ProgressState());
            }
            finally
            {
                // main.conf is read and written only while the middleware starts
                if (savedConf != null) File.WriteAllText(confPath, savedConf);
                else File.Delete(confPath);
            }
        }

        public void Dispose()
        {
            // Runs once, after the collection's last test.
            Controller.GracefulShutDown();
        }
    }

    /// <summary>
    /// xUnit creates MiddlewareFixture once for all tests in this collection and disposes it at the
    /// end.
    /// </summary>
    [CollectionDefinition("Gui middleware")]
    public class MiddlewareCollection : ICollectionFixture<MiddlewareFixture> { }

    [Collection("Gui middleware")]
    public class MiddlewareTests
    {
        private readonly MiddlewareFixture fixture;
        private ControllerMain C => fixture.Controller;
        /// <summary>
        /// Ten hex digits of a new GUID keep names from clashing with rows that earlier runs left
        /// in the shared database.
        /// </summary>
        private static string Unique(string prefix) => prefix + Guid.NewGuid().ToString("N").Substring(0, 10);

        public MiddlewareTests(MiddlewareFixture fixture)
        {
            this.fixture = fixture;
        }

        private User NewUser(string password, List<int> roles, bool active = true)
        {
            // The User constructor receives the encrypted password, while UserLogIn below receives
            // the plain text.
            var user = new User(Unique("op"), Utilities.EncryptPassword(password), "First", "Last", "Street", "1", "12345", "City", "", "", "", active);
            // The tests read UserID after this call, so SaveUser is expected to write the new id
            // back into the object.
            Assert.True(C.SaveUser(user, roles));
            return user;
        }

        [Fact]
        public void SeededAdminLogsIn_WrongPasswordAndInactiveUserDoNot()
        {
            Assert.True(C.UserLogIn("admin", "admin"));
            Assert.Equal(1, C.CurrentUser.UserID);
            // A password that differs only in case is rejected, and failed logins leave admin as
            // the current user.
            Assert.False(C.UserLogIn("admin", "Admin"));
            Assert.False(C.UserLogIn("nobody-" + Guid.NewGuid(), "admin"));
            var inactive = NewUser("secret", new List<int> { 2 }, active: false);
            Assert.False(C.UserLogIn(inactive.UserName, "secret"));
            Assert.Equal(1, C.CurrentUser.UserID);
        }

        [Fact]
        public void NewUserWithRoleLogsIn_AndHasOnlyTheRightsOfTheRole()
        {
            // Role 2 is the seeded role named User.
            var user = NewUser("pw-1", new List<int> { 2 });
            Assert.True(user.UserID > 1);
            Assert.Equal(new List<int> { 2 }, C.UserRoles(user.UserID));
            Assert.True(C.UserLogIn(user.UserName, "pw-1"));
            Assert.Equal(user.UserID, C.CurrentUser.UserID);

            // the seeded role "User" has no right, the seeded "Admin" all, and user 1 always has every right
            Assert.False(C.UserHasRight(Rights.ListOfRights.GroupConfiguration, user.UserID));
            var admin = NewUser("pw-2", new List<int> { 1 });
            Assert.All(Rights.RightsID.Keys, right => Assert.True(C.UserHasRight(right, admin.UserID)));
            Assert.True(C.UserHasRight(Rights.ListOfRights.UseMeasuring, 1));

            // roles are replaced when the user is saved again
            C.SaveUser(user, new List<int> { 1 });
            Assert.Equal(new List<int> { 1 }, C.UserRoles(user.UserID));
        }

        [Fact]
        public void NewRoleStartsWithoutRights_AndAChangedRightReachesItsUsers()
        {
            var role = Unique("role");
            C.SaveRole(role, "test role");
            // GetAllRoles maps each role id to fields whose first entry is the name, so the new
            // role's id is found by its name.
            var roleID = C.GetAllRoles().Single(r => r.Value[0] == role).Key;
            var user = NewUser("pw", new List<int> { roleID });

            // The grid maps each right to a map from role name to its flag. All rows go back to
            // SaveRolesRights, with only one cell changed.
            var grid = C.GetAllRolesRights();
            Assert.All(grid.Values, right => Assert.Equal(false, right[role]));
            Assert.False(C.UserHasRight(Rights.ListOfRights.UseMeasuring, user.UserID));

            grid[Rights.ListOfRights.UseMeasuring][role] = true;
            Assert.True(C.SaveRolesRights(grid.Values.ToList()));

            Assert.True(C.UserHasRight(Rights.ListOfRights.UseMeasuring, user.UserID));
            Assert.False(C.UserHasRight(Rights.ListOfRights.AlertClear, user.UserID));
            Assert.Equal(true, C.GetAllRolesRights()[Rights.ListOfRights.UseMeasuring][role]);
            // A user of role 2 still lacks the right, so the change reaches only the edited role.
            Assert.False(C.UserHasRight(Rights.ListOfRights.UseMeasuring, NewUser("pw", new List<int> { 2 }).UserID));
        }

        [Fact]
        public void CustomGroupIsCreatedEditedAndDeleted()
        {
            var sensors = C.Sensors.Take(3).ToList();
            var group = new Group { Name = Unique("group") };
            group.addSensor(sensors);
            sensors[1].AddFavoriteGroup(group.ID); // as the group editor marks a favourite in a new group
            C.SaveUpdateGroup(group);
            // SaveUpdateGroup assigns the database id to the group. The favourite marked before
            // saving is expected to survive under that id after the reload.
            Assert.True(group.ID > 0);

            // edit: one sensor out, a colour of its own for another
            group.Sensors.Remove(sensors[0]);
            // The colour is stored on the sensor for this group id, not on the group itself.
            sensors[2].SetColorForGroup("#123456", group.ID);
            C.SaveUpdateGroup(group);

            C.CreateSensorsAndGroups(); // what the middleware holds after a new start, read from the DB
            // The reloaded group is looked up by its unique name among the groups of type group.
            var loaded = C.GetGroups("group").Single(g => g.Name == group.Name);
            Assert.Equal(group.ID, loaded.ID);
            Assert.Equal(new[] { sensors[1].ID, sensors[2].ID }, loaded.Sensors.Select(s => s.ID).OrderBy(id => id));
            Assert.True(loaded.Sensors.Single(s => s.ID == sensors[1].ID).GetIsFavoriteInGroup(group.ID));
            Assert.False(loaded.Sensors.Single(s => s.ID == sensors[2].ID).GetIsFavoriteInGroup(group.ID));
            Assert.Equal("#123456", loaded.Sensors.Single(s => s.ID == sensors[2].ID).GetColor(group.ID));

            C.DeleteGroup(loaded);
            // After the deletion, a reload must not bring the group back.
            C.CreateSensorsAndGroups();
            Assert.DoesNotContain(C.GetGroups(), g => g.Name == group.Name);
        }

        [Fact]
        public void MeasuringIsStartedAndStopped()
        {
            Assert.True(C.UserLogIn("admin", "admin"));
            var fermenter = C.GetGroups("fermenter").First();
            // Passing -1 as the id together with true starts a new measuring and returns its id.
            // Per the asserts, GetMeasuringFromGroup with 0 lists it while it runs, and with 1
            // lists it after it is stopped.
            var id = C.SaveMeasuring(Unique("run"), -1, fermenter.ID, true);
            Assert.True(id > 0);
            Assert.Contains(id, C.GetMeasuringFromGroup(fermenter, 0).Keys);

            // Waits more than a second so that the stop time is later than the start even if times
            // are kept in whole seconds.
            Thread.Sleep(1100);
            Assert.Equal(id, C.SaveMeasuring("", id, fermenter.ID, false));
            Assert.DoesNotContain(id, C.GetMeasuringFromGroup(fermenter, 0).Keys);
            Assert.Contains(id, C.GetMeasuringFromGroup(fermenter, 1).Keys);
            var times = C.GetValuesForMeasuring(id);
            Assert.True(times["timestart"] < times["timestop"]);
            // The start time must lie between one minute before the fixture started and now.
            Assert.InRange(times["timestart"], fixture.Started.AddMinutes(-1), DateTime.UtcNow);
        }

        [Fact]
        public void AcquiredValuesAreStoredAndReadBackForTheChartsTimeRange()
        {
            var sensor = C.GetGroups("fermenter").First().Sensors.First();
            // Only values stored since the fixture started count; the bound is the number that
            // Utilities.GetTimestamp gives for that time.
            var from = double.Parse(Utilities.GetTimestamp(fixture.Started));
            Dictionary<DateTime, double> values = null;
            // Polls up to 30 times at 500 ms, about 15 seconds, until the demo acquisition has
            // stored at least two values.
            for (var i = 0; i < 30 && (values == null || values.Count < 2); i++)
            {
                Thread.Sleep(500);
                values = C.GetValuesForSensor(new[] { sensor.ID }, from)[sensor.ID];
            }
            Assert.True(values.Count >= 2, "values stored: " + values.Count);
            Assert.All(values.Keys, time => Assert.InRange(time, fixture.Started.AddSeconds(-1), DateTime.UtcNow.AddSeconds(1)));

            // A range that starts and ends at the earliest stored time is expected to return
            // exactly that one value, so both bounds are inclusive.
            var to = double.Parse(Utilities.GetTimestamp(values.Keys.Min()));
            Assert.Single(C.GetValuesForSensor(new[] { sensor.ID }, to, to)[sensor.ID]);
        }

        [Fact]
        public void AnAlertStaysActiveUntilAccepted_AndTheSensorGetsNoNewOneUntilAcceptedAndCleared()
        {
            var sensor = new Sensor("alarm", 120, "%", 0, 100, "Fermenter01", "OK", "pH", "Value", "", "#000000");
            var alerts = C.AlertCollection;
            // The alert collection is shared, so counts are compared to the value read before the
            // add rather than to fixed numbers.
            var active = alerts.AlertActiveCount;
            var alert = new Alert(sensor, Utilities.GetDateTimeNow());
            alerts.Add(alert);

            Assert.True(alerts.AlertActive);
            Assert.Equal(active + 1, alerts.AlertActiveCount);
            Assert.False(sensor.AlertAccepted || sensor.AlertCleared);
            Assert.Contains(alert, alerts.GetAlertList());

            // Accepting drops the alert from the active count but keeps it in the list until it is
            // cleared.
            alert.Accepted = true;
            Assert.Equal(active, alerts.AlertActiveCount);
            Assert.Contains(alert, alerts.GetAlertList());
            Assert.False(sensor.AlertCleared);

            // Clearing removes the alert from the list and sets both flags on its sensor.
            alert.Cleared = true;
            Assert.DoesNotContain(alert, alerts.GetAlertList());
            Assert.True(sensor.AlertAccepted && sensor.AlertCleared);
        }
    }
}
