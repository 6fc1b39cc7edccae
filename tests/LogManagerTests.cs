/*
 * Checks the static LogManager in three ways: through the log file configured by the shared
 * FrameworkFixture, through listeners added at run time, and through the formatting of single
 * entries. The first two tests read that file back after logging. The class joins the Framework
 * collection, so it never runs in parallel with other tests in that collection.
 */
using System;
using System.Collections.Generic;
using Sollano.Framework.Core;
using Xunit;

namespace Sollano.Framework.Tests
{
    [Collection("Framework")]
    public class LogManagerTests
    {
        /// <summary>
        /// xUnit passes the fixture to the constructor; it supplies the log file path.
        /// </summary>
        private readonly FrameworkFixture _framework;

        public LogManagerTests(FrameworkFixture framework)
        {
            _framework = framework;
        }

        /// <summary>
        /// Records only the message text of the entries the manager forwards to it.
        /// </summary>
        private class ListListener : ILogListener
        {
            public readonly List<string> Messages = new List<string>();

            public LogLevel LogLevel { get; set; }

            public void Log(LogLevel logLevel, string message, string category, string source)
            {
                Messages.Add(message);
            }

            public void Close()
            {
            }
        }

        [Fact]
        public void TheConfiguredLogFileGetsInformationButNotVerbose()
        {
            LogManager.Information("information entry", "tests");
            LogManager.Verbose("verbose entry");

            string log = FrameworkFixture.ReadShared(_framework.LogFile);
            Assert.Contains("Loaded Modules...", log);
            // An entry with a category is written as the message followed by the category in
            // parentheses.
            Assert.Contains("information entry (tests)", log);
            // Information reaches the file but verbose does not, so the file's level lies between
            // the two.
            Assert.DoesNotContain("verbose entry", log);
        }

        [Fact]
        public void ExceptionsAreLoggedWithTheirStackTrace()
        {
            try
            {
                throw new InvalidOperationException("broken entry");
            }
            catch (InvalidOperationException e)
            {
                LogManager.Exception(e);
            }

            string log = FrameworkFixture.ReadShared(_framework.LogFile);
            // The level is padded to 11 characters inside the brackets, so Error gets six leading
            // spaces.
            Assert.Contains("[      Error]", log);
            Assert.Contains("broken entry", log);
            // The name of this method appears because the stack trace is logged with the
            // exception.
            Assert.Contains("ExceptionsAreLoggedWithTheirStackTrace", log);
        }

        [Fact]
        public void ListenersGetEntriesAtOrAboveTheirLevelUntilRemoved()
        {
            ListListener listener = new ListListener();
            listener.LogLevel = LogLevel.Warning;
            LogManager.AddListener(listener);

            // At Warning level the listener gets the warning and the fatal entry but not the
            // information; once removed, it no longer receives the error.
            LogManager.Information("too low");
            LogManager.Warning("warned");
            LogManager.Fatal("fatal");
            LogManager.RemoveListener(listener);
            LogManager.Error("after removal");

            Assert.Equal(new string[] { "warned", "fatal" }, listener.Messages);
        }

        [Fact]
        public void CreateStringFormatsTheEntry()
        {
            string line = LogManager.CreateString(LogLevel.Warning, "first" + Environment.NewLine + "second", "category", "source", false, false);
            // Continuation lines are indented by 13 spaces and then the usual one, which lines
            // them up under the text after the 13-character "[    Warning]" prefix; category and
            // source follow in parentheses.
            Assert.Equal("[    Warning] first" + Environment.NewLine + new string(' ', 13) + " second (category) (source)", line);

            // The fifth argument true adds a two-digit hours:minutes:seconds time, while the empty
            // category and null source add nothing.
            Assert.Matches(@"^\[    Verbose\] \d\d:\d\d:\d\d text$", LogManager.CreateString(LogLevel.Verbose, "text", "", null, true, false));
        }
    }
}
