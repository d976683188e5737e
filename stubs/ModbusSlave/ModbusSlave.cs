// Plain device stand-in: a Modbus slave for the suite's Modbus sensors, which can't be had here.
// It answers Modbus RTU on a serial device (one end of a socat pseudo-terminal pair) and Modbus TCP
// on 127.0.0.1, functions 3, 4, 6 and 16, serving holding and input registers from a file that the
// run supplies, and keeps what is written (printed on stdout). It holds no device logic.
//
//   mono ModbusSlave.exe REGISTERFILE [--rtu /dev/pts/N] [--tcp 1502]
//
// Register file, one line each, '#' starts a comment; the file is read again when it changes:
//   UNIT h|i ADDRESS WORD [WORD ...]
// a WORD is decimal or 0x hex (16 bits), or VALUE/ORDER (a float as two words, ORDER ABCD, CDAB,
// BADC or DCBA, A the float's most significant byte). Units not named in the file don't answer;
// registers not named read 0.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ModbusSlave
{
    public class Slave
    {
        private readonly string file;
        private DateTime fileTime;
        private readonly HashSet<byte> units = new HashSet<byte>();
        private readonly Dictionary<(byte, char, int), ushort> registers = new Dictionary<(byte, char, int), ushort>();
        private readonly object gate = new object();
        /// <summary>Each write, as "unit h address = words", for whoever watches the stand-in.</summary>
        public event Action<string> Written = Console.WriteLine;

        public Slave(string registerFile)
        {
            file = registerFile;
            Load();
        }

        private void Load()
        {
            var time = File.GetLastWriteTimeUtc(file);
            if (time == fileTime)
            {
                return;
            }
            fileTime = time;
            foreach (var raw in File.ReadAllLines(file))
            {
                var line = raw.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (line.Length < 4)
                {
                    continue;
                }
                var unit = byte.Parse(line[0]);
                var kind = line[1][0];
                var address = ParseInt(line[2]);
                units.Add(unit);
                foreach (var word in Words(line, 3))
                {
                    registers[(unit, kind, address++)] = word;
                }
            }
        }

        private static int ParseInt(string s) =>
            s.StartsWith("0x") ? int.Parse(s.Substring(2), NumberStyles.HexNumber) : int.Parse(s, CultureInfo.InvariantCulture);

        private static IEnumerable<ushort> Words(string[] tokens, int start)
        {
            for (int t = start; t < tokens.Length; t++)
            {
                var parts = tokens[t].Split('/');
                if (parts.Length == 1)
                {
                    yield return (ushort)ParseInt(parts[0]);
                    continue;
                }
                var b = BitConverter.GetBytes(float.Parse(parts[0], CultureInfo.InvariantCulture));
                // b[3] is A, the most significant byte; each letter pair is one word, high byte first.
                var index = new Dictionary<char, int> { ['A'] = 3, ['B'] = 2, ['C'] = 1, ['D'] = 0 };
                var order = parts[1].ToUpperInvariant();
                yield return (ushort)(b[index[order[0]]] << 8 | b[index[order[1]]]);
                yield return (ushort)(b[index[order[2]]] << 8 | b[index[order[3]]]);
            }
        }

        /// <summary>Answers one request PDU (function code first) for a unit; null when the unit is not served.</summary>
        public byte[] Answer(byte unit, byte[] pdu)
        {
            lock (gate)
            {
                try { Load(); } catch (IOException) { }
                if (!units.Contains(unit))
                {
                    return null;
                }
                int address = pdu[1] << 8 | pdu[2];
                int count = pdu[3] << 8 | pdu[4];
                switch (pdu[0])
                {
                    case 3:
                    case 4:
                        var answer = new byte[2 + 2 * count];
                        answer[0] = pdu[0];
                        answer[1] = (byte)(2 * count);
                        for (int i = 0; i < count; i++)
                        {
                            registers.TryGetValue((unit, pdu[0] == 3 ? 'h' : 'i', address + i), out var word);
                            answer[2 + 2 * i] = (byte)(word >> 8);
                            answer[3 + 2 * i] = (byte)word;
                        }
                        return answer;
                    case 6:
                        registers[(unit, 'h', address)] = (ushort)count;
                        Written($"unit {unit} h {address} = {count}");
                        return (byte[])pdu.Clone();
                    case 16:
                        var words = new List<string>();
                        for (int i = 0; i < count; i++)
                        {
                            var word = (ushort)(pdu[6 + 2 * i] << 8 | pdu[7 + 2 * i]);
                            registers[(unit, 'h', address + i)] = word;
                            words.Add(word.ToString());
                        }
                        Written($"unit {unit} h {address} = {string.Join(" ", words)}");
                        return new byte[] { 16, pdu[1], pdu[2], pdu[3], pdu[4] };
                    default:
                        return new byte[] { (byte)(pdu[0] | 0x80), 1 };
                }
            }
        }

        /// <summary>Serves Modbus RTU on a serial device until the process ends.</summary>
        public void ServeRtu(string device)
        {
            // The pseudo-terminal is opened as a plain file: a socat pair carries no line settings.
            using (var port = new FileStream(device, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (var answers = new FileStream(device, FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                var frame = new List<byte>();
                var buffer = new byte[512];
                int n;
                while ((n = port.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < n; i++) frame.Add(buffer[i]);
                    while (frame.Count >= 8)
                    {
                        int length = frame[1] == 16 ? 9 + frame[6] : 8;
                        if (frame.Count < length)
                        {
                            break;
                        }
                        var request = frame.GetRange(0, length).ToArray();
                        if (WSMBS.WSMBSControl.Crc16(request, length - 2) != (request[length - 2] | request[length - 1] << 8))
                        {
                            // Noise: drop a byte and look for a frame again.
                            frame.RemoveAt(0);
                            continue;
                        }
                        frame.RemoveRange(0, length);
                        var pdu = new byte[length - 3];
                        Array.Copy(request, 1, pdu, 0, pdu.Length);
                        var answer = Answer(request[0], pdu);
                        if (answer == null || request[0] == 0)
                        {
                            continue;
                        }
                        var reply = new byte[answer.Length + 3];
                        reply[0] = request[0];
                        Array.Copy(answer, 0, reply, 1, answer.Length);
                        var crc = WSMBS.WSMBSControl.Crc16(reply, reply.Length - 2);
                        reply[reply.Length - 2] = (byte)crc;
                        reply[reply.Length - 1] = (byte)(crc >> 8);
                        answers.Write(reply, 0, reply.Length);
                        answers.Flush();
                    }
                }
            }
        }

        /// <summary>Listens for Modbus TCP on 127.0.0.1; returns the listener (Stop it to end).</summary>
        public TcpListener ServeTcp(int tcpPort)
        {
            var listener = new TcpListener(IPAddress.Loopback, tcpPort);
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        new Thread(() => ServeClient(client)) { IsBackground = true }.Start();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private void ServeClient(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    while (true)
                    {
                        var header = ReadExactly(stream, 7);
                        var pdu = ReadExactly(stream, (header[4] << 8 | header[5]) - 1);
                        var answer = Answer(header[6], pdu);
                        if (answer == null)
                        {
                            continue;
                        }
                        var reply = new byte[7 + answer.Length];
                        Array.Copy(header, reply, 4);
                        reply[4] = (byte)((answer.Length + 1) >> 8);
                        reply[5] = (byte)(answer.Length + 1);
                        reply[6] = header[6];
                        Array.Copy(answer, 0, reply, 7, answer.Length);
                        stream.Write(reply, 0, reply.Length);
                    }
                }
                catch (Exception) { }
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int got = 0, n; got < count; got += n)
            {
                if ((n = stream.Read(buffer, got, count - got)) == 0)
                {
                    throw new EndOfStreamException();
                }
            }
            return buffer;
        }

        public static void Main(string[] args)
        {
            var slave = new Slave(args[0]);
            string rtu = null;
            for (int i = 1; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--rtu": rtu = args[i + 1]; break;
                    case "--tcp": slave.ServeTcp(int.Parse(args[i + 1])); Console.WriteLine($"Modbus TCP on 127.0.0.1:{args[i + 1]}"); break;
                }
            }
            if (rtu != null)
            {
                Console.WriteLine($"Modbus RTU on {rtu}");
                slave.ServeRtu(rtu);
            }
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
