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

        /// <summary>
        /// Create a sample that has not been called yet
        /// </summary>
        public ProfilingSample(string name)
        {
            _name = name;
        }

        /// <summary>
        /// The name the sample was begun under
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// The samples begun while this one was open
        /// </summary>
        public List<ProfilingSample> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// The sample this one was begun in; null for the root
        /// </summary>
        public ProfilingSample Parent { get; set; }

        /// <summary>
        /// How many times the sample was begun and not yet ended.
        /// </summary>
        public int OpenCounter { get; set; }

        /// <summary>
        /// How many times the sample was begun
        /// </summary>
        public int NumberOfCalls { get; set; }

        /// <summary>
        /// When the sample was last begun
        /// </summary>
        public ulong StartTime { get; set; }

        /// <summary>
        /// The time spent in the sample over all its calls
        /// </summary>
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

        /// <summary>
        /// Whether a child sample has that name
        /// </summary>
        public bool Contains(string name)
        {
            return this[name] != null;
        }
    }
}
