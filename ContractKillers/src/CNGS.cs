/*
 * Central singleton for the networked game services. It holds the server URL, version string, game
 * id, factory and connection state, and builds the local user and profile manager on first use.
 * The host drives it through HandleUpdate, which ticks pending requests, the content manager,
 * overrides and the session, then runs timed message polling once the user is authenticated with a
 * valid session. Pause, Resume and Reset pass lifecycle changes on to the session, the lock
 * manager and other subsystems. SetFactory has to run before the first GetLocalUser call that is
 * meant to produce a user.
 */
using System;
using com.zenmetor.shared;
public class CNGS : CSingleton
{
    private const uint ClassId_CNGS = 31267;

    private static CSingleton mInstance = null;
	private eNetworkConnectionState m_networkConnectionState;
	private CNGSFactory m_pFactory;
	private int m_gameId;

	private static bool shouldResetPollTimer = false;
	/// <summary>
	/// Milliseconds counted since the last successful poll. It is static and Reset does not touch
	/// it.
	/// </summary>
	private static uint timeSinceLastMessagePoll = 0;
	private string m_serverURL;
	private CNGSLocalUser m_pLocalUser;
	private CProfileManager m_pProfileManager;
	private uint m_pollMessagesPeriod;
	private CStrWChar m_versionString;


    public static CNGS GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new CNGS();
        }
        return mInstance as CNGS;
    }

    public CNGS()
        : base(ClassId_CNGS)
    {
		m_pFactory = null;
		// Poll period in milliseconds. SetMessagePollPeriod(0) turns polling off, since
		// HandleUpdate polls only when the period is above zero.
		m_pollMessagesPeriod = 120000; // two minutes
		m_networkConnectionState = eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED;
		m_serverURL = null;
		m_pLocalUser = null;
		m_pProfileManager = null;
		// Returned by getVersionString until setVersion runs.
		m_versionString = (CStrWChar)"-1.-1.-1";
    }

    public virtual void Dispose()
    {
		destroy();
    }

	public void destroy()
	{
		CNGSServerRequest.DeleteAll();
	}
	
	public void setVersion(CStrWChar major, CStrWChar minor, CStrWChar micro) {
		// Joins the parts with dots, so "1", "2", "3" gives "1.2.3".
		m_versionString = major + (CStrWChar)"." + minor + (CStrWChar)"." + micro;
	}
	
	public CStrWChar getVersionString() {
		return m_versionString;
	}
	
	public void SetServerURL(String serverURL)
	{
		m_serverURL = serverURL;
	}
	
	public String GetServerURL()
	{
		return m_serverURL;
	}
	
	/// <summary>
	/// Built once, on the first call after a factory is set, from credentials read from
	/// Credentials.dat. While no factory is set, this returns null and tries again on the next
	/// call.
	/// </summary>
	public CNGSLocalUser GetLocalUser()
	{
		if (m_pLocalUser == null)
		{
			CNGSFactory factory = CNGS.GetInstance().GetFactory();
			if (factory != null)
			{

                CNGSUserCredentials creds = new CNGSUserCredentials();
                CStrWChar credentialsFile = (CStrWChar)("Credentials.dat");
				creds.readFromFile(ref credentialsFile, false);
				m_pLocalUser = factory.createLocalUser(creds);

			}
		}
		
		return m_pLocalUser;
	}
	
	public CProfileManager GetProfileManager()
	{
		if (m_pProfileManager == null)
		{
			m_pProfileManager = new CProfileManager(null);
		}
		
		return m_pProfileManager;
	}
	
	public void SetFactory(CNGSFactory pFactory)
	{
		m_pFactory = pFactory;
	}


	public CNGSFactory GetFactory()
	{
		return m_pFactory;		
	}

	/// <summary>
	/// Checks the old and new state independently. Leaving CONNECTED, or any call that sets
	/// DISCONNECTED even when already disconnected, reports an error with processString. Moving
	/// from any other state back to CONNECTED reports a restore with the old state. A call from
	/// CONNECTED to CONNECTED triggers neither.
	/// </summary>
	public void SetNetworkConnectionState(eNetworkConnectionState networkConnectionState, String processString)
	{
		eNetworkConnectionState oldNetworkConnectionState = m_networkConnectionState;
		m_networkConnectionState = networkConnectionState;
		
		CNGSLocalUser localUser = GetInstance().GetLocalUser();
		
		// Let the app deal with it
		if ((oldNetworkConnectionState == eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED && networkConnectionState != eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED)
            || m_networkConnectionState == eNetworkConnectionState.NETWORK_CONNECTION_DISCONNECTED)
		{
			localUser.CNGSHandleServerConnectionError(processString);
		}
		
		// Print out maintenance screen if needed
		if (oldNetworkConnectionState != eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED && m_networkConnectionState == eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED)
		{
			localUser.CNGSHandleServerConnectionRestore(oldNetworkConnectionState);
		}

	}
	
	public eNetworkConnectionState GetNetworkConnectionState()
	{
		return m_networkConnectionState;
	}
	
	public void ResetNGSPollTimer()
	{
		shouldResetPollTimer = true;
	}
	
	/// <summary>
	/// Takes the elapsed milliseconds. Request timing and the poll counter advance only through
	/// these calls.
	/// </summary>
	public void HandleUpdate(int timeElapsedMS)
	{
		CNGSServerRequest.HandleUpdate(timeElapsedMS);
		
		CNGSContentManager.GetInstance().HandleUpdate(timeElapsedMS);
		App.OverrideManager().HandleUpdate(timeElapsedMS);
		
		CNGSLocalUser localUser = GetLocalUser();
		if (localUser != null)
		{
			CNGSSession session = localUser.GetSession();
			if (session != null)
			{
				session.tick((uint)timeElapsedMS);
			}

			if (localUser != null
			    && localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_ZENMETOR)
			    && localUser.GetSession().isSessionKeyValid()
			    && !CNGSLoginFlow.GetInstance().IsRunning())
            {
				// Set up poll timer
				if (m_pollMessagesPeriod > 0 &&
                    timeSinceLastMessagePoll > m_pollMessagesPeriod && localUser.isReady())
				{
                    // Reached only once the counter has passed the period and the user is ready.
                    // The counter resets only if SyncAllFromServer returns true; otherwise it
                    // stays above the period and the poll is retried on the next update. With the
                    // default 120000 and 16 ms updates, a poll starts after roughly 7,500 updates.
                    if (localUser.GetMessageQueue().SyncAllFromServer())
					{
						timeSinceLastMessagePoll = 0;
						localUser.getNotificationHandler().HandleAutoPollStart();
					}
				}
				else
				{
					// Between polls, and while waiting for the user to be ready, the counter grows
					// and pending message acknowledgements are sent on each update.
					timeSinceLastMessagePoll += (uint)timeElapsedMS;
					localUser.GetMessageQueue().AckMessages();
				}
			}
		}
	}
	
	
	/// <summary>
	/// Clears the session's network time when the user is valid, and suspends the lock manager,
	/// which Resume resumes.
	/// </summary>
	public void Pause()
	{
		CNGSLocalUser localUser = GetLocalUser();
		if (localUser != null)
		{
			if (localUser.isValid())
			{
				CNGSSession session = localUser.GetSession();
				if (session != null)
				{
					session.clearNetworkTime();
				}
			}
		}
        CNGSLockManager lockManager = CNGSLockManager.GetInstance();
        lockManager.suspend();
	}
	
	public void Resume()
	{
		CNGSLocalUser localUser = GetLocalUser();
		if (localUser != null)
		{
			if (localUser.isValid())
			{
				CNGSSession session = localUser.GetSession();
				if (session != null)
				{
					session.clearNetworkTime();
					// After network time is cleared, the session resyncs from the server. Prompt
					// messages are then processed whenever a local user exists, even if it is not
					// valid.
					session.SyncAllFromServer();
				}
			}
		}
		
		if (localUser != null)
		{
            localUser.GetMessageQueue().ProcessPromptMessages();
		}
		
        CNGSLockManager lockManager = CNGSLockManager.GetInstance();
        lockManager.resume();
	}
	
	/// <summary>
	/// Logs out of every authenticated network from SOCIAL_NETWORK_ZENMETOR to below
	/// SOCIAL_NETWORK_COUNT, except SOCIAL_NETWORK_ZENMETOR itself. SOCIAL_NETWORK_FACEBOOK uses
	/// finishLogout and the others use logout. It then resets the platform, offers, login flow,
	/// profiles, content and locks, and finally deletes all server requests through destroy. The
	/// local user and factory are kept.
	/// </summary>
	public void Reset()
	{
		
		CNGSLocalUser localUser = GetLocalUser();
		for (int i=(int)eSocialNetworkType.SOCIAL_NETWORK_ZENMETOR;i<(int)eSocialNetworkType.SOCIAL_NETWORK_COUNT;i++)
		{
			if (localUser.isAuthenticated(i))
			{
				if( i == (int) eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK )
				{
					CNGS_Platform.GetInstance().getSocialInterface(i).finishLogout();
				}
				else if (i != (int) eSocialNetworkType.SOCIAL_NETWORK_ZENMETOR)
				{
					CNGS_Platform.GetInstance().getSocialInterface(i).logout();
				}
			}
		}
		
		
		CNGS_Platform.GetInstance().Reset();
		COfferManager.GetInstance().resetOffers();
		CNGSLoginFlow.GetInstance().Reset();
		GetProfileManager().Reset();
		CNGSContentManager.GetInstance().Reset();
        CNGSLockManager lockManager = CNGSLockManager.GetInstance();
        lockManager.reset();

		
		// Destroy references to our in game objects
		destroy();
	}
	
	public void SetGameId(int gameId)
	{
		m_gameId = gameId;
	}
	
	public int GetGameId()
	{
		return m_gameId;
	}
	
	public void SetMessagePollPeriod(uint period)
	{
		m_pollMessagesPeriod = period;
	}
	
	public uint GetMessagePollPeriod()
	{
		return m_pollMessagesPeriod;	
	}
}
