/// <summary>
/// Save outcomes; SAVE_OK is 3, after the three error values, and SAVE_PAUSED follows it.
/// </summary>
public enum ESaveResult
{
	SAVE_WRITTING_ERROR,
	SAVE_CRC_CHECK_ERROR,
	SAVE_PARSING_ERROR,
	SAVE_OK,
	SAVE_PAUSED
}
