/*
 * Runs a Windows service that loads an XML configuration into a shared static Globalvars instance,
 * checks a license dongle and loads plugins, then keeps device communication going with timers and
 * background threads. OnStart must run LoadConfiguration first, because it replaces
 * globalVariables, which every later step and every worker reads. A one-second timer drives the
 * main cycle: it advances a round counter, restarts any serial or Modbus interface thread that has
 * stopped, raises refresh flags, runs the plugin soft sensors and saves the configuration when
 * GbSave is set. A 15-minute timer requests full refreshes, and a one-minute timer repeats the
 * license check. OnStop clears Enabled, unhooks the timers and aborts the interface threads and
 * the long-running threads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using VeldaDor;
using System.IO.Ports;
using System.IO;
using System.Timers;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Data.SqlClient;
using PluginInterface;
using PluginInterface.Types;
using WSMBS;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusService
{
    using PluginInterface.Types;
    using EvteRexLogger;

    public class BlueService : ServiceBase
    {
        /// <summary>
        /// The logger is resolved once, when the type is first used, and is then shared by every
        /// static and instance member.
        /// </summary>
        private static ILog<BlueService> Log { get; } = LogProvider.GetLogger().GetService<ILog<BlueService>>();

        /// <summary>
        /// Shared state for the whole process: LoadConfiguration and GenerateEmptyConfigurationFile
        /// replace this reference, so code that holds an older reference keeps working on the
        /// replaced object.
        /// </summary>
        public static Globalvars globalVariables = new Globalvars();

        /// <summary>
        /// Starts true and is set false only in OnStop; it is public static so code outside this
        /// class can read it.
        /// </summary>
        public static bool Enabled { get; private set; } = true;
        public static bool GbRefreshOPC { get; set; }
        public static bool GbRefreshTCP { get; set; }
        public static bool GbRefreshBVTCP { get; set; }
        public static bool GbRefreshTrace { get; set; }
        public static bool GbRetry { get; set; }
        public static bool GbSave { get; set; }
        /// <summary>
        /// Set by LoadConfiguration; every later Config.saveConfig call in this class writes to
        /// this path.
        /// </summary>
        public static string ConfigFilePath { get; private set; }

        /// <summary>
        /// Drives Timer1_Tick, the main cycle; each tick increments iRoundcounter, and the
        /// interface and refresh throttles count in these one-second rounds.
        /// </summary>
        private readonly System.Timers.Timer timer1 = new System.Timers.Timer(1000);
        private readonly System.Timers.Timer timer2 = new System.Timers.Timer(900000); // 15 minuten 
        private readonly System.Timers.Timer timer3 = new System.Timers.Timer(60000); // für die Lizenzprüfung
        /// <summary>
        /// Filled by LoadPlugins in the order the plugin collection enumerates; stays null if
        /// loading throws before the array is created, and SoftsensorFunction checks for that.
        /// </summary>
        private static AvailablePlugin[] gPlugins;
        private readonly BlueVaryFunctions BlueVaryFunc = new BlueVaryFunctions();
        /// <summary>
        /// One static counter shared by all Reglo interfaces, not one per interface; see
        /// RegloSubfunction.
        /// </summary>
        private static int giRegloerror;


        public BlueService()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Holds the five long-running threads from StartThreads so that StopThreads can abort them
        /// and wait for them to stop.
        /// </summary>
        private List<Thread> Threads { get; set; } = new List<Thread>();

        /// <summary>
        /// Runs a full start and then a full stop on the calling thread, so the threads started by
        /// OnStart are aborted straight away by OnStop.
        /// </summary>
        internal void StartAndStop(string[] args)
        {
            this.OnStart(args);
            this.OnStop();
        }


        private void InitializeComponent()
        {
            this.ServiceName = "BlueService";
        }

        private IContainer components;

        /// <summary>
        /// If any step throws, the later steps are skipped; after a configuration failure, for
        /// example, no plugins, timers or threads are started and the service keeps running idle.
        /// </summary>
        protected override void OnStart(string[] args) //✅
        {
            try
            {  // wird beim Start des Dienstes ausgeführt
                Log.Information($"BlueService starting");
                // Konfigurationsdatei wird geladen
                LoadConfiguration();
                // Lizenz wird geprüft
                CheckLicenseDongle();

                // Modbus Ermöglichen
                for (int i = 0; i < globalVariables.NO_OF_BLUEINONE; i++)
                {
                    // Only entries with a name count as configured; the rest keep the ModState
                    // they got from the configuration.
                    if (!String.IsNullOrEmpty(globalVariables.gBlueInOne[i].Preferences.stName))
                    {
                        globalVariables.gBlueInOne[i].Preferences.ModState = BlueInOneModbusStates.OK;
                    }
                }

                // Plugins werden geladen
                LoadPlugins();

                // Timer werden gestartet
                StartTimer();
                // Threads werden gestartet.
                StartThreads();
                Log.Information($"Background Service started!");
            }
            catch (LoadConfigurationException exception)
            {
                // ServiceNotification lets a service show the box on the active desktop even
                // though it has no user interface of its own.
                MessageBox.Show($"An exception occured while trying to load the configuration file!\r\nFor further information consult the systems eventLog", "Exception occured!", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification);
                Log.Warning("BlueService.LoadConfiguration() triggered an Exception!", exception);
            }
            catch (Exception exception)
            {
                Log.Warning("Service.OnStart() triggered an Exception!", exception);
            }

        }
        /// <summary>
        /// Enabled is cleared before anything is torn down; the per-interface threads are handled
        /// here, while the threads in the Threads list are handled by StopThreads at the end.
        /// </summary>
        protected override void OnStop() // ✅
        {
            Enabled = false;
            PipeHandler.CloseAll();
            // Timer werden angehalten.
            StopTimer();

            // Alle laufenden Uart-Prozesse werden getötet.
            for (int i = 0; i < globalVariables.NO_OF_INTERFACES; i++)
            {
                
                if (globalVariables.gComInterface[i].t1 != null)
                {
                    // Every live thread, whether running, sleeping or blocked (WaitSleepJoin), is
                    // aborted and has its connector closed.
                    if (globalVariables.gComInterface[i].t1.IsAlive)
                    {
                        // Abort comes before Close, so the connector is closed only after the
                        // thread has been told to end; a Close failure is logged and the loop goes
                        // on with the next interface.
                        globalVariables.gComInterface[i].t1.Abort();
                        try
                        {
                            globalVariables.gComInterface[i].Connector.Close();
                        }
                        catch (Exception ex)
                        {
                            Log.Warning($"Service.OnStop() triggered an Exception!", ex);
                        }
                    }

                }
            }

            // Threads werden angehalten.
            StopThreads();
            Log.Information($"Background Service stopped!");
        }
        /// <summary>
        /// Three outcomes: the file reads fine; the file exists but reading returns false, so it is
        /// backed up and replaced by a default; or there is no file, so a default is written.
        /// Exceptions from the first two paths become LoadConfigurationException, which OnStart
        /// reports with a message box.
        /// </summary>
        private static void LoadConfiguration()//✅
        {
            ConfigFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BlueServiceConfig.xml");
            // Starts from defaults so that a failed read does not leave a half-filled object from
            // an earlier load.
            globalVariables = new Globalvars();

            if (File.Exists(ConfigFilePath))
            {
                try
                {
                    if (Config.ReadExternalConfigFile(ConfigFilePath, ref globalVariables))
                    {
                        Log.Information($"Configuration file loaded from {ConfigFilePath}");
                    }
                    else
                    {
                        Log.Warning($"Error loading configuration file {ConfigFilePath}");
                        // The backup is taken before GenerateEmptyConfigurationFile overwrites the
                        // same path, so the unreadable content is kept.
                        CreateBackupOfFile(ConfigFilePath);
                        Log.Information("Created backup of corrupted file and continue with default configuration file!");
                        GenerateEmptyConfigurationFile();
                    }

                }
                catch (Exception exception)
                {
                    // This also wraps exceptions from CreateBackupOfFile and
                    // GenerateEmptyConfigurationFile, because they run inside the same try.
                    throw new LoadConfigurationException(exception.Message, exception);
                }
            }
            else
            {
                // We couldn't find any config file
                GenerateEmptyConfigurationFile();
            }
        }

        /// <summary>
        /// Replaces globalVariables with defaults and writes them straight to ConfigFilePath,
        /// overwriting any file there.
        /// </summary>
        private static void GenerateEmptyConfigurationFile() //✅
        {
            globalVariables = new Globalvars();
            Config.saveConfig(ConfigFilePath, ref globalVariables);
            Log.Information($"Default configuration File was generated at {ConfigFilePath}");
        }
        private static void CreateBackupOfFile(string filePath) //✅
        {
            if (File.Exists(filePath))
            {
                // The timestamp is added after the full name, extension included, so
                // BlueServiceConfig.xml becomes BlueServiceConfig.xml followed by
                // yyyy_MM_dd_HH_mm_ss and .bak.
                var backupFilePath = filePath + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss") + ".bak";
                // File.Copy without the overwrite flag throws if a backup with the same
                // second-resolution name already exists.
                File.Copy(filePath, backupFilePath);
                Log.Information($"Created Backupfile!");
                Log.Debug($"Source file: " + filePath);
                Log.Debug($"Destination file: " + backupFilePath);
            }
        }

        /// <summary>
        /// Plugins come from the Plugins folder under the service base directory; FindPlugins
        /// receives globalVariables by reference, so it must run after LoadConfiguration.
        /// </summary>
        private static void LoadPlugins() //✅
        {
            try
            {
                PluginInterface.Global.Plugins.FindPlugins(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Plugins"), ref globalVariables);
                // The array is sized from the collection count before it is copied, and the index
                // i used here is the one logged next to each assembly path.
                gPlugins = new AvailablePlugin[PluginInterface.Global.Plugins.PluginCollection.Count];
                Log.Information($"The following plugins were loaded:");
                var i = 0;
                foreach (AvailablePlugin plugin in PluginInterface.Global.Plugins.PluginCollection)
                {
                    gPlugins[i] = plugin;
                    Log.Information($"{i,2} : {plugin.AssemblyPath}");
                    i++;
                }
            }
            catch (Exception exception)
            {
                Log.Warning($"Exception", exception);
            }
        }

        /// <summary>
        /// On failure the exception is only logged and gKeyState keeps its previous value; at
        /// start-up that is the default from a freshly created Globalvars.
        /// </summary>
        private static void CheckLicenseDongle()//✅
        {
            Security sec = new Security();
            try
            {
                // SoftsensorFunction compares fermenter numbers with gKeyState.iFermenter, so this
                // result limits which soft sensors run.
                globalVariables.gKeyState = sec.CheckDongle();
            }
            catch (Exception exception)
            {
                Log.Warning($"Error during license validation", exception);
            }
        }
        /// <summary>
        /// Each call adds the handlers again; StopTimer removes one subscription of each handler.
        /// </summary>
        private void StartTimer()//✅
        {

            // System.Timers.Timer raises Elapsed on thread-pool threads, so a tick that runs
            // longer than the interval can overlap the next one.
            this.timer1.Elapsed += Timer1_Tick;

            this.timer1.Start();


            this.timer2.Elapsed += Timer2_Tick;

            this.timer2.Start();

            this.timer3.Elapsed += Timer3_Tick;

            this.timer3.Start();
        }

        /// <summary>
        /// Five threads are started and each is added to Threads before Start; besides the first,
        /// four are set to STA before they start, as SetApartmentState requires.
        /// </summary>
        private void StartThreads()//✅
        {
            // Create and start the thread for handling Server instances
            Thread tComHandling = new Thread(new ServerInstanceClass().ServerInstance) { Name = "ComThread " + this.ToString() };
            // Registered in Threads so that StopThreads can find and abort it.
            this.Threads.Add(tComHandling);
            tComHandling.Start();

            // Create and start the thread for handling Foreign Modbus TCP operations
            Thread tModTCP = new Thread(FremdsensorFunctions.ForeignModTCPThread) { Name = "ModbusTCP-Thread" };
            tModTCP.SetApartmentState(ApartmentState.STA);
            this.Threads.Add(tModTCP);
            tModTCP.Start();

            // Create and start the thread for handling BlueVary TCP operations
            Thread tModTCPBV = new Thread(BlueVaryFunc.BlueVaryTCPThread) { Name = "ModbusTCP-Thread BlueVary" };
            tModTCPBV.SetApartmentState(ApartmentState.STA);
            this.Threads.Add(tModTCPBV);
            tModTCPBV.Start();

            // Create and start the thread for handling Foreign Trace TCP operations
            Thread tTraceTCP = new Thread(FremdsensorFunctions.ForeignTraceTCPThread) { Name = "Trace-Thread" };
            tTraceTCP.SetApartmentState(ApartmentState.STA);
            this.Threads.Add(tTraceTCP);
            tTraceTCP.Start();

            // Same pattern as the TCP threads above: STA apartment, registered, then started.
            Thread tKryoTCP = new Thread(Kryo.Kryo_Thread) { Name = "Kryo-Thread" };
            tKryoTCP.SetApartmentState(ApartmentState.STA);
            this.Threads.Add(tKryoTCP);
            tKryoTCP.Start();

        }



        /// <summary>
        /// Only the Elapsed handlers are removed; the timer objects are not stopped or disposed
        /// here.
        /// </summary>
        private void StopTimer()//✅
        {
            this.timer1.Elapsed -= Timer1_Tick;
            this.timer2.Elapsed -= Timer2_Tick;
            this.timer3.Elapsed -= Timer3_Tick;
        }

        /// <summary>
        /// Called at the end of OnStop, after the interface threads are aborted; the first 200 ms
        /// wait comes before any abort.
        /// </summary>
        private void StopThreads()//✅
        {
            Log.Debug($"Stopping threads:");
            var i = 0;

            Task.Delay(200).Wait();

            // Up to 12 rounds run, because the condition passes for i = 0..10. Each round ends
            // with a 200 ms wait, so after the first delay this waits at most about 2.4 s. Every
            // live thread is aborted, and each round drops those that reached Stopped.
            do
            {
                this.Threads
                    .Where(t => t.IsAlive)
                    .ToList()
                    .ForEach(t =>
                    {
                        t.Abort();
                    });

                Task.Delay(200).Wait();

                this.Threads.ForEach(t =>
                {
                    Log.Debug($"{t.Name} {t.ThreadState} ");
                });

                this.Threads.RemoveAll(
                    t => t.ThreadState == ThreadState.Stopped);

            } while (i++ <= 10 && this.Threads.Count > 0);



            // Threads still in the list after the loop are only logged and left as they are.
            if (this.Threads.Count > 0)
            {
                Log.Debug($"Could not stop threads:");
                this.Threads.ForEach(t =>
                {
                    Log.Debug($"T.{t.Name} {t.ThreadState} ");
                });
            } else {
                Log.Debug("All threads stopped.");
            }
        }

        /// <summary>
        /// For each soft sensor slot: if it is not licensed, bState is cleared; if it is licensed
        /// and running, each plugin whose file name matches computes it; if it is licensed but not
        /// running, its values are set to zero.
        /// </summary>
        private static void SoftsensorFunction() //✅
        {
            for (var i = 0; i < globalVariables.NO_OF_SOFTSENSOREN; i++)
            {
                var Softsensor = globalVariables.gSoftsensor[i];

                // Only status is used below; upperlimit is not read in this method.
                var (upperlimit, status) = VeldaDor.License.CheckSensorLicense(Softsensor.stFermenter, Softsensor.Sensortype, globalVariables, Softsensor.stName);


                // Both conditions must hold; for example, with gKeyState.iFermenter = 2, a sensor
                // on fermenter number 3 is set to bState = false even when status is true.
                if (VeldaDor.License.Fermenternumber(Softsensor.stFermenter) <= globalVariables.gKeyState.iFermenter
                    && status)
                {

                    if (Softsensor.bRunning)
                    {
                        // Every plugin with a matching file name is run, so duplicate file names
                        // mean more than one CalcFunction call for the same sensor in one tick.
                        if (gPlugins != null)
                            if (gPlugins.Length > 0)
                                foreach (var plugin in gPlugins)
                                {
                                    try
                                    {
                                        // Matched on the file name of AssemblyPath, compared
                                        // exactly and case-sensitively with stPlugin.
                                        if (Path.GetFileName(plugin.AssemblyPath) == Softsensor.stPlugin)
                                        {
                                            // Instance is one object per plugin, shared by every
                                            // soft sensor that names that plugin; giSensor is set
                                            // to the current index before each use.
                                            var Sample = plugin.Instance;

                                            // Initialize runs only while gbInit is false, so it
                                            // depends on the plugin setting gbInit once it has
                                            // initialized.
                                            if (Sample.gbInit == false)
                                            {
                                                Sample.Initialize(ref globalVariables, i);
                                            }
                                            Sample.giSensor = i;
                                            // Sensor values are filled in before the plugin reads
                                            // the sensor info and computes, so CalcFunction sees
                                            // the current inputs.
                                            Softsensor.FillSensorvalues(globalVariables, i, ref Softsensor);
                                            Sample.GetSensorinfo(ref Softsensor);

                                            // The formula is saved before the call so that a
                                            // change made by CalcFunction can be found; only then
                                            // is the configuration written, not on every tick.
                                            string tmp = Softsensor.stFormula;
                                            Sample.CalcFunction(ref Softsensor);
                                            if (tmp != Softsensor.stFormula)
                                            {
                                                Config.saveConfig(ConfigFilePath, ref globalVariables);
                                            }
                                        }

                                    }
                                    catch (Exception exception)
                                    {
                                        // Exceptions are caught per plugin, so a failing plugin
                                        // does not stop the other plugins or the other soft
                                        // sensors.
                                        Log.Warning($"Unexpected Exception", exception);
                                    }
                                }
                    }
                    else
                    {
                        // Only the first iValues entries are cleared.
                        for (var j = 0; j < Softsensor.iValues; j++)
                        {
                            Softsensor.Values[j].dfValue = 0;
                        }
                    }


                }
                else
                {
                    Softsensor.bState = false;
                }
            }
        }

        /// <summary>
        /// Called every second by Timer1_Tick; interfaces with an empty port name are skipped, and
        /// each Subfunction only starts a thread when the interface has none or its thread has
        /// reached Stopped.
        /// </summary>
        private static void UartFunction()//✅
        {
            for (var i = 0; i < globalVariables.NO_OF_INTERFACES; i++)
            {
                if (!String.IsNullOrEmpty(globalVariables.gComInterface[i].Config.stComPortName))
                {
                    switch (globalVariables.gComInterface[i].Config.iIntType)
                    {
                        // The modulo checks throttle how often an interface is looked at: BACCom
                        // every 11 rounds, EvteRex every 10 and HamBluetooth every 8, while
                        // Modbus, Stirrer, Scale and Reglo are checked every round. With
                        // iRoundcounter = 40, for example, the EvteRex and HamBluetooth lines are
                        // checked and BACCom is not.
                        case InterfaceType.BACCom:
                            // BacStirrer controller
                            if (globalVariables.iRoundcounter % 11 == 0)
                                BACComSubfunction(i);
                            break;

                        case InterfaceType.EvteRex:
                            // Dossing pumps
                            if (globalVariables.iRoundcounter % 10 == 0)
                                RS232Subfunction(i);
                            break;

                        case InterfaceType.Modbus:
                            // Modbus Master
                            ModbusSubfunction(i);
                            break;

                        case InterfaceType.Stirrer:
                            // Hamilton Ventilstation
                            StirrerSubfunction(i);
                            break;

                        case InterfaceType.Scale:
                            // Balances
                            ScaleSubfunction(i);
                            break;

                        case InterfaceType.HamBluetooth:
                            if (globalVariables.iRoundcounter % 8 == 0)
                                HamiltonBluetoothSubfunction(i);
                            break;
                        case InterfaceType.Reglo:
                            // Reglo Pumps
                            RegloSubfunction(i);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Same restart pattern as the other Subfunctions: a new worker and thread start only when
        /// t1 is null or Stopped, and a live thread is left alone.
        /// </summary>
        private static void BACComSubfunction(int i)//✅
        {
            var Line = globalVariables.gComInterface[i];

            if (Line.t1 == null || Line.t1.ThreadState == ThreadState.Stopped)
            {
                BACComFunctions comFunctions = new BACComFunctions(Line.Config.stComPortName);
                try
                {
                    // Uses the LineNumber of the first ComLines entry with the same port name, or
                    // -1 when there is none.
                    comFunctions.ActiveLineNumber = globalVariables.ComLines.FirstOrDefault(x => x.ComPort == Line.Config.stComPortName)?.LineNumber ?? -1;
                    Line.t1 = new Thread(comFunctions.BAC_Thread) { Name = "BacCOM Thread" };
                    Line.t1.Start();
                }
                catch (Exception exception)
                {
                    Log.Warning($"Service.BACComSubfunction() triggered an Exception!", exception);
                    try
                    {
                        // If Abort itself throws, t1 is cleared in the inner catch so that the
                        // next check sees null and tries again.
                        Line.t1.Abort();
                    }
                    catch (Exception e)
                    {
                        Log.Warning($"Service.BACComSubfunction() triggered an Exception!", e);
                        Line.t1 = null;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the BlueUartThread worker of a new RS232 object on an MTA thread for the configured
        /// port.
        /// </summary>
        private static void RS232Subfunction(int i)//✅
        {
            var Line = globalVariables.gComInterface[i];

            if (Line.t1 == null || Line.t1.ThreadState == ThreadState.Stopped)
            {
                RS232 Com = new RS232();
                try
                {
                    Com.gstPort = Line.Config.stComPortName;
                    Line.t1 = new Thread(Com.BlueUartThread) { Name = "UartThread" };
                    Line.t1.SetApartmentState(ApartmentState.MTA);
                    Line.t1.Start();
                }
                catch (Exception exception)
                {
                    Log.Warning($"Service.RS232Subfunction() triggered an Exception!", exception);
                    try
                    {
                        Line.t1.Abort();
                    }
                    catch (Exception lE)
                    {
                        Log.Warning($"Service.RS232Subfunction() triggered an Exception!", lE);
                        Line.t1 = null;
                    }
                }
            }
        }

        /// <summary>
        /// Same restart pattern, with a Hamilton_Bluetooth worker on an MTA thread; the thread is
        /// given no name.
        /// </summary>
        private static void HamiltonBluetoothSubfunction(int i)//✅
        {
            var Line = globalVariables.gComInterface[i];

            if (Line.t1 == null || Line.t1.ThreadState == ThreadState.Stopped)
            {
                try
                {
                    Hamilton_Bluetooth Com = new Hamilton_Bluetooth();
                    Com.gstPort = Line.Config.stComPortName;
                    Line.t1 = new Thread(Com.Hamilton_Bluetooth_Thread);
                    Line.t1.SetApartmentState(ApartmentState.MTA);
                    Line.t1.Start();
                }
                catch (Exception exception)
                {
                    Log.Warning($"Service.HamiltonBluetoothSubfunction() triggered an Exception!", exception);
                    try
                    {
                        Line.t1.Abort();
                    }
                    catch (Exception lE)
                    {
                        Log.Warning($"Service.HamiltonBluetoothSubfunction() triggered an Exception!", lE);
                        Line.t1 = null;
                    }
                }
            }
        }

        /// <summary>
        /// Besides restarting a stopped thread, this counts calls that find the thread still alive
        /// and replaces the serial port object after ten of them.
        /// </summary>
        private static void RegloSubfunction(int i)//✅
        {
            var Line = globalVariables.gComInterface[i];

            // Check if the communication thread for the pump is not alive
            if (Line.t1 == null || Line.t1.ThreadState == ThreadState.Stopped)
            {
                // The shared counter is reset whenever any Reglo thread is started.
                giRegloerror = 0;
                try
                {
                    Reglo Com = new Reglo();
                    Com.gstPort = Line.Config.stComPortName;
                    Line.t1 = new Thread(Com.Reglo_Thread);
                    Line.t1.SetApartmentState(ApartmentState.MTA);
                    Line.t1.Start();
                }
                catch (Exception exception)
                {
                    Log.Warning($"Service.RegloSubfunction() triggered an Exception!", exception);
                    try
                    {
                        // If disposing or creating the port throws, Abort is skipped and t1 is
                        // cleared by the inner catch.
                        Line.Uart.Dispose();
                        Line.Uart = new SerialPort();
                        Line.t1.Abort();
                    }
                    catch (Exception lE)
                    {
                        Log.Warning($"Service.RegloSubfunction() triggered an Exception!", lE);
                        Line.t1 = null;
                    }
                }
            }
            else
            {
                // Countercheck
                Log.Information($"Reglo Thread: " + Line.t1.ToString() + "\r" + "State: " + Line.t1.ThreadState.ToString());
                // Reglo is checked every one-second round, so with one live Reglo thread the
                // counter reaches 10 after about ten rounds. With two, it grows by 2 per round and
                // reaches 10 after five, and the reset then hits whichever interface made the
                // tenth count.
                giRegloerror++;
                if (giRegloerror >= 10)
                {
                    // Only Uart is replaced; the running thread t1 is not touched here.
                    Line.Uart.Dispose();
                    Line.Uart = new SerialPort();
                    giRegloerror = 0;
                }
            }
        }


        /// <summary>
        /// Uses the StirrerThread worker of a new RS232 object on an MTA thread, restarted only
        /// when t1 is null or Stopped.
        /// </summary>
        private static void StirrerSubfunction(int i)//✅
        {
            var Line = globalVariables.gComInterface[i];
            if (Line.t1 == null || Line.t1.ThreadState == ThreadState.Stopped)
            {
                RS232 Com = new RS232();
                try
                {
                    Com.gstPort = Line.Config.stComPortName;
                    Line.t1 = new Thread(Com.StirrerThread);
                    Line.t1.SetApartmentState(ApartmentState.MTA);
                    Line.t1.Start();
                }
                catch (Exception exception)
                {
                    Log.Warning($"Service.StirrerSubfunction() triggered an Exception!", exception);
                    try
                    {
                        Line.t1.Abort();
                    }
                    catch (Exception lE)
                    {
                        Log.Warning($"Service.StirrerSubfunction() triggered an Exception!", lE);
                        Line.t1 = null;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the ScaleThread worker of a new RS232 object, with the same restart rule as the
        /// other serial interfaces.
        /// </summary>
        private static void ScaleSubfunction(int i)//✅
        {
            var Line = globalVariables.gComInterface[i];
            if (Line.t1 == null || Line.t1.ThreadState == ThreadState.Stopped)
            {
                RS232 Com = new RS232();
                try
                {
                    Com.gstPort = Line.Config.stComPortName;
                    Line.t1 = new Thread(Com.ScaleThread);
                    Line.t1.SetApartmentState(ApartmentState.MTA);
                    Line.t1.Start();
                }
                catch (Exception exception)
                {
                    Log.Warning($"Service.ScaleSubfunction() triggered an Exception!", exception);
                    try
                    {
                        Line.t1.Abort();
                    }
                    catch (Exception lE)
                    {
                        Log.Warning($"Service.ScaleSubfunction() triggered an Exception!", lE);
                        Line.t1 = null;
                    }
                }
            }
        }

        /// <summary>
        /// The port name is passed as gstInterface, and the thread keeps the default apartment
        /// state because none is set.
        /// </summary>
        private static void ModbusSubfunction(int i)//✅
        {
            var Line = globalVariables.gComInterface[i];
            if (Line.t1 == null || Line.t1.ThreadState == ThreadState.Stopped)
            {
                ModbusThread Com = new ModbusThread();
                try
                {
                    Com.gstInterface = Line.Config.stComPortName;
                    Line.t1 = new Thread(Com.CommonModbusThread);
                    Line.t1.Start();

                }
                catch (Exception exception)
                {
                    Log.Warning($"Service.ModbusSubfunction() triggered an Exception!", exception);
                    try
                    {
                        Line.t1.Abort();
                    }
                    catch (Exception lE)
                    {
                        Log.Warning($"Service.ModbusSubfunction() triggered an Exception!", lE);
                        Line.t1 = null;
                    }
                }
            }
        }

        /// <summary>
        /// Reconfigures the connector of one interface from its Config, checks the settings by
        /// opening and closing the port, and only if every step succeeds resets the BlueInOne
        /// devices on that port.
        /// </summary>
        public static void RestartInterface(int iInterface)//✅
        {
            // Apply Änderungen
            bool bErrors = false;
            CommInterface target = globalVariables.gComInterface[iInterface];

            try
            {
                // The connector is closed first so that its port settings can be changed; it is
                // closed again at the end, so it is left closed in either case.
                target.Connector.Close();
                target.Config.Enabled = true;
                target.Connector.PortName = target.Config.stComPortName;
                target.Connector.BaudRate = target.Config.iBaudrate;
                // iParity 0, 1 and 2 map to None, Even and Odd; any other value, for example 3, is
                // set to None.
                switch (target.Config.iParity)
                {
                    case 0:
                        target.Connector.Parity = WSMBS.Parity.None;
                        break;

                    case 1:
                        target.Connector.Parity = WSMBS.Parity.Even;
                        break;
                    case 2:
                        target.Connector.Parity = WSMBS.Parity.Odd;
                        break;
                    default: // Falls sowas wie 3 auftaucht, wird einfach "None" eingesetzt.
                        target.Connector.Parity = WSMBS.Parity.None;
                        break;
                }
                target.Connector.StopBits = target.Config.iStoppbits;
                target.Connector.Mode = Mode.RTU;
                // Open works as a test of the settings; if it throws, bErrors is set and no
                // BlueInOne is changed.
                target.Connector.Open();
                target.Connector.Close();
            }
            catch (Exception exception)
            {
                Log.Warning($"LogMessage", exception);
                bErrors = true;
            }

            // BlueInOnes nur aktualisieren wenn es keine Fehler im RTU Sektor gab
            if (!bErrors)
            {
                for (int i = 0; i < globalVariables.NO_OF_BLUEINONE; i++)
                {
                    BlueInOne tmp = globalVariables.gBlueInOne[i];
                    // Devices are matched by an exact comparison of their stPort with the port
                    // name of the interface.
                    if (tmp.Preferences.stPort == target.Config.stComPortName)
                    {
                        tmp.Preferences.ModState = BlueInOneModbusStates.OK;
                        tmp.Data.bRefreshAll = true;

                        // When bRelativeEnabled is set, it is cleared and bEnableRelative is set
                        // in its place, and bRefreshAll asks for a full refresh.
                        if (tmp.Data.bRelativeEnabled == true)
                        {
                            tmp.Data.bEnableRelative = true;
                            tmp.Data.bRelativeEnabled = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// The main cycle, once per second. Order matters: the round counter goes up first, so the
        /// modulo throttles here and in UartFunction use the new value.
        /// </summary>
        private void Timer1_Tick(object sender, EventArgs e)
        {
            globalVariables.iRoundcounter++;

            // GarbageCollector aktivieren.
            System.GC.Collect();

            // RS232-Schnittstellen-Funktion aufrufen
            UartFunction();

            GbRefreshTCP = true;
            // The TCP and trace flags are raised on every tick, the BlueVary flag on every fifth
            // (counter 5, 10, 15 and so on); this class only sets them and never clears them.
            if (globalVariables.iRoundcounter % 5 == 0)
                GbRefreshBVTCP = true;
            GbRefreshTrace = true;

            // Softsensorfunktion aufrufen.
            SoftsensorFunction();

            // Wenn gespeichert werden muss, wird config.xml geschrieben
            if (GbSave)
            {
                // GbSave is cleared after the write, so a request that is made while saving is in
                // progress can be lost.
                Config.saveConfig(ConfigFilePath, ref globalVariables);
                GbSave = false;
            }


        }
        /// <summary>
        /// Every 900 s it sets bRefreshAll on each BlueInOne and each single sensor, asking for a
        /// full refresh.
        /// </summary>
        private void Timer2_Tick(object sender, EventArgs e)
        {
            for (var i = 0; i < globalVariables.NO_OF_BLUEINONE; i++)
            {
                globalVariables.gBlueInOne[i].Data.bRefreshAll = true;
            }
            for (int i = 0; i < globalVariables.NO_OF_BLUESINGLE; i++)
            {
                globalVariables.gSinglesensor[i].bRefreshAll = true;
            }
        }

        private void Timer3_Tick(object sender, EventArgs e)
        {
            // The timer is stopped around the check so that a slow dongle query cannot overlap the
            // next tick; the minute is counted again from when the check ends.
            timer3.Stop();
            CheckLicenseDongle();
            timer3.Start();
        }

        /// <summary>
        /// Disposes the component container if there is one, then lets ServiceBase release its own
        /// resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
