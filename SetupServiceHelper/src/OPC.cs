/*
 * Controls a third Windows service and its server executable. Start and Stop follow the same
 * status check, request and timed wait as the other service helpers. Unlike those helpers, they
 * catch only InvalidOperationException and the service timeout, so any other exception reaches the
 * caller. Install and Uninstall launch the executable from the program folder with an install or
 * uninstall argument and request elevation. They do not wait for the launched process, so their
 * success message only means the process was started. Two private helpers print the not-found
 * messages.
 */
using SetupServiceHelper.Properties;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;

namespace SetupServiceHelper
{
    public static class OPC
    {
        public static void Start()
        {
            ServiceController opc = new ServiceController(Resources.ServiceNameBlueVisOPC);
            ServiceControllerStatus status;
            try
            {
                // A name with no matching service throws here, before any start attempt.
                status = opc.Status;
            }
            catch (InvalidOperationException)
            {
                ServiceNotFound();
                return;
            }
            if (status != ServiceControllerStatus.Running)
            {
                Console.WriteLine("Trying to start service " + Resources.ServiceNameBlueVisOPC + "!");
                try
                {
                    opc.Start();
                    // Waits up to ServiceStartTimeout seconds for Running; a timeout lands in the
                    // TimeoutException handler below.
                    opc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(Settings.Default.ServiceStartTimeout));

                    Console.WriteLine("Started service " + Resources.ServiceNameBlueVisOPC + " successfully!");
                }
                catch (InvalidOperationException)
                {
                    ServiceNotFound();
                }
                catch (System.ServiceProcess.TimeoutException te)
                {
                    Console.WriteLine("Failed starting service " + Resources.ServiceNameBlueVisOPC + "!");
                    Console.WriteLine(te.Message);
                }
            }
            else
            {
                Console.WriteLine("Service " + Resources.ServiceNameBlueVisOPC + " is already running!");
            }
        }

        public static void Stop()
        {
            ServiceController opc = new ServiceController(Resources.ServiceNameBlueVisOPC);
            ServiceControllerStatus status;
            try
            {
                status = opc.Status;
            }
            catch (InvalidOperationException)
            {
                ServiceNotFound();
                return;
            }
            // StopPending or Paused counts as not stopped and leads to a Stop request.
            if (status != ServiceControllerStatus.Stopped)
            {
                Console.WriteLine("Trying to stop service " + Resources.ServiceNameBlueVisOPC + "!");
                try
                {
                    opc.Stop();
                    opc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(Settings.Default.ServiceStartTimeout));

                    Console.WriteLine("Stopped service " + Resources.ServiceNameBlueVisOPC + " successfully!");
                }
                catch (InvalidOperationException)
                {
                    ServiceNotFound();
                }
                catch (System.ServiceProcess.TimeoutException te)
                {
                    Console.WriteLine("Failed stop service " + Resources.ServiceNameBlueVisOPC + "!");
                    Console.WriteLine(te.Message);
                }
            }
            else
            {
                Console.WriteLine("Service " + Resources.ServiceNameBlueVisOPC + " is already stopped!");
            }
        }

        public static void Install()
        {
            // The executable is looked up beside this program, not in the working directory.
            String opcFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Resources.ApplicationNameBlueVisOPCServer);
            try
            {
                // The install argument goes to the server executable itself, and the runas verb
                // asks Windows to launch it elevated.
                ProcessStartInfo installOPC = new ProcessStartInfo(@opcFilePath, @"install")
                {
                    Verb = "runas"
                };
                // Process.Start returns once the process is launched, with no wait for its exit,
                // so the message below does not show whether installation itself succeeded.
                Process.Start(installOPC);
                Console.WriteLine("Installed " + Resources.ApplicationNameBlueVisOPCServer + " successfully!");
            }
            catch (FileNotFoundException)
            {
                FileNotFound();
            }
            catch (Win32Exception we)
            {
                // Launch failures arrive as Win32Exception, for example when the elevation prompt
                // is declined; only the message is printed.
                Console.WriteLine(we.Message);
            }
        }

        public static void Uninstall()
        {
            String opcFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Resources.ApplicationNameBlueVisOPCServer);
            try
            {
                // Same launch as Install but with the uninstall argument, so the success message
                // likewise means only that the process started.
                ProcessStartInfo uninstallOPC = new ProcessStartInfo(@opcFilePath, @"uninstall")
                {
                    Verb = "runas",
                };
                Process.Start(uninstallOPC);
                Console.WriteLine("Uninstalled " + Resources.ApplicationNameBlueVisOPCServer + " successfully!");
            }
            catch (FileNotFoundException)
            {
                FileNotFound();
            }
            catch (Win32Exception we)
            {
                Console.WriteLine(we.Message);
            }
        }

        private static void ServiceNotFound()
        {
            Console.WriteLine("The service " + Resources.ServiceNameBlueVisOPC + "was not found!");
        }

        private static void FileNotFound()
        {
            Console.WriteLine("The file " + Resources.ApplicationNameBlueVisOPCServer + "was not found!");
        }
    }
}
