using System;
using System.IO;
using OpcClientWrapper;
using Xunit;

namespace Tests.Opc
{
    /// <summary>
    /// The client wrapper reads tags of another OPC server through its in-process pipe; the server
    /// is the one that the OPC client toolkit's stand-in serves from the file named in OPC_SERVERS_FILE.
    /// </summary>
    public class OpcClientWrapperTests
    {
        [Fact]
        public void ReadThroughThePipeReturnsTheServersCurrentValue()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            Environment.SetEnvironmentVariable("OPC_SERVERS_FILE", file);
            try
            {
                File.WriteAllText(file, "Lab.Simulator.1;Reactor1.Temperature;37.5;192;5\n");
                using (var dispatcher = new OpcClientDispatcher())
                {
                    OpcValue value = dispatcher.ReadOpcTag("Reactor1.Temperature", "Lab.Simulator.1");
                    Assert.Equal(37.5, value.Value);
                    Assert.Equal(OpcValue.OpcItemQuality.Good, value.Quality);
                    Assert.Equal("Reactor1.Temperature", value.ItemId);

                    // Each read asks the device again, over the same pipe server.
                    File.WriteAllText(file, "Lab.Simulator.1;Reactor1.Temperature;38.25;64;5\n");
                    value = dispatcher.ReadOpcTag("Reactor1.Temperature", "Lab.Simulator.1");
                    Assert.Equal(38.25, value.Value);
                    Assert.Equal(OpcValue.OpcItemQuality.Uncertain, value.Quality);

                    // A tag the server does not know gives the default value.
                    value = dispatcher.ReadOpcTag("Reactor9.Level", "Lab.Simulator.1");
                    Assert.Equal(OpcValue.OpcItemQuality.unknown, value.Quality);
                    Assert.True(double.IsNaN(value.Value));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("OPC_SERVERS_FILE", null);
                File.Delete(file);
            }
        }
    }
}
