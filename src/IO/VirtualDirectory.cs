/*
 * Models an in-memory tree of directory and file names, such as the entries of a zip archive.
 * BuildTree and AddFile(string) split a full name on both separator characters, create any missing
 * intermediate directories, and attach a VirtualFile at the leaf that keeps the full name.
 * SearchFile and SearchFiles walk down from this directory along a path, skipping "." segments.
 * They then look up one name or collect every name matching a wildcard pattern, and can descend
 * into subdirectories. Child lookups use VFSService.StringComparer.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace Sollano.Framework.IO
{
  public class VirtualDirectory
  {
    private readonly string _name;
    private readonly VirtualDirectory _parent;

    /// <summary>
    /// Keyed by child name using the comparer current at construction, which decides whether names
    /// differing only in case collide.
    /// </summary>
    private Dictionary<string, VirtualDirectory> _directories = new Dictionary<string, VirtualDirectory>(VFSService.StringComparer);
    private Dictionary<string, VirtualFile> _files = new Dictionary<string, VirtualFile>(VFSService.StringComparer);

    // Properties

    public string Name
    {
      get { return _name;}
    }

    public VirtualDirectory Parent
    {
      get { return _parent;}
    }

    /// <summary>
    /// Yields from the live dictionary, so adding a child while enumerating makes the enumerator
    /// throw InvalidOperationException.
    /// </summary>
    public IEnumerable<VirtualDirectory> Directories
    {
      get 
      {
        foreach (VirtualDirectory directory in _directories.Values)
        {
          yield return directory;
        }
      }
    }

    public IEnumerable<VirtualFile> Files
    {
      get
      {
        foreach (VirtualFile file in _files.Values)
        {
          yield return file;
        }
      }
    }

    public bool HasSubdirectories
    {
      get { return _directories.Count > 0; }
    }

    public bool HasFiles
    {
      get { return _files.Count > 0; }
    }

    // Constructor

    public VirtualDirectory(string name, VirtualDirectory parent)
    {
      // The parent may be null, as for a root; only the name is required.
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException("name can't be null or empty.");
      }

      _name = name;      
      _parent = parent;
    }

    // Methods

    public void AddDirectory(VirtualDirectory directory)
    {
      if (directory == null)
      {
        throw new ArgumentNullException("directory can't be null.");
      }

      // A duplicate name is ignored silently: the first directory is kept and the new one's
      // contents are not merged.
      if (_directories.ContainsKey(directory.Name))
      {
        return;
      }

      _directories.Add(directory.Name, directory);
    }

    public void AddFile(VirtualFile file)
    {
      if (file == null)
      {
        throw new ArgumentNullException("file can't be null.");
      }

      // A duplicate file name is ignored; the first VirtualFile stays.
      if (_files.ContainsKey(file.Name))
      {
        return;
      }

      _files.Add(file.Name, file);
    }

    public void AddFile(string resolvedName)
    {
      if (string.IsNullOrEmpty(resolvedName))
      {
        throw new ArgumentNullException("resolvedName can't be null or empty.");
      }

      // RemoveEmptyEntries makes leading, trailing and doubled separators harmless: "a//b/c.txt"
      // gives a, b and c.txt.
      string[] names = resolvedName.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar}, StringSplitOptions.RemoveEmptyEntries);
      VirtualDirectory current = this;
      int limit;

      // Every segment except the last is a directory; after the loop, limit indexes the file name.
      for (limit = 0; limit < names.Length - 1; limit++)
      {
        if ( current.ContainsDirectory(names[limit]) )
        {
          current = current.GetDirectory(names[limit]);
        }
        else
        {
          VirtualDirectory directory = new VirtualDirectory(names[limit], current);
          current.AddDirectory(directory);                              

          current = directory;
        }
      }

      // The VirtualFile keeps the full resolvedName as given, not just the leaf.
      current.AddFile(new VirtualFile(names[limit], resolvedName, current));                     
    }

    public bool ContainsDirectory(string subDirectoryName)
    {
      if (string.IsNullOrEmpty(subDirectoryName))
      {
        throw new ArgumentNullException("subDirectoryName can't be null or empty.");
      }

      return _directories.ContainsKey(subDirectoryName);
    }

    public VirtualDirectory GetDirectory(string subDirectoryName)
    {
      if (string.IsNullOrEmpty(subDirectoryName))
      {
        throw new ArgumentNullException("subDirectoryName can't be null or empty.");
      }

      // Throws KeyNotFoundException if the child is absent; the callers here check
      // ContainsDirectory first.
      return _directories[subDirectoryName];
    }

    public VirtualFile GetFile(string fileName)
    {
      if (string.IsNullOrEmpty(fileName))
      {
        throw new ArgumentNullException("fileName can't be null or empty.");
      }

      VirtualFile file;

      // A missing name leaves file null, so this returns null instead of throwing.
      _files.TryGetValue(fileName, out file);

      return file;
    }

    public VirtualFile SearchFile(string path, bool recurse)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null or empty.");
      }

      // These VirtualDirectory objects only carry segment names to MatchDirectories.
      List<VirtualDirectory> pathParts = new List<VirtualDirectory>();
      string[] parts = path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
      int limit;
      
      // The last part is the file name and is excluded, so "./textures/a.png" walks to textures
      // and looks for a.png.
      for (limit = 0; limit < parts.Length - 1; limit++)
      {
        if (VFSService.StringComparer.Compare(".", parts[limit]) != 0)
        {
          pathParts.Add(new VirtualDirectory(parts[limit], null));
        }
      }

      VirtualDirectory searchStart = MatchDirectories(pathParts);
      if (searchStart == null)
      {
        return null;
      }

      // With recurse, the file is also sought below the matched directory, so "textures/a.png" can
      // find textures/sub/a.png.
      return InternalSearchFile(searchStart, recurse, parts[limit]);
    }

    public IEnumerable<VirtualFile> SearchFiles(string path, bool recurse, string searchPattern)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null or empty.");
      }

      if (string.IsNullOrEmpty(searchPattern))
      {
        throw new ArgumentNullException("searchPattern can't be null or empty.");
      }

      List<VirtualDirectory> pathParts = new List<VirtualDirectory>();
      string[] parts = path.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);

      // Every segment is treated as a directory here, since the pattern names the files.
      for (int limit = 0; limit < parts.Length; limit++)
      {
        if (VFSService.StringComparer.Compare(".", parts[limit]) != 0)
        {
          pathParts.Add(new VirtualDirectory(parts[limit], null));
        }
      }

      // An unmatched path yields an empty list, not null.
      VirtualDirectory searchStart = MatchDirectories(pathParts);
      List<VirtualFile> files = new List<VirtualFile>();
      if (searchStart == null)
      {
        return files;
      }

      AddFiles(searchStart, recurse, searchPattern, files);      

      return files;
    }

    /// <summary>
    /// Only file entries create nodes. Directories exist only as intermediates of file names, so an
    /// empty directory entry in the zip leaves no node.
    /// </summary>
    public static VirtualDirectory BuildTree(ZipFile zip)
    {
      if (zip == null)
      {
        throw new ArgumentNullException("zip can't be null");
      }

      // The root's name is never compared against a path; searches match its children.
      VirtualDirectory root = new VirtualDirectory("Root", null);

      foreach (ZipEntry zipEntry in zip)
      {
        if (zipEntry.IsFile)
        {
          string[] names = zipEntry.Name.Split(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar}, StringSplitOptions.RemoveEmptyEntries);
          VirtualDirectory current = root;
          int limit;

          for (limit = 0; limit < names.Length - 1; limit++)
          {
            if (current.ContainsDirectory(names[limit]))
            {
              current = current.GetDirectory(names[limit]);
            }
            else
            {
              VirtualDirectory directory = new VirtualDirectory(names[limit], current);
              current.AddDirectory(directory);              

              current = directory;
            }
          }

          // The entry's full Name is stored alongside the leaf name.
          current.AddFile(new VirtualFile(names[limit], zipEntry.Name, current));          
        }
      }

      return root;
    }

    // Private methods

    private VirtualDirectory MatchDirectories(List<VirtualDirectory> toMatchPath)
    {
      if (toMatchPath == null)
      {
        throw new ArgumentNullException("toMatchPath can't be null.");
      }

      VirtualDirectory current = this;

      // Each segment must be a direct child of the previous one, and the first missing segment
      // ends the walk with null. An empty list returns this directory.
      for (int limit = 0; limit < toMatchPath.Count; limit++)
      {
        if (current.ContainsDirectory(toMatchPath[limit].Name))
        {
          current = current.GetDirectory(toMatchPath[limit].Name);
        }
        else
        {
          return null;
        }
      }

      return current;
    }

    private void AddFiles(VirtualDirectory searchStart, bool recurse, string searchPattern, List<VirtualFile> files)
    {
      if (searchStart == null)
      {
        throw new ArgumentNullException("searchStart can't be null.");
      }

      if (string.IsNullOrEmpty(searchPattern))
      {
        throw new ArgumentNullException("searchPattern can't be null or empty.");
      }
  
      if (files == null)
      {
        throw new ArgumentNullException("files can't be null.");
      }

      foreach (VirtualFile file in searchStart.Files)
      {
        // Matching is case-sensitive with a null culture, independent of
        // VFSService.StringComparer, so "*.PNG" does not match "a.png".
        if (PathUtilities.Matches(file.Name, searchPattern, true, null))
        {
          files.Add(file);
        }
      }

      // Depth-first: this directory's files come before those of its subdirectories.
      if (recurse)
      {
        foreach (VirtualDirectory directory in searchStart.Directories)
        {
          AddFiles(directory, recurse, searchPattern, files);
        }
      }
    }

    private VirtualFile InternalSearchFile(VirtualDirectory searchStart, bool recurse, string fileName)
    {
      if (searchStart == null)
      {
        throw new ArgumentNullException("searchStart can't be null.");
      }

      if (string.IsNullOrEmpty(fileName))
      {
        throw new ArgumentNullException("fileName can't be null.");
      }

      // This directory is searched first, then each subdirectory depth-first. With the same name
      // in several subdirectories, the hit depends on dictionary enumeration order.
      VirtualFile file = searchStart.GetFile(fileName);

      if (recurse && file == null)
      {
        foreach (VirtualDirectory directory in searchStart.Directories)
        {
          file = InternalSearchFile(directory, recurse, fileName);

          if (file != null)
          {
            break;
          }
        }
      }

      return file;
    }
  }
}
