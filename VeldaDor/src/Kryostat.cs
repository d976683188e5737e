/*
 * Models one temperature-control unit that is reached over a serial line or a TCP socket, and
 * keeps both its configuration and its last read setpoint, temperature, mode and status in public
 * fields. Callers use ReadValues and WriteValues, which choose a protocol routine by Protocol. The
 * LAI and Huber_PB routines build ASCII requests, open the serial port from GetSerialPort or a new
 * TcpClient on port 8101 for each exchange, and pass every reply to AnalyzeLai or AnalyzePB. Those
 * two parsers write the decoded hundredths-of-a-degree values back into the instance passed by
 * ref. Static helpers search the global gKryo array and map strings to enums, while KryostatConfig
 * carries the persistent fields in both directions.
 */
using System;
using System.IO.Ports;
using System.Net.Sockets;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using VeldaDor.Extensions;

namespace VeldaDor
{
    /// <summary>
    /// The static read and write routines take an instance by ref and change its fields. The
    /// instance members only construct it, dispose it, expose ComPort and produce a config
    /// snapshot.
    /// </summary>
    public class Kryostat : IDisposable, ISerializableConfig, IComLine
    {
        /// <summary>
        /// Selects the branch in ReadValues and WriteValues. The value none matches no case there,
        /// so both calls return Error without touching any port.
        /// </summary>
        public enum KryoProtocol { none, OUT_Namur, LAI, Haake, Huber_PB };

        public enum KryoStatus { OK, Error , LicenseError };

        /// <summary>
        /// Set by AnalyzeLai from the reply's mode character and by AnalyzePB from a "14" reply.
        /// Nothing else in this class changes it after Initialize.
        /// </summary>
        public enum KryoMode { Off, Running, Cooling };

        /// <summary>
        /// NONE matches neither transport branch, so a routine sends nothing and its result depends
        /// only on the unchanged request text or the initial Error.
        /// </summary>
        public enum Porttype_t { UART, TCP_IP, NONE };

        /// <summary>
        /// Read-only view of stPort, which holds the interface name for UART and the host name for
        /// TCP_IP.
        /// </summary>
        public string ComPort 
        {
            get 
            {
                return stPort;
            }
        }
        public int ComLineNumber { get; set; }

        /// <summary>
        /// dfSetpoint and dfActualTemperature are filled by the Analyze methods after dividing the
        /// device's hundredths by 100. dfSetpointNew is the target computed just before a write.
        /// </summary>
        public float dfActualTemperature, dfSetpoint, dfSetpointNew;
        public KryoProtocol Protocol;
        public KryoStatus Status;
        public KryoMode Mode;
        /// <summary>
        /// For UART, stPort is the name used to find the shared interface. For TCP_IP, it is the
        /// host passed to TcpClient.Connect.
        /// </summary>
        public string stName, stPort;
        public int iRetrycounter;
        /// <summary>
        /// Expected as two parts joined by a dot. The write routines split it and pass both parts
        /// to Sensorfunctions.GetValue when OutputType is Sensor.
        /// </summary>
        public string stSource;
        public bool bWriteable;
        /// <summary>
        /// Sensor takes the new setpoint from stSource. Any other value, Fixed included, sends
        /// dfOutValue.
        /// </summary>
        public Fremdsensor.Outtype OutputType;
        public float dfOutValue;
        public Porttype_t Porttype;
        public string stFermenter;
        public Sensortype Sensortype;
        public float flMinimum, flMaximum;
        public string stUnit;
        public string stColSetpoint, stColValue;

        private bool disposed;

        //Konstanten
        const int giTimecout = 2000;
        /// <summary>
        /// A ReadLine timeout throws and leaves the loop at the first silent read. This cap
        /// therefore only limits how many short lines are gathered from a device that keeps
        /// answering.
        /// </summary>
        const int giRetries = 5;
        /// <summary>
        /// Used as the Huber_PB line end. The LAI, Haake and OUT_Namur paths set NewLine to "\r"
        /// afterwards, which overrides it.
        /// </summary>
        const string byNewLine = "\r\n";

        public Kryostat() 
        {
            Initialize();
        }

        /// <summary>
        /// Initialize runs first so that the runtime fields, which the config does not carry
        /// (temperatures, Status, Mode, iRetrycounter), start at their defaults.
        /// </summary>
        public Kryostat(KryostatConfig kryostatConfig) 
        {
            Initialize();

            stPort = kryostatConfig.ComPort;
            ComLineNumber = kryostatConfig.ComLineNumber;
            stName = kryostatConfig.Name;
            stFermenter = kryostatConfig.Fermenter;
            Protocol = kryostatConfig.Protocol;
            Porttype = kryostatConfig.Porttype;
            bWriteable =kryostatConfig.IsWritable;
            OutputType = kryostatConfig.Outtype;
            dfOutValue = kryostatConfig.OutValue;
            stSource = kryostatConfig.Source;
            Sensortype = kryostatConfig.Sensortype;
            stUnit = kryostatConfig.Unit;
            flMinimum = kryostatConfig.MinValue;
            flMaximum = kryostatConfig.MaxValue;
            stColValue = kryostatConfig.ColorValue;
            stColSetpoint = kryostatConfig.ColorSetpoint;
        }

        /// <summary>
        /// Establishes the defaults that both constructors rely on. Status starts as OK and Mode as
        /// Off until the first successful read changes them.
        /// </summary>
        private void Initialize()
        {
            dfActualTemperature = 0.0f;
            dfSetpoint = 0.0f;
            dfSetpointNew = 0.0f;
            Protocol = KryoProtocol.none;
            Status = KryoStatus.OK;
            Mode = KryoMode.Off;
            stName = String.Empty;
            stPort = String.Empty;
            iRetrycounter = 0;
            stSource = String.Empty;
            bWriteable = false;
            OutputType = Fremdsensor.Outtype.Fixed;
            dfOutValue = 0.0f;
            Porttype = Porttype_t.UART;
            stFermenter = String.Empty;
            Sensortype = Sensortype.Ingas;
            flMaximum = 0.0f;
            flMinimum = 0.0f;
            stUnit = String.Empty;
            stColSetpoint = "0xcc00ff";
            stColValue = "0x9933ff";
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup only nulls the string fields. After disposal, stName is null instead of
        /// empty, so GetFreeKryo no longer treats the slot as free and SearchKryo matches it only
        /// for a null name.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Manually release the managed resources here.
                    // You can reassign managed object handles to null.
                    stName = null;
                    stPort = null;
                    stSource = null;
                    stFermenter = null;
                    stUnit = null;
                    stColValue= null;
                    stColSetpoint= null;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// The finalizer only marks the object as disposed, because Dispose(false) skips the
        /// managed block.
        /// </summary>
        ~Kryostat()
        {
            Dispose(false);
        }

        /// <summary>
        /// Copies every public field and ComLineNumber into an existing Output, which must be
        /// non-null. The disposed flag is not copied, and the strings end up shared between both
        /// objects.
        /// </summary>
        public static void Clone(Kryostat Input, ref Kryostat Output)
        {
            Output.dfActualTemperature = Input.dfActualTemperature;
            Output.dfSetpoint = Input.dfSetpoint;
            Output.dfSetpointNew = Input.dfSetpointNew;
            Output.Protocol = Input.Protocol;
            Output.Status = Input.Status;
            Output.Mode = Input.Mode;
            Output.stName = Input.stName;
            Output.stPort = Input.stPort;
            Output.ComLineNumber = Input.ComLineNumber;
            Output.iRetrycounter = Input.iRetrycounter;
            Output.stSource = Input.stSource;
            Output.bWriteable = Input.bWriteable;
            Output.OutputType = Input.OutputType;
            Output.dfOutValue = Input.dfOutValue;
            Output.Porttype = Input.Porttype;
            Output.stFermenter = Input.stFermenter;
            Output.Sensortype = Input.Sensortype;
            Output.flMaximum = Input.flMaximum;
            Output.flMinimum = Input.flMinimum;
            Output.stUnit = Input.stUnit;
            Output.stColSetpoint = Input.stColSetpoint;
            Output.stColValue = Input.stColValue;
        }

        //Kryostat Werte einlesen
        public static KryoStatus ReadValues(ref Globalvars gv, ref Kryostat Sensor)
        {
            // Stays Error when Protocol is none or has no case below.
            KryoStatus iReturn = KryoStatus.Error;          // Return Wert

            switch (Sensor.Protocol)
            {
                case KryoProtocol.Haake:
                    iReturn = ReadValuesHaake(ref gv, ref Sensor);
                    break;
                case KryoProtocol.LAI:
                    iReturn = ReadValuesLai(ref gv, ref Sensor);
                    break;
                case KryoProtocol.OUT_Namur:
                    iReturn = ReadValuesOut(ref gv, ref Sensor);
                    break;
                case KryoProtocol.Huber_PB:
                    iReturn = ReadValuesPB(ref gv, ref Sensor);
                    // AnalyzePB never sets Status, so for Huber_PB the routine's result is stored
                    // here. AnalyzeLai sets Status itself from the reply.
                    Sensor.Status = iReturn;
                    break;
            }
            return iReturn;                             // Return Wert
        }

        public static KryoStatus WriteValues(ref Globalvars gv, ref Kryostat Sensor)
        {
            // Same dispatch as ReadValues. For Haake and OUT_Namur, the called routines return
            // Error in every path.
            KryoStatus iReturn = KryoStatus.Error;          // Return-Wert

            switch (Sensor.Protocol)
            {
                case KryoProtocol.Haake:
                    iReturn = WriteValuesHaake(ref gv, ref Sensor);
                    break;
                case KryoProtocol.LAI:
                    iReturn = WriteValuesLai(ref gv, ref Sensor);
                    break;
                case KryoProtocol.OUT_Namur:
                    iReturn = WriteValuesOut(ref gv, ref Sensor);
                    break;
                case KryoProtocol.Huber_PB:
                    iReturn = WriteValuesPB(ref gv, ref Sensor);
                    Sensor.Status = iReturn;
                    break;
            }
            return iReturn;
        }

        /// <summary>
        /// Sends a fixed text line and gathers at least five characters or up to giRetries lines.
        /// The collected text is not parsed, and iReturn is only ever assigned Error.
        /// </summary>
        private static KryoStatus ReadValuesOut(ref Globalvars gv, ref Kryostat Sensor)
        {
            int iTimeout = 0;
            float[] dfVals = new float[10];
            string stTemp = "";
            SerialPort UartPort = null;

            //falls UART
            if (Sensor.Porttype == Porttype_t.UART)
            {
                // SearchInterface gives the index of the interface named stPort in the global
                // gComInterface table.
                UartPort = gv.gComInterface[
                    InterfaceProperty.SearchInterface(gv.gComInterface, gv.NO_OF_INTERFACES, Sensor.stPort)].Uart;
                UartPort.NewLine = byNewLine;
            }

            KryoStatus iReturn = KryoStatus.Error;          //Return-Wert
            try
            {
                // For TCP_IP, UartPort is still null here. The resulting exception is caught below
                // and the method returns Error.
                UartPort.NewLine = "\r";
                UartPort.ReadTimeout = giTimecout;
                for (int j = 0; j < 10; j++)
                    dfVals[j] = -1.0f;
                stTemp = UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                stTemp = "testbefehl";
                UartPort.WriteLine(stTemp);
                stTemp = "";
                do
                {
                    stTemp = stTemp + UartPort.ReadLine();
                    iTimeout++;
                } while ((stTemp.Length < 5) && iTimeout < giRetries);
            }
            catch
            {
                iReturn = KryoStatus.Error;
            }

            stTemp = null;
            dfVals = null;
            return iReturn;
        }

        //Kryostat Werte einlesen
        private static KryoStatus ReadValuesLai(ref Globalvars gv, ref Kryostat Sensor)
        {
            // Sends one LAI status request over UART or TCP and leaves all parsing and field
            // updates to AnalyzeLai.
            int iTimeout = 0;
            float[] dfVals = new float[10];
            string stTemp = "";
            SerialPort UartPort = null;

            //falls UART
            if (Sensor.Porttype == Porttype_t.UART)
            {
                UartPort = Sensor.GetSerialPort(gv);
            }

            KryoStatus iReturn = KryoStatus.Error;          //Return-Wert
            try
            {
                for (int j = 0; j < 10; j++)
                    dfVals[j] = -1.0f;

                //Status
                stTemp += "[M01G0D******";                    //Temperatur
                // Appends two hex checksum digits computed over the request so far, followed by
                // the "\r" terminator.
                stTemp += LaiChecksum(stTemp);
                stTemp += "\r";

                //Falls UART
                if (Sensor.Porttype == Porttype_t.UART)
                {
                    try
                    {
                        UartPort.NewLine = byNewLine;
                        // The second assignment wins, so LAI replies are read as "\r"-terminated
                        // lines.
                        UartPort.NewLine = "\r";
                        UartPort.ReadTimeout = giTimecout;

                        // The port is opened and closed around each exchange. If Open throws, the
                        // inner catch leaves stTemp holding the request, and its 16 characters
                        // fail AnalyzeLai's length test.
                        UartPort.Open();
                        UartPort.ReadWaiting();
                        UartPort.DiscardInBuffer();
                        UartPort.Write(stTemp);
                        stTemp = "";
                        do
                        {
                            stTemp = stTemp + UartPort.ReadLine();
                            iTimeout++;
                        } while ((stTemp.Length < 5) && iTimeout < giRetries);
                    }
                    catch { }
                    try
                    {
                        UartPort.Close();
                    }
                    catch { }

                }//ende if uart

                if (Sensor.Porttype == Porttype_t.TCP_IP)
                {
                    // A new connection per request. A failed connect or read empties stTemp, and
                    // AnalyzeLai then turns it into Error.
                    TcpClient client = new TcpClient();
                    try
                    {
                        client.Connect(Sensor.stPort, 8101);

                        NetworkStream stream = client.GetStream();
                        byte[] data = System.Text.Encoding.ASCII.GetBytes(stTemp);
                        stream.Write(data, 0, data.Length);
                        data = new Byte[23];
                        stream.ReadTimeout = 1000;
                        // A single Read of at most 23 bytes. All 23 bytes are decoded, so stTemp
                        // is always 23 characters with '\0' padding, and the checksum and 'S'
                        // tests decide validity.
                        stream.Read(data, 0, 23);
                        stTemp = System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
                        Console.WriteLine(stTemp);
                    }
                    catch (Exception e)
                    {
                        stTemp = "";
                        Console.WriteLine(e.Message);
                    }
                    client.Close();
                }

                // An exception from AnalyzeLai on a too-short reply is caught by the outer catch
                // and becomes Error.
                iReturn = AnalyzeLai(stTemp, ref Sensor);
            }
            catch
            {
                iReturn = KryoStatus.Error;
            }

            stTemp = null;
            dfVals = null;
            return iReturn;
        }

        /// <summary>
        /// Sends the two requests listed below in order and parses each reply. iReturn is
        /// overwritten each time, so only the last reply's analysis decides the result.
        /// </summary>
        private static KryoStatus ReadValuesPB(ref Globalvars gv, ref Kryostat Sensor)
        {
            string stTemp = "";
            List<String> Responselist = new List<string>();
            SerialPort UartPort = null;
            KryoStatus iReturn = KryoStatus.Error;          //Return-Wert

            //Anfrage NUR Ist- und Sollwert
            Responselist.Add("{M00****\r\n"); //Sollwert
            Responselist.Add("{M01****\r\n"); //Istwert
            //Falls UART
            if (Sensor.Porttype == Porttype_t.UART)
            {
                UartPort = Sensor.GetSerialPort(gv);
                // Open runs outside the try, so a failure to open propagates out of ReadValues to
                // its caller.
                UartPort.Open();
                try
                {
                    foreach (string stInput in Responselist)
                    {
                        stTemp = stInput;
                        SendPBData(ref stTemp, UartPort);
                        iReturn = AnalyzePB(stTemp, ref Sensor);
                    }
                }
                catch (Exception e)
                {
                    stTemp = "";
                    Console.WriteLine(e.Message);
                    iReturn = KryoStatus.Error;
                }
                finally
                {
                    UartPort?.Close();
                }
            }
            if (Sensor.Porttype == Porttype_t.TCP_IP)
            {
                TcpClient tcpClient = new TcpClient();
                // Connect runs outside the try, so an unreachable host throws out of this method
                // instead of returning Error.
                tcpClient.Connect(Sensor.stPort, 8101);
                
                try
                {
                    foreach (string stInput in Responselist)
                    {
                        stTemp = stInput;
                        SendPBDataTCP(ref stTemp, tcpClient);
                        iReturn = AnalyzePB(stTemp, ref Sensor);
                    }
                }
                catch (Exception e)
                {
                    stTemp = "";
                    Console.WriteLine(e.Message);
                    iReturn = KryoStatus.Error;
                }
                finally
                {
                    tcpClient?.Close();
                }
            }
            return iReturn;
        }

        /// <summary>
        /// Only sets the line ending on the shared interface and reports Error.
        /// </summary>
        private static KryoStatus WriteValuesHaake(ref Globalvars gv, ref Kryostat Sensor)
        {
            float[] dfVals = new float[10];

            //falls UART
            if (Sensor.Porttype == Porttype_t.UART)
            {
                gv.gComInterface[
                    InterfaceProperty.SearchInterface(gv.gComInterface, gv.NO_OF_INTERFACES, Sensor.stPort)].Uart.NewLine = byNewLine;
            }

            return KryoStatus.Error;
        }


        /// <summary>
        /// Only sets the line ending on the shared interface and reports Error.
        /// </summary>
        private static KryoStatus WriteValuesOut(ref Globalvars gv, ref Kryostat Sensor)
        {
            float[] dfVals = new float[10];
            
            //falls UART
            if (Sensor.Porttype == Porttype_t.UART)
            {
                gv.gComInterface[
                    InterfaceProperty.SearchInterface(gv.gComInterface, gv.NO_OF_INTERFACES, Sensor.stPort)].Uart.NewLine = byNewLine;
            }

            return KryoStatus.Error;
        }


        /// <summary>
        /// Computes the new setpoint, sends it as one LAI command, and then parses the device's
        /// status reply through AnalyzeLai into Mode, Status and both temperatures.
        /// </summary>
        private static KryoStatus WriteValuesLai(ref Globalvars gv, ref Kryostat Sensor)
        {
            int iTimeout = 0;
            float[] dfVals = new float[10];
            string stTemp = "";
            SerialPort UartPort = null;

            //falls UART
            if (Sensor.Porttype == Porttype_t.UART)
            {
                UartPort = Sensor.GetSerialPort(gv);
            }
            KryoStatus iReturn = KryoStatus.Error;          //Return-Wert

            try
            {
                for (int j = 0; j < 10; j++)
                    dfVals[j] = -1.0f;
                
                Sensorfunctions sensorfunctions = new Sensorfunctions(ref gv);
                string[] stInput;
                stInput = Sensor.stSource.Split('.');
                // Proceeds only when the source has exactly two dot-separated parts or the output
                // is Fixed. Otherwise nothing is sent and the result is Error.
                if ((stInput.Length == 2) || Sensor.OutputType == Fremdsensor.Outtype.Fixed)
                {
                    switch (Sensor.OutputType)
                    {
                        case Fremdsensor.Outtype.Sensor:
                            Sensor.dfSetpointNew = Convert.ToSingle(sensorfunctions.GetValue(stInput[0], stInput[1]).Value);
                            break;
                        default:
                            Sensor.dfSetpointNew = Sensor.dfOutValue;
                            break;
                    }

                    // A NaN target sends a different command, with no value field, instead of a
                    // setpoint.
                    if (Single.IsNaN(Sensor.dfSetpointNew))
                    {
                        stTemp = "[M01G0DO*****";
                    }
                    else
                    {
                        //Status
                        stTemp = "[M01G0DI*";                    //Temperatur
                        // The setpoint is converted to signed hundredths in four hex digits, e.g.
                        // 20.5 -> 2050 -> "0802" and -5.5 -> -550 -> "FDDA". Values above 327.67
                        // overflow Int16, and the throw is caught below as Error.
                        Int16 iWrite = Convert.ToInt16((Sensor.dfSetpointNew) * 100);
                        stTemp += iWrite.ToString("X4");
                    }
                    stTemp += LaiChecksum(stTemp);
                    stTemp += "\r";

                    //Falls UART
                    if (Sensor.Porttype == Porttype_t.UART)
                    {
                        try
                        {
                            UartPort.NewLine = "\r";
                            UartPort.ReadTimeout = giTimecout;

                            UartPort.Open();
                            UartPort.ReadWaiting();
                            UartPort.DiscardInBuffer();
                            UartPort.Write(stTemp);
                            stTemp = "";
                            do
                            {
                                stTemp = stTemp + UartPort.ReadLine();
                                iTimeout++;
                            } while ((stTemp.Length < 5) && iTimeout < giRetries);
                        }
                        catch { }
                        // Closed whether or not the exchange succeeded.
                        UartPort?.Close();

                    }//ende if uart
                    else if (Sensor.Porttype == Porttype_t.TCP_IP)
                    {
                        TcpClient client = new TcpClient();
                        try
                        {
                            client.Connect(Sensor.stPort, 8101);

                            NetworkStream stream = client.GetStream();
                            byte[] data = System.Text.Encoding.ASCII.GetBytes(stTemp);
                            stream.Write(data, 0, data.Length);
                            data = new Byte[23];
                            stream.ReadTimeout = 1000;
                            stream.Read(data, 0, 23);
                            stTemp = System.Text.Encoding.ASCII.GetString(data, 0, data.Length);
                            Console.WriteLine(stTemp);
                        }
                        catch (Exception e)
                        {
                            stTemp = "";
                            Console.WriteLine(e.Message);
                        }
                        client.Close();

                    }//ende if TCP_IP

                    // The write's result comes from parsing the reply, so a successful write also
                    // refreshes the read values.
                    iReturn = AnalyzeLai(stTemp, ref Sensor);
                }
                sensorfunctions.Dispose();
            }
            catch
            {
                iReturn = KryoStatus.Error;
            }
            stTemp = null;
            dfVals = null;
            return iReturn;
        }

        /// <summary>
        /// Builds one or two Huber_PB commands from the computed setpoint and sends them in order
        /// over one connection. The last reply's analysis decides the result.
        /// </summary>
        private static KryoStatus WriteValuesPB(ref Globalvars gv, ref Kryostat Sensor)
        {
            KryoStatus iReturn = KryoStatus.Error;          //Return-Wert
            string stTemp = "";
            List<String> Writelist = new List<string>();
            SerialPort UartPort = null;

            Sensorfunctions sensorfunctions = new Sensorfunctions(ref gv);
            string[] stInput;
            stInput = Sensor.stSource.Split('.');
            if ((stInput.Length == 2) || Sensor.OutputType == Fremdsensor.Outtype.Fixed)
            {
                switch (Sensor.OutputType)
                {
                    case Fremdsensor.Outtype.Sensor:
                        Sensor.dfSetpointNew = Convert.ToSingle(sensorfunctions.GetValue(stInput[0], stInput[1]).Value);
                        break;
                    default:
                        Sensor.dfSetpointNew = Sensor.dfOutValue;
                        break;
                }
                if (Single.IsNaN(Sensor.dfSetpointNew))
                {
                    // A NaN target sends only the "14" command with value 0. AnalyzePB then sets
                    // Mode to Off when the device echoes it.
                    Writelist.Add("{M140000\r\n");
                }
                else
                {
                    // Writes the setpoint before the command that sets "14" to 1, so the new value
                    // is in place when that command is sent.
                    string stSetpoint = SetPBValues(Sensor.dfSetpointNew);

                    Writelist.Add("{M00" + stSetpoint + byNewLine); //Sollwert schreiben
                    Writelist.Add("{M140001\r\n");                  //Kuehlmaschine einschalten
                }

                //Falls UART
                if (Sensor.Porttype == Porttype_t.UART)
                {
                    // Open runs outside the try, so an open failure propagates to the caller of
                    // WriteValues.
                    UartPort = Sensor.GetSerialPort(gv);
                    UartPort.Open();
                    try
                    {
                        foreach (string stInput2 in Writelist)
                        {
                            stTemp = stInput2;
                            SendPBData(ref stTemp, UartPort);
                            iReturn = AnalyzePB(stTemp, ref Sensor);
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e.Message);
                        iReturn = KryoStatus.Error;
                    }
                    finally
                    {
                        UartPort?.Close();
                    }

                }//ende if uart
                else if (Sensor.Porttype == Porttype_t.TCP_IP)
                {
                    TcpClient tcpClient = new TcpClient();             
                    // Connect runs outside the try, so a connect failure propagates to the caller
                    // of WriteValues.
                    tcpClient.Connect(Sensor.stPort, 8101);
                    try
                    {
                        foreach (string stInput2 in Writelist)
                        {
                            stTemp = stInput2;
                            SendPBDataTCP(ref stTemp, tcpClient);
                            iReturn = AnalyzePB(stTemp, ref Sensor);
                        }
                    }
                    catch (Exception e)
                    {
                        stTemp = "";
                        Console.WriteLine(e.Message);
                        iReturn = KryoStatus.Error;
                    }
                    finally
                    {
                        tcpClient?.Close();
                    }
                }//ende if Tcp

            }
            return iReturn;
        }

        /// <summary>
        /// Performs a single Read of at most 10 bytes, enough for an 8-character reply plus CRLF.
        /// Unfilled '\0' bytes and the line end are trimmed, and the reply replaces stTemp.
        /// </summary>
        private static void SendPBDataTCP(ref string stTemp, TcpClient tcpClient)
        {
            NetworkStream stream = tcpClient.GetStream();
            byte[] data = System.Text.Encoding.ASCII.GetBytes(stTemp);
            stream.Write(data, 0, data.Length);
            data = new Byte[10];
            stream.ReadTimeout = 1000;
            stream.Read(data, 0, 10);
            stTemp = System.Text.Encoding.ASCII.GetString(data, 0, data.Length).TrimEnd('\r', '\n', '\0');
            Console.WriteLine(stTemp);
        }

        /// <summary>
        /// Sends stTemp and replaces it with the reply. ReadLine strips "\r\n", and lines are read
        /// until one is exactly 8 characters or giRetries lines have arrived. A timeout throws to
        /// the caller's catch.
        /// </summary>
        private static void SendPBData(ref string stTemp, SerialPort UartPort)
        {
            int iTimeout = 0;
            UartPort.NewLine = byNewLine;
            UartPort.ReadTimeout = giTimecout;

            UartPort.ReadWaiting();
            UartPort.DiscardInBuffer();
            UartPort.Write(stTemp);
            stTemp = "";
            do
            {
                stTemp = UartPort.ReadLine();
                iTimeout++;
            } while ((stTemp.Length != 8) && iTimeout < giRetries);
        }

        /// <summary>
        /// Validates a 23-character LAI reply by length, checksum over its first 21 characters and
        /// 'S' at index 1. It then reads the mode at index 7, the status at 8, the setpoint hex at
        /// 9–12 and the temperature hex at 13–16.
        /// </summary>
        private static KryoStatus AnalyzeLai(string stTemp, ref Kryostat Sensor)
        {

            KryoStatus iReturn = KryoStatus.Error;      //Returnwert
                                                        //falls Antwort OK ist
                                                        //Check Checksum
            char[] chTest = stTemp.ToCharArray();
            string stTest = "";

            // The trailing checksum digits are read before the length test, so input shorter than
            // two characters throws IndexOutOfRangeException instead of returning Error.
            stTest += chTest[chTest.Length - 2];
            stTest += chTest[chTest.Length - 1];

            if ((chTest.Length == 23) &&
                (stTest == LaiChecksum(stTemp.Remove(chTest.Length - 2))) && chTest[1] == 'S')
            {
                //Analyse Inhalt
                switch (chTest[7])
                {
                    case 'C':
                        Sensor.Mode = KryoMode.Running;
                        break;
                    case 'I':
                        Sensor.Mode = KryoMode.Cooling;
                        break;
                    case 'O':
                        Sensor.Mode = KryoMode.Off;
                        break;
                }
                // Any character other than '0' at index 8 sets Status to Error, while the method
                // itself still returns OK.
                if (chTest[8] == '0')
                {
                    Sensor.Status = KryoStatus.OK;
                }
                else
                {
                    Sensor.Status = KryoStatus.Error;
                }

                stTest = "";
                stTest += chTest[9];
                stTest += chTest[10];
                stTest += chTest[11];
                stTest += chTest[12];

                // Int16 hex parsing reads the four digits as two's complement, e.g. "FF9C" -> -100
                // -> -1.00 and "07D0" -> 2000 -> 20.00.
                Sensor.dfSetpoint = Int16.Parse(stTest, NumberStyles.HexNumber);
                Sensor.dfSetpoint /= 100;

                stTest = "";
                stTest += chTest[13];
                stTest += chTest[14];
                stTest += chTest[15];
                stTest += chTest[16];

                Sensor.dfActualTemperature = Int16.Parse(stTest, NumberStyles.HexNumber);
                Sensor.dfActualTemperature /= 100;
                iReturn = KryoStatus.OK;
            }//ende if falls Antwort und Checksum OK

            return iReturn;
        }

        /// <summary>
        /// Accepts only 8-character replies with 'S' at index 1. Characters 2–3 select the field
        /// and 4–7 carry the hex value.
        /// </summary>
        private static KryoStatus AnalyzePB(string response, ref Kryostat Sensor)
        {
            KryoStatus iReturn = KryoStatus.Error;      //Returnwert
            float value = Single.NaN;
            //falls Antwort OK ist
            if (response.Length == 8 && response[1] == 'S')
            {
                //Analyse Inhalt
                string responseType = response.Substring(2, 2);
                // The value is decoded for every reply type, even though "14" uses its own integer
                // test below.
                value = GetPBValues(response.Substring(4, 4));
                switch (responseType)
                {
                    //Sollwert
                    case "00":
                        Sensor.dfSetpoint = value;
                        break;
                    //Istwert
                    case "01":
                        Sensor.dfActualTemperature = value;
                        break;
                    //Kaeltemaschine
                    case "14":
                        // Only the exact value 1 means Cooling. Every other value, including 0,
                        // sets Mode to Off.
                        if (Convert.ToInt16(response.Substring(4, 4), 16) == 1)
                        {
                            Sensor.Mode = KryoMode.Cooling;
                        }
                        else
                        {
                            Sensor.Mode = KryoMode.Off;
                        }
                        break;
                }//switch(responseType)
                // Any well-formed reply returns OK, including a type code that matches no case and
                // changes no field.
                iReturn = KryoStatus.OK;
            }//ende if falls Antwort OK
            return iReturn;
        }

        /// <summary>
        /// Encodes a temperature as four hex digits of hundredths. Convert.ToInt32 rounds half to
        /// even.
        /// </summary>
        private static string SetPBValues(float floatValue)
        {

            int value = Convert.ToInt32(floatValue * 100);
            string hexValue = value.ToString("X4");
            //Falls negativ
            if (hexValue.Length == 8)
            {
                // X4 of a negative int yields eight two's-complement digits, so the low four are
                // kept, e.g. -550 -> "FFFFFDDA" -> "FDDA". Values of 655.36 and above give five
                // digits and are returned unchanged.
                hexValue = hexValue.Substring(4, 4);
            }
            return hexValue;
        }

        /// <summary>
        /// Decodes four hex digits as signed hundredths, e.g. "07D0" -&gt; 20.00 and "FDDA" -&gt;
        /// -5.50.
        /// </summary>
        private static float GetPBValues(string hexValue)
        {
            int value = Convert.ToInt16(hexValue, 16);
            if (value < -15111)
            { //-15111 entspricht -18,88 Grad, da niemals < -18 Grad kann im unterem Bereich -FFEF = -4097 = -8,97 Grad stecken
                // Reinterprets the same 16 bits as unsigned, e.g. "C000" -> -16384 -> 49152 ->
                // 491.52.
                value = (ushort)value;
            }
            return (float)value / 100;
        }

        //Berechne Checksumme
        private static string LaiChecksum(string stIn)
        {
            // Sums the character codes into a byte and returns them as two uppercase hex digits.
            // For example, "AB" gives 65+66 = 131 = "83".
            char[] chTest = stIn.ToCharArray();
            byte byReturn = 0;

            foreach (char chVal in chTest)
            {
                // Byte addition wraps modulo 256 in the default unchecked context. Convert.ToByte
                // throws for characters above 255.
                byReturn += Convert.ToByte(chVal);
            }

            byReturn &= 255;

            return byReturn.ToString("X2");
        }

        //Kryostat Werte einlesen
        private static KryoStatus ReadValuesHaake(ref Globalvars gv, ref Kryostat Sensor)
        {
            // Same flow as ReadValuesOut: a fixed text line is sent and the gathered reply is
            // never parsed. The method reports Error, and with TCP_IP the null port throws into
            // the catch.
            int iTimeout = 0;
            float[] dfVals = new float[10];
            string stTemp = "";
            SerialPort UartPort = null;

            //falls UART
            if (Sensor.Porttype == Porttype_t.UART)
            {
                UartPort = Sensor.GetSerialPort(gv);
                UartPort.NewLine = byNewLine;
            }

            KryoStatus iReturn = KryoStatus.Error;          //Return-Wert
            try
            {
                UartPort.NewLine = "\r";
                UartPort.ReadTimeout = giTimecout;
                for (int j = 0; j < 10; j++)
                    dfVals[j] = -1.0f;
                stTemp = UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();

                stTemp = "testbefehl";
                UartPort.WriteLine(stTemp);
                stTemp = "";
                do
                {
                    stTemp = stTemp + UartPort.ReadLine();
                    iTimeout++;
                } while ((stTemp.Length < 5) && iTimeout < giRetries);
            }
            catch
            {
                iReturn = KryoStatus.Error;
            }
            stTemp = null;
            dfVals = null;
            return iReturn;
        }

        //Kryostat im Array suchen
        public static int SearchKryo(Globalvars gv, string stName)
        {
            // Scans the first NO_OF_KRYO entries with no early exit, so the last matching name
            // wins. Returns -1 when none matches.
            int iReturn = -1;

            for (int i = 0; i < gv.NO_OF_KRYO; i++)
            {
                if ((gv.gKryo[i].stName) == stName)
                    iReturn = i;
            }

            return iReturn;
        }

        //freiens Kryostat im Array suchen
        public static int GetFreeKryo(Kryostat[] SensorArray, int iNoOfSenors)
        {
            // Walks backwards and overwrites on each match, so the lowest index with an empty name
            // is returned, or -1. A null name does not count as empty.
            int iReturn = -1;

            for (int i = (iNoOfSenors - 1); i >= 0; i--)
            {
                if ((SensorArray[i].stName) == "")
                    iReturn = i;
            }

            return iReturn;
        }

        /// <summary>
        /// Case-sensitive match on the enum names. Anything else gives none.
        /// </summary>
        public static Kryostat.KryoProtocol StringToProtocol(string stIn)
        {
            switch (stIn)
            {
                case "OUT_Namur":
                    return Kryostat.KryoProtocol.OUT_Namur;
                case "LAI":
                    return Kryostat.KryoProtocol.LAI;
                case "Haake":
                    return Kryostat.KryoProtocol.Haake;
                case "Huber_PB":
                    return Kryostat.KryoProtocol.Huber_PB;
                default:
                    return (Kryostat.KryoProtocol.none);
                
            }
        }

        /// <summary>
        /// Unknown text, including "Off", maps to Off.
        /// </summary>
        public static Kryostat.KryoMode StringToMode(string stIn)
        {
            switch (stIn)
            {
                case "Cooling":
                    return Kryostat.KryoMode.Cooling;
                case "Running":
                    return Kryostat.KryoMode.Running;
                default:
                    return (Kryostat.KryoMode.Off);
                
            }
        }

        /// <summary>
        /// Case-sensitive. Any other text yields NONE, which disables both transports.
        /// </summary>
        public static Kryostat.Porttype_t StringToType(string stIn)
        {
            switch (stIn)
            {
                case "TCP_IP":
                    return Kryostat.Porttype_t.TCP_IP;
                case "UART":
                    return Kryostat.Porttype_t.UART;
                default:
                    return (Kryostat.Porttype_t.NONE);
                
            }
        }

        /// <summary>
        /// Only the exact text "OK" gives OK. Everything else, LicenseError's name included, maps
        /// to Error.
        /// </summary>
        public static Kryostat.KryoStatus StringToState(string stIn)
        {
            if (stIn == "OK")
            {
                return Kryostat.KryoStatus.OK;
            }
            else
            {
                return Kryostat.KryoStatus.Error;
            }
        }

        //String in Byte-Array wandeln
        private static byte[] GetBytes(string str)
        {
            // Copies the raw UTF-16 code units in memory, two bytes per character and in platform
            // byte order, without any text encoding.
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        //Byte-Array in String wandeln
        private static String GetString(byte[] bytes)
        {
            // Reverses GetBytes. An odd-length array makes BlockCopy throw, because the char
            // buffer holds one byte fewer.
            char[] chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Snapshots only the persistent fields. The Kryostat(KryostatConfig) constructor reverses
        /// this, while temperatures, Mode and Status are not saved.
        /// </summary>
        public SerializedConfig GetConfig()
        {
            return new KryostatConfig(this);
        }
    }
}
