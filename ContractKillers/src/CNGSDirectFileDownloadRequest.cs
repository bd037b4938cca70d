/*
 * An empty class with only a public parameterless constructor and no state.
 */
using com.zenmetor.shared;

public class CNGSDirectFileDownloadRequest
{
    public CNGSDirectFileDownloadRequest()
    {
    }
}
