/*
 * Models one multi-head pump unit with its four heads, and converts between that runtime object
 * and a serializable config. Both constructors run Initialize first. Initialize makes the
 * four-slot MultiFeed array and fills it with default heads. The config constructor then
 * overwrites the scalar fields and replaces the heads one by one from the stored list. GetConfig
 * builds the reverse snapshot, so a unit can be saved and rebuilt, though Mainstate and the
 * per-head runtime fields are not kept. The static helpers look up units by name in the gReglo
 * array of Globalvars.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;

namespace VeldaDor
{
    public class Reglo_icc : IDisposable, ISerializableConfig, IComLine
    {
        [System.Runtime.InteropServices.DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);
        private IntPtr handle = IntPtr.Zero;
        private System.ComponentModel.Component component = new System.ComponentModel.Component();
        private bool disposed = false;

        /// <summary>
        /// Overall unit status. Initialize sets it to Idle, and the Reglocom routines set it to OK
        /// or Error after each exchange with the pump.
        /// </summary>
        public Main_Status Mainstate;
        /// <summary>
        /// Holds four heads after Initialize. Index i is addressed on the serial line as head i +
        /// 1.
        /// </summary>
        public Reglohead[] MultiFeed;
        public string stPort;
        public string stName;
        public string stUnit;
        public float flMinimum;
        public float flMaximum;
        public Sensortype Sensortype;

        public enum Head_Status
        {
            running = 0,
            error = 1,

            LicenseError = 2,
            idle = 3
        }
        public enum Main_Status
        {
            OK = 0,
            Error = 1,

            LicenseError = 2,
            Idle = 3
        }

        public string ComPort
        {
            get
            {
                return this.stPort;
            }
        }

        public int ComLineNumber
        {
            get; set;
        }
        public Reglo_icc()
        {
            Initialize();
        }
        public Reglo_icc(Reglo_iccConfig regloConfig)
        {
            Initialize();
            this.stName = regloConfig.Name;
            this.stPort = regloConfig.ComPort;
            this.ComLineNumber = regloConfig.ComLineNumber;
            this.Sensortype = regloConfig.Sensortype;
            this.stUnit = regloConfig.Unit;
            this.flMinimum = regloConfig.MinValue;
            this.flMaximum = regloConfig.MaxValue;

            int i = 0;

            // Each list entry must be a RegloheadConfig, because the foreach casts it. There may
            // be at most four entries, since MultiFeed has four slots. Slots with no entry keep
            // the default heads from Initialize.
            foreach (RegloheadConfig item in regloConfig.RegloheadConfigList)
            {

                MultiFeed[i] = new Reglohead(item);

                i++;
            }
        }
        public void Initialize()
        {
            this.stName = string.Empty;
            this.stPort = string.Empty;
            this.Mainstate = Main_Status.Idle;
            this.MultiFeed = new Reglohead[4];
            this.stUnit = string.Empty;
            this.flMinimum = 0;
            this.flMaximum = 0;
            this.Sensortype = Sensortype.Additional;

            for (int i = 0; i < 4; i++)
            {
                MultiFeed[i] = new Reglohead();
            }

            // Gives each default head its own color string. A head built from config replaces it
            // with the stored Color.
            MultiFeed[0].stColor = "0xff0000";
            MultiFeed[1].stColor = "0xff3300";
            MultiFeed[2].stColor = "0xff3333";
            MultiFeed[3].stColor = "0xff6600";
        }
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Follows the dispose pattern. The heads, the strings and the component are touched only
        /// when called from Dispose, not from the finalizer. The disposed flag makes any later call
        /// do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        this.MultiFeed[i].Dispose();
                    }
                    this.stPort = null;
                    this.stName = null;
                    this.stUnit = null;

                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;

                this.disposed = true;
            }
        }
        ~Reglo_icc()
        {
            Dispose(false);
        }
        /// <summary>
        /// Copies into an existing Output rather than creating one, so Output must already hold
        /// four heads. Reglohead.Clone then fills each of those heads field by field.
        /// </summary>
        public static void Clone(Reglo_icc Input, ref Reglo_icc Output)
        {
            Output.Mainstate = Input.Mainstate;
            Output.stName = Input.stName;
            Output.stPort = Input.stPort;
            Output.ComLineNumber = Input.ComLineNumber;
            Output.stUnit = Input.stUnit;
            Output.flMinimum = Input.flMinimum;
            Output.flMaximum = Input.flMaximum;
            Output.Sensortype = Input.Sensortype;

            for (int i = 0; i < 4; i++)
            {
                Reglohead.Clone(Input.MultiFeed[i], ref Output.MultiFeed[i]);
            }
        }
        /// <summary>
        /// Scans all NO_OF_REGLO slots without stopping, so when names repeat the highest matching
        /// index wins. Returns -1 when there is no match. Example: names "A", "B", "A" with
        /// stSensor "A" give 2.
        /// </summary>
        public static int SearchReglo(Globalvars gv, string stSensor)
        {
            int index = -1;

            for (int i = 0; i < gv.NO_OF_REGLO; i++)
            {
                if (gv.gReglo[i].stName == stSensor)
                {
                    index = i;
                }
            }
            return index;
        }
        /// <summary>
        /// Walks downward and overwrites index at each empty name, so the result is the lowest free
        /// slot. Example: with slots 1 and 3 empty it returns 1. Returns -1 when no slot is free.
        /// </summary>
        public static int FindFreeReglo(Globalvars gv)
        {
            int index = -1;

            for (int i = gv.NO_OF_REGLO - 1; i >= 0; i--)
            {
                if (gv.gReglo[i].stName == "")
                {
                    index = i;
                }
            }
            return index;
        }
        public SerializedConfig GetConfig()
        {
            return new Reglo_iccConfig(this);
        }
    }
    public class Reglo_iccConfig : SerializedConfig
    {
        public int ComLineNumber
        {
            get; set;
        }
        public float MaxValue
        {
            get; set;
        } = 0;
        public float MinValue
        {
            get; set;
        } = 0;
        public Sensortype Sensortype
        {
            get; set;
        } = Sensortype.Additional;

        public string ComPort
        {
            get; set;
        } = string.Empty;
        public string Name
        {
            get; set;
        } = string.Empty;
        public string Unit
        {
            get; set;
        } = string.Empty;
        public List<SerializedConfig> RegloheadConfigList
        {
            get; set;
        } = new List<SerializedConfig>();
        public Reglo_iccConfig() : base()
        {
        }
        /// <summary>
        /// Copies MultiFeed.Length heads, which is four for any instance built by these
        /// constructors. This lets the list round-trip through the Reglo_icc config constructor.
        /// </summary>
        public Reglo_iccConfig(Reglo_icc reglo_icc)
        {
            ComPort = reglo_icc.stPort;
            ComLineNumber = reglo_icc.ComLineNumber;
            Name = reglo_icc.stName;
            Unit = reglo_icc.stUnit;
            MaxValue = reglo_icc.flMaximum;
            MinValue = reglo_icc.flMinimum;
            Sensortype = reglo_icc.Sensortype;

            for (int i = 0; i < reglo_icc.MultiFeed.Length; i++)
            {
                RegloheadConfigList.Add(new RegloheadConfig(reglo_icc.MultiFeed[i]));
            }
        }
    }
}
