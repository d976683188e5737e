using System;

namespace VeldaDor.Enumerations
{
	/// <summary>
	/// Sensor states
	/// </summary>
	[Flags]//for easier parsing in EXPUTEC
	public enum BlueVarySensorStates
	{
		/// <summary>
		/// Each state is its own bit, so states combine. For example, Working | HeatingUp = 1 | 32
		/// = 33.
		/// </summary>
		Working = 1,
		CartridgeOneMonthLifetime = 2,
		OnePointCalibrationInProcess = 4,
		OnePointCalibrationRequested = 8,
		OnePointCalibrationError = 16,
		HeatingUp = 32,
		SystemError = 64,
		OneIncompatibleCartrideInUse = 128
	}
}
