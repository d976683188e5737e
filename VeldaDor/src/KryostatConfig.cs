/*
 * Holds the persistent settings of one Kryostat as a serializable object. The
 * Kryostat(KryostatConfig) constructor reads them, and GetConfig fills them back through the
 * copying constructor. The enum properties are placed in their own XML namespaces.
 */
using System.Xml.Serialization;

namespace VeldaDor
{
    /// <summary>
    /// Property names differ from Kryostat's field names. The two copy paths map them one to one.
    /// </summary>
    public class KryostatConfig : SerializedConfig
    {
        public string ComPort { get; set; } = string.Empty;
        public int ComLineNumber { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Unit { get; set; } = string.Empty;
        public string Fermenter { get; set; } = string.Empty;
        public string Source { get; set; } = string.Empty;
        public string ColorValue { get; set; } = string.Empty;
        public string ColorSetpoint { get; set; } = string.Empty;
        public bool IsWritable { get; set; }
        public float MaxValue { get; set; }
        public float MinValue { get; set; }
        public float OutValue { get; set; }
        /// <summary>
        /// These namespaces apply to the elements as XmlSerializer reads and writes them, so a
        /// document must use the same namespaces to populate these properties.
        /// </summary>
        [XmlElement(Namespace = "Kryostat")]
        public Kryostat.KryoProtocol Protocol { get; set; }
        [XmlElement(Namespace = "Kryostat")]
        public Kryostat.Porttype_t Porttype { get; set; } = Kryostat.Porttype_t.NONE;
        [XmlElement(Namespace = "Fremdsensor")]
        public Fremdsensor.Outtype Outtype { get; set; } = Fremdsensor.Outtype.Sensor;
        public Sensortype Sensortype { get; set; }

        /// <summary>
        /// XmlSerializer requires a parameterless constructor, and it leaves the property defaults
        /// in place.
        /// </summary>
        public KryostatConfig()
        {
        }
        /// <summary>
        /// Copies every field that Kryostat(KryostatConfig) reads back, so a save and load round
        /// trip keeps the configuration.
        /// </summary>
        public KryostatConfig(Kryostat kryostat)
        {
            this.ComPort = kryostat.stPort;
            this.ComLineNumber = kryostat.ComLineNumber;
            this.Name = kryostat.stName;
            this.Unit = kryostat.stUnit;
            this.Fermenter = kryostat.stFermenter;
            this.Source = kryostat.stSource;
            this.ColorValue = kryostat.stColValue;
            this.ColorSetpoint= kryostat.stColSetpoint;
            this.IsWritable = kryostat.bWriteable;
            this.MaxValue = kryostat.flMaximum;
            this.MinValue = kryostat.flMinimum;
            this.OutValue = kryostat.dfOutValue;
            this.Porttype = kryostat.Porttype;
            this.Protocol = kryostat.Protocol;
            this.Outtype = kryostat.OutputType;
            this.Sensortype = kryostat.Sensortype;
        }

    }
}
