namespace Sollano.Framework.Core {
    /// <summary>
    /// Provides specialized micro-optimized System.Math alternatives.
    /// </summary>
    public static class MathHelper {
        /// <summary>
        /// Linearly interpolates from value1 to value2 by an amount.
        /// </summary>
        /// <param name="value1">The lower bound.</param>
        /// <param name="value2">The upper bound.</param>
        /// <param name="amount">The amount to interpolate.</param>
        /// <returns>The result of the interpolation. (value1 + (value2 - value1) * amount)</returns>
        public static float Lerp(float value1, float value2, float amount) {
            // The amount is not clamped, so values outside 0 to 1 extrapolate; for example Lerp(0,
            // 10, 1.5) = 15.
            return value1 + ((value2 - value1) * amount);
        }

        /// <summary>
        /// Returns the minimum value in an array of singles.
        /// </summary>
        public static float Min(float[] values) {
            // An empty array gives float.MaxValue, and NaN elements are never chosen.
            float result = float.MaxValue;
            for(int i = 0; i < values.Length; i++) {
                if(values[i] < result) {
                    result = values[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the maximum value in an array of singles.
        /// </summary>
        public static float Max(float[] values) {
            // An empty array gives float.MinValue.
            float result = float.MinValue;
            for(int i = 0; i < values.Length; i++) {
                if(values[i] > result) {
                    result = values[i];
                }
            }
            return result;
        }
    }
}
