using System;
using System.IO;

namespace Sollano.Framework.IO {
    /// <summary>
    /// A writable file source built on a few source specific members.
    /// </summary>
    /// <typeparam name="T">The type of the streams the source opens.</typeparam>
    public abstract class AbstractWritableSource<T> : AbstractSource<T>, IWritableFilesSource where T : Stream {
        /// <summary>
        /// Initializes a new instance of the AbstractWritableSource class.
        /// </summary>
        /// <param name="name">The name of this source.</param>
        protected AbstractWritableSource(string name)
            : base(name) {
        }

        public virtual Stream CreateFile(string path) {
            return SpecificCreateFile(path);
        }

        public Stream CreateFile(string definedPathAlias, string path) {
            string definedPath = GetDefinedPath(definedPathAlias, path);
            return definedPath == null ? null : CreateFile(definedPath);
        }

        /// <summary>
        /// Deletes a file, and gives false when it is not found.
        /// </summary>
        public bool DeleteFile(string path, bool recurse) {
            string resolvedName = ResolveFileName(path, recurse);
            if(resolvedName.Length == 0) {
                return false;
            }
            SpecificDeleteFile(resolvedName);
            return true;
        }

        public bool DeleteFile(string definedPathAlias, string path, bool recurse) {
            string definedPath = GetDefinedPath(definedPathAlias, path);
            return definedPath != null && DeleteFile(definedPath, recurse);
        }

        public bool TryCreateFile(string path, out Stream stream) {
            try {
                stream = CreateFile(path);
            }
            catch(Exception) {
                stream = null;
            }
            return stream != null;
        }

        public bool TryCreateFile(string definedPathAlias, string path, out Stream stream) {
            string definedPath = GetDefinedPath(definedPathAlias, path);
            stream = null;
            return definedPath != null && TryCreateFile(definedPath, out stream);
        }

        public bool TryDeleteFile(string path, bool recurse) {
            try {
                return DeleteFile(path, recurse);
            }
            catch(Exception) {
                return false;
            }
        }

        public bool TryDeleteFile(string definedPathAlias, string path, bool recurse) {
            string definedPath = GetDefinedPath(definedPathAlias, path);
            return definedPath != null && TryDeleteFile(definedPath, recurse);
        }

        /// <summary>
        /// Creates a file, replacing any file of that name.
        /// </summary>
        protected abstract T SpecificCreateFile(string resolvedName);

        /// <summary>
        /// Deletes a resolved file.
        /// </summary>
        protected abstract void SpecificDeleteFile(string resolvedName);
    }
}
