using System;
using System.Collections.Generic;

using System.IO;

namespace Sollano.Framework.IO
{
	/// <summary>
	/// Represents any kind of media of files
	/// </summary>
	public interface IFilesSource : IDisposable
	{
		/// <summary>
		/// Name of the file source (unique)
		/// </summary>
		string Name { get; }

		/// <summary>
		/// Adds an alias definition for a certain location.
		/// </summary>
		/// <param name="alias"></param>
		/// <param name="path"></param>
		void AddDefinedPath(string alias, string path);

		/// <summary>
		/// Whether the file exists in the source
		/// </summary>
		/// <param name="path">The path of the item to check for</param>
		/// <param name="recurse">If path doesn't exist, search all children</param>
		/// <returns></returns>
		bool FileExists(string path, bool recurse);

		/// <summary>
		/// Returns a stream for the specified item.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="recurse"></param>
		/// <returns></returns>
		Stream GetFile(string path, bool recurse);
		/// <summary>
		/// Resolves path under the location registered for alias through AddDefinedPath.
		/// </summary>
		Stream GetFile(string alias, string path, bool recurse);

		/// <summary>
		/// Gets a file cursor
		/// </summary>
		/// <param name="path"></param>
		/// <param name="recurse"></param>
		/// <param name="searchPattern"></param>
		/// <returns></returns>
		IEnumerable<string> GetFiles(string path, bool recurse, string searchPattern);
		/// <summary>
		/// Enumerates files under the location registered for alias, using the same recurse and
		/// searchPattern rules as the overload without an alias.
		/// </summary>
		IEnumerable<string> GetFiles(string alias, string path, bool recurse, string searchPattern);

		/// <summary>
		/// Tries to get a file.  This is best for when you don't mind if the file
		/// is not found.  If it is found, then stream will point to an INITIALIZED
		/// stream source, otherwise stream will be set to null and the method
		/// returns false to indicate where it is.
		/// </summary>
		/// <param name="path">The path to the object</param>
		/// <param name="recurse">If not finding this item, search sub-directories</param>
		/// <param name="stream">A stream to bind the item to, otherwise null.</param>
		/// <returns>TRUE if found, FALSE if not</returns>
		bool TryGetFile(string path, bool recurse, out Stream stream);
		/// <summary>
		/// Looks path up under the location registered for alias. On false the stream is null, and
		/// on true the caller owns the open stream.
		/// </summary>
		bool TryGetFile(string alias, string path, bool recurse, out Stream stream);
	}
}
