/*
 * Tests drive the configuration tool's forms directly: the sensor dialog, main form, colour dialog
 * and trace dialog. They reach private controls and handlers by reflection instead of clicking
 * through a shown UI. Tests that talk to the service follow one order. They assign a fresh
 * Globalvars to BlueService.globalVariables, start ServicePipe, let the form act on its own
 * separate Globalvars, then assert on the served instance, so only what crossed the pipe counts.
 * Each of them disposes the form type's static UsedPipe afterwards. The xunit collection keeps
 * these tests from running in parallel, since they share that static state.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Windows.Forms;
using ModbusService;
using Tests.Service;
using VeldaDor;
using Xunit;
using ConfigForm = ModbusServiceConfig.Config;
using MainForm = ModbusServiceConfig.MainForm;

namespace Tests.ConfigTool
{
    /// <summary>
    /// The configuration tool's sensor dialog: its input checks and its save path (the checks, then
    /// UpdateSensors, which writes the sensor over the pipe) into the service's own pipe server.
    /// </summary>
    [Collection("ServicePipe")]
    public class ConfigToolTests
    {
        /// <summary>
        /// Reads an instance field by name, public or not; a misspelt name makes GetField return
        /// null, so GetValue throws NullReferenceException.
        /// </summary>
        private static T Field<T>(ConfigForm form, string name) =>
            (T)typeof(ConfigForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

        /// <summary>
        /// Only non-public methods are found with these flags; the result is the method's return
        /// value boxed, or null for void, and exceptions inside arrive wrapped in
        /// TargetInvocationException.
        /// </summary>
        private static object Call(ConfigForm form, string name, params object[] args) =>
            typeof(ConfigForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);

        /// <summary>
        /// The MainForm twin of Field, limited to non-public fields.
        /// </summary>
        private static T MainFormField<T>(MainForm form, string name) =>
            (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        private static void MainFormCall(MainForm form, string name, params object[] args) =>
            typeof(MainForm).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);

        /// <summary>A new "Different Sensor via Modbus TCP", filled in as a user would.</summary>
        private static ConfigForm NewTcpSensorForm(Globalvars gv, string name, string port = "5020", string max = "100")
        {
            var form = new ConfigForm(ref gv, false, "");
            Field<TextBox>(form, "textBoxName").Text = name;
            Field<ComboBox>(form, "comboBoxInterfaceType").SelectedItem = "Different Sensor via Modbus TCP";
            Field<ComboBox>(form, "comboBoxFermenter").SelectedItem = "Fermenter01";
            Field<ComboBox>(form, "comboBoxFunction").SelectedItem = "Ingas";
            Field<ComboBox>(form, "comboBoxDataTypeModbus").SelectedItem = "Short";
            Field<TextBox>(form, "txtServer").Text = "localhost";
            Field<TextBox>(form, "txtPort").Text = port;
            Field<TextBox>(form, "txtMax").Text = max;
            Field<TextBox>(form, "txtUnit").Text = "mbar";
            return form;
        }

        /// <summary>
        /// Runs the dialog's two checks in order: the GUI check's text is passed on to the sensor
        /// check, and the combined result is returned; the tests read an empty string as no error.
        /// </summary>
        private static string Check(ConfigForm form) =>
            (string)Call(form, "AnalyzeSensorErrors", (string)Call(form, "AnalyzeGUIforInputErrors"));

        [Fact]
        public void SavingANewSensorWritesItIntoTheService()
        {
            // The served globals stay apart from the dialog's own new Globalvars, so the asserts
            // below see only what the service received.
            var served = new Globalvars();
            BlueService.globalVariables = served;
            ServicePipe.Start();

            using (var form = NewTcpSensorForm(new Globalvars(), "cfgTcp1"))
            {
                Assert.Equal("", Check(form));
                Call(form, "UpdateSensors");
            }
            // The dialog keeps its pipe open for the next save; closed here, the service's handler
            // of this client ends.
            var usedPipe = typeof(ConfigForm).GetField("UsedPipe", BindingFlags.Static | BindingFlags.NonPublic);
            ((IDisposable)usedPipe.GetValue(null))?.Dispose();

            // The test takes a negative index as not found.
            var index = Fremdsensor.SearchFremdSensor(served.gFremdsensor, served.NO_OF_FREMDSENSOREN, "cfgTcp1");
            Assert.True(index >= 0);
            var sensor = served.gFremdsensor[index];
            Assert.Equal(Fremdsensor.ForeignType.ModbusTCP, sensor.Sensortyp);
            Assert.Equal("localhost", sensor.stMachine);
            // The port and maximum were typed as text ("5020", "100") and must arrive as an int
            // and a float.
            Assert.Equal(5020, sensor.iPort);
            Assert.Equal(100f, sensor.flMaximum);
            Assert.Equal("mbar", sensor.stUnit);
            Assert.Equal("Fermenter01", sensor.stFermenter);
            Assert.Equal(Sensortype.Ingas, sensor.Sensortype);
        }

        /// <summary>
        /// Exports the read configuration, deletes cfgVary in the service, rereads, then imports
        /// the file. Exactly one of each name afterwards means the import restored the deleted
        /// sensor without duplicating the two that remained.
        /// </summary>
        [Fact]
        public void ImportingTheExportedConfigurationLeavesEachSensorOnce()
        {
            var served = new Globalvars();
            served.gFremdsensor[1].stName = "cfgForeign";
            served.gBlueVary[0].Controller.stName = "cfgVary";
            served.gSierra[0].Name = "cfgSierra";
            BlueService.globalVariables = served;
            ServicePipe.Start();
            var gv = new Globalvars();
            NamedPipeClientStream pipe = null;
            // A static flag, set before ReadData and never reset here, so it stays set for
            // whatever runs later.
            FillVars.ReadAllItems = true;
            Assert.True(FillVars.ReadData(ref gv, ref pipe));
            var file = Path.GetTempFileName();
            using (var form = new MainForm(ref gv))
            {
                MainFormField<SaveFileDialog>(form, "saveFileDialog").FileName = file;
                // The file-ok handler is called with a null sender, so no file dialog is ever
                // shown; the file name is preset in the field.
                MainFormCall(form, "SaveFileDialogFileOk", null, new CancelEventArgs());
                using (var np = new NewPipe(ref pipe, 5000))
                    Assert.True(np.DeleteSensor("cfgVary"));
                Assert.True(FillVars.ReadData(ref gv, ref pipe));
                MainFormField<OpenFileDialog>(form, "openFileDialog").FileName = file;
                MainFormCall(form, "OpenFileDialogFileOk", null, new CancelEventArgs());
            }
            // ReadData filled this pipe by ref, and the test owns its disposal.
            pipe.Dispose();
            ((IDisposable)typeof(MainForm).GetField("UsedPipe", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.Dispose();
            File.Delete(file);

            var held = BlueService.globalVariables;
            Assert.Single(held.gFremdsensor, f => f.stName == "cfgForeign");
            Assert.Single(held.gBlueVary, b => b.Controller.stName == "cfgVary");
            Assert.Single(held.gSierra, s => s.Name == "cfgSierra");
        }

        /// <summary>
        /// For each device type, the colour dialog's Txt0 is set and saved into the shared gv.
        /// </summary>
        [Fact]
        public void TheColourDialogSavesWhatItShows()
        {
            var gv = new Globalvars();
            gv.gKryo[0].stName = "cfgKryo";
            gv.gStirrer[0].stName = "cfgStirrer";
            foreach (var type in new[] { Sensorfunctions.SensortypeHw.Kryo, Sensorfunctions.SensortypeHw.Stirrer })
                using (var form = new ModbusServiceConfig.ColorPicker(gv, type, 0))
                {
                    // Shown so the button is visible; PerformClick raises Click only on a button
                    // that can be selected.
                    form.Show();
                    form.Controls.Find("Txt0", true)[0].Text = "0x00FF00";
                    ((Button)form.Controls.Find("buttonSave", true)[0]).PerformClick();
                }
            Assert.Equal("0x00FF00", gv.gKryo[0].stColValue);
            // The stirrer's Txt0 lands in stColSetpoint, while stColSetpointReal is expected to
            // read 0xffff00.
            Assert.Equal(("0x00FF00", "0xffff00"), (gv.gStirrer[0].stColSetpoint, gv.gStirrer[0].stColSetpointReal));
        }

        [Fact]
        public void ATraceFeedLeftDisabledWithoutAValueStillSaves()
        {
            var gv = new Globalvars();
            using (var form = new ConfigForm(ref gv, false, ""))
            using (var trace = new ModbusServiceConfig.TraceConfig(form, Trace.Type.Sensor))
            {
                trace.Show();
                // Clearing Out_1 leaves that trace feed without a value; saving must still
                // succeed.
                trace.Controls.Find("Out_1", true)[0].Text = "";
                ((Button)trace.Controls.Find("buttonSave", true)[0]).PerformClick();
                // A disposed dialog shows that the save went through and closed it, instead of
                // stopping on the empty field.
                Assert.True(trace.IsDisposed);
            }
        }

        [Fact]
        public void ResetInterfaceResetsThePortOfTheSelectedRow()
        {
            var served = new Globalvars();
            // Service and tool both hold the same port name at index 0, so the selected row names
            // an interface the service knows.
            served.gComInterface[0].Config.stComPortName = "/dev/cfgReset";
            BlueService.globalVariables = served;
            ServicePipe.Start();
            var gv = new Globalvars();
            gv.gComInterface[0].Config.stComPortName = "/dev/cfgReset";
            using (var form = new MainForm(ref gv))
            {
                form.RefreshValues();
                var interfaces = MainFormField<ListView>(form, "listViewInterfaces");
                // Reading Handle creates the native list view before a row is selected, as a shown
                // form would have.
                _ = interfaces.Handle;
                interfaces.Items[0].Selected = true;
                // Calls the reset handler directly with the first interface row selected.
                MainFormCall(form, "ButtonResetInterfaceClick", null, EventArgs.Empty);
            }
            ((IDisposable)typeof(MainForm).GetField("UsedPipe", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.Dispose();
            // The service's reset enables the interface before it tests the port.
            Assert.True(served.gComInterface[0].Config.Enabled);
        }

        [Fact]
        public void ClearingTheSensorSelectionDisablesEditAndDelete()
        {
            var gv = new Globalvars();
            gv.gSinglesensor[0].stName = "cfgSingle";
            using (var form = new MainForm(ref gv))
            {
                form.RefreshValues();
                var sensors = MainFormField<ListView>(form, "listViewSensors");
                _ = sensors.Handle;
                // Selecting and then clearing the row runs the selection-change path twice; the
                // buttons must end disabled.
                sensors.Items[0].Selected = true;
                sensors.Items[0].Selected = false;
                Assert.False(MainFormField<Button>(form, "buttonEditSensor").Enabled);
                Assert.False(MainFormField<Button>(form, "buttonDeleteSensor").Enabled);
            }
        }

        /// <summary>
        /// Each row breaks exactly one input and expects its message; Assert.Contains allows other
        /// messages alongside it.
        /// </summary>
        [Theory]
        [InlineData("", "100", "5020", "please enter a valid name")]
        [InlineData("two words", "100", "5020", "no whitespaces allowed in name")]
        [InlineData("a.b", "100", "5020", "no dots allowed in name")]
        [InlineData("taken", "100", "5020", "Sensorname already in use")]
        [InlineData("free", "lots", "5020", "please enter a valid maximum value")]
        [InlineData("free", "100", "port", "Please enter a valid TCP Port")]
        public void TheDialogRefusesInvalidInput(string name, string max, string port, string message)
        {
            var gv = new Globalvars();
            // Makes "taken" an existing sensor name, so the "taken" row hits the duplicate-name
            // check.
            gv.gSinglesensor[0].stName = "taken";
            using (var form = NewTcpSensorForm(gv, name, port, max))
                Assert.Contains(message, Check(form));
        }
    }
}
