/*
 * Checks wildcard matching and the in-memory VirtualDirectory tree. Matches takes a
 * case-sensitivity flag and a culture. SearchFile and SearchFiles walk a tree built from the
 * slash-separated paths given to AddFile.
 */
using System.Collections.Generic;
using System.Globalization;
using Sollano.Framework.IO;
using Xunit;

namespace Sollano.Framework.Tests
{
    public class PathTests
    {
        [Fact]
        public void WildcardsMatch()
        {
            CultureInfo culture = CultureInfo.InvariantCulture;
            // With false case is ignored, so Map.TXT matches *.txt; with true it does not.
            Assert.True(PathUtilities.Matches("Map.TXT", "*.txt", false, culture));
            Assert.False(PathUtilities.Matches("Map.TXT", "*.txt", true, culture));
            // A ? matches exactly one character, so abcd fails against a?c.
            Assert.True(PathUtilities.Matches("abc", "a?c", true, culture));
            Assert.False(PathUtilities.Matches("abcd", "a?c", true, culture));
            Assert.True(PathUtilities.Matches("axxbyyc", "a*b*c", true, culture));
            Assert.False(PathUtilities.Matches("axxbyy", "a*b*c", true, culture));
            // A * may match an empty run, so ab matches ab*.
            Assert.True(PathUtilities.Matches("ab", "ab*", true, culture));
        }

        [Fact]
        public void VirtualDirectoriesFindTheirFiles()
        {
            VirtualDirectory root = new VirtualDirectory("Root", null);
            root.AddFile("maps/town/inn.map");
            root.AddFile("maps/world.map");
            root.AddFile("maps/world.txt");

            // A leading ./ and a differently cased directory name are both accepted.
            Assert.Equal("maps/town/inn.map", root.SearchFile("./MAPS/town/inn.map", false).CompleteName);
            // With true the file is also found in a subfolder of maps, here town; with false it is
            // not.
            Assert.Equal("maps/town/inn.map", root.SearchFile("maps/inn.map", true).CompleteName);
            Assert.Null(root.SearchFile("maps/inn.map", false));
            Assert.Null(root.SearchFile("caves/inn.map", true));

            List<string> names = new List<string>();
            foreach (VirtualFile file in root.SearchFiles("maps", true, "*.map"))
            {
                names.Add(file.CompleteName);
            }
            // The recursive search lists maps' own files before those of town and skips world.txt.
            Assert.Equal(new string[] { "maps/world.map", "maps/town/inn.map" }, names);
            Assert.Single(root.SearchFiles("maps", false, "*.map"));
            // An unknown directory gives an empty result rather than null.
            Assert.Empty(root.SearchFiles("caves", true, "*"));
        }
    }
}
