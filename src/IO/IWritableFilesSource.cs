using System;

using System.IO;

namespace Sollano.Framework.IO
{
	/// <summary>
	/// Represents any kind of media that is writable for files
	/// and storage
	/// </summary>
	public interface IWritableFilesSource : IFilesSource, IDisposable
	{
		/// <summary>
		/// Creates a new, empty file on the disk, and returns a stream with which to write to it.
		/// 
		/// This destroys any file already at the location.
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		Stream CreateFile(string path);
		/// <summary>
		/// Creates the file under the location registered for definedPathAlias and replaces any
		/// file already there.
		/// </summary>
		Stream CreateFile(string definedPathAlias, string path);

		/// <summary>
		/// Deletes a file on the filesystem.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="recurse">If file doesn't exist, search all sub-filesystems for this file</param>
		/// <returns></returns>
		bool DeleteFile(string path, bool recurse);
		/// <summary>
		/// Deletes path under the location registered for definedPathAlias. With recurse,
		/// sub-filesystems are searched when it is not found.
		/// </summary>
		bool DeleteFile(string definedPathAlias, string path, bool recurse);

		/// <summary>
		/// Tries to create a file.  This is best for when you don't mind if the file
		/// can't be created.  If the file is created, then stream will point to an INITIALIZED
		/// stream writer, otherwise stream will be set to null and the method
		/// returns false to indicate that it didn't work.
		/// </summary>
		/// <param name="path">The path to the object</param>
		/// <param name="stream">A stream to bind the item to, otherwise null.</param>
		/// <returns>TRUE if created, FALSE if not</returns>
		bool TryCreateFile(string path, out Stream stream);
		/// <summary>
		/// Creates the file under the aliased location. On false the stream is null, and on true
		/// the caller owns it.
		/// </summary>
		bool TryCreateFile(string definedPathAlias, string path, out Stream stream);

		/// <summary>
		/// Tries to delete a file using a path that exists in the FileSystem.
		/// 
		/// Most exceptions will be eaten by this method, so if it fails, then
		/// it will not stop the Computer From Working.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="recurse">If file doesn't exist, search all sub-filesystems for this file</param>
		/// <returns></returns>
		bool TryDeleteFile(string path, bool recurse);
		/// <summary>
		/// Deletes under the aliased location and absorbs most exceptions, reporting failure as
		/// false.
		/// </summary>
		bool TryDeleteFile(string definedPathAlias, string path, bool recurse);
	}
}
