using Sollano.Framework.Core;

namespace Sollano.Framework.IO
{
  /// <summary>
  /// Builds a read-only <see cref="HardDiskReaderSource"/> over the folder of the entry's Path
  /// attribute.
  /// </summary>
  public class HardDiskReaderSourceBuilder : IFilesSourceBuilderService
  {
    public IFilesSource Create(string name, string configKey, IConfigurationService configuration)
    {
      HardDiskReaderSource source = new HardDiskReaderSource(name, HardDiskSourceBuilder.GetFolder(configKey, configuration));
      source.SleepTime = configuration.ReadValue(configKey, "SleepTime", 10);
      return source;
    }
  }
}
