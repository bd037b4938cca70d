/// <summary>
/// Gives one access point to the game state held in CDH_PlayerData. It tracks the current game type
/// and the new-game and new-day flags. Most getters and setters forward to the game data for the
/// current type, so SetGameType decides which data they touch. StartGame only begins a fresh game
/// when none is in progress. Otherwise it reuses the stored game data. Weapon equips log an
/// analytics event and call Save, and Save also runs from Dispose and OnApplicationClose.
/// </summary>
public class GamePlayManager
{
    /// <summary>
    /// The three resource names for one region of a location.
    /// </summary>
    private class RegionResourceDesc
    {
        public string m3g = "";
        public string anm = "";
        public string map = "";

        public RegionResourceDesc()
        {
        }
    }

    /// <summary>
    /// A location's name resource ID plus its regions. region(id) indexes them in the order
    /// addRegion added them.
    /// </summary>
    private class LocationResourceDesc
    {
        public LocationResourceDesc(string nameResID)
        {
            m_nameResID = nameResID;
        }

        public void Dispose()
        {
            m_regions.Clear();
        }

        public void addRegion(string m3g, string anm, string map)
        {
            RegionResourceDesc region = new RegionResourceDesc();
            region.m3g = m3g;
            region.anm = anm;
            region.map = map;
            m_regions.AddElement(region);
        }

        public int regionsCount()
        {
            return m_regions.Size();
        }

        public RegionResourceDesc region(int id)
        {
            return m_regions.ElementAt(id);
        }

        public string nameResID()
        {
            return m_nameResID;
        }

        private com.zenmetor.shared.CVector<RegionResourceDesc> m_regions = new com.zenmetor.shared.CVector<RegionResourceDesc>();
        private string m_nameResID = "";
    }

    public GamePlayManager()
    {
        m_game_type = game_type_t.GAME_TYPE_NONE;
        m_isNewGame = false;
        m_isNewDay = true;
    }

    public void Dispose()
    {
        Save();
    }

    public void init()
    {
        Load();
    }

    public game_type_t GetGameType()                           { return m_game_type; }
    public void SetGameType(game_type_t game_type)             { m_game_type = game_type; }

    public CDH_PlayerData GetPlayerData() { return m_player_data; }

    /// <summary>
    /// Both flags are reset on every call. Only when no game is in progress does this set the
    /// location, start the game, count a hunting trip and prepare the day. PrepareHuntDay then sets
    /// the type to FREE_HUNT, so a fresh game ends with that type whatever gameType was.
    /// </summary>
    public void StartGame(game_type_t gameType, ref XString locationName)
    {
        m_isNewGame = false;
        m_isNewDay = true;

        // Must come before GetGameData(), which picks its data by the current game type.
        SetGameType(gameType);

        if (!GetGameData().IsGameInProgress())
        {
            m_isNewGame = true;

            GetGameData().setLocationName(ref locationName);

            GetGameData().StartGame();

            GetPlayerData().IncHuntingTripTimes();

            PrepareHuntDay();
        }
    }

    public void ResetGame(game_type_t gameType)
    {
        GetGameData(gameType).Reset();
    }

    /// <summary>
    /// Resets only the FREE_HUNT game data. It also resets player data and the weapons manager's
    /// data.
    /// </summary>
    public void Reset()
    {
        ResetGame(game_type_t.GAME_TYPE_FREE_HUNT);
        GetPlayerData().reset();
        App.WeaponsManager().resetData();
    }

    public void FinishGame(bool isGameLoosed)
    {
        GetGameData().FinishGame(isGameLoosed);
    }

    public void BreakGame()
    {
    }

    public CDH_BasicGameData GetGameData()
    {
        return GetGameData(GetGameType());
    }

    public CDH_BasicGameData GetGameData(game_type_t gameType)
    {
        return GetPlayerData().GetGameData(gameType);
    }

    public int GetGDScores()
    {
        int scores = 0;

        return scores;
    }

    public CAchievements GetAchievements()
    {
        return GetPlayerData().GetAchievements();
    }

    /// <summary>
    /// Goes through the global manager reached by App.DGH(), not this instance. The cast throws
    /// InvalidCastException if the current game data is not a CDH_GameDayData.
    /// </summary>
    public int GetHuntingTripTimeInMinutes()
    {
        return ((CDH_GameDayData)App.DGH().GetGamePlayManager().GetGameData()).GetHuntingTripTimeInMinutes();
    }

    public void SetHuntingTripTimeMS(int timeMS)
    {
        ((CDH_GameDayData)App.DGH().GetGamePlayManager().GetGameData()).SetHuntingTripTimeMS(timeMS);
    }

    public void OnApplicationClose()
    {
        Save();
    }

    /// <summary>
    /// isNewGame is true only after a StartGame call that began a fresh game. isNewDay stays true
    /// after each StartGame until resetNewDay is called.
    /// </summary>
    public bool isNewGame()      { return m_isNewGame; }
    public bool isNewDay()       { return m_isNewDay; }
    public void resetNewDay()    { m_isNewDay = false; }

    protected virtual void Serialize(ref DataOutputStream dos)
    {
    }

    protected virtual void DeSerialize(JDataInputStream jdis)
    {
    }

    private void Save()
    {
    }

    private void Load()
    {
    }

    private void PrepareHuntDay()
    {
        // Free Hunt
        SetGameType(game_type_t.GAME_TYPE_FREE_HUNT);
    }

    // weapons
    public CDH_Weapon GetWeapon01()
    {
        return GetGameData().GetWeapon01();
    }

    public CDH_Weapon GetWeapon02()
    {
        return GetGameData().GetWeapon02();
    }

    public CDH_Weapon GetActiveWeapon()
    {
        return GetGameData().GetActiveWeapon();
    }

    public void SetWeapon01(int weaponID)
    {
        // The item name is the ID as two digits, an underscore, then the weapon name. For example,
        // ID 7 gives "07_" followed by the name.
        XString itemName = XString.Format("{0}_{1}", new object[] { weaponID.ToString("00"), App.WeaponsManager().getWeaponById(weaponID).getName().ToChar() });

        // A positive points price is logged as CASH with that price. Otherwise the credits price
        // is logged as CREDITS. Logging happens before the slot changes.
        if (App.WeaponsManager().getWeaponById(weaponID).getPricePoints() > 0)
        {
            CGameAnalytics.logItemEquipped(itemName, App.WeaponsManager().getWeaponById(weaponID).getPricePoints(), CGameAnalytics.ECurrencyType.CASH);
        }
        else
        {
            CGameAnalytics.logItemEquipped(itemName, App.WeaponsManager().getWeaponById(weaponID).getPriceCredits(), CGameAnalytics.ECurrencyType.CREDITS);
        }
        GetGameData().SetWeapon01(weaponID);
        Save();
    }

    public void SetWeapon02(int weaponID)
    {
        // Same naming and currency rule as SetWeapon01, applied to the second slot.
        XString itemName = XString.Format("{0}_{1}", new object[] { weaponID.ToString("00"), App.WeaponsManager().getWeaponById(weaponID).getName().ToChar() });

        if (App.WeaponsManager().getWeaponById(weaponID).getPricePoints() > 0)
        {
            CGameAnalytics.logItemEquipped(itemName, App.WeaponsManager().getWeaponById(weaponID).getPricePoints(), CGameAnalytics.ECurrencyType.CASH);
        }
        else
        {
            CGameAnalytics.logItemEquipped(itemName, App.WeaponsManager().getWeaponById(weaponID).getPriceCredits(), CGameAnalytics.ECurrencyType.CREDITS);
        }

        GetGameData().SetWeapon02(weaponID);
        Save();
    }

    public void SetActiveWeapon(int weaponID)
    {
        GetGameData().SetActiveWeapon(weaponID);
    }

    public void SwitchWeapons()
    {
        GetGameData().SwitchWeapons();
        App.DGH().getCSwerveGame().onWeaponSwitch();
        // Runs after the swap, so the logged weapon ID is the newly active one.
        CGameAnalytics.logSwitchWeapon(App.HuntingInfo().GetAAMissionId(), App.DGH().GetGamePlayManager().GetActiveWeapon().getId());
    }

    public void RestoreAmmo()
    {
        // Restores ammo for every weapon the manager knows, not just the two equipped ones.
        com.zenmetor.shared.CVector<CDH_Weapon> weapons = App.WeaponsManager().weapons();
        for (int i = 0; i < weapons.Size(); ++i)
        {
            weapons.ElementAt(i).restoreAmmo();
        }
    }

    // XP
    public uint GetXP()
    {
        return m_player_data.GetXP();
    }

    public uint GetXPPerLevel(int level)
    {
        return m_player_data.GetXPPerLevel(level);
    }

    public uint GetXPRemaining()
    {
        // Example: if GetXPPerLevel returns 500 for the current level and XP is 320, the result is
        // 180.
        return m_player_data.GetXPPerLevel((int)GetLevel()) - m_player_data.GetXP();
    }

    public bool AddXP(uint xp)
    {
        return m_player_data.AddXP(xp);
    }

    public uint GetLevel()
    {
        return m_player_data.GetLevel();
    }

    public bool GetLevelUp()
    {
        return m_player_data.GetLevelUp();
    }

    public void ResetLevelUp()
    {
        m_player_data.ResetLevelUp();
    }

    private game_type_t m_game_type;
    private bool        m_isNewGame;
    private bool        m_isNewDay;

    private CDH_PlayerData m_player_data = new CDH_PlayerData();
}
