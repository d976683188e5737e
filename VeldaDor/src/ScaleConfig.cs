/*
 * Holds the settings of a Scale that are saved and restored. Scale.GetConfig builds one from a
 * live scale, and the Scale constructor that takes a config copies the values back after
 * Initialize sets defaults. Live data such as the weight, error state, serial and tare flag is not
 * carried.
 */
namespace VeldaDor
{
    public class ScaleConfig : SerializedConfig
    {
        public string ComPort { get; set; } = string.Empty;
        public int ComLineNumber { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public string Fermenter { get; set; } = string.Empty;
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public string ColorValue { get; set; } = string.Empty;
        public Sensortype Sensortype { get; set; }
        public string ScaleType { get; set; } = string.Empty;

        /// <summary>
        /// Leaves strings empty and numbers zero so a serializer can create an instance before
        /// filling it.
        /// </summary>
        public ScaleConfig()
        {
        }

        public ScaleConfig(Scale scale)
        {
            this.ComPort = scale.stComport;
            ComLineNumber = scale.ComLineNumber;
            this.Name = scale.stName;
            this.Unit = scale.stUnit;
            this.Fermenter = scale.stFermenter;
            this.ColorValue = scale.stColValue;
            this.MaxValue = scale.flMaximum;
            this.MinValue = scale.flMinimum;
            this.Sensortype = scale.Sensortype;
            this.ScaleType = scale.ScaleType;
        }
    }
}
