/*
 * Loads achievement definitions from the config into a dictionary keyed by name, then subscribes
 * to the XNAConnect change event and requests the service's list, which later fills in display
 * text and earned flags. Update is polled, and at most once per interval it reads player stats and
 * passes each one through CheckAchievement. CheckAchievement turns a stat into a step count and
 * passes it to GiveAchievement. GiveAchievement raises stored progress, awards the achievement on
 * the final step and saves the player. Save and Load store name and progress pairs, and Load
 * restores progress without awarding anything.
 */
using System.Collections.Generic;
using DorreVan;
using com.zenmetor.shared;

/// <summary>
/// Tracks achievement progress from the config, saves it, and awards Xbox LIVE achievements when
/// stats cross step thresholds.
/// </summary>
public class CAchievementManager
{
    public CAchievementManager()
    {
        m_lastCheckTime = 0;

        string path = ACHIEVEMENT_CONFIG;

        List<CAchievement> achievementsList = DataLoader.Instance.LoadList<CAchievement>(path);
        // The dictionary must be filled before GetAchievementsAsync, because the change handler
        // indexes it by the service's keys.
        ParseAchievements(achievementsList);

        // Removing before adding keeps one handler attached even if a manager was made before.
        XNAConnect.AchievementsChanged -= XNAConnect_AchievementsChanged;
        XNAConnect.AchievementsChanged += XNAConnect_AchievementsChanged;

        // The result arrives through AchievementsChanged, so screenName, description and the
        // earned flag stay at their config values until that event fires.
        XNAConnect.GetAchievementsAsync();
    }

    void XNAConnect_AchievementsChanged()
    {
        UpdateAchievements();
    }

    /// <summary>
    /// Each reported entry is looked up by its key, so assigning name writes back the same key the
    /// dictionary already uses.
    /// </summary>
    void UpdateAchievements()
    {
        foreach (var Achievement in XNAConnect.Instance.Achievements)
        {
            // Throws if the service reports a key missing from the config.
            CAchievement achievement = m_achievements[Achievement.Achievement.Key];
            achievement.name = Achievement.Achievement.Key;
            achievement.screenName = Achievement.Name;
            achievement.description = Achievement.Achievement.HowToEarn;
            achievement.completedDescription = Achievement.Achievement.Description;

           // isSystemEarned is only ever set to true here; an entry reported as not earned keeps
           // its previous flag.
           if(Achievement.IsEarned) 
               achievement.isSystemEarned = true;

            achievement.synced = true;
        }
    }

    /// <summary>
    /// After Clear, GetAchievementByName returns null and CheckAchievement returns early for every
    /// name until a new manager is built.
    /// </summary>
    public void Dispose()
    {
        m_achievements.Clear();
        XNAConnect.AchievementsChanged -= XNAConnect_AchievementsChanged;
    }

    public void Save(XDictionary parent)
    {
        XDictionary save = CXmlHelper.ObtainElement(parent, "achievements");

        // One "achievement" item is written per configured achievement, including those with zero
        // progress.
        foreach (CAchievement achievement in m_achievements.Values)
        {
            XDictionary a = new XDictionary();
            a.Add("name", achievement.name);
            a.AddInt("progress", achievement.currentProgress);

            save.AddListItem("achievement", a);
        }
    }

    public void Load(XDictionary root)
    {
        XDictionary saved = root.Dict("achievements");
        if (saved == null)
        {
            return;
        }

        // Saved names that are missing from the config are dropped by SetAchievementProgress, so
        // old saves load without error.
        int achSize = saved.ItemCount("achievement");
        for (int i = 0; i < achSize; ++i)
        {
            XDictionary achevement = saved.GetListItem("achievement", i);
            XString name = CXmlHelper.GetAttributeValue(achevement, "name");
            int progress = CXmlHelper.GetAttributeValue(achevement, "progress").ToInt();

            SetAchievementProgress(name, progress);
        }
    }

    /// <summary>
    /// After a gap over twice the interval, the timer resets without checking, so the first call
    /// after a long pause is skipped.
    /// </summary>
    public void Update()
    {
        // With the 1000 ms interval, a gap of 1500 ms runs a check, while a gap of 2500 ms only
        // resets the timer. Because m_lastCheckTime starts at 0, the first call after more than
        // 2000 ms of uptime is always a reset.
        if (ICStdUtil.GetUpTimeMS() - m_lastCheckTime > ACHIEVEMENTS_CHECK_INTERVAL_MS * 2)
        {
            m_lastCheckTime = ICStdUtil.GetUpTimeMS();
            return;
        }

        if (ICStdUtil.GetUpTimeMS() - m_lastCheckTime > ACHIEVEMENTS_CHECK_INTERVAL_MS)
        {
            m_lastCheckTime = ICStdUtil.GetUpTimeMS();
            CheckAllAchievements();
        }
    }

   /// <summary>
   /// The three level achievements get the same value and differ only in the val and totalProgress
   /// from their config entries.
   /// </summary>
   void CheckAllAchievements()
    {
        CPlayerGameStats gameStats = DRADARIA_Player.GetInstance().GetGameStats();
        DRADARIA_Player player = DRADARIA_Player.GetInstance();

        CheckAchievement("BOUNTY_ACHIEVE_KILL_100_BOSSES", gameStats.GetTargetsKilled());
        CheckAchievement("BOUNTY_ACHIEVE_KILL_100_ENEMIES", gameStats.GetEnemyKilled());
        CheckAchievement("BOUNTY_ACHIEVE_REACH_10_LEVEL", player.GetLvl());
        CheckAchievement("BOUNTY_ACHIEVE_REACH_20_LEVEL", player.GetLvl());
        CheckAchievement("BOUNTY_ACHIEVE_EXTERMINATOR", player.GetLvl());
        CheckAchievement("BOUNTY_ACHIEVE_500_HEADSHOTS", gameStats.GetHeadshotsNumber());
        CheckAchievement("BOUNTY_ACHIEVE_50_TIMES_WOUNDED", gameStats.GetWoundedFailBounties());
        CheckAchievement("BOUNTY_ACHIEVE_3_KILL_ONE_SHOT", gameStats.GetKillsWithOneShotBest());
        CheckAchievement("BOUNTY_ACHIEVE_FIRE_1000_ROUNDS", gameStats.GetShotsNumber());
        CheckAchievement("BOUNTY_ACHIEVE_TRANQ_500_ENEMIES", gameStats.GetEnemyTranquillized());
        CheckAchievement("BOUNTY_ACHIEVE_KILL_100_NO_MISSES", gameStats.GetKillsWithoutMissesBest());
        CheckAchievement("BOUNTY_ACHIEVE_RUNNING_HEADSHOT", gameStats.GetHeadshotsInRunning());
        CheckAchievement("BOUNTY_ACHIEVE_25_X3_XP_MULT", gameStats.GetX3MultiplierKills());
        CheckAchievement("BOUNTY_ACHIEVE_USE_100_MEDKITS", gameStats.GetMedkitsUsed());
        CheckAchievement("BOUNTY_ACHIEVE_KILL_13_IN_15_SEC", gameStats.GetKillsIn15SecBest());
        CheckAchievement("BOUNTY_ACHIEVE_UNLOCK_10_INFORMANTS", gameStats.GetInformantsUnlocked());
        CheckAchievement("BOUNTY_ACHIEVE_GET_ALL_DAILY_BONUS", player.GetDailyBonusRow());
        CheckAchievement("BOUNTY_ACHIEVE_BUY_10_WEAPONS", gameStats.GetWeaponsEarned());
        // The bool overload sends 1 when every ammo type is open and 0 otherwise, and 0 is ignored
        // as no progress.
        CheckAchievement("BOUNTY_ACHIEVE_OPEN_ALL_AMMO_TYPES", gameStats.IsAllAmmoTypesOpen());
        CheckAchievement("BOUNTY_ACHIEVE_NO_KILLS_TILL_TIMER_END", gameStats.GetPacifistMissions());
    }
    
    void CheckAchievement(string name, bool curVal)
    {
        CheckAchievement(name, curVal ? 1 : 0);
    }

    void CheckAchievement(string name, int curVal)
    {
        // Zero or negative values never give progress.
        if (curVal <= 0)
        {
            return;
        }

        if (!m_achievements.ContainsKey(name))
        {
            return;
        }

        CAchievement achievement = m_achievements[name];
        if (!GlobalFunctions.CHECK(achievement != null, "Unknown achievement"))
        {
            return;
        }

        // A finished achievement is skipped, so stats that keep growing after completion do
        // nothing.
        if (achievement.currentProgress < achievement.totalProgress)
        {
            // Steps split the target evenly; for example val 100 with totalProgress 4 gives step
            // 25, and curVal 60 gives progress 2.
            int stepSize = achievement.val / achievement.totalProgress;

            // If val is below totalProgress the step is 0, so the check stops before dividing by
            // it.
            if (!GlobalFunctions.CHECK(stepSize > 0, "Wrong step size in achievements"))
            {
                return;
            }

            // target is the stat needed for the next step; with step 25 and currentProgress 1 it
            // is 50.
            int target = (achievement.currentProgress + 1) * stepSize;

            if (curVal >= target)
            {
                // Several steps can pass in one check: with step 25 and totalProgress 4, curVal
                // 130 gives 5, which is clamped to 4 and completes the achievement.
                int progress = MathLib.Clamp(curVal / stepSize, 0, achievement.totalProgress);

                // This should hold because curVal is at least (currentProgress + 1) * stepSize, so
                // the division gives at least currentProgress + 1.
                if (!GlobalFunctions.CHECK(progress > achievement.currentProgress, "Achievement step logic works wrong"))
                {
                    return;
                }

                GiveAchievement(name, progress);
            }
        }
    }

    /// <summary>
    /// Returns true only when stored progress was actually raised; unknown names, progress that is
    /// not higher and progress past the total return false.
    /// </summary>
    bool GiveAchievement(string name, int progress = 1)
    {
        if (!GlobalFunctions.CHECK(m_achievements.ContainsKey(name), "Unknown achievement"))
        {
            return false;
        }

        CAchievement achievement = m_achievements[name];
        // Progress only goes up; an equal or lower value is ignored.
        if (achievement.currentProgress >= progress)
        {
            return false;
        }
        if (!GlobalFunctions.CHECK(progress <= achievement.totalProgress, "Achievement logic works wrong"))
        {
            return false;
        }

        achievement.currentProgress = (int)progress;

        achievement.synced = true;

        // Awarded only once total progress is reached.
        if (achievement.currentProgress >= achievement.totalProgress)
            XNAConnect.AwardAchievement(achievement.name);

        // The player is saved after every raise, not only after the final award, so partial steps
        // also persist.
        DRADARIA_Player.GetInstance().Save();

        return true;
    }

    void ParseAchievements(List<CAchievement> list)
    {
        foreach (CAchievement item in list)
        {
            // Duplicate names in the config throw on Add.
            m_achievements.Add(item.name, item);
            // m_achievementTypes keeps the config's order of names for GetAchievementTypes.
            m_achievementTypes.AddElement(item.name);
        }
    }

    /// <summary>
    /// Load sets saved progress as is, with no range check and no award.
    /// </summary>
    void SetAchievementProgress(string name, int progress)
    {
        GlobalFunctions.ASSERT(progress >= 0, "progress should be positive");
        if ( !m_achievements.ContainsKey(name) )
        {
            return;
        }

        CAchievement achievement = m_achievements[name];
        if ( achievement == null )
        {
            return;
        }

        // Progress is stored without a check against totalProgress, so a saved value above the
        // total survives and blocks further checks.
        achievement.currentProgress = (int)progress;
    }

    public CAchievement GetAchievementByName(string name)
    {
        if ( m_achievements.ContainsKey(name) )
        {
            return m_achievements[name];
        }
     
        return null;
    }

    public CVector<string> GetAchievementTypes()
    {
        return m_achievementTypes;
    }

    internal static string ACHIEVEMENT_CONFIG = "res/common/configs/achievements.xml";

    //do not query achievemnts status every frame
    public static uint ACHIEVEMENTS_CHECK_INTERVAL_MS = 1000;

    public static uint ACHIEVENENTS_RESEND_INTERVAL_MS = 60000;

    /// <summary>
    /// Keyed by the config name, which is also the key used with the service and with
    /// AwardAchievement.
    /// </summary>
    Dictionary<string, CAchievement> m_achievements = new Dictionary<string,CAchievement>();
    CVector<string> m_achievementTypes = new CVector<string>();

    /// <summary>
    /// Uptime in milliseconds of the last check or timer reset, which Update compares against both
    /// interval thresholds.
    /// </summary>
    uint m_lastCheckTime;
};
