/*
 * Holds one stirrer's settings as plain public properties so that SerializedConfig can write them
 * to XML and read them back. The constructor that takes a Stirrer copies the live object's fields
 * into these properties. The parameterless constructor leaves every property at its default, and
 * XmlSerializer needs such a constructor to create the object before it fills it from a document.
 */
using System.Xml.Serialization;

namespace VeldaDor
{
    public class StirrerConfig : SerializedConfig
    {

		public int ComLineNumber { get; set; }
		public bool Alternating { get; set; } = false;
		public bool IsWritable { get; set; }
		public int Address { get; set; }
		public float MaxValue { get; set; }
		public float MinValue { get; set; } = 0.00f;
		public float Setpoint { get; set; } = 0f;
		public Sensortype Sensortype { get; set; }

		public string ComPort { get; set; } = string.Empty;
		public string Name { get; set; } = string.Empty;
        public string Fermenter { get; set; } = string.Empty;
		public string Unit { get; set; } = string.Empty;
		public string ColorSetpoint { get; set; } = string.Empty;
		public string ColorSetpointReal { get; set; } = string.Empty;
		public string ColorStirrate { get; set; } = string.Empty;
		public string Source { get; set; } = string.Empty;

		/// <summary>
		/// Stays undefined until it is copied from a Stirrer's Product or read from a file.
		/// </summary>
		public Stirrertype Stirrertype { get; set; } = Stirrertype.undefined;

		/// <summary>
		/// The element is written in the "Fremdsensor" XML namespace, so a stored file must use
		/// that namespace for Outtype to load again.
		/// </summary>
		[XmlElement(Namespace = "Fremdsensor")]
		public Fremdsensor.Outtype Outtype { get; set; } = Fremdsensor.Outtype.undefined;




        /// <summary>
        /// Needed by XmlSerializer; properties keep their declared defaults until the document sets
        /// them.
        /// </summary>
        public StirrerConfig() { }

        /// <summary>
        /// Copies field by field from the stirrer, with Product mapped to Stirrertype and
        /// SourceType to Outtype; read-back values such as iActualSpeed are not taken over.
        /// </summary>
        public StirrerConfig(Stirrer stirrer)
        {     
            this.ComPort = stirrer.stComport;
            this.ComLineNumber = stirrer.ComLineNumber;
            this.Name = stirrer.stName;
            this.Fermenter = stirrer.stFermenter;
            this.Unit = stirrer.stUnit;
            this.ColorSetpoint = stirrer.stColSetpoint;
            this.ColorSetpointReal = stirrer.stColSetpointReal;
            this.ColorStirrate = stirrer.stColStirrate;
            this.Source = stirrer.stSource;
            this.Alternating = stirrer.bAlternating;
            this.IsWritable = stirrer.bWriteable;
            this.Address = stirrer.iAddress;
            this.MaxValue = stirrer.flMaximum;
            this.MinValue = stirrer.flMinimum;
            this.Setpoint = stirrer.flSetpoint;
            this.Sensortype = stirrer.Sensortype;
			this.Stirrertype = stirrer.Product;
			this.Outtype = stirrer.SourceType;

		}
    }
}
