/*
 * Reads and writes the registers of a Modbus device through a WSMBSControl and converts between
 * 16-bit register words and floats, integers and ASCII strings. The Read methods fill fields of a
 * BlueInOne object. Each request goes through ModbusRequest, which makes up to MAXRETRIES
 * attempts. A local ModbusError counter makes the guarded requests after a failure in the same
 * method be skipped. Floats on the main address are decoded with CnvBin2Float and the fixed CDAB
 * order, and the write methods return 0 on success and 1, or a failure count, otherwise. A second
 * group builds register arrays for other sensors' outputs: it takes a live value from
 * Sensorfunctions or a stored value and encodes it by data type and word order through
 * GetResultspaceFromValue.
 */
using VeldaDor.Interfaces;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using WSMBS;

namespace VeldaDor
{
    /// <summary>
    /// All members are static and keep no state between calls apart from the logger; device values
    /// live in the BlueInOne object passed to each method.
    /// </summary>
    public class ReadSensor
    {

        /// <summary>
        /// Resolved once, when the class is first used; in this class it only logs failed
        /// conversions in CnvBin2Float.
        /// </summary>
        private static readonly ILog<ReadSensor> Log = LogProvider.GetLogger().GetService<ILog<ReadSensor>>();

        /// <summary>
        /// Attempt limit for one read or write in ModbusRequest and ModbusWrite. Combined with the
        /// up-to-three re-reads in ReadSensorData and ReadRelative, one value can cost up to 3 × 10
        /// = 30 bus requests.
        /// </summary>
        private const int MAXRETRIES = 10;
        /// <summary>
        /// Word order used for every float on the main device address. CDAB means the first
        /// register is the low word, so registers {0x0000, 0x3F80} decode to 1.0f (see OrderBytes).
        /// </summary>
        private const DataOrder DATAORDER = DataOrder.CDAB;

        /// <summary>
        /// Polls live values: one float per channel at 4096 + 32*i (channel 2 → 4160), then
        /// humidity, pressure, temperature, registers 112 and 4521, and the counter/pointer triple.
        /// It ends by setting Preferences.ModState from the shared error count.
        /// </summary>
        public static void ReadSensorData(ref BlueInOne SensorPointer, WSMBSControl ModbusHandler)
        {
            // Shared failure count for the whole poll. Once it is nonzero, every later block skips
            // its request and only increments it, so a single failed read makes ModState end as
            // Timeout.
            short ModbusError = 0;
            // Reused for every request, so its contents belong only to the read that just
            // succeeded.
            short[] Resultspace = new short[32];
            short ReadRetries = 0;
            int i;

            for (i = 0; i < SensorPointer.Data.BlueChannel.Length; i++)
            {                
                // Reads the channel value again while it is above 100, with at most three reads in
                // all. After the third read the value is kept even if it is still above 100. A
                // failed read ends the loop at once because ModbusError becomes nonzero.
                do
                {
                    ReadRetries++;
                    if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4096 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    { SensorPointer.Data.BlueChannel[i].flSignalResult = CnvBin2Float(Resultspace, DATAORDER); }
                    else ModbusError++;
                } while ((ModbusError == 0) && (SensorPointer.Data.BlueChannel[i].flSignalResult > 100) && (ReadRetries < 3));
                // Reset so that the next channel gets its own three reads.
                ReadRetries = 0;
            }

            do
            {
                ReadRetries++;
                // Absolute humidity at 4196, with the same above-100 re-read rule; the next three
                // values sit two registers apart at 4194, 4192 and 4198.
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4196, 2, Resultspace) == BlueInOneModbusStates.OK))
                { SensorPointer.Data.flHumidityAbs = CnvBin2Float(Resultspace, DATAORDER); }
                else ModbusError++;
            } while ((ModbusError == 0) && (SensorPointer.Data.flHumidityAbs > 100) && (ReadRetries < 3));
            ReadRetries = 0;

            do
            {
                ReadRetries++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4194, 2, Resultspace) == BlueInOneModbusStates.OK))
                { SensorPointer.Data.flHumidityRel = CnvBin2Float(Resultspace, DATAORDER); }
                else ModbusError++;
            } while ((ModbusError == 0) && (SensorPointer.Data.flHumidityRel > 100) && (ReadRetries < 3));
            ReadRetries = 0;

            do
            {
                ReadRetries++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4192, 2, Resultspace) == BlueInOneModbusStates.OK))
                { SensorPointer.Data.flPressure = CnvBin2Float(Resultspace, DATAORDER); }
                else ModbusError++;
            } while ((ModbusError == 0) && (SensorPointer.Data.flPressure > 100) && (ReadRetries < 3));
            ReadRetries = 0;

            // Temperature uses 1000 as its re-read limit instead of 100.
            do
            {
                ReadRetries++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4198, 2, Resultspace) == BlueInOneModbusStates.OK))
                { SensorPointer.Data.flTemperature = CnvBin2Float(Resultspace, DATAORDER); }
                else ModbusError++;
            } while ((ModbusError == 0) && (SensorPointer.Data.flTemperature > 1000) && (ReadRetries < 3));

            // Register 112 is also the one DoOnePointCalib writes -1 to.
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 112, 1, Resultspace) == BlueInOneModbusStates.OK))
            { SensorPointer.Data.iDo1Point = Resultspace[0]; }         
            else ModbusError++;

            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4521, 1, Resultspace) == BlueInOneModbusStates.OK))
            { SensorPointer.Data.iState = Resultspace[0]; }      
            else ModbusError++;

            // Three words are read: word 0 is the high half of the pointer, word 1 the counter,
            // and word 2 the low half of the pointer.
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4228, 3, Resultspace) == BlueInOneModbusStates.OK))
            {
                SensorPointer.Data.iMeasureCounter = Resultspace[1];
                // Word 0 is sign-extended, so a high word of 0x8000 or more gives a negative
                // pointer.
                SensorPointer.Data.iMeasurePointer = Resultspace[0] * 65536;
                // Masking turns the sign-extended short into 0..65535. For example, word 0 = 1 and
                // word 2 = -1 (0xFFFF) give 65536 + 65535 = 131071.
                SensorPointer.Data.iMeasurePointer += Resultspace[2] & 0xFFFF;
            }
            else ModbusError++;

            // Any failure counted above maps to Timeout; fields whose blocks were skipped keep
            // their earlier values.
            if (ModbusError > 0) { SensorPointer.Preferences.ModState = BlueInOneModbusStates.Timeout; }
            else { SensorPointer.Preferences.ModState = BlueInOneModbusStates.OK; }

        }

        /// <summary>
        /// Same per-channel loop as in ReadSensorData, but at 4112 + 32*i (16 registers higher),
        /// stored into flSignalRealative; Preferences.ModState is not touched.
        /// </summary>
        public static void ReadRelative(BlueInOne SensorPointer, WSMBSControl ModbusHandler)
        {
            short ModbusError = 0;
            short[] Resultspace = new short[32];
            short ReadRetries = 0;
            int i;

            for (i = 0; i < SensorPointer.Data.BlueChannel.Length; i++)
            {
                do
                {
                    ReadRetries++;
                    if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4112 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    { SensorPointer.Data.BlueChannel[i].flSignalRealative = CnvBin2Float(Resultspace, DATAORDER); }
                    else ModbusError++;
                } while ((ModbusError == 0) && (SensorPointer.Data.BlueChannel[i].flSignalRealative > 100) && (ReadRetries < 3));
                ReadRetries = 0;
            }
        }

        /// <summary>
        /// Reads one two-word value from each of six further addresses, iModbusID + 1 to iModbusID
        /// + 6, always from register 1. These values are decoded with CnvBin2FloatSpecial instead
        /// of the CDAB order, and a counted failure skips every later address.
        /// </summary>
        public static void ReadSensorDataExtended(BlueInOne SensorPointer, WSMBSControl ModbusHandler)
        {
            short ModbusError = 0;
            short[] Resultspace = new short[32];

            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)(SensorPointer.Preferences.iModbusID + 1), 1, 2, Resultspace) == BlueInOneModbusStates.OK)) //id 2
            {
                SensorPointer.Data.flSpecialCO2 = CnvBin2FloatSpecial(Resultspace);
            }
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)(SensorPointer.Preferences.iModbusID + 2), 1, 2, Resultspace) == BlueInOneModbusStates.OK))//id 3
            {
                SensorPointer.Data.flSpecialO2 = CnvBin2FloatSpecial(Resultspace);
            }
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)(SensorPointer.Preferences.iModbusID + 3), 1, 2, Resultspace) == BlueInOneModbusStates.OK)) //id 4
            {
                SensorPointer.Data.flSpecialAbsHum = CnvBin2FloatSpecial(Resultspace);
            }
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)(SensorPointer.Preferences.iModbusID + 4), 1, 2, Resultspace) == BlueInOneModbusStates.OK)) //id 5
            {
                SensorPointer.Data.flSpecialRelHum = CnvBin2FloatSpecial(Resultspace);
            }
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)(SensorPointer.Preferences.iModbusID + 5), 1, 2, Resultspace) == BlueInOneModbusStates.OK))//id 6
            {
                SensorPointer.Data.flSpecialPressure = CnvBin2FloatSpecial(Resultspace);
            }
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)(SensorPointer.Preferences.iModbusID + 6), 1, 2, Resultspace) == BlueInOneModbusStates.OK))//id 7
            {
                SensorPointer.Data.flSpecialTemperature = CnvBin2FloatSpecial(Resultspace);
            }
            return;
        }

        /// <summary>
        /// Reads per-channel configuration and calibration data, then device-wide settings, the
        /// serial number, the sensor ID and the key. At least three channels must exist, because
        /// the three 2-point values are stored into channels 0, 1 and 2 by index.
        /// </summary>
        public static void ReadSensorConfig(BlueInOne SensorPointer, WSMBSControl ModbusHandler)
        {
            short ModbusError = 0;
            short[] Resultspace = new short[32];

            for (int i = 0; i < SensorPointer.Data.BlueChannel.Length; i++)
            {

                // This request has no ModbusError check, so it is sent, and stored on success,
                // even after an earlier channel failed. The other reads in the loop are skipped
                // once ModbusError is nonzero.
                if ((ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4098 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].flAnalogLowerLimit = CnvBin2Float(Resultspace, DATAORDER);
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4100 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].flAnalogUpperLimit = CnvBin2Float(Resultspace, DATAORDER);
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4102 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].flAnalogSlope = CnvBin2Float(Resultspace, DATAORDER);
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4104 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].flAnalogOffset = CnvBin2Float(Resultspace, DATAORDER);
                else ModbusError++;
                // Per-channel floats lie two registers apart from 4098 to 4110, with a stride of
                // 32 between channels: channel 1 starts at 4130.
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4106 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].flValueFirstCalib = CnvBin2Float(Resultspace, DATAORDER);
                else ModbusError++;

                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(0 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].fl2PtKorr = CnvBin2Float(Resultspace, DATAORDER);
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4108 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].fl1PtKorr = CnvBin2Float(Resultspace, DATAORDER);
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4110 + (32 * i)), 2, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].fl2PtKorr = CnvBin2Float(Resultspace, DATAORDER);
                else ModbusError++;

                // Calibration counters use a stride of 96 per channel, so channel 1 reads 4320 to
                // 4323.
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4224 + (96 * i)), 1, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].iLast1PtCalib = Resultspace[0];
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4225 + (96 * i)), 1, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].i1PtCalibCounter = Resultspace[0];
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4226 + (96 * i)), 1, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].iLast2PtCalib = Resultspace[0];
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4227 + (96 * i)), 1, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].i2PtCalibCounter = Resultspace[0];
                else ModbusError++;

                // Three registers are requested, but CnvBin2String gets the whole 32-word buffer.
                // It turns up to 16 words into text and stops at the first zero byte.
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4240 + (96 * i)), 3, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].stGas = CnvBin2String(Resultspace);
                else ModbusError++;
                if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, (ushort)(4272 + (96 * i)), 3, Resultspace) == BlueInOneModbusStates.OK))
                    SensorPointer.Data.BlueChannel[i].stWorker = CnvBin2String(Resultspace);
                else ModbusError++;
            }

            // Addresses 0, 16 and 32 are the ones WriteTwoPointCalib writes, so these reads fetch
            // the stored 2-point values back.
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 0, 2, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.BlueChannel[0].fl2PointCalibValue = CnvBin2Float(Resultspace, DATAORDER);
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 16, 2, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.BlueChannel[1].fl2PointCalibValue = CnvBin2Float(Resultspace, DATAORDER);
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 32, 2, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.BlueChannel[2].fl2PointCalibValue = CnvBin2Float(Resultspace, DATAORDER);
            else ModbusError++;

            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 113, 1, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.iPressureSource = Resultspace[0];
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 50, 2, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.flPressureOffset = CnvBin2Float(Resultspace, DATAORDER);
            else ModbusError++;

            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 114, 1, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.iBaudrate232 = Resultspace[0];
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 115, 1, Resultspace) == BlueInOneModbusStates.OK))
            {
                // The mask removes sign extension. A register of 0xE100 reads as the short -7936,
                // and the mask gives 57600. The *new field starts equal to the device value.
                SensorPointer.Data.iBaudrate485 = Resultspace[0] & 0xFFFF;
                SensorPointer.Data.iBaudrate485new = Resultspace[0] & 0xFFFF;
            }
            else ModbusError++;

            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 116, 1, Resultspace) == BlueInOneModbusStates.OK))
            {
                SensorPointer.Data.iParity485 = Resultspace[0];
                SensorPointer.Data.iParity485new = Resultspace[0];
            }
            else ModbusError++;

            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 117, 1, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.iBufferSize = Resultspace[0];
            else ModbusError++;
            // Register 118 is the one SetID writes iModbusAddresnew to.
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 118, 1, Resultspace) == BlueInOneModbusStates.OK))
            {
                SensorPointer.Data.iModbusAddres = Resultspace[0];
                SensorPointer.Data.iModbusAddresnew = Resultspace[0];
            }
            else ModbusError++;
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 130, 1, Resultspace) == BlueInOneModbusStates.OK))
            {
                SensorPointer.Data.iModbusExtended = Resultspace[0];
                SensorPointer.Data.iModbusExtendednew = Resultspace[0];
            }
            else ModbusError++;

            // Operation hours sit at 4522, next to the state register 4521 that ReadSensorData
            // reads.
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4522, 1, Resultspace) == BlueInOneModbusStates.OK))
                { SensorPointer.Data.iOperationHours = Resultspace[0]; }
            else ModbusError++;

            // Eight words hold up to 16 characters.
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4513, 8, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.stSerialNumber = CnvBin2String(Resultspace).TrimEnd('\0');
            else ModbusError++;
          
            // Only word 0 of the eight words read is used. The ushort cast keeps values of 0x8000
            // and above positive. iSensorID must be set before the key block below, which passes
            // it to Decryptfunction.
            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4512, 8, Resultspace) == BlueInOneModbusStates.OK))
                SensorPointer.Data.iSensorID = (ushort)Resultspace[0];
            else ModbusError++;

            if ((ModbusError == 0) && (ModbusRequest(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 4584, 8, Resultspace) == BlueInOneModbusStates.OK))
            {
                // The eight key words are unpacked low byte first into 16 bytes: word i fills
                // Key[2i] with its low byte and Key[2i+1] with its high byte.
                byte[] Key = new byte[16];
                for (int i = 0; i < 8; i++)
                {
                    Key[i * 2] = System.Convert.ToByte(Resultspace[i] & 0xFF);
                    Key[i * 2 + 1] = System.Convert.ToByte((Resultspace[i] >> 8) & 0xFF);
                }
                SensorPointer.Data.stDecryptedKey = Cryptokey.Decryptfunction(Key, SensorPointer.Data.iSensorID);
                // Softwarekeys is passed by ref, so CheckVersion can replace it based on the
                // decrypted key.
                Cryptokey.CheckVersion(SensorPointer.Data.stDecryptedKey, ref SensorPointer.Data.Softwarekeys);
            }

        }

        /// <summary>
        /// Writes -1 (all bits set) to register 112. It returns 0 on success and 1 when ModbusWrite
        /// gives Timeout; only wOutput[0] is sent, since the length is 1.
        /// </summary>
        public static int DoOnePointCalib(BlueInOne SensorPointer, WSMBSControl ModbusHandler)
        {
            short[] wOutput = new short[16];

            wOutput[0] = -1;
            if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 112, 1, wOutput) == BlueInOneModbusStates.OK)
                return 0;
            else return 1;
        }

        /// <summary>
        /// Writes Direction unchanged to register 129; the return codes are as in DoOnePointCalib.
        /// </summary>
        public static int SetValve(BlueInOne SensorPointer, WSMBSControl ModbusHandler, short Direction)
        {
            short[] wOutput = new short[16];

            wOutput[0] = Direction;
            if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 129, 1, wOutput) == BlueInOneModbusStates.OK)
                return 0;
            else return 1;

        }

        /// <summary>
        /// Writes -1 to register 119; returns 0 on success, 1 otherwise.
        /// </summary>
        public static int DoReset(BlueInOne SensorPointer, WSMBSControl ModbusHandler)
        {
            short[] wOutput = new short[16];

            wOutput[0] = -1;
            if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 119, 1, wOutput) == BlueInOneModbusStates.OK)
                return 0;
            else return 1;
        }

        /// <summary>
        /// Writes iBufferSize_new to register 117, which ReadSensorConfig reads into iBufferSize.
        /// iBufferSize itself is not updated here, so it shows the new size only after the next
        /// ReadSensorConfig.
        /// </summary>
        public static int SetBuffer(BlueInOne SensorPointer, WSMBSControl ModbusHandler)
        {
            short[] wOutput = new short[16];

            wOutput[0] = (short)SensorPointer.Data.iBufferSize_new;
            if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 117, 1, wOutput) == BlueInOneModbusStates.OK)
                return 0;
            else return 1;
        }

        /// <summary>
        /// Sent to the current iModbusID. Preferences.iModbusID is not changed here, so later calls
        /// keep using the old address until the caller changes it.
        /// </summary>
        public static int SetID(BlueInOne SensorPointer, WSMBSControl ModbusHandler)
        {
            short[] wOutput = new short[16];

            wOutput[0] = (short)SensorPointer.Data.iModbusAddresnew;
            if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 118, 1, wOutput) == BlueInOneModbusStates.OK)
                return 0;
            else return 1;
        }

        /// <summary>
        /// Packs 16 characters into 8 registers, high byte first (the opposite of CnvBin2String):
        /// "AB" becomes 0x4142 = 16706. Password needs at least 16 elements, or indexing throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static int WritePassword(BlueInOne SensorPointer, WSMBSControl ModbusHandler, char[] Password)
        {
            short[] wOutput = new short[8];

            for (int i = 0; i < 8; i++)
            {
                wOutput[i] = (short)(Password[i * 2] * 256);
                wOutput[i] += (short)(Password[i * 2 + 1]);
            }
            if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 120, 8, wOutput) == BlueInOneModbusStates.OK)
                return 0;
            else return 1;
        }

        /// <summary>
        /// Sent to Modbus address 0, which the Modbus protocol reserves for broadcast, so the
        /// target's current address is not used. Register 131 gets iSensorID in word 0 and the new
        /// address in word 1.
        /// </summary>
        public static int WriteModbusID(BlueInOne SensorPointer, WSMBSControl ModbusHandler, int iSensorID, byte byNewModbusID)
        {

            short[] wOutput = new short[8];

            wOutput[0] = (short)iSensorID;
            wOutput[1] = System.Convert.ToInt16(byNewModbusID);
            if (ModbusWrite(ModbusHandler, System.Convert.ToByte(0), 131, 2, wOutput) == BlueInOneModbusStates.OK)
                return 0;
            else return 1;

        }

        /// <summary>
        /// Channel 0, 1 or 2 selects register 64, 80 or 96 (64 + 16*Channel). Any other channel
        /// sends nothing and returns 0. Otherwise it returns the number of failed writes, 0 or 1.
        /// </summary>
        public static int DoTwoPointCalib(BlueInOne SensorPointer, WSMBSControl ModbusHandler, int Channel)
        {
            short[] wOutput = new short[16];
            int Error_Counter = 0;

            wOutput[0] = -1;
            switch (Channel)
            {
                case 0:
                    {
                        wOutput[0] = -1;
                        if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 64, 1, wOutput) != BlueInOneModbusStates.OK)
                            Error_Counter++;
                    }
                    break;
                case 1:
                    {
                        wOutput[0] = -1;
                        if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 80, 1, wOutput) != BlueInOneModbusStates.OK)
                            Error_Counter++;
                    }
                    break;
                case 2:
                    {
                        wOutput[0] = -1;
                        if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 96, 1, wOutput) != BlueInOneModbusStates.OK)
                            Error_Counter++;
                    }
                    break;
            }
            return Error_Counter;
        }

        /// <summary>
        /// Encodes fl2PointCalibValue_new in CDAB order and writes it to register 0, 16 or 32
        /// (16*Channel), the addresses ReadSensorConfig reads back. The cached fl2PointCalibValue
        /// changes only after a successful write, and any other channel returns 0 without writing.
        /// </summary>
        public static int WriteTwoPointCalib(BlueInOne SensorPointer, WSMBSControl ModbusHandler, int Channel)
        {
            short[] wOutput = new short[16];
            int Error_Counter = 0;

            switch (Channel)
            {
                case 0:

                    CnvFloat2Bin(System.Convert.ToSingle(SensorPointer.Data.BlueChannel[0].fl2PointCalibValue_new), ref wOutput, DATAORDER);
                    if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 0, 2, wOutput) == BlueInOneModbusStates.OK)
                        SensorPointer.Data.BlueChannel[0].fl2PointCalibValue = SensorPointer.Data.BlueChannel[0].fl2PointCalibValue_new;
                    else
                        Error_Counter++;
                    break;
                case 1:

                    CnvFloat2Bin(System.Convert.ToSingle(SensorPointer.Data.BlueChannel[1].fl2PointCalibValue_new), ref wOutput, DATAORDER);
                    if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 16, 2, wOutput) == BlueInOneModbusStates.OK)
                        SensorPointer.Data.BlueChannel[1].fl2PointCalibValue = SensorPointer.Data.BlueChannel[1].fl2PointCalibValue_new;
                    else
                        Error_Counter++;
                    break;
                case 2:

                    CnvFloat2Bin(System.Convert.ToSingle(SensorPointer.Data.BlueChannel[2].fl2PointCalibValue_new), ref wOutput, DATAORDER);
                    if (ModbusWrite(ModbusHandler, (byte)SensorPointer.Preferences.iModbusID, 32, 2, wOutput) == BlueInOneModbusStates.OK)
                        SensorPointer.Data.BlueChannel[2].fl2PointCalibValue = SensorPointer.Data.BlueChannel[2].fl2PointCalibValue_new;
                    else
                        Error_Counter++;
                    break;
            }
            return Error_Counter;
        }

        /// <summary>
        /// Calls ReadHoldingRegisters until it returns 0 or MAXRETRIES attempts have been made.
        /// Resultspace must hold at least length words.
        /// </summary>
        private static BlueInOneModbusStates ModbusRequest(WSMBSControl ModbusHandler, byte ModbusID, ushort ModbusAddress, ushort length, short[] Resultspace)
        {
            BlueInOneModbusStates Result;
            Result = BlueInOneModbusStates.Timeout;
            int SuccessCounter = 0;
            WSMBS.Result resultRequest;
            do
            {
                resultRequest = ModbusHandler.ReadHoldingRegisters(ModbusID, ModbusAddress, length, Resultspace);
                SuccessCounter += 1;
            } while ((SuccessCounter < MAXRETRIES) && (resultRequest != 0));

            // OK is decided from the attempt count: a count below MAXRETRIES means an attempt
            // returned 0 before the limit. For example, success on the third try leaves the count
            // at 3.
            if (SuccessCounter < MAXRETRIES) { Result = BlueInOneModbusStates.OK; } else { Result = BlueInOneModbusStates.Timeout; }
            return Result;
        }

        /// <summary>
        /// Same retry rule as ModbusRequest, using WriteMultipleRegisters; Sourcespace must hold at
        /// least length words.
        /// </summary>
        private static BlueInOneModbusStates ModbusWrite(WSMBSControl ModbusHandler, byte ModbusID, ushort ModbusAddress, ushort length, short[] Sourcespace)
        {
            BlueInOneModbusStates Result;
            Result = BlueInOneModbusStates.Timeout;
            int SuccessCounter = 0;
            WSMBS.Result resultRequest;
            do
            {
                resultRequest = ModbusHandler.WriteMultipleRegisters(ModbusID, ModbusAddress, length, Sourcespace);
                SuccessCounter += 1;
            } while ((SuccessCounter < MAXRETRIES) && (resultRequest != 0));

            if (SuccessCounter < MAXRETRIES) { Result = BlueInOneModbusStates.OK; } else { Result = BlueInOneModbusStates.Timeout; }
            return Result;
        }


        //Function for relevant information for extended setting
        public static void FremdsensorDataToRegister(ref short[] Resultspace, Fremdsensor Sensor, ref Globalvars gv, bool bVariant)
        {
            // In Sensor mode the live value is fetched from "group.name" in stOutSource. A source
            // without a dot throws IndexOutOfRangeException. The value is also stored in
            // dfOutValue, so later Fixed or SingleWrite calls send the same number.
            if (Sensor.OutputType == Fremdsensor.Outtype.Sensor)
            {
                // Created for a single lookup and disposed right after the value is read.
                Sensorfunctions sf = new Sensorfunctions(ref gv);
                // Only the parts before and after the first dot are used: "a.b.c" looks up group
                // "a" and name "b".
                String[] source = Sensor.stOutSource.Split('.');
                float value = System.Convert.ToSingle(sf.GetValue(source[0], source[1]).Value);
                // The offset only shows for small magnitudes: 20.5f becomes about 20.50001f, but
                // 1000000f + 0.00001f stays 1000000f.
                if (bVariant) { value += 0.00001f; }
                sf.Dispose();
                Resultspace = GetResultspaceFromValue(value, Sensor.Datentyp, (DataOrder)Sensor.DataOrder);

                Sensor.dfOutValue = value;
            }
            else if (Sensor.OutputType == Fremdsensor.Outtype.Fixed || Sensor.OutputType == Fremdsensor.Outtype.SingleWrite)
            {
                // Any other OutputType leaves Resultspace as it was passed in.
                Resultspace = GetResultspaceFromValue(Sensor.dfOutValue, Sensor.Datentyp, (DataOrder)Sensor.DataOrder);
            }

        }

        private static short[] GetResultspaceFromValue(float value, Fremdsensor.Datatype datatype, DataOrder dataorder)
        {
            // The length comes from DatatypeToModbusregisters; the two-word encoders below write
            // indices 0 and 1 and need at least 2 elements.
            var Resultspace = new short[Fremdsensor.DatatypeToModbusregisters(datatype)];

            switch (datatype)
            {
                case Fremdsensor.Datatype.Byte:
                    // Convert.ToByte rounds to the nearest integer with ties to even (2.5 → 2, 3.5
                    // → 4) and throws OverflowException outside 0..255.
                    Resultspace[0] = System.Convert.ToByte(value);
                    break;
                case Fremdsensor.Datatype.Single:
                    // Single always uses the low-word-first layout and ignores dataorder, unlike
                    // Float.
                    CnvSingle2Bin(value, ref Resultspace);
                    break;
                case Fremdsensor.Datatype.Float:
                    CnvFloat2Bin(System.Convert.ToSingle(value), ref Resultspace, dataorder);
                    break;
                case Fremdsensor.Datatype.Short:
                    // Same rounding as Byte, with OverflowException outside -32768..32767.
                    Resultspace[0] = System.Convert.ToInt16(value);
                    break;
                // Hamilton leaves every register at 0.
                case Fremdsensor.Datatype.Hamilton:
                    break;
            }

            return Resultspace;
        }

        /// <summary>
        /// Unlike FremdsensorDataToRegister, this also encodes the stored OutValue for
        /// ChangeModbusId, and it takes the data order from the sensor without a cast.
        /// </summary>
        [Obsolete("This method is obsolete. Use ModbusDatatoRegister without Resultspace parameter instead.", false)]
        public static void ModbusDataToRegister(ref short[] Resultspace, IModbusSensor Sensor, ref Globalvars gv, bool bVariant)
        {
            if (Sensor.OutputType == Fremdsensor.Outtype.Sensor)
            {
                Sensorfunctions sf = new Sensorfunctions(ref gv);
                String[] source = Sensor.OutSource.Split('.');
                float value = System.Convert.ToSingle(sf.GetValue(source[0], source[1]).Value);
                if (bVariant) { value += 0.00001f; }
                sf.Dispose();
                Resultspace = GetResultspaceFromValue(value, Sensor.DataType, Sensor.DataOrder);

                Sensor.OutValue = value;

            }
            else if (Sensor.OutputType == Fremdsensor.Outtype.Fixed || Sensor.OutputType == Fremdsensor.Outtype.SingleWrite || Sensor.OutputType == Fremdsensor.Outtype.ChangeModbusId)
            {
                Resultspace = GetResultspaceFromValue(Sensor.OutValue, Sensor.DataType, Sensor.DataOrder);
            }
        }

        /// <summary>
        /// Returns a new array instead of replacing a ref argument. If the OutputType matches none
        /// of the handled cases, it returns a single zero register.
        /// </summary>
        public static short[] ModbusDataToRegister(IModbusSensor Sensor, Globalvars gv, bool bVariant)
        {
            var Resultspace = new short[1];
            if (Sensor.OutputType == Fremdsensor.Outtype.Sensor)
            {
                Sensorfunctions sf = new Sensorfunctions(ref gv);
                String[] source = Sensor.OutSource.Split('.');
                float value = System.Convert.ToSingle(sf.GetValue(source[0], source[1]).Value);
                if (bVariant) { value += 0.00001f; }
                sf.Dispose();
                Resultspace = GetResultspaceFromValue(value, Sensor.DataType, Sensor.DataOrder);

                Sensor.OutValue = value;

            }
            else if (Sensor.OutputType == Fremdsensor.Outtype.Fixed || Sensor.OutputType == Fremdsensor.Outtype.SingleWrite || Sensor.OutputType == Fremdsensor.Outtype.ChangeModbusId)
            {
                Resultspace = GetResultspaceFromValue(Sensor.OutValue, Sensor.DataType, Sensor.DataOrder);
            }

            return Resultspace;
        }
        public static float CnvBin2Float(short[] wPointer, DataOrder Dataorder)
        {
            // NaN marks a failed conversion, for example an array with fewer than two words; the
            // exception is logged at Debug level and not rethrown.
            float CnvBin2Float = float.NaN;
            try
            {
                CnvBin2Float = BitConverter.ToSingle(OrderBytes(wPointer, Dataorder), 0);
            }
            catch (Exception ex)
            {
                Log.Debug($"VeldaDor.CnvBin2Float; Binary could not be converted to Float: [{string.Join(" ", wPointer)}] with Dataorder {Dataorder}", ex);
            }
            return CnvBin2Float;
        }

        /// <summary>
        /// Reads four register words as a 64-bit float. As for two words, ABCD and BADC put the
        /// most significant word first, CDAB and DCBA the least significant.
        /// </summary>
        public static double CnvBin2Double(short[] wPointer, DataOrder Dataorder)
        {
            // For the high-word-first orders, words 2 and 3 go into bytes 0–3. BitConverter uses
            // the host byte order, and on little-endian hosts those bytes are the low half of the
            // double. The array needs at least four words.
            var highWordFirst = Dataorder == DataOrder.ABCD || Dataorder == DataOrder.BADC;
            var bytes = new byte[8];
            OrderBytes(highWordFirst ? new[] { wPointer[2], wPointer[3] } : wPointer, Dataorder).CopyTo(bytes, 0);
            OrderBytes(highWordFirst ? wPointer : new[] { wPointer[2], wPointer[3] }, Dataorder).CopyTo(bytes, 4);
            return BitConverter.ToDouble(bytes, 0);
        }

        /// <summary>
        /// Builds the four bytes that BitConverter.ToSingle reads, with result[0] least significant
        /// on little-endian hosts. CDAB puts word 0 as the low word and ABCD puts word 1 there;
        /// DCBA and BADC are the same with the bytes swapped inside each word. ABCD {0x3F80,
        /// 0x0000} gives bytes 00 00 80 3F, which is 1.0f, and an order without a case, such as
        /// none, leaves all bytes 0, which is 0.0f.
        /// </summary>
        public static byte[] OrderBytes(short[] wPointer, DataOrder Dataorder)
        {
            byte[] result = new byte[4];
            switch (Dataorder)
            {
                case DataOrder.DCBA:
                    result[1] = (byte)wPointer[0];
                    result[0] = (byte)(wPointer[0] >> 8);
                    result[3] = (byte)wPointer[1];
                    result[2] = (byte)(wPointer[1] >> 8);
                    break;
                case DataOrder.BADC:
                    result[3] = (byte)wPointer[0];
                    result[2] = (byte)(wPointer[0] >> 8);
                    result[1] = (byte)wPointer[1];
                    result[0] = (byte)(wPointer[1] >> 8);
                    break;
                case DataOrder.CDAB:
                    result[0] = (byte)wPointer[0];
                    result[1] = (byte)(wPointer[0] >> 8);
                    result[2] = (byte)wPointer[1];
                    result[3] = (byte)(wPointer[1] >> 8);
                    break;
                case DataOrder.ABCD:
                    result[2] = (byte)wPointer[0];
                    result[3] = (byte)(wPointer[0] >> 8);
                    result[0] = (byte)wPointer[1];
                    result[1] = (byte)(wPointer[1] >> 8);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Inverse of OrderBytes for the same order, so a value written here and read with
        /// CnvBin2Float comes back unchanged: 1.0f with CDAB gives {0x0000, 0x3F80}. wOutput needs
        /// at least two elements, and DataOrder.none leaves it untouched.
        /// </summary>
        public static void CnvFloat2Bin(float flValue, ref short[] wOutput, DataOrder Dataorder)
        {
            byte[] b = new byte[4];

            b = BitConverter.GetBytes(flValue);
            switch (Dataorder)
            {
                case DataOrder.CDAB:
                    wOutput[0] = b[0];
                    wOutput[0] += (short)(b[1] << 8);
                    wOutput[1] = b[2];
                    wOutput[1] += (short)(b[3] << 8);
                    break;
                case DataOrder.ABCD:
                    wOutput[0] = b[2];
                    wOutput[0] += (short)(b[3] << 8);
                    wOutput[1] = b[0];
                    wOutput[1] += (short)(b[1] << 8);
                    break;
                case DataOrder.BADC:
                    wOutput[0] = b[3];
                    wOutput[0] += (short)(b[2] << 8);
                    wOutput[1] = b[1];
                    wOutput[1] += (short)(b[0] << 8);
                    break;
                case DataOrder.DCBA:
                    wOutput[0] = b[1];
                    wOutput[0] += (short)(b[0] << 8);
                    wOutput[1] = b[3];
                    wOutput[1] += (short)(b[2] << 8);
                    break;
                case DataOrder.none:
                    break;
            }

        }

        /// <summary>
        /// Every shown caller sizes wOutput from the data type (2 registers for Single). The low
        /// byte comes first in each word, as with CDAB.
        /// </summary>
        public static void CnvSingle2Bin(float flValue, ref short[] wOutput)
        {
            byte[] b = new byte[4];

            b = BitConverter.GetBytes(flValue);
            wOutput[0] = b[0];
            wOutput[0] += (short)(b[1] << 8);
            wOutput[1] = b[2];
            wOutput[1] += (short)(b[3] << 8);

        }

        /// <summary>
        /// Same byte layout as OrderBytes with ABCD: word 0 is the high half, word 1 the low half,
        /// low byte first in each word. Unlike CnvBin2Float there is no NaN fallback, so fewer than
        /// two words throws.
        /// </summary>
        public static float CnvBin2FloatSpecial(short[] wPointer)
        {

            byte[] b = new byte[] { 0, 0, (byte)wPointer[0], (byte)(wPointer[0] >> 8) };

            b[0] = (byte)wPointer[1];
            b[1] = (byte)(wPointer[1] >> 8);

            return BitConverter.ToSingle(b, 0);

        }

        /// <summary>
        /// Each word gives two characters, low byte first, so 0x4241 becomes "AB". Arrays of 16
        /// words or fewer are converted whole; longer ones, such as the 32-word Resultspace, only
        /// up to their first 16 words. Encoding.ASCII turns bytes above 127 into '?'.
        /// </summary>
        public static string CnvBin2String(short[] wPointer)
        {
            int maxLength = 32;
            if (wPointer.Length <= 16)  //begrenzung für kurze Strings; da noch auf xml-speicherung auf 16 Zeichen begrenzt
            {
                maxLength = wPointer.Length * 2;
            }
            byte[] b = new byte[maxLength];
            for (int i = 0; i < maxLength; i = i + 2)
            {
                b[i] = (byte)wPointer[i / 2];
                b[i + 1] = (byte)(wPointer[i / 2] >> 8);
            }
            string res = ByteArrayToString(b);
            if (res.Contains("\0")) //auf 0-byte beschneiden bevor ein Kontrollzeichen gespeichert würde.
            {
                return res.Substring(0, res.IndexOf('\0'));
            }
            else
            { return res; }
        }

        /// <summary>
        /// Decodes the first 8 words into 16 bytes of a 32-byte buffer. The last 16 bytes stay 0,
        /// so IndexOf('\0') always finds a zero and the result has at most 16 characters. The input
        /// needs at least 8 words.
        /// </summary>
        public static string CnvBin2String16(short[] wPointer)
        {
            byte[] b = new byte[32];

            for (int i = 0; i < 16; i = i + 2)
            {
                b[i] = (byte)wPointer[i / 2];
                b[i + 1] = (byte)(wPointer[i / 2] >> 8);
            }
            string res = ByteArrayToString(b);
            res = res.Substring(0, res.IndexOf('\0'));
            return res;
        }

        private static byte[] StringToByteArray(string str)
        {
            // Encoding.ASCII turns characters above 127 into '?'.
            Encoding enc = Encoding.ASCII;
            return enc.GetBytes(str);
        }

        private static string ByteArrayToString(byte[] arr)
        {
            Encoding enc = Encoding.ASCII;
            return enc.GetString(arr);
        }

        /// <summary>
        /// Maps each byte straight to a char, low byte first, with no ASCII decoding, so bytes
        /// 128–255 become the matching Latin-1 characters. Trim strips only white space, not '\0':
        /// {0x4241, 0x2020} gives "AB", but a trailing zero byte stays.
        /// </summary>
        public static string ShortArrayToString(short[] input)
        {
            var sb = new StringBuilder(input.Length * 2);

            foreach (short s in input)
            {
                sb.Append((char)(s & 0xFF));
                sb.Append((char)((s >> 8) & 0xFF));
            }

            return sb.ToString().Trim();
        }

    }
}
