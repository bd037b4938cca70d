/*
 * Loads challenge definitions from an XML config, restores saved progress, and rotates a daily set
 * of challenges by network time. GetActiveChallenges and GetChallengeById first run
 * CheckChallengesFinishByTime. That call starts the current day's challenges when none are active,
 * or finishes them and starts the next day's once the stored finish time has passed. The day index
 * counts whole days since a fixed start time, wrapped by the highest configured day plus one.
 * State is written through the save manager after each new start, and when network time is
 * unavailable GetTimeSec returns 0 and no rotation happens.
 */
using System.Linq;




using com.zenmetor.shared;



using FlurryWP7SDK;

using System.Xml.Serialization;

using System.Net.NetworkInformation;


using Microsoft.Xna.Framework.Media;

using Microsoft.Xna.Framework;

public class CChallengeManager
{
	public const int CHALLENGES_START_TIME			= 1312934400; //Wed, 10 Aug 2011 00:00:00 GMT
	public const int SECONDS_IN_DAY					= 24*60*60;
	
	internal static string CHALLENGES_CONFIG			= "res/common/configs/challenges.xml";

	private CVector<CChallenge> m_challenges 			= new CVector<CChallenge>();
	private int m_killedUnits;
	/// <summary>
	/// Number of challenges started for the current day; 0 makes the next time check start a new
	/// day.
	/// </summary>
	private int m_activeChallengesCount;
	private int m_challengesStartTimeSec;
	private int m_challengesFinishTimeSec;
	/// <summary>
	/// Highest day number found in the config, so the day index cycles through 0..m_totalDays.
	/// </summary>
	private int m_totalDays;

	public CChallengeManager()
	{
		m_killedUnits = 0;
		
		m_activeChallengesCount = 0;		
		
		m_challengesStartTimeSec = 0;
		m_challengesFinishTimeSec = 0; 
		m_totalDays = 0;
				
		// ParseConfig must run before Load, because Load matches saved entries to m_challenges by
		// position and loads no more entries than the config holds.
		ParseConfig();
		Load();
	}
	
	public void Dispose()
	{
		DGHelper.SAFE_DELETE_VECTOR( ref m_challenges );
	}

	private void ParseConfig()
	{
		XDictionary dict = DataLoader.Instance.LoadDictFromTextFile(CHALLENGES_CONFIG, "challengelist");

		for (int i = 0, count = dict.ItemCount("challenge"); i < count; ++i)
		{
			CChallenge challenge = new CChallenge( dict.GetListItem("challenge", i) );
			m_challenges.AddElement( challenge );

			// Tracks the largest day seen; for configured days 0 through 6 this ends at 6, giving
			// a seven-day cycle.
			if ( challenge.GetDay() > m_totalDays )
			{
				m_totalDays = challenge.GetDay();
			}
		}
	}

	private void StartNewChallenges( int currentTimeSec )
	{
		DRADARIA_Player.GetInstance().GetChallengeStats().ResetStats(); //reset stats every day
		
		int newCurrentDay = GetCurrentChallengeDay( currentTimeSec );
		
		CVector<CChallenge> challenges = new CVector<CChallenge>();
		GetChallengesForDay( newCurrentDay, ref challenges );

		for(int i = 0; i < challenges.Size(); ++i)
		{
			// The finish time is the next whole-day boundary: currentTimeSec 100000 gives
			// 100000/86400 = 1, so 86400 + 86400 = 172800. It is only set when the day has at
			// least one challenge.
			m_challengesFinishTimeSec = currentTimeSec/SECONDS_IN_DAY*SECONDS_IN_DAY + SECONDS_IN_DAY;
			CChallenge challenge = challenges.ElementAt(i);
			challenge.Start( m_challengesFinishTimeSec );
		}
		// If no challenge is configured for the day, the count stays 0, so every later time check
		// starts the day again, resetting stats and saving each time.
		m_activeChallengesCount = challenges.Size();
		
		Save();
	}

	private int GetCurrentChallengeDay( int currentTimeSec )
	{
		if( m_totalDays == 0 )
		{
			return 0;
		}

		// Example: a time 10 days and 500 seconds past the start gives 10; with m_totalDays 6 that
		// wraps to 10 % 7 = 3.
		int ch_day = (currentTimeSec - CHALLENGES_START_TIME)/SECONDS_IN_DAY;
		ch_day %= m_totalDays + 1;
		return ch_day;
	}
	
	private void GetChallengesForDay( int day, ref CVector<CChallenge> challenges )
	{
		for( int i = 0; i < m_challenges.Size(); ++i )
		{
			CChallenge ch = m_challenges.ElementAt(i);
			if( ch.GetDay() == day )
			{
				challenges.AddElement( ch );
			}
		}
	}
	
	public uint GetTimeSec()
	{
		uint unixTime = ICStdUtil.GetTimeSeconds();

		CNGSSession session = CNGS.GetInstance().GetLocalUser().GetSession();

		// Only network time is used; the local reading above is discarded in both branches, and 0
		// tells callers to leave challenges unchanged.
		bool needUpdate = App.IsNetTimeAvailable();
		if( needUpdate )
		{
			unixTime = (uint)session.getNetworkCurrentTimeSeconds();
		}
		else
		{
			//when offline or time sync timeout occured.. we can't recieve or sync time.. its better to disable challenges
			return 0; 
		}
		
		return unixTime - 32400; //Correcting time, to get UTC (Standard Time)
	}

	public CVector<CChallenge> GetActiveChallenges()
	{
		CheckChallengesFinishByTime();
	
		CVector<CChallenge> activeChallenges = new CVector<CChallenge>();
		for(int i = 0; i < m_challenges.Size(); ++i)
		{
			CChallenge thisChallenge = m_challenges.ElementAt(i);
			if(thisChallenge.IsActive())
			{
				// Every returned challenge gets CheckOverride before it is handed out, as in
				// GetChallengeById.
				thisChallenge.CheckOverride();
				activeChallenges.AddElement( thisChallenge );
			}
		}
		return activeChallenges;
	}
	
	public CChallenge GetFriendChallenge( int friend_id, int mission_id )
	{
		return null;
	}
	
	public CChallenge GetChallengeById( int challengeId )
	{
		CheckChallengesFinishByTime();
	
		// The check compares the count with the id, but the match is still found by GetId in the
		// linear search below, so an id with no match also returns null.
		if( !GlobalFunctions.CHECK( m_challenges.Size() >= challengeId, "Trying to get missing challenge" ) )
		{
			return null;
		}
			
		for(int i = 0; i < m_challenges.Size(); ++i)
		{
			CChallenge challenge = m_challenges.ElementAt(i);
			if(challenge.GetId() == challengeId)
			{
				challenge.CheckOverride();
				return challenge;
			}
		}
		
		return null;
	}
	
	public bool IsChallengeActive( int challengeId )
	{
		CChallenge thisChallenge = GetChallengeById( challengeId );
		return thisChallenge != null && thisChallenge.IsActive();
	}

	public int GetCurrentChallengeDay()
	{
		// Uses the corrected network time from GetTimeSec.
		return GetCurrentChallengeDay( (int)GetTimeSec() );
	}

	public void Update()
	{
		// Only completion is checked here; time-based finishing and restarting happen in
		// CheckChallengesFinishByTime.
		for(int i = 0; i < m_challenges.Size(); ++i)
		{
			CChallenge challenge = m_challenges.ElementAt(i);
			if(challenge.IsActive())
			  challenge.CheckCompletion();
		}
	}

	public void Save()
	{
		XDictionary root = App.SaveManager().GetRootElement( CSaveManager.RootType.Challenges, true );

		// A fresh dictionary replaces root["challenges"] on every save, with challenges written in
		// config order, which Load relies on.
		XDictionary challengesDict = new XDictionary();
		
		challengesDict.AddInt( "active_challenges_count", m_activeChallengesCount );
		challengesDict.AddInt( "challenges_finish_time", m_challengesFinishTimeSec );
		
		for (int p_id = 0; p_id < m_challenges.Size(); ++p_id)
		{
			CChallenge challenge = m_challenges.ElementAt( p_id );
			XDictionary challengeDict = new XDictionary();
			challenge.Save( challengeDict );
			challengesDict.AddListItem( "challenge", challengeDict );
		}
		
		root["challenges"] = challengesDict;

		// The file is written on the save manager's next update rather than immediately.
		App.SaveManager().SaveOnNextUpdate(CSaveManager.RootType.Challenges, false);
	}

	public void Load()
	{
		XDictionary root = App.SaveManager().GetRootElement(CSaveManager.RootType.Challenges, false);
		XDictionary challengesDict = root.Dict("challenges");
		if (challengesDict != null)
		{
			// Missing values default to 0, so with no saved data the first time check starts a new
			// day.
			m_activeChallengesCount = CXmlHelper.GetAttributeValueOrUseDefault( challengesDict, "active_challenges_count", "0" ).ToInt();
			m_challengesFinishTimeSec = CXmlHelper.GetAttributeValueOrUseDefault( challengesDict, "challenges_finish_time", "0" ).ToInt();
				
			for (int c = 0, count = challengesDict.ItemCount("challenge"); c < count && c < m_challenges.Size(); ++c)
			{
				XDictionary challengeDict = challengesDict.GetListItem("challenge", c);
				// Saved challenges are matched by index, so reordering or removing entries in the
				// config puts saved state on the wrong challenge. Saved entries beyond the config
				// are skipped.
				CChallenge challenge = m_challenges.ElementAt(c);
				challenge.Load( challengeDict );
			}
		}		
	}

	public void CheckChallengesFinishByTime()
	{
		uint currentTimeSec = GetTimeSec();
		// 0 means no network time, so nothing is finished or started.
		if(currentTimeSec == 0)
		{
			return;
		}
		
		if(m_activeChallengesCount == 0)
		{
			// Also set inside StartNewChallenges, but only when the day has challenges; setting it
			// here covers a day with none.
			m_challengesFinishTimeSec = (int)currentTimeSec/SECONDS_IN_DAY * SECONDS_IN_DAY + SECONDS_IN_DAY;
			StartNewChallenges( (int)currentTimeSec );
		}
		else if(m_activeChallengesCount > 0 && currentTimeSec > m_challengesFinishTimeSec)
		{
			for(int i = 0; i < m_challenges.Size(); ++i)
			{
				CChallenge challenge = m_challenges.ElementAt(i);
				if( challenge.IsActive() )
					challenge.Finish();
			}
			
			m_challengesFinishTimeSec = (int)currentTimeSec/SECONDS_IN_DAY * SECONDS_IN_DAY + SECONDS_IN_DAY;
			
			StartNewChallenges( (int)currentTimeSec );
		}
	}

	public int GetChallengesFinishTime()
	{
		CVector<CChallenge> activeChallenges = GetActiveChallenges();
			
		if( activeChallenges.Size() > 0 )
		{
			CChallenge challenge = activeChallenges.ElementAt(0);
			// Every challenge started together receives the same finish time, so the first active
			// one stands for all; 0 when none are active.
			return challenge.GetFinishTime();
		}
		
		return 0;
	} 
}
