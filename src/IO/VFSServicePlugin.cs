/*
 * Registers the four built-in source builders under the keys HardDisk, HardDiskReader, Memory and
 * Zip. VFSService's constructor looks these keys up from each configured source's Type. The plugin
 * also registers a callback that constructs a VFSService from the root provider.
 * CreateServiceCallback repeats the builder registration on a fresh container and then builds a
 * VFSService the same way.
 */
using System;
using Sollano.Framework.Core;

namespace Sollano.Framework.IO
{
  [ExposedService(typeof(IVFSService))]
  [ExposedService(typeof(IFilesSourceBuilderService))]
  public class VFSServicePlugin : ServicePluginBase
  {
    protected override bool RegisterServices(IServiceContainer serviceContainer)
    {
      if (serviceContainer == null)
      {
        throw new ArgumentNullException("serviceContainer can't be null.");
      }

      serviceContainer.AddService<IFilesSourceBuilderService>(new HardDiskSourceBuilder(), "HardDisk");
      serviceContainer.AddService<IFilesSourceBuilderService>(new HardDiskReaderSourceBuilder(), "HardDiskReader");
      serviceContainer.AddService<IFilesSourceBuilderService>(new MemorySourceBuilder(), "Memory");
      serviceContainer.AddService<IFilesSourceBuilderService>(new ZipSourceBuilder(), "Zip");
      // The callback's VFSService resolves builders through the provider it receives, so these
      // keyed builders have to be reachable from that provider.
      serviceContainer.AddService<IVFSService>(new ServiceCreatorCallback<IVFSService>(CreateVFS<IVFSService>));

      return true;
    }

    /// <summary>
    /// T is constrained to IVFSService, so the cast from VFSService succeeds when T is IVFSService
    /// itself.
    /// </summary>
    private T CreateVFS<T>(IRootServiceProvider rootProvider) where T : IVFSService
    {
      if (rootProvider == null)
      {
        throw new ArgumentNullException("rootProvider can't be null.");
      }

      IVFSService service = new VFSService(rootProvider);

      return (T)service;
    }

    /// <summary>
    /// The builders go into a new container created from rootProvider, but the VFSService is built
    /// from rootProvider itself and the container is not passed on. T is unconstrained, so the cast
    /// throws InvalidCastException for any T that VFSService doesn't implement.
    /// </summary>
    public static T CreateServiceCallback<T>(IRootServiceProvider rootProvider)
    {
      if (rootProvider == null)
      {
        throw new ArgumentNullException("rootProvider can't be null.");
      }

      IServiceContainer serviceContainer = rootProvider.CreateContainer();
      serviceContainer.AddService<IFilesSourceBuilderService>(new HardDiskSourceBuilder(), "HardDisk");
      serviceContainer.AddService<IFilesSourceBuilderService>(new HardDiskReaderSourceBuilder(), "HardDiskReader");
      serviceContainer.AddService<IFilesSourceBuilderService>(new MemorySourceBuilder(), "Memory");
      serviceContainer.AddService<IFilesSourceBuilderService>(new ZipSourceBuilder(), "Zip");
      
      IVFSService service = new VFSService(rootProvider);
      
      return (T)service;
    }
  }
}
