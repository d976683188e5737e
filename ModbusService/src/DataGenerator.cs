/*
 * Turns the live state of configured devices, held in the shared arrays and values brought in
 * through the static import of CurrentGlobalvars, into reply strings, and only reads that state.
 * Most text readers take an index, check it against the device class's NO_OF_ count, write a
 * numbered header and a Name line, add the other fields only when that name is not empty, and end
 * the block with a "*" line. Readers that take stResponse append to it and return the longer
 * string, so a caller can join several blocks into one reply. ReadKryo, ReadSoft and ReadForeign
 * build a fresh string instead. ReadSierra, ReadCustomModbus and the COM line readers return JSON
 * from SystemExtension.SerializeToJson, and fall back to the string form of a
 * NamedPipeStreamResult value when serialization gives nothing or the index is out of range.
 */
using VeldaDor;
using static VeldaDor.PipeAgreement;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using static ModbusService.CurrentGlobalvars;

namespace ModbusService
{
    /// <summary>
    /// Builds the text and JSON descriptions of the configured devices.
    /// For each device class there is one method.
    /// Text answers are lines separated with "\n".
    /// </summary>
    public static class DataGenerator
    {
        /// <summary>
        /// Every float and double passed through this provider prints with a dot as the decimal
        /// separator, whatever the machine's culture. For example, 3.25 becomes "3.25" and never
        /// "3,25", so a receiver can parse the values the same way on any system.
        /// </summary>
        private static readonly CultureInfo invariantCulture = CultureInfo.InvariantCulture;
        /// <summary>
        /// Only ReadForeign uses this space, to join each parameter name to its value. A line there
        /// reads as the parameter's string form, one space, then the value.
        /// </summary>
        private const char separator = ' ';
        #region BAC
        /// <summary>
        /// Appends the block for BAC controller iSensor to stResponse and returns the result. The
        /// port field decides whether the detail lines are written. Unlike the other text readers,
        /// this block has no closing "*" line.
        /// </summary>
        public static string ReadBacCom(string stResponse, int iSensor)
        {
            // Any index at or above NO_OF_BACCOM skips the block and appends only the error text.
            if (iSensor < NO_OF_BACCOM)
            {
                string st;
                // The header and Port lines are always written for a valid index, so even an
                // unconfigured slot shows up as "BACCOM: n" followed by an empty port.
                stResponse += "BACCOM: " + iSensor + "\n";
                st = gBACCom[iSensor].stComPort;
                stResponse += "Port: " + st + "\n";
                // An empty or null COM port marks the slot as unused, so the pressure, identity
                // and per-port lines are left out. Other readers make this check on the name
                // instead.
                if (!string.IsNullOrEmpty(st))
                {
                    stResponse += "Pressure: " + gBACCom[iSensor].dfPressure.ToString(invariantCulture) + "\n";
                    stResponse += "ID: " + gBACCom[iSensor].iID.ToString(invariantCulture) + "\n";
                    stResponse += "Serial: " + gBACCom[iSensor].stSerial + "\n";
                    stResponse += "Version: " + gBACCom[iSensor].stVersion + "\n";
                    stResponse += "Scanning: " + gBACCom[iSensor].bScanall.ToString(invariantCulture) + "\n";
                    stResponse += "Errors: " + gBACCom[iSensor].iErrorcounter.ToString(invariantCulture) + "\n";
                    stResponse += "Color: " + gBACCom[iSensor].stColPressure + "\n";
                    // The loop runs over a fixed count of 16 ports and writes four lines for each,
                    // which is 64 lines, so Ports must hold at least 16 entries. The labels use
                    // 0-based numbers, from "Sensor 0" to "Sensor 15".
                    for (int i = 0; i < 16; i++)
                    {
                        stResponse += "Sensor " + i.ToString(invariantCulture) + " ID: " + gBACCom[iSensor].Ports[i].iID.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor " + i.ToString(invariantCulture) + " Error: " + gBACCom[iSensor].Ports[i].iError.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor " + i.ToString(invariantCulture) + " Type: " + gBACCom[iSensor].Ports[i].stSensor + "\n";
                        // bBACPressure is a bool, so it prints as "True" or "False" and not as a
                        // number.
                        stResponse += "Sensor " + i.ToString(invariantCulture) + " Pressure: " + gBACCom[iSensor].Ports[i].bBACPressure.ToString(invariantCulture) + "\n";
                    }
                }
            }
            else
            {
                // The error text has no "\n" after it, unlike the data lines.
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion
        #region Counterbox
        /// <summary>
        /// Appends the block for counter box iSensor. With a name, this is 11 detail lines plus 96
        /// counter lines. Without a name, it is the header, an empty Name line and "*".
        /// </summary>
        public static string ReadCounterbox(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_COUNTERS)
            {
                stResponse += "Counterbox: " + iSensor + "\n";
                stResponse += "Name: " + gCounterbox[iSensor].stName + "\n";
                // An empty name means the slot is unused. An unused index 2 gives just
                // "Counterbox: 2\nName: \n*\n", so the receiver can tell an empty slot from an
                // invalid index.
                if (gCounterbox[iSensor].stName != "")
                {
                    stResponse += "Port: " + gCounterbox[iSensor].stComport + "\n";
                    stResponse += "ComLine: " + gCounterbox[iSensor].ComLineNumber + "\n";
                    stResponse += "ID: " + gCounterbox[iSensor].iID.ToString(invariantCulture) + "\n";
                    stResponse += "Temperature: " + gCounterbox[iSensor].dfTemperature.ToString(invariantCulture) + "\n";
                    stResponse += "Pressure: " + gCounterbox[iSensor].dfPressure.ToString(invariantCulture) + "\n";
                    stResponse += "min: " + gCounterbox[iSensor].flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gCounterbox[iSensor].flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gCounterbox[iSensor].stUnit + "\n";
                    // Sensortype and Boxtype are cast to int, so the reply carries the numeric
                    // enum value and the receiver must map numbers back to meanings.
                    stResponse += "Function: " + (int)gCounterbox[iSensor].Sensortype + "\n";
                    stResponse += "Boxtype: " + (int)gCounterbox[iSensor].Boxtype + "\n";
                    // Always writes 12 counters with eight lines each, which is 96 lines, so
                    // Counters needs at least 12 entries. Each line is keyed "Counter i <field>"
                    // with a 0-based i.
                    for (int i = 0; i < 12; i++)
                    {
                        stResponse += "Counter " + i.ToString(invariantCulture) + " PolyA: " + gCounterbox[iSensor].Counters[i].dfPolyA.ToString(invariantCulture) + "\n";
                        stResponse += "Counter " + i.ToString(invariantCulture) + " PolyB: " + gCounterbox[iSensor].Counters[i].dfPolyB.ToString(invariantCulture) + "\n";
                        stResponse += "Counter " + i.ToString(invariantCulture) + " PolyC: " + gCounterbox[iSensor].Counters[i].dfPolyC.ToString(invariantCulture) + "\n";
                        stResponse += "Counter " + i.ToString(invariantCulture) + " Value: " + gCounterbox[iSensor].Counters[i].dfValue.ToString(invariantCulture) + "\n";
                        stResponse += "Counter " + i.ToString(invariantCulture) + " LastRaw: " + gCounterbox[iSensor].Counters[i].lLastRaw.ToString(invariantCulture) + "\n";
                        stResponse += "Counter " + i.ToString(invariantCulture) + " Fermenter: " + gCounterbox[iSensor].Counters[i].stFermenter + "\n";
                        stResponse += "Counter " + i.ToString(invariantCulture) + " ColorCounter: " + gCounterbox[iSensor].Counters[i].stColCounter + "\n";
                        stResponse += "Counter " + i.ToString(invariantCulture) + " ColorRaw: " + gCounterbox[iSensor].Counters[i].stColValue + "\n";
                    }
                }
                // The "*" line closes the block for every valid index, configured or not, and
                // marks where the next appended block starts.
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion
        #region Trace
        /// <summary>
        /// Appends the block for trace device iSensor. It holds the status codes, four glucose and
        /// lactate pairs, network settings, limits and colour strings, and then per-feed lines from
        /// the loop below.
        /// </summary>
        public static string ReadTrace(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_TRACE)
            {
                stResponse += "Trace: " + iSensor + "\n";
                stResponse += "Name: " + gTrace[iSensor].stName + "\n";
                if (gTrace[iSensor].stName != "")
                {
                    // The main state and the three status values are written as their integer
                    // casts, not as names.
                    stResponse += "Mainstatus: " + (int)gTrace[iSensor].Mainstate + "\n";
                    stResponse += "Status1: " + (int)gTrace[iSensor].Status1 + "\n";
                    stResponse += "Status2: " + (int)gTrace[iSensor].Status2 + "\n";
                    stResponse += "Status3: " + (int)gTrace[iSensor].Status3 + "\n";
                    // The four MultiSensor readings are written one by one with 1-based labels:
                    // index 0 becomes Glucose1 and Lactate1, and index 3 becomes Glucose4 and
                    // Lactate4. The loop further down uses 0-based labels for the same array.
                    stResponse += "Glucose1: " + gTrace[iSensor].MultiSensor[0].flGlucose.ToString(invariantCulture) + "\n";
                    stResponse += "Lactate1: " + gTrace[iSensor].MultiSensor[0].flLactate.ToString(invariantCulture) + "\n";
                    stResponse += "Glucose2: " + gTrace[iSensor].MultiSensor[1].flGlucose.ToString(invariantCulture) + "\n";
                    stResponse += "Lactate2: " + gTrace[iSensor].MultiSensor[1].flLactate.ToString(invariantCulture) + "\n";
                    stResponse += "Glucose3: " + gTrace[iSensor].MultiSensor[2].flGlucose.ToString(invariantCulture) + "\n";
                    stResponse += "Lactate3: " + gTrace[iSensor].MultiSensor[2].flLactate.ToString(invariantCulture) + "\n";
                    stResponse += "Glucose4: " + gTrace[iSensor].MultiSensor[3].flGlucose.ToString(invariantCulture) + "\n";
                    stResponse += "Lactate4: " + gTrace[iSensor].MultiSensor[3].flLactate.ToString(invariantCulture) + "\n";
                    stResponse += "Temperature: " + gTrace[iSensor].flTemperature.ToString(invariantCulture) + "\n";
                    stResponse += "IP: " + gTrace[iSensor].stIP + "\n";
                    stResponse += "Modbusstate: " + (int)gTrace[iSensor].ModbusTCPState + "\n";
                    stResponse += "Port: " + gTrace[iSensor].iPort + "\n";
                    stResponse += "Fermenter: " + gTrace[iSensor].stFermenter + "\n";
                    stResponse += "Sensortyp: " + (int)gTrace[iSensor].Tracetype + "\n";
                    stResponse += "min: " + gTrace[iSensor].flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gTrace[iSensor].flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gTrace[iSensor].stUnit + "\n";
                    stResponse += "Function: " + (int)gTrace[iSensor].Sensortype + "\n";
                    stResponse += "ColorFeed: " + gTrace[iSensor].stColFeedRate + "\n";
                    stResponse += "ColorFeed1: " + gTrace[iSensor].stColFeedRate1 + "\n";
                    stResponse += "ColorFeed2: " + gTrace[iSensor].stColFeedRate2 + "\n";
                    stResponse += "ColorFeed3: " + gTrace[iSensor].stColFeedRate3 + "\n";
                    stResponse += "ColorFeed4: " + gTrace[iSensor].stColFeedRate4 + "\n";
                    stResponse += "ColorGlucose1: " + gTrace[iSensor].stColGlucose1 + "\n";
                    stResponse += "ColorLactate1: " + gTrace[iSensor].stColLactate1 + "\n";
                    stResponse += "ColorGlucose2: " + gTrace[iSensor].stColGlucose2 + "\n";
                    stResponse += "ColorLactate2: " + gTrace[iSensor].stColLactate2 + "\n";
                    stResponse += "ColorGlucose3: " + gTrace[iSensor].stColGlucose3 + "\n";
                    stResponse += "ColorLactate3: " + gTrace[iSensor].stColLactate3 + "\n";
                    stResponse += "ColorGlucose4: " + gTrace[iSensor].stColGlucose4 + "\n";
                    stResponse += "ColorLactate4: " + gTrace[iSensor].stColLactate4 + "\n";
                    stResponse += "ColorTemperature: " + gTrace[iSensor].stColTemperature + "\n";
                    // Four passes, with seven lines each, give 28 lines. MultiFeed and MultiSensor
                    // must both hold at least four entries. Feed index 2, for example, gives
                    // "Tracefeed 2 Feed: ..." up to "Tracesensor 2 Fermenter: ...".
                    for (int i = 0; i < 4; i++)
                    {
                        stResponse += "Tracefeed " + i.ToString(invariantCulture) + " Feed: " + gTrace[iSensor].MultiFeed[i].flFeed.ToString(invariantCulture) + "\n";
                        stResponse += "Tracefeed " + i.ToString(invariantCulture) + " Outvalue: " + gTrace[iSensor].MultiFeed[i].flOutvalue.ToString(invariantCulture) + "\n";
                        stResponse += "Tracefeed " + i.ToString(invariantCulture) + " FeedEnable: " + gTrace[iSensor].MultiFeed[i].bFeedEnable.ToString(invariantCulture) + "\n";
                        stResponse += "Tracefeed " + i.ToString(invariantCulture) + " Source: " + gTrace[iSensor].MultiFeed[i].stSource + "\n";
                        stResponse += "Tracefeed " + i.ToString(invariantCulture) + " Outsourcetype: " + (int)gTrace[iSensor].MultiFeed[i].Outsourcetype + "\n";
                        stResponse += "Tracefeed " + i.ToString(invariantCulture) + " Fermenter: " + gTrace[iSensor].MultiFeed[i].stFermenter + "\n";
                        // The fermenter of the matching MultiSensor entry is written inside the
                        // feed loop, so its lines use the label "Tracesensor" but the same 0-based
                        // index as the feed lines around it.
                        stResponse += "Tracesensor " + i.ToString(invariantCulture) + " Fermenter: " + gTrace[iSensor].MultiSensor[i].stFermenter + "\n";
                    }
                }
                // Closes the trace block with "*" in both the configured and the unconfigured
                // case.
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion Trace
        #region Reglo
        /// <summary>
        /// Appends the block for Reglo pump iSensor. It has state, port, COM line and limits, then
        /// four feed heads with their setpoints, source and direction settings.
        /// </summary>
        public static string ReadReglo(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_REGLO)
            {
                stResponse += "Reglo: " + iSensor + "\n";
                stResponse += "Name: " + gReglo[iSensor].stName + "\n";
                if (gReglo[iSensor].stName != "")
                {
                    stResponse += "State: " + (int)gReglo[iSensor].Mainstate + "\n";
                    stResponse += "Port: " + gReglo[iSensor].stPort + "\n";
                    stResponse += "ComLine: " + gReglo[iSensor].ComLineNumber + "\n";
                    stResponse += "min: " + gReglo[iSensor].flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gReglo[iSensor].flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gReglo[iSensor].stUnit + "\n";
                    stResponse += "Function: " + (int)gReglo[iSensor].Sensortype + "\n";
                    // Four heads with 11 lines each give 44 lines, so MultiFeed needs at least
                    // four entries. Labels run from "Reglofeed 0" to "Reglofeed 3".
                    for (int i = 0; i < 4; i++)
                    {
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Setpoint: " + gReglo[iSensor].MultiFeed[i].Setpoint.ToString(invariantCulture) + "\n";
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Setpoint_real: " + gReglo[iSensor].MultiFeed[i].Setpoint_real.ToString(invariantCulture) + "\n";
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Color: " + gReglo[iSensor].MultiFeed[i].stColor + "\n";
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Source: " + gReglo[iSensor].MultiFeed[i].stSource + "\n";
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Fermenter: " + gReglo[iSensor].MultiFeed[i].stFermenter + "\n";
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Sourcetype: " + (int)gReglo[iSensor].MultiFeed[i].Sourcetype + "\n";
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Headstate: " + (int)gReglo[iSensor].MultiFeed[i].Headstate + "\n";
                        // PumpDir is cast to int and then formatted with the invariant culture, so
                        // it arrives as a plain integer.
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Dir: " + ((int)gReglo[iSensor].MultiFeed[i].PumpDir).ToString(invariantCulture) + "\n";
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Reverse: " + gReglo[iSensor].MultiFeed[i].bReverse.ToString(invariantCulture) + "\n";
                        // The line labelled "Enabled" carries the bWriteable flag. A receiver
                        // looking for Enabled reads write permission here.
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Enabled: " + gReglo[iSensor].MultiFeed[i].bWriteable.ToString(invariantCulture) + "\n";
                        stResponse += "Reglofeed " + i.ToString(invariantCulture) + " Mode: " + (int)gReglo[iSensor].MultiFeed[i].Transportmode + "\n";
                    }
                }
                // The "*" end marker follows the Reglo block whether or not the pump is named.
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion Reglo

        #region Stirrer
        /// <summary>
        /// Appends the block for stirrer iSensor. With a name, this is 24 detail lines: setpoints,
        /// speed, versions, source, limits, colours, product and the alternating flag.
        /// </summary>
        public static string ReadStirrer(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_STIRRERS)
            {
                stResponse += "Stirrer: " + iSensor + "\n";
                stResponse += "Name: " + gStirrer[iSensor].stName + "\n";
                if (gStirrer[iSensor].stName != "")
                {
                    stResponse += "State: " + (int)gStirrer[iSensor].State + "\n";
                    stResponse += "Address: " + gStirrer[iSensor].iAddress.ToString(invariantCulture) + "\n";
                    stResponse += "Setpoint: " + gStirrer[iSensor].flSetpoint.ToString(invariantCulture) + "\n";
                    stResponse += "SetpointOut: " + gStirrer[iSensor].flSetpointOut.ToString(invariantCulture) + "\n";
                    // This setpoint line holds an integer field, while the two setpoint lines
                    // above print floats.
                    stResponse += "SetpointReal: " + gStirrer[iSensor].iSetpoint_real.ToString(invariantCulture) + "\n";
                    stResponse += "Comport: " + gStirrer[iSensor].stComport + "\n";
                    stResponse += "ComLine: " + gStirrer[iSensor].ComLineNumber + "\n";
                    stResponse += "ActualSpeed: " + gStirrer[iSensor].iActualSpeed.ToString(invariantCulture) + "\n";
                    stResponse += "SwVersion: " + gStirrer[iSensor].stSwVersion + "\n";
                    stResponse += "Fermenter: " + gStirrer[iSensor].stFermenter + "\n";
                    stResponse += "HwVersion: " + gStirrer[iSensor].stHwVersion + "\n";
                    stResponse += "WriteEnable: " + gStirrer[iSensor].bWriteable.ToString(invariantCulture) + "\n";
                    stResponse += "Source: " + gStirrer[iSensor].stSource + "\n";
                    stResponse += "SerialID: " + gStirrer[iSensor].stSerial + "\n";
                    // The source type is written as its integer cast under the label
                    // "Outsourcetype".
                    stResponse += "Outsourcetype: " + (int)gStirrer[iSensor].SourceType + "\n";
                    stResponse += "min: " + gStirrer[iSensor].flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gStirrer[iSensor].flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gStirrer[iSensor].stUnit + "\n";
                    stResponse += "Function: " + (int)gStirrer[iSensor].Sensortype + "\n";
                    stResponse += "ColorSet: " + gStirrer[iSensor].stColSetpoint + "\n";
                    stResponse += "ColorSetReal: " + gStirrer[iSensor].stColSetpointReal + "\n";
                    stResponse += "ColorStirrate: " + gStirrer[iSensor].stColStirrate + "\n";
                    stResponse += "Product: " + (int)gStirrer[iSensor].Product + "\n";
                    // bAlternating prints as "True" or "False".
                    stResponse += "Alternating: " + gStirrer[iSensor].bAlternating.ToString(invariantCulture) + "\n";
                }
                // Closes the stirrer block with "*".
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion Stirrer
        #region Single
        /// <summary>
        /// Appends the block for single sensor iSensor. With a name, about 38 detail lines follow,
        /// covering readings, pressure, serial settings, calibration history, analog output
        /// scaling, limits and colours.
        /// </summary>
        public static string ReadSingle(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_BLUESINGLE)
            {
                // The header label "Sensor:" is also used by the Scale, Hamilton, VCount and Soft
                // readers, so a receiver must know which reader produced the text in order to read
                // the index.
                stResponse += "Sensor: " + iSensor + "\n";
                stResponse += "Sensor Name: " + gSinglesensor[iSensor].stName + "\n";
                // An empty name again means an unused slot. The block then has only the header,
                // the name line and "*".
                if (gSinglesensor[iSensor].stName != "")
                {
                    stResponse += "Sensor Type: " + gSinglesensor[iSensor].stSensorName + "\n";
                    stResponse += "Sensor Port: " + gSinglesensor[iSensor].stPort + "\n";
                    stResponse += "ComLine: " + gSinglesensor[iSensor].ComLineNumber + "\n";
                    stResponse += "Sensor Pref ID: " + gSinglesensor[iSensor].iPrefSensorID.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Value: " + gSinglesensor[iSensor].flSignalResult.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Pressure: " + gSinglesensor[iSensor].flPressure.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Relative: " + gSinglesensor[iSensor].flSignalRealative.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Pressure Offset: " + gSinglesensor[iSensor].flPressureOffset.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Temperature: " + gSinglesensor[iSensor].flTemperature.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Pressure Source: " + gSinglesensor[iSensor].iPressureSource.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Baudrate 232: " + gSinglesensor[iSensor].iBaudrate232.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Buffer Size: " + gSinglesensor[iSensor].iBufferSize.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Relay: " + gSinglesensor[iSensor].iRelay.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor ID: " + gSinglesensor[iSensor].iSensorID.ToString(invariantCulture) + "\n";
                    // Calling ToString with a provider on a string returns that same text, so the
                    // serial number is written unchanged.
                    stResponse += "Sensor Serial Number: " + gSinglesensor[iSensor].stSerialNumber.ToString(invariantCulture) + "\n";
                    // State goes through ToString() and not through an int cast, so its text form
                    // depends on State's own type.
                    stResponse += "Sensor State: " + gSinglesensor[iSensor].State.ToString() + "\n";
                    stResponse += "Sensor Operation Hours: " + gSinglesensor[iSensor].iOperationHours.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Last Factory Visit: " + gSinglesensor[iSensor].iLastFactoryVisit.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor 2 point calb value: " + gSinglesensor[iSensor].fl2PointCalibValue.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Analog out: " + gSinglesensor[iSensor].flAnalogOut.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Analog lower limit: " + gSinglesensor[iSensor].flAnalogLowerLimit.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Analog upper limit: " + gSinglesensor[iSensor].flAnalogUpperLimit.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Analog slope: " + gSinglesensor[iSensor].flAnalogSlope.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Analog Offset: " + gSinglesensor[iSensor].flAnalogOffset.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor First calibration Value: " + gSinglesensor[iSensor].flValueFirstCalib.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor hr at last 1pt calib: " + gSinglesensor[iSensor].iLast1PtCalib.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor no of 1pt calib: " + gSinglesensor[iSensor].i1PtCalibCounter.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor last 2pt calib: " + gSinglesensor[iSensor].iLast2PtCalib.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor no of 2pt calib: " + gSinglesensor[iSensor].i2PtCalibCounter.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Gas: " + gSinglesensor[iSensor].stGas.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Worker: " + gSinglesensor[iSensor].stWorker.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor 1pt Korr: " + gSinglesensor[iSensor].fl1PtKorr.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor 2pt Korr: " + gSinglesensor[iSensor].fl2PtKorr.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Fermenter: " + gSinglesensor[iSensor].stFermenter + "\n";
                    stResponse += "min: " + gSinglesensor[iSensor].flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gSinglesensor[iSensor].flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gSinglesensor[iSensor].stUnit + "\n";
                    stResponse += "Function: " + (int)gSinglesensor[iSensor].Sensortype + "\n";
                    stResponse += "ColorPressure: " + gSinglesensor[iSensor].stColPressure + "\n";
                    stResponse += "ColorValue: " + gSinglesensor[iSensor].stColValue + "\n";
                }
                // Closes the single sensor block with "*".
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion
        #region Scale
        /// <summary>
        /// Appends the block for scale iSensor. With a name, it writes port, COM line, current
        /// weight value, state, fermenter, limits, function, colour and scale type.
        /// </summary>
        public static string ReadScale(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_SCALE)
            {
                stResponse += "Sensor: " + iSensor + "\n";
                stResponse += "Sensor Name: " + gScale[iSensor].stName + "\n";
                if (gScale[iSensor].stName != "")
                {
                    stResponse += "Sensor Port: " + gScale[iSensor].stComport + "\n";
                    stResponse += "ComLine: " + gScale[iSensor].ComLineNumber + "\n";
                    stResponse += "Sensor Value: " + gScale[iSensor].flActualResult.ToString(invariantCulture) + "\n";
                    // The state is written as its integer cast.
                    stResponse += "Sensor State: " + (int)gScale[iSensor].State + "\n";
                    stResponse += "Sensor Fermenter: " + gScale[iSensor].stFermenter + "\n";
                    stResponse += "min: " + gScale[iSensor].flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gScale[iSensor].flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gScale[iSensor].stUnit + "\n";
                    stResponse += "Function: " + (int)gScale[iSensor].Sensortype + "\n";
                    stResponse += "ColorValue: " + gScale[iSensor].stColValue + "\n";
                    // ScaleType is joined into the string without a cast or a provider, so its
                    // text is whatever its type's ToString gives.
                    stResponse += "ScaleType: " + gScale[iSensor].ScaleType + "\n";
                }
                // Closes the scale block with "*".
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion
        #region Sierra
        /// <summary>
        /// Returns the whole gSierra entry as JSON and not as text lines, so the reply carries
        /// every member the serializer writes, not a chosen list.
        /// </summary>
        public static string ReadSierra(int sensorNumber)
        {
            if (sensorNumber < NO_OF_SIERRA)
            {
                var sierraJson = SystemExtension.SerializeToJson(gSierra[sensorNumber]);
                // A null, empty or whitespace result from SerializeToJson counts as a failure and
                // gives the Error result string instead.
                if (!string.IsNullOrWhiteSpace(sierraJson))
                    return sierraJson;
                return NamedPipeStreamResult.Error.ToString();
            }
            // An index at or above NO_OF_SIERRA gives the InvalidSensorId result string, with no
            // JSON.
            return NamedPipeStreamResult.InvalidSensorId.ToString();
        }
        #endregion
        #region Foreign
        /// <summary>
        /// Builds one line per parameter for third-party sensor iSensor and joins them. Each line
        /// is a ForeignParameter string form, one space, then the value. This reader starts from
        /// its own list and takes no earlier text.
        /// </summary>
        public static string ReadForeign(int iSensor)
        {
            var response = new List<string>();
            if (iSensor < NO_OF_FREMDSENSOREN)
            {
                // The slot is read once into a local, and all the lines below read from that
                // local.
                Fremdsensor foreignSensor = gFremdsensor[iSensor];
                // This local string hides the class-level char field of the same name. It holds
                // the same single space as a string for the joins below.
                var separator = DataGenerator.separator.ToString();
                response.Add(ForeignParameter.Index.ToString() + separator + iSensor.ToString());
                response.Add(ForeignParameter.Name.ToString() + separator + foreignSensor.stName);
                // Comparing with string.Empty works the same as the "" checks in the other
                // readers. An empty name stops the list after the index and name lines.
                if (foreignSensor.stName != string.Empty)
                {
                    response.Add(ForeignParameter.Type.ToString() + separator + foreignSensor.Sensortyp.ToString());
                    response.Add(ForeignParameter.Datatype.ToString() + separator + foreignSensor.Datentyp.ToString());
                    response.Add(ForeignParameter.DatatypeId.ToString() + separator + foreignSensor.DatentypID.ToString());
                    response.Add(ForeignParameter.TagId.ToString() + separator + foreignSensor.stTagID);
                    response.Add(ForeignParameter.ModbusRegisterId.ToString() + separator + foreignSensor.iModbusRegisterID.ToString());
                    response.Add(ForeignParameter.Server.ToString() + separator + foreignSensor.stServer);
                    response.Add(ForeignParameter.Id.ToString() + separator + foreignSensor.stID);
                    response.Add(ForeignParameter.Machine.ToString() + separator + foreignSensor.stMachine);
                    response.Add(ForeignParameter.Tag.ToString() + separator + foreignSensor.stTag);
                    response.Add(ForeignParameter.Port.ToString() + separator + foreignSensor.stPort);
                    response.Add(ForeignParameter.ComLine.ToString() + separator + foreignSensor.ComLineNumber);
                    response.Add(ForeignParameter.TcpPort.ToString() + separator + foreignSensor.iPort.ToString());
                    response.Add(ForeignParameter.ModbusAddress.ToString() + separator + foreignSensor.iModbusAddress.ToString());
                    response.Add(ForeignParameter.ModbusRegister.ToString() + separator + foreignSensor.iModbusRegister.ToString());
                    response.Add(ForeignParameter.Dataorder.ToString() + separator + foreignSensor.DataOrder.ToString());
                    // The value comes from Fremdsensor.GetData and not from a stored field, and is
                    // formatted with the invariant culture.
                    response.Add(ForeignParameter.Value.ToString() + separator + Fremdsensor.GetData(foreignSensor).ToString(invariantCulture));
                    // Several fields here use ToString() without a provider. The invariant culture
                    // applies only where it is passed, as on the value, output value and limit
                    // lines.
                    response.Add(ForeignParameter.Writable.ToString() + separator + foreignSensor.bWriteable.ToString());
                    response.Add(ForeignParameter.Intervall.ToString() + separator + foreignSensor.iIntervall.ToString());
                    response.Add(ForeignParameter.Outtype.ToString() + separator + foreignSensor.OutputType.ToString());
                    response.Add(ForeignParameter.Outvalue.ToString() + separator + foreignSensor.dfOutValue.ToString(invariantCulture));
                    response.Add(ForeignParameter.Outsource.ToString() + separator + foreignSensor.stOutSource);
                    response.Add(ForeignParameter.Fermenter.ToString() + separator + foreignSensor.stFermenter);
                    response.Add(ForeignParameter.IsInputRegister.ToString() + separator + foreignSensor.bInputregister.ToString());
                    response.Add(ForeignParameter.State.ToString() + separator + foreignSensor.Sensorstate.ToString());
                    response.Add(ForeignParameter.Min.ToString() + separator + foreignSensor.flMinimum.ToString(invariantCulture));
                    response.Add(ForeignParameter.Max.ToString() + separator + foreignSensor.flMaximum.ToString(invariantCulture));
                    response.Add(ForeignParameter.Unit.ToString() + separator + foreignSensor.stUnit);
                    response.Add(ForeignParameter.Sensortype.ToString() + separator + foreignSensor.Sensortype.ToString());
                    response.Add(ForeignParameter.Color.ToString() + separator + foreignSensor.stColValue);
                    response.Add(ForeignParameter.OPCState.ToString() + separator + foreignSensor.iOPCState.ToString());
                }
                // The lines are joined with "\n", so the last line has no newline and there is no
                // "*" marker. An unconfigured index 3 gives just the index line and a name line
                // with nothing after the space.
                return string.Join('\n'.ToString(), response);
            }
            // An out-of-range index gives the InvalidSensorId result string and not an error text
            // line.
            return NamedPipeStreamResult.InvalidSensorId.ToString();
        }


        #endregion Foreign
        #region CustomModbus
        /// <summary>
        /// Serializes the custom Modbus slot iSensor to JSON. A blank result maps to the Error
        /// string and an index at or above NO_OF_CUSTOMSENSOREN maps to InvalidSensorId, the same
        /// as ReadSierra.
        /// </summary>
        public static string ReadCustomModbus(int iSensor)
        {
            var foreignSensorJson = string.Empty;
            if (iSensor < NO_OF_CUSTOMSENSOREN)
            {
                var mod = gCustomModbus[iSensor];
                foreignSensorJson = SystemExtension.SerializeToJson(mod);
                if (!string.IsNullOrWhiteSpace(foreignSensorJson))
                    return foreignSensorJson;
                return NamedPipeStreamResult.Error.ToString();
            }
            return NamedPipeStreamResult.InvalidSensorId.ToString();
        }
        #endregion CustomModbus
        #region Hamilton
        /// <summary>
        /// Appends the block for Hamilton sensor iSensor. It has fixed identity and bus lines, then
        /// seven lines for each active channel.
        /// </summary>
        public static string ReadHamilton(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_HAMILTON)
            {
                stResponse += "Sensor: " + iSensor + "\n";
                stResponse += "Sensor Name: " + gHamilton[iSensor].stName + "\n";
                if (gHamilton[iSensor].stName != "")
                {
                    // Sensortype, ModbusRTUState and Type are written as integer casts.
                    stResponse += "Sensor Sensortype: " + (int)gHamilton[iSensor].Sensortype + "\n";
                    stResponse += "Sensor ModState: " + (int)gHamilton[iSensor].ModbusRTUState + "\n";
                    stResponse += "Sensor ModAdd: " + gHamilton[iSensor].iModbusAddress + "\n";
                    stResponse += "Sensor RFID: " + gHamilton[iSensor].lrfAddress + "\n";
                    stResponse += "Sensor Comport: " + gHamilton[iSensor].stComPort + "\n";
                    stResponse += "ComLine: " + gHamilton[iSensor].ComLineNumber + "\n";
                    stResponse += "Sensor Type: " + (int)gHamilton[iSensor].Type + "\n";
                    stResponse += "Sensor Fermenter: " + gHamilton[iSensor].stFermenter + "\n";
                    stResponse += "Sensor PartNumber: " + gHamilton[iSensor].stPartNumber + "\n";
                    stResponse += "Sensor SensorName: " + gHamilton[iSensor].stSensorName + "\n";
                    stResponse += "Sensor SensorID: " + gHamilton[iSensor].stSensorID + "\n";
                    // channelMask is joined without a cast or a provider, so its text comes from
                    // its own type's ToString.
                    stResponse += "Sensor channelMask: " + gHamilton[iSensor].channelMask + "\n";
                    // The channel count comes from iChannels and not from a constant, so Values
                    // must hold at least that many entries. Zero channels writes no value lines,
                    // and two channels write 14 lines, keyed "Sensor Value 0 ..." and "Sensor
                    // Value 1 ...".
                    for (int i = 0; i < gHamilton[iSensor].iChannels; i++)
                    {
                        stResponse += "Sensor Value " + i + ": " + gHamilton[iSensor].Values[i].dfErg.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor Value " + i + " min: " + gHamilton[iSensor].Values[i].dfmin.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor Value " + i + " max: " + gHamilton[iSensor].Values[i].dfmax.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor Value " + i + " Name: " + gHamilton[iSensor].Values[i].stName + "\n";
                        stResponse += "Sensor Value " + i + " Color: " + gHamilton[iSensor].Values[i].stColValue + "\n";
                        stResponse += "Sensor Value " + i + " Unit: " + gHamilton[iSensor].Values[i].wUnit.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor Value " + i + " State: " + gHamilton[iSensor].Values[i].wState.ToString(invariantCulture) + "\n";
                    }
                }
                // Closes the Hamilton block with "*".
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion
        #region VCount
        /// <summary>
        /// Appends the block for VCount sensor iSensor. With a name, it writes bus details, volume,
        /// pressure, temperature, their colours and the limits.
        /// </summary>
        public static string ReadVCount(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_VCOUNT)
            {
                stResponse += "Sensor: " + iSensor + "\n";
                // The slot is read once into a local, and every later line reads from it.
                var sensor = gVCount[iSensor];
                stResponse += "Sensor Name: " + sensor.stName + "\n";
                if (sensor.stName != "")
                {
                    stResponse += "Sensor Sensortype: " + (int)sensor.Sensortype + "\n";
                    stResponse += "Sensor ModState: " + (int)sensor.ModbusRTUState + "\n";
                    stResponse += "Sensor ModAdd: " + sensor.iModbusAddress + "\n";
                    stResponse += "Sensor Comport: " + sensor.stComPort + "\n";
                    stResponse += "ComLine: " + sensor.ComLineNumber + "\n";
                    stResponse += "Sensor Fermenter: " + sensor.stFermenter + "\n";
                    stResponse += "Sensor SensorID: " + sensor.iID + "\n";
                    stResponse += "Sensor Volume: " + sensor.flVolume.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Pressure: " + sensor.flPressure.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Temperature: " + sensor.flTemperature.ToString(invariantCulture) + "\n";
                    // The colour fields are strings, so ToString with a provider gives back the
                    // same text.
                    stResponse += "Sensor Color Volume: " + sensor.stColVolume.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Color Pressure: " + sensor.stColPressure.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Color Temperature: " + sensor.stColTemperature.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor min: " + sensor.dfmin.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor max: " + sensor.dfmax.ToString(invariantCulture) + "\n";
                    stResponse += "Sensor Unit: " + sensor.stUnit.ToString(invariantCulture) + "\n";

                }
                // Closes the VCount block with "*".
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion
        #region Kryo
        /// <summary>
        /// Builds the block for cooler iSensor starting from an empty string, so, unlike the
        /// readers that take stResponse, its result cannot carry earlier blocks and the caller must
        /// join it.
        /// </summary>
        public static string ReadKryo(int iSensor)
        {
            string stResponse = string.Empty;
            if (iSensor < NO_OF_KRYO)
            {
                stResponse += "Kryo: " + iSensor + "\n";
                stResponse += "Kryo Name: " + gKryo[iSensor].stName + "\n";
                if (gKryo[iSensor].stName != "")
                {
                    stResponse += "Kryo Port: " + gKryo[iSensor].stPort + "\n";
                    stResponse += "Kryo ComLine: " + gKryo[iSensor].ComLineNumber + "\n";
                    // Porttype, Protocol, Status, Mode and OutputType are joined without casts, so
                    // each prints through its own type's ToString and not as a forced integer.
                    stResponse += "Kryo Porttype: " + gKryo[iSensor].Porttype + "\n";
                    stResponse += "Kryo IP: " + gKryo[iSensor].stPort + "\n";
                    stResponse += "Kryo Type: " + gKryo[iSensor].Protocol + "\n";
                    stResponse += "Kryo Setpoint: " + gKryo[iSensor].dfSetpoint.ToString(invariantCulture) + "\n";
                    stResponse += "Kryo Value: " + gKryo[iSensor].dfActualTemperature.ToString(invariantCulture) + "\n";
                    stResponse += "Kryo State: " + gKryo[iSensor].Status + "\n";
                    stResponse += "Kryo Mode: " + gKryo[iSensor].Mode + "\n";
                    stResponse += "Kryo Writeable: " + gKryo[iSensor].bWriteable.ToString(invariantCulture) + "\n";
                    stResponse += "Kryo Outtype: " + gKryo[iSensor].OutputType + "\n";
                    stResponse += "Kryo Outvalue: " + gKryo[iSensor].dfOutValue.ToString(invariantCulture) + "\n";
                    stResponse += "Kryo Outsource: " + gKryo[iSensor].stSource + "\n";
                    stResponse += "Kryo Fermenter: " + gKryo[iSensor].stFermenter + "\n";
                    stResponse += "min: " + gKryo[iSensor].flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gKryo[iSensor].flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gKryo[iSensor].stUnit + "\n";
                    stResponse += "Function: " + (int)gKryo[iSensor].Sensortype + "\n";
                    stResponse += "ColorSetpoint: " + gKryo[iSensor].stColSetpoint + "\n";
                    stResponse += "ColorValue: " + gKryo[iSensor].stColValue + "\n";
                }
                // Closes the Kryo block with "*".
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion
        #region Soft
        /// <summary>
        /// Builds the block for soft sensor iSensor from an empty string. It writes the computed
        /// values first, then their count and the parameter count, then the parameters, then state,
        /// plugin, formula and limits.
        /// </summary>
        public static string ReadSoft(int iSensor)
        {
            string stResponse = string.Empty;
            if (iSensor < NO_OF_SOFTSENSOREN)
            {
                stResponse += "Sensor: " + iSensor + "\n";
                stResponse += "Sensor Name: " + gSoftsensor[iSensor].stName + "\n";
                if (gSoftsensor[iSensor].stName != "")
                {
                    // Writes iValues value entries with four lines each. For example, iValues = 2
                    // and iParameter = 3 give 8 value lines, the two count lines, then 15
                    // parameter lines.
                    for (int i = 0; i < gSoftsensor[iSensor].iValues; i++)
                    {
                        stResponse += "Sensor Data Value " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Values[i].dfValue.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor Data Name " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Values[i].stName + "\n";
                        stResponse += "Sensor Data Color " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Values[i].stColValue + "\n";
                        stResponse += "Sensor Data Unit " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Values[i].stUnit + "\n";
                    }
                    // The two counts are written after the value lines, so a receiver reading in
                    // order meets the values before it learns how many there are.
                    stResponse += "Sensor #Parameter: " + gSoftsensor[iSensor].iParameter + "\n";
                    stResponse += "Sensor #Value: " + gSoftsensor[iSensor].iValues + "\n";
                    // Writes iParameter entries with five lines each, so Parameter must hold at
                    // least that many. Parameter Type is joined without a cast.
                    for (int i = 0; i < gSoftsensor[iSensor].iParameter; i++)
                    {
                        stResponse += "Sensor Parameter Value " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Parameter[i].dfParameter.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor Parameter Type " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Parameter[i].Type + "\n";
                        stResponse += "Sensor Parameter Default " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Parameter[i].dfDefault.ToString(invariantCulture) + "\n";
                        stResponse += "Sensor Parameter Name " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Parameter[i].stName + "\n";
                        stResponse += "Sensor Parameter Source " + i.ToString(invariantCulture) + ": " + gSoftsensor[iSensor].Parameter[i].stSensor + "\n";
                    }
                    stResponse += "Sensor State: " + gSoftsensor[iSensor].bState + "\n";
                    stResponse += "Sensor Running: " + gSoftsensor[iSensor].bRunning + "\n";
                    stResponse += "Sensor Plugin: " + gSoftsensor[iSensor].stPlugin + "\n";
                    stResponse += "Sensor Formula: " + gSoftsensor[iSensor].stFormula + "\n";
                    stResponse += "Sensor Fermenter: " + gSoftsensor[iSensor].stFermenter + "\n";
                    stResponse += "min: " + gSoftsensor[iSensor].flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gSoftsensor[iSensor].flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gSoftsensor[iSensor].stUnit + "\n";
                    stResponse += "Function: " + (int)gSoftsensor[iSensor].Sensortype + "\n";
                }
                // Closes the soft sensor block with "*".
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor ID";
            }
            return stResponse;
        }
        #endregion
        #region BlueInOne
        /// <summary>
        /// Finds a BlueInOne sensor by name and not by index, then appends a short block of its two
        /// relative channel signals and its states.
        /// </summary>
        public static string ReadBlueRelative(string stResponse, string stSensor)
        {
            // SearchBlueInOne searches the first NO_OF_BLUEINONE entries of gBlueInOne for
            // stSensor. A result of -1 is treated as not found.
            var sensor = BlueInOne.SearchBlueInOne(gBlueInOne, NO_OF_BLUEINONE, stSensor);
            if (sensor != -1)
            {
                // The header holds the index that was found, not the name that was asked for.
                stResponse += "Sensor: " + sensor + "\n";
                stResponse += "Sensor Name: " + gBlueInOne[sensor].Preferences.stName + "\n";
                if (gBlueInOne[sensor].Preferences.stName != "")
                {
                    stResponse += "Sensor Type: " + gBlueInOne[sensor].Data.stSensorName + "\n";
                    // Channel 0 is labelled CO2 and channel 1 O2, so BlueChannel needs at least
                    // two entries.
                    stResponse += "CO2 Relative: " + gBlueInOne[sensor].Data.BlueChannel[0].flSignalRealative.ToString(invariantCulture) + "\n";
                    stResponse += "O2 Relative: " + gBlueInOne[sensor].Data.BlueChannel[1].flSignalRealative.ToString(invariantCulture) + "\n";
                    stResponse += "State: " + gBlueInOne[sensor].Data.iState + "\n";
                    stResponse += "Modbus State: " + gBlueInOne[sensor].Preferences.ModState.ToString() + "\n";
                }
                stResponse += "*\n";
            }
            else
            {
                // A failed name lookup appends "Invalid Sensor Name" with no newline, unlike the
                // index readers' "Invalid Sensor ID".
                stResponse += "Invalid Sensor Name";
            }
            return stResponse;
        }
        /// <summary>
        /// Appends the full block for BlueInOne index iSensor. It covers preferences, readings,
        /// general device data, and then one section each for the CO2 and O2 channels and the
        /// colour strings.
        /// </summary>
        public static string ReadgBlueInOneExtended(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_BLUEINONE)
            {
                stResponse += "Sensor: " + iSensor + "\n";
                stResponse += "Sensor Name: " + gBlueInOne[iSensor].Preferences.stName + "\n";
                if (gBlueInOne[iSensor].Preferences.stName != "")
                {
                    stResponse += "Sensor Type: " + (int)gBlueInOne[iSensor].Preferences.Sensortype + "\n";
                    stResponse += "Port: " + gBlueInOne[iSensor].Preferences.stPort + "\n";
                    stResponse += "ComLine: " + gBlueInOne[iSensor].Preferences.ComLineNumber + "\n";
                    stResponse += "Fermenter: " + gBlueInOne[iSensor].Preferences.stFermenter + "\n";
                    stResponse += "min: " + gBlueInOne[iSensor].Preferences.flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + gBlueInOne[iSensor].Preferences.flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + gBlueInOne[iSensor].Preferences.stUnit + "\n";
                    stResponse += "CO2: " + gBlueInOne[iSensor].Data.BlueChannel[0].flSignalResult.ToString(invariantCulture) + "\n";
                    stResponse += "O2: " + gBlueInOne[iSensor].Data.BlueChannel[1].flSignalResult.ToString(invariantCulture) + "\n";
                    stResponse += "Absolute Humidity: " + gBlueInOne[iSensor].Data.flHumidityAbs.ToString(invariantCulture) + "\n";
                    stResponse += "Relative Humidity: " + gBlueInOne[iSensor].Data.flHumidityRel.ToString(invariantCulture) + "\n";
                    stResponse += "Pressure: " + gBlueInOne[iSensor].Data.flPressure.ToString(invariantCulture) + "\n";
                    stResponse += "Pressure Offset: " + gBlueInOne[iSensor].Data.flPressureOffset.ToString(invariantCulture) + "\n";
                    stResponse += "Temperature: " + gBlueInOne[iSensor].Data.flTemperature.ToString(invariantCulture) + "\n";
                    stResponse += "Modbus Set Address: " + gBlueInOne[iSensor].Preferences.iModbusID + "\n";
                    // Heading lines such as this one carry no value after the colon. A parser that
                    // expects "label: value" on every line will read them as empty values.
                    stResponse += "Genaral Data:\n";
                    stResponse += "Pressure Source: " + gBlueInOne[iSensor].Data.iPressureSource + "\n";
                    stResponse += "Baudrate 232: " + gBlueInOne[iSensor].Data.iBaudrate232 + "\n";
                    stResponse += "Baudrate 485: " + gBlueInOne[iSensor].Data.iBaudrate485 + "\n";
                    stResponse += "Parity 485: " + gBlueInOne[iSensor].Data.iParity485 + "\n";
                    stResponse += "Buffer Size: " + gBlueInOne[iSensor].Data.iBufferSize + "\n";
                    stResponse += "Modbus Address: " + gBlueInOne[iSensor].Data.iModbusAddres + "\n";
                    stResponse += "Relay: " + gBlueInOne[iSensor].Data.iRelay + "\n";
                    stResponse += "Sensor ID: " + gBlueInOne[iSensor].Data.iSensorID + "\n";
                    stResponse += "Modbus Extended: " + gBlueInOne[iSensor].Data.iModbusExtended + "\n";
                    stResponse += "Serial Number: " + gBlueInOne[iSensor].Data.stSerialNumber + "\n";
                    stResponse += "State: " + gBlueInOne[iSensor].Data.iState + "\n";
                    stResponse += "Operation Hours: " + gBlueInOne[iSensor].Data.iOperationHours + "\n";
                    stResponse += "Last Factory Visit: " + gBlueInOne[iSensor].Data.iLastFactoryVisit + "\n";
                    // Concatenation calls ModState's ToString, so this line gives the same text as
                    // the explicit ToString() call in ReadBlueRelative.
                    stResponse += "Modbus State: " + gBlueInOne[iSensor].Preferences.ModState + "\n";
                    // This heading and the O2 heading below split the calibration fields into
                    // channel 0 and channel 1 sections, with the same field labels and a different
                    // prefix.
                    stResponse += "CO2 General Data\n";
                    stResponse += "CO2 2 point calb value: " + gBlueInOne[iSensor].Data.BlueChannel[0].fl2PointCalibValue.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 Analog out: " + gBlueInOne[iSensor].Data.BlueChannel[0].flAnalogOut.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 Analog lower limit: " + gBlueInOne[iSensor].Data.BlueChannel[0].flAnalogLowerLimit.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 Analog upper limit: " + gBlueInOne[iSensor].Data.BlueChannel[0].flAnalogUpperLimit.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 Analog slope: " + gBlueInOne[iSensor].Data.BlueChannel[0].flAnalogSlope.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 Analog Offset: " + gBlueInOne[iSensor].Data.BlueChannel[0].flAnalogOffset.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 First calibration Value: " + gBlueInOne[iSensor].Data.BlueChannel[0].flValueFirstCalib.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 relative Signal: " + gBlueInOne[iSensor].Data.BlueChannel[0].flSignalRealative.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 hr at last 1pt calib: " + gBlueInOne[iSensor].Data.BlueChannel[0].iLast1PtCalib + "\n";
                    stResponse += "CO2 no of 1pt calib: " + gBlueInOne[iSensor].Data.BlueChannel[0].i1PtCalibCounter + "\n";
                    stResponse += "CO2 last 2pt calib: " + gBlueInOne[iSensor].Data.BlueChannel[0].iLast2PtCalib + "\n";
                    stResponse += "CO2 no of 2pt calib: " + gBlueInOne[iSensor].Data.BlueChannel[0].i2PtCalibCounter + "\n";
                    stResponse += "CO2 Gas: " + gBlueInOne[iSensor].Data.BlueChannel[0].stGas + "\n";
                    stResponse += "CO2 Worker: " + gBlueInOne[iSensor].Data.BlueChannel[0].stWorker + "\n";
                    stResponse += "CO2 1pt Korr: " + gBlueInOne[iSensor].Data.BlueChannel[0].fl1PtKorr.ToString(invariantCulture) + "\n";
                    stResponse += "CO2 2pt Korr: " + gBlueInOne[iSensor].Data.BlueChannel[0].fl2PtKorr.ToString(invariantCulture) + "\n";
                    stResponse += "O2 General Data\n";
                    stResponse += "O2 2 point calb value: " + gBlueInOne[iSensor].Data.BlueChannel[1].fl2PointCalibValue.ToString(invariantCulture) + "\n";
                    stResponse += "O2 Analog out: " + gBlueInOne[iSensor].Data.BlueChannel[1].flAnalogOut.ToString(invariantCulture) + "\n";
                    stResponse += "O2 Analog lower limit: " + gBlueInOne[iSensor].Data.BlueChannel[1].flAnalogLowerLimit.ToString(invariantCulture) + "\n";
                    stResponse += "O2 Analog upper limit: " + gBlueInOne[iSensor].Data.BlueChannel[1].flAnalogUpperLimit.ToString(invariantCulture) + "\n";
                    stResponse += "O2 Analog slope: " + gBlueInOne[iSensor].Data.BlueChannel[1].flAnalogSlope.ToString(invariantCulture) + "\n";
                    stResponse += "O2 Analog Offset: " + gBlueInOne[iSensor].Data.BlueChannel[1].flAnalogOffset.ToString(invariantCulture) + "\n";
                    stResponse += "O2 First calibration Value: " + gBlueInOne[iSensor].Data.BlueChannel[1].flValueFirstCalib.ToString(invariantCulture) + "\n";
                    stResponse += "O2 relative Signal: " + gBlueInOne[iSensor].Data.BlueChannel[1].flSignalRealative.ToString(invariantCulture) + "\n";
                    stResponse += "O2 hr at last 1pt calib: " + gBlueInOne[iSensor].Data.BlueChannel[1].iLast1PtCalib + "\n";
                    stResponse += "O2 no of 1pt calib: " + gBlueInOne[iSensor].Data.BlueChannel[1].i1PtCalibCounter + "\n";
                    stResponse += "O2 last 2pt calib: " + gBlueInOne[iSensor].Data.BlueChannel[1].iLast2PtCalib + "\n";
                    stResponse += "O2 no of 2pt calib: " + gBlueInOne[iSensor].Data.BlueChannel[1].i2PtCalibCounter + "\n";
                    stResponse += "O2 Gas: " + gBlueInOne[iSensor].Data.BlueChannel[1].stGas + "\n";
                    stResponse += "O2 Worker: " + gBlueInOne[iSensor].Data.BlueChannel[1].stWorker + "\n";
                    stResponse += "O2 1pt Korr: " + gBlueInOne[iSensor].Data.BlueChannel[1].fl1PtKorr.ToString(invariantCulture) + "\n";
                    stResponse += "O2 2pt Korr: " + gBlueInOne[iSensor].Data.BlueChannel[1].fl2PtKorr.ToString(invariantCulture) + "\n";
                    stResponse += "Versionsstring: " + gBlueInOne[iSensor].Data.stDecryptedKey + "\n";
                    stResponse += "Function: " + (int)gBlueInOne[iSensor].Preferences.Sensortype + "\n";
                    stResponse += "ColorCO2: " + gBlueInOne[iSensor].Data.BlueChannel[0].stColor + "\n";
                    stResponse += "ColorO2: " + gBlueInOne[iSensor].Data.BlueChannel[1].stColor + "\n";
                    stResponse += "ColorHumAbs: " + gBlueInOne[iSensor].Data.stColHumAbs + "\n";
                    stResponse += "ColorHumRel: " + gBlueInOne[iSensor].Data.stColHumRel + "\n";
                    stResponse += "ColorPressure: " + gBlueInOne[iSensor].Data.stColPressure + "\n";
                    stResponse += "ColorTemperature: " + gBlueInOne[iSensor].Data.stColTemperature + "\n";
                }
                stResponse += "*\n";
            }
            else
            {
                // An out-of-range index appends "Invalid Sensor Number", which differs from the
                // "Invalid Sensor ID" text of most other readers.
                stResponse += "Invalid Sensor Number";
            }
            return stResponse;
        }
        #endregion
        #region BlueVary
        /// <summary>
        /// Appends the block for BlueVary index iSensor. It writes 53 controller lines, then 20
        /// lines for each of the BlueVary.iSensors channels.
        /// </summary>
        public static string ReadBlueVary(string stResponse, int iSensor)
        {
            if (iSensor < NO_OF_BLUEVARY)
            {
                stResponse += "Sensor: " + iSensor + "\n";
                stResponse += "Sensor Name: " + gBlueVary[iSensor].Controller.stName + "\n";
                if (gBlueVary[iSensor].Controller.stName != "")
                {
                    // Locals for the entry and its Controller shorten the long run of lines below.
                    BlueVary vary = gBlueVary[iSensor];
                    BlueVaryController controller = vary.Controller;
                    // Interfacetype, TCPModState, RTUModState, State and Sensortype are written as
                    // integer casts.
                    stResponse += "Interface Type: " + (int)controller.Interfacetype + "\n";
                    stResponse += "Port: " + controller.stPort + "\n";
                    stResponse += "ComLine: " + controller.ComLineNumber + "\n";
                    stResponse += "Fermenter: " + controller.stFermenter + "\n";
                    stResponse += "min: " + controller.flMinimum.ToString(invariantCulture) + "\n";
                    stResponse += "max: " + controller.flMaximum.ToString(invariantCulture) + "\n";
                    stResponse += "Unit: " + controller.stUnit + "\n";
                    stResponse += "Absolute Humidity: " + controller.flHumidityAbs.ToString(invariantCulture) + "\n";
                    stResponse += "Relative Humidity: " + controller.flHumidityRel.ToString(invariantCulture) + "\n";
                    stResponse += "Pressure: " + controller.flPressure.ToString(invariantCulture) + "\n";
                    stResponse += "Temperature: " + controller.flTemperature.ToString(invariantCulture) + "\n";
                    stResponse += "Genaral Data:\n";
                    stResponse += "Baudrate 232: " + controller.iBaudrate232 + "\n";
                    stResponse += "Baudrate 485: " + controller.iBaudrate485 + "\n";
                    stResponse += "Baudrate 485 Master: " + controller.iBaudrate485Master + "\n";
                    stResponse += "Parity 485: " + controller.iParity485 + "\n";
                    stResponse += "Modbus Address: " + controller.iModbusID + "\n";
                    stResponse += "State TCP: " + (int)controller.TCPModState + "\n";
                    stResponse += "State RTU: " + (int)controller.RTUModState + "\n";
                    stResponse += "Serial: " + controller.stSerial + "\n";
                    stResponse += "ID: " + controller.iID.ToString(invariantCulture) + "\n";
                    stResponse += "IP-Port: " + controller.iPort.ToString(invariantCulture) + "\n";
                    stResponse += "Cycle: " + controller.iCycle.ToString(invariantCulture) + "\n";
                    stResponse += "ID 485 Master: " + controller.iID485Master.ToString(invariantCulture) + "\n";
                    stResponse += "Parity 485 Master: " + controller.iParity485Master.ToString(invariantCulture) + "\n";
                    stResponse += "State: " + ((int)controller.State).ToString(invariantCulture) + "\n";
                    stResponse += "Sensorstate: " + controller.iSensorState.ToString(invariantCulture) + "\n";
                    stResponse += "Address ID: " + controller.iAddressID.ToString(invariantCulture) + "\n";
                    stResponse += "Config ID: " + controller.iConfigID.ToString(invariantCulture) + "\n";
                    stResponse += "Address Result: " + controller.iAddressResult.ToString(invariantCulture) + "\n";
                    stResponse += "Config Result: " + controller.iConfigResult.ToString(invariantCulture) + "\n";
                    stResponse += "Address Name: " + controller.iAddressName.ToString(invariantCulture) + "\n";
                    stResponse += "Config Name: " + controller.iConfigName.ToString(invariantCulture) + "\n";
                    stResponse += "Address Unit: " + controller.iAddressUnit.ToString(invariantCulture) + "\n";
                    stResponse += "Config Unit: " + controller.iConfigUnit.ToString(invariantCulture) + "\n";
                    stResponse += "Address WorkingH: " + controller.iAddressWorkingHrs.ToString(invariantCulture) + "\n";
                    stResponse += "Config WorkingH: " + controller.iConfigWorkingHrs.ToString(invariantCulture) + "\n";
                    stResponse += "Address Status: " + controller.iAddressStatus.ToString(invariantCulture) + "\n";
                    stResponse += "Config Status: " + controller.iConfigStatus.ToString(invariantCulture) + "\n";
                    stResponse += "Address Pressure: " + controller.iAddressPressure.ToString(invariantCulture) + "\n";
                    stResponse += "Config Pressure: " + controller.iConfigPressure.ToString(invariantCulture) + "\n";
                    stResponse += "Address Humidity: " + controller.iAddressHumidity.ToString(invariantCulture) + "\n";
                    stResponse += "Config Humidity: " + controller.iConfigHumidity.ToString(invariantCulture) + "\n";
                    stResponse += "Operation Hours: " + controller.iOperationHours.ToString(invariantCulture) + "\n";
                    stResponse += "Last Factory Visit: " + controller.iLastFactoryVisit.ToString(invariantCulture) + "\n";
                    stResponse += "Function: " + (int)controller.Sensortype + "\n";
                    stResponse += "ColorHumAbs: " + controller.stColorAbsHum + "\n";
                    stResponse += "ColorHumRel: " + controller.stColorRelHum + "\n";
                    stResponse += "ColorPressure: " + controller.stColorPressure + "\n";
                    stResponse += "ColorTemperature: " + controller.stColorTemperature + "\n";
                    stResponse += "Sensor Name Internal: " + controller.stSensorName + "\n";
                    stResponse += "Exputec: " + controller.stRalberio + "\n";
                    stResponse += "SW-Version: " + controller.stSWVersion + "\n";
                    // The channel count is the static BlueVary.iSensors, so Sensors must hold at
                    // least that many entries. Keys have the form "CH~<n>~<field>", for example
                    // "CH~1~Gas: ...", so a receiver can split on "~" to get the channel number
                    // and the field name.
                    for (int channelCounter = 0; channelCounter < BlueVary.iSensors; channelCounter++)
                    {
                        stResponse += "CH~" + channelCounter + "~value: " + vary.Sensors[channelCounter].flSignalResult.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~2 point calb value: " + vary.Sensors[channelCounter].fl2PointCalibValue.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~Analog lower limit: " + vary.Sensors[channelCounter].flAnalogLowerLimit.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~Analog upper limit: " + vary.Sensors[channelCounter].flAnalogUpperLimit.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~Analog slope: " + vary.Sensors[channelCounter].flAnalogSlope.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~Analog Offset: " + vary.Sensors[channelCounter].flAnalogOffset.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~First calibration Value: " + vary.Sensors[channelCounter].flValueFirstCalib.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~hr at last 1pt calib: " + vary.Sensors[channelCounter].iLast1PtCalib + "\n";
                        stResponse += "CH~" + channelCounter + "~no of 1pt calib: " + vary.Sensors[channelCounter].i1PtCalibCounter + "\n";
                        stResponse += "CH~" + channelCounter + "~hr at last 2pt calib: " + vary.Sensors[channelCounter].iLast2PtCalib + "\n";
                        stResponse += "CH~" + channelCounter + "~no of 2pt calib: " + vary.Sensors[channelCounter].i2PtCalibCounter + "\n";
                        stResponse += "CH~" + channelCounter + "~Gas: " + vary.Sensors[channelCounter].stGas + "\n";
                        stResponse += "CH~" + channelCounter + "~Worker: " + vary.Sensors[channelCounter].stWorker + "\n";
                        stResponse += "CH~" + channelCounter + "~1pt Korr: " + vary.Sensors[channelCounter].fl1PtKorr.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~2pt Korr: " + vary.Sensors[channelCounter].fl2PtKorr.ToString(invariantCulture) + "\n";
                        stResponse += "CH~" + channelCounter + "~Color: " + vary.Sensors[channelCounter].stColValue + "\n";
                        stResponse += "CH~" + channelCounter + "~Status: " + vary.Sensors[channelCounter].iStatus + "\n";
                        stResponse += "CH~" + channelCounter + "~Operation Hours: " + vary.Sensors[channelCounter].iOperationHours + "\n";
                        stResponse += "CH~" + channelCounter + "~Remaining Hours: " + vary.Sensors[channelCounter].iRemainingHours + "\n";
                        stResponse += "CH~" + channelCounter + "~Sensor ID: " + vary.Sensors[channelCounter].iSensorID + "\n";
                    }
                }
                // Closes the BlueVary block with "*".
                stResponse += "*\n";
            }
            else
            {
                stResponse += "Invalid Sensor Number";
            }
            return stResponse;
        }
        #endregion
        #region COMLINE
        /// <summary>
        /// Looks up a COM line by its LineNumber and not by list position, and returns it as JSON.
        /// </summary>
        public static string ReadComLine(int lineNumber)
        {
            // Any and FirstOrDefault use the same test, so FirstOrDefault always finds a line
            // here. If several lines share the number, the first one is serialized.
            if (ComLines.Any(c => c.LineNumber == lineNumber))
            {
                string comLineJson = SystemExtension.SerializeToJson(ComLines.FirstOrDefault(c => c.LineNumber == lineNumber));
                if (!string.IsNullOrWhiteSpace(comLineJson))
                    return comLineJson;
                return NamedPipeStreamResult.Error.ToString();
            }
            // An unknown line number gives the InvalidSensorId result string, the same signal the
            // sensor readers use for a bad index.
            return NamedPipeStreamResult.InvalidSensorId.ToString();
        }
        /// <summary>
        /// Serializes the whole ComLines collection at once. A blank result gives the Error result
        /// string, and an empty collection goes to the serializer as it is.
        /// </summary>
        public static string ReadComLines()
        {
            var comLineJson = SystemExtension.SerializeToJson(ComLines);
            if (!string.IsNullOrWhiteSpace(comLineJson))
                return comLineJson;
            return NamedPipeStreamResult.Error.ToString();
        }
        #endregion
        #region Interfaces
        /// <summary>
        /// Appends one block for each of the first NO_OF_INTERFACES entries of the passed array,
        /// each ending with "*", then the software key entries and key state flags with no end
        /// marker.
        /// </summary>
        public static string ReadInterfaces(string stResponse, CommInterface[] Interfaces)
        {
            // The passed array must hold at least NO_OF_INTERFACES entries. This loop reads the
            // array argument, while the key lines below read the globals.
            for (int i = 0; i < NO_OF_INTERFACES; i++)
            {
                stResponse += "Interface: " + i + "\n";
                stResponse += "Com Port Name: " + Interfaces[i].Config.stComPortName + "\n";
                stResponse += "Interface Type: " + Interfaces[i].Config.iIntType + "\n";
                stResponse += "Parity: " + Interfaces[i].Config.iParity + "\n";
                stResponse += "Stopp: " + Interfaces[i].Config.iStoppbits + "\n";
                stResponse += "Baudrate: " + Interfaces[i].Config.iBaudrate + "\n";
                stResponse += "Enabled: " + Interfaces[i].Config.Enabled + "\n";
                stResponse += "Type: " + Interfaces[i].Config.iIntType + "\n";
                stResponse += "*\n";
            }
            // Writes 16 key IDs with four lines each, labelled a to d, which is 64 lines.
            // gKey.Keys needs at least 16 entries, each with at least four Keys.
            for (int i = 0; i < 16; i++)
            {
                stResponse += "Software Key ID " + i + " a:" + gKey.Keys[i].Keys[0] + "\n";
                stResponse += "Software Key ID " + i + " b:" + gKey.Keys[i].Keys[1] + "\n";
                stResponse += "Software Key ID " + i + " c:" + gKey.Keys[i].Keys[2] + "\n";
                stResponse += "Software Key ID " + i + " d:" + gKey.Keys[i].Keys[3] + "\n";
            }
            // These trailing lines are not followed by "*", so the reply ends with the X86DIR
            // line.
            stResponse += "Dongle ID: " + gDongleID + "\n";
            stResponse += "Software Key Log: " + gKeyState.bLog + "\n";
            stResponse += "Software Key OPC: " + gKeyState.bOPC + "\n";
            stResponse += "Software Key OUR: " + gKeyState.bOUR + "\n";
            stResponse += "Software Key Fermenter: " + gKeyState.iFermenter + "\n";
            stResponse += "X86DIR: " + gKeyState.stX86Path + "\n";
            return stResponse;
        }
        #endregion
    }
}
