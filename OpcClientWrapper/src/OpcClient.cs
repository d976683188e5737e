using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using NDI.SLIKDAC.Interop;

namespace OpcClientWrapper
{
    public class OpcClient : Form
    {
        private OPCGroups opcGroups;
        private OPCGroup opcGroup;

        private OPCItems opcItems;

        private IContainer components;

        private OPCServer opcClientInternal;

        private static EvteRexLogger.ILog<OpcClient> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<OpcClient>>();

        private readonly Dictionary<string, OPCItem> opcItemDictionary = new Dictionary<string, OPCItem>();

        public string ServerName
        {
            get
            {
                return opcClientInternal.ServerName;
            }
        }

        public string ServerNode
        {
            get
            {
                return opcClientInternal.ServerNode;
            }
        }

        public OpcServerPath OpcServerPath { get; private set; }

        public OpcClient(OpcServerPath opcServerPath)
        {
            OpcServerPath = opcServerPath;
            Initialize();
        }

        public OpcClient(string server, string machine = "")
        {
            OpcServerPath = new OpcServerPath(server, machine);
            Initialize();
        }

        /// <summary>
        /// Order matters: the ActiveX control must exist before Connect, and Connect supplies
        /// opcGroups for AddGroup.
        /// </summary>
        private void Initialize()
        {
            InitializeComponent();
            Connect();
            AddGroup();
        }

        private void Connect()
        {
            try
            {
                // An empty machine connects to the local server; null takes the two-argument path.
                if (OpcServerPath.Machine == string.Empty)
                {
                    opcClientInternal.Connect(OpcServerPath.Server);
                }
                else
                {
                    opcClientInternal.Connect(OpcServerPath.Server, OpcServerPath.Machine);
                }
                opcGroups = opcClientInternal.OPCGroups;
            }
            catch (System.Exception exception)
            {
                Log.Information("Unexpected exception ", exception);
                // A null opcGroups makes AddGroup fail, leaving opcItems null so every read
                // returns a default value.
                opcGroups = null;
            }
        }

        private void Disconnect()
        {
            try
            {
                // Groups are removed before disconnecting the server.
                if (opcGroups != null)
                {
                    opcGroups.RemoveAll();
                }

                opcClientInternal.Disconnect();
            }
            catch (System.Exception exception)
            {
                Log.Information("Unexpected exception ", exception);
            }
        }

        private void AddGroup()
        {
            try
            {
                opcGroup = opcGroups.Add("FenlaDorOpcClient");
                opcItems = opcGroup.OPCItems;
            }
            catch
            {
                opcGroup = null;
                opcItems = null;
            }
        }

        private bool AddItem(string itemId)
        {
            try
            {
                if (opcItems == null)
                {
                    Log.Debug("opcItems is null");
                    return false;
                }

                int[] realAddedItems;
                int[] errorItems;

                // Adds one item with client handle 1; the server handle from realAddedItems looks
                // up the item object.
                opcItems.AddItems(1, new string[] { itemId }, new int[] { 1 }, out realAddedItems, out errorItems);

                // Items are cached by tag, so each tag is added to the server only once; a failed
                // add is retried on the next read.
                opcItemDictionary.Add(itemId, opcItems.GetOPCItem(realAddedItems[0]));

                return true;
            }
            catch (System.Exception exception)
            {
                Log.Debug("Exception thrown: ", exception);
                return false;
            }
        }

        /// <summary>
        /// read the given opc tag and return its contents as OpcValue object (OpcValue.cs)
        /// </summary>
        /// <param name="opcTag"></param>
        /// <returns></returns>
        public OpcValue ReadOpcTag(string opcTag)
        {
            if (!opcItemDictionary.ContainsKey(opcTag))
            {
                if (!AddItem(opcTag))
                {
                    return new OpcValue(); // return a default value
                }
            }

            // Reads from the device rather than the cache, so each request waits for a fresh
            // value.
            opcItemDictionary[opcTag].Read(NDI.SLIKDAC.Interop.OPCDataSource.OPCDevice);

            return new OpcValue(opcItemDictionary[opcTag]);
        }

        #region pipe interface
        /// <summary>
        /// a thread is started for each pipe server parameter. this thread starts a server pipe. it will wait on a client to send a request. the thread runs while it gets requests, sends the reply and waits for the next request
        /// the actual opc server connection is not changed 
        /// </summary>
        /// <param name="pipeServerParameter"></param>
        public static void PipeServerThread(PipeServerParameter pipeServerParameter)
        {
            bool run = true;

            // The client is created on this thread so the ActiveX control lives on the STA thread
            // that uses it.
            OpcClient opcClient = new OpcClient(pipeServerParameter.OpcServerPath);

            NamedPipeServerStream lastPipe = null;

            while (run)
            {
                // Requests are served one connection at a time, and a new pipe is made per request.
                // The last request's pipe closes only once this one exists: on Unix the pipe's
                // socket closes with its last instance and would drop a client already connecting.
                NamedPipeServerStream serverPipe = new NamedPipeServerStream(pipeServerParameter.PipeName, PipeDirection.InOut, 2);
                lastPipe?.Close();

                serverPipe.WaitForConnection();

                //
                // the code below handles the requests from a client
                //
                try
                {
                    StreamString ss = new StreamString(serverPipe);

                    // Read request from client
                    string OpcTag = ss.ReadString();

                    if (OpcTag == "close")
                    {
                        // shut down the server
                        run = false;
                    } else
                    {
                        // Any other string is taken as a tag id and the reply is written on the
                        // same connection.
                        opcClient.ReadOpcTag(OpcTag).Serialize(serverPipe);
                    }
                }
                // Catch the IOException that is raised if the pipe is broken or disconnected.
                catch (IOException exception)
                {
                    Log.Information("Unexpected exception ", exception);
                }
                catch (System.Runtime.InteropServices.COMException exception)
                {
                    Log.Information("Unexpected exception ", exception);
                }

                // Closed after each request, so clients must reconnect for every read.
                lastPipe = serverPipe;
            }

            lastPipe.Close();
        }
        #endregion pipe interface


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Disconnect runs on finalization as well as on explicit dispose.
            Disconnect();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OpcClient));
            opcClientInternal = new OPCServer();

            ((ISupportInitialize)opcClientInternal).BeginInit();
            this.SuspendLayout();

            opcClientInternal.Enabled = true;
            opcClientInternal.Location = new Point(32, 21);
            opcClientInternal.Name = "opcClientInternal";
            opcClientInternal.OcxState = (AxHost.State)resources.GetObject("opcClientInternal.OcxState");
            opcClientInternal.Size = new Size(32, 32);
            opcClientInternal.TabIndex = 0;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(96, 74);
            Controls.Add(opcClientInternal);
            FormBorderStyle = FormBorderStyle.None;
            Name = "OpcClient";
            Text = "OpcClient";

            ((ISupportInitialize)opcClientInternal).EndInit();
            ResumeLayout(false);
        }
    }
}
