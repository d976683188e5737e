using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.InteropServices;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using VeldaDor.Extensions;

namespace VeldaDor
{
	/// <summary>
	/// the Sierra class
	/// </summary>
	public class Sierra : IDisposable, ISerializableConfig, IComLine
	{
		private static ILog<Sierra> Log { get; } = LogProvider.GetLogger().GetService<ILog<Sierra>>();

		[DllImport("Kernel32")]
		private static extern bool CloseHandle(IntPtr handle);
		// Flag: Has Dispose already been called?
		private bool disposed;
		// Other managed resource this class uses.
		private readonly Component component = new Component();
		private readonly NumberFormatInfo info = new NumberFormatInfo();
		/// <summary>
		/// -1 marks "no setpoint pending". WriteSierra sets it back to -1 once the device
		/// acknowledges.
		/// </summary>
		public float Setpoint = -1.0f;
		private const int Timeout = 2000;
		private const int Retries = 5;
		private const string NewLine = "\n";
		private static readonly CultureInfo DecimalComma = CultureInfo.GetCultureInfo("de-DE");
		private IntPtr handle;

		/// <summary>
		/// gets or sets the name of Sierra
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// gets or sets the name of Fermenter
		/// </summary>
		public string Fermenter { get; set; }

		/// <summary>
		/// gets or sets the sensors current state
		/// </summary>
		public DeviceState SensorState { get; set; }

		/// <summary>
		/// gets or sets the Com-Line like COM1 ...
		/// </summary>
		public string ComPort { get; set; }
		public int ComLineNumber { get; set; }

		/// <summary>
		/// gets or sets the current flow value
		/// </summary>
		public float FlowValue { get; set; }

		/// <summary>
		/// gets or sets the new Setpoint value that is to be written
		/// </summary>
		public float SetPointRam { get; set; }

		/// <summary>
		/// gets or sets the Fullscale of the MFC
		/// </summary>
		public float FullScale { get; set; }

		/// <summary>
		/// gets or sets the Name of the Gas
		/// </summary>
		public string GasName { get; set; }

		/// <summary>
		/// gets or sets the Firmwareversion
		/// </summary>
		public string FirmwareVersion { get; set; }

		/// <summary>
		/// gets or sets the serial number
		/// </summary>
		public string SerialNumber { get; set; }

		/// <summary>
		/// gets or sets the Unit
		/// </summary>
		public string Unit { get; set; }

		/// <summary>
		/// gets or sets the maximum scaled value
		/// </summary>
		public float MaxValue { get; set; }

		/// <summary>
		/// gets or sets the minimum scaled value
		/// </summary>
		public float MinValue { get; set; }

		/// <summary>
		/// gets or sets the Type of the Sensor
		/// </summary>
		public Sensortype SensorType { get; set; }

		/// <summary>
		/// gets or sets the Colour of the Sensor
		/// </summary>
		public string ColorValue { get; set; }

		/// <summary>
		/// This value is persisted as SierraConfig.IsWritable.
		/// </summary>
		public bool Writable { get; set; }

		public Fremdsensor.Outtype Outtype { get; set; }

		/// <summary>
		/// Konstruktor: 
		/// </summary>
		public Sierra()
		{
			this.Initialize();
		}

		public Sierra(SierraConfig config)
		{
			this.Initialize();
			// CopyPropertiesFrom runs after Initialize, so values from the config override the
			// defaults.
			this.CopyPropertiesFrom(config);
		}

		private void Initialize()
		{
			this.info.NumberDecimalSeparator = ".";
			this.info.NumberGroupSeparator = ",";
			Name = string.Empty;
			this.SensorType = Sensortype.undefined;
			this.MaxValue = 0.0f;
			this.MinValue = 0.0f;
			this.Unit = string.Empty;
			this.ColorValue = "0xff9900";
			this.Setpoint = -1.0f;
			this.Outtype = Fremdsensor.Outtype.undefined;
		}

		public SerializedConfig GetConfig()
		{
			return new SierraConfig(this);
		}

		/// <summary>
		/// Clones one Sierra to another
		/// </summary>
		/// <param name="Input">Input sierra</param>
		/// <param name="Output">Output sierra</param>
		public static void Clone(Sierra Input, ref Sierra Output)
		{
			Output = Input.CloneViaJson<Sierra>();
		}

		/// <summary>
		/// Write new Setpoint to the Sierra 
		/// </summary>
		/// <param name="gv">globals</param>
		/// <param name="sierra">sierra device pointer</param>
		public static void WriteSierra(ref Globalvars gv, ref Sierra sierra)
		{
			SerialPort serialPort = sierra.GetSerialPort(gv);
			if (serialPort != null)
			{
				try
				{
					serialPort.NewLine = NewLine;
					serialPort.ReadTimeout = Timeout; // timeout configuration
					serialPort.Open();
					// The value is formatted with three decimals and cut to 5 characters. For
					// example, 12.5 becomes "12.50" and 5 becomes "5.000", sent as
					// "!Setr12.50**\r\n".
					string sTxt = "!Setr" + sierra.Setpoint.ToString("0.000", CultureInfo.InvariantCulture).Substring(0, 5) + "**" + "\r\n";
					serialPort.Write(sTxt);
					string response = "";
					int i = 0;

					// Because of the post-increment, this loop makes at most 6 reads. It stops
					// early once 11 characters have gathered.
					do
					{
						response += serialPort.ReadLine();
						if (response.Length >= 11)
						{
							break; // got all bytes
						}
					} while (i++ < Retries);

					// Without a "Setr" echo, the Setpoint stays pending for the next write.
					if (response.StartsWith("Setr"))
					{
						sierra.Setpoint = -1.0f;
					}

					serialPort.Close();
				}
				catch (Exception exception)
				{
					// The port is closed before rethrowing, so the caller receives the exception.
					if (serialPort.IsOpen)
					{
						serialPort.Close();
					}

					Log.Warning("Unexpected Exception", exception);
					throw;
				}
			}
		}

		/// <summary>
		/// Read data from sierra
		/// </summary>
		/// <param name="gv">globals</param>
		/// <param name="sierra">sierra pointer</param>
		public static void ReadSierra(ref Globalvars gv, ref Sierra sierra)
		{
			// An open failure is rethrown to the outer catch, which marks the device Timeout.
			SerialPort serialPort = sierra.GetSerialPort(gv);

			try
			{
				try
				{
					serialPort.NewLine = NewLine;
					serialPort.ReadTimeout = Timeout; // timeout configuration
					serialPort.Open();
				}
				catch (Exception exception)
				{
					Log.Warning("Unexpected Exception", exception);
					throw;
				}

				try
				{
					// The three queries run in this order. The first failure skips the rest and
					// sets Timeout, but values already parsed are kept.
					string response = SendAndRead("Flow", serialPort);
					AnalyzeSierraResponse(ref sierra, response);

					response = SendAndRead("SetpointRam", serialPort);
					AnalyzeSierraResponse(ref sierra, response);

					response = SendAndRead("Fullscale", serialPort);
					AnalyzeSierraResponse(ref sierra, response);
				}
				catch
				{
					sierra.SensorState = DeviceState.Timeout;
				}

				try
				{
					serialPort.Close();
				}
				catch (Exception exception)
				{
					Log.Warning("Unexpected Exception", exception);
					throw;
				}
			}
			catch
			{
				sierra.SensorState = DeviceState.Timeout;
			}
		}

		/// <summary>
		/// Clears leftover input, sends one query and gathers lines the same way WriteSierra does
		/// (up to 6 reads or 11 characters).
		/// </summary>
		private static string SendAndRead(string cmdName, SerialPort serialPort)
		{
			serialPort.ReadWaiting();
			serialPort.DiscardInBuffer();
			string command = GetReadCommand(cmdName);
			serialPort.Write(command);
			string response = "";
			int i = 0;

			do
			{
				response += serialPort.ReadLine();
				if (response.Length >= 11)
				{
					break; // got all bytes
				}
			} while (i++ < Retries);

			return response;
		}

		/// <summary>
		/// Analyze sierra response
		/// </summary>
		/// <param name="sierra">the sierra input</param>
		/// <param name="sierraData">ine line data send from sierra</param>
		/// <returns>empty string (no error)</returns>
		private static string AnalyzeSierraResponse(ref Sierra sierra, string sierraData)
		{
			string result = sierraData.Substring(0, 4);
			string value = sierraData.Substring(4, sierraData.Length - 7);

			switch (result)
			{
				case "Flow":
					// '.' becomes ',' and is read as the decimal comma whatever the machine's culture
					// is. A failed parse leaves the value and state unchanged.
					value = value.Replace('.', ',');
					if (float.TryParse(value, NumberStyles.Float, DecimalComma, out var pfl))
					{
						sierra.FlowValue = pfl;
						sierra.SensorState = DeviceState.OK;
					}

					break;
				// "Setr" answers the SetpointRam query.
				case "Setr":
					value = value.Replace('.', ',');
					if (float.TryParse(value, NumberStyles.Float, DecimalComma, out var pfl2))
					{
						sierra.SetPointRam = pfl2;
						sierra.SensorState = DeviceState.OK;
					}

					break;
				case "Fscl":
					value = value.Replace('.', ',');
					if (float.TryParse(value, NumberStyles.Float, DecimalComma, out var pfl3))
					{
						sierra.FullScale = pfl3;
						sierra.SensorState = DeviceState.OK;
					}

					break;
				default:
					sierra.SensorState = DeviceState.Error;
					break;
			}

			return string.Empty;
		}

		/// <summary>
		/// Read a command from sierra
		/// </summary>
		/// <param name="sierraCommand">the command name</param>
		/// <returns>the </returns>
		private static string GetReadCommand(string sierraCommand)
		{
			string command = string.Empty;
			switch (sierraCommand)
			{
				case "Flow":
					command = "?Flow**";
					break;
				case "SetpointRam":
					command = "?Setr**";
					break;
				case "Fullscale":
					command = "?Fscl**";
					break;
				case "Gasname":
					command = "?Gnam**";
					break;
				case "Unit":
					command = "?Unts**";
					break;
				case "Version":
					command = "?Vern**";
					break;
				case "Serial":
					command = "?Srnm**";
					break;
			}

			return command + "\r\n";
		}


		/// <summary>
		/// Search Sierra Device
		/// </summary>
		/// <param name="gv">globals</param>
		/// <param name="stName">sierra name</param>
		/// <returns>-1 if not found</returns>
		public static int FindSierra(Globalvars gv, string stName)
		{
			int iRet = -1;

			for (int i = 0; i < gv.NO_OF_SIERRA; i++)
			{
				if (gv.gSierra[i] != null && gv.gSierra[i].Name == stName)
				{
					iRet = i;
				}
			}

			return iRet;
		}

		/// <summary>
		/// Free sierra index
		/// </summary>
		/// <param name="gv">globals</param>
		/// <returns>-1 means not found</returns>
		public static int FindFreeSierra(Globalvars gv)
		{
			int iRet = -1;

			for (int i = 0; i < gv.NO_OF_SIERRA; i++)
			{
				if (gv.gSierra[i] == null || gv.gSierra[i].Name == "")
				{
					iRet = i;
					break;
				}
			}

			return iRet;
		}

		public static Sierra DeserializeFromJson(string jsonSource)
		{
			return JsonConvert.DeserializeObject<Sierra>(jsonSource);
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
				this.ComPort = null;
				this.SerialNumber = null;
				this.Fermenter = null;
				Name = null;
				this.Unit = null;
				this.ColorValue = null;
				// If disposing equals true, dispose all managed
				// and unmanaged resources.
				if (disposing)
				{
					// Dispose managed resources.
					this.component.Dispose();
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
		~Sierra()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			this.Dispose(false);
		}
	}
}
