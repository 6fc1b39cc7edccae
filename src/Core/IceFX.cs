using System.IO;
using System.Windows.Forms;

namespace Sollano.Framework.Core
{
    /// <summary>
    /// Starts the framework from its configuration file and holds the root service provider.
    /// </summary>
    public static class IceFX
    {
        private static IRootServiceProvider _serviceProvider;

        /// <summary>
        /// The root service provider made by Initialize; null before it.
        /// </summary>
        public static IRootServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
        }

        /// <summary>
        /// Registers the configuration and the plugin service, then loads the plugins stage by
        /// stage as the configuration says. Relative references and directories are taken from
        /// the program's folder.
        /// </summary>
        /// <param name="configurationFile">The XML configuration file</param>
        /// <returns>Whether every plugin started</returns>
        public static bool Initialize(string configurationFile)
        {
            XmlFileConfigurationService configuration = new XmlFileConfigurationService(configurationFile);
            RootServiceProvider provider = new RootServiceProvider();
            PluginService pluginService = new PluginService(provider);
            IServiceContainer container = provider.CreateContainer();
            container.AddService<IConfigurationService>(configuration);
            container.AddService<IPluginService>(pluginService);
            _serviceProvider = provider;

            pluginService.AssembliesToIgnore = configuration.GetAssembliesToIgnore();
            foreach (string reference in configuration.References)
            {
                pluginService.ReferenceAssembly(Path.Combine(Application.StartupPath, reference + ".dll"));
            }

            bool success = true;
            for (int stage = 0; stage < configuration.NumberOfStages; stage++)
            {
                switch (configuration.LoadMethod)
                {
                    case PluginLoadMethod.StagedLoadingByDirectories:
                        foreach (string directory in configuration.GetDirectoriesForStage(stage))
                        {
                            success &= pluginService.RunPlugins(pluginService.LoadPluginInformations(Path.Combine(Application.StartupPath, directory)));
                        }
                        break;
                    case PluginLoadMethod.StagedLoadingByTypes:
                        foreach (string plugin in configuration.GetPluginsForStage(stage))
                        {
                            success &= pluginService.RunReferencedPlugin(plugin);
                        }
                        break;
                    case PluginLoadMethod.StagedLoadingByFullyQualifiedTypes:
                        foreach (string plugin in configuration.GetPluginsForStage(stage))
                        {
                            success &= pluginService.RunPlugin(plugin);
                        }
                        break;
                }
            }
            return success;
        }
    }
}
