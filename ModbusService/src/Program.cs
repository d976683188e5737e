/*
 * Runs BlueService under the service control manager, or calls StartAndStop directly with no
 * arguments when the process runs in an interactive user session.
 */
using System;
using System.ServiceProcess;

namespace ModbusService
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        static void Main()
        {
            BlueService ServiceClass = new BlueService();

            if (Environment.UserInteractive)
            {
                ServiceClass.StartAndStop(new string[0]);
            }
            else
            {
                ServiceBase.Run(ServiceClass);
            }
        }
    }
}
