/// <summary>
/// Unit mind kinds: civilian, combat minion and combat boss; the COUNT entry equals 3.
/// </summary>
public enum EUnitMindType
{
	UNIT_MIND_TYPE_CIVILIAN,
	UNIT_MIND_TYPE_COMBAT_MINION,
	UNIT_MIND_TYPE_COMBAT_BOSS,
	UNIT_MIND_TYPE_COUNT
}
