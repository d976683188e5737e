/*
 * Starts or stops one Windows service whose name comes from the project resources, and reports
 * each outcome on the console. Both public methods first read the current status, which is where a
 * missing service shows up as InvalidOperationException. They act only if the service is not
 * already in the target state, then wait up to the configured number of seconds for it to get
 * there. ServiceNotFound holds the shared not-found message.
 */
using SetupServiceHelper.Properties;
using System;
using System.ServiceProcess;

namespace SetupServiceHelper
{
    public static class BackgroundService
    {
        public static void Start()
        {
            // Building the controller does not contact the service manager; the first Status read
            // below does, so that is where an unknown service name fails.
            ServiceController backgroundService = new ServiceController(Resources.ServiceNameBlueVisService);
            ServiceControllerStatus status;
            try
            {
                status = backgroundService.Status;
            }
            catch (InvalidOperationException)
            {
                ServiceNotFound();
                return;
            }
            // Any state other than Running, such as StartPending or Paused, leads to a Start call.
            if (status != ServiceControllerStatus.Running)
            {
                Console.WriteLine("Trying to start service " + Resources.ServiceNameBlueVisService + "!");
                try
                {
                    backgroundService.Start();
                    // Start only requests the start; WaitForStatus blocks until Running or until
                    // the ServiceStartTimeout setting in seconds runs out, for example 60 gives a
                    // one-minute wait before TimeoutException.
                    backgroundService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(Settings.Default.ServiceStartTimeout));

                    Console.WriteLine("Started service " + Resources.ServiceNameBlueVisService + " successfully!");
                }
                catch (InvalidOperationException)
                {
                    ServiceNotFound();
                }
                catch (System.ServiceProcess.TimeoutException te)
                {
                    Console.WriteLine("Failed starting service " + Resources.ServiceNameBlueVisService + "!");
                    Console.WriteLine(te.Message);
                }
                catch (Exception e)
                {
                    // Any other failure from starting or waiting is printed here, so it does not
                    // reach the caller.
                    Console.WriteLine("BackgroundService.Start() triggered an exception! ");
                    Console.WriteLine(e.Message);
                }

            }
            else
            {
                Console.WriteLine("Service " + Resources.ServiceNameBlueVisService + " is already running!");
            }
        }

        public static void Stop()
        {
            ServiceController backgroundService = new ServiceController(Resources.ServiceNameBlueVisService);
            ServiceControllerStatus status;
            try
            {
                status = backgroundService.Status;
            }
            catch (InvalidOperationException)
            {
                ServiceNotFound();
                return;
            }
            // Any state other than Stopped, including StopPending, leads to a Stop request.
            if (status != ServiceControllerStatus.Stopped)
            {
                Console.WriteLine("Trying to stop service " + Resources.ServiceNameBlueVisService + "!");
                try
                {
                    backgroundService.Stop();
                    // The stop wait reuses the start timeout setting, so both directions share one
                    // limit.
                    backgroundService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(Settings.Default.ServiceStartTimeout));

                    Console.WriteLine("Stopped service " + Resources.ServiceNameBlueVisService + " successfully!");
                }
                catch (InvalidOperationException)
                {
                    ServiceNotFound();
                }
                catch (System.ServiceProcess.TimeoutException te)
                {
                    Console.WriteLine("Failed stop service " + Resources.ServiceNameBlueVisService + "!");
                    Console.WriteLine(te.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine("BackgroundService.Stop() triggered an exception! ");
                    Console.WriteLine(e.Message);
                }
            }
            else
            {
                Console.WriteLine("Service " + Resources.ServiceNameBlueVisService + " is already stopped!");
            }
        }

        private static void ServiceNotFound()
        {
            Console.WriteLine("The service " + Resources.ServiceNameBlueVisService + "was not found!");
        }
    }
}
