/*
 * Keeps one process-wide controller that loads sensors and groups, polls live sensor values on a
 * timer, and mirrors them into the database, the alert list and the plugin maps. GetInstance
 * builds the object once, and Initialize then runs the startup sequence in a fixed order:
 * collections, database connector, shared Globalvars and Sensorfunctions, sensor and group
 * loading, a first reading, the periodic refresh, and plugins. Each tick either fills dummy values
 * or reads the pipe into Globalvars. It then compares the reported "Name.Element" keys against
 * SensorsLoaded to add or remove sensors, refreshes every sensor, raises min/max alerts and stores
 * the values. Sensors, SensorsLoaded and Groups are shared by these steps and by the public user,
 * role, group and measuring calls, which mostly hand off to DbConnector.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.IO.Pipes;
using System.Linq;
using System.Reactive.Linq;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using ServiceTool;

using VeldaDor;

using EvteRexLogger;

using Microsoft.Extensions.DependencyInjection;

using PluginInterface;
using PluginInterface.Types;

namespace BlueVIS_Middleware
{
    /// <summary>
    /// The constructor is private, so callers go through GetInstance, and only the first call's
    /// progress state is used for startup progress.
    /// </summary>
    public class ControllerMain
    {
        /// <summary>
        /// Resolved once from the logger's service provider when the class is first used, and
        /// shared by every caller.
        /// </summary>
        private static ILog<ControllerMain> Log { get; } =
            LogProvider.GetLogger().GetService<ILog<ControllerMain>>();

        /// <summary>
        /// Progress reporter from the first GetInstance call. IncrementProgState calls
        /// incrementState on it during Initialize and dummy creation, so it must be non-null when
        /// the instance is first built.
        /// </summary>
        private readonly ProgressState _progstate;

        /// <summary>
        /// Holds the single controller built by GetInstance.
        /// </summary>
        private static ControllerMain instance;

        /// <summary>
        /// Shared variable block that Sensorfunctions and FillVars.ReadData receive by ref; the
        /// pipe reads fill it.
        /// </summary>
        private Globalvars _globalVars;

        /// <summary>
        /// Pipe client that FillVars.ReadData receives by ref. It is closed before the read that
        /// follows a failed one, and ResetSensor hands it to a fresh Sensorfunctions.
        /// </summary>
        private NamedPipeClientStream UsedPipe;

        /// <summary>
        /// Built over _globalVars in Initialize. It is used to list sensors and their elements and
        /// to read each value.
        /// </summary>
        private Sensorfunctions SensorFunctions { get; set; }

        /// <summary>
        /// Stays null until InitializePlugins finds the plugin folder; GetPluginFromAssembly treats
        /// null as "not loaded yet" and retries.
        /// </summary>
        private List<AvailablePlugin> AvailablePlugins { get; set; }

        /// <summary>
        /// Only the first call constructs and initializes. Every later call returns the same object
        /// and ignores its progState argument.
        /// </summary>
        public static ControllerMain GetInstance(ProgressState progState = null)
        {
            if (instance == null)
            {
                // The instance is stored before Initialize runs because InitializePlugins calls
                // GetInstance again. The field being set makes that inner call return this object
                // instead of building a second controller.
                instance = new ControllerMain(progState);
                instance.Initialize();
            }
            return instance;
        }

        /// <summary>
        /// Set by FillGlobalVarsFromPipe: true after a failed pipe read, false after a successful
        /// one.
        /// </summary>
        public bool CommunicationError { get; internal set; }

        /// <summary>
        /// Token sources of workers started with stopOnChangeView set; StartBackgroundProcessing
        /// adds them here.
        /// </summary>
        private readonly List<CancellationTokenSource> WorkerToStopOnChange = new List<CancellationTokenSource>();

        /// <summary>
        /// Fetched during field initialization, before the constructor body runs. It supplies
        /// DecimalPlacesToUse for rounding values.
        /// </summary>
        private readonly Configuration _configuration = Configuration.GetInstance();

        /// <summary>
        /// True while the last pipe read succeeded. When it is false, the next
        /// FillGlobalVarsFromPipe closes the pipe before reading again.
        /// </summary>
        private bool gbState = true;

        /// <summary>
        /// Only logs the assembly version and stores the progress reporter. The heavy work is in
        /// Initialize, which GetInstance calls.
        /// </summary>
        private ControllerMain(ProgressState progState)
        {
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Log.Information($"Start of BlueVIS GUI Version {version}");
            this._progstate = progState;
        }

        /// <summary>
        /// Base for views that can be told to rebuild themselves; it declares nothing but
        /// ReloadView.
        /// </summary>
        public abstract class ViewReloader
        {
            public abstract void ReloadView();
        }

        /// <summary>
        /// The order matters. The lists must exist before CreateSensorsAndGroups clears and fills
        /// them, and the connector must exist before anything touches the database. _globalVars
        /// must be created before Sensorfunctions receives it by ref. The five default increments
        /// add 0.2 each, 1.0 in total; creating dummy data adds 0.4 more through
        /// CreateDummyGroupsAndSensors.
        /// </summary>
        private void Initialize()
        {
            Sensors = new List<Sensor>();
            SensorsLoaded = new List<string>();
            Groups = new List<Group>();

            AlertCollection = new AlertCollection();

            this.IncrementProgState();
            this.IncrementProgState();

            this.DbConnector = CreateDbConnector();
            this.IncrementProgState();

            this._globalVars = new Globalvars();
            SensorFunctions = new Sensorfunctions(ref this._globalVars);

            this.CreateSensorsAndGroups();
            this.IncrementProgState();

            // The first reading runs synchronously before the timer starts, so sensors already
            // carry values when startup returns.
            this.RefreshSensorValues();
            this.StartValueProcessing();

            this.IncrementProgState();
            // Plugins are loaded last. If plugin loading throws, for example on a duplicate map
            // key, the exception leaves Initialize and GetInstance.
            this.InitializePlugins();
        }

        /// <summary>
        /// Each call advances the shared progress reporter by val, which is 0.2 unless a caller
        /// passes a fraction.
        /// </summary>
        private void IncrementProgState(double val = 0.2)
        {
            this._progstate.incrementState(val);
        }
        public Action ActionToDoAfterChangesFromBottom { get; set; }
        /// <summary>
        /// Receives the min/max and parameter-error alerts raised by RefreshSensorValuesReal; the
        /// same alerts are also written to the database.
        /// </summary>
        public AlertCollection AlertCollection { get; private set; }

        /// <summary>
        /// Scans the Plugins folder under the application base directory and builds two lookup
        /// maps. TypeToPluginMap is keyed by the stType each plugin reports through GetSensorinfo,
        /// and AssemblyToPluginMap by the plugin file name, such as "X.dll". Blank keys are left
        /// out. Dictionary.Add throws on a repeated key, so two plugins with the same stType or
        /// file name stop loading with an exception. When the folder is missing, AvailablePlugins
        /// and both maps stay null.
        /// </summary>
        private void InitializePlugins()
        {
            var pluginFolder = AppDomain.CurrentDomain.BaseDirectory + "Plugins";
            // GetInstance returns this same object here, because the field was assigned before
            // Initialize ran. The local copy is what gets passed by ref to FindPlugins.
            var globalVars = GetInstance().GlobalVars;
            if (Directory.Exists(pluginFolder))
            {
                Log.Information($"Loading Plugins from: {pluginFolder}");

                Global.Plugins.FindPlugins(pluginFolder, ref globalVars);

                AvailablePlugins = Global.Plugins.PluginCollection.Cast<AvailablePlugin>().ToList();
                this.AssemblyToPluginMap = new Dictionary<string, AvailablePlugin>();
                this.TypeToPluginMap = new Dictionary<string, AvailablePlugin>();
                foreach (AvailablePlugin vp in this.AvailablePlugins)
                {
                    var fileInfo = new FileInfo(vp.AssemblyPath);
                    var softsensorinfo = new Softsensor();
                    vp.Instance.GetSensorinfo(ref softsensorinfo);
                    if (!String.IsNullOrWhiteSpace(softsensorinfo.stType))
                    {
                        this.TypeToPluginMap.Add(softsensorinfo.stType, vp);
                    }

                    if (!String.IsNullOrWhiteSpace(fileInfo.Name))
                    {
                        this.AssemblyToPluginMap.Add(fileInfo.Name, vp);
                    }
                }
            }
            else
            {
                Log.Warning($"Expected plugin directory not found: {pluginFolder}");
            }
        }

        /// <summary>
        /// Looks a plugin up by the file name used as the AssemblyToPluginMap key, extension
        /// included. It loads plugins on demand if they were not loaded yet. A blank name or an
        /// unknown name throws ArgumentException.
        /// </summary>
        public AvailablePlugin GetPluginFromAssembly(string assemblyName)
        {
            if (String.IsNullOrWhiteSpace(assemblyName))
            {
                throw new ArgumentException("invalid assembly name");
            }

            if (this.AvailablePlugins == null)
            {
                this.InitializePlugins();
            }

            if (this.AssemblyToPluginMap.ContainsKey(assemblyName))
            {
                return this.AssemblyToPluginMap[assemblyName];
            }
            else
            {
                throw new ArgumentException("Plugin " + assemblyName + " not found!");
            }
        }

        /// <summary>
        /// Always returns the DbConnectorMySQL2 implementation; every database call in this class
        /// goes through it.
        /// </summary>
        private static DbConnector CreateDbConnector()
        {
            return new DbConnectorMySQL2();
        }

        /// <summary>
        /// Subscribes an Rx interval at IntervalRefreshValues milliseconds; 1000, for example,
        /// gives one tick per second. Each tick starts a new Task, so ticks do not wait for the
        /// previous refresh, and overlap is handled by the RunningRefresh check in
        /// RefreshSensorValuesReal. The token source is local and never cancelled here, so the
        /// subscription lasts as long as the process. The catch only covers creating the
        /// subscription; errors during ticks are handled inside RefreshSensorValues.
        /// </summary>
        private void StartValueProcessing()
        {
            try
            {
                var timer = Observable.Interval(TimeSpan.FromMilliseconds(Configuration.GetInstance().IntervalRefreshValues));
                var cts = new CancellationTokenSource();
                timer.Subscribe(x =>
                {
                    new Task(() =>
                    {
                        this.RefreshSensorValues();
                    }).Start();
                }, cts.Token);
            }
            catch (Exception e)
            {
                Log.Warning("Error-0001,ControllerMain startValueProcessing()", e);
            }
        }

        /// <summary>
        /// Runs action repeatedly on a new Task each tick and returns the token source; cancelling
        /// it ends the subscription. Any refreshValue below 1, including the default -1 and 0,
        /// falls back to IntervalRefreshValues. If action takes longer than the interval, runs
        /// overlap, because a tick does not wait for the previous task.
        /// </summary>
        public CancellationTokenSource StartBackgroundProcessing(Action action, bool stopOnChangeView = false, int refreshValue = -1)
        {
            if (refreshValue < 1)
            {
                refreshValue = Configuration.GetInstance().IntervalRefreshValues;
            }
            var timer = Observable.Interval(TimeSpan.FromMilliseconds(refreshValue));
            var cts = new CancellationTokenSource();
            timer.Subscribe(x =>
            {
                new Task(action).Start();
            }, cts.Token);
            if (stopOnChangeView)
            {
                this.WorkerToStopOnChange.Add(cts);
            }
            return cts;
        }

        /// <summary>
        /// Starts action once on the default task scheduler and returns the running task so the
        /// caller can await or inspect it.
        /// </summary>
        public static Task StartBackgroundProcessingSingleRun(Action action)
        {
            var t = new Task(action);
            t.Start();

            return t;
        }

        /// <summary>
        /// With no filter it returns every group sorted by name. Otherwise it keeps only groups
        /// whose Type equals filter_key exactly and case-sensitively; "fermenter", for example,
        /// returns the groups built from the sensors' fermenter values. Either way the caller gets
        /// a new list, so changing it does not change Groups.
        /// </summary>
        public List<Group> GetGroups(string filter_key = null)
        {
            if (filter_key == null)
            {
                return this.Groups.OrderBy(o => o.Name).ToList();
            }
            List<Group> tmp_groups = new List<Group>();

            foreach (Group g in this.Groups)
            {
                if (g.Type == filter_key)
                {
                    tmp_groups.Add(g);
                }
            }

            return tmp_groups.OrderBy(o => o.Name).ToList();
        }
        /// <summary>
        /// Live sensor objects that the refresh loop updates. CreateDummyGroupsAndSensors replaces
        /// the whole list, and the other methods add to or remove from it.
        /// </summary>
        public List<Sensor> Sensors { get; private set; }
        /// <summary>
        /// The user which is currently logged in. Null when no user is logged in.
        /// </summary>
        public User CurrentUser { get; private set; }
        /// <summary>
        /// List of all existing users.
        /// </summary>
        public List<User> AllUsers
        {
            get
            {
                // Each read queries the database again and returns a new list.
                return this.DbConnector.GetAllUserFromDB();
            }
        }

        /// <summary>
        /// Writes the user, then removes all of the user's roles and inserts roleIDs again, so an
        /// empty list leaves the user without roles. roleIDs must be non-null, because Count is
        /// read only after the user row and the role removal are already written. It returns true
        /// whenever no exception escapes from the connector.
        /// </summary>
        public bool SaveUser(User user, List<int> roleIDs)
        {
            this.DbConnector.InsertUpdateUser(user);
            this.DbConnector.RemoveRolesFromUser(user);
            if (roleIDs.Count > 0)
            {
                this.DbConnector.InsertRolesFromUser(user.UserID, roleIDs);
            }

            return true;
        }
        public Globalvars GlobalVars
        {
            get => this._globalVars;
            set => this._globalVars = value;
        }
        /// <summary>
        /// The password passes through Utilities.EncryptPassword before the database compares it.
        /// Login succeeds only when a user comes back with UserID above 0; a null result makes
        /// dbUser?.UserID null, and null &gt; 0 is false. On failure CurrentUser keeps its previous
        /// value.
        /// </summary>
        public bool UserLogIn(string userName, string password)
        {
            var dbUser = this.DbConnector.CheckUserLogin(userName, Utilities.EncryptPassword(password));
            if (dbUser?.UserID > 0)
            {
                this.CurrentUser = dbUser;
                return true;
            }
            return false;
        }

        public bool UserLogOut()
        {
            this.CurrentUser = null;
            return true;
        }

        /// <summary>
        /// Clears RunningRefresh, the flag RefreshSensorValuesReal checks to skip a pass while
        /// another is running.
        /// </summary>
        public void GracefulShutDown()
        {
            this.RunningRefresh = false;
        }

        /// <summary>
        /// UseDummyValues is read on every call, so switching it in Configuration changes the
        /// source at the next tick. All exceptions are logged here, which keeps timer tasks from
        /// ending in a faulted state.
        /// </summary>
        private void RefreshSensorValues()
        {
            try
            {
                if (Configuration.GetInstance().UseDummyValues)
                {
                    this.RefreshSensorValuesDummy();
                }
                else
                {
                    this.RefreshSensorValuesReal();
                    
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error-0002", e);
            }
        }

        /// <summary>
        /// In dummy mode with CreateDummyValues set, it generates data, writes it to the database
        /// and clears the flag so the next call does not generate again. Both modes then clear the
        /// in-memory lists and reload from the database, so the objects held afterwards are the
        /// database copies. The real mode first writes what the pipe currently reports.
        /// </summary>
        public void CreateSensorsAndGroups()
        {
            if (Configuration.GetInstance().UseDummyValues)
            {
                if (Configuration.GetInstance().CreateDummyValues)
                {
                    this.CreateDummyGroupsAndSensors(Configuration.GetInstance().numFermenter, Configuration.GetInstance().numGroups, Configuration.GetInstance().numSensorsPerGroup);
                    this.DbConnector.InsertUpdateSensor(this.Sensors);
                    this.DbConnector.InsertUpdateGroup(this.Groups);
                    Configuration.GetInstance().CreateDummyValues = false;
                }
                this.Sensors.Clear();
                this.Groups.Clear();
                this.LoadGroupsAndSensorsFromDB();
            }
            else
            {
                this.Sensors.Clear();
                this.Groups.Clear();
                this.CreateSensorsAndGroupsReal();
                this.LoadGroupsAndSensorsFromDB();
            }
        }
        /// <summary>
        /// Set at the start and cleared at the end of RefreshSensorValuesReal; a pass that sees it
        /// set returns at once.
        /// </summary>
        private bool RunningRefresh { get; set; }
        /// <summary>
        /// "Name.Element" keys of loaded sensors. CheckForNewSensors treats any reported key
        /// missing here as a new sensor.
        /// </summary>
        public List<string> SensorsLoaded { get; set; }
        /// <summary>
        /// Filled by InitializePlugins and keyed by the plugin-reported stType.
        /// </summary>
        public Dictionary<string, AvailablePlugin> TypeToPluginMap { get; set; }
        /// <summary>
        /// Filled by InitializePlugins and keyed by the plugin's assembly file name.
        /// </summary>
        public Dictionary<string, AvailablePlugin> AssemblyToPluginMap { get; set; }
        /// <summary>
        /// Holds both "fermenter" groups, derived from each sensor's Fermenter value, and other
        /// groups loaded from the database.
        /// </summary>
        public List<Group> Groups { get; set; }

        public DbConnector DbConnector { get; set; }

        /// <summary>
        /// Reads pipe data into _globalVars. A failed read marks the communication error and drops
        /// every sensor from the fermenter groups, Sensors and SensorsLoaded. As a result the next
        /// successful pass sees all reported sensors as new and adds them again through
        /// CheckForNewSensors. Exceptions are only logged and leave both flags unchanged.
        /// </summary>
        private void FillGlobalVarsFromPipe()
        {
            try
            {
                // After a failed read the pipe is closed first, and ReadData then gets the same
                // ref for its next attempt.
                if (!this.gbState)
                {
                    this.gbState = true;
                    this.UsedPipe?.Close();
                }

                if (!FillVars.ReadData(ref this._globalVars, ref this.UsedPipe, false))
                {
                    this.gbState = false;
                    this.CommunicationError = true;
                    foreach (var oldSensor in this.Sensors)
                    {
                        foreach (var group in this.Groups.Where(group => group.Type == "fermenter"))
                        {
                            group.Sensors.Remove(oldSensor);
                        }
                    }
                    this.Sensors.Clear();
                    this.SensorsLoaded.Clear();
                    return;
                }
                this.CommunicationError = false;
            }
            catch (Exception e)
            {
                Log.Warning("Error-0003", e);
            }
        }

        /// <summary>
        /// True only for sensors of hardware type BlueVary whose element has four characters
        /// starting with "CH". For example, "CH01" matches, while "CH1" and "ch01" do not, because
        /// Substring plus Equals compares the case exactly.
        /// </summary>
        private bool IsBlueVaryChannel(string name, string element)
        {
            return this.SensorFunctions.FindSensor(name) == Sensorfunctions.SensortypeHw.BlueVary &&
                   element.Length == 4 && element.Substring(0, 2).Equals("CH");
        }

        /// <summary>
        /// Builds the list of "sensor.element" keys currently reported through Globalvars. Blank
        /// names and elements are skipped, as are the channel elements IsBlueVaryChannel matches
        /// and repeated keys. A sensor whose elements cannot be listed is skipped; if the sensor
        /// list itself fails, the result is empty.
        /// </summary>
        private List<string> GetMySensorsFromGlobalVars()
        {
            var ret = new List<string>();
            string[] sensors;
            try
            {
                sensors = this.SensorFunctions.ListSensors("", null);
            }
            catch (Exception e)
            {
                Log.Warning("Error-0004", e);
                // An empty list here makes CheckForOldSensors, which compares against it, remove
                // every loaded sensor.
                return ret;
            }
            Log.Debug("Sensor count: " + sensors.Length);
            foreach (var sensor in sensors)
            {
                if (sensor.Trim() != String.Empty)
                {
                    string[] elements;
                    try
                    {
                        elements = this.SensorFunctions.ListSensorElements(sensor, "", null);
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Exception in ListSensorElements(" + sensor + ")", e);
                        continue;
                    }
                    Log.Debug(sensor ?? "");
                    foreach (var element in elements)
                    {
                        if (element.Trim() != String.Empty)
                        {
                            var name = sensor + "." + element;
                            Log.Debug(name);
                            try
                            {
                                // Contains scans the whole list, so removing duplicates costs time
                                // proportional to the number of keys already collected.
                                if (this.IsBlueVaryChannel(sensor, element) || ret.Contains(name))
                                {
                                    continue; // prevent Bluevary from Button
                                }
                                {
                                    ret.Add(name);
                                }
                            }
                            catch (Exception e)
                            {
                                Log.Warning("Exception while trying to get element " + element + " for sensor " + sensor, e);
                            }
                        }
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// One refresh pass. It reads the pipe, adds and removes sensors by comparing keys,
        /// re-reads each sensor's value, raises alerts, and then stores values in the database. The
        /// sensor list is copied into an array first, so other code that changes Sensors during the
        /// loop cannot break the enumeration.
        /// </summary>
        public void RefreshSensorValuesReal()
        {
            if (this.RunningRefresh)
            {
                return;
            }

            this.RunningRefresh = true;
            this.FillGlobalVarsFromPipe();
            var mySensors = this.GetMySensorsFromGlobalVars();
            //Add new sensors
            var newSensors = this.CheckForNewSensors(mySensors);
            var delSensors = this.CheckForOldSensors(mySensors);
            if (newSensors || delSensors)
            {
                Log.Debug($"newSensors: {newSensors}, delSensors: {delSensors}");
            }


            var currentSensors = new Sensor[this.Sensors.Count];
            this.Sensors.CopyTo(currentSensors);
            foreach (var sensor in currentSensors)
            {
                Log.Debug("Refreshing values for " + sensor.Name + "." + sensor.Element);

                try
                {
                    var tmp_sensorvalue = this.SensorFunctions.GetValue(sensor.Name, sensor.Element);
                    // Values and limits are rounded with Math.Round to DecimalPlacesToUse. With 2
                    // places, for example, 12.3456 becomes 12.35.
                    var tmp_value = Math.Round(tmp_sensorvalue.Value, this._configuration.DecimalPlacesToUse);
                    var tmp_min = Math.Round(tmp_sensorvalue.Minimum, this._configuration.DecimalPlacesToUse);
                    var tmp_max = Math.Round(tmp_sensorvalue.Maximum, this._configuration.DecimalPlacesToUse);
                    sensor.Value = tmp_value;
                    sensor.Unit = tmp_sensorvalue.Unit;
                    sensor.MinValue = tmp_min;
                    sensor.MaxValue = tmp_max;
                    sensor.Fermenter = tmp_sensorvalue.Fermenter;
                    sensor.State = tmp_sensorvalue.Status;
                    sensor.SensorType = tmp_sensorvalue.Type.ToString();
                    // Replaces the "0x" prefix with "#", so "0xFF0000" becomes "#FF0000".
                    sensor.Color = tmp_sensorvalue.Color.Replace("0x", "#");

                    //check for alert for min/max
                    if (sensor.AlertCleared && sensor.AlertAccepted)
                    {
                        // Equal min and max, such as 0 and 0, mean no range is set and no check is
                        // done. With min 10, max 20 and value 25, a "max/min" alert is raised.
                        if (tmp_min != tmp_max)
                        {
                            if (tmp_value < tmp_min || tmp_value > tmp_max)
                            {
                                var alert = new Alert(sensor, Utilities.GetDateTimeNow(), "max/min");
                                this.AlertCollection.Add(alert);
                                this.DbConnector.InsertAlarm(alert);
                            }
                        }

                        // Infinite values are flagged in State only inside this block, so a sensor
                        // with a pending alert keeps the plain status.
                        if (double.IsInfinity(tmp_value))
                        {
                            sensor.State = "InfinityErr " + tmp_sensorvalue.Status;
                        }
                    }

                    Log.Verbose(SensorValueToLogString(tmp_sensorvalue));
                }
                catch (Exception e)
                {
                    Log.Warning($"Error-006,Error get Values of Sensor, Sensor: {sensor.Name}.{sensor.Element}({sensor.ID})", e);
                    // A failed read always raises a "parameter error" alert and sets HasError,
                    // whatever the sensor's alert state is.
                    var alert = new Alert(sensor, Utilities.GetDateTimeNow(), "parameter error");
                    this.AlertCollection.Add(alert);
                    this.DbConnector.InsertAlarm(alert);
                    sensor.HasError = true;
                }
            }

            // Values are stored only when at least one sensor exists and GlobalVars.gDongleID is
            // positive; zero or a negative value skips the write.
            if (currentSensors.Length == 0)
            {
                Log.Information("No sensors.");
            }
            else if (this.GlobalVars.gDongleID > 0)
            {
                //Write Values to Database
                try
                {
                    this.DbConnector.InsertSensorValue(new List<Sensor>(currentSensors));
                }
                catch (Exception e)
                {
                    Log.Warning("Error inserting sensor values", e);
                }
            }

            this.RunningRefresh = false;
        }

        /// <summary>
        /// Formats every field of a reading on one line for verbose and debug logging.
        /// </summary>
        private static string SensorValueToLogString(Sensorvalue sensorvalue)
        {
            return "Sensor.Element: " + sensorvalue.Name + "." + sensorvalue.Element + ", " +
                   $"Value: {sensorvalue.Value}, Unit: {sensorvalue.Unit}, " +
                   $"min: {sensorvalue.Minimum}, max: {sensorvalue.Maximum}, " +
                   "Fermenter: " + sensorvalue.Fermenter + ", State: " + sensorvalue.Status + ", " +
                   $"Type: {sensorvalue.Type}, " +
                   "Serial: " + sensorvalue.Serial;
        }

        /// <summary>
        /// Adds sensors whose keys are in mySensors but not in SensorsLoaded. Each key is split at
        /// its first dot, so "A.B.C" gives the name "A" and the element "B.C". Sensors with an
        /// empty fermenter are skipped. New sensors are saved to the database and attached to the
        /// existing fermenter group of that name, or to a new group of type "fermenter". It returns
        /// true when at least one sensor was added.
        /// </summary>
        private bool CheckForNewSensors(List<string> mySensors)
        {
            var newSensors = new Dictionary<string, List<Sensor>>();
            var tmp_sensors = new List<Sensor>();
            var tmp_sensorNames = new List<string>();
            foreach (var sensor in mySensors)
            {
                //The sensors that are newly added are
                //not in the [sensors] hash already
                if (!this.SensorsLoaded.Contains(sensor))
                {
                    tmp_sensorNames.Add(sensor);

                    var tmp_split = sensor.Split(new[] { '.' }, 2);
                    string sensorName = tmp_split[0];

                    string sensorElement = tmp_split[1];
                    Sensorvalue tmp_sensorvalue;

                    try
                    {
                        // Reads the whole sensor with an empty element first. A failure here skips
                        // the key, and the element read below replaces the result.
                        tmp_sensorvalue = this.SensorFunctions.GetValue(sensorName, "");
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Error-0102a: " + sensorName, e);
                        continue;
                    }

                    try
                    {
                        tmp_sensorvalue = this.SensorFunctions.GetValue(sensorName, sensorElement);
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Error-0102b: " + sensor + "]", e);
                        continue;
                    }
                        
                    var fermenter = tmp_sensorvalue.Fermenter;
                    if (fermenter.Length < 1)
                    {
                        Log.Warning("Warning, No Fermenter for Sensor " + sensorName + "." + sensorElement + ".");
                        continue;
                    }

                    var serial = tmp_sensorvalue.Serial;
                    List<String> serials = new List<String>();
                    serials.Add(serial);

                    if (!newSensors.ContainsKey(fermenter))
                    {
                        newSensors.Add(fermenter, new List<Sensor>());
                    }
                        
                    Log.Verbose("Adding new sensor: " + SensorValueToLogString(tmp_sensorvalue));

                    // Sensor.FromSensorvalue builds the object from the element reading, with the
                    // name and element split from the key.
                    var currentSensor = Sensor.FromSensorvalue(sensorName, sensorElement, tmp_sensorvalue);
                    tmp_sensors.Add(currentSensor);
                    newSensors[fermenter].Add(currentSensor);
                }
            }

            if (tmp_sensors.Count > 0)
            {
                // Maps existing fermenter groups by name. Dictionary.Add throws on a repeated
                // name, and this step is outside the try blocks, so fermenter group names must be
                // unique.
                var fermenters = new Dictionary<string, Group>();
                foreach (var group0 in from group0 in this.Groups where @group0.Type == "fermenter" select group0)
                {
                    fermenters.Add(group0.Name, group0);
                }

                try
                {
                    // Sensors are written before the groups that refer to them. If this write
                    // fails, the groups are still written and the sensors are still added to
                    // memory below.
                    this.DbConnector.InsertUpdateSensor(tmp_sensors);
                }
                catch (Exception e)
                {
                    Log.Warning("Error while saving sensor ", e);
                }


                //Add new fermenter and sensor to DB
                try
                {
                    foreach (var key in newSensors.Keys)
                    {
                        if (fermenters.ContainsKey(key))
                        {
                            fermenters[key].addSensor(newSensors[key]);
                            this.DbConnector.InsertUpdateGroup(fermenters[key]);
                        }
                        else
                        {
                            //create a new fermenter
                            var newFermenter = new Group(key, newSensors[key], "fermenter");
                            this.Groups.Add(newFermenter);
                            this.DbConnector.InsertUpdateGroup(newFermenter);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Warning("Error - 0000 DB3, _dbConnector.InsertUpdateGroup(tmp_groups);", e);
                }

                try
                {
                    // The new sensors join Sensors only after the database writes. The caller
                    // copies Sensors after this method returns, so they get values in the same
                    // pass.
                    this.Sensors.AddRange(tmp_sensors);
                    this.SensorsLoaded.AddRange(tmp_sensorNames);
                }
                catch (Exception e)
                {
                    Log.Warning("Error - 7777", e);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the sensor from memory and from SensorsLoaded, marks it dead in the database by
        /// ID, and takes it out of every group that contains it, saving each of those groups. The
        /// first exception stops the remaining steps and is only logged.
        /// </summary>
        private void RemoveSensor(Sensor sensorToRemove)
        {
            try
            {
                this.Sensors.Remove(sensorToRemove);
                this.SensorsLoaded.Remove(sensorToRemove.Name + "." + sensorToRemove.Element);
                this.DbConnector.MarkSensorsDead(sensorToRemove.ID);
                foreach (var group in this.Groups.Where(group => @group.Sensors.Contains(sensorToRemove)))
                {
                    @group.Sensors.Remove(sensorToRemove);
                    this.DbConnector.InsertUpdateGroup(group);
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error - 7777b: " + sensorToRemove.Name + "." + sensorToRemove.Element, e);
            }
        }

        /// <summary>
        /// Re-reads the sensor and copies across every field that differs: fermenter, unit, limits,
        /// state, type, serial and colour. It saves the sensor once if anything changed and returns
        /// whether it did. Exceptions are logged and return the flag as it stood.
        /// </summary>
        private bool CompareAndUpdateSensor(Sensor sensor)
        {
            var changed = false;
            try
            {
                //get sensor value from pipe
                var tmp_sensorvalue = this.SensorFunctions.GetValue(sensor.Name, sensor.Element);

                // A changed fermenter moves the sensor out of the old fermenter group, both in
                // memory and in the database. It then puts the sensor into the group named by the
                // new value, creating that group when none exists. A blank new fermenter leaves
                // the sensor in no fermenter group.
                if (sensor.Fermenter != tmp_sensorvalue.Fermenter)
                {
                    changed = true;

                    var ferm_old = sensor.Fermenter;

                    sensor.Fermenter = tmp_sensorvalue.Fermenter;

                    //remove from old fermenter
                    var tmp_group = this.Groups.Find(g => g.Type == "fermenter" && g.Name == ferm_old);
                    if (tmp_group != null)
                    {
                        tmp_group.Sensors.Remove(sensor);
                        this.DbConnector.RemoveSensorFromGroup(sensor.ID, tmp_group.ID);
                    }
                    //add to new fermenter
                    var tmp_group2 = this.Groups.Find(g => g.Type == "fermenter" && g.Name == tmp_sensorvalue.Fermenter);

                    if (tmp_group2 != null)
                    {
                        tmp_group2.addSensor(sensor);
                        this.DbConnector.InsertUpdateGroup(tmp_group2);
                    }
                    else if (tmp_sensorvalue.Fermenter.Trim().Length > 0)
                    {
                        tmp_group2 = new Group(tmp_sensorvalue.Fermenter, "fermenter", -1);
                        tmp_group2.addSensor(sensor);
                        this.DbConnector.InsertUpdateGroup(tmp_group2);
                        this.Groups.Add(tmp_group2);
                    }
                }

                if (sensor.Unit != tmp_sensorvalue.Unit)
                {
                    sensor.Unit = tmp_sensorvalue.Unit;
                    changed = true;
                }

                if (sensor.MinValue != tmp_sensorvalue.Minimum)
                {
                    sensor.MinValue = tmp_sensorvalue.Minimum;
                    changed = true;
                }

                if (sensor.MaxValue != tmp_sensorvalue.Maximum)
                {
                    sensor.MaxValue = tmp_sensorvalue.Maximum;
                    changed = true;
                }

                if (sensor.State != tmp_sensorvalue.Status)
                {
                    sensor.State = tmp_sensorvalue.Status;
                    changed = true;
                }

                if (sensor.SensorType != tmp_sensorvalue.Type.ToString())
                {
                    sensor.SensorType = tmp_sensorvalue.Type.ToString();
                    changed = true;
                }

                if (sensor.Serial != tmp_sensorvalue.Serial)
                {
                    sensor.Serial = tmp_sensorvalue.Serial;
                    changed = true;
                }

                // An empty colour from the reading never overwrites the stored one; only a
                // non-empty, different value counts as a change.
                var colorTest = tmp_sensorvalue.Color.Replace("0x", "#");
                if (colorTest.Length > 0)
                {
                    if (sensor.Color != colorTest)
                    {
                        sensor.Color = colorTest;
                        changed = true;
                        Log.Debug("Color changed for " + sensor.Name + " from " + sensor.Color + " to " + colorTest);
                    }
                }
                else
                {
                    Log.Debug("Color not set: " + sensor.Name + " tmp_sensorvalue.Color:" + tmp_sensorvalue.Color + " colorTest:" + colorTest);
                }

                if (changed)
                {
                    this.DbConnector.InsertUpdateSensor(sensor);
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error - 0106: " + sensor.Name + "." + sensor.Element, e);
            }

            return changed;
        }

        /// <summary>
        /// First removes every loaded sensor whose key is missing from mySensors, then updates each
        /// remaining sensor from a fresh reading. It returns true if any removal or update
        /// happened.
        /// </summary>
        private bool CheckForOldSensors(List<string> mySensors)
        {
            var changed = false;
            //remove all sensors that are not in the pipe anymore
            foreach (var s in this.Sensors.Where(s => !mySensors.Contains(s.Name + "." + s.Element)).ToList())
            {
                var name = s.Name + "." + s.Element;
                Log.Debug("Sensor " + name + " was not in refreshed list, removing.");
                //remove from sensor list and database
                this.RemoveSensor(s);
                changed = true;
            }

            //Update fermenter of sensor
            foreach (var sensor in this.Sensors)
            {
                if (this.CompareAndUpdateSensor(sensor))
                {
                    changed = true;
                }
            }
            return changed;
        }

        /// <summary>
        /// Startup path for live data. It lists every non-blank sensor and element, reads each one,
        /// and groups the sensors by fermenter, an empty fermenter name included. It writes the
        /// sensors and then one "fermenter" group per name. Nothing is added to Sensors here;
        /// LoadGroupsAndSensorsFromDB loads them afterwards. A failed sensor write returns before
        /// any group is written.
        /// </summary>
        private void CreateSensorsAndGroupsReal()
        {
            var sensors = new List<Sensor>();
            //Key groupname
            var groups = new Dictionary<string, List<Sensor>>();
            string[] tmp_sensors;
            try
            {
                tmp_sensors = this.SensorFunctions.ListSensors("", null);
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                return;
            }

            var tmp_sensorNames = new List<string[]>();
            foreach (var sensorEinheit in tmp_sensors)
            {
                // Only spaces are removed for this test, so a name made only of spaces is skipped
                // while other whitespace still counts.
                if (sensorEinheit.Replace(" ", String.Empty).Length >= 1)
                {
                    string[] tmp_elements;
                    try
                    {
                        tmp_elements = this.SensorFunctions.ListSensorElements(sensorEinheit, "", null);
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Unexpected Exception. sensorEinheit: " + sensorEinheit, e);
                        continue;
                    }
                    foreach (var element in tmp_elements)
                    {
                        if (element.Replace(" ", String.Empty).Length >= 1)
                        {
                            tmp_sensorNames.Add(new[] { sensorEinheit, element });
                        }
                    }
                }
            }
            //get Values
            foreach (var tmp_sensorName in tmp_sensorNames)
            {
                // Each reading has its own try, so one failing sensor is logged and left out while
                // the rest are still created.
                try
                {
                    var sensorName = tmp_sensorName[0];
                    var sensorElement = tmp_sensorName[1];
                    var tmp_sensorvalue = this.SensorFunctions.GetValue(sensorName, sensorElement);
                    var value = Math.Round(tmp_sensorvalue.Value, this._configuration.DecimalPlacesToUse);
                    var unit = tmp_sensorvalue.Unit;
                    var min = Math.Round(tmp_sensorvalue.Minimum, this._configuration.DecimalPlacesToUse);
                    var max = Math.Round(tmp_sensorvalue.Maximum, this._configuration.DecimalPlacesToUse);
                    var fermenter = tmp_sensorvalue.Fermenter;
                    var state = tmp_sensorvalue.Status;
                    var type = tmp_sensorvalue.Type.ToString();
                    var serial = tmp_sensorvalue.Serial;
                    var color = tmp_sensorvalue.Color.Replace("0x", "#");

                    if (!groups.ContainsKey(fermenter))
                    {
                        groups.Add(fermenter, new List<Sensor>());
                    }

                    var tmp_sensor = new Sensor(sensorName, value, unit, min, max, fermenter, state, type, sensorElement, serial, color);

                    sensors.Add(tmp_sensor);
                    groups[fermenter].Add(tmp_sensor);
                }
                catch (Exception e)
                {
                    Log.Warning("Unexpected Exception", e);
                }
            }

            try
            {
                this.DbConnector.InsertUpdateSensor(sensors);
            }
            catch (Exception e)
            {
                Log.Warning("Error - 0000 DB6, _dbConnector.InsertUpdateSensor(tmp_sensors)", e);
                return;
            }

            var tmp_groups = new List<Group>();

            foreach (var entry in groups)
            {
                tmp_groups.Add(new Group(entry.Key, groups[entry.Key], "fermenter"));
            }
            try
            {
                this.DbConnector.InsertUpdateGroup(tmp_groups);
            }
            catch (Exception e)
            {
                Log.Warning("Error - 0000 DB7, _dbConnector.InsertUpdateGroup(tmp_groups)", e);
            }
        }

        /// <summary>
        /// Rebuilds Sensors, SensorsLoaded and Groups from the database, appending to whatever the
        /// lists already hold. For each sensor, the group-ID map gives a flag per group, and a true
        /// flag adds the group as a favourite. The colour map is read with the same group IDs, so
        /// it needs an entry for each of them. Fermenter groups without sensors are left out, while
        /// other groups are kept even when empty.
        /// </summary>
        private void LoadGroupsAndSensorsFromDB()
        {
            var groups_sensors = new Dictionary<int, List<Sensor>>();

            var sensorsDB = this.DbConnector.GetSensorsFromDB();
            foreach (var sensor in sensorsDB)
            {
                var groups = this.DbConnector.GetGroupIDsForSensor(sensor);
                var tmp_colors = this.DbConnector.GetGroupColorsForSensor(sensor);

                foreach (var group in groups.Keys)
                {
                    sensor.SetColorForGroup(tmp_colors[@group], @group);
                    if (groups[@group])
                    {
                        sensor.AddFavoriteGroup(@group);
                    }
                    if (groups_sensors.ContainsKey(@group))
                    {
                        groups_sensors[group].Add(sensor);
                    }
                    else
                    {
                        groups_sensors.Add(@group, new List<Sensor>());
                        groups_sensors[@group].Add(sensor);
                    }
                }

                this.Sensors.Add(sensor);
                this.SensorsLoaded.Add(sensor.Name + "." + sensor.Element);
            }

            var groups_from_db = this.DbConnector.GetGroupsFromDB();
            foreach (var group in groups_from_db)
            {
                if (groups_sensors.ContainsKey(group.ID))
                {
                    group.addSensor(groups_sensors[group.ID]);
                }
                //Only show fermenter (type = 'fermenter') if it have sensors
                if (group.Type != "fermenter")
                {
                    this.Groups.Add(group);
                }
                else
                {
                    if (groups_sensors.ContainsKey(group.ID))
                    {
                        this.Groups.Add(group);
                    }
                }
            }
        }

        /// <summary>
        /// Returns Dictionary of values for a given sensor and a given timespan.
        /// Key for the Returned value is the sensor id.
        /// The inner Dictionary contains the Value (saved values between the given timespans). The key of this dictionary is the timestamp when the value was saved.
        /// </summary>
        /// <param name="sensorID">ID of the sensor values are requested from.</param>
        /// <param name="from">UnixTimestamp.  Records after this date are returned. If omitted the last hour will be used.</param>
        /// <param name="to">UnixTimestamp.  Records prior to this date are returned. If omitted the current date/time will be used.</param>
        /// <returns>Dictionary(inner Dictionary) of values from the given sensorID between from and to select. The key of the outer key is the given sensor id. The key of the inner Dictionary is the timestamp for the saved value.</returns>
        public Dictionary<DateTime, double> GetValuesForSensor(int sensorID, double from, double to = -1)
        {
            return this.DbConnector.ReadValuesForSensor(sensorID, from, to);
        }
        /// <summary>
        /// Returns Dictionary of values for a given sensor and a given timespan.
        /// Key for the Returned value is the sensor id.
        /// The inner Dictionary contains the Value (saved values between the given timespans). The key of this dictionary is the timestamp when the value was saved.
        /// </summary>
        /// <param name="sensorID">ID of the sensor values are requested from.</param>
        /// <param name="from">DateTime.  Records after this date are returned.</param>
        /// <param name="to">DateTime.  Records prior to this date are returned.</param>
        /// <returns>Dictionary(inner Dictionary) of values from the given sensorID between from and to select. The key of the outer key is the given sensor id. The key of the inner Dictionary is the timestamp for the saved value.</returns>
        public Dictionary<DateTime, double> GetValuesForSensor(int sensorID, DateTime from, DateTime to)
        {
            return this.DbConnector.ReadValuesForSensor(sensorID, from, to);
        }
        /// <summary>
        /// Returns Dictionary of Dictionarys (outer key is the sensorID) of values for a given sensor and a given timespan.
        /// Key for the Returned value is the sensor id.
        /// The inner Dictionary contains the Value (saved values between the given timespans). The key of this dictionary is the timestamp when the value was saved.
        /// </summary>
        /// <param name="sensorID">Array of sensorIDs.</param>
        /// <param name="from">UnixTimestamp. Records after this date are returned. If omitted the last hour will be used.</param>
        /// <param name="to">UnixTimestamp.  Records prior to this date are returned. If omitted the current date/time will be used.</param>
        /// <returns>Dictionary(outer Dictionary) of Dictionary (innner Dictionary) of values from the given sensorID between from and to select.The key of the inner Dictionary is the timestamp for the saved value. The key of the outer key is the given sensor id. </returns>
        public Dictionary<int, Dictionary<DateTime, double>> GetValuesForSensor(int[] sensorID, double from, double to = -1)
        {
            return this.DbConnector.ReadValuesForSensor(sensorID, from, to);
        }

        /// <summary>
        /// Adds the group to memory if it is not already there. It removes the group's sensor links
        /// in the database before writing the group again.
        /// </summary>
        public void SaveUpdateGroup(Group group)
        {
            if (!this.Groups.Contains(group))
            {
                this.Groups.Add(group);
            }
            this.DbConnector.RemoveSensorsFromGroup(group);
            this.DbConnector.InsertUpdateGroup(group);
        }
        /// <summary>
        /// The database rows are deleted even when the group is not in memory. The sensor links are
        /// removed before the group itself.
        /// </summary>
        public void DeleteGroup(Group group)
        {
            if (this.Groups.Contains(group))
            {
                this.Groups.Remove(group);
            }
            this.DbConnector.RemoveSensorsFromGroup(group);
            this.DbConnector.DeleteGroup(group);
        }

        public Dictionary<int, string[]> GetAllRoles()
        {
            return this.DbConnector.GetRoles();
        }

        /// <summary>
        /// With the default userID, it checks the logged-in user; with nobody logged in, -1 is
        /// passed to the query. User ID 1 passes every check, although its rights are still
        /// queried. Otherwise the right's ID from Rights.RightsID must appear in the user's rights.
        /// </summary>
        public bool UserHasRight(Rights.ListOfRights right, int userID = -1)
        {
            if (userID < 0 && this.CurrentUser != null)
            {
                userID = this.CurrentUser.UserID;
            }

            var rights = this.DbConnector.GetRightFromUser(userID);
            if ((userID == 1) || rights.Contains(Rights.RightsID[right]))
            {
                return true;
            }
            return false;
        }

        public List<int> UserRoles(int userID)
        {
            return this.DbConnector.GetRolesFromUser(userID);
        }

        /// <summary>
        /// Roles: all existing roles
        /// Rights: all existing rights
        /// </summary>
        /// <returns>Dictionary of Dictionaries: userroles by right, each with a list of names and flags for active</returns>
        public Dictionary<Rights.ListOfRights, BindableDynamicDictionary> GetAllRolesRights()
        {
            return this.DbConnector.GetRolesPerRightDynamic();
        }

        /// <summary>
        /// Saves Rights and Roles to the Database. 
        /// </summary>
        /// <param name="list"> List of all Paires of Right and Roles as a Dynamic Dictionary.</param>
        /// <returns>The result of saving to the database.</returns>
        public bool SaveRolesRights(List<BindableDynamicDictionary> list)
        {
            return this.DbConnector.InsertUpdateRolesRights(list);
        }
        /// <summary>
        /// Start maps to state 0 and stop to state 1. CurrentUser must be set, because its UserID
        /// is read for the record. It returns whatever the connector returns.
        /// </summary>
        public int SaveMeasuring(String name, int measuringID, int groupID, bool start = true)
        {
            int state = 0;
            if (!start)
            {
                state = 1;
            }
            return this.DbConnector.InsertMeasuring(name, measuringID, groupID, this.CurrentUser.UserID, state);
        }

        public Dictionary<int, string> GetMeasuringFromGroup(Group group, int state)
        {
            return this.DbConnector.GetMeasuringFromGroup(group.ID, state);
        }
        public Dictionary<string, DateTime> GetValuesForMeasuring(int mID)
        {
            return this.DbConnector.GetValuesForMeasuring(mID);
        }

        /// <summary>
        /// Writes the role. For a new role, shown by a negative id, it also writes one entry per
        /// known right with access off. It returns true whenever no exception escapes.
        /// </summary>
        public bool SaveRole(String Name, String description, int id = -1)
        {
            this.DbConnector.InsertUpdateRole(Name, description, id);
            if (id < 0)
            {
                List<BindableDynamicDictionary> list = new List<BindableDynamicDictionary>();
                // create default right settings, for the new role
                foreach (Rights.ListOfRights rightsType in Rights.RightsID.Keys)
                {
                    var r = new BindableDynamicDictionary
                    {
                        Name = Rights.RightsName[rightsType],
                        Description = Rights.RightsDescription[rightsType],
                        ID = Rights.RightsID[rightsType]
                    };
                    // Name here is the method parameter, the role name, not r.Name. Each entry
                    // therefore sets the new role's flag for that right to false.
                    r[Name] = false;
                    list.Add(r);
                }

                this.DbConnector.InsertUpdateRolesRights(list);
            }

            return true;
        }
        /// <summary>
        /// Uses a short-lived Sensorfunctions over the shared Globalvars and the current pipe, and
        /// disposes it after the reset.
        /// </summary>
        public void ResetSensor(Sensor sensor)
        {
            var sf = new Sensorfunctions(ref this._globalVars);
            sf.ResetSensor(sensor.Name, this.UsedPipe);
            sf.Dispose();
        }

        /// <summary>
        /// Shared random source for dummy values, units, types and group members.
        /// </summary>
        private readonly Random random = new Random();
        private readonly string[] units = { "vol. %", "rpm", "°C", "l/h", "%", "bar", "%", "kg", "rpm", "%" };
        private readonly string[] types = { "Ingas", "Outgas", "pH", "pO2", "pCO2", "Glucose", "Lactate", "Stirrer", "Pump", "Massflow_in", "Softsensor", "Thermostat", "CH4", "H2", "CO", "Ethanol", "Additional", "Pressure", "Temperature", "Counter" };


        public void RefreshSensorValuesDummy()
        {
            foreach (var s in this.Sensors)
            {
                s.Value = Convert.ToDouble(random.Next(0, 9).ToString() + "," + random.Next(0, 9).ToString() + random.Next(0, 9).ToString());
            }

            if (this.Sensors.Count > 0)
            {
                try
                {
                    this.DbConnector.InsertSensorValue(this.Sensors);
                }
                catch (Exception e)
                {
                    Log.Warning("Error-0008 DB, _dbConnector.InsertSensorValue(_sensors)", e);

                }
            }
            else
            {
                Log.Warning("Error-0009, _sensors.Count < 0, _sensors.Count:");
            }


        }

        /// <summary>
        /// Creates fermenter groups of sensorPerGroup sensors each, then groups of random sensors,
        /// and replaces Sensors and Groups with the new lists. Sensor names are numbered straight
        /// through the fermenters as j + (i - 1) * sensorPerGroup; with 3 per group, the first
        /// sensor of fermenter 2 is "Sensor 4". Each sensor gets the range 0 to 999 and the element
        /// "Element00".
        /// </summary>
        public void CreateDummyGroupsAndSensors(int fermenter, int groups, int sensorPerGroup)
        {
            var sensors = new List<Sensor>();
            var dummy_groups = new List<Group>();
            //Fermenter
            for (int i = 1; i <= fermenter; i++)
            {
                var fermenterName = "Fermenter " + i.ToString();
                var sensorList = new List<Sensor>();
                for (int j = 1; j <= sensorPerGroup; j++)
                {
                    var tmp_value = Convert.ToDouble(random.Next(0, 9).ToString() + "," + random.Next(0, 9).ToString() + random.Next(0, 9).ToString());
                    // Next(0, 9) picks one of the units at index 0 to 8. Next(0, types.Length - 1)
                    // picks one of the types at index 0 to 18 out of the 20.
                    var tmp_sensor = new Sensor("Sensor " + ((j) + (i - 1) * sensorPerGroup).ToString(), tmp_value, this.units[random.Next(0, 9)], 0, 999, "Fermenter " + i.ToString(), "none state", this.types[random.Next(0, this.types.Length - 1)], "Element00", "<none>", "");
                    sensors.Add(tmp_sensor);
                    sensorList.Add(tmp_sensor);
                }
                var tmp_group = new Group(fermenterName, sensorList, "fermenter");
                dummy_groups.Add(tmp_group);
                // Adds 0.2 / fermenter per fermenter, 0.2 in total; with 4 fermenters each step
                // adds 0.05.
                this.IncrementProgState(0.2 / fermenter);
            }

            this.Sensors = sensors;
            this.Groups = dummy_groups;

            //Groups
            var sensorsArray = this.Sensors.ToArray();
            for (int i = 1; i <= groups; i++)
            {
                var groupName = "Group " + i.ToString();
                var sensorList = new List<Sensor>();
                for (int j = 1; j <= sensorPerGroup; j++)
                {
                    // Members are drawn with replacement, so a group can hold the same sensor
                    // twice. If no sensors were created and groups is positive, the array is empty
                    // and indexing it throws.
                    var tmp_sens = sensorsArray[random.Next(0, sensorsArray.Length)];
                    sensorList.Add(tmp_sens);
                }
                var tmp_group = new Group(groupName, sensorList, "group");
                this.Groups.Add(tmp_group);
                this.IncrementProgState(0.2 / groups);
            }
        }
    }
}
