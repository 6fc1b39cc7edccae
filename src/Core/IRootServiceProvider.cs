namespace Sollano.Framework.Core
{
	/// <summary>
    /// A master Locator class that permits IoC type service injection of
    /// registered services of any type.
    /// </summary>
    public interface IRootServiceProvider : IServiceProvider
    {
        /// <summary>
        /// Creates a new ServiceContainer that is delegated to the bottom of the container stack.
        /// The newest container is always called, until you discard it, which drops this object
        /// back to the next in the cue since it is disposed.
        /// </summary>
        /// <returns>A new service container</returns>
        IServiceContainer CreateContainer();

        /// <summary>
        /// Gets rid of the specified container, removing it from the stack
        /// </summary>
        /// <param name="container">the container to remove</param>
        void RemoveContainer(IServiceContainer container);

        /// <summary>
        /// GetService<Type></Type> that doesn't permit names.
        /// </summary>
        /// <typeparam name="T">The type to load</typeparam>
        /// <param name="startingContainer">Limits services accessed to those that
        /// exist at the point of this container and above.  Parent containers will be
        /// ignored.</param>
        /// <returns></returns>
        T GetService<T>(IServiceContainer startingContainer) where T: class;

        /// <summary>
        /// Same as GetService(container, type) but accepts a name reference as well.
        /// </summary>
        /// <typeparam name="T">The type to load</typeparam>
        /// <param name="startingContainer">Limits services accessed to those that
        /// exist at the point of this container and above.  Parent containers will be
        /// ignored.</param>
        /// <param name="name">The specific named service to return</param>
        /// <returns>Type - The service, or null if not found</returns>
        T GetService<T>(IServiceContainer startingContainer, string name) where T : class;

    }
}
