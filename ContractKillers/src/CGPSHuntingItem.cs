/*
 * Holds the state that every kind of hunting item shares: rewards, punishments, boss and squad
 * identity, mission rules, a random seed and optional social targets. The first constructor stores
 * the camera and draws the seed and player level, and subclasses fill the remaining fields; the
 * second constructor restores everything through the virtual Load. Save writes each field as an
 * attribute of a new dictionary, adds it to the root as a "huntingItem" list item, and returns it
 * so that subclasses can add their own attributes. Load reads the fields back from the
 * "huntingItem" entry and re-resolves the friend and Facebook targets, which can replace the saved
 * boss screen name. ParametrizeTextWithParams fills the boss, player and pronoun placeholders in
 * mission texts.
 */
using System;
using com.zenmetor.shared;

public abstract class CGPSHuntingItem
{
	/// <summary>
	/// CGPSBounty.Save writes this as "itemType" so that saved item kinds can be told apart.
	/// </summary>
	public enum EGPSHuntingItemType : int
	{
		ITEM_MISSION, 
		ITEM_BOUNTY, 
		ITEM_SOCIAL_MISSION
	}

	//     Properties     //  Source
	protected int 					m_awardXp;						//  BountyManager
	protected int 					m_awardMoney;     				//  BountyManager
	protected int 					m_punishmentXP;     			//  BountyManager
	protected int 					m_punishmentMoney;				//  BountyManager
	protected DRADARIA_PersonType 		m_pBossType; 					//  BountyManager
	protected bool					m_isBossMale;     				//  BountyManager
	protected XString 				m_bossScreenName = new XString();			//  Nationality
	protected XString 				m_squadName = new XString();				//  BountyType
	protected int 					m_energyReduce;     			//  BountyType
	protected int 					m_civiliansCount;     			//  Player level
	protected bool 					m_isTranquillizeGoal; 			//  BountyType
	protected int 					m_timeSecAlert;     			//  BountyType
	protected int					m_timeSecRunAway;     			//  BountyType
	protected bool 					m_isWarTimerEnabled;				//  BountyType
	protected bool 					m_isBossKillingFirst;				//  BountyType
	protected bool 					m_isBossKillingWin;				//  BountyType
	protected bool 					m_isBossSpawnWhenAllDead;			//  BountyType
	/// <summary>
	/// -1 means there is no friend target. Any other value is an id that SetTargetFriendId found in
	/// the local user's friend list.
	/// </summary>
	protected int 					m_targetFriendId = -1;			//  Social Hunting
	protected XString				m_targetFBUser = new XString();			//  Social Hunting
	protected bool 					m_isRevenge;			       	//  Revenge system
	protected float					m_minimalWeaponRange = -1;		//  BountyType
	/// <summary>
	/// Drawn once when a new item is built and saved with it, so lookups seeded from it get the
	/// same inputs after a reload.
	/// </summary>
	protected uint 					m_seed;								//  Generated
	protected int 					m_playerLevel;						//  Player Level
	protected bool					m_isWeaponGated = false;			//  BountyType
	protected bool					m_hasBonus = false;					//  whether item has to have bonus

	/// <summary>
	/// Camera the item was built for; CGPSBounty reads its weapon category to fill "[Weapon]".
	/// </summary>
	protected CGPSHauntCamera 		m_pHauntCamera;

	public CGPSHuntingItem(CGPSHauntCamera pCamera)
	{
		m_pHauntCamera = pCamera;
		// Set the targetFriendId as -1 as we need to determine if we want to pass targetFriendId
		m_targetFriendId = -1;
		m_isRevenge = false;

		m_seed = CRandGen.GetInstance().GetRand(268435455);
		m_playerLevel = DRADARIA_Player.GetInstance().GetLvl();
	}

	public CGPSHuntingItem(CGPSHauntCamera pCamera, XDictionary itemXmlElement)
	{
		m_pHauntCamera = pCamera;
		// In C#, this call runs the most derived Load override, even though the derived
		// constructor body has not run yet.
		this.Load(itemXmlElement);
	}

	public virtual void Dispose()
	{
	}

	public bool HasBonus()
	{
		return m_hasBonus;
	}

	public void SetBonus(bool hasBonus)
	{
		m_hasBonus = hasBonus;
	}

	public int GetRewardMoney()
	{
		return m_awardMoney;
	}

	public void SetRewardMoney(int val)
	{
		m_awardMoney = val;
	}

	public int GetRewardXp()
	{
		return m_awardXp;
	}

	public void SetRewardXp(int val)
	{
		m_awardXp = val;
	}

    public int GetPunishmentXP()
    {
        return m_punishmentXP;
    }

    public int GetPunishmentMoney()
    {
        return m_punishmentMoney;
    }

    public DRADARIA_PersonType GetBossType()
    {
        return m_pBossType;
    }

	public XString GetBossScreenName()
	{
		return m_bossScreenName;
	}

	public XString GetSquadName()
	{
		return m_squadName;
	}

    public int GetEnergyReduce()
    {
        return m_energyReduce;
    }

    public int GetCiviliansCount()
    {
        return m_civiliansCount;
    }
    
    public bool IsTranquillizeGoal()
	{
		return m_isTranquillizeGoal;
	}

    public int GetTimeSecAlert()
    {
        return m_timeSecAlert;
    }

    public int GetTimeSecRunAway()
    {
        return m_timeSecRunAway;
    }

    public bool IsWarTimerEnabled()
    {
        return m_isWarTimerEnabled;
    }

    public bool IsBossKillingFirst()
    {
        return m_isBossKillingFirst;
    }

    public bool IsBossKillingWin()
    {
        return m_isBossKillingWin;
    }
    public bool IsBossSpawnWhenAllDead()
    {
        return m_isBossSpawnWhenAllDead;
    }

	public void SetBossScreenName(ref XString screenName)
	{
		// Stores a clone rather than the caller's instance.
		m_bossScreenName = screenName.Clone(); 
	}

	// Return if the target id should be taken from native code
	public bool SetTargetFBUser(CStrWChar userId)
	{
		// The id is stored before the lookup, so it is kept even when no name is resolved.
		m_targetFBUser = userId.ToString();

		XString name = "unknown";
		CNGSSocialInterface fbSocialInterface = CNGS_Platform.GetInstance().getSocialInterface(SocialNetworkTypes.FACEBOOK);
		name = fbSocialInterface.getFriendNameFromSortedListWithId(userId).ToString();

		// A lookup result of "unknown" returns false and leaves the boss screen name as it was;
		// any other result becomes the screen name.
		if (name == "unknown")
		{
			return false;
		}

		SetBossScreenName(ref name);
		return true;
	}

	public CStrWChar GetTargetFBUser()
	{
		// A null character buffer comes back as an empty string instead.
		return (CStrWChar)(m_targetFBUser.ToChar() ?? "");
	}

	// Return if the target id should be taken from native code
	public bool SetTargetFriendId(int targetId)
	{
		m_targetFriendId = targetId;

		XString fname = "win32";

		CNGSRemoteUserList remoteUsers = CNGS.GetInstance().GetLocalUser().getFriendList();
		CNGSRemoteUser targetUser = remoteUsers.findRemoteUserByID(targetId);
		// A found friend's nickname replaces the boss screen name.
		if (targetUser != null)
		{
			fname = targetUser.GetNickName().ToString();
			SetBossScreenName(ref fname);
			return true;
		}
		else
		{
			// An id that is not in the friend list is reset to -1, so later code treats the item
			// as having no friend target.
			m_targetFriendId = -1;
			return false;
		}
	}

	public int GetTargetFriendId()
	{
		return m_targetFriendId;
	}

	public void SetRevengeMode(bool revenge)
	{
		m_isRevenge = revenge;
	}

	public bool IsRevengeMode()
	{
		return m_isRevenge;
	}

	public void SetWeaponGated(bool isWeaponGated)
	{
		m_isWeaponGated = isWeaponGated;
	}

	public bool IsWeaponGated()
	{
		return m_isWeaponGated;
	}

	public virtual XString GetObjectiveBossScreenName() 
	{
		return m_bossScreenName;
	}

	public virtual DRADARIA_PersonType GetObjectiveBossType() 
	{
		return m_pBossType;
	}

	/// <summary>
	/// Subclass overrides call this first and then add their own attributes to the dictionary it
	/// returns.
	/// </summary>
	public virtual XDictionary Save(XDictionary root)
	{
		//  XML file example:
		//  <huntingItem awardMoney="5005" awardXp="525" punishMoney="50" punishXp="25" bossScreenName="TestBossScreen" squadName="Street1" targetFriendId="1300905" targetFBUser="12345" isRevenge="false"></huntingItem> 

		XDictionary element = new XDictionary();

		element.AddInt("awardMoney", m_awardMoney);
		element.AddInt("awardXp", m_awardXp);

		element.AddInt("punishMoney", m_punishmentMoney);
		element.AddInt("punishXp", m_punishmentXP);                                              

		element.Add("bossScreenName", m_bossScreenName.ToChar());
		element.Add("squadName", m_squadName.ToChar());
        
		element.AddInt("energyReduce", m_energyReduce);
		element.AddInt("civiliansCount", m_civiliansCount);

		element.AddBool("tranquillizeGoal", m_isTranquillizeGoal);

		element.AddInt("timeSecAlert", m_timeSecAlert);
		element.AddInt("timeSecRunAway", m_timeSecRunAway);
		element.AddBool("isWarTimerEnabled", m_isWarTimerEnabled);
		element.AddBool("isBossKillingFirst", m_isBossKillingFirst);
		element.AddBool("isBossKillingWin", m_isBossKillingWin);
		element.AddBool("isBossSpawnWhenAllDead", m_isBossSpawnWhenAllDead);
		// The uint seed is cast to int for storage; Load casts it back to uint, which restores the
		// same bits.
		element.AddInt("seed", (int)m_seed);
		element.AddInt("playerLevel", m_playerLevel);

		element.AddInt("targetFriendId", m_targetFriendId);
		element.Add("targetFBUser", m_targetFBUser.ToChar());
		element.AddBool("isRevenge", m_isRevenge);

		element.AddBool("isWeaponGated", m_isWeaponGated);

		element.AddBool("hasBonus", m_hasBonus);

		// The range is stored as an int, so a range of 12.7 reloads as 12.
		element.AddInt("minimalWeaponRange", (int)m_minimalWeaponRange);

		// The returned dictionary is the one added under the root, so subclass Save overrides
		// write into the same entry.
		XDictionary returnElement = root.AddListItem("huntingItem", element);
		return returnElement;
	}

	public virtual void Load(XDictionary parentElement)
	{
		// All attributes are read from the "huntingItem" entry of the given dictionary, not from
		// the dictionary itself.
		XDictionary element = parentElement.Dict("huntingItem");
		//  XML file example:
		//  <huntingItem awardMoney="5005" awardXp="525" punishMoney="50" punishXp="25" bossScreenName="TestBossScreen" squadName="Street1" targetFriendId="1300905" targetBFBUser="12346" isRevenge="false"></huntingItem> 

		m_awardMoney = CXmlHelper.GetAttributeValue(element, "awardMoney").ToInt();
		m_awardXp = CXmlHelper.GetAttributeValue(element, "awardXp").ToInt();

		m_punishmentMoney = CXmlHelper.GetAttributeValue(element, "punishMoney").ToInt();
		m_punishmentXP = CXmlHelper.GetAttributeValue(element, "punishXp").ToInt();                                              

		m_bossScreenName = CXmlHelper.GetAttributeValue(element, "bossScreenName");
		m_squadName = CXmlHelper.GetAttributeValue(element, "squadName");
        
		m_energyReduce = CXmlHelper.GetAttributeValue(element, "energyReduce").ToInt();
		m_civiliansCount = CXmlHelper.GetAttributeValue(element, "civiliansCount").ToInt();

		m_isTranquillizeGoal = CXmlHelper.GetAttributeValue(element, "tranquillizeGoal").ToBool();

		m_timeSecAlert = CXmlHelper.GetAttributeValue(element, "timeSecAlert").ToInt();
		m_timeSecRunAway = CXmlHelper.GetAttributeValue(element, "timeSecRunAway").ToInt();
		m_isWarTimerEnabled = CXmlHelper.GetAttributeValue(element, "isWarTimerEnabled").ToBool();
		m_isBossKillingFirst = CXmlHelper.GetAttributeValue(element, "isBossKillingFirst").ToBool();
		m_isBossKillingWin = CXmlHelper.GetAttributeValue(element, "isBossKillingWin").ToBool();
		m_isBossSpawnWhenAllDead = CXmlHelper.GetAttributeValue(element, "isBossSpawnWhenAllDead").ToBool();
		m_seed = (uint)CXmlHelper.GetAttributeValue(element, "seed").ToInt();
		m_playerLevel = CXmlHelper.GetAttributeValue(element, "playerLevel").ToInt();

		// targetFriendId - used to pass as an mission parameter
		m_targetFriendId = CXmlHelper.GetAttributeValueOrUseDefault(element, "targetFriendId", "-1").ToInt();
		if (m_targetFriendId > -1) // -1 means native should take a friend id
		{
			// Re-resolves the friend. This either replaces the saved screen name with the friend's
			// current nickname or resets the id to -1.
			SetTargetFriendId(m_targetFriendId);
		}
		// targetFBUser - used to pass as an mission parameter
		m_targetFBUser = CXmlHelper.GetAttributeValueOrUseDefault(element, "targetFBUser", "");
		// Runs after the friend lookup, so when both resolve, the Facebook name is the one left as
		// the screen name.
		if (m_targetFBUser.Len() > 0)
		{
			SetTargetFBUser((CStrWChar)m_targetFBUser.ToChar());	
		}
		m_isRevenge = CXmlHelper.GetAttributeValueOrUseDefault(element, "isRevenge", "false").ToBool();;
		m_isWeaponGated = CXmlHelper.GetAttributeValueOrUseDefault(element, "isWeaponGated", "false").ToBool();;
		m_hasBonus = CXmlHelper.GetAttributeValueOrUseDefault(element, "hasBonus", "false").ToBool();;
		m_minimalWeaponRange = CXmlHelper.GetAttributeValueOrUseDefault(element, "minimalWeaponRange", "-1.0").ToFloat();
	}

	//  Method returns hunting item id used for analytics
	public abstract int GetAAId();
	/// <summary>
	/// Defaults for items that give no estimated weapon or ammo count.
	/// </summary>
	public virtual int GetEstimatedWeaponID() { return -1; }
	public virtual int GetEstimatedAmmonCount() { return 0; }

	/// <summary>
	/// Replaces "[BossName]" and "[PlayerName]", then picks pronoun forms by gender. With a female
	/// boss, "[He] hid [his] gun" becomes "She hid her gun". Any other bracketed tokens are left
	/// untouched.
	/// </summary>
	public static XString ParametrizeTextWithParams (XString text, XString bossName, bool isMale)
	{
	    XString retVal = text.Replace("[BossName]", (string)bossName, true);
		retVal = retVal.Replace("[PlayerName]", (string)DRADARIA_Player.GetInstance().GetName(), true);
		
		if (isMale)
		{
			retVal = retVal.Replace("[he]", "he", true);
			retVal = retVal.Replace("[He]", "He", true);
			retVal = retVal.Replace("[his]", "his", true);
			retVal = retVal.Replace("[His]", "His", true);
			retVal = retVal.Replace("[himself]", "himself", true);
		}
		else
		{
			retVal = retVal.Replace("[he]", "she", true);
			retVal = retVal.Replace("[He]", "She", true);
			retVal = retVal.Replace("[his]", "her", true);
			retVal = retVal.Replace("[His]", "Her", true);
			retVal = retVal.Replace("[himself]", "herself", true);
		}

		return retVal;
	}

	protected XString ParametrizeText(XString text)
	{
		// Uses the item's current screen name and gender, so a boss renamed by SetTargetFriendId
		// or SetTargetFBUser shows up in the filled text.
		return ParametrizeTextWithParams(text, m_bossScreenName, m_isBossMale);
	}

	public abstract XString GetObjectiveTitle();
	public abstract XString GetObjectiveGoal();
	public abstract float GenerateDiffRandomizer();
	public abstract int GetMissionId();
	public abstract XString GetScriptName(CGPSHauntCamera pCamera);
	public abstract EGPSHuntingItemType GetType();
}
