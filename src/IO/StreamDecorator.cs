using System;
using System.IO;

namespace Sollano.Framework.IO {
    /// <summary>
    /// A Stream that forwards every call to BaseStream, and that tells of its closing before
    /// BaseStream is closed.
    /// </summary>
    /// <typeparam name="T">The type of the underlying stream.</typeparam>
    public class StreamDecorator<T> : Stream where T : Stream {
        private bool _closed;

        /// <summary>
        /// Raised once, when the stream is closed and before BaseStream is closed.
        /// </summary>
        public event EventHandler<ClosingEventArgs> Closing;

        /// <summary>
        /// Initializes a new instance of the StreamDecorator class.
        /// </summary>
        /// <param name="stream">The underlying stream.</param>
        public StreamDecorator(T stream) {
            BaseStream = stream;
        }

        /// <summary>
        /// Gets the underlying stream; a subclass may wrap it in another.
        /// </summary>
        protected T BaseStream { get; set; }

        public override bool CanRead {
            get {
                return BaseStream.CanRead;
            }
        }

        public override bool CanSeek {
            get {
                return BaseStream.CanSeek;
            }
        }

        public override bool CanWrite {
            get {
                return BaseStream.CanWrite;
            }
        }

        public override long Length {
            get {
                return BaseStream.Length;
            }
        }

        public override long Position {
            get {
                return BaseStream.Position;
            }
            set {
                BaseStream.Position = value;
            }
        }

        public override void Flush() {
            BaseStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) {
            return BaseStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin) {
            return BaseStream.Seek(offset, origin);
        }

        public override void SetLength(long value) {
            BaseStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count) {
            BaseStream.Write(buffer, offset, count);
        }

        /// <summary>
        /// Calls OnClosing once, then closes BaseStream.
        /// </summary>
        public override void Close() {
            if(!_closed) {
                _closed = true;
                OnClosing(new ClosingEventArgs());
                BaseStream.Close();
            }
            base.Close();
        }

        /// <summary>
        /// Raises the Closing event.
        /// </summary>
        /// <param name="e">A ClosingEventArgs that contains the event data.</param>
        protected virtual void OnClosing(ClosingEventArgs e) {
            EventHandler<ClosingEventArgs> handler = Closing;
            if(handler != null) {
                handler(this, e);
            }
        }
    }
}
