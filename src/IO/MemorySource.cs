using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Sollano.Framework.IO
{
  /// <summary>
  /// Keeps files in memory, compressed with CompressionAlgorithm. A written file is listed once its
  /// stream is closed.
  /// </summary>
  public class MemorySource : AbstractWritableSource<Stream>
  {
    /// <summary>
    /// The stored bytes of each file. A closed MemoryStream still gives them through ToArray,
    /// which GZip and Deflate need: they write their last block only as they close.
    /// </summary>
    private readonly Dictionary<string, MemoryStream> _files = new Dictionary<string, MemoryStream>(VFSService.StringComparer);
    private readonly Dictionary<MemoryFileStream, string> _openFiles = new Dictionary<MemoryFileStream, string>();
    private VirtualDirectory _root = new VirtualDirectory("Root", null);

    /// <summary>
    /// Create an empty source
    /// </summary>
    public MemorySource(string name)
      : base(name)
    {
    }

    /// <summary>
    /// How the files are compressed in memory.
    /// </summary>
    public CompressionAlgorithm CompressionAlgorithm { get; set; }

    /// <summary>
    /// The starting buffer size of a new file.
    /// </summary>
    public int DefaultFilesSize { get; set; }

    public override IEnumerable<string> GetFiles(string path, bool recurse, string searchPattern)
    {
      List<string> result = new List<string>();
      foreach (VirtualFile file in _root.SearchFiles(path, recurse, searchPattern))
      {
        result.Add(file.CompleteName);
      }
      return result;
    }

    /// <summary>
    /// Lists a written file as its stream closes; streams opened for reading change nothing.
    /// </summary>
    internal void UpdateFileBuffer(MemoryFileStream stream)
    {
      string name;
      if (_openFiles.TryGetValue(stream, out name))
      {
        _openFiles.Remove(stream);
        _root.AddFile(name);
      }
    }

    protected override string ResolveFileName(string path, bool recurse)
    {
      VirtualFile file = _root.SearchFile(path, recurse);
      return file == null ? string.Empty : file.CompleteName;
    }

    protected override Stream SpecificGetFile(string resolvedName, FileMode fileMode, FileAccess access)
    {
      MemoryFileStream stream = new MemoryFileStream(new MemoryStream(_files[resolvedName].ToArray(), false), this);
      stream.SetCompression(CompressionAlgorithm, CompressionMode.Decompress);
      return stream;
    }

    protected override Stream SpecificCreateFile(string resolvedName)
    {
      MemoryStream data = new MemoryStream(DefaultFilesSize);
      MemoryFileStream stream = new MemoryFileStream(data, this);
      stream.SetCompression(CompressionAlgorithm, CompressionMode.Compress);
      _files[resolvedName] = data;
      _openFiles.Add(stream, resolvedName);
      return stream;
    }

    protected override void SpecificDeleteFile(string resolvedName)
    {
      _files.Remove(resolvedName);
      // A VirtualDirectory can't drop a file, so the tree is built again from the files left.
      _root = new VirtualDirectory("Root", null);
      foreach (string name in _files.Keys)
      {
        _root.AddFile(name);
      }
    }
  }
}
