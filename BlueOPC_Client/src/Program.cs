using System;
using System.ServiceProcess;

namespace BlueOPC_Client
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Registers the single monitoring service; Run blocks until the service control
            // manager stops it.
            ServiceBase[] ServicesToRun;
            ServicesToRun = new ServiceBase[]
            {
                new OPC_Service()
            };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
