using System.Collections.Generic;

namespace Sollano.Framework.Profiling
{
    /// <summary>
    /// A named, timed block of code in the profiler's tree. Times are ticks of the profiler's
    /// stopwatch.
    /// </summary>
    public class ProfilingSample
    {
        private readonly string _name;
        private readonly List<ProfilingSample> _children = new List<ProfilingSample>();

        public ProfilingSample(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public List<ProfilingSample> Children
        {
            get { return _children; }
        }

        public ProfilingSample Parent { get; set; }

        /// <summary>
        /// How many times the sample was begun and not yet ended.
        /// </summary>
        public int OpenCounter { get; set; }

        public int NumberOfCalls { get; set; }

        public ulong StartTime { get; set; }

        public ulong TotalTime { get; set; }

        /// <summary>
        /// The child sample of that name, or null.
        /// </summary>
        public ProfilingSample this[string name]
        {
            get
            {
                foreach (ProfilingSample child in _children)
                {
                    if (child.Name == name)
                        return child;
                }
                return null;
            }
        }

        public bool Contains(string name)
        {
            return this[name] != null;
        }
    }
}
