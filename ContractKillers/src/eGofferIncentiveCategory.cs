/// <summary>
/// Incentive categories numbered 1 to 3, so zero matches no member.
/// </summary>
public enum eGofferIncentiveCategory : int
{
	GOFFER_INCENTIVE_CATEGORY_FRIENDINVITE = 1,
	GOFFER_INCENTIVE_CATEGORY_FRIENDINSTALL = 2,
    GOFFER_INCENTIVE_CATEGORY_FEATUREDINSTALL = 3
}
