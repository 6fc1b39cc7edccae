/*
 * Exercises the XML configuration service on files written into a fresh folder for each test class
 * instance. The tests cover reading and writing single values, value arrays and serialized
 * classes, deleting elements, listing keyed paths, following LoadFromFile references, the
 * stream-based XmlHandler, and the plugin settings under the Core element. Open writes the given
 * inner XML as configuration.xml and opens it; several tests then reopen or rewrite that same file
 * to check what was persisted and what a reload picks up.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Sollano.Framework.Core;
using Xunit;

namespace Sollano.Framework.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own folder and
        /// configuration.xml.
        /// </summary>
        private readonly string _folder = FrameworkFixture.NewFolder();

        private XmlFileConfigurationService Open(string settings)
        {
            return new XmlFileConfigurationService(FrameworkFixture.WriteConfiguration(_folder, settings));
        }

        /// <summary>
        /// Public fields give WriteClass and ReadClass something to store and restore.
        /// </summary>
        public class Sprite
        {
            public string Name;
            public int Frames;
        }

        [Fact]
        public void ValuesAreWrittenToTheFileAndReadBack()
        {
            XmlFileConfigurationService configuration = Open("");
            configuration.WriteValue("Video/Screen", "Width", 1024);
            configuration.WriteValue("Video/Title", "Default", "My game");
            configuration.WriteValue("Video/Screen", "Depth", "deep");

            // A second service opened on the same file shows that the three writes reached the
            // disk without any explicit save.
            XmlFileConfigurationService reread = new XmlFileConfigurationService(Path.Combine(_folder, "configuration.xml"));
            Assert.Equal(1024, reread.ReadValue("Video/Screen", "Width", 0));
            Assert.Equal("My game", reread.ReadValue("Video/Title", "Default", ""));
            // Depth was stored as the text deep, which is not an int, so ReadValue falls back to
            // the default 32.
            Assert.Equal(32, reread.ReadValue("Video/Screen", "Depth", 32));
            // A path that does not exist also yields the default, here 7.
            Assert.Equal(7, reread.ReadValue("Video/Missing", "Width", 7));
        }

        [Fact]
        public void ValueArraysReplaceTheirElementsOnly()
        {
            // Numbers holds one Value and a Note; writing the array replaces only the Value
            // elements, which is why Note is still readable afterwards.
            XmlFileConfigurationService configuration = Open("<Lists><Numbers><Value>9</Value><Note>kept</Note></Numbers></Lists>");

            configuration.WriteValueArray("Lists/Numbers", "Value", new int[] { 3, 1, 2 });
            Assert.Equal(new int[] { 3, 1, 2 }, configuration.ReadValueArray<int>("Lists/Numbers", "Value"));
            Assert.Equal("kept", configuration.ReadValue("Lists/Numbers/Note", "Default", ""));

            // Lists/Fresh does not exist yet and is created by the write; reading it after
            // ReloadConfiguration shows it was saved to the file.
            configuration.WriteValueArray("Lists/Fresh", "Item", new double[] { 0.5 });
            configuration.ReloadConfiguration();
            Assert.Equal(new double[] { 0.5 }, configuration.ReadValueArray<double>("Lists/Fresh", "Item"));
        }

        [Fact]
        public void ClassesAreSerializedUnderTheirPath()
        {
            XmlFileConfigurationService configuration = Open("");
            Sprite sprite = new Sprite();
            sprite.Name = "hero";
            sprite.Frames = 12;

            configuration.WriteClass("Sprites/Hero", sprite);
            Sprite read = configuration.ReadClass<Sprite>("Sprites/Hero");

            Assert.Equal("hero", read.Name);
            Assert.Equal(12, read.Frames);
            // A path that was never written returns null rather than a default instance.
            Assert.Null(configuration.ReadClass<Sprite>("Sprites/Villain"));
        }

        [Fact]
        public void DeleteElementRemovesTheParentsItLeavesEmpty()
        {
            XmlFileConfigurationService configuration = Open("<A><B><C Value='1'/></B><D Value='2'/></A>");

            // Removing C leaves B empty, so B goes too; A still holds D and stays.
            configuration.DeleteElement("A/B/C");

            XmlDocument document = new XmlDocument();
            document.Load(Path.Combine(_folder, "configuration.xml"));
            Assert.Null(document.SelectSingleNode("Configuration/A/B"));
            Assert.NotNull(document.SelectSingleNode("Configuration/A/D"));
        }

        [Fact]
        public void GetPathsNamesEachKeyedElement()
        {
            // The middle Item has no Key attribute and is left out of the result.
            XmlFileConfigurationService configuration = Open("<Items><Item Key='a' Value='1'/><Item Value='x'/><Item Key='b' Value='2'/></Items>");

            string[] paths = configuration.GetPaths("Items/Item", "Key");

            // Each path carries an XPath predicate on its key, so it can be passed straight back
            // as a path: paths[1] selects the element with key b, whose Value is 2.
            Assert.Equal(new string[] { "Items/Item[@Key='a']", "Items/Item[@Key='b']" }, paths);
            Assert.Equal(2, configuration.ReadValue(paths[1], "Value", 0));
        }

        [Fact]
        public void ReloadReadsLoadFromFileUnderItsAlias()
        {
            XmlFileConfigurationService configuration = Open("");
            File.WriteAllText(Path.Combine(_folder, "graphics.xml"), "<Root><Graphics><Resolution Value='800'/></Graphics></Root>");
            // The main file is rewritten after the service was opened, so the open service still
            // holds the old, empty document.
            FrameworkFixture.WriteConfiguration(_folder, "<Graphics LoadFromFile='graphics.xml'/>");

            // Before the reload, the default 0 comes back.
            Assert.Equal(0, configuration.ReadValue("Graphics/Resolution", "Value", 0));
            configuration.ReloadConfiguration();
            // After the reload, Graphics resolves to the Graphics element inside graphics.xml,
            // even though that element sits under a root named Root.
            Assert.Equal(800, configuration.ReadValue("Graphics/Resolution", "Value", 0));

            // Both a new element and a new attribute written under the loaded alias are read back
            // through the same paths.
            configuration.WriteValue("Graphics/Depth", "Value", 32);
            configuration.WriteValue("Graphics/Resolution", "Height", 600);
            Assert.Equal(32, configuration.ReadValue("Graphics/Depth", "Value", 0));
            Assert.Equal(600, configuration.ReadValue("Graphics/Resolution", "Height", 0));
        }

        [Fact]
        public void XmlHandlerReadsAStreamAndRefusesLoadFromFileThere()
        {
            // With false the handler does not save on its own, and the stream is only read.
            XmlHandler handler = new XmlHandler(new MemoryStream(Encoding.UTF8.GetBytes("<Configuration><Audio Volume='0.5'/></Configuration>")), false);
            Assert.Equal(0.5, handler.ReadValue("Audio", "Volume", 1.0));

            // The handler rejects LoadFromFile inside its constructor, so no instance is ever
            // returned.
            Assert.Throws<NotSupportedException>(() => new XmlHandler(new MemoryStream(Encoding.UTF8.GetBytes(
                "<Configuration><Audio LoadFromFile='audio.xml'/></Configuration>")), false));
        }

        [Fact]
        public void AnAutoSavingStreamHandlerKeepsOneDocumentInTheStream()
        {
            byte[] data = Encoding.UTF8.GetBytes("<Configuration><Player Name='Bo' Lives='5'/></Configuration>");
            MemoryStream stream = new MemoryStream();
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
            // With true, each write saves the whole document back into the stream, and it must
            // still hold one well-formed document with both changes when read again from position
            // 0.
            XmlHandler handler = new XmlHandler(stream, true);
            handler.WriteValue("Player", "Lives", 4);
            handler.WriteValue("Player", "Name", "Al");

            stream.Position = 0;
            XmlHandler reread = new XmlHandler(stream, false);
            Assert.Equal("Al", reread.ReadValue("Player", "Name", ""));
            Assert.Equal(4, reread.ReadValue("Player", "Lives", 0));
        }

        [Theory]
        [InlineData("", PluginLoadMethod.DoNotLoadPlugins)]
        [InlineData("ByDirectories", PluginLoadMethod.StagedLoadingByDirectories)]
        [InlineData("ByTypes", PluginLoadMethod.StagedLoadingByTypes)]
        [InlineData("ByFullTypes", PluginLoadMethod.StagedLoadingByFullyQualifiedTypes)]
        [InlineData("ByAssemblyQualifedTypes", PluginLoadMethod.StagedLoadingByFullyQualifiedTypes)]
        public void LoadMethodFollowsTheMode(string mode, PluginLoadMethod method)
        {
            // An empty mode means no plugins are loaded, while both ByFullTypes and
            // ByAssemblyQualifedTypes select fully qualified types.
            Assert.Equal(method, Open("<Sollano><Core Mode='" + mode + "'/></Sollano>").LoadMethod);
        }

        [Fact]
        public void UnknownModeIsRefused()
        {
            // Opening the file succeeds; the unknown mode is only rejected when LoadMethod or
            // References is read.
            XmlFileConfigurationService configuration = Open("<Sollano><Core Mode='Lazily'/></Sollano>");

            Assert.Throws<ArgumentException>(() => configuration.LoadMethod);
            Assert.Throws<ArgumentException>(() => configuration.References);
        }

        [Fact]
        public void PluginStagesAreReadInSortedOrder()
        {
            // Stages are declared as 002 before 001, but they are ordered by the Stage value, so
            // index 0 is 001 with First and Second and index 1 is 002 with Late.
            XmlFileConfigurationService configuration = Open("<Sollano><Core Mode='ByTypes'>"
                + "<References Path='lib'><Assembly>Game.Core</Assembly><Assembly>Game.Audio</Assembly></References>"
                + "<Plugins Stage='002'><Plugin>Late</Plugin></Plugins>"
                + "<Plugins Stage='001'><Plugin>First</Plugin><Plugin>Second</Plugin></Plugins>"
                + "<Ignore><Assembly>noisy.dll</Assembly></Ignore></Core></Sollano>");

            // Each assembly name is combined with the Path attribute, so lib and Game.Core become
            // lib/Game.Core on a system whose separator is a slash.
            Assert.Equal(new string[] { Path.Combine("lib", "Game.Core"), Path.Combine("lib", "Game.Audio") }, configuration.References);
            Assert.Equal(2, configuration.NumberOfStages);
            Assert.Equal(new string[] { "First", "Second" }, configuration.GetPluginsForStage(0));
            Assert.Equal(new string[] { "Late" }, configuration.GetPluginsForStage(1));
            Assert.Equal(new string[] { "noisy.dll" }, configuration.GetAssembliesToIgnore());
        }

        [Fact]
        public void DirectoryStagesAreReadForByDirectories()
        {
            // In ByDirectories mode only the PluginDirectories elements count as stages: the
            // Plugins stage 001 is ignored, leaving 009 at index 0 and 010 at index 1.
            XmlFileConfigurationService configuration = Open("<Sollano><Core Mode='ByDirectories'>"
                + "<PluginDirectories Stage='010'><Directory>plugins</Directory></PluginDirectories>"
                + "<PluginDirectories Stage='009'><Directory>.</Directory><Directory>core</Directory></PluginDirectories>"
                + "<Plugins Stage='001'><Plugin>Unused</Plugin></Plugins></Core></Sollano>");

            Assert.Equal(2, configuration.NumberOfStages);
            Assert.Equal(new string[] { ".", "core" }, configuration.GetDirectoriesForStage(0));
            Assert.Equal(new string[] { "plugins" }, configuration.GetDirectoriesForStage(1));
        }

        [Fact]
        public void ReloadConfigurationReadsTheStagesAgain()
        {
            XmlFileConfigurationService configuration = Open("<Sollano><Core Mode='ByDirectories'>"
                + "<PluginDirectories Stage='001'><Directory>a</Directory></PluginDirectories></Core></Sollano>");
            Assert.Equal(1, configuration.NumberOfStages);
            FrameworkFixture.WriteConfiguration(_folder, "<Sollano><Core Mode='ByDirectories'>"
                + "<PluginDirectories Stage='001'><Directory>a</Directory></PluginDirectories>"
                + "<PluginDirectories Stage='002'><Directory>b</Directory></PluginDirectories></Core></Sollano>");

            // After the file gains stage 002, ReloadConfiguration makes the new stage visible to
            // the same service.
            configuration.ReloadConfiguration();
            Assert.Equal(2, configuration.NumberOfStages);
            Assert.Equal(new string[] { "b" }, configuration.GetDirectoriesForStage(1));
        }
    }
}
