/*
 * A hunting item tied to a mission id, with most objective data coming from the mission manager's
 * CMission. Init copies rewards, boss type, counts, timers and flags from the mission into
 * inherited fields. Load restores only the id, boss type and boss sex, leaving the rest to
 * base.Load. Save adds the id and item type to the element written by the base. The getters look
 * the mission up on every call, and fake boss names override the stored boss when they are
 * non-empty.
 */
using com.zenmetor.shared;

public class CGPSMission : CGPSHuntingItem
{
    public static int TRANQ_BOUNTY_PROB = 30;

    public static float ENERGY_REDUCE_PER_LEVEL_GROWTH = 1.1f;

    int m_missionId;

    /// <summary>
    /// Leaves m_missionId at 0 and the mission fields unset until Load or Init runs.
    /// </summary>
    public CGPSMission(CGPSHauntCamera pCamera) : base(pCamera) { }
    public CGPSMission(CGPSHauntCamera pCamera, int missionId) : base(pCamera)
    {
        Init(missionId);
    }
    
    public CGPSMission(CGPSHauntCamera pCamera, XDictionary itemXmlElement) : base( pCamera )
    {
        Load( itemXmlElement );
    }

    public override int GetMissionId()
    {
       return m_missionId;
    }
    
    /// <summary>
    /// Draws a value between the mission's bounds at a precision of one thousandth, or returns 0.5
    /// if the mission is missing.
    /// </summary>
    public override float GenerateDiffRandomizer()
    {
        CMission mission = App.MissionManager().GetMissionById( m_missionId );
        if (!GlobalFunctions.CHECK(mission != null,"Invalid mission pointer"))
        {
            return 0.5f;
        }
       
        float generationRangeFrom = mission.GetDiffRandomizerFrom();
        float generationRangeTo = mission.GetDiffRandomizerTo();

        // For example, bounds 0.8 and 1.2 become 800 and 1200, and a roll of 950 returns 0.95. The
        // int cast truncates the lower bound.
        float res = CRandGen.GetInstance().GetRandRange( (int)( generationRangeFrom * 1000 ),
                                                    (long)( generationRangeTo * 1000 ) ) * 0.001f;


        return res;
    }

    public override XString GetScriptName(CGPSHauntCamera pCamera)
    {
        CMission mission = App.MissionManager().GetMissionById(m_missionId);
        return mission.GetScriptName();
    }

    public override XString GetObjectiveBossScreenName()
    {
        CMission mission = App.MissionManager().GetMissionById(m_missionId);
        if (string.IsNullOrEmpty(mission.GetFakeBossScreenName()))
        {
            return m_bossScreenName;
        }
        return mission.GetFakeBossScreenName();
    }

    public override DRADARIA_PersonType GetObjectiveBossType()
    {
        CMission mission = App.MissionManager().GetMissionById(m_missionId);
        // A non-empty fake boss name replaces the stored boss type with the type looked up by that
        // name.
        if (string.IsNullOrEmpty(mission.GetFakeBossName()))
        {
           return m_pBossType;
        }   
        
        return App.PersonTypeManager().GetType(mission.GetFakeBossName());
    }

    public override XString GetObjectiveTitle()
    {
        CMission mission = App.MissionManager().GetMissionById(m_missionId);
        return mission.GetObjectiveTitle();
    }

    public override XString GetObjectiveGoal()
    {
        CMission mission = App.MissionManager().GetMissionById(m_missionId);
        string resultString = ParametrizeText(mission.GetObjectiveGoal());
    
        return resultString;
    }
    
    public override XDictionary Save(XDictionary root)
    {
        XDictionary element = base.Save( root );

        element.AddInt("missionId", m_missionId);
        element.AddInt("itemType", 0);
        return element;
    }
    
    /// <summary>
    /// The id is read after base.Load, and the boss type is recomputed from the mission rather than
    /// stored. A missing mission leaves both boss fields unchanged.
    /// </summary>
    public override void Load(XDictionary itemElement)
    {
        base.Load(itemElement);
        m_missionId = CXmlHelper.GetAttributeValue(itemElement, "missionId").ToInt();

        CMission mission = App.MissionManager().GetMissionById(m_missionId);
        if ( !GlobalFunctions.CHECK(mission!= null,"Invalid mission pointer"))
        {
            return;
        }

        m_pBossType = App.PersonTypeManager().GetType( mission.GetBossName() );
        m_isBossMale = m_pBossType.GetVisualObject().IsMan();
    }

    public override EGPSHuntingItemType GetType()
    {
        return EGPSHuntingItemType.ITEM_MISSION;
    }

    public override int GetAAId()
    {
        return m_missionId;
    }

    /// <summary>
    /// Returns -1 when the mission is missing; the ammo getter below returns 0 in that case.
    /// </summary>
    public override int GetEstimatedWeaponID()
    {
        CMission mission = App.MissionManager().GetMissionById(m_missionId);
        if (!GlobalFunctions.CHECK(mission != null, "Invalid mission pointer"))
        {
            return -1;
        }
        return mission.GetEstimatedWeaponID();
    }

    public override int GetEstimatedAmmonCount()
    {
        CMission mission = App.MissionManager().GetMissionById(m_missionId);
        if (!GlobalFunctions.CHECK(mission != null, "Invalid mission pointer"))
        {
            return 0;
        }
        return mission.GetEstimatedAmmonCount();
    }

    /// <summary>
    /// Each failed check stops early. For example, an unknown boss name leaves the rewards, timers
    /// and flags unset.
    /// </summary>
    protected void Init(int missionId)
    {
        m_missionId = missionId;

        CMission mission = App.MissionManager().GetMissionById( m_missionId );
        if ( !GlobalFunctions.CHECK(mission!= null,"Invalid mission pointer"))
        {
            return;
        }

        m_pBossType = App.PersonTypeManager().GetType( mission.GetBossName() );

        if ( !GlobalFunctions.CHECK(m_pBossType!= null,"Invalid person pointer"))
        {
            return;
        }

        m_isBossMale = m_pBossType.GetVisualObject().IsMan();

        m_awardMoney = mission.GetRewardMoney();
        m_awardXp = mission.GetRewardXP();

        // Punishments are always zero for mission items, whatever the mission holds.
        m_punishmentMoney = 0;
        m_punishmentXP = 0;

        // For example, mission id 7 gives the squad name "Mission7".
        m_squadName = XString.Format("Mission{0}", m_missionId);

        m_energyReduce = mission.GetEnergyReduce();
        m_civiliansCount = mission.GetCiviliansCount();

        m_isTranquillizeGoal = mission.IsTranquillize();
        m_timeSecAlert = mission.GetTimeSecAlert();
        m_timeSecRunAway = mission.GetTimeSecRunAway();

        m_isWarTimerEnabled = mission.IsWarTimerEnabled();
        m_isBossKillingFirst = mission.IsBossKillingFirst();
        m_isBossKillingWin = mission.IsBossKillingWin();
        m_isBossSpawnWhenAllDead = mission.IsBossSpawnWhenAllDead();
        m_bossScreenName = mission.GetBossScreenName();
        m_minimalWeaponRange = mission.GetMinimalWeaponRange();
    }
};
