/*
 * Holds the wanted state and the last-applied state of one pump head, and converts the head to and
 * from a serializable config. Callers change the configured fields: Setpoint, PumpDir,
 * Transportmode, bWriteable, bReverse and the source fields. flOldSetpoint and the old* fields
 * record what was last sent, and Setpoint_real and Headstate hold the read-back result.
 * RegloheadConfig stores only the configured fields, so a head rebuilt from config starts with
 * undefined old values, and any stored direction or mode other than undefined differs from them.
 */
using System;
using System.Xml.Serialization;

namespace VeldaDor
{
    /// <summary>
    /// Zustand der einzelnen Pumpköpfe
    /// </summary>
    public class Reglohead : IDisposable, ISerializableConfig
    {
        [System.Runtime.InteropServices.DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);
        private IntPtr handle = IntPtr.Zero;
        private System.ComponentModel.Component component = new System.ComponentModel.Component();
        private bool disposed = false;

        /// <summary>
        /// The wanted value. With bReverse, a negative sign selects the reverse direction. For a
        /// Sensor source the value is overwritten from the sensor on each readReglo pass.
        /// </summary>
        public float Setpoint;
        /// <summary>
        /// The value last read back from the pump, or -1 after a failed read.
        /// </summary>
        public float Setpoint_real;
        /// <summary>
        /// For Sensor sources, a dot-separated name whose first two parts select the value.
        /// </summary>
        public string stSource;
        public string stColor;
        public string stFermenter;
        public Head_Status Headstate;
        public Outtype Sourcetype;
        /// <summary>
        /// When false, rpm mode stops the head and flow mode sends nothing for it.
        /// </summary>
        public bool bWriteable;
        /// <summary>
        /// Lets a negative Setpoint run the head in reverse instead of stopping it.
        /// </summary>
        public bool bReverse;
        public Direction PumpDir;
        public Mode Transportmode;
        public float flOldSetpoint;
        /// <summary>
        /// The direction the pump last accepted. It becomes undefined after a stop, which forces
        /// the direction to be sent again.
        /// </summary>
        public Direction oldPumpDir;
        /// <summary>
        /// PumpDir as of the last successful apply, compared with PumpDir to detect a change.
        /// </summary>
        public Direction oldPumpDirSet;
        public Mode oldTransportmode;

        public enum Head_Status
        {
            running,
            error,
            LicenseError,
            idle

        }

        public enum Outtype
        {
            Fixvalue,
            Sensor,
            undefined
        } //Auswählbarer Quellentyp

        public enum Direction
        {
            CW,
            CCW,
            undefined
        }

        public enum Mode
        {
            flow,
            rpm,
            undefined
        }
        public Reglohead()
        { 
            Initialize();
        }
        public Reglohead(RegloheadConfig regloheadConfig)
        {
            Initialize();
            this.Setpoint = regloheadConfig.Setpoint;
            this.stSource = regloheadConfig.Source;
            this.stFermenter = regloheadConfig.Fermenter;
            this.stColor = regloheadConfig.Color;
            this.Sourcetype = regloheadConfig.Outtype;
            this.bReverse = regloheadConfig.ReverseRotation;
            this.bWriteable = regloheadConfig.IsWritable;
            this.Transportmode = regloheadConfig.Mode;
            this.PumpDir = regloheadConfig.Direction;
        }
        /// <summary>
        /// Starts everything undefined, idle and not writable, so a default head is never detected
        /// as changed and nothing is sent for it.
        /// </summary>
        private void Initialize()
        {
            Setpoint = 0;
            Setpoint_real = 0;
            flOldSetpoint = 0;
            stSource = string.Empty;
            stColor = string.Empty;
            stFermenter = string.Empty;
            Headstate = Head_Status.idle;
            Sourcetype = Outtype.Fixvalue;
            bWriteable = false;
            bReverse = false;
            PumpDir = Direction.undefined;
            Transportmode = Mode.undefined;
            oldPumpDir = Direction.undefined;
            oldPumpDirSet = Direction.undefined;
            oldTransportmode = Mode.undefined;
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Releases the managed members only when called from Dispose. The disposed flag makes a
        /// second call do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.stSource = null;
                    this.stColor = null;
                    this.stFermenter = null;

                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;

                this.disposed = true;
            }
        }
        ~Reglohead()
        {
            Dispose(false);
        }
        /// <summary>
        /// Copies every field into the existing Out, including the applied-state cache, so Out does
        /// not send again what In has already sent.
        /// </summary>
        public static void Clone(Reglohead In, ref Reglohead Out)
        {
            Out.Setpoint = In.Setpoint;
            Out.Setpoint_real = In.Setpoint_real;
            Out.stSource = In.stSource;
            Out.Headstate = In.Headstate;
            Out.Sourcetype = In.Sourcetype;
            Out.stColor = In.stColor;
            Out.bWriteable = In.bWriteable;
            Out.Transportmode = In.Transportmode;
            Out.PumpDir = In.PumpDir;
            Out.oldTransportmode = In.oldTransportmode;
            Out.oldPumpDir = In.oldPumpDir;
            Out.oldPumpDirSet = In.oldPumpDirSet;
            Out.bReverse = In.bReverse;
            Out.flOldSetpoint = In.flOldSetpoint;
            Out.stFermenter = In.stFermenter;

        }

        public SerializedConfig GetConfig()
        {
            return new RegloheadConfig(this);
        }
    }
    public class RegloheadConfig : SerializedConfig
    {
        /// <summary>
        /// XmlElement puts these enum elements in their own XML namespace. When an element is
        /// missing, the undefined default stays in place.
        /// </summary>
        [XmlElement(Namespace = "Reglohead")]
        public Reglohead.Outtype Outtype
        {
            get; set;
        } = Reglohead.Outtype.undefined;
        [XmlElement(Namespace = "Reglohead")]
        public Reglohead.Direction Direction
        {
            get; set;
        } = Reglohead.Direction.undefined;
        [XmlElement(Namespace = "Reglohead")]
        public Reglohead.Mode Mode
        {
            get; set;
        } = Reglohead.Mode.undefined;

        public bool IsWritable { get; set; }
        public bool ReverseRotation { get; set; }
        public float Setpoint { get; set; }
        public string Source { get; set; } = string.Empty;
        public string Fermenter { get; set; } = string.Empty;
        public string Color { get; set; } = string.Empty;

        public RegloheadConfig() : base()
        {
        }
        /// <summary>
        /// Captures the configured fields only. Setpoint_real, Headstate, flOldSetpoint and the
        /// old* fields are not stored.
        /// </summary>
        public RegloheadConfig(Reglohead reglohead)
        {
            Source = reglohead.stSource;
            Fermenter = reglohead.stFermenter;
            Color = reglohead.stColor;
            IsWritable = reglohead.bWriteable;
            ReverseRotation = reglohead.bReverse;
            Setpoint = reglohead.Setpoint;
            Outtype = reglohead.Sourcetype;
            Direction = reglohead.PumpDir;
            Mode = reglohead.Transportmode;
        }
    }
}
