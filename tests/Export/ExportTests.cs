/*
 * Checks the CSV exporter against a real MySQL-compatible database. Each test inserts sensors and
 * timed values tagged with a per-instance marker, runs an export, and compares the file either
 * line by line or column by column. The constructor creates the two tables from the CREATE
 * statements found in the middleware source. Dispose removes only the rows whose Serial starts
 * with the marker, and the temp folder. AddSensor, Unix and Row keep the inserted timestamps and
 * the expected output in step, and Columns picks out the cells of given sensor ids so tests need
 * not know the column order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BlueVisExport;
using MySqlConnector;
using Xunit;

namespace Tests.Export
{
    /// <summary>
    /// Runs against the MariaDB of .ci/mariadb. The tables are made with the GUI middleware's own CREATE
    /// statements (017 DbConnectorMySQL2.InitDB); the rows each test puts in are deleted again.
    /// </summary>
    public class ExportTests : IDisposable
    {
        private const string ConnectionString = "Server=127.0.0.1;Port=3306;Database=bluevis;User ID=BlueVis;Password=<db-password>;SslMode=None";
        private static readonly DateTime From = new DateTime(2001, 3, 4, 10, 0, 0);
        private static readonly DateTime To = new DateTime(2001, 3, 4, 12, 0, 0);
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own marker and folder,
        /// and cleanup never touches another test's rows.
        /// </summary>
        private readonly string marker = "ExportTest-" + Guid.NewGuid().ToString("N");
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ExportTests()
        {
            // Walks up from the test assembly's folder to the first ancestor that holds a
            // BlueVIS_GUI folder.
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(ExportTests).Assembly.Location));
            while (!Directory.Exists(Path.Combine(dir.FullName, "BlueVIS_GUI"))) dir = dir.Parent;
            var initDb = File.ReadAllText(Path.Combine(dir.FullName, "BlueVIS_GUI", "src", "BlueVIS_Middleware", "DbConnectorMySQL2.cs"));
            foreach (var table in new[] { "Sensor", "SensorValues" })
            {
                // The regex takes the table's quoted CREATE TABLE IF NOT EXISTS statement from the
                // C# source, matching lazily up to the first ); that is followed by an optional
                // space and the closing quote. The test tables therefore match the middleware's
                // own schema.
                Execute(Regex.Match(initDb, "\"(CREATE TABLE IF NOT EXISTS " + table + " \\(.*?\\);) ?\"").Groups[1].Value);
            }
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            // Values are deleted first because their filter selects the marker's sensor ids from
            // Sensor, and that select would find nothing once those sensors were gone.
            Execute("DELETE FROM SensorValues WHERE Sensor_idSensor IN (SELECT idSensor FROM Sensor WHERE Serial LIKE @m)", ("@m", marker + "%"));
            Execute("DELETE FROM Sensor WHERE Serial LIKE @m", ("@m", marker + "%"));
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// Opens a fresh connection for every statement. The return value is the auto-increment id
        /// of an INSERT, which AddSensor uses; other callers ignore it.
        /// </summary>
        private static long Execute(string sql, params (string, object)[] parameters)
        {
            using (var conn = new MySqlConnection(ConnectionString))
            {
                conn.Open();
                using (var comm = new MySqlCommand(sql, conn))
                {
                    foreach (var (name, value) in parameters) comm.Parameters.AddWithValue(name, value);
                    comm.ExecuteNonQuery();
                    return comm.LastInsertedId;
                }
            }
        }

        private string AddSensor(string fermenter, string name, string unit, params (int minute, double value)[] values)
        {
            // Name doubles as Element, and Serial is the marker plus the name so that Dispose can
            // find the row. The id is returned as a string because the export's Id row is compared
            // as text.
            var id = Execute("INSERT INTO Sensor (Name, Element, Unit, Fermenter, myMinValue, myMaxValue, Position, Sensor_Type, Status, Serial, Color) VALUES (@n, @n, @u, @f, 0, 100, '', '', 'ALIVE', @s, 'no')",
                ("@n", name), ("@u", unit), ("@f", fermenter), ("@s", marker + name));
            foreach (var (minute, value) in values)
            {
                Execute("INSERT INTO SensorValues (Sensor_Name, Element, Sensor_idSensor, myTime, Value) VALUES (@n, @n, @id, @t, @v)",
                    ("@n", name), ("@id", id), ("@t", Unix(minute)), ("@v", value));
            }
            return id.ToString();
        }

        /// <summary>
        /// From has an unspecified kind, so DateTimeOffset treats it as local time. For example,
        /// minute 15 gives the Unix seconds of From plus 15 minutes in the local zone.
        /// </summary>
        private static long Unix(int minute) => new DateTimeOffset(From.AddMinutes(minute)).ToUnixTimeSeconds();

        private static string Row(int minute, params string[] values)
        {
            // Builds the line the exporter is expected to print: the UTC DateTime from those
            // seconds, then local time as UTC plus the local offset at From, both in the current
            // culture's default format, then the values. Every line ends in a semicolon.
            var utc = DateTimeOffset.FromUnixTimeSeconds(Unix(minute)).UtcDateTime;
            return utc + ";" + (utc + TimeZoneInfo.Local.GetUtcOffset(From)) + ";" + string.Join(";", values) + ";";
        }

        /// <summary>The cells of the columns whose Id row holds one of the ids, for every row of the file.</summary>
        private static List<string> Columns(string file, params string[] ids)
        {
            var rows = File.ReadAllLines(file).Select(l => l.Split(';')).ToList();
            // Row 4 is the Id header, so each id maps to its column index. An id missing from the
            // header gives -1 and fails the assert.
            var columns = ids.Select(id => Array.IndexOf(rows[4], id)).ToList();
            Assert.DoesNotContain(-1, columns);
            // Rows shorter than a column index yield an empty cell instead of throwing.
            return rows.Select(r => string.Join(";", columns.Select(c => c < r.Length ? r[c] : ""))).ToList();
        }

        [Fact]
        public void ExporterWritesHeaderRowsAndOneRowPerTimestampWithEachValueInItsSensorsColumn()
        {
            // Twenty characters of the marker give a fermenter name that no other run uses.
            var fermenter = marker.Substring(0, 20);
            var ph = AddSensor(fermenter, "pH1", "pH", (15, 7.01), (45, 7.05), (90, 6.98));
            var temp = AddSensor(fermenter, "Temp1", "degC", (15, 37.5), (45, 37.25), (60, 37.75));
            var file = Path.Combine(folder, "export.csv");

            new Exporter().StartExport(new List<Fermenter> { new Fermenter(fermenter) }, From, To, file, CancellationToken.None);

            // The data rows are the union of both sensors' times in order, minutes 15, 45, 60 and
            // 90, with an empty cell where a sensor has no value. Values go through ToString so
            // the decimal separator follows the current culture.
            Assert.Equal(new[]
            {
                "Fermenter:;;" + fermenter + ";" + fermenter + ";",
                "Sensor:;;pH1;Temp1;",
                "Channel:;;pH1;Temp1;",
                "Unit:;;pH;degC;",
                "Id:;;" + ph + ";" + temp + ";",
                "Serial:;;" + marker + "pH1;" + marker + "Temp1;",
                "UTC;LocalTime;",
                Row(15, 7.01.ToString(), 37.5.ToString()),
                Row(45, 7.05.ToString(), 37.25.ToString()),
                Row(60, "", 37.75.ToString()),
                Row(90, 6.98.ToString(), ""),
            }, File.ReadAllLines(file));
        }

        /// <summary>
        /// Runs the menu's export as its Export button does after the save dialog, pumping the messages
        /// that the exporters' events post to the form until every export task has ended.
        /// </summary>
        private static void ExportThroughMenu(string file, bool multipleFiles)
        {
            // The form opens with the range and Fermenter11, and the asserts expect box 10 checked
            // and box 11 not. Checking box 11 adds Fermenter12, and checkBoxUnassigned adds the
            // sensors that have no fermenter.
            using (var form = new FormExportMenu(From, To, "Fermenter11"))
            {
                // The option controls and the handlers are private, so they are reached through
                // reflection.
                T Field<T>(string name) => (T)typeof(FormExportMenu).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                void Call(string name) => typeof(FormExportMenu).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                Assert.True(form.CheckBoxList[10].Checked);
                Assert.False(form.CheckBoxList[11].Checked);
                form.CheckBoxList[11].Checked = true;
                Field<CheckBox>("checkBoxUnassigned").Checked = true;
                Field<RadioButton>("radioButtonSingleFile").Checked = !multipleFiles;
                Field<RadioButton>("radioButtonMultipleFiles").Checked = multipleFiles;
                Field<SaveFileDialog>("saveFileDialog").FileName = file;
                // Reading Handle creates the window handle, which the form needs before the
                // exporters' events can be posted to it.
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                Call("ValidateDates");
                Call("PerformExport");
                var tasks = form.TaskDictionary.Values.ToList();
                var deadline = DateTime.Now.AddSeconds(60);
                // Pumps messages until every task has finished or 60 seconds have passed. A task
                // still running at the deadline then fails the status assert.
                while (!tasks.All(t => t.IsCompleted) && DateTime.Now < deadline)
                {
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
                // One more pump handles the messages posted as the last task ended.
                Application.DoEvents();
                Assert.All(tasks, t => Assert.Equal(System.Threading.Tasks.TaskStatus.RanToCompletion, t.Status));
                form.ExportProgressForm.Dispose();
            }
        }

        [Fact]
        public void SingleFileModeWritesTheCheckedFermentersAndTheUnassignedSensorsIntoOneFile()
        {
            var a = AddSensor("Fermenter11", "A", "pH", (15, 1.5), (45, 2.5));
            var b = AddSensor("Fermenter12", "B", "pH", (45, 3.5));
            var c = AddSensor("", "C", "pH", (30, 4.5));
            var file = Path.Combine(folder, "single.csv");

            ExportThroughMenu(file, false);

            // The chosen file name is used as given, and nothing else is written to the folder.
            Assert.Equal(new[] { file }, Directory.GetFiles(folder));
            var rows = Columns(file, a, b, c);
            Assert.Equal("Fermenter11;Fermenter12;", rows[0]);
            // Skip(7) drops the seven header lines. The three data rows are minutes 15, 30 and 45:
            // A alone at 15, C alone at 30, and A with B at 45.
            Assert.Equal(new[] { "1.5;;", ";;4.5", "2.5;3.5;" }, rows.Skip(7));
        }

        [Fact]
        public void MultipleFilesModeWritesOneFilePerCheckedFermenterAndOneForTheUnassignedSensors()
        {
            var a = AddSensor("Fermenter11", "A", "pH", (15, 1.5));
            var b = AddSensor("Fermenter12", "B", "pH", (45, 3.5));
            var c = AddSensor("", "C", "pH", (30, 4.5));

            ExportThroughMenu(Path.Combine(folder, "multi.csv"), true);

            // Each file is named after the chosen file plus an underscore and the fermenter, and
            // the unassigned sensors go to the _unassiged file. The names are sorted ordinally so
            // the comparison is stable.
            Assert.Equal(new[] { "multi_Fermenter11.csv", "multi_Fermenter12.csv", "multi_unassiged.csv" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            // Index 1 is the Sensor header row, and indexes above 6 are the data rows.
            Assert.Equal(new[] { "A", "1.5" }, Columns(Path.Combine(folder, "multi_Fermenter11.csv"), a).Where((r, i) => i == 1 || i > 6));
            Assert.Equal(new[] { "B", "3.5" }, Columns(Path.Combine(folder, "multi_Fermenter12.csv"), b).Where((r, i) => i == 1 || i > 6));
            Assert.Equal(new[] { "C", "4.5" }, Columns(Path.Combine(folder, "multi_unassiged.csv"), c).Where((r, i) => i == 1 || i > 6));
            // B's id must not appear in the Id row of Fermenter11's file.
            Assert.DoesNotContain(b, File.ReadAllLines(Path.Combine(folder, "multi_Fermenter11.csv"))[4].Split(';'));
        }

        [Fact]
        public void MultipleFilesModeKeepsAFolderWhoseNameHoldsTheExtension()
        {
            var a = AddSensor("Fermenter11", "A", "pH", (15, 1.5));
            // The export goes into a folder whose name ends in .csv. The test expects the
            // per-fermenter names to be built from the file name only, with nothing created beside
            // that folder.
            var sub = Directory.CreateDirectory(Path.Combine(folder, "exports.csv")).FullName;

            ExportThroughMenu(Path.Combine(sub, "multi.csv"), true);

            Assert.Equal(new[] { "exports.csv" }, Directory.GetFileSystemEntries(folder).Select(Path.GetFileName));
            Assert.Equal(new[] { "A", "1.5" }, Columns(Path.Combine(sub, "multi_Fermenter11.csv"), a).Where((r, i) => i == 1 || i > 6));
        }
    }
}
