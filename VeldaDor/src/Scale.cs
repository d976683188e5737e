using System;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Runtime.InteropServices;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using VeldaDor.Extensions;

namespace VeldaDor
{
	/// <summary>
	/// Scale
	/// </summary>
	public class Scale : IDisposable, ISerializableConfig, IComLine
	{
		/// <summary>
		/// Logger: 
		/// </summary>
		private static ILog<Scale> Log { get; } = LogProvider.GetLogger().GetService<ILog<Scale>>();

		/// <summary>
		/// Every device class here closes this handle in Dispose; it stays IntPtr.Zero unless
		/// something else assigns it.
		/// </summary>
		[DllImport("Kernel32")]
		private static extern bool CloseHandle(IntPtr handle);
		// Other managed resource this class uses.
		private readonly Component component = new Component();
		/// <summary>
		/// The separators are set in Initialize, so each instance owns its own format settings.
		/// </summary>
		private readonly NumberFormatInfo info = new NumberFormatInfo();
		private const int giTimecout = 2000;
		private const int giRetries = 5;
		// Track whether Dispose has been called.
		private bool disposed;
		// Pointer to an external unmanaged resource.
		private IntPtr handle;
		/// <summary>
		/// Writes add this terminator themselves. ReadLine splits on port.NewLine instead.
		/// </summary>
		private const string byNewLine = "\r\n";

		/// <summary>
		/// Reset to OK on every successful parse. It stays Error or Timeout until the next good
		/// reading.
		/// </summary>
		public Scalestate State;
		public double flActualResult;
		public string stComport;
		public int ComLineNumber { get; set; }
		public string stFermenter;
		public string stSerial;
		public string stName;
		public Sensortype Sensortype;
		public float flMinimum;
		public float flMaximum;
		public string stUnit;
		public string stColValue;
		public bool bTara;
		public string ScaleType;

		/// <summary>
		/// Read-only view for IComLine. Only the constructors, Initialize and Clone assign
		/// stComport.
		/// </summary>
		public string ComPort
		{
			get => this.stComport;
		}

		/// <summary>
		/// Konstruktor for the scale class...
		/// </summary>
		public Scale() { Initialize(); }

		/// <summary>
		/// ComLineNumber and bTara are not taken from the config, so they keep their defaults.
		/// </summary>
		public Scale(ScaleConfig scaleConfig)
		{
			Initialize();
			this.stComport = scaleConfig.ComPort;
			this.stName = scaleConfig.Name;
			this.stFermenter = scaleConfig.Fermenter;
			this.Sensortype = scaleConfig.Sensortype;
			this.stUnit = scaleConfig.Unit;
			this.flMinimum = (float)(scaleConfig.MinValue);
			this.flMaximum = (float)(scaleConfig.MaxValue);
			this.stColValue = scaleConfig.ColorValue;
			this.ScaleType = scaleConfig.ScaleType;
		}

		private void Initialize()
		{
			this.info.NumberDecimalSeparator = ".";
			this.info.NumberGroupSeparator = ",";
			this.State = Scalestate.OK;
			this.stComport = string.Empty;
			this.stSerial = string.Empty;
			this.stFermenter = string.Empty;
			this.stName = string.Empty;
			this.Sensortype = Sensortype.Additional;
			this.flMaximum = 0.0f;
			this.flMinimum = 0.0f;
			this.stUnit = string.Empty;
			// This is the colour used when no config supplies one.
			this.stColValue = "0xff9900";
			this.bTara = false;
			this.ScaleType = string.Empty;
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

		/// <summary>
		/// Reference fields are nulled on both the Dispose and the finalizer path. The disposed
		/// flag makes a second call a no-op.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!this.disposed)
			{
				this.stComport = null;
				this.stSerial = null;
				this.stFermenter = null;
				this.stName = null;
				this.stUnit = null;
				this.stColValue = null;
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
		~Scale()
		{
			// Do not re-create Dispose clean-up code here.
			// Calling Dispose(false) is optimal in terms of
			// readability and maintainability.
			this.Dispose(false);
		}

		/// <summary>
		/// Clone one scale into another
		/// </summary>
		/// <param name="In">Input Scale Data</param>
		/// <param name="Out">Output Scale Data</param>
		public static void Clone(Scale In, ref Scale Out)
		{
			Out.State = In.State;
			Out.stComport = In.stComport;
			Out.ComLineNumber = In.ComLineNumber;
			Out.stSerial = In.stSerial;
			Out.stName = In.stName;
			Out.stFermenter = In.stFermenter;
			Out.Sensortype = In.Sensortype;
			Out.flActualResult = In.flActualResult;
			Out.flMaximum = In.flMaximum;
			Out.flMinimum = In.flMinimum;
			Out.stUnit = In.stUnit;
			Out.stColValue = In.stColValue;
			Out.bTara = In.bTara;
			Out.ScaleType = In.ScaleType;
		}

		/// <summary>
		/// Read data from Scale
		/// </summary>
		/// <param name="gv">pointer ot global variables</param>
		/// <param name="Sensor">Scale data by reference</param>
		public static void ReadScale(ref Globalvars gv, ref Scale Sensor)
		{
			// GetSerialPort supplies the port. It is opened and closed within this single read and
			// disposed on exit.
			using (SerialPort port = Sensor.GetSerialPort(gv))
			{
				try
				{
					port.NewLine = byNewLine;
					// This later assignment is the one in effect, so ReadLine ends a line at "\r".
					port.NewLine = "\r";
					port.ReadTimeout = giTimecout; // timeout configuration
					port.Open();
					// Drops stale bytes so the reply that follows belongs to the command sent
					// below.
					port.ReadWaiting();
					port.DiscardInBuffer();
					// Types other than Scale_Kern_PCD write an empty string. The code then only
					// reads whatever the scale sends unprompted.
					port.Write(GetReadCommand(Sensor.ScaleType));
					string response = "";
					int i = 0;

					// Lines are concatenated until the text reaches 16 characters or 5 reads have
					// been made. A read that waits longer than 2000 ms throws, and the general
					// catch turns that into Timeout.
					do
					{
						response += port.ReadLine();
						i++;
					} while (response.Length < 16 && i < giRetries);

					AnalyzeCommand(ref Sensor, response);

					// The tare command is sent only after a weight has been read in the same
					// session.
					if (Sensor.bTara)
					{
						port.Write("Z" + byNewLine);
						response = "";

						// i is not reset here. If the weight loop used all 5 reads, this do-while
						// still reads once but does not repeat.
						do
						{
							response += port.ReadLine();
							i++;
						} while (response.Length < 1 && i < giRetries);
						// bTara is cleared only when the reply echoes "Z", so a missed reply makes
						// the next ReadScale send the tare again.
						if (response.Contains("Z"))
						{
							Sensor.bTara = false;
						}
					}
				}
				catch (System.IO.IOException e)
				{
					// An I/O error is logged and marks the scale Error, clearing the last reading.
					Log.Warning("Error trying to access serial port " + port.PortName + ": " + e.Message);
					Sensor.State = Scalestate.Error;
					Sensor.flActualResult = 0;
				}
				catch (Exception exception)
				{
					// Any other failure, including a read timeout, marks the scale Timeout.
					Log.Information("Scalestate Timeout", exception);
					Sensor.State = Scalestate.Timeout;
				}
				finally
				{
					if (port.IsOpen)
					{
						port.Close();
					}
				}
			}
		}

		private static string GetReadCommand(string scaleType)
		{
			switch (scaleType)
			{
				case "Scale_Kern_PCD":
					return "w";
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Analyze data send from Scale
		/// </summary>
		/// <param name="sensor"></param>
		/// <param name="scaleData"></param>
		private static void AnalyzeCommand(ref Scale sensor, string scaleData)
		{
			if (sensor == null)
			{
				throw new ArgumentNullException(nameof(sensor));
			}

			if (scaleData?.Length == 16)
			{
				if (scaleData.Contains("Error"))
				{
					sensor.State = Scalestate.Error;
					sensor.flActualResult = 0;
					return;
				}

				// Char 1 is the sign and chars 2–11 are the right-aligned number. Example: " +
				// 12.345 g  " gives "+12.345", which parses to 12.345.
				string gewicht = scaleData.Substring(1, 1) + scaleData.Substring(2, 10).TrimStart(' ');

				// A fixed en-US culture makes '.' the decimal point whatever the machine's locale
				// is.
				if (double.TryParse(gewicht, NumberStyles.Float, new CultureInfo("en-US"), out double result))
				{
					// Chars 13–15 hold the unit, spaces included, for example "g  ". An all-blank
					// field keeps the previous unit.
					gewicht = scaleData.Substring(13, 3);
					if (gewicht != "   ")
					{
						sensor.stUnit = gewicht;
					}

					sensor.flActualResult = result;
					sensor.State = Scalestate.OK;
				}
				else
				{
					sensor.State = Scalestate.Error;
					sensor.flActualResult = 0;
				}
			}
			else
			{
				sensor.State = Scalestate.Error;
				sensor.flActualResult = 0;
			}
		}

		/// <summary>
		/// search a defined scale
		/// </summary>
		/// <param name="gv">globals</param>
		/// <param name="stName">scle name to serach</param>
		/// <returns>index of the scale</returns>
		public static int FindScale(Globalvars gv, string stName)
		{
			int iRet = -1;

			for (int i = 0; i < gv.NO_OF_STIRRERS; i++)
			{
				if (gv.gScale[i]?.stName == stName)
				{
					iRet = i;
				}
			}
			return iRet;
		}

		/// <summary>
		/// returns free scale index
		/// </summary>
		/// <param name="gv">globals</param>
		/// <returns>index of the scale</returns>
		public static int FindFreeScale(Globalvars gv)
		{
			int iRet = -1;

			// The loop runs downward without a break, so the lowest empty or unnamed slot is the
			// one returned.
			for (int i = gv.NO_OF_STIRRERS - 1; i >= 0; i--)
			{
				if (gv.gScale[i] == null || gv.gScale[i].stName == "")
				{
					iRet = i;
				}
			}

			return iRet;
		}


		public SerializedConfig GetConfig()
		{
			return new ScaleConfig(this);
		}
	}
}
