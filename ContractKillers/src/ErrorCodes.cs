/// <summary>
/// Summary description for ErrorCodes
/// </summary>
public class ErrorCodes
{
    /// <summary>
    /// NETWORK_ERROR_GENERIC is the only negative code, and NETWORK_ERROR_NONE is zero, so every
    /// failure code differs from zero.
    /// </summary>
    public const int NETWORK_ERROR_GENERIC = -1;
    //-------------------------------------------------------
    public const int NETWORK_ERROR_NONE = 0;

    /// <summary>
    /// Codes 10 to 12 form their own small band, below the 1000-range sequence.
    /// </summary>
    public const int NETWORK_ERROR_CANCEL = 10;
    public const int NETWORK_ERROR_AUTHENTICATION_FAIL = 11;
    public const int NETWORK_ERROR_ALREADY_LOGGED_IN = 12;

    public const int NETWORK_ERROR_MISSING_REQUIRED_INFORMATION = 1001;
    public const int NETWORK_ERROR_GAMER_TAG_OR_EMAIL_EXISTS = 1002;
    /// <summary>
    /// 10021 and 10022 fall outside the 1001–1011 sequence. Their digits extend 1002, splitting it
    /// into separate gamer-tag and email duplicate cases.
    /// </summary>
    public const int NETWORK_ERROR_REGISTER_DUPLICATE_GAMER_TAG = 10021;
    public const int NETWORK_ERROR_REGISTER_DUPLICATE_EMAIL_TAG = 10022;
    /// <summary>
    /// Numbering resumes at 1003 after the two five-digit codes.
    /// </summary>
    public const int NETWORK_ERROR_SYSTEM = 1003;
    public const int NETWORK_ERROR_DATABASE = 1004;
    public const int NETWORK_ERROR_JSON_FORMAT_EXCEPTION = 1005;
    public const int NETWORK_ERROR_USER_IS_NOT_FRIEND = 1006;
    public const int NETWORK_ERROR_TOURNAMENT_ALREADY_STARTED = 1007;
    public const int NETWORK_ERROR_INVALID_VERSION = 1008;
    public const int NETWORK_ERROR_SESSION_INVALID = 1009;
    public const int NETWORK_ERROR_ATTRIBUTE_USED = 1010;
    public const int NETWORK_ERROR_ATTRIBUTE_DUPLICATE = 1011;
    //-------------------------------------------------------
    public const int NETWORK_ERROR_FILE_NOT_FOUND = 1017;

    //-------------------------------------------------------
    // errors from INTERMEDIARY_SAVE_LOCK
    //-------------------------------------------------------
    public const int NETWORK_ERROR_LOCK_INVALID_PARAMETER = 3001;
    public const int NETWORK_ERROR_LOCK_MEMCACHED_SERVER_ERROR = 3002;
    public const int NETWORK_ERROR_LOCK_MEMCACHED_SERVER_TIMEOUT = 3003;
    public const int NETWORK_ERROR_LOCK_UNKNOWN_ERROR = 3004;
    /// <summary>
    /// The lock codes form two bands: 3001 to 3004 for parameter and memcached server failures, and
    /// 3901 to 3906 for lock-state conditions, ending with a client-side unknown case.
    /// </summary>
    public const int NETWORK_ERROR_LOCK_DATA_MISMATCH = 3901;
    public const int NETWORK_ERROR_LOCK_NULL = 3902;
    public const int NETWORK_ERROR_LOCK_NOT_VALID_FOR_SAVE = 3903;
    public const int NETWORK_ERROR_LOCK_NOT_CONTINUOUS_OWNERSHIP = 3904;
    public const int NETWORK_ERROR_LOCK_SUSPEND_RESUME = 3905;
    public const int NETWORK_ERROR_LOCK_UNKNOWN_CLIENTSIDE = 3906;
}
