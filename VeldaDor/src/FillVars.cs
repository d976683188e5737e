/*
 * Moves the device configuration between a Globalvars instance and a named pipe in both
 * directions. ReadData reads interfaces, com lines and each device kind into a fresh Globalvars
 * and copies it over the caller's one at the end, while WriteAllData erases the other end and
 * pushes every configured entry back. The two share static state that throttles reads: ordinary
 * ReadData calls skip slots whose name is empty in the caller's Globalvars, and a full read of all
 * slots is forced periodically, after each WriteAllData and after Reset.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO.Pipes;
using System.Linq;


namespace VeldaDor
{
    // FillVars through Namedpipe for TCP & OPC (BVS)
    public class FillVars
    {
        /// <summary>
        /// Compared against the counter before it is incremented, so once the counter is reset to 0
        /// the next full read comes 21 calls later (the compares see 0 through 20).
        /// </summary>
        private const int readAllItemsThreshold = 20;

        protected FillVars()
        { }

        /// <summary>
        /// Set to make the next ReadData read every slot; ReadData clears it as soon as it takes
        /// it, so one request yields one full read.
        /// </summary>
        public static bool ReadAllItems { get; set; } = true;
        /// <summary>
        /// Starts at 17 so that, besides the first call (full because ReadAllItems starts true),
        /// the fourth ReadData call also forces a full read, its compare seeing 20 after 17, 18 and
        /// 19.
        /// </summary>
        private static int readAllItemsCounter = 17;
        private static ILog<FillVars> Log { get; } = LogProvider.GetLogger().GetService<ILog<FillVars>>();

        /// <summary>
        /// Returns true when the pipe exchange finished; on a timeout or any other exception it
        /// logs a warning and returns false, and gv stays unchanged because the Clone into gv is
        /// the last step inside the try. With bOPC set and no OPC licence in the data read, it also
        /// returns false, but Temp, holding only what ReadInterfaces read, is still cloned into gv.
        /// </summary>
        public static bool ReadData(ref Globalvars gv, ref NamedPipeClientStream UsedPipe, bool bOPC = false)
        {
            bool retval = true;
            bool ReadAll = false;
            int loopCounter = 0;
            try
            {
                // Post-increment: the check sees the old value, so with the counter at 19 this
                // call does not trigger, but the next one, seeing 20, does and resets the counter
                // to 0.
                if (readAllItemsCounter++ >= readAllItemsThreshold)
                {
                    ReadAllItems = true;
                    readAllItemsCounter = 0;
                    Log.Verbose(DateTime.Now.ToString() + " ReadAll Items");
                }

                // The static request is moved into the local ReadAll and cleared, so every loop
                // below in this call works from the same decision even if the static flag is set
                // again meanwhile.
                if (ReadAllItems)
                {
                    ReadAll = true;
                    ReadAllItems = false;
                }

                // Everything is read into this new instance rather than into gv, so gv only
                // changes through the Clone at the end, after all reads have succeeded.
                Globalvars Temp = new Globalvars();

                // The pipe wrapper gets its timeout from the new instance, not from gv, and is
                // disposed when the using block ends, also when a read throws.
                using (NewPipe ComPipe = new NewPipe(ref UsedPipe, Temp.TIMEOUT))
                {
                    bool bCan = true;
                    ComPipe.ReadInterfaces(ref Temp);

                    // The licence check looks at Temp after ReadInterfaces, so it depends on what
                    // that call read from the pipe and has to stay after it.
                    if (bOPC && !Temp.gKeyState.bOPC)
                    {
                        bCan = false;
                        retval = false;
                        Log.Warning("Trying to access from OPC, but no valid OPC licence key found.");
                    }

                    if (bCan)
                    {
                        ComPipe.ReadComLines(ref Temp);

                        // The loop bounds and the name checks below come from gv, not from Temp,
                        // so gv's counts decide how many slots are requested from the pipe.
                        gv.CheckNumberOfSensors();

                        // Bus interfaces are read for every slot on every call, without the
                        // empty-name filter used for the other device kinds.
                        for (int iCounter = 0; iCounter < gv.NO_OF_BACCOM; iCounter++)
                        {
                            ComPipe.ReadBACCom(iCounter, ref Temp);
                            loopCounter++;
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_BLUEINONE; iCounter++)
                        {
                            // Outside a full read, a slot is only requested when gv already has a
                            // name for it, so a device configured only on the other end of the
                            // pipe shows up with the next full read. The same rule holds in each
                            // loop below; only the name field differs per kind (Name for custom
                            // Modbus and Sierra).
                            if (ReadAll || gv.gBlueInOne[iCounter].Preferences.stName != "")
                            {
                                ComPipe.ReadBlueInOne(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_BLUEVARY; iCounter++)
                        {
                            if (ReadAll || gv.gBlueVary[iCounter].Controller.stName != "")
                            {
                                ComPipe.ReadBlueVary(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_FREMDSENSOREN; iCounter++)
                        {
                            if (ReadAll || gv.gFremdsensor[iCounter].stName != "")
                            {
                                ComPipe.ReadFremdsensor(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_CUSTOMSENSOREN; iCounter++)
                        {
                            if (ReadAll || gv.gCustomModbus[iCounter].Name != "")
                            {
                                ComPipe.ReadCustomModbus(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_SOFTSENSOREN; iCounter++)
                        {
                            if (ReadAll || gv.gSoftsensor[iCounter].stName != "")
                            {
                                ComPipe.ReadSoftsensor(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_COUNTERS; iCounter++) // Counter
                        {
                            if (ReadAll || gv.gCounterbox[iCounter].stName != "")
                            {
                                ComPipe.ReadCounter(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_BLUESINGLE; iCounter++)
                        {
                            if (ReadAll || gv.gSinglesensor[iCounter].stName != "")
                            {
                                ComPipe.ReadSingle(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_TRACE; iCounter++)
                        {
                            if (ReadAll || gv.gTrace[iCounter].stName != "")
                            {
                                ComPipe.ReadTrace(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_KRYO; iCounter++)
                        {
                            if (ReadAll || gv.gKryo[iCounter].stName != "")
                            {
                                ComPipe.ReadKryo(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_STIRRERS; iCounter++)
                        {
                            if (ReadAll || gv.gStirrer[iCounter].stName != "")
                            {
                                ComPipe.ReadStirrer(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_HAMILTON; iCounter++)
                        {
                            if (ReadAll || gv.gHamilton[iCounter].stName != "")
                            {
                                ComPipe.ReadHamilton(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_REGLO; iCounter++)
                        {
                            if (ReadAll || gv.gReglo[iCounter].stName != "")
                            {
                                ComPipe.ReadReglo(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_SCALE; iCounter++)
                        {
                            if (ReadAll || gv.gScale[iCounter].stName != "")
                            {
                                ComPipe.ReadScale(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_SIERRA; iCounter++)
                        {
                            if (ReadAll || gv.gSierra[iCounter].Name != "")
                            {
                                ComPipe.ReadSierra(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                        for (int iCounter = 0; iCounter < gv.NO_OF_VCOUNT; iCounter++)
                        {
                            if (ReadAll || gv.gVCount[iCounter].stName != "")
                            {
                                ComPipe.ReadVCount(iCounter, ref Temp);
                                loopCounter++;
                            }
                        }
                    }

                    // Runs whether or not the licence check passed, and is the only place gv
                    // changes; an exception in any read above skips it.
                    Globalvars.Clone(Temp, ref gv);
                } // ComPipe gets disposed here
                if (ReadAll)
                {
                    Log.Verbose(DateTime.Now.ToString() + " ReadAll Items finish");
                }
            }
            catch (TimeoutException te)
            {
                // Timeouts are logged apart from other failures, but both paths end with false and
                // no change to gv.
                Log.Warning("Timeout: " + te.Message);
                retval = false;
            }
            catch (Exception e)
            {
                Log.Warning("Unexpected exception ", e);
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Pushes gv's configuration through the pipe: EraseAll goes first, then only slots with a
        /// non-empty name or port are written. Returns false if any step throws; the remaining
        /// writes are then skipped, so the other end may hold only the part written before the
        /// exception.
        /// </summary>
        public static bool WriteAllData(ref Globalvars gv, ref NamedPipeClientStream UsedPipe)
        {
            bool retval = true;
            try
            {
                Log.Verbose(DateTime.Now.ToString() + " WriteAllData Start");
                // Unlike ReadData, the timeout here comes from gv itself.
                using (NewPipe ComPipe = new NewPipe(ref UsedPipe, gv.TIMEOUT))
                {
                    // Every write in this block follows EraseAll, and slots left empty in gv are
                    // not written at all.
                    ComPipe.EraseAll();

                    gv.CheckNumberOfSensors();

                    for (int iCounter = 0; iCounter < gv.NO_OF_BACCOM; iCounter++)
                    {
                        // For bus interfaces, Reglo, scales and VCount the filter is the port
                        // field rather than a name, so a slot with a port but no name is still
                        // written.
                        if (gv.gBACCom[iCounter].stComPort != "")
                        {
                            ComPipe.WriteBACCom(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_BLUEINONE; iCounter++)
                    {
                        if (gv.gBlueInOne[iCounter].Preferences.stName != "")
                        {
                            ComPipe.WriteBlueInOne(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_BLUEVARY; iCounter++)
                    {
                        if (gv.gBlueVary[iCounter].Controller.stName != "")
                        {
                            ComPipe.WriteBlueVary(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_FREMDSENSOREN; iCounter++) // FREMDSENSOR
                    {
                        if (gv.gFremdsensor[iCounter].stName != "")
                        {
                            ComPipe.WriteForeign(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_CUSTOMSENSOREN; iCounter++)
                    {
                        if (gv.gCustomModbus[iCounter].Name != "")
                        {
                            ComPipe.WriteCustomModbus(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_SOFTSENSOREN; iCounter++) // SOFTSENSOR
                    {
                        if (gv.gSoftsensor[iCounter].stName != "")
                        {
                            ComPipe.WriteSoftsensor(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_COUNTERS; iCounter++) // COUNTERBOX
                    {
                        if (gv.gCounterbox[iCounter].stName != "")
                        {
                            ComPipe.WriteCounterbox(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_BLUESINGLE; iCounter++) // SINGLESENSOR
                    {
                        if (gv.gSinglesensor[iCounter].stName != "")
                        {
                            ComPipe.WriteSingle(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_TRACE; iCounter++) // TRACE
                    {
                        if (gv.gTrace[iCounter].stName != "")
                        {
                            ComPipe.WriteTrace(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_KRYO; iCounter++) // KRYO
                    {
                        if (gv.gKryo[iCounter].stName != "")
                        {
                            ComPipe.WriteKryo(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_STIRRERS; iCounter++) // STIRRER
                    {
                        if (gv.gStirrer[iCounter].stName != "")
                        {
                            ComPipe.WriteStirrer(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_HAMILTON; iCounter++) // HAMILTON
                    {
                        if (gv.gHamilton[iCounter].stName != "")
                        {
                            ComPipe.WriteHamilton(iCounter, ref gv);
                        }
                    }

                    // COMLINE
                    ComPipe.WriteComLines(gv.ComLines);

                    // Interfaces are filtered on the port name inside their Config, not on a
                    // top-level name field.
                    for (int iCounter = 0; iCounter < gv.NO_OF_INTERFACES; iCounter++) // INTERFACE
                    {
                        if (gv.gComInterface[iCounter].Config.stComPortName != "")
                        {
                            ComPipe.WriteInterface(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_REGLO; iCounter++) // REGLO
                    {
                        if (gv.gReglo[iCounter].stPort != "")
                        {
                            ComPipe.WriteReglo(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_SCALE; iCounter++) // SCALE
                    {
                        if (gv.gScale[iCounter].stComport != "")
                        {
                            ComPipe.WriteScale(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_SIERRA; iCounter++) // SIERRA
                    {
                        if (gv.gSierra[iCounter].Name != "")
                        {
                            ComPipe.WriteSierra(iCounter, ref gv);
                        }
                    }
                    for (int iCounter = 0; iCounter < gv.NO_OF_VCOUNT; iCounter++) // VCOUNT (04.07.2022)
                    {
                        if (gv.gVCount[iCounter].stComPort != "")
                        {
                            ComPipe.WriteVCount(iCounter, ref gv);
                        }
                    }

                    // keys
                    for (int i = 0; i < 16; i++)
                    {
                        // Key slots 0 to 15 are written unconditionally, one call per index,
                        // independent of any count held in gv.
                        ComPipe.WriteKeys(gv.gKey, i);
                    }
                } // ComPipe gets disposed here
            }
            catch (Exception e)
            {
                Log.Information("FillVars WriteAllData Error", e);
                retval = false;
            }
            // This line and the flag changes below run whether the write succeeded or not, since
            // they sit after the catch.
            Log.Verbose(DateTime.Now.ToString() + " WriteAllData End");
            // Forces the next ReadData to read every slot, so gv is refilled from the other end
            // after a write; the counter at 17 also makes the fourth following call a full read
            // (its compare sees 20 after 17, 18 and 19).
            ReadAllItems = true;
            readAllItemsCounter = 17;
            return retval;
        }
        /// <summary>
        /// Requests a full read on the next ReadData; with the counter at 18, the third following
        /// call (compares 18, 19, 20) forces another full read.
        /// </summary>
        public static void Reset()
        {
            ReadAllItems = true;
            readAllItemsCounter = 18;
        }
    }
}
