/// <summary>
/// Holds the state of one game session: location name and region, in-progress and lost flags, the
/// previous camera index, and two weapon slot ids plus the active one. StartGame sets the
/// in-progress flag and then calls StartGameImpl. FinishGame records the lost flag and clears
/// in-progress before calling FinishGameImpl. Reset runs Init and then ResetImpl. Serialization
/// writes both flags first and the remaining fields only while a game is in progress, so
/// DeSerialize must read in the same order and branch on the flag it has just read.
/// </summary>
public abstract class CDH_BasicGameData : Serializable
{
    XString m_locationName = new XString();
    int m_locationRegion;

    bool m_is_game_in_progress;
    sbyte m_prev_camera_idx;
    bool m_is_game_loosed;

    /// <summary>
    /// Weapon ids, not slot numbers; m_weapon_active holds whichever id is currently active.
    /// </summary>
    int m_weapon_01;
    int m_weapon_02;
    int m_weapon_active;

    public CDH_BasicGameData()
    {
        m_is_game_in_progress = false;
        m_prev_camera_idx     = -1;
        m_weapon_01 = 0;
        m_weapon_02 = 1;
        m_weapon_active = 0;

        m_locationName = new XString("");
        m_locationRegion = 0;

        m_is_game_loosed = false;

        // Init assigns the same defaults again, so these lines and Init must agree.
        Init();
    }

    public virtual void Dispose()
    {
    }

    public bool IsGameInProgress() { return m_is_game_in_progress; }
    public bool IsGameLoosed() { return m_is_game_loosed; }

    public void FinishGame(bool isGameLoosed)
    {
        m_is_game_loosed      = isGameLoosed;
        m_is_game_in_progress = false;
        // The subclass hook runs after the flags change, so it already sees the game as not in
        // progress.
        FinishGameImpl();
    }
    public void StartGame()
    {
        m_is_game_in_progress = true;
        StartGameImpl();
    }

    public sbyte GetPrevCameraIdx() { return m_prev_camera_idx; }
    public void  SetPrevCameraIdx(sbyte camIdx) { m_prev_camera_idx = camIdx; }

    /// <summary>
    /// Setting slot one also makes it active, e.g. SetWeapon01(7) leaves both m_weapon_01 and
    /// m_weapon_active at 7.
    /// </summary>
    public void SetWeapon01(int weaponID) { m_weapon_01 = m_weapon_active = weaponID; }
    public void SetWeapon02(int weaponID) { m_weapon_02 = weaponID; }
    public CDH_Weapon GetWeapon01() { return GetWeaponImpl(m_weapon_01);}
    public CDH_Weapon GetWeapon02() { return GetWeaponImpl(m_weapon_02);}
    public CDH_Weapon GetActiveWeapon() { return GetWeaponImpl(m_weapon_active); }
    /// <summary>
    /// Id 0 selects slot one and any other value selects slot two, e.g. id 1 makes m_weapon_02
    /// active.
    /// </summary>
    public void SetActiveWeapon(int id) { m_weapon_active = (id == 0) ? m_weapon_01 : m_weapon_02; }

    /// <summary>
    /// Compares ids rather than slots. If both slots hold the same id, the active weapon does not
    /// change. If the active id matches neither slot, slot one is chosen.
    /// </summary>
    public void SwitchWeapons() { m_weapon_active = (m_weapon_active == m_weapon_01) ? m_weapon_02 : m_weapon_01;}

    public void Reset()
    {
        Init();
        ResetImpl();
    }

    public override void Serialize(DataOutputStream dos)
    {
        Serializable.SerializeValue(m_is_game_in_progress, dos);
        Serializable.SerializeValue(m_is_game_loosed, dos);
        // Location, camera and weapon fields are stored only for an unfinished game; DeSerialize
        // reads them under the same condition.
        if (m_is_game_in_progress)
        {
            dos.writeChar(m_locationName.ToChar() );
            Serializable.SerializeValue(m_locationRegion, dos);
            Serializable.SerializeValue(m_prev_camera_idx, dos);
            Serializable.SerializeValue(m_weapon_01, dos);
            Serializable.SerializeValue(m_weapon_02, dos);
            Serializable.SerializeValue(m_weapon_active, dos);
        }
    }

    public override void DeSerialize(JDataInputStream jdis)
    {
        Serializable.DeSerializeValue(ref m_is_game_in_progress, jdis);
        Serializable.DeSerializeValue(ref m_is_game_loosed, jdis);
        // When the restored flag is false, the fields below keep their current values.
        if (m_is_game_in_progress)
        {
            string locationName = jdis.readWChar();
            m_locationName = (XString)locationName;
            Serializable.DeSerializeValue(ref m_locationRegion, jdis);
            Serializable.DeSerializeValue(ref m_prev_camera_idx, jdis);
            Serializable.DeSerializeValue(ref m_weapon_01, jdis);
            Serializable.DeSerializeValue(ref m_weapon_02, jdis);
            Serializable.DeSerializeValue(ref m_weapon_active, jdis);
        }
    }

    protected void Init()
    {
        m_locationName = (XString)"";
        m_locationRegion = 0;

        m_is_game_in_progress = false;
        m_prev_camera_idx = -1;
        m_weapon_01 = m_weapon_active = 0;
        m_weapon_02 = 1;
        m_is_game_loosed = false;
    }

    public XString locationName() { return m_locationName; }
    public void setLocationName(ref XString locationName) { m_locationName = locationName; }
    public int locationRegion() { return m_locationRegion; }
    public void setLocationRegion(int region) { m_locationRegion = region; }

    private CDH_Weapon GetWeaponImpl(int id)
    {
        // A non-null estimated weapon from the player overrides the id, so all three weapon
        // getters then return the same object.
        CDH_Weapon weapon = DRADARIA_Player.GetInstance().GetEstimatedWeapon();
        if (weapon != null)
            return weapon;

        return App.WeaponsManager().getWeaponById(id);
    }

    protected abstract void ResetImpl();
    protected abstract void FinishGameImpl();
    protected abstract void StartGameImpl();
};
