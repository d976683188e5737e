/*
 * Reads configuration and live measurements from a BlueVary device over Modbus and writes user and
 * calibration commands to it. It uses either a WSMBS control passed in by the caller (RTU) or a
 * WSMBT control that each TCP method opens for itself. The four read entry points look the device
 * up by name in Globalvars, wrap the control in a ModbusConnector and run ReadConfig or ReadValues
 * in a bounded retry loop; those go through GetModbusResultFromHoldingRegister/InputRegister into
 * the *Helper methods, which themselves repeat each register transfer up to iRetries times. A
 * non-OK transfer surfaces as a ModbusResultException carrying the library code, which the TCP
 * loops use to reconnect or wait and the RTU loops only log. After the loop the outcome goes onto
 * the controller, and on failure ResetSensorValues sets the live readings to NaN.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WSMBS;
using WSMBT;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace VeldaDor
{
    /// <summary>
    /// All members are static and no state is kept between calls; device values live in the
    /// BlueVary and BlueVaryController objects passed in or found through Globalvars.
    /// </summary>
    public class BlueVaryCommunication
    {
        /// <summary>
        /// Resolved once, when the class is first used, from the service provider returned by
        /// LogProvider.GetLogger(); shared by every method that logs.
        /// </summary>
        private readonly static ILog<BlueVaryCommunication> Log = LogProvider.GetLogger().GetService<ILog<BlueVaryCommunication>>();

        #region varibales
        /// <summary>
        /// Milliseconds. Used as the WSMBT control's connect timeout, as the pause after a
        /// TIMEOUT_ON_CONNECT result, and as the delay after each write in SetBlueVaryUser.
        /// </summary>
        private const int iConnectTimeout = 5000;
        /// <summary>
        /// Milliseconds the WSMBT control waits for a reply; set on each TCP control created here.
        /// </summary>
        private const int iResponseTimeout = 2000;
        /// <summary>
        /// Milliseconds slept between passes of the TCP read loops and both DoOnePointCalib loops;
        /// the helper-level retries run back to back with no pause.
        /// </summary>
        private const int iSleep = 10;
        /// <summary>
        /// Applied at two levels: a helper repeats one register transfer up to 5 times, and an
        /// outer loop repeats a whole pass, so one persistently failing register in ReadConfigTCP
        /// can be tried 5 × 5 = 25 times.
        /// </summary>
        private const int iRetries = 5;
        #endregion

        /// <summary>
        /// Outcome of one register read. valueType says which of floatResult, shortResult or
        /// stringResult was filled, chosen by register count: 1 gives Int16, 2 gives Single, 8 or
        /// more gives string.
        /// </summary>
        private struct ModbusResult
        {
            /// <summary>
            /// True only when the library reported OK; stays false when the read was skipped, when
            /// no control was set, or when a non-Modbus exception was swallowed in the
            /// input-register path.
            /// </summary>
            public bool Success;
            public float floatResult;
            public short shortResult;
            public string stringResult;
            /// <summary>
            /// Left null for register counts 3 to 7 and when the getter returns early.
            /// </summary>
            public Type valueType;
        }

        /// <summary>
        /// Pairs the Modbus unit id with one transport control; the callers here set either
        /// ModbusRtuControl or ModbusTcpControl and leave the other null.
        /// </summary>
        private struct ModbusConnector
        {
            public byte ModbusId;
            public WSMBS.WSMBSControl ModbusRtuControl;
            public WSMBTControl ModbusTcpControl;
            /// <summary>
            /// Checked before each read: when false, the getters return their default result
            /// without contacting the device.
            /// </summary>
            public bool LastAttemptSuccessful;
        }
        /// <summary>
        /// Turns a two-register read into a float and returns NaN when the request failed, so
        /// callers need not check Success. The default CDAB word order matches the order
        /// WriteTwoPointCalib* uses for the reverse conversion.
        /// </summary>
        private static Single ReadResult(short[] resultSpace, bool ModbusRequestSuccessful, DataOrder dataOrder = DataOrder.CDAB)
        {
            Single fl = Single.NaN;     
            if (ModbusRequestSuccessful)
            {
                fl = ReadSensor.CnvBin2Float(resultSpace, dataOrder);
            }

            return fl;
        }
        /// <summary>
        /// Returns an empty string for a failed request; otherwise ReadSensor.CnvBin2String decodes
        /// the register words.
        /// </summary>
        private static string ReadStringResult(short[] resultSpace, bool ModbusRequestSuccessful)
        {
            string st = string.Empty;

            if (ModbusRequestSuccessful)
            {
                st = ReadSensor.CnvBin2String(resultSpace);
            }

            return st;
        }

        /// <summary>
        /// Reads size holding registers at Register through whichever control is set, with RTU
        /// taking precedence, and packs them into a ModbusResult by size. A non-OK library result
        /// is logged and thrown as ModbusResultException, and any other exception is logged and
        /// rethrown. The method therefore returns normally only after an OK read, an early skip, or
        /// when neither control is set.
        /// </summary>
        private static ModbusResult GetModbusResultFromHoldingRegister(ModbusConnector connector, UInt16 Register, UInt16 size)
        {
            // The defaults double as failure values: NaN for floats, 0 for shorts and empty for
            // strings.
            ModbusResult result = new ModbusResult { Success = false, shortResult = 0, floatResult = float.NaN, stringResult = string.Empty };
            
            if (!connector.LastAttemptSuccessful)
                return result;

            // Sized to the register count; it is handed to the control through the helper, and the
            // decoding below reads from it.
            short[] resultSpace = new short[size];

            try
            {
                // RTU is tried first. When both controls are null neither branch runs, Success
                // stays false, and the decode below yields NaN, 0 or an empty string.
                if (connector.ModbusRtuControl != null)
                {
                    WSMBS.Result modbusResult = ReadHoldingRegistersHelper(connector.ModbusRtuControl, connector.ModbusId, Register, size, resultSpace);
                    result.Success = modbusResult == WSMBS.Result.OK;
                    if (modbusResult != WSMBS.Result.OK)
                    {
                        Log.Debug($"Reading Holding Register not successful: {modbusResult}");
                        // Thrown instead of returned, so the caller's retry loop can inspect the
                        // library result code.
                        throw new ModbusResultException(modbusResult);
                    }
                }
                else if (connector.ModbusTcpControl != null)
                {
                    WSMBT.Result modbusResult = WSMBT.Result.WSMBTCONTROL_NOT_CONNECTED;
                    modbusResult = ReadHoldingRegistersHelperT(connector.ModbusTcpControl, connector.ModbusId, Register, size, resultSpace);
                    result.Success = modbusResult == WSMBT.Result.OK;
                    if (modbusResult != WSMBT.Result.OK)
                    {
                        Log.Debug($"Reading Holding Register not successful: {modbusResult}");
                        throw new ModbusResultException(modbusResult);
                    }
                }
            }
            catch(ModbusResultException)
            {
                throw;
            }
            catch(Exception ex)
            {
                // Logged at Error level and rethrown; the input-register reader swallows the same
                // case instead.
                Log.Error("Error Reading Holding Register: ", ex);
                throw;
            }

            // Decoding is chosen by register count only. For example, size 16 at input register
            // 4240 yields stringResult, while counts 3 to 7 fill nothing and leave valueType null.
            if (size == 1)
            {
                result.valueType = typeof(Int16);
                result.shortResult = resultSpace[0];
            }
            else if (size == 2)
            {
                result.valueType = typeof(Single);
                result.floatResult = ReadResult(resultSpace, result.Success);
            }
            else if (size >= 8)
            {
                result.valueType = typeof(string);
                result.stringResult = ReadStringResult(resultSpace, result.Success);
            }

            connector.LastAttemptSuccessful = result.Success;

            return result;
        }

        /// <summary>
        /// Same flow as the holding-register reader, but for input registers. The one difference is
        /// in error handling: exceptions other than ModbusResultException are logged as a warning
        /// and swallowed, so the method still returns a result with Success false.
        /// </summary>
        private static ModbusResult GetModbusResultFromInputRegister(ModbusConnector connector, UInt16 Register, UInt16 size)
        {
            ModbusResult result = new ModbusResult { Success = false, shortResult = 0, floatResult = float.NaN, stringResult = string.Empty };

            if (!connector.LastAttemptSuccessful)
                return result;

            short[] resultSpace = new short[size];

            try
            {
                if (connector.ModbusRtuControl != null)
                {
                    WSMBS.Result modbusResult = ReadInputRegistersHelper(connector.ModbusRtuControl, connector.ModbusId, Register, size, resultSpace);
                    result.Success = modbusResult == WSMBS.Result.OK;
                    if (modbusResult != WSMBS.Result.OK)
                    {
                        Log.Debug($"Reading Input Register not successful: {modbusResult}");
                        throw new ModbusResultException(modbusResult);
                    }
                }
                else if (connector.ModbusTcpControl != null)
                {
                    WSMBT.Result modbusResult = ReadInputRegistersHelperT(connector.ModbusTcpControl, connector.ModbusId, Register, size, resultSpace);
                    result.Success = modbusResult == WSMBT.Result.OK;
                    if (modbusResult != WSMBT.Result.OK)
                    {
                        Log.Debug($"Reading Input Register not successful: {modbusResult}");
                        throw new ModbusResultException(modbusResult);
                    }
                }
            }
            catch (ModbusResultException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Execution continues to the decode with Success false, so floats come back NaN
                // and strings empty. A one-register read, however, returns whatever resultSpace[0]
                // holds, which is 0 unless the control wrote into the array before failing.
                Log.Warning("Error Reading Input Register: ", ex);
            }

            if (size == 1)
            {
                result.valueType = typeof(Int16);
                result.shortResult = resultSpace[0];
            }
            else if (size == 2)
            {
                result.valueType = typeof(Single);
                result.floatResult = ReadResult(resultSpace, result.Success);
            }
            else if (size >= 8)
            {
                result.valueType = typeof(string);
                result.stringResult = ReadStringResult(resultSpace, result.Success);
            }

            connector.LastAttemptSuccessful = result.Success;

            return result;
        }

        /// <summary>
        /// Reads the full configuration of the named device over a freshly opened TCP connection,
        /// retrying ReadConfig for up to iRetries passes, then records the outcome and closes the
        /// connection. If no device matches stSensor or the connection can't be opened, it returns
        /// without touching the controller's State or TCPModState.
        /// </summary>
        public static void ReadConfigTCP(ref Globalvars globalVars, string stSensor)
        {
            #region find Sensor
            // A negative index means no device has that name, and the method then does nothing.
            Int32 iSensor = BlueVary.SearchBlueVary(globalVars, stSensor);
            bool bSucessful = false;
            if (iSensor >= 0)
            {
                BlueVary blueVary = globalVars.gBlueVary[iSensor];

                // Null when constructing or connecting the control threw.
                WSMBTControl Connector = ConnectToTCP(blueVary);

                if (Connector != null)
                {
                    // LastAttemptSuccessful must start true, otherwise each getter would skip its
                    // read. ModbusId comes from the configured iModbusID, and Convert.ToByte
                    // throws OverflowException above 255; that happens outside any try here and so
                    // reaches the caller.
                    ModbusConnector modbusConnector = new ModbusConnector
                    {
                        ModbusTcpControl = Connector,
                        ModbusRtuControl = null,
                        ModbusId = System.Convert.ToByte(blueVary.Controller.iModbusID),
                        LastAttemptSuccessful = true
                    };

                    Int32 c = 0;
                    // Stays NOT_CONNECTED unless some pass either succeeded or threw a
                    // ModbusResultException carrying a WSMBT code.
                    WSMBT.Result TempResult = WSMBT.Result.WSMBTCONTROL_NOT_CONNECTED;
                    do
                    {
                        // No pause before the first pass; 10 ms between later ones.
                        if (c > 0) { System.Threading.Thread.Sleep(iSleep); }
                        try
                        {
                            // ReadConfig returns the Success of its last read only, because
                            // earlier Modbus failures would already have thrown.
                            bSucessful = ReadConfig(blueVary, modbusConnector);
                            if (bSucessful)
                                TempResult = WSMBT.Result.OK;
                        }
                        catch (ModbusResultException ex)
                        {
                            // Only WSMBT result codes are examined here. The three cases
                            // reconnect, wait or just log, and the loop then tries again.
                            if (ex.Result is WSMBT.Result result)
                            {
                                TempResult = result;
                                if (result == WSMBT.Result.WSMBTCONTROL_NOT_CONNECTED)
                                {
                                    Log.Debug($"ModbusTCPControl is closed");
                                    // Reopens the same host and port so the next pass can use the
                                    // control again; a failure here is only logged.
                                    try { Connector.Connect(blueVary.Controller.stPort, System.Convert.ToInt32(blueVary.Controller.iPort)); }
                                    catch (Exception exc) { Log.Warning($"Unable to reconnect to ModbusTCPControl: ", exc); }
                                }
                                else if (result == WSMBT.Result.TIMEOUT_ON_CONNECT)
                                {
                                    // Waits the full 5000 ms connect timeout before the next pass,
                                    // on top of the 10 ms iSleep.
                                    Thread.Sleep(iConnectTimeout);
                                }
                                else
                                {
                                    Log.Debug($"ModbusTCP not successful: " + result);
                                }
                            }
                        }
                        catch (Exception exc1)
                        {
                            // Any other exception closes the control; this includes an
                            // OverflowException from the UInt16 conversions in ReadConfig. Errors
                            // from Close itself are ignored.
                            Log.Debug("ReadConfigTCP not successful:", exc1);

                            try
                            {
                                Connector.Close();
                            }
                            catch { }
                        }
                        // Counts passes; with iRetries = 5 the loop runs at most five times (c = 0
                        // to 4).
                        c++;
                    }
                    while (!bSucessful && c < iRetries);

                    // Sets State to OK or Error, and on failure clears the live readings.
                    FinalizeTcpResult(blueVary, Connector, TempResult);
                    blueVary.Controller.TCPModState = TempResult;

                    // Close failures are ignored so that Dispose still runs.
                    try { Connector.Close(); }
                    catch { }
                    Connector.Dispose();
                }
            }
            #endregion
        }
        /// <summary>
        /// Maps the final TCP result onto the controller. TCPModState gets the code, State becomes
        /// OK only for WSMBT.Result.OK, and any other code marks Error and resets the live values
        /// to NaN. For a NOT_CONNECTED result it also attempts one silent reconnect.
        /// </summary>
        private static void FinalizeTcpResult(BlueVary blueVary, WSMBTControl Connector, WSMBT.Result TempResult)
        {
            if (TempResult == WSMBT.Result.OK)
            {
                blueVary.Controller.TCPModState = TempResult;
            }
            else
            {
                blueVary.Controller.TCPModState = TempResult;
                if (TempResult == WSMBT.Result.WSMBTCONTROL_NOT_CONNECTED)
                {
                    // Reconnect errors are swallowed; the state set below depends only on
                    // TempResult, not on whether this reconnect works.
                    try { Connector.Connect(blueVary.Controller.stPort, System.Convert.ToInt32(blueVary.Controller.iPort)); }
                    catch { }
                }
            }

            // Status setzen
            if (TempResult == WSMBT.Result.OK)
            {
                blueVary.Controller.State = BlueInOneModbusStates.OK;
            }
            else
            {
                blueVary.Controller.State = BlueInOneModbusStates.Error;
                // Only measurement fields are reset; configuration values read earlier keep their
                // contents.
                ResetSensorValues(blueVary);
            }
        }
        /// <summary>
        /// Creates a WSMBT control with this class's timeouts and connects it to the controller's
        /// stPort/iPort. Returns null only when construction or Connect throws; the Result value
        /// that Connect returns is not examined here.
        /// </summary>
        private static WSMBTControl ConnectToTCP(BlueVary blueVary)
        {
            WSMBTControl Connector = null;
            try
            {
                Connector = new WSMBTControl
                {
                    ConnectTimeout = iConnectTimeout,
                    ResponseTimeout = iResponseTimeout
                };
                Connector.Connect(blueVary.Controller.stPort, System.Convert.ToInt32(blueVary.Controller.iPort));
            }
            catch
            {
                // Disposes the partly set-up control, so a failed connect leaves nothing open.
                if (Connector != null)
                {
                    Connector.Dispose();
                    Connector = null;
                }
            }
            return Connector;

        }
        /// <summary>
        /// RTU counterpart of ReadConfigTCP, using a control owned by the caller that is never
        /// connected, closed or disposed here. Unlike the TCP path, there is no reconnect and no
        /// wait on failure. An exception while building the ModbusConnector, such as an iModbusID
        /// above 255, is caught and ends as Error.
        /// </summary>
        public static void ReadConfigRTU(ref Globalvars globalVars, String stSensor, WSMBSControl Connector)
        {
            #region find Sensor
            Int32 iSensor = BlueVary.SearchBlueVary(globalVars, stSensor);
            if (iSensor >= 0)
            {
                Int32 c = 0;
                // Remains NOT_CONNECTED when no pass produced a WSMBS result code.
                WSMBS.Result TempResult = WSMBS.Result.WSMBSCONTROL_NOT_CONNECTED;

                if (c > 0) { System.Threading.Thread.Sleep(iSleep); }
                BlueVary blueVary = globalVars.gBlueVary[iSensor];
                BlueVaryController controller = blueVary.Controller;

                bool bSucessful = false;
                try
                {
                    ModbusConnector modbusConnector = new ModbusConnector
                    {
                        ModbusRtuControl = Connector,
                        ModbusTcpControl = null,
                        ModbusId = System.Convert.ToByte(controller.iModbusID),
                        LastAttemptSuccessful = true
                    };

                    // c is incremented both at the start and at the end of each pass, so it
                    // advances by two. With iRetries = 5 it reads 2, 4, 6 after successive passes,
                    // and the loop stops after at most three passes.
                    do
                    {
                        try
                        {
                            c++;
                            bSucessful = ReadConfig(blueVary, modbusConnector);
                            if (bSucessful)
                                TempResult = WSMBS.Result.OK;
                        }
                        catch(ModbusResultException ex)
                        {
                            // Result codes are only logged here, and the next pass starts
                            // immediately.
                            if(ex.Result is WSMBS.Result result)
                            {
                                TempResult = result;
                                if (result == WSMBS.Result.WSMBSCONTROL_NOT_CONNECTED)
                                {
                                    Log.Debug($"ModbusRTU Control is closed");
                                }
                                else
                                {
                                    Log.Debug($"ModbusRTU not successful: " + result);
                                }
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.Warning($"Exception during ReadConfig:", ex);
                        }

                        c++;
                    }
                    while (!bSucessful && c < iRetries);
                }
                catch (Exception exc)
                {
                    // Reached only for exceptions outside the inner try, such as one from creating
                    // the ModbusConnector; bSucessful is then still false.
                    Log.Warning($"Exception during ReadConfigRTU: " + TempResult, exc);
                }
                
                // State follows bSucessful alone. On failure the live readings are reset to NaN
                // and the last result is logged.
                if (bSucessful)
                    blueVary.Controller.State = BlueInOneModbusStates.OK;
                else
                {
                    blueVary.Controller.State = BlueInOneModbusStates.Error;
                    ResetSensorValues(blueVary);
                    Log.Error("ReadConfigRTU not successful: " + TempResult + blueVary.Controller.State);
                }

                // Holds OK on success, otherwise the last WSMBS code seen, or NOT_CONNECTED if
                // none was seen.
                blueVary.Controller.RTUModState = TempResult;
            }
            #endregion
        }

        /// <summary>
        /// Reads, in a fixed order, the configuration of sensors 0–2, then sensor 3's two
        /// calibration registers, then the controller's settings and identity, writing each value
        /// into the model as it arrives. A Modbus failure on any register throws out of the method;
        /// fields already written keep their new values and the rest are unchanged. The return
        /// value is the Success of the last read only (the string at input register 4584).
        /// </summary>
        private static bool ReadConfig(BlueVary blueVary, ModbusConnector modbusConnector)
        {
            ModbusResult result;

            BlueVaryController controller = blueVary.Controller;

            #region Read Sensor Specific Configuration
            // Sensors 0 to 2 share one register layout, offset per sensor by 16 holding registers,
            // 32 input registers for the analog block and 96 for the calibration/identity block.
            // For i = 2: the calibration value is at holding 32, the analog lower limit at input
            // 4162, and the gas name at input 4432.
            for (Int32 i = 0; i < 3; i++)
            {
                BlueVarySensor sensor = blueVary.Sensors[i];

                // Two registers decoded as a CDAB float; WriteTwoPointCalib* writes to the same
                // address (Channel * 16).
                result = GetModbusResultFromHoldingRegister(modbusConnector, System.Convert.ToUInt16(0 + 16 * i), 2);
                sensor.fl2PointCalibValue = result.floatResult;

                result = GetModbusResultFromHoldingRegister(modbusConnector, System.Convert.ToUInt16(64 + 16 * i), 1);
                sensor.iDo2Point = result.shortResult;


                // Analog Configuration
                // Lower Limit
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4098 + 32 * i), 2);
                // Each read in this block is a separate request, and the addresses are not read in
                // ascending order (4098, 4104, 4102, 4100, …). The order only affects which fields
                // already hold new values if a later read throws.
                sensor.flAnalogLowerLimit = result.floatResult;

                // Offset
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4104 + 32 * i), 2);
                sensor.flAnalogOffset = result.floatResult;

                // Slope
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4102 + 32 * i), 2);
                sensor.flAnalogSlope = result.floatResult;

                // Upper Limit
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4100 + 32 * i), 2);
                sensor.flAnalogUpperLimit = result.floatResult;

                // 1 Point Calib Val
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4106 + 32 * i), 2);
                sensor.flValueFirstCalib = result.floatResult;

                // 1 Point Korr
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4108 + 32 * i), 2);
                sensor.fl1PtKorr = result.floatResult;

                // 2W Point Korr
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4110 + 32 * i), 2);
                sensor.fl2PtKorr = result.floatResult;


                // One-register values in the 96-wide block; registers 4229 to 4232 are not read.
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4224 + 96 * i), 1);
                sensor.iLast1PtCalib = result.shortResult;
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4225 + 96 * i), 1);
                sensor.i1PtCalibCounter = result.shortResult;
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4226 + 96 * i), 1);
                sensor.iLast2PtCalib = result.shortResult;
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4227 + 96 * i), 1);
                sensor.i2PtCalibCounter = result.shortResult;
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4228 + 96 * i), 1);
                // Convert.ToUInt16 throws OverflowException when the register arrives as a
                // negative short (a raw value above 32767), and that aborts the whole pass.
                sensor.iSensorID = System.Convert.ToUInt16(result.shortResult);
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4233 + 96 * i), 1);
                sensor.iStatus = result.shortResult;
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4234 + 96 * i), 1);
                sensor.iOperationHours = result.shortResult;
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4235 + 96 * i), 1);
                sensor.iRemainingHours = result.shortResult;
                // Sixteen registers decode as a string because the count is 8 or more; a failed
                // read yields an empty string.
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4240 + 96 * i), 16);
                sensor.stGas = result.stringResult;
                result = GetModbusResultFromInputRegister(modbusConnector, System.Convert.ToUInt16(4272 + 96 * i), 16);
                sensor.stWorker = result.stringResult;
            }
            #endregion

            #region Read Controller Specific Configuration
            // Sensor 3 is handled outside the loop. Its holding register 48 continues the 0 + 16 *
            // i pattern, while its iDo2Point comes from register 128.
            BlueVarySensor tempS = blueVary.Sensors[3];

            // 2W Point Calibration Value for T
            result = GetModbusResultFromHoldingRegister(modbusConnector, 48, 2);
            tempS.fl2PointCalibValue = result.floatResult;


            // 2W Point Calib
            result = GetModbusResultFromHoldingRegister(modbusConnector, 128, 1);
            tempS.iDo2Point = result.shortResult;

            #region Read Intern Sensor Configuration

            // Baudrate 232
            result = GetModbusResultFromHoldingRegister(modbusConnector, 114, 1);
            // The same rule applies to each Convert.ToUInt16 below: a negative short throws.
            controller.iBaudrate232 = System.Convert.ToUInt16(result.shortResult);

            //Baudrate 485
            result = GetModbusResultFromHoldingRegister(modbusConnector, 115, 1);
            controller.iBaudrate485 = System.Convert.ToUInt16(result.shortResult);

            // Parity 485
            result = GetModbusResultFromHoldingRegister(modbusConnector, 116, 1);
            controller.iParity485 = result.shortResult;

            // ModbusID
            result = GetModbusResultFromHoldingRegister(modbusConnector, 118, 1);
            // Overwrites the id that the ModbusConnector was built from. The struct already holds
            // its own byte copy, so the new value only affects connectors built later, not the
            // reads remaining in this pass.
            controller.iModbusID = System.Convert.ToUInt16(result.shortResult);

            // Zyklus
            result = GetModbusResultFromHoldingRegister(modbusConnector, 135, 1);
            controller.iCycle = result.shortResult;

            // Baudrate Master 
            result = GetModbusResultFromHoldingRegister(modbusConnector, 144, 1);
            controller.iBaudrate485Master = System.Convert.ToUInt16(result.shortResult);

            // Parity Master
            result = GetModbusResultFromHoldingRegister(modbusConnector, 145, 1);
            controller.iParity485Master = result.shortResult;

            // ID Master
            result = GetModbusResultFromHoldingRegister(modbusConnector, 146, 1);
            controller.iID485Master = result.shortResult;

            /////////////////////////////////////////////

            // ID
            result = GetModbusResultFromInputRegister(modbusConnector, 4512, 1);
            controller.iID = System.Convert.ToUInt16(result.shortResult);

            // Serial
            result = GetModbusResultFromInputRegister(modbusConnector, 4513, 8);
            // Eight registers from 4513 decode as a string, spanning 4513–4520, so the sensor
            // state at 4521 read below lies just past it.
            controller.stSerial = result.stringResult;

            // Operation Hours
            result = GetModbusResultFromInputRegister(modbusConnector, 4522, 1);
            controller.iOperationHours = result.shortResult;

            // Laetste Servicevisite
            result = GetModbusResultFromInputRegister(modbusConnector, 4523, 1);
            controller.iLastFactoryVisit = result.shortResult;

            // Status from Sensor Ralberio
            result = GetModbusResultFromInputRegister(modbusConnector, 4521, 1);
            controller.iSensorState = result.shortResult;

            // Sensor Name
            result = GetModbusResultFromInputRegister(modbusConnector, 4560, 8);
            controller.stSensorName = result.stringResult;

            // Software Version Ralberio
            result = GetModbusResultFromInputRegister(modbusConnector, 4576, 8);
            controller.stSWVersion = result.stringResult;

            // Ralberio
            result = GetModbusResultFromInputRegister(modbusConnector, 4584, 8);
            controller.stRalberio = result.stringResult;
            #endregion
            #endregion

            // Only this last read decides the return value; an earlier input-register read that
            // failed without a Modbus result does not make it false.
            return result.Success;
        }

        /// <summary>
        /// Reads the live measurements over a TCP connection held in a using block, so the control
        /// is disposed on every exit path. Unlike ReadConfigTCP, a failed connect resets the live
        /// readings before returning. Non-Modbus exceptions during a pass are swallowed without
        /// logging and without closing the connection.
        /// </summary>
        public static void ReadValuesTCP(ref Globalvars globalVars, String stSensor)
        {
            #region find Sensor
            Int32 iSensor = BlueVary.SearchBlueVary(globalVars, stSensor);
            bool bSucessful = false;

            if (iSensor < 0) { return; }

            BlueVary blueVary = globalVars.gBlueVary[iSensor];

            using (WSMBTControl Connector = ConnectToTCP(blueVary))
            {
                // A failed connect is treated like a failed read for the measurement values, but
                // State and TCPModState keep their previous values.
                if (Connector == null)
                {
                    ResetSensorValues(blueVary);
                    return;
                }

                ModbusConnector modbusConnector = new ModbusConnector
                {
                    ModbusTcpControl = Connector,
                    ModbusRtuControl = null,
                    ModbusId = System.Convert.ToByte(blueVary.Controller.iModbusID),
                    LastAttemptSuccessful = true
                };

                Int32 c = 0;
                WSMBT.Result TempResult = WSMBT.Result.WSMBTCONTROL_NOT_CONNECTED;

                do
                {
                    if (c > 0) { System.Threading.Thread.Sleep(iSleep); }
                    try
                    {
                        // ReadValues returns true whenever it does not throw, so a completed pass
                        // ends the loop even if some values came back NaN.
                        bSucessful = ReadValues(blueVary, modbusConnector);
                        
                        if (bSucessful == true)
                            TempResult = WSMBT.Result.OK;
                    }
                    catch (ModbusResultException exMod)
                    {
                        // Handled as in ReadConfigTCP: reconnect on NOT_CONNECTED, wait 5000 ms on
                        // TIMEOUT_ON_CONNECT, otherwise log.
                        if (exMod.Result is WSMBT.Result result)
                        {
                            TempResult = result;
                            if (result == WSMBT.Result.WSMBTCONTROL_NOT_CONNECTED)
                            {
                                Log.Debug("ModbusTCP Control is closed");
                                try { Connector.Connect(blueVary.Controller.stPort, Convert.ToInt32(blueVary.Controller.iPort)); }
                                catch (Exception ex) { Log.Warning("Not Able to Reconnect to ModbusTCPControl: ", ex); }
                            }
                            else if (result == WSMBT.Result.TIMEOUT_ON_CONNECT)
                            {
                                Thread.Sleep(iConnectTimeout);
                            }
                            else
                            {
                                Log.Debug("ModbusTCP not successful: " + result);
                            }
                        }
                    }                    
                    catch { }

                    // At most iRetries = 5 passes, 10 ms apart.
                    c++;
                }
                while (!bSucessful && c < iRetries);

                // A pass that ended in a swallowed non-Modbus exception leaves TempResult as the
                // previous pass set it, and State is derived from that value.
                FinalizeTcpResult(blueVary, Connector, TempResult);
                blueVary.Controller.TCPModState = TempResult;
            }
            #endregion
        }

        /// <summary>
        /// Marks live readings as unavailable: flSignalResult of the first BlueVary.iSensors
        /// sensors, plus the controller's humidity, pressure and temperature. Configuration fields
        /// are not touched.
        /// </summary>
        private static void ResetSensorValues(BlueVary blueVary)
        {
            for (Int32 i = 0; i < BlueVary.iSensors; i++)
                blueVary.Sensors[i].flSignalResult = float.NaN;


            BlueVaryController controller = blueVary.Controller;
            controller.flHumidityAbs = float.NaN;
            controller.flHumidityRel = float.NaN;
            controller.flPressure = float.NaN;
            controller.flTemperature = float.NaN;
        }

        /// <summary>
        /// RTU counterpart of ReadValuesTCP on a caller-owned control. Returns 8 when a pass
        /// succeeded, and 0 otherwise, including when no device matches stSensor. On failure the
        /// live readings are reset after State and RTUModState have been written.
        /// </summary>
        public static Int32 ReadValuesRTU(ref Globalvars globalVars, String stSensor, WSMBSControl Connector)
        {
            #region find Sensor
            Int32 iSensor = BlueVary.SearchBlueVary(globalVars, stSensor);
            if (iSensor >= 0)
            {
                Int32 c = 0;
                WSMBS.Result TempResult = WSMBS.Result.WSMBSCONTROL_NOT_CONNECTED;

                if (c > 0) { System.Threading.Thread.Sleep(iSleep); }
                BlueVary blueVary = globalVars.gBlueVary[iSensor];
                BlueVaryController controller = blueVary.Controller;

                bool bSucessful = false;
                try
                {
                    ModbusConnector modbusConnector = new ModbusConnector
                    {
                        ModbusRtuControl = Connector,
                        ModbusTcpControl = null,
                        ModbusId = System.Convert.ToByte(controller.iModbusID),
                        LastAttemptSuccessful = true
                    };

                    // Same double increment of c as in ReadConfigRTU, so with iRetries = 5 there
                    // are at most three passes, with no pause between them.
                    do
                    {
                        try
                        {
                            c++;
                            bSucessful = ReadValues(blueVary, modbusConnector);
                            if (bSucessful)
                                TempResult = WSMBS.Result.OK;
                        }
                        catch (ModbusResultException ex)
                        {
                            if (ex.Result is WSMBS.Result result)
                            {
                                TempResult = result;
                                if (result == WSMBS.Result.WSMBSCONTROL_NOT_CONNECTED)
                                {
                                    Log.Debug($"ModbusRTU Control is closed");
                                }
                                else
                                {
                                    Log.Debug($"ModbusRTU not successful: " + result);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warning($"Exception during ReadConfig: ", ex);
                        }

                        c++;
                    }
                    while (!bSucessful && c < iRetries);
                }
                catch (Exception excExc)
                {
                    Log.Warning($"Exception during ReadConfigRTU: " + TempResult + "// => ", excExc);
                }
                
                if (bSucessful)
                    blueVary.Controller.State = BlueInOneModbusStates.OK;
                else
                {
                    blueVary.Controller.State = BlueInOneModbusStates.Error;
                    
                    Log.Warning("ReadValuesRTU not successful: " + TempResult + blueVary.Controller.State);
                }


                // Written on both outcomes, before the success return below.
                blueVary.Controller.RTUModState = TempResult;

                if (bSucessful)
                {
                    return 8;
                }
                else
                {
                    ResetSensorValues(blueVary);
                }
            }
            #endregion
            return 0;
        }

        /// <summary>
        /// Reads eight live floats, each from two input registers in CDAB order. Sensor signals
        /// come from 0x1000, 0x1020 and 0x1040 (32 apart, the same stride as the sensor
        /// configuration blocks), and sensor 3 from 0x1070. Controller pressure, relative humidity,
        /// absolute humidity and temperature come from 0x1060 to 0x1066.
        /// </summary>
        private static bool ReadValues(BlueVary blueVary, ModbusConnector modbusConnector)
        {
            try
            {
                // Non-Modbus exceptions are swallowed inside the getter, so the affected value
                // simply comes back NaN and the method still returns true.
                ModbusResult result = GetModbusResultFromInputRegister(modbusConnector, 0x1000, 2);
                blueVary.Sensors[0].flSignalResult = result.floatResult ;

                result = GetModbusResultFromInputRegister(modbusConnector, 0x1020, 2);
                blueVary.Sensors[1].flSignalResult = result.floatResult;

                result = GetModbusResultFromInputRegister(modbusConnector, 0x1040, 2);
                blueVary.Sensors[2].flSignalResult = result.floatResult;

                result = GetModbusResultFromInputRegister(modbusConnector, 0x1070, 2);
                blueVary.Sensors[3].flSignalResult = result.floatResult;

                result = GetModbusResultFromInputRegister(modbusConnector, 0x1064, 2);
                blueVary.Controller.flHumidityAbs = result.floatResult;

                result = GetModbusResultFromInputRegister(modbusConnector, 0x1062, 2);
                blueVary.Controller.flHumidityRel = result.floatResult;

                result = GetModbusResultFromInputRegister(modbusConnector, 0x1066, 2);
                blueVary.Controller.flTemperature = result.floatResult;

                result = GetModbusResultFromInputRegister(modbusConnector, 0x1060, 2);
                blueVary.Controller.flPressure = result.floatResult;
            }
            catch (ModbusResultException)
            {
                // Clearing everything keeps the model from mixing this pass's fresh values with
                // older ones; the rethrow lets the caller's loop see the result code.
                ResetSensorValues(blueVary);
                throw;
            }

            return true;
        }

        /// <summary>
        /// Writes pw and user to two holding registers starting at 120 over a new TCP connection.
        /// The writes run on a Task that the caller waits for synchronously: two writes, each
        /// followed by a 5000 ms delay, so a call whose writes don't throw blocks for at least 10
        /// seconds. Returns true only when the second write reported OK, and returns false at once
        /// if connecting throws.
        /// </summary>
        public static bool SetBlueVaryUser(ref Globalvars gv, String stSensor, Int16 user, Int16 pw)
        {
            #region find Sensor
            byte id;
            WSMBTControl Connector;
            WSMBT.Result TempResult;
            short[] resultspace;
            bool bSucessful = false;

            Int32 iSensor = BlueVary.SearchBlueVary(gv, stSensor);
            if (iSensor >= 0)
            {
                Connector = null;
                string stPort = gv.gBlueVary[iSensor].Controller.stPort;
                int iPort = System.Convert.ToInt32(gv.gBlueVary[iSensor].Controller.iPort);
                // Convert.ToByte throws OverflowException for ids above 255; this is outside any
                // try, so the exception reaches the caller.
                id = System.Convert.ToByte(gv.gBlueVary[iSensor].Controller.iModbusID);
                try
                {

                    Connector = new WSMBT.WSMBTControl();
                    Connector.ConnectTimeout = iConnectTimeout;
                    Connector.ResponseTimeout = iResponseTimeout;
                    Connector.Connect(stPort, iPort);
                }
                catch
                {

                    // Disposes the partly set-up control before reporting failure.
                    if (Connector != null) { Connector.Dispose(); }
                    return false;
                }

                if (Connector != null)
                {
                    //Command einlesen
                    resultspace = new short[2];
                    // Register 120 receives pw and register 121 receives user.
                    resultspace[0] = pw;
                    resultspace[1] = user;

                    TempResult = WSMBT.Result.WSMBTCONTROL_NOT_CONNECTED;
                    try
                    {
                        // TempResult is captured by the lambda, so after Wait it holds the second
                        // write's result.
                        Task fTh = new Task(() =>
                        {
                            for (int i = 0; i < 2; i++)
                            {
                                TempResult = WriteHoldingRegistersHelperT(Connector, id, 120, 2, resultspace);
                                Task.Delay(iConnectTimeout).Wait();
                            }
                            // The control is disposed inside the task; nothing after Wait uses it.
                            if (Connector != null) { Connector.Dispose(); }
                            return;
                        });
                        fTh.Start();
                        // Wait blocks the calling thread. An exception inside the task is rethrown
                        // here wrapped in AggregateException and swallowed by the catch below,
                        // which leaves bSucessful false even if an earlier write succeeded.
                        fTh.Wait();
                        if (TempResult == WSMBT.Result.OK)
                            bSucessful = true;
                    }
                    catch { }
                }
            }
            #endregion
            return bSucessful;
        }

        /// <summary>
        /// Starts a one-point calibration by writing the channel number to holding register 112
        /// over a new TCP connection. Returns false when connecting throws; otherwise returns true
        /// only if some write attempt reported OK. The connection is closed and disposed before
        /// returning.
        /// </summary>
        public static bool DoOnePointCalibTCP(ref Globalvars gv, String stSensor, Int32 iChannel)
        {
            #region find Sensor
            Int32 iSensor = BlueVary.SearchBlueVary(gv, stSensor);
            bool bSucessful = false;

            if (iSensor >= 0)
            {
                WSMBTControl Connector = null;

                try
                {
                    Connector = new WSMBT.WSMBTControl();
                    Connector.ConnectTimeout = iConnectTimeout;
                    Connector.ResponseTimeout = iResponseTimeout;
                    Connector.Connect(gv.gBlueVary[iSensor].Controller.stPort, System.Convert.ToInt32(gv.gBlueVary[iSensor].Controller.iPort));
                }
                catch
                {

                    if (Connector != null) { Connector.Dispose(); }
                    return false;
                }

                if (Connector != null)
                {
                    Int32 i = 0;
                    // Only element 0 is sent, because the write covers one register.
                    Int16[] resultspace = new Int16[128];
                    resultspace[0] = System.Convert.ToInt16(iChannel);
                    WSMBT.Result TempResult = WSMBT.Result.WSMBTCONTROL_NOT_CONNECTED;
                    // The post-increment test runs the body for i = 0 to 5, giving up to six
                    // attempts, and the helper repeats each of them up to 5 times. Attempts after
                    // the first wait 10 ms.
                    do
                    {
                        if (i > 0) { System.Threading.Thread.Sleep(iSleep); }
                        try
                        {
                            TempResult = WriteHoldingRegistersHelperT(Connector, System.Convert.ToByte(gv.gBlueVary[iSensor].Controller.iModbusID), 112, 1, resultspace);
                        }
                        catch { }
                        // A thrown write leaves TempResult at its previous value, and the loop
                        // moves on to the next attempt.
                        if (TempResult == WSMBT.Result.OK)
                            break;
                    }
                    while (i++ < iRetries);

                    if (TempResult == WSMBT.Result.OK)
                        bSucessful = true;

                    // Close errors are ignored so that Dispose still runs.
                    try { Connector.Close(); }
                    catch { }
                    Connector.Dispose();
                }
            }
            #endregion
            return bSucessful;
        }

        /// <summary>
        /// RTU counterpart of DoOnePointCalibTCP: same register 112 and same six-attempt loop, but
        /// on a caller-owned control that this method neither opens nor closes.
        /// </summary>
        public static bool DoOnePointCalibRTU(ref Globalvars gv, String stSensor, Int32 iChannel, WSMBSControl Connector)
        {
            #region find Sensor
            Int32 iSensor = BlueVary.SearchBlueVary(gv, stSensor);
            bool bSucessful = false;

            if (iSensor >= 0)
            {
                Int32 i = 0;
                // Four words are allocated, but with size 1 only the first is written.
                Int16[] resultspace = new Int16[4];
                WSMBS.Result TempResult = WSMBS.Result.WSMBSCONTROL_NOT_CONNECTED;
                resultspace[0] = System.Convert.ToInt16(iChannel);

                do
                {
                    if (i > 0) { System.Threading.Thread.Sleep(iSleep); }
                    try
                    {
                        TempResult = WriteHoldingRegistersHelper(Connector, System.Convert.ToByte(gv.gBlueVary[iSensor].Controller.iModbusID), 112, 1, resultspace);
                    }
                    catch { }
                    if (TempResult == WSMBS.Result.OK)
                        break;
                }
                while (i++ < iRetries);

                if (TempResult == WSMBS.Result.OK)
                    bSucessful = true;
            }
            #endregion
            return bSucessful;
        }


        /// <summary>
        /// Triggers a two-point calibration step by writing -1 to the command register for Channel,
        /// over a new TCP connection that is disposed before returning. Return codes: 0 if written
        /// OK, 1 if the write failed, 2 if Connect returned a non-OK result, -1 if Connect threw or
        /// Channel was 4 or more.
        /// </summary>
        public static Int32 DoTwoPointCalibTCP(BlueVary blueVary, Int32 Channel)
        {
            short[] resultspace = new Int16[16];
            int iRet = 0;
            // The value sent in the single command register.
            resultspace[0] = -1;

            WSMBTControl Connector = null;
            WSMBT.Result Res;

            try
            {
                Connector = new WSMBT.WSMBTControl();
                Connector.ConnectTimeout = iConnectTimeout;
                Connector.ResponseTimeout = iResponseTimeout;
                // Here the Result returned by Connect decides whether a write is attempted at all.
                Res = Connector.Connect(blueVary.Controller.stPort, System.Convert.ToInt32(blueVary.Controller.iPort));
            }
            catch
            {
                if (Connector != null) { Connector.Dispose(); }
                return -1;
            }

            if (Res == WSMBT.Result.OK)
            {
                // Channel indexes this list, and the enum value of the chosen entry is used as the
                // register address. Channel is expected to be 0 to 3; the check below tests only
                // the upper bound, and a negative value makes the list indexer throw
                // ArgumentOutOfRangeException.
                List<BlueVaryCommands> modBusAdresses
                    = new List<BlueVaryCommands>()
                    {
                        BlueVaryCommands.Do2Point1, BlueVaryCommands.Do2Point2,
                        BlueVaryCommands.Do2Point3, BlueVaryCommands.Do2Point4
                    };

                if (Channel >= modBusAdresses.Count)
                {
                    // Disposes before the early return because the connection is already open.
                    Connector.Dispose();
                    return -1;
                }

                WSMBT.Result TempResult = WriteHoldingRegistersHelperT(Connector,
                    (byte)blueVary.Controller.iModbusID, (ushort)modBusAdresses[Channel],
                    1, resultspace);

                if (TempResult != WSMBT.Result.OK)
                    iRet = 1;
            }
            else
            {
                iRet = 2;
            }

            Connector.Dispose();
            return iRet;
        }

        /// <summary>
        /// Writes the sensor's pending fl2PointCalibValue_new to holding registers Channel * 16 and
        /// Channel * 16 + 1 as a CDAB float. That is the same address and word order ReadConfig
        /// uses to read fl2PointCalibValue. Returns 1 when the write fails, otherwise 0.
        /// </summary>
        public static Int32 WriteTwoPointCalibTCP(BlueVary blueVary, Int32 Channel)
        {
            short[] resultspace = new Int16[16];
            int iRet = 0;

            const DataOrder dataOrder = DataOrder.CDAB;

            WSMBTControl Connector = null;

            try
            {
                Connector = new WSMBT.WSMBTControl();
                Connector.ConnectTimeout = iConnectTimeout;
                Connector.ResponseTimeout = iResponseTimeout;
                Connector.Connect(blueVary.Controller.stPort, System.Convert.ToInt32(blueVary.Controller.iPort));
            }
            catch
            {
                if (Connector != null)
                {
                    Connector.Dispose();
                    Connector = null;
                }
            }

            if (Connector != null)
            {
                // Channel indexes Sensors directly; for example, Channel 2 writes registers 32 and
                // 33.
                BlueVarySensor sensor = blueVary.Sensors[Channel];

                // Convert.ToSingle accepts any convertible numeric value for
                // fl2PointCalibValue_new. The float fills resultspace[0] and [1], and the rest of
                // the 16-word buffer is not sent.
                ReadSensor.CnvFloat2Bin(System.Convert.ToSingle(sensor.fl2PointCalibValue_new), ref resultspace, dataOrder);

                if (WSMBT.Result.OK == WriteHoldingRegistersHelperT(Connector, 
                    (byte)blueVary.Controller.iModbusID, 
                    System.Convert.ToUInt16(0 + Channel * 16), 
                    2, resultspace))
                {
                    // The model is updated only after the device accepted the value, so it matches
                    // the device without a fresh ReadConfig.
                    sensor.fl2PointCalibValue = sensor.fl2PointCalibValue_new;
                }
                else
                {
                    iRet += 1;
                }
                resultspace = null;
                Connector.Dispose();
            }

            return iRet;
        }

        /// <summary>
        /// RTU counterpart of DoTwoPointCalibTCP on a caller-owned control: writes -1 to the
        /// command register chosen by Channel. Returns -1 for Channel 4 or more, 1 when the write
        /// failed, and 0 when it succeeded.
        /// </summary>
        public static Int32 DoTwoPointCalibRTU(BlueVary blueVary, WSMBSControl Connector, Int32 Channel)
        {
            short[] resultspace = new Int16[16];
            int iRet = 0;

            List<BlueVaryCommands> modBusAdresses 
                = new List<BlueVaryCommands>()
                {
                    BlueVaryCommands.Do2Point1, BlueVaryCommands.Do2Point2, 
                    BlueVaryCommands.Do2Point3, BlueVaryCommands.Do2Point4
                };

            if (Channel >= modBusAdresses.Count) 
                return -1;

            resultspace[0] = -1;

            if (WSMBS.Result.OK != WriteHoldingRegistersHelper(Connector, 
                (byte)blueVary.Controller.iModbusID, 
                (ushort)modBusAdresses[Channel], 
                1, resultspace))
            {
                iRet += 1;
            }

            return iRet;
        }

        /// <summary>
        /// RTU counterpart of WriteTwoPointCalibTCP on a caller-owned control, with the same
        /// register address, CDAB encoding and model update. Channel is limited only by the Sensors
        /// indexer. Returns 0 on success and 1 on a failed write.
        /// </summary>
        public static Int32 WriteTwoPointCalibRTU(BlueVary blueVary, WSMBSControl Connector, Int32 Channel)
        {
            short[] resultspace = new Int16[16];
            int iRet = 0;
            
            const DataOrder dataOrder = DataOrder.CDAB;
            BlueVarySensor sensor = blueVary.Sensors[Channel];

            ReadSensor.CnvFloat2Bin(System.Convert.ToSingle(sensor.fl2PointCalibValue_new), ref resultspace, dataOrder);

            if (WSMBS.Result.OK == WriteHoldingRegistersHelper(Connector, 
                (byte)blueVary.Controller.iModbusID, 
                System.Convert.ToUInt16(0 + Channel * 16), 
                2, resultspace))
            {
                sensor.fl2PointCalibValue = sensor.fl2PointCalibValue_new;
            }
            else
            {
                iRet += 1;
            }
            resultspace = null;

            return iRet;
        }

        /// <summary>
        /// Each helper repeats the same library call immediately, without delay, until it returns
        /// OK or iRetries = 5 attempts have been made. It then logs a final failure at Debug level
        /// and returns the last result. Turning a non-OK result into an exception is left to the
        /// getters.
        /// </summary>
        private static WSMBS.Result ReadInputRegistersHelper(WSMBSControl Connector,
            UInt16 iID, UInt16 iRegister, UInt16 iSize, Int16[] Resultspace)
        {
            Int32 c = 0;
            WSMBS.Result modbusResult;
            do
            {
                c++;
                // The id arrives as UInt16 and is narrowed back to a byte; Convert.ToByte throws
                // for values above 255.
                modbusResult = Connector.ReadInputRegisters(Convert.ToByte(iID), iRegister, iSize, Resultspace);
            } while (modbusResult != WSMBS.Result.OK && c < iRetries);

            if (modbusResult != WSMBS.Result.OK)
            {
                Log.Debug($"Error with Connector.ReadInputRegisters( {iID}, {iRegister}, {iSize}, {Resultspace}, {modbusResult}");
            }

            return modbusResult;
        }

        /// <summary>
        /// TCP version of the input-register read, with the same five-attempt rule.
        /// </summary>
        private static WSMBT.Result ReadInputRegistersHelperT(WSMBTControl Connector,
            UInt16 iID, UInt16 iRegister, UInt16 iSize, Int16[] Resultspace)
        {
             Int32 c = 0;
            WSMBT.Result modbusResult;
            do
            {
                c++;
                modbusResult = Connector.ReadInputRegisters(Convert.ToByte(iID), iRegister, iSize, Resultspace);
            } while (modbusResult != WSMBT.Result.OK && c < iRetries);

            if (modbusResult != WSMBT.Result.OK)
            {
                Log.Debug($"Error in Connector.ReadInputRegisters(iID: {iID}, iRegister:{iRegister}, ... ) => {modbusResult}");
            }

            return modbusResult;
        }

        /// <summary>
        /// RTU holding-register read with the same five-attempt retry. Its failure log omits the
        /// result code, which the calling getter logs.
        /// </summary>
        private static WSMBS.Result ReadHoldingRegistersHelper(WSMBSControl Connector, 
            UInt16 iID, UInt16 iRegister, UInt16 iSize, Int16[] Resultspace)
        {
            Int32 c = 0;
            WSMBS.Result modbusResult;
            do
            {
                c++;
                modbusResult = Connector.ReadHoldingRegisters(Convert.ToByte(iID), iRegister, iSize, Resultspace);
            } while (modbusResult != WSMBS.Result.OK && c < iRetries);

            if (modbusResult != WSMBS.Result.OK)
            {
                Log.Debug("Error with Connector.ReadHoldingRegisters( " + iID + ", " + iRegister + ", " + iSize + ", " + Resultspace);
            }

            return modbusResult;
        }

        /// <summary>
        /// TCP holding-register read; the id is already a byte, so no conversion is needed.
        /// </summary>
        private static WSMBT.Result ReadHoldingRegistersHelperT(WSMBTControl Connector, 
            byte iID, UInt16 iRegister, UInt16 iSize, Int16[] Resultspace)
        {
            Int32 c = 0;
            WSMBT.Result modbusResult;
            do
            {
                c++;
                modbusResult = Connector.ReadHoldingRegisters(iID, iRegister, iSize, Resultspace);
            } while (modbusResult != WSMBT.Result.OK && c < iRetries);

            if (modbusResult != WSMBT.Result.OK)
            {
                Log.Debug($"Error with Connector.ReadHoldingRegisters( {iID}, {iRegister}, {iSize}, {Resultspace}) => {modbusResult}");
            }

            return modbusResult;
        }

        /// <summary>
        /// Writes iSize words from Resultspace starting at iRegister, using WriteMultipleRegisters
        /// even for a single register, and retries up to 5 times. Callers check the returned result
        /// themselves.
        /// </summary>
        private static WSMBS.Result WriteHoldingRegistersHelper(WSMBSControl Connector, 
            UInt16 iID, UInt16 iRegister, UInt16 iSize, Int16[] Resultspace)
        {
            Int32 c = 0;
            WSMBS.Result modbusResult;
            do
            {
                c++;
                modbusResult = Connector.WriteMultipleRegisters(System.Convert.ToByte(iID), iRegister, iSize, Resultspace);
            } while (modbusResult != WSMBS.Result.OK && c < iRetries);

            if (modbusResult != WSMBS.Result.OK)
            {
                Log.Debug($"Error with Connector.WriteMultipleRegisters( {iID}, {iRegister}, {iSize}, {Resultspace}) => {modbusResult}");
            }

            return modbusResult;
        }

        /// <summary>
        /// TCP version of the write helper, used by the user, one-point and two-point calibration
        /// methods, with the same retry rule.
        /// </summary>
        private static WSMBT.Result WriteHoldingRegistersHelperT(WSMBTControl Connector, 
            byte iID, UInt16 iRegister, UInt16 iSize, Int16[] Resultspace)
        {
            Int32 c = 0;
            WSMBT.Result modbusResult;
            do
            {
                c++;
                modbusResult = Connector.WriteMultipleRegisters(iID, iRegister, iSize, Resultspace);
            } while (modbusResult != WSMBT.Result.OK && c < iRetries);

            if (modbusResult != WSMBT.Result.OK)
            {
                Log.Debug($"Error with Connector.WriteHoldingRegistersT( {iID}, {iRegister}, {iSize}, {Resultspace}) => {modbusResult}");
            }

            return modbusResult;
        }
    }
}
