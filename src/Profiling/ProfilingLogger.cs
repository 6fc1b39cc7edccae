/*
 * Writes the profiler's sample tree to a text file.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Sollano.Framework.Profiling
{
    public class ProfilingLogger
    {
        private ProfilingData data;

        public ProfilingLogger()
        {
            // The sample tree is captured when the logger is constructed.
            data = new ProfilingData(Profiler.Instance.Root);
        }

        [Conditional("PROFILE")]
        public void Write(string fileName)
        {
            // Overwrites the file and does nothing when compiled without PROFILE.
            StreamWriter sw = new StreamWriter(fileName);
            sw.Write(data.CreateString(false));
            sw.Close();
        }
    }
}
