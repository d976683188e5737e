/*
 * Polls the Modbus RTU devices that sit on one serial interface, chosen by matching gstInterface
 * against the interfaces in BlueService.globalVariables. CommonModbusThread is the entry point and
 * calls the device handlers in a fixed order. The BlueInOne, BlueVary and BlueVCount handlers run
 * only on every fifth round, staggered per interface; the custom, Hamilton and Fremdsensor
 * handlers run on every call. Each handler looks up the same CommInterface and shares its
 * Connector control and Config settings. Each one rewrites the serial settings through
 * InitializeRtu before opening the port, and most of them hold the interface's LockObject while
 * they talk to a device. gstInterface must be set before CommonModbusThread runs, and it is
 * cleared when the call ends.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VeldaDor;
using VeldaDor.Interfaces;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using WSMBS;
using VeldaDor.Extensions;

namespace ModbusService;

/// <summary>
/// Holds the interface name to poll in gstInterface; every other member is static and works on the
/// shared global device tables, so one instance is needed per polling pass on an interface.
/// </summary>
public class ModbusThread
{
    /// <summary>
    /// Number of consecutive unsuccessful passes after which the Fremdsensor, BlueInOne and
    /// BlueVary handlers try to bring a device back.
    /// </summary>
    private const int iRestarttimeout = 4;
    /// <summary>
    /// Pass limit for custom Modbus devices, used both for the out-of-order reset and for switching
    /// off UpdateAllChannels.
    /// </summary>
    private const int modbusRetryCounterLimit = 60;
    /// <summary>
    /// Upper bound on attempts for a single read or write in the retry loops.
    /// </summary>
    private const int iMaxRetries = 5;
    /// <summary>
    /// Divisor for the round counter; Blue-type devices on an interface are polled once in this
    /// many rounds.
    /// </summary>
    private const int updateInterval = 5;
    /// <summary>
    /// Name of the interface to poll, matched by InterfaceProperty.SearchInterface; it must be set
    /// by the caller before CommonModbusThread and is reset to null at its end.
    /// </summary>
    public string gstInterface;



    /// <summary>
    /// Shared logger taken once from the service provider and used by all the static helpers.
    /// </summary>
    private static ILog<ModbusThread> Log { get; } = LogProvider.GetLogger().GetService<ILog<ModbusThread>>();


    public ModbusThread()
    {
    }

    /// <summary>
    /// Runs one polling pass for the interface in gstInterface, calling the handlers one after
    /// another on the calling thread.
    /// </summary>
    public void CommonModbusThread()
    {
        var now = DateTime.Now;

        // Index of this interface in gComInterface; the same lookup is repeated inside every
        // handler, so all of them act on the same interface.
        var i = InterfaceProperty.SearchInterface(BlueService.globalVariables.gComInterface, BlueService.globalVariables.NO_OF_INTERFACES, gstInterface);
        // Adding the interface index staggers the interfaces across rounds. For example, with
        // iRoundcounter 7, interface 3 gives (7+3)%5 = 0 and polls the Blue devices, while
        // interface 0 gives 2 and skips them until round 10.
        var difference = (BlueService.globalVariables.iRoundcounter + i) % updateInterval;
        if (difference == 0)
        {
            BlueInOneThread();
            BlueVaryThread();
            BlueVCountModbusThread();
        }

        // Custom, Hamilton and Fremdsensor devices are polled on every round, not just the fifth.
        CustomModbusThread();

        HamiltonModbusThread();
        ForeignModbusThread();

        // Clears the selection so that the next pass needs the interface name to be set again; the
        // handlers read gstInterface, so it cannot be cleared before they finish.
        gstInterface = null;
    }


    /// <summary>
    /// Copies port name, parity, stop bits and baud rate from the interface settings into the
    /// control and sets RTU mode with a 1000 ms response timeout; it must run before Open because
    /// the control is shared and other handlers may have changed it.
    /// </summary>
    private static void InitializeRtu(InterfaceProperty config, WSMBSControl modbusControl)
    {
        modbusControl.PortName = config.stComPortName;
        // Only codes 0, 1 and 2 are mapped; any other code leaves whatever parity the control
        // already had.
        switch (config.iParity)
        {
            case 0:
                modbusControl.Parity = Parity.None;
                break;
            case 1:
                modbusControl.Parity = Parity.Even;
                break;
            case 2:
                modbusControl.Parity = Parity.Odd;
                break;
        }

        modbusControl.StopBits = config.iStoppbits;
        modbusControl.Mode = Mode.Rtu;
        modbusControl.BaudRate = config.iBaudrate;
        modbusControl.ResponseTimeout = 1000; // Msec
    }

    /// <summary>
    /// Opens the port with up to three attempts and waits 2 s after each failure, including the
    /// last, so three failures block for about 6 s before the exception is thrown.
    /// </summary>
    private static void OpenModbusCom(WSMBSControl modbusRtuControl)
    {
        var tryCount = 0;
        var success = false;
        do
        {
            tryCount++;
            try
            {
                modbusRtuControl.Open();
                success = true;
            }
            catch (Exception ex)
            {
                Log.Warning("PipeHandler.OpenModbusCom triggered an Exception!", ex);
                Task.Delay(2000).Wait();
            }
        } while (!success && tryCount < 3);

        if (!success)
        {
            // Callers of this helper catch this exception and log it, so a missing port ends that
            // device's work for the pass rather than the whole thread.
            throw new Exception("Cannot Open COM Port");
        }
    }


    /// <summary>
    /// Polls each named Modbus Fremdsensor whose COM line resolves to this interface's port. A
    /// licensed sensor in state OK is written (when writable) and read under the interface lock. A
    /// sensor in any other state only counts passes until a reset read is due.
    /// </summary>
    public void ForeignModbusThread()
    {
        var config = BlueService.globalVariables;
        // Interface index is resolved once; every sensor in the loop is compared against the same
        // port.
        var i = InterfaceProperty.SearchInterface(config.gComInterface, config.NO_OF_INTERFACES, gstInterface);
        for (int index = 0; index < config.NO_OF_FREMDSENSOREN; index++)
        {
            Fremdsensor fremdsensor = config.gFremdsensor[index];
            CommInterface com = config.gComInterface[i];
            InterfaceProperty modbusSettings = com.Config;
            string portFromComLine = fremdsensor.GetPortFromComLine(config);

            // Sensors are filtered by a non-empty name, a matching port and the Modbus sensor
            // type; all others are left untouched.
            if (fremdsensor.stName != "" && portFromComLine == modbusSettings.stComPortName &&
                fremdsensor.Sensortyp == Fremdsensor.ForeignType.Modbus)
            {
                (int licenseFile, bool valid) licState = License.CheckSensorLicense(fremdsensor.stFermenter, fremdsensor.Sensortype, config, fremdsensor.stName).ToValueTuple();
                // An invalid license skips any communication and marks the sensor in the else
                // branch below.
                if (licState.valid)
                {
                    WSMBSControl modbusControl = com.Connector;
                    // Only sensors in state OK are polled normally; Timeout or ConfigurationError
                    // sensors go to the retry counter instead.
                    if (fremdsensor.Sensorstate == Fremdsensor.State.OK)
                    {
                        try
                        {
                            // The lock keeps the configure, open, transfer and close sequence on
                            // this shared control from interleaving with other users of the same
                            // interface.
                            lock (com.LockObject)
                            {
                                InitializeRtu(modbusSettings, modbusControl);
                                modbusControl.Open();
                                // 0 is the value that the read and write loops treat as success.
                                Result result = 0;
                                // Writes happen only for writable sensors whose output type is not
                                // channel.
                                if (fremdsensor.bWriteable && fremdsensor.OutputType != Fremdsensor.Outtype.channel)
                                {
                                    result = WriteForeignRTU(fremdsensor, modbusControl, result);
                                }

                                // The read result replaces the write result, so only the read
                                // decides whether the sensor drops to Timeout.
                                result = ReadForeignRtu(fremdsensor, modbusControl);
                                if (result != 0)
                                {
                                    // Once in Timeout, the sensor is no longer polled normally on
                                    // later passes and goes through the retry branch until a reset
                                    // read succeeds.
                                    fremdsensor.Sensorstate = Fremdsensor.State.Timeout;
                                    try
                                    {
                                        Log.Information($"Fremdsensor {fremdsensor.stName} out of order.");
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Warning("PipeHandler.ForeignModbusThread() triggered an Exception!", ex);
                                    }
                                }

                                // Closed inside the lock so the port is free for the next user of
                                // the interface.
                                modbusControl.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warning("PipeHandler.ForeignModbusThread() triggered an Exception!", ex);
                            try
                            {
                                // The lock has already been released when this catch runs, so this
                                // close happens outside it.
                                modbusControl.Close();
                            }
                            catch (Exception exx)
                            {
                                Log.Warning("PipeHandler.ForeignModbusThread() triggered an Exception!", exx);
                            }
                        }
                    }
                    else
                    {
                        // Nothing in this method resets iRetrycounter, so once it reaches
                        // iRestarttimeout (4) every later pass with a non-OK state tries the reset
                        // read.
                        fremdsensor.iRetrycounter++;

                        if (fremdsensor.iRetrycounter >= iRestarttimeout)
                        {
                            ResetForeignSensor(fremdsensor, modbusSettings, modbusControl);
                        }
                    }
                }
                else
                {
                    // A license failure sets the RTU, TCP and OPC states and ConfigurationError,
                    // so the sensor leaves the OK path until a reset read succeeds.
                    fremdsensor.ModbusRTUState = Result.LicenseViolation;
                    fremdsensor.ModbusTCPState = WSMBT.Result.LicenseViolation;
                    fremdsensor.iOPCState = -1;
                    fremdsensor.Sensorstate = Fremdsensor.State.ConfigurationError;
                }
            }
        }
    }

    /// <summary>
    /// Writes the sensor's output to its registers with up to iMaxRetries (5) attempts while the
    /// result is non-zero; the register count comes from the sensor's data type.
    /// </summary>
    private static Result WriteForeignRTU(Fremdsensor fremdsensor, WSMBSControl modbusRTUControl, Result ModResult)
    {
        var register = Fremdsensor.DatatypeToModbusregisters(fremdsensor.Datentyp);
        // Fixed 128-register buffer that the conversion helper fills; only the first register
        // count entries are sent.
        var result = new short[128];
        var modbusWriteTriesCounter = 0;
        do
        {
            modbusWriteTriesCounter++;
            // Re-encodes the sensor data on every attempt, so each retry sends the current values
            // from the global variables.
            ReadSensor.FremdsensorDataToRegister(ref result, fremdsensor, ref BlueService.globalVariables,
                bVariant: false);
            try
            {
                ModResult = modbusRTUControl.WriteMultipleRegisters(fremdsensor.iModbusAddress, fremdsensor.iModbusRegister, register, result);
            }
            catch (Exception ex)
            {
                Log.Warning("PipeHandler.ForeignModbusThread() triggered an Exception!", ex);
                try
                {
                    // Logs the result, address, register and machine for the failed attempt; its
                    // own failure is caught so the retry loop continues.
                    Log.Information(ModResult + " / " + fremdsensor.iModbusAddress + " / " + fremdsensor.iModbusRegister + " / " +
                                           fremdsensor.stMachine + " / " + ex);
                }
                catch (Exception exx)
                {
                    Log.Warning("PipeHandler.ForeignModbusThread() triggered an Exception!", exx);
                }
            }
        } while (ModResult != 0 && modbusWriteTriesCounter < iMaxRetries);

        return ModResult;
    }

    /// <summary>
    /// Reads the sensor's registers with up to iMaxRetries (5) attempts and decodes them into the
    /// sensor only when a read returns 0. On failure the sensor is left unchanged and the caller
    /// sets Timeout. Exceptions from the control are not caught here and reach the caller's catch.
    /// </summary>
    private static Result ReadForeignRtu(Fremdsensor fremdsensor, WSMBSControl modbusRtuControl)
    {
        int readtries = 0;
        var result = new short[128];
        var register = Fremdsensor.DatatypeToModbusregisters(fremdsensor.Datentyp);
        Result ModResult = 0;
        do
        {
            readtries++;
            // bInputregister selects input registers; otherwise holding registers are read at the
            // same address and count.
            if (fremdsensor.bInputregister)
            {
                ModResult = modbusRtuControl.ReadInputRegisters(fremdsensor.iModbusAddress, fremdsensor.iModbusRegister, register, result);
            }
            else
            {
                ModResult = modbusRtuControl.ReadHoldingRegisters(fremdsensor.iModbusAddress, fremdsensor.iModbusRegister, register, result);
            }
        } while (ModResult != 0 && readtries < iMaxRetries);

        if (ModResult == 0)
        {
            // SortData takes the raw registers and stores the decoded value into the sensor before
            // its state is set back to OK.
            Fremdsensor.SortData(ref fremdsensor, result);
            fremdsensor.Sensorstate = Fremdsensor.State.OK;
            fremdsensor.ModbusRTUState = 0;
        }

        return ModResult;
    }

    /// <summary>
    /// Makes a single read to bring an out-of-order sensor back. It does nothing when there is no
    /// control or when the port name is not a serial port's.
    /// </summary>
    private static void ResetForeignSensor(Fremdsensor fremdsensor, InterfaceProperty config, WSMBSControl modbusRtuControl)
    {
        // Controls whose port name is not a serial port name are skipped before any settings are
        // changed.
        if (modbusRtuControl == null || !modbusRtuControl.PortName.IsSerialPortName())
        {
            return;
        }

        try
        {
            var result = new short[128];
            var register = Fremdsensor.DatatypeToModbusregisters(fremdsensor.Datentyp);
            // Applies the serial settings again because the shared control may carry another
            // handler's settings.
            InitializeRtu(config, modbusRtuControl);
            modbusRtuControl.Open();
            Result ModResult = 0;
            // A single read with no retry loop; one success is enough to put the sensor back into
            // normal polling.
            if (fremdsensor.bInputregister)
            {
                ModResult = modbusRtuControl.ReadInputRegisters(fremdsensor.iModbusAddress, fremdsensor.iModbusRegister, register, result);
            }
            else
            {
                ModResult = modbusRtuControl.ReadHoldingRegisters(fremdsensor.iModbusAddress, fremdsensor.iModbusRegister, register, result);
            }

            if (ModResult == 0)
            {
                fremdsensor.Sensorstate = Fremdsensor.State.OK;
                fremdsensor.ModbusRTUState = 0;
            }
            else
            {
                // A failed read keeps the sensor in Timeout, so the retry branch runs again on
                // later passes.
                fremdsensor.Sensorstate = Fremdsensor.State.Timeout;
                try
                {
                    Log.Information($"Fremdsensor {fremdsensor.stName} out of order.");
                }
                catch (Exception ex)
                {
                    Log.Warning("PipeHandler.ForeignModbusThread() triggered an Exception!", ex);
                }
            }

            modbusRtuControl.Close();
        }
        catch (Exception ex)
        {
            Log.Warning("PipeHandler.ForeignModbusThread() triggered an Exception!", ex);
            try
            {
                modbusRtuControl.Close();
            }
            catch (Exception exx)
            {
                Log.Warning("PipeHandler.ForeignModbusThread() triggered an Exception!", exx);
            }
        }

        // iRestarttimer is cleared after any attempt, successful or not, but not when the guard
        // above returns early.
        fremdsensor.iRestarttimer = 0;
    }

    /// <summary>
    /// Polls each named custom Modbus device on this port channel by channel. Each channel gets its
    /// own open, transfer and close under the interface lock. A failure flag carried from one
    /// channel to the next decides whether the remaining channels are still tried in this pass.
    /// </summary>
    public void CustomModbusThread()
    {
        var globalVars = BlueService.globalVariables;
        var interfaceIndex = InterfaceProperty.SearchInterface(BlueService.globalVariables.gComInterface,
            BlueService.globalVariables.NO_OF_INTERFACES, gstInterface);
        CommInterface comIf = BlueService.globalVariables.gComInterface[interfaceIndex];
        WSMBSControl socket = comIf.Connector;
        InterfaceProperty modbusSettings = comIf.Config;

        // ToList takes a snapshot of the matching devices, so the loop walks a fixed list even if
        // the global collection changes.
        foreach (CustomModbus customModbus in globalVars.gCustomModbus
                     .Where(x => !string.IsNullOrEmpty(x.Name) && x.InterfaceType == Fremdsensor.ForeignType.Modbus)
                     .ToList())
        {
            // Despite its name this is a flag: true while the most recently attempted channel of
            // this device failed in this pass.
            var customModbusDeviceFailureCounter = false;
            var portFromComLine = customModbus.GetPortFromComLine(globalVars);
            if (portFromComLine == modbusSettings.stComPortName)
            {
                // Counts down UpdateAllChannels before the channels are processed, so the flag
                // seen by this pass may already be cleared.
                ResetUpdate(customModbus);

                (int licFile, bool valid) licenseState = License.CheckSensorLicense(customModbus.Fermenter, customModbus.SensorType, globalVars, customModbus.Name).ToValueTuple();
                if (licenseState.valid)
                {
                    // Settings are applied once per device; the timeout is then lowered to 500 ms
                    // for each channel below.
                    InitializeRtu(modbusSettings, socket);

                    foreach (CustomModbusChannel channel in customModbus.Channel)
                    {
                        // Channels with ItemFunction None are never read or written.
                        if (channel.ItemFunction != ItemFunction.None)
                        {
                            // Stops polling a device that keeps failing. Example: with the device
                            // OK, channel 1 fails and sets the flag; channel 2 still runs because
                            // the state is OK, but the device is first marked Timeout; if channel
                            // 2 also fails, channel 3 meets flag true and Timeout and is skipped.
                            if (!customModbusDeviceFailureCounter ||
                                customModbus.Sensorstate != Fremdsensor.State.Timeout)
                            {
                                if (customModbusDeviceFailureCounter)
                                {
                                    customModbus.Sensorstate = Fremdsensor.State.Timeout;
                                }

                                lock (comIf.LockObject)
                                {
                                    try
                                    {
                                        // Custom devices get a shorter response timeout than the
                                        // 1000 ms set by InitializeRtu; InitializeRtu restores
                                        // 1000 ms on its next call.
                                        socket.ResponseTimeout = 500; // Msec
                                        Result result = socket.Open();
                                        // If Open does not return Okay, no transfer is attempted
                                        // and that result becomes the failure status of the
                                        // channel.
                                        if (result == Result.Okay)
                                        {
                                            var updateAllChannels = customModbus.UpdateAllChannels;
                                            if (channel.ModbusFunction == ModbusFunction.WriteMultiple ||
                                                channel.ModbusFunction == ModbusFunction.WriteSingle)
                                            {
                                                // Channel, digital and pwm outputs are not written
                                                // here; ResetSingleWriteChannel only ages their
                                                // displayed value.
                                                if (channel.OutputType == Fremdsensor.Outtype.channel ||
                                                    channel.OutputType == Fremdsensor.Outtype.digital ||
                                                    channel.OutputType == Fremdsensor.Outtype.pwm)
                                                {
                                                    ResetSingleWriteChannel(channel);
                                                }
                                                else
                                                {
                                                    // Other output types are written, and the write
                                                    // result decides the channel's status.
                                                    result = WriteModbusRTU(channel, socket);
                                                }

                                                if (channel.ItemFunction == ItemFunction.Value ||
                                                    updateAllChannels)
                                                {
                                                    // Read-back after a write, for value channels or
                                                    // while UpdateAllChannels is set; its result is not
                                                    // stored, so a failed read-back does not mark the
                                                    // channel as failed.
                                                    ReadModbusRtu(channel, socket);
                                                }
                                            }
                                            else if (channel.ItemFunction > ItemFunction.None || updateAllChannels)
                                            {
                                                // Non-write channels are read, and the read result
                                                // decides the channel's status.
                                                result = ReadModbusRtu(channel, socket);
                                            }
                                        }

                                        // The flag is recomputed for every channel, so a success
                                        // after a failure clears it again.
                                        customModbusDeviceFailureCounter = result != Result.Okay;
                                        if (customModbusDeviceFailureCounter)
                                        {
                                            // Pwm and channel outputs keep their own state; only
                                            // the other types record the RTU result and Timeout on
                                            // the channel.
                                            if (channel.OutputType != Fremdsensor.Outtype.pwm &&
                                                channel.OutputType != Fremdsensor.Outtype.channel)
                                            {
                                                channel.ModbusRTUState = result;
                                                channel.Sensorstate = Fremdsensor.State.Timeout;
                                            }

                                            try
                                            {
                                                Log.Information(
                                                    $"CustomModbus {customModbus.Name}.{channel.Name} on Timeout");
                                            }
                                            catch (Exception ex)
                                            {
                                                Log.Error("PipeHandler.CustomModbusThread() triggered an Exception!",
                                                    ex);
                                            }
                                        }
                                        else
                                        {
                                            // One successful channel marks the whole device OK for
                                            // now; the final check after the loop can still turn
                                            // it back to Timeout.
                                            channel.Sensorstate = Fremdsensor.State.OK;
                                            customModbus.Sensorstate = Fremdsensor.State.OK;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // An exception counts as a failure for the next channel's
                                        // check, but the channel's own state is not changed.
                                        customModbusDeviceFailureCounter = true;
                                        Log.Error("PipeHandler.CustomModbusThread() triggered an Exception!", ex);
                                    }
                                    finally
                                    {
                                        try
                                        {
                                            // Closing in finally releases the port after every
                                            // channel, even after an exception.
                                            socket.Close();
                                        }
                                        catch (Exception exx)
                                        {
                                            Log.Error("PipeHandler.CustomModbusThread() triggered an Exception!",
                                                exx);
                                        }
                                    }
                                }

                                // Both waits run after the lock is released, so each attempted
                                // channel adds at least 20 ms to the pass.
                                Thread.Sleep(10); // WriteRead Anfragen zeitlich von Blue-Abfragen entkoppeln
                                Task.Delay(10).Wait();
                            }
                        }
                    }

                    // A device left in a non-OK state counts passes; after modbusRetryCounterLimit
                    // (60) such passes it is forced back to OK so that all its channels are tried
                    // again.
                    if (customModbus.Sensorstate != Fremdsensor.State.OK)
                    {
                        customModbus.RetryCounter++;
                        if (customModbus.RetryCounter >= modbusRetryCounterLimit)
                        {
                            Log.Information($"CustomModbus {customModbus.Name} out of order. -> Resetting");
                            customModbus.RetryCounter = 0;
                            customModbus.Sensorstate = Fremdsensor.State.OK;
                            // Clearing the flag stops the check below from putting the device
                            // straight back into Timeout after the forced reset.
                            customModbusDeviceFailureCounter = false;
                        }
                    }
                }
                else
                {
                    // A license failure marks both RTU and TCP states and sets ConfigurationError
                    // without touching any channel.
                    customModbus.ModbusRTUState = Result.LicenseViolation;
                    customModbus.ModbusTCPState = WSMBT.Result.LicenseViolation;
                    customModbus.Sensorstate = Fremdsensor.State.ConfigurationError;
                }
            }

            if (customModbusDeviceFailureCounter)
            {
                // Whatever state the channel loop left, the device ends in Timeout when its last
                // attempted channel failed, even if an earlier channel had set it OK.
                customModbus.Sensorstate = Fremdsensor.State.Timeout;
            }
        }
    }


    /// <summary>
    /// Limits how long UpdateAllChannels stays on. The counter is compared before it is
    /// incremented: starting from 0, calls 1 to 60 only count up, and call 61 sees 60, clears the
    /// flag and resets the counter, so 60 passes run with all channels updated.
    /// </summary>
    private static void ResetUpdate(CustomModbus customModbusDevice)
    {
        if (customModbusDevice.UpdateAllChannels)
        {
            if (customModbusDevice.UpdateDeactivationCounter++ >= modbusRetryCounterLimit)
            {
                customModbusDevice.UpdateAllChannels = false;
                customModbusDevice.UpdateDeactivationCounter = 0;
            }
        }
    }


    /// <summary>
    /// Ages the displayed value of an output that is not written. A value that is not NaN with
    /// counter 0 sets the counter to 5 on the first call. The next five calls count down to 0, and
    /// the sixth call overall clears the value to NaN and empties OutSource.
    /// </summary>
    private static void ResetSingleWriteChannel(CustomModbusChannel channel)
    {
        if (!float.IsNaN(channel.ModbusResultValue))
        {
            if (channel.DisplayCounter > 0)
            {
                channel.DisplayCounter--;
                if (channel.DisplayCounter <= 0)
                {
                    channel.ModbusResultValue = float.NaN;
                    channel.OutSource = "";
                }
            }
            else
            {
                channel.DisplayCounter = 5;
            }
        }
    }
    /// <summary>
    /// Single-attempt reset read for a custom Modbus sensor, built like ResetForeignSensor but
    /// choosing the register type from ModbusFunction.
    /// </summary>
    private static void ResetModbusSensor(IModbusSensor modbusSensor,InterfaceProperty config, WSMBSControl modbusRtuControl)
    {
        if (modbusRtuControl == null || !modbusRtuControl.PortName.IsSerialPortName())
            return;
        try
        {
            var result = new short[128];
            var register = Fremdsensor.DatatypeToModbusregisters(modbusSensor.DataType);
            InitializeRtu(config, modbusRtuControl);
            modbusRtuControl.Open();
            Result modReadResult = 0;

            // Only the two read functions issue a request; for write functions no read is made and
            // modReadResult keeps its initial 0.
            switch (modbusSensor.ModbusFunction)
            {
                case ModbusFunction.ReadHolding:
                    modReadResult = modbusRtuControl.ReadHoldingRegisters(modbusSensor.ModbusID, modbusSensor.ModbusRegister, register, result);
                    break;
                case ModbusFunction.ReadInput:
                    modReadResult = modbusRtuControl.ReadInputRegisters(modbusSensor.ModbusID, modbusSensor.ModbusRegister, register, result);
                    break;
            }

            // Success puts the sensor back to OK; a failure keeps it in Timeout so later passes
            // try again.
            if (modReadResult == Result.Okay)
            {
                modbusSensor.Sensorstate = Fremdsensor.State.OK;
                modbusSensor.ModbusRTUState = Result.Okay;
            }
            else
            {
                modbusSensor.Sensorstate = Fremdsensor.State.Timeout;
                try
                {
                    Log.Information($"CustomModbus {modbusSensor.Name} out of order.");
                }
                catch (Exception ex)
                {
                    Log.Error("PipeHandler.CustomModbusThread() triggered an Exception!", ex);
                }
            }

            modbusRtuControl.Close();
        }
        catch (Exception ex)
        {
            Log.Error("PipeHandler.CustomModbusThread() triggered an Exception!", ex);
            try
            {
                modbusRtuControl.Close();
            }
            catch (Exception exx)
            {
                Log.Error("PipeHandler.CustomModbusThread() triggered an Exception!", exx);
            }
        }
    }

    /// <summary>
    /// Reads a sensor's registers with up to iMaxRetries (5) attempts. It decodes the value and
    /// sets the state to OK only when a read returns Okay; on failure the caller decides the state.
    /// Exceptions are not caught here.
    /// </summary>
    internal static Result ReadModbusRtu(IModbusSensor modbusSensor, WSMBSControl modbusRtuControl)
    {
        int readtries = 0;
        var result = new short[128];
        var register = Fremdsensor.DatatypeToModbusregisters(modbusSensor.DataType);
        Result modReadResult = 0;
        do
        {
            readtries++;
            switch (modbusSensor.ModbusFunction)
            {
                case ModbusFunction.ReadHolding:
                    modReadResult = modbusRtuControl.ReadHoldingRegisters(modbusSensor.ModbusID, modbusSensor.ModbusRegister, register, result);
                    break;
                case ModbusFunction.ReadInput:
                    modReadResult = modbusRtuControl.ReadInputRegisters(modbusSensor.ModbusID, modbusSensor.ModbusRegister, register, result);
                    break;
                // Write channels are read back from holding registers, so the stored value
                // reflects what the device holds after a write.
                case ModbusFunction.WriteSingle:
                case ModbusFunction.WriteMultiple:
                    modReadResult = modbusRtuControl.ReadHoldingRegisters(modbusSensor.ModbusID, modbusSensor.ModbusRegister, register, result);
                    break;
            }
        } while (modReadResult != Result.Okay && readtries < iMaxRetries);

        if (modReadResult == Result.Okay)
        {
            GetValueFromModbusResult(modbusSensor, result);
            modbusSensor.Sensorstate = Fremdsensor.State.OK;
            modbusSensor.ModbusRTUState = Result.Okay;
        }

        return modReadResult;
    }

    /// <summary>
    /// Decodes the raw registers into ModbusResultValue according to the data type. Data types not
    /// listed leave the previous value in place. ModbusResultValue is a float, so large 32-bit
    /// values lose precision; for example 16777217 is stored as 16777216.
    /// </summary>
    public static void GetValueFromModbusResult(IModbusSensor Sensor, short[] Resultspace)
    {
        switch (Sensor.DataType)
        {
            case Fremdsensor.Datatype.Byte:
                // Convert.ToByte throws OverflowException for register values outside 0 to 255,
                // for example -1 or 300.
                var unsignedByteValue = Convert.ToByte(Resultspace[0]);
                Sensor.ModbusResultValue = unsignedByteValue;
                break;

            case Fremdsensor.Datatype.Short:
                // The register is taken as a signed 16-bit value, so 0xFFFF yields -1.
                var unsignedShortValue = Resultspace[0];
                Sensor.ModbusResultValue = unsignedShortValue;
                break;

            case Fremdsensor.Datatype.Long:
                // OrderBytes arranges the registers by the sensor's DataOrder, and the first four
                // bytes of the result form the 32-bit integer.
                var unsignedIntValue = System.BitConverter.ToInt32(ReadSensor.OrderBytes(Resultspace, Sensor.DataOrder), 0);
                Sensor.ModbusResultValue = unsignedIntValue;
                break;

            case Fremdsensor.Datatype.Float:
            case Fremdsensor.Datatype.Single:
                // Float and Single share one two-register conversion that honours DataOrder.
                Sensor.ModbusResultValue = ReadSensor.CnvBin2Float(Resultspace, Sensor.DataOrder);
                break;

            case Fremdsensor.Datatype.Double:
                // All four registers, as a 64-bit float in the sensor's DataOrder.
                Sensor.ModbusResultValue = (float)ReadSensor.CnvBin2Double(Resultspace, Sensor.DataOrder);
                break;
        }
    }

    /// <summary>
    /// Writes a sensor's OutValue with up to iMaxRetries (5) attempts. ModbusResultValue is NaN
    /// while a write is pending or after one failed, and becomes OutValue only after a successful
    /// write. Exceptions are logged and retried, not thrown.
    /// </summary>
    internal static Result WriteModbusRTU(IModbusSensor modbusSensor, WSMBSControl modbusRTUControl)
    {
        // Non-zero seed, so the loop does not treat "nothing sent yet" as success.
        var ModResult = (Result)400;
        var register = Fremdsensor.DatatypeToModbusregisters(modbusSensor.DataType);
        var result = new short[register];
        var modbusWriteTriesCounter = 0;

        do
        {
            modbusWriteTriesCounter++;
            // The encoder's array replaces the pre-sized buffer, and its length decides what is
            // sent.
            result = ReadSensor.ModbusDataToRegister(modbusSensor, BlueService.globalVariables,
                bVariant: false);
            // Cleared before each attempt so that a failed write never leaves a stale value on
            // display.
            modbusSensor.ModbusResultValue = float.NaN;
            try
            {
                switch (modbusSensor.ModbusFunction)
                {
                    case ModbusFunction.WriteSingle:
                        // A single-register write sends only the first encoded register.
                        ModResult = modbusRTUControl.WriteSingleRegister(modbusSensor.ModbusID, modbusSensor.ModbusRegister, result[0]);
                        break;
                    case ModbusFunction.WriteMultiple:
                        ModResult = modbusRTUControl.WriteMultipleRegisters(modbusSensor.ModbusID, modbusSensor.ModbusRegister, register, result);
                        break;
                    default:
                        // Any other function keeps the non-zero seed, so the loop runs all five
                        // attempts and returns that value.
                        ModResult = (Result)400;
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("WriteModbusRTU triggered an Exception!", ex);
            }
        } while (ModResult != 0 && modbusWriteTriesCounter < iMaxRetries);

        if (ModResult == 0)
        {
            modbusSensor.ModbusResultValue = modbusSensor.OutValue;
        }

        return ModResult;
    }

    /// <summary>
    /// Reads each named Modbus-type Hamilton sensor on this port and stores the result of
    /// HamiltonModbus.ReadHamilton in its ModbusRTUState; an unlicensed sensor gets
    /// LicenseViolation and is not contacted.
    /// </summary>
    public void HamiltonModbusThread()
    {

        var config = BlueService.globalVariables;
        var i = InterfaceProperty.SearchInterface(config.gComInterface, config.NO_OF_INTERFACES, gstInterface);
        for (var index = 0; index < config.NO_OF_HAMILTON; index++)
        {
            Hamilton hami = config.gHamilton[index];
            CommInterface com = config.gComInterface[i];
            InterfaceProperty modbusSettings = com.Config;
            var portFromComLine = hami.GetPortFromComLine(config);
            // The shared control of this interface is used for every sensor in the loop.
            var socket = com.Connector;
            if (hami.stName != "" && portFromComLine == modbusSettings.stComPortName &&
                hami.Type == HamType.Modbus)
            {
                (int licenseFile, bool valid) licState = License.CheckSensorLicense(hami.stFermenter, hami.Sensortype, config, hami.stName).ToValueTuple();
                if (licState.valid)
                {
                    try
                    {
                        InitializeRtu(modbusSettings, socket);
                        lock (com.LockObject)
                        {
                            socket.Open();
                            // Open, read and close stay together under the lock so no other
                            // handler uses the control in between.
                            hami.ModbusRTUState = HamiltonModbus.ReadHamilton(hami, socket);
                            socket.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("PipeHandler.HamiltonModbusThread() triggered an Exception!", ex);
                        try
                        {
                            // An exception from open, read or close is recorded as UnexpectedError
                            // before the close is retried.
                            hami.ModbusRTUState = Result.UnexpectedError;
                            socket.Close();
                        }
                        catch (Exception exx)
                        {
                            Log.Error("PipeHandler.HamiltonModbusThread() triggered an Exception!", exx);
                        }
                    }
                }
                else
                {
                    hami.ModbusRTUState = Result.LicenseViolation;
                }
            }
        }
    }

    /// <summary>
    /// Reads each named BlueVCount device and, when a new Modbus address is pending, sends it.
    /// Unlike the other handlers, the license is checked before the port, so a named device on
    /// another interface can still be marked LicenseViolation here.
    /// </summary>
    public void BlueVCountModbusThread()
    {
        var globalVars = BlueService.globalVariables;
        var interfaceIndex = InterfaceProperty.SearchInterface(globalVars.gComInterface, globalVars.NO_OF_INTERFACES, gstInterface);
        for (int firmaIndex = 0; firmaIndex < globalVars.NO_OF_VCOUNT; firmaIndex++)
        {
            BlueVCount firma = globalVars.gVCount[firmaIndex];
            CommInterface com = globalVars.gComInterface[interfaceIndex];
            InterfaceProperty modbusSettings = com.Config;
            string portFromComLine = firma.GetPortFromComLine(globalVars);
            WSMBSControl socket = com.Connector;
            if (firma.stName != "")
            {
                (int licenseFile, bool valid) licState = License.CheckSensorLicense(firma.stFermenter, firma.Sensortype, globalVars, firma.stName).ToValueTuple();
                if (licState.valid)
                {
                    if (portFromComLine == modbusSettings.stComPortName)
                    {
                        try
                        {
                            lock (com.LockObject)
                            {
                                InitializeRtu(modbusSettings, socket);
                                socket.Open();
                                // ReadVCount gets the device by reference and returns the RTU
                                // result stored on it.
                                firma.ModbusRTUState = VCountModbus.ReadVCount(ref firma, socket);
                                // A new address is sent only while the last sent address differs
                                // from the requested one.
                                if (firma.iModbusAddress_new_sent != firma.iModbusAddress_new)
                                {
                                    VCountModbus.WriteModbusID(ref firma, socket);
                                }

                                socket.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("PipeHandler.BlueVCountModbusThread() triggered an Exception!", ex);
                            try
                            {
                                // Exceptions are recorded as UnexpectedError and the port is
                                // closed in a separate try.
                                firma.ModbusRTUState = Result.UnexpectedError;
                                socket.Close();
                            }
                            catch (Exception exx)
                            {
                                Log.Error("PipeHandler.BlueVCountModbusThread() triggered an Exception!", exx);
                            }
                        }
                    }
                }
                else
                {
                    firma.ModbusRTUState = Result.LicenseViolation;
                }
            }
        }
    }

    /// <summary>
    /// Services every BlueInOne device on this port under the interface lock. A device in state OK
    /// runs a chain of pending actions, each guarded by ModState, then reads its data. A device out
    /// of OK waits for its retry counter to reach iRestarttimeout and then gets restart attempts.
    /// The port is left open between devices and closed once after the loop.
    /// </summary>
    public void BlueInOneThread()
    {
        var globalVars = BlueService.globalVariables;
        var interfaceIndex = InterfaceProperty.SearchInterface(globalVars.gComInterface, globalVars.NO_OF_INTERFACES, gstInterface);
        CommInterface comInterface = globalVars.gComInterface[interfaceIndex];
        WSMBSControl socket = comInterface.Connector;
        InterfaceProperty modbusSettings = comInterface.Config;
        for (int firmaIndex = 0; firmaIndex < globalVars.NO_OF_BLUEINONE; firmaIndex++)
        {
            var firma = globalVars.gBlueInOne[firmaIndex];
            // Counted for every device at the start of each pass, before the port check, and set
            // back to 0 only by a device in state OK or by the restart reset below.
            firma.Data.iRetrycounter++;
            var blueInOnePreferences = firma.Preferences;
            var portFromComLine = blueInOnePreferences.GetPortFromComLine(globalVars);
            if (portFromComLine == modbusSettings.stComPortName && blueInOnePreferences.stName != "")
            {
                (int licenseFile, bool valid) licState = License.CheckSensorLicense(blueInOnePreferences.stFermenter, blueInOnePreferences.Sensortype, globalVars, blueInOnePreferences.stName).ToValueTuple();

                if (licState.valid)
                {
                    try
                    {
                        lock (comInterface.LockObject)
                        {
                            // Marks the interface settings as enabled before the port is opened.
                            modbusSettings.Enabled = true;

                            InitializeRtu(modbusSettings, socket);
                            // Throws after three failed opens; the exception skips this device's
                            // work and is logged by the catch below.
                            OpenModbusCom(socket);

                            if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK)
                            {
                                firma.Data.iRetrycounter = 0;
                                // Every step re-checks ModState, so once a step leaves the device
                                // out of OK the remaining steps in this pass are skipped.
                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK &&
                                    firma.Data.bEnableRelative && !firma.Data.bRelativeEnabled)
                                {
                                    var pwd = "<DEVICE_PASSWORD>".ToCharArray();
                                    // The password is written before relative readings are used,
                                    // and bRelativeEnabled is set only if the device is still OK
                                    // afterwards.
                                    ReadSensor.WritePassword(firma, socket, pwd);
                                    if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK)
                                    {
                                        firma.Data.bRelativeEnabled = true;
                                    }
                                }

                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK &&
                                    firma.Data.bEnableRelative && firma.Data.bRelativeEnabled)
                                {
                                    ReadSensor.ReadRelative(firma, socket);
                                }

                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK && firma.Data.bRefreshAll)
                                {
                                    // Reloads the sensor configuration once, then clears the
                                    // request; calibration, reset, buffer, ID and two-point steps
                                    // set bRefreshAll so the next pass reloads it.
                                    ReadSensor.ReadSensorConfig(firma, socket);
                                    firma.Data.bRefreshAll = false;
                                }

                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK &&
                                    firma.Data.bDo1Pt)
                                {
                                    ReadSensor.DoOnePointCalib(firma, socket);
                                    firma.Data.bRefreshAll = true;
                                    firma.Data.bDo1Pt = false;
                                }

                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK &&
                                    firma.Data.bReset)
                                {
                                    ReadSensor.DoReset(firma, socket);
                                    firma.Data.bRefreshAll = true;
                                    firma.Data.bReset = false;
                                }

                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK &&
                                    firma.Data.iBufferSize_new != firma.Data.iBufferSize && firma.Data.bNewData &&
                                    firma.Data.iBufferSize_new != firma.Data.iBufferSize)
                                {
                                    // The buffer size is written only when a new value differs
                                    // from the current one and bNewData is set; bNewData is then
                                    // consumed.
                                    ReadSensor.SetBuffer(firma, socket);
                                    firma.Data.bRefreshAll = true;
                                    firma.Data.bNewData = false;
                                }

                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK &&
                                    firma.Data.iModbusAddresnew != firma.Data.iModbusAddres && firma.Data.bNewData)
                                {
                                    // After writing a new Modbus ID, the preferences take the new
                                    // ID and GbSave is set so that it is stored.
                                    ReadSensor.SetID(firma, socket);
                                    firma.Data.bRefreshAll = true;
                                    firma.Data.bNewData = false;
                                    blueInOnePreferences.iModbusID = firma.Data.iModbusAddresnew;
                                    BlueService.GbSave = true;
                                }

                                // Handles the three channels of the device one by one.
                                for (int index = 0; index < 3; index++)
                                {
                                    if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK &&
                                        firma.Data.BlueChannel[index].fl2PointCalibValue !=
                                        firma.Data.BlueChannel[index].fl2PointCalibValue_new)
                                    {
                                        // A changed two-point value is written only with bNewData;
                                        // without it, the pending value is discarded by copying
                                        // the current value back.
                                        if (firma.Data.bNewData)
                                        {
                                            ReadSensor.WriteTwoPointCalib(firma, socket, index);
                                            firma.Data.bRefreshAll = true;
                                            firma.Data.bNewData = false;
                                        }
                                        else
                                        {
                                            firma.Data.BlueChannel[index].fl2PointCalibValue_new =
                                                firma.Data.BlueChannel[index].fl2PointCalibValue;
                                        }
                                    }

                                    if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK &&
                                        firma.Data.BlueChannel[index].bDo2Point)
                                    {
                                        ReadSensor.DoTwoPointCalib(firma, socket, index);
                                        firma.Data.bRefreshAll = true;
                                        firma.Data.BlueChannel[index].bDo2Point = false;
                                        // ModState is set back to OK after a two-point
                                        // calibration, so the following steps and the data read
                                        // still run.
                                        blueInOnePreferences.ModState = BlueInOneModbusStates.OK;
                                    }
                                }

                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK)
                                {
                                    ReadSensor.ReadSensorData(ref firma, socket);
                                }
                            }
                            else if (firma.Data.iRetrycounter >= iRestarttimeout)
                            {
                                Log.Information($"Try to restart Sensor {blueInOnePreferences.stName}");
                                ReadSensor.ReadSensorData(ref firma, socket);
                                // When the device answers again, a configuration refresh is
                                // requested and relative mode is armed again, so the password is
                                // written on the next pass.
                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK)
                                {
                                    firma.Data.bRefreshAll = true;
                                    if (firma.Data.bRelativeEnabled)
                                    {
                                        firma.Data.bEnableRelative = true;
                                        firma.Data.bRelativeEnabled = false;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Information(e.ToString());
                    } // interface could not be opened? Cable may be unplugged

                    // The counter is not reset on the OK-less path above, so both restart attempts
                    // run in the same pass: first in the main block, then here with the port
                    // opened again.
                    if (firma.Data.iRetrycounter >= iRestarttimeout)
                    {
                        Log.Information($"Try to restart Sensor {blueInOnePreferences.stName} and Interface {modbusSettings.stComPortName}");
                        try
                        {
                            lock (comInterface.LockObject)
                            {
                                // The port is opened again here in case the earlier exception came
                                // from the port itself.
                                OpenModbusCom(socket);
                                ReadSensor.ReadSensorData(ref firma, socket);
                                if (blueInOnePreferences.ModState == BlueInOneModbusStates.OK)
                                {
                                    firma.Data.bRefreshAll = true;
                                    if (firma.Data.bRelativeEnabled)
                                    {
                                        firma.Data.bEnableRelative = true;
                                        firma.Data.bRelativeEnabled = false;
                                    }

                                    Log.Information(
                                        $"successfuly restarted {blueInOnePreferences.stName} and Interface {modbusSettings.stComPortName}");
                                }
                                else
                                {
                                    Log.Information(
                                        $"failed to restart Sensor {blueInOnePreferences.stName} and Interface {modbusSettings.stComPortName}, {blueInOnePreferences.ModState}");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Warning("Unexpected Exception", ex);
                        }
                    }
                }
                else
                {
                    blueInOnePreferences.ModState = BlueInOneModbusStates.LicenseError;
                }

                // The counter restarts after every restart attempt. Example: a failing device
                // reaches 4 on its fourth polled pass, gets its restart attempts, and starts again
                // from 0.
                if (firma.Data.iRetrycounter >= iRestarttimeout)
                {
                    firma.Data.iRetrycounter = 0;
                }
            }
        }

        try
        {
            // One close for all devices on this port, after the loop.
            socket.Close();
        }
        catch (Exception ex)
        {
            Log.Warning("Exception", ex);
        }
    }

    /// <summary>
    /// Services every BlueVary controller on this port. A controller in state OK may get a
    /// configuration refresh and one- or two-point calibrations for its four sensors, then has its
    /// values read. A controller out of OK gets restart reads once its retry counter reaches
    /// iRestarttimeout. The port stays open across controllers and is closed after the loop.
    /// </summary>
    public void BlueVaryThread()
    {
        var globalVars = BlueService.globalVariables;
        var interfaceIndex = InterfaceProperty.SearchInterface(globalVars.gComInterface, globalVars.NO_OF_INTERFACES, gstInterface);
        CommInterface comInterface = globalVars.gComInterface[interfaceIndex];
        WSMBSControl socket = comInterface.Connector;
        InterfaceProperty modbusSettings = comInterface.Config;
        for (int varyIndex = 0; varyIndex < globalVars.NO_OF_BLUEVARY; varyIndex++)
        {
            BlueVary vary = globalVars.gBlueVary[varyIndex];
            BlueVaryController controller = vary.Controller;
            // Counted for every controller on each pass, before the port check.
            controller.iRetrycounter++;
            if (controller.GetPortFromComLine(globalVars) == modbusSettings.stComPortName && controller.stName != "")
            {
                (int licenseFile, bool valid) licState =
                    License.CheckSensorLicense(controller.stFermenter, controller.Sensortype, globalVars, controller.stName).ToValueTuple();
                if (licState.valid)
                {
                    try
                    {
                        modbusSettings.Enabled = true;

                        InitializeRtu(modbusSettings, socket);
                        // Throws after three failed opens, which skips this controller's work; the
                        // catch below logs it.
                        OpenModbusCom(socket);

                        if (controller.State == BlueInOneModbusStates.OK)
                        {
                            // A controller in state OK starts a fresh count of unsuccessful
                            // passes.
                            controller.iRetrycounter = 0;
                            if (controller.State == BlueInOneModbusStates.OK && controller.bRefreshAll)
                            {
                                Log.Debug($"Refreshing all values at {controller.stName}");
                                // ReadConfigRTU takes the global variables by reference and finds
                                // the controller by name.
                                BlueVaryCommunication.ReadConfigRTU(ref globalVars, controller.stName, socket);
                                controller.bRefreshAll = false;
                            }

                            for (int sensorIndex = 0; sensorIndex < 4; sensorIndex++)
                            {
                                // When sensors 0 and 1 both request a one-point calibration, they
                                // share one call with -1 and both requests are cleared; only the
                                // first loop iteration can find both still set.
                                if (vary.Sensors[0].bDo1Pt && vary.Sensors[1].bDo1Pt)
                                {
                                    var ofsetOrGain = -1;
                                    BlueVaryCommunication.DoOnePointCalibRTU(ref globalVars, controller.stName,
                                        ofsetOrGain, socket);
                                    vary.Sensors[0].bDo1Pt = false;
                                    vary.Sensors[1].bDo1Pt = false;
                                }

                                if (vary.Sensors[sensorIndex].bDo1Pt)
                                {
                                    // A single sensor's request passes its index plus one, so
                                    // sensors 0 to 3 are sent as 1 to 4.
                                    var ofsetOrGain = sensorIndex + 1;
                                    BlueVaryCommunication.DoOnePointCalibRTU(ref globalVars, controller.stName,
                                        ofsetOrGain, socket);
                                    vary.Sensors[sensorIndex].bDo1Pt = false;
                                }

                                // Two-point steps depend on RTUModState, not on State; each sets
                                // bRefreshAll so that the configuration is reloaded on the next
                                // pass.
                                if (controller.RTUModState == Result.Okay &&
                                    vary.Sensors[sensorIndex].fl2PointCalibValue !=
                                    vary.Sensors[sensorIndex].fl2PointCalibValue_new)
                                {
                                    BlueVaryCommunication.WriteTwoPointCalibRTU(vary, socket, sensorIndex);
                                    controller.bRefreshAll = true;
                                }

                                // iDo2Point equal to -1 is the request for a two-point calibration
                                // on this sensor.
                                if (controller.RTUModState == Result.Okay &&
                                    vary.Sensors[sensorIndex].iDo2Point == -1)
                                {
                                    BlueVaryCommunication.DoTwoPointCalibRTU(vary, socket, sensorIndex);
                                    controller.bRefreshAll = true;
                                }
                            }

                            if (controller.State == BlueInOneModbusStates.OK)
                            {
                                BlueVaryCommunication.ReadValuesRTU(ref globalVars, controller.stName, socket);
                            }
                        }
                        else if (controller.iRetrycounter >= iRestarttimeout)
                        {
                            // Unlike BlueInOneThread, the counter is reset before the restart
                            // read, so the second restart block below does not run after this one.
                            controller.iRetrycounter = 0;
                            Log.Information($"Try to restart Sensor {controller.stName}");
                            // A plain value read; if the controller answers again, a configuration
                            // refresh is requested for the next pass.
                            BlueVaryCommunication.ReadValuesRTU(ref globalVars, controller.stName, socket);
                            if (controller.State == BlueInOneModbusStates.OK)
                            {
                                Log.Information("Restart Sensor OK");
                                controller.bRefreshAll = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Information("Exception", e);
                    } // interface could not be opened? Cable may be unplugged

                    // With the counter reset in the path above, this block is reached mainly when
                    // an exception, such as a failed open, ended the main block with the counter
                    // at or above iRestarttimeout.
                    if (controller.iRetrycounter >= iRestarttimeout)
                    {
                        Log.Information($"Try to restart Sensor {controller.stName} and Interface {modbusSettings.stComPortName}");
                        try
                        {
                            OpenModbusCom(socket);
                            BlueVaryCommunication.ReadValuesRTU(ref globalVars, controller.stName, socket);
                            if (controller.State == BlueInOneModbusStates.OK)
                            {
                                controller.bRefreshAll = true;
                                Log.Information(
                                    $"successfuly restarted {controller.stName} and Interface {modbusSettings.stComPortName}");
                            }
                            else
                            {
                                Log.Information(
                                    $"failed to restart Sensor {controller.stName} and Interface {modbusSettings.stComPortName}, {controller.RTUModState}");
                            }
                        }
                        catch (Exception e)
                        {
                            Log.Information(e.ToString());
                        }
                    }
                }
                else
                {
                    // An invalid license sets LicenseError and logs the controller's name without
                    // contacting it.
                    controller.State = BlueInOneModbusStates.LicenseError;
                    Log.Information($"BlueVary License Error {controller.stName}");
                }

                if (controller.iRetrycounter >= iRestarttimeout)
                {
                    // Restarts the count after any restart attempt, so a controller that stays
                    // silent is retried every iRestarttimeout passes.
                    controller.iRetrycounter = 0;
                }
            }
        }


        try
        {
            // Closes the shared control once after all controllers have been handled.
            socket.Close();
        }
        catch (Exception ex)
        {
            Log.Error("PipeHandler.BlueInOneThread() triggered an Exception!", ex);
        }
    }
}
