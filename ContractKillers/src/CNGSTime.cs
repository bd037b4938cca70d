/*
 * Keeps a clock supplied by the server. A request to the nettime endpoint returns a millisecond
 * time that becomes both the start time and the current time, and tick then advances the current
 * time locally. The same request sent with a non-null cookie serves as a server version check, and
 * the shared response handler tells the two apart by that cookie. A current time of zero means no
 * valid time, so tick does nothing until a response sets the time, and a clear stops it again.
 */
using System;
using com.zenmetor.shared;

public class CNGSTime : CNGSServerObject
{
	private UInt64					m_networkStartTimeMS;
	private UInt64					m_networkCurrentTimeMS;
		
	public CNGSTime()
	{
		clearNetworkTime();
	}
	
	public void tick( UInt32 deltaMS )
	{
		// Zero marks an invalid time, so ticking waits until a response has set a time and stops
		// after any clear.
		if ( m_networkCurrentTimeMS > 0 )
		{
			m_networkCurrentTimeMS += deltaMS;
		}
	}
	
	public bool resetNetworkTime()
	{
		CObjectMapObject protocolHeader  = new CObjectMapObject();
		InsertHeaderIntoMessageObject( protocolHeader, "nettime", false );
		CObjectMap message = new CObjectMap( (CObjectMapValue)protocolHeader );
		
		CNGSTimeFunctor requestFunc = new CNGSTimeFunctor( this, new CNGSTimeFunctor.Handler(handleResponseNetworkTime) );
		CStrChar szServerURL = new CStrChar( CNGS.GetInstance().GetServerURL() );
		szServerURL += (CStrChar)"resources/user/getnettime2";
		CNGSServerRequest request = new CNGSServerRequest( szServerURL.ToString(), message, requestFunc, false, true );

		// A nonzero message ID counts as queued; only then is an outstanding read recorded, which
		// the response handler completes once on each of its paths.
		UInt32 messageID = request.MessageID();
		if ( messageID > 0 )
		{
			AddReadRequestOutstanding();
			return true;
		}
		return false;
	}
	
	public bool doServerVersionCheck()
	{
		CObjectMapObject protocolHeader  = new CObjectMapObject();
		InsertHeaderIntoMessageObject( protocolHeader, "nettime", false );
		CObjectMap message = new CObjectMap( (CObjectMapValue)protocolHeader );
		
		// The non-null cookie (true) tells handleResponseNetworkTime to treat the reply as a
		// version check and not to store a time.
		CNGSTimeFunctor requestFunc = new CNGSTimeFunctor( this, new CNGSTimeFunctor.Handler(handleResponseNetworkTime), true );
		CStrChar szServerURL = new CStrChar( CNGS.GetInstance().GetServerURL() );
		szServerURL += (CStrChar)"resources/user/getnettime2";
		CNGSServerRequest request = new CNGSServerRequest( szServerURL.ToString(), message, requestFunc, false, true );

		UInt32 messageID = request.MessageID();
		if ( messageID > 0 )
		{
			AddReadRequestOutstanding();
			return true;
		}
		return false;
	}
	
	public bool isValidNetworkTime()
	{
		return m_networkCurrentTimeMS != 0;
	}
	
	public UInt64 getNetworkCurrentTimeMS()
	{
		return m_networkCurrentTimeMS;
	}
	
	public UInt64 getNetworkUptimeMS()
	{
		// Uptime is the local ticks added since the server time arrived: start 1,000,000 plus
		// ticks totalling 5,000 gives 5,000. After a clear, both values are 0 and so is the
		// result.
		return m_networkCurrentTimeMS - m_networkStartTimeMS;
	}
	
	public UInt64 getNetworkCurrentTimeSeconds()
	{
		// Integer division truncates, so 1,999 ms reads as 1 s.
		return getNetworkCurrentTimeMS() / 1000;
	}
	
	public UInt64 getNetworkUptimeSeconds()
	{
		return getNetworkUptimeMS() / 1000;
	}
	
	public void clearNetworkTime()
	{
		m_networkStartTimeMS    = 0;
		m_networkCurrentTimeMS  = 0;
	}
	
	public void handleResponseNetworkTime( CObjectMap pResponseMessage, CNGSTimeFunctor pFunctor )
	{
		if ( pResponseMessage != null )
		{
			// The state starts as connected; the server's invalid-version error takes the
			// version-error branch below.
			eNetworkConnectionState state = eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED;

			
			CStrWChar configError = CNGSUtil.GetMessageDataString( pResponseMessage, (CStrWChar)"errorcode" );
			// The version-error branch needs both a non-empty errorcode string and the
			// invalid-version code; any other error code is handled as a connected reply.
			if ( configError.GetLength() > 0 && GetErrorCodeInResponse( pResponseMessage ) == ErrorCodes.NETWORK_ERROR_INVALID_VERSION )
			{    
				state = eNetworkConnectionState.NETWORK_CONNECTION_ERROR_VERSION;
			}
			CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();

			// A null cookie means a time request and a non-null cookie means a version check.
			if( state == eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED )
			{
				//Successful response.
				if ( pFunctor.GetCookie() == null )
				{
					// Clear our current time.
					clearNetworkTime();

					// Get and store the network time.
					CObjectMapValue listVar = pResponseMessage.getDataAt( (CStrWChar)"list" );
					// Only an integer "list" value sets the clock; otherwise the time stays
					// cleared at 0 and isValidNetworkTime returns false.
					if ( listVar != null && listVar.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT )
					{
						CObjectMapInt listInt = (CObjectMapInt)listVar;
						// Time returned is in milliseconds
						m_networkStartTimeMS = listInt.get();
						m_networkCurrentTimeMS = m_networkStartTimeMS;
					}
				}
				else //Is functor's cookie valid?
				{
					//Version check.
					CompleteReadRequestOutstanding();
					// The version-check path completes its read itself and then returns, so the
					// shared completion at the end is skipped and never runs twice.
					user.CNGSHandleVersionCheck( true, "handleResponseNetworkTime" );
					return;
				}
			}
			else if( state == eNetworkConnectionState.NETWORK_CONNECTION_ERROR_VERSION )
			{
				//Error response.
				clearNetworkTime();
				user.SetIsValid(false);
				user.CNGSHandleVersionCheck( false, "handleResponseNetworkTime" );
				CNGS.GetInstance().SetNetworkConnectionState( eNetworkConnectionState.NETWORK_CONNECTION_ERROR_VERSION, "handleResponseNetworkTime" );
			}
		}
		else
		{
			//Error or NULL response.
			clearNetworkTime();
			CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();
			// An error code of -1 leaves the connection state untouched. A null functor or any
			// other code marks the network disconnected, and it also invalidates a valid user
			// unless the state was already disconnected.
			if ( pFunctor == null || pFunctor.getErrorCode() != -1 )
			{
				if ( user.isValid() && CNGS.GetInstance().GetNetworkConnectionState() != eNetworkConnectionState.NETWORK_CONNECTION_DISCONNECTED)
				{
					user.SetIsValid(false);
				}
				CNGS.GetInstance().SetNetworkConnectionState( eNetworkConnectionState.NETWORK_CONNECTION_DISCONNECTED, "handleResponseNetworkTime" );
			}
		}
		CompleteReadRequestOutstanding();
	}
	
    public override bool SyncAllFromServer( CNGSNotifyFunctor pParentNotifyFunctor = null )
    {
		// A busy object refuses the sync and keeps its current notify functor; otherwise the
		// parent functor is stored before the time request is sent.
		if ( isBusy() )
		{
			return false;
		}

		m_pReadNotifyFunctor = pParentNotifyFunctor;
		return resetNetworkTime();	
    }
	
}
