using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VeldaDor;
using PluginInterface;

using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace plgPID
{
    /// <summary>
    /// Both the sensor index and the global data are static, so every instance of this class in the
    /// process sees whatever Initialize, the gv setter or the configuration window last stored
    /// there.
    /// </summary>
    public class Calculations : IPlugin
    {
        private IPluginHost lHost;
        /// <summary>
        /// Matches the seven ParameterNames members; the configuration window builds one row per
        /// parameter from it and GetSensorinfo reports it to the host.
        /// </summary>
        public const int NO_OF_PARAMS = 7;

        /// <summary>
        /// Number of values of a sensor, which can include various statistical values.
        /// </summary>
        public const int NO_OF_VALUES = 12;

        private static ILog<Calculations> Log { get; } = LogProvider.GetLogger().GetService<ILog<Calculations>>();

        /// <summary>
        /// Member-Sensorindex (Used by ListSensorElements)
        /// </summary>
        public static int iSensor;

        /// <summary>
        /// Zentrale Datenstruktur
        /// </summary>
        public static Globalvars v;

        /// <summary>
        /// Interface form.
        /// </summary>
        private Form myMainInterface;

        /// <summary>
        /// Initializes the plugin.
        /// </summary>
        /// <param name="v1">The global variables to be used for initialization.</param>
        /// <param name="iSens">The sensor index to be used for initialization.</param>
        void IPlugin.Initialize(ref Globalvars v1, int iSens)
        {
            // CalcFunction and the configuration window both read these statics, so they have to
            // be set before either of them runs.
            iSensor = iSens;
            v = v1;
            // The window is built once here and kept; ShowConfigWindow returns this same instance
            // every time.
            myMainInterface = new ConfigWindow(ref v1);
            // Reported to the host through gbInit as soon as Initialize has run.
            gbInitIntern = true;
        }

        /// <summary>
        /// Spezielle speicher-freigebende Funktion
        /// </summary>
        void IPlugin.Dispose()
        {
            myMainInterface.Close();
        }

        /// <summary>
        /// Setzt die globalen Variablen und Vereinbarungen des Plugins
        /// </summary>
        Globalvars IPlugin.gv
        {
            // The setter fills the existing v through Globalvars.Clone, and the getter clones into
            // a newly created Globalvars rather than handing out v itself.
            set => Globalvars.Clone(value, ref v);
            get
            {
                Globalvars v1 = new Globalvars();
                Globalvars.Clone(v, ref v1);
                return v1;
            }
        }

        /// <summary>
        ///Setzt den Host der zum Plugin gehört.
        /// </summary>
        IPluginHost IPlugin.Host
        {
            get => lHost;
            set => lHost = value;
        }

        /// <summary>
        /// Returns the sensor index of this specific plugin. Can be used by the
        /// current method for initialization only. 
        /// </summary>
        int IPlugin.giSensor
        {
            get => iSensor;
            set => iSensor = value;
        }

        /// <summary>
        /// Flag to trigger the saving of the configuration
        /// </summary>
        public static bool gbSaveIntern = false;

        /// <summary>
        /// Indicator to check whether the configuration is completed.
        /// </summary>
        public static bool gbInitIntern = false;

        /// <summary>
        /// This method handles the saving of the configuration
        /// </summary>
        bool IPlugin.gbSave
        {
            get
            {
                // Read-and-clear: after the window's OK button sets gbSaveIntern, the next read
                // returns true once and later reads return false until OK sets it again. The
                // setter ignores its value.
                var val = gbSaveIntern;
                gbSaveIntern = false;
                return val;
            }
            set
            {
            }
        }

        /// <summary>
        /// This method allows to perform a manual configuration
        /// </summary>
        bool IPlugin.gbInit
        {
            // True once Initialize has run; writes through this property are ignored.
            get => gbInitIntern;
            set
            {
            }
        }

        /// <summary>
        /// Gets Name and count of the parameter and values
        /// </summary>
        /// <param name="Sensor">Description name no of parameters and values</param>
        void IPlugin.GetSensorinfo(ref Softsensor Sensor)
        {
            // Each parameter defaults to 1.0. Indexes come from ParameterNames, whose order must
            // stay in step with the row labels in the configuration window.
            Sensor.Parameter[(int) ParameterNames.Input].stName = "Input_value";
            Sensor.Parameter[(int) ParameterNames.Input].dfDefault = 1.0f;
            Sensor.Parameter[(int) ParameterNames.Setpoint].stName = "Setpoint";
            Sensor.Parameter[(int) ParameterNames.Setpoint].dfDefault = 1.0f;
            Sensor.Parameter[(int) ParameterNames.Gain].stName = "Gain";
            Sensor.Parameter[(int) ParameterNames.Gain].dfDefault = 1.0f;
            Sensor.Parameter[(int) ParameterNames.ResetTime].stName = "Reset_time";
            Sensor.Parameter[(int) ParameterNames.ResetTime].dfDefault = 1.0f;
            Sensor.Parameter[(int) ParameterNames.RateTime].stName = "Rate_time";
            Sensor.Parameter[(int) ParameterNames.RateTime].dfDefault = 1.0f;
            Sensor.Parameter[(int) ParameterNames.Offset].stName = "Offset";
            Sensor.Parameter[(int) ParameterNames.Offset].dfDefault = 1.0f;
            Sensor.Parameter[(int) ParameterNames.Limit].stName = "Limit";
            Sensor.Parameter[(int) ParameterNames.Limit].dfDefault = 1.0f;
            Sensor.iParameter = NO_OF_PARAMS;
            Sensor.iValues = NO_OF_VALUES;

            Sensor.stType = "PID-Controller";
            // Output slots follow OutNames; NO_OF_VALUES is twelve, matching its twelve members.
            Sensor.Values[(int) OutNames.Setpoint].stName = "Setpoint";
            Sensor.Values[(int) OutNames.ControlSignal].stName = "Control_signal";
            Sensor.Values[(int) OutNames.StateError].stName = "State_error";
            Sensor.Values[(int) OutNames.ActualValue].stName = "Actual_value";
            Sensor.Values[(int) OutNames.Gain].stName = "Gain";
            Sensor.Values[(int) OutNames.ResetTime].stName = "Reset_time";
            Sensor.Values[(int) OutNames.RateTime].stName = "Rate time";
            Sensor.Values[(int) OutNames.PComponent].stName = "P-Component";
            Sensor.Values[(int)OutNames.IComponent].stName = "I-Component";
            Sensor.Values[(int)OutNames.DComponent].stName = "D-Component";
            Sensor.Values[(int) OutNames.Offset].stName = "Offset_(min)";
            Sensor.Values[(int) OutNames.Limit].stName = "Limit_(max)";
        }

        /// <summary>
        /// Returns the main user interface.
        /// </summary>
        Form IPlugin.ShowConfigWindow => myMainInterface;

        /// <summary>
        /// Index of calculation into calcbuffer.
        /// </summary>
        public enum CalcValuesNames
        {
            lastPV,
            errSum
        }

        /// <summary>
        /// Output names.
        /// </summary>
        public enum OutNames
        {
            /// <summary>
            /// Index order of the twelve outputs written at the end of CalcFunction.
            /// </summary>
            Setpoint,
            ControlSignal,
            StateError,
            ActualValue,
            Gain,
            ResetTime,
            RateTime,
            PComponent,
            IComponent,
            DComponent,
            Offset,
            Limit
        }

        /// <summary>
        /// Parameternames
        /// </summary>
        public enum ParameterNames
        {
            /// <summary>
            /// Index order of the parameters; ConfigWindow labels rows 0 to 6 in this same order
            /// and writes row i into Parameter[i].
            /// </summary>
            Input,
            Setpoint,
            Gain,
            ResetTime,
            RateTime,
            Offset,
            Limit
        }

        private readonly Dictionary<int, double> lastStateError = new Dictionary<int, double>();
        private readonly Dictionary<int, double> savedStateError = new Dictionary<int, double>();
        private readonly Dictionary<int, double> errorIntegral = new Dictionary<int, double>();

        private void CheckISensorDependentProperties(int iSensor)
        {
            // Adds zeroed entries for a sensor index seen for the first time, so the indexer reads
            // in CalcFunction and IComponent never meet a missing key; existing entries are left
            // untouched.
            if (!this.lastStateError.ContainsKey(iSensor))
            {
                this.lastStateError.Add(iSensor, 0.0);
            }
            if (!this.errorIntegral.ContainsKey(iSensor))
            {
                this.errorIntegral.Add(iSensor, 0.0);
            }
            if (!this.savedStateError.ContainsKey(iSensor))
            {
                this.savedStateError.Add(iSensor, 0.0);
            }
        }

        private void ClearBuffer(int sensorIndex)
        {
            // Zeroing all three makes the next step start with a previous error of 0 and an empty
            // integral.
            this.lastStateError[sensorIndex] = 0.0;
            this.savedStateError[sensorIndex] = 0.0;
            this.errorIntegral[sensorIndex] = 0.0;
        }

        /// <summary>
        /// Calculation function
        /// </summary>
        /// <param name="Outvalues">The current measurements used for calculation.</param>
        void IPlugin.CalcFunction(ref Softsensor Outvalues)
        {
            try
            {
                // PArameter auslesen  
                int iSensor = Calculations.iSensor;
                // Parameters come from the global sensor table at the static index, not from
                // Outvalues, which only receives the results.
                Softsensor currSensor = v.gSoftsensor[iSensor];

                CheckISensorDependentProperties(iSensor);

                double Setpoint = currSensor.Parameter[(int)ParameterNames.Setpoint].dfParameter;
                double dfInput = currSensor.Parameter[(int)ParameterNames.Input].dfParameter;
                double Offset = currSensor.Parameter[(int)ParameterNames.Offset].dfParameter;
                double Limit = currSensor.Parameter[(int)ParameterNames.Limit].dfParameter;
                // Positive when the input is below the setpoint; setpoint 5 and input 3 give 2.
                double StateError = Setpoint - dfInput;

                double dfGain = currSensor.Parameter[(int)ParameterNames.Gain].dfParameter;
                double ProportionalPart = 0.0;
                double IntegralPart = 0.0;
                double DerivativePart = 0.0;
                double dfResetTime = currSensor.Parameter[(int)ParameterNames.ResetTime].dfParameter;
                double dfRateTime = currSensor.Parameter[(int)ParameterNames.RateTime].dfParameter;

                // One timestamp serves both the time step and Outvalues.Time, so the two agree.
                DateTime time1 = System.DateTime.Now;

                double ControlSignal;

                // Reset von aussen analysieren
                if (Outvalues.bReset)
                {
                    // Reset
                    Outvalues.bReset = false;
                    // A reset clears the error history and all output and calc slots, then the
                    // step continues and computes fresh values in the same call.
                    ClearBuffer(iSensor);
                    for (int i = 0; i < Softsensor.NO_OF_VALUES; i++)
                    {
                        Outvalues.Values[i].dfValue = 0;
                        Outvalues.CalcValues[i] = 0.0;
                    }
                }

                //
                // Berechnung des P-Anteils
                ProportionalPart = StateError;
                //
                // Berechnung des I-Anteils
                //
                this.lastStateError[iSensor] = savedStateError[iSensor];

                // The time step is the span from the sensor's stored Time to now, in seconds for
                // both parts; a zero or negative span makes the D part 0.
                var sensorTime = currSensor.Time;
                TimeSpan diffTime = time1 - sensorTime;

                // Both parts take the previous error, copied from savedStateError just above, as
                // the first argument and this call's error as the second.
                IntegralPart = IComponent(this.lastStateError[iSensor], StateError, diffTime.TotalSeconds, dfResetTime);
                DerivativePart = DComponent(this.lastStateError[iSensor], StateError, diffTime.TotalSeconds, dfRateTime);

                // Set only after diffTime has been taken, so this step's span is measured from the
                // earlier stamp.
                Outvalues.Time = time1;
                //
                // Zusammenfassung PID
                ControlSignal = dfGain * (ProportionalPart + IntegralPart + DerivativePart);
                //
                // Ausgabe der jeweiligen Stellwerte
                //
                Outvalues.Values[(int)OutNames.Setpoint].dfValue = Convert.ToSingle(Setpoint);
                Outvalues.Values[(int)OutNames.ControlSignal].dfValue = Convert.ToSingle(Calculations.Limit(ControlSignal, Limit, Offset));
                Outvalues.Values[(int)OutNames.StateError].dfValue = Convert.ToSingle(StateError);
                Outvalues.Values[(int)OutNames.ActualValue].dfValue = Convert.ToSingle(dfInput);
                Outvalues.Values[(int)OutNames.Gain].dfValue = Convert.ToSingle(dfGain);
                Outvalues.Values[(int)OutNames.ResetTime].dfValue = Convert.ToSingle(dfResetTime);
                Outvalues.Values[(int)OutNames.RateTime].dfValue = Convert.ToSingle(dfRateTime);
                Outvalues.Values[(int)OutNames.PComponent].dfValue = Convert.ToSingle(ProportionalPart);
                Outvalues.Values[(int)OutNames.IComponent].dfValue = Convert.ToSingle(IntegralPart);
                Outvalues.Values[(int)OutNames.DComponent].dfValue = Convert.ToSingle(DerivativePart);
                Outvalues.Values[(int)OutNames.Offset].dfValue = Convert.ToSingle(Offset);
                Outvalues.Values[(int)OutNames.Limit].dfValue = Convert.ToSingle(Limit);

                // Interne Variablen 
                //
                // Verschieben von P
                //
                this.savedStateError[iSensor] = StateError;
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the host still sees the failure; savedStateError is not
                // updated when a step fails.
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Trapezoid rule scaled by the reset time: adds the mean of the two errors times the time
        /// step divided by the reset time to the stored integral and returns the new total. Errors
        /// 2 and 4, a step of 1 s and a reset time of 3 add 6 * 1 / 6 = 1. A reset time of 0 or
        /// below returns 0 and leaves the stored integral as it was. It keys on the static iSensor,
        /// which equals the index CalcFunction uses.
        /// </summary>
        private double IComponent(double stateErrorN, double stateErrorN1, double timeDifference, double resetTime)
        {
            if (resetTime > 0)
            {
                errorIntegral[iSensor] = errorIntegral[iSensor] + (stateErrorN + stateErrorN1) * timeDifference / (2 * resetTime);
                return errorIntegral[iSensor];
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Difference quotient times the rate time: errors 2 then 4 over 2 s with rate time 0.5
        /// give 2 * 0.5 / 2 = 0.5. A time step of zero or less returns 0 instead of dividing.
        /// </summary>
        private static double DComponent(double stateErrorN, double stateErrorN1, double timeDifference, double rateTime)
        {
            if (timeDifference > 0)
            {
                return (stateErrorN1 - stateErrorN) * rateTime / timeDifference;
            }
            else
            {
                return 0.0;
            }
        }

        /// <summary>
        /// Checks the upper bound first: above limit returns limit, below offset returns offset,
        /// otherwise the value itself. If offset exceeds limit, a value above limit still gets
        /// limit.
        /// </summary>
        private static double Limit(double value, double limit, double offset)
        {
            if (value > limit)
            {
                return limit;
            }
            else if (value < offset)
            {
                return offset;
            }
            return value;
        }
    }
}
