/*
 * Holds the data types behind a trace device and a few plain value holders. `TraceConfig`,
 * `TracefeedConfig` and `TracesensorConfig` carry the settings of a `Trace`, `Tracefeed` and
 * `Tracesensor` in property form. Each runtime class builds its config through `GetConfig`, and
 * the feed and sensor classes can be rebuilt from their configs through a constructor.
 * `Sensorvalue` and `SoftwareKeyState` are field bags with `Clone` helpers. `Tracefeed`,
 * `Tracesensor`, `Sensorvalue` and `SoftwareKeyState` all use the same dispose pattern: null their
 * strings, dispose a private `Component` and close a native handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using WSMBT;

namespace VeldaDor
{
    /// <summary>
    /// Copies a `Trace` into flat properties. The parameterless constructor leaves every string
    /// empty and every number zero, with both lists empty.
    /// </summary>
    public class TraceConfig : SerializedConfig
    {
        public string Name { get; set; } = string.Empty;

        public string Fermenter { get; set; } = string.Empty;

        public string Unit { get; set; } = string.Empty;

        public string NetworkIp { get; set; } = string.Empty;



        public string ColorTemperature { get; set; } = string.Empty;

        public string ColorFeedrate { get; set; } = string.Empty;





        public string ColorFeedrate1 { get; set; } = string.Empty;

        public string ColorFeedrate2 { get; set; } = string.Empty;

        public string ColorFeedrate3 { get; set; } = string.Empty;

        public string ColorFeedrate4 { get; set; } = string.Empty;




        public string ColorGlucose1 { get; set; } = string.Empty;

        public string ColorGlucose2 { get; set; } = string.Empty;

        public string ColorGlucose3 { get; set; } = string.Empty;

        public string ColorGlucose4 { get; set; } = string.Empty;




        public string ColorLactate1 { get; set; } = string.Empty;
        public string ColorLactate2 { get; set; } = string.Empty;
        public string ColorLactate3 { get; set; } = string.Empty;
        public string ColorLactate4 { get; set; } = string.Empty;
        public int NetworkPort { get; set; }

        public float MaxValue { get; set; }

        public float MinValue { get; set; }

        public Sensortype Sensortype { get; set; }

        public Trace.Type Tracetype { get; set; }

        /// <summary>
        /// This list holds the `TracesensorConfig` objects produced by each
        /// `Tracesensor.GetConfig`. It is typed by the base class, so it can hold any
        /// `SerializedConfig`.
        /// </summary>
        public List<SerializedConfig> TraceSensorConfigList { get; set; } = new List<SerializedConfig>();

        public List<SerializedConfig> TracefeedConfigList { get; set; } = new List<SerializedConfig>();

        public TraceConfig()
        {

        }

        /// <summary>
        /// Copies each setting one for one. The lists are appended in array order, so entry i
        /// matches `MultiFeed[i]` or `MultiSensor[i]`.
        /// </summary>
        public TraceConfig(Trace trace)
        {
            Name = trace.stName;
            Fermenter = trace.stFermenter;
            Unit = trace.stUnit;
            NetworkIp = trace.stIP;
            ColorTemperature = trace.stColTemperature;
            ColorFeedrate = trace.stColFeedRate;
            ColorFeedrate1 = trace.stColFeedRate1;
            ColorFeedrate2 = trace.stColFeedRate2;
            ColorFeedrate3 = trace.stColFeedRate3;
            ColorFeedrate4 = trace.stColFeedRate4;
            ColorGlucose1 = trace.stColGlucose1;
            ColorGlucose2 = trace.stColGlucose2;
            ColorGlucose3 = trace.stColGlucose3;
            ColorGlucose4 = trace.stColGlucose4;
            ColorLactate1 = trace.stColLactate1;
            ColorLactate2 = trace.stColLactate2;
            ColorLactate3 = trace.stColLactate3;
            ColorLactate4 = trace.stColLactate4;
            NetworkPort = trace.iPort;
            MaxValue = trace.flMaximum;
            MinValue = trace.flMinimum;
            Tracetype = trace.Tracetype;
            Sensortype = trace.Sensortype;

            // The number of entries follows the array lengths on the trace. No count is fixed
            // here.
            for (int i = 0; i < trace.MultiFeed.Length; i++)
                TracefeedConfigList.Add(trace.MultiFeed[i].GetConfig());

            for (int i = 0; i < trace.MultiSensor.Length; i++)
                TraceSensorConfigList.Add(trace.MultiSensor[i].GetConfig());
        }
    }


    /// <summary>
    /// Holds one feed channel. `flFeed` is the value read back from the device and is not part of
    /// `TracefeedConfig`, so it is not restored from a config. The other settings round-trip
    /// through `TracefeedConfig`.
    /// </summary>
    public class Tracefeed : IDisposable, ISerializableConfig
    {
#pragma warning disable IDE1006 //style Naming
        public float flFeed;
        public bool bFeedEnable;
        public string stSource;
        public string stFermenter;
        /// <summary>
        /// `undefined` is the first member, so it is the enum's default value. `Initialize` sets
        /// `Fixvalue` instead.
        /// </summary>
        public enum Outtype { undefined, Fixvalue, Sensor };

        public Outtype Outsourcetype;
        public float flOutvalue;

#pragma warning restore IDE1006
        [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);
        private IntPtr handle;
        private System.ComponentModel.Component component = new System.ComponentModel.Component();
        private bool disposed = false;
        public Tracefeed()
        {
            Initialize();
        }

        /// <summary>
        /// Defaults are set first and the saved settings are then applied over them, so `flFeed`
        /// always starts at 0.
        /// </summary>
        public Tracefeed(TracefeedConfig tracefeedConfig)
        {
            Initialize();
            flOutvalue = tracefeedConfig.OutValue;
            stSource = tracefeedConfig.Source;
            stFermenter = tracefeedConfig.Fermenter;
            bFeedEnable = tracefeedConfig.Enabled;
            Outsourcetype = tracefeedConfig.Outtype;
        }

        private void Initialize()
        {
            flFeed = 0;
            flOutvalue = 0;
            bFeedEnable = false;
            stSource = string.Empty;
            stFermenter = string.Empty;
            Outsourcetype = Outtype.Fixvalue;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The `disposed` flag makes later calls do nothing. Managed cleanup runs only on the
        /// `Dispose()` path, while the handle is closed on both the `Dispose()` path and the
        /// finalizer path.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    stSource = null;
                    stFermenter = null;
                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                this.disposed = true;
            }
        }

        ~Tracefeed()
        {
            Dispose(false);
        }
        /// <summary>
        /// Copies all six fields into an existing `Output`, which must not be null. The strings are
        /// shared between the two objects, not duplicated.
        /// </summary>
        public static void Clone(Tracefeed Input, ref Tracefeed Output)
        {
            Output.flFeed = Input.flFeed;
            Output.flOutvalue = Input.flOutvalue;
            Output.bFeedEnable = Input.bFeedEnable;
            Output.stSource = Input.stSource;
            Output.stFermenter = Input.stFermenter;
            Output.Outsourcetype = Input.Outsourcetype;
        }


        /// <summary>
        /// Matches the text exactly and is case sensitive. Any other input returns `Fixvalue`,
        /// including "undefined", "sensor" in lower case and null.
        /// </summary>
        public static Outtype StringToType(string stType)
        {
            Outtype foutput = Outtype.Fixvalue;
            switch (stType)
            {
                case "Sensor":
                    return Outtype.Sensor;
                case "Fixvalue":
                    return Outtype.Fixvalue;
            }
            return foutput;
        }

        public SerializedConfig GetConfig()
        {
            return new TracefeedConfig(this);
        }
    }

    /// <summary>
    /// Holds the settings of a feed that the `Tracefeed(TracefeedConfig)` constructor reads back.
    /// The parameterless constructor is the empty form the serializer starts from.
    /// </summary>
    public class TracefeedConfig : SerializedConfig
    {
        public string Source { get; set; } = string.Empty;

        public string Fermenter { get; set; } = string.Empty;

        public bool Enabled { get; set; }

        public float OutValue { get; set; }

        /// <summary>
        /// The `Outtype` element is written in its own "Tracefeed" XML namespace, so stored data
        /// must use that namespace for the value to bind.
        /// </summary>
        [XmlElement(Namespace = "Tracefeed")]
        public Tracefeed.Outtype Outtype { get; set; }

        public TracefeedConfig()
        {

        }

        public TracefeedConfig(Tracefeed tracefeed)
        {
            Source = tracefeed.stSource;
            Fermenter = tracefeed.stFermenter;
            Enabled = tracefeed.bFeedEnable;
            OutValue = tracefeed.flOutvalue;
            Outtype = tracefeed.Outsourcetype;
        }
    }

    /// <summary>
    /// Holds the glucose and lactate values of one measuring channel, filled by the Modbus poll.
    /// Only `stFermenter` goes into `TracesensorConfig`, so the readings start at 0 after a rebuild
    /// from config.
    /// </summary>
    public class Tracesensor : IDisposable, ISerializableConfig
    {
#pragma warning disable IDE1006 //style naming
        public float flGlucose;
        public float flLactate;
        public string stFermenter;

#pragma warning restore IDE1006
        [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);
        private IntPtr handle;
        private System.ComponentModel.Component component = new System.ComponentModel.Component();
        private bool disposed = false;
        public Tracesensor()
        {
            Initialize();
        }

        /// <summary>
        /// The readings are zeroed by `Initialize`, and only the fermenter is taken from the
        /// config.
        /// </summary>
        public Tracesensor(TracesensorConfig tracesensorConfig)
        {
            Initialize();
            stFermenter = tracesensorConfig.Fermenter;
        }

        private void Initialize()
        {
            flLactate = 0;
            flGlucose = 0;
            stFermenter = string.Empty;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Follows the same dispose pattern as `Tracefeed`: a second call does nothing, and the
        /// handle is closed on both paths.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    stFermenter = null;
                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                this.disposed = true;
            }
        }

        ~Tracesensor()
        {
            Dispose(false);
        }
        /// <summary>
        /// Copies the three fields into an existing `Output`, which must not be null.
        /// </summary>
        public static void Clone(Tracesensor Input, ref Tracesensor Output)
        {
            Output.flGlucose = Input.flGlucose;
            Output.flLactate = Input.flLactate;
            Output.stFermenter = Input.stFermenter;
        }

        public SerializedConfig GetConfig()
        {
            return new TracesensorConfig(this);
        }
    }

    public class TracesensorConfig : SerializedConfig
    {
        public string Fermenter { get; set; } = string.Empty;

        public TracesensorConfig()
        {

        }

        public TracesensorConfig(Tracesensor tracesensor)
        {
            Fermenter = tracesensor.stFermenter;
        }
    }



    /// <summary>
    /// Holds one sensor value with its metadata. The constructor sets empty strings, zero numbers,
    /// `Ingas` as the type, `Actor` to false and `License` to true.
    /// </summary>
    public class Sensorvalue : IDisposable
    {
        [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);

        public Sensorvalue()
        {
            Value = 0;
            Status = "";
            Unit = "";
            Minimum = 0;
            Maximum = 0;
            Type = Sensortype.Ingas;
            Fermenter = "";
            Actor = false;
            Name = "";
            Element = "";
            License = true;
            Serial = "";
            Color = "";
        }


        public double Value;
        public string Status, Unit;
        public double Minimum, Maximum;
        public Sensortype Type;
        public string Fermenter;
        public bool Actor, License;
        public string Name, Element;
        public string Serial, Color;

        private IntPtr handle;
        private readonly System.ComponentModel.Component component = new();
        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Nulls every string field and disposes the component only when called from `Dispose()`.
        /// The handle is closed on both paths.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    Status = null;
                    Unit = null;
                    Fermenter = null;
                    Name = null;
                    Element = null;
                    Serial = null;
                    Color = null;
                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                this.disposed = true;
            }
        }

        ~Sensorvalue()
        {
            Dispose(false);
        }

        /// <summary>
        /// Copies all 13 public fields into an existing `Out`, which must not be null. The string
        /// references are shared between the two objects.
        /// </summary>
        public static void Clone(Sensorvalue In, ref Sensorvalue Out)
        {
            Out.Value = In.Value;
            Out.Status = In.Status;
            Out.Unit = In.Unit;
            Out.Minimum = In.Minimum;
            Out.Maximum = In.Maximum;
            Out.Type = In.Type;
            Out.Fermenter = In.Fermenter;
            Out.Actor = In.Actor;
            Out.Name = In.Name;
            Out.Element = In.Element;
            Out.License = In.License;
            Out.Serial = In.Serial;
            Out.Color = In.Color;
        }
    }

    /// <summary>
    /// The attribute marks the type for runtime serialization, which includes its private fields as
    /// well as the public flags, fermenter count and path.
    /// </summary>
    [Serializable]
    public class SoftwareKeyState : IDisposable
    {
        [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);

        public SoftwareKeyState()
        {
            bLog = false;
            bOPC = false;
            bOUR = false;
            iFermenter = 0;
            stX86Path = "";
        }

        public bool bLog, bOPC, bOUR;
        public int iFermenter;
        public string stX86Path;

        private IntPtr handle;
        private readonly System.ComponentModel.Component component = new System.ComponentModel.Component();
        private bool disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    stX86Path = null;
                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                this.disposed = true;
            }
        }

        ~SoftwareKeyState()
        {
            Dispose(false);
        }

        /// <summary>
        /// Copies the five public fields into an existing `Output`, which must not be null. The
        /// path string is shared, not duplicated.
        /// </summary>
        public static void Clone(SoftwareKeyState Input, ref SoftwareKeyState Output)
        {
            Output.bLog = Input.bLog;
            Output.bOPC = Input.bOPC;
            Output.bOUR = Input.bOUR;
            Output.iFermenter = Input.iFermenter;
            Output.stX86Path = Input.stX86Path;
        }
    }
}
