namespace Sollano.Framework.Core
{
	/// <summary>
    /// Takes a root service provider as an argument
    /// </summary>
    /// <param name="rootProvider">The root service provider, which you would
    /// use to resolve dependencies within the same instance container.
    /// </param>
    public delegate T ServiceCreatorCallback<T>(IRootServiceProvider rootProvider);

    /// <summary>
    /// A container construct that can contain objects and links objects with specific
    /// names to those objects the user uses to retrieve them.
    /// </summary>
    public interface IServiceContainer : IServiceProvider
    {
        /// <summary>
        /// Whether this service container is active.
        /// </summary>
        bool Active { get; set; }

        /// <summary>
        /// Adds a service to this container.
        /// </summary>
        /// <typeparam name="T">The service type to add</typeparam>
        /// <param name="callback">A callback that is invoked when the underlying
        /// service needs to be created.</param>
        void AddService<T>(ServiceCreatorCallback<T> callback);

        /// <summary>
        /// Adds a named service
        /// </summary>
        /// <typeparam name="T">the type of service to add.</typeparam>
        /// <param name="callback">A callback that is invoked when the underlying
        /// service needs to be created</param>
        /// <param name="name">the name of this service</param>
        void AddService<T>(ServiceCreatorCallback<T> callback, string name);

        /// <summary>
        /// adds a service to this container
        /// </summary>
        /// <typeparam name="T">The type of service to add</typeparam>
        /// <param name="service">an instance of service to add</param>
        void AddService<T>(T service);

        /// <summary>
        /// Adds a service to this container
        /// </summary>
        /// <typeparam name="T">The type of service to add</typeparam>
        /// <param name="service">Service instance to add</param>
        /// <param name="name">the name of this service</param>
        void AddService<T>(T service, string name);
    }
}
