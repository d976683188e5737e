/*
 * Reads a sensor's part number, name and ID, then the names and measurements of channels PMC1 and
 * PMC2, through an AbstractCommunication link, and writes them into the Hamilton passed in. It
 * connects first, runs seven blocks of register reads in a fixed order, then disconnects, and
 * returns true only if the connect and every read returned 0. A shared Errorcounter gates every
 * read: after the first nonzero return no further reads are sent, though the remaining loops still
 * run their passes without effect. Register bytes arrive high byte first and are put back together
 * by hand in each block.
 */
using ArcComLibDotNet;
using System;

namespace VeldaDor
{
    public static class HamiltonModbusBluetooth
    {
        /// <summary>
        /// Upper bound on passes through each read loop.
        /// </summary>
        private const int iMaxretries = 3;

        /// <summary>
        /// Only members of SensorPointer are written; the reference itself is never reassigned.
        /// </summary>
        public static bool ReadHamilton(ref Hamilton SensorPointer, AbstractCommunication myBTcommunication)
        {
            bool returnvalue = true;
            int retries = 0;
            int Errorcounter = 0;
            short[] unittemp = new short[2];
            // One 200-byte buffer is reused by every read; the largest read, 10 registers, fills
            // its first 20 bytes.
            byte[] result = new byte[200];
            SensorProperties sensorproperties = new SensorProperties();

            sensorproperties.modbusAddress = SensorPointer.iModbusAddress;
            // Copies six bytes starting at index 2 of BitConverter.GetBytes(lrfAddress) into
            // rfAddress, so that byte array must be at least eight long and rfAddress must hold
            // six. On a little-endian machine this drops the two least significant bytes: 66 55 44
            // 33 22 11 00 00 becomes 44 33 22 11 00 00.
            Buffer.BlockCopy(
                BitConverter.GetBytes(SensorPointer.lrfAddress), 2,
                sensorproperties.rfAddress, 0,
                6);

            // A return of 0 counts as connected; any other value skips every read and yields
            // false.
            if (myBTcommunication.ConnectToSensor(sensorproperties) == 0)
            {
                // Each pass sends a read only while Errorcounter is 0; the first nonzero return
                // increments it, which ends this loop and, through the same check, every later
                // one.
                do
                {

                    retries++;
                    if ((Errorcounter == 0)
                        && (myBTcommunication.ReadFromSensor(sensorproperties, 1280, 8, ref result) == 0))
                    {
                        // Cleared before appending, so a repeated pass replaces the string instead
                        // of extending it.
                        SensorPointer.stPartNumber = "";
                        // Eight registers give sixteen characters; within each register the second
                        // byte is appended first, so bytes 'B','A' yield "AB".
                        for (int i = 0; i < 8; i++)
                        {
                            SensorPointer.stPartNumber += ((char)result[2 * i + 1]).ToString();
                            SensorPointer.stPartNumber += ((char)result[2 * i]).ToString();
                        }
                    }
                    else { Errorcounter++; }
                } while ((Errorcounter == 0) && (retries < iMaxretries));


                // retries is reset for every block, so each block gets its own pass count.
                retries = 0;
                do
                {
                    retries++;
                    if ((Errorcounter == 0)
                        && (myBTcommunication.ReadFromSensor(sensorproperties, 1288, 8, ref result) == 0))
                    {
                        SensorPointer.stSensorName = "";
                        for (int i = 0; i < 8; i++)
                        {
                            SensorPointer.stSensorName += ((char)result[2 * i + 1]).ToString();
                            SensorPointer.stSensorName += ((char)result[2 * i]).ToString();
                        }
                    }
                    else { Errorcounter++; }
                } while ((Errorcounter == 0) && (retries < iMaxretries));

                retries = 0;
                do
                {
                    retries++;
                    if ((Errorcounter == 0)
                        && (myBTcommunication.ReadFromSensor(sensorproperties, 1312, 8, ref result) == 0))
                    {
                        SensorPointer.stSensorID = "";
                        for (int i = 0; i < 8; i++)
                        {
                            SensorPointer.stSensorID += ((char)result[2 * i + 1]).ToString();
                            SensorPointer.stSensorID += ((char)result[2 * i]).ToString();
                        }
                    }
                    else { Errorcounter++; }
                } while ((Errorcounter == 0) && (retries < iMaxretries));

                retries = 0;
                do
                {
                    retries++;
                    if ((Errorcounter == 0)
                        && (myBTcommunication.ReadFromSensor(sensorproperties, 2080, 8, ref result) == 0))
                    {

                        // Channel names are built in a local and assigned only once all sixteen
                        // characters are in.
                        string Helpstring = "";
                        for (int i = 0; i < 8; i++)
                        {
                            Helpstring += ((char)result[2 * i + 1]).ToString();
                            Helpstring += ((char)result[2 * i]).ToString();
                        }
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].stName = Helpstring;
                    }
                    else { Errorcounter++; }
                } while ((Errorcounter == 0) && (retries < iMaxretries));

                retries = 0;
                do
                {
                    retries++;
                    if ((Errorcounter == 0)
                        && (myBTcommunication.ReadFromSensor(sensorproperties, 2090, 10, ref result) == 0))
                    {

                        // Each register arrives high byte first, and register 0 holds the low
                        // word: bytes 00 04 00 00 give wUnit 4, and bytes 00 01 00 02 give
                        // 0x00020001.
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].wUnit = result[1];
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].wUnit += (((uint)result[0]) * 256);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].wUnit += result[3] * 65536u;
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].wUnit += (((uint)result[2]) * 0x1000000);
                        // Rebuilds each register as a short from its low byte plus its high byte
                        // shifted by 8. The compound += narrows back to short, so a high byte of
                        // 0x80 yields the bit pattern 0x8000, which is what CnvBin2Float receives.
                        unittemp[0] = result[5];
                        unittemp[0] += (short)(result[4] << 8);
                        unittemp[1] = result[7];
                        unittemp[1] += (short)(result[6] << 8);
                        // Registers 2-3 hold dfErg, 4-5 wState, 6-7 dfmin and 8-9 dfmax, the same
                        // layout ReadPmcValue decodes.
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].dfErg = ReadSensor.CnvBin2Float(unittemp, DataOrder.CDAB);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].wState = result[9];
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].wState += (((uint)result[8]) * 256);
                        // << 16 here and * 65536 in the PMC2 block give the same value.
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].wState += (((uint)result[11]) << 16);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].wState += (((uint)result[10]) * 0x1000000);
                        unittemp[0] = result[13];
                        unittemp[0] += (short)(result[12] << 8);
                        unittemp[1] = result[15];
                        unittemp[1] += (short)(result[14] << 8);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].dfmin = ReadSensor.CnvBin2Float(unittemp, DataOrder.CDAB);
                        unittemp[0] = result[17];
                        unittemp[0] += (short)(result[16] << 8);
                        unittemp[1] = result[19];
                        unittemp[1] += (short)(result[18] << 8);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC1].dfmax = ReadSensor.CnvBin2Float(unittemp, DataOrder.CDAB);
                    }
                    else
                    {
                        Errorcounter++;
                    }
                } while ((Errorcounter == 0) && (retries < iMaxretries));

                retries = 0;
                do
                {
                    retries++;
                    if ((Errorcounter == 0)
                        && (myBTcommunication.ReadFromSensor(sensorproperties, 2400, 8, ref result) == 0))
                    {

                        string Helpstring = "";
                        for (int i = 0; i < 8; i++)
                        {
                            Helpstring += ((char)result[2 * i + 1]).ToString();
                            Helpstring += ((char)result[2 * i]).ToString();
                        }
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].stName = Helpstring;
                    }
                    else { Errorcounter++; }
                } while ((Errorcounter == 0) && (retries < iMaxretries));

                retries = 0;
                do
                {
                    retries++;
                    if ((Errorcounter == 0)
                        && (myBTcommunication.ReadFromSensor(sensorproperties, 2410, 10, ref result) == 0))
                    {

                        // Same decoding as PMC1, written into the PMC2 entry.
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].wUnit = result[1];
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].wUnit += (((uint)result[0]) * 256);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].wUnit += result[3] * 65536u;
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].wUnit += (((uint)result[2]) * 0x1000000);
                        unittemp[0] = result[5];
                        unittemp[0] += (short)(result[4] << 8);
                        unittemp[1] = result[7];
                        unittemp[1] += (short)(result[6] << 8);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].dfErg = ReadSensor.CnvBin2Float(unittemp, DataOrder.CDAB);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].wState = result[9];
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].wState += (((uint)result[8]) * 256);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].wState += (((uint)result[11]) * 65536);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].wState += (((uint)result[10]) * 0x1000000);
                        unittemp[0] = result[13];
                        unittemp[0] += (short)(result[12] << 8);
                        unittemp[1] = result[15];
                        unittemp[1] += (short)(result[14] << 8);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].dfmin = ReadSensor.CnvBin2Float(unittemp, DataOrder.CDAB);
                        unittemp[0] = result[17];
                        unittemp[0] += (short)(result[16] << 8);
                        unittemp[1] = result[19];
                        unittemp[1] += (short)(result[18] << 8);
                        SensorPointer.Values[(int)HamValue.HamChannels.PMC2].dfmax = ReadSensor.CnvBin2Float(unittemp, DataOrder.CDAB);
                    }
                    else
                    {
                        Errorcounter++;
                    }
                } while ((Errorcounter == 0) && (retries < iMaxretries));
                retries = 0;


                // Any failed read, even after earlier successes, makes the method return false;
                // fields filled before the failure keep their new values.
                if (Errorcounter != 0) { returnvalue = false; }
            }
            else
            {
                returnvalue = false;
            }

            // Reached on both the connected path and the connect-failure path.
            myBTcommunication.DisconnectFromSensor(sensorproperties);
            return returnvalue;
        }
    }
}
