/*
 * Extends the basic session data with trip time in milliseconds, a clean-kill flag, GPS map bytes
 * buffered in a DataOutputStream, and a stack of awarded achievements. OnAchievementReach pushes
 * achievements and GetAwardedAchievement pops them last-in-first-out. Serialize appends to the
 * base data the clean-kill flag, the achievement vector and, only while a game is in progress, a
 * length-prefixed copy of the map bytes; DeSerialize reads them back in that order. Trip time is
 * not serialized. Starting a game clears all of this state through ResetImpl.
 */
using com.zenmetor.shared;


// Implements serialization functionality
public class CDH_GameDayData
	: CDH_BasicGameData
{
//members
	// time is in ms
	int m_hunting_trip_time_ms;
	DataOutputStream m_gps_map_data = new DataOutputStream();
	CVector<CAchievements.achievements_type_t>	m_awarded_achievements = new CVector<CAchievements.achievements_type_t>();
    bool m_is_clean_kill;

    public CDH_GameDayData()
    {
        m_hunting_trip_time_ms = 0;
        m_is_clean_kill = true;
    }

    public override void Dispose()
    {
        base.Dispose();
    }
    /// <summary>
    /// Divides milliseconds by 60000.
    /// </summary>
    public int GetHuntingTripTimeInMinutes() { return m_hunting_trip_time_ms/60000; }
    /// <summary>
    /// The minutes getter uses integer division, e.g. 150000 ms gives 2.
    /// </summary>
    public void SetHuntingTripTimeMS(int timeMS) { m_hunting_trip_time_ms = timeMS; }

    public JDataInputStream GetGPSMapData()
    {
        // An empty buffer yields a stream over no data, and GetData is never called.
        if (m_gps_map_data.GetDataSize() <= 0)
            return new JDataInputStream((byte[])null, 0);

        byte[] data = m_gps_map_data.GetData();
        int nDataSize = (int)m_gps_map_data.GetDataSize();

        return new JDataInputStream(data, nDataSize);
    }

    public void SetGPSMapData(ref byte[] data, uint size)
    {
        // Clearing first makes the new bytes replace the old map rather than append to it.
        resetMapData();
        m_gps_map_data.write(data, size);
    }

    public bool IsCleanKill() { return m_is_clean_kill; }
    public void ClearCleanKillFlag() { m_is_clean_kill = false; }

    public CAchievements.achievements_type_t GetAwardedAchievement()
    {
        CAchievements.achievements_type_t retAchievement = CAchievements.achievements_type_t.ACHIEVEMENT_NONE;
        if(!m_awarded_achievements.IsEmpty())
        {
            // Last in, first out: if A and then B were reached, B is returned and removed first.
            int lastIdx = m_awarded_achievements.Size() - 1;
            retAchievement = m_awarded_achievements.ElementAt(lastIdx);
            m_awarded_achievements.RemoveElementAt(lastIdx);
            
        }
        // ACHIEVEMENT_NONE signals an empty stack. OnAchievementReach refuses that value, so it
        // can never be mistaken for a stored entry.
        return retAchievement;
    }

    public void OnAchievementReach(CAchievements.achievements_type_t achType)
    {
        if (achType != CAchievements.achievements_type_t.ACHIEVEMENT_NONE)
		{
			m_awarded_achievements.AddElement(achType);
		}
    }

    public bool HasAwardedAchievements()
    {
        return !m_awarded_achievements.IsEmpty();
    }

    public override void Serialize(DataOutputStream dos)
    {
        base.Serialize(dos);

        Serializable.SerializeValue(m_is_clean_kill, dos);
        this.SERIALIZE_VECTOR<CAchievements.achievements_type_t>(m_awarded_achievements, dos, false);

        if (IsGameInProgress()) {
            // Save GPS map data
            int dataSize = (int)m_gps_map_data.GetDataSize();
            // The length prefix tells DeSerialize exactly how many bytes follow.
            dos.writeInt(dataSize);
            dos.write(m_gps_map_data.GetData(), (uint)dataSize);
        }
    }

    public override void DeSerialize(JDataInputStream jdis)
    {
        base.DeSerialize(jdis);

        Serializable.DeSerializeValue(ref m_is_clean_kill, jdis);
        this.DESERIALIZE_VECTOR<CAchievements.achievements_type_t>(ref m_awarded_achievements, jdis, false);

        if (IsGameInProgress())
        {
            // Clearing before reading keeps restored bytes from being appended to an existing map.
            resetMapData();

            // Read GPS map data
            int dataSize = jdis.readInt();
            // Bytes are copied one at a time into the buffer; a stored size of 0 reads nothing.
            for (int i = 0; i < dataSize; ++i)
            {
                m_gps_map_data.writeByte(jdis.readByte());
            }
        }
    }

    protected override void ResetImpl()
    {
        resetMapData();
        m_hunting_trip_time_ms = 0;
        m_is_clean_kill = true;

        m_awarded_achievements.RemoveAllElements();
    }

    protected override void FinishGameImpl()
    {

    }

    protected override void StartGameImpl()
    {
        // Every game start returns the map, the trip time, the clean-kill flag (back to true) and
        // the achievement stack to their initial state.
        ResetImpl();
    }

    public void resetMapData()
    {
        m_gps_map_data.clear();
    }
}
