/*
 * Serializable snapshot of a BlueVary's settings, built by the constructor from the BlueVary's
 * Controller and its first four Sensors. The controller supplies the line, Modbus ID and port,
 * name, fermenter, unit, range, sensor type, interface and four colors, and Sensors[0] to
 * Sensors[3] each supply one color value. Readings and device information are not stored.
 */
namespace VeldaDor
{
    public class BlueVaryConfig : SerializedConfig
    {
        public int ComLineNumber { get; set; }
        /// <summary>
        /// Has no initializer and is not set by the BlueVary constructor, so it stays null unless
        /// assigned afterwards.
        /// </summary>
        public string ComLineName { get; set; }
        public ushort ModbusId { get; set; }
        public ushort ModbusPort { get; set; }
        public string ComPort { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public Sensortype Sensortype { get; set; }
        public string Fermenter { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public string ColorPressure { get; set; } = string.Empty;
        public string ColorAbsoluteHumitity { get; set; } = string.Empty;
        public string ColorRelativeHumidity { get; set; } = string.Empty;
        public string ColorTemperature { get; set; } = string.Empty;
        public string ColorValue0 { get; set; } = string.Empty;
        public string ColorValue1 { get; set; } = string.Empty;
        public string ColorValue2 { get; set; } = string.Empty;
        public string ColorValue3 { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to undefined here, while a new BlueVaryController starts with BlueUart.
        /// </summary>
        public BlueVaryInterface Interface { get; set; } = BlueVaryInterface.undefined;

        public BlueVaryConfig() {}

        /// <summary>
        /// Requires a non-null Controller and a Sensors collection with at least four non-null
        /// entries; otherwise the indexing below throws.
        /// </summary>
        public BlueVaryConfig(BlueVary blueVary)
        {
            // Read through the ComPort property, which returns the controller's stPort field.
            ComPort = blueVary.Controller.ComPort;
            ComLineNumber = blueVary.Controller.ComLineNumber;
            Name = blueVary.Controller.stName;
            Fermenter = blueVary.Controller.stFermenter;
            Unit= blueVary.Controller.stUnit;
            ColorPressure = blueVary.Controller.stColorPressure;
            ColorAbsoluteHumitity = blueVary.Controller.stColorAbsHum;
            ColorRelativeHumidity = blueVary.Controller.stColorRelHum;
            ColorTemperature = blueVary.Controller.stColorTemperature;
            // The index decides the mapping: Sensors[0] goes to ColorValue0, and so on up to
            // Sensors[3] and ColorValue3.
            ColorValue0 = blueVary.Sensors[0].stColValue;
            ColorValue1 = blueVary.Sensors[1].stColValue;
            ColorValue2 = blueVary.Sensors[2].stColValue;
            ColorValue3 = blueVary.Sensors[3].stColValue;

            ModbusId = blueVary.Controller.iModbusID;
            ModbusPort = blueVary.Controller.iPort;

            // The float range of the controller is saved as is, without any conversion.
            MaxValue = blueVary.Controller.flMaximum;
            MinValue = blueVary.Controller.flMinimum;
            Sensortype = blueVary.Controller.Sensortype;
            Interface = blueVary.Controller.Interfacetype;
        }
    }
}
