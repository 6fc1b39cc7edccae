using System;
using System.IO;
using Sollano.Framework.Core;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sollano.Framework.Tests
{
    /// <summary>
    /// Starts the framework once, before anything logs: LogManager reads its log file from the
    /// configuration the first time it is used.
    /// </summary>
    public class FrameworkFixture
    {
        public FrameworkFixture()
        {
            LogFile = Path.Combine(NewFolder(), "logs/test.log");
            Assert.True(IceFX.Initialize(WriteConfiguration(NewFolder(),
                "<AppicationSettings><Setting Name='Logfile' Value='" + LogFile + "'/></AppicationSettings>")));
            LogManager.Information("Tests started");
        }

        public string LogFile { get; private set; }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "framework-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes a configuration file holding the settings given, in the folder given.
        /// </summary>
        public static string WriteConfiguration(string folder, string settings)
        {
            string file = Path.Combine(folder, "configuration.xml");
            File.WriteAllText(file, "<?xml version='1.0' encoding='utf-8'?><Configuration>" + settings + "</Configuration>");
            return file;
        }

        /// <summary>
        /// Reads a file that another stream may still hold open for writing.
        /// </summary>
        public static string ReadShared(string file)
        {
            return Read(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        /// <summary>
        /// Reads a stream to its end as text and closes it.
        /// </summary>
        public static string Read(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }

    [CollectionDefinition("Framework")]
    public class FrameworkCollection : ICollectionFixture<FrameworkFixture>
    {
    }
}
