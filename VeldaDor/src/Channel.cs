using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace VeldaDor
{
    /// <summary>
    /// Class for BlueInOne-Channels
    /// </summary>
    public class Channel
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
        /// Closehandle from Win32-DLL for dispose function
        /// </summary>
        [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);

        /// <summary>
        /// Private-Member for dispose()-stuff
        /// </summary>
        private readonly Component component = new Component();


        /// <summary>
        /// BlueInOne 1-Point correction value
        /// </summary>
        public float fl1PtKorr;

        /// <summary>
        /// BlueInOne 2-Points correction value
        /// </summary>
        public float fl2PtKorr;

        /// <summary>
        /// BlueInOne 2-Point calibration value
        /// </summary>
        public float fl2PointCalibValue;          // 2-point-value

        /// <summary>
        /// New BlueInOne 2-Point calibration value
        /// </summary>
        public float fl2PointCalibValue_new;      // 2-point-value new

        /// <summary>
        /// BlueInOne EvteRex analog output value
        /// </summary>
        public float flAnalogOut;                 // Analog output value

        /// <summary>
        /// Do 2-Pt-Calibration flag
        /// </summary>
        public bool bDo2Point;                      // Preparation of 2-point-calibration

        /// <summary>
        /// BlueInOne main value, concentration value of gas
        /// </summary>
        public float flSignalResult;              // Main-value, concentration result

        /// <summary>
        /// BlueInOne analog output lower limit, 4mA, 0%
        /// </summary>
        public float flAnalogLowerLimit;          // Analog output: lower limit

        /// <summary>
        /// BlueInOne analog output upper limit, 20mA, 100%
        /// </summary>
        public float flAnalogUpperLimit;          // Analog output: upper limit

        /// <summary>
        /// BlueInOne analog output slope
        /// </summary>
        public float flAnalogSlope;               // Analog output slope

        /// <summary>
        /// BlueInOne analog output offset
        /// </summary>
        public float flAnalogOffset;              // Analog output offset

        /// <summary>
        /// BlueInOne analog output reference value of first calibration, needed for 2-Pt-cal
        /// </summary>
        public float flValueFirstCalib;           // Reference of first calibration

        /// <summary>
        /// BlueInOne Sensorsignal in percentage
        /// </summary>
        public float flSignalRealative;           // Sensor-signal in percent

        /// <summary>
        /// BluoInOne last 1Pt-calibration
        /// </summary>
        public int iLast1PtCalib;

        /// <summary>
        /// BlueInOne last two automatic 1Pt-calibration days
        /// </summary>
        /// <remarks>
        /// 2 euqals 24h difference from now, 1 equals automatic 2-days intervall, 0 equals ok in first 24h
        /// </remarks>
        public int i1PtCalibCounter;

        /// <summary>
        /// BlueInOne last 2Pt-calibration
        /// </summary>
        public int iLast2PtCalib;

        /// <summary>
        /// BlueInOne last two automatic 2Pt-calibration days
        /// </summary>
        /// <remarks>
        /// 2 euqals 24h difference from now, 1 equals automatic 2-days intervall, 0 equals ok in first 24h
        /// </remarks>
        public int i2PtCalibCounter;

        /// <summary>
        /// BlueInOne gas string
        /// </summary>
        public string stGas;                    // PreTrans: stGas

        /// <summary>
        /// BlueInOne person who last performed callibration
        /// </summary>
        public string stWorker;                 // PreTrans: stWorker

        /// <summary>
        /// BlueInOne value of calibration cylinder
        /// </summary>
        public float flKKorr;

        /// <summary>
        /// BlueInOne last calibration date and time
        /// </summary>
        public string stCalibDate;              // PreTrans: stCalibDate

        /// <summary>
        /// Color of channel
        /// </summary>
        public string stColor;

        /// <summary>
        /// Constructor
        /// </summary>
        public Channel()
        {
            // All numbers start at zero and all strings empty, including stColor; BlueInOneData
            // sets the actual channel colors after it creates the channels.
            fl1PtKorr = 0.0f;
            fl2PtKorr = 0.0f;
            fl2PointCalibValue = 0.0f;
            fl2PointCalibValue_new = 0.0f;
            flAnalogOut = 0.0f;
            bDo2Point = false;
            flSignalResult = 0.0f;
            flAnalogLowerLimit = 0.0f;
            flAnalogUpperLimit = 0.0f;
            flAnalogSlope = 0.0f;
            flAnalogOffset = 0.0f;
            flValueFirstCalib = 0.0f;
            flSignalRealative = 0.0f;
            iLast1PtCalib = 0;
            i1PtCalibCounter = 0;
            iLast2PtCalib = 0;
            i2PtCalibCounter = 0;
            stGas = "";
            stWorker = "";
            flKKorr = 0.0f;
            stCalibDate = "";
            stColor = "";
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
                    stGas = null;
                    // After Dispose these strings are null, so readers must cope with null.
                    stWorker = null;
                    stCalibDate = null;
                    stColor = null;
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
        ~Channel()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Clones all vars of BlueInOne-Channel-struct into new BlueInOne-Channel-struct
        /// </summary>
        /// <param name="Input">Input BlueInOne-Channel-struct</param>
        /// <param name="Output">Output BlueInOne-Channel-struct</param>
        public static void Clone(Channel Input, ref Channel Output)
        {
            // Every field is copied, including values still to be written (the "_new" field) and
            // the bDo2Point flag, so Output also inherits any pending calibration request.
            Output.fl1PtKorr = Input.fl1PtKorr;
            Output.fl2PtKorr = Input.fl2PtKorr;
            Output.fl2PointCalibValue = Input.fl2PointCalibValue;
            Output.fl2PointCalibValue_new = Input.fl2PointCalibValue_new;
            Output.flAnalogOut = Input.flAnalogOut;
            Output.bDo2Point = Input.bDo2Point;
            Output.flSignalResult = Input.flSignalResult;
            Output.flAnalogLowerLimit = Input.flAnalogLowerLimit;
            Output.flAnalogUpperLimit = Input.flAnalogUpperLimit;
            Output.flAnalogSlope = Input.flAnalogSlope;
            Output.flAnalogOffset = Input.flAnalogOffset;
            Output.flValueFirstCalib = Input.flValueFirstCalib;
            Output.flSignalRealative = Input.flSignalRealative;
            Output.iLast1PtCalib = Input.iLast1PtCalib;
            Output.i1PtCalibCounter = Input.i1PtCalibCounter;
            Output.iLast2PtCalib = Input.iLast2PtCalib;
            Output.i2PtCalibCounter = Input.i2PtCalibCounter;
            // Strings are shared by reference; because strings are immutable, the copies stay
            // independent.
            Output.stGas = Input.stGas;
            Output.stWorker = Input.stWorker;
            Output.flKKorr = Input.flKKorr;
            Output.stCalibDate = Input.stCalibDate;
            Output.stColor = Input.stColor;
        }

    }
}
