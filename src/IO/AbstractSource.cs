using System;
using System.Collections.Generic;
using System.IO;

namespace Sollano.Framework.IO {
    /// <summary>
    /// A read-only file source built on a few source specific members. Each alias added with
    /// AddDefinedPath stands for a path inside the source; an alias the source does not know finds
    /// nothing.
    /// </summary>
    /// <typeparam name="T">The type of the streams the source opens.</typeparam>
    public abstract class AbstractSource<T> : IFilesSource where T : Stream {
        readonly string _name;
        readonly Dictionary<string, string> _definedPaths = new Dictionary<string, string>();

        /// <summary>
        /// Initializes a new instance of the AbstractSource class.
        /// </summary>
        /// <param name="name">The name of this source.</param>
        protected AbstractSource(string name) {
            _name = name;
        }

        /// <summary>
        /// Gets the name of this source.
        /// </summary>
        public string Name {
            get {
                return _name;
            }
        }

        /// <summary>
        /// Gets or sets the time to sleep between operations, as configured.
        /// </summary>
        public int SleepTime { get; set; }

        public void AddDefinedPath(string alias, string path) {
            _definedPaths[alias] = path;
        }

        public bool FileExists(string path, bool recurse) {
            return ResolveFileName(path, recurse).Length > 0;
        }

        /// <summary>
        /// Opens a file for reading, or gives null when it is not found.
        /// </summary>
        public Stream GetFile(string path, bool recurse) {
            string resolvedName = ResolveFileName(path, recurse);
            if(resolvedName.Length == 0) {
                return null;
            }
            return SpecificGetFile(resolvedName, FileMode.Open, FileAccess.Read);
        }

        public Stream GetFile(string alias, string path, bool recurse) {
            string definedPath = GetDefinedPath(alias, path);
            return definedPath == null ? null : GetFile(definedPath, recurse);
        }

        public abstract IEnumerable<string> GetFiles(string path, bool recurse, string searchPattern);

        public IEnumerable<string> GetFiles(string alias, string path, bool recurse, string searchPattern) {
            string definedPath = GetDefinedPath(alias, path);
            return definedPath == null ? new string[0] : GetFiles(definedPath, recurse, searchPattern);
        }

        public bool TryGetFile(string path, bool recurse, out Stream stream) {
            try {
                stream = GetFile(path, recurse);
            }
            catch(Exception) {
                stream = null;
            }
            return stream != null;
        }

        public bool TryGetFile(string alias, string path, bool recurse, out Stream stream) {
            string definedPath = GetDefinedPath(alias, path);
            stream = null;
            return definedPath != null && TryGetFile(definedPath, recurse, out stream);
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases what the source holds; the base holds nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
        }

        /// <summary>
        /// The path inside the source that alias and path stand for, or null for an unknown alias.
        /// </summary>
        protected string GetDefinedPath(string alias, string path) {
            string definedPath;
            if(!_definedPaths.TryGetValue(alias, out definedPath)) {
                return null;
            }
            return Path.Combine(definedPath, path);
        }

        /// <summary>
        /// Resolves a file name.
        /// </summary>
        /// <param name="path">The path to resolve.</param>
        /// <param name="recurse">True if sub-folders should be searched else False.</param>
        /// <returns>The resolved file name or an empty string if path can't be resolved.</returns>
        protected abstract string ResolveFileName(string path, bool recurse);

        /// <summary>
        /// Retrieves a stream corresponding a resolved file name.
        /// </summary>
        protected abstract T SpecificGetFile(string resolvedName, FileMode fileMode, FileAccess access);
    }
}
