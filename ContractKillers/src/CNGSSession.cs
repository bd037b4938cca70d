using System;
using com.zenmetor.shared;


/// <summary>
/// CNGSSession
/// 
/// Group concept of a session of server communication through which we can manage the same
/// set of common members and features such as downloads and registration.
/// Services and operations can be stacked onto an existing session.
/// 
/// NOTES/ASSUMPTIONS
/// - server time does not change on the client, but resets on the server (so on the client the time 
///   just continues to go, but when the session with the server is refreshed, it will grab the server's new time) 
/// </summary>
public class CNGSSession : CNGSServerObject
{
    // Methods
    //


	//*
	// * Constructor
	// *
	public CNGSSession()
	{
		// m_time is created first; every time method below forwards to it, so it must exist for
		// the life of the session.
		m_time = new CNGSTime();

        // Default settings        
        CNGSSessionConfig tSessionConfig = new CNGSSessionConfig();
        CStrWChar tFileName = (CStrWChar)"Session.dat";
        CStrWChar tKey = (CStrWChar)"xxx";
		// The config is read from the same file and key that invalidate() writes, so both places
		// must change together. Validity follows whether the read succeeded, but init applies the
		// config either way.
		bool b = tSessionConfig.readFromFile(ref tFileName, ref tKey, false);
		init(ref tSessionConfig);
		SetIsValid(b);
	}

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * init                                                          *
    // *****************************************************************
    public int init(ref CNGSSessionConfig sessionConfig)
    {
        // Always returns 0.
        m_sessionConfig.CopySessionConfig(sessionConfig);

        return 0;
    }



    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * doesSessionMatch                                              *
    // *****************************************************************
    /// Do the current session info and the given session info match?
    public bool doesSessionMatch(ref CNGSSessionConfig sessionConfig)
    {
        bool ret = (m_sessionConfig == sessionConfig);


        return ret;
    }//End CNGSSession::doesSessionMatch( sessionConfig )



    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * clearNetworkTime                                              *
    // *****************************************************************
    /// Reset the network time to blank.
    public void clearNetworkTime()
    {
        m_time.clearNetworkTime();
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * doServerVersionCheck                                          *
    // *****************************************************************
    public bool doServerVersionCheck()
    {
        return m_time.doServerVersionCheck();
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * isValidNetworkTime                                            *
    // *****************************************************************
    public bool isValidNetworkTime()
    {
        return m_time.isValidNetworkTime();
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * tick                                                          *
    // *     Called to 'tick' the amount of time in milliseconds used  *
    // *     when rendering a frame. The uptime value accounts for the *
    // *     time that has passed.                                     * 
    // * Param deltaMS: Amount of time since last render called.       * 
    // *****************************************************************
    public void tick(uint deltaMS)
    {
        // Frame time keeps the local clock running between server syncs. The server time is only
        // refreshed when a new sync completes.
        m_time.tick(deltaMS);
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * invalidate                                                    *
    // *****************************************************************
    public void invalidate()
    {
        CStrWChar tFileName = (CStrWChar)"Session.dat";
        CStrWChar tKey = (CStrWChar)"xxx";

        // Order matters: mark invalid, reset the config, then save the reset config. A session
        // constructed later then loads the reset config instead of the old one.
        SetIsValid(false);

        m_sessionConfig.reset();

        m_sessionConfig.writeToFile(ref tFileName, ref tKey, false);

    }
    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * isSessionKeyValid                                             *
    // *    Is the sessions key valid?                                 *
    // *    If it is, a SYNCALL already happened.                      *
    // *****************************************************************
    public bool isSessionKeyValid()
    {
        // An empty session key means no SYNCALL has completed yet. Any non-empty key counts as
        // valid.
        return ((CStrChar)(m_sessionConfig.sessionKey)).GetLength() != 0;
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * resetNetworkTime                                              *
    // *     Stashes current time into the time util so that its local *
    // * time can be used to calculate correct offsets from server.    *
    // *****************************************************************
    public bool resetNetworkTime()
    {
        // m_time's result is returned unchanged.
        bool ret = m_time.resetNetworkTime();

        return ret;
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * getNetworkCurrentTimeMS                                       *
    // *    Gets the current time on the server.                       *
    // *****************************************************************
    public ulong getNetworkCurrentTimeMS()
    {
        return m_time.getNetworkCurrentTimeMS();
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * getNetworkUptimeMS                                            *
    // *    Gets the uptime on the server in milliseconds.             *
    // *****************************************************************
    public ulong getNetworkUptimeMS()
    {
        return m_time.getNetworkUptimeMS();
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * getNetworkCurrentTimeSeconds                                  *
    // *    Gets the current time on the server in seconds.            *
    // *****************************************************************
    public ulong getNetworkCurrentTimeSeconds()
    {
        return m_time.getNetworkCurrentTimeSeconds();
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * getNetworkUptimeSeconds                                       *
    // *    Gets the uptime on the server in seconds.                  *
    // *****************************************************************
    public ulong getNetworkUptimeSeconds()
    {
        return m_time.getNetworkUptimeSeconds();
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * syncAllFromServer                                             *
    // *****************************************************************
    /// Synchronizes all data from the server.
    public override bool SyncAllFromServer(CNGSNotifyFunctor pParentNotifyFunctor = null)
    {
        // While m_time is busy, a second sync is refused and returns false. The functor from the
        // running sync stays in m_pReadNotifyFunctor.
        if (m_time.isBusy())
        {
            return false;
        }

        // The functor is stored before the sync starts, so it is in place when the sync reports
        // back.
        m_pReadNotifyFunctor = pParentNotifyFunctor;

        return m_time.SyncAllFromServer(pParentNotifyFunctor);
    }

    // *****************************************************************
    // * $$set-cpp-comment-block-style   C++         UsingBoldKeyword  *
    // * getSessionConfig                                              *
    // *    Returns the session config.                                *
    // *****************************************************************
    public CNGSSessionConfig getSessionConfig()
    {
        return m_sessionConfig;
    }

    // Attribute
    //

    private CNGSSessionConfig           m_sessionConfig = new CNGSSessionConfig(); // Store the actual session config
    private CNGSTime                    m_time;
};
