/// <summary>
/// Executor outcomes; EXECUTOR_RESULT_COUNT equals 4, the number of results before it.
/// </summary>
public enum EExecutosResult
{
	EXECUTOR_RESULT_OK,
	EXECUTOR_RESULT_PATH_NOT_FOUND,
	EXECUTOR_RESULT_FAIL,
	EXECUTOR_RESULT_PEACE_TIME_WAS_ENDED,
	EXECUTOR_RESULT_COUNT
}
