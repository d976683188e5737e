/*
 * Edits a working copy of a Globalvars configuration, covering COM lines and
 * communication-interface slots, and pushes the differences over a named pipe when saved. The
 * constructor clones the given globals into LocalVariables, and every add or remove call changes
 * only that copy. GlobalVariables is kept as the baseline. SaveData first compares local and
 * baseline interfaces by port name to delete, update or write them. For BACCom-type interfaces it
 * also removes or claims a BACCom slot, then writes all COM lines. Each save step opens its own
 * NewPipe on one static pipe stream shared by all instances.
 */
using VeldaDor;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.IO.Pipes;
using System.IO.Ports;
using System.Linq;
using EvteRexLogger;

namespace ModbusServiceConfig
{
    public class ComDataFromGlobalVars : IComInterfaceConfigData
    {
        /// <summary>
        /// Resolved once per closed generic type from the logger provider's service container and
        /// shared by all instances.
        /// </summary>
        private static ILog<ComDataFromGlobalVars> Log { get; } =
            LogProvider.GetLogger().GetService<ILog<ComDataFromGlobalVars>>();
        
        /// <summary>
        /// Baseline for SaveInterfaces and DeleteBaccom: an interface present here but not in
        /// LocalVariables counts as deleted, and the reverse counts as new.
        /// </summary>
        private readonly Globalvars GlobalVariables;
        private Globalvars LocalVariables;
        /// <summary>
        /// Static and passed by ref into every NewPipe, so any stream NewPipe assigns here is seen
        /// by all later saves from any instance.
        /// </summary>
        private static NamedPipeClientStream UsedPipe;

        public ComDataFromGlobalVars(Globalvars globalvars)
        {
            LocalVariables = new Globalvars();
            GlobalVariables = globalvars;
            // All later edits go to LocalVariables, which Clone fills from the caller's instance
            // through its ref parameter.
            Globalvars.Clone(globalvars, ref LocalVariables);
        }

        public IEnumerable<string> GetAvailableComPorts()
        {
            // Keeps names containing "COM" and sorts by the number after it, so COM2 comes before
            // COM10, where a string sort would give COM10 first. The query is lazy: the log line
            // enumerates it once and each caller enumeration runs it again. A remainder that is
            // not an integer makes int.Parse throw at that point.
            var c = SerialPort.GetPortNames().Where(c => c.Contains("COM")).OrderBy(c => int.Parse(c.Replace("COM", "")));
            Log.Debug($"Available COM Ports: {string.Join(" ", c.ToArray())}");
            return c;
        }

        public IEnumerable<ComLine> GetComLines()
        {
            return LocalVariables.ComLines;
        }

        public IEnumerable<CommInterface> GetComInterfaces()
        {
            // A slot whose port name is empty counts as free and is hidden here. AddComInterface
            // claims such slots.
            return LocalVariables.gComInterface.Where(cI => cI.Config.stComPortName != "");
        }

        public ComLine AddNewComLine()
        {
            ComLine c = ComLine.GetNewComLine(LocalVariables.ComLines);
            LocalVariables.ComLines.Add(c);
            return c;
        }

        public void SaveData()
        {
            // Interfaces are saved before COM lines. Each step disposes its pipe wrapper before
            // the next one opens a new one.
            SaveInterfaces();
            SaveComLines();
        }

        private void SaveComLines()
        {
            using NewPipe tempPipe = new NewPipe(ref UsedPipe, LocalVariables.TIMEOUT);
            tempPipe.WriteComLines(LocalVariables.ComLines);
        }

        private void SaveInterfaces()
        {
            try
            {
                var interfacesGlobal = GlobalVariables.gComInterface.Where(cI => cI.Config.stComPortName != "")
                    .ToList();
                var interfacesLocal = LocalVariables.gComInterface.Where(cI => cI.Config.stComPortName != "").ToList();
                // Port names act as the key. For example, with baseline {COM1, COM2} and local
                // {COM2, COM3}, COM2 is updated, COM3 is written as new and COM1 is deleted.
                List<CommInterface> interfacesToUpdate = interfacesLocal.Where(iL =>
                        interfacesGlobal.Any(iG => iL.Config.stComPortName == iG.Config.stComPortName))
                    .ToList();
                List<CommInterface> interfacesToWrite = interfacesLocal.Where(iL =>
                        !interfacesGlobal.Any(iG => iL.Config.stComPortName == iG.Config.stComPortName))
                    .ToList();
                List<CommInterface> interfacesToDelete = interfacesGlobal.Where(iG =>
                        !interfacesLocal.Any(iL => iG.Config.stComPortName == iL.Config.stComPortName))
                    .ToList();
                // A single wrapper serves all three passes and is disposed when the try block
                // ends, before the catch runs on failure.
                using var tempPipe = new NewPipe(ref UsedPipe, LocalVariables.TIMEOUT);

                foreach (CommInterface commInterface in interfacesToDelete)
                {
                    tempPipe.DeleteInterface(commInterface.Config.stComPortName);

                    if (commInterface.Config.iIntType == InterfaceType.BACCom)
                    {
                        DeleteBaccom(tempPipe, commInterface);
                    }
                }

                foreach (CommInterface commInterface in interfacesToUpdate)
                {
                    // The index is the slot's position in the full interface array, free slots
                    // included, because WriteInterface addresses LocalVariables by that position.
                    int index = LocalVariables.gComInterface.ToList().IndexOf(commInterface);

                    if (index >= 0)
                    {
                        tempPipe.WriteInterface(index, ref LocalVariables);
                    }
                }

                foreach (CommInterface commInterface in interfacesToWrite)
                {
                    int index = LocalVariables.gComInterface.ToList().IndexOf(commInterface);

                    if (index >= 0)
                    {
                        // New interfaces use the same write as updates. Only the BACCom type also
                        // claims a BACCom slot, after the interface itself is written.
                        tempPipe.WriteInterface(index, ref LocalVariables);

                        if (commInterface.Config.iIntType == InterfaceType.BACCom)
                        {
                            CreateBaccom(tempPipe, commInterface);
                        }

                        Log.Debug($"Added interface: {commInterface}");
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Logs and rethrows, so SaveData stops before SaveComLines and the caller sees the
                // original exception.
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        private void CreateBaccom(NewPipe tempPipe, CommInterface commInterface)
        {
            try
            {
                // A negative result means no free BACCom slot. The interface stays written without
                // a BACCom entry and no error is raised.
                int bacIndex = BACCom.GetFreeBACCom(LocalVariables.gBACCom, LocalVariables.NO_OF_BACCOM);

                if (bacIndex >= 0)
                {
                    BACCom bac = LocalVariables.gBACCom[bacIndex];
                    bac.ComPort = commInterface.Config.stComPortName;
                    tempPipe.WriteBACCom(bacIndex, ref LocalVariables);
                    bac.bScanall = true;
                }
            }
            catch (System.Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        private void DeleteBaccom(NewPipe tempPipe, CommInterface commInterface)
        {
            try
            {
                // Searches the baseline, because the deleted port no longer exists in the local
                // copy. Only the first BACCom on that port is deleted.
                BACCom baccom = GlobalVariables.gBACCom.FirstOrDefault(x =>
                    x.ComPort == commInterface.Config.stComPortName);

                if (baccom is not null)
                {
                    // The index refers to the baseline BACCom array, and that position is what
                    // DelBACCom receives.
                    int index = GlobalVariables.gBACCom.ToList().IndexOf(baccom);
                    tempPipe.DelBACCom(index);
                }
            }
            catch (System.Exception ex)
            {
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        public bool CanRemove(ComLine comLine)
        {
            // A line whose port is "None" or null can be removed whatever devices reference its
            // number.
            if (comLine.ComPort == "None" || comLine.ComPort == null) return true;
            return GetConnectedSensors(comLine).Count == 0;
        }

        /// <summary>
        /// Gathers the names of devices in twelve local collections whose line number matches this
        /// line. The result keeps duplicates and follows the fixed order of the concatenation
        /// below.
        /// </summary>
        public List<string> GetConnectedSensors(ComLine comLine)
        {
            IEnumerable<string> BlueInOne() =>
                from x in LocalVariables.gBlueInOne
                where x.Preferences.ComLineNumber == comLine.LineNumber
                select x.Preferences.stName;

            IEnumerable<string> BlueVary() =>
                from x in LocalVariables.gBlueVary
                where x.Controller.ComLineNumber == comLine.LineNumber
                select x.Controller.stName;

            IEnumerable<string> VCount() =>
                from x in LocalVariables.gVCount
                where x.ComLineNumber == comLine.LineNumber
                select x.stName;

            IEnumerable<string> CustomModbus() =>
                from x in LocalVariables.gCustomModbus
                where x.ComLineNumber == comLine.LineNumber
                select x.Name;

            IEnumerable<string> Fremdsensor() =>
                from x in LocalVariables.gFremdsensor
                where x.ComLineNumber == comLine.LineNumber
                select x.stName;

            IEnumerable<string> Hamilton() =>
                from x in LocalVariables.gHamilton
                where x.ComLineNumber == comLine.LineNumber
                select x.stName;

            IEnumerable<string> KryoStat() =>
                from x in LocalVariables.gKryo
                where x.ComLineNumber == comLine.LineNumber
                select x.stName;

            IEnumerable<string> Reglo() =>
                from x in LocalVariables.gReglo
                where x.ComLineNumber == comLine.LineNumber
                select x.stName;

            IEnumerable<string> sierra() =>
                from x in LocalVariables.gSierra
                where x.ComLineNumber == comLine.LineNumber
                select x.Name;

            IEnumerable<string> SingleSensor() =>
                from x in LocalVariables.gSinglesensor
                where x.ComLineNumber == comLine.LineNumber
                select x.stName;

            IEnumerable<string> Scale() =>
                from x in LocalVariables.gScale
                where x.ComLineNumber == comLine.LineNumber
                select x.stName;

            IEnumerable<string> Stirrer() =>
                from x in LocalVariables.gStirrer
                where x.ComLineNumber == comLine.LineNumber
                select x.stName;

            // ToList runs all twelve queries once and returns a fresh list, so the caller may
            // change it.
            List<string> Blue() =>
                BlueInOne().Concat(BlueVary()).Concat(VCount()).Concat(CustomModbus()).Concat(Fremdsensor())
                    .Concat(Hamilton()).Concat(KryoStat()).Concat(Reglo()).Concat(sierra()).Concat(SingleSensor())
                    .Concat(Scale()).Concat(Stirrer()).ToList();

            return Blue();
        }

        public bool Remove(ComLine comLine)
        {
            // Removes from the local list only and does not call CanRemove. The change reaches the
            // pipe on the next SaveData.
            return LocalVariables.ComLines.Remove(comLine);
        }

        public CommInterface AddComInterface(string comPort)
        {
            // Returns null when the port is already used by a slot or when no slot has an empty or
            // null port name. Otherwise the first free slot gets a new Config holding only the
            // port name.
            if (LocalVariables.gComInterface.Any(c => c.Config.stComPortName == comPort)) return null;
            CommInterface value = LocalVariables.gComInterface.FirstOrDefault(c => string.IsNullOrEmpty(c.Config.stComPortName));
            if (value == null) return null;
            value.Config = new InterfaceProperty
            {
                stComPortName = comPort
            };
            return value;
        }

        public bool Remove(CommInterface commInterface)
        {
            // The element is kept and only its Config is replaced, so the array keeps its size.
            // The method returns false when the interface is not in the local array.
            if (LocalVariables.gComInterface.Any(c => c == commInterface))
            {
                CommInterface value = LocalVariables.gComInterface.FirstOrDefault(c => c == commInterface);
                value.Config = new InterfaceProperty();
                return true;
            }

            return false;
        }
    }
}
