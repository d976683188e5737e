/*
 * Enforces per-fermenter sensor licensing. CheckSensorLicense first rejects any fermenter whose
 * number, read from its name by Fermenternumber, is above the licensed fermenter count in
 * gv.gKeyState. It then takes a fixed allowance for the requested sensor type and spends one slot
 * for every configured device, feed or channel in the Globalvars collections that is assigned to
 * that fermenter and type. Slots are handed out in scan order, so a named sensor counts as
 * licensed only if it is reached before the allowance runs out. LicenseElements is a separate
 * disposable holder of per-type counts that Clone copies from one instance to another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;

namespace VeldaDor
{
	public static class License
	{
		/// <summary>
		/// Allowed number of sensors of each type per fermenter, chosen in CheckSensorLicense by
		/// the Sensortype switch.
		/// </summary>
		private const int iIngas = 3;
		private const int iOutgas = 3;
		private const int ipH = 1;
		private const int ipO2 = 1;
		private const int ipCO2 = 1;
		private const int iGlucose = 2;
		private const int iLactate = 2;
		private const int iStirrer = 1;
		private const int iPump = 4;
		private const int iMassflow_in = 4;
		private const int iMassflow_out = 4;
		/// <summary>
		/// Also returned by Fermenternumber for names without "Fermenter", so this value doubles as
		/// a fermenter number that fails the licence check.
		/// </summary>
		private const int iSoftsensor = 99;
		private const int iThermostat = 2;
		private const int iCH4 = 1;
		private const int iH2 = 1;
		private const int iCO = 1;
		private const int iEthanol = 2;
		private const int iPressure = 4;
		private const int iAdditional = 500;
		private const int iTemperature = 4;
		private const int iCounter = 1;
		private const int iHumidity = 4;

		/// <summary>
		/// Function to check if sensor is available due to sensor license
		/// </summary>
		/// <param name="stFermenter"></param>
		/// <param name="Type"></param>
		/// <param name="gv"></param>
		/// <param name="stSensor"></param>
		/// <returns></returns>
		public static Tuple<int, bool> CheckSensorLicense(string stFermenter, Sensortype Type, Globalvars gv, string stSensor = "")
		{
			//aktueller Fermenter nicht vorhanden
			if (Fermenternumber(stFermenter) > gv.gKeyState.iFermenter) { return Tuple.Create(0, false); }

			// Starts as the allowance and drops by one per matching device; the returned value is
			// what is left, and it goes negative when more devices are configured than licensed.
			int iNumberOfSensors = 0;
			// Set once the named sensor is met while a slot was still free; it is never reset, so
			// a later match cannot clear it.
			bool bThisSensor = false;

			//licensed sensor per fermenter
			switch (Type)
			{
				case Sensortype.Ingas:
					iNumberOfSensors = iIngas;
					break;
				case Sensortype.Outgas:
					iNumberOfSensors = iOutgas;
					break;
				case Sensortype.pH:
					iNumberOfSensors = ipH;
					break;
				case Sensortype.pO2:
					iNumberOfSensors = ipO2;
					break;
				case Sensortype.pCO2:
					iNumberOfSensors = ipCO2;
					break;
				case Sensortype.Glucose:
					iNumberOfSensors = iGlucose;
					break;
				case Sensortype.Lactate:
					iNumberOfSensors = iLactate;
					break;
				case Sensortype.Stirrer:
					iNumberOfSensors = iStirrer;
					break;
				case Sensortype.Pump:
					iNumberOfSensors = iPump;
					break;
				case Sensortype.Massflow_in:
					iNumberOfSensors = iMassflow_in;
					break;
				case Sensortype.Massflow_out:
					iNumberOfSensors = iMassflow_out;
					break;
				case Sensortype.Softsensor:
					iNumberOfSensors = iSoftsensor;
					break;
				case Sensortype.Thermostat:
					iNumberOfSensors = iThermostat;
					break;
				case Sensortype.CH4:
					iNumberOfSensors = iCH4;
					break;
				case Sensortype.H2:
					iNumberOfSensors = iH2;
					break;
				case Sensortype.CO:
					iNumberOfSensors = iCO;
					break;
				case Sensortype.Ethanol:
					iNumberOfSensors = iEthanol;
					break;
				case Sensortype.Pressure:
					iNumberOfSensors = iPressure;
					break;
				case Sensortype.Additional:
					iNumberOfSensors = iAdditional;
					break;
				case Sensortype.Temperature:
					iNumberOfSensors = iTemperature;
					break;
				case Sensortype.Counter:
					iNumberOfSensors = iCounter;
					break;
				case Sensortype.Humidity:
					iNumberOfSensors = iHumidity;
					break;
				// Types without a case keep an allowance of 0, so the first matching device
				// already takes the count to -1 and no sensor of that type is licensed.
				default:   /* Optional */
					break;
			}

			// The collections are scanned in this fixed order, and that order decides which
			// devices get the limited slots.
			for (int i = 0; i < gv.NO_OF_BLUEINONE; i++)
			{
				if (gv.gBlueInOne[i].Preferences.stFermenter == stFermenter
					&& gv.gBlueInOne[i].Preferences.Sensortype == Type)
				{
					// Worked example: pH allows 1. With two pH devices on "Fermenter1", the first
					// match lowers the count to 0 and is licensed if it is stSensor. The second
					// lowers it to -1, so a name match there does not set the flag, and the result
					// carries -1.
					iNumberOfSensors--;
					if (gv.gBlueInOne[i].Preferences.stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_BLUESINGLE; i++)
			{
				if (gv.gSinglesensor[i].stFermenter == stFermenter
					&& gv.gSinglesensor[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gSinglesensor[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_COUNTERS; i++)
			{
				// Each of the 12 counters assigned to the fermenter takes its own slot, while the
				// type and name compared are those of the whole counter box.
				for (int j = 0; j < 12; j++)
				{
					if (gv.gCounterbox[i].Counters[j].stFermenter == stFermenter
						&& gv.gCounterbox[i].Sensortype == Type)
					{
						iNumberOfSensors--;
						if (gv.gCounterbox[i].stName == stSensor && iNumberOfSensors >= 0)
						{
							bThisSensor = true;
						}
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_FREMDSENSOREN; i++)
			{
				if (gv.gFremdsensor[i].stFermenter == stFermenter && gv.gFremdsensor[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gFremdsensor[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_HAMILTON; i++)
			{
				if (gv.gHamilton[i].stFermenter == stFermenter && gv.gHamilton[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gHamilton[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}	
				}
			}

			for (int i = 0; i < gv.NO_OF_KRYO; i++)
			{
				if (gv.gKryo[i].stFermenter == stFermenter && gv.gKryo[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gKryo[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_SOFTSENSOREN; i++)
			{
				if (gv.gSoftsensor[i].stFermenter == stFermenter && gv.gSoftsensor[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gSoftsensor[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}	
				}
			}

			for (int i = 0; i < gv.NO_OF_STIRRERS; i++)
			{
				if (gv.gStirrer[i].stFermenter == stFermenter && gv.gStirrer[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gStirrer[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}	
				}
			}

			// A trace device can take slots three ways: itself, each of its 4 feeds and each of
			// its 4 multi-sensors, all judged by the device's own type and name.
			for (int i = 0; i < gv.NO_OF_TRACE; i++)
			{
				//Ph-Sensoren Backpressure
				if (gv.gTrace[i].stFermenter == stFermenter && gv.gTrace[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gTrace[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}

				//Feeds 
				for (int j = 0; j < 4; j++)
				{
					if (gv.gTrace[i].MultiFeed[j].stFermenter == stFermenter && gv.gTrace[i].Sensortype == Type)
					{
						iNumberOfSensors--;
						if (gv.gTrace[i].stName == stSensor && iNumberOfSensors >= 0)
						{
							bThisSensor = true;
						}
					}

					//Sensoren
					if (gv.gTrace[i].MultiSensor[j].stFermenter == stFermenter && gv.gTrace[i].Sensortype == Type)
					{
						iNumberOfSensors--;
						if (gv.gTrace[i].stName == stSensor && iNumberOfSensors >= 0)
						{
							bThisSensor = true;
						}
					}
				}
			}

			// Each of the 4 feeds of a Reglo device that is assigned to the fermenter takes a
			// slot; name and type come from the device itself.
			for (int i = 0; i < gv.NO_OF_REGLO; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					if (gv.gReglo[i].MultiFeed[j].stFermenter == stFermenter && gv.gReglo[i].Sensortype == Type)
					{
						iNumberOfSensors--;
						if (gv.gReglo[i].stName == stSensor && iNumberOfSensors >= 0)
						{
							bThisSensor = true;
						}
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_BLUEVARY; i++)
			{
				if (gv.gBlueVary[i].Controller.stFermenter == stFermenter
					&& gv.gBlueVary[i].Controller.Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gBlueVary[i].Controller.stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_VCOUNT; i++)
			{
				if (gv.gVCount[i].stFermenter == stFermenter && gv.gVCount[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gVCount[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_SCALE; i++)
			{
				if (gv.gScale[i].stFermenter == stFermenter && gv.gScale[i].Sensortype == Type)
				{
					iNumberOfSensors--;
					if (gv.gScale[i].stName == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}
			}

			for (int i = 0; i < gv.NO_OF_SIERRA; i++)
			{
				if (gv.gSierra[i].Fermenter == stFermenter && gv.gSierra[i].SensorType == Type)
				{
					iNumberOfSensors--;
					if (gv.gSierra[i].Name == stSensor && iNumberOfSensors >= 0)
					{
						bThisSensor = true;
					}
				}
			}

			// Custom Modbus devices are subtracted as one group before the name test. A named
			// custom device is therefore licensed only if all matching custom devices together
			// still fit in the remaining allowance.
			List<CustomModbus> customs = gv.gCustomModbus.Where(s => s.Fermenter == stFermenter && s.SensorType == Type).ToList();
			iNumberOfSensors -= customs.Count;
			if (customs.FirstOrDefault(s => s.Name == stSensor) != null && iNumberOfSensors >= 0)
			{
				bThisSensor = true;
			}

			// Item1 is the remaining allowance, which is negative when over-subscribed; Item2
			// tells whether stSensor holds a licensed slot.
			return Tuple.Create(iNumberOfSensors, bThisSensor);
		}

		/// <summary>
		/// Number of fermenter out of stFermenter
		/// </summary>
		/// <param name="stFermenter"></param>
		/// <returns></returns>
		public static int Fermenternumber(string stFermenter)
		{
			// Names without "Fermenter" get 99, which the first check in CheckSensorLicense
			// rejects unless gKeyState.iFermenter is at least 99.
			int iFermenternumber = iSoftsensor;
			if (stFermenter.Contains("Fermenter"))
			{
				// Drops the first 9 characters, the length of "Fermenter", so "Fermenter3" gives
				// 3. The name must start with that word followed by digits, or int.Parse throws a
				// FormatException.
				iFermenternumber = int.Parse(stFermenter.Remove(0, 9));
			}

			return iFermenternumber;
		}
	}

	/// <summary>
	/// Disposable holder of per-type sensor counts, all zeroed on construction and copied between
	/// instances by Clone.
	/// </summary>
	public class LicenseElements : IDisposable
	{
		[System.Runtime.InteropServices.DllImport("Kernel32")]
		private extern static Boolean CloseHandle(IntPtr handle);

		// Flag: Has Dispose already been called?
		bool disposed = false;

		/// <summary>
		/// Native handle passed to CloseHandle on dispose and then set to IntPtr.Zero.
		/// </summary>
		IntPtr handle;

		// Instantiate a System.ComponentModel.Component to use for IComponent.
		System.ComponentModel.Component component = new System.ComponentModel.Component();

		/// <summary>
		/// These assignments target the instance fields declared below, not the constants of the
		/// static License class.
		/// </summary>
		public LicenseElements()
		{
			iIngas = 0;
			iMassflow_in = 0;
			iOutgas = 0;
			iMassflow_out = 0;
			ipH = 0;
			ipO2 = 0;
			ipCO2 = 0;
			iGlucose = 0;
			iLactate = 0;
			iStirrer = 0;
			iPump = 0;
			iCH4 = 0;
			iH2 = 0;
			iCO = 0;
			iEthanol = 0;
		}

		// Public implementation of Dispose pattern callable by consumers.
		public void Dispose()
		{
			// Calling SuppressFinalize after cleanup keeps the finalizer from running Dispose a
			// second time.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// Protected implementation of Dispose pattern.
		private void Dispose(bool disposing)
		{
			// The flag makes repeated Dispose calls do nothing.
			if (disposed)
				return;

			// Managed objects are released only on the explicit Dispose path, because during
			// finalization they may already have been collected.
			if (disposing)
			{
				component.Dispose();
			}

			CloseHandle(handle);
			handle = IntPtr.Zero;

			disposed = true;
		}

		/// <summary>
		/// Passes false, so only the native handle is closed and the managed component is left
		/// alone.
		/// </summary>
		~LicenseElements()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(disposing: false) is optimal in terms of
			// readability and maintainability.
			Dispose(false);
		}

		/// <summary>
		/// Counts for 15 of the sensor types; Pressure, Temperature and several other types known
		/// to License have no field here.
		/// </summary>
		private int iIngas;
		private int iMassflow_in;
		private int iOutgas;
		private int iMassflow_out;
		private int ipH;
		private int ipO2;
		private int ipCO2;
		private int iGlucose;
		private int iLactate;
		private int iStirrer;
		private int iPump;
		private int iCH4;
		private int iH2;
		private int iCO;
		private int iEthanol;

		/// <summary>
		/// Clone Object into other
		/// </summary>
		/// <param name="I">Source Object</param>
		/// <param name="O">Target Object</param>
		public static void Clone(LicenseElements I, ref LicenseElements O)
		{
			// O must already be an instance, because its fields are overwritten in place; every
			// reference to that object then sees the copied counts.
			O.iIngas = I.iIngas;
			O.iMassflow_in = I.iMassflow_in;
			O.iOutgas = I.iOutgas;
			O.iMassflow_out = I.iMassflow_out;
			O.ipH = I.ipH;
			O.ipO2 = I.ipO2;
			O.ipCO2 = I.ipCO2;
			O.iGlucose = I.iGlucose;
			O.iLactate = I.iLactate;
			O.iStirrer = I.iStirrer;
			O.iPump = I.iPump;
			O.iCH4 = I.iCH4;
			O.iH2 = I.iH2;
			O.iCO = I.iCO;
			O.iEthanol = I.iEthanol;
		}
	}
}
