/*
 * ModbusTCPThread performs the Modbus TCP exchange for the gFremdsensor entry at iSensor, using a
 * WSMBTControl connector. The caller sets iSensor and then calls ForeignModbusTCPThread. That
 * method marks unlicensed sensors inactive. Sensors in state OK go straight to ModbusTCP. Sensors
 * in any other state go through ForeignsensorResetConnector, which only retries on every sixth
 * call. ModbusTCP makes up to five attempts, each an optional read-modify-write followed by a read
 * that SortData decodes. It stores the last result in ModbusTCPState, sets Sensorstate, and then
 * closes, disposes and clears the connector.
 */
using System;
using System.ComponentModel;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusService
{
    public class ModbusTCPThread
    {
        /// <summary>
        /// Holds the connector between creation and the end of ModbusTCP; it is null before the
        /// first call and after each exchange.
        /// </summary>
        WSMBT.WSMBTControl Connector;
        /// <summary>
        /// Holds -1 until the caller assigns it, and it must be a valid gFremdsensor index before
        /// ForeignModbusTCPThread runs.
        /// </summary>
        public int iSensor = (-1);
        static ILog<ModbusTCPThread> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<ILog<ModbusTCPThread>>();

        /// <summary>
        /// Counted in calls to ForeignsensorResetConnector, not in time. With 6, calls one to five
        /// only count up, and the sixth call makes the restart attempt.
        /// </summary>
        private const int iRestarttimeout = 6;
        /// <summary>
        /// iConnectTimeout also serves as the back-off sleep after a no-response result, so each
        /// such attempt adds 5000 ms.
        /// </summary>
        private const int iConnectTimeout = 5000;
        private const int iResponseTimeout = 2000;
        private const int iSleep = 10;   // Abstand zwischen 2 Messungen 
        /// <summary>
        /// Five attempts with the 5000 ms no-response wait give up to 25000 ms of waiting in one
        /// ModbusTCP call, plus the connector's own timeouts.
        /// </summary>
        private const int iRetries = 5;

        /// <summary>
        /// TcpResultNoError is 0. The retry loop in ModbusTCP compares result with 0 directly,
        /// which is the same test.
        /// </summary>
        private const WSMBT.Result TcpResultNoError = 0;
        private const WSMBT.Result TcpResultInactive = (WSMBT.Result)1;
        private const WSMBT.Result TcpResultDisconnected = (WSMBT.Result)301;
        private const WSMBT.Result TcpResultNoResponse = (WSMBT.Result)307;
        private const WSMBS.Result RtuResultInactive = (WSMBS.Result)1;

        public ModbusTCPThread()
        {

        }

        public void ForeignModbusTCPThread()
        {
            var oSensor = BlueService.globalVariables.gFremdsensor[iSensor];
            // Both license gates must pass: the fermenter number must not exceed
            // gKeyState.iFermenter, and CheckSensorLicense must return true in Item2.
            if (VeldaDor.License.Fermenternumber(oSensor.stFermenter) <= BlueService.globalVariables.gKeyState.iFermenter)
            {
                if (VeldaDor.License.CheckSensorLicense(oSensor.stFermenter, oSensor.Sensortype, BlueService.globalVariables, oSensor.stName).Item2)
                {
                    if (oSensor.Sensorstate == VeldaDor.Fremdsensor.State.OK)
                    {
                        // A new connector is created only when none exists. ModbusTCP disposes it
                        // at the end of every call and clears the field, so the next pass
                        // creates a new one.
                        if (Connector == null)
                        {
                            try
                            {
                                Connector = new WSMBT.WSMBTControl();
                                Connector.ConnectTimeout = iConnectTimeout;  // for OPENING of Connection
                                Connector.ResponseTimeout = iResponseTimeout;  // for Reading of Data without write before
                            }
                            catch (Exception e)
                            {
                                Log.Warning($"ModbusTCPThread.ForeignModbusTCPThread() triggered an Exception!", e);
                                Connector?.Dispose();
                            }
                        }

                        if (Connector != null)
                        {
                            ModbusTCP(iSensor);
                            if (oSensor.ModbusTCPState != TcpResultNoError)
                                Connector?.Dispose();
                        }
                    }
                    else
                    {
                        // A sensor that is not in state OK is not read directly; the reset path
                        // decides when to try again.
                        ForeignsensorResetConnector();
                    }
                }
                else
                {
                    // An unlicensed sensor is reported with both protocol states set to inactive,
                    // Sensorstate set to Timeout and iOPCState set to -1.
                    oSensor.ModbusRTUState = RtuResultInactive;
                    oSensor.ModbusTCPState = TcpResultInactive;
                    oSensor.Sensorstate = VeldaDor.Fremdsensor.State.Timeout;
                    oSensor.iOPCState = -1;
                }
            }
            else
            {
                oSensor.ModbusRTUState = RtuResultInactive;
                oSensor.ModbusTCPState = TcpResultInactive;
                oSensor.Sensorstate = VeldaDor.Fremdsensor.State.Timeout;
                oSensor.iOPCState = -1;
            }
        }


        private void ForeignsensorResetConnector()
        {
            var oSensor = BlueService.globalVariables.gFremdsensor[iSensor];
            oSensor.iRetrycounter++;
            // Example: with the counter at 5, this call raises it to 6, which resets it to 0 and
            // starts the restart attempt.
            if (oSensor.iRetrycounter >= iRestarttimeout)                                // Versuche 6x Zeit ist iRestarttimeout (einstellbar)
            {
                oSensor.iRetrycounter = 0;
                Log.Information("Try to restart Sensor " + oSensor.stName);
                if (Connector == null)
                {
                    try
                    {
                        Connector = new WSMBT.WSMBTControl();
                        Connector.ConnectTimeout = iConnectTimeout;  // for OPENING of Connection
                        Connector.ResponseTimeout = iResponseTimeout;  // for Reading of Data without write before
                    }
                    catch (Exception e)
                    {
                        Log.Error($"ModbusTCPThread.ForeignModbusTCPThread() triggered an Exception!", e);
                        // Connector is non-null here only when the constructor succeeded but
                        // setting a timeout threw.
                        if (Connector != null)
                        {
                            try
                            {
                                Connector.Close();
                            }
                            catch (Exception exception)
                            {
                                Log.Error($"ModbusTCPThread.ForeignModbusTCPThread() triggered an Exception!", exception);
                            }
                            Connector.Dispose();
                            oSensor.Sensorstate = VeldaDor.Fremdsensor.State.OperationalButNotActive;
                        }

                    }
                }

                // ModbusTCP sets Sensorstate and ModbusTCPState itself. After a failed attempt,
                // Sensorstate is then set back to OK, which is the state ForeignModbusTCPThread
                // needs in order to use its normal connect path.
                if (Connector != null)
                {
                    ModbusTCP(iSensor);
                    if (oSensor.ModbusTCPState != TcpResultNoError)
                    {
                        try
                        {
                            Connector?.Close();
                        }
                        catch (Exception e)
                        {
                            Log.Error($"ModbusTCPThread.ForeignModbusTCPThread() triggered an Exception!", e);
                        }

                        Connector?.Dispose();
                        oSensor.Sensorstate = VeldaDor.Fremdsensor.State.OK;
                    }
                }
            }
        }


        private void ModbusTCP(int iSensorpointer)
        {
            // When a connector call throws, result keeps its previous value. Because it starts as
            // TcpResultDisconnected, a throw in the first attempt leads into the Connect branch.
            var iRetry = 0;
            var oSensor = BlueService.globalVariables.gFremdsensor[iSensorpointer];
            // Shared buffer for the read, the write and SortData. The register count from
            // DatatypeToModbusregisters must fit in its 128 entries.
            var aiRegister = new short[128];
            var result = TcpResultDisconnected;
            do
            {
                // The 10 ms pause before each attempt, and again before the write, spaces out
                // successive requests to the device.
                System.Threading.Thread.Sleep(iSleep);
                try
                {
                    // The entry is fetched from the table again on every attempt, so settings
                    // changed between attempts are used.
                    oSensor = BlueService.globalVariables.gFremdsensor[iSensorpointer];
                    var iLength =
                        VeldaDor.Fremdsensor.DatatypeToModbusregisters(oSensor.Datentyp);
                    // Holding registers are read before a write, so only the sensor's own part of
                    // the buffer is changed and the rest is written back unchanged. If that read
                    // fails, no write is made in that attempt.
                    if (oSensor.bWriteable && !oSensor.bInputregister &&
                        oSensor.OutputType != VeldaDor.Fremdsensor.Outtype.Current)
                    {
                        try
                        {
                            // erst read um nur den zu beschreibenden Teil zu aktualisieren
                            result = Connector.ReadHoldingRegisters(oSensor.iModbusAddress, oSensor.iModbusRegister,
                                iLength, aiRegister);
                        }
                        catch (Exception e)
                        {
                            Log.Error($"ModbusTCPThread.ModbusTCP() triggered an Exception!", e);
                        }

                        if (result == TcpResultNoError)
                        {
                            // Places the sensor's output value into the buffer over the registers
                            // just read, so the write sends the device's own values back for every
                            // other register.
                            VeldaDor.ReadSensor.FremdsensorDataToRegister(ref aiRegister, oSensor,
                                ref BlueService.globalVariables, false);
                            try
                            {
                                System.Threading.Thread.Sleep(iSleep);
                                result = Connector.WriteMultipleRegisters(oSensor.iModbusAddress, oSensor.iModbusRegister,
                                    iLength, aiRegister);
                            }
                            catch (Exception e)
                            {
                                Log.Information(result + " / " + oSensor.iModbusAddress + " / " + oSensor.iModbusRegister +
                                                " / " + oSensor.stMachine + " / " + e);
                            }
                        }
                    }

                    try
                    {
                        // The read after a possible write uses input registers when bInputregister
                        // is set, and holding registers otherwise.
                        if (oSensor.bInputregister)
                            result = Connector.ReadInputRegisters(oSensor.iModbusAddress, oSensor.iModbusRegister,
                                iLength, aiRegister);
                        else
                            result = Connector.ReadHoldingRegisters(oSensor.iModbusAddress, oSensor.iModbusRegister,
                                iLength, aiRegister);
                    }
                    catch (Exception e)
                    {
                        try
                        {
                            Log.Information(result + " / " + oSensor.iModbusAddress + " / " +
                                            oSensor.iModbusRegister + " / " + oSensor.stMachine + " / " + e);
                        }
                        catch (Exception ex)
                        {
                            Log.Error($"ModbusTCPThread.ModbusTCP() triggered an Exception!", ex);
                        }
                    }

                    // On success, SortData decodes the buffer into the table entry by ref. No
                    // response waits iConnectTimeout before the next attempt. Disconnected tries
                    // to connect so the next attempt can read. Any other result just retries.
                    if (result == TcpResultNoError)
                        VeldaDor.Fremdsensor.SortData(
                            ref BlueService.globalVariables.gFremdsensor[iSensorpointer], aiRegister);
                    else if (result == TcpResultNoResponse)
                    {
                        System.Threading.Thread.Sleep(iConnectTimeout);
                    }
                    else if (result == TcpResultDisconnected)
                    {
                        try
                        {
                            Connector.Connect(oSensor.stMachine, oSensor.iPort);
                        }
                        catch (Exception e)
                        {
                            Log.Error($"ModbusTCPThread.ModbusTCP() triggered an Exception!", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Closes the connection after an unexpected error, leaving result as it was,
                    // so the next attempt is decided by that value.
                    Log.Error($"ModbusTCPThread.ModbusTCP() triggered an Exception!", e);
                    try
                    {
                        Connector.Close();
                    }
                    catch (Exception exception)
                    {
                        Log.Error($"ModbusTCPThread.ModbusTCP() triggered an Exception!", exception);
                    }
                }

                // Example: the first attempt returns disconnected and connects, and the second
                // returns no error, so iRetry is 2 and the loop stops.
                iRetry++;
            } while (result != 0 && iRetry < iRetries);

            // Only a final result of no error leaves the sensor in state OK. Any other result sets
            // OperationalButNotActive, which routes later calls through
            // ForeignsensorResetConnector.
            if (result == TcpResultNoError)
            {
                oSensor.Sensorstate = VeldaDor.Fremdsensor.State.OK;
            }
            else
            {
                oSensor.Sensorstate = VeldaDor.Fremdsensor.State.OperationalButNotActive;
                if (result == TcpResultNoResponse)
                {
                    Log.Information($"Fremdsensor {oSensor.stName} out of order.{oSensor.ModbusTCPState}");
                }
                else if (result == TcpResultDisconnected)  // disconnected
                {
                    Log.Information($"Fremdsensor {oSensor.stName} out of order.{oSensor.ModbusTCPState}");
                    try
                    {
                        Connector.Connect(oSensor.stMachine, oSensor.iPort);
                    }
                    catch (Exception e)
                    {
                        Log.Error("Error Connecting Modbus TCP Server " + oSensor.stMachine, e);
                    }
                }
                else
                {
                    Log.Information($"Fremdsensor {oSensor.stName} out of order.{oSensor.ModbusTCPState}");
                }
            }

            aiRegister = null;
            // Callers read this value after ModbusTCP returns and compare it with
            // TcpResultNoError.
            oSensor.ModbusTCPState = result;
            try
            {
                Connector.Close();  // Connection immer schließen
            }
            catch (Exception e)
            {
                Log.Error("ModbusTCPThread.ModbusTCP() triggered an Exception!", e);
            }
            Connector.Dispose();
            // Clearing the field after Dispose lets the null checks in both callers decide whether
            // to build a connector.
            Connector = null;
        }
    }
}
