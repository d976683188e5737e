/*
 * Builds one row of controls per pump head when the form loads. The rows are filled from the
 * stored pump if the index points at an existing one, and with defaults otherwise. Saving
 * validates the setpoints, picks a free pump slot if needed and copies every row back into that
 * pump's heads. In each row, choosing a sensor reloads the value list for that sensor. The rows
 * are created in the Load handler, not in InitializeComponent, so rows holds no controls until the
 * form is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using VeldaDor;

namespace ModbusServiceConfig
{
    /// <summary>
    /// Edits the four heads of a Reglo ICC pump in config.localvars.gReglo[index].MultiFeed, the
    /// way CtrConfig edits the counters of a counter box. Index -1 means a new pump whose slot is
    /// picked on save.
    /// </summary>
    public class RegloConfig : Form
    {
        private static ILog<RegloConfig> Log { get; } = LogProvider.GetLogger().GetService<ILog<RegloConfig>>();
        /// <summary>
        /// Sizes the row array and bounds every loop over MultiFeed, so MultiFeed must hold at
        /// least this many heads.
        /// </summary>
        private const int NoOfHeads = 4;
        private readonly Config config;
        /// <summary>
        /// Slot in gReglo being edited. It starts as the constructor index and is set by
        /// ButtonSaveClick when negative.
        /// </summary>
        private int giPointer;

        /// <summary>
        /// One row of controls per pump head.
        /// </summary>
        private struct HeadRow
        {
            public CheckBox chkEnable;
            public CheckBox chkReverse;
            public ComboBox cmbDir;
            public ComboBox cmbMode;
            public ComboBox cmbOuttype;
            public TextBox txtValue;
            public ComboBox cmbSensor;
            public ComboBox cmbValue;
            public ComboBox cmbFermenter;
        }

        /// <summary>
        /// HeadRow is a struct, so assignments through rows[i] write straight into the array
        /// element. Copying an element out gives a second value that still refers to the same
        /// controls.
        /// </summary>
        private readonly HeadRow[] rows = new HeadRow[NoOfHeads];

        public RegloConfig(Config configform, int index = -1)
        {
            config = configform;
            giPointer = index;
            InitializeComponent();
        }

        private void RegloConfigLoad(object sender, EventArgs e)
        {
            string[] sensors;
            // The sensor list is read once and shared by all four rows.
            using (var sensfunc = new Sensorfunctions(ref config.localvars))
                sensors = sensfunc.ListSensors();
            // An index outside gReglo, such as -1 or one past the end, counts as a new pump and
            // gets defaults instead of throwing.
            var edit = giPointer >= 0 && giPointer < config.localvars.gReglo.Length;

            for (int i = 0; i < NoOfHeads; i++)
            {
                // Rows are 25 pixels apart starting at y 40. Head 4 sits at 115, above the Save
                // button at 150.
                var y = 40 + i * 25;
                new Label { AutoSize = true, Location = new Point(10, y + 3), Text = (i + 1).ToString(), Parent = this };
                rows[i].chkEnable = new CheckBox { Location = new Point(30, y), Size = new Size(70, 20), Text = "enabled", Parent = this };
                rows[i].chkReverse = new CheckBox { Location = new Point(100, y), Size = new Size(70, 20), Text = "reverse", Parent = this };
                rows[i].cmbDir = NewList(175, y, 55, "CW", "CCW");
                rows[i].cmbMode = NewList(235, y, 55, "flow", "rpm");
                rows[i].cmbOuttype = NewList(295, y, 75, "Fixvalue", "Sensor");
                rows[i].txtValue = new TextBox { Location = new Point(375, y), Size = new Size(55, 20), Text = "0", Parent = this };
                rows[i].cmbSensor = NewList(435, y, 130, sensors);
                rows[i].cmbValue = NewList(570, y, 110);
                rows[i].cmbFermenter = NewList(685, y, 100, "Fermenter01", "Fermenter02", "Fermenter03", "Fermenter04",
                    "Fermenter05", "Fermenter06", "Fermenter07", "Fermenter08", "Fermenter09", "Fermenter10", "Fermenter11", "Fermenter12");
                // Copied after all fields of the row are set, so the handler captures this row's
                // boxes. The lambda cannot use rows[i] because the single loop variable i is
                // already 4 by the time a selection changes.
                var row = rows[i];
                rows[i].cmbSensor.SelectedIndexChanged += (s, a) => FillValues(row.cmbSensor, row.cmbValue);

                if (edit)
                {
                    var head = config.localvars.gReglo[giPointer].MultiFeed[i];
                    rows[i].chkEnable.Checked = head.bWriteable;
                    rows[i].chkReverse.Checked = head.bReverse;
                    // Enum names are written as text so they match the list items, for example
                    // CCW.
                    rows[i].cmbDir.Text = head.PumpDir.ToString();
                    rows[i].cmbMode.Text = head.Transportmode.ToString();
                    rows[i].cmbOuttype.Text = head.Sourcetype.ToString();
                    // ToString uses the current culture, the same culture float.TryParse reads
                    // back on save.
                    rows[i].txtValue.Text = head.Setpoint.ToString();
                    rows[i].cmbFermenter.Text = head.stFermenter;
                    // The source is stored as "Sensor.Value", as for the trace feeds.
                    var source = (head.stSource ?? "").Split('.');
                    // For example, "BIO1.CO2" gives sensor BIO1 and value CO2. A null source or
                    // one without a dot gives one part, and extra dots give more than two parts.
                    // In both cases the two boxes stay empty.
                    if (source.Length == 2)
                    {
                        rows[i].cmbSensor.Text = source[0];
                        rows[i].cmbValue.Text = source[1];
                    }
                }
                else
                {
                    // For a new pump both checkboxes stay off, the setpoint text is 0, and the
                    // sensor and value are empty.
                    rows[i].cmbDir.Text = "CW";
                    rows[i].cmbMode.Text = "flow";
                    rows[i].cmbOuttype.Text = "Fixvalue";
                    rows[i].cmbFermenter.Text = "Fermenter01";
                }
            }
        }

        /// <summary>
        /// Parenting to the form shows the box without Controls.Add. With no items the list starts
        /// empty, as cmbValue does until a sensor is chosen.
        /// </summary>
        private ComboBox NewList(int x, int y, int width, params string[] items)
        {
            var box = new ComboBox { Location = new Point(x, y), Size = new Size(width, 20), Parent = this };
            box.Items.AddRange(items);
            return box;
        }

        private void FillValues(ComboBox cmbSensor, ComboBox cmbValue)
        {
            // Cleared first so the values of a previously chosen sensor do not remain in the list.
            cmbValue.Items.Clear();
            using (var sensfunc = new Sensorfunctions(ref config.localvars))
                cmbValue.Items.AddRange(sensfunc.ListSensorElements(cmbSensor.Text));
        }

        private void ButtonSaveClick(object sender, EventArgs e)
        {
            try
            {
                var hasError = false;
                for (int i = 0; i < NoOfHeads; i++)
                {
                    // Only Fixvalue heads need a number. A Sensor head with non-numeric text
                    // passes the check and keeps its old Setpoint on save. Every bad head gets its
                    // own message before the method returns.
                    if (rows[i].cmbOuttype.Text == "Fixvalue" && !float.TryParse(rows[i].txtValue.Text, out _))
                    {
                        hasError = true;
                        MessageBox.Show("Invalid setpoint for head " + (i + 1));
                        Log.Warning("Invalid setpoint for head " + (i + 1));
                    }
                }

                if (giPointer < 0)
                    giPointer = Reglo_icc.FindFreeReglo(config.localvars);
                if (giPointer < 0)
                {
                    hasError = true;
                    MessageBox.Show("All Reglo pumps in use");
                    Log.Information("All Reglo pumps in use");
                }

                // Nothing is written unless every head and the slot check passed, so a failed
                // check leaves the pump data untouched.
                if (hasError)
                    return;

                for (int i = 0; i < NoOfHeads; i++)
                {
                    var head = config.localvars.gReglo[giPointer].MultiFeed[i];
                    head.bWriteable = rows[i].chkEnable.Checked;
                    head.bReverse = rows[i].chkReverse.Checked;
                    // Any text other than the exact item, including empty or typed text, falls
                    // back to CW. Mode falls back to flow and source type to Fixvalue the same
                    // way.
                    head.PumpDir = rows[i].cmbDir.Text == "CCW" ? Reglohead.Direction.CCW : Reglohead.Direction.CW;
                    head.Transportmode = rows[i].cmbMode.Text == "rpm" ? Reglohead.Mode.rpm : Reglohead.Mode.flow;
                    head.Sourcetype = rows[i].cmbOuttype.Text == "Sensor" ? Reglohead.Outtype.Sensor : Reglohead.Outtype.Fixvalue;
                    if (float.TryParse(rows[i].txtValue.Text, out var setpoint))
                        head.Setpoint = setpoint;
                    // Written for every head, even one with a fixed value. With both boxes empty
                    // this stores ".", which loading splits into two empty parts.
                    head.stSource = rows[i].cmbSensor.Text + "." + rows[i].cmbValue.Text;
                    head.stFermenter = rows[i].cmbFermenter.Text;
                }
                Close();
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                // Rethrown after logging, so the caller still sees the failure and Close is never
                // reached.
                throw;
            }
        }

        /// <summary>
        /// Only the header label and the Save button are made here; the head rows are added later
        /// by RegloConfigLoad.
        /// </summary>
        private void InitializeComponent()
        {
            new Label { AutoSize = true, Location = new Point(30, 15), Parent = this,
                Text = "Head / direction / mode / source type / setpoint / source sensor / value / fermenter" };
            var buttonSave = new Button { Location = new Point(10, 150), Size = new Size(75, 23), Text = "&Save", Parent = this };
            buttonSave.Click += ButtonSaveClick;
            ClientSize = new Size(800, 185);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "RegloConfig";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Reglo ICC Heads";
            Load += RegloConfigLoad;
        }
    }
}
