namespace Sollano.Framework.Core
{
    /// <summary>
    /// The severity of a logged event
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Values rise with severity, so levels can be compared numerically.
        /// </summary>
        Verbose = 0,
        Information = 1,
        Warning = 2,
        Error = 3,
        Fatal = 4,
    }
}
