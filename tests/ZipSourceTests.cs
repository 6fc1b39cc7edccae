/*
 * Tests a zip-backed source that ZipSourceBuilder creates from configuration, over an archive the
 * constructor writes with three entries. Each entry holds "content of " followed by its own name.
 * The tests cover lookup by full path, or by bare name with recursion, and pattern listings. They
 * also check that new and replaced entries persist in the archive file, that deletion works, and
 * that Dispose releases the file.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Sollano.Framework.Core;
using Sollano.Framework.IO;
using Xunit;

namespace Sollano.Framework.Tests
{
    public class ZipSourceTests
    {
        private readonly string _archive;
        private readonly IWritableFilesSource _source;

        public ZipSourceTests()
        {
            string folder = FrameworkFixture.NewFolder();
            _archive = Path.Combine(folder, "data.zip");
            // Entries go in the order docs/readme.txt, top.txt, docs/logo.png.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(_archive)))
            {
                foreach (string name in new string[] { "docs/readme.txt", "top.txt", "docs/logo.png" })
                {
                    zip.PutNextEntry(new ZipEntry(name));
                    byte[] data = Encoding.UTF8.GetBytes("content of " + name);
                    zip.Write(data, 0, data.Length);
                }
            }
            XmlFileConfigurationService configuration = new XmlFileConfigurationService(FrameworkFixture.WriteConfiguration(folder,
                "<VFS><FilesSource Name='Archive' Type='Zip' File='" + _archive + "'/></VFS>"));
            // Create takes the source name, an XPath to its configuration node and the
            // configuration service; the cast allows the tests to write.
            _source = (IWritableFilesSource)new ZipSourceBuilder().Create("Archive", "VFS/FilesSource[@Name='Archive']", configuration);
        }

        [Fact]
        public void EntriesAreFoundByPathOrByNameWithRecurse()
        {
            Assert.Equal("content of docs/readme.txt", FrameworkFixture.Read(_source.GetFile("docs/readme.txt", false)));
            // With recursion a bare name matches an entry in any folder; without recursion only
            // the exact path matches, so the next lookup is null.
            Assert.Equal("content of docs/readme.txt", FrameworkFixture.Read(_source.GetFile("readme.txt", true)));
            Assert.Null(_source.GetFile("readme.txt", false));
            Assert.False(_source.FileExists("docs/missing.txt", true));
        }

        [Fact]
        public void GetFilesMatchesThePattern()
        {
            // top.txt is listed before docs/readme.txt even though docs/readme.txt was written to
            // the archive first.
            Assert.Equal(new string[] { "top.txt", "docs/readme.txt" }, new List<string>(_source.GetFiles(".", true, "*.txt")));
            // A non-recursive listing of docs filtered by *.png gives only the logo.
            Assert.Equal(new string[] { "docs/logo.png" }, new List<string>(_source.GetFiles("docs", false, "*.png")));
        }

        [Fact]
        public void ACreatedFileIsWrittenToTheArchive()
        {
            // CreateFile accepts a folder the archive does not yet have, and closing the writer
            // stores the content.
            using (StreamWriter writer = new StreamWriter(_source.CreateFile("saves/slot.txt")))
            {
                writer.Write("saved game");
            }
            // Creating an existing name replaces that entry's content.
            using (StreamWriter writer = new StreamWriter(_source.CreateFile("top.txt")))
            {
                writer.Write("replaced");
            }

            Assert.Equal("saved game", FrameworkFixture.Read(_source.GetFile("saves/slot.txt", false)));
            Assert.Equal("replaced", FrameworkFixture.Read(_source.GetFile("top.txt", false)));
            // Opening the archive separately with SharpZipLib confirms the new entry reached the
            // file on disk.
            using (ZipFile zip = new ZipFile(_archive))
            {
                Assert.Equal("saved game", FrameworkFixture.Read(zip.GetInputStream(zip.GetEntry("saves/slot.txt"))));
                // Four entries: the three originals, with top.txt replaced rather than added
                // again, plus saves/slot.txt.
                Assert.Equal(4L, zip.Count);
            }
            // With recursion, the bare name slot.txt finds saves/slot.txt to delete.
            Assert.True(_source.DeleteFile("slot.txt", true));
            Assert.False(_source.FileExists("saves/slot.txt", false));
        }

        [Fact]
        public void DisposeClosesTheArchive()
        {
            _source.Dispose();

            // Opening with FileShare.None fails while any other handle to the archive is open, so
            // success shows that Dispose released it.
            using (FileStream stream = new FileStream(_archive, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.True(stream.Length > 0);
            }
        }
    }
}
