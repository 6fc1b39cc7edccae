using System;

namespace Sollano.Framework.Core {
    public abstract class PluginBase : IPlugin, IDisposable {
        IRootServiceProvider _serviceProvider;
        bool _disposed;

        public IRootServiceProvider ServiceProvider {
            get {
                // Reading the provider after dispose throws, and so do both LoadPlugin overloads.
                if(_disposed) {
                    throw new ObjectDisposedException("PluginBase");
                }
                return _serviceProvider;
            }
        }

        #region IPlugin Members
        public virtual bool Running {
            get {
                return true;
            }
        }

        public virtual bool LoadPlugin(IRootServiceProvider provider) {
            if(_disposed) {
                throw new ObjectDisposedException("PluginBase");
            }
            // Loading without a flag passes activate true; the base implementation ignores it and
            // only stores the provider.
            return LoadPlugin(provider, true);
        }

        public virtual bool LoadPlugin(IRootServiceProvider provider, bool activate) {
            if(_disposed) {
                throw new ObjectDisposedException("PluginBase");
            }
            _serviceProvider = provider;
            return true;
        }

        public virtual bool Start() {
            return true;
        }

        public virtual bool Stop() {
            // The base returns false, so a subclass has to override this to report a successful
            // stop.
            return false;
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Finalizes an instance.
        /// </summary>
        ~PluginBase() {
            // A finalizer still runs for an undisposed instance; Dispose suppresses it.
            Dispose(false);
        }

        /// <summary>
        /// Disposes the managed and optionally unmanaged resources used by the object.
        /// </summary>
        /// <param name="disposing">true to release both unmanaged and managed resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing) {
            // Only the flag is set; subclasses release their own resources and should call this
            // base.
            _disposed = true;
        }

        /// <summary>
        /// Disposes the managed and optionally unmanaged resources used by the object.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
