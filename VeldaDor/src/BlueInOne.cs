using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;
using System.Runtime.InteropServices;
using MessageBox = System.Windows.MessageBox;
using System.Windows;
using Newtonsoft.Json;


namespace VeldaDor
{
    /// <summary>
    /// Class for handling Master Datas and Options for EvteRex sensornames
    /// </summary>
    public class BlueInOne : IDisposable, ISerializableConfig
    {
        /// <summary>
        /// Class for accessing Preferences of EvteRex-Sensors
        /// </summary>
        public BlueInOnePreferences Preferences;

        /// <summary>
        /// Class for accessing measured data of EvteRex-Sensors
        /// </summary>
        public BlueInOneData Data;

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
        /// Constructor
        /// </summary>
        public BlueInOne()
        {
            Initialize();
        }

        /// <summary>
        /// Builds a sensor from a saved configuration: defaults are created first and then
        /// overwritten, so any field the configuration does not carry keeps its constructor
        /// default.
        /// </summary>
        public BlueInOne(BlueInOneConfig blueInOneConfiguration)
        {
            // Must run before the assignments below, because Preferences and Data are null until
            // Initialize creates them.
            Initialize();
            Preferences.stPort = blueInOneConfiguration.ComPort;
            Preferences.ComLineNumber = blueInOneConfiguration.ComLineNumber;
            Preferences.iModbusID = blueInOneConfiguration.ModbusId;
            Preferences.stName = blueInOneConfiguration.Name;
            Preferences.stFermenter = blueInOneConfiguration.Fermenter;
            Preferences.iPrefID = blueInOneConfiguration.Id;
            Preferences.Sensortype = blueInOneConfiguration.Sensortype;
            Preferences.stUnit = blueInOneConfiguration.Unit;
            Preferences.flMinimum = blueInOneConfiguration.MinValue;
            Preferences.flMaximum = blueInOneConfiguration.MaxValue;
            // Only channels 0 and 1 take a color from the configuration; channel 2 keeps its
            // constructor default color.
            Data.BlueChannel[0].stColor = blueInOneConfiguration.ColorChannel0;
            Data.BlueChannel[1].stColor = blueInOneConfiguration.ColorChannel1;
            Data.stColHumAbs = blueInOneConfiguration.ColorAbsoluteHumidity;
            Data.stColHumRel = blueInOneConfiguration.ColorRelativeHumidity;
            Data.stColTemperature = blueInOneConfiguration.ColorTemperature;
            Data.stColPressure = blueInOneConfiguration.ColorPressure;
        }

        /// <summary>
        /// Shared by both constructors so that Preferences and Data always exist, including the
        /// three channels and five software keys that Data creates.
        /// </summary>
        private void Initialize()
        {
            Preferences = new BlueInOnePreferences();
            Data = new BlueInOneData();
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
                    this.Preferences.Dispose();
                    // Data is disposed after Preferences; the strings it nulls out can no longer
                    // be read through this object after Dispose.
                    this.Data.Dispose();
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
        ~BlueInOne()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        /// <summary>
        /// Clones all vars of given class into new one
        /// </summary>
        /// <param name="Input">Input BlueInOne-Class</param>
        /// <param name="Output">Output BlueInOne-Class</param>
        public static void Clone(BlueInOne Input, ref BlueInOne Output)
        {
            // Preferences
            Input.Preferences.Clone(Input.Preferences, ref Output.Preferences);
            // Dump
            BlueInOneData.Clone(Input.Data, ref Output.Data);
        }

        /// <summary>
        /// Searches for BlueInOne-Structures in given structure
        /// </summary>
        /// <param name="Sensordata">Structure which should be searched in</param>
        /// <param name="iNoOfSensors">Sensor number</param>
        /// <param name="stName">Sensor name as string</param>
        /// <returns>Returns integer</returns>
        public static int SearchBlueInOne(BlueInOne[] Sensordata, int iNoOfSensors, string stName)
        {
            // Returns the last matching index, not the first, because the loop keeps going after a
            // hit; -1 means no match among the first iNoOfSensors entries.
            int iRetVal = -1;

            // iNoOfSensors must not exceed Sensordata.Length, and each entry and its Preferences
            // must be non-null, otherwise the loop throws.
            for (int i = 0; i < iNoOfSensors; i++)
            {
                // Comparison is ordinal and case-sensitive; a null stName matches only an entry
                // whose name is also null.
                if (Sensordata[i].Preferences.stName == stName)
                {
                    iRetVal = i;
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Searches for free BlueInOne-structure in given structure
        /// </summary>
        /// <param name="Sensordata">Structure should be searched</param>
        /// <param name="iNoOfSensors">Sensor number</param>
        /// <returns>Returns integer</returns>
        public static int GetFreeBlueInOne(BlueInOne[] Sensordata, int iNoOfSensors)
        {
            // Returns -1 when no entry in the range has an empty name.
            int iRetVal = -1;

            // The loop counts down and keeps overwriting the result, so the lowest free index
            // wins. Example: with 4 sensors and entries 1 and
            // 3 free, the result is 1.
            for (int i = iNoOfSensors - 1; i >= 0; i--)
            {
                // A name that is null rather than the empty string is not counted as free.
                if (Sensordata[i].Preferences.stName == "")
                {
                    iRetVal = i;
                }
            }

            return iRetVal;
        }

        /// <summary>
        /// Produces a new serializable snapshot of the current settings; later changes to this
        /// sensor are not reflected in the returned object.
        /// </summary>
        public SerializedConfig GetConfig()
        {
            return new BlueInOneConfig(this);
        }

    }

    /// <summary>
    /// Class for BlueInOne Config as serializable class
    /// </summary>
    public class BlueInOneConfig : SerializedConfig, IComLine
    {
        /// <summary>
        /// Copmort 
        /// </summary>
        public string ComPort { get; set; } = string.Empty;

        /// <summary>
        /// Comline number
        /// </summary>
        public int ComLineNumber { get; set; }

        /// <summary>
        /// Modbus address
        /// </summary>
        public int ModbusId { get; set; }

        /// <summary>
        /// Sensor name
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// ID of sensor
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Assigned fermenter name
        /// </summary>
        public string Fermenter { get; set; } = string.Empty;

        /// <summary>
        /// Sensortype for return value calculation at Logging
        /// </summary>
        public Sensortype Sensortype { get; set; }

        /// <summary>
        /// Analog output upper limit
        /// </summary>
        public float MaxValue { get; set; }

        /// <summary>
        /// Analog output lower limit
        /// </summary>
        public float MinValue { get; set; }

        /// <summary>
        /// Measured unit
        /// </summary>
        public string Unit { get; set; } = string.Empty;

        /// <summary>
        /// Color of Channel 0
        /// </summary>
        public string ColorChannel0 { get; set; } = string.Empty;

        /// <summary>
        /// Color of channel 1
        /// </summary>
        public string ColorChannel1 { get; set; } = string.Empty;

        /// <summary>
        /// Color of absolute humitity channel
        /// </summary>
        public string ColorAbsoluteHumidity { get; set; } = string.Empty;

        /// <summary>
        /// Color of relative humidity channel
        /// </summary>
        public string ColorRelativeHumidity { get; set; } = string.Empty;

        /// <summary>
        /// Color of pressure
        /// </summary>
        public string ColorPressure { get; set; } = string.Empty;

        /// <summary>
        /// Color of temperature
        /// </summary>
        public string ColorTemperature { get; set; } = string.Empty;

        /// <summary>
        /// Parameterless constructor, so a JSON deserializer can create the object and then fill in
        /// its properties.
        /// </summary>
        public BlueInOneConfig() { }

        /// <summary>
        /// Copies the fields read back by BlueInOne(BlueInOneConfig), so that saving a sensor and
        /// loading it again restores the same settings and colors.
        /// </summary>
        public BlueInOneConfig(BlueInOne blueInOne)
        {
            ComPort = blueInOne.Preferences.stPort;
            ComLineNumber = blueInOne.Preferences.ComLineNumber;
            Name = blueInOne.Preferences.stName;
            Fermenter = blueInOne.Preferences.stFermenter;
            Unit = blueInOne.Preferences.stUnit;
            // Only channels 0 and 1 are stored; the color of channel 2 is not saved.
            ColorChannel0 = blueInOne.Data.BlueChannel[0].stColor;
            ColorChannel1 = blueInOne.Data.BlueChannel[1].stColor;
            ColorAbsoluteHumidity = blueInOne.Data.stColHumAbs;
            ColorRelativeHumidity = blueInOne.Data.stColHumRel;
            ColorPressure = blueInOne.Data.stColPressure;
            ColorTemperature = blueInOne.Data.stColTemperature;
            ModbusId = blueInOne.Preferences.iModbusID;
            Id = blueInOne.Preferences.iPrefID;
            Sensortype = blueInOne.Preferences.Sensortype;
            MaxValue = blueInOne.Preferences.flMaximum;
            MinValue = blueInOne.Preferences.flMinimum;
        }
    }
}
