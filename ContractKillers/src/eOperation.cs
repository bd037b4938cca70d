/// <summary>
/// Operation kinds; OPERATION_COUNT is 5, counting the undefined zero value.
/// </summary>
public enum eOperation : int
{
	OPERATION_UNDEFINED = 0,
	OPERATION_QUERY,
	OPERATION_ADD,
	OPERATION_REMOVE,
	OPERATION_REMOVE_ALL,
	OPERATION_COUNT
};
