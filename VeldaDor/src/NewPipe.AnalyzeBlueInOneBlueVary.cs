/*
 * Turns a text listing of "key: value" lines into field updates on one element of gv.gBlueInOne or
 * gv.gBlueVary, chosen by the index i. Both readers follow the same path: split on '\n', split
 * each line on ':', trim leading spaces from the value, match the key in a switch, and convert the
 * value into the target field while setting a flag that becomes the return value. Most numeric
 * conversions use the class field numberFormatInfo, but both ComLine keys and the later Vary
 * controller integers use the current culture instead. Neither reader clears fields first, so
 * anything the listing does not mention keeps its earlier value. The element at i is only indexed
 * when a key matches.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WSMBS;
using WSMBT;

namespace VeldaDor
{
    public partial class NewPipe : IDisposable
    {
        /// <summary>
        /// Copies every recognised "key: value" line of stTemp into gBlueInOne[i] and returns true
        /// if at least one key matched. An empty or wholly unknown listing returns false and
        /// changes nothing. A value that fails to convert throws out of the method. Entries copied
        /// before that line stay written, so the element can be left partly updated.
        /// </summary>
        private bool AnalyzeDataBlueInOne(int i, string stTemp, ref Globalvars gv)
        {
            // c becomes true on the first recognised key and never goes back to false.
            var c = false;            

            // The split is on '\n' only. With "\r\n" line ends, each value keeps its trailing
            // '\r'. Numeric conversion tolerates this as trailing white space, but string fields
            // store it as is.
            var words = stTemp.Split('\n');

            // Each element of words is handled on its own, including an empty last element left by
            // a trailing '\n'. Line order matters only when two lines write the same field.
            foreach (var w in words)
            {
                // The line must split into exactly two parts. Any value that itself contains ':'
                // gives three or more parts, so that line is skipped without notice and does not
                // count as recognised.
                var p = w.Split(':');
                // For example "Temperature: 21.5" splits into "Temperature" and " 21.5", passes
                // this test, and after the trim below stores 21.5. A line with no colon, such as
                // "Temperature 21.5", or a blank line gives one part and is dropped here.
                if (p.Length == 2)
                {
                    //trim space
                    p[1] = p[1].TrimStart(' ');

                    // Keys are matched exactly and case-sensitively, with no trimming of the key.
                    // A leading space or different casing falls through to default. When a key
                    // appears twice, the later line wins.
                    switch (p[0])
                    {
                        // The string cases, starting with this one, store p[1] after only the
                        // leading-space trim. Leading tabs and trailing spaces stay in stName. An
                        // empty value such as "Sensor Name:" stores an empty string and still
                        // counts as recognised.
                        case "Sensor Name":
                            gv.gBlueInOne[i].Preferences.stName = p[1];
                            c = true;
                            break;
                        // Fermenter and Port are copied as text without any conversion, so their
                        // value can never make the method throw.
                        case "Fermenter":
                            gv.gBlueInOne[i].Preferences.stFermenter = p[1];
                            c = true;
                            break;
                        case "Port":
                            gv.gBlueInOne[i].Preferences.stPort = p[1];                            
                            c = true;
                            break;
                        // ComLine goes into Preferences next to stName, stFermenter and stPort,
                        // while the measured values further down go into Data. Both parts belong
                        // to the same element i.
                        case "ComLine":
                            // int.Parse uses the current culture and throws on an empty or
                            // non-numeric value, which aborts the remaining lines.
                            gv.gBlueInOne[i].Preferences.ComLineNumber = int.Parse(p[1]);                            
                            c = true;
                            break;
                        // Sensor Type lands in Data.stSensorName, a different field from the
                        // Preferences.stName that Sensor Name fills. Both keys can appear in one
                        // listing without overwriting each other.
                        case "Sensor Type":
                            gv.gBlueInOne[i].Data.stSensorName = p[1];
                            c = true;
                            break;
                        // Channel 0 holds the CO2 values and channel 1 the O2 values throughout
                        // this switch.
                        case "CO2":
                            // numberFormatInfo fixes the decimal separator, so parsing does not
                            // depend on the machine culture. A value with a different separator
                            // throws FormatException or is misread.
                            gv.gBlueInOne[i].Data.BlueChannel[0].flSignalResult = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // O2 mirrors CO2 on channel 1. BlueChannel needs at least two entries, or
                        // the access to index 1 throws after every earlier line has already been
                        // applied.
                        case "O2":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flSignalResult = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // This writes the same field as "CO2 relative Signal", so whichever of the
                        // two comes later in the listing decides the value.
                        case "CO2 Relative":
                            gv.gBlueInOne[i].Data.BlueChannel[0].flSignalRealative = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // This shares its target field with "O2 relative Signal", and the later
                        // line wins.
                        case "O2 Relative":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flSignalRealative = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // The humidity, pressure and temperature values go into single fields on
                        // Data, not into a channel. "Temperature: 21.5" stores 21.5f, while
                        // "Temperature: abc" throws FormatException.
                        case "Absolute Humidity":
                            gv.gBlueInOne[i].Data.flHumidityAbs = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Relative Humidity":
                            gv.gBlueInOne[i].Data.flHumidityRel = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Pressure":
                            gv.gBlueInOne[i].Data.flPressure = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // Pressure and Pressure Offset are kept as two separate values. Nothing
                        // here adds the offset into flPressure.
                        case "Pressure Offset":
                            gv.gBlueInOne[i].Data.flPressureOffset = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Temperature":
                            gv.gBlueInOne[i].Data.flTemperature = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Pressure Source":
                            // This is stored as a plain integer with no check of its range.
                            gv.gBlueInOne[i].Data.iPressureSource = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // The integer keys from here on go through Convert.ToInt32 with
                        // numberFormatInfo. A fractional value such as "9600.0" throws
                        // FormatException, because the integer parse style allows no decimal
                        // point. A value beyond the Int32 range throws OverflowException.
                        case "Baudrate 232":
                            gv.gBlueInOne[i].Data.iBaudrate232 = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // The Versionsstring value is copied into Data.stDecryptedKey as text. No
                        // conversion or decoding is applied here.
                        case "Versionsstring":
                            gv.gBlueInOne[i].Data.stDecryptedKey = p[1];
                            c = true;
                            break;
                        case "Baudrate 485":
                            gv.gBlueInOne[i].Data.iBaudrate485 = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Parity 485":
                            gv.gBlueInOne[i].Data.iParity485 = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Buffer Size":
                            gv.gBlueInOne[i].Data.iBufferSize = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // Modbus Address and Modbus Set Address write different fields: the first
                        // goes to Data.iModbusAddres and the second to Preferences.iModbusID. The
                        // Vary reader instead maps Modbus Address to Controller.iModbusID.
                        case "Modbus Address":
                            gv.gBlueInOne[i].Data.iModbusAddres = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Modbus Set Address":
                            gv.gBlueInOne[i].Preferences.iModbusID = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Relay":
                            gv.gBlueInOne[i].Data.iRelay = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor ID":
                            gv.gBlueInOne[i].Data.iSensorID = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Modbus Extended":
                            gv.gBlueInOne[i].Data.iModbusExtended = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // Serial Number stays text, so leading zeros and letters are kept exactly
                        // as sent, unlike the integer Sensor ID above.
                        case "Serial Number":
                            gv.gBlueInOne[i].Data.stSerialNumber = p[1];
                            c = true;
                            break;
                        case "State":
                            gv.gBlueInOne[i].Data.iState = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Modbus State":
                            // The text is handed to BlueHelper.ModbusStateInterpreter instead of
                            // being parsed numerically here.
                            gv.gBlueInOne[i].Preferences.ModState = BlueHelper.ModbusStateInterpreter(p[1]);
                            c = true;
                            break;
                        // Operation Hours and Last Factory Visit are plain integers on Data here,
                        // parsed with numberFormatInfo.
                        case "Operation Hours":
                            gv.gBlueInOne[i].Data.iOperationHours = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Last Factory Visit":
                            gv.gBlueInOne[i].Data.iLastFactoryVisit = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // The CO2 keys below follow one pattern: "CO2 " plus a field label, with
                        // the value written into BlueChannel[0]. The O2 block further down writes
                        // the same fields on BlueChannel[1].
                        case "CO2 2 point calb value":
                            gv.gBlueInOne[i].Data.BlueChannel[0].fl2PointCalibValue = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 Analog out":
                            gv.gBlueInOne[i].Data.BlueChannel[0].flAnalogOut = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 Analog lower limit":
                            gv.gBlueInOne[i].Data.BlueChannel[0].flAnalogLowerLimit = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 Analog upper limit":
                            gv.gBlueInOne[i].Data.BlueChannel[0].flAnalogUpperLimit = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 Analog slope":
                            gv.gBlueInOne[i].Data.BlueChannel[0].flAnalogSlope = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 Analog Offset":
                            gv.gBlueInOne[i].Data.BlueChannel[0].flAnalogOffset = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 First calibration Value":
                            gv.gBlueInOne[i].Data.BlueChannel[0].flValueFirstCalib = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 relative Signal":
                            gv.gBlueInOne[i].Data.BlueChannel[0].flSignalRealative = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // The calibration hour stamps and counters are Int32 values. "CO2 no of
                        // 1pt calib: 4" stores 4, and a negative number is accepted as well,
                        // because nothing here limits the range.
                        case "CO2 hr at last 1pt calib":
                            gv.gBlueInOne[i].Data.BlueChannel[0].iLast1PtCalib = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 no of 1pt calib":
                            gv.gBlueInOne[i].Data.BlueChannel[0].i1PtCalibCounter = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 last 2pt calib":
                            gv.gBlueInOne[i].Data.BlueChannel[0].iLast2PtCalib = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 no of 2pt calib":
                            gv.gBlueInOne[i].Data.BlueChannel[0].i2PtCalibCounter = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // Gas and Worker are free text on the channel. An empty value stores an
                        // empty string rather than leaving the old text in place.
                        case "CO2 Gas":
                            gv.gBlueInOne[i].Data.BlueChannel[0].stGas = p[1];
                            c = true;
                            break;
                        case "CO2 Worker":
                            gv.gBlueInOne[i].Data.BlueChannel[0].stWorker = p[1];
                            c = true;
                            break;
                        // The Korr values are floats like the other channel numbers.
                        // Convert.ToSingle parses with the float style, so exponent forms such as
                        // "1e-3" are accepted.
                        case "CO2 1pt Korr":
                            gv.gBlueInOne[i].Data.BlueChannel[0].fl1PtKorr = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "CO2 2pt Korr":
                            gv.gBlueInOne[i].Data.BlueChannel[0].fl2PtKorr = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // From here the O2 keys mirror the CO2 block field for field, writing
                        // channel 1. Keeping the two channels in step means adding each new field
                        // to both blocks.
                        case "O2 2 point calb value":
                            gv.gBlueInOne[i].Data.BlueChannel[1].fl2PointCalibValue = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 Analog out":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flAnalogOut = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 Analog lower limit":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flAnalogLowerLimit = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 Analog upper limit":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flAnalogUpperLimit = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 Analog slope":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flAnalogSlope = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 Analog Offset":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flAnalogOffset = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 First calibration Value":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flValueFirstCalib = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 relative Signal":
                            gv.gBlueInOne[i].Data.BlueChannel[1].flSignalRealative = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 hr at last 1pt calib":
                            gv.gBlueInOne[i].Data.BlueChannel[1].iLast1PtCalib = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 no of 1pt calib":
                            gv.gBlueInOne[i].Data.BlueChannel[1].i1PtCalibCounter = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 last 2pt calib":
                            gv.gBlueInOne[i].Data.BlueChannel[1].iLast2PtCalib = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 no of 2pt calib":
                            gv.gBlueInOne[i].Data.BlueChannel[1].i2PtCalibCounter = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 Gas":
                            gv.gBlueInOne[i].Data.BlueChannel[1].stGas = p[1];
                            c = true;
                            break;
                        case "O2 Worker":
                            gv.gBlueInOne[i].Data.BlueChannel[1].stWorker = p[1];
                            c = true;
                            break;
                        case "O2 1pt Korr":
                            gv.gBlueInOne[i].Data.BlueChannel[1].fl1PtKorr = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "O2 2pt Korr":
                            gv.gBlueInOne[i].Data.BlueChannel[1].fl2PtKorr = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;                        
                        case "min":
                            // An entry named min sets flMinimum. Nothing here compares it with
                            // max, so min may exceed max.
                            gv.gBlueInOne[i].Preferences.flMinimum = 
                                Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // max lands in Preferences.flMaximum beside flMinimum. A listing may set
                        // only one of the pair, and the other keeps its previous value.
                        case "max":
                            gv.gBlueInOne[i].Preferences.flMaximum = 
                                Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // Unit is stored as text in Preferences and is not used to scale any of
                        // the numbers read in this method.
                        case "Unit":
                            gv.gBlueInOne[i].Preferences.stUnit = p[1];
                            c = true;
                            break;
                        case "Function":
                            // The integer is cast straight to the enum without a range check, so
                            // an undefined number is stored as is.
                            gv.gBlueInOne[i].Preferences.Sensortype = (Sensortype)
                                Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // The colour keys store the text as given, with no parsing into a colour
                        // value, so any text, including an empty one, is accepted.
                        case "ColorCO2":
                            gv.gBlueInOne[i].Data.BlueChannel[0].stColor = p[1];
                            c = true;
                            break;
                        case "ColorO2":
                            gv.gBlueInOne[i].Data.BlueChannel[1].stColor = p[1];
                            c = true;
                            break;
                        // The environment colours sit on Data itself rather than on a channel,
                        // matching where the humidity, pressure and temperature values are stored.
                        case "ColorHumAbs":
                            gv.gBlueInOne[i].Data.stColHumAbs = p[1];
                            c = true;
                            break;
                        case "ColorHumRel":
                            gv.gBlueInOne[i].Data.stColHumRel = p[1];
                            c = true;
                            break;
                        case "ColorPressure":
                            gv.gBlueInOne[i].Data.stColPressure = p[1];
                            c = true;
                            break;
                        case "ColorTemperature":
                            gv.gBlueInOne[i].Data.stColTemperature = p[1];
                            c = true;
                            break;
                        // An unknown key does not stop the loop, and the lines after it are still
                        // examined.
                        default:
                            break;
                    }
                }
            }

            // c is true as soon as one line was applied, even if every other line was unknown.
            // When a conversion throws, no value is returned at all.
            return c;
        }

        /// <summary>
        /// Copies a listing into gBlueVary[i] and returns true if at least one key matched. Keys
        /// containing '~' address one entry of Sensors, and all other keys go to Controller. A
        /// conversion failure throws, and the lines already applied stay in place.
        /// </summary>
        private bool AnalyzeDataBlueVary(int i, string stTemp, ref Globalvars gv)
        {
            // This is set by any recognised line, whether it is a sensor line or a controller
            // line.
            var c = false;            

            // Lines are split on '\n' as in AnalyzeDataBlueInOne. A null stTemp throws here before
            // any field is touched.
            var words = stTemp.Split('\n');

            foreach (var w in words)
            {
                // Only lines with exactly one ':' pass the test below, so a sensor line must carry
                // its value after its only colon, as in "S~0~value: 4.2".
                var p = w.Split(':');
                if (p.Length == 2)
                {
                    //trim space
                    p[1] = p[1].TrimStart(' ');

                    // A sensor key has the form "x~n~field", where the part before the first '~'
                    // is ignored. For example "S~2~Gas: N2" sets Sensors[2].stGas to "N2". A key
                    // with fewer than three parts throws IndexOutOfRangeException at fu[2], and a
                    // value of n outside Sensors throws as well.
                    if (p[0].Contains('~'))
                    {
                        // Only p[0] is split, so a '~' inside the value does not make the line a
                        // sensor line. Parts after fu[2] are ignored: "S~1~Gas~x: O2" still
                        // matches Gas on Sensors[1].
                        string[] fu = p[0].Split('~');
                        // This uses int.Parse with the current culture and no check, so a
                        // non-numeric index throws FormatException before any field is written.
                        int iChannel = int.Parse(fu[1]);

                        // iChannel is parsed before the field name is checked, so "S~x~Unknown: 1"
                        // throws even though Unknown matches nothing. Sensors[iChannel] is indexed
                        // only inside a matching case, so "S~99~Unknown: 1" passes without
                        // touching Sensors.
                        switch (fu[2])
                        {
                            // value is the sensor reading and goes into flSignalResult, like the
                            // CO2 and O2 keys of the InOne reader. Field names are case-sensitive,
                            // and "Analog offset" here uses a lower-case "offset", unlike the
                            // InOne key "CO2 Analog Offset".
                            case "value":
                                gv.gBlueVary[i].Sensors[iChannel].flSignalResult = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;

                            case "2 point calb value":
                                gv.gBlueVary[i].Sensors[iChannel].fl2PointCalibValue = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;

                            case "Analog lower limit":
                                gv.gBlueVary[i].Sensors[iChannel].flAnalogLowerLimit = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;

                            case "Analog upper limit":
                                gv.gBlueVary[i].Sensors[iChannel].flAnalogUpperLimit = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;

                            case "Analog slope":
                                gv.gBlueVary[i].Sensors[iChannel].flAnalogSlope = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "Analog offset":
                                gv.gBlueVary[i].Sensors[iChannel].flAnalogOffset = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "First calibration Value":
                                gv.gBlueVary[i].Sensors[iChannel].flValueFirstCalib = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;

                            case "hr at last 1pt calib":
                                gv.gBlueVary[i].Sensors[iChannel].iLast1PtCalib = Convert.ToInt32(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "no of 1pt calib":
                                gv.gBlueVary[i].Sensors[iChannel].i1PtCalibCounter = Convert.ToInt32(p[1], numberFormatInfo);
                                c = true;
                                break;
                            // The 2pt stamp key here is "hr at last 2pt calib", while the InOne
                            // reader uses "CO2 last 2pt calib". Both fill a field named
                            // iLast2PtCalib.
                            case "hr at last 2pt calib":
                                gv.gBlueVary[i].Sensors[iChannel].iLast2PtCalib = Convert.ToInt32(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "no of 2pt calib":
                                gv.gBlueVary[i].Sensors[iChannel].i2PtCalibCounter = Convert.ToInt32(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "Gas":
                                gv.gBlueVary[i].Sensors[iChannel].stGas = p[1];
                                c = true;
                                break;
                            case "Worker":
                                gv.gBlueVary[i].Sensors[iChannel].stWorker = p[1];
                                c = true;
                                break;
                            // Color writes stColValue on the sensor, not stColor as the InOne
                            // channels do.
                            case "Color":
                                gv.gBlueVary[i].Sensors[iChannel].stColValue = p[1];
                                c = true;
                                break;
                            case "1pt Korr":
                                gv.gBlueVary[i].Sensors[iChannel].fl1PtKorr = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "2pt Korr":
                                gv.gBlueVary[i].Sensors[iChannel].fl2PtKorr = Convert.ToSingle(p[1], numberFormatInfo);
                                c = true;
                                break;
                            // Status, Operation Hours, Sensor ID and Remaining Hours are Int32
                            // values per sensor, converted with numberFormatInfo. "S~0~Remaining
                            // Hours: 1200" stores 1200 on Sensors[0].
                            case "Status":
                                gv.gBlueVary[i].Sensors[iChannel].iStatus = Convert.ToInt32(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "Operation Hours":
                                gv.gBlueVary[i].Sensors[iChannel].iOperationHours = Convert.ToInt32(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "Sensor ID":
                                gv.gBlueVary[i].Sensors[iChannel].iSensorID = Convert.ToInt32(p[1], numberFormatInfo);
                                c = true;
                                break;
                            case "Remaining Hours":
                                gv.gBlueVary[i].Sensors[iChannel].iRemainingHours = Convert.ToInt32(p[1], numberFormatInfo);
                                c = true;
                                break;
                            // An unknown sensor field leaves c unchanged, and the continue below
                            // still applies, so the controller switch never sees the line.
                            default:
                                break;
                        }

                        // This skips the controller switch, so per-sensor fields such as
                        // "Operation Hours" or "Sensor ID" never overwrite the controller fields
                        // of the same name.
                        continue;
                    }

                    // There is no default branch. An unknown key simply leaves c unchanged.
                    switch (p[0])
                    {
                        #region BlueVaryController
                        // Controller keys write only to gv.gBlueVary[i].Controller. A controller
                        // line never touches Sensors.
                        case "Sensor Name":
                            gv.gBlueVary[i].Controller.stName = p[1];
                            c = true;
                            break;
                        case "Fermenter":
                            gv.gBlueVary[i].Controller.stFermenter = p[1];
                            c = true;
                            break;
                        // min and max use the same float conversion with numberFormatInfo as in
                        // the InOne reader, but are stored on Controller.
                        case "min":
                            gv.gBlueVary[i].Controller.flMinimum = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "max":
                            gv.gBlueVary[i].Controller.flMaximum = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Unit":
                            gv.gBlueVary[i].Controller.stUnit = p[1];
                            c = true;
                            break;
                        case "ComLine":
                            
                            // Unlike the InOne reader, a non-numeric ComLine is skipped here
                            // instead of throwing. The continue moves on to the next line without
                            // marking it recognised.
                            if (!int.TryParse(p[1], out int tmpLine))                            
                                continue;                            
                            gv.gBlueVary[i].Controller.ComLineNumber = tmpLine;
                            c = true;
                            break;

                        case "Port":
                            gv.gBlueVary[i].Controller.stPort = p[1];
                            c = true;
                            break;
                        // Function casts to the same Sensortype enum as the InOne reader, here
                        // stored on Controller, and the cast is likewise unchecked.
                        case "Function":
                            gv.gBlueVary[i].Controller.Sensortype = (Sensortype)
                                Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Interface Type":
                            // The cast is unchecked, so any integer becomes a BlueVaryInterface
                            // value even if no member is defined for it.
                            gv.gBlueVary[i].Controller.Interfacetype = (BlueVaryInterface)
                                Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // The environment values are floats on Controller. There is no Pressure
                        // Offset key in this reader.
                        case "Absolute Humidity":
                            gv.gBlueVary[i].Controller.flHumidityAbs = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Relative Humidity":
                            gv.gBlueVary[i].Controller.flHumidityRel = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Pressure":
                            gv.gBlueVary[i].Controller.flPressure = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;                      
                        case "Temperature":
                            gv.gBlueVary[i].Controller.flTemperature = Convert.ToSingle(p[1], numberFormatInfo);
                            c = true;
                            break;                        
                        // Baud rates and parity are stored as Int32 values, and a listed value is
                        // not compared with any set of supported rates.
                        case "Baudrate 232":
                            gv.gBlueVary[i].Controller.iBaudrate232 = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Baudrate 485":
                            gv.gBlueVary[i].Controller.iBaudrate485 = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Parity 485":
                            gv.gBlueVary[i].Controller.iParity485 = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Modbus Address":
                            // Convert.ToUInt16 accepts only 0 to 65535. A larger or negative value
                            // throws OverflowException.
                            gv.gBlueVary[i].Controller.iModbusID = Convert.ToUInt16(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "IP-Port":
                            // The port is held as UInt16, so a value outside 0 to 65535 throws
                            // OverflowException.
                            gv.gBlueVary[i].Controller.iPort = Convert.ToUInt16(p[1], numberFormatInfo);
                            c = true;
                            break;
                        case "State TCP":
                            // The raw number is cast to WSMBT.Result without validation. The same
                            // holds for WSMBS.Result below.
                            gv.gBlueVary[i].Controller.TCPModState = (WSMBT.Result)
                                Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // Both WSMBS and WSMBT are imported at the top and each supplies a Result
                        // type, so the two casts keep their namespace prefix to tell them apart.
                        case "State RTU":
                            gv.gBlueVary[i].Controller.RTUModState = (WSMBS.Result)
                                Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // Sensorstate is a separate key from State further down: it stores a plain
                        // integer in iSensorState, while State becomes a BlueInOneModbusStates
                        // value.
                        case "Sensorstate":
                            gv.gBlueVary[i].Controller.iSensorState = Convert.ToInt32(p[1], numberFormatInfo);
                            c = true;
                            break;
                        // The Controller colour fields are named stColorAbsHum and stColorRelHum,
                        // unlike the InOne fields fed by the same keys.
                        case "ColorHumAbs":
                            gv.gBlueVary[i].Controller.stColorAbsHum = p[1];
                            c = true;
                            break;
                        case "ColorHumRel":
                            gv.gBlueVary[i].Controller.stColorRelHum = p[1];
                            c = true;
                            break;
                        case "ColorPressure":
                            gv.gBlueVary[i].Controller.stColorPressure = p[1];
                            c = true;
                            break;
                        case "ColorTemperature":
                            gv.gBlueVary[i].Controller.stColorTemperature = p[1];
                            c = true;
                            break;

                        // Serial is a different key from the InOne "Serial Number" and is stored
                        // as text in stSerial.
                        case "Serial":                            
                            gv.gBlueVary[i].Controller.stSerial = p[1];
                            c = true;
                            break;
                        case "ID":                            
                            // From here on, Convert.ToInt32 is called without numberFormatInfo, so
                            // these values are parsed with the current culture. A null value
                            // yields 0, while an empty or non-numeric one throws.
                            gv.gBlueVary[i].Controller.iID = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "State":                            
                            // The integer is cast to BlueInOneModbusStates without checking that
                            // the value is defined.
                            gv.gBlueVary[i].Controller.State = (BlueInOneModbusStates)Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        // The Master keys are plain integers parsed with the current culture, so
                        // "Cycle: 10" stores 10 in iCycle.
                        case "Baudrate 485 Master":                           
                            gv.gBlueVary[i].Controller.iBaudrate485Master = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Cycle":                            
                            gv.gBlueVary[i].Controller.iCycle = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Parity 485 Master":                           
                            gv.gBlueVary[i].Controller.iParity485Master = Convert.ToInt32(p[1]);
                            c = true;                           
                            break;
                        case "ID 485 Master":
                            gv.gBlueVary[i].Controller.iID485Master = Convert.ToInt32(p[1]);
                            c = true;                           
                            break;
                        // The Address and Config keys come in pairs for each quantity, such as ID,
                        // Name, Unit, WorkingH, Status, Pressure and Humidity. Each pair writes
                        // two separate integers.
                        case "Address ID":
                            gv.gBlueVary[i].Controller.iAddressID = Convert.ToInt32(p[1]);
                            c = true;                            
                            break;
                        case "Config ID":
                            gv.gBlueVary[i].Controller.iConfigID = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Address Result":
                            gv.gBlueVary[i].Controller.iAddressResult = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Config Result":
                            gv.gBlueVary[i].Controller.iConfigResult = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Address Name":
                            gv.gBlueVary[i].Controller.iAddressName = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Config Name":
                            gv.gBlueVary[i].Controller.iConfigName = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Address Unit":
                            gv.gBlueVary[i].Controller.iAddressUnit = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Config Unit":
                            gv.gBlueVary[i].Controller.iConfigUnit= Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Address WorkingH":
                            gv.gBlueVary[i].Controller.iAddressWorkingHrs  = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Config WorkingH":
                            gv.gBlueVary[i].Controller.iConfigWorkingHrs = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Address Status":
                            gv.gBlueVary[i].Controller.iAddressStatus = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Config Status":
                            gv.gBlueVary[i].Controller.iConfigStatus = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Address Pressure":
                            gv.gBlueVary[i].Controller.iAddressPressure = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Config Pressure":
                            gv.gBlueVary[i].Controller.iConfigPressure = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Address Humidity":
                            gv.gBlueVary[i].Controller.iAddressHumidity = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Config Humidity":
                            gv.gBlueVary[i].Controller.iConfigHumidity = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        // Controller.iOperationHours and iLastFactoryVisit are parsed without
                        // numberFormatInfo here, whereas the InOne reader uses it for the same
                        // keys.
                        case "Operation Hours":
                            gv.gBlueVary[i].Controller.iOperationHours = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        case "Last Factory Visit":
                            gv.gBlueVary[i].Controller.iLastFactoryVisit = Convert.ToInt32(p[1]);
                            c = true;
                            break;
                        // Sensor Name Internal fills stSensorName, separate from the Sensor Name
                        // key that fills stName.
                        case "Sensor Name Internal":                          
                            gv.gBlueVary[i].Controller.stSensorName = p[1];
                            c = true;                            
                            break;
                        // The Exputec key is stored as text in stRalberio.
                        case "Exputec":
                            gv.gBlueVary[i].Controller.stRalberio = p[1];
                            c = true;
                            break;
                        // The hyphen is part of the key, so a line reading "SW Version" would not
                        // match and would leave stSWVersion unchanged.
                        case "SW-Version":
                            gv.gBlueVary[i].Controller.stSWVersion = p[1];
                            c = true;                            
                            break;
                            #endregion BlueVaryController
                    }
                }
            }
            // As in the InOne reader, the result only shows that at least one line was applied. It
            // does not show which lines were skipped or whether all of them were read.
            return c;
        }
    }
}
