/*
 * Lets the user view and edit the graph colours of one sensor, which are stored as strings in the
 * shared gv object. On load, all 32 editor rows are built. The method picked by the sensor type
 * then adds the rows that type uses to the panel and fills each one from its gv field. Each row's
 * text box, swatch and change button stay in step through the TextChanged and Click handlers,
 * which find their row by parsing the control's name. Save checks every row's text as a colour,
 * writes the rows back to gv in the order the load used, then closes; Escape closes with gv
 * untouched.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusServiceConfig
{
    public partial class ColorPicker : Form
    {
        /// <summary>
        /// Shared settings object. The Load methods read colour strings from its per-type arrays
        /// and Save writes them back, so edits reach it only after a successful Save.
        /// </summary>
        private VeldaDor.Globalvars gv;

        /// <summary>
        /// Index into the per-type array chosen by gSensortype. A negative value makes every Load
        /// and Save branch skip, which leaves the panel with only the Save button and gv unchanged.
        /// </summary>
        private int giSensor;
        /// <summary>
        /// Chooses both the Load method that fills the rows and the Save case that writes them
        /// back. For each type, the two switches must agree on which row maps to which field.
        /// </summary>
        private VeldaDor.Sensorfunctions.SensortypeHw gSensortype;

        /// <summary>
        /// One editor row: caption, colour text, preview swatch and change button. Because this is
        /// a struct, the code always assigns through ColorSelector[i] directly; replacing a field
        /// on a copy held in a local would leave the array element unchanged.
        /// </summary>
        private struct ConfigFields
        {
            public Label lblColor;
            public TextBox txtColor;
            public Panel PanColor;
            public Button ButColor;
        }

        /// <summary>
        /// Thirty-two rows, the most any type uses, since the Softsensor branch fills all of them.
        /// readonly fixes only the array reference; LoadColorSelector fills the elements.
        /// </summary>
        private readonly ConfigFields[] ColorSelector = new ConfigFields[32];

        /// <summary>
        /// Resolved once, when the type is first used, and shared by every ColorPicker instance.
        /// </summary>
        private static ILog<ColorPicker> Log { get; } = LogProvider.GetLogger().GetService<ILog<ColorPicker>>();

        /// <summary>
        /// Only stores the arguments and builds the designer controls. The rows are created later,
        /// in ColorPicker_Load, when the form is first shown.
        /// </summary>
        public ColorPicker(VeldaDor.Globalvars v, VeldaDor.Sensorfunctions.SensortypeHw Sensortype, int iSensor, bool gbEdit = false)
        {
            gv = v;
            giSensor = iSensor;
            InitializeComponent();
            gSensortype = Sensortype;
        }

        /// <summary>
        /// Runs on the Load event wired in the designer, before the form is first displayed, so gv,
        /// giSensor and gSensortype are already set.
        /// </summary>
        private void ColorPicker_Load(object sender, EventArgs e)
        {
            try
            {
                // One converter is shared by every Load method below to turn the stored strings
                // into swatch colours.
                ColorConverter tempColor = new ColorConverter();


                // All 32 rows are built whatever the type, because Save validates every row's text
                // box and the Softsensor and Counter branches index up to rows 31 and 23.
                for (int i = 0; i < 32; i++)
                {
                    LoadColorSelector(i);
                }

                // A type with no case here adds no rows, so only the Save button shows.
                switch (gSensortype)
                {
                    case VeldaDor.Sensorfunctions.SensortypeHw.BlueInOne:
                        LoadBlueInOne(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.BlueVary:
                        LoadBlueVary(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Single:
                        LoadSingle(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Hamilton:
                        LoadHamilton(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Kryo:
                        LoadKryo(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Trace:
                        LoadTrace(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Reglo:
                        LoadReglo(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.BACCom:
                        LoadBACCom(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Foreign:
                        {
                            // Foreign uses just row 0, mapped to its single value colour.
                            if (giSensor >= 0)
                            {
                                for (int i = 0; i < 1; i++)
                                {
                                    panel1.Controls.Add(ColorSelector[i].lblColor);
                                    panel1.Controls.Add(ColorSelector[i].txtColor);
                                    panel1.Controls.Add(ColorSelector[i].ButColor);
                                    panel1.Controls.Add(ColorSelector[i].PanColor);
                                }

                                ColorSelector[0].lblColor.Text = "Graph Color Value:";
                                // Setting the text already fires txtColor_TextChanged, which tries
                                // to colour the swatch; the swatch is then set again from the same
                                // string.
                                ColorSelector[0].txtColor.Text = gv.gFremdsensor[giSensor].stColValue;
                                // Unlike the TextChanged handler, this conversion is not caught
                                // locally. An unparsable stored string reaches the catch below,
                                // where it is logged and rethrown.
                                ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gFremdsensor[giSensor].stColValue);
                            }

                            break;
                        }
                    case VeldaDor.Sensorfunctions.SensortypeHw.Softsensor:
                        {
                            if (giSensor >= 0)
                            {
                                // Every row is used, and row i maps to Values[i]. The caption
                                // carries that value's name; for example, row 3 reads "Graph Color
                                // Value3 (name) :".
                                for (int i = 0; i < 32; i++)
                                {
                                    panel1.Controls.Add(ColorSelector[i].lblColor);
                                    panel1.Controls.Add(ColorSelector[i].txtColor);
                                    panel1.Controls.Add(ColorSelector[i].ButColor);
                                    panel1.Controls.Add(ColorSelector[i].PanColor);

                                    ColorSelector[i].lblColor.Text = "Graph Color Value" + i + " (" + gv.gSoftsensor[giSensor].Values[i].stName + ") :";
                                    ColorSelector[i].txtColor.Text = gv.gSoftsensor[giSensor].Values[i].stColValue;
                                    ColorSelector[i].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gSoftsensor[giSensor].Values[i].stColValue);
                                }
                            }

                            break;
                        }
                    case VeldaDor.Sensorfunctions.SensortypeHw.Counter:
                        LoadCounter(tempColor);
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Stirrer:
                        LoadStirrer(tempColor);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logged at Information level, unlike the Warning used in the other methods, and
                // then rethrown so the failure still surfaces.
                Log.Information("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Rows 0 to 2 are added to the panel, and each gets a caption and text here.
        /// Save reads all three rows back, with row 1 going to the real-setpoint colour.
        /// </summary>
        private void LoadStirrer(ColorConverter tempColor)
        {
            try
            {
                // With a negative index nothing is added or read, and the form shows no rows.
                if (giSensor >= 0)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        panel1.Controls.Add(ColorSelector[i].lblColor);
                        panel1.Controls.Add(ColorSelector[i].txtColor);
                        panel1.Controls.Add(ColorSelector[i].ButColor);
                        panel1.Controls.Add(ColorSelector[i].PanColor);
                    }

                    ColorSelector[0].lblColor.Text = "Graph Color Setpoint:";
                    ColorSelector[0].txtColor.Text = gv.gStirrer[giSensor].stColSetpoint;
                    ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gStirrer[giSensor].stColSetpoint);

                    ColorSelector[1].lblColor.Text = "Graph Color Setpoint Real:";
                    ColorSelector[1].txtColor.Text = gv.gStirrer[giSensor].stColSetpointReal;
                    ColorSelector[1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gStirrer[giSensor].stColSetpointReal);


                    ColorSelector[2].lblColor.Text = "Graph Color Stirrate";
                    ColorSelector[2].txtColor.Text = gv.gStirrer[giSensor].stColStirrate;
                    ColorSelector[2].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gStirrer[giSensor].stColStirrate);
                }
            }
            catch (Exception ex)
            {
                // Rethrown after logging, so the catch in ColorPicker_Load logs it a second time
                // and passes it on.
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Fills 24 rows, two per counter for counters 0 to 11. The even row holds the value colour
        /// and the odd row the counter colour, and the Counter case in ButtonSaveClick uses the
        /// same i*2 and i*2+1 mapping.
        /// </summary>
        private void LoadCounter(ColorConverter tempColor)
        {
            try
            {
                if (giSensor >= 0)
                {
                    // For counter i = 5, rows 10 and 11 are used, captioned "Graph Color Value5:"
                    // and "Graph Color Counter5:".
                    for (int i = 0; i < 12; i++)
                    {
                        panel1.Controls.Add(ColorSelector[i * 2].lblColor);
                        panel1.Controls.Add(ColorSelector[i * 2].txtColor);
                        panel1.Controls.Add(ColorSelector[i * 2].ButColor);
                        panel1.Controls.Add(ColorSelector[i * 2].PanColor);

                        ColorSelector[i * 2].lblColor.Text = "Graph Color Value" + i + ":";
                        ColorSelector[i * 2].txtColor.Text = gv.gCounterbox[giSensor].Counters[i].stColValue;
                        ColorSelector[i * 2].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gCounterbox[giSensor].Counters[i].stColValue);


                        panel1.Controls.Add(ColorSelector[i * 2 + 1].lblColor);
                        panel1.Controls.Add(ColorSelector[i * 2 + 1].txtColor);
                        panel1.Controls.Add(ColorSelector[i * 2 + 1].ButColor);
                        panel1.Controls.Add(ColorSelector[i * 2 + 1].PanColor);

                        ColorSelector[i * 2 + 1].lblColor.Text = "Graph Color Counter" + i + ":";
                        ColorSelector[i * 2 + 1].txtColor.Text = gv.gCounterbox[giSensor].Counters[i].stColCounter;
                        ColorSelector[i * 2 + 1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gCounterbox[giSensor].Counters[i].stColCounter);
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
        /// One row: row 0 holds the pressure colour. There is no try block here, so a conversion
        /// failure goes to the catch in ColorPicker_Load, which logs and rethrows it.
        /// </summary>
        private void LoadBACCom(ColorConverter tempColor)
        {
            if (giSensor >= 0)
            {
                for (int i = 0; i < 1; i++)
                {
                    panel1.Controls.Add(ColorSelector[i].lblColor);
                    panel1.Controls.Add(ColorSelector[i].txtColor);
                    panel1.Controls.Add(ColorSelector[i].ButColor);
                    panel1.Controls.Add(ColorSelector[i].PanColor);
                }

                ColorSelector[0].lblColor.Text = "Graph Color Pressure:";
                ColorSelector[0].txtColor.Text = gv.gBACCom[giSensor].stColPressure;
                ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBACCom[giSensor].stColPressure);
            }
        }

        /// <summary>
        /// Four rows, with row i showing MultiFeed[i].stColor for i from 0 to 3. The Reglo case in
        /// ButtonSaveClick writes them back by the same index.
        /// </summary>
        private void LoadReglo(ColorConverter tempColor)
        {
            try
            {
                if (giSensor >= 0)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        panel1.Controls.Add(ColorSelector[i].lblColor);
                        panel1.Controls.Add(ColorSelector[i].txtColor);
                        panel1.Controls.Add(ColorSelector[i].ButColor);
                        panel1.Controls.Add(ColorSelector[i].PanColor);
                    }

                    ColorSelector[0].lblColor.Text = "Graph Color Feed Rate 1";
                    ColorSelector[0].txtColor.Text = gv.gReglo[giSensor].MultiFeed[0].stColor;
                    ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gReglo[giSensor].MultiFeed[0].stColor);

                    ColorSelector[1].lblColor.Text = "Graph Color Feed Rate 2";
                    ColorSelector[1].txtColor.Text = gv.gReglo[giSensor].MultiFeed[1].stColor;
                    ColorSelector[1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gReglo[giSensor].MultiFeed[1].stColor);

                    ColorSelector[2].lblColor.Text = "Graph Color Feed Rate 3";
                    ColorSelector[2].txtColor.Text = gv.gReglo[giSensor].MultiFeed[2].stColor;
                    ColorSelector[2].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gReglo[giSensor].MultiFeed[2].stColor);

                    ColorSelector[3].lblColor.Text = "Graph Color Feed Rate 4";
                    ColorSelector[3].txtColor.Text = gv.gReglo[giSensor].MultiFeed[3].stColor;
                    ColorSelector[3].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gReglo[giSensor].MultiFeed[3].stColor);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Rows 0 to 7 alternate glucose and lactate for channels 1 to 4. Rows 8 to 13 hold
        /// temperature, the overall feed rate, and feed rates 1 to 4. The Trace case in
        /// ButtonSaveClick writes them back in this exact row order.
        /// </summary>
        private void LoadTrace(ColorConverter tempColor)
        {
            try
            {
                if (giSensor >= 0)
                {
                    for (int i = 0; i < 14; i++)
                    {
                        panel1.Controls.Add(ColorSelector[i].lblColor);
                        panel1.Controls.Add(ColorSelector[i].txtColor);
                        panel1.Controls.Add(ColorSelector[i].ButColor);
                        panel1.Controls.Add(ColorSelector[i].PanColor);
                    }

                    ColorSelector[0].lblColor.Text = "Graph Color Glucose 1:";
                    ColorSelector[0].txtColor.Text = gv.gTrace[giSensor].stColGlucose1;
                    ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColGlucose1);

                    ColorSelector[1].lblColor.Text = "Graph Color Lartace 1:";
                    ColorSelector[1].txtColor.Text = gv.gTrace[giSensor].stColLactate1;
                    ColorSelector[1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColLactate1);

                    ColorSelector[2].lblColor.Text = "Graph Color Glucose 2:";
                    ColorSelector[2].txtColor.Text = gv.gTrace[giSensor].stColGlucose2;
                    ColorSelector[2].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColGlucose2);

                    ColorSelector[3].lblColor.Text = "Graph Color Lartace 2:";
                    ColorSelector[3].txtColor.Text = gv.gTrace[giSensor].stColLactate2;
                    ColorSelector[3].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColLactate2);

                    ColorSelector[4].lblColor.Text = "Graph Color Glucose 3:";
                    ColorSelector[4].txtColor.Text = gv.gTrace[giSensor].stColGlucose3;
                    ColorSelector[4].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColGlucose3);

                    ColorSelector[5].lblColor.Text = "Graph Color Lartace 3:";
                    ColorSelector[5].txtColor.Text = gv.gTrace[giSensor].stColLactate3;
                    ColorSelector[5].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColLactate3);

                    ColorSelector[6].lblColor.Text = "Graph Color Glucose 4:";
                    ColorSelector[6].txtColor.Text = gv.gTrace[giSensor].stColGlucose4;
                    ColorSelector[6].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColGlucose4);

                    ColorSelector[7].lblColor.Text = "Graph Color Lartace 4:";
                    ColorSelector[7].txtColor.Text = gv.gTrace[giSensor].stColLactate4;
                    ColorSelector[7].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColLactate4);

                    ColorSelector[8].lblColor.Text = "Graph Color Temperature";
                    ColorSelector[8].txtColor.Text = gv.gTrace[giSensor].stColTemperature;
                    ColorSelector[8].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColTemperature);

                    ColorSelector[9].lblColor.Text = "Graph Color Feed Rate";
                    ColorSelector[9].txtColor.Text = gv.gTrace[giSensor].stColFeedRate;
                    ColorSelector[9].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColFeedRate);

                    ColorSelector[10].lblColor.Text = "Graph Color Feed Rate 1";
                    ColorSelector[10].txtColor.Text = gv.gTrace[giSensor].stColFeedRate1;
                    ColorSelector[10].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColFeedRate1);

                    ColorSelector[11].lblColor.Text = "Graph Color Feed Rate 2";
                    ColorSelector[11].txtColor.Text = gv.gTrace[giSensor].stColFeedRate2;
                    ColorSelector[11].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColFeedRate2);

                    ColorSelector[12].lblColor.Text = "Graph Color Feed Rate 3";
                    ColorSelector[12].txtColor.Text = gv.gTrace[giSensor].stColFeedRate3;
                    ColorSelector[12].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColFeedRate3);

                    ColorSelector[13].lblColor.Text = "Graph Color Feed Rate 4";
                    ColorSelector[13].txtColor.Text = gv.gTrace[giSensor].stColFeedRate4;
                    ColorSelector[13].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gTrace[giSensor].stColFeedRate4);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Two rows: row 0 is the value colour and row 1 the setpoint colour, matching the Kryo
        /// case in ButtonSaveClick.
        /// </summary>
        private void LoadKryo(ColorConverter tempColor)
        {
            try
            {
                if (giSensor >= 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        panel1.Controls.Add(ColorSelector[i].lblColor);
                        panel1.Controls.Add(ColorSelector[i].txtColor);
                        panel1.Controls.Add(ColorSelector[i].ButColor);
                        panel1.Controls.Add(ColorSelector[i].PanColor);
                    }

                    ColorSelector[0].lblColor.Text = "Graph Color Value:";
                    ColorSelector[0].txtColor.Text = gv.gKryo[giSensor].stColValue;
                    ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gKryo[giSensor].stColValue);

                    ColorSelector[1].lblColor.Text = "Graph Color Setpoint:";
                    ColorSelector[1].txtColor.Text = gv.gKryo[giSensor].stColSetpoint;
                    ColorSelector[1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gKryo[giSensor].stColSetpoint);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Two rows taken from Values[0] and Values[1], captioned as signals 1 and 2, and written
        /// back to the same elements on Save.
        /// </summary>
        private void LoadHamilton(ColorConverter tempColor)
        {
            try
            {
                if (giSensor >= 0)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        panel1.Controls.Add(ColorSelector[i].lblColor);
                        panel1.Controls.Add(ColorSelector[i].txtColor);
                        panel1.Controls.Add(ColorSelector[i].ButColor);
                        panel1.Controls.Add(ColorSelector[i].PanColor);
                    }

                    ColorSelector[0].lblColor.Text = "Graph Color Signal 1:";
                    ColorSelector[0].txtColor.Text = gv.gHamilton[giSensor].Values[0].stColValue;
                    ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gHamilton[giSensor].Values[0].stColValue);

                    ColorSelector[1].lblColor.Text = "Graph Color Signal 2:";
                    ColorSelector[1].txtColor.Text = gv.gHamilton[giSensor].Values[1].stColValue;
                    ColorSelector[1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gHamilton[giSensor].Values[1].stColValue);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Builds row i's four controls, positions them, wires their handlers and names them. It
        /// does not add them to panel1; the per-type Load methods decide which rows become visible.
        /// </summary>
        private void LoadColorSelector(int i)
        {
            ColorSelector[i].lblColor = new Label();
            ColorSelector[i].txtColor = new TextBox();
            ColorSelector[i].ButColor = new Button();
            ColorSelector[i].PanColor = new Panel();

            // Rows are 30 pixels apart starting at 50, below the Save button. Row 0 sits at 50,
            // row 13 at 440 and row 31 at 980, beyond the 561-pixel panel, which scrolls because
            // AutoScroll is on.
            int Y_Offset = i * 30 + 50;

            // Columns from left to right are caption at x 10 (180 wide), text at 200, swatch at
            // 310 and change button at 350, the same x as the Save button. The caption sits 4
            // pixels lower than the text box on its row.
            ColorSelector[i].lblColor.Top = Y_Offset + 4;
            ColorSelector[i].lblColor.Left = 10;
            ColorSelector[i].lblColor.Width = 180;

            ColorSelector[i].txtColor.Top = Y_Offset;
            ColorSelector[i].txtColor.Left = 200;
            ColorSelector[i].txtColor.Width = 100;
            // Attached before any Load method sets the text, so those assignments already run this
            // handler.
            ColorSelector[i].txtColor.TextChanged += txtColor_TextChanged;

            ColorSelector[i].ButColor.Top = Y_Offset;
            ColorSelector[i].ButColor.Left = 350;
            ColorSelector[i].ButColor.Width = 60;
            ColorSelector[i].ButColor.Height = 23;
            ColorSelector[i].ButColor.FlatStyle = FlatStyle.System;


            ColorSelector[i].PanColor.Top = Y_Offset;
            ColorSelector[i].PanColor.Left = 310;
            ColorSelector[i].PanColor.Width = 20;
            ColorSelector[i].PanColor.Height = 20;

            // Both the button and the swatch open the colour dialog, and their two handlers do the
            // same work.
            ColorSelector[i].ButColor.Click += BtnColor_Click;
            ColorSelector[i].PanColor.Click += PanColor_Click;

            ColorSelector[i].ButColor.Text = "change";
            // The handlers recover i by dropping the first three characters of these names, so
            // each prefix must stay exactly three characters long; for example, "But12" gives 12.
            ColorSelector[i].ButColor.Name = "But" + i;
            ColorSelector[i].txtColor.Name = "Txt" + i;
            ColorSelector[i].PanColor.Name = "Pan" + i;
        }

        /// <summary>
        /// Row 0 holds the signal colour and row 1 the pressure colour. The Single case in
        /// ButtonSaveClick reads them back in that order.
        /// </summary>
        private void LoadSingle(ColorConverter tempColor)
        {
            // No try block here either, so failures propagate to the catch in ColorPicker_Load.
            if (giSensor >= 0)
            {
                for (int i = 0; i < 2; i++)
                {
                    panel1.Controls.Add(ColorSelector[i].lblColor);
                    panel1.Controls.Add(ColorSelector[i].txtColor);
                    panel1.Controls.Add(ColorSelector[i].ButColor);
                    panel1.Controls.Add(ColorSelector[i].PanColor);
                }

                ColorSelector[0].lblColor.Text = "Graph Color Signal:";
                ColorSelector[0].txtColor.Text = gv.gSinglesensor[giSensor].stColValue;
                ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gSinglesensor[giSensor].stColValue);

                ColorSelector[1].lblColor.Text = "Graph Color Pressure:";
                ColorSelector[1].txtColor.Text = gv.gSinglesensor[giSensor].stColPressure;
                ColorSelector[1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gSinglesensor[giSensor].stColPressure);
            }
        }

        /// <summary>
        /// Rows 0 and 1 come from BlueChannel[0] and [1]. Rows 2 to 5 come from the Data fields.
        /// The BlueInOne case in ButtonSaveClick reverses this mapping.
        /// </summary>
        private void LoadBlueInOne(ColorConverter tempColor)
        {
            try
            {
                if (giSensor >= 0)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        panel1.Controls.Add(ColorSelector[i].lblColor);
                        panel1.Controls.Add(ColorSelector[i].txtColor);
                        panel1.Controls.Add(ColorSelector[i].ButColor);
                        panel1.Controls.Add(ColorSelector[i].PanColor);
                    }
                    ColorSelector[0].lblColor.Text = "Graph Color CO2:";
                    ColorSelector[0].txtColor.Text = gv.gBlueInOne[giSensor].Data.BlueChannel[0].stColor;
                    ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueInOne[giSensor].Data.BlueChannel[0].stColor);

                    ColorSelector[1].lblColor.Text = "Graph Color O2:";
                    ColorSelector[1].txtColor.Text = gv.gBlueInOne[giSensor].Data.BlueChannel[1].stColor;
                    ColorSelector[1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueInOne[giSensor].Data.BlueChannel[1].stColor);

                    ColorSelector[2].lblColor.Text = "Graph Color Pressure";
                    ColorSelector[2].txtColor.Text = gv.gBlueInOne[giSensor].Data.stColPressure;
                    ColorSelector[2].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueInOne[giSensor].Data.stColPressure);

                    ColorSelector[3].lblColor.Text = "Graph Color Temperature";
                    ColorSelector[3].txtColor.Text = gv.gBlueInOne[giSensor].Data.stColTemperature;
                    ColorSelector[3].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueInOne[giSensor].Data.stColTemperature);

                    ColorSelector[4].lblColor.Text = "Graph Color abs. Hum.";
                    ColorSelector[4].txtColor.Text = gv.gBlueInOne[giSensor].Data.stColHumAbs;
                    ColorSelector[4].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueInOne[giSensor].Data.stColHumAbs);

                    ColorSelector[5].lblColor.Text = "Graph Color rel. Hum.";
                    ColorSelector[5].txtColor.Text = gv.gBlueInOne[giSensor].Data.stColHumRel;
                    ColorSelector[5].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueInOne[giSensor].Data.stColHumRel);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Same six-row layout and captions as LoadBlueInOne, but rows 0 and 1 come from Sensors[0]
        /// and Sensors[1] and rows 2 to 5 from the Controller colour fields. The BlueVary case in
        /// ButtonSaveClick writes them back in the same order.
        /// </summary>
        private void LoadBlueVary(ColorConverter tempColor)
        {
            try
            {
                if (giSensor >= 0)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        panel1.Controls.Add(ColorSelector[i].lblColor);
                        panel1.Controls.Add(ColorSelector[i].txtColor);
                        panel1.Controls.Add(ColorSelector[i].ButColor);
                        panel1.Controls.Add(ColorSelector[i].PanColor);
                    }
                    ColorSelector[0].lblColor.Text = "Graph Color CO2:";
                    ColorSelector[0].txtColor.Text = gv.gBlueVary[giSensor].Sensors[0].stColValue;
                    ColorSelector[0].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueVary[giSensor].Sensors[0].stColValue);

                    ColorSelector[1].lblColor.Text = "Graph Color O2:";
                    ColorSelector[1].txtColor.Text = gv.gBlueVary[giSensor].Sensors[1].stColValue;
                    ColorSelector[1].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueVary[giSensor].Sensors[1].stColValue);



                    ColorSelector[2].lblColor.Text = "Graph Color Pressure";
                    ColorSelector[2].txtColor.Text = gv.gBlueVary[giSensor].Controller.stColorPressure;
                    ColorSelector[2].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueVary[giSensor].Controller.stColorPressure);

                    ColorSelector[3].lblColor.Text = "Graph Color Temperature";
                    ColorSelector[3].txtColor.Text = gv.gBlueVary[giSensor].Controller.stColorTemperature;
                    ColorSelector[3].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueVary[giSensor].Controller.stColorTemperature);

                    ColorSelector[4].lblColor.Text = "Graph Color abs. Hum.";
                    ColorSelector[4].txtColor.Text = gv.gBlueVary[giSensor].Controller.stColorAbsHum;
                    ColorSelector[4].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueVary[giSensor].Controller.stColorAbsHum);

                    ColorSelector[5].lblColor.Text = "Graph Color rel. Hum.";
                    ColorSelector[5].txtColor.Text = gv.gBlueVary[giSensor].Controller.stColorRelHum;
                    ColorSelector[5].PanColor.BackColor = (Color)tempColor.ConvertFromString(gv.gBlueVary[giSensor].Controller.stColorRelHum);
                }
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Keeps the swatch in step with the text. It fires for typing and also whenever code sets
        /// the text, including the Load methods and both colour-dialog handlers.
        /// </summary>
        private void txtColor_TextChanged(object sender, EventArgs e)
        {
            TextBox t = (TextBox)sender;
            ColorConverter tempColor = new ColorConverter();
            try
            {
                // A name such as "Txt7" loses its three-character prefix and leaves 7, the row
                // index.
                int iIndex = int.Parse(t.Name.Remove(0, 3));
                // Text that fails to parse only skips the swatch update. The text itself stays,
                // and Save refuses it until it is corrected.
                ColorSelector[iIndex].PanColor.BackColor = (Color)tempColor.ConvertFromString(t.Text);
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so typing a half-finished value does not
                // interrupt editing.
                Log.Warning("Unexpected Exception", ex);
            }
        }

        /// <summary>
        /// Lets the user pick a colour for the row whose button was clicked. Cancelling the dialog
        /// leaves the row as it was.
        /// </summary>
        private void BtnColor_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            // colorDialog1 is shared by all rows and its Color is never set from the row, so the
            // dialog opens on whatever colour it last held.
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                int iIndex = int.Parse(b.Name.Remove(0, 3));
                // Writes only red, green and blue as two hex digits each, so R=255, G=128, B=0
                // gives "0xFF8000"; the alpha channel is not kept. Setting the text also runs
                // txtColor_TextChanged.
                ColorSelector[iIndex].txtColor.Text = "0x" + colorDialog1.Color.R.ToString("X2") + colorDialog1.Color.G.ToString("X2") + colorDialog1.Color.B.ToString("X2");
                // Set directly after the text, so the swatch shows the chosen colour whatever the
                // text handler did with the string.
                ColorSelector[iIndex].PanColor.BackColor = colorDialog1.Color;
            }
        }

        /// <summary>
        /// Same as BtnColor_Click but started by clicking the swatch. The row index comes from
        /// stripping the "Pan" prefix of the panel's name.
        /// </summary>
        private void PanColor_Click(object sender, EventArgs e)
        {
            Panel b = (Panel)sender;
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                int iIndex = int.Parse(b.Name.Remove(0, 3));
                ColorSelector[iIndex].txtColor.Text = "0x" + colorDialog1.Color.R.ToString("X2") + colorDialog1.Color.G.ToString("X2") + colorDialog1.Color.B.ToString("X2");
                ColorSelector[iIndex].PanColor.BackColor = colorDialog1.Color;
            }
        }

        /// <summary>
        /// Copies each row's text into gv once every row parses as a colour. Row order must match the
        /// matching Load method, and the form closes only if every write succeeds.
        /// </summary>
        private void ButtonSaveClick(object sender, EventArgs e)
        {
            try
            {
                // Checks all 32 rows, not only those on the panel, and stops at the first failing
                // one, showing its text and focusing its box. Returning here leaves gv untouched,
                // so no partial write happens.
                for (int i = 0; i < 32; i++)
                {
                    if (!IsValidColor(ColorSelector[i].txtColor.Text))
                    {
                        MessageBox.Show("Invalid color value: " + ColorSelector[i].txtColor.Text);
                        ColorSelector[i].txtColor.Focus();
                        return;
                    }
                }
                // A type with no case here writes nothing and only closes.
                switch (gSensortype)
                {
                    case VeldaDor.Sensorfunctions.SensortypeHw.BlueInOne:
                        // Each case repeats the index guard from its Load method, so a negative
                        // index writes nothing here either.
                        if (giSensor >= 0)
                        {
                            gv.gBlueInOne[giSensor].Data.BlueChannel[0].stColor = ColorSelector[0].txtColor.Text;
                            gv.gBlueInOne[giSensor].Data.BlueChannel[1].stColor = ColorSelector[1].txtColor.Text;
                            gv.gBlueInOne[giSensor].Data.stColPressure = ColorSelector[2].txtColor.Text;
                            gv.gBlueInOne[giSensor].Data.stColTemperature = ColorSelector[3].txtColor.Text;
                            gv.gBlueInOne[giSensor].Data.stColHumAbs = ColorSelector[4].txtColor.Text;
                            gv.gBlueInOne[giSensor].Data.stColHumRel = ColorSelector[5].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.BlueVary:
                        if (giSensor >= 0)
                        {
                            gv.gBlueVary[giSensor].Sensors[0].stColValue = ColorSelector[0].txtColor.Text;
                            gv.gBlueVary[giSensor].Sensors[1].stColValue = ColorSelector[1].txtColor.Text;
                            gv.gBlueVary[giSensor].Controller.stColorPressure = ColorSelector[2].txtColor.Text;
                            gv.gBlueVary[giSensor].Controller.stColorTemperature = ColorSelector[3].txtColor.Text;
                            gv.gBlueVary[giSensor].Controller.stColorAbsHum = ColorSelector[4].txtColor.Text;
                            gv.gBlueVary[giSensor].Controller.stColorRelHum = ColorSelector[5].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Hamilton:
                        if (giSensor >= 0)
                        {
                            gv.gHamilton[giSensor].Values[0].stColValue = ColorSelector[0].txtColor.Text;
                            gv.gHamilton[giSensor].Values[1].stColValue = ColorSelector[1].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Single:
                        if (giSensor >= 0)
                        {
                            gv.gSinglesensor[giSensor].stColValue = ColorSelector[0].txtColor.Text;
                            gv.gSinglesensor[giSensor].stColPressure = ColorSelector[1].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Trace:
                        if (giSensor >= 0)
                        {
                            gv.gTrace[giSensor].stColGlucose1 = ColorSelector[0].txtColor.Text;
                            gv.gTrace[giSensor].stColLactate1 = ColorSelector[1].txtColor.Text;
                            gv.gTrace[giSensor].stColGlucose2 = ColorSelector[2].txtColor.Text;
                            gv.gTrace[giSensor].stColLactate2 = ColorSelector[3].txtColor.Text;
                            gv.gTrace[giSensor].stColGlucose3 = ColorSelector[4].txtColor.Text;
                            gv.gTrace[giSensor].stColLactate3 = ColorSelector[5].txtColor.Text;
                            gv.gTrace[giSensor].stColGlucose4 = ColorSelector[6].txtColor.Text;
                            gv.gTrace[giSensor].stColLactate4 = ColorSelector[7].txtColor.Text;
                            gv.gTrace[giSensor].stColTemperature = ColorSelector[8].txtColor.Text;
                            gv.gTrace[giSensor].stColFeedRate = ColorSelector[9].txtColor.Text;
                            gv.gTrace[giSensor].stColFeedRate1 = ColorSelector[10].txtColor.Text;
                            gv.gTrace[giSensor].stColFeedRate2 = ColorSelector[11].txtColor.Text;
                            gv.gTrace[giSensor].stColFeedRate3 = ColorSelector[12].txtColor.Text;
                            gv.gTrace[giSensor].stColFeedRate4 = ColorSelector[13].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Reglo:
                        if (giSensor >= 0)
                        {
                            gv.gReglo[giSensor].MultiFeed[0].stColor = ColorSelector[0].txtColor.Text;
                            gv.gReglo[giSensor].MultiFeed[1].stColor = ColorSelector[1].txtColor.Text;
                            gv.gReglo[giSensor].MultiFeed[2].stColor = ColorSelector[2].txtColor.Text;
                            gv.gReglo[giSensor].MultiFeed[3].stColor = ColorSelector[3].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.BACCom:
                        if (giSensor >= 0)
                        {
                            // BACCom, like Foreign below, writes back only row 0.
                            gv.gBACCom[giSensor].stColPressure = ColorSelector[0].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Foreign:
                        if (giSensor >= 0)
                        {
                            gv.gFremdsensor[giSensor].stColValue = ColorSelector[0].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Softsensor:
                        if (giSensor >= 0)
                        {
                            // Writes all 32 rows back in index order, the inverse of the
                            // Softsensor branch in ColorPicker_Load.
                            for (int i = 0; i < 32; i++)
                            {
                                gv.gSoftsensor[giSensor].Values[i].stColValue = ColorSelector[i].txtColor.Text;
                            }
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Stirrer:
                        if (giSensor >= 0)
                        {
                            gv.gStirrer[giSensor].stColSetpoint = ColorSelector[0].txtColor.Text;
                            gv.gStirrer[giSensor].stColSetpointReal = ColorSelector[1].txtColor.Text;
                            gv.gStirrer[giSensor].stColStirrate = ColorSelector[2].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Kryo:
                        if (giSensor >= 0)
                        {
                            gv.gKryo[giSensor].stColValue = ColorSelector[0].txtColor.Text;
                            gv.gKryo[giSensor].stColSetpoint = ColorSelector[1].txtColor.Text;
                        }
                        break;
                    case VeldaDor.Sensorfunctions.SensortypeHw.Counter:
                        if (giSensor >= 0)
                        {
                            // Inverse of LoadCounter: for i = 11, rows 22 and 23 go to the value
                            // and counter colours of Counters[11].
                            for (int i = 0; i < 12; i++)
                            {
                                gv.gCounterbox[giSensor].Counters[i].stColValue = ColorSelector[i * 2].txtColor.Text;
                                gv.gCounterbox[giSensor].Counters[i].stColCounter = ColorSelector[i * 2 + 1].txtColor.Text;
                            }
                        }
                        break;
                }
                // Reached only when the switch completes without an exception. An exception is
                // logged and rethrown, and the form stays open.
                Close();
            }
            catch (Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        /// <summary>
        /// Uses the same ColorConverter.ConvertFromString call as the Load methods and the text
        /// handler, so text passes here exactly when those would accept it. Any exception turns
        /// into false.
        /// </summary>
        private static bool IsValidColor(string text)
        {
            try
            {
                new ColorConverter().ConvertFromString(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Receives keys before the focused control because the designer sets KeyPreview.
        /// </summary>
        private void ColorPickerKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                // Escape closes without saving, so gv keeps the values it had before the form
                // opened.
                Close();
                return;
            }
            // e.Control is true while Ctrl is held, so this matches Ctrl+S.
            if (e.Control == true && e.KeyCode == Keys.S)
            {
                // Ctrl+S goes through the Save button, so it gets the same validation and may
                // leave the form open.
                buttonSave.PerformClick();
            }

        }
    }
}
