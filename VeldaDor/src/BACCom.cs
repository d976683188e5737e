/*
 * Holds the state of one device reached over a serial port and drives it through a line-based text
 * protocol. Each static command method sets the port's timeouts and line ending, reads and then
 * discards pending input, writes a command, and reads the reply. It scans the reply's tokens only
 * after the command's echo and writes parsed values into the BACCom passed by ref. ReadID and
 * ReadPressure call BAC_Unroute first and start their result from its outcome. The AnalyzeAnswer
 * helpers turn reply text into arrays, and GetFreeBACCom and FindBACCom search an array of
 * instances by stComPort.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Globalization;
using VeldaDor.Extensions;


using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace VeldaDor
{
    public class BACCom : IDisposable
    {
        #region Logging
        static ILog<BACCom> Log { get; } = LogProvider.GetLogger().GetService<ILog<BACCom>>();
        #endregion
        private bool disposed = false;
        /// <summary>
        /// Shared by all instances and reset by every constructor to a '.' decimal separator, so
        /// Convert.ToSingle and Convert.ToInt32 read device replies such as "1.25" the same way
        /// under any current culture.
        /// </summary>
        private static NumberFormatInfo info = new NumberFormatInfo();
        /// <summary>
        /// Used as both ReadTimeout and WriteTimeout, which SerialPort counts in milliseconds.
        /// </summary>
        const int giTimecout = 1500;
        /// <summary>
        /// Assigned to SerialPort.NewLine, so every WriteLine command ends in CR LF.
        /// </summary>
        const string byNewLine = "\r\n";



        public enum BACCOM_CMD
        {
            NOTIMP,
            ROUTE,
            ROUTEA,
            VERSION,
            RESET,
            DRUCK,
            SENDPRESSURE,
            GETPRESSURE,
            GETRESULT,
            GETCALPOINT,
            ZERO,
            GETID,
            SETSPAN,
            SETPOFFSET,
            GETREL,
            GETRAW,
            SETSMOOTH,
            GETCOUNT,
            RESCOUNT,
            HDRESET,
            SAMPLE,
            ADOUT,
            SS,
            PREFS,
            SETKP1,
            SETKP2,
            SETKP3,
            VERBOSE,
            QUIET,
            READSERIAL,
            SEARCH,
            SETID,
            SCAN,
            VALUES,
            INTERVALL,
            INITSCAN,
            BAUDRATE,
            TEMPLATE,
            SETHEAD,
        }

        public string stComPort;
        public string ComPort { get { return stComPort; } set { stComPort = value; } }

        public float dfPressure;

        public int iID;
        public string stSerial;
        public string stVersion;
        public bool bScanall;
        /// <summary>
        /// Always holds 16 entries, each filled by the constructor; Clone and Dispose loop over
        /// exactly 16.
        /// </summary>
        public Portdata[] Ports = new Portdata[16];

        public int iSearchpointer;
        public int iRoute;
        public int iErrorcounter;
        public int iRescancounter;
        public int iRescanpointer;
        public string stColPressure;


        public BACCom()
        {
            info.NumberDecimalSeparator = ".";
            info.NumberGroupSeparator = ",";

            stComPort = string.Empty;
            // NaN marks that no pressure has been parsed yet; ReadPressure only overwrites it
            // after a successful parse.
            dfPressure = float.NaN;

            iID = 0;
            stSerial = "";
            stVersion = "";

            for (int i = 0; i < 16; i++)
                Ports[i] = new Portdata();

            // -1 means no index, and for iRoute no port routed; BAC_Route sets iRoute to the port
            // number and BAC_Unroute resets it to -1.
            iSearchpointer = -1;
            iRescancounter = 0;
            iRescanpointer = 0;
            iRoute = -1;
            iErrorcounter = 0;
            bScanall = true;
            stColPressure = "0xffcc00";

        }

        #region IDisposable Support

        /// <summary>
        /// Finalizer path passes false, so only the disposed flag is set and neither the strings
        /// nor Ports are touched.
        /// </summary>
        ~BACCom()
        {
            Dispose(false);
        }


        // This method cleans up any managed resources associated
        // with this instance.
        public void Dispose()
        {
            Dispose(true);
            // The object has now been cleaned up.
            // Remove it from the Finalization queue
            // so it doesn't get called again.            
            GC.SuppressFinalize(this);
        }

        // Dispose() calls Dispose(true)
        private void Dispose(bool disposing)
        {
            // Guarded by the flag, so a second Dispose does nothing. Nulling stComPort means a
            // disposed instance no longer matches "" in GetFreeBACCom.
            if (!disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    stComPort = null;
                    stSerial = null;
                    stVersion = null;
                    stColPressure = null;

                    for (int i = 0; i < 16; i++)
                        Ports[i].Dispose();

                }
            }
            disposed = true;
        }

        #endregion




        /// <summary>
        /// Per-port record inside Ports; a new entry starts with iID -1, no error count and an
        /// empty sensor string.
        /// </summary>
        public class Portdata : IDisposable
        {
            private bool disposed = false;
            public int iID;
            public int iError;
            public string stSensor;
            public bool bBACPressure;


            public Portdata()
            {
                iID = -1;
                iError = 0;
                stSensor = "";
                bBACPressure = false;
            }



            #region IDisposable Support

            ~Portdata()
            {
                Dispose(false);
            }


            // This method cleans up any managed resources associated
            // with this instance.
            public void Dispose()
            {
                Dispose(true);
                // The object has now been cleaned up.
                // Remove it from the Finalization queue
                // so it doesn't get called again.            
                GC.SuppressFinalize(this);
            }

            // Dispose() calls Dispose(true)
            private void Dispose(bool disposing)
            {
                if (!disposed)
                {
                    // If disposing equals true, dispose all managed
                    // and unmanaged resources.
                    if (disposing)
                    {
                        stSensor = null;
                    }
                }
                disposed = true;
            }

            #endregion

            /// <summary>
            /// Copies the four fields into the existing Output object rather than replacing it, so
            /// Output must already be constructed.
            /// </summary>
            public static void Clone(Portdata Input, ref Portdata Output)
            {
                Output.bBACPressure = Input.bBACPressure;
                Output.iError = Input.iError;
                Output.iID = Input.iID;
                Output.stSensor = Input.stSensor;
            }
        }


        /// <summary>
        /// Fills an existing Output in place. Ports are copied field by field into Output's own
        /// Portdata objects, so the two instances do not share Portdata entries afterwards.
        /// </summary>
        public static void Clone(BACCom Input, ref BACCom Output)
        {
            Portdata vErgebnis = new Portdata();
            Counterbox vErgebnisCB = new Counterbox();

            for (int i = 0; i < 16; i++)
                Portdata.Clone(Input.Ports[i], ref Output.Ports[i]);

            Output.dfPressure = Input.dfPressure;
            Output.stComPort = Input.stComPort;
            Output.iID = Input.iID;
            Output.stSerial = Input.stSerial;
            Output.stVersion = Input.stVersion;
            Output.iRoute = Input.iRoute;
            Output.iSearchpointer = Input.iSearchpointer;
            Output.bScanall = Input.bScanall;
            Output.iErrorcounter = Input.iErrorcounter;
            Output.stColPressure = Input.stColPressure;
            Output.iRescanpointer = Input.iRescanpointer;
            Output.iRescancounter = Input.iRescancounter;
            vErgebnis.Dispose();
            vErgebnisCB.Dispose();
        }



        /// <summary>
        /// Returns false only if something outside the inner read throws. A failed read is logged
        /// and the last read value is parsed instead. iRoute becomes -1 only when a reply line
        /// contains "Command not found"; otherwise it keeps its value.
        /// </summary>
        public static bool BAC_Unroute(SerialPort UartPort, ref BACCom BACData)
        {
            bool bResult = true;

            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                UartPort.NewLine = byNewLine;

                // Pending input is read and then discarded, so the reply parsed below belongs to
                // the command written next and not to earlier traffic.
                string stReturn = UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();

                UartPort.WriteLine("###");

                try
                {
                    stReturn = UartPort.ReadLines();
                }
                catch (Exception ex) { Log.Warning("Unknown Exception thrown: ", ex); }

                string[] stTest = stReturn.Split('\n');

                int i = 0;
                foreach (string item in stTest)
                {
                    if (item.Contains("Command not found"))
                    {
                        BACData.iRoute = -1;
                    }
                    i++;
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Sends "#", then "ROUTE n", and succeeds only when a line after the echoed "ROUTE n"
        /// confirms the port as four uppercase hex digits. For port 10 the expected text is "Route
        /// Anschluss: 000A". If that line never appears, the method returns false and iRoute is
        /// unchanged.
        /// </summary>
        public static bool BAC_Route(SerialPort UartPort, ref BACCom BACData, int iPort)
        {
            bool bResult = false;

            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                UartPort.NewLine = byNewLine;
                string stReturn = UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();

                UartPort.WriteLine("#");

                try
                {
                    stReturn = UartPort.ReadLines();
                }
                catch (Exception ex) { Log.Warning("Unknown Exception thrown: ", ex); }

                // The reply to "#" is read and dropped; only the reply to the ROUTE command is
                // checked below.
                UartPort.WriteLine("ROUTE " + iPort);

                try
                {
                    stReturn = UartPort.ReadLines();
                }
                catch (Exception ex) { Log.Warning("Unknown Exception thrown: ", ex); }

                string[] stTest1 = stReturn.Split('\n');

                bool bSuccess = false;
                foreach (string item in stTest1)
                {
                    if (bSuccess)
                    {
                        if (item.Contains("Route Anschluss: " + string.Format("{0:X4}", iPort)))
                        {
                            BACData.iRoute = iPort;
                            bResult = true;
                        }
                    }
                    else if (item.Contains("ROUTE " + iPort))
                    {
                        bSuccess = true;
                    }
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Starts from BAC_Unroute's result and sets it to false only if parsing throws, for
        /// example when int.Parse fails or a value token is missing after its label.
        /// </summary>
        public static bool ReadID(SerialPort UartPort, ref BACCom BACData)
        {
            bool bResult = BAC_Unroute(UartPort, ref BACData);
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                UartPort.NewLine = byNewLine;
                string stReturn = UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();

                UartPort.WriteLine("VERSION");
                try
                {
                    stReturn = UartPort.ReadLines();
                }
                catch (Exception ex) { Log.Warning("Unknown Exception thrown: ", ex); }

                // Splitting on space, newline and ';' makes each label and its value separate
                // tokens, so a value is read as stTest[i + 1] right after the token holding its
                // label.
                string[] stTest = stReturn.Split(' ', '\n', ';');

                int i = 0;
                bool bSuccess = false;
                foreach (string item in stTest)
                {
                    if (bSuccess)
                    {
                        if (item.Contains("BACCom"))
                        {
                            int iTemp;
                            iTemp = int.Parse(stTest[i + 1]);
                            // iID changes and bScanall is set only when the reported number
                            // differs from the stored one; the same ID leaves bScanall as it was.
                            if (iTemp != BACData.iID)
                            {
                                BACData.iID = iTemp;
                                BACData.bScanall = true;
                            }
                        }
                        else
                        {
                            // Remove(0, 10) drops the ten characters of "SW-Version", so a token
                            // "SW-Version1.2" stores "1.2". The check is case-sensitive, so this
                            // token never matches the "VERSION" echo test.
                            if (item.Contains("SW-Version"))
                                BACData.stVersion = item.Remove(0, 10);
                            else if (item.Contains("SNR"))
                                BACData.stSerial = stTest[i + 1];
                        }
                    }
                    else if (item.Contains("VERSION"))
                        bSuccess = true;
                    i++;
                }
            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }



        /// <summary>
        /// Every parse error is swallowed, so the return value only reflects BAC_Unroute. A failed
        /// read leaves dfPressure at its previous value.
        /// </summary>
        public static bool ReadPressure(SerialPort UartPort, ref BACCom BACData)
        {
            bool bResult = BAC_Unroute(UartPort, ref BACData);
            try
            {
                UartPort.WriteTimeout = giTimecout;
                UartPort.ReadTimeout = giTimecout;
                UartPort.NewLine = byNewLine;
                string stReturn = UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();

                UartPort.WriteLine("DRUCK");
                try
                {
                    stReturn = UartPort.ReadLines();
                }
                catch { }
                string[] stTest = stReturn.Split(' ', '\n', ';');

                int i = 0;
                bool bSuccess = false;
                bool bPressure = false;
                foreach (string item in stTest)
                {
                    if (bSuccess)
                    {
                        // bPressure latches on the first token containing "Druck", and only a
                        // later "Zentrale:" token is taken as the label whose next token holds the
                        // value.
                        if (item.Contains("Druck"))
                        {
                            bPressure = true;
                        }
                        if (bPressure && item.Contains("Zentrale:"))
                        {
                            try
                            {
                                float iTemp = Convert.ToSingle(stTest[i + 1], info);
                                BACData.dfPressure = iTemp;
                            }
                            catch
                            {

                            }
                        }
                    }
                    else if (item.Contains("DRUCK"))
                        bSuccess = true;
                    i++;
                }
            }
            catch
            {

            }
            return bResult;
        }



        /// <summary>
        /// Only the text before the first ':' is used. It is split on single spaces, empty tokens
        /// from repeated spaces are skipped, and the last token is left out. For "12  34 56 OK:x"
        /// the tokens are 12, "", 34, 56, OK; the loop stops before OK and fills iResult[0..2] with
        /// 12, 34, 56. On a bad number or a too-small array it returns false, keeping the values
        /// already written. stIn must not be null.
        /// </summary>
        public static bool AnalyzeAnswerInt(string stIn, ref int[] iResult)
        {
            bool bResult = true;

            string[] stTest1 = stIn.Split(':');
            string[] stTest = stTest1[0].Split(' ');
            int iNumofElements = stTest.Length;
            try
            {
                for (int i = 0, j = 0; i < iNumofElements - 1; i++)  //reihenfolge dringend beachten
                {
                    if (stTest[i] != "")
                        iResult[j++] = Convert.ToInt32(stTest[i], info);
                }
            }
            catch (Exception ex)
            {

                bResult = false;
                Log.Information("AnalyzeAnswerInt bResult false", ex);
            }
            return bResult;
        }

        /// <summary>
        /// Same split as AnalyzeAnswerInt, but tokens are stored at their own index and empty
        /// tokens are not skipped. So "1.5  2" fails on the empty token after storing 1.5. "1.5
        /// 2.25 x:" yields 1.5 and 2.25.
        /// </summary>
        public static bool AnalyzeAnswerFloat(string stIn, ref float[] fResult)
        {
            bool bResult = true;

            string[] stTest1 = stIn.Split(':');
            string[] stTest = stTest1[0].Split(' ');
            int iNumofElements = stTest.Length;
            try
            {
                for (int i = 0; i < iNumofElements - 1; i++)  //reihenfolge dringend beachten
                {
                    fResult[i] = Convert.ToSingle(stTest[i], info);
                }
            }
            catch (Exception ex)
            {

                bResult = false;
                Log.Information("AnalyzeAnswerFloat bResult false", ex);
            }
            return bResult;
        }

        /// <summary>
        /// Copies every token before the first ':', including the last one and any empty ones. It
        /// returns false if stResult is shorter than the token count, with the earlier entries
        /// already filled.
        /// </summary>
        public static bool AnalyzeAnswerString(string stIn, ref string[] stResult)
        {
            bool bResult = true;

            string[] stTest1 = stIn.Split(':');
            string[] stTest = stTest1[0].Split(' ');
            int iNumofElements = stTest.Length;

            try
            {
                for (int i = 0; i < iNumofElements; i++)
                {
                    stResult[i] = stTest[i];
                }
            }
            catch (Exception ex)
            {

                bResult = false;
                Log.Information("AnalyzeAnswerString bResult false", ex);
            }

            return bResult;
        }


        /// <summary>
        /// The loop goes downwards, so the lowest free index is returned, or minus one if none is
        /// free.
        /// </summary>
        public static int GetFreeBACCom(BACCom[] BACComdata, int iNoOfBACCom)
        {
            int iResult = -1;
            // A free slot is one whose stComPort equals "", the constructor's value. iNoOfBACCom
            // must not exceed the array length.
            for (int i = iNoOfBACCom - 1; i >= 0; i--)
            {
                if (BACComdata[i].stComPort == "")
                {
                    iResult = i;
                }
            }
            return iResult;
        }

        /// <summary>
        /// With no break, the highest matching index wins. If slots 1 and 3 both hold the port, the
        /// result is 3; if none match, it is -1.
        /// </summary>
        public static int FindBACCom(BACCom[] BACComdata, int iNoOfBACCom, string stPort)
        {
            int iResult = -1;
            for (int i = 0; i < iNoOfBACCom; i++)
            {
                if (BACComdata[i].stComPort == stPort)
                {
                    iResult = i;
                }
            }
            return iResult;
        }
    }

}
