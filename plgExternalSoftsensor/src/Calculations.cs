/*
 * Runs a softsensor calculation by handing its input parameters to an external program and reading
 * computed values back. The host calls Initialize first, which stores the Globalvars in the static
 * v, creates the data directory and builds the configuration form. That form and this class share
 * v, iSensor and the save flag through static fields. On each CalcFunction call, the sensor's
 * stFormula names a JSON file in DataDirectory that holds an interpreter path and a script path.
 * The parameters go to the interpreter's standard input as one JSON object, and its standard
 * output is parsed as a JSON object of named floats.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace plgExternalSoftsensor
{
    public class Calculations : PluginInterface.IPlugin
    {
        private PluginInterface.IPluginHost lHost;
        /// <summary>
        /// Host variables that CalculationsForm also reads gSoftsensor from; set by Initialize and
        /// by the gv setter.
        /// </summary>
        internal static VeldaDor.Globalvars v;
        /// <summary>
        /// Raised by the form's OK button and cleared on the first read of gbSave, so the host sees
        /// each save request once.
        /// </summary>
        internal static bool _gbSave;
        /// <summary>
        /// Index of the softsensor being configured; the form treats any negative value as a
        /// request to pick a free slot.
        /// </summary>
        internal static int iSensor;
        /// <summary>
        /// Turns true only at the end of Initialize; gbInit exposes it and ignores writes.
        /// </summary>
        private static bool gbInitIntern;
        private Form configWindow;
        private static EvteRexLogger.ILog<Calculations> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<Calculations>>();
        /// <summary>
        /// Formula JSON files live here; stFormula holds only the file name, which is combined with
        /// this folder on every read.
        /// </summary>
        internal static readonly string DataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "EvteRex", "ExternalSoftsensor");

        /// <summary>
        /// Plugin window
        /// </summary>
        Form PluginInterface.IPlugin.ShowConfigWindow
        {
            get { return configWindow; }
        }

        /// <summary>
        /// Plugin values read from the host
        /// </summary>
        VeldaDor.Globalvars PluginInterface.IPlugin.gv
        {
            set { VeldaDor.Globalvars.Clone(value, ref v); }
            // The getter hands back a fresh Globalvars filled by Clone from v rather than the v
            // field itself.
            get { VeldaDor.Globalvars temp = new VeldaDor.Globalvars(); VeldaDor.Globalvars.Clone(v, ref temp); return temp;}
        }

        /// <summary>
        /// Current Sensor selected. If -1 no sensor selected
        /// </summary>
        int PluginInterface.IPlugin.giSensor
        {
            get { return iSensor; }
            set { iSensor = value; }
        }

        /// <summary>
        /// If true, Save occurs
        /// </summary>
        bool PluginInterface.IPlugin.gbSave
        {
            // Read-once flag: reading returns the current value and resets it to false, so a
            // second read without a new OK click returns false.
            get { var val = _gbSave; _gbSave = false; Log.Verbose($"Get gbSave = {val}"); return val; }
            set { _gbSave = value; }
        }

        /// <summary>
        /// Plugin active
        /// </summary>
        bool PluginInterface.IPlugin.gbInit
        {
            get { return gbInitIntern; }
            set { /* read only*/ }
        }

        /// <summary>
        /// Exceptions from any step are caught at the end and logged as warnings; the host sees no
        /// error.
        /// </summary>
        void PluginInterface.IPlugin.CalcFunction(ref VeldaDor.Softsensor sensor)
        {
            try
            {
                var paths = GetPathsFromFormula(sensor.stFormula);

                // Stops with the values untouched when the formula is blank, its file is missing
                // or the file holds no JSON object.
                if (!paths.IsValid)
                    return;

                // build parameter list 
                Dictionary<string, float> parameter = new Dictionary<string, float>();
                // Keys come from ParameterNames by index, the same names the form shows as row
                // labels, so input row i becomes key (ParameterNames)i; with iParameter 2 the
                // object has two entries.
                for (int i = 0; i < sensor.iParameter; i++)
                {
                    var stname = $"{(ParameterNames)i}";
                    var dfparam = sensor.Parameter[i].dfParameter;
                    parameter.Add(stname, dfparam);
                }
                string parametersJson = Newtonsoft.Json.JsonConvert.SerializeObject(parameter);

                // execute
                var result = ExecuteProcess(paths.InterpreterPath, paths.ScriptPath, parametersJson);

                // read result values 
                var newValues = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, float>>(result);

                // Null comes back when stdout is empty or the literal null; malformed JSON throws
                // instead and lands in the catch.
                if (newValues == null)
                {
                    Log.Warning($"Parsing failed of process output '{result}'");
                }
                else
                {
                    // update only out values
                    for (int i = 0; i < sensor.iValues; i++)
                    {
                        // Output slot i is renamed to (ParameterNames)i and filled from the key of
                        // that name; a missing key gives NaN, so an output the script did not
                        // return shows as NaN rather than keeping its old value.
                        var valueName = $"{(ParameterNames)i}";
                        sensor.Values[i].stName = valueName;

                        if (newValues.ContainsKey(valueName))
                        {
                            sensor.Values[i].dfValue = newValues[valueName];
                        }
                        else
                        {
                            sensor.Values[i].dfValue = Single.NaN;
                        }
                    }
                }

                // Runs after the new values are written, so a pending reset zeroes all
                // NO_OF_VALUES outputs and calculated values, overriding this run's results, and
                // then clears the flag.
                if (sensor.bReset == true)
                {
                    for (int i = 0; i < VeldaDor.Softsensor.NO_OF_VALUES; i++)
                    {
                        sensor.Values[i].dfValue = 0;
                        sensor.CalcValues[i] = 0;
                    }

                    sensor.bReset = false;
                }


            }
            catch (Exception e)
            {
                Log.Warning("Error during plugin execution", e);
            }
        }

        private Paths GetPathsFromFormula(string formula)
        {
            // Each failure path returns a default Paths whose IsValid is false, which makes
            // CalcFunction skip the run.
            if (string.IsNullOrWhiteSpace(formula))
            {
                Log.Information("Formula is empty");
                return new Paths();
            }

            var jsonPath = Path.Combine(DataDirectory, formula);

            if (!File.Exists(jsonPath))
            {
                Log.Warning("Formula file does not exist on " + jsonPath);
                return new Paths();
            }

            var paths =
                Newtonsoft.Json.JsonConvert.DeserializeObject<Paths>(File.ReadAllText(jsonPath));

            if (paths == null)
            {
                Log.Warning("Could not read formula file " + jsonPath);
                return new Paths();
            }

            // These interpreter checks only log; the paths are still marked valid, and a missing
            // interpreter then makes Process.Start throw inside CalcFunction's try block.
            if (string.IsNullOrEmpty(paths.InterpreterPath))
            {
                Log.Information("Interpreter path not configured. Not executing.");
            }

            if (!File.Exists(paths.InterpreterPath))
            {
                Log.Warning("Interpreter path " + paths.InterpreterPath + " not found.");
            }

            paths.IsValid = true;

            return paths;
        }

        /// <summary>
        /// Starts filename with arguments as its command line, writes input as one line to its
        /// standard input and returns everything it wrote to standard output.
        /// </summary>
        private static string ExecuteProcess(string filename, string arguments, string input)
        {
            string returnValue = string.Empty;

            // An argument containing a space and not already starting with a quote is wrapped in
            // quotes, so C:\My Scripts\calc.py reaches the program as one argument; CalcFunction
            // passes the script path here.
            ProcessStartInfo oInfo = new ProcessStartInfo()
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true,
                CreateNoWindow = true,
                FileName = filename,
                Arguments = arguments != null && arguments.Contains(" ") && !arguments.StartsWith("\"") ? "\"" + arguments + "\"" : arguments
            };

            Log.Debug("writing parameters: " + input);

            using (Process process = Process.Start(oInfo))
            {
                process.BeginErrorReadLine();
                process.StandardInput.WriteLine(input);
                // Closing stdin before reading stdout lets a script that reads until end of input
                // finish.
                process.StandardInput.Close();
                // Stdout is read to the end before waiting for exit, so a large output cannot fill
                // the pipe and stall both sides. Stderr is drained asynchronously and discarded.
                returnValue = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                process.Close();
            }

            Log.Debug("reading values: " + returnValue);

            return returnValue;
        }

        /// <summary>
        /// Initialize the plugin
        /// </summary>
        void PluginInterface.IPlugin.Initialize(ref VeldaDor.Globalvars v1, int iSensor)
        {
            Log.Debug($"Initialize: iSensor:{iSensor}");
            // The form reads Calculations.v, iSensor and DataDirectory when it loads, so these are
            // set here before the form can be shown.
            v = v1; // store host variables into local variables for use in plugin
            // Created up front so the form's OK button can write its JSON file without checking
            // for the folder.
            Directory.CreateDirectory(DataDirectory);
            configWindow = new CalculationsForm(ref v1);
            Calculations.iSensor = iSensor;
            gbInitIntern = true; // show that the plugin has finished initializing
        }

        /// <summary>
        /// Set the Software type for the application
        /// </summary>
        void PluginInterface.IPlugin.GetSensorinfo(ref VeldaDor.Softsensor Sensor)
        {
            Log.Verbose("GetSensorinfo");
            Sensor.stType = "External Softsensor";
        }

        /// <summary>
        /// Close the configuration window if still open
        /// </summary>
        void PluginInterface.IPlugin.Dispose()
        {
            configWindow.Close();       // close the config window
        }

        /// <summary>
        /// the classes IPluginHost
        /// </summary>
        PluginInterface.IPluginHost PluginInterface.IPlugin.Host
        {
            get { return lHost; }
            set { lHost = value; }
        }
    }
}
