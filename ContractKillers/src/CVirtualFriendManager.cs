/*
 * Keeps a saved list of generated virtual friends. The constructor loads the list from the save
 * manager's VirtualFriends root. AddVirtualFriend appends a friend and rewrites the whole list.
 * GenerateVirtualFriend builds a candidate whose level lies within HIRE_LEVEL_GAP of the player's,
 * with an avatar for that level and a random name. A candidate is stored only when it is passed to
 * AddVirtualFriend.
 */
using System;
using System.Linq;
using com.zenmetor.shared;


public class SVirtualFriendInfo
{
	public XString name = new XString();
	public XString avatarId = new XString();
	public int level;
}


public class CVirtualFriendManager
{
	// members
	CVector<SVirtualFriendInfo> m_virtualFriends = new CVector<SVirtualFriendInfo>();
	//----------------

	// constants
	public const int HIRE_LEVEL_GAP = 5;
	//----------------

	// construction
	public CVirtualFriendManager()
	{
		Load ();
	}
	//----------------

	// public methods
	public void AddVirtualFriend ( ref SVirtualFriendInfo friendInfo )
	{
		// Every addition saves the full list straight away.
		m_virtualFriends.AddElement ( friendInfo );
		Save ();
	}

	public int GetFriendsCount ()
	{
		return m_virtualFriends.Size();
	}

	public SVirtualFriendInfo GetFriend ( int idx )
	{
		return m_virtualFriends.ElementAt ( idx );
	}

	public SVirtualFriendInfo GenerateVirtualFriend ()
	{
		SVirtualFriendInfo friendInfo = new SVirtualFriendInfo ();

		// The level is chosen first because the avatar is picked for it.
		int level = GenerateLevel ();
		friendInfo.level = level;

		friendInfo.avatarId = (XString) GenerateAvatarId ( level );
		friendInfo.name = GenerateName ();
		
		return friendInfo;
	}
	//----------------

	// private methods
	private int GenerateLevel ()
	{	
		// calc the min and max levels ..
		int level = DRADARIA_Player.GetInstance().GetLvl();
		int maxLvl = App.ProgressSystem().GetMaxLevel();
		int minPossibleLvl = 1;
		
		// Bounds are clamped to 1 and the max level, e.g. player level 3 gives 1 and 8, level 48
		// with max 50 gives 43 and 50.
		int levelLow = level - HIRE_LEVEL_GAP;
		if (levelLow < minPossibleLvl)
		{
			levelLow = minPossibleLvl;
		}
		
		int levelHigh = level + HIRE_LEVEL_GAP;
		if (levelHigh > maxLvl)
		{
			levelHigh = maxLvl;
		}

		return CRandGen.GetInstance().GetRandRange((Int32)levelLow, levelHigh);
	}

	private string GenerateAvatarId(int level)
	{
		// get random avatar
		CAvatar avatar = App.AvatarManager().GetRandomAvatarForLevel(level);
		return App.RM().getResourceID(avatar.GetImageId());
	}

	private XString GenerateName()
	{
		// A random faction's boss type gives the person type, whose visual object picks a man's or
		// woman's name.
		XString factionType = App.FactionTypeManager().GetRandomFaction().GetBoss();
        DRADARIA_PersonType personType = App.PersonTypeManager().GetType(factionType);

        bool isMan = personType.GetVisualObject().IsMan();
		return personType.GetNationality().GetRandomFullName(isMan);
	}

	private void Load ()
	{
		XDictionary rootDict = App.SaveManager().GetRootElement ( CSaveManager.RootType.VirtualFriends, false );
		XDictionary virtualFriendListDict = rootDict.Dict ( "virtual_friend_list" );
		// With no saved list, the manager starts empty.
		if ( virtualFriendListDict != null )
		{
			int size = virtualFriendListDict.ItemCount("virtual_friend");
			for ( int i = 0; i < size; ++i )
			{
				XDictionary virtualFriendDict = virtualFriendListDict.GetListItem("virtual_friend", i);
                
                SVirtualFriendInfo virtualFriendInfo = new SVirtualFriendInfo();
				
				virtualFriendInfo.avatarId = (XString) CXmlHelper.GetCharAttributeValue ( virtualFriendDict, "avatarId" );
				virtualFriendInfo.name = CXmlHelper.GetAttributeValue ( virtualFriendDict, "name" );
				// The level is saved as attribute text and parsed back to an int.
				virtualFriendInfo.level = ((XString) CXmlHelper.GetAttributeValue ( virtualFriendDict, "level" )).ToInt ();
				
				m_virtualFriends.AddElement ( virtualFriendInfo );
			}
		}
	}

	private void Save ()
	{
		XDictionary rootDict = App.SaveManager().GetRootElement ( CSaveManager.RootType.VirtualFriends, true );

		// Built anew from memory on each save and put in place of the stored list.
		XDictionary virtualFriendListDict = new XDictionary();
		for ( int i = 0; i < m_virtualFriends.Size (); ++i )
		{
			SVirtualFriendInfo virtualFriendInfo = m_virtualFriends.ElementAt ( i );

			XDictionary virtualFriendDict = new XDictionary();
			virtualFriendDict.Add		( "avatarId",	virtualFriendInfo.avatarId );
			virtualFriendDict.Add		( "name",		virtualFriendInfo.name.ToChar() );
			virtualFriendDict.AddInt	( "level",		virtualFriendInfo.level );

			virtualFriendListDict.AddListItem ( "virtual_friend", virtualFriendDict );
		}

		rootDict["virtual_friend_list"] = virtualFriendListDict;

		// Writes the VirtualFriends root after the list is replaced.
		App.SaveManager().Save ( CSaveManager.RootType.VirtualFriends, true );
	}
	//----------------
}
