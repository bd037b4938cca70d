/// <summary>
/// Holds one mission's requirement and rewards read from a dictionary node. The constructor zeroes
/// the four fields, then ParseNode reads friend_count, bounty_type, reward_money and reward_xp as
/// integers from the node's "info" child. If the node or its info child is null, CHECK fails,
/// parsing returns early and the fields stay 0.
/// </summary>
public class CFriendGatedMission
{
	public CFriendGatedMission(XDictionary pNode)
	{
		m_friendCount = 0;
		m_bountyType = 0;
		m_rewardMoney = 0;
		m_rewardXP = 0;
		ParseNode(pNode);
	}
	
	public int GetFriendCount()
	{
		return m_friendCount;
	}
	
	public int GetBountyType()
	{
		return m_bountyType;
	}
	
	public int GetRewardMoney()
	{
		return m_rewardMoney;
	}
	
	public int GetRewardXP()
	{
		return m_rewardXP;
	}

	private void ParseNode(XDictionary pNode)
	{
		if (!GlobalFunctions.CHECK(pNode != null, "Invalid XDictionary pointer")) return;
		XDictionary pInfoNode = pNode.Dict("info");
		ParseInfo(pInfoNode);
	}
	
	private void ParseInfo(XDictionary pNode)
	{
		if (!GlobalFunctions.CHECK(pNode != null, "Invalid XDictionary pointer")) return;
		m_friendCount = CXmlHelper.GetAttributeValue(pNode, "friend_count").ToInt();
		m_bountyType = CXmlHelper.GetAttributeValue(pNode, "bounty_type").ToInt();
		m_rewardMoney = CXmlHelper.GetAttributeValue(pNode, "reward_money").ToInt();
		m_rewardXP = CXmlHelper.GetAttributeValue(pNode, "reward_xp").ToInt();
	}
	
	private int m_friendCount;
	private int m_bountyType;
	private int m_rewardMoney;
	private int m_rewardXP;
}
