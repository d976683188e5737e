/*
 * Talks to a stirrer over a serial port with comma-separated text commands that start with the
 * device address and end in a carriage return, and stores the replies in the shared Stirrer
 * object. ReadStirrCAT opens the port and sends each command in turn. It gathers the reply lines
 * into one comma-joined string and hands that string to an Analyze method. Each Analyze method
 * finds the reply by the device address, fills the matching fields and overwrites State, so the
 * order of the calls decides the final state. Serial errors inside each command are swallowed, so
 * a missing reply shows up as Error and not as an exception.
 */
using System;
using VeldaDor.Extensions;

namespace VeldaDor
{
    public static class Stirrer_CAT
    {

        /// <summary>
        /// Read timeout in milliseconds for each ReadLine; together with giRetries one command can
        /// wait about 5 × 2000 ms = 10 s.
        /// </summary>
        private const int giTimecout = 2000;
        /// <summary>
        /// Largest number of ReadLine calls per command; reading stops sooner once the joined reply
        /// reaches 12 characters.
        /// </summary>
        private const int giRetries = 5;
        private const string byNewLine = "\r\n";

        /// <summary>
        /// Runs a full cycle in a fixed order: optional WSM command, version, speed, optional
        /// setpoint write, then setpoint read. The last reply parsed decides Sensor.State, so the
        /// read-back check at the end overrides earlier results; a stirrer that was Off stays Off.
        /// </summary>
        public static void ReadStirrCAT(ref Globalvars gv, ref Stirrer Sensor)
        {
            string stTemp = "";
            // Taken before any analysis because every Analyze call overwrites State; it is used at
            // the end to put Off back.
            bool bOff = (Sensor.State == Stirrstate.Off);
			System.IO.Ports.SerialPort M_Port = Sensor.GetSerialPort(gv);

			try
            {
                M_Port.NewLine = byNewLine;

                // Open failures are ignored here; each command's own catch then swallows its write
                // error, the Analyze methods get an empty reply, and State becomes Error.
                try
                {
                    // Reply lines are cut at a bare carriage return, which matches the terminator
                    // used on the commands; this replaces the value set just above.
                    M_Port.NewLine = "\r";

                    M_Port.ReadTimeout = giTimecout;
                    M_Port.Open();
                    M_Port.ReadWaiting();    //buffer leeren
                    M_Port.DiscardInBuffer(); //buffer leeren

                }
                catch
                {
                }


                //Normalbetrieb
                if (Sensor.State != Stirrstate.Off)
                {

                    //Get Commands
                    try
                    {
                        stTemp = Sensor.iAddress.ToString() + ",WSM,1" + "\r";

                        // ReadLine drops the "\r", so a comma is added after each line to build
                        // one list; two lines "A" and "B" give "A,B,". A read timeout leaves the
                        // lines already read in stTemp for the analysis.
                        int iTry = 0;
                        M_Port.Write(stTemp);
                        stTemp = "";
                        do
                        {
                            stTemp += M_Port.ReadLine();
                            stTemp += ",";
                            iTry++;

                        } while ((stTemp.Length < 12) && (iTry < giRetries));
                    }
                    catch
                    {

                    }
                    // A WSM reply is checked only for the echoed address; the version request
                    // right after overwrites State again.
                    AnalyzeCommand(ref Sensor, stTemp);
                }
                //Get Version
                stTemp = Sensor.iAddress.ToString() + ",RTY,1" + "\r";
                try
                {
                    int iTry = 0;
                    M_Port.ReadWaiting();    //buffer leeren
                    M_Port.DiscardInBuffer(); //buffer leeren
                    M_Port.Write(stTemp);
                    stTemp = "";
                    do
                    {
                        stTemp += M_Port.ReadLine();
                        stTemp += ",";
                        iTry++;

                    } while ((stTemp.Length < 12) && (iTry < giRetries));
                }
                catch
                {

                }
                AnalyzeVersion(ref Sensor, stTemp);

                //Get actual speed
                stTemp = Sensor.iAddress.ToString() + ",RAC,1" + "\r";
                try
                {
                    int iTry = 0;
                    M_Port.ReadWaiting();    //buffer leeren
                    M_Port.DiscardInBuffer(); //buffer leeren
                    M_Port.Write(stTemp);
                    stTemp = "";
                    do
                    {
                        stTemp += M_Port.ReadLine();
                        stTemp += ",";
                        iTry++;

                    } while ((stTemp.Length < 12) && (iTry < giRetries));
                }
                catch
                {

                }
                AnalyzeSpeed(ref Sensor, stTemp);

				//Set Setpoint
				Sensor.flSetpointOut = Sensor.flSetpoint;
				// When the setpoint comes from another sensor, stSource is split at '.' and its
				// first two parts pick that sensor's value. A source without a dot throws at
				// stStrings[1], and the outer catch turns that into Timeout.
				if (Sensor.SourceType == Fremdsensor.Outtype.Sensor)
				{
					Sensorfunctions sens = new Sensorfunctions(ref gv);				
					string[] stStrings = Sensor.stSource.Split('.');
					float flWert = Convert.ToSingle(sens.GetValue(stStrings[0], stStrings[1]).Value);
					Sensor.flSetpointOut = flWert;
				}
					
				// Rounds to the nearest integer with ties going to even (12.5 → 12, 13.5 → 14);
				// the same number is sent and later compared with the read-back.
				int iTempSetpoint_write = Convert.ToInt32(Sensor.flSetpointOut);
                // A stirrer that is not writable gets no WSE, but its read-back setpoint is still
                // compared with the computed value below.
                if (Sensor.bWriteable)
                {
                    stTemp = Sensor.iAddress.ToString() + ",WSE," + iTempSetpoint_write.ToString() + "\r";
                    try
                    {
                        int iTry = 0;
                        M_Port.ReadWaiting();    //buffer leeren
                        M_Port.DiscardInBuffer(); //buffer leeren
                        M_Port.Write(stTemp);
                        stTemp = "";
                        do
                        {
                            stTemp += M_Port.ReadLine();
                            stTemp += ",";
                            iTry++;

                        } while ((stTemp.Length < 12) && (iTry < giRetries));
                    }
                    catch
                    {

                    }
                    AnalyzeCommand(ref Sensor, stTemp);
                }
                //Get Setpoint
                stTemp = Sensor.iAddress.ToString() + ",RSE,1" + "\r";
                try
                {
                    int iTry = 0;
                    M_Port.ReadWaiting();    //buffer leeren
                    M_Port.DiscardInBuffer(); //buffer leeren
                    M_Port.Write(stTemp);
                    stTemp = "";
                    do
                    {
                        stTemp += M_Port.ReadLine();
                        stTemp += ",";
                        iTry++;

                    } while ((stTemp.Length < 12) && (iTry < giRetries));
                }
                catch
                {

                }
                // The port is closed before the last reply is parsed, and errors on close are
                // ignored.
                try
                {
                    M_Port.Close();
                }
                catch
                {

                }
                AnalyzeSetpoint(ref Sensor, stTemp);
                // This overrides the OK that AnalyzeSetpoint may have set; for example, writing
                // 300 while the device reports 250 gives Error. A failed parse leaves
                // iSetpoint_real at 0, so any nonzero setpoint also ends up as Error.
                if (iTempSetpoint_write != Sensor.iSetpoint_real)
                {
                    //Falscher vorgabewert, Warte auf das Ändern.
                    Sensor.State = Stirrstate.Error;
                }
            }
            catch
            {
                // Reached by errors outside the per-command catches, such as the sensor-source
                // lookup or a failing Analyze call.
                Sensor.State = Stirrstate.Timeout;
                try { M_Port.Close(); } catch { }
            }
            if (bOff)
            {
                // A stirrer that was Off is reported as Off whatever the replies said.
                Sensor.State = Stirrstate.Off;
            }
        }



        /// <summary>
        /// Splits on both commas and carriage returns, then scans from index 1 so that stTemp[iA -
        /// 1] always exists. The scan stops where a field is "HS" or the next field is "OK", or at
        /// Length - 5. For "1,HS,OK,a,b,c,d," the scan stops at iA = 1 and address "1" is read.
        /// That gives hardware "a", software "b" and serial "d" at offsets +2, +3 and +5.
        /// </summary>
        private static void AnalyzeVersion(ref Stirrer Sensor, string stIn)
        {        
            string[] stTemp = stIn.Split(',', (char)13);
            if (stTemp.Length >= 7)
            {
                int iA = 0;
                do {iA++; } while ((iA < stTemp.Length - 5) && ((stTemp[iA] != "HS") && (stTemp[iA + 1] != "OK")));

                if ((iA + 5) <= stTemp.Length)
                {
                    int iTemp = -1;
                    if ((Int32.TryParse(stTemp[iA - 1], out iTemp)) && (iTemp == Sensor.iAddress))
                    {
                        Sensor.stHwVersion = stTemp[iA + 2];
                        Sensor.stSwVersion = stTemp[iA + 3];
                        Sensor.stSerial = stTemp[iA + 5];
                        Sensor.State = Stirrstate.OK;
                    }
                    else
                    {
                        Sensor.State = Stirrstate.Error;
                        Sensor.stHwVersion = "Error";
                        Sensor.stSwVersion = "Error";
                        Sensor.stSerial = "Error";                       
                    }
                }
                else
                {
                    Sensor.State = Stirrstate.Error;
                    Sensor.stHwVersion = "Error";
                    Sensor.stSwVersion = "Error";
                    Sensor.stSerial = "Error";
                }
            }
            else
            {
                Sensor.State = Stirrstate.Error;
                Sensor.stHwVersion = "Error";
                Sensor.stSwVersion = "Error";
                Sensor.stSerial = "Error";
            }
        }

        /// <summary>
        /// Sets only State: OK when the field just before the found marker parses as this stirrer's
        /// address, otherwise Error.
        /// </summary>
        private static void AnalyzeCommand(ref Stirrer Sensor, string stIn)
        {
            string[] stTemp = stIn.Split(',', (char)13);
            if (stTemp.Length >= 3)
            {
                int iA = 0;
                do { iA++; } while ((iA < stTemp.Length - 2) && ((stTemp[iA] != "HS") && (stTemp[iA + 1] != "OK")));

                if ((iA + 1) <= stTemp.Length)
                {
                    int iTemp = -1;
                    if ((Int32.TryParse(stTemp[iA - 1], out iTemp)) && (iTemp == Sensor.iAddress))
                    {
                        Sensor.State = Stirrstate.OK;
                    }
                    else
                    {
                        Sensor.State = Stirrstate.Error;
                    }
                }
                else
                {
                    Sensor.State = Stirrstate.Error;
                }
            }
            else
            {
                Sensor.State = Stirrstate.Error;
            }
        }


        /// <summary>
        /// Works the same way as AnalyzeCommand, but also reads the field two places after the
        /// marker into iActualSpeed. If that field does not parse, TryParse stores 0 while State
        /// still becomes OK.
        /// </summary>
        private static void AnalyzeSpeed(ref Stirrer Sensor, string stIn)
        {
            string[] stTemp = stIn.Split(',', (char)13);
            if (stTemp.Length >= 4)
            {
                int iA = 0;
                do { iA++; } while ((iA < stTemp.Length - 3) && ((stTemp[iA] != "HS") && (stTemp[iA + 1] != "OK")));

                if ((iA + 2) <= stTemp.Length)
                {
                    int iTemp = -1;
                    if ((Int32.TryParse(stTemp[iA - 1], out iTemp)) && (iTemp == Sensor.iAddress))
                    {
                        Int32.TryParse(stTemp[iA + 2], out Sensor.iActualSpeed);
                        Sensor.State = Stirrstate.OK;
                    }
                    else
                    {
                        Sensor.State = Stirrstate.Error;
                        Sensor.iActualSpeed = 0;
                    }
                }
                else
                {
                    Sensor.State = Stirrstate.Error;
                    Sensor.iActualSpeed = 0;
                }
            }
            else
            {
                Sensor.State = Stirrstate.Error;
                Sensor.iActualSpeed = 0;
            }
        }

        /// <summary>
        /// Reads the device's setpoint two fields after the marker into iSetpoint_real, which
        /// ReadStirrCAT compares with the written value. Every failure path stores 0 there.
        /// </summary>
        private static void AnalyzeSetpoint(ref Stirrer Sensor, string stIn)
        {
            string[] stTemp = stIn.Split(',', (char)13);
            if (stTemp.Length >= 4)
            {
                int iA = 0;
                do { iA++; } while ((iA < stTemp.Length - 3) && ((stTemp[iA] != "HS") && (stTemp[iA + 1] != "OK")));

                if ((iA + 2) <= stTemp.Length)
                {
                    int iTemp = -1;
                    if ((Int32.TryParse(stTemp[iA - 1], out iTemp)) && (iTemp == Sensor.iAddress))
                    {
                        Int32.TryParse(stTemp[iA + 2], out Sensor.iSetpoint_real);
                        Sensor.State = Stirrstate.OK;
                    }
                    else
                    {
                        Sensor.State = Stirrstate.Error;
                        Sensor.iSetpoint_real = 0;
                    }
                }
                else
                {
                    Sensor.State = Stirrstate.Error;
                    Sensor.iSetpoint_real = 0;
                }
            }
            else
            {
                Sensor.State = Stirrstate.Error;
                Sensor.iSetpoint_real = 0;
            }
        }
    }
}
