using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Sollano.Framework.IO {
    /// <summary>
    /// Represents a file source to read and write from/to a .zip file.
    /// </summary>
    public class ZipSource : AbstractWritableSource<Stream> {
        /// <summary>
        /// Both fields stay null until SetZipFile runs, and every file operation before that fails
        /// on a null reference.
        /// </summary>
        ZipFile _zip;
        VirtualDirectory _root;

        #region Construction
        /// <summary>
        /// Initializes a new instance of the ZipSource class.
        /// </summary>
        /// <param name="name">The name of this source.</param>
        public ZipSource(string name)
            : base(name) {
        }
        #endregion Construction

        /// <summary>
        /// Create/open a file stream.
        /// </summary>
        /// <param name="path">The path to the file to open/create.</param>
        /// <returns>The a stream corresponding to file or Stream.Null if the file can't created.</returns>
        public override Stream CreateFile(string path) {
            if(string.IsNullOrEmpty(path)) {
                throw new ArgumentNullException("path can't be null or empty.");
            }

            // The delete and the base create happen in one update, so any old entry of that name
            // is gone before the new stream is handed out.
            _zip.BeginUpdate();
            // The false argument is passed straight to DeleteFile; its meaning is set by the base
            // class.
            DeleteFile(path, false); // existing file have to be deleted before
            // The returned stream writes nothing yet; its content reaches the archive in a second
            // update when it is closed.
            Stream stream = base.CreateFile(path);
            _zip.CommitUpdate();

            return stream;
        }

        /// <summary>
        /// Retrieves an enumeration of all files that fit the search pattern.
        /// </summary>
        /// <param name="path">The path to search.</param>
        /// <param name="recurse">True if sub-folders should be searched else False.</param>
        /// <param name="searchPattern">The search pattern to use.</param>
        /// <returns>An IEnumerator with the files.</returns>
        public override IEnumerable<string> GetFiles(string path, bool recurse, string searchPattern) {
            if(string.IsNullOrEmpty(path)) {
                throw new ArgumentNullException("path can't be null or empty.");
            }
            if(string.IsNullOrEmpty(searchPattern)) {
                throw new ArgumentNullException("searchPattern can't be null or empty.");
            }

            // The whole list is built eagerly, so later changes to the tree do not affect a result
            // already returned.
            IEnumerable<VirtualFile> files = _root.SearchFiles(path, recurse, searchPattern);
            List<string> result = new List<string>();

            foreach(VirtualFile file in files) {
                result.Add(file.CompleteName);
            }

            return result;
        }

        #region Implementation
        /// <summary>
        /// Resolves a file name.
        /// </summary>
        /// <param name="path">The path to resolve.</param>
        /// <param name="recurse">True if sub-folders should be searched else False.</param>
        /// <returns>The resolved file name or an empty string if path can't be resolved.</returns>
        protected override string ResolveFileName(string path, bool recurse) {
            if(string.IsNullOrEmpty(path)) {
                throw new ArgumentNullException("path can't be null or empty.");
            }

            // A miss gives an empty string rather than null, and callers have to treat an empty
            // string as not found.
            VirtualFile file = _root.SearchFile(path, recurse);

            if(file != null) {
                return file.CompleteName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Create/open a file stream.
        /// </summary>
        /// <param name="resolvedName">The resolved file name.</param>
        /// <returns>The a stream corresponding to file or Stream.Null if the file can't created.</returns>
        protected override Stream SpecificCreateFile(string resolvedName) {
            if(string.IsNullOrEmpty(resolvedName)) {
                throw new ArgumentNullException("resolvedName can't be null or empty.");
            }

            // Zip files can contain only one stream entry
            // so we log all data in a MemoryStream 
            // and we have to add/replace this entry when we close this stream
            // Warning : this may consumes if many files are Wriiten at runtime (hum, never seen this behavior)
            return new ZipFileStream(new MemoryStream(), this, resolvedName);
        }

        /// <summary>
        /// Delete a file.
        /// </summary>
        /// <param name="resolvedName">The resolved file name.</param>
        protected override void SpecificDeleteFile(string resolvedName) {
            if(string.IsNullOrEmpty(resolvedName)) {
                throw new ArgumentNullException("resolvedName can't be null or empty.");
            }

            // CreateFile deletes inside its own update. Any other delete opens one, and the tree is
            // built again without the entry.
            if(_zip.IsUpdating) {
                _zip.Delete(resolvedName);
                return;
            }
            _zip.BeginUpdate();
            _zip.Delete(resolvedName);
            _zip.CommitUpdate();
            _root = VirtualDirectory.BuildTree(_zip);
        }

        /// <summary>
        /// Retrieves a stream corresponding a file.
        /// </summary>
        /// <param name="resolvedName">The resolved file name.</param>
        /// <param name="fileMode">The FileMode value to use to open the file.</param>
        /// <param name="access">A FileAccess indicating how to open a file.</param>
        /// <returns>The file stream or Stream.Null if the file can't opened.</returns>
        protected override Stream SpecificGetFile(string resolvedName, FileMode fileMode, FileAccess access) {
            if(string.IsNullOrEmpty(resolvedName)) {
                throw new ArgumentNullException("resolvedName can't be null or empty.");
            }

            // GetEntry gives null for an unknown name, and the fileMode and access arguments are
            // ignored because the entry is only read.
            return _zip.GetInputStream(_zip.GetEntry(resolvedName));
        }
        #endregion Implementation

        /// <summary>
        /// Add a ZipEntry to _zip.
        /// </summary>
        /// <param name="resolvedName">The resolved file name.</param>
        /// <param name="data">The stream to log in _zip.</param>
        internal void AddZipEntry(string resolvedName, ZipFileStream data) {
            if(string.IsNullOrEmpty(resolvedName)) {
                throw new ArgumentNullException("resolvedName can't be null or empty.");
            }

            // The archive entry and the directory tree are updated together, so searches can find
            // the new file right after the close.
            _zip.BeginUpdate();
            _zip.Add(data, resolvedName);
            _root.AddFile(resolvedName);
            _zip.CommitUpdate();
        }

        /// <summary>
        /// Sets the zip file.
        /// </summary>
        /// <param name="fileName">.Zip file name.</param>
        internal void SetZipFile(string fileName) {
            if(string.IsNullOrEmpty(fileName)) {
                throw new ArgumentNullException("fileName can't be null or empty.");
            }

            // The archive is opened on the given path and the directory tree is built once from
            // the entries it holds at that moment.
            _zip = new ZipFile(fileName);
            _root = VirtualDirectory.BuildTree(_zip);
        }

        /// <summary>
        /// Closes the .zip file.
        /// </summary>
        /// <param name="disposing">True when called from Dispose.</param>
        protected override void Dispose(bool disposing) {
            if(disposing && _zip != null) {
                _zip.Close();
            }
        }
    }
}
