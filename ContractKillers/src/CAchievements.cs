/*
 * Tracks which achievements the player has earned, and which were newly earned and not yet
 * acknowledged, through one lazily created shared instance. OnReach is the only way in. It accepts
 * a type once, appending it to both the reached list and the recently awarded list. Later calls
 * for the same type do nothing and return false. Callers read and then clear the recently awarded
 * list, and can query by enum or by string key; a key maps to the enum by its position in
 * achievements_keys. Both lists are saved and loaded in a fixed order.
 */
using System;
using com.zenmetor.shared;

public class CAchievements : Serializable
{
    public enum achievements_type_t
    {
        ACHIEVEMENT_NONE = -1,

        BOUNTY_ACHIEVE_KILL_100_BOSSES,
        BOUNTY_ACHIEVE_KILL_100_ENEMIES,
        BOUNTY_ACHIEVE_REACH_10_LEVEL,
        BOUNTY_ACHIEVE_REACH_20_LEVEL,
        BOUNTY_ACHIEVE_EXTERMINATOR,
        BOUNTY_ACHIEVE_500_HEADSHOTS,
        BOUNTY_ACHIEVE_50_TIMES_WOUNDED,
        BOUNTY_ACHIEVE_3_KILL_ONE_SHOT,
        BOUNTY_ACHIEVE_FIRE_1000_ROUNDS,
        BOUNTY_ACHIEVE_TRANQ_500_ENEMIES,
        BOUNTY_ACHIEVE_KILL_100_NO_MISSES,
        BOUNTY_ACHIEVE_RUNNING_HEADSHOT,
        BOUNTY_ACHIEVE_25_X3_XP_MULT,
        BOUNTY_ACHIEVE_USE_100_MEDKITS,
        BOUNTY_ACHIEVE_KILL_13_IN_15_SEC,
        BOUNTY_ACHIEVE_UNLOCK_10_INFORMANTS,
        BOUNTY_ACHIEVE_GET_ALL_DAILY_BONUS,
        BOUNTY_ACHIEVE_BUY_10_WEAPONS,
        BOUNTY_ACHIEVE_OPEN_ALL_AMMO_TYPES,

        BOUNTY_ACHIEVE_NO_KILLS_TILL_TIMER_END,

        ACHIEVEMENTS_COUNT
    };

    /// <summary>
    /// Creates the instance on first call and returns the same object afterwards, so its state
    /// persists until Reset or DeSerialize changes it.
    /// </summary>
    public static CAchievements GetInstance()
    {
        if (m_instance == null)
        {
            m_instance = new CAchievements();
        }

        return m_instance;
    }


    public CAchievements()
    {

    }

    public void Dispose()
    {

    }


    /// <summary>
    /// Returns true only the first time a valid type is reached; a repeated or out-of-range call
    /// returns false and leaves both lists unchanged.
    /// </summary>
    public bool OnReach(achievements_type_t type)
    {
        bool is_reached = isAvailable(type);

        if (is_reached)
        {
            m_reached.AddElement(type);
            m_recently_awarded.AddElement(type);
        }

        return is_reached;
    }


    public bool isUnlocked(string key)
    {
        return isUnlocked(GetType(key));
    }


    public bool isUnlocked(achievements_type_t type)
    {
        return !isAvailable(type);
    }


    public int getReachedSize()
    {
        return m_reached.Size();
    }


    public CVector<achievements_type_t> GetRecentlyAwarded()
    {
        return m_recently_awarded;
    }


    public void ClearRecentlyAwarded()
    {
        m_recently_awarded.RemoveAllElements();
    }


    /// <summary>
    /// m_reached is written before m_recently_awarded, and DeSerialize reads them in the same
    /// order, so the two methods must change together.
    /// </summary>
    override public void Serialize(DataOutputStream dos)
    {
        SERIALIZE_VECTOR<achievements_type_t>(m_reached, dos, false);
        SERIALIZE_VECTOR<achievements_type_t>(m_recently_awarded, dos, false);
    }


    override public void DeSerialize(JDataInputStream jdis)
    {
        DESERIALIZE_VECTOR<achievements_type_t>(ref m_reached, jdis, false);
        DESERIALIZE_VECTOR<achievements_type_t>(ref m_recently_awarded, jdis, false);
    }


    public void Reset()
    {
        m_reached.RemoveAllElements();
        m_recently_awarded.RemoveAllElements();
    }


    /// <summary>
    /// A type counts as available only when it lies inside the enum range and a linear scan finds
    /// it nowhere in m_reached.
    /// </summary>
    private bool isAvailable(achievements_type_t type)
    {
        // ACHIEVEMENT_NONE is -1, so it fails the first test; the ACHIEVEMENTS_COUNT sentinel
        // fails the second.
        if (type < 0 || type == achievements_type_t.ACHIEVEMENTS_COUNT)
        {
            return false;
        }

        for (int i = 0; i < m_reached.Size(); i++)
        {
            if (m_reached.ElementAt(i) == type)
            {
                return false;
            }
        }

        return true;
    }

    private achievements_type_t GetType(string key)
    {
        // The array index becomes the enum value, so entry order must match the enum:
        // "BOUNTY_ACHIEVE_REACH_10_LEVEL" sits at index 2 and maps to the enum value 2. An unknown
        // key yields ACHIEVEMENT_NONE.
        for (int i = 0; i < achievements_keys.Length; ++i)
        {
            if (key == achievements_keys[i])
            {
                return (achievements_type_t)i;
            }
        }

        return achievements_type_t.ACHIEVEMENT_NONE;
    }

    private string GetKey(achievements_type_t type)
    {
        // Precondition: type must lie between 0 and ACHIEVEMENTS_COUNT minus one, the valid array
        // indices.
        return achievements_keys[(int)type];
    }

    /// <summary>
    /// Holds twenty keys, one per enum value from 0 to 19; ACHIEVEMENTS_COUNT equals 20.
    /// </summary>
    public String[] achievements_keys = 
    {
	    "BOUNTY_ACHIEVE_KILL_100_BOSSES",
	    "BOUNTY_ACHIEVE_KILL_100_ENEMIES",
	    "BOUNTY_ACHIEVE_REACH_10_LEVEL",
	    "BOUNTY_ACHIEVE_REACH_20_LEVEL",
	    "BOUNTY_ACHIEVE_EXTERMINATOR",
	    "BOUNTY_ACHIEVE_500_HEADSHOTS",
	    "BOUNTY_ACHIEVE_50_TIMES_WOUNDED",
	    "BOUNTY_ACHIEVE_3_KILL_ONE_SHOT",
	    "BOUNTY_ACHIEVE_FIRE_1000_ROUNDS",
	    "BOUNTY_ACHIEVE_TRANQ_500_ENEMIES",
	    "BOUNTY_ACHIEVE_KILL_100_NO_MISSES",
	    "BOUNTY_ACHIEVE_RUNNING_HEADSHOT",
	    "BOUNTY_ACHIEVE_25_X3_XP_MULT",
	    "BOUNTY_ACHIEVE_USE_100_MEDKITS",
	    "BOUNTY_ACHIEVE_KILL_13_IN_15_SEC",
	    "BOUNTY_ACHIEVE_UNLOCK_10_INFORMANTS",
	    "BOUNTY_ACHIEVE_GET_ALL_DAILY_BONUS",
	    "BOUNTY_ACHIEVE_BUY_10_WEAPONS",
        "BOUNTY_ACHIEVE_OPEN_ALL_AMMO_TYPES",
        
        "BOUNTY_ACHIEVE_NO_KILLS_TILL_TIMER_END"
    };

    private CVector<achievements_type_t> m_reached = new CVector<achievements_type_t>(); // local_achievements_t
    /// <summary>
    /// Filled by OnReach alongside m_reached, but emptied on its own by ClearRecentlyAwarded, so it
    /// holds only awards not yet acknowledged.
    /// </summary>
    private CVector<achievements_type_t> m_recently_awarded = new CVector<achievements_type_t>();
    private static CAchievements m_instance;
};
