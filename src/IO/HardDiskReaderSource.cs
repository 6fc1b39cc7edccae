using System.Collections.Generic;
using System.IO;

namespace Sollano.Framework.IO
{
  /// <summary>
  /// Reads the files of a folder. Names inside the source are relative to the folder.
  /// </summary>
  public class HardDiskReaderSource : AbstractSource<FileStream>
  {
    private readonly string _folder;

    /// <summary>
    /// Create a read-only source over a folder
    /// </summary>
    public HardDiskReaderSource(string name, string folder)
      : base(name)
    {
      _folder = folder;
    }

    public override IEnumerable<string> GetFiles(string path, bool recurse, string searchPattern)
    {
      return ListFiles(_folder, path, recurse, searchPattern);
    }

    protected override string ResolveFileName(string path, bool recurse)
    {
      return ResolveFileName(_folder, path, recurse);
    }

    protected override FileStream SpecificGetFile(string resolvedName, FileMode fileMode, FileAccess access)
    {
      return new FileStream(Path.Combine(_folder, resolvedName), fileMode, access);
    }

    /// <summary>
    /// The path itself when the file is in the folder; with recurse, else the first file of that
    /// name below the path's directory; else "".
    /// </summary>
    internal static string ResolveFileName(string folder, string path, bool recurse)
    {
      string fileName = Path.Combine(folder, path);
      if (File.Exists(fileName))
      {
        return path;
      }
      string directory = Path.GetDirectoryName(fileName);
      if (recurse && Directory.Exists(directory))
      {
        foreach (string file in Directory.GetFiles(directory, Path.GetFileName(fileName), SearchOption.AllDirectories))
        {
          return RelativeName(folder, file);
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// The files under path that match searchPattern, relative to the folder; none when the
    /// directory is missing.
    /// </summary>
    internal static IEnumerable<string> ListFiles(string folder, string path, bool recurse, string searchPattern)
    {
      List<string> result = new List<string>();
      string directory = Path.Combine(folder, path);
      if (Directory.Exists(directory))
      {
        foreach (string file in Directory.GetFiles(directory, searchPattern, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
        {
          result.Add(RelativeName(folder, file));
        }
      }
      return result;
    }

    /// <summary>
    /// The file's name relative to the folder, without the "." parts of the path it was found by.
    /// </summary>
    private static string RelativeName(string folder, string file)
    {
      return Path.GetFullPath(file).Substring(Path.GetFullPath(folder).Length).TrimStart(Path.DirectorySeparatorChar);
    }
  }
}
