/// <summary>
/// Results of crossing two lines: parallel, same line, or meeting on, in or out of bounds.
/// </summary>
public enum CrossType
{
	ctParallel,
	ctSameLine,
	ctOnBounds,
	ctInBounds,
	ctOutBounds
}
