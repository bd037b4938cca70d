/// <summary>
/// Provides easing curves in which each function maps elapsed time t over 0..d to a value that
/// starts at b and ends at b + c. Times outside that range clamp to the two end values. Each Out-In
/// variant runs the Out curve over the first half and the In curve over the second, each covering
/// c/2. Run dispatches an EMethod and EDirType to the matching function; for BACK it swaps the end
/// points and swaps In with Out so the reverse retraces the forward path. ReverseMethod gives the
/// same In/Out swap as an enum value.
/// </summary>
public class EasyLib
{
	public enum EDirType
	{
		NOTHING,
		FORWARD,
		BACK
	}

	public enum EMethod
	{
		LINEAR,
		IN_QUAD,
		OUT_QUAD,
		IN_OUT_QUAD,
		OUT_IN_QUAD,
		IN_CUBIC,
		OUT_CUBIC,
		IN_OUT_CUBIC,
		OUT_IN_CUBIC,
		IN_QUART,
		OUT_QUART,
		IN_OUT_QUART,
		OUT_IN_QUART,
		IN_QUINT,
		OUT_QUINT,
		IN_OUT_QUINT,
		OUT_IN_QUINT,
		IN_EXPO,
		OUT_EXPO,
		IN_OUT_EXPO,
		OUT_IN_EXPO,
		IN_CIRC,
		OUT_CIRC,
		IN_OUT_CIRC,
		OUT_IN_CIRC,
		IN_BACK,
		OUT_BACK,
		IN_OUT_BACK,
		OUT_IN_BACK,
		IN_BOUNCE,
		OUT_BOUNCE,
		IN_OUT_BOUNCE,
		OUT_IN_BOUNCE
	}

	/// <summary>
	/// Here b is the start value, c is the total change and d is the duration. For b=100, c=50, d=2
	/// and t=0.5, the result is 100 + 50*0.5/2 = 112.5. The clamps also keep d=0 from dividing,
	/// since any t then hits one of them.
	/// </summary>
	public static float Linear(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		return b + c * t / d;
	}

	public static float InQuad(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t /= d;
		return c * t * t + b;
	}

	public static float OutQuad(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t /= d;
		return -c * t * (t - 2f) + b;
	}

	public static float InOutQuad(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		// Dividing by d/2 maps the first half of the time onto 0..1 and the second half onto 1..2.
		// At the midpoint t becomes 1 and takes the second branch, which gives exactly b + c/2, so
		// the two halves join.
		if ((t /= d / 2f) < 1f)
		{
			return c / 2f * t * t + b;
		}
		// t is shifted down by 1 first, so the (t - 2) term also uses the shifted t.
		t -= 1f;
		return -c / 2f * (t * (t - 2f) - 1f) + b;
	}

	public static float OutInQuad(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		// The first half feeds OutQuad a doubled time over the full d, so that curve finishes by
		// d/2 while covering c/2. The second half shifts time back to start at 0. For d=1 and
		// t=0.75, InQuad(0.5, b+c/2, c/2, 1) gives b + 0.625c.
		if (t < d / 2f)
		{
			return EasyLib.OutQuad(t * 2f, b, c / 2f, d);
		}
		return EasyLib.InQuad(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	public static float InCubic(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t /= d;
		return c * t * t * t + b;
	}

	public static float OutCubic(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		// Shifting to t/d - 1 puts t in -1..0, so t^3 + 1 rises from 0 to 1. At t/d = 0.5 this
		// gives b + 0.875c.
		t = t / d - 1f;
		return c * (t * t * t + 1f) + b;
	}

	public static float InOutCubic(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if ((t /= d / 2f) < 1f)
		{
			return c / 2f * t * t * t + b;
		}
		// The second half shifts t from 1..2 into -1..0. At the midpoint t = -1, which gives c/2
		// and so meets the first half.
		t -= 2f;
		return c / 2f * (t * t * t + 2f) + b;
	}

	public static float OutInCubic(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if (t < d / 2f)
		{
			return EasyLib.OutCubic(t * 2f, b, c / 2f, d);
		}
		return EasyLib.InCubic(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	public static float InQuart(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t /= d;
		return c * t * t * t * t + b;
	}

	public static float OutQuart(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t = t / d - 1f;
		// The sign flips because t^4 is never negative. At t/d = 0.5, t^4 = 0.0625, so the result
		// is b + 0.9375c.
		return -c * (t * t * t * t - 1f) + b;
	}

	public static float InOutQuart(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if ((t /= d / 2f) < 1f)
		{
			return c / 2f * t * t * t * t + b;
		}
		t -= 2f;
		return -c / 2f * (t * t * t * t - 2f) + b;
	}

	public static float OutInQuart(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if (t < d / 2f)
		{
			return EasyLib.OutQuart(t * 2f, b, c / 2f, d);
		}
		return EasyLib.InQuart(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	public static float InQuint(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t /= d;
		return c * t * t * t * t * t + b;
	}

	public static float OutQuint(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t = t / d - 1f;
		return c * (t * t * t * t * t + 1f) + b;
	}

	public static float InOutQuint(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if ((t /= d / 2f) < 1f)
		{
			return c / 2f * t * t * t * t * t + b;
		}
		t -= 2f;
		return c / 2f * (t * t * t * t * t + 2f) + b;
	}

	public static float OutInQuint(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if (t < d / 2f)
		{
			return EasyLib.OutQuint(t * 2f, b, c / 2f, d);
		}
		return EasyLib.InQuint(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	public static float InExpo(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		// At t just above 0 this curve gives about c*2^-10, roughly 0.001c above b, while t <= 0
		// returns exactly b.
		return c * MathLib.Pow(2f, 10f * (t / d - 1f)) + b;
	}

	public static float OutExpo(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		// At t = d/2, 2^-5 is 0.03125, so the value is b + 0.96875c.
		return c * (-MathLib.Pow(2f, -10f * t / d) + 1f) + b;
	}

	public static float InOutExpo(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if ((t /= d / 2f) < 1f)
		{
			return c / 2f * MathLib.Pow(2f, 10f * (t - 1f)) + b;
		}
		// The t -= 1 inside the argument maps the second half onto 0..1. At the midpoint it gives
		// c/2*(-1 + 2), which matches the first half's end at c/2.
		return c / 2f * (-MathLib.Pow(2f, -10f * (t -= 1f)) + 2f) + b;
	}

	public static float OutInExpo(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if (t < d / 2f)
		{
			return EasyLib.OutExpo(t * 2f, b, c / 2f, d);
		}
		return EasyLib.InExpo(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	public static float InCirc(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t /= d;
		// Here t is in 0..1, so the square root is defined. At t/d = 0.6, sqrt(0.64) = 0.8, which
		// gives b + 0.2c.
		return -c * (MathLib.Sqrt(1f - t * t) - 1f) + b;
	}

	public static float OutCirc(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t = t / d - 1f;
		// Here (t/d - 1) lies in -1..0, so 1 - t^2 stays in 0..1 and the square root is
		// defined.
		return c * MathLib.Sqrt(1f - t * t) + b;
	}

	public static float InOutCirc(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if ((t /= d / 2f) < 1f)
		{
			return -c / 2f * (MathLib.Sqrt(1f - t * t) - 1f) + b;
		}
		// After subtracting 2, t lies in -1..0, so 1 - t^2 stays in 0..1 and the second-half
		// square root is defined.
		t -= 2f;
		return c / 2f * (MathLib.Sqrt(1f - t * t) + 1f) + b;
	}

	public static float OutInCirc(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if (t < d / 2f)
		{
			return EasyLib.OutCirc(t * 2f, b, c / 2f, d);
		}
		return EasyLib.InCirc(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	public static float InBack(float t, float b, float c, float d, float s = 1.70158f)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t /= d;
		// With the default s, the value dips below b by about 0.1c near t/d of about 0.42 before
		// rising to b + c. At t/d = 0.5 it is b - 0.0877c.
		return c * t * t * ((s + 1f) * t - s) + b;
	}

	public static float OutBack(float t, float b, float c, float d, float s = 1.70158f)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		t = t / d - 1f;
		// This is the mirror of InBack: it overshoots past b + c by about 0.1c with the default s
		// and then settles back.
		return c * (t * t * ((s + 1f) * t + s) + 1f) + b;
	}

	public static float InOutBack(float t, float b, float c, float d, float s = 1.70158f)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if ((t /= d / 2f) < 1f)
		{
			// s is scaled in place, so the trailing "- s" uses the scaled value too. With the
			// default, s becomes about 2.595. Only one branch runs, so s is scaled once per call.
			s *= 1.525f;
			return c / 2f * t * t * ((s + 1f) * t - s) + b;
		}
		// The second half shifts t into -1..0. At the midpoint t^2 = 1 and the bracket gives c/2,
		// which matches the first half.
		t -= 2f;
		float tSquared = t * t;
		s *= 1.525f;
		return c / 2f * (tSquared * ((s + 1f) * t + s) + 2f) + b;
	}

	public static float OutInBack(float t, float b, float c, float d, float s = 1.70158f)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if (t < d / 2f)
		{
			// s passes through unscaled to both halves, unlike InOutBack, which scales it by
			// 1.525.
			return EasyLib.OutBack(t * 2f, b, c / 2f, d, s);
		}
		return EasyLib.InBack(t * 2f - d, b + c / 2f, c / 2f, d, s);
	}

	public static float InBounce(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		// This runs OutBounce backwards in time over 0..c and then flips it vertically, so the
		// bounces shrink toward the start and the value ends at b + c.
		return c - EasyLib.OutBounce(d - t, 0f, c, d) + b;
	}

	public static float OutBounce(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		// Four parabolic arcs each end at exactly b + c. For the first arc, 7.5625 * 0.36363637^2
		// is about 1.0. Each later arc is centred between its bounds, and its offset term equals
		// the drop: for example 7.5625 * 0.1818^2 = 0.25 goes with the 0.75 base, so the arc
		// starts and ends at 1.0.
		if ((t /= d) < 0.36363637f)
		{
			return c * 7.5625f * t * t + b;
		}
		if (t < 0.72727275f)
		{
			t -= 0.54545456f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		if (t < 0.90909094f)
		{
			t -= 0.8181818f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		// In the last arc, at t = 1 the offset is about 0.0455, and 7.5625 times its square is
		// 0.015625, which added to 0.984375 lands exactly on b + c.
		t -= 0.95454544f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}

	public static float InOutBounce(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if (t < d / 2f)
		{
			// Both halves are computed from 0 with the full c and then halved. The second half
			// adds c/2, so the first half covers b..b+c/2 and the second covers b+c/2..b+c.
			return EasyLib.InBounce(t * 2f, 0f, c, d) * 0.5f + b;
		}
		return EasyLib.OutBounce(t * 2f - d, 0f, c, d) * 0.5f + c * 0.5f + b;
	}

	public static float OutInBounce(float t, float b, float c, float d)
	{
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		if (t < d / 2f)
		{
			return EasyLib.OutBounce(t * 2f, b, c / 2f, d);
		}
		return EasyLib.InBounce(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	public static float Run(EasyLib.EDirType dir, EasyLib.EMethod method, float t, float b, float c, float d, float s = 1.70158f)
	{
		// For BACK, c is negated and b becomes b + c (the original c), so the motion runs from the
		// old end back to the old start. With b=10 and c=5 it goes from 15 to 10. NOTHING behaves
		// like FORWARD.
		bool isBack = dir == EasyLib.EDirType.BACK;
		if (isBack)
		{
			c = -c;
			b -= c;
		}
		// The clamps act on the already swapped b and c, so BACK returns the original end at t <=
		// 0.
		if (t <= 0f)
		{
			return b;
		}
		if (t >= d)
		{
			return b + c;
		}
		bool isIn = false;
		switch (method)
		{
		case EasyLib.EMethod.IN_QUAD:
		case EasyLib.EMethod.OUT_QUAD:
			isIn = method == EasyLib.EMethod.IN_QUAD;
			// Playing an In curve backwards traces an Out curve, so BACK swaps In and Out. isIn
			// == isBack picks Out when going FORWARD with an Out method or BACK with an In method.
			// This keeps a reversed animation on the same path.
			if (isIn == isBack)
			{
				return EasyLib.OutQuad(t, b, c, d);
			}
			return EasyLib.InQuad(t, b, c, d);
		case EasyLib.EMethod.IN_OUT_QUAD:
		case EasyLib.EMethod.OUT_IN_QUAD:
			isIn = method == EasyLib.EMethod.IN_OUT_QUAD;
			if (isIn == isBack)
			{
				return EasyLib.OutInQuad(t, b, c, d);
			}
			return EasyLib.InOutQuad(t, b, c, d);
		case EasyLib.EMethod.IN_CUBIC:
		case EasyLib.EMethod.OUT_CUBIC:
			isIn = method == EasyLib.EMethod.IN_CUBIC;
			if (isIn == isBack)
			{
				return EasyLib.OutCubic(t, b, c, d);
			}
			return EasyLib.InCubic(t, b, c, d);
		case EasyLib.EMethod.IN_OUT_CUBIC:
		case EasyLib.EMethod.OUT_IN_CUBIC:
			isIn = method == EasyLib.EMethod.IN_OUT_CUBIC;
			if (isIn == isBack)
			{
				return EasyLib.OutInCubic(t, b, c, d);
			}
			return EasyLib.InOutCubic(t, b, c, d);
		case EasyLib.EMethod.IN_QUART:
		case EasyLib.EMethod.OUT_QUART:
			isIn = method == EasyLib.EMethod.IN_QUART;
			if (isIn == isBack)
			{
				return EasyLib.OutQuart(t, b, c, d);
			}
			return EasyLib.InQuart(t, b, c, d);
		case EasyLib.EMethod.IN_OUT_QUART:
		case EasyLib.EMethod.OUT_IN_QUART:
			isIn = method == EasyLib.EMethod.IN_OUT_QUART;
			if (isIn == isBack)
			{
				return EasyLib.OutInQuart(t, b, c, d);
			}
			return EasyLib.InOutQuart(t, b, c, d);
		case EasyLib.EMethod.IN_QUINT:
		case EasyLib.EMethod.OUT_QUINT:
			isIn = method == EasyLib.EMethod.IN_QUINT;
			if (isIn == isBack)
			{
				return EasyLib.OutQuint(t, b, c, d);
			}
			return EasyLib.InQuint(t, b, c, d);
		case EasyLib.EMethod.IN_OUT_QUINT:
		case EasyLib.EMethod.OUT_IN_QUINT:
			isIn = method == EasyLib.EMethod.IN_OUT_QUINT;
			if (isIn == isBack)
			{
				return EasyLib.OutInQuint(t, b, c, d);
			}
			return EasyLib.InOutQuint(t, b, c, d);
		case EasyLib.EMethod.IN_EXPO:
		case EasyLib.EMethod.OUT_EXPO:
			isIn = method == EasyLib.EMethod.IN_EXPO;
			if (isIn == isBack)
			{
				return EasyLib.OutExpo(t, b, c, d);
			}
			return EasyLib.InExpo(t, b, c, d);
		case EasyLib.EMethod.IN_OUT_EXPO:
		case EasyLib.EMethod.OUT_IN_EXPO:
			isIn = method == EasyLib.EMethod.IN_OUT_EXPO;
			if (isIn == isBack)
			{
				return EasyLib.OutInExpo(t, b, c, d);
			}
			return EasyLib.InOutExpo(t, b, c, d);
		case EasyLib.EMethod.IN_CIRC:
		case EasyLib.EMethod.OUT_CIRC:
			isIn = method == EasyLib.EMethod.IN_CIRC;
			if (isIn == isBack)
			{
				return EasyLib.OutCirc(t, b, c, d);
			}
			return EasyLib.InCirc(t, b, c, d);
		case EasyLib.EMethod.IN_OUT_CIRC:
		case EasyLib.EMethod.OUT_IN_CIRC:
			isIn = method == EasyLib.EMethod.IN_OUT_CIRC;
			if (isIn == isBack)
			{
				return EasyLib.OutInCirc(t, b, c, d);
			}
			return EasyLib.InOutCirc(t, b, c, d);
		case EasyLib.EMethod.IN_BACK:
		case EasyLib.EMethod.OUT_BACK:
			isIn = method == EasyLib.EMethod.IN_BACK;
			if (isIn == isBack)
			{
				return EasyLib.OutBack(t, b, c, d, s);
			}
			return EasyLib.InBack(t, b, c, d, s);
		case EasyLib.EMethod.IN_OUT_BACK:
		case EasyLib.EMethod.OUT_IN_BACK:
			isIn = method == EasyLib.EMethod.IN_OUT_BACK;
			if (isIn == isBack)
			{
				return EasyLib.OutInBack(t, b, c, d, s);
			}
			return EasyLib.InOutBack(t, b, c, d, s);
		case EasyLib.EMethod.IN_BOUNCE:
		case EasyLib.EMethod.OUT_BOUNCE:
			isIn = method == EasyLib.EMethod.IN_BOUNCE;
			if (isIn == isBack)
			{
				return EasyLib.OutBounce(t, b, c, d);
			}
			return EasyLib.InBounce(t, b, c, d);
		case EasyLib.EMethod.IN_OUT_BOUNCE:
		case EasyLib.EMethod.OUT_IN_BOUNCE:
			isIn = method == EasyLib.EMethod.IN_OUT_BOUNCE;
			if (isIn == isBack)
			{
				return EasyLib.OutInBounce(t, b, c, d);
			}
			return EasyLib.InOutBounce(t, b, c, d);
		}
		// LINEAR and any value outside the listed pairs use the linear formula. Only the Back
		// curves receive s.
		return b + c * t / d;
	}

	/// <summary>
	/// This pairs each In with its Out and each In-Out with its Out-In, the same swap Run applies
	/// for BACK. LINEAR maps to itself, and the default arm returns unknown values unchanged.
	/// </summary>
	public static EasyLib.EMethod ReverseMethod(EasyLib.EMethod method)
	{
		switch (method)
		{
		case EasyLib.EMethod.LINEAR:
			return EasyLib.EMethod.LINEAR;
		case EasyLib.EMethod.IN_QUAD:
			return EasyLib.EMethod.OUT_QUAD;
		case EasyLib.EMethod.OUT_QUAD:
			return EasyLib.EMethod.IN_QUAD;
		case EasyLib.EMethod.IN_OUT_QUAD:
			return EasyLib.EMethod.OUT_IN_QUAD;
		case EasyLib.EMethod.OUT_IN_QUAD:
			return EasyLib.EMethod.IN_OUT_QUAD;
		case EasyLib.EMethod.IN_CUBIC:
			return EasyLib.EMethod.OUT_CUBIC;
		case EasyLib.EMethod.OUT_CUBIC:
			return EasyLib.EMethod.IN_CUBIC;
		case EasyLib.EMethod.IN_OUT_CUBIC:
			return EasyLib.EMethod.OUT_IN_CUBIC;
		case EasyLib.EMethod.OUT_IN_CUBIC:
			return EasyLib.EMethod.IN_OUT_CUBIC;
		case EasyLib.EMethod.IN_QUART:
			return EasyLib.EMethod.OUT_QUART;
		case EasyLib.EMethod.OUT_QUART:
			return EasyLib.EMethod.IN_QUART;
		case EasyLib.EMethod.IN_OUT_QUART:
			return EasyLib.EMethod.OUT_IN_QUART;
		case EasyLib.EMethod.OUT_IN_QUART:
			return EasyLib.EMethod.IN_OUT_QUART;
		case EasyLib.EMethod.IN_QUINT:
			return EasyLib.EMethod.OUT_QUINT;
		case EasyLib.EMethod.OUT_QUINT:
			return EasyLib.EMethod.IN_QUINT;
		case EasyLib.EMethod.IN_OUT_QUINT:
			return EasyLib.EMethod.OUT_IN_QUINT;
		case EasyLib.EMethod.OUT_IN_QUINT:
			return EasyLib.EMethod.IN_OUT_QUINT;
		case EasyLib.EMethod.IN_EXPO:
			return EasyLib.EMethod.OUT_EXPO;
		case EasyLib.EMethod.OUT_EXPO:
			return EasyLib.EMethod.IN_EXPO;
		case EasyLib.EMethod.IN_OUT_EXPO:
			return EasyLib.EMethod.OUT_IN_EXPO;
		case EasyLib.EMethod.OUT_IN_EXPO:
			return EasyLib.EMethod.IN_OUT_EXPO;
		case EasyLib.EMethod.IN_CIRC:
			return EasyLib.EMethod.OUT_CIRC;
		case EasyLib.EMethod.OUT_CIRC:
			return EasyLib.EMethod.IN_CIRC;
		case EasyLib.EMethod.IN_OUT_CIRC:
			return EasyLib.EMethod.OUT_IN_CIRC;
		case EasyLib.EMethod.OUT_IN_CIRC:
			return EasyLib.EMethod.IN_OUT_CIRC;
		case EasyLib.EMethod.IN_BACK:
			return EasyLib.EMethod.OUT_BACK;
		case EasyLib.EMethod.OUT_BACK:
			return EasyLib.EMethod.IN_BACK;
		case EasyLib.EMethod.IN_OUT_BACK:
			return EasyLib.EMethod.OUT_IN_BACK;
		case EasyLib.EMethod.OUT_IN_BACK:
			return EasyLib.EMethod.IN_OUT_BACK;
		case EasyLib.EMethod.IN_BOUNCE:
			return EasyLib.EMethod.OUT_BOUNCE;
		case EasyLib.EMethod.OUT_BOUNCE:
			return EasyLib.EMethod.IN_BOUNCE;
		case EasyLib.EMethod.IN_OUT_BOUNCE:
			return EasyLib.EMethod.OUT_IN_BOUNCE;
		case EasyLib.EMethod.OUT_IN_BOUNCE:
			return EasyLib.EMethod.IN_OUT_BOUNCE;
		default:
			return method;
		}
	}
}
