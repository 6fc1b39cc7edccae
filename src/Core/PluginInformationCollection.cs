using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Sollano.Framework.Core.Reflection;

namespace Sollano.Framework.Core {
    /// <summary>
    /// Handle plugin dependecy.
    /// </summary>
    public class PluginInformationCollection {
        /// <summary>
        /// This holds every exposed service from every plugin added so far, duplicates included.
        /// </summary>
        private List<TypeInformation> _exposedServices;
        /// <summary>
        /// This holds the dependencies that no added plugin has satisfied yet.
        /// </summary>
        private List<TypeInformation> _serviceDependencies;
        /// <summary>
        /// The plugins are kept in load order, with each plugin after the ones whose services it
        /// needs.
        /// </summary>
        private List<PluginInformation> _pluginInformations;

        #region Constructors
        /// <summary>
        /// Creates an empty <see cref="PluginInformationCollection"/>.
        /// </summary>
        public PluginInformationCollection() {
            _exposedServices = new List<TypeInformation>();
            _serviceDependencies = new List<TypeInformation>();
            _pluginInformations = new List<PluginInformation>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns an array of exposed services.
        /// </summary>
        public TypeInformation[] ExposedServices {
            get {
                return _exposedServices.ToArray();
            }
        }

        /// <summary>
        /// Returns an array of service dependecies.
        /// </summary>
        /// <value>The service dependencies.</value>
        public TypeInformation[] ServiceDependencies {
            get {
                return _serviceDependencies.ToArray();
            }
        }

        /// <summary>
        /// Returns an array of plugin informations.
        /// </summary>
        public PluginInformation[] Plugins {
            get {
                PluginInformation[] result = new PluginInformation[_pluginInformations.Count];

                _pluginInformations.CopyTo(result, 0);

                return result;
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// Adds plugin informations to this collection.
        /// </summary>
        public void Add(ICollection<PluginInformation> plugins) {
            // The plugins are added one at a time, so the final order depends on the order of this
            // input.
            foreach(PluginInformation plugin in plugins) {
                Add(plugin);
            }
        }

        /// <summary>
        /// Adds an collection of plugins to this collection.
        /// </summary>
        public void Add(PluginInformationCollection plugins) {
            foreach(PluginInformation plugin in plugins.Plugins) {
                Add(plugin);
            }
        }

        /// <summary>
        /// Adds a plugin to this collection.
        /// </summary>
        public void Add(PluginInformation plugin) {
            // The first plugin skips the ordering work; its dependencies count as unresolved.
            if(_pluginInformations.Count == 0) {
                _exposedServices.AddRange(plugin.ExposedServices);
                _serviceDependencies.AddRange(plugin.ServiceDependencies);
                _pluginInformations.Add(plugin);
            }
            else {
                // See what services this plugin provides and requires
                ReadOnlyCollection<TypeInformation> plgExpServices = plugin.ExposedServices;
                List<TypeInformation> plgDepServices = new List<TypeInformation>(plugin.ServiceDependencies);

                // Add the newly discovered exposed services to the list
                _exposedServices.AddRange(plgExpServices);

                // Remove any foreign service dependencies fulfilled by this plugin
                // from our list of loaded dependencies yet to be fulfilled
                int i;
                TypeInformation serviceDependency;
                for(i = 0; i < _serviceDependencies.Count; i++) {
                    serviceDependency = _serviceDependencies[i];
                    // Open dependencies that the new plugin provides are removed, and the index
                    // steps back after each removal so no element is skipped.
                    if(plgExpServices.Contains(serviceDependency)) {
                        _serviceDependencies.Remove(serviceDependency);
                        i--;
                    }
                }

                // Remove any local service dependencies fulfilled by foreign plugins
                // from this plugins list of unfulfilled dependencies
                int j;
                TypeInformation svcDependency;
                for(j = 0; j < plgDepServices.Count; j++) {
                    svcDependency = plgDepServices[j];
                    // A dependency that is still open is dropped from this plugin's own list, so
                    // it does not affect where this plugin is placed.
                    if(_serviceDependencies.Contains(svcDependency)) {
                        plgDepServices.RemoveAt(j);
                        j--;
                    }
                }

                // Insert the plugin
                if(plgDepServices.Count == 0) {
                    // A plugin with nothing left to resolve goes to the front.
                    _pluginInformations.Insert(0, plugin);
                }
                else {
                    int pos = -1;
                    // The placement is after the last plugin that supplies any of its needs; pos
                    // goes up to the greatest providing index.
                    while(plgDepServices.Count > 0) {
                        int idx = plgDepServices.Count - 1;
                        TypeInformation dependedService = plgDepServices[idx];

                        int k = -1;

                        // The first plugin exposing the service is used, and the loop stops once k
                        // is found.
                        for(int i2 = 0; i2 < _pluginInformations.Count && k == -1; i2++) {
                            foreach(TypeInformation svc in _pluginInformations[i2].ExposedServices) {
                                if(svc.Equals(dependedService)) {
                                    k = i2;
                                    break;
                                }
                            }
                        }

                        if(k == -1) {
                            // An unmet need is recorded as open for later plugins to satisfy.
                            _serviceDependencies.Add(dependedService);
                        }
                        else {
                            pos = Math.Max(pos, k);
                        }
                        plgDepServices.RemoveAt(idx);
                    }

                    // If nothing was found, pos stays -1 and the plugin is inserted at the start.
                    _pluginInformations.Insert(pos + 1, plugin);
                }

                // Plugins placed earlier that need a service of this plugin, or of a plugin moved
                // here, go right behind it, keeping their order.
                List<TypeInformation> movedServices = new List<TypeInformation>(plgExpServices);
                int at = _pluginInformations.IndexOf(plugin);
                // end stays the first index behind the plugin and the ones moved so far.
                int end = at + 1;
                for(int m = 0; m < at; ) {
                    PluginInformation earlier = _pluginInformations[m];
                    if(new List<TypeInformation>(earlier.ServiceDependencies).Exists(movedServices.Contains)) {
                        _pluginInformations.RemoveAt(m);
                        at--;
                        _pluginInformations.Insert(end - 1, earlier);
                        movedServices.AddRange(earlier.ExposedServices);
                    }
                    else {
                        m++;
                    }
                }
            }
        }
        #endregion
    }
}
