using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using VeldaDor.Interfaces;
using File = System.IO.File;
using Directory = System.IO.Directory;

namespace VeldaDor
{
    /// <summary>
    /// Class which accesses all objects of compact device
    /// </summary>
    public class BlueVary : IDisposable, ISerializableConfig, VeldaDor.Interfaces.IQuickAccess
    {
        /// <summary>
        /// Object of controller
        /// </summary>
        public BlueVaryController Controller;

        /// <summary>
        /// Objects of the four channels
        /// </summary>
        public BlueVarySensor[] Sensors;

        /// <summary>
        /// Number of channels in BlueVary, constant
        /// </summary>
        public const int iSensors = 4;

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
        /// QuickAccessWindow property, window which manages operating system updates
        /// </summary>
        public IQuickAccessWindow QuickAccessWindow { get; set; }

        /// <summary>
        /// Private-Member for dispose()-stuff
        /// </summary>
        private readonly Component component = new Component();



        /// <summary>
        /// Constructor
        /// </summary>
        public BlueVary()
        {
            Initialize();
        }

        /// <summary>
        /// Builds a device from a saved configuration: the defaults from Initialize are
        /// overwritten, and fields the configuration lacks keep their defaults.
        /// </summary>
        public BlueVary(BlueVaryConfig blueVaryConfig)
        {
            // Must run first, because Controller and Sensors are null until Initialize creates
            // them.
            Initialize();
            Controller.stName = blueVaryConfig.Name;
            Controller.stPort = blueVaryConfig.ComPort;
            Controller.ComLineNumber = blueVaryConfig.ComLineNumber;
            Controller.iModbusID = blueVaryConfig.ModbusId;
            Controller.iPort = blueVaryConfig.ModbusPort;
            Controller.stFermenter = blueVaryConfig.Fermenter;
            Controller.Sensortype = blueVaryConfig.Sensortype;
            Controller.flMaximum = blueVaryConfig.MaxValue;
            Controller.flMinimum = blueVaryConfig.MinValue;
            Controller.stUnit = blueVaryConfig.Unit;
            Controller.Interfacetype = blueVaryConfig.Interface;
            Controller.stColorPressure = blueVaryConfig.ColorPressure;
            Controller.stColorAbsHum = blueVaryConfig.ColorAbsoluteHumitity;
            Controller.stColorRelHum = blueVaryConfig.ColorRelativeHumidity;
            Controller.stColorTemperature = blueVaryConfig.ColorTemperature;
            // The four indices assume that Sensors holds iSensors (4) entries.
            Sensors[0].stColValue = blueVaryConfig.ColorValue0;
            Sensors[1].stColValue = blueVaryConfig.ColorValue1;
            Sensors[2].stColValue = blueVaryConfig.ColorValue2;
            Sensors[3].stColValue = blueVaryConfig.ColorValue3;
        }

        private void Initialize()
        {
            Controller = new BlueVaryController();
            // The array length comes from iSensors, so Clone and the four color assignments rely
            // on exactly four sensor objects.
            Sensors = new BlueVarySensor[iSensors];
            for (var i = 0; i < Sensors.Length; i++)
            {
                Sensors[i] = new BlueVarySensor();
            }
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
                    this.Controller.Dispose();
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
        ~BlueVary()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Clones all class members of input to output
        /// </summary>
        /// <param name="Input">Input BlueVary-class</param>
        /// <param name="Output">Output BlueVary-class</param>
        public static void Clone(BlueVary Input, ref BlueVary Output)
        {
            // Output must already hold a Controller and four Sensors, because values are copied
            // into the existing objects.
            Input.Controller.Clone(Input.Controller, ref Output.Controller);
            for (int i = 0; i < iSensors; i++)
            {
                BlueVarySensor.Clone(Input.Sensors[i], ref Output.Sensors[i]);
            }
        }

        /// <summary>
        /// Searches for BlueVary in given globalvars-structure
        /// </summary>
        /// <param name="gv">Globalvars-class</param>
        /// <param name="stName">String of sensor name</param>
        /// <returns>[-1] for failure; [0-15] for sensor number</returns>
        public static int SearchBlueVary(Globalvars gv, string stName)
        {
            // Returns the last matching index; -1 when no name matches.
            int iRetVal = -1;

            // The count of 16 is fixed, so gv.gBlueVary must hold at least 16 non-null entries
            // with a Controller each.
            for (int i = 0; i < Globalvars.cNO_OF_BLUEVARY; i++)
            {
                if (gv.gBlueVary[i].Controller.stName == stName)
                {
                    iRetVal = i;
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Search for free BlueVary-structure, the highest free number is returned
        /// </summary>
        /// <param name="gv">Globalvars-class</param>
        /// <returns>Return integer number of sensor</returns>
        public static int GetFreeBlueVary(Globalvars gv)
        {
            // The loop counts up and keeps overwriting the result, so the highest free index wins.
            // For example, with slots 2 and 9 free, the result is 9.
            int iRetVal = -1;

            for (int i = 0; i < Globalvars.cNO_OF_BLUEVARY; i++)
            {
                // Only an empty name counts as free; a null name does not.
                if (gv.gBlueVary[i].Controller.stName == "")
                {
                    iRetVal = i;
                }
            }

            return iRetVal;
        }

        public SerializedConfig GetConfig()
        {
            return new BlueVaryConfig(this);  
        }

        /// <summary>
        /// Quick access window 
        /// </summary>
        /// <param name="gv">Globalvars-class</param>
        /// <param name="sensorName">String for sensor name</param>
        public IQuickAccessWindow GetQuickAccessWindow(ref Globalvars gv, string sensorName)
        {
            // If no sensor has this name the search returns -1, and no window is created.
            int iSensorNumber = SearchBlueVary(gv, sensorName);
            if (iSensorNumber < 0)
            {
                return (QuickAccessWindow = null);
            }
            var  window = new VeldaDor.Sensors.BlueVary.BlueVaryQuickAccess()
            {
                GV = gv,
                SensorNumber = iSensorNumber,
                Sensor = gv.gBlueVary[iSensorNumber],
                SensorName = sensorName
            };
            // The window is stored and returned only when IsAvailable is true; otherwise the
            // property is set to null and null is returned.
            return (QuickAccessWindow = window.IsAvailable == true ? window : null);
        }
    }

}
