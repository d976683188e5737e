/*
 * Serializable snapshot of a Softsensor's settings, built from a live sensor by the copying
 * constructor and read back by Softsensor's config constructor. Only the first NumberOfParameter
 * parameters and the first NumberOfValues colours are captured, so unused slots are not saved.
 * Runtime data such as calculated values, timestamps and state flags are not part of it.
 */
using System.CodeDom;
using System.Collections.Generic;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Windows.Documents;

namespace VeldaDor
{
    public class SoftsensorConfig : SerializedConfig
    {
        public string Name { get; set; } = string.Empty;
        public string Fermenter { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public string Formula { get; set; } = string.Empty;
        public string Plugin { get; set; } = string.Empty;
        /// <summary>
        /// Elements are the SoftsensorParameterConfig objects made by
        /// SoftsensorParameter.GetConfig. Softsensor's config constructor casts them back and fails
        /// on any other type.
        /// </summary>
        public List<SerializedConfig> SoftsensorParameter { get; set; } = new List<SerializedConfig>();
        public List<string> ColorValues { get; set; } = new List<string>();
        public int NumberOfValues { get; set; }
        public int NumberOfParameter { get; set; }
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public Sensortype Sensortype { get; set; }

        /// <summary>
        /// Leaves every property at its default: empty strings and lists, zero counts and limits.
        /// </summary>
        public SoftsensorConfig()
        {

        }

        public SoftsensorConfig(Softsensor softsensor)
        {
            Name = softsensor.stName;
            Fermenter = softsensor.stFermenter;
            Unit = softsensor.stUnit;
            Formula = softsensor.stFormula;
            Plugin = softsensor.stPlugin;
            Sensortype = softsensor.Sensortype;
            NumberOfValues = softsensor.iValues;
            NumberOfParameter = softsensor.iParameter;
            MaxValue = softsensor.flMaximum;
            MinValue = softsensor.flMinimum;
            // The counts bound both loops; iParameter 3 and iValues 2 give three parameter entries
            // and two colours. A count above 64 runs past the sensor's arrays and throws here.
            for(int i = 0; i < NumberOfParameter; i++)
            {
                SoftsensorParameter.Add(softsensor.Parameter[i].GetConfig());
            }
            for (int i = 0; i < NumberOfValues; i++)
            {
                ColorValues.Add(softsensor.Values[i].stColValue);
            }
        }
    }
}
