/*
 * Checks that key bindings read from configuration map Windows Forms key events to named actions
 * within a group. The manager keeps its bindings in static state shared by all tests, so every
 * test first calls ReloadActionKeys with the same configuration. That configuration holds one
 * Editor group with five actions, covering Ctrl, Alt, Shift, no modifier and two modifiers
 * together.
 */
using System.Windows.Forms;
using System.Xml;
using Sollano.Framework.Core;
using Xunit;

namespace Sollano.Framework.Tests
{
    public class ActionKeysManagerTests
    {
        /// <summary>
        /// The file is written into a fresh folder for each test class instance; only Save carries
        /// the parm1 and id attributes that the first test reads back.
        /// </summary>
        private readonly XmlFileConfigurationService _configuration = new XmlFileConfigurationService(
            FrameworkFixture.WriteConfiguration(FrameworkFixture.NewFolder(), "<ShortKeys><KeyActions><actionGroup name='Editor'>"
            + "<action name='Save' actionType='file' key='Ctrl+S' parm1='all' id='7'/>"
            + "<action name='Quit' actionType='app' key='Alt+F4'/>"
            + "<action name='Grow' actionType='select' key='Shift+Up'/>"
            + "<action name='Help' actionType='app' key='F1'/>"
            + "<action name='Redo' actionType='edit' key='Ctrl+Shift+Z'/>"
            + "</actionGroup></KeyActions></ShortKeys>"));

        [Fact]
        public void KeyPressesFindTheirActions()
        {
            ActionKeysManager.ReloadActionKeys(_configuration);

            ActionKey save = ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.Control | Keys.S), "Editor");
            Assert.Equal("Save", save.ActionName);
            Assert.Equal("all", save.Parm1);
            Assert.Equal(7, save.ID);
            // The group is passed as lower-case editor and still resolves to Quit, so the group
            // lookup ignores case.
            Assert.Equal("Quit", ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.Alt | Keys.F4), "editor").ActionName);
            Assert.Equal("Grow", ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.Shift | Keys.Up), "Editor").ActionName);
            Assert.Equal("Help", ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.F1), "Editor").ActionName);
            Assert.Equal("Redo", ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.Control | Keys.Shift | Keys.Z), "Editor").ActionName);
            // A bare S, F1 with an extra Alt and F1 in the unknown group Viewer all return null: a
            // binding answers only to its exact modifiers and its own group.
            Assert.Null(ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.S), "Editor"));
            Assert.Null(ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.Alt | Keys.F1), "Editor"));
            Assert.Null(ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.F1), "Viewer"));
        }

        [Fact]
        public void GroupsAndKeysAreListed()
        {
            ActionKeysManager.ReloadActionKeys(_configuration);

            Assert.Equal(5, ActionKeysManager.GetActionKeys("Editor").Count);
            Assert.True(ActionKeysManager.ContainsKey("F1"));
            // ContainsKey takes the key name without modifiers, so S counts although it is bound
            // only as Ctrl+S.
            Assert.True(ActionKeysManager.ContainsKey("S"));
            Assert.False(ActionKeysManager.ContainsKey("F2"));
        }

        [Fact]
        public void KeysAreLoadedFromAnXmlNode()
        {
            ActionKeysManager.ReloadActionKeys(_configuration);
            XmlDocument document = new XmlDocument();
            // The element names group and key differ from actionGroup and action in the file, and
            // a comment node comes before the binding; both are expected to be accepted.
            document.LoadXml("<KeyActions><group name='Viewer'><!-- zoom -->"
                + "<key name='Zoom' actionType='view' key='Ctrl+Z' parm1='in' parm2=''/></group></KeyActions>");

            ActionKeysManager.LoadActionKeys(document.DocumentElement);

            // Only Ctrl+Z is bound in Viewer, which is a different chord from Editor's
            // Ctrl+Shift+Z.
            Assert.Equal("in", ActionKeysManager.GetKeyAction(new KeyEventArgs(Keys.Control | Keys.Z), "Viewer").Parm1);
            // Exactly one binding in Viewer shows that the comment node added nothing.
            Assert.Single(ActionKeysManager.GetActionKeys("Viewer"));
        }
    }
}
