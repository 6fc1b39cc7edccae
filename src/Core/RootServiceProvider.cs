using System.Collections.Generic;

namespace Sollano.Framework.Core
{
    /// <summary>
    /// Keeps a stack of service containers and looks services up from the newest active container
    /// to the oldest.
    /// </summary>
    public class RootServiceProvider : IRootServiceProvider
    {
        /// <summary>
        /// Oldest first.
        /// </summary>
        private readonly List<IServiceContainer> _containers = new List<IServiceContainer>();

        public IServiceContainer CreateContainer()
        {
            IServiceContainer container = new ServiceContainer(this);
            _containers.Add(container);
            return container;
        }

        public void RemoveContainer(IServiceContainer container)
        {
            _containers.Remove(container);
        }

        public T GetService<T>() where T : class
        {
            return GetService<T>(string.Empty);
        }

        public T GetService<T>(string name) where T : class
        {
            return FindService<T>(0, name);
        }

        public T GetService<T>(IServiceContainer startingContainer) where T : class
        {
            return GetService<T>(startingContainer, string.Empty);
        }

        /// <summary>
        /// A container that is not on the stack finds nothing.
        /// </summary>
        public T GetService<T>(IServiceContainer startingContainer, string name) where T : class
        {
            int oldest = _containers.IndexOf(startingContainer);
            return oldest < 0 ? null : FindService<T>(oldest, name);
        }

        /// <summary>
        /// The names of the services of type T in every active container, each once.
        /// </summary>
        public string[] ListServices<T>() where T : class
        {
            List<string> names = new List<string>();
            foreach (IServiceContainer container in _containers)
            {
                if (!container.Active)
                {
                    continue;
                }
                foreach (string name in container.ListServices<T>())
                {
                    if (!names.Contains(name))
                    {
                        names.Add(name);
                    }
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// Searches the active containers from the newest down to the one at index oldest.
        /// </summary>
        private T FindService<T>(int oldest, string name) where T : class
        {
            for (int i = _containers.Count - 1; i >= oldest; i--)
            {
                if (!_containers[i].Active)
                {
                    continue;
                }
                T service = _containers[i].GetService<T>(name);
                if (service != null)
                {
                    return service;
                }
            }
            return null;
        }
    }
}
