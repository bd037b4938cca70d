namespace com.zenmetor.shared
{
    /// <summary>
    /// The data of a keyset resource: an ordered list of resource ids (e.g. the images to preload,
    /// or the sounds to pick one from at random).
    /// </summary>
    public class CKeysetResource
    {
        protected string[] m_keys;

        public CKeysetResource(string[] keys)
        {
            m_keys = keys;
        }

        public uint GetCount()
        {
            return (uint)m_keys.Length;
        }

        public string GetKey(uint index)
        {
            return m_keys[index];
        }
    }
}
