/*
 * Shows the serial interfaces and configured devices held in a shared Globalvars in two list
 * views, and lets the user add, edit, delete and reset them. RefreshValues clears and rebuilds
 * both lists from the Globalvars arrays, and a WinForms timer repeats it while no row is selected,
 * lengthening its interval as refreshes pile up. Edits open modal dialogs: the WinForms Config and
 * InterfacesForm, or WPF views owned through WindowInteropHelper. Delete, reset and import reach
 * the service through the static UsedPipe, wrapped by NewPipe or FillVars. Closing only hides the
 * form, so the same instance and its state live on.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.ComponentModel;
using System.Windows.Interop;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using VeldaDor;
using EvteRexLogger;
using ModbusServiceConfig.CustomModbusSensor;
using ModbusServiceConfig.CustomModbusSensor.Views;
using ModbusServiceConfig.InterfaceConfig.Views;


namespace ModbusServiceConfig
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Static logger resolved once from the logging provider's service container and shared by
        /// every instance of the form.
        /// </summary>
        private static readonly ILog<MainForm> Log = LogProvider.GetLogger().GetService<ILog<MainForm>>();
        /// <summary>
        /// Read once from application settings when the type is initialised. It is passed to
        /// waitForm.ShowDialog after a delete or import, while pipe calls use gV.TIMEOUT instead.
        /// </summary>
        private readonly static int timeout = ModbusServiceConfig.Properties.Settings.Default.Timeout;

        /// <summary>
        /// Counts PerformRefresh calls since the interval was last raised. At 3 it resets to 0 and
        /// the interval grows, so it must start at 0 for each new cycle.
        /// </summary>
        private int RefreshCounter = 0;
        /// <summary>
        /// Shared configuration and runtime data that every list is built from. It is handed by ref
        /// to the Config and InterfacesForm constructors, so a dialog constructor may replace the
        /// instance held here.
        /// </summary>
        private Globalvars gV;

        /// <summary>
        /// Filled in MainFormLoad with one entry per plugin that PluginCollection holds after
        /// FindPlugins.
        /// </summary>
        private static PluginInterface.Types.AvailablePlugin[] gPlugins;
        /// <summary>
        /// Shared pipe to the service. NewPipe and FillVars take it by ref, so they can open or
        /// replace the connection that later calls reuse.
        /// </summary>
        internal static NamedPipeClientStream UsedPipe;
        /// <summary>
        /// Interval in milliseconds that PerformRefresh writes to the timer when it steps up.
        /// ButtonRefreshClick sets it back to 2000.
        /// </summary>
        private int RefreshInterval = 1000;
        /// <summary>
        /// One WaitForm is created with the form and reused for every wait after a delete or
        /// import.
        /// </summary>
        private readonly WaitForm waitForm = new WaitForm();
        
        /// <summary>
        /// The data is stored before InitializeComponent, so the handlers wired there, Load above
        /// all, can already read gV.
        /// </summary>
        public MainForm(ref Globalvars v)
        {
            this.gV = v;
            InitializeComponent();

        }

        #region Private Methods
        /// <summary>
        /// Builds one row per interface slot whose port name is not empty. The columns are the line
        /// label, port, type, baud rate, parity and stop bits, in the designer's column order.
        /// </summary>
        private void InitializeListViewInterfaces()
        {
            // Clearing first keeps repeated refreshes from stacking duplicate rows.
            listViewInterfaces.Items.Clear();

            for (var i = 0; i < this.gV.NO_OF_INTERFACES; i++)
            {
                try
                {

                    // A slot with an empty port name counts as unused and gets no row.
                    string comLine = this.gV.gComInterface[i].Config.stComPortName;

                    if (comLine != string.Empty)
                    {
                        // Finds the line by port name. If no line matches, the label falls back to
                        // 0 and "None".
                        var line = this.gV.ComLines.Find((l) => l.ComPort == comLine);
                        int lineNumber = 0;
                        string lineName = "None";

                        if (line != null)
                        {
                            lineNumber = line.LineNumber;
                            lineName = line.Name;
                        }

                        var item = new ListViewItem($"{lineNumber,3}: {lineName} ");

                        item.SubItems.Add(comLine);
                        item.SubItems.Add(this.gV.gComInterface[i].Config.iIntType.ToString());
                        item.SubItems.Add(this.gV.gComInterface[i].Config.iBaudrate.ToString());
                        // The raw integer is cast to the Parity enum so the row shows the enum
                        // member's name and not a number.
                        item.SubItems.Add(((Parity)this.gV.gComInterface[i].Config.iParity).ToString());
                        item.SubItems.Add(this.gV.gComInterface[i].Config.iStoppbits.ToString());
                        this.listViewInterfaces.Items.Add(item);
                    }
                }
                catch (Exception ex)
                {
                    // Logs and rethrows. RefreshValues, the caller, catches the exception, so the
                    // sensor list is not rebuilt on that pass.
                    Log.Warning("Unexpected Exception", ex);
                    throw;
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds the interface list and then the sensor list, one loop per device kind, in a
        /// fixed order. Each row's text is the device name plus a trailing space, and its subitems
        /// fill the Sensor ID, Interface, State, Type and Fermenter columns. Any exception is
        /// logged and swallowed, which leaves the lists as far as they got.
        /// </summary>
        public void RefreshValues()
        {
            try
            {

                this.InitializeListViewInterfaces();
                
                // Clearing the sensor list also drops its selection, which is why the selection
                // handlers stop the timer while a row is selected.
                this.listViewSensors.Items.Clear();
                for (var i = 0; i < this.gV.NO_OF_BLUEINONE; i++)
                {
                    // An empty name marks an unused slot in each of these fixed-size arrays.
                    if (this.gV.gBlueInOne[i].Preferences.stName != "")
                    {
                        // The trailing space added to each name is removed again by the edit and
                        // mouse-down handlers, which drop the last character to get the name back.
                        this.listViewSensors.Items.Add(this.gV.gBlueInOne[i].Preferences.stName + " ");
                        // FindItemWithText returns the first row whose text begins with the search
                        // text, ignoring case. The subitems therefore go to the earliest such row,
                        // not necessarily the one just added.
                        var item = this.listViewSensors.FindItemWithText(this.gV.gBlueInOne[i].Preferences.stName + " ");
                        if (item != null)
                        {
                            item.SubItems.Add(this.gV.gBlueInOne[i].Data.iSensorID.ToString());

                            var comLineNumber = this.gV.gBlueInOne[i].Preferences.ComLineNumber;
                            var comLineName = "None";

                            // A line number of 0 or less means the device has no line, and the
                            // column shows "  0: None". A positive number is matched against
                            // ComLines by LineNumber, and the name of the found line is read
                            // directly.
                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(this.gV.gBlueInOne[i].Preferences.ModState.ToString());
                            item.SubItems.Add("BlueInOne");
                            item.SubItems.Add(this.gV.gBlueInOne[i].Preferences.stFermenter);
                        }
                    }
                }

                for (var i = 0; i < this.gV.NO_OF_BLUEINONE; i++)
                {
                    if (this.gV.gBlueVary[i].Controller.stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gBlueVary[i].Controller.stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gBlueVary[i].Controller.stName + " ");
                        if (item != null)
                        {
                            // The "00000" format pads the ID to five digits, so 42 shows as
                            // "00042".
                            item.SubItems.Add(this.gV.gBlueVary[i].Controller.iID.ToString("00000"));

                            var comLineNumber = this.gV.gBlueVary[i].Controller.ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(this.gV.gBlueVary[i].Controller.State.ToString());
                            item.SubItems.Add("BlueVary");
                            item.SubItems.Add(this.gV.gBlueVary[i].Controller.stFermenter);
                        }
                    }
                }


                for (var i = 0; i < this.gV.NO_OF_FREMDSENSOREN; i++)
                {
                    if (this.gV.gFremdsensor[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gFremdsensor[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gFremdsensor[i].stName + " ");
                        if (item != null)
                        {

                            // Foreign sensors are laid out by kind. Modbus RTU shows its line like
                            // the other serial devices. Modbus TCP shows the machine in the
                            // Interface column. OPC shows machine.tag and its OPC state. A row of
                            // any other kind keeps only its name.
                            if (this.gV.gFremdsensor[i].Sensortyp == Fremdsensor.ForeignType.Modbus)
                            {

                                item.SubItems.Add(this.gV.gFremdsensor[i].stID);
                                var comLineNumber = this.gV.gFremdsensor[i].ComLineNumber;
                                var comLineName = "None";

                                if (comLineNumber > 0)
                                {
                                    var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                    comLineName = comLine.Name;
                                }

                                item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                                item.SubItems.Add(this.gV.gFremdsensor[i].Sensorstate.ToString());
                                item.SubItems.Add("Foreign Modbus RTU");
                                item.SubItems.Add(this.gV.gFremdsensor[i].stFermenter);
                            }
                            if (this.gV.gFremdsensor[i].Sensortyp == Fremdsensor.ForeignType.ModbusTCP)
                            {
                                item.SubItems.Add(this.gV.gFremdsensor[i].stID);
                                item.SubItems.Add(this.gV.gFremdsensor[i].stMachine);
                                item.SubItems.Add(this.gV.gFremdsensor[i].Sensorstate.ToString());
                                item.SubItems.Add("Foreign Modbus TCP");
                                item.SubItems.Add(this.gV.gFremdsensor[i].stFermenter);
                            }
                            else if (this.gV.gFremdsensor[i].Sensortyp == Fremdsensor.ForeignType.OPC)
                            {
                                item.SubItems.Add(this.gV.gFremdsensor[i].stID);
                                item.SubItems.Add(this.gV.gFremdsensor[i].stMachine + "." + this.gV.gFremdsensor[i].stTag);
                                item.SubItems.Add(this.gV.gFremdsensor[i].iOPCState.ToString());
                                item.SubItems.Add("OPC");
                                item.SubItems.Add(this.gV.gFremdsensor[i].stFermenter);
                            }
                        }
                    }
                }

                for (var i = 0; i < this.gV.NO_OF_BLUESINGLE; i++)
                {
                    if (this.gV.gSinglesensor[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gSinglesensor[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gSinglesensor[i].stName + " ");
                        if (item != null)
                        {
                            item.SubItems.Add(this.gV.gSinglesensor[i].iSensorID.ToString());

                            var comLineNumber = this.gV.gSinglesensor[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(this.gV.gSinglesensor[i].State.ToString());
                            item.SubItems.Add("Single");
                            item.SubItems.Add(this.gV.gSinglesensor[i].stFermenter);
                        }
                    }
                }
                
                for (var i = 0; i < this.gV.NO_OF_SCALE; i++)
                {
                    if (this.gV.gScale[i].stName != "")
                    {
                        listViewSensors.Items.Add(this.gV.gScale[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gScale[i].stName + " ");
                        if (item != null)
                        {
                            // Scales have no ID or state, so those columns show "---".
                            item.SubItems.Add("---");

                            var comLineNumber = this.gV.gScale[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add("---");
                            item.SubItems.Add("Scale");
                            item.SubItems.Add(this.gV.gScale[i].stFermenter);
                        }
                    }
                }
                // Sierra devices use Name and Fermenter rather than the st-prefixed fields the
                // other kinds use.
                for (var i = 0; i < this.gV.NO_OF_SIERRA; i++)
                {
                    if (this.gV.gSierra[i].Name != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gSierra[i].Name + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gSierra[i].Name + " ");
                        if (item != null)
                        {
                            item.SubItems.Add("---");

                            var comLineNumber = this.gV.gSierra[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add("---");
                            item.SubItems.Add("Sierra");
                            item.SubItems.Add(this.gV.gSierra[i].Fermenter);
                        }
                    }
                }

                for (var i = 0; i < this.gV.NO_OF_COUNTERS; i++)
                {
                    if (this.gV.gCounterbox[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gCounterbox[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gCounterbox[i].stName + " ");
                        if (item != null)
                        {
                            item.SubItems.Add(" --- ");

                            var comLineNumber = this.gV.gCounterbox[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(" --- ");
                            item.SubItems.Add("Counterbox");
                            item.SubItems.Add(" --- ");
                        }
                    }
                }
                
                for (var i = 0; i < this.gV.NO_OF_SOFTSENSOREN; i++)
                {
                    if (this.gV.gSoftsensor[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gSoftsensor[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gSoftsensor[i].stName + " ");
                        if (item != null)
                        {
                            // Only the last segment after a backslash is shown, so a plugin path
                            // like Plugins\Calc.dll appears as "Calc.dll" in the Interface column.
                            // The State column shows the output count, e.g. "3 Outs".
                            var pluginName = this.gV.gSoftsensor[i].stPlugin.Split('\\');

                            item.SubItems.Add(" --- ");
                            item.SubItems.Add(pluginName[pluginName.Length - 1]);
                            item.SubItems.Add(this.gV.gSoftsensor[i].iValues.ToString() + " Outs");
                            item.SubItems.Add("Softsensor");
                            item.SubItems.Add(this.gV.gSoftsensor[i].stFermenter);
                        }
                    }
                }
                for (var i = 0; i < this.gV.NO_OF_KRYO; i++)
                {
                    if (this.gV.gKryo[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gKryo[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gKryo[i].stName + " ");
                        if (item != null)
                        {
                            item.SubItems.Add(" --- ");

                            var comLineNumber = this.gV.gKryo[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(this.gV.gKryo[i].Status.ToString());
                            item.SubItems.Add("Kryo");
                            item.SubItems.Add(this.gV.gKryo[i].stFermenter);
                        }
                    }
                }
                for (var i = 0; i < this.gV.NO_OF_STIRRERS; i++)
                {
                    if (this.gV.gStirrer[i].stName != "")
                    {
                        listViewSensors.Items.Add(this.gV.gStirrer[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gStirrer[i].stName + " ");
                        if (item != null)
                        {
                            // Stirrer rows add the serial number and the COM port before the line
                            // label, so the line label, state, type and fermenter start one column
                            // later than in the other rows.
                            item.SubItems.Add(this.gV.gStirrer[i].stSerial);
                            item.SubItems.Add(this.gV.gStirrer[i].stComport);

                            var comLineNumber = this.gV.gStirrer[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");

                            item.SubItems.Add(this.gV.gStirrer[i].State.ToString());
                            item.SubItems.Add("Stirrer");
                            item.SubItems.Add(this.gV.gStirrer[i].stFermenter);
                        }
                    }
                }

                for (var i = 0; i < this.gV.NO_OF_TRACE; i++)
                {
                    // Trace devices have no line. Their IP address fills the Interface column.
                    if (this.gV.gTrace[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gTrace[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gTrace[i].stName + " ");
                        if (item != null)
                        {
                            item.SubItems.Add(" --- ");
                            item.SubItems.Add(this.gV.gTrace[i].stIP);
                            item.SubItems.Add(" --- ");
                            item.SubItems.Add("Trace");
                            item.SubItems.Add(this.gV.gTrace[i].stFermenter);
                        }
                    }
                }
                for (var i = 0; i < this.gV.NO_OF_HAMILTON; i++)
                {
                    if (this.gV.gHamilton[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gHamilton[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gHamilton[i].stName + " ");
                        if (item != null)
                        {
                            item.SubItems.Add(this.gV.gHamilton[i].stSensorID);

                            var comLineNumber = this.gV.gHamilton[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(this.gV.gHamilton[i].ModbusRTUState.ToString());
                            item.SubItems.Add("Hamilton");
                            item.SubItems.Add(this.gV.gHamilton[i].stFermenter);
                        }
                    }
                }
                for (var i = 0; i < this.gV.NO_OF_REGLO; i++)
                {
                    if (this.gV.gReglo[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gReglo[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gReglo[i].stName + " ");
                        if (item != null)
                        {
                            item.SubItems.Add("---");

                            var comLineNumber = this.gV.gReglo[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(this.gV.gReglo[i].Mainstate.ToString());
                            item.SubItems.Add("Reglo");
                            item.SubItems.Add("---");
                        }
                    }
                }
                for (var i = 0; i < this.gV.NO_OF_VCOUNT; i++)
                {
                    if (this.gV.gVCount[i].stName != "")
                    {
                        this.listViewSensors.Items.Add(this.gV.gVCount[i].stName + " ");
                        var item = this.listViewSensors.FindItemWithText(this.gV.gVCount[i].stName + " ");
                        if (item != null)
                        {
                            item.SubItems.Add(this.gV.gVCount[i].iID.ToString());

                            var comLineNumber = this.gV.gVCount[i].ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(this.gV.gVCount[i].ModbusRTUState.ToString());
                            item.SubItems.Add("BlueVCount");
                            item.SubItems.Add(this.gV.gVCount[i].stFermenter);
                        }
                    }
                }

                // Only custom sensors whose interface type is Modbus get subitems. Others still
                // get a row, but it holds only the name.
                for (var i = 0; i < this.gV.NO_OF_CUSTOMSENSOREN; i++)
                {
                    var customModbus = this.gV.gCustomModbus[i];
                    if (customModbus.Name != "")
                    {
                        this.listViewSensors.Items.Add(customModbus.Name + " ");
                        var item = this.listViewSensors.FindItemWithText(customModbus.Name + " ");
                        if (item != null && customModbus.InterfaceType == Fremdsensor.ForeignType.Modbus)
                        {
                            item.SubItems.Add("---");

                            var comLineNumber = customModbus.ComLineNumber;
                            var comLineName = "None";

                            if (comLineNumber > 0)
                            {
                                var comLine = this.gV.ComLines.Find((l) => l.LineNumber == comLineNumber);
                                comLineName = comLine.Name;
                            }

                            item.SubItems.Add($"{comLineNumber,3}: {comLineName}");
                            item.SubItems.Add(customModbus.Sensorstate.ToString());
                            item.SubItems.Add("Custom Modbus RTU");
                            item.SubItems.Add(customModbus.Fermenter);
                        }
                    }
                }

            }

            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Disables the sensor edit, delete and reset buttons and the interface reset button. The
        /// add, refresh, import and export buttons stay enabled.
        /// </summary>
        void UnmarkAll()
        {
            this.buttonResetInterface.Enabled = false;
            this.buttonDeleteSensor.Enabled = false;
            this.buttonEditSensor.Enabled = false;
            this.buttonResetSensor.Enabled = false;
        }

        /// <summary>
        /// Each start sets the interval back to 2000 ms. This overrides the designer's 1000 ms and
        /// any interval PerformRefresh has grown, while RefreshInterval keeps its value.
        /// </summary>
        private void StartAutoUpdate()
        {
            this.timerAutoUpdate.Interval = 2000;
            this.timerAutoUpdate.Start();
        }
        /// <summary>
        /// Stopping keeps RefreshValues from clearing the lists while the user has a row selected
        /// or the form is hidden.
        /// </summary>
        private void StopAutoUpdate()
        {
            this.timerAutoUpdate.Stop();
            Log.Debug("StopAutoUpdate");
        }

        #endregion

        #region Events

        /// <summary>
        /// Opens Config in add mode with an empty sensor name. After the modal dialog closes, the
        /// lists are rebuilt to show the new entry.
        /// </summary>
        void ButtonAddSensorClick(object sender, EventArgs e)
        {
            this.UnmarkAll();
            using (var frm = new Config(ref this.gV, false, ""))
            {
                frm.ShowDialog();
                this.RefreshValues();
            }
        }

        /// <summary>
        /// Gets the name from the first selected row by removing the trailing space. A custom
        /// Modbus sensor opens the WPF editor; any other sensor opens Config in edit mode. Only the
        /// Config branch rebuilds the lists right away.
        /// </summary>
        void ButtonEditSensorClick(object sender, EventArgs e)
        {
            try
            {
                var selectedItemcollection = this.listViewSensors.SelectedIndices;
                // With nothing selected, indexing SelectedIndices throws. The catch below logs the
                // exception and rethrows it.
                var stSensor = this.listViewSensors.Items[selectedItemcollection[0]].Text;

                if (stSensor != "")
                {
                    string sensorName = stSensor.Remove(stSensor.Length - 1, 1);

                    const bool isEditing = true;
                    ConfigHeader customModBusOverlay = new ConfigHeader(isEditing) { SensorName = sensorName };

                    // Get sensor type
                    if (CustomModbus.SearchCustomModbus(this.gV.gCustomModbus, this.gV.NO_OF_CUSTOMSENSOREN, sensorName) >= 0)
                    {
                        EditCustomModbus(customModBusOverlay);
                    }
                    else
                    {
                        using (Config frm = new Config(ref this.gV, true, sensorName))
                            frm.ShowDialog();

                        this.RefreshValues();
                    }
                }
                UnmarkAll();
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// The WPF editor stands in its own method, so that ButtonEditSensorClick compiles and runs
        /// where WPF is missing (Mono) for every other kind of sensor.
        /// </summary>
        private void EditCustomModbus(ConfigHeader customModBusOverlay)
        {
            // The view model and the editor share the overlay's editing flag, so both run in edit
            // mode for the same sensor name.
            var editView = new MainView(
                new CustomModbusFromGlobal(this.gV, customModBusOverlay.IsEditing),
                customModBusOverlay);

            var helper = new WindowInteropHelper(editView);
            // Making the WinForms window the owner of the WPF window keeps the modal editor above
            // the main form.
            helper.Owner = this.Handle;
            editView.ShowDialog();
        }

        /// <summary>
        /// Public entry that opens the custom Modbus editor for a given name, centred on the
        /// screen. The dialog result is not used, and the lists are not rebuilt afterwards.
        /// </summary>
        public void CustomContextEdit(string sensorName)
        {
            const bool isEditing = true;
            ConfigHeader customModBusOverlay = new ConfigHeader(isEditing) { SensorName = sensorName };

            var editView = new MainView(
                new CustomModbusFromGlobal(this.gV, customModBusOverlay.IsEditing),
                customModBusOverlay);

            var helper = new WindowInteropHelper(editView);
            helper.Owner = this.Handle;
            editView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            var result = editView.ShowDialog();
        }

        /// <summary>
        /// The InterfacesForm gets an empty name and false. After it closes, the lists are rebuilt
        /// and the buttons disabled.
        /// </summary>
        void ButtonEditInterfaceClick(object sender, EventArgs e)
        {
            using (var frm = new InterfacesForm(ref this.gV, string.Empty, false))
            {
                frm.ShowDialog();
                RefreshValues();
                UnmarkAll();
            }
        }

        /// <summary>
        /// Asks for confirmation, then sends the row text, trailing space included, to the service
        /// through a pipe that is disposed when the handler ends. On success it waits on waitForm
        /// before reloading the lists. A false return or an exception both show "Communication
        /// Error".
        /// </summary>
        void ButtonDeleteSensorClick(object sender, EventArgs e)
        {
            
            using (var pipe = new NewPipe(ref UsedPipe, this.gV.TIMEOUT))
            {
                var selectedItemcollection = this.listViewSensors.SelectedIndices;
                try
                {
                    if (System.Windows.Forms.MessageBox.Show("do you really want to delete Sensor " +
                        listViewSensors.Items[selectedItemcollection[0]].Text,
                        "Delete Sensor", MessageBoxButtons.OKCancel) == DialogResult.OK)
                    {
                        if (pipe.DeleteSensor(listViewSensors.Items[selectedItemcollection[0]].Text))
                        {
                            // The lists are rebuilt only after this modal wait returns.
                            waitForm.ShowDialog(timeout);
                            this.RefreshValues();
                        }
                        else
                        {
                            System.Windows.Forms.MessageBox.Show("Communication Error");
                            Log.Warning("Communication Error");
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Communication Error");
                    Log.Warning("Communication Error", ex);
                }

                UnmarkAll();
            }
        }

        /// <summary>
        /// Its button is hidden in the designer. The port text is taken from the selected row's
        /// port column.
        /// </summary>
        void ButtonResetInterfaceClick(object sender, EventArgs e)
        {
            using (var pipe = new NewPipe(ref UsedPipe, this.gV.TIMEOUT))
            {
                // Column 1 holds the port name, which SearchInterface maps back to the interface
                // slot.
                string stPort = listViewInterfaces.SelectedItems[0].SubItems[1].Text;
                int j = InterfaceProperty.SearchInterface(this.gV.gComInterface, this.gV.NO_OF_INTERFACES, stPort);

                // The reset request uses the port name stored in the found slot, not the row text.
                if (pipe.ResetInterface(this.gV.gComInterface[j].Config.stComPortName))
                {
                    RefreshValues();
                }
                else
                {
                    MessageBox.Show("Communication Error");
                    Log.Warning("Communication Error");
                }
                UnmarkAll();
            }
        }

        /// <summary>
        /// Sends the selected row text, trailing space included, as the sensor to reset. On success
        /// the lists are reloaded; on a false return an error is shown. Nothing here catches
        /// exceptions, such as indexing with no selection.
        /// </summary>
        void ButtonResetSensorClick(object sender, EventArgs e)
        {
            using (var pipe = new NewPipe(ref UsedPipe, this.gV.TIMEOUT))
            {
                var selectedItemcollection = this.listViewSensors.SelectedIndices;

                if (pipe.ResetSensor(listViewSensors.Items[selectedItemcollection[0]].Text))
                {
                    this.RefreshValues();
                }
                else
                {
                    MessageBox.Show("Communication Error");
                    Log.Warning("Communication Error");
                }
                UnmarkAll();
            }
        }

        /// <summary>
        /// A manual refresh restarts the back-off. With the counter at 0 and the interval at 2000,
        /// it refreshes at once, and StartAutoUpdate then sets the timer to 2000 ms.
        /// </summary>
        void ButtonRefreshClick(object sender, EventArgs e)
        {
            RefreshCounter = 0;
            RefreshInterval = 2000;
            PerformRefresh();
            StartAutoUpdate();
        }

        /// <summary>
        /// Every third call raises the timer interval by 1000 ms until it reaches 10000. From 2000
        /// it goes to 3000 after three calls and to 4000 after six, and stops growing at 10000.
        /// Once the interval is 10000, the counter is no longer reset and keeps counting past 3, so
        /// the condition stays false.
        /// </summary>
        private void PerformRefresh()
        {
            // The refresh button is disabled while the lists are rebuilt and enabled again
            // afterwards.
            this.buttonRefresh.Enabled = false;
            RefreshValues();
            this.buttonRefresh.Enabled = true;
            UnmarkAll();
            RefreshCounter += 1;
            if (RefreshCounter == 3 && RefreshInterval < 10000)
            {
                RefreshInterval += 1000;
                timerAutoUpdate.Interval = RefreshInterval;
                RefreshCounter = 0;
            }
        }

        /// <summary>
        /// The dialog result is ignored. The import itself runs in OpenFileDialogFileOk once the
        /// user confirms a file.
        /// </summary>
        private void ButtonImportConfigurationClick(object sender, EventArgs e)
        {
            this.openFileDialog.ShowDialog();
        }
        /// <summary>
        /// As with import, the save happens in SaveFileDialogFileOk, not on the dialog's return
        /// value.
        /// </summary>
        private void ButtonExportConfigurationClick(object sender, EventArgs e)
        {
            this.saveFileDialog.ShowDialog();
        }

        /// <summary>
        /// The timer is stopped while an interface row is selected and restarted when the selection
        /// clears. Every change disables the buttons again.
        /// </summary>
        void ListViewInterfacesSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listViewInterfaces.SelectedItems.Count != 0)
                this.StopAutoUpdate();
            else
                this.StartAutoUpdate();
            this.UnmarkAll();
        }
        /// <summary>
        /// The timer stops for the same reason as in the interface handler, since a rebuild would
        /// clear the selected row.
        /// </summary>
        void ListViewSensorsSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listViewSensors.SelectedItems.Count != 0)
                this.StopAutoUpdate();
            else
                this.StartAutoUpdate();
            // Edit and Delete are enabled while a row is selected. Reset is enabled only by the
            // mouse-down lookup.
            this.UnmarkAll();
            this.buttonEditSensor.Enabled = this.listViewSensors.SelectedItems.Count != 0;
            this.buttonDeleteSensor.Enabled = this.listViewSensors.SelectedItems.Count != 0;
        }

        /// <summary>
        /// A left click uses the row under the cursor, found at x = 0 so that any column counts. It
        /// enables the interface reset button if that row's trimmed port text matches a slot's port
        /// name. Exceptions are logged and rethrown.
        /// </summary>
        void ListViewInterfacesMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                this.UnmarkAll();

                if (e.Button == MouseButtons.Left)
                {
                    var item1 = this.listViewInterfaces.GetItemAt(0, e.Location.Y);
                    if (item1 != null)
                    {
                        {
                            var selected = -1;
                            var stPort = item1.SubItems[1].Text.Trim();
                            for (var i = 0; i < this.gV.NO_OF_INTERFACES; i++)
                            {
                                if (stPort == this.gV.gComInterface[i].Config.stComPortName)
                                {
                                    selected = i;
                                }
                            }
                            if (selected > -1)
                            {
                                this.buttonResetInterface.Enabled = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// A left click takes the row under the cursor, found at x = 0, removes the trailing space
        /// and searches the device collections in turn. Edit, delete and reset are enabled only
        /// when one search returns a non-negative index.
        /// </summary>
        void ListViewSensorsMouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                this.UnmarkAll();

                if (e.Button == MouseButtons.Left)
                {
                    ListViewItem item1 = null;
                    item1 = this.listViewSensors.GetItemAt(0, e.Location.Y);
                    if (item1 != null)
                    {
                        string sensorName = item1.Text.Remove(item1.Text.Length - 1, 1);


                        var sensorPosition = -1;

                        sensorPosition = SingleSensor.SearchEinzelSensor(gV.gSinglesensor, gV.NO_OF_BLUESINGLE, sensorName);
                        // Each search is tried only while the result is still -1. The first match
                        // stops the chain, and only the sign of the index is used afterwards.
                        if (sensorPosition == -1)
                        {
                            sensorPosition = Fremdsensor.SearchFremdSensor(gV.gFremdsensor, gV.NO_OF_FREMDSENSOREN, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = BlueInOne.SearchBlueInOne(gV.gBlueInOne, gV.NO_OF_BLUEINONE, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = Counterbox.SearchCounter(gV.gCounterbox, gV.NO_OF_COUNTERS, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = Softsensor.SearchSensor(gV.gSoftsensor, gV.NO_OF_SOFTSENSOREN, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = Kryostat.SearchKryo(gV, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = Trace.SearchTrace(gV, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = Stirrer.FindStirrer(gV, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = VeldaDor.Hamilton.FindSensor(gV, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = Reglo_icc.SearchReglo(gV, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = BlueVary.SearchBlueVary(gV, sensorName);
                        }
                        if (sensorPosition == -1)
                        {
                            sensorPosition = BlueVCount.FindSensor(gV, sensorName);
                        }
                        if (sensorPosition > -1)
                        {
                            this.buttonDeleteSensor.Enabled = true;
                            this.buttonEditSensor.Enabled = true;
                            this.buttonResetSensor.Enabled = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Cancelling the close and hiding instead keeps this instance and its data alive. Because
        /// VisibleChanged fires on hide, the timer stops.
        /// </summary>
        void MainFormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// Escape goes through Close, which MainFormClosing turns into a hide. F5 runs the same
        /// path as a click on Refresh.
        /// </summary>
        void MainFormKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
                return;
            }
            if (e.KeyCode == Keys.F5)
            {
                buttonRefresh.PerformClick();
            }
        }

        /// <summary>
        /// Loads plugins from the Plugins folder under the application base directory and copies
        /// PluginCollection into gPlugins, sized by its count. A failure shows a message, and the
        /// lists are built in either case.
        /// </summary>
        void MainFormLoad(object sender, EventArgs e)
        {
            try
            {
                string sPath = AppDomain.CurrentDomain.BaseDirectory + "Plugins";
                PluginInterface.Global.Plugins.FindPlugins(sPath, ref this.gV);
                int countx = PluginInterface.Global.Plugins.PluginCollection.Count;
                gPlugins = new PluginInterface.Types.AvailablePlugin[countx];
                countx = 0;
                foreach (PluginInterface.Types.AvailablePlugin plugin in PluginInterface.Global.Plugins.PluginCollection)
                {
                    gPlugins[countx] = plugin;
                    countx++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading Plugins");
                Log.Warning("Error loading Plugins", ex);
            }
            this.RefreshValues();
        }

        /// <summary>
        /// The timer runs only while the form is visible.
        /// </summary>
        void MainFormVisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.StartAutoUpdate();
            }
            else
            {
                this.StopAutoUpdate();
            }
        }

        /// <summary>
        /// The timer restarts whenever focus leaves the form, even if a row is still selected.
        /// </summary>
        void MainFormLeave(object sender, EventArgs e)
        {
            this.StartAutoUpdate();
        }

        /// <summary>
        /// Runs when the user confirms the save dialog. gV is written to the chosen file, and a
        /// save error shows a message and is logged instead of propagating.
        /// </summary>
        void SaveFileDialogFileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (saveFileDialog.FileName != "")
            {
                try
                {
                    VeldaDor.Config.saveConfig(saveFileDialog.FileName, ref this.gV);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error while saving");
                    Log.Warning("Error while saving", ex);
                }
            }
        }

        /// <summary>
        /// The file is read outside the try block, so read errors are not caught here. Only
        /// pushing the data to the service over the pipe is guarded. WriteAllData erases the
        /// service first, so the file is read into a fresh Globalvars: the service then holds what
        /// the file holds, and gV gets it with the next read from the service.
        /// </summary>
        void OpenFileDialogFileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A fresh Globalvars keeps gV untouched until the next read from the service.
            var imported = new Globalvars();
            VeldaDor.Config.ReadExternalConfigFile(openFileDialog.FileName, ref imported);
            try
            {
                FillVars.WriteAllData(ref imported, ref UsedPipe);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error while reading");
                Log.Warning("Error while saving", ex);
            }
            // The wait and the reload run whether or not the write succeeded.
            waitForm.ShowDialog(timeout);
            RefreshValues();
        }

        /// <summary>
        /// Each tick goes through PerformRefresh, so ticks also count towards the interval
        /// back-off.
        /// </summary>
        void TimerAutoUpdateTick(object sender, EventArgs e)
        {
            this.PerformRefresh();
        }

        /// <summary>
        /// Opens the WPF COM interface editor on data taken from gV, owned by and modal to this
        /// form. The result is ignored, and PerformRefresh then rebuilds the lists, which also
        /// counts towards the back-off.
        /// </summary>
        private void EditComInterfaceButton_Click(object sender, EventArgs e)
        {
            var editComInterfaceView = new InterfaceConfigView(new ComDataFromGlobalVars(gV));
            var helper = new WindowInteropHelper(editComInterfaceView);
            helper.Owner = this.Handle;
            editComInterfaceView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            var result = editComInterfaceView.ShowDialog();
            this.PerformRefresh();
        }
        #endregion
    }
}
