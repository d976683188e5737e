/*
 * Host plugin that runs one timed output sequence per soft sensor, loaded from a file under
 * DataDirectory named by the sensor's formula. The sequence is cached per sensor number in static
 * maps and mostly obtained through CheckISensorDependentProperties. CalcFunction pushes the four
 * switch parameters into the sequence and reloads it if its file changed. It then evaluates the
 * switches and writes status, outputs, step number and remaining minutes into the sensor's value
 * slots. The current sensor number is a static field that the host and GetQuickAccessWindow set,
 * so each method acts on whichever sensor was set last.
 */
using VeldaDor;
using VeldaDor.Interfaces;
using EvteRexLogger;
using FenlaDor.SequencerPlugin;
using BlueVis.SequencerPlugin;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using PluginInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace plgSequenceControl
{
    public sealed class SequenceControl : IPlugin, IDisposable, IQuickAccess
    {
        // Global Variable
        //---------------------------------------------------------------------
        private static EvteRexLogger.ILog<SequenceControl> Log
        {
            // Resolved once from the logger's service provider when the class is first used.
            get;
        } = LogProvider.GetLogger().GetService<ILog<SequenceControl>>();

        //The SensorNumber, must be set with to update GUI (actual Zahl des Mess-ValueDefinitions)
        public static int iSensor;      // CurrentValueDefinitionNumber
        public static Globalvars globalVars;
        public const string PluginName = "Sequence Control";
        public static bool gbSaveIntern = false;
        public static bool gbInitIntern = false;

        public static string AssemblyName
        {
            get { return Assembly.GetAssembly(typeof(SequenceControl)).ManifestModule.Name; }
        }

        // Define Constants

        public static string DataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvteRex", "SEQ");
        /// <summary>
        /// Display names for the four switch parameters, written into the sensor's parameter slots
        /// by GetSensorinfo.
        /// </summary>
        public static Dictionary<ParameterNames, string> ParameterInfo = new Dictionary<ParameterNames, string>()
        {
            {ParameterNames.Start, "Start Switch" },
            {ParameterNames.Pause, "Pause Switch" },
            {ParameterNames.Cancel, "Cancel Switch" },
            {ParameterNames.Reset, "Reset Switch" },
        };

        /// <summary>
        /// Values serve both as parameter slot indices on the soft sensor and as keys into the
        /// sequence's ParameterEventMap.
        /// </summary>
        public enum ParameterNames
        {
            Start = 0,
            Pause = 1,
            Cancel = 2,
            Reset = 3
        }

        /// <summary>
        /// Static caches keyed by sensor number, shared by every plugin instance; key -1 holds the
        /// placeholder sequence built when no sensor is selected.
        /// </summary>
        internal static Dictionary<int, Sequence> SensorToSequenceMap = new Dictionary<int, Sequence>();
        internal static Dictionary<int, Configuration> SensorToConfigMap = new Dictionary<int, Configuration>();
        /// <summary>
        /// Keeps each sensor's quick-access window, open or closed; QuickAccessWindow hands out
        /// only open ones.
        /// </summary>
        internal static Dictionary<int, SoftQuickAccess> SensorNoToQuickAccessMap = new Dictionary<int, SoftQuickAccess>();


        // PlugIn Interface plugin members
        //---------------------------------------------------------------------

        //Initialize the PlugIn - ist called, after Plugin is loaded (!!) - not during creation of object, since this is to early - the globalvars are not set then
       
        void IPlugin.Initialize(ref Globalvars globalvars, int iSens)
        {
            // Stores the sensor number and host data, then, for a real sensor with a formula,
            // loads or refreshes its cached sequence so it is ready before the first calculation.
            Log.Debug($"Initialize: iSensor:{iSens}");
            iSensor = iSens;
            globalVars = globalvars;

            //load the sequence config init the members with the config values
            if (iSensor >= 0)
            {
                var softsensor = globalVars.gSoftsensor[iSensor];
                if (softsensor != null && !string.IsNullOrEmpty(softsensor.stFormula))
                {
                    var sequenceFile = Path.Combine(DataDirectory, softsensor.stFormula);
                    CheckISensorDependentProperties(sequenceFile);
                }
            }
            gbInitIntern = true;
        }


        // Implement IDisposable
        void IPlugin.Dispose()
        {
            // Dispose(true) already disposes the config window; the null-conditional calls skip
            // both steps when none was ever created.
            Dispose(true);
            this.ConfigFormular?.Close();
            this.ConfigFormular?.Dispose();
        }

        //transfer the global variable from the language module
        Globalvars IPlugin.gv
        {
            // for getting the value from the plugin
            get
            {

                // backup current globalVars
                Globalvars gvBackup = new Globalvars();
                // Returns a new Globalvars filled by Globalvars.Clone from the plugin's current
                // values.
                Globalvars.Clone(globalVars, ref gvBackup);
                return gvBackup;
            }

            // for setting the value in the plugin
            set
            {
                // set globalVars what the main-program sent us
                Globalvars.Clone(value, ref globalVars);
            }
        }

        //Get and set the host
        IPluginHost IPlugin.Host { get; set; }


        //Get and set the sensor number
        int IPlugin.giSensor
        {
            get { return iSensor; }
            set { iSensor = value; }
        }


        //Get the save flag - do we need to save something?
        bool IPlugin.gbSave
        {
            // Read-once flag: returns the pending save request and clears it, so a second read
            // gives false until gbSaveIntern is set again.
            get
            {
                bool bSave = gbSaveIntern;
                gbSaveIntern = false;
                return bSave;
            }
            set
            {
            }
        }

        bool IPlugin.gbInit
        {
            get
            {
                return gbInitIntern;
            }
            // Assignments to gbSave and gbInit are ignored; gbInit reports gbInitIntern, set at
            // the end of Initialize.
            set
            {
            }
        }

      
        /// <summary>
        /// Describes the sensor's parameters and values to the host. A sensor with neither name nor
        /// type gets only a minimal one-value description. Otherwise a nameless sensor is replaced
        /// by the stored entry for the current sensor, and the value layout is sized from the
        /// sequence file named by its formula.
        /// </summary>
        void IPlugin.GetSensorinfo(ref Softsensor softsensor)
        {
            try
            {
                
                //Irgend etwas ist wohl falsch gelaufen, also wir wählen das Plugin "einfach" aus, ohne zu vorher zu wählen
                if (softsensor.stName == "" && softsensor.stType == "")
                {
                    // das wird gebraucht wenn im Selection Dialog auf Plugin-Auswahl gewählt wird
                    softsensor.stType = PluginName;
                    softsensor.iParameter = 4;
                    softsensor.iValues = 1;
                    softsensor.Values[0].stName = "Status";
                    softsensor.Values[0].stUnit = "inactive";
                    return;
                }

                // complete retain softsensor from global vars (globalVars)
                if (softsensor.stName == "" && iSensor >= 0 && iSensor < globalVars.NO_OF_SOFTSENSOREN)
                {
                    Log.Debug("Update SensorInfo");
                    softsensor = globalVars.gSoftsensor[iSensor];
                }


                softsensor.iParameter = 4;
                softsensor.stType = PluginName;
                // Parameter slots 0 to 3 follow the enum values, each with default 0.
                foreach (ParameterNames p in Enum.GetValues(typeof(ParameterNames)))
                {
                    softsensor.Parameter[(int)p].stName = ParameterInfo[p];
                    softsensor.Parameter[(int)p].dfDefault = 0;
                }
                // Layout for n outputs: slot 0 status, 1..n outputs, n+1 step number, and n+2 and
                // n+3 remaining minutes; n = 2 gives iValues 6 and slots 0..5.
                if (!string.IsNullOrEmpty(softsensor.stFormula))
                {
                    var fullFilename = Path.Combine(DataDirectory, softsensor.stFormula);
                    var sequence = GetSequenceFromSequenceFile(fullFilename);

                    var outputCount = 1;
                    if (sequence != null)
                    {
                        outputCount = sequence.OutputCount();
                    }
                    softsensor.iValues = outputCount + 4;
                    for (int s = 1; s < outputCount + 1; s++)
                    {
                        softsensor.Values[s].stName = string.Format("Output_{0}", s);
                        softsensor.Values[s].stUnit = "u";
                    }
                    softsensor.Values[outputCount + 1].stName = "CurrentStepNumber";
                    softsensor.Values[outputCount + 1].stUnit = "Step";
                    softsensor.Values[outputCount + 2].stName = "Step Remaining";
                    softsensor.Values[outputCount + 2].stUnit = "Min";
                    softsensor.Values[outputCount + 3].stName = "Total Remaining";
                    softsensor.Values[outputCount + 3].stUnit = "Min";

                }
                else
                {
                    // Without a sequence file, only the status slot is exposed.
                    softsensor.iValues = 1;
                }

                softsensor.Values[0].stName = "Status";
                softsensor.Values[0].stUnit = "state";
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                throw;
            }
        } 

        /// <summary>
        /// Computes the values for the current sensor. A pending reset resets the sequence, clears
        /// the flag and zeroes all value slots. Otherwise the values are written in the layout
        /// GetSensorinfo declares.
        /// </summary>
        void IPlugin.CalcFunction(ref Softsensor softsensor)
        {
            try
            {
            // No file name is passed, so a cached entry is never swapped here, and an uncached
            // sensor gets an empty new sequence.
            Sequence sequence = this.CheckISensorDependentProperties();
            if (softsensor.bReset)
            {
                sequence.Reset();
                softsensor.bReset = false;
                for (int i = 0; i < Softsensor.NO_OF_VALUES; i++)
                {
                    softsensor.Values[i].dfValue = 0.0f;
                    softsensor.CalcValues[i] = 0.0;
                }
            }
            else
            {
                
                //Read Parameter:
                //=======================
                foreach (ParameterNames p in Enum.GetValues(typeof(ParameterNames)))
                {
                    // Only switches the sequence has mapped receive a parameter value.
                    if (sequence.ParameterEventMap.ContainsKey(p))
                    {
                        sequence.ParameterEventMap[p].ParameterValue = softsensor.Parameter[(int)p].dfParameter;
                    }
                }
                // Replaces the local sequence and its cache entry when the file is newer; this
                // runs after the parameter values were assigned above.
                GetUpdateFromSequenceFile(ref sequence, iSensor);

                sequence.EvaluateEventSwitches();
                var output = sequence.Calculate();
                var outputValues = output.Output;
                var outputCount = sequence.OutputCount();
                softsensor.iValues = outputCount + 4;

                softsensor.Values[0].stName = "Status";
                softsensor.Values[0].stUnit = sequence.Status.CurrentMode.ToString();
                // The status value is the mode's enum ordinal, and its unit is the mode's name.
                softsensor.Values[0].dfValue = (int)sequence.Status.CurrentMode;
                
                for (int i = 1; i < outputCount +1; i++)
                {
                    softsensor.Values[i].dfValue = (float)outputValues[i - 1];
                    softsensor.Values[i].stName = $"Output_{i}";
                }
                // With the last step starting at 20 and lasting 10, the end is 30, so at uptime
                // 12.5 Total Remaining is 17.5 minutes.
                var totalSeqDuration = sequence.Steps.Any() ? sequence.Steps.Last().TotalDurationMinutes + sequence.Steps.Last().DurationMinutes : 0;

                var now = sequence.GetUpTime();

                var remainingDurationOfCurrentSte = (output.TotalDurationMinutes + output.DurationMinutes) - now;
                // The step number is written zero-based here, unlike the 1-based StepInfo text.
                softsensor.Values[outputCount +1].dfValue = sequence.CurrentStepNo;
                softsensor.Values[outputCount +1].stName = "CurrentStepNumber";
                softsensor.Values[outputCount +1].stUnit = "Step";
                softsensor.Values[outputCount +2].dfValue = (float)remainingDurationOfCurrentSte;
                softsensor.Values[outputCount +2].stName =  "Step Remaining";
                softsensor.Values[outputCount +2].stUnit = "Min";
                softsensor.Values[outputCount +3].dfValue = (float)(totalSeqDuration- now);
                softsensor.Values[outputCount +3].stName =   "Total Remaining";
                softsensor.Values[outputCount +3].stUnit = "Min";
            }
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception",e);
                throw;
            }
        }

        /// <summary>
        /// Replaces the caller's sequence and the cache entry for sensorNo with a fresh
        /// deserialization when the file was written after the time recorded on the sequence;
        /// sequences without a file name are left as they are.
        /// </summary>
        public static void GetUpdateFromSequenceFile(ref Sequence sequence, int sensorNo)
        {
            //Reload sequence for quickaccess
            if (string.IsNullOrEmpty(sequence.FileName))
            {
                return;
            }
            var fileInfo = new FileInfo(sequence.FileName);
            if (fileInfo.LastWriteTime > sequence.LastWriteTime)
            {
                sequence = Sequence.Deserialize(sequence.FileName);
                SensorToSequenceMap[sensorNo] = sequence;
            }
        }

        /// <summary>
        /// Creates the config-window for the current sensor
        /// </summary>
        /// <returns></returns>
        Form IPlugin.ShowConfigWindow
        {
            // Each access builds a new config window over the current sensor's cached sequence and
            // keeps it in ConfigFormular.
            get
            {
                //Open or Create Sequence for visualization or initialization
                Sequence sequence = CheckISensorDependentProperties();
                
                ConfigFormular = new Configuration(ref globalVars, iSensor) { Sequence = sequence };
                Log.Debug($"ShowConfigWindow:  @ iSensor:{iSensor} >> {sequence.FileName}");
                return ConfigFormular;
            }
        }

        /// <summary>
        /// With no sensor (-1), it builds a one-step placeholder with a single zero output on every
        /// call. An uncached sensor is loaded from sequenceFile, or gets an empty sequence. A
        /// cached one is reloaded only for a non-blank name when it has no file yet or the name
        /// differs: cached 'a.seq' with 'b.seq' passed reloads, while '' passed keeps 'a.seq'.
        /// </summary>
        private Sequence CheckISensorDependentProperties(string sequenceFile = "")
        {
            Sequence sequence;
       
            if (iSensor == -1)
            {
                sequence = new Sequence(false) { Steps = new List<OutputStep>() { new OutputStep(0, new List<double>() { 0 }) } };

                SensorToSequenceMap[iSensor] = sequence;
                return sequence;
            }
            //Seuence in Map or Load
            if (!SensorToSequenceMap.ContainsKey(iSensor))
            {
                sequence = LoadSequence(sequenceFile);
                SensorToSequenceMap.Add(iSensor, sequence);
            }
            else
            {
                sequence = SensorToSequenceMap[iSensor];
                bool isInit = string.IsNullOrWhiteSpace(sequence.FileName);
                bool isFilename = !string.IsNullOrWhiteSpace(sequenceFile);
                // Plain string comparison, so any different spelling of the same path counts as
                // different.
                bool isDifferentSequenceFromCache = !sequenceFile.Equals(sequence.FileName);
                if ((isInit && isFilename) || (isFilename && isDifferentSequenceFromCache))
                {
                    Log.Debug("Reload Sequencer");
                    // Passing the cached sequence makes LoadSequence return it unchanged if the
                    // new file does not exist.
                    sequence = LoadSequence(sequenceFile, sequence);
                    SensorToSequenceMap[iSensor] = sequence;
                }
            }
            return sequence;
        }

        /// <summary>
        /// Looks for a cached sequence of any sensor loaded from this file. SingleOrDefault throws
        /// when two share it; that case and a miss both fall back to the current sensor number's
        /// entry.
        /// </summary>
        private Sequence GetSequenceFromSequenceFile(string sequenceFile)
        {
            Sequence sequence = null;
            try
            {
                sequence = SensorToSequenceMap.Values.SingleOrDefault(c => c.FileName == sequenceFile);
                if (sequence == null)
                {
                    sequence = CheckISensorDependentProperties(sequenceFile);
                }
            }
            catch (Exception ex)
            {
                sequence = CheckISensorDependentProperties(sequenceFile);
                Log.Warning("Error in  GetSequenceFromSequenceFile", ex);
            }
            return sequence;
        }
            
        /// <summary>
        /// Deserializes sequenceFile when it names an existing file, and a failed read logs and
        /// yields an empty sequence. With no usable file, the passed sequence is returned, or a new
        /// empty one if none was passed.
        /// </summary>
        private static Sequence LoadSequence(string sequenceFile, Sequence sequence = null)
        {
            
            if (!string.IsNullOrWhiteSpace(sequenceFile) && File.Exists(sequenceFile))
            {
                try
                {
                    sequence = Sequence.Deserialize(sequenceFile);
                    Log.Debug("Sequence deserialized: >" + sequence.FileName + "<");

                }
                catch (Exception ex)
                {
                    Log.Warning("Error in  LoadSequence", ex);
                    sequence = new Sequence(false);
                }


                }
            else
            {
                if (sequence == null)
                {
                    sequence = new Sequence(false);
                }

            }
            return sequence;
        }
        
        /// <summary>
        /// Returns the current sensor's window only while it is open, otherwise null so callers
        /// build a new one; the setter ignores sensor -1.
        /// </summary>
        public IQuickAccessWindow QuickAccessWindow 
        {   
            get 
            {
                if (SensorNoToQuickAccessMap.ContainsKey(iSensor) && SensorNoToQuickAccessMap[iSensor].IsOpen)
                {
                    return SensorNoToQuickAccessMap[iSensor];
                }
                return null;
            }
            set 
            {
                if(iSensor>-1)
                SensorNoToQuickAccessMap[iSensor] = (SoftQuickAccess)value;
            }
        }

        /// <summary>
        /// Finds the sensor by name, returning null for -1, and makes it the current sensor as a
        /// side effect. It reuses the sensor's open window or builds and registers a new one over
        /// its cached or loaded sequence.
        /// </summary>
        public IQuickAccessWindow GetQuickAccessWindow(ref Globalvars gv, string sensorName)
        {
            IQuickAccessWindow window = null;
            var sensorNo = Softsensor.SearchSoft(gv, sensorName);
           
            if ( sensorNo== -1)
            {
                return null;
            }
            iSensor = sensorNo;
            window = this.QuickAccessWindow;
            if (window is null)
            {
                var sensor = gv.gSoftsensor[iSensor];
                var fullFilename = Path.Combine(DataDirectory, sensor.stFormula);
                window = new SoftQuickAccess(CheckISensorDependentProperties(fullFilename), iSensor)
                {
                    GV = gv,
                    SensorNumber = sensorNo,
                    Sensor = gv.gSoftsensor[sensorNo],
                    SensorName = sensorName
                };
                SensorNoToQuickAccessMap[iSensor] = (SoftQuickAccess)window;
            }
            return window;
        }

        private Form ConfigFormular;

        #region IDisposable Support
        private bool disposedValue;

        /// <summary>
        /// disposedValue makes repeated calls do nothing.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    ConfigFormular?.Dispose();
                }

                disposedValue = true;
            }
        }

        // Dieser Code wird hinzugefügt, um das Dispose-Muster richtig zu implementieren.
        public void Dispose()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) weiter oben ein.
            Dispose(true);
        }
        #endregion

    }
}
