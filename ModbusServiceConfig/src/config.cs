/*
 * Defines the sensor configuration dialog, which creates or edits one device or computed sensor on
 * a private copy of the shared Globalvars and sends the result to the service over a named pipe.
 * On load it fills the plugin, com-line and source-sensor lists. In edit mode it then finds the
 * named sensor's slot and copies its fields into the controls. The interface-type text decides
 * which controls are enabled and which line list the RS232 box shows. Saving runs the shared field
 * checks, then the per-type checks, which for a new sensor also choose a free slot in giSensor,
 * and then the matching Update method writes that slot and sends a general update notice. The line
 * dictionaries must be built before any Select...ComLine or Get...ComLineNumber call reads them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Windows.Forms;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using ModbusServiceConfig.Properties;
using PluginInterface;
using PluginInterface.Types;
using ReactiveUI;
using WSMBT;
using static VeldaDor.BlueInOne;
using static VeldaDor.Counterbox;
using static VeldaDor.Fremdsensor;
using static VeldaDor.Globalvars;
using static VeldaDor.InterfaceProperty;
using static VeldaDor.Kryostat;
using static VeldaDor.Sensorfunctions;
using static VeldaDor.Softsensor;
using Trace = VeldaDor.Trace;

namespace ModbusServiceConfig
{
    /// <summary>
    /// The dialog keeps one sensor's state across its handlers. giSensor is the slot index used by
    /// every Load, check and Update step, and InEditMode decides whether a slot is searched by name
    /// or taken free. All reads and writes go through localvars, except the com-line creation and
    /// custom Modbus paths, which use globalvars.
    /// </summary>
    public class Config : Form
    {
        #region SensorCommunication enum

        /// <summary>
        /// How a device talks to the system. EnableModbusBase uses it to pick which address fields
        /// are enabled.
        /// </summary>
        private enum SensorCommunication
        {
            ModbusRTU,
            ModbusTCP,
            /// <summary>
            /// Passing RS232 or RS232BACCom to EnableModbusBase would disable both the line box and
            /// the TCP fields and leave only the Modbus group and the ID enabled.
            /// </summary>
            RS232,
            RS232BACCom
        }

        #endregion

        #region Constructors

        /// <summary>
        /// sensorIsEdited false opens an empty dialog for a new sensor. When it is true,
        /// stSensorname is the name the Load methods search for in localvars. gv is kept as it is
        /// for the shared-data paths and is also cloned.
        /// </summary>
        public Config(ref Globalvars gv, bool sensorIsEdited = false, string stSensorname = "")
        {
            // A fresh instance is created first because Clone takes its target by ref and fills it
            // from gv.
            localvars = new Globalvars();
            globalvars = gv;
            // FormId is the open time as text; it only tags log lines so entries from two open
            // dialogs can be told apart.
            FormId = DateTime.Now.ToLongTimeString();
            // All edits go to the localvars copy. globalvars is kept for the paths that must act
            // on the shared data: creating a com line and the custom Modbus window.
            Clone(gv, ref localvars);

            // InitializeComponent builds the controls and wires the handlers, including Load to
            // ConfigLoad. The edit flag and name are set after it but before the form is shown, so
            // ConfigLoad sees them.
            InitializeComponent();
            InEditMode = sensorIsEdited;
            // An empty name means a new sensor. ButtonConfigSoftsensorClick fills it from
            // textBoxName when a softsensor is configured before saving.
            gstSensorname = stSensorname;
        }

        #endregion

        #region variables

        /// <summary>
        /// Holds the RF module id of the chosen Bluetooth device. 0 means nothing is chosen, and
        /// the Bluetooth check refuses to save in that case. It is internal, so other classes in
        /// the assembly can set it. Timer2_Tick copies it into txtRfModId every second.
        /// </summary>
        internal uint giRfModId;

        /// <summary>
        /// This is the working copy that every Load, check and Update method reads and writes.
        /// Changes reach the service only through the NewPipe writes in the Update methods.
        /// </summary>
        internal Globalvars localvars;
        /// <summary>
        /// The logger is resolved once per type from the shared log provider, so all Config
        /// instances write through the same ILog&lt;Config&gt;.
        /// </summary>
        private static ILog<Config> Log { get; } = LogProvider.GetLogger().GetService<ILog<Config>>();

        /// <summary>
        /// When this is true, the next Timer2 tick clears it and rebuilds every line list once.
        /// </summary>
        private bool gbRefInt;

        /// <summary>
        /// Holds the RF address as upper-case hex text without a prefix. An empty string means no
        /// device is chosen. UpdateHamilton parses it with base 16.
        /// </summary>
        internal string gstRFid;
        /// <summary>
        /// The array is static, so every Config instance sees the array filled by the most recent
        /// LoadPlugins call. FillPluginList, LoadSoftsensor, Timer1_Tick and the softsensor config
        /// button all iterate it.
        /// </summary>
        private static AvailablePlugin[] gPlugins;
        private readonly Globalvars globalvars;
        private string gstSensorname;
        private bool inEditMode;
        /// <summary>
        /// -1 means no slot yet. A Load method sets it when editing, AnalyzeSensorErrors sets it
        /// for a new sensor, and Timer1_Tick sets it from a plugin that saved. The Update methods
        /// index the slot arrays with it directly.
        /// </summary>
        private int giSensor = -1;
        /// <summary>
        /// The pipe handle is static and nullable. Each NewPipe gets it by ref, so one handle is
        /// shared by all writes from all Config instances.
        /// </summary>
        private static NamedPipeClientStream? UsedPipe;
        /// <summary>
        /// The value comes from the application settings once per dialog and is passed to the wait
        /// form after a successful save.
        /// </summary>
        private readonly int timeout = Settings.Default.Timeout;
        /// <summary>
        /// One wait form is created with the dialog and shown modally after the writes.
        /// </summary>
        private readonly WaitForm waitForm = new();
        private readonly string FormId;

        #endregion

        /// <summary>
        /// Only a BACCom counterbox can search its bus for devices, so the select button is turned
        /// off for a direct one. Clearing txtID first means the ID is enabled again only by the
        /// serial-interface handler.
        /// </summary>
        private void RefreshCtrType()
        {
            // txtID is disabled before the type is checked. A box type other than the two named
            // here leaves the select button as EnableBACCom set it.
            txtID.Enabled = false;

            // An empty type box matches neither branch, so buttonSelectRs232 stays enabled from
            // EnableBACCom until a type is picked.
            if (comboBoxTypeRs232.Text == "Counterbox")
            {
                buttonSelectRs232.Enabled = false;
            }
            else if (comboBoxTypeRs232.Text == "BACCom CB")
            {
                buttonSelectRs232.Enabled = true;
            }
        }


        /// <summary>
        /// Rebinds every com-line combo box. Only the RS232 box depends on the chosen type, because
        /// BACCom, Reglo and Scale devices share that box with plain RS232 devices. The other boxes
        /// always hold their one interface type.
        /// </summary>
        private void FillPortLists()
        {
            // Five dictionaries are rebuilt on each call. Only rs232Lines depends on the form
            // state. The other four always list their own interface type, so a line created since
            // the last call shows up after the next rebuild.
            try
            {
                // A DropDownList's Text is the selected item, so this switch sees exactly one of
                // the designer's entries or an empty string before any choice.
                switch (comboBoxInterfaceType.Text)
                {
                    // These two types share the plain RS232 line type. FillPortLists runs before
                    // the Load methods set the type text, so LoadBlueInOne and LoadSingleSensor
                    // rebuild this list for the interface they actually find.
                    case "BlueInOne via RS232":
                    case "Single Sensor":
                        rs232Lines = GetComLinesByInterface(InterfaceType.EvteRex);
                        break;
                    case "BlueInOne via BACCom":
                    case "Single Sensor via BACCom":
                        rs232Lines = GetComLinesByInterface(InterfaceType.BACCom);
                        break;
                    case "Counterbox":
                        // The counterbox list depends on the second type box. That is why
                        // ComboBoxTypeRs232SelectedIndexChanged calls FillPortLists again when the
                        // box kind changes.
                        if (comboBoxTypeRs232.Text == "BACCom CB")
                        {
                            rs232Lines = GetComLinesByInterface(InterfaceType.BACCom);
                        }
                        else
                        {
                            rs232Lines = GetComLinesByInterface(InterfaceType.EvteRex);
                        }

                        break;
                    case "Reglo ICC":
                        rs232Lines = GetComLinesByInterface(InterfaceType.Reglo);
                        break;
                    case "Scale":
                        rs232Lines = GetComLinesByInterface(InterfaceType.Scale);
                        break;
                    case "Sierra Smart Trak RS232":
                        rs232Lines = GetComLinesByInterface(InterfaceType.EvteRex);
                        break;
                    default:
                        // Types without a serial line here fall back to the lines of no interface
                        // type so the box still has a list.
                        rs232Lines = GetComLinesByInterface(InterfaceType.none);
                        break;
                }

                // The RS232 box is rebound before the others so its previous choice is kept if the
                // same line is still listed.
                UpdateComboboxWithDictionary(rs232Lines, RS232SerialInterfaceBox);

                // The Modbus list is rebuilt even when no Modbus type is chosen.
                // GetModbusComLineNumber and the collision checks read this box for several types.
                modbusLines = GetComLinesByInterface(InterfaceType.Modbus);
                UpdateComboboxWithDictionary(modbusLines, ModbusSerialInterfaceBox);

                kryoLines = GetComLinesByInterface(InterfaceType.Kryo);
                UpdateComboboxWithDictionary(kryoLines, KryoSerialInterfaceBox);

                stirrerLines = GetComLinesByInterface(InterfaceType.Stirrer);
                UpdateComboboxWithDictionary(stirrerLines, StirrerSerialInterfaceBox);

                bluetoothLines = GetComLinesByInterface(InterfaceType.HamBluetooth);
                UpdateComboboxWithDictionary(bluetoothLines, BluetoothSerialInterfaceBox);
            }
            catch (Exception ex)
            {
                // The exception is logged and thrown again. ConfigLoad's catch stops the remaining
                // load steps. The SelectedIndexChanged handlers that call this method do not catch
                // it.
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Rebinding replaces the items, which would drop the user's choice. The old item is put
        /// back if an equal entry still exists.
        /// </summary>
        private static void UpdateComboboxWithDictionary(SortedDictionary<int,string> lineDictionary, ComboBox comboBox)
        {
            // The selection must be read before DataSource is replaced, because the new binding
            // changes SelectedItem.
            var sel = comboBox.SelectedItem;
            // Binding makes the box show the dictionary's KeyValuePair entries in key order and
            // select the first one. Without the restore below, the choice would jump to the lowest
            // number.
            comboBox.DataSource = new BindingSource(lineDictionary, null);
            // Value is the "number: name" text built in GetComLinesByInterface, and Key is the
            // line number. As a result, SelectedValue yields the int that the Get...ComLineNumber
            // helpers unbox.
            comboBox.DisplayMember = "Value";
            comboBox.ValueMember = "Key";

            // Items are KeyValuePair<int,string> structs and compare by value. A line is
            // reselected only if both its number and its display text are unchanged.
            if (sel != null)
                if (comboBox.Items.Contains(sel))
                    comboBox.SelectedItem = sel;
        }

        /// <summary>
        /// Builds the choices for one com-line combo box: every line of the given interface type,
        /// plus a "Create New Line" entry placed in front.
        /// </summary>
        private SortedDictionary<int, string> GetComLinesByInterface(InterfaceType interfaceType)
        {
            // This entry's LineNumber is whatever ComLine starts with. The ...OrCreate helpers
            // treat any selected number not above zero as a request to create a line.
            var createLine = new ComLine { Name = "Create New Line" };

            // Where is lazy. The filter runs once, when ToDictionary enumerates the sequence
            // below, so it sees localvars.ComLines as it is at that moment.
            var allLines = localvars.ComLines.Where(line => line.InterfaceType == interfaceType);
            // Prepend only puts the entry first in the sequence. The SortedDictionary then orders
            // all entries by number, so the create entry's position follows its LineNumber.
            var baseDict = allLines.Prepend(createLine);

            // The keys are line numbers. A duplicate number among the lines, or one equal to the
            // "Create New Line" entry, makes ToDictionary throw ArgumentException. The sorted
            // dictionary lists entries by line number, so "1: Main" comes before "3: Lab".
            return new SortedDictionary<int, string>(
                baseDict.ToDictionary(line => line.LineNumber,
                    line => $"{line.LineNumber}: {line.Name}"));
        }

        /// <summary>
        /// Everything is disabled first, then only the chosen type's controls are enabled. A type
        /// missing from the switch therefore shows no fields.
        /// </summary>
        private void RefreshView()
        {
            // Starting from all-disabled means no control stays enabled from the previously chosen
            // type. Each case then has to enable every control it needs.
            DisableControls();

            switch (comboBoxInterfaceType.Text)
            {
                // These three types all talk Modbus RTU over a serial line. They get the line box,
                // the group and the ID, and nothing for register or data type.
                case "BlueInOne via Modbus":
                case "BlueVary RTU":
                case "BlueVCount":
                    EnableModbusBase(SensorCommunication.ModbusRTU);
                    break;
                case "BlueInOne via RS232":
                case "BlueVary RS232":
                case "Single Sensor":
                    // Enabling a group does not re-enable children that DisableControls switched
                    // off one by one. Here grp232 is usable, but the select, config and type
                    // controls and txtID inside it stay disabled.
                    grp232.Enabled = true;
                    break;
                case "Single Sensor via BACCom":
                case "BlueInOne via BACCom":
                    EnableBACCom();
                    break;
                // A Kryo uses the shared write group for its output settings, the same group as
                // the stirrers and foreign sensors.
                case "Kryo":
                    grpKryo.Enabled = true;
                    grpWrite.Enabled = true;
                    break;
                case "Counterbox":
                    // EnableBACCom turns on the select button and txtID. RefreshCtrType then turns
                    // txtID off again and sets the select button from the box kind, so the final
                    // state depends on comboBoxTypeRs232.
                    EnableBACCom();
                    buttonConfigRs232.Enabled = true;
                    comboBoxTypeRs232.Enabled = true;
                    RefreshCtrType();
                    break;
                case "Different Sensor via Modbus RTU":
                    EnableModbusBase(SensorCommunication.ModbusRTU);
                    // false means Modbus. The register, data type and input-register controls are
                    // enabled on top of the base Modbus controls, along with the serial number and
                    // write group.
                    EnableDifferentSensor(false);
                    break;
                case "Different Sensor via Modbus TCP":
                    EnableModbusBase(SensorCommunication.ModbusTCP);
                    EnableDifferentSensor(false);
                    break;
                case "Custom Modbus":
                    // Only the group and the config button are made usable. The line box, ID and
                    // other Modbus fields inside the group stay disabled, because the separate
                    // editor holds this type's settings.
                    grpModbus.Enabled = true;
                    buttonCustomModbusConfig.Visible = true;
                    break;
                case "BlueVary TCP":
                    EnableModbusBase(SensorCommunication.ModbusTCP);
                    break;
                case "Different Sensor via OPC":
                    // OPC gets no Modbus controls. Only the OPC button, the serial number and the
                    // write group are enabled.
                    EnableDifferentSensor(true);
                    break;
                case "Softsensor":
                    grpSoft.Enabled = true;
                    break;
                case "Trace":
                    grpTrace.Enabled = true;
                    break;
                case "CAT Stirrer":
                case "Nanotec Stirrer":
                    grpWrite.Enabled = true;
                    grpStirrer.Enabled = true;
                    break;
                // A Modbus device of this kind is enabled exactly like a BlueInOne via Modbus. The
                // Bluetooth variant is handled in the next case.
                case "Hamilton":
                    EnableModbusBase(SensorCommunication.ModbusRTU);
                    break;
                case "Hamilton Bluetooth":
                    grpBluetooth.Enabled = true;
                    num_ModbusID.Enabled = true;
                    break;
                case "Reglo ICC":
                    num_ModbusID.Enabled = true;
                    grp232.Enabled = true;
                    buttonConfigRs232.Enabled = true;
                    break;
                // Scale models are chosen in the RS232 type box. Select and config stay disabled
                // because only the line and the model are stored.
                case "Scale":
                    grp232.Enabled = true;
                    comboBoxTypeRs232.Enabled = true;
                    buttonSelectRs232.Enabled = false;
                    buttonConfigRs232.Enabled = false;
                    break;
                // The type box is locked because this device has no model choice. The write group
                // is enabled for its output settings.
                case "Sierra Smart Trak RS232":
                    grp232.Enabled = true;
                    comboBoxTypeRs232.Enabled = false;
                    buttonSelectRs232.Enabled = false;
                    buttonConfigRs232.Enabled = false;
                    grpWrite.Enabled = true;
                    break;
            }

            // Changing a Modbus ID on the device is only possible for an existing BlueInOne or
            // BlueVCount.
            if (comboBoxInterfaceType.Text is "BlueInOne via Modbus" or "BlueVCount")
                if (this.InEditMode)
                    buttonChangeModbusId.Enabled = true;
        }

        /// <summary>
        /// The RS232 type box serves two purposes. Counterbox lists its connection kinds, and Scale
        /// lists its models. The items are replaced, not appended.
        /// </summary>
        private void SetComboTypeRS232(string type)
        {
            // Types other than these two leave the existing items untouched. The items are cleared
            // first so that switching between Counterbox and Scale never mixes their lists.
            if (type == "Counterbox")
            {
                comboBoxTypeRs232.Items.Clear();
                // These two strings must match the texts that RefreshCtrType, FillPortLists,
                // AnalyzeSensorErrors and UpdateCounterbox compare against.
                comboBoxTypeRs232.Items.AddRange(new object[] { "BACCom CB", "Counterbox" });
            }
            else if (type == "Scale")
            {
                comboBoxTypeRs232.Items.Clear();
                // These model names are stored as they are in ScaleType by UpdateScale and put
                // back into the box by LoadScale.
                comboBoxTypeRs232.Items.AddRange(new object[] { "Scale_AnD_EJ", "Scale_Kern_PCD" });
            }
        }

        /// <summary>
        /// Enables the foreign-sensor fields shared by Modbus and OPC. usesOPC chooses between the
        /// OPC button and the register, data type and input-register controls.
        /// </summary>
        private void EnableDifferentSensor(bool usesOPC)
        {
            grpWrite.Enabled = true;
            txtSerial.Enabled = true;
            lblSerial.Enabled = true;

            if (usesOPC)
            {
                grpOPC.Enabled = true;
            }
            else
            {
                numRegister.Enabled = true;
                comboBoxDataTypeModbus.Enabled = true;
                checkBoxInputRegisterModbus.Enabled = true;
            }
        }

        /// <summary>
        /// Used by the BACCom types and the counterbox. Serial interface, device select and ID are
        /// the three controls a bus device needs.
        /// </summary>
        private void EnableBACCom()
        {
            buttonSelectRs232.Enabled = true;
            grp232.Enabled = true;
            txtID.Enabled = true;
        }

        /// <summary>
        /// RTU enables the line box, TCP the server and port. grpModbus and the ID are enabled for
        /// both.
        /// </summary>
        private void EnableModbusBase(SensorCommunication communication)
        {
            // Exactly one of the line box and the server and port fields is enabled for RTU or
            // TCP. For any other value both sets are disabled.
            var isRtu = communication == SensorCommunication.ModbusRTU;
            ModbusSerialInterfaceBox.Enabled = isRtu;

            var isTcp = communication == SensorCommunication.ModbusTCP;
            txtServer.Enabled = isTcp;
            txtPort.Enabled = isTcp;

            grpModbus.Enabled = true;
            num_ModbusID.Enabled = true;
        }

        /// <summary>
        /// The custom Modbus button is hidden instead of disabled, so it appears only while its
        /// type is chosen. Every control that some RefreshView case enables is reset here.
        /// </summary>
        private void DisableControls()
        {
            buttonChangeModbusId.Enabled = false;
            buttonConfigRs232.Enabled = false;
            buttonSelectRs232.Enabled = false;
            buttonCustomModbusConfig.Visible = false;
            comboBoxDataTypeModbus.Enabled = false;
            comboBoxTypeRs232.Enabled = false;
            ModbusSerialInterfaceBox.Enabled = false;
            checkBoxInputRegisterModbus.Enabled = false;
            grp232.Enabled = false;
            grpBluetooth.Enabled = false;
            grpKryo.Enabled = false;
            grpModbus.Enabled = false;
            grpOPC.Enabled = false;
            grpSoft.Enabled = false;
            grpStirrer.Enabled = false;
            grpTrace.Enabled = false;
            grpWrite.Enabled = false;
            lblSerial.Enabled = false;
            num_ModbusID.Enabled = false;
            numRegister.Enabled = false;
            txtID.Enabled = false;
            txtPort.Enabled = false;
            txtSerial.Enabled = false;
            txtServer.Enabled = false;
        }

        /// <summary>
        /// Each plugin reports its type name through a temporary Softsensor that is then disposed.
        /// gPlugins must already be filled by LoadPlugins.
        /// </summary>
        private void FillPluginList()
        {
            // gPlugins must not be null here. The array is filled in ConfigLoad just before this
            // call.
            foreach (var plugin in gPlugins)
            {
                var newCSensor = new Softsensor();
                plugin.Instance.GetSensorinfo(ref newCSensor);
                // The combo box lists type names, not file names. LoadSoftsensor and
                // ButtonConfigSoftsensorClick match plugins back to these names through the same
                // GetSensorinfo call.
                comboBoxPluginSoftsensor.Items.Add(newCSensor.stType);
                newCSensor.Dispose();
            }
        }

        /// <summary>
        /// Fills the source-sensor choices used by writeable Kryo, stirrer and foreign outputs. The
        /// list is cleared first, so the designer's placeholder items are replaced.
        /// </summary>
        private void FillSensorlist()
        {
            try
            {
                comboBoxSensorStirrer.Items.Clear();
                using (var sf = new Sensorfunctions(ref localvars))
                {
                    var list = sf.ListSensors("");
                    // An empty result leaves the box empty. There is no error message here, unlike
                    // the value list handler further down.
                    if (list.Length != 0)
                        foreach (var s in list)
                            comboBoxSensorStirrer.Items.Add(s);
                }
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Order matters. Plugins and line lists must exist before a Load method selects them.
        /// RefreshView runs after loading so the enabled controls match the loaded type. timer1
        /// starts last because it reads gPlugins.
        /// </summary>
        private void ConfigLoad(object? sender, EventArgs? e)
        {
            try
            {
                // The RF fields are reset on every load, so a new Bluetooth Hamilton needs a
                // device chosen in the select dialog before the check lets it save.
                gstRFid = "";
                giRfModId = 0;
                // Plugins are loaded before FillPluginList reads gPlugins. A failure inside
                // LoadPlugins is shown and logged there and does not stop this sequence.
                LoadPlugins();
                FillPortLists();
                FillPluginList();
                FillSensorlist();

                // A new sensor skips the loading, so all controls keep their designer defaults,
                // for example Min and Max "0".
                if (InEditMode)
                {
                    SensortypeHw sensorType;
                    // Sensorfunctions is disposed straight after the lookup. FindSensor turns the
                    // name into the kind of device that owns it.
                    using (var sf = new Sensorfunctions(ref localvars))
                    {
                        sensorType = sf.FindSensor(gstSensorname);
                    }

                    switch (sensorType)
                    {
                        // none covers a name that is not found. Such a sensor opens with empty
                        // fields.
                        case SensortypeHw.none:
                            break;
                        case SensortypeHw.BlueInOne:
                            LoadBlueInOne();
                            break;
                        case SensortypeHw.BlueVary:
                            LoadBlueVary();
                            break;
                        case SensortypeHw.Single:
                            LoadSingleSensor();
                            break;
                        case SensortypeHw.Foreign:
                            LoadForeignSensor();
                            break;
                        case SensortypeHw.Softsensor:
                            LoadSoftsensor();
                            break;
                        case SensortypeHw.Counter:
                            LoadCounter();
                            break;
                        case SensortypeHw.Kryo:
                            LoadKryo();
                            break;
                        case SensortypeHw.Trace:
                            LoadTrace();
                            break;
                        case SensortypeHw.Stirrer:
                            LoadStirrer();
                            break;
                        case SensortypeHw.Hamilton:
                            LoadHamilton();
                            break;
                        case SensortypeHw.Reglo:
                            LoadRegloIcc();
                            break;
                        case SensortypeHw.Scale:
                            LoadScale();
                            break;
                        case SensortypeHw.Sierra:
                            LoadSierra();
                            break;
                        case SensortypeHw.BlueVCount:
                            LoadBlueVCount();
                            break;
                    }
                }

                // RefreshView runs after loading, and also when no sensor was loaded, so the
                // enabled controls match whatever type text the Load method set.
                RefreshView();
                timer1.Start();
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining load steps, including RefreshView and starting
                // timer1, and is only logged. The dialog still opens.
                Log.Information("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Each Load method follows the same pattern: find the slot by name, copy the shared
        /// fields, set the interface text, resolve the port from the line, and select the line in
        /// the matching list.
        /// </summary>
        private void LoadBlueVCount()
        {
            giSensor = BlueVCount.FindSensor(localvars, gstSensorname);

            // A name that is not found returns with every control at its default. giSensor stays
            // -1, so the Modbus check reports "All possible Sensors in use" on save.
            if (giSensor < 0) return;
            
            var vcount = localvars.gVCount[giSensor];

            // Numbers are written with ToString in the current culture, the same culture the
            // TryParse checks and the Convert.ToSingle calls use on save.
            comboBoxFermenter.Text = vcount.stFermenter;
            txtMin.Text = vcount.dfmin.ToString();
            txtMax.Text = vcount.dfmax.ToString();
            txtUnit.Text = vcount.stUnit;
            comboBoxFunction.Text = vcount.Sensortype.ToString();
            // Setting the type text rebuilds the line lists before SelectModbusComLine reads
            // modbusLines.
            comboBoxInterfaceType.Text = "BlueVCount";
            textBoxName.Text = vcount.stName;
            // NumericUpDown accepts only 1..247 here. A stored address outside that range throws,
            // and ConfigLoad's catch then ends the load.
            num_ModbusID.Value = vcount.iModbusAddress;
            // Only a positive line number is resolved to a port. Line 0 keeps the stored port.
            if (vcount.ComLineNumber > 0)
            {
                // GetPortFromComLine turns the stored line number into the port text of that line
                // in localvars. The result is stored on the copy in localvars.
                var comPort = vcount.GetPortFromComLine(localvars);
                vcount.stComPort = comPort;
            }

            // Selects the stored line in the Modbus box if the rebuilt list has it.
            SelectModbusComLine(vcount);
        }

        private void LoadBlueVary()
        {
            // SearchBlueVary returns the slot index for the name, or a negative value when no
            // BlueVary has it.
            giSensor = BlueVary.SearchBlueVary(localvars, gstSensorname);

            if (giSensor < 0) return;
            var controller = localvars.gBlueVary[giSensor].Controller;
            comboBoxFermenter.Text = controller.stFermenter;

            txtMin.Text = controller.flMinimum.ToString();
            txtMax.Text = controller.flMaximum.ToString();
            txtUnit.Text = controller.stUnit;
            comboBoxFunction.Text = controller.Sensortype.ToString();
            textBoxName.Text = controller.stName;

            if (controller.ComLineNumber > 0)
            {
                var comPort = controller.GetPortFromComLine(localvars);
                controller.stPort = comPort;
            }

            // The stored interface decides the type text and which fields are filled. Any other
            // value leaves the type text blank, so RefreshView enables nothing for it.
            switch (controller.Interfacetype)
            {
                case BlueVaryInterface.BlueUart:
                    comboBoxInterfaceType.Text = "BlueVary RS232";
                    // An RS232 BlueVary selects its line in the RS232 box, the list that
                    // FillPortLists built for the type text just set.
                    SelectRS232ComLine(controller);
                    break;
                case BlueVaryInterface.ModbusRTU:
                    comboBoxInterfaceType.Text = "BlueVary RTU";
                    num_ModbusID.Value = controller.iModbusID;
                    SelectModbusComLine(controller);
                    break;
                case BlueVaryInterface.ModbusTCP:
                    comboBoxInterfaceType.Text = "BlueVary TCP";
                    num_ModbusID.Value = controller.iModbusID;
                    // A TCP BlueVary keeps its host name in stPort and its port number in iPort.
                    // That is why UpdateBlueVary writes txtServer into stPort.
                    txtServer.Text = controller.stPort;
                    txtPort.Text = controller.iPort.ToString();
                    break;
            }
        }

        private void LoadHamilton()
        {
            giSensor = Hamilton.FindSensor(localvars, gstSensorname);
            if (giSensor < 0) return;
            // Hamilton devices use one slot array for both the Modbus and the Bluetooth kind. Type
            // tells them apart.
            var hamilton = localvars.gHamilton[giSensor];
            comboBoxFermenter.Text = hamilton.stFermenter;
            comboBoxFunction.Text = hamilton.Sensortype.ToString();
            textBoxName.Text = hamilton.stName;

            // Unlike the other Load methods, this one never sets Min, Max or Unit. Those boxes
            // keep their defaults for a Hamilton.
            if (hamilton.ComLineNumber > 0)
                hamilton.stComPort = hamilton.GetPortFromComLine(localvars);


            switch (hamilton.Type)
            {
                case HamType.Modbus:
                    comboBoxInterfaceType.Text = "Hamilton";
                    num_ModbusID.Value = hamilton.iModbusAddress;
                    SelectModbusComLine(hamilton);
                    break;
                case HamType.Bluetooth:
                    comboBoxInterfaceType.Text = "Hamilton Bluetooth";
                    // "X" gives upper-case hex without a prefix. UpdateHamilton reads this text
                    // back with base 16.
                    gstRFid = hamilton.lrfAddress.ToString("X");
                    // For a Bluetooth device the RF module id is kept in the same field as the
                    // Modbus address.
                    giRfModId = hamilton.iModbusAddress;
                    SelectBluetoothComLine(hamilton);
                    break;
            }
        }

        private void LoadSingleSensor()
        {
            // The slot array is searched by name up to NO_OF_BLUESINGLE entries.
            giSensor =
                SingleSensor.SearchEinzelSensor(localvars.gSinglesensor, localvars.NO_OF_BLUESINGLE,
                    gstSensorname);

            if (giSensor < 0) return;
            var sensor = localvars.gSinglesensor[giSensor];
            comboBoxFermenter.Text = sensor.stFermenter;

            txtMin.Text = sensor.flMinimum.ToString();
            txtMax.Text = sensor.flMaximum.ToString();
            txtUnit.Text = sensor.stUnit;
            comboBoxFunction.Text = sensor.Sensortype.ToString();
            textBoxName.Text = sensor.stName;

            if (sensor.ComLineNumber > 0)
            {
                var comPort = sensor.GetPortFromComLine(localvars);
                sensor.stPort = comPort;
            }

            // Same lookup as for BlueInOne. An unknown port leaves the interface type blank.
            var index = InterfaceProperty.SearchInterface(localvars.gComInterface,
                localvars.NO_OF_INTERFACES, sensor.stPort);

            if (index < 0)
                return;

            // The interface type found here also picks the line list below, so a BACCom sensor is
            // shown among BACCom lines and a serial one among serial lines.
            var intType = localvars.gComInterface[index].Config.iIntType;

            switch (intType)
            {
                case InterfaceType.EvteRex:
                    comboBoxInterfaceType.Text = "Single Sensor";
                    break;
                case InterfaceType.BACCom:
                    comboBoxInterfaceType.Text = "Single Sensor via BACCom";
                    // Only the BACCom kind uses a preferred sensor ID. A plain serial single
                    // sensor leaves txtID as it was.
                    txtID.Text = sensor.iPrefSensorID.ToString();
                    break;
            }

            textBoxName.Text = sensor.stName;


            // The RS232 box is rebuilt for the found interface type. FillPortLists chose its list
            // from the combo box text before that text was set.
            rs232Lines = GetComLinesByInterface(intType);
            UpdateComboboxWithDictionary(rs232Lines, RS232SerialInterfaceBox);
            SelectRS232ComLine(sensor);
        }

        private void LoadScale()
        {
            // Scale is written with its namespace, which keeps the device class apart from any
            // other Scale name in scope.
            giSensor = VeldaDor.Scale.FindScale(localvars, gstSensorname);

            if (giSensor < 0) return;
            var scale = localvars.gScale[giSensor];

            comboBoxFermenter.Text = scale.stFermenter;

            txtMin.Text = scale.flMinimum.ToString();
            txtMax.Text = scale.flMaximum.ToString();
            txtUnit.Text = scale.stUnit;
            comboBoxFunction.Text = scale.Sensortype.ToString();
            textBoxName.Text = scale.stName;


            comboBoxInterfaceType.Text = "Scale";
            // The stored model text has to equal one of the items SetComboTypeRS232 put in the
            // box, because a DropDownList selects only an existing item.
            comboBoxTypeRs232.Text = scale.ScaleType;

            if (scale.ComLineNumber > 0)
            {
                var comPort = scale.GetPortFromComLine(localvars);
                scale.stComport = comPort;
            }

            // The scale's line is looked up in the RS232 box, which FillPortLists filled with
            // Scale lines when the type text was set.
            SelectRS232ComLine(scale);
        }

        private void LoadSierra()
        {
            giSensor = Sierra.FindSierra(localvars, gstSensorname);
            if (giSensor < 0) return;
            var sierra = localvars.gSierra[giSensor];

            // This class uses plain property names (Fermenter, MinValue, Name) where the other
            // sensor classes use the st and fl prefixes.
            comboBoxFermenter.Text = sierra.Fermenter;

            txtMin.Text = sierra.MinValue.ToString();
            txtMax.Text = sierra.MaxValue.ToString();
            txtUnit.Text = sierra.Unit;
            comboBoxFunction.Text = sierra.SensorType.ToString();
            textBoxName.Text = sierra.Name;

            comboBoxInterfaceType.Text = "Sierra Smart Trak RS232";

            if (sierra.ComLineNumber > 0)
                sierra.ComPort = sierra.GetPortFromComLine(localvars);

            // The line is searched in the RS232 list, which holds the serial lines that
            // FillPortLists picked for this type.
            SelectRS232ComLine(sierra);
        }

        private void LoadRegloIcc()
        {
            giSensor = Reglo_icc.SearchReglo(localvars, gstSensorname);

            if (giSensor < 0) return;

            var reglo = localvars.gReglo[giSensor];

            // No fermenter is read here, and UpdateRegloIcc writes none. comboBoxFermenter
            // therefore starts blank, and the shared check asks for one before saving.
            txtMin.Text = reglo.flMinimum.ToString();
            txtMax.Text = reglo.flMaximum.ToString();
            txtUnit.Text = reglo.stUnit;
            comboBoxFunction.Text = reglo.Sensortype.ToString();

            // The RS232 list is filled with Reglo lines when this text is set, before
            // SelectRS232ComLine reads rs232Lines.
            comboBoxInterfaceType.Text = "Reglo ICC";
            textBoxName.Text = reglo.stName;

            if (reglo.ComLineNumber > 0)
                reglo.stPort = reglo.GetPortFromComLine(localvars);

            SelectRS232ComLine(reglo);
        }

        private void LoadCounter()
        {
            // SearchCounter comes from the static import of Counterbox and searches NO_OF_COUNTERS
            // slots by name.
            giSensor = SearchCounter(localvars.gCounterbox, localvars.NO_OF_COUNTERS, gstSensorname);
            if (giSensor < 0) return;

            // The type text is set before the box kind below. Setting it fills the RS232 type box
            // with the two counterbox kinds, so the kind text can find its item.
            comboBoxInterfaceType.Text = "Counterbox";

            var counter = localvars.gCounterbox[giSensor];

            txtMin.Text = counter.flMinimum.ToString();
            txtMax.Text = counter.flMaximum.ToString();
            txtUnit.Text = counter.stUnit;
            comboBoxFunction.Text = counter.Sensortype.ToString();
            textBoxName.Text = counter.stName;
            // The counter's bus ID is shown in txtID. AnalyzeSensorErrors requires a number there
            // for the BACCom kind.
            txtID.Text = counter.iID.ToString();

            // EvteRex is the default. A Boxtype that matches neither branch keeps the plain RS232
            // line list and leaves the kind box blank.
            var interfaceType = InterfaceType.EvteRex;

            if (counter.Boxtype == Counterbox.Counterboxtype.BACCOM_CB)
            {
                comboBoxTypeRs232.Text = "BACCom CB";
                interfaceType = InterfaceType.BACCom;
            }
            else if (counter.Boxtype == Counterbox.Counterboxtype.Counterbox)
            {
                comboBoxTypeRs232.Text = "Counterbox";
            }

            // BACCom counterboxes use BACCom lines, direct ones RS232 lines. The list is rebuilt
            // before the stored line is selected.
            rs232Lines = GetComLinesByInterface(interfaceType);
            UpdateComboboxWithDictionary(rs232Lines, RS232SerialInterfaceBox);
            SelectRS232ComLine(counter);
        }

        private void LoadForeignSensor()
        {
            // The foreign sensor slots are searched by name up to NO_OF_FREMDSENSOREN entries.
            giSensor =
                SearchFremdSensor(localvars.gFremdsensor, localvars.NO_OF_FREMDSENSOREN, gstSensorname);

            if (giSensor < 0) return;

            var fremdsensor = localvars.gFremdsensor[giSensor];
            // stID is shown in the serial-number box. UpdateForeignSensor writes txtSerial back
            // into stID.
            txtSerial.Text = fremdsensor.stID;
            comboBoxFermenter.Text = fremdsensor.stFermenter;

            txtMin.Text = fremdsensor.flMinimum.ToString();
            txtMax.Text = fremdsensor.flMaximum.ToString();
            txtUnit.Text = fremdsensor.stUnit;
            comboBoxFunction.Text = fremdsensor.Sensortype.ToString();
            // The enum's ToString text has to match one of the byte-order items in the designer
            // for the DropDownList to select it.
            comboBoxDataOrderModbus.Text = fremdsensor.DataOrder.ToString();

            // Sources are stored as "sensor.value". Any other number of parts leaves both combo
            // boxes untouched.
            var splt = fremdsensor.stOutSource.Split('.');
            if (splt.Length == 2)
            {
                comboBoxSensorStirrer.Text = splt[0];
                comboBoxValueStirrer.Text = splt[1];
            }

            textBoxName.Text = fremdsensor.stName;
            txtValue.Text = fremdsensor.dfOutValue.ToString();
            checkBoxInputRegisterModbus.Checked = fremdsensor.bInputregister;
            // ToString gives the enum name. It must equal "Fixed", "Sensor" or "SingleWrite" to be
            // selected.
            comboBoxOutTypeStirrer.Text = fremdsensor.OutputType.ToString();
            checkBoxIsWritableStirrer.Checked = fremdsensor.bWriteable;

            if (fremdsensor.ComLineNumber > 0)
            {
                var comPort = fremdsensor.GetPortFromComLine(localvars);
                fremdsensor.stPort = comPort;
            }

            // The foreign kind chooses the type text. Only the Modbus kinds fill the ID, register
            // and data type. The TCP kind fills server and port instead of a line.
            switch (fremdsensor.Sensortyp)
            {
                case ForeignType.Modbus:
                    comboBoxInterfaceType.Text = "Different Sensor via Modbus RTU";
                    num_ModbusID.Value = fremdsensor.iModbusAddress;
                    numRegister.Value = fremdsensor.iModbusRegister;
                    comboBoxDataTypeModbus.Text = fremdsensor.Datentyp.ToString();
                    // Only the RTU kind selects a Modbus line. TCP and OPC devices leave the line
                    // box as FillPortLists left it.
                    SelectModbusComLine(fremdsensor);
                    break;
                case ForeignType.ModbusTCP:
                    comboBoxInterfaceType.Text = "Different Sensor via Modbus TCP";
                    txtServer.Text = fremdsensor.stMachine;
                    num_ModbusID.Value = fremdsensor.iModbusAddress;
                    txtPort.Text = fremdsensor.iPort.ToString();
                    numRegister.Value = fremdsensor.iModbusRegister;
                    comboBoxDataTypeModbus.Text = fremdsensor.Datentyp.ToString();
                    break;
                case ForeignType.OPC:
                    comboBoxInterfaceType.Text = "Different Sensor via OPC";
                    break;
            }
        }

        private void LoadKryo()
        {
            // SearchKryo returns the slot index for the name, or a negative value when it is not
            // found.
            giSensor = Kryostat.SearchKryo(localvars, gstSensorname);

            if (giSensor < 0) return;

            var kryo = localvars.gKryo[giSensor];
            comboBoxFermenter.Text = kryo.stFermenter;
            comboBoxInterfaceType.Text = "Kryo";
            textBoxName.Text = kryo.stName;
            comboBoxFunction.Text = localvars.gKryo[giSensor].Sensortype.ToString();

            // The stored source is split at dots. A source without a dot, for example a fixed
            // output, gives one part and leaves both source boxes as they were.
            var splt = kryo.stSource.Split('.');

            if (splt.Length == 2)
            {
                comboBoxSensorStirrer.Text = splt[0];
                comboBoxValueStirrer.Text = splt[1];
            }

            // The protocol name has to match one of the four Kryo type items for the box to show
            // it.
            comboBoxTypeKryo.Text = kryo.Protocol.ToString();
            checkBoxIsWritableStirrer.Checked = kryo.bWriteable;
            comboBoxOutTypeStirrer.Text = kryo.OutputType.ToString();
            txtValue.Text = kryo.dfOutValue.ToString();
            // The IP box is filled from stPort before a line number replaces stPort with the
            // resolved serial port.
            txtKryoIP.Text = kryo.stPort;

            if (kryo.ComLineNumber > 0)
            {
                var comPort = kryo.GetPortFromComLine(localvars);
                kryo.stPort = comPort;
            }
            // The Kryo line is selected even for an Ethernet Kryo. A number not in kryoLines falls
            // back to value 0.
            SelectKryoComLine(kryo);

            // The Ethernet box is only ever ticked here, never cleared, because it starts unticked
            // on each new dialog.
            if (kryo.Porttype == Kryostat.Porttype_t.TCP_IP)
                checkBoxEthernetKryo.Checked = true;
        }

        private void LoadSoftsensor()
        {
            giSensor =
                SearchSensor(localvars.gSoftsensor, localvars.NO_OF_SOFTSENSOREN, gstSensorname);

            if (giSensor < 0) return;

            // The type text is set before the plugin box below is filled, because the type change
            // does not touch the plugin list.
            comboBoxInterfaceType.Text = "Softsensor";
            textBoxName.Text = localvars.gSoftsensor[giSensor].stName;
            comboBoxFermenter.Text = localvars.gSoftsensor[giSensor].stFermenter;

            txtMin.Text = localvars.gSoftsensor[giSensor].flMinimum.ToString();
            txtMax.Text = localvars.gSoftsensor[giSensor].flMaximum.ToString();
            txtUnit.Text = localvars.gSoftsensor[giSensor].stUnit;
            comboBoxFunction.Text = localvars.gSoftsensor[giSensor].Sensortype.ToString();

            // Each plugin is asked for its type name through a temporary Softsensor, which is
            // disposed whether or not the plugin matched.
            foreach (var plugin in gPlugins)
            {
                var cSensor = new Softsensor();
                // Plugins are matched by file name only. The file name of AssemblyPath is
                // compared with stPlugin.
                if (Path.GetFileName(plugin.AssemblyPath) == localvars.gSoftsensor[giSensor].stPlugin)
                {
                    plugin.Instance.GetSensorinfo(ref cSensor);
                    comboBoxPluginSoftsensor.Text = cSensor.stType;
                }

                cSensor.Dispose();
            }
        }

        private void LoadTrace()
        {
            // Trace is the alias for VeldaDor.Trace declared at the top of the file, so it does
            // not clash with System.Diagnostics.Trace.
            giSensor =
                Trace.SearchTrace(localvars, gstSensorname);


            if (giSensor < 0) return;

            comboBoxInterfaceType.Text = "Trace";
            textBoxName.Text = localvars.gTrace[giSensor].stName;
            txtTraceip.Text = localvars.gTrace[giSensor].stIP;
            // The port is shown as text. The check reads it back with int.TryParse, and
            // UpdateTrace with int.Parse.
            txtTracePort.Text = localvars.gTrace[giSensor].iPort.ToString();
            comboBoxFermenter.Text = localvars.gTrace[giSensor].stFermenter;
            // Tracetype's ToString has to equal "Multifeed", "Multitrace" or "Sensor" to select an
            // item.
            comboBoxTypeTrace.Text = localvars.gTrace[giSensor].Tracetype.ToString();

            txtMin.Text = localvars.gTrace[giSensor].flMinimum.ToString();
            txtMax.Text = localvars.gTrace[giSensor].flMaximum.ToString();
            txtUnit.Text = localvars.gTrace[giSensor].stUnit;
            comboBoxFunction.Text = localvars.gTrace[giSensor].Sensortype.ToString();
        }

        private void LoadStirrer()
        {
            giSensor =
                Stirrer.FindStirrer(localvars, gstSensorname);

            if (giSensor < 0) return;

            var stirrer = localvars.gStirrer[giSensor];
            textBoxName.Text = stirrer.stName;
            // numAddStirr accepts 1..255. A stored address outside that range throws, and
            // ConfigLoad's catch ends the load.
            numAddStirr.Value = stirrer.iAddress;
            checkBoxIsWritableStirrer.Checked = stirrer.bWriteable;
            comboBoxOutTypeStirrer.Text = stirrer.SourceType.ToString();
            txtValue.Text = stirrer.flSetpoint.ToString();
            comboBoxFermenter.Text = stirrer.stFermenter;

            txtMin.Text = stirrer.flMinimum.ToString();
            txtMax.Text = stirrer.flMaximum.ToString();
            txtUnit.Text = stirrer.stUnit;
            comboBoxFunction.Text = stirrer.Sensortype.ToString();
            checkBoxAlternatingStirrer.Checked = stirrer.bAlternating;

            // Stirrer sources use the same "sensor.value" layout as Kryo and foreign sources, so
            // the same two-part split fills the source boxes.
            var splt = stirrer.stSource.Split('.');

            if (splt.Length == 2)
            {
                comboBoxSensorStirrer.Text = splt[0];
                comboBoxValueStirrer.Text = splt[1];
            }

            // Only the two known products set a type text. Any other Product leaves the type blank
            // and no stirrer controls enabled.
            if (stirrer.Product == Stirrertype.CAT)
                comboBoxInterfaceType.Text = "CAT Stirrer";
            if (stirrer.Product == Stirrertype.Nanotec)
                comboBoxInterfaceType.Text = "Nanotec Stirrer";

            if (stirrer.ComLineNumber > 0)
            {
                var comPort = stirrer.GetPortFromComLine(localvars);
                stirrer.stComport = comPort;
            }

            // The stirrer's line is selected in the stirrer box, which FillPortLists filled with
            // stirrer lines before the type text was set.
            SelectStirrerComLine(stirrer);
        }

        private void LoadBlueInOne()
        {
            // SearchBlueInOne comes from the static import of BlueInOne and searches
            // NO_OF_BLUEINONE slots by name.
            giSensor =
                SearchBlueInOne(localvars.gBlueInOne, localvars.NO_OF_BLUEINONE, gstSensorname);

            if (giSensor < 0) return;

            // Preferences holds the fields this dialog edits. UpdateBlueInOne writes the same
            // object's fields back.
            var blueInOne = localvars.gBlueInOne[giSensor].Preferences;
            comboBoxFermenter.Text = blueInOne.stFermenter;

            txtMin.Text = blueInOne.flMinimum.ToString();
            txtMax.Text = blueInOne.flMaximum.ToString();
            txtUnit.Text = blueInOne.stUnit;
            comboBoxFunction.Text = blueInOne.Sensortype.ToString();
            textBoxName.Text = blueInOne.stName;

            // Unlike the other Load methods, a line number of 0 is resolved to a port here as
            // well.
            if (blueInOne.ComLineNumber >= 0)
            {
                var comPort = blueInOne.GetPortFromComLine(localvars);
                blueInOne.stPort = comPort;
            }

            // The interface kind is taken from the interface that owns the resolved port. If no
            // interface owns it, loading stops with only the shared fields filled.
            var index = InterfaceProperty.SearchInterface(localvars.gComInterface,
                localvars.NO_OF_INTERFACES, blueInOne.stPort);

            if (index < 0)
                return;

            var intType = localvars.gComInterface[index].Config.iIntType;

            // Each interface type sets its text and fills only its own fields. The RS232 and
            // BACCom kinds rebuild the RS232 list for that type before selecting the line.
            switch (intType)
            {
                case InterfaceType.EvteRex:
                    comboBoxInterfaceType.Text = "BlueInOne via RS232";
                    rs232Lines = GetComLinesByInterface(InterfaceType.EvteRex);
                    UpdateComboboxWithDictionary(rs232Lines, RS232SerialInterfaceBox);
                    SelectRS232ComLine(blueInOne);
                    break;
                case InterfaceType.Modbus:
                    comboBoxInterfaceType.Text = "BlueInOne via Modbus";
                    // The Modbus ID is set only for the Modbus kind. The serial kinds do not use
                    // one.
                    num_ModbusID.Value = blueInOne.iModbusID;
                    SelectModbusComLine(blueInOne);
                    break;
                case InterfaceType.BACCom:
                    comboBoxInterfaceType.Text = "BlueInOne via BACCom";
                    rs232Lines = GetComLinesByInterface(InterfaceType.BACCom);
                    UpdateComboboxWithDictionary(rs232Lines, RS232SerialInterfaceBox);
                    SelectRS232ComLine(blueInOne);
                    break;
            }
        }

        /// <summary>
        /// Loads plugins from the Plugins folder under the application folder into the static
        /// gPlugins array. On failure the user is told, and gPlugins keeps its earlier value.
        /// </summary>
        private void LoadPlugins()
        {
            try
            {
                // BaseDirectory normally ends with a path separator, so the plain concatenation
                // below gives the Plugins folder inside the application folder.
                var currentPath = AppDomain.CurrentDomain.BaseDirectory;
                var pluginPath = currentPath + "Plugins";
                Log.Information("Loading Plugins from: " + pluginPath);
                // FindPlugins receives localvars by ref and fills the shared PluginCollection,
                // which is then copied into the array.
                PluginInterface.Global.Plugins.FindPlugins(pluginPath, ref localvars);
                var iCount = PluginInterface.Global.Plugins.PluginCollection.Count;
                // The array is sized to the collection and then filled with a running index, so it
                // holds exactly the plugins found in this call.
                gPlugins = new AvailablePlugin[iCount];
                iCount = 0;
                foreach (AvailablePlugin plugin in PluginInterface.Global.Plugins.PluginCollection)
                {
                    gPlugins[iCount] = plugin;
                    iCount++;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error loading Plugins");
                Log.Warning("Error loading Plugins", ex);
            }
        }

        /// <summary>
        /// Selects the device's stored line if the list has it. Otherwise it selects value 0. The
        /// other Select methods follow the same rule for their own list.
        /// </summary>
        private void SelectModbusComLine(IComLine comLineDevice)
        {
            // ContainsKey checks the dictionary that is bound to the box. Selecting by
            // SelectedValue then finds the item whose Key is that line number.
            if (modbusLines.ContainsKey(comLineDevice.ComLineNumber))
            {
                ModbusSerialInterfaceBox.SelectedValue = comLineDevice.ComLineNumber;
            }
            else
            {
                ModbusSerialInterfaceBox.SelectedValue = 0;
            }
        }

        /// <summary>
        /// Same rule as the Modbus version, for the RS232 box and rs232Lines. The list must already
        /// be built for the type being loaded.
        /// </summary>
        private void SelectRS232ComLine(IComLine comLineDevice)
        {
            if (rs232Lines.ContainsKey(comLineDevice.ComLineNumber))
            {
                RS232SerialInterfaceBox.SelectedValue = comLineDevice.ComLineNumber;
            }
            else
            {
                RS232SerialInterfaceBox.SelectedValue = 0;
            }
        }

        /// <summary>
        /// Same rule, for the Kryo box and kryoLines.
        /// </summary>
        private void SelectKryoComLine(IComLine comLineDevice)
        {
            if (kryoLines.ContainsKey(comLineDevice.ComLineNumber))
            {
                KryoSerialInterfaceBox.SelectedValue = comLineDevice.ComLineNumber;
            }
            else
            {
                KryoSerialInterfaceBox.SelectedValue = 0;
            }
        }

        /// <summary>
        /// Same rule, for the stirrer box and stirrerLines.
        /// </summary>
        private void SelectStirrerComLine(IComLine comLineDevice)
        {
            if (stirrerLines.ContainsKey(comLineDevice.ComLineNumber))
            {
                StirrerSerialInterfaceBox.SelectedValue = comLineDevice.ComLineNumber;
            }
            else
            {
                StirrerSerialInterfaceBox.SelectedValue = 0;
            }
        }

        /// <summary>
        /// Same rule, for the Bluetooth box and bluetoothLines. It is used only by LoadHamilton for
        /// the Bluetooth kind.
        /// </summary>
        private void SelectBluetoothComLine(IComLine comLineDevice)
        {
            if (bluetoothLines.ContainsKey(comLineDevice.ComLineNumber))
            {
                BluetoothSerialInterfaceBox.SelectedValue = comLineDevice.ComLineNumber;
            }
            else
            {
                BluetoothSerialInterfaceBox.SelectedValue = 0;
            }
        }

        /// <summary>
        /// This runs for the Save button and for Ctrl+S through PerformClick. Validation, writing,
        /// waiting and closing happen in that order within one click.
        /// </summary>
        private void ButtonSaveClick(object? sender, EventArgs? e)
        {
            try
            {
                // Both checks run and their messages are joined, so the user sees every problem in
                // one box. The form saves only when the combined text is blank.
                var errorMessage = AnalyzeGUIforInputErrors();
                errorMessage = AnalyzeSensorErrors(errorMessage);
                if (string.IsNullOrWhiteSpace(errorMessage))
                {
                    // UpdateSensors can throw ArgumentException from CreateNewLine when the user
                    // declines a new line. The catch below shows that message and leaves the
                    // dialog open.
                    UpdateSensors();
                    // The name box is locked once the writes have run, so it cannot be changed
                    // while the wait form is shown.
                    textBoxName.Enabled = false;
                    // The wait form is shown for the configured Timeout after the pipe writes. The
                    // dialog closes only after it returns.
                    waitForm.ShowDialog(timeout);
                    // The dialog closes even when an Update method showed its own error or
                    // returned early, because those paths do not throw.
                    Close();
                }
                else
                {
                    // Every collected message is shown in one box, and the dialog stays open for
                    // corrections.
                    MessageBox.Show(errorMessage);
                }
            }
            catch (ArgumentException ae)
            {
                MessageBox.Show(ae.Message);
            }
            catch (Exception ex)
            {
                // Exceptions other than ArgumentException, for example an unknown type from
                // UpdateSensors or a failed parse, are shown with their message and logged. The
                // dialog stays open.
                MessageBox.Show("Error: " + ex.Message);
                Log.Information("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Checks the fields that every interface type shares. Returns all messages joined with
        /// CRLF, or an empty string.
        /// </summary>
        private string AnalyzeGUIforInputErrors()
        {
            try
            {
                // Each failed check appends its own line. The order of the checks below is the
                // order the user reads the messages in.
                var errorstring = string.Empty;
                // Only a truly empty name fails here. A name of only spaces passes this check and
                // is caught by the whitespace check below.
                if (textBoxName.Text == "")
                    errorstring += "please enter a valid name\r\n";
                // A DropDownList's Text is empty only while nothing has been chosen yet.
                if (comboBoxInterfaceType.Text == "")
                    errorstring += "please enter a valid Interface Type\r\n";
                // A BACCom counterbox is the only type allowed to have no fermenter.
                if (comboBoxFermenter.Text == "")
                    if (!(comboBoxInterfaceType.Text == "Counterbox" && comboBoxTypeRs232.Text == "BACCom CB"))
                        errorstring += "please select a Fermenter\r\n";
                // The function text is later turned into a sensor type by StringToSensortype in
                // every Update method.
                if (comboBoxFunction.Text == "")
                    errorstring += "please select Function\r\n";
                // No spaces or dots are allowed in the name. The name is later joined as
                // "sensor.value" in source strings such as stSource. It is also passed
                // space-separated on the OPC tool's command line.
                if (textBoxName.Text.Contains(' '))
                    errorstring += "no whitespaces allowed in name\r\n";
                if (textBoxName.Text.Contains('.'))
                    errorstring += "no dots allowed in name\r\n";
                // Only these checks parse Min and Max. The Update methods later call
                // Convert.ToSingle on the same text without a guard. TryParse here uses the
                // current culture, as Convert.ToSingle does.
                if (!double.TryParse(txtMax.Text, out _))
                    errorstring += "please enter a valid maximum value\r\n";
                if (!double.TryParse(txtMin.Text, out _))
                    errorstring += "please enter a valid minimum value\r\n";

                // The form id tags this entry so checks from two open dialogs can be told apart in
                // the log.
                Log.Debug("Reading Data From : " + FormId);
                // The name must be unique only for a new sensor. When editing, the sensor's own
                // name is already in the lists.
                if (!InEditMode && CheckName(textBoxName.Text, localvars))
                    errorstring += "Sensorname already in use\r\n";
                // The licence is checked only when every other check has passed, and only for a
                // new sensor. An edit never re-checks it. A negative Item1 means the fermenter and
                // function pair is not licensed.
                if (string.IsNullOrEmpty(errorstring))
                {
                    if (!InEditMode)
                    {
                        if (VeldaDor.License.CheckSensorLicense(comboBoxFermenter.Text,
                                StringToSensortype(comboBoxFunction.Text), localvars,
                                "").Item1 < 0)
                            errorstring += "Sensor not covered by License\r\n";
                    }
                }

                // Both return paths give the same result. A non-empty string is returned as it is,
                // otherwise an empty one.
                if (!string.IsNullOrEmpty(errorstring)) return errorstring;

                return string.Empty;
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Per-type checks. For a new sensor this is also where giSensor gets a free slot index. -1
        /// means every slot of that kind is in use. The Update methods later write into that slot.
        /// In edit mode, giSensor stays as the Load method found it.
        /// </summary>
        private string AnalyzeSensorErrors(string stError)
        {
            // stError already holds the shared check's messages. Each case appends to it, and a
            // break ends that case's checks early.
            switch (comboBoxInterfaceType.Text)
            {
                case "BlueInOne via Modbus":
                    try
                    {
                        // For a new sensor the first free BlueInOne slot becomes giSensor here.
                        // UpdateBlueInOne later writes into that slot.
                        if (!InEditMode)
                            giSensor = GetFreeBlueInOne(localvars.gBlueInOne, localvars.NO_OF_BLUEINONE);

                        // -1 means no free slot for a new sensor, or a name not found when
                        // editing. Either way the collision checks are skipped.
                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }

                        // A Modbus address is unique per com line across all device kinds, not
                        // only within BlueInOne. Only the slot being edited is passed in, so it is
                        // excluded from its own kind's check and does not clash with itself.
                        stError += GetModbusComLineError();
                        stError += GetBlueInOneError(giSensor);
                        stError += GetForeignSensorError();
                        stError += GetHamiltonError();
                        stError += GetBlueVaryError();
                        stError += GetBlueVCountError();

                    }
                    catch (Exception ex)
                    {
                        // An exception is logged and not added to stError, so the returned text
                        // holds only the messages gathered before it.
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "BlueVary RTU":
                    try
                    {
                        // GetFreeBlueVary returns the first free BlueVary slot, or -1 when every
                        // slot is used.
                        if (!InEditMode)
                            giSensor = BlueVary.GetFreeBlueVary(localvars);

                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }

                        stError += GetModbusComLineError();

                        // Called without an argument, the BlueInOne check compares against every
                        // BlueInOne slot. Only the BlueVary check below excludes the slot being
                        // edited.
                        stError += GetBlueInOneError();

                        stError += GetForeignSensorError();

                        stError += GetHamiltonError();
                        stError += GetBlueVaryError(giSensor);
                        stError += GetBlueVCountError();
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "BlueVCount":
                    try
                    {
                        // A new BlueVCount takes the first free slot. The VCount collision check
                        // then excludes that slot, which is still empty.
                        if (!InEditMode)
                            giSensor = BlueVCount.FindFreeSensor(localvars);

                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }

                        stError += GetModbusComLineError();

                        stError += GetBlueInOneError();

                        stError += GetForeignSensorError();

                        stError += GetHamiltonError();

                        stError += GetBlueVaryError();

                        stError += GetBlueVCountError(giSensor);
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Hamilton":
                    try
                    {
                        // A Modbus Hamilton shares the address rules of the other Modbus kinds.
                        // Only GetHamiltonError gets the slot to exclude.
                        if (!InEditMode)
                            giSensor = Hamilton.FindFreeSensor(localvars);

                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }

                        stError += GetModbusComLineError();

                        stError += GetBlueInOneError();

                        stError += GetForeignSensorError();

                        stError += GetHamiltonError(giSensor);

                        stError += GetBlueVaryError();

                        stError += GetBlueVCountError();
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Hamilton Bluetooth":
                    try
                    {
                        // The Bluetooth kind also takes its slot from the Hamilton array, because
                        // both kinds are stored there.
                        if (!InEditMode)
                            giSensor = Hamilton.FindFreeSensor(localvars);

                        // The com port, slot, RF module id and RF id are checked in this order.
                        // The first missing item stops the checks, so only one message appears at
                        // a time.
                        if (BluetoothSerialInterfaceBox.Text == "")
                        {
                            stError += "please select Com-Port\r\n";
                            break;
                        }

                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }

                        // giRfModId and gstRFid are set to 0 and "" on load. They are filled from
                        // the sensor when editing, or by the Bluetooth selection dialog, which
                        // gets this form as its owner.
                        if (giRfModId == 0)
                        {
                            stError += "Please select Sensor\r\n";
                            break;
                        }

                        if (gstRFid == "")
                        {
                            stError += "Please select Sensor\r\n";
                            break;
                        }

                        // A negative Bluetooth line number is refused. The create entry passes
                        // this check, and UpdateHamilton stores its number unchanged.
                        stError += GetBluetoothComLineError();
                        stError += GetHamiltonError();
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "BlueInOne via RS232":
                    // For a new sensor this case only reserves the slot and stops. The slot-full
                    // and port checks below run only in edit mode. The same holds for BlueVary
                    // RS232 and Reglo ICC.
                    if (!InEditMode)
                    {
                        // The free slot found here is stored in giSensor for UpdateBlueInOne. A
                        // BlueInOne over RS232 has no Modbus address to clash.
                        giSensor = GetFreeBlueInOne(localvars.gBlueInOne, localvars.NO_OF_BLUEINONE);
                        break;
                    }

                    if (giSensor == -1)
                    {
                        stError += "All possible Sensors in use!\r\n";
                        break;
                    }

                    if (RS232SerialInterfaceBox.Text == "")
                        stError += "Please select serial port.\r\n";
                    break;
                case "BlueVary RS232":
                    if (!InEditMode)
                    {
                        // A new RS232 BlueVary only reserves its slot here and skips the port
                        // check.
                        giSensor = BlueVary.GetFreeBlueVary(localvars);
                        break;
                    }

                    if (giSensor == -1)
                    {
                        stError += "All possible Sensors in use!\r\n";
                        break;
                    }

                    if (RS232SerialInterfaceBox.Text == "")
                        stError += "Please select serial port.\r\n";
                    break;
                case "Reglo ICC":
                    try
                    {
                        // The else-if chain runs at most one of its checks. A new Reglo only gets
                        // its slot here, and an edited one is checked for a slot and then for a
                        // port.
                        if (!InEditMode)
                            giSensor = Reglo_icc.FindFreeReglo(localvars);
                        else if (giSensor == -1)
                            stError += "All possible Sensors in use!\r\n";
                        else if (RS232SerialInterfaceBox.Text == "")
                            stError += "Please select serial port.\r\n";
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Kryo":
                    try
                    {
                        // The Kryo case does not break on a full slot list. It keeps checking
                        // port, type and output, so every problem is reported together.
                        if (!InEditMode)
                            giSensor = GetFreeKryo(localvars.gKryo, localvars.NO_OF_KRYO);
                        if (giSensor == -1)
                            stError += "All possible Kryos in use!\r\n";
                        // A serial line is needed only when Ethernet is not ticked. The Ethernet
                        // path stores the IP text and no line.
                        if (KryoSerialInterfaceBox.Text == "" && !checkBoxEthernetKryo.Checked)
                            stError += "Please Select Serial Port\r\n";
                        // The protocol box must have a choice. UpdateKryo turns its text into
                        // Protocol with StringToProtocol.
                        if (comboBoxTypeKryo.Text == "")
                            stError += "Please Select Kryo Type\r\n";

                        if (checkBoxIsWritableStirrer.Checked)
                            if (comboBoxOutTypeStirrer.Text == "Sensor")
                            {
                                if (comboBoxSensorStirrer.Text == "")
                                    stError += "Please select a Sensor\r\n";
                                if (comboBoxValueStirrer.Text == "")
                                    stError += "Please select a Sensorvalue\r\n";
                            }
                            else
                            {
                                // A fixed output accepts any number, or the text NaN in any letter
                                // case. NaN is stored as float.NaN in UpdateKryo.
                                if (!double.TryParse(txtValue.Text, out _) && txtValue.Text.ToUpper() != "NAN")
                                    stError += "Please enter a valid Output value\r\n";
                            }
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "BlueInOne via BACCom":
                    if (!InEditMode)
                        giSensor = GetFreeBlueInOne(localvars.gBlueInOne, localvars.NO_OF_BLUEINONE);

                    if (giSensor == -1)
                    {
                        stError += "All possible Sensors in use!\r\n";
                        break;
                    }

                    if (RS232SerialInterfaceBox.Text == "")
                        stError += "please select Com-Port\r\n";
                    break;
                case "Counterbox":
                {
                    // A full counter list is reported, but the checks go on so the ID and port
                    // messages can be added too.
                    if (!InEditMode)
                        giSensor = GetFreeCounter(localvars.gCounterbox, localvars.NO_OF_COUNTERS);
                    if (giSensor == -1)
                    {
                        stError += "All possible BACComs in use!\r\n";
                    }

                    // A BACCom counterbox needs a numeric ID in txtID, usually filled by the
                    // select dialog. A direct counterbox does not use the ID.
                    if (!int.TryParse(txtID.Text, out _) && comboBoxTypeRs232.Text == "BACCom CB")
                    {
                        stError += "No Counterbox selected!\r\n";
                        break;
                    }

                    if (RS232SerialInterfaceBox.Text == "")
                        stError += "please select Com-Port\r\n";
                    break;
                }

                case "Single Sensor":
                    try
                    {
                        // Both single-sensor kinds draw from the same slot array of
                        // NO_OF_BLUESINGLE entries.
                        if (!InEditMode)
                            giSensor = SingleSensor.GetFreeEinzelSensor(localvars.gSinglesensor,
                                localvars.NO_OF_BLUESINGLE);
                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }

                        if (RS232SerialInterfaceBox.Text == "")
                            stError += "please select Com-Port\r\n";
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;

                case "Scale":
                    if (!InEditMode)
                        giSensor = VeldaDor.Scale.FindFreeScale(localvars);
                    if (giSensor == -1)
                    {
                        stError += "All possible Sensors in use!\r\n";
                        break;
                    }

                    if (RS232SerialInterfaceBox.Text == "")
                        stError += "please select Com-Port\r\n";
                    break;
                case "Sierra Smart Trak RS232":
                    try
                    {
                        if (!InEditMode)
                            giSensor = Sierra.FindFreeSierra(localvars);
                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }

                        if (RS232SerialInterfaceBox.Text == "")
                            stError += "please select Com-Port\r\n";
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Single Sensor via BACCom":
                    try
                    {
                        if (!InEditMode)
                            giSensor = SingleSensor.GetFreeEinzelSensor(localvars.gSinglesensor,
                                localvars.NO_OF_BLUESINGLE);
                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                        }

                        // localId is filled only to test the text. UpdateSingleSensor parses txtID
                        // again with int.Parse.
                        var localId = -1;
                        if (!int.TryParse(txtID.Text, out localId))
                        {
                            stError += "Please enter a valid sensor-ID\r\n";
                            break;
                        }

                        if (RS232SerialInterfaceBox.Text == "")
                            stError += "please select Com-Port\r\n";
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Different Sensor via Modbus RTU":
                    try
                    {
                        // For a new sensor the Modbus line is checked here, and once more after
                        // the branches below. A slot-full error makes the else-if chain skip the
                        // Float data order and writeable output checks.
                        if (!InEditMode)
                        {
                            // The new slot is taken from the foreign-sensor array. Its address is
                            // checked against the other Modbus kinds, but not against other
                            // foreign sensors in this branch.
                            giSensor = GetFreeFremdSensor(localvars.gFremdsensor,
                                localvars.NO_OF_FREMDSENSOREN);

                            stError += GetModbusComLineError();

                            stError += GetBlueInOneError();

                            stError += GetHamiltonError();

                            stError += GetBlueVaryError();

                            stError += GetBlueVCountError();
                        }

                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                        }
                        else if (comboBoxDataTypeModbus.Text == "Float")
                        {
                            // StringToDataorder returns none for any text that is not a byte
                            // order, including an empty box. A Float register therefore needs an
                            // order picked.
                            if (StringToDataorder(comboBoxDataOrderModbus.Text) == Dataorder.none)
                                stError += "Please select the Data Order\r\n";
                        }
                        else if (checkBoxIsWritableStirrer.Checked)
                        {
                            if (comboBoxOutTypeStirrer.Text == "Sensor")
                            {
                                if (comboBoxSensorStirrer.Text == "")
                                    stError += "Please select a Sensor\r\n";
                                if (comboBoxValueStirrer.Text == "")
                                    stError += "Please select a Sensorvalue\r\n";
                            }
                            else
                            {
                                // int parses fail only on text that is neither a number in the
                                // current culture nor "NaN". For example "3,5" passes here in a
                                // culture that uses a decimal comma.
                                if (!double.TryParse(txtValue.Text, out _) && txtValue.Text.ToUpper() != "NAN")
                                    stError += "Please enter a valid Output value\r\n";
                            }
                        }

                        stError += GetModbusComLineError();
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Different Sensor via Modbus TCP":
                    try
                    {
                        // A TCP foreign sensor needs no com line, so no line or address collision
                        // check runs for it.
                        if (!InEditMode)
                            giSensor = GetFreeFremdSensor(localvars.gFremdsensor,
                                localvars.NO_OF_FREMDSENSOREN);
                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                        }

                        // Unlike the RTU case, the data order and output checks here run even when
                        // no slot is free.
                        if (comboBoxDataTypeModbus.Text == "Float")
                            if (StringToDataorder(comboBoxDataOrderModbus.Text) == Dataorder.none)
                                stError += "Please select the Data Order\r\n";

                        if (checkBoxIsWritableStirrer.Checked)
                            if (comboBoxOutTypeStirrer.Text == "Sensor")
                            {
                                if (comboBoxSensorStirrer.Text == "")
                                    stError += "Please select a Sensor\r\n";
                                if (comboBoxValueStirrer.Text == "")
                                    stError += "Please select a Sensorvalue\r\n";
                            }
                            else
                            {
                                if (!double.TryParse(txtValue.Text, out _) && txtValue.Text.ToUpper() != "NAN")
                                    stError += "Please enter a valid Output value\r\n";
                            }

                        // Only the format of the port is checked, by int.TryParse.
                        // UpdateForeignSensor uses Convert.ToInt32 and UpdateBlueVary uses
                        // Convert.ToUInt16 on the same text. A value such as 70000 passes here but
                        // overflows UInt16 in UpdateBlueVary.
                        int i;
                        if (!int.TryParse(txtPort.Text, out i))
                        {
                            stError += "Please enter a valid TCP Port\r\n";
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "BlueVary TCP":
                    try
                    {
                        // A new TCP BlueVary gets its slot here. Only the port text is checked,
                        // because the host is free text.
                        if (!InEditMode)
                            giSensor = BlueVary.GetFreeBlueVary(localvars);
                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                        }

                        int i;
                        if (!int.TryParse(txtPort.Text, out i))
                        {
                            stError += "Please enter a valid TCP Port\r\n";
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Different Sensor via OPC":
                    try
                    {
                        // OPC sensors use the foreign-sensor slots too. Their address data lives
                        // in the external OPC tool, so only the output settings are checked here.
                        if (!InEditMode)
                            giSensor = GetFreeFremdSensor(localvars.gFremdsensor,
                                localvars.NO_OF_FREMDSENSOREN);
                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }

                        if (checkBoxIsWritableStirrer.Checked)
                            if (comboBoxOutTypeStirrer.Text == "Sensor")
                            {
                                if (comboBoxSensorStirrer.Text == "")
                                    stError += "Please select a Sensor\r\n";
                                if (comboBoxValueStirrer.Text == "")
                                    stError += "Please select a Sensorvalue\r\n";
                            }
                            else
                            {
                                if (!double.TryParse(txtValue.Text, out _) && txtValue.Text.ToUpper() != "NAN")
                                    stError += "Please enter a valid Output value\r\n";
                            }
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Softsensor":
                    try
                    {
                        // A Softsensor slot can be created only through the plugin config window.
                        // Timer1_Tick sets edit mode once the plugin saves. Before that, saving is
                        // refused.
                        if (!InEditMode)
                        {
                            stError += "Please configure Softsensor first\r\n";
                            break;
                        }

                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "Trace":
                    try
                    {
                        // A full trace list is reported. The port and IP checks still run, and
                        // each stops the case at its first failure.
                        if (!InEditMode)
                            giSensor = Trace.FindFreeTrace(localvars);
                        if (giSensor == -1)
                        {
                            stError += "All possible Sensors in use!\r\n";
                        }

                        int i;
                        if (!int.TryParse(txtTracePort.Text, out i))
                        {
                            stError += "Please enter valid TCP Port\r\n";
                            break;
                        }

                        // Only an empty IP is refused. The text is stored in stIP without any
                        // format check.
                        if (txtTraceip.Text == "")
                        {
                            stError += "Please enter valid IP-Address\r\n";
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                case "CAT Stirrer":
                case "Nanotec Stirrer":
                    try
                    {
                        // Both stirrer products share one slot array and one set of checks.
                        // Product is set from the type text in UpdateStirrer.
                        if (!InEditMode)
                            giSensor = Stirrer.FindFreeStirrer(localvars);
                        if (giSensor == -1)
                            stError += "All possible stirrers in use!\r\n";

                        // The stirrer box text is empty only when its list is empty or nothing is
                        // selected.
                        if (StirrerSerialInterfaceBox.Text == "")
                            stError += "Please select valid serial Port\r\n";
                        if (checkBoxIsWritableStirrer.Checked)
                            if (comboBoxOutTypeStirrer.Text == "Sensor")
                            {
                                if (comboBoxSensorStirrer.Text == "")
                                    stError += "Please select a Sensor\r\n";
                                if (comboBoxValueStirrer.Text == "")
                                    stError += "Please select a Sensorvalue\r\n";
                            }
                            else
                            {
                                // Stirrer outputs accept whole numbers only. Kryo and foreign
                                // sensors accept decimals and NaN, but here "12.5" or "NaN" is
                                // rejected. UpdateStirrer still handles NaN if it is ever given.
                                int i;
                                if (!int.TryParse(txtValue.Text, out i))
                                    stError += "Please enter a valid Output value\r\n";
                            }
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }

                    break;
                // "Custom Modbus" also ends up here, because its settings are saved by the
                // separate WPF window.
                default:
                    // This message has no trailing CRLF, so any message appended after it would
                    // follow on the same line.
                    stError += "Unknown Interface type " + comboBoxInterfaceType.Text;
                    Log.Information("Unknown Interface type " + comboBoxInterfaceType.Text);
                    break;
            }

            return stError;
        }

        /// <summary>
        /// SelectedValue is the Key of the bound KeyValuePair, boxed as int. The cast throws if
        /// nothing is bound, for example when the combo box is empty.
        /// </summary>
        private string GetModbusComLineError()
        {
            // SelectedValue is the Key of the selected entry. A negative number is refused, while
            // the create entry's number passes here and is handled by
            // GetModbusComLineNumberOrCreate on save.
            if ((int)ModbusSerialInterfaceBox.SelectedValue < 0) return "please select Com Line\r\n";
            return string.Empty;
        }

        private string GetBluetoothComLineError()
        {
            // Same test as the Modbus version, for the Bluetooth box. It is used only for the
            // Bluetooth Hamilton check.
            if ((int)BluetoothSerialInterfaceBox.SelectedValue < 0) return "please select Com Line\r\n";
            return string.Empty;
        }

        /// <summary>
        /// The five collision checks share one rule. A slot clashes when it has the same com line
        /// and the same Modbus ID as the form, a non-empty name, and an index other than
        /// compareSensor. An empty name marks a free slot. The default of -1 matches no slot, so
        /// every slot of the other kinds is compared. The first clash found is returned.
        /// </summary>
        private string GetBlueVCountError(int compareSensor = -1)
        {
            for (var i = 0; i < localvars.NO_OF_VCOUNT; i++)
            {
                // num_ModbusID is limited to 1..247 in the designer, so Convert.ToInt16 cannot
                // overflow here.
                if (localvars.gVCount[i].ComLineNumber == GetModbusComLineNumber() && 
                    localvars.gVCount[i].iModbusAddress == Convert.ToInt16(num_ModbusID.Value)
                    && localvars.gVCount[i].stName != "" && compareSensor != i)
                    return "sensor address already in use by other BlueVCount\r\n";
            }

            return string.Empty;
        }

        private string GetBlueVaryError(int compareSensor = -1)
        {
            // Scans NO_OF_BLUEVARY slots, comparing the controller's line and Modbus ID with the
            // form.
            for (var i = 0; i < localvars.NO_OF_BLUEVARY; i++)
            {
                if (localvars.gBlueVary[i].Controller.ComLineNumber == GetModbusComLineNumber() &&
                    localvars.gBlueVary[i].Controller.iModbusID == Convert.ToInt16(num_ModbusID.Value)
                    && localvars.gBlueVary[i].Controller.stName != "" && compareSensor != i)
                    return "sensor address already in use by other BlueVary\r\n";
            }

            return string.Empty;
        }

        private string GetForeignSensorError(int compareSensor = -1)
        {
            // Scans NO_OF_FREMDSENSOREN slots. A TCP or OPC foreign sensor is compared by its
            // stored ComLineNumber like any other.
            for (var i = 0; i < localvars.NO_OF_FREMDSENSOREN; i++)
            {
                if (localvars.gFremdsensor[i].ComLineNumber == GetModbusComLineNumber() &&
                    localvars.gFremdsensor[i].iModbusAddress == Convert.ToInt16(num_ModbusID.Value)
                    && localvars.gFremdsensor[i].stName != "" && compareSensor != i)
                    return "sensor address already in use by other Foreign Sensor\r\n";
            }

            return string.Empty;
        }

        private string GetBlueInOneError(int compareSensor = -1)
        {
            for (var i = 0; i < localvars.NO_OF_BLUEINONE; i++)
            {
                // The line number is re-read from the combo box on every pass. Its value does not
                // change during the loop.
                var com = GetModbusComLineNumber();
                if (localvars.gBlueInOne[i].Preferences.ComLineNumber == com &&
                    localvars.gBlueInOne[i].Preferences.iModbusID == Convert.ToInt16(num_ModbusID.Value)
                    && localvars.gBlueInOne[i].Preferences.stName != "" && compareSensor != i)
                    return "sensor address already in use by other BlueInOne\r\n";
            }

            return string.Empty;
        }

        private string GetHamiltonError(int compareSensor = -1)
        {
            // Scans NO_OF_HAMILTON slots, Modbus and Bluetooth ones alike, since both keep their
            // number in iModbusAddress.
            for (var i = 0; i < localvars.NO_OF_HAMILTON; i++)
            {
                if (localvars.gHamilton[i].ComLineNumber == GetModbusComLineNumber() &&
                    localvars.gHamilton[i].iModbusAddress == Convert.ToInt16(num_ModbusID.Value)
                    && localvars.gHamilton[i].stName != "" && compareSensor != i)
                    return "sensor address already in use by other Hamilton\r\n";
            }

            return string.Empty;
        }

        /// <summary>
        /// Copies the form into the slot giSensor and sends it to the service. It relies on
        /// AnalyzeSensorErrors having set giSensor to a valid slot.
        /// </summary>
        private void UpdateSensors()
        {
            // The type text chooses the Update method. Every method relies on the matching
            // AnalyzeSensorErrors case having left a valid giSensor.
            switch (comboBoxInterfaceType.Text)
            {
                case "BlueInOne via Modbus":
                    UpdateBlueInOne(InterfaceType.Modbus);
                    break;
                case "BlueVary RTU":
                    UpdateBlueVary(BlueVaryInterface.ModbusRTU);
                    break;
                case "BlueVary TCP":
                    UpdateBlueVary(BlueVaryInterface.ModbusTCP);
                    break;
                case "BlueVCount":
                    UpdateBlueVCount();
                    break;
                case "Hamilton":
                    UpdateHamilton(HamType.Modbus);
                    break;
                case "Hamilton Bluetooth":
                    UpdateHamilton(HamType.Bluetooth);
                    break;
                case "BlueInOne via RS232":
                    UpdateBlueInOne(InterfaceType.EvteRex);
                    break;
                case "BlueVary RS232":
                    UpdateBlueVary(BlueVaryInterface.BlueUart);
                    break;
                case "BlueInOne via BACCom":
                    UpdateBlueInOne(InterfaceType.BACCom);
                    break;
                case "Reglo ICC":
                    UpdateRegloIcc();
                    break;
                case "Kryo":
                    UpdateKryo();
                    break;
                case "Single Sensor":
                    UpdateSingleSensor(false);
                    break;
                case "Scale":
                    UpdateScale();
                    break;
                case "Sierra Smart Trak RS232":
                    UpdateSierra();
                    break;
                case "Single Sensor via BACCom":
                    UpdateSingleSensor(true);
                    break;
                case "Counterbox":
                    UpdateCounterbox();
                    break;
                case "Different Sensor via Modbus RTU":
                    UpdateForeignSensor(ForeignType.Modbus);
                    break;
                case "Different Sensor via Modbus TCP":
                    UpdateForeignSensor(ForeignType.ModbusTCP);
                    break;
                case "Different Sensor via OPC":
                    UpdateForeignSensor(ForeignType.OPC);
                    break;
                case "Softsensor":
                    // A softsensor's plugin settings were already copied in by Timer1_Tick. Here
                    // only the fields shown in this dialog are written over them before sending.
                    localvars.gSoftsensor[giSensor].stName = textBoxName.Text;
                    localvars.gSoftsensor[giSensor].stFermenter = comboBoxFermenter.Text;
                    localvars.gSoftsensor[giSensor].stUnit = txtUnit.Text;
                    localvars.gSoftsensor[giSensor].flMinimum = Convert.ToSingle(txtMin.Text);
                    localvars.gSoftsensor[giSensor].flMaximum = Convert.ToSingle(txtMax.Text);
                    localvars.gSoftsensor[giSensor].Sensortype = StringToSensortype(comboBoxFunction.Text);
                    
                    try
                    {
                        // The pipe is opened per write and disposed straight away. UsedPipe is
                        // static and passed by ref, so every Config instance shares one handle.
                        using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                        {
                            np.WriteSoftsensor(giSensor, ref localvars);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Error writing Configuration");
                        Log.Warning("Error writing Configuration", ex);
                    }

                    break;
                case "Trace":
                    UpdateTrace();
                    break;
                case "CAT Stirrer":
                case "Nanotec Stirrer":
                    UpdateStirrer();
                    break;
                default:
                    // Only a type that AnalyzeSensorErrors accepted reaches here, so an unlisted
                    // text is treated as an error. The save handler's general catch shows it.
                    throw new InvalidOperationException("Unknown Interface type " + comboBoxInterfaceType.Text);
            }

            // Runs after every case, including when an Update method returned early because no
            // line was chosen or the pipe write failed. The update notice is therefore sent either
            // way.
            UpdatePipe();
        }


        /// <summary>
        /// Only RTU and RS232 need a com line. TCP stores the host in stPort and the number in
        /// iPort.
        /// </summary>
        private void UpdateBlueVary(BlueVaryInterface blueVaryInterface)
        {
            // Every field below is written on this controller object in the slot giSensor, and the
            // whole slot is then sent with WriteBlueVary.
            var controller = localvars.gBlueVary[giSensor].Controller;
            if (blueVaryInterface == BlueVaryInterface.ModbusRTU)
            {
                // When "Create New Line" is selected, this asks the user and may create and save a
                // Modbus line. It throws ArgumentException if the user declines. It returns before
                // anything is changed when no positive number comes back.
                var comLine = GetModbusComLineNumberOrCreate();
                if (comLine <= 0)
                {
                    MessageBox.Show("You need to select a Communication Line!");
                    return;
                }
                controller.ComLineNumber = comLine;
            }

            if (blueVaryInterface == BlueVaryInterface.ModbusTCP)
            {
                controller.stPort = txtServer.Text;
                // Convert.ToUInt16 parses the port text in the current culture and throws on a
                // number above 65535 or below 0.
                controller.iPort = Convert.ToUInt16(txtPort.Text);
            }

            // The else branch covers both RTU and TCP. They store the Modbus ID and set
            // TCPModState to SUCCESS. RS232 leaves the ID unchanged.
            if (blueVaryInterface == BlueVaryInterface.BlueUart)
            {
                var comLine = GetRS232ComLineNumberOrCreate(InterfaceType.EvteRex);
                if (comLine <= 0)
                {
                    MessageBox.Show("You need to select a Communication Line!");
                    return;
                }
                controller.ComLineNumber = comLine;
            }
            else
            {
                controller.iModbusID = Convert.ToUInt16(num_ModbusID.Value);
                // For the two Modbus kinds the state is reset to OK on each save, so the service
                // starts the controller without a stored error.
                controller.TCPModState = Result.OK;
            }

            // The interface kind is stored after the kind-specific fields, so one save moves a
            // controller between RS232, RTU and TCP.
            controller.Interfacetype = blueVaryInterface;
            controller.stName = textBoxName.Text;
            controller.stFermenter = comboBoxFermenter.Text;

            controller.flMinimum = Convert.ToSingle(txtMin.Text);
            controller.flMaximum = Convert.ToSingle(txtMax.Text);
            controller.Sensortype = StringToSensortype(comboBoxFunction.Text);
            
            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    // WriteBlueVary sends slot giSensor from localvars. The reset that follows
                    // uses the name just stored in the slot.
                    np.WriteBlueVary(giSensor, ref localvars);
                    // The sensor is reset by name after writing, so the service starts it with the
                    // new settings.
                    np.ResetSensor(textBoxName.Text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateBlueInOne(InterfaceType interfaceType)
        {
            // The Preferences of the slot giSensor collect all changes below before WriteBlueInOne
            // sends the slot.
            var controller = localvars.gBlueInOne[giSensor].Preferences;
            if (interfaceType == InterfaceType.Modbus)
            {
                var comLine = GetModbusComLineNumberOrCreate();
                if (comLine <= 0)
                {
                    MessageBox.Show("You need to select a Communication Line!");
                    return;
                }
                // A Modbus BlueInOne clears stPort. The port is then resolved from the com line,
                // as in LoadBlueInOne.
                controller.iModbusID = Convert.ToInt16(num_ModbusID.Value);
                controller.ComLineNumber = comLine;
                controller.stPort = string.Empty;
            }
            else
            {
                if (interfaceType == InterfaceType.BACCom)
                {
                    // int.Parse throws FormatException on a non-numeric ID. The BACCom BlueInOne
                    // check does not validate txtID. The save handler's general catch shows the
                    // error.
                    controller.iPrefID = int.Parse(txtID.Text);
                }
                // BACCom and plain RS232 both take their line from the RS232 box. interfaceType
                // decides which kind of line is created from the create entry.
                var comLine = GetRS232ComLineNumberOrCreate(interfaceType);
                if (comLine <= 0)
                {
                    MessageBox.Show("You need to select a Communication Line!");
                    return;
                }
                controller.ComLineNumber = comLine;
            }

            controller.stName = textBoxName.Text;
            // ModState is reset to OK on every save, as for BlueVary, so a previous error state is
            // not carried over.
            controller.ModState = BlueInOneModbusStates.OK;
            controller.stFermenter = comboBoxFermenter.Text;
            controller.stUnit = txtUnit.Text;
            controller.flMinimum = Convert.ToSingle(txtMin.Text);
            controller.flMaximum = Convert.ToSingle(txtMax.Text);
            controller.Sensortype = StringToSensortype(comboBoxFunction.Text);

            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    // The slot is written first and the sensor is then reset by its new name, so a
                    // renamed sensor restarts under that name.
                    np.WriteBlueInOne(giSensor, ref localvars);
                    np.ResetSensor(textBoxName.Text);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        /// <summary>
        /// Sends a general update notice after a sensor write. A false return is turned into an
        /// exception so that it gets the same message box and log entry as a pipe failure.
        /// </summary>
        private static void UpdatePipe()
        {
            // WriteUpdate is a static NewPipe call and does not use UsedPipe. It is sent once
            // after each save.
            try
            {
                if (!NewPipe.WriteUpdate())
                    throw new IOException("Communication error");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing configuration", ex);
            }
        }


        private void UpdateStirrer()
        {
            // The line is taken before any field is copied, so a declined or missing line leaves
            // the stirrer slot unchanged.
            var comLineNumber = GetStirrerComLineNumberOrCreate();
            if (comLineNumber <= 0)
            {
                MessageBox.Show("You need to select a Communication Line!");
                return;
            }

            var stirrer = localvars.gStirrer[giSensor];
            stirrer.Sensortype = StringToSensortype(comboBoxFunction.Text);
            stirrer.ComLineNumber = comLineNumber;
            stirrer.stName = textBoxName.Text;
            stirrer.stFermenter = comboBoxFermenter.Text;

            // bWriteable follows the box even when unticked. The output fields below are then left
            // as they were.
            stirrer.bWriteable = checkBoxIsWritableStirrer.Checked;

            stirrer.stUnit = txtUnit.Text;
            stirrer.flMinimum = Convert.ToSingle(txtMin.Text);
            stirrer.flMaximum = Convert.ToSingle(txtMax.Text);
            // stComport is cleared because the port now comes from ComLineNumber.
            stirrer.stComport = string.Empty;
            if (checkBoxIsWritableStirrer.Checked)
            {
                // The source type is stored first and then decides which one of setpoint or source
                // string is written.
                stirrer.SourceType = StringToOuttype(comboBoxOutTypeStirrer.Text);
                // The setpoint or source is written only for the selected output type. The other
                // field keeps its old value in the slot.
                if (stirrer.SourceType == Outtype.Fixed)
                {
                    if (txtValue.Text.ToUpper() == "NAN")
                        stirrer.flSetpoint = float.NaN;
                    else
                        stirrer.flSetpoint = Convert.ToSingle((txtValue.Text));
                }
                else if (stirrer.SourceType == Outtype.Sensor)
                    stirrer.stSource = comboBoxSensorStirrer.Text + "." + comboBoxValueStirrer.Text;
            }

            // numAddStirr ranges 1..255, which fits Int16.
            stirrer.iAddress = Convert.ToInt16(numAddStirr.Value);
            // The product is taken from the type text. A text other than these two leaves Product
            // and bAlternating as they were.
            if (comboBoxInterfaceType.Text == "Nanotec Stirrer")
            {
                stirrer.Product = Stirrertype.Nanotec;
                stirrer.bAlternating = checkBoxAlternatingStirrer.Checked;
            }
            else if (comboBoxInterfaceType.Text == "CAT Stirrer")
            {
                stirrer.Product = Stirrertype.CAT;
                // Only Nanotec stirrers may alternate. CAT is always saved with bAlternating
                // false.
                stirrer.bAlternating = false;
            }

            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    // Only the stirrer slot is sent here. The general update notice follows in
                    // UpdateSensors.
                    np.WriteStirrer(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateTrace()
        {
            // A blank or unknown trace type leaves Tracetype as it was.
            if (comboBoxTypeTrace.Text == "Sensor")
                localvars.gTrace[giSensor].Tracetype = Trace.Type.Sensor;
            if (comboBoxTypeTrace.Text == "Multifeed")
                localvars.gTrace[giSensor].Tracetype = Trace.Type.Multifeed;
            if (comboBoxTypeTrace.Text == "Multitrace")
                localvars.gTrace[giSensor].Tracetype = Trace.Type.Multitrace;

            localvars.gTrace[giSensor].stName = textBoxName.Text;
            localvars.gTrace[giSensor].stFermenter = comboBoxFermenter.Text;
            localvars.gTrace[giSensor].stIP = txtTraceip.Text;
            // int.Parse matches the int.TryParse check in AnalyzeSensorErrors, so it does not
            // throw on text that passed validation.
            localvars.gTrace[giSensor].iPort = int.Parse(txtTracePort.Text);
            localvars.gTrace[giSensor].stFermenter = comboBoxFermenter.Text;


            localvars.gTrace[giSensor].stUnit = txtUnit.Text;
            // Min and Max are parsed with Convert.ToSingle in the current culture, the same
            // culture AnalyzeGUIforInputErrors checked them in.
            localvars.gTrace[giSensor].flMinimum = Convert.ToSingle(txtMin.Text);
            localvars.gTrace[giSensor].flMaximum = Convert.ToSingle(txtMax.Text);
            localvars.gTrace[giSensor].Sensortype = StringToSensortype(comboBoxFunction.Text);
            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    // The trace slot is sent with all fields set above, including the IP and port
                    // that the check required.
                    np.WriteTrace(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateCounterbox()
        {
            // The line type defaults to RS232 and changes to BACCom only for the BACCom box kind.
            // It decides which kind of line is created if the create entry is selected.
            var type = InterfaceType.EvteRex;
            var counter = localvars.gCounterbox[giSensor];
            // A blank type leaves Boxtype unchanged and takes a line from the RS232 list.
            if (comboBoxTypeRs232.Text == "Counterbox")
                counter.Boxtype = Counterbox.Counterboxtype.Counterbox;
            else if (comboBoxTypeRs232.Text == "BACCom CB")
            {
                counter.Boxtype = Counterbox.Counterboxtype.BACCOM_CB;
                type = InterfaceType.BACCom;
            }

            var comLine = GetRS232ComLineNumberOrCreate(type);
            if (comLine <= 0)
            {
                MessageBox.Show("You need to select a Communication Line!");
                return;
            }

            // No fermenter is written for either box kind, and LoadCounter reads none. The bus ID
            // in txtID is not stored by this method either.
            counter.stName = textBoxName.Text;

            counter.stUnit = txtUnit.Text;
            counter.flMinimum = Convert.ToSingle(txtMin.Text);
            counter.flMaximum = Convert.ToSingle(txtMax.Text);
            counter.Sensortype = StringToSensortype(comboBoxFunction.Text);
            counter.ComLineNumber = comLine;
            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    // WriteCounterbox sends slot giSensor as changed above.
                    np.WriteCounterbox(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing configuration", ex);
            }
        }

        private void UpdateScale()
        {
            var scale = localvars.gScale[giSensor];
            // The line is looked up before any field changes. Scale lines come from the RS232 box,
            // filled with Scale lines for this type.
            var comLine = GetRS232ComLineNumberOrCreate(InterfaceType.Scale);
            if (comLine <= 0)
            {
                MessageBox.Show("You need to select a Communication Line!");
                return;
            }

            scale.ComLineNumber = comLine;
            scale.stName = textBoxName.Text;
            // The stored port text is cleared because the line number now names the port.
            // LoadScale resolves it again from the line.
            scale.stComport = string.Empty;

            scale.stFermenter = comboBoxFermenter.Text;

            scale.stUnit = txtUnit.Text;
            scale.flMinimum = Convert.ToSingle(txtMin.Text);
            scale.flMaximum = Convert.ToSingle(txtMax.Text);
            scale.Sensortype = StringToSensortype(comboBoxFunction.Text);
            // The model text from the RS232 type box is stored as it is. LoadScale selects it
            // again by the same text.
            scale.ScaleType = comboBoxTypeRs232.Text;

            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    np.WriteScale(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateSierra()
        {
            var sierra = localvars.gSierra[giSensor];

            // Sierra lines are plain RS232 lines, the same type FillPortLists lists for this
            // device.
            var comLine = GetRS232ComLineNumberOrCreate(InterfaceType.EvteRex);
            if (comLine <= 0)
            {
                MessageBox.Show("You need to select a Communication Line!");
                return;
            }

            // comLine is used rather than the combo box value. If a new line was just created,
            // comLine holds the new number and the combo box still shows the create entry.
            sierra.ComLineNumber = comLine;
            sierra.Name = textBoxName.Text;
            sierra.Fermenter = comboBoxFermenter.Text;

            sierra.Unit = txtUnit.Text;
            sierra.MinValue = Convert.ToSingle(txtMin.Text);
            sierra.MaxValue = Convert.ToSingle(txtMax.Text);
            sierra.SensorType = StringToSensortype(comboBoxFunction.Text);

            if (checkBoxIsWritableStirrer.Checked)
            {
                // An unticked writeable box leaves Writable, Outtype and Setpoint as they were in
                // the slot.
                sierra.Writable = true;
                sierra.Outtype = StringToOuttype(comboBoxOutTypeStirrer.Text);
                // Only the stepper-motor output type reads a setpoint. Text that does not parse
                // stores -1.
                if (sierra.Outtype == Outtype.SingleWrite)
                    if (!float.TryParse(txtValue.Text, out sierra.Setpoint))
                        sierra.Setpoint = -1;
            }

            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    np.WriteSierra(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing configuration", ex);
            }
        }

        private void UpdateKryo()
        {
            // Changes go to the slot giSensor, which the Kryo check set for a new Kryo or LoadKryo
            // found for an edited one.
            var kryo = localvars.gKryo[giSensor];

            // Ethernet Kryos keep the IP in stPort and leave ComLineNumber unchanged. Serial ones
            // clear stPort and use the line.
            if (checkBoxEthernetKryo.Checked)
            {
                kryo.stPort = txtKryoIP.Text;
                kryo.Porttype = Kryostat.Porttype_t.TCP_IP;
            }
            else
            {
                var comLine = GetKryoComLineNumberOrCreate();
                if (comLine <= 0)
                {
                    MessageBox.Show("You need to select a Communication Line!");
                    return;
                }

                kryo.stPort = string.Empty;
                kryo.ComLineNumber = comLine;
                kryo.Porttype = Kryostat.Porttype_t.UART;
            }

            kryo.stName = textBoxName.Text;
            // StringToProtocol turns the Kryo type text into the protocol enum that LoadKryo shows
            // again with ToString.
            kryo.Protocol = StringToProtocol(comboBoxTypeKryo.Text);
            kryo.bWriteable = checkBoxIsWritableStirrer.Checked;

            if (checkBoxIsWritableStirrer.Checked)
            {
                if (comboBoxOutTypeStirrer.Text == "Sensor")
                {
                    // The source is stored as "sensor.value". Both parts come from the source
                    // boxes, and the check required both to be filled.
                    kryo.stSource = comboBoxSensorStirrer.Text + "." + comboBoxValueStirrer.Text;
                }
                else if (comboBoxOutTypeStirrer.Text == "Fixed")
                {
                    if (txtValue.Text.ToUpper() == "NAN")
                        kryo.dfOutValue = float.NaN;
                    else
                        kryo.dfOutValue = Convert.ToSingle(txtValue.Text);
                }

                // The output type is set after the value branches, so "SingleWrite" stores the
                // type but neither a source nor a value.
                kryo.OutputType = StringToOuttype(comboBoxOutTypeStirrer.Text);
            }

            kryo.stFermenter = comboBoxFermenter.Text;
            kryo.stUnit = txtUnit.Text;
            kryo.flMinimum = Convert.ToSingle(txtMin.Text);
            kryo.flMaximum = Convert.ToSingle(txtMax.Text);
            kryo.Sensortype = StringToSensortype(comboBoxFunction.Text);
            try
            {
                // This is a using declaration, so np is disposed when the try block ends. The
                // braces that follow are only a plain block.
                using var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT);
                {
                    np.WriteKryo(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateRegloIcc()
        {
            var reglo = localvars.gReglo[giSensor];

            // Reglo lines are their own interface type. A line created from the create entry here
            // is made as a Reglo line.
            var comLine = GetRS232ComLineNumberOrCreate(InterfaceType.Reglo);
            if (comLine <= 0)
            {
                MessageBox.Show("You need to select a Communication Line!");
                return;
            }
            reglo.ComLineNumber = comLine;
            reglo.stName = textBoxName.Text;
            // The stored port is cleared because the line number now names it. LoadRegloIcc
            // resolves it again from the line.
            reglo.stPort = string.Empty;
            reglo.stUnit = txtUnit.Text;
            reglo.flMinimum = Convert.ToSingle(txtMin.Text);
            reglo.flMaximum = Convert.ToSingle(txtMax.Text);
            reglo.Sensortype = StringToSensortype(comboBoxFunction.Text);

            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    np.WriteReglo(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateBlueVCount()
        {
            var vCount = localvars.gVCount[giSensor];
            // The line is resolved before any field is written, so a declined line leaves the
            // VCount slot unchanged.
            var comLine = GetModbusComLineNumberOrCreate();
            if (comLine <= 0)
            {
                MessageBox.Show("You need to select a Communication Line!");
                return;
            }

            vCount.stName = textBoxName.Text;
            // num_ModbusID is at most 247, so this conversion to UInt16 cannot overflow.
            vCount.iModbusAddress = Convert.ToUInt16(num_ModbusID.Value);
            vCount.ComLineNumber = comLine;
            vCount.stFermenter = comboBoxFermenter.Text;
            vCount.Sensortype = StringToSensortype(comboBoxFunction.Text);
            vCount.dfmin = Convert.ToSingle(txtMin.Text);
            vCount.dfmax = Convert.ToSingle(txtMax.Text);
            vCount.stUnit = txtUnit.Text;

            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    // WriteVCount sends the slot giSensor as set above.
                    np.WriteVCount(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateHamilton(HamType hamiltonType)
        {
            var hamilton = localvars.gHamilton[giSensor];
            // The Modbus kind asks for a Modbus line and takes the address from num_ModbusID. The
            // Bluetooth kind takes both ids from the selection dialog's fields.
            if (hamiltonType == HamType.Modbus)
            {
                var comLine = GetModbusComLineNumberOrCreate();
                if (comLine <= 0)
                {
                    MessageBox.Show("You need to select a Communication Line!");
                    return;
                }
                hamilton.ComLineNumber = comLine;
                hamilton.iModbusAddress = Convert.ToUInt16(num_ModbusID.Value);
            }
            else
            {
                // gstRFid is hex text and is parsed base 16. This matches LoadHamilton, which
                // formats with "X". For example, 0x1A2B is stored as "1A2B" and read back as 6699.
                hamilton.lrfAddress = Convert.ToUInt64(gstRFid, 16);
                hamilton.iModbusAddress = giRfModId;
                // A Bluetooth Hamilton is never offered "Create New Line" handling. The selected
                // number is stored as it is, including the create entry's number.
                hamilton.ComLineNumber = GetBluetoothComLineNumber();
            }

            hamilton.stName = textBoxName.Text;
            hamilton.stFermenter = comboBoxFermenter.Text;
            // Type is written after the kind-specific fields, so one save can switch a Hamilton
            // between Modbus and Bluetooth.
            hamilton.Type = hamiltonType;
            hamilton.Sensortype = StringToSensortype(comboBoxFunction.Text);
            
            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    np.WriteHamilton(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateForeignSensor(ForeignType foreignType)
        {
            var fremdSensor = localvars.gFremdsensor[giSensor];
            // Both Modbus kinds share the register, address, byte order, data type and
            // input-register fields. The RTU kind adds a line and the TCP kind a host and port.
            switch (foreignType)
            {
                case ForeignType.Modbus:
                case ForeignType.ModbusTCP:
                {
                    if (foreignType == ForeignType.Modbus)
                    {
                        var comLine = GetModbusComLineNumberOrCreate();
                        if (comLine <= 0)
                        {
                            MessageBox.Show("You need to select a Communication Line!");
                            return;
                        }
                        fremdSensor.ComLineNumber = comLine;
                    }

                    if (foreignType == ForeignType.ModbusTCP)
                    {
                        fremdSensor.stMachine = txtServer.Text;
                        // Convert.ToInt32 reads the same text that int.TryParse accepted in the
                        // check, so this parse does not throw.
                        fremdSensor.iPort = Convert.ToInt32(txtPort.Text);
                    }

                    fremdSensor.iModbusRegister = Convert.ToUInt16(numRegister.Value);
                    // num_ModbusID is at most 247, so Convert.ToByte cannot overflow. numRegister
                    // is 0..65535, so Convert.ToUInt16 cannot overflow either.
                    fremdSensor.iModbusAddress = Convert.ToByte(num_ModbusID.Value);
                    fremdSensor.DataOrder = StringToDataorder(comboBoxDataOrderModbus.Text);

                    fremdSensor.Datentyp = StringToDataType(comboBoxDataTypeModbus.Text);
                    fremdSensor.bInputregister = checkBoxInputRegisterModbus.Checked;
                    break;
                }
                case ForeignType.OPC:
                    break;
            }

            // The foreign kind is stored for all three kinds. LoadForeignSensor chooses the type
            // text from it.
            fremdSensor.Sensortyp = foreignType;

            fremdSensor.stName = textBoxName.Text;
            // The serial number box is stored in stID for every kind, OPC included.
            fremdSensor.stID = txtSerial.Text;
            fremdSensor.bWriteable = checkBoxIsWritableStirrer.Checked;

            if (checkBoxIsWritableStirrer.Checked)
            {
                fremdSensor.OutputType = StringToOuttype(comboBoxOutTypeStirrer.Text);
                // Commas are replaced by dots and the text is then parsed in the invariant
                // culture. For example "12,5" becomes "12.5" and is stored as 12.5, whatever the
                // current culture is.
                if (fremdSensor.OutputType == Outtype.Fixed)
                    if (txtValue.Text.ToUpper() == "NAN")
                        fremdSensor.dfOutValue = float.NaN;
                    else
                        fremdSensor.dfOutValue = Convert.ToSingle(txtValue.Text.Replace(",", "."),
                            System.Globalization.CultureInfo.InvariantCulture);
                else if (fremdSensor.OutputType == Outtype.SingleWrite)
                    if (txtValue.Text.ToUpper() == "NAN")
                        fremdSensor.dfOutValue = float.NaN;
                    else
                        fremdSensor.dfOutValue = Convert.ToSingle(txtValue.Text.Replace(",", "."),
                            System.Globalization.CultureInfo.InvariantCulture);
                else if (fremdSensor.OutputType == Outtype.Sensor)
                    fremdSensor.stOutSource = comboBoxSensorStirrer.Text + "." + comboBoxValueStirrer.Text;
            }

            fremdSensor.stFermenter = comboBoxFermenter.Text;
            fremdSensor.stUnit = txtUnit.Text;
            // Unlike the output value, Min and Max are parsed in the current culture.
            fremdSensor.flMinimum = Convert.ToSingle(txtMin.Text);
            fremdSensor.flMaximum = Convert.ToSingle(txtMax.Text);
            fremdSensor.Sensortype = StringToSensortype(comboBoxFunction.Text);
            
            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    np.WriteForeign(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        private void UpdateSingleSensor(bool viaBACCom)
        {
            var type = InterfaceType.EvteRex;
            var sensor = localvars.gSinglesensor[giSensor];

            if (viaBACCom)
            {
                // Runs before the line is chosen. If the user then declines a new line,
                // iPrefSensorID has already been changed in the local copy.
                sensor.iPrefSensorID = int.Parse(txtID.Text);
                type = InterfaceType.BACCom;
            }

            // The line type is BACCom or plain RS232, set above from viaBACCom. It decides which
            // kind of line is created from the create entry.
            var comLine = GetRS232ComLineNumberOrCreate(type);
            if (comLine <= 0)
            {
                MessageBox.Show("You need to select a Communication Line!");
                return;
            }

            sensor.ComLineNumber = comLine;
            sensor.stName = textBoxName.Text;
            sensor.stFermenter = comboBoxFermenter.Text;
            sensor.stUnit = txtUnit.Text;
            sensor.flMinimum = Convert.ToSingle(txtMin.Text);
            sensor.flMaximum = Convert.ToSingle(txtMax.Text);
            sensor.Sensortype = StringToSensortype(comboBoxFunction.Text);
            try
            {
                using (var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT))
                {
                    // WriteSingle sends slot giSensor. A BACCom sensor carries the preferred ID
                    // parsed above.
                    np.WriteSingle(giSensor, ref localvars);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error writing Configuration");
                Log.Warning("Error writing Configuration", ex);
            }
        }

        /// <summary>
        /// Order matters. RefreshView first enables the controls for the new type. FillPortLists
        /// then rebinds the line lists for that type. The RS232 type list is swapped last.
        /// </summary>
        private void ComboBoxInterfaceTypeSelectedIndexChanged(object? sender, EventArgs? e)
        {
            // Setting comboBoxInterfaceType.Text in the Load methods selects an item in a
            // DropDownList, which raises this handler. The line lists are therefore rebuilt before
            // each Load method calls its Select...ComLine.
            RefreshView();
            // The line lists are rebuilt after the enabling so the RS232 list matches the new
            // type.
            FillPortLists();
            // The type-specific item lists are swapped last. Load methods that set
            // comboBoxTypeRs232.Text right after the type text therefore find their items.
            if (comboBoxInterfaceType.Text == "Scale")
                SetComboTypeRS232("Scale");
            if (comboBoxInterfaceType.Text == "Counterbox")
                SetComboTypeRS232("Counterbox");
        }

        /// <summary>
        ///     Timer for plugin configuration
        /// </summary>
        private void Timer1_Tick(object? sender, EventArgs? e)
        {
            // Polls every plugin once a second for a finished save. When one is found, its
            // softsensor slot is copied into localvars. The plugin's file name is recorded so
            // LoadSoftsensor can find the plugin again. Edit mode is then switched on so Save
            // updates the slot.
            try
            {
                // Each tick checks every plugin's gbSave flag. Several plugins reporting a save in
                // one tick are processed in array order, and the last one decides giSensor.
                foreach (var plugin in gPlugins)
                    if (plugin.Instance.gbSave == true)
                    {
                        Log.Debug("Saving Softsensor on ConfigForm: " + FormId);
                        giSensor = plugin.Instance.giSensor;
                        // giSensor is taken from the plugin, so later saves in this dialog write
                        // to the slot the plugin chose.
                        Clone(plugin.Instance.gv.gSoftsensor[giSensor],
                            ref localvars.gSoftsensor[giSensor]);
                        // Only the plugin's file name is stored. LoadSoftsensor compares it with
                        // Path.GetFileName of each plugin's AssemblyPath.
                        localvars.gSoftsensor[giSensor].stPlugin = Path.GetFileName(plugin.AssemblyPath);
                        InEditMode = true;
                        // The plugin instance is disposed after its data has been copied into
                        // localvars.
                        plugin.Instance.Dispose();
                        Log.Verbose("Saving Softsensor End");
                    }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
            }
        }

        private void CheckBoxIsWritableStirrerCheckedChanged(object? sender, EventArgs? e)
        {
            // Unticking disables the output type and value. The source boxes keep whatever state
            // the output type handler gave them.
            if (checkBoxIsWritableStirrer.Checked)
            {
                comboBoxOutTypeStirrer.Enabled = true;
                txtValue.Enabled = true;
            }
            else
            {
                comboBoxOutTypeStirrer.Enabled = false;
                txtValue.Enabled = false;
            }
        }

        private void ButtonSelectRs232Click(object? sender, EventArgs? e)
        {
            // Nothing happens while the RS232 box has no selection. The later lookup by
            // SelectedValue needs a bound entry.
            if (RS232SerialInterfaceBox.Text == "") return;
            try
            {
                // The flag is passed to SelSensor as its third argument, with this form as its
                // owner.
                var nocounter = false;
                // For a counterbox the selection dialog is opened with nocounter set to true.
                if (comboBoxInterfaceType.Text == "Counterbox")
                    nocounter = true;

                // Find returns null when no line has the selected number. .ComPort then throws,
                // and the catch below logs it.
                using (var ss = new SelSensor(localvars.ComLines.Find(c => c.LineNumber == (int)RS232SerialInterfaceBox.SelectedValue).ComPort, this, nocounter))
                {
                    // The selection dialog is shown modally and disposed when it closes.
                    ss.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
            }
        }

        private void ComboBoxSerialInterfaceRs232SelectedIndexChanged(object? sender, EventArgs? e)
        {
            // txtID is usable only when the chosen serial interface text names a known BACCom.
            // FindBACCom returns -1 otherwise.
            var btr = BACCom.FindBACCom(localvars.gBACCom, localvars.NO_OF_BACCOM, RS232SerialInterfaceBox.Text);
            // txtID is enabled only for a known BACCom. RefreshCtrType disables it again when the
            // counterbox kind changes.
            txtID.Enabled = btr == -1 ? false : true;
        }

        /// <summary>
        /// Opens the configuration window of the plugin that matches the chosen type. Initialize is
        /// called on every plugin first. In edit mode each gets the existing slot index.
        /// </summary>
        private void ButtonConfigSoftsensorClick(object? sender, EventArgs? e)
        {
            try
            {
                // The name is checked only for a new softsensor, so the plugin window cannot be
                // opened under a name already in use.
                if (!InEditMode && CheckName(textBoxName.Text, localvars))
                {
                    MessageBox.Show("Sensorname already in use or empty name");
                    Log.Information("Sensorname already in use or empty name");
                    return;
                }

                // The name is stored once, so the later search by name and Save use the same name.
                if (string.IsNullOrEmpty(gstSensorname))
                    gstSensorname = textBoxName.Text;

                var index = -1;
                // A free slot is only required for a new softsensor. The index is then replaced by
                // a search by name, which is -1 for a name not yet saved.
                index = GetFreeSensor(localvars.gSoftsensor, localvars.NO_OF_SOFTSENSOREN);
                // A full slot array stops a new softsensor here. An edited one goes on regardless.
                if (!InEditMode && index == -1)
                {
                    MessageBox.Show("All Softsensors in use");
                    Log.Information("All Softsensors in use");
                    return;
                }

                var select = -1;
                // The index is searched by name again. For a new softsensor this is normally -1,
                // because its name is not saved yet.
                index = SearchSensor(localvars.gSoftsensor, localvars.NO_OF_SOFTSENSOREN,
                    gstSensorname);
                for (var i = 0; i < gPlugins.Length; i++)
                {
                    var cSensor = new Softsensor();
                    // Every plugin is initialized, not just the chosen one. In edit mode each gets
                    // the index of the existing slot.
                    if (InEditMode)
                        gPlugins[i].Instance.Initialize(ref localvars, index);
                    else
                        gPlugins[i].Instance.Initialize(ref localvars);
                    gPlugins[i].Instance.GetSensorinfo(ref cSensor);

                    // When several plugins report the same type name, the last one in the array is
                    // chosen.
                    if (comboBoxPluginSoftsensor.Text != "" && cSensor.stType == comboBoxPluginSoftsensor.Text)
                    {
                        Log.Debug($"Found Plugin in PluginNo{i}");
                        select = i;
                    }

                    cSensor.Dispose();
                }

                if (select != -1)
                {
                    // ShowConfigWindow is shown modally. A save inside it is picked up later by
                    // Timer1_Tick through gbSave.
                    gPlugins[select].Instance.ShowConfigWindow.ShowDialog();
                    // The plug-in windows end their dialog with Hide(); Mono then leaves this form
                    // disabled.
                    Enabled = true;
                    // The plugin reports the slot it used. The dialog's name is copied into it so
                    // that Save and the name search find the same slot.
                    index = gPlugins[select].Instance.giSensor;
                    if (index >= 0)
                    {
                        // The name is written into the plugin's slot in localvars only when the
                        // plugin reports a slot of 0 or higher.
                        localvars.gSoftsensor[index].stName = textBoxName.Text;
                        gstSensorname = textBoxName.Text;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        private void ButtonConfigRs232Click(object? sender, EventArgs? e)
        {
            try
            {
                // sensorId is filled only by the TryParse in the condition and is used only for
                // the positive-ID test.
                var sensorId = -1;
                if (comboBoxInterfaceType.Text == "Counterbox")
                {
                    // A direct counterbox always opens the config. A BACCom one in edit mode needs
                    // a positive numeric ID in txtID first.
                    if (comboBoxTypeRs232.Text == "Counterbox" ||
                        (comboBoxTypeRs232.Text == "BACCom CB" && (!InEditMode || (int.TryParse(txtID.Text, out sensorId) && sensorId > 0))))
                    {
                        if (InEditMode)
                        {
                            // The counterbox config dialog gets the slot of the named counter. It
                            // does not open when no counter has that name.
                            var sensor = SearchCounter(localvars.gCounterbox, localvars.NO_OF_COUNTERS,
                                gstSensorname);
                            if (sensor >= 0)
                            {
                                using var config = new CtrConfig(this, sensor);
                                config.ShowDialog();
                            }
                        }
                        else
                        {
                            // -1 opens the counterbox config dialog for a counter that has no slot
                            // yet.
                            using var config = new CtrConfig(this, -1);
                            config.ShowDialog();
                        }
                    }
                }
                else if (comboBoxInterfaceType.Text == "Reglo ICC")
                {
                    if (InEditMode)
                    {
                        // SearchReglo can return -1 here. RegloConfig is then opened with -1, as
                        // for a new pump.
                        var sensor = Reglo_icc.SearchReglo(localvars, gstSensorname);
                        using var config = new RegloConfig(this, sensor);
                        config.ShowDialog();
                    }
                    else
                    {
                        using var config = new RegloConfig(this, -1);
                        config.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        private void ComboBoxSensorStirrerSelectedIndexChanged(object? sender, EventArgs? e)
        {
            // The value list is cleared first, so a new source sensor never keeps the values of
            // the previous one.
            comboBoxValueStirrer.Items.Clear();
            // Fills the value list for the chosen source sensor. An empty result is reported as an
            // invalid sensor type.
            var lst = new Sensorfunctions(ref localvars).ListSensorElements(
                comboBoxSensorStirrer.Text, "");

            // An empty value list means the chosen sensor offers no values, and it is reported as
            // an invalid sensor type.
            if (lst.Length != 0)
            {
                foreach (var s in lst)
                    comboBoxValueStirrer.Items.Add(s);
            }
            else
            {
                MessageBox.Show("This type of sensor is invalid!", "invalid sensor type");
                Log.Warning("This type of sensor is invalid!,invalid sensor type");
            }
        }

        private void ComboBoxOutTypeStirrerSelectedIndexChanged(object? sender, EventArgs? e)
        {
            // "Sensor" uses the two source boxes. Any other output type uses the value box,
            // including "SingleWrite".
            if (comboBoxOutTypeStirrer.Text == "Sensor")
            {
                comboBoxSensorStirrer.Enabled = true;
                comboBoxValueStirrer.Enabled = true;
                txtValue.Enabled = false;
            }
            else
            {
                comboBoxSensorStirrer.Enabled = false;
                comboBoxValueStirrer.Enabled = false;
                txtValue.Enabled = true;
            }
        }

        private void ComboBoxDataTypeStirrerSelectedIndexChanged(object? sender, EventArgs? e)
        {
            // A byte order applies only to Float registers, so the order box is usable only for
            // that data type.
            if (comboBoxDataTypeModbus.Text == "Float")
                comboBoxDataOrderModbus.Enabled = true;
            else
                comboBoxDataOrderModbus.Enabled = false;
        }

        private void ButtonResetSoftsensorClick(object? sender, EventArgs? e)
        {
            // Resetting needs a chosen plugin and a known slot. Without them the button does
            // nothing.
            if (comboBoxPluginSoftsensor.Text != "" && giSensor >= 0)
                try
                {
                    using var np = new NewPipe(ref UsedPipe, localvars.TIMEOUT);
                    {
                        // ResetSensor is asked by the name stored in the slot, which can differ
                        // from textBoxName until Save writes it.
                        if (np.ResetSensor(localvars.gSoftsensor[giSensor].stName))
                        {
                            MessageBox.Show("Softsensorbuffers cleared");
                            Log.Debug("Softsensorbuffers cleared");
                        }
                        else
                        {
                            MessageBox.Show("Error while resetting softsensor");
                            Log.Warning("Error while resetting softsensor: ResetSensor returned false.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Information("Unexpected Exception", ex);
                }
        }

        private void ButtonConfigTraceClick(object? sender, EventArgs? e)
        {
            try
            {
                // Sensor is the default, so an unrecognised text still gives a value. The check
                // below then refuses to open the dialog for it.
                var trType = Trace.Type.Sensor;
                if (comboBoxTypeTrace.Text == "Multifeed") trType = Trace.Type.Multifeed;
                if (comboBoxTypeTrace.Text == "Multitrace") trType = Trace.Type.Multitrace;
                if (comboBoxTypeTrace.Text == "Multifeed" || comboBoxTypeTrace.Text == "Sensor" ||
                    comboBoxTypeTrace.Text == "Multitrace")
                {
                    if (InEditMode)
                    {
                        // The trace config dialog opens only when a trace with the stored name
                        // exists.
                        var sensor = Trace.SearchTrace(localvars, gstSensorname);
                        if (sensor >= 0)
                        {
                            using var config = new TraceConfig(this, trType, sensor);
                            config.ShowDialog();
                        }
                    }
                    else
                    {
                        // -1 opens the trace config dialog for a trace that has no slot yet.
                        using var config = new TraceConfig(this, trType, -1);
                        config.ShowDialog();
                    }
                }
                else
                {
                    MessageBox.Show("Please select Trace Type first");
                }
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Input registers are read-only in Modbus. Ticking this clears and locks the writeable
        /// option.
        /// </summary>
        private void CheckBoxInputRegisterModbusCheckedChanged(object? sender, EventArgs? e)
        {
            if (checkBoxInputRegisterModbus.Checked)
            {
                // The box is cleared before it is locked, so the writeable output cannot stay
                // ticked while it is disabled.
                checkBoxIsWritableStirrer.Checked = false;
                checkBoxIsWritableStirrer.Enabled = false;
            }
            else
            {
                checkBoxIsWritableStirrer.Enabled = true;
            }
        }

        private void ButtonInterfaceConfigurationClick(object? sender, EventArgs? e)
        {
            // The interface editor works on localvars. Its changes therefore stay in this dialog's
            // copy until a sensor write sends them.
            using (var CmPi = new InterfacesForm(ref localvars, "",false))
            {
                CmPi.ShowDialog();
            }
        }

        /// <summary>
        /// Starts the external OPC configuration tool from the folder named in the settings, next
        /// to the application folder. The form's name, fermenter and function are passed as
        /// Key=Value words separated by spaces. This dialog then closes, since the tool does the
        /// saving.
        /// </summary>
        private void ButtonConfigOpcClick(object? sender, EventArgs? e)
        {
            // The settings file supplies the program file name. The folder comes from
            // OpcDirectoryName below.
            var opcconfigpath = Settings.Default.OpcConfigExe;

            var arguments = string.Empty;
            // Each filled field adds a "Key=Value " word. For example, name Tank1 and fermenter
            // Fermenter01 give "Name=Tank1 Fermenter=Fermenter01 " with a trailing space.
            if (textBoxName.Text != string.Empty)
            {
                arguments += "Name=" + textBoxName.Text + " ";
            }

            if (comboBoxFermenter.Text != string.Empty)
            {
                arguments += "Fermenter=" + comboBoxFermenter.Text + " ";
            }

            if (comboBoxFunction.Text != string.Empty)
            {
                arguments += "Function=" + comboBoxFunction.Text + " ";
            }


            try
            {
                // The path is BaseDirectory + "..\" + OpcDirectoryName + OpcConfigExe, normalised
                // by GetFullPath. For example, C:\App\Bin\ with "Opc" and "cfg.exe" gives
                // C:\App\Opc\cfg.exe.
                var psi = new ProcessStartInfo
                {
                    FileName =
                        Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "..\\",
                            Settings.Default.OpcDirectoryName, opcconfigpath)),
                    Arguments = arguments,
                    CreateNoWindow = true
                };
                // The tool is only started, not waited for. The dialog then closes straight away.
                Process.Start(psi);
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.Warning("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Finds the slot whose graph colours should be edited: the named sensor when editing, or
        /// the slot a new sensor would get. The picker opens only for a slot found at index 0 or
        /// above.
        /// </summary>
        private void ButtonGraphColorConfigurationClick(object? sender, EventArgs? e)
        {
            try
            {
                // none and -1 stay as they are for any type text not listed below, and no color
                // picker opens in that case.
                var type = SensortypeHw.none;
                var sensor = -1;

                switch (comboBoxInterfaceType.Text)
                {
                    case "BlueVary RTU":
                    case "BlueVary RS232":
                    case "BlueVary TCP":
                    case "BlueInOne via Modbus":
                    case "BlueInOne via BACCom":
                    case "BlueInOne via RS232":
                        // All BlueVary choices are mapped to the BlueInOne kind and BlueInOne slot
                        // lists.
                        type = SensortypeHw.BlueInOne;
                        if (this.InEditMode)
                            sensor = BlueInOne.SearchBlueInOne(localvars.gBlueInOne,localvars.NO_OF_BLUEINONE,
                                gstSensorname);
                        else
                            sensor = BlueInOne.GetFreeBlueInOne(localvars.gBlueInOne, localvars.NO_OF_BLUEINONE);
                        break;
                    case "BlueVCount":
                        type = SensortypeHw.BlueVCount;
                        if (this.InEditMode)
                            sensor = BlueVCount.FindSensor(localvars, gstSensorname);
                        else
                            sensor = BlueVCount.FindFreeSensor(localvars);
                        break;
                    case "Single Sensor" or "Single Sensor via BACCom":
                        type = SensortypeHw.Single;
                        if (this.InEditMode)
                            sensor = SingleSensor.SearchEinzelSensor(localvars.gSinglesensor,
                                localvars.NO_OF_BLUESINGLE, gstSensorname);
                        else
                            sensor = SingleSensor.GetFreeEinzelSensor(localvars.gSinglesensor,
                                localvars.NO_OF_BLUESINGLE);
                        break;
                    case "Kryo":
                        type = SensortypeHw.Kryo;
                        if (this.InEditMode)
                            sensor = Kryostat.SearchKryo(localvars, gstSensorname);
                        else
                            sensor = GetFreeKryo(localvars.gKryo, localvars.NO_OF_KRYO);
                        break;
                    case "Hamilton":
                    case "Hamilton Bluetooth":
                        type = SensortypeHw.Hamilton;
                        if (this.InEditMode)
                            sensor = Hamilton.FindSensor(localvars, gstSensorname);
                        else
                            sensor = Hamilton.FindFreeSensor(localvars);
                        break;
                    case "Counterbox":
                    case "Counterbox via BACCom":
                        type = SensortypeHw.Counter;
                        if (this.InEditMode)
                            sensor = SearchCounter(localvars.gCounterbox, localvars.NO_OF_COUNTERS, gstSensorname);
                        else
                            sensor = GetFreeCounter(localvars.gCounterbox, localvars.NO_OF_COUNTERS);
                        break;
                    case "Different Sensor via Modbus RTU" or "Different Sensor via OPC" or "Different Sensor via Modbus TCP":
                        type = SensortypeHw.Foreign;
                        if (this.InEditMode)
                            sensor = SearchFremdSensor(localvars.gFremdsensor,localvars.NO_OF_FREMDSENSOREN,
                                gstSensorname);
                        else
                            sensor = GetFreeFremdSensor(localvars.gFremdsensor,
                                localvars.NO_OF_FREMDSENSOREN);
                        break;
                    case "Softsensor":
                        type = SensortypeHw.Softsensor;
                        if (this.InEditMode)
                            sensor = Softsensor.SearchSensor(localvars.gSoftsensor,
                                localvars.NO_OF_SOFTSENSOREN, gstSensorname);
                        else
                            sensor = Softsensor.GetFreeSensor(localvars.gSoftsensor,
                                localvars.NO_OF_SOFTSENSOREN);
                        break;
                    case "Trace":
                        type = SensortypeHw.Trace;
                        if (this.InEditMode)
                            sensor = Trace.SearchTrace(localvars, gstSensorname);
                        else
                            sensor = Trace.FindFreeTrace(localvars);
                        break;
                    case "Stirrer":
                        type = SensortypeHw.Stirrer;
                        if (this.InEditMode)
                            sensor = Stirrer.FindStirrer(localvars, gstSensorname);
                        else
                            sensor = Stirrer.FindFreeStirrer(localvars);
                        break;
                    case "Reglo ICC":
                        type = SensortypeHw.Reglo;
                        if (this.InEditMode)
                            sensor = Reglo_icc.SearchReglo(localvars, gstSensorname);
                        else
                            sensor = Reglo_icc.FindFreeReglo(localvars);
                        break;
                    case "Scale":
                        type = SensortypeHw.Scale;
                        if (this.InEditMode)
                            sensor = VeldaDor.Scale.FindScale(localvars, gstSensorname);
                        else
                            sensor = VeldaDor.Scale.FindFreeScale(localvars);
                        break;
                }

                // The picker gets localvars, the kind, the slot and the edit flag. It opens only
                // for a slot that was found or reserved.
                if (sensor >= 0)
                {
                    using ColorPicker colorPicker = new(localvars, type, sensor, InEditMode);
                    colorPicker.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Runs every second from form creation. A set gbRefInt rebuilds the line lists once. The
        /// Bluetooth RF fields are copied into their read-only text boxes.
        /// </summary>
        private void Timer2_Tick(object? sender, EventArgs? e)
        {
            // The flag is cleared before the rebuild, so one request causes exactly one rebuild
            // even if FillPortLists throws.
            if (gbRefInt)
            {
                gbRefInt = false;
                FillPortLists();
            }

            // The two read-only RF boxes are refreshed from the fields every tick. Values set by
            // the Bluetooth dialog therefore appear within a second.
            txtRfId.Text = gstRFid;
            txtRfModId.Text = giRfModId.ToString();
        }

        private void ButtonSelectBluetoothClick(object? sender, EventArgs? e)
        {
            // The Bluetooth dialog needs the selected line text. Nothing opens while the Bluetooth
            // box is empty.
            if (BluetoothSerialInterfaceBox.Text != "")
            {
                using var bh = new HamiltonBluetooth(BluetoothSerialInterfaceBox.Text, this);
                bh.ShowDialog();
            }
        }

        /// <summary>
        /// A change of counterbox kind updates the select button and txtID first. The RS232 list is
        /// then rebuilt for the BACCom or plain line type.
        /// </summary>
        private void ComboBoxTypeRs232SelectedIndexChanged(object? sender, EventArgs? e)
        {
            RefreshCtrType();
            FillPortLists();
        }

        private void ButtonChangeModbusIdClick(object? sender, EventArgs? e)
        {
            // Only these two kinds support a new Modbus ID. The dialog gets the stored name,
            // localvars and the shared pipe handle.
            if (comboBoxInterfaceType.Text is "BlueInOne via Modbus" or "BlueVCount")
            {
                using var newID = new NewID(ref localvars, gstSensorname,ref UsedPipe, this);
                newID.ShowDialog();
            }
        }

        private void ConfigKeyDown(object? sender, KeyEventArgs? e)
        {
            // KeyPreview is on, so Escape and Ctrl+S reach the form even while a child control has
            // focus.
            if (e.KeyCode == Keys.Escape)
                Close();
            // Ctrl+S goes through the Save button, so it runs the same validation and write path
            // as a click.
            if (e.Control && e.KeyCode == Keys.S)
            {
                buttonSave.PerformClick();
            }
        }

        private void TextBoxNameKeyDown(object? sender, KeyEventArgs? e)
        {
            // Stops typed spaces only. A pasted name can still contain one, which
            // AnalyzeGUIforInputErrors rejects.
            if (e.KeyCode == Keys.Space)
                e.SuppressKeyPress = true;
        }

        /// <summary>
        /// Opens the WPF custom Modbus editor on the shared globalvars, not the local copy. Setting
        /// Owner to this form's handle keeps the window above the dialog. The dialog closes when
        /// the editor returns.
        /// </summary>
        private void ButtonCustomModbusConfig_Click(object? sender, EventArgs? e)
        {
            try
            {
                // The header passes the name, fermenter and function typed in this dialog to the
                // custom Modbus editor.
                var header = new ConfigHeader(false)
                {
                    SensorName = textBoxName.Text,
                    Fermenter = comboBoxFermenter.Text,
                    Function = comboBoxFunction.Text
                };

                // The editor's data comes from globalvars, the object passed to the constructor,
                // and not from this dialog's localvars.
                var configView = new CustomModbusSensor.Views.MainView(
                    new CustomModbusSensor.CustomModbusFromGlobal(globalvars, false),header);
                var interop = new System.Windows.Interop.WindowInteropHelper(configView);
                // Setting Owner to this form's window handle links the WPF window to the WinForms
                // dialog.
                interop.Owner = Handle;
                configView.ShowDialog();
                Close();
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Adds a line of the given type to the shared com data. The data is saved and the new
        /// number returned only if the user answers Yes. On No, or on any error (which is logged),
        /// it throws ArgumentException, which the save handler shows.
        /// </summary>
        private int CreateNewLine(InterfaceType interfaceType)
        {
            try
            {
                // The line is added through globalvars, the object passed to the constructor,
                // rather than through localvars.
                IComInterfaceConfigData comData = new ComDataFromGlobalVars(globalvars);
                var line = comData.AddNewComLine();
                line.InterfaceType = interfaceType;
                // The interface type name is appended to the default name, so the prompt shows
                // which kind of line is about to be created.
                line.Name += interfaceType.ToString();

                if (MessageBox.Show($"Do you want to create a new Line? \r\n{line.Name} will be created on Yes",
                        "Create new Line?", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    // The com data is saved only on Yes, and the new number is returned to the
                    // Update method that asked for it.
                    comData.SaveData();
                    return line.LineNumber;
                }
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
            }

            // This is reached on No or after a logged exception. The save handler shows this
            // message and leaves the dialog open.
            throw new ArgumentException("You have to select an existing Com Line or create a new one.");
        }

        private int GetModbusComLineNumber()
        {
            // The Key of the bound entry is unboxed. A box with nothing selected throws here.
            return (int)ModbusSerialInterfaceBox.SelectedValue;
        }

        /// <summary>
        /// A positive selection is an existing line. Any other value comes from the "Create New
        /// Line" entry, so a new Modbus line is offered.
        /// </summary>
        private int GetModbusComLineNumberOrCreate()
        {
            // Any number above 0 is returned as it is. 0 or a negative number starts the create
            // prompt for a Modbus line.
            var comLineNumber = GetModbusComLineNumber();
            if (comLineNumber > 0) return comLineNumber;
            return CreateNewLine(InterfaceType.Modbus);
        }

        private int GetRS232ComLineNumber()
        {
            // The RS232 box holds the line list that FillPortLists or a Load method last built for
            // the current type.
            return (int)RS232SerialInterfaceBox.SelectedValue;
        }

        /// <summary>
        /// The interface type decides the kind of line created, because one RS232 combo box serves
        /// RS232, BACCom, Scale and Reglo lines.
        /// </summary>
        private int GetRS232ComLineNumberOrCreate(InterfaceType interfaceType)
        {
            // The same rule as the Modbus version. The caller's interface type is passed on to
            // CreateNewLine.
            var comLineNumber = GetRS232ComLineNumber();
            if (comLineNumber > 0) return comLineNumber;
            return CreateNewLine(interfaceType);
        }

        private int GetKryoComLineNumber()
        {
            // Reads the Kryo line number. UpdateKryo calls this only when Ethernet is not ticked.
            return (int)KryoSerialInterfaceBox.SelectedValue;
        }

        private int GetKryoComLineNumberOrCreate()
        {
            // The create prompt offers a Kryo line when the create entry is selected.
            var comLineNumber = GetKryoComLineNumber();
            if (comLineNumber > 0) return comLineNumber;
            return CreateNewLine(InterfaceType.Kryo);
        }

        private int GetStirrerComLineNumber()
        {
            // Reads the stirrer line number for UpdateStirrer.
            return (int)StirrerSerialInterfaceBox.SelectedValue;
        }

        private int GetStirrerComLineNumberOrCreate()
        {
            // The create prompt offers a stirrer line when the create entry is selected.
            var comLineNumber = GetStirrerComLineNumber();
            if (comLineNumber > 0) return comLineNumber;
            return CreateNewLine(InterfaceType.Stirrer);
        }

        private int GetBluetoothComLineNumber()
        {
            // Reads the Bluetooth line. It has no create variant, so UpdateHamilton stores
            // whatever number is selected.
            return (int)BluetoothSerialInterfaceBox.SelectedValue;
        }

        #region Properties

        /// <summary>
        /// Reads and writes the Modbus ID box directly. A value outside 1..247 makes NumericUpDown
        /// throw on set.
        /// </summary>
        public int ModbusId
        {
            // The decimal Value is cast to int. Within 1..247 the cast never loses digits.
            get => (int)num_ModbusID.Value;
            set => num_ModbusID.Value = value;
        }

        /// <summary>
        /// Logs every change. Edit mode controls slot allocation, name uniqueness and the licence
        /// check.
        /// </summary>
        private bool InEditMode
        {
            // Reads go straight to the field. Only writes are logged, with the old and new value.
            get => inEditMode;
            set
            {
                Log.Debug($"Set inEditMode: {inEditMode} -> {value}");
                inEditMode = value;
            }
        }

        #endregion

        #region SortedDictionaries

        /// <summary>
        /// These fields are null until FillPortLists first runs in ConfigLoad. The Select...ComLine
        /// methods must not run before that.
        /// </summary>
        private SortedDictionary<int, string>? modbusLines;
        private SortedDictionary<int, string>? rs232Lines;
        private SortedDictionary<int, string>? kryoLines;
        private SortedDictionary<int, string>? stirrerLines;
        private SortedDictionary<int, string>? bluetoothLines;

        #endregion

        #region Designer Code

        /// <summary>
        ///     Required designer variable.
        /// </summary>
        private IContainer components;

        private Button buttonSave;
        /// <summary>
        /// This field is internal, so other forms in the assembly can read or set the Modbus ID box
        /// directly.
        /// </summary>
        internal NumericUpDown num_ModbusID;
        private Label label4;
        private Label label5;
        private TextBox textBoxName;
        private ComboBox comboBoxInterfaceType;
        private Label label6;
        /// <summary>
        /// timer1 is created disabled in the designer and is started only at the end of ConfigLoad,
        /// after gPlugins is filled.
        /// </summary>
        private Timer timer1;
        private GroupBox grpModbus;
        private Label label8;
        private ComboBox ModbusSerialInterfaceBox;
        private ComboBox comboBoxDataTypeModbus;
        private Label label9;
        private TextBox txtServer;
        private Label label11;
        private NumericUpDown numRegister;
        private Label label1;
        private GroupBox grp232;
        private Label label17;
        private ComboBox RS232SerialInterfaceBox;
        private Label label20;
        private CheckBox checkBoxIsWritableStirrer;
        private ComboBox comboBoxOutTypeStirrer;
        private TextBox txtValue;
        private TextBox txtPort;
        private Label label14;
        private Button buttonSelectRs232;
        /// <summary>
        /// txtID is public, so the select dialog opened with this form as owner can write the
        /// chosen ID into it.
        /// </summary>
        public TextBox txtID;
        private GroupBox grpSoft;
        private Button buttonConfigSoftsensor;
        private Label Plugin;
        private ComboBox comboBoxPluginSoftsensor;
        private Button buttonConfigRs232;
        private ComboBox comboBoxSensorStirrer;
        private ComboBox comboBoxValueStirrer;
        private Label label15;
        private GroupBox grpWrite;
        private Label label16;
        private ComboBox comboBoxDataOrderModbus;
        private Button buttonResetSoftsensor;
        private GroupBox grpKryo;
        private Label label19;
        private ComboBox comboBoxTypeKryo;
        private Label label18;
        private ComboBox KryoSerialInterfaceBox;
        private TextBox txtKryoIP;
        private Label lblKryoIP;
        private CheckBox checkBoxEthernetKryo;
        private Label label21;
        private ComboBox comboBoxFermenter;
        private GroupBox grpTrace;
        private TextBox txtTracePort;
        private Label label24;
        private TextBox txtTraceip;
        private Label label22;
        private Label label23;
        private ComboBox comboBoxTypeTrace;
        private Button buttonConfigTrace;
        private GroupBox grpStirrer;
        private ComboBox StirrerSerialInterfaceBox;
        private NumericUpDown numAddStirr;
        private Label label26;
        private Label label25;
        private CheckBox checkBoxInputRegisterModbus;
        private Label label12;
        private ComboBox comboBoxFunction;
        private GroupBox grpMinMax;
        private TextBox txtMax;
        private Label label13;
        private TextBox txtMin;
        private Label label27;
        private Label label28;
        private TextBox txtUnit;
        private Button buttonInterfaceConfiguration;
        private GroupBox grpOPC;
        private Button buttonConfigOpc;
        private Button buttonGraphColorConfiguration;
        private Label label2;
        private ComboBox comboBoxTypeRs232;
		/// <summary>
		/// timer2 is enabled in the designer, so it runs from the moment the form's handle exists.
		/// </summary>
		private Timer timer2;
        private GroupBox grpBluetooth;
        /// <summary>
        /// txtRfModId and txtRfId are public and disabled. Timer2_Tick writes into them from
        /// giRfModId and gstRFid.
        /// </summary>
        public TextBox txtRfModId;
        private Label label3;
        private Button buttonSelectBluetooth;
        private Label label7;
        private ComboBox BluetoothSerialInterfaceBox;
        public TextBox txtRfId;
        private Label label10;
        private TextBox txtSerial;
        private Label lblSerial;
        private CheckBox checkBoxAlternatingStirrer;

        private Button buttonChangeModbusId;
        private Button buttonCustomModbusConfig;

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components holds the two timers, so disposing it stops their ticks.
            if (disposing && (components != null)) components.Dispose();
            // The base Form disposes the controls, including the wait form's owner links. The
            // timers go with components above.
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify
        ///     the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(Config));
            this.buttonSave = new System.Windows.Forms.Button();
            this.num_ModbusID = new System.Windows.Forms.NumericUpDown();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.comboBoxInterfaceType = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.grpModbus = new System.Windows.Forms.GroupBox();
            this.buttonCustomModbusConfig = new System.Windows.Forms.Button();
            this.buttonChangeModbusId = new System.Windows.Forms.Button();
            this.checkBoxInputRegisterModbus = new System.Windows.Forms.CheckBox();
            this.label16 = new System.Windows.Forms.Label();
            this.comboBoxDataOrderModbus = new System.Windows.Forms.ComboBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.numRegister = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.ModbusSerialInterfaceBox = new System.Windows.Forms.ComboBox();
            this.comboBoxDataTypeModbus = new System.Windows.Forms.ComboBox();
            this.label9 = new System.Windows.Forms.Label();
            this.txtServer = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.grp232 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxTypeRs232 = new System.Windows.Forms.ComboBox();
            this.buttonConfigRs232 = new System.Windows.Forms.Button();
            this.buttonSelectRs232 = new System.Windows.Forms.Button();
            this.label17 = new System.Windows.Forms.Label();
            this.RS232SerialInterfaceBox = new System.Windows.Forms.ComboBox();
            this.txtID = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.checkBoxIsWritableStirrer = new System.Windows.Forms.CheckBox();
            this.comboBoxOutTypeStirrer = new System.Windows.Forms.ComboBox();
            this.txtValue = new System.Windows.Forms.TextBox();
            this.grpSoft = new System.Windows.Forms.GroupBox();
            this.buttonResetSoftsensor = new System.Windows.Forms.Button();
            this.buttonConfigSoftsensor = new System.Windows.Forms.Button();
            this.Plugin = new System.Windows.Forms.Label();
            this.comboBoxPluginSoftsensor = new System.Windows.Forms.ComboBox();
            this.comboBoxSensorStirrer = new System.Windows.Forms.ComboBox();
            this.comboBoxValueStirrer = new System.Windows.Forms.ComboBox();
            this.label15 = new System.Windows.Forms.Label();
            this.grpWrite = new System.Windows.Forms.GroupBox();
            this.grpKryo = new System.Windows.Forms.GroupBox();
            this.txtKryoIP = new System.Windows.Forms.TextBox();
            this.lblKryoIP = new System.Windows.Forms.Label();
            this.checkBoxEthernetKryo = new System.Windows.Forms.CheckBox();
            this.label19 = new System.Windows.Forms.Label();
            this.comboBoxTypeKryo = new System.Windows.Forms.ComboBox();
            this.label18 = new System.Windows.Forms.Label();
            this.KryoSerialInterfaceBox = new System.Windows.Forms.ComboBox();
            this.label21 = new System.Windows.Forms.Label();
            this.comboBoxFermenter = new System.Windows.Forms.ComboBox();
            this.grpTrace = new System.Windows.Forms.GroupBox();
            this.buttonConfigTrace = new System.Windows.Forms.Button();
            this.txtTracePort = new System.Windows.Forms.TextBox();
            this.label24 = new System.Windows.Forms.Label();
            this.txtTraceip = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.comboBoxTypeTrace = new System.Windows.Forms.ComboBox();
            this.grpStirrer = new System.Windows.Forms.GroupBox();
            this.checkBoxAlternatingStirrer = new System.Windows.Forms.CheckBox();
            this.StirrerSerialInterfaceBox = new System.Windows.Forms.ComboBox();
            this.numAddStirr = new System.Windows.Forms.NumericUpDown();
            this.label26 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.comboBoxFunction = new System.Windows.Forms.ComboBox();
            this.grpMinMax = new System.Windows.Forms.GroupBox();
            this.txtSerial = new System.Windows.Forms.TextBox();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtUnit = new System.Windows.Forms.TextBox();
            this.txtMax = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.txtMin = new System.Windows.Forms.TextBox();
            this.label27 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.buttonInterfaceConfiguration = new System.Windows.Forms.Button();
            this.grpOPC = new System.Windows.Forms.GroupBox();
            this.buttonConfigOpc = new System.Windows.Forms.Button();
            this.buttonGraphColorConfiguration = new System.Windows.Forms.Button();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.grpBluetooth = new System.Windows.Forms.GroupBox();
            this.txtRfModId = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.buttonSelectBluetooth = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.BluetoothSerialInterfaceBox = new System.Windows.Forms.ComboBox();
            this.txtRfId = new System.Windows.Forms.TextBox();
            this.label10 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.num_ModbusID)).BeginInit();
            this.grpModbus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRegister)).BeginInit();
            this.grp232.SuspendLayout();
            this.grpSoft.SuspendLayout();
            this.grpWrite.SuspendLayout();
            this.grpKryo.SuspendLayout();
            this.grpTrace.SuspendLayout();
            this.grpStirrer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numAddStirr)).BeginInit();
            this.grpMinMax.SuspendLayout();
            this.grpOPC.SuspendLayout();
            this.grpBluetooth.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonSave
            // 
            this.buttonSave.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSave.Location = new System.Drawing.Point(681, 645);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 3;
            this.buttonSave.Text = "&Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.ButtonSaveClick);
            // 
            // num_ModbusID
            // 
            this.num_ModbusID.Location = new System.Drawing.Point(106, 98);
            this.num_ModbusID.Maximum = new decimal(new int[] {
            247,
            0,
            0,
            0});
            this.num_ModbusID.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.num_ModbusID.Name = "num_ModbusID";
            this.num_ModbusID.Size = new System.Drawing.Size(120, 20);
            this.num_ModbusID.TabIndex = 47;
            this.num_ModbusID.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 100);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(62, 13);
            this.label4.TabIndex = 53;
            this.label4.Text = "Modbus ID:";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 9);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(38, 13);
            this.label5.TabIndex = 44;
            this.label5.Text = "Name:";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(126, 6);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(168, 20);
            this.textBoxName.TabIndex = 43;
            this.textBoxName.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBoxNameKeyDown);
            // 
            // comboBoxInterfaceType
            // 
            this.comboBoxInterfaceType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxInterfaceType.FormattingEnabled = true;
            this.comboBoxInterfaceType.Items.AddRange(new object[] {
            "BlueInOne via BACCom",
            "BlueInOne via Modbus",
            "BlueInOne via RS232",
            "BlueVary RTU",
            "BlueVary TCP",
            "BlueVCount",
            "CAT Stirrer",
            "Counterbox",
            "Custom Modbus",
            "Different Sensor via Modbus RTU",
            "Different Sensor via Modbus TCP",
            "Different Sensor via OPC",
            "Hamilton",
            "Hamilton Bluetooth",
            "Kryo",
            "Nanotec Stirrer",
            "Reglo ICC",
            "Scale",
            "Sierra Smart Trak RS232",
            "Single Sensor",
            "Single Sensor via BACCom",
            "Softsensor",
            "Trace"});
            this.comboBoxInterfaceType.Location = new System.Drawing.Point(126, 32);
            this.comboBoxInterfaceType.Name = "comboBoxInterfaceType";
            this.comboBoxInterfaceType.Size = new System.Drawing.Size(168, 21);
            this.comboBoxInterfaceType.Sorted = true;
            this.comboBoxInterfaceType.TabIndex = 61;
            this.comboBoxInterfaceType.SelectedIndexChanged += new System.EventHandler(this.ComboBoxInterfaceTypeSelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 35);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(79, 13);
            this.label6.TabIndex = 62;
            this.label6.Text = "Interface Type:";
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.Timer1_Tick);
            // 
            // grpModbus
            // 
            this.grpModbus.Controls.Add(this.buttonCustomModbusConfig);
            this.grpModbus.Controls.Add(this.buttonChangeModbusId);
            this.grpModbus.Controls.Add(this.checkBoxInputRegisterModbus);
            this.grpModbus.Controls.Add(this.label16);
            this.grpModbus.Controls.Add(this.comboBoxDataOrderModbus);
            this.grpModbus.Controls.Add(this.txtPort);
            this.grpModbus.Controls.Add(this.label14);
            this.grpModbus.Controls.Add(this.numRegister);
            this.grpModbus.Controls.Add(this.label1);
            this.grpModbus.Controls.Add(this.label8);
            this.grpModbus.Controls.Add(this.ModbusSerialInterfaceBox);
            this.grpModbus.Controls.Add(this.comboBoxDataTypeModbus);
            this.grpModbus.Controls.Add(this.num_ModbusID);
            this.grpModbus.Controls.Add(this.label4);
            this.grpModbus.Controls.Add(this.label9);
            this.grpModbus.Controls.Add(this.txtServer);
            this.grpModbus.Controls.Add(this.label11);
            this.grpModbus.Location = new System.Drawing.Point(9, 260);
            this.grpModbus.Name = "grpModbus";
            this.grpModbus.Size = new System.Drawing.Size(369, 229);
            this.grpModbus.TabIndex = 77;
            this.grpModbus.TabStop = false;
            this.grpModbus.Text = "Modbus";
            // 
            // buttonCustomModbusConfig
            // 
            this.buttonCustomModbusConfig.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCustomModbusConfig.Location = new System.Drawing.Point(285, 19);
            this.buttonCustomModbusConfig.Name = "buttonCustomModbusConfig";
            this.buttonCustomModbusConfig.Size = new System.Drawing.Size(75, 23);
            this.buttonCustomModbusConfig.TabIndex = 88;
            this.buttonCustomModbusConfig.Text = "config";
            this.buttonCustomModbusConfig.UseVisualStyleBackColor = true;
            this.buttonCustomModbusConfig.Click += new System.EventHandler(this.ButtonCustomModbusConfig_Click);
            // 
            // buttonChangeModbusId
            // 
            this.buttonChangeModbusId.Enabled = false;
            this.buttonChangeModbusId.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonChangeModbusId.Location = new System.Drawing.Point(288, 94);
            this.buttonChangeModbusId.Name = "buttonChangeModbusId";
            this.buttonChangeModbusId.Size = new System.Drawing.Size(75, 23);
            this.buttonChangeModbusId.TabIndex = 87;
            this.buttonChangeModbusId.Text = "change";
            this.buttonChangeModbusId.UseVisualStyleBackColor = true;
            this.buttonChangeModbusId.Click += new System.EventHandler(this.ButtonChangeModbusIdClick);
            // 
            // checkBoxInputRegisterModbus
            // 
            this.checkBoxInputRegisterModbus.AutoSize = true;
            this.checkBoxInputRegisterModbus.Location = new System.Drawing.Point(105, 208);
            this.checkBoxInputRegisterModbus.Name = "checkBoxInputRegisterModbus";
            this.checkBoxInputRegisterModbus.Size = new System.Drawing.Size(92, 17);
            this.checkBoxInputRegisterModbus.TabIndex = 86;
            this.checkBoxInputRegisterModbus.Text = "Input Register";
            this.checkBoxInputRegisterModbus.UseVisualStyleBackColor = true;
            this.checkBoxInputRegisterModbus.CheckedChanged += new System.EventHandler(this.CheckBoxInputRegisterModbusCheckedChanged);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(7, 180);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(62, 13);
            this.label16.TabIndex = 85;
            this.label16.Text = "Data Order:";
            // 
            // comboBoxDataOrderModbus
            // 
            this.comboBoxDataOrderModbus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataOrderModbus.Enabled = false;
            this.comboBoxDataOrderModbus.FormattingEnabled = true;
            this.comboBoxDataOrderModbus.Items.AddRange(new object[] {
            "ABCD",
            "BADC",
            "CDAB",
            "DCBA"});
            this.comboBoxDataOrderModbus.Location = new System.Drawing.Point(106, 177);
            this.comboBoxDataOrderModbus.Name = "comboBoxDataOrderModbus";
            this.comboBoxDataOrderModbus.Size = new System.Drawing.Size(166, 21);
            this.comboBoxDataOrderModbus.Sorted = true;
            this.comboBoxDataOrderModbus.TabIndex = 84;
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(106, 72);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(170, 20);
            this.txtPort.TabIndex = 82;
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(6, 71);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(98, 13);
            this.label14.TabIndex = 83;
            this.label14.Text = "TCP Port (eg. 502):";
            // 
            // numRegister
            // 
            this.numRegister.Location = new System.Drawing.Point(106, 124);
            this.numRegister.Maximum = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.numRegister.Name = "numRegister";
            this.numRegister.Size = new System.Drawing.Size(120, 20);
            this.numRegister.TabIndex = 76;
            this.numRegister.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 126);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(79, 13);
            this.label1.TabIndex = 77;
            this.label1.Text = "Value Register:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(6, 22);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(96, 13);
            this.label8.TabIndex = 75;
            this.label8.Text = "Interface ComLine:";
            // 
            // ModbusSerialInterfaceBox
            // 
            this.ModbusSerialInterfaceBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ModbusSerialInterfaceBox.FormattingEnabled = true;
            this.ModbusSerialInterfaceBox.Location = new System.Drawing.Point(106, 19);
            this.ModbusSerialInterfaceBox.Name = "ModbusSerialInterfaceBox";
            this.ModbusSerialInterfaceBox.Size = new System.Drawing.Size(121, 21);
            this.ModbusSerialInterfaceBox.Sorted = true;
            this.ModbusSerialInterfaceBox.TabIndex = 74;
            // 
            // comboBoxDataTypeModbus
            // 
            this.comboBoxDataTypeModbus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDataTypeModbus.FormattingEnabled = true;
            this.comboBoxDataTypeModbus.Items.AddRange(new object[] {
            "Byte",
            "Float",
            "Hamilton",
            "Short"});
            this.comboBoxDataTypeModbus.Location = new System.Drawing.Point(106, 150);
            this.comboBoxDataTypeModbus.Name = "comboBoxDataTypeModbus";
            this.comboBoxDataTypeModbus.Size = new System.Drawing.Size(167, 21);
            this.comboBoxDataTypeModbus.Sorted = true;
            this.comboBoxDataTypeModbus.TabIndex = 72;
            this.comboBoxDataTypeModbus.SelectedIndexChanged += new System.EventHandler(this.ComboBoxDataTypeStirrerSelectedIndexChanged);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(6, 153);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(60, 13);
            this.label9.TabIndex = 73;
            this.label9.Text = "Data Type:";
            // 
            // txtServer
            // 
            this.txtServer.Location = new System.Drawing.Point(106, 46);
            this.txtServer.Name = "txtServer";
            this.txtServer.Size = new System.Drawing.Size(170, 20);
            this.txtServer.TabIndex = 59;
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(6, 49);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(41, 13);
            this.label11.TabIndex = 60;
            this.label11.Text = "Server:";
            // 
            // grp232
            // 
            this.grp232.Controls.Add(this.label2);
            this.grp232.Controls.Add(this.comboBoxTypeRs232);
            this.grp232.Controls.Add(this.buttonConfigRs232);
            this.grp232.Controls.Add(this.buttonSelectRs232);
            this.grp232.Controls.Add(this.label17);
            this.grp232.Controls.Add(this.RS232SerialInterfaceBox);
            this.grp232.Controls.Add(this.txtID);
            this.grp232.Controls.Add(this.label20);
            this.grp232.Location = new System.Drawing.Point(9, 59);
            this.grp232.Name = "grp232";
            this.grp232.Size = new System.Drawing.Size(369, 109);
            this.grp232.TabIndex = 82;
            this.grp232.TabStop = false;
            this.grp232.Text = "RS 232";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 77);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(34, 13);
            this.label2.TabIndex = 79;
            this.label2.Text = "Type:";
            // 
            // comboBoxTypeRs232
            // 
            this.comboBoxTypeRs232.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTypeRs232.FormattingEnabled = true;
            this.comboBoxTypeRs232.Items.AddRange(new object[] {
            "Scale_AnD_EJ",
            "Scale_Kern_PCD"});
            this.comboBoxTypeRs232.Location = new System.Drawing.Point(106, 74);
            this.comboBoxTypeRs232.Name = "comboBoxTypeRs232";
            this.comboBoxTypeRs232.Size = new System.Drawing.Size(170, 21);
            this.comboBoxTypeRs232.TabIndex = 78;
            this.comboBoxTypeRs232.SelectedIndexChanged += new System.EventHandler(this.ComboBoxTypeRs232SelectedIndexChanged);
            // 
            // buttonConfigRs232
            // 
            this.buttonConfigRs232.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonConfigRs232.Location = new System.Drawing.Point(288, 39);
            this.buttonConfigRs232.Name = "buttonConfigRs232";
            this.buttonConfigRs232.Size = new System.Drawing.Size(75, 23);
            this.buttonConfigRs232.TabIndex = 77;
            this.buttonConfigRs232.Text = "config";
            this.buttonConfigRs232.UseVisualStyleBackColor = true;
            this.buttonConfigRs232.Click += new System.EventHandler(this.ButtonConfigRs232Click);
            // 
            // buttonSelectRs232
            // 
            this.buttonSelectRs232.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSelectRs232.Location = new System.Drawing.Point(288, 17);
            this.buttonSelectRs232.Name = "buttonSelectRs232";
            this.buttonSelectRs232.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectRs232.TabIndex = 76;
            this.buttonSelectRs232.Text = "select";
            this.buttonSelectRs232.UseVisualStyleBackColor = true;
            this.buttonSelectRs232.Click += new System.EventHandler(this.ButtonSelectRs232Click);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(6, 22);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(81, 13);
            this.label17.TabIndex = 75;
            this.label17.Text = "Serial Interface:";
            // 
            // RS232SerialInterfaceBox
            // 
            this.RS232SerialInterfaceBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RS232SerialInterfaceBox.FormattingEnabled = true;
            this.RS232SerialInterfaceBox.Location = new System.Drawing.Point(106, 19);
            this.RS232SerialInterfaceBox.Name = "RS232SerialInterfaceBox";
            this.RS232SerialInterfaceBox.Size = new System.Drawing.Size(121, 21);
            this.RS232SerialInterfaceBox.Sorted = true;
            this.RS232SerialInterfaceBox.TabIndex = 74;
            this.RS232SerialInterfaceBox.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSerialInterfaceRs232SelectedIndexChanged);
            // 
            // txtID
            // 
            this.txtID.Location = new System.Drawing.Point(106, 46);
            this.txtID.Name = "txtID";
            this.txtID.Size = new System.Drawing.Size(170, 20);
            this.txtID.TabIndex = 59;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(6, 49);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(57, 13);
            this.label20.TabIndex = 60;
            this.label20.Text = "Sensor ID:";
            // 
            // checkBoxIsWritableStirrer
            // 
            this.checkBoxIsWritableStirrer.AutoSize = true;
            this.checkBoxIsWritableStirrer.Location = new System.Drawing.Point(8, 22);
            this.checkBoxIsWritableStirrer.Name = "checkBoxIsWritableStirrer";
            this.checkBoxIsWritableStirrer.Size = new System.Drawing.Size(82, 17);
            this.checkBoxIsWritableStirrer.TabIndex = 83;
            this.checkBoxIsWritableStirrer.Text = "Is Writeable";
            this.checkBoxIsWritableStirrer.UseVisualStyleBackColor = true;
            this.checkBoxIsWritableStirrer.CheckedChanged += new System.EventHandler(this.CheckBoxIsWritableStirrerCheckedChanged);
            // 
            // comboBoxOutTypeStirrer
            // 
            this.comboBoxOutTypeStirrer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOutTypeStirrer.Enabled = false;
            this.comboBoxOutTypeStirrer.FormattingEnabled = true;
            this.comboBoxOutTypeStirrer.Items.AddRange(new object[] {
            "Fixed",
            "Sensor",
            "SingleWrite"});
            this.comboBoxOutTypeStirrer.Location = new System.Drawing.Point(96, 20);
            this.comboBoxOutTypeStirrer.Name = "comboBoxOutTypeStirrer";
            this.comboBoxOutTypeStirrer.Size = new System.Drawing.Size(121, 21);
            this.comboBoxOutTypeStirrer.Sorted = true;
            this.comboBoxOutTypeStirrer.TabIndex = 84;
            this.comboBoxOutTypeStirrer.SelectedIndexChanged += new System.EventHandler(this.ComboBoxOutTypeStirrerSelectedIndexChanged);
            // 
            // txtValue
            // 
            this.txtValue.Enabled = false;
            this.txtValue.Location = new System.Drawing.Point(223, 21);
            this.txtValue.Name = "txtValue";
            this.txtValue.Size = new System.Drawing.Size(121, 20);
            this.txtValue.TabIndex = 85;
            // 
            // grpSoft
            // 
            this.grpSoft.Controls.Add(this.buttonResetSoftsensor);
            this.grpSoft.Controls.Add(this.buttonConfigSoftsensor);
            this.grpSoft.Controls.Add(this.Plugin);
            this.grpSoft.Controls.Add(this.comboBoxPluginSoftsensor);
            this.grpSoft.Location = new System.Drawing.Point(393, 376);
            this.grpSoft.Name = "grpSoft";
            this.grpSoft.Size = new System.Drawing.Size(369, 72);
            this.grpSoft.TabIndex = 88;
            this.grpSoft.TabStop = false;
            this.grpSoft.Text = "Softsensor";
            // 
            // buttonResetSoftsensor
            // 
            this.buttonResetSoftsensor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonResetSoftsensor.Location = new System.Drawing.Point(288, 45);
            this.buttonResetSoftsensor.Name = "buttonResetSoftsensor";
            this.buttonResetSoftsensor.Size = new System.Drawing.Size(75, 23);
            this.buttonResetSoftsensor.TabIndex = 77;
            this.buttonResetSoftsensor.Text = "reset";
            this.buttonResetSoftsensor.UseVisualStyleBackColor = true;
            this.buttonResetSoftsensor.Click += new System.EventHandler(this.ButtonResetSoftsensorClick);
            // 
            // buttonConfigSoftsensor
            // 
            this.buttonConfigSoftsensor.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonConfigSoftsensor.Location = new System.Drawing.Point(288, 17);
            this.buttonConfigSoftsensor.Name = "buttonConfigSoftsensor";
            this.buttonConfigSoftsensor.Size = new System.Drawing.Size(75, 23);
            this.buttonConfigSoftsensor.TabIndex = 76;
            this.buttonConfigSoftsensor.Text = "config";
            this.buttonConfigSoftsensor.UseVisualStyleBackColor = true;
            this.buttonConfigSoftsensor.Click += new System.EventHandler(this.ButtonConfigSoftsensorClick);
            // 
            // Plugin
            // 
            this.Plugin.AutoSize = true;
            this.Plugin.Location = new System.Drawing.Point(6, 22);
            this.Plugin.Name = "Plugin";
            this.Plugin.Size = new System.Drawing.Size(39, 13);
            this.Plugin.TabIndex = 75;
            this.Plugin.Text = "Plugin:";
            // 
            // comboBoxPluginSoftsensor
            // 
            this.comboBoxPluginSoftsensor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPluginSoftsensor.FormattingEnabled = true;
            this.comboBoxPluginSoftsensor.Location = new System.Drawing.Point(106, 19);
            this.comboBoxPluginSoftsensor.Name = "comboBoxPluginSoftsensor";
            this.comboBoxPluginSoftsensor.Size = new System.Drawing.Size(167, 21);
            this.comboBoxPluginSoftsensor.Sorted = true;
            this.comboBoxPluginSoftsensor.TabIndex = 74;
            // 
            // comboBoxSensorStirrer
            // 
            this.comboBoxSensorStirrer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSensorStirrer.Enabled = false;
            this.comboBoxSensorStirrer.FormattingEnabled = true;
            this.comboBoxSensorStirrer.Items.AddRange(new object[] {
            "Fixed",
            "Sensor"});
            this.comboBoxSensorStirrer.Location = new System.Drawing.Point(96, 49);
            this.comboBoxSensorStirrer.Name = "comboBoxSensorStirrer";
            this.comboBoxSensorStirrer.Size = new System.Drawing.Size(121, 21);
            this.comboBoxSensorStirrer.Sorted = true;
            this.comboBoxSensorStirrer.TabIndex = 89;
            this.comboBoxSensorStirrer.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSensorStirrerSelectedIndexChanged);
            // 
            // comboBoxValueStirrer
            // 
            this.comboBoxValueStirrer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxValueStirrer.Enabled = false;
            this.comboBoxValueStirrer.FormattingEnabled = true;
            this.comboBoxValueStirrer.Items.AddRange(new object[] {
            "Fixed",
            "Sensor"});
            this.comboBoxValueStirrer.Location = new System.Drawing.Point(223, 49);
            this.comboBoxValueStirrer.Name = "comboBoxValueStirrer";
            this.comboBoxValueStirrer.Size = new System.Drawing.Size(121, 21);
            this.comboBoxValueStirrer.Sorted = true;
            this.comboBoxValueStirrer.TabIndex = 90;
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(6, 52);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(44, 13);
            this.label15.TabIndex = 91;
            this.label15.Text = "Source:";
            // 
            // grpWrite
            // 
            this.grpWrite.Controls.Add(this.comboBoxValueStirrer);
            this.grpWrite.Controls.Add(this.label15);
            this.grpWrite.Controls.Add(this.comboBoxSensorStirrer);
            this.grpWrite.Controls.Add(this.txtValue);
            this.grpWrite.Controls.Add(this.comboBoxOutTypeStirrer);
            this.grpWrite.Controls.Add(this.checkBoxIsWritableStirrer);
            this.grpWrite.Enabled = false;
            this.grpWrite.Location = new System.Drawing.Point(393, 561);
            this.grpWrite.Name = "grpWrite";
            this.grpWrite.Size = new System.Drawing.Size(369, 78);
            this.grpWrite.TabIndex = 92;
            this.grpWrite.TabStop = false;
            // 
            // grpKryo
            // 
            this.grpKryo.Controls.Add(this.txtKryoIP);
            this.grpKryo.Controls.Add(this.lblKryoIP);
            this.grpKryo.Controls.Add(this.checkBoxEthernetKryo);
            this.grpKryo.Controls.Add(this.label19);
            this.grpKryo.Controls.Add(this.comboBoxTypeKryo);
            this.grpKryo.Controls.Add(this.label18);
            this.grpKryo.Controls.Add(this.KryoSerialInterfaceBox);
            this.grpKryo.Location = new System.Drawing.Point(393, 255);
            this.grpKryo.Name = "grpKryo";
            this.grpKryo.Size = new System.Drawing.Size(369, 115);
            this.grpKryo.TabIndex = 93;
            this.grpKryo.TabStop = false;
            this.grpKryo.Text = "Kryo";
            // 
            // txtKryoIP
            // 
            this.txtKryoIP.Location = new System.Drawing.Point(116, 79);
            this.txtKryoIP.Name = "txtKryoIP";
            this.txtKryoIP.Size = new System.Drawing.Size(157, 20);
            this.txtKryoIP.TabIndex = 83;
            // 
            // lblKryoIP
            // 
            this.lblKryoIP.AutoSize = true;
            this.lblKryoIP.Location = new System.Drawing.Point(90, 82);
            this.lblKryoIP.Name = "lblKryoIP";
            this.lblKryoIP.Size = new System.Drawing.Size(20, 13);
            this.lblKryoIP.TabIndex = 79;
            this.lblKryoIP.Text = "IP:";
            // 
            // checkBoxEthernetKryo
            // 
            this.checkBoxEthernetKryo.AutoSize = true;
            this.checkBoxEthernetKryo.Location = new System.Drawing.Point(7, 81);
            this.checkBoxEthernetKryo.Name = "checkBoxEthernetKryo";
            this.checkBoxEthernetKryo.Size = new System.Drawing.Size(66, 17);
            this.checkBoxEthernetKryo.TabIndex = 78;
            this.checkBoxEthernetKryo.Text = "Ethernet";
            this.checkBoxEthernetKryo.UseVisualStyleBackColor = true;
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(5, 49);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(34, 13);
            this.label19.TabIndex = 77;
            this.label19.Text = "Type:";
            // 
            // comboBoxTypeKryo
            // 
            this.comboBoxTypeKryo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTypeKryo.FormattingEnabled = true;
            this.comboBoxTypeKryo.Items.AddRange(new object[] {
            "Haake",
            "Huber_PB",
            "LAI",
            "OUT_Namur"});
            this.comboBoxTypeKryo.Location = new System.Drawing.Point(105, 46);
            this.comboBoxTypeKryo.Name = "comboBoxTypeKryo";
            this.comboBoxTypeKryo.Size = new System.Drawing.Size(167, 21);
            this.comboBoxTypeKryo.Sorted = true;
            this.comboBoxTypeKryo.TabIndex = 76;
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(6, 22);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(29, 13);
            this.label18.TabIndex = 75;
            this.label18.Text = "Port:";
            // 
            // KryoSerialInterfaceBox
            // 
            this.KryoSerialInterfaceBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.KryoSerialInterfaceBox.FormattingEnabled = true;
            this.KryoSerialInterfaceBox.Location = new System.Drawing.Point(106, 19);
            this.KryoSerialInterfaceBox.Name = "KryoSerialInterfaceBox";
            this.KryoSerialInterfaceBox.Size = new System.Drawing.Size(167, 21);
            this.KryoSerialInterfaceBox.Sorted = true;
            this.KryoSerialInterfaceBox.TabIndex = 74;
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(318, 9);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(57, 13);
            this.label21.TabIndex = 95;
            this.label21.Text = "Fermenter:";
            // 
            // comboBoxFermenter
            // 
            this.comboBoxFermenter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFermenter.FormattingEnabled = true;
            this.comboBoxFermenter.Items.AddRange(new object[] {
            "Fermenter01",
            "Fermenter02",
            "Fermenter03",
            "Fermenter04",
            "Fermenter05",
            "Fermenter06",
            "Fermenter07",
            "Fermenter08",
            "Fermenter09",
            "Fermenter10",
            "Fermenter11",
            "Fermenter12",
            "unused"});
            this.comboBoxFermenter.Location = new System.Drawing.Point(381, 6);
            this.comboBoxFermenter.Name = "comboBoxFermenter";
            this.comboBoxFermenter.Size = new System.Drawing.Size(168, 21);
            this.comboBoxFermenter.Sorted = true;
            this.comboBoxFermenter.TabIndex = 94;
            // 
            // grpTrace
            // 
            this.grpTrace.Controls.Add(this.buttonConfigTrace);
            this.grpTrace.Controls.Add(this.txtTracePort);
            this.grpTrace.Controls.Add(this.label24);
            this.grpTrace.Controls.Add(this.txtTraceip);
            this.grpTrace.Controls.Add(this.label22);
            this.grpTrace.Controls.Add(this.label23);
            this.grpTrace.Controls.Add(this.comboBoxTypeTrace);
            this.grpTrace.Location = new System.Drawing.Point(9, 503);
            this.grpTrace.Name = "grpTrace";
            this.grpTrace.Size = new System.Drawing.Size(369, 115);
            this.grpTrace.TabIndex = 96;
            this.grpTrace.TabStop = false;
            this.grpTrace.Text = "Trace";
            // 
            // buttonConfigTrace
            // 
            this.buttonConfigTrace.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonConfigTrace.Location = new System.Drawing.Point(285, 16);
            this.buttonConfigTrace.Name = "buttonConfigTrace";
            this.buttonConfigTrace.Size = new System.Drawing.Size(75, 23);
            this.buttonConfigTrace.TabIndex = 86;
            this.buttonConfigTrace.Text = "config";
            this.buttonConfigTrace.UseVisualStyleBackColor = true;
            this.buttonConfigTrace.Click += new System.EventHandler(this.ButtonConfigTraceClick);
            // 
            // txtTracePort
            // 
            this.txtTracePort.Location = new System.Drawing.Point(106, 45);
            this.txtTracePort.Name = "txtTracePort";
            this.txtTracePort.Size = new System.Drawing.Size(156, 20);
            this.txtTracePort.TabIndex = 84;
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(3, 48);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(98, 13);
            this.label24.TabIndex = 85;
            this.label24.Text = "TCP Port (eg. 502):";
            // 
            // txtTraceip
            // 
            this.txtTraceip.Location = new System.Drawing.Point(105, 19);
            this.txtTraceip.Name = "txtTraceip";
            this.txtTraceip.Size = new System.Drawing.Size(157, 20);
            this.txtTraceip.TabIndex = 83;
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(7, 22);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(20, 13);
            this.label22.TabIndex = 79;
            this.label22.Text = "IP:";
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(5, 74);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(34, 13);
            this.label23.TabIndex = 77;
            this.label23.Text = "Type:";
            // 
            // comboBoxTypeTrace
            // 
            this.comboBoxTypeTrace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTypeTrace.FormattingEnabled = true;
            this.comboBoxTypeTrace.Items.AddRange(new object[] {
            "Multifeed",
            "Multitrace",
            "Sensor"});
            this.comboBoxTypeTrace.Location = new System.Drawing.Point(105, 71);
            this.comboBoxTypeTrace.Name = "comboBoxTypeTrace";
            this.comboBoxTypeTrace.Size = new System.Drawing.Size(157, 21);
            this.comboBoxTypeTrace.Sorted = true;
            this.comboBoxTypeTrace.TabIndex = 76;
            // 
            // grpStirrer
            // 
            this.grpStirrer.Controls.Add(this.checkBoxAlternatingStirrer);
            this.grpStirrer.Controls.Add(this.StirrerSerialInterfaceBox);
            this.grpStirrer.Controls.Add(this.numAddStirr);
            this.grpStirrer.Controls.Add(this.label26);
            this.grpStirrer.Controls.Add(this.label25);
            this.grpStirrer.Location = new System.Drawing.Point(393, 454);
            this.grpStirrer.Name = "grpStirrer";
            this.grpStirrer.Size = new System.Drawing.Size(369, 110);
            this.grpStirrer.TabIndex = 89;
            this.grpStirrer.TabStop = false;
            this.grpStirrer.Text = "Stirrer";
            // 
            // checkBoxAlternatingStirrer
            // 
            this.checkBoxAlternatingStirrer.AutoSize = true;
            this.checkBoxAlternatingStirrer.Location = new System.Drawing.Point(9, 80);
            this.checkBoxAlternatingStirrer.Name = "checkBoxAlternatingStirrer";
            this.checkBoxAlternatingStirrer.Size = new System.Drawing.Size(76, 17);
            this.checkBoxAlternatingStirrer.TabIndex = 84;
            this.checkBoxAlternatingStirrer.Text = "Alternating";
            this.checkBoxAlternatingStirrer.UseVisualStyleBackColor = true;
            // 
            // StirrerSerialInterfaceBox
            // 
            this.StirrerSerialInterfaceBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.StirrerSerialInterfaceBox.FormattingEnabled = true;
            this.StirrerSerialInterfaceBox.Location = new System.Drawing.Point(116, 20);
            this.StirrerSerialInterfaceBox.Name = "StirrerSerialInterfaceBox";
            this.StirrerSerialInterfaceBox.Size = new System.Drawing.Size(121, 21);
            this.StirrerSerialInterfaceBox.Sorted = true;
            this.StirrerSerialInterfaceBox.TabIndex = 79;
            // 
            // numAddStirr
            // 
            this.numAddStirr.Location = new System.Drawing.Point(117, 47);
            this.numAddStirr.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numAddStirr.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numAddStirr.Name = "numAddStirr";
            this.numAddStirr.Size = new System.Drawing.Size(120, 20);
            this.numAddStirr.TabIndex = 78;
            this.numAddStirr.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(5, 49);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(45, 13);
            this.label26.TabIndex = 77;
            this.label26.Text = "Address";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(6, 22);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(81, 13);
            this.label25.TabIndex = 75;
            this.label25.Text = "Serial Interface:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(318, 35);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(51, 13);
            this.label12.TabIndex = 98;
            this.label12.Text = "Function:";
            // 
            // comboBoxFunction
            // 
            this.comboBoxFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxFunction.FormattingEnabled = true;
            this.comboBoxFunction.Items.AddRange(new object[] {
            "Additional",
            "CH4",
            "CO",
            "Counter",
            "Ethanol",
            "Glucose",
            "H2",
            "Humidity",
            "Ingas",
            "Lactate",
            "Massflow_in",
            "Massflow_out",
            "Outgas",
            "pCO2",
            "pH",
            "pO2",
            "Pressure",
            "Pump",
            "Scale",
            "Softsensor",
            "Stirrer",
            "Temperature",
            "Thermostat"});
            this.comboBoxFunction.Location = new System.Drawing.Point(381, 32);
            this.comboBoxFunction.Name = "comboBoxFunction";
            this.comboBoxFunction.Size = new System.Drawing.Size(168, 21);
            this.comboBoxFunction.Sorted = true;
            this.comboBoxFunction.TabIndex = 97;
            // 
            // grpMinMax
            // 
            this.grpMinMax.Controls.Add(this.txtSerial);
            this.grpMinMax.Controls.Add(this.lblSerial);
            this.grpMinMax.Controls.Add(this.txtUnit);
            this.grpMinMax.Controls.Add(this.txtMax);
            this.grpMinMax.Controls.Add(this.label13);
            this.grpMinMax.Controls.Add(this.txtMin);
            this.grpMinMax.Controls.Add(this.label27);
            this.grpMinMax.Controls.Add(this.label28);
            this.grpMinMax.Location = new System.Drawing.Point(393, 118);
            this.grpMinMax.Name = "grpMinMax";
            this.grpMinMax.Size = new System.Drawing.Size(369, 129);
            this.grpMinMax.TabIndex = 99;
            this.grpMinMax.TabStop = false;
            // 
            // txtSerial
            // 
            this.txtSerial.Location = new System.Drawing.Point(105, 97);
            this.txtSerial.Name = "txtSerial";
            this.txtSerial.Size = new System.Drawing.Size(157, 20);
            this.txtSerial.TabIndex = 88;
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(5, 100);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new System.Drawing.Size(71, 13);
            this.lblSerial.TabIndex = 87;
            this.lblSerial.Text = "Serialnumber:";
            // 
            // txtUnit
            // 
            this.txtUnit.Location = new System.Drawing.Point(105, 71);
            this.txtUnit.Name = "txtUnit";
            this.txtUnit.Size = new System.Drawing.Size(157, 20);
            this.txtUnit.TabIndex = 86;
            // 
            // txtMax
            // 
            this.txtMax.Location = new System.Drawing.Point(106, 45);
            this.txtMax.Name = "txtMax";
            this.txtMax.Size = new System.Drawing.Size(156, 20);
            this.txtMax.TabIndex = 84;
            this.txtMax.Text = "0";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(7, 48);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(54, 13);
            this.label13.TabIndex = 85;
            this.label13.Text = "Maximum:";
            // 
            // txtMin
            // 
            this.txtMin.Location = new System.Drawing.Point(105, 19);
            this.txtMin.Name = "txtMin";
            this.txtMin.Size = new System.Drawing.Size(157, 20);
            this.txtMin.TabIndex = 83;
            this.txtMin.Text = "0";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(7, 22);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(51, 13);
            this.label27.TabIndex = 79;
            this.label27.Text = "Minimum:";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(5, 74);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(29, 13);
            this.label28.TabIndex = 77;
            this.label28.Text = "Unit:";
            // 
            // buttonInterfaceConfiguration
            // 
            this.buttonInterfaceConfiguration.Enabled = false;
            this.buttonInterfaceConfiguration.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonInterfaceConfiguration.Location = new System.Drawing.Point(664, 12);
            this.buttonInterfaceConfiguration.Name = "buttonInterfaceConfiguration";
            this.buttonInterfaceConfiguration.Size = new System.Drawing.Size(97, 36);
            this.buttonInterfaceConfiguration.TabIndex = 100;
            this.buttonInterfaceConfiguration.Text = "Interface Configuration";
            this.buttonInterfaceConfiguration.UseVisualStyleBackColor = true;
            this.buttonInterfaceConfiguration.Visible = false;
            this.buttonInterfaceConfiguration.Click += new System.EventHandler(this.ButtonInterfaceConfigurationClick);
            // 
            // grpOPC
            // 
            this.grpOPC.Controls.Add(this.buttonConfigOpc);
            this.grpOPC.Location = new System.Drawing.Point(393, 62);
            this.grpOPC.Name = "grpOPC";
            this.grpOPC.Size = new System.Drawing.Size(368, 56);
            this.grpOPC.TabIndex = 76;
            this.grpOPC.TabStop = false;
            this.grpOPC.Text = "OPC";
            // 
            // buttonConfigOpc
            // 
            this.buttonConfigOpc.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonConfigOpc.Location = new System.Drawing.Point(15, 19);
            this.buttonConfigOpc.Name = "buttonConfigOpc";
            this.buttonConfigOpc.Size = new System.Drawing.Size(75, 23);
            this.buttonConfigOpc.TabIndex = 0;
            this.buttonConfigOpc.Text = "config";
            this.buttonConfigOpc.UseVisualStyleBackColor = true;
            this.buttonConfigOpc.Click += new System.EventHandler(this.ButtonConfigOpcClick);
            // 
            // buttonGraphColorConfiguration
            // 
            this.buttonGraphColorConfiguration.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonGraphColorConfiguration.Location = new System.Drawing.Point(558, 6);
            this.buttonGraphColorConfiguration.Name = "buttonGraphColorConfiguration";
            this.buttonGraphColorConfiguration.Size = new System.Drawing.Size(97, 47);
            this.buttonGraphColorConfiguration.TabIndex = 101;
            this.buttonGraphColorConfiguration.Text = "Graph Color Configuration";
            this.buttonGraphColorConfiguration.UseVisualStyleBackColor = true;
            this.buttonGraphColorConfiguration.Click += new System.EventHandler(this.ButtonGraphColorConfigurationClick);
            // 
            // timer2
            // 
            this.timer2.Enabled = true;
            this.timer2.Interval = 1000;
            this.timer2.Tick += new System.EventHandler(this.Timer2_Tick);
            // 
            // grpBluetooth
            // 
            this.grpBluetooth.Controls.Add(this.txtRfModId);
            this.grpBluetooth.Controls.Add(this.label3);
            this.grpBluetooth.Controls.Add(this.buttonSelectBluetooth);
            this.grpBluetooth.Controls.Add(this.label7);
            this.grpBluetooth.Controls.Add(this.BluetoothSerialInterfaceBox);
            this.grpBluetooth.Controls.Add(this.txtRfId);
            this.grpBluetooth.Controls.Add(this.label10);
            this.grpBluetooth.Location = new System.Drawing.Point(9, 181);
            this.grpBluetooth.Name = "grpBluetooth";
            this.grpBluetooth.Size = new System.Drawing.Size(369, 73);
            this.grpBluetooth.TabIndex = 83;
            this.grpBluetooth.TabStop = false;
            this.grpBluetooth.Text = "Bluetooth";
            // 
            // txtRfModId
            // 
            this.txtRfModId.Enabled = false;
            this.txtRfModId.Location = new System.Drawing.Point(288, 46);
            this.txtRfModId.Name = "txtRfModId";
            this.txtRfModId.Size = new System.Drawing.Size(75, 20);
            this.txtRfModId.TabIndex = 77;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(215, 49);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(62, 13);
            this.label3.TabIndex = 78;
            this.label3.Text = "Modbus ID:";
            // 
            // buttonSelectBluetooth
            // 
            this.buttonSelectBluetooth.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSelectBluetooth.Location = new System.Drawing.Point(288, 17);
            this.buttonSelectBluetooth.Name = "buttonSelectBluetooth";
            this.buttonSelectBluetooth.Size = new System.Drawing.Size(75, 23);
            this.buttonSelectBluetooth.TabIndex = 76;
            this.buttonSelectBluetooth.Text = "select";
            this.buttonSelectBluetooth.UseVisualStyleBackColor = true;
            this.buttonSelectBluetooth.Click += new System.EventHandler(this.ButtonSelectBluetoothClick);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(6, 22);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(81, 13);
            this.label7.TabIndex = 75;
            this.label7.Text = "Serial Interface:";
            // 
            // BluetoothSerialInterfaceBox
            // 
            this.BluetoothSerialInterfaceBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BluetoothSerialInterfaceBox.FormattingEnabled = true;
            this.BluetoothSerialInterfaceBox.Location = new System.Drawing.Point(106, 19);
            this.BluetoothSerialInterfaceBox.Name = "BluetoothSerialInterfaceBox";
            this.BluetoothSerialInterfaceBox.Size = new System.Drawing.Size(121, 21);
            this.BluetoothSerialInterfaceBox.Sorted = true;
            this.BluetoothSerialInterfaceBox.TabIndex = 74;
            // 
            // txtRfId
            // 
            this.txtRfId.Enabled = false;
            this.txtRfId.Location = new System.Drawing.Point(106, 46);
            this.txtRfId.Name = "txtRfId";
            this.txtRfId.Size = new System.Drawing.Size(78, 20);
            this.txtRfId.TabIndex = 59;
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(6, 49);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(38, 13);
            this.label10.TabIndex = 60;
            this.label10.Text = "RF ID:";
            // 
            // Config
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(773, 679);
            this.Controls.Add(this.grpBluetooth);
            this.Controls.Add(this.buttonGraphColorConfiguration);
            this.Controls.Add(this.buttonInterfaceConfiguration);
            this.Controls.Add(this.grpMinMax);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.comboBoxFunction);
            this.Controls.Add(this.grpStirrer);
            this.Controls.Add(this.grpTrace);
            this.Controls.Add(this.label21);
            this.Controls.Add(this.comboBoxFermenter);
            this.Controls.Add(this.grpKryo);
            this.Controls.Add(this.grpWrite);
            this.Controls.Add(this.grpSoft);
            this.Controls.Add(this.grp232);
            this.Controls.Add(this.grpModbus);
            this.Controls.Add(this.grpOPC);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.comboBoxInterfaceType);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.buttonSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(200, 98);
            this.Name = "Config";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Sensor Configuration";
            this.Load += new System.EventHandler(this.ConfigLoad);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ConfigKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.num_ModbusID)).EndInit();
            this.grpModbus.ResumeLayout(false);
            this.grpModbus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRegister)).EndInit();
            this.grp232.ResumeLayout(false);
            this.grp232.PerformLayout();
            this.grpSoft.ResumeLayout(false);
            this.grpSoft.PerformLayout();
            this.grpWrite.ResumeLayout(false);
            this.grpWrite.PerformLayout();
            this.grpKryo.ResumeLayout(false);
            this.grpKryo.PerformLayout();
            this.grpTrace.ResumeLayout(false);
            this.grpTrace.PerformLayout();
            this.grpStirrer.ResumeLayout(false);
            this.grpStirrer.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numAddStirr)).EndInit();
            this.grpMinMax.ResumeLayout(false);
            this.grpMinMax.PerformLayout();
            this.grpOPC.ResumeLayout(false);
            this.grpBluetooth.ResumeLayout(false);
            this.grpBluetooth.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
