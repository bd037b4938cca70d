/// <summary>
/// Two featured-game delegate states: unknown (0) and ready (1).
/// </summary>
public enum eFeaturedGameDelegateState : int
{
	FG_UNKNOWN = 0,
	FG_READY
};
