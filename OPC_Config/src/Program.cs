/*
 * Reads command-line arguments into an OpcConfigParameter and opens the OpcSensorConfig form with
 * it. Each argument is checked for Name=, Fermenter= or Function= in that order. An unparseable
 * fermenter or function value leaves the previous value in place, and an exception is logged as a
 * warning per argument, so one bad argument does not stop the rest.
 */
using System;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;

namespace OPC_Config
{
    static class Program
    {
        static EvteRexLogger.ILog<VeldaDor.Config> Log { get; } = EvteRexLogger.LogProvider.GetLogger().GetService<EvteRexLogger.ILog<VeldaDor.Config>>();

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            OpcConfigParameter opcConfigParameter = new OpcConfigParameter();

            foreach (string argument in args)
            {
                try
                {
                    // Contains, not StartsWith, so the key may appear anywhere; Replace then
                    // removes every occurrence, e.g. "Name=pH1" gives "pH1".
                    if (argument.Contains("Name="))
                    {
                        opcConfigParameter.SensorName = argument.Replace("Name=", string.Empty);
                    }
                    else if (argument.Contains("Fermenter="))
                    {
                        Fermenter fermenterNew;
                        // Enum.TryParse is case-sensitive here, so "Fermenter=fermenter03" fails
                        // and Fermenter stays none.
                        if (Enum.TryParse(argument.Replace("Fermenter=", string.Empty), out fermenterNew))
                        {
                            opcConfigParameter.Fermenter = fermenterNew;
                        }
                    }
                    else
                    {
                        // States if argument equals function type like "pH" ...
                        VeldaDor.Sensortype functionNew;
                        if (argument.Contains("Function=")
                            && Enum.TryParse(argument.Replace("Function=", string.Empty), out functionNew))
                        {
                            opcConfigParameter.Function = functionNew;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning("Unexpected exception", ex);
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new OpcSensorConfig(opcConfigParameter));
        }
    }
}
