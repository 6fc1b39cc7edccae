/*
 * Finds, loads and runs plugins, resolving their types against a set of assembly names the caller
 * has referenced. The discovery methods inspect assemblies inside a temporary AppDomain through
 * AssemblyQuery and return PluginInformation. The run methods turn that information into a Type
 * through LoadType, which first records the assembly in _references and then resolves the name
 * through GetType. RunPluginInternal checks required services against the root provider by calling
 * its generic parameterless GetService, creates the plugin, calls LoadPlugin and keeps the
 * instance in _pluginInstances, so a type that loaded successfully is not created again. Disposing
 * makes the loading and running methods throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using System.IO;
using Sollano.Framework.Core.Reflection;

namespace Sollano.Framework.Core
{
    /// <summary>
    /// Defines the core plugin management interfaces
    /// </summary>
    public class PluginService : IPluginService, ITypeResolutionService, IDisposable
    {
        /// <summary>
        /// Keyed by AssemblyName.FullName; ReferenceAssembly keeps the first name added under a
        /// key, so its CodeBase is the one GetAssembly and GetPathOfAssembly use.
        /// </summary>
        private readonly Dictionary<String, AssemblyName> _references;
        /// <summary>
        /// Keyed by Type.ToString(), the namespace-qualified name without the assembly part;
        /// GetType reads it only after Type.GetType has failed.
        /// </summary>
        private readonly Dictionary<String, Type> _cachedTypes;
        private readonly IRootServiceProvider _serviceProvider;
        /// <summary>
        /// Found on the runtime type of the provider. RunPlugins and RunPluginInternal call
        /// MakeGenericMethod on it, so it must be a generic method definition taking no arguments.
        /// </summary>
        private readonly MethodInfo _serviceProviderGetServiceMethod;
        private readonly List<IPlugin> _pluginInstances;
        private Boolean _disposed;
        /// <summary>
        /// Holds lower-cased file names including the extension, because they are compared against
        /// FileInfo.Name in LoadPluginInformations(string).
        /// </summary>
        private List<string> _assembliesToIgnore;

        /// <summary>
        /// Create an instance of a plugin service
        /// </summary>
        public PluginService(IRootServiceProvider parentProvider)
        {
            _references = new Dictionary<string, AssemblyName>();
            _cachedTypes = new Dictionary<string, Type>();
            _serviceProvider = parentProvider;
            _serviceProviderGetServiceMethod = _serviceProvider.GetType().GetMethod("GetService", Type.EmptyTypes);
            _assembliesToIgnore = new List<string>();
            _pluginInstances = new List<IPlugin>();
        }

        /// <summary>
        /// Gets/Sets the list of assemblies to not attemt to inspect for plugins
        /// </summary>
        public String[] AssembliesToIgnore
        {
            get { return _assembliesToIgnore.ToArray(); }
            set
            {
                // The setter replaces the whole list rather than adding to it.
                _assembliesToIgnore.Clear();
                foreach (String s in value)
                {
                    // Lower-casing here and at the comparison makes the ignore check
                    // case-insensitive, so "Foo.DLL" and "foo.dll" match.
                    _assembliesToIgnore.Add(s.ToLower());
                }
            }
        }

        #region IPluginService Members
        /// <summary>
        /// Gets the running instance of the plugin as requested in
        /// the loader's configuration settings
        /// </summary>
        /// <returns>The plugin instance, null if not found</returns>
        public IPlugin GetPlugin(PluginInformation plugin)
        {
            IPlugin pi = null;
            foreach (IPlugin plug in _pluginInstances)
            {
                // Matches the exact type only, so an instance of a subclass is not returned; the
                // result stays null when no plugin of that type has been run.
                if (plug.GetType().Equals(GetType(plugin.FullyQualifiedTypeName)))
                {
                    pi = plug;
                    break;
                }
            }
            return pi;
        }

        public PluginInformation LoadPluginInformation(string assemblyPath, string type)
        {
            // Reads only the assembly name from the file; the assembly is then inspected in the
            // temporary domain by the overload below.
            return LoadPluginInformation(System.Reflection.AssemblyName.GetAssemblyName(assemblyPath), type);
        }

        public PluginInformation LoadPluginInformation(AssemblyName assembly, string type)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }

            // A new domain is created for every call and unloaded in the finally block, so it is
            // released even when the query throws.
            AppDomain reflectOnlyDomain = AppDomain.CreateDomain("AssemblyQuery Loader");
            try
            {
                AssemblyQuery assemblyQuery = reflectOnlyDomain.CreateInstanceAndUnwrap("Sollano.Framework.Core",
                                                                                        "Sollano.Framework.Core.AssemblyQuery") as AssemblyQuery;

                return assemblyQuery.GetPluginInformation(assembly, type);
            }
            finally
            {
                AppDomain.Unload(reflectOnlyDomain);
            }
        }
        public PluginInformationCollection LoadPluginInformations(AssemblyName assembly)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            AppDomain reflectOnlyDomain = AppDomain.CreateDomain("AssemblyQuery Loader");
            List<PluginInformation> pis;
            try
            {
                AssemblyQuery assemblyQuery = reflectOnlyDomain.CreateInstanceAndUnwrap("Sollano.Framework.Core", 
                    "Sollano.Framework.Core.AssemblyQuery") as AssemblyQuery;

                // The list is taken out before the domain is unloaded, and the collection is built
                // from it afterwards in this domain.
                pis = assemblyQuery.GetPluginInformations(assembly);
            }
            finally
            {
                AppDomain.Unload(reflectOnlyDomain);
            }
            PluginInformationCollection collection = new PluginInformationCollection();
            // The cast selects the Add overload that takes a collection of items.
            collection.Add((ICollection<PluginInformation>)pis);
            return collection;
        }
        public PluginInformationCollection LoadPluginInformations(string directory)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            PluginInformationCollection information = new PluginInformationCollection();
            // A missing directory gives an empty collection instead of an exception.
            if (!Directory.Exists(directory))
            {
                return information;
            }
            DirectoryInfo infoDir = new DirectoryInfo(directory);
            // Searches subfolders too; the ignore check uses only the file name, so an ignored
            // name is skipped in every folder.
            foreach (FileInfo fi in infoDir.GetFiles("*.dll", SearchOption.AllDirectories))
            {
                String lowname = fi.Name.ToLower();
                if (_assembliesToIgnore.Contains(lowname))
                {
                    continue;
                }
                try
                {
                    AssemblyName name = AssemblyName.GetAssemblyName(fi.FullName);
                    information.Add(LoadPluginInformations(name));
                }
                catch (BadImageFormatException)
                {
                }
            }
            return information;

        }

        /// <summary>
        /// Runs a plugin
        /// </summary>
        /// <returns>false if the plugins fail, true otherwise</returns>
        public bool RunPlugin(PluginInformation plugin)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            if (plugin == null)
            {
                return false;
            }

            // Passes true, so the plugin's own service dependencies are checked before it is
            // created.
            return RunPluginInternal(LoadType(plugin.TypeInformation), true);


        }
        /// <summary>
        /// Runs the plugins in the correct order
        /// </summary>
        /// <returns>false if the plugins fail, true otherwise</returns>
        public bool RunPlugins(PluginInformationCollection plugins)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            if (plugins == null)
            {
                return false;
            }
            Type type;
            // The collection's combined dependencies are checked once, up front; if any service is
            // missing, false is returned before any plugin runs.
            foreach (TypeInformation dependency in plugins.ServiceDependencies)
            {
                type = LoadType(dependency);
                // Calls GetService<T>() on the provider for the dependency type; a null result
                // counts as an unavailable service.
                if (_serviceProviderGetServiceMethod.MakeGenericMethod(type).Invoke(_serviceProvider, null) == null)
                {
                    return false;
                }
            }
            Boolean success = true;
            foreach (var plug in plugins.Plugins)
            {
                // The &= operator does not short-circuit, so every plugin is attempted even after
                // one fails; the result is true only if each one succeeded or was already running.
                success &= RunPluginInternal(LoadType(plug.TypeInformation), false);
            }
            return success;
        }

        public virtual bool RunPlugin<T>()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            return RunPluginInternal(typeof(T), true);
        }
        public bool RunPlugin(String assemblyFullQualifiedName)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            // Uses the framework's Type.GetType, which does not consult _references, unlike
            // RunReferencedPlugin.
            return RunPluginInternal(Type.GetType(assemblyFullQualifiedName), true);
        }
        #endregion

        public void ReferenceAssembly(AssemblyName name)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            // Referencing the same assembly twice is a no-op.
            if (_references.ContainsKey(name.FullName))
            {
                return;
            }
            _references.Add(name.FullName, name);
        }
        public void ReferenceAssembly(String pathToAssembly)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            var asmName = AssemblyName.GetAssemblyName(pathToAssembly);
            ReferenceAssembly(asmName);
        }

        public bool RunReferencedPlugin(string typeName)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            // Resolves through this class's GetType, which falls back to the referenced
            // assemblies.
            return RunPluginInternal(GetType(typeName), true);
        }

        public Type LoadType(TypeInformation typeInformation)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            // The assembly has to be referenced first so GetType can search it when the framework
            // lookup fails.
            ReferenceAssembly(typeInformation.AssemblyName);
            return GetType(typeInformation.FullyQualifiedTypeName);
        }

        /// <summary>
        /// Returns true when the type is already running or loads successfully, and false for a
        /// null type, a missing service, a missing public parameterless constructor or a failed
        /// LoadPlugin.
        /// </summary>
        private Boolean RunPluginInternal(Type pluginType, Boolean checkDependencies)
        {
            if (_disposed)
            {
                throw new ObjectDisposedException("PluginService");
            }
            if (pluginType == null)
            {
                return false;
            }
            //check to see if the plugin has already been run
            foreach (IPlugin plugInstance in _pluginInstances)
            {
                Type instanceType = plugInstance.GetType();
                // An exact type match returns true at once, without checking dependencies or
                // creating a second instance.
                if (instanceType.Equals(pluginType))
                {
                    return true;
                }
            }

            if (checkDependencies)
            {
                // Built from the type only to read the services it declares it needs.
                PluginInformation pluginInformation = new PluginInformation(pluginType);

                //make sure all the dependencies are available
                foreach (var dependency in pluginInformation.ServiceDependencies)
                {
                    Type servicePluginType = LoadType(dependency);
                    if (_serviceProviderGetServiceMethod.MakeGenericMethod(servicePluginType).Invoke(_serviceProvider, null) == null)
                    {
                        return false;
                    }
                }
            }


            // Only a public parameterless constructor is accepted, and the type must implement
            // IPlugin or the cast below throws.
            var ctor = pluginType.GetConstructor(Type.EmptyTypes);
            if (ctor == null)
            {
                return false;
            }
            var newPluginInstance = (IPlugin)ctor.Invoke(null);
            if (newPluginInstance == null)
            {
                return false;
            }
            // An instance that fails to load is disposed and not kept, so a later call will try to
            // create it again.
            if (!newPluginInstance.LoadPlugin(_serviceProvider))
            {
                newPluginInstance.Dispose();
                return false;
            }

            // Only loaded plugins are kept; Dispose(true) disposes each of them.
            _pluginInstances.Add(newPluginInstance);

            return true;
        }

        #region ITypeResolutionService Members

        /// <summary>
        /// Searches in this order: the executing assembly, the referenced assemblies loaded from
        /// their CodeBase, then the executing assembly's own static references. throwOnError only
        /// rethrows exceptions; an assembly that is simply not found still returns null.
        /// </summary>
        public Assembly GetAssembly(AssemblyName name, Boolean throwOnError)
        {
            try
            {
                if (Assembly.GetExecutingAssembly().GetName().FullName == name.FullName)
                {
                    return Assembly.GetExecutingAssembly();
                }
                //first check any dynamically referenced assemblies
                if (_references.ContainsKey(name.FullName))
                {
                    //could be a loaded plugin
                    Assembly pluginAsm = Assembly.LoadFrom(_references[name.FullName].CodeBase);
                    if (pluginAsm != null)
                    {
                        return pluginAsm;
                    }

                }

                //now chech the referenced out of the box assemblies
                foreach (AssemblyName asmName in Assembly.GetExecutingAssembly().GetReferencedAssemblies())
                {
                    if (asmName.FullName == name.FullName)
                    {
                        Assembly pluginAsm = Assembly.Load(asmName);
                        if (pluginAsm != null)
                        {
                            return pluginAsm;
                        }
                    }
                }
            }
            catch
            {
                if (throwOnError)
                {
                    throw;
                }
            }
            return null;
        }


        /// <summary>
        /// Never throws; any failure gives null.
        /// </summary>
        public Assembly GetAssembly(AssemblyName name)
        {
            return GetAssembly(name, false);
        }

        /// <summary>
        /// Gives null for an assembly that was never referenced.
        /// </summary>
        public string GetPathOfAssembly(AssemblyName name)
        {
            if (!_references.ContainsKey(name.FullName))
            {
                return null;
            }
            return _references[name.FullName].CodeBase;
        }

        public Type GetType(String name, Boolean throwOnError, Boolean ignoreCase)
        {
            // The cache is looked up by the requested name. "Ns.Foo" can hit an entry stored under
            // Type.ToString(), but "Ns.Foo, Asm" never can.
            Type retType = Type.GetType(name, false, ignoreCase);
            if (retType == null && !_cachedTypes.TryGetValue(name, out retType))
            {
                //try to find it in the references
                foreach (AssemblyName assem in _references.Values)
                {
                    //this will cause the assembly to be loaded if it needs to (and cache it)
                    Assembly open = GetAssembly(assem);
                    //however, if someone managed to provide the assembly and have it load okay, but couldn't find the type, just keep going.
                    if (open == null)
                        continue;


                    // Each referenced assembly is searched without throwing; throwOnError applies
                    // once all of them lack the type.
                    retType = open.GetType(name, false, ignoreCase);
                    if (retType != null)
                    {
                        break;
                    }
                }
            }
            // A TypeLoadException is raised only when throwOnError is set and the framework
            // lookup, the cache and every referenced assembly have all failed.
            if (retType == null && throwOnError)
            {
                throw new TypeLoadException(string.Format("Type '{0}' was not found in the referenced assemblies.", name));
            }
            // Types found by any route are cached, including those Type.GetType found.
            CacheType(retType);
            return retType;
        }
        public Type GetType(string name, bool throwOnError)
        {
            return GetType(name, throwOnError, false);
        }
        public Type GetType(string name)
        {
            return GetType(name, false, false);
        }
        #endregion

        /// <summary>
        /// Passes false, so the finalizer does not touch the plugin instances, which may already
        /// have been finalized.
        /// </summary>
        ~PluginService()
        {
            Dispose(false);
        }

        protected virtual void Dispose(Boolean disposing)
        {
            // Plugins are disposed only by an explicit Dispose; the flag is set either way.
            if (disposing)
            {
                foreach (IPlugin plug in _pluginInstances)
                {
                    plug.Dispose();
                }
            }
            _disposed = true;
        }
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Once the plugins are disposed, the finalizer has nothing left to do.
            GC.SuppressFinalize(this);
        }

        #endregion

        private void CacheType(Type type)
        {
            if (type == null)
                return;
            // A null type is ignored, and the first type cached under a name is kept.
            if (!_cachedTypes.ContainsKey(type.ToString()))
                _cachedTypes.Add(type.ToString(), type);
        }
    }
}
