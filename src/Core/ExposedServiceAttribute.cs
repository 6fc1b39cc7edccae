using System;

namespace Sollano.Framework.Core {
    /// <summary>
    /// Names a service that a plugin provides once it runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class ExposedServiceAttribute : Attribute {
        private readonly Type _serviceType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExposedServiceAttribute"/> class.
        /// </summary>
        /// <param name="serviceType">The type of the service provided.</param>
        public ExposedServiceAttribute(Type serviceType) {
            _serviceType = serviceType;
        }

        /// <summary>
        /// Gets the type of the service provided.
        /// </summary>
        public Type ServiceType {
            get {
                return _serviceType;
            }
        }
    }
}
