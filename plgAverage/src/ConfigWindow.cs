/*
 * Configuration dialog for the averaging soft sensor, sharing its static state with Calculations.
 * On load it copies the stored depth, interval, method code and source of slot
 * Calculations.iSensor into the controls, then fills the sensor list. Picking a sensor refills the
 * signal list, and picking a signal shows that signal's current value. OK writes the settings back
 * into Calculations.v, requesting a free slot if none is assigned, raises the save flag and hides
 * the window. Calculations.Initialize sets Calculations.v before it builds this dialog, and the
 * load and OK handlers read that field.
 */
using VeldaDor;
using EvteRexLogger;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace plgAverage
{
    public class ConfigWindow : Form
    {
        private static ILog<ConfigWindow> Log { get; } = LogProvider.GetLogger().GetService<ILog<ConfigWindow>>();

        /// <summary>
        /// The Globalvars passed in is kept as gv and used for sensor lookups. Saved settings go to
        /// Calculations.v instead.
        /// </summary>
        public ConfigWindow(ref Globalvars v)
        {
            gv = v;
            InitializeComponent();
        }

        private void RefreshSensorView()
        {
            try
            {
                Sensorfunctions sf = new Sensorfunctions(ref gv);
                // This lists the available sensors into cmbSensor. Items are only added, never
                // cleared, so calling it again would add duplicate entries.
                string[] SoftSensors = sf.ListSensors("", null);
                if (SoftSensors.Length > 0)
                    foreach (string tmp in SoftSensors)
                    {
                        cmbSensor.Items.Add(tmp);
                    }
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected Exception", e);
                // The exception is logged here and then rethrown, so the load handler's catch logs
                // it a second time.
                throw;
            }
        }

        private void CalculationsForm_Load(object sender, EventArgs e)
        {
            try
            {
                // A negative iSensor means no slot has been assigned yet, so the controls keep
                // their designer defaults.
                if (Calculations.iSensor >= 0)
                {
                    // Stored settings are read from Calculations.v, while the sensor lists below
                    // are built from gv.
                    Softsensor sens = Calculations.v.gSoftsensor[Calculations.iSensor];
                    // The stored values must lie within the control ranges: depth 1..62 and
                    // interval 10..100000. A value outside these ranges throws, and the catch
                    // below logs it, skipping the rest of the load.
                    numDepth.Value = Convert.ToDecimal(sens.Parameter[1].dfParameter);
                    numIntervall.Value = Convert.ToDecimal(sens.Parameter[2].dfParameter);
                    // Method codes are 1 for arithmetic, 2 for exponential, and anything else for
                    // root-mean-square. These codes must match CalcFunction and BtnOK_Click_1.
                    if (sens.Parameter[3].dfParameter == 1)
                    {
                        radArit.Checked = true;
                    }
                    else if (sens.Parameter[3].dfParameter == 2)
                    {
                        radExp.Checked = true;
                    }
                    else
                    {
                        radSquare.Checked = true;
                    }
                    // The signal source is stored as "sensor.signal". A value without a dot leaves
                    // stSensor[1] out of range, which throws, and the sensor list is then never
                    // filled.
                    string[] stSensor = sens.Parameter[0].stSensor.Split('.');
                    cmbSensor.Text = stSensor[0];
                    cmbSignal.Text = stSensor[1];
                }
                // This runs whether or not a slot exists, so a new configuration still gets a
                // sensor list. The list is empty when cmbSensor.Text is set above, so no item is
                // selected there and the signal list stays empty until the user picks a sensor.
                RefreshSensorView();
            }
            catch (Exception ex)
            {
                Log.Warning("Error in CalculationsForm_Load", ex);
            }
        }

        private void BtnCancel_Click_1(object sender, EventArgs e)
        {
            Close();
        }

        private void ComboSensor_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The old signal list is cleared first so that only the elements of the newly chosen
            // sensor are offered.
            cmbSignal.Items.Clear();
            Sensorfunctions sf = new Sensorfunctions(ref gv);
            string[] SoftSignals = sf.ListSensorElements(cmbSensor.Text, "");
            // If the chosen name has no elements, a message box appears and cmbSignal is left
            // empty.
            if (SoftSignals.Length > 0)
                foreach (string tmp in SoftSignals)
                {
                    cmbSignal.Items.Add(tmp);
                }
            else
                System.Windows.Forms.MessageBox.Show("This type of sensor is invalid!", "invalid sensor type");
        }

        private void BtnOK_Click_1(object sender, EventArgs e)
        {
            try
            {
                // If no slot is assigned yet, a free one is requested. The bounds check below
                // decides whether anything is written.
                if (Calculations.iSensor < 0)
                {
                    Calculations.iSensor = Softsensor.GetFreeSensor(Calculations.v.gSoftsensor, Calculations.v.NO_OF_SOFTSENSOREN);
                }

                // If no free slot is found, nothing is written and gbSaveIntern stays false, yet
                // the window still hides below.
                if (Calculations.iSensor >= 0 && Calculations.iSensor < Calculations.v.NO_OF_SOFTSENSOREN)
                {
                    Softsensor sens = Calculations.v.gSoftsensor[Calculations.iSensor];
                    // These counts must match the counts reported by GetSensorinfo.
                    sens.iParameter = 4;
                    sens.iValues = 1;
                    //Fehlerbehandlung
                    try
                    {
                        // The value is stored as "sensor.signal", which is the format the load
                        // handler splits on '.'.
                        sens.Parameter[0].stSensor = cmbSensor.Text + "." + cmbSignal.Text;
                        // Empty combos still produce a string with a dot. For example, two empty
                        // boxes give ".", which the load handler splits into two empty parts
                        // without throwing.
                        sens.Parameter[0].Type = Parametertype.Variable;
                    }
                    catch (Exception ex)
                    {
                        // This catch covers only the source assignment, so depth, interval and
                        // method are still written after it.
                        MessageBox.Show("Invalid Value");
                        Log.Warning("Invalid Value", ex);
                    }
                    // Depth is the ring-buffer length, capped at 62 by numDepth. The cap keeps the
                    // buffer clear of slots 62 and 63 in CalcValues, which CalcFunction uses as
                    // its index and its counter.
                    sens.Parameter[1].dfParameter = Convert.ToSingle(numDepth.Value);     //Array index
                    sens.Parameter[1].Type = Parametertype.Constant;
                    // The interval is both the number of CalcFunction calls between output updates
                    // and the exponent of the exponential weight. For example, 10 means an update
                    // on every 10th call and a weight of 1/1024.
                    sens.Parameter[2].dfParameter = Convert.ToSingle(numIntervall.Value);     //intervall
                    sens.Parameter[2].Type = Parametertype.Constant;
                    if (radArit.Checked)
                    {
                        sens.Parameter[3].dfParameter = 1;//Type
                        sens.Parameter[3].Type = Parametertype.Constant;
                    }
                    else if (radExp.Checked)
                    {
                        sens.Parameter[3].dfParameter = 2;//Type
                        sens.Parameter[3].Type = Parametertype.Constant;
                    }
                    else
                    {
                        // Code 0 selects root-mean-square, because CalcFunction treats any code
                        // other than 1 or 2 that way.
                        sens.Parameter[3].dfParameter = 0;//Type
                        sens.Parameter[3].Type = Parametertype.Constant;
                    }
                    // This signals the host through the read-once gbSave property.
                    Calculations.gbSaveIntern = true;
                }
                // The window is hidden, not closed, so the same instance can be shown again. Only
                // IPlugin.Dispose closes it.
                this.Hide();
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
            }

        }


        private void CmbSignal_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The value is narrowed to float before it is shown, matching the precision of the
            // output. The label then shows up to four decimal places.
            double tmp = Convert.ToSingle(new Sensorfunctions(ref gv).GetValue(cmbSensor.Text, cmbSignal.Text).Value);
            // For example, a value of 12.34567 is shown as 12.3457, and 5 is shown as 5.
            lblValue.Text = tmp.ToString("0.####");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It sets the ranges and defaults that the load handler overrides when a
        /// slot exists: interval 10 to 100000 (default 10), depth 1 to 62 (default 1), and
        /// Arithmetic checked. The three radio buttons sit together in panel1, so checking one
        /// clears the others.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigWindow));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.radArit = new System.Windows.Forms.RadioButton();
            this.radSquare = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radExp = new System.Windows.Forms.RadioButton();
            this.numIntervall = new System.Windows.Forms.NumericUpDown();
            this.numDepth = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbSensor = new System.Windows.Forms.ComboBox();
            this.cmbSignal = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblValue = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numIntervall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDepth)).BeginInit();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(182, 219);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 39;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.BtnOK_Click_1);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(81, 219);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 40;
            this.btnCancel.Text = "cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click_1);
            // 
            // radArit
            // 
            this.radArit.AutoSize = true;
            this.radArit.Checked = true;
            this.radArit.Location = new System.Drawing.Point(6, 3);
            this.radArit.Name = "radArit";
            this.radArit.Size = new System.Drawing.Size(71, 17);
            this.radArit.TabIndex = 41;
            this.radArit.TabStop = true;
            this.radArit.Text = "Arithmetic";
            this.radArit.UseVisualStyleBackColor = true;
            // 
            // radSquare
            // 
            this.radSquare.AutoSize = true;
            this.radSquare.Location = new System.Drawing.Point(83, 3);
            this.radSquare.Name = "radSquare";
            this.radSquare.Size = new System.Drawing.Size(85, 17);
            this.radSquare.TabIndex = 42;
            this.radSquare.Text = "Square Root";
            this.radSquare.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radExp);
            this.panel1.Controls.Add(this.radSquare);
            this.panel1.Controls.Add(this.radArit);
            this.panel1.Location = new System.Drawing.Point(12, 188);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(245, 23);
            this.panel1.TabIndex = 43;
            // 
            // radExp
            // 
            this.radExp.AutoSize = true;
            this.radExp.Location = new System.Drawing.Point(184, 3);
            this.radExp.Name = "radExp";
            this.radExp.Size = new System.Drawing.Size(46, 17);
            this.radExp.TabIndex = 43;
            this.radExp.Text = "Exp.";
            this.radExp.UseVisualStyleBackColor = true;
            // 
            // numIntervall
            // 
            this.numIntervall.Location = new System.Drawing.Point(137, 12);
            this.numIntervall.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numIntervall.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.numIntervall.Name = "numIntervall";
            this.numIntervall.Size = new System.Drawing.Size(120, 20);
            this.numIntervall.TabIndex = 44;
            this.numIntervall.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // numDepth
            // 
            this.numDepth.Location = new System.Drawing.Point(137, 39);
            this.numDepth.Maximum = new decimal(new int[] {
            62,
            0,
            0,
            0});
            this.numDepth.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numDepth.Name = "numDepth";
            this.numDepth.Size = new System.Drawing.Size(120, 20);
            this.numDepth.TabIndex = 45;
            this.numDepth.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(39, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 46;
            this.label1.Text = "Intervall";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(47, 41);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.TabIndex = 47;
            this.label2.Text = "Depth";
            // 
            // cmbSensor
            // 
            this.cmbSensor.FormattingEnabled = true;
            this.cmbSensor.Location = new System.Drawing.Point(137, 77);
            this.cmbSensor.Name = "cmbSensor";
            this.cmbSensor.Size = new System.Drawing.Size(121, 21);
            this.cmbSensor.TabIndex = 48;
            this.cmbSensor.SelectedIndexChanged += new System.EventHandler(this.ComboSensor_SelectedIndexChanged);
            // 
            // cmbSignal
            // 
            this.cmbSignal.FormattingEnabled = true;
            this.cmbSignal.Location = new System.Drawing.Point(137, 105);
            this.cmbSignal.Name = "cmbSignal";
            this.cmbSignal.Size = new System.Drawing.Size(121, 21);
            this.cmbSignal.TabIndex = 49;
            this.cmbSignal.SelectedIndexChanged += new System.EventHandler(this.CmbSignal_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(42, 84);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(43, 13);
            this.label3.TabIndex = 50;
            this.label3.Text = "Sensor:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(45, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(39, 13);
            this.label4.TabIndex = 51;
            this.label4.Text = "Signal:";
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(134, 141);
            this.lblValue.Name = "lblValue";
            this.lblValue.Size = new System.Drawing.Size(16, 13);
            this.lblValue.TabIndex = 52;
            this.lblValue.Text = "---";
            // 
            // CalculationsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(273, 303);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmbSignal);
            this.Controls.Add(this.cmbSensor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numDepth);
            this.Controls.Add(this.numIntervall);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "CalculationsForm";
            this.Text = "Average value";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.CalculationsForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numIntervall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numDepth)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private Button btnOK;
        private Button btnCancel;
        private RadioButton radArit;
        private RadioButton radSquare;
        private VeldaDor.Globalvars gv;
        private IContainer components;
        private Panel panel1;
        private NumericUpDown numIntervall;
        private NumericUpDown numDepth;
        private Label label1;
        private Label label2;
        private ComboBox cmbSensor;
        private ComboBox cmbSignal;
        private Label label3;
        private Label label4;
        private Label lblValue;
        private RadioButton radExp;
    }
}
