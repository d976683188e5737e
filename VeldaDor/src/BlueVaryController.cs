/*
 * Holds the state of one controller whose Modbus status is kept separately for the TCP and the RTU
 * library. It also holds connection settings, the last humidity, pressure and temperature
 * readings, serial-line settings, paired address and config values, and identification strings.
 * The constructor gives every field a start value, Clone copies one instance onto another, and
 * BlueVaryConfig reads a subset of the fields to save settings. Dispose sets the string fields to
 * null and disposes the internal Component; no member here talks to the device.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VeldaDor
{
    public class BlueVaryController : IDisposable, IComLine
    {
        [DllImport("Kernel32")]
        private static extern bool CloseHandle(nint handle);
        /// <summary>
        /// Both start at 0; BlueVaryConfig saves them as ModbusId and ModbusPort.
        /// </summary>
        public ushort iModbusID;
        public ushort iPort;
        /// <summary>
        /// Read-only view of stPort, which is the field the constructor and Clone actually write.
        /// </summary>
        public string ComPort { get { return stPort; } }
        /// <summary>
        /// One status field per Modbus library Result type; both start as NotInit and Clone copies
        /// both.
        /// </summary>
        public WSMBT.Result TCPModState;
        public WSMBS.Result RTUModState;
        public string stPort;
        /// <summary>
        /// Not set by the constructor, so it starts at the default 0 until assigned.
        /// </summary>
        public int ComLineNumber { get; set; }
        public string stName;
        public int iPrefID;
        public string stFermenter;
        /// <summary>
        /// Colors are kept as strings; the constructor gives each one its own default and
        /// BlueVaryConfig saves all four.
        /// </summary>
        public string stColorPressure, stColorAbsHum, stColorRelHum, stColorTemperature;
        /// <summary>
        /// The 485 baud and parity settings each exist as current, new and old values; all start at
        /// 0 and Clone copies each one separately.
        /// </summary>
        public int iBaudrate232;
        public int iBaudrate485;
        public int iBaudrate485new;
        public int iBaudrate485old;
        public int iParity485;
        public int iParity485new;
        public int iParity485old;
        /// <summary>
        /// Readings start as NaN, so a value never received shows as NaN rather than 0.
        /// </summary>
        public float flHumidityAbs;
        public float flHumidityRel;
        public float flPressure;
        /// <summary>
        /// Starts at 0 rather than NaN, unlike the readings around it.
        /// </summary>
        public float flPressureOffset;
        public float flTemperature;
        public Sensortype Sensortype;
        /// <summary>
        /// Range bounds start at 0 and are saved by BlueVaryConfig as MinValue and MaxValue.
        /// </summary>
        public float flMinimum;
        public float flMaximum;
        public string stUnit;
        /// <summary>
        /// Starts true on construction; no member of this class changes it.
        /// </summary>
        public bool bRefreshAll;
        public string stSerial;
        public int iID;
        /// <summary>
        /// Starts as OK on construction rather than as a not-initialized value.
        /// </summary>
        public BlueInOneModbusStates State;
        /// <summary>
        /// Starts as BlueUart, unlike BlueVaryConfig's default of undefined, and is saved there as
        /// Interface.
        /// </summary>
        public BlueVaryInterface Interfacetype;
        public int iCycle;
        /// <summary>
        /// The three master settings start at 0 and are copied by Clone like the other serial-line
        /// fields.
        /// </summary>
        public int iBaudrate485Master;
        public int iParity485Master;
        public int iID485Master;

        /// <summary>
        /// Each iAddress field has an iConfig partner with the same suffix; every one starts at 0
        /// and Clone copies them pair by pair.
        /// </summary>
        public int iAddressID;
        public int iConfigID;
        public int iAddressResult;
        public int iConfigResult;
        public int iAddressName;
        public int iConfigName;
        public int iAddressUnit;
        public int iConfigUnit;
        public int iAddressWorkingHrs;
        public int iConfigWorkingHrs;
        public int iAddressStatus;
        public int iConfigStatus;
        public int iAddressPressure;
        public int iConfigPressure;
        public int iAddressHumidity;
        public int iConfigHumidity;
        /// <summary>
        /// Device information: counters start at 0 and the strings start empty.
        /// </summary>
        public int iOperationHours;
        public int iLastFactoryVisit;
        public string stSensorName;
        public string stSWVersion;
        public string stRalberio;
        public int iRetrycounter;
        public int iSensorState;

        /// <summary>
        /// Sets an explicit start value for every field except ComLineNumber, which keeps its
        /// default 0.
        /// </summary>
        public BlueVaryController()
        {
            stPort = "";
            iModbusID = 0;
            iPort = 0;
            iPrefID = 0;
            TCPModState = WSMBT.Result.NotInit;
            RTUModState = WSMBS.Result.NotInit;
            stName = "";
            stFermenter = "";
            Sensortype = Sensortype.Ingas;
            flMaximum = 0.0F;
            flMinimum = 0.0F;
            stUnit = "";
            Interfacetype = BlueVaryInterface.BlueUart;
            stColorPressure = "0x0000ff";
            stColorAbsHum = "0x00ff00";
            stColorRelHum = "0xff0000";
            stColorTemperature = "0xffff00";
            iBaudrate232 = 0;
            iBaudrate485 = 0;
            iBaudrate485new = 0;
            iBaudrate485old = 0;
            iParity485 = 0;
            iParity485new = 0;
            iParity485old = 0;
            flHumidityAbs = float.NaN;
            flHumidityRel = float.NaN;
            flPressure = float.NaN;
            flPressureOffset = 0;
            flTemperature = float.NaN;
            bRefreshAll = true;
            stSerial = "";
            iID = 0;
            State = BlueInOneModbusStates.OK;
            iBaudrate485Master = 0;
            iCycle = 0;
            iParity485Master = 0;
            iID485Master  = 0;
            iAddressID = 0;
            iConfigID = 0;
            iAddressResult = 0;
            iConfigResult = 0;
            iAddressName = 0;
            iConfigName = 0;
            iAddressUnit = 0;
            iConfigUnit = 0;
            iAddressWorkingHrs = 0;
            iConfigWorkingHrs = 0;
            iAddressStatus = 0;
            iConfigStatus = 0;
            iAddressPressure = 0;
            iConfigPressure = 0;
            iAddressHumidity = 0;
            iConfigHumidity = 0;
            iOperationHours = 0;
            iLastFactoryVisit = 0;
            stSensorName = "";
            stSWVersion = "";
            stRalberio = "";
            iRetrycounter = 0;
            iSensorState = 0;
        }

        private nint handle;
        private bool disposed = false;
        /// <summary>
        /// Disposed only on the explicit Dispose path, never from the finalizer.
        /// </summary>
        private readonly Component component = new Component();

        /// <summary>
        /// Runs the managed and unmanaged steps, then SuppressFinalize stops the finalizer from
        /// repeating the handle step.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            // Once disposed is set, every further call does nothing.
            if (!disposed)
            {
                // Only on explicit Dispose: sets the string fields to null and disposes component,
                // a step the finalizer skips because other managed objects may already have been
                // finalized.
                if (disposing)
                {
                    // Release managed resources
                    stFermenter = null;
                    stName = null;
                    stUnit = null;
                    stColorPressure = null;
                    stColorAbsHum = null;
                    stColorRelHum = null;
                    stColorTemperature = null;
                    stSerial = null;
                    stSensorName = null;
                    stRalberio = null;
                    stSWVersion = null;
                    component.Dispose();
                }
                // Release unmanaged resources.
                CloseHandle(handle);
                handle = IntPtr.Zero;

                disposed = true;
            }
        }
        /// <summary>
        /// Runs only if Dispose was never called, and then does only the handle step.
        /// </summary>
        ~BlueVaryController()
        {
            Dispose(false);
        }

        /// <summary>
        /// An instance method that never uses this: it copies fields of Input onto the existing
        /// Output, which is passed by ref but not replaced, so it must be non-null. Strings are
        /// shared references, while numbers and enums are copied by value.
        /// </summary>
        public void Clone(BlueVaryController Input, ref BlueVaryController Output)
        {
            Output.stPort = Input.stPort;
            Output.ComLineNumber = Input.ComLineNumber;
            Output.iPrefID = Input.iPrefID;
            Output.iModbusID = Input.iModbusID;
            Output.iPort = Input.iPort;
            Output.TCPModState = Input.TCPModState;
            Output.RTUModState = Input.RTUModState;
            Output.stName = Input.stName;
            Output.stFermenter = Input.stFermenter;
            Output.Sensortype = Input.Sensortype;
            Output.flMaximum = Input.flMaximum;
            Output.flMinimum = Input.flMinimum;
            Output.stUnit = Input.stUnit;
            Output.Interfacetype = Input.Interfacetype;
            Output.stColorPressure = Input.stColorPressure;
            Output.stColorAbsHum = Input.stColorAbsHum;
            Output.stColorRelHum = Input.stColorRelHum;
            Output.stColorTemperature = Input.stColorTemperature;
            Output.iBaudrate232 = Input.iBaudrate232;
            Output.iBaudrate485 = Input.iBaudrate485;
            Output.iBaudrate485new = Input.iBaudrate485new;
            Output.iBaudrate485old = Input.iBaudrate485old;
            Output.iParity485 = Input.iParity485;
            Output.iParity485new = Input.iParity485new;
            Output.iParity485old = Input.iParity485old;
            Output.flHumidityAbs = Input.flHumidityAbs;
            Output.flHumidityRel = Input.flHumidityRel;
            Output.flPressure = Input.flPressure;
            Output.flPressureOffset = Input.flPressureOffset;
            Output.flTemperature = Input.flTemperature;
            Output.bRefreshAll = Input.bRefreshAll;
            Output.stSerial = Input.stSerial;
            Output.iID = Input.iID;
            Output.State = Input.State;
            Output.iBaudrate485Master = Input.iBaudrate485Master;
            Output.iCycle = Input.iCycle;
            Output.iID485Master = Input.iID485Master;
            Output.iParity485Master = Input.iParity485Master;
            Output.iAddressID = Input.iAddressID;
            Output.iConfigID = Input.iConfigID;
            Output.iAddressResult = Input.iAddressResult;
            Output.iConfigResult = Input.iConfigResult;
            Output.iAddressName = Input.iAddressName;
            Output.iConfigName = Input.iConfigName;
            Output.iAddressUnit = Input.iAddressUnit;
            Output.iConfigUnit = Input.iConfigUnit;
            Output.iAddressWorkingHrs = Input.iAddressWorkingHrs;
            Output.iConfigWorkingHrs = Input.iConfigWorkingHrs;
            Output.iAddressStatus = Input.iAddressStatus;
            Output.iConfigStatus = Input.iConfigStatus;
            Output.iAddressPressure = Input.iAddressPressure;
            Output.iConfigPressure = Input.iConfigPressure;
            Output.iAddressHumidity = Input.iAddressHumidity;
            Output.iConfigHumidity = Input.iConfigHumidity;
            Output.iOperationHours = Input.iOperationHours;
            Output.stSensorName = Input.stSensorName;
            Output.stSWVersion = Input.stSWVersion;
            Output.stRalberio = Input.stRalberio;
            Output.iRetrycounter = Input.iRetrycounter;
            Output.iSensorState = Input.iSensorState;
        }
    } // BlueVaryController
} // VeldaDor
