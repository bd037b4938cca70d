/*
 * Holds a player's credentials and the server and message-queue operations shared by local and
 * remote users, all acting on one CNGSUserCredentials instance owned by this object. Credentials
 * can be saved to, loaded from and deleted as application data files. Messages and gifts are
 * wrapped in an envelope addressed to this user's client id and posted through the local user's
 * message queue. Avatar ids are fetched or registered through request and handler pairs; each
 * request raises the outstanding read count and its handler lowers it, and the deep-populate
 * variant hands control back to CNGSRemoteUser.deepPopulate once an id above zero is known.
 */
using System;
using com.zenmetor.shared;

public abstract class CNGSUser : CNGSServerObject
{
    public abstract bool IsLocalUser();

    /// <summary>
    /// Owned by this object: the constructor and SetCredentials copy into it rather than replace
    /// it, while GetCredentials returns this same instance, so callers can change it in place.
    /// </summary>
    protected CNGSUserCredentials m_userCredentials = new CNGSUserCredentials();

    public CNGSUser(CNGSUserCredentials pUserCredentials)
    {
        // With null, the credentials stay at their default-constructed values.
        if (pUserCredentials != null)
        {
            m_userCredentials.CopyCredentials(pUserCredentials);
        }
    }

    ~CNGSUser()
    {
    }

    public void SaveCredentials(string fileName)
    {
        CStrWChar sFileName = fileName;
        m_userCredentials.writeToFile(ref sFileName, false);
    }

    public void LoadCredentials(string fileName)
    {
        CStrWChar sFileName = fileName;
        m_userCredentials.readFromFile(ref sFileName, false);
    }

    public void ResetCredentials(string fileName)
    {
        // Credentials are reset in memory first; the file is deleted only when a name is given, so
        // ResetCredentials(null) keeps the saved copy.
        m_userCredentials.reset();

        if (fileName != null)
        {
            DeleteCredentialsFile(fileName);
        }
    }

    public static bool CredentialsFileExists(string fileName)
    {
        string path;
        // Both static helpers resolve the bare file name to a path under application data before
        // calling the file manager.
        CFileUtil.GetApplicationDataPathForFile(out path, fileName);
        return ICFileMgr.GetInstance().Exists(path);
    }

    public static void DeleteCredentialsFile(string fileName)
    {
        string path;
        CFileUtil.GetApplicationDataPathForFile(out path, fileName);
        ICFileMgr.GetInstance().Delete(path);
    }

    public void SetClientID(int clientID)
    {
        m_userCredentials.m_clientID = clientID;
    }

    public int GetClientID()
    {
        return m_userCredentials.m_clientID;
    }

    public void SetNickName(CStrWChar nickname)
    {
        m_userCredentials.m_nickName = nickname;
    }

    public CStrWChar GetNickName()
    {
        return m_userCredentials.m_nickName;
    }

    /// <summary>
    /// Returns the same reference as GetNickName.
    /// </summary>
    public CStrWChar GetNickNamePtr()
    {
        return m_userCredentials.m_nickName;
    }

    public void SetEmail(CStrWChar email)
    {
        m_userCredentials.m_email = email;
    }

    public CStrWChar GetEmail()
    {
        return m_userCredentials.m_email;
    }

    public void SetIDForSocialNetwork(eSocialNetworkType socialNetwork, CStrWChar socialNetID)
    {
        m_userCredentials.setIDForSocialNetwork(socialNetwork, socialNetID);
    }

    public CStrWChar GetIDForSocialNetwork(eSocialNetworkType socialNetwork)
    {
        return m_userCredentials.getIDForSocialNetwork(socialNetwork);
    }

    public CStrWChar GetAliasForSocialNetwork(eSocialNetworkType socialNetwork)
    {
        return m_userCredentials.getAliasForSocialNetwork(socialNetwork);
    }

    public void SetAliasForSocialNetwork(eSocialNetworkType socialNetwork, CStrWChar socialNetAlias)
    {
        m_userCredentials.setAliasForSocialNetwork(socialNetwork, socialNetAlias);
    }

    public void SendMessage(CObjectMapValue pMsg, uint duration, long messageType, bool pushNotify = false, CNGSPushNotificationDetails pNotifyDetails = null)
    {
        CNGSLocalUser lu = CNGS.GetInstance().GetLocalUser();
        CVector<CObjectMapObject> envs = new CVector<CObjectMapObject>();
        // One envelope addressed to this user's client id; PostEnvelopes takes a list, so the
        // single message is wrapped in a one-element vector.
        CObjectMapObject env = lu.GetMessageQueue().CreateEnvelopeObject(m_userCredentials.m_clientID, pMsg, duration, messageType, pushNotify, pNotifyDetails);
        envs.AddElement(env);
        lu.GetMessageQueue().PostEnvelopes(envs);
    }

    /// <summary>
    /// Same as the object overload, but the payload is a wide string.
    /// </summary>
    public void SendMessage(ref CStrWChar msgString, uint duration, long messageType, bool pushNotify = false, CNGSPushNotificationDetails pNotifyDetails = null)
    {
        CNGSLocalUser lu = CNGS.GetInstance().GetLocalUser();
        CVector<CObjectMapObject> envs = new CVector<CObjectMapObject>();
        CObjectMapObject env = lu.GetMessageQueue().CreateEnvelopeObject(m_userCredentials.m_clientID, msgString, duration, messageType, pushNotify, pNotifyDetails);
        envs.AddElement(env);
        lu.GetMessageQueue().PostEnvelopes(envs);
    }

    /// <summary>
    /// Saves one attribute named 'friendMsg_' followed by this user's client id, so client 42 gives
    /// 'friendMsg_42', with messageType as its value, under the local user's credentials; the local
    /// timestamp is set right after the save is sent, not when it completes.
    /// </summary>
    public void setFriendMsgTimestampOnServer(CNGSServerRequestFunctor pFunctor, int messageType)
    {
        CAttributeManager attrMgr = CAttributeManager.GetInstance();

        CVector<CNGSAttribute> timestamps = new CVector<CNGSAttribute>();

        CStrWChar tsAttrName = new CStrWChar("friendMsg_");
        tsAttrName += m_userCredentials.m_clientID.ToString();
        CNGSAttribute timestampAttr = new CNGSAttribute(tsAttrName, messageType, 901);
        timestampAttr.debugPrint();
        timestamps.Add(timestampAttr);

        // A write, not a read, is counted for this request.
        AddWriteRequestOutstanding();

        attrMgr.saveDataToServer(timestamps, pFunctor, CNGS.GetInstance().GetLocalUser().GetCredentials(), false);
        CNGSSession mySess = CNGS.GetInstance().GetLocalUser().GetSession();

        setFriendMsgTimestampLocally(m_userCredentials.m_clientID, mySess.getNetworkCurrentTimeMS());
    }

    /// <summary>
    /// Looks the remote user up with a credentials object holding only the client id; if the
    /// factory returns null, nothing is stored.
    /// </summary>
    public void setFriendMsgTimestampLocally(int friendId, UInt64 timeStampMS)
    {
        CNGSUserCredentials credential = new CNGSUserCredentials();
        credential.m_clientID = friendId;

        CNGSRemoteUser rmUser = CNGS.GetInstance().GetFactory().getRemoteUserByCredentials(credential);
        if (rmUser != null)
        {
            rmUser.m_lastMsgTimestampMS = timeStampMS;
        }
    }

    /// <summary>
    /// The default duration is 24 * 60 * 60 = 86400, and gifts use message type 40; the description
    /// is converted to a narrow string for CreateGiftMsgObject.
    /// </summary>
    public void SendGift(CStrWChar giftDescription, long itemId, int quantity, uint duration = 24 * 60 * 60, bool isReceiptRequired = true,
                          bool pushNotify = false, CNGSPushNotificationDetails pNotifyDetails = null)
    {
        SendMessage(CNGS.GetInstance().GetLocalUser().GetMessageQueue().CreateGiftMsgObject(((CStrChar)giftDescription).ToString(), isReceiptRequired, itemId, quantity, 0L, 0L, 0L), duration,
                     40L, pushNotify, pNotifyDetails);
    }

    public uint RegisterForAvatarIdFromServer()
    {
        // Balanced by CompleteReadRequestOutstanding in
        // HandleRegisterForAvatarIdFromServerResponse, which runs on success and on error.
        AddReadRequestOutstanding();

        CObjectMap pMessage = new CObjectMap();

        // The beginObject and endObject calls nest: the outer object holds the header and a 'user'
        // object whose only entry is this user's client id.
        pMessage.beginObject();
        InsertHeaderIntoMessage(pMessage, "ngs.avatar.register", false);
        pMessage.beginObject((CStrWChar)"user");
        pMessage.addEntry((CStrWChar)"id", new CObjectMapInt(GetClientID()));
        pMessage.endObject();

        pMessage.endObject();

        CNGSUserFunctor pFunctor = new CNGSUserFunctor(this, new CNGSUserFunctor.ResponseHandler(HandleRegisterForAvatarIdFromServerResponse), null);
        uint tagId = SendMessageToServer(pMessage, "resources/avatar/registeravatar", pFunctor);
        return tagId;
    }

    public void HandleRegisterForAvatarIdFromServerResponse(CObjectMap pResponseMessage, CNGSUserFunctor pFunctor)
    {
        if (WasErrorInResponse(pResponseMessage, pFunctor, "HandleRegisterForAvatarIdFromServerResponse") == 0)
        {
            // Parse for  needed information
            CObjectMapObject pObjFound = (CObjectMapObject)pResponseMessage.getRoot();
            // A root 'id' that is not an integer leaves the avatar id and validity as they were.
            if (pObjFound != null)
            {
                CObjectMapValue pIdFound = pObjFound.getEntry((CStrWChar)"id");
                if (pIdFound.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
                {
                    // Read as a long and narrowed to int for SetAvatarID.
                    long avatarId = (long)((CObjectMapInt)pIdFound).get();
                    SetAvatarID((int)avatarId);
                    SetIsValid(true);
                }
            }
        }
        else
        {
            SetIsValid(false);
        }

        CompleteReadRequestOutstanding();
    }

    public CObjectMapObject CreateAvatarIdFromServerRequest()
    {
        CObjectMapObject pMessage = new CObjectMapObject();
        // Shared by both avatar id queries, so they send the same body to the same resource and
        // differ only in their handlers.
        InsertHeaderIntoMessageObject(pMessage, "ngs.avatar.query", true);
        pMessage.addEntry((CStrWChar)"user", GetUserObject());
        return pMessage;
    }

    public uint GetAvatarIdFromServer()
    {
        AddReadRequestOutstanding();

        CObjectMap pMessage = new CObjectMap(CreateAvatarIdFromServerRequest());

        CNGSUserFunctor pFunctor = new CNGSUserFunctor(this, new CNGSUserFunctor.ResponseHandler(HandleGetAvatarIdFromServerResponse), null);
        uint tagId = SendMessageToServer(pMessage, "resources/avatar/queryavatarid", pFunctor);
        return tagId;
    }

    public void HandleGetAvatarIdFromServerResponse(CObjectMap pResponseMessage, CNGSUserFunctor pFunctor)
    {
        if (WasErrorInResponse(pResponseMessage, pFunctor, "HandleGetAvatarIdFromServerResponse") == 0)
        {
            // The path 'list,0,id', with ',' as separator, reads the id of the first element of
            // the 'list' array.
            CObjectMapValue pIdFound = pResponseMessage.getDataAt((CStrWChar)"list,0,id", (CStrWChar)",");
            if ((pIdFound != null) && (pIdFound.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT))
            {
                SetAvatarID((int)((CObjectMapInt)pIdFound).get());
            }
            // When no integer id was found, the previously stored id decides validity; zero or
            // below counts as invalid.
            if (GetAvatarID() <= 0)
            {
                SetIsValid(false);
            }
            else
            {
                SetIsValid(true);
            }
        }
        else
        {
            // If the request failed because there was no avatarId, try force registering now.
            RegisterForAvatarIdFromServer();
        }

        // On an error, the registration request has already raised the read count before this
        // query's read is closed.
        CompleteReadRequestOutstanding();
    }

    /// <summary>
    /// populateContentFile is boxed as the functor cookie and unboxed in the handler.
    /// </summary>
    public uint GetAvatarIdAndContinueDeepPopulate(bool populateContentFile)
    {
        AddReadRequestOutstanding();

        CObjectMap pMessage = new CObjectMap(CreateAvatarIdFromServerRequest());

        CNGSUserFunctor pFunctor = new CNGSUserFunctor(this, new CNGSUserFunctor.ResponseHandler(HandleGetAvatarIdAndContinueDeepPopulateResponse), populateContentFile);
        uint tagId = SendMessageToServer(pMessage, "resources/avatar/queryavatarid", pFunctor);
        return tagId;
    }

    public void HandleGetAvatarIdAndContinueDeepPopulateResponse(CObjectMap pResponseMessage, CNGSUserFunctor pFunctor)
    {
        if (WasErrorInResponse(pResponseMessage, pFunctor, "HandleGetAvatarIdAndContinueDeepPopulateResponse") == 0)
        {
            CObjectMapValue pIdFound = pResponseMessage.getDataAt((CStrWChar)"list,0,id", (CStrWChar)",");
            if ((pIdFound != null) && (pIdFound.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT))
            {
                SetAvatarID((int)((CObjectMapInt)pIdFound).get());
            }
            if (GetAvatarID() <= 0)
            {
                SetIsValid(false);
                // Casts to CNGSRemoteUser, so this path throws InvalidCastException for any other
                // kind of CNGSUser.
                CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleGuestDeepPopulated((CNGSRemoteUser)this, false);
            }
            else
            {
                SetIsValid(true);
            }
        }
        else
        {
            SetIsValid(false);
            CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleGuestDeepPopulated((CNGSRemoteUser)this, false);
        }

        // Closed before deepPopulate is retried, so this request's read is no longer counted when
        // deepPopulate checks isAvailable.
        CompleteReadRequestOutstanding();

        bool populateContentFile = (bool)pFunctor.GetCookie();
        // Also runs after an error if an id above zero was already stored; deepPopulate only
        // refetches for a negative id, so it does not come back here.
        if (GetAvatarID() > 0)
        {
            ((CNGSRemoteUser)this).deepPopulate(populateContentFile);
        }
    }

    public CObjectMapObject GetUserObject()
    {
        return m_userCredentials.GetUserObject();
    }

    public CObjectMapObject GetAvatarObject()
    {
        return m_userCredentials.GetAvatarObject();
    }

    public void SetCredentials(ref CNGSUserCredentials userCredentials)
    {
        m_userCredentials.CopyCredentials(userCredentials);
    }

    public void UpdateCredentials(ref CNGSUserCredentials userCredentials)
    {
        // Attempt to merge the new credentials with what we already have
        if (!m_userCredentials.mergeWith(ref userCredentials, true))
        {
            // If the merge failed, then just perform a standard copy
            m_userCredentials.CopyCredentials(userCredentials);
        }
    }

    public virtual void GetSKUBonusItems(CStrWChar sku, CVector<CNGSAttribute> bonusItems)
    {
        // The local user can override this definition to supply the full list of valid SKUs
        return;
    }

    /// <summary>
    /// Returns '??' unless a subclass overrides it.
    /// </summary>
    public virtual CStrWChar GetSKUBonusNameForItem(CNGSAttribute pAttribute)
    {
        // The local user can override this definition to supply the full list of valid SKUs
        CStrWChar ret = new CStrWChar("??");
        return ret;
    }

    int GetAllByTypeMessagesFromUser(CVector<long> msgResultVect, long type = 0,
                                        CNGSFromServerMessage.CNGS_MSG_SUBTYPE subtype = CNGSFromServerMessage.CNGS_MSG_SUBTYPE.IGNORED)
    {
        // Delegates to the local user's message queue with this user's client id, passing the type
        // and subtype through; by default these are 0 and IGNORED.
        int sum = CNGS.GetInstance().GetLocalUser().GetMessageQueue().GetAllMessagesByUserAndType(msgResultVect,
                      GetClientID(), type, subtype);
        return sum;
    }

    public void DebugPrint()
    {
        m_userCredentials.debugPrint();
    }

    public virtual bool IsPopulated()
    {
        return false;
    }

    public void SetAvatarID(int avatarID)
    {
        m_userCredentials.m_avatarId = avatarID;
    }

    public CNGSUserCredentials GetCredentials()
    {
        return m_userCredentials;
    }

    /// <summary>
    /// The handlers treat zero or below as missing, while deepPopulate refetches only when the id
    /// is negative.
    /// </summary>
    int GetAvatarID()
    {
        return m_userCredentials.m_avatarId;
    }
}
