namespace Sollano.Framework.Core
{
    /// <summary>
    /// How the plugins are located and loaded at startup
    /// </summary>
    public enum PluginLoadMethod
    {
        /// <summary>
        /// Zero is the mode chosen when the Mode setting is absent or empty.
        /// </summary>
        DoNotLoadPlugins = 0,
        StagedLoadingByFullyQualifiedTypes = 1,
        StagedLoadingByTypes = 2,
        StagedLoadingByDirectories = 3,
    }
}
