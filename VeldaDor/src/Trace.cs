/*
 * Holds one analyzer's settings and its last known state: status codes, temperature, four feed and
 * four sensor channel objects, a Modbus TCP connector and display colors. An instance starts from
 * Initialize's defaults, and the TraceConfig constructor can then overwrite the settings and
 * channels; GetConfig turns the instance back into a TraceConfig. Clone copies one instance into
 * another that already exists. Static helpers search the gTrace array in Globalvars by name or for
 * an unnamed slot. Dispose releases the channels, the connector and a component, then closes a
 * kernel handle.
 */
using System;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace VeldaDor
{
    /// <summary>
    /// State and settings for one glucose/lactate analyzer reached over Modbus TCP via WSMBT, with
    /// four feed channels and four sensor channels.
    /// </summary>
    public class Trace : IDisposable, ISerializableConfig
    {
        #region Publicvariablen
        private IntPtr handle;
        private Boolean disposed = false;
        /// <summary>
        /// The values look like hexadecimal digits written as decimal literals, for example 4020
        /// and 4080. Compare them only with raw register values produced the same way.
        /// </summary>
        public enum Main_Status : int
        {
            idle_not_measuring = 0,
            measurement_requested = 1,
            charging = 2,
            discharging = 4,
            preparing_measurement = 8,
            flushing = 4020,
            end_of_measurement = 40,
            media_change = 4080,
            filling_part_one = 100,
            filling_part_two = 200,
            programmed_flushing = 4400,
            membrane_flushing = 1001,
            leak_test = 1002
        }

        /// <summary>
        /// The decimal values overlap in binary; 10 contains the bit of 2, for example, so a
        /// bitwise test for 2 also matches 10, and no member equals 0.
        /// </summary>
        public enum Statusflags1 : int
        {
            programmed_operation_sample_pump = 1,
            calibration_to_be_continued = 2,
            programmed_preparation_of_measurement = 10,
            invalid_media = 20,
            small_calibration = 40,
            device_is_a_multitrace = 100
        }

        /// <summary>
        /// Has the same members and values as Statusflags1; TraceRegisters gives it its own
        /// address, 33, next to 32 for Statusflags1.
        /// </summary>
        public enum Statusflags2 : int
        {
            programmed_operation_sample_pump = 1,
            calibration_to_be_continued = 2,
            programmed_preparation_of_measurement = 10,
            invalid_media = 20,
            small_calibration = 40,
            device_is_a_multitrace = 100
        }

        /// <summary>
        /// The last three members are declared 8000, 4000, 2000; each name is bound to its written
        /// value, so the order doesn't matter.
        /// </summary>
        public enum Statusflags3 : int
        {
            measurement_requested = 1,
            measurement_in_progress_fluidic = 2,
            last_measurement_ok = 4,
            last_measurement_not_ok = 8,
            measurement_in_progress = 10,
            retarding = 20,
            time_of_evaluation = 40,
            calibration_allowed = 80,
            calibration_measurement_in_progress = 100,
            calibration_done_and_ok = 200,
            calibration_not_ok_aborted = 400,
            changing_media_allowed = 800,
            calibration_requested = 1000,
            automatic_measurements_on = 8000,
            autocalibration_on = 4000,
            automatic_generic_on = 2000
        }

        /// <summary>
        /// Register addresses; the measured values sit two registers apart, from 3 to 17, which
        /// fits a 32-bit value spanning two 16-bit registers.
        /// </summary>
        public enum TraceRegisters : int
        {
            Glucose1 = 3,
            Lactate1 = 5,
            Glucose2 = 7,
            Lactate2 = 9,
            Glucose3 = 11,
            Lactate3 = 13,
            Glucose4 = 15,
            Lactate4 = 17,
            /// <summary>
            /// Temperature, Singlefeed and Multifeed1..4 also sit two apart, while Status and the
            /// three flag registers take consecutive single addresses from 31 to 34.
            /// </summary>
            Temperature = 25,
            Singlefeed = 27,
            Status = 31,
            Statusflags1 = 32,
            Statusflags2 = 33,
            Statusflags3 = 34,
            Trigger = 41,
            Multifeed1 = 193,
            Multifeed2 = 195,
            Multifeed3 = 197,
            Multifeed4 = 199
        }

        public enum Triggers : int
        {
            request_standby = 4321,
            request_filling = 4322,
            request_calibration = 4323,
            request_reference_measurement = 4324,
            new_tubing_set_setup_requested = 4335,
            request_measurement_of_external_probe = 4336,
            start_membrane_flushing = 4337,
            start_leak_test = 4339,
            stop_membrane_flushing = 4338,
            stop_operation_of_device = 8240,
            request_measurement = 4301,
            reset_reference_values_to_default = 8226
        }

        /// <summary>
        /// Inside Trace the name Type refers to this nested enum rather than System.Type, so
        /// fields, parameters and StringToType below all mean this enum.
        /// </summary>
        public enum Type : int
		{
			undefined = 0,
			Sensor = 1,
			Multifeed = 2,
			Multitrace = 3,
		}

        public Main_Status Mainstate;
        public Statusflags1 Status1;
        public Statusflags2 Status2;
        public Statusflags3 Status3;
        public float flTemperature;
        /// <summary>
        /// After Initialize both arrays always have length four, and Dispose and Clone index them
        /// 0..3 without checking the length.
        /// </summary>
        public Tracefeed[] MultiFeed;
        public Tracesensor[] MultiSensor;
        public string stIP;
        public WSMBT.Result ModbusTCPState;
        public WSMBT.WSMBTControl Connector;
        public string stName;
        public string stFermenter;
        public Type Tracetype;
        public int iPort;
        /// <summary>
        /// Only stored, copied and cleared in this class; nothing here starts, joins or stops the
        /// thread.
        /// </summary>
        public Thread tComThread;
        public Sensortype Sensortype;
        public float flMinimum;
        public float flMaximum;
        public string stUnit;
        /// <summary>
        /// Each color is stored as text in the form 0x plus six hex digits; Initialize sets the
        /// defaults.
        /// </summary>
        public string stColGlucose1;
        public string stColLactate1;
        public string stColGlucose2;
        public string stColLactate2;
        public string stColGlucose3;
        public string stColLactate3;
        public string stColGlucose4;
        public string stColLactate4;
        public string stColTemperature;
        public string stColFeedRate;
        public string stColFeedRate1;
        public string stColFeedRate2;
        public string stColFeedRate3;
        public string stColFeedRate4;
        #endregion
        #region GetSet
        #endregion
        /// <summary>
        /// Imports the Windows kernel function that Dispose(bool) calls on both the managed and
        /// finalizer paths.
        /// </summary>
        [DllImport("Kernel32", EntryPoint = "CloseHandle")]
        private extern static Boolean CloseHandle(IntPtr handle);
        private Component component = new Component();

        /// <summary>
        /// Initialize fills the arrays with four default channels so Dispose and Clone can index
        /// 0..3 without null checks.
        /// </summary>
        public Trace()
        {
            Initialize();
        }

        public Trace(TraceConfig traceConfig)
        {
            // Initialize runs first so that every field the config doesn't set (state, connector,
            // timeouts, and channels beyond the list lengths) still has a usable value.
            Initialize();
            stName = traceConfig.Name;
            stIP = traceConfig.NetworkIp;
            stFermenter = traceConfig.Fermenter;
            iPort = traceConfig.NetworkPort;
            Sensortype = traceConfig.Sensortype;
            Tracetype = traceConfig.Tracetype;
            stUnit = traceConfig.Unit;
            flMinimum = traceConfig.MinValue;
            flMaximum = traceConfig.MaxValue;
            stColFeedRate = traceConfig.ColorFeedrate;
            stColFeedRate1 = traceConfig.ColorFeedrate1;
            stColFeedRate2 = traceConfig.ColorFeedrate2;
            stColFeedRate3 = traceConfig.ColorFeedrate3;
            stColFeedRate4 = traceConfig.ColorFeedrate4;
            stColGlucose1 = traceConfig.ColorGlucose1;
            stColGlucose2 = traceConfig.ColorGlucose2;
            stColGlucose3 = traceConfig.ColorGlucose3;
            stColGlucose4 = traceConfig.ColorGlucose4;
            stColLactate1 = traceConfig.ColorLactate1;
            stColLactate2 = traceConfig.ColorLactate2;
            stColLactate3 = traceConfig.ColorLactate3;
            stColLactate4 = traceConfig.ColorLactate4;
            stColTemperature = traceConfig.ColorTemperature;
            var i = 0;
            // The config lists may hold at most four entries; a fifth would overflow the fixed
            // arrays. Shorter lists leave the remaining default channels in place.
            foreach (TracesensorConfig traceSensorConfig in traceConfig.TraceSensorConfigList)
            {
                MultiSensor[i] = new Tracesensor(traceSensorConfig);
                i++;
            }
            // The counter is reset so feeds fill from index 0 however many sensor entries came
            // before.
            i = 0;
            foreach (TracefeedConfig tracefeedConfig in traceConfig.TracefeedConfigList)
            {
                MultiFeed[i] = new Tracefeed(tracefeedConfig);
                i++;
            }
        }

        private void Initialize()
        {
            Mainstate = Main_Status.idle_not_measuring;
            // No Statusflags member is 0, so the zero value is reached by a cast.
            Status1 = (Statusflags1)0;
            Status2 = (Statusflags2)0;
            Status3 = (Statusflags3)0;
            flTemperature = 0;
            MultiFeed = new Tracefeed[4];
            for (int i = 0; i < MultiFeed.Length; i++)
            {
                MultiFeed[i] = new Tracefeed();
            }
            MultiSensor = new Tracesensor[4];
            for (int i = 0; i < MultiSensor.Length; i++)
            {
                MultiSensor[i] = new Tracesensor();
            }
            stIP = String.Empty;
            // Raw 200 is cast into the result enum as the starting state before any connection
            // attempt.
            ModbusTCPState = (WSMBT.Result)200;
            // Each instance creates its own connector; Clone later replaces the target's reference
            // with the source's connector.
            Connector = new WSMBT.WSMBTControl();
            // Both timeouts are in milliseconds: 3 s for a response and 5 s to connect.
            Connector.ResponseTimeout = 3000;
            Connector.ConnectTimeout = 5000;
            stName = String.Empty;
            stFermenter = String.Empty;
            Tracetype = Type.Sensor;
            // The literal 00 is just zero; a real port comes from TraceConfig.NetworkPort.
            iPort = 00;
            tComThread = null;
            // The field and its enum type share the name Sensortype; C# resolves Sensortype.Ingas
            // here to the enum member.
            Sensortype = Sensortype.Ingas;
            flMaximum = 0;
            flMinimum = 0;
            stUnit = String.Empty;
            // An empty name marks a free slot for FindFreeTrace, while these colors are defaults
            // that a config overwrites.
            stColGlucose1 = "0xffffcc";
            stColLactate1 = "0xff9966";
            stColGlucose2 = "0xccffcc";
            stColLactate2 = "0xcc9966";
            stColGlucose3 = "0xaaffcc";
            stColLactate3 = "0xaa9966";
            stColGlucose4 = "0x66ffcc";
            stColLactate4 = "0x669966";
            stColTemperature = "0xcc33ff";
            stColFeedRate = "0xff6699";
            stColFeedRate1 = "0x99ff66";
            stColFeedRate2 = "0xcc33ff";
            stColFeedRate3 = "0x3399ff";
            stColFeedRate4 = "0xff6600";
        }

        public void Dispose()
        {
            Dispose(true);
            // Cleanup has already run, so the finalizer is taken off the queue and won't run
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed members are released only from Dispose(true). The kernel handle is closed on
        /// both paths, including from the finalizer, and the disposed flag makes repeat calls do
        /// nothing.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The fixed bound of 4 depends on Initialize's arrays; the elements may be the
                    // default channels or those built from config.
                    for (int i = 0; i < 4; i++)
                    {
                        MultiFeed[i].Dispose();
                        MultiSensor[i].Dispose();
                    }
                    // Disposes the connector even when Clone has shared it with another Trace.
                    Connector.Dispose();
                    // Clearing the strings and the thread reference drops them from this object;
                    // any later use sees null instead of the old values.
                    stIP = null;
                    stName = null;
                    stFermenter = null;
                    tComThread = null;
                    stUnit = null;
                    stColGlucose1 = null;
                    stColLactate1 = null;
                    stColGlucose2 = null;
                    stColLactate2 = null;
                    stColGlucose3 = null;
                    stColLactate3 = null;
                    stColGlucose4 = null;
                    stColLactate4 = null;
                    stColTemperature = null;
                    stColFeedRate = null;
                    stColFeedRate1 = null;
                    stColFeedRate2 = null;
                    stColFeedRate3 = null;
                    stColFeedRate4 = null;
                    component.Dispose();
                }

                // Runs on both paths because the handle is unmanaged; it is set to IntPtr.Zero
                // afterwards, and disposed is set last so a second call skips the whole block.
                CloseHandle(handle);
                handle = IntPtr.Zero;
                disposed = true;
            }
        }

        ~Trace()
        {
            // Passes false so that only the handle is closed; managed members may already have
            // been finalized at this point.
            Dispose(false);
        }

        /// <summary>
        /// Copies all values into an existing Output. Connector and tComThread are shared by
        /// reference, so disposing either instance closes the connection used by both. Channels are
        /// copied through their own Clone.
        /// </summary>
        public static void Clone(Trace Input, ref Trace Output)
        {
            // Output must be a constructed Trace whose arrays hold four elements; value-type
            // fields and strings are copied directly.
            Output.Mainstate = Input.Mainstate;
            Output.Status1 = Input.Status1;
            Output.Status2 = Input.Status2;
            Output.Status3 = Input.Status3;
            Output.flTemperature = Input.flTemperature;
            for (int i = 0; i < 4; i++)
            {
                // Each array element is passed by ref, so the channel Clone can either fill the
                // existing object or put a new one into Output's array.
                Tracefeed.Clone(Input.MultiFeed[i], ref Output.MultiFeed[i]);
                Tracesensor.Clone(Input.MultiSensor[i], ref Output.MultiSensor[i]);
            }
            Output.stIP = Input.stIP;
            Output.ModbusTCPState = Input.ModbusTCPState;
            // Reference assignment: both instances now use one connector object.
            Output.Connector = Input.Connector;
            Output.stName = Input.stName;
            Output.stFermenter = Input.stFermenter;
            Output.Tracetype = Input.Tracetype;
            Output.iPort = Input.iPort;
            // The thread reference is also shared, not duplicated.
            Output.tComThread = Input.tComThread;
            Output.Sensortype = Input.Sensortype;
            Output.flMaximum = Input.flMaximum;
            Output.flMinimum = Input.flMinimum;
            Output.stUnit = Input.stUnit;
            Output.stColGlucose1 = Input.stColGlucose1;
            Output.stColLactate1 = Input.stColLactate1;
            Output.stColGlucose2 = Input.stColGlucose2;
            Output.stColLactate2 = Input.stColLactate2;
            Output.stColGlucose3 = Input.stColGlucose3;
            Output.stColLactate3 = Input.stColLactate3;
            Output.stColGlucose4 = Input.stColGlucose4;
            Output.stColLactate4 = Input.stColLactate4;
            Output.stColTemperature = Input.stColTemperature;
            Output.stColFeedRate = Input.stColFeedRate;
            Output.stColFeedRate1 = Input.stColFeedRate1;
            Output.stColFeedRate2 = Input.stColFeedRate2;
            Output.stColFeedRate3 = Input.stColFeedRate3;
            Output.stColFeedRate4 = Input.stColFeedRate4;
        }

        /// <summary>
        /// Returns the index of the last matching name, or -1 when none matches.
        /// </summary>
        public static int SearchTrace(Globalvars gv, string stSensor)
        {
            int iTemp = -1;
            // Expects gTrace to hold at least NO_OF_TRACE non-null entries; a null element throws
            // when stName is read.
            for (int j = 0; j < gv.NO_OF_TRACE; j++)
            {
                // String equality is ordinal and case-sensitive. For names A, B, A and stSensor A,
                // iTemp becomes 0 and then 2, and the method returns 2.
                if (gv.gTrace[j].stName == stSensor)
                {
                    iTemp = j;
                }
            }
            return iTemp;
        }

        /// <summary>
        /// Scans from the top down and keeps overwriting the result, so the lowest index with an
        /// empty name wins; returns -1 when every slot is named.
        /// </summary>
        public static int FindFreeTrace(Globalvars gv)
        {
            int iTmp = -1;
            // For NO_OF_TRACE 3 and names x, "", "", i=2 sets 2 and i=1 sets 1, so the result is
            // 1; a slot whose name is null doesn't count as free.
            for (int i = (gv.NO_OF_TRACE - 1); i >= 0; i--)
            {
                if (gv.gTrace[i].stName == "") { iTmp = i; }
            }
            return iTmp;
        }

        /// <summary>
        /// Unknown or null text falls back to Sensor, the same default Initialize uses.
        /// </summary>
        public static Type StringToType(string stType)
        {
            Type stTmp = Type.Sensor;
            // The match is exact and case-sensitive, so "sensor" falls to the default; a null
            // switch value also goes to default.
            switch (stType)
            {
                case "Sensor":
                    return Type.Sensor;
                case "Multifeed":
                    return Type.Multifeed;
                case "Multitrace":
                    return Type.Multitrace;
                default:
                    return stTmp;
            }
        }

        /// <summary>
        /// Builds a TraceConfig from this instance's fields, which mirrors the constructor taking a
        /// TraceConfig.
        /// </summary>
        public SerializedConfig GetConfig() => new TraceConfig(this);
    }
}
