/*
 * Smooths an input value and publishes the result as the only output of a soft-sensor plugin. The
 * host first calls Initialize, which stores the globals and the sensor index in static fields and
 * builds the config window. Each CalcFunction call then keeps its state in Outvalues.CalcValues:
 * slot 63 counts calls, slot 62 holds a ring index or a seeded flag, and the low slots hold
 * samples or an accumulator. Parameter 3 chooses between an arithmetic mean, power-of-two
 * exponential smoothing and a root mean square.
 */
using VeldaDor;
using System;
using Microsoft.Extensions.DependencyInjection;
using PluginInterface;
using System.Windows.Forms;
using EvteRexLogger;

namespace plgAverage
{
    /// <summary>
    /// Average Calculation
    /// </summary>
    public class Calculations : IPlugin
    {
        private static ILog<Calculations> Log { get; } = LogProvider.GetLogger().GetService<ILog<Calculations>>();

        IPluginHost lHost;
        /// <summary>
        /// These fields are static, so every Calculations instance in the process shares one sensor
        /// index and one set of globals.
        /// </summary>
        internal static int iSensor;
        internal static Globalvars v;
        internal static bool gbSaveIntern;
        static bool gbInitIntern;
        internal const int NO_OF_VALUES = 1;
        internal const int NO_OF_PARAMS = 2 + 2;

        void IPlugin.Initialize(ref Globalvars v1, int iSens)
        {
            iSensor = iSens;
            v = v1;
            myMainInterface = new ConfigWindow(ref v1);

            gbInitIntern = true;
        }

        void IPlugin.Dispose()
        {
            myMainInterface.Close();
        }

        Globalvars IPlugin.gv
        {
            // The setter clones the value into the stored globals, and the getter clones them into
            // a new object instead of returning v itself.
            set { Globalvars.Clone(value, ref v); }
            get
            {
                Globalvars lv = new Globalvars();
                Globalvars.Clone(v, ref lv);
                return (lv);
            }
        }

        IPluginHost IPlugin.Host
        {
            get { return (lHost); }
            set { lHost = value; }
        }

        int IPlugin.giSensor
        {
            set { iSensor = value; }
            get { return (iSensor); }
        }

        bool IPlugin.gbSave
        {
            // Reading returns the flag and clears it, so a set flag is reported only once; writes
            // are ignored.
            get { bool l = gbSaveIntern; gbSaveIntern = false; return l; }
            set { }
        }

        bool IPlugin.gbInit
        {
            // This becomes true once Initialize has run.
            get { return (gbInitIntern); }
            set { }
        }

        /// <inheritdoc />
        void IPlugin.GetSensorinfo(ref Softsensor Sensor)
        {
            // These counts match NO_OF_PARAMS (4) and NO_OF_VALUES (1).
            Sensor.iParameter = 4;
            Sensor.iValues = 1;
            Sensor.stType = "Average Calculation";
            Sensor.Values[0].stName = "Output";
        }

        /// <inheritdoc />
        void IPlugin.CalcFunction(ref Softsensor Outvalues)
        {
            try
            {
                Log.Debug("Calling IPlugin.CalcFunction");

                // Slot 63 counts calls, so the output is recomputed only every Parameter[2] calls;
                // with 3, that is calls 3, 6 and 9.
                Outvalues.CalcValues[63] += 1;

                if (Outvalues.CalcValues[63] >= v.gSoftsensor[iSensor].Parameter[2].dfParameter)
                {
                    Outvalues.CalcValues[63] = 0;
                    // Mode 1 gives a moving mean over Parameter[1] ring slots, and the index
                    // advances before each write. With N=4 and inputs 2, 4, 6 and 8 the mean is 5.
                    // Slots not yet written still count toward the sum.
                    if (v.gSoftsensor[iSensor].Parameter[3].dfParameter == 1)
                    {
                        Outvalues.CalcValues[62]++;
                        if (v.gSoftsensor[iSensor].CalcValues[62] >= v.gSoftsensor[iSensor].Parameter[1].dfParameter) Outvalues.CalcValues[62] = 0;
                        double w = 0;
                        Outvalues.CalcValues[Convert.ToInt32(Outvalues.CalcValues[62])] = v.gSoftsensor[iSensor].Parameter[0].dfParameter;
                        for (int i = 0; i < Convert.ToInt32(v.gSoftsensor[iSensor].Parameter[1].dfParameter); i++)
                        {
                            w += v.gSoftsensor[iSensor].CalcValues[i];
                        }
                        w = w / v.gSoftsensor[iSensor].Parameter[1].dfParameter;
                        Outvalues.Values[0].dfValue = Convert.ToSingle(w);
                    }
                    else if (v.gSoftsensor[iSensor].Parameter[3].dfParameter == 2)
                    {
                        // Slot 62 at 0 means not yet seeded, so the accumulator starts at x·2^k+1.
                        if (Outvalues.CalcValues[62] == 0)
                        {
                            Outvalues.CalcValues[0] = v.gSoftsensor[iSensor].Parameter[0].dfParameter * (Math.Pow(2, v.gSoftsensor[iSensor].Parameter[2].dfParameter));
                            Outvalues.CalcValues[0]++;
                            Outvalues.CalcValues[62] = 1;
                        }
                        // This is exponential smoothing with weight 1/2^k: the code adds the
                        // input, outputs acc/2^k and keeps the rest. With k=2 and x=10 the
                        // accumulator goes from 41 to 51, outputs 12.75 and keeps 38.25, and later
                        // outputs approach 10.
                        Outvalues.CalcValues[0] += v.gSoftsensor[iSensor].Parameter[0].dfParameter;
                        Outvalues.Values[0].dfValue = Convert.ToSingle(Outvalues.CalcValues[0] / Math.Pow(2, v.gSoftsensor[iSensor].Parameter[2].dfParameter));
                        Outvalues.CalcValues[0] -= Outvalues.Values[0].dfValue;
                    }
                    else
                    {
                        // The remaining mode is a root mean square: it stores squared inputs,
                        // averages them and takes the square root. With N=2 and inputs 3 and 4
                        // this gives sqrt(12.5), about 3.54.
                        Outvalues.CalcValues[62]++;
                        if (v.gSoftsensor[iSensor].CalcValues[62] >= v.gSoftsensor[iSensor].Parameter[1].dfParameter) Outvalues.CalcValues[62] = 0;
                        double w = 0;
                        Outvalues.CalcValues[Convert.ToInt32(Outvalues.CalcValues[62])] = Math.Pow(v.gSoftsensor[iSensor].Parameter[0].dfParameter, 2);
                        for (int i = 0; i < Convert.ToInt32(v.gSoftsensor[iSensor].Parameter[1].dfParameter); i++)
                        {
                            w += v.gSoftsensor[iSensor].CalcValues[i];
                        }
                        w = w / v.gSoftsensor[iSensor].Parameter[1].dfParameter;
                        w = Math.Sqrt(w);
                        Outvalues.Values[0].dfValue = Convert.ToSingle(w);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from any step is logged and not rethrown.
                Log.Warning("Error in plgAverage.CalcFunction", e);
            }
        }

        /// <summary>
        /// The form is created in Initialize, closed in Dispose and exposed through
        /// ShowConfigWindow.
        /// </summary>
        private Form myMainInterface;

        /// <inheritdoc />
        Form IPlugin.ShowConfigWindow { get => myMainInterface; }
    }
}
