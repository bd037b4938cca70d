namespace com.zenmetor.shared
{
    /// <summary>
    /// The app's registry: the system of named objects the app keeps (CApp.GetRegistry).
    /// </summary>
    public class CRegistry : CSystem
    {
        public CRegistry()
        {
        }
    }
}
