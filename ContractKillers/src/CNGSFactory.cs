using com.zenmetor.shared;

public class CNGSFactory
{
	/// <summary>
	/// Keyed by positive client ID; IDs of 0 or less are never stored or looked up.
	/// </summary>
	protected CHash m_pUserTableByZenmetorID;
	
	public CNGSFactory()
	{
		m_pUserTableByZenmetorID = null;
		m_pUserTableByZenmetorID = new CHash();
		m_pUserTableByZenmetorID.Init(10);
	}
	
	public virtual void Dispose()
	{
		if (m_pUserTableByZenmetorID != null)
		    m_pUserTableByZenmetorID.Destroy();
	}

	/// <summary>
	/// Returns null when the client ID is 0 or less; otherwise there is at most one cached user per
	/// ID.
	/// </summary>
	public CNGSRemoteUser getRemoteUserByCredentials(CNGSUserCredentials remoteCredentials)
	{
		CNGSRemoteUser pCandidate = null;

	    if (remoteCredentials.m_clientID > 0)
		{
		  //try to find existing remote user by credentials before creating new remote user (which may result in duplicates)
		  pCandidate = findExistingRemoteUserByCredentials(remoteCredentials);
		  if (pCandidate == null)
		  {
			//in fact, create ONLY a remote user at this point, since we don't want to create and register it yet
			pCandidate = createRemoteUser(remoteCredentials);
			// The new user is cached right away, so a later call with the same ID merges into it
			// instead of making a duplicate.
			m_pUserTableByZenmetorID.Insert((uint)remoteCredentials.m_clientID, pCandidate);
		  }
		  else
		  {
			//we want to update its credentials in case any fields have changed
			pCandidate.GetCredentials().mergeWith(ref remoteCredentials, true);
		  }
		}

		return pCandidate;
	}

	public void removeRemoteUserByID(int clientID)
	{
		if ((clientID > 0) && (m_pUserTableByZenmetorID != null))
		{
			m_pUserTableByZenmetorID.Remove((uint)clientID);
		}
	}
	
	/// <summary>
	/// The local user is matched on the Zenmetor ID only; only for other IDs is a remote user found
	/// or created.
	/// </summary>
	public CNGSUser getUserByCredentials(ref CNGSUserCredentials userCredentials)
	{

	    //try local user first

	    CNGSUser pCandidate = CNGS.GetInstance().GetLocalUser();
	    if (pCandidate.GetCredentials().isEqual(userCredentials, CredentialsComparisonType.CCT_ZENMETOR_ID_ONLY))
		{
	      return pCandidate;
		}
		//else...

		pCandidate = getRemoteUserByCredentials(userCredentials);

		return pCandidate;
	}

	public CNGSRemoteUser findExistingRemoteUserByCredentials(CNGSUserCredentials remoteCredentials)
	{
		CNGSRemoteUser pCandidate = null;

		pCandidate = findExistingRemoteUserByID(remoteCredentials.m_clientID);

		return pCandidate;
	}
	
    private CNGSRemoteUser findExistingRemoteUserByID(int userID)
    {
		System.Object pCandidate = null;
		// Skips the lookup when the ID is 0 or less, or once the table is gone, and returns null
		// in those cases.
		if (userID > 0  &&  m_pUserTableByZenmetorID != null)
		{
			m_pUserTableByZenmetorID.Find((uint)userID, ref pCandidate);
		}

		return pCandidate as CNGSRemoteUser;
	}

	/// <summary>
	/// Same lookup as getUserByCredentials, but never creates a user, so it can return null.
	/// </summary>
	public CNGSUser findExistingUserByCredentials(CNGSUserCredentials userCredentials)
	{
		//try local user first

		CNGSUser pCandidate = CNGS.GetInstance().GetLocalUser();
		if (pCandidate.GetCredentials().isEqual(userCredentials, CredentialsComparisonType.CCT_ZENMETOR_ID_ONLY))
		{
			return pCandidate;
		}
		//else...

		pCandidate = findExistingRemoteUserByCredentials(userCredentials);

		return pCandidate;
	}

	public virtual CNGSLocalUser createLocalUser(CNGSUserCredentials localCredentials)
	{
		return new CNGSLocalUser(localCredentials);
	}

    #region GUEST CODE TO REENABLE IF WE CHANGE OUR MIND AND NEED IT
	private void getGuestAttributesByID(int guestId, bool populateFileData)
	{
		CNGSUserCredentials remoteCredentials = new CNGSUserCredentials();
		remoteCredentials.m_clientID = guestId;
		CNGS.GetInstance().GetFactory().getRemoteUserByCredentials(remoteCredentials);
	}
    #endregion

	/// <summary>
	/// Override this to give the factory a subclass of remote user.
	/// </summary>
	public virtual CNGSRemoteUser createRemoteUser(CNGSUserCredentials remoteCredentials)
	{
		return new CNGSRemoteUser(remoteCredentials);
	}
};
