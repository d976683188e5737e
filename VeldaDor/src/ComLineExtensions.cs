/*
 * Picks the serial port name for a device: a positive line number matching an entry in the shared
 * com-line list overrides the device's own port, and the chosen name is handed to UartExtensions
 * to get a SerialPort.
 */
using VeldaDor.Extensions;
using System.IO.Ports;
using System.Linq;

namespace VeldaDor
{
    public static class ComLineExtensions
    {
        public static string GetPortFromComLine(this IComLine com, Globalvars globalVars)
        {
            string stComport = com.ComPort;

            // A line number of 0 or below, or one with no matching entry, keeps com.ComPort.
            if (com.ComLineNumber > 0 && globalVars.ComLines.Any(c => c.LineNumber == com.ComLineNumber))
            {
                stComport = globalVars.ComLines.FirstOrDefault(c => c.LineNumber == com.ComLineNumber).ComPort;
            }
            return stComport;
        }

        public static SerialPort GetSerialPort(this IComLine com, Globalvars globalVars)
        {
            return UartExtensions.GetSerialPort(GetPortFromComLine(com, globalVars), globalVars);
        }
    }
}
