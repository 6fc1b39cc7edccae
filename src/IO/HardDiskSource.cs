using System.Collections.Generic;
using System.IO;

namespace Sollano.Framework.IO
{
  /// <summary>
  /// Reads and writes the files of a folder. Names inside the source are relative to the folder.
  /// </summary>
  public class HardDiskSource : AbstractWritableSource<FileStream>
  {
    private readonly string _folder;

    /// <summary>
    /// Create a source over a folder
    /// </summary>
    public HardDiskSource(string name, string folder)
      : base(name)
    {
      _folder = folder;
    }

    public override IEnumerable<string> GetFiles(string path, bool recurse, string searchPattern)
    {
      return HardDiskReaderSource.ListFiles(_folder, path, recurse, searchPattern);
    }

    protected override string ResolveFileName(string path, bool recurse)
    {
      return HardDiskReaderSource.ResolveFileName(_folder, path, recurse);
    }

    protected override FileStream SpecificGetFile(string resolvedName, FileMode fileMode, FileAccess access)
    {
      return new FileStream(Path.Combine(_folder, resolvedName), fileMode, access);
    }

    /// <summary>
    /// Creates the file and the folders it lies in.
    /// </summary>
    protected override FileStream SpecificCreateFile(string resolvedName)
    {
      string fileName = Path.Combine(_folder, resolvedName);
      Directory.CreateDirectory(Path.GetDirectoryName(fileName));
      return new FileStream(fileName, FileMode.Create, FileAccess.Write);
    }

    protected override void SpecificDeleteFile(string resolvedName)
    {
      File.Delete(Path.Combine(_folder, resolvedName));
    }
  }
}
