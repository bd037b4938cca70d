/*
 * Represents another player as seen from the local client: it holds that player's credentials,
 * friend flag and social network bitmask, and fetches their game data from the server. Objects
 * implementing CSaveRestoreInterface are registered first, for example by the DRADARIAFriend
 * constructor. deepPopulate then resets them and requests their collection types, and
 * HandleDeepPopulateResponse fills every one from a single attribute hash and tells the local
 * user's notification handler. When credentials arrive invalid but carry a nickname, the
 * constructor looks the player up by gamertag, and the response marks them valid only on one exact
 * match. Each request raises the outstanding read count and its handler lowers it again.
 */
using System;
using com.zenmetor.shared;

public class CNGSRemoteUser : CNGSUser
{
    protected bool m_isFriendOfLocalUser;
    /// <summary>
    /// Written from outside by CNGSUser.setFriendMsgTimestampLocally, which stores the local
    /// session's network time when a friend message timestamp is saved.
    /// </summary>
    public UInt64 m_lastMsgTimestampMS;
    /// <summary>
    /// Bitmask of social network types, one bit per type number; see AddSocialNetworkType.
    /// </summary>
    int m_snType;
    /// <summary>
    /// Kept equal to the size of m_registeredFriendDataArray by registerSaveRestoreInterface; every
    /// loop over registered objects runs up to this count.
    /// </summary>
    int m_numRegisteredGameDataObjects;
    /// <summary>
    /// Holds the flag from the last deepPopulate call that got past its checks; RemoteDataRequested
    /// reads it back.
    /// </summary>
    bool m_populateContentFile;
    CVector<CSaveRestoreInterface> m_registeredFriendDataArray = new CVector<CSaveRestoreInterface>();

    bool downloadFileBackedDataFriend(uint idx)
    {
        bool success = false;
        return success;
    }

    public CNGSRemoteUser(CNGSUserCredentials pUserCredentials = null)
        : base(pUserCredentials)
    {
        m_isFriendOfLocalUser = false;
        m_lastMsgTimestampMS = 0;
        m_snType = 0;

        // With null credentials the user keeps the state the base constructor gives it, and
        // validity is not set here.
        if (pUserCredentials != null)
        {
            SetIsValid(pUserCredentials.isValid());
            // A nickname lookup starts only when the credentials are not yet valid and the
            // nickname is non-empty; it is asynchronous, so the user may become valid after
            // construction returns.
            if (!pUserCredentials.isValid() && (((CStrChar)pUserCredentials.m_nickName).GetLength() != 0))
            {
                PopulateViaNickname();
            }
        }
    }

    public override void Dispose()
    {
        m_registeredFriendDataArray.Clear();
    }

    public override bool IsLocalUser()
    {
        return false;
    }

    public bool GetIsFriendOfLocalUser()
    {
        return m_isFriendOfLocalUser;
    }

    public void SetIsFriendOfLocalUser(bool isFriend)
    {
        m_isFriendOfLocalUser = isFriend;
    }

    public void registerSaveRestoreInterface(CSaveRestoreInterface pFriendData)
    {
        m_registeredFriendDataArray.Add(pFriendData);
        // The count is refreshed on every add, so an object registered between deepPopulate and
        // its response still receives the response data.
        m_numRegisteredGameDataObjects = m_registeredFriendDataArray.Size();
    }

    public bool deepPopulate(bool populateContentFile)
    {
        CAttributeManager attrMgr = CAttributeManager.GetInstance();

        // Returns false without sending anything while the user is busy.
        if (!isAvailable())
        {
            return false;
        }
        // Only a negative avatar id triggers the avatar query; its handler calls deepPopulate
        // again with the same flag once an id above zero is stored, so a false return here can
        // still lead to a populate later.
        if (m_userCredentials.m_avatarId < 0)
        {
            // Do this to attempt to get the avatarId for the user if it's missing,
            // then make a deepPopulate call if avatarId becomes > 0.
            GetAvatarIdAndContinueDeepPopulate(populateContentFile);
            return false;
        }

        m_populateContentFile = populateContentFile;

        // Every registered object is cleared before the request, so stale data does not survive a
        // response that carries no attributes.
        for (int i = 0; i < m_numRegisteredGameDataObjects; i++)
        {
            CSaveRestoreInterface data = m_registeredFriendDataArray[i];
            data.resetAllData();
        }

        CVector<int> collectionTypes = new CVector<int>();
        // One collection type per registered object, in registration order; duplicate types are
        // passed through unchanged.
        getFriendCollectionTypes(ref collectionTypes);

        // Balanced by CompleteReadRequestOutstanding in HandleDeepPopulateResponse.
        AddReadRequestOutstanding();
        CNGSRemoteUserFunctor pFunctor = new CNGSRemoteUserFunctor(this, new CNGSRemoteUserFunctor.ResponseHandler(HandleDeepPopulateResponse), null);
        attrMgr.getDataFromServer(collectionTypes, pFunctor, GetCredentials());

        return true;
    }

    public void HandleDeepPopulateResponse(CObjectMap pResponseMessage, CNGSRemoteUserFunctor pFunctor)
    {
        CAttributeManager attrMgr = CAttributeManager.GetInstance();
        bool foundSomething = false;
        bool downloadsStarted = false;

        // On an error response nothing is parsed and foundSomething stays false, but the read is
        // still completed and the handler still notified below.
        if (WasErrorInResponse(pResponseMessage, pFunctor, "HandleDeepPopulateResponse") == 0)
        {
            // Parse attributes
            CHash attrHash = new CHash();
            attrHash.Init(20, 20, true);

            int foundAttributes = attrMgr.extractAttributeValuesAsHashMap(pResponseMessage, pFunctor, attrHash);
            if (foundAttributes > 0)
            {
                foundSomething = true;
                // Every registered object receives the same hash and is handed all of the
                // attributes found.
                for (int dataSubClass = 0; dataSubClass < m_numRegisteredGameDataObjects; dataSubClass++)
                {
                    m_registeredFriendDataArray[dataSubClass].setAllData(attrHash);
                }

                int nEntries = attrHash.GetTableSize();
                for (int i = 0; i < nEntries; i++)
                {
                    for (CHash.Node pNode = attrHash.GetTableEntry(i); pNode != null; pNode = pNode.m_next)
                    {
                        CNGSAttribute pAttrib = (CNGSAttribute)pNode.m_data;
                    }
                }
            }
        }

        // downloadsStarted is never set to true in this method, so every response closes the read
        // and sends a notification; friends and guests go to different handler methods, chosen by
        // m_isFriendOfLocalUser.
        if (!downloadsStarted)
        {
            CompleteReadRequestOutstanding();
            if (m_isFriendOfLocalUser)
            {
                CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleFriendDeepPopulated(this, foundSomething);
            }
            else
            {
                CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleGuestDeepPopulated(this, foundSomething);
            }
        }
    }

    /// <summary>
    /// Builds a friend.request message naming the local user as 'user' and this remote user's
    /// client id as the single 'brother', posts it to the friend request resource and returns the
    /// tag from SendMessageObjectToServer.
    /// </summary>
    uint SetupFriendInvite()
    {
        CObjectMapObject pMessage = new CObjectMapObject();

        // Messages to server
        InsertHeaderIntoMessageObject(pMessage, "friend.request", false);

        CObjectMapArray p1 = new CObjectMapArray();
        CObjectMapObject p2 = new CObjectMapObject();
        CObjectMapObject p3 = new CObjectMapObject();

        p3.addEntry((CStrWChar)"id", new CObjectMapInt(GetClientID()));
        p2.addEntry((CStrWChar)"brother", p3);
        p1.addElement(p2);
        pMessage.addEntry((CStrWChar)"user", CNGS.GetInstance().GetLocalUser().GetUserObject());
        pMessage.addEntry((CStrWChar)"brothers", p1);

        // Setup functor to be called on HTTP response
        CNGSRemoteUserFunctor pFunctor = new CNGSRemoteUserFunctor(this, new CNGSRemoteUserFunctor.ResponseHandler(HandleSetupFriendInviteResponse), null);
        return SendMessageObjectToServer(pMessage, "resources/friend/request", pFunctor);
    }

    private void HandleSetupFriendInviteResponse(CObjectMap pResponseMessage, CNGSRemoteUserFunctor pFunctor)
    {
        // Only checks the response for an error; nothing else is done with the result.
        WasErrorInResponse(pResponseMessage, pFunctor, "HandleInviteFriendsResponse");
    }

    /// <summary>
    /// Does two things in order: sends the server friend request through SetupFriendInvite, then
    /// queues a message to this user carrying this user's object and the local user's client id
    /// with status 1.
    /// </summary>
    public void SendFriendRequest()
    {
        SetupFriendInvite();

        CObjectMapObject pUser = new CObjectMapObject();
        pUser.addEntry((CStrWChar)"user", GetUserObject());

        CObjectMapArray pBrothers = new CObjectMapArray();
        CObjectMapObject pBrother = new CObjectMapObject();
        CObjectMapObject pObjBrother = new CObjectMapObject();

        pObjBrother.addEntry((CStrWChar)"id", new CObjectMapInt(CNGS.GetInstance().GetLocalUser().GetClientID()));
        pBrother.addEntry((CStrWChar)"brother", pObjBrother);
        pBrother.addEntry((CStrWChar)"status", new CObjectMapInt(1));
        pBrothers.addElement(pBrother);
        pUser.addEntry((CStrWChar)"brothers", pBrothers);

        // Duration is 7 * 24 * 60 = 10080 and the message type is 2; see CNGSUser.SendMessage.
        SendMessage(pUser, 7 * 24 * 60, 2L);
    }

    /// <summary>
    /// Returns 0 without sending when the nickname is empty; otherwise raises the outstanding read
    /// count, which HandlePopulateViaNicknameResponse lowers, and returns the tag of the getOther
    /// request.
    /// </summary>
    public uint PopulateViaNickname()
    {
        uint tagId = 0;
        if (((CStrChar)(m_userCredentials.m_nickName)).GetLength() != 0)
        {
            AddReadRequestOutstanding();

            CObjectMapObject pMessageObj = new CObjectMapObject();
            CObjectMapObject pObjGamerTag = new CObjectMapObject();
            pObjGamerTag.addEntry((CStrWChar)"gamertag", new CObjectMapString(m_userCredentials.m_nickName));
            CObjectMapObject pObjBrother = new CObjectMapObject();
            pObjBrother.addEntry((CStrWChar)"brother", pObjGamerTag);
            pObjBrother.addEntry((CStrWChar)"items", new CObjectMapInt(1));
            pObjBrother.addEntry((CStrWChar)"status", new CObjectMapInt(0));
            pObjBrother.addEntry((CStrWChar)"batch", new CObjectMapBool(false));

            InsertHeaderIntoMessageObject(pMessageObj, "", false);
            pMessageObj.addEntry((CStrWChar)"user", CNGS.GetInstance().GetLocalUser().GetUserObject());
            pMessageObj.addEntry((CStrWChar)"brother", pObjBrother);
            CObjectMap pMessage = new CObjectMap(pMessageObj);

            CNGSRemoteUserFunctor pFunctor = new CNGSRemoteUserFunctor(this, new CNGSRemoteUserFunctor.ResponseHandler(HandlePopulateViaNicknameResponse), null);
            tagId = SendMessageToServer(pMessage, "resources/friend/getOther", pFunctor);
        }
        return tagId;
    }

    public void HandlePopulateViaNicknameResponse(CObjectMap pResponseMessage, CNGSRemoteUserFunctor pFunctor)
    {
        if (WasErrorInResponse(pResponseMessage, pFunctor, "HandlePopulateViaNicknameResponse") == 0)
        {
            // Only an array under 'list' is examined; any other type leaves the credentials and
            // validity as they were.
            CObjectMapValue pListFound = pResponseMessage.getDataAt((CStrWChar)"list");
            if (CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY == pListFound.getType())
            {
                int itemsFound = ((CObjectMapArray)pListFound).getLength();
                int numProperMatches = 0;
                for (int i = 0; i < itemsFound; i++)
                {
                    CObjectMapObject pMatch = (CObjectMapObject)((CObjectMapArray)pListFound).getElementAt(i);
                    CNGSUserCredentials credentials = new CNGSUserCredentials(pMatch, true);
                    // Each exact nickname match is copied over the current credentials, so with
                    // several matches the last one wins.
                    if ((CStrChar)credentials.m_nickName == (CStrChar)m_userCredentials.m_nickName)
                    {
                        numProperMatches++;
                        m_userCredentials.CopyCredentials(credentials);
                    }
                }
                // Validity is set only for exactly one match; for example, two matches leave the
                // credentials copied from the second match but the validity unchanged.
                if (numProperMatches == 1)
                {
                    SetIsValid(true);
                }
            }
        }

        // Runs on success and on error alike, balancing the AddReadRequestOutstanding in
        // PopulateViaNickname.
        CompleteReadRequestOutstanding();
    }

    /// <summary>
    /// Sets bit 'type', so adding types 0 and 2 gives m_snType == 5; C# uses only the low five bits
    /// of an int shift count, so type 32 sets the same bit as type 0.
    /// </summary>
    public void AddSocialNetworkType(int type)
    {
        m_snType |= (1 << type);
    }

    public void RemoveSocialNetworkType(int type)
    {
        // Clears that bit; removing a type that was never added leaves the mask unchanged.
        m_snType &= ~(1 << type);
    }

    public bool IsFromSocialNetwork(int type)
    {
        return ((m_snType & (1 << type)) != 0);
    }

    public int GetSocialNetworkType()
    {
        return m_snType;
    }

    void getFriendCollectionTypes(ref CVector<int> collectionTypes)
    {
        for (int i = 0; i < m_numRegisteredGameDataObjects; i++)
        {
            CSaveRestoreInterface data = m_registeredFriendDataArray[i];
            int collectionType = data.getCollectionType();
            collectionTypes.Add(collectionType);
        }
    }

    public void debugPrint()
    {
        m_userCredentials.debugPrint();
    }

    bool RemoteDataRequested()
    {
        return m_populateContentFile;
    }

    /// <summary>
    /// Available means not busy; deepPopulate refuses to start otherwise.
    /// </summary>
    public virtual bool isAvailable()
    {
        if (!isBusy())
        {
            return true;
        }

        return false;
    }

    public bool HandleContentFileDownloadedFriend(bool success, int friendId, byte[] pData, int size)
    {
        return true;
    }
}

public class DRADARIAFriend : CNGSRemoteUser
{
    protected bool m_isPopulated;

    public CPublicData1 m_friendData = new CPublicData1();

    public DRADARIAFriend(CNGSUserCredentials pUserCredentials = null)
        : base(pUserCredentials)
    {
        // The populated flag changes only through SetPopulated; nothing in this class sets it to
        // true.
        SetPopulated(false);

        // Registers m_friendData as this friend's save-restore object, so deepPopulate resets it
        // and its response fills it.
        registerSaveRestoreInterface(m_friendData);
    }

    public override void Dispose()
    {
    }

    public void setData(CHash attributes)
    {
        // Passes the hash straight to m_friendData, the same object that the deepPopulate response
        // fills through setAllData.
        m_friendData.setData(attributes);
    }

    public override bool IsPopulated()
    {
        return m_isPopulated;
    }

    public virtual void SetPopulated(bool popped)
    {
        m_isPopulated = popped;
    }
}
