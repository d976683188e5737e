/*
 * Holds one process-wide PluginServices instance, created when the class is first used.
 */
using System.Diagnostics.CodeAnalysis;

namespace PluginInterface
{
    [ExcludeFromCodeCoverage]
    public static class Global
    {
        public static PluginServices Plugins = new PluginServices();
    }
}
