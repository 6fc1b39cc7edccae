namespace Sollano.Framework.Core
{
	/// <summary>
    /// This provides the specification of what was wired up in the settings module.  This includes
    /// the method of loading the plugins, as well as the level of stages and what they contain.
    /// 
    /// These stages are prioritized so that you can load your own relative priority system, so that
    /// your plugins get loaded the way you want them to.
    /// 
    /// For example:
    /// 
    ///	<Sollano>
    ///	  <Core>
    ///		<Plugins>
    ///		  <!-- All of these might need certain child frameworks in order to start properly -->
    ///		  <Group1>
    ///			<!-- This might start other child frameworks like rendering, etc -->
    ///			<Plugin>Plugin1</Plugin>
    ///		  </Group1>
    ///		  <Group2>
    ///			<!-- Other child frameworks etc -->
    ///			<Plugin>Plugin2</Plugin>
    ///		  </Group2>
    ///		  <Group3>
    ///			<!-- This run graphical code -->
    ///			<Plugin>Plugin3</Plugin>
    ///		  </Group3>
    ///		</Plugins>
    ///	  </Core>
    ///	</Sollano>
    /// </summary>
    public interface IPluginStartupConfiguration
    {
        /// <summary>
        /// Decides which stage list applies: PluginDirectories for StagedLoadingByDirectories,
        /// Plugins otherwise.
        /// </summary>
        PluginLoadMethod LoadMethod { get; }
        int NumberOfStages { get; }

        string[] References { get; }

        /// <summary>
        /// stage is a zero-based index below NumberOfStages, counted in sorted stage order.
        /// </summary>
        string[] GetPluginsForStage(int stage);

        /// <summary>
        /// Uses the same stage indexing as GetPluginsForStage, read from the directory stages.
        /// </summary>
        string[] GetDirectoriesForStage(int stage);

        string[] GetAssembliesToIgnore();
    }
}
