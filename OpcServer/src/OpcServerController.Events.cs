/*
 * Runs the tray form that hosts the OPC server control. On load it sets the server's identity,
 * reads the firmware version over a pipe, fills the shared device variables and, if the license
 * bit is set, starts the polling timer and the server. Client writes arrive in OpcServerOnWrite,
 * which splits each tag name, looks up the device index in the shared globalVariables and sends
 * the value to the firmware over a new pipe for each item. Reads and VQT writes are only
 * acknowledged. A user close hides the form, while the Exit menu item ends the message loop.
 */
using System;
using System.Windows.Forms;
using NDI.SLIKDA.Interop;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.IO.Pipes;
using VeldaDor;
using Microsoft.Extensions.DependencyInjection;

namespace OpcServer
{
	/// <summary>
	/// Description of OpcServerController.
	/// </summary>
	public partial class OpcServerController : Form
	{
        private static bool errorOccured = false;

        /// <summary>
        /// Filled by FillVars.ReadData at load and searched by OpcServerOnWrite to turn device
        /// names into indices. Because it is static, it is one object shared by every instance of
        /// the form.
        /// </summary>
        private static VeldaDor.Globalvars globalVariables = new VeldaDor.Globalvars();
        private static VeldaDor.Globalvars globalVariablesOld = new VeldaDor.Globalvars();

        /// <summary>
        /// Resolved once, when the class is first used, from the logger provider's service
        /// container. Every handler in this class logs through this one instance.
        /// </summary>
        private static EvteRexLogger.ILog<OpcServerController> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<OpcServerController>>();

        /// <summary>
        /// Initializes the BlueVis OPC Server
        /// </summary>
        private void OpcServerControllerLoad(object sender, EventArgs e)
        {
            // Any failure while setting the server identity or reading the version is only logged,
            // so the controller still goes on to the data read and the license check below.
            try
            {
                // The identity is assigned on every load, before StartServer is reached further
                // down.
                opcServer.AppID = "{AB4DB8DD-C38A-45A6-858F-4767FED5ABF2}";
                opcServer.CLSID = "{94610C51-6A86-42A3-B77B-CE5E35F11D9A}";
                opcServer.AppName = "BlueVis OPC Server";
                opcServer.Description = "BlueVis OPC Server";

                // Opc-AnsprechString setzen
                string opcportnummer = System.Configuration.ConfigurationManager.AppSettings["OpcPortNumber"];
                // The ProgID ends in the configured port number, e.g. an OpcPortNumber of 5 gives
                // "BlueVis.OPC.5", so each instance registers under its own name.
                opcServer.ProgID = "BlueVis.OPC." + opcportnummer;

                opcServer.VendorName = "EvteRex gas sensor GmbH";

                // The firmware version is read over its own short-lived pipe before the tag set is
                // built, so a failure here only shows a message and start-up goes on without the
                // version text.
                using (NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, timeout))
                {
                    // The initial text is passed by ref, and whatever the variable holds after
                    // ReadVersion returns becomes ServerVersion.
                    String version = "Version";
                    pipeHandler.ReadVersion(ref version);
                    ServerVersion = version;

                    // Set only when opening the pipe and reading the version did not throw. After
                    // a failure, the Modbus status is not touched here.
                    ModbusServerStatus = "idle"; 
                }
            }
            catch(Exception ex)
            {
                // The box is modal, so loading stops here until the user closes it. The exception
                // itself goes only to the log.
                MessageBox.Show("Error while connecting to server");
                Log.Warning("Unexpected Exception", ex);
            }

            // Initialize global Tags
            slikTags = opcServer.SLIKTags;

            // The values are updated on a timer and the server is started only when the first data
            // read succeeds and the OPC license bit is set. If the read fails, neither happens and
            // the status label keeps its designer text.
            if (VeldaDor.FillVars.ReadData(ref globalVariables, ref usedPipe, false) == true)
            {
                // The read above has just refreshed globalVariables through the pipe, so this
                // license bit is current. Without it, the timer and the server stay off and only
                // the status text changes.
                if (globalVariables.gKeyState.bOPC == true)
                {
                    // The timer starts before StartServer, so values keep being polled every 10
                    // seconds even if starting the server throws.
                    timerUpdateValues.Start();

                    // The form's own assembly version is set only on the licensed path.
                    Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

                    // Start the OPC Server
                    try
                    {
                        // Runs after the identity and slikTags are set above. A throw here leaves
                        // the timer running, and the status becomes Error instead of Running.
                        opcServer.StartServer();
                        ServerStatus = "Running";
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("Unexpected Exception", ex);
                        ServerStatus = "Error";
                    }
                }
                else
                {
                    ServerStatus = "License Error";
                }
            }
        }

        /// <summary>
        /// Smoothes the Form Closure by not closing the process but only hiding the Form.
        /// </summary>
        private void OpcServerControllerClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close is turned into a hide, so the tray process and the OPC server keep
            // running. Other close reasons, such as Application.Exit, go through and end the
            // process.
            if (e.CloseReason.Equals(CloseReason.UserClosing))
            {
                // Cancelling the close keeps the form and its OPC control alive. Hide then only
                // removes the form from view, and the tray icon stays because the designer makes
                // it visible.
                e.Cancel = true;
                Hide();
            }
        }

		/// <summary>
        /// Hides the Form when the application was autostarted.
		/// </summary>
		private void OpcServerControllerShown(object sender, EventArgs e)
		{
			// The flag is cleared after the first hide, so later Show calls from the tray bring
			// the form back.
			if(autostart)
			{
				// Shown is raised only on the first display, so an autostarted instance appears
				// briefly and then drops to the tray.
				Hide();
                autostart = false;
            }
		}

        #region Context Menu Event Listeners

        /// <summary>
        /// Restores the hidden Form on double clicking the tray icon.
        /// </summary>
        private void NotifyIconDoubleClick(object sender, EventArgs e)
        {
            Show();
        }

        /// <summary>
        /// Restores the hidden Form from the context menu.
        /// </summary>
        private void ToolStripMenuStripItemShowServerInfoClick(object sender, EventArgs e)
        {
            Show();
        }

        /// <summary>
        /// Registers this OPC Server.
        /// </summary>
        private void ToolStripMenuItemRegisterServerClick(object sender, EventArgs e)
        {
            // Only the boolean result is used. The failure message always suggests restarting with
            // admin rights, whatever the actual cause.
            if (RegisterServer())
            {
                MessageBox.Show(this, "Registered server successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, "Failed to register server!\nPlease start this application with admin rights and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Unregisters this OPC Server.
        /// </summary>
        private void ToolStripMenuItemUnregisterServerClick(object sender, EventArgs e)
        {
            // Mirrors registration, and the same admin-rights hint is shown on any failure.
            if (UnregisterServer())
            {
                MessageBox.Show(this, "Unregistered server successfully!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(this, "Failed to unregister server!\nPlease start this application with admin rights and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Opens the sistem's DCOM Service.
        /// </summary>
        private void ToolStripMenuItemDcomClick(object sender, EventArgs e)
        {
            // Starts the tool by name through the system search path. Unlike the Help item, no
            // exception from Process.Start is caught here.
            Process.Start("dcomcnfg");
        }

        /// <summary>
        /// Opens the OPC Server's Help Document.
        /// </summary>
        private void ToolStripMenuItemHelpClick(object sender, EventArgs e)
        {
            try
            {
                // The relative path is resolved against the process's current working directory,
                // not necessarily the executable's folder. Any failure to open it ends in the
                // catch below.
                Process.Start("documentation\\opc_server_help.pdf");
            }
            catch(Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                MessageBox.Show(this, "Unable to open opc_server.help.pdf", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Exits the OPC Server.
        /// </summary>
        private void ToolStripMenuItemExitClick(object sender, EventArgs e)
        {
            // Application.Exit ends the message loop even when the close above was turned into a
            // hide by the closing handler.
            this.Close();
            Application.Exit();
        }

        #endregion

        /// <summary>
        /// Runs every 10 seconds, the timer interval set in the designer.
        /// </summary>
        private void TimerUpdateValuesTick(object sender, EventArgs e)
        {
            // The Windows Forms timer raises Tick on the UI thread, so a slow pipe read in
            // ReadData holds up the form's message loop until it returns.
            ReadData();
        }

        #region OPC Event Handlers

        /// <summary>
		/// Updates the number of connected clients.
		/// </summary>
		private void OpcServerClientConnect(object sender, SLIKServer.OnClientConnectEventArgs e)
		{
			// The event carries the total count after the change, so the value is assigned rather
			// than incremented.
			ConnectedClients = e.NumClients;
		}

		/// <summary>
		/// Updates the number of connected clients.
		/// </summary>
		private void OpcServerClientDisconnect(object sender, SLIKServer.OnClientDisconnectEventArgs e)
		{
			// The value is assigned from the same total, so any wrong count is corrected by the
			// next connect or disconnect.
			ConnectedClients = e.NumClients;
		}

        /// <summary>
		/// Acknowledges read requests of OPC clients.
		/// </summary>
		private void OpcServerOnRead(object sender, SLIKServer.OnReadEventArgs e)
		{
            // Every requested item is reported as succeeded, and nothing is fetched on demand. The
            // values clients see are the ones the timer last wrote into the tags.
            try
            {
                // Result covers the whole request, and Errors holds one code per item. Zero in
                // both means success.
                e.Result = 0;
                for (int i = 0; i < e.Count; i++)
                {
                    e.Errors[i] = 0;
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                // This is E_FAIL. It marks the whole request as failed, not a single item.
                e.Result = -2147467259;
            }
        }

		/// <summary>
		/// Read in Values via OPC Client
		/// </summary>
		private void OpcServerOnWrite(object sender, SLIKServer.OnWriteEventArgs e)
		{
            // Any exception, such as a tag name with too few dot-separated parts or a value that
            // cannot be converted, jumps to the outer catch. That fails the whole batch, and the
            // items after it in e.Tags are not processed.
            try
            {
                // Result starts as success for the batch and is changed only by the outer catch.
                // The inner catches below never touch it.
                e.Result = 0;
                for (int i = 0; i < e.Count; i++)
                {
                    // Tag names are dot-separated. Part 0 is the device kind, part 1 the device
                    // name, and the later parts select the action, e.g. "Reglo.P1.Setpoint3"
                    // writes feed index 2 of the pump named P1.
                    string[] str = e.Tags[i].Name.Split('.');
                    // A device kind that matches no case leaves e.Errors[i] as it arrived and
                    // sends nothing to the firmware.
                    string tag = str[0];
                    int sensor;
                    switch (tag)
                    {
                        case "BlueInOne":
                            // The index found for the name in str[1] is passed to the firmware
                            // calls below, and any negative result counts as not found.
                            sensor = VeldaDor.BlueInOne.SearchBlueInOne(globalVariables.gBlueInOne, globalVariables.NO_OF_BLUEINONE, str[1]);
                            // Unknown device names leave e.Errors[i] untouched and send nothing to
                            // the firmware.
                            if (sensor >= 0)
                            {
                                if (str[2] == "Sensordata")
                                {
                                    switch (str[3])
                                    {
                                        case "CO2":
                                            // The last name part selects the channel command.
                                            // Index 0 is used for CO2 and 1 for O2.
                                            ChannelCommand(str[4], ((object[])e.Values)[i], sensor, 0);
                                            break;

                                        case "O2":
                                            ChannelCommand(str[4], ((object[])e.Values)[i], sensor, 1);
                                            break;

                                        // Calibration and reset are sent by the device name from
                                        // the tag, not by index, and the written value is ignored.
                                        case "Do1PtCal":
                                            using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                            {
                                                pipeHandler.CalibSensor(str[1]);
                                            }
                                            break;

                                        case "Reset":
                                            using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                            {
                                                pipeHandler.ResetSensor(str[1]);
                                            }
                                            break;

                                        case "BufferSize":
                                            using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                            {
                                                // Convert.ToInt16 throws for values outside
                                                // -32768..32767, which ends the whole write through
                                                // the outer catch.
                                                pipeHandler.WriteBioSensorBuffer(sensor, System.Convert.ToInt16(((object[])e.Values)[i]));
                                            }
                                            break;
                                    }
                                }
                                // Success is reported for any known sensor, even when the sub-tag
                                // matched no case and nothing was sent.
                                e.Errors[i] = 0;
                            }
                            break;

                        case "Singlesensor":
                            // Same pattern as BlueInOne, but the name is searched in gSinglesensor
                            // over NO_OF_BLUESINGLE entries.
                            sensor = VeldaDor.SingleSensor.SearchEinzelSensor(globalVariables.gSinglesensor, globalVariables.NO_OF_BLUESINGLE, str[1]);
                            if (sensor >= 0)
                            {
                                if (str[2] == "Sensordata")
                                {
                                    // One pipe is opened for every Sensordata write, even when
                                    // str[3] matches no case below.
                                    using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                    {
                                        switch (str[3])
                                        {
                                            case "2PtCalValue":
                                                // This call takes the name stored in globalVariables
                                                // for that index, while calibration and reset below
                                                // take the name straight from the tag.
                                                pipeHandler.TwoCalibValue(globalVariables.gSinglesensor[sensor].stName, 0, System.Convert.ToSingle(((object[])e.Values)[i]));
                                                break;

                                            case "Do2PtCal":
                                                pipeHandler.TwoCalibSensor(globalVariables.gSinglesensor[sensor].stName, 0);
                                                break;

                                            case "Do1PtCal":
                                                pipeHandler.CalibSensor(str[1]);
                                                break;

                                            case "Reset":
                                                pipeHandler.ResetSensor(str[1]);
                                                break;

                                            case "BufferSize":
                                                pipeHandler.WriteSingleSensorBuffer(sensor, System.Convert.ToInt16(((object[])e.Values)[i]));
                                                break;
                                        }
                                    }
                                }
                                e.Errors[i] = 0;
                            }
                            break;

                        case "Stirrer":
                            // This search takes the whole globalVariables object rather than one
                            // device array and a count.
                            sensor = VeldaDor.Stirrer.FindStirrer(globalVariables, str[1]);
                            if (sensor >= 0)
                            {
                                // Only the Setpoint sub-tag is acted on and marked as succeeded.
                                if (str[2] == "Setpoint")
                                {
                                    using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                    {
                                        // The value is converted to float before Stirrerspeed is
                                        // called. A value that cannot be converted throws there
                                        // and ends the batch through the outer catch.
                                        pipeHandler.Stirrerspeed(sensor, System.Convert.ToSingle(((object[])e.Values)[i]));
                                    }
                                    e.Errors[i] = 0;
                                }
                            }
                            break;

                        case "Reglo":
                            sensor = VeldaDor.Reglo_icc.SearchReglo(globalVariables, str[1]);
                            if (sensor >= 0)
                            {
                                using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                {
                                    // The pipe is opened before the sub-tag is checked. An
                                    // unmatched name such as Setpoint5 still opens and closes a
                                    // pipe and is reported as succeeded below.
                                    switch (str[2])
                                    {
                                        // Setpoint1 to Setpoint4 map to feed indices 0 to 3.
                                        case "Setpoint1":
                                            pipeHandler.WriteReglofeed(sensor, 0, System.Convert.ToSingle(((object[])e.Values)[i]));
                                            break;

                                        case "Setpoint2":
                                            pipeHandler.WriteReglofeed(sensor, 1, System.Convert.ToSingle(((object[])e.Values)[i]));
                                            break;

                                        case "Setpoint3":
                                            pipeHandler.WriteReglofeed(sensor, 2, System.Convert.ToSingle(((object[])e.Values)[i]));
                                            break;

                                        case "Setpoint4":
                                            pipeHandler.WriteReglofeed(sensor, 3, System.Convert.ToSingle(((object[])e.Values)[i]));
                                            break;
                                    }
                                }
                                e.Errors[i] = 0;
                            }
                            break;
                        case "Counterbox":
                            sensor = VeldaDor.Counterbox.SearchCounter(globalVariables.gCounterbox, globalVariables.NO_OF_COUNTERS, str[1]);
                            if (sensor >= 0)
                            {
                                // A counterNo of -1 means the counter number could not be parsed,
                                // and the reset is skipped.
                                int counterNo = -1;
                                try
                                {
                                    // The first 7 characters are cut off to keep only the number,
                                    // e.g. "Counter12" gives 12. A shorter part makes Remove
                                    // throw, which the catch below absorbs.
                                    string count = str[2].Remove(0, 7);
                                    // nur noch die Zahl des Counters
                                    counterNo = int.Parse(count);
                                }
                                catch (Exception ex)
                                {
                                    // Logged only at debug level. counterNo stays -1, so the reset
                                    // below is skipped and the item gets no error code.
                                    Log.Debug("Unexpected Exception", ex);
                                }
                               
                                // str[3] is read outside the inner try, so a name with only three
                                // parts throws here and fails the whole batch. Sub-tags other than
                                // Reset send nothing.
                                if (str[3] == "Reset")
                                {
                                    // Only a successful reset marks the item as succeeded.
                                    if(counterNo >= 0)
                                    {
                                        using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                        {
                                            // The counter is addressed by the device name from the
                                            // tag plus the parsed number. For example,
                                            // "Counterbox.C1.Counter2.Reset" resets counter 2 of
                                            // C1.
                                            pipeHandler.ResetCounterSingle(str[1], counterNo);
                                        }
                                        e.Errors[i] = 0;
                                    }

                                }
                            }
                            break;
                        case "Trace":
                            sensor = VeldaDor.Trace.SearchTrace(globalVariables, str[1]);
                            if (sensor >= 0)
                            {
                                // The Value check runs before the feed name, and the feed names
                                // Feed0 to Feed3 map to indices 0 to 3.
                                if (str[3] == "Value")
                                {
                                    using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                    {
                                        // Any other feed name still opens a pipe and is marked as
                                        // succeeded below.
                                        switch (str[2])
                                        {
                                            case "Feed0":
                                                pipeHandler.Tracefeed(sensor, 0, System.Convert.ToSingle(((object[])e.Values)[i]));
                                                break;

                                            case "Feed1":
                                                pipeHandler.Tracefeed(sensor, 1, System.Convert.ToSingle(((object[])e.Values)[i]));
                                                break;

                                            case "Feed2":
                                                pipeHandler.Tracefeed(sensor, 2, System.Convert.ToSingle(((object[])e.Values)[i]));
                                                break;

                                            case "Feed3":
                                                pipeHandler.Tracefeed(sensor, 3, System.Convert.ToSingle(((object[])e.Values)[i]));
                                                break;
                                        }
                                    }
                                    e.Errors[i] = 0;
                                }
                            }
                            break;
                        case "Softsensor":
                            //OPC.Softsensor.PH_N1002.Reset
                            sensor = VeldaDor.Softsensor.SearchSensor(globalVariables.gSoftsensor, globalVariables.NO_OF_SOFTSENSOREN, str[1]);
                            if (sensor >= 0)
                            {
                                // Only Reset and Parameter are acted on. A Reset write ignores the
                                // value and resets by the device name from the tag.
                                switch (str[2])
                                {
                                    case "Reset":
                                        using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                        {
                                            pipeHandler.ResetSensor(str[1]);
                                        }
                                        break;
                                    case "Parameter":
                                        //OPC.Softsensor.PH_N1002.Parameter.0.Value
                                        try
                                        {
                                            // The parameter index comes from part 3, e.g.
                                            // "Parameter.0.Value" writes parameter 0. A missing
                                            // part or a non-numeric index is only logged, and the
                                            // item is still reported as succeeded.
                                            if (str[4] == "Value")
                                            {
                                                int parameter = Int32.Parse(str[3]);
                                                using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                                {
                                                    pipeHandler.Softsensorparameter(sensor, parameter, System.Convert.ToSingle(((object[])e.Values)[i])); ;
                                                }
                                            }

                                        }
                                        catch (Exception ex)
                                        {
                                            Log.Debug("Unexpected Exception", ex);
                                        }
                                        break;

                                }
                                // Success is reported for Reset, for Parameter and for any
                                // unmatched sub-tag alike.
                                e.Errors[i] = 0;
                            }
                            break;
                        case "Kryo":
                            // A Setpoint write sends a float temperature to the device found by
                            // name. Other sub-tags do nothing and leave the error code untouched.
                            sensor = VeldaDor.Kryostat.SearchKryo(globalVariables, str[1]);
                            if (sensor >= 0)
                            {
                                if (str[2] == "Setpoint")
                                {
                                    using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                    {
                                        pipeHandler.WriteKryoTemp(sensor, System.Convert.ToSingle(((object[])e.Values)[i]));
                                    }
                                    e.Errors[i] = 0;
                                }
                            }
                            break;

                        case "Foreign":
                            // Only FixedOutValue is handled, and its value is converted to float
                            // before WriteForeignOutput.
                            sensor = VeldaDor.Fremdsensor.SearchFremdSensor(globalVariables.gFremdsensor, globalVariables.NO_OF_FREMDSENSOREN, str[1]);
                            if (sensor >= 0)
                            {
                                if (str[2] == "FixedOutValue")
                                {
                                    using (VeldaDor.NewPipe pipeHandler = new VeldaDor.NewPipe(ref usedPipe, globalVariables.TIMEOUT))
                                    {
                                        pipeHandler.WriteForeignOutput(sensor, System.Convert.ToSingle(((object[])e.Values)[i]));
                                    }
                                    e.Errors[i] = 0;
                                }
                            }
                            break;
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                // Items earlier in the batch have already been sent to the firmware and keep their
                // zero error codes. Only Result marks the failure.
                e.Result = -2147467259;
            }
		}

        /// <summary>
		/// Acknowledges VQT write requests of OPC clients.
		/// </summary>
		private void OpcServerOnWriteVQT(object sender, SLIKServer.OnWriteVQTEventArgs e)
		{
            // VQT writes are acknowledged as succeeded but are not passed to the firmware, unlike
            // OnWrite.
            try
            {
                // Result and each item error are set to zero, and nothing else in e is read.
                e.Result = 0;
                for (int i = 0; i < e.Count; i++)
                {
                    e.Errors[i] = 0;
                }
            }
            catch(Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                e.Result = -2147467259;
            }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components owns the timer, the tray icon and the context menu created in
            // InitializeComponent, so disposing it also removes the tray icon.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The base call disposes the form's child controls, including the OPC server control.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout. The update timer interval here is 10000 ms, that is 10
        /// seconds.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OpcServerController));
            this.labelModbusServerStatus = new System.Windows.Forms.Label();
            this.timerUpdateValues = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelServerStatus = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelConnectedClients = new System.Windows.Forms.Label();
            this.labelServerVersion = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemShowServerInfo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemRegisterServer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemUnregisterServer = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemDcom = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItemExit = new System.Windows.Forms.ToolStripMenuItem();
            this.opcServer = new NDI.SLIKDA.Interop.SLIKServer();
            this.contextMenuStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.opcServer)).BeginInit();
            this.SuspendLayout();
            // 
            // labelModbusServerStatus
            // 
            this.labelModbusServerStatus.AutoSize = true;
            this.labelModbusServerStatus.Location = new System.Drawing.Point(170, 10);
            this.labelModbusServerStatus.Name = "labelModbusServerStatus";
            this.labelModbusServerStatus.Size = new System.Drawing.Size(51, 13);
            this.labelModbusServerStatus.TabIndex = 0;
            this.labelModbusServerStatus.Text = "unknown";
            this.labelModbusServerStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // timerUpdateValues
            // 
            this.timerUpdateValues.Interval = 10000;
            this.timerUpdateValues.Tick += new System.EventHandler(this.TimerUpdateValuesTick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(51, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(113, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Modbus-Server status:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(119, 85);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(45, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Version:";
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(170, 85);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(51, 13);
            this.labelVersion.TabIndex = 3;
            this.labelVersion.Text = "unknown";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(92, 35);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(72, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Server status:";
            // 
            // labelServerStatus
            // 
            this.labelServerStatus.AutoSize = true;
            this.labelServerStatus.Location = new System.Drawing.Point(170, 35);
            this.labelServerStatus.Name = "labelServerStatus";
            this.labelServerStatus.Size = new System.Drawing.Size(51, 13);
            this.labelServerStatus.TabIndex = 5;
            this.labelServerStatus.Text = "unknown";
            this.labelServerStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(69, 60);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(95, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Connected clients:";
            // 
            // labelConnectedClients
            // 
            this.labelConnectedClients.AutoSize = true;
            this.labelConnectedClients.Location = new System.Drawing.Point(170, 60);
            this.labelConnectedClients.Name = "labelConnectedClients";
            this.labelConnectedClients.Size = new System.Drawing.Size(13, 13);
            this.labelConnectedClients.TabIndex = 7;
            this.labelConnectedClients.Text = "0";
            this.labelConnectedClients.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelServerVersion
            // 
            this.labelServerVersion.AutoSize = true;
            this.labelServerVersion.Location = new System.Drawing.Point(170, 110);
            this.labelServerVersion.Name = "labelServerVersion";
            this.labelServerVersion.Size = new System.Drawing.Size(51, 13);
            this.labelServerVersion.TabIndex = 10;
            this.labelServerVersion.Text = "unknown";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(85, 110);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(79, 13);
            this.label6.TabIndex = 9;
            this.label6.Text = "Server Version:";
            // 
            // notifyIcon
            // 
            this.notifyIcon.ContextMenuStrip = this.contextMenuStrip;
            this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
            this.notifyIcon.Text = "BlueVis OPC Server";
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.NotifyIconDoubleClick);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemShowServerInfo,
            this.toolStripSeparator1,
            this.toolStripMenuItemRegisterServer,
            this.toolStripMenuItemUnregisterServer,
            this.toolStripSeparator3,
            this.toolStripMenuItemDcom,
            this.toolStripMenuItemHelp,
            this.toolStripSeparator2,
            this.toolStripMenuItemExit});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(164, 154);
            // 
            // toolStripMenuItemShowServerInfo
            // 
            this.toolStripMenuItemShowServerInfo.Name = "toolStripMenuItemShowServerInfo";
            this.toolStripMenuItemShowServerInfo.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItemShowServerInfo.Text = "&Show Server Info";
            this.toolStripMenuItemShowServerInfo.Click += new System.EventHandler(this.ToolStripMenuStripItemShowServerInfoClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(160, 6);
            // 
            // toolStripMenuItemRegisterServer
            // 
            this.toolStripMenuItemRegisterServer.Name = "toolStripMenuItemRegisterServer";
            this.toolStripMenuItemRegisterServer.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItemRegisterServer.Text = "&Register Server";
            this.toolStripMenuItemRegisterServer.Click += new System.EventHandler(this.ToolStripMenuItemRegisterServerClick);
            // 
            // toolStripMenuItemUnregisterServer
            // 
            this.toolStripMenuItemUnregisterServer.Name = "toolStripMenuItemUnregisterServer";
            this.toolStripMenuItemUnregisterServer.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItemUnregisterServer.Text = "&Unregister Server";
            this.toolStripMenuItemUnregisterServer.Click += new System.EventHandler(this.ToolStripMenuItemUnregisterServerClick);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(160, 6);
            // 
            // toolStripMenuItemDcom
            // 
            this.toolStripMenuItemDcom.Name = "toolStripMenuItemDcom";
            this.toolStripMenuItemDcom.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItemDcom.Text = "&DCOM";
            this.toolStripMenuItemDcom.Click += new System.EventHandler(this.ToolStripMenuItemDcomClick);
            // 
            // toolStripMenuItemHelp
            // 
            this.toolStripMenuItemHelp.Name = "toolStripMenuItemHelp";
            this.toolStripMenuItemHelp.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItemHelp.Text = "&Help";
            this.toolStripMenuItemHelp.Click += new System.EventHandler(this.ToolStripMenuItemHelpClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(160, 6);
            // 
            // toolStripMenuItemExit
            // 
            this.toolStripMenuItemExit.Name = "toolStripMenuItemExit";
            this.toolStripMenuItemExit.Size = new System.Drawing.Size(163, 22);
            this.toolStripMenuItemExit.Text = "&Exit";
            this.toolStripMenuItemExit.Click += new System.EventHandler(this.ToolStripMenuItemExitClick);
            // 
            // opcServer
            // 
            this.opcServer.Enabled = true;
            this.opcServer.Location = new System.Drawing.Point(5, 5);
            this.opcServer.Name = "opcServer";
            this.opcServer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("opcServer.OcxState")));
            this.opcServer.Size = new System.Drawing.Size(32, 32);
            this.opcServer.TabIndex = 11;
            this.opcServer.OnClientConnect += new SLIKServer.OnClientConnectEventHandler(this.OpcServerClientConnect);
            this.opcServer.OnClientDisconnect += new SLIKServer.OnClientDisconnectEventHandler(this.OpcServerClientDisconnect);
            this.opcServer.OnRead += new SLIKServer.OnReadEventHandler(this.OpcServerOnRead);
            this.opcServer.OnWrite += new SLIKServer.OnWriteEventHandler(this.OpcServerOnWrite);
            this.opcServer.OnWriteVQT += new SLIKServer.OnWriteVQTEventHandler(this.OpcServerOnWriteVQT);
            // 
            // OpcServerController
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(306, 139);
            this.Controls.Add(this.opcServer);
            this.Controls.Add(this.labelServerVersion);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.labelConnectedClients);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.labelServerStatus);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelModbusServerStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OpcServerController";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "BlueVis OPC Server";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OpcServerControllerClosing);
            this.Load += new System.EventHandler(this.OpcServerControllerLoad);
            this.Shown += new System.EventHandler(this.OpcServerControllerShown);
            this.contextMenuStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.opcServer)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
