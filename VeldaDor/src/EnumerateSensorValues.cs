namespace VeldaDor
{
    /// <summary>
    /// Write registers are config and sit below 0x1000, read registers start at 0x1000, and system
    /// information starts at 0x11A0.
    /// </summary>
    public enum IO_BoxCommands
    {
        //Write access (config)

        /// <summary>
        /// Write the analog out value from channel 1
        /// </summary>
        AnalogOut1 = 0x0002,
        /// <summary>
        /// Write the analog out value from channel 2
        /// </summary>
        AnalogOut2 = 0x0012,
        /// <summary>
        /// Write the analog out value from channel 3
        /// </summary>
        AnalogOut3 = 0x0022,
        /// <summary>
        /// Set the external pressure 
        /// </summary>
        ExteralPressure = 0x0030,
        /// <summary>
        /// Set the pressure offset
        /// </summary>
        PressureOffset = 0x0032,
        /// <summary>
        /// Set the RS232 baudrate
        /// </summary>
        Baudrate232 = 0x0072,
        /// <summary>
        /// Set te RS485 baudrate
        /// </summary>
        Baudrate485 = 0x0073,
        /// <summary>
        /// Set the RS485 parity
        /// </summary>
        Parity485 = 0x0074,
        /// <summary>
        /// Set the buffer size
        /// </summary>
        BufferSize = 0x0075,
        /// <summary>
        /// Set the Modbus address
        /// </summary>
        ModbusAddress = 0x0076,
        /// <summary>
        /// Set the reset flag
        /// </summary>
        DoReset = 0x0077,
        /// <summary>
        /// Set the Box password
        /// </summary>
        Password = 0x0078,
        /// <summary>
        /// Set the valve settings
        /// </summary>
        Valve = 0x0081,

        //Read access (data)

        /// <summary>
        /// Main value from sensor channel 1
        /// </summary>
        Result1 = 0x1000,
        /// <summary>
        /// Low limit for analog output channel 1
        /// </summary>
        AnalogLowLimit1 = 0x1002,
        /// <summary>
        /// Up limit for analog output channel 1
        /// </summary>
        AnalogUpLimit1 = 0x1004,
        /// <summary>
        /// Slope fr channel 1
        /// </summary>
        AnalogSlope1 = 0x1006,
        /// <summary>
        /// Offset for channel 1
        /// </summary>
        AnalogOffset1 = 0x1008,
        /// <summary>
        /// Main value from sensor channel 2
        /// </summary>
        Result2 = 0x1020,
        /// <summary>
        /// Low limit for analog output channel 2
        /// </summary>
        AnalogLowLimit2 = 0x1022,
        /// <summary>
        /// Up limit for analog output channel 2
        /// </summary>
        AnalogUpLimit2 = 0x1024,
        /// <summary>
        /// Slope fr channel 2
        /// </summary>
        AnalogSlope2 = 0x1026,
        /// <summary>
        /// Offset for channel 2
        /// </summary>
        AnalogOffset2 = 0x1028,
        /// <summary>
        /// Main value from sensor channel 3
        /// </summary>
        Result3 = 0x1040,
        /// <summary>
        /// Low limit for analog output channel 3
        /// </summary>
        AnalogLowLimit3 = 0x1042,
        /// <summary>
        /// Up limit for analog output channel 3
        /// </summary>
        AnalogUpLimit3 = 0x1044,
        /// <summary>
        /// Slope fr channel 3
        /// </summary>
        AnalogSlope3 = 0x1046,
        /// <summary>
        /// Offset for channel 3
        /// </summary>
        AnalogOffset3 = 0x1048,

        /// <summary>
        /// Environment values follow the third channel block and also step by 2, from 0x1060 to
        /// 0x1066.
        /// </summary>
        Pressure = 0x1060,
        HumRel = 0x1062,
        HumAbs = 0x1064,
        Temperature = 0x1066,

        //Systeminformation

        /// <summary>
        /// Sensor Id
        /// </summary>
        SensorID = 0x11A0,
        /// <summary>
        /// Serialnumber
        /// </summary>
        SerialNumber = 0x11A1,
        /// <summary>
        /// State word (depend on Sensortype)
        /// </summary>
        State = 0x11A9,
        /// <summary>
        /// Operating hours (read only)
        /// </summary>
        OperationHours = 0x11AA,
        /// <summary>
        /// LastFactory visit date (read only)
        /// </summary>
        LastFactoryVisit = 0x11AB,
        /// <summary>
        /// Sensor name
        /// </summary>
        SensorName = 0x11B0,
        /// <summary>
        /// Expute C version (read only)
        /// </summary>
        ExputecVersion = 0x11C8,
    }

    /// <summary>
    /// Members take implicit values from their position, with undefined as 0, so inserting or
    /// reordering members changes every later value.
    /// </summary>
    public enum Sensortype
    {
        undefined,
        Ingas,
        Outgas,
        pH,
        pO2,
        pCO2,
        Glucose,
        Lactate,
        Stirrer,
        Pump,
        Massflow_in,
        Massflow_out,
        Softsensor,
        Thermostat,
        CH4,
        H2,
        CO,
        Ethanol,
        Additional,
        Pressure,
        Temperature,
        Counter,
        Humidity
    }
    /// <summary>
    /// Values are fixed explicitly and do not follow declaration order.
    /// </summary>
    public enum UndBefehle
    {
        Cal2PtCh1 = 49,
        Cal2PtCh2 = 50,
        Cal2PtCh3 = 51,
        Analog1Normal = 52,
        Analog2Normal = 53,
        Analog3Normal = 54,
        SetAnalog1 = 55,
        SetAnalog2 = 56,
        SetAnalog3 = 57,
        Baudrate232 = 97,
        SetDruck = 98,
        DruckInt = 99,
        Set2PtFaktor = 100,
        GetErg = 101,
        GetRel = 102,
        Get1PtFakt = 103,
        Schnellheiz = 104,
        GetSensorID = 105,
        SetIntervall = 106,
        Do1Pt = 107,
        /// <summary>
        /// Do2Pt shares the value 50 with Cal2PtCh2, so converting 50 back to a name or comparing
        /// the two cannot tell them apart.
        /// </summary>
        Do2Pt = 50,
        SetFilter = 108,
        SetMenu = 109,
        GetKorr = 110,
        SetPOffset = 111,
        GetPressure = 112,
        SetQuer = 113,
        Reset = 114,
        GetSysinfo = 115,
        GetRaw = 116,
        SetIntQuer = 117,
        GetHum = 118,
        SetErrormode = 119,
        SetModbusBaudrate = 120,
        SetModbusAddress = 121,
        SetModbusParity = 64,
        SetRelais = 33,
        SetModbusExtended = 36,
        SetAnalog1BeforePoly = 47,
        SetAnalog2BeforePoly = 40,
        SetAnalog3BeforePoly = 41,
        /// <summary>
        /// None is 0, so a default UndBefehle value is None.
        /// </summary>
        None = 0
    }    
}
