/*
 * Holds the sensor name, fermenter and sensor type parsed from the command line.
 */
namespace OPC_Config
{
    public class OpcConfigParameter
    {
        public string SensorName { get; set; } = string.Empty;
        public Fermenter Fermenter { get; set; }

        public VeldaDor.Sensortype Function { get; set; }
    }
}
