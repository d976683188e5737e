/*
 * Holds the state of one sensor channel: identification, Modbus settings, values and counters
 * named for one- and two-point calibration, analog scaling, the last signal result, and display
 * settings such as fermenter, unit, range and color. The constructor gives every field a start
 * value, and the static Clone copies one instance field by field onto another. BlueVaryConfig
 * reads stColValue from each of a BlueVary's first four sensors. Dispose sets most string fields
 * to null and disposes the internal Component.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace VeldaDor
{
    public class BlueVarySensor : IDisposable
    {
        [DllImport("Kernel32")]
        private static extern bool CloseHandle(nint handle);
        public string stPort;
        public string stName;
        public int iRetrycounter;
        public int iDo1Point;
        /// <summary>
        /// Set from DateTime.Now, in local time, when the object is built; Clone copies it, so a
        /// clone carries the source's start time, not its own construction time.
        /// </summary>
        public DateTime StartTime;
        /// <summary>
        /// Buffer size, Modbus extended value and the 2-point calibration value each have a
        /// companion ending in new; all start at 0 and Clone copies both halves.
        /// </summary>
        public int iBufferSize;
        public int iBufferSize_new;
        public int iModbusAddres;
        public bool bReset;
        public int iModbusExtended;
        public int iModbusExtendednew;
        public int iSensorID;
        /// <summary>
        /// Starts as the string 0 rather than empty, unlike most other string fields.
        /// </summary>
        public string stSerialNumber;
        public int iOperationHours;
        public int iLastFactoryVisit;
        /// <summary>
        /// bDo1Pt is a bool, while iDo1Point is an int and iDo2Point a short; they start as false
        /// and 0.
        /// </summary>
        public bool bDo1Pt;
        public float fl2PointCalibValue;
        public float fl2PointCalibValue_new;
        public short iDo2Point;
        /// <summary>
        /// Starts as NaN until a result is stored, while the analog scaling fields below start at
        /// 0.
        /// </summary>
        public float flSignalResult;
        public float flAnalogLowerLimit;
        public float flAnalogUpperLimit;
        public float flAnalogSlope;
        public float flAnalogOffset;
        public float flValueFirstCalib;
        public float flSignalRealative;
        /// <summary>
        /// The last-calibration and calibration-counter fields start at -1 rather than 0.
        /// </summary>
        public int iLast1PtCalib;
        public int i1PtCalibCounter;
        public int iLast2PtCalib;
        public int i2PtCalibCounter;
        public string stGas;
        public string stWorker;
        public float fl1PtKorr;
        public float fl2PtKorr;
        public string stProductionDate;
        public float flKKorr;
        public string stCalibDate;
        public string stSWVersion;
        public string stFermenter;
        public Sensortype Sensortype;
        public float flMinimum;
        public float flMaximum;
        public string stUnit;
        /// <summary>
        /// Saved by BlueVaryConfig as the ColorValue property whose number matches this sensor's
        /// index.
        /// </summary>
        public string stColValue;
        public int iStatus;
        public int iRemainingHours;

        /// <summary>
        /// Every field gets an explicit start value here, so a new sensor never exposes null
        /// strings.
        /// </summary>
        public BlueVarySensor()
        {
            stPort = "";
            stName = "";
            fl1PtKorr = 0;
            fl2PtKorr = 0;
            fl2PointCalibValue = 0;
            fl2PointCalibValue_new = 0;
            iDo2Point = 0;
            flSignalResult = float.NaN;
            flAnalogLowerLimit = 0;
            flAnalogUpperLimit = 0;
            flAnalogSlope = 0;
            flAnalogOffset = 0;
            flValueFirstCalib = 0;
            flSignalRealative = 0;
            iLast1PtCalib = -1;
            i1PtCalibCounter = -1;
            iLast2PtCalib = -1;
            i2PtCalibCounter = -1;
            stGas = "";
            stWorker = "";
            iRetrycounter = 0;
            iDo1Point = 0;
            StartTime = DateTime.Now;
            iBufferSize = 0;
            iBufferSize_new = 0;
            iModbusAddres = 0;
            bReset = false;
            iModbusExtended = 0;
            iModbusExtendednew = 0;
            iSensorID = 0;
            stSerialNumber = "0";
            iOperationHours = 0;
            iLastFactoryVisit = 0;
            bDo1Pt = false;
            stProductionDate = "";
            flKKorr = 0;
            stCalibDate = "";
            stSWVersion = "";
            stFermenter = "";
            Sensortype = Sensortype.Ingas;
            flMaximum = 0.0F;
            flMinimum = 0.0F;
            stUnit = "";
            stColValue = "0x009900";
            iStatus = 0;
            iRemainingHours = 0;
        }

        private nint handle;
        private bool disposed = false;
        /// <summary>
        /// Disposed only on the explicit Dispose path, never from the finalizer.
        /// </summary>
        private Component component = new Component();

        /// <summary>
        /// Runs the full dispose, then SuppressFinalize stops the finalizer from repeating the
        /// handle step.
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
                if (disposing)
                {
                    // Release managed resources
                    component.Dispose();
                    stCalibDate = null;
                    stFermenter = null;
                    stGas = null;
                    stName = null;
                    stPort = null;
                    stProductionDate = null;
                    stUnit = null;
                    stColValue = null;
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
        ~BlueVarySensor()
        {
            Dispose(false);
        }

        /// <summary>
        /// Static, unlike BlueVaryController.Clone: copies each field of Input onto the existing
        /// Output, which must be non-null because the ref is never used to replace it; strings are
        /// shared references.
        /// </summary>
        public static void Clone(BlueVarySensor Input, ref BlueVarySensor Output)
        {
            Output.stPort = Input.stPort;
            Output.stName = Input.stName;
            Output.iRetrycounter = Input.iRetrycounter;
            Output.iDo1Point = Input.iDo1Point;
            Output.StartTime = Input.StartTime;
            Output.iBufferSize = Input.iBufferSize;
            Output.iBufferSize_new = Input.iBufferSize_new;
            Output.iModbusAddres = Input.iModbusAddres;
            Output.bReset = Input.bReset;
            Output.iModbusExtended = Input.iModbusExtended;
            Output.iModbusExtendednew = Input.iModbusExtendednew;
            Output.iSensorID = Input.iSensorID;
            Output.stSerialNumber = Input.stSerialNumber;
            Output.iOperationHours = Input.iOperationHours;
            Output.iLastFactoryVisit = Input.iLastFactoryVisit;
            Output.bDo1Pt = Input.bDo1Pt;
            Output.fl1PtKorr = Input.fl1PtKorr;
            Output.fl2PtKorr = Input.fl2PtKorr;
            Output.fl2PointCalibValue = Input.fl2PointCalibValue;
            Output.fl2PointCalibValue_new = Input.fl2PointCalibValue_new;
            Output.iDo2Point = Input.iDo2Point;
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
            Output.stGas = Input.stGas;
            Output.stWorker = Input.stWorker;
            Output.stProductionDate = Input.stProductionDate;
            Output.flKKorr = Input.flKKorr;
            Output.stCalibDate = Input.stCalibDate;
            Output.stSWVersion = Input.stSWVersion;
            Output.stFermenter = Input.stFermenter;
            Output.Sensortype = Input.Sensortype;
            Output.flMaximum = Input.flMaximum;
            Output.flMinimum = Input.flMinimum;
            Output.stUnit = Input.stUnit;
            Output.stColValue = Input.stColValue;
            Output.iStatus = Input.iStatus;
            Output.iRemainingHours = Input.iRemainingHours;
        }
    }

    // BlueVarySensor
}
