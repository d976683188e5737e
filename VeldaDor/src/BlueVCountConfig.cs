/*
 * Serializable snapshot of a BlueVCount's settings: the constructor taking a BlueVCount copies its
 * name, line, address, range, unit, fermenter, colors and sensor type, and BlueVCount's config
 * constructor reads them back. Readings, retry state and pending address changes are not stored.
 */
namespace VeldaDor
{
    public class BlueVCountConfig : SerializedConfig
    {
        public int ComLineNumber { get; set; }
        public string ComPort { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public uint ModbusAddress { get; set; }
        public string Fermenter { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public string ColorPressure { get; set; } = string.Empty;
        public string ColorTemperature { get; set; } = string.Empty;
        public string ColorVolume { get; set; } = string.Empty;
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public Sensortype Sensortype { get; set; }

        /// <summary>
        /// Leaves every property at its initializer: empty strings, zero numbers and the default
        /// Sensortype value.
        /// </summary>
        public BlueVCountConfig() {}

        public BlueVCountConfig(BlueVCount blueVCount)
        {
            ComPort = blueVCount.stComPort;
            ComLineNumber = blueVCount.ComLineNumber;
            Name = blueVCount.stName;
            Fermenter = blueVCount.stFermenter;
            Unit= blueVCount.stUnit;
            ColorPressure = blueVCount.stColPressure;
            ColorTemperature = blueVCount.stColTemperature;
            ColorVolume = blueVCount.stColVolume;
            // Only the current address is kept; BlueVCount(BlueVCountConfig) assigns it to all
            // three of its address fields.
            ModbusAddress = blueVCount.iModbusAddress;
            MaxValue = blueVCount.dfmax;
            MinValue = blueVCount.dfmin;
            Sensortype = blueVCount.Sensortype;
        }
    }
}
