/*
 * Polls the RS232-attached devices that share one COM port. A caller sets gstPort, and each pass
 * walks the device tables in BlueService.globalVariables, talking only to entries whose port, as
 * resolved by GetPortFromComLine, equals gstPort and whose name is not empty. Before any I/O, each
 * device's fermenter number and sensor type are checked against the license data in
 * globalVariables, and a failing check records a license-error state instead of communicating.
 * Serial errors are logged and turned into device error states or retry counts rather than
 * rethrown, so one faulty device does not stop the pass over the others. gstPort is cleared at the
 * end of a pass, so a port must be assigned again before the next one.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ModbusService
{
    /// <summary>
    /// RS232 Thread handler
    /// </summary>
    public class RS232
    {
        #region log

        private static readonly ILog<RS232> Log = LogProvider.GetLogger().GetService<ILog<RS232>>();

        #endregion log

        #region Variables and Properties

        /// <summary>
        /// Maximum retrys for sensor
        /// </summary>
        private const int MAXRETRIES = 5;

        /// <summary>
        /// COM port name
        /// </summary>
        public string gstPort = "";

        #endregion Variables and Properties

        #region Threads

        /*=========================================================
        * RS232 Thread
        * Thread for communication with evterex sensors
        ==========================================================*/
        /// <summary>
        /// RS232 Thread
        /// </summary>
        public void BlueUartThread()
        {
            // Device groups are polled one after another on the same thread, and each helper opens
            // and closes the port for every device itself, so the port is never held by two groups
            // at once.
            Single_Thread();
            Bio232_Thread();
            Counter_Thread();
            // SierraThread clears gstPort when it finishes, so it has to remain the last call
            // here; any group polled after it would be compared against an empty port.
            SierraThread();

            gstPort = "";
        }

        /// <summary>
        /// EvteRex Single RS232 COM
        /// </summary>
        public void Single_Thread()
        {
            // Iterates over the first NO_OF_BLUESINGLE entries of gSinglesensor; entries with an
            // empty stName are skipped by the condition below.
            for (int i = 0; i < BlueService.globalVariables.NO_OF_BLUESINGLE; i++)
            {
                VeldaDor.Globalvars globalVariables = BlueService.globalVariables;
                VeldaDor.SingleSensor singleSensor = globalVariables.gSinglesensor[i];
                // Only sensors whose resolved port equals gstPort are handled by this instance;
                // sensors on other ports are left to the instance assigned to that port.
                var portFromComLine = VeldaDor.ComLineExtensions.GetPortFromComLine(singleSensor, globalVariables);
                if (portFromComLine == gstPort && singleSensor.stName != "")
                {
                    // License gate: the number Fermenternumber derives from stFermenter must not
                    // exceed gKeyState.iFermenter. For example, with iFermenter 8, a sensor whose
                    // fermenter number is 9 gets LicenseError and sees no serial traffic on this
                    // pass.
                    if (VeldaDor.License.Fermenternumber(singleSensor.stFermenter) > globalVariables.gKeyState.iFermenter)
                    {
                        /*No license for fermenternumber*/
                        singleSensor.State = VeldaDor.Blue232State.LicenseError;
                    }
                    else if (!VeldaDor.License.CheckSensorLicense(singleSensor.stFermenter, singleSensor.Sensortype, globalVariables, singleSensor.stName).Item2)
                    {
                        /*No license for this kind of sensor*/
                        singleSensor.State = VeldaDor.Blue232State.LicenseError;
                    }
                    else
                    {
                        // Communication with sensor over RS232
                        try
                        {
                            // The outer try catches failures while obtaining or configuring the
                            // port; those are only logged, without changing State or the retry
                            // counter.
                            var serial = VeldaDor.ComLineExtensions.GetSerialPort(singleSensor, globalVariables);
                            // A read that gets no data within 2000 ms throws, which lands in the
                            // inner catch and counts as one failed attempt.
                            serial.ReadTimeout = 2000;
                            try
                            {
                                // Pauses 100 ms before each open, which adds 100 ms per matching
                                // single sensor to every pass; with four such sensors on one port,
                                // that is 400 ms.
                                Task.Delay(100).Wait(100);
                                serial.Open();
                                // SingleCom performs the exchange with the sensor and receives it
                                // by ref, so it can update the sensor's readings and state.
                                VeldaDor.Blue232.SingleCom(serial, ref singleSensor);

                                serial.DiscardInBuffer();
                                serial.DiscardOutBuffer();
                                serial.Close();
                            }
                            catch (Exception exception)
                            {
                                // Any failure during open or exchange marks the sensor COMError
                                // and counts one retry. The port is then closed in its own try, so
                                // an error while closing is only logged and the loop moves on to
                                // the next sensor.
                                Log.Warning($"Error in serial communication with sensor {singleSensor.stName} on port {portFromComLine}", exception);
                                singleSensor.State = VeldaDor.Blue232State.COMError;
                                singleSensor.iRetrycounter++;

                                try
                                {
                                    serial.Close();
                                }
                                catch (Exception exception2)
                                {
                                    Log.Warning($"Error while trying to close serial port {portFromComLine}", exception2);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Log.Warning($"Error in serial communication with sensor {singleSensor.stName} on port {portFromComLine}", exception);
                        }

                        //Set Sensorerror if counterror is reached
                        if (singleSensor.iRetrycounter > MAXRETRIES)
                        {
                            // Checked after every attempt, successful or not. Once iRetrycounter
                            // exceeds MAXRETRIES, that is from a value of 6, the state is set to
                            // COMError and a warning is logged on each pass while the counter
                            // stays above 5.
                            singleSensor.State = VeldaDor.Blue232State.COMError;
                            Log.Warning($"Maximum number of retries at sensor {singleSensor.stName} on port {portFromComLine}");
                        }
                    }
                }
            }
        }

        /*Evterex/Mettler Communication RS232*/
        /// <summary>
        /// EvteRex Plus RS232 COM
        /// </summary>
        public void Bio232_Thread()
        {
            // Same flow as Single_Thread for the gBlueInOne entries, but name, fermenter and
            // sensor type come from Preferences, the result goes to Preferences.ModState, and the
            // retry counter lives in Data.
            for (int i = 0; i < BlueService.globalVariables.NO_OF_BLUEINONE; i++)
            {
                VeldaDor.Globalvars globalVariables = BlueService.globalVariables;
                VeldaDor.BlueInOne blueInOne = globalVariables.gBlueInOne[i];
                VeldaDor.BlueInOnePreferences blueInOnePreferences = blueInOne.Preferences;
                var portFromComLine = VeldaDor.ComLineExtensions.GetPortFromComLine(blueInOnePreferences, globalVariables);
                if (portFromComLine == gstPort && blueInOnePreferences.stName != "")
                {
                    if (VeldaDor.License.Fermenternumber(blueInOnePreferences.stFermenter) > globalVariables.gKeyState.iFermenter)
                    {
                        /*No license for fermenternumber*/
                        blueInOnePreferences.ModState = VeldaDor.BlueInOneModbusStates.LicenseError;
                    }
                    else if (!VeldaDor.License.CheckSensorLicense(blueInOnePreferences.stFermenter, blueInOnePreferences.Sensortype, globalVariables, blueInOnePreferences.stName).Item2)
                    {
                        /*No license for this kind of sensor*/
                        blueInOnePreferences.ModState = VeldaDor.BlueInOneModbusStates.LicenseError;
                    }
                    else
                    {
                        // Communication with sensor over RS232
                        var serial = VeldaDor.ComLineExtensions.GetSerialPort(blueInOnePreferences, globalVariables);
                        // Here the port is obtained before the try, so an exception from
                        // GetSerialPort is not caught by this method, unlike in Single_Thread.
                        try
                        {
                            serial.ReadTimeout = 2000;
                            try
                            {
                                var l_CBlue232 = new VeldaDor.Blue232();
                                serial.Open();
                                // BioCom performs the exchange with the device and receives
                                // blueInOne by ref.
                                VeldaDor.Blue232.BioCom(serial, ref blueInOne);

                                serial.DiscardInBuffer();
                                serial.DiscardOutBuffer();
                                serial.Close();
                            }
                            catch (Exception exception)
                            {
                                // A failure sets ModState to Error and increments
                                // Data.iRetrycounter. Messages here name the device by
                                // Data.stSensorName and the port by the SerialPort's PortName, not
                                // by the resolved port string.
                                Log.Warning($"Error in serial communication with sensor {blueInOne.Data.stSensorName} on port {serial.PortName}", exception);
                                blueInOnePreferences.ModState = VeldaDor.BlueInOneModbusStates.Error;
                                blueInOne.Data.iRetrycounter++;

                                try
                                {
                                    serial.Close();
                                }
                                catch (Exception exception2)
                                {
                                    Log.Warning($"Error while trying to close serial port {serial.PortName}", exception2);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Log.Warning($"Error in serial communication with sensor {blueInOne.Data.stSensorName} on port {serial.PortName}", exception);
                        }

                        //Set Sensorerror if counterror is reached
                        if (blueInOne.Data.iRetrycounter > MAXRETRIES)
                        {
                            // After more than MAXRETRIES counted failures, ModState is set to
                            // Error and a warning is logged; this happens from the sixth failure
                            // on, on every pass while the counter stays above 5.
                            blueInOnePreferences.ModState = VeldaDor.BlueInOneModbusStates.Error;
                            Log.Warning($"Maximum number of retries at sensor {blueInOne.Data.stSensorName} on port {serial.PortName}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// BlueCount RS232 COM
        /// </summary>
        public void Counter_Thread()
        {
            // Counter boxes on this port are serviced only when Boxtype is Counterbox, and unlike
            // the other groups they pass through no license check.
            for (int i = 0; i < BlueService.globalVariables.NO_OF_COUNTERS; i++)
            {
                VeldaDor.Counterbox counterbox = BlueService.globalVariables.gCounterbox[i];
                var portFromComLine = VeldaDor.ComLineExtensions.GetPortFromComLine(counterbox, BlueService.globalVariables);
                if (portFromComLine == gstPort && counterbox.stName != "")
                {
                    if (counterbox.Boxtype == VeldaDor.Counterbox.Counterboxtype.Counterbox)
                    {
                        try
                        {
                            var serial = VeldaDor.ComLineExtensions.GetSerialPort(counterbox, BlueService.globalVariables);
                            try
                            {
                                serial.ReadTimeout = 2000;
                                var l_CBlue232 = new VeldaDor.Blue232();
                                serial.Open();

                                // Order on the open port: read the box ID, clear every channel
                                // with a pending reset, call ReadCountertemp, then read all 12
                                // channels and recompute their values.
                                l_CBlue232.ReadIDCounter(serial, ref counterbox);
                                // The loops here assume 12 channels per box. The box-wide bReset
                                // clears every channel, while a channel's own bReset clears only
                                // that channel.
                                for (int j = 0; j < 12; j++)
                                {
                                    if (counterbox.bReset || counterbox.Counters[j].bReset)
                                    {
                                        counterbox.Counters[j].bReset = false;
                                        // ClearValuesCounter resets channel j on the device.
                                        // Afterwards the local lCounter buffer of RINGBUBBERVALUES
                                        // entries and dfValue are zeroed, so no earlier readings
                                        // remain locally.
                                        l_CBlue232.ClearValuesCounter(serial, ref counterbox.Counters[j], j);
                                        for (int k = 0; k < VeldaDor.Counter.RINGBUBBERVALUES; k++)
                                        {
                                            counterbox.Counters[j].lCounter[k] = 0;
                                            counterbox.Counters[j].dfValue = 0.0;
                                        }
                                    }
                                }
                                // The box-wide flag is cleared only after all channels were
                                // handled. If a clear throws, the box flag stays set and every
                                // channel is cleared again on the next pass, while a channel's own
                                // flag was already reset before its clear call.
                                counterbox.bReset = false;

                                l_CBlue232.ReadCountertemp(serial, ref counterbox);

                                for (int i2 = 0; i2 < 12; i2++)
                                {
                                    // Each channel is read, then Calcvalue derives its value from
                                    // the box's dfPressure and the channel index. The Counter
                                    // created per channel serves only to call Calcvalue.
                                    l_CBlue232.ReadValuesCounter(serial, ref counterbox.Counters[i2], i2);
                                    var calc = new VeldaDor.Counter();
                                    calc.Calcvalue(ref counterbox, counterbox.dfPressure, i2);
                                }

                                serial.DiscardInBuffer();
                                serial.DiscardOutBuffer();
                                serial.Close();

                                l_CBlue232.Dispose();
                            }
                            catch (Exception exception)
                            {
                                Log.Warning($"Error in serial communication with sensor {counterbox.stName} on port {portFromComLine}", exception);
                                // A failure sets bState to false; counter boxes keep no retry
                                // counter.
                                counterbox.bState = false;

                                try
                                {
                                    serial.Close();
                                }
                                catch (Exception exception2)
                                {
                                    Log.Warning($"Error while trying to close serial port {portFromComLine}", exception2);
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            Log.Warning($"Error in serial communication with sensor {counterbox.stName} on port {portFromComLine}", exception);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stirrer Thread
        /// </summary>
        public void StirrerThread()
        {
            // Stirrers on this port go through the same license gate, with continue skipping the
            // device after a LicenseError. They are then dispatched by Product to the CAT or
            // Nanotec reader; other Product values are not polled.
            for (int i = 0; i < BlueService.globalVariables.NO_OF_STIRRERS; i++)
            {
                VeldaDor.Globalvars globalVariables = BlueService.globalVariables;
                VeldaDor.Stirrer stirrer = globalVariables.gStirrer[i];
                var portFromComLine = VeldaDor.ComLineExtensions.GetPortFromComLine(stirrer, globalVariables);
                if (portFromComLine == gstPort && stirrer.stName != "")
                {
                    if (VeldaDor.License.Fermenternumber(stirrer.stFermenter) > globalVariables.gKeyState.iFermenter)
                    {
                        /*No license for fermenternumber*/
                        stirrer.State = VeldaDor.Stirrstate.LicenseError;
                        continue;
                    }
                    else if (!VeldaDor.License.CheckSensorLicense(stirrer.stFermenter, stirrer.Sensortype, globalVariables, stirrer.stName).Item2)
                    {
                        /*No license for this kind of sensor*/
                        stirrer.State = VeldaDor.Stirrstate.LicenseError;
                        continue;
                    }

                    // Communication with sensor over RS232
                    try
                    {
                        // The readers receive globalVariables and stirrer by ref and handle the
                        // port themselves; exceptions they throw are only logged here and do not
                        // change stirrer.State.
                        switch (stirrer.Product)
                        {
                            case VeldaDor.Stirrertype.CAT:
                                VeldaDor.Stirrer_CAT.ReadStirrCAT(ref globalVariables, ref stirrer);
                                break;

                            case VeldaDor.Stirrertype.Nanotec:
                                VeldaDor.Stirrer_Nanotec.ReadStirrNanotec(ref globalVariables, ref stirrer);
                                break;
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Warning($"Error in serial communication with sensor {stirrer.stName} on port {portFromComLine}", exception);
                    }
                }
            }
            // Clears the assigned port after the pass, like the other polling methods here.
            gstPort = "";
        }

        /// <summary>
        /// Scale Thread
        /// </summary>
        public void ScaleThread()
        {
            // globalVariables is read once before the loop. The scale is accessed through
            // gScale[i], so ReadScale gets a reference to the array slot itself.
            VeldaDor.Globalvars globalVariables = BlueService.globalVariables;
            for (int i = 0; i < globalVariables.NO_OF_SCALE; i++)
            {
                VeldaDor.Scale scale = globalVariables.gScale[i];
                var portFromComLine = VeldaDor.ComLineExtensions.GetPortFromComLine(scale, globalVariables);
                if (portFromComLine == gstPort && globalVariables.gScale[i].stName != "")
                {
                    if (VeldaDor.License.Fermenternumber(globalVariables.gScale[i].stFermenter) > globalVariables.gKeyState.iFermenter)
                    {
                        /*No license for fermenternumber*/
                        globalVariables.gScale[i].State = VeldaDor.Scalestate.LicenseError;
                        continue;
                    }
                    else if (!VeldaDor.License.CheckSensorLicense(globalVariables.gScale[i].stFermenter, globalVariables.gScale[i].Sensortype, globalVariables, globalVariables.gScale[i].stName).Item2)
                    {
                        /*No license for this kind of sensor*/
                        globalVariables.gScale[i].State = VeldaDor.Scalestate.LicenseError;
                        continue;
                    }

                    // Communication with sensor over RS232
                    try
                    {
                        // Because the array slot is passed by ref, any value ReadScale assigns to
                        // it is stored in gScale; the local scale is used only for the log
                        // message.
                        VeldaDor.Scale.ReadScale(ref globalVariables, ref globalVariables.gScale[i]);
                    }
                    catch (Exception exception)
                    {
                        Log.Warning($"Error in serial communication with sensor {scale.stName} on port {portFromComLine}", exception);
                    }
                }
            }
            // Clears the assigned port after the pass.
            gstPort = "";
        }

        /// <summary>
        /// Sierra Thread
        /// </summary>
        public void SierraThread()
        {
            // Sierra devices follow the same port match and license gate, using their Name,
            // Fermenter and SensorType properties and recording results in SensorState.
            for (int i = 0; i < BlueService.globalVariables.NO_OF_SIERRA; i++)
            {
                VeldaDor.Globalvars globalVariables = BlueService.globalVariables;
                VeldaDor.Sierra sierra = globalVariables.gSierra[i];
                var portFromComLine = VeldaDor.ComLineExtensions.GetPortFromComLine(sierra, globalVariables);
                if (portFromComLine == gstPort && sierra.Name != "")
                {
                    if (VeldaDor.License.Fermenternumber(sierra.Fermenter) > globalVariables.gKeyState.iFermenter)
                    {
                        /*No license for fermenternumber*/
                        sierra.SensorState = VeldaDor.DeviceState.LicenseError;
                        continue;
                    }
                    else if (!VeldaDor.License.CheckSensorLicense(sierra.Fermenter, sierra.SensorType, globalVariables, sierra.Name).Item2)
                    {
                        /*No license for this kind of sensor*/
                        sierra.SensorState = VeldaDor.DeviceState.LicenseError;
                        continue;
                    }

                    // Communication with device over RS232
                    try
                    {
                        // A non-negative Setpoint is a pending write. It is sent with WriteSierra
                        // and then set to -1, so it goes out once: Setpoint 50 is written on this
                        // pass, and the next pass only reads. If WriteSierra throws, Setpoint
                        // stays 50, the read is skipped, and the write is tried again next pass.
                        if (sierra.Setpoint >= 0)
                        {
                            VeldaDor.Sierra.WriteSierra(ref globalVariables, ref sierra);
                            sierra.Setpoint = -1;
                        }

                        VeldaDor.Sierra.ReadSierra(ref globalVariables, ref sierra);
                    }
                    catch (Exception exception)
                    {
                        Log.Warning($"Error in serial communication with sensor {sierra.Name} on port {portFromComLine}", exception);
                    }
                }
            }
            // Clears the assigned port; BlueUartThread depends on this being the last step of its
            // pass.
            gstPort = "";
        }
        #endregion Threads
    }
}
