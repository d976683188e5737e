/*
 * Lets the user pick an interpreter, a script and, for each input parameter, a source sensor and
 * value, then writes them into the softsensor selected by Calculations.iSensor. On load it builds
 * 32 hidden rows, one per possible input, and reads the existing sensor's counts, formula file and
 * parameter sources from Calculations.v. RefreshSensorView then shows as many rows as numSensor
 * asks for and fills their sensor lists. Choosing a sensor refills that row's value list, and
 * choosing a value shows its current reading. OK writes the paths to a new JSON file in
 * Calculations.DataDirectory, stores its name and the parameter sources in the softsensor and
 * raises Calculations._gbSave.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace plgExternalSoftsensor
{
    public partial class CalculationsForm : Form
    {
        /// <summary>
        /// Holds the full path of the JSON file being written, then is cut down to its file name
        /// before being stored in stFormula.
        /// </summary>
        private string filepath;        //Path and filename at which the file is saved
        private VeldaDor.Globalvars gv;
        /// <summary>
        /// One entry per possible input row, indexed the same as the panels in flpInputVariables
        /// and as the number suffix in each combo box name.
        /// </summary>
        private readonly ConfigFields[] SensorSelector = new ConfigFields[32];
        private static EvteRexLogger.ILog<CalculationsForm> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<CalculationsForm>>();

        /// <summary>
        /// Only stores v and builds the designer controls; the input rows are created later in
        /// ConfigWindow_Load.
        /// </summary>
        public CalculationsForm(ref VeldaDor.Globalvars v)
        {
            gv = v;
            InitializeComponent();
        }

        private void ComboSensor_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboSender = (ComboBox)sender;
            // The row index is the digits after the name prefix set in ConfigWindow_Load: for
            // comboSensor7, removing the 11 prefix characters leaves 7.
            int SelectedCmbBoxId = int.Parse(comboSender.Name.Remove(0, "comboSensor".Length));
            ComboBox Values = SensorSelector[SelectedCmbBoxId].cmbValue;

            Values.Items.Clear();
            // Lists the value names that belong to the chosen sensor; when none are found the
            // value list stays empty and a message is shown.
            string[] temp = new VeldaDor.Sensorfunctions(ref gv).ListSensorElements(comboSender.Text, "", null);

            if (temp.Length == 0)
            {
                MessageBox.Show("This type of sensor is invalid!", "invalid sensor type");
                Log.Information("This type of sensor is invalid!");
                return;
            }
            foreach (string str in temp)
            {
                Values.Items.Add(str);
            }

            //fixes the issue when has selected the name of the sensor but not its value in the combobox
            if (Values.FindStringExact(Values.Text) == -1)
            {
                Values.Text = "";
                // Searches nested controls too, since the label sits inside the row panel rather
                // than directly on the form.
                Control[] temp2 = Controls.Find("lblData" + SelectedCmbBoxId, true);
                if (temp2.Length == 1)
                {
                    temp2[0].Text = "---";
                }
            }
        }

        private void ComboValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox comboSender = (ComboBox)sender;
            // The prefix comboValue is 10 characters, so comboValue12 yields row 12.
            int SelectedCmbBoxId = int.Parse(comboSender.Name.Remove(0, "comboValue".Length));
            var propdata = new VeldaDor.Sensorfunctions(ref gv).GetValue(SensorSelector[SelectedCmbBoxId].cmbSensor.Text, SensorSelector[SelectedCmbBoxId].cmbValue.Text);

            double temp = Convert.ToSingle(propdata.Value);

            // Shows at most four decimals, so a reading of 3.14159 appears as 3.1416.
            SensorSelector[SelectedCmbBoxId].lblSensorData.Text = temp.ToString("0.####");
            Log.Debug("comboSignal_SelectedIndexChanged");
        }

        private void ConfigWindow_Load(object sender, EventArgs e)
        {
            //Create visual elements
            for (int i = 0; i < 32; i++)
            {
                // Each row is a label, a sensor combo, a value combo and a data label inside a
                // hidden panel; the label uses the same ParameterNames value that CalcFunction
                // uses as this input's JSON key.
                SensorSelector[i].lblName = new Label
                {
                    Text = $"Variable {(ParameterNames)i}",
                    Size = new System.Drawing.Size(90, 21),
                    AutoSize = false,
                    Margin = new Padding(left: 7, top: 6, right: 3, bottom: 0)
                };

                SensorSelector[i].cmbSensor = new ComboBox
                {
                    Size = new System.Drawing.Size(150, 21),
                    Name = "comboSensor" + i,                 //name is used to find out witch comboBox invoked the function
                    Margin = new Padding(left: 0, top: 0, right: 15, bottom: 0) //prefer top bottom padding of visual components instead of the textbox 
                };
                SensorSelector[i].cmbSensor.SelectedIndexChanged += new EventHandler(ComboSensor_SelectedIndexChanged);

                SensorSelector[i].cmbValue = new ComboBox
                {
                    Size = new System.Drawing.Size(115, 21),
                    Name = "comboValue" + i,
                    Margin = new Padding(left: 0, top: 0, right: 15, bottom: 0)
                };
                SensorSelector[i].cmbValue.SelectedIndexChanged += new EventHandler(ComboValue_SelectedIndexChanged);


                SensorSelector[i].lblSensorData = new Label
                {
                    Name = $"lblData{i}",
                    Text = "---",
                    AutoSize = false,
                    Margin = new Padding(left: 3, top: 6, right: 3, bottom: 0),
                    Size = new System.Drawing.Size(100, 21)
                };

                // Panels start hidden; RefreshSensorView decides which are shown.
                SensorSelector[i].VariableControlsPanel = new FlowLayoutPanel
                {
                    Name = $"FlowPanel{i}",
                    Size = new System.Drawing.Size(490, 21),
                    WrapContents = false,
                    FlowDirection = FlowDirection.LeftToRight,

                    Visible = false
                };

                SensorSelector[i].VariableControlsPanel.Controls.Add(SensorSelector[i].lblName);
                SensorSelector[i].VariableControlsPanel.Controls.Add(SensorSelector[i].cmbSensor);
                SensorSelector[i].VariableControlsPanel.Controls.Add(SensorSelector[i].cmbValue);
                SensorSelector[i].VariableControlsPanel.Controls.Add(SensorSelector[i].lblSensorData);


                // Added in index order, so flpInputVariables.Controls[i] is row i, which
                // RefreshSensorView relies on.
                flpInputVariables.Controls.Add(SensorSelector[i].VariableControlsPanel);

            }

            //Get softsensor configuration
            if (Calculations.iSensor >= 0)      //Configure an existing sensor
            {
                VeldaDor.Softsensor tempsensor = Calculations.v.gSoftsensor[Calculations.iSensor];
                int buf = tempsensor.iParameter;

                // numSensor's minimum is 1, so a stored count of 0 is shown as 1; the output count
                // below is handled the same way.
                if (buf == 0) { buf = 1; }
                // If this changes numSensor's value, its ValueChanged handler runs
                // RefreshSensorView once before the call at the end of this method.
                numSensor.Value = buf;

                int buf2 = tempsensor.iValues;

                if (buf2 == 0) { buf2 = 1; }
                numericOutValue.Value = buf2;

                if (string.IsNullOrWhiteSpace(tempsensor.stFormula))
                {
                    Log.Debug("stFormula is empty");
                }
                else
                {
                    // Same lookup as CalcFunction: the stored name is combined with DataDirectory.
                    var jsonPath = System.IO.Path.Combine(Calculations.DataDirectory, tempsensor.stFormula);

                    if (!System.IO.File.Exists(jsonPath))
                    {
                        Log.Warning("File does not exists on " + jsonPath);
                    }
                    else
                    {
                        try
                        {
                            var paths =
                                Newtonsoft.Json.JsonConvert.DeserializeObject<Paths>(
                                    System.IO.File.ReadAllText(jsonPath));

                            // Only the two path boxes are filled from the file; a file holding
                            // JSON null makes paths null, and this line then throws into the catch
                            // below.
                            InterpreterpathBox.Text = paths.InterpreterPath;
                            ScriptpathBox.Text = paths.ScriptPath;
                        }

                        catch (Exception ex)
                        {
                            MessageBox.Show("Data could not be saved correctly, try Again\r\n\n " + ex.Message);
                            Log.Warning("Data could not be saved correctly", ex);
                        }
                    }
                }
            }

            // Row 0 is always shown, since numSensor never goes below 1.
            flpInputVariables.Controls[0].Visible = true;

            RefreshSensorView();
        }

        /// <summary>
        /// Initialize sensors to be rendered in the loaded form. Shows as many sensors in the Scollbar (NumSensor)
        /// </summary>
        private void RefreshSensorView()
        {
            // Index of the last row to show: numSensor 3 gives 2, so rows 0 to 2 are shown and 3
            // to 31 hidden.
            int NumberOfSelectors = ((int)numSensor.Value) - 1;
            // Marks rows whose sensor list is filled during this call; only those get their stored
            // selection restored below, so rows filled earlier keep their current choice.
            bool[] filled = new bool[32];

            for (int i = 31; i > NumberOfSelectors; i--)
            {
                flpInputVariables.Controls[i].Visible = false;
            }
            for (int i = 0; i <= NumberOfSelectors; i++)
            {
                flpInputVariables.Controls[i].Visible = true;
            }

            //Fill sensors and parameters form lists 
            for (int i = 0; i <= NumberOfSelectors; i++)   //Initializes all the Sensors in ComboBoxes
            {
                ComboBox tmp = SensorSelector[i].cmbSensor;
                ComboBox tmpVal = SensorSelector[i].cmbValue;

                // A row that already has sensor items was filled on an earlier call and is left
                // alone, which keeps its current text.
                if (tmp.Items.Count > 0)
                {
                    continue;
                }
                filled[i] = true;

                tmp.Items.Clear();
                tmpVal.Items.Clear();
                // The sensor list is filled for each visible row that has no items yet.
                string[] sensors = new VeldaDor.Sensorfunctions(ref gv).ListSensors("", null);

                // With no sensors the row stays empty but is still marked filled.
                if (sensors.Length == 0)
                {
                    continue;
                }

                foreach (string str in sensors)   //Fill combobox with virtual sensor names
                {
                    tmp.Items.Add(str);
                }
            }

            var IndexOfCurrentSensor = Calculations.iSensor;
            if (IndexOfCurrentSensor >= 0)            // Configure an existing sensor
            {
                // Stored sources have the form sensor.value; Tank.Level puts Tank in the sensor
                // combo and Level in the value combo, and text after a second dot is not used.
                for (var i = 0; i < 32; i++)
                {
                    if (!filled[i])
                    {
                        continue;
                    }
                    try
                    {
                        var seperator = '.';
                        var identifierDotValue = Calculations.v.gSoftsensor[IndexOfCurrentSensor].Parameter[i].stSensor;

                        if (!string.IsNullOrWhiteSpace(identifierDotValue) && identifierDotValue.Contains(seperator))
                        {
                            var ident = identifierDotValue.Split(seperator);

                            SensorSelector[i].cmbSensor.Text = ident[0];
                            SensorSelector[i].cmbValue.Text = ident[1];
                        }
                    }
                    catch (Exception e)
                    {
                        Log.Warning("Unexpected Exception", e);
                        // Logged, then rethrown to the caller, which is the Load or ValueChanged
                        // event.
                        throw;
                    }

                }
            }
        }


        //**************** BUTTONS  *********************

        //----Add virtual sensor button----
        private void BtnOK_Click(object sender, EventArgs e)
        {
            // Every click writes a new file named by the current time to the second, as
            // yyyyMMddHHmmss.json; two clicks in the same second reuse the name, so the second
            // overwrites the first, and files from earlier clicks stay on disk.
            try
            {
                // create json about interpreter and script paths
                filepath = Path.Combine(Calculations.DataDirectory, DateTime.Now.ToString("yyyyMMddHHmmss") + ".json");
                var paths = new Paths { InterpreterPath = InterpreterpathBox.Text, ScriptPath = ScriptpathBox.Text };
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(paths);
                File.WriteAllText(filepath, json);

                // iSensor remains -1 if no iSensor is chosen
                // in this case a new one has to be choosen 
                if (Calculations.iSensor < 0)
                {
                    // If GetFreeSensor returns an index outside 0 to NO_OF_SOFTSENSOREN - 1, the
                    // check below skips the update and the window stays open, though the JSON file
                    // is already written.
                    Calculations.iSensor = VeldaDor.Softsensor.GetFreeSensor(Calculations.v.gSoftsensor, Calculations.v.NO_OF_SOFTSENSOREN);
                }
                // apply to setup array
                if (Calculations.iSensor >= 0 && Calculations.iSensor < Calculations.v.NO_OF_SOFTSENSOREN)
                {

                    VeldaDor.Softsensor setupsensor = Calculations.v.gSoftsensor[Calculations.iSensor];                    //get the selected softsensor

                    setupsensor.iParameter = Convert.ToInt16(numSensor.Value);

                    // get only the json name with file extension json. example 123.json
                    filepath = Path.GetFileName(filepath);
                    setupsensor.stFormula = filepath;                
                    setupsensor.iValues = Convert.ToInt16(numericOutValue.Value);

                    // Each visible row is stored as sensor.value, the form RefreshSensorView
                    // splits on the dot when the window is reopened; entries beyond numSensor keep
                    // their old contents.
                    for (int i = 0; i < numSensor.Value; i++)     // Write data into array
                    {
                        setupsensor.Parameter[i].stSensor = SensorSelector[i].cmbSensor.Text + "." + SensorSelector[i].cmbValue.Text;
                        setupsensor.Parameter[i].Type = VeldaDor.Parametertype.Variable;
                    }
                    // The host picks this up through gbSave, whose getter clears it again.
                    Calculations._gbSave = true;            // Save in ini file to the disc
                    // Hidden, not closed, so the same form instance built in Initialize remains.
                    Hide();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Data could not be saved correctly, try again\r\n\n" + ex.Message);
                Log.Warning("Data could not be saved correctly", ex);
            }
        }
        private void LoadScriptbtn_Click(object sender, EventArgs e)
        {
            // The chosen file replaces the script path text; cancelling the dialog leaves it
            // unchanged.
            if (OpenFileDialogScriptPy.ShowDialog() == DialogResult.OK)
            {
                ScriptpathBox.Text = OpenFileDialogScriptPy.FileName;
            }
        }

        private void Choosepath_Click(object sender, EventArgs e)
        {
            if (OpenFileDialogExe.ShowDialog() == DialogResult.OK)
            {
                InterpreterpathBox.Text = OpenFileDialogExe.FileName;
            }
        }

        private void Cancelbtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        //**************** SCROLLBAR  *********************
        private void NumSensor_ValueChanged(object sender, EventArgs e)
        {
            // Shows or hides rows to match the new count; newly shown rows get their sensor list
            // and stored selection.
            RefreshSensorView();
        }
    }
}
