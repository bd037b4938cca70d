namespace com.zenmetor.shared
{
    /// <summary>
    /// 16.16 fixed point: 1.0 is 0x10000.
    /// </summary>
    public static class CMathFixed
    {
        public const int ONE = 1 << 16;

        public static int Int32ToFixed(int i) { return i << 16; }

        /// <summary>
        /// Shifts right, so negative values round down: -0.5 gives -1.
        /// </summary>
        public static int FixedToInt32(int f) { return f >> 16; }

        public static int FloatToFixed(float f) { return (int)(f * ONE); }

        public static int Mul(int a, int b) { return (int)(((long)a * b) >> 16); }

        /// <summary>
        /// a at t = 0, b at t = 1.0 (all fixed point).
        /// </summary>
        public static int Lerp(int a, int b, int t) { return a + Mul(b - a, t); }

        /// <summary>
        /// Smooth step 3t^2 - 2t^3 for t from 0 to 1.0: slow at both ends, 0.5 at 0.5.
        /// </summary>
        public static int EaseInOut(int t)
        {
            int t2 = Mul(t, t);
            return 3 * t2 - 2 * Mul(t2, t);
        }
    }
}
