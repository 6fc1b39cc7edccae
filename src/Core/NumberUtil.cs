/*
 * Clamps a float to the inclusive range lower to upper.
 */
namespace Sollano.Framework.Core {
    public static class NumberUtil {
        public static float LimitFloat(float value, float lower, float upper) {
            if(value < lower) {
                return lower;
            }

            if(value > upper) {
                return upper;
            }

            // NaN fails both tests and is returned unchanged.
            return value;
        }
    }
}
