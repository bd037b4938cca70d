using System;
using System.IO;

namespace DLCFramework
{
    /// <summary>
    /// Checks a downloaded content file against the store that sold it. The store's verification
    /// service is not rebuilt here, so no download is verified and the content is not installed.
    /// </summary>
    public static class DownloadVerifier
    {
        public static bool Verify(Uri uri, Stream file)
        {
            return false;
        }
    }
}
