using System;
using System.Text;

namespace Sollano.Framework.Profiling
{
    /// <summary>
    /// The profiler's tree of samples, as a text report.
    /// </summary>
    public class ProfilingData
    {
        private readonly ProfilingSample _root;

        /// <summary>
        /// Create the data of the tree under root
        /// </summary>
        public ProfilingData(ProfilingSample root)
        {
            _root = root;
        }

        /// <summary>
        /// One line a sample, indented by its depth, with its name, its number of calls and its
        /// total time in milliseconds.
        /// </summary>
        /// <param name="logTime">true to put the time of the report at its top</param>
        public string CreateString(bool logTime)
        {
            StringBuilder sb = new StringBuilder();
            if (logTime)
                sb.AppendLine(DateTime.Now.ToString("HH:mm:ss"));
            AppendSample(sb, _root, 0);
            return sb.ToString();
        }

        private static void AppendSample(StringBuilder sb, ProfilingSample sample, int depth)
        {
            sb.AppendFormat("{0}{1} calls: {2} time: {3} ms", new String(' ', depth * 2), sample.Name,
                sample.NumberOfCalls, Profiler.CalcTime(sample.TotalTime));
            sb.AppendLine();
            foreach (ProfilingSample child in sample.Children)
                AppendSample(sb, child, depth + 1);
        }
    }
}
