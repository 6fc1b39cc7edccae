/*
 * Builds a MemorySource from the configuration entry named by configKey. It reads SleepTime
 * (default 10), Compression (default "None") and DefaultFileSize (default 1024).
 */
using System;

namespace Sollano.Framework.IO
{
  public class MemorySourceBuilder : IFilesSourceBuilderService
  {
    public IFilesSource Create(string name, string configKey, Sollano.Framework.Core.IConfigurationService configuration)
    {
      MemorySource source = new MemorySource(name);
      source.SleepTime = configuration.ReadValue<int>(configKey, "SleepTime", 10);
      string compression = configuration.ReadValue<string>(configKey, "Compression", "None");
      // The name is parsed case-insensitively, so "gzip" selects GZip. A name that isn't a member
      // makes Enum.Parse throw ArgumentException.
      CompressionAlgorithm algorithm = (CompressionAlgorithm)Enum.Parse(typeof(CompressionAlgorithm), compression, true);
      source.CompressionAlgorithm = algorithm;
      source.DefaultFilesSize = configuration.ReadValue<int>(configKey, "DefaultFileSize", 1024);
      
      return source;
    }
  }
}
