/*
 * Standard Modbus function codes for register reads and writes; zero is none.
 */
namespace VeldaDor;

public enum ModbusFunction
{
	undefined = 0,
	ReadHolding = 0x03,
	ReadInput = 0x04,
	WriteSingle = 0x06,
	WriteMultiple = 0x10
}
