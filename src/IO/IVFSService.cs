using System;

namespace Sollano.Framework.IO
{
	/// <summary>
	/// Compression choices for stored content. None leaves the data unchanged.
	/// </summary>
	public enum CompressionAlgorithm
	{
		None,
		GZip,
		Deflate,
	}

	/// <summary>
	/// Combines several file sources under one namespace. Each source's files are reached with its
	/// Name as a path prefix.
	/// </summary>
	public interface IVFSService : IFilesSource, IDisposable
	{
		/// <summary>
		/// Adds an IContentSource that is then accessible based off the
		/// factory and the ContentSource's for files.
		/// 
		/// This tries to get the source name and get a "Virtual" Prefix for each item the IContentSource provides where
		/// 'this' is the IContentSource:
		/// 
		/// this.Name/file/path/item.type....
		/// </summary>
		/// <param name="source"></param>
		void AddSource(IFilesSource source);

		/// <summary>
		/// Gets a known ContentSource by its given name.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		IFilesSource GetSource(string name);

		/// <summary>
		/// Gets a known WritableContentSource by its given name.
		/// </summary>
		/// <param name="name">the name of the source to find</param>
		/// <returns></returns>
		IWritableFilesSource GetWritableSource(string name);
	}
}
