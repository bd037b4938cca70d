namespace com.zenmetor.shared
{
    /// <summary>
    /// A registry whose elements the executor runs once before every update
    /// (CGameApp.CAppExecutor_OnExecute calls GetRegistry().Run()).
    /// </summary>
    public class CExecutableRegistry : CRegistry
    {
        public CExecutableRegistry()
        {
        }
    }
}
