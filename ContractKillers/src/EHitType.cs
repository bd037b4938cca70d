/// <summary>
/// Hit kinds; HIT_COUNT equals 4, the number of kinds listed before it.
/// </summary>
public enum EHitType
{
	HIT_REGULAR,
	HIT_KILLZONE,
	HIT_VITAL,
	HIT_ARMOR,
	HIT_COUNT
}
