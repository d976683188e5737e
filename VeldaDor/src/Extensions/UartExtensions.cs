/*
 * Serial-port helpers. ReadLines polls a port and joins whole lines until enough text has arrived,
 * an overall time limit passes or the line goes quiet. ReadWaiting empties the input buffer
 * without blocking, IsSerialPortName checks the shape of a name, and GetSerialPort looks a port
 * name up among the configured com interfaces of a Globalvars and returns that line's initialized
 * SerialPort. All logging goes through one static logger that is resolved when the class is first
 * used.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System.IO.Ports;
using System;
using System.Threading.Tasks;
using System.Linq;

namespace VeldaDor.Extensions
{
    public static class UartExtensions
    {
        private static ILog<object> Log { get; } = LogProvider.GetLogger().GetService<ILog<object>>();

        /// <summary>
        /// Returns the lines joined with no separator, since ReadLine drops the newline. The loop
        /// ends when minLength is positive and the text is longer than it (minLength 10 stops at 11
        /// or more characters), when maxTimeoutSeconds have passed since the start, or when fewer
        /// than two bytes are waiting and no line has come for ReadTimeout ms. With ReadTimeout
        /// 500, for example, it keeps polling about every 100 ms until half a second of quiet.
        /// </summary>
        public static string ReadLines(this SerialPort serialPort, int maxTimeoutSeconds = 5, int minLength = 0)
        {
            var resultlog = string.Empty;
            var startTime = DateTime.UtcNow;
            var lastReceiveTime = DateTime.UtcNow;
            TimeSpan lastReceiveSpan;

            var result = string.Empty;
            bool ByteTimeoutError, resulterror;
            do
            {
                if (serialPort.BytesToRead > 1)
                {
                    resultlog += string.Format(" bytes: {0}", serialPort.BytesToRead);
                    result += serialPort.ReadLine();

                    lastReceiveTime = DateTime.UtcNow;
                }

                lastReceiveSpan = DateTime.UtcNow - lastReceiveTime;
                resulterror = !(minLength > 0 && result.Length > minLength);
                ByteTimeoutError = (DateTime.UtcNow - startTime).TotalSeconds > maxTimeoutSeconds;
            } while (resulterror
                     && !ByteTimeoutError
                     && (serialPort.BytesToRead > 1 || lastReceiveSpan.TotalMilliseconds < serialPort.ReadTimeout && Task.Delay(100).Wait(150)));

            resultlog = $"Readlines needed {( DateTime.UtcNow - startTime).TotalMilliseconds} ms to finish for: >{result}< //{resultlog}";
            Log.Verbose(resultlog);

            return result;
        }

        /// <summary>
        /// True for a serial port's name: COMn on Windows, a device path such as /dev/ttyS0 or
        /// /dev/pts/3 elsewhere.
        /// </summary>
        public static bool IsSerialPortName(this string portName)
        {
            return portName.Contains("COM") || portName.StartsWith("/dev/");
        }

        /// <summary>
        /// What is waiting in the input buffer, or "" when nothing is. Mono's ReadExisting waits
        /// ReadTimeout on an empty buffer and then throws TimeoutException.
        /// </summary>
        public static string ReadWaiting(this SerialPort serialPort)
        {
            return serialPort.BytesToRead > 0 ? serialPort.ReadExisting() : string.Empty;
        }

        public static SerialPort GetSerialPort(this string comPort, Globalvars globalVars)
        {
            // Only the first com interface whose configured port name matches exactly is used, and
            // no match returns null.
            var comLine = globalVars.gComInterface.FirstOrDefault(x => x.Config.stComPortName == comPort);
            if (comLine != null)
            {
                var sp = comLine.GetInitializedUart();
                try
                {
                    // Setting PortName on a port that is already open throws
                    // InvalidOperationException; that is logged and the port is returned as it
                    // came.
                    sp.PortName = comPort;
                }
                catch (InvalidOperationException ioex)
                {
                    Log.Debug("Unexpected Exception", ioex);
                }
                return sp;
            }
            else
            {
                return null;
            }

        }
    }
}
