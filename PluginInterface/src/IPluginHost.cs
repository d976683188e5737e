/*
 * Contract for the object that finds, loads and releases plugins and keeps the loaded ones in
 * PluginCollection; PluginServices implements it and hands itself to each plugin as Host.
 */
using System.Diagnostics.CodeAnalysis;
using PluginInterface.Types;

namespace PluginInterface
{
    public interface IPluginHost
    {
        AvailablePlugins PluginCollection { get; set; }

        void FindPlugins(ref VeldaDor.Globalvars gv);
        void FindPlugins(string filePath, ref VeldaDor.Globalvars globalVariables);

        void AddPlugin(string pluginPath, ref VeldaDor.Globalvars gv);
        void ClosePlugins();
    }
}
