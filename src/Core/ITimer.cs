namespace Sollano.Framework.Core
{
	/// <summary>
    /// A timer wrapper so that the underlying method can be changed as
    /// well as added functionality.
    /// 
    /// This also permits the system to inject its own unit testing methods
    /// so that definite frame rates and particulars can be set in tests,
    /// when we don't want to rely on the stopwatch or a more definite measure, etc.
    /// </summary>
    public interface ITimer
    {
        /// <summary>
        /// Whether the timer is running, or has been stopped(or paused)
        /// </summary>
        bool IsRunning {get;}
        
        /// <summary>
        /// Start the timer
        /// </summary>
        void Start();

        /// <summary>
        /// Stop the timer
        /// </summary>
        void Stop();

        /// <summary>
        /// Resets the timer back to its original settings
        /// </summary>
        void Reset();

        /// <summary>
        /// Updates its timings for elapsed time, call every frame
        /// </summary>
        void Update();

        /// <summary>
        /// Whether we are running on a high performance (hi-definition timer)
        /// </summary>
        bool IsHighResolution { get; }

        /// <summary>
        /// Seconds (and fractions)
        /// </summary>
        float Time { get; }
        
        /// <summary>
        /// Milliseconds elapsed
        /// </summary>
        long ElapsedMilliseconds { get; }

        /// <summary>
        /// Ticks per second
        /// </summary>
        long Frequency { get; }

        /// <summary>
        /// Ticks since last
        /// </summary>
        long ElapsedTicks { get; }
    }

}
