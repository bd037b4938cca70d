namespace com.zenmetor.shared
{
    /// <summary>
    /// Base of framework objects: carries a class id (a hash of the class name).
    /// </summary>
    public class CClass
    {
        protected uint m_classId;
    }
}
