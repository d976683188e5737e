using System.Collections.Generic;
using System.IO.Pipes;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;

namespace OpcClientWrapper
{
    /// <summary>
    /// Class OpcClientDispatcher starts a thread for each pipe
    /// </summary>
    public class OpcClientDispatcher : System.IDisposable
    {
        private bool disposedValue;

        /// <summary>
        /// Keyed by server and pipe name, so each distinct server gets exactly one pipe-server
        /// thread for the dispatcher's lifetime.
        /// </summary>
        private readonly Dictionary<PipeServerParameter, Thread> opcClientThreadDictionary = new Dictionary<PipeServerParameter, Thread>();

        private readonly string instanceId = System.Guid.NewGuid().ToString("N");

        private static EvteRexLogger.ILog<OpcClientDispatcher> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<OpcClientDispatcher>>();

        public OpcClientDispatcher
            ()
        {
        }

        private bool AddClient(PipeServerParameter pipeServerParameter)
        {
            try
            {
                Thread thread = new Thread(() => OpcClient.PipeServerThread(pipeServerParameter));

                // STA is required because the thread hosts a form with an ActiveX control.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();

                // Registered only after Start succeeds, so a failed start leaves no entry and the
                // next call retries.
                opcClientThreadDictionary.Add(pipeServerParameter, thread);

                return true;
            }
            catch (System.Exception exception)
            {
                Log.Information("Unexpected exception ", exception);
                return false;
            }
        }

        /// <summary>
        /// read opc tag from an opc server, the opc server does not change between consecutive calls 
        /// </summary>
        /// <param name="opcTag"></param> opc tag to read
        /// <param name="server"></param> opc server name
        /// <param name="machine"></param> opc server machine name, default is localhost is not defined
        /// <returns></returns>
        public OpcValue ReadOpcTag(string opcTag, string server, string machine = "")
        {
            // Pipe name is "server.machine.instance", so two dispatchers reading the same server
            // each get their own pipe name.
            PipeServerParameter pipeServerParameter = new PipeServerParameter(new OpcServerPath(server, machine), server + "." + machine + "." + instanceId);

            if (!opcClientThreadDictionary.ContainsKey(pipeServerParameter))
            {
                if (!AddClient(pipeServerParameter))
                {
                    return new OpcValue(); // return default value
                }

            }

            // Connect blocks until the server thread has created its pipe, which also covers the
            // startup delay after AddClient.
            using (NamedPipeClientStream remotePipe = new NamedPipeClientStream(pipeServerParameter.PipeName))
            {
                remotePipe.Connect();

                StreamString ss = new StreamString(remotePipe);
                ss.WriteString(opcTag);

                // Deserialize fills this new instance and returns it; the reply follows the
                // request on the same connection.
                return new OpcValue().Deserialize(remotePipe);
            }
        }

        private void ShutdownPipeServer(string pipeName)
        {
            // this client shutdowns the pipe server connection
            using (NamedPipeClientStream remotePipe = new NamedPipeClientStream(pipeName))
            {
                remotePipe.Connect();

                StreamString ss = new StreamString(remotePipe);
                // "close" is the reserved request that ends the server loop, so a tag with that
                // exact name cannot be read.
                ss.WriteString("close");
            }
        }

        /// <summary>
        /// close all connection to the the pipe server
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // All servers are told to close before any join, so their shutdowns run in
                    // parallel.
                    foreach(PipeServerParameter pipeServerParameter in opcClientThreadDictionary.Keys)
                    {
                        ShutdownPipeServer(pipeServerParameter.PipeName);
                    }

                    foreach(Thread thread in opcClientThreadDictionary.Values)
                    {
                        // Join returns once the thread has read "close" and left its loop.
                        thread.Join();
                    }
                }

                // Set even when finalizing, where the pipes are not touched because the threads
                // may already be gone.
                disposedValue = true;
            }
        }

        ~OpcClientDispatcher()
        {
            Dispose(false);
        }

        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
}
