/*
 * Builds a VFS from configuration with four source kinds and checks how reads, writes, listings,
 * path aliases and name lookups combine across them. The sources are a writable disk folder, a
 * read-only disk folder, a Deflate-compressed memory source and a zip archive. The constructor
 * lays out the files and the XML, and each VFS test calls Start, which initializes IceFX with that
 * XML so VFSServicePlugin registers IVFSService. Separate tests cover the plugin's creation
 * callback on a bare RootServiceProvider and MemorySource round trips for each compression
 * algorithm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Sollano.Framework.Core;
using Sollano.Framework.IO;
using Xunit;

namespace Sollano.Framework.Tests
{
    [Collection("Framework")]
    public class VFSServiceTests
    {
        /// <summary>
        /// xUnit constructs the class once per test, so every test gets its own folder and files.
        /// </summary>
        private readonly string _folder = FrameworkFixture.NewFolder();
        private readonly string _configuration;

        public VFSServiceTests()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "readonly"));
            File.WriteAllText(Path.Combine(_folder, "readonly/level.txt"), "level one");
            string archive = Path.Combine(_folder, "data.zip");
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(archive)))
            {
                // An empty entry is enough, since the tests only check that packed.txt exists.
                zip.PutNextEntry(new ZipEntry("packed.txt"));
            }
            // Disk maps the alias saves to games/saves under its folder; Mem compresses with
            // Deflate and starts files at size 4; Archive reads the zip made above.
            _configuration = FrameworkFixture.WriteConfiguration(_folder, "<Sollano><Core Mode='ByFullTypes'><Plugins Stage='001'><Plugin>"
                + typeof(VFSServicePlugin).AssemblyQualifiedName + "</Plugin></Plugins></Core></Sollano>"
                + "<VFS Name='Game' Path='" + _folder + "'>"
                + "<FilesSource Name='Disk' Type='HardDisk' Path='" + Path.Combine(_folder, "disk") + "'><DefinedPath Name='saves' Path='games/saves'/></FilesSource>"
                + "<FilesSource Name='Readonly' Type='HardDiskReader' Path='" + Path.Combine(_folder, "readonly") + "'/>"
                + "<FilesSource Name='Mem' Type='Memory' Compression='Deflate' DefaultFileSize='4'/>"
                + "<FilesSource Name='Archive' Type='Zip' File='" + archive + "'/></VFS>");
        }

        private IVFSService Start()
        {
            // Initialize must succeed so that the plugin listed in Core has registered IVFSService
            // before it is fetched.
            Assert.True(IceFX.Initialize(_configuration));
            return IceFX.ServiceProvider.GetService<IVFSService>();
        }

        /// <summary>
        /// Disposing the writer also closes the stream, and for MemorySource a file becomes visible
        /// only after its stream closes.
        /// </summary>
        private static void Write(Stream stream, string text)
        {
            using (StreamWriter writer = new StreamWriter(stream))
            {
                writer.Write(text);
            }
        }

        [Fact]
        public void SourcesOfEachKindServeTheirFiles()
        {
            IVFSService vfs = Start();
            // The same path is written to both Mem and Disk, to show which source answers a
            // VFS-wide lookup.
            Write(vfs.GetWritableSource("Mem").CreateFile("notes/same.txt"), "from memory");
            Write(vfs.GetWritableSource("Disk").CreateFile("notes/same.txt"), "from disk");
            Write(vfs.GetWritableSource("Disk").CreateFile("saves", "slot.sav"), "saved");

            Assert.Equal("Game", vfs.Name);
            Assert.Equal(_folder, ((VFSService)vfs).Path);
            // The VFS-wide read returns Disk's copy, while Mem's copy is still reachable through
            // GetSource.
            Assert.Equal("from disk", FrameworkFixture.Read(vfs.GetFile("notes/same.txt", false)));
            // With recursion, the bare name same.txt is found under notes.
            Assert.Equal("from memory", FrameworkFixture.Read(vfs.GetSource("Mem").GetFile("same.txt", true)));
            Assert.Equal("level one", FrameworkFixture.Read(vfs.GetFile("level.txt", false)));
            Assert.True(vfs.FileExists("packed.txt", false));
            // The alias saves resolves to games/saves inside the disk folder.
            Assert.Equal("saved", File.ReadAllText(Path.Combine(_folder, "disk/games/saves/slot.sav")));
            Assert.Equal("saved", FrameworkFixture.Read(vfs.GetFile("saves", "slot.sav", false)));
            // A missing file gives null, even with recursion.
            Assert.Null(vfs.GetFile("nothing.txt", true));
            // Listings collect matches from every source, so a path held by two sources appears
            // twice.
            Assert.Equal(new string[] { "notes/same.txt", "notes/same.txt" }, new List<string>(vfs.GetFiles("notes", false, "*.txt")));
        }

        [Fact]
        public void AliasesReachEverySource()
        {
            IVFSService vfs = Start();
            // An alias added at run time also applies to Mem, which declared none in
            // configuration.
            vfs.AddDefinedPath("music", "audio");
            Write(vfs.GetWritableSource("Mem").CreateFile("audio/theme.ogg"), "la la");

            Stream stream;
            Assert.True(vfs.TryGetFile("music", "theme.ogg", false, out stream));
            Assert.Equal("la la", FrameworkFixture.Read(stream));
            // An unknown alias makes TryGetFile return false.
            Assert.False(vfs.TryGetFile("pictures", "theme.ogg", false, out stream));
            // Listing through an alias returns the resolved paths, such as audio/theme.ogg.
            Assert.Equal(new string[] { "audio/theme.ogg" }, new List<string>(vfs.GetFiles("music", ".", true, "*.ogg")));
            // An alias may map to a nested path such as screens/2026.
            vfs.AddDefinedPath("shots", "screens/2026");
            Write(vfs.GetWritableSource("Disk").CreateFile("screens/2026/s1.png"), "shot");
            Assert.Equal(new string[] { "screens/2026/s1.png" }, new List<string>(vfs.GetFiles("shots", ".", false, "*.png")));
            // A recursive root listing finds level.txt in the read-only folder and packed.txt in
            // the archive.
            Assert.Equal(new string[] { "level.txt", "packed.txt" }, new List<string>(vfs.GetFiles(".", true, "*.txt")));
            // Deleting through the alias removes audio/theme.ogg from Mem, and the VFS no longer
            // finds it.
            Assert.True(vfs.GetWritableSource("Mem").DeleteFile("music", "theme.ogg", false));
            Assert.False(vfs.FileExists("audio/theme.ogg", false));
        }

        [Fact]
        public void SourcesAreLookedUpByName()
        {
            IVFSService vfs = Start();

            Assert.Equal("Readonly", vfs.GetSource("Readonly").Name);
            // A HardDiskReader source is not writable, so asking for it as writable throws
            // IOException, as an unknown source name does.
            Assert.Throws<IOException>(() => vfs.GetWritableSource("Readonly"));
            Assert.Throws<IOException>(() => vfs.GetSource("Nowhere"));
            // An empty path or an empty pattern throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => vfs.GetFile("", false));
            Assert.Throws<ArgumentNullException>(() => vfs.GetFiles(".", true, ""));
        }

        [Fact]
        public void CreateServiceCallbackBuildsTheVfsOnARootProvider()
        {
            RootServiceProvider provider = new RootServiceProvider();
            // Only a configuration service is registered, so the callback has to read the VFS
            // section from it.
            provider.CreateContainer().AddService<IConfigurationService>(new XmlFileConfigurationService(_configuration));

            IVFSService vfs = VFSServicePlugin.CreateServiceCallback<IVFSService>(provider);

            Assert.Equal("Game", vfs.Name);
            // The callback also registers one IFilesSourceBuilderService per source type, named by
            // its Type value.
            Assert.Equal(new string[] { "HardDisk", "HardDiskReader", "Memory", "Zip" }, provider.ListServices<IFilesSourceBuilderService>());
        }

        [Theory]
        [InlineData(CompressionAlgorithm.None)]
        [InlineData(CompressionAlgorithm.GZip)]
        [InlineData(CompressionAlgorithm.Deflate)]
        public void MemoryFilesReadBackByteForByte(CompressionAlgorithm compression)
        {
            MemorySource source = new MemorySource("Mem");
            source.CompressionAlgorithm = compression;
            // A 16-byte starting size is below the 103 bytes written, so the stored file must grow
            // past it.
            source.DefaultFilesSize = 16;
            byte[] data = Encoding.UTF8.GetBytes(new string('x', 100) + "end");

            using (Stream stream = source.CreateFile("blob.bin"))
            {
                stream.Write(data, 0, data.Length);
                // While the stream is still open, the file is not yet visible.
                Assert.False(source.FileExists("blob.bin", false));
            }
            MemoryStream read = new MemoryStream();
            using (Stream stream = source.GetFile("blob.bin", false))
            {
                stream.CopyTo(read);
            }

            Assert.Equal(data, read.ToArray());
            // Deleting a missing file through TryDeleteFile returns false.
            Assert.False(source.TryDeleteFile("other.bin", true));
        }
    }
}
