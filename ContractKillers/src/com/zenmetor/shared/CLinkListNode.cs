namespace com.zenmetor.shared
{
    /// <summary>
    /// A node of CLinkList; the caller makes it and the list links it in.
    /// </summary>
    public class CLinkListNode
    {
        internal CLinkListNode m_next;
        internal CLinkListNode m_prev;
        internal object m_data;

        public CLinkListNode() { }

        public object GetData() { return m_data; }

        public CLinkListNode GetNext() { return m_next; }
    }
}
