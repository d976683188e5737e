/*
 * Edits a timed output sequence and its four switch conditions in a WinForms dialog, then stores
 * the result in a soft sensor slot. Setting the Sequence property fills the bound steps table and
 * the switch rows. Save first pulls both back into the sequence with ReadSequence and then writes
 * the file. OK saves the same way and then copies the file name, plugin name, value count and
 * switch sensors into the slot before hiding the form. The sequence stays null until the Sequence
 * property is set, and the save and OK handlers read sequence.FileName, so callers set it before
 * the buttons are used.
 */
using BlueVis.SequencerPlugin;
using EvteRexLogger;
using ExtensionMethods;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VeldaDor;

namespace plgSequenceControl
{
    /// <summary>
    /// Sequence editor that the configuration tool shows modally: the steps (duration in minutes and
    /// one column per output) in a table, the four switches (source
    /// sensor, comparer, compare value) and the sequence file in SequenceControl.DataDirectory
    /// (New, Load, Save, Save as). OK saves the file and writes the soft sensor slot.
    /// </summary>
    public partial class Configuration : Form
    {
        /// <summary>
        /// Resolved once when the type is first used and shared by all instances.
        /// </summary>
        private static ILog<Configuration> Log { get; } = LogProvider.GetLogger().GetService<ILog<Configuration>>();

        /// <summary>
        /// Column 0 of the steps table holds the duration. Output i sits in column i + 1, which is
        /// how ShowSequence, ReadSequence and NumOutputs_ValueChanged index it.
        /// </summary>
        private const string DurationColumn = "Duration";
        private Globalvars gv;
        /// <summary>
        /// A negative value means no slot was given, and ShowSequence then does not prefill switch
        /// sensors. BtnOK_Click writes to SequenceControl.iSensor instead.
        /// </summary>
        private readonly int sensorNo;
        private readonly DataTable steps = new DataTable();
        /// <summary>
        /// Holds one row of controls per ParameterNames value. The enum name selects the sequence
        /// switch, and the enum's integer value selects the soft sensor parameter index.
        /// </summary>
        private readonly Dictionary<SequenceControl.ParameterNames, SwitchRow> switchRows = new Dictionary<SequenceControl.ParameterNames, SwitchRow>();
        private Sequence sequence;

        private class SwitchRow
        {
            public CheckBox IsActive;
            public ComboBox Sensor;
            public ComboBox Value;
            public ComboBox Comparer;
            public NumericUpDown CompareValue;
        }

        public Configuration(ref Globalvars globalVars, int iSensor)
        {
            gv = globalVars;
            sensorNo = iSensor;
            // InitializeComponent must run first so tableSwitches and gridSteps exist before rows
            // are added and the table is bound.
            InitializeComponent();
            BuildSwitchRows();
            gridSteps.DataSource = steps;
        }

        /// <summary>
        /// The sequence being edited; setting it shows its steps and switches.
        /// </summary>
        public Sequence Sequence
        {
            get { return sequence; }
            set
            {
                // A null value becomes an empty Sequence(false), so the rest of the form never
                // sees a null sequence.
                sequence = value ?? new Sequence(false);
                ShowSequence();
            }
        }

        private void BuildSwitchRows()
        {
            // The sensor list is taken once, and every switch row's sensor combo gets the same
            // items.
            string[] sensors = new Sensorfunctions(ref gv).ListSensors("", null);
            foreach (SequenceControl.ParameterNames p in Enum.GetValues(typeof(SequenceControl.ParameterNames)))
            {
                var row = new SwitchRow
                {
                    IsActive = new CheckBox { Text = SequenceControl.ParameterInfo[p], Width = 110 },
                    Sensor = new ComboBox { Width = 150 },
                    Value = new ComboBox { Width = 120 },
                    Comparer = new ComboBox { Width = 80, DropDownStyle = ComboBoxStyle.DropDownList },
                    CompareValue = new NumericUpDown { Width = 80, DecimalPlaces = 2, Minimum = -1000000, Maximum = 1000000 },
                };
                row.Sensor.Items.AddRange(sensors);
                // The lambda captures its own row, so changing one sensor refills only that row's
                // value list.
                row.Sensor.SelectedIndexChanged += (s, e) => ListValues(row);
                // The items are the enum names, so ReadSequence can Enum.Parse the selected text
                // back. DropDownList stops free text from being typed.
                row.Comparer.Items.AddRange(Enum.GetNames(typeof(EventSwitch.Comparer)));
                tableSwitches.Controls.AddRange(new Control[] { row.IsActive, row.Sensor, row.Value, row.Comparer, row.CompareValue });
                switchRows[p] = row;
            }
        }

        private void ListValues(SwitchRow row)
        {
            row.Value.Items.Clear();
            row.Value.Items.AddRange(new Sensorfunctions(ref gv).ListSensorElements(row.Sensor.Text, "", null));
        }

        private void ShowSequence()
        {
            labelFile.Text = string.IsNullOrEmpty(sequence.FileName) ? "(not saved)" : Path.GetFileName(sequence.FileName);
            // Steps with fewer outputs are padded with 0.0. For example, with outputCount 3, a
            // step holding 2 outputs becomes the row [duration, o0, o1, 0.0].
            int outputCount = sequence.OutputCount();

            // Rows are cleared before columns so the table can be rebuilt from nothing for the new
            // sequence.
            steps.Clear();
            steps.Columns.Clear();
            steps.Columns.Add(DurationColumn, typeof(double));
            for (int i = 0; i < outputCount; i++)
            {
                steps.AddOutputColumn(i);
            }
            foreach (var step in sequence.Steps)
            {
                var row = steps.NewRow();
                row[DurationColumn] = step.DurationMinutes;
                for (int i = 0; i < outputCount; i++)
                {
                    row[i + 1] = i < step.Output.Count ? step.Output[i] : 0.0;
                }
                steps.Rows.Add(row);
            }
            // Setting this may raise NumOutputs_ValueChanged, but the column count already
            // matches, so its loops do nothing.
            numOutputs.Value = outputCount;

            foreach (var entry in switchRows)
            {
                var es = sequence.GetSwitch(entry.Key.ToString());
                // A switch with no sensor takes the slot's configured parameter sensor, but only
                // when a slot was given.
                if (sensorNo >= 0 && string.IsNullOrEmpty(es.SensorName))
                {
                    es.SensorName = gv.gSoftsensor[sensorNo].Parameter[(int)entry.Key].stSensor ?? "";
                }
                // Names are stored as "sensor.element", so "Tank1.Level" shows as Tank1 and Level.
                // An empty name gives [""], and both boxes show empty.
                var parts = es.SensorName.Split('.');
                entry.Value.IsActive.Checked = es.IsActive;
                entry.Value.Sensor.Text = parts[0];
                entry.Value.Value.Text = parts.Length > 1 ? parts[1] : "";
                entry.Value.Comparer.SelectedItem = es.ComparedToParameter.ToString();
                entry.Value.CompareValue.Value = Convert.ToDecimal(es.CompareValue);
            }
        }

        /// <summary>
        /// Takes the table and the switch rows into the sequence; each step starts where the one
        /// before it ends.
        /// </summary>
        private void ReadSequence()
        {
            // Commits the cell being edited so its value reaches the DataTable before the rows are
            // read.
            gridSteps.EndEdit();
            var newSteps = new List<OutputStep>();
            double start = 0.0;
            foreach (DataRow row in steps.Rows)
            {
                // Values of a deleted DataRow cannot be read, so such rows are skipped.
                if (row.RowState == DataRowState.Deleted)
                {
                    continue;
                }
                var outputs = new List<double>();
                for (int i = 1; i < steps.Columns.Count; i++)
                {
                    // An empty cell counts as 0.0.
                    outputs.Add(row.IsNull(i) ? 0.0 : Convert.ToDouble(row[i]));
                }
                // Durations 5, 10 and 2 give start totals of 0, 5 and 15.
                var step = new OutputStep(row.IsNull(0) ? 0.0 : Convert.ToDouble(row[0]), outputs) { TotalDurationMinutes = start };
                start += step.DurationMinutes;
                newSteps.Add(step);
            }
            // An empty table leaves the sequence's existing steps as they were.
            if (newSteps.Count > 0)
            {
                sequence.Steps = newSteps;
            }

            foreach (var entry in switchRows)
            {
                var es = sequence.GetSwitch(entry.Key.ToString());
                es.IsActive = entry.Value.IsActive.Checked;
                es.ComparedToParameter = (EventSwitch.Comparer)Enum.Parse(typeof(EventSwitch.Comparer), entry.Value.Comparer.Text);
                es.CompareValue = Convert.ToDouble(entry.Value.CompareValue.Value);
                // The name is joined back as "sensor.element". An empty sensor gives "", which
                // BtnOK_Click turns into a Constant parameter.
                es.SensorName = string.IsNullOrEmpty(entry.Value.Sensor.Text) ? "" : entry.Value.Sensor.Text + "." + entry.Value.Value.Text;
            }
            sequence.UpdateParameterEventMap(false);
        }

        private void NumOutputs_ValueChanged(object sender, EventArgs e)
        {
            // There is one duration column, so the output count is Columns.Count - 1. Going from 2
            // outputs to 4 calls AddOutputColumn(2) and then AddOutputColumn(3). Each call must
            // add exactly one column for the loop to end.
            while (steps.Columns.Count - 1 < numOutputs.Value)
            {
                steps.AddOutputColumn(steps.Columns.Count - 1);
            }
            // Removing takes the last output columns and their values.
            while (steps.Columns.Count - 1 > numOutputs.Value)
            {
                steps.Columns.RemoveAt(steps.Columns.Count - 1);
            }
        }

        private void BtnNew_Click(object sender, EventArgs e)
        {
            // Goes through the property so the table and switches are reset.
            Sequence = new Sequence(false);
        }

        private void BtnLoad_Click(object sender, EventArgs e)
        {
            // Makes sure the dialog's start folder exists. Nothing happens if it is already there.
            Directory.CreateDirectory(SequenceControl.DataDirectory);
            using (var dialog = new OpenFileDialog { InitialDirectory = SequenceControl.DataDirectory, Filter = "Sequence (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // Goes through the property so the form shows the loaded file. On failure
                        // the current sequence is kept.
                        Sequence = Sequence.Deserialize(dialog.FileName);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("Sequence could not be loaded", ex);
                        MessageBox.Show("The sequence could not be loaded:\r\n" + ex.Message);
                    }
                }
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            // A name is asked only when the sequence has never been saved.
            Save(string.IsNullOrEmpty(sequence.FileName));
        }

        private void BtnSaveAs_Click(object sender, EventArgs e)
        {
            Save(true);
        }

        /// <summary>
        /// Saves into the sequence's file, or under a name asked with EnterFileDialog; false if no
        /// name was given or the file could not be written.
        /// </summary>
        private bool Save(bool askName)
        {
            // The sequence takes the on-screen edits even if the name dialog is then left empty
            // and nothing is written.
            ReadSequence();
            string fileName = sequence.FileName;
            if (askName)
            {
                using (var dialog = new EnterFileDialog())
                {
                    // The dialog result is not checked. Only a non-blank FileName counts.
                    dialog.ShowDialog();
                    if (string.IsNullOrWhiteSpace(dialog.FileName))
                    {
                        return false;
                    }
                    // The name is always placed in DataDirectory with an .xml extension:
                    // "D:\x\Run1.txt" becomes DataDirectory\Run1.xml.
                    fileName = Path.Combine(SequenceControl.DataDirectory, Path.GetFileNameWithoutExtension(dialog.FileName) + ".xml");
                }
            }
            try
            {
                Directory.CreateDirectory(SequenceControl.DataDirectory);
                Sequence.Serialize(fileName, sequence);
                labelFile.Text = Path.GetFileName(fileName);
                return true;
            }
            catch (Exception ex)
            {
                Log.Warning("Sequence could not be saved", ex);
                MessageBox.Show("The sequence could not be saved:\r\n" + ex.Message);
                return false;
            }
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // A failed save, or an empty name, leaves the form open and the slot untouched.
            if (!Save(string.IsNullOrEmpty(sequence.FileName)))
            {
                return;
            }
            // When no slot is set, a free one is requested. If the result is still outside 0 to
            // NO_OF_SOFTSENSOREN - 1, nothing is written and the form stays open.
            if (SequenceControl.iSensor < 0)
            {
                SequenceControl.iSensor = Softsensor.GetFreeSensor(gv.gSoftsensor, gv.NO_OF_SOFTSENSOREN);
            }
            if (SequenceControl.iSensor >= 0 && SequenceControl.iSensor < gv.NO_OF_SOFTSENSOREN)
            {
                Softsensor softsensor = gv.gSoftsensor[SequenceControl.iSensor];
                // Only the file name is stored, so the file is expected in DataDirectory.
                softsensor.stFormula = Path.GetFileName(sequence.FileName);
                softsensor.stPlugin = SequenceControl.AssemblyName;
                softsensor.iParameter = 4;
                // Four values are added on top of the outputs: 3 outputs give 7.
                softsensor.iValues = sequence.OutputCount() + 4;
                foreach (var entry in switchRows)
                {
                    var parameter = softsensor.Parameter[(int)entry.Key];
                    parameter.stSensor = sequence.GetSwitch(entry.Key.ToString()).SensorName;
                    // A switch without a sensor becomes a Constant parameter, and any other
                    // becomes Variable. In both cases dfParameter is reset to 0.
                    parameter.Type = string.IsNullOrEmpty(parameter.stSensor) ? Parametertype.Constant : Parametertype.Variable;
                    parameter.dfParameter = 0;
                }
                // Keyed by the slot number, so the edited sequence object is the one used for that
                // slot.
                SequenceControl.SensorToSequenceMap[SequenceControl.iSensor] = sequence;
                SequenceControl.gbSaveIntern = true;
                Hide();
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // Nothing is written to the slot, but a Save pressed earlier has already written the
            // file and updated the sequence.
            Close();
        }
    }
}
