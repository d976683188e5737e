/*
 * Drives the device readers against StandIn, a simulated Modbus device. Each of its spec lines
 * names a unit, h or i for holding or input registers, a first register and the values from there,
 * with floats tagged by word order. RTU tests reach it through the serial master on dev.Port and
 * TCP tests through dev.TcpPort. Silent cases call StopDevice and check the reader's error state.
 * Several tests set the static ModbusService.BlueService.globalVariables that the service code
 * reads, and the Devices collection keeps these tests from running in parallel with one another.
 */
using System;
using System.IO;
using System.Threading;
using VeldaDor;
using WSMBS;
using WSMBT;
using Xunit;

namespace Tests.Devices
{
    [Collection("Devices")]
    public class ModbusDeviceTests
    {
        /// <summary>
        /// Opens the serial master on the device's port and fails the test at once if it can't. The
        /// 200 ms response timeout bounds each wait for an answer, which keeps the silent-device
        /// case short.
        /// </summary>
        private static WSMBSControl Rtu(StandIn dev)
        {
            var rtu = new WSMBSControl { PortName = dev.Port, BaudRate = 9600, ResponseTimeout = 200 };
            Assert.Equal(WSMBS.Result.SUCCESS, rtu.Open());
            return rtu;
        }

        [Fact]
        public void BlueInOneOverRtuDecodesItsCdabFloatsWritesACalibValueAndTimesOutWhenSilent()
        {
            // Unit 5 has channel floats at 4096, 4128 and 4160. Four environment floats start at
            // 4192, the state is at 4521, and a block at 4228 holds the measure counter 42 in its
            // second register.
            using (var dev = StandIn.Modbus("5 h 4096 21.5/CDAB\n5 h 4128 0.75/CDAB\n5 h 4160 3.25/CDAB\n5 h 4192 99.5/CDAB 45.5/CDAB 12.25/CDAB 37/CDAB\n5 h 4521 3\n5 h 4228 0 42 7\n"))
            using (var rtu = Rtu(dev))
            {
                var bio = new BlueInOne();
                bio.Preferences.iModbusID = 5;
                ReadSensor.ReadSensorData(ref bio, rtu);
                Assert.Equal(BlueInOneModbusStates.OK, bio.Preferences.ModState);
                Assert.Equal(new[] { 21.5f, 0.75f, 3.25f }, Array.ConvertAll(bio.Data.BlueChannel, c => c.flSignalResult));
                Assert.Equal(99.5f, bio.Data.flPressure);
                Assert.Equal(45.5f, bio.Data.flHumidityRel);
                Assert.Equal(12.25f, bio.Data.flHumidityAbs);
                Assert.Equal(37f, bio.Data.flTemperature);
                Assert.Equal(3, bio.Data.iState);
                Assert.Equal(42, bio.Data.iMeasureCounter);

                bio.Data.BlueChannel[1].fl2PointCalibValue_new = 2.5f;
                // A return of 0 is success. 2.5f is 0x40200000, giving words 16416 (0x4020) and 0.
                // CDAB order sends the low word first, which is the "0 16416" the device logs for
                // register 16.
                Assert.Equal(0, ReadSensor.WriteTwoPointCalib(bio, rtu, 1));
                // Gives the device time to record the write in its output before the check.
                Thread.Sleep(200);
                Assert.Contains("unit 5 h 16 = 0 16416", dev.Output);

                dev.StopDevice();
                ReadSensor.ReadSensorData(ref bio, rtu);
                // After StopDevice no answer comes within the 200 ms timeout, and the reader must
                // report Timeout rather than keep OK.
                Assert.Equal(BlueInOneModbusStates.Timeout, bio.Preferences.ModState);
            }
        }

        [Fact]
        public void VCountOverRtuDecodesDcbaFloatsAndItsId()
        {
            using (var dev = StandIn.Modbus("7 h 13 1234\n7 h 5 1013.25/DCBA\n7 h 9 25.5/DCBA\n7 h 1 1500.5/DCBA\n"))
            using (var rtu = Rtu(dev))
            {
                var vcount = new BlueVCount { iModbusAddress = 7 };
                // In the stub enum Done and SUCCESS are both 0, so this matches any successful
                // read.
                Assert.Equal(WSMBS.Result.Done, VCountModbus.ReadVCount(ref vcount, rtu));
                Assert.Equal(1234, vcount.iID);
                Assert.Equal(1013.25f, vcount.flPressure);
                Assert.Equal(25.5f, vcount.flTemperature);
                Assert.Equal(1500.5f, vcount.flVolume);
            }
        }

        [Fact]
        public void HamiltonOverRtuReadsTheChannelsItsMaskNames()
        {
            // Channel mask 1: PMC1 only; its value block is unit, value, state, minimum, maximum.
            using (var dev = StandIn.Modbus("3 i 1279 0x4850 0x3120\n3 i 2047 1 0\n3 i 2079 0x4870\n3 i 2089 16 0 7.02/CDAB 0 0 0/CDAB 14/CDAB\n"))
            using (var rtu = Rtu(dev))
            {
                var probe = new Hamilton { iModbusAddress = 3 };
                Assert.Equal(WSMBS.Result.SUCCESS, HamiltonModbus.ReadHamilton(probe, rtu));
                Assert.Equal("PH 1", probe.stPartNumber.TrimEnd('\0'));
                Assert.Equal("pH", probe.Values[0].stName.TrimEnd('\0'));
                Assert.Equal(16u, probe.Values[0].wUnit);
                Assert.Equal(7.02f, probe.Values[0].dfErg);
                Assert.Equal(14f, probe.Values[0].dfmax);

                // A copy taken now keeps this reading when the probe reads a new one.
                var copy = new Hamilton();
                // Clone must copy the value blocks, not share them. The test then edits the
                // device's value file to 7.5 and reads again, expecting the probe to change while
                // the copy keeps 7.02.
                Hamilton.Clone(probe, ref copy);
                File.WriteAllText(dev.ValueFile, File.ReadAllText(dev.ValueFile).Replace("7.02/CDAB", "7.5/CDAB"));
                Assert.Equal(WSMBS.Result.SUCCESS, HamiltonModbus.ReadHamilton(probe, rtu));
                Assert.Equal((7.5f, 7.02f), (probe.Values[0].dfErg, copy.Values[0].dfErg));
            }
        }

        [Fact]
        public void ACustomTcpDeviceKeepsItsAddressThroughTheSavedConfig()
        {
            var gv = new Globalvars();
            var device = gv.gCustomModbus[0];
            device.Name = "Custom1"; device.InterfaceType = Fremdsensor.ForeignType.ModbusTCP; device.ComLineNumber = 1;
            device.TcpAddress = "127.0.0.1"; device.ModbusPort = 1502;
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            try
            {
                Config.saveConfig(path, ref gv);
                var read = new Globalvars();
                Assert.True(Config.ReadExternalConfigFile(path, ref read));
                // ModbusPort is a ushort, so the expected tuple casts 1502 to match.
                Assert.Equal(("127.0.0.1", (ushort)1502), (read.gCustomModbus[0].TcpAddress, read.gCustomModbus[0].ModbusPort));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void TraceOverTcpConnectsReadsGlucoseAndLactateAndFailsWhenSilent()
        {
            // Unit 1 holds the main state 1 at register 31, glucose and lactate floats at 3 and 5,
            // and the temperature at 25. readTrace makes its own TCP connection from stIP and
            // iPort.
            using (var dev = StandIn.Modbus("1 h 31 1\n1 h 3 2.5/CDAB 0.75/CDAB\n1 h 25 36.6/CDAB\n"))
            {
                var trace = new Trace { stIP = "127.0.0.1", iPort = dev.TcpPort, Tracetype = Trace.Type.Sensor };
                var gv = new Globalvars();
                Tracecom.readTrace(ref trace, gv);
                Assert.Equal(WSMBT.Result.OK, trace.ModbusTCPState);
                Assert.Equal((Trace.Main_Status)1, trace.Mainstate);
                Assert.Equal(2.5f, trace.MultiSensor[0].flGlucose);
                Assert.Equal(0.75f, trace.MultiSensor[0].flLactate);
                Assert.Equal(36.6f, trace.flTemperature);

                dev.StopDevice();
                // Shortens the wait on the silent device. Assert.Throws<Exception> passes only for
                // exactly System.Exception, not a derived type, and the state must leave OK.
                trace.Connector.ResponseTimeout = 300;
                Assert.Throws<Exception>(() => Tracecom.readTrace(ref trace, gv));
                Assert.NotEqual(WSMBT.Result.OK, trace.ModbusTCPState);
            }
        }
        [Fact]
        public void ForeignSensorOverTcpConnectsThroughTheServiceThreadAndDecodesItsValue()
        {
            using (var dev = StandIn.Modbus("9 h 100 21.75/CDAB\n"))
            {
                ModbusService.BlueService.globalVariables = new Globalvars();
                var gv = ModbusService.BlueService.globalVariables;
                using (var security = new ModbusService.Security())
                {
                    // The thread reads the static Globalvars set above, so the key state is put
                    // there too, and the sensor on Fermenter1 must pass the licence check.
                    gv.gKeyState = security.CheckDongle();   // no dongle: one fermenter
                }
                var f = gv.gFremdsensor[0];
                f.stName = "ForeignTcp"; f.stFermenter = "Fermenter1"; f.Sensortype = Sensortype.Additional;
                f.Sensortyp = Fremdsensor.ForeignType.ModbusTCP; f.stMachine = "127.0.0.1"; f.iPort = dev.TcpPort;
                f.iModbusAddress = 9; f.iModbusRegister = 100; f.Datentyp = Fremdsensor.Datatype.Float; f.DataOrder = Fremdsensor.Dataorder.CDAB;
                // Called directly on the test thread, so the assertions run after one pass has
                // returned. 21.75 is exact as a float, so the double compares equal.
                new ModbusService.ModbusTCPThread { iSensor = 0 }.ForeignModbusTCPThread();
                Assert.Equal(Fremdsensor.State.OK, f.Sensorstate);
                Assert.Equal(WSMBT.Result.OK, f.ModbusTCPState);
                Assert.Equal(21.75, f.dfErg);
            }
        }

        [Theory]
        [InlineData("0x9C40 1", Fremdsensor.Datatype.Long, 40000 + 65536)]   // unsigned low word, then the high word
        [InlineData("0x3FF0 0 0 1", Fremdsensor.Datatype.Double, 1.0000000000000002)]   // four registers, most significant first (ABCD)
        public void ForeignSensorOverTcpDecodesALongAndADouble(string words, Fremdsensor.Datatype type, double expected)
        {
            using (var dev = StandIn.Modbus("9 h 100 " + words + "\n"))
            {
                ModbusService.BlueService.globalVariables = new Globalvars();
                var gv = ModbusService.BlueService.globalVariables;
                using (var security = new ModbusService.Security()) gv.gKeyState = security.CheckDongle();
                var f = gv.gFremdsensor[0];
                f.stName = "ForeignLong"; f.stFermenter = "Fermenter1"; f.Sensortype = Sensortype.Additional;
                f.Sensortyp = Fremdsensor.ForeignType.ModbusTCP; f.stMachine = "127.0.0.1"; f.iPort = dev.TcpPort;
                f.iModbusAddress = 9; f.iModbusRegister = 100; f.Datentyp = type; f.DataOrder = Fremdsensor.Dataorder.ABCD;
                new ModbusService.ModbusTCPThread { iSensor = 0 }.ForeignModbusTCPThread();
                Assert.Equal(Fremdsensor.State.OK, f.Sensorstate);
                Assert.Equal(expected, f.dfErg);
            }
        }

        [Fact]
        public void BlueVaryTcpThreadRereadsEveryControllersConfiguration()
        {
            using (var dev = StandIn.Modbus("1 h 118 1\n2 h 118 2\n3 h 118 3\n"))
            {
                ModbusService.BlueService.globalVariables = new Globalvars();
                var gv = ModbusService.BlueService.globalVariables;
                for (int i = 0; i < 3; i++)
                {
                    var c = gv.gBlueVary[i].Controller;
                    c.stName = "Vary" + i; c.Interfacetype = BlueVaryInterface.ModbusTCP; c.stPort = "127.0.0.1"; c.iPort = (ushort)dev.TcpPort; c.iModbusID = (ushort)(i + 1);
                }
                // A background thread, so it can't keep the test host alive after the test ends.
                new Thread(new ModbusService.BlueVaryFunctions().BlueVaryTCPThread) { IsBackground = true }.Start();
                void Pass()   // the thread clears the flag as a pass starts, once the one before has ended
                {
                    ModbusService.BlueService.GbRefreshBVTCP = true;
                    // Waits up to 1000 × 10 ms for the thread to clear the flag, which marks the
                    // start of the next pass.
                    for (int t = 0; t < 1000 && ModbusService.BlueService.GbRefreshBVTCP; t++) Thread.Sleep(10);
                }
                // The first call returns as pass 1 starts and the second as pass 2 starts, so pass
                // 1 has ended before the value file changes.
                Pass(); Pass();   // the first pass reads every configuration
                File.WriteAllText(dev.ValueFile, "1 h 118 1\n1 i 4512 11\n2 h 118 2\n2 i 4512 22\n3 h 118 3\n3 i 4512 33\n");
                // Three more calls return as pass 5 starts, after passes 2 to 4 have ended, so
                // each controller has reread once and picked up 11, 22 and 33 from input register
                // 4512.
                Pass(); Pass(); Pass();   // passes 2 to 4: each controller rereads once in three
                Assert.Equal((11, 22, 33), (gv.gBlueVary[0].Controller.iID, gv.gBlueVary[1].Controller.iID, gv.gBlueVary[2].Controller.iID));
            }
        }

            [Fact]
        public void BlueVaryOverTcpReadsItsChannelsAndEnvironmentAndGoesToErrorWhenSilent()
        {
            using (var dev = StandIn.Modbus("2 i 4096 1.25/CDAB\n2 i 4128 2.5/CDAB\n2 i 4192 1013/CDAB 55.5/CDAB 11/CDAB 30.5/CDAB\n"))
            {
                var gv = new Globalvars();
                gv.gBlueVary[0].Controller.stName = "Vary1";
                gv.gBlueVary[0].Controller.stPort = "127.0.0.1";
                gv.gBlueVary[0].Controller.iPort = (ushort)dev.TcpPort;
                gv.gBlueVary[0].Controller.iModbusID = 2;
                // The controller is found by name "Vary1". Unit 2's input registers hold channel
                // floats at 4096 and 4128 and four environment floats from 4192, of which the
                // third, 11, is not checked.
                BlueVaryCommunication.ReadValuesTCP(ref gv, "Vary1");
                Assert.Equal(WSMBT.Result.OK, gv.gBlueVary[0].Controller.TCPModState);
                Assert.Equal(BlueInOneModbusStates.OK, gv.gBlueVary[0].Controller.State);
                Assert.Equal(1.25f, gv.gBlueVary[0].Sensors[0].flSignalResult);
                Assert.Equal(2.5f, gv.gBlueVary[0].Sensors[1].flSignalResult);
                Assert.Equal(1013f, gv.gBlueVary[0].Controller.flPressure);
                Assert.Equal(55.5f, gv.gBlueVary[0].Controller.flHumidityRel);
                Assert.Equal(30.5f, gv.gBlueVary[0].Controller.flTemperature);

                dev.StopDevice();
                BlueVaryCommunication.ReadValuesTCP(ref gv, "Vary1");
                // Once the device is silent, the controller state must leave OK and the channel
                // value must become NaN, not keep the last reading.
                Assert.NotEqual(BlueInOneModbusStates.OK, gv.gBlueVary[0].Controller.State);
                Assert.True(float.IsNaN(gv.gBlueVary[0].Sensors[0].flSignalResult));
            }
        }
    }
}
