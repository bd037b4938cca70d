/// <summary>
/// Bank load states: idle (0), in progress, failure (2), success (3).
/// </summary>
public enum eResBankState : int
{
	BANK_LOAD_IDLE = 0,
	BANK_LOAD_IN_PROGRESS,
	BANK_LOAD_FAILURE,
	BANK_LOAD_SUCCESS,
};
