using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BlueOPC_Client;
using ModbusService;
using OPC_Config;
using Tests.Service;
using VeldaDor;
using Xunit;

namespace Tests.Opc
{
    /// <summary>
    /// The OPC foreign sensor through the service's own pipe server: 003 OPC_Config saves it, 004
    /// BlueOPC_Client sends its item's value. The OPC items come from the OPC client toolkit's
    /// stand-in (OPC_SERVERS_FILE).
    /// </summary>
    [Collection("ServicePipe")]
    public class OpcForeignSensorTests : IDisposable
    {
        private const BindingFlags Member = BindingFlags.Instance | BindingFlags.NonPublic;
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
        private readonly Globalvars served = new Globalvars();

        public OpcForeignSensorTests()
        {
            File.WriteAllText(file, "Lab.Simulator.1;Reactor1.Temperature;37.5;192;5\n");
            Environment.SetEnvironmentVariable("OPC_SERVERS_FILE", file);
            BlueService.globalVariables = served;
            ServicePipe.Start();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("OPC_SERVERS_FILE", null);
            File.Delete(file);
        }

        private static T Get<T>(object owner, string name) => (T)owner.GetType().GetField(name, Member).GetValue(owner);

        [Fact]
        public void OpcConfigSavesTheSensorIntoTheService()
        {
            OpcSensorConfig form = null;
            var thread = new Thread(() =>
            {
                // Once the form is up: manual configuration, the item and its data type typed in, Save.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    if (form != null || Application.OpenForms.Count == 0) return;
                    form = (OpcSensorConfig)Application.OpenForms[0];
                    Get<CheckBox>(form, "checkBoxManualConfiguration").Checked = true;
                    Get<TextBox>(form, "textBoxOpcTag").Text = "Reactor1.Temperature";
                    Get<TextBox>(form, "textBoxUnit").Text = "degC";
                    Get<ComboBox>(form, "comboBoxDataType").SelectedValue = Fremdsensor.Datatype.Double;
                    typeof(OpcSensorConfig).GetMethod("ComboBoxDataTypeSelectionChangeCommitted", Member).Invoke(form, new object[] { null, null });
                    Get<Button>(form, "buttonSave").PerformClick();
                };
                timer.Start();
                // As 008's OPC button starts OPC_Config.exe; a successful save closes the form and ends Main.
                typeof(OpcSensorConfig).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "Name=OpcTemp", "Fermenter=Fermenter02", "Function=Temperature" } });
                timer.Dispose();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(30000));
            Get<NamedPipeClientStream>(form, "namedPipeClientStream").Dispose();

            var sensor = served.gFremdsensor[Fremdsensor.SearchFremdSensor(served.gFremdsensor, served.NO_OF_FREMDSENSOREN, "OpcTemp")];
            Assert.Equal((Fremdsensor.ForeignType.OPC, "Fermenter02", Sensortype.Temperature, "degC"), (sensor.Sensortyp, sensor.stFermenter, sensor.Sensortype, sensor.stUnit));
            Assert.Equal(("Lab.Simulator.1", "Reactor1.Temperature", Fremdsensor.Datatype.Double), (sensor.stServer, sensor.stTag, sensor.Datentyp));
        }

        [Fact]
        public void OpcClientServiceSendsTheItemsValueToTheService()
        {
            // What the service reports with a dongle that holds the OPC bit (the SG-Lock stand-in never
            // finds one): set here only, behind the client's licence check.
            served.gKeyState.bOPC = true;
            served.gKeyState.iFermenter = 1;
            var sensor = served.gFremdsensor[2];
            sensor.stName = "OpcTemp"; sensor.Sensortyp = Fremdsensor.ForeignType.OPC; sensor.stFermenter = "Fermenter01";
            sensor.Sensortype = Sensortype.Temperature; sensor.Datentyp = Fremdsensor.Datatype.Double;
            sensor.stServer = "Lab.Simulator.1"; sensor.stTag = "Reactor1.Temperature";
            // One before it whose item is not set yet has no reading; it stops no later sensor.
            var untagged = served.gFremdsensor[1];
            untagged.stName = "OpcNoTag"; untagged.Sensortyp = Fremdsensor.ForeignType.OPC; untagged.stFermenter = "Fermenter01";
            untagged.Sensortype = Sensortype.Temperature; untagged.stServer = "Lab.Simulator.1"; untagged.stTag = "";

            var service = new OPC_Service();
            typeof(OPC_Service).GetMethod("OnStart", Member).Invoke(service, new object[] { new string[0] });
            Get<System.Timers.Timer>(service, "timer").Stop();
            try
            {
                // The timer's ticks: the first learns the sensor from the service, the second reads its
                // item through the client wrapper and sends the value.
                var tick = typeof(OPC_Service).GetMethod("TimerElapsed", Member);
                tick.Invoke(service, new object[] { null, null });
                tick.Invoke(service, new object[] { null, null });
                Assert.Equal((37.5, 192), (sensor.dfErg, sensor.iOPCState));
            }
            finally
            {
                typeof(OPC_Service).GetMethod("OnStop", Member).Invoke(service, null);
                Get<IDisposable>(service, "opcClientDispatcher").Dispose();
                Get<NamedPipeClientStream>(service, "UsedPipe")?.Dispose();
            }
        }
    }
}
