/*
 * Turns configuration records from Globalvars, and single maintenance requests, into
 * space-separated text commands. Each command goes to ComPipe, and a reply equal to OK counts as
 * acceptance. The device writers send one field per command in a fixed order. They carry a single
 * bResult flag from step to step, so the first reply other than OK suppresses every later send and
 * becomes the method's false result. No method sends anything to undo earlier steps. The short
 * methods build a keyword, an optional target and optional numbers, send them once and return the
 * comparison; none catches exceptions, so indexing or ComPipe failures reach the caller.
 */
using System;
using System.IO.Pipes;

namespace VeldaDor
{
    public partial class NewPipe : IDisposable
    {
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteReglo(Int32 iReglo, ref Globalvars gv)
        {
            // Each command is built as "<block> <index> <field> <value>" with single spaces, e.g.
            // iReglo 3 and name "P1" give "REGLOCONFIG 3 NAME P1"; stHead keeps its trailing space
            // so each field name can follow it directly.
            string stHead = string.Format("{0}{1}{2}{3}", "REGLOCONFIG", ' ', iReglo, ' ');

            // A null name is formatted as an empty string, so the command still goes out, ending
            // in a space after NAME.
            string stHeadName = string.Format("{0}NAME{1}{2}", stHead, ' ', gv.gReglo[iReglo].stName);
            // The first format already reads gv.gReglo[iReglo], so an index outside the collection
            // throws before any command goes out. gv is taken by ref, but this method only reads
            // from it. From here on stHeadName is reused for every outgoing command and every
            // reply, alternately holding one and then the other.
            stHeadName = ComPipe(stHeadName);

            // ComPipe's reply must equal OK exactly (ordinal, case-sensitive) for a step to count;
            // any other reply stops the sequence.
            bool bResult = stHeadName == OK;
            // Every later field is sent only while all earlier ones were confirmed. After the
            // first refusal nothing more is sent, but fields already confirmed stay applied on the
            // service side.
            if (bResult)
            {
                // stPort is appended as text without quoting or escaping, so whatever the record
                // holds, inner spaces included, becomes part of the command after PORT.
                stHeadName = string.Format("{0}PORT{1}{2}", stHead, ' ', gv.gReglo[iReglo].stPort);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }

            if (bResult)
            {
                // ComLineNumber is formatted without the invariantCulture provider, unlike the MIN
                // and MAX values further down, so its default formatting for its type applies.
                stHeadName = string.Format("{0}COMLINENUMBER{1}{2}", stHead, ' ', gv.gReglo[iReglo].ComLineNumber);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }

            // MIN and MAX go out as two separate commands. If MAX is refused, MIN has already been
            // sent and nothing after MAX is sent.
            if (bResult)
            {
                // Floats are formatted with the invariant culture, as the service parses them.
                stHeadName = string.Format(invariantCulture, "{0}MIN{1}{2}", stHead, ' ', gv.gReglo[iReglo].flMinimum);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }

            if (bResult)
            {
                // Example: flMaximum 12.5 gives "REGLOCONFIG 3 MAX 12.5", formatted through
                // invariantCulture rather than the thread's current culture.
                stHeadName = string.Format(invariantCulture, "{0}MAX{1}{2}", stHead, ' ', gv.gReglo[iReglo].flMaximum);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }

            if (bResult)
            {
                // stUnit is appended as text. A null unit, like a null name, yields a command that
                // ends in the separator space after UNIT.
                stHeadName = string.Format("{0}UNIT{1}{2}", stHead, ' ', gv.gReglo[iReglo].stUnit);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // Enums are cast to Int32 so the service receives the numeric value, not the enum
                // name.
                stHeadName = string.Format("{0}SENSORTYPE{1}{2}", stHead, ' ', (Int32)gv.gReglo[iReglo].Sensortype);
                // SENSORTYPE is the last header field. Only when it is confirmed does the feed
                // loop below actually send anything.
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //####################################################################
            //####################################################################
            //####################################################################
            //####################################################################
            for (Int32 i = 0; i < 4; i++)
            {
                // The loop always runs all four passes, but after a refusal every block is
                // skipped, so no further feed commands are sent. MultiFeed must hold at least four
                // entries, otherwise indexing throws.
                if (bResult)
                {
                    // For feed 0 with direction 1 this yields "REGLOCONFIG 3 REGLOFEED 0 DIR 1";
                    // arguments {4} and {5} are the spaces around the field name.
                    stHeadName = string.Format("{0}{1}{2}{3}{4}DIR{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', (Int32)gv.gReglo[iReglo].MultiFeed[i].PumpDir);
                    // If MultiFeed has fewer than four entries, the indexing exception comes
                    // mid-sequence. By then the seven header fields and any earlier feeds are
                    // already sent, and no bool is returned at all.
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    stHeadName = string.Format("{0}{1}{2}{3}{4}MODE{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', (Int32)gv.gReglo[iReglo].MultiFeed[i].Transportmode);
                    // Each pass sends nine fields for feed i, so a full run is 7 header fields
                    // plus 4 × 9 = 36 feed fields, 43 commands in all. Because bResult carries
                    // across passes, feed i is entered only if every field of feed i − 1 was
                    // confirmed.
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // Booleans are formatted as "True" or "False".
                    stHeadName = string.Format("{0}{1}{2}{3}{4}REVERSE{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', gv.gReglo[iReglo].MultiFeed[i].bReverse);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // bWriteable goes out under the field name ENABLED, so the wire name differs
                    // from the member name, e.g. "REGLOCONFIG 3 REGLOFEED 1 ENABLED False".
                    stHeadName = string.Format("{0}{1}{2}{3}{4}ENABLED{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', gv.gReglo[iReglo].MultiFeed[i].bWriteable);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // Setpoint is the only feed value formatted through invariantCulture. The
                    // other eight feed fields are strings, bools or Int32 casts, and no provider
                    // is passed for those.
                    stHeadName = string.Format(invariantCulture, "{0}{1}{2}{3}{4}SETPOINT{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', gv.gReglo[iReglo].MultiFeed[i].Setpoint);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // stSource, stFermenter and stColor are inserted verbatim, with no trimming or
                    // checking here. An empty or null value produces a command that ends right
                    // after the separator space.
                    stHeadName = string.Format("{0}{1}{2}{3}{4}SOURCE{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', gv.gReglo[iReglo].MultiFeed[i].stSource);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    stHeadName = string.Format("{0}{1}{2}{3}{4}FERMENTER{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', gv.gReglo[iReglo].MultiFeed[i].stFermenter);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // Example: for feed 3 with stColor "Red", the command is "REGLOCONFIG 3
                    // REGLOFEED 3 COLOR Red".
                    stHeadName = string.Format("{0}{1}{2}{3}{4}COLOR{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', gv.gReglo[iReglo].MultiFeed[i].stColor);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // OUTTYPE is the last field of each pass. When it is confirmed for feed 3, the
                    // loop ends with bResult still true, and that becomes the return value.
                    stHeadName = string.Format("{0}{1}{2}{3}{4}OUTTYPE{5}{6}", stHead, "REGLOFEED", ' ', i, ' ', ' ', (Int32)gv.gReglo[iReglo].MultiFeed[i].Sourcetype);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
            }

            // True only if every name, port, range, unit, type and all four feed blocks were
            // confirmed.
            return bResult;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteStirrer(Int32 iStirrer, ref Globalvars gv)
        {
            // Same layout as the pump block, e.g. "STIRRERCONFIG 0 PORT COM4". The field order
            // below is the order the service receives them.
            string stHead = string.Format("{0}{1}{2}{3}", "STIRRERCONFIG", ' ', iStirrer, ' ');

            // As in WriteReglo, a bad iStirrer throws here before the first send, because this
            // format already reads gv.gStirrer[iStirrer]. Up to 18 commands follow, one per field,
            // in the order of the blocks below.
            string stHeadName = string.Format("{0}NAME{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].stName);
            stHeadName = ComPipe(stHeadName);

            // Every later block tests this flag first. After the first reply other than OK, each
            // remaining block skips both its formatting and its send.
            bool bResult = stHeadName == OK;
            if (bResult)
            {
                // The port is read from stComport here, not stPort as in the pump record, but it
                // still goes out under the field name PORT.
                stHeadName = string.Format("{0}PORT{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].stComport);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if(bResult)
            {
                // In each of the six device writers, COMLINENUMBER is sent right after the port
                // field, whether that field is named PORT or INTERFACE.
                stHeadName = string.Format("{0}COMLINENUMBER{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].ComLineNumber);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // iAddress goes out under ADDRESS. The stirrer is the only record in these writers
                // that uses that field name; the Hamilton writer sends its address under ID.
                stHeadName = string.Format("{0}ADDRESS{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].iAddress);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            
            if (bResult)
            {
                stHeadName = string.Format("{0}FERMENTER{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].stFermenter);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // The setpoint is sent under the field name OUTVALUE.
                stHeadName = string.Format(invariantCulture, "{0}OUTVALUE{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].flSetpoint);
                // Example: flSetpoint 250.5 gives "STIRRERCONFIG 0 OUTVALUE 250.5", formatted
                // through invariantCulture like the other float fields.
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // The bool is sent as "True" or "False" under WRITEENABLE.
                stHeadName = string.Format("{0}WRITEENABLE{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].bWriteable);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                // OUTSOURCE and OUTTYPE are sent back to back: first the source text, then the
                // integer value of SourceType. A refusal of the first means the second is never
                // sent.
                stHeadName = string.Format("{0}OUTSOURCE{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].stSource);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}OUTTYPE{1}{2}", stHead, ' ', (Int32)gv.gStirrer[iStirrer].SourceType);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                // For the stirrer, MIN and MAX come after the output fields, whereas WriteReglo
                // sends them right after COMLINENUMBER. Each writer fixes its own order in code.
                stHeadName = string.Format(invariantCulture, "{0}MIN{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].flMinimum);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format(invariantCulture, "{0}MAX{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].flMaximum);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}UNIT{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].stUnit);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                // Three colour strings follow in a fixed order: COLORSETPOINT, COLORSETPOINTREAL
                // and COLORSTIRRATE. Each is appended unchanged from the record.
                stHeadName = string.Format("{0}COLORSETPOINT{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].stColSetpoint);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}COLORSETPOINTREAL{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].stColSetpointReal);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}COLORSTIRRATE{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].stColStirrate);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // SENSORTYPE comes late for the stirrer, after the colours, and is sent as the
                // Int32 value of the enum.
                stHeadName = string.Format("{0}SENSORTYPE{1}{2}", stHead, ' ', (Int32)gv.gStirrer[iStirrer].Sensortype);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // Product is an enum, so its numeric value is sent.
                stHeadName = string.Format("{0}PRODUCT{1}{2}", stHead, ' ', (Int32)gv.gStirrer[iStirrer].Product);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if(bResult)
            {
                // ALTERNATING is the final stirrer field. bAlternating is written as its bool
                // text, e.g. "STIRRERCONFIG 0 ALTERNATING True".
                stHeadName = string.Format("{0}ALTERNATING{1}{2}", stHead, ' ', gv.gStirrer[iStirrer].bAlternating);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            // False as soon as any stirrer field is refused; later fields are then not sent.
            return bResult;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteCounterbox(Int32 iCounter, ref Globalvars gv)
        {
            // Counter box commands start with "COUNTERCONFIG <index> ", e.g. "COUNTERCONFIG 2 ID
            // 7".
            string stHead = string.Format("{0}{1}{2}{3}", "COUNTERCONFIG", ' ', iCounter, ' ');

            // A bad iCounter throws here, before anything is sent. Up to 9 box-level fields and 72
            // counter fields follow, 81 commands in all.
            string stHeadName = string.Format("{0}NAME{1}{2}", stHead, ' ', gv.gCounterbox[iCounter].stName);
            stHeadName = ComPipe(stHeadName);

            // This one flag is shared by the box fields and the counter loop below. A refused box
            // field therefore also suppresses all 72 counter commands.
            bool bResult = stHeadName == OK;
            if (bResult)
            {
                //----------------------------------------------------------------------
                stHeadName = string.Format("{0}ID{1}{2}", stHead, ' ', gv.gCounterbox[iCounter].iID);
                // iID is sent under ID before PORT. This is the only writer here where ID precedes
                // the port; the Blue and Hamilton writers send ID after COMLINENUMBER.
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}PORT{1}{2}", stHead, ' ', gv.gCounterbox[iCounter].stComport);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                stHeadName = string.Format("{0}COMLINENUMBER{1}{2}", stHead, ' ', gv.gCounterbox[iCounter].ComLineNumber);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                // Example: flMinimum 0 and flMaximum 1000 send "COUNTERCONFIG 2 MIN 0" and then
                // "COUNTERCONFIG 2 MAX 1000", both through invariantCulture.
                stHeadName = string.Format(invariantCulture, "{0}MIN{1}{2}", stHead, ' ', gv.gCounterbox[iCounter].flMinimum);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format(invariantCulture, "{0}MAX{1}{2}", stHead, ' ', gv.gCounterbox[iCounter].flMaximum);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}UNIT{1}{2}", stHead, ' ', gv.gCounterbox[iCounter].stUnit);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if(bResult)
            {
                stHeadName = string.Format("{0}SENSORTYPE{1}{2}", stHead, ' ', (Int32)gv.gCounterbox[iCounter].Sensortype);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                // BOXTYPE is sent as the enum's integer value.
                stHeadName = string.Format("{0}BOXTYPE{1}{2}", stHead, ' ', (Int32)gv.gCounterbox[iCounter].Boxtype);
                // BOXTYPE is the last box-level field. Once it is confirmed, the counter loop
                // starts sending at index 0.
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            // Sends six fields for each of twelve counters, 72 commands at most, each only while
            // the previous ones were confirmed. Counters must hold at least twelve entries,
            // otherwise indexing throws.
            for (Int32 i = 0; i < 12; i++)
            {
                // The loop runs all twelve passes even after a refusal; each block then tests
                // bResult and sends nothing. If Counters is shorter than twelve, the exception
                // surfaces only after the box fields and earlier counters were already sent.
                if (bResult)
                {
                    // For counter 5 this yields e.g. "COUNTERCONFIG 2 COUNTER 5 POLYA 1.5", with
                    // the double formatted in the invariant culture.
                    stHeadName = string.Format(invariantCulture, "{0}COUNTER{1}{2}{3}POLYA{4}{5}", stHead, ' ', i, ' ', ' ', gv.gCounterbox[iCounter].Counters[i].dfPolyA);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // POLYA, POLYB and POLYC are three separate commands. If POLYB is refused,
                    // POLYA has already been sent for that counter, while POLYC and all later
                    // counters are not.
                    stHeadName = string.Format(invariantCulture, "{0}COUNTER{1}{2}{3}POLYB{4}{5}", stHead, ' ', i, ' ', ' ', gv.gCounterbox[iCounter].Counters[i].dfPolyB);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    stHeadName = string.Format(invariantCulture, "{0}COUNTER{1}{2}{3}POLYC{4}{5}", stHead, ' ', i, ' ', ' ', gv.gCounterbox[iCounter].Counters[i].dfPolyC);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // COLVALUE and COLCOUNTER are strings, appended unchanged with no culture
                    // provider. A null value leaves the command ending in the separator space.
                    stHeadName = string.Format("{0}COUNTER{1}{2}{3}COLVALUE{4}{5}", stHead, ' ', i, ' ', ' ', gv.gCounterbox[iCounter].Counters[i].stColValue);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    stHeadName = string.Format("{0}COUNTER{1}{2}{3}COLCOUNTER{4}{5}", stHead, ' ', i, ' ', ' ', gv.gCounterbox[iCounter].Counters[i].stColCounter);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                if (bResult)
                {
                    // FERMENTER closes each counter pass. For i = 11, its confirmed reply is the
                    // last of the 81 commands and leaves bResult true for the return.
                    stHeadName = string.Format("{0}COUNTER{1}{2}{3}FERMENTER{4}{5}", stHead, ' ', i, ' ', ' ', gv.gCounterbox[iCounter].Counters[i].stFermenter);
                    stHeadName = ComPipe(stHeadName);
                    bResult = stHeadName == OK;
                }
                //****************************************************************
                
            }
            // True only if every box field and all counter fields were confirmed.
            return bResult;
        }




        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool DelBACCom(Int32 iBACCom)
        {
            // Yields e.g. "DELBACCOM 4"; success depends only on the service replying OK.
            string stSend = string.Format("{0}{1}{2}", "DELBACCOM", ' ', iBACCom);
            // iBACCom is formatted as a plain integer with no range check here. For example, -1 is
            // sent as "DELBACCOM -1", and the outcome rests on the reply alone.
            stSend = ComPipe(stSend);
            return stSend == OK;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool DeleteInterface(string stInterface)
        {
            // The interface string is inserted unchanged; a null gives "DELINTERFACE " with a
            // trailing space.
            string str = string.Format("{0}{1}{2}", "DELINTERFACE", ' ', stInterface);
            // Any reply other than OK, an empty one included, is reported as false. There is no
            // retry, and no local state is changed either way.
            str = ComPipe(str);
            return str == OK;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool ResetInterface(string stInterface)
        {
            // Same one-shot pattern as DeleteInterface, with the RESETINTERFACE keyword.
            string str = string.Format("{0}{1}{2}", "RESETINTERFACE", ' ', stInterface);
            // Example: stInterface "COM3" sends "RESETINTERFACE COM3". A name with inner spaces is
            // sent as several words, because nothing is quoted.
            str = ComPipe(str);
            return str == OK;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool ResetSensor(string stSensor)
        {
            // Builds "RESETSENSOR <sensor>" from the name as given, e.g. "RESETSENSOR S1". It is
            // sent once, and the reply is compared with OK.
            string str = string.Format("{0}{1}{2}", "RESETSENSOR", ' ', stSensor);
            str = ComPipe(str);
            return str == OK;
        }

        /// <summary>
        /// Sent as "RESETCOUNTER_ALL &lt;sensor&gt;" in a single command, with no per-counter
        /// confirmation.
        /// </summary>
        public bool ResetCounterAll(string stSensor)
        {
            // A null stSensor yields "RESETCOUNTER_ALL " with only the trailing separator, and
            // that text is still sent.
            string str = string.Format("{0}{1}{2}", "RESETCOUNTER_ALL", ' ', stSensor);
            str = ComPipe(str);
            return str == OK;
        }

        /// <summary>
        /// Yields e.g. "RESETCOUNTER_SINGLE S1 3", where the number is the counter index.
        /// </summary>
        public bool ResetCounterSingle(string stSensor, int iSensor)
        {
            // The sensor name and the number are joined by single spaces, and neither is escaped.
            // A name with spaces would therefore add further words before the number.
            string str = string.Format("{0}{1}{2}{3}{4}", "RESETCOUNTER_SINGLE", ' ', stSensor, ' ', iSensor);
            str = ComPipe(str);
            return str == OK;
        }

        /// <summary>
        /// Sends "STOPSOFT &lt;sensor&gt;" once and returns whether the reply equals OK. No record
        /// in Globalvars is touched.
        /// </summary>
        public bool StopSoft(string stSensor)
        {
            string str = string.Format("{0}{1}{2}", "STOPSOFT", ' ', stSensor);
            str = ComPipe(str);
            return str == OK;
        }

        /// <summary>
        /// One-point calibration is requested by the bare keyword ONE followed by the sensor, e.g.
        /// "ONE S1".
        /// </summary>
        public bool CalibSensor(string stSensor)
        {
            string str = string.Format("{0}{1}{2}", "ONE", ' ', stSensor);
            str = ComPipe(str);
            return str == OK;
        }

        /// <summary>
        /// Yields e.g. "NEWID S1 12". The new ID is only sent here, nothing local is updated.
        /// </summary>
        public bool ChangeID(string stSensor, int iID)
        {
            // iID is formatted without a provider and without range checks, so zero or negative
            // values are sent exactly as given.
            string str = string.Format("{0}{1}{2}{3}{4}", "NEWID", ' ', stSensor, ' ', iID);
            str = ComPipe(str);
            return str == OK;
        }

        /// <summary>
        /// Two-point calibration step for one channel, e.g. "TWO S1 2".
        /// </summary>
        public bool TwoCalibSensor(string stSensor, int iChannel)
        {
            // The command carries only the sensor and channel. A value for that channel goes
            // separately through TwoCalibValue, which uses the same sensor and channel layout.
            string str = string.Format("{0}{1}{2}{3}{4}", "TWO", ' ', stSensor, ' ', iChannel);
            str = ComPipe(str);
            return str == OK;
        }

        /// <summary>
        /// Sends the sensor, channel and value as one command. Nothing here enforces an order
        /// relative to TwoCalibSensor, so the caller decides the sequence of calibration steps.
        /// </summary>
        public bool TwoCalibValue(string stSensor, int iChannel, float fValue)
        {
            // "TWOCALIBVALUE S1 2 1.5": the service reads the value as the fourth word, with a
            // decimal point whatever the culture.
            string str = string.Format(invariantCulture, "{0}{1}{2}{3}{4}{5}{6}", "TWOCALIBVALUE", ' ', stSensor, ' ', iChannel, ' ', fValue);
            // The float is formatted through invariantCulture, so the decimal separator does not
            // follow the thread's current culture, e.g. 7.25 goes out as "7.25".
            str = ComPipe(str);
            return str == OK;

        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteSensorReset(Int32 iSensor)
        {
            // The whole command is "SENSORCONFIG <index> RESET", with no value part.
            string stHead = string.Format("{0}{1}{2}{3}{4}", "SENSORCONFIG", ' ', iSensor, ' ', "RESET");

            // Formatting with a single placeholder yields the same text as stHead. For example,
            // iSensor 2 sends exactly "SENSORCONFIG 2 RESET", and the method returns true only on
            // an OK reply.
            string stHeadName = string.Format("{0}", stHead);
            stHeadName = ComPipe(stHeadName);

            return stHeadName == OK;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteBioSensorBuffer(Int32 iSensor, Int32 iBuffersize)
        {
            // Uses the same BLUEINONECONFIG prefix as WriteBlueInOne, e.g. "BLUEINONECONFIG 1
            // BUFFERSIZE 200".
            string stHead = string.Format("{0}{1}{2}{3}BUFFERSIZE{4}{5}", "BLUEINONECONFIG", ' ', iSensor, ' ', ' ', iBuffersize);

            // iBuffersize is sent as given. Zero or negative sizes are not rejected here and go
            // out as e.g. "BLUEINONECONFIG 1 BUFFERSIZE 0".
            string stHeadName = string.Format("{0}", stHead);
            stHeadName = ComPipe(stHeadName);

            return stHeadName == OK;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteSingleSensorBuffer(Int32 iSensor, Int32 iBuffersize)
        {
            // Same layout under SINGLECONFIG, e.g. "SINGLECONFIG 1 BUFFERSIZE 200".
            string stHead = string.Format("{0}{1}{2}{3}BUFFERSIZE{4}{5}", "SINGLECONFIG", ' ', iSensor, ' ', ' ', iBuffersize);

            // Apart from the SINGLECONFIG keyword, this matches WriteBioSensorBuffer: one command,
            // and the OK comparison as the result.
            string stHeadName = string.Format("{0}", stHead);
            stHeadName = ComPipe(stHeadName);

            return stHeadName == OK;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteKeys(Keyfield Key, Int32 KeyID)
        {
            // Starts true so the loop runs. The loop condition itself stops at the first refusal.
            bool bResult = true;

            // Sends four key parts in order. Key.Keys[KeyID] must hold at least four entries.
            for (Int32 i = 0; bResult && i < 4; i++)
            {
                // KeyID is used both as the index into Key.Keys and as the number in the command,
                // e.g. "KEY 2 0 <part>".
                string stHead = string.Format("{0}{1}{2}{3}{4}{5}{6}", "KEY", ' ', KeyID, ' ', i, ' ', Key.Keys[KeyID].Keys[i]);
                // Example: KeyID 2 sends "KEY 2 0 <part0>" up to "KEY 2 3 <part3>". If the reply
                // to part 1 is refused, parts 2 and 3 are never sent. Each part is formatted in
                // its default text form.
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            // True only after all four parts were confirmed; false after the first refusal.
            return bResult;
        }


        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteBlueInOne(Int32 iSensor, ref Globalvars gv)
        {
            // Settings come from Preferences; the colours below come from Data.
            string stHead = string.Format("{0}{1}{2}{3}", "BLUEINONECONFIG", ' ', iSensor, ' ');

            // A bad iSensor throws here, before any send. Up to 16 commands follow: ten settings
            // from Preferences, then six colours from Data.
            string stHeadName = string.Format("{0}NAME{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.stName);
            stHeadName = ComPipe(stHeadName);

            bool bResult = stHeadName == OK;
            if (bResult)
            {
                // The port is sent under the field name INTERFACE, not PORT.
                stHeadName = string.Format("{0}INTERFACE{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.stPort);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}COMLINENUMBER{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.ComLineNumber);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if(bResult)
            {
                // The Modbus ID is sent under ID, and PREFID follows as a separate field.
                stHeadName = string.Format("{0}ID{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.iModbusID);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if(bResult)
            {
                // iPrefID goes out under PREFID directly after the ID command. Both are integers
                // formatted without a culture provider.
                stHeadName = string.Format("{0}PREFID{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.iPrefID);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                stHeadName = string.Format("{0}FERMENTER{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.stFermenter);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // MIN and MAX are the only fields of this writer formatted through
                // invariantCulture.
                stHeadName = string.Format(invariantCulture, "{0}MIN{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.flMinimum);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format(invariantCulture, "{0}MAX{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.flMaximum);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}UNIT{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Preferences.stUnit);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if(bResult)
            {
                stHeadName = string.Format("{0}SENSORTYPE{1}{2}", stHead, ' ', (Int32)gv.gBlueInOne[iSensor].Preferences.Sensortype);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                // BlueChannel index 0 is sent as CO2 and index 1 as O2; at least two channels must
                // exist.
                stHeadName = string.Format("{0}COLOR_CO2{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Data.BlueChannel[0].stColor);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // BlueChannel index 1 is read here. If BlueChannel has only one entry, this throws
                // after COLOR_CO2 and the ten Preferences fields were already confirmed.
                stHeadName = string.Format("{0}COLOR_O2{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Data.BlueChannel[1].stColor);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //----------------------------------------------------------------------
            if (bResult)
            {
                // The last four colours are plain strings held on Data itself, not per channel,
                // and are appended unchanged.
                stHeadName = string.Format("{0}COLOR_HUMABS{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Data.stColHumAbs);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}COLOR_HUMREL{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Data.stColHumRel);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}COLOR_PRESSURE{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Data.stColPressure);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if(bResult)
            {
                // COLOR_TEMPERATURE is the last of the 16 commands. Its reply alone decides the
                // result once all earlier replies were OK.
                stHeadName = string.Format("{0}COLOR_TEMPERATURE{1}{2}", stHead, ' ', gv.gBlueInOne[iSensor].Data.stColTemperature);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            // False on the first refused field; later fields are not sent.
            return bResult;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool WriteBlueVary(Int32 iSensor, ref Globalvars gv)
        {
            // Unlike the other writers, each command repeats the full prefix inline, e.g.
            // "BLUEVARYCONFIG 0 NAME V1". The reply overwrites stHead.
            string stHead = string.Format("{0}{1}{2}{3}NAME{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.stName);
            // A bad iSensor throws here, before any send. Up to 19 commands follow: eleven
            // Controller settings, four channel colours from Sensors, then four Controller
            // colours.
            stHead = ComPipe(stHead);
            
            // At this point stHead holds a reply, not a prefix. That is why every later block
            // rebuilds the full command from "BLUEVARYCONFIG" and iSensor.
            bool bResult = stHead == OK;
            if (bResult)
            {
                // Format arguments {1}, {3} and {4} are the three separating spaces, giving e.g.
                // "BLUEVARYCONFIG 0 PORT <stPort>".
                stHead = string.Format("{0}{1}{2}{3}PORT{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.stPort);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            
            if(bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}COMLINENUMBER{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.ComLineNumber);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }

            if(bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}ID{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.iModbusID);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if(bResult)
            {
                // IPPORT carries the integer port, separate from the string PORT sent above.
                stHead = string.Format("{0}{1}{2}{3}IPPORT{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.iPort);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }

            if(bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}FERMENTER{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.stFermenter);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if (bResult)
            {
                // MIN and MAX pass invariantCulture; the integer and string fields of this writer
                // are formatted without it.
                stHead = string.Format(invariantCulture, "{0}{1}{2}{3}MIN{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.flMinimum);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if (bResult)
            {
                stHead = string.Format(invariantCulture, "{0}{1}{2}{3}MAX{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.flMaximum);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if (bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}UNIT{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.stUnit);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if(bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}SENSORTYPE{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', (Int32)gv.gBlueVary[iSensor].Controller.Sensortype);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if(bResult)
            {
                // INTERFACETYPE is the enum's integer value.
                stHead = string.Format("{0}{1}{2}{3}INTERFACETYPE{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', (Int32)gv.gBlueVary[iSensor].Controller.Interfacetype);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if(bResult)
            {
                // Sensors indices 0 to 3 map to COLOR_CH0 to COLOR_CH3; Sensors must hold at least
                // four entries.
                stHead = string.Format("{0}{1}{2}{3}COLOR_CH0{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Sensors[0].stColValue);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if (bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}COLOR_CH1{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Sensors[1].stColValue);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if (bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}COLOR_CH2{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Sensors[2].stColValue);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if (bResult)
            {
                // Example: "BLUEVARYCONFIG 0 COLOR_CH3 <Sensors[3].stColValue>". A refusal here
                // means none of the four Controller colours below are sent.
                stHead = string.Format("{0}{1}{2}{3}COLOR_CH3{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Sensors[3].stColValue);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if(bResult)
            {
                // The remaining colours come from Controller, not from Sensors.
                stHead = string.Format("{0}{1}{2}{3}COLOR_PRESSURE{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.stColorPressure);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if(bResult)
            {
                // The field names ABSHUM and RELHUM reverse the word order used by WriteBlueInOne
                // (HUMABS, HUMREL). Each writer uses its own field names.
                stHead = string.Format("{0}{1}{2}{3}COLOR_ABSHUM{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.stColorAbsHum);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if(bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}COLOR_RELHUM{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.stColorRelHum);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            if (bResult)
            {
                stHead = string.Format("{0}{1}{2}{3}COLOR_TEMPERATURE{4}{5}", "BLUEVARYCONFIG", ' ', iSensor, ' ', ' ', gv.gBlueVary[iSensor].Controller.stColorTemperature);
                stHead = ComPipe(stHead);
                bResult = stHead == OK;
            }
            // True only if all 19 commands were confirmed.
            return bResult;
        }

        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        //**********************************************************************************
        public bool EraseAll()
        {
            // Sends "ERASEALL" followed by two spaces, with no index or value; a single OK
            // confirms the whole erase.
            string str = string.Format("{0}{1}{2}", "ERASEALL", ' ', " ");
            // The command text is fixed and carries no selector, so one call sends the same erase
            // request every time.
            str = ComPipe(str);
            return str == OK;
        }

        /// <summary>
        /// Sends up to 11 commands for gv.gHamilton[iSensor]: eight settings, then three value
        /// colours, stopping at the first reply other than OK.
        /// </summary>
        public bool WriteHamilton(Int32 iSensor, ref Globalvars gv)
        {
            // Hamilton commands start with "HAMILTONCONFIG <index> ", e.g. "HAMILTONCONFIG 0 ID
            // 3".
            string stHead = string.Format("{0}{1}{2}{3}", "HAMILTONCONFIG", ' ', iSensor, ' ');

            // A bad iSensor throws here, before anything is sent, because this format already
            // reads the record.
            string stHeadName = string.Format("{0}NAME{1}{2}", stHead, ' ', gv.gHamilton[iSensor].stName);
            stHeadName = ComPipe(stHeadName);

            bool bResult = stHeadName == OK;
            if (bResult)
            {
                // The COM port is sent under the field name INTERFACE.
                stHeadName = string.Format("{0}INTERFACE{1}{2}", stHead, ' ', gv.gHamilton[iSensor].stComPort);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if(bResult)
            {
                stHeadName = string.Format("{0}COMLINENUMBER{1}{2}", stHead, ' ', gv.gHamilton[iSensor].ComLineNumber);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // iModbusAddress goes out under ID, the same field name the Blue writers use for
                // their Modbus ID.
                stHeadName = string.Format("{0}ID{1}{2}", stHead, ' ', gv.gHamilton[iSensor].iModbusAddress);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // lrfAddress is sent under RFID in its default ToString form.
                stHeadName = string.Format("{0}RFID{1}{2}", stHead, ' ', gv.gHamilton[iSensor].lrfAddress);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                stHeadName = string.Format("{0}FERMENTER{1}{2}", stHead, ' ', gv.gHamilton[iSensor].stFermenter);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // The cast is written as int, which is the same type as the Int32 used in the
                // other writers.
                stHeadName = string.Format("{0}SENSORTYPE{1}{2}", stHead, ' ', (int)gv.gHamilton[iSensor].Sensortype);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            if (bResult)
            {
                // TYPE and SENSORTYPE are separate enums, each sent as an int.
                stHeadName = string.Format("{0}TYPE{1}{2}", stHead, ' ', (int)gv.gHamilton[iSensor].Type);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //****************************************************************
            if (bResult)
            {
                // Values indices 0 to 2 map to COLOR_1 to COLOR_3; Values must hold at least three
                // entries.
                stHeadName = string.Format("{0}COLOR_1{1}{2}", stHead, ' ', gv.gHamilton[iSensor].Values[0].stColValue);
                // If Values holds fewer than three entries, indexing throws after the eight
                // settings and any earlier colours were already sent.
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //****************************************************************

            //****************************************************************
            if (bResult)
            {
                stHeadName = string.Format("{0}COLOR_2{1}{2}", stHead, ' ', gv.gHamilton[iSensor].Values[1].stColValue);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //****************************************************************
            //****************************************************************
            if (bResult)
            {
                // COLOR_3 is the last command. Once every earlier reply was OK, its reply alone
                // decides the result.
                stHeadName = string.Format("{0}COLOR_3{1}{2}", stHead, ' ', gv.gHamilton[iSensor].Values[2].stColValue);
                stHeadName = ComPipe(stHeadName);
                bResult = stHeadName == OK;
            }
            //****************************************************************
            return bResult;
        }

    }
}
