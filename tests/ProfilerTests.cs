/*
 * Checks the profiler through the text report that ProfilingLogger writes. Nested Begin/End pairs,
 * disposable samples and unnamed samples must appear as indented lines with call counts, and
 * DbHelper commands must be sampled under a key built from their SQL text. A frame must report its
 * elapsed Stopwatch ticks. The report tests share Profiler.Instance, so each assertion looks for
 * its own distinctive sample name rather than comparing the whole report.
 */
using System.Data;
using System.IO;
using System.Threading;
using Sollano.Framework.Core;
using Sollano.Framework.Profiling;
using Xunit;

namespace Sollano.Framework.Tests
{
    [Collection("Framework")]
    public class ProfilerTests
    {
        /// <summary>
        /// Writes the current profile into a fresh folder and reads it back, so the text holds
        /// everything sampled so far on the shared profiler.
        /// </summary>
        private static string WriteReport()
        {
            string file = Path.Combine(FrameworkFixture.NewFolder(), "profile.txt");
            new ProfilingLogger().Write(file);
            return File.ReadAllText(file);
        }

        [Fact]
        public void NestedSamplesMakeATreeWithCallCounts()
        {
            Profiler profiler = Profiler.Instance;
            for (int i = 0; i < 2; i++)
            {
                profiler.Begin("TreeOuter");
                profiler.Begin("TreeInner");
                profiler.End("TreeInner");
                profiler.End("TreeOuter");
            }
            using (profiler.Sample("TreeBlock"))
            {
            }
            // Under Mono the calling file is known only with --debug, as the README's command runs.
            profiler.Begin();
            profiler.End();

            string report = WriteReport();
            // Two spaces of indent mark a top-level sample and four spaces mark a child, so
            // TreeInner sits under TreeOuter; the loop ran twice, so both count 2.
            Assert.Contains("\n  TreeOuter calls: 2 time: ", report);
            Assert.Contains("\n    TreeInner calls: 2 time: ", report);
            Assert.True(report.IndexOf("TreeInner") > report.IndexOf("TreeOuter"));
            Assert.Contains("\n  TreeBlock calls: 1 time: ", report);
            // The unnamed Begin/End pair is reported under the calling file's name.
            Assert.Contains("\n  ProfilerTests.cs calls: 1 time: ", report);
        }

        [Fact]
        public void DbHelperCommandsAreSampledByTheirText()
        {
            DbHelper.Initialize("Mono.Data.Sqlite", "Data Source=" + Path.Combine(FrameworkFixture.NewFolder(), "profile.db"));
            DbHelper.Open();
            DbHelper.ExecuteScalar("SELECT 41 + ?", CommandType.Text, 1);
            DbHelper.Close();

            // The sample key is the command text with its spaces removed, followed by "_1":
            // "SELECT 41 + ?" becomes "SELECT41+?_1".
            Assert.Contains("SELECT41+?_1 calls: 1 time: ", WriteReport());
        }

        [Fact]
        public void FramesGiveTheirTicks()
        {
            // Uses a new Profiler rather than the shared instance, so frames from other tests
            // cannot affect the count.
            Profiler profiler = new Profiler();

            profiler.BeginFrame();
            Thread.Sleep(20);
            int ticks = profiler.EndFrame();

            // A 20 ms sleep must give at least Frequency/100 ticks (10 ms) and at most one
            // second's worth.
            Assert.InRange(ticks, System.Diagnostics.Stopwatch.Frequency / 100, System.Diagnostics.Stopwatch.Frequency);
        }
    }
}
