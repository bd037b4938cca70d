/// <summary>
/// Ways to compare credentials; NUM_CCT equals 3, the count of entries before it.
/// </summary>
public enum CredentialsComparisonType
{
	CCT_ZENMETOR_ID_ONLY,
	CCT_ANY_SOCIALNET_ID,
	CCT_EXACT,
	NUM_CCT,
	CCT_INVALID
}
