namespace Sollano.Framework.Core {
    /// <summary>
    /// A plugin that registers its services in a container of its own, which lives as long as the
    /// plugin.
    /// </summary>
    public abstract class ServicePluginBase : PluginBase {
        IServiceContainer _serviceContainer;

        /// <summary>
        /// Creates the plugin's container on the provider and lets RegisterServices fill it.
        /// </summary>
        public override bool LoadPlugin(IRootServiceProvider provider, bool activate) {
            if(!base.LoadPlugin(provider, activate)) {
                return false;
            }
            _serviceContainer = provider.CreateContainer();
            return RegisterServices(_serviceContainer);
        }

        /// <summary>
        /// Adds the plugin's services to its container.
        /// </summary>
        /// <param name="serviceContainer">The plugin's own container.</param>
        /// <returns>false if the plugin can't run.</returns>
        protected abstract bool RegisterServices(IServiceContainer serviceContainer);

        /// <summary>
        /// Removes the plugin's container from the provider.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if(disposing && _serviceContainer != null) {
                ServiceProvider.RemoveContainer(_serviceContainer);
                _serviceContainer = null;
            }
            base.Dispose(disposing);
        }
    }
}
