namespace com.zenmetor.shared
{
    /// <summary>
    /// Makes the app's executor, registry and resource manager. A game sets its own factory as the
    /// instance (CGameAppFactory.CreateInstance) before the app's OnInit asks for them.
    /// </summary>
    public class CAppFactory
    {
        public static CAppFactory m_instance;

        public static CAppFactory Instance
        {
            get { return m_instance; }
        }

        public virtual CAppExecutor CreateExecutor()
        {
            return new CAppExecutor();
        }

        public virtual CRegistry CreateRegistry()
        {
            return new CRegistry();
        }

        public virtual CResourceManager CreateResourceManager()
        {
            return new CResourceManager();
        }
    }
}
