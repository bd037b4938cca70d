/// <summary>
/// Names the bar colours, with COL_NONE last as the no-colour choice.
/// </summary>
internal enum BarColors
{
	COL_BLUE,
	COL_BROWN,
	COL_DARK_RED,
	COL_GREEN,
	COL_ORANGE,
	COL_SWAMP,
	COL_NONE
}
