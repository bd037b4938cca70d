/// <summary>
/// Plain data for a challenge reward: currency, XP and item amounts, the item and its manager, an
/// image id, and an awarded flag.
/// </summary>
public class SChallengeReward
{
	public int hardRewardAmount;

	public int softRewardAmount;

	public int xpRewardAmount;

	public int itemRewardAmount;

	public int itemId;

	public CItemManager pItemManager;

	public string imageId;

	public bool isAwarded;
}
