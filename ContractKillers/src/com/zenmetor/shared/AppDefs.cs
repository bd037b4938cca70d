namespace com.zenmetor.shared
{
    /// <summary>
    /// Result codes of the application layer: OnInit and the registry set-up return SUCCESS (0)
    /// when they worked.
    /// </summary>
    public static class AppDefs
    {
        public const uint SUCCESS = 0;
        public const uint FAILURE = 1;
    }
}
