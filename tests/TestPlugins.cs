/*
 * Supplies small service and plugin types for the framework tests. IGreeter and Greeter form a
 * trivial service. The plugins use ExposedService and ServiceDependency attributes to describe a
 * provider, a consumer, a plugin whose dependency nothing here provides, and one that both exposes
 * IGreeter and depends on IVFSService.
 */
using Sollano.Framework.Core;

namespace Sollano.Framework.Tests
{
    public interface IGreeter
    {
        string Greet(string name);
    }

    public interface IUnprovidedService
    {
    }

    public class Greeter : IGreeter
    {
        public string Greet(string name)
        {
            return "Hello " + name;
        }
    }

    [ExposedService(typeof(IGreeter))]
    public class GreeterPlugin : ServicePluginBase
    {
        /// <summary>
        /// Registers a plain Greeter, and returning true reports that registration succeeded.
        /// </summary>
        protected override bool RegisterServices(IServiceContainer serviceContainer)
        {
            serviceContainer.AddService<IGreeter>(new Greeter());
            return true;
        }
    }

    [ServiceDependency(typeof(IGreeter))]
    public class GreeterUserPlugin : PluginBase
    {
    }

    /// <summary>
    /// Nothing among these types implements IUnprovidedService, so this dependency is never met by
    /// them.
    /// </summary>
    [ServiceDependency(typeof(IUnprovidedService))]
    public class OrphanPlugin : PluginBase
    {
    }

    [ExposedService(typeof(IGreeter))]
    [ServiceDependency(typeof(Sollano.Framework.IO.IVFSService))]
    public class FileGreeterPlugin : PluginBase
    {
    }
}
