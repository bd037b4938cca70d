/*
 * Builds the social mission list, in file order, from every "mission" item of the "missionlist"
 * dictionary in the file named by CFriendGatedMissionManager.CONFIG_FILENAME. Save writes each
 * mission with its id as a "gated_mission" list item under "gated_missions" in the save manager's
 * social-mission root, then saves that root.
 */
using com.zenmetor.shared;
using System.Linq;

public class CSocialMissionsManager
{
	#region Constants
	internal static string CONFIG_FILENAME = "res/common/configs/friends_gated_missions.xml";
	#endregion

    private CVector<CSocialMission> m_missions = new CVector<CSocialMission>();

	public CSocialMissionsManager()
	{
		// Load the data from the XML file to construct the missions
		XDictionary die = DataLoader.Instance.LoadDictFromTextFile(CFriendGatedMissionManager.CONFIG_FILENAME,"missionlist");
		GlobalFunctions.ASSERT(die != null, "Can't load friends gated mission's data file");

		for (int i = 0; i < die.ItemCount("mission"); i++)
		{
			XDictionary mission = die.GetListItem("mission", i);
			GlobalFunctions.ASSERT(mission != null, "No one mission node was found in xml-file");
			CSocialMission pMission = new CSocialMission(mission);
			m_missions.AddElement(pMission);
		}

		Load();
	}

	public void Dispose()
	{
		DGHelper.SAFE_DELETE_VECTOR<CSocialMission>(ref m_missions);
	}

	public CSocialMission GetMissionById(int id) 
	{
		// Ids are list positions in file order, so id 2 returns the third mission; a negative id
		// is not caught by this check.
		GlobalFunctions.ASSERT((m_missions.Size() > id), "Wring social mission id requested");
		return m_missions.ElementAt(id);
	}

	public void Load() 
	{
	}

	public void Save() 
	{
		XDictionary di = App.SaveManager().GetRootElement(CSaveManager.RootType.SocialMission, true);

		XDictionary gated = new XDictionary();
		for (int i=0;i<m_missions.Size();i++)
		{
			CSocialMission pMission = m_missions.ElementAt(i);
			XDictionary dictMission = new XDictionary();
			// The id is written first, then the mission adds its own fields to the same
			// dictionary.
			dictMission.AddInt("id", pMission.GetId());

			pMission.Save(dictMission);

			gated.AddListItem("gated_mission", dictMission);
			dictMission = null;

		}
		// Each save replaces the whole "gated_missions" entry rather than merging with what was
		// stored before.
		di["gated_missions"]= gated;

		App.SaveManager().Save(CSaveManager.RootType.SocialMission, true);
	}
}
