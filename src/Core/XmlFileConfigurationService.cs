using System;
using System.Collections.Generic;
using System.IO;

namespace Sollano.Framework.Core
{
	/// <summary>
	/// Reads the plugin startup setup under Sollano/Core and forwards every other settings call to
	/// one XmlHandler bound to the given file.
	/// </summary>
	public class XmlFileConfigurationService : IConfigurationService, IPluginStartupConfiguration
    {
        private XmlHandler _xmlHandler;

        //default items
        private string _xmlDataStoreName;
        private bool _pluginInfoInitialized;
        private PluginLoadMethod _loadMethod;

        //for use later by these methods
        private string[] _stages;

        public XmlFileConfigurationService(string xmlDataStoreName)
        {
            if (string.IsNullOrEmpty(xmlDataStoreName))
            {
                throw new ArgumentNullException("xmlDataStoreName");
            }
            
            _xmlDataStoreName = xmlDataStoreName;
            // Auto-save is on, so every write or delete rewrites the whole file straight away.
            _xmlHandler = new XmlHandler(_xmlDataStoreName,true);
        }


        //get configuration values where we know what it is, but not how many there are

        /// <summary>
        /// Gets the Load method for plugins
        /// 
        /// Looks for Sollano/Core -> Mode
        /// 
        /// Options are: ByDirectories, ByTypes, ByFullTypes
        /// </summary>
        public PluginLoadMethod LoadMethod
        {
            get
            {
                // Mode is read as an attribute of the Sollano/Core element. When it is absent or
                // empty, the default "" selects DoNotLoadPlugins.
                switch (_xmlHandler.ReadValue<string>(@"Sollano/Core","Mode",""))
                {
                    case "":
                        _loadMethod = PluginLoadMethod.DoNotLoadPlugins;
                        break;
                    case "ByDirectories":
                        _loadMethod = PluginLoadMethod.StagedLoadingByDirectories;
                        break;
                    case "ByTypes":
                        _loadMethod = PluginLoadMethod.StagedLoadingByTypes;
                        break;
                    // Both spellings map to the same load method.
                    case "ByAssemblyQualifedTypes":
                    case "ByFullTypes":
                        _loadMethod = PluginLoadMethod.StagedLoadingByFullyQualifiedTypes;
                        break;
                    // Any other text throws, so an unknown Mode stops startup instead of falling
                    // back to loading no plugins.
                    default:
                        throw new ArgumentException("Unknown mode specified in Sollano/Core", "LoadMethod");
                }

                // The flag is set only after a recognised mode. The other accessors read
                // LoadMethod once, only to fill _loadMethod.
                _pluginInfoInitialized = true;

                return _loadMethod;
            }
        }

        /// <summary>
        /// gets a list of assembly names to load
        /// 
        /// Uses Sollano/Core/References -> Assembly
        /// 
        /// Format is the name of the Assembly to load without any path or filename extension
        /// 
        /// Ex:
        /// 
        /// 	<Sollano>
        /// 	  <Core>
        /// 		<References Path="">
        /// 		  <Assembly>Framework/Core</Assembly>
        /// 		  <Assembly>Framework/Windows</Assembly>
        /// 		  <Assembly>Framework/Math</Assembly>
        /// 		</References>	  
        /// 	  </Core>
        /// 	</Sollano>
        /// </summary>
        public string[] References
        {
            get
            {
                if (!_pluginInfoInitialized)
                {
                    // Only the side effect matters: _loadMethod and the flag get filled, and an
                    // unknown Mode throws here.
                    LoadMethod.ToString();
                }

                // Each entry is a References element that carries a Path attribute, for example
                // "Sollano/Core/References[@Path='lib']". References elements without Path are
                // not listed.
                string[] paths = _xmlHandler.GetPaths(@"Sollano/Core/References", "Path");

                List<string> list = new List<string>();

                foreach (string path in paths)
                {
                    // An empty or missing Path gives ".", so Assembly "Framework.Core" becomes
                    // ".\Framework.Core" on Windows.
                    string subpath = _xmlHandler.ReadValue<string>(path, "Path", ".");
                    string[] assemblies = _xmlHandler.ReadValueArray<string>(path,"Assembly");

                    for (int i=0; i<assemblies.Length; i++)
                    {
                        list.Add(Path.Combine(subpath, assemblies[i]));
                    }
                }

                return list.ToArray();
            }
        }

        //these items below will change how many stages of loading that there are

        /// <summary>
        /// Number of stages to load
        /// 
        /// Uses Sollano/Core -> Plugins or Sollano/Core -> PluginDirectories
        /// 
        /// Format is the name of the stage with the plugins to load
        /// 
        /// Note that the groups sorted so that you can have your own relative priority system,
        /// where you would prefix each group by its priority.
        /// 
        /// For example:
        /// 
        ///	<Sollano>
        ///	  <Core>
        ///		<Plugins>
        ///		  <!-- All of these might need certain child frameworks in order to start properly -->
        ///		  <Group001>
        ///			<!-- This might start other child frameworks like rendering, etc -->
        ///			<Plugin>Plugin1</Plugin>
        ///		  </Group001>
        ///		  <Group002>
        ///			<!-- Other child frameworks etc -->
        ///			<Plugin>Plugin2</Plugin>
        ///		  </Group002>
        /// 		<Group003>
        ///			<!-- This run graphical code -->
        ///			<Plugin>Plugin3</Plugin>
        ///		  </Group003>
        ///		</Plugins>
        ///	  </Core>
        ///	</Sollano>
        /// </summary>
        public int NumberOfStages
        {
            get
            {
                if (!_pluginInfoInitialized)
                {
                    LoadMethod.ToString();
                }

                // The stage list is read once and then reused until ReloadConfiguration.
                if (_stages == null)
                {
                    // Stages are Plugins or PluginDirectories elements under Sollano/Core that
                    // carry a Stage attribute, for example "Sollano/Core/Plugins[@Stage='001']".
                    // Every mode except ByDirectories uses Plugins.
                    if (_loadMethod == PluginLoadMethod.StagedLoadingByDirectories)
                    {
                        _stages = _xmlHandler.GetPaths(@"Sollano/Core/PluginDirectories", "Stage");
                    }
                    else
                    {
                        _stages = _xmlHandler.GetPaths(@"Sollano/Core/Plugins", "Stage");
                    }
                }
                
                // Sorting the whole paths orders them by Stage value, because the prefix is the
                // same. "10" sorts before "9", so Stage values need zero padding, such as 009 and
                // 010.
                Array.Sort(_stages);

                return _stages.Length;
            }
        }

        /// <summary>
        /// Gets the Plugins to load for a specified stage
        /// 
        /// Uses Sollano/Core/Plugins -> Plugin
        /// 
        /// Format is either the Fully qualified type name of the plugin to load
        /// -or-
        /// The assembly name of the plugin.
        /// 
        /// This depends on which Load method you are using
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        public string[] GetPluginsForStage(int stage)
        {
            if (!_pluginInfoInitialized)
            {
                LoadMethod.ToString();
            }
            if (_stages == null)
            {
                NumberOfStages.ToString();
            }
            // stage is a zero-based index into the sorted stages, and an index out of range
            // throws. Reads the text of each Plugin child.
            return _xmlHandler.ReadValueArray<string>(_stages[stage],"Plugin");
        }

        /// <summary>
        /// Gets the Directories with plugins for the method of loading
        /// 
        /// Uses Sollano/Core/PluginDirectories -> Directory
        /// 
        /// Format is the name of the directory(s) to scan for plugins
        /// </summary>
        /// <param name="stage"></param>
        /// <returns></returns>
        public string[] GetDirectoriesForStage(int stage)
        {
            if (!_pluginInfoInitialized)
            {
                LoadMethod.ToString();
            }
            if (_stages == null)
            {
                NumberOfStages.ToString();
            }

            // Same indexing as GetPluginsForStage, but reads the Directory children of the stage
            // element.
            return _xmlHandler.ReadValueArray<string>(_stages[stage], "Directory");
        }

        public string[] GetAssembliesToIgnore()
        {
            if (!_pluginInfoInitialized)
            {
                LoadMethod.ToString();
            }
            // The ignore list does not depend on the load mode. A missing Ignore element gives an
            // empty array.
            return _xmlHandler.ReadValueArray<string>(@"Sollano/Core/Ignore","Assembly");
        }

        #region IConfigurationService Members

        public void WriteClass<T>(string settingPath, T value) where T : class
        {
            _xmlHandler.WriteClass<T>(settingPath,value);
        }

        public void WriteValue<T>(string settingPath, string valueAttributeName, T value) where T : IConvertible
        {
            _xmlHandler.WriteValue(settingPath, valueAttributeName, value);
        }

        public void WriteValueArray<T>(string settingPath, string valueElementName, T[] values) where T : IConvertible
        {
            _xmlHandler.WriteValueArray<T>(settingPath, valueElementName, values);
        }

        public T ReadClass<T>(string settingPath) where T : class
        {
            return _xmlHandler.ReadClass<T>(settingPath);
        }

        public T ReadValue<T>(string settingPath, string valueAttributeName, T defaultValue) where T : IConvertible
        {
            return _xmlHandler.ReadValue(settingPath, valueAttributeName, defaultValue);
        }

        public T[] ReadValueArray<T>(string settingPath, string valueElementName) where T : IConvertible
        {
            return _xmlHandler.ReadValueArray<T>(settingPath, valueElementName);
        }

        public void DeleteElement(string settingPath)
        {
            _xmlHandler.DeleteElement(settingPath);	
        }

        public string[] GetPaths(string path, string attributeName)
        {
            return _xmlHandler.GetPaths(path, attributeName);	
        }

        public void ReloadConfiguration()
        {
            // Re-reads the file and its LoadFromFile documents; the load method and the stage list
            // are read again from it.
            _xmlHandler.Reload(_xmlDataStoreName);
            _pluginInfoInitialized = false;
            _stages = null;
        }

        #endregion IConfigurationService members
    }
}
