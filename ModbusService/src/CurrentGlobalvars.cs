// DataGenerator reads the service's data as statics. They forward to the current
// BlueService.globalVariables, which EraseAll and LoadConfiguration replace.
using System.Collections.Generic;
using VeldaDor;

namespace ModbusService
{
    /// <summary>
    /// Nothing is cached here. Each property read goes back to whatever Globalvars
    /// BlueService.globalVariables holds at that moment.
    /// </summary>
    internal static class CurrentGlobalvars
    {
        /// <summary>
        /// Re-evaluated on every access. Two reads in one expression can straddle a replacement and
        /// come from different Globalvars objects.
        /// </summary>
        private static Globalvars Gv => BlueService.globalVariables;
        /// <summary>
        /// Returns the live list of the current Globalvars, not a snapshot. A caller that keeps the
        /// list keeps the old one after a replacement.
        /// </summary>
        public static List<ComLine> ComLines => Gv.ComLines;
        /// <summary>
        /// The counts are read anew each time. A loop should read a count and its matching array
        /// from the same Globalvars, not across a replacement.
        /// </summary>
        public static int NO_OF_BACCOM => Gv.NO_OF_BACCOM;
        public static int NO_OF_BLUEINONE => Gv.NO_OF_BLUEINONE;
        public static int NO_OF_BLUESINGLE => Gv.NO_OF_BLUESINGLE;
        public static int NO_OF_BLUEVARY => Gv.NO_OF_BLUEVARY;
        public static int NO_OF_COUNTERS => Gv.NO_OF_COUNTERS;
        public static int NO_OF_CUSTOMSENSOREN => Gv.NO_OF_CUSTOMSENSOREN;
        public static int NO_OF_FREMDSENSOREN => Gv.NO_OF_FREMDSENSOREN;
        public static int NO_OF_HAMILTON => Gv.NO_OF_HAMILTON;
        public static int NO_OF_INTERFACES => Gv.NO_OF_INTERFACES;
        public static int NO_OF_KRYO => Gv.NO_OF_KRYO;
        public static int NO_OF_REGLO => Gv.NO_OF_REGLO;
        public static int NO_OF_SCALE => Gv.NO_OF_SCALE;
        public static int NO_OF_SIERRA => Gv.NO_OF_SIERRA;
        public static int NO_OF_SOFTSENSOREN => Gv.NO_OF_SOFTSENSOREN;
        public static int NO_OF_STIRRERS => Gv.NO_OF_STIRRERS;
        public static int NO_OF_TRACE => Gv.NO_OF_TRACE;
        public static int NO_OF_VCOUNT => Gv.NO_OF_VCOUNT;
        /// <summary>
        /// Arrays are returned by reference, so writes to their elements change the service's
        /// current data.
        /// </summary>
        public static BACCom[] gBACCom => Gv.gBACCom;
        public static BlueInOne[] gBlueInOne => Gv.gBlueInOne;
        public static BlueVary[] gBlueVary => Gv.gBlueVary;
        public static Counterbox[] gCounterbox => Gv.gCounterbox;
        public static CustomModbus[] gCustomModbus => Gv.gCustomModbus;
        /// <summary>
        /// A uint value, copied on each read.
        /// </summary>
        public static uint gDongleID => Gv.gDongleID;
        public static Fremdsensor[] gFremdsensor => Gv.gFremdsensor;
        public static Hamilton[] gHamilton => Gv.gHamilton;
        public static Keyfield gKey => Gv.gKey;
        public static SoftwareKeyState gKeyState => Gv.gKeyState;
        public static Kryostat[] gKryo => Gv.gKryo;
        public static Reglo_icc[] gReglo => Gv.gReglo;
        public static Scale[] gScale => Gv.gScale;
        public static Sierra[] gSierra => Gv.gSierra;
        public static SingleSensor[] gSinglesensor => Gv.gSinglesensor;
        public static Softsensor[] gSoftsensor => Gv.gSoftsensor;
        public static Stirrer[] gStirrer => Gv.gStirrer;
        public static Trace[] gTrace => Gv.gTrace;
        public static BlueVCount[] gVCount => Gv.gVCount;
    }
}
