/*
 * Round-trips the service's configuration over its named pipe, one test per command family. Each
 * test fills a client-side Globalvars, and RoundTrip resets the service's static globalVariables,
 * starts the service pipe, sends the writes through a NewPipe client under a decimal-comma
 * culture, then reads the whole state back over the same pipe into a new Globalvars that the
 * asserts compare. Some steps set fields in ModbusService.BlueService.globalVariables directly, to
 * give the service state that no write command sends. The tests share that static state and the
 * pipe, so they sit in one collection and do not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Pipes;
using VeldaDor;
using Xunit;

namespace Tests.Service
{
    /// <summary>
    /// One write-then-read round trip per pipe command family: a client writes through NewPipe,
    /// the service's own PipeHandler stores the values, and FillVars.ReadData gives them back.
    /// The client writes as on a machine whose culture has a decimal comma.
    /// </summary>
    [Collection("ServicePipe")]
    public class PipeRoundTripTests
    {
        /// <summary>
        /// Each call starts from fresh service globals, runs every write through one client, and
        /// then returns what the service sends back for all items.
        /// </summary>
        private static Globalvars RoundTrip(Globalvars written, params Func<NewPipe, bool>[] writes)
        {
            // Fresh service state, so values from an earlier test or an earlier round trip cannot
            // show up in the read.
            ModbusService.BlueService.globalVariables = new Globalvars();
            ServicePipe.Start();
            // NewPipe sets this through its ref parameter; the later read and the final Dispose
            // use it.
            NamedPipeClientStream pipe = null;
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // German culture formats 1.5 as "1,5", so the values only come back right if the
                // pipe format does not follow the writing client's culture.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                using (var client = new NewPipe(ref pipe, 5000))
                {
                    foreach (var write in writes)
                    {
                        // Each write helper must report success; the steps that set service fields
                        // directly return true themselves.
                        Assert.True(write(client));
                    }
                }
                // The read runs under the original culture, so only the writing side uses the
                // decimal comma.
                CultureInfo.CurrentCulture = culture;
                var read = new Globalvars();
                // Asks ReadData for every item, not only part of them.
                FillVars.ReadAllItems = true;
                Assert.True(FillVars.ReadData(ref read, ref pipe));
                return read;
            }
            finally
            {
                // Restores the culture even when a write or the read fails.
                CultureInfo.CurrentCulture = culture;
                pipe?.Dispose();
            }
        }

        [Fact]
        public void BlueInOneAndBlueVary()
        {
            var gv = new Globalvars();
            var bio = gv.gBlueInOne[2].Preferences;
            bio.stName = "BIO2"; bio.stFermenter = "F3"; bio.stPort = "/dev/ttyS1"; bio.flMinimum = 1.5f; bio.flMaximum = 99.5f; bio.stUnit = "vol%";
            // Colour fields travel as strings.
            gv.gBlueInOne[2].Data.stColPressure = "0x112233";
            var bv = gv.gBlueVary[1].Controller;
            bv.stName = "BV1"; bv.stFermenter = "F2"; bv.iModbusID = 17; bv.flMinimum = 2.5f; bv.flMaximum = 50f; bv.stUnit = "%"; bv.stColorTemperature = "0x445566";
            // The third step sets the service's own controller fields, as a config read does, so
            // the read shows values that no write sent; the fourth sets the service's relative
            // signal, and ReadRelative brings it into the client's gv.
            var read = RoundTrip(gv, c => c.WriteBlueInOne(2, ref gv), c => c.WriteBlueVary(1, ref gv),
                c => { var sv = ModbusService.BlueService.globalVariables.gBlueVary[1].Controller; sv.iID485Master = 7; sv.iParity485Master = 2; sv.iAddressResult = 30; sv.iConfigResult = 4; return true; }, // as a config read sets them
                c => { ModbusService.BlueService.globalVariables.gBlueInOne[2].Data.BlueChannel[0].flSignalRealative = 0.25f; gv.gBlueInOne[2].Data.bRelativeEnabled = true; return c.ReadRelative(2, ref gv); });
            // ReadRelative fills the client's own gv, apart from the read copy.
            Assert.Equal(0.25f, gv.gBlueInOne[2].Data.BlueChannel[0].flSignalRealative);
            var rb = read.gBlueInOne[2].Preferences;
            Assert.Equal(("BIO2", "F3", "/dev/ttyS1", 1.5f, 99.5f, "vol%"), (rb.stName, rb.stFermenter, rb.stPort, rb.flMinimum, rb.flMaximum, rb.stUnit));
            Assert.Equal("0x112233", read.gBlueInOne[2].Data.stColPressure);
            var rv = read.gBlueVary[1].Controller;
            Assert.Equal(("BV1", "F2", 17, 2.5f, 50f, "%", "0x445566"), (rv.stName, rv.stFermenter, rv.iModbusID, rv.flMinimum, rv.flMaximum, rv.stUnit, rv.stColorTemperature));
            // These four come from the service-side assignment in the third step.
            Assert.Equal((7, 2, 30, 4), (rv.iID485Master, rv.iParity485Master, rv.iAddressResult, rv.iConfigResult));
        }

        [Fact]
        public void SingleScaleHamiltonAndVCount()
        {
            var gv = new Globalvars();
            var s = gv.gSinglesensor[1];
            s.stName = "pH1"; s.stFermenter = "F1"; s.stPort = "/dev/ttyS2"; s.Sensortype = Sensortype.pH; s.flMaximum = 14f; s.stColValue = "0x010203";
            var sc = gv.gScale[0];
            sc.stName = "Scale0"; sc.stComport = "/dev/ttyS3"; sc.stFermenter = "F4"; sc.stUnit = "g";
            var h = gv.gHamilton[3];
            h.stName = "Ham3"; h.stComPort = "/dev/ttyS4"; h.stFermenter = "F5"; h.iModbusAddress = 9;
            var v = gv.gVCount[0];
            v.stName = "VC0"; v.stComPort = "/dev/ttyS5"; v.stUnit = "ml"; v.dfmax = 500;
            var read = RoundTrip(gv, c => c.WriteSingle(1, ref gv), c => c.WriteScale(0, ref gv), c => c.WriteHamilton(3, ref gv), c => c.WriteVCount(0, ref gv));
            var rs = read.gSinglesensor[1];
            Assert.Equal(("pH1", "F1", "/dev/ttyS2", Sensortype.pH, 14f, "0x010203"), (rs.stName, rs.stFermenter, rs.stPort, rs.Sensortype, rs.flMaximum, rs.stColValue));
            Assert.Equal(("Scale0", "/dev/ttyS3", "F4", "g"), (read.gScale[0].stName, read.gScale[0].stComport, read.gScale[0].stFermenter, read.gScale[0].stUnit));
            // The casts turn fields that are not int or double into the types of the literals, so
            // the tuples compare.
            Assert.Equal(("Ham3", "/dev/ttyS4", "F5", 9), (read.gHamilton[3].stName, read.gHamilton[3].stComPort, read.gHamilton[3].stFermenter, (int)read.gHamilton[3].iModbusAddress));
            Assert.Equal(("VC0", "/dev/ttyS5", "ml", 500.0), (read.gVCount[0].stName, read.gVCount[0].stComPort, read.gVCount[0].stUnit, (double)read.gVCount[0].dfmax));
        }

        [Fact]
        public void KryoStirrerAndReglo()
        {
            var gv = new Globalvars();
            var k = gv.gKryo[1];
            k.stName = "Kryo1"; k.Porttype = Kryostat.Porttype_t.UART; k.stPort = "/dev/ttyS6"; k.stFermenter = "F1"; k.stColValue = "0x0a0b0c"; k.dfOutValue = float.NaN;
            var st = gv.gStirrer[0];
            st.stName = "Stir0"; st.stComport = "/dev/ttyS7"; st.stFermenter = "F2"; st.stColStirrate = "0x0d0e0f";
            var r = gv.gReglo[2];
            r.stName = "Pump2"; r.stPort = "/dev/ttyS8"; r.stUnit = "rpm";
            r.MultiFeed[1].stFermenter = "F6"; r.MultiFeed[1].Setpoint = 12.5f;
            // WriteReglo carries feed 1's setpoint 12.5, and WriteReglofeed(2, 0, 7.5f) sets feed
            // 0 of pump 2 to 7.5, so both setpoints must come back.
            var read = RoundTrip(gv, c => c.WriteKryo(1, ref gv), c => c.WriteStirrer(0, ref gv), c => c.WriteReglo(2, ref gv), c => c.WriteReglofeed(2, 0, 7.5f));
            Assert.Equal(("Kryo1", "/dev/ttyS6", "F1", "0x0a0b0c"), (read.gKryo[1].stName, read.gKryo[1].stPort, read.gKryo[1].stFermenter, read.gKryo[1].stColValue));
            // The NaN output value must arrive as NaN and not as a number.
            Assert.True(float.IsNaN(read.gKryo[1].dfOutValue));
            Assert.Equal(("Stir0", "/dev/ttyS7", "F2", "0x0d0e0f"), (read.gStirrer[0].stName, read.gStirrer[0].stComport, read.gStirrer[0].stFermenter, read.gStirrer[0].stColStirrate));
            var rr = read.gReglo[2];
            Assert.Equal(("Pump2", "/dev/ttyS8", "rpm", "F6", 12.5f, 7.5f), (rr.stName, rr.stPort, rr.stUnit, rr.MultiFeed[1].stFermenter, rr.MultiFeed[1].Setpoint, rr.MultiFeed[0].Setpoint));
        }

        [Fact]
        public void CounterboxTraceAndBacCom()
        {
            var gv = new Globalvars();
            var cb = gv.gCounterbox[1];
            cb.stName = "CB1"; cb.stComport = "/dev/ttyS9"; cb.iID = 4;
            cb.Counters[3].stFermenter = "F7"; cb.Counters[3].dfPolyA = 1.25f;
            var t = gv.gTrace[0];
            t.stName = "Trace0"; t.stIP = "127.0.0.1"; t.iPort = 5020; t.stFermenter = "F8"; t.stUnit = "g/l";
            t.MultiFeed[3].stSource = "CB1.Value_4";
            gv.gBACCom[2].stComPort = "/dev/ttyS10"; gv.gBACCom[2].stColPressure = "0x778899";
            var read = RoundTrip(gv, c => c.WriteCounterbox(1, ref gv), c => c.WriteTrace(0, ref gv), c => c.WriteBACCom(2, ref gv));
            var rc = read.gCounterbox[1];
            Assert.Equal(("CB1", "/dev/ttyS9", 4, "F7", 1.25f), (rc.stName, rc.stComport, (int)rc.iID, rc.Counters[3].stFermenter, rc.Counters[3].dfPolyA));
            // Counter index 3 is listed with the number 4 in its element names, the same as the
            // source "CB1.Value_4" on the trace feed.
            Assert.Equal(new[] { "Value_4", "Counter_4", "Temperature", "Pressure" }, new Sensorfunctions(ref read).ListSensorElements("CB1", "F7"));
            Assert.Equal(("Trace0", "127.0.0.1", 5020, "F8", "g/l"), (read.gTrace[0].stName, read.gTrace[0].stIP, read.gTrace[0].iPort, read.gTrace[0].stFermenter, read.gTrace[0].stUnit));
            Assert.Equal("CB1.Value_4", read.gTrace[0].MultiFeed[3].stSource);
            Assert.Equal(("/dev/ttyS10", "0x778899"), (read.gBACCom[2].stComPort, read.gBACCom[2].stColPressure));
        }

        [Fact]
        public void SoftSensorForeignCustomModbusAndSierra()
        {
            var gv = new Globalvars();
            var so = gv.gSoftsensor[0];
            so.stName = "Soft0"; so.iParameter = 2; so.stFermenter = "F1"; so.stPlugin = "plgAverage"; so.stUnit = "mg";
            var f = gv.gFremdsensor[1];
            f.stName = "Foreign2"; f.stFermenter = "F2"; f.Sensortyp = Fremdsensor.ForeignType.Modbus; f.Datentyp = Fremdsensor.Datatype.Float;
            f.iModbusAddress = 5; f.iModbusRegister = 300; f.stTagID = "T7"; f.flMinimum = 0.5f; f.flMaximum = 80.5f; f.dfErg = 21.5; f.iOPCState = 192;
            gv.gCustomModbus[1].Name = "Custom1"; gv.gCustomModbus[1].Fermenter = "F3";
            gv.gSierra[0].Name = "Sierra0"; gv.gSierra[0].Fermenter = "F4";
            // Softsensorparameter(0, 1, 4.5f) sets parameter 1 of soft sensor 0 to 4.5, and
            // WriteForeignOutput(1, 2.5f) sets the output value of foreign sensor 1 to 2.5.
            var read = RoundTrip(gv, c => c.WriteSoftsensor(0, ref gv), c => c.WriteForeign(1, ref gv), c => c.WriteForeignValue(1, ref gv), c => c.WriteForeignOutput(1, 2.5f), c => c.WriteCustomModbus(1, ref gv), c => c.WriteSierra(0, ref gv), c => c.Softsensorparameter(0, 1, 4.5f));
            Assert.Equal(("Soft0", "F1", "plgAverage", "mg"), (read.gSoftsensor[0].stName, read.gSoftsensor[0].stFermenter, read.gSoftsensor[0].stPlugin, read.gSoftsensor[0].stUnit));
            Assert.Equal(4.5, read.gSoftsensor[0].Parameter[1].dfParameter);
            var rf = read.gFremdsensor[1];
            Assert.Equal(("Foreign2", "F2", Fremdsensor.ForeignType.Modbus, Fremdsensor.Datatype.Float, 5, 300, "T7", 0.5f, 80.5f, 2.5f),
                (rf.stName, rf.stFermenter, rf.Sensortyp, rf.Datentyp, (int)rf.iModbusAddress, (int)rf.iModbusRegister, rf.stTagID, rf.flMinimum, rf.flMaximum, rf.dfOutValue));
            // The result and OPC state sent by WriteForeignValue come back as well.
            Assert.Equal((21.5, 192), (rf.dfErg, rf.iOPCState));
            Assert.Equal(("Custom1", "F3"), (read.gCustomModbus[1].Name, read.gCustomModbus[1].Fermenter));
            Assert.Equal(("Sierra0", "F4"), (read.gSierra[0].Name, read.gSierra[0].Fermenter));
        }

        [Fact]
        public void InterfacesComLinesAndKeys()
        {
            var gv = new Globalvars();
            var ic = gv.gComInterface[4].Config;
            ic.stComPortName = "/dev/ttyUSB0"; ic.iIntType = InterfaceType.Scale; ic.iBaudrate = 38400; ic.iParity = 2; ic.iStoppbits = 1;
            var lines = new List<ComLine> { new ComLine(3) { Name = "Line3", InterfaceType = InterfaceType.Modbus, ComPort = "/dev/ttyUSB1" } };
            // Two words of key set 5, as unsigned values.
            gv.gKey.Keys[5].Keys[0] = 0x12345678; gv.gKey.Keys[5].Keys[3] = 0x9ABCDEF0;
            var read = RoundTrip(gv, c => c.WriteInterface(4, ref gv), c => c.WriteComLines(lines), c => c.WriteKeys(gv.gKey, 5),
                c => { ModbusService.BlueService.globalVariables.gDongleID = 4711; return true; }, // as the dongle check sets it
                c => c.ResetInterface("/dev/ttyUSB0"));
            var ri = read.gComInterface[4].Config;
            Assert.Equal(("/dev/ttyUSB0", InterfaceType.Scale, 38400, 2, 1), (ri.stComPortName, ri.iIntType, ri.iBaudrate, (int)ri.iParity, (int)ri.iStoppbits));
            var line = read.ComLines.Find(l => l.LineNumber == 3);
            Assert.Equal(("Line3", InterfaceType.Modbus, "/dev/ttyUSB1"), (line.Name, line.InterfaceType, line.ComPort));
            Assert.Equal((0x12345678u, 0x9ABCDEF0u, 4711u), (read.gKey.Keys[5].Keys[0], read.gKey.Keys[5].Keys[3], read.gDongleID));
            // Checked on the service side after ResetInterface: parity 2 opens the port with odd
            // parity.
            Assert.Equal(WSMBS.Parity.Odd, ModbusService.BlueService.globalVariables.gComInterface[4].Connector.Parity); // parity 2 is odd, as the lines open it
        }

        [Fact]
        public void CalibrationCountersAndMaintenanceCommands()
        {
            var gv = new Globalvars();
            gv.gBlueInOne[0].Preferences.stName = "B0"; gv.gSoftsensor[0].stName = "Soft0";
            gv.gCounterbox[0].stName = "CB0"; gv.gCounterbox[0].stComport = "/dev/ttyS1";
            // The maintenance commands address devices by name, so the named devices are written
            // first.
            var read = RoundTrip(gv, c => c.WriteBlueInOne(0, ref gv), c => c.WriteSoftsensor(0, ref gv), c => c.WriteCounterbox(0, ref gv),
                c => c.CalibSensor("B0"), c => c.TwoCalibSensor("B0", 1), c => c.TwoCalibValue("B0", 1, 2.5f), c => c.ChangeID("B0", 12),
                c => c.ResetCounterAll("CB0"), c => c.ResetCounterSingle("CB0", 3), c => c.ResetSensor("B0"), c => c.StopSoft("Soft0"),
                c => c.WriteX86Path(), c => c.WriteSensorReset(0));
            // TwoCalibValue("B0", 1, 2.5f) lands in the two-point calibration value of channel 1.
            Assert.Equal(2.5f, read.gBlueInOne[0].Data.BlueChannel[1].fl2PointCalibValue);
            // ResetSensor sets the reset flag in the service's own state, which is checked there.
            Assert.True(ModbusService.BlueService.globalVariables.gBlueInOne[0].Data.bReset);
            // WriteX86Path stores the directory of the entry assembly.
            Assert.Equal(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), read.gKeyState.stX86Path);
        }

        [Fact]
        public void DeleteEraseAndClose()
        {
            var gv = new Globalvars();
            gv.gSinglesensor[0].stName = "Gone"; gv.gSinglesensor[1].stName = "Kept";
            gv.gKryo[0].stName = "Erased";
            var del = gv.gComInterface[1].Config;
            del.stComPortName = "/dev/ttyS11"; del.iIntType = InterfaceType.Modbus; del.iBaudrate = 9600; del.iStoppbits = 1;
            // DeleteSensor by name blanks slot 0 and keeps slot 1; DeleteInterface blanks the port
            // name of the interface written just before.
            var read = RoundTrip(gv, c => c.WriteSingle(0, ref gv), c => c.WriteSingle(1, ref gv), c => c.DeleteSensor("Gone"),
                c => c.WriteInterface(1, ref gv), c => c.DeleteInterface("/dev/ttyS11"));
            Assert.Equal(("", "Kept", ""), (read.gSinglesensor[0].stName, read.gSinglesensor[1].stName, read.gComInterface[1].Config.stComPortName));

            // The second round trip starts from fresh service globals again, so the Kryo is
            // written anew before EraseAll clears it.
            read = RoundTrip(gv, c => c.WriteKryo(0, ref gv), c => c.EraseAll(), c => c.ClosePipe(0));
            Assert.Equal("", read.gKryo[0].stName);
        }
    }
}
