/*
 * Reads and reconfigures a BlueVCount device over Modbus RTU through a WSMBSControl. ReadVCount
 * reads the ID register and then pressure, temperature and volume, each with up to three attempts
 * and a 25 ms blocking pause after every attempt; each step runs only if the one before it
 * succeeded. It stores only non-NaN readings and uses the device's iRetrycounter to decide when
 * stale values become NaN. WriteModbusID writes a new bus address and, on success, switches the
 * object to it.
 */
using System.Threading.Tasks;
using WSMBS;

namespace VeldaDor
{
    public static class VCountModbus
    {
        /// <summary>
        /// Attempt limit per step: in the worst case ReadVCount makes 4 steps × 3 attempts = 12
        /// calls with 300 ms of pauses, in the best case 4 calls with 100 ms.
        /// </summary>
        private const int iMaxretries = 3;
        private const int delay = 25;

        /// <summary>
        /// The ref is never reassigned; only fields of the passed object change, and a null
        /// argument throws on first access.
        /// </summary>
        public static Result ReadVCount(ref BlueVCount blueVCount, WSMBSControl ModbusHandler)
        {
            float flVol = float.NaN;
            float flTemp = float.NaN;
            float flPressure = float.NaN;
            int iRetries = 0;
            // One buffer is reused by every read; at most two registers go into it, so only
            // iBin[0] and iBin[1] matter.
            short[] iBin = new short[20];
            Result FuncResult = Result.NotInit;
            do
            {
                iRetries++;
                // The address is cast to byte, so only its low 8 bits select the device.
                FuncResult = ModbusHandler.ReadHoldingRegisters(
                    (byte)blueVCount.iModbusAddress,        // Address
                    0x000D,                                 // StartAdress = 13
                    1,                                      // Number of registers = 1
                    iBin);
                if (FuncResult == Result.Done)
                {
                    // The register arrives as a signed short widened to int, so values above
                    // 0x7FFF are stored as negative numbers.
                    blueVCount.iID = iBin[0];
                }
                // Pauses after every attempt, successful or not, and blocks the calling thread
                // while it waits.
                Task.Delay(delay).Wait();
            } while (FuncResult != Result.Done && iRetries < iMaxretries);
            // Reset so each later step gets its own three attempts.
            iRetries = 0;
            //**** read pressure
            if (FuncResult == Result.Done)
            {
                // Each later block runs only if every step before it succeeded, so one failed step
                // skips the rest and their locals stay NaN.
                FuncResult = Result.Implicationerror;
                do
                {
                    iRetries++;
                    FuncResult = ModbusHandler.ReadHoldingRegisters(
                        (byte)blueVCount.iModbusAddress,        // Address
                        0x0005,                                 // StartAdress = 5
                        2,                                      // Number of registers = 2
                        iBin);
                    if (FuncResult == Result.Done)
                    {
                        // The two registers become a float through ReadSensor.CnvBin2Float in DCBA
                        // order; a NaN result leaves the stored value untouched, yet the attempt
                        // still counts as Done and ends the loop.
                        flPressure = ReadSensor.CnvBin2Float(iBin, DataOrder.DCBA);
                        if (!float.IsNaN(flPressure))
                        {
                            blueVCount.flPressure = flPressure;
                        }
                    }
                    Task.Delay(delay).Wait();
                } while (FuncResult != Result.Done && iRetries < iMaxretries);
                iRetries = 0;
            }

            //**** read temperature
            if (FuncResult == Result.Done)
            {
                FuncResult = Result.Implicationerror;
                do
                {
                    iRetries++;
                    FuncResult = ModbusHandler.ReadHoldingRegisters(
                        (byte)blueVCount.iModbusAddress,        // Address
                        0x0009,                                 // StartAdress = 9
                        2,                                      // Number of registers = 2
                        iBin);
                    if (FuncResult == Result.Done)
                    {
                        flTemp = ReadSensor.CnvBin2Float(iBin, DataOrder.DCBA);
                        if (!float.IsNaN(flTemp))
                        {
                            blueVCount.flTemperature = flTemp;
                        }
                    }
                    Task.Delay(delay).Wait();
                } while (FuncResult != Result.Done && iRetries < iMaxretries);
                iRetries = 0;
            }

            // read volume
            if (FuncResult == Result.Done)
            {
                FuncResult = Result.Implicationerror;
                do
                {
                    iRetries++;
                    FuncResult = ModbusHandler.ReadHoldingRegisters(
                        (byte)blueVCount.iModbusAddress,        // Address
                        0x0001,                                 // StartAdress = 1
                        2,                                      // Number of registers = 2
                        iBin);
                    if (FuncResult == Result.Done)
                    {
                        flVol = ReadSensor.CnvBin2Float(iBin, DataOrder.DCBA);
                        if (!float.IsNaN(flVol))
                        {
                            blueVCount.flVolume = flVol;
                        }
                    }
                    Task.Delay(delay).Wait();
                } while (FuncResult != Result.Done && iRetries < iMaxretries);
                iRetries = 0;
            }

            // Eventually set not a number as measured value
            if (float.IsNaN(flVol) || float.IsNaN(flPressure) || float.IsNaN(flTemp))
            {
                // A skipped step counts too, since its local was never set; e.g. if the pressure
                // read fails three times, temperature and volume are skipped, all three locals are
                // NaN and the counter rises by one.
                blueVCount.iRetrycounter++;
            }
            else
            {
                // Only a cycle with all three values valid resets the count.
                blueVCount.iRetrycounter = 0;
            }
            if (float.IsNaN(flPressure))
            {
                // A stale pressure survives one incomplete cycle: after the first the counter is 1
                // and the old value stays; after a second consecutive incomplete cycle without
                // pressure it is 2 and pressure becomes NaN.
                if (blueVCount.iRetrycounter >= 2)
                {
                    blueVCount.flPressure = float.NaN;
                }
            }
            if (float.IsNaN(flTemp))
            {
                if (blueVCount.iRetrycounter >= 2)
                {
                    blueVCount.flTemperature = float.NaN;
                }
            }
            if (float.IsNaN(flVol))
            {
                // In a run of incomplete cycles the last volume survives cycles 2 and 3 and is
                // replaced by NaN on the fourth.
                if (blueVCount.iRetrycounter >= 4) // Because volume value gets read as 3rd, it need one retry more
                {
                    blueVCount.flVolume = float.NaN;
                }
            }
            // Done only if all four steps succeeded; otherwise the result of the last attempt of
            // the first step that failed.
            return FuncResult;
        }

        /// <summary>
        /// Unlike ReadVCount, there is no pause between attempts here.
        /// </summary>
        public static Result WriteModbusID(ref BlueVCount SensorPointer, WSMBSControl ModbusHandler)
        {
            int iRetries = 0;
            Result FuncResult = Result.NotInit;
            do
            {
                iRetries++;
                // Addressed to the current, old address, with the new address cast to short.
                FuncResult = ModbusHandler.WriteSingleRegister(
                    (byte)SensorPointer.iModbusAddress,     // Address   = old address
                    0x1A00,                                 // StartAdress = new address
                    (short)SensorPointer.iModbusAddress_new // new address
                    );
                if (FuncResult == Result.Done)
                {
                    // Only on success does the object switch addresses; after three failures
                    // iModbusAddress is unchanged and later reads still target the old address.
                    SensorPointer.iModbusAddress_new_sent = SensorPointer.iModbusAddress_new;
                    SensorPointer.iModbusAddress = SensorPointer.iModbusAddress_new;
                }
            } while (FuncResult != Result.Done && iRetries < iMaxretries);

            // Returns Done on success, otherwise the result of the third failed attempt.
            return FuncResult;
        }
    }
}
