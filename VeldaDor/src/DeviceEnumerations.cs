using System;

namespace VeldaDor
{
    public enum ComMode
    {
        None,
        CommandPar,
        CommandNoPar,
        Parameter
    }

    /// <summary>
    /// Modbus register addresses. Each Value register is 10 above its Desc, except the Smc ones,
    /// which are 8 above.
    /// </summary>
    public enum HamRegisters
    {
        PartNumber = 1279,
        SensorName = 1287,
        SerialNumber = 1311,
        AvailableChannels = 2047,
        DescPmc1 = 2079,
        ValuePmc1 = 2089,
        DescPmc2 = 2143,
        ValuePmc2 = 2153,
        DescPmc6 = 2399,
        ValuePmc6 = 2409,
        DescSmc1 = 2463,
        ValueSmc1 = 2471,
        DescSmc2 = 2495,
        ValueSmc2 = 2503,
        DescSmc3 = 2527,
        ValueSmc3 = 2535,
        DescSmc4 = 2559,
        ValueSmc4 = 2567,
        DescSmc5 = 2591,
        ValueSmc5 = 2599,
        DescSmc6 = 2623,
        ValueSmc6 = 2631,
        DescSmc7 = 2655,
        ValueSmc7 = 2663,
        DescSmc8 = 2687,
        ValueSmc8 = 2695,
        DescSmc9 = 2719,
        ValueSmc9 = 2727,
    }

    public enum HamType
    {
        Modbus = 0,
        Bluetooth = 1,
        undefined = 2,
    }

    /// <summary>
    /// Command and register codes. Each channel block is 16 apart for commands and 32 apart for
    /// registers, e.g. Result2 = 4096 + 32 = 4128.
    /// </summary>
    public enum BlueInOneCommands
    {
        Cal2PtValue1 = 0,
        /// <summary>
        /// Set/Get AnalogOut1 expert definieren 4-20mA, default 0-20mA
        /// </summary>
        AnalogOut1 = 2,
        Cal2PtValue2 = 16,
        /// <summary>
        /// FE Set/Get AnalogOut2 expert definieren 4-20mA, default 0-20mA
        /// </summary>
        AnalogOut2 = 18,
        Cal2PtValue3 = 32,
        /// <summary>
        /// FE Set/Get AnalogOut3 expert definieren 4-20mA, default 0-20mA
        /// </summary>
        AnalogOut3 = 34,
        ExteralPressure = 48,
        PressureOffset = 50,
        Do2Point1 = 64,
        Do2Point2 = 80,
        Do2Point3 = 96,
        /// <summary>
        /// Commands 113 to 131 lie between Do1Point and the next block, so new codes must not reuse
        /// them.
        /// </summary>
        Do1Point = 112,

        /// <summary>
        /// FE Set/Get PressureSource: 0=External / 1 = PC Value / 2=Modbus
        /// </summary>
        PressureSource = 113,

        /// <summary>
        /// FE Set/Get Baudrate RS232
        /// </summary>
        Baudrate232 = 114,

        /// <summary>
        /// FE Set/Get Baudrate RS485
        /// </summary>
        Baudrate485 = 115,

        /// <summary>
        /// FE Set/Get Parity RS485
        /// </summary>
        Parity485 = 116,

        /// <summary>
        /// FE Set/Get max. Modbus buffer size
        /// </summary>
        BufferSize = 117,

        /// <summary>
        /// FE Set/Get Modbus address
        /// </summary>
        ModbusAddress = 118,

        DoReset = 119,
        Password = 120,

        /// <summary>
        /// FE Set/Get FastHeatup OFF (Default) or FastHeatup STARTUP
        /// </summary>
        FastHeatup = 128,

        /// <summary>
        /// FE Set/Get ExtendedModbus OFF (Default) or ExtendedModbus STARTUP
        /// </summary>
        ExtendedModbus = 130,

        ChangeModbusID = 131,

        /// <summary>
        /// Read A/D Value*  * = CH1..CH3
        /// </summary>
        Result1 = 4096,
        AnalogLowLimit1 = 4098,
        AnalogUpLimit1 = 4100,
        AnalogSlope1 = 4102,
        AnalogOffset1 = 4104,
        FirstCalVal1 = 4106,
        Cal1Pt1 = 4108,
        Cal2Pt1 = 4110,
        Relativ1 = 4112,

        Result2 = 4128,
        AnalogLowLimit2 = 4130,
        AnalogUpLimit2 = 4132,
        AnalogSlope2 = 4134,
        AnalogOffset2 = 4136,
        FirstCalVal2 = 4138,
        Cal1Pt2 = 4140,
        Cal2Pt2 = 4142,
        Relativ2 = 4144,

        Result3 = 4160,
        AnalogLowLimit3 = 4162,
        AnalogUpLimit3 = 4164,
        AnalogSlope3 = 4166,
        AnalogOffset3 = 4168,
        FirstCalVal3 = 4170,
        Cal1Pt3 = 4172,
        Cal2Pt3 = 4174,
        Relativ3 = 4176,

        /// <summary>
        /// [mbar]
        /// </summary>
        Pressure = 4192,

        /// <summary>
        /// FE Read humidity [rel%]
        /// </summary>
        HumRel = 4194,

        /// <summary>
        /// FE Read humidity [abs %]
        /// </summary>
        HumAbs = 4196,

        /// <summary>
        /// [°C]
        /// </summary>
        Temperature = 4198,

        CountCal1Pt1 = 4225,

        /// <summary>
        /// Wenn die Messung aktiv ist, blinkt die LED rot entsprechend dem Takt.
        /// Normal 200 (x0,1=20 Sekunden??)
        /// Schnell 20
        /// RETEST 5
        /// </summary>
        MeasureCounter = 4228,

        /// <summary>
        /// Ein Wert für den BlueOne, der die Messung zeitlich regelt.
        /// </summary>
        MeasurePointer = 4230,

        /// <summary>
        /// Listed out of numeric order; LastCal1Pt1 = 4224 comes before CountCal1Pt1 = 4225.
        /// </summary>
        LastCal1Pt1 = 4224, //mV
        CountCal2Pt1 = 4227,
        LastCal2Pt1 = 4226, //mV
        Gas1 = 4240,
        Worker1 = 4272,
        LastCal1Pt2 = 4320,
        CountCal1Pt2 = 4321,
        LastCal2Pt2 = 4322,
        CountCal2Pt2 = 4323,
        Gas2 = 4336,
        Worker2 = 4368,
        LastCal1Pt3 = 4416,
        CountCal1Pt3 = 4417,
        LastCal2Pt3 = 4418,
        CountCal2Pt3 = 4419,
        Gas3 = 4432,
        Worker3 = 4464,
        SensorID = 4512, //u16
        SerialNumber = 4513,
        State = 4521, //u8
        OperationHours = 4522,
        LastFactoryVisit = 4523,
        SensorName = 4560,
        RalberioVersion = 4584,
    }

    public enum BlueInOneModbusStates
    {
        Error = 0,
        OK = 1,
        Busy = 2,
        Timeout = 3,
        Wait = 4,
        LicenseError = 5,
    }

    public enum BlueVaryInterface
    {
        ModbusRTU = 0,
        ModbusTCP = 1,
        BlueUart = 2,
        undefined = 3,
    }

    public enum DataOrder
    {
        none = 0,
        ABCD = 1,
        BADC = 2,
        CDAB = 3,
        DCBA = 4,
    }

    /// <summary>
    /// Every fourth address starting at 1, e.g. Temperature = 2*4+1 = 9. ModbusID is 104*64 = 6656.
    /// </summary>
    public enum BVCRegisters
    {
        Volume = (0 * 4) + 1,
        Pressure = (1 * 4) + 1,
        Temperature = (2 * 4) + 1,
        ID = (3 * 4) + 1,
        /// <summary>
        /// Modbus-Adresse
        /// </summary>
        ModbusID = 104 * 64,
    }

    public enum BlueVaryCommands
    {
        Cal2PtValue1 = 0,
        Cal2PtValue2 = 16,
        Cal2PtValue3 = 32,
        Cal2PtValue4 = 48,
        Do2Point1 = 64,
        Do2Point2 = 80,
        Do2Point3 = 96,
        /// <summary>
        /// Do2Point4 = 128 breaks the step of 16 so that it does not clash with Do1Point = 112.
        /// </summary>
        Do2Point4 = 128,
        Do1Point = 112,
        Baudrate232 = 114,
        Baudrate485 = 115,
        Parity485 = 116,
        ModbusAddress = 118,
        DoReset = 119,
        Password = 120,
        User = 121,
        //unique String as Sensorname
        ChangeModbusIDPassword = 131,
        ChangeModbusID = 132,
        
        CycleTimer = 135,
        Baudrate485Master = 144,
        Parity485Master = 145,
        SlaveID485Master = 146,
        //sensorID
        AddressID = 160,
        /// <summary>
        /// ConfigID is 2 above AddressID, like the other Config codes.
        /// </summary>
        ConfigID = AddressID + 2,
        //concentration
        AddressConc = ConfigID + 1,
        ConfigConc = AddressConc + 2,
        //gasname
        AddressName = ConfigConc + 1,
        ConfigName = AddressName + 2,
        //gasunit
        AddressUnit = ConfigName + 1,
        ConfigUnit = AddressUnit + 2,
        //operation hours
        AddressHours = ConfigUnit + 1,
        ConfigHours = AddressHours + 2,
        //status
        AddressStatus = ConfigHours + 2,
        ConfigStatus = AddressStatus + 2,
        //pressure
        AddressPressure = ConfigStatus + 1,
        ConfigPressure = AddressPressure + 2,
        //humidity
        AddressHumidity = ConfigPressure + 1,
        ConfigHumidity = AddressHumidity + 2,


        /// <summary>
        /// FE Read A/D Value*  * = CH1..CH?
        /// </summary>
        Result1 = 4096,

        AnalogLowLimit1 = 4098,
        AnalogUpLimit1 = 4100,
        AnalogSlope1 = 4102,
        AnalogOffset1 = 4104,
        FirstCalVal1 = 4106,
        Cal1Pt1 = 4108,
        Cal2Pt1 = 4110,

        Result2 = 4128,
        AnalogLowLimit2 = 4130,
        AnalogUpLimit2 = 4132,
        AnalogSlope2 = 4134,
        AnalogOffset2 = 4136,
        FirstCalVal2 = 4138,
        Cal1Pt2 = 4140,
        Cal2Pt2 = 4142,

        Result3 = 4160,
        AnalogLowLimit3 = 4162,
        AnalogUpLimit3 = 4164,
        AnalogSlope3 = 4166,
        AnalogOffset3 = 4168,
        FirstCalVal3 = 4170,
        Cal1Pt3 = 4172,
        Cal2Pt3 = 4174,

        /// <summary>
        /// [mbar] rising edge
        /// </summary>
        Pressure = 4192,

        /// <summary>
        /// FE Read humidity [rel%]
        /// </summary>
        HumRel = 4194,

        /// <summary>
        /// FE Read humidity [abs %]
        /// </summary>
        HumAbs = 4196,

        /// <summary>
        /// [°C]
        /// </summary>
        Temperature = 4198,

        Result4 = 4208,

        
        LastCal1Pt1 = 4224,
        CountCal1Pt1 = 4225,
        LastCal2Pt1 = 4226,
        CountCal2Pt1 = 4227,
        /// <summary>
        /// Per-channel blocks are 96 apart, e.g. ID2 = 4228 + 96 = 4324.
        /// </summary>
        ID1 = 4228,
        Status1 = 4233,
        OperatingHours1 = 4234,
        RemainHours1 = 4235,
        Gas1 = 4240,
        Worker1 = 4272,

        LastCal1Pt2 = 4320,
        CountCal1Pt2 = 4321,
        LastCal2Pt2 = 4322,
        CountCal2Pt2 = 4323,
        ID2 = 4324,
        Status2 = 4329,
        OperatingHours2 = 4330,
        RemainHours2 = 4331,
        Gas2 = 4336,
        Worker2 = 4368,

        LastCal1Pt3 = 4416,
        CountCal1Pt3 = 4417,
        LastCal2Pt3 = 4418,
        CountCal2Pt3 = 4419,
        ID3 = 4420,
        Status3 = 4425,
        OperatingHours3 = 4426,
        RemainHours3 = 4427,
        Gas3 = 4432,
        Worker3 = 4464,

        SensorID = 4512,
        SerialNumber = 4513,
        State = 4521,
        OperationHours = 4522,
        LastFactoryVisit = 4523,
        SensorName = 4560,

        /// <summary>
        /// = BVS-Version hinter U5
        /// </summary>
        SWVersion = 4576,

        /// <summary>
        /// = Version hinter AU9F
        /// </summary>
        RalberioVersion = 4584,
    }

    public enum Blue232State
    {
        OK = 0,
        Timeout = 1,
        Heatup = 2,
        Signalerror = 3,
        Wait = 4,
        LicenseError = 5,
        COMError = 6,
    }

    public enum DeviceState
    {
        OK = 0,
        Timeout = 1,
        LicenseError = 2,
        Error = 3,
    }

    public interface IComLine
    {
        int ComLineNumber { get; set; }

        string ComPort { get; }
    }
}
