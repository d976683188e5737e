/*
 * One input parameter of a soft sensor. Type decides how Softsensor.FillSensorvalues treats it:
 * Constant keeps dfParameter as stored, and any other type replaces it with the live value of the
 * sensor named by stSensor, or with NaN when stSensor is empty. Clone copies all five public
 * fields into an existing object, while GetConfig saves only the value, the source sensor and the
 * type.
 */
using System;

namespace VeldaDor
{
    public class SoftsensorParameter : IDisposable, ISerializableConfig
    {
        readonly System.ComponentModel.Component component = new System.ComponentModel.Component();
        private IntPtr handle;
        public string stName = "";
        public string stSensor = "";
        public float dfParameter;
        public float dfDefault;
        public Parametertype Type;
        private bool disposed = false;

        [System.Runtime.InteropServices.DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);

        public SoftsensorParameter()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // Implementation of Dispose pattern.
        private void Dispose(bool disposing)
        {
            // Repeated calls return at once, which matters because Softsensor.Dispose disposes
            // every slot it holds.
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
        ~SoftsensorParameter()
        {
            // Simply call Dispose(false).
            Dispose(false);
        }

        /// <summary>
        /// Output must already exist; it is written in place, not replaced.
        /// </summary>
        public static void Clone(SoftsensorParameter Input, ref SoftsensorParameter Output)
        {
            Output.dfDefault = Input.dfDefault;
            Output.stSensor = Input.stSensor;
            Output.dfParameter = Input.dfParameter;
            Output.stName = Input.stName;
            Output.Type = Input.Type;
        }

        public SerializedConfig GetConfig()
        {
            return new SoftsensorParameterConfig(this);
        }
    }
}
