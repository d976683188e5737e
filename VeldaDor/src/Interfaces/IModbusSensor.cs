/*
 * Contract for a sensor polled over Modbus: which device address, register and function to use,
 * the data type and byte order, and where the read value, output value and states are kept.
 */
using WSMBS;

namespace VeldaDor.Interfaces
{
    public interface IModbusSensor
    {
        string Name { get; set; }
        Fremdsensor.Datatype DataType { get; set; }
        byte ModbusID { get; set; }
        ushort ModbusRegister { get; set; }
        DataOrder DataOrder { get; set; }
        float ModbusResultValue { get; set; }
        Fremdsensor.Outtype OutputType { get; set; }
        string OutSource { get; set; }
        float OutValue { get; set; }
        ModbusFunction ModbusFunction { get; set; }
        Fremdsensor.State Sensorstate { get; set; }
        Result ModbusRTUState { get; set; }
    }
}
