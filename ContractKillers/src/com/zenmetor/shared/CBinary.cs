namespace com.zenmetor.shared
{
    /// <summary>
    /// The data of a binary resource: the bytes of a file the resource database names.
    /// </summary>
    public class CBinary
    {
        protected byte[] m_data;

        public CBinary(byte[] data)
        {
            m_data = data;
        }

        public byte[] GetData()
        {
            return m_data;
        }

        public uint GetSize()
        {
            return (uint)m_data.Length;
        }
    }
}
