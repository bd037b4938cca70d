namespace com.zenmetor.shared
{
    /// <summary>
    /// Holds one object that several owners share (the garbage collector frees it).
    /// </summary>
    public class CSharedPtr<T> where T : class
    {
        private T m_ptr;

        public CSharedPtr() { }

        public CSharedPtr(ref T ptr) { m_ptr = ptr; }

        public T get() { return m_ptr; }
    }
}
