/*
 * Holds the settings and live readings of one stirrer on a serial bus, along with helpers to copy
 * it, look it up in the global stirrer table and save it. An instance starts from the defaults in
 * Initialize, and the StirrerConfig constructor then overwrites the configured fields on top of
 * them. Each poll cycle in Stirrer_Nanotec reads iAddress, flSetpoint, SourceType, stSource,
 * bWriteable and bAlternating. It writes back State, iActualSpeed, iSetpoint_real, flSetpointOut
 * and bLastAlternating. Clone copies onto an object that already exists, and both Find methods
 * scan gv.gStirrer up to gv.NO_OF_STIRRERS.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Globalization;
using System.CodeDom;

namespace VeldaDor
{
    /// <summary>
    /// Configuration and live state of one stirrer on a serial line, polled by Stirrer_Nanotec.
    /// </summary>
    public class Stirrer : System.IDisposable, ISerializableConfig, VeldaDor.IComLine
    {
        readonly System.ComponentModel.Component component = new System.ComponentModel.Component();
        private System.IntPtr handle;
        System.Globalization.NumberFormatInfo info = new System.Globalization.NumberFormatInfo();

        private bool disposed;
        public int iAddress;
        /// <summary>
        /// Each reply analysed in a poll overwrites this, so its value decides whether the next
        /// cycle starts, restarts or stops the motor.
        /// </summary>
        public Stirrstate State;
        /// <summary>
        /// The poll treats zero as a request to stop a running motor and any other value as a
        /// request to run.
        /// </summary>
        public float flSetpoint;
        /// <summary>
        /// The value the poll sends: flSetpoint, or the live reading named in stSource when
        /// SourceType is Sensor, rounded to a whole number before writing.
        /// </summary>
        public float flSetpointOut;
        /// <summary>
        /// The setpoint the device reports back, scaled by 30/200, e.g. 600 reads as 90.
        /// </summary>
        public int iSetpoint_real;
        /// <summary>
        /// The device speed scaled by 30/200; set to 0 whenever a speed reply cannot be parsed.
        /// </summary>
        public int iActualSpeed;
        public Fremdsensor.Outtype SourceType;
        /// <summary>
        /// Used only when SourceType is Sensor, and must then have the form "name.value".
        /// </summary>
        public string stSource;
        public string stComport;
        public String stSwVersion;
        public String stHwVersion;
        public String stFermenter;
        public String stSerial;
        public String stName;
        /// <summary>
        /// When false, the poll only reads the setpoint back and never writes it.
        /// </summary>
        public bool bWriteable;
        public VeldaDor.Sensortype Sensortype;
        public float flMinimum;
        public float flMaximum;
        public string stUnit;
        public string stColStirrate;
        public string stColSetpoint;
        public string stColSetpointReal;
        public Stirrertype Product;
        public bool bAlternating;
        /// <summary>
        /// The mode the motor was last started in; when it differs from bAlternating, the poll
        /// stops the motor and restarts it in the new mode.
        /// </summary>
        public bool bLastAlternating;

        [System.Runtime.InteropServices.DllImport("Kernel32")]
        private extern static System.Boolean CloseHandle(System.IntPtr handle);

        /// <summary>
        /// Read-only port name used by the shared serial-line code.
        /// </summary>
        public string ComPort
        {
            get
            {
                return stComport;
            }
        }
        /// <summary>
        /// Supplies the serial line together with ComPort through IComLine; it is copied from the
        /// config and by Clone.
        /// </summary>
        public int ComLineNumber { get; set; }

        public Stirrer() => Initialize();

        /// <summary>
        /// Fields the config does not carry, such as State, the speeds and bLastAlternating, keep
        /// their Initialize defaults; a null config throws because nothing here catches it.
        /// </summary>
        public Stirrer(StirrerConfig stirrerConfig)
        {
            Initialize();
            stName = stirrerConfig.Name;
            stComport = stirrerConfig.ComPort;
            ComLineNumber = stirrerConfig.ComLineNumber;
            stFermenter = stirrerConfig.Fermenter;
            iAddress = stirrerConfig.Address;
            flSetpoint = stirrerConfig.Setpoint;
            stSource = stirrerConfig.Source;
            bWriteable = stirrerConfig.IsWritable;
            SourceType = stirrerConfig.Outtype;
            Sensortype = stirrerConfig.Sensortype;
            stUnit = stirrerConfig.Unit;
            flMinimum = stirrerConfig.MinValue;
            flMaximum = stirrerConfig.MaxValue;
            stColSetpoint = stirrerConfig.ColorSetpoint;
            stColSetpointReal = stirrerConfig.ColorSetpointReal;
            stColStirrate = stirrerConfig.ColorStirrate;
            Product = stirrerConfig.Stirrertype;
            bAlternating = stirrerConfig.Alternating;
        }

    private void Initialize()
        {
            // Fixed '.' decimal separator so numbers do not depend on the PC's regional settings.
            info.NumberDecimalSeparator = ".";
            info.NumberGroupSeparator = ",";
            // Bus address 1 is the default device address; it is sent in every command.
            iAddress = 1;
            State = Stirrstate.OK;
            flSetpoint = 0f;
            flSetpointOut = 0f;
            iActualSpeed = 0;
            SourceType = Fremdsensor.Outtype.Fixed;
            stSource = "";
            stComport = "";
            stSwVersion = "";
            stHwVersion = "";
            stSerial = "";
            stFermenter = "";
            stName = "";
            bWriteable = false;
            Sensortype = VeldaDor.Sensortype.Ingas;
            flMaximum = 0;
            flMinimum = 0;
            stUnit = "";
            stColSetpoint = "0xccff33"; ;
            stColSetpointReal = "0xffff00";
            stColStirrate = "0xff9900";
            Product = Stirrertype.CAT;
            bAlternating = false;
            bLastAlternating = false;
        }

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        // Implementation of Dispose pattern.
        private void Dispose(bool disposing)
        {
            // This guard makes a second Dispose, or the finalizer running after Dispose, a no-op.
            if (disposed)
                return;

            // Strings are cleared on finalization too, not only on an explicit Dispose.
            stSource = null;
            stComport = null;
            stSwVersion = null;
            stHwVersion = null;
            stSerial = null;
            stFermenter = null;
            stName = null;
            stUnit = null;
            stColStirrate = null;
            stColSetpointReal = null;
            stColSetpoint = null;
            // Only an explicit Dispose releases the managed component, because the finalizer must
            // not touch other managed objects.
            if (disposing)
            {
                component.Dispose();
            }
            CloseHandle(handle);
            handle = IntPtr.Zero;

            disposed = true;
        }

        // Use C# destructor syntax for finalization code.
        ~Stirrer() => Dispose(disposing: false);

        /// <summary>
        /// iSetpoint_real is not copied, so Out keeps its own last read-back setpoint.
        /// </summary>
        public static void Clone(Stirrer In, ref Stirrer Out)
        {
            // Out must already exist; its fields are overwritten in place, so any other references
            // to Out see the copied values.
            Out.iAddress = In.iAddress;
            Out.State = In.State;
            Out.flSetpoint = In.flSetpoint;
            Out.flSetpointOut = In.flSetpointOut;
            Out.iActualSpeed = In.iActualSpeed;
            Out.SourceType = In.SourceType;
            Out.stSource = In.stSource;
            Out.stComport = In.stComport;
            Out.ComLineNumber = In.ComLineNumber;
            Out.stSwVersion = In.stSwVersion;
            Out.stHwVersion = In.stHwVersion;
            Out.stSerial = In.stSerial;
            Out.bWriteable = In.bWriteable;
            Out.stName = In.stName;
            Out.stFermenter = In.stFermenter;
            Out.Sensortype = In.Sensortype;
            Out.flMaximum = In.flMaximum;
            Out.flMinimum = In.flMinimum;
            Out.stUnit = In.stUnit;
            Out.stColSetpoint = In.stColSetpoint;
            Out.stColSetpointReal = In.stColSetpointReal;
            Out.stColStirrate = In.stColStirrate;
            Out.Product = In.Product;
            Out.bAlternating = In.bAlternating;
            Out.bLastAlternating = In.bLastAlternating;
        }

        /// <summary>
        /// Returns the last index with this name, or -1. Null slots are skipped.
        /// </summary>
        public static int FindStirrer(Globalvars gv, string stName)
        {
            int stirrerNumber = -1;
            // gv.gStirrer must hold at least gv.NO_OF_STIRRERS entries, or indexing throws.
            for (int i = 0; i < gv.NO_OF_STIRRERS; i++)
            {
                if (gv.gStirrer[i] != null)
                {
                    // An empty stName also matches unnamed slots, so searching for "" returns the
                    // last free one.
                    if (gv.gStirrer[i].stName == stName)
                    {
                        stirrerNumber = i;
                    }
                }
            }
            return stirrerNumber;
        }
        /// <summary>
        /// Returns the lowest null or unnamed slot, or -1 when all are in use.
        /// </summary>
        public static int FindFreeStirrer(Globalvars gv)
        {
            int stirrerNumber = -1;
            // Scanning downward and overwriting on each match leaves the lowest index; e.g. with
            // slots 1 and 3 free, i=3 sets 3, then i=1 sets 1, which is returned.
            for (int i = (gv.NO_OF_STIRRERS - 1); i >= 0; i--)
            {
                if (gv.gStirrer[i] == null || gv.gStirrer[i].stName == "")
                {
                    stirrerNumber = i;
                }
            }
            return stirrerNumber;
        }

        /// <summary>
        /// Wraps this stirrer in a StirrerConfig, which is the type the constructor above reads
        /// back.
        /// </summary>
        public SerializedConfig GetConfig()
        {
            return new StirrerConfig(this);
        }
    }
}
