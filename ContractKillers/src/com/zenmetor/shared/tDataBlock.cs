namespace com.zenmetor.shared
{
    /// <summary>
    /// A byte buffer and the number of bytes of it in use.
    /// </summary>
    public class tDataBlock
    {
        public byte[] pData;
        public uint length;
    }
}
