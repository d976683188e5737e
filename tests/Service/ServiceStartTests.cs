using System.IO.Pipes;
using VeldaDor;
using Xunit;
using ModbusService;

namespace Tests.Service
{
    [Collection("ServicePipe")]
    public class ServiceStartTests
    {
        [Fact]
        public void ClientFillsGlobalvarsWithVersionInterfacesAndKeysFromTheServicePipe()
        {
            var served = new Globalvars();
            served.gComInterface[3].Config.stComPortName = "/dev/ttyS3";
            served.gComInterface[3].Config.iIntType = InterfaceType.Modbus;
            served.gComInterface[3].Config.iBaudrate = 19200;
            served.gKey.Keys[2].Keys[1] = 0xCAFE;
            served.gDongleID = 4711;
            served.gSinglesensor[1].stName = "pH-A";
            ModbusService.BlueService.globalVariables = served;
            ServicePipe.Start();

            NamedPipeClientStream pipe = null;
            try
            {
                string version = "";
                using (var client = new NewPipe(ref pipe, 5000))
                {
                    client.ReadVersion(ref version);
                }
                Assert.Equal(typeof(ModbusService.BlueService).Assembly.GetName().Version.ToString(), version);

                var read = new Globalvars();
                FillVars.ReadAllItems = true;
                Assert.True(FillVars.ReadData(ref read, ref pipe));
                Assert.Equal("/dev/ttyS3", read.gComInterface[3].Config.stComPortName);
                Assert.Equal(InterfaceType.Modbus, read.gComInterface[3].Config.iIntType);
                Assert.Equal(19200, read.gComInterface[3].Config.iBaudrate);
                Assert.Equal("", read.gComInterface[2].Config.stComPortName);
                Assert.Equal(0xCAFEu, read.gKey.Keys[2].Keys[1]);
                Assert.Equal(4711u, read.gDongleID);
                Assert.Equal("pH-A", read.gSinglesensor[1].stName);
            }
            finally
            {
                pipe?.Dispose();
            }
        }
    }
}
