/// <summary>
/// Friend-list load result: none yet (0), completed, or failed (2).
/// </summary>
public enum eCNGSLoadFriendState : int
{
    CNGS_LOAD_FRIENDS_NONE,
    CNGS_LOAD_FRIENDS_COMPLETED,
    CNGS_LOAD_FRIENDS_FAILED
}
