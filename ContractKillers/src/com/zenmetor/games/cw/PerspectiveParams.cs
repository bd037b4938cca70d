/*
 * Holds perspective projection parameters and converts them to and from a four-float array ordered
 * fovy, aspect ratio, near, far.
 */
namespace com.zenmetor.games.cw
{
	public class PerspectiveParams
	{
		public float fovy, aspectRatio, near1, far1;

		public PerspectiveParams()
		{
		}

		public static implicit operator float[](PerspectiveParams p)
		{
			float[] ret = new float[] { p.fovy, p.aspectRatio, p.near1, p.far1 };
			return ret;
		}

		/// <summary>
		/// Reads indexes 0 to 3 only; extra elements are ignored.
		/// </summary>
		public static implicit operator PerspectiveParams(float[] array)
		{
			PerspectiveParams ret = new PerspectiveParams();
			ret.fovy 		= array[0];
			ret.aspectRatio = array[1];
			ret.near1 		= array[2];
			ret.far1		= array[3];
			return ret;
		}
	}
}
