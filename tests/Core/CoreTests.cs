/*
 * Checks core pieces against real files and a real pipe. The two config tests save a Globalvars to
 * a unique temp XML file, read it into a fresh one, compare fields, and delete the file in finally
 * even when an assertion fails. The pipe test sends a framed string each way, and the licence test
 * asks about sensors against a set fermenter count.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading.Tasks;
using VeldaDor;
using Xunit;

namespace Tests.Core
{
    public class CoreTests
    {
        [Fact]
        public void SavedConfigReadsBackIntoAnEqualGlobalvars()
        {
            // Only slot 0 of each array is filled; slot 1 of the single sensors keeps its built
            // value, which the last assertion expects back as an empty name.
            var gv = new Globalvars();
            gv.gSinglesensor[0].stName = "pH1";
            gv.gSinglesensor[0].stFermenter = "Fermenter1";
            gv.gSinglesensor[0].Sensortype = Sensortype.pH;
            gv.gKryo[0].stName = "Kryo2";
            gv.gKryo[0].stPort = "/dev/pts/7";
            gv.gFremdsensor[0].stName = "Foreign3";
            gv.gFremdsensor[0].stFermenter = "Fermenter2";
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                Config.saveConfig(path, ref gv);
                var read = new Globalvars();
                // The reader returns true when it took the file and fills the object passed by
                // ref, so a fresh Globalvars shows only what came from the file.
                Assert.True(Config.ReadExternalConfigFile(path, ref read));
                Assert.Equal("pH1", read.gSinglesensor[0].stName);
                Assert.Equal("Fermenter1", read.gSinglesensor[0].stFermenter);
                Assert.Equal(Sensortype.pH, read.gSinglesensor[0].Sensortype);
                Assert.Equal("Kryo2", read.gKryo[0].stName);
                Assert.Equal("/dev/pts/7", read.gKryo[0].stPort);
                Assert.Equal("Foreign3", read.gFremdsensor[0].stName);
                Assert.Equal("Fermenter2", read.gFremdsensor[0].stFermenter);
                Assert.Equal("", read.gSinglesensor[1].stName);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ConfigWithoutComLinesGivesEachInterfacesPortALine()
        {
            var gv = new Globalvars();
            // Only the two interfaces' port names are set and no ComLines are made. The test
            // expects the reader to build one ComLine per interface, in interface order, and to
            // point the kryo, which uses the second interface's port, at ComLines[1].
            gv.gComInterface[0].Config.stComPortName = "/dev/pts/6";
            gv.gComInterface[1].Config.stComPortName = "/dev/pts/7";
            gv.gKryo[0].stName = "Kryo2";
            gv.gKryo[0].stPort = "/dev/pts/7";
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                Config.saveConfig(path, ref gv);
                var read = new Globalvars();
                Assert.True(Config.ReadExternalConfigFile(path, ref read));
                Assert.Equal(new[] { "/dev/pts/6", "/dev/pts/7" }, read.ComLines.ConvertAll(l => l.ComPort));
                Assert.Equal(read.ComLines[1].LineNumber, read.gKryo[0].ComLineNumber);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void FramedMessageCrossesARealNamedPipe()
        {
            var name = "test" + Guid.NewGuid().ToString("N");
            using (var server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte))
            using (var client = new NamedPipeClientStream(".", name, PipeDirection.InOut))
            {
                // WaitForConnection blocks until a client arrives, so it runs on a task while the
                // client connects; both sides give up after 5 seconds.
                var wait = Task.Run(() => server.WaitForConnection());
                client.Connect(5000);
                wait.Wait(5000);
                // Non-ASCII letters and a 9000-character tail check the round trip for a long
                // payload and for text beyond ASCII.
                var message = "ALL_DATA_KRYO 3 äöü " + new string('x', 9000);
                new StreamStringClient(client).WriteString(message);
                var serverSide = new StreamStringServer(server);
                Assert.Equal(message, serverSide.ReadString());
                serverSide.WriteString("OK");
                Assert.Equal("OK", new StreamStringClient(client).ReadString());
            }
        }

        [Fact]
        public void SensorLicenceRefusesASensorPastItsFermentersQuota()
        {
            var gv = new Globalvars();
            // Two pH sensors sit on Fermenter1 with the fermenter count at 2. Item2 must be true
            // for pH0 and false for pH1, which is past the quota, and false for Fermenter3.
            gv.gKeyState.iFermenter = 2;
            for (int i = 0; i < 2; i++)
            {
                gv.gSinglesensor[i].stName = "pH" + i;
                gv.gSinglesensor[i].stFermenter = "Fermenter1";
                gv.gSinglesensor[i].Sensortype = Sensortype.pH;
            }
            Assert.True(License.CheckSensorLicense("Fermenter1", Sensortype.pH, gv, "pH0").Item2);
            Assert.False(License.CheckSensorLicense("Fermenter1", Sensortype.pH, gv, "pH1").Item2);
            Assert.False(License.CheckSensorLicense("Fermenter3", Sensortype.pH, gv, "pH0").Item2);
        }
    }
}
