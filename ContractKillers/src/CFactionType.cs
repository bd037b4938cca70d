/*
 * Holds one faction definition read from a dictionary node. It stores the faction's names, its
 * friend and enemy lists, a legal flag, a description, an icon resource id and a list of boss
 * names. The constructor runs Parse, which asserts that "info" and "graphics" sections exist
 * before reading them. GetBoss chooses a boss on each call. It rebuilds m_bossCandidate from the
 * bosses whose person type suits the player's current level, then picks one at random. Before
 * returning the name, it sets that squad type's relative difficulty from the candidates' average
 * DPM.
 */
using System;

public class CFactionType : ICDisposable
{
	/// <summary>
	/// Reputation deltas per relation category, all starting at zero.
	/// </summary>
	public class SReputationChanges
	{
		public int client;

		public int target;

		public int friendly;

		public int neutral;

		public int hostile;

		public SReputationChanges()
		{
			client = 0;
			target = 0;
			friendly = 0;
			neutral = 0;
			hostile = 0;
		}
	}

	private bool m_legal;

	private XString m_name = new XString();

	private XString m_screenName = new XString();

	private XString m_description = new XString();

	private com.zenmetor.shared.CVector<string> m_boss = new com.zenmetor.shared.CVector<string>();

	private com.zenmetor.shared.CVector<string> m_friendsFactions = new com.zenmetor.shared.CVector<string>();

	private com.zenmetor.shared.CVector<string> m_neutralFactions = new com.zenmetor.shared.CVector<string>();

	private com.zenmetor.shared.CVector<string> m_ememiesFactions = new com.zenmetor.shared.CVector<string>();

	private com.zenmetor.shared.CVector<string> m_bossCandidate = new com.zenmetor.shared.CVector<string>();

	private string m_smallIconResourceId = "";

	public CFactionType(XDictionary pNode)
	{
		Parse(pNode);
	}

	public virtual void Dispose()
	{
	}

	/// <summary>
	/// Parse never fills the neutral list, so this method is the only way this class adds entries
	/// to it.
	/// </summary>
	public void AddNeutralFaction(ref XString factionName)
	{
		m_neutralFactions.AddElement((string)factionName);
	}

	public XString GetName()
	{
		return m_name;
	}

	public XString GetScreenName()
	{
		return m_screenName;
	}

	public XString GetBoss()
	{
		int intPlayerLevel = DRADARIA_Player.GetInstance().GetLvl();
		// The candidate list is rebuilt on every call, so a level change between calls changes
		// which bosses qualify.
		m_bossCandidate.RemoveAllElements();
		for (int i = 0; i < m_boss.Size(); i++)
		{
			DRADARIA_PersonType dradaRia_PersonType = App.PersonTypeManager().GetType((XString)m_boss.ElementAt(i));
			if (GlobalFunctions.CHECK(dradaRia_PersonType != null, "Invalid person type") && dradaRia_PersonType.IsSuitableForPlayerLevel(intPlayerLevel))
			{
				m_bossCandidate.AddElement(m_boss.ElementAt(i));
			}
		}
		int candidateCount = m_bossCandidate.Size();
		GlobalFunctions.ASSERT(candidateCount > 0, "There is none boss for current player level");
		float totalDpm = 0f;
		for (int j = 0; j < m_bossCandidate.Size(); j++)
		{
			totalDpm += App.SquadTypeManager().GetType((XString)m_bossCandidate[j]).GetDPM();
		}
		// For example, candidate DPMs of 100 and 200 give an average of 150. Picking the 200 one
		// then sets its coefficient to 200 / 150, about 1.33.
		float averageDpm = totalDpm / (float)m_bossCandidate.Size();
		int index = com.zenmetor.shared.CRandGen.GetInstance().GetRandRange(0L, candidateCount - 1);
		// Any index outside 0..candidateCount-1 is clamped back into that range.
		if (!GlobalFunctions.CHECK(index >= 0 && index < candidateCount, ""))
		{
			index = MathLib.Clamp(index, 0, candidateCount - 1);
		}
		CSquadType squadType = App.SquadTypeManager().GetType((XString)m_bossCandidate.ElementAt(index));
		squadType.SetRelativeDifficultyCoeff(squadType.GetDPM() / averageDpm);
		return (XString)m_bossCandidate.ElementAt(index);
	}

	public com.zenmetor.shared.CVector<string> GetFriendList()
	{
		return m_friendsFactions;
	}

	public com.zenmetor.shared.CVector<string> GetNeutralList()
	{
		return m_neutralFactions;
	}

	public com.zenmetor.shared.CVector<string> GetEnemyList()
	{
		return m_ememiesFactions;
	}

	public bool IsLegal()
	{
		return m_legal;
	}

	public string GetSmallIconResId()
	{
		return m_smallIconResourceId;
	}

	private void Parse(XDictionary pNode)
	{
		GlobalFunctions.ASSERT(pNode != null, "Algorithm works wrong. This pointer must be non zero");
		m_name = CXmlHelper.GetAttributeValue(pNode, "name");
		m_screenName = CXmlHelper.GetAttributeValue(pNode, "screenName");
		XDictionary infoNode = pNode.Dict("info");
		GlobalFunctions.ASSERT(infoNode != null, "Xml-file doesn't contain 'info' section");
		ParseInfo(infoNode);
		XDictionary graphicsNode = pNode.Dict("graphics");
		GlobalFunctions.ASSERT(graphicsNode != null, "Xml-file doesn't contain 'graphics' section");
		ParseGraphics(graphicsNode);
		ParseBoss(pNode);
	}

	private void ParseInfo(XDictionary pNode)
	{
		if (GlobalFunctions.CHECK(pNode != null, "Invalid pointer"))
		{
			// The lists are emptied first, so an empty attribute leaves the list empty.
			m_friendsFactions.SetSize(0);
			m_ememiesFactions.SetSize(0);
			string friends = CXmlHelper.GetAttributeValue(pNode, "friends").ToChar();
			if ("" != friends)
			{
				// The attribute is split on commas with no trimming: "a,b" gives two names, while
				// "a, b" keeps the leading space on the second.
				m_friendsFactions = friends.Split(',');
			}
			string enemies = CXmlHelper.GetAttributeValue(pNode, "enemies");
			if ("" != enemies)
			{
				m_ememiesFactions = enemies.Split(',');
			}
			m_description = CXmlHelper.GetAttributeValue(pNode, "description");
			// The faction is legal only when the attribute parses to exactly 1. Any other value,
			// including a missing one, gives false.
			m_legal = ((CXmlHelper.GetAttributeValue(pNode, "legal").ToInt() != 1) ? false : true);
		}
	}

	private void ParseBoss(XDictionary pNode)
	{
		// Boss entries are read from the faction node itself, not from its "info" section.
		int count = pNode.ItemCount("boss");
		for (int i = 0; i < count; i++)
		{
			XDictionary listItem = pNode.GetListItem("boss", i);
			XString name = CXmlHelper.GetAttributeValue(listItem, "name");
			m_boss.AddElement((string)name);
		}
		int bossCount = m_boss.Size();
		if (bossCount > 0)
		{
			// The candidate vector is pre-sized to the boss count, which is the most candidates
			// GetBoss can collect.
			m_bossCandidate.EnsureCapacity(bossCount);
		}
	}

	private void ParseGraphics(XDictionary pNode)
	{
		XString value = CXmlHelper.GetAttributeValue(pNode, "small_icon");
		// The icon name from the data is mapped to a resource id through the resource manager.
		m_smallIconResourceId = App.RM().getResourceID(value);
	}
}
