using System;
using System.Runtime.Serialization;

namespace Sollano.Framework.Core {
    /// <summary>
    /// The exception that is thrown when a plugin can't be loaded.
    /// </summary>
    [Serializable]
    public class PluginLoadException : Exception {
        /// <summary>
        /// Initializes a new instance of the <see cref="PluginLoadException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public PluginLoadException(string message)
            : base(message) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginLoadException"/> class.
        /// </summary>
        public PluginLoadException() {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginLoadException"/> class.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The exception that caused the current exception.</param>
        /// <exception cref="ArgumentNullException"><paramref name="innerException"/> is null.</exception>
        public PluginLoadException(string message, Exception innerException)
            : base(message, innerException) {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginLoadException"/> class.
        /// </summary>
        /// <param name="serializationInfo">The (De)Serialization information.</param>
        /// <param name="streamingContext">The (De)Serialization streaming context information.</param>
        /// <exception cref="ArgumentNullException"><paramref name="serializationInfo"/> is null.</exception>
        /// <exception cref="SerializationException">Required values are missing from SerializationInfo.</exception>
        protected PluginLoadException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext) {
        }
    }
}
