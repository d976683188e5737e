/*
 * Computes CER, OUR and RQ for one soft sensor slot of the host from gas flow, fermenter volume
 * and the inlet and outlet O2 and CO2 readings. The host calls Initialize first, which records the
 * slot index and creates that slot's sample buffers. It then calls CalcFunction repeatedly: each
 * call reads the slot's six parameters from the shared Globalvars, adds the gas fractions to the
 * buffers, derives the results from the buffer means and writes them to the output values.
 * iSensor, v and the init and save flags are static, so every instance and ConfigWindow share
 * them.
 */
using EvteRex.Numeric;
using VeldaDor;
using EvteRexLogger;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace plgCerOurRq
{
    public class Calculations : PluginInterface.IPlugin
    {
        /// <summary>
        /// Capacity passed to every NumericCircularBuffer created in
        /// CheckISensorDependentProperties; the four means used in the formulas are taken over what
        /// these buffers hold.
        /// </summary>
        private const int bufferSize = 30;

        #region Fields and Properties

        #region Parameters

        
        
        /// <summary>
        /// Must equal the six members of ParameterNames, because GetSensorinfo, the host's
        /// parameter count and ConfigWindow's row loops all rely on it.
        /// </summary>
        public const int NO_OF_PARAMS = 6;
        private double Flowrate { get; set; }
        private double VolumeFermenter { get; set; }
        private double InletCO2 { get; set; }
        private double InletO2 { get; set; }
        private double OutletCO2 { get; set; }
        private double OutletO2 { get; set; }
        #endregion

        #region Values to calculate

        /// <summary>
        /// Matches the three OutNames entries filled by GetSensorinfo and UpdateSoftsensor.
        /// </summary>
        public const int NO_OF_VALUES = 3;
        private double ConcentrationFlow { get; set; }
        private double Factor { get; set; }
        private double CER { get; set; }
        private double OUR { get; set; }
        private double RQ { get; set; }
        #endregion

        #region virtual sensor properties

        /// <summary>
        /// Pressure in bar, paired with the gas constant in l*bar/(mol*K), so that l/h divided by l
        /// becomes mol/(l*h) in CalculateConcentrationFlow.
        /// </summary>
        private const double standardPressure = 1.01325;

        private const double standardTemperature = 273.15;

        /// <summary>
        /// 0.08314 * 273.15 gives about 22.71 l/mol, the molar volume that the flow rate is divided
        /// by.
        /// </summary>
        private const double universalGasConstant = 0.08314;
        /// <summary>
        /// Set by Initialize and reported through gbInit; nothing in this class resets it.
        /// </summary>
        public static bool gbInitIntern;
        /// <summary>
        /// Set by ConfigWindow's OK button; the gbSave getter returns it once and clears it.
        /// </summary>
        public static bool gbSaveIntern;
        /// <summary>
        /// Index into v.gSoftsensor and key into the four buffer dictionaries; ConfigWindow reads
        /// and writes the same static value and treats a negative one as no slot assigned.
        /// </summary>
        public static int iSensor;
        private PluginInterface.IPluginHost lHost;
        /// <summary>
        /// Shared host data; Initialize stores the host's object here and the gv setter copies into
        /// it.
        /// </summary>
        public static VeldaDor.Globalvars v;

        #endregion

        #region MovingAverageFields

        #region Dictionary to store the moving averages

        /// <summary>
        /// One buffer per slot index, so each slot keeps its own history; the current iSensor key
        /// must exist before UpdateInputValues or the Calculate methods index it.
        /// </summary>
        private Dictionary<int, NumericCircularBuffer<double>> InletCO2Buffer { get; set; } = new Dictionary<int, NumericCircularBuffer<double>>();
        private Dictionary<int, NumericCircularBuffer<double>> InletO2Buffer { get; set; } = new Dictionary<int, NumericCircularBuffer<double>>();
        private Dictionary<int, NumericCircularBuffer<double>> OutletCO2Buffer { get; set; } = new Dictionary<int, NumericCircularBuffer<double>>();
        private Dictionary<int, NumericCircularBuffer<double>> OutletO2Buffer { get; set; } = new Dictionary<int, NumericCircularBuffer<double>>();

        #endregion

        private System.Windows.Forms.Form myMainInterface;

        private static EvteRexLogger.ILog<Calculations> Log { get; } = LogProvider.GetLogger().GetService<EvteRexLogger.ILog<Calculations>>();
        #endregion

        #endregion

        #region IPlugin members

        /// <summary>
        /// Buffers for the slot are created before anything else, and the config window is built on
        /// the same Globalvars that CalcFunction reads.
        /// </summary>
        void PluginInterface.IPlugin.Initialize(ref VeldaDor.Globalvars v1, int iSens)
        {
            iSensor = iSens;
            CheckISensorDependentProperties(iSensor);
            v = v1;
            myMainInterface = new ConfigWindow(ref v1);
            gbInitIntern = true;
        }

        void PluginInterface.IPlugin.Dispose()
        {
            myMainInterface.Close();
        }

        VeldaDor.Globalvars PluginInterface.IPlugin.gv
        {
            set
            {
                var cloned = value;
                // Both setter and getter go through Globalvars.Clone, so host and plugin exchange
                // data via Clone instead of handing over the variable itself.
                VeldaDor.Globalvars.Clone(cloned, ref v);
            }
            get
            {
                VeldaDor.Globalvars cloned = new VeldaDor.Globalvars();
                VeldaDor.Globalvars.Clone(v, ref cloned);
                return cloned;
            }
        }

        PluginInterface.IPluginHost PluginInterface.IPlugin.Host
        {
            get { return lHost; }
            set { lHost = value; }
        }

        int PluginInterface.IPlugin.giSensor
        {
            get
            {
                return iSensor;
            }
            set
            {
                // Buffers for the new index are created before it becomes current, so the next
                // CalcFunction finds its keys; buffers kept for other indices stay as they are.
                CheckISensorDependentProperties(value);
                iSensor = value;
            }
        }

        bool PluginInterface.IPlugin.gbSave
        {
            get
            {
                // Read-and-clear: after the OK button sets gbSaveIntern, the first read returns
                // true and later reads return false until it is set again.
                bool cache = gbSaveIntern;
                gbSaveIntern = false;
                return cache;
            }
            set
            {
            }
        }

        bool PluginInterface.IPlugin.gbInit
        {
            get { return gbInitIntern; }
            set
            {
            }
        }

        void PluginInterface.IPlugin.GetSensorinfo(ref VeldaDor.Softsensor Sensor)
        {
            // Indices come from ParameterNames, so the order used here, in ConfigWindow's rows and
            // in UpdateInputValues must stay the same.
            Sensor.Parameter[(int)ParameterNames.FlowRate].stName = "Flow Rate [l/h]";
            Sensor.Parameter[(int)ParameterNames.FlowRate].dfDefault = 1;
            Sensor.Parameter[(int)ParameterNames.Volume].stName = "Volume [l]";
            Sensor.Parameter[(int)ParameterNames.Volume].dfDefault = 1;
            Sensor.Parameter[(int)ParameterNames.InletCO2].stName = "CO2 at inlet [Vol.%]";
            Sensor.Parameter[(int)ParameterNames.InletCO2].dfDefault = 1;
            Sensor.Parameter[(int)ParameterNames.InletO2].stName = "O2 at inlet [Vol.%]";
            Sensor.Parameter[(int)ParameterNames.InletO2].dfDefault = 1;
            Sensor.Parameter[(int)ParameterNames.OutletCO2].stName = "CO2 at outlet [Vol.%]";
            Sensor.Parameter[(int)ParameterNames.OutletCO2].dfDefault = 1;
            Sensor.Parameter[(int)ParameterNames.OutletO2].stName = "O2 at outlet [Vol.%]";
            Sensor.Parameter[(int)ParameterNames.OutletO2].dfDefault = 1;

            Sensor.iParameter = NO_OF_PARAMS;
            Sensor.iValues = NO_OF_VALUES;
            Sensor.stType = "CER/OUR/RQ";
            // The unit is mmol/l*h because UpdateSoftsensor multiplies the mol-based CER and OUR
            // by 1000.
            Sensor.Values[(int)OutNames.CER].stName = "CER";
            Sensor.Values[(int)OutNames.CER].stUnit = "mmol/l*h";
            Sensor.Values[(int)OutNames.OUR].stName = "OUR";
            Sensor.Values[(int)OutNames.OUR].stUnit = "mmol/l*h";
            Sensor.Values[(int)OutNames.RQ].stName = "RQ";
            Sensor.Values[(int)OutNames.RQ].stUnit = "";
        }

        void PluginInterface.IPlugin.CalcFunction(ref VeldaDor.Softsensor Outvalues)
        {
            try
            {
                // A reset clears the flag, builds new buffers so older samples no longer count in
                // the means, and zeroes all outputs; the calculation below still runs in the same
                // call.
                if (Outvalues.bReset)
                {
                    Outvalues.bReset = false;
                    ClearBuffer();
                    for (int i = 0; i < Softsensor.NO_OF_VALUES; i++)
                    {
                        Outvalues.Values[i].dfValue = 0;
                        Outvalues.CalcValues[i] = 0;
                    }
                }
                // The order matters: new samples must be in the buffers before their means are
                // used, ConcentrationFlow and Factor feed OUR and CER, and RQ needs both of those.
                UpdateInputValues();
                CalculateConcentrationFlow();
                CalculateFactor();
                CalculateOUR();
                CalculateCER();
                CalculateRQ();
                Log.Debug("ID = " + iSensor + " ; Sensor = " + Outvalues.stName + " ; CER = " + CER + " ; OUR = " + OUR + " ; RQ = " + RQ);
                UpdateSoftsensor(Outvalues);
            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the host still sees the failure, for example a buffer
                // key that is missing.
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        #endregion

        #region Calculation helper

        /// <summary>
        /// Calculates the concentration flow from given formula.
        /// </summary>
        private void CalculateConcentrationFlow()
        {
            // Example: 1 l/h into 1 l gives 1 * 1.01325 / (1 * 0.08314 * 273.15) ≈ 0.04462
            // mol/(l*h); with doubles, a volume of zero yields infinity or NaN instead of an
            // exception.
            ConcentrationFlow = Flowrate * standardPressure / (VolumeFermenter * universalGasConstant * standardTemperature);
        }

        /// <summary>
        /// Calculates the factor from given formula.
        /// </summary>
        private void CalculateFactor()
        {
            // Ratio of the gas fraction that is neither O2 nor CO2 at the inlet to the same
            // fraction at the outlet, using the means of fractions already divided by 100.
            // Example: inlet 0.2097 O2 and 0.0004 CO2, outlet 0.19 and 0.02 give 0.7899 / 0.79 ≈
            // 0.99987.
            Factor = (1 - InletO2Buffer[iSensor].GetMeanValue() - InletCO2Buffer[iSensor].GetMeanValue()) /
                     (1 - OutletO2Buffer[iSensor].GetMeanValue() - OutletCO2Buffer[iSensor].GetMeanValue());
        }

        /// <summary>
        /// Calculates the OUR from given formula.
        /// </summary>
        private void CalculateOUR()
        {
            // Inlet O2 minus outlet O2 scaled by Factor; in the example 0.04462 * (0.2097 -
            // 0.99987 * 0.19) ≈ 0.000880 mol/(l*h), shown as 0.880 after UpdateSoftsensor.
            OUR = ConcentrationFlow * (InletO2Buffer[iSensor].GetMeanValue() - Factor * OutletO2Buffer[iSensor].GetMeanValue());
        }

        /// <summary>
        /// Calculates the CER from given formula.
        /// </summary>
        private void CalculateCER()
        {
            // Outlet CO2 scaled by Factor minus inlet CO2; in the example 0.04462 * (0.99987 *
            // 0.02 - 0.0004) ≈ 0.000874, shown as 0.874.
            CER = ConcentrationFlow * (Factor * OutletCO2Buffer[iSensor].GetMeanValue() - InletCO2Buffer[iSensor].GetMeanValue());
        }

        /// <summary>
        /// Calculates the RQ from given formula.
        /// </summary>
        private void CalculateRQ()
        {
            // In the example 0.000874 / 0.000880 ≈ 0.994; an OUR of zero gives infinity or NaN,
            // not an exception.
            RQ = CER / OUR;
        }

        #endregion

        #region Update methods

        /// <summary>
        /// Writes the calculated values into the BlueVis softsensor arrays.
        /// </summary>
        /// <param name="softsensor">SoftSensor to write the calculated values into.</param>
        private void UpdateSoftsensor(Softsensor softsensor)
        {
            // Times 1000 turns mol into mmol to match the units set in GetSensorinfo; the values
            // are narrowed to float, and RQ, a ratio, is not scaled.
            softsensor.Values[(int)OutNames.CER].dfValue = Convert.ToSingle(CER * 1000);
            softsensor.Values[(int)OutNames.OUR].dfValue = Convert.ToSingle(OUR * 1000);
            softsensor.Values[(int)OutNames.RQ].dfValue = Convert.ToSingle(RQ);
        }

        /// <summary>
        /// Updates the input values for the calculation - converts them to the required unit for the calculation.
        /// </summary>
        private void UpdateInputValues()
        {
            // Volume and flow rate are used as entered; the four gas readings arrive in percent
            // and are divided by 100 into fractions, for example 20.97 becomes 0.2097, before they
            // go into slot iSensor's buffers.
            VolumeFermenter = v.gSoftsensor[iSensor].Parameter[(int)ParameterNames.Volume].dfParameter;
            Flowrate = v.gSoftsensor[iSensor].Parameter[(int)ParameterNames.FlowRate].dfParameter;

            InletCO2 = v.gSoftsensor[iSensor].Parameter[(int)ParameterNames.InletCO2].dfParameter / 100f;
            InletCO2Buffer[iSensor].Add(InletCO2);

            InletO2 = v.gSoftsensor[iSensor].Parameter[(int)ParameterNames.InletO2].dfParameter / 100f;
            InletO2Buffer[iSensor].Add(InletO2);

            OutletCO2 = v.gSoftsensor[iSensor].Parameter[(int)ParameterNames.OutletCO2].dfParameter / 100f;
            OutletCO2Buffer[iSensor].Add(OutletCO2);

            OutletO2 = v.gSoftsensor[iSensor].Parameter[(int)ParameterNames.OutletO2].dfParameter / 100f;
            OutletO2Buffer[iSensor].Add(OutletO2);
        }

        #endregion

        #region Private helper methods

        private void CheckISensorDependentProperties(int iSensorValue)
        {
            // Adds only keys that are missing, so a repeated call for the same index keeps its
            // samples.
            if (!InletCO2Buffer.ContainsKey(iSensorValue))
            {
                InletCO2Buffer.Add(iSensorValue, new NumericCircularBuffer<double>(bufferSize));
            }
            if (!InletO2Buffer.ContainsKey(iSensorValue))
            {
                InletO2Buffer.Add(iSensorValue, new NumericCircularBuffer<double>(bufferSize));
            }
            if (!OutletCO2Buffer.ContainsKey(iSensorValue))
            {
                OutletCO2Buffer.Add(iSensorValue, new NumericCircularBuffer<double>(bufferSize));
            }
            if (!OutletO2Buffer.ContainsKey(iSensorValue))
            {
                OutletO2Buffer.Add(iSensorValue, new NumericCircularBuffer<double>(bufferSize));
            }
        }

        private void ClearBuffer()
        {
            // Replaces all four dictionaries, then creates new buffers for the current iSensor
            // only.
            InletCO2Buffer = new Dictionary<int, NumericCircularBuffer<double>>();
            InletO2Buffer = new Dictionary<int, NumericCircularBuffer<double>>();
            OutletCO2Buffer = new Dictionary<int, NumericCircularBuffer<double>>();
            OutletO2Buffer = new Dictionary<int, NumericCircularBuffer<double>>();
            CheckISensorDependentProperties(iSensor);
        }

        System.Windows.Forms.Form PluginInterface.IPlugin.ShowConfigWindow
        {
            get { return myMainInterface; }
        }

        #endregion
    }

    /// <summary>
    /// Values 0 to 5 index a soft sensor's Parameter array and ConfigWindow's SensorSelector rows.
    /// </summary>
    public enum ParameterNames
    {
        FlowRate,
        Volume,
        InletCO2,
        InletO2,
        OutletCO2,
        OutletO2,
    }

    /// <summary>
    /// Values 0 to 2 index the soft sensor's Values array.
    /// </summary>
    public enum OutNames
    {
        CER,
        OUR,
        RQ
    }
}
