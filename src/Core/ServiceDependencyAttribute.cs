using System;

namespace Sollano.Framework.Core {
    /// <summary>
    /// Names a service that a plugin needs before it can run.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ServiceDependencyAttribute : Attribute {
        private readonly Type _serviceType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceDependencyAttribute"/> class.
        /// </summary>
        /// <param name="serviceType">The type of the service needed.</param>
        public ServiceDependencyAttribute(Type serviceType) {
            _serviceType = serviceType;
        }

        /// <summary>
        /// Gets the type of the service needed.
        /// </summary>
        public Type ServiceType {
            get {
                return _serviceType;
            }
        }
    }
}
