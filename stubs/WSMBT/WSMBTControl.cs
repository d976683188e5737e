// Stand-in for the commercial Modbus TCP master component WSMBT, which can't be had here.
// A small real Modbus TCP master over TcpClient (MBAP header, functions 3, 4 and 16),
// with only the members the suite calls.
using System;
using System.Net.Sockets;

namespace WSMBT
{
    /// <summary>Outcome of a call. The suite's files name success None, OK, Ok and ok: one value.</summary>
    public enum Result
    {
        None = 0, OK = 0, Ok = 0, ok = 0,
        NotInit = 1, NotInitialized = NotInit, TIMEOUT_ON_CONNECT = 4,
        ConnectFailed = 5, ILLEGAL_FUNCTION = 7, ILLEGAL_DATA_ADDRESS = 8,
        ILLEGAL_DATA_VALUE = 9, SLAVE_DEVICE_FAILURE = 10, LicenseViolation = 11, ERROR = 12,
        /// <summary>A control that was never connected; the trace analyser's state starts at 200 and connects from it.</summary>
        InstanceNotExist = 200,
        /// <summary>Not connected (301) and no answer (307): the codes the service's foreign-sensor thread reconnects and waits on.</summary>
        WSMBTCONTROL_NOT_CONNECTED = 301, M301 = WSMBTCONTROL_NOT_CONNECTED,
        TIMEOUT = 307
    }

    public class WSMBTControl : IDisposable
    {
        private TcpClient client;
        private NetworkStream stream;
        private ushort transaction;

        /// <summary>Milliseconds.</summary>
        public int ConnectTimeout { get; set; } = 1000;
        /// <summary>Milliseconds.</summary>
        public int ResponseTimeout { get; set; } = 1000;

        public Result Connect(string host, int port)
        {
            Close();
            try
            {
                client = new TcpClient();
                if (!client.ConnectAsync(host, port).Wait(ConnectTimeout))
                {
                    Close();
                    return Result.TIMEOUT_ON_CONNECT;
                }
                client.ReceiveTimeout = ResponseTimeout;
                client.SendTimeout = ResponseTimeout;
                stream = client.GetStream();
                return Result.OK;
            }
            catch (Exception)
            {
                Close();
                return Result.ConnectFailed;
            }
        }

        public void Close()
        {
            try { client?.Close(); } catch (Exception) { }
            client = null;
            stream = null;
        }

        public void Dispose() => Close();

        public Result ReadHoldingRegisters(byte unit, int address, int count, short[] registers) => Read(unit, 3, address, count, registers);

        public Result ReadInputRegisters(byte unit, int address, int count, short[] registers) => Read(unit, 4, address, count, registers);

        public Result WriteMultipleRegisters(byte unit, int address, int count, short[] registers)
        {
            var pdu = new byte[6 + 2 * count];
            pdu[0] = 16;
            pdu[1] = (byte)(address >> 8); pdu[2] = (byte)address;
            pdu[3] = (byte)(count >> 8); pdu[4] = (byte)count; pdu[5] = (byte)(2 * count);
            for (int i = 0; i < count; i++)
            {
                pdu[6 + 2 * i] = (byte)(registers[i] >> 8);
                pdu[7 + 2 * i] = (byte)registers[i];
            }
            return Transact(unit, pdu, out _);
        }

        private Result Read(byte unit, byte function, int address, int count, short[] registers)
        {
            var result = Transact(unit, new byte[] { function, (byte)(address >> 8), (byte)address, (byte)(count >> 8), (byte)count }, out var answer);
            if (result != Result.OK)
            {
                return result;
            }
            for (int i = 0; i < count && i < registers.Length && 3 + 2 * i < answer.Length; i++)
            {
                registers[i] = (short)(answer[2 + 2 * i] << 8 | answer[3 + 2 * i]);
            }
            return Result.OK;
        }

        /// <summary>Sends one PDU behind an MBAP header and reads the answer's PDU.</summary>
        private Result Transact(byte unit, byte[] pdu, out byte[] answerPdu)
        {
            answerPdu = null;
            if (stream == null)
            {
                return Result.WSMBTCONTROL_NOT_CONNECTED;
            }
            try
            {
                transaction++;
                var frame = new byte[7 + pdu.Length];
                frame[0] = (byte)(transaction >> 8); frame[1] = (byte)transaction;
                frame[4] = (byte)((pdu.Length + 1) >> 8); frame[5] = (byte)(pdu.Length + 1);
                frame[6] = unit;
                Array.Copy(pdu, 0, frame, 7, pdu.Length);
                stream.Write(frame, 0, frame.Length);

                var header = ReadExactly(7);
                var length = header[4] << 8 | header[5];
                answerPdu = ReadExactly(length - 1);
                if ((answerPdu[0] & 0x80) != 0)
                {
                    return answerPdu[1] >= 1 && answerPdu[1] <= 4 ? Result.ILLEGAL_FUNCTION + answerPdu[1] - 1 : Result.ERROR;
                }
                return Result.OK;
            }
            catch (Exception)
            {
                Close();
                return Result.TIMEOUT;
            }
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            int got = 0;
            while (got < count)
            {
                // The socket's receive timeout is not kept on every Mono socket: wait here instead.
                if (!client.Client.Poll(ResponseTimeout * 1000, SelectMode.SelectRead))
                {
                    throw new TimeoutException();
                }
                int n = stream.Read(buffer, got, count - got);
                if (n == 0)
                {
                    throw new SocketException();
                }
                got += n;
            }
            return buffer;
        }
    }
}
