/*
 * Keeps the server's stored friend lists in step with the friend lists loaded from social
 * networks, and can also clear them. Each db* method wraps a content object with a fresh header,
 * posts it to a REST path under the server URL, and returns the request's message id. The reply
 * arrives later through a FriendsManagerFunctor, which routes it to a handleResponse_* method. A
 * full sync runs as a chain: synchronizeFriends queries the stored friends, the step 1 handler
 * merges each network's stored and loaded lists into add and remove sets and posts them, and the
 * step 2 handler checks the update reply. The functor carries the network list and credentials
 * from the first request to its handler.
 */
using System.Linq;
using com.zenmetor.shared;

public class CFriendsManager : CSingleton
{
    /// <summary>
    /// Class id passed to the CSingleton base, derived by hashing the class name.
    /// </summary>
    private static uint ClassId_CFriendsManager = CStringToKey.HashBytes("CFriendsManager");

    /// <summary>
    /// Held as the base type, created on first use and cast back in GetInstance.
    /// </summary>
    private static CSingleton mInstance = null;


    public static CFriendsManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new CFriendsManager();
        }
        return mInstance as CFriendsManager;
    }


    public CFriendsManager()
        : base(ClassId_CFriendsManager)
    {
    }

    public virtual void Dispose()
    {
    }


    /// <summary>
    /// Asks the server to clear stored friends for every network type from SOCIAL_NETWORK_FACEBOOK
    /// up to, but not including, SOCIAL_NETWORK_COUNT. The reply goes to
    /// handleResponse_resetAllFriends.
    /// </summary>
    public uint resetAllFriends(CNGSUserCredentials pUserCredentials)
    {
        CFriendsManager pFriendsMgr = CFriendsManager.GetInstance();

        CVector<eSocialNetworkType> socialNetworks = new CVector<eSocialNetworkType>();
        for (int i = (int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; i++)
        {
            socialNetworks.Add((eSocialNetworkType)i);
        }

        FriendsManagerFunctor pFunctor = new FriendsManagerFunctor(this, handleResponse_resetAllFriends);
        uint messageId = pFriendsMgr.dbResetFriends(ref socialNetworks, pFunctor, pUserCredentials);

        return messageId;
    }

    /// <summary>
    /// Checks the clear reply through CNGSHeader.checkResponseOk, handing it the message to use on
    /// failure.
    /// </summary>
    public void handleResponse_resetAllFriends(CObjectMap pReturnObject, FriendsManagerFunctor pFunctor)
    {
        CStrWChar failureErrorMessage = new CStrWChar("resetAllFriends failed");
        bool success = CNGSHeader.checkResponseOk(pReturnObject, ref failureErrorMessage);
    }

    //full scale sync friends
    //step1
    public uint synchronizeFriends(CNGSUserCredentials pUserCredentials)
    {
        CFriendsManager pFriendsMgr = GetInstance();
        CVector<eSocialNetworkType> fullScaleSocialNetworks = new CVector<eSocialNetworkType>();//necessary for querying their friends

        // Step 1 of the sync. The functor keeps its own credentials object and the list of queried
        // networks, because the step 1 handler needs both and receives only the reply and this
        // functor.
        FriendsManagerFunctor pFunctor = new FriendsManagerFunctor(this, handleResponse_synchronizeFriendsStep1);
        pFunctor.m_userCredentials.CopyCredentials(pUserCredentials);

        // Only networks whose interface exists and has finished loading friends are queried, so
        // each network in the list had a loaded friend list at request time.
        for (int i = (int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; i++)
        {
            CNGSSocialInterface pSocialInterface = CNGS_Platform.GetInstance().getSocialInterface(i);
            if (pSocialInterface != null && pSocialInterface.getLoadFriendState() == eCNGSLoadFriendState.CNGS_LOAD_FRIENDS_COMPLETED)
            {
                fullScaleSocialNetworks.Add((eSocialNetworkType)i);
                pFunctor.m_socialNetworks.Add((eSocialNetworkType)i);
            }
        }

        // Passing false asks the server for all stored friends, not only registered users, so the
        // merge sees every stored id.
        uint messageId = pFriendsMgr.dbQueryFriends(ref fullScaleSocialNetworks, false, pFunctor, pUserCredentials);

        return messageId;
    }

    //step2
    public void handleResponse_synchronizeFriendsStep1(CObjectMap pReturnObject, FriendsManagerFunctor pFunctor)
    {
        // Runs when the query reply arrives. For each network kept by step 1, it builds the stored
        // list from the reply and the loaded list from the social interface, derives the add and
        // remove sets, and collects only the networks where either set is non-empty.
        CFriendsManager pFriendsMgr = GetInstance();
        CVector<CNGSFriendDataSocialNetwork> addRemoveFriendData = new CVector<CNGSFriendDataSocialNetwork>();
        for (int i = 0; i < pFunctor.m_socialNetworks.Size(); i++)
        {
            eSocialNetworkType socialNetwork = pFunctor.m_socialNetworks.Get(i);
            // Looked up again by type. Step 1 only kept types whose interface was non-null at that
            // time.
            CNGSSocialInterface pSocialInterface = CNGS_Platform.GetInstance().getSocialInterface((int)socialNetwork);

            //query current friends
            CVector<CNGSRemoteUser> databaseFriends = new CVector<CNGSRemoteUser>();
            CVector<CNGSRemoteUser> socialNetworkFriends = new CVector<CNGSRemoteUser>();

            // Each call re-reads the whole reply and keeps only entries for this network or with
            // an unrecognised network name. When the reply reports failure, this network is
            // skipped, so it adds nothing to the update.
            bool success = pFriendsMgr.extractDBFriendsFromResponse(pReturnObject, ref databaseFriends, socialNetwork);
            if (success == true)
            {
                //generate add/remove lists
                for (int j = 0; j < pSocialInterface.getFriendsCount(); j++)
                {
                    CStrWChar friendId = pSocialInterface.getFriendIDAtIndex(j);

                    // Each loaded friend becomes a remote user whose credentials hold only this
                    // network's id, so both lists can be compared through getIDForSocialNetwork.
                    CNGSUserCredentials socialNetworkCredentials = new CNGSUserCredentials();
                    socialNetworkCredentials.setIDForSocialNetwork(socialNetwork, friendId);

                    CNGSRemoteUser socialNetworkFriend = new CNGSRemoteUser(null);
                    socialNetworkFriend.AddSocialNetworkType((int)socialNetwork);
                    socialNetworkFriend.SetCredentials(ref socialNetworkCredentials);
                    socialNetworkFriend.SetIsFriendOfLocalUser(true);

                    socialNetworkFriends.Add(socialNetworkFriend);
                }

                // These need to be in alphabetic sorting order
                // The > < operator sort order is consistent with how the server does the db lookups (upper) http://msdn.microsoft.com/en-us/library/system.string.aspx
                debugPrint(new CStrChar("database friends"), ref databaseFriends);
                // Both lists are logged before the merge. The merge itself does not sort them; it
                // relies on the order they already have.
                debugPrint(new CStrChar("social network friends"), ref socialNetworkFriends);

                // Both sets come from the same two lists, each in its own pass;
                // computeFriendsToAdd has a traced example.
                CNGSFriendDataOperation friendsToAdd = new CNGSFriendDataOperation();
                pFriendsMgr.computeFriendsToAdd(socialNetwork, ref databaseFriends, ref socialNetworkFriends, ref friendsToAdd);
                friendsToAdd.debugPrint();

                CNGSFriendDataOperation friendsToDelete = new CNGSFriendDataOperation();
                pFriendsMgr.computeFriendsToDelete(socialNetwork, ref databaseFriends, ref socialNetworkFriends, ref friendsToDelete);
                friendsToDelete.debugPrint();

                // A network with nothing to change is left out of the update. When a network is
                // included, its add operation is stored before its remove operation.
                if (friendsToAdd.friendIds.Size() != 0 || friendsToDelete.friendIds.Size() != 0)
                {
                    CNGSFriendDataSocialNetwork snData = new CNGSFriendDataSocialNetwork();
                    snData.socialNetwork = socialNetwork;
                    snData.friendOperations.Add(friendsToAdd);
                    snData.friendOperations.Add(friendsToDelete);
                    addRemoveFriendData.Add(snData);
                }
            }
        }

        // The update is posted even when no network changed, in which case friendUpdates is an
        // empty array. The credentials are the ones the functor kept in step 1.
        FriendsManagerFunctor pAddRemoveFunctor = new FriendsManagerFunctor(this, handleResponse_synchronizeFriendsStep2);
        uint messageId = pFriendsMgr.dbAddRemoveFriends(ref addRemoveFriendData, pAddRemoveFunctor, pFunctor.m_userCredentials);
    }

    //step3
    public void handleResponse_synchronizeFriendsStep2(CObjectMap pReturnObject, FriendsManagerFunctor pFunctor)
    {
        // Step 3: checks the status of the update reply, handing checkResponseOk the failure
        // message.
        CStrWChar failureErrorMessage = new CStrWChar("synchronizeFriends failed");
        bool success = CNGSHeader.checkResponseOk(pReturnObject, ref failureErrorMessage);
    }

    /// <summary>
    /// Builds one entry per network holding its name under socialNetwork. Each non-empty operation
    /// adds one key, named by getOperationName, whose value is an array of objects that each carry
    /// one externalid. With add [b] and remove [] for a network, only the add key appears on that
    /// network's entry.
    /// </summary>
    public uint dbAddRemoveFriends(ref CVector<CNGSFriendDataSocialNetwork> friendData, CNGSServerRequestFunctor pFunctor, CNGSUserCredentials pUserCredentials)
    {
        CObjectMapArray messageArray = new CObjectMapArray();

        for (int i = 0; i < friendData.Size(); i++)
        {
            CObjectMapObject entryObject = new CObjectMapObject();
            entryObject.addEntry(new CStrWChar("socialNetwork"), new CObjectMapString(friendData[i].getSocialNetworkName()));
            for (int j = 0; j < friendData[i].friendOperations.Size(); j++)
            {
                if (friendData[i].friendOperations[j].friendIds.Size() > 0)
                {
                    CObjectMapArray friendsArray = new CObjectMapArray();
                    for (int k = 0; k < friendData[i].friendOperations[j].friendIds.Size(); k++)
                    {
                        CObjectMapObject friendObject = new CObjectMapObject();
                        friendObject.addEntry(new CStrWChar("externalid"), new CObjectMapString(friendData[i].friendOperations[j].friendIds[k]));
                        friendsArray.addElement(friendObject);
                    }

                    entryObject.addEntry(friendData[i].friendOperations[j].getOperationName(), friendsArray);
                }
            }
            messageArray.addElement(entryObject);
        }

        CObjectMapObject messageObject = new CObjectMapObject();
        messageObject.addEntry(new CStrWChar("friendUpdates"), messageArray);

        CNGSHeader pHeader = new CNGSHeader();

        CObjectMapObject requestMessage = new CObjectMapObject();
        requestMessage.addEntry(new CStrWChar("header"), pHeader.createObjectRepresentation(true));
        requestMessage.addEntry(new CStrWChar("content"), messageObject);

        // The path is appended with no separator added, so the stored server URL must already end
        // with one for the path to be well formed.
        CStrChar url = new CStrChar(CNGS.GetInstance().GetServerURL());
        url = (url + (CStrChar)"rest/friend/v1/update");

        CObjectMap requestMessage2int = new CObjectMap(requestMessage);
        // The message id is returned at once. The reply is handled through pFunctor rather than
        // returned here.
        CNGSServerRequest pRequest = new CNGSServerRequest(url.ToString(), requestMessage2int, pFunctor, false, true);
        return pRequest.MessageID();
    }

    /// <summary>
    /// When registeredZenmetorUsersOnly is true, the server is asked to return only friends who are
    /// registered users.
    /// </summary>
    public uint dbQueryFriends(ref CVector<eSocialNetworkType> socialNetworks, bool registeredZenmetorUsersOnly, CNGSServerRequestFunctor pFunctor, CNGSUserCredentials pUserCredentials)
    {
        // Each enum value is sent as its name string from getSocialNetworkNameFor. The reply
        // parser maps names back with getSocialNetworkTypeFor.
        CObjectMapArray networkArray = new CObjectMapArray();
        for (int i = 0; i < socialNetworks.Size(); i++)
        {
            networkArray.addElement(new CObjectMapString(CNGSFriendDataSocialNetwork.getSocialNetworkNameFor(socialNetworks[i])));
        }

        CObjectMapObject messageObject = new CObjectMapObject();
        messageObject.addEntry(new CStrWChar("registeredZenmetorUsersOnly"), new CObjectMapBool(registeredZenmetorUsersOnly));
        messageObject.addEntry(new CStrWChar("socialNetworks"), networkArray);

        CNGSHeader pHeader = new CNGSHeader();

        CObjectMapObject requestMessage = new CObjectMapObject();
        requestMessage.addEntry(new CStrWChar("header"), pHeader.createObjectRepresentation(true));
        requestMessage.addEntry(new CStrWChar("content"), messageObject);

        // Same URL rule as in dbAddRemoveFriends.
        CStrChar url = new CStrChar(CNGS.GetInstance().GetServerURL());
        url = (url + (CStrChar)"rest/friend/v1/query");

        CObjectMap requestMessage2 = new CObjectMap(requestMessage);
        CNGSServerRequest pRequest = new CNGSServerRequest(url.ToString(), requestMessage2, pFunctor, false, true);
        return pRequest.MessageID();
    }

    /// <summary>
    /// Same shape as dbQueryFriends without the registered-only flag, posted to the clear path. An
    /// empty network list still sends a request, with an empty array.
    /// </summary>
    public uint dbResetFriends(ref CVector<eSocialNetworkType> socialNetworks, CNGSServerRequestFunctor pFunctor, CNGSUserCredentials pUserCredentials)
    {
        CObjectMapArray networkArray = new CObjectMapArray();
        for (int i = 0; i < socialNetworks.Size(); i++)
        {
            networkArray.addElement(new CObjectMapString(CNGSFriendDataSocialNetwork.getSocialNetworkNameFor(socialNetworks[i])));
        }

        CObjectMapObject messageObject = new CObjectMapObject();
        messageObject.addEntry(new CStrWChar("socialNetworks"), networkArray);

        CNGSHeader pHeader = new CNGSHeader();

        CObjectMapObject requestMessage = new CObjectMapObject();
        requestMessage.addEntry(new CStrWChar("header"), pHeader.createObjectRepresentation(true));
        requestMessage.addEntry(new CStrWChar("content"), messageObject);

        CStrChar url = new CStrChar(CNGS.GetInstance().GetServerURL());
        url = (url + (CStrChar)"rest/friend/v1/clear");

        CObjectMap requestMessage2 = new CObjectMap(requestMessage);
        CNGSServerRequest pRequest = new CNGSServerRequest(url.ToString(), requestMessage2, pFunctor, false, true);
        return pRequest.MessageID();
    }

    /// <summary>
    /// Sorted merge of the two lists by their ids for this network, collecting ids present only in
    /// the loaded list. Trace with stored [a, c] and loaded [a, b, d]: a equals a, so both indexes
    /// advance. c sorts after b, so b is added and the loaded index advances. c sorts before d, so
    /// the stored index advances and the first loop ends. The tail loop then adds d, giving [b, d].
    /// </summary>
    private void computeFriendsToAdd(eSocialNetworkType socialNetwork, ref CVector<CNGSRemoteUser> databaseFriends, ref CVector<CNGSRemoteUser> socialNetworkFriends, ref CNGSFriendDataOperation friendsToAdd)
    {
        friendsToAdd.operation= eOperation.OPERATION_ADD;
            // These need to be in alphabetic sorting order
            // The > < operator sort order is consistent with how the server does the db lookups (upper) http://msdn.microsoft.com/en-us/library/system.string.aspx
            uint dbCounter = 0;
        uint socialNetworkCounter = 0;
        // Runs while both lists have unread items. The break ends it once the loaded list is used
        // up, since nothing is left there to add.
        while (dbCounter < databaseFriends.Size())
        {
            if (socialNetworkCounter < socialNetworkFriends.Size())
            {
                CNGSRemoteUser userDB = databaseFriends.Get((int)dbCounter);
                CNGSUserCredentials credentialsDB = userDB.GetCredentials();
                CStrWChar friendIdDB = credentialsDB.getIDForSocialNetwork(socialNetwork);

                CNGSRemoteUser userSN = socialNetworkFriends.Get((int)socialNetworkCounter);
                CNGSUserCredentials credentialsSN = userSN.GetCredentials();
                CStrWChar friendIdSN = credentialsSN.getIDForSocialNetwork(socialNetwork);
                int sortOrder = string.Compare(((CStrChar)friendIdDB).ToString(), ((CStrChar)friendIdSN).ToString());

                // The stored id sorts after the loaded id, so that loaded id cannot appear further
                // on in the stored list and is added.
                if (sortOrder > 0)
                {
                    friendsToAdd.friendIds.Add(friendIdSN);
                    socialNetworkCounter++;
                }
                else if (sortOrder < 0)
                {

                    // The stored id sorts first, so it has no match in the loaded list. That
                    // matters only for deletion, so here it is just passed over.
                    dbCounter++;
                }
                else
                {
                    // match, don't add
                    dbCounter++;
                    socialNetworkCounter++;
                }
            }
            else
            {
                break;
            }
        }

        // Whatever remains in the loaded list sorts after every stored id, so all of it is added.
        // With an empty stored list, this loop adds every loaded friend.
        while (socialNetworkCounter < socialNetworkFriends.Size())
        {
            CNGSRemoteUser userSN2 = socialNetworkFriends.Get((int)socialNetworkCounter);
            CNGSUserCredentials credentialsSN2 = userSN2.GetCredentials();
            friendsToAdd.friendIds.Add(credentialsSN2.getIDForSocialNetwork(socialNetwork));
            socialNetworkCounter++;
        }
    }

    /// <summary>
    /// Mirror of computeFriendsToAdd, collecting ids present only in the stored list. With stored
    /// [a, c] and loaded [a, b, d]: a matches; c sorts after b, so the loaded index advances; c
    /// sorts before d, so c is removed. The result is [c].
    /// </summary>
    private void computeFriendsToDelete(eSocialNetworkType socialNetwork, ref CVector<CNGSRemoteUser> databaseFriends, ref CVector<CNGSRemoteUser> socialNetworkFriends, ref CNGSFriendDataOperation friendsToDelete)
    {
        friendsToDelete.operation = eOperation.OPERATION_REMOVE;
            // These need to be in alphabetic sorting order
            // The > < operator sort order is consistent with how the server does the db lookups (upper) http://msdn.microsoft.com/en-us/library/system.string.aspx
            uint dbCounter = 0;
        uint socialNetworkCounter = 0;
        while (dbCounter < databaseFriends.Size())
        {
            if (socialNetworkCounter < socialNetworkFriends.Size())
            {
                CNGSRemoteUser userDB = databaseFriends.Get((int)dbCounter);
                CNGSUserCredentials credentialsDB = userDB.GetCredentials();
                CStrWChar friendIdDB = credentialsDB.getIDForSocialNetwork(socialNetwork);

                CNGSRemoteUser userSN = socialNetworkFriends.Get((int)socialNetworkCounter);
                CNGSUserCredentials credentialsSN = userSN.GetCredentials();
                CStrWChar friendIdSN = credentialsSN.getIDForSocialNetwork(socialNetwork);
                int sortOrder = string.Compare(((CStrChar)friendIdDB).ToString(), ((CStrChar)friendIdSN).ToString());

                // The stored id sorts first and the loaded list holds no equal id further on, so
                // it is marked for removal.
                if (sortOrder < 0)
                {
                    friendsToDelete.friendIds.Add(friendIdDB);
                    dbCounter++;
                }
                else if (sortOrder > 0)
                {
                    socialNetworkCounter++;
                }
                else
                {
                    // match, don't add
                    dbCounter++;
                    socialNetworkCounter++;
                }
            }
            else
            {
                break;
            }
        }

        // Stored ids left after the loaded list ran out match nothing, so all of them are removed.
        // With an empty loaded list, every stored friend is removed.
        while (dbCounter < databaseFriends.Size())
        {
            CNGSRemoteUser userDB2 = databaseFriends.Get((int)dbCounter);
            CNGSUserCredentials credentialsDB2 = userDB2.GetCredentials();
            friendsToDelete.friendIds.Add(credentialsDB2.getIDForSocialNetwork(socialNetwork));
            dbCounter++;
        }
    }

    /// <summary>
    /// Returns the reply's content.success flag, or false when there is no reply or no content, and
    /// appends friends only when the flag is true. Each result names a network and lists friends by
    /// externalid. A friend is kept when its network matches requestedSocialNetwork or its name
    /// maps to SOCIAL_NETWORK_UNDEFINED, so with the default argument only the latter pass.
    /// dbFriends is appended to, not cleared.
    /// </summary>
    public bool extractDBFriendsFromResponse(CObjectMap pResponseMessage, ref CVector<CNGSRemoteUser> dbFriends, eSocialNetworkType requestedSocialNetwork = eSocialNetworkType.SOCIAL_NETWORK_UNDEFINED)
    {
        bool success = false;

        if (pResponseMessage != null)
        {
            CObjectMapValue pData = pResponseMessage.getDataAt((CStrWChar)"content");
            if (pData != null)
            {
                CObjectMapValue pEntry = ((CObjectMapObject)pData).getEntry((CStrWChar)"success");

                success = ((CObjectMapBool)pEntry).@get();
                if (success == true)
                {
                    CObjectMapArray pResults = (CObjectMapArray)((CObjectMapObject)pData).getEntry((CStrWChar)"results");
                    if (pResults != null)
                    {
                        for (int i = 0; i < pResults.getLength(); i++)
                        {
                            CObjectMapObject pNetwork = (CObjectMapObject)pResults.getElementAt(i);
                            CObjectMapString pSocialNetworkName = (CObjectMapString)pNetwork.getEntry((CStrWChar)"socialNetwork");
                            CObjectMapArray pFriends = (CObjectMapArray)pNetwork.getEntry((CStrWChar)"friends");

                            for (int j = 0; j < pFriends.getLength(); j++)
                            {
                                CObjectMapObject pFriend = (CObjectMapObject)pFriends.getElementAt(j);
                                // matches response from server
                                CObjectMapString pSocialNetworkExternalId = (CObjectMapString)pFriend.getEntry((CStrWChar)"externalid");

                                eSocialNetworkType socialNetworkType = CNGSSocialInterface.getSocialNetworkTypeFor(pSocialNetworkName.@get());

                                if (socialNetworkType == requestedSocialNetwork || socialNetworkType == eSocialNetworkType.SOCIAL_NETWORK_UNDEFINED)
                                {
                                    CNGSUserCredentials pCredentials = new CNGSUserCredentials();
                                    // The id is stored under the network name string from the
                                    // reply, not the enum, and no social network type is added to
                                    // the user.
                                    pCredentials.setIDForSocialNetwork(pSocialNetworkName.@get(), pSocialNetworkExternalId.@get());

                                    CNGSRemoteUser pDBFriend = new CNGSRemoteUser(null);
                                    pDBFriend.SetCredentials(ref pCredentials);
                                    dbFriends.Add(pDBFriend);
                                }
                            }
                        }
                    }
                }
            }
        }

        return success;
    }

    /// <summary>
    /// Logs each user through its own debugPrint, in list order.
    /// </summary>
    private void debugPrint(CStrChar description, ref CVector<CNGSRemoteUser> friendsList)
    {
        for (int j = 0; j < friendsList.Size(); j++)
        {
            CNGSRemoteUser remoteUser = friendsList.Get(j);
            remoteUser.debugPrint();
        }
    }
}
