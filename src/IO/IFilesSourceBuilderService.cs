using Sollano.Framework.Core;

namespace Sollano.Framework.IO
{
	/// <summary>
	/// Builds a new FilesSource using the Configuration of the
	/// main plugin installation.
	/// </summary>
	public interface IFilesSourceBuilderService
	{
		/// <summary>
		/// Creates a new file source by using the main configuration
		/// data or any other data sources provided to the builder.
		/// </summary>
		/// <param name="name">The name of the new source</param>
		/// <param name="configKey">The key to look for</param>
		/// <param name="configuration">The configuration source to use</param>
		/// <returns></returns>
		IFilesSource Create(string name, string configKey, IConfigurationService configuration);
	}
}
