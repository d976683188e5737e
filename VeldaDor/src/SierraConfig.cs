/*
 * Holds the saved settings of a Sierra device. Sierra.GetConfig builds one from a live device, and
 * the Sierra constructor that takes a config copies it back through CopyPropertiesFrom. Live
 * values such as flow, setpoint and full scale are left out.
 */
using System.Xml.Serialization;

namespace VeldaDor
{
    public class SierraConfig : SerializedConfig
    {
        public string Name { get; set; } = string.Empty;
        public string ComPort { get; set; } = string.Empty;
        public int ComLineNumber { get; set; }
        public string Fermenter { get; set; } = string.Empty;
        public Sensortype SensorType { get; set; }

        public string Unit { get; set; } = string.Empty;
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public string ColorValue { get; set; } = string.Empty;
        public bool IsWritable { get; set; }
        /// <summary>
        /// XmlSerializer writes this element in the Fremdsensor XML namespace, and it defaults to
        /// undefined.
        /// </summary>
        [XmlElement(Namespace = "Fremdsensor")]
        public Fremdsensor.Outtype Outtype { get; set; } = Fremdsensor.Outtype.undefined;


        public SierraConfig()
        {
        }

        /// <summary>
        /// Outtype is not set here, so a config built from a Sierra keeps undefined.
        /// </summary>
        public SierraConfig(Sierra sierra)
        {
            this.Name = sierra.Name;
            this.ComPort = sierra.ComPort;
            this.ComLineNumber = sierra.ComLineNumber;
            this.Fermenter = sierra.Fermenter;
            this.SensorType = sierra.SensorType;
            this.Unit = sierra.Unit;
            this.MaxValue = sierra.MaxValue;
            this.MinValue = sierra.MinValue;
            this.ColorValue = sierra.ColorValue;
            this.IsWritable = sierra.Writable;
        }
    }
}
