/// <summary>
/// Six lock outcomes, from acquired (0) through was-resumed (5).
/// </summary>
public enum eLockAcquisitionStatus : int
{
	LAS_ACQUIRED = 0,
	LAS_REACQUIRED,
	LAS_NOT_ACQUIRED,
	LAS_RELEASED,
	LAS_WAS_SUSPENDED,
	LAS_WAS_RESUMED
};
