/*
 * Integer quaternion whose static operations overwrite their first argument in place, using the
 * Fixed helpers for multiply, divide, square and square root. The constant 4096 is the value
 * identity stores in w, and normalize and toMatrix use the same constant.
 */
namespace ContractKillers
{
	public class QuaternionFixed
	{
		public QuaternionFixed(int w, int x, int y, int z)
		{
			set(this, w, x, y, z);
		}
		
		public QuaternionFixed()
		{
			identity(this);
		}
		
		public static void identity(QuaternionFixed a)
		{
			set(a, 4096, 0, 0, 0);
		}

		public static void conjugate(QuaternionFixed q)
		{
			q.x = -q.x;
			q.y = -q.y;
			q.z = -q.z;
		}

		public static void add(QuaternionFixed a, QuaternionFixed b)
		{
			a.w += b.w;
			a.x += b.x;
			a.y += b.y;
			a.z += b.z;
		}

		public static void set(QuaternionFixed a, int w, int x, int y, int z)
		{
			a.w = w;
			a.x = x;
			a.y = y;
			a.z = z;
		}

		/// <summary>
		/// Replaces a with the Hamilton product a*b. All components are read as arguments before
		/// set writes, so passing the same object as both arguments is safe.
		/// </summary>
		public static void mul(QuaternionFixed a, QuaternionFixed b)
		{
			set(a, Fixed.mul(a.w, b.w) - Fixed.mul(a.x, b.x) - Fixed.mul(a.y, b.y) - Fixed.mul(a.z, b.z), 
				Fixed.mul(a.w, b.x) + Fixed.mul(a.x, b.w) + Fixed.mul(a.y, b.z) - Fixed.mul(a.z, b.y), 
				Fixed.mul(a.w, b.y) - Fixed.mul(a.x, b.z) + Fixed.mul(a.y, b.w) + Fixed.mul(a.z, b.x), 
				Fixed.mul(a.w, b.z) + Fixed.mul(a.x, b.y) - Fixed.mul(a.y, b.x) + Fixed.mul(a.z, b.w));
		}

		/// <summary>
		/// Normalizes first, so the conjugate that follows acts as the inverse; a zero quaternion
		/// stays zero.
		/// </summary>
		public static void inverse(QuaternionFixed q)
		{
			normalize(q);
			set(q, q.w, -q.x, -q.y, -q.z);
		}

		public static void normalize(QuaternionFixed q)
		{
			int l = Fixed.sqrt(Fixed.pow2(q.x) + Fixed.pow2(q.y) + Fixed.pow2(q.z) + Fixed.pow2(q.w));
			// A zero length leaves q unchanged, which avoids dividing by zero.
			if(l != 0)
			{
				int inv = Fixed.div(4096, l);
				set(q, Fixed.mul(q.w, inv), Fixed.mul(q.x, inv), Fixed.mul(q.y, inv), Fixed.mul(q.z, inv));
			}
		}

		/// <summary>
		/// Leaves a holding inverse(a) times b, so the original a is lost.
		/// </summary>
		public static void div(QuaternionFixed a, QuaternionFixed b)
		{
			inverse(a);
			mul(a, b);
		}

		public static int dot(QuaternionFixed a, QuaternionFixed b)
		{
			return Fixed.mul(a.x, b.x) + Fixed.mul(a.y, b.y) + Fixed.mul(a.z, b.z) + Fixed.mul(a.w, b.w);
		}

		/// <summary>
		/// Moves each component of a toward b, scaled by coef through Fixed.mul, then renormalizes;
		/// a coef of zero leaves a only normalized.
		/// </summary>
		public static void interpolate(QuaternionFixed a, QuaternionFixed b, int coef)
		{
			a.w += Fixed.mul(b.w - a.w, coef);
			a.x += Fixed.mul(b.x - a.x, coef);
			a.y += Fixed.mul(b.y - a.y, coef);
			a.z += Fixed.mul(b.z - a.z, coef);
			normalize(a);
		}

		/// <summary>
		/// Fills a 16-element array: indices 0-2, 4-6 and 8-10 hold the rotation terms, 3, 7 and
		/// 11-14 are zero, and 15 is 1. xx, yy and zz are doubled components, so each product
		/// already carries the factor two.
		/// </summary>
		public static void toMatrix(QuaternionFixed q, float[] matrix)
		{
			int x	= q.x;
			int y	= q.y;
			int z	= q.z;
			int w	= q.w;
			int xx	= x + x;
			int yy	= y + y;
			int zz	= z + z;
			int xxx	= Fixed.mul(x, xx);
			int xyy	= Fixed.mul(x, yy);
			int xzz	= Fixed.mul(x, zz);
			int yyy	= Fixed.mul(y, yy);
			int yzz	= Fixed.mul(y, zz);
			int zzz	= Fixed.mul(z, zz);
			int wxx	= Fixed.mul(w, xx);
			int wyy	= Fixed.mul(w, yy);
			int wzz	= Fixed.mul(w, zz);
			matrix[0]	= Fixed.toFloat(4096 - yyy - zzz);
			matrix[1]	= Fixed.toFloat(xyy - wzz);
			matrix[2]	= Fixed.toFloat(xzz + wyy);
			matrix[3]	= 0.0f;
			matrix[4]	= Fixed.toFloat(xyy + wzz);
			matrix[5]	= Fixed.toFloat(4096 - xxx - zzz);
			matrix[6]	= Fixed.toFloat(yzz - wxx);
			matrix[7]	= 0.0f;
			matrix[8]	= Fixed.toFloat(xzz - wyy);
			matrix[9]	= Fixed.toFloat(yzz + wxx);
			matrix[10]	= Fixed.toFloat(4096 - xxx - yyy);
			matrix[11]	= 0.0f;
			matrix[12]	= 0.0f;
			matrix[13]	= 0.0f;
			matrix[14]	= 0.0f;
			matrix[15]	= 1.0f;
		}

		private int w;
		private int x;
		private int y;
		private int z;
	}
}
