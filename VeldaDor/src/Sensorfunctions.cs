/*
 * Maps device names stored in the shared Globalvars arrays to a hardware family, lists the names
 * and elements each family offers, and reads one element into a Sensorvalue for display.
 * FindSensor comes first in ListSensorElements, GetValue, DelSensorFromArray and ResetSensor. Each
 * of these then uses the family's own search to get an array slot. The element strings built in
 * ListSensorElements are the same strings GetValue later switches on or parses, so the two methods
 * must change together. Key filters, fermenter filters and licence checks are applied per device
 * or per head. Deletions and resets are also sent through a NewPipe wrapper around a caller's
 * named pipe.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

using WSMBS;
using WSMBT;
using VeldaDor.Enumerations;
using VeldaDor.Interfaces;
using VeldaDor.Sensors;

using Result = WSMBS.Result;

namespace VeldaDor {
    /// <summary>
    /// Holds only a reference to the shared Globalvars and a native handle. Every query reads the
    /// device arrays at the moment of the call, and nothing is cached between calls, so two calls
    /// can return different results if the arrays change in between.
    /// </summary>
    public class Sensorfunctions : IDisposable {
        /// <summary>
        /// Native handle closed through CloseHandle on both dispose paths. Within this class it is
        /// never assigned except when it is reset to IntPtr.Zero after closing, so any other value
        /// must come from outside the shown members.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// Set once the first Dispose has run. It makes every later Dispose or finalizer call do
        /// nothing, so the handle is never closed twice and the component is never disposed twice.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Shared settings and device arrays. Every lookup dereferences this field. After an
        /// explicit Dispose sets it to null, any further call such as FindSensor or GetValue throws
        /// a NullReferenceException on its first access.
        /// </summary>
        private Globalvars gv;
        /// <summary>
        /// The instance works on the shared Globalvars passed in; it keeps no copy of the device
        /// arrays.
        /// </summary>
        public Sensorfunctions(ref Globalvars gv) {
            // Globalvars must be a reference type, since Dispose assigns null to this field. The
            // field therefore refers to the caller's object, and later changes to its arrays show
            // up here. Reassigning the caller's ref variable after construction is not seen,
            // because the field keeps the object it got at construction.
            this.gv = gv;
        }
        /// <summary>
        /// Win32 CloseHandle from Kernel32. Its Boolean result is discarded in Dispose, so a close
        /// that fails still lets the disposed flag be set.
        /// </summary>
        [DllImport("Kernel32")]
        private extern static Boolean CloseHandle(IntPtr handle);

        /// <summary>
        /// Members are looked up by name through StringToSensowtypeHw. The value none = 0 is the
        /// result for anything not found.
        /// </summary>
        public enum SensortypeHw {
            none = 0,
            /// <summary>
            /// After none the members take consecutive values, starting with BlueInOne at 1 and
            /// ending with CustomModbus at 17. Inserting a member in the middle shifts every later
            /// number, which changes how numeric text stored earlier parses through
            /// StringToSensowtypeHw.
            /// </summary>
            BlueInOne,
            BlueVary,
            Single,
            Foreign,
            /// <summary>
            /// Fixed has no search in FindSensor and no block in ListSensors. Only
            /// StringToSensowtypeHw, a numeric value or a cast can produce it, and GetValue answers
            /// it with NaN.
            /// </summary>
            Fixed,
            Softsensor,
            Counter,
            BACCom,
            Kryo,
            Trace,
            Stirrer,
            Hamilton,
            Reglo,
            Scale,
            Sierra,
            BlueVCount,
            CustomModbus
        }
        /// <summary>
        /// Public half of the dispose pattern. It runs the managed cleanup once, then tells the
        /// garbage collector to skip the finalizer, so the native handle is not handled a second
        /// time on the finalizer thread.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Owned Component released only on the explicit Dispose path, together with the Globalvars
        /// reference. The finalizer never touches it.
        /// </summary>
        private readonly System.ComponentModel.Component component = new System.ComponentModel.Component();
        /// <summary>
        /// Managed references are released only on an explicit Dispose. The native handle is closed
        /// on both paths, then zeroed, and the disposed flag makes repeated calls do nothing.
        /// </summary>
        private void Dispose(bool disposing) {
            if(!disposed) {
                if(disposing) {
                    gv = null;
                    component.Dispose();
                }
                // CloseHandle is called even when the handle is still IntPtr.Zero. Its result is
                // not checked, so the handle is zeroed and the object is marked disposed whether
                // or not the close succeeded.
                CloseHandle(handle);
                handle = IntPtr.Zero;
                disposed = true;
            }
        }
        /// <summary>
        /// The finalizer runs only the native part, because the managed objects may already have
        /// been collected.
        /// </summary>
        ~Sensorfunctions() {
            // Passing false skips the managed step, because on the finalizer thread gv and the
            // component may already have been collected. Only the native handle is closed here.
            Dispose(false);
        }
        /// <summary>
        /// This returns the hardware family of the first device whose name matches, checked in the
        /// order below. If two families share a name, the earlier family wins here and in every
        /// method that relies on this one. Returns none when nothing matches.
        /// </summary>
        public SensortypeHw FindSensor(string sensorName) {
            // This first test scans every element of gBlueInOne through LINQ, not only the first
            // NO_OF_BLUEINONE slots. The comparison is exact and case-sensitive: "Sensor1" does
            // not match "sensor1".
            if(gv.gBlueInOne.FirstOrDefault(s => s.Preferences.stName == sensorName) != null)
                return SensortypeHw.BlueInOne;

            // Only the first NO_OF_BLUEINONE slots count as configured; this limit applies to each
            // counted loop below in the same way.
            for(int i = 0; i < gv.NO_OF_BLUEINONE; i++) {
                if(gv.gBlueInOne[i].Preferences.stName == sensorName)
                    return SensortypeHw.BlueInOne;
            }
            // Single sensors are tested before soft and foreign sensors. So if a single sensor and
            // a soft sensor are both named "S1", FindSensor gives Single, and GetValue,
            // ListSensorElements and DelSensorFromArray all act on the single sensor.
            for(int i = 0; i < gv.NO_OF_BLUESINGLE; i++) {
                if(gv.gSinglesensor[i].stName == sensorName)
                    return SensortypeHw.Single;
            }
            // Soft sensors are searched up to NO_OF_SOFTSENSOREN. ListSensorElements and GetValue
            // later search with the same count, so a soft sensor beyond that count is unknown
            // everywhere in this class.
            for(int i = 0; i < gv.NO_OF_SOFTSENSOREN; i++) {
                if(gv.gSoftsensor[i].stName == sensorName)
                    return SensortypeHw.Softsensor;
            }
            for(int i = 0; i < gv.NO_OF_FREMDSENSOREN; i++) {
                if(gv.gFremdsensor[i].stName == sensorName)
                    return SensortypeHw.Foreign;
            }
            // CustomModbus and Sierra are searched over their whole collections, not up to a
            // configured count.
            if(gv.gCustomModbus.FirstOrDefault(s => s.Name == sensorName) != null)
                return SensortypeHw.CustomModbus;

            // CustomModbus is tested before Counter. A counter box sharing its name with a custom
            // Modbus device therefore resolves as CustomModbus, and the counter box cannot be
            // reached by name.
            for(int i = 0; i < gv.NO_OF_COUNTERS; i++) {
                if(gv.gCounterbox[i].stName == sensorName)
                    return SensortypeHw.Counter;
            }
            for(int i = 0; i < gv.NO_OF_KRYO; i++) {
                if(gv.gKryo[i].stName == sensorName)
                    return SensortypeHw.Kryo;
            }
            for(int i = 0; i < gv.NO_OF_TRACE; i++) {
                if(gv.gTrace[i].stName == sensorName)
                    return SensortypeHw.Trace;
            }
            for(int i = 0; i < gv.NO_OF_STIRRERS; i++) {
                if(gv.gStirrer[i].stName == sensorName)
                    return SensortypeHw.Stirrer;
            }
            // BACCom units have no stored name. They are matched by the same "BACCom_" + port name
            // that ListSensors hands out.
            for(int i = 0; i < gv.NO_OF_BACCOM; i++) {
                if(("BACCom_" + gv.gBACCom[i].stComPort) == sensorName)
                    return SensortypeHw.BACCom;
            }
            for(int i = 0; i < gv.NO_OF_HAMILTON; i++) {
                if(gv.gHamilton[i].stName == sensorName)
                    return SensortypeHw.Hamilton;
            }
            // BlueVary keeps its name on the Controller object, not on the device itself. This is
            // the only family where FindSensor compares a nested property.
            for(int i = 0; i < gv.NO_OF_BLUEVARY; i++) {
                if(gv.gBlueVary[i].Controller.stName == sensorName)
                    return SensortypeHw.BlueVary;
            }
            for(int i = 0; i < gv.NO_OF_SCALE; i++) {
                if(gv.gScale[i].stName == sensorName)
                    return SensortypeHw.Scale;
            }
            for(int i = 0; i < gv.NO_OF_REGLO; i++) {
                if(gv.gReglo[i].stName == sensorName)
                    return SensortypeHw.Reglo;
            }
            // Sierra, like CustomModbus, is compared through the Name property, not stName. The
            // search covers every element of gSierra, while ListSensors stops at NO_OF_SIERRA.
            if(gv.gSierra.FirstOrDefault(s => s.Name == sensorName) != null)
                return SensortypeHw.Sierra;

            // BlueVCount is the last family tested, so it loses to every other family that has a
            // device with the same name.
            for(int i = 0; i < gv.NO_OF_VCOUNT; i++) {
                if(gv.gVCount[i].stName == sensorName)
                    return SensortypeHw.BlueVCount;
            }
            // An empty sensorName reaches this line only if no checked slot has an empty name.
            // Otherwise the first family, in the order above, that holds an unnamed slot is
            // returned.
            return SensortypeHw.none;
        }
        /// <summary>
        /// Enum.TryParse is case-sensitive here, and it also accepts numeric text. For example, "3"
        /// parses to Single. Any text that does not parse gives none, so renaming an enum member
        /// breaks names already stored as text.
        /// </summary>
        public static SensortypeHw StringToSensowtypeHw(string sensortypeText) {
            // TryParse also accepts numbers outside the declared range and comma-separated member
            // names. For example, "99" gives (SensortypeHw)99, which matches no case in this
            // class. Null text makes TryParse return false, so it falls through to none.
            if(Enum.TryParse<SensortypeHw>(sensortypeText, out SensortypeHw result))
                return result;
            return SensortypeHw.none;
        }
        /// <summary>
        /// This lists device names, optionally limited to one fermenter. An empty stFermenter means
        /// all fermenters. A null Version, or one whose Type is ' ', means no key filter. Any other
        /// Version lets only BlueInOne devices through, and only those whose decrypted key passes
        /// Cryptokey.checkKey. Slots that are null or have an empty name are skipped. The order of
        /// the result follows the order of the blocks below.
        /// </summary>
        public string[] ListSensors(string stFermenter = "", keyelement Version = null) {
            // Collects names block by block in the fixed family order used below. Duplicates are
            // not removed, so a name used by two families appears twice in the result.
            List<string> sensorList = new List<string>();

            for(int i = 0; i < gv.NO_OF_BLUEINONE; i++) {
                if(gv.gBlueInOne[i] is not null) {
                    if(gv.gBlueInOne[i].Preferences.stName != "") {
                        // The fermenter filter is exact string equality. A device on "F1" is not
                        // listed for "f1", and the empty string is the only value that means "all
                        // fermenters".
                        if(stFermenter == "" || gv.gBlueInOne[i].Preferences.stFermenter == stFermenter) {
                            // Because || short-circuits, Cryptokey.checkKey only runs when a real
                            // key filter is active. With no filter the decrypted key is never
                            // inspected.
                            if(Version == null || Version.Type == ' ' || Cryptokey.checkKey(gv.gBlueInOne[i].Data.stDecryptedKey, Version)) {
                                sensorList.Add(gv.gBlueInOne[i].Preferences.stName);
                            }
                        }
                    }
                }
            }
            // From here on, every device block except CustomModbus needs Version to be null or of
            // Type ' '. A real Version therefore reduces the list to the BlueInOne devices that
            // pass the key check, plus every named CustomModbus entry.
            for(int i = 0; i < gv.NO_OF_BLUEVARY; i++) {
                if(gv.gBlueVary[i] is not null) {
                    if(gv.gBlueVary[i].Controller.stName != "") {
                        if(stFermenter == "" || gv.gBlueVary[i].Controller.stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gBlueVary[i].Controller.stName);
                            }
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_BLUESINGLE; i++) {
                if(gv.gSinglesensor[i] is not null) {
                    if(gv.gSinglesensor[i].stName != "") {
                        if(stFermenter == "" || gv.gSinglesensor[i].stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gSinglesensor[i].stName);
                            }
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_FREMDSENSOREN; i++) {
                if(gv.gFremdsensor[i] is not null) {
                    if(gv.gFremdsensor[i].stName != "") {
                        if(stFermenter == "" || gv.gFremdsensor[i].stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gFremdsensor[i].stName);
                            }
                        }
                    }
                }
            }
            // CustomModbus entries are filtered by name and fermenter only, so they are listed
            // whatever Version is passed.
            var customModbus = gv.gCustomModbus
                .Where(s => !string.IsNullOrWhiteSpace(s?.Name))
                .Where(s => stFermenter == "" || s.Fermenter == stFermenter)
                .Select(s => s.Name)
                .ToList();
            // IsNullOrWhiteSpace on s?.Name also skips null entries and names that are only
            // whitespace. This skip is wider than the != "" test used by the other families, and
            // the whole gCustomModbus collection is walked, not a configured count.
            sensorList.AddRange(customModbus);

            for(int i = 0; i < gv.NO_OF_SOFTSENSOREN; i++) {
                if(gv.gSoftsensor[i] is not null) {
                    if(gv.gSoftsensor[i].stName != "") {
                        if(stFermenter == "" || gv.gSoftsensor[i].stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gSoftsensor[i].stName);
                            }
                        }
                    }
                }
            }
            // Counter boxes ignore the fermenter filter; their fermenter is set per counter
            // channel, not per box.
            for(int i = 0; i < gv.NO_OF_COUNTERS; i++) {
                // Counter boxes need only a non-empty name and a passing Version test. Their
                // channel fermenters are checked later, in ListSensorElements.
                if(gv.gCounterbox[i] is not null) {
                    if(gv.gCounterbox[i].stName != "") {
                        if(Version == null || Version.Type == ' ') {
                            sensorList.Add(gv.gCounterbox[i].stName);
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_KRYO; i++) {
                if(gv.gKryo[i] is not null) {
                    if(gv.gKryo[i].stName != "") {
                        if(stFermenter == "" || gv.gKryo[i].stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gKryo[i].stName);
                            }
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_TRACE; i++) {
                if(gv.gTrace[i] is not null) {
                    if(gv.gTrace[i].stName != "") {
                        // Trace devices that are not plain sensors (multi-sensor or multi-feed)
                        // are listed for every fermenter. Their fermenters are set per head, and
                        // ListSensorElements filters those heads.
                        if(stFermenter == "" || gv.gTrace[i].stFermenter == stFermenter || gv.gTrace[i].Tracetype != Trace.Type.Sensor) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gTrace[i].stName);
                            }
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_STIRRERS; i++) {
                if(gv.gStirrer[i] is not null) {
                    if(gv.gStirrer[i].stName != "") {
                        if(stFermenter == "" || gv.gStirrer[i].stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gStirrer[i].stName);
                            }
                        }
                    }
                }
            }
            // BACCom units are listed under their synthesized "BACCom_" + port name, for every
            // fermenter.
            for(int i = 0; i < gv.NO_OF_BACCOM; i++) {
                if(gv.gBACCom[i] is not null) {
                    // For BACCom the port name is the identity, so an empty stComPort marks an
                    // unused slot. A non-empty port gives an entry such as "BACCom_COM1", which
                    // FindSensor accepts again.
                    if(gv.gBACCom[i].stComPort != "") {
                        if(Version == null || Version.Type == ' ') {
                            sensorList.Add("BACCom_" + gv.gBACCom[i].stComPort);
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_HAMILTON; i++) {
                if(gv.gHamilton[i] is not null) {
                    if(gv.gHamilton[i].stName != "") {
                        if(stFermenter == "" || gv.gHamilton[i].stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gHamilton[i].stName);
                            }
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_REGLO; i++) {
                if(gv.gReglo[i] is not null) {
                    if(gv.gReglo[i].stName != "") {
                        // A Reglo pump has four heads, each with its own fermenter. The pump is
                        // listed once as soon as any head matches, and the break stops it being
                        // added again for the other heads.
                        for(int n = 0; n < 4; n++) {
                            // Heads are tested in order 0 to 3. With an empty filter, head 0
                            // matches at once and the loop ends at n = 0. With filter "F2" and
                            // heads on "F1","F2","F2","F3", the pump is added at n = 1 and the
                            // break stops the add at n = 2.
                            if(stFermenter == "" || gv.gReglo[i].MultiFeed[n].stFermenter == stFermenter) {
                                if(Version == null || Version.Type == ' ') {
                                    sensorList.Add(gv.gReglo[i].stName);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_SCALE; i++) {
                if(gv.gScale[i] is not null) {
                    if(gv.gScale[i].stName != "") {
                        if(stFermenter == "" || gv.gScale[i].stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gScale[i].stName);
                            }
                        }
                    }
                }
            }
            // Sierra is listed only up to NO_OF_SIERRA, and slots are tested with != null and an
            // empty Name. A Sierra stored beyond that count is still found by FindSensor and
            // GetValue, but it is never listed here.
            for(int i = 0; i < gv.NO_OF_SIERRA; i++) {
                if(gv.gSierra[i] != null) {
                    if(gv.gSierra[i].Name != "") {
                        if(stFermenter == "" || gv.gSierra[i].Fermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gSierra[i].Name);
                            }
                        }
                    }
                }
            }
            for(int i = 0; i < gv.NO_OF_VCOUNT; i++) {
                if(gv.gVCount[i] is not null) {
                    if(gv.gVCount[i].stName != "") {
                        if(stFermenter == "" || gv.gVCount[i].stFermenter == stFermenter) {
                            if(Version == null || Version.Type == ' ') {
                                sensorList.Add(gv.gVCount[i].stName);
                            }
                        }
                    }
                }
            }
            // An empty configuration or a filter that matches nothing gives a zero-length array,
            // never null.
            return sensorList.ToArray();
        }
        /// <summary>
        /// This returns the element names that GetValue accepts for the given device. A null
        /// Version is replaced by a default keyelement, so the Version.Type reads below never see
        /// null. An unknown device gives an empty array.
        /// </summary>
        public string[] ListSensorElements(string stSensor, string stFermenter = "", keyelement Version = null) {
            // Element names collected for the one device. Their order is the order of the Add
            // calls, which also decides the order a caller shows them in.
            List<string> retVal = new List<string>();
            if(Version == null) {
                Version = new keyelement();
            }
            // Each case resolves the slot with the family's own search. Cases that test index >= 0
            // add nothing when that search fails. Single, Foreign, BACCom, Stirrer, Scale and
            // Sierra list fixed names without looking the device up.
            SensortypeHw hw = FindSensor(stSensor);
            int index = -1;
            switch(hw) {
                case SensortypeHw.BlueInOne:
                    // BlueInOne is searched with the array and NO_OF_BLUEINONE. The result indexes
                    // gBlueInOne both for the key check and for GetBioGasName.
                    index = BlueInOne.SearchBlueInOne(gv.gBlueInOne, gv.NO_OF_BLUEINONE, stSensor);
                    if(index >= 0) {
                        // As in ListSensors, only BlueInOne applies the key check. With a default
                        // keyelement, the result depends on the Type that keyelement starts with.
                        if(Version == null || Version.Type == ' ' || Cryptokey.checkKey(gv.gBlueInOne[index].Data.stDecryptedKey, Version)) {
                            // The first two gas channels are named through GetBioGasName, so their
                            // names change with the configured gas. GetValue reduces them back to
                            // the channel prefix.
                            retVal.Add(GetBioGasName(index, 0));
                            // When the gas text ends in 'p', GetBioGasName returns a plain name
                            // such as "O2". GetValue accepts plain names only if they are exactly
                            // "CO2" or "O2". Any other plain gas name reaches GetValue's default
                            // and reads 0.
                            retVal.Add(GetBioGasName(index, 1));
                            // These four fixed names match the humidity, temperature and pressure
                            // cases in GetValue's BlueInOne branch word for word. Renaming one on
                            // either side breaks the read.
                            retVal.Add("Abs_Hum");
                            retVal.Add("Rel_Hum");
                            retVal.Add("Temperature");
                            retVal.Add("Pressure");
                        }
                    }
                    break;
                case SensortypeHw.BlueVary:
                    index = BlueVary.SearchBlueVary(gv, stSensor);
                    if(index >= 0) {
                        if(Version == null || Version.Type == ' ') {
                            // BlueVary channel names start with "CH0-" to "CH2-". GetValue only
                            // tests that prefix, so the gas part can be anything.
                            retVal.Add("CH0-" + gv.gBlueVary[index].Sensors[0].stGas);
                            // Only channels 0 to 2 are offered here. GetValue also answers a "CH3"
                            // prefix from Sensors[3], but that name is never produced by this
                            // method.
                            retVal.Add("CH1-" + gv.gBlueVary[index].Sensors[1].stGas);
                            retVal.Add("CH2-" + gv.gBlueVary[index].Sensors[2].stGas);
                            retVal.Add("Abs_Hum");
                            retVal.Add("Rel_Hum");
                            retVal.Add("Temperature");
                            retVal.Add("Pressure");
                        }
                    }
                    break;
                case SensortypeHw.Single:
                    if(Version == null || Version.Type == ' ') {
                        // Single sensors are not looked up, so these two names are returned for
                        // any name that FindSensor classed as Single. GetValue reads "Value" from
                        // the signal result and "Pressure" from the pressure field.
                        retVal.Add(@"Value");
                        retVal.Add(@"Pressure");
                    }
                    break;
                case SensortypeHw.Foreign:
                    if(Version == null || Version.Type == ' ') {
                        retVal.Add(@"Value");
                    }
                    break;
                case SensortypeHw.Softsensor:
                    // The same count is used here as in FindSensor, and the returned index goes
                    // straight into gSoftsensor. The loop bound is the device's iValues, not the
                    // length of Values.
                    index = Softsensor.SearchSensor(gv.gSoftsensor, gv.NO_OF_SOFTSENSOREN, stSensor);
                    // Only the first iValues entries of a soft sensor are valid, and entries with
                    // an empty name are skipped.
                    for(int i = 0; i < gv.gSoftsensor[index].iValues; i++) {
                        if(gv.gSoftsensor[index].Values[i].stName != "") {
                            // These are the names GetValue compares with Values[i].stName, so a
                            // soft sensor's element names are defined by its configured values,
                            // not by fixed strings.
                            retVal.Add(gv.gSoftsensor[index].Values[i].stName);
                        }
                    }
                    break;
                case SensortypeHw.Counter:
                    // Counters are listed only when the key type is ' ', and with a defaulted
                    // Version that depends on the keyelement default.
                    if(Version.Type == ' ') {
                        // The index is used directly to reach Counters on the found box. The
                        // element list depends on each channel's fermenter and not on the box's
                        // own.
                        index = Counterbox.SearchCounter(gv.gCounterbox, gv.NO_OF_COUNTERS, stSensor);
                        // Counter channels are numbered 1 to 12 in the element names. Each channel
                        // whose fermenter matches gives a "Value_n" and a "Counter_n" pair;
                        // GetValue subtracts one to index Counters.
                        for(int i = 1; i < 13; i++) {
                            // i runs 1 to 12 and reads Counters[i - 1], so slots 0 to 11 must
                            // exist. With filter "F1" and only channel 3 on "F1", the list is
                            // "Value_3", "Counter_3", "Temperature", "Pressure".
                            if(stFermenter == "" || gv.gCounterbox[index].Counters[i - 1].stFermenter == stFermenter) {
                                retVal.Add("Value_" + i);
                                retVal.Add("Counter_" + i);
                            }
                        }
                        // Temperature and Pressure are added for any fermenter filter. This
                        // matches GetValue, which reports both under "Global_Sensors".
                        retVal.Add("Temperature");
                        retVal.Add("Pressure");
                    }
                    break;
                case SensortypeHw.BACCom:
                    if(Version == null || Version.Type == ' ') {
                        // BACCom offers a single element, and it is the only one GetValue fills
                        // for this family.
                        retVal.Add("Pressure");
                    }
                    break;
                case SensortypeHw.Kryo:
                    index = Kryostat.SearchKryo(gv, stSensor);
                    if(index >= 0) {
                        // Kryo ignores Version, as do Softsensor, Hamilton, Reglo, BlueVCount and
                        // CustomModbus. These elements are listed even when a real key filter is
                        // passed.
                        retVal.Add("ActualValue");
                        retVal.Add("Setpoint");
                    }
                    break;
                case SensortypeHw.Trace:
                    index = Trace.SearchTrace(gv, stSensor);
                    if(index >= 0) {
                        if(Version == null || Version.Type == ' ') {
                            // For a plain Sensor trace no fermenter filter is applied here. Only
                            // ListSensors limits these devices to their own fermenter. GetValue
                            // reads the unnumbered names from head 0 and feed head 0.
                            if(gv.gTrace[index].Tracetype == Trace.Type.Sensor) {
                                retVal.Add("Glucose");
                                retVal.Add("Lactate");
                                retVal.Add("Temperature");
                                retVal.Add("Feed_Rate");
                            }
                            if(gv.gTrace[index].Tracetype == Trace.Type.Multitrace) {
                                // Each of the four trace heads is offered only for its own
                                // fermenter, or for all when stFermenter is empty. The shared
                                // Temperature and Feed_Rate elements follow the fermenter of the
                                // device itself.
                                if(gv.gTrace[index].MultiSensor[0].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Glucose1");
                                    retVal.Add("Lactate1");
                                }
                                if(gv.gTrace[index].MultiSensor[1].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Glucose2");
                                    retVal.Add("Lactate2");
                                }
                                if(gv.gTrace[index].MultiSensor[2].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Glucose3");
                                    retVal.Add("Lactate3");
                                }
                                if(gv.gTrace[index].MultiSensor[3].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Glucose4");
                                    retVal.Add("Lactate4");
                                }
                                if(gv.gTrace[index].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Temperature");
                                    retVal.Add("Feed_Rate");
                                }
                            }
                            else if(gv.gTrace[index].Tracetype == Trace.Type.Multifeed) {
                                if(gv.gTrace[index].MultiFeed[0].stFermenter == stFermenter || stFermenter == "") {
                                    // The numbered feed names are one-based while MultiFeed is
                                    // zero-based: Feed_Rate1 is MultiFeed[0] and Feed_Rate4 is
                                    // MultiFeed[3]. GetValue uses the same mapping.
                                    retVal.Add("Feed_Rate1");
                                }
                                if(gv.gTrace[index].MultiFeed[1].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Feed_Rate2");
                                }
                                if(gv.gTrace[index].MultiFeed[2].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Feed_Rate3");
                                }
                                if(gv.gTrace[index].MultiFeed[3].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Feed_Rate4");
                                }
                                // A Multifeed trace offers Temperature for the device's own
                                // fermenter, but no unnumbered Feed_Rate. Its rates are only
                                // reachable per head.
                                if(gv.gTrace[index].stFermenter == stFermenter || stFermenter == "") {
                                    retVal.Add("Temperature");
                                }
                            }
                        }
                    }
                    break;
                case SensortypeHw.Stirrer:
                    if(Version == null || Version.Type == ' ') {
                        // Stirrer names are fixed and need no lookup. Stirrate is read-only in
                        // GetValue, and Setpoint takes its writeability from the device.
                        retVal.Add("Stirrate");
                        retVal.Add("Setpoint");
                    }
                    break;
                case SensortypeHw.Hamilton:
                    index = Hamilton.FindSensor(gv, stSensor);
                    if(index >= 0) {
                        // The local reference is captured by the Where and Select lambdas. Because
                        // Values is indexed by the numeric channel value, Values needs an entry at
                        // each reported channel's number.
                        Hamilton hamilton = gv.gHamilton[index];
                        // All Hamilton channels defined in the HamChannels enum are tried. Only
                        // those the device reports through HasChannel are offered, under the name
                        // stored in Values at the channel's numeric index.
                        retVal.AddRange(((HamValue.HamChannels[])typeof(HamValue.HamChannels).GetEnumValues())
                            .Where(channel => hamilton.HasChannel(channel))
                            .Select(channel => hamilton.Values[(int)channel].stName));
                    }
                    break;
                case SensortypeHw.Reglo:
                    index = Reglo_icc.SearchReglo(gv, stSensor);
                    // All four Reglo heads are always offered, each as a setpoint and a "_real"
                    // element, whatever fermenter is filtered.
                    retVal.Add("Feed_1");
                    retVal.Add("Feed_1_real");
                    retVal.Add("Feed_2");
                    retVal.Add("Feed_2_real");
                    retVal.Add("Feed_3");
                    retVal.Add("Feed_3_real");
                    retVal.Add("Feed_4");
                    retVal.Add("Feed_4_real");
                    break;
                case SensortypeHw.Scale:
                    if(Version == null || Version.Type == ' ') {
                        retVal.Add("Value");
                    }
                    break;
                case SensortypeHw.Sierra:
                    if(Version == null || Version.Type == ' ') {
                        // The three Sierra names map to FlowValue, FullScale and SetPointRam in
                        // GetValue, and all are read-only there.
                        retVal.Add("Flow");
                        retVal.Add("Fullscale");
                        retVal.Add("Setpoint");
                    }
                    break;
                case SensortypeHw.BlueVCount:
                    index = BlueVCount.FindSensor(gv, stSensor);
                    if(index >= 0) {
                        // Listed only when BlueVCount.FindSensor finds the device. The three names
                        // match GetValue's cases, which all use the device's volume colour.
                        retVal.Add("Volume");
                        retVal.Add("Pressure");
                        retVal.Add("Temperature");
                    }
                    break;
                case SensortypeHw.CustomModbus:
                    index = CustomModbus.SearchCustom(gv, stSensor);
                    if(index >= 0) {
                        CustomModbus custom = gv.gCustomModbus[index];
                        if(custom.Channel.Count > 0) {
                            // Only channels whose ItemFunction is Value or Method are offered as
                            // readable elements.
                            var names = custom.Channel
                                .Where(s => s.ItemFunction is ItemFunction.Value or ItemFunction.Method)
                                .Select(s => s.Name)
                                .ToList();
                            retVal.AddRange(names);
                        }
                    }
                    break;
            }
            // An unknown device, a failed search or a refused key all give a zero-length array
            // rather than null.
            return retVal.ToArray();
        }
        /// <summary>
        /// This reads one element of a device into a Sensorvalue with value, limits, unit, colour,
        /// status and the writeable flag (Actor). A device that is not found gives NaN. A licence
        /// refusal gives NaN, colour "0x000000" and status "License Error". An element the device
        /// does not know usually leaves Value at 0 or at its default.
        /// </summary>
        public Sensorvalue GetValue(string stSensor, string Element = "") {
            // Only Name and Element are preset. Every other field keeps its Sensorvalue default
            // until a case sets it, so a path that sets nothing, such as an unknown device name,
            // returns those defaults.
            Sensorvalue erg = new Sensorvalue {
                Name = stSensor,
                Element = Element
            };
            // A name that FindSensor does not know gives none, which matches no case. The result
            // then carries only Name and Element through the status and infinity checks.
            SensortypeHw hw = FindSensor(stSensor);

            switch(hw) {
                case SensortypeHw.BlueInOne:
                    // A local declared in one switch section is in scope for the whole switch
                    // block, so the BlueVary case reuses this index without declaring it again.
                    int index = BlueInOne.SearchBlueInOne(gv.gBlueInOne, gv.NO_OF_BLUEINONE, stSensor);
                    if(index >= 0) {
                        erg.Actor = false;
                        erg.Fermenter = gv.gBlueInOne[index].Preferences.stFermenter;
                        erg.Type = gv.gBlueInOne[index].Preferences.Sensortype;
                        // The status combines the communication state and the interpreted sensor
                        // state into text of the form "Com: X; Sensor: Y". Only a licence refusal
                        // replaces it.
                        erg.Status = "Com: " + gv.gBlueInOne[index].Preferences.ModState.ToString();
                        erg.Status += "; Sensor: " + BlueHelper.StateInterpreter(gv.gBlueInOne[index].Data.iState);
                        erg.Type = gv.gBlueInOne[index].Preferences.Sensortype;
                        // The serial shown for BlueInOne is the numeric sensor ID as text. Other
                        // families use a string serial or a combined form.
                        erg.Serial = gv.gBlueInOne[index].Data.iSensorID.ToString();
                        bool blService;
                        // Item2 of the licence result is the flag used here to decide whether the
                        // value may be shown.
                        blService = License.CheckSensorLicense(gv.gBlueInOne[index].Preferences.stFermenter, gv.gBlueInOne[index].Preferences.Sensortype, gv, gv.gBlueInOne[index].Preferences.stName).Item2;
                        if(!blService) {
                            erg.Value = double.NaN;
                            erg.Maximum = 0;
                            erg.Minimum = 0;
                            erg.Unit = "Vol %";
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                            // This break leaves the whole BlueInOne case, not only the if. The
                            // status check and the infinity check after the switch still run.
                            break;
                        }
                        // Channel names produced by GetBioGasName carry the gas after the prefix
                        // (for example "CH0-CO2"). Cutting them back to "CH0-" or "CH1-" lets one
                        // case serve every gas name. Plain "CO2" and "O2" are still accepted as
                        // well.
                        if(Element.Contains("CH0-")) {
                            Element = "CH0-";
                        }
                        // The two prefix tests run in sequence, so an element containing both
                        // "CH0-" and "CH1-" ends as "CH1-" and reads channel 1.
                        if(Element.Contains("CH1-")) {
                            Element = "CH1-";
                        }
                        switch(Element) {
                            case "CO2":
                            case "CH0-":
                                // Value, limits and colour all come from the same BlueChannel
                                // slot, so the display range follows that channel's configured
                                // analog limits rather than a fixed range.
                                erg.Value = gv.gBlueInOne[index].Data.BlueChannel[0].flSignalResult;
                                erg.Maximum = gv.gBlueInOne[index].Data.BlueChannel[0].flAnalogUpperLimit;
                                erg.Minimum = gv.gBlueInOne[index].Data.BlueChannel[0].flAnalogLowerLimit;
                                erg.Unit = "Vol %";
                                erg.Color = gv.gBlueInOne[index].Data.BlueChannel[0].stColor;
                                break;
                            case "O2":
                            case "CH1-":
                                erg.Value = gv.gBlueInOne[index].Data.BlueChannel[1].flSignalResult;
                                erg.Maximum = gv.gBlueInOne[index].Data.BlueChannel[1].flAnalogUpperLimit;
                                erg.Minimum = gv.gBlueInOne[index].Data.BlueChannel[1].flAnalogLowerLimit;
                                erg.Unit = "Vol %";
                                erg.Color = gv.gBlueInOne[index].Data.BlueChannel[1].stColor;
                                break;
                            case "Abs_Hum":
                                erg.Value = gv.gBlueInOne[index].Data.flHumidityAbs;
                                erg.Maximum = 100;
                                erg.Minimum = 0;
                                // Absolute humidity is reported as "Vol %" with a fixed range of 0
                                // to 100, and relative humidity as "%". The pressure range is
                                // fixed at 0 to 5 bar, and the temperature range at 0 to 100 °C.
                                erg.Unit = "Vol %";
                                erg.Color = gv.gBlueInOne[index].Data.stColHumAbs;
                                break;
                            case "Rel_Hum":
                                erg.Value = gv.gBlueInOne[index].Data.flHumidityRel;
                                erg.Maximum = 100;
                                erg.Minimum = 0;
                                erg.Unit = "%";
                                erg.Color = gv.gBlueInOne[index].Data.stColHumRel;
                                break;
                            case "Pressure":
                                erg.Value = gv.gBlueInOne[index].Data.flPressure;
                                erg.Maximum = 5;
                                erg.Minimum = 0;
                                erg.Unit = "bar";
                                erg.Color = gv.gBlueInOne[index].Data.stColPressure;
                                break;
                            case "Temperature":
                                erg.Value = gv.gBlueInOne[index].Data.flTemperature;
                                erg.Maximum = 100;
                                erg.Minimum = 0;
                                erg.Unit = "°C";
                                erg.Color = gv.gBlueInOne[index].Data.stColTemperature;
                                break;
                            default:
                                // Any other element gives 0 and keeps the device status. NaN is
                                // kept for a device that is not found or a licence refusal.
                                erg.Value = 0;
                                break;
                        }
                    }
                    else {
                        // The search came back negative, so only Value is set. The status stays at
                        // its default and is not marked as an error.
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.BlueVary:
                    index = BlueVary.SearchBlueVary(gv, stSensor);
                    if(index >= 0) {
                        erg.Actor = false;
                        BlueVaryController controller = gv.gBlueVary[index].Controller;
                        erg.Fermenter = controller.stFermenter;
                        erg.Type = controller.Sensortype;
                        // The status starts with the controller state, and the interface state of
                        // the active bus is appended. For RTU it looks like "Sensor: X RTU: Y".
                        erg.Status = "Sensor: " + controller.State.ToString();
                        // Only the status of the interface actually in use is added to the sensor
                        // state.
                        if(controller.Interfacetype == BlueVaryInterface.ModbusRTU) {
                            erg.Status += " RTU: " + controller.RTUModState.ToString();
                        }
                        if(controller.Interfacetype == BlueVaryInterface.ModbusTCP) {
                            erg.Status += " TCP: " + controller.TCPModState.ToString();
                        }
                        erg.Type = controller.Sensortype;
                        // The serial combines ID and serial text. iID 5 with stSerial "AB" gives
                        // "5 - AB".
                        erg.Serial = string.Format("{0} - {1}", controller.iID, controller.stSerial);
                        bool blService;
                        // The licence is checked against the controller's fermenter and sensor
                        // type. This one check covers all channel and environment elements of the
                        // device.
                        blService = License.CheckSensorLicense(controller.stFermenter, controller.Sensortype, gv, controller.stName).Item2;
                        if(!blService) {
                            erg.Value = double.NaN;
                            erg.Maximum = 0;
                            erg.Minimum = 0;
                            erg.Unit = "Vol %";
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                            break;
                        }
                        // The gas text after the channel prefix is ignored; "CH0-O2" and
                        // "CH0-anything" both read channel 0. BlueVary channel values report
                        // Maximum and Minimum as 0.
                        if(Element.StartsWith("CH0")) {
                            erg.Value = gv.gBlueVary[index].Sensors[0].flSignalResult;
                            erg.Maximum = 0;
                            erg.Minimum = 0;
                            erg.Unit = "Vol %";
                            erg.Color = gv.gBlueVary[index].Sensors[0].stColValue;
                        }
                        else if(Element.StartsWith("CH1")) {
                            erg.Value = gv.gBlueVary[index].Sensors[1].flSignalResult;
                            erg.Maximum = 0;
                            erg.Minimum = 0;
                            erg.Unit = "Vol %";
                            erg.Color = gv.gBlueVary[index].Sensors[1].stColValue;
                        }
                        else if(Element.StartsWith("CH2")) {
                            erg.Value = gv.gBlueVary[index].Sensors[2].flSignalResult;
                            erg.Maximum = 0;
                            erg.Minimum = 0;
                            erg.Unit = "Vol %";
                            erg.Color = gv.gBlueVary[index].Sensors[2].stColValue;
                        }
                        else if(Element.StartsWith("CH3")) {
                            // Reading "CH3" needs Sensors to hold at least four entries.
                            // ListSensorElements never offers this name.
                            erg.Value = gv.gBlueVary[index].Sensors[3].flSignalResult;
                            erg.Maximum = 0;
                            erg.Minimum = 0;
                            erg.Unit = "Vol %";
                            erg.Color = gv.gBlueVary[index].Sensors[3].stColValue;
                        }
                        else {
                            // The environment elements use the same fixed ranges and units as
                            // BlueInOne, so the two families display them alike.
                            switch(Element) {
                                case "Abs_Hum":
                                    erg.Value = controller.flHumidityAbs;
                                    erg.Maximum = 100;
                                    erg.Minimum = 0;
                                    erg.Unit = "Vol %";
                                    erg.Color = controller.stColorAbsHum;
                                    break;
                                case "Rel_Hum":
                                    erg.Value = controller.flHumidityRel;
                                    erg.Maximum = 100;
                                    erg.Minimum = 0;
                                    erg.Unit = "%";
                                    erg.Color = controller.stColorRelHum;
                                    break;
                                case "Pressure":
                                    erg.Value = controller.flPressure;
                                    erg.Maximum = 5;
                                    erg.Minimum = 0;
                                    erg.Unit = "bar";
                                    erg.Color = controller.stColorPressure;
                                    break;
                                case "Temperature":
                                    erg.Value = controller.flTemperature;
                                    erg.Maximum = 100;
                                    erg.Minimum = 0;
                                    erg.Unit = "°C";
                                    erg.Color = controller.stColorTemperature;
                                    break;
                                default:
                                    erg.Value = 0;
                                    break;
                            }
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Trace:
                    // The search result is checked, and each element case then takes its head
                    // index from the element name, not from a search.
                    var traceIndex = Trace.SearchTrace(gv, stSensor);
                    if(traceIndex >= 0) {
                        // These values for the whole device are set first. Each element case below
                        // then overrides the type and, for the per-head elements, the fermenter.
                        erg.Type = gv.gTrace[traceIndex].Sensortype;
                        erg.Maximum = gv.gTrace[traceIndex].flMaximum;
                        erg.Minimum = gv.gTrace[traceIndex].flMinimum;
                        // Status1 is the only status read for Trace. Each element case keeps it
                        // unless the licence check replaces it with "License Error".
                        erg.Status = gv.gTrace[traceIndex].Status1.ToString();
                        erg.Fermenter = gv.gTrace[traceIndex].stFermenter;
                        bool blService;
                        // Glucose and Lactate without a number are the same as head 1. The licence
                        // is checked against the fermenter of the head that is read, not against
                        // the fermenter of the device.
                        switch(Element) {
                            case "Glucose":
                            case "Glucose1":
                                erg.Type = Sensortype.Glucose;
                                erg.Unit = "g/l";
                                erg.Actor = false;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiSensor[0].stFermenter;
                                // The licence uses the device's Sensortype while erg.Type shows
                                // Glucose. Licensing is therefore per device type and per head
                                // fermenter, not per measured substance.
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiSensor[0].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].MultiSensor[0].flGlucose;
                                    erg.Color = gv.gTrace[traceIndex].stColGlucose1;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Lactate":
                            case "Lactate1":
                                erg.Unit = "g/l";
                                erg.Actor = false;
                                erg.Type = Sensortype.Lactate;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiSensor[0].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiSensor[0].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].MultiSensor[0].flLactate;
                                    erg.Color = gv.gTrace[traceIndex].stColLactate1;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Glucose2":
                                erg.Unit = "g/l";
                                erg.Actor = false;
                                erg.Type = Sensortype.Glucose;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiSensor[1].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiSensor[1].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].MultiSensor[1].flGlucose;
                                    erg.Color = gv.gTrace[traceIndex].stColGlucose2;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Lactate2":
                                erg.Unit = "g/l";
                                erg.Actor = false;
                                erg.Type = Sensortype.Lactate;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiSensor[1].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiSensor[1].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].MultiSensor[1].flLactate;
                                    erg.Color = gv.gTrace[traceIndex].stColLactate2;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Glucose3":
                                erg.Unit = "g/l";
                                erg.Actor = false;
                                erg.Type = Sensortype.Glucose;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiSensor[2].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiSensor[2].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].MultiSensor[2].flGlucose;
                                    erg.Color = gv.gTrace[traceIndex].stColGlucose3;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Lactate3":
                                erg.Unit = "g/l";
                                erg.Actor = false;
                                erg.Type = Sensortype.Lactate;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiSensor[2].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiSensor[2].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].MultiSensor[2].flLactate;
                                    erg.Color = gv.gTrace[traceIndex].stColLactate3;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Glucose4":
                                erg.Unit = "g/l";
                                erg.Actor = false;
                                erg.Type = Sensortype.Glucose;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiSensor[3].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiSensor[3].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].MultiSensor[3].flGlucose;
                                    erg.Color = gv.gTrace[traceIndex].stColGlucose4;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Lactate4":
                                erg.Unit = "g/l";
                                erg.Actor = false;
                                erg.Type = Sensortype.Lactate;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiSensor[3].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiSensor[3].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].MultiSensor[3].flLactate;
                                    erg.Color = gv.gTrace[traceIndex].stColLactate4;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            // Temperature is licensed against the device's own fermenter and typed
                            // as Additional. It is shared by all heads.
                            case "Temperature":
                                erg.Unit = "°C";
                                erg.Actor = false;
                                erg.Type = Sensortype.Additional;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Value = gv.gTrace[traceIndex].flTemperature;
                                    erg.Color = gv.gTrace[traceIndex].stColTemperature;
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_Rate":
                                erg.Unit = "";
                                erg.Actor = false;
                                erg.Type = Sensortype.Pump;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    erg.Color = gv.gTrace[traceIndex].stColFeedRate;
                                    // The single-feed rate comes from feed head 0. It counts as
                                    // writeable and gives a value only while that head is enabled;
                                    // otherwise the value is 0.
                                    if(gv.gTrace[traceIndex].MultiFeed[0].bFeedEnable) {
                                        erg.Actor = true;
                                        erg.Value = gv.gTrace[traceIndex].MultiFeed[0].flFeed;
                                    }
                                    else {
                                        erg.Value = 0;
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            // A disabled or unlicensed feed head reports the fermenter "unused",
                            // so it is not tied to any fermenter.
                            case "Feed_Rate1":
                                // This case does not preset the fermenter. The value set at the
                                // top of the branch (the device's) stays until the enable test
                                // replaces it with the head's fermenter or "unused".
                                erg.Unit = "";
                                erg.Actor = false;
                                erg.Type = Sensortype.Pump;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiFeed[0].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    // A disabled head gives 0, not NaN, and no writeable flag. A
                                    // caller can only tell disabled from idle through the
                                    // fermenter "unused".
                                    if(gv.gTrace[traceIndex].MultiFeed[0].bFeedEnable) {
                                        erg.Actor = true;
                                        erg.Value = gv.gTrace[traceIndex].MultiFeed[0].flFeed;
                                        erg.Fermenter = gv.gTrace[traceIndex].MultiFeed[0].stFermenter;
                                    }
                                    else {
                                        erg.Value = 0;
                                        erg.Fermenter = "unused";
                                    }
                                    erg.Color = gv.gTrace[traceIndex].stColFeedRate1;
                                }
                                else {
                                    erg.Fermenter = "unused";
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_Rate2":
                                erg.Unit = "";
                                erg.Actor = false;
                                erg.Type = Sensortype.Pump;
                                // The fermenter set here is replaced in every branch below, by the
                                // head's own when it is enabled or by "unused" otherwise.
                                erg.Fermenter = gv.gTrace[traceIndex].MultiFeed[1].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiFeed[1].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    if(gv.gTrace[traceIndex].MultiFeed[1].bFeedEnable) {
                                        erg.Actor = true;
                                        erg.Value = gv.gTrace[traceIndex].MultiFeed[1].flFeed;
                                        erg.Fermenter = gv.gTrace[traceIndex].MultiFeed[1].stFermenter;
                                    }
                                    else {
                                        erg.Value = 0;
                                        erg.Fermenter = "unused";
                                    }
                                    erg.Color = gv.gTrace[traceIndex].stColFeedRate2;
                                }
                                else {
                                    erg.Fermenter = "unused";
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_Rate3":
                                erg.Unit = "";
                                erg.Actor = false;
                                erg.Type = Sensortype.Pump;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiFeed[3].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiFeed[2].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    if(gv.gTrace[traceIndex].MultiFeed[2].bFeedEnable) {
                                        erg.Actor = true;
                                        erg.Value = gv.gTrace[traceIndex].MultiFeed[2].flFeed;
                                        erg.Fermenter = gv.gTrace[traceIndex].MultiFeed[2].stFermenter;
                                    }
                                    else {
                                        erg.Value = 0;
                                        erg.Fermenter = "unused";
                                    }
                                    erg.Color = gv.gTrace[traceIndex].stColFeedRate2;
                                }
                                else {
                                    erg.Fermenter = "unused";
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_Rate4":
                                erg.Unit = "";
                                erg.Actor = false;
                                erg.Type = Sensortype.Pump;
                                erg.Fermenter = gv.gTrace[traceIndex].MultiFeed[3].stFermenter;
                                blService = License.CheckSensorLicense(gv.gTrace[traceIndex].MultiFeed[3].stFermenter, gv.gTrace[traceIndex].Sensortype, gv, gv.gTrace[traceIndex].stName).Item2;
                                if(blService) {
                                    if(gv.gTrace[traceIndex].MultiFeed[3].bFeedEnable) {
                                        erg.Actor = true;
                                        erg.Value = gv.gTrace[traceIndex].MultiFeed[3].flFeed;
                                        erg.Fermenter = gv.gTrace[traceIndex].MultiFeed[3].stFermenter;
                                    }
                                    else {
                                        erg.Value = 0;
                                        erg.Fermenter = "unused";
                                    }
                                    erg.Color = gv.gTrace[traceIndex].stColFeedRate3;
                                }
                                else {
                                    erg.Fermenter = "unused";
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            // An unknown trace element gives 0. Type, limits and fermenter keep
                            // the device-wide values set before the switch.
                            default:
                                erg.Value = 0;
                                break;
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Stirrer:
                    // Stirrer fields, range and state are set before the licence test, so a
                    // refused result still shows the device's fermenter, serial and limits.
                    int stirrerIndex = Stirrer.FindStirrer(gv, stSensor);
                    if(stirrerIndex >= 0) {
                        erg.Fermenter = gv.gStirrer[stirrerIndex].stFermenter;
                        erg.Type = gv.gStirrer[stirrerIndex].Sensortype;
                        erg.Maximum = gv.gStirrer[stirrerIndex].flMaximum;
                        erg.Minimum = gv.gStirrer[stirrerIndex].flMinimum;
                        erg.Serial = gv.gStirrer[stirrerIndex].stSerial;
                        erg.Status = gv.gStirrer[stirrerIndex].State.ToString();
                        bool blService;
                        blService = License.CheckSensorLicense(gv.gStirrer[stirrerIndex].stFermenter, gv.gStirrer[stirrerIndex].Sensortype, gv, gv.gStirrer[stirrerIndex].stName).Item2;
                        if(blService) {
                            // The stirrer setpoint is writeable only when the device allows
                            // writing. The actual speed is always read-only.
                            switch(Element) {
                                case "Stirrate":
                                    erg.Actor = false;
                                    erg.Type = Sensortype.Stirrer;
                                    // iActualSpeed is an integer count. Assigning it to the double
                                    // Value widens it without loss.
                                    erg.Value = gv.gStirrer[stirrerIndex].iActualSpeed;
                                    erg.Color = gv.gStirrer[stirrerIndex].stColStirrate;
                                    erg.Unit = "rpm";
                                    break;
                                case "Setpoint":
                                    erg.Actor = gv.gStirrer[stirrerIndex].bWriteable;
                                    erg.Type = Sensortype.Stirrer;
                                    erg.Value = gv.gStirrer[stirrerIndex].flSetpointOut;
                                    erg.Color = gv.gStirrer[stirrerIndex].stColSetpoint;
                                    erg.Unit = "rpm";
                                    break;
                                default:
                                    erg.Value = 0;
                                    break;
                            }
                        }
                        else {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Scale:
                    // The found scale is held in a local, so every field below is read from the
                    // same object.
                    int scaleIndex = Scale.FindScale(gv, stSensor);
                    if(scaleIndex >= 0) {
                        var scale = gv.gScale[scaleIndex];
                        erg.Fermenter = scale.stFermenter;
                        erg.Type = scale.Sensortype;
                        erg.Maximum = scale.flMaximum;
                        erg.Minimum = scale.flMinimum;
                        erg.Serial = scale.stSerial;
                        erg.Status = scale.State.ToString();
                        bool blService = License.CheckSensorLicense(scale.stFermenter, scale.Sensortype, gv, scale.stName).Item2;
                        if(blService) {
                            // A scale has a single element, "Value"; its unit comes from the
                            // device configuration.
                            if(Element == "Value") {
                                erg.Actor = false;
                                erg.Value = scale.flActualResult;
                                erg.Color = scale.stColValue;
                                // The scale's unit comes only from stUnit, and only when the
                                // element is "Value" and the licence passes. Any other element
                                // leaves Unit at its default.
                                erg.Unit = scale.stUnit;
                            }
                            else {
                                erg.Value = 0;
                            }
                        }
                        else {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Sierra:
                    int sierraIndex = Sierra.FindSierra(gv, stSensor);
                    if(sierraIndex >= 0) {
                        erg.Fermenter = gv.gSierra[sierraIndex].Fermenter;
                        erg.Type = gv.gSierra[sierraIndex].SensorType;
                        erg.Maximum = gv.gSierra[sierraIndex].MaxValue;
                        erg.Minimum = gv.gSierra[sierraIndex].MinValue;
                        erg.Serial = gv.gSierra[sierraIndex].SerialNumber;
                        erg.Status = gv.gSierra[sierraIndex].SensorState.ToString();
                        // Unit is set before the licence test, so it stays on a refused result,
                        // unlike most families, which set the unit inside the element cases.
                        erg.Unit = gv.gSierra[sierraIndex].Unit;
                        bool blService = License.CheckSensorLicense(gv.gSierra[sierraIndex].Fermenter, gv.gSierra[sierraIndex].SensorType, gv, gv.gSierra[sierraIndex].Name).Item2;
                        if(blService) {
                            // All three Sierra elements share one colour and the unit of the
                            // device, and all are reported read-only.
                            switch(Element) {
                                case "Flow":
                                    erg.Actor = false;
                                    erg.Value = gv.gSierra[sierraIndex].FlowValue;
                                    erg.Color = gv.gSierra[sierraIndex].ColorValue;
                                    break;
                                case "Fullscale":
                                    erg.Actor = false;
                                    erg.Value = gv.gSierra[sierraIndex].FullScale;
                                    erg.Color = gv.gSierra[sierraIndex].ColorValue;
                                    break;
                                case "Setpoint":
                                    erg.Actor = false;
                                    erg.Value = gv.gSierra[sierraIndex].SetPointRam;
                                    erg.Color = gv.gSierra[sierraIndex].ColorValue;
                                    break;
                                default:
                                    erg.Value = 0;
                                    break;
                            }
                        }
                        else {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Single:
                    // Searched with NO_OF_BLUESINGLE, the same count FindSensor used, so a name
                    // found there is searched over the same slots here.
                    var singleIndex = SingleSensor.SearchEinzelSensor(gv.gSinglesensor, gv.NO_OF_BLUESINGLE, stSensor);
                    if(singleIndex >= 0) {
                        erg.Actor = false;
                        erg.Fermenter = gv.gSinglesensor[singleIndex].stFermenter;
                        erg.Type = gv.gSinglesensor[singleIndex].Sensortype;
                        erg.Maximum = gv.gSinglesensor[singleIndex].flMaximum;
                        erg.Minimum = gv.gSinglesensor[singleIndex].flMinimum;
                        erg.Serial = gv.gSinglesensor[singleIndex].iSensorID.ToString();
                        erg.Status = gv.gSinglesensor[singleIndex].State.ToString();
                        erg.Type = gv.gSinglesensor[singleIndex].Sensortype;
                        bool blService;
                        blService = License.CheckSensorLicense(gv.gSinglesensor[singleIndex].stFermenter, gv.gSinglesensor[singleIndex].Sensortype, gv, gv.gSinglesensor[singleIndex].stName).Item2;
                        // Each element case below replaces the limits preset from flMinimum and
                        // flMaximum. The switch has no default, so any other element keeps those
                        // limits and the default Value.
                        if(blService) {
                            // A single sensor's pressure has a fixed range of 0 to 2 bar. "Value"
                            // takes its range from the analog limits configured for the sensor.
                            switch(Element) {
                                case "Pressure":
                                    erg.Value = gv.gSinglesensor[singleIndex].flPressure;
                                    erg.Color = gv.gSinglesensor[singleIndex].stColPressure;
                                    erg.Unit = "bar";
                                    erg.Minimum = 0;
                                    erg.Maximum = 2;
                                    break;
                                case "Value":
                                    erg.Value = gv.gSinglesensor[singleIndex].flSignalResult;
                                    erg.Minimum = gv.gSinglesensor[singleIndex].flAnalogLowerLimit;
                                    erg.Maximum = gv.gSinglesensor[singleIndex].flAnalogUpperLimit;
                                    erg.Color = gv.gSinglesensor[singleIndex].stColValue;
                                    erg.Unit = "Vol. %";
                                    break;
                            }
                        }
                        else {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                // FindSensor never returns Fixed, so this case only covers the enum member.
                case SensortypeHw.Fixed:
                    erg.Value = double.NaN;
                    break;
                case SensortypeHw.Foreign:
                    int foreignIndex = Fremdsensor.SearchSensor(gv.gFremdsensor, gv.NO_OF_FREMDSENSOREN, stSensor);
                    if(foreignIndex >= 0) {
                        erg.Fermenter = gv.gFremdsensor[foreignIndex].stFermenter;
                        erg.Type = gv.gFremdsensor[foreignIndex].Sensortype;
                        erg.Unit = gv.gFremdsensor[foreignIndex].stUnit;
                        erg.Maximum = gv.gFremdsensor[foreignIndex].flMaximum;
                        erg.Minimum = gv.gFremdsensor[foreignIndex].flMinimum;
                        erg.Color = gv.gFremdsensor[foreignIndex].stColValue;
                        erg.Serial = gv.gFremdsensor[foreignIndex].stID;
                        // Writeability and colour are set before the licence test, so they stay on
                        // a refused result. The colour is then replaced by the refusal colour.
                        erg.Actor = gv.gFremdsensor[foreignIndex].bWriteable;
                        erg.Type = gv.gFremdsensor[foreignIndex].Sensortype;
                        bool blService;
                        blService = License.CheckSensorLicense(gv.gFremdsensor[foreignIndex].stFermenter, gv.gFremdsensor[foreignIndex].Sensortype, gv, gv.gFremdsensor[foreignIndex].stName).Item2;
                        if(blService) {
                            // The sensor state is taken only when the licence passes; otherwise
                            // the status stays "License Error".
                            erg.Value = gv.gFremdsensor[foreignIndex].dfErg;
                            erg.Status = gv.gFremdsensor[foreignIndex].Sensorstate.ToString();
                        }
                        else {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.CustomModbus:
                    int customIndex = CustomModbus.SearchCustom(gv, stSensor);
                    // When the custom device is not found there is no NaN branch, so Value keeps
                    // its default. No licence check is made for custom Modbus devices in this
                    // method.
                    if(customIndex >= 0) {
                        CustomModbus custom = gv.gCustomModbus[customIndex];
                        erg.Fermenter = custom.Fermenter;
                        // The TCP state is only added to the status for Modbus TCP devices. The
                        // channel-level status below may replace it.
                        if(custom.InterfaceType == Fremdsensor.ForeignType.ModbusTCP) {
                            // Whatever Status held from construction is prefixed here. With a null
                            // or empty start the text is "TCP: " followed by the state.
                            erg.Status += string.Format("TCP: {0}", custom.ModbusTCPState);
                        }
                        erg.Type = custom.SensorType;
                        // Channels are matched on Name alone, case-sensitive. With duplicate names
                        // the first channel in the list wins.
                        CustomModbusChannel channel = custom.Channel.FirstOrDefault(c => c.Name == Element);
                        if(channel != null) {
                            // Modbus write functions are ordered from WriteSingle onward in
                            // ModbusFunction, so this comparison marks a channel writeable only
                            // when its function writes.
                            erg.Actor = channel.ModbusFunction >= ModbusFunction.WriteSingle;
                            erg.Maximum = channel.MaxValue;
                            erg.Minimum = channel.MinValue;
                            erg.Value = channel.ResultValue;
                            erg.Color = channel.ColorValue;
                            erg.Unit = channel.Unit;
                            // A device-level error takes priority over the RTU result of the
                            // single channel.
                            if(custom.Sensorstate != Fremdsensor.State.OK) {
                                erg.Status = custom.Sensorstate.ToString();
                            }
                            else {
                                // A channel in SUCCESS gets "SUCCESS" from TranslateSensorStates.
                                // That equals Result.SUCCESS.ToString(), so the check after the
                                // switch turns it into "OK".
                                erg.Status = TranslateSensorStates(channel.ModbusRTUState);
                            }
                        }
                        else {
                            erg.Actor = false;
                            erg.Maximum = 0;
                            erg.Minimum = 0;
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Unit = "";
                            erg.Status = Result.SUCCESS.ToString();
                        }
                    }
                    break;
                case SensortypeHw.BACCom:
                    // The BACCom name is built from the fixed prefix "BACCom_" plus the COM port,
                    // so removing that prefix gives back the port that FindBACCom searches by. For
                    // example, "BACCom_COM3" becomes "COM3". A name shorter than the prefix would
                    // make Remove throw, but FindSensor only returns BACCom for names that start
                    // with it.
                    string stCom = stSensor.Remove(0, "BACCom_".Length);
                    // FindBACCom searches by port, with the array and NO_OF_BACCOM. This matches
                    // the loop in FindSensor that built the name from the same port.
                    int BACComIndex = BACCom.FindBACCom(gv.gBACCom, gv.NO_OF_BACCOM, stCom);
                    if(BACComIndex >= 0) {
                        erg.Actor = false;
                        // BACCom pressure belongs to no fermenter and is reported under
                        // "Global_Sensors" with a fixed range of 0 to 2 bar. Elements other than
                        // "Pressure" leave the value at its default.
                        erg.Fermenter = "Global_Sensors";
                        if(Element == "Pressure") {
                            erg.Minimum = 0;
                            erg.Unit = "bar";
                            erg.Maximum = 2;
                            erg.Type = Sensortype.Pressure;
                            erg.Value = gv.gBACCom[BACComIndex].dfPressure;
                            erg.Color = gv.gBACCom[BACComIndex].stColPressure;

                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Kryo:
                    var index0 = Kryostat.SearchKryo(gv, stSensor);
                    if(index0 >= 0) {
                        erg.Fermenter = gv.gKryo[index0].stFermenter;
                        erg.Type = gv.gKryo[index0].Sensortype;
                        erg.Unit = gv.gKryo[index0].stUnit;
                        erg.Maximum = gv.gKryo[index0].flMaximum;
                        erg.Minimum = gv.gKryo[index0].flMinimum;
                        bool blService;
                        blService = License.CheckSensorLicense(gv.gKryo[index0].stFermenter, gv.gKryo[index0].Sensortype, gv, gv.gKryo[index0].stName).Item2;
                        if(blService) {
                            // No default: any other element keeps the default Value and no Status,
                            // while fermenter, type, unit and range keep the device values set
                            // above.
                            switch(Element) {
                                case "ActualValue":
                                    erg.Actor = false;
                                    erg.Type = Sensortype.Thermostat;
                                    erg.Value = gv.gKryo[index0].dfActualTemperature;
                                    erg.Color = gv.gKryo[index0].stColValue;
                                    erg.Status = gv.gKryo[index0].Status.ToString();
                                    erg.Unit = "°C";
                                    break;
                                case "Setpoint":
                                    erg.Actor = gv.gKryo[index0].bWriteable;
                                    erg.Type = Sensortype.Thermostat;
                                    erg.Value = gv.gKryo[index0].dfSetpoint;
                                    erg.Color = gv.gKryo[index0].stColSetpoint;
                                    erg.Status = gv.gKryo[index0].Status.ToString();
                                    erg.Unit = "°C";
                                    break;
                            }
                        }
                        else {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Hamilton:
                    // A failed search gives NaN only, like the other families. A found device gets
                    // its header fields before the licence test.
                    int hamIndex = Hamilton.FindSensor(gv, stSensor);
                    if(hamIndex < 0) {
                        erg.Value = double.NaN;
                    }
                    else {
                        var hamilton = gv.gHamilton[hamIndex];
                        erg.Fermenter = hamilton.stFermenter;
                        erg.Type = hamilton.Sensortype;
                        erg.Serial = hamilton.stSensorID;
                        erg.Element = Element;
                        erg.Actor = false;
                        bool blService = License.CheckSensorLicense(hamilton.stFermenter, hamilton.Sensortype, gv, hamilton.stName).Item2;
                        if(!blService) {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                            // This break leaves the Hamilton case, so a refused device skips the
                            // value lookup. The status and infinity checks after the switch still
                            // run.
                            break;
                        }
                        // Values are matched on the display names that ListSensorElements took
                        // from the same Values. If none matches, the licence-checked header fields
                        // stay and Value keeps its default.
                        var valueRoot = hamilton.Values.FirstOrDefault(v => v.stName == Element);
                        if(valueRoot is not null) {
                            erg.Maximum = valueRoot.dfmax;
                            erg.Minimum = valueRoot.dfmin;
                            erg.Value = valueRoot.dfErg;
                            erg.Color = valueRoot.stColValue;
                            // Unit and state codes are looked up in the HamValue tables. If the
                            // lookup throws (for example, a code missing from the table), the raw
                            // number is shown instead.
                            try {
                                erg.Unit = HamValue.HamUnits[valueRoot.wUnit];
                            }
                            catch {
                                erg.Unit = valueRoot.wUnit.ToString();
                            }
                            try {
                                erg.Status = HamValue.HamStates[valueRoot.wState];
                            }
                            catch {
                                erg.Status = valueRoot.wState.ToString();
                            }
                        }
                    }
                    break;
                case SensortypeHw.BlueVCount:
                    // The search result is checked, and the three elements all read from the one
                    // found device.
                    int vCountIndex = BlueVCount.FindSensor(gv, stSensor);
                    if(vCountIndex >= 0) {
                        erg.Fermenter = gv.gVCount[vCountIndex].stFermenter;
                        erg.Type = gv.gVCount[vCountIndex].Sensortype;
                        erg.Serial = gv.gVCount[vCountIndex].iID.ToString();
                        erg.Element = Element;
                        erg.Actor = false;
                        bool blService;
                        blService = License.CheckSensorLicense(gv.gVCount[vCountIndex].stFermenter, gv.gVCount[vCountIndex].Sensortype, gv, gv.gVCount[vCountIndex].stName).Item2;
                        // The BlueVCount status and range are only filled in when the licence
                        // passes. Volume, temperature and pressure all use the volume colour.
                        if(blService) {
                            erg.Status = gv.gVCount[vCountIndex].ModbusRTUState.ToString();
                            erg.Maximum = gv.gVCount[vCountIndex].dfmax;
                            erg.Minimum = gv.gVCount[vCountIndex].dfmin;
                            switch(Element) {
                                case "Volume":
                                    erg.Value = gv.gVCount[vCountIndex].flVolume;
                                    erg.Color = gv.gVCount[vCountIndex].stColVolume;
                                    erg.Unit = "ml";
                                    break;
                                case "Temperature":
                                    erg.Value = gv.gVCount[vCountIndex].flTemperature;
                                    erg.Color = gv.gVCount[vCountIndex].stColVolume;
                                    erg.Unit = "°C";
                                    break;
                                case "Pressure":
                                    erg.Value = gv.gVCount[vCountIndex].flPressure;
                                    erg.Color = gv.gVCount[vCountIndex].stColVolume;
                                    erg.Unit = "bar";
                                    break;
                            }
                        }
                        else {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Reglo:
                    int regloIndex = Reglo_icc.SearchReglo(gv, stSensor);
                    if(regloIndex >= 0) {
                        erg.Type = gv.gReglo[regloIndex].Sensortype;
                        erg.Serial = "-";
                        erg.Element = Element;
                        erg.Status = gv.gReglo[regloIndex].Mainstate.ToString();
                        // Each Reglo head is licensed, writeable and assigned to a fermenter on
                        // its own; the range is shared by the pump. "Feed_n" reads the setpoint,
                        // and "Feed_n_real" reads Setpoint_real.
                        switch(Element) {
                            // Each case checks the licence of its own head, and only then sets the
                            // fermenter and writeability. The switch has no default, so an unknown
                            // element keeps the Mainstate status, no fermenter and the default
                            // Value.
                            case "Feed_1":
                                if(License.CheckSensorLicense(gv.gReglo[regloIndex].MultiFeed[0].stFermenter, gv.gReglo[regloIndex].Sensortype, gv, gv.gReglo[regloIndex].stName).Item2) {
                                    erg.Fermenter = gv.gReglo[regloIndex].MultiFeed[0].stFermenter;
                                    erg.Actor = gv.gReglo[regloIndex].MultiFeed[0].bWriteable;
                                    erg.Maximum = gv.gReglo[regloIndex].flMaximum;
                                    erg.Minimum = gv.gReglo[regloIndex].flMinimum;
                                    erg.Value = gv.gReglo[regloIndex].MultiFeed[0].Setpoint;
                                    erg.Color = gv.gReglo[regloIndex].MultiFeed[0].stColor;
                                    // The unit follows the transport mode of the head: flow
                                    // gives "ml", rpm gives "rpm", and any other mode gives no
                                    // unit.
                                    if(gv.gReglo[regloIndex].MultiFeed[0].Transportmode == Reglohead.Mode.flow) {
                                        erg.Unit = "ml";
                                    }
                                    else if(gv.gReglo[regloIndex].MultiFeed[0].Transportmode == Reglohead.Mode.rpm) {
                                        erg.Unit = "rpm";
                                    }
                                    else {
                                        erg.Unit = "";
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            // Same steps as Feed_1 for head 1. The limits are shared by the pump,
                            // and only the setpoint, colour, unit and writeability are per head.
                            case "Feed_2":
                                if(License.CheckSensorLicense(gv.gReglo[regloIndex].MultiFeed[1].stFermenter, gv.gReglo[regloIndex].Sensortype, gv, gv.gReglo[regloIndex].stName).Item2) {
                                    erg.Fermenter = gv.gReglo[regloIndex].MultiFeed[1].stFermenter;
                                    erg.Actor = gv.gReglo[regloIndex].MultiFeed[1].bWriteable;
                                    erg.Maximum = gv.gReglo[regloIndex].flMaximum;
                                    erg.Minimum = gv.gReglo[regloIndex].flMinimum;
                                    erg.Value = gv.gReglo[regloIndex].MultiFeed[1].Setpoint;
                                    erg.Color = gv.gReglo[regloIndex].MultiFeed[1].stColor;
                                    if(gv.gReglo[regloIndex].MultiFeed[1].Transportmode == Reglohead.Mode.flow) {
                                        erg.Unit = "ml";
                                    }
                                    else if(gv.gReglo[regloIndex].MultiFeed[1].Transportmode == Reglohead.Mode.rpm) {
                                        erg.Unit = "rpm";
                                    }
                                    else {
                                        erg.Unit = "";
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_3":
                                if(License.CheckSensorLicense(gv.gReglo[regloIndex].MultiFeed[2].stFermenter, gv.gReglo[regloIndex].Sensortype, gv, gv.gReglo[regloIndex].stName).Item2) {
                                    erg.Fermenter = gv.gReglo[regloIndex].MultiFeed[2].stFermenter;
                                    erg.Actor = gv.gReglo[regloIndex].MultiFeed[2].bWriteable;
                                    erg.Maximum = gv.gReglo[regloIndex].flMaximum;
                                    erg.Minimum = gv.gReglo[regloIndex].flMinimum;
                                    erg.Value = gv.gReglo[regloIndex].MultiFeed[2].Setpoint;
                                    erg.Color = gv.gReglo[regloIndex].MultiFeed[2].stColor;
                                    if(gv.gReglo[regloIndex].MultiFeed[2].Transportmode == Reglohead.Mode.flow) {
                                        erg.Unit = "ml";
                                    }
                                    else if(gv.gReglo[regloIndex].MultiFeed[2].Transportmode == Reglohead.Mode.rpm) {
                                        erg.Unit = "rpm";
                                    }
                                    else {
                                        erg.Unit = "";
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_4":
                                if(License.CheckSensorLicense(gv.gReglo[regloIndex].MultiFeed[3].stFermenter, gv.gReglo[regloIndex].Sensortype, gv, gv.gReglo[regloIndex].stName).Item2) {
                                    erg.Fermenter = gv.gReglo[regloIndex].MultiFeed[3].stFermenter;
                                    erg.Actor = gv.gReglo[regloIndex].MultiFeed[3].bWriteable;
                                    erg.Maximum = gv.gReglo[regloIndex].flMaximum;
                                    erg.Minimum = gv.gReglo[regloIndex].flMinimum;
                                    erg.Value = gv.gReglo[regloIndex].MultiFeed[3].Setpoint;
                                    erg.Color = gv.gReglo[regloIndex].MultiFeed[3].stColor;
                                    if(gv.gReglo[regloIndex].MultiFeed[3].Transportmode == Reglohead.Mode.flow) {
                                        erg.Unit = "ml";
                                    }
                                    else if(gv.gReglo[regloIndex].MultiFeed[3].Transportmode == Reglohead.Mode.rpm) {
                                        erg.Unit = "rpm";
                                    }
                                    else {
                                        erg.Unit = "";
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            // The _real cases repeat the setpoint cases but read Setpoint_real.
                            // Writeability still comes from the head's bWriteable, so a caller
                            // sees the same Actor flag on both elements of a head.
                            case "Feed_1_real":
                                if(License.CheckSensorLicense(gv.gReglo[regloIndex].MultiFeed[0].stFermenter, gv.gReglo[regloIndex].Sensortype, gv, gv.gReglo[regloIndex].stName).Item2) {
                                    erg.Fermenter = gv.gReglo[regloIndex].MultiFeed[0].stFermenter;
                                    erg.Actor = gv.gReglo[regloIndex].MultiFeed[0].bWriteable;
                                    erg.Maximum = gv.gReglo[regloIndex].flMaximum;
                                    erg.Minimum = gv.gReglo[regloIndex].flMinimum;
                                    erg.Value = gv.gReglo[regloIndex].MultiFeed[0].Setpoint_real;
                                    erg.Color = gv.gReglo[regloIndex].MultiFeed[0].stColor;
                                    if(gv.gReglo[regloIndex].MultiFeed[0].Transportmode == Reglohead.Mode.flow) {
                                        erg.Unit = "ml";
                                    }
                                    else if(gv.gReglo[regloIndex].MultiFeed[0].Transportmode == Reglohead.Mode.rpm) {
                                        erg.Unit = "rpm";
                                    }
                                    else {
                                        erg.Unit = "";
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_2_real":
                                if(License.CheckSensorLicense(gv.gReglo[regloIndex].MultiFeed[1].stFermenter, gv.gReglo[regloIndex].Sensortype, gv, gv.gReglo[regloIndex].stName).Item2) {
                                    erg.Fermenter = gv.gReglo[regloIndex].MultiFeed[1].stFermenter;
                                    erg.Actor = gv.gReglo[regloIndex].MultiFeed[1].bWriteable;
                                    erg.Maximum = gv.gReglo[regloIndex].flMaximum;
                                    erg.Minimum = gv.gReglo[regloIndex].flMinimum;
                                    erg.Value = gv.gReglo[regloIndex].MultiFeed[1].Setpoint_real;
                                    erg.Color = gv.gReglo[regloIndex].MultiFeed[1].stColor;
                                    if(gv.gReglo[regloIndex].MultiFeed[1].Transportmode == Reglohead.Mode.flow) {
                                        erg.Unit = "ml";
                                    }
                                    else if(gv.gReglo[regloIndex].MultiFeed[1].Transportmode == Reglohead.Mode.rpm) {
                                        erg.Unit = "rpm";
                                    }
                                    else {
                                        erg.Unit = "";
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_3_real":
                                if(License.CheckSensorLicense(gv.gReglo[regloIndex].MultiFeed[2].stFermenter, gv.gReglo[regloIndex].Sensortype, gv, gv.gReglo[regloIndex].stName).Item2) {
                                    erg.Fermenter = gv.gReglo[regloIndex].MultiFeed[2].stFermenter;
                                    erg.Actor = gv.gReglo[regloIndex].MultiFeed[2].bWriteable;
                                    erg.Maximum = gv.gReglo[regloIndex].flMaximum;
                                    erg.Minimum = gv.gReglo[regloIndex].flMinimum;
                                    erg.Value = gv.gReglo[regloIndex].MultiFeed[2].Setpoint_real;
                                    erg.Color = gv.gReglo[regloIndex].MultiFeed[2].stColor;
                                    if(gv.gReglo[regloIndex].MultiFeed[2].Transportmode == Reglohead.Mode.flow) {
                                        erg.Unit = "ml";
                                    }
                                    else if(gv.gReglo[regloIndex].MultiFeed[2].Transportmode == Reglohead.Mode.rpm) {
                                        erg.Unit = "rpm";
                                    }
                                    else {
                                        erg.Unit = "";
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                            case "Feed_4_real":
                                if(License.CheckSensorLicense(gv.gReglo[regloIndex].MultiFeed[3].stFermenter, gv.gReglo[regloIndex].Sensortype, gv, gv.gReglo[regloIndex].stName).Item2) {
                                    erg.Fermenter = gv.gReglo[regloIndex].MultiFeed[3].stFermenter;
                                    erg.Actor = gv.gReglo[regloIndex].MultiFeed[3].bWriteable;
                                    erg.Maximum = gv.gReglo[regloIndex].flMaximum;
                                    erg.Minimum = gv.gReglo[regloIndex].flMinimum;
                                    erg.Value = gv.gReglo[regloIndex].MultiFeed[3].Setpoint_real;
                                    erg.Color = gv.gReglo[regloIndex].MultiFeed[3].stColor;
                                    if(gv.gReglo[regloIndex].MultiFeed[3].Transportmode == Reglohead.Mode.flow) {
                                        erg.Unit = "ml";
                                    }
                                    else if(gv.gReglo[regloIndex].MultiFeed[3].Transportmode == Reglohead.Mode.rpm) {
                                        erg.Unit = "rpm";
                                    }
                                    else {
                                        erg.Unit = "";
                                    }
                                }
                                else {
                                    erg.Value = double.NaN;
                                    erg.Color = "0x000000";
                                    erg.Status = "License Error";
                                }
                                break;
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Softsensor:
                    // Searched with NO_OF_SOFTSENSOREN, as in FindSensor, so both searches cover
                    // the same slots.
                    int softsensorIndex = Softsensor.SearchSensor(gv.gSoftsensor, gv.NO_OF_SOFTSENSOREN, stSensor);
                    if(softsensorIndex >= 0) {
                        erg.Fermenter = gv.gSoftsensor[softsensorIndex].stFermenter;
                        erg.Type = gv.gSoftsensor[softsensorIndex].Sensortype;
                        erg.Unit = gv.gSoftsensor[softsensorIndex].stUnit;
                        erg.Maximum = gv.gSoftsensor[softsensorIndex].flMaximum;
                        erg.Minimum = gv.gSoftsensor[softsensorIndex].flMinimum;
                        bool blService;
                        blService = License.CheckSensorLicense(gv.gSoftsensor[softsensorIndex].stFermenter, gv.gSoftsensor[softsensorIndex].Sensortype, gv, gv.gSoftsensor[softsensorIndex].stName).Item2;
                        // The licence covers the whole soft sensor, and per-value units override
                        // the device unit only for a matching name.
                        if(blService) {
                            // Every value whose name matches is applied, so with duplicate names
                            // the last one wins. If nothing matches, the value stays at its
                            // default and the unit stays the one from the device.
                            for(int i = 0; i < gv.gSoftsensor[softsensorIndex].iValues; i++) {
                                if(gv.gSoftsensor[softsensorIndex].Values[i].stName == Element) {
                                    erg.Value = gv.gSoftsensor[softsensorIndex].Values[i].dfValue;
                                    erg.Unit = gv.gSoftsensor[softsensorIndex].Values[i].stUnit;
                                    erg.Color = gv.gSoftsensor[softsensorIndex].Values[i].stColValue;
                                }
                            }
                        }
                        else {
                            erg.Value = double.NaN;
                            erg.Color = "0x000000";
                            erg.Status = "License Error";
                        }
                    }
                    else {
                        erg.Value = double.NaN;
                    }
                    break;
                case SensortypeHw.Counter:
                    int counterIndex = Counterbox.SearchCounter(gv.gCounterbox, gv.NO_OF_COUNTERS, stSensor);
                    if(counterIndex >= 0) {
                        erg.Type = gv.gCounterbox[counterIndex].Sensortype;
                        erg.Maximum = gv.gCounterbox[counterIndex].flMaximum;
                        erg.Minimum = gv.gCounterbox[counterIndex].flMinimum;
                        // The temperature and pressure of a counter box belong to no fermenter,
                        // report "Global_Sensors", and are not licence-checked.
                        if(Element == "Temperature") {
                            // bState maps directly to display text: true gives "OK" and false
                            // gives "Error". The box-wide readings need no licence.
                            erg.Status = gv.gCounterbox[counterIndex].bState ? "OK" : "Error";
                            erg.Type = Sensortype.Temperature;
                            erg.Value = gv.gCounterbox[counterIndex].dfTemperature;
                            erg.Fermenter = "Global_Sensors";
                            erg.Unit = "°C";
                        }
                        else if(Element == "Pressure") {
                            erg.Status = gv.gCounterbox[counterIndex].bState ? "OK" : "Error";
                            erg.Type = Sensortype.Pressure;
                            erg.Value = gv.gCounterbox[counterIndex].dfPressure;
                            erg.Fermenter = "Global_Sensors";
                            erg.Unit = "bar";
                        }
                        else if(Element.Contains("Value")) {
                            erg.Type = Sensortype.Counter;
                            // Element names come from ListSensorElements as "Value_1" to
                            // "Value_12", and the number is one-based. For example, "Value_3"
                            // parses to 3, and the decrement makes it slot 2 of Counters. A suffix
                            // that is not a number makes int.Parse throw.
                            int i = int.Parse(Element.Remove(0, "Value_".Length));
                            i--;
                            erg.Value = gv.gCounterbox[counterIndex].Counters[i].dfValue;
                            erg.Fermenter = gv.gCounterbox[counterIndex].Counters[i].stFermenter;
                            erg.Color = gv.gCounterbox[counterIndex].Counters[i].stColValue;
                            erg.Status = gv.gCounterbox[counterIndex].Counters[i].State.ToString();
                            erg.Unit = "ml";
                            bool blService;
                            // The channel's value, colour and state are filled first. On a
                            // refusal, Value and Color are overwritten and the status is replaced.
                            blService = License.CheckSensorLicense(gv.gCounterbox[counterIndex].Counters[i].stFermenter, gv.gCounterbox[counterIndex].Sensortype, gv, gv.gCounterbox[counterIndex].stName).Item2;
                            if(blService) {
                                erg.Value = erg.Value;
                            }
                            else {
                                erg.Value = double.NaN;
                                erg.Color = "0x000000";
                                erg.Status = "License Error";
                            }
                        }
                        else if(Element.Contains("Counter")) {
                            erg.Type = Sensortype.Counter;
                            // This works the same way as "Value_n": "Counter_12" parses to 12 and
                            // is read from Counters[11]. This branch is only reached when the
                            // element does not contain "Value", because that branch is tested
                            // first.
                            int i = int.Parse(Element.Remove(0, "Counter_".Length));
                            i--;
                            // Counter_n shows lLastRaw in "counts", while Value_n shows dfValue in
                            // "ml". Both belong to the same Counters slot and share its fermenter
                            // and licence.
                            erg.Value = gv.gCounterbox[counterIndex].Counters[i].lLastRaw;
                            erg.Fermenter = gv.gCounterbox[counterIndex].Counters[i].stFermenter;
                            erg.Color = gv.gCounterbox[counterIndex].Counters[i].stColCounter;
                            erg.Status = gv.gCounterbox[counterIndex].Counters[i].State.ToString();
                            erg.Unit = "counts";
                            bool blService;
                            blService = License.CheckSensorLicense(gv.gCounterbox[counterIndex].Counters[i].stFermenter, gv.gCounterbox[counterIndex].Sensortype, gv, gv.gCounterbox[counterIndex].stName).Item2;
                            if(blService) {
                                erg.Value = erg.Value;
                            }
                            else {
                                erg.Value = double.NaN;
                                erg.Color = "0x000000";
                                erg.Status = "License Error";
                            }
                        }
                    }
                    else {
                        // A counter box that is not found is the only case that also sets the
                        // status to "Error".
                        erg.Value = double.NaN;
                        erg.Status = "Error";
                    }
                    break;
            }
            // The text form of Result.SUCCESS is shown to the user as "OK". This also covers the
            // CustomModbus case where no channel matches the element, because that case sets the
            // status to SUCCESS on purpose.
            if(erg.Status == Result.SUCCESS.ToString()) {
                erg.Status = "OK";
            }
            // An infinite value keeps its number, but its status gets a prefix so the display can
            // tell it apart. NaN is not caught here; NaN is the value used for "not found" and
            // "License Error".
            if(double.IsInfinity(erg.Value)) {
                erg.Status = "InfinityErr " + erg.Status;
            }
            return erg;
        }
        /// <summary>
        /// This maps a Modbus result to display text. The codes listed here show their enum name;
        /// any code not listed shows "N/A".
        /// </summary>
        public static string TranslateSensorStates(Result result) {
            // Maps a Modbus Result to the short text shown in status fields. GetValue uses it for
            // a custom channel's RTU state.
            switch(result) {
                case Result.SUCCESS:
                    return "SUCCESS";
                case Result.TIMEOUT:
                    return "TIMEOUT";
                case Result.NAXISERROR:
                    // NAXISERROR is the one listed code shown under text other than its own name.
                    // LICENSE_ERROR gets the same text GetValue uses for a licence refusal.
                    return "COM N/A";
                case Result.LICENSE_ERROR:
                    return "License Error";
                case Result.ISCLOSED:
                    return "ISCLOSED";
                case Result.BUSY:
                case Result.ERROR:
                case Result.INVALIDID:
                case Result.INVALIDKEY:
                case Result.INVALIDPOS:
                case Result.INVALIDINPUT:
                case Result.INVALIDAXIS:
                case Result.POSERROR:
                case Result.COEX:
                case Result.VELOEX:
                case Result.INVALIDFREQ:
                case Result.INVALIDBURST:
                case Result.INVALIDACC:
                case Result.NONINICAL:
                case Result.DEADLOCK:
                    // These grouped codes print their enum member name unchanged, for example
                    // "TIMEOUT" style text such as "BUSY" or "DEADLOCK".
                    return result.ToString();
                default:
                    // Any code not listed, including future members of Result, shows "N/A".
                    return "N/A";
            }
        }
        /// <summary>
        /// This empties a device's slot by replacing it with a new default object, so the array
        /// keeps its length and the indexes of other devices stay valid. Returns true whenever
        /// FindSensor knows the name.
        /// </summary>
        public bool DelSensorFromArray(string stSensor) {
            bool erg = false;
            SensortypeHw hw = FindSensor(stSensor);
            // The true result is decided by FindSensor alone, before any slot is located or
            // replaced.
            if(hw != SensortypeHw.none) {
                erg = true;
            }
            int index;
            switch(hw) {
                case SensortypeHw.BlueInOne:
                    // Each case replaces the slot at the index its own search returns with a new
                    // default object, whose default name removes the device from FindSensor and
                    // ListSensors.
                    index = BlueInOne.SearchBlueInOne(gv.gBlueInOne, gv.NO_OF_BLUEINONE, stSensor);
                    gv.gBlueInOne[index] = new BlueInOne();
                    break;
                case SensortypeHw.Single:
                    index = SingleSensor.SearchEinzelSensor(gv.gSinglesensor, gv.NO_OF_BLUESINGLE, stSensor);
                    gv.gSinglesensor[index] = new SingleSensor();
                    break;
                case SensortypeHw.Foreign:
                    index = Fremdsensor.SearchFremdSensor(gv.gFremdsensor, gv.NO_OF_FREMDSENSOREN, stSensor);
                    gv.gFremdsensor[index] = new Fremdsensor();
                    break;
                case SensortypeHw.CustomModbus:
                    // CustomModbus is located with SearchCustomModbus and NO_OF_CUSTOMSENSOREN
                    // here, while GetValue and ListSensorElements use SearchCustom with gv.
                    index = CustomModbus.SearchCustomModbus(gv.gCustomModbus, gv.NO_OF_CUSTOMSENSOREN, stSensor);
                    gv.gCustomModbus[index] = new CustomModbus();
                    break;
                case SensortypeHw.Softsensor:
                    index = Softsensor.SearchSensor(gv.gSoftsensor, gv.NO_OF_SOFTSENSOREN, stSensor);
                    gv.gSoftsensor[index] = new Softsensor();
                    break;
                case SensortypeHw.Counter:
                    index = Counterbox.SearchCounter(gv.gCounterbox, gv.NO_OF_COUNTERS, stSensor);
                    gv.gCounterbox[index] = new Counterbox();
                    break;
                case SensortypeHw.Kryo:
                    index = Kryostat.SearchKryo(gv, stSensor);
                    gv.gKryo[index] = new Kryostat();
                    break;
                case SensortypeHw.Trace:
                    index = Trace.SearchTrace(gv, stSensor);
                    gv.gTrace[index] = new Trace();
                    break;
                case SensortypeHw.Stirrer:
                    index = Stirrer.FindStirrer(gv, stSensor);
                    gv.gStirrer[index] = new Stirrer();
                    break;
                case SensortypeHw.Hamilton:
                    index = Hamilton.FindSensor(gv, stSensor);
                    gv.gHamilton[index] = new Hamilton();
                    break;
                case SensortypeHw.Reglo:
                    index = Reglo_icc.SearchReglo(gv, stSensor);
                    gv.gReglo[index] = new Reglo_icc();
                    break;
                case SensortypeHw.BlueVary:
                    index = BlueVary.SearchBlueVary(gv, stSensor);
                    gv.gBlueVary[index] = new BlueVary();
                    break;
                case SensortypeHw.BlueVCount:
                    index = BlueVCount.FindSensor(gv, stSensor);
                    gv.gVCount[index] = new BlueVCount();
                    break;
                case SensortypeHw.Scale:
                    index = Scale.FindScale(gv, stSensor);
                    gv.gScale[index] = new Scale();
                    break;
                case SensortypeHw.Sierra:
                    index = Sierra.FindSierra(gv, stSensor);
                    gv.gSierra[index] = new Sierra();
                    break;
            }
            return erg;
        }
        /// <summary>
        /// The device is cleared from the local arrays first, then the deletion is sent over the
        /// pipe. The pipe wrapper is disposed afterwards. The return value reflects only the local
        /// lookup.
        /// </summary>
        public bool DelSensor(string stSensor, System.IO.Pipes.NamedPipeClientStream UsedPipe) {
            // The local arrays are cleared before the pipe message is sent, so the device is gone
            // from this class's lookups even if the pipe call fails.
            bool ret = DelSensorFromArray(stSensor);

            NewPipe MyPipe = new(ref UsedPipe, gv.TIMEOUT);
            // The deletion is sent whether or not the local lookup found the name. Its outcome
            // does not change the return value.
            MyPipe.DeleteSensor(stSensor);
            MyPipe.Dispose();
            return ret;
        }
        /// <summary>
        /// Counter boxes reset all their counters through ResetCounterAll. Every other known device
        /// gets a plain sensor reset, and an unknown name sends nothing.
        /// </summary>
        public void ResetSensor(string stSensor, System.IO.Pipes.NamedPipeClientStream UsedPipe) {
            SensortypeHw type = FindSensor(stSensor);
            if(type == SensortypeHw.Counter) {
                using NewPipe MyPipe = new(ref UsedPipe, gv.TIMEOUT);
                // A counter box gets the counter-wide reset instead of the plain sensor reset that
                // other families receive.
                MyPipe.ResetCounterAll(stSensor);
            }
            else if(type == SensortypeHw.Softsensor || type != SensortypeHw.none) {
                using NewPipe MyPipe = new(ref UsedPipe, gv.TIMEOUT);
                MyPipe.ResetSensor(stSensor);
            }
        }
        /// <summary>
        /// Case-sensitive parse; numeric text is accepted as well, and any text that does not parse
        /// gives undefined.
        /// </summary>
        public static Sensortype StringToSensortype(string st) {
            // Null text makes TryParse return false, so it also gives undefined. Numbers outside
            // the declared range parse to an undeclared value, as with StringToSensowtypeHw.
            if(Enum.TryParse<Sensortype>(st, out Sensortype result))
                return result;
            return Sensortype.undefined;
        }
        /// <summary>
        /// This builds the display name of a BlueInOne gas channel from the configured gas text. If
        /// the text contains '_', only the part before the first underscore is kept and a channel
        /// prefix is added: "CO2_x" on channel 0 gives "CH0-CO2". If the text ends in 'p', every
        /// leading and trailing 'p' is trimmed: "O2p" gives "O2". Any other text is returned
        /// unchanged.
        /// </summary>
        public string GetBioGasName(int sensor, int channel) {
            // sensor must be a valid gBlueInOne index and channel a valid BlueChannel index.
            // ListSensorElements passes the found index with channels 0 and 1.
            var v = gv.gBlueInOne[sensor].Data.BlueChannel[channel].stGas;
            if(v.Contains("_")) {
                // Only the part before the first '_' is kept. Channel 1 with "O2_abc" gives
                // "CH1-O2", and text starting with '_' gives just "CH1-".
                return string.Format("CH{0}-{1}", channel, v.Substring(0, v.IndexOf('_')));
            }
            if(v.EndsWith("p")) {
                // Trim removes 'p' from both ends, so "pO2p" gives "O2". The '_' test runs first,
                // so "CO2_p" takes the prefix path instead.
                return v.Trim(new char[] { 'p' });
            }
            return v;
        }

        #region Interface
        /// <summary>
        /// This finds a device that can be opened in quick access. Foreign sensors are checked
        /// first, then BlueVary, then soft sensors. SingleOrDefault throws if two entries in one
        /// collection share the name. State is true when the device reports OK; soft sensors always
        /// count as OK.
        /// </summary>
        public QuickAccessResult FindQuickAccessSensor(string sensorName) {
            // Erg is assigned field by field before each return, which C# allows only for a
            // struct. Every return path must therefore set QuickAccess, State and Type.
            QuickAccessResult Erg;
            QuickAccessType Type = QuickAccessType.None;
            bool blState = false;
            IQuickAccess quickAccess;

            //Is it a Foreign Sensor with ModbusFunction Single write?
            quickAccess = gv.gFremdsensor.SingleOrDefault(s => s.stName == sensorName);
            // A foreign sensor qualifies only if it is writeable and uses single-write output; any
            // other foreign sensor falls through to the later checks.
            if(quickAccess is Fremdsensor foreignSensor && foreignSensor.OutputType == Fremdsensor.Outtype.SingleWrite && foreignSensor.bWriteable) {
                Erg.QuickAccess = quickAccess;
                Erg.State = foreignSensor.Sensorstate == Fremdsensor.State.OK;
                Erg.Type = QuickAccessType.ForeignSensor;
                return Erg;
            }

            //Is it a BlueVary sensor?
            quickAccess = gv.gBlueVary.SingleOrDefault(s => s.Controller.stName == sensorName);
            if(quickAccess != null) {
                Erg.QuickAccess = quickAccess;
                // The cast is valid because quickAccess came from gBlueVary, so the controller's
                // state can be read directly.
                Erg.State = ((BlueVary)quickAccess).Controller.State == BlueInOneModbusStates.OK;
                Erg.Type = QuickAccessType.BlueVary;
                return Erg;
            }

            //Is it a Softsensor sensor?
            quickAccess = gv.gSoftsensor.SingleOrDefault(s => s.stName == sensorName);
            if(quickAccess != null) {
                Erg.QuickAccess = quickAccess;
                Erg.State = true;
                Erg.Type = QuickAccessType.Softsensor;
                return Erg;
            }

            // Nothing matched, so the type is None, the state is false and QuickAccess is null.
            Erg.QuickAccess = quickAccess;
            Erg.State = blState;
            Erg.Type = Type;
            return Erg;
        }
        /// <summary>
        /// This finds the open quick-access window whose Tag equals the sensor name, or returns
        /// null. Application.Current.Windows must be read on the UI thread. SingleOrDefault throws
        /// if two such windows carry the same Tag.
        /// </summary>
        public static IQuickAccessWindow FindQuickAccessWindow(string sensorName) {
            // Each quick-access window's Tag must be a string or null, or the cast throws
            // InvalidCastException. When no window matches, SingleOrDefault gives null and the as
            // cast returns null too.
            return Application.Current.Windows.Cast<Window>().SingleOrDefault(w => w is IQuickAccessWindow && (string)w.Tag == sensorName) as IQuickAccessWindow;
        }
        #endregion
    }
}
