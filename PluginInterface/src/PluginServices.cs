/*
 * Scans a folder for plugin DLLs, loads each one by reflection, creates an instance of every type
 * that implements IPlugin, and keeps those instances in PluginCollection. FindPlugins empties the
 * collection, filters the files by name, and hands each candidate to AddPlugin, logging and
 * skipping any file whose load throws. AddPlugin sets this host on each new instance and
 * initializes it before adding it, so an entry appears only after its Initialize returned.
 * ClosePlugins disposes every instance and empties the collection.
 */
using EvteRexLogger;
using Microsoft.Extensions.DependencyInjection;
using PluginInterface.Types;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;

namespace PluginInterface
{
    [ExcludeFromCodeCoverage]
    public class PluginServices : IPluginHost
    {
        #region static fields

        /// <summary>
        /// Resolved once, when the class is first used, through the shared logger's service
        /// provider.
        /// </summary>
        private static ILog<PluginServices> Log { get; } = LogProvider.GetLogger().GetService<ILog<PluginServices>>();

        #endregion

        #region properties

        public AvailablePlugins PluginCollection { get; set; } = new AvailablePlugins();

        #endregion

        #region public methods
            
        public void FindPlugins(ref VeldaDor.Globalvars gv)
        {
            // Scans the application's base directory; appending the empty string leaves the path
            // unchanged.
            FindPlugins(AppDomain.CurrentDomain.BaseDirectory + "", ref gv);
        }

        public void FindPlugins(string filePath, ref VeldaDor.Globalvars globalVariables)
        {
            // Clearing drops entries from an earlier scan without calling Dispose on them;
            // ClosePlugins is the method that disposes them.
            PluginCollection.Clear();

            // Only the top folder is listed, not subfolders; a missing folder throws here, outside
            // the per-file try block, so the exception reaches the caller.
            var pluginCandidateFilePaths = Directory.GetFiles(filePath);

            foreach (var pluginCandidateFilePath in pluginCandidateFilePaths)
            {
                if (!IsPluginCandidate(pluginCandidateFilePath))
                {
                    continue;
                }

                // A failing file is logged and skipped so the remaining candidates still load;
                // plugins from that file that were added before the failure stay in the
                // collection.
                try
                {
                    AddPlugin(pluginCandidateFilePath, ref globalVariables);
                }
                catch (Exception ex)
                {
                    Log.Warning($"PluginServices.FindPlugins() triggered an Exception! Directory: {filePath}, File: {pluginCandidateFilePath}", ex);

                    // Only a ReflectionTypeLoadException carries per-type loader errors; any other
                    // exception gets just the single warning above.
                    if (!(ex is ReflectionTypeLoadException reflectionTypeLoadException))
                    {
                        continue;
                    }

                    foreach (var loaderException in reflectionTypeLoadException.LoaderExceptions)
                    {
                        Log.Warning($"LoaderException:", loaderException);
                    }
                }
            }
        }

        /// <summary>
        /// Both checks are case-sensitive and use the whole path, folders included:
        /// "C:\plg\lib.dll" passes, "C:\app\plgA.DLL" fails on the extension, and "C:\app\a.dll"
        /// fails for lacking "plg".
        /// </summary>
        private static bool IsPluginCandidate(string filePath)
        {
            if (!Path.GetExtension(filePath).Equals(".dll"))
            {
                return false;
            }

            if (!filePath.Contains("plg"))
            {
                return false;
            }

            return true;
        }

        public void ClosePlugins()
        {
            // If one Dispose throws, the remaining instances are not disposed and the collection
            // is not cleared.
            foreach (AvailablePlugin plugin in PluginCollection)
            {
                plugin.Instance.Dispose();
                plugin.Instance = null;
            }

            PluginCollection.Clear();
        }

        public void AddPlugin(string pluginPath, ref VeldaDor.Globalvars gv)
        {
            try
            {
                // Nothing checks for duplicates, so calling AddPlugin twice with the same path
                // adds a second set of instances.
                var assemblyFile = Assembly.LoadFrom(pluginPath);
                Type[] loadedTypes;
                try
                {
                    loadedTypes = assemblyFile.GetTypes();
                }
                catch (ReflectionTypeLoadException typeLoadException)
                {
                    // Types whose base lies in an assembly this runtime lacks (a WPF window under
                    // Mono) stay out; the types that did load are still searched for plugins.
                    loadedTypes = typeLoadException.Types.Where(type => type != null).ToArray();
                }
                var assemblyTypes = new List<Type>(loadedTypes);

                foreach (var assemblyType in assemblyTypes)
                {
                    // GetInterfaces includes interfaces inherited from base types; the matched
                    // type needs a public parameterless constructor, otherwise Activator throws.
                    if (!assemblyType.GetInterfaces().Contains(typeof(IPlugin)))
                    {
                        continue;
                    }

                    var plugin = new AvailablePlugin
                    {
                        AssemblyPath = pluginPath,
                        Instance = (IPlugin)Activator.CreateInstance(assemblyType)
                    };
                    // Host is set before Initialize so the plugin can already reach this host
                    // while it initializes.
                    plugin.Instance.Host = this;

                    // No sensor index is passed, so the default of -1 applies.
                    plugin.Instance.Initialize(ref gv);

                    PluginCollection.Add(plugin);
                    plugin = null;
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown after logging, so when the call comes from FindPlugins
                // it is logged a second time.
                Log.Warning("Unexpected Exception", ex);
                throw;
            }
        }

        #endregion
    }
}
