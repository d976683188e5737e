/*
 * Reads a block of "Key: value" text lines into the settings of one counter box,
 * gv.gCounterbox[i]. The single method splits the text into lines and keeps only lines with
 * exactly one colon. It strips leading spaces from the value and matches the key exactly against a
 * fixed set of box-level keys and per-counter keys for counters 0 to 11. Each match either stores
 * the text or parses it, mostly with the class's shared numberFormatInfo, and writes it straight
 * into the box or one entry of its Counters array. The method returns whether at least one key was
 * recognised, and a parse failure throws out of it, leaving fields set by earlier lines in place.
 */
using System;

namespace VeldaDor
{
    public partial class NewPipe : IDisposable
    {
        /// <summary>
        /// Fills gCounterbox[i] from stTemp and returns true if any line carried a known key. i
        /// must be a valid index into gv.gCounterbox, or the first matching line throws. Lines are
        /// applied in order, so a key that appears twice ends with the value of its last line.
        /// Unknown keys and malformed lines are skipped without error, while a known key with an
        /// unparsable value throws FormatException or OverflowException from the conversion. That
        /// exception leaves the box partly updated by the lines before it.
        /// </summary>
        private bool AnalyzeDataCounterbox(int i, string stTemp, ref Globalvars gv)
        {
            // Once set, this flag is never cleared, so one recognised line anywhere makes the
            // whole call return true. Empty input gives a single empty line with no colon, so the
            // result is false.
            bool blnLineOk = false;

            // Only '\n' separates lines. With "\r\n" endings, each value keeps a trailing '\r'.
            // The numeric conversions accept trailing white space, but the text fields store the
            // '\r' as part of the value.
            string[] TempLines = stTemp.Split('\n');
            foreach (string oneLine in TempLines)
            {
                // Every colon splits, so a value that itself contains a colon produces three or
                // more parts and the whole line is dropped. For example, "Name: a:b" gives
                // ["Name", " a", "b"].
                string[] stSplitArray = oneLine.Split(':');

                // Exactly two parts means exactly one colon. Lines without a colon, such as blank
                // lines, and lines with extra colons fall through here without touching the box or
                // the flag.
                if (stSplitArray.Length == 2)
                {
                    // Only space characters are removed, and only at the start of the value, so
                    // "Port:   COM3" stores "COM3". A tab after the colon stays in the value, and
                    // trailing characters are kept too.
                    stSplitArray[1] = stSplitArray[1].TrimStart(' ');

                    // The key is matched exactly and case-sensitively, with no trimming. "Port
                    // :COM3" has the key "Port " and is ignored, and the range keys must be
                    // written in lower case as "min" and "max".
                    switch (stSplitArray[0])
                    {
                        // The port text is stored as given after the leading-space trim, with no
                        // check that it names a real port.
                        case "Port":
                            gv.gCounterbox[i].stComport = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Unlike the other numeric keys, this one uses Int32.Parse without
                        // numberFormatInfo, so sign symbols follow the current culture. A value
                        // such as "2.0" or one beyond the Int32 range throws.
                        case "ComLine":
                            gv.gCounterbox[i].ComLineNumber = Int32.Parse(stSplitArray[1]);
                            blnLineOk = true;
                            break;
                        // Stored as plain text. Because of the colon rule, a name containing ':'
                        // can never be set through this method.
                        case "Name":
                            gv.gCounterbox[i].stName = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Parsed as a whole Int32 using numberFormatInfo. A decimal value such as
                        // "3.5" throws FormatException rather than being rounded.
                        case "ID":
                            gv.gCounterbox[i].iID = Convert.ToInt32(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        // Convert.ToSingle with a format provider accepts decimals, exponents and
                        // thousands separators as defined by numberFormatInfo. For example, "21.5"
                        // becomes 21.5 when that provider uses '.' as the decimal separator.
                        case "Temperature":
                            gv.gCounterbox[i].dfTemperature = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        // Parsed the same way as Temperature. An empty value after the colon, as
                        // in "Pressure:", throws FormatException instead of leaving the old value.
                        case "Pressure":
                            gv.gCounterbox[i].dfPressure = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        // The lower and upper bounds are read independently. Nothing here checks
                        // that min is below max or that either fits the readings.
                        case "min":
                            gv.gCounterbox[i].flMinimum = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "max":
                            gv.gCounterbox[i].flMaximum = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        // The unit text is kept verbatim, apart from the leading-space trim, and
                        // is not validated against any list.
                        case "Unit":
                            gv.gCounterbox[i].stUnit = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // The integer is cast straight to the Sensortype enum. C# allows any Int32
                        // in that cast, so a number with no named member is stored as it is,
                        // without an error.
                        case "Function":
                            gv.gCounterbox[i].Sensortype = (Sensortype)Convert.ToInt32(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        // Same unchecked integer-to-enum cast as Function, here into
                        // Counterbox.Counterboxtype.
                        case "Boxtype":
                            gv.gCounterbox[i].Boxtype = (Counterbox.Counterboxtype)Convert.ToInt32(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        // Each counter key group, from here to counter 11, follows the same
                        // pattern. The key is "Counter n <Field>", and the value goes into
                        // Counters[n]. n is matched as literal text, so "Counter 00 PolyA" or
                        // "counter 0 PolyA" is ignored. The three Poly values are parsed like the
                        // other floating-point fields.
                        case "Counter 0 PolyA":
                            gv.gCounterbox[i].Counters[0].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 0 PolyB":
                            gv.gCounterbox[i].Counters[0].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 0 PolyC":
                            gv.gCounterbox[i].Counters[0].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        // Value is parsed as a float, like the Poly coefficients. This method only
                        // stores it and does not derive it from LastRaw or the coefficients.
                        case "Counter 0 Value":
                            gv.gCounterbox[i].Counters[0].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 0 LastRaw":
                            // The value is parsed into a local first and then stored. The effect
                            // is the same as the direct assignment used for LastRaw on the other
                            // counters.
                            long temp;
                            // Parsed as a 64-bit integer, so raw counts up to 9223372036854775807
                            // fit. A fractional value such as "12.0" throws FormatException.
                            temp = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            gv.gCounterbox[i].Counters[0].lLastRaw = temp;
                            blnLineOk = true;
                            break;
                        // The next three keys store text without parsing. Any value, including an
                        // empty one from "Counter 0 Fermenter:", replaces what was there.
                        case "Counter 0 Fermenter":
                            gv.gCounterbox[i].Counters[0].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Stored as text like Fermenter. No colour format is enforced here, but a
                        // value with a colon in it is dropped by the two-part rule.
                        case "Counter 0 ColorCounter":
                            gv.gCounterbox[i].Counters[0].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // The key text is "ColorRaw", but the value lands in stColValue, not in a
                        // field named after the key.
                        case "Counter 0 ColorRaw":
                            gv.gCounterbox[i].Counters[0].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;

                        // Counter 1 mirrors counter 0 with index 1. Here LastRaw is assigned
                        // directly from Convert.ToInt64 without the temporary local.
                        case "Counter 1 PolyA":
                            gv.gCounterbox[i].Counters[1].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 1 PolyB":
                            gv.gCounterbox[i].Counters[1].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 1 PolyC":
                            gv.gCounterbox[i].Counters[1].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 1 Value":
                            gv.gCounterbox[i].Counters[1].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        // Same 64-bit parse as counter 0's LastRaw. An out-of-range number throws
                        // OverflowException and stops the loop.
                        case "Counter 1 LastRaw":
                            gv.gCounterbox[i].Counters[1].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 1 Fermenter":
                            gv.gCounterbox[i].Counters[1].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 1 ColorCounter":
                            gv.gCounterbox[i].Counters[1].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 1 ColorRaw":
                            gv.gCounterbox[i].Counters[1].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;

                        // Counter 2 uses the same eight keys. As with every counter group, a line
                        // for index n needs Counters to hold more than n entries, or the
                        // assignment throws IndexOutOfRangeException.
                        case "Counter 2 PolyA":
                            gv.gCounterbox[i].Counters[2].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 2 PolyB":
                            gv.gCounterbox[i].Counters[2].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 2 PolyC":
                            gv.gCounterbox[i].Counters[2].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 2 Value":
                            gv.gCounterbox[i].Counters[2].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 2 LastRaw":
                            gv.gCounterbox[i].Counters[2].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 2 Fermenter":
                            gv.gCounterbox[i].Counters[2].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 2 ColorCounter":
                            gv.gCounterbox[i].Counters[2].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 2 ColorRaw":
                            gv.gCounterbox[i].Counters[2].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Counter 3 follows the same pattern. For example, "Counter 3 PolyB: 1.5"
                        // splits into "Counter 3 PolyB" and " 1.5", is trimmed to "1.5", and sets
                        // Counters[3].dfPolyB to 1.5.
                        case "Counter 3 PolyA":
                            gv.gCounterbox[i].Counters[3].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 3 PolyB":
                            gv.gCounterbox[i].Counters[3].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 3 PolyC":
                            gv.gCounterbox[i].Counters[3].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 3 Value":
                            gv.gCounterbox[i].Counters[3].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 3 LastRaw":
                            gv.gCounterbox[i].Counters[3].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 3 Fermenter":
                            gv.gCounterbox[i].Counters[3].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 3 ColorCounter":
                            gv.gCounterbox[i].Counters[3].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 3 ColorRaw":
                            gv.gCounterbox[i].Counters[3].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Counter 4 keys behave the same way. Text fields take the value as given,
                        // and the numeric fields use numberFormatInfo.
                        case "Counter 4 PolyA":
                            gv.gCounterbox[i].Counters[4].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 4 PolyB":
                            gv.gCounterbox[i].Counters[4].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 4 PolyC":
                            gv.gCounterbox[i].Counters[4].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 4 Value":
                            gv.gCounterbox[i].Counters[4].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 4 LastRaw":
                            gv.gCounterbox[i].Counters[4].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 4 Fermenter":
                            gv.gCounterbox[i].Counters[4].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 4 ColorCounter":
                            gv.gCounterbox[i].Counters[4].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 4 ColorRaw":
                            gv.gCounterbox[i].Counters[4].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;

                        // Counter 5 group. A text that sets only some of these keys leaves the
                        // other fields of Counters[5] unchanged.
                        case "Counter 5 PolyA":
                            gv.gCounterbox[i].Counters[5].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 5 PolyB":
                            gv.gCounterbox[i].Counters[5].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 5 PolyC":
                            gv.gCounterbox[i].Counters[5].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 5 Value":
                            gv.gCounterbox[i].Counters[5].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 5 LastRaw":
                            gv.gCounterbox[i].Counters[5].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 5 Fermenter":
                            gv.gCounterbox[i].Counters[5].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 5 ColorCounter":
                            gv.gCounterbox[i].Counters[5].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 5 ColorRaw":
                            gv.gCounterbox[i].Counters[5].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Counter 6 group. Its keys may appear in any order and mixed with keys
                        // for other counters, because each line is handled on its own.
                        case "Counter 6 PolyA":
                            gv.gCounterbox[i].Counters[6].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 6 PolyB":
                            gv.gCounterbox[i].Counters[6].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 6 PolyC":
                            gv.gCounterbox[i].Counters[6].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 6 Value":
                            gv.gCounterbox[i].Counters[6].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 6 LastRaw":
                            gv.gCounterbox[i].Counters[6].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 6 Fermenter":
                            gv.gCounterbox[i].Counters[6].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 6 ColorCounter":
                            gv.gCounterbox[i].Counters[6].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 6 ColorRaw":
                            gv.gCounterbox[i].Counters[6].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Counter 7 group, with the same parsing rules and the same exact,
                        // case-sensitive key matching.
                        case "Counter 7 PolyA":
                            gv.gCounterbox[i].Counters[7].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 7 PolyB":
                            gv.gCounterbox[i].Counters[7].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 7 PolyC":
                            gv.gCounterbox[i].Counters[7].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 7 Value":
                            gv.gCounterbox[i].Counters[7].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 7 LastRaw":
                            gv.gCounterbox[i].Counters[7].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 7 Fermenter":
                            gv.gCounterbox[i].Counters[7].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 7 ColorCounter":
                            gv.gCounterbox[i].Counters[7].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 7 ColorRaw":
                            gv.gCounterbox[i].Counters[7].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Counter 8 group. A failed parse on any of its numeric keys ends the
                        // whole method, so later lines, even for other counters, are not applied.
                        case "Counter 8 PolyA":
                            gv.gCounterbox[i].Counters[8].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 8 PolyB":
                            gv.gCounterbox[i].Counters[8].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 8 PolyC":
                            gv.gCounterbox[i].Counters[8].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 8 Value":
                            gv.gCounterbox[i].Counters[8].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 8 LastRaw":
                            gv.gCounterbox[i].Counters[8].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 8 Fermenter":
                            gv.gCounterbox[i].Counters[8].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 8 ColorCounter":
                            gv.gCounterbox[i].Counters[8].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 8 ColorRaw":
                            gv.gCounterbox[i].Counters[8].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Counter 9 group, identical in shape to the groups above.
                        case "Counter 9 PolyA":
                            gv.gCounterbox[i].Counters[9].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 9 PolyB":
                            gv.gCounterbox[i].Counters[9].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 9 PolyC":
                            gv.gCounterbox[i].Counters[9].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 9 Value":
                            gv.gCounterbox[i].Counters[9].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 9 LastRaw":
                            gv.gCounterbox[i].Counters[9].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 9 Fermenter":
                            gv.gCounterbox[i].Counters[9].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 9 ColorCounter":
                            gv.gCounterbox[i].Counters[9].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 9 ColorRaw":
                            gv.gCounterbox[i].Counters[9].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Counter 10 group. Because the key is matched as a whole string, "Counter
                        // 10 PolyA" is never confused with "Counter 1 PolyA".
                        case "Counter 10 PolyA":
                            gv.gCounterbox[i].Counters[10].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 10 PolyB":
                            gv.gCounterbox[i].Counters[10].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 10 PolyC":
                            gv.gCounterbox[i].Counters[10].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 10 Value":
                            gv.gCounterbox[i].Counters[10].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 10 LastRaw":
                            gv.gCounterbox[i].Counters[10].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 10 Fermenter":
                            gv.gCounterbox[i].Counters[10].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 10 ColorCounter":
                            gv.gCounterbox[i].Counters[10].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 10 ColorRaw":
                            gv.gCounterbox[i].Counters[10].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Counter 11 is the highest index handled. A line for it needs Counters to
                        // have at least 12 entries, and keys for "Counter 12" and above fall
                        // through to the default case.
                        case "Counter 11 PolyA":
                            gv.gCounterbox[i].Counters[11].dfPolyA = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 11 PolyB":
                            gv.gCounterbox[i].Counters[11].dfPolyB = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 11 PolyC":
                            gv.gCounterbox[i].Counters[11].dfPolyC = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 11 Value":
                            gv.gCounterbox[i].Counters[11].dfValue = Convert.ToSingle(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 11 LastRaw":
                            gv.gCounterbox[i].Counters[11].lLastRaw = Convert.ToInt64(stSplitArray[1], numberFormatInfo);
                            blnLineOk = true;
                            break;
                        case "Counter 11 Fermenter":
                            gv.gCounterbox[i].Counters[11].stFermenter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 11 ColorCounter":
                            gv.gCounterbox[i].Counters[11].stColCounter = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        case "Counter 11 ColorRaw":
                            gv.gCounterbox[i].Counters[11].stColValue = stSplitArray[1];
                            blnLineOk = true;
                            break;
                        // Unrecognised keys are ignored and do not change blnLineOk, so they
                        // neither fail the call nor count as a match.
                        default:
                            break;
                    }
                }
            }
            // True means at least one line was applied, not that every line was valid. Lines with
            // unknown keys or an extra colon may still have been skipped.
            return blnLineOk;
        }
    }
}
