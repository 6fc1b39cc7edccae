namespace Sollano.Framework.Core
{
	/// <summary>
    /// Represents a source of which events are outputted to.
    /// 
    /// This can be the console, a listing in memory to postprocess
    /// events, or simply to a file on the harddrive... or even over
    /// a network.
    /// </summary>
    public interface ILogListener
    {
        /// <summary>
        /// the level of events at which to respond to events
        /// </summary>
        LogLevel LogLevel { get; set; }

        /// <summary>
        /// Logs an event
        /// </summary>
        /// <param name="logLevel">what sort of logLevel is this event</param>
        /// <param name="message">the message to log</param>
        void Log(LogLevel logLevel, string message, string category, string source);

        /// <summary>
        /// Closes the log, making it so that I won't respond to events that are outputted
        /// from this point on.
        /// </summary>
        void Close();
    }
}
