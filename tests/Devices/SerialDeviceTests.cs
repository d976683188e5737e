/*
 * Drives each serial instrument driver against a scripted device from StandIn.Serial, which takes
 * a protocol name and the reply lines the device gives. The device exposes the port name, keeps in
 * Output the commands the driver sent, and can be stopped so that it goes silent. Most tests
 * either open a SerialPort on dev.Port and pass it to the driver, or hand the driver a Globalvars
 * from dev.Globals() and a port name so that the driver opens the port itself. The asserts then
 * check the parsed fields, the state the driver sets and the text of any write command. Reads made
 * after StopDevice check the error and timeout states.
 */
using System.IO.Ports;
using System.Threading;
using VeldaDor;
using Xunit;

namespace Tests.Devices
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other. That matters here
    /// because these tests share static service globals and open serial ports.
    /// </summary>
    [Collection("Devices")]
    public class SerialDeviceTests
    {
        [Fact]
        public void Blue232SingleSensorReadsIdGasSignalAndPressureThenComErrorWhenSilent()
        {
            // The script answers the identity request with id 4711 and gas CO2, and the value
            // request with signal 2.345 and pressure 1013.2.
            using (var dev = StandIn.Serial("blue232", "&i = 4711 CO2\n&e = 2.345 1013.2\n"))
            using (var port = new SerialPort(dev.Port, 9600) { ReadTimeout = 2000 })
            {
                // The sensor id is preset to 4711, the id the script reports.
                var single = new SingleSensor { iSensorID = 4711 };
                port.Open();
                Blue232.SingleCom(port, ref single);
                Assert.Equal(Blue232State.OK, single.State);
                Assert.Equal("CO2", single.stGas);
                Assert.Equal(2.345f, single.flSignalResult);
                Assert.Equal(1013.2f, single.flPressure);
                // Once the device is silent, the next poll is expected to end in COMError with one
                // retry counted.
                dev.StopDevice();
                Blue232.SingleCom(port, ref single);
                Assert.Equal(Blue232State.COMError, single.State);
                Assert.Equal(1, single.iRetrycounter);
            }
        }

        [Fact]
        public void CounterBoxReadsTemperaturePressureAndACounterByItsHexNumber()
        {
            // Counter index 11 is B in hex, and the scripted reply key EB carries that digit.
            using (var dev = StandIn.Serial("blue232", "&e = 30.5 1001.5\nEB = 123456\n"))
            using (var port = new SerialPort(dev.Port, 9600) { ReadTimeout = 2000 })
            using (var blue = new Blue232())
            {
                var box = new Counterbox { Boxtype = Counterbox.Counterboxtype.Counterbox };
                port.Open();
                // ReadCountertemp fills the box's temperature and pressure from the &e reply and
                // returns the state instead of storing it on the box.
                Assert.Equal(Blue232State.OK, blue.ReadCountertemp(port, ref box));
                Assert.Equal(30.5f, box.dfTemperature);
                Assert.Equal(1001.5f, box.dfPressure);
                // ReadValuesCounter gets the counter by ref and its index as a separate argument.
                Assert.Equal(Blue232State.OK, blue.ReadValuesCounter(port, ref box.Counters[11], 11));
                Assert.Equal(123456, box.Counters[11].lCounter[0]);
                Assert.Equal(Counter.Counterstates.OK, box.Counters[11].State);
            }
        }

        [Fact]
        public void BACComReadsItsIdAndPressureAndRoutesToAPort()
        {
            // The version line is served but no assert reads it. The line with the port3 prefix is
            // the answer of a sensor behind route 3.
            using (var dev = StandIn.Serial("baccom", "id = 12\nversion = 2.10\nserial = 9876\npressure = 1012.5\nport3.&i = 555 O2\n"))
            using (var port = new SerialPort(dev.Port, 9600) { ReadTimeout = 2000 })
            {
                var bac = new BACCom();
                port.Open();
                Assert.True(BACCom.ReadID(port, ref bac));
                Assert.Equal(12, bac.iID);
                Assert.Equal("9876", bac.stSerial);
                Assert.True(BACCom.ReadPressure(port, ref bac));
                Assert.Equal(1012.5f, bac.dfPressure);
                // After routing to port 3 the same SerialPort reaches the sensor, so ReadID over
                // it is expected to return the id 555 from the port3 reply.
                Assert.True(BACCom.BAC_Route(port, ref bac, 3));
                Assert.Equal(3, bac.iRoute);
                var single = new SingleSensor();
                using (var blue = new Blue232()) blue.ReadID(port, ref single);
                Assert.Equal(555, single.iSensorID);
            }
        }

        [Fact]
        public void TheServicePollsTheLastBacComOfItsLine()
        {
            using (var dev = StandIn.Serial("baccom", "id = 12\npressure = 1012.5\n"))
            {
                // BlueService.globalVariables is static, so a fresh Globalvars replaces whatever
                // an earlier test left there before this test configures it.
                ModbusService.BlueService.globalVariables = new Globalvars();
                var gv = ModbusService.BlueService.globalVariables;
                gv.gComInterface[0].Config.stComPortName = dev.Port; gv.gComInterface[0].Config.iBaudrate = 9600;
                // Only the last BACCom slot is bound to the device, with bScanall off, so the
                // assert shows that the service polls that slot. Interface 0 carries the same port
                // name and baud rate.
                var last = gv.gBACCom[gv.NO_OF_BACCOM - 1];
                last.stComPort = dev.Port; last.bScanall = false;
                // BAC_Thread runs on the test's own thread and returns before the assert, so the
                // pressure has already been read by then.
                new ModbusService.BACComFunctions(dev.Port).BAC_Thread();
                Assert.Equal(1012.5f, last.dfPressure);
            }
        }

        [Fact]
        public void SierraReadsFlowSetpointAndFullScaleAndWritesASetpoint()
        {
            using (var dev = StandIn.Serial("sierra", "Flow = 12.50\nSetr = 10.00\nFscl = 50.00\n"))
            {
                var gv = dev.Globals();
                var sierra = new Sierra { ComPort = dev.Port, Setpoint = 20f };
                // One read fills the flow, the RAM setpoint and the full scale from the Flow, Setr
                // and Fscl replies.
                Sierra.ReadSierra(ref gv, ref sierra);
                Assert.Equal(DeviceState.OK, sierra.SensorState);
                Assert.Equal(12.5f, sierra.FlowValue);
                Assert.Equal(10f, sierra.SetPointRam);
                Assert.Equal(50f, sierra.FullScale);
                // The pending setpoint of 20 is sent with two decimals, and the asserts expect
                // Setpoint to be set to -1 after the write.
                Sierra.WriteSierra(ref gv, ref sierra);
                Assert.Equal(-1f, sierra.Setpoint);
                Assert.Contains("write Setr = 20.00", dev.Output);
            }
        }

        [Fact]
        public void CatStirrerReadsSpeedAndVersionAndWritesItsSetpoint()
        {
            using (var dev = StandIn.Serial("cat", "RAC = 480\nRSE = 300\nRTY = HW1,SW2,0,SN77\n"))
            {
                var gv = dev.Globals();
                // With bWriteable set, a single read also writes flSetpoint. iSetpoint_real is
                // therefore expected to hold 500 even though the script reports 300 for RSE.
                var stirrer = new Stirrer { stComport = dev.Port, iAddress = 1, bWriteable = true, flSetpoint = 500 };
                Stirrer_CAT.ReadStirrCAT(ref gv, ref stirrer);
                Assert.Equal(Stirrstate.OK, stirrer.State);
                Assert.Equal(480, stirrer.iActualSpeed);
                Assert.Equal(500, stirrer.iSetpoint_real);
                // The serial number is expected from the fourth comma-separated field of the RTY
                // reply.
                Assert.Equal("SN77", stirrer.stSerial);
                Assert.Contains("write RSE = 500", dev.Output);
            }
        }

        [Fact]
        public void NanotecStirrerStartsAndReadsItsSpeed()
        {
            using (var dev = StandIn.Serial("nanotec", "$ = 161\nZo = 2000\n"))
            {
                var gv = dev.Globals();
                // bWriteable is not set here. Even so, the asserts expect the read alone to send
                // request #1A and to report an actual speed equal to the setpoint of 300, not the
                // scripted Zo value of 2000.
                var stirrer = new Stirrer { stComport = dev.Port, iAddress = 1, flSetpoint = 300 };
                Stirrer_Nanotec.ReadStirrNanotec(ref gv, ref stirrer);
                Assert.Contains("request #1A", dev.Output);
                Assert.Equal(Stirrstate.OK, stirrer.State);
                Assert.Equal(300, stirrer.iActualSpeed);
            }
        }

        [Fact]
        public void ScaleReadsItsWeightAndTimesOutWhenSilent()
        {
            using (var dev = StandIn.Serial("scale", "weight = -12.345\nunit = kg\n"))
            {
                var gv = dev.Globals();
                var scale = new Scale { stComport = dev.Port, ScaleType = "Scale_Kern_PCD" };
                Scale.ReadScale(ref gv, ref scale);
                Assert.Equal(Scalestate.OK, scale.State);
                Assert.Equal(-12.345, scale.flActualResult);
                // The unit is expected with a trailing space, so the scripted kg reads back as
                // three characters.
                Assert.Equal("kg ", scale.stUnit);
                // After the device goes silent, the same read is expected to report Timeout.
                dev.StopDevice();
                Scale.ReadScale(ref gv, ref scale);
                Assert.Equal(Scalestate.Timeout, scale.State);
            }
        }

        [Fact]
        public void RegloPumpSetsAFlowAndReadsItBack()
        {
            using (var dev = StandIn.Serial("reglo", "1f = 0\n"))
            {
                var gv = dev.Globals();
                var pump = new Reglo_icc { stPort = dev.Port };
                // Head 0 is set writeable in flow mode, clockwise, at 0.5. A single read is then
                // expected to write 1f = 0.5, take 0.5 as the head's real setpoint and report the
                // head running.
                pump.MultiFeed[0].bWriteable = true;
                pump.MultiFeed[0].Transportmode = Reglohead.Mode.flow;
                pump.MultiFeed[0].PumpDir = Reglohead.Direction.CW;
                pump.MultiFeed[0].Setpoint = 0.5f;
                Reglocom.readReglo(ref pump, gv);
                Assert.Contains("write 1f = 0.5", dev.Output);
                Assert.Equal(0.5f, pump.MultiFeed[0].Setpoint_real);
                Assert.Equal(Reglohead.Head_Status.running, pump.MultiFeed[0].Headstate);
                Assert.Equal(Reglo_icc.Main_Status.OK, pump.Mainstate);
                // Closes the UART of interface 0, which the read used, before the device is
                // disposed.
                gv.gComInterface[0].Uart.Close();
            }
        }

        [Fact]
        public void AnInterfacesPortStillReadsAfterACopyOfTheGlobalsIsCollected()
        {
            using (var dev = StandIn.Serial("blue232", "&i = 4711 CO2\n&e = 2.345 1013.2\n"))
            {
                var gv = dev.Globals();
                // The port comes from interface 0 of gv, so it belongs to gv and not to the copy
                // made below.
                var port = gv.gComInterface[0].GetInitializedUart();
                port.Open();
                // A copy as a plug-in's Calculations makes of the service's globals, dropped on a
                // thread of its own so that no stack still points at it.
                var copier = new Thread(() => { var copy = new Globalvars(); Globalvars.Clone(gv, ref copy); });
                copier.Start();
                copier.Join();
                // Collect followed by WaitForPendingFinalizers runs any finalizer of the dropped
                // copy before the poll. The poll below must still succeed on the shared port
                // afterwards.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
                var single = new SingleSensor { iSensorID = 4711 };
                Blue232.SingleCom(port, ref single);
                Assert.Equal(Blue232State.OK, single.State);
                port.Close();
            }
        }

        [Fact]
        public void LaiCryostatOnAUartReadsAndWritesItsSetpoint()
        {
            using (var dev = StandIn.Serial("lai", "setpoint = 20\nactual = 18.5\nmode = C\n"))
            {
                var gv = dev.Globals();
                // The mode letter C in the script is expected to read as Running.
                var kryo = new Kryostat { stPort = dev.Port, Porttype = Kryostat.Porttype_t.UART, Protocol = Kryostat.KryoProtocol.LAI };
                Assert.Equal(Kryostat.KryoStatus.OK, Kryostat.ReadValues(ref gv, ref kryo));
                Assert.Equal(20f, kryo.dfSetpoint);
                Assert.Equal(18.5f, kryo.dfActualTemperature);
                Assert.Equal(Kryostat.KryoMode.Running, kryo.Mode);
                // With OutputType Fixed, WriteValues sends dfOutValue as the new setpoint. The
                // value 12.5 lies below the actual 18.5, and the mode is then expected to be
                // Cooling.
                kryo.OutputType = Fremdsensor.Outtype.Fixed;
                kryo.dfOutValue = 12.5f;
                Kryostat.WriteValues(ref gv, ref kryo);
                Assert.Contains("write setpoint = 12.5", dev.Output);
                Assert.Equal(12.5f, kryo.dfSetpoint);
                Assert.Equal(Kryostat.KryoMode.Cooling, kryo.Mode);
            }
        }

        [Fact]
        public void HuberCryostatOverTcpReadsItsTemperaturesAndWritesASetpoint()
        {
            // The driver calls port 8101 of the configured host.
            using (var dev = StandIn.Serial("pb", "setpoint = -5\nactual = 21.25\n", 8101))
            {
                // A bare Globalvars is enough here because the cryostat is reached over TCP at the
                // host in stPort, not through a configured interface.
                var gv = new Globalvars();
                var kryo = new Kryostat { stPort = "127.0.0.1", Porttype = Kryostat.Porttype_t.TCP_IP, Protocol = Kryostat.KryoProtocol.Huber_PB };
                Assert.Equal(Kryostat.KryoStatus.OK, Kryostat.ReadValues(ref gv, ref kryo));
                Assert.Equal(-5f, kryo.dfSetpoint);
                Assert.Equal(21.25f, kryo.dfActualTemperature);
                // No OutputType is set in this test, yet dfOutValue is still expected to be
                // written. With 12.5 below the actual 21.25, the mode again reads as Cooling.
                kryo.dfOutValue = 12.5f;
                Assert.Equal(Kryostat.KryoStatus.OK, Kryostat.WriteValues(ref gv, ref kryo));
                Assert.Equal(12.5f, kryo.dfSetpoint);
                Assert.Equal(Kryostat.KryoMode.Cooling, kryo.Mode);
            }
        }
    }
}
