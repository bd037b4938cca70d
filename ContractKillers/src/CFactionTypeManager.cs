/*
 * Loads faction definitions from the factions XML file into a table keyed by each faction's name,
 * then serves lookups by name, by position and at random. The constructor does all the loading, so
 * every query works on that one table, and Dispose deletes its contents. Random picks use the
 * shared CRandGen, either across all factions or limited to the legal or non-legal side.
 * CreateNeutralFactionList works out, for every faction, the other faction names that appear in
 * neither its friend list nor its enemy list, and records them on that faction.
 */
using System;
using com.zenmetor.shared;

public class CFactionTypeManager
{
	internal static string  FACTIONS_FILENAME = "res/common/configs/factions.xml";

	public CFactionTypeManager()
	{
		XDictionary pRootNode = DataLoader.Instance.LoadDictFromTextFile(FACTIONS_FILENAME, "factionlist") as XDictionary;
		GlobalFunctions.ASSERT(pRootNode != null, "Can't load Faction's data file");
		// Each "faction" child becomes one CFactionType, stored under the name that the faction
		// reads from its own node.
		int factionCount = pRootNode.ItemCount("faction");
		for(int i = 0; i < factionCount; ++i)
		{
			XDictionary pElement_Node = pRootNode.GetListItem("faction", i) as XDictionary;
			GlobalFunctions.ASSERT(pElement_Node != null, "No one person node was found in xml-file");
			CFactionType pFactionType = new CFactionType(pElement_Node);
			m_factionType.Set(pFactionType.GetName(), pFactionType);
		}
	}

	public virtual void Dispose()
	{
		m_factionType.DeleteContents();
	}
	public void GetFactionTypeNames(ref CVector<XString> names)
	{
		// The vector is sized first so the loop can assign by index; names come out in the table's
		// index order.
		names.SetSize(m_factionType.Count());
		for(int i = 0; i < m_factionType.Count(); ++i)
		{
			string factionName;
			m_factionType.GetAt(i, out factionName);
			names[i] = (XString)factionName;
		}
	}

	public CFactionType GetType(ref XString name)
	{
		return m_factionType.GetValue(name);
	}
	
	public CFactionType GetRandomFaction()
	{
		int size = m_factionType.Count();
		if(size <= 0)
		{
			return null;
		}
		// The range 0 to size-1 keeps the pick a valid table index; with one faction the only pick
		// is index 0.
		int randomIndex = CRandGen.GetInstance().GetRandRange(0, (long)(size - 1));
		return m_factionType.GetValueAt(randomIndex);
	}

	public CFactionType GetRandomSideFaction(bool fromLegal)
	{
		// Only factions whose IsLegal matches the requested side are collected, and the pick is
		// made among them; null is returned when that side has none.
		CVector<CFactionType> factionList = new CVector<CFactionType>();
		for(int i = 0; i < m_factionType.Count(); ++i)
		{
			if(m_factionType.GetValueAt(i).IsLegal() == fromLegal)
			{
				factionList.AddElement(m_factionType.GetValueAt(i));
			}
		}
		int size = factionList.Size();
		if(size <= 0)
		{
			return null;
		}

		int randomIndex = CRandGen.GetInstance().GetRandRange(0, (long)(size - 1));
		return factionList[randomIndex];
	}
	public int	GetFactionCount()
	{
		return m_factionType.Count();
	}
	public CFactionType GetFactionAtIndex(int index)
	{
		// An out-of-range index is reported through CHECK and yields null instead of an element.
		if(GlobalFunctions.CHECK(index >= 0 && index < m_factionType.Count(), "Wrong index") == false)
		{
			return null;
		}
		return m_factionType.GetValueAt(index);
	}

	void CreateNeutralFactionList()
	{
		// we are building lists of factions which are neither enemies nor friends
		// for each faction.
		//1. Get all factions
		//2. For each faction get the list of enemies and friends
		//3. To check if current faction neither enemies nor friends we have to do
		//	check if each list contains current name of faction
		int factionCount = m_factionType.Count();
		if(GlobalFunctions.CHECK(factionCount > 0, "Can't find any faction") == false)
		{
			return;
		}
		// Names are gathered first so that each faction can be compared against every faction's
		// name.
		CVector<XString> allFaction = new CVector<XString>();
		allFaction.EnsureCapacity(factionCount);
		for(int i = 0; i < factionCount; ++i)
		{
			CFactionType pFactionType = m_factionType.GetValueAt(i);
			if(GlobalFunctions.CHECK(pFactionType != null, "") == true)
			{
				allFaction.AddElement(pFactionType.GetName());
			}
		}
		for(int i = 0; i < factionCount; ++i)
		{
			CFactionType pFactionType = m_factionType.GetValueAt(i);
			if(GlobalFunctions.CHECK(pFactionType != null, "") == true)
			{
				for(int faction = 0; faction < factionCount; ++faction)
				{
					XString name;
					name = allFaction.ElementAt(faction);
					// A faction is never neutral toward itself.
					if(name == pFactionType.GetName())
					{
						continue;
					}
					// addToList ends true when the name is found as a friend or an enemy, and only
					// names found in neither list are added as neutral. Example: with factions A,
					// B and C, where A lists B as a friend and has no enemies, A gets C as
					// neutral.
					bool addToList = false;
					for(int j = 0; j < pFactionType.GetFriendList().Size(); ++j)
					{
						if(name == pFactionType.GetFriendList().ElementAt(j))
						{
							addToList = true;
							break;
						}
					}
					if(addToList == false)
					{
						for(int j = 0; j < pFactionType.GetEnemyList().Size(); ++j)
						{
							if(name == pFactionType.GetEnemyList().ElementAt(j))
							{
								addToList = true;
								break;
							}
						}
					}
					if(addToList == false)
					{
						pFactionType.AddNeutralFaction(ref name);
					}
				}
			}
		}
	}

	/// <summary>
	/// Keyed by faction name and filled once in the constructor.
	/// </summary>
	HashTable<string, CFactionType> m_factionType = new HashTable<string, CFactionType>();
}
