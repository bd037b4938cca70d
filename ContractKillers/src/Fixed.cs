/// <summary>
/// Static fixed-point arithmetic on plain ints, with values scaled by 4096 (12 fraction bits):
/// conversions, multiply, divide, square root and trigonometry. sin takes angles in fixed-point
/// degrees and looks up a table of whole-degree values up to 90, mirrored per quadrant and linearly
/// interpolated. cos and tan are built on sin, and tan also uses div. acos and atan apply
/// float-weighted power series to fixed intermediates produced by mul, pow2, sqrt and div.
/// </summary>
public class Fixed
{
    public const int FRACTION_BITS = 12;
    public const int INTEGER_VALUE_1 = 1 << FRACTION_BITS;

    private const float FIXED_TO_FLOAT_COEF = 1.0f / 4096.0f;
    private const int FRACTIONAL_PART_MASK = 4095;
    private const int FRACTION_TO_STRING_MULTIPLIER = 1000000;
    /// <summary>
    /// Indexed by whole degree from 0 to 90 through sin, with entries in the same 4096 scale.
    /// </summary>
    private static int[] SIN_COS_TABLE = new int[] { 0, 71, 142, 214, 285, 356, 428, 499, 570, 640, 711, 781, 851, 921, 990, 1060, 1129, 1197, 1265, 1333, 1400, 1467, 1534, 1600, 1665, 1731, 1795, 1859, 1922, 1985, 2048, 2109, 2170, 2230, 2290, 2349, 2407, 2465, 2521, 2577, 2632, 2687, 2740, 2793, 2845, 2896, 2946, 2995, 3043, 3091, 3137, 3183, 3227, 3271, 3313, 3355, 3395, 3435, 3473, 3510, 3547, 3582, 3616, 3649, 3681, 3712, 3741, 3770, 3797, 3823, 3848, 3872, 3895, 3917, 3937, 3956, 3974, 3991, 4006, 4020, 4033, 4045, 4056, 4065, 4073, 4080, 4086, 4090, 4093, 4095, 4096 };
    private const int PI = 12867;

    private const int RAD_2_GRAD = 234683;
    private const int GRAD_2_RAD = 71;

	/// <summary>
	/// Example: toFixed(3) = 3 &lt;&lt; 12 = 12288, and toFloat(6144) = 1.5.
	/// </summary>
	public static int toFixed(int a)
    {
        return (a) << FRACTION_BITS;
    }
    public static int toFixed(float a)
    {
        return (int)(a * INTEGER_VALUE_1);
    }
    /// <summary>
    /// Rounds toward zero. trunc(-6144) gives -1, whereas a plain -6144 &gt;&gt; 12 would give -2.
    /// </summary>
    public static int trunc(int a)
    {
        if (a < 0)
        {
            return -((-a) >> FRACTION_BITS);
        }

        return (a) >> FRACTION_BITS;
    }
    public static float toFloat(int a)
    {
        return (a) * FIXED_TO_FLOAT_COEF;
    }
    /// <summary>
    /// Splits each value into an integer part (arithmetic shift) and a 12-bit fraction, then sums
    /// the partial products so no full 24-bit-scaled product is formed. Example: 1.5 * 2.25 is 6144
    /// and 9216, which gives 8192 + 1*1024 + 2*2048 + (2048*1024 &gt;&gt; 12) = 13824, or 3.375.
    /// </summary>
    public static int mul(int a, int b)
    {
        int aFractionalPart = (a) & FRACTIONAL_PART_MASK;
        int bFractionalPart = (b) & FRACTIONAL_PART_MASK;
        a >>= FRACTION_BITS; // целые части чисел a и b
        b >>= FRACTION_BITS;
        return (a * b << FRACTION_BITS) + a * bFractionalPart + b * aFractionalPart + (((aFractionalPart) * (bFractionalPart)) >> FRACTION_BITS);
    }
    /// <summary>
    /// Same split as mul with a = b, so the two cross terms fold into one that is shifted left by
    /// 1.
    /// </summary>
    public static int pow2(int a)
    {
        int aFractionalPart = (a) & FRACTIONAL_PART_MASK;
        a >>= FRACTION_BITS; // целая часть числа a

        return (a * a << FRACTION_BITS) + ((a * aFractionalPart) << 1) + (((aFractionalPart) * (aFractionalPart)) >> FRACTION_BITS);
    }
    /// <summary>
    /// Widens to long so a &lt;&lt; 12 cannot overflow before dividing. Example: div(6144, 8192) =
    /// 25165824 / 8192 = 3072, or 0.75. A zero b throws a division-by-zero exception.
    /// </summary>
    public static int div(int a, int b)
    {
        long aL = a;
        long bL = b;

        return (int)((aL << FRACTION_BITS) / bL);
    }
    /// <summary>
    /// Eight Newton steps, starting from (n + 1) / 2. Example: n = 4.0 (16384) starts at 10240,
    /// then becomes (10240 + 6553) &gt;&gt; 1 = 8396, and keeps closing on 8192.
    /// </summary>
    public static int sqrt(int n)
    {
        int result = (n + INTEGER_VALUE_1) >> 1;
        for (int i = 0; i < 8; i++)
        {
            result = (result + div(n, result)) >> 1;
        }
        return result;
    }
    /// <summary>
    /// Prints the fraction as six digits. Example: -6144 gives integer 1, fraction 2048 * 1000000
    /// &gt;&gt; 12 = 500000, so "-1.500000". The text is also stored into s.
    /// </summary>
    public static string toString(ref string s, int len, int a, byte precisionNumbers = 255)
    {
        return s = (a < 0 ? "-" : "") + (abs(a) >> Fixed.FRACTION_BITS) + "." + ((long)(abs(a) & FRACTIONAL_PART_MASK) * FRACTION_TO_STRING_MULTIPLIER >> Fixed.FRACTION_BITS).ToString("D6");
    }
    public static int sin(int angle)
    {


        // Maps any angle into the open range 0 to 720 degrees, so the shifts and remainders below
        // work on non-negative values.
        angle = angle % (360 * INTEGER_VALUE_1) + (360 * INTEGER_VALUE_1);

        int floorAngle = (angle) >> FRACTION_BITS;
        int ceilingAngle = (angle + INTEGER_VALUE_1) >> FRACTION_BITS;

        // Angles 0 to 89 within each half-turn read the table forward and 90 to 179 read it
        // mirrored. Whole degrees 180 to 359 take a negative sign.
        int siCo = (((floorAngle % 180) < 90) ? SIN_COS_TABLE[floorAngle % 90] : SIN_COS_TABLE[90 - floorAngle % 90]) * ((floorAngle % 360) < 180 ? 1 : -1);

        if (floorAngle != ceilingAngle)
        { // возможна интерполяция либо надо взять значение, записанное в таблице
            int siCo2 = (((ceilingAngle % 180) < 90) ? SIN_COS_TABLE[ceilingAngle % 90] : SIN_COS_TABLE[90 - ceilingAngle % 90]) * ((ceilingAngle % 360) < 180 ? 1 : -1);
            // Linear interpolation by the 12-bit fraction. Example: at 30.5 degrees the floor is
            // 390 and the ceiling 391, giving table[30] + ((table[31] - table[30]) * 2048 >> 12).
            return ((((siCo2 - siCo) * ((angle) & FRACTIONAL_PART_MASK))) >> FRACTION_BITS) + siCo;
        }
        else return siCo;
    }        
    public static int cos(int angle)
    {// use cos(a) = sin(a + PI/2)
        // 368640 is 90 << 12, a quarter turn in fixed degrees.
        return sin(angle+368640);
    }     
    public static int tan(int angle)
    {// use tan(a) = sin(a)/cos(a) 
        return div(sin(angle), cos(angle));
    }
   
    public static int acos(int cos_angle)
    {
        bool negative = cos_angle< 0;
        // Negative inputs are mirrored, so arg is 1 - |cos_angle| either way, and the result is
        // restored with PI below.
        int arg = (negative) ? (cos_angle + Fixed.INTEGER_VALUE_1) : (Fixed.INTEGER_VALUE_1 - cos_angle);
        int squareRoot = Fixed.sqrt(arg);
        int pow3 = Fixed.mul(arg, squareRoot);
        int pow4 = Fixed.mul(arg, pow3);
        int pow5 = Fixed.mul(arg, pow4);
        // Float coefficients scale the fixed-point powers of arg, and the sum is truncated back to
        // an int in the same scale.
        int result = (int)(1.4142135f * squareRoot + 0.11785113f * pow3 + 0.026516505f * pow4 + 0.007891817f * pow5);
        
        if (negative)
            result = Fixed.PI - result;

        return result;
    }
    public static int atan(int tan_angle)
    {
        int tanArg2 = Fixed.pow2(tan_angle);
        int denom = Fixed.INTEGER_VALUE_1 + tanArg2;

        // Both operands are fixed, so this float is the plain ratio t / (1 + t²). It is not scaled
        // by 4096.
        float firstArg = (float)(tan_angle) / denom;

        // y = t² / (1 + t²) in fixed. The next lines compute y², y³, y⁴ and y⁵ through pow2 and
        // mul.
        int firstArg2 = Fixed.div(tanArg2, denom);
        int firstArg3 = Fixed.pow2(firstArg2);
        int firstArg4 = Fixed.mul(firstArg2, firstArg3);
        int firstArg5 = Fixed.pow2(firstArg3);
        int firstArg6 = Fixed.mul(firstArg3, firstArg4);

        // The bracket is a fixed-point value near 1, so multiplying it by the plain ratio gives a
        // fixed-point result.
        int result = (int)(firstArg * (Fixed.INTEGER_VALUE_1 + (int)(0.6666667f * firstArg2
            + 0.53333336f * firstArg3
            + 0.45714286f * firstArg4
            + 0.4063492f * firstArg5
            + 0.36940837f * firstArg6)));

        return result;
    }
    /// <summary>
    /// Both conversions are a single mul by a fixed-point constant.
    /// </summary>
    public static int rad2grad(int angle)
    {
        return Fixed.mul(angle, Fixed.RAD_2_GRAD);
    }
    public static int grad2rad(int angle)
    {
        return Fixed.mul(angle, Fixed.GRAD_2_RAD);
    }
    public static int abs(int value)
    {
        if (value < 0)
        {
            return -value;
        }

        return value;
    }
}
