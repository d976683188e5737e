using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VeldaDor
{
	/// <summary>
	/// defines SingleSensor Class
	/// </summary>
	public class SingleSensor : IDisposable, ISerializableConfig, IComLine
	{
		[DllImport("Kernel32")]
		private static extern bool CloseHandle(IntPtr handle);
		// Flag: Has Dispose already been called?
		private bool disposed ;
		private System.ComponentModel.Component component = new System.ComponentModel.Component();
		// Pointer to an external unmanaged resource.
		private IntPtr handle;

		public string stPort;
		public string stName;
		public int iRetrycounter;
		public DateTime StartTime;
		public int iDo1Point;
		public int iPressureSource;
		public int iBaudrate232;
		public int iBaudrate485;
		public int iBaudrate485new;
		public int iBaudrate485old;
		public int iParity485;
		public int iParity485new;
		public int iParity485old;
		public int iBufferSize;
		public int iBufferSize_new;
		public int iModbusAddres;
		public bool bReset;
		public int iFastHeatup;
		public int iRelay;
		public int iModbusExtended;
		public int iModbusExtendednew;
		public int iSensorID;
		public int iPrefSensorID;
		public string stSerialNumber;
		public Blue232State State;
		public int iOperationHours;
		public int iLastFactoryVisit;
		public string stSensorName;
		public float flHumidityAbs;
		public float flHumidityRel;
		public float flPressure;
		public float flPressureOffset;
		public float flTemperature;
		public bool bNewData;
		public bool bRefreshAll;
		public bool bDo1Pt;
		public bool bEnableRelative;
		public bool bRelativeEnabled;
		public float fl2PointCalibValue, fl2PointCalibValue_new;
		public float flAnalogOut;
		public bool bDo2Point;
		public float flSignalResult;
		public float flAnalogLowerLimit;
		public float flAnalogUpperLimit;
		public float flAnalogSlope;
		public float flAnalogOffset;
		public float flValueFirstCalib;
		public float flSignalRealative;
		public int iLast1PtCalib;
		public int i1PtCalibCounter;
		public int iLast2PtCalib;
		public int i2PtCalibCounter;
		public string stGas;
		public string stWorker;
		public float fl1PtKorr;
		public float fl2PtKorr;
		public string stProductionDate;
		public float flKKorr;
		public string stCalibDate;
		public string stSWVersion;
		public string stFermenter;
		public Sensortype Sensortype;
		public float flMinimum;
		public float flMaximum;
		public string stUnit;
		public string stColValue;
		public string stColPressure;

		public string ComPort { get => this.stPort; set => stPort = value; }
		public int ComLineNumber { get; set; }

		/// <summary>
		/// creates an empty, uninitilized Simple Sensor
		/// </summary>
		public SingleSensor()
		{
			this.Initialize();
		}

		/// <summary>
		/// Only the port, line, identity, range and colours come from the config. Everything else
		/// keeps the Initialize defaults.
		/// </summary>
		public SingleSensor(SingleSensorConfig singleSensorConfig)
		{
			Initialize();
			this.stPort = singleSensorConfig.ComPort;
			this.ComLineNumber = singleSensorConfig.ComLineNumber;
			this.stName = singleSensorConfig.Name;
			this.stFermenter = singleSensorConfig.Fermenter;
			// The config Id becomes the preferred sensor ID. iSensorID stays 0.
			this.iPrefSensorID = singleSensorConfig.Id;
			this.Sensortype = singleSensorConfig.Sensortype;
			this.stUnit = singleSensorConfig.Unit;
			this.flMinimum = (float)(singleSensorConfig.MinValue);
			this.flMaximum = (float)(singleSensorConfig.MaxValue);
			this.stColValue = singleSensorConfig.ColorValue;
			this.stColPressure = singleSensorConfig.ColorPressure;
		}

		private void Initialize()
		{
			this.stPort = string.Empty;
			this.stName = string.Empty;
			this.fl1PtKorr = 0.0f;
			this.fl2PtKorr = 0.0f;
			this.fl2PointCalibValue = 0.0f;
			this.fl2PointCalibValue_new = 0.0f;
			this.flAnalogOut = 0.0f;
			this.bDo2Point = false;
			this.flSignalResult = 0.0f;
			this.flAnalogLowerLimit = 0.0f;
			this.flAnalogUpperLimit = 0.0f;
			this.flAnalogSlope = 0.0f;
			this.flAnalogOffset = 0.0f;
			this.flValueFirstCalib = 0.0f;
			this.flSignalRealative = 0.0f;
			this.iLast1PtCalib = 0;
			this.i1PtCalibCounter = 0;
			this.iLast2PtCalib = 0;
			this.i2PtCalibCounter = 0;
			this.stGas = string.Empty;
			this.stWorker = string.Empty;
			this.bEnableRelative = false;
			this.bRelativeEnabled = false;
			this.iRetrycounter = 0;
			this.iDo1Point = 0;
			// StartTime is taken when the object is created, not when a sensor connects.
			this.StartTime = DateTime.Now;
			this.iPressureSource = 0;
			this.iBaudrate232 = 0;
			this.iBaudrate485 = 0;
			this.iBaudrate485new = 0;
			this.iBaudrate485old = 0;
			this.iParity485 = 0;
			this.iParity485new = 0;
			this.iParity485old = 0;
			this.iBufferSize = 0;
			this.iBufferSize_new = 0;
			this.iModbusAddres = 0;
			this.bReset = false;
			this.iFastHeatup = 0;
			this.iRelay = 0;
			this.iModbusExtended = 0;
			this.iModbusExtendednew = 0;
			this.iSensorID = 0;
			this.iPrefSensorID = 0;
			this.stSerialNumber = "0";
			this.State = Blue232State.Wait;
			this.iOperationHours = 0;
			this.iLastFactoryVisit = 0;
			this.stSensorName = "none";
			this.flHumidityAbs = 0.0f;
			this.flHumidityRel = 0.0f;
			this.flPressure = 0.0f;
			this.flTemperature = 0.0f;
			this.flPressureOffset = 0.0f;
			this.bNewData = false;
			// A new instance starts with bRefreshAll set.
			this.bRefreshAll = true;
			this.bDo1Pt = false;
			this.stProductionDate = string.Empty;
			this.flKKorr = 0.0f;
			this.stCalibDate = string.Empty;
			this.stSWVersion = string.Empty;
			this.stFermenter = string.Empty;
			this.Sensortype = Sensortype.Ingas;
			this.flMaximum = 0.0f;
			this.flMinimum = 0.0f;
			this.stUnit = string.Empty;
			this.stColPressure = "0xffcc00";
			this.stColValue = "0x009900";
		}

		public void Dispose()
		{
			// Call the private Dispose(bool) helper and indicate
			// that we are explicitly disposing
			this.Dispose(true);
			// Tell the garbage collector that the object doesn't require any
			// cleanup when collected since Dispose was called explicitly.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!this.disposed)
			{
				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if (disposing)
				{
					// Dispose managed resources.
					this.component.Dispose();
					// Unlike Scale and Sierra, the strings are nulled only on an explicit Dispose,
					// not on finalization.
					this.stCalibDate = null;
					this.stFermenter = null;
					this.stGas = null;
					this.stName = null;
					this.stPort = null;
					this.stProductionDate = null;
					this.stUnit = null;
					this.stColValue = null;
					this.stColPressure = null;
				}

				// Release unmanaged resources. If disposing is false,
				// only the following code is executed.
				CloseHandle(this.handle);
				this.handle = IntPtr.Zero;

				// Note that this is not thread safe.
				// Another thread could start disposing the object
				// after the managed resources are disposed,
				// but before the disposed flag is set to true.
				// If thread safety is necessary, it must be
				// implemented by the client.
			}
			this.disposed = true;
		}

		// Use C# destructor syntax for finalization code.
		// This destructor will run only if the Dispose method
		// does not get called.
		// It gives your base class the opportunity to finalize.
		// Do not provide destructors in types derived from this class.
		~SingleSensor()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			this.Dispose(false);
		}

		/// <summary>
		/// Clone from one instance to another
		/// </summary>
		/// <param name="Input">Input Data</param>
		/// <param name="Output">Output Data</param>
		public static void Clone(SingleSensor Input, ref SingleSensor Output)
		{
			Output.CopyPropertiesFrom(Input);
			Output.ComLineNumber = Input.ComLineNumber;
			Output.stPort = Input.stPort;
			Output.stName = Input.stName;
			Output.bEnableRelative = Input.bEnableRelative;
			Output.bRelativeEnabled = Input.bRelativeEnabled;
			Output.iRetrycounter = Input.iRetrycounter;
			Output.iDo1Point = Input.iDo1Point;
			Output.StartTime = Input.StartTime;
			Output.iPressureSource = Input.iPressureSource;
			Output.iBaudrate232 = Input.iBaudrate232;
			Output.iBaudrate485 = Input.iBaudrate485;
			Output.iBaudrate485new = Input.iBaudrate485new;
			Output.iBaudrate485old = Input.iBaudrate485old;
			Output.iParity485 = Input.iParity485;
			Output.iParity485new = Input.iParity485new;
			Output.iParity485old = Input.iParity485old;
			Output.iBufferSize = Input.iBufferSize;
			Output.iBufferSize_new = Input.iBufferSize_new;
			Output.iModbusAddres = Input.iModbusAddres;
			Output.bReset = Input.bReset;
			Output.iFastHeatup = Input.iFastHeatup;
			Output.iRelay = Input.iRelay;
			Output.iModbusExtended = Input.iModbusExtended;
			Output.iModbusExtendednew = Input.iModbusExtendednew;
			Output.iSensorID = Input.iSensorID;
			Output.iPrefSensorID = Input.iPrefSensorID;
			Output.stSerialNumber = Input.stSerialNumber;
			Output.State = Input.State;
			Output.iOperationHours = Input.iOperationHours;
			Output.iLastFactoryVisit = Input.iLastFactoryVisit;
			Output.stSensorName = Input.stSensorName;
			Output.flHumidityAbs = Input.flHumidityAbs;
			Output.flHumidityRel = Input.flHumidityRel;
			Output.flPressure = Input.flPressure;
			Output.flTemperature = Input.flTemperature;
			Output.flPressureOffset = Input.flPressureOffset;
			Output.bNewData = Input.bNewData;
			Output.bRefreshAll = Input.bRefreshAll;
			Output.bDo1Pt = Input.bDo1Pt;
			Output.fl1PtKorr = Input.fl1PtKorr;
			Output.fl2PtKorr = Input.fl2PtKorr;
			Output.fl2PointCalibValue = Input.fl2PointCalibValue;
			Output.fl2PointCalibValue_new = Input.fl2PointCalibValue_new;
			Output.flAnalogOut = Input.flAnalogOut;
			Output.bDo2Point = Input.bDo2Point;
			Output.flSignalResult = Input.flSignalResult;
			Output.flAnalogLowerLimit = Input.flAnalogLowerLimit;
			Output.flAnalogUpperLimit = Input.flAnalogUpperLimit;
			Output.flAnalogSlope = Input.flAnalogSlope;
			Output.flAnalogOffset = Input.flAnalogOffset;
			Output.flValueFirstCalib = Input.flValueFirstCalib;
			Output.flSignalRealative = Input.flSignalRealative;
			Output.iLast1PtCalib = Input.iLast1PtCalib;
			Output.i1PtCalibCounter = Input.i1PtCalibCounter;
			Output.iLast2PtCalib = Input.iLast2PtCalib;
			Output.i2PtCalibCounter = Input.i2PtCalibCounter;
			Output.stGas = Input.stGas;
			Output.stWorker = Input.stWorker;
			Output.stProductionDate = Input.stProductionDate;
			Output.flKKorr = Input.flKKorr;
			Output.stCalibDate = Input.stCalibDate;
			Output.stSWVersion = Input.stSWVersion;
			Output.stFermenter = Input.stFermenter;
			Output.Sensortype = Input.Sensortype;
			Output.flMaximum = Input.flMaximum;
			Output.flMinimum = Input.flMinimum;
			Output.stUnit = Input.stUnit;
			Output.stColPressure = Input.stColPressure;
			Output.stColValue = Input.stColValue;
		}

		///<summary>
		/// Searching for a defined Sensor Name
		///</summary>
		///<param name="Sensordata">Sensor array</param>
		///<param name="iNoOfSensors">number of max. possible sensors</param>
		///<param name="stName">Sensor Name</param>
		///<returns>Sensor index, -1 if invalid</returns>
		public static int SearchEinzelSensor(SingleSensor[] Sensordata, int iNoOfSensors, string stName)
		{
			// Every array entry up to iNoOfSensors must be non-null. Duplicate names resolve to
			// the last match.
			int iRet = -1;

			for (int i = 0; i < iNoOfSensors; i++)
			{
				if (Sensordata[i].stName == stName)
				{
					iRet = i;
				}
			}

			return iRet;
		}

		/// <summary>
		/// finds an empty sensor slot
		/// </summary>
		/// <param name="Sensordata">Sensor array</param>
		/// <param name="iNoOfSensors">number of max. possible sensors</param>
		/// <returns>sensor index, -1 if invalid</returns>
		public static int GetFreeEinzelSensor(SingleSensor[] Sensordata, int iNoOfSensors)
		{
			int iRet = -1;

			// The loop runs down to index 0. The result is the lowest
			// empty slot, or -1.
			for (int i = iNoOfSensors - 1; i >= 0; i--)
			{
				if (Sensordata[i].stName == "")
				{
					iRet = i;
				}
			}

			return iRet;
		}

		public SerializedConfig GetConfig()
		{
			return new SingleSensorConfig(this);
		}
	}
}
