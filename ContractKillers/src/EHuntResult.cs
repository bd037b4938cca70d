/// <summary>
/// Hunt outcome codes with fixed values: RESULT_FAIL 0, RESULT_BOSS_KILLED 1, RESULT_BOSS_TRANQ 2.
/// </summary>
public enum EHuntResult
{
	RESULT_FAIL = 0,
	RESULT_BOSS_KILLED = 1,
	RESULT_BOSS_TRANQ = 2
}
