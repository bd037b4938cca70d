/// <summary>
/// Says whether a content conflict arose, and whether the local or the server side won.
/// </summary>
public enum ContentManagerConflict
{
	CMC_NO_CONFLICT,
	CMC_CONFLICT_RESOLVED_LOCAL,
	CMC_CONFLICT_RESOLVED_SERVER,
	CMC_CONFLICT_UNRESOLVED
}
