using System.IO;

namespace com.zenmetor.shared
{
    /// <summary>
    /// An open file of the application's store (ICFileMgr.Open makes it, ICFileMgr.Close closes it).
    /// </summary>
    public class ICFile
    {
        public const int modeRead = 0;
        public const int modeWrite = 1;

        public const int seekBegin = 0;
        public const int seekCurrent = 1;
        public const int seekEnd = 2;

        private Stream m_stream;

        internal ICFile(Stream stream) { m_stream = stream; }

        /// <summary>
        /// Reads up to size bytes into data; returns how many it read (fewer at the end of the file).
        /// </summary>
        public uint Read(byte[] data, uint size)
        {
            int total = 0;
            int n;
            while (total < size && (n = m_stream.Read(data, total, (int)size - total)) > 0)
                total += n;
            return (uint)total;
        }

        /// <summary>
        /// Reads one byte (size is 1).
        /// </summary>
        public uint Read(ref byte data, uint size)
        {
            int b = m_stream.ReadByte();
            if (b < 0)
                return 0;
            data = (byte)b;
            return 1;
        }

        public uint Write(byte[] data, uint size)
        {
            m_stream.Write(data, 0, (int)size);
            return size;
        }

        /// <summary>
        /// origin is seekBegin, seekCurrent or seekEnd.
        /// </summary>
        public void Seek(int offset, int origin)
        {
            m_stream.Seek(offset, origin == seekEnd ? SeekOrigin.End : origin == seekCurrent ? SeekOrigin.Current : SeekOrigin.Begin);
        }

        public uint Tell() { return (uint)m_stream.Position; }

        internal void Close() { m_stream.Dispose(); }
    }
}
