/*
 * Creates or edits the configuration of an OPC-type entry in the shared globalVars.gFremdsensor
 * array through a fixed dialog. The constructor reads the shared data and a named pipe stream
 * through FillVars.ReadData, then SetMode picks New or Edit from the sensor name passed in
 * configParameter and fills the controls from the stored entry or from defaults. Each property
 * setter updates both its backing field and its control, while the control event handlers write
 * the fields directly so that setters and handlers do not call each other in a loop. Saving
 * validates the input, finds a slot in New mode, copies the form state into that slot and sends it
 * with NewPipe.WriteForeign, closing the dialog only on success.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipes;
using System.Windows.Forms;

using VeldaDor;

using EvteRexLogger;

using Microsoft.Extensions.DependencyInjection;

namespace OPC_Config
{
    public partial class OpcSensorConfig : Form
    {
        #region Dictionaries

        /// <summary>
        /// Maps the text shown in the fermenter combo to its enum value; the two-digit numbers keep
        /// Fermenter10 to Fermenter12 after Fermenter09 in the sorted list. The combo is bound to
        /// it through a BindingSource, so each item is a KeyValuePair.
        /// </summary>
        private static readonly SortedDictionary<string, Fermenter> fermenterDictionary
            = new SortedDictionary<string, Fermenter>
            {
                { "Fermenter01", Fermenter.Fermenter01 },
                { "Fermenter02", Fermenter.Fermenter02 },
                { "Fermenter03", Fermenter.Fermenter03 },
                { "Fermenter04", Fermenter.Fermenter04 },
                { "Fermenter05", Fermenter.Fermenter05 },
                { "Fermenter06", Fermenter.Fermenter06 },
                { "Fermenter07", Fermenter.Fermenter07 },
                { "Fermenter08", Fermenter.Fermenter08 },
                { "Fermenter09", Fermenter.Fermenter09 },
                { "Fermenter10", Fermenter.Fermenter10 },
                { "Fermenter11", Fermenter.Fermenter11 },
                { "Fermenter12", Fermenter.Fermenter12 },
            };

        /// <summary>
        /// Display names for the function combo; Sensortype.Additional is the fallback selection
        /// when neither the parameter nor a stored entry gives a function.
        /// </summary>
        private static readonly SortedDictionary<string, Sensortype> functionDictionary
            = new SortedDictionary<string, Sensortype>
            {
                { "Additional", Sensortype.Additional },
                { "CH4", Sensortype.CH4 },
                { "CO", Sensortype.CO },
                { "Counter", Sensortype.Counter },
                { "Ethanol", Sensortype.Ethanol },
                { "Glucose", Sensortype.Glucose },
                { "H2", Sensortype.H2 },
                { "Humidity", Sensortype.Humidity },
                { "Ingas", Sensortype.Ingas },
                { "Lactate", Sensortype.Lactate },
                { "Massflow_in", Sensortype.Massflow_in },
                { "Massflow_out", Sensortype.Massflow_out },
                { "Outgas", Sensortype.Outgas },
                { "pCO2", Sensortype.pCO2 },
                { "pH", Sensortype.pH },
                { "pO2", Sensortype.pO2 },
                { "Pressure", Sensortype.Pressure },
                { "Pump", Sensortype.Pump },
                { "Softsensor", Sensortype.Softsensor },
                { "Stirrer", Sensortype.Stirrer },
                { "Temperature", Sensortype.Temperature },
                { "Thermostat", Sensortype.Thermostat },
            };

        /// <summary>
        /// The "Unknown" entry maps to Datatype.None, which is the default of
        /// InitializeComboBoxDataType and the value ClearOpcTag sets, so a missing data type shows
        /// as "Unknown".
        /// </summary>
        private static readonly SortedDictionary<string, Fremdsensor.Datatype> datatypeDictionary
            = new SortedDictionary<string, Fremdsensor.Datatype>
            {
                { "Byte", Fremdsensor.Datatype.Byte },
                { "Double", Fremdsensor.Datatype.Double },
                { "Float", Fremdsensor.Datatype.Float },
                { "Long", Fremdsensor.Datatype.Long },
                { "Unknown", Fremdsensor.Datatype.None },
                { "Short", Fremdsensor.Datatype.Short },
                { "Single", Fremdsensor.Datatype.Single },
            };

        /// <summary>
        /// Only these two output types can be chosen; the handlers and the save path switch on
        /// exactly these values.
        /// </summary>
        private static readonly SortedDictionary<string, Fremdsensor.Outtype> outputTypeDictionary
            = new SortedDictionary<string, Fremdsensor.Outtype>
            {
                { "Fixed", Fremdsensor.Outtype.Fixed },
                { "Sensor", Fremdsensor.Outtype.Sensor },
            };

        /// <summary>
        /// Rebuilt by InitializeComboBoxSensor. The value is the position in the ListSensors result
        /// (or the appended position of a saved name), not a sensor id; it only drives the
        /// selection, and the save path reads the combo's Text instead.
        /// </summary>
        private readonly SortedDictionary<string, int> sensorDictionary = new SortedDictionary<string, int>();

        /// <summary>
        /// Same scheme as sensorDictionary for the channels of the sensor currently shown in
        /// comboBoxSensor, rebuilt by InitializeComboBoxSensorChannel.
        /// </summary>
        private readonly SortedDictionary<string, int> sensorChannelDictionary = new SortedDictionary<string, int>();

        /// <summary>
        /// Replaced by the browse result on every InitializeComboBoxServer call, and a saved server
        /// missing from that result is added to it.
        /// </summary>
        private SortedDictionary<string, int> serverDictionary;

        #endregion

        #region Fields

        /// <summary>
        /// Index of the slot in globalVars.gFremdsensor that Save writes. It is found by name in
        /// Edit mode or by GetFreeFremdSensor in New mode, and -1 makes Save stop with a message.
        /// </summary>
        private int sensorId = -1;

        private enum ConfigMode
        {
            New,
            Edit,
        }

        /// <summary>
        /// Set once by SetMode. New mode adds the name-uniqueness check and slot allocation to
        /// Save; Edit mode reuses the slot found when loading.
        /// </summary>
        private ConfigMode Mode { get; set; }

        /// <summary>
        /// False when ListSensors returned nothing and the placeholder entry was inserted; Save
        /// refuses a Sensor output while it is false.
        /// </summary>
        private bool SensorAvailable { get; set; }

        /// <summary>
        /// Counterpart of SensorAvailable for the channel list.
        /// </summary>
        private bool ChannelAvailable { get; set; }

        private bool isWritable;

        /// <summary>
        /// Setting Checked raises CheckBoxIsWritableChanged when the state changes, so this setter
        /// also enables or disables the write controls. In Edit mode, setting it to true binds the
        /// output types with Fixed selected, and the stored type is selected right after that.
        /// </summary>
        private bool IsWritable
        {
            get => isWritable;
            set
            {
                isWritable = value;
                checkBoxIsWritable.Checked = value;
            }
        }

        private bool manualConfiguration;

        /// <summary>
        /// Manual mode lets the user type the tag and pick the data type; automatic mode leaves
        /// those two controls read-only and only Browse can fill them.
        /// </summary>
        private bool ManualConfiguration
        {
            get => manualConfiguration;
            set
            {
                manualConfiguration = value;

                if (value == true)
                {
                    buttonBrowse.Enabled = false;
                    comboBoxDataType.Enabled = true;
                    textBoxOpcTag.Enabled = true;
                }
                else
                {
                    // In automatic configuration it is not necessary
                    // and not allowed to change the OPC Tag and Datatype
                    buttonBrowse.Enabled = true;
                    comboBoxDataType.Enabled = false;
                    textBoxOpcTag.Enabled = false;
                }
            }
        }

        /// <summary>
        /// NaN stands for "no value" and is shown as empty text. For example,
        /// InitializeTextBoxMinimum sets 0.0, which shows "0", and a failed parse in Save stores
        /// NaN and clears the box.
        /// </summary>
        private double minimum = double.NaN;

        private double Minimum
        {
            get => minimum;
            set
            {
                minimum = value;
                if (double.IsNaN(value))
                    textBoxMinimum.Text = string.Empty;
                else
                    textBoxMinimum.Text = value.ToString();
            }
        }

        private double maximum = double.NaN;

        private double Maximum
        {
            get => maximum;
            set
            {
                maximum = value;
                if (double.IsNaN(value))
                    textBoxMaximum.Text = string.Empty;
                else
                    textBoxMaximum.Text = value.ToString();
            }
        }

        /// <summary>
        /// Inside the setter the implicit parameter hides the field, so the field is written as
        /// this.value; in the getter, value refers to the field.
        /// </summary>
        private double value = double.NaN;

        private double Value
        {
            get => value;
            set
            {
                this.value = value;
                if (double.IsNaN(value))
                    textBoxValue.Text = string.Empty;
                else
                    textBoxValue.Text = value.ToString();
            }
        }

        /// <summary>
        /// Writing textBoxMachine.Text raises TextBoxMachineTextChanged, which stores the same
        /// string into the field directly, so the setter is not entered again.
        /// </summary>
        private string machine = string.Empty;

        private string Machine
        {
            get => machine;
            set
            {
                machine = value;
                textBoxMachine.Text = value;
            }
        }

        /// <summary>
        /// Filled by Browse or by the stored entry through this setter. The text box writes back to
        /// the field only in manual mode.
        /// </summary>
        private string opcTag = string.Empty;

        private string OpcTag
        {
            get => opcTag;
            set
            {
                opcTag = value;
                textBoxOpcTag.Text = value;
            }
        }

        private string sensorName = string.Empty;

        private string SensorName
        {
            get => sensorName;
            set
            {
                sensorName = value;
                textBoxSensorName.Text = value;
            }
        }

        private string unit = string.Empty;

        private string Unit
        {
            get => unit;
            set
            {
                unit = value;
                textBoxUnit.Text = value;
            }
        }

        /// <summary>
        /// The setter selects the matching row by value, so the data type combo has to be bound by
        /// InitializeComboBoxDataType before this is set.
        /// </summary>
        private Fremdsensor.Datatype opcTagDatatype;

        private Fremdsensor.Datatype OpcTagDatatype
        {
            get => opcTagDatatype;
            set
            {
                opcTagDatatype = value;
                comboBoxDataType.SelectedValue = value;
            }
        }

        /// <summary>
        /// Static, so every instance of the dialog shares the same data. ReadData refills it by
        /// ref, and each Sensorfunctions instance receives it by ref.
        /// </summary>
        private static Globalvars globalVars = new Globalvars();

        /// <summary>
        /// Used for two jobs: listing the OPC servers of a machine, and showing the tag selection
        /// dialog whose chosen OpcTag and OpcTagDataType are read back afterwards.
        /// </summary>
        private readonly Browser browser = new Browser();

        private readonly OpcConfigParameter configParameter;

        /// <summary>
        /// Assigned by FillVars.ReadData and reused by NewPipe in Save, so ReadData has to run
        /// before any save.
        /// </summary>
        private NamedPipeClientStream namedPipeClientStream;

        #endregion

        #region Constructor

        private static ILog<OpcSensorConfig> Log { get; } = LogProvider.GetLogger().GetService<ILog<OpcSensorConfig>>();

        /// <summary>
        /// InitializeComponent must run before Initialize because the property setters and init
        /// methods write to the designer's controls.
        /// </summary>
        public OpcSensorConfig(OpcConfigParameter configParameter)
        {
            this.configParameter = configParameter;

            InitializeComponent();
            Initialize();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// ReadData runs first because SetMode and the lookups read globalVars. The name is set
        /// before the Edit branch because InitializeWithSensorParameter searches the slot by
        /// SensorName. In New mode the write controls stay disabled as the designer left them.
        /// </summary>
        private void Initialize()
        {
            ReadData();
            SetMode();

            InitializeTextBoxName();

            if (Mode == ConfigMode.Edit)
            {
                InitializeWithSensorParameter();
            }
            else
            {
                // Fermenter.none means the caller gave no fermenter, so Fermenter01 is
                // preselected.
                if (configParameter.Fermenter != Fermenter.none)
                    InitializeComboBoxFermenter(configParameter.Fermenter);
                else
                    InitializeComboBoxFermenter(Fermenter.Fermenter01);

                if (configParameter.Function != Sensortype.undefined)
                    InitializeComboBoxFunction(configParameter.Function);
                else
                    InitializeComboBoxFunction(Sensortype.Additional);

                InitializeComboBoxDataType();
                InitializeComboBoxServer();
                InitializeTextBoxMinimum();
                InitializeTextBoxMaximum();
                InitializeTextBoxUnit();
            }
        }

        /// <summary>
        /// An empty name from the caller gets the default "OPC_Sensor"; Save still checks in New
        /// mode whether it is already in use.
        /// </summary>
        private void InitializeTextBoxName()
        {
            if (configParameter.SensorName == string.Empty)
                SensorName = "OPC_Sensor";
            else
                SensorName = configParameter.SensorName;
        }

        private void InitializeTextBoxMinimum()
        {
            Minimum = 0.0;
        }

        private void InitializeTextBoxMaximum()
        {
            Maximum = 0.0;
        }

        private void InitializeTextBoxUnit()
        {
            Unit = "%";
        }

        /// <summary>
        /// Loads the slot with the same name, but only OPC-type entries fill the controls. A
        /// fermenter or function passed in configParameter overrides the stored one. stFermenter
        /// holds the enum name that Save writes with ToString(), which is why Enum.Parse can read
        /// it back.
        /// </summary>
        private void InitializeWithSensorParameter()
        {
            sensorId = Fremdsensor.SearchFremdSensor(globalVars.gFremdsensor, globalVars.NO_OF_FREMDSENSOREN, SensorName);

            Fremdsensor fremdsensor = globalVars.gFremdsensor[sensorId];

            if (sensorId >= 0)
            {
                switch (fremdsensor.Sensortyp)
                {
                    case Fremdsensor.ForeignType.OPC:
                        if (configParameter.Fermenter != Fermenter.none)
                            InitializeComboBoxFermenter(configParameter.Fermenter);
                        else
                            InitializeComboBoxFermenter((Fermenter)Enum.Parse(typeof(Fermenter), fremdsensor.stFermenter));

                        if (configParameter.Function != Sensortype.undefined)
                            InitializeComboBoxFunction(configParameter.Function);
                        else
                            InitializeComboBoxFunction(fremdsensor.Sensortype);

                        // Machine is set before the server list is built because
                        // InitializeComboBoxServer browses the servers of textBoxMachine.Text.
                        Machine = fremdsensor.stMachine;

                        InitializeComboBoxServer(fremdsensor.stServer);

                        OpcTag = fremdsensor.stTag;
                        InitializeComboBoxDataType(fremdsensor.Datentyp);

                        IsWritable = fremdsensor.bWriteable;

                        if (IsWritable == true)
                        {
                            InitializeComboBoxOutputType(fremdsensor.OutputType);
                            switch (fremdsensor.OutputType)
                            {
                                case Fremdsensor.Outtype.Fixed:
                                    Value = fremdsensor.dfOutValue;
                                    break;
                                case Fremdsensor.Outtype.Sensor:
                                    // stOutSource holds "sensor.channel", as Save writes it, and a
                                    // value such as "S1.Ch2" splits into "S1" and "Ch2" to
                                    // preselect both combos. Any other count of parts falls back
                                    // to the first listed entries.
                                    string[] splittedOutSource = fremdsensor.stOutSource.Split('.');
                                    if (splittedOutSource.Length == 2)
                                    {
                                        InitializeComboBoxSensor(splittedOutSource[0]);
                                        InitializeComboBoxSensorChannel(splittedOutSource[1]);
                                    }
                                    else
                                    {
                                        InitializeComboBoxSensor();
                                        InitializeComboBoxSensorChannel();
                                    }
                                    break;
                            }
                        }

                        // The stored float limits widen to double here and are narrowed back to
                        // float in Save.
                        Minimum = fremdsensor.flMinimum;
                        Maximum = fremdsensor.flMaximum;
                        Unit = fremdsensor.stUnit;
                        break;
                }
            }
        }

        /// <summary>
        /// Binding a new BindingSource over the dictionary turns each pair into an item, with Key
        /// shown and Value returned as SelectedValue, so setting SelectedValue to the enum selects
        /// its row.
        /// </summary>
        private void InitializeComboBoxFermenter(Fermenter fermenter = Fermenter.Fermenter01)
        {

            comboBoxFermenter.DataSource = new BindingSource(fermenterDictionary, null);
            comboBoxFermenter.DisplayMember = "Key";
            comboBoxFermenter.ValueMember = "Value";
            comboBoxFermenter.SelectedValue = fermenter;
            comboBoxFermenter.Enabled = true;
        }

        private void InitializeComboBoxFunction(Sensortype sensortype = Sensortype.Additional)
        {
            comboBoxFunction.DataSource = new BindingSource(functionDictionary, null);
            comboBoxFunction.DisplayMember = "Key";
            comboBoxFunction.ValueMember = "Value";
            comboBoxFunction.SelectedValue = sensortype;
            comboBoxFunction.Enabled = true;
        }

        /// <summary>
        /// The combo is always left disabled here; only turning on manual configuration enables it.
        /// </summary>
        private void InitializeComboBoxDataType(Fremdsensor.Datatype datatype = Fremdsensor.Datatype.None)
        {
            comboBoxDataType.DataSource = new BindingSource(datatypeDictionary, null);
            comboBoxDataType.DisplayMember = "Key";
            comboBoxDataType.ValueMember = "Value";
            comboBoxDataType.SelectedValue = datatype;
            comboBoxDataType.Enabled = false;
        }

        /// <summary>
        /// A saved server that the browse result lacks is appended with value Count so it can still
        /// be selected. For example, with two browsed servers holding values 0 and 1, a missing
        /// saved server gets 2. With no saved server, the first sorted entry is selected when any
        /// exist. Exceptions from GetOpcServers are not caught here.
        /// </summary>
        private void InitializeComboBoxServer(string server = "")
        {
            serverDictionary = browser.GetOpcServers(textBoxMachine.Text);

            if (server != string.Empty && !serverDictionary.ContainsKey(server))
            {
                serverDictionary.Add(server, serverDictionary.Count);
            }

            comboBoxServer.DataSource = new BindingSource(serverDictionary, null);
            comboBoxServer.DisplayMember = "Key";
            comboBoxServer.ValueMember = "Value";

            if (server == string.Empty)
            {
                // With no saved server the first entry is taken when the browse result contains
                // at least one server.
                if (serverDictionary.Count > 0)
                    comboBoxServer.SelectedIndex = 0;
            }
            else
            {
                comboBoxServer.SelectedValue = serverDictionary[server];
            }

            comboBoxServer.Enabled = true;
        }

        /// <summary>
        /// Values are the positions in the ListSensors result, so value 0, which is selected when
        /// no name is given, is the first sensor returned, not necessarily the first one in the
        /// sorted list. Duplicate names would make Add throw. An empty list gets a placeholder
        /// entry with value 0, and the combo is disabled.
        /// </summary>
        private void InitializeComboBoxSensor(string sensorName = "")
        {
            int key = 0;

            sensorDictionary.Clear();

            Sensorfunctions sensorfunctions = new Sensorfunctions(ref globalVars);

            foreach (string name in sensorfunctions.ListSensors(null, null))
            {
                sensorDictionary.Add(name, key);
                key++;
            }

            if (sensorName != string.Empty && !sensorDictionary.ContainsKey(sensorName))
            {
                sensorDictionary.Add(sensorName, sensorDictionary.Count);
            }

            if (sensorDictionary.Count == 0)
            {
                sensorDictionary.Add("No Sensor available!", key);
                SensorAvailable = false;
            }
            else
            {
                SensorAvailable = true;
            }

            comboBoxSensor.DataSource = new BindingSource(sensorDictionary, null);
            comboBoxSensor.DisplayMember = "Key";
            comboBoxSensor.ValueMember = "Value";

            if (sensorName != string.Empty)
            {
                comboBoxSensor.SelectedValue = sensorDictionary[sensorName];
            }
            else
            {
                comboBoxSensor.SelectedValue = 0;
            }

            if (!SensorAvailable)
            {
                comboBoxSensor.Enabled = false;
                return;
            }

            comboBoxSensor.Enabled = true;
        }

        /// <summary>
        /// The channel list is queried for comboBoxSensor.Text, so the sensor combo must already be
        /// bound and selected. When the sensor list holds only its placeholder, the placeholder
        /// text is what gets queried.
        /// </summary>
        private void InitializeComboBoxSensorChannel(string channelName = "")
        {
            int key = 0;

            sensorChannelDictionary.Clear();

            Sensorfunctions sensorfunctions = new Sensorfunctions(ref globalVars);

            foreach (string name in sensorfunctions.ListSensorElements(comboBoxSensor.Text, null))
            {
                sensorChannelDictionary.Add(name, key);
                key++;
            }

            if (channelName != string.Empty && !sensorChannelDictionary.ContainsKey(channelName))
            {
                sensorChannelDictionary.Add(channelName, sensorChannelDictionary.Count);
            }

            if (sensorChannelDictionary.Count == 0)
            {
                sensorChannelDictionary.Add("No Channel available!", key);
                ChannelAvailable = false;
            }
            else
            {
                ChannelAvailable = true;
            }

            comboBoxSensorChannel.DataSource = new BindingSource(sensorChannelDictionary, null);
            comboBoxSensorChannel.DisplayMember = "Key";
            comboBoxSensorChannel.ValueMember = "Value";

            if (channelName != string.Empty)
            {
                comboBoxSensorChannel.SelectedValue = sensorChannelDictionary[channelName];
            }
            else
            {
                comboBoxSensorChannel.SelectedValue = 0;
            }

            if (!ChannelAvailable)
            {
                comboBoxSensorChannel.Enabled = false;
                return;
            }

            comboBoxSensorChannel.Enabled = true;
        }

        /// <summary>
        /// Fixed is the default used when EnableWritableObjects turns writing on.
        /// </summary>
        private void InitializeComboBoxOutputType(Fremdsensor.Outtype outtype = Fremdsensor.Outtype.Fixed)
        {
            comboBoxOutputType.DataSource = new BindingSource(outputTypeDictionary, null);
            comboBoxOutputType.DisplayMember = "Key";
            comboBoxOutputType.ValueMember = "Value";
            comboBoxOutputType.SelectedValue = outtype;
            comboBoxOutputType.Enabled = true;
        }

        /// <summary>
        /// Edit mode is chosen only when a name is given and FindSensor classifies it as Foreign.
        /// An unknown name, or one that belongs to another kind of sensor, opens in New mode with
        /// that name prefilled, and Save then rejects it through CheckName if the name is in use.
        /// </summary>
        private void SetMode()
        {
            if (configParameter.SensorName != string.Empty)
            {
                Sensorfunctions sensorfunctions = new Sensorfunctions(ref globalVars);
                Sensorfunctions.SensortypeHw sensortypeHw = sensorfunctions.FindSensor(configParameter.SensorName);
                if (sensortypeHw == Sensorfunctions.SensortypeHw.Foreign)
                {
                    Mode = ConfigMode.Edit;
                }
                else
                {
                    Mode = ConfigMode.New;
                }
            }
            else
            {
                Mode = ConfigMode.New;
            }
        }

        /// <summary>
        /// Fills globalVars and assigns namedPipeClientStream, which Save later hands to NewPipe.
        /// </summary>
        private void ReadData()
        {
            FillVars.ReadData(ref globalVars, ref namedPipeClientStream);
        }

        /// <summary>
        /// Binding with the default Fixed selection enables the value box and leaves the sensor
        /// combos disabled, which matches what the Fixed case of
        /// ComboBoxOutputTypeSelectionChangeCommitted sets.
        /// </summary>
        private void EnableWritableObjects()
        {
            InitializeComboBoxOutputType();

            textBoxValue.Enabled = true;
        }

        /// <summary>
        /// Unbinding empties the output type list. Setting Value to NaN clears the text, so no
        /// stale fixed value shows when writing is turned on again.
        /// </summary>
        private void DisableWritableObjects()
        {
            DisableSensorComboBoxes();

            comboBoxOutputType.DataSource = null;
            comboBoxOutputType.Enabled = false;
            Value = double.NaN;
            textBoxValue.Enabled = false;
        }

        private void DisableSensorComboBoxes()
        {
            comboBoxSensor.Enabled = false;
            comboBoxSensorChannel.Enabled = false;

            comboBoxSensor.DataSource = null;
            comboBoxSensorChannel.DataSource = null;
        }

        /// <summary>
        /// The sensor list must be built first because the channel list reads comboBoxSensor.Text.
        /// </summary>
        private void EnableSensorComboBoxes()
        {
            InitializeComboBoxSensor();
            InitializeComboBoxSensorChannel();
        }

        /// <summary>
        /// Run when the user commits a new server, so the tag and data type chosen under the
        /// previous server are not saved together with the new one.
        /// </summary>
        private void ClearOpcTag()
        {
            OpcTag = string.Empty;
            OpcTagDatatype = Fremdsensor.Datatype.None;
        }

        #endregion

        #region Events

        #region Button Events

        /// <summary>
        /// Re-lists the servers of the current machine text with no saved server, so the first
        /// entry gets selected. F5 reaches this handler through ConfigKeyDown.
        /// </summary>
        private void ButtonRefreshClick(object sender, EventArgs e)
        {
            buttonRefresh.Enabled = false;
            InitializeComboBoxServer();
            buttonRefresh.Enabled = true;
        }

        /// <summary>
        /// The dialog browses the selected server on the machine in the text box. An empty OpcTag
        /// afterwards means nothing was chosen, and the current tag is kept. Only
        /// OpcConnectionException is caught, shown and logged.
        /// </summary>
        private void ButtonBrowseClick(object sender, EventArgs e)
        {
            try
            {
                browser.ShowDialog(comboBoxServer.Text, textBoxMachine.Text);
                if (browser.OpcTag != string.Empty)
                {
                    OpcTag = browser.OpcTag;
                    OpcTagDatatype = browser.OpcTagDataType;
                }
            }
            catch (OpcConnectionException ex)
            {
                MessageBox.Show(ex.Message, "Connection Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Log.Warning("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Checks run in a fixed order: name, minimum, maximum, then in New mode name uniqueness
        /// and slot allocation, then a usable slot, then the write settings. Each failure marks its
        /// control with a tooltip and returns before the slot is touched, so a rejected save leaves
        /// globalVars unchanged.
        /// </summary>
        private void ButtonSaveClick(object sender, EventArgs e)
        {
            if (textBoxSensorName.Text == string.Empty)
            {
                textBoxSensorName.SelectAll();
                textBoxSensorName.Select();

                toolTip.Show(string.Empty, textBoxSensorName, 0);
                toolTip.Show("Please enter a valid Sensorname!", textBoxSensorName);
                return;
            }

            try
            {
                // double.Parse uses the current culture, like ToString in the setters, so a shown
                // value reads back. An empty box throws, which stores NaN and stops the save.
                Minimum = double.Parse(textBoxMinimum.Text);
            }
            catch (Exception)
            {
                Minimum = double.NaN;

                textBoxMinimum.SelectAll();
                textBoxMinimum.Select();

                toolTip.Show(string.Empty, textBoxMinimum, 0);
                toolTip.Show("Please enter a valid value!", textBoxMinimum);
                return;
            }

            try
            {
                Maximum = double.Parse(textBoxMaximum.Text);
            }
            catch (Exception)
            {
                Maximum = double.NaN;

                textBoxMaximum.SelectAll();
                textBoxMaximum.Select();

                toolTip.Show(string.Empty, textBoxMaximum, 0);
                toolTip.Show("Please enter a valid value!", textBoxMaximum);
                return;
            }

            if (Mode == ConfigMode.New)
            {
                // CheckName returning true means the name is already taken.
                if (Globalvars.CheckName(textBoxSensorName.Text, globalVars))
                {
                    textBoxSensorName.SelectAll();
                    textBoxSensorName.Select();

                    toolTip.Show(string.Empty, textBoxSensorName, 0);
                    toolTip.Show("Sensorname already in use!", textBoxSensorName);
                    return;
                }

                // In Edit mode sensorId keeps the slot found when loading, so no new slot is
                // allocated.
                sensorId = Fremdsensor.GetFreeFremdSensor(globalVars.gFremdsensor, globalVars.NO_OF_FREMDSENSOREN);
            }

            if (sensorId == -1)
            {
                MessageBox.Show("All possible Sensors in use!");
                return;
            }

            // A Fixed output needs a parseable value, and a Sensor output needs real entries
            // rather than placeholders; the channel is checked before the sensor.
            if (checkBoxIsWritable.Checked)
            {
                if (comboBoxOutputType.SelectedValue is Fremdsensor.Outtype)
                {
                    switch ((Fremdsensor.Outtype)comboBoxOutputType.SelectedValue)
                    {
                        case Fremdsensor.Outtype.Fixed:
                            try
                            {
                                Value = double.Parse(textBoxValue.Text);
                            }
                            catch (Exception)
                            {
                                Value = double.NaN;

                                textBoxValue.SelectAll();
                                textBoxValue.Select();

                                toolTip.Show(string.Empty, textBoxValue, 0);
                                toolTip.Show("Please enter a valid Output value!", textBoxValue);
                                return;
                            }
                            break;
                        case Fremdsensor.Outtype.Sensor:
                            if (!ChannelAvailable)
                            {
                                comboBoxSensorChannel.Select();
                                toolTip.Show(string.Empty, comboBoxSensorChannel, 0);
                                toolTip.Show("No channel available!", comboBoxSensorChannel);
                                return;
                            }
                            if (!SensorAvailable)
                            {
                                comboBoxSensor.Select();
                                toolTip.Show(string.Empty, comboBoxSensor, 0);
                                toolTip.Show("No sensor available!", comboBoxSensor);
                                return;
                            }
                            break;
                    }
                }
            }

            // Copies the form state into the slot. The fermenter is stored as its enum name, the
            // server as the shown combo text, and the unit straight from its text box. The limits
            // are narrowed to float, so for example 0.1 becomes the nearest float value.
            using (Fremdsensor fremdsensor = globalVars.gFremdsensor[sensorId])
            {
                fremdsensor.stName = SensorName;
                fremdsensor.Sensortyp = Fremdsensor.ForeignType.OPC;
                fremdsensor.stFermenter = ((Fermenter)comboBoxFermenter.SelectedValue).ToString();
                fremdsensor.Sensortype = (Sensortype)comboBoxFunction.SelectedValue;
                fremdsensor.stMachine = Machine;
                fremdsensor.stServer = comboBoxServer.Text;
                fremdsensor.stTag = OpcTag;
                fremdsensor.Datentyp = OpcTagDatatype;
                fremdsensor.bWriteable = IsWritable;
                fremdsensor.flMinimum = (float)Minimum;
                fremdsensor.flMaximum = (float)Maximum;
                fremdsensor.stUnit = textBoxUnit.Text;

                if (IsWritable)
                {
                    fremdsensor.OutputType = (Fremdsensor.Outtype)comboBoxOutputType.SelectedValue;
                    if (comboBoxOutputType.SelectedValue is Fremdsensor.Outtype)
                    {
                        switch ((Fremdsensor.Outtype)comboBoxOutputType.SelectedValue)
                        {
                            case Fremdsensor.Outtype.Fixed:
                                // Fixed stores a bare "." as source, while Sensor stores
                                // "sensor.channel", the form InitializeWithSensorParameter splits
                                // on load. A dot inside either name would give more than two parts
                                // on reload.
                                fremdsensor.stOutSource = ".";
                                break;
                            case Fremdsensor.Outtype.Sensor:
                                fremdsensor.stOutSource = comboBoxSensor.Text + "." + comboBoxSensorChannel.Text;
                                break;
                        }
                    }
                    fremdsensor.dfOutValue = (float)Value;
                }

                // NewPipe reuses the stream opened by ReadData, with globalVars.TIMEOUT. On true
                // the dialog closes. On false or on any exception a message box shows and the form
                // stays open with its input.
                using (NewPipe newPipe = new NewPipe(ref namedPipeClientStream, globalVars.TIMEOUT))
                {
                    try
                    {
                        if (newPipe.WriteForeign(sensorId, ref globalVars))
                        {
                            Close();
                        }
                        else
                        {
                            MessageBox.Show("Cant save configuration!");
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Communication Error");
                    }
                }
            }
        }

        #endregion Button Events

        #region Control Events

        /// <summary>
        /// Writes the field, not the property, because the property setter would write the text box
        /// again.
        /// </summary>
        private void TextBoxSensorNameTextChanged(object sender, EventArgs e)
        {
            sensorName = textBoxSensorName.Text;
        }

        /// <summary>
        /// Spaces and dots are dropped as they are typed; a dot would clash with the dot separator
        /// used in stOutSource.
        /// </summary>
        private void TextBoxSensorNameKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Space:
                case Keys.OemPeriod:
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        private void TextBoxMachineTextChanged(object sender, EventArgs e)
        {
            machine = textBoxMachine.Text;
        }

        /// <summary>
        /// In automatic mode the box is disabled and the field is set through the property, so only
        /// manual edits are taken over here.
        /// </summary>
        private void TextBoxOpcTagTextChanged(object sender, EventArgs e)
        {
            if (ManualConfiguration)
            {
                opcTag = textBoxOpcTag.Text;
            }
        }

        /// <summary>
        /// Key filtering is delegated to InputValidation.Numeric; Save still parses the text and
        /// rejects what fails.
        /// </summary>
        private void TextBoxValueKeyPress(object sender, KeyPressEventArgs e)
        {
            InputValidation.Numeric(textBoxValue, e);
        }

        private void TextBoxMinimumKeyPress(object sender, KeyPressEventArgs e)
        {
            InputValidation.Numeric(textBoxMinimum, e);
        }

        private void TextBoxMaximumKeyPress(object sender, KeyPressEventArgs e)
        {
            InputValidation.Numeric(textBoxMaximum, e);
        }

        private void ComboBoxServerSelectionChangeCommitted(object sender, EventArgs e)
        {
            ClearOpcTag();
        }

        /// <summary>
        /// Writes the field directly, because setting OpcTagDatatype would only re-select the row
        /// the user just picked.
        /// </summary>
        private void ComboBoxDataTypeSelectionChangeCommitted(object sender, EventArgs e)
        {
            opcTagDatatype = (Fremdsensor.Datatype)comboBoxDataType.SelectedValue;
        }

        /// <summary>
        /// A newly committed sensor rebuilds the channel list for it and selects that list's first
        /// listed channel.
        /// </summary>
        private void ComboBoxSensorSelectionChangeCommitted(object sender, EventArgs e)
        {
            InitializeComboBoxSensorChannel();
        }

        /// <summary>
        /// Any value other than Sensor, including a SelectedValue that is not an Outtype, is
        /// treated like Fixed: the value box is on and the sensor combos are cleared.
        /// </summary>
        private void ComboBoxOutputTypeSelectionChangeCommitted(object sender, EventArgs e)
        {
            if (comboBoxOutputType.SelectedValue is Fremdsensor.Outtype)
            {
                switch ((Fremdsensor.Outtype)comboBoxOutputType.SelectedValue)
                {
                    case Fremdsensor.Outtype.Fixed:
                    default:
                        textBoxValue.Enabled = true;
                        DisableSensorComboBoxes();
                        break;
                    case Fremdsensor.Outtype.Sensor:
                        textBoxValue.Enabled = false;
                        EnableSensorComboBoxes();
                        break;
                }
            }
            else
            {
                textBoxValue.Enabled = true;
                DisableSensorComboBoxes();
            }
        }

        /// <summary>
        /// Raised by both the user and the IsWritable setter. It writes the field directly because
        /// the setter would set Checked again.
        /// </summary>
        private void CheckBoxIsWritableChanged(object sender, EventArgs e)
        {
            if (checkBoxIsWritable.Checked)
            {
                isWritable = true;
                EnableWritableObjects();
            }
            else
            {
                isWritable = false;
                DisableWritableObjects();
            }
        }

        private void CheckBoxManualConfigurationCheckedChanged(object sender, EventArgs e)
        {
            ManualConfiguration = checkBoxManualConfiguration.Checked;
        }

        /// <summary>
        /// KeyPreview lets the form see keys before its controls do, and any key hides an open
        /// tooltip. Escape closes without saving, and F5 and Ctrl+S run the same handlers as their
        /// buttons through PerformClick.
        /// </summary>
        private void ConfigKeyDown(object sender, KeyEventArgs e)
        {
            toolTip.Hide(this);
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
            else if (e.KeyCode == Keys.F5)
            {
                buttonRefresh.PerformClick();
            }
            else if (e.Control && e.KeyCode == Keys.S)
            {
                buttonSave.PerformClick();
            }
        }

        #endregion Control Events

        #endregion
    }
}
