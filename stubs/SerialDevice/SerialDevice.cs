// Plain device stand-in for the suite's serial (RS232) devices, which can't be had here: it answers
// each request line on a serial device (one end of a socat pseudo-terminal pair) the way the core's
// drivers expect, with the values taken from a file that the run supplies. It holds no device logic:
// a read answers the value from the file, a write is kept (and printed) and read back.
//
//   mono SerialDevice.exe KIND DEVICE VALUEFILE [--tcp PORT]
//
// KIND: blue232 (single sensors, BlueInOne, counter boxes), baccom, sierra, cat, nanotec, scale,
// reglo, lai, pb (cryostats; --tcp also answers on 127.0.0.1:PORT, where the driver's TCP mode calls).
// DEVICE may be "-" with --tcp. VALUEFILE: "key = value" lines, '#' comments, read again when it
// changes. Keys: blue232: the request ("&e", "&v", "&i", "E0"...) = the answer's values, sent with the
// driver's checksum; "&s" = info lines split by '|'. baccom: id, version, serial, pressure, and
// "portN.&i"... for the sensor on port N. sierra: Flow, Setr, Fscl. cat: RAC, RSE, RTY. nanotec: $, Zo.
// scale: weight, unit. reglo: Nf (flow of head N), NS (rpm), NE (+ or -). lai/pb: setpoint, actual, mode.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SerialDevice
{
    public static class Program
    {
        static string kind, file;
        static DateTime fileTime;
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static int route = -1;
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        static string Get(string key, string fallback = "0")
        {
            lock (values)
            {
                var time = File.GetLastWriteTimeUtc(file);
                if (time != fileTime)
                {
                    fileTime = time;
                    foreach (var line in File.ReadAllLines(file).Select(l => l.Split('#')[0]).Where(l => l.Contains('=')))
                    {
                        int eq = line.IndexOf('=', 1);
                        values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                    }
                }
                return values.TryGetValue(key, out var v) ? v : fallback;
            }
        }

        static void Set(string key, string value)
        {
            Get(key);
            lock (values) values[key] = value;
            Console.WriteLine($"write {key} = {value}");
        }

        static float F(string key) => float.Parse(Get(key), inv);

        static string Sum(string s) => (s.Sum(c => (int)c) & 0xFF).ToString("X2");

        /// <summary>A Blue232 answer: the values, a space, then ",checksum" over what stands before the comma.</summary>
        static string Blue232(string key)
        {
            var body = Get(key, null);
            if (body == null) return null;
            if (key.EndsWith("&s")) return body.Replace("|", "\r") + "\r";
            if (key.Contains("Z")) return "Counter cleared\r";
            body += " ";
            return body + "," + Sum(body) + "\r";
        }

        /// <summary>The answer to one request line; null sends nothing.</summary>
        static string Answer(string request)
        {
            Console.WriteLine($"request {request}");
            switch (kind)
            {
                case "blue232":
                    return Blue232(request);
                case "baccom":
                    if (request == "###") { route = -1; return "###\nCommand not found\r\n"; }
                    if (request == "#") return "#\r\n";
                    if (request.StartsWith("ROUTE ")) { route = int.Parse(request.Substring(6)); return $"{request}\nRoute Anschluss: {route:X4}\r\n"; }
                    if (route >= 0) return Get($"port{route}.{request}", null) == null ? null : Blue232($"port{route}.{request}");
                    if (request == "VERSION") return $"VERSION\nBACCom {Get("id")}\nSW-Version{Get("version")}\nSNR {Get("serial")}\r\n";
                    if (request == "DRUCK") return $"DRUCK\nDruck Zentrale: {Get("pressure")}\r\n";
                    return request + "\nCommand not found\r\n";
                case "sierra":
                    var name = request.Substring(1, 4);
                    if (request[0] == '!') Set(name, request.Substring(5, request.Length - 7));
                    return $"{name}{Get(name)}**\r\n";
                case "cat":
                    var p = request.Split(',');
                    if (p[1][0] == 'W' && p[1] != "WSM") Set("R" + p[1].Substring(1), p[2]);
                    if (p[1] == "RTY") return $"{p[0]},HS,OK,{Get("RTY", "HW,SW,0,SN")}\r\n";
                    return p[1][0] == 'R' ? $"{p[0]},HS,OK,{Get(p[1])}\r\n" : $"{p[0]},HS,OK\r\n";
                case "nanotec":
                    var cmd = request.TrimStart('#', '0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
                    var address = request.Substring(1, request.Length - cmd.Length - 1);
                    if (cmd.StartsWith("o")) Set("Zo", cmd.Substring(1));
                    var reply = cmd == "$" || cmd == "Zo" ? cmd + Get(cmd) : cmd == "S" ? "S=1" : cmd.StartsWith("(J") ? cmd + "+" : cmd;
                    return address + reply + "\r";
                case "scale":
                    if (request == "Z") return "Z\r\n";
                    var weight = F("weight");
                    return $" {(weight < 0 ? '-' : '+')}{Math.Abs(weight).ToString("0.000", inv),10} {Get("unit", "g"),-3}\r\n";
                case "reglo":
                    var head = request.Substring(0, 1);
                    var rest = request.Substring(2);
                    switch (request[1])
                    {
                        case 'f':
                            if (rest != "") Set(head + "f", (float.Parse(rest.Substring(0, 4), inv) / 1000 * Math.Pow(10, int.Parse(rest.Substring(4)))).ToString(inv));
                            var e = float.Parse(Get(head + "f"), inv).ToString("0.000E+0", inv);
                            return e.Replace(".", "") + "\r";
                        case 'S':
                            if (rest != "") { Set(head + "S", (int.Parse(rest) / 100.0).ToString(inv)); return "*"; }
                            return F(head + "S").ToString("0.00", inv) + "\r";
                        case 'E':
                            return Get(head + "E", "-");
                        default:
                            return "*";
                    }
                case "lai":
                    if (request[7] == 'I') { Set("mode", "I"); Set("setpoint", (Convert.ToInt16(request.Substring(9, 4), 16) / 100.0).ToString(inv)); }
                    if (request[7] == 'O') Set("mode", "O");
                    var lai = $"[S01G0D{Get("mode", "C")}0{(short)Math.Round(F("setpoint") * 100):X4}{(short)Math.Round(F("actual") * 100):X4}****";
                    return lai + Sum(lai) + "\r";
                case "pb":
                    var register = request.Substring(2, 2);
                    var key = register == "00" ? "setpoint" : register == "01" ? "actual" : "mode";
                    if (!request.EndsWith("****")) Set(key, register == "14" ? request.Substring(4) : (Convert.ToInt16(request.Substring(4, 4), 16) / 100.0).ToString(inv));
                    var word = register == "14" ? int.Parse(Get(key)).ToString("X4") : ((short)Math.Round(F(key) * 100)).ToString("X4");
                    return "{S" + register + word + "\r\n";
                default:
                    return request + "\r";
            }
        }

        /// <summary>Reads request lines (ended by CR or LF) from a stream and writes the answers.</summary>
        static void Serve(Stream stream, Stream answers = null)
        {
            answers = answers ?? stream;
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0)
            {
                // A scale is asked with a lone "w", no line end.
                if (kind == "scale" && b == 'w' && line.Length == 0)
                {
                    line.Append('w');
                    b = '\r';
                }
                if (b != '\r' && b != '\n')
                {
                    line.Append((char)b);
                    continue;
                }
                if (line.Length == 0) continue;
                string answer = null;
                try { answer = Answer(line.ToString()); }
                catch (Exception ex) { Console.WriteLine($"no answer: {ex.Message}"); }
                line.Clear();
                if (answer != null)
                {
                    var bytes = Encoding.ASCII.GetBytes(answer);
                    answers.Write(bytes, 0, bytes.Length);
                    answers.Flush();
                }
            }
        }

        public static void Main(string[] args)
        {
            kind = args[0];
            file = args[2];
            // A device answers at once: the answer path is compiled before the first request comes.
            var quiet = Console.Out;
            Console.SetOut(TextWriter.Null);
            foreach (var request in new[] { "&e", "ROUTE 0", "?Flow**", "1,RAC,1", "#1$", "w", "1f", "[M01G0D******", "{M00****" })
            {
                try { Answer(request); } catch (Exception) { }
            }
            Console.SetOut(quiet);
            route = -1;
            if (args.Length > 4 && args[3] == "--tcp")
            {
                var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[4]));
                listener.Start();
                Console.WriteLine($"{kind} on 127.0.0.1:{args[4]}");
                new Thread(() =>
                {
                    while (true)
                    {
                        var client = listener.AcceptTcpClient();
                        new Thread(() => { try { using (client) Serve(client.GetStream()); } catch (Exception) { } }) { IsBackground = true }.Start();
                    }
                }) { IsBackground = true }.Start();
            }
            if (args[1] == "-")
            {
                Thread.Sleep(Timeout.Infinite);
            }
            Console.WriteLine($"{kind} on {args[1]}");
            // The pseudo-terminal is opened as a plain file: a socat pair carries no line settings.
            using (var input = new FileStream(args[1], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (var output = new FileStream(args[1], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                Serve(input, output);
            }
        }
    }
}
