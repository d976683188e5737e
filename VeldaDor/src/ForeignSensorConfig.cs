using System;
using System.Xml.Serialization;
using WSMBT;

namespace VeldaDor
{
    /// <summary>
    /// Persisted form of a Fremdsensor; runtime readings, states and the connector are not part of
    /// it.
    /// </summary>
    public class ForeignSensorConfig : SerializedConfig
    {
        #region Properties

        public int ComLineNumber { get; set; }

        /// <summary>
        /// com0 Com port
        /// com1 Com port
        /// com2 Com port
        /// com3 Com port
        /// com4 Com port
        /// com5 Com port
        /// com6 Com port
        /// com7 Com port
        /// com8 Com port
        /// com9 Com port
        /// </summary>
        public string ComPort { get; set; } = string.Empty;

        /// <summary>
        /// Sensor name
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Fermenter name
        /// </summary>
        public string Fermenter { get; set; } = string.Empty;

        /// <summary>
        /// Physical unit
        /// </summary>
        public string Unit { get; set; } = string.Empty;

        /// <summary>
        /// 0 - None
        /// 1 - Modbus RTU
        /// 2 - Modbus TCP
        /// 3 - OPC
        /// 4 - MFCS_DA
        /// </summary>
        [XmlElement(
            Namespace = "Fremdsensor"
            )]
        public Fremdsensor.ForeignType ForeignType { get; set; }

        /// <summary>
        /// 0 - None
        /// 1 - Byte
        /// 2 - Short
        /// 3 - Float
        /// 4 - Single
        /// 5 - Hamilton
        /// 6 - Double
        /// 7 - Long
        /// </summary>
        [XmlElement(
            Namespace = "Fremdsensor"
            )]
        public Fremdsensor.Datatype Datatype { get; set; }

        /// <summary>
        /// Data type used for the ID register, kept apart from Datatype.
        /// </summary>
        [XmlElement(
            Namespace = "Fremdsensor"
            )]
        public Fremdsensor.Datatype DatatypeId { get; set; }

        /// <summary>
        /// The enum values 1 to 4 are stored by name in the Fremdsensor namespace; renaming a
        /// member breaks stored files.
        /// </summary>
        [XmlElement(
            Namespace = "Fremdsensor"
            )]
        public Fremdsensor.Dataorder DataOrder { get; set; }

        /// <summary>
        /// Only Fixed, Sensor and SingleWrite are set by name parsing; other values are kept as
        /// read.
        /// </summary>
        [XmlElement(
            Namespace = "Fremdsensor"
            )]
        public Fremdsensor.Outtype OutputType { get; set; }

        public Sensortype Sensortype { get; set; }

        /// <summary>
        /// Sensor ID
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// OPC server name
        /// </summary>
        public string Server { get; set; } = string.Empty;

        /// <summary>
        /// OPC machine name
        /// </summary>
        public string Machine { get; set; } = string.Empty;

        /// <summary>
        /// OPC item tag
        /// </summary>
        public string Tag { get; set; } = string.Empty;

        /// <summary>
        /// OPC item tag of the ID
        /// </summary>
        public string TagId { get; set; } = string.Empty;

        /// <summary>
        /// Modbus sensor address
        /// </summary>
        public byte ModbusAddress { get; set; }

        /// <summary>
        /// Modbus register
        /// </summary>
        public ushort ModbusRegister { get; set; }

        /// <summary>
        /// Modbus register of the ID
        /// </summary>
        public ushort ModbusRegisterId { get; set; }

        /// <summary>
        /// UseInputRegister
        /// </summary>
        public bool UseInputRegister { get; set; }

        /// <summary>
        /// Port for the raw connection, kept separately from ComPort.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Write interval; zero is the unset default in Fremdsensor.
        /// </summary>
        public int Interval { get; set; }

        public string OutSource { get; set; } = string.Empty;

        /// <summary>
        /// Value written when the output type is Fixed or SingleWrite, stored as float.
        /// </summary>
        public float OutValue { get; set; }

        public bool IsWritable { get; set; }

        /// <summary>
        /// Display range for the gas view bar; both default to zero.
        /// </summary>
        public float MaxValue { get; set; }
        public float MinValue { get; set; }

        public string ColorValue { get; set; } = string.Empty;

        #endregion

        #region Ctor

        /// <summary>
        /// Needed by the XML serializer.
        /// </summary>
        public ForeignSensorConfig()
        {

        }

        /// <summary>
        /// Initializes a ForeignSensorConfig
        /// </summary>
        /// <param name="foreignSensor"></param>
        public ForeignSensorConfig(Fremdsensor foreignSensor)
        {
            ComPort = foreignSensor.stPort;
            ComLineNumber = foreignSensor.ComLineNumber;
            Name = foreignSensor.stName;
            Fermenter = foreignSensor.stFermenter;
            Unit = foreignSensor.stUnit;
            Id = foreignSensor.stID;
            Server = foreignSensor.stServer;
            Machine = foreignSensor.stMachine;
            Tag = foreignSensor.stTag;
            TagId = foreignSensor.stTagID;
            OutSource = foreignSensor.stOutSource;
            ColorValue = foreignSensor.stColValue;
            IsWritable = foreignSensor.bWriteable;
            OutValue = foreignSensor.dfOutValue;
            UseInputRegister = foreignSensor.bInputregister;
            ModbusAddress = foreignSensor.iModbusAddress;
            ModbusRegister = foreignSensor.iModbusRegister;
            ModbusRegisterId = foreignSensor.iModbusRegisterID;
            Port = foreignSensor.iPort;
            Interval = foreignSensor.iIntervall;
            MaxValue = foreignSensor.flMaximum;
            MinValue = foreignSensor.flMinimum;
            Sensortype = foreignSensor.Sensortype;
            ForeignType = foreignSensor.Sensortyp;
            Datatype = foreignSensor.Datentyp;
            DatatypeId = foreignSensor.DatentypID;
            DataOrder = foreignSensor.DataOrder;
            OutputType = foreignSensor.OutputType;
            
        }

        #endregion

    }
}
