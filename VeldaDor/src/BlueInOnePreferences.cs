using System;
using System.Windows;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Newtonsoft.Json;


namespace VeldaDor
{
    /// <summary>
    /// Class for BlueInOne-Preferences
    /// </summary>
    public class BlueInOnePreferences : IDisposable, IComLine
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
        /// Modbus-address
        /// </summary>
        public int iModbusID;

        /// <summary>
        /// Comport
        /// </summary>
        public string ComPort
        {
            // Read-only view of stPort, for the IComLine interface; it is set through stPort.
            get { return stPort; }
        }

        /// <summary>
        /// Com line number
        /// </summary>
        public int ComLineNumber { get; set; }

        /// <summary>
        /// Starts as Error until a state has been read.
        /// </summary>
        public BlueInOneModbusStates ModState;

        /// <summary>
        /// Comport-String
        /// </summary>
        public string stPort;

        /// <summary>
        /// Sensor name
        /// </summary>
        public string stName;

        /// <summary>
        /// ID of sensor
        /// </summary>
        public int iPrefID;

        /// <summary>
        /// Assigned fermenter
        /// </summary>
        public string stFermenter;

        /// <summary>
        /// Sensortype for return value calculation at Logging
        /// </summary>
        public Sensortype Sensortype;

        /// <summary>
        /// Minimum value for analog output corresponding to 0% or 4mA
        /// </summary>
        public float flMinimum;

        /// <summary>
        /// Maximum value for analog output corresponding to 100% or 20mA
        /// </summary>
        public float flMaximum;

        /// <summary>
        /// Unit for minimum and maximum value
        /// </summary>
        public string stUnit;

        /// <summary>
        /// Constructor
        /// </summary>
        public BlueInOnePreferences()
        {
            // Every string starts empty rather than null, so name comparisons such as the
            // free-slot search see "" on a new object.
            stPort = "";
            iModbusID = 0;
            iPrefID = 0;
            ModState = BlueInOneModbusStates.Error;
            stName = "";
            stFermenter = "";
            // New preferences default to the Ingas sensor type, and to a range of zero to zero.
            Sensortype = Sensortype.Ingas;
            flMaximum = 0.0f;
            flMinimum = 0.0f;
            stUnit = "";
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
                    stFermenter = null;
                    // After Dispose, these strings are null; stPort is not cleared.
                    stName = null;
                    stUnit = null;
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
        ~BlueInOnePreferences()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Clone (copy) an BlueInOnePreferences-Structure into an other one
        /// </summary>
        /// <param name="Input">Input BlueInOnePreferences-Structure</param>
        /// <param name="Output">Output BlueInOnePreferences-Structure</param>
        public void Clone(BlueInOnePreferences Input, ref BlueInOnePreferences Output)
        {
            // This is an instance method, but it reads only Input and writes only Output, never
            // the object it is called on.
            Output.stPort = Input.stPort;
            Output.ComLineNumber = Input.ComLineNumber;
            Output.iPrefID = Input.iPrefID;
            Output.iModbusID = Input.iModbusID;
            // ModState is copied here, but BlueInOneConfig does not carry it, so it returns to
            // Error after saving and loading.
            Output.ModState = Input.ModState;
            Output.stName = Input.stName;
            Output.stFermenter = Input.stFermenter;
            Output.Sensortype = Input.Sensortype;
            Output.flMaximum = Input.flMaximum;
            Output.flMinimum = Input.flMinimum;
            Output.stUnit = Input.stUnit;
        }
    }
}
