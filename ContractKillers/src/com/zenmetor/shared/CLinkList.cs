namespace com.zenmetor.shared
{
    /// <summary>
    /// Doubly linked list of caller-made nodes. A removed node keeps its next link, so a walk that
    /// has read GetNext() before a removal can go on.
    /// </summary>
    public class CLinkList
    {
        private CLinkListNode m_head;
        private CLinkListNode m_tail;
        private int m_size;

        public CLinkListNode GetHead() { return m_head; }

        public int Size() { return m_size; }

        public void InsertAtEnd(CLinkListNode node, object data)
        {
            node.m_data = data;
            node.m_next = null;
            node.m_prev = m_tail;
            if (m_tail != null)
                m_tail.m_next = node;
            else
                m_head = node;
            m_tail = node;
            m_size++;
        }

        /// <summary>
        /// Links node in before before; a null before puts it at the end.
        /// </summary>
        public void InsertBefore(CLinkListNode before, CLinkListNode node, object data)
        {
            if (before == null)
            {
                InsertAtEnd(node, data);
                return;
            }
            node.m_data = data;
            node.m_next = before;
            node.m_prev = before.m_prev;
            if (before.m_prev != null)
                before.m_prev.m_next = node;
            else
                m_head = node;
            before.m_prev = node;
            m_size++;
        }

        public void Remove(CLinkListNode node)
        {
            if (node.m_prev != null)
                node.m_prev.m_next = node.m_next;
            else
                m_head = node.m_next;
            if (node.m_next != null)
                node.m_next.m_prev = node.m_prev;
            else
                m_tail = node.m_prev;
            node.m_prev = null;
            m_size--;
        }

        /// <summary>
        /// The first node from start on for which compare is true, or null.
        /// </summary>
        public CLinkListNode Find(CLinkListNode start, tfnLinkListCompareKey compare, object key)
        {
            for (CLinkListNode n = start; n != null; n = n.m_next)
                if (compare(n, key))
                    return n;
            return null;
        }

        public void RemoveAll()
        {
            m_head = m_tail = null;
            m_size = 0;
        }

        public void Clear() { RemoveAll(); }
    }
}
