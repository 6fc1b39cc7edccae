using System;

namespace Sollano.Framework.Core
{
	/// <summary>
    /// Provides a contract for services that can be retrieved by type, and optionally
    /// by name.
    /// </summary>
    public interface IServiceProvider
    {
        /// <summary>
        /// Gets an instance of an object that implements the specified type.
        /// </summary>
        /// <typeparam name="T">specify the type you'd like to resolve an instance for</typeparam>
        /// <returns>an instance of the type specifed, or null if not located.</returns>
        T GetService<T>() where T : class;

        /// <summary>
        /// Returns an object with the specified name.
        /// </summary>
        /// <typeparam name="T">specify the type you'd like to resolve an instance for</typeparam>
        /// <param name="name">the name specified when the service was added</param>
        /// <returns>an instance of the type that matches the name specified, or null if not located.</returns>
        T GetService<T>(string name) where T : class;

        /// <summary>
        /// Lists all services of a given type
        /// </summary>
        /// <typeparam name="T">the type to attempt to list</typeparam>
        /// <returns>an array of all services of the given type</returns>
        string[] ListServices<T>() where T : class;
    }
}
