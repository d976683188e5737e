/*
 * Drives a serially attached stirrer controller through one polling cycle per call.
 * ReadStirrNanotec opens the port that ComLineExtensions.GetSerialPort returns for the sensor and
 * reads the device state. It then starts, switches or stops the drive according to flSetpoint and
 * bAlternating, reads the speed, optionally writes the setpoint, and reads it back before closing
 * the port. Each command helper writes one carriage-return terminated command, collects the reply
 * and hands it to a matching Analyze method, which updates Sensor.State and the speed fields. The
 * returned string is a log of the steps and raw replies.
 */
using System;
using System.IO.Ports;
using System.Linq;
using VeldaDor.Extensions;

namespace VeldaDor
{
    public static class Stirrer_Nanotec
    {
        /// <summary>
        /// Read timeout in milliseconds for each ReadLine; a reply that does not arrive in time
        /// throws TimeoutException.
        /// </summary>
        private const int giTimecout = 2000;
        /// <summary>
        /// Upper limit on ReadLine calls per command while the collected reply is shorter than 4
        /// characters.
        /// </summary>
        private const int giRetries = 5;
        /// <summary>
        /// Set as the port's NewLine, so ReadLine returns text up to a carriage return, the same
        /// terminator appended to every command.
        /// </summary>
        private const string byNewLine = "\r";

        public static String ReadStirrNanotec(ref Globalvars gv, ref Stirrer Sensor)
        {
            int iCount = 0;
            string stState = "";
            string stRetVal = "";
            // Obtained outside the try, so a failure here propagates to the caller instead of
            // setting Timeout.
            SerialPort UartPort = ComLineExtensions.GetSerialPort(Sensor, gv);
            try
            {
                UartPort.NewLine = byNewLine;

                try
                {
                    stRetVal += "Try to open Port\n";
                    UartPort.ReadTimeout = giTimecout;
                    UartPort.Open();
                    UartPort.ReadWaiting();
                    UartPort.DiscardInBuffer();
                    stRetVal += "Port Opened\n";
                }
                catch (Exception eOpen)
                {
                    // An open failure is only recorded and the cycle continues. Each command's own
                    // catch then receives the exception from using the closed port.
                    stRetVal += "Error Opening Port **************************\n";
                    stRetVal += eOpen.ToString();
                }
                    // The state from this reply selects which block below sends commands. Stop and
                    // start replies set only OK_Running or Timeout, never OK, and the third block
                    // needs a zero setpoint, so at most one block sends commands per call.
                    stState = ReadState(ref Sensor, ref iCount, UartPort);
                    stRetVal += stState + "\n";
                    // Already running: the drive is restarted only when the mode flag changed
                    // since the last cycle, with a stop before starting in the new mode.
                    if (Sensor.State == Stirrstate.OK_Running)
                    {
                        if (Sensor.flSetpoint != 0f)
                        {
                            if (Sensor.bAlternating)
                            {
                                if (Sensor.bAlternating != Sensor.bLastAlternating)
                                {
                                    stState = StopStirrer(ref Sensor, ref iCount, UartPort);
                                    stState = StartAlternating(ref Sensor, ref iCount, UartPort);
                                    stRetVal += stState + "\n";
                                    Sensor.bLastAlternating = Sensor.bAlternating;
                                }
                            }
                            else
                            {
                                if (Sensor.bAlternating != Sensor.bLastAlternating)
                                {
                                    stState = StopStirrer(ref Sensor, ref iCount, UartPort);
                                    stState = StartNormal(ref Sensor, ref iCount, UartPort);
                                    stRetVal += stState + "\n";
                                    Sensor.bLastAlternating = Sensor.bAlternating;
                                }
                            }
                        }
                    }
                    // Not running: the drive starts in the selected mode on every call, with a
                    // stop first only if the mode changed.
                    if (Sensor.State == Stirrstate.OK)
                    {
                        if (Sensor.flSetpoint != 0f)
                        {
                            if (Sensor.bAlternating)
                            {
                                if (Sensor.bAlternating != Sensor.bLastAlternating)
                                {
                                    StopStirrer(ref Sensor, ref iCount, UartPort);
                                }
                                stState = StartAlternating(ref Sensor, ref iCount, UartPort);
                                stRetVal += stState + "\n";
                                Sensor.bLastAlternating = Sensor.bAlternating;
                            }
                            else
                            {
                                if (Sensor.bAlternating != Sensor.bLastAlternating)
                                {
                                    StopStirrer(ref Sensor, ref iCount, UartPort);
                                }
                                stState = StartNormal(ref Sensor, ref iCount, UartPort);
                                stRetVal += stState + "\n";
                                Sensor.bLastAlternating = Sensor.bAlternating;
                            }
                        }
                    }
                    // A zero setpoint stops a running drive; State then comes from the second stop
                    // reply.
                    if (Sensor.State == Stirrstate.OK_Running)
                    {
                        if (Sensor.flSetpoint == 0f)
                        {
                            stState = StopStirrer(ref Sensor, ref iCount, UartPort);
                            stRetVal += stState + "\n";
                        }
                    }
                    // From here on each reply overwrites State, so after a normal cycle State
                    // reflects the final read-back rather than the start or stop result.
                    stState = ReadSpeed(ref Sensor, ref iCount, UartPort);
                    stRetVal += stState + "\n";
                    Sensor.flSetpointOut = Sensor.flSetpoint;
                    // stSource names another value as two dot-separated parts, so "A.B" calls
                    // GetValue("A", "B"). Text without a dot makes temp[1] throw, and the outer
                    // catch sets Timeout.
                    if (Sensor.SourceType == Fremdsensor.Outtype.Sensor)
                    {
                        Sensorfunctions fu = new Sensorfunctions(ref gv);
                        string[] temp = Sensor.stSource.Split('.');
                        float val = System.Convert.ToSingle(fu.GetValue(temp[0], temp[1]).Value);
                        Sensor.flSetpointOut = val;
                    }
                    // Convert.ToInt32 rounds halves to even: 100.5 becomes 100 and 101.5 becomes
                    // 102.
                    int iSetpoint = Convert.ToInt32(Sensor.flSetpointOut);
                    // The setpoint is written only when bWriteable is set, but it is read back
                    // either way.
                    if (Sensor.bWriteable)
                    {
                        stState = WriteSetpoint(ref Sensor, ref iCount, UartPort, iSetpoint);
                        stRetVal += stState + "\n";
                    }
                    stState = ReadSetpoint(ref Sensor, ref iCount, UartPort);
                    stRetVal += stState + "\n";
                try
                {
                    // Closes the port after a successful cycle; finally closes it again only if it
                    // is still open, such as after an exception above.
                    UartPort.Close();
                }
                catch (Exception e)
                {
                    stState += e.ToString();
                }
            }
            catch (Exception e)
            {
                stState += e.ToString();
                // Any exception not handled inside a helper, such as from the source lookup or a
                // conversion, marks the device as timed out.
                Sensor.State = Stirrstate.Timeout;
            }
            finally
            {
                try
                {
                    if (UartPort.IsOpen)
                    {
                        UartPort.Close();
                    }
                }
                catch (Exception eClose)
                {
                    stState += eClose.ToString();
                }
            }
            stState = null;
            return stRetVal;
        }

        /// <summary>
        /// Sends the same command as ReadSpeed, but AnalyzeSetpoint parses the reply into
        /// iSetpoint_real.
        /// </summary>
        private static string ReadSetpoint(ref Stirrer Sensor, ref int iCount, SerialPort UartPort)
        {
            string stResult = "#" + Sensor.iAddress.ToString() + "Zo" + "\r";
            try
            {
                iCount = 0;
                UartPort.ReadWaiting();
                // Pending input is dropped before writing, so the lines read afterwards are the
                // reply to this command.
                UartPort.DiscardInBuffer();
                UartPort.Write(stResult);
                stResult = "";
                // Reads lines until at least 4 characters are collected or giRetries lines have
                // been read; empty lines count as reads. A ReadLine timeout throws, and the catch
                // replaces everything collected with the exception text, which the analyzer then
                // receives instead of a reply.
                do
                {
                    stResult += UartPort.ReadLine();
                    iCount++;
                } while (stResult.Length < 4 && iCount < giRetries);
            }
            catch (Exception eG)
            {
                stResult = eG.ToString();
            }
            AnalyzeSetpoint(ref Sensor, stResult);
            return stResult;
        }
        private static string WriteSetpoint(ref Stirrer Sensor, ref int iCount, SerialPort UartPort, int iSetpoint)
        {
            // The value sent is iSetpoint × 200 / 30, rounded half to even: 100 gives 666.67 and
            // sends 667, and 30 sends 200. The Analyze methods apply the inverse factor 30 / 200,
            // which is 0.15.
            string stResult = "#" + Sensor.iAddress.ToString() + "o" + Math.Round((Convert.ToDouble(iSetpoint) * 200 / (6 * 5)), 0).ToString() + "\r";
            try
            {
                iCount = 0;
                UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                UartPort.Write(stResult);
                stResult = "";
                do
                {
                    stResult += UartPort.ReadLine();
                    iCount++;
                } while (stResult.Length < 4 && iCount < giRetries);
            }
            catch (Exception eG)
            {
                stResult = eG.ToString();
            }
            AnalyzeSetSetpoint(ref Sensor, stResult);
            return stResult;
        }
        private static string StartAlternating(ref Stirrer Sensor, ref int iCount, SerialPort UartPort)
        {
            // Each command is "#", the device address, a command code and a carriage return;
            // address 1 gives "#1(JA" followed by \r.
            string stResult = "#" + Sensor.iAddress.ToString() + "(JA" + "\r";
            try
            {
                iCount = 0;
                UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                UartPort.Write(stResult);
                stResult = "";
                do
                {
                    stResult += UartPort.ReadLine();
                    iCount++;
                } while (stResult.Length < 4 && iCount < giRetries);
            }
            catch (Exception eG)
            {
                stResult = eG.ToString();
            }
            AnalyzeAlternating(ref Sensor, stResult);
            return stResult;
        }
        private static string StartNormal(ref Stirrer Sensor, ref int iCount, SerialPort UartPort)
        {
            string stResult = "#" + Sensor.iAddress.ToString() + "A" + "\r";
            try
            {
                iCount = 0;
                UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                UartPort.Write(stResult);
                stResult = "";
                do
                {
                    stResult += UartPort.ReadLine();
                    iCount++;
                } while (stResult.Length < 4 && iCount < giRetries);
            }
            catch (Exception eG)
            {
                stResult = eG.ToString();
            }
            AnalyzeNormal(ref Sensor, stResult);
            return stResult;
        }
        /// <summary>
        /// AnalyzeVersion parses the reply and sets State from the code after '$'.
        /// </summary>
        private static string ReadState(ref Stirrer Sensor, ref int iCount, SerialPort UartPort)
        {
            string stResult = "#" + Sensor.iAddress.ToString() + "$" + "\r";
            try
            {
                iCount = 0;
                UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                UartPort.Write(stResult);
                stResult = "";
                do
                {
                    stResult += UartPort.ReadLine();
                    iCount++;
                } while (stResult.Length < 4 && iCount < giRetries);
            }
            catch (Exception eG)
            {
                stResult = eG.ToString();
            }
            AnalyzeVersion(ref Sensor, stResult);
            return stResult;
        }
        private static string ReadSpeed(ref Stirrer Sensor, ref int iCount, SerialPort UartPort)
        {
            string stResult = "#" + Sensor.iAddress.ToString() + "Zo" + "\r";
            try
            {
                iCount = 0;
                UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                UartPort.Write(stResult);
                stResult = "";
                do
                {
                    stResult += UartPort.ReadLine();
                    iCount++;
                } while (stResult.Length < 4 && iCount < giRetries);
            }
            catch (Exception eG)
            {
                stResult = eG.ToString();
            }
            AnalyzeSpeed(ref Sensor, stResult);
            return stResult;
        }
        /// <summary>
        /// Sends two commands in turn and checks each with AnalyzeStop; only the second reply is
        /// returned and decides State.
        /// </summary>
        private static string StopStirrer(ref Stirrer Sensor, ref int iCount, SerialPort UartPort)
        {
            string stResult = "#" + Sensor.iAddress.ToString() + "S" + "\r";
            try
            {
                iCount = 0;
                UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                UartPort.Write(stResult);
                stResult = "";
                do
                {
                    stResult += UartPort.ReadLine();
                    iCount++;
                } while (stResult.Length < 4 && iCount < giRetries);
            }
            catch (Exception eG)
            {
                stResult = eG.ToString();
            }
            AnalyzeStop(ref Sensor, stResult);
            stResult = "#" + Sensor.iAddress.ToString() + "(JS" + "\r";
            try
            {
                iCount = 0;
                UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                UartPort.Write(stResult);
                stResult = "";
                do
                {
                    stResult += UartPort.ReadLine();
                    iCount++;
                } while (stResult.Length < 4 && iCount < giRetries);
            }
            catch (Exception eG)
            {
                stResult = eG.ToString();
            }
            AnalyzeStop(ref Sensor, stResult);
            return stResult;
        }

        /// <summary>
        /// "1$161" splits into "1" and "161" and sets OK, while "1$160" sets OK_Running. Any other
        /// code after '$' leaves State unchanged, and a reply without '$' sets Timeout.
        /// </summary>
        private static void AnalyzeVersion(ref Stirrer Sensor, string stIn)
        {
            if (stIn.Contains('$'))
            {
                string[] vals = stIn.Split('$');
                if (vals[1] == "161")
                {
                    Sensor.State = Stirrstate.OK;
                }
                else if (vals[1] == "160")
                {
                    Sensor.State = Stirrstate.OK_Running;
                }
            }
            else
            {
                Sensor.State = Stirrstate.Timeout;
            }
        }
        private static void AnalyzeAlternating(ref Stirrer Sensor, string stIn)
        {
            // The comparison is exact against the whole collected reply.
            if (stIn == "1(JA+")//Ok Alternating
            {
                Sensor.State = Stirrstate.OK_Running;
            }
            else
            {
                Sensor.State = Stirrstate.Timeout;
            }
        }
        private static void AnalyzeNormal(ref Stirrer Sensor, string stIn)
        {
            if (stIn == "1A")//Ok normal
            {
                Sensor.State = Stirrstate.OK_Running;
            }
            else
            {
                Sensor.State = Stirrstate.Timeout;
            }
        }
        private static void AnalyzeStop(ref Stirrer Sensor, string stIn)
        {
            // Any of three exact replies counts as success, so the same method can check both
            // commands sent by StopStirrer.
            if (stIn == "1A=1" || stIn == "1(JS+" || stIn == "1S=1")//Ok no error
            {
                Sensor.State = Stirrstate.OK_Running;
            }
            else
            {
                Sensor.State = Stirrstate.Timeout;
            }
        }
        /// <summary>
        /// "1Zo667" splits on 'o' into "1Z" and "667", and 667 × 0.15 = 100.05 gives iActualSpeed
        /// 100. A number that fails to parse leaves dband at 0, so the speed becomes 0 while State
        /// is still OK.
        /// </summary>
        private static void AnalyzeSpeed(ref Stirrer Sensor, string stIn)
        {
            string[] vals = stIn.Split('o');
            if (vals[0] == "1Z")
            {

                double.TryParse(vals[1], out double dband);
                dband = dband * (6 * 5 / 200.0);
                Sensor.iActualSpeed = Convert.ToInt32(dband);
                Sensor.State = Stirrstate.OK;
            }
            else
            {
                
                Sensor.State = Stirrstate.Error;
                Sensor.iActualSpeed = 0;
            }
        }
        /// <summary>
        /// Expects "1", 'o' and the value: "1o667" stores 100 in iSetpoint_real, reversing the
        /// scaling applied in WriteSetpoint.
        /// </summary>
        private static void AnalyzeSetSetpoint(ref Stirrer Sensor, string stIn)
        {
            string[] vals = stIn.Split('o');
            if (vals[0] == "1")
            {

                double.TryParse(vals[1], out double dband);
                dband = dband * (6 * 5 / 200.0);
                Sensor.iSetpoint_real = Convert.ToInt32(dband);
                Sensor.State = Stirrstate.OK;
            }
            else
            {

                Sensor.State = Stirrstate.Error;
                Sensor.iActualSpeed = 0;
            }
        }

        /// <summary>
        /// Splitting on both 'Z' and 'o' turns "1Zo667" into "1", "" and "667", so the number sits
        /// at index 2. It goes to iSetpoint_real after the same 0.15 scaling.
        /// </summary>
        private static void AnalyzeSetpoint(ref Stirrer Sensor, string stIn)
        {
            string[] vals = stIn.Split('Z', 'o');
            if (vals[0] == "1")
            {

                double.TryParse(vals[2], out double dband);
                dband = dband * (6 * 5 / 200.0);
                Sensor.iSetpoint_real = Convert.ToInt32(dband);
                Sensor.State = Stirrstate.OK;
            }
            else
            {

                Sensor.State = Stirrstate.Error;
                Sensor.iActualSpeed = 0;
            }
        }

    }
}
