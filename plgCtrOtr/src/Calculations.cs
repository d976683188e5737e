/*
 * Computes CTR, OTR and RQ for a shake-flask softsensor from gas readings and settings held in the
 * host's Globalvars. The host registers a sensor id through Initialize or giSensor, then calls
 * CalcFunction once per cycle. Each cycle reads the parameters from the static v, appends the
 * readings to per-sensor ring buffers and measures the time since the previous call. It then turns
 * the headspace mole amounts, compared with the previous call's amounts, into CTR and OTR, divides
 * them for RQ and writes all three back. Per-sensor state sits in dictionaries keyed by the static
 * iSensor, which ConfigWindow also reads and sets.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using EvteRex.Numeric;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using PluginInterface;

namespace plgCtrOtr
{
    /// <summary>
    /// The member order matches the Parameter array indices used by GetSensorinfo,
    /// UpdateInputValues and the rows of ConfigWindow, so inserting or reordering a member shifts
    /// every one of those mappings.
    /// </summary>
    public enum ParameterNames
    {
        CO2measured = 0,
        O2measured, 
        CO2ambient,
        O2ambient,
        VolumeFlask,
        VolumeSample,
        VolMol,
        CO2diffusionCoefficient,
        O2diffusionCoefficient
    }

    /// <summary>
    /// These are indices into Softsensor.Values for the three outputs written by UpdateSoftsensor,
    /// and their order must match the names set in GetSensorinfo.
    /// </summary>
    public enum OutNames
    {
        CTR = 0,
        OTR,
        RQ
    }

    public class Calculations : IPlugin
    {
        private const int bufferSize = 30;

        /// <summary>
        /// The parameter count is derived from the last enum member and comes to 9 here; adding a
        /// member after O2diffusionCoefficient requires changing this expression.
        /// </summary>
        public const int NO_OF_PARAMS = (int)(ParameterNames.O2diffusionCoefficient + 1);
        public const int NO_OF_VALUES = (int)(OutNames.RQ + 1);

        /// <summary>
        /// These static flags are shared by every instance: gbInitIntern is set once Initialize has
        /// run, and gbSaveIntern is raised by ConfigWindow's OK button and cleared when the host
        /// reads gbSave.
        /// </summary>
        public static bool gbInitIntern = false;
        public static bool gbSaveIntern = false;

        // iInternal variable; is the id of the element in the list of softsensors
        public static int iSensor = -1; // id in list of softsensors

        private static ILog<Calculations> Log { get; } = LogProvider.GetLogger().GetService<ILog<Calculations>>();

        public Calculations() {}

        /// <summary>
        /// Holds one ring buffer of raw readings per sensor, created with capacity bufferSize by
        /// CheckISensorDependentProperties and replaced by ClearBuffer; CalculateCTR and
        /// CalculateOTR use the buffer's GetMeanValue result rather than the latest reading.
        /// </summary>
        private Dictionary<int, NumericCircularBuffer<double>> CO2ValueBuffer { get; set; } = new Dictionary<int, NumericCircularBuffer<double>>();

        private Dictionary<int, NumericCircularBuffer<double>> O2ValueBuffer { get; set; } = new Dictionary<int, NumericCircularBuffer<double>>();

        /// <summary>
        /// Holds the UTC time of each sensor's previous CalcFunction; TimeDifference holds the
        /// interval between the last two calls and feeds both the diffusion correction and the rate
        /// denominator.
        /// </summary>
        private Dictionary<int, DateTime> LastTimeCall { get; set; } = new Dictionary<int, DateTime>();

        private Dictionary<int, TimeSpan> TimeDifference { get; set; } = new Dictionary<int, TimeSpan>();

        /// <summary>
        /// Holds the headspace mole amounts from each sensor's previous call; before the first
        /// calculation there is no entry, and UpdateInputValues then uses 0.
        /// </summary>
        private Dictionary<int, double> NCO2Last { get; set; } = new Dictionary<int, double>();

        private Dictionary<int, double> NO2Last { get; set; } = new Dictionary<int, double>();
        
        // Global variables needed for the use of the plug-in by BlueVis#2
        private IPluginHost lHost;
        /// <summary>
        /// Because v is static, every instance and ConfigWindow read the same Globalvars, and
        /// UpdateInputValues takes its inputs from here rather than from the Softsensor passed to
        /// CalcFunction.
        /// </summary>
        public static Globalvars v;
        private System.Windows.Forms.Form myMainInterface;

        private double VolumeFlask { get; set; }

        private double VolumeSample { get; set; }

        private double VolumeMolar { get; set; }

        /// <summary>
        /// Holds the flask volume minus the sample volume, recomputed on each call by
        /// UpdateInputValues.
        /// </summary>
        private double VolumeHead { get; set; }

        /// <summary>
        /// Moles of CO2 in the headspace above ambient at the latest call; kept per sensor and read
        /// back into NCO2Old at the start of that sensor's next call.
        /// </summary>
        private double NCO2 { get; set; }

        private double DNCO2 { get; set; }

        /// <summary>
        /// Holds the previous call's NCO2 for the current sensor, loaded from NCO2Last before
        /// CalculateCTR overwrites that entry.
        /// </summary>
        private double NCO2Old { get; set; }

        private double CO2measured { get; set; }

        private double CO2ambient { get; set; }

        private double CO2diffusionCoefficient { get; set; }

        private double NO2 { get; set; }

        private double NO2Old { get; set; }

        private double DNO2 { get; set; }

        private double O2measured { get; set; }

        private double O2ambient { get; set; }

        private double O2diffusionCoefficient { get; set; }

        private double OTR { get; set; }

        private double CTR { get; set; }

        private double RQ { get; set; }

        /// <summary>
        /// The id is registered before anything else so the sensor's dictionary entries exist
        /// before any CalcFunction; it also creates the config window that ShowConfigWindow returns
        /// and Dispose closes.
        /// </summary>
        void IPlugin.Initialize(ref Globalvars v1, int iSens)
        {
            iSensor = iSens;
            CheckISensorDependentProperties(iSensor);
            v = v1;
            myMainInterface = new ConfigWindow(ref v1);
            gbInitIntern = true;
        }

        void IPlugin.Dispose()
        {
            myMainInterface.Close();
        }

        /// <summary>
        /// The setter hands the host's value and the static v to Globalvars.Clone, and the getter
        /// returns a new Globalvars filled by Clone from v, so callers never receive v itself.
        /// </summary>
        Globalvars IPlugin.gv
        {
            set { Globalvars.Clone(value, ref v); }
            get
            {
                Globalvars vreturn = new Globalvars();
                Globalvars.Clone(v, ref vreturn);
                return (vreturn);
            }
        }

        IPluginHost IPlugin.Host
        {
            get { return (lHost); }
            set { lHost = value; }
        }

        int IPlugin.giSensor
        {
            get { return (iSensor); }
            set 
            {
				// Ensures dictionary entries exist for the new id before it becomes current;
				// entries already present for that id are kept.
				CheckISensorDependentProperties(value);
				iSensor = value;
			}
        }

        bool IPlugin.gbSave
        {
            // Reading is one-shot: it returns the pending save request and clears it, so a second
            // read returns false until ConfigWindow's OK button sets gbSaveIntern again.
            get
            {
                bool value = gbSaveIntern;
                gbSaveIntern = false;
                return (value);
            }
            set { }
        }

        /// <summary>
        /// Indices 0 to 8 follow ParameterNames, and indices 0 to 2 of Values follow OutNames.
        /// </summary>
        void IPlugin.GetSensorinfo(ref Softsensor Sensor)
        {
            Sensor.Parameter[0].stName = "CO2 in shake flask [Vol.%]";
            Sensor.Parameter[0].dfDefault = 1;
            Sensor.Parameter[1].stName = "O2 in shake flask [Vol.%]";
            Sensor.Parameter[1].dfDefault = 1;
            Sensor.Parameter[2].stName = "CO2 in Ambient [Vol.%]";
            Sensor.Parameter[2].dfDefault = 0.04F;
            Sensor.Parameter[3].stName = "O2 in Ambient [Vol.%]";
            Sensor.Parameter[3].dfDefault = 20.97F;
            Sensor.Parameter[4].stName = "Volume of flask [l]";
            Sensor.Parameter[4].dfDefault = 1;
            Sensor.Parameter[5].stName = "Sample Volume[l]";
            Sensor.Parameter[5].dfDefault = 1;
            Sensor.Parameter[6].stName = "Volume of 1 Mol gas [l/mol]";
            Sensor.Parameter[6].dfDefault = 22.4F;
            Sensor.Parameter[7].stName = "Diff. const. CO2 [1/h]";
            Sensor.Parameter[7].dfDefault = 1.1328F;
            Sensor.Parameter[8].stName = "Diff. const. O2 [1/h]";
            Sensor.Parameter[8].dfDefault = 1.3404F;
            Sensor.iParameter = NO_OF_PARAMS;
            Sensor.iValues = NO_OF_VALUES;
            Sensor.stType = "CTR/OTR";
            Sensor.Values[0].stName = "CTR";
            Sensor.Values[0].stUnit = "mmol/l*h";
            Sensor.Values[1].stName = "OTR";
            Sensor.Values[1].stUnit = "mmol/l*h";
            Sensor.Values[2].stName = "RQ";
            Sensor.Values[2].stUnit = "";
        }

        void IPlugin.CalcFunction(ref Softsensor sofsensor)
        {
            try
            {
                // A reset gives the sensor new empty buffers and zeroed outputs, but LastTimeCall,
                // NCO2Last and NO2Last are left as they are, so the first rate after a reset still
                // compares against the moles from before it.
                if (sofsensor.bReset == true)
                {
                    sofsensor.bReset = false;
                    ClearBuffer();
                    foreach (SoftsensorValues value in sofsensor.Values)
                    {
                        value.dfValue = 0;
                    }
                    for (int i = 0; i < sofsensor.CalcValues.Length; i++)
                    {
                        sofsensor.CalcValues[i] = 0;
                    }
                }
                // The order matters: UpdateInputValues loads the previous moles and appends the
                // new readings, the interval must exist before CTR and OTR use it, and RQ needs
                // both rates.
                UpdateInputValues ();
				CalculateTimeDifference();
				CalculateCTR();
				CalculateOTR();
				CalculateRQ();
				Log.Debug("ID = " + iSensor + " ; Sensor = " + sofsensor.stName +
                          " ; CTR = " + CTR + " ; OTR = " + OTR + " ; RQ = " + RQ);
				UpdateSoftsensor(ref sofsensor);
            }
            catch (Exception e)
            {
                // The exception is logged and then rethrown with its original stack, so the host
                // still sees the failure.
                Log.Warning("Unexpected Exception", e);
                throw;
            }
        }

        System.Windows.Forms.Form IPlugin.ShowConfigWindow
        {
            get { return (myMainInterface); }
        }

        bool IPlugin.gbInit
        {
            get { return (gbInitIntern); }
            set { }
        }
        
        private void CalculateTimeDifference()
        {
			// On a sensor's first call the interval runs from its registration in
			// CheckISensorDependentProperties; UtcNow is read twice, so the stored timestamp can
			// be marginally later than the end of the measured interval.
			TimeDifference[iSensor] = DateTime.UtcNow.Subtract(LastTimeCall[iSensor]);
			LastTimeCall[iSensor] = DateTime.UtcNow;
		}

        private void ClearBuffer()
        {
            // The buffers are replaced rather than emptied, so the next mean covers only readings
            // taken after the reset.
            CO2ValueBuffer[iSensor] = new NumericCircularBuffer<double>(bufferSize);
            O2ValueBuffer[iSensor] = new NumericCircularBuffer<double>(bufferSize);
        }

        /// <summary>
        /// Only missing entries are added, so repeated calls keep existing buffers and timestamps;
        /// NCO2Last and NO2Last are not seeded here.
        /// </summary>
        private void CheckISensorDependentProperties(int iSensorValue)
        {
            if (!CO2ValueBuffer.ContainsKey(iSensorValue))
            {
                CO2ValueBuffer.Add(iSensorValue, new NumericCircularBuffer<double>(bufferSize));
            }

            if (!O2ValueBuffer.ContainsKey(iSensorValue))
            {
                O2ValueBuffer.Add(iSensorValue, new NumericCircularBuffer<double>(bufferSize));
            }

            if (!LastTimeCall.ContainsKey(iSensorValue))
            {
                LastTimeCall.Add(iSensorValue, DateTime.UtcNow);
            }

            if (!TimeDifference.ContainsKey(iSensorValue))
            {
                TimeDifference.Add(iSensorValue, TimeSpan.FromTicks(0));
            }

            // for the moment we only need 30 values for calculating the mean value for CO2 and O2. This might change and be config'able in the future.
        }

        private void CalculateRQ()
        {
            // If OTR is 0, double division yields infinity or NaN instead of throwing, and that
            // value goes on to the output.
            RQ = CTR / OTR;
        }

        private void CalculateCTR()
        {
            // Moles above ambient are the excess in Vol.% times the headspace litres, divided by
            // 100 times the molar volume. Example: a mean of 1.04, ambient 0.04, flask 1 l, sample
            // 0.5 l and 22.4 l/mol give 1.0·0.5/2240 ≈ 0.000223 mol.
            NCO2 = (CO2ValueBuffer[iSensor].GetMeanValue() - CO2ambient) * VolumeHead / (100 * VolumeMolar);
            NCO2Last[iSensor] = NCO2;
            // The previous amount is first reduced by diffusion over the interval. With NCO2Old
            // 0.0002, a coefficient of 1.1328 1/h and 0.1 h, 0.0002·(1−0.11328) ≈ 0.000177, so
            // DNCO2 ≈ 0.0000459 mol; intervals longer than 1/coefficient hours make the factor
            // negative.
            DNCO2 = NCO2 - NCO2Old * (1 - CO2diffusionCoefficient * TimeDifference[iSensor].TotalHours);
            // The change is converted to mmol and divided by sample litres and hours:
            // 0.0000459·1000/(0.5·0.1) ≈ 0.92 mmol/(l·h); a zero interval or zero sample volume
            // gives infinity or NaN.
            CTR = DNCO2 * 1000 / (VolumeSample * TimeDifference[iSensor].TotalHours);
        }

        private void CalculateOTR()
        {
            // The sign is reversed from CalculateCTR, ambient minus mean, so the O2 deficit in the
            // headspace counts as positive; the diffusion correction and scaling are otherwise the
            // same.
            NO2 = (O2ambient - O2ValueBuffer[iSensor].GetMeanValue()) * VolumeHead / (100 * VolumeMolar);
            NO2Last[iSensor] = NO2;
            DNO2 = NO2 - NO2Old * (1 - O2diffusionCoefficient * TimeDifference[iSensor].TotalHours);
            OTR = DNO2 * 1000 / (VolumeSample * TimeDifference[iSensor].TotalHours);
        }

        private void UpdateSoftsensor(ref Softsensor softsensor)
        {
            // Rates are narrowed to float because that is the type the host's output values hold.
            softsensor.Values[(int) OutNames.CTR].dfValue = (float) CTR;
            softsensor.Values[(int) OutNames.OTR].dfValue = (float) OTR;
            softsensor.Values[(int) OutNames.RQ].dfValue = (float) RQ;
        }

        private void UpdateInputValues()
        {
            // Every input is read fresh from the static v for the current iSensor, so settings
            // saved through ConfigWindow take effect on the next calculation.
            VolumeFlask = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.VolumeFlask].dfParameter;
            VolumeSample = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.VolumeSample].dfParameter;
            VolumeHead = VolumeFlask - VolumeSample;
            VolumeMolar = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.VolMol].dfParameter;

            // This load must come before CalculateCTR replaces NCO2Last, or the old amount would
            // equal the new one.
            NCO2Old = NCO2Last.ContainsKey(iSensor) ? NCO2Last[iSensor] : 0;
            CO2measured = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.CO2measured].dfParameter;
            // Each call appends one reading, so the mean covers at most the last bufferSize calls
            // for this sensor.
            CO2ValueBuffer[iSensor].Add(CO2measured);
            CO2ambient = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.CO2ambient].dfParameter;
            CO2diffusionCoefficient = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.CO2diffusionCoefficient].dfParameter;

            NO2Old = NO2Last.ContainsKey(iSensor) ? NO2Last[iSensor] : 0;
            O2measured = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.O2measured].dfParameter;
            O2ValueBuffer[iSensor].Add(O2measured);
            O2ambient = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.O2ambient].dfParameter;
            O2diffusionCoefficient = v.gSoftsensor[iSensor].Parameter[(int) ParameterNames.O2diffusionCoefficient].dfParameter;
        }
    }
}
