// Stand-in for the commercial serial Modbus master component WSMBS, which can't be had here.
// A small real Modbus RTU master over System.IO.Ports.SerialPort (CRC-16, functions 3, 4, 6 and 16),
// with only the members the suite calls.
using System;
using System.IO.Ports;
using System.Threading;

namespace WSMBS
{
    public enum Parity { None, Odd, Even }

    public enum Mode { RTU, Rtu = RTU, ASCII }

    /// <summary>Outcome of a call. The suite's files name success OK, Ok, Okay, SUCCESS and Done: one value.</summary>
    public enum Result
    {
        SUCCESS = 0, OK = 0, Ok = 0, Okay = 0, Done = 0,
        NotInit = 1, TIMEOUT = 2, ISCLOSED = 3, WSMBSCONTROL_NOT_CONNECTED = 4, CRCERROR = 5,
        ILLEGAL_FUNCTION = 6, ILLEGAL_DATA_ADDRESS = 7, ILLEGAL_DATA_VALUE = 8, SLAVE_DEVICE_FAILURE = 9,
        NAXISERROR = 10, LICENSE_ERROR = 11, LicenseViolation = LICENSE_ERROR, BUSY = 12, ERROR = 13,
        INVALIDID = 14, INVALIDKEY = 15, INVALIDPOS = 16, INVALIDINPUT = 17, INVALIDAXIS = 18, POSERROR = 19,
        COEX = 20, VELOEX = 21, INVALIDFREQ = 22, INVALIDBURST = 23, INVALIDACC = 24, NONINICAL = 25,
        DEADLOCK = 26, Implicationerror = 27, UnexpectedError = 28, OkOffsetCorrected = 29, NONE = 30,
        M301 = 301
    }

    public class WSMBSControl : IDisposable
    {
        private SerialPort port;

        public string PortName { get; set; } = "COM1";
        public int BaudRate { get; set; } = 9600;
        public Parity Parity { get; set; } = Parity.None;
        /// <summary>0 or 1: one stop bit, 2: two.</summary>
        public int StopBits { get; set; } = 1;
        public Mode Mode { get; set; } = Mode.RTU;
        /// <summary>Milliseconds to wait for a slave's answer.</summary>
        public int ResponseTimeout { get; set; } = 1000;

        public Result Open()
        {
            try
            {
                Close();
                port = new SerialPort(PortName, BaudRate,
                    Parity == Parity.Odd ? System.IO.Ports.Parity.Odd : Parity == Parity.Even ? System.IO.Ports.Parity.Even : System.IO.Ports.Parity.None,
                    8, StopBits == 2 ? System.IO.Ports.StopBits.Two : System.IO.Ports.StopBits.One)
                { ReadTimeout = ResponseTimeout, WriteTimeout = ResponseTimeout };
                port.Open();
                return Result.SUCCESS;
            }
            catch (Exception)
            {
                port = null;
                return Result.ISCLOSED;
            }
        }

        public void Close()
        {
            try { port?.Close(); } catch (Exception) { }
            port = null;
        }

        public void Dispose() => Close();

        public Result ReadHoldingRegisters(byte slave, int address, int count, short[] registers) => Read(slave, 3, address, count, registers);

        public Result ReadInputRegisters(byte slave, int address, int count, short[] registers) => Read(slave, 4, address, count, registers);

        public Result WriteSingleRegister(byte slave, int address, short value)
        {
            var answer = Transact(new byte[] { slave, 6, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value }, 8, out var result);
            return answer == null ? result : Result.SUCCESS;
        }

        public Result WriteMultipleRegisters(byte slave, int address, int count, short[] registers)
        {
            var frame = new byte[7 + 2 * count];
            frame[0] = slave; frame[1] = 16;
            frame[2] = (byte)(address >> 8); frame[3] = (byte)address;
            frame[4] = (byte)(count >> 8); frame[5] = (byte)count; frame[6] = (byte)(2 * count);
            for (int i = 0; i < count; i++)
            {
                frame[7 + 2 * i] = (byte)(registers[i] >> 8);
                frame[8 + 2 * i] = (byte)registers[i];
            }
            var answer = Transact(frame, 8, out var result);
            return answer == null ? result : Result.SUCCESS;
        }

        private Result Read(byte slave, byte function, int address, int count, short[] registers)
        {
            var answer = Transact(new byte[] { slave, function, (byte)(address >> 8), (byte)address, (byte)(count >> 8), (byte)count }, 5 + 2 * count, out var result);
            if (answer == null)
            {
                return result;
            }
            for (int i = 0; i < count && i < registers.Length; i++)
            {
                registers[i] = (short)(answer[3 + 2 * i] << 8 | answer[4 + 2 * i]);
            }
            return Result.SUCCESS;
        }

        /// <summary>Sends a request with its CRC and reads an answer of the expected length (or an exception answer).</summary>
        private byte[] Transact(byte[] request, int expectedLength, out Result result)
        {
            if (port == null || !port.IsOpen)
            {
                result = Result.ISCLOSED;
                return null;
            }
            try
            {
                port.DiscardInBuffer();
                var frame = new byte[request.Length + 2];
                Array.Copy(request, frame, request.Length);
                var crc = Crc16(frame, request.Length);
                frame[request.Length] = (byte)crc;
                frame[request.Length + 1] = (byte)(crc >> 8);
                port.Write(frame, 0, frame.Length);

                var answer = new byte[expectedLength];
                int got = 0;
                var deadline = DateTime.Now.AddMilliseconds(ResponseTimeout);
                while (got < expectedLength)
                {
                    if (DateTime.Now > deadline)
                    {
                        result = Result.TIMEOUT;
                        return null;
                    }
                    if (port.BytesToRead == 0)
                    {
                        Thread.Sleep(2);
                        continue;
                    }
                    got += port.Read(answer, got, expectedLength - got);
                    if (got >= 5 && (answer[1] & 0x80) != 0)
                    {
                        result = answer[2] >= 1 && answer[2] <= 4 ? Result.ILLEGAL_FUNCTION + answer[2] - 1 : Result.ERROR;
                        return null;
                    }
                }
                if (answer[0] != request[0] || answer[1] != request[1] || Crc16(answer, expectedLength - 2) != (answer[expectedLength - 2] | answer[expectedLength - 1] << 8))
                {
                    result = Result.CRCERROR;
                    return null;
                }
                result = Result.SUCCESS;
                return answer;
            }
            catch (TimeoutException)
            {
                result = Result.TIMEOUT;
                return null;
            }
            catch (Exception)
            {
                result = Result.ERROR;
                return null;
            }
        }

        public static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)(crc >> 1 ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }
    }
}
