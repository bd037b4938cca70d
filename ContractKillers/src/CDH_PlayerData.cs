/// <summary>
/// Keeps the persistent player profile: skill levels bought with skill points, XP and level,
/// credits and hunter points, usage and game counters, a hit streak, achievements, and nested
/// session and beta data. Skill purchases go through GetSkillCost and BuySkillLevel.
/// rememberSkillValues and restoreSkillValues snapshot skill points and levels so a purchase
/// session can be rolled back. AddXP carries surplus XP across level thresholds. Serialize and
/// DeSerialize walk one fixed field order, and DeSerialize recreates the nested objects before
/// filling them. The constructor creates the nested objects before calling reset, because reset
/// uses m_betaPlayerData.
/// </summary>
public class CDH_PlayerData : Serializable {
#region CloudHandler
    public static int INIT_CREDITS = 200000;
    public static int INIT_HUNTER_POINTS = 10000;

    public static int DEADEYE_ACHIEVEMENT_HITS_COUNT = 20;

    public static int INIT_XP = 0;
    public static int INIT_LEVEL = 1;
    public static int INIT_SKILL_POINTS = 15;
    /// <summary>
    /// GetXPPerLevel multiplies this value by the current level.
    /// </summary>
    internal static int XP_PER_LEVEL          = 200;
    /// <summary>
    /// Only returned by GetSkillPointsPerLevel; AddXP does not grant skill points.
    /// </summary>
    internal static int SP_PER_LEVEL          = 5;

    // skills
    public enum skill_type_t
    {
        SKILL_ACCURACY = 0x0,
        SKILL_REFLEXES,
        SKILL_ENDURANCE,
        SKILL_TRACKING,
        SKILL_STEALTH,

        /// <summary>
        /// SKILLS_COUNT sizes the skill arrays and bounds every skill loop. A new skill needs
        /// entries at the same index in SKILL_NAMES and SKILL_DESCRIPTIONS.
        /// </summary>
        SKILLS_COUNT
    };

    /// <summary>
    /// Indexed by the skill_type_t value, so the order must match the enum.
    /// </summary>
    internal static string[] SKILL_NAMES = 
    {
        "IDS_ACCURACY_NAME",
        "IDS_REFLEXES_NAME",
        "IDS_ENDURANCE_NAME",
        "IDS_TRACKING_NAME",
        "IDS_STEALTH_NAME"
    };

    internal static string[] SKILL_DESCRIPTIONS = 
    {
        "IDS_ACCURACY_DESC",
        "IDS_REFLEXES_DESC",
        "IDS_ENDURANCE_DESC",
        "IDS_TRACKING_DESC",
        "IDS_STEALTH_DESC"
    };


    public static int  SKILL_POINT_COST               = 1;
    public static int  SKILL_MAX_LEVEL                = 5;

    public int GetSkillPointsPerLevel()
    {
        return SP_PER_LEVEL;
    }

    public int GetSkillCost(skill_type_t skillType)
    {
        int nSkillCurrentLevel = GetSkillLevel( skillType );

        if (nSkillCurrentLevel >= SKILL_MAX_LEVEL)
        {
            return -1;  // cannot buy more
        }

        // Cost grows with level: with a point cost of 1, level 0 costs 1 and level 4 costs 5.
        // Raising one skill from 0 to max costs 1+2+3+4+5 = 15, which equals INIT_SKILL_POINTS.
        int nSkillCost = (int)(SKILL_POINT_COST * (nSkillCurrentLevel + 1));
        return nSkillCost;
    }

    public string GetSkillNameID(skill_type_t skillType)
    {
        return SKILL_NAMES[(int)skillType];
    }
    /// <summary>
    /// The int overloads do not check the range; an index outside 0..4 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public string GetSkillNameID(int skillType)
    {
        return SKILL_NAMES[skillType];
    }


    public string GetSkillDescriptionID(skill_type_t skillType)
    {
        return SKILL_DESCRIPTIONS[(int) skillType];
    }
    public string GetSkillDescriptionID(int skillType)
    {
        return SKILL_DESCRIPTIONS[skillType];
    }

    public bool BuySkillLevel(skill_type_t skillType)
    {
        int nSkillCurrentLevel = GetSkillLevel(skillType);
        int nSkillCost = GetSkillCost(skillType);

        // The level test is required because at max level the cost is -1, which would always pass
        // the points test.
        if ((nSkillCurrentLevel < SKILL_MAX_LEVEL) && (getSkillPoints() >= nSkillCost))
        {
            m_skills[(int) skillType]++;
            // Passes a negative amount, so the balance drops by the cost.
            changeSkillPoints(-nSkillCost);

            return true;
        }

        return false;
    }

    public sbyte GetSkillLevel(skill_type_t skillType)
    {
        return (sbyte)(m_skills[(int)skillType]);
    }

    public bool isFullSkills()
    {
        for (int i = 0; i < (int)skill_type_t.SKILLS_COUNT; ++i)
        {
            // Reads the levels from the player data that App.DGH() returns, not from this
            // instance's m_skills.
            if (App.DGH().GetPlayerData().GetSkillLevel((skill_type_t)i) < SKILL_MAX_LEVEL)
            {
                return false;
            }
        }

        return true;
    }

    public float GetSkillLevelCoef(skill_type_t skillType)
    {
        // Maps the level to a value from 0 to 1, e.g. level 2 gives 2/5 = 0.4.
        return ((float)(GetSkillLevel(skillType)) / SKILL_MAX_LEVEL); 
    }

    int[] m_skills = new int[(int)skill_type_t.SKILLS_COUNT];
    /// <summary>
    /// Snapshot of m_skills kept by rememberSkillValues for restoreSkillValues.
    /// </summary>
    int[] m_skills_old = new int[(int)skill_type_t.SKILLS_COUNT];

    // data
    public const string GPM_SAVE_FILENAME = "gmp_data_3.bin";
    public const string GPM_SAVE_FILENAME_V11 = "gmp_data.bin";

    /// <summary>
    /// Number of good shots in a row, reset to 0 by any miss.
    /// </summary>
    sbyte m_consecutive_hits_count;

    int m_scopeUsedTimes;
    int m_steadyUsedTimes;

    int m_quickGameTimes;
    int m_huntingTripTimes;

    int m_quickGameFinishedGames;
    int m_huntingTripFinishedGames;
    int m_huntingTripFailedGames;

    /// <summary>
    /// DeSerialize clears this flag.
    /// </summary>
    bool m_needsToUpdateData;
    int m_updateFromVersion;

    uint m_xp;
    uint m_level;
    int m_travelLocationID;

    bool m_levelUp;

    int m_credits;
    int m_hunterPoints;

    int m_skillPoints;
    int m_skillPointsOld;

    CDH_QuickGameData m_quick_game_data = null;
    CDH_QuickGameData m_decoy_mode_data = null;
    CDH_GameDayData m_game_day_data;

    CAchievements m_achievements = new CAchievements();

    bool m_charactedCreated = false;

    /// <summary>
    /// Reset to defaults by reset but not serialized.
    /// </summary>
    float m_gearScaleGPS = 1;
    float m_gearAccuracy = 0;

    BetaPlayerData m_betaPlayerData;
#endregion CloudHandler

    public CDH_PlayerData()
    {
        m_game_day_data = new CDH_GameDayData();
        m_quick_game_data = new CDH_QuickGameData();
        m_decoy_mode_data = new CDH_QuickGameData();
        
        m_betaPlayerData = new BetaPlayerData();
        // Runs last because it calls m_betaPlayerData.reset and fills the skill arrays.
        reset();
    }

    public void Dispose()
    {
        m_quick_game_data = null;
        m_decoy_mode_data = null;
        m_game_day_data = null;
        m_betaPlayerData = null;
    }

    public void reset()
    {
        m_scopeUsedTimes          = 0;
        m_steadyUsedTimes         = 0;
        m_quickGameTimes          = 0;
        m_huntingTripTimes        = 0;
        m_quickGameFinishedGames  = 0;
        m_huntingTripFinishedGames= 0;
        m_huntingTripFailedGames  = 0;
        m_consecutive_hits_count  = 0;

        for (int i = 0; i < (int)skill_type_t.SKILLS_COUNT; ++i)
        {
            m_skills[i] = 0;
        }

        m_achievements.Reset();

        SetLevel((uint)INIT_LEVEL);
        SetXP((uint)INIT_XP);
        // Clears any pending level-up notice left over from earlier play.
        ResetLevelUp();

        setCredits(INIT_CREDITS);
        setHunterPoints(INIT_HUNTER_POINTS);
        setSkillPoints(INIT_SKILL_POINTS);
        m_travelLocationID = 0;

        setCharacterCreated(false);
        
        //gearscale
        m_gearScaleGPS = 1.0f;
        m_gearAccuracy = 0.0f;

        m_betaPlayerData.reset();
    }

    /// <summary>
    /// The write order here must match DeSerialize field for field, because no tags or version are
    /// written. Quick-game and decoy data are not stored.
    /// </summary>
    public override void Serialize(DataOutputStream dos)
    {
        for (int i = 0; i < (int)skill_type_t.SKILLS_COUNT; ++i)
        {
            Serializable.SerializeValue(m_skills[i], dos);
        }

        m_achievements.Serialize(dos);

        Serializable.SerializeValue(m_consecutive_hits_count, dos);
        m_game_day_data.Serialize(dos);

        Serializable.SerializeValue(m_xp, dos);
        Serializable.SerializeValue(m_level, dos);

        Serializable.SerializeValue(m_credits, dos);
        Serializable.SerializeValue(m_hunterPoints, dos);
        
        Serializable.SerializeValue(m_skillPoints, dos);

        Serializable.SerializeValue(m_travelLocationID, dos);

        Serializable.SerializeValue(m_charactedCreated, dos);

        m_betaPlayerData.Serialize(dos);
    }

    public override void DeSerialize(JDataInputStream jdis)
    {
        for (int i = 0; i < (int)skill_type_t.SKILLS_COUNT; ++i)
        {
            Serializable.DeSerializeValue(ref m_skills[i], jdis);
        }

        m_achievements.DeSerialize(jdis);

        Serializable.DeSerializeValue(ref m_consecutive_hits_count, jdis);

        // Quick-game and decoy data are not in the stream, so loading replaces them with fresh
        // objects.
        m_quick_game_data = null;
        m_decoy_mode_data = null;

        m_quick_game_data = new CDH_QuickGameData(); 
        m_decoy_mode_data = new CDH_QuickGameData();

        m_game_day_data = null;
        // A fresh game-day object reads its own section, so no earlier session state survives the
        // load.
        m_game_day_data = new CDH_GameDayData();
        m_game_day_data.DeSerialize(jdis);

        m_needsToUpdateData = false;

        Serializable.DeSerializeValue(ref m_xp, jdis);
        Serializable.DeSerializeValue(ref m_level, jdis);

        Serializable.DeSerializeValue(ref m_credits, jdis);
        Serializable.DeSerializeValue(ref m_hunterPoints, jdis);
        
        Serializable.DeSerializeValue(ref m_skillPoints, jdis);

        Serializable.DeSerializeValue(ref m_travelLocationID, jdis);

        Serializable.DeSerializeValue(ref m_charactedCreated, jdis);

        m_betaPlayerData = null;
        m_betaPlayerData = new BetaPlayerData();
        m_betaPlayerData.DeSerialize(jdis);

    }

    public CDH_BasicGameData GetGameData(game_type_t gameType)
    {
            return m_quick_game_data;
    }

    public CAchievements GetAchievements()
    {
        return m_achievements;
    }

    public bool CheckDeadeyeOnShotAnimal(bool isGoodShot)
    {
        if (isGoodShot)
        {
            // Returns true for every good shot once the streak reaches 20, e.g. the 20th and 21st
            // shots both do.
            ++m_consecutive_hits_count;
        }
        else
        {
            m_consecutive_hits_count = 0;
        }

        return m_consecutive_hits_count >= DEADEYE_ACHIEVEMENT_HITS_COUNT;
    }

    public void IncSteadyUsedTimes()
    {
        ++m_steadyUsedTimes;
    }

    public void IncScopeUsedTimes()
    {
        ++m_scopeUsedTimes;
    }

    public int GetSteadyUsedTimes()
    {
        return m_steadyUsedTimes;
    }

    public int GetScopeUsedTimes()
    {
        return m_scopeUsedTimes;
    }

    public int GetQuickGameTimes()
    {
        return m_quickGameTimes;
    }

    public void IncQuickGameTimes()
    {
        ++m_quickGameTimes;
    }

    public int GetHuntingTripTimes()
    {
        return m_huntingTripTimes;
    }
    public void IncHuntingTripTimes()
    {
        ++m_huntingTripTimes;
    }

    public int GetQuickGameFinishedGames()
    {
        return m_quickGameFinishedGames;
    }

    public void IncQuickGameFinishedGames()
    {
        ++m_quickGameFinishedGames;
    }

    public int GetHuntingTripFinishedGames()
    {
        return m_huntingTripFinishedGames;
    }

    public void IncHuntingTripFinishedGames()
    {
        ++m_huntingTripFinishedGames;
    }

    public int GetHuntingTripFailedGames()
    {
        return m_huntingTripFailedGames;
    }

    public void IncHuntingTripFailedGames()
    {
        ++m_huntingTripFailedGames;
    }

    /// <summary>
    /// Stores the state to return to before skill changes that may be cancelled.
    /// </summary>
    public void rememberSkillValues()
    {
        m_skillPointsOld = m_skillPoints;
        for (int i = 0; i < (int)skill_type_t.SKILLS_COUNT; ++i)
        {
            m_skills_old[i] = m_skills[i];
        }
    }

    public void restoreSkillValues()
    {
        m_skillPoints = m_skillPointsOld;
        for (int i = 0; i < (int)skill_type_t.SKILLS_COUNT; ++i)
        {
            m_skills[i] = m_skills_old[i];
        }
    }
    
    public uint GetXP()
    {
        return m_xp;
    }

    public uint GetXPPerLevel(int level)
    {
        // The threshold is XP_PER_LEVEL times m_level, e.g. 200 × 3 = 600 at level 3.
        return (uint)(XP_PER_LEVEL * m_level); 
    }

    public void SetXP(uint xp)
    {
        m_xp = xp;
    }

    public bool AddXP(uint xp)
    {
        bool isLevelUp = false;

        SetXP(GetXP() + xp);

        // Carries surplus across levels. Starting at level 1 with 0 XP, AddXP(500) passes 500 ≥
        // 200, moves to level 2 and leaves 500 − 200 = 300. Then 300 < 400, so the loop stops.
        while(m_xp >= GetXPPerLevel((int)m_level))
        {
            SetLevel(m_level + 1);
            m_xp -= (uint)(XP_PER_LEVEL * (m_level - 1));
            isLevelUp = true;
            // Unlike the return value, this flag stays set until ResetLevelUp is called.
            m_levelUp = true;
        }

        return isLevelUp;
    }

    public void ResetLevelUp()
    {
        m_levelUp = false;            
    }

    public bool GetLevelUp()
    {
        return m_levelUp;
    }

    public int getCredits()
    {
        return m_credits;
    }

    public void setCredits(int credits)
    {
        m_credits = credits;
    }

    public void changeCredits(int credits)
    {
        // Adds a signed amount, so negative values spend credits; hunter and skill points work the
        // same way.
        setCredits(m_credits + credits);
    }

    public int getHunterPoints()
    {
        return m_hunterPoints;
    }

    public void setHunterPoints(int hunterPoints)
    {
        m_hunterPoints = hunterPoints;
    }

    public void changeHunterPoints(int hunterPoints)
    {
        setHunterPoints(m_hunterPoints + hunterPoints);
    }

    public int getSkillPoints()
    {
        return m_skillPoints;
    }

    public void setSkillPoints(int skillPoints)
    {
        m_skillPoints = skillPoints;
    }

    public void changeSkillPoints(int skillPoints)
    {
        setSkillPoints(m_skillPoints + skillPoints);
    }

    public uint GetLevel()
    {
        return m_level;
    }

    public void SetLevel(uint level)
    {
        m_level = level;
    }

    public int GetTravelLocationID()
    {
        return m_travelLocationID;
    }
    public void SetTravelLocationID(int travelLocationID)
    {
        m_travelLocationID = travelLocationID;
    }

    public bool hasCharacterCreated()
    {
        return m_charactedCreated;
    }

    public void setCharacterCreated(bool value)
    {
        m_charactedCreated = value;
    }

    public bool checkSolvent(int priceCredits, int pricePoints)
    {
        // A price equal to the balance passes, e.g. 200000 credits covers a price of 200000. Both
        // currencies must be covered.
        return !(priceCredits > getCredits()) && !(pricePoints > getHunterPoints());
    }

    public float getGearScaleGPS()
    {
        return m_gearScaleGPS;
    }

    public float getGearAccuracyHunt()
    {
        return m_gearAccuracy;
    }
}
