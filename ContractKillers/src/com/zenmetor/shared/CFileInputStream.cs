namespace com.zenmetor.shared
{
    /// <summary>
    /// CArrayInputStream over the whole of a file of the application's store.
    /// </summary>
    public class CFileInputStream : CArrayInputStream
    {
        public CFileInputStream() { }

        /// <summary>
        /// Reads the file into memory; false (and GetFail) if it cannot be read.
        /// </summary>
        public bool Open(string path)
        {
            ICFileMgr mgr = ICFileMgr.GetInstance();
            uint size = mgr.Size(path);
            byte[] data = new byte[size];
            if (!CFileUtil.ReadFile(path, data, size))
            {
                m_fail = true;
                return false;
            }
            return Open(data, size);
        }

        /// <summary>
        /// Moves the read position count bytes on; past the end it sets the fail flag.
        /// </summary>
        public void Skip(uint count)
        {
            if (m_pos + count > m_size)
                m_fail = true;
            else
                m_pos += count;
        }
    }
}
