namespace Support
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Float comparisons with one absolute tolerance, and a float/int overlay for bit tricks.
    /// </summary>
    internal static class FloatMath
    {
        /// <summary>
        /// Absolute tolerance shared by every comparison here, the same as Vector's.
        /// </summary>
        private const float Tolerance = 1.5e-05f;

        /// <summary>
        /// Reads the IEEE bits of a float without conversion. F and Value are the float, Bits and
        /// kg the same four bytes as an int. For example 1.0f reads as 0x3F800000.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct FloatBits
        {
            [FieldOffset(0)]
            public float F;
            [FieldOffset(0)]
            public float Value;
            [FieldOffset(0)]
            public int Bits;
            [FieldOffset(0)]
            public int kg;
        }

        public static bool IsZero(float value)
        {
            return value < Tolerance && value > -Tolerance;
        }

        public static bool IsOne(float value)
        {
            return IsZero(value - 1f);
        }

        public static bool ApproxEquals(float a, float b)
        {
            return IsZero(a - b);
        }

        public static bool ApproximatelyEqual0(float value)
        {
            return IsZero(value);
        }

        public static bool ApproximatelyEqual1(float value)
        {
            return IsOne(value);
        }

        /// <summary>
        /// Same test as IsZero; callers use it to reject a zero length or an empty range.
        /// </summary>
        public static bool o(float value)
        {
            return IsZero(value);
        }
    }
}
