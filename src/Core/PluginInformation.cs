using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using Sollano.Framework.Core.Reflection;

namespace Sollano.Framework.Core {
    /// <summary>
    /// Gets stored information about a plugin.
    /// </summary>
    [Serializable]
    public class PluginInformation {
        private List<TypeInformation> _exposedServices;
        private List<TypeInformation> _serviceDependencies;
        private TypeInformation _typeInfo;
        private bool _isPlugin;

        /// <summary>
        /// Gets the services the plugin depends on.
        /// </summary>
        /// <value>The service types the plugin depends on.</value>
        public ReadOnlyCollection<TypeInformation> ServiceDependencies {
            get {
                // Each call wraps the list again; the list itself cannot be changed from outside.
                return _serviceDependencies.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets the services exposed by the plugin.
        /// </summary>
        /// <value>The exposed services.</value>
        public ReadOnlyCollection<TypeInformation> ExposedServices {
            get {
                return _exposedServices.AsReadOnly();
            }
        }

        /// <summary>
        /// Gets assembly qualified type name of the plugin or service.
        /// </summary>
        /// <value>The assembly qualified type name.</value>
        public TypeInformation TypeInformation {
            get {
                return _typeInfo;
            }
        }

        /// <summary>
        /// Gets assembly name of the plugin.
        /// </summary>
        /// <value>The name of the assembly.</value>
        public AssemblyName AssemblyName {
            get {
                return _typeInfo.AssemblyName;
            }
        }

        /// <summary>
        /// Gets fully qualified name of the plugin type.
        /// </summary>
        /// <value>The fully qualified name of the plugin or service type.</value>
        public string FullyQualifiedTypeName {
            get {
                return _typeInfo.FullyQualifiedTypeName;
            }
        }

        /// <summary>
        /// Gets a boolean value idicating if the type has been cheacked to implement IPlugin.
        /// </summary>
        /// <value>true if the type is plugin; otherwise false.</value>
        public bool IsPlugin {
            get {
                return _isPlugin;
            }
        }

        /// <summary>
        /// Create an instance of the PluginInformation class.
        /// </summary>
        /// <param name="type">The plugin type.</param>
        public PluginInformation(Type type) {
            if(type == null) {
                throw new ArgumentNullException("type");
            }

            _exposedServices = new List<TypeInformation>();
            _serviceDependencies = new List<TypeInformation>();
            _typeInfo = new TypeInformation(type);

            // GetInterface takes the full name, so an IPlugin with the same name from another
            // assembly would also match.
            if(type.GetInterface(typeof(IPlugin).FullName) == null) {
                // A non-plugin type keeps empty service lists.
                _isPlugin = false;
            }
            else {
                // It's a plugin.
                _isPlugin = true;

                // Inherited attributes are included, so a subclass also exposes the dependencies
                // and services declared on its base classes.
                object[] dependencyAttributes = type.GetCustomAttributes(typeof(ServiceDependencyAttribute), true);
                foreach(ServiceDependencyAttribute serviceDependency in dependencyAttributes) {
                    _serviceDependencies.Add(new TypeInformation(serviceDependency.ServiceType));
                }

                object[] exposedAttributes = type.GetCustomAttributes(typeof(ExposedServiceAttribute), true);
                foreach(ExposedServiceAttribute exposedService in exposedAttributes) {
                    _exposedServices.Add(new TypeInformation(exposedService.ServiceType));
                }
            }
        }
    }
}
