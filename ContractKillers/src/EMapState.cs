/// <summary>
/// Map states numbered 0 to 6, from STATE_TEST through STATE_LOADING_TILES.
/// </summary>
public enum EMapState
{
	STATE_TEST,
	STATE_INFORMANT_DIALOG,
	STATE_AMBUSH,
	STATE_CASH,
	STATE_AMMO,
	STATE_INFORMANT_BOUNTY,
	STATE_LOADING_TILES
}
