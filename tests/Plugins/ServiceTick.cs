using System;
using System.IO;
using System.Linq;
using PluginInterface;
using PluginInterface.Types;
using VeldaDor;

namespace Tests.Plugins
{
    /// <summary>
    /// Loads a soft-sensor plug-in as the service does (PluginServices.AddPlugin on its dll) and
    /// runs the steps of one service tick for one soft sensor (BlueService.SoftsensorFunction).
    /// </summary>
    internal static class ServiceTick
    {
        public static IPlugin Load(string dll, Globalvars gv)
        {
            var host = new PluginServices();
            host.AddPlugin(Path.Combine(Path.GetDirectoryName(typeof(ServiceTick).Assembly.Location), dll), ref gv);
            return host.PluginCollection.Cast<AvailablePlugin>().Single().Instance;
        }

        /// <summary>A soft sensor in slot i whose inputs are the given constants.</summary>
        public static Softsensor Configure(Globalvars gv, int i, string formula, params float[] constants)
        {
            var softsensor = gv.gSoftsensor[i];
            softsensor.stName = "soft" + i;
            softsensor.stFermenter = "Fermenter1";
            softsensor.stFormula = formula;
            softsensor.iParameter = constants.Length;
            for (int k = 0; k < constants.Length; k++)
            {
                softsensor.Parameter[k].Type = Parametertype.Constant;
                softsensor.Parameter[k].dfParameter = constants[k];
            }
            return softsensor;
        }

        public static Softsensor Run(IPlugin plugin, Globalvars gv, int i)
        {
            var softsensor = gv.gSoftsensor[i];
            plugin.giSensor = i;
            Softsensor.FillSensorvalues(gv, i, ref softsensor);
            plugin.GetSensorinfo(ref softsensor);
            plugin.CalcFunction(ref softsensor);
            return softsensor;
        }
    }
}
