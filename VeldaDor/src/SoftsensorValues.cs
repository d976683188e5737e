/*
 * One output value slot of a soft sensor: name, value, unit and plot colour. Softsensor.Initialize
 * sets the colour of the first 32 slots, and FillSensorvalues copies the sensor's unit into each
 * slot. Only the colour is saved through SoftsensorConfig.
 */
using System;

namespace VeldaDor
{
    public class SoftsensorValues : IDisposable
    {
        readonly System.ComponentModel.Component component = new System.ComponentModel.Component();
        private IntPtr handle;
        public String stName;
        public float dfValue;
        public String stUnit;
        public String stColValue;
        private bool disposed = false;

        [System.Runtime.InteropServices.DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);
        /// <summary>
        /// All strings start empty rather than null, so slots without a default colour hold an
        /// empty string.
        /// </summary>
        public SoftsensorValues()
        {
            stName = "";
            stUnit = "";
            stColValue = "";
            dfValue = 0;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Implementation of Dispose pattern.
        private void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                component.Dispose();
            }
            CloseHandle(handle);
            handle = IntPtr.Zero;

            disposed = true;
        }

        // Use C# destructor syntax for finalization code.
        ~SoftsensorValues()
        {
            // Simply call Dispose(false).
            Dispose(false);
        }

        /// <summary>
        /// Output must already exist; all four public fields are copied into it in place.
        /// </summary>
        public static void Clone(SoftsensorValues Input, ref SoftsensorValues Output)
        {
            Output.dfValue = Input.dfValue;
            Output.stName = Input.stName;
            Output.stUnit = Input.stUnit;
            Output.stColValue = Input.stColValue;
        }
    }
}
