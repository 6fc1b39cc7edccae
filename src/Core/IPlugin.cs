using System;

namespace Sollano.Framework.Core
{
	/// <summary>
	/// Provides a contract for Services that can be automatically loaded, constructed, and linked together
	/// to form an Application in a fashion where most of the variables and management services
	/// is handled by the Sollano Framework itself.
	/// </summary>
	public interface IPlugin : IDisposable
	{
		/// <summary>
		/// Initializes the plugin, as well as links it to the Root Service Provider,
		/// which provides access to all other components in the system.
		/// 
		/// Note that services can add themselves to this object so that other services can
		/// retrieve them.
		/// </summary>
		/// <param name="provider"></param>
		/// <returns></returns>
		bool LoadPlugin(IRootServiceProvider provider);

		/// <summary>
		/// Initializes the plugin, as well as links it to the Root Service Provider,
		/// which provides access to all other components in the system.
		/// 
		/// Note that services can add themselves to this object so that other services can
		/// retrieve them.
		/// 
		/// If you pass a start, Start is invoked right away as well.
		/// </summary>
		/// <param name="provider"></param>
		/// <param name="start"></param>
		/// <returns></returns>
		bool LoadPlugin(IRootServiceProvider provider, bool start);

        /// <summary>
        /// Starts the Plugin so that it runs.
        /// 
        /// If the plugin had already been started, it will return false.  This
        /// allows other plugins to call Start on a given plugin, which will just log
        /// a warning if it has already been started.
        /// </summary>
        /// <returns>True if Successful, false if it was already started</returns>
        bool Start();

        /// <summary>
        /// Stops the plugin
        /// 
        /// If the plugin was not running, then it will just return false.  This
        /// allows other plugins to call Stop on a given plugin, which will just log
        /// a warning is has already been stopped.
        /// </summary>
        /// <returns>True if successful, false if it had already been stopped</returns>
        bool Stop();

        /// <summary>
        /// whether or not the plugin is running
        /// </summary>
        bool Running { get; }
	}
}
