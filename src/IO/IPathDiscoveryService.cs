namespace Sollano.Framework.IO
{
	/// <summary>
	/// Represents an interface that provides a physical path within a
	/// given file system, like a folder under "My Games"
	/// </summary>
	public interface IPathDiscoveryService
	{
		/// <summary>
		/// The path of the discovered service
		/// </summary>
		string Path { get; }
	}
}
