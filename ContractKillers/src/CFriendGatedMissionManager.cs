/// <summary>
/// Reads the friend-gated mission definitions from XML once, at construction, so a mission's id is
/// its index in file order. GetMissionById returns null for ids outside 0 to count − 1, after
/// reporting through CHECK.
/// </summary>
public class CFriendGatedMissionManager
{
    internal static string CONFIG_FILENAME = "res/common/configs/friends_gated_missions.xml";

    // Creation and destruction

    public CFriendGatedMissionManager()
    {
        XDictionary MissionConfig = DataLoader.Instance.LoadDictFromTextFile(CONFIG_FILENAME, "missionlist");
        GlobalFunctions.ASSERT(MissionConfig != null, "Can't load friends gated mission's data file");

        int nCount = MissionConfig.ItemCount("mission");
        for (int i = 0; i < nCount; ++i)
        {
            CFriendGatedMission mission = new CFriendGatedMission(MissionConfig.GetListItem("mission", i));
            m_missions.AddElement(mission);
        }
    }

    public void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR<CFriendGatedMission>(ref m_missions);
    }

    // Mission access
    public CFriendGatedMission GetMissionById(int id)
    {
        // For example, with 4 missions, ids 0–3 are valid, while −1 and 4 both give null.
        if (!GlobalFunctions.CHECK((id >= 0) && (id < m_missions.Size()), "Wrong id"))
            return null;

        return m_missions[id];
    }

    public int MissionCount()
    { 
        return m_missions.Size(); 
    }
    
    // Mission pool
    CVector<CFriendGatedMission> m_missions = new CVector<CFriendGatedMission>();
};
