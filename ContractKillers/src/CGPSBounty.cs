/*
 * Builds a bounty hunting item, either from a bounty type number or from saved data, and turns the
 * bounty's configured texts and numbers into what the mission needs. The first constructor picks a
 * random faction boss. It takes the squad name from an informant with a special squad, or else
 * from the boss name, and then copies timers, rules and rewards from the bounty manager's info for
 * m_type. Every text getter looks up messages by m_type and the stored m_seed, and fills
 * placeholders. When the item is weapon gated, it also swaps "[Weapon]" for the camera's
 * upper-case weapon category.
 */
using System;
using com.zenmetor.shared;

public class CGPSBounty : CGPSHuntingItem
{
	/// <summary>
	/// Bounty type index: the key into the bounty manager for info, messages and scripts. It is
	/// saved as "bountyType".
	/// </summary>
	private int m_type;

	public CGPSBounty(CGPSHauntCamera pCamera, int type, CGPSInstantInformant informant = null) :  
		base (pCamera)
	{
		m_type = type;

		XString bossName = App.FactionTypeManager().GetRandomFaction().GetBoss();

		m_pBossType = App.PersonTypeManager().GetType(bossName);
		m_isBossMale = m_pBossType.GetVisualObject().IsMan();

		if (informant != null && informant.HasSpecialSquad()) 
		{
			m_squadName = informant.GetSquadName();
		}
		else
		{ 
			// Without an informant's special squad, the boss name doubles as the squad name.
			// SetInfoFromBountyType later looks that name up as a squad type to read its
			// difficulty coefficient.
			m_squadName = bossName;
		}

		if (informant != null) 
		{
			// The informant also decides whether the item is weapon gated, which changes the
			// message lookups and turns on the "[Weapon]" substitution.
			SetWeaponGated(informant.IsWeaponGated());
		}

		// If either check fails, construction stops here and leaves the screen name, timers and
		// rewards at their field defaults.
		if (!GlobalFunctions.CHECK(m_pBossType != null, "Invalid person pointer")) 
		{
			return;
		}

		if (!GlobalFunctions.CHECK(m_pBossType.GetVisualObject() != null, "Invalid visual character")) 
		{
			return;
		}

		bool isMan = m_pBossType.GetVisualObject().IsMan();
		m_bossScreenName = m_pBossType.GetNationality().GetRandomFullName(isMan);

		// Rules and rewards are filled only after the squad name is set, because that name selects
		// the difficulty coefficient.
		SetInfoFromBountyType(informant);
	}

	/// <summary>
	/// The base constructor still draws a fresh seed and player level, but Load then overwrites
	/// both with the saved values.
	/// </summary>
	public CGPSBounty(CGPSHauntCamera pCamera, XDictionary itemXmlElement) : 
		base (pCamera)
	{
		Load(itemXmlElement);
	}

	public override float GenerateDiffRandomizer()
	{
		float from, to;
		
		CBountyManager.SBountyGeneralInfo bountyInfo = App.BountyManager().GetInfo(m_type);
		{
			from = bountyInfo.diffRandomizerFrom;
			to = bountyInfo.diffRandomizerTo;
		}
		
		// Works in thousandths so that the integer random range keeps three decimals. For from 0.8
		// and to 1.2 it draws from the 800 to 1200 range, and a draw of 950 returns 0.95.
		return CRandGen.GetInstance().GetRandRange((int)(from * 1000), (long)(int)(to * 1000)) * .001f;
	}

	public XString GetBountyMessage()
	{
		// The seed is saved and reloaded with the item, so this lookup receives the same inputs on
		// every call.
		XString krapMessage = App.BountyManager().GetRandomMessageWithSeed(m_type, "", m_seed, IsWeaponGated()).text;		
		XString message = ParametrizeText(krapMessage);

		if (IsWeaponGated())
		{
			// Without a camera, the message is returned with any "[Weapon]" placeholder still in
			// place.
			if (!GlobalFunctions.CHECK(m_pHauntCamera != null, "Invalid CGPSHauntCamera pointer")) 
			{
				return message;
			}
			XString weaponName = m_pHauntCamera.GetWeaponCategory().Upper();
			return message.Replace("[Weapon]", weaponName.ToChar(), true);
		}
		else 
		{
			return message;
		}		
	}

	public XString GetBountyTitle()
	{
		return App.BountyManager().GetInfo(m_type).name;
	}

	public int GetBountyType()
	{
		return m_type;
	}

	public override int GetMissionId()
	{
		// Bounties report no mission id.
		return -1;
	}

	public override XString GetScriptName(CGPSHauntCamera pCamera)
	{
		CBountyManager.SBountyGeneralInfo bountyInfo = App.BountyManager().GetInfo(m_type);

		// The script is chosen from the bounty info together with the camera's location name,
		// camera id, the stored player level and the seed.
		return CBountyManager.GetRandomScriptWithSeed(bountyInfo, 
			m_type,
			pCamera.GetLocationName(),
			pCamera.GetLocationCameraId(),
			m_playerLevel, 
			m_seed); 
	}

	public override XString GetObjectiveTitle()
	{
		// Unlike the message and the goal, the title gets only the weapon substitution, not the
		// boss, player or pronoun placeholders.
		XString krapMessage = App.BountyManager().GetRandomMessageWithSeed(m_type, "", m_seed, IsWeaponGated()).title;
		if (IsWeaponGated())
		{
			if (!GlobalFunctions.CHECK(m_pHauntCamera != null, "Invalid CGPSHauntCamera pointer")) 
			{
				return krapMessage;
			}
			XString weaponName = m_pHauntCamera.GetWeaponCategory().Upper();
			return krapMessage.Replace("[Weapon]", weaponName.ToChar(), true);
		}
		else 
		{
			return krapMessage;
		}
	}

	public override XString GetObjectiveGoal()
	{
		XString krapMessage = App.BountyManager().GetRandomMessageWithSeed(m_type, "", m_seed, IsWeaponGated()).goal;
		// The goal text goes through CUtility.GetString before its placeholders are filled.
		krapMessage = (XString)CUtility.GetString((string)krapMessage);
		XString message = ParametrizeText(krapMessage);

		if (IsWeaponGated())
		{
			if (!GlobalFunctions.CHECK(m_pHauntCamera != null, "Invalid CGPSHauntCamera pointer")) 
			{
				return message;
			}
			XString weaponName = m_pHauntCamera.GetWeaponCategory().Upper();
			return message.Replace("[Weapon]", weaponName.ToChar(), true);
		}
		else 
		{
			return message;
		}
	}

	public override XDictionary Save(XDictionary root)
	{
		//  XML file example:
		//<bounty type="0" bossName="AmericanBoss1" />

		XDictionary element = base.Save(root);
		// Only the boss type name is saved; Load rebuilds m_pBossType and m_isBossMale from it
		// through the person type manager.
		element.Add("bossName", m_pBossType.GetName().ToChar());
		element.AddInt("bountyType", m_type);
		element.AddInt("itemType", (int)EGPSHuntingItemType.ITEM_BOUNTY);
		return element;
	}

	public override void Load(XDictionary itemElement)
	{
		base.Load(itemElement);
		// base.Parse shouild be used firstly because of the awardXp/money issue!
		XString bossName = CXmlHelper.GetAttributeValue(itemElement, "bossName");

		m_pBossType = App.PersonTypeManager().GetType(bossName);								
		m_isBossMale = m_pBossType.GetVisualObject().IsMan();
		m_type = CXmlHelper.GetAttributeValue(itemElement, "bountyType").ToInt();
	}
        
	public override int GetAAId()
	{
		// The analytics id is the bounty type offset by 200, so type 3 gives 203.
		return m_type + 200;
	}

	private void SetInfoFromBountyType(CGPSInstantInformant informant)
	{
		int playerLevel = DRADARIA_Player.GetInstance().GetLvl();
		CBountyManager.SBountyGeneralInfo bountyInfo = App.BountyManager().GetInfo(m_type);
        {
            m_timeSecAlert = bountyInfo.baseTimeSecAlert;
            m_timeSecRunAway = bountyInfo.baseTimeSecRunAway;

            // The war timer is switched on for every bounty, while the other flags come from the
            // bounty info.
            m_isWarTimerEnabled = true;
            m_isBossKillingFirst = bountyInfo.isBossKillingFirst;
            m_isBossKillingWin = bountyInfo.isBossKillingWin;
            m_isTranquillizeGoal = bountyInfo.isTranquillize;
            m_isBossSpawnWhenAllDead = bountyInfo.isBossSpawnWhenAllDead;
			m_minimalWeaponRange = bountyInfo.minimalWeaponRange;

            m_energyReduce = bountyInfo.baseEnergyReduce;

            // The civilian count comes from the progress system for the current level, not from
            // the bounty info.
            m_civiliansCount = App.ProgressSystem().GetCivilianCount(DRADARIA_Player.GetInstance().GetLvl());
        }

        m_awardXp = bountyInfo.rewardXP; 
        m_punishmentMoney = bountyInfo.punishmentMoney;
        m_punishmentXP = bountyInfo.punishmentXP;

		int rewardMoney = bountyInfo.rewardMoney;
		// Money grows linearly with each level past 1. With rewardMoney 1000, a coefficient of 0.1
		// and level 5, this gives 1000 + 1000 * 0.1 * 4 = 1400; level 1 keeps the base amount.
		m_awardMoney = (int)(rewardMoney + rewardMoney * App.DGH().GetGameConfig().GetFloatValueByToken("BOUNTY_MONEY_REWARD_COEFF", true) * (playerLevel - 1));
		// XP adds ADD_MISSION_XP for each level past 1, so a base of 100 with a token value of 20
		// at level 5 gives 180.
		m_awardXp += App.DGH().GetGameConfig().GetIntegerValueByToken("ADD_MISSION_XP", true) * (playerLevel - 1);

		if (informant != null) 
		{
			// Multipliers scale the full reward; only the resulting product is truncated to int.
			m_awardXp = (int)(m_awardXp * informant.GetXpMultiplier ());
			m_awardMoney = (int)(m_awardMoney * informant.GetMoneyMultiplier ());
		}

		float diffCoeff = App.SquadTypeManager().GetType(m_squadName).GetRelativeDifficultyCoeff();
		// Squads with a coefficient above 1 double both rewards after the informant multipliers.
		// For example, 180 XP with a 1.5 multiplier becomes 270 and then 540.
		if (diffCoeff > 1)
		{
			m_awardXp *= 2;
			m_awardMoney *= 2;
		}
	}
    
    public override EGPSHuntingItemType GetType()
    {
        return EGPSHuntingItemType.ITEM_BOUNTY;
    }
}
