using System;
using System.Reflection;
using System.Threading;
using NDI.SLIKDA.Interop;
using OpcServer;
using VeldaDor;
using Xunit;

namespace Tests.Opc
{
    /// <summary>
    /// RefreshValues of the OPC server, on the tag table the server form holds; the service's data
    /// are set in its Globalvars as a read from the pipe would leave them.
    /// </summary>
    public class OpcServerRefreshTests : IDisposable
    {
        static readonly Type T = typeof(OpcServerController);
        readonly OpcServerController controller = new OpcServerController();
        readonly Globalvars gv = new Globalvars();
        readonly ISLIKTags tags;

        public OpcServerRefreshTests()
        {
            tags = ((SLIKServer)Field("opcServer").GetValue(controller)).SLIKTags;
            Field("slikTags").SetValue(controller, tags);
            Field("globalVariables").SetValue(null, gv);
            Field("globalVariablesOld").SetValue(null, new Globalvars());
            Field("errorOccured").SetValue(null, false);
        }

        static FieldInfo Field(string name) => T.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);

        void Refresh() => T.GetMethod("RefreshValues", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);

        public void Dispose() => controller.Dispose();

        [Fact]
        public void SensorsAreAddedUpdatedAndRemovedAsTheServiceChangesThem()
        {
            gv.gSinglesensor[3].stName = "pH1";
            gv.gSinglesensor[3].flSignalResult = 6.8f;
            gv.gFremdsensor[0].stName = "Foreign1";
            Refresh();
            Assert.Equal(25 + 5, tags.Count);
            // Unlicensed, as the service reports without a key: -1 with bad quality.
            Assert.Equal(-1, tags["Singlesensor.pH1.Value"].Value);
            Assert.Equal(0, tags["Singlesensor.pH1.Value"].Quality);

            gv.gKeyState.bOPC = true;
            gv.gSinglesensor[3].flSignalResult = 7.25f;
            Refresh();
            Assert.Equal(7.25f, tags["Singlesensor.pH1.Value"].Value);
            Assert.Equal(192, tags["Singlesensor.pH1.Value"].Quality);
            Assert.Equal(30, tags.Count);

            gv.gSinglesensor[3].stName = "";
            Refresh();
            Assert.Equal(5, tags.Count);
            Assert.Throws<ArgumentException>(() => tags["Singlesensor.pH1.Value"]);
        }

        [Fact]
        public void ARawCountBeyondTheIntRangeStopsNoLaterUpdate()
        {
            gv.gKeyState.bOPC = true;
            gv.gCounterbox[0].stName = "Box1";
            gv.gCounterbox[0].Counters[0].lLastRaw = 3000000000;
            gv.gKryo[0].stName = "Kryo1";
            gv.gKryo[0].dfActualTemperature = 21.5f;
            Refresh();
            Assert.Equal(int.MaxValue, tags["Counterbox.Box1.Counter0.ValueRaw"].Value);
            Assert.Equal(21.5f, tags["Kryo.Kryo1.Temperature"].Value);
        }

        [Fact]
        public void AfterAFailedReadOnlyNewlyOccupiedSlotsAreAdded()
        {
            gv.gKryo[0].stName = "Kryo1";
            Refresh();
            Field("errorOccured").SetValue(null, true);
            gv.gKryo[0].stName = "";
            gv.gKryo[1].stName = "Kryo2";
            Refresh();
            Assert.Equal(6, tags.Count);
            Assert.NotNull(tags["Kryo.Kryo1.Temperature"]);
            Assert.NotNull(tags["Kryo.Kryo2.Temperature"]);
        }

        [Fact]
        public void ATickWhileTheDataThreadStillRunsLeavesItsValuesAlone()
        {
            using (var exchange = new ManualResetEvent(false))
            {
                // The last tick's pipe exchange, still busy with the data.
                var running = new Thread(() => exchange.WaitOne());
                running.Start();
                Field("comThread").SetValue(controller, running);
                gv.gKryo[0].stName = "Kryo1";
                T.GetMethod("ReadData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(controller, null);
                exchange.Set();
                Assert.Equal(0, tags.Count);
            }
        }
    }
}
