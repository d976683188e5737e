/*
 * Provides the PID plugin's configuration dialog, with one row per parameter in which the user
 * either types a constant or picks a sensor and one of its values. On Load the rows of controls
 * are built and then filled from the current soft sensor's parameters in Calculations.v, or with
 * constant 1 when no sensor index is set yet. Choosing a sensor fills that row's value list, and
 * the Constant check box switches which inputs are enabled. OK writes each row back into the soft
 * sensor, claiming a free slot when needed, raises Calculations.gbSaveIntern and hides the window;
 * Cancel closes it without writing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace plgPID
{
    /// <summary>
    /// Clean implementation of the configuration window.
    /// </summary>
    public class ConfigWindow : Form
    {
        /// <summary>
        /// Used to list sensors and their elements; the parameter writes on OK go to Calculations.v
        /// instead.
        /// </summary>
        public Globalvars gv;
        private IContainer components;

        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Row i edits Parameter[i] of the soft sensor, in Calculations.ParameterNames order. The
        /// controls in each row are null until the Load handler creates them, so RefreshSensorView
        /// and RefreshCheckbox may only run after Load.
        /// </summary>
        private readonly ConfigFields[] SensorSelector = new ConfigFields[Calculations.NO_OF_PARAMS];

        /// <summary>
        /// Contructor. Sets up this instance to manage the PID sensor.
        /// </summary>
        /// <param name="v">Global variables of blueshell.</param>
        public ConfigWindow(ref Globalvars v)
        {
            // Only the OK and Cancel buttons exist after construction; the parameter rows are
            // added in the Load handler.
            gv = v;
            InitializeComponent();
        }

        private static ILog<ConfigWindow> Log { get; } = LogProvider.GetLogger().GetService<ILog<ConfigWindow>>();

        /// <summary>
        /// Because this is a struct held in an array, assignments through SensorSelector[a].field
        /// change the array element itself rather than a copy.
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
        /// Setzt Sensorinformationen im Fenster. 
        /// </summary>
        private void RefreshSensorView()
        {
            try
            {
                //clear all first
                for (int a = 0; a < Calculations.NO_OF_PARAMS; a++)
                {
                    // The sensor lists are rebuilt from scratch on every refresh and the value
                    // lists are emptied; a value list refills when a sensor is chosen in its row.
                    var cmbSensor = SensorSelector[a].cmbSensor;
                    var cmbValue = SensorSelector[a].cmbValue;
                    cmbSensor.Items.Clear();
                    cmbValue.Items.Clear();
                    string[] Sensoren = new Sensorfunctions(ref gv).ListSensors();
                    if (Sensoren.Length != 0)
                    {
                        foreach (var item in Sensoren)
                        {
                            cmbSensor.Items.Add(item);
                        }
                    }
                }

                // A non-negative index means an existing sensor is being edited, so its stored
                // parameters are shown.
                if (Calculations.iSensor >= 0)
                {
                    for (int iParm = 0; iParm < Calculations.NO_OF_PARAMS; iParm++)
                    {
                        if (Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParm].Type == Parametertype.Constant)
                        {
                            SensorSelector[iParm].chkSensor.Checked = true;
                            SensorSelector[iParm].txtValue.Text = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParm].dfParameter.ToString();
                        }
                        else
                        {
                            // A variable parameter is stored as "sensor.value": the part before
                            // the first dot goes to the sensor combo and the second part to the
                            // value combo. A string without a dot makes S[1] throw, which is
                            // logged and rethrown below.
                            string[] S = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParm].stSensor.Split('.');
                            SensorSelector[iParm].cmbSensor.Text = S[0];
                            SensorSelector[iParm].cmbValue.Text = S[1];
                        }
                    }
                }

                // These labels replace the placeholder "Sensor n" names set in the Load handler
                // and follow the parameter order.
                SensorSelector[0].lblName.Text = "Input_Value";
                SensorSelector[1].lblName.Text = "Setpoint";
                SensorSelector[2].lblName.Text = "Gain";
                SensorSelector[3].lblName.Text = "Reset_time";
                SensorSelector[4].lblName.Text = "Rate_time";
                SensorSelector[5].lblName.Text = "Offset";
                SensorSelector[6].lblName.Text = "Limit";

                // No sensor slot yet, so every row starts as constant 1, matching the 1.0 defaults
                // reported by GetSensorinfo.
                if (Calculations.iSensor < 0)
                {
                    //index negativ keine daten
                    SensorSelector[0].txtValue.Text = "1";
                    SensorSelector[0].chkSensor.Checked = true;
                    SensorSelector[1].txtValue.Text = "1";
                    SensorSelector[1].chkSensor.Checked = true;
                    SensorSelector[2].txtValue.Text = "1";
                    SensorSelector[2].chkSensor.Checked = true;
                    SensorSelector[3].txtValue.Text = "1";
                    SensorSelector[3].chkSensor.Checked = true;
                    SensorSelector[4].txtValue.Text = "1";
                    SensorSelector[4].chkSensor.Checked = true;
                    SensorSelector[5].txtValue.Text = "1";
                    SensorSelector[5].chkSensor.Checked = true;
                    SensorSelector[6].txtValue.Text = "1";
                    SensorSelector[6].chkSensor.Checked = true;
                }
                else 
                {
                    // index in range
                    for (int iParm = 0; iParm < Calculations.NO_OF_PARAMS; iParm++)
                    {
                        // Same fill as above, but variable rows also uncheck the Constant box so
                        // that RefreshCheckbox enables their combos.
                        if (Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParm].Type == Parametertype.Constant)
                        {
                            SensorSelector[iParm].chkSensor.Checked = true;
                            SensorSelector[iParm].txtValue.Text = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParm].dfParameter.ToString();
                        }
                        else
                        {
                            SensorSelector[iParm].chkSensor.Checked = false;
                            string[] S = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParm].stSensor.Split('.');
                            SensorSelector[iParm].cmbSensor.Text = S[0];
                            SensorSelector[iParm].cmbValue.Text = S[1];
                        }
                    }
                }

                // Enables either the text box or the two combos of each row to match the check box
                // states just set.
                RefreshCheckbox();
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Aktualisiert die Eingabefelder je nach gewaehlter Konstante
        /// </summary>
        private void RefreshCheckbox()
        {
            for (int a = 0; a < Calculations.NO_OF_PARAMS; a++)
            {
                // Checked means the parameter is a constant: only the text box is editable, and
                // the sensor and value combos are disabled.
                if (SensorSelector[a].chkSensor.Checked)
                {
                    SensorSelector[a].txtValue.Enabled = true;
                    SensorSelector[a].cmbSensor.Enabled = false;
                    SensorSelector[a].cmbValue.Enabled = false;
                }
                else
                {
                    SensorSelector[a].txtValue.Enabled = false;
                    SensorSelector[a].cmbSensor.Enabled = true;
                    SensorSelector[a].cmbValue.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Wird vor dem Öffnen der Form aufgerufen.
        /// </summary>
        /// <param name="sender">Referenz auf die Form</param>
        /// <param name="e"></param>
        private void CalculationsForm_Load(object sender, System.EventArgs e)
        {
            try
            {
                // Each row sits 30 pixels below the previous one, starting at y 30, so row 6 lands
                // at y 210. From left to right the columns are the label, sensor combo, value
                // combo, data label, check box and text box.
                for (int a = 0; a < Calculations.NO_OF_PARAMS; a++)
                {
                    //Initialisierung der SensorSelector
                    SensorSelector[a].cmbSensor = new ComboBox();
                    SensorSelector[a].cmbValue = new ComboBox();
                    SensorSelector[a].lblName = new Label();
                    SensorSelector[a].lblsSensorData = new Label();
                    SensorSelector[a].chkSensor = new CheckBox();
                    SensorSelector[a].txtValue = new TextBox();

                    //Definition fuer SelectorFenster
                    SensorSelector[a].lblName.Location = new Point(25, (a * 30) + 30);
                    SensorSelector[a].lblName.Text = "Sensor " + a.ToString();
                    SensorSelector[a].lblName.Size = new Size(100, 13);
                    SensorSelector[a].cmbSensor.Location = new Point(150, (a * 30) + 30);
                    SensorSelector[a].cmbSensor.Size = new Size(100, 13);
                    // The row index is appended to the name so comboSensor_SelectedIndexChanged
                    // can recover which row raised the event.
                    SensorSelector[a].cmbSensor.Name = "comboSensor" + a.ToString();
                    SensorSelector[a].cmbValue.Location = new Point(275, (a * 30) + 30);
                    SensorSelector[a].cmbValue.Size = new Size(100, 13);
                    SensorSelector[a].cmbValue.Name = "comboValue" + a.ToString();
                    SensorSelector[a].lblsSensorData.Location = new Point(400, (a * 30) + 30);
                    SensorSelector[a].lblsSensorData.Text = "---";
                    SensorSelector[a].lblsSensorData.Size = new Size(100, 13);
                    SensorSelector[a].chkSensor.Location = new Point(500, (a * 30) + 30);
                    SensorSelector[a].chkSensor.Name = "chkConstant" + a.ToString();
                    SensorSelector[a].chkSensor.Checked = false;
                    // Handlers are wired before RefreshSensorView sets Checked, so those changes
                    // already update the enabled state.
                    SensorSelector[a].chkSensor.CheckedChanged += CheckboxCheckedChanged;
                    SensorSelector[a].chkSensor.Text = "Constant";
                    SensorSelector[a].txtValue.Location = new Point(600, (a * 30) + 30);
                    SensorSelector[a].txtValue.Size = new Size(100, 13);

                    //EventHandler
                    SensorSelector[a].cmbSensor.SelectedIndexChanged += comboSensor_SelectedIndexChanged;
                    SensorSelector[a].cmbSensor.SelectionChangeCommitted += comboSensor_SelectionChangeCommitted;
                    SensorSelector[a].cmbValue.SelectedIndexChanged += comboValue_SelectedIndexChanged;
                    SensorSelector[a].cmbValue.SelectionChangeCommitted += comboValue_SelectionChangeCommitted;

                    //Add-Controlls
                    Controls.Add(SensorSelector[a].cmbSensor);
                    Controls.Add(SensorSelector[a].cmbValue);
                    Controls.Add(SensorSelector[a].lblName);
                    Controls.Add(SensorSelector[a].lblsSensorData);
                    Controls.Add(SensorSelector[a].txtValue);
                    Controls.Add(SensorSelector[a].chkSensor);
                }

                // Fills the rows; for an existing sensor the loop below then applies the same
                // parameter values once more.
                RefreshSensorView();

                if (Calculations.iSensor >= 0)
                {
                    for (int parm = 0; parm < Calculations.NO_OF_PARAMS; parm++)
                    {
                        if (Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[parm].Type == Parametertype.Constant)
                        {
                            SensorSelector[parm].chkSensor.Checked = true;
                            SensorSelector[parm].txtValue.Text = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[parm].dfParameter.ToString();
                        }
                        else
                        {
                            string[] s = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[parm].stSensor.Split(new char[] { '.' });
                            SensorSelector[parm].chkSensor.Checked = false;
                            SensorSelector[parm].cmbSensor.Text = s[0];
                            SensorSelector[parm].cmbValue.Text = s[1];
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
        /// Spalte Sensor wird geaendert
        /// </summary>
        /// <param name="sender">Referenz auf Sensor</param>
        /// <param name="e"></param>
        private void comboSensor_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The row is recovered from the control name: "comboSensor3" minus the 11-character
            // prefix leaves "3". Only that row's value combo is refilled.
            ComboBox cmb = (ComboBox)sender;
            int Slot = Convert.ToInt16(cmb.Name.Remove(0, "comboSensor".Length));

            var cmbValue = SensorSelector[Slot].cmbValue;
            cmbValue.Items.Clear();

            // The chosen sensor's elements fill the value combo. An empty list is shown to the
            // user and logged, and the value combo stays empty.
            string[] SensoreElemente = new Sensorfunctions(ref gv).ListSensorElements(cmb.Text);
            if (SensoreElemente.Length != 0)
            {
                cmbValue.Items.AddRange(SensoreElemente);
            }
            else
            {
                MessageBox.Show("This type of sensor is invalid!", "invalid sensor type");
                Log.Information("This type of sensor is invalid!");
            }
        }

        /// <summary>
        /// Anderen Sensor waehlen 
        /// </summary>
        /// <param name="sender">Referenz auf Sensor</param>
        /// <param name="e"></param>
        private void comboSensor_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            // nothing to do here
        }

        /// <summary>
        /// Spalte SensorValue wird geaendert 
        /// </summary>
        /// <param name="sender">Referenz auf Sensor</param>
        /// <param name="e"></param>
        private void comboValue_SelectionChangeCommitted(object sender, System.EventArgs e)
        {
            // nothing to do here
        }

        /// <summary>
        /// Anderen SensorValue waehlen 
        /// </summary>
        /// <param name="sender">Referenz auf Sensor</param>
        /// <param name="e"></param>
        private void comboValue_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // nothing to do here
        }

        /// <summary>
        /// Checkbox Konstante gewaehlt
        /// </summary>
        /// <param name="sender">Referenz auf Form</param>
        /// <param name="e"></param>
        private void CheckboxCheckedChanged(object sender, System.EventArgs e)
        {
            // Any check box change refreshes every row, not only the sender's.
            RefreshCheckbox();
        }

        /// <summary>
        /// Button OK wurde gedrückt
        /// </summary>
        /// <param name="sender">Referenz auf Button</param>
        /// <param name="e"></param>
        private void btnOK_Click_1(object sender, System.EventArgs e)
        {
            // A new sensor takes a free slot from the global table, and that index then becomes
            // the plugin's static sensor index.
            if (Calculations.iSensor < 0)
            {
                Calculations.iSensor = Softsensor.GetFreeSensor(Calculations.v.gSoftsensor, Calculations.v.NO_OF_SOFTSENSOREN);
            }

            // If no usable slot results, nothing is written and no save is requested, but the
            // window still hides.
            if (Calculations.iSensor >= 0 && Calculations.iSensor < Calculations.v.NO_OF_SOFTSENSOREN)
            {
                Calculations.v.gSoftsensor[Calculations.iSensor].iParameter = Calculations.NO_OF_PARAMS;
                Calculations.v.gSoftsensor[Calculations.iSensor].iValues = Calculations.NO_OF_VALUES;
                for (int iParam = 0; iParam < Calculations.NO_OF_PARAMS; iParam++)
                {
                    try
                    {
                        if (SensorSelector[iParam].chkSensor.Checked)
                        {
                            // Parsed with float.Parse in the current culture. A failing row shows
                            // a message, logs and returns, which leaves the window open and
                            // requests no save, while rows before it have already been written.
                            float value = float.Parse(SensorSelector[iParam].txtValue.Text);
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParam].Type = Parametertype.Constant;
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParam].dfParameter = value;
                        }
                        else
                        {
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParam].Type = Parametertype.Variable;
                            // Stored as "sensor.value", the form that RefreshSensorView splits
                            // again at the dot.
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[iParam].stSensor = SensorSelector[iParam].cmbSensor.Text + "." + SensorSelector[iParam].cmbValue.Text;
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(string.Format("Invalid Value {0}", iParam));
                        Log.Warning($"Invalid Value {iParam}", ex);
                        return;
                    }
                }

                // Picked up once by the plugin's gbSave getter, which then clears it.
                Calculations.gbSaveIntern = true;
            }
            // Hidden rather than closed, so the same window instance can be shown again.
            Hide();
        }


        /// <summary>
        /// Button Cancel wurde gedrückt
        /// </summary>
        /// <param name="sender">Referenz auf Button</param>
        /// <param name="e"></param>
        private void btnCancel_Click_1(object sender, System.EventArgs e)
        {
            // Leaves the soft sensor unchanged, since only OK writes parameters.
            Close();
        }

        /// <summary>
        /// Disposes the designer components; the row controls sit in Controls and are released by
        /// the base form's disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates only the OK and Cancel buttons, fixes the dialog size and border, keeps the
        /// window on top and hooks the Load handler that builds the parameter rows.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigWindow));
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            SuspendLayout();
            // 
            // btnOK
            // 
            btnOK.Location = new System.Drawing.Point(695, 442);
            btnOK.Name = "btnOK";
            btnOK.Size = new System.Drawing.Size(75, 23);
            btnOK.TabIndex = 39;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click_1;
            // 
            // btnCancel
            // 
            btnCancel.Location = new System.Drawing.Point(594, 442);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 40;
            btnCancel.Text = "cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click_1;
            // 
            // ConfigWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new Size(782, 477);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            MaximizeBox = false;
            Name = "CalculationsForm";
            Text = "PID Controller";
            TopMost = true;
            Load += CalculationsForm_Load;
            ResumeLayout(false);
        }
    }
}
