using System;
using Sollano.Framework.Core;

namespace Sollano.Framework.IO {
    /// <summary>
    /// Build <see cref="ZipSource"/>.
    /// </summary>
    /// <example><code>
    /// &lt;FilesSource SourceName="ZipData" Type="Sollano.Framework.IO.ZipSourceBuilder" &gt;
    ///     &lt;File&gt;path_to_file_to_read&lt;/File&gt;
    /// &lt;/FilesSource&gt;
    /// </code></example>
    public class ZipSourceBuilder : IFilesSourceBuilderService {
        #region IFilesSourceBuilderService
        /// <summary>
        /// Creates a ZipSource from the configuration.
        /// </summary>
        public IFilesSource Create(string name, string configKey, IConfigurationService configuration) {
            // Only the name is checked, and a missing File setting reaches SetZipFile as an empty
            // string, which throws there.
            if(string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name can't be null or empty.");
            }

            ZipSource source = new ZipSource(name);
            // SleepTime defaults to 10 when the configuration has no value for it.
            source.SleepTime = configuration.ReadValue(configKey, "SleepTime", 10);
            // The File element of the source configuration gives the archive to open.
            source.SetZipFile(configuration.ReadValue(configKey, "File", string.Empty));
            return source;
        }
        #endregion IFilesSourceBuilderService
    }
}
