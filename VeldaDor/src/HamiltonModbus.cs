/*
 * Reads a sensor's identity strings and channel mask, then the name and measurement of each
 * present channel, from Modbus input registers through a WSMBSControl handler, and writes them
 * into the Hamilton object. ReadHamilton runs these steps in a fixed order and stops at the first
 * step that still fails after its retries, returning that Result. Each helper makes up to
 * iMaxretries attempts and writes into the device or HamValue only when an attempt succeeds. Two
 * tables map channels to the start registers of their name and value blocks, and the PMC table
 * lists only PMC1, PMC2 and PMC6.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WSMBS;

namespace VeldaDor
{
    public static class HamiltonModbus
    {
        /// <summary>
        /// Counts attempts, not extra retries: with 3, each helper calls ReadInputRegisters at most
        /// three times.
        /// </summary>
        private const int iMaxretries = 3;

        /// <summary>
        /// Pairs the start register of a channel's 8-register name block with the start register of
        /// its value block; the HamRegisters values are cast to ushort and used as addresses.
        /// </summary>
        private struct ChannelRegisters
        {
            public readonly HamRegisters description;
            public readonly HamRegisters value;
 
            public ChannelRegisters(HamRegisters desc, HamRegisters val)
            {
                this.description = desc;
                this.value = val;
            }
        }

        /// <summary>
        /// PMC3 to PMC5 have no entry, so ReadHamilton never reads them.
        /// </summary>
        private static readonly Dictionary<HamValue.HamChannels, ChannelRegisters> pmcRegisters =
            new Dictionary<HamValue.HamChannels, ChannelRegisters>
            {
                { HamValue.HamChannels.PMC1, new ChannelRegisters(HamRegisters.DescPmc1, HamRegisters.ValuePmc1) },
                { HamValue.HamChannels.PMC2, new ChannelRegisters(HamRegisters.DescPmc2, HamRegisters.ValuePmc2) },
                { HamValue.HamChannels.PMC6, new ChannelRegisters(HamRegisters.DescPmc6, HamRegisters.ValuePmc6) }
            };

        private static readonly Dictionary<HamValue.HamChannels, ChannelRegisters> smcRegisters =
            new Dictionary<HamValue.HamChannels, ChannelRegisters>
            {
                { HamValue.HamChannels.SMC1, new ChannelRegisters(HamRegisters.DescSmc1, HamRegisters.ValueSmc1) },
                { HamValue.HamChannels.SMC2, new ChannelRegisters(HamRegisters.DescSmc2, HamRegisters.ValueSmc2) },
                { HamValue.HamChannels.SMC3, new ChannelRegisters(HamRegisters.DescSmc3, HamRegisters.ValueSmc3) },
                { HamValue.HamChannels.SMC4, new ChannelRegisters(HamRegisters.DescSmc4, HamRegisters.ValueSmc4) },
                { HamValue.HamChannels.SMC5, new ChannelRegisters(HamRegisters.DescSmc5, HamRegisters.ValueSmc5) },
                { HamValue.HamChannels.SMC6, new ChannelRegisters(HamRegisters.DescSmc6, HamRegisters.ValueSmc6) },
                { HamValue.HamChannels.SMC7, new ChannelRegisters(HamRegisters.DescSmc7, HamRegisters.ValueSmc7) },
                { HamValue.HamChannels.SMC8, new ChannelRegisters(HamRegisters.DescSmc8, HamRegisters.ValueSmc8) },
                { HamValue.HamChannels.SMC9, new ChannelRegisters(HamRegisters.DescSmc9, HamRegisters.ValueSmc9) }
            };

        /// <summary>
        /// Each step runs only if every earlier one succeeded, so SUCCESS comes back only when all
        /// reads did; a later failure leaves fields written by earlier steps in place.
        /// </summary>
        public static Result ReadHamilton(Hamilton device, WSMBSControl handler)
        {
            Result resultreadHamilton = ReadPartNumber(device, handler);
            if (resultreadHamilton == Result.SUCCESS)
                resultreadHamilton = ReadSensorName(device, handler);
            if (resultreadHamilton == Result.SUCCESS)
                resultreadHamilton = ReadSerialNumber(device, handler);
            // The channel mask is read before the loops below, which filter channels with
            // device.HasChannel.
            if (resultreadHamilton == Result.SUCCESS)
                resultreadHamilton = ReadAvailableChannels(device, handler);

            // A failure inside one channel leaves the loop, so later channels cannot overwrite
            // the result.
            if (resultreadHamilton == Result.SUCCESS)
                foreach (var channel in pmcRegisters.Keys.Where(channel => device.HasChannel(channel)))
                {
                    var r = pmcRegisters[channel];
                    // device.Values[(int)channel] must already hold a HamValue; the enum value is
                    // used directly as the array index.
                    resultreadHamilton = ReadXmcName(handler, device.iModbusAddress, r.description, device.Values[(int)channel]);
                    if (resultreadHamilton == Result.SUCCESS)
                        resultreadHamilton = ReadPmcValue(handler, device.iModbusAddress, r.value, device.Values[(int)channel]);
                    if (resultreadHamilton != Result.SUCCESS)
                        break;
                }

            // Skipped entirely if any PMC read failed.
            if (resultreadHamilton == Result.SUCCESS)
                foreach (var channel in smcRegisters.Keys.Where(channel => device.HasChannel(channel)))
                {
                    var r = smcRegisters[channel];
                    resultreadHamilton = ReadXmcName(handler, device.iModbusAddress, r.description, device.Values[(int)channel]);
                    if (resultreadHamilton == Result.SUCCESS)
                        resultreadHamilton = ReadSmcValue(handler, device.iModbusAddress, r.value, device.Values[(int)channel]);
                    if (resultreadHamilton != Result.SUCCESS)
                        break;
                }
            return resultreadHamilton;
        }

        private static Result ReadPartNumber(Hamilton device, WSMBSControl ModbusHandler)
        {
            int retries = 0;
            short[] unittemp = new short[8];


            Result result;
            // Loops until an attempt succeeds or retries reaches iMaxretries; the Result of the
            // last attempt is returned.
            do
            {
                retries++;
                // Eight registers are turned into the part number string by
                // ReadSensor.ShortArrayToString; a failed attempt leaves stPartNumber unchanged.
                result = ModbusHandler.ReadInputRegisters((byte)device.iModbusAddress, 1279, 8, unittemp);
                if (result == Result.SUCCESS) { device.stPartNumber = ReadSensor.ShortArrayToString(unittemp); }

            } while ((result != Result.SUCCESS) && (retries < iMaxretries));

            return result;
        }

        private static Result ReadSensorName(Hamilton device, WSMBSControl ModbusHandler)
        {
            int retries = 0;
            short[] unittemp = new short[8];


            Result result;
            do
            {
                retries++;
                result = ModbusHandler.ReadInputRegisters((byte)device.iModbusAddress, 1287, 8, unittemp);
                if (result == Result.SUCCESS) { device.stSensorName = ReadSensor.ShortArrayToString(unittemp); }

            } while ((result != Result.SUCCESS) && (retries < iMaxretries));

            return result;

        }

        private static Result ReadSerialNumber(Hamilton device, WSMBSControl ModbusHandler)
        {
            int retries = 0;
            short[] unittemp = new short[8];


            Result result;
            do
            {
                retries++;
                result = ModbusHandler.ReadInputRegisters((byte)device.iModbusAddress, 1311, 8, unittemp);
                if (result == Result.SUCCESS) { device.stSensorID = ReadSensor.ShortArrayToString(unittemp); }

            } while ((result != Result.SUCCESS) && (retries < iMaxretries));

            return result;
        }

        private static Result ReadAvailableChannels(Hamilton device, WSMBSControl ModbusHandler)
        {
            int retries = 0;
            short[] unittemp = new short[2];


            Result result;
            do
            {
                retries++;
                result = ModbusHandler.ReadInputRegisters((byte)device.iModbusAddress, 2047, 2, unittemp);
                // Register 0 gives the low 16 bits of channelMask and register 1 the high 16 bits.
                if (result == Result.SUCCESS) { device.channelMask = (uint)(unittemp[0] + (unittemp[1] << 16)); }

            } while ((result != Result.SUCCESS) && (retries < iMaxretries));

            return result;
        }

        /// <summary>
        /// Serves every channel: the start register comes from the channel tables, and the decoded
        /// 8-register string goes into target.stName.
        /// </summary>
        private static Result ReadXmcName(WSMBSControl ModbusHandler, uint modbusId, HamRegisters register, HamValue target)
        {
            int retries = 0;
            short[] unittemp = new short[8];

            Result result;
            do
            {
                retries++;
                result = ModbusHandler.ReadInputRegisters((byte)modbusId, (ushort)register, 8, unittemp);
                if (result == Result.SUCCESS) { target.stName = ReadSensor.ShortArrayToString(unittemp); }
            } while ((result != Result.SUCCESS) && (retries < iMaxretries));

            return result;
        }

        private static Result ReadPmcValue(WSMBSControl ModbusHandler, uint modbusId, HamRegisters register, HamValue target)
        {
            int retries = 0;
            short[] unittemp = new short[10];
            Result result;
            do
            {
                retries++;
                // Ten registers: 0-1 unit, 2-3 dfErg, 4-5 state, 6-7 dfmin, 8-9 dfmax; each
                // two-register float is copied into a new two-element array for CnvBin2Float.
                result = ModbusHandler.ReadInputRegisters((byte)modbusId, (ushort)register, 10, unittemp);
                if (result == Result.SUCCESS)
                {
                    // The mask turns the sign-extended short into 0 to 65535 before adding, so a
                    // low word of 0x8000 adds 32768 rather than -32768. The high word needs no
                    // mask because << 16 pushes the extra sign bits out of the 32 bits. Example:
                    // words {4, 0} give wUnit 4.
                    target.wUnit = (uint)((unittemp[0] & 0xFFFF) + (unittemp[1] << 16));
                    target.dfErg = ReadSensor.CnvBin2Float(unittemp.AsSpan(2, 2).ToArray(), DataOrder.CDAB);
                    target.wState = (uint)((unittemp[4] & 0xFFFF) + (unittemp[5] << 16));
                    target.dfmin = ReadSensor.CnvBin2Float(unittemp.AsSpan(6, 2).ToArray(), DataOrder.CDAB);
                    target.dfmax = ReadSensor.CnvBin2Float(unittemp.AsSpan(8, 2).ToArray(), DataOrder.CDAB);
                }
            } while ((result != Result.SUCCESS) && (retries < iMaxretries));
            return result;
        }

        private static Result ReadSmcValue(WSMBSControl ModbusHandler, uint modbusId, HamRegisters register, HamValue target)
        {
            int retries = 0;
            short[] unittemp = new short[6];
            Result result;
            do
            {
                retries++;
                // Only six registers: unit in 0-1 and dfErg in 2-3. Registers 4-5 are read but not
                // used, and wState, dfmin and dfmax keep whatever they held.
                result = ModbusHandler.ReadInputRegisters((byte)modbusId, (ushort)register, 6, unittemp);
                if (result == Result.SUCCESS)
                {
                    target.wUnit = (uint)((unittemp[0] & 0xFFFF) + (unittemp[1] << 16));
                    target.dfErg = ReadSensor.CnvBin2Float(unittemp.AsSpan(2, 2).ToArray(), DataOrder.CDAB);
                }
            } while ((result != Result.SUCCESS) && (retries < iMaxretries));
            return result;
        }
    }
}
