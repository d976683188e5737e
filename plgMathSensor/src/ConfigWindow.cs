/*
 * Provides the dialog that edits one soft sensor: its formula, a comment, how many input variables
 * it uses (1 to 32) and, for each variable, a sensor and a value picked from two combo boxes. The
 * slot being edited comes from the static Calculations.iSensor into Calculations.v.gSoftsensor,
 * and a negative index means a new sensor that needs a free slot. The Load handler must build all
 * 32 selector rows before RefreshSensorView runs, because that method indexes
 * flpInputVariables.Controls[0..31] directly. Test Formula writes the dialog's settings into the
 * slot, evaluates the formula, then restores the slot. OK writes the formula and comment files and
 * the parameters, and templates are saved and loaded as .frmt/.frmc file pairs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Bestcode.MathParser;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace plgMathSensor
{
    public partial class CalculationsForm : Form
    {
        /// <summary>
        /// Resolved once for the type from the shared logger provider and used by both the instance
        /// handlers and the static file helpers.
        /// </summary>
        private static ILog<CalculationsForm> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<ILog<CalculationsForm>>();

        /// <summary>
        /// Passed to every Sensorfunctions instance this form creates to list sensors and read
        /// their current values.
        /// </summary>
        private Globalvars gv;
        /// <summary>
        /// Row i of this array belongs to the controls named "comboSensor{i}", "comboValue{i}" and
        /// "lblData{i}" and to flpInputVariables.Controls[i]. ConfigFields is a struct, so its
        /// fields are assigned in place through the array element.
        /// </summary>
        private readonly ConfigFields[] SensorSelector = new ConfigFields[32];  // 32 SignalSelector* Objekte


        /// <summary>
        /// Only stores the globals here. The selector rows are built later in the Load handler.
        /// </summary>
        public CalculationsForm(ref Globalvars v)
        {
            gv = v;
            InitializeComponent();
        }


        /// <summary>
        /// Refills the row's value combo with the elements of the chosen sensor. The row index is
        /// the name suffix: "comboSensor7" minus its 11-character prefix gives 7.
        /// </summary>
        private void ComboSensor_SelectedIndexChanged(Object sender, EventArgs e)
        {
            ComboBox cB = (ComboBox)sender;

            // Calculate Offset into SensorSelector Array
            int Offset = int.Parse(cB.Name.Remove(0, "comboSensor".Length));

            ComboBox cbValue = SensorSelector[Offset].cmbValue;
            cbValue.Items.Clear();

            string[] val;
            val = new Sensorfunctions(ref gv).ListSensorElements(cB.Text, "", null);

            if (val.Length != 0)
            {
                foreach (string stitem in val)
                {
                    cbValue.Items.Add(stitem);
                }
                // The previous value text is kept only if it exactly matches an entry of the new
                // list. Otherwise the value is cleared and the data label goes back to "---".
                if (cbValue.FindStringExact(cbValue.Text) == -1)
                {
                    cbValue.Text = "";
                    Control[] ctrl;
                    // The search includes children because the label sits inside the row panel
                    // within flpInputVariables rather than directly on the form.
                    ctrl = Controls.Find("lblData" + Offset.ToString(), true);
                    if (ctrl.Length == 1)
                    {
                        ctrl[0].Text = "---";
                    }
                }
            }
            else
            {
                MessageBox.Show("This type of sensor is invalid!", "invalid sensor type");
                Log.Information("This type of sensor is invalid!");
            }
        }


        /// <summary>
        /// Shows the live reading for the row's sensor and value, formatted with at most four
        /// decimals: 3.14159 gives "3.1416" and 2.5 gives "2.5". The row index comes from the name
        /// suffix, as in the sensor handler.
        /// </summary>
        private void ComboValue_SelectedIndexChanged(Object sender, EventArgs e)
        {
            // Calculate Offset into SensorSelector Array
            int Offset = int.Parse(((ComboBox)sender).Name.Remove(0, "comboValue".Length));
            double value = Convert.ToSingle(new Sensorfunctions(ref gv).GetValue(SensorSelector[Offset].cmbSensor.Text, SensorSelector[Offset].cmbValue.Text).Value);
            SensorSelector[Offset].lblSensorData.Text = value.ToString("0.####");

            Log.Debug($"comboSignal_SelectedIndexChanged");

        }

        private void BtnCancel_Click(Object sender, EventArgs e)
        {
            Close();
        }


        private void BtnOK_Click(Object sender, EventArgs e)
        {
            // Runs the test evaluation synchronously so lblResult matches the current formula
            // text. "NaN" appears when evaluation threw, because the result starts as NaN, or when
            // the formula itself yields NaN.
            buttonParseFormula.PerformClick();

            if (lblResult.Text.Equals("NaN"))
            {
                DialogResult res = MessageBox.Show("The formula does not work properly yet. Do you still want to exit the module?", "Warning", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                if (res == DialogResult.Cancel)
                {
                    return;
                }
            }

            try
            {
                // A new sensor is given a free slot here. If no valid slot results, nothing is
                // saved and the dialog stays open without a message.
                if (Calculations.iSensor < 0)
                {
                    Calculations.iSensor = Softsensor.GetFreeSensor(Calculations.v.gSoftsensor, Calculations.v.NO_OF_SOFTSENSOREN);
                }

                if (Calculations.iSensor >= 0 && Calculations.iSensor < Calculations.v.NO_OF_SOFTSENSOREN)
                {
                    string stFilenameComment;
                    Softsensor gSoftsensor = Calculations.v.gSoftsensor[Calculations.iSensor];
                    gSoftsensor.iParameter = Convert.ToInt16(numSensor.Value);

                    // A sensor without a formula file gets a random name such as "12345.frm". Its
                    // comment file is derived by replacing ".frm", giving "12345.cmt".
                    if (gSoftsensor.stFormula == "")
                    {
                        Int32 n = (new Random()).Next();
                        gSoftsensor.stFormula = n.ToString() + ".frm";
                    }

                    stFilenameComment = gSoftsensor.stFormula.Replace(".frm", ".cmt");

                    // WriteFormula rethrows on failure, so the catch below reports the error and
                    // skips the parameter update, the save flag and Hide.
                    WriteFormula(gSoftsensor.stFormula, rtFormula.Text);
                    WriteFormula(stFilenameComment, rtfComment.Text);

                    gSoftsensor.iValues = 1;

                    // Only the first numSensor.Value parameters are overwritten, each as
                    // "sensor.value". Higher entries keep whatever they held before.
                    for (int i = 0; i < numSensor.Value; i++)
                    {
                        gSoftsensor.Parameter[i].stSensor = SensorSelector[i].cmbSensor.Text + "." + SensorSelector[i].cmbValue.Text;
                        gSoftsensor.Parameter[i].Type = 0 + Parametertype.Variable;
                    }

                    // Set only after both files and the parameters were written. Hide keeps the
                    // form object alive instead of closing it.
                    Calculations.gbSaveIntern = true;

                    Hide();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Data could not be saved correctly, try Again\r\n\n" + ex.Message);
                Log.Warning($"Data could not be saved correctly", ex);
            }
        }


        private void NumSensor_ValueChanged(object sender, EventArgs e)
        {
            RefreshSensorView();
        }


        /// <summary>
        /// FillSensorvalues reads its inputs from Calculations.v by slot index, so the dialog's
        /// unsaved settings are first written into the real slot. A clone taken beforehand is
        /// restored afterwards, and iSensor is reset so a new sensor does not keep the slot it
        /// borrowed. During the test, stFormula holds the formula text itself rather than a file
        /// name.
        /// </summary>
        private void ButtonParseFormula_Click(object sender, EventArgs e)
        {
            Softsensor copiedSensor = new Softsensor();
            int old_iSensor = Calculations.iSensor;

            if (Calculations.iSensor < 0)
            {
                Calculations.iSensor = Softsensor.GetFreeSensor(Calculations.v.gSoftsensor, Calculations.v.NO_OF_SOFTSENSOREN);
            }

            // Without a usable slot the test is abandoned and lblResult keeps its previous text.
            if (Calculations.iSensor < 0 || Calculations.iSensor >= Calculations.v.NO_OF_SOFTSENSOREN)
            {
                Calculations.iSensor = old_iSensor;
                copiedSensor.Dispose();
                return;
            }

            // save sensor data to temp and write test data to gv.sensor
            Softsensor.Clone(Calculations.v.gSoftsensor[Calculations.iSensor], ref copiedSensor);

            if (Calculations.iSensor >= 0 && Calculations.iSensor < Calculations.v.NO_OF_SOFTSENSOREN)
            {
                Calculations.v.gSoftsensor[Calculations.iSensor].iParameter = Convert.ToInt16(numSensor.Value);
                Calculations.v.gSoftsensor[Calculations.iSensor].stFormula = rtFormula.Text;
                Calculations.v.gSoftsensor[Calculations.iSensor].iValues = 1;
                for (int i = 0; i < numSensor.Value; i++)
                {
                    Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].stSensor = SensorSelector[i].cmbSensor.Text + "." + SensorSelector[i].cmbValue.Text;
                    Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].Type = 0 + Parametertype.Variable;
                }
            }

            // run formula with values set above
            MathParser parser = new MathParser();
            Softsensor values = new Softsensor();
            Softsensor.FillSensorvalues(Calculations.v, Calculations.iSensor, ref values);

            // Defines all 32 variables, named by ParameterNames 0..31, regardless of numSensor. A
            // formula that uses a variable beyond the visible rows therefore gets whatever value
            // FillSensorvalues produced for that slot.
            for (int i = 0; i < 32; ++i)
            {
                string varname = "";
                varname = varname + (ParameterNames)i;
                parser.CreateVar(varname, values.Parameter[i].dfParameter, null);
            }

            parser.Expression = Calculations.v.gSoftsensor[Calculations.iSensor].stFormula;

            // Stays NaN when Evaluate throws, which lets BtnOK_Click detect a failing formula
            // through the label text.
            double result = double.NaN;
            try
            {
                result = Convert.ToDouble(parser.Evaluate());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                Log.Warning("Unexpected Exception", ex);
            }

            // restore sensor data from temp
            Softsensor.Clone(copiedSensor, ref Calculations.v.gSoftsensor[Calculations.iSensor]);

            // Runs after the slot has been restored from the clone, so a new sensor goes back to a
            // negative index.
            Calculations.iSensor = old_iSensor;

            lblResult.Text = result.ToString();

            values.Dispose();
            copiedSensor.Dispose();
        }


        /// <summary>
        /// Show help window for math sensor
        /// </summary>
        private void ButtonShowHelp_Click(object sender, EventArgs e)
        {
            help frm = new help();
            frm.Show();
        }

        /// <summary>
        /// Reads a formula or comment file from the common application data folder
        /// </summary>
        public static string ReadFormula(string stFilename)
        {
            // Files live in CommonApplicationData\EvteRex\Math\. A missing comment file (any name
            // containing ".cmt") yields an empty string. Any other read failure puts the text
            // "Error loading Formula" into the result, and from there into the formula box.
            Log.Debug($"ReadFormula from >{stFilename}<");

            // Path
            string stDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            stDir = stDir + @"\EvteRex\Math\";

            string stText;
            try
            {
                if ((stFilename.Contains(".cmt")) && System.IO.File.Exists(stDir + stFilename) == false)
                {
                    return string.Empty;    // no comments
                }

                StreamReader sr = new StreamReader(stDir + stFilename);
                stText = sr.ReadToEnd();
                sr.Close();
            }
            catch (Exception ex)
            {
                Log.Warning($"ReadFormula from >{stFilename}<", ex);
                stText = "Error loading Formula";
            }

            return stText;
        }


        /// <summary>
        /// Writes a formula or comment file into the common application data folder
        /// </summary>
        public static void WriteFormula(string stFilename, string stFormula)
        {
            // Creates the folder if needed and replaces any existing file. Exceptions are logged
            // and rethrown so that BtnOK_Click can report them.
            Log.Debug($"WriteFormula >{stFormula}< into >{stFilename}<");

            try
            {
                string stDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                stDir = stDir + @"\EvteRex\Math\";
                // create directory if it does not exist
                Directory.CreateDirectory(stDir);
                StreamWriter sw = new StreamWriter(stDir + stFilename, false);
                sw.Write(stFormula);
                sw.Close();
            }
            catch (Exception ex)
            {
                Log.Warning($"Unexpected Exception", ex);
                throw;
            }
        }


        /// <summary>
        /// A template is a formula file (.frmt) plus a companion file (.frmc) that holds the
        /// comment followed by "Param: N". For "Notes\r\nParam: 3", the text after the 7-character
        /// marker is parsed as 3 and the comment becomes "Notes\r\n".
        /// </summary>
        private void BtnLoadTemplate_Click(object sender, EventArgs e)
        {
            string initialDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            initialDir = initialDir + @"\EvteRex\Math_Template\";
            ofdLoadTemplate.InitialDirectory = initialDir;

            if (ofdLoadTemplate.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    string stFormula;
                    using (StreamReader stream1 = new StreamReader(ofdLoadTemplate.FileName))
                    {
                        stFormula = stream1.ReadToEnd();
                    }

                    string stComment;
                    using (StreamReader stream1 = new StreamReader(ofdLoadTemplate.FileName.Replace(".frmt", ".frmc")))
                    {
                        stComment = stream1.ReadToEnd();
                    }

                    int iParam;
                    iParam = int.Parse(stComment.Substring(stComment.IndexOf("Param: ") + 7));
                    stComment = stComment.Substring(0, stComment.IndexOf("Param: "));

                    // Setting the value fires ValueChanged, which runs RefreshSensorView. A count
                    // outside 1..32 makes NumericUpDown throw, and that exception propagates out
                    // of this handler after logging.
                    numSensor.Value = iParam;

                    rtFormula.Text = stFormula;
                    rtfComment.Text = stComment;

                }
                catch (Exception ex)
                {
                    Log.Warning("Unexpected Exception", ex);
                    throw;
                }
            }
        }


        private void BtnSaveTemplate_Click(object sender, EventArgs e)
        {


            string initialDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            initialDir = initialDir + @"\EvteRex\Math_Template\";
            sfdSaveTemplate.InitialDirectory = initialDir;
            System.IO.Directory.CreateDirectory(initialDir);

            if(sfdSaveTemplate.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // FileName from the dialog is an absolute path, and Path.Combine returns the
                    // second argument unchanged when it is rooted. The file therefore goes where
                    // the user chose, not necessarily into initialDir.
                    using (StreamWriter sw = new StreamWriter(Path.Combine(initialDir, sfdSaveTemplate.FileName), false))
                    {
                        sw.Write(rtFormula.Text);
                    }

                    using (StreamWriter sw = new StreamWriter(Path.Combine(initialDir, sfdSaveTemplate.FileName.Replace(".frmt", ".frmc")), false))
                    {
                        string stParameter;
                        // Writes the format that BtnLoadTemplate_Click parses: the comment, a line
                        // break, then "Param: " and the variable count.
                        stParameter = rtfComment.Text + "\r\nParam: " + numSensor.Value.ToString();
                        sw.Write(stParameter);
                    }

                }
                catch (Exception ex)
                {
                    Log.Warning("Unexpected Exception", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Cancelling here keeps the save dialog open. Together with OverwritePrompt disabled, this
        /// refuses existing .frmt names. Only the .frmt name is checked, not the paired .frmc.
        /// </summary>
        private void SfdSaveTemplate_FileOk(object sender, CancelEventArgs e)
        {
            if (System.IO.File.Exists(sfdSaveTemplate.FileName))
            {
                e.Cancel = true;
                MessageBox.Show("File name already exists. Template files must not be overwritten.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        /// <summary>
        /// Rows are added to flpInputVariables in index order, so Controls[i] is row i; all panels
        /// start hidden. For an existing sensor, a stored count of 0 becomes 1 to fit numSensor's
        /// minimum, and the formula and comment are read from their files.
        /// </summary>
        private void ConfigWindow_Load(object sender, EventArgs e)
        {
            // Create and init Arrayfields for up to 32 SignalSelectors. Only 2 are visible at Startup, but all 32 are saved with the project.
            for (int i = 0; i < 32; i++)
            {
                SensorSelector[i].lblName = new Label() { Text = "Variable " + ((ParameterNames)i).ToString(), Size = new Size(90, 13), AutoSize = false, Margin = new Padding(7, 6, 3, 0) };

                SensorSelector[i].cmbSensor = new ComboBox() { Size = new Size(150, 13), Name = "comboSensor" + i.ToString(), Margin = new Padding(0, 0, 15, 0) };
                SensorSelector[i].cmbSensor.SelectedIndexChanged += new EventHandler(ComboSensor_SelectedIndexChanged);

                SensorSelector[i].cmbValue = new ComboBox() { Size = new Size(115, 13), Name = "comboValue" + i.ToString(), Margin = new Padding(0, 0, 15, 0) };
                SensorSelector[i].cmbValue.SelectedIndexChanged += new EventHandler(ComboValue_SelectedIndexChanged);

                SensorSelector[i].lblSensorData = new Label() { Name = "lblData" + i.ToString(), Text = "---", AutoSize = false, Margin = new Padding(3, 6, 3, 0), Size = new Size(100, 13) };

                SensorSelector[i].VariableControlsPanel = new FlowLayoutPanel { Name = "FlowPanel" + i.ToString(), Size = new Size(490, 20), WrapContents = false, FlowDirection = FlowDirection.LeftToRight, Visible = false };
                SensorSelector[i].VariableControlsPanel.Controls.Add(SensorSelector[i].lblName);
                SensorSelector[i].VariableControlsPanel.Controls.Add(SensorSelector[i].cmbSensor);
                SensorSelector[i].VariableControlsPanel.Controls.Add(SensorSelector[i].cmbValue);
                SensorSelector[i].VariableControlsPanel.Controls.Add(SensorSelector[i].lblSensorData);

                flpInputVariables.Controls.Add(SensorSelector[i].VariableControlsPanel);
            }

            if (Calculations.iSensor >= 0)  // read settings from internal storage
            {
                int numberOfChannels = Calculations.v.gSoftsensor[Calculations.iSensor].iParameter;
                if (numberOfChannels == 0)
                {
                    numberOfChannels = 1;
                }
                numSensor.Value = numberOfChannels;

                rtFormula.Text = ReadFormula(Calculations.v.gSoftsensor[Calculations.iSensor].stFormula);

                rtfComment.Text = ReadFormula(Calculations.v.gSoftsensor[Calculations.iSensor].stFormula.Replace(".frm", ".cmt"));
            }

            // Row 0 is always visible, matching the minimum count of 1.
            flpInputVariables.Controls[0].Visible = true;
            RefreshSensorView();
        }

        /// <summary>
        /// SelectorCount is the last visible row index: a count of 3 gives 2, so rows 0..2 are
        /// shown and rows 3..31 are hidden. Visible rows get fresh sensor lists while their typed
        /// texts are kept. Value lists are only cleared here and refilled when a sensor selection
        /// changes. Finally, stored "sensor.value" names fill any row whose sensor text is empty.
        /// </summary>
        private void RefreshSensorView()
        {
            // Show necessary SignalSelector-Elements (as set in the numericUpDown control)
            int SelectorCount = (int)numSensor.Value - 1;  // max 32 Signals, at least 1

            // show required selectors       
            for (int i = 31; i > SelectorCount; i--)
            {
                flpInputVariables.Controls[i].Visible = false;
            }
            for (int i = 0; i <= SelectorCount; i++)
            {
                flpInputVariables.Controls[i].Visible = true;
            }

            // refresh signal lists after possible driver changes
            for (int i = 0; i <= SelectorCount; i++)
            {
                ComboBox comboSensor = SensorSelector[i].cmbSensor;
                ComboBox comboValue = SensorSelector[i].cmbValue;

                string sensorText = comboSensor.Text;
                string valueText = comboValue.Text;
                comboSensor.Items.Clear();
                comboValue.Items.Clear();

                string[] lStr;
                // The sensor list is fetched again for every visible row rather than once per
                // refresh.
                lStr = new Sensorfunctions(ref gv).ListSensors("", null);

                if (lStr.Length != 0)
                {
                    foreach (string stSensor in lStr)
                    {
                        comboSensor.Items.Add(stSensor);
                    }
                }
                // Clearing Items can reset the selection, so the saved texts are written back
                // afterwards.
                comboSensor.Text = sensorText;
                comboValue.Text = valueText;
            }

            if (Calculations.iSensor >= 0)
            {
                for (int i = 0; i < 32; i++)
                {
                    try
                    {
                        char stSep = '.';
                        // Stored names have the form "sensor.value". The part before the first dot
                        // goes to the sensor combo and the part after it to the value combo. A row
                        // that already shows a sensor keeps the user's choice.
                        string sensorNameFromObject = Calculations.v.gSoftsensor[Calculations.iSensor].Parameter[i].stSensor;
                        if (string.IsNullOrWhiteSpace(sensorNameFromObject) == false
                            && sensorNameFromObject.Contains(stSep)
                            && SensorSelector[i].cmbSensor.Text == "")
                        {
                            // Split cuts at every dot. "Tank.Level" gives "Tank" and "Level",
                            // while "A.B.C" puts only "B" into the value combo.
                            string[] stSensor = sensorNameFromObject.Split(stSep);
                            SensorSelector[i].cmbSensor.Text = stSensor[0];
                            SensorSelector[i].cmbValue.Text = stSensor[1];
                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and then rethrown, so the failure reaches the caller of
                        // RefreshSensorView.
                        Log.Information("Unexpected Exception", ex);
                        throw;
                    }
                }
            }
        }

    }


    public partial class help : Form
    {
        /// <summary>
        /// Opened modeless by ButtonShowHelp_Click, which creates a new instance on each click.
        /// </summary>
        public help()
        {
            InitializeComponent();
        }

    }
}
