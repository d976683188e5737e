/*
 * Holds the program's whole device registry in one object: fixed-size arrays for each device
 * family, a list of com lines, dongle key data and per-family counts. The c-prefixed constants fix
 * the array sizes, while the matching instance counts bound the lookup loops and can be lowered by
 * CheckNumberOfSensors. The constructor puts an object in every array slot, which the lookups rely
 * on since they dereference elements without null checks. Clone copies one registry into another
 * in place; GetValue, CheckName and CheckInterfaceUsed find devices by name or port, and
 * UpdateComLines merges an incoming list of lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VeldaDor
{
    [Serializable]
    public class Globalvars
    {

        /// <summary>
        /// Capacities: each array below is allocated with one of these sizes. cNO_OF_COUNTERS is
        /// written 05, which C# reads as plain decimal 5.
        /// </summary>
        public const int cNO_OF_FERMENTER = 16;
        public const int cNO_OF_TRACE = 16;
        public const int cNO_OF_KRYO = 16;
        public const int cNO_OF_BLUEINONE = 16;
        public const int cNO_OF_BLUEVARY = 16;
        public const int cNO_OF_SCALE = 16;
        public const int cNO_OF_SIERRA = 16;
        public const int cNO_OF_HAMILTON = 64;
        public const int cNO_OF_VCOUNT = 256;
        public const int cNO_OF_BLUESINGLE = 64;
        public const int cNO_OF_FREMDSENSOREN = 160;
        public const int cNO_OF_CUSTOMSENSOREN = 160;
        public const int cNO_OF_BACCOM = 5;
        public const int cNO_OF_INTERFACES = 100;
        public const int cNO_OF_SOFTSENSOREN = 320;
        public const int cNO_OF_COUNTERS = 05;
        public const int cNO_OF_STIRRERS = 16;
        public const int cNO_OF_REGLO = 16;
        public const int cTIMEOUT = 5000;
        public const int cINTERVALL = 1;

        /// <summary>
        /// Runtime counts start equal to the capacities; the constructor, CheckName and
        /// CheckInterfaceUsed use them as loop bounds, so each must stay at or below its array's
        /// length or indexing throws IndexOutOfRangeException.
        /// </summary>
        public int INTERVALL = cINTERVALL;
        public int NO_OF_FERMENTER = cNO_OF_FERMENTER;
        public int NO_OF_KRYO = cNO_OF_KRYO;
        public int NO_OF_TRACE = cNO_OF_TRACE;
        public int NO_OF_HAMILTON = cNO_OF_HAMILTON;
        public int NO_OF_BLUEINONE = cNO_OF_BLUEINONE;
        public int NO_OF_BLUEVARY = cNO_OF_BLUEVARY;
        public int NO_OF_SCALE = cNO_OF_SCALE;
        public int NO_OF_SIERRA = cNO_OF_SIERRA;
        public int NO_OF_BLUESINGLE = cNO_OF_BLUESINGLE;
        public int NO_OF_FREMDSENSOREN = cNO_OF_FREMDSENSOREN;
        public int NO_OF_CUSTOMSENSOREN = cNO_OF_CUSTOMSENSOREN;
        public int NO_OF_BACCOM = cNO_OF_BACCOM;
        public int NO_OF_INTERFACES = cNO_OF_INTERFACES;
        public int NO_OF_SOFTSENSOREN = cNO_OF_SOFTSENSOREN;
        public int NO_OF_COUNTERS = cNO_OF_COUNTERS;
        public int NO_OF_STIRRERS = cNO_OF_STIRRERS;
        public int NO_OF_REGLO = cNO_OF_REGLO;
        public int NO_OF_VCOUNT = cNO_OF_VCOUNT;
        public int TIMEOUT = cTIMEOUT;
        /// <summary>
        /// Has no matching constant or array here; Clone copies it across with the other counts.
        /// </summary>
        public int NO_OF_SENSORS = 1198;
        public int iRoundcounter;
        public SoftwareKeyState gKeyState;
        public uint gDongleID;

        /// <summary>
        /// The constructor puts an object in every slot of these arrays.
        /// </summary>
        public CommInterface[] gComInterface = new CommInterface[cNO_OF_INTERFACES];
        /// <summary>
        /// Starts empty; UpdateComLines merges into it and Clone replaces its contents with copies.
        /// </summary>
        public List<ComLine> ComLines = new List<ComLine>();
        public BlueInOne[] gBlueInOne = new BlueInOne[cNO_OF_BLUEINONE];
        public BlueVary[] gBlueVary = new BlueVary[cNO_OF_BLUEVARY];
        public Scale[] gScale = new Scale[cNO_OF_SCALE];
        public Sierra[] gSierra = new Sierra[cNO_OF_SIERRA];
        public Hamilton[] gHamilton = new Hamilton[cNO_OF_HAMILTON];
        public SingleSensor[] gSinglesensor = new SingleSensor[cNO_OF_BLUESINGLE];
        public Fremdsensor[] gFremdsensor = new Fremdsensor[cNO_OF_FREMDSENSOREN];
        public CustomModbus[] gCustomModbus = new CustomModbus[cNO_OF_CUSTOMSENSOREN];
        public BACCom[] gBACCom = new BACCom[cNO_OF_BACCOM];
        public Softsensor[] gSoftsensor = new Softsensor[cNO_OF_SOFTSENSOREN];
        public Counterbox[] gCounterbox = new Counterbox[cNO_OF_COUNTERS];
        public Kryostat[] gKryo = new Kryostat[cNO_OF_KRYO];
        public Trace[] gTrace = new Trace[cNO_OF_TRACE];
        public Reglo_icc[] gReglo = new Reglo_icc[cNO_OF_REGLO];
        public Stirrer[] gStirrer = new Stirrer[cNO_OF_STIRRERS];
        public BlueVCount[] gVCount = new BlueVCount[cNO_OF_VCOUNT];
        public Keyfield gKey = new Keyfield();

        /// <summary>
        /// Field initializers run before this body, so each count still equals its capacity and
        /// every slot of every array gets a fresh object.
        /// </summary>
        public Globalvars()
        {
            for (int i = 0; i < NO_OF_BLUEINONE; i++)
            {
                gBlueInOne[i] = new BlueInOne();
            }
            for (int i2 = 0; i2 < NO_OF_BLUEVARY; i2++)
            {
                gBlueVary[i2] = new BlueVary();
            }
            for (int i3 = 0; i3 < NO_OF_SCALE; i3++)
            {
                gScale[i3] = new Scale();
            }
            for (int i4 = 0; i4 < NO_OF_SIERRA; i4++)
            {
                gSierra[i4] = new Sierra();
            }
            for (int i5 = 0; i5 < NO_OF_INTERFACES; i5++)
            {
                gComInterface[i5] = new CommInterface();
            }
            for (int i6 = 0; i6 < NO_OF_BLUESINGLE; i6++)
            {
                gSinglesensor[i6] = new SingleSensor();
            }
            for (int i7 = 0; i7 < NO_OF_FREMDSENSOREN; i7++)
            {
                gFremdsensor[i7] = new Fremdsensor();
            }
            for (int i8 = 0; i8 < NO_OF_CUSTOMSENSOREN; i8++)
            {
                gCustomModbus[i8] = new CustomModbus();
            }
            for (int i9 = 0; i9 < NO_OF_SOFTSENSOREN; i9++)
            {
                gSoftsensor[i9] = new Softsensor();
            }
            for (int i10 = 0; i10 < NO_OF_BACCOM; i10++)
            {
                gBACCom[i10] = new BACCom();
            }
            for (int i11 = 0; i11 < NO_OF_COUNTERS; i11++)
            {
                gCounterbox[i11] = new Counterbox();
            }
            for (int i12 = 0; i12 < NO_OF_KRYO; i12++)
            {
                gKryo[i12] = new Kryostat();
            }
            for (int i13 = 0; i13 < NO_OF_TRACE; i13++)
            {
                gTrace[i13] = new Trace();
            }
            for (int i14 = 0; i14 < NO_OF_HAMILTON; i14++)
            {
                gHamilton[i14] = new Hamilton();
            }
            for (int i15 = 0; i15 < NO_OF_STIRRERS; i15++)
            {
                gStirrer[i15] = new Stirrer();
            }
            for (int i16 = 0; i16 < NO_OF_REGLO; i16++)
            {
                gReglo[i16] = new Reglo_icc();
            }
            for (int i17 = 0; i17 < NO_OF_VCOUNT; i17++)
            {
                gVCount[i17] = new BlueVCount();
            }
            gKeyState = new SoftwareKeyState();
            this.iRoundcounter = 0;
        }

        /// <summary>
        /// Copies Input into Output slot by slot, passing each Output element by ref to its
        /// family's own Clone. These loops run to the capacity constants, not the runtime counts,
        /// so slots beyond a lowered count are copied too. The CommInterface step dereferences
        /// Output's element, so those slots must already be populated, as the constructor ensures.
        /// </summary>
        public static void Clone(Globalvars Input, ref Globalvars Output)
        {
            for (int i = 0; i < cNO_OF_BLUEINONE; i++)
            {
                BlueInOne.Clone(Input.gBlueInOne[i], ref Output.gBlueInOne[i]);
            }
            for (int i2 = 0; i2 < cNO_OF_BLUEVARY; i2++)
            {
                BlueVary.Clone(Input.gBlueVary[i2], ref Output.gBlueVary[i2]);
            }
            for (int i3 = 0; i3 < cNO_OF_INTERFACES; i3++)
            {
                CommInterface.Clone(Input.gComInterface[i3], ref Output.gComInterface[i3]);
            }
            // Clearing first keeps repeated clones from accumulating lines, and GetCopy gives
            // Output its own ComLine objects, so later edits on one side do not reach the other.
            Output.ComLines.Clear();
            foreach (ComLine comLine in Input.ComLines)
            {
                Output.ComLines.Add(comLine.GetCopy());
            }
            for (int i4 = 0; i4 < cNO_OF_BLUESINGLE; i4++)
            {
                SingleSensor.Clone(Input.gSinglesensor[i4], ref Output.gSinglesensor[i4]);
            }
            for (int i5 = 0; i5 < cNO_OF_FREMDSENSOREN; i5++)
            {
                Fremdsensor.Clone(Input.gFremdsensor[i5], ref Output.gFremdsensor[i5]);
            }
            for (int i6 = 0; i6 < cNO_OF_CUSTOMSENSOREN; i6++)
            {
                CustomModbus.Clone(Input.gCustomModbus[i6], ref Output.gCustomModbus[i6]);
            }
            for (int i7 = 0; i7 < cNO_OF_SOFTSENSOREN; i7++)
            {
                Softsensor.Clone(Input.gSoftsensor[i7], ref Output.gSoftsensor[i7]);
            }
            for (int i8 = 0; i8 < cNO_OF_BACCOM; i8++)
            {
                BACCom.Clone(Input.gBACCom[i8], ref Output.gBACCom[i8]);
            }
            for (int i9 = 0; i9 < cNO_OF_COUNTERS; i9++)
            {
                Counterbox.Clone(Input.gCounterbox[i9], ref Output.gCounterbox[i9]);
            }
            for (int i10 = 0; i10 < cNO_OF_KRYO; i10++)
            {
                Kryostat.Clone(Input.gKryo[i10], ref Output.gKryo[i10]);
            }
            for (int i11 = 0; i11 < cNO_OF_TRACE; i11++)
            {
                Trace.Clone(Input.gTrace[i11], ref Output.gTrace[i11]);
            }
            for (int i12 = 0; i12 < cNO_OF_HAMILTON; i12++)
            {
                Hamilton.Clone(Input.gHamilton[i12], ref Output.gHamilton[i12]);
            }
            for (int i13 = 0; i13 < cNO_OF_STIRRERS; i13++)
            {
                Stirrer.Clone(Input.gStirrer[i13], ref Output.gStirrer[i13]);
            }
            for (int i14 = 0; i14 < cNO_OF_REGLO; i14++)
            {
                Reglo_icc.Clone(Input.gReglo[i14], ref Output.gReglo[i14]);
            }

            for (int i = 0; i < cNO_OF_SCALE; i++)
            {
                Scale.Clone(Input.gScale[i], ref Output.gScale[i]);
            }
            for (int i2 = 0; i2 < cNO_OF_SIERRA; i2++)
            {
                Sierra.Clone(Input.gSierra[i2], ref Output.gSierra[i2]);
            }
            for (int i3 = 0; i3 < cNO_OF_VCOUNT; i3++)
            {
                BlueVCount.Clone(Input.gVCount[i3], ref Output.gVCount[i3]);
            }
            // Walks Input's key entries and copies the first four values of each, so Output.gKey
            // needs at least as many entries, each with four slots; Keyfield's constructor creates
            // 16 entries.
            for (int i4 = 0; i4 < Input.gKey.Keys.Length; i4++)
            {
                Output.gKey.Keys[i4].Keys[0] = Input.gKey.Keys[i4].Keys[0];
                Output.gKey.Keys[i4].Keys[1] = Input.gKey.Keys[i4].Keys[1];
                Output.gKey.Keys[i4].Keys[2] = Input.gKey.Keys[i4].Keys[2];
                Output.gKey.Keys[i4].Keys[3] = Input.gKey.Keys[i4].Keys[3];
            }
            SoftwareKeyState.Clone(Input.gKeyState, ref Output.gKeyState);
            // The counts are copied after the arrays, so Output also takes over any bounds lowered
            // by CheckNumberOfSensors.
            Output.gDongleID = Input.gDongleID;
            Output.NO_OF_BACCOM = Input.NO_OF_BACCOM;
            Output.NO_OF_BLUEINONE = Input.NO_OF_BLUEINONE;
            Output.NO_OF_BLUEVARY = Input.NO_OF_BLUEVARY;
            Output.NO_OF_BLUESINGLE = Input.NO_OF_BLUESINGLE;
            Output.NO_OF_COUNTERS = Input.NO_OF_COUNTERS;
            Output.NO_OF_FERMENTER = Input.NO_OF_FERMENTER;
            Output.NO_OF_FREMDSENSOREN = Input.NO_OF_FREMDSENSOREN;
            Output.NO_OF_CUSTOMSENSOREN = Input.NO_OF_CUSTOMSENSOREN;
            Output.NO_OF_INTERFACES = Input.NO_OF_INTERFACES;
            Output.NO_OF_SENSORS = Input.NO_OF_SENSORS;
            Output.NO_OF_SOFTSENSOREN = Input.NO_OF_SOFTSENSOREN;
            Output.NO_OF_KRYO = Input.NO_OF_KRYO;
            Output.NO_OF_TRACE = Input.NO_OF_TRACE;
            Output.NO_OF_SCALE = Input.NO_OF_SCALE;
            Output.NO_OF_SIERRA = Input.NO_OF_SIERRA;
            Output.NO_OF_BLUEVARY = Input.NO_OF_BLUEVARY;
            Output.NO_OF_VCOUNT = Input.NO_OF_VCOUNT;
            Output.TIMEOUT = Input.TIMEOUT;
            Output.iRoundcounter = Input.iRoundcounter;
        }
        /// <summary>
        /// Expects exactly one dot between a device name and a value name. Example: "R1.pH" is
        /// looked up as ("R1", "pH"), while "R1" or "R1.pH.x" returns an empty Sensorvalue without
        /// consulting the registry.
        /// </summary>
        public static Sensorvalue GetValue(string stValue, Globalvars gv)
        {
            string[] strarr = stValue.Split('.');
            Sensorvalue retval;
            if (strarr.Length == 2)
            {
                // gv is passed by ref, so Sensorfunctions can at most replace this method's local
                // reference, never the caller's variable.
                using (Sensorfunctions sensorFunctions = new Sensorfunctions(ref gv))
                {
                    retval = sensorFunctions.GetValue(strarr[0], strarr[1]);
                }
            }
            else
            {
                return new Sensorvalue();
            }
            return retval;
        }
        /// <summary>
        /// Compares only the text before the first dot against device names, with case-sensitive
        /// ordinal equality, and returns on the first hit. Example: "R1.pH" and "R1" both check the
        /// name R1. Each family is scanned only up to its runtime count, so names in slots beyond a
        /// lowered count are not found.
        /// </summary>
        public static bool CheckName(string stValue, Globalvars gv)
        {
            // Split always returns at least one element, so strarr[0] exists even without a dot;
            // an empty input yields one empty element.
            string[] strarr = stValue.Split('.');
            for (int i = 0; i < gv.NO_OF_BLUEINONE; i++)
            {
                if (gv.gBlueInOne[i].Preferences.stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_BLUEVARY; i++)
            {
                if (gv.gBlueVary[i].Controller.stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_BLUESINGLE; i++)
            {
                if (gv.gSinglesensor[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_FREMDSENSOREN; i++)
            {
                if (gv.gFremdsensor[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_CUSTOMSENSOREN; i++)
            {
                if (gv.gCustomModbus[i].Name == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_SOFTSENSOREN; i++)
            {
                if (gv.gSoftsensor[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_COUNTERS; i++)
            {
                if (gv.gCounterbox[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_KRYO; i++)
            {
                if (gv.gKryo[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_REGLO; i++)
            {
                if (gv.gReglo[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_STIRRERS; i++)
            {
                if (gv.gStirrer[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_HAMILTON; i++)
            {
                if (gv.gHamilton[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_SCALE; i++)
            {
                if (gv.gScale[i].stName == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_SIERRA; i++)
            {
                if (gv.gSierra[i].Name == strarr[0])
                {
                    return true;
                }
            }
            for (int i = 0; i < gv.NO_OF_VCOUNT; i++)
            {
                if (gv.gVCount[i].stName == strarr[0])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike CheckName, this scan never exits early: every listed family is searched up to its
        /// runtime count and the flag only switches to true. Example: a port used by a single
        /// Kryostat still returns true after the remaining families are scanned.
        /// </summary>
        public static bool CheckInterfaceUsed(Globalvars gv, string stPort)
        {
            bool used = false;
            for (int i = 0; i < gv.NO_OF_BLUEINONE; i++)
            {
                if (gv.gBlueInOne[i].Preferences.stPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_FREMDSENSOREN; i++)
            {
                if (gv.gFremdsensor[i].stPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_CUSTOMSENSOREN; i++)
            {
                if (gv.gCustomModbus[i].ComPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_COUNTERS; i++)
            {
                if (gv.gCounterbox[i].stComport == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_BLUESINGLE; i++)
            {
                if (gv.gSinglesensor[i].stPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_KRYO; i++)
            {
                if (gv.gKryo[i].stPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_STIRRERS; i++)
            {
                if (gv.gStirrer[i].stComport == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_HAMILTON; i++)
            {
                if (gv.gHamilton[i].stComPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_REGLO; i++)
            {
                if (gv.gReglo[i].stPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_BLUEVARY; i++)
            {
                if (gv.gBlueVary[i].Controller.stPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_SCALE; i++)
            {
                if (gv.gScale[i].stComport == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_SIERRA; i++)
            {
                if (gv.gSierra[i].ComPort == stPort)
                {
                    used = true;
                }
            }
            for (int i = 0; i < gv.NO_OF_VCOUNT; i++)
            {
                if (gv.gVCount[i].stComPort == stPort)
                {
                    used = true;
                }
            }
            return used;
        }
        /// <summary>
        /// Each count becomes the number of entries whose name, or for interfaces whose port name,
        /// is non-empty, plus 2, capped at the capacity. Example: 3 named Fremdsensor entries give
        /// 5, while 200 would give 202, cut to 160. Only these four counts change here.
        /// </summary>
        public void CheckNumberOfSensors()
        {
            int num = 2;     
            int num2 = num + gComInterface.Count(cI => !string.IsNullOrEmpty(cI.Config.stComPortName));
            // The conditional caps the count so the new bound never exceeds the array length.
            NO_OF_INTERFACES = num2 > cNO_OF_INTERFACES ? cNO_OF_INTERFACES : num2;

            num2 = num + gFremdsensor.Count(fS => !string.IsNullOrEmpty(fS.stName));
            NO_OF_FREMDSENSOREN = num2 > cNO_OF_FREMDSENSOREN ? cNO_OF_FREMDSENSOREN : num2;

            num2 = num + gCustomModbus.Count(cM => !string.IsNullOrEmpty(cM.Name));
            NO_OF_CUSTOMSENSOREN = num2 > cNO_OF_CUSTOMSENSOREN ? cNO_OF_CUSTOMSENSOREN : num2;

            num2 = num + gSoftsensor.Count(sS => !string.IsNullOrEmpty(sS.stName));
            NO_OF_SOFTSENSOREN = num2 > cNO_OF_SOFTSENSOREN ? cNO_OF_SOFTSENSOREN : num2;
        }

        /// <summary>
        /// Merges by LineNumber in three passes: lines present on both sides are updated in place,
        /// lines absent from the incoming list are dropped, and incoming lines with new numbers are
        /// added as the caller's own objects, not copies. Example: existing {1,2,3} and incoming
        /// {2,4} leave [2,4], with 2 updated. With duplicate numbers in the input, the first one is
        /// used for both the update and the add.
        /// </summary>
        public void UpdateComLines(List<ComLine> comLinesToUpdate)
        {
            List<ComLine> existingNotOnCustomer = new List<ComLine>();
            foreach (var comLine in this.ComLines)
            {
                // Matching uses LineNumber only, so an incoming line with the same number but a
                // new name or port updates the existing object.
                var updatingComLine = comLinesToUpdate.FirstOrDefault(x => x.LineNumber == comLine.LineNumber);
                if (updatingComLine == null)
                {
                    existingNotOnCustomer.Add(comLine);
                }
                else
                {
                    comLine.CopyPropertiesFrom(updatingComLine);
                }
            }

            // Removal happens in this separate loop because removing from ComLines inside the
            // foreach above would throw InvalidOperationException.
            foreach (var comLine in existingNotOnCustomer)
            {
                this.ComLines.Remove(comLine);
            }

            foreach (var comLine in comLinesToUpdate)
            {
                // Runs against the list after removals, so lines added earlier in this loop also
                // count as existing.
                var comLineExist = this.ComLines.FirstOrDefault(x => x.LineNumber == comLine.LineNumber);
                if (comLineExist == null)
                {
                    this.ComLines.Add(comLine);
                }
            }

            // Assigns a new sorted list, so any reference taken earlier to ComLines keeps the
            // merged but unsorted contents and no longer tracks this field.
            this.ComLines = this.ComLines.OrderBy(x => x.LineNumber).ToList();
        }
    }
}
