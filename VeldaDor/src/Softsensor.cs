/*
 * Holds one soft sensor: its name, formula or plugin, unit, limits and fixed 64-slot arrays of
 * parameters, values, calculated results and timestamps, plus static helpers that work over arrays
 * of such sensors. Both constructors go through Initialize, which builds every slot so later code
 * can index any of the 64 entries without null checks. The config constructor then overwrites
 * fields from a SoftsensorConfig, and GetConfig produces the reverse snapshot. Clone and
 * FillSensorvalues write into an existing Output object rather than creating one, so Output must
 * itself have been initialized.
 */
using System;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using EvteRexLogger;

namespace VeldaDor
{
    public class Softsensor : System.IDisposable, ISerializableConfig, VeldaDor.Interfaces.IQuickAccess
    {
        readonly System.ComponentModel.Component component = new System.ComponentModel.Component();
        private System.IntPtr handle;
        /// <summary>
        /// Set at the end of Dispose, so repeated calls return at once and the slot objects are not
        /// disposed twice.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Both arrays are sized by these constants. Clone, FillSensorvalues and Dispose walk all
        /// 64 slots regardless of iParameter and iValues.
        /// </summary>
        public const int NO_OF_PARAMS = 64;
        public const int NO_OF_VALUES = 64;
        public string stName;
        public string stType;
        /// <summary>
        /// Clone copies this array element by element, so the two sensors keep separate arrays.
        /// </summary>
        public double[] CalcValues;
        public System.DateTime[] Timestamps;
        public bool bState;
        public bool bReset;
        public bool bRunning;
        /// <summary>
        /// iParameter and iValues count the leading slots in use. The config constructor takes them
        /// from the config as given rather than from the list lengths, and GetConfig saves only
        /// that many slots.
        /// </summary>
        public int iParameter;
        public int iValues;
        public string stPlugin;
        public string stFormula;
        public System.DateTime Time;
        public string stFermenter;
        public VeldaDor.Sensortype Sensortype;
        public float flMinimum;
        public float flMaximum;
        public string stUnit;
        public string stColValue;

        /// <summary>
        /// Fixed NO_OF_PARAMS (64) slots; iParameter says how many are in use and is what
        /// gets saved.
        /// </summary>
        public SoftsensorParameter[] Parameter = new SoftsensorParameter[NO_OF_PARAMS];

        /// <summary>
        /// Fixed NO_OF_VALUES (64) slots; iValues says how many are in use and is what gets
        /// saved.
        /// </summary>
        public SoftsensorValues[] Values = new SoftsensorValues[NO_OF_VALUES];

        [System.Runtime.InteropServices.DllImport("Kernel32")]
        private extern static System.Boolean CloseHandle(System.IntPtr handle);

        /// <summary>
        /// Assigned by GetQuickAccessWindow; each successful call replaces the previous window.
        /// </summary>
        public VeldaDor.Interfaces.IQuickAccessWindow QuickAccessWindow { get; set; } = null;


        public Softsensor() => this.Initialize();

        public Softsensor(SoftsensorConfig softsensorConfig)
        {
            try
            {
                // Must stay first so the arrays and slot objects exist before config values are
                // written into them. If anything below throws, the sensor keeps the defaults plus
                // whatever was set before the failure.
                this.Initialize();
                this.stName = softsensorConfig.Name;
                this.stFermenter = softsensorConfig.Fermenter;
                this.stFormula = softsensorConfig.Formula;
                this.stPlugin = softsensorConfig.Plugin;
                // The counts are copied as given, even when they differ from the number of list
                // entries written below.
                this.iParameter = softsensorConfig.NumberOfParameter;
                this.iValues = softsensorConfig.NumberOfValues;
                this.Sensortype = softsensorConfig.Sensortype;
                this.stUnit = softsensorConfig.Unit;
                this.flMinimum= softsensorConfig.MinValue;
                this.flMaximum = softsensorConfig.MaxValue;
                int i = 0;
                // The list is typed as SerializedConfig, so this typed foreach casts each element.
                // An element of another type throws InvalidCastException, and more than 64 entries
                // run past the array and throw IndexOutOfRangeException; both end in the catch
                // below.
                foreach(SoftsensorParameterConfig p in softsensorConfig.SoftsensorParameter) 
                { 
                    Parameter[ i ].dfParameter = p.Parameter;
                    Parameter[i].stSensor = p.Sensor;
                    Parameter[ i ].Type = p.Parametertype;
                    i++;
                }
                i = 0;
                // Colours from the config replace the defaults slot by slot from index 0, so two
                // entries change only slots 0 and 1 and the rest keep their defaults.
                foreach (string c in softsensorConfig.ColorValues)
                {
                    this.Values[i].stColValue = c;
                    i++;
                }
            }
            catch (Exception ex)
            {
                // Logging is the only handling: the constructor still completes and returns a
                // partly configured sensor.
                Log.Information("Error occured Initialize Softsensor SoftsensorConfig", ex, MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Resolved once, when the class is first used, and shared by every instance and by the
        /// static helpers.
        /// </summary>
        private static ILog<Softsensor> Log { get; set; } = LogProvider.GetLogger().GetService<ILog<Softsensor>>();

        private void Initialize()
        {
            this.CalcValues = new double[Softsensor.NO_OF_VALUES];
            this.Timestamps = new DateTime[Softsensor.NO_OF_VALUES];
            this.Time = System.DateTime.Now;
            // After this loop every parameter slot holds its own object and none is null.
            for (int i = 0; i < this.Parameter.Length; i++)
            {
                this.Parameter[i] = new SoftsensorParameter();
            }
            for (int i = 0; i < this.Values.Length; i++)
            {
                this.Values[i] = new SoftsensorValues();
                // Now is read separately for each slot, so the stamps can differ slightly from
                // each other and from Time.
                this.Timestamps[i] = System.DateTime.Now;
            }
            this.iParameter = 0;
            this.iValues = 0;
            this.stPlugin = "";
            this.stFormula = "";
            this.stName = "";
            this.stType = "";
            this.bReset = false;
            this.bState = true;
            this.bRunning = true;
            this.stFermenter = "";
            this.Sensortype = VeldaDor.Sensortype.Ingas;
            this.flMaximum = 0;
            this.flMinimum = 0;
            this.stUnit = "";
            //Colours for the plots and displays
            this.Values[0].stColValue = "0xff00ff";
            this.Values[1].stColValue = "0xff00cc";
            this.Values[2].stColValue = "0xff0099";
            this.Values[3].stColValue = "0xff0066";
            this.Values[4].stColValue = "0xff0033";
            this.Values[5].stColValue = "0xff0000";
            this.Values[6].stColValue = "0xffff00";
            this.Values[7].stColValue = "0xffff33";
            this.Values[8].stColValue = "0xffff66";
            this.Values[9].stColValue = "0xffff99";
            this.Values[10].stColValue = "0xffffcc";
            this.Values[11].stColValue = "0xffffff";
            this.Values[12].stColValue = "0xcc00ff";
            this.Values[13].stColValue = "0x9900ff";
            this.Values[14].stColValue = "0x6600ff";
            this.Values[15].stColValue = "0x3300ff";
            this.Values[16].stColValue = "0x0000ff";
            this.Values[17].stColValue = "0x33ffff";
            this.Values[18].stColValue = "0x66ffff";
            this.Values[19].stColValue = "0x99ffff";
            this.Values[20].stColValue = "0xccffff";
            this.Values[21].stColValue = "0x00ffff";
            this.Values[22].stColValue = "0x6666ff";
            this.Values[23].stColValue = "0x6699ff";
            this.Values[24].stColValue = "0x66ccff";
            this.Values[25].stColValue = "0x6633ff";
            this.Values[26].stColValue = "0x666666";
            this.Values[27].stColValue = "0x333333";
            this.Values[28].stColValue = "0x999999";
            this.Values[29].stColValue = "0xcccccc";
            this.Values[30].stColValue = "0xcc6666";
            this.Values[31].stColValue = "0xcccc66";
        }

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            this.Dispose(disposing: true);
            System.GC.SuppressFinalize(this);
        }

        // Implementation of Dispose pattern.
        private void Dispose(bool disposing)
        {
            if (this.disposed)
                return;

            // Managed members are touched only on an explicit Dispose, because during finalization
            // they may already have been finalized themselves.
            if (disposing)
            {
                // With stName null, GetFreeSensor no longer treats this sensor as free, since it
                // compares the name with the empty string.
                this.stName = null;
                this.stPlugin = null;
                this.stFormula = null;
                this.stType = null;
                this.stFermenter = null;
                this.stUnit = null;
                for (int i = 0; i < Softsensor.NO_OF_PARAMS; i++)
                {
                    this.Parameter[i].Dispose();
                }
                for (int i = 0; i < Softsensor.NO_OF_PARAMS; i++)
                {
                    this.Values[i].Dispose();
                }
                component.Dispose();
            }
            CloseHandle(handle);
            handle = System.IntPtr.Zero;

            this.disposed = true;
        }

        // Use C# destructor syntax for finalization code.
        ~Softsensor() => this.Dispose(disposing: false);

        /// <summary>
        /// Copies field by field into the existing Output and into its existing slot objects.
        /// Output is never replaced despite the ref, so it and every slot it holds must already be
        /// constructed.
        /// </summary>
        public static void Clone(Softsensor Input, ref Softsensor Output)
        {
            try
            {
                Output.Time = Input.Time;
                Output.stName = Input.stName;
                Output.stFormula = Input.stFormula;
                Output.stPlugin = Input.stPlugin;
                Output.stType = Input.stType;
                Output.bState = Input.bState;
                Output.bReset = Input.bReset;
                Output.bRunning = Input.bRunning;
                Output.stFermenter = Input.stFermenter;
                Output.Sensortype = Input.Sensortype;
                Output.flMaximum= Input.flMaximum;
                Output.flMinimum = Input.flMinimum;
                Output.stUnit = Input.stUnit;
                // All 64 slots are copied, not just the first iParameter, so unused slots also end
                // up matching Input.
                for (int i = 0; i < Softsensor.NO_OF_PARAMS; i++)
                {
                    SoftsensorParameter.Clone(Input.Parameter[i], ref Output.Parameter[i]);
                }
                for (int i = 0; i < Softsensor.NO_OF_PARAMS; i++)
                {
                    SoftsensorValues.Clone(Input.Values[i], ref Output.Values[i]);
                    Output.CalcValues[i] = Input.CalcValues[i];
                    Output.Timestamps[i] = Input.Timestamps[i];
                }
                // The counts are copied last. If an earlier step throws, the catch logs it and
                // Output keeps its old counts with its slots partly overwritten.
                Output.iParameter = Input.iParameter;
                Output.iValues = Input.iValues;
            }
            catch (Exception e) 
            {
                Log.Information("Softsensor Clone Error",e, MethodBase.GetCurrentMethod().Name);
            }

        }

        /// <summary>
        /// Scans downward and overwrites the result on every match, so the lowest index whose name
        /// is exactly empty wins. For example, names "A", "", "B", "" with a count of 4 set 3, then
        /// 1, and return 1. A null name does not count as free, and -1 means none was found.
        /// </summary>
        public static int GetFreeSensor(Softsensor[] SensorArray, int iNoOfSenors)
        {
            int nRetVal = -1;
            for (int i = (iNoOfSenors - 1); i >= 0; i--)
            {
                if (SensorArray[i].stName == "")
                {
                    nRetVal = i;
                }
            }
            return nRetVal;
        }

        /// <summary>
        /// Scans forward without stopping, so with duplicate names the last match is returned;
        /// matches at 2 and 5 give 5. SearchSoft returns the first match instead.
        /// </summary>
        public static int SearchSensor(Softsensor[] Sensordata, int iNoOfSensors, string stName)
        {
            int nRetVal = -1;
            for (int i = 0; i < iNoOfSensors; i++)
            {
                if (Sensordata[i].stName == stName)
                {
                    nRetVal = i;
                }
            }
            return nRetVal;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other text, such as "variable" or null, falls
        /// to the default and yields Constant.
        /// </summary>
        public static Parametertype StringToParameter(string stParameter)
        {
            Parametertype parameter = Parametertype.Constant;

            switch (stParameter)
            {
                case "Constant":
                    parameter = Parametertype.Constant;
                    break;
                case "Variable":
                    parameter = Parametertype.Variable;
                    break;
                default:
                    break;
            }

            return parameter;
        }

        /// <summary>
        /// Reads the definition from gv.gSoftsensor[iSensor]. Constant values are copied as stored;
        /// every other type, undefined included, gets the current value of the sensor named in
        /// stSensor. An exception stops the loop and is logged, leaving the later slots unchanged.
        /// </summary>
        public static void FillSensorvalues(Globalvars gv, int iSensor, ref Softsensor Output)
        {
            try
            {
                Softsensor input = gv.gSoftsensor[iSensor];
                for (int i = 0; i < Softsensor.NO_OF_PARAMS; i++)
                {
                    var pTemp = input.Parameter[i];
                    switch (pTemp.Type)
                    {
                        case Parametertype.Constant:
                            Output.Parameter[i].dfParameter = pTemp.dfParameter;
                            break;
                        default:
                            if (pTemp.stSensor != string.Empty)
                            {
                               
                                // The looked-up value is converted to float. A value
                                // Convert.ToSingle cannot handle throws and ends the whole loop
                                // through the catch.
                                Output.Parameter[i].dfParameter = Convert.ToSingle(Globalvars.GetValue(pTemp.stSensor, gv).Value);
                            }
                            else
                            {
                                // NaN marks the parameter as unset and carries through any
                                // arithmetic that uses it.
                                Output.Parameter[i].dfParameter = float.NaN;
                            }
                            break;
                    }
                    Output.Values[i].stUnit = Output.stUnit;
                }
                Output.Time = input.Time;
            }
            catch (Exception ex)
            {
                Log.Information("Softsensor FillSensorvalues error", ex, MethodBase.GetCurrentMethod().Name);
            }
        }

        public SerializedConfig GetConfig()
        {
            // Builds a new snapshot on each call, copying values into the config's own properties
            // and lists.
            return new SoftsensorConfig(this);
        }

        /// <summary>
        /// Checks a fixed 320 entries of gv.gSoftsensor and stops at the first exact name match.
        /// gSoftsensor must therefore hold at least 320 non-null sensors unless the name is found
        /// earlier.
        /// </summary>
        public static int SearchSoft(Globalvars gv, string stName)
        {
            int sNumber = -1;
            for (int i = 0; i < 320; i++)
            {
                if (gv.gSoftsensor[i].stName == stName)
                {
                    sNumber = i;
                    break;
                }
            }
            return sNumber;
        }

        /// <summary>
        /// When the name is not found, no window is created and null is returned.
        /// </summary>
        public VeldaDor.Interfaces.IQuickAccessWindow GetQuickAccessWindow(ref Globalvars gv, string sensorName)
        {
            var sNumber = SearchSoft(gv, sensorName);
            if (sNumber < 0)
            {
                return null;
            }
            // The window gets the sensor object from gv rather than this instance, so it works on
            // the shared entry; it is also stored in this instance's QuickAccessWindow.
            var window = new VeldaDor.Sensors.Softsensor.SoftQuickAccess() { GV = gv, SensorNumber = sNumber, Sensor = gv.gSoftsensor[sNumber], SensorName = sensorName };
            QuickAccessWindow = window;
            return QuickAccessWindow;
        }

    }
}
