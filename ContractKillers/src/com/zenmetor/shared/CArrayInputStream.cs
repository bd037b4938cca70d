namespace com.zenmetor.shared
{
    /// <summary>
    /// Reads numbers and strings from a byte array. Numbers are little-endian unless m_bigEndian is
    /// set. A read past the end sets m_fail and returns 0; nothing is thrown.
    /// </summary>
    public class CArrayInputStream
    {
        protected byte[] m_buffer;
        protected uint m_size;
        protected uint m_pos;
        public bool m_bigEndian;
        public bool m_fail;

        public CArrayInputStream() { }

        /// <summary>
        /// Reads the first size bytes of buffer. False for a null buffer.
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

        /// <summary>
        /// SetEndian(true) selects little-endian, and GetEndian() answers in the same sense, so
        /// SetEndian(GetEndian()) restores the order.
        /// </summary>
        public void SetEndian(bool littleEndian) { m_bigEndian = !littleEndian; }

        public bool GetEndian() { return !m_bigEndian; }

        /// <summary>
        /// Takes the next count bytes as one number, in the stream's byte order.
        /// </summary>
        private uint ReadNumber(uint count)
        {
            if (m_fail || m_pos + count > m_size)
            {
                m_fail = true;
                return 0;
            }
            uint v = 0;
            for (uint i = 0; i < count; i++)
            {
                uint b = m_buffer[m_pos + i];
                if (m_bigEndian)
                    v = (v << 8) | b;
                else
                    v |= b << (int)(8 * i);
            }
            m_pos += count;
            return v;
        }

        public sbyte ReadInt8() { return (sbyte)ReadNumber(1); }
        public byte ReadUInt8() { return (byte)ReadNumber(1); }
        public short ReadInt16() { return (short)ReadNumber(2); }
        public ushort ReadUInt16() { return (ushort)ReadNumber(2); }
        public int ReadInt32() { return (int)ReadNumber(4); }
        public uint ReadUInt32() { return ReadNumber(4); }

        /// <summary>
        /// Copies the next length bytes into dest. Returns the number copied: 0 (and m_fail) if fewer
        /// are left.
        /// </summary>
        public uint Read(byte[] dest, uint length)
        {
            if (m_fail || m_pos + length > m_size)
            {
                m_fail = true;
                return 0;
            }
            System.Array.Copy(m_buffer, (int)m_pos, dest, 0, (int)length);
            m_pos += length;
            return length;
        }

        /// <summary>
        /// The bytes from the read position to the end, which it consumes.
        /// </summary>
        public byte[] ReadRemaining()
        {
            byte[] rest = new byte[m_size - m_pos];
            Read(rest, (uint)rest.Length);
            return rest;
        }

        /// <summary>
        /// Reads a Java modified UTF-8 string: a 16-bit byte count, then the bytes. Decodes at most
        /// buflen chars into szOut and returns how many it decoded.
        /// </summary>
        public uint ReadJMUtf(char[] szOut, uint buflen)
        {
            uint szLen = ReadUInt16();
            return ReadUtf8(szLen, szOut, buflen);
        }

        /// <summary>
        /// Decodes the next szLen bytes as UTF-8 (modified UTF-8 too: C0 80 is '\0', and a 4-byte
        /// sequence becomes a surrogate pair) into szOut, at most buflen chars. All szLen bytes are
        /// consumed. Returns the number of chars written.
        /// </summary>
        public uint ReadUtf8(uint szLen, char[] szOut, uint buflen)
        {
            if (m_fail || m_pos + szLen > m_size)
            {
                m_fail = true;
                return 0;
            }
            uint end = m_pos + szLen;
            uint n = 0;
            uint p = m_pos;
            while (p < end && n < buflen)
            {
                int b = m_buffer[p++];
                int c;
                if (b < 0x80)
                    c = b;
                else if (b < 0xE0)
                    c = ((b & 0x1F) << 6) | (Next(ref p, end) & 0x3F);
                else if (b < 0xF0)
                {
                    c = (b & 0x0F) << 12;
                    c |= (Next(ref p, end) & 0x3F) << 6;
                    c |= Next(ref p, end) & 0x3F;
                }
                else
                {
                    c = (b & 0x07) << 18;
                    c |= (Next(ref p, end) & 0x3F) << 12;
                    c |= (Next(ref p, end) & 0x3F) << 6;
                    c |= Next(ref p, end) & 0x3F;
                }
                if (c >= 0x10000)
                {
                    if (n + 2 > buflen)
                        break;
                    string pair = char.ConvertFromUtf32(c);
                    szOut[n++] = pair[0];
                    szOut[n++] = pair[1];
                }
                else
                    szOut[n++] = (char)c;
            }
            m_pos = end;
            return n;
        }

        private int Next(ref uint p, uint end)
        {
            return p < end ? m_buffer[p++] : 0;
        }
    }
}
