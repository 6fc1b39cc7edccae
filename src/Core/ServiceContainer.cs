using System;
using System.Collections.Generic;

namespace Sollano.Framework.Core
{
    /// <summary>
    /// Holds services by type and name. A service added without a name has the empty name.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        private readonly IRootServiceProvider _rootProvider;
        private readonly Dictionary<Type, Dictionary<string, object>> _services;
        private bool _active;

        /// <summary>
        /// Create an active container whose creation callbacks get the given root provider
        /// </summary>
        public ServiceContainer(IRootServiceProvider rootProvider)
        {
            _rootProvider = rootProvider;
            _services = new Dictionary<Type, Dictionary<string, object>>();
            _active = true;
        }

        /// <summary>
        /// Whether the root provider searches this container.
        /// </summary>
        public bool Active
        {
            get { return _active; }
            set { _active = value; }
        }

        public void AddService<T>(ServiceCreatorCallback<T> callback)
        {
            AddService<T>(callback, string.Empty);
        }

        public void AddService<T>(ServiceCreatorCallback<T> callback, string name)
        {
            Add(typeof(T), callback, name);
        }

        public void AddService<T>(T service)
        {
            AddService<T>(service, string.Empty);
        }

        public void AddService<T>(T service, string name)
        {
            Add(typeof(T), service, name);
        }

        public T GetService<T>() where T : class
        {
            return GetService<T>(string.Empty);
        }

        /// <summary>
        /// A service added as a callback is created on the first call and kept.
        /// </summary>
        public T GetService<T>(string name) where T : class
        {
            Dictionary<string, object> services;
            object service;
            if (!_services.TryGetValue(typeof(T), out services) || !services.TryGetValue(name, out service))
            {
                return null;
            }
            ServiceCreatorCallback<T> callback = service as ServiceCreatorCallback<T>;
            if (callback != null)
            {
                service = callback(_rootProvider);
                services[name] = service;
            }
            return service as T;
        }

        public string[] ListServices<T>() where T : class
        {
            Dictionary<string, object> services;
            if (!_services.TryGetValue(typeof(T), out services))
            {
                return new string[0];
            }
            return new List<string>(services.Keys).ToArray();
        }

        /// <summary>
        /// A second service of the same type and name replaces the first.
        /// </summary>
        private void Add(Type type, object service, string name)
        {
            if (!_services.ContainsKey(type))
            {
                _services.Add(type, new Dictionary<string, object>());
            }
            _services[type][name] = service;
        }
    }
}
