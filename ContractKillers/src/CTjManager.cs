/// <summary>
/// Holds only constants: a count, a delay of 360000 ms (six minutes) and a class id.
/// </summary>
public class CTjManager
{
	public const int MINIMIZES_COUNT = 3;

	public const int FEATURED_DELAY_TIME_MS = 360000;

	public static uint ClassId_CTjManager = 1886849806u;
}
