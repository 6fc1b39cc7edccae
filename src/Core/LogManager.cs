using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Sollano.Framework.Core {
    /// <summary>
    /// Manages the logging.
    /// </summary>
    public sealed class LogManager {
        /// <summary>
        /// The domain name and the level names are read once, so later changes are not picked up.
        /// </summary>
        private static readonly string _currentDomainFriendlyName;
        private static readonly List<string> _logLevelStrings;
        private static List<ILogListener> _logListeners;

        #region Construction
        /// <summary>
        /// Cacheing of all log strings.
        /// </summary>
        static LogManager() {
            // This lookup depends on LogLevel values running 0,1,2,... in declaration order;
            // CreateString indexes into it by the numeric value.
            _logLevelStrings = new List<string>(Enum.GetNames(typeof(LogLevel)));
            _currentDomainFriendlyName = AppDomain.CurrentDomain.FriendlyName;
            _logListeners = new List<ILogListener>();
            // This runs last so that the list of listeners exists before Initialize adds the file
            // listener and logs the header.
            Initialize();
        }

        /// <summary>
        /// Empty private default ctor for keeping the hands off this class.
        /// </summary>
        private LogManager() {
        }
        #endregion Construction

        /// <summary>
        /// Shutdown the LogManager.
        /// </summary>
        public static void Shutdown() {
            // Shouldn't call shutdown twice (ex from here and OnDomainUnload).
            Information("Closing LogManager");
            // The listener list is not cleared, so a second shutdown closes every listener again.
            foreach(ILogListener logDestination in _logListeners) {
                logDestination.Close();
            }
        }

        /// <summary>
        /// Will log the supplied message with log level set to Verbose and no category or source.
        /// </summary>
        public static void Verbose(string message) {
            Verbose(message, "", "");
        }

        /// <summary>
        /// Will log the supplied message with log level set to Verbose and category set to <paramref name="category"/>. No source supplied.
        /// </summary>
        public static void Verbose(string message, string category) {
            Verbose(message, category, "");
        }

        /// <summary>
        /// Will log the supplied message with log level set to Verbose and the supplied category and source.
        /// </summary>
        public static void Verbose(string message, string category, string source) {
            InternalLog(LogLevel.Verbose, message, category, source);
        }

        /// <summary>
        /// Will log the supplied message, Log level set to Information and no category or source.
        /// </summary>
        public static void Information(string message) {
            Information(message, "", "");
        }

        /// <summary>
        /// Will log the supplied message, Log level set to Information and a category but no source.
        /// </summary>
        public static void Information(string message, string category) {
            Information(message, category, "");
        }

        /// <summary>
        /// Will log the supplied message, LogLevel set to Information and the supplied category and source.
        /// </summary>
        public static void Information(string message, string category, string source) {
            InternalLog(LogLevel.Information, message, category, source);
        }

        /// <summary>
        /// Will log the supplied message with log level set to Warning.
        /// </summary>
        public static void Warning(string message) {
            Warning(message, "", "");
        }

        /// <summary>
        /// Will log the supplied message with log level set to Warning.
        /// </summary>
        public static void Warning(string message, string category) {
            Warning(message, category, "");
        }

        /// <summary>
        /// Will log the supplied message, LogLevel set to Warning and the supplied category and source.
        /// </summary>
        public static void Warning(string message, string category, string source) {
            InternalLog(LogLevel.Warning, message, category, source);
        }

        /// <summary>
        /// Will log the supplied message with log level set to Error.
        /// </summary>
        public static void Error(string message) {
            Error(message, "", "");
        }

        /// <summary>
        /// Will log the supplied message with log level set to Error.
        /// </summary>
        public static void Error(string message, string category) {
            Error(message, category, "");
        }

        /// <summary>
        /// Will log the supplied message, LogLevel set to Error and the supplied category and source.
        /// </summary>
        public static void Error(string message, string category, string source) {
            InternalLog(LogLevel.Error, message, category, source);
        }

        /// <summary>
        /// Will log the supplied message with log level set to Fatal.
        /// </summary>
        public static void Fatal(string message) {
            Fatal(message, "", "");
        }

        /// <summary>
        /// Will log the supplied message with log level set to Fatal.
        /// </summary>
        public static void Fatal(string message, string category) {
            Fatal(message, category, "");
        }

        /// <summary>
        /// Will log the supplied message, LogLevel set to Fatal and the supplied category and source.
        /// </summary>
        public static void Fatal(string message, string category, string source) {
            InternalLog(LogLevel.Fatal, message, category, source);
        }

        /// <summary>
        /// Will log the supplied message with the supplied log level.
        /// </summary>
        public static void Log(LogLevel logLevel, string message) {
            InternalLog(logLevel, message, "", "");
        }

        /// <summary>
        /// Will log the supplied message with the supplied log level and category.
        /// </summary>
        public static void Log(LogLevel logLevel, string message, string category) {
            InternalLog(logLevel, message, category, "");
        }

        /// <summary>
        /// Will log the supplied message, LogLevel and the supplied category and source.
        /// </summary>
        public static void Log(LogLevel logLevel, string message, string category, string source) {
            InternalLog(logLevel, message, category, source);
        }

        /// <summary>
        /// Log any type of exception and the stacktrace with log level set to Error.
        /// </summary>
        public static void Exception(Exception e) {
            Exception(LogLevel.Error, e);
        }

        /// <summary>
        /// Log any type of exception and the stacktrace with the supplied log level.
        /// </summary>
        public static void Exception(LogLevel logLevel, Exception e) {
            // Two entries are written, the message with the exception source and then the stack
            // trace, both at the same level.
            InternalLog(logLevel, e.Message, "", e.Source);
            InternalLog(logLevel, e.StackTrace, "", "");
        }

        /// <summary>
        /// Create a string of the log entry.
        /// </summary>
        public static string CreateString(LogLevel logLevel, string message, string category, string source, bool logTime, bool logAssembly) {
            // The indent is 13 for "[" plus an 11-character level, "]" and a space; the time adds
            // 9 (" HH:mm:ss") and the domain adds 13, so with both it is 35.
            int approxIndentSize = 13;
            // A null message throws here.
            StringBuilder sb = new StringBuilder(message.Length + 128);

            // The level is right-aligned in 11 characters, for example "[    Warning]".
            sb.AppendFormat("[{0,11}]", _logLevelStrings[(int)logLevel]);

            if(logTime) {
                sb.AppendFormat(" {0:HH:mm:ss}", DateTime.Now);
                approxIndentSize += 9;
            }
            if(logAssembly) {
                sb.AppendFormat(" {0,12}", _currentDomainFriendlyName);
                approxIndentSize += 13;
            }

            bool firstLine = true;
            // Blank lines are dropped, so an empty message gives no text after the prefix.
            string[] messages = message.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach(string subMessage in messages) {
                if(firstLine) {
                    sb.AppendFormat(" {0}", subMessage);
                    firstLine = false;
                } else {
                    sb.AppendLine();
                    // Padding the next lines lines them up with the text of the first line.
                    sb.AppendFormat("{0} {1}", String.Empty.PadLeft(approxIndentSize), subMessage);
                }
            }

            if(!String.IsNullOrEmpty(category)) {
                sb.AppendFormat(" ({0})", category);
            }
            if(!String.IsNullOrEmpty(source)) {
                sb.AppendFormat(" ({0})", source);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Adds a log listener.
        /// </summary>
        /// <param name="listener">The new log listener.</param>
        public static void AddListener(ILogListener listener) {
            lock(_logListeners) {
                _logListeners.Add(listener);
            }
        }

        /// <summary>
        /// Removes a log listener.
        /// </summary>
        /// <param name="listener">The log listener to remove.</param>
        public static void RemoveListener(ILogListener listener) {
            lock(_logListeners) {
                _logListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Realy do log a message.
        /// </summary>
        private static void InternalLog(LogLevel logLevel, string message, string category, string source) {
            // The list is locked, so a listener added or removed from another thread waits until
            // the entry is written.
            lock(_logListeners) {
                foreach(ILogListener listener in _logListeners) {
                    // A listener gets only entries at or above its own threshold, so the LogLevel
                    // order defines the severity order.
                    if(logLevel >= listener.LogLevel) {
                        listener.Log(logLevel, message, category, source);
                    }
                }
            }
        }

        /// <summary>
        /// Create log headers + register AppDomain events to get the Closing event.
        /// </summary>
        private static void Initialize() {
            // Registration can fail under partial trust; logging still works then, but Shutdown
            // has to be called explicitly.
            try {
                RegisterAppDomainEvents();
            }
            catch(System.Security.SecurityException) {
                // Can't register AppDomain events when run in Medium trust.
            }

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("----------------------------------------------------------------------------");
            sb.AppendLine(string.Format("Date:          {0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            sb.AppendLine(string.Format("Computer name: {0}", Environment.MachineName));
            sb.AppendLine(string.Format("User name:     {0}", Environment.UserName));
            sb.AppendLine(string.Format("OS:            {0}", Environment.OSVersion.VersionString));
            sb.AppendLine(string.Format("Culture:       {0}", System.Globalization.CultureInfo.CurrentCulture.Name));
            sb.AppendLine("Loaded Modules...");

            Process process = Process.GetCurrentProcess();
            foreach(ProcessModule module in process.Modules) {
                // Some modules give no version info, so each one is caught on its own and the rest
                // of the list is still written.
                try {
                    sb.AppendLine(string.Format("{0} {1}", module.FileName, module.FileVersionInfo.FileVersion));
                }
                catch {
                    sb.AppendLine(string.Format("File not found {0} , module name {1}", module.FileName, module.ModuleName));
                }
            }
            process.Dispose();

            sb.AppendLine("----------------------------------------------------------------------------");

            // The configured file listener is added only when no listener exists yet at static
            // initialization.
            if(_logListeners.Count == 0) {
                // This asks a global provider for the configuration service, so it must be
                // available before LogManager is first used.
                IConfigurationService configuration = IceFX.ServiceProvider.GetService<IConfigurationService>();
                string filenameTemplate = configuration.ReadValue("AppicationSettings/Setting[@Name='Logfile']", "Value", "");
                if(!string.IsNullOrEmpty(filenameTemplate)) {
                    // A {DOCUMENTS} placeholder is replaced with the user's personal folder path.
                    filenameTemplate = filenameTemplate.Replace("{DOCUMENTS}", Environment.GetFolderPath(Environment.SpecialFolder.Personal));

                    ILogListener listener = new FileLogListener(filenameTemplate, false, true);
                    // The default threshold is Information, so Verbose messages do not reach this
                    // file.
                    listener.LogLevel = LogLevel.Information;
                    _logListeners.Add(listener);
                }
            }

            // The header is logged only after the optional listener is added, so it lands in the
            // log file.
            Information(sb.ToString());
        }

        /// <summary>
        /// Register AppDomain events.
        /// </summary>
        private static void RegisterAppDomainEvents() {
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
            AppDomain.CurrentDomain.DomainUnload += OnDomainUnload;
        }

        private static void OnDomainUnload(object sender, EventArgs e) {
            Shutdown();
        }

        private static void OnProcessExit(object sender, EventArgs e) {
            Shutdown();
        }
    }
}
