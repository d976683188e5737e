/*
 * Publishes device readings as OPC tags through the SLIK-DA tag collection slikTags. For each
 * device kind (Counterbox, Trace, Softsensor, Kryostat, Scale, Fremdsensor), an Add method creates
 * a fixed set of tags named "<Prefix>.<device name>.<suffix>", a Remove method deletes those same
 * names, and an Update method writes current values through OPC_Helper. Update methods only write
 * through slikTags[...] and create nothing, so Add must run first for the names to exist. Add and
 * Remove end with opcServer.Update(); Update methods do not. Every Update method branches on
 * globalVariables.gKeyState.bOPC: when it is true it writes real values with quality 192,
 * otherwise placeholders with quality 0. CheckValidValue turns infinities into NaN, which
 * OPC_Helper then drops; ChannelCommand and GetSensorInArray serve BlueInOne sensors, sending
 * calibration commands over a pipe and mapping a name to an array index.
 */
using VeldaDor;
using NDI.SLIKDA.Interop;
using System;
using System.IO.Pipes;
using System.Windows.Forms;

namespace OpcServer
{
    public partial class OpcServerController : Form
    {
        /// <summary>
        /// Creates 40 tags for one counterbox: four device-level tags, plus three tags for each of
        /// counters 0 to 11. Every tag starts at value 0 with quality 192 and the current time. The
        /// names built here must match, character for character, the strings rebuilt in
        /// RemoveCounterboxFromOPC and UpdateOPCCounterbox, because no method stores them.
        /// </summary>
        void AddCounterboxToOPC(Counterbox Sensordata)
        {
            AccessPermissionsEnum AccessPermissionsReadOnly = AccessPermissionsEnum.slikRead;
            // Counterbox Reset tags use slikWrite, while the writable tags of the other device
            // kinds in this file use slikReadWrite.
            AccessPermissionsEnum AccessPermissionsWrite = AccessPermissionsEnum.slikWrite;
            // The device name is read once and reused as the middle segment of every tag name, so
            // a device renamed later would address different tags.
            string stSensorName = Sensordata.stName;

            // Add the tag definitions and set default value
            slikTags.Add(("Counterbox." + stSensorName + ".Temperature"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            // Each Add is followed by setting DataType through the indexer on the same name;
            // UpdateOPCCounterbox later writes a float from CheckValidValue into this tag.
            slikTags[("Counterbox." + stSensorName + ".Temperature")].DataType = 4;
            slikTags.Add(("Counterbox." + stSensorName + ".Pressure"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Counterbox." + stSensorName + ".Pressure")].DataType = 4;
            slikTags.Add(("Counterbox." + stSensorName + ".ID"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Counterbox." + stSensorName + ".ID")].DataType = 3;
            slikTags.Add(("Counterbox." + stSensorName + ".State"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Counterbox." + stSensorName + ".State")].DataType = 11;

            // The bound 12 is repeated in RemoveCounterboxFromOPC and UpdateOPCCounterbox, and the
            // update reads Counters[0] to Counters[11], so that array must hold at least 12
            // entries. Example: stName "A" with i = 3 adds "Counterbox.A.Counter3.Value",
            // "Counterbox.A.Counter3.ValueRaw" and "Counterbox.A.Counter3.Reset".
            for (int i = 0; i < 12; i++)
            {
                slikTags.Add(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".Value"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".Value")].DataType = 4;
                slikTags.Add(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".ValueRaw"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".ValueRaw")].DataType = 3;
                // Reset is the only writable tag per counter, and UpdateOPCCounterbox never writes
                // it, so it holds whatever a client or the default left there.
                slikTags.Add(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".Reset"), (int)AccessPermissionsWrite, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".Reset")].DataType = 11;
            }
            // opcServer.Update() is called once, after the whole batch of tags has been added,
            // rather than once per tag.
            opcServer.Update();
        }

        /// <summary>
        /// Deletes by name the same 40 tags that AddCounterboxToOPC created; it takes only the name
        /// string, so it needs no Counterbox object.
        /// </summary>
        void RemoveCounterboxFromOPC(string stSensorName)
        {
            slikTags.Remove(("Counterbox." + stSensorName + ".Temperature"));
            slikTags.Remove(("Counterbox." + stSensorName + ".Pressure"));
            slikTags.Remove(("Counterbox." + stSensorName + ".ID"));
            slikTags.Remove(("Counterbox." + stSensorName + ".State"));
            for (int i = 0; i < 12; i++)
            {
                slikTags.Remove(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".Value"));
                slikTags.Remove(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".ValueRaw"));
                slikTags.Remove(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".Reset"));
            }
            opcServer.Update();
        }

        /// <summary>
        /// Writes live counterbox values when bOPC is true, each with quality 192 and the current
        /// time. Otherwise it writes placeholders with quality 0: -1 for numbers and false for
        /// State. The Reset tags are left untouched in both branches. Every write goes through
        /// OPC_Helper, which logs and swallows failures, so one failing tag does not stop the
        /// remaining writes.
        /// </summary>
        void UpdateOPCCounterbox(Counterbox Sensordata)
        {
            var stSensorName = Sensordata.stName;
            // bOPC is read once per call, and that one branch decides both the values and the
            // quality for the whole device.
            if (globalVariables.gKeyState.bOPC == true)
            {
                // Temperature and pressure pass through CheckValidValue, so an infinite reading
                // becomes NaN; OPC_Helper then skips that write and the tag keeps its previous
                // value.
                OPC_Helper(("Counterbox." + stSensorName + ".Temperature"), CheckValidValue(Sensordata.dfTemperature), 192, DateTime.Now);
                OPC_Helper(("Counterbox." + stSensorName + ".Pressure"), CheckValidValue(Sensordata.dfPressure), 192, DateTime.Now);
                // ID and State are passed unchanged, with no CheckValidValue step.
                OPC_Helper(("Counterbox." + stSensorName + ".ID"), Sensordata.iID, 192, DateTime.Now);
                OPC_Helper(("Counterbox." + stSensorName + ".State"), Sensordata.bState, 192, DateTime.Now);
                for (int i = 0; i < 12; i++)
                {
                    // Counter i maps to Counters[i]; Value goes through CheckValidValue like the
                    // device readings, while ValueRaw carries the raw integer reading.
                    OPC_Helper(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".Value"), CheckValidValue(Sensordata.Counters[i].dfValue), 192, DateTime.Now);
                    // lLastRaw is clamped to the int range before conversion, since the conversion
                    // runs before OPC_Helper is called and its catch would not cover it.
                    OPC_Helper(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".ValueRaw"), Convert.ToInt32(Math.Max(int.MinValue, Math.Min(int.MaxValue, Sensordata.Counters[i].lLastRaw))), 192, DateTime.Now);
                }
            }
            else
            {
                // The int -1 is boxed as an int, so OPC_Helper's NaN check does not apply and the
                // placeholder reaches SetVQT.
                OPC_Helper(("Counterbox." + stSensorName + ".Temperature"), -1, 0, DateTime.Now);
                OPC_Helper(("Counterbox." + stSensorName + ".Pressure"), -1, 0, DateTime.Now);
                OPC_Helper(("Counterbox." + stSensorName + ".ID"), -1, 0, DateTime.Now);
                OPC_Helper(("Counterbox." + stSensorName + ".State"), false, 0, DateTime.Now);
                for (int i = 0; i < 12; i++)
                {
                    OPC_Helper(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".Value"), -1, 0, DateTime.Now);
                    OPC_Helper(("Counterbox." + stSensorName + ".Counter" + (i).ToString() + ".ValueRaw"), -1, 0, DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Writes the Trace values: glucose and lactate for four sensors, temperature, state, and
        /// the value and enable flag of four feeds. Glucose1 to Glucose4 read MultiSensor[0] to
        /// MultiSensor[3], so the suffix is the index plus one, and MultiSensor needs at least four
        /// entries. Feed tags use the zero-based index followed by a literal "1"; for example, i =
        /// 2 writes "Trace.X.Feed21.Value" from MultiFeed[2].
        /// </summary>
        void UpdateOPCTrace(Trace Sensordata)
        {
            var stSensorName = Sensordata.stName;
            if (globalVariables.gKeyState.bOPC == true)
            {
                OPC_Helper(("Trace." + stSensorName + ".Glucose1"), CheckValidValue(Sensordata.MultiSensor[0].flGlucose), 192, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Lactate1"), CheckValidValue(Sensordata.MultiSensor[0].flLactate), 192, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Glucose2"), CheckValidValue(Sensordata.MultiSensor[1].flGlucose), 192, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Lactate2"), CheckValidValue(Sensordata.MultiSensor[1].flLactate), 192, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Glucose3"), CheckValidValue(Sensordata.MultiSensor[2].flGlucose), 192, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Lactate3"), CheckValidValue(Sensordata.MultiSensor[2].flLactate), 192, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Glucose4"), CheckValidValue(Sensordata.MultiSensor[3].flGlucose), 192, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Lactate4"), CheckValidValue(Sensordata.MultiSensor[3].flLactate), 192, DateTime.Now);
                // Temperature is passed as is, without CheckValidValue, so an infinite value is
                // not turned into NaN; OPC_Helper still drops it if it is a NaN float or double.
                OPC_Helper(("Trace." + stSensorName + ".Temperature"), Sensordata.flTemperature, 192, DateTime.Now);
                // The cast sends Mainstate's numeric value rather than the object itself.
                OPC_Helper(("Trace." + stSensorName + ".State"), (int)Sensordata.Mainstate, 192, DateTime.Now);
                for (int i = 0; i < 4; i++)
                {
                    OPC_Helper(("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Value"), CheckValidValue(Sensordata.MultiFeed[i].flFeed), 192, DateTime.Now);
                    // The enable flag goes through Convert.ToInt32, so the tag receives an integer
                    // rather than the field's own type.
                    OPC_Helper(("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Enabled"), Convert.ToInt32(Sensordata.MultiFeed[i].bFeedEnable), 192, DateTime.Now);
                }
            }
            else
            {
                OPC_Helper(("Trace." + stSensorName + ".Temperature"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Glucose1"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Lactate1"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Glucose2"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Lactate2"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Glucose3"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Lactate3"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Glucose4"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".Lactate4"), -1, 0, DateTime.Now);
                OPC_Helper(("Trace." + stSensorName + ".State"), false, 0, DateTime.Now);
                for (int i = 0; i < 4; i++)
                {
                    OPC_Helper(("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Value"), -1, 0, DateTime.Now);
                    OPC_Helper(("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Enabled"), -1, 0, DateTime.Now);
                }
            }
        }

        /// <summary>
        /// Creates the 18 tags that UpdateOPCTrace writes: ten device tags, plus a Value tag and an
        /// Enabled tag for each of the four feeds. Here the Feed Value tag is client-writable and
        /// Enabled is read-only, which is the reverse of what a reader might assume.
        /// </summary>
        void AddTraceToOPC(Trace Sensordata)
        {

            AccessPermissionsEnum AccessPermissionsReadOnly = AccessPermissionsEnum.slikRead;
            // Trace uses slikReadWrite for its writable Feed Value tags.
            AccessPermissionsEnum AccessPermissionsWrite = AccessPermissionsEnum.slikReadWrite;
            string stSensorName = Sensordata.stName;

            // Add the tag definitions and set default value
            slikTags.Add(("Trace." + stSensorName + ".Glucose1"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Glucose1")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".Lactate1"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Lactate1")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".Glucose2"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Glucose2")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".Lactate2"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Lactate2")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".Glucose3"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Glucose3")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".Lactate3"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Lactate3")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".Glucose4"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Glucose4")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".Lactate4"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Lactate4")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".Temperature"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".Temperature")].DataType = 4;
            slikTags.Add(("Trace." + stSensorName + ".State"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Trace." + stSensorName + ".State")].DataType = 3;

            // The "1" after the index is part of the name, giving Feed01 through Feed31;
            // RemoveTraceFromOPC and UpdateOPCTrace build the same strings.
            for (int i = 0; i < 4; i++)
            {
                slikTags.Add(("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Value"), (int)AccessPermissionsWrite, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Value")].DataType = 4;
                slikTags.Add(("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Enabled"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Enabled")].DataType = 11;
            }
            opcServer.Update();
        }


        /// <summary>
        /// Removes the 18 Trace tags, grouped differently from AddTraceToOPC. The loop also deletes
        /// Glucose and Lactate using i + 1, so i = 0..3 covers Glucose1..Glucose4 and
        /// Lactate1..Lactate4.
        /// </summary>
        void RemoveTraceFromOPC(string stSensorName)
        {
            slikTags.Remove(("Trace." + stSensorName + ".Temperature"));
            slikTags.Remove(("Trace." + stSensorName + ".State"));
            for (int i = 0; i < 4; i++)
            {
                slikTags.Remove(("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Value"));
                slikTags.Remove(("Trace." + stSensorName + ".Feed" + (i).ToString() + "1.Enabled"));
                slikTags.Remove(("Trace." + stSensorName + ".Lactate" + (i + 1).ToString()));
                slikTags.Remove(("Trace." + stSensorName + ".Glucose" + (i + 1).ToString()));
            }
            opcServer.Update();
        }

        /// <summary>
        /// Creates 259 Softsensor tags: Type, State and a writable Reset, then 64 value slots and
        /// 64 parameter slots, each with a numeric Value and a Name. Parameter Values are
        /// client-writable and value Values are read-only. Unlike Counterbox and Trace, the index
        /// is its own dotted segment; slot 5 yields "Softsensor.S.Value.5.Value" and
        /// "Softsensor.S.Parameter.5.Name".
        /// </summary>
        void AddSoftsensorToOPC(Softsensor Sensordata)
        {
            AccessPermissionsEnum AccessPermissionsReadOnly = AccessPermissionsEnum.slikRead;
            AccessPermissionsEnum AccessPermissionsWrite = AccessPermissionsEnum.slikReadWrite;
            string stSensorName = Sensordata.stName;

            // Add the tag definitions and set default value
            slikTags.Add(("Softsensor." + stSensorName + ".Type"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Softsensor." + stSensorName + ".Type")].DataType = 8;
            slikTags.Add(("Softsensor." + stSensorName + ".State"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Softsensor." + stSensorName + ".State")].DataType = 11;
            slikTags.Add(("Softsensor." + stSensorName + ".Reset"), (int)AccessPermissionsWrite, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Softsensor." + stSensorName + ".Reset")].DataType = 11;

            // The slot count 64 appears in all three Softsensor methods; UpdateOPCSoftsensor reads
            // Values[0..63] and Parameter[0..63], so both arrays must hold at least 64 entries.
            for (int i = 0; i < 64; i++)
            {
                slikTags.Add(("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Value"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Value")].DataType = 4;
                slikTags.Add(("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Name"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Name")].DataType = 8;
            }
            for (int i = 0; i < 64; i++)
            {
                slikTags.Add(("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Value"), (int)AccessPermissionsWrite, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Value")].DataType = 4;
                slikTags.Add(("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Name"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
                slikTags[("Softsensor." + stSensorName +".Parameter." + (i).ToString() + ".Name")].DataType = 8;
            }
            opcServer.Update();
        }

        /// <summary>
        /// Deletes the same 259 names that AddSoftsensorToOPC created, then calls
        /// opcServer.Update() once.
        /// </summary>
        void RemoveSoftsensorFromOPC(string stSensorName)
        {
            slikTags.Remove(("Softsensor." + stSensorName + ".Type"));
            slikTags.Remove(("Softsensor." + stSensorName + ".State"));
            slikTags.Remove(("Softsensor." + stSensorName + ".Reset"));
            for (int i = 0; i < 64; i++)
            {
                slikTags.Remove(("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Value"));
                slikTags.Remove(("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Name"));
            }
            for (int i = 0; i < 64; i++)
            {
                slikTags.Remove(("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Value"));
                slikTags.Remove(("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Name"));
            }

            opcServer.Update();
        }

        /// <summary>
        /// Writes all 259 Softsensor tags, including Reset, unlike the Counterbox update, which
        /// never writes its Reset tags. Values and parameters go through CheckValidValue, while
        /// Type and the Names are written unchanged.
        /// </summary>
        void UpdateOPCSoftsensor(Softsensor Sensordata)
        {
            var stSensorName = Sensordata.stName;
            if (globalVariables.gKeyState.bOPC == true)
            {
                OPC_Helper(("Softsensor." + stSensorName + ".Type"), Sensordata.stType, 192, DateTime.Now);
                OPC_Helper(("Softsensor." + stSensorName + ".State"), Sensordata.bState, 192, DateTime.Now);
                // Reset is overwritten from bReset on every update while bOPC is set, so any value
                // a client wrote is replaced at the next call.
                OPC_Helper(("Softsensor." + stSensorName + ".Reset"), Sensordata.bReset, 192, DateTime.Now);
                for (int i = 0; i < 64; i++)
                {
                    OPC_Helper(("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Value"), CheckValidValue(Sensordata.Values[i].dfValue), 192, DateTime.Now);
                    OPC_Helper(("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Name"), (Sensordata.Values[i].stName), 192, DateTime.Now);
                }
                for (int i = 0; i < 64; i++)
                {
                    OPC_Helper(("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Value"), CheckValidValue(Sensordata.Parameter[i].dfParameter), 192, DateTime.Now);
                    OPC_Helper(("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Name"), (Sensordata.Parameter[i].stName), 192, DateTime.Now);
                }
            }
            else
            {
                OPC_Helper(("Softsensor." + stSensorName + ".Type"), -1, 0, DateTime.Now);
                OPC_Helper(("Softsensor." + stSensorName + ".State"), false, 0, DateTime.Now);
                OPC_Helper(("Softsensor." + stSensorName + ".Reset"), false, 0, DateTime.Now);
                for (int i = 0; i < 64; i++)
                {
                    OPC_Helper(("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Value"), -1, 0, DateTime.Now);
                    // Names get the text placeholder "-" instead of -1.
                    OPC_Helper(("Softsensor." + stSensorName + ".Value." + (i).ToString() + ".Name"), "-", 0, DateTime.Now);
                }
                for (int i = 0; i < 64; i++)
                {
                    OPC_Helper(("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Value"), -1, 0, DateTime.Now);
                    OPC_Helper(("Softsensor." + stSensorName + ".Parameter." + (i).ToString() + ".Name"), "-", 0, DateTime.Now);
                }
            }
        }


        /// <summary>
        /// Creates three Kryo tags: read-only Temperature and State, and a client-writable
        /// Setpoint.
        /// </summary>
        void AddKryoToOPC(Kryostat Sensordata)
        {
            AccessPermissionsEnum AccessPermissionsReadOnly = AccessPermissionsEnum.slikRead;
            AccessPermissionsEnum AccessPermissionsWrite = AccessPermissionsEnum.slikReadWrite;
            string stSensorName = Sensordata.stName;

            // Add the tag definitions and set default value
            slikTags.Add(("Kryo." + stSensorName + ".Temperature"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Kryo." + stSensorName + ".Temperature")].DataType = 4;
            slikTags.Add(("Kryo." + stSensorName + ".Setpoint"), (int)AccessPermissionsWrite, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Kryo." + stSensorName + ".Setpoint")].DataType = 4;
            slikTags.Add(("Kryo." + stSensorName + ".State"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Kryo." + stSensorName + ".State")].DataType = 8;
            opcServer.Update();
        }

        void RemoveKryoFromOPC(string stSensorName)
        {
            slikTags.Remove(("Kryo." + stSensorName + ".Temperature"));
            slikTags.Remove(("Kryo." + stSensorName + ".Setpoint"));
            slikTags.Remove(("Kryo." + stSensorName + ".State"));

            opcServer.Update();
        }

        /// <summary>
        /// Writes actual temperature and setpoint through CheckValidValue, and Status unchanged;
        /// without bOPC it writes -1, -1 and false, all with quality 0.
        /// </summary>
        void UpdateOPCKryo(Kryostat Sensordata)
        {
            var stSensorName = Sensordata.stName;
            if (globalVariables.gKeyState.bOPC == true)
            {
                OPC_Helper(("Kryo." + stSensorName + ".Temperature"), CheckValidValue(Sensordata.dfActualTemperature), 192, DateTime.Now);
                OPC_Helper(("Kryo." + stSensorName + ".Setpoint"), CheckValidValue(Sensordata.dfSetpoint), 192, DateTime.Now);
                OPC_Helper(("Kryo." + stSensorName + ".State"), Sensordata.Status, 192, DateTime.Now);
            }
            else
            {
                OPC_Helper(("Kryo." + stSensorName + ".Temperature"), -1, 0, DateTime.Now);
                OPC_Helper(("Kryo." + stSensorName + ".Setpoint"), -1, 0, DateTime.Now);
                OPC_Helper(("Kryo." + stSensorName + ".State"), false, 0, DateTime.Now);
            }
        }

        /// <summary>
        /// Creates two read-only Scale tags, a numeric Value and a Unit; Scale has no writable tag.
        /// </summary>
        void AddScaleToOPC(Scale Sensordata)
        {
            AccessPermissionsEnum AccessPermissionsReadOnly = AccessPermissionsEnum.slikRead;
            string stSensorName = Sensordata.stName;

            // Add the tag definitions and set default value
            slikTags.Add(("Scale." + stSensorName + ".Value"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Scale." + stSensorName + ".Value")].DataType = 4;
            slikTags.Add(("Scale." + stSensorName + ".Unit"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Scale." + stSensorName + ".Unit")].DataType = 8;
            opcServer.Update();
        }

        void RemoveScaleFromOPC(string stSensorName)
        {
            slikTags.Remove(("Scale." + stSensorName + ".Value"));
            slikTags.Remove(("Scale." + stSensorName + ".Unit"));
            opcServer.Update();
        }

        void UpdateOPCScale(Scale Sensordata)
        {
            var stSensorName = Sensordata.stName;
            if (globalVariables.gKeyState.bOPC == true)
            {
                // flActualResult is cast to double so it can enter CheckValidValue, which takes a
                // double and returns a float; for example, 12.5 comes back as 12.5f.
                OPC_Helper(("Scale." + stSensorName + ".Value"), CheckValidValue((double)Sensordata.flActualResult), 192, DateTime.Now);
                OPC_Helper(("Scale." + stSensorName + ".Unit"), Sensordata.stUnit, 192, DateTime.Now);
            }
            else
            {
                OPC_Helper(("Scale." + stSensorName + ".Value"), -1, 0, DateTime.Now);
                // The fallback Unit is the text "Error" rather than -1.
                OPC_Helper(("Scale." + stSensorName + ".Unit"), "Error", 0, DateTime.Now);
            }
        }

        /// <summary>
        /// Creates five tags under the prefix "Foreign", not the class name: read-only Value,
        /// Outtype, OutputEnabled and State, plus a client-writable FixedOutValue.
        /// </summary>
        void AddFremdsensorToOPC(Fremdsensor Sensordata)
        {
            AccessPermissionsEnum AccessPermissionsReadOnly = AccessPermissionsEnum.slikRead;
            AccessPermissionsEnum AccessPermissionsWrite = AccessPermissionsEnum.slikReadWrite;
            string stSensorName = Sensordata.stName;

            // Add the tag definitions and set default value
            slikTags.Add(("Foreign." + stSensorName + ".Value"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Foreign." + stSensorName + ".Value")].DataType = 4;
            slikTags.Add(("Foreign." + stSensorName + ".Outtype"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Foreign." + stSensorName + ".Outtype")].DataType = 8;
            slikTags.Add(("Foreign." + stSensorName + ".OutputEnabled"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Foreign." + stSensorName + ".OutputEnabled")].DataType = 11;
            slikTags.Add(("Foreign." + stSensorName + ".FixedOutValue"), (int)AccessPermissionsWrite, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Foreign." + stSensorName + ".FixedOutValue")].DataType = 4;
            slikTags.Add(("Foreign." + stSensorName + ".State"), (int)AccessPermissionsReadOnly, 0, 192, DateTime.Now, DefaultValues.Add_AccessPaths);
            slikTags[("Foreign." + stSensorName + ".State")].DataType = 8;

            opcServer.Update();
        }

        /// <summary>
        /// Removes the same five names, in a different order, and calls opcServer.Update() only at
        /// the end.
        /// </summary>
        void RemoveFremdsensorFromOPC(string stSensorName)
        {
            slikTags.Remove(("Foreign." + stSensorName + ".Value"));
            slikTags.Remove(("Foreign." + stSensorName + ".State"));
            slikTags.Remove(("Foreign." + stSensorName + ".Outtype"));
            slikTags.Remove(("Foreign." + stSensorName + ".OutputEnabled"));
            slikTags.Remove(("Foreign." + stSensorName + ".FixedOutValue"));

            opcServer.Update();
        }

        /// <summary>
        /// Writes the measured result and the fixed output value through CheckValidValue, and
        /// passes State, Outtype and the enable flag unchanged. Without bOPC, State and Outtype get
        /// "Error", the numeric tags get -1 and OutputEnabled gets false.
        /// </summary>
        void UpdateOPCFremdsensor(Fremdsensor Sensordata)
        {
            var stSensorName = Sensordata.stName;
            if (globalVariables.gKeyState.bOPC == true)
            {
                OPC_Helper(("Foreign." + stSensorName + ".Value"), CheckValidValue(Sensordata.dfErg), 192, DateTime.Now);
                OPC_Helper(("Foreign." + stSensorName + ".State"), (Sensordata.Sensorstate), 192, DateTime.Now);
                OPC_Helper(("Foreign." + stSensorName + ".Outtype"), (Sensordata.OutputType), 192, DateTime.Now);
                OPC_Helper(("Foreign." + stSensorName + ".OutputEnabled"), Sensordata.bOutActive, 192, DateTime.Now);
                OPC_Helper(("Foreign." + stSensorName + ".FixedOutValue"), CheckValidValue(Sensordata.dfOutValue), 192, DateTime.Now);
            }
            else
            {
                OPC_Helper(("Foreign." + stSensorName + ".Value"), -1, 0, DateTime.Now);
                OPC_Helper(("Foreign." + stSensorName + ".State"), "Error", 0, DateTime.Now);
                OPC_Helper(("Foreign." + stSensorName + ".Outtype"), "Error", 0, DateTime.Now);
                OPC_Helper(("Foreign." + stSensorName + ".OutputEnabled"), false, 0, DateTime.Now);
                OPC_Helper(("Foreign." + stSensorName + ".FixedOutValue"), -1, 0, DateTime.Now);
            }
        }

        /// <summary>
        /// Maps positive or negative infinity to NaN and converts every other value to float; a NaN
        /// input stays NaN. The NaN result is the signal OPC_Helper uses to skip a write:
        /// double.PositiveInfinity becomes float.NaN, a warning is logged and the tag keeps its old
        /// value. Finite values lose precision to the nearest float, so 0.1 is stored as the
        /// closest float to 0.1.
        /// </summary>
        float CheckValidValue(double dfValue)
        {
            if (double.IsInfinity(dfValue) == true)
                return float.NaN;
            else
                return Convert.ToSingle(dfValue);
        }

        /// <summary>
        /// The single write path for all Update methods: one SetVQT call sets the value, quality
        /// and timestamp of one tag. A boxed NaN is not written at all, so the tag keeps its
        /// previous value, quality and timestamp, and only a warning is logged. Any exception from
        /// the lookup or from SetVQT is caught and logged, so callers never see a failure and go on
        /// to the next tag.
        /// </summary>
        void OPC_Helper(string stTag, object value, short Quality, DateTime Timestamp)
        {
            // The is checks limit the NaN test to boxed double and float; ints, bools and strings
            // go straight to SetVQT.
            try
            {
                // check for NaN and suppress updating if so
                if ((value is double && double.IsNaN((double)value)) || (value is float && float.IsNaN((float)value)))
                {
                    // A suppressed NaN also discards this call's quality and timestamp, even when
                    // Quality is 0.
                    Log.Warning($"OPC NaN was suppressed Tag {stTag} Timestamp {Timestamp}");
                }
                else {
                    // The indexer looks the tag up by its full name, so stTag must equal the
                    // string used when the tag was added.
                    slikTags[stTag].SetVQT(value, Quality, Timestamp);
                }
            }
            catch (Exception ex)
            {
                Log.Warning($"Error with OPC-Tag: {stTag}, value: {value}, Quality: {Quality}, Timestamp: {Timestamp}", ex);
            }
        }

        /// <summary>
        /// Sends one calibration command for channel iChannel of BlueInOne sensor iSensor over a
        /// pipe opened for this call and disposed by the using block. The sensor is addressed on
        /// the pipe by its configured name, not by its index. "2PtCalValue" converts Parameter to
        /// float and passes it to TwoCalibValue; "Do2PtCal" ignores Parameter. Any other command
        /// string matches no case, so the pipe is opened and disposed without calling any command
        /// method.
        /// </summary>
        void ChannelCommand(string stCommand, object Parameter, int iSensor, int iChannel)
        {
            // usedPipe is passed by ref, so NewPipe can read or replace the shared field; the
            // timeout comes from globalVariables.TIMEOUT.
            using (NewPipe pipe = new NewPipe(ref usedPipe, globalVariables.TIMEOUT))
            {
                switch (stCommand)
                {
                    case "2PtCalValue":
                        // A Parameter that Convert.ToSingle cannot convert raises an exception out
                        // of this method, after the using block has disposed the pipe.
                        pipe.TwoCalibValue(globalVariables.gBlueInOne[iSensor].Preferences.stName, iChannel, Convert.ToSingle(Parameter));
                        break;
                    case "Do2PtCal":
                        pipe.TwoCalibSensor(globalVariables.gBlueInOne[iSensor].Preferences.stName, iChannel);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first BlueInOne entry whose Preferences.stName equals
        /// stSensorname, using case-sensitive ordinal string comparison, or -1 if none of the first
        /// NO_OF_BLUEINONE entries matches. With duplicate names, the lowest index wins. Callers
        /// must check for -1 before passing the result as iSensor to ChannelCommand, since -1 is
        /// not a valid index.
        /// </summary>
        int GetSensorInArray(string stSensorname)
        {
            for (int i = 0; i < globalVariables.NO_OF_BLUEINONE; i++)
            {
                if (globalVariables.gBlueInOne[i].Preferences.stName == stSensorname)
                    return i;
            }
            return -1;
        }



    }
}
