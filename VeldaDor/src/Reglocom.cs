/*
 * Drives the pumps over a serial line using a text protocol. Each command is the 1-based head
 * number, then a command letter and optional digits, ended by the port's NewLine. Most replies are
 * a single character, where '*' accepts and '#' rejects. readReglo is the entry point for one
 * unit: it opens the port and refreshes sensor-driven setpoints. For each head whose wanted state
 * differs from the last applied one, it switches the mode, writes speed or flow, sets the
 * direction, starts or stops the pump and reads the value back. The cache on each head
 * (flOldSetpoint, oldPumpDir, oldPumpDirSet, oldTransportmode) decides what gets sent again, and
 * most failures return false or -1 instead of throwing.
 */
using System;
using System.IO.Ports;
using VeldaDor;

namespace VeldaDor
{

    public static class Reglocom
    {
        public enum RegloCommands
        {
            StartPump = 0x48, // H as hex
            StopPump = 0x49, // I as hex
            Dir_CW = 0x4A, // J as hex
            Dir_CCW = 0x4B, // K as hex
            ExternalControl = 0x42, // B as hex
            InternalControl = 0x41, // A as hex
            RPM_Mode = 0x4C, // L as hex
            FlowMode = 0x4D, // M as hex
            Versions = 0x23, // # as hex
            Speed = 0x53, // S as hex
            FlowRate = 0x66, // f as hex
            ChangeMultimode = 0x7E, // ~ as hex
            State = 0x45 // E as hex 
        }

        public enum InputResponse
        {
            CorrectInput = 0x2A, // * as hex
            IncorrectInput = 0x23 // # as hex
        }

        public enum ModeResponse
        {
           Running= 0x2B, // + as hex
           Idle= 0x2D // - as hex 
        }

        /// <summary>
        /// WriteLine appends this to every command, and ReadLine expects it as the reply
        /// terminator, once readReglo has set it on the port.
        /// </summary>
        private const string byNewLine = "\r";
        /// <summary>
        /// In milliseconds. A reply that does not arrive in time makes ReadChar or ReadLine throw
        /// TimeoutException, which the callers turn into false or -1.
        /// </summary>
        private const int giTimeout = 1000;
        private const int giRetries = 5;

        /// <summary>
        /// Sensor is passed by ref and changed in place. An exception that escapes the per-step
        /// catches, such as a port that will not open or an stSource without a dot, sets Mainstate
        /// to Error. It also closes the port, so the next call reopens and reconfigures it.
        /// </summary>
        public static void readReglo(ref Reglo_icc Sensor, Globalvars gv)
        {
            SerialPort UartPort = Sensor.GetSerialPort(gv);
            try
            {
                // NewLine and the timeouts are set only when the port is opened here. A port that
                // is already open keeps whatever settings it has.
                if (!UartPort.IsOpen)
                {
                    UartPort.NewLine = byNewLine;
                    UartPort.ReadTimeout = giTimeout;
                    UartPort.WriteTimeout = giTimeout;
                    UartPort.Open();
                }

                for (int i = 0; i < 4; i++)
                {
                    // A head with a Sensor source takes its setpoint from a live value. stSource
                    // is split at '.' and its first two parts are passed to GetValue, so stSource
                    // must contain at least one dot. Example: "Tank.Level" calls GetValue("Tank",
                    // "Level").
                    if (Sensor.MultiFeed[i].Sourcetype == Reglohead.Outtype.Sensor)
                    {
                        using(Sensorfunctions func = new Sensorfunctions(ref gv))
                        {
                            string[] stemp = Sensor.MultiFeed[i].stSource.Split('.');
                            Sensor.MultiFeed[i].Setpoint = Convert.ToSingle(func.GetValue(stemp[0], stemp[1]).Value);
                        }
                    }

                    // Nothing is sent for an unchanged head. SetMultimode goes out before every
                    // changed head, not once per pass. The cache is updated only when the set step
                    // reports success, so a failed write is tried again on the next call. A head
                    // whose Transportmode is undefined gets only the multimode command.
                    if (CheckForChanges(Sensor.MultiFeed[i]))
                    {                        
                        SetMultimode(ref Sensor, gv, UartPort);
                        switch (Sensor.MultiFeed[i].Transportmode)
                        {
                            case Reglohead.Mode.flow:
                                if (SetFlow(ref Sensor, gv, UartPort, i))
                                {
                                    ReadFlow(ref Sensor, gv, UartPort, i);
                                    UpdateReglohead(ref Sensor.MultiFeed[i]);
                                }
                                break;

                            case Reglohead.Mode.rpm:
                                if (SetRPM(ref Sensor, gv, UartPort, i))
                                {
                                    readRPM(ref Sensor, gv, UartPort, i);
                                    UpdateReglohead(ref Sensor.MultiFeed[i]);
                                }
                                break;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                Sensor.Mainstate = Reglo_icc.Main_Status.Error;
                try { UartPort.Close(); } catch { }
            }
        }
        /// <summary>
        /// Asks head iHead + 1 for its run state and reads a one-character reply: '+' means
        /// running, '-' means idle and anything else means error. A timeout or port error returns
        /// false and leaves both states unchanged.
        /// </summary>
        public static bool readState(ref Reglo_icc Sensor, Globalvars gv, SerialPort serialPort, int iHead)
        {
            try
            {
                SendCommand(((iHead + 1).ToString() + (char)RegloCommands.State), serialPort);
                char cType = GetCharResponse(serialPort);

                switch (cType)
                {
                    case '+':
                        Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.running;
                        Sensor.Mainstate = Reglo_icc.Main_Status.OK;
                        return true;
                        
                    case '-':
                        Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.idle;
                        Sensor.Mainstate = Reglo_icc.Main_Status.OK;
                        return true;

                    default:
                        Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.error;
                        Sensor.Mainstate = Reglo_icc.Main_Status.Error;
                        return false;
                }

            }
            catch
            {
                return false;
            }
        }
        public static bool readVersion(ref Reglo_icc Sensor, Globalvars gv, SerialPort serialPort) { return true; }
        /// <summary>
        /// Reads the speed setpoint back into Setpoint_real, where -1 marks a failed read or parse.
        /// Returns true only when the value read is 0, meaning the head is idle. A running head
        /// also returns false, and readReglo ignores the result.
        /// </summary>
        public static bool readRPM(ref Reglo_icc Sensor, Globalvars gv, SerialPort serialPort, int iHead)
        {
            Sensor.MultiFeed[iHead].Setpoint_real = ReadRpmSpeed(serialPort, iHead); //aktuellen Sollwert einlesen

            if (Sensor.MultiFeed[iHead].Setpoint_real != -1)
            {
                if (Sensor.MultiFeed[iHead].Setpoint_real == 0)
                {
                    Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.idle;
                    Sensor.Mainstate = Reglo_icc.Main_Status.OK;
                    return true;
                }
                Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.running;
                Sensor.Mainstate = Reglo_icc.Main_Status.OK;
                return false;
            }
            Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.error; //Fehler
            Sensor.Mainstate = Reglo_icc.Main_Status.Error;
            return false;
        }
        /// <summary>
        /// Returns true when the head was stopped on purpose (not writable, or setpoint 0), or when
        /// the speed was written and the pump started. Returns false when the mode switch or speed
        /// write is rejected, or when a negative setpoint is not allowed to reverse. Example:
        /// Setpoint -20 with bReverse writes speed 20 and then applies PumpDir as configured.
        /// Without bReverse the head is stopped and false is returned, so readReglo skips the
        /// readback and the cache update.
        /// </summary>
        public static bool SetRPM(ref Reglo_icc Sensor, Globalvars gv, SerialPort serialPort, int iHead)
        {
            if (Sensor.MultiFeed[iHead].bWriteable)
            {
                if (WriteRPMMode(serialPort, iHead))
                {
                    if (Sensor.MultiFeed[iHead].Setpoint > 0)
                    {
                        if (WriteRpmSpeed(serialPort, iHead, Sensor.MultiFeed[iHead].Setpoint))
                        {
                            // The direction is applied after the speed is accepted and before the
                            // start command. SetPumpDirection throws for an undefined PumpDir, and
                            // since SetRPM has no catch, this reaches the catch in readReglo.
                            SetPumpDirection(ref Sensor.MultiFeed[iHead], serialPort, iHead);
                            StartPump(serialPort, iHead);
                            return true;
                        }
                        return false;
                    }
                    if (Sensor.MultiFeed[iHead].Setpoint < 0)
                    {
                        if (Sensor.MultiFeed[iHead].bReverse)
                        {
                            if (WriteRpmSpeed(serialPort, iHead, Sensor.MultiFeed[iHead].Setpoint * -1))
                            {
                                SetPumpDirection(ref Sensor.MultiFeed[iHead], serialPort, iHead);
                                StartPump(serialPort, iHead);
                                return true;
                            }
                            return false;
                        }
                        else
                        {
                            StopPump(ref Sensor.MultiFeed[iHead],serialPort, iHead);
                        }
                    }
                    else
                    {
                        StopPump(ref Sensor.MultiFeed[iHead],serialPort, iHead);
                        return true;
                    }

                }
            }
            else
            {
                StopPump(ref Sensor.MultiFeed[iHead],serialPort, iHead);
                return true;
            }
            return false;
        } 
        /// <summary>
        /// Passes the call to CWPump or CCWPump, which send nothing when oldPumpDir already
        /// matches.
        /// </summary>
        private static void SetPumpDirection(ref Reglohead reglohead, SerialPort serialPort, int iHead)
        {
            switch (reglohead.PumpDir)
            {
                case Reglohead.Direction.CW:
                    CWPump(ref reglohead, serialPort, iHead);
                    break;

                case Reglohead.Direction.CCW:
                    CCWPump(ref reglohead, serialPort, iHead);
                    break;

                default: throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Evaluates the reading the same way readRPM does, but for the flow setpoint, decoded by
        /// ConvertStringE.
        /// </summary>
        public static bool ReadFlow(ref Reglo_icc Sensor, Globalvars gv, SerialPort UartPort, int iHead)
        {
            Sensor.MultiFeed[iHead].Setpoint_real = ReadFlowSpeed(UartPort , iHead); //aktuellen Sollwert einlesen

            if (Sensor.MultiFeed[iHead].Setpoint_real != -1)
            {
                if (Sensor.MultiFeed[iHead].Setpoint_real == 0)
                {
                    Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.idle;
                    Sensor.Mainstate = Reglo_icc.Main_Status.OK;
                    return true;
                }
                Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.running;
                Sensor.Mainstate = Reglo_icc.Main_Status.OK;
                return false;
            }
            Sensor.MultiFeed[iHead].Headstate = Reglohead.Head_Status.error;//Fehler
            Sensor.Mainstate = Reglo_icc.Main_Status.Error;
            return false;
        }
        /// <summary>
        /// Chooses the physical direction from PumpDir and the sign of Setpoint. A positive
        /// setpoint keeps PumpDir. A negative one, allowed only with bReverse, uses the opposite
        /// direction and writes the magnitude. Example: PumpDir CW with Setpoint -5 sends CCW, then
        /// flow 5, then start. A setpoint of 0, a disallowed negative, an undefined PumpDir, a head
        /// that is not writable or any rejected write all end in false.
        /// </summary>
        public static bool SetFlow(ref Reglo_icc Sensor, Globalvars gv, SerialPort serialPort, int iHead)
        {
            if (Sensor.MultiFeed[iHead].bWriteable)
            {
                if (WriteFlowMode(serialPort, iHead))
                {
                    if ((Sensor.MultiFeed[iHead].Setpoint == 0) || ((Sensor.MultiFeed[iHead].Setpoint < 0) && (!Sensor.MultiFeed[iHead].bReverse)))
                    {
                        StopPump(ref Sensor.MultiFeed[iHead],serialPort, iHead);
                    }
                    else if ((Sensor.MultiFeed[iHead].PumpDir == Reglohead.Direction.CW) && (Sensor.MultiFeed[iHead].Setpoint > 0))
                    {
                        // For a positive setpoint the flow is written first. The direction command
                        // follows only after the flow is accepted, and only when the cached
                        // direction differs.
                        if (WriteFlow(serialPort, iHead, Sensor.MultiFeed[iHead].Setpoint))
                        {
                            if (Sensor.MultiFeed[iHead].oldPumpDir != Reglohead.Direction.CW)
                            {
                                CWPump(ref Sensor.MultiFeed[iHead], serialPort, iHead);
                                Sensor.MultiFeed[iHead].oldPumpDir = Reglohead.Direction.CW;
                            }
                            StartPump(serialPort,iHead);
                            return true;
                        }
                    }
                    else if ((Sensor.MultiFeed[iHead].PumpDir == Reglohead.Direction.CCW) && (Sensor.MultiFeed[iHead].Setpoint > 0))
                    {
                        if (WriteFlow(serialPort, iHead, Sensor.MultiFeed[iHead].Setpoint))
                        {
                            if (Sensor.MultiFeed[iHead].oldPumpDir != Reglohead.Direction.CCW)
                            {
                                CCWPump(ref Sensor.MultiFeed[iHead], serialPort, iHead);
                                Sensor.MultiFeed[iHead].oldPumpDir = Reglohead.Direction.CCW;
                            }
                            StartPump(serialPort, iHead);
                            return true;
                        }
                    }
                    else if ((Sensor.MultiFeed[iHead].PumpDir == Reglohead.Direction.CW) && (Sensor.MultiFeed[iHead].Setpoint < 0))
                    {
                        // For a reversed setpoint the direction is switched before the flow
                        // magnitude is written.
                        if (Sensor.MultiFeed[iHead].oldPumpDir != Reglohead.Direction.CCW)
                        {
                            CCWPump(ref Sensor.MultiFeed[iHead], serialPort, iHead);
                            Sensor.MultiFeed[iHead].oldPumpDir = Reglohead.Direction.CCW;
                        }
                        if (WriteFlow(serialPort, iHead, Sensor.MultiFeed[iHead].Setpoint * -1))
                        {
                            StartPump(serialPort, iHead);
                            return true;
                        }

                    }
                    else if ((Sensor.MultiFeed[iHead].PumpDir == Reglohead.Direction.CCW) && (Sensor.MultiFeed[iHead].Setpoint < 0))
                    {
                        if (Sensor.MultiFeed[iHead].oldPumpDir != Reglohead.Direction.CW)
                        {
                            CWPump(ref Sensor.MultiFeed[iHead], serialPort, iHead);
                            Sensor.MultiFeed[iHead].oldPumpDir = Reglohead.Direction.CW;
                        }
                        if (WriteFlow(serialPort, iHead, Sensor.MultiFeed[iHead].Setpoint * -1))
                        {
                            StartPump(serialPort, iHead);
                            return true;
                        }

                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Sends "1~1" to head address 1, since (char)49 is '1', and reports whether the pump
        /// accepted it. readReglo ignores the result.
        /// </summary>
        public static bool SetMultimode(ref Reglo_icc Sensor, Globalvars gv, SerialPort serialPort)
        {
            try
            {
                SendCommand("1" + ((char)RegloCommands.ChangeMultimode).ToString() + ((char)49), serialPort);
                return GetInputResponse(serialPort);
            }

            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends the speed as ConvertFloatf's six-digit field after the S letter. Example: head
        /// index 0 with 12.5 sends "1S001250".
        /// </summary>
        public static bool WriteRpmSpeed(SerialPort serialPort, int i, float flSpeed)
        {
            try
            {
                string temp = (i + 1).ToString() + ((char)RegloCommands.Speed) + ConvertFloatf(flSpeed);
                SendCommand(temp, serialPort);
                return GetInputResponse(serialPort);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sends the same letter with no digits to ask for the current value. The reply line is
        /// parsed by ConvertStringf, and a timeout or parse failure gives -1.
        /// </summary>
        public static float ReadRpmSpeed(SerialPort serialPort, int i)
        {
            try
            {
                string temp = (i + 1).ToString() + ((char)RegloCommands.Speed);
                SendCommand(temp, serialPort);
                string Result = GetStringResponse(serialPort);
                return ConvertStringf(Result);
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// The pump answers a flow write with a value line rather than '*'. The write counts as
        /// accepted only when the decoded value equals flFlow exactly. Example: head index 1 with
        /// 12.5 sends "2f12501". An exponent above 9 makes ConvertFloatE throw, which is caught
        /// here and returns false.
        /// </summary>
        public static bool WriteFlow(SerialPort serialPort, int i, float flFlow)
        {
            try
            {
                string temp = (i + 1).ToString() + ((char)RegloCommands.FlowRate).ToString() + ConvertFloatE(flFlow);
                SendCommand(temp, serialPort);
                string stResult = GetStringResponse(serialPort);

                if (ConvertStringE(stResult) == flFlow)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Asks for the current flow rate and decodes the reply with ConvertStringE. A timeout or a
        /// reply that is too short gives -1.
        /// </summary>
        public static float ReadFlowSpeed(SerialPort serialPort, int i)
        {
            try
            {
                string temp = (i +1).ToString() + ((char)RegloCommands.FlowRate).ToString();
                SendCommand(temp, serialPort);
                string stResult = GetStringResponse(serialPort);
                return ConvertStringE(stResult);
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// Switches head i + 1 to flow mode. Returns true only when the reply is '*'.
        /// </summary>
        public static bool WriteFlowMode(SerialPort serialPort, int i)
        {
            try
            {
                string temp = (i +1).ToString() + ((char)RegloCommands.FlowMode).ToString();
                SendCommand(temp, serialPort);
                return GetInputResponse(serialPort);
            }
            catch
            {
                return false;
            }

        }
        /// <summary>
        /// Switches head i + 1 to rpm mode. Returns true only when the reply is '*'.
        /// </summary>
        public static bool WriteRPMMode(SerialPort serialPort, int i)
        {
            try
            {
                string temp = (i + 1).ToString() + ((char)RegloCommands.RPM_Mode).ToString();
                SendCommand(temp, serialPort);
                return GetInputResponse(serialPort);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Encodes a float as four mantissa digits followed by the decimal exponent. Example: 12.5
        /// formats as 1.250E+001, removing the separator gives 1250, and the exponent parses as 1,
        /// so the result is "12501". The decimal separator depends on the current culture, so both
        /// ',' and '.' are removed. A negative input keeps its minus sign at the front of the
        /// mantissa.
        /// </summary>
        public static string ConvertFloatE(float flIn)
        {
            string[] stResult = flIn.ToString("E3").Split('E');

            string result = stResult[0];
            result = result.Replace(",", string.Empty);
            result = result.Replace(".", string.Empty);

            // An exponent above 9 would need two digits, so it is rejected. Negative exponents
            // pass and keep their sign: 0.05 gives "5000-2".
            int iExponent = int.Parse(stResult[1]);
            if (iExponent > 9)
            {
                throw new ArgumentOutOfRangeException("The exponent must be less than 10!");
            }

            return result + iExponent.ToString();
        }
        /// <summary>
        /// Scales the value to hundredths, truncates toward zero through the int cast and left-pads
        /// to six digits. Example: 12.5 gives 1250, then "001250". Values of 10000 or more give
        /// more than six digits, because PadLeft never shortens a string.
        /// </summary>
        public static string ConvertFloatf(float flIn)
        {
            string stResult = ((int)(flIn * 100)).ToString();
            return stResult.PadLeft(6, '0');
        }
        /// <summary>
        /// Decodes a seven-character field after an optional leading '#'. The first character
        /// becomes the integer part and the next six follow a decimal point. Any exponent marker
        /// among those six is honoured by float.Parse. Example: "1250E+1" becomes "1.250E+1" and
        /// parses to 12.5. Fewer than seven characters throw IndexOutOfRangeException before the
        /// try. Characters after the seventh are ignored.
        /// </summary>
        public static float ConvertStringE(string stIn)
        {
            // A fixed format makes '.' the decimal separator whatever the machine's culture is.
            System.Globalization.NumberFormatInfo format = new System.Globalization.NumberFormatInfo();
            format.NumberDecimalSeparator = ".";
            format.NumberGroupSeparator = ",";

            float flResult = -1;
            char[] chTemp = stIn.ToCharArray();
            int i = 0;

            if (chTemp[i] == '#')
            {
                i++;
            }

            stIn = chTemp[i].ToString();
            stIn += ".";
            stIn += chTemp[i + 1].ToString();
            stIn += chTemp[i + 2].ToString();
            stIn += chTemp[i + 3].ToString();
            stIn += chTemp[i + 4].ToString();
            stIn += chTemp[i + 5].ToString();
            stIn += chTemp[i + 6].ToString();

            try
            {
                flResult = float.Parse(stIn, format);
            }
            catch { }

            return flResult;
        }
        /// <summary>
        /// Parses a plain decimal reply such as "12.50" with '.' as the decimal separator. Any
        /// parse failure, including an empty line, returns -1.
        /// </summary>
        public static float ConvertStringf(string stIn)
        {
            System.Globalization.NumberFormatInfo format = new System.Globalization.NumberFormatInfo();
            format.NumberDecimalSeparator = ".";
            format.NumberGroupSeparator = ",";

            try
            {
                return float.Parse(stIn, format);
            }
            catch
            {
                return -1;
            }


        }
        /// <summary>
        /// A head needs sending again when its setpoint, direction or mode differs from what
        /// UpdateReglohead recorded, or when Setpoint_real differs from the setpoint's magnitude.
        /// Example: Setpoint -3 with Setpoint_real 3 passes the last test. A failed readback of -1
        /// flags the head on every pass until a read succeeds.
        /// </summary>
        private static bool CheckForChanges(Reglohead reglohead)
        {
            if (reglohead.Setpoint != reglohead.flOldSetpoint)
            {
                return true;
            }
            if (reglohead.PumpDir != reglohead.oldPumpDirSet)
            {
                return true;
            }
            if (reglohead.Transportmode != reglohead.oldTransportmode)
            {
                return true;
            }
            if (reglohead.Setpoint_real != Math.Abs(reglohead.Setpoint))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Records the values just applied so CheckForChanges sees no change next time. Headstate
        /// is set to running unless readback has set idle or error.
        /// </summary>
        private static void UpdateReglohead(ref Reglohead reglohead)
        {
            reglohead.flOldSetpoint = reglohead.Setpoint;
            reglohead.oldPumpDirSet = reglohead.PumpDir;
            reglohead.oldTransportmode = reglohead.Transportmode;
            if (reglohead.Headstate != Reglohead.Head_Status.idle && reglohead.Headstate != Reglohead.Head_Status.error)
                reglohead.Headstate = Reglohead.Head_Status.running;
        }
        /// <summary>
        /// Clears both buffers first so that a late reply to an earlier command is not read as the
        /// answer to this one. WriteLine then appends the port's NewLine.
        /// </summary>
        private static void SendCommand(string command, SerialPort serialPort)
        {
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            serialPort.WriteLine(command);
        }
        /// <summary>
        /// ReadChar blocks until a character arrives. If the read timeout passes first it throws
        /// TimeoutException, which the callers catch.
        /// </summary>
        private static char GetCharResponse(SerialPort serialPort)
        {
            int response = serialPort.ReadChar();
            return (char)response;
        }
        private static string GetStringResponse(SerialPort serialPort)
        {
            return serialPort.ReadLine();
        }
        /// <summary>
        /// When the stop is accepted, the cached direction and mode are reset to undefined. The
        /// next start then sends the direction again, and CheckForChanges sees a mode change.
        /// SetRPM and SetFlow ignore the result.
        /// </summary>
        private static bool StopPump(ref Reglohead reglohead, SerialPort serialPort, int i)
        {
            try
            {
                string temp = (i + 1).ToString() + ((char)RegloCommands.StopPump).ToString();
                SendCommand(temp, serialPort);
                if (GetInputResponse(serialPort))
                {
                    reglohead.oldPumpDir = Reglohead.Direction.undefined;
                    reglohead.oldTransportmode = Reglohead.Mode.undefined;
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        private static bool StartPump(SerialPort serialPort, int i)
        {
            try
            {
                string temp = (i + 1).ToString() + ((char)RegloCommands.StartPump).ToString();
                SendCommand(temp, serialPort);
                return GetInputResponse(serialPort);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Sends the direction only when oldPumpDir is not already CW, and caches it when the reply
        /// is '*'. A false result can also mean nothing needed sending, not only a failure.
        /// </summary>
        private static bool CWPump(ref Reglohead reglohead, SerialPort serialPort, int i)
        {
            if (reglohead.oldPumpDir != Reglohead.Direction.CW)
            {
                try
                {
                    string temp = (i + 1).ToString() + ((char)RegloCommands.Dir_CW).ToString();
                    SendCommand(temp, serialPort);
                    if (GetInputResponse(serialPort))
                    {
                        reglohead.oldPumpDir = Reglohead.Direction.CW;
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Does the same as CWPump for the counterclockwise direction, using the K letter and
        /// caching CCW.
        /// </summary>
        private static bool CCWPump(ref Reglohead reglohead, SerialPort serialPort, int i)
        {
            if (reglohead.oldPumpDir != Reglohead.Direction.CCW)
            {
                try
                {
                    string temp = (i +1).ToString() + ((char)RegloCommands.Dir_CCW).ToString();
                    SendCommand(temp, serialPort);
                    if (GetInputResponse(serialPort))
                    {
                        reglohead.oldPumpDir = Reglohead.Direction.CCW;
                        return true;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Any character other than '*', including '#', counts as a rejection.
        /// </summary>
        private static bool GetInputResponse(SerialPort serialPort)
        {
            char cType = GetCharResponse(serialPort);
            switch (cType)
            {
                case '#':
                    return false;

                case '*':
                    return true;

                default:
                    return false;
            }
        }
    }
}
