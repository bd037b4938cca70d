namespace com.zenmetor.shared
{
    /// <summary>
    /// Result codes of the framework; SWP_OK and SWP_ERROR_NONE both mean success.
    /// </summary>
    public enum SwpError
    {
        SWP_OK = 0,
        SWP_ERROR_NONE = 0,
        SWP_ERROR_BAD_PARAMS = 1,
        SWP_ERROR_OUTOF_MEMORY = 2,
        SWPHTTPTRANSPORT_RESPONSE = 3,
    }
}
