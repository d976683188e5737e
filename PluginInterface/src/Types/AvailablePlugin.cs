/*
 * Pairs a created plugin instance with the assembly path it was loaded from; AvailablePlugins.Find
 * matches entries on that path.
 */
using System.Diagnostics.CodeAnalysis;

namespace PluginInterface.Types
{
    [ExcludeFromCodeCoverage]
    public class AvailablePlugin
    {
        #region properties

        public IPlugin Instance { get; set; }
        public string AssemblyPath { get; set; } = "";

        #endregion
    }
}
