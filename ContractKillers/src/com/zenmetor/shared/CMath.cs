/*
 * Min, max and abs helpers for int, uint and float.
 */
namespace com.zenmetor.shared
{
    /// <summary>
    /// Integer and float min, max and abs.
    /// </summary>
    public static class CMath
    {
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static uint Min(uint a, uint b) { return a < b ? a : b; }
        public static uint Max(uint a, uint b) { return a > b ? a : b; }
        /// <summary>
        /// With NaN, a &lt; b is false and b is returned. So Min(NaN, 1) is 1, but Min(1, NaN) is
        /// NaN.
        /// </summary>
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        /// <summary>
        /// In an unchecked context, Abs(int.MinValue) returns int.MinValue, because its negation
        /// does not fit in an int.
        /// </summary>
        public static int Abs(int a) { return a < 0 ? -a : a; }
        public static float Abs(float a) { return a < 0 ? -a : a; }
    }
}
