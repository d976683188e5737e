/*
 * Holds the saved settings of a SingleSensor. GetConfig builds one from the sensor, and the
 * SingleSensor constructor that takes it restores them, including port and line number, over the
 * defaults from Initialize. Measured values, calibration data and bus settings are not carried.
 */
namespace VeldaDor
{
    public class SingleSensorConfig : SerializedConfig
    {
        public string ComPort { get; set; } = string.Empty;

        public int ComLineNumber { get; set; }

        public string Name { get; set; } = string.Empty;
        public string Fermenter { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        /// <summary>
        /// Comes from iPrefSensorID, not iSensorID, and is restored into iPrefSensorID.
        /// </summary>
        public int Id { get; set; }
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public string ColorValue { get; set; } = string.Empty;
        /// <summary>
        /// Kept apart from ColorValue. A sensor built without a config uses 0xffcc00 for this and
        /// 0x009900 for the value.
        /// </summary>
        public string ColorPressure { get; set; } = string.Empty;
        public Sensortype Sensortype { get; set; }
        
        public SingleSensorConfig()
        {
        }

        public SingleSensorConfig(SingleSensor singleSensor)
        {
            this.ComPort = singleSensor.stPort;
            ComLineNumber = singleSensor.ComLineNumber;
            this.Name = singleSensor.stName;
            this.Fermenter = singleSensor.stFermenter;
            this.Unit = singleSensor.stUnit;
            this.ColorValue = singleSensor.stColValue;
            this.ColorPressure = singleSensor.stColPressure;
            this.Id = singleSensor.iPrefSensorID;
            this.Sensortype = singleSensor.Sensortype;
            this.MaxValue = singleSensor.flMaximum;
            this.MinValue = singleSensor.flMinimum;
        }
    }
}
