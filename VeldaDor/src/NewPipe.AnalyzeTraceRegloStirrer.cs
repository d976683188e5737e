/*
 * Reads text blocks of "key: value" lines and writes the values into one element of a device array
 * inside a Globalvars passed by reference. There is one parser each for trace, Reglo and stirrer
 * records. Each parser splits the block on newlines and each line on colons, then matches the key
 * against a fixed list. It converts the value to the target field's type, mostly through the
 * instance's numberFormatInfo. The caller picks the element through the index argument, and a
 * conversion failure throws. Sensor wraps a native handle with the dispose pattern and maps sensor
 * type names to its Sensortypes enum.
 */
using System.ComponentModel;
using System.Globalization;
using System.IO.Pipes;
using System.Security.Principal;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace VeldaDor
{
    using System;
    using static PipeAgreement;

    public partial class NewPipe : IDisposable
    {
        /// <summary>
        /// The text form of NamedPipeStreamResult.OK is built once during static initialisation and
        /// shared by every NewPipe instance, so no per-call conversion is needed wherever this text
        /// is used.
        /// </summary>
        static readonly string OK = NamedPipeStreamResult.OK.ToString();
        /// <summary>
        /// A cached reference to the invariant culture, shared by all instances. The parsers in
        /// this part read values through this.numberFormatInfo, so this field does not influence
        /// how they interpret numbers.
        /// </summary>
        static readonly CultureInfo invariantCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Parses one block of "key: value" lines for the analyzer at index i and writes matching
        /// keys into gv.gTrace[i]. It returns true if at least one key was recognised, false if
        /// none matched. A parse failure throws out of the loop, and fields assigned before the bad
        /// line stay updated.
        /// </summary>
        private bool AnalyzeDataTrace(int i, string stTemp, ref Globalvars gv)
        {
            // The result flag turns true at the first recognised key and is never reset. One good
            // line anywhere in the block is enough for a true result, even if every other line was
            // ignored.
            bool c = false;
            // Holds the parts of the current line. It is overwritten on every iteration, so
            // nothing from one line carries over to the next.
            string[] p;
            // A trailing newline gives an empty last element, which has no colon and is ignored.
            // An empty input likewise produces no assignments and a false result.
            string[] s = stTemp.Split('\n');
            // Lines are handled strictly in input order and each case assigns at once. If the
            // fifth line fails, the first four are already applied, and the caller gets a partly
            // updated gTrace[i] along with the exception.
            foreach (string w in s)
            {
                // Splitting on every colon means a value that itself contains a colon yields more
                // than two parts, and the whole line is skipped rather than truncated. Lines with
                // no colon are skipped the same way.
                p = w.Split(':');
                // Example: the line "Port: 502" splits into "Port" and " 502". The trim below
                // turns the value into "502", which matches the Port case and stores 502. The key
                // part is never trimmed, so "Port : 502" gives the key "Port " and matches
                // nothing.
                if (p.Length == 2)
                {
                    // Only leading spaces are trimmed, so a trailing carriage return from CRLF
                    // text stays on the value. String fields then keep it, and numeric parses may
                    // reject it.
                    p[1] = p[1].TrimStart(' ');
                    // Keys match exactly and case-sensitively. An unknown key is ignored without
                    // changing the result. A repeated key overwrites, so the last occurrence wins.
                    switch (p[0])
                    {
                        // The index i is used only inside a matched case. An out-of-range i
                        // therefore fails only on the first recognised key, and a block with no
                        // recognised keys returns false without touching gv.gTrace.
                        // Convert.ToInt32 throws FormatException for text such as "50x" and
                        // OverflowException beyond the Int32 range. Either one ends the whole
                        // block.
                        case "Port":
                            // Numeric values use this.numberFormatInfo, so the decimal separator
                            // is whatever that instance defines, not the current thread culture.
                            gv.gTrace[i].iPort = Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // The status, Modbusstate, Sensortyp and Function keys all read a plain
                        // integer first, so the value must be numeric text such as "3". An enum
                        // member name written as text throws FormatException rather than being
                        // matched by name.
                        case "Mainstatus":
                            // Integer-to-enum casts accept any integer, including values with no
                            // named member. They are stored as-is with no range check.
                            gv.gTrace[i].Mainstate = (Trace.Main_Status)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Status1 to Status3 are separate keys for three different enum types.
                        // Each reads one whole Int32, so "Status1: 5" stores the integer 5
                        // whatever members Statusflags1 defines.
                        case "Status1":
                            gv.gTrace[i].Status1 = (Trace.Statusflags1)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Status2":
                            gv.gTrace[i].Status2 = (Trace.Statusflags2)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Status3":
                            gv.gTrace[i].Status3 = (Trace.Statusflags3)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // A line "Modbusstate: 0" stores (WSMBT.Result)0, the zero value of that
                        // enum. The key must be spelled exactly as shown.
                        case "Modbusstate":
                            gv.gTrace[i].ModbusTCPState = (WSMBT.Result)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Sensortyp writes Tracetype, while the later Function key writes the
                        // separate Sensortype field. The two keys fill different fields, and
                        // neither overrides the other.
                        case "Sensortyp":
                            gv.gTrace[i].Tracetype = (Trace.Type)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // String values are stored exactly as received after the leading-space
                        // trim. A line such as "Name:" stores an empty string, still counts as a
                        // match and makes the result true.
                        case "Name":
                            gv.gTrace[i].stName = p[1];
                            c = true;
                            break;

                        case "IP":
                            gv.gTrace[i].stIP = p[1];
                            c = true;
                            break;

                        // This is the trace-level fermenter. The per-channel fermenter names
                        // arrive through the separate Tracefeed N Fermenter and Tracesensor N
                        // Fermenter keys further down.
                        case "Fermenter":
                            gv.gTrace[i].stFermenter = p[1];
                            c = true;
                            break;

                        // The Color keys store raw text with no parsing or validation, so any
                        // string is accepted, including an empty one.
                        case "ColorTemperature":
                            gv.gTrace[i].stColTemperature = p[1];
                            c = true;
                            break;

                        case "ColorLactate1":
                            gv.gTrace[i].stColLactate1 = p[1];
                            c = true;
                            break;

                        case "ColorGlucose1":
                            gv.gTrace[i].stColGlucose1 = p[1];
                            c = true;
                            break;

                        case "ColorLactate2":
                            gv.gTrace[i].stColLactate2 = p[1];
                            c = true;
                            break;

                        case "ColorGlucose2":
                            gv.gTrace[i].stColGlucose2 = p[1];
                            c = true;
                            break;

                        case "ColorLactate3":
                            gv.gTrace[i].stColLactate3 = p[1];
                            c = true;
                            break;

                        case "ColorGlucose3":
                            gv.gTrace[i].stColGlucose3 = p[1];
                            c = true;
                            break;

                        case "ColorLactate4":
                            gv.gTrace[i].stColLactate4 = p[1];
                            c = true;
                            break;

                        case "ColorGlucose4":
                            gv.gTrace[i].stColGlucose4 = p[1];
                            c = true;
                            break;

                        // ColorFeed without a suffix fills stColFeedRate, which is distinct from
                        // the numbered ColorFeed1 to ColorFeed4 keys. A block can therefore carry
                        // five feed colour values.
                        case "ColorFeed":
                            gv.gTrace[i].stColFeedRate = p[1];
                            c = true;
                            break;

                        case "ColorFeed1":
                            gv.gTrace[i].stColFeedRate1 = p[1];
                            c = true;
                            break;

                        case "ColorFeed2":
                            gv.gTrace[i].stColFeedRate2 = p[1];
                            c = true;
                            break;

                        case "ColorFeed3":
                            gv.gTrace[i].stColFeedRate3 = p[1];
                            c = true;
                            break;

                        case "ColorFeed4":
                            gv.gTrace[i].stColFeedRate4 = p[1];
                            c = true;
                            break;

                        // Convert.ToSingle also accepts exponent notation, so "3.7e1" stores 37
                        // when the decimal separator is a point. Every value is narrowed to float
                        // precision.
                        case "Temperature":
                            gv.gTrace[i].flTemperature = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Glucose1":
                            // The numeric suffix in the key is one more than the MultiSensor
                            // index: "Glucose1" writes element 0 and "Glucose4" writes element 3.
                            // This relies on MultiSensor holding at least four entries.
                            gv.gTrace[i].MultiSensor[0].flGlucose = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Lactate uses the same index mapping as Glucose, so "Lactate1" writes
                        // MultiSensor[0].flLactate. Both values for one sensor channel come from
                        // keys that share the same digit.
                        case "Lactate1":
                            gv.gTrace[i].MultiSensor[0].flLactate = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Glucose2":
                            gv.gTrace[i].MultiSensor[1].flGlucose = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Lactate2":
                            gv.gTrace[i].MultiSensor[1].flLactate = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Glucose3":
                            gv.gTrace[i].MultiSensor[2].flGlucose = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Lactate3":
                            gv.gTrace[i].MultiSensor[2].flLactate = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Glucose4":
                            gv.gTrace[i].MultiSensor[3].flGlucose = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Lactate4":
                            gv.gTrace[i].MultiSensor[3].flLactate = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // min and max are stored independently, and nothing here compares them.
                        // "min: 10" followed by "max: 5" keeps both values as given.
                        case "min":
                            gv.gTrace[i].flMinimum = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "max":
                            gv.gTrace[i].flMaximum = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Unit":
                            gv.gTrace[i].stUnit = p[1];
                            c = true;
                            break;

                        // Function stores a Sensortype value, which is a different type from the
                        // Sensor.Sensortypes enum declared below. The integer is cast directly,
                        // not looked up by name.
                        case "Function":
                            gv.gTrace[i].Sensortype = (Sensortype)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // In "Tracefeed N ..." keys, N is the MultiFeed index directly, so
                        // "Tracefeed 0 Feed" writes element 0. This needs at least four MultiFeed
                        // entries.
                        case "Tracefeed 0 Feed":
                            gv.gTrace[i].MultiFeed[0].flFeed = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Outvalue and Feed are separate floats on the same MultiFeed element. A
                        // block may send only one of them, and any field without a line in the
                        // block keeps its previous value.
                        case "Tracefeed 0 Outvalue":
                            gv.gTrace[i].MultiFeed[0].flOutvalue = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Source is stored as a string, while the matching Outsourcetype key
                        // stores a number. The two are parsed independently, and nothing here
                        // checks that they agree.
                        case "Tracefeed 0 Source":
                            gv.gTrace[i].MultiFeed[0].stSource = p[1];
                            c = true;
                            break;

                        case "Tracefeed 0 Fermenter":
                            gv.gTrace[i].MultiFeed[0].stFermenter = p[1];
                            c = true;
                            break;

                        // Tracesensor keys write MultiSensor rather than MultiFeed. The fermenter
                        // for sensor channel N and the one for feed channel N are kept separately,
                        // even though their keys sit side by side.
                        case "Tracesensor 0 Fermenter":
                            gv.gTrace[i].MultiSensor[0].stFermenter = p[1];
                            c = true;
                            break;

                        case "Tracefeed 0 FeedEnable":
                            // Convert.ToBoolean with a string accepts only "True" or "False",
                            // ignoring case and surrounding whitespace. Any other text throws
                            // FormatException.
                            gv.gTrace[i].MultiFeed[0].bFeedEnable = Convert.ToBoolean(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 0 Outsourcetype":
                            // The value is parsed as a 16-bit integer, so anything outside
                            // -32768..32767 throws OverflowException before the cast.
                            gv.gTrace[i].MultiFeed[0].Outsourcetype = (Tracefeed.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Indices 1 to 3 repeat the key set of index 0 with only the digit
                        // changed. A new field needs a case for each of the four indices, or its
                        // key is ignored for any index that lacks one.
                        case "Tracefeed 1 Feed":
                            gv.gTrace[i].MultiFeed[1].flFeed = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 1 Outvalue":
                            gv.gTrace[i].MultiFeed[1].flOutvalue = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 1 Source":
                            gv.gTrace[i].MultiFeed[1].stSource = p[1];
                            c = true;
                            break;

                        case "Tracefeed 1 Fermenter":
                            gv.gTrace[i].MultiFeed[1].stFermenter = p[1];
                            c = true;
                            break;

                        case "Tracesensor 1 Fermenter":
                            gv.gTrace[i].MultiSensor[1].stFermenter = p[1];
                            c = true;
                            break;

                        case "Tracefeed 1 FeedEnable":
                            gv.gTrace[i].MultiFeed[1].bFeedEnable = Convert.ToBoolean(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 1 Outsourcetype":
                            gv.gTrace[i].MultiFeed[1].Outsourcetype = (Tracefeed.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 2 Feed":
                            gv.gTrace[i].MultiFeed[2].flFeed = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 2 Outvalue":
                            gv.gTrace[i].MultiFeed[2].flOutvalue = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 2 Source":
                            gv.gTrace[i].MultiFeed[2].stSource = p[1];
                            c = true;
                            break;

                        case "Tracefeed 2 Fermenter":
                            gv.gTrace[i].MultiFeed[2].stFermenter = p[1];
                            c = true;
                            break;

                        case "Tracesensor 2 Fermenter":
                            gv.gTrace[i].MultiSensor[2].stFermenter = p[1];
                            c = true;
                            break;

                        case "Tracefeed 2 FeedEnable":
                            gv.gTrace[i].MultiFeed[2].bFeedEnable = Convert.ToBoolean(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 2 Outsourcetype":
                            gv.gTrace[i].MultiFeed[2].Outsourcetype = (Tracefeed.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Index 3 is the last channel handled. A key such as "Tracefeed 4 Feed"
                        // matches no case and is ignored, so MultiFeed entries above index 3 are
                        // never written by this parser.
                        case "Tracefeed 3 Feed":
                            gv.gTrace[i].MultiFeed[3].flFeed = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 3 Outvalue":
                            gv.gTrace[i].MultiFeed[3].flOutvalue = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // This key uses a space like the sibling keys for indices 0 to 2.
                        case "Tracefeed 3 Source":
                            gv.gTrace[i].MultiFeed[3].stSource = p[1];
                            c = true;
                            break;

                        case "Tracefeed 3 Fermenter":
                            gv.gTrace[i].MultiFeed[3].stFermenter = p[1];
                            c = true;
                            break;

                        case "Tracesensor 3 Fermenter":
                            gv.gTrace[i].MultiSensor[3].stFermenter = p[1];
                            c = true;
                            break;

                        case "Tracefeed 3 FeedEnable":
                            gv.gTrace[i].MultiFeed[3].bFeedEnable = Convert.ToBoolean(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Tracefeed 3 Outsourcetype":
                            gv.gTrace[i].MultiFeed[3].Outsourcetype = (Tracefeed.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;
                    }
                }
            }
            // This line is reached only if every line parsed without throwing. A false result
            // means no line held a recognised key, so gv.gTrace[i] is exactly as it was before the
            // call.
            return c;
        }

        /// <summary>
        /// Parses one block of "key: value" lines for the pump at index i into gv.gReglo[i]. It
        /// returns true if any key matched and follows the same rules for splitting, trimming and
        /// failure as AnalyzeDataTrace.
        /// </summary>
        private bool AnalyzeDataReglo(int i, string stTemp, ref Globalvars gv)
        {
            // The same flag logic as in AnalyzeDataTrace applies: any one recognised key makes the
            // result true.
            bool c = false;
            string[] p;
            // Each call touches only gReglo[i]. Other pump elements change only through separate
            // calls with their own index.
            string[] s = stTemp.Split('\n');
            foreach (string w in s)
            {
                p = w.Split(':');
                if (p.Length == 2)
                {
                    p[1] = p[1].TrimStart(' ');
                    switch (p[0])
                    {
                        case "Name":
                            gv.gReglo[i].stName = p[1];
                            c = true;
                            break;

                        // Port is kept here as text exactly as received. In the trace parser the
                        // Port key is converted to an integer instead.
                        case "Port":
                            gv.gReglo[i].stPort = p[1];
                            c = true;
                            break;

                        case "ComLine":
                            // This conversion passes no format provider, so it uses the current
                            // thread culture. The neighbouring parses use this.numberFormatInfo
                            // instead.
                            gv.gReglo[i].ComLineNumber = Convert.ToInt32(p[1]);
                            c = true;
                            break;

                        // The pump's State key fills Mainstate, the field the trace parser fills
                        // from the key Mainstatus. The key spelling differs between the two device
                        // kinds.
                        case "State":
                            gv.gReglo[i].Mainstate = (Reglo_icc.Main_Status)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // min and max are floats read with this.numberFormatInfo. Text such as
                        // "0,5" gives 0.5 only when that format uses a comma as the decimal
                        // separator; otherwise it can parse to a different number or throw.
                        case "min":
                            gv.gReglo[i].flMinimum = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "max":
                            gv.gReglo[i].flMaximum = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Unit":
                            gv.gReglo[i].stUnit = p[1];
                            c = true;
                            break;

                        case "Function":
                            gv.gReglo[i].Sensortype = (Sensortype)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Each group of Reglofeed N keys targets MultiFeed[N] directly, so
                        // "Reglofeed 2 Setpoint" writes element 2. MultiFeed must therefore hold
                        // at least four entries.
                        case "Reglofeed 0 Fermenter":
                            gv.gReglo[i].MultiFeed[0].stFermenter = p[1];
                            c = true;
                            break;

                        // Setpoint and Setpoint_real are separate float fields filled from
                        // separate keys. A block that carries only one of them leaves the other at
                        // its previous value.
                        case "Reglofeed 0 Setpoint":
                            gv.gReglo[i].MultiFeed[0].Setpoint = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 0 Setpoint_real":
                            gv.gReglo[i].MultiFeed[0].Setpoint_real = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 0 Source":
                            gv.gReglo[i].MultiFeed[0].stSource = p[1];
                            c = true;
                            break;

                        case "Reglofeed 0 Color":
                            gv.gReglo[i].MultiFeed[0].stColor = p[1];
                            c = true;
                            break;

                        case "Reglofeed 0 Headstate":
                            // int.Parse throws on empty, non-numeric or out-of-range text.
                            // Convert.ToInt32 does the same for these inputs, except that a null
                            // input gives 0.
                            gv.gReglo[i].MultiFeed[0].Headstate = (Reglohead.Head_Status)int.Parse(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Sourcetype is read as a 16-bit integer like the trace Outsourcetype
                        // keys. A value such as "40000" throws OverflowException before any cast.
                        case "Reglofeed 0 Sourcetype":
                            gv.gReglo[i].MultiFeed[0].Sourcetype = (Reglohead.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 0 Dir":
                            // Dir and Mode are parsed with the current culture, while Headstate
                            // uses this.numberFormatInfo.
                            gv.gReglo[i].MultiFeed[0].PumpDir = (Reglohead.Direction)int.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 0 Reverse":
                            // bool.Parse accepts only "True" or "False", ignoring case. A value
                            // such as "1" throws FormatException.
                            gv.gReglo[i].MultiFeed[0].bReverse = bool.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 0 Enabled":
                            // The key "Enabled" is stored in bWriteable.
                            gv.gReglo[i].MultiFeed[0].bWriteable = bool.Parse(p[1]);
                            c = true;
                            break;

                        // Mode, like Dir, is read with int.Parse without a provider and then cast.
                        // "Reglofeed 0 Mode: 2" stores (Reglohead.Mode)2.
                        case "Reglofeed 0 Mode":
                            gv.gReglo[i].MultiFeed[0].Transportmode = (Reglohead.Mode)int.Parse(p[1]);
                            c = true;
                            break;

                        // For index 1, the Fermenter case comes after Source rather than first.
                        // Because the switch matches on the key, the order of the cases does not
                        // change the result.
                        case "Reglofeed 1 Setpoint":
                            gv.gReglo[i].MultiFeed[1].Setpoint = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 1 Setpoint_real":
                            gv.gReglo[i].MultiFeed[1].Setpoint_real = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 1 Source":
                            gv.gReglo[i].MultiFeed[1].stSource = p[1];
                            c = true;
                            break;

                        case "Reglofeed 1 Fermenter":
                            gv.gReglo[i].MultiFeed[1].stFermenter = p[1];
                            c = true;
                            break;

                        case "Reglofeed 1 Color":
                            gv.gReglo[i].MultiFeed[1].stColor = p[1];
                            c = true;
                            break;

                        case "Reglofeed 1 Headstate":
                            gv.gReglo[i].MultiFeed[1].Headstate = (Reglohead.Head_Status)int.Parse(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 1 Sourcetype":
                            gv.gReglo[i].MultiFeed[1].Sourcetype = (Reglohead.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 1 Dir":
                            gv.gReglo[i].MultiFeed[1].PumpDir = (Reglohead.Direction)int.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 1 Reverse":
                            gv.gReglo[i].MultiFeed[1].bReverse = bool.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 1 Enabled":
                            gv.gReglo[i].MultiFeed[1].bWriteable = bool.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 1 Mode":
                            gv.gReglo[i].MultiFeed[1].Transportmode = (Reglohead.Mode)int.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 2 Fermenter":
                            gv.gReglo[i].MultiFeed[2].stFermenter = p[1];
                            c = true;
                            break;

                        case "Reglofeed 2 Setpoint":
                            gv.gReglo[i].MultiFeed[2].Setpoint = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 2 Setpoint_real":
                            gv.gReglo[i].MultiFeed[2].Setpoint_real = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 2 Source":
                            gv.gReglo[i].MultiFeed[2].stSource = p[1];
                            c = true;
                            break;

                        case "Reglofeed 2 Color":
                            gv.gReglo[i].MultiFeed[2].stColor = p[1];
                            c = true;
                            break;

                        case "Reglofeed 2 Headstate":
                            gv.gReglo[i].MultiFeed[2].Headstate = (Reglohead.Head_Status)int.Parse(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 2 Sourcetype":
                            gv.gReglo[i].MultiFeed[2].Sourcetype = (Reglohead.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 2 Dir":
                            gv.gReglo[i].MultiFeed[2].PumpDir = (Reglohead.Direction)int.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 2 Reverse":
                            gv.gReglo[i].MultiFeed[2].bReverse = bool.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 2 Enabled":
                            gv.gReglo[i].MultiFeed[2].bWriteable = bool.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 2 Mode":
                            gv.gReglo[i].MultiFeed[2].Transportmode = (Reglohead.Mode)int.Parse(p[1]);
                            c = true;
                            break;

                        // Index 3 is the highest pump channel handled. Keys for Reglofeed 4 or
                        // above match nothing and are ignored.
                        case "Reglofeed 3 Fermenter":
                            gv.gReglo[i].MultiFeed[3].stFermenter = p[1];
                            c = true;
                            break;

                        case "Reglofeed 3 Setpoint":
                            gv.gReglo[i].MultiFeed[3].Setpoint = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 3 Setpoint_real":
                            gv.gReglo[i].MultiFeed[3].Setpoint_real = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 3 Source":
                            gv.gReglo[i].MultiFeed[3].stSource = p[1];
                            c = true;
                            break;

                        case "Reglofeed 3 Color":
                            gv.gReglo[i].MultiFeed[3].stColor = p[1];
                            c = true;
                            break;

                        case "Reglofeed 3 Headstate":
                            gv.gReglo[i].MultiFeed[3].Headstate = (Reglohead.Head_Status)int.Parse(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 3 Sourcetype":
                            gv.gReglo[i].MultiFeed[3].Sourcetype = (Reglohead.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Reglofeed 3 Dir":
                            gv.gReglo[i].MultiFeed[3].PumpDir = (Reglohead.Direction)int.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 3 Reverse":
                            gv.gReglo[i].MultiFeed[3].bReverse = bool.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 3 Enabled":
                            gv.gReglo[i].MultiFeed[3].bWriteable = bool.Parse(p[1]);
                            c = true;
                            break;

                        case "Reglofeed 3 Mode":
                            gv.gReglo[i].MultiFeed[3].Transportmode = (Reglohead.Mode)int.Parse(p[1]);
                            c = true;
                            break;
                    }
                }
            }
            // An exception from any conversion skips this return, as in the trace parser. A false
            // result leaves gReglo[i] unchanged.
            return c;
        }

        /// <summary>
        /// Parses one block of "key: value" lines for the stirrer at index i into gv.gStirrer[i].
        /// It returns true if any key matched and follows the same rules as the other parsers.
        /// There is no multi-channel indexing here; every key maps to a single field.
        /// </summary>
        private bool AnalyzeDataStirrer(int i, string stTemp, ref Globalvars gv)
        {
            bool c = false;
            string[] p;
            string[] s = stTemp.Split('\n');
            foreach (string w in s)
            {
                p = w.Split(':');
                if (p.Length == 2)
                {
                    p[1] = p[1].TrimStart(' ');
                    switch (p[0])
                    {
                        // Address is read as an Int32 in decimal form only. "Address: 0x10" throws
                        // FormatException because this conversion does not accept hexadecimal
                        // text.
                        case "Address":
                            gv.gStirrer[i].iAddress = Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Setpoint and SetpointOut are floats, while SetpointReal and ActualSpeed
                        // are integers. The same text "12.5" is accepted for the first two and
                        // rejected for the last two.
                        case "Setpoint":
                            gv.gStirrer[i].flSetpoint = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "SetpointOut":
                            gv.gStirrer[i].flSetpointOut = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "SetpointReal":
                            // SetpointReal and ActualSpeed are parsed as integers. A value with a
                            // decimal part, such as "12.5", throws FormatException.
                            gv.gStirrer[i].iSetpoint_real = Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "ActualSpeed":
                            gv.gStirrer[i].iActualSpeed = Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // State is cast from the integer to Stirrstate, so a block reporting
                        // "State: 1" stores (Stirrstate)1.
                        case "State":
                            gv.gStirrer[i].State = (Stirrstate)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Name":
                            gv.gStirrer[i].stName = p[1];
                            c = true;
                            break;

                        // Comport is kept as text, while ComLine below is converted to an integer.
                        case "Comport":
                            gv.gStirrer[i].stComport = p[1];
                            c = true;
                            break;

                        case "ComLine":
                            // The value is parsed with the current thread culture, not
                            // this.numberFormatInfo.
                            gv.gStirrer[i].ComLineNumber = int.Parse(p[1]);
                            c = true;
                            break;

                        case "Fermenter":
                            gv.gStirrer[i].stFermenter = p[1];
                            c = true;
                            break;

                        // Version and serial values are stored as strings, so leading zeros and
                        // letters are preserved: "007" stays "007".
                        case "SwVersion":
                            gv.gStirrer[i].stSwVersion = p[1];
                            c = true;
                            break;

                        case "HwVersion":
                            gv.gStirrer[i].stHwVersion = p[1];
                            c = true;
                            break;

                        case "SerialID":
                            gv.gStirrer[i].stSerial = p[1];
                            c = true;
                            break;

                        // Source is a single string on the stirrer itself here, not a per-channel
                        // value as in the trace and pump feeds.
                        case "Source":
                            gv.gStirrer[i].stSource = p[1];
                            c = true;
                            break;

                        // The provider argument plays no part in boolean parsing. The same True or
                        // False text rule applies as for the trace FeedEnable keys.
                        case "WriteEnable":
                            gv.gStirrer[i].bWriteable = Convert.ToBoolean(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Outsourcetype casts a 16-bit value to Fremdsensor.Outtype, which is a
                        // different enum from the Tracefeed and Reglohead types used for the other
                        // device kinds.
                        case "Outsourcetype":
                            gv.gStirrer[i].SourceType = (Fremdsensor.Outtype)Convert.ToInt16(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "min":
                            gv.gStirrer[i].flMinimum = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "max":
                            gv.gStirrer[i].flMaximum = Convert.ToSingle(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        case "Unit":
                            gv.gStirrer[i].stUnit = p[1];
                            c = true;
                            break;
                        // The three colour keys store text only and do not affect any other
                        // stirrer field.
                        case "ColorSet":
                            gv.gStirrer[i].stColSetpoint = p[1];
                            c = true;
                            break;
                        case "ColorSetReal":
                            gv.gStirrer[i].stColSetpointReal = p[1];
                            c = true;
                            break;
                        case "ColorStirrate":
                            gv.gStirrer[i].stColStirrate = p[1];
                            c = true;
                            break;

                        case "Function":
                            gv.gStirrer[i].Sensortype = (Sensortype)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Product is cast to Stirrertype and is separate from Function, which
                        // fills Sensortype. Both are sent as integer codes.
                        case "Product":
                            gv.gStirrer[i].Product = (Stirrertype)Convert.ToInt32(p[1], this.numberFormatInfo);
                            c = true;
                            break;

                        // Alternating accepts the same boolean text as WriteEnable.
                        case "Alternating":
                            gv.gStirrer[i].bAlternating = Convert.ToBoolean(p[1], this.numberFormatInfo);
                            c = true;
                            break;
                    }
                }
            }
            // A false result means no line held a stirrer key, and gStirrer[i] is left untouched.
            return c;
        }

        /// <summary>
        /// The logger is resolved once per type from the service provider returned by
        /// LogProvider.GetLogger(). That resolution runs on first access to Log.
        /// </summary>
        private static ILog<NewPipe> Log { get; } = LogProvider.GetLogger().GetService<ILog<NewPipe>>();
    }

    /// <summary>
    /// Holds a native handle that is closed on dispose or finalization. It also maps sensor type
    /// names to Sensortypes values.
    /// </summary>
    public class Sensor : IDisposable
    {
        /// <summary>
        /// The handle is never assigned in this class, so it stays IntPtr.Zero unless set
        /// elsewhere.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// The Component is created together with the Sensor and owned by it. It is disposed only
        /// on the explicit Dispose path.
        /// </summary>
        private readonly Component component = new Component();
        /// <summary>
        /// Set at the end of the first Dispose(bool) run and never cleared. Later calls skip both
        /// the Component dispose and CloseHandle.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Binds to the CloseHandle export of Kernel32, so the cleanup path relies on the Windows
        /// API.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32", EntryPoint = "CloseHandle")]
        private extern static bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Members use default numbering from zero: none is 0, BlueInOneModbus is 1, and so on up
        /// to Counterbox at 10. none is also the value of any Sensortypes field that was never
        /// assigned.
        /// </summary>
        public enum Sensortypes
        {
            none,
            BlueInOneModbus,
            BlueInOneSerial,
            BlueInOneBACCom,
            Single,
            SingleBACCom,
            ForeignModbus,
            ForeignModbusTCP,
            ForeignOPC,
            Softsensor,
            Counterbox
        }

        /// <summary>
        /// The constructor does no work. The Component comes from its field initialiser, and the
        /// handle starts as IntPtr.Zero.
        /// </summary>
        public Sensor()
        {
        }

        /// <summary>
        /// Standard dispose pattern. Explicit disposal also disposes the managed Component, and
        /// suppressing finalization stops the finalizer from closing the handle a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposing is true when called from Dispose() and false when called from the finalizer.
        /// It decides only whether the managed Component is disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls do nothing after the first.
            if (!this.disposed)
            {
                // Managed members are disposed only when called from Dispose(). On the finalizer
                // path they may already have been finalized.
                if (disposing)
                {
                    this.component.Dispose();
                }
                // CloseHandle runs on both paths because the native handle is not released by the
                // garbage collector. Its return value is not checked.
                CloseHandle(handle);
                // The handle is cleared so a stale value is never passed to CloseHandle again.
                handle = IntPtr.Zero;
                disposed = true;
            }
        }

        /// <summary>
        /// The finalizer runs only if Dispose was not called, and it releases only the native
        /// handle.
        /// </summary>
        ~Sensor()
        {
            Dispose(false);
        }

        /// <summary>
        /// Matching ignores case because the input is uppercased first. ToUpper uses the current
        /// culture, so under some cultures letters such as "i" may not map to "I" and a valid name
        /// can fall through to none. A null input throws NullReferenceException.
        /// </summary>
        public static Sensortypes StringToType(string stSensor)
        {
            // No trimming happens before the match. " Single" with a leading space, or "Foreign
            // Modbus" with an inner space, both return none.
            stSensor = stSensor.ToUpper();
            // Example: "ForeignModbusTcp" uppercases to "FOREIGNMODBUSTCP" and returns
            // ForeignModbusTCP, while "ForeignModbus" returns the shorter member. Each name must
            // match its full text.
            switch (stSensor)
            {
                case "BLUEINONEMODBUS":
                {
                    return Sensortypes.BlueInOneModbus;
                }

                case "BLUEINONESERIAL":
                {
                    return Sensortypes.BlueInOneSerial;
                }

                case "BLUEINONEBACCOM":
                {
                    return Sensortypes.BlueInOneBACCom;
                }

                // SINGLE and SINGLEBACCOM are distinct cases, and the whole string must match, so
                // "SingleBACCom" never returns Single.
                case "SINGLE":
                {
                    return Sensortypes.Single;
                }

                case "SINGLEBACCOM":
                {
                    return Sensortypes.SingleBACCom;
                }

                case "FOREIGNMODBUS":
                {
                    return Sensortypes.ForeignModbus;
                }

                case "FOREIGNMODBUSTCP":
                {
                    return Sensortypes.ForeignModbusTCP;
                }

                case "FOREIGNOPC":
                {
                    return Sensortypes.ForeignOPC;
                }

                case "SOFTSENSOR":
                {
                    return Sensortypes.Softsensor;
                }

                case "COUNTERBOX":
                {
                    return Sensortypes.Counterbox;
                }

                // Unrecognised names map to none.
                default:
                {
                    // The text "none" also lands here, since it has no case of its own, and
                    // returns the same none value.
                    return Sensortypes.none;
                }
            }
        }
    }
}
