/*
 * Kinds of device interface; lowercase none is zero and the default.
 */
namespace VeldaDor;

public enum InterfaceType
{
	none,
	Modbus,
	EvteRex,
	BACCom,
	Kryo,
	Stirrer,
	HamBluetooth,
	Reglo,
	Scale
}
