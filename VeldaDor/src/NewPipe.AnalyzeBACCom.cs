/*
 * Parses a newline-separated block of "key: value" text into the status record gv.gBACCom[i] and
 * its sensor slots, returning whether any recognised key was found. Each line is split at its
 * colon, and the key is matched exactly against a fixed set of device-level keys and per-sensor
 * keys for slots 0 to 15. The value, with leading spaces removed, is either stored as text or
 * converted with numberFormatInfo before it is assigned. Lines are applied in order, so a key that
 * appears twice keeps its last value, and an unknown key or a malformed line is skipped without
 * touching the record.
 */
using System;
using System.IO.Pipes;
namespace VeldaDor
{
    public partial class NewPipe : IDisposable
    {
        #region AnalyzeDataBACCom
        /// <summary>
        /// Fills the i-th entry of gv.gBACCom from the text in stTemp and returns true when at
        /// least one line matched a known key. i must be a valid index of gv.gBACCom, since every
        /// matched line writes through gv.gBACCom[i]. Because gv is taken by ref, it refers to the
        /// caller's own variable. A conversion failure propagates out as an exception after earlier
        /// lines have already been written, so the record can be left partly updated.
        /// </summary>
        private bool AnalyzeDataBACCom(int i, String stTemp, ref Globalvars gv)
        {
            // k holds the lines of stTemp; inp holds the pieces of the current line after it is
            // split at ':'.
            string[] inp, k;
            // c starts false and each matched key sets it true; nothing sets it back to false, so
            // the result means at least one line was recognised, not that all lines were.
            Boolean c = false;
            // A null stTemp throws here. Splitting on '\n' alone leaves any '\r' from a CRLF
            // ending on each piece, and a trailing newline yields an empty last piece, which the
            // length check below skips.
            k = stTemp.Split('\n');
            foreach (String w in k)
            {
                // The line is split at every colon, so "Serial: AB12" gives "Serial" and " AB12",
                // but a value that itself contains a colon gives three or more parts.
                inp = w.Split(':');
                // Only lines with exactly one colon are used; lines with none, such as blank
                // lines, and lines with extra colons are ignored entirely and leave c unchanged.
                if (inp.Length == 2)
                {
                    // Only leading spaces are removed from the value, and the key in inp[0] is not
                    // trimmed at all; trailing characters such as a carriage return stay in string
                    // fields, while the integer, float and boolean conversions accept trailing
                    // whitespace.
                    inp[1] = inp[1].TrimStart(' ');
                    // Keys are compared exactly and case-sensitively, so " Port" or "port" matches
                    // no case and the line is skipped.
                    switch (inp[0])
                    {
                        // Text-valued keys such as Port, Serial, Version and Color store the value
                        // as is, with no conversion and therefore no failure case.
                        case "Port":
                            gv.gBACCom[i].stComPort = inp[1];
                            c = true;
                            break;
                        // The device-level Pressure is parsed as a float using numberFormatInfo,
                        // so that format decides whether "1.5" or "1,5" is accepted; empty or
                        // non-numeric text throws FormatException.
                        case "Pressure":
                            gv.gBACCom[i].dfPressure = Convert.ToSingle(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "ID":
                            // Integer keys use Convert.ToInt32 with numberFormatInfo: " 42"
                            // becomes 42 after TrimStart, while "4.2" or a number beyond the Int32
                            // range throws instead of being stored.
                            gv.gBACCom[i].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Serial":
                            gv.gBACCom[i].stSerial = inp[1];
                            c = true;
                            break;
                        case "Version":
                            gv.gBACCom[i].stVersion = inp[1];
                            c = true;
                            break;
                        case "Color":
                            gv.gBACCom[i].stColPressure = inp[1];
                            c = true;
                            break;
                        case "Scanning":
                            // Convert.ToBoolean accepts "True" or "False" in any letter case and
                            // ignores the format provider; other text such as "1" or "yes" throws
                            // FormatException.
                            gv.gBACCom[i].bScanall = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Errors":
                            // The parsed value replaces iErrorcounter outright; nothing is added
                            // to the count already held.
                            gv.gBACCom[i].iErrorcounter = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        // Per-sensor keys follow the pattern "Sensor N Field" with N from 0 to 15
                        // and Field one of ID, Error, Type or Pressure. Each N maps directly to
                        // Ports[N], so a line naming sensor N needs Ports to hold at least N+1
                        // entries.
                        case "Sensor 0 ID":
                            // For example, "Sensor 0 ID: 7" splits into "Sensor 0 ID" and " 7", so
                            // Ports[0].iID becomes 7.
                            gv.gBACCom[i].Ports[0].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 0 Error":
                            gv.gBACCom[i].Ports[0].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 0 Type":
                            // Type stores the text as given in stSensor, with no check against any
                            // list of known sensor kinds.
                            gv.gBACCom[i].Ports[0].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 0 Pressure":
                            // A sensor's Pressure key sets the boolean bBACPressure, unlike the
                            // device-level Pressure key, which sets the float dfPressure.
                            gv.gBACCom[i].Ports[0].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 1 ID":
                            gv.gBACCom[i].Ports[1].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 1 Error":
                            gv.gBACCom[i].Ports[1].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 1 Type":
                            gv.gBACCom[i].Ports[1].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 1 Pressure":
                            gv.gBACCom[i].Ports[1].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 2 ID":
                            gv.gBACCom[i].Ports[2].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 2 Error":
                            gv.gBACCom[i].Ports[2].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 2 Type":
                            gv.gBACCom[i].Ports[2].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 2 Pressure":
                            gv.gBACCom[i].Ports[2].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 3 ID":
                            gv.gBACCom[i].Ports[3].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 3 Error":
                            // "Sensor 3 Error: 2" sets Ports[3].iError to 2; the slot number comes
                            // only from the case label and is never parsed out of the key text.
                            gv.gBACCom[i].Ports[3].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 3 Type":
                            gv.gBACCom[i].Ports[3].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 3 Pressure":
                            gv.gBACCom[i].Ports[3].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 4 ID":
                            gv.gBACCom[i].Ports[4].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 4 Error":
                            gv.gBACCom[i].Ports[4].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 4 Type":
                            gv.gBACCom[i].Ports[4].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 4 Pressure":
                            gv.gBACCom[i].Ports[4].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 5 ID":
                            gv.gBACCom[i].Ports[5].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 5 Error":
                            gv.gBACCom[i].Ports[5].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 5 Type":
                            gv.gBACCom[i].Ports[5].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 5 Pressure":
                            gv.gBACCom[i].Ports[5].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 6 ID":
                            gv.gBACCom[i].Ports[6].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 6 Error":
                            gv.gBACCom[i].Ports[6].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 6 Type":
                            gv.gBACCom[i].Ports[6].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 6 Pressure":
                            gv.gBACCom[i].Ports[6].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 7 ID":
                            gv.gBACCom[i].Ports[7].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 7 Error":
                            gv.gBACCom[i].Ports[7].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 7 Type":
                            gv.gBACCom[i].Ports[7].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 7 Pressure":
                            gv.gBACCom[i].Ports[7].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 8 ID":
                            gv.gBACCom[i].Ports[8].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 8 Error":
                            gv.gBACCom[i].Ports[8].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 8 Type":
                            gv.gBACCom[i].Ports[8].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 8 Pressure":
                            gv.gBACCom[i].Ports[8].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 9 ID":
                            gv.gBACCom[i].Ports[9].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 9 Error":
                            gv.gBACCom[i].Ports[9].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 9 Type":
                            gv.gBACCom[i].Ports[9].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 9 Pressure":
                            gv.gBACCom[i].Ports[9].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        // Two-digit sensor numbers match only as written, so "Sensor 10 ID"
                        // matches but "Sensor 010 ID" does not.
                        case "Sensor 10 ID":
                            gv.gBACCom[i].Ports[10].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 10 Error":
                            gv.gBACCom[i].Ports[10].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 10 Type":
                            gv.gBACCom[i].Ports[10].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 10 Pressure":
                            gv.gBACCom[i].Ports[10].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 11 ID":
                            gv.gBACCom[i].Ports[11].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 11 Error":
                            gv.gBACCom[i].Ports[11].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 11 Type":
                            gv.gBACCom[i].Ports[11].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 11 Pressure":
                            gv.gBACCom[i].Ports[11].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 12 ID":
                            gv.gBACCom[i].Ports[12].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 12 Error":
                            gv.gBACCom[i].Ports[12].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 12 Type":
                            gv.gBACCom[i].Ports[12].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 12 Pressure":
                            gv.gBACCom[i].Ports[12].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 13 ID":
                            gv.gBACCom[i].Ports[13].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 13 Error":
                            gv.gBACCom[i].Ports[13].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 13 Type":
                            gv.gBACCom[i].Ports[13].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 13 Pressure":
                            gv.gBACCom[i].Ports[13].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 14 ID":
                            gv.gBACCom[i].Ports[14].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 14 Error":
                            gv.gBACCom[i].Ports[14].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 14 Type":
                            gv.gBACCom[i].Ports[14].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 14 Pressure":
                            gv.gBACCom[i].Ports[14].bBACPressure = Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 15 ID":
                            gv.gBACCom[i].Ports[15].iID = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 15 Error":
                            gv.gBACCom[i].Ports[15].iError = Convert.ToInt32(inp[1], numberFormatInfo);
                            c = true;
                            break;
                        case "Sensor 15 Type":
                            gv.gBACCom[i].Ports[15].stSensor = inp[1];
                            c = true;
                            break;
                        case "Sensor 15 Pressure":
                            // Sensor 15 is the highest slot handled; a key such as "Sensor 16 ID"
                            // matches no case and is skipped.
                            gv.gBACCom[i].Ports[15].bBACPressure =  Convert.ToBoolean(inp[1], numberFormatInfo);
                            c = true;
                            break;
                    }
                }
            }
            // Returns false for empty input, for input with no single-colon lines, or when every
            // key was unknown; returns true once any key has been applied, even if other lines
            // were skipped.
            return c;

        }
        #endregion
    }
}
