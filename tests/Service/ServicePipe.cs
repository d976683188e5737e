using System;
using System.Threading;
using ModbusService;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// Starts the service's own pipe server (BlueInOnePipe) once per test run, on its own thread as
    /// BlueService.StartThreads does. The tests that use it share the service's static data, so
    /// they run one after another in this collection.
    /// </summary>
    internal static class ServicePipe
    {
        private static readonly Lazy<bool> started = new Lazy<bool>(() =>
        {
            var thread = new Thread(new ServerInstanceClass().ServerInstance) { IsBackground = true };
            thread.Start();
            thread.Join();
            return true;
        });

        public static void Start() => _ = started.Value;
    }

    [CollectionDefinition("ServicePipe", DisableParallelization = true)]
    public class ServicePipeCollection
    {
    }
}
