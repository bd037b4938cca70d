namespace com.zenmetor.shared
{
    /// <summary>
    /// Base of the game's singletons; each subclass keeps its own instance and passes its class id.
    /// </summary>
    public class CSingleton : CClass
    {
        public CSingleton() { }

        public CSingleton(uint classId) { m_classId = classId; }

        public void SetClassId(uint classId) { m_classId = classId; }
    }
}
