using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Sollano.Framework.IO {
    /// <summary>
    /// Represents a Stream that writes to a ZipSource.
    /// </summary>
    public class ZipFileStream : StreamDecorator<MemoryStream>, IStaticDataSource {
        /// <summary>
        /// The buffered bytes are only written into the archive when the stream closes, under this
        /// name.
        /// </summary>
        string _resolvedName;
        ZipSource _parent;

        /// <summary>
        /// Initializes a new instance of the ZipFileStream class.
        /// </summary>
        /// <param name="stream">The underlying stream.</param>
        /// <param name="parent">The parent ZipSource.</param>
        /// <param name="resolvedName">The file to write.</param>
        /// <remarks>When this instance is closed <see cref="ZipSource.AddZipEntry"/> will called.</remarks>
        public ZipFileStream(MemoryStream stream, ZipSource parent, string resolvedName)
            : base(stream) {

            if(parent == null) {
                throw new ArgumentNullException("parent can't be null.");
            }
            if(string.IsNullOrEmpty(resolvedName)) {
                throw new ArgumentNullException("resolvedName can't be null or empty.");
            }

            _parent = parent;
            _resolvedName = resolvedName;
        }

        /// <summary>
        /// Raises the Closing event.
        /// </summary>
        /// <param name="e">A ClosingEventArgs that contains the event data.</param>
        protected override void OnClosing(ClosingEventArgs e) {
            // Each close adds the entry again, so closing twice writes the same name twice.
            _parent.AddZipEntry(_resolvedName, this);

            base.OnClosing(e);
        }

        #region IStaticDataSource
        /// <summary>
        /// Retrieves the underlying stream.
        /// </summary>
        public Stream GetSource() {
            // SharpZipLib reads the entry data from this stream during CommitUpdate, so it has to
            // stay open until then. It reads from the current position, which writing left at the
            // end.
            BaseStream.Position = 0;
            return BaseStream;
        }
        #endregion
    }
}
