/*
 * Holds the client-side state of a server lock on a shared resource: validity, acquisition time,
 * expiry, owner and acquisition status. Game, user, resource name and key are read through the
 * attached CNGSSharedData. It also converts acquisition statuses between the server's text form
 * and the eLockAcquisitionStatus enum.
 */
using com.zenmetor.shared;

public class CNGSLock
{	
	public bool m_lockIsValid;
	public int m_lockAcquiredDateTime;
	public int m_secondsUntilExpiry;
	public int m_lockOwnerId;
	
	public eLockAcquisitionStatus m_lockAcquisitionStatus;

	public CNGSSharedData m_sharedData;
	
	/// <summary>
	/// -1 marks time, expiry and owner as not yet received. m_sharedData is left unset, so the
	/// shared-data getters need it assigned before use.
	/// </summary>
	public CNGSLock()
	{
		m_lockIsValid = false;
		m_lockAcquiredDateTime = -1;
		m_secondsUntilExpiry = -1;
		m_lockOwnerId = -1;
	}
	
	public bool isLockValid()
	{
		return m_lockIsValid;
	}
	
	public int getGameId()
	{
		return m_sharedData.m_gameId;
	}
	
	public int getUserId()
	{
		return m_sharedData.m_userId;
	}
	
	public CStrWChar getLockedResourceName()
	{
		return m_sharedData.m_lockedResourceName;
	}

	public int getLockAcquiredDateTime()
	{
		return m_lockAcquiredDateTime;
	}
	
	public int getSecondsUntilExpiry()
	{
		return m_secondsUntilExpiry;
	}
	
	public int getLockOwnerId()
	{
		return m_lockOwnerId;
	}

	public void debugPrint()
	{
		m_sharedData.debugPrint();
	}
	
	public eLockAcquisitionStatus getLockAquisitionStatus()
	{
		return m_lockAcquisitionStatus;
	}
	
	/// <summary>
	/// Text that matches none of the six names falls back to LAS_ACQUIRED, the same result as
	/// ACQUIRED.
	/// </summary>
	public eLockAcquisitionStatus convertToLockStatusEnum( CStrWChar acquisitionStatus )
	{
		eLockAcquisitionStatus lockStatus = eLockAcquisitionStatus.LAS_ACQUIRED;
		if ( (CStrChar)acquisitionStatus == "ACQUIRED" )
		{
			lockStatus = eLockAcquisitionStatus.LAS_ACQUIRED;
		}
		else if ( (CStrChar)acquisitionStatus == "REACQUIRED" )
		{
			lockStatus = eLockAcquisitionStatus.LAS_REACQUIRED;		
		}
		else if ( (CStrChar)acquisitionStatus == "NOT_ACQUIRED" )
		{
			lockStatus = eLockAcquisitionStatus.LAS_NOT_ACQUIRED;		
		}
		else if ( (CStrChar)acquisitionStatus == "RELEASED" )
		{
			lockStatus = eLockAcquisitionStatus.LAS_RELEASED;		
		}
		else if ( (CStrChar)acquisitionStatus == "SUSPENDED" )
		{
			lockStatus = eLockAcquisitionStatus.LAS_WAS_SUSPENDED;		
		}
		else if ( (CStrChar)acquisitionStatus == "RESUMED" )
		{
			lockStatus = eLockAcquisitionStatus.LAS_WAS_RESUMED;		
		}		
		return lockStatus;
	}
	
	/// <summary>
	/// Reverses convertToLockStatusEnum for the six known values; any other enum value yields an
	/// empty string.
	/// </summary>
	public CStrWChar convertToLockStatusString( eLockAcquisitionStatus acquisitionStatus )
	{
		CStrWChar lockStatus = new CStrWChar();
		switch ( acquisitionStatus )
		{
		case eLockAcquisitionStatus.LAS_ACQUIRED:
			lockStatus = new CStrWChar("ACQUIRED");
			break;
		case eLockAcquisitionStatus.LAS_REACQUIRED:
			lockStatus = new CStrWChar("REACQUIRED");
			break;
		case eLockAcquisitionStatus.LAS_NOT_ACQUIRED:
			lockStatus = new CStrWChar("NOT_ACQUIRED");
			break;
		case eLockAcquisitionStatus.LAS_RELEASED:
			lockStatus = new CStrWChar("RELEASED");
			break;
		case eLockAcquisitionStatus.LAS_WAS_SUSPENDED:
			lockStatus = new CStrWChar("SUSPENDED");
			break;
		case eLockAcquisitionStatus.LAS_WAS_RESUMED:
			lockStatus = new CStrWChar("RESUMED");
			break;
		}
			
		return lockStatus;
	}

	public uint getKey()
	{
		return m_sharedData.getKey();
	}
}
