/*
 * Starts or stops a second Windows service named by a resource, following the same steps as the
 * background service helper. It reads the status, where InvalidOperationException means the
 * service does not exist, and skips the action if the service is already in the wanted state.
 * Otherwise it requests the change and waits up to ServiceStartTimeout seconds. Each failure is
 * printed to the console. The not-found message lives in ServiceNotFound, which is public here
 * while its counterparts in the other helpers are private.
 */
using SetupServiceHelper.Properties;
using System;
using System.ServiceProcess;

namespace SetupServiceHelper
{
    public static class MDA
    {
        public static void Start()
        {
            ServiceController mda = new ServiceController(Resources.ServiceNameBlueVisMDA);
            ServiceControllerStatus status;
            try
            {
                // Reading Status is the first call that queries the service manager, so a wrong
                // service name is caught here and the method returns without trying to start.
                status = mda.Status;
            }
            catch (InvalidOperationException)
            {
                ServiceNotFound();
                return;
            }
            if (status != ServiceControllerStatus.Running)
            {
                Console.WriteLine("Trying to start service " + Resources.ServiceNameBlueVisMDA + "!");
                try
                {
                    mda.Start();
                    // Waits for Running; with the default setting of 60 the wait ends after one
                    // minute with TimeoutException, which is caught below.
                    mda.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(Settings.Default.ServiceStartTimeout));

                    Console.WriteLine("Started service " + Resources.ServiceNameBlueVisMDA + " successfully!");
                }
                catch (InvalidOperationException)
                {
                    ServiceNotFound();
                }
                catch (System.ServiceProcess.TimeoutException te)
                {
                    Console.WriteLine("Failed starting service " + Resources.ServiceNameBlueVisMDA + "!");
                    Console.WriteLine(te.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine("BackgroundService.Start() triggered an exception!");
                    Console.WriteLine(e.Message);
                }

            }
            else
            {
                Console.WriteLine("Service " + Resources.ServiceNameBlueVisMDA + " is already running!");
            }
        }

        public static void Stop()
        {
            ServiceController mda = new ServiceController(Resources.ServiceNameBlueVisMDA);
            ServiceControllerStatus status;
            try
            {
                status = mda.Status;
            }
            catch (InvalidOperationException)
            {
                ServiceNotFound();
                return;
            }
            // Any status other than Stopped, including StopPending or Paused, leads to a Stop
            // request.
            if (status != ServiceControllerStatus.Stopped)
            {
                Console.WriteLine("Trying to stop service " + Resources.ServiceNameBlueVisMDA + "!");
                try
                {
                    mda.Stop();
                    // The stop wait also uses the start timeout setting.
                    mda.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(Settings.Default.ServiceStartTimeout));

                    Console.WriteLine("Stopped service " + Resources.ServiceNameBlueVisMDA + " successfully!");
                }
                catch (InvalidOperationException)
                {
                    ServiceNotFound();
                }
                catch (System.ServiceProcess.TimeoutException te)
                {
                    Console.WriteLine("Failed stop service " + Resources.ServiceNameBlueVisMDA + "!");
                    Console.WriteLine(te.Message);
                }
                catch (Exception e)
                {
                    Console.WriteLine("BackgroundService.Stop() triggered an exception!");
                    Console.WriteLine(e.Message);
                }
            }
            else
            {
                Console.WriteLine("Service " + Resources.ServiceNameBlueVisMDA + " is already stopped!");
            }
        }

        /// <summary>
        /// Used by both methods, both for the initial lookup failure and for
        /// InvalidOperationException thrown by Start or Stop.
        /// </summary>
        public static void ServiceNotFound()
        {
            Console.WriteLine("The service " + Resources.ServiceNameBlueVisMDA + "was not found!");
        }
    }
}
