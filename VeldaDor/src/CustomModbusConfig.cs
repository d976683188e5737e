/*
 * Storage forms of a Modbus device and its channels, filled from the runtime objects by a property
 * copy. A device config holds connection settings plus one channel config per runtime channel. The
 * runtime constructors turn these back into live objects. Channel configs declare no ModbusID or
 * DataOrder, since the device config carries them.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VeldaDor
{
    public class CustomModbusChannelConfig : SerializedConfig
    {
        public string Name { get; set; }

        public ushort ModbusRegister { get; set; }

        public ModbusFunction ModbusFunction { get; set; } = ModbusFunction.ReadHolding;

        /// <summary>
        /// Has no initializer, so a config made with the empty constructor carries 0, whereas a new
        /// runtime channel starts at 1.
        /// </summary>
        public double ResultFactor { get; set; }

        public double ResultOffset { get; set; }

        public string Unit { get; set; }

        public float MaxValue { get; set; }

        public float MinValue { get; set; }

        [XmlElement(Namespace= "Fremdsensor")]
        public Fremdsensor.Datatype DataType { get; set; }

        [XmlElement(Namespace = "Fremdsensor")]
        public Fremdsensor.Outtype OutputType { get; set; }

        public float OutValue { get; set; }

        public string OutSource { get; set; }

        public string ColorValue { get; set; }

        public ItemFunction ItemFunction { get; set; } = ItemFunction.Value;

        public CustomModbusChannelConfig()
        {
        }

        public CustomModbusChannelConfig(CustomModbusChannel channel)
        {
            ObjectExtensionMethods.CopyPropertiesFrom(this, channel);
            // Assigned after the bulk copy, so the stored value is always the channel's own.
            this.ModbusFunction = channel.ModbusFunction;
        }
    }

    public class CustomModbusConfig : SerializedConfig,IComLine
    {
        /// <summary>
        /// Private, so XmlSerializer, which writes only public members, leaves it out of the stored
        /// XML.
        /// </summary>
        private System.Guid Guid { get; set; }

        public string Name { get; set; }

        public byte ModbusID { get; set; }

        public ushort ModbusPort { get; set; }

        public string TcpAddress { get; set; }

        public string ComPort { get; set; }

        public int ComLineNumber { get; set; }

        public string Fermenter { get; set; }

        public Sensortype SensorType { get; set; }

        [XmlElement(Namespace = "Fremdsensor")]
        public Fremdsensor.ForeignType InterfaceType { get; set; }

        public DataOrder DataOrder { get; set; }

        public List<CustomModbusChannelConfig> Channel { get; set; }

        public CustomModbusConfig()
        {
        }

        public CustomModbusConfig(CustomModbus customModbus)
        {
            ObjectExtensionMethods.CopyPropertiesFrom(this, customModbus);
            // Rebuilt as one config per runtime channel, so the list holds config objects rather
            // than the runtime channels themselves.
            this.Channel = new List<CustomModbusChannelConfig>();
            foreach (CustomModbusChannel channel in customModbus.Channel)
            {
                this.Channel.Add(new CustomModbusChannelConfig(channel));
            }
        }
    }
}
