/*
 * Starts the OPC server. If another process with the same executable name is running, it quits at
 * once. Otherwise each known command-line argument is handled in order, and unknown ones are
 * ignored. With no arguments, the controller window opens.
 */
using OpcServer;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace OpcServer
{
	/// <summary>
	/// Main class for the OpcServer
	/// </summary>
	static class Program
	{		
		/// <summary>
		/// Main method
		/// </summary>
		[STAThread]
        static void Main(string[] args)
		{
            // The current process is included in the lookup, so a count above one means another
            // copy is running.
            if (Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location)).Length > 1)
                return;

            if (args.Length > 0)
            {
                // Register and unregister share this controller, but autostart builds its own.
                OpcServerController opcServerController = new OpcServerController(false);

                foreach (string argument in args)
                {
                    switch (argument)
                    {
                        case "register":
                            opcServerController.RegisterServer();
                            break;
                        case "unregister":
                            opcServerController.UnregisterServer();
                            break;
                        case "autostart":
                            // Application.Run blocks until the window closes, so any later
                            // arguments run only after that.
                            RunApplication(true);
                            break;
                    }
                }
            }
            else
            {
                RunApplication(false);
            }
		}

        /// <summary>
        /// Runs the Application.
        /// </summary>
        private static void RunApplication(bool autostart = false)
        {
            // These calls must come before any window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new OpcServerController(autostart));
        }
	}
}
