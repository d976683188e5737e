/*
 * Untyped CollectionBase list of loaded plugins with typed add, remove and path lookup;
 * PluginServices fills and clears it.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace PluginInterface.Types
{
    [ExcludeFromCodeCoverage]
    public class AvailablePlugins : CollectionBase
    {
        public void Add(AvailablePlugin pluginToAdd)
        {
            List.Add(pluginToAdd);
        }

        public void Remove(AvailablePlugin pluginToRemove)
        {
            List.Remove(pluginToRemove);
        }

        /// <summary>
        /// Returns the first entry whose AssemblyPath equals the argument exactly and
        /// case-sensitively, or null when none matches; a bare plugin name matches only if it was
        /// stored as the path, and with several plugins from one DLL the earliest added wins.
        /// </summary>
        public AvailablePlugin Find(string pluginNameOrPath)
        {
            AvailablePlugin foundPlugin = null;

            foreach (AvailablePlugin currentPlugin in List)
            {
                if (!currentPlugin.AssemblyPath.Equals(pluginNameOrPath))
                {
                    continue;
                }

                foundPlugin = currentPlugin;
                break;
            }

            return foundPlugin;
        }
    }
}
