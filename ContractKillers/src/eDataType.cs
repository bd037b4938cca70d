/// <summary>
/// Ten type tags: string (0), unsigned then signed integers, base64 (9).
/// </summary>
public enum eDataType : int
{
	NGS_STRING = 0,
	NGS_UINT8,
	NGS_UINT16,
	NGS_UINT32,
	NGS_UINT64,
	NGS_INT8,
	NGS_INT16,
	NGS_INT32,
	NGS_INT64,
	NGS_BASE64
};
