/// <summary>
/// Cache scope: undefined (-1), local only (0), or local and server (1).
/// </summary>
public enum eCacheStatus : int
{
	CACHE_STATUS_UNDEFINED = -1,
	CACHE_STATUS_LOCAL_ONLY = 0,
    CACHE_STATUS_LOCAL_AND_SERVER
};
