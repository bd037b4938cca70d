/*
 * Supplies the app's bundle identifier and version as wide strings through out parameters.
 */
using com.zenmetor.shared;

public static class BundleInterface {
	public static void BundleIdentifierString(out CStrWChar bundleIdentifierString)
	{
        bundleIdentifierString = new CStrWChar("APP_ID");
	}
	
	public static void BundleVersionString(out CStrWChar bundleVersionString)
	{
		// Joins the three parts into "1.3.0".
		bundleVersionString = new CStrWChar( 1.ToString() + "." + 3.ToString() + "." + 0.ToString() );
	}
	
}
