using System.IO;

namespace Sollano.Framework.Core {
    /// <summary>
    /// Writes log entries to a file, one line each.
    /// </summary>
    public class FileLogListener : ILogListener {
        private StreamWriter _writer;
        private readonly bool _logTime;
        private LogLevel _logLevel;

        /// <summary>
        /// Opens the log file, creating its folder.
        /// </summary>
        /// <param name="fileName">The log file.</param>
        /// <param name="append">true to add to an existing file, false to overwrite it.</param>
        /// <param name="logTime">true to write the time on each line.</param>
        public FileLogListener(string fileName, bool append, bool logTime) {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            _writer = new StreamWriter(fileName, append);
            _logTime = logTime;
        }

        /// <summary>
        /// Gets or sets the lowest level written.
        /// </summary>
        public LogLevel LogLevel {
            get {
                return _logLevel;
            }
            set {
                _logLevel = value;
            }
        }

        /// <summary>
        /// Writes the entry and flushes it, unless it is below LogLevel or the file is closed.
        /// </summary>
        public void Log(LogLevel logLevel, string message, string category, string source) {
            if(_writer == null || logLevel < _logLevel) {
                return;
            }
            _writer.WriteLine(LogManager.CreateString(logLevel, message, category, source, _logTime, false));
            _writer.Flush();
        }

        /// <summary>
        /// Closes the file; a second call does nothing.
        /// </summary>
        public void Close() {
            if(_writer != null) {
                _writer.Close();
                _writer = null;
            }
        }
    }
}
