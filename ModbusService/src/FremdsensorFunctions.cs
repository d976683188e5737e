/*
 * Defines LoadConfigurationException, an Exception subclass with the usual four constructors. It
 * also defines FremdsensorFunctions, which owns a Component and a Win32 handle released through
 * the standard dispose pattern, and holds two static polling loops. Each loop runs for as long as
 * BlueService.Enabled stays true: it waits for a refresh flag, clears it, then makes one pass over
 * a global table. ForeignModTCPThread hands every ModbusTCP entry of gFremdsensor to one shared
 * ModbusTCPThread instance, and ForeignTraceTCPThread passes every named gTrace entry to
 * Tracecom.readTrace. Errors are logged per entry, so one failing device does not stop the pass or
 * the thread.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusService
{
    [Serializable]
    public class LoadConfigurationException: Exception
    {
        public LoadConfigurationException()
        {

        }

        public LoadConfigurationException(string message) : base(message)
        {

        }

        public LoadConfigurationException(string message, Exception innerException) : base(message, innerException)
        {

        }

        /// <summary>
        /// Rebuilds the exception from serialized data; runtime serialization of a [Serializable]
        /// exception calls this constructor.
        /// </summary>
        protected LoadConfigurationException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }

    public class FremdsensorFunctions:IDisposable
    {
        /// <summary>
        /// Win32 function that Dispose(bool) uses to release the native handle, so this class only
        /// works on Windows.
        /// </summary>
        [DllImport("Kernel32")]
        private static extern bool CloseHandle(IntPtr handle);
        private IntPtr handle;
        private readonly Component component = new Component();
        private bool disposed;
        public FremdsensorFunctions()
        {

        }
        /// <summary>
        /// The logger is resolved once per type, from the EvteRexLogger service provider, the first
        /// time the class is used.
        /// </summary>
        static ILog<FremdsensorFunctions> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<ILog<FremdsensorFunctions>>();


        /// <summary>
        /// SuppressFinalize stops the finalizer from running a second, native-only cleanup after
        /// this full one.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops. With disposing true, the managed
        /// Component is disposed as well. The finalizer passes false and releases only the native
        /// handle. The handle is then reset to IntPtr.Zero so it is not reused.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    component.Dispose();
                }
                CloseHandle(handle);
                handle = IntPtr.Zero;
                disposed = true;
            }
        }

        ~FremdsensorFunctions()
        {
            Dispose(false);
        }

        // Fremdsensor Update:
        [STAThread]
        public static void ForeignModTCPThread()
        {
            // GbRefreshTCP is cleared before the pass, not after it. If the flag is set again
            // while sensors are being read, the loop runs one more pass.
            while (BlueService.Enabled)
            {
                try
                {
                    if (BlueService.GbRefreshTCP)
                    {
                        BlueService.GbRefreshTCP = false;
                        // The same instance serves every sensor in this pass. Its iSensor is
                        // reassigned before each call, and ForeignModbusTCPThread indexes
                        // gFremdsensor with it.
                        var modbusTcpThread = new ModbusTCPThread();
                        for (var iSensor = 0; iSensor < BlueService.globalVariables.NO_OF_FREMDSENSOREN; iSensor++)
                        {
                            if (BlueService.globalVariables.gFremdsensor[iSensor].Sensortyp == VeldaDor.Fremdsensor.ForeignType.ModbusTCP)
                            {
                                try
                                {
                                    modbusTcpThread.iSensor = iSensor;
                                    modbusTcpThread.ForeignModbusTCPThread();
                                }
                                catch (Exception e)
                                {
                                    // A failure on one sensor is logged, and the loop moves on to
                                    // the next sensor index.
                                    Log.Warning("Exception", e);
                                }
                            }
                        }
                    }
                    // The 1 ms pause keeps the idle loop from spinning while no refresh is
                    // requested.
                    System.Threading.Thread.Sleep(1);
                }
                catch (Exception e)
                {
                    // This outer catch keeps the thread alive when anything outside the per-sensor
                    // try throws.
                    Log.Warning("Exception", e);
                }
            }
        }

        /// <summary>
        /// Same flag-driven pattern as ForeignModTCPThread, but for gTrace. It skips entries whose
        /// stName is empty and passes each remaining entry by ref, so readTrace updates the array
        /// element itself.
        /// </summary>
        [STAThread]
        public static void ForeignTraceTCPThread()
        {
            while (BlueService.Enabled)
            {
                try
                {
                    if (BlueService.GbRefreshTrace)
                    {
                        BlueService.GbRefreshTrace = false;
                        for (var i = 0; i < BlueService.globalVariables.NO_OF_TRACE; i++)
                            if (BlueService.globalVariables.gTrace[i].stName != "")
                                try
                                {
                                    VeldaDor.Tracecom.readTrace(ref BlueService.globalVariables.gTrace[i],
                                        BlueService.globalVariables);
                                }
                                catch (Exception e)
                                {
                                    Log.Warning("Exception", e);
                                }
                    }
                        

                    System.Threading.Thread.Sleep(1);
                }
                catch (Exception e)
                {
                    Log.Warning("Exception", e);
                }
            }
        }
    }
}
