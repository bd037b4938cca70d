/*
 * Loads every mission node from the missions configuration file once, at construction, and keeps
 * the missions in file order. Missions can then be fetched by position or by their own id, and
 * Dispose frees the list.
 */
using com.zenmetor.shared;
public class CMissionManager
{
    internal static string MISSION_FILENAME = "res/common/configs/missions.xml";
    CVector<CMission> m_mission = new CVector<CMission>();

    public CMissionManager()
    {
        XDictionary allMissionsRoot = DataLoader.Instance.LoadDictFromTextFile(MISSION_FILENAME, "missionlist");
        GlobalFunctions.ASSERT(allMissionsRoot != null, "Can't load mission's data file");

        // The mission entries sit directly under the loaded root.
        XDictionary missionsNodes = allMissionsRoot;
        GlobalFunctions.ASSERT(missionsNodes != null, "No missions tag in missions.xml");

        int count = missionsNodes.ItemCount("mission");
        for (int i = 0; i < count; ++i)
        {
            XDictionary oneMissionNode = missionsNodes.GetListItem("mission", i);
            GlobalFunctions.ASSERT(oneMissionNode != null, "No one mission node was found in xml-file");
            CMission mission = new CMission(oneMissionNode);
            m_mission.AddElement(mission);
        }
    }

    public virtual void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR(ref m_mission);
    }

    public CMission GetMission(int index)
    {
        // The index is a position in file order, from 0 to getMissionsCount() - 1.
        GlobalFunctions.ASSERT(index >= 0 && index < m_mission.Size(), "Wrong index");
        return m_mission.ElementAt(index);
    }

    public CMission GetMissionById(int id)
    {
        GlobalFunctions.ASSERT(id >= 0, "Wrong mission id");
        // Linear scan that returns the first mission whose id matches; with no match it asserts
        // and returns null.
        for (int i = 0; i < m_mission.Size(); ++i)
        {
            if (m_mission[i].GetId() == id)
                return m_mission[i];
        }
        GlobalFunctions.ASSERT(false, "No mission with this id");
        return null;
    }

    public int getMissionsCount() { return m_mission.Size(); }
}
