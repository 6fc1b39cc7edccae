using System.Diagnostics;

namespace Sollano.Framework.Core {
    /// <summary>
    /// This is a linear congruential generator, x = (x*a + c) mod 2^24, so every value is below
    /// 16777216.
    /// </summary>
    internal class RandomVB {
        private uint a = 1140671485;
        private uint c = 12820163;
        private uint m = 16777216;
        private uint x;
        private uint count;

        public int Seed { get; private set; }

        public RandomVB()
            : this(0) {
        }

        public RandomVB(int seed) {
            Seed = seed;
            // Any negative seed is turned into a uint bit pattern; the later mod keeps values in
            // range.
            x = (uint)Seed;
        }

        public float NextDouble() {
            // Next() is at most m-1, so the result lies in [0, 1) before the float conversion;
            // rounding near the top can reach 1.0.
            return (float)Next() / m;
        }

        public int Next(int maxValue) {
            // The result is truncated toward zero, for example maxValue 10 and 0.99 give 9.
            return (int)(maxValue * NextDouble());
        }

        public int Next(int minValue, int maxValue) {
            // For example Next(5, 8) gives 5 plus Next(3), which is 5, 6 or 7.
            return minValue + Next(maxValue - minValue);
        }

        public int Next() {
            // The uint multiply wraps mod 2^32 before the mod by 2^24; because 2^24 divides 2^32
            // this matches the exact math.
            x = ((x * a) + c) % m;
            // The counter counts draws so that runs can be compared when checking reproducibility.
            count++;
            return (int)x;
        }

        public uint RandomCount {
            get {
                return count;
            }
        }
    }

    /// <summary>
    /// A reproducible random number generator with default seed value from tickcount.
    /// </summary>
    public class RandomEx {
        private static RandomEx _instance;

        private RandomVB _random;

        /// <summary>
        /// Get current instance.
        /// Important: Can't be used before asset loader is initialized.
        /// </summary>
        public static RandomEx Instance {
            get {
                // The lazy creation has no lock, so first use from several threads can create
                // different instances with different seeds.
                if(_instance == null) {
                    int seed = System.Environment.TickCount;

                    IConfigurationService configuration = IceFX.ServiceProvider.GetService<IConfigurationService>();

                    if(configuration != null) {
                        // A configured seed makes the sequence the same on every run, and without
                        // one the tick count is used.
                        seed = configuration.ReadValue("RandomExSettings/Setting[@Name='Seed']", "Value", System.Environment.TickCount);
                    }

                    _instance = new RandomEx(seed);
                }

                return _instance;
            }
        }

        /// <summary>
        /// Gets seed value.
        /// </summary>
        public int Seed {
            get {
                return _random.Seed;
            }
        }

        /// <summary>
        /// Constructs a new random number generator using tickcount as default seed value.
        /// </summary>
        public RandomEx()
            : this(System.Environment.TickCount) {
        }

        /// <summary>
        /// Constructs a new random number generator using the specified seed value.
        /// </summary>
        /// <param name="seed">The seed to use.</param>
        public RandomEx(int seed) {
            _random = new RandomVB(seed);
            // The seed is logged so that a run can be reproduced.
            LogManager.Verbose(string.Format("Random initialized with seed '{0}'", seed));
        }

        /// <summary>
        /// Returns random value.
        /// </summary>
        /// <returns>An int32 random value.</returns>
        public int GetInt32() {
            return _random.Next();
        }

        /// <summary>
        /// Returns random value in range [0, maxValue[.
        /// </summary>
        /// <param name="maxValue">The (exclusive) upper bound.</param>
        /// <returns>An int32 random value between zero and maxValue.</returns>
        public int GetInt32(int maxValue) {
            return _random.Next(maxValue);
        }

        /// <summary>
        /// Returns random value in range [minValue, maxValue[.
        /// </summary>
        /// <param name="minValue">The (inclusive) lower bound.</param>
        /// <param name="maxValue">The (exclusive) upper bound.</param>
        /// <returns>An int32 random value between minValue and maxValue.</returns>
        public int GetInt32(int minValue, int maxValue) {
            return _random.Next(minValue, maxValue);
        }

        /// <summary>
        /// Returns random value in range [0, maxValue].
        /// </summary>
        /// <param name="maxValue">The inclusive upper bound.</param>
        /// <returns>An int32 random value between zero and maxValue inclusive.</returns>
        public int GetInt32Inclusive(int maxValue) {
            return GetInt32Inclusive(0, maxValue);
        }

        /// <summary>
        /// Returns random value in range [minValue, maxValue].
        /// </summary>
        /// <param name="minValue">The inclusive lower bound.</param>
        /// <param name="maxValue">The inclusive upper bound.</param>
        /// <returns>An int32 random value between minValue and maxValue inclusive.</returns>
        public int GetInt32Inclusive(int minValue, int maxValue) {
            // maxValue equal to int.MaxValue overflows here.
            return GetInt32(minValue, maxValue + 1);
        }

        /// <summary>
        /// Returns random value in range [0.0, 1.0[.
        /// </summary>
        /// <returns>A double-precision floating point random value between 0.0 and 1.0.</returns>
        public double GetRandom() {
            return _random.NextDouble();
        }

        /// <summary>
        /// Returns random value in range [0.0, maxValue[.
        /// </summary>
        /// <param name="maxValue">The  (exclusive) upper bound.</param>
        /// <returns>A double-precision floating point random value between 0.0 and maxValue.</returns>
        public double GetDouble(double maxValue) {
            return maxValue * GetRandom();
        }

        /// <summary>
        /// Returns random value in range [minValue, maxValue[.
        /// </summary>
        /// <param name="minValue">The (inclusive) lower bound.</param>
        /// <param name="maxValue">The (exclusive) upper bound.</param>
        /// <returns>A double-precision floating point random value between minValue and maxValue.</returns>
        public double GetDouble(double minValue, double maxValue) {
            return minValue + GetDouble(maxValue - minValue);
        }

        /// <summary>
        /// Debug method used to verify random consitency.
        /// </summary>
        /// <param name="source">The source identification.</param>
        [ConditionalAttribute("DEBUG")]
        public void LogRandomCount(string source) {
            LogManager.Verbose(string.Format("RndCnt({0})={1}", source, _random.RandomCount));
        }
    }
}
