/// <summary>
/// Display styles, slash or timer; STYLE_COUNT after them equals 2.
/// </summary>
internal enum EStyle
{
	STYLE_SLASH,
	STYLE_TIMER,
	STYLE_COUNT
}
