using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Newtonsoft.Json;


namespace VeldaDor
{
    /// <summary>
    /// Class for BlueInOne-Data
    /// </summary>
    public class BlueInOneData : IDisposable
    {
        /// <summary>
        /// Handle for disposing
        /// </summary>
        private IntPtr handle;

        /// <summary>
        /// For IDispose-Pattern
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Retry counter for communication
        /// </summary>
        public int iRetrycounter;

        /// <summary>
        /// Start time of communication process
        /// </summary>
        public DateTime StartTime;

        /// <summary>
        /// Do a 1 point calibration flag
        /// </summary>
        public int iDo1Point;

        /// <summary>
        /// Use software integrated pressure sensor flag
        /// </summary>
        public int iPressureSource;

        /// <summary>
        /// Selected 232-baudrate
        /// </summary>
        public int iBaudrate232;

        /// <summary>
        /// Selcted 485-baudrate
        /// </summary>
        public int iBaudrate485;

        /// <summary>
        /// New 485-Baudrate
        /// </summary>
        public int iBaudrate485new;

        /// <summary>
        /// old 485-Baudrate
        /// </summary>
        public int iBaudrate485old;

        /// <summary>
        /// Actual 485-parity
        /// </summary>
        public int iParity485;

        /// <summary>
        /// New 485-parity
        /// </summary>
        public int iParity485new;

        /// <summary>
        /// Old 485-parity
        /// </summary>
        public int iParity485old;

        /// <summary>
        /// Actual buffer size
        /// </summary>
        public int iBufferSize;

        /// <summary>
        /// New buffer size
        /// </summary>
        public int iBufferSize_new;

        /// <summary>
        /// Modbus address
        /// </summary>
        public int iModbusAddres;

        /// <summary>
        /// New modbus address
        /// </summary>
        public int iModbusAddresnew;

        /// <summary>
        /// Old modbus address
        /// </summary>
        public int iModbusAddresold;

        /// <summary>
        /// Reset flag
        /// </summary>
        public bool bReset;

        /// <summary>
        /// Fast heat up flag
        /// </summary>
        public int iFastHeatup;

        /// <summary>
        /// Digital output mode
        /// </summary>
        public int iRelay;

        /// <summary>
        /// Extended modbus flag (beta!!)
        /// </summary>
        public int iModbusExtended;            //BETA!!!

        /// <summary>
        /// New extended modbus flag (beta!!)
        /// </summary>
        public int iModbusExtendednew;         //BETA!!

        /// <summary>
        /// Interne ID of device
        /// </summary>
        public int iSensorID;

        /// <summary>
        /// Serial number of device
        /// </summary>
        public String stSerialNumber;

        /// <summary>
        /// State of operating system
        /// </summary>
        public int iState;

        /// <summary>
        /// Operating hours
        /// </summary>
        public int iOperationHours;

        /// <summary>
        /// Last factory visit
        /// </summary>
        public int iLastFactoryVisit;

        /// <summary>
        /// Device name
        /// </summary>
        public string stSensorName;

        /// <summary>
        /// Class for storing information about associated channels (two channel device!, also accessing other channel information)
        /// </summary>
        public Channel[] BlueChannel;

        /// <summary>
        /// Absolute humidity
        /// </summary>
        public float flHumidityAbs;

        /// <summary>
        /// Color of absolute humidity channel
        /// </summary>
        public string stColHumAbs;

        /// <summary>
        /// Relative humidity
        /// </summary>
        public float flHumidityRel;

        /// <summary>
        /// Color of relative humidity channel
        /// </summary>
        public string stColHumRel;

        /// <summary>
        /// Measured pressure
        /// </summary>
        public float flPressure;

        /// <summary>
        /// Color of pressure channel
        /// </summary>
        public string stColPressure;

        /// <summary>
        /// Pressure offset
        /// </summary>
        public float flPressureOffset;

        /// <summary>
        /// Actual temperature
        /// </summary>
        public float flTemperature;

        /// <summary>
        /// Color of temperature channel
        /// </summary>
        public String stColTemperature;

        /// <summary>
        /// CO2 reading for special unit
        /// </summary>
        public float flSpecialCO2;

        /// <summary>
        /// O2 reading for special unit
        /// </summary>
        public float flSpecialO2;

        /// <summary>
        /// Absolute humidity reading for special unit
        /// </summary>
        public float flSpecialAbsHum;

        /// <summary>
        /// Relative humidity reading for special unit
        /// </summary>
        public float flSpecialRelHum;

        /// <summary>
        /// Pressure reading for special unit
        /// </summary>
        public float flSpecialPressure;

        /// <summary>
        /// Temperature reading for special unit
        /// </summary>
        public float flSpecialTemperature;

        /// <summary>
        /// New data was available flag
        /// </summary>
        public bool bNewData;

        /// <summary>
        /// Refresh all information flag
        /// </summary>
        public bool bRefreshAll;

        /// <summary>
        /// Do one point cal of all channels flag
        /// </summary>
        public bool bDo1Pt;

        /// <summary>
        /// Flag for enabling relative humidity channel
        /// </summary>
        public bool bEnableRelative;

        /// <summary>
        /// Flag for enabled relative humidity channel
        /// </summary>
        public bool bRelativeEnabled;

        /// <summary>
        /// Devices production date
        /// </summary>
        public string stProductionDate;

        /// <summary>
        /// Internal measurement counter
        /// </summary>
        public int iMeasureCounter;

        /// <summary>
        /// Internal measurement pointer
        /// </summary>
        public int iMeasurePointer;

        /// <summary>
        /// Array for software keys, S-type controllers can have 5 Software keys
        /// </summary>
        /// <remarks>
        /// SK1=pressure sensor<br/>
        /// SK2=relative humidity<br/>
        /// SK3=EtOH concentration<br/>
        /// SK4=spare<br/>
        /// SK5=spare
        /// </remarks>
        public keyelement[] Softwarekeys;

        /// <summary>
        /// Decrypted key in case it is e.g. in English written down
        /// </summary>
        public string stDecryptedKey;

        /// <summary>
        /// Closehandle from Win32-DLL for dispose function
        /// </summary>
    [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);

        /// <summary>
        /// Private-Member for dispose()-stuff
        /// </summary>
        private readonly Component component = new Component();

        /// <summary>
        /// Constructor
        /// </summary>
        public BlueInOneData()
        {
            // Every field gets an explicit start value; bRefreshAll alone starts as true, so a new
            // object begins by asking for a full refresh.
            bEnableRelative = false;
            bRelativeEnabled = false;
            iRetrycounter = 0;
            iDo1Point = 0;
            // The start time is the moment of construction, not the start of any communication.
            StartTime = DateTime.Now;
            iPressureSource = 0;
            iBaudrate232 = 0;
            iBaudrate485 = 0;
            iBaudrate485new = 0;
            iBaudrate485old = 0;
            iParity485 = 0;
            iParity485new = 0;
            iParity485old = 0;
            iBufferSize = 0;
            iBufferSize_new = 0;
            iModbusAddres = 0;
            iModbusAddresnew = 0;
            iModbusAddresold = 0;
            bReset = false;
            iFastHeatup = 0;
            iRelay = 0;
            iModbusExtended = 0;
            iModbusExtendednew = 0;
            iSensorID = 0;
            // The serial number and device name start as "0" and "none", not as empty strings.
            stSerialNumber = "0";
            iState = 0;
            iOperationHours = 0;
            iLastFactoryVisit = 0;
            stSensorName = "none";
            // There are three channel slots even though the device is described as two-channel;
            // Clone and the constructor rely on all three existing.
            BlueChannel = new Channel[3];
            BlueChannel[0] = new Channel();
            BlueChannel[1] = new Channel();
            BlueChannel[2] = new Channel();
            // Default display colors are hex RGB strings prefixed with "0x";
            // BlueInOne(BlueInOneConfig) overwrites the ones for channels 0 and 1 and the four
            // measurement colors.
            BlueChannel[0].stColor = "0x0066ff";
            BlueChannel[1].stColor = "0x00ff00";
            BlueChannel[2].stColor = "0xff0000";
            flHumidityAbs = 0.0f;
            flHumidityRel = 0.0f;
            flPressure = 0.0f;
            flTemperature = 0.0f;
            flSpecialCO2 = 0.0f;
            flSpecialO2 = 0.0f;
            flSpecialAbsHum = 0.0f;
            flSpecialRelHum = 0.0f;
            flSpecialPressure = 0.0f;
            flSpecialTemperature = 0.0f;
            flPressureOffset = 0.0f;
            bNewData = false;
            bRefreshAll = true;
            bDo1Pt = false;
            stProductionDate = "";
            iMeasureCounter = 0;
            iMeasurePointer = 0;
            // Exactly five software keys, matching the SK1 to SK5 slots listed on Softwarekeys;
            // Clone copies all five by fixed index.
            Softwarekeys = new keyelement[5];
            for (int i = 0; i < 5; i++)
            {
                Softwarekeys[i] = new keyelement();
            }
            stDecryptedKey = "";
            stColHumAbs = "0x00ffff";
            stColHumRel = "0x6600cc";
            stColPressure = "0xffcc00";
            stColTemperature = "0xcc33ff";
        }

        /// <summary>
        /// Dispose-Pattern from
        /// http://msdn.microsoft.com/en-us/library/system.idisposable.aspx
        /// example 2
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose-Pattern from
        /// http://msdn.microsoft.com/en-us/library/system.idisposable.aspx
        /// example 2
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    stColHumAbs = null;
                    // Strings are set to null here, so code that reads them after Dispose has to
                    // cope with null.
                    stColHumRel = null;
                    stColPressure = null;
                    stColTemperature = null;
                    stDecryptedKey = null;
                    stProductionDate = null;
                    stSensorName = null;
                    stSerialNumber = null;
                    // Component-Stuff
                    component.Dispose();
                }

                // Release unmanaged resources. If disposing is false,
                // only the following code is executed.
                CloseHandle(handle);
                // Cleared after the close so that a later call cannot reach the same handle value
                // again.
                handle = IntPtr.Zero;

                // Note disposing has been done.
                disposed = true;

            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~BlueInOneData()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Clones all vars of one class into an other (copies values from input to output)
        /// </summary>
        /// <param name="Input">Input of type BlueInOne-Data</param>
        /// <param name="Output">Output of type BlueInOne-Data</param>
        public static void Clone(BlueInOneData Input, ref BlueInOneData Output)
        {
            // Output must already be fully built, with three channels and five software keys,
            // because the nested parts are copied into its existing objects rather than replaced.
            Output.bEnableRelative = Input.bEnableRelative;
            Output.bRelativeEnabled = Input.bRelativeEnabled;
            Output.iRetrycounter = Input.iRetrycounter;
            Output.iDo1Point = Input.iDo1Point;
            Output.StartTime = Input.StartTime;
            Output.iPressureSource = Input.iPressureSource;
            Output.iBaudrate232 = Input.iBaudrate232;
            Output.iBaudrate485 = Input.iBaudrate485;
            Output.iBaudrate485new = Input.iBaudrate485new;
            Output.iBaudrate485old = Input.iBaudrate485old;
            Output.iParity485 = Input.iParity485;
            Output.iParity485new = Input.iParity485new;
            Output.iParity485old = Input.iParity485old;
            Output.iBufferSize = Input.iBufferSize;
            Output.iBufferSize_new = Input.iBufferSize_new;
            Output.iModbusAddres = Input.iModbusAddres;
            Output.iModbusAddresnew = Input.iModbusAddresnew;
            Output.iModbusAddresold = Input.iModbusAddresold;
            Output.bReset = Input.bReset;
            Output.iFastHeatup = Input.iFastHeatup;
            Output.iRelay = Input.iRelay;
            Output.iModbusExtended = Input.iModbusExtended;
            Output.iModbusExtendednew = Input.iModbusExtendednew;
            Output.iSensorID = Input.iSensorID;
            // Strings are copied by reference; since strings are immutable, this still leaves the
            // two objects independent.
            Output.stSerialNumber = Input.stSerialNumber;
            Output.iState = Input.iState;
            Output.iOperationHours = Input.iOperationHours;
            Output.iLastFactoryVisit = Input.iLastFactoryVisit;
            Output.stSensorName = Input.stSensorName;
            // Each channel is copied field by field into the channel already held by Output, so
            // Output keeps its own Channel instances.
            Channel.Clone(Input.BlueChannel[0], ref Output.BlueChannel[0]);
            Channel.Clone(Input.BlueChannel[1], ref Output.BlueChannel[1]);
            Channel.Clone(Input.BlueChannel[2], ref Output.BlueChannel[2]);
            Output.flHumidityAbs = Input.flHumidityAbs;
            Output.flHumidityRel = Input.flHumidityRel;
            Output.flPressure = Input.flPressure;
            Output.flTemperature = Input.flTemperature;
            Output.flSpecialCO2 = Input.flSpecialCO2;
            Output.flSpecialO2 = Input.flSpecialO2;
            Output.flSpecialAbsHum = Input.flSpecialAbsHum;
            Output.flSpecialRelHum = Input.flSpecialRelHum;
            Output.flSpecialPressure = Input.flSpecialPressure;
            Output.flSpecialTemperature = Input.flSpecialTemperature;
            Output.flPressureOffset = Input.flPressureOffset;
            Output.bNewData = Input.bNewData;
            Output.bRefreshAll = Input.bRefreshAll;
            Output.bDo1Pt = Input.bDo1Pt;
            Output.stProductionDate = Input.stProductionDate;
            Output.iMeasureCounter = Input.iMeasureCounter;
            Output.iMeasurePointer = Input.iMeasurePointer;
            for (int i = 0; i < 5; i++)
            {
                // The count is fixed at 5; both arrays must hold at least five non-null entries.
                keyelement.Clone(Input.Softwarekeys[i], ref Output.Softwarekeys[i]);
            }
            Output.stDecryptedKey = Input.stDecryptedKey;
            Output.stColHumAbs = Input.stColHumAbs;
            Output.stColHumRel = Input.stColHumRel;
            Output.stColPressure = Input.stColPressure;
            Output.stColTemperature = Input.stColTemperature;
        }

    }

}
