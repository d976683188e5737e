/*
 * Dialog that lets the user bind each of the six calculation inputs either to a host sensor value
 * or to a constant. On load it creates one row of controls per parameter and fills the sensor
 * lists through Sensorfunctions. It then shows either defaults, when no slot is assigned, or the
 * slot's stored settings, and each row's Constant checkbox decides which of its controls can be
 * edited. OK writes the rows into Calculations.v at Calculations.iSensor, claiming a free slot
 * first when needed, and sets Calculations.gbSaveIntern so the plugin reports a save. The form
 * works directly on the plugin's static state.
 */
using VeldaDor;
using EvteRexLogger;
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace plgCerOurRq
{
    public partial class ConfigWindow : Form
    {
        /// <summary>
        /// Set by the constructor and used only to build Sensorfunctions; loading and saving go
        /// through Calculations.v.
        /// </summary>
        public VeldaDor.Globalvars gv;
        public static int giNoOfInterfaces;
        public static int giNoOfBlueInOne;
        public static int giNoOfFermenter;
        public static int giNoOfSinglesensor;
        public static int giNoOfFremdsensor;
        public static int giNoOfSoftsensor;
        public static int giNoOfBACCom;
        private static EvteRexLogger.ILog<ConfigWindow> Log { get; } = LogProvider.GetLogger().GetService<EvteRexLogger.ILog<ConfigWindow>>();
        /// <summary>
        /// One row per parameter: the name label, the sensor and value pickers, a data label, the
        /// Constant checkbox and the text box for the constant.
        /// </summary>
        private struct ConfigFields
        {
            public Label lblName;
            public ComboBox cmbSensor;
            public ComboBox cmbValue;
            public TextBox txtValue;
            public Label lblsSensorData;
            public CheckBox chkSensor;
        }
        /// <summary>
        /// Only the first Calculations.NO_OF_PARAMS entries get controls in CalculationsForm_Load,
        /// and every loop stops at that count.
        /// </summary>
        private ConfigFields[] SensorSelector = new ConfigFields[9];

        public ConfigWindow(ref VeldaDor.Globalvars v)
        {
            // The reference is stored before InitializeComponent; the parameter rows are built
            // later, in the Load handler.
            gv = v;
            InitializeComponent();
        }
        #region Functions

        /// <summary>
        /// Refresh to get the actual data in the Sensor View
        /// </summary>
        private void RefreshSensorView()
        {
            try
            {
                // Runs after the rows exist; each row's pickers are emptied and its sensor picker
                // is refilled with the full sensor list, which is requested again for every row.
                for (int i = 0; i < Calculations.NO_OF_PARAMS; i++)
                {
                    ComboBox comboSensor = SensorSelector[i].cmbSensor;
                    ComboBox comboValue = SensorSelector[i].cmbValue;
                    comboSensor.Items.Clear();
                    comboValue.Items.Clear();
                    Sensorfunctions calc = new Sensorfunctions(ref gv);
                    string[] stliste = calc.ListSensors("", null);

                    if (stliste.Length != 0)
                    {
                        foreach (string j in stliste)
                            comboSensor.Items.Add(j);
                    }
                }

                // These texts replace the placeholder "Sensor i" and must follow ParameterNames
                // order.
                SensorSelector[0].lblName.Text = "Flow Rate [l/h]";
                SensorSelector[1].lblName.Text = "Volume [l]";
                SensorSelector[2].lblName.Text = "CO2 at inlet [Vol.%]";
                SensorSelector[3].lblName.Text = "O2 at inlet [Vol.%]";
                SensorSelector[4].lblName.Text = "CO2 at outlet [Vol.%]";
                SensorSelector[5].lblName.Text = "O2 at outlet [Vol.%]";
                #region Default-Werte

                // No slot yet, so every row starts as a constant: flow and volume 1, inlet CO2
                // 0.04 and inlet O2 20.97 percent, both outlet readings 1; ToString uses the
                // current culture, as does float.Parse in ButtonOkClick.
                if (Calculations.iSensor < 0)
                {
                    SensorSelector[0].txtValue.Text = "1";
                    SensorSelector[0].chkSensor.Checked = true;
                    SensorSelector[1].txtValue.Text = "1";
                    SensorSelector[1].chkSensor.Checked = true;
                    SensorSelector[2].txtValue.Text = (0.04f).ToString();
                    SensorSelector[2].chkSensor.Checked = true;
                    SensorSelector[3].txtValue.Text = (20.97f).ToString();
                    SensorSelector[3].chkSensor.Checked = true;
                    SensorSelector[4].txtValue.Text = "1";
                    SensorSelector[4].chkSensor.Checked = true;
                    SensorSelector[5].txtValue.Text = "1";
                    SensorSelector[5].chkSensor.Checked = true;
                }

                #endregion

                // Also called directly, because rows that stay unchecked raise no CheckedChanged
                // and still need their enabled state set.
                RefreshCheckbox();
            }
            catch (Exception ex)
            {
                Log.Warning("Error in RefreshSensorView ", ex);
            }
        }

        private void RefreshCheckbox()
        {
            // A checked row allows editing only of the constant's text box; an unchecked row
            // allows editing only of the two pickers.
            for (int i = 0; i < Calculations.NO_OF_PARAMS; i++)
            {
                if (SensorSelector[i].chkSensor.Checked == true)
                {
                    SensorSelector[i].txtValue.Enabled = true;
                    SensorSelector[i].cmbSensor.Enabled = false;
                    SensorSelector[i].cmbValue.Enabled = false;
                }
                else
                {
                    SensorSelector[i].txtValue.Enabled = false;
                    SensorSelector[i].cmbSensor.Enabled = true;
                    SensorSelector[i].cmbValue.Enabled = true;
                }
            }
        }

        private void CalculationsForm_Load(object sender, EventArgs e)
        {
            try
            {


                // Rows are created in code, one every 30 pixels from y = 30, so the last row sits
                // at y = 180, well above the OK button at 442.
                for (int i = 0; i < Calculations.NO_OF_PARAMS; i++)
                {
                    SensorSelector[i].cmbSensor = new ComboBox();
                    SensorSelector[i].cmbValue = new ComboBox();
                    SensorSelector[i].lblName = new Label();
                    SensorSelector[i].lblsSensorData = new Label();
                    SensorSelector[i].chkSensor = new CheckBox();
                    SensorSelector[i].txtValue = new TextBox();

                    SensorSelector[i].lblName.Location = new Point(15, i * 30 + 30);
                    SensorSelector[i].lblName.Text = "Sensor " + i;
                    SensorSelector[i].lblName.Size = new Size(150, 13);

                    SensorSelector[i].cmbSensor.Location = new Point(170, i * 30 + 30);
                    SensorSelector[i].cmbSensor.Size = new Size(100, 13);
                    // comboSensor_SelectedIndexChanged finds its row from the number after this
                    // prefix, so the prefix must stay "comboSensor".
                    SensorSelector[i].cmbSensor.Name = "comboSensor" + i;

                    SensorSelector[i].cmbValue.Location = new Point(280, i * 30 + 30);
                    SensorSelector[i].cmbValue.Size = new Size(100, 13);
                    SensorSelector[i].cmbValue.Name = "comboValue" + i;

                    SensorSelector[i].lblsSensorData = new Label();
                    SensorSelector[i].lblsSensorData.Location = new Point(400, i * 30 + 30);
                    SensorSelector[i].lblsSensorData.Text = "---";
                    SensorSelector[i].lblsSensorData.Size = new Size(100, 13);

                    SensorSelector[i].chkSensor.Location = new Point(500, i * 30 + 30);
                    SensorSelector[i].chkSensor.Name = "chkConstant" + i;
                    SensorSelector[i].chkSensor.Checked = false;
                    // The handler is attached before RefreshSensorView and the stored-settings
                    // block below set Checked, so those assignments also update the enabled state.
                    SensorSelector[i].chkSensor.CheckedChanged += new EventHandler(CheckboxCheckedChanged);
                    SensorSelector[i].chkSensor.Text = "Constant";

                    SensorSelector[i].txtValue.Location = new Point(600, i * 30 + 30);
                    SensorSelector[i].txtValue.Size = new Size(100, 13);

                    SensorSelector[i].cmbSensor.SelectedIndexChanged += new EventHandler(comboSensor_SelectedIndexChanged);
                    SensorSelector[i].cmbSensor.SelectionChangeCommitted += new EventHandler(comboSensor_SelectionChangeCommitted);
                    SensorSelector[i].cmbValue.SelectedIndexChanged += new EventHandler(comboValue_SelectedIndexChanged);
                    SensorSelector[i].cmbValue.SelectionChangeCommitted += new EventHandler(comboValue_SelectionChangeCommitted);

                    this.Controls.Add(SensorSelector[i].cmbSensor);
                    this.Controls.Add(SensorSelector[i].cmbValue);
                    this.Controls.Add(SensorSelector[i].lblName);
                    this.Controls.Add(SensorSelector[i].lblsSensorData);
                    this.Controls.Add(SensorSelector[i].txtValue);
                    this.Controls.Add(SensorSelector[i].chkSensor);
                }

                RefreshSensorView();

                // For an assigned slot, each row shows what is stored: a constant's value, or a
                // variable's stored name split at the dot into sensor and value text, for example
                // "A.B" fills A and B.
                if (Calculations.iSensor >= 0)
                {
                    for (int i = 0; i < Calculations.NO_OF_PARAMS; i++)
                    {
                        if (Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type == VeldaDor.Parametertype.Constant)
                        {
                            SensorSelector[i].chkSensor.Checked = true; ;
                            SensorSelector[i].txtValue.Text = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].dfParameter.ToString();
                        }
                        else
                        {
                            // A stored name without a dot leaves one element, so stliste[1]
                            // throws; the catch below logs it and the remaining rows stay
                            // unfilled.
                            string[] stliste = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].stSensor.Split('.');
                            SensorSelector[i].cmbSensor.Text = stliste[0];
                            SensorSelector[i].cmbValue.Text = stliste[1];
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Error in CalculationsForm_Load ", ex);
            }
        }

        private void comboSensor_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            // Row index from the control name: "comboSensor3" minus its 11-character prefix leaves
            // "3".
            int i = Int32.Parse(combo.Name.Remove(0, "comboSensor".Length));
            ComboBox comboValue = SensorSelector[i].cmbValue;
            comboValue.Items.Clear();
            Sensorfunctions calc = new Sensorfunctions(ref gv);
            int selIndex = SensorSelector[i].cmbSensor.SelectedIndex;
            // Lists the value entries of the chosen sensor; an empty list leaves the value picker
            // empty and shows a message instead.
            string[] stListe = calc.ListSensorElements(combo.Text, "", null);

            if (stListe.Length != 0)
            {
                foreach (string j in stListe)
                    comboValue.Items.Add(j);
            }
            else
            {
                MessageBox.Show("This type of sensor is invalid!", "invalid sensor type");
                return;
            }

        }

        private void comboSensor_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }

        private void comboValue_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }

        private void comboValue_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void CheckboxCheckedChanged(object sender, EventArgs e)
        {
            // Any checkbox change re-evaluates all rows, not only the sender's.
            RefreshCheckbox();
        }

        private void ButtonOkClick(object sender, EventArgs e)
        {
            // With no slot yet, GetFreeSensor is asked for one; if the result is outside the soft
            // sensor array, the range check below skips all writes and the window still hides.
            if (Calculations.iSensor < 0)
            {
                Calculations.iSensor = VeldaDor.Softsensor.GetFreeSensor(Calculations.v.gSoftsensor, Calculations.v.NO_OF_SOFTSENSOREN);
            }
            if (Calculations.iSensor >= 0 && Calculations.iSensor < Calculations.v.NO_OF_SOFTSENSOREN)
            {
                Calculations.v.gSoftsensor[Calculations.iSensor].iParameter = Calculations.NO_OF_PARAMS;
                Calculations.v.gSoftsensor[Calculations.iSensor].iValues = Calculations.NO_OF_VALUES;
                

                for (int i = 0; i < Calculations.NO_OF_PARAMS; i++)
                {
                    try
                    {
                        // The "sensor.value" name is stored for every row, constant or not, in the
                        // form CalculationsForm_Load splits on '.'.
                        Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].stSensor = SensorSelector[i].cmbSensor.Text + "." + SensorSelector[i].cmbValue.Text;
                        if (SensorSelector[i].chkSensor.Checked == true)
                        {
                            // Parsed with the current culture; a bad entry throws, the catch
                            // reports that row and the loop goes on, leaving this row's new
                            // stSensor and its old Type in place.
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].dfParameter = float.Parse(SensorSelector[i].txtValue.Text);
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type = Parametertype.Constant;
                        }
                        else
                        {
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type = Parametertype.Variable;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Invalid Value " + i);
                        Log.Warning("Invalid Value " + i, ex);
                    }
                }
                // Set even when some rows failed to parse; the plugin's gbSave getter passes it on
                // once.
                Calculations.gbSaveIntern = true;
            }
            // Hide leaves the form object intact, so the instance returned by ShowConfigWindow can
            // be shown again.
            Hide();
        }

        private void ButtonCancelClick(object sender, EventArgs e)
        {
            // Closes without writing to Calculations.v or setting the save flag.
            Close();
        }
        #endregion
    }
}
