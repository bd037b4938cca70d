using System;
using System.Text;

namespace com.zenmetor.shared
{
    /// <summary>
    /// UTF-16 to and from UTF-8 into callers' buffers, with a '\0' after the text when there is room.
    /// </summary>
    public static class CUtf
    {
        /// <summary>
        /// UTF-8 byte count of the first len chars, without a terminator.
        /// </summary>
        public static uint GetUtfLen(char[] wcs, uint len)
        {
            return (uint)Encoding.UTF8.GetByteCount(wcs, 0, (int)len);
        }

        /// <summary>
        /// Encodes the first len chars into utf8, at most outLen - 1 bytes, then a '\0'. Returns the
        /// bytes of text written.
        /// </summary>
        public static uint WcsToUtf8(char[] wcs, uint len, ref byte[] utf8, uint outLen)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(wcs, 0, (int)len);
            int n = Math.Min(bytes.Length, (int)outLen - 1);
            Array.Copy(bytes, utf8, n);
            utf8[n] = 0;
            return (uint)n;
        }

        /// <summary>
        /// Decodes the first len bytes into wcs, at most outLen - 1 chars, then a '\0'. Returns the
        /// chars written.
        /// </summary>
        public static uint Utf8ToWcs(byte[] utf8, uint len, ref char[] wcs, uint outLen)
        {
            char[] chars = Encoding.UTF8.GetChars(utf8, 0, (int)len);
            int n = Math.Min(chars.Length, (int)outLen - 1);
            Array.Copy(chars, wcs, n);
            wcs[n] = '\0';
            return (uint)n;
        }
    }
}
