/*
 * Polls one trace device over Modbus TCP and copies its status words, feed rates, temperature and
 * per-channel glucose and lactate values into the shared `Trace` object, or writes feed setpoints
 * to it first. Each pass connects if needed, polls register 31 until a read succeeds, then runs a
 * chain of reads and writes that depends on `Tracetype`. Every step is guarded by the result of
 * the step before it, so the first failure skips the rest of the pass and leaves its error in
 * `ModbusTCPState`. A failed pass starts again from the top, up to five times, and a final failure
 * becomes an exception.
 */
using System;
using System.Threading;
using WSMBT;

namespace VeldaDor
{
    /// <summary>
    /// Holds no state of its own: the connector and the last Modbus result live on the `Trace`
    /// instance, so they carry over from one call to the next.
    /// </summary>
    public static class Tracecom
    {
        /// <summary>
        /// On success `ModbusTCPState` ends as `None` and the sensor fields hold fresh values;
        /// otherwise this throws after five passes. `gv` is only used to look up source values for
        /// feeds that take their setpoint from another sensor.
        /// </summary>
        public static void readTrace(ref Trace Sensor, Globalvars gv)
        {
            // `trycnt` counts whole passes, capped at 5 by the outer loop. `run` records which
            // step was last started, so the exception can report where the chain stopped.
            int trycnt = 0;
            int run = 0;
            do
            {
                run = 1;
                trycnt++;
                // The connector is created only once and stored on the sensor, so later calls and
                // later passes reuse the same instance.
                if (Sensor.Connector == null)
                {
                    run = 2;
                    Sensor.Connector = new WSMBTControl();
                }
                // One buffer serves every read and write below. A read of one register fills
                // `iOut[0]`; a two-register float uses `iOut[0]` and `iOut[1]`.
                short[] iOut = new short[10];

                // A reconnect happens only after these two results. After any other error, the
                // next read goes out on the existing connection.
                if ((Sensor.ModbusTCPState == WSMBT.Result.ConnectFailed) || (Sensor.ModbusTCPState == WSMBT.Result.InstanceNotExist))
                {
                    run = 3;
                    Sensor.ModbusTCPState = Sensor.Connector.Connect(Sensor.stIP, Sensor.iPort);
                }

                // Register 31 is read up to 10 times until the result is `None`. The code waits
                // one second only when the result is `NotInitialized`, so other errors are retried
                // at once. If every try is `NotInitialized`, this loop takes about 10 seconds.
                int cnt = 0;
                do
                {
                    run = 4;
                    Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 31, 1, iOut);
                    // `iOut[0]` is cast into the main state after every try, including tries that
                    // failed.
                    Sensor.Mainstate = (Trace.Main_Status)iOut[0];
                    cnt++;
                    if (Sensor.ModbusTCPState == WSMBT.Result.NotInitialized)
                    {
                        Thread.Sleep(1000);
                    }
                } while ((cnt < 10) && (Sensor.ModbusTCPState != WSMBT.Result.None));

                // From here on, each step runs only if every earlier step returned `None`. The
                // first failure therefore skips all later steps, and the outer loop repeats the
                // whole pass.
                if (Sensor.ModbusTCPState == WSMBT.Result.None)
                {
                    run = 5;
                    Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 32, 1, iOut);
                    Sensor.Status1 = (Trace.Statusflags1)iOut[0];
                }
                if (Sensor.ModbusTCPState == WSMBT.Result.None)
                {
                    run = 6;
                    Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 33, 1, iOut);
                    Sensor.Status2 = (Trace.Statusflags2)iOut[0];
                }
                if (Sensor.ModbusTCPState == WSMBT.Result.None)
                {
                    run = 7;
                    Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 34, 1, iOut);
                    Sensor.Status3 = (Trace.Statusflags3)iOut[0];
                }
                // The `Sensor` and `Multitrace` branches issue the same register sequence: one
                // feed setpoint at 27–28, temperature at 25–26, and four channels of glucose and
                // lactate.
                if (Sensor.Tracetype == Trace.Type.Sensor)
                {
                    // The setpoint is written only when feed 0 is enabled. The read-back below
                    // runs either way.
                    if ((Sensor.MultiFeed[0].bFeedEnable) && (Sensor.ModbusTCPState == WSMBT.Result.None))
                    {
                        run = 8;
                        Sensorfunctions sensorfunctions = new Sensorfunctions(ref gv);
                        // `stSource` must hold at least one dot, because the part before it and
                        // the part after it are passed to `GetValue`. A source with no dot makes
                        // `stArray[1]` throw.
                        string[] stArray = Sensor.MultiFeed[0].stSource.Split('.');
                        float fSetvalue = 0;
                        if (Sensor.MultiFeed[0].Outsourcetype == Tracefeed.Outtype.Sensor)
                        {
                            // With a `Sensor` source, the setpoint is the current value of that
                            // other sensor as seen through `gv`. Otherwise it is the fixed
                            // `flOutvalue`.
                            fSetvalue = Convert.ToSingle(sensorfunctions.GetValue(stArray[0], stArray[1]).Value);
                        }
                        else
                        {
                            fSetvalue = Sensor.MultiFeed[0].flOutvalue;
                        }
                        // The float is packed into `iOut` as two 16-bit registers in CDAB word
                        // order and written to registers 27 and 28.
                        ReadSensor.CnvFloat2Bin(fSetvalue, ref iOut, DataOrder.CDAB);
                        Sensor.ModbusTCPState = Sensor.Connector.WriteMultipleRegisters(1, 27, 2, iOut);
                    }
                    // Reading registers 27–28 back means `flFeed` holds the value the device
                    // reports, even when no setpoint was written in this pass.
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 9;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 27, 2, iOut);
                        Sensor.MultiFeed[0].flFeed = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }

                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 11;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 25, 2, iOut);
                        Sensor.flTemperature = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    // The four channels occupy consecutive float pairs starting at register 3:
                    // channel k keeps glucose at 3+4k and lactate at 5+4k. For example, channel 2
                    // uses registers 11 and 13.
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 10;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 3, 2, iOut);
                        Sensor.MultiSensor[0].flGlucose = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 12;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 5, 2, iOut);
                        Sensor.MultiSensor[0].flLactate = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 10;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 7, 2, iOut);
                        Sensor.MultiSensor[1].flGlucose = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 12;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 9, 2, iOut);
                        Sensor.MultiSensor[1].flLactate = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 10;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 11, 2, iOut);
                        Sensor.MultiSensor[2].flGlucose = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 12;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 13, 2, iOut);
                        Sensor.MultiSensor[2].flLactate = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 10;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 15, 2, iOut);
                        Sensor.MultiSensor[3].flGlucose = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 12;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 17, 2, iOut);
                        Sensor.MultiSensor[3].flLactate = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                }
                else if (Sensor.Tracetype == Trace.Type.Multitrace)
                {
                    // This branch repeats the `Sensor` branch step for step, with the same
                    // registers, conversions and `run` codes.
                    if ((Sensor.MultiFeed[0].bFeedEnable) && (Sensor.ModbusTCPState == WSMBT.Result.None))
                    {
                        run = 8;
                        Sensorfunctions sensorfunctions = new Sensorfunctions(ref gv);
                        string[] stArray = Sensor.MultiFeed[0].stSource.Split('.');
                        float fSetvalue = 0;
                        if (Sensor.MultiFeed[0].Outsourcetype == Tracefeed.Outtype.Sensor)
                        {
                            fSetvalue = Convert.ToSingle(sensorfunctions.GetValue(stArray[0], stArray[1]).Value);
                        }
                        else
                        {
                            fSetvalue = Sensor.MultiFeed[0].flOutvalue;
                        }
                        ReadSensor.CnvFloat2Bin(fSetvalue, ref iOut, DataOrder.CDAB);
                        Sensor.ModbusTCPState = Sensor.Connector.WriteMultipleRegisters(1, 27, 2, iOut);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 9;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 27, 2, iOut);
                        Sensor.MultiFeed[0].flFeed = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }

                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 11;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 25, 2, iOut);
                        Sensor.flTemperature = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 10;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 3, 2, iOut);
                        Sensor.MultiSensor[0].flGlucose = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 12;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 5, 2, iOut);
                        Sensor.MultiSensor[0].flLactate = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 10;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 7, 2, iOut);
                        Sensor.MultiSensor[1].flGlucose = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 12;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 9, 2, iOut);
                        Sensor.MultiSensor[1].flLactate = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 10;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 11, 2, iOut);
                        Sensor.MultiSensor[2].flGlucose = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 12;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 13, 2, iOut);
                        Sensor.MultiSensor[2].flLactate = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 10;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 15, 2, iOut);
                        Sensor.MultiSensor[3].flGlucose = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                    if (Sensor.ModbusTCPState == WSMBT.Result.None)
                    {
                        run = 12;
                        Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, 17, 2, iOut);
                        Sensor.MultiSensor[3].flLactate = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                    }
                }
                else if (Sensor.Tracetype == Trace.Type.Multifeed)
                {
                    // Multifeed devices report only their four feeds. Feed i uses the register
                    // pair at 193+2i; for example, i = 3 gives registers 199–200. No temperature
                    // or analyte values are read here.
                    for (int i = 0; i < 4; i++)
                    {
                        // Once any feed's write or read fails, the state is no longer `None`, so
                        // every later feed in this pass is skipped.
                        if ((Sensor.MultiFeed[i].bFeedEnable) && (Sensor.ModbusTCPState == WSMBT.Result.None))
                        {
                            Sensorfunctions sensorfunctions = new Sensorfunctions(ref gv);
                            string[] stArray = Sensor.MultiFeed[i].stSource.Split('.');
                            float fSetvalue = 0;
                            if (Sensor.MultiFeed[i].Outsourcetype == Tracefeed.Outtype.Sensor)
                            {
                                fSetvalue = Convert.ToSingle(sensorfunctions.GetValue(stArray[0], stArray[1]).Value);
                            }
                            else
                            {
                                fSetvalue = Sensor.MultiFeed[i].flOutvalue;
                            }
                            ReadSensor.CnvFloat2Bin(fSetvalue, ref iOut, DataOrder.CDAB);
                            // The write for feed i gets position code 21+i; for example, feed 2
                            // gives 23.
                            run = 20 + i + 1;
                            Sensor.ModbusTCPState = Sensor.Connector.WriteMultipleRegisters(1, (ushort)(193 + i * 2), 2, iOut);
                        }
                        if (Sensor.ModbusTCPState == WSMBT.Result.None)
                        {
                            // The read-back position code is 20*i+2; for example, feed 2 gives 42.
                            run = 20 * i + 2;
                            Sensor.ModbusTCPState = Sensor.Connector.ReadHoldingRegisters(1, (ushort)(193 + i * 2), 2, iOut);
                            Sensor.MultiFeed[i].flFeed = ReadSensor.CnvBin2Float(iOut, DataOrder.CDAB);
                        }
                    }
                }

            } while ((trycnt < 5) && (Sensor.ModbusTCPState != WSMBT.Result.None));

            // This is reached only after five passes, or earlier once a pass ends in `None`. The
            // message carries the sensor name, its IP, the last Modbus result and the last
            // position code.
            if (Sensor.ModbusTCPState != WSMBT.Result.None)
            {
                throw new Exception("Com Error on Modbus TCP: " + Sensor.stName + " , " + Sensor.stIP + " , " + Sensor.ModbusTCPState.ToString() + " , Position " + run.ToString());
            }
        }
    }
}
