/// <summary>
/// Bounds of the friend data operations that have a name in CNGSConst.OperationTypeStrings.
/// </summary>
public static class NG_DATATYPES
{
    public const eOperation OPERATION_NONE = eOperation.OPERATION_UNDEFINED;
    public const eOperation OPERATION_COUNT = eOperation.OPERATION_COUNT;
}
