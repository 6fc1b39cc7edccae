using System.IO;
using System.Windows.Forms;
using Sollano.Framework.Core;

namespace Sollano.Framework.IO
{
  /// <summary>
  /// Builds a <see cref="HardDiskSource"/> over the folder of the entry's Path attribute.
  /// </summary>
  public class HardDiskSourceBuilder : IFilesSourceBuilderService
  {
    public IFilesSource Create(string name, string configKey, IConfigurationService configuration)
    {
      HardDiskSource source = new HardDiskSource(name, GetFolder(configKey, configuration));
      source.SleepTime = configuration.ReadValue(configKey, "SleepTime", 10);
      return source;
    }

    /// <summary>
    /// The Path attribute: a rooted path as it is, a relative one from the program's folder.
    /// </summary>
    internal static string GetFolder(string configKey, IConfigurationService configuration)
    {
      return Path.Combine(Application.StartupPath, configuration.ReadValue(configKey, "Path", string.Empty));
    }
  }
}
