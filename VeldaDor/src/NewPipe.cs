/*
 * Client side of a text command protocol over a local named pipe. The constructor reuses a
 * caller's connection or opens a new one to a server that must greet with a fixed banner. The
 * public methods then build space-separated command strings and send them through ComPipe or
 * SendMessage, and either parse the reply into the shared Globalvars device records or compare it
 * with OK. Read methods request an "ALL_DATA_..." block for one device index and pass the reply to
 * a per-device analyzer. Write methods send one key and value per command and stop at the first
 * reply that is not OK. Dispose releases the managed component and the native handle once.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.ComponentModel;
using System.Globalization;
using System.Collections.Generic;

namespace VeldaDor
{
	public partial class NewPipe : IDisposable
	{
		#region Fields
		/// <summary>
		/// Set by Dispose(bool) on its first run, so a second Dispose or the finalizer does nothing
		/// more.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Number of Connect attempts the constructor makes before giving up with a
		/// TimeoutException.
		/// </summary>
		private const int maxCommunicationAttempts = 3;
		/// <summary>
		/// Placed between the command word, the device index and each argument, e.g.
		/// "ALL_DATA_SCALE" + separator + 2 gives "ALL_DATA_SCALE 2".
		/// </summary>
		private const char separator = ' ';

		/// <summary>
		/// Native handle that Dispose(bool) closes with CloseHandle and then zeroes.
		/// </summary>
		private IntPtr handle;
		/// <summary>
		/// Stream the commands go over; the constructor assigns it either the caller's verified
		/// connection or a newly opened one.
		/// </summary>
		private readonly NamedPipeClientStream currentNamedPipeClientStream;
		private readonly Component component = new Component();
		/// <summary>
		/// Number format with '.' as decimal and ',' as group separator; set in the constructor and
		/// dropped on Dispose.
		/// </summary>
		private NumberFormatInfo numberFormatInfo = new NumberFormatInfo();

        /// <summary>
        /// Win32 CloseHandle, called from Dispose(bool) to release handle.
        /// </summary>
        [DllImport("Kernel32")]
        private extern static bool CloseHandle(IntPtr handle);
		#endregion

		/// <summary>
		/// pipeClient is passed by ref so that when the constructor replaces a dead or failed
		/// stream, the caller's variable points to the new connection and can be handed in again
		/// next time. iTimeout is the per-attempt Connect timeout in milliseconds, so an absent
		/// server can hold the constructor for up to about three times iTimeout before the
		/// TimeoutException.
		/// </summary>
		public NewPipe(ref NamedPipeClientStream pipeClient, int iTimeout)
		{
			int iCode = 0;
			string stVersion = "";
			bool bCheckSuccess = false;
			numberFormatInfo.NumberDecimalSeparator = ".";
			numberFormatInfo.NumberGroupSeparator = ",";

			if (pipeClient != null)
			{
				if (pipeClient.IsConnected)
				{
					// Set before ReadVersion because the version query goes out over this stream.
					currentNamedPipeClientStream = pipeClient;

					try
					{
						// Round trip on the existing connection; if the server no longer answers,
						// the call throws and the stream is treated as unusable.
						ReadVersion(ref stVersion);
						bCheckSuccess = true;
					}
					catch (IOException e)
					{
                        Log.Debug("IOException: ", e);
						bCheckSuccess = false;
					}
					catch (Exception e)
					{
                        // This catch also leaves bCheckSuccess at false, so any exception, not
                        // only an IOException, leads to closing the stream below.
                        Log.Debug("Unexpected exception ", e);
					}

					if (!bCheckSuccess)
					{
						// Closing makes IsConnected false, which sends the check below into the
						// reconnect branch.
						pipeClient.Close();
					}
				}
				else
				{
					if (pipeClient != null)
						pipeClient.Close();
				}
			}

			// Reached for a null argument, an unconnected stream, or one closed after a failed
			// version check; a stream that passed the check goes to the else branch instead.
			if (pipeClient == null || pipeClient.IsConnected == false)
			{
				// Neue Verbindung aufbauen

				pipeClient = new NamedPipeClientStream(".", "BlueInOnePipe",
				PipeDirection.InOut, PipeOptions.Asynchronous,
				TokenImpersonationLevel.Impersonation);

				// Retry loop: iCode counts failed attempts and is set to -1 on success to end the
				// loop. With maxCommunicationAttempts at 3, three failures raise iCode to 3 and
				// the loop stops; one failure and then a success go 0, 1, -1 and exit.
				do
				{
					try
					{
						pipeClient.Connect(iTimeout);
						iCode = -1;
					}
					catch
					{
						iCode++;
					}
				} while (iCode > 0 && iCode < maxCommunicationAttempts);

				// Reached with iCode 3 only after every attempt failed; a connection leaves iCode
				// at -1.
				if (iCode >= maxCommunicationAttempts)
				{
					throw new TimeoutException("Error connecting Server");
				}

				// The server speaks first: the first string on a new connection is its greeting,
				// read before any command is sent. Exceptions from this read leave the constructor
				// uncaught.
				StreamStringClient pipeStreamClient = new StreamStringClient(pipeClient);
				string stStreamedString = pipeStreamClient.ReadString();

				// Exact, case-sensitive match; any other greeting makes the constructor throw
				// instead of keeping the stream.
				if (stStreamedString == "EvteRex Modbus Server")
				{
					//EvteRex Server(SHM-Teil) läuft schon (Pipe verbunden)
					currentNamedPipeClientStream = pipeClient;
				}                  
                else
				{
					// Pipe verbunden, aber man wurde nicht erwartet!
					throw new InvalidDataException("Unexpected message from server: " + stStreamedString);
				}

			}
			else
			{
				// Pipe ist verbunden!.
				currentNamedPipeClientStream = pipeClient;
			}
		}

		/// <summary>
		/// Sends the VERSION command and returns the reply through stVersion; the constructor uses
		/// it as a liveness check.
		/// </summary>
		public void ReadVersion(ref string stVersion)
		{
			stVersion = ComPipe("VERSION");
		}

		#region SpeicherManagement
		/// <summary>
		/// Public dispose path: releases managed and native resources, then tells the GC the
		/// finalizer need not run.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		// Dispose-Methode
		// Ressourcen freigeben - der wesentliche Teil der SpeicherManagement für die Klasse
		private void Dispose(Boolean disposing)
		{
			// Guard so the native handle is closed only once, whichever of Dispose or the
			// finalizer runs first.
			if (!this.disposed)
			{
				// Managed objects are touched only on an explicit Dispose; when called from the
				// finalizer they may already have been collected.
				if (disposing)
				{

					// Objekt zum Frei geben des eventuellen Speichers wenn diese Dispose() Methode aufgerufen wurde
					numberFormatInfo = null;
					component.Dispose();
				}

				// Handles auf Speicher in die Sammelbox (unmanaged Code)
				CloseHandle(handle);
				// Zeroed after closing so the field holds no stale handle value.
				handle = IntPtr.Zero;

				this.disposed = true;
			}
		}
				
		/// <summary>
		/// Backstop when Dispose was never called; passes false so only the native handle is
		/// released.
		/// </summary>
		~NewPipe ()
		{
			Dispose(false);
		}
		#endregion
       
		#region Fremdsensor
		/// <summary>
		/// Requests all data for one foreign sensor by index and returns true only if every reply
		/// line parsed; exceptions from ComPipe itself are not caught here.
		/// </summary>
		public bool ReadFremdsensor(int iFremdsensor, ref Globalvars gv)
		{
			bool bSuccess = false;
			string stAnswer = ComPipe("ALL_DATA_FREMD" + separator + iFremdsensor.ToString());

			if (AnalyzeDataFremd(iFremdsensor, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}

		/// <summary>
		/// Parses a reply of newline-separated "Key value" lines into gv.gFremdsensor[i]. Each line
		/// is cut at its first space, so "Name Reactor pump 1" gives the key Name and the value
		/// "Reactor pump 1". Lines without a space are skipped. A key that is no ForeignParameter
		/// name, or a value that fails to parse, throws inside the try. That line is dropped and
		/// parsing goes on with the next one, but the method then returns false. Keys with no case
		/// in the switch are ignored.
		/// </summary>
		private static bool AnalyzeDataFremd(int i, string streamedData, ref Globalvars gv)
		{
			// This flag records a failed line; it starts false and is inverted on return.
			bool bSuccess = false;
			string[] stVar;
			string stSet;
            Fremdsensor fremdsensor = gv.gFremdsensor[i];

			foreach (string stVars in streamedData.Split('\n'))
			{
				stVar = stVars.Split(new char[] { ' ' }, 2);

				if (stVar.Length == 2)
				{
					stSet = stVar[1];
					try
					{
						// Enum.Parse also accepts a numeric string and yields that underlying
						// value even when no member has it; such a value matches no case below and
						// the line is ignored.
						object objVal = Enum.Parse(typeof(PipeAgreement.ForeignParameter), stVar[0]);

						// Always true after a successful Enum.Parse of this type; a failing parse
						// has already thrown.
						if (objVal is PipeAgreement.ForeignParameter)
						{
                            int intResult;

                            switch ((PipeAgreement.ForeignParameter)objVal)
							{
								case PipeAgreement.ForeignParameter.Name:
									fremdsensor.stName = stSet;
									break;
								case PipeAgreement.ForeignParameter.Fermenter:
									fremdsensor.stFermenter = stSet;
									break;
								case PipeAgreement.ForeignParameter.Id:
									fremdsensor.stID = stSet;
									break;
								case PipeAgreement.ForeignParameter.Value:
									// Floating-point values are parsed with the same
									// invariantCulture provider that the write methods use for
									// formatting, so both directions agree on the decimal format.
									fremdsensor.dfErg = double.Parse(stSet, invariantCulture);
									break;
								case PipeAgreement.ForeignParameter.Dataorder:
									fremdsensor.DataOrder = (Fremdsensor.Dataorder)Enum.Parse(typeof(Fremdsensor.Dataorder), stSet);
									break;
								case PipeAgreement.ForeignParameter.Datatype:
									fremdsensor.Datentyp = (Fremdsensor.Datatype)Enum.Parse(typeof(Fremdsensor.Datatype), stSet);
									break;
								case PipeAgreement.ForeignParameter.Server:
									fremdsensor.stServer = stSet;
									break;
								case PipeAgreement.ForeignParameter.Machine:
									fremdsensor.stMachine = stSet;
									break;
								case PipeAgreement.ForeignParameter.Tag:
									fremdsensor.stTag = stSet;
                                    break;
								case PipeAgreement.ForeignParameter.Port:
									fremdsensor.stPort = stSet;
									break;
								case PipeAgreement.ForeignParameter.ComLine:
									// Unlike the other numeric keys, an unparsable ComLine value
									// does not mark the reply as failed; ComLineNumber keeps its
									// previous value.
									if (int.TryParse(stSet, out intResult))
									{
										fremdsensor.ComLineNumber = intResult;
									}
									break;
								case PipeAgreement.ForeignParameter.ModbusAddress:
									// byte.Parse throws for values outside 0 to 255, e.g. "300",
									// so that line counts as failed.
									fremdsensor.iModbusAddress = byte.Parse(stSet);
									break;
								case PipeAgreement.ForeignParameter.ModbusRegister:
									// ushort covers 0 to 65535; a negative register number fails
									// the line.
									fremdsensor.iModbusRegister = ushort.Parse(stSet);
									break;
								case PipeAgreement.ForeignParameter.TcpPort:
									fremdsensor.iPort = int.Parse(stSet);
									break;
								case PipeAgreement.ForeignParameter.Type:
									fremdsensor.Sensortyp = (Fremdsensor.ForeignType)Enum.Parse(typeof(Fremdsensor.ForeignType), stSet);
									break;
								case PipeAgreement.ForeignParameter.Writable:
									// bool.Parse accepts "True" or "False" in any letter case,
									// which matches what bool.ToString writes in WriteForeign.
									fremdsensor.bWriteable = bool.Parse(stSet);
									break;
								case PipeAgreement.ForeignParameter.State:
									fremdsensor.Sensorstate = (Fremdsensor.State)Enum.Parse(typeof(Fremdsensor.State), stSet);
									break;
								case PipeAgreement.ForeignParameter.Intervall:
									fremdsensor.iIntervall = int.Parse(stSet);
									break;
								case PipeAgreement.ForeignParameter.Outtype:
									fremdsensor.OutputType = (Fremdsensor.Outtype)Enum.Parse(typeof(Fremdsensor.Outtype), stSet);
									break;
								case PipeAgreement.ForeignParameter.Outsource:
									fremdsensor.stOutSource = stSet;
									break;
								case PipeAgreement.ForeignParameter.IsInputRegister:
									fremdsensor.bInputregister = bool.Parse(stSet);
									break;
								case PipeAgreement.ForeignParameter.Outvalue:
									fremdsensor.dfOutValue = float.Parse(stSet, invariantCulture);
									break;
								case PipeAgreement.ForeignParameter.Min:
									fremdsensor.flMinimum = float.Parse(stSet, invariantCulture);
									break;
								case PipeAgreement.ForeignParameter.Max:
									fremdsensor.flMaximum = float.Parse(stSet, invariantCulture);
									break;
								case PipeAgreement.ForeignParameter.Unit:
									fremdsensor.stUnit = stSet;
									break;
								case PipeAgreement.ForeignParameter.Sensortype:
									fremdsensor.Sensortype = (Sensortype)Enum.Parse(typeof(Sensortype), stSet);
									break;
								case PipeAgreement.ForeignParameter.Color:
									fremdsensor.stColValue = stSet;
									break;
								case PipeAgreement.ForeignParameter.DatatypeId:
									fremdsensor.DatentypID = (Fremdsensor.Datatype)Enum.Parse(typeof(Fremdsensor.Datatype), stSet);
									break;
								case PipeAgreement.ForeignParameter.TagId:
									fremdsensor.stTagID = stSet;
									break;
								case PipeAgreement.ForeignParameter.ModbusRegisterId:
									fremdsensor.iModbusRegisterID = ushort.Parse(stSet);
									break;
								case PipeAgreement.ForeignParameter.OPCState:
									fremdsensor.iOPCState = int.Parse(stSet);
									break;
							}
						}
					}
					catch
					{
						bSuccess = true;
					}
				}
			}
			// Inverted, so the result is true only when no line threw.
			return !bSuccess;
		}

		#region Write Foreign
		/// <summary>
		/// Schreibt die Konfigurationsdaten des Fremdsensors nur einmal bei Programmstart
		/// </summary>
		/// <param name="iSensor">iSensor</param>
		/// <param name="gv">gv</param>
		public bool WriteForeign(int iSensor, ref Globalvars gv)
		{
			// Prefix shared by every configuration line, e.g. sensor 2 gives "ForeignConfig 2 ".
			string stCommand = "ForeignConfig " + iSensor.ToString() + " ";
			Fremdsensor fremdsensor = gv.gFremdsensor[iSensor];

			string[] strCommands = { stCommand + PipeAgreement.ForeignParameter.Port + " " + fremdsensor.stPort,
									 stCommand + PipeAgreement.ForeignParameter.Name + " " + fremdsensor.stName,
									 stCommand + PipeAgreement.ForeignParameter.Fermenter + " " + fremdsensor.stFermenter,
									 stCommand + PipeAgreement.ForeignParameter.Unit + " " + fremdsensor.stUnit,
									 stCommand + PipeAgreement.ForeignParameter.Id + " " + fremdsensor.stID,
									 stCommand + PipeAgreement.ForeignParameter.Server + " " + fremdsensor.stServer,
									 stCommand + PipeAgreement.ForeignParameter.Machine + " " + fremdsensor.stMachine,
									 stCommand + PipeAgreement.ForeignParameter.Tag + " " + fremdsensor.stTag,
									 stCommand + PipeAgreement.ForeignParameter.TagId + " " + fremdsensor.stTagID,
									 stCommand + PipeAgreement.ForeignParameter.Outsource + " " + fremdsensor.stOutSource,
									 stCommand + PipeAgreement.ForeignParameter.Color + " " + fremdsensor.stColValue,
									 stCommand + PipeAgreement.ForeignParameter.Writable + " " + fremdsensor.bWriteable.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.IsInputRegister + " " + fremdsensor.bInputregister.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.ModbusAddress + " " + fremdsensor.iModbusAddress.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.ModbusRegister + " " + fremdsensor.iModbusRegister.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.ModbusRegisterId + " " + fremdsensor.iModbusRegisterID.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.TcpPort + " " + fremdsensor.iPort.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.Intervall + " " + fremdsensor.iIntervall.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.Max + " " + fremdsensor.flMaximum.ToString(invariantCulture),
									 stCommand + PipeAgreement.ForeignParameter.Min + " " + fremdsensor.flMinimum.ToString(invariantCulture),
									 stCommand + PipeAgreement.ForeignParameter.Outvalue + " " + fremdsensor.dfOutValue.ToString(invariantCulture),
									 stCommand + PipeAgreement.ForeignParameter.Sensortype + " " + fremdsensor.Sensortype.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.Type + " " + fremdsensor.Sensortyp.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.Datatype + " " + fremdsensor.Datentyp.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.DatatypeId + " " + fremdsensor.DatentypID.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.Dataorder + " " + fremdsensor.DataOrder.ToString(),
									 stCommand + PipeAgreement.ForeignParameter.Outtype + " " + fremdsensor.OutputType.ToString()};

				List<string> commands = new List<string>(strCommands);
				// ComLine is appended so it goes last, after all other settings.
				commands.Add(stCommand + PipeAgreement.ForeignParameter.ComLine + " " + fremdsensor.ComLineNumber.ToString());

				// Sent in list order; the first reply other than OK ends the method with false,
				// and the remaining settings are not sent.
				foreach (string stCMD in commands)
				{
					if (SendMessage(stCMD) != PipeAgreement.NamedPipeStreamResult.OK)
					{
						return false;
					}
				}

			return true;
		}
		#endregion

		/// <summary>
		/// Schreibt den Messwert des Fremdsensors.
		/// </summary>
		/// <param name="iSensor">iSensor</param>
		public bool WriteForeignValue(int iSensor, ref Globalvars gv)
		{
			string stCommand = "ForeignConfig " + iSensor.ToString() + " " + PipeAgreement.ForeignParameter.Value + " ", stMessage;
			Fremdsensor fremdsensor = gv.gFremdsensor[iSensor];

			Fremdsensor.Datatype type = fremdsensor.Datentyp;

			// Picks the value field that matches the configured data type: Short and Long share
			// iErg, and the three floating types share dfErg.
			switch (type)
			{
				case Fremdsensor.Datatype.Byte:
					stMessage = fremdsensor.byErg.ToString();
					break;
				case Fremdsensor.Datatype.Short:
				case Fremdsensor.Datatype.Long:
					stMessage = fremdsensor.iErg.ToString();
					break;
				case Fremdsensor.Datatype.Float:
				case Fremdsensor.Datatype.Single:
				case Fremdsensor.Datatype.Double:
					stMessage = fremdsensor.dfErg.ToString(invariantCulture);
					break;
				// A sensor without a data type has no value to send, so this counts as success
				// without contacting the server.
				case Fremdsensor.Datatype.None:
					return true;
				default:
					Log.Warning("NewPipe.WriteForeignValue() tried to process an unknown data type \"" + type.ToString() + "\" !");
					return false;
			}

			// The OPC state follows the value, e.g. dfErg 12.5 and iOPCState 0 on sensor 3 give
			// "ForeignConfig 3 Value 12.5 0".
			if (SendMessage(stCommand + stMessage + " " + fremdsensor.iOPCState.ToString()) != PipeAgreement.NamedPipeStreamResult.OK)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Schreibt die Stellwerte der Fremdsensoren.
		/// </summary>
		/// <param name="iSensor">iSensor</param>
		public bool WriteForeignOutput(int iSensor, float flValue)
		{
			// Sends one output value without reading Globalvars, e.g. sensor 1 and 42.5 give
			// "ForeignConfig 1 Outvalue 42.5".
			string stCommand = "ForeignConfig " + iSensor.ToString() + " " + PipeAgreement.ForeignParameter.Outvalue + " ";

			if (SendMessage(stCommand + flValue.ToString(invariantCulture)) != PipeAgreement.NamedPipeStreamResult.OK)
			{
				return false;
			}

			return true;
		}

		#endregion

		#region ComLine
		/// <summary>
		/// Senden der Ports ins Master-Programm
		/// </summary>
		public bool WriteComLines(List<ComLine> comLines)
		{			
			// The whole list goes in one command, as JSON after "SET_COMLINES ".
			string stCommand = "SET_COMLINES" + separator + comLines.SerializeToJson();
			return SendMessage(stCommand) == PipeAgreement.NamedPipeStreamResult.OK;
		}

		/// <summary>
		/// Fetches all communication lines as JSON with GET_COMLINES and passes them to
		/// gv.UpdateComLines; unlike the ALL_DATA reads, this method catches every exception
		/// itself.
		/// </summary>
		public bool ReadComLines(ref Globalvars gv)
		{
			bool bSuccess = true;
			string stCommand = "GET_COMLINES";

			try
			{
				string stResult = ComPipe(stCommand);
				List<ComLine> comLines = new List<ComLine>();
				// Deserialization replaces the empty list created above with the list read from
				// the reply.
				comLines = comLines.DeserializeJson(stResult);
				gv.UpdateComLines(comLines);
			}
			catch (Exception)
			{
				// Errors from the exchange, the JSON parse or gv.UpdateComLines all end here as
				// false; nothing is rethrown.
				bSuccess = false;
			}


			return bSuccess;
		}
		#endregion

		#region CustomModbus
		public bool WriteCustomModbus(int iSensor, ref Globalvars gv)
		{
			// Built from the Commands.CustomModbusConfig value, the index and the label
			// "Serialized Config", each followed by separator. The label itself contains a space,
			// so the JSON begins after the fourth space-separated token.
			var command = $"{PipeAgreement.Commands.CustomModbusConfig}{separator}{iSensor}{separator}Serialized Config{separator}";
			CustomModbus custom = gv.gCustomModbus[iSensor];
			string stCommand = command + custom.SerializeToJson();

			if (SendMessage(stCommand) != PipeAgreement.NamedPipeStreamResult.OK)
			{
				return false;
			}

			return true;
		}

		public bool ReadCustomModbus(int iSensor, ref Globalvars gv)
		{
			// The reply here is the sensor's configuration as a JSON document, not key-value
			// lines.
			return AnalyzeDataCustomModbus(iSensor, ComPipe("ALL_DATA_CUSTOMMODBUS" + separator + iSensor), ref gv);
		} 

		/// <summary>
		/// Deserializes the reply and copies it into gv.gCustomModbus[i] through a ref to the array
		/// slot; any exception is logged as a warning and reported as false.
		/// </summary>
		private static bool AnalyzeDataCustomModbus(int i, string streamedData, ref Globalvars gv)
		{
			bool bSuccess = false;
			try{
				CustomModbus.Clone(CustomModbus.DeserializeFromJson(streamedData),ref gv.gCustomModbus[i]);
			}
			catch(Exception e)
			{
				Log.Warning("Unexpected exception ", e);
				// As in AnalyzeDataFremd, this flag marks failure and is inverted on return.
				bSuccess = true;
			}
			return !bSuccess;
		}
		#endregion

		#region BlueInOne
		/// <summary>
		/// Request-and-parse pattern shared by the read methods below: "ALL_DATA_BLUEINONE
		/// &lt;index&gt;" is sent, AnalyzeDataBlueInOne parses the reply into gv, and the result is
		/// true only when the analyzer accepts it.
		/// </summary>
		public bool ReadBlueInOne(int iSensor, ref Globalvars gv)
		{
			bool bSuccess = false;
            String stMessage = "ALL_DATA_BLUEINONE" + separator + iSensor;

            string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataBlueInOne(iSensor, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}
		#endregion

		#region CLASSIC
		#region Sensoring
		/// <summary>
		/// Same pattern with "ALL_DATA_BLUEVARY"; exceptions from ComPipe are not caught here and
		/// reach the caller.
		/// </summary>
		public bool ReadBlueVary(int iSensor, ref Globalvars gv)
		{
			bool bSuccess = false;

            String stMessage = "ALL_DATA_BLUEVARY" + separator + iSensor;

            string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataBlueVary(iSensor, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}

		public bool ReadSingle(int iSingle, ref Globalvars gv)
		{
			bool bSuccess = false;
            String stMessage = "ALL_DATA_EINZEL" + separator + iSingle;

            string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataSingle(iSingle, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}

		public bool ReadScale(int iScale, ref Globalvars gv)
		{
			bool bSuccess = false;

            String stMessage = "ALL_DATA_SCALE" + separator + iScale;

            string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataScale(iScale, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}

		/// <summary>
		/// Same pattern with "ALL_DATA_SIERRA"; the sensor number is appended as given, e.g. 0
		/// gives "ALL_DATA_SIERRA 0".
		/// </summary>
		public bool ReadSierra(int sensorNumber, ref Globalvars gv)
		{
			bool bSuccess = false;

            String stMessage = "ALL_DATA_SIERRA" + separator + sensorNumber;

            string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataSierra(sensorNumber, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}

		public bool ReadHamilton(int iSingle, ref Globalvars gv)
		{
			bool bSuccess = false;
            String stMessage = "ALL_DATA_HAMILTON" + separator + iSingle;

            string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataHamilton(iSingle, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}

		public bool ReadVCount(int iSingle, ref Globalvars gv)
		{
			bool bSuccess = false;
            String stMessage = "ALL_DATA_VCOUNT" + separator + iSingle;

            string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataVCount(iSingle, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}
		#endregion Sensoring

		#region Peristaltic Pump
		/// <summary>
		/// Same pattern for a peristaltic pump with "ALL_DATA_REGLO".
		/// </summary>
		public bool ReadReglo(int iSingle, ref Globalvars gv)
		{
			bool bSuccess = false;
            String stMessage = "ALL_DATA_REGLO" + separator + iSingle;
            
			string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataReglo(iSingle, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}
		#endregion

		#region Kryostat
		public bool ReadKryo(int iKryo, ref Globalvars gv)
		{
			bool bSuccess = false;
            String stMessage = "ALL_DATA_KRYO" + separator + iKryo;

            string stAnswer = ComPipe(stMessage);
			if (AnalyzeDataKryo(iKryo, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}
		#endregion KRYO

		#region Softsensor
		public bool ReadSoftsensor(int iSoftsensor, ref Globalvars gv)
		{
			bool bSuccess = false;
            String stMessage = "ALL_DATA_SOFT" + separator + iSoftsensor;
            
			string stAnswer = ComPipe(stMessage);
			if (AnalyzeDataSoft(iSoftsensor, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}
		#endregion SOFTSENSOR

		#region FIeldbus
		public bool ReadBACCom(int iBACCom, ref Globalvars gv)
		{
			bool bSuccess = false;
            String stMessage = "ALL_DATA_BACCOM" + separator + iBACCom;
            
			string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataBACCom(iBACCom, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}

		#endregion

		#region counterbox
		public bool ReadCounter(int iCounter, ref Globalvars gv)
		{
			bool bSuccess = false;

            String stMessage = "ALL_DATA_COUNTERBOX" + separator + iCounter;
            
			string stAnswer = ComPipe(stMessage);
			if (AnalyzeDataCounterbox(iCounter, stAnswer, ref gv))
			{
				bSuccess = true;
			}


			return bSuccess;
		}
		#endregion

		#region TRACE
		public bool ReadTrace(int iCounter, ref Globalvars gv)
		{
			bool bSuccess = false;

            String stMessage = "ALL_DATA_TRACE" + separator + iCounter;
            
			string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataTrace(iCounter, stAnswer, ref gv))
			{
				bSuccess = true;
			}


			return bSuccess;
		}
		#endregion
		#region STIRRER
		public bool ReadStirrer(int iCounter, ref Globalvars gv)
		{
			bool bSuccess = false;
            
            String stMessage = "ALL_DATA_STIRRER" + separator + iCounter;
            
			string stAnswer = ComPipe(stMessage);

			if (AnalyzeDataStirrer(iCounter, stAnswer, ref gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}
		#endregion
		#endregion CLASSIC

		#region BigSecret
		/// <summary>
		/// Two-step protocol per sensor. The first call only switches the server into relative mode
		/// and returns whether it replied OK, without reading any data. Once bRelativeEnabled is
		/// set, each later call sends "RELATIVE &lt;sensor name&gt;" and parses the reply as
		/// BlueInOne data.
		/// </summary>
		public bool ReadRelative(int iSensor, ref Globalvars gv)
		{
			bool bSuccess = false;

			if (gv.gBlueInOne[iSensor].Data.bRelativeEnabled == false)
			{
				var aktKommando = "ENABLE_RELATIVE_BIGSECRET";  // Start Relative mode, needs to be opened only once per server life
				aktKommando = ComPipe(aktKommando);

				if (aktKommando == OK)
				{
					bSuccess = true;
					// The flag is set as soon as the server acknowledges, so the next call goes
					// straight to reading; if the reply is not OK the flag stays false and the
					// next call sends the enable command again.
					gv.gBlueInOne[iSensor].Data.bRelativeEnabled = true;	// Because there is no complicated mechanism in Blue in One yet to await the end of a dataread command, will assume that it is successfull next time right away
				}
			}
			else
			{
				// The sensor is addressed by its configured name, not by its index.
				var aktKommando = "RELATIVE" + separator + gv.gBlueInOne[iSensor].Preferences.stName;
				aktKommando = ComPipe(aktKommando);

				if (AnalyzeDataBlueInOne(iSensor, aktKommando, ref gv))
				{
					bSuccess = true;
				}

				return bSuccess;
			}

			return bSuccess;
		}
		#endregion BigSecret

		#region Interfaces
		public bool ReadInterfaces(ref Globalvars gv)
		{
			bool bSuccess = false;

            string stMessage = "INTERFACES";

            string stAnswer = ComPipe(stMessage);

            if (AnalyzeInterfaces(stAnswer, gv))
			{
				bSuccess = true;
			}

			return bSuccess;
		}

		/// <summary>
		/// Sends five settings in fixed order (PORT, TYPE, BAUD, PARITY, STOPP), each as
		/// "INTERFACECONFIG &lt;index&gt; &lt;key&gt; &lt;value&gt;". Each step runs only if every
		/// earlier reply was OK, so a rejected port name leaves the other four unsent.
		/// </summary>
		public bool WriteInterface(int iInterface, ref Globalvars gv)
		{
			string stCommand = "INTERFACECONFIG" + separator + iInterface + separator, stMessage;
			InterfaceProperty prop = gv.gComInterface[iInterface].Config;

			stMessage = stCommand + "PORT" + separator + prop.stComPortName;
			stMessage = ComPipe(stMessage);
			bool bResult = (stMessage == OK);

			if (bResult)
			{
				stMessage = stCommand + "TYPE" + separator + prop.iIntType;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "BAUD" + separator + prop.iBaudrate;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "PARITY" + separator + prop.iParity;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "STOPP" + separator + prop.iStoppbits;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			return bResult;
		}
		#endregion

		#region BACCom
		public bool WriteBACCom(int iBACCom, ref Globalvars gv)
		{
			// The interface goes first; the pressure color is sent only after the server accepted
			// it.
			string stCommand = "BACCOMCONFIG" + separator + iBACCom + separator + "INTERFACE" + separator + gv.gBACCom[iBACCom].stComPort;
			stCommand = ComPipe(stCommand);
			bool bResult = (stCommand == OK);

			if (bResult)
			{
				stCommand = "BACCOMCONFIG" + separator + iBACCom + separator + "COLOR" + separator 
					+ gv.gBACCom[iBACCom].stColPressure;
				stCommand = ComPipe(stCommand);
				bResult = (stCommand == OK);
			}
			return bResult;
		}

		#endregion

		#region Trace
		/// <summary>
		/// Sends a trace configuration as a chain of "TRACECONFIG &lt;index&gt; &lt;key&gt;
		/// &lt;value&gt;" commands: 23 single settings, then six per feed for feeds 0 to 3, 47 in
		/// all. Every step is guarded by bResult, so the first reply other than OK skips all later
		/// commands and the method returns false.
		/// </summary>
		public bool WriteTrace(int iTrace, ref Globalvars gv)
		{
			string stCommand = "TRACECONFIG" + separator + iTrace + separator, stMessage;
			Trace tr = gv.gTrace[iTrace];

			stMessage = stCommand + "NAME" + separator + tr.stName;
			stMessage = ComPipe(stMessage);
			bool bResult = (stMessage == OK);

			if (bResult)
			{
				stMessage = stCommand + "PORT" + separator + tr.iPort;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				// Enum-typed values are sent as their integer value here, unlike WriteForeign,
				// which sends names.
				stMessage = stCommand + "TYPE" + separator + (int)tr.Tracetype;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "IP" + separator + tr.stIP;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "FERMENTER" + separator + tr.stFermenter;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				// Floats use invariantCulture, the same as the other setpoint commands.
				stMessage = stCommand + "MIN" + separator + tr.flMinimum.ToString(invariantCulture);
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "MAX" + separator + tr.flMaximum.ToString(invariantCulture);
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "UNIT" + separator + tr.stUnit;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "SENSORTYPE" + separator + (int)tr.Sensortype;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorFeed" + separator + tr.stColFeedRate;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorFeed1" + separator + tr.stColFeedRate1;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorFeed2" + separator + tr.stColFeedRate2;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorFeed3" + separator + tr.stColFeedRate3;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorFeed4" + separator + tr.stColFeedRate4;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorGlucose1" + separator + tr.stColGlucose1;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorLactate1" + separator + tr.stColLactate1;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorGlucose2" + separator + tr.stColGlucose2;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorLactate2" + separator + tr.stColLactate2;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorGlucose3" + separator + tr.stColGlucose3;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorLactate3" + separator + tr.stColLactate3;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorGlucose4" + separator + tr.stColGlucose4;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorLactate4" + separator + tr.stColLactate4;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			if (bResult)
			{
				stMessage = stCommand + "ColorTemperature" + separator + tr.stColTemperature;
				stMessage = ComPipe(stMessage);
				bResult = (stMessage == OK);
			}

			// Feeds
			for (int i = 0; i < 4; i++)
			{
				// Four feeds are iterated, so MultiFeed and MultiSensor must each hold at least
				// four entries or the indexing throws.
				if (bResult)
				{
                    stMessage = stCommand + "TRACEFEED" + separator + i + separator + "OUTVALUE" + separator + tr.MultiFeed[i].flOutvalue.ToString(invariantCulture);
					stMessage = ComPipe(stMessage);
					bResult = (stMessage == OK);
				}
				if (bResult)
				{
					// bFeedEnable is a bool and concatenates as "True" or "False".
					stMessage = stCommand + "TRACEFEED" + separator + i + separator + "ENABLE" + separator + tr.MultiFeed[i].bFeedEnable;
					stMessage = ComPipe(stMessage);
					bResult = (stMessage == OK);
				}
				if (bResult)
				{
					stMessage = stCommand + "TRACEFEED" + separator + i + separator + "OUTSOURCE" + separator + tr.MultiFeed[i].stSource;
					stMessage = ComPipe(stMessage);
					bResult = (stMessage == OK);
				}
				if (bResult)
				{
					stMessage = stCommand + "TRACEFEED" + separator + i + separator + "OUTTYPE" + separator + (int)tr.MultiFeed[i].Outsourcetype;
					stMessage = ComPipe(stMessage);
					bResult = (stMessage == OK);
				}
				if (bResult)
				{
					stMessage = stCommand + "TRACEFEED" + separator + i + separator + "FERMENTER" + separator + tr.MultiFeed[i].stFermenter;
					stMessage = ComPipe(stMessage);
					bResult = (stMessage == OK);
				}
				if (bResult)
				{
					stMessage = stCommand + "TRACEFEED" + separator + i + separator + "FERMENTER" + separator + tr.MultiSensor[i].stFermenter;
					stMessage = ComPipe(stMessage);
					bResult = (stMessage == OK);
				}
			}

				return bResult;
		}
		#endregion

		#region Reglo
		/// <summary>
		/// Single setpoint for one pump head, e.g. pump 1, head 2 and 0.5 give "REGLOCONFIG 1
		/// REGLOFEED 2 SETPOINT 0.5"; true only if the reply is OK.
		/// </summary>
		public bool WriteReglofeed(int iReglo, int iReglohead, float flFeed)
		{
			string stCommand = "REGLOCONFIG" + separator + iReglo + separator + "REGLOFEED" + separator + iReglohead + separator + "SETPOINT" + separator + flFeed.ToString(invariantCulture);
			stCommand = ComPipe(stCommand);
			bool bResult = stCommand == OK;

			return bResult;
		}
		#endregion

		#region Trace
		/// <summary>
		/// Same command as the per-feed OUTVALUE step in WriteTrace, sent alone for one feed head.
		/// </summary>
		public bool Tracefeed(int iTrace, int iTracehead,  float flFeed)
		{
			string stCommand = "TRACECONFIG" + separator + iTrace + separator + "TRACEFEED" + separator + iTracehead + separator + "OUTVALUE" + separator + flFeed.ToString(invariantCulture);
			stCommand = ComPipe(stCommand);
			bool bResult = stCommand == OK;

			return bResult;
		}
		#endregion

		#region Softsensor
		/// <summary>
		/// Sets one numbered parameter of a soft sensor with a single command; true on an OK reply.
		/// </summary>
		public bool Softsensorparameter(int iSensor, int iParameter, float flValue)
		{
			string stCommand = "SOFTSENSORCONFIG" + separator + iSensor + separator + "PARAMETER" + separator + iParameter + separator + "VALUE" + separator + flValue.ToString(invariantCulture);
			stCommand = ComPipe(stCommand);
			bool bResult = stCommand == OK;

			return bResult;
		}

		#endregion

		#region Stirrer
		/// <summary>
		/// Single command "STIRRERCONFIG &lt;index&gt; OUTVALUE &lt;speed&gt;"; true on an OK
		/// reply.
		/// </summary>
		public bool Stirrerspeed(int iStirrer, float flSpeed)
		{
			string stCommand = "STIRRERCONFIG" + separator + iStirrer + separator + "OUTVALUE" + separator + flSpeed.ToString(invariantCulture);
			stCommand = ComPipe(stCommand);
			bool bResult = stCommand == OK;

			return bResult;
		}
		#endregion

		#region Kryostat
		/// <summary>
		/// Writes setpoint for the kryo thermostat
		/// </summary>
		/// <param name="iKryo">Kryo number</param>
		/// <param name="flTemp">Setpoint</param>
		/// <returns>Returns if this was a success.</returns>
		public bool WriteKryoTemp(int iKryo, float flTemp)
		{
			// Same command shape as the other setpoint writers: "KRYOCONFIG <index> SETPOINT
			// <value>".
			string stCommand = "KRYOCONFIG" + separator + iKryo + separator + "SETPOINT" + separator + flTemp;
			stCommand = ComPipe(stCommand);
			bool bResult = (stCommand == OK);

			return bResult;
		}

		#endregion
	}
}
//EOFile --------------------------------------------------------------
