using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using VeldaDor;

namespace Tests.Devices
{
    /// <summary>
    /// Starts a device stand-in of stubs/ (ModbusSlave or SerialDevice) as its own process, on one end of
    /// a socat pseudo-terminal pair and/or a free loopback port, with a value file the test writes.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        private Process socat, device;
        /// <summary>The application's end of the pseudo-terminal pair.</summary>
        public string Port { get; }
        public int TcpPort { get; }
        public string ValueFile { get; }
        /// <summary>What the stand-in printed (requests and kept writes).</summary>
        public string Output { get { lock (output) return output.ToString(); } }
        private readonly System.Text.StringBuilder output = new System.Text.StringBuilder();

        private StandIn(string values, bool serial)
        {
            Directory.CreateDirectory(dir);
            ValueFile = Path.Combine(dir, "values.txt");
            File.WriteAllText(ValueFile, values);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            TcpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            if (serial)
            {
                Port = Path.Combine(dir, "app");
                socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={dir}/dev pty,raw,echo=0,link={Port}") { UseShellExecute = false });
                for (int i = 0; i < 100 && !(File.Exists(Port) && File.Exists(dir + "/dev")); i++) Thread.Sleep(50);
            }
        }

        /// <summary>ModbusSlave on RTU (the pty) and on TCP.</summary>
        public static StandIn Modbus(string registers)
        {
            var s = new StandIn(registers, true);
            s.Start(typeof(ModbusSlave.Slave).Assembly.Location, $"\"{s.ValueFile}\" --rtu {s.dir}/dev --tcp {s.TcpPort}");
            return s;
        }

        /// <summary>SerialDevice of the given kind on the pty (and on a loopback TCP port when given).</summary>
        public static StandIn Serial(string kind, string values, int tcpPort = 0)
        {
            var s = new StandIn(values, true);
            s.Start(typeof(SerialDevice.Program).Assembly.Location, $"{kind} {s.dir}/dev \"{s.ValueFile}\"" + (tcpPort > 0 ? $" --tcp {tcpPort}" : ""));
            return s;
        }

        private void Start(string exe, string args)
        {
            device = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {args}") { UseShellExecute = false, RedirectStandardOutput = true });
            // Read on a thread of its own: the drivers' waits need the pool's threads.
            new Thread(() =>
            {
                string line;
                while ((line = device.StandardOutput.ReadLine()) != null) lock (output) output.AppendLine(line);
            }) { IsBackground = true }.Start();
            for (int i = 0; i < 100 && !Output.Contains(" on "); i++) Thread.Sleep(50);
        }

        /// <summary>Globals with one serial interface on the stand-in's port.</summary>
        public Globalvars Globals(int baud = 9600)
        {
            var gv = new Globalvars();
            gv.gComInterface[0].Config.stComPortName = Port;
            gv.gComInterface[0].Config.iBaudrate = baud;
            gv.gComInterface[0].Config.iStoppbits = 1;
            return gv;
        }

        static StandIn()
        {
            // The drivers' waits (Task.Delay) need free pool threads while other tests block theirs.
            ThreadPool.SetMinThreads(32, 32);
        }

        /// <summary>Silences the stand-in, as a device that is switched off: the line stays, nothing answers.</summary>
        public void StopDevice()
        {
            Process.Start("kill", "-STOP " + device.Id).WaitForExit();
        }

        public void Dispose()
        {
            try { device.Kill(); device.WaitForExit(); } catch (Exception) { }
            try { socat?.Kill(); socat?.WaitForExit(); } catch (Exception) { }
            try { Directory.Delete(dir, true); } catch (Exception) { }
        }
    }
}
