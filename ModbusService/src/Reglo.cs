/*
 * Polls the Reglo entries on the port in gstPort. Every named entry whose stPort equals gstPort
 * has Mainstate set to OK and is then read through Reglocom.readReglo, with errors only logged.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading;

namespace ModbusService
{
    /// <summary>
    /// Reglo Thread handler
    /// </summary>
    public class Reglo
    {
        #region msg

        private static readonly ILog<Reglo> Log = LogProvider.GetLogger().GetService<ILog<Reglo>>();

        #endregion msg

        #region Thread

        /*=========================================================
        * Reglo Thread
        ==========================================================*/
        /// <summary>
        /// Reglo Thread
        /// </summary>
        public void Reglo_Thread()
        {
            // The bound is the constant cNO_OF_REGLO, and the port is compared as stored in
            // stPort, without resolving it through GetPortFromComLine.
            for (int i = 0; i < VeldaDor.Globalvars.cNO_OF_REGLO; i++)
            {
                VeldaDor.Reglo_icc Reglo_element = BlueService.globalVariables.gReglo[i];
                if (Reglo_element.stName != "" && Reglo_element.stPort == gstPort)
                {
                    try
                    {
                        // Mainstate is set to OK before every read, so any other state comes from
                        // readReglo on this pass.
                        Reglo_element.Mainstate = VeldaDor.Reglo_icc.Main_Status.OK;
                        VeldaDor.Reglocom.readReglo(ref Reglo_element, BlueService.globalVariables);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning($"Error in serial communication with sensor {Reglo_element.stName} on port {gstPort}", ex);
                    }
                }
            }
        }

        #endregion Thread

        #region Variables and Properties

        /// <summary>
        /// Reglo COM port name
        /// </summary>
        public string gstPort;

        #endregion Variables and Properties
    }
}
