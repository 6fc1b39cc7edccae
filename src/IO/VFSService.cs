/*
 * Combines several files sources into one virtual file system that is queried in list order. The
 * constructor reads the VFS configuration section and resolves a root path. For each FilesSource
 * entry, it asks the builder registered under that entry's Type to create a source, then registers
 * the entry's DefinedPath aliases on it. Single-file lookups return the first source's hit, so
 * earlier sources shadow later ones, while GetFiles concatenates the results of all sources. The
 * static StringComparer is also used by VirtualDirectory for name lookups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sollano.Framework.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Forms;

namespace Sollano.Framework.IO
{
  public class VFSService : IVFSService, IFilesSource, IDisposable
  {
    private string _name;
    private string _path;
    private bool _disposed;
    /// <summary>
    /// Order matters: lookups stop at the first source that answers.
    /// </summary>
    private List<IFilesSource> _sources = new List<IFilesSource>();
    /// <summary>
    /// VirtualDirectory dictionaries capture this comparer when they are constructed, so replacing
    /// it only affects directories created afterwards.
    /// </summary>
    private static CaseCultureStringComparer _stringComparer = new CaseCultureStringComparer(false);

    public string Name
    {
      get { return _name; }
    }

    public string Path
    {
      get { return _path; }
    }

    public static CaseCultureStringComparer StringComparer
    {
      get { return _stringComparer; }
      set 
      {
        if (value == null)
        {
          throw new ArgumentNullException("stringComparer can't be null.");
        }

        _stringComparer = value; 
      }
    }

    /// <summary>
    /// Without a configuration service, the name and path stay null and no sources are created.
    /// </summary>
    internal VFSService(Sollano.Framework.Core.IServiceProvider serviceProvider)
    {
      IConfigurationService configurationService = serviceProvider.GetService<IConfigurationService>();
      
      if (configurationService != null)
      {
        _name = configurationService.ReadValue("VFS", "Name", string.Empty);
        string path = configurationService.ReadValue("VFS", "Path", string.Empty);
        
        // An empty path uses the discovery service's path if one exists, otherwise the startup
        // folder. A relative path such as "Data" is combined with the startup folder.
        if (string.IsNullOrEmpty(path))
        {
          IPathDiscoveryService pathDiscoveryService = serviceProvider.GetService<IPathDiscoveryService>();

          if (pathDiscoveryService != null)
          {
            _path = pathDiscoveryService.Path;
          }
          else
          {
            _path = Application.StartupPath;
          }
        }
        else if (System.IO.Path.IsPathRooted(path))
        {
          _path = path;
        }
        else
        {
          _path = System.IO.Path.Combine(Application.StartupPath, path);
        }

        // Create sources
        string[] filesSourcesPaths = configurationService.GetPaths("VFS/FilesSource", "Name");

        // Each returned path is one FilesSource entry; its Type picks the builder registered under
        // that key, such as "Zip" or "Memory" in VFSServicePlugin.
        foreach (string filesSourcePath in filesSourcesPaths)
        {
          string type = configurationService.ReadValue(filesSourcePath, "Type", string.Empty);
          string name = configurationService.ReadValue(filesSourcePath, "Name", string.Empty);

          // The entry's own path is passed as configKey so the builder reads its settings from
          // this entry.
          IFilesSource filesSource = serviceProvider.GetService<IFilesSourceBuilderService>(type).Create(name, filesSourcePath, configurationService);
          
          // A builder may return null; such entries are skipped and their defined paths are not
          // read.
          if (filesSource != null)
          {
            // Register defined paths
            string[] definedPathsPaths = configurationService.GetPaths(filesSourcePath + "/DefinedPath", "Name");

            foreach (string definedPathPath in definedPathsPaths)
            {
              // This reuses name to hold the alias; the source's name has already been passed to
              // Create.
              name = configurationService.ReadValue(definedPathPath, "Name", string.Empty);              
              string definedPath = configurationService.ReadValue(definedPathPath, "Path", string.Empty);              

              filesSource.AddDefinedPath(name, definedPath);
            }

            _sources.Add(filesSource);
          }
        }
      }
    }

    #region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // The guard makes repeated Dispose calls dispose the sources only once.
      if (!_disposed)
      {
        // Sources are disposed only on the Dispose() path. From the finalizer they are left alone,
        // since they may already have been finalized.
        if (disposing)
        {
          // Dispose managed resources
          foreach (IFilesSource source in _sources)
          {
            source.Dispose();  
          }
        }

        _disposed = true;
      }
    }

    ~VFSService()
    {
      Dispose(false);
    }

    #endregion

    /// <summary>
    /// The source is appended last, so it is consulted after every source added earlier.
    /// </summary>
    public void AddSource(IFilesSource source)
    {
      if (source == null)
      {
        throw new ArgumentNullException("source can't be null.");
      }

      _sources.Add(source);
    }

    /// <summary>
    /// The name must match exactly under InvariantCulture, which is case-sensitive. A missing name
    /// throws IOException rather than returning null.
    /// </summary>
    public IFilesSource GetSource(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException("name can't be null.");
      }

      foreach (IFilesSource source in _sources)
      {
        if (source.Name.Equals(name, StringComparison.InvariantCulture))
        {
          return source;
        }
      }

      throw new IOException(string.Format("The source {0} doesn't exist.", name));
    }

    /// <summary>
    /// Only the first source with this name is considered. If it isn't writable, this throws even
    /// when a later source with the same name is writable.
    /// </summary>
    public IWritableFilesSource GetWritableSource(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        throw new ArgumentNullException("name can't be null.");
      }

      foreach (IFilesSource source in _sources)
      {
        if (source.Name.Equals(name, StringComparison.InvariantCulture))
        {
          IWritableFilesSource writableSource = source as IWritableFilesSource;

          if (writableSource != null)
          {
            return writableSource;
          }

          throw new IOException(string.Format("The source {0} is not a IWritableFilesSource.", name));
        }
      }

      throw new IOException(string.Format("The source {0} doesn't exist.", name));
    }

    /// <summary>
    /// The alias goes only to sources held now; sources added later do not receive it.
    /// </summary>
    public void AddDefinedPath(string alias, string path)
    {
      foreach (IFilesSource source in _sources)
      {
        source.AddDefinedPath(alias, path);
      }
    }

    /// <summary>
    /// Returns true as soon as one source reports the file; the remaining sources are not queried.
    /// </summary>
    public bool FileExists(string path, bool recurse)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null.");
      }

      foreach (IFilesSource source in _sources)
      {
        if (source.FileExists(path, recurse))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Returns the first non-null stream; null means no source had the file.
    /// </summary>
    public Stream GetFile(string path, bool recurse)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null.");
      }

      foreach (IFilesSource source in _sources)
      {
        Stream stream = source.GetFile(path, recurse);
        if (stream != null)
        {
          return stream;
        }
      }

      return null;
    }

    /// <summary>
    /// Same first-hit rule as the single-path overload, but each source resolves the path under the
    /// given alias.
    /// </summary>
    public Stream GetFile(string alias, string path, bool recurse)
    {
      if (string.IsNullOrEmpty(alias))
      {
        throw new ArgumentNullException("alias can't be null.");
      }

      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null.");
      }

      foreach (IFilesSource source in _sources)
      {
        Stream stream = source.GetFile(alias, path, recurse);
        if (stream != null)
        {
          return stream;
        }
      }

      return null;
    }

    /// <summary>
    /// The final assignment is needed because, with no sources, the loop never runs and the out
    /// parameter must still be set.
    /// </summary>
    public bool TryGetFile(string path, bool recurse, out Stream stream)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null.");
      }

      foreach (IFilesSource source in _sources)
      {
        if (source.TryGetFile(path, recurse, out stream))
        {
          return true;
        }
      }

      stream = null;

      return false;
    }

    public bool TryGetFile(string alias, string path, bool recurse, out Stream stream)
    {
      if (string.IsNullOrEmpty(alias))
      {
        throw new ArgumentNullException("alias can't be null.");
      }

      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null.");
      }

      foreach (IFilesSource source in _sources)
      {
        if (source.TryGetFile(alias, path, recurse, out stream))
        {
          return true;
        }
      }

      stream = null;

      return false;
    }

    /// <summary>
    /// Results are concatenated in source order without removing duplicates, so a path present in
    /// two sources can appear twice.
    /// </summary>
    public IEnumerable<string> GetFiles(string path, bool recurse, string searchPattern)
    {
      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null.");
      }

      if (string.IsNullOrEmpty(searchPattern))
      {
        throw new ArgumentNullException("searchPattern can't be null");
      }

      List<string> files = new List<string>();

      foreach (IFilesSource source in _sources)
      {
        files.AddRange(source.GetFiles(path, recurse, searchPattern));
      }

      return files;
    }

    /// <summary>
    /// Same concatenation as the overload above, but each source resolves the path under the given
    /// alias.
    /// </summary>
    public IEnumerable<string> GetFiles(string alias, string path, bool recurse, string searchPattern)
    {
      if (string.IsNullOrEmpty(alias))
      {
        throw new ArgumentNullException("alias can't be null.");
      }

      if (string.IsNullOrEmpty(path))
      {
        throw new ArgumentNullException("path can't be null.");
      }

      if (string.IsNullOrEmpty(searchPattern))
      {
        throw new ArgumentNullException("searchPattern can't be null.");
      }

      List<string> files = new List<string>();

      foreach (IFilesSource source in _sources)
      {
        files.AddRange(source.GetFiles(alias, path, recurse, searchPattern));
      }

      return files;
    }
  }
}
