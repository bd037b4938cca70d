/*
 * Holds one mission's assigned setup and the statistics gathered while it is played, then settles
 * the outcome on the player when it ends. SetHuntingData installs the setup and clears the
 * counters. During play the mission calls the On*, Add* and SetBountyResult members to build up
 * kills, hits, XP and the final result. AfterSceneActivity then reads that result through
 * IsPlayerWin and updates the DRADARIA_Player singleton's stats, money and ammo. It also logs
 * analytics and posts lifetime totals to the leaderboards, so it must run after the result is set
 * and before the next SetHuntingData clears it.
 */
using com.zenmetor.shared;

public class CHuntingInfo
{
    public static string BOARD_XP = "BOUNTY_BOARD_EXP";
    public static string BOARD_HEADSHOTS = "BOUNTY_BOARD_HEADSHOTS";
    public static string BOARD_TOTAL_KILLS = "BOUNTY_BOARD_TOTAL_KILLS";
    public static string BOARD_CONTRACTS_COMPLETED = "BOUNTY_BOARD_TOTAL_CONTRACTS";
    public static string BOUNTY_TOTAL_CAPTURED = "BOUNTY_BOARD_TOTAL_CAPTURED";

    /// <summary>
    /// Per-mission configuration bundle. It is a class, so every holder shares one object, and
    /// changes made through CHuntingInfo show up in the caller's instance too.
    /// </summary>
    public class SAssignedData
    {
        public CFactionType pClientSide;
        public CFactionType pEnemySide;
        public DRADARIA_PersonType pBossType;
        public CSquadType pSquadType;
        public CScriptType pScriptType;
        public int civilianCount;
        public int rewardXp;
        public int rewardMoney;
        public int punishXp;
        public int punishMoney;
        public string ambientResource;
        public int missionId;
        public int camerasCount;
        public int locationCameraId;
        /// <summary>
        /// Camera limits default to 90 horizontal and 45 vertical in the constructor; these are the
        /// only non-zero defaults in SAssignedData.
        /// </summary>
        public float maxCameraHorzAngle;
        public float maxCameraVertAngle;
        public bool willInformantUnlockOnLevelUp;
        public bool isTargetting;
        public bool isRevenge;
        public bool isFrinedGated;
        public bool isWeaponGated;
        public int weaponGatedCategory;
        public int civilianKillingPenalty;
        public int timeSecAlert;
        public int timeSecRunAway;
        public int timeXpMultiX3Sec;
        public int timeXpMultiX2Sec;
        public bool isAmbush;
        public bool isTranquillize;
        public bool isWarTimerEnabled;
        public bool isCivilianKillingPenalty;
        public bool isCivilianKillingForbidden;
        public bool isBossKillingFirst;
        public bool isBossKillingWin;
        public bool isBossSpawnWhenAllDead;
        public bool hasToUnionToSquad;
        public bool isFakeBoss;
        /// <summary>
        /// The XString members are created here, so their getters return an object rather than null
        /// until a caller replaces the field.
        /// </summary>
        public XString bossScreenName = new XString();
        public CFactionType.SReputationChanges reputationChanges = new CFactionType.SReputationChanges();
        public XString locationName = new XString();
        public XString ambushStartText = new XString();
        public XString aa_missionId = new XString();

        /// <summary>
        /// Fields not assigned here keep the C# defaults of 0, false or null. For example,
        /// missionId stays 0, and 0 passes the missionId &gt;= 0 test in AfterSceneActivity, so the
        /// tunnel command is sent unless a negative id is assigned.
        /// </summary>
        public SAssignedData()
        {
            pClientSide = null;
            pEnemySide = null;
            pBossType = null;
            pSquadType = null;
            pScriptType = null;
            civilianCount = 0;
            rewardMoney = 0;
            rewardXp = 0;
            timeXpMultiX3Sec = 0;
            timeXpMultiX2Sec = 0;
            isAmbush = false;
            isTranquillize = false;
            isWarTimerEnabled = false;
            isCivilianKillingPenalty = false;
            isCivilianKillingForbidden = false;
            isBossKillingFirst = false;
            isBossKillingWin = false;
            willInformantUnlockOnLevelUp = false;
            hasToUnionToSquad = false;
            isTargetting = false;
            isRevenge = false;
            isFrinedGated = false;
            isWeaponGated = false;
            weaponGatedCategory = 0;
            maxCameraHorzAngle = 90f;
            maxCameraVertAngle = 45f;
        }
    }

    /// <summary>
    /// Final outcome of the mission; IsPlayerWin maps it to win or loss, and AfterSceneActivity
    /// branches on that.
    /// </summary>
    private EBountyResult m_bountyResult;
    private bool m_havePlayerdWon;
    /// <summary>
    /// Set by OnBossTranquillized; AfterSceneActivity reads it only on the win path to choose
    /// RESULT_BOSS_TRANQ.
    /// </summary>
    private bool m_wasBossTranquillized;
    /// <summary>
    /// This and the counters below are per-mission. They grow through the On* and Add* methods and
    /// return to 0 only in CleanHuntingStatistic.
    /// </summary>
    private int m_xpGained;
    private int m_enemyKilledCount;
    private int m_enemyTranquillizedCount;
    private int m_enemyEscapedCount;
    private bool m_wasLevelUp;
    private int m_primaryWeaponHits;
    private int m_secondaryWeaponHits;
    private int m_primaryWeaponKills;
    private int m_secondaryWeaponKills;
    private int m_headshots;
    /// <summary>
    /// Starts with a default instance so the getters can be called before any SetHuntingData,
    /// returning the SAssignedData defaults.
    /// </summary>
    private SAssignedData m_huntingData = new SAssignedData();

    /**
    * \brief	C working class hunting information constructor
    */
    public CHuntingInfo()
    {
        // Default to a defeat result so that if the mission never reports an outcome, IsPlayerWin
        // returns false and no reward is paid.
        m_bountyResult = EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT; // It's bad state in case of application fails
        m_havePlayerdWon = false; // It's bad state in case of application fails
        m_wasBossTranquillized = false;
        m_wasLevelUp = false;
    }

    public void ChangeReputation()
    {
    }

    /**
    * \brief	Call after hunting
    */
    public void AfterSceneActivity()
    {
        // Runs once when a mission ends. Losses record the last result and post leaderboards, then
        // return early. Wins also pay money and pistol ammo and log analytics before posting.
        DRADARIA_Player player = DRADARIA_Player.GetInstance();

        // Every finished contract counts toward total bounties, win or lose, so this runs before
        // the early return for a loss.
        player.GetGameStats().AddTotalBounties(1);

        // do reputatoin calculations
        ChangeReputation();

        // May be null; the weapon-gated block below is skipped when no weapon is estimated, even
        // on a gated mission.
        CDH_Weapon pWeapon01 = DRADARIA_Player.GetInstance().GetEstimatedWeapon();
        // On a weapon-gated mission the player's ammo for the estimated weapon is overwritten with
        // its estimated count, whether the mission was won or lost.
        if (pWeapon01 != null && m_huntingData.isWeaponGated)
        {
            int cnt = DRADARIA_Player.GetInstance().GetEstimatedWeaponAmmonCount();

            CAmmo pAmmo = pWeapon01.GetActiveAmmo();
            player.SetAmmoCount(pAmmo, cnt);
            if (IsPlayerWin())
            {
                // The weapon's integer category is cast to the enum only to get a readable name
                // for the analytics event.
                CGameAnalytics.logWeaponGatedCompleted(CDH_Weapon.GetWeaponCategoryName((CDH_Weapon.EWeaponCategory)pWeapon01.GetCategory()));
            }
        }

        if (IsPlayerWin() == false)
        {
            // A lost ambush is still recorded as RESULT_BOSS_KILLED rather than RESULT_FAIL.
            if (m_huntingData.isAmbush)
            {
                player.SetLastHuntResult(EHuntResult.RESULT_BOSS_KILLED);
            }
            else
            {
                player.SetLastHuntResult(EHuntResult.RESULT_FAIL);
            }
            // Leaderboards are posted on a loss too, because totals such as bounties may have
            // changed.
            UpdateLeaderboards();
            return;
        }
        if (m_huntingData.isFrinedGated)
        {
            // Log with the current friend-gated mission id before advancing it. Reversing these
            // two calls would log the next mission's id.
            CGameAnalytics.logFriendsGatedCompleted(player.GetCurrentFriendGatedMissionID());

            // update id for next mission
            DRADARIA_Player.GetInstance().SetNextFriendGatedMissionID();
        }

        // Tranquillizing the boss takes precedence over killing it when both apply.
        if (m_wasBossTranquillized)
            DRADARIA_Player.GetInstance().SetLastHuntResult(EHuntResult.RESULT_BOSS_TRANQ);
        else
            DRADARIA_Player.GetInstance().SetLastHuntResult(EHuntResult.RESULT_BOSS_KILLED);

        // Success count and the escaped and tranquillized totals reach the lifetime stats only on
        // a win, because a loss returned above.
        DRADARIA_Player.GetInstance().GetGameStats().AddSuccessBounties(1);
        DRADARIA_Player.GetInstance().GetGameStats().AddEnemyEscaped(m_enemyEscapedCount);
        DRADARIA_Player.GetInstance().GetGameStats().AddEnemyTranquillized(m_enemyTranquillizedCount);

        // money
        GlobalFunctions.ASSERT(m_huntingData.pBossType != null, "Invalid boss pointer");
        // Pays the current rewardMoney, which reflects any ReduceRewardMoney calls. A reward of
        // 100 reduced by 150 pays 0.
        DRADARIA_Player.GetInstance().AddMoney(m_huntingData.rewardMoney);
        // Logged with the same amount, so a fully reduced reward still logs a change of 0.
        CGameAnalytics.logCurrencyChange((XString)"00_mission reward", m_huntingData.rewardMoney, CGameAnalytics.ECurrencyType.CASH);

        // some pistol ammo packs
        int baseAmmoAward = App.DGH().GetGameConfig().GetIntegerValueByToken("BASE_PISTOL_AMMO_PACKS_AWARD", true);
        CAmmo pistolAmmo = App.AmmoManager().GetAmmoByType((XString)"pistol");
        GlobalFunctions.ASSERT(pistolAmmo != null, "Can't find pistol ammo");
        if (baseAmmoAward > 0)
        {
            DRADARIA_Player.GetInstance().IncAmmo(pistolAmmo, baseAmmoAward);
        }

        // A negative mission id skips the tunnel command.
        if (m_huntingData.missionId >= 0)
        {
            // The mission id goes out as the first parameter of the win event.
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_MissionWin, m_huntingData.missionId, null, null);
        }

        //log off hits to GameAnalytics
        CGameAnalytics.logPrimaryWeaponHits(m_primaryWeaponHits, m_huntingData.aa_missionId, App.DGH().GetGamePlayManager().GetWeapon01().getId());
        CGameAnalytics.logSecondaryWeaponHits(m_secondaryWeaponHits, m_huntingData.aa_missionId, App.DGH().GetGamePlayManager().GetWeapon02().getId());

        //log off kills to GameAnalytics
        CGameAnalytics.logPrimaryWeaponKills(m_primaryWeaponKills, m_huntingData.aa_missionId, App.DGH().GetGamePlayManager().GetWeapon01().getId());
        CGameAnalytics.logSecondaryWeaponKills(m_secondaryWeaponKills, m_huntingData.aa_missionId, App.DGH().GetGamePlayManager().GetWeapon02().getId());

        //log off headshoststo GameAnalytics
        CGameAnalytics.logHeadshots(m_headshots, m_huntingData.aa_missionId);

        // Sent after the hit, kill and headshot events, all keyed by the same analytics mission
        // id.
        CGameAnalytics.logMissionComplete(m_huntingData.aa_missionId);

        //send player data to leaderboards
        UpdateLeaderboards();
    }

    /// <summary>
    /// Replaces the mission data and resets every per-mission counter and result, so call this
    /// before each mission starts.
    /// </summary>
    public void SetHuntingData(SAssignedData data)
    {
        // Stores the caller's object itself, not a copy. Later edits such as ReduceRewardMoney
        // change that object.
        m_huntingData = data;
        // Must follow the assignment; the reset clears the result and counters but leaves the new
        // data as given.
        CleanHuntingStatistic();
    }

    /// <summary>
    /// Takes deltaCost off the reward and clamps it at zero. For example, a reward of 100 with a
    /// cost of 150 gives 0, not -50.
    /// </summary>
    public void ReduceRewardMoney(int deltaCost)
    {
        // A negative deltaCost raises the reward, because only the lower bound is clamped.
        m_huntingData.rewardMoney -= deltaCost;
        if (m_huntingData.rewardMoney < 0)
            m_huntingData.rewardMoney = 0;
    }

    public CFactionType.SReputationChanges GetReputationChanges()
    {
        // Returns the stored object, so edits by the caller change this mission's reputation data
        // directly.
        return m_huntingData.reputationChanges;
    }

    public CFactionType GetClientSide()
    {
        return m_huntingData.pClientSide;
    }

    public CFactionType GetEnemySide()
    {
        return m_huntingData.pEnemySide;
    }

    public DRADARIA_PersonType GetBossType()
    {
        return m_huntingData.pBossType;
    }

    public CSquadType GetSquadType()
    {
        return m_huntingData.pSquadType;
    }

    public CScriptType GetScriptType()
    {
        return m_huntingData.pScriptType;
    }

    public XString GetBossScreenName()
    {
        return m_huntingData.bossScreenName;
    }

    public int GetCivilianKillingPenalty()
    {
        // The penalty amount is read independently of IsCivilianKillingPenalty; callers check the
        // flag separately.
        return m_huntingData.civilianKillingPenalty;
    }

    public bool IsAmbush()
    {
        return m_huntingData.isAmbush;
    }

    public bool IsBossNeedToBeTranquillized()
    {
        return m_huntingData.isTranquillize;
    }

    public bool IsWarTimerEnabled()
    {
        return m_huntingData.isWarTimerEnabled;
    }
    /// <summary>
    /// Reads the same mission data as the other getters; all of them reflect the last
    /// SetHuntingData call.
    /// </summary>
    public bool IsCivilianKillingPenalty()
    {
        return m_huntingData.isCivilianKillingPenalty;
    }

    public bool IsCivilianKillingForbidden()
    {
        return m_huntingData.isCivilianKillingForbidden;
    }

    public bool IsBossKillingFirst()
    {
        return m_huntingData.isBossKillingFirst;
    }

    public bool IsBossKillingWin()
    {
        return m_huntingData.isBossKillingWin;
    }

    public bool IsBossSpawnWhenAllDead()
    {
        return m_huntingData.isBossSpawnWhenAllDead;
    }

    public bool HasToUnionToSquad()
    {
        return m_huntingData.hasToUnionToSquad;
    }

    public bool IsFakeBoss()
    {
        return m_huntingData.isFakeBoss;
    }

    public XString GetAmbushStartText()
    {
        return m_huntingData.ambushStartText;
    }

    public XString GetLocationName()
    {
        return m_huntingData.locationName;
    }

    public string GetAmbientResource()
    {
        return m_huntingData.ambientResource;
    }

    public int GetCivilianCount()
    {
        return m_huntingData.civilianCount;
    }

    public int GetRewardedMoney()
    {
        // After ReduceRewardMoney this is the reduced, non-negative amount that AfterSceneActivity
        // pays on a win.
        return m_huntingData.rewardMoney;
    }

    public int GetRewardedXp()
    {
        return m_huntingData.rewardXp;
    }

    public int GetMissionId()
    {
        return m_huntingData.missionId;
    }

    public int GetAlertTimeSec()
    {
        return m_huntingData.timeSecAlert;
    }

    public int GetRunAwayTimeSec()
    {
        return m_huntingData.timeSecRunAway;
    }

    /// <summary>
    /// Both XP-multiplier windows default to 0 seconds when not configured.
    /// </summary>
    public int GetXpMultiX3Sec()
    {
        return m_huntingData.timeXpMultiX3Sec;
    }
    public int GetXpMultiX2Sec()
    {
        return m_huntingData.timeXpMultiX2Sec;
    }

    public int GetLocationCameraId()
    {
        return m_huntingData.locationCameraId;
    }

    public bool WillInformantUnlockOnLevelUp()
    {
        return m_huntingData.willInformantUnlockOnLevelUp;
    }

    /// <summary>
    /// This string id, not the integer missionId, keys all the analytics events in
    /// AfterSceneActivity.
    /// </summary>
    public XString GetAAMissionId()
    {
        return m_huntingData.aa_missionId;
    }
    public float GetMaxCameraHorzAngle()
    {
        return m_huntingData.maxCameraHorzAngle;
    }
    public float GetMaxCameraVertAngle()
    {
        return m_huntingData.maxCameraVertAngle;
    }
    /// <summary>
    /// The weapon counters read here are the ones AfterSceneActivity logs on a win.
    /// </summary>
    public int GetPrimaryWeaponHits()
    {
        return m_primaryWeaponHits;
    }
    public int GetSecondaryWeaponHits()
    {
        return m_secondaryWeaponHits;
    }
    public int GetPrimaryWeaponKills()
    {
        return m_primaryWeaponKills;
    }
    public int GetSecondaryWeaponKills()
    {
        return m_secondaryWeaponKills;
    }
    public int GetHeadshots()
    {
        return m_headshots;
    }
    /// <summary>
    /// The Add* methods accept any int, including negatives, with no check; only OnReceivedXP
    /// asserts its input.
    /// </summary>
    public void AddPrimaryWeaponHits(int val)
    {
        m_primaryWeaponHits += val;
    }
    public void AddSecondaryWeaponHits(int val)
    {
        m_secondaryWeaponHits += val;
    }
    public void AddPrimaryWeaponKills(int val)
    {
        m_primaryWeaponKills += val;
    }
    public void AddSecondaryWeaponKills(int val)
    {
        m_secondaryWeaponKills += val;
    }
    public void AddHeadshots(int val)
    {
        m_headshots += val;
    }
    public bool IsTargetting()
    {
        return m_huntingData.isTargetting;
    }

    public bool IsRevenge()
    {
        return m_huntingData.isRevenge;
    }

    public bool IsWeaponGated()
    {
        return m_huntingData.isWeaponGated;
    }

    public int GetWeaponGatedCategory()
    {
        return m_huntingData.weaponGatedCategory;
    }

    /// <summary>
    /// Only the two WIN results count as a win. Any result not listed raises a CHECK and is treated
    /// as a loss.
    /// </summary>
    public bool IsPlayerWin()
    {
        switch (m_bountyResult)
        {
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT:
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_DEATH:
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_KILL_BOSS_INSTEAD_TRANQUILLIZE:
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_TRANQUILLIZE_BOSS_INSTEAD_KILL:
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_TRANQUILLIZE_MINION_INSTEAD_KILL:
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_BOSS_RUN_AWAY:
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_CIVILIAN_KILLING:
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_OUT_OF_AMMO:
                return false;
            case EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_ALL:
            case EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_BOSS:
                return true;
            default:
                // After the CHECK, control breaks out to the final return, so an unknown value
                // yields false.
                GlobalFunctions.CHECK(false, "Unknown type of bounty result");
                break;
        }
        return false;
    }

    public EBountyResult GetBountyResult()
    {
        return m_bountyResult;
    }

    /// <summary>
    /// The last call before AfterSceneActivity decides the outcome. Without any call, the reset
    /// default counts as a defeat.
    /// </summary>
    public void SetBountyResult(EBountyResult result)
    {
        m_bountyResult = result;
    }

    public int GetXpGained()
    {
        return m_xpGained;
    }

    public int GetEnemyKilledCount()
    {
        return m_enemyKilledCount;
    }

    public int GetEnemyTranquillizedCount()
    {
        return m_enemyTranquillizedCount;
    }

    public int GetEnemyEscaped()
    {
        return m_enemyEscapedCount;
    }

    public bool IsPlayerLevelUp()
    {
        return m_wasLevelUp;
    }

    /// <summary>
    /// The flag is never cleared here; only CleanHuntingStatistic at the next SetHuntingData resets
    /// it.
    /// </summary>
    public void OnPlayerLevelUp()
    {
        m_wasLevelUp = true;
    }

    public void OnReceivedXP(int gainedXp)
    {
        // XP may only be added, never taken away. A negative amount fails the assert.
        GlobalFunctions.ASSERT(gainedXp >= 0, "Incorrect ammount of gained XP");
        // Accumulates only for this mission's report; nothing in this class adds the XP to the
        // player.
        m_xpGained += gainedXp;
    }

    public void OnEnemyKilled()
    {
        // Each call counts one kill. This count is not among the stats AfterSceneActivity adds to
        // the player.
        ++m_enemyKilledCount;
    }

    public void OnEnemyTranqullized()
    {
        ++m_enemyTranquillizedCount;
    }

    /// <summary>
    /// Only the flag is set; the tranquillized-enemy counter is kept separately by
    /// OnEnemyTranqullized.
    /// </summary>
    public void OnBossTranquillized()
    {
        m_wasBossTranquillized = true;
    }

    public void OnEnemyEscaped()
    {
        ++m_enemyEscapedCount;
    }

    /// <summary>
    /// Resets only the per-mission statistics. The assigned mission data is left untouched.
    /// </summary>
    private void CleanHuntingStatistic()
    {
        // Same defeat default as the constructor, so a mission that never reports a result pays
        // nothing.
        m_bountyResult = EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT;
        m_havePlayerdWon = false;
        m_wasBossTranquillized = false;
        m_wasLevelUp = false;

        m_xpGained = 0;
        m_enemyKilledCount = 0;
        m_enemyTranquillizedCount = 0;
        m_enemyEscapedCount = 0;

        m_primaryWeaponHits = 0;
        m_secondaryWeaponHits = 0;
        m_primaryWeaponKills = 0;
        m_secondaryWeaponKills = 0;
        m_headshots = 0;
    }

    /// <summary>
    /// Posts the player's lifetime totals, not this mission's counts. The kill score is enemies
    /// killed plus targets killed.
    /// </summary>
    private bool UpdateLeaderboards()
    {
        // All five scores are lifetime values read from the player singleton at call time. They
        // therefore include the totals AfterSceneActivity added just before.
        int expScore = DRADARIA_Player.GetInstance().GetXp();
        int headshotScore = DRADARIA_Player.GetInstance().GetGameStats().GetHeadshotsNumber();
        // For example, 40 enemies killed plus 5 targets killed posts a kill score of 45.
        int killsScore = DRADARIA_Player.GetInstance().GetGameStats().GetEnemyKilled() + DRADARIA_Player.GetInstance().GetGameStats().GetTargetsKilled();
        int contractsScore = DRADARIA_Player.GetInstance().GetGameStats().GetSuccessBounties();
        int capturedScore = DRADARIA_Player.GetInstance().GetGameStats().GetEnemyTranquillized();

        // The five scores are posted in a fixed order, one item each. The method returns true
        // regardless, and AfterSceneActivity ignores the result.
        XNAConnect.SendToLeaderboard(new LeaderboardItem(XNAConnect.IdentityXP, expScore));
        XNAConnect.SendToLeaderboard(new LeaderboardItem(XNAConnect.IdentityHeadShots, headshotScore));
        XNAConnect.SendToLeaderboard(new LeaderboardItem(XNAConnect.IdentityTotalKills, killsScore));
        XNAConnect.SendToLeaderboard(new LeaderboardItem(XNAConnect.IdentityContractsCompleted, contractsScore));
        XNAConnect.SendToLeaderboard(new LeaderboardItem(XNAConnect.IdentityTotalCaptured, capturedScore));
        return true;
    }
}
