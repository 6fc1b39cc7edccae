namespace Sollano.Framework.Core {
    /// <summary>
    /// Represents an single log entry.
    /// </summary>
    public struct LogEntry {
        /// <summary>
        /// As a struct, an entry is copied on assignment, and setting a property changes only that
        /// copy.
        /// </summary>
        private LogLevel _logLevel;
        private string _message;
        private string _category;
        private string _source;

        /// <summary>
        /// Gets or sets the log level.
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
        /// Gets or sets the log message.
        /// </summary>
        public string Message {
            get {
                return _message;
            }
            set {
                _message = value;
            }
        }

        /// <summary>
        /// Gets or sets the log category.
        /// </summary>
        public string Category {
            get {
                return _category;
            }
            set {
                _category = value;
            }
        }

        /// <summary>
        /// Gets or sets the log source.
        /// </summary>
        public string Source {
            get {
                return _source;
            }
            set {
                _source = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the LogEntry class.
        /// </summary>
        public LogEntry(LogLevel logLevel, string message, string category, string source) {
            // The strings are stored as given; null is allowed and is not replaced with an empty
            // string.
            _logLevel = logLevel;
            _message = message;
            _category = category;
            _source = source;
        }
    }
}
