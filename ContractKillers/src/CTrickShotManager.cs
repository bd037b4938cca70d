/*
 * Tracks which trick shots happened during play and turns them into an XP multiplier.
 * RegisterEvent marks an event, shows a popup, plays a sound and logs analytics. SetKillCount and
 * SetKillByExplosionCount record a group kill and register the double or triple event for it.
 * GetMultiplier multiplies the group-kill factor by the factor of every event marked so far, and
 * the marks stay set until ResetEvents clears them.
 */
using com.zenmetor.shared;

public class CTrickShotManager 
{
    /// <summary>
    /// Enum values index m_bDoesEventOccur and EVENT_COUNT sizes that array, so new events must go
    /// before EVENT_COUNT.
    /// </summary>
    public enum EEvent
	{
		EVENT_KILL_WHILE_RUNNING,
		EVENT_HEAD_SHOT_WHILE_RUNNING,
		EVENT_HEAD_SHOT_BY_TRANQUILIZE,
		EVENT_KILL_WHO_LAST_SHOT_YOU,
		EVENT_KILL_WHO_OUT_OF_RANGE,
		EVENT_KILL_ENEMY_BEHIND_COVER,
        EVENT_KILL_BOSS_WHILE_ESCAPING,
        
        EVENT_DOUBLE_KILL,
        EVENT_TRIPLE_KILL,
        
        EVENT_DOUBLE_KILL_BY_EXPLOSION,
        EVENT_TRIPLE_KILL_BY_EXPLOSION,
		
        EVENT_COUNT
    };
    
    private bool[] m_bDoesEventOccur = new bool[(int)CTrickShotManager.EEvent.EVENT_COUNT];
    private int m_killByShotCount;
	private int m_killByExplosionCount;

    public void ResetEvents() 
	{ 
		for (int i = 0; i < (int)CTrickShotManager.EEvent.EVENT_COUNT; ++i) 
		{
			m_bDoesEventOccur[i] = false;
		}
	}
	public void SetKillCount(int count)
	{
		// Recording shot kills zeroes the explosion count, and SetKillByExplosionCount does the
		// reverse, so at most one group factor in GetMultiplier exceeds 1.
		m_killByShotCount = count;
		m_killByExplosionCount = 0;
		
		int multiplier = GetGroupKillingMultiplierForShot();
		XString str = new XString();
		// Two kills give 2 and register a double kill, while three or more give 3 and a triple
		// kill. Zero or one kill returns without any popup.
		if (3 <= multiplier)
		{
			str = (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_TRIPLE_KILL");
			RegisterEvent(CTrickShotManager.EEvent.EVENT_TRIPLE_KILL);
			
		}
		else if (1 < multiplier)
		{
			str = (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_DOUBLE_TAP");
			RegisterEvent(CTrickShotManager.EEvent.EVENT_DOUBLE_KILL);
		}
		else
		{
			return;
		}
		
		// RegisterEvent has already shown a popup with the event's own factor, which is 1 for
		// group-kill events, so this second popup carries the group factor.
		ShowMessage(str, multiplier);
				
	}
	public void SetKillByExplosionCount(int count)
	{
		m_killByExplosionCount = count;
		m_killByShotCount = 0;

		XString str = new XString();
		int multiplier = GetGroupKillingMultiplierForExplosion();
		// The explosion factor is only ever 1, 2 or 3, so these equality tests cover the same
		// cases as SetKillCount.
		if (3 == multiplier)
		{
			str = (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_TRIPLE_KILL_BY_EXPLOSION");
			RegisterEvent(CTrickShotManager.EEvent.EVENT_TRIPLE_KILL_BY_EXPLOSION);
		}
		else if (2 == multiplier)
		{
			str = (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_DOUBLE_KILL_BY_EXPLOSION");
			RegisterEvent(CTrickShotManager.EEvent.EVENT_DOUBLE_KILL_BY_EXPLOSION);
		}
		else
		{
			return;
		}
		
		ShowMessage(str, multiplier);
	}
    public void RegisterEvent(CTrickShotManager.EEvent type)
	{
        // An out-of-range type returns before the flag array is indexed.
        if(!GlobalFunctions.CHECK(((int)type >= 0) && ((int)type < (int)CTrickShotManager.EEvent.EVENT_COUNT),"Wrong event type")) 
        {
            return;
        }
        
		m_bDoesEventOccur[(int) type] = true;

        ShowMessage(GetEventName(type), GetMultiplierByEventType(type));
        
        //RES_RELEASE sound for trickshot
        App.SoundManager().PlayRandomSound("KEYSET_SOUND_TRICKSHOT_ACHIEVED", false);
        
        //  GAME ANALYTICS:
		CGameAnalytics.logTrickShotEarned(GetEventName(type));
    }
	
    public int GetMultiplier()
    {
        // Example: two shot kills with the running-kill and longshot events marked give 2 × 1 × 2
        // × 3 = 12. Double and triple events contribute a factor of 1 here, so the group kill is
        // not counted twice.
        int multiplier = GetGroupKillingMultiplierForShot() * GetGroupKillingMultiplierForExplosion();
        
		for (int i = 0; i < ((int)CTrickShotManager.EEvent.EVENT_COUNT); ++i)
		{
			multiplier *= GetMultiplierByEventType((CTrickShotManager.EEvent)i);
		}
		return multiplier;
    }
	
	private int GetGroupKillingMultiplierForShot()
	{
        // Counts above 2 give 3, a count of 2 gives 2, and anything else, including 0 and
        // negatives, gives 1.
        if(m_killByShotCount > 2)
		{
			return 3;
		}
        if(m_killByShotCount > 1)
		{
			return 2;
		}
		return 1;
	}
	private int GetGroupKillingMultiplierForExplosion()
	{
		if (3 <= m_killByExplosionCount)
		{
			return 3;
		}
		if (2 == m_killByExplosionCount)
		{
			return 2;
		}
		return 1;
	}

    private int GetMultiplierByEventType(CTrickShotManager.EEvent type)
	{
        bool b;
        if((int)type < 0 || (int)type >= (int)CTrickShotManager.EEvent.EVENT_COUNT)
        {
            b = false;
        }
        else
        {
            b = true;
        }
        if(!GlobalFunctions.CHECK(b,"Wrong event type")) 
        {
            return 1;
        }
        // Unmarked events, and the group-kill events that have no case below, give 1.
        if(m_bDoesEventOccur[(int) type])
        {
            switch(type)
            {
                case CTrickShotManager.EEvent.EVENT_KILL_WHILE_RUNNING:
                return 2;
                case CTrickShotManager.EEvent.EVENT_HEAD_SHOT_WHILE_RUNNING:
                return 3;
                case CTrickShotManager.EEvent.EVENT_HEAD_SHOT_BY_TRANQUILIZE:
                return 2;
                case CTrickShotManager.EEvent.EVENT_KILL_WHO_LAST_SHOT_YOU:
                return 2;
                case CTrickShotManager.EEvent.EVENT_KILL_WHO_OUT_OF_RANGE:
                return 3;
                case CTrickShotManager.EEvent.EVENT_KILL_ENEMY_BEHIND_COVER:
                return 2;
                case CTrickShotManager.EEvent.EVENT_KILL_BOSS_WHILE_ESCAPING:
                return 3;
            }
        }
        return 1;
    }
    
    private XString GetEventName(CTrickShotManager.EEvent type)
	{
        GlobalFunctions.ASSERT(((int)type >= 0) && ((int)type < (int)CTrickShotManager.EEvent.EVENT_COUNT), 
                "Wrong event type");
		// The default case, reached only by EVENT_COUNT or values outside the enum, falls back to
		// the running-kill text.
		switch(type)
		{
			case CTrickShotManager.EEvent.EVENT_KILL_WHILE_RUNNING:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_RUNNING_RED");
            case CTrickShotManager.EEvent.EVENT_HEAD_SHOT_WHILE_RUNNING:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_BULLS_EYE");
            case CTrickShotManager.EEvent.EVENT_HEAD_SHOT_BY_TRANQUILIZE:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_NAP_TIME");
            case CTrickShotManager.EEvent.EVENT_KILL_WHO_LAST_SHOT_YOU:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_REVENGE");
            case CTrickShotManager.EEvent.EVENT_KILL_WHO_OUT_OF_RANGE:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_LONGSHOT");
            case CTrickShotManager.EEvent.EVENT_KILL_ENEMY_BEHIND_COVER:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_SEEKING_BULLET");
            case CTrickShotManager.EEvent.EVENT_KILL_BOSS_WHILE_ESCAPING:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_FAST_SHOT");
            case CTrickShotManager.EEvent.EVENT_DOUBLE_KILL:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_DOUBLE_TAP");
            case CTrickShotManager.EEvent.EVENT_TRIPLE_KILL:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_TRIPLE_KILL");
            case CTrickShotManager.EEvent.EVENT_DOUBLE_KILL_BY_EXPLOSION:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_DOUBLE_KILL_BY_EXPLOSION");
            case CTrickShotManager.EEvent.EVENT_TRIPLE_KILL_BY_EXPLOSION:
            return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_TRIPLE_KILL_BY_EXPLOSION");
			default:
			return (XString)Window.ResString("IDS_GAME_PLAY_TRICKSHOT_RUNNING_RED");
        }
    }
    
    private void ShowMessage(XString caption, int multiplier)
    { 
        XString ws;
        // The resource string serves as a format with the multiplier as its argument; the caption
        // and the formatted text go to the popup controller by reference.
        ws = XString.Format(Window.ResString("IDS_POPUP_XP_MULTIPLIER"), multiplier);
        
        App.PopupController().AddTrickShotPopup(ref caption, ref ws);    
    }
	
}
