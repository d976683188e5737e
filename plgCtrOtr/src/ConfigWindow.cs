/*
 * A dialog that lets the user bind each of the nine ParameterNames inputs either to a typed
 * constant or to a value of another sensor, storing the choice in the shared Calculations.v. The
 * row controls are built in the Load handler, not the constructor, so SensorSelector holds null
 * controls until the form first loads. Loading fills the sensor lists through Sensorfunctions and
 * then shows either default constants for a new sensor or the saved settings when
 * Calculations.iSensor is already set. Picking a sensor fills its value list, and toggling
 * Constant switches which controls are editable. OK allocates a softsensor slot if needed, writes
 * every row into Calculations.v.gSoftsensor and raises Calculations.gbSaveIntern, which the host
 * reads once through gbSave.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace plgCtrOtr
{
    public class ConfigWindow : Form
    {
        /// <summary>
        /// gv serves only the Sensorfunctions lookups; the saved configuration itself goes to the
        /// static Calculations.v.
        /// </summary>
        public Globalvars gv;
        public static int giNoOfInterfaces;
        public static int giNoOfBlueInOne;
        public static int giNoOfFermenter;
        public static int giNoOfSinglesensor;
        public static int giNoOfFremdsensor;
        public static int giNoOfSoftsensor;
        public static int giNoOfBACCom;
        private static ILog<ConfigWindow> Log { get; } = LogProvider.GetLogger().GetService<ILog<ConfigWindow>>();
        private IContainer components;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// Each ConfigFields value holds one parameter row; as a struct it is stored inline in the
        /// array, so fields are assigned through SensorSelector[i] directly.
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
        /// The array is indexed by ParameterNames and has the same length as
        /// Calculations.NO_OF_PARAMS.
        /// </summary>
        private ConfigFields[] SensorSelector = new ConfigFields[(int) (ParameterNames.O2diffusionCoefficient + 1)];

        public ConfigWindow(ref Globalvars v)
        {
            gv = v;
            // c# "import" from c++: Now we have an interface between plug-in's object and our configuration window.
            InitializeComponent();
        }

        /// <summary>
        /// Exceptions while listing sensors are logged and swallowed, so row labels and defaults
        /// are still applied afterwards.
        /// </summary>
        private void RefreshSensorView()
        {
            try
            {
                for (int i = 0; i < ((int) (ParameterNames.O2diffusionCoefficient + 1)); i++)
                {
                    ComboBox comboSensor = SensorSelector[i].cmbSensor;
                    ComboBox comboValue = SensorSelector[i].cmbValue;
                    comboSensor.Items.Clear();
                    comboValue.Items.Clear();
                    Sensorfunctions SFunc = new Sensorfunctions(ref gv);
                    string[] stmp = SFunc.ListSensors(); // "" for all
                    if (stmp.Length != 0)
                        foreach (string s in stmp)
                        {
                            comboSensor.Items.Add(s);
                        }
                }
            }
            catch (Exception e)
            {
                Log.Warning("Error in RefreshSensorView",e);
            }
            SensorSelector[(int) ParameterNames.CO2measured].lblName.Text = "CO2 in shake flask [Vol.%]";
            SensorSelector[(int) ParameterNames.O2measured].lblName.Text = "O2 in shake flask [Vol.%]";
            SensorSelector[(int) ParameterNames.CO2ambient].lblName.Text = "CO2 in Ambient [Vol.%]";
            SensorSelector[(int) ParameterNames.O2ambient].lblName.Text = "O2 in Ambient [Vol.%]";
            SensorSelector[(int) ParameterNames.VolumeFlask].lblName.Text = "Volume of flask [l]";
            SensorSelector[(int) ParameterNames.VolumeSample].lblName.Text = "Sample Volume[l]";
            SensorSelector[(int) ParameterNames.VolMol].lblName.Text = "Volume of 1 Mol gas [l/mol]";
            SensorSelector[(int) ParameterNames.CO2diffusionCoefficient].lblName.Text = "Diff. const. CO2 [1/h]";
            SensorSelector[(int) ParameterNames.O2diffusionCoefficient].lblName.Text = "Diff. const. O2 [1/h]";
            // An iSensor below 0 means no softsensor slot exists yet, so every row starts as a
            // constant. Defaults are formatted with the current culture, matching float.Parse in
            // BtnOK_Click_1; under a comma-decimal culture 0.04 becomes "0,04" and parses back.
            if (Calculations.iSensor < 0)
            { // std-values
                SensorSelector[(int) ParameterNames.CO2measured].txtValue.Text = "1";
                SensorSelector[(int) ParameterNames.CO2measured].chkSensor.Checked = true;
                SensorSelector[(int) ParameterNames.O2measured].txtValue.Text = "1";
                SensorSelector[(int) ParameterNames.O2measured].chkSensor.Checked = true;
                SensorSelector[(int) ParameterNames.CO2ambient].txtValue.Text = 0.04.ToString();
                SensorSelector[(int) ParameterNames.CO2ambient].chkSensor.Checked = true;
                SensorSelector[(int) ParameterNames.O2ambient].txtValue.Text = 20.97.ToString();
                SensorSelector[(int) ParameterNames.O2ambient].chkSensor.Checked = true;
                SensorSelector[(int) ParameterNames.VolumeFlask].txtValue.Text = "1";
                SensorSelector[(int) ParameterNames.VolumeFlask].chkSensor.Checked = true;
                SensorSelector[(int) ParameterNames.VolumeSample].txtValue.Text = "1";
                SensorSelector[(int) ParameterNames.VolumeSample].chkSensor.Checked = true;
                SensorSelector[(int) ParameterNames.VolMol].txtValue.Text = 22.4.ToString();
                SensorSelector[(int) ParameterNames.VolMol].chkSensor.Checked = true;
                SensorSelector[(int) ParameterNames.CO2diffusionCoefficient].txtValue.Text = "1";
                SensorSelector[(int) ParameterNames.CO2diffusionCoefficient].chkSensor.Checked = true;
                SensorSelector[(int) ParameterNames.O2diffusionCoefficient].txtValue.Text = "1";
                SensorSelector[(int) ParameterNames.O2diffusionCoefficient].chkSensor.Checked = true;
            }
            // This applies the enable states even when no checkbox changed here, as when iSensor
            // is already set and all boxes are still unchecked.
            RefreshCheckbox();
        }

        /// <summary>
        /// Exactly one source per row is editable: constant rows take the typed value, and other
        /// rows take the sensor and value from the combos.
        /// </summary>
        private void RefreshCheckbox()
        {
            for (int i = 0; i < ((int) (ParameterNames.O2diffusionCoefficient + 1)); i++)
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


        /// <summary>
        /// Rows are spaced 30 px apart starting at y = 30, so row 2 sits at y = 90, and each
        /// control type has a fixed x column.
        /// </summary>
        private void CalculationsForm_Load(object sender, EventArgs e)
        {
            try
            {
                for (int i = 0; i < ((int) (ParameterNames.O2diffusionCoefficient + 1)); i++)
                {
                    SensorSelector[i].cmbSensor = new ComboBox();
                    SensorSelector[i].cmbValue = new ComboBox();
                    SensorSelector[i].lblName = new Label();
                    SensorSelector[i].lblsSensorData = new Label();
                    SensorSelector[i].chkSensor = new CheckBox();
                    SensorSelector[i].txtValue = new TextBox();

                    SensorSelector[i].lblName.Location = new System.Drawing.Point(15, i * 30 + 30);
                    SensorSelector[i].lblName.Text = "Sensor " + i;
                    SensorSelector[i].lblName.Size = new System.Drawing.Size(150, 13);

                    SensorSelector[i].cmbSensor.Location = new System.Drawing.Point(170, i * 30 + 30);
                    SensorSelector[i].cmbSensor.Size = new System.Drawing.Size(100, 13);
                    // The name carries the row index that ComboSensor_SelectedIndexChanged parses
                    // back, so the prefix must stay identical there.
                    SensorSelector[i].cmbSensor.Name = "comboSensor" + i;

                    SensorSelector[i].cmbValue.Location = new System.Drawing.Point(280, i * 30 + 30);
                    SensorSelector[i].cmbValue.Size = new System.Drawing.Size(100, 13);
                    SensorSelector[i].cmbValue.Name = "comboValue" + i;

                    SensorSelector[i].lblsSensorData = new Label();
                    SensorSelector[i].lblsSensorData.Location = new System.Drawing.Point(400, i * 30 + 30);
                    SensorSelector[i].lblsSensorData.Text = "---";
                    SensorSelector[i].lblsSensorData.Size = new System.Drawing.Size(100, 13);

                    SensorSelector[i].chkSensor.Location = new System.Drawing.Point(500, i * 30 + 30);
                    SensorSelector[i].chkSensor.Name = "chkConstant" + i;
                    // Boxes start unchecked, so the later assignments of true fire CheckedChanged
                    // and refresh the enable states.
                    SensorSelector[i].chkSensor.Checked = false;
                    SensorSelector[i].chkSensor.CheckedChanged += CheckboxCheckedChanged;
                    SensorSelector[i].chkSensor.Text = "Constant";

                    SensorSelector[i].txtValue.Location = new System.Drawing.Point(600, i * 30 + 30);
                    SensorSelector[i].txtValue.Size = new System.Drawing.Size(100, 13);

                    SensorSelector[i].cmbSensor.SelectedIndexChanged += ComboSensor_SelectedIndexChanged;
                    SensorSelector[i].cmbSensor.SelectionChangeCommitted += ComboSensor_SelectionChangeCommitted;
                    SensorSelector[i].cmbValue.SelectedIndexChanged += ComboValue_SelectedIndexChanged;
                    SensorSelector[i].cmbValue.SelectionChangeCommitted += ComboValue_SelectionChangeCommitted;

                    Controls.Add(SensorSelector[i].cmbSensor);
                    Controls.Add(SensorSelector[i].cmbValue);
                    Controls.Add(SensorSelector[i].lblName);
                    Controls.Add(SensorSelector[i].lblsSensorData);
                    Controls.Add(SensorSelector[i].txtValue);
                    Controls.Add(SensorSelector[i].chkSensor);

                }

                // This call must follow control creation because it writes into every row.
                RefreshSensorView();

                // For an existing sensor, constant rows get their checkbox and value, and other
                // rows split stSensor at '.' into sensor and value, the format BtnOK_Click_1
                // writes. An exception here is caught below and logged, leaving later rows
                // unfilled.
                if (Calculations.iSensor >= 0)
                { // there exist already element -> configure window as configured yet
                    for (int i = 0; i < ((int) (ParameterNames.O2diffusionCoefficient + 1)); i++)
                    {
                        if (Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type ==
                            Parametertype.Constant)
                        { // constant
                            SensorSelector[i].chkSensor.Checked = true;
                            SensorSelector[i].txtValue.Text =
                                Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].dfParameter.ToString();
                        }
                        else
                        { // softsensor
                            string[] ss = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].stSensor.Split('.');
                            SensorSelector[i].cmbSensor.Text = ss[0];
                            SensorSelector[i].cmbValue.Text = ss[1];
                        }
                    }
                }
            }
            catch (Exception E)
            {
                Log.Warning("Error in CalculationsForm_Load",E);
            }
        }

        private void ComboSensor_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox ss = (ComboBox) sender;
            // For example, "comboSensor3" with its 11-character prefix removed leaves "3", the row
            // index.
            int ispos = int.Parse(ss.Name.Remove(0, "comboSensor".Length));
            ComboBox comboValue = SensorSelector[ispos].cmbValue;
            comboValue.Items.Clear();
            int iSensorPos = SensorSelector[ispos].cmbSensor.SelectedIndex;
            int iValuePos = SensorSelector[ispos].cmbValue.SelectedIndex;
            Sensorfunctions SFunc = new Sensorfunctions(ref gv);
            // The chosen sensor is looked up by its displayed text; an empty element list leaves
            // the value combo empty and shows a message instead.
            string[] stmp = SFunc.ListSensorElements(ss.Text);
            if (stmp.Length != 0)
                foreach (string s in stmp)
                {
                    comboValue.Items.Add(s);
                }
            else
                MessageBox.Show("This type of sensor is invalid!", "invalid sensor type");
        }

        private void ComboSensor_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }
        
        private void ComboValue_SelectionChangeCommitted(object sender, EventArgs e)
        {
        }

        private void ComboValue_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void CheckboxCheckedChanged(object sender, EventArgs e)
        {
            RefreshCheckbox();
        }

        private void BtnOK_Click_1(object sender, EventArgs e)
        {
            // When no slot is assigned yet, a free one is requested, and the result is kept in the
            // static iSensor for the following calculations.
            if (Calculations.iSensor < 0)
            { // new sensor: search for a free one
                Calculations.iSensor = Softsensor.GetFreeSensor(Calculations.v.gSoftsensor,
                    Calculations.v.NO_OF_SOFTSENSOREN);
            }
            // If no usable slot was found, nothing is written and gbSaveIntern is untouched, but
            // the window still hides.
            if (Calculations.iSensor >= 0 && Calculations.iSensor < Calculations.v.NO_OF_SOFTSENSOREN)
            {
                Calculations.v.gSoftsensor[Calculations.iSensor].iParameter = Calculations.NO_OF_PARAMS;
                Calculations.v.gSoftsensor[Calculations.iSensor].iValues = Calculations.NO_OF_VALUES;
                for (int i = 0;
                    i < ((int) (ParameterNames.O2diffusionCoefficient + 1));
                    i++)
                { // collect the values from formular
                    try
                    {
                        // stSensor is written for every row, constants included, so it always
                        // reflects the combo texts, "." alone when both combos are empty.
                        Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].stSensor =
                            SensorSelector[i].cmbSensor.Text +
                            "." + SensorSelector[i].cmbValue.Text;
                        if (SensorSelector[i].chkSensor.Checked == true)
                        { // constant
                            // float.Parse uses the current culture; a failure jumps to the catch
                            // for this row only, leaving Type at its previous value while stSensor
                            // is already overwritten.
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].dfParameter =
                                float.Parse(SensorSelector[i].txtValue.Text);
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type =
                                Parametertype.Constant;
                        }
                        else
                        { // from device
                            Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type = 
								Parametertype.Variable;
                        }
                    }
                    catch (Exception E)
                    {
                        MessageBox.Show(String.Format("Invalid Value {0}", i));
                        Log.Warning(String.Format("Invalid Value {0}", i), E);
                    }
                }
                // The save request is raised even when some rows failed to parse.
                Calculations.gbSaveIntern = true;
            }
            // Hiding keeps the form and its controls alive, so Calculations can return the same
            // instance from ShowConfigWindow.
            Hide();
        }

        private void BtnCancel_Click_1(object sender, EventArgs e)
        {
            // Cancel writes nothing to Calculations.v, so edits made in the dialog are discarded.
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the OK and Cancel buttons and the form settings are set up here; the parameter rows
        /// are added later by CalculationsForm_Load, which is wired to Load at the end.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ConfigWindow));
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(695, 442);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 39;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += BtnOK_Click_1;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(594, 442);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 40;
            this.btnCancel.Text = "cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += BtnCancel_Click_1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(782, 477);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "CalculationsForm";
            this.Text = "CTR/OTR Calculation";
            this.TopMost = true;
            this.Load += CalculationsForm_Load;
            this.ResumeLayout(false);
        }
    }
}
