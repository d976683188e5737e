/*
 * Dialog that edits one trace entry in the shared configuration: either an existing one picked by
 * index, or a new one placed in the first free slot on save. Apart from the heading label and Save
 * button, all input controls are built at load time. Row 0 is always built; feed rows 1 to 3 are
 * built only for Multifeed, and sensor-channel fermenter rows 1 to 3 only for Multitrace. Enable
 * check boxes and output-type combos share one handler that recomputes which inputs are active,
 * and picking a sensor refills that row's value list. Save validates fixed values and slot
 * availability, then writes each built row back into the trace.
 */
using System;
using System.Windows.Forms;
using EvteRexLogger;
using VeldaDor;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusServiceConfig
{
public class TraceConfig : Form {
    private static ILog<TraceConfig> Log { get; } = LogProvider.GetLogger().GetService<ILog<TraceConfig>>()!;

    /// <summary>
    /// Four slots each; for other trace types only index 0 is filled, and the rest stay default
    /// structs whose control fields are null.
    /// </summary>
    private readonly PolyConfig[] PolyElements = new PolyConfig[4];
    private readonly SensorConfig[] FermenterElements = new SensorConfig[4];

    /// <summary>
    /// One feed row's controls; because this is a struct held in an array, its fields must be
    /// assigned through the array element or a ref to it, not through a copy.
    /// </summary>
    private struct PolyConfig{
        public Label lblText;
        public CheckBox chkEnable;
        public ComboBox cmbOuttype;
        public TextBox txtValue;
        public ComboBox cmbSensor;
        public ComboBox cmbValue;
        public ComboBox cmbFermenter;
    };
    private struct SensorConfig{
        public Label lblText;
        public ComboBox cmbFermenter;
    };

    private readonly Config config;
    private Globalvars globalVars;
    /// <summary>
    /// Index of the trace being edited, or -1 (the constructor default) for a new one; load treats
    /// any value outside 0 to NO_OF_TRACE-1 as new and shows defaults.
    /// </summary>
    private readonly int giPointer;
    private readonly Trace.Type gType;

    private System.ComponentModel.IContainer? components = null;
    private Label label1;
    private Button buttonSave;

    public TraceConfig(Config configform, Trace.Type Type, int iPointer = -1)
    {
        InitializeComponent();
        config = configform;
        globalVars = configform.localvars;
        giPointer = iPointer;
        gType = Type;
    }

    private void CtrConfig_Load(object sender, EventArgs e)
    {
        // Sensor names are listed once and shared by every row's sensor combo.
        Sensorfunctions sensfunc = new Sensorfunctions(ref globalVars);
        // List Sensors
        string[] gstSensors = sensfunc.ListSensors();

        // Feed rows sit 20 pixels apart, from y = 40 for row 0 to y = 100 for row 3.
        // Sensor-channel rows sit 25 apart below them, from y = 145 to y = 220.
        for (int i = 0; i < 4; i++)
        {
            if (i == 0 || this.gType == Trace.Type.Multifeed){
                PolyElements[i] = new PolyConfig
                {
                    lblText = new Label
                    {
                        AutoSize = true,
                        Location = new System.Drawing.Point(25, (i + 1) * 20 + 20),
                        Name = "lbl" + (i + 1).ToString(),
                        Size = new System.Drawing.Size(20, 13),
                        Text = (i + 1).ToString(),
                        Parent = this
                    }
                };
                // A ref local makes the assignment land in the array element rather than in a
                // copied struct; the same pattern repeats for each control below.
                ref PolyConfig p = ref PolyElements[i];
                p.chkEnable = new CheckBox
                {
                    Location = new System.Drawing.Point(50, 20 + (i + 1) * 20),
                    Name = "chk_" + (i + 1).ToString(),
                    Size = new System.Drawing.Size(100, 20),
                    TabIndex = 0,
                    Parent = this, 
                    Text = "enabled",
                };
                // Wired before the initial Checked value is set, so loading a stored true can fire
                // the shared handler while later controls of this row are still null. That handler
                // catches such cases per row.
                PolyElements[i].chkEnable.CheckedChanged += CmbOuttype_SelectedIndexChanged;
                if (giPointer >= 0 && giPointer < config.localvars.NO_OF_TRACE)
                {
                    PolyElements[i].chkEnable.Checked = config.localvars.gTrace[giPointer].MultiFeed[i].bFeedEnable;

                }
                else
                {
                    PolyElements[i].chkEnable.Checked = false;
                }

                ref PolyConfig p2 = ref PolyElements[i];
                p2.txtValue = new TextBox
                {
                    Location = new System.Drawing.Point(160, 20 + (i + 1) * 20),
                    Name = "Out_" + (i + 1).ToString(),
                    Size = new System.Drawing.Size(50, 20),
                    TabIndex = 0,
                    Parent = this
                };
                if (giPointer >= 0 && giPointer < config.localvars.NO_OF_TRACE)
                {
                    PolyElements[i].txtValue.Text = config.localvars.gTrace[giPointer].MultiFeed[i].flOutvalue.ToString();
                }
                else
                {
                    PolyElements[i].txtValue.Text = "0";
                }

                ref PolyConfig p3 = ref PolyElements[i];
                p3.cmbOuttype = new ComboBox
                {
                    Location = new System.Drawing.Point(220, 20 + (i + 1) * 20),
                    Name = "Outtype_" + i.ToString(),
                    Size = new System.Drawing.Size(100, 20),
                    TabIndex = 0,
                    Parent = this
                };
                // The strings "Sensor" and "Fixvalue" are compared literally in the handler and in
                // Save, so all three places must stay in step.
                PolyElements[i].cmbOuttype.Items.Add("Sensor");
                PolyElements[i].cmbOuttype.Items.Add("Fixvalue");
                if (giPointer >= 0 && giPointer < config.localvars.NO_OF_TRACE)
                {
                    PolyElements[i].cmbOuttype.Text = config.localvars.gTrace[giPointer].MultiFeed[i].Outsourcetype == Tracefeed.Outtype.Sensor ? "Sensor" : "Fixvalue";
                }
                else
                {
                    PolyElements[i].cmbOuttype.Text = "Fixvalue";
                }

                PolyElements[i].cmbOuttype.SelectedIndexChanged += CmbOuttype_SelectedIndexChanged;

                ref PolyConfig p4 = ref PolyElements[i];
                // Created before the sensor combo because that combo's handler, which can fire
                // while the stored source is loaded, reads and clears this value combo.
                p4.cmbValue = new ComboBox
                {
                    Location = new System.Drawing.Point(440, 20 + (i + 1) * 20),
                    Name = "cmbValue_" + i.ToString(),
                    Size = new System.Drawing.Size(100, 20),
                    TabIndex = 0,
                    Parent = this
                };
                ref PolyConfig p5 = ref PolyElements[i];
                p5.cmbSensor = new ComboBox
                {
                    Location = new System.Drawing.Point(330, 20 + (i + 1) * 20),
                    Name = "cmbSensor_" + i.ToString(),
                    Size = new System.Drawing.Size(100, 20),
                    TabIndex = 0,
                    Parent = this
                };
                // The handler finds its row by parsing the suffix of the control name, so the name
                // pattern "cmbSensor_" plus index must be kept.
                PolyElements[i].cmbSensor.SelectedIndexChanged += ComboSensor_SelectedIndexChanged;
                for (int j = 0; j < gstSensors.Length; j++)
                {
                    PolyElements[i].cmbSensor.Items.Add(gstSensors[j]);
                }

                string[]? stSource = new string[2];
                if (giPointer >= 0 && giPointer < config.localvars.NO_OF_TRACE)
                {
                    try
                    {
                        // A source such as "S1.Temp" splits into sensor "S1" and value element
                        // "Temp". With no dot, index 1 throws and the exception is logged; the row
                        // then keeps the sensor text and the values set above, and the value combo
                        // stays unset.
                        stSource = config.localvars.gTrace[giPointer].MultiFeed[i].stSource.Split('.');
                        // The sensor text is set first because, when it matches an item, that item
                        // becomes selected and the handler fills the value combo before its own
                        // text is set.
                        PolyElements[i].cmbSensor.Text = stSource[0];
                        PolyElements[i].cmbValue.Text = stSource[1];
                        PolyElements[i].txtValue.Text = config.localvars.gTrace[giPointer].MultiFeed[i].flOutvalue.ToString();
                        PolyElements[i].chkEnable.Checked = config.localvars.gTrace[giPointer].MultiFeed[i].bFeedEnable;
                    }
                    catch (Exception ex)
                    {
                        Log.Information("Unexpected Exception", ex);
                    }
                }
                else
                {
                    PolyElements[i].cmbSensor.Text = "";
                    PolyElements[i].cmbSensor.Text = "";
                    PolyElements[i].txtValue.Text = "0";
                }

                ref PolyConfig p6 = ref PolyElements[i];
                p6.cmbFermenter = new ComboBox
                {
                    Location = new System.Drawing.Point(550, 20 + (i + 1) * 20),
                    Name = "cmbFermenter_" + i.ToString(),
                    Size = new System.Drawing.Size(100, 20),
                    TabIndex = 0,
                    Parent = this
                };
                // Twelve fixed choices, Fermenter01 to Fermenter12, built with the two-digit
                // format; a stored name that is not in the list still shows as free text.
                for (int j = 0; j < 12; j++)
                {
                    PolyElements[i].cmbFermenter.Items.Add("Fermenter" + (j + 1).ToString("00"));
                }
                if (giPointer >= 0 && giPointer < config.localvars.NO_OF_TRACE)
                {
                    PolyElements[i].cmbFermenter.Text = config.localvars.gTrace[giPointer].MultiFeed[i].stFermenter;
                }
            }

            // Sensor-channel rows index MultiSensor from 0 to 3, independently of the feed rows.
            if(i==0 || this.gType == Trace.Type.Multitrace){
                FermenterElements[i] = new SensorConfig
                {
                    lblText = new Label()
                };
                FermenterElements[i].lblText.AutoSize = true;
                FermenterElements[i].lblText.Location = new System.Drawing.Point(25, (i + 1) * 25 + 120);
                FermenterElements[i].lblText.Name = "lbl" + (i + 1).ToString();
                FermenterElements[i].lblText.Size = new System.Drawing.Size(20, 13);
                FermenterElements[i].lblText.Text = "Sensor Channel " + (i + 1).ToString();
                FermenterElements[i].lblText.Parent = this;

                ref SensorConfig p6 = ref FermenterElements[i];
                p6.cmbFermenter = new ComboBox
                {
                    Location = new System.Drawing.Point(150, 120 + (i + 1) * 25),
                    Name = "cmbSensorFermenter_" + i.ToString(),
                    Size = new System.Drawing.Size(100, 20),
                    TabIndex = 0,
                    Parent = this
                };
                for (int j = 0; j < 12; j++)
                {
                    FermenterElements[i].cmbFermenter.Items.Add("Fermenter" + (j + 1).ToString("00"));
                }
                if (giPointer >= 0 && giPointer < config.localvars.NO_OF_TRACE)
                {
                    FermenterElements[i].cmbFermenter.Text = config.localvars.gTrace[giPointer].MultiSensor[i].stFermenter;
                }
            }
        }
        // Runs the shared handler once, after all rows exist, so enabled states match the loaded
        // values; the handler ignores its arguments.
        CmbOuttype_SelectedIndexChanged(null!, null!);
    }
    private void CmbOuttype_SelectedIndexChanged(object sender, EventArgs e)
    {
        // foreach copies each struct, but its fields are control references, so setting Enabled
        // still changes the real controls.
        foreach (PolyConfig element in PolyElements)
        {
            // The per-row catch lets the loop continue past rows whose controls are null, such as
            // unused rows 1 to 3 for non-Multifeed types.
            try
            {
                if (!element.chkEnable.Checked)
                {
                    element.cmbSensor.Enabled = false;
                    element.cmbValue.Enabled = false;
                    element.txtValue.Enabled = false;
                    element.cmbOuttype.Enabled = false;
                    continue;
                }

                element.cmbOuttype.Enabled = true;
                // For Sensor the value combo is left as it is here; its state comes from the
                // sensor handler when a sensor is picked.
                if (element.cmbOuttype.Text == "Sensor")
                {
                    element.cmbSensor.Enabled = true;
                    element.txtValue.Enabled = false;
                }
                else
                {
                    element.cmbSensor.Enabled = false;
                    element.cmbValue.Enabled = false;
                    element.txtValue.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Information("Unexpected Exception", ex);
            }
        }
    }
    private void ComboSensor_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The name "cmbSensor_2" minus its 10-character prefix leaves "2", so row 2 is updated.
        int index = Int32.Parse(((ComboBox)sender).Name.Remove(0, "cmbSensor_".Length));
        ComboBox CmbValue = PolyElements[index].cmbValue;
        CmbValue.Enabled = true;
        CmbValue.Items.Clear();
        int i = PolyElements[index].cmbSensor.SelectedIndex;
        string s = PolyElements[index].cmbSensor.Text;
        // A negative SelectedIndex means the typed text matches no listed sensor, so there are no
        // elements to list.
        if (i < 0)
        {
            CmbValue.SelectedIndex = -1;
            CmbValue.Text = "(select sensor first)";
            CmbValue.Enabled = false;
            return;
        }
        
        CmbValue.Enabled = true;
        // Get sensor elements
        Sensorfunctions sensfunc = new Sensorfunctions(ref globalVars);
        // Elements are looked up by the sensor's displayed text, which for a selected item equals
        // its list entry.
        string[] gstSensorElements = sensfunc.ListSensorElements(s);
        for (int k = 0; k < gstSensorElements.Length; k++)
        {
            CmbValue.Items.Add(gstSensorElements[k]);
        }
    }
    private void ButtonSaveClick(object sender, EventArgs e)
    {
        bool ifError = false;
        int iTrace = giPointer;

        
        // A new trace takes the first free slot now; a result of -1 is reported below as all units
        // in use.
        if (iTrace == -1)
        {
            iTrace = Trace.FindFreeTrace(config.localvars);
            
        }

        for (int i = 0; i < 4; i++)
        {
            if (i == 0 || this.gType == Trace.Type.Multifeed)
            {
                // Only enabled rows with a fixed output must hold a number; sensor rows and
                // disabled rows are not validated.
                if (PolyElements[i].chkEnable.Checked &&
                    PolyElements[i].cmbOuttype.Text == "Fixvalue" &&
                    !double.TryParse(PolyElements[i].txtValue.Text, out _))
                {
                    MessageBox.Show(string.Format("Invalid value for Feed {0}", i + 1));
                    Log.Warning(string.Format("Invalid value for Feed {0}", i + 1));
                    ifError = true;
                }
                // This is checked inside the row loop, so with Multifeed the message can appear
                // once per built row.
                if(iTrace == -1)
                {
                    ifError = true;
                    MessageBox.Show("All Trace units in use");
                    Log.Information("All Trace units in use");
                }
            }
        }
        // Nothing is written unless every check passed, so a failed save leaves the stored trace
        // unchanged and the dialog open.
        if(!ifError)
        {
            for (int i = 0; i < 4; i++)
            {
                if (i == 0 || this.gType == Trace.Type.Multifeed)
                {
                    // Assemble source string
                    string stTemp = PolyElements[i].cmbSensor.Text + "." + PolyElements[i].cmbValue.Text;
                    // Save to globalvars
                    Tracefeed trace = config.localvars.gTrace[iTrace].MultiFeed[i];
                    // Source is stored as "sensor.value", the same form Load splits on the dot; an
                    // empty selection stores just ".".
                    trace.stSource = stTemp;
                    trace.stFermenter = PolyElements[i].cmbFermenter.Text;
                    trace.bFeedEnable = PolyElements[i].chkEnable.Checked;
                    // The value is validated as a double but stored as a float. Text that fails to
                    // parse, which can happen on Sensor rows, leaves the previous flOutvalue in
                    // place.
                    if (float.TryParse(PolyElements[i].txtValue.Text, out float flValue))
                    {
                        trace.flOutvalue = flValue;
                    }
                    if (PolyElements[i].cmbOuttype.Text == "Sensor")
                    {
                        trace.Outsourcetype = Tracefeed.Outtype.Sensor;
                    }
                    else
                    {
                        trace.Outsourcetype = Tracefeed.Outtype.Fixvalue;
                    }
                }
                // Multitrace writes all four sensor channels, which exist because Load builds rows
                // 1 to 3 for that type.
                if (gType == Trace.Type.Multitrace)
                {
                    config.localvars.gTrace[iTrace].MultiSensor[i].stFermenter = FermenterElements[i].cmbFermenter.Text;
                }
            }
            Close();
        }
    }
    private void TraceConfigKeyDown(object? sender, KeyEventArgs e)
    {
        // KeyPreview makes the form see keys before the focused control, so Escape and Ctrl+S work
        // from any field.
        if (e.KeyCode == Keys.Escape)
            Close();
        else if (e.Control && (e.KeyCode == Keys.S))
            buttonSave.PerformClick();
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
    /// The designer part builds only the heading label and the Save button; all feed and channel
    /// controls are added in Load.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TraceConfig));
        this.label1 = new Label();
        this.buttonSave = new Button();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(24, 8);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(99, 13);
        this.label1.TabIndex = 0;
        this.label1.Text = "Feed Configuration:";
        // 
        // buttonSave
        // 
        this.buttonSave.Location = new System.Drawing.Point(12, 314);
        this.buttonSave.Name = "buttonSave";
        this.buttonSave.Size = new System.Drawing.Size(75, 23);
        this.buttonSave.TabIndex = 1;
        this.buttonSave.Text = "&Save";
        this.buttonSave.UseVisualStyleBackColor = true;
        this.buttonSave.Click += new EventHandler(this.ButtonSaveClick);
        // 
        // TraceConfig
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(791, 349);
        this.Controls.Add(this.buttonSave);
        this.Controls.Add(this.label1);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "TraceConfig";
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = "Counter Config";
        this.Load += new EventHandler(this.CtrConfig_Load);
        this.KeyDown += new KeyEventHandler(this.TraceConfigKeyDown);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
}
