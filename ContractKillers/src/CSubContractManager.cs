/// <summary>
/// Loads sub-contract settings from the sub_contracts config file. The manager's constructor reads
/// the root's appearRadius and disappearNotifyTimeLeft, then builds one SSubContractInfo per
/// "subcontract" list item, each holding an appear time, a disappear time and a reward factor. The
/// list is filled only in the constructor and read through index-based accessors.
/// </summary>
public class SSubContractInfo
{
	public uint activateTime;
	public uint disappearTime;
	public float rewardFactor;
	
	public SSubContractInfo(XDictionary node)
	{
		// Both times are read as int and cast to uint, so a negative attribute wraps around to a
		// large value.
		activateTime = (uint)CXmlHelper.GetAttributeValue(node, "appearTime").ToInt();
		disappearTime = (uint)CXmlHelper.GetAttributeValue(node, "disappearTime").ToInt();
		// rewardPercent is a percentage converted to a multiplier; for example, 150 becomes 1.5.
		rewardFactor = CXmlHelper.GetAttributeValue(node, "rewardPercent").ToFloat() * 0.01f;
	}
}

public class CSubContractManager
{
	internal static string SUB_CONTRACTS_CONF_FILENAME = "res/common/configs/sub_contracts.xml";
	
	private int m_appearRadius = 0;
	private uint m_disappearNotifyTimeLeft = 0;
	private CVector<SSubContractInfo> m_subContracts = new CVector<SSubContractInfo>();
	
	public CSubContractManager()
	{
		XDictionary pRoot = (XDictionary)DataLoader.Instance.LoadDictFromTextFile(SUB_CONTRACTS_CONF_FILENAME, "subcontracts");
		GlobalFunctions.ASSERT(pRoot != null, "Can't load sub contract's data file");
		
		XDictionary pSubContractsNode = pRoot;
		m_appearRadius = CXmlHelper.GetAttributeValue(pSubContractsNode, "appearRadius").ToInt();
		m_disappearNotifyTimeLeft = (uint)CXmlHelper.GetAttributeValue(pSubContractsNode, "disappearNotifyTimeLeft").ToInt();
		
		// A root with no subcontract items leaves the list empty, and SubContractsCount then
		// returns 0.
		int subContractsCount = pSubContractsNode.ItemCount("subcontract");
		for (int i = 0; i < subContractsCount; ++i)
		{
			XDictionary pSubContractNode = pSubContractsNode.GetListItem("subcontract", i);
			GlobalFunctions.ASSERT(pSubContractNode != null, "No one subcontracts node was found in xml-file");
			m_subContracts.AddElement(new SSubContractInfo(pSubContractNode));
		}
	}
		
	public virtual void Dispose()
	{
		
	}
	
	// Accessors
	// Get subcontract's properties by subcontract's vector index
	public SSubContractInfo GetSubContractInfo(uint index)
	{
		// index must be below SubContractsCount().
		return m_subContracts.ElementAt((int)index);
	}
	
	public uint SubContractsCount()
	{
		return (uint)m_subContracts.Size();
	}
	
	public int AppearRadius()
	{
		return m_appearRadius;
	}
	
	public uint DisappearNotifyTimeLeft()
	{
		return m_disappearNotifyTimeLeft;
	}
}
