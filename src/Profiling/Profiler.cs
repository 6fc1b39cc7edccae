/*
 * Measures time in named, nested samples, keeping a tree of ProfilingSample nodes with _current
 * pointing at the open one. Begin moves down into a named child of the current sample and End
 * moves back up to its parent, adding the elapsed ticks. Calls to Begin and End are compiled only
 * when PROFILE is defined, and each Begin needs a matching End. Sample wraps such a pair in an
 * IDisposable for using blocks.
 */
using System;
using Sollano.Framework.Core;
using System.Diagnostics;
using System.IO;

namespace Sollano.Framework.Profiling
{
    public class Profiler
    {
        /// <summary>
        /// Shared by all instances and started once; its values are Stopwatch ticks, whose length
        /// depends on Stopwatch.Frequency.
        /// </summary>
        private static Stopwatch _counter = Stopwatch.StartNew();


        #region ProfilingBlock
        /// <summary>
        /// Calls through the profiler, so when the code is compiled without PROFILE both the
        /// constructor and Dispose do nothing.
        /// </summary>
        private class UsingBlock : IDisposable
        {
            private string _name;
            private Profiler _profiler;
            public UsingBlock(Profiler profiler, string name)
            {
                _name = name;
                _profiler = profiler;
                _profiler.Begin(name);
            }

            void IDisposable.Dispose()
            {
                _profiler.End(_name);
            }
        }
        #endregion
        private static Profiler _instance = new Profiler();
        public static Profiler Instance
        {
            get { return _instance; }
        }


        /// <summary>
        /// The tree starts at a node named "Root", which the Root property reaches by walking
        /// Parent links.
        /// </summary>
        ProfilingSample _current = new ProfilingSample("Root");

        /// <summary>
        /// The root of the tree of samples.
        /// </summary>
        internal ProfilingSample Root
        {
            get
            {
                ProfilingSample root = _current;
                while (root.Parent != null)
                    root = root.Parent;
                return root;
            }
        }

        /// <summary>
        /// Begins the named sample; disposing the result ends it.
        /// </summary>
        public IDisposable Sample(string name)
        {
            return new UsingBlock(this, name);
        }

        [Conditional("PROFILE")]
        public void Begin(string name)
        {
            ProfilingSample thisSample = null;
            // A child with the same name is reused, so repeated samples accumulate in one node;
            // the same name under different parents gives separate nodes.
            if (_current.Contains(name))
            {
                thisSample = _current[name];
            }
            else
            {
                thisSample = new ProfilingSample(name);
                _current.Children.Add(thisSample);
                thisSample.Parent = _current;
            }
            thisSample.OpenCounter += 1;
            thisSample.NumberOfCalls += 1;
            thisSample.StartTime = (ulong)_counter.ElapsedTicks;
            _current = thisSample;
        }


        [Conditional("PROFILE")]
        public void Begin()
        {
            System.Diagnostics.StackTrace st = new StackTrace(true);
            // Frame 1 is the method that called Begin(). Without file information it returns
            // without opening a sample.
            StackFrame frame = st.GetFrame(1);
            if (frame.GetFileName() == null)
                return;
            String name = new FileInfo(frame.GetFileName()).Name;
            Begin(name);
        }



        [Conditional("PROFILE")]
        public void End()
        {
            // End ignores the name and always closes the current sample.
            End(null);
        }


        [Conditional("PROFILE")]
        public void End(string name)
        {
            _current.OpenCounter -= 1;
            // Stored in raw ticks, not converted by CalcTime.
            ulong endTime = GetElapsed(_current.StartTime, (UInt64)_counter.ElapsedTicks);
            _current.TotalTime += endTime;
            _current = _current.Parent;
        }


        /// <summary>
        /// Not conditional, so frame timing runs even without PROFILE; EndFrame overwrites
        /// TotalTime and returns the result cut to an int.
        /// </summary>
        public void BeginFrame()
        {
            _current.StartTime = (UInt64)_counter.ElapsedTicks;

        }


        public int EndFrame()
        {
            _current.TotalTime = Profiler.GetElapsed(_current.StartTime,
                (UInt64)_counter.ElapsedTicks);

            return (Int32)_current.TotalTime;
        }

        internal static UInt64 CalcTime(UInt64 count)
        {
            return CalcTime(count, 1000);
        }

        /// <summary>
        /// Converts ticks to units of 1/granularity seconds; with a Frequency of 10,000,000,
        /// 25,000,000 ticks at 1000 give 2500 ms.
        /// </summary>
        internal static UInt64 CalcTime(UInt64 count, Int32 granularity)
        {
            return ((count * (UInt64)granularity) /
                (UInt64)Stopwatch.Frequency);

        }

        /// <summary>
        /// Only the current count is converted, so startTime must already be in CalcTime units.
        /// </summary>
        internal UInt64 GetElapsedTime(UInt64 startTime)
        {
            return Profiler.GetElapsed(startTime,
                Profiler.CalcTime((UInt64)_counter.ElapsedTicks));
        }

        internal UInt64 GetElapsedCount(UInt64 startCount)
        {
            return Profiler.GetElapsed(startCount, (UInt64)_counter.ElapsedTicks);
        }


        internal static UInt64 GetElapsed(UInt64 start, UInt64 end)
        {
            // Handles a counter that has wrapped: with start = MaxValue − 5 and end = 10, the else
            // branch gives 15.
            if (start <= end)
                end = end - start;
            else
                end = (UInt64.MaxValue - start) + end;
            return end;
        }
    }
}
