/*
 * Runs a modal dialog that connects to an OPC server, shows its namespace as a tree, lets the user
 * pick one item and shows that item's data type, value, quality, timestamp and access rights.
 * ShowDialog(server, machine) stores the target, connects, builds a single root node, disconnects
 * and reads the selected node. Child nodes are filled lazily on expand through the shared
 * opcBrowser cursor, which MoveBrowserToNode first moves to the node's path. Selecting a leaf
 * connects again for each read and starts a one-second timer that repeats the read. Select stores
 * the leaf text in OpcTag and closes the form.
 */
using static VeldaDor.Fremdsensor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

namespace OPC_Config
{
    /// <summary>
    /// Dialog form; callers read OpcTag and the Opc* item properties after ShowDialog(server,
    /// machine) returns.
    /// </summary>
    public class Browser : Form
    {
        [SuppressMessage("Performance", "CA1805: Do not initialize unnecessarily",
            Justification = "We need to be in sync with the server prior to browse the namespace")]
        private DateTime opcTimestamp = DateTime.MinValue;

        /// <summary>
        /// Browse cursor shared by expand, select and read handlers; stays null until CreateBrowser
        /// succeeds and is reset to null whenever creation fails.
        /// </summary>
        private NDI.SLIKDAC.Interop.OPCBrowser? opcBrowser;

        private Datatype opcTagDataType;

        /// <summary>
        /// Must stay one of the keys of labelDictionaryOpcItemQuality, because the OpcQuality
        /// setter looks its label up there.
        /// </summary>
        private OpcItemQuality opcQuality = OpcItemQuality.Uncertain;

        private object opcValue;

        private OpcItemAccessRight opcAccessRight;

        private IContainer components;

        private TreeView treeViewNamespace;

        private Button buttonSelect;

        private Label labelDataType;

        private Label label1;

        private Label label2;

        private Label labelValue;

        private Label label4;

        private Label labelQuality;

        private Label label6;

        private Label labelTimestamp;

        private Label label8;

        private Label labelAccessRights;

        /// <summary>
        /// Hosted server control used for every connect, browse and property call; it is created
        /// and configured in InitializeComponent.
        /// </summary>
        private NDI.SLIKDAC.Interop.OPCServer opcClient;

        private Button buttonRefresh;

        /// <summary>
        /// Fires every 1000 ms once a leaf has been read, so the shown values keep refreshing until
        /// a branch is selected or the form closes.
        /// </summary>
        private Timer timerUpdate;

        /// <summary>
        /// Label text for the quality setter; a quality value that is not one of these three keys
        /// makes the indexer throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<OpcItemQuality, string> labelDictionaryOpcItemQuality =
            new()
            {
                { OpcItemQuality.Bad, "Bad" },
                { OpcItemQuality.Uncertain, "Uncertain" },
                { OpcItemQuality.Good, "Good" },
            };

        /// <summary>
        /// Label text for the access-right setter; any other cast value throws KeyNotFoundException
        /// on lookup, just as the quality lookup does.
        /// </summary>
        private static readonly Dictionary<OpcItemAccessRight, string> labelDictionaryOpcItemAccessRight =
            new()
            {
                { OpcItemAccessRight.Read, "Read" },
                { OpcItemAccessRight.Write, "Write" },
                { OpcItemAccessRight.ReadWrite, @"Read/Write" },
                { OpcItemAccessRight.undefined, @"undefined" },
            };

        public Browser()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Resolved once for all instances from the logger's service provider.
        /// </summary>
        private static ILog<Browser> Log { get; } = LogProvider.GetLogger().GetService<ILog<Browser>>();

        /// <summary>
        /// Read by ConnectOpc and used as the root node's text, so it must be set before RefreshOPC
        /// runs.
        /// </summary>
        private string Server { get; set; } = string.Empty;

        /// <summary>
        /// An empty string means the local machine; ConnectOpc then uses the single-argument
        /// Connect overload.
        /// </summary>
        private string Machine { get; set; } = string.Empty;

        /// <summary>
        /// The private setters of this and the following Opc* properties also write the matching
        /// label, so setting a property is how AnalyzeResult updates the display.
        /// </summary>
        public Datatype OpcTagDataType
        {
            get => this.opcTagDataType;

            private set
            {
                this.opcTagDataType = value;
                this.labelDataType.Text = value.ToString();
            }
        }

        public object OpcValue
        {
            get => this.opcValue;

            private set
            {
                this.opcValue = value;
                // A null value throws NullReferenceException here; during a read, ReadItem catches
                // it and shows the error labels.
                this.labelValue.Text = value.ToString();
            }
        }

        public DateTime OpcTimestamp
        {
            get => this.opcTimestamp;

            private set
            {
                this.opcTimestamp = value;
                this.labelTimestamp.Text = value.ToString();
            }
        }

        public OpcItemQuality OpcQuality
        {
            get => this.opcQuality;

            private set
            {
                this.opcQuality = value;
                this.labelQuality.Text = labelDictionaryOpcItemQuality[value];
            }
        }

        public OpcItemAccessRight OpcAccessRight
        {
            get => this.opcAccessRight;

            private set
            {
                this.opcAccessRight = value;
                this.labelAccessRights.Text = labelDictionaryOpcItemAccessRight[value];
            }
        }

        /// <summary>
        /// Set by AddItem to the selected leaf's text, which is an item ID taken from
        /// GetBrowserLeafs; it is empty when a branch was selected.
        /// </summary>
        public string OpcTag { get; set; } = string.Empty;

        /// <summary>
        /// RefreshOPC throws OpcConnectionException when connecting or browsing fails, so in that
        /// case the form is never shown.
        /// </summary>
        public void ShowDialog(string server, string machine)
        {
            this.Server = server;
            this.Machine = machine;
            this.ClearItemLabels();
            this.RefreshOPC();
            this.ShowDialog();
        }

        /// <summary>
        /// Values are the position at which the server list returned each name (0, 1, 2 …), while
        /// the SortedDictionary orders the keys by name. For returned names "B", "A" the result is
        /// A→1, B→0. A duplicate name makes Add throw ArgumentException.
        /// </summary>
        public SortedDictionary<string, int> GetOpcServers(string machine = "")
        {
            SortedDictionary<string, int> serverList = new();

            var count = 0;

            if (machine == string.Empty)
            {
                var availableServer = this.opcClient.GetOPCServers();

                foreach (string server in availableServer)
                {
                    serverList.Add(server, count);
                    count += 1;
                }
            }
            else
            {
                var availableServer = this.opcClient.GetOPCServers(machine);

                foreach (string server in availableServer)
                {
                    serverList.Add(server, count);
                    count += 1;
                }
            }

            return serverList;
        }

        /// <summary>
        /// Replaces the whole tree with one root node named after the server. The empty child is a
        /// placeholder so the root shows an expand glyph and BeforeExpand can fill it later.
        /// </summary>
        private void UpdateBrowser()
        {
            if (this.CreateBrowser())
            {
                this.treeViewNamespace.Nodes.Clear();

                var serverTreeNode = new TreeNode(this.Server);
                this.treeViewNamespace.Nodes.Add(serverTreeNode);

                this.treeViewNamespace.TopNode!.Nodes.Add(string.Empty);
                // Selecting the root raises AfterSelect, and because the root has a placeholder
                // child ReadItem treats it as a branch.
                this.treeViewNamespace.SelectedNode = serverTreeNode;
            }
            else
            {
                throw new OpcConnectionException("Unable to browse server");
            }
        }

        /// <summary>
        /// Returns false both when the control returns no browser and when creation or MoveToRoot
        /// throws; the exception is only logged.
        /// </summary>
        private bool CreateBrowser()
        {
            this.opcBrowser = null;

            try
            {
                this.opcBrowser = this.opcClient.CreateBrowser();

                if (this.opcBrowser == null)
                {
                    return false;
                }

                this.opcBrowser.MoveToRoot();
            }
            catch (Exception ex)
            {
                this.opcBrowser = null;
                Log.Warning("Unexpected exception", ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order matters: the tree is rebuilt while connected, then the connection is dropped, and
        /// ReadItem opens its own connection for a leaf.
        /// </summary>
        private void RefreshOPC()
        {
            if (this.ConnectOpc())
            {
                this.UpdateBrowser();
                this.DisconnectOpc();
                this.ReadItem();
            }
            else
            {
                throw new OpcConnectionException("Unable to connect to server");
            }
        }

        /// <summary>
        /// Swallows every connection exception after logging it and reports only success or
        /// failure.
        /// </summary>
        private bool ConnectOpc()
        {
            try
            {
                if (this.Machine == string.Empty)
                {
                    this.opcClient.Connect(this.Server);
                }
                else
                {
                    this.opcClient.Connect(this.Server, this.Machine);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected exception", ex);
                return false;
            }
        }

        private void DisconnectOpc()
        {
            this.opcClient.Disconnect();
        }

        /// <summary>
        /// Maps the server's canonical type code to Datatype. Any code not listed becomes
        /// Datatype.None instead of throwing.
        /// </summary>
        private Datatype ConvertOpcToFremdsensorDatatype(int opcDatatype)
        {
            return opcDatatype switch
            {
                17 => Datatype.Byte,
                2 or 16 => Datatype.Short,
                3 or 18 or 19 => Datatype.Long,
                4 => Datatype.Single,
                5 => Datatype.Double,
                _ => Datatype.None,
            };
        }

        /// <summary>
        /// Only a leaf gives a non-empty tag, so choosing a branch sets OpcTag to empty and keeps
        /// the dialog open.
        /// </summary>
        private void AddItem()
        {
            this.OpcTag = this.GetLeaf(this.treeViewNamespace.SelectedNode!);

            if (this.OpcTag != string.Empty)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Unexpanded branches carry a placeholder child, so only real items, whose nodes never get
        /// children, count as leaves here.
        /// </summary>
        private bool CheckIfNodeIsLeaf(TreeNode treeNode)
        {
            return treeNode.Nodes.Count == 0;
        }

        /// <summary>
        /// For a leaf, connects, asks which properties the item has, fetches their values and
        /// disconnects before parsing them. Any exception, including conversion and label-lookup
        /// errors raised in AnalyzeResult, shows "not available" and returns false, which stops
        /// Select from closing the form. For a branch, the timer stops, the labels clear and the
        /// browse cursor follows the selection.
        /// </summary>
        private bool ReadItem()
        {
            if (this.CheckIfNodeIsLeaf(this.treeViewNamespace.SelectedNode!))
            {
                var itemId = this.GetLeaf(this.treeViewNamespace.SelectedNode!);

                if (itemId != string.Empty)
                {
                    try
                    {
                        // The connect result is discarded; a failed connection shows up as an
                        // exception from the property calls below, which the catch handles.
                        _ = this.ConnectOpc();

                        this.opcClient.QueryAvailableProperties(
                            itemId,
                            out var numberOfProperties,
                            out var propertyIDs,
                            out var itemDescriptions,
                            out var itemDataTypes);

                        this.opcClient.GetItemProperties(
                            itemId,
                            numberOfProperties,
                            propertyIDs,
                            out var propertyValues,
                            out var itemErrors);
                        this.DisconnectOpc();

                        this.AnalyzeResult(itemDescriptions, propertyValues, itemErrors);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("Unexpected exception", ex);
                        this.SetItemLabelsToError();
                        return false;
                    }
                }

                // Starts even when the leaf text is empty, so the timer calls this method again
                // every second.
                this.StartTimerUpdate();
            }
            else
            {
                this.StopTimerUpdate();
                this.ClearItemLabels();
                this.MoveBrowserToNode(this.treeViewNamespace.SelectedNode!);
            }

            return true;
        }

        private void ClearItemLabels()
        {
            this.labelDataType.Text = string.Empty;
            this.labelValue.Text = string.Empty;
            this.labelQuality.Text = string.Empty;
            this.labelQuality.Text = string.Empty;
            this.labelTimestamp.Text = string.Empty;
            this.labelAccessRights.Text = string.Empty;
        }

        private void SetItemLabelsToError()
        {
            const string errorMessage = "not available";

            this.labelDataType.Text = errorMessage;
            this.labelValue.Text = errorMessage;
            this.labelQuality.Text = errorMessage;
            this.labelQuality.Text = errorMessage;
            this.labelTimestamp.Text = errorMessage;
            this.labelAccessRights.Text = errorMessage;
        }

        /// <summary>
        /// The three arrays are parallel by index, so descriptions[i], propertieValues[i] and
        /// errors[i] describe the same property. Several spellings of each property name are
        /// accepted. A non-zero error on a recognized property sets every label to "not available",
        /// but recognized properties later in the array write their own labels again. For example,
        /// a quality error at index 2 followed by the timestamp at index 3 leaves only the
        /// timestamp label showing a value.
        /// </summary>
        private void AnalyzeResult(string[] descriptions, object[] propertieValues, int[] errors)
        {
            var isErrorPossible = true;

            var i = 0;

            foreach (var description in descriptions)
            {
                switch (descriptions[i])
                {
                    // ReSharper disable once StringLiteralTypo
                    case "Item Canonical Data Type":
                    case "Item Canonical DataType":
                    case "Canonical Data Type":
                        // Convert.ToInt16 throws OverflowException for values outside the short
                        // range, and ReadItem's catch handles it.
                        this.OpcTagDataType =
                            this.ConvertOpcToFremdsensorDatatype(Convert.ToInt16(propertieValues[i]));
                        break;
                    case "Current Value":
                    case "Item Value":
                        this.OpcValue = propertieValues[i];
                        break;
                    case "Access Rights":
                    case "Item Access Rights":
                        this.OpcAccessRight = (OpcItemAccessRight)Convert.ToInt16(propertieValues[i]);
                        break;
                    case @"Timestamp":
                    case "Item Timestamp":
                        this.OpcTimestamp = Convert.ToDateTime(propertieValues[i]);
                        break;
                    case "Quality":
                    case "Item Quality":
                        this.OpcQuality = (OpcItemQuality)Convert.ToInt16(propertieValues[i]);
                        break;
                    default:
                        // Errors reported for properties this switch does not recognize never mark
                        // the display as failed.
                        isErrorPossible = false;
                        break;
                }

                if (isErrorPossible && errors[i] != 0)
                {
                    this.SetItemLabelsToError();
                }

                // Resets the flag so an unrecognized property affects only its own iteration.
                isErrorPossible = true;

                ++i;
            }
        }

        /// <summary>
        /// Returns the node text for a node without children, otherwise an empty string, which
        /// callers treat as "no item".
        /// </summary>
        private string GetLeaf(TreeNode treeNode)
        {
            return treeNode.Nodes.Count == 0 ? treeNode.Text : string.Empty;
        }

        /// <summary>
        /// Lists the branches at the cursor's current position, so MoveBrowserToNode must run
        /// first; on an exception the names collected so far are returned.
        /// </summary>
        private List<string> GetBrowserBranches()
        {
            var branchNames = new List<string>();

            try
            {
                this.opcBrowser!.ShowBranches();

                foreach (string branchName in this.opcBrowser)
                {
                    branchNames.Add(branchName);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
            }

            return branchNames;
        }

        /// <summary>
        /// Rebuilds the cursor position from the root. Every segment of the tree path, including
        /// the root server text, goes to MoveDown in order, and a segment that raises
        /// ArgumentException is logged and skipped while the loop goes on. The separator is the
        /// two-character backslash pair set in InitializeComponent, so text with a single backslash
        /// stays one segment.
        /// </summary>
        private void MoveBrowserToNode(TreeNode treeNode)
        {
            this.opcBrowser!.MoveToRoot();

            var nodes = treeNode.FullPath.Split(new[] { this.treeViewNamespace.PathSeparator }, StringSplitOptions.None);

            foreach (var node in nodes)
            {
                try
                {
                    this.opcBrowser.MoveDown(node);
                }
                catch (ArgumentException aex)
                {
                    Log.Warning("Unexpected Exception", aex);
                }
            }
        }

        /// <summary>
        /// Stores each leaf's full item ID from GetItemID rather than its short browse name, so
        /// leaf node text is what ReadItem and AddItem pass on as the item identifier.
        /// </summary>
        private List<string> GetBrowserLeafs()
        {
            var leafNames = new List<string>();

            try
            {
                this.opcBrowser!.ShowLeafs(false);

                foreach (string leafName in this.opcBrowser)
                {
                    leafNames.Add(this.opcBrowser.GetItemID(leafName));
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
            }

            return leafNames;
        }

        private void StartTimerUpdate()
        {
            this.timerUpdate.Start();
        }

        private void StopTimerUpdate()
        {
            this.timerUpdate.Stop();
        }

        private void ButtonRefreshClick(object sender, EventArgs e)
        {
            this.RefreshOPC();
        }

        private void ButtonSelectClick(object sender, EventArgs e)
        {
            if (this.ReadItem())
            {
                this.AddItem();
            }
        }

        private void TimerUpdateTick(object sender, EventArgs e)
        {
            this.ReadItem();
        }

        /// <summary>
        /// Children are rebuilt on every expand. Each branch gets its own empty placeholder so it
        /// can expand lazily, and leaves get none, which is what makes them leaves.
        /// </summary>
        private void TreeViewNamespaceBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node != null)
            {
                this.MoveBrowserToNode(e.Node);
                e.Node.Nodes.Clear();

                var branchNames = this.GetBrowserBranches();
                var leafNames = this.GetBrowserLeafs();

                foreach (var node in branchNames)
                {
                    e.Node.Nodes.Add(node).Nodes.Add(string.Empty);
                }

                foreach (var node in leafNames)
                {
                    e.Node.Nodes.Add(node);
                }
            }
        }

        private void TreeViewNamespaceAfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                _ = this.ReadItem();
            }
        }

        /// <summary>
        /// The timer stops before the disconnect so no tick starts a read while the form is
        /// closing.
        /// </summary>
        private void BrowseFormClosing(object sender, FormClosingEventArgs e)
        {
            this.StopTimerUpdate();
            this.DisconnectOpc();
        }

        /// <summary>
        /// KeyPreview is enabled, so these shortcuts reach the form before the focused control:
        /// Escape closes, F5 refreshes and Ctrl+S selects.
        /// </summary>
        private void BrowseKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    this.Close();
                    break;
                case Keys.F5:
                    this.buttonRefresh.PerformClick();
                    break;
                default:
                    {
                        if (e.Control && e.KeyCode == Keys.S)
                        {
                            this.buttonSelect.PerformClick();
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns the update timer, before the base form
        /// disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls. The hosted server control sits between BeginInit and
        /// EndInit and gets its saved state from the form resources, and the timer is added to the
        /// components container so Dispose releases it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            var resources = new ComponentResourceManager(typeof(Browser));
            this.treeViewNamespace = new TreeView();
            this.buttonSelect = new Button();
            this.labelDataType = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.labelValue = new Label();
            this.label4 = new Label();
            this.labelQuality = new Label();
            this.label6 = new Label();
            this.labelTimestamp = new Label();
            this.label8 = new Label();
            this.labelAccessRights = new Label();
            this.opcClient = new NDI.SLIKDAC.Interop.OPCServer();
            this.buttonRefresh = new Button();
            this.timerUpdate = new Timer(this.components);
            this.opcClient.BeginInit();
            this.SuspendLayout();

            // treeViewNamespace
            this.treeViewNamespace.Location = new System.Drawing.Point(12, 12);
            this.treeViewNamespace.Name = "treeViewNamespace";
            this.treeViewNamespace.PathSeparator = "\\\\";
            this.treeViewNamespace.Size = new System.Drawing.Size(322, 200);
            this.treeViewNamespace.TabIndex = 0;
            this.treeViewNamespace.BeforeExpand += this.TreeViewNamespaceBeforeExpand;
            this.treeViewNamespace.AfterSelect += this.TreeViewNamespaceAfterSelect;

            // buttonSelect
            this.buttonSelect.Location = new System.Drawing.Point(259, 319);
            this.buttonSelect.Name = "buttonSelect";
            this.buttonSelect.Size = new System.Drawing.Size(75, 23);
            this.buttonSelect.TabIndex = 1;
            this.buttonSelect.Text = "&Select";
            this.buttonSelect.UseVisualStyleBackColor = true;
            this.buttonSelect.Click += this.ButtonSelectClick;

            // labelDataType
            this.labelDataType.AutoSize = true;
            this.labelDataType.Location = new System.Drawing.Point(102, 215);
            this.labelDataType.Name = "labelDataType";
            this.labelDataType.Size = new System.Drawing.Size(13, 13);
            this.labelDataType.TabIndex = 76;
            this.labelDataType.Text = "0";

            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 215);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 77;
            this.label1.Text = "Data Type:";

            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 235);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 79;
            this.label2.Text = "Value:";

            // labelValue
            this.labelValue.AutoSize = true;
            this.labelValue.Location = new System.Drawing.Point(102, 235);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new System.Drawing.Size(13, 13);
            this.labelValue.TabIndex = 78;
            this.labelValue.Text = "0";

            // label4
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 255);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 13);
            this.label4.TabIndex = 81;
            this.label4.Text = "Quality:";

            // labelQuality
            this.labelQuality.AutoSize = true;
            this.labelQuality.Location = new System.Drawing.Point(102, 255);
            this.labelQuality.Name = "labelQuality";
            this.labelQuality.Size = new System.Drawing.Size(13, 13);
            this.labelQuality.TabIndex = 80;
            this.labelQuality.Text = "0";

            // label6
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 275);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(61, 13);
            this.label6.TabIndex = 83;
            this.label6.Text = "Timestamp:";

            // labelTimestamp
            this.labelTimestamp.AutoSize = true;
            this.labelTimestamp.Location = new System.Drawing.Point(102, 275);
            this.labelTimestamp.Name = "labelTimestamp";
            this.labelTimestamp.Size = new System.Drawing.Size(13, 13);
            this.labelTimestamp.TabIndex = 82;
            this.labelTimestamp.Text = "0";

            // label8
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 295);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(78, 13);
            this.label8.TabIndex = 85;
            this.label8.Text = "Access Rights:";

            // labelAccessRights
            this.labelAccessRights.AutoSize = true;
            this.labelAccessRights.Location = new System.Drawing.Point(102, 295);
            this.labelAccessRights.Name = "labelAccessRights";
            this.labelAccessRights.Size = new System.Drawing.Size(13, 13);
            this.labelAccessRights.TabIndex = 84;
            this.labelAccessRights.Text = "0";

            // opcClient
            this.opcClient.Enabled = true;
            this.opcClient.Location = new System.Drawing.Point(302, 218);
            this.opcClient.Name = "opcClient";
            this.opcClient.OcxState = (AxHost.State)resources.GetObject("opcClient.OcxState");
            this.opcClient.Size = new System.Drawing.Size(32, 32);
            this.opcClient.TabIndex = 86;

            // buttonRefresh
            this.buttonRefresh.Location = new System.Drawing.Point(178, 319);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(75, 23);
            this.buttonRefresh.TabIndex = 3;
            this.buttonRefresh.Text = "&Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += this.ButtonRefreshClick;

            // timerUpdate
            this.timerUpdate.Interval = 1000;
            this.timerUpdate.Tick += this.TimerUpdateTick;

            // Browser
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 358);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.opcClient);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.labelAccessRights);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.labelTimestamp);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelQuality);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelValue);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelDataType);
            this.Controls.Add(this.buttonSelect);
            this.Controls.Add(this.treeViewNamespace);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Browser";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "OPC Browser";
            this.FormClosing += this.BrowseFormClosing;
            this.KeyDown += this.BrowseKeyDown;
            this.opcClient.EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
