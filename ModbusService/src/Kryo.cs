/*
 * Kryo_Thread polls the gKryo table once per second for as long as BlueService.Enabled is true.
 * For each entry that passes both license checks and has a name, Kryostat writes its values when
 * bWriteable is set and then reads them back. Entries that fail the license checks get
 * Kryostat.KryoStatus.Error. A communication error on one device is logged with its name and port,
 * and the pass goes on.
 */
using System;
using System.ComponentModel;
using VeldaDor;
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;

namespace ModbusService
{
    public class Kryo
    {
        static ILog<Kryo> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<ILog<Kryo>>();

        public Kryo()
        {

        }

        public static void Kryo_Thread()
        {
            while (BlueService.Enabled)   // Endlosschleife, da kein event weitergibt!
            {
                // Reading BlueService.globalVariables at the top of every pass means a replaced
                // object is used from the next pass on.
                Globalvars vars = BlueService.globalVariables; // global > lokal für Thread            
                for (var iSubDevice = 0; iSubDevice < vars.NO_OF_KRYO; iSubDevice++)
                {
                    var kryo = vars.gKryo[iSubDevice];
                    // The license checks run before the name check. An entry with an empty stName
                    // that fails them still gets the Error status.
                    if (VeldaDor.License.Fermenternumber(kryo.stFermenter) <= vars.gKeyState.iFermenter && VeldaDor.License.CheckSensorLicense(kryo.stFermenter, kryo.Sensortype, vars, kryo.stName).Item2)
                    {
                        if (kryo.stName != "")
                        {
                            try
                            {
                                // The write comes before the read, so the values read back reflect
                                // what was just written.
                                if (kryo.bWriteable)
                                    Kryostat.WriteValues(ref vars, ref kryo);
                                Kryostat.ReadValues(ref vars, ref kryo);
                            }
                            catch (Exception e)
                            {
                                Log.Warning($"Communication Error with sensor {kryo.stName} on Port {kryo.stPort}", e);
                            }
                        }
                    }
                    else
                    {
                        kryo.Status = Kryostat.KryoStatus.Error;
                    }
                        
                }
                // The one-second pause sets the polling period for every device in the table.
                System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
