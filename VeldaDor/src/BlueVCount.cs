/*
 * Holds one device read over Modbus RTU: its bus address and a requested new address, the last
 * pressure, temperature and volume readings, and display settings such as name, fermenter, unit,
 * colors and value range. VCountModbus.ReadVCount fills the readings and
 * VCountModbus.WriteModbusID moves iModbusAddress to iModbusAddress_new. BlueVCountConfig carries
 * the settings to and from a serializable form through the config constructor and GetConfig. The
 * static helpers search the Globalvars table gVCount, reading NO_OF_VCOUNT entries, by name.
 * Dispose sets the string fields to null, so an instance should not be read after it.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using WSMBS;

namespace VeldaDor
{
    public class BlueVCount : ISerializableConfig, IComLine
    {
        [DllImport("Kernel32")]
        private static extern bool CloseHandle(nint handle);
        /// <summary>
        /// Readings start as NaN from Initialize; ReadVCount overwrites them only with non-NaN
        /// values and puts NaN back after repeated incomplete cycles, tracked by iRetrycounter.
        /// </summary>
        public float flVolume;
        public float flPressure;
        public float flTemperature;
        public int iID;
        /// <summary>
        /// Set to NotInit by Initialize and copied by Clone; ReadVCount returns its result instead
        /// of storing it here.
        /// </summary>
        public Result ModbusRTUState;
        /// <summary>
        /// Counts consecutive ReadVCount cycles in which at least one of pressure, temperature or
        /// volume came back NaN; a complete cycle resets it to 0.
        /// </summary>
        public int iRetrycounter;
        /// <summary>
        /// The address the device currently answers on; each Modbus call casts it to byte, so only
        /// its low 8 bits reach the bus, e.g. 257 becomes 1.
        /// </summary>
        public uint iModbusAddress;
        /// <summary>
        /// WriteModbusID sends this value and, on success, copies it into iModbusAddress and
        /// iModbusAddress_new_sent; both constructors start all three address fields equal.
        /// </summary>
        public uint iModbusAddress_new;
        public uint iModbusAddress_new_sent;
        public string stName;
        public string stComPort;
        /// <summary>
        /// Read-only to outside callers, but stComPort is the public backing field and can still be
        /// written directly.
        /// </summary>
        public string ComPort { get { return stComPort; } private set { stComPort = value; } }
        public int ComLineNumber { get; set; }
        public string stFermenter;
        public string stColVolume;
        public string stColPressure;
        public string stColTemperature;
        public double dfmin;
        public double dfmax;
        public string stUnit;
        public Sensortype Sensortype;

        /// <summary>
        /// Initialize gives NaN readings, address 1 and default color strings; dfmin, dfmax and
        /// ComLineNumber keep their default 0.
        /// </summary>
        public BlueVCount()
        {
            Initialize();
        }
        /// <summary>
        /// Does not call Initialize, so readings start at 0 rather than NaN and ModbusRTUState and
        /// iRetrycounter keep their type defaults; a null config throws on first access.
        /// </summary>
        public BlueVCount(BlueVCountConfig blueVCountConfig)
        {
            stComPort = blueVCountConfig.ComPort;
            ComLineNumber = blueVCountConfig.ComLineNumber;
            iModbusAddress = blueVCountConfig.ModbusAddress;
            iModbusAddress_new = blueVCountConfig.ModbusAddress;
            iModbusAddress_new_sent = blueVCountConfig.ModbusAddress;
            stName = blueVCountConfig.Name;
            stFermenter = blueVCountConfig.Fermenter;
            Sensortype = blueVCountConfig.Sensortype;
            dfmin = blueVCountConfig.MinValue;
            dfmax =blueVCountConfig.MaxValue;
            stUnit = blueVCountConfig.Unit;
            stColPressure = blueVCountConfig.ColorPressure;
            stColTemperature = blueVCountConfig.ColorTemperature;
            stColVolume = blueVCountConfig.ColorVolume;
        }

        private void Initialize()
        {

            ModbusRTUState = Result.NotInit;
            iRetrycounter = 0;
            iModbusAddress = 1;
            iModbusAddress_new = 1;
            iModbusAddress_new_sent = 1;
            stName = string.Empty;
            stComPort = string.Empty;
            stFermenter = string.Empty;
            flPressure = float.NaN;
            flTemperature = float.NaN;
            flVolume = float.NaN;
            iID = 0;
            stColVolume = "0xffffff";
            stColPressure = "0xff00ff";
            stColTemperature = "0x0000ff";
            Sensortype = Sensortype.Ingas;
            stUnit = string.Empty;
        }

        private nint handle;
        private bool disposed = false;
        private Component component = new Component();
        /// <summary>
        /// Dispose(true) clears the strings and disposes component; SuppressFinalize then keeps the
        /// finalizer from running the handle step a second time.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            // The disposed flag turns the second and every later call into a no-op.
            if (!disposed)
            {
                if (disposing)
                {
                    // Release managed resources
                    component.Dispose();
                    stComPort = null;
                    stName = null;
                    stColVolume = null;
                    stColPressure = null;
                    stColTemperature = null;
                    stFermenter = null;
                    stUnit = null;
                }
                // Release unmanaged resources.
                CloseHandle(handle);
                handle = IntPtr.Zero;
                disposed = true;
            }
        }
        /// <summary>
        /// Runs only if Dispose was never called, and then does only the handle step because
        /// disposing is false.
        /// </summary>
        ~BlueVCount()
        {
            Dispose(false);
        }

        /// <summary>
        /// Copies each field of In onto the existing Out; Out is passed by ref but never replaced,
        /// so it must be non-null and the caller keeps the same instance, with strings shared by
        /// reference.
        /// </summary>
        public static void Clone(BlueVCount In, ref BlueVCount Out)
        {
            Out.ModbusRTUState = In.ModbusRTUState;
            Out.iRetrycounter = In.iRetrycounter;
            Out.iModbusAddress = In.iModbusAddress;
            Out.stName = In.stName;
            Out.stComPort = In.stComPort;
            Out.ComLineNumber = In.ComLineNumber;
            Out.flVolume= In.flVolume;
            Out.flTemperature = In.flTemperature;
            Out.flPressure = In.flPressure;
            Out.iID = In.iID;
            Out.stColPressure = In.stColPressure;
            Out.stColTemperature = In.stColTemperature;
            Out.stColVolume = In.stColVolume;
            Out.stFermenter = In.stFermenter;
            Out.Sensortype = In.Sensortype;
            Out.stUnit = In.stUnit;
            Out.dfmax = In.dfmax;
            Out.dfmin = In.dfmin;
            Out.iModbusAddress_new = In.iModbusAddress_new;
            Out.iModbusAddress_new_sent = In.iModbusAddress_new_sent;
        }

        /// <summary>
        /// Find sensor by name.
        /// If not found, -1 will be returned.
        /// </summary>
        /// <param name="gv"></param>
        /// <param name="stName"></param>
        /// <returns>Index of found sensor.</returns>
        public static int FindSensor(Globalvars gv, string stName)
        {
            // The loop does not stop at a match, so with duplicate names the highest index wins,
            // e.g. names [A, B, A] searched for A give 2; no match gives -1.
            int iFoundSensor = -1;
            for (int i = 0; i < gv.NO_OF_VCOUNT; i++)
            {
                if (gv.gVCount[i].stName == stName)
                {
                    iFoundSensor = i;
                }
            }
            return iFoundSensor;
        }

        public static int FindFreeSensor(Globalvars gv)
        {
            int iFoundSensor = -1;
            // Scans from the top index down and overwrites the result on each hit, so it returns
            // the lowest index whose name is empty, e.g. names [A, "", ""] give 1, or -1 when no
            // slot is empty.
            for (int i = gv.NO_OF_VCOUNT; i > 0; i--)
            {
                if (gv.gVCount[i - 1].stName == "")
                {
                    iFoundSensor = i - 1;
                }
            }
            return iFoundSensor;
        }

        /// <summary>
        /// Only iModbusAddress is saved, so an iModbusAddress_new not yet written is lost in a
        /// round trip through the config.
        /// </summary>
        public SerializedConfig GetConfig()
        {
            return new BlueVCountConfig(this);
        }
    }
}
