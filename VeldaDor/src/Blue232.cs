/*
 * Talks to serial-attached sensors and counter boxes over a carriage-return-terminated text
 * protocol. Each exchange sets the port timeouts, discards pending input, writes a short command,
 * collects reply lines and passes them to a parser. The parsers split replies at ':', '=' and
 * spaces, check a trailing hexadecimal checksum after a comma, and write into arrays or into the
 * fields of SingleSensor, BlueInOne, Counterbox or Counter objects passed by reference. Most
 * failures are caught, logged and returned as Blue232State values instead of being thrown. BioCom
 * and SingleCom chain the calls: read the ID, then read values, and only when that returns OK
 * refresh the configuration and run any pending calibrations.
 */
using System;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using VeldaDor.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace VeldaDor
{
    /// <summary>
    /// Handler class for COM-Port Communication
    /// </summary>
    public class Blue232 : IDisposable
    {
        #region Constant

        /// <summary>
        /// Basic Userdefined Timeout for SerialPort
        /// </summary>
        const int giTimecout = 1500;

        /// <summary>
        /// Basic Userdefined Amount of retries -->1->2 retries, etc
        /// </summary>
        const int giRetries = 2;

        /// <summary>
        /// NewLine character of the UART protocol
        /// </summary>
        const string byNewLine = "\r";

        #endregion

        /// <summary>
        /// Shared by every float parse and by the formatting of values sent to the device, so '.'
        /// is the decimal point whatever the thread culture is. For example, 1013.25f is written as
        /// "1013.25" even on a machine whose culture uses a decimal comma.
        /// </summary>
        private NumberFormatInfo info = new NumberFormatInfo();

        public Blue232()
        {
            // Set in the constructor because a new NumberFormatInfo starts from invariant
            // defaults, and the parsers depend on these two separators.
            info.NumberDecimalSeparator = ".";
            // The group separator matters only where thousands are allowed. float.Parse(string,
            // provider) uses Float|AllowThousands, so it accepts "1,000.5" as 1000.5. The TryParse
            // calls pass NumberStyles.Float or NumberStyles.Integer, which reject a ','.
            info.NumberGroupSeparator = ",";
        }


        #region Dispose

        // Flag: Has Dispose already been called?
        bool disposed = false;

        /// <summary>
        /// Public implementation of Dispose pattern callable by consumers. 
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The finalizer only calls Dispose(false), so there is nothing left for it to do once
            // Dispose has run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected implementation of Dispose pattern.
        /// </summary>
        /// <param name="disposing"> Boolean indicating whether to dispose or not. </param>
        private void Dispose(bool disposing)
        {
            // Makes repeated Dispose calls harmless: the second and later calls return here.
            if (disposed)
            {
                return; 
            }
            // Only the explicit Dispose path clears managed fields. Once info is null, any later
            // parse or format call that passes it falls back to the current culture.
            if (disposing)
            {
                // Free any other managed objects here. 
                info = null;
            }
            disposed = true;
        }
        /// <summary>
        /// Default Destructor
        /// </summary>
        ~Blue232()
        {
            // Do not re-create Dispose clean-up code here. 
            // Calling Dispose(false) is optimal in terms of 
            // readability and maintainability.             
            Dispose(false);
        }
        #endregion

        #region Statische Methoden
        /// <summary>
        /// static method of Blue232State string --> EvteRex232State
        /// </summary>
        /// <param name="stIn"></param>
        /// <returns></returns>
        public static Blue232State StringToState(string stIn)
        {
            // Text that matches none of the cases below, including an empty string, leaves Timeout
            // as the result. A null argument throws at ToUpper.
            Blue232State result = Blue232State.Timeout;
            // ToUpper uses the current culture, so "ok", "Ok" and "OK" all map to OK.
            switch (stIn.ToUpper())
            {
                case "OK":
                    result = Blue232State.OK;
                    break;
                case "TIMEOUT":
                    result = Blue232State.Timeout;
                    break;
                case "HEATUP":
                    result = Blue232State.Heatup;
                    break;
                case "SIGNALERROR":
                    result = Blue232State.Signalerror;
                    break;
                case "WAIT":
                    result = Blue232State.Wait;
                    break;
                case "LICENSEERROR":
                    result = Blue232State.LicenseError;
                    break;
                case "COMERROR":
                    result = Blue232State.COMError;
                    break;
            }
            return result;
        }
        /// <summary>
        /// method to check the Checksum for a received UART string
        /// </summary>
        /// <param name="stIn"></param>
        /// <returns></returns>
        public static bool CheckChecksum(string stIn)
        {
            // A reply without a comma has no checksum field, so it is rejected before any parsing
            // or logging.
            if (!stIn.Contains(','))
            {
                return false;
            }
                
            bool bResult = false;

            try
            {
                // Only the first two comma fields are used: text before the first comma is the
                // payload and the next field is the checksum. Any further fields are ignored.
                string[] stIpt = stIn.Split(',');

                // Parsed as hexadecimal. NumberStyles.HexNumber allows surrounding whitespace such
                // as a trailing '\r', but a "0x" prefix or an empty field after the comma throws,
                // and the catch turns that into false.
                Int32 iChecksunOrig = Int32.Parse(stIpt[1], System.Globalization.NumberStyles.HexNumber);

                char[] cHelp = stIpt[0].ToCharArray();

                Int32 iChecksum = 0;

                // Sums the character codes of the payload. For example, "AB" gives 65 + 66 = 131 =
                // 0x83, so "AB,83" passes and "AB,84" fails.
                foreach (char byOne in cHelp)
                {
                    // Convert.ToByte throws OverflowException for any character above U+00FF. The
                    // catch reports that as a failed checksum.
                    iChecksum += Convert.ToByte(byOne);
                }
                // Keeps only the low byte, so the sum matches a two-digit checksum. For example, a
                // sum of 0x1A3 becomes 0xA3.
                iChecksum = iChecksum & 0xff;

                if (iChecksunOrig == iChecksum)
                {
                    bResult = true;
                }
            }
            catch (Exception ex)
            {
                // Parse failures end here and return false. The caller sees a failed checksum,
                // never an exception.
                Log.Information("Blue232 CheckChecksum Error", ex);
                Log.Debug(" input was '" + stIn + "'",ex);
            }
            return bResult;
        }
        #endregion


        #region Methoden

        /// <summary>
        /// method to convert character string from EvteRex into an int[]
        /// </summary>
        /// <param name="stIn"></param>
        /// <param name="iResult"></param>
        /// <returns></returns>
        public Blue232State AnalyzeAnswerInt(string stIn, ref int[] iResult)
        {
            // Stays Timeout when neither status text is present and the checksum fails. A garbled
            // reply therefore looks the same as no reply.
            Blue232State eResult = Blue232State.Timeout;

            // Status texts are checked before the checksum, so these messages are recognised even
            // though they carry no checksum.
            if (stIn.Contains("Wait while sensor heats up"))
            {
                eResult = Blue232State.Heatup;
            }
            else if (stIn.Contains("Signal to low for measuring"))
            {
                eResult = Blue232State.Signalerror;
            }
            else if (CheckChecksum(stIn))
            {

                // Values are the space-separated tokens before the first ':'. For example, " 1234
                // CO :x,YY" gives "", "1234", "CO" and "".
                string[] stPpm = stIn.Split(':')[0].Split(' ');


                int iAmount = stPpm.Length;

                try
                {

                    int iPointer = 0;
                    // Stops one short of the last token, so the token directly before ':' is never
                    // parsed. In the example above that is the trailing empty string.
                    for (int i = 0; i < iAmount - 1; i++)
                    {
                        // Tokens that do not parse, such as a gas name, are skipped without
                        // advancing iPointer, so iResult holds only the numbers in their order:
                        // 1234 lands in iResult[0]. NumberStyles.Integer allows the space left in
                        // place of '\r'. More numbers than iResult can hold throw
                        // IndexOutOfRangeException, and the catch then leaves Timeout.
                        if (stPpm[i] != "" && int.TryParse(stPpm[i].Replace('\r', ' '), NumberStyles.Integer ,info, out int value))
                        {
                            iResult[iPointer++] = value;

                        }
                    }
                    // Entries of iResult that receive no number keep the caller's values. Callers
                    // pre-fill -1 and test for it.
                    eResult = Blue232State.OK;
                }
                catch (Exception ex)
                {
                    Log.Information(" Blue232State AnalyzeAnswerInt bResult Error",ex);
                }
            }
            return eResult;
        }

        /// <summary>
        /// method to convert character string from EvteRex into an float[]
        /// </summary>
        /// <param name="stIn"></param>
        /// <param name="fResult"></param>
        /// <returns></returns>
        public Blue232State AnalyzeAnswerFloat(string stIn, ref float[] fResult)
        {
            // Same status and checksum handling as AnalyzeAnswerInt, but the values are stored by
            // token position, not packed.
            var eResult = Blue232State.Timeout;

            if (stIn.Contains("Wait while sensor heats up"))
            {
                eResult = Blue232State.Heatup;
            }
            else if (stIn.Contains("Signal to low for measuring"))
            {
                eResult = Blue232State.Signalerror;
            }
            else if (CheckChecksum(stIn))
            {
                // fResult[i] matches token i. For example, "12.5 1013.2 :x,YY" sets fResult[0] to
                // 12.5 and fResult[1] to 1013.2. A leading space shifts every value one slot up,
                // because the first token is then empty.
                string[] stPpm = stIn.Split(':')[0].Split(' ');

                int iAmount = stPpm.Length;

                try
                {
                    for (int i = 0; i < iAmount - 1; i++)
                    {
                        var value = stPpm[i].Replace('\r', ' ');

                        // Blank tokens and "*" placeholders leave their slot unchanged, so the
                        // caller still sees the -1 it pre-filled there.
                        if (string.IsNullOrWhiteSpace(value) == false && value != string.Empty && value != "*")
                        {
                            if(float.TryParse(value, NumberStyles.Float, info, out var fValue))
                            {
                                // A reply with more tokens than fResult has slots throws
                                // IndexOutOfRangeException at this assignment. The catch logs it
                                // and the result stays Timeout.
                                fResult[i] = fValue;
                            }
                            else
                            {
                                // A token that does not parse, such as a unit, is logged and
                                // skipped. It does not stop the method from returning OK.
                                Log.Information($"Error parsing value {value} to float");
                            }
                        }
                    }
                    eResult = Blue232State.OK;
                }
                catch (Exception ex)
                {
                    Log.Information(" Blue232State AnalyzeAnswerFloat bResult Error",ex);
                }
            }
            return eResult;
        }

        /// <summary>
        /// method to convert character string from EvteRex into an string[]
        /// </summary>
        /// <param name="stIn"></param>
        /// <param name="stResult"></param>
        /// <returns></returns>
        public static Blue232State AnalyzeAnswerString(string stIn, ref string[] stResult)
        {
            // Unlike the int and float parsers, this one has no status-text checks and copies
            // every token before ':', including the last one and empty ones, with '\r' replaced by
            // a space.
            bool bResult = CheckChecksum(stIn);
            if (bResult)
            {
                var stPpm = stIn.Split(':')[0].Split(' ');
                int iAmount = stPpm.Length;
                try
                {
                    // stResult needs at least as many entries as there are tokens. A shorter array
                    // throws, and the catch turns the result into Timeout.
                    for (int i = 0; i < iAmount; i++)
                    {
                        stResult[i] = stPpm[i].Replace('\r', ' ');
                    }
                }
                catch
                {
                    bResult = false;
                }
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }


        /// <summary>
        /// method to analys the Sensorconfigdata from SingleSensor
        /// </summary>
        /// <param name="stIn"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State AnalyzeSensorconfigSingle(string stIn, ref SingleSensor Sensor)
        {
            bool bResult = true;
            try
            {
                // Lines are split on '\n' only, so a '\r' left at the end of a line stays inside
                // the value text. int.Parse and float.Parse tolerate it as trailing whitespace,
                // but string fields keep it.
                string[] stHelp = stIn.Split('\n');
                // The state returned by AnalyzeSingleSensor is not used here. Because that method
                // catches its own errors, this method returns Timeout only when the split itself
                // throws, for example on a null stIn.
                AnalyzeSingleSensor(stHelp, ref Sensor);

            }
            catch (Exception ex)
            {
                bResult = false;
                Log.Information(" Blue232State AnalyzeSensorconfigSingle bResult Error", ex);
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        /// <summary>
        /// method to analys the Sensorconfigdata from BlueInOne
        /// </summary>
        /// <param name="stIn"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State AnalyzeSensorconfigBlueInOne(string stIn, ref BlueInOne Sensor)
        {
            bool bResult = true;
            try
            {
                string[] stHelp = stIn.Split('\n');
                // Four buffers of 50 lines each. Lines before the first "Sensor n:" header hold
                // device-wide settings; the lines after each header belong to that channel. A
                // section longer than 50 lines throws IndexOutOfRangeException, which the catch
                // below reports as Timeout.
                string[] stSensor0 = new string[50];
                string[] stSensor1 = new string[50];
                string[] stSensor2 = new string[50];
                string[] stSensor3 = new string[50];
                int iCounterArray = 0;
                int iSelector = 0;
                foreach (string stOne in stHelp)
                {
                    // A header switches the target buffer and restarts its write index at 0. The
                    // header line itself is stored as the first entry of its section.
                    if (stOne.Contains("Sensor 1:") == true)
                    {
                        iSelector = 1;
                        iCounterArray = 0;
                    }
                    else if (stOne.Contains("Sensor 2:") == true)
                    {
                        iSelector = 2;
                        iCounterArray = 0;
                    }
                    else if (stOne.Contains("Sensor 3:") == true)
                    {
                        iSelector = 3;
                        iCounterArray = 0;
                    }


                    switch (iSelector)
                    {
                        case 0:
                            stSensor0[iCounterArray] = stOne;
                            break;
                        case 1:
                            stSensor1[iCounterArray] = stOne;
                            break;
                        case 2:
                            stSensor2[iCounterArray] = stOne;
                            break;
                        case 3:
                            stSensor3[iCounterArray] = stOne;
                            break;
                    }

                    // The index advances after every stored line, header lines included.
                    iCounterArray++;

                    // The analysis runs inside the loop after each line is stored. Channel n from
                    // the reply maps to BlueChannel index n - 1, so lines after "Sensor 1:" update
                    // BlueChannel[0].
                    AnalyzeBlueInOneSensorconfig(stSensor0, ref Sensor);
                    AnalyzeBlueInOneChannel(stSensor1, ref Sensor, 0);
                    AnalyzeBlueInOneChannel(stSensor2, ref Sensor, 1);
                    AnalyzeBlueInOneChannel(stSensor3, ref Sensor, 2);
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                Log.Information(" Blue232State AnalyzeSensorconfigBlueInOne bResult Error",ex);
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        /// <summary>
        /// method to analys the array seperatly for the SingleSensor 
        /// </summary>
        /// <param name="stIn"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State AnalyzeSingleSensor(string[] stIn, ref SingleSensor Sensor)
        {
            // Splitting on both ':' and '=' makes "Key : value" and "Key = value" equivalent. A
            // key must match exactly, including the single space before the separator: "Gas =CO"
            // matches "Gas ", but "Gas=CO" does not.
            char[] help = { ':', '=' };
            bool bResult = true;
            try
            {
                foreach (string stOne in stIn)
                {
                    // Only the text up to the next ':' or '=' is used as the value. For example,
                    // "Calibrator : A:B" stores " A". String fields keep the space that follows
                    // the separator.
                    string[] stpt = stOne.Split(help);

                    // Lines whose key matches no case are ignored, as are blank lines, whose only
                    // token is empty.
                    switch (stpt[0])
                    {
                        case "Gas ":
                            Sensor.stGas = stpt[1];
                            break;

                        case "Analog lower limit ":
                            // float.Parse uses info here, while int.Parse uses the thread culture. A
                            // parse failure stops the rest of the lines, and fields set before it
                            // keep their new values.
                            Sensor.flAnalogLowerLimit = float.Parse(stpt[1], info);
                            break;

                        case "Analog upper limit ":
                            Sensor.flAnalogUpperLimit = float.Parse(stpt[1], info);
                            break;

                        case "Analog slope ":
                            Sensor.flAnalogSlope = float.Parse(stpt[1], info);
                            break;

                        case "Analog offset ":
                            Sensor.flAnalogOffset = float.Parse(stpt[1], info);
                            break;

                        case "1st calibration concentration ":
                            Sensor.flValueFirstCalib = float.Parse(stpt[1], info);
                            break;

                        case "Calibration factor ":
                            Sensor.fl1PtKorr = float.Parse(stpt[1], info);
                            break;

                        case "KKorr ":
                            Sensor.flKKorr = float.Parse(stpt[1], info);
                            break;

                        case "Calibrated at ":
                            Sensor.stCalibDate = stpt[1];
                            break;

                        case "Calibrator ":
                            Sensor.stWorker = stpt[1];
                            break;

                        case "last Calibration 2Pt ":
                            Sensor.iLast2PtCalib = int.Parse(stpt[1]);
                            break;

                        case "No. of Calibrations 2Pt ":
                            Sensor.i2PtCalibCounter = int.Parse(stpt[1]);
                            break;

                        case "ID ":
                            Sensor.iSensorID = int.Parse(stpt[1]);
                            break;

                        case "Pressure offset ":
                            Sensor.flPressureOffset = float.Parse(stpt[1], info);
                            break;

                        case "Smoothing ":
                            Sensor.iBufferSize = int.Parse(stpt[1]);
                            break;

                        case "Produced at ":
                            Sensor.stProductionDate = stpt[1];
                            break;
                        case "Operation Hours ":
                            Sensor.iOperationHours = int.Parse(stpt[1]);
                            break;
                        case "Modbus-ID ":
                            Sensor.iModbusAddres = int.Parse(stpt[1]);
                            break;
                        case "Modbus-Baudrate ":
                            Sensor.iBaudrate485 = int.Parse(stpt[1]);
                            break;
                        case "last Calibration 1 Pt ":
                            Sensor.iLast1PtCalib = int.Parse(stpt[1]);
                            break;
                        case "No. of Calibrations 1Pt ":
                            Sensor.i1PtCalibCounter = int.Parse(stpt[1]);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                Log.Information(" Blue232State AnalyzeSingleSensor bResult Error",ex);
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        /// <summary>
        /// method to analys the array seperatly for the BlueInOne --> Sensor0
        /// </summary>
        /// <param name="stIn"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State AnalyzeBlueInOneSensorconfig(string[] stIn, ref BlueInOne Sensor)
        {
            char[] help = { ':', '=' };
            bool bResult = true;
            try
            {
                foreach (string stOne in stIn)
                {
                    string[] stpt = stOne.Split(help);

                    // Only device-wide keys are handled here. Channel keys such as "Gas " fall
                    // through and are left to AnalyzeBlueInOneChannel.
                    switch (stpt[0])
                    {
                        
                        case "ID ":
                            Sensor.Data.iSensorID = int.Parse(stpt[1]);
                            break;

                        case "Pressure offset ":
                            Sensor.Data.flPressureOffset = float.Parse(stpt[1], info);
                            break;

                        case "Smoothing ":
                            Sensor.Data.iBufferSize = int.Parse(stpt[1]);
                            break;

                        case "Produced at ":
                            Sensor.Data.stProductionDate = stpt[1];
                            break;

                        case "Operation Hours ":
                            Sensor.Data.iOperationHours = int.Parse(stpt[1]);
                            break;

                        case "Modbus-ID ":
                            Sensor.Data.iModbusAddres = int.Parse(stpt[1]);
                            break;

                        case "Modbus-Baudrate ":
                            Sensor.Data.iBaudrate485 = int.Parse(stpt[1]);
                            break;

                        case "last Calibration 1 Pt ":
                            // One 1-point calibration record is copied into all three channels, so
                            // BlueChannel must have at least three entries.
                            Sensor.Data.BlueChannel[0].iLast1PtCalib = int.Parse(stpt[1]);
                            Sensor.Data.BlueChannel[1].iLast1PtCalib = int.Parse(stpt[1]);
                            Sensor.Data.BlueChannel[2].iLast1PtCalib = int.Parse(stpt[1]);
                            break;

                        case "No. of Calibrations 1Pt ":
                            Sensor.Data.BlueChannel[0].i1PtCalibCounter = int.Parse(stpt[1]);
                            Sensor.Data.BlueChannel[1].i1PtCalibCounter = int.Parse(stpt[1]);
                            Sensor.Data.BlueChannel[2].i1PtCalibCounter = int.Parse(stpt[1]);
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                Log.Information(" Blue232State AnalyzeBlueInOneSensorconfig bResult Error",ex);
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        /// <summary>
        /// method to analys the array seperatly for the BlueInOne --> Channel1,2,3
        /// </summary>
        /// <param name="stIn"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State AnalyzeBlueInOneChannel(string[] stIn, ref BlueInOne Sensor, int iChannel)
        {
            // iChannel is a zero-based index into BlueChannel. An index outside the array throws
            // on the first matching key, and the catch reports that as Timeout.
            char[] help = { ':', '=' };
            bool bResult = true;
            try
            {
                foreach (string stOne in stIn)
                {
                    string[] stpt = stOne.Split(help);

                    switch (stpt[0])
                    {
                        case "Gas ":
                            Sensor.Data.BlueChannel[iChannel].stGas = stpt[1];
                            break;

                        case "Analog lower limit ":
                            Sensor.Data.BlueChannel[iChannel].flAnalogLowerLimit = float.Parse(stpt[1], info);
                            break;

                        case "Analog upper limit ":
                            Sensor.Data.BlueChannel[iChannel].flAnalogUpperLimit = float.Parse(stpt[1], info);
                            break;

                        case "Analog slope ":
                            Sensor.Data.BlueChannel[iChannel].flAnalogSlope = float.Parse(stpt[1], info);
                            break;

                        case "Analog offset ":
                            Sensor.Data.BlueChannel[iChannel].flAnalogOffset = float.Parse(stpt[1], info);
                            break;

                        case "1st calibration concentration ":
                            Sensor.Data.BlueChannel[iChannel].flValueFirstCalib = float.Parse(stpt[1], info);
                            break;

                        case "Calibration factor ":
                            Sensor.Data.BlueChannel[iChannel].fl1PtKorr = float.Parse(stpt[1], info);
                            break;

                        case "KKorr ":
                            Sensor.Data.BlueChannel[iChannel].flKKorr = float.Parse(stpt[1], info);
                            break;

                        case "Calibrated at ":
                            Sensor.Data.BlueChannel[iChannel].stCalibDate = stpt[1];
                            break;

                        case "Calibrator ":
                            Sensor.Data.BlueChannel[iChannel].stWorker = stpt[1];
                            break;

                        case "last Calibration 2Pt ":
                            Sensor.Data.BlueChannel[iChannel].iLast2PtCalib = int.Parse(stpt[1]);
                            break;

                        case "No. of Calibrations 2Pt ":
                            Sensor.Data.BlueChannel[iChannel].i2PtCalibCounter= int.Parse(stpt[1]);
                            break;

                        // A line whose text before the separator is a single space, such as " =
                        // 50.0", is read as the first calibration concentration.
                        case " ":
                            Sensor.Data.BlueChannel[iChannel].flValueFirstCalib = float.Parse(stpt[1], info);
                            break;
                    }
                }


            }
            catch (Exception ex)
            {
                bResult = false;
                Log.Information(" Blue232State AnalyzeBlueInOneChannel bResult Error",ex);
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }
     
        /// <summary>
        /// method to read the Gasvalue from SingleSensor via UART
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State ReadValues(SerialPort UartPort, ref SingleSensor Sensor)
        {
            // Ten float slots are pre-filled with -1 on each attempt to mark values not received.
            // By token position, slot 0 holds the signal and slot 1 the pressure.
            float[] fResult = new float[10];
            var eResult = Blue232State.Timeout;
            int iRetry = 0;

            string stAnswer;

            do
            {
                try
                {
                    iRetry++;
                    // The port settings are reapplied on every attempt, because the same
                    // SerialPort is also used by the other exchanges in this class.
                    UartPort.NewLine = "\r";
                    UartPort.ReadTimeout = giTimecout;
                    UartPort.WriteTimeout = giTimecout;

                    for (int i = 0; i < 10; i++)
                    {
                        fResult[i] = -1;
                    }
                    UartPort.ReadWaiting();
                    stAnswer = "";
                    // Input still pending is discarded right before the request, so the reply read
                    // next belongs to "&e" and not to an earlier command.
                    UartPort.DiscardInBuffer();
                    UartPort.WriteLine("&e");
                    stAnswer = UartPort.ReadLines(5, 10);
                    // A TimeoutException or any other failure during the exchange is caught below,
                    // and the loop may then try again.
                    eResult = AnalyzeAnswerFloat(stAnswer, ref fResult);
                }
                catch (Exception ex)
                {
                    eResult = Blue232State.Timeout;
                    Log.Information("Blue232State ReadValues Result Error",ex);
                }
            } while (iRetry < giRetries && fResult[1] == -1);
            // A received pressure makes the result OK, even when the parser of the last attempt
            // ended in Timeout after it had already filled slot 1.
            if (fResult[1] != -1)
            {
                Sensor.flPressure = fResult[1];
                Sensor.flSignalResult = fResult[0];
                eResult = Blue232State.OK;
            }
            // The sensor object records Timeout as COMError, while the method still returns
            // Timeout. SingleCom acts on that returned value.
            if (eResult == Blue232State.Timeout)
            {
                Sensor.State = Blue232State.COMError;
            }
            else
            {
                Sensor.State = eResult;
            }
            return eResult;
        }

        /// <summary>
        /// method to read the Gasvalue from BlueInOne via UART
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State ReadValuesBio(SerialPort UartPort, ref BlueInOne Sensor)
        {
            // One port setup serves two requests: "&e" fills the pressure and the signals of the
            // first two channels, and "&v" fills humidity and temperature.
            var retryCoundter = 0;
            float[] fResult = new float[10];
            var eResult = Blue232State.Timeout;
            try
            {
                UartPort.NewLine = "\r";
                UartPort.WriteTimeout = giTimecout;
                UartPort.ReadTimeout = giTimecout;

                for (int i = 0; i < 10; i++)
                {
                    fResult[i] = -1;
                }
                UartPort.ReadWaiting();
                var stAnswer = "";
                retryCoundter = 0;

                int localTimcount = 0;
                do
                {
                    retryCoundter++;
                    UartPort.DiscardInBuffer();
                    UartPort.WriteLine("&e");
                    // Reply lines are concatenated until at least 5 characters have arrived or the
                    // read limit is reached. Each ReadLine waits up to giTimecout, and its
                    // TimeoutException aborts the whole method.
                    do
                    {
                        stAnswer += UartPort.ReadLine();
                        localTimcount++;
                    } while (stAnswer.Length < 5 && localTimcount < 2);
                    eResult = AnalyzeAnswerFloat(stAnswer, ref fResult);
                } while (retryCoundter < 2 && fResult[2] == -1);
                if (fResult[2] != -1)
                {
                    Sensor.Data.flPressure = fResult[2];
                    Sensor.Data.BlueChannel[1].flSignalResult = fResult[1];
                    Sensor.Data.BlueChannel[0].flSignalResult = fResult[0];
                }
                else
                {
                    // Only the Modbus-facing state is marked here; the returned value still comes
                    // from the parser.
                    Sensor.Preferences.ModState = BlueInOneModbusStates.Timeout;
                }

                retryCoundter = 0;
                // The slots are reset so that values from the "&e" reply cannot be mistaken for
                // "&v" values.
                for (int i = 0; i < 10; i++)
                {
                    fResult[i] = -1;
                }

                do
                {
                    retryCoundter++;
                    UartPort.DiscardInBuffer();
                    UartPort.WriteLine("&v");
                    stAnswer = "";
                    do
                    {
                        stAnswer += UartPort.ReadLine();
                        localTimcount++;
                    } while (stAnswer.Length < 5 && localTimcount < 2);

                    AnalyzeAnswerFloat(stAnswer, ref fResult);
                    // The state of the "&e" exchange is kept after the "&v" exchange.
                } while (retryCoundter < 2 && fResult[1] == -1);

                // In the "&v" reply, slot 0 is relative humidity, slot 1 is temperature and slot 2
                // is absolute humidity.
                if (fResult[0] != -1)
                {
                    Sensor.Data.flHumidityAbs = fResult[2];
                    Sensor.Data.flHumidityRel = fResult[0];
                    Sensor.Data.flTemperature = fResult[1];
                }
                else
                {
                    Sensor.Preferences.ModState = BlueInOneModbusStates.Timeout;
                }
            }
            catch (TimeoutException ex)
            {
                Log.Information("Timeout on " + UartPort.PortName + ": " + ex.Message);
                eResult = Blue232State.Timeout;

            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                eResult = Blue232State.COMError;
            }

            return eResult;
        }

        /// <summary>
        /// method to read the temperature from CounterBox via UART
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State ReadCountertemp(SerialPort UartPort, ref Counterbox Sensor)
        {
            var iRetry = 0;
            float[] fResult = new float[10];
            var eResult = Blue232State.Timeout;
            try
            {
                UartPort.NewLine = "\r";
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;

                for (int i = 0; i < 10; i++)
                {
                    fResult[i] = -1;
                }
                UartPort.ReadWaiting();
                var stAnswer = "";
                UartPort.DiscardInBuffer();
                // A single request with no retry loop. Up to two lines are read, stopping once 5
                // or more characters have arrived.
                UartPort.WriteLine("&e");
                do
                {
                    stAnswer += UartPort.ReadLine();
                    iRetry++;
                } while (stAnswer.Length < 5 && iRetry < 2);
                eResult = AnalyzeAnswerFloat(stAnswer, ref fResult);
                // Success is judged by slot 1 being filled. Slot 0 is then stored as the
                // temperature, and slot 1 is stored as the pressure only for the Counterbox box
                // type.
                if (fResult[1] != -1)
                {
                    Sensor.dfTemperature = fResult[0];
                    if (Sensor.Boxtype == Counterbox.Counterboxtype.Counterbox)
                    {
                        Sensor.dfPressure = fResult[1];
                    }
                    // A filled slot 1 makes the result OK whatever the parser returned.
                    eResult = Blue232State.OK;
                }
            }
            catch (TimeoutException ex)
            {
                Log.Information("Timeout on " + UartPort.PortName + ": " + ex.Message);
                eResult = Blue232State.Timeout;

            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                eResult = Blue232State.COMError;
            }

            return eResult;

        }
        

        /// <summary>
        /// method to read Counter from CounterBox via UART
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <param name="iCounter"></param>
        /// <returns></returns>
        public Blue232State ReadValuesCounter(SerialPort UartPort, ref Counter Sensor, int iCounter)
        {
            float[] fResult = new float[10];
            var iRetry = 0;
            var eResult = Blue232State.Timeout;
            // Each attempt is wrapped in its own try, so a timeout on the first request still
            // leaves the second attempt.
            do
            {
                iRetry++;
                try
                {
                    UartPort.NewLine = "\r";
                    UartPort.ReadTimeout = giTimecout;
                    UartPort.WriteTimeout = giTimecout;
                    for (int i = 0; i < 10; i++)
                    {
                        fResult[i] = -1;
                    }
                    UartPort.ReadWaiting();
                    var stAnswer = "";
                    UartPort.DiscardInBuffer();
                    // The counter number follows "E" as uppercase hexadecimal without padding:
                    // counter 10 sends "EA" and counter 16 sends "E10".
                    UartPort.WriteLine("E" + iCounter.ToString("X"));
                    int iTimecount = 0;
                    do
                    {
                        stAnswer += UartPort.ReadLine();
                        iTimecount++;
                    } while (stAnswer.Length < 5 && iTimecount < 2);
                    eResult = AnalyzeAnswerFloat(stAnswer, ref fResult);
                    eResult = Blue232State.OK;
                }
                catch (TimeoutException ex)
                {
                    Log.Information("Timeout on " + UartPort.PortName + ": " + ex.Message);
                    eResult = Blue232State.Timeout;

                }
                catch (Exception ex)
                {
                    Log.Warning("Unexpected Exception", ex);
                    eResult = Blue232State.COMError;
                }

            }
            while (iRetry < giRetries && fResult[0] == -1);


            // Whatever the last attempt returned, an empty slot 0 ends in Timeout with the counter
            // marked as Error.
            if (fResult[0] == -1)
            {
                eResult = Blue232State.Timeout;
                Sensor.State = Counter.Counterstates.Error;
            }
            else
            {
                Sensor.State = Counter.Counterstates.OK;
                // Convert.ToInt64 rounds the parsed float to the nearest whole number; for
                // example, 41.6 becomes 42. The reading and its local timestamp share the same
                // index.
                Sensor.lCounter[Sensor.iPointer] = Convert.ToInt64(fResult[0]);
                Sensor.DateCounter[Sensor.iPointer] = DateTime.Now;

                Sensor.lLastRaw = Sensor.lCounter[Sensor.iPointer];
                // iPointer advances modulo 30, so lCounter and DateCounter work as a 30-entry
                // ring: after index 29 comes 0, overwriting the oldest sample. Both arrays need at
                // least 30 entries, and lLastRaw keeps the newest value.
                Sensor.iPointer++;
                Sensor.iPointer = Sensor.iPointer % 30;
            }
            return eResult;
        }

        /// <summary>
        /// method to clear Counter from CounterBox via UART
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <param name="iCounter"></param>
        /// <returns></returns>
        public Blue232State ClearValuesCounter(SerialPort UartPort, ref Counter Sensor, int iCounter)
        {
            Blue232State eResult = Blue232State.Timeout;

            try
            {
                UartPort.NewLine = "\r";
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                
                float[] fResult = new float[10];
                for (int i = 0; i < 10; i++)
                {
                    fResult[i] = -1;
                }
                UartPort.ReadWaiting();
                var stAnswer = "";
                UartPort.DiscardInBuffer();
                // Uses the same hexadecimal counter numbering as ReadValuesCounter, with the "Z"
                // command: counter 10 sends "ZA".
                UartPort.WriteLine("Z" + iCounter.ToString("X"));
                int iTimecount = 0;
                do
                {
                    stAnswer += UartPort.ReadLine();
                    iTimecount++;
                } while (stAnswer.Length < 5 && iTimecount < 2);
                // Only a reply that contains "cleared" counts as success. Any other reply leaves
                // Timeout even though the device answered.
                if (stAnswer.Contains("cleared"))
                {
                    eResult = Blue232State.OK;
                }
            }
            catch (TimeoutException ex)
            {
                Log.Information("Timeout on " + UartPort.PortName + ": " + ex.Message);
                eResult = Blue232State.Timeout;

            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                eResult = Blue232State.COMError;
            }
            return eResult;
        }

        /// <summary>
        /// method to read the ID from SingleSensor
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State ReadID(SerialPort UartPort, ref SingleSensor Sensor)
        {
            UartPort.NewLine = "\r";
            int[] iResult = new int[10];
            var bResult = true;

            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;

                for (int i = 0; i < 10; i++)
                {
                    iResult[i] = -1;
                }
                var stAnswer = UartPort.ReadWaiting();
                stAnswer = "";
                UartPort.DiscardInBuffer();
                UartPort.WriteLine("&i");
                int iTimecout = 0;
                do
                {
                    stAnswer +=  UartPort.ReadLines(5,7);
                    iTimecout++;
                } while (stAnswer.Length < 5 && iTimecout < 2);
                // The reply is expected to start with "<id> <gas>". A leading space gives an empty
                // first token, which iPointer skips. For example, " 4711 CO :..." gives "",
                // "4711", "CO"; iPointer becomes 1 and the gas is token 2, "CO".
                var stIdGas = stAnswer.Split(' ');
                int iPointer = 0;
                if (stIdGas[iPointer] == "")
                {
                    iPointer++;
                }
                // The ID is taken as the first numeric token before ':', after the checksum check
                // in AnalyzeAnswerInt has passed.
                AnalyzeAnswerInt(stAnswer, ref iResult);
                // The sensor is updated only when an ID was parsed. The method returns OK for any
                // exchange that throws nothing, even when no ID was found.
                if (iResult[0] != -1)
                {
                    Sensor.iSensorID = iResult[0];
                    Sensor.stGas = stIdGas[iPointer + 1];
                }
            }
            catch (Exception ex)
            {
                Log.Information("Blue232State ReadID State Error",ex);
                bResult = false;
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        /// <summary>
        /// method to read the ID from Counter
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State ReadIDCounter(SerialPort UartPort, ref Counterbox Sensor)
        {
            bool bResult = true;
            int iCounter = 0;
            int[] iResult = new int[10];
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.NewLine = "\r";
                UartPort.WriteTimeout = giTimecout;
                for (int i = 0; i < 10; i++)
                {
                    iResult[i] = -1;
                }
                UartPort.ReadWaiting();
                var stAnswer = "";
                UartPort.DiscardInBuffer();
                UartPort.WriteLine("&i");
                // Reads at most two lines and stops as soon as the collected text reaches 5
                // characters.
                do
                {
                    stAnswer += UartPort.ReadLine();;
                    iCounter++;
                } while (stAnswer.Length < 5 && iCounter < 2);
                AnalyzeAnswerInt(stAnswer, ref iResult);
                // Only the numeric ID is taken from the counter box reply; no gas name is read.
                if (iResult[0] != -1)
                {
                    Sensor.iID = iResult[0];
                }
            }
            catch (Exception ex)
            {
                Log.Information("Blue232State ReadID ReadIDCounter Error",ex);
                bResult = false;
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        /// <summary>
        /// method to read the ID from BlueInOne
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State ReadID_Bio(SerialPort UartPort, ref BlueInOne Sensor)
        {
            int iCounter = 0;
            UartPort.NewLine = "\r";
            int[] iResult = new int[10];
            var eResult = Blue232State.Timeout;
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;

                for (int i = 0; i < 10; i++)
                {
                    iResult[i] = -1;
                }
                UartPort.ReadWaiting();
                var stAnswer = "";
                UartPort.DiscardInBuffer();
                UartPort.WriteLine("&i");
                do
                {
                    stAnswer += UartPort.ReadLine();
                    iCounter++;
                } while (stAnswer.Length < 5 && iCounter < 2);
                // Same token layout as ReadID, but two gas names follow the ID, for channels 0 and
                // 1. The third channel's gas is not set here.
                var stIdGas = stAnswer.Split(' ');
                int iPointer = 0;
                if (stIdGas[iPointer] == "")
                {
                    iPointer++;
                }
                AnalyzeAnswerInt(stAnswer, ref iResult);
                if (iResult[0] != -1)
                {
                    Sensor.Data.iSensorID = iResult[0];
                    // A reply that yields an ID but has too few tokens throws
                    // IndexOutOfRangeException, which the general catch reports as COMError.
                    Sensor.Data.BlueChannel[0].stGas = stIdGas[iPointer + 1];
                    Sensor.Data.BlueChannel[1].stGas = stIdGas[iPointer + 2];
                }
                eResult = Blue232State.OK;
            }
            catch (TimeoutException ex)
            {
                Log.Information("Timeout on " + UartPort.PortName + ": " + ex.Message);
                eResult = Blue232State.Timeout;

            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                eResult = Blue232State.COMError;
            }
            return eResult;
        }

        /// <summary>
        /// method to read the Sensorinformation from SingleSensor
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State ReadSensorinfo(SerialPort UartPort, ref SingleSensor Sensor)
        {

            int iCounter = 0;
            UartPort.NewLine = "\r";
            int[] iResult = new int[10];
            var eResult = Blue232State.OK;
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                UartPort.ReadWaiting();
                UartPort.DiscardInBuffer();
                UartPort.WriteLine("&s");
                var stAnswer = "";
                // Lines are joined again with '\n' because ReadLine strips the '\r' terminator.
                // Reading stops after 21 lines or 2000 characters. A device that falls silent
                // earlier causes a TimeoutException, which skips the analysis and discards the
                // lines gathered so far.
                do
                {
                    stAnswer += UartPort.ReadLine();
                    stAnswer += "\n";
                    iCounter++;
                } while (stAnswer.Length < 2000 && iCounter < 21);
                for (int i = 0; i < 10; i++)
                {
                    iResult[i] = -1;
                }
                // AnalyzeSensorInfo catches errors for each line, so one malformed line does not
                // stop the others from being applied.
                AnalyzeSensorInfo(stAnswer.Split('\n'), ref Sensor);
                if (iResult[1] != -1)
                {
                    Sensor.iSensorID = iResult[0];
                }
            }
            catch (TimeoutException ex)
            {
                Log.Information("Timeout on " + UartPort.PortName + ": " + ex.Message);
                eResult = Blue232State.Timeout;

            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                eResult = Blue232State.Timeout;
            }
            return eResult;
        }

        /// <summary>
        /// method to read the Sensorinformation from BlueInOne
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="Sensor"></param>
        /// <returns></returns>
        public Blue232State ReadSensorinfoBIO(SerialPort UartPort, ref BlueInOne Sensor)
        {

            int iCounter = 0;
            UartPort.NewLine = "\r";
            int[] iResult = new int[10];
            string stAnswer = "";
            var eResult = Blue232State.OK;
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                stAnswer = UartPort.ReadWaiting();
                stAnswer = "";
                UartPort.DiscardInBuffer();
                UartPort.WriteLine("&s");
                // Same collection scheme as ReadSensorinfo, with a larger budget of 70 lines or
                // 6000 characters for the longer multi-channel listing.
                do
                {
                    stAnswer += UartPort.ReadLine();
                    stAnswer += "\n";
                    iCounter++;
                } while (stAnswer.Length < 6000 && iCounter < 70);
                for (int i = 0; i < 10; i++)
                {
                    iResult[i] = -1;
                }
                // Only device-wide keys are applied from this listing. Unlike
                // AnalyzeSensorconfigBlueInOne, it does not split the reply into per-channel
                // sections.
                AnalyzeBlueInOneSensorconfig(stAnswer.Split('\n'), ref Sensor);
                if (iResult[1] != -1)
                {
                    Sensor.Data.iSensorID = iResult[0];
                }
            }
            catch (TimeoutException ex)
            {
                Log.Information("Timeout on " + UartPort.PortName + ": " + ex.Message);
                eResult = Blue232State.Timeout;

            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                eResult = Blue232State.COMError;
            }
            return eResult;
        }

        /// <summary>
        /// method to analys the sensorinformation lines of a SingleSensor
        /// </summary>
        /// <param name="stSensorinfo"></param>
        /// <param name="Sensor"></param>
        private void AnalyzeSensorInfo(string[] stSensorinfo, ref SingleSensor Sensor)
        {
            foreach (string stLine in stSensorinfo)
            {
                // Each line has its own try, so a line that fails to parse is logged and the loop
                // continues with the next line.
                try
                {

                    // The else-if chain stops at the first matching text, so an earlier, more
                    // general pattern takes the line before any later one.
                    if (stLine.Contains("Evterex Sensor V.:"))
                    {
                        string[] version = stLine.Split(':', '=');
                        // Field 1, between the first separator and the next one, has its trailing
                        // spaces trimmed. Field 2 is stored untrimmed.
                        Sensor.stSWVersion = version[1].TrimEnd(' ');
                        Sensor.stSerialNumber = version[2];


                    }
                    else if (stLine.Contains("ID ="))
                    {
                        string[] stSensorID = stLine.Split('=');
                        Sensor.iSensorID = int.Parse(stSensorID[1], info);
                    }
                    else if (stLine.Contains("Pressure offset ="))
                    {
                        // Splitting on 'B' as well cuts off a trailing unit that starts with 'B'.
                        // For example, "= 1.5 B..." leaves " 1.5 ", and float.Parse accepts the
                        // surrounding spaces.
                        string[] stPressureOffset = stLine.Split('=', 'B');
                        Sensor.flPressureOffset = float.Parse(stPressureOffset[1], info);
                    }
                    else if (stLine.Contains("Smoothing ="))
                    {
                        string[] stSmoothing = stLine.Split('=');
                        Sensor.iBufferSize = int.Parse(stSmoothing[1], info);
                    }
                    else if (stLine.Contains("Produced at "))
                    {
                        // Takes the third space-separated word, so the line must read "Produced at
                        // <value>" with single spaces. The value ends at the next space.
                        string[] stProduction = stLine.Split(' ');
                        Sensor.stProductionDate = stProduction[2];
                    }
                    else if (stLine.Contains("Operation Hours :"))
                    {
                        string[] stOperationHour = stLine.Split(':');
                        Sensor.iOperationHours = int.Parse(stOperationHour[1], info);
                    }
                    else if (stLine.Contains("Modbus-ID :"))
                    {
                        string[] stModbusAddress = stLine.Split(':');
                        Sensor.iModbusAddres = int.Parse(stModbusAddress[1], info);
                    }
                    else if (stLine.Contains("Modbus-Baudrate :"))
                    {
                        string[] stModbusBaudrate = stLine.Split(':');
                        Sensor.iBaudrate485 = int.Parse(stModbusBaudrate[1], info);
                    }
                    else if (stLine.Contains("last Calibration 1 Pt :"))
                    {
                        string[] stLast1PtCalib = stLine.Split(':');
                        Sensor.iLast1PtCalib = int.Parse(stLast1PtCalib[1], info);
                    }
                    else if (stLine.Contains("No. of Calibrations 1Pt :"))
                    {
                        string[] sti1PtCalibCounter = stLine.Split(':');
                        Sensor.i1PtCalibCounter = int.Parse(sti1PtCalibCounter[1], info);
                    }
                    else if (stLine.Contains("Gas ="))
                    {
                        string[] stGas = stLine.Split('=');
                        Sensor.stGas = stGas[1];
                    }
                    else if (stLine.Contains("Analog lower limit ="))
                    {
                        // Splitting on 'V' cuts off a volt unit: "Analog lower limit = 0.4V"
                        // leaves " 0.4", which parses as 0.4.
                        string[] stAnalogLowerLimit = stLine.Split('=', 'V');
                        Sensor.flAnalogLowerLimit = float.Parse(stAnalogLowerLimit[1], info);
                    }
                    else if (stLine.Contains("Analog upper limit ="))
                    {
                        string[] stAnalogUpperLimit = stLine.Split('=', 'V');
                        Sensor.flAnalogUpperLimit = float.Parse(stAnalogUpperLimit[1], info);
                    }
                    else if (stLine.Contains("Analog slope ="))
                    {
                        // Cuts the text at the first 'm', so a unit that starts with 'm' is
                        // dropped before parsing.
                        string[] stAnalogSlope = stLine.Split('=', 'm');
                        Sensor.flAnalogSlope = float.Parse(stAnalogSlope[1], info);
                    }
                    else if (stLine.Contains("Analog offset ="))
                    {
                        string[] stAnalogOffset = stLine.Split('=', 'V');
                        Sensor.flAnalogOffset = float.Parse(stAnalogOffset[1], info);
                    }
                    else if (stLine.Contains("1st calibration concentration ="))
                    {
                        string[] st1PtCalibConc = stLine.Split('=', 'V');
                        Sensor.flValueFirstCalib = float.Parse(st1PtCalibConc[1], info);
                    }
                    else if (stLine.Contains("KKorr ="))
                    {
                        string[] stKKorrFact = stLine.Split('=');
                        Sensor.flKKorr = float.Parse(stKKorrFact[1], info);
                    }
                    else if (stLine.Contains("last Calibration 2Pt :"))
                    {
                        string[] stLast2PtCalib = stLine.Split(':');
                        Sensor.iLast2PtCalib = int.Parse(stLast2PtCalib[1], info);
                    }
                    else if (stLine.Contains("No. of Calibrations 2Pt :"))
                    {
                        string[] sti2PtCalibs = stLine.Split(':');
                        Sensor.i2PtCalibCounter = int.Parse(sti2PtCalibs[1], info);
                    }
                    else if (stLine.Contains("Calibrated at"))
                    {
                        // Like "Produced at", the value is the third space-separated word.
                        string[] stCalibDate = stLine.Split(' ');
                        Sensor.stCalibDate = stCalibDate[2];
                    }
                    else if (stLine.Contains("Calibrator :"))
                    {
                        string[] stWorker = stLine.Split(':');
                        Sensor.stWorker = stWorker[1];
                    }
                }
                catch (Exception ex)
                {
                    Log.Information("Blue232State AnalyzeSensorInfo Error", ex);
                }

            }
        }

        /// <summary>
        /// method to write a Pressure via UART
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="flPressure"></param>
        /// <returns></returns>
        public Blue232State WritePressure(SerialPort UartPort, float flPressure)
        {            
            bool bResult = true;
            int iCounter = 0;
            UartPort.NewLine = "\r";


            var stAnswer = "";
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                stAnswer = UartPort.ReadWaiting();
                stAnswer = "";
                UartPort.DiscardInBuffer();
                // A two-step handshake: "&b" asks for input, the device answers with a ">>"
                // prompt, and then the pressure is sent as text.
                UartPort.WriteLine("&b");
                do
                {
                    iCounter++;
                    stAnswer += UartPort.ReadLine();
                } while (stAnswer.Contains(">>") == false && iCounter < 2);
                // Formatted with info, so the device always gets '.' as the decimal point; for
                // example, 1013.25f is sent as "1013.25". stAnswer now starts with this text, and
                // the reply is appended to it.
                stAnswer = flPressure.ToString(info);
                UartPort.WriteLine(stAnswer);
                // iCounter is not reset, so both waits share one read budget. This do-while always
                // reads at least once, but only once if the first wait already used two reads.
                do
                {
                    iCounter++;
                    stAnswer += UartPort.ReadLine();
                } while (stAnswer.Contains("D") == false && iCounter < 2);
            }

            catch (Exception ex)
            {
                Log.Information("Blue232State AnalyzeSensorInfo Error",ex);
                bResult = false;
            }

            // The reply text is not checked: OK means only that no read or write threw.
            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }


        /// <summary>
        /// method to do a 1 Point calibration for BlueInOne and SingleSensor
        /// </summary>
        /// <param name="UartPort"></param>
        /// <returns></returns>
        public Blue232State Do1Pt(SerialPort UartPort)
        {
            bool bResult = true;
            int iCounter = 0;
            UartPort.NewLine = "\r";

            var stAnswer = "";
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                
                stAnswer = UartPort.ReadWaiting();
                stAnswer = "";
                UartPort.DiscardInBuffer();
                // Waits for "OK" for at most two lines. The result again reflects only whether an
                // exception occurred, not whether "OK" arrived.
                UartPort.WriteLine("&k");
                do
                {
                    iCounter++;
                    stAnswer += UartPort.ReadLine();
                } while (stAnswer.Contains("OK") == false && iCounter < 2);
            }

            catch (Exception ex)
            {
                Log.Information("Blue232State AnalyzeSensorInfo Error",ex);
                bResult = false;
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        /// <summary>
        /// method to do a 2 Point calibration for singleSensor
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="dfValue"></param>
        /// <returns></returns>
        public Blue232State Do2PtSingle(SerialPort UartPort, float dfValue)
        {
            bool bResult = true;
            int iCounter = 0;
            UartPort.NewLine = "\r";
            var stAnswer = "";
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                
                stAnswer = UartPort.ReadWaiting();
                stAnswer = "";
                UartPort.DiscardInBuffer();
                // Same prompt-and-value handshake as WritePressure, with "&2" as the command and
                // an "F" in the text as the end marker.
                UartPort.WriteLine("&2");
                do
                {
                    iCounter++;
                    stAnswer += UartPort.ReadLine();
                } while (stAnswer.Contains(">>") == false && iCounter < 2);
                stAnswer = dfValue.ToString(info);
                UartPort.WriteLine(stAnswer);
                do
                {
                    iCounter++;
                    stAnswer += UartPort.ReadLine();
                } while (stAnswer.Contains("F") == false && iCounter < 2);
            }

            catch (Exception ex)
            {
                Log.Information("Blue232State AnalyzeSensorInfo Error",ex);
                bResult = false;
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        /// <summary>
        /// method to do a 2 Point calibration for BlueInOne
        /// </summary>
        /// <param name="UartPort"></param>
        /// <param name="dfValue"></param>
        /// <param name="iChannel"></param>
        /// <returns></returns>
        public Blue232State Do2PtBio(SerialPort UartPort, float dfValue, int iChannel)
        {
            bool bResult = true;
            int iCounter = 0;
            UartPort.NewLine = "\r";

            var stAnswer = "";
            try
            {
                UartPort.ReadTimeout = giTimecout;
                UartPort.WriteTimeout = giTimecout;
                
                stAnswer = UartPort.ReadWaiting();
                stAnswer = "";
                UartPort.DiscardInBuffer();
                // Channels 1 to 3 map to the commands "&1" to "&3". Any other value writes no
                // command, yet the method still waits for ">>" and sends the value.
                switch (iChannel)
                {
                    case 1:
                        UartPort.WriteLine("&1");
                        break;
                    case 2:
                        UartPort.WriteLine("&2");
                        break;
                    case 3:
                        UartPort.WriteLine("&3");
                        break;
                }
                do
                {
                    iCounter++;
                    stAnswer += UartPort.ReadLine();
                } while (stAnswer.Contains(">>") == false && iCounter < 2);
                // The value is sent with '.' as the decimal point, whatever the local culture is.
                UartPort.WriteLine(dfValue.ToString(info));
                do
                {
                    iCounter++;
                    stAnswer += UartPort.ReadLine();
                } while (stAnswer.Contains("OK") == false && iCounter < 2);
            }

            catch (Exception ex)
            {
                Log.Information("Blue232State AnalyzeSensorInfo Error",ex);
                bResult = false;
            }

            var eResult = Blue232State.Timeout;
            if (bResult == true)
            {
                eResult = Blue232State.OK;
            }
            return eResult;
        }

        #endregion

        #region common COM functions
        /// <summary>
        /// method to get all values and settings from BlueInOne
        /// </summary>
        /// <param name="Port"></param>
        /// <param name="Bio"></param>
        public static void BioCom(SerialPort Port, ref BlueInOne Bio)
        {
            // A new instance is created for each poll and disposed at the end, so no state carries
            // over between polls.
            Blue232 MyBlue232 = new Blue232();
            var eResult = MyBlue232.ReadID_Bio(Port, ref Bio);
            // Only the result of ReadValuesBio steers the switch; the result of ReadID_Bio is not
            // used.
            eResult = MyBlue232.ReadValuesBio(Port, ref Bio);

            // COMError and the states with no case here, such as Wait or LicenseError, change
            // nothing on Bio.
            switch (eResult)
            {
                case Blue232State.Heatup:
                    Bio.Preferences.ModState = BlueInOneModbusStates.OK;
                    Bio.Data.iState = (int)Blue232State.Heatup;
                    break;
                case Blue232State.OK:
                    Bio.Preferences.ModState = BlueInOneModbusStates.OK;

                    // The full configuration listing is read only after a successful value poll
                    // and only when a refresh was requested. The flag is then cleared whatever
                    // that read returned.
                    if (Bio.Data.bRefreshAll == true)
                    {
                        MyBlue232.ReadSensorinfoBIO(Port, ref Bio);
                        Bio.Data.bRefreshAll = false;
                    }
                    Bio.Data.iRetrycounter = 0;
                    Bio.Data.iState = (int)Blue232State.OK;

                    
                    // Calibrations run only after a successful value poll. Each request flag is
                    // cleared after one attempt, whether or not the calibration succeeded.
                    if (Bio.Data.bDo1Pt == true)
                    {
                        MyBlue232.Do1Pt(Port);
                        Bio.Data.bDo1Pt = false;
                    }
                    if(Bio.Data.BlueChannel[0].bDo2Point == true)
                    {
                        // BlueChannel index 0 maps to calibration channel 1, and so on up to index
                        // 2 and channel 3.
                        MyBlue232.Do2PtBio(Port, Bio.Data.BlueChannel[0].fl2PointCalibValue, 1);
                        Bio.Data.BlueChannel[0].bDo2Point = false;
                    }
                    if (Bio.Data.BlueChannel[1].bDo2Point == true)
                    {
                        MyBlue232.Do2PtBio(Port, Bio.Data.BlueChannel[1].fl2PointCalibValue, 2);
                        Bio.Data.BlueChannel[1].bDo2Point = false;
                    }

                    if (Bio.Data.BlueChannel[2].bDo2Point == true)
                    {
                        MyBlue232.Do2PtBio(Port, Bio.Data.BlueChannel[2].fl2PointCalibValue, 3);
                        Bio.Data.BlueChannel[2].bDo2Point = false;
                    }

                    break;
                case Blue232State.Timeout:
                    Bio.Preferences.ModState = BlueInOneModbusStates.Timeout;
                    // Counts failed polls in a row; a successful poll resets the count to 0.
                    Bio.Data.iRetrycounter++;
                    break;
                case Blue232State.Signalerror:
                    Bio.Preferences.ModState = BlueInOneModbusStates.OK;
                    Bio.Data.iState = (int)Blue232State.Signalerror;
                    break;
            }
            MyBlue232.Dispose();
        }

        /// <summary>
        /// method to get all values and settings from SingleSensor
        /// </summary>
        /// <param name="Port"></param>
        /// <param name="Single"></param>
        public static void SingleCom(SerialPort Port, ref SingleSensor Single)
        {
            Blue232 MyBlue232 = new Blue232();
            // ReadID runs first and its result is not used, but it may set iSensorID, which the
            // check below relies on.
            MyBlue232.ReadID(Port, ref Single);
            var eResult = MyBlue232.ReadValues(Port, ref Single);
            switch (eResult)
            {
                case Blue232State.Heatup:
                    Single.State = Blue232State.Heatup;
                    break;
                case Blue232State.OK:
                    // The sensor information is also read when no ID has been learned yet, because
                    // iSensorID is still 0.
                    if (Single.bRefreshAll == true ||
                        Single.iSensorID == 0)
                    {
                        MyBlue232.ReadSensorinfo(Port, ref Single);
                        Single.bRefreshAll = false;
                    }
                    Single.iRetrycounter = 0;
                    Single.State = Blue232State.OK;
                    // As in BioCom, each calibration request runs once and its flag is cleared
                    // whatever the outcome.
                    if (Single.bDo1Pt == true)
                    {
                        MyBlue232.Do1Pt(Port);
                        Single.bDo1Pt = false;
                    }
                    if (Single.bDo2Point == true)
                    {
                        MyBlue232.Do2PtSingle(Port, Single.fl2PointCalibValue);
                        Single.bDo2Point = false;
                    }
                    break;
                // ReadValues has already set State to COMError for this case; only the retry count
                // changes here.
                case Blue232State.Timeout:
                    Single.iRetrycounter++;
                    break;
                case Blue232State.Signalerror:
                    Single.State = Blue232State.Signalerror;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Resolved once, through the logger's service provider, when the static initializer runs.
        /// All instances share it, including the static parsers.
        /// </summary>
        private static EvteRexLogger.ILog<Blue232> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<Blue232>>();

    }
}
