/*
 * Keeps a list of remote users next to hash indexes by client ID and by social-network user ID,
 * with one table for each of seven network slots, so callers can look a user up either way. Adding
 * and removing update the list and the tables together, and reset empties them all and marks the
 * list uninitialized. deepPopulate starts a populate on each ready user and counts outstanding
 * read requests, and each per-user callback completes one of them through the functor class below.
 * SendMessage builds one envelope per listed user and posts them as a batch.
 */
using System;
using com.zenmetor.shared;

public class CNGSRemoteUserList : CNGSServerObject
{
  private eListStatus m_listStatus;

  private void setStatus(eListStatus status)
  {
    m_listStatus = status;
  }

  protected CVector<CNGSRemoteUser> m_remoteUsersList = new CVector<CNGSRemoteUser>();
  protected CHash m_userTableByZenmetorID = new CHash();
  /// <summary>
  /// Indexed by social-network slot 0..6; keys are CHash.Hash of the user's ID string for that
  /// slot.
  /// </summary>
  protected CHash[] m_userTableBySNID = new CHash[7];

  public CNGSRemoteUserList()
    : base()
  {
    m_userTableByZenmetorID.Init(10, 10, true);
    for (int i = 0; i < 7; ++i)
    {
      m_userTableBySNID[i] = new CHash();
      m_userTableBySNID[i].Init(10, 10, true);
    }
    reset();
  }

  public override void Dispose()
  {
  }

  public void reset()
  {
    setStatus(eListStatus.LIST_UNINITIALIZED);
    m_remoteUsersList.RemoveAllElements();
    m_userTableByZenmetorID.RemoveAll();
    for (int i = 0; i < 7; ++i)
    {
      m_userTableBySNID[i].RemoveAll();
    }
  }

  /// <summary>
  /// Indexes the user only when no entry with the same client ID exists, but appends to the list in
  /// every case, so a duplicate client ID leaves two list entries and one index entry. A client ID
  /// of 0 skips the lookup and is inserted under key 0.
  /// </summary>
  public void addRemoteUser(CNGSRemoteUser pRemoteUser)
  {
    CNGSRemoteUser pUser = null;
    if (pRemoteUser.GetClientID() != 0)
    {
      m_userTableByZenmetorID.Find<CNGSRemoteUser>((uint)pRemoteUser.GetClientID(), out pUser);
    }
    if (pUser == null)
    {
      m_userTableByZenmetorID.Insert((uint)pRemoteUser.GetClientID(), pRemoteUser);

      for (int i = 0; i < 7; ++i)
      {
        if (pRemoteUser.IsFromSocialNetwork(i))
        {
          m_userTableBySNID[i].Insert(CHash.Hash(pRemoteUser.GetCredentials().m_userIDs[i].ToString()), pRemoteUser);
        }
      }
    }

    m_remoteUsersList.AddElement(pRemoteUser);
  }

  /// <summary>
  /// Unlike addRemoteUser, a user whose client ID is already found is neither indexed nor appended.
  /// IDs of 0 or below are never looked up, so such users are always added.
  /// </summary>
  public void addRemoteUserIfNotAlreadyInList(CNGSRemoteUser pRemoteUser)
  {
    CNGSRemoteUser pUser = null;
    if (pRemoteUser.GetClientID() > 0)
    {
      m_userTableByZenmetorID.Find<CNGSRemoteUser>((uint)pRemoteUser.GetClientID(), out pUser);
    }
    if (pUser == null)
    {
      m_remoteUsersList.AddElement(pRemoteUser);
      m_userTableByZenmetorID.Insert((uint)pRemoteUser.GetClientID(), pRemoteUser);

      for (int i = 0; i < 7; ++i)
      {
        if (pRemoteUser.IsFromSocialNetwork(i))
        {
          m_userTableBySNID[i].Insert(CHash.Hash(pRemoteUser.GetCredentials().m_userIDs[i].ToString()), pRemoteUser);
        }
      }
    }
  }

  /// <summary>
  /// Index entries and the factory's record are dropped only for positive client IDs; the list
  /// entry at index is removed in every case.
  /// </summary>
  public void removeRemoteUser(int index)
  {
    CNGSRemoteUser pRemoteUser = getElementAt(index);
    if (pRemoteUser.GetClientID() > 0)
    {
      m_userTableByZenmetorID.Remove((uint)pRemoteUser.GetClientID());

      for (int i = 0; i < 7; ++i)
      {
        if (pRemoteUser.IsFromSocialNetwork(i))
        {
          m_userTableBySNID[i].Remove(CHash.Hash(pRemoteUser.GetCredentials().m_userIDs[i].ToString()));
        }
      }

      CNGS.GetInstance().GetFactory().removeRemoteUserByID(pRemoteUser.GetClientID());
    }
    removeElementAt(index);
  }

  /// <summary>
  /// Client IDs of 0 or below always give null.
  /// </summary>
  public CNGSRemoteUser findRemoteUserByID(int clientID)
  {
    CNGSRemoteUser pRemoteUser = null;
    if (clientID > 0)
    {
      m_userTableByZenmetorID.Find<CNGSRemoteUser>((uint)clientID, out pRemoteUser);
    }
    return pRemoteUser;
  }

  /// <summary>
  /// Returns null for an empty ID or a slot outside 0..6 without touching the tables.
  /// </summary>
  public CNGSRemoteUser findRemoteUserBySNID(int snType, CStrWChar snID)
  {
    object pRemoteUser = null;
    if (snID.GetLength() > 0 && snType >= 0 && snType < 7)
    {
      m_userTableBySNID[snType].Find<object>(CHash.Hash(snID.ToString()), out pRemoteUser);
    }
    return (CNGSRemoteUser)pRemoteUser;
  }


  /// <summary>
  /// Returns false at once when isBusy reports true. Users that are null, invalid or not ready are
  /// skipped and never counted.
  /// </summary>
  private bool deepPopulate(CNGSNotifyFunctor pParentNotifyFunctor, bool populateContentFile)
  {
    if (isBusy())
    {
      return false;
    }

    m_pReadNotifyFunctor = pParentNotifyFunctor;

    // One request is held for the whole loop so the parent is notified exactly once, after it.
    AddReadRequestOutstanding();

    for (int i = 0; i < m_remoteUsersList.Size(); ++i)
    {
      CNGSRemoteUser pRemoteUser = m_remoteUsersList.ElementAt(i);
      if (pRemoteUser != null && pRemoteUser.isValid() && pRemoteUser.isReady())
      {
        pRemoteUser.DebugPrint();
        
        // The user rides along as the functor's cookie so the static deepPopulateCallback can hand
        // it back.
        pRemoteUser.m_pReadNotifyFunctor = new CNGSRemoteUserListDeepPopulateNotifyFunctor(this, deepPopulateCallback, pRemoteUser);
        
				// Each user is counted before its populate starts; one whose populate does not
				// start is uncounted at once. Each one's callback completes one outstanding request.
				AddReadRequestOutstanding();
				if(!pRemoteUser.deepPopulate(populateContentFile))
				{
					CompleteReadRequestOutstanding();
				}
      }
    }

    CompleteReadRequestOutstanding();

    return true;
  }

  /// <summary>
  /// Static handler given to each functor. It recovers the user from the cookie and forwards it to
  /// the instance overload, which completes one outstanding read request whatever the user.
  /// </summary>
  public static void deepPopulateCallback(CNGSNotifyFunctor pFunctor, CNGSRemoteUserList userList)
  {
    CNGSRemoteUser pUser = null;
    if (pFunctor != null)
    {
      pUser = (CNGSRemoteUser)pFunctor.GetCookie();
    }
    if (userList != null)
    {
      userList.deepPopulateCallback(pUser);
    }
  }

  public void deepPopulateCallback(CNGSRemoteUser user)
  {
    CompleteReadRequestOutstanding();
  }

  /// <summary>
  /// Builds one envelope per non-null user, addressed by client ID and sharing the same message,
  /// duration and push settings, then posts them in one call; an empty list posts nothing.
  /// </summary>
  public void SendMessage(CObjectMapValue pMsg, uint duration, int messageType,
                                              bool pushNotify = false, CNGSPushNotificationDetails pNotifyDetails = null)
  {
    CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
    CVector<CObjectMapObject> vObjectMapObjects = new CVector<CObjectMapObject>();

    // Create an envelope object for each remote user
    int size = m_remoteUsersList.Size();
    if (size > 0)
    {
      for (int i = 0; i < size; i++)
      {
        CNGSRemoteUser pTo = m_remoteUsersList.ElementAt(i);
        if (pTo != null)
        {
          vObjectMapObjects.AddElement(localUser.GetMessageQueue().CreateEnvelopeObject(
            pTo.GetClientID(), pMsg, duration, messageType, pushNotify, pNotifyDetails));
        }
      }
      // Post the current set of messages
      localUser.GetMessageQueue().PostEnvelopes(vObjectMapObjects);
    }
  }

  /// <summary>
  /// Appends this list's user references to the caller's vector without clearing it first.
  /// </summary>
  public void getListShallowCopy(CVector<CNGSRemoteUser> remoteUsers)
  {
    for (int i = 0; i < m_remoteUsersList.Size(); ++i)
    {
      remoteUsers.AddElement(m_remoteUsersList.ElementAt(i));
    }
  }

  /// <summary>
  /// Matches on the credentials' client ID only.
  /// </summary>
  public CNGSRemoteUser findRemoteUserByCredentials(CNGSUserCredentials remoteCredentials)
  {
    return findRemoteUserByID(remoteCredentials.m_clientID);
  }

  public CNGSRemoteUser getElementAt(int index)
  {
    return m_remoteUsersList.ElementAt(index);

  }

  public void removeElementAt(int index)
  {
    m_remoteUsersList.RemoveElementAt(index);
  }

  public int size()
  {
    return m_remoteUsersList.Size();
  }


  /// <summary>
  /// Same count as size().
  /// </summary>
  public int Length()
  {
    return m_remoteUsersList.Size();
  }

  public eListStatus getStatus()
  {
    return m_listStatus;
  }

};


/// <summary>
/// Adapts a ResponseHandler delegate to notify, passing itself and the stored list so the handler
/// can read the cookie given at construction.
/// </summary>
public class CNGSRemoteUserListDeepPopulateNotifyFunctor : CNGSNotifyFunctor
{
  private CNGSRemoteUserList m_userList;
  private ResponseHandler m_pResponseHandler;

  public delegate void ResponseHandler(CNGSNotifyFunctor notifyFunctor, CNGSRemoteUserList remoteUserList);

  public CNGSRemoteUserListDeepPopulateNotifyFunctor(CNGSRemoteUserList userList, ResponseHandler pResponseHandler, Object pCookie)
    : base (pCookie)
  {
    m_userList = userList;
    m_pResponseHandler = pResponseHandler;
  }
  public override void Dispose()
  {
  }

  public override void notify()
  {
    if (m_pResponseHandler != null)
    {
      m_pResponseHandler(this, m_userList);
    }
  }
};
