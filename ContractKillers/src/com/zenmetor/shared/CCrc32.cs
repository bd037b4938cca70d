/*
 * Computes a CRC-32 over the first length bytes of an array. One lazily created shared instance
 * holds the lookup table.
 */
namespace com.zenmetor.shared
{
    /// <summary>
    /// Standard CRC-32 (polynomial 0xEDB88320, as zip and PNG use): "123456789" gives 0xCBF43926.
    /// </summary>
    public class CCrc32
    {
        private static CCrc32 s_instance;

        private uint[] m_table = new uint[256];

        private CCrc32()
        {
            // Each entry is the CRC of one byte value, built with eight shift-and-xor steps of the
            // reflected polynomial.
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                m_table[i] = c;
            }
        }

        public static CCrc32 GetInstance()
        {
            if (s_instance == null)
                s_instance = new CCrc32();
            return s_instance;
        }

        public uint Crc32(byte[] data, uint length)
        {
            // The CRC starts at all ones and is inverted at the end, so a length of 0 gives 0.
            uint crc = 0xFFFFFFFF;
            // The length must not exceed data.Length.
            for (uint i = 0; i < length; i++)
                crc = m_table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFF;
        }
    }
}
