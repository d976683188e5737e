/*
 * Serves the BlueInOnePipe named pipe. ServerInstance creates one server instance and waits
 * asynchronously for a client. WaitForConnectionCallBack first starts the next instance, then runs
 * a PipeHandler on the connected one and closes it once the handler returns. Every connection thus
 * leaves a fresh instance listening behind it, and this chain continues while BlueService.Enabled
 * is true. The access rules built in the constructor are applied only when the pipe is created on
 * Windows NT.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO.Pipes;
using System.Security.Principal;
using System.Security.AccessControl;

namespace ModbusService
{
    /// <summary>
    /// Server instance class, create pipe and client
    /// </summary>
    public class ServerInstanceClass
    {
        #region log

        private static readonly ILog<ServerInstanceClass> Log = LogProvider.GetLogger().GetService<ILog<ServerInstanceClass>>();

        #endregion log

        #region Variables and Properties

        /// <summary>
        /// Access rules shared by every instance this object creates; they are built once in the
        /// constructor.
        /// </summary>
        readonly PipeSecurity ps;

        #endregion Variables and Properties

        /// <summary>
        /// constructor
        /// </summary>
        public ServerInstanceClass()
        {
            // Each of the seven accounts gets both ReadWrite, to exchange data, and
            // CreateNewInstance, so further server instances can be added to the existing pipe.
            ps = new PipeSecurity();

            // Allow local, system, service, interactive and administrator accounts read and write access to the pipe.
            var sid = new SecurityIdentifier(WellKnownSidType.LocalSid, null);
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.CreateNewInstance, AccessControlType.Allow));
            sid = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.CreateNewInstance, AccessControlType.Allow));
            sid = new SecurityIdentifier(WellKnownSidType.LocalServiceSid, null);
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.CreateNewInstance, AccessControlType.Allow));
            sid = new SecurityIdentifier(WellKnownSidType.InteractiveSid, null);
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.CreateNewInstance, AccessControlType.Allow));
            sid = new SecurityIdentifier(WellKnownSidType.ServiceSid, null);
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.CreateNewInstance, AccessControlType.Allow));
            sid = new SecurityIdentifier(WellKnownSidType.SelfSid, null);
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.CreateNewInstance, AccessControlType.Allow));
            sid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.ReadWrite, AccessControlType.Allow));
            ps.AddAccessRule(new PipeAccessRule(sid, PipeAccessRights.CreateNewInstance, AccessControlType.Allow));
        }

        /// <summary>
        /// Create server NamedPipe instance
        /// </summary>
        public void ServerInstance()
        {
            // When the service is disabled, no instance is created, so once the last waiting
            // instance has been taken, the pipe stops accepting new clients.
            if (!BlueService.Enabled)
            {
                return;
            }

            Log.Debug("Create new NamedPipeServerStream");
            // The -1 instance count allows as many server instances as the system permits, which
            // each callback relies on because it opens another instance while its own is still
            // connected. A creation error is only logged, and then no instance waits for clients.
            try
            {
                // Off Windows there are no pipe ACLs and no message mode; the messages are length-framed.
                var pipeServer = Environment.OSVersion.Platform == PlatformID.Win32NT
                    ? new NamedPipeServerStream("BlueInOnePipe", PipeDirection.InOut, -1, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 0, 0, ps)
                    : new NamedPipeServerStream("BlueInOnePipe", PipeDirection.InOut, -1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 0, 0);

                // BeginWaitForConnection returns at once; the pipe is passed as the async state so
                // the callback can end the wait on this same instance.
                pipeServer.BeginWaitForConnection(this.WaitForConnectionCallBack, pipeServer);
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Async function for multithread access of NamedPipeServerStream.
        /// This function handles the Client und create a new server instance.
        /// </summary>
        /// <param name="iar"></param>
        private void WaitForConnectionCallBack(IAsyncResult iar)
        {
            try
            {
                // Do the next instance and take over communication with client
                Log.Verbose("WaitForConnectionCallBack");
                // Starting the next instance before serving this client keeps the pipe reachable
                // while PipeHandlerFunction runs for the current connection.
                ServerInstance();

                NamedPipeServerStream PipeServer = (NamedPipeServerStream)iar.AsyncState;
                Log.Verbose("EndWaitForConnection");
                // EndWaitForConnection completes the connection and rethrows any error from the
                // wait; in that case the catch below logs it, and the instance never reaches
                // PipeHandler.
                PipeServer.EndWaitForConnection(iar);

                Log.Verbose("Create PipeHandler");
                PipeHandler PH = new PipeHandler();
                Log.Verbose("Start PipeHandlerFunction");
                // Runs synchronously on the callback thread; the pipe is closed and disposed only
                // after it returns.
                PH.PipeHandlerFunction(PipeServer);
                Log.Verbose("End PipeHandlerFunction");

                Log.Verbose("Close");
                PipeServer.Close();
                PipeServer?.Dispose();
                Log.Debug("Closing PipeServer");
                return;
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
            }
        }
    }
}
