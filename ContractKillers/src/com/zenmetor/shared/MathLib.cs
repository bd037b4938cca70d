using System;
using System.Runtime.CompilerServices;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Math utility class.
    /// </summary>
    public class MathLib
    {
        /// <summary>
        /// Pi
        /// </summary>
        public static float PI = (float)Math.PI;
        /// <summary>
        /// 2 * Pi
        /// </summary>
        public static float TWO_PI = 2f * PI;
        /// <summary>
        /// Pi / 2
        /// </summary>
        public static float HALF_PI = 0.5f * PI;
        // conversion between degrees and radians
        /// <summary>
        /// Must be multiplied with to convert from degrees to radians.
        /// </summary>
        public static float DEG2RAD = PI / 180f;
        /// <summary>
        /// Must be multiplied with to convert from radians to degrees.
        /// </summary>
        public static float RAD2DEG = 180f / PI;
        /// <summary>
        /// Least error epsilon.
        /// </summary>
        public const float UV_EPSILON = 0.001f;
        /// <summary>
        /// Epsilon for floating point arithmetic.
        /// </summary>
        public const float FLT_ZERO_EPSILON = 1e-6f;

        /// <summary>
        /// The util_fcmp_ family compares with the FLT_ZERO_EPSILON tolerance. Differences within
        /// 1e-6 count as equal.
        /// </summary>
        internal static bool util_fcmp_g(float a, float b)
        {
            return (a - b) > FLT_ZERO_EPSILON;
        }
        internal static bool util_fcmp_ge(float a, float b)
        {
            // Also true when a is slightly below b, within the tolerance.
            return (a - b) > -FLT_ZERO_EPSILON;
        }
        internal static bool util_fcmp_l(float a, float b)
        {
            return util_fcmp_g(b, a);
        }
        internal static bool util_fcmp_le(float a, float b)
        {
            return util_fcmp_ge(b, a);
        }
        internal static bool util_fcmp_e(float a, float b)
        {
            return Abs(a - b) < FLT_ZERO_EPSILON;
        }
        internal static bool util_fcmp_ne(float a, float b)
        {
            return !util_fcmp_e(a, b);
        }
        public const int F64_SIGN_SHIFT = 31;
        public const int F64_SIGN_MASK = 1;
        public const int F64_EXP_SHIFT = 20;
        public const int F64_EXP_MASK = 2047;
        public const int F64_EXP_BIAS = 1023;
        public const int F64_EXP_MAX = 2047;
        public const int F64_MANT_SHIFT = 0;
        public const int F64_MANT_MASK = 1048575;
        public const double M_1_SQRT2 = 0.7071067811865476;
        public const float FLOAT_ZERO = 1e-09f;
        public const double DBL_EPSILON = 2.220446049250313e-16;
        public const double DBL_MANT_DIG = 53.0;
        public const double DBL_MAX = 1.7976931348623157e+308;
        public const double DBL_MAX_10_EXP = 308.0;
        public const double DBL_MAX_EXP = 1024.0;
        public const double DBL_MIN = 2.2250738585072014E-308;
        public const double DBL_MIN_10_EXP = -307.0;
        public const double DBL_MIN_EXP = -1021.0;
        public const double _DBL_RADIX = 2.0;
        public const double _DBL_ROUNDS = 1.0;
        public const float FLT_DIG = 6f;
        public const float FLT_EPSILON = 1.1920929e-07f;
        public const float FLT_GUARD = 0f;
        public const float FLT_MANT_DIG = 24f;
        public const float FLT_MAX = 3.4028235e+38f;
        public const float FLT_MAX_10_EXP = 38f;
        public const float FLT_MAX_EXP = 128f;
        public const float FLT_MIN = 1.1754944e-38f;
        public const float FLT_MIN_10_EXP = -37f;
        public const float FLT_MIN_EXP = -125f;
        public const float FLT_NORMALIZE = 0f;
        public const float FLT_RADIX = 2f;
        public const float FLT_ROUNDS = 1f;

        public const int IEEE_ONE = 0x3f800000;
        public const int IEEE_MASK = 0x007fffff;
        public const int IEEE_FLT_MANTISSA_BITS = 23;
        public const int IEEE_FLT_EXPONENT_BITS = 8;
        public const int IEEE_FLT_EXPONENT_BIAS = 127;
        public const int IEEE_FLT_SIGN_BIT = 31;

        public const int SIDE_ON = 0;
        public const int SIDE_FRONT = 1;
        public const int SIDE_BACK = 2;
        public const int SIDE_CROSS = 3;
        public const float SIDE_ON_EPSILON = 0.001f;

        /// <summary>
        /// Polynomial fit of atan in radians. It is only used for arguments in [0, 1].
        /// </summary>
        internal static float util_fastatan(float x)
        {
            return (x * (1f + x * (0.010413f - (x * (0.411333f - (x * (0.21537f - (x * 0.028779f))))))));
        }
        /// <summary>
        /// Returns degrees. Uses atan(x) = pi/2 - atan(1/x) so the fit only ever sees values in [0,
        /// 1].
        /// </summary>
        internal static float util_atan(float a)
        {
            float t_atan;
            float t_absvalue;

            t_absvalue = Abs(a);
            if (a >= -1.0f && a <= 1.0f)
                t_atan = util_fastatan(t_absvalue);
            else
                t_atan = HALF_PI - util_fastatan(1.0f / t_absvalue); ;
            t_atan = t_atan * RAD2DEG;
            // The fit works on |a|, so the sign is put back at the end.
            if (!(a >= 0.0f))
                return -t_atan;
            else
                return t_atan;
        }
        /// <summary>
        /// Returns degrees in (-180, 180]. An input of (0, 0) returns 0 instead of failing.
        /// </summary>
        internal static float util_atan2(float t_y, float t_x)
        {
            float t_value;
            float t_absx;
            float t_absy;

            // The axis cases return exact angles and avoid dividing by zero below.
            if (util_fcmp_e(t_x, 0.0f))
            {
                if (util_fcmp_e(t_y, 0.0f))
                    return (0.0f);
                if (t_y > 0.0f)
                    return (90.0f);
                else
                    return (-90.0f);
            }
            if (util_fcmp_e(t_y, 0.0f))
            {
                if (t_x > 0.0f)
                    return (0.0f);
                else
                    return (180.0f);
            }
            t_absx = Abs(t_x);
            t_absy = Abs(t_y);
            // The smaller side is always divided by the larger one so the ratio stays in [0, 1].
            if (t_absx > t_absy)
            {
                t_value = util_fastatan(t_absy / t_absx);
                if (t_x < 0.0f)
                    t_value = PI - t_value;
            }
            else
                if (t_x >= 0.0f)
                    t_value = HALF_PI - util_fastatan(t_absx / t_absy);
                else
                    t_value = HALF_PI + util_fastatan(t_absx / t_absy);
            t_value = t_value * RAD2DEG;
            if (!(t_y >= 0.0f))
                return -t_value;
            else
                return t_value;
        }

        // math.h function emulators
        /// <summary>
        /// The biggest value of double (currently max_double)
        /// </summary>
        public static double HUGE_VAL
        {
            get { return __huge_val(); }
        }
        internal static double __huge_val()
        {
            return DBL_MAX;
        }
        internal static double __modf(double value, ref double iptr)
        {
            iptr = Math.Truncate(value);
            return value - iptr;
        }

        private static double[] coeffsP = { -64.12494342374558, 16.383943563021536, -0.7895611288749126 };
        private static double[] coeffsQ = { -769.4993210849487, 312.03222091924533, -35.66797773903465, 1.0 };

        /// <summary>
        /// For each dominant axis index, the two remaining axes. This is used to project a triangle
        /// to 2D.
        /// </summary>
        private static int[,] minorAxes = { { 1, 2 }, { 0, 2 }, { 0, 1 } };

        /// <summary>
        /// Reciprocal sqrt.
        /// </summary>
        /// <param name="x">The value we want to calculate the inverse sqrt of.</param>
        /// <returns>The reciprocal sqrt.</returns>
        public static float InvSqrt(float x)
        {
            // Zero gives infinity, and negative input gives NaN.
            float sqrt = (float)Math.Sqrt(x);
            float inv = 1f / sqrt;
            return inv;
        }
        /// <summary>
        /// Sqrt
        /// </summary>
        /// <param name="x">The value we want to calculate the sqrt of.</param>
        /// <returns>The sqrt.</returns>
        public static float Sqrt(float x)
        {
            return (float)Math.Sqrt(x);
        }
        /// <summary>
        /// Squares x
        /// </summary>
        /// <param name="x">What to square</param>
        /// <returns>x*x</returns>
        public static float Sqr(float x)
        {
            return x * x;
        }

        /// <summary>
        /// Normalizes the angle, making it between 0 and 360 degrees
        /// </summary>
        /// <param name="angle">Angle to normalize</param>
        /// <returns>The angle normalized between 0 and 360 degrees</returns>
        public static float NormAngle(float angle)
        {
            // Result for the worked cases: -30 gives 330, -390 gives 330, and 725 gives 5.
            if (angle < 0f)
            {
                return 360f + angle - ((int)(angle / 360f) * (360));
            }
            else if (angle >= 360f)
            {
                return angle - ((int)(angle / 360f) * 360);
            }
            return angle;
        }

        /// <summary>
        /// Normalizes the angle, making it between -180 and 180 degrees
        /// </summary>
        /// <param name="angle">Angle to normalize</param>
        /// <returns>The angle normalized between -180 and 180 degrees</returns>
        public static float NormAngle180(float angle)
        {
            angle = NormAngle(angle);
            // Example: 270 gives -90.
            return ((angle > 180f) ? (angle - 360f) : angle);
        }

        /// <summary>
        /// Normalizes difference between two angles, making it between -180 and 180 degrees
        /// </summary>
        /// <param name="a">angle</param>
        /// <param name="b">another angle</param>
        /// <returns>The normalizes difference between two angles</returns>
        public static float AnglesDiff(float a, float b)
        {
            a = NormAngle(a);
            b = NormAngle(b);
            float c = b - a;
            if (c > 180f)
            {
                return c - 360f;
            }
            if (c < -180f)
            {
                return c + 360f;
            }
            return c;
        }



       /// <summary>
        /// Returns Sin of an angle.  This function calculates Sin by calculating a 
        /// polynomial expansion of the Sin function using Taylor's expansion
        /// </summary>
        /// <param name="angle">The angle</param>
        /// <returns>Sin of the angle.</returns>
       public static float Sin(float angle)
       {
           // The angle is folded into [-90, 90] because the polynomial is only accurate near zero.
           // Sine keeps its sign under these folds.
           angle = NormAngle(angle);
           if (angle < 180f)
           {
               if (angle > 90f)
               {
                   angle = 180f - angle;
               }
           }
           else
           {
               if (angle > 270f)
               {
                   angle -= 360f;
               }
               else
               {
                   angle = 180f - angle;
               }
           }
           float angRad = angle * DEG2RAD;
           float angSquared = angRad * angRad;
           return angRad *
                  ((((((((((-2.39e-08f * angSquared) + 2.7526e-06f) * angSquared)
                  - 0.000198409f) * angSquared) + 0.008333332f) * angSquared) - 0.16666667f) *
                  angSquared) + 1f);
       }

       /// <summary>
       /// Returns cosine of an angle.  This function calculates cos by calculating a 
       /// polynomial expansion of the cos function using Taylor's expansion.
       /// </summary>
       /// <param name="angle">The angle</param>
       /// <returns>cosine of the angle</returns>
       public static float Cos(float angle)
       {
           // Same fold as Sin. In the middle quadrants cosine changes sign, so sign records it.
           angle = NormAngle(angle);
           float sign;
           if (angle < 180f)
           {
               if (angle > 90f)
               {
                   angle = 180f - angle;
                   sign = -1f;
               }
               else {sign = 1f;}
           }
           else
           {
               if (angle > 270f)
               {
                   angle -= 360f;
                   sign = 1f;
               }
               else
               {
                   angle = 180f - angle;
                   sign = -1f;
               }
           }
           float angRad = angle * DEG2RAD;
           float angSquared = angRad * angRad;
           return sign * ((((((((((-2.605e-07f * angSquared) + 2.47609e-05f) * angSquared) -
                  0.0013888397f) * angSquared) + 0.04166664f) * angSquared) - 0.5f) * angSquared)
                  + 1f);
       }

       /// <summary>
       /// Returns Sin and Cos of an angle.  This function calculates Sin and Cos by 
       /// calculating a polynomial expansion of the functions using Taylor's expansion.
       /// </summary>
       /// <param name="angle">The angle</param>
       /// <param name="sv">Sin of the angle (returned by reference)</param>
       /// <param name="cv">cos of the angle (returned by reference)</param>
       public static void SinCos(float angle, ref float sv, ref float cv)
       {
           // One fold serves both results. sv needs no sign; cv uses sign as in Cos.
           angle = NormAngle(angle);
           float sign;
           if (angle < 180f)
           {
               if (angle > 90f)
               {
                   angle = 180f - angle;
                   sign = -1f;
               }
               else {sign = 1f;}
           }
           else
           {
               if (angle > 270f)
               {
                   angle -= 360f;
                   sign = 1f;
               }
               else
               {
                   angle = 180f - angle;
                   sign = -1f;
               }
           }
           float angRad = angle * DEG2RAD;
           float angSquared = angRad * angRad;
           sv = angRad * ((((((((((-2.39e-08f * angSquared) + 2.7526e-06f) * angSquared) - 0.000198409f) * angSquared) + 0.008333332f) * angSquared) - 0.16666667f) * angSquared) + 1f);
           
           cv = sign
                  * ((((((((((-2.605e-07f * angSquared) + 2.47609e-05f) * angSquared)
                        - 0.0013888397f)
                        * angSquared) + 0.04166664f) * angSquared) - 0.5f) * angSquared) + 1f);
       }

       /// <summary>
       /// Returns tangent of an angle.  This function calculates tangent of the angle
       /// by calculating a polynomial expansion.
       /// </summary>
       /// <param name="angle">Angle</param>
       /// <returns>Tangent of the angle</returns>
            public static float Tan(float angle)
            {
                // The angle is folded to [-45, 45]. When the fold crosses 90, flag is set and the
                // reciprocal is returned, since tan(90 - x) = 1 / tan(x).
                angle = NormAngle(angle);
                if (angle >= 180f) { angle -= 180f; }
                bool flag;
                if (angle < 90f)
                {
                    if (angle > 45f)
                    {
                        angle = 90f - angle;
                        flag = true;
                    }
                    else {flag = false;}
                }
                else
                {
                    if (angle > 135f)
                    {
                        angle -= 180f;
                        flag = false;
                    }
                    else
                    {
                        angle = 90f - angle;
                        flag = true;
                    }
                }
                float angRad = angle * DEG2RAD;
                float angSquared = angRad * angRad;
                angRad = angRad * ((((((0.05337406f * angSquared) + 0.1333924f) * angSquared) + 0.3333314f) * angSquared) + 1f);
                if (!flag)
                {
                    return angRad;
                }
                // An angle of exactly 90 folds to 0 here, so the result is 1 / 0.
                return (1f / angRad);
            }
            /// <summary>
            /// Returns arc sine of argument given.
            /// </summary>
            /// <param name="a">The argument</param>
            /// <returns>Inverse Sin of the argument</returns>
            public static float ArcSin(float a)
            {
                // Inputs outside [-1, 1] are clamped, giving -90 or 90 degrees. The result is in
                // degrees.
                if (a < 0f)
                {
                    if (a <= -1f) { return -90f; }
                    a = -a;
                    return ((((((-0.0187293f * a) + 0.074261f) * a) - 0.2121144f) * a + 1.5707288f) * Sqrt(1f - a) - HALF_PI) * RAD2DEG;
                }
                if (a >= 1f) { return 90f; }
                return (HALF_PI - ((((-0.0187293f * a) + 0.074261f) * a - 0.2121144f) * a + 1.5707288f) * Sqrt(1f - a)) * RAD2DEG;
            }

            /// <summary>
            /// Returns arc cosine of argument given.
            /// </summary>
            /// <param name="a">The argument</param>
            /// <returns>Inverse cosine of the argument</returns>
            public static float ArcCos(float a)
            {
                // Out-of-range inputs clamp to 180 or 0 degrees. The result is in degrees.
                if (a < 0f)
                {
                    if (a <= -1f) { return 180f; }
                    a = -a;
                    return (PI - ((((-0.0187293f * a) + 0.074261f) * a - 0.2121144f) * a + 1.5707288f) * Sqrt(1f - a)) * RAD2DEG;
                }
                if (a >= 1f) { return 0f; }
                return ((((-0.0187293f * a) + 0.074261f) * a - 0.2121144f) * a + 1.5707288f) * Sqrt(1f - a) * RAD2DEG;
            }

            /// <summary>
            /// Returns arc tangent of argument given.
            /// </summary>
            /// <param name="a">The argument</param>
            /// <returns>Inverse tangent of the argument</returns>
            public static float ArcTan(float a)
            {
                return (float)Microsoft.Xna.Framework.MathHelper.ToDegrees((float)Math.Atan(a));
            }

            /// <summary>
            /// Returns arc tangent with two parameters.
            /// </summary>
            /// <param name="x">Opposite side of triangle</param>
            /// <param name="y">Adjacent side of triangle</param>
            /// <returns>Inverse tangent of (x/y)</returns>
            public static float ArcTan(float x, float y)
            {
              // The first argument is the numerator, as with Math.Atan2(y, x). The result is in
              // degrees.
              return (float)Microsoft.Xna.Framework.MathHelper.ToDegrees((float)Math.Atan2(x, y));
            }

            /// <summary>
            /// Returns x raised to power y = (x)^y where all arguments are floats
            /// </summary>
            /// <param name="x">Value x</param>
            /// <param name="y">Value y</param>
            /// <returns>x raised to power of y (x^y)</returns>
            public static float Pow(float x, float y)
            {
                // x == 0 is checked first, so Pow(0, 0) returns 0. A negative x goes through Log
                // and yields NaN.
                if (x == 0) { return 0; }
                if (y == 0) { return 1; }
                return Exp(y * Log(x));
            }

            /// <summary>
            /// Raises e (Euler's number, base of natural logarithms) to f.
            /// </summary>
            /// <param name="f">Power to raise e to</param>
            /// <returns>e^f</returns>
            public static float Exp(float f)
            {
                return (float)Math.Exp(f);
            }

            /// <summary>
            /// Returns natural logarithm of a argument given.
            /// </summary>
            /// <param name="x">The argument</param>
            /// <returns>Natural logarithm of x</returns>
            public static float Log(float x)
            {
                return (float)Math.Log(x);
            }

            /// <summary>
            /// Returns x mod y
            /// </summary>
            /// <param name="x">x in (x mod y)</param>
            /// <param name="y">y in (x mod y)</param>
            /// <returns>Remainder of (x/y) as a floating point value</returns>
            public static float Mod(float x, float y)
            {
                // A zero divisor returns 0 rather than NaN.
                if (y == 0) { return 0; }

                double iptr = 0;
                float f = (float)__modf((x / y), ref iptr);

                return (f * y);
            }

            /// <summary>
            /// Returns nearest integer that is less than or equal to x
            /// </summary>
            /// <param name="x">The argument</param>
            /// <returns>floor of x as floating point</returns>
            public static float Floor(float x)
            {
                return (float)Math.Floor(x);
            }

            /// <summary>
            /// Returns smallest integer that is greater than or equal to x
            /// </summary>
            /// <param name="x">The argument</param>
            /// <returns>ceiling of x as floating point</returns>
            public static float Ceil(float x)
            {
                return (float)Math.Ceiling(x);
            }


            /// <summary>
            /// Checks whether the number is NaN or not
            /// </summary>
            /// <param name="f">number to check for NaN</param>
            /// <returns>True if NaN, false if not.</returns>
            public static bool IsNan(float f)
            {
                return Single.IsNaN(f);
            }
            
            /// <summary>
            /// Returns absolute value of a float.
            /// </summary>
            /// <param name="f">absolute value of f</param>
            /// <returns>absolute value as float</returns>
            public static float Abs(float f)
            {
                return Math.Abs(f);
            }

            /// <summary>
            /// Rounds off floating-point f to a multiples of eps.
            /// </summary>
            /// <param name="f">number</param>
            /// <param name="eps">A value used in rounding off of f</param>
            /// <returns></returns>
            public static float EpsRound(float f, float eps)
            {
                // Rounds to the nearest multiple of eps. Example: f = 0.37 and eps = 0.25 give
                // floor(1.98) = 1, so the result is 0.25.
                return (Floor((f / eps) + 0.5f) * eps);
            }

            /// <summary>
            /// Rounds-off the floating-point number to nearest integer.
            /// </summary>
            /// <param name="f">number</param>
            /// <returns>rounded off integer representation of floating-point number.</returns>
            public static int Round(float f)
            {
                // Half is added and the result floored. Example: 2.5 gives 3.
                return (int)Math.Floor(f + 0.5f);
            }

            /// <summary>
            /// Rounds the integer to power of two which is lesser than the given value.
            /// </summary>
            /// <param name="x">integer</param>
            /// <returns>nearest power of 2 which is lesser than x</returns>
            public static int FloorPowerOfTwo(int x)
            {
                // Strictly below for exact powers. Examples: 5 gives 4, and 8 also gives 4.
                return CeilPowerOfTwo(x) >> 1;
            }

            /// <summary>
            /// Rounds the integer to power of two which is greater than the given value.
            /// </summary>
            /// <param name="x">integer</param>
            /// <returns>nearest power of 2 which is greater than x</returns>
            public static int CeilPowerOfTwo(int x)
            {
                // Decrementing first keeps exact powers unchanged: 8 stays 8. The shifts then
                // smear the top bit downward, so 5 gives 8. An input of 0 gives 0.
                x--;
                x |= (x >> 1);
                x |= (x >> 2);
                x |= (x >> 4);
                x |= (x >> 8);
                x |= (x >> 16);
                x++;

                return x;
            }

            /// <summary>
            /// Determines whether number is power of two.
            /// </summary>
            /// <param name="x">integer</param>
            /// <returns>true if power of 2, false if not</returns>
            public static bool IsPowerOfTwo(int x)
            {
                // x > 0 excludes 0 and negatives, which also pass the bit test.
                return (((x & (x - 1)) == 0) && (x > 0));
            }

            /// <summary>
            /// Clamps f to an upper and lower bound as specified.
            /// </summary>
            /// <typeparam name="T">Any data type which implements IComparable interface, e.g. int, float, double</typeparam>
            /// <param name="f">value</param>
            /// <param name="a">lower bound</param>
            /// <param name="b">Upper bound</param>
            public static T Clamp<T>(T f, T a, T b) where T : IComparable
            {
                // Assumes a <= b. The lower bound is tested first, so it wins if the bounds are
                // swapped.
                if (f.CompareTo(a) < 0) { return a; }
                else if (f.CompareTo(b) > 0) { return b; }
                else { return f; }
            }

            /// <summary>
            /// Returns minimum of a, b, as dictated by the comparison performed
            /// </summary>
            /// <typeparam name="T">Any data type which implements IComparable interface, e.g. int, float, double</typeparam>
            /// <param name="a">variable a</param>
            /// <param name="b">variable b</param>
            /// <returns>value of a if the comparison is true else b</returns>
            public static T Min<T>(T a, T b) where T : IComparable 
            {
                // On a tie, b is returned.
                if (a.CompareTo(b) < 0) { return a; }
                else { return b; }
            }


            /// <summary>
            /// returns maximum of a, b as dictated by comparison
            /// </summary>
            /// <typeparam name="T">Any data type which implements IComparable interface, e.g. int, float, double</typeparam>
            /// <param name="a">variable a</param>
            /// <param name="b">variable b</param>
            /// <returns>value of a if comparison is true, else b</returns>
            public static T Max<T>(T a, T b) where T : IComparable
            {
                if (a.CompareTo(b) > 0) { return a; }
                return b;
            }

            /// <summary>
            /// Returns 1 if the number is >0, -1 if number is <0, else 0
            /// </summary>
            /// <param name="f">float value</param>
            /// <returns>sign of the given number</returns>
            public static float Sign(float f)
            {
                if (f < 0) { return -1.0f; }
                else if (f > 0) { return 1.0f; }
                else { return 0.0f; }
            }

            /// <summary>
            /// Returns minimum of two floating point values
            /// </summary>
            /// <param name="a">variable a</param>
            /// <param name="b">variable b</param>
            /// <returns>value of a if comparison is true, else b</returns>
            public static float Min(float a, float b){return Math.Min(a,b);}

            /// <summary>
            /// Returns maximum of two floating point values
            /// </summary>
            /// <param name="a">variable a</param>
            /// <param name="b">variable b</param>
            /// <returns>value of a if comparison is true, else b</returns>
            public static float Max(float a, float b){return Math.Max(a,b); }

        
            /// <summary>
            /// Returns a value between two given values depending on the scalar given
            /// </summary>
            /// <param name="a">start value</param>
            /// <param name="b">end value</param>
            /// <param name="t">scalar</param>
            /// <returns>interpolated value between a and b as dependent on t</returns>
            public static float Lerp(float a, float b, float t) { return Microsoft.Xna.Framework.MathHelper.Lerp(a, b, t); }
            
            /// <summary>
            /// Checks collision of moving ray with a triangle and returns the contact point, distance as well as the dot product
            /// </summary>
            /// <param name="start">start position</param>
            /// <param name="dir">direction of the line</param>
            /// <param name="rayLen">length of the ray</param>
            /// <param name="triPlane">plane of the triangle</param>
            /// <param name="p1">first point of the triangle</param>
            /// <param name="p2">second point of the triangle</param>
            /// <param name="p3">third point of the triangle</param>
            /// <param name="contact">contact point (if it exists)</param>
            /// <param name="len">length</param>
            /// <param name="fronsideEpsilon">frontside epsilon</param>
            /// <param name="backsideEpsilon">backside epsilon</param>
            /// <param name="frontsideStartBorder">frontside start border</param>
            /// <param name="frontsideEndBorder">frontside end border</param>
            /// <returns>true if collision, false if no collision</returns>
            public static bool RayTriangleIntersection(ref vec3 start, ref vec3 dir, float rayLen, ref Plane triPlane, ref vec3 p1
                , ref vec3 p2, ref vec3 p3, ref vec3 contact, ref float len, float fronsideEpsilon, float backsideEpsilon, float frontsideStartBorder,
                float frontsideEndBorder)
            {
                // d1 is the signed distance of start from the plane. dot is how fast the ray
                // approaches it per unit of dir.
                float d1 = triPlane.Dist(start);
                float dot = triPlane.normal.Dot(dir);

                //When we know that start point is already in front of plane and very close to the boundary we just use it as an intersection point.
                if ((d1 <= fronsideEpsilon) && (d1 >= -backsideEpsilon) || ((d1 >= frontsideStartBorder) && (d1 <= frontsideEndBorder)))
                {
                    // When the ray runs almost parallel to the plane, the end of the ray is used
                    // and projected onto the plane instead.
                    if (Abs(dot) > UV_EPSILON)
                    {
                        contact = start.Sub(triPlane.normal.Mul(d1)); //point on the trianlge plane
                        len = d1;
                    }
                    else
                    {
                        contact = start.Add(dir.Mul(rayLen));
                        d1 = triPlane.Dist(contact);
                        contact = contact.Sub(triPlane.normal.Mul(d1));
                        len = rayLen;
                    }
                }

                else
                {
                    if (dot == 0)
                    {
                        return false;
                    }

                    // The ray parameter where it meets the plane. It is a length along the ray
                    // only when dir is unit length.
                    float off = -d1 / dot;
                    // Hits behind start or past rayLen, beyond the tolerance, are rejected.
                    if ((off < -UV_EPSILON) || (off > (rayLen + UV_EPSILON)))
                    {
                        return false;
                    }

                    contact = start.Add(dir.Mul(off));
                    len = off;
                }

                vec3 v1 = p2.Sub(p1);
                vec3 v2 = p3.Sub(p1);
                vec3 v = contact.Sub(p1);


                // project to 2d and get intersection in 2d space; since this distance stays unchanged we can use it in 3d space too
                int i = triPlane.PlaneAxeNum();
                int i1 = minorAxes[i, 0];
                int i2 = minorAxes[i, 1];

                float a, b;
                // The branch is chosen so the final division uses v2's larger-magnitude component
                // on the two axes.
                if (Abs(v2.At(i2)) < UV_EPSILON)
                {
                    a = v.At(i2) * v2.At(i1) - v.At(i1) * v2.At(i2);
                    a /= v1.At(i2) * v2.At(i1) - v1.At(i1) * v2.At(i2);
                    b = (v.At(i1) - a * v1.At(i1)) / v2.At(i1);
                }
                else
                {
                    a = v.At(i1) * v2.At(i2) - v.At(i2) * v2.At(i1);
                    a /= v1.At(i1) * v2.At(i2) - v1.At(i2) * v2.At(i1);
                    b = (v.At(i2) - a * v1.At(i2)) / v2.At(i2);
                }

                // Inside means a >= 0, b >= 0 and a + b <= 1, each with UV_EPSILON of slack so
                // edge hits count.
                if (a < -UV_EPSILON) { return false; }
                if (b < -UV_EPSILON) { return false; }
                float c = a + b;
                if (c < -UV_EPSILON) { return false; }
                if (c > (1f + UV_EPSILON)) { return false; }
                return true;
            }

            /// <summary>
            /// Checks collision of moving ray with a triangle and returns the contact point, and dot product
            /// </summary>
            /// <param name="start">start position</param>
            /// <param name="end">end position</param>
            /// <param name="triPlane">plane of the triangle</param>
            /// <param name="p1">first point of the triangle</param>
            /// <param name="p2">second point of the triangle</param>
            /// <param name="p3">third point of the triangle</param>
            /// <param name="contact">contact point (if it exists)</param>
            /// <param name="dot">dot</param>
            /// <returns>true if collision, false if no collision</returns>
            public static bool RayTriangleIntersection(ref vec3 start, ref vec3 end, ref Plane triPlane, ref vec3 p1,
                    ref vec3 p2, ref vec3 p3, ref vec3 contact, ref float dot)
            {
                // Contact we have
                if (!triPlane.SplitLine(ref start, ref end, ref contact, ref dot))
                {
                    // No crossing of the plane between start and end.
                    return false;
                }

                vec3 v1 = p2.Sub(p1);
                vec3 v2 = p3.Sub(p1);
                vec3 v = contact.Sub(p1);

                // project to 2d and get intersection in 2d space; since this distance stays unchanged we can use it in 3d space too
                int i = triPlane.PlaneAxeNum();
                int i1 = minorAxes[i,0];
                int i2 = minorAxes[i,1];

                float a, b;
                if (Abs(v2.At(i2)) < UV_EPSILON)
                {
                    a = v.At(i2) * v2.At(i1) - v.At(i1) * v2.At(i2);
                    a /= v1.At(i2) * v2.At(i1) - v1.At(i1) * v2.At(i2);
                    b = (v.At(i1) - a * v1.At(i1)) / v2.At(i1);
                }
                else
                {
                    a = v.At(i1) * v2.At(i2) - v.At(i2) * v2.At(i1);
                    a /= v1.At(i1) * v2.At(i2) - v1.At(i2) * v2.At(i1);
                    b = (v.At(i2) - a * v1.At(i2)) / v2.At(i2);
                }

                if (a < -UV_EPSILON) { return false; }
                if (b < -UV_EPSILON) { return false; }
                float c = a + b;
                if (c < -UV_EPSILON) { return false; }
                if (c > (1f + UV_EPSILON)) { return false; }
                return true;
            }
            
            /// <summary>
            /// Checks collision of moving sphere with a triangle and returns the contact point, and dot product
            /// </summary>
            /// <param name="start">start position</param>
            /// <param name="end">end position</param>
            /// <param name="dir">direction of the line</param>
            /// <param name="radius">length of the radius</param>
            /// <param name="triPlane">plane of the triangle</param>
            /// <param name="p1">first point of the triangle</param>
            /// <param name="p2">second point of the triangle</param>
            /// <param name="p3">third point of the triangle</param>
            /// <param name="contact">contact point (if it exists)</param>
            /// <param name="dot">dot</param>
            /// <returns>true if collision, false if no collision</returns>
            public static bool SphereRayTriangleIntersection(ref vec3 start, ref vec3 end, ref vec3 dir, float radius, ref Plane triPlane,
                    ref vec3 p1, ref vec3 p2, ref vec3 p3, ref vec3 contact, ref float dot)
            {
                 // Tracing the centre against the triangle shifted by radius along the normal is
                 // equivalent to tracing the sphere against the original.
                 vec3 off = triPlane.normal.Mul(radius);
                
                vec3 adjStart  = start.Sub(off);
                vec3 adjEnd = end.Sub(off);

                // zero radius trace from start against a shifted triangle
                if (RayTriangleIntersection(ref start, ref adjStart, ref triPlane, ref p1, ref p2, ref p3, ref contact, ref dot))
                {
                    contact = start;
                    dot = 0;
                    return true;
                }

                // Otherwise the shifted segment is traced from start to end.
                if (RayTriangleIntersection(ref adjStart, ref adjEnd, ref triPlane, ref p1, ref p2, ref p3, ref contact, ref dot))
                {
                    // add offset to make it lie on the original triangle
                    contact = contact.Add(off);
                    return true;
                }

                return false;
            }

       
               
            
    }
}
