using System.Text;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Turns a string into a 32-bit key: the CRC-32 of its UTF-8 bytes. Equal strings give equal keys.
    /// </summary>
    public class CStringToKey
    {
        public uint m_key;

        public CStringToKey(string str) { m_key = Call(str); }

        public static uint HashBytes(string str)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            return CCrc32.GetInstance().Crc32(bytes, (uint)bytes.Length);
        }

        public static uint Call(string str) { return HashBytes(str); }

        /// <summary>
        /// With forceLower the key ignores case: "Abc" and "abc" give the same key.
        /// </summary>
        public static uint Call(string str, bool forceLower)
        {
            return HashBytes(forceLower ? str.ToLowerInvariant() : str);
        }

        public static explicit operator uint(CStringToKey k) { return k.m_key; }
    }
}
