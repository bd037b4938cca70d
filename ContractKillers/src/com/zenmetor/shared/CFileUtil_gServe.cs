namespace com.zenmetor.shared
{
    /// <summary>
    /// The gServe name of CFileUtil (same calls).
    /// </summary>
    public class CFileUtil_gServe : CFileUtil
    {
    }
}
