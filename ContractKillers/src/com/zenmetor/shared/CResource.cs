namespace com.zenmetor.shared
{
    /// <summary>
    /// A loaded resource: its id and its data (a string, a CBinary or a CKeysetResource). The
    /// resource manager keeps one per id while it is referenced.
    /// </summary>
    public class CResource
    {
        protected string m_name;
        protected object m_data;
        internal int m_refCount;

        public CResource(string name, object data)
        {
            m_name = name;
            m_data = data;
            m_refCount = 0;
        }

        public string GetName()
        {
            return m_name;
        }

        public object GetData()
        {
            return m_data;
        }
    }
}
