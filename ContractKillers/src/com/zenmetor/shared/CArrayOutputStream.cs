namespace com.zenmetor.shared
{
    /// <summary>
    /// Writes numbers and strings into a caller's byte array. Numbers are little-endian unless
    /// m_bigEndian is set. A write that does not fit sets the fail flag and writes nothing.
    /// </summary>
    public class CArrayOutputStream
    {
        protected byte[] m_buffer;
        protected uint m_size;
        protected uint m_pos;
        public bool m_bigEndian;
        protected bool m_fail;

        public CArrayOutputStream() { }

        /// <summary>
        /// The other spelling of m_bigEndian.
        /// </summary>
        public bool m_BigEndian
        {
            get { return m_bigEndian; }
            set { m_bigEndian = value; }
        }

        /// <summary>
        /// Writes into the first size bytes of buffer. False for a null buffer.
        /// </summary>
        public bool Open(byte[] buffer, uint size)
        {
            m_buffer = buffer;
            m_size = size;
            m_pos = 0;
            m_fail = buffer == null;
            return !m_fail;
        }

        public void Close()
        {
            m_buffer = null;
            m_size = 0;
            m_pos = 0;
        }

        public bool GetFail() { return m_fail; }

        private bool Fits(uint count)
        {
            if (m_fail || m_pos + count > m_size)
            {
                m_fail = true;
                return false;
            }
            return true;
        }

        private void WriteNumber(uint v, uint count)
        {
            if (!Fits(count))
                return;
            for (uint i = 0; i < count; i++)
            {
                int shift = m_bigEndian ? (int)(8 * (count - 1 - i)) : (int)(8 * i);
                m_buffer[m_pos + i] = (byte)(v >> shift);
            }
            m_pos += count;
        }

        public void WriteUInt8(byte v) { WriteNumber(v, 1); }
        public void WriteInt16(short v) { WriteNumber((ushort)v, 2); }
        public void WriteUInt16(ushort v) { WriteNumber(v, 2); }
        public void WriteInt32(int v) { WriteNumber((uint)v, 4); }
        public void WriteUInt32(uint v) { WriteNumber(v, 4); }

        /// <summary>
        /// Copies the first length bytes of data.
        /// </summary>
        public void Write(byte[] data, uint length)
        {
            if (!Fits(length))
                return;
            System.Array.Copy(data, 0, m_buffer, (int)m_pos, (int)length);
            m_pos += length;
        }

        /// <summary>
        /// Writes a Java modified UTF-8 string: a 16-bit byte count, then the bytes. '\0' is C0 80,
        /// and each UTF-16 unit (each half of a surrogate pair too) is 1 to 3 bytes. A string whose
        /// encoding is over 65535 bytes fails.
        /// </summary>
        public void WriteJMUtf(string str)
        {
            uint len = 0;
            foreach (char c in str)
                len += (c >= 0x0001 && c <= 0x007F) ? 1u : (c <= 0x07FF ? 2u : 3u);
            if (len > 0xFFFF)
            {
                m_fail = true;
                return;
            }
            if (!Fits(2 + len))
                return;
            WriteUInt16((ushort)len);
            foreach (char c in str)
            {
                if (c >= 0x0001 && c <= 0x007F)
                    m_buffer[m_pos++] = (byte)c;
                else if (c <= 0x07FF)
                {
                    m_buffer[m_pos++] = (byte)(0xC0 | (c >> 6));
                    m_buffer[m_pos++] = (byte)(0x80 | (c & 0x3F));
                }
                else
                {
                    m_buffer[m_pos++] = (byte)(0xE0 | (c >> 12));
                    m_buffer[m_pos++] = (byte)(0x80 | ((c >> 6) & 0x3F));
                    m_buffer[m_pos++] = (byte)(0x80 | (c & 0x3F));
                }
            }
        }
    }
}
