/*
 * Exclusive server locks on a user's shared game data are handled here as chains of asynchronous
 * requests. Each public operation builds a CNGSLockFunctor that names the handler for the server
 * reply. Acquire replies are parsed into a new CNGSLock and kept in the m_locks table. Each
 * handler then either starts the next request or reports to the local user's notification handler.
 * Getting data runs acquire and then an attribute fetch; saving runs reacquire, a status check, an
 * attribute save and an optional release. suspend and resume rewrite the statuses of stored locks,
 * and the save step checks those statuses.
 */
using com.zenmetor.shared;

public class CNGSLockManager : CNGSServerObject
{
      private const uint ClassId_CNGSLockManager = 0x4CDA0BB7;

      /// <summary>
      /// Created on the first GetInstance call and returned by every later call.
      /// </summary>
      static CNGSLockManager	mInstance = null;

      /// <summary>
      /// Locks keyed by CNGSLock.getKey(); each entry carries an expiry taken from the lock when it
      /// was inserted, which isExpired checks.
      /// </summary>
      CHash_gServe				m_locks;

      public static CNGSLockManager GetInstance()
      {
            if (mInstance == null)
                  mInstance = new CNGSLockManager();
            return mInstance;
      }

      /// <summary>
      /// Clears every stored lock and then drops the table, so this instance must not be used for
      /// lock operations afterwards.
      /// </summary>
      public override void Dispose()
      {
            removeDeleteAllLocks();
            m_locks = null;
      }

      /// <summary>
      /// Starts the get flow by copying only the identifying fields into the functor's lock. The
      /// reply goes to handleResponseAcquireLockForGet, which fetches the data once the lock is
      /// held. Results arrive later through HandleLockMgrGetSharedData, not as a return value.
      /// </summary>
      public void getSharedData(CNGSSharedData sharedData, int lockDurationSeconds)
      {
            CNGSLockFunctor functor = new CNGSLockFunctor(this, new CNGSLockFunctor.Handler(handleResponseAcquireLockForGet));
            functor.m_pLock.m_sharedData.m_gameId = sharedData.m_gameId;
            functor.m_pLock.m_sharedData.m_userId = sharedData.m_userId;
            functor.m_pLock.m_sharedData.m_lockedResourceName = sharedData.m_lockedResourceName;
            acquireLock(sharedData.m_gameId, sharedData.m_userId, sharedData.m_lockedResourceName, lockDurationSeconds, functor);
      }
      /// <summary>
      /// Saving reacquires the lock first, with a fixed 40-second timeout, so the server can
      /// confirm ownership; the value written is the one in pLock's shared data. A null lock is
      /// reported at once through HandleLockMgrSaveSharedData with code 3902, and no request is
      /// sent.
      /// </summary>
      public void saveSharedData(CNGSLock pLock, bool shouldReleaseLock = true)
      {
            if (pLock != null)
            {
                  CNGSLockFunctor functor = new CNGSLockFunctor(this, new CNGSLockFunctor.Handler(handleResponseReacquireLockForSave));
                  functor.m_pLock = pLock;
                  functor.m_shouldReleaseLock = shouldReleaseLock;
                  acquireLock(pLock.getGameId(), pLock.getUserId(), pLock.getLockedResourceName(), 40, functor);
            }
            else
            {
                  CNGSLockMgrResponse response = new CNGSLockMgrResponse();
                  response.errorCode = 3902;
                  response.errorMessage = ("Cannot save data, lock is null");
                  CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
                  pLocalUser.getNotificationHandler().HandleLockMgrSaveSharedData(response, pLock);
            }
      }
      /// <summary>
      /// Reads attribute 801 for the user whose client id is userId. That user has to be known to
      /// the factory already, because the request uses the found user's credentials. The functor's
      /// lock carries only the ids, so the handler can tag each result with them.
      /// </summary>
      public void queryAllSharedData(int gameId, int userId)
      {
            CVector<int> attrIds = new CVector<int>();
            attrIds.Add(801);
            CNGSUserCredentials userCreds = new CNGSUserCredentials();
            userCreds.m_clientID = userId;
            CNGSFactory factory = CNGS.GetInstance().GetFactory();
            CNGSUser pUser = factory.findExistingUserByCredentials(userCreds);
            CNGSUserCredentials pCreds = pUser.GetCredentials();
            CAttributeManager attribMgr = CAttributeManager.GetInstance();
            CNGSLockFunctor functor = new CNGSLockFunctor(this, new CNGSLockFunctor.Handler(handleResponseQueryAllSharedData));
            functor.m_pLock.m_sharedData.m_gameId = gameId;
            functor.m_pLock.m_sharedData.m_userId = userId;
            attribMgr.getDataFromServer(attrIds, functor, pCreds);
      }

      /// <summary>
      /// Returns the request's message id, or 0 when pLock is null; in that case the error goes
      /// straight to HandleLockMgrReleaseLock.
      /// </summary>
      public uint releaseLock(CNGSLock pLock)
      {
            CNGSLockFunctor functor = new CNGSLockFunctor(this, new CNGSLockFunctor.Handler(handleResponseReleaseLockByUser));
            functor.m_pLock = pLock;
            return releaseLock(functor);
      }
      /// <summary>
      /// Looks up the key cast to uint and returns null when no entry is found or the entry is not
      /// a CNGSLock.
      /// </summary>
      public CNGSLock findLock(int key)
      {
            object pLock = null;
            m_locks.Find((uint)key, ref pLock);
            return pLock as CNGSLock;
      }

      /// <summary>
      /// Appends the lock from each occupied slot without clearing the caller's vector first, so
      /// calling twice with the same vector lists every lock twice.
      /// </summary>
      public void getLocks(CVector<CNGSLock> locks)
      {
            for (int i = 0; i < m_locks.GetTableSize(); i++)
            {
                  if (m_locks.GetTableEntry(i) != null)
                        locks.AddElement((CNGSLock)m_locks.GetTableEntry(i).m_data);
            }
      }
      /// <summary>
      /// Delegates to the table's expiry check, which uses the seconds-until-expiry stored when the
      /// lock was inserted.
      /// </summary>
      public bool isExpired(int key)
      {
            return (m_locks.Expired((uint)key));
      }

      /// <summary>
      /// Protected so that callers reach the manager through GetInstance; the table is created with
      /// an argument of 100.
      /// </summary>
      protected CNGSLockManager()
      {
            m_locks = new CHash_gServe(100);
      }

      /// <summary>
      /// Removes any entry with the same key before inserting, so a newer lock object supersedes
      /// the older one. The expiry passed to the table is the lock's seconds until expiry at that
      /// moment; for example, a lock reporting 40 is stored with 40.
      /// </summary>
      private void addLockToHashTable(CNGSLock pLock)
      {
            if (pLock != null)
            {
                  uint key = pLock.getKey();
                  removeLockFromHashTable(pLock);
                  m_locks.Insert(key, pLock, (uint)pLock.getSecondsUntilExpiry());
            }
      }

      /// <summary>
      /// Null locks are ignored.
      /// </summary>
      private void removeLockFromHashTable(CNGSLock pLock)
      {
            if (pLock != null)
            {
                  uint key = pLock.getKey();
                  object pLockToRemove = null;
                  m_locks.Find(key, ref pLockToRemove);
                  m_locks.Remove(key);
            }
      }
      private void removeDeleteAllLocks()
      {
            for (int i = 0; i < m_locks.GetTableSize(); i++)
            {
                  if (m_locks.GetTableEntry(i) != null)
                  {
                        CNGSLock pLock = (CNGSLock)m_locks.GetTableEntry(i).m_data;
                  }
            }
            m_locks.RemoveAll();
      }

      /// <summary>
      /// Posts an object of the form {header, content{gameId, userId, resourceName,
      /// timeoutSeconds}} to the acquire endpoint and returns the message id. The reply reaches the
      /// functor's handler, not the caller. The path is appended to GetServerURL() with no
      /// separator added.
      /// </summary>
      private uint acquireLock(int gameId, int userId, CStrWChar lockedResourceName, int lockDurationSeconds, CNGSLockFunctor pLockFunctor)
      {
            CObjectMapObject pLockRequestData = new CObjectMapObject();
            pLockRequestData.addEntry(new CStrWChar("gameId"), new CObjectMapInt(gameId));
            pLockRequestData.addEntry(new CStrWChar("userId"), new CObjectMapInt(userId));
            pLockRequestData.addEntry(new CStrWChar("resourceName"), new CObjectMapString(lockedResourceName));
            pLockRequestData.addEntry(new CStrWChar("timeoutSeconds"), new CObjectMapInt(lockDurationSeconds));
            CNGSHeader pHeader = new CNGSHeader();
            CObjectMapObject pLockRequest = new CObjectMapObject();
            pLockRequest.addEntry(new CStrWChar("header"), pHeader.createObjectRepresentation(true));
            pLockRequest.addEntry(new CStrWChar("content"), pLockRequestData);
            CStrChar url = new CStrChar(CNGS.GetInstance().GetServerURL());
            url = url + (CStrChar)"rest/lock/v1/acquireexclusivelock";
            CObjectMap pObjectMap = new CObjectMap(pLockRequest);
            CNGSServerRequest request = new CNGSServerRequest(url.ToString(), pObjectMap, pLockFunctor, false, true);
            return request.MessageID();
      }

      /// <summary>
      /// Sends the same request shape as acquireLock, without timeoutSeconds, to the release
      /// endpoint. The handler comes from the functor, so each caller chooses how the release
      /// outcome is reported.
      /// </summary>
      private uint releaseLock(CNGSLockFunctor pLockFunctor)
      {
            uint messageId = 0;
            if (pLockFunctor.m_pLock != null)
            {
                  CObjectMapObject pLockRequestData = new CObjectMapObject();
                  pLockRequestData.addEntry(new CStrWChar("gameId"), new CObjectMapInt(pLockFunctor.m_pLock.getGameId()));
                  pLockRequestData.addEntry(new CStrWChar("userId"), new CObjectMapInt(pLockFunctor.m_pLock.getUserId()));
                  pLockRequestData.addEntry(new CStrWChar("resourceName"), new CObjectMapString(pLockFunctor.m_pLock.getLockedResourceName()));
                  CNGSHeader pHeader = new CNGSHeader();
                  CObjectMapObject pLockRequest = new CObjectMapObject();
                  pLockRequest.addEntry(new CStrWChar("header"), pHeader.createObjectRepresentation(true));
                  pLockRequest.addEntry(new CStrWChar("content"), pLockRequestData);
                  CStrChar url = new CStrChar(CNGS.GetInstance().GetServerURL());
                  url = url + (CStrChar)"rest/lock/v1/releaseexclusivelock";
                  CObjectMap pObjectMap = new CObjectMap(pLockRequest);
                  CNGSServerRequest request = new CNGSServerRequest(url.ToString(), pObjectMap, pLockFunctor, false, true);
                  messageId = request.MessageID();
            }
            else
            {
                  CNGSLockMgrResponse response = new CNGSLockMgrResponse();
                  response.errorCode = 3902;
                  response.errorMessage = ("Cannot release lock, lock is null");
                  CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
                  pLocalUser.getNotificationHandler().HandleLockMgrReleaseLock(response, pLockFunctor.m_pLock);
            }
            return messageId;
      }
      /// <summary>
      /// Expects a freshly acquired lock that carries the resource name, because the reply handler
      /// picks the matching attribute by that name.
      /// </summary>
      private void getAndLockSharedData(CNGSLock pLock)
      {
            CVector<int> attrIds = new CVector<int>();
            attrIds.Add(801);
            CNGSUserCredentials userCreds = new CNGSUserCredentials();
            userCreds.m_clientID = pLock.getUserId();
            CNGSFactory factory = CNGS.GetInstance().GetFactory();
            CNGSUser pUser = factory.findExistingUserByCredentials(userCreds);
            CNGSUserCredentials pCreds = pUser.GetCredentials();
            CAttributeManager attribMgr = CAttributeManager.GetInstance();
            CNGSLockFunctor functor = new CNGSLockFunctor(this, new CNGSLockFunctor.Handler(handleResponseGetAndLockSharedData));
            functor.m_pLock = pLock;
            attribMgr.getDataFromServer(attrIds, functor, pCreds);
      }

      private void saveLockedSharedData(CNGSLock pLock, bool shouldReleaseLock)
      {
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            // Only LAS_REACQUIRED leads to a write. Every other status becomes an error code: 3904
            // for ACQUIRED, 3903 for NOT_ACQUIRED or RELEASED, 3905 after a suspend or resume, and
            // 3906 for anything else.
            switch (pLock.getLockAquisitionStatus())
            {
                  case eLockAcquisitionStatus.LAS_REACQUIRED:
                        {
                              CVector<CNGSAttribute> attribs = new CVector<CNGSAttribute>();
                              // The attribute uses the lock's resource name and value under
                              // attribute id 801, the same id that the get and query flows read.
                              CNGSAttribute attrib = new CNGSAttribute(pLock.m_sharedData.m_lockedResourceName, pLock.m_sharedData.m_lockedResourceValue, false, 801);
                              attribs.Add(attrib);
                              CNGSUserCredentials userCreds = new CNGSUserCredentials();
                              userCreds.m_clientID = pLock.getUserId();
                              CNGSFactory factory = CNGS.GetInstance().GetFactory();
                              CNGSUser pUser = factory.findExistingUserByCredentials(userCreds);
                              CNGSUserCredentials pCreds = pUser.GetCredentials();
                              CAttributeManager attribMgr = CAttributeManager.GetInstance();
                              CNGSLockFunctor functor = new CNGSLockFunctor(this, new CNGSLockFunctor.Handler(handleResponseSaveLockedSharedData));
                              functor.m_pLock = pLock;
                              functor.m_shouldReleaseLock = shouldReleaseLock;
                              attribMgr.saveDataToServer(attribs, functor, pCreds, true);
                        }
                        break;
                  case eLockAcquisitionStatus.LAS_ACQUIRED:
                        response.errorCode = 3904;
                        response.errorMessage = ("Save failed. Continuous ownership of the lock cannot be verified");
                        break;
                  case eLockAcquisitionStatus.LAS_NOT_ACQUIRED:
                        // intentional fall-through
                  case eLockAcquisitionStatus.LAS_RELEASED:
                        response.errorCode = 3903;
                        response.errorMessage = ("Save failed, lock is not valid");
                        break;
                  case eLockAcquisitionStatus.LAS_WAS_SUSPENDED:
                        // intentional fall-through
                  case eLockAcquisitionStatus.LAS_WAS_RESUMED:
                        response.errorCode = 3905;
                        response.errorMessage = ("Save failed, app was suspended/resumed");
                        break;
                  default:
                        response.errorCode = 3906;
                        response.errorMessage = ("Save failed, unknown locking error on client");
                        break;
            }
            // On the write path the response is still error-free, so nothing is sent here;
            // handleResponseSaveLockedSharedData reports that outcome later.
            if (!response.noError())
            {
                  CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
                  pLocalUser.getNotificationHandler().HandleLockMgrSaveSharedData(response, pLock);
            }
      }

      /// <summary>
      /// Reply handler for the public releaseLock. When the reply reports success and lockReleased,
      /// the caller's lock object is marked LAS_RELEASED before the notification is sent.
      /// </summary>
      private void handleResponseReleaseLockByUser(CObjectMap pReturnObject, CNGSLockFunctor pFunctor)
      {
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            getLockReleasedInfoFromResponse(pReturnObject, pFunctor, response);
            CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
            pLocalUser.getNotificationHandler().HandleLockMgrReleaseLock(response, pFunctor.m_pLock);
      }
      private void handleResponseReleaseLockGetSharedData(CObjectMap pReturnObject, CNGSLockFunctor pFunctor)
      {
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            getLockReleasedInfoFromResponse(pReturnObject, pFunctor, response);
            CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
            pLocalUser.getNotificationHandler().HandleLockMgrGetSharedData(response, pFunctor.m_pLock);
      }
      /// <summary>
      /// Runs after a failed data fetch whose error was already reported, so the release outcome is
      /// only parsed into the lock and not passed on.
      /// </summary>
      private void handleResponseReleaseLockAfterGetError(CObjectMap pReturnObject, CNGSLockFunctor pFunctor)
      {
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            getLockReleasedInfoFromResponse(pReturnObject, pFunctor, response);
      }
      /// <summary>
      /// Ends the save flow when a release was requested. The save notification carries the release
      /// outcome, so a failed release shows up as a save error.
      /// </summary>
      private void handleResponseReleaseLockSaveSharedData(CObjectMap pReturnObject, CNGSLockFunctor pFunctor)
      {
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            getLockReleasedInfoFromResponse(pReturnObject, pFunctor, response);
            CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
            pLocalUser.getNotificationHandler().HandleLockMgrSaveSharedData(response, pFunctor.m_pLock);
      }
      /// <summary>
      /// If the lock is held, the data fetch starts using the new lock from getLockFromResponse.
      /// Otherwise the connection error, or the server's errorcode and message, goes to the
      /// get-data notification.
      /// </summary>
      private void handleResponseAcquireLockForGet(CObjectMap pReturnObject, CNGSLockFunctor pFunctor)
      {
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            CNGSLock pLock = getLockFromResponse(pReturnObject, pFunctor, response);
            if (response.noError())
            {
                  getAndLockSharedData(pLock);
            }
            else
            {
                  CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
                  pLocalUser.getNotificationHandler().HandleLockMgrGetSharedData(response, pLock);
            }
      }
      /// <summary>
      /// If reacquiring fails, the error is sent through the save-data notification.
      /// </summary>
      private void handleResponseReacquireLockForSave(CObjectMap pReturnObject, CNGSLockFunctor pFunctor)
      {
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            // The reacquired lock takes its status from the reply, while its shared data,
            // including the value to save, is copied from the caller's lock through the functor.
            CNGSLock pLock = getLockFromResponse(pReturnObject, pFunctor, response);
            if (response.noError())
            {
                  saveLockedSharedData(pLock, pFunctor.m_shouldReleaseLock);
            }
            else
            {
                  CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
                  pLocalUser.getNotificationHandler().HandleLockMgrSaveSharedData(response, pLock);
            }
      }
      private void handleResponseQueryAllSharedData(CObjectMap pReturnObject, CNGSLockFunctor pFunctor)
      {
            CAttributeManager attribMgr = CAttributeManager.GetInstance();
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            CVector<CNGSAttribute> queriedAttribs = new CVector<CNGSAttribute>();
            CVector<CNGSSharedData> queriedSharedData = new CVector<CNGSSharedData>();
            // WasErrorInResponse yields a connection state. Any state other than CONNECTED is
            // passed on as the error code, and the result list stays empty.
            eNetworkConnectionState error = (eNetworkConnectionState)WasErrorInResponse(pReturnObject, pFunctor, "CNGSLockManager.handleResponseQueryAllSharedData");
            if (error == eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED)
            {
                  attribMgr.extractAttributeValuesAsArray(pReturnObject, pFunctor, queriedAttribs);
                  // Each returned attribute becomes one CNGSSharedData, with its name as the
                  // resource name and its string value as the value, tagged with the requested
                  // ids; for example, two attributes give two entries.
                  for (int i = 0; i < queriedAttribs.Size(); i++)
                  {
                        CNGSAttribute attrib = queriedAttribs.Get(i);
                        CNGSSharedData sharedData = new CNGSSharedData();
                        sharedData.m_gameId = pFunctor.m_pLock.m_sharedData.m_gameId;
                        sharedData.m_userId = pFunctor.m_pLock.m_sharedData.m_userId;
                        sharedData.m_lockedResourceName = attrib.getName();
                        sharedData.m_lockedResourceValue = attrib.getVal_string();
                        queriedSharedData.Add(sharedData);
                  }
            }
            else
            {
                  response.errorCode = (int)error;
            }
            // The notification is sent on both paths, so listeners get a list even on error, where
            // it is empty.
            CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
            pLocalUser.getNotificationHandler().HandleLockMgrQueryAllSharedData(response, queriedSharedData);
      }
      private void handleResponseGetAndLockSharedData(CObjectMap pReturnObject, CNGSLockFunctor pFunctor_in)
      {
            CAttributeManager attribMgr = CAttributeManager.GetInstance();
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            CNGSAttribute pAttrib = null;
            eNetworkConnectionState error = (eNetworkConnectionState)WasErrorInResponse(pReturnObject, pFunctor_in, "CNGSLockManager.handleResponseQueryLockedSharedData");
            if (error == eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED)
            {
                  CVector<CNGSAttribute> queriedAttribs = new CVector<CNGSAttribute>();
                  attribMgr.extractAttributeValuesAsArray(pReturnObject, pFunctor_in, queriedAttribs);
                  for (int i = 0; i < queriedAttribs.Size(); i++)
                  {
                        // Names are compared as CStrChar. If several attributes share the name,
                        // the last one wins; with no match, the lock's value stays unchanged.
                        if ((CStrChar)queriedAttribs.Get(i).getName() == (CStrChar)pFunctor_in.m_pLock.m_sharedData.m_lockedResourceName)
                        {
                              pAttrib = queriedAttribs.Get(i);
                              pFunctor_in.m_pLock.m_sharedData.m_lockedResourceValue = pAttrib.getVal_string();
                        }
                  }
                  CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
                  pLocalUser.getNotificationHandler().HandleLockMgrGetSharedData(response, pFunctor_in.m_pLock);
            }
            else
            {
                  // The failed fetch is reported first, and then the lock is released so it is not
                  // left held on the server; the release reply is only parsed.
                  response.errorCode = (int)error;
                  CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
                  pLocalUser.getNotificationHandler().HandleLockMgrGetSharedData(response, pFunctor_in.m_pLock);
                  CNGSLockFunctor functor = new CNGSLockFunctor(this, new CNGSLockFunctor.Handler(handleResponseReleaseLockAfterGetError));
                  functor.m_pLock = pFunctor_in.m_pLock;
                  releaseLock(functor);
            }
      }
      private void handleResponseSaveLockedSharedData(CObjectMap pReturnObject, CNGSLockFunctor pFunctor_in)
      {
            CNGSLockMgrResponse response = new CNGSLockMgrResponse();
            eNetworkConnectionState error = (eNetworkConnectionState)WasErrorInResponse(pReturnObject, pFunctor_in, "CNGSLockManager.handleResponseSaveLockedSharedData");
            CNGSLocalUser pLocalUser = CNGS.GetInstance().GetLocalUser();
            if (error == eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED)
            {
                  // When a release is requested, the save notification waits for the release
                  // reply; otherwise it is sent now with no error.
                  if (pFunctor_in.m_shouldReleaseLock)
                  {
                        CNGSLockFunctor functor = new CNGSLockFunctor(this, new CNGSLockFunctor.Handler(handleResponseReleaseLockSaveSharedData));
                        functor.m_pLock = pFunctor_in.m_pLock;
                        releaseLock(functor);
                  }
                  else
                  {
                        pLocalUser.getNotificationHandler().HandleLockMgrSaveSharedData(response, pFunctor_in.m_pLock);
                  }
            }
            else
            {
                  response.errorCode = (int)error;
                  pLocalUser.getNotificationHandler().HandleLockMgrSaveSharedData(response, pFunctor_in.m_pLock);
            }
      }

      /// <summary>
      /// Always builds a new CNGSLock and stores it in the table, even when the request failed, so
      /// stored locks can be invalid. The response receives the connection state, or the server's
      /// errorcode when success is false. The identity fields and the value come from the functor's
      /// lock, not from the reply.
      /// </summary>
      private CNGSLock getLockFromResponse(CObjectMap pReturnObject, CNGSLockFunctor pFunctor, CNGSLockMgrResponse response)
      {
            eNetworkConnectionState error = (eNetworkConnectionState)WasErrorInResponse(pReturnObject, pFunctor, "CNGSLockManager.getLockFromResponse");
            CNGSLock pLock = new CNGSLock();
            if (error == eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED)
            {
                  // Reads content.success, content.lockAcquisitionStatus as a string, and
                  // content.lockResourceDataBean with created, lockOwnerUserId and timeoutSeconds
                  // as integers. The casts assume these entries are present with exactly these
                  // types.
                  CObjectMapValue content = pReturnObject.getDataAt("content");
                  CObjectMapValue pSuccessFlag = ((CObjectMapObject)content).getEntry("success");
                  bool success = ((CObjectMapBool)pSuccessFlag).get();
                  if (success)
                  {
                        CObjectMapValue pStatus = ((CObjectMapObject)content).getEntry("lockAcquisitionStatus");
                        CObjectMapValue pLockResourceDataBean = ((CObjectMapObject)content).getEntry("lockResourceDataBean");
                        CObjectMapValue pDateTime = ((CObjectMapObject)pLockResourceDataBean).getEntry("created");
                        CObjectMapValue pLockOwnerId = ((CObjectMapObject)pLockResourceDataBean).getEntry("lockOwnerUserId");
                        CObjectMapValue pSecondsUntilExpiry = ((CObjectMapObject)pLockResourceDataBean).getEntry("timeoutSeconds");
                        CStrWChar lockStatus = ((CObjectMapString)pStatus).get();
                        int lockAcquiredDateTime = (int)((CObjectMapInt)pDateTime).get();
                        int lockOwnerId = (int)((CObjectMapInt)pLockOwnerId).get();
                        int secondsUntilExpiry = (int)((CObjectMapInt)pSecondsUntilExpiry).get();
                        pLock.m_lockIsValid = true;
                        pLock.m_lockAcquiredDateTime = lockAcquiredDateTime;
                        pLock.m_secondsUntilExpiry = secondsUntilExpiry;
                        pLock.m_lockOwnerId = lockOwnerId;
                        pLock.m_lockAcquisitionStatus = pLock.convertToLockStatusEnum(lockStatus);
                  }
                  else
                  {
                        getJSONErrorFromResponse(pReturnObject, response);
                  }
            }
            else
            {
                  pLock.m_lockIsValid = false;
                  response.errorCode = (int)error;
            }
            pLock.m_sharedData.m_gameId = pFunctor.m_pLock.m_sharedData.m_gameId;
            pLock.m_sharedData.m_userId = pFunctor.m_pLock.m_sharedData.m_userId;
            pLock.m_sharedData.m_lockedResourceName = pFunctor.m_pLock.m_sharedData.m_lockedResourceName;
            pLock.m_sharedData.m_lockedResourceValue = pFunctor.m_pLock.m_sharedData.m_lockedResourceValue;
            addLockToHashTable(pLock);
            return pLock;
      }
      /// <summary>
      /// Only changes the status of the functor's lock, which stays in m_locks. A reply with
      /// lockReleased false leaves both the status and the error code unchanged.
      /// </summary>
      private void getLockReleasedInfoFromResponse(CObjectMap pReturnObject, CNGSLockFunctor pFunctor, CNGSLockMgrResponse response)
      {
            eNetworkConnectionState error = (eNetworkConnectionState)WasErrorInResponse(pReturnObject, pFunctor, "CNGSLockManager.getLockReleasedInfoFromResponse");
            if (error == eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED)
            {
                  CObjectMapValue content = pReturnObject.getDataAt("content");
                  CObjectMapValue pSuccessFlag = ((CObjectMapObject)content).getEntry("success");
                  bool success = ((CObjectMapBool)pSuccessFlag).get();
                  if (success)
                  {
                        CObjectMapValue pReleaseFlag = ((CObjectMapObject)content).getEntry("lockReleased");
                        bool releaseFlag = ((CObjectMapBool)pReleaseFlag).get();
                        if (releaseFlag)
                              pFunctor.m_pLock.m_lockAcquisitionStatus = eLockAcquisitionStatus.LAS_RELEASED;
                  }
                  else
                  {
                        getJSONErrorFromResponse(pReturnObject, response);
                  }
            }
            else
            {
                  response.errorCode = (int)error;
            }
      }

      /// <summary>
      /// Used when content.success is false; copies content.errorcode and content.message into the
      /// response.
      /// </summary>
      private void getJSONErrorFromResponse(CObjectMap pReturnObject, CNGSLockMgrResponse response)
      {
            CObjectMapValue content = pReturnObject.getDataAt("content");
            CObjectMapValue pErrorInJSON = ((CObjectMapObject)content).getEntry("errorcode");
            CObjectMapValue pMessageInJSON = ((CObjectMapObject)content).getEntry("message");
            response.errorCode = (int)((CObjectMapInt)pErrorInJSON).get();
            response.errorMessage = ((CObjectMapString)pMessageInJSON).get();
      }

      /// <summary>
      /// Marks held locks so that a later save can tell the app was suspended. ACQUIRED, REACQUIRED
      /// and WAS_RESUMED become WAS_SUSPENDED; all other statuses are kept.
      /// </summary>
      public void suspend()
      {
            for (int i = 0; i < m_locks.GetTableSize(); i++)
            {
                  CNGSLock pLock = null;
                  if (m_locks.GetTableEntry(i) != null)
                  {
                        pLock = (CNGSLock)m_locks.GetTableEntry(i).m_data;
                        if (pLock.m_lockAcquisitionStatus == eLockAcquisitionStatus.LAS_ACQUIRED || pLock.m_lockAcquisitionStatus == eLockAcquisitionStatus.LAS_REACQUIRED || pLock.m_lockAcquisitionStatus == eLockAcquisitionStatus.LAS_WAS_RESUMED)
                              pLock.m_lockAcquisitionStatus = eLockAcquisitionStatus.LAS_WAS_SUSPENDED;
                        pLock = null;
                  }
            }
      }

      /// <summary>
      /// Only WAS_SUSPENDED moves to WAS_RESUMED, and saveLockedSharedData rejects both of these
      /// with 3905.
      /// </summary>
      public void resume()
      {
            for (int i = 0; i < m_locks.GetTableSize(); i++)
            {
                  CNGSLock pLock = null;
                  if (m_locks.GetTableEntry(i) != null)
                  {
                        pLock = (CNGSLock)m_locks.GetTableEntry(i).m_data;
                        if (pLock.m_lockAcquisitionStatus == eLockAcquisitionStatus.LAS_WAS_SUSPENDED)
                              pLock.m_lockAcquisitionStatus = eLockAcquisitionStatus.LAS_WAS_RESUMED;
                        pLock = null;
                  }
            }
      }

      /// <summary>
      /// Unlike Dispose, this keeps the table, so the manager stays usable with no locks stored.
      /// </summary>
      public void reset()
      {
            removeDeleteAllLocks();
      }
}
