using System;

namespace Sollano.Framework.IO {
    /// <summary>
    /// Represents a virtual file.
    /// </summary>
    public class VirtualFile {
        /// <summary>
        /// A file is immutable once built; the name, the complete path and the parent are fixed for
        /// the life of the instance.
        /// </summary>
        readonly string _name;
        readonly string _completeName;
        readonly VirtualDirectory _parent;

        /// <summary>
        /// Retrieve the name of this file.
        /// </summary>
        public string Name {
            get {
                return _name;
            }
        }

        /// <summary>
        /// Retrieves the complete path of this file starting from &lt;DataPath&gt;.
        /// </summary>
        public string CompleteName {
            get {
                return _completeName;
            }
        }

        /// <summary>
        /// Retrieves the parent folder of this file.
        /// </summary>
        public VirtualDirectory Parent {
            get {
                return _parent;
            }
        }

        /// <summary>
        /// Creates a new file with the specified values.
        /// </summary>
        public VirtualFile(string name, string completeName, VirtualDirectory parent) {
            // Empty strings are rejected as well as null, so every file has a usable name and path
            // for zip lookups.
            if(string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name can't be null or empty.");
            }
            if(string.IsNullOrEmpty(completeName)) {
                throw new ArgumentNullException("name can't be null or completeName.");
            }
            if(parent == null) {
                throw new ArgumentNullException("parent can't be null.");
            }

            // The parent must already exist, so a file is always attached to a directory in the
            // tree.
            _name = name;
            _completeName = completeName;
            _parent = parent;
        }
    }
}
