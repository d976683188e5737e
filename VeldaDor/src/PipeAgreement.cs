/*
 * Shared vocabulary for a named-pipe exchange: the command names, the result codes, the separator
 * and line-end characters, and the keys naming parameters of custom Modbus sensors, their
 * channels, and foreign sensors. Every member takes its number from its place in the list, so both
 * ends must be built from the same order.
 */
using System;

namespace VeldaDor;

/// <summary>
/// Definition Pipeagreement between EXPUTEC and EvteRexServer
/// </summary>
public static class PipeAgreement
{
    /// <summary>
    /// Main commands between server and Expute.
    /// New commands have to define byte equivalent
    /// </summary>
	public enum Commands
    {
		/// <summary>
		/// Numbering runs from 0 in listing order, so inserting or moving a member renumbers every
		/// later command; new ones belong at the end.
		/// </summary>
		Undefined,
		ALL_DATA,
		ForeignConfig,
		ALL_DATA_FREMD,
		CustomModbusConfig,
		ALL_DATA_CUSTOMMODBUS,
		SET_COMLINES,
		GET_COMLINES,
		ALL_DATA_BLUEVARY,
		ALL_DATA_BLUEINONE,
		ALL_DATA_SIERRA,
		ALL_DATA_EINZEL,
		ALL_DATA_SCALE,
		ALL_DATA_HAMILTON,
		ALL_DATA_VCOUNT,
		ALL_DATA_REGLO,
		ALL_DATA_KRYO,
		ALL_DATA_SOFT,
		ALL_DATA_BACCOM,
		ALL_DATA_COUNTERBOX,
		ALL_DATA_TRACE,
		ALL_DATA_STIRRER,
		ENABLE_RELATIVE_BIGSECRET,
		RELATIVE,
		INTERFACES,
		INTERFACECONFIG,
		BACCOMCONFIG,
		TRACECONFIG,
		REGLOFEED,
		TRACEFEED,
		TRACESENSOR,
		SOFTSENSORCONFIG,
		STIRRERCONFIG,
		KRYOCONFIG,
		REGLOCONFIG,
		COUNTERCONFIG,
		DELBACCOM,
		DELINTERFACE,
		RESETINTERFACE,
		RESETSENSOR,
		RESETCOUNTER_ALL,
		RESETCOUNTER_SINGLE,
		STOPSOFT,
		ONE,
		NEWID,
		TWO,
		TWOCALIBVALUE,
		SENSORCONFIG,
		BLUEINONECONFIG,
		SINGLECONFIG,
		KEY,
		BLUEVARYCONFIG,
		ERASEALL,
		HAMILTONCONFIG,
		VCOUNTCONFIG,
		SCALECONFIG,
		SIERRACONFIG,
		X86PATH,
		WRITESINGLEVAL,
		WRITESINGLECUSTOM,
		DELSENSOR,
		DELFERMENTER,
		CLOSE,
		VERSION
    }

	/// <summary>
	/// OK is zero, so an unset result reads as OK.
	/// </summary>
	public enum NamedPipeStreamResult
	{
		OK,
		Error,
		InvalidSensorId
	}

	/// <summary>
	/// Both are consts, which are copied into calling code at compile time, so changing one needs
	/// every user rebuilt.
	/// </summary>
	public const char commandSeparator = ' ';
	public const char newLine = '\n';


	public enum CustomModbusParameter
	{
		Undefined,
		ComPort,
		Nmae,
		Fermenter,
		ModbusAddress,
		SensorType,
		ForeignType,
		ChannelCount
	}

	public enum CustomModbusChannelParameter
	{
		Outsource,
		Color,
		Writable,
		IsInputRegister,
		ModbusRegister,
		ModbusRegisterId,
		Max,
		Min,
		Outvalue
	}

	/// <summary>
	/// Undefined is zero, so an unset parameter key reads as Undefined.
	/// </summary>
	public enum ForeignParameter
	{
		Undefined,
		Port,
		Name,
		Fermenter,
		Unit,
		Id,
		Server,
		Machine,
		Tag,
		TagId,
		Outsource,
		Color,
		Writable,
		IsInputRegister,
		ModbusAddress,
		ModbusRegister,
		ModbusRegisterId,
		TcpPort,
		Intervall,
		Max,
		Min,
		Outvalue,
		Sensortype,
		Type,
		Datatype,
		DatatypeId,
		Dataorder,
		Outtype,
		Value,
		State,
		Index,
		ComLine,
		OPCState
	}
}
