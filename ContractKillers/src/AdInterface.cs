/// <summary>
/// Reports the ad banner height, which this code always returns as zero.
/// </summary>
internal class AdInterface
{
	public static int getAdBannerHeight()
	{
		return 0;
	}
}
