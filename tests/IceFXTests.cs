/*
 * Starts the whole framework once for each plugin load mode and checks that the VFS plugin came
 * up. Initialize appends a VFS section with one memory source named Mem to the given settings and
 * writes them to a fresh folder. AssertVfsStarted then expects the service provider to offer that
 * VFS, its source and the plugin service. The class joins the Framework collection, so it never
 * runs in parallel with other tests in that collection.
 */
using System;
using System.IO;
using Sollano.Framework.Core;
using Sollano.Framework.IO;
using Xunit;

namespace Sollano.Framework.Tests
{
    [Collection("Framework")]
    public class IceFXTests
    {
        private const string Vfs = "<VFS Name='StartedVFS'><FilesSource Name='Mem' Type='Memory'/></VFS>";

        private static bool Initialize(string settings)
        {
            return IceFX.Initialize(FrameworkFixture.WriteConfiguration(FrameworkFixture.NewFolder(), settings + Vfs));
        }

        private static void AssertVfsStarted()
        {
            IVFSService vfs = IceFX.ServiceProvider.GetService<IVFSService>();
            Assert.Equal("StartedVFS", vfs.Name);
            Assert.Equal("Mem", vfs.GetWritableSource("Mem").Name);
            Assert.NotNull(IceFX.ServiceProvider.GetService<IPluginService>());
        }

        [Fact]
        public void ByDirectoriesLoadsThePluginsOfAFolder()
        {
            string plugins = FrameworkFixture.NewFolder();
            // The folder holds only the copied IO assembly, so stage 001 has exactly that DLL to
            // load.
            File.Copy(typeof(VFSServicePlugin).Assembly.Location, Path.Combine(plugins, "Sollano.Framework.IO.dll"));

            Assert.True(Initialize("<Sollano><Core Mode='ByDirectories'><PluginDirectories Stage='001'><Directory>"
                + plugins + "</Directory></PluginDirectories></Core></Sollano>"));
            AssertVfsStarted();
        }

        [Fact]
        public void ByTypesLoadsAReferencedPlugin()
        {
            // The Path attribute becomes part of an XPath, so a rooted path goes in the element.
            string assembly = Path.ChangeExtension(typeof(VFSServicePlugin).Assembly.Location, null);

            // The reference names the assembly without its extension, and the plugin is named by
            // its namespace-qualified type name.
            Assert.True(Initialize("<Sollano><Core Mode='ByTypes'><References Path=''><Assembly>" + assembly
                + "</Assembly></References><Plugins Stage='001'><Plugin>"
                + typeof(VFSServicePlugin).FullName + "</Plugin></Plugins></Core></Sollano>"));
            AssertVfsStarted();
        }

        [Fact]
        public void ByFullTypesLoadsAnAssemblyQualifiedPlugin()
        {
            // The assembly-qualified name already names the assembly, so no References section is
            // needed.
            Assert.True(Initialize("<Sollano><Core Mode='ByFullTypes'><Plugins Stage='001'><Plugin>"
                + typeof(VFSServicePlugin).AssemblyQualifiedName + "</Plugin></Plugins></Core></Sollano>"));
            AssertVfsStarted();
        }

        [Fact]
        public void UnknownModeThrows()
        {
            // The unknown mode surfaces from Initialize as an ArgumentException rather than a
            // false result.
            Assert.Throws<ArgumentException>(() => Initialize("<Sollano><Core Mode='Sometimes'/></Sollano>"));
        }
    }
}
