/*
 * Contract that every plugin type implements; PluginServices creates each one by reflection, sets
 * Host, calls Initialize with the shared variables, and calls Dispose when plugins are closed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using VeldaDor;

namespace PluginInterface
{
    public interface IPlugin
    {
        void Initialize(ref Globalvars v1, int iSensor = -1);
        void Dispose();

        IPluginHost Host { get; set; }
        Globalvars gv { get; set; }
        int giSensor { get; set; }

        void CalcFunction(ref Softsensor Outvalues);
        void GetSensorinfo(ref Softsensor Sensor);

        Form ShowConfigWindow { get; }
        bool gbSave { get; set; }
        bool gbInit { get; set; }
    }
}
