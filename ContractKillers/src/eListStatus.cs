/// <summary>
/// List states: uninitialized (0), shallow or deep populated, busy, error (4).
/// </summary>
public enum eListStatus : int
{
	LIST_UNINITIALIZED = 0,
	LIST_POPULATED_SHALLOW,
	LIST_POPULATED_DEEP,
	LIST_BUSY,
	LIST_ERROR
};
