/*
 * Keeps the state of the player on this device for a networked game service and runs that player's
 * server traffic: credentials, password, session, a from-server message queue and three
 * remote-user lists. Requests are built as nested object maps and sent with
 * SendMessageObjectToServer, together with a CNGSLocalUserFunctor that names the response handler
 * and carries a network type and a cookie. The handlers update the lists and credentials and then
 * report to CNGSLoginFlow and to the registered CNotificationHandler. Most requests raise an
 * outstanding-read count before sending, and their handler lowers it once at the end. Login runs
 * ValidateUser and then HandleValidateUserResponse, which either syncs the session and reports
 * success, treats the result as a change of primary user, registers and validates again, or
 * reports an error. The m_socialNetworkStatus bitmask is shared by login, logout, isAuthenticated
 * and Deauthenticate.
 */
using System;
using com.zenmetor.shared;

/// <summary>
/// Client ID, nickname, credentials and the read-request counting come from the base classes.
/// Dispose, SetIsValid, Reset, IsLocalUser and the two SKU bonus methods override base members.
/// </summary>
public class CNGSLocalUser : CNGSUser
{
	/// <summary>
	/// Every credential save, load, reset, existence check and delete in this class uses this name.
	/// HandleAttemptToContinueSession also reads it directly to compare the saved nickname.
	/// </summary>
	public const String CREDENTIAL_FILE_NAME = "Credentials.dat";

	/// <summary>
	/// Upper bound for the random non-friend count requested from the server.
	/// </summary>
	private const uint MAX_RANDOM_FRIENDS = 5;

	/// <summary>
	/// Starts empty and is changed only through SetPassword.
	/// GetObjectMapRepresentationForUpdateUserInfo puts it into each modifyuserinfo request.
	/// </summary>
	protected CStrWChar m_password = "";

	/// <summary>
	/// Holds matched friends whose credentials have a valid avatar.
	/// HandleValidateFriendListFromServerResponse also flags each of them as a friend of the local
	/// user.
	/// </summary>
	protected CNGSRemoteUserList m_pFriendList;

	/// <summary>
	/// Holds every friend the server matched, with or without an avatar, so it is a superset of
	/// m_pFriendList.
	/// </summary>
	protected CNGSRemoteUserList m_pAllFriendsList;

	/// <summary>
	/// Holds random players from user.random.nonfriends. Each well-formed reply replaces the whole
	/// list.
	/// </summary>
	protected CNGSRemoteUserList m_pRandomNonFriendList;

	/// <summary>
	/// CNGSHandleUserLogin loads the IDs of messages still to be acknowledged into this queue.
	/// Primary logout and a primary user change write those IDs to storage before the queue is
	/// reset.
	/// </summary>
	protected CNGSFromServerMessageQ m_pMessageQueue;

	/// <summary>
	/// ValidateUser checks this session's validity to decide between resuming and a fresh
	/// validate-user request.
	/// </summary>
	protected CNGSSession m_pSession;

	protected bool m_friendListTimestampsUpdated;

	protected CNGSSKUBonus m_pSKUBonus;

	/// <summary>
	/// Stays null until registerNotificationHandler runs. The CNGSHandle* methods call it without a
	/// null check, so a handler must be registered before any login event or server response
	/// arrives.
	/// </summary>
	protected CNotificationHandler m_pNotificationHandler;

	/// <summary>
	/// Bit 1 &lt;&lt; snType is set for each social network that is logged in. For example,
	/// networks 1 and 3 give 2 + 8 = 10.
	/// </summary>
	private int m_socialNetworkStatus;

	/// <summary>
	/// All lists start out invalid, so readers wait until a server response marks them valid.
	/// </summary>
	public CNGSLocalUser(CNGSUserCredentials pUserCredentials = null) : base(pUserCredentials)
	{
		m_pMessageQueue = null;
		m_pSession = null;
		m_friendListTimestampsUpdated = false;

		// Each object is created new for this user. A second CNGSLocalUser therefore shares no
		// queue, session or list with this one.
		m_pMessageQueue = new CNGSFromServerMessageQ();
		m_pSession = new CNGSSession();
		m_pFriendList = new CNGSRemoteUserList();
		m_pAllFriendsList = new CNGSRemoteUserList();
		m_pRandomNonFriendList = new CNGSRemoteUserList();
		m_pSKUBonus = new CNGSSKUBonus();
		// Calls that report to the game fail until a handler is registered.
		m_pNotificationHandler = null;
		m_socialNetworkStatus = 0;
		// Each list is reset before being marked invalid, so it starts empty as well as not ready
		// to read.
		m_pFriendList.reset();
		m_pFriendList.SetIsValid(false);
		m_pAllFriendsList.reset();
		m_pAllFriendsList.SetIsValid(false);
		m_pRandomNonFriendList.reset();
		m_pRandomNonFriendList.SetIsValid(false);
	}

	/// <summary>
	/// Releases nothing itself.
	/// </summary>
	public override void Dispose()
	{
	}

	/// <summary>
	/// Only one handler is kept. A second registration replaces the first.
	/// </summary>
	public void registerNotificationHandler(CNotificationHandler pNotificationHandler)
	{
		m_pNotificationHandler = pNotificationHandler;
	}

	public CNotificationHandler getNotificationHandler()
	{
		return m_pNotificationHandler;
	}

	/// <summary>
	/// Forwards to the base unchanged. HandleValidateUserResponse and primary logout drive the
	/// user's valid flag through this method.
	/// </summary>
	public override void SetIsValid(bool valid)
	{
		base.SetIsValid(valid);
	}

	/// <summary>
	/// The network type picks the platform's social interface. When no interface exists for that
	/// type, the call does nothing, and no result is returned here.
	/// </summary>
	public void Login(int snType)
	{
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);

		if (socialInterface != null)
		{
			socialInterface.login();
		}
	}

	/// <summary>
	/// Mirrors Login. HandleDisassociateUserResponse calls it before pruning the lists.
	/// </summary>
	public void Logout(int snType)
	{
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);

		if (socialInterface != null)
		{
			socialInterface.logout();
		}
	}


	/// <summary>
	/// This builds the user object for modifyuserinfo requests and includes the stored password and
	/// Facebook ID.
	/// </summary>
	public CObjectMapObject GetObjectMapRepresentationForUpdateUserInfo()
	{
		CObjectMapObject pObj = new CObjectMapObject();
		pObj.addEntry(new CStrWChar("id"), new CObjectMapInt((ulong)GetClientID()));
		pObj.addEntry(new CStrWChar("gamertag"), new CObjectMapString(GetNickName()));
		pObj.addEntry(new CStrWChar("email"), new CObjectMapString(GetEmail()));
		pObj.addEntry(new CStrWChar("password"), new CObjectMapString(GetPassword()));
		// Only the Facebook ID is included, whichever network triggered the update.
		pObj.addEntry(new CStrWChar("facebookid"), new CObjectMapString(GetIDForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK)));
		return pObj;
	}

	/// <summary>
	/// The flag is set by the list handlers: true for friends with an avatar, false for random
	/// players. A null argument throws.
	/// </summary>
	public bool IsFriendOf(CNGSRemoteUser pOtherUser)
	{
		return pOtherUser.GetIsFriendOfLocalUser();
	}

	/// <summary>
	/// Passes the credential file name, so this makes the same base call as ResetCredentials(true).
	/// </summary>
	public override void Reset()
	{
		ResetCredentials(CREDENTIAL_FILE_NAME);
	}

	/// <summary>
	/// The session performs the version check itself. Nothing here waits for the result.
	/// </summary>
	public void CheckServerVersionCompatibility()
	{
		m_pSession.doServerVersionCheck();
	}

	public void SaveCredentials()
	{
		SaveCredentials(CREDENTIAL_FILE_NAME);
	}

	public void LoadCredentials()
	{
		LoadCredentials(CREDENTIAL_FILE_NAME);
	}

	/// <summary>
	/// true passes the file name and false passes null to the base overload.
	/// CNGSHandlePrimaryUserChange passes true.
	/// </summary>
	public void ResetCredentials(bool deleteSavedCredentials)
	{
		ResetCredentials(deleteSavedCredentials ? CREDENTIAL_FILE_NAME : null);
	}
	
	public bool CredentialsFileExists()
	{
		return CNGSUser.CredentialsFileExists(CREDENTIAL_FILE_NAME);
	}
	/// <summary>
	/// Static, so the saved file can be removed without a local user instance.
	/// </summary>
	public static void DeleteCredentialsFile()
	{
		CNGSUser.DeleteCredentialsFile(CREDENTIAL_FILE_NAME);
	}


	/// <summary>
	/// Types 0 to 6 map to the alias slot with the same index. Any other type falls back to the
	/// nickname.
	/// </summary>
	public CStrWChar GetSocialNetworkIdentity(int snType)
	{
		CStrWChar strHandle;
		// For example, snType -2, the tag that random players get, hits the default branch and
		// returns the nickname.
		switch (snType)
		{
			case 1:
				strHandle = m_userCredentials.m_userAliases[1];
				break;
			case 2:
				strHandle = m_userCredentials.m_userAliases[2];
				break;
			case 3:
				strHandle = m_userCredentials.m_userAliases[3];
				break;
			case 0:
				strHandle = m_userCredentials.m_userAliases[0];
				break;
			case 4:
				strHandle = m_userCredentials.m_userAliases[4];
				break;
			case 5:
				strHandle = m_userCredentials.m_userAliases[5];
				break;
			case 6:
				strHandle = m_userCredentials.m_userAliases[6];
				break;
			default:
				strHandle = m_userCredentials.m_nickName;
				break;
		}
		return strHandle;
	}


	public bool isAuthenticated(int snType)
	{
		// Example: status 5 (bits for types 0 and 2). isAuthenticated(2) checks 5 & 4 = 4 and
		// returns true. isAuthenticated(1) checks 5 & 2 = 0 and returns false. isAuthenticated(0)
		// only needs 5 > 0.
		if (snType != 0)
		{
			// Each social network type uses the bit 1 << snType. For example, type 2 is bit value
			// 4. Type 0 is not checked by its own bit; it counts as authenticated when any bit is
			// set.
			if ((m_socialNetworkStatus & (1 << snType)) <= 0)
			{
				return false;
			}
		}
		else if (m_socialNetworkStatus <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Asks the attribute manager for collection 901 and turns each returned attribute into a
	/// friend's last-message timestamp. Returns true once the request is sent. Called without a
	/// functor, as the friend-list handler does, it skips the busy check and sends every time.
	/// </summary>
	public bool friendLastMsgCheck(CNGSNotifyFunctor pInvokerNotifyFunctor = null)
	{
		if (pInvokerNotifyFunctor != null)
		{
			// When busy, the request is counted and completed straight away, so the outstanding
			// counter stays balanced while no new read is started.
			if (isBusy())
			{
				AddReadRequestOutstanding();
				CompleteReadRequestOutstanding();

				return false;
			}
			// The caller's functor is stored in m_pReadNotifyFunctor, a field from the base class.
			m_pReadNotifyFunctor = pInvokerNotifyFunctor;
		}

		CAttributeManager attrMgr = CAttributeManager.GetInstance();

		CVector<int> collections = new CVector<int>();
		collections.AddElement(901);

		// This count is balanced by CompleteReadRequestOutstanding in
		// handleFriendLastMsgCheckResponse, which runs on both the success and the error path.
		AddReadRequestOutstanding();
		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, handleFriendLastMsgCheckResponse, 0, null);
		
		// The request carries the local credentials. The reply reaches
		// handleFriendLastMsgCheckResponse through persistFunctor.
		attrMgr.getDataFromServer(collections, persistFunctor, GetCredentials());
		return true;
	}

	public void handleFriendLastMsgCheckResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		CAttributeManager attrMgr = CAttributeManager.GetInstance();
		// A result of 0 from WasErrorInResponse means no error was found.
		if (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "handleFriendLastMsgCheckResponse") == 0)
		{
			CVector<CNGSAttribute> attributeList = new CVector<CNGSAttribute>();
			attrMgr.extractAttributeValuesAsArray(pResponseMessage, pFunctor, attributeList);

			// Each attribute gives a friend's client ID from its name and a timestamp in
			// milliseconds from getLastUpdatedInMS. Both go to setFriendMsgTimestampLocally. An
			// empty attribute list stores nothing but still marks the lists valid below.
			for (int i = 0; i < attributeList.Size(); i++)
			{
				int frClientId = extractClientIdFromFriendTimestamp(attributeList[i]);
				ulong timestamp = attributeList[i].getLastUpdatedInMS();

				setFriendMsgTimestampLocally(frClientId, timestamp);
			}
		}

		 // The lists are marked valid even after an error response, so the login flow never waits
		 // forever on the timestamp check.
		 m_pAllFriendsList.SetIsValid(true);
		 m_pFriendList.SetIsValid(true);
		 m_pRandomNonFriendList.SetIsValid(true);

		// Completes the read that friendLastMsgCheck added before sending.
		CompleteReadRequestOutstanding();
	}

	public int extractClientIdFromFriendTimestamp(CNGSAttribute attribute)
	{
		int frClientId = 0;
		// The client ID is the text after the first underscore in the attribute name. A name
		// without an underscore yields 0. A non-numeric suffix makes Convert.ToInt32 throw.
		int posUnderscore = attribute.getName().Find("_", 0);
		// Example: for the name "ts_42", Find returns 2, so the text from index 3, "42", becomes
		// client ID 42.
		if (posUnderscore >= 0) {
			CStrWChar frClient = attribute.getName().GetSubString(posUnderscore + 1, attribute.getName().GetLength() - 1);
			CStrChar cstrFrCLient = CNGSUtil.WStrToCStr(frClient);
			frClientId = Convert.ToInt32(cstrFrCLient.ToString());
		}

		return frClientId;
	}

	/// <summary>
	/// Sends an ngs.friend.search request for the current user. The reply goes to
	/// HandleValidateFriendListFromServerResponse with network type 0 and no cookie, so that
	/// handler takes 0 off the remaining friend count.
	/// </summary>
	public uint UpdateFriendListFromServer()
	{
		// Without a client ID (0) no request is sent and no read is counted. The return value 0
		// tells the caller that nothing was sent.
		if (GetClientID() == 0)
		{
			return 0U;
		}
		// Matched by CompleteReadRequestOutstanding at the end of
		// HandleValidateFriendListFromServerResponse.
		AddReadRequestOutstanding();

		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "ngs.friend.search", false);
		pMsgObj.addEntry(new CStrWChar("user"), GetUserObject());

		CObjectMapObject pBrotherObj = new CObjectMapObject();

		CObjectMapObject pIdentObj = new CObjectMapObject();
		pIdentObj.addEntry(new CStrWChar("email"), new CObjectMapString("@"));

		// The brother block carries an identity with the email "@", status 1, items 1024 and batch
		// false, as the server request expects.
		pBrotherObj.addEntry(new CStrWChar("brother"), (CObjectMapValue)pIdentObj);
		pBrotherObj.addEntry(new CStrWChar("status"), new CObjectMapInt(1));
		pBrotherObj.addEntry(new CStrWChar("items"), new CObjectMapInt(1024));
		pBrotherObj.addEntry(new CStrWChar("batch"), new CObjectMapBool(false));

		pMsgObj.addEntry(new CStrWChar("brother"), pBrotherObj);


		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleValidateFriendListFromServerResponse, 0, null);
		return SendMessageObjectToServer(pMsgObj, "resources/friend/search", persistFunctor);
	}

	/// <summary>
	/// Uses the same client-ID guard and 0 return as UpdateFriendListFromServer. The reply goes to
	/// HandleValidateRandomNonFriendListFromServerResponse.
	/// </summary>
	public uint UpdateRandomNonFriendListFromServer()
	{
		if (GetClientID() == 0)
		{
			return 0U;
		}
		AddReadRequestOutstanding();

		CRandGen pRandGen = CRandGen.GetInstance();
		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "user.random.nonfriends", false);
		pMsgObj.addEntry(new CStrWChar("user"), GetUserObject());

		// Asks for between 1 and 5 random players. The upper bound matches MAX_RANDOM_FRIENDS.
		pMsgObj.addEntry(new CStrWChar("numNonFriends"), new CObjectMapInt(pRandGen.GetRandRange(1, 5)));

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleValidateRandomNonFriendListFromServerResponse, 0, null);
		return SendMessageObjectToServer(pMsgObj, "resources/avatar/randomuser", persistFunctor);
	}

	/// <summary>
	/// Game-specific override point. This default accepts every message by returning true.
	/// </summary>
	public virtual bool HandleGameSpecificMessage(int msgType, ref CStrWChar MessageString, long senderClientId)
	{
		return true;
	}

	/// <summary>
	/// Default for yes/no messages, which accepts without looking at the message.
	/// </summary>
	public virtual bool HandleGenericYesNoMessage(CObjectMapObject pMessage, int senderClientId)
	{
		return true;
	}

	/// <summary>
	/// Default that returns true. The OK button list built here is not passed anywhere.
	/// </summary>
	public virtual bool HandleGenericNotifyMessage(ref CStrWChar messageString, int senderClientId)
	{
		CStrWChar buttonOK = "OK";
		CVector<CStrWChar> btnList = new CVector<CStrWChar>();
		btnList.AddElement(buttonOK);
		return true;
	}

	/// <summary>
	/// Default that returns true and does not send pCommand.
	/// </summary>
	public virtual bool HandleNotifyMessageWithCommand(ref CStrWChar messageString, CNGSServerRequest pCommand, int senderClientId)
	{
		CStrWChar buttonOK = "OK";
		CVector<CStrWChar> btnList = new CVector<CStrWChar>();
		btnList.AddElement(buttonOK);
		return true;
	}

	/// <summary>
	/// Returns awardBonus unchanged, so the bonus is granted exactly when the server asked for it.
	/// </summary>
	public virtual bool HandleBonusMessage(bool awardBonus, long msgType, CStrWChar msgDesc, CVector<CNGSAttribute> bonusItems, int senderClientId)
	{
		return awardBonus;
	}

	/// <summary>
	/// The dialog cookie must be a CNGSServerRequest or null, otherwise the cast throws. A null
	/// cookie sends nothing, even on acceptance.
	/// </summary>
	public void HandleMessageDialogClosed(int dialogChoice, CUserDialogCallbackFunctor dialogFunctor)
	{
		// Any non-zero choice counts as acceptance and sends the request stored as the dialog
		// cookie. Choice 0 drops it.
		if (dialogChoice != 0)
		{
			CNGSServerRequest pServerRequest = (CNGSServerRequest) dialogFunctor.GetCookie();
			if (pServerRequest != null)
			{
				pServerRequest.Send();
			}
		}
	}

	/// <summary>
	/// Turns a login result code into a login-flow event and then forwards the unchanged code to
	/// the notification handler. Code 0 means success with side effects, 12 success without them,
	/// 1010 or 1011 an account conflict, 10 a cancel and 11 a failure. Every other code, including
	/// the -1 and 1009 this class passes, is treated as a server connection error.
	/// </summary>
	public bool CNGSHandleUserLogin(int code, int snType, string message = null)
	{
		// The network type is recorded only while a login flow is running. Outside a flow, only
		// the event below is raised.
		if (CNGSLoginFlow.GetInstance().IsRunning())
		{
			CNGSLoginFlow.GetInstance().SetCurrentSnType(snType);
		}

		if (code == 0)
		{
			// Marks this network as logged in. CNGSHandleUserLogout clears the same bit, and when
			// no bit is left set the primary logout runs.
			m_socialNetworkStatus |= 1 << snType;
			// Each successful login sends the alias attribute again.
			// HandleAddUserAttributeResponse falls back to a modify request if the add fails.
			AddUserAttribute(snType);
			COfferManager.GetInstance().setPurchasedOfferInstall(snType);
			// Restores the acknowledgement IDs that primary logout or a user change wrote to
			// storage.
			GetMessageQueue().LoadMessagesToAckFromFileSystem();
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "CNGSHandleUserLogin");
		}
		else if ((code == 12))
		{
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "CNGSHandleUserLogin");
		}
		else if ((code == 1010) || (code == 1011))
		{
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_AccountConflict, "CNGSHandleUserLogin");
		}
		else if (code == 10)
		{
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Cancel, "CNGSHandleUserLogin");
		}
		else if (code == 11)
		{
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Fail, "CNGSHandleUserLogin");
		}
		else
		{
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_ServeConnectionError, "CNGSHandleUserLogin");
		}
		return m_pNotificationHandler.HandleUserLogin(code, snType, message);
	}

	/// <summary>
	/// On a successful logout, strips the network from every user in each valid list, drops users
	/// left with no network and clears the network's status bit. The friend and random lists are
	/// then reported as updated. A failed logout changes nothing and is only forwarded to the
	/// handler.
	/// </summary>
	public bool CNGSHandleUserLogout(bool success, int snType)
	{
		if (success)
		{
			if (m_pFriendList.isValid())
			{
				int i = 0;
				// Index-based removal: i advances only when nothing was removed, because
				// removeRemoteUser(i) shifts the next user into slot i.
				while (i < m_pFriendList.size())
				{
					CNGSRemoteUser user = m_pFriendList.getElementAt(i);
					if (user.IsFromSocialNetwork(snType))
					{
						user.RemoveSocialNetworkType(snType);
					}
					// A user is dropped once no social network links them any more. A user who is
					// still known through another network stays in the list.
					if ((user.GetSocialNetworkType() == 0))
					{
						m_pFriendList.removeRemoteUser(i);
					}
					else
					{
						i++;
					}
				}
			}
			if (m_pRandomNonFriendList.isValid())
			{
				int i = 0;
				while (i < m_pRandomNonFriendList.size())
				{
					CNGSRemoteUser user = m_pRandomNonFriendList.getElementAt(i);
					if (user.IsFromSocialNetwork(snType))
					{
						user.RemoveSocialNetworkType(snType);
					}
					if ((user.GetSocialNetworkType() == 0))
					{
						m_pRandomNonFriendList.removeRemoteUser(i);
					}
					else
					{
						i++;
					}
				}
			}
			if (m_pAllFriendsList.isValid())
			{
				int i = 0;
				while (i < m_pAllFriendsList.size())
				{
					CNGSRemoteUser user = m_pAllFriendsList.getElementAt(i);
					if (user.IsFromSocialNetwork(snType))
					{
						user.RemoveSocialNetworkType(snType);
					}
					if ((user.GetSocialNetworkType() == 0))
					{
						m_pAllFriendsList.removeRemoteUser(i);
					}
					else
					{
						i++;
					}
				}
			}
			// The bit is cleared only after the lists are pruned. Once the last network is gone,
			// every local session state is torn down.
			m_socialNetworkStatus &= ~(1 << snType);
			if (m_socialNetworkStatus == 0)
			{
				CNGSHandlePrimaryUserLogout();
			}
			// Passing isLogin false makes CNGSHandleFriendListUpdate call
			// setUserAuthenticated(false) on this network and skip the login-flow success event.
			CNGSHandleFriendListUpdate(true, false, snType, 0);
			CNGSHandleRandomNonFriendListUpdate(true, false, snType);
		}
		// The handler is told about failed logouts too, with success false.
		return m_pNotificationHandler.HandleUserLogout(success, snType);
	}

	/// <summary>
	/// Tears down everything tied to the signed-in account. The order matters: requests are
	/// dropped, pending ack IDs are written before the queue reset clears them, local profile data
	/// is invalidated without a memory reset, and then the user, the session and the offers are
	/// invalidated.
	/// </summary>
	public bool CNGSHandlePrimaryUserLogout()
	{
		// Pending requests are deleted here, while a primary user change only clears them with
		// ClearAllMessages.
		if (CNGSServerRequest.AreNetworkMessagesWaitingForProcessing())
		{
			CNGSServerRequest.DeleteAll();
		}
		// The IDs of messages still to be acknowledged are written to storage before the queue is
		// reset. CNGSHandleUserLogin loads them again at the next login.
		m_pMessageQueue.WriteMessageIdsToAckToFS();
		m_pMessageQueue.Reset();
		invalidateLocalData(false);
		SetIsValid(false);
		m_pSession.invalidate();
		COfferManager.GetInstance().resetOffers();

		// The game hears about the offer reset first. Only the logout handler's result is
		// returned.
		m_pNotificationHandler.HandleZenmetorOffersReset(false, 0);
		return m_pNotificationHandler.HandlePrimaryUserLogout();
	}

	/// <summary>
	/// Drops the old account so a different client ID can log in. Unlike primary logout, this also
	/// deauthenticates every network and clears saved credentials, and it tells the login flow
	/// which network triggered the change.
	/// </summary>
	public bool CNGSHandlePrimaryUserChange(int snType, string processString)
	{
		if (CNGSServerRequest.AreNetworkMessagesWaitingForProcessing())
		{
			CNGSServerRequest.ClearAllMessages();
		}
		m_pMessageQueue.WriteMessageIdsToAckToFS();
		m_pMessageQueue.Reset();
		m_pSession.invalidate();
		Deauthenticate();
		// Deauthenticate has already run invalidateLocalData(false). This second call, with true,
		// also resets the collections in memory.
		invalidateLocalData(true);
		// Saved credentials are also removed, so the next start does not resume the previous
		// account.
		ResetCredentials(true);
		
		CNGSLoginFlow.GetInstance().SetCurrentSnType(snType);
		CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_PrimaryUserChanged, processString);
		return m_pNotificationHandler.HandlePrimaryUserChanged(snType);
	}

	/// <summary>
	/// Raises the session-invalid login-flow event first. It then reports to the game and clears
	/// all friend lists and network bits, leaving the saved credentials untouched.
	/// </summary>
	public bool CNGSHandleSessionInvalid(string processString)
	{
		CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_SessionInvalid, processString);
		// The game is notified before Deauthenticate, so the handler can still see the friend
		// lists and authentication state.
		bool rtnVal = m_pNotificationHandler.HandleSessionInvalid();
		Deauthenticate();
		return rtnVal;
	}

	/// <summary>
	/// Maps to the same login-flow event that CNGSHandleUserLogin raises for unknown codes.
	/// </summary>
	public bool CNGSHandleGenericServerError(string processString)
	{
		CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_ServeConnectionError, processString);
		return m_pNotificationHandler.HandleGenericServerError();
	}

	public bool CNGSHandleSessionError()
	{
		return m_pNotificationHandler.HandleSessionError();
	}

	/// <summary>
	/// The result picks both the login-flow event and the handler method.
	/// </summary>
	public bool CNGSHandleVersionCheck(bool success, string processString)
	{
		if (success)
		{
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_VersionSuccess, processString);
			return m_pNotificationHandler.HandleVersionSuccess();
		}

		CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_VersionInvalid, processString);
		return m_pNotificationHandler.HandleVersionInvalid();
	}

	public bool CNGSHandleServerConnectionError(string processString)
	{
		// When the event is suppressed, true is returned without calling the handler.
		bool rtnVal = true;
		CNGS pngs = CNGS.GetInstance();
		// If the connection is already in one of these error states, the event is not raised
		// again, so the game is notified only once.
		switch (pngs.GetNetworkConnectionState())
		{
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_SESSION:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_VERSION:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_GAMECENTER:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_FACEBOOK:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_ZENMETOR:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_TWITTER:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_MYSPACE:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_XBOXLIVE:
				{
					return rtnVal;
				}
		}
		CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_NetworkConnectionError, processString);
		rtnVal = m_pNotificationHandler.HandleServerConnectionError();
		return rtnVal;
	}

	/// <summary>
	/// Suppresses the restore only for per-network error states. A restore from the session or
	/// version error states, or from any other state, still reaches the handler.
	/// </summary>
	public bool CNGSHandleServerConnectionRestore(eNetworkConnectionState oldNetworkConnectionState)
	{
		bool rtnVal = true;
		switch (oldNetworkConnectionState)
		{
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_GAMECENTER:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_FACEBOOK:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_ZENMETOR:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_TWITTER:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_MYSPACE:
			case eNetworkConnectionState.NETWORK_CONNECTION_ERROR_XBOXLIVE:
				{
					return rtnVal;
				}
		}
		rtnVal = m_pNotificationHandler.HandleServerConnectionRestore();
		return rtnVal;
	}

	/// <summary>
	/// First step of resuming a valid session. A session sync runs, then
	/// AttemptToContineSessionTimeCheckCompletion syncs the message queue, then
	/// HandleAttemptToContinueSession syncs the session again and reports login code 0. sourceType
	/// travels through the chain as the boxed cookie.
	/// </summary>
	public bool AttemptToContinueSession(int sourceType)
	{
		if (m_pSession.isValid())
		{
			CNGSLocalUserNotifyFunctor pNotifyFunctor = new CNGSLocalUserNotifyFunctor(this, AttemptToContineSessionTimeCheckCompletion, (object) sourceType);
			if (m_pSession.SyncAllFromServer(pNotifyFunctor))
			{
				// Counted only when the sync actually started, because only then will the
				// completion method run and complete it.
				AddReadRequestOutstanding();
				return true;
			}
		}
		// Returns false when the session is invalid or the sync did not start. ValidateUser
		// ignores this result and returns 0 either way.
		return false;
	}

	public void AttemptToContineSessionTimeCheckCompletion(CNGSLocalUserNotifyFunctor pFunctor)
	{
		if (m_pSession.isValid())
		{
			int snType = 0;
			if (pFunctor != null)
			{
				// Unboxes the network type that AttemptToContinueSession stored. With no functor,
				// the type defaults to 0.
				snType = (int) pFunctor.GetCookie();
			}
			CNGSLocalUserNotifyFunctor pNotifyFunctor = new CNGSLocalUserNotifyFunctor(this, HandleAttemptToContinueSession, (object) snType);
			if (GetMessageQueue().SyncAllFromServer(pNotifyFunctor))
			{
				AddReadRequestOutstanding();
			}
		}
		// Always completes the read counted in AttemptToContinueSession, whether or not the
		// message-queue sync started.
		CompleteReadRequestOutstanding();
	}

	public void HandleAttemptToContinueSession(CNGSLocalUserNotifyFunctor pFunctor)
	{
		if (m_pSession.isValid())
		{
			int snType = 0;
			if (pFunctor != null)
			{
				snType = (int) pFunctor.GetCookie();
			}
			// The user is marked valid before the login report below.
			SetIsValid(true);

			// Starts a further session sync whose completion goes to NotifyOfChildReadCompletion.
			// It only adds a count when the sync started.
			CNGSServerObjectNotifyFunctor pNotifyFunctor = new CNGSServerObjectNotifyFunctor(this, NotifyOfChildReadCompletion, null);
			if (m_pSession.SyncAllFromServer(pNotifyFunctor))
			{
				AddReadRequestOutstanding();
			}

			CNGSUserCredentials userCredentials = new CNGSUserCredentials();
			CStrWChar wchrFilePath = CREDENTIAL_FILE_NAME;
			// Reads the saved credentials into a separate object, so this user's in-memory
			// credentials stay untouched.
			userCredentials.readFromFile(ref wchrFilePath, false);

			// Compares the nickname stored in the credentials file with the one in memory. A
			// difference is sent to the server before the login is reported.
			if (userCredentials.m_nickName != GetNickName())
			{
				UpdateUserInfo(snType);
			}

			CNGSHandleUserLogin(0, snType);
		}
		// Completes the read that AttemptToContineSessionTimeCheckCompletion added for the
		// message-queue sync. It runs whether or not the session was still valid.
		CompleteReadRequestOutstanding();
	}

	/// <summary>
	/// Returns 0 when the session is resumed. Otherwise it adds a read and returns the send result.
	/// The request names the network's attribute and the player ID from the social interface.
	/// secondPass travels as a boxed bool and decides, on failure, between reporting an error and
	/// registering.
	/// </summary>
	public uint ValidateUser(int snType, bool secondPass = false)
	{
		// A session that is still valid for a known client is resumed instead of being validated
		// again. A client ID of -1 marks an unknown account.
		if ((m_pSession != null) && m_pSession.isValid() && (GetClientID() != -1))
		{
			AttemptToContinueSession(snType);
			return 0;
		}
		AddReadRequestOutstanding();

		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);

		string strAttributeName = socialInterface.getAttributeName(snType);
		CStrWChar strKey = socialInterface.getPlayerID();

		CObjectMapObject pMsgObj = new CObjectMapObject();

		InsertHeaderIntoMessageObject(pMsgObj, "validate user", false);

		CObjectMapObject pAttObj = new CObjectMapObject();
		pAttObj.addEntry(new CStrWChar("attributeName"), new CObjectMapString(strAttributeName));
		pAttObj.addEntry(new CStrWChar("stringValue"), new CObjectMapString(strKey));
		pMsgObj.addEntry(new CStrWChar("userattribute"), pAttObj);

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleValidateUserResponse, snType, secondPass);
		return SendMessageObjectToServer(pMsgObj, "resources/user/validateuser/", persistFunctor);
	}

	/// <summary>
	/// Evaluates a validate-user reply in this order: a session that fails to init counts as an
	/// error, then a success is either a change of primary user or a normal login, then a failure
	/// on a second pass with a known client ID is reported with code -1, and every remaining case
	/// registers a new account.
	/// </summary>
	public void HandleValidateUserResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		bool loginSuccess = false;
		bool invalidSession = false;
		bool nickNameChanged = false;
		bool clientIDInvalid = false;
		int errCode = CNGSServerObject.GetErrorCodeInResponse(pResponseMessage);
		// Error code 1001 is treated as a failed validation without being reported through
		// WasErrorInResponse. It then falls through to the second-pass or register branch.
		if ((errCode != 1001) && (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleValidateUserResponse") == 0))
		{
			CObjectMapObject pPayloadObj = (CObjectMapObject)pResponseMessage.getRoot();

			CNGSSessionConfig prevSessionConfig = new CNGSSessionConfig();
			CNGSSessionConfig currentConfig;
			// The previous configuration is copied before init so that Session.dat is rewritten
			// only when the server returns a different session.
			prevSessionConfig.CopySessionConfig(m_pSession.getSessionConfig());
			currentConfig = new CNGSSessionConfig(pPayloadObj);
			// A negative result from init means the server's session was rejected. This sets
			// invalidSession, which takes priority over every other outcome below.
			int nRet = m_pSession.init(ref currentConfig);
			if (nRet < 0)
			{
				loginSuccess = false;
				invalidSession = true;
			}
			else
			{
				if (!m_pSession.doesSessionMatch(ref prevSessionConfig))
				{
					CStrWChar wchrFilePath = (CStrWChar) "Session.dat";
					CStrWChar tag = (CStrWChar) "xxx"; 
					currentConfig.writeToFile(ref wchrFilePath, ref tag, false);
				}
				// The session counts as valid even if the payload's list is neither an array nor
				// an object. In that case the credentials stay as they were.
				m_pSession.SetIsValid(true);
				CObjectMapValue list = pPayloadObj.getEntry(new CStrWChar("list"));
				if (CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY == list.getType())
				{
					int listSize = ((CObjectMapArray) list).getLength();
					if (listSize > 0)
					{
						// When the payload holds several accounts, the last one in the array is
						// used.
						CObjectMapObject pUserAccountObject = (CObjectMapObject) ((CObjectMapArray) list).getElementAt(listSize - 1);
						CNGSUserCredentials userCredentials = new CNGSUserCredentials(pUserAccountObject, true);
						// If a different client ID comes back for an account already known on this
						// device, this is a change of primary user, not a login.
						if ((GetClientID() > 0) && (GetClientID() != userCredentials.m_clientID))
						{
							clientIDInvalid = true;
						}
						else
						{
							// The local nickname is kept over the server's. If they differ,
							// UpdateUserInfo later pushes the local name to the server.
							CStrWChar wstrNick = GetNickName();
							// UpdateCredentials also overwrites the nickname with the server's.
							// The saved wstrNick is put back right after.
							UpdateCredentials(ref userCredentials);
							if (wstrNick != GetNickName())
							{
								SetNickName(wstrNick);
								nickNameChanged = true;
							}
						}
					}
				}
				else if (CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT == list.getType())
				{
					CObjectMapObject pUserAccountObj = (CObjectMapObject) list;
					CNGSUserCredentials userCredentials = new CNGSUserCredentials(pUserAccountObj, true);
					if ((GetClientID() > 0) && (GetClientID() != userCredentials.m_clientID))
					{
						clientIDInvalid = true;
					}
					else
					{
						CStrWChar wstrNick = GetNickName();
						UpdateCredentials(ref userCredentials);
						if (wstrNick != GetNickName())
						{
							SetNickName(wstrNick);
							nickNameChanged = true;
						}
					}
				}
				// Set once the session is valid, whatever the list contained.
				loginSuccess = true;
				// Starts the session sync and then the message-queue sync through
				// NotifyOfNetTimeCheckCompletion. This runs alongside the login report below.
				CNGSLocalUserNotifyFunctor syncFunctor = new CNGSLocalUserNotifyFunctor(this, NotifyOfNetTimeCheckCompletion, null);
				if (m_pSession.SyncAllFromServer(syncFunctor))
				{
					AddReadRequestOutstanding();
				}
			}
		}
		else
		{
			loginSuccess = false;
		}

		// The user is invalid until the branches below decide. Only a successful login that is not
		// a user change sets it valid again.
		SetIsValid(false);

		int snType = pFunctor.GetMsgType();
		// The cast needs the boxed bool that ValidateUser always passes as the cookie.
		bool secondPass = (bool) pFunctor.GetCookie();
		if (invalidSession)
		{
			m_pFriendList.SetIsValid(false);
			m_pRandomNonFriendList.SetIsValid(false);
			// Restores the saved credentials after the failed validation. Code 1009 is not a known
			// login code, so CNGSHandleUserLogin raises the connection-error event before the
			// session-error handler runs.
			LoadCredentials();
			CNGSHandleUserLogin(1009, snType);
			CNGSHandleSessionError();
		}
		else if (loginSuccess == true)
		{
			if (clientIDInvalid == true)
			{
				CNGSHandlePrimaryUserChange(snType, "HandleValidateUserResponse");
			}
			else
			{
				if (nickNameChanged == true)
				{
					UpdateUserInfo(snType);
				}
				
				// Valid is set before SaveCredentials and the login report. The nickname update
				// request, if any, has already been sent.
				SetIsValid(true);
				SaveCredentials();
				CNGSHandleUserLogin(0, snType);
			}
		}
		else if ((GetClientID() != -1) && (secondPass != false))
		{
			m_pFriendList.SetIsValid(false);
			m_pRandomNonFriendList.SetIsValid(false);
			LoadCredentials();
			CStrWChar messageData = "";

			// Pulls the server's message text, if there is one. Otherwise messageData stays empty.
			ExtractErrorMessage(pResponseMessage, (CStrWChar) "/payload/0/message/message", ref messageData);
			CNGSHandleUserLogin(-1, snType, ((CStrChar) messageData).ToString());
		}
		else
		{
			RegisterUser(snType);
		}
		// Completes the read that ValidateUser added.
		CompleteReadRequestOutstanding();
	}

	public void NotifyOfNetTimeCheckCompletion(CNGSLocalUserNotifyFunctor pChildNotifyFunctor)
	{
		CNGSServerObjectNotifyFunctor pNotifyFunctor = new CNGSServerObjectNotifyFunctor(this, NotifyOfChildReadCompletion, null);
		if (GetMessageQueue().SyncAllFromServer(pNotifyFunctor))
		{
			AddReadRequestOutstanding();
		}
		// Completes the read counted for the session sync in HandleValidateUserResponse.
		CompleteReadRequestOutstanding();
	}


	/// <summary>
	/// Sends the user object with nickname, email, password and Facebook ID. No read is counted,
	/// and the reply handler is empty, so the result is not acted on.
	/// </summary>
	public uint UpdateUserInfo(int sourceType)
	{
		CObjectMapObject pMsgObj = new CObjectMapObject();

		InsertHeaderIntoMessageObject(pMsgObj, "update gamertag", false);
		pMsgObj.addEntry(new CStrWChar("user"), GetObjectMapRepresentationForUpdateUserInfo());

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleUpdateUserInfoResponse, sourceType, null);
		return SendMessageObjectToServer(pMsgObj, "resources/user/modifyuserinfo/", persistFunctor);
	}

	public void HandleUpdateUserInfoResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
	}

	/// <summary>
	/// Registers a new account from the current nickname and the network's player ID. The read is
	/// completed in HandleRegisterUserResponse before the follow-up validation starts.
	/// </summary>
	public uint RegisterUser(int snType)
	{
		AddReadRequestOutstanding();

		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);

		string strAttributeName = socialInterface.getAttributeName(snType);
		CStrWChar strKey = socialInterface.getPlayerID();

		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "register user", false);

		CObjectMapObject pUserObj = new CObjectMapObject();
		pUserObj.addEntry(new CStrWChar("gamertag"), new CObjectMapString(GetNickName()));
		pMsgObj.addEntry(new CStrWChar("user"), pUserObj);

		CObjectMapObject pAttObj = new CObjectMapObject();
		pAttObj.addEntry(new CStrWChar("attributeName"),new CObjectMapString(strAttributeName));
		pAttObj.addEntry(new CStrWChar("stringValue"), new CObjectMapString(strKey));
		pMsgObj.addEntry(new CStrWChar("userattribute"), pAttObj);

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleRegisterUserResponse, snType, null);
		return SendMessageObjectToServer(pMsgObj, "resources/user/registeruser/", persistFunctor);
	}

	public void HandleRegisterUserResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		bool loginSuccess = false;
		if (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleRegisterUserResponse") == 0)
		{
			CObjectMapValue pRoot = pResponseMessage.getRoot();
			if (CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT == pRoot.getType())
			{
				CObjectMapObject pUserAccountObject = (CObjectMapObject)pRoot;
				CNGSUserCredentials userCredentials = new CNGSUserCredentials(pUserAccountObject, true);
				// The network type from the functor selects the ID and alias this user already
				// holds. They are copied into the server's credentials so that UpdateCredentials
				// does not drop them.
				eSocialNetworkType eSNType = (eSocialNetworkType)pFunctor.GetMsgType();
				userCredentials.setIDForSocialNetwork(eSNType, GetIDForSocialNetwork(eSNType));
				userCredentials.setAliasForSocialNetwork(eSNType, GetAliasForSocialNetwork(eSNType));
				UpdateCredentials(ref userCredentials);
			}
			loginSuccess = true;
		}
		else
		{
			loginSuccess = false;
		}
		
		// The read is completed before ValidateUser starts its own, so the outstanding count does
		// not reach zero in between.
		CompleteReadRequestOutstanding();
		
		// The user stays invalid until the second validation decides.
		SetIsValid(false);
		
		int snType = pFunctor.GetMsgType();
		if (loginSuccess == true)
		{
			// After a registration the account is validated again with secondPass set, so a second
			// failure ends as an error and does not register once more.
			ValidateUser(snType, true);
		}
		else
		{
			m_pFriendList.SetIsValid(false);
			m_pRandomNonFriendList.SetIsValid(false);
			LoadCredentials();
			CStrWChar messageData = "";
			ExtractErrorMessage(pResponseMessage, (CStrWChar) "/payload/0/message/message", ref messageData);
			CNGSHandleUserLogin(-1, snType, ((CStrChar) messageData).ToString());
		}
	}

	/// <summary>
	/// Reads the top-level "message" entry. Only a string value is copied into messageData, and
	/// otherwise the caller's value stays. wchrJSONPath does not affect the lookup.
	/// </summary>
	public bool ExtractErrorMessage(CObjectMap pResponseMessage, CStrWChar wchrJSONPath, ref CStrWChar messageData)
	{
		bool success = false;
		if (pResponseMessage != null)
		{
			CObjectMapValue pRoot = pResponseMessage.getDataAt(new CStrWChar("message"));

			if (pRoot.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING)
			{
				messageData = CNGSUtil.GetMessageDataString(pResponseMessage, new CStrWChar("message"));
			}
		}
		return success;
	}

	/// <summary>
	/// Builds a registration with email, external ID, handle and network name inside a
	/// header-and-content envelope, unlike RegisterUser's flat message. Its handler merges the
	/// result and reports no login.
	/// </summary>
	public uint RegisterUserV1(eSocialNetworkType socialNetworkType, ref CNGSUserCredentials userCredentials)
	{
		AddReadRequestOutstanding();

		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface((int)socialNetworkType);

		CStrWChar txtAttributeName = socialInterface.getAttributeName((int)socialNetworkType);
		CStrWChar txtKey = socialInterface.getPlayerID();
		CStrWChar txtAlias = socialInterface.getPlayerAlias();
		CStrWChar txtEmail = socialInterface.getPlayerEmail();

		CNGSHeader pHeader = new CNGSHeader();

		CObjectMapObject pHeaderObj = pHeader.createObjectRepresentation(false);

		CObjectMapObject pRegAccountObj = new CObjectMapObject();
		pRegAccountObj.addEntry(new CStrWChar("email"), new CObjectMapString(txtEmail));
		pRegAccountObj.addEntry(new CStrWChar("externalid"), new CObjectMapString(txtKey));
		pRegAccountObj.addEntry(new CStrWChar("handle"), new CObjectMapString(txtAlias));
		pRegAccountObj.addEntry(new CStrWChar("network"), new CObjectMapString(CNGSFriendDataSocialNetwork.getSocialNetworkNameFor(socialNetworkType)));

		CObjectMapObject pContentObj = new CObjectMapObject();
		pContentObj.addEntry(new CStrWChar("registration"), pRegAccountObj);

		CObjectMapObject pMsgObj = new CObjectMapObject();
		pMsgObj.addEntry(new CStrWChar("header"), pHeaderObj);
		pMsgObj.addEntry(new CStrWChar("content"), pContentObj);

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleRegisterUserResponseV1, (int)socialNetworkType, null);
		return SendMessageObjectToServer(pMsgObj, "rest/user/v1/register/", persistFunctor);
	}

	public void HandleRegisterUserResponseV1(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		if (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleRegisterUserResponse") == 0)
		{
			CObjectMapValue pRoot = pResponseMessage.getRoot();
			if (CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT == pRoot.getType())
			{
				CObjectMapObject pUserAccountObject = (CObjectMapObject) pRoot;
				CNGSUserCredentials userCredentials = new CNGSUserCredentials(pUserAccountObject, true);
				// Merges into the current credentials instead of replacing them, then prints them
				// for debugging.
				m_userCredentials.mergeWith(ref userCredentials, true);
				m_userCredentials.debugPrint();
			}
		}
		// Completes the read that RegisterUserV1 added, whatever the reply contained.
		CompleteReadRequestOutstanding();
	}

	/// <summary>
	/// Links this network's player ID to the existing client ID as a type 2 attribute. The reply is
	/// reported as a login for that network.
	/// </summary>
	public uint AssociateUser(int snType)
	{
		AddReadRequestOutstanding();
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);

		string strName = socialInterface.getAttributeName(snType);
		CStrWChar strKey = socialInterface.getPlayerID();

		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "update attribute", false);

		CObjectMapObject pUserObj = new CObjectMapObject();
		pUserObj.addEntry(new CStrWChar("id"), new CObjectMapInt(GetClientID()));
		pMsgObj.addEntry(new CStrWChar("user"), pUserObj);

		CObjectMapObject pAttObj = new CObjectMapObject();
		pAttObj.addEntry(new CStrWChar("type"), new CObjectMapInt(2));

		pAttObj.addEntry(new CStrWChar("attributeName"), new CObjectMapString(strName));
		pAttObj.addEntry(new CStrWChar("stringValue"), new CObjectMapString(strKey));

		CObjectMapArray pArray = new CObjectMapArray();
		pArray.addElement(pAttObj);
		pMsgObj.addEntry(new CStrWChar("userattributes"), pArray);

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleAssociateUserResponse, snType, null);
		return SendMessageObjectToServer(pMsgObj, "resources/user/attributes/", persistFunctor);
	}

	/// <summary>
	/// Removes the network's type 2 attribute by name only, with no value sent.
	/// </summary>
	public uint DisassociateUser(int snType)
	{
		AddReadRequestOutstanding();
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		string strAttributeName = socialInterface.getAttributeName(snType);

		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "remove attribute", false);

		CObjectMapObject pUserObj = new CObjectMapObject();
		pUserObj.addEntry(new CStrWChar("id"), new CObjectMapInt(GetClientID()));
		pMsgObj.addEntry(new CStrWChar("user"), pUserObj);

		CObjectMapObject pAttObj = new CObjectMapObject();
		pAttObj.addEntry(new CStrWChar("type"), new CObjectMapInt(2));
		pAttObj.addEntry(new CStrWChar("attributeName"), new CObjectMapString(strAttributeName));

		CObjectMapArray pArray = new CObjectMapArray();
		pArray.addElement(pAttObj);
		pMsgObj.addEntry(new CStrWChar("userattributes"), pArray);

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleDisassociateUserResponse, snType, null);
		return SendMessageObjectToServer(pMsgObj, "resources/user/removeattributes/", persistFunctor);
	}

	public void HandleAssociateUserResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		int snType = pFunctor.GetMsgType();
		int errCode = CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleAssociateUserResponse");
		if (errCode == 0)
		{
			CObjectMapValue pRoot = pResponseMessage.getRoot();
			if (CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT == pRoot.getType())
			{
				CObjectMapObject pUserAccountObject = (CObjectMapObject) pRoot;
				CNGSUserCredentials userCredentials = new CNGSUserCredentials(pUserAccountObject, true);
			}
			// Success saves credentials and reports code 0, which also sends the alias attribute
			// and raises login-flow success.
			SaveCredentials();
			CNGSHandleUserLogin(0, snType);
		}
		else
		{
			LoadCredentials();
			CStrWChar messageData = "";
			ExtractErrorMessage(pResponseMessage, (CStrWChar) "/payload/0/message/message", ref messageData);
			// The server's error code becomes the login code. So 10, 11, 12, 1010 and 1011 keep
			// their meanings, and other codes become connection errors.
			CNGSHandleUserLogin(errCode, snType, ((CStrChar) messageData).ToString());
		}
		CompleteReadRequestOutstanding();
	}

	public void HandleDisassociateUserResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		bool loginSuccess = false;
		int snType = pFunctor.GetMsgType();
		int errCode = CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleDisassociateUserResponse");
		if (errCode == 0)
		{
			loginSuccess = true;
			CObjectMapValue pRoot = pResponseMessage.getRoot();
			int snType2 = pFunctor.GetMsgType();
			// snType and snType2 hold the same value. The social interface logs out first, then
			// CNGSHandleUserLogout prunes the lists and clears the status bit.
			Logout(snType2);
			CNGSHandleUserLogout(loginSuccess, snType);
			CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
			// The ID and alias for this network are overwritten with a marker rather than cleared.
			localUser.SetIDForSocialNetwork((eSocialNetworkType)snType2, "disassociated");
			localUser.SetAliasForSocialNetwork((eSocialNetworkType)snType2, "disassociated");
		}
		CompleteReadRequestOutstanding();
	}

	/// <summary>
	/// Only starts the social network's own friend load, and no server request is sent here. Always
	/// returns 0.
	/// </summary>
	public uint LoadFriendListFromServer(int sourceType)
	{
		CNGS_Platform.GetInstance().getSocialInterface(sourceType).loadFriends();

		return 0;
	}

	public void HandleLoadFriendListFromServerResponse(int snType)
	{
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		// Reads the social network's connection state before deciding whether to search the
		// server.
		int connectionState = socialInterface.getConnectionState();
		// Connection state 2 is the only state treated as connected. Any other value reports a
		// failed friend-list update with code -1.
		if (connectionState == 2)
		{
			// With no friends there is nothing to search on the server, so the lists are marked
			// complete at once.
			if (socialInterface.getFriendsCount() == 0)
			{
				m_pFriendList.SetIsValid(true);
				m_pAllFriendsList.SetIsValid(true);
				CNGSHandleFriendListUpdate(true, true, snType, 0);
			}
			else
			{
				// Sends the friend IDs to the server in batches. The lists become valid when the
				// last batch reply arrives.
				ValidateFriendListFromServer(snType);
			}
		}
		else
		{
			CNGSHandleFriendListUpdate(false, true, snType, -1);
		}
		CompleteReadRequestOutstanding();
	}

	public uint ValidateFriendListFromServer(int snType)
	{
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		string strName = socialInterface.getAttributeName(snType);

		CStrWChar strKey = socialInterface.getPlayerID();

		// The total is stored before the first send, so each batch reply can take its own size off
		// it.
		int friendsCount = CNGS_Platform.GetInstance().getSocialInterface(snType).getFriendsCount();
		CNGS_Platform.GetInstance().getSocialInterface(snType).setNumberOfFriendsStillToCheck(friendsCount);
		int success = 0;
		// Friend IDs are sent in batches of 100 per request. With 250 friends there are three
		// requests, for indices 0-99, 100-199 and 200-249.
		for (int idx = 0; idx < friendsCount; idx += 100)
		{
			CObjectMapObject pMsgObj = new CObjectMapObject();
			InsertHeaderIntoMessageObject(pMsgObj, "user search", false);

			CObjectMapObject pUserObj = new CObjectMapObject();
			pUserObj.addEntry(new CStrWChar("id"), new CObjectMapInt(GetClientID()));
			pMsgObj.addEntry(new CStrWChar("user"), pUserObj);

			CObjectMapArray pArray = new CObjectMapArray();
			int friendsCount1 = CNGS_Platform.GetInstance().getSocialInterface(snType).getFriendsCount();
			int j;
			// j ends as the number of IDs put in this batch, which is at most 100. It is passed as
			// the cookie so the response can take exactly that many friends off the remaining
			// count.
			for (j = 0; (j < 100) && (idx + j < friendsCount1); j++)
			{
				CStrWChar strFriendId = CNGS_Platform.GetInstance().getSocialInterface(snType).getFriendIDAtIndex(idx + j);
				CObjectMapObject pAttObj = new CObjectMapObject();
				pAttObj.addEntry(new CStrWChar("attributeName"), new CObjectMapString(strName));
				pAttObj.addEntry(new CStrWChar("stringValue"), new CObjectMapString(strFriendId));
				pArray.addElement(pAttObj);
			}
			pMsgObj.addEntry(new CStrWChar("userattributes"), pArray);

			CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleValidateFriendListFromServerResponse, snType, (object)j);
			success = (int)SendMessageObjectToServer(pMsgObj, "resources/user/search/", persistFunctor);
			// The outstanding count is raised only for requests that were actually sent, so that
			// every raise is matched by one completion in the response handler.
			if (success > 0)
			{
				AddReadRequestOutstanding();
			}
		}
		// Returns 0 whatever the sends returned. Only the read counts show how many batches went
		// out.
		return 0;
	}

	public void HandleValidateFriendListFromServerResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		CNGS pngs = CNGS.GetInstance();
		int snType = pFunctor.GetMsgType();
		// A missing cookie gives 0. That is the case for the reply to UpdateFriendListFromServer.
		int npCount = (pFunctor.GetCookie() != null) ? (int)pFunctor.GetCookie() : 0;
		int errCode = CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleValidateFriendListFromServerResponse");

		if (errCode == 0)
		{
			CObjectMapArray pListArray = (CObjectMapArray)pResponseMessage.getDataAt(new CStrWChar("list"));

			if ((pListArray != null) && (CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY == pListArray.getType()))
			{
				int listSize = pListArray.getLength();
				for (int i = 0; i < listSize; i++)
				{
					CObjectMapObject pAccountEntryObj = (CObjectMapObject)pListArray.getElementAt(i);
					CNGSUserCredentials userCredentials = new CNGSUserCredentials(pAccountEntryObj, true);

					// Entries the factory cannot turn into a valid remote user are skipped.
					CNGSRemoteUser userTemp = pngs.GetFactory().getRemoteUserByCredentials(userCredentials);
					if ((userTemp != null) && userTemp.isValid())
					{
						// The network type is added so that a later logout of this network can
						// strip it again.
						userTemp.AddSocialNetworkType(snType);

						if (userCredentials.hasValidAvatar())
						{
							// Adding only when the user is not already in the list keeps one entry
							// when several batches or networks return the same user.
							m_pFriendList.addRemoteUserIfNotAlreadyInList(userTemp);
							userTemp.SetIsFriendOfLocalUser(true);
						}

						m_pAllFriendsList.addRemoteUserIfNotAlreadyInList(userTemp);
					}
				}
			}

			// Each batch response takes its own size (the cookie j) off the remaining count. Only
			// the response that brings the count to zero fires the final update, so 250 friends
			// give batches of 100, 100 and 50 and the third reply completes the list.
			if (CNGS_Platform.GetInstance().getSocialInterface(snType).getNumberOfFriendsStillToCheck(npCount) == 0)
			{
				// Called without a functor, so no busy check is made. Its own read is counted, and
				// its handler marks all three lists valid again.
				friendLastMsgCheck();
				m_pAllFriendsList.SetIsValid(true);
				m_pFriendList.SetIsValid(true);

				CNGSHandleFriendListUpdate(true, true, snType, errCode);
			}
		}
		else
		{
			// A failed batch reports a failed update at once, with the server's error code.
			CNGSHandleFriendListUpdate(false, true, snType, errCode);
		}

		CompleteReadRequestOutstanding();
	}

	/// <summary>
	/// On success, marks the network's user as authenticated only when isLogin is true, prints the
	/// lists and raises login-flow success only for a login. A failure raises the connection-error
	/// event. The handler receives success and snType.
	/// </summary>
	private bool CNGSHandleFriendListUpdate(bool success, bool isLogin, int snType, int code)
	{
		if (success)
		{
			CNGS_Platform.GetInstance().getSocialInterface(snType).setUserAuthenticated(isLogin);
			DebugPrintFriends();

			if (isLogin)
			{
				CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "CNGSHandleFriendListUpdate");
			}
		}
		else
		{
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_ServeConnectionError, "CNGSHandleFriendListUpdate");
		}
		return m_pNotificationHandler.HandleFriendListUpdate(success, snType);
	}


	/// <summary>
	/// Mirrors HandleLoadFriendListFromServerResponse for the random list. With no friends, the
	/// random list is marked valid at once.
	/// </summary>
	private void HandleLoadRandomNonFriendListFromServerResponse(int snType)
	{
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		int connectionState = socialInterface.getConnectionState();
		if (connectionState == 2)
		{
			if (socialInterface.getFriendsCount() == 0)
			{
				m_pRandomNonFriendList.SetIsValid(true);
				CNGSHandleRandomNonFriendListUpdate(true, true, snType);
			}
			else
			{
				ValidateRandomNonFriendListFromServer(snType);
			}
		}
		else
		{
			CNGSHandleRandomNonFriendListUpdate(false, true, snType);
		}
		CompleteReadRequestOutstanding();
	}

	/// <summary>
	/// Uses the same 100-per-request batching and remaining-count setup as
	/// ValidateFriendListFromServer.
	/// </summary>
	private uint ValidateRandomNonFriendListFromServer(int snType)
	{
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		string strName = socialInterface.getAttributeName(snType);

		CStrWChar strKey = socialInterface.getPlayerID();

		int friendsCount = CNGS_Platform.GetInstance().getSocialInterface(snType).getFriendsCount();
		CNGS_Platform.GetInstance().getSocialInterface(snType).setNumberOfFriendsStillToCheck(friendsCount);
		int success = 0;
		for (int idx = 0; idx < friendsCount; idx += 100)
		{
			CObjectMapObject pMsgObj = new CObjectMapObject();

			InsertHeaderIntoMessageObject(pMsgObj, "user search", false);
			CObjectMapObject pUserObj = new CObjectMapObject();
			pUserObj.addEntry(new CStrWChar("id"), new CObjectMapInt(GetClientID()));
			pMsgObj.addEntry(new CStrWChar("user"), pUserObj);

			CObjectMapArray pArray = new CObjectMapArray();
			int friendsCount1 = CNGS_Platform.GetInstance().getSocialInterface(snType).getFriendsCount();
			int j;
			for (j = 0; (j < 100) && (idx + j < friendsCount1); j++)
			{
				CStrWChar strFriendId = CNGS_Platform.GetInstance().getSocialInterface(snType).getFriendIDAtIndex(idx + j);
				CObjectMapObject pAttObj = new CObjectMapObject();
				pAttObj.addEntry(new CStrWChar("attributeName"), new CObjectMapString(strName));
				pAttObj.addEntry(new CStrWChar("stringValue"), new CObjectMapString(strFriendId));
				pArray.addElement(pAttObj);
			}
			pMsgObj.addEntry(new CStrWChar("userattributes"), pArray);

			// This batch response goes to the friend-list handler, so its results land in the
			// friend lists and not in the random non-friend list.
			CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleValidateFriendListFromServerResponse, snType, (object)j);
			success = (int)SendMessageObjectToServer(pMsgObj, "resources/user/search/", persistFunctor);
			if (success > 0)
			{
				AddReadRequestOutstanding();
			}
		}
		return 0;
	}

	/// <summary>
	/// Rebuilds the random list from a user.random.nonfriends reply.
	/// </summary>
	private void HandleValidateRandomNonFriendListFromServerResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		CNGS pngs = CNGS.GetInstance();
		// Users from the random search are tagged with -2, not with a social network type, so
		// logout of any one network never strips them by type.
		int snType = -2;
		if (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleValidateRandomNonFriendListFromServerResponse") == 0)
		{
			CObjectMapArray pListArray = (CObjectMapArray)pResponseMessage.getDataAt(new CStrWChar("list"));
			if ((pListArray != null) && (CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY == pListArray.getType()))
			{
				int listSize = pListArray.getLength();
				// The list is cleared only once a well-formed array has arrived, so an error or a
				// malformed reply keeps the previous random players.
				m_pRandomNonFriendList.reset();
				for (int i = 0; i < listSize; i++)
				{
					CObjectMapObject pAccountEntryObj = (CObjectMapObject)pListArray.getElementAt(i);
					CNGSUserCredentials userCredentials = new CNGSUserCredentials(pAccountEntryObj, true);

					CNGSRemoteUser userTemp = pngs.GetFactory().getRemoteUserByCredentials(userCredentials);
					// Unlike the friend handler, a user without a valid avatar is not kept
					// anywhere.
					if ((userTemp != null) && userTemp.isValid() && userCredentials.hasValidAvatar())
					{
						userTemp.AddSocialNetworkType(snType);
						m_pRandomNonFriendList.addRemoteUserIfNotAlreadyInList(userTemp);
						// Flags the user as a non-friend, so IsFriendOf returns false.
						userTemp.SetIsFriendOfLocalUser(false);
					}
				}
			}
			// Marked valid even when the reply had no well-formed list. In that case the previous
			// players stay.
			m_pRandomNonFriendList.SetIsValid(true);
			CNGSHandleRandomNonFriendListUpdate(true, false, snType);
		}
		else
		{
			CNGSHandleRandomNonFriendListUpdate(false, true, snType);
		}
		CompleteReadRequestOutstanding();
	}

	/// <summary>
	/// Only success and snType reach the handler.
	/// </summary>
	private bool CNGSHandleRandomNonFriendListUpdate(bool success, bool isLogin, int snType)
	{
		return m_pNotificationHandler.HandleRandomNonFriendListUpdate(success, snType);
	}

	/// <summary>
	/// Adds the player's alias from the social interface as a type 2 attribute named by
	/// getUserAliasAttributeName. CNGSHandleUserLogin calls this on each code 0 login.
	/// </summary>
	public uint AddUserAttribute(int snType)
	{
		AddReadRequestOutstanding();

		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		string strName = socialInterface.getUserAliasAttributeName(snType);
		CStrWChar strValue = socialInterface.getPlayerAlias();

		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "update attribute", false);

		CObjectMapObject pUserObj = new CObjectMapObject();
		pUserObj.addEntry(new CStrWChar("id"), new CObjectMapInt(GetClientID()));
		pMsgObj.addEntry(new CStrWChar("user"), pUserObj);

		CObjectMapObject pAttObj = new CObjectMapObject();
		pAttObj.addEntry(new CStrWChar("type"), new CObjectMapInt(2));
		pAttObj.addEntry(new CStrWChar("attributeName"), new CObjectMapString(strName));
		pAttObj.addEntry(new CStrWChar("stringValue"), new CObjectMapString(strValue));

		CObjectMapArray pArray = new CObjectMapArray();
		pArray.addElement(pAttObj);
		pMsgObj.addEntry(new CStrWChar("userattributes"), pArray);

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleAddUserAttributeResponse, snType, null);
		return SendMessageObjectToServer(pMsgObj, "resources/user/attributes/", persistFunctor);
	}

	public void HandleAddUserAttributeResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		int snType = pFunctor.GetMsgType();
		if (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleAddUserAttributeResponse") != 0)
		{
			// If adding the alias attribute fails, for example because it already exists, it is
			// sent again as a modification.
			ModifyUserAttribute(snType);
		}
		CompleteReadRequestOutstanding();
	}

	/// <summary>
	/// Resends the alias as a modifyuserinfo request that also carries the full user object. No
	/// read is counted, and the reply is only checked for an error.
	/// </summary>
	public uint ModifyUserAttribute(int snType)
	{
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		string strName = socialInterface.getUserAliasAttributeName(snType);
		CStrWChar strValue = socialInterface.getPlayerAlias();

		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "update attribute", false);
		pMsgObj.addEntry(new CStrWChar("user"), GetObjectMapRepresentationForUpdateUserInfo());

		CObjectMapObject pAttObj = new CObjectMapObject();
		pAttObj.addEntry(new CStrWChar("type"), new CObjectMapInt(2));
		pAttObj.addEntry(new CStrWChar("attributeName"), new CObjectMapString(strName));
		pAttObj.addEntry(new CStrWChar("stringValue"), new CObjectMapString(strValue));

		CObjectMapArray pArray = new CObjectMapArray();
		pArray.addElement(pAttObj);
		pMsgObj.addEntry(new CStrWChar("userattributes"), pArray);

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleModifyUserAttributeResponse, snType, null);
		return SendMessageObjectToServer(pMsgObj, "resources/user/modifyuserinfo/", persistFunctor);
	}

	/// <summary>
	/// Removes the alias attribute by name. No read is counted.
	/// </summary>
	public uint RemoveUserAttribute(int snType)
	{
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		string strAttributeName = socialInterface.getUserAliasAttributeName(snType);
		CStrWChar strAlias = socialInterface.getPlayerAlias();

		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "remove attribute", false);
		pMsgObj.addEntry(new CStrWChar("user"), GetObjectMapRepresentationForUpdateUserInfo());

		CObjectMapObject pAttObj = new CObjectMapObject();
		pAttObj.addEntry(new CStrWChar("type"), new CObjectMapInt(2));
		pAttObj.addEntry(new CStrWChar("attributeName"), new CObjectMapString(strAttributeName));

		CObjectMapArray pArray = new CObjectMapArray();
		pArray.addElement(pAttObj);
		pMsgObj.addEntry(new CStrWChar("userattributes"), pArray);

		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleRemoveUserAttributeResponse, snType, null);
		return SendMessageObjectToServer(pMsgObj, "resources/user/removeattributes/", persistFunctor);
	}

	public void HandleRemoveUserAttributeResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleModifyUserAttributeResponse");
	}

	public void HandleModifyUserAttributeResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleModifyUserAttributeResponse");
	}

	/// <summary>
	/// Sends only the user ID. The reply is checked for an error and then completes the read.
	/// </summary>
	public uint QueryUserAttribute(int snType)
	{
		AddReadRequestOutstanding();

		CObjectMapObject pMsgObj = new CObjectMapObject();
		InsertHeaderIntoMessageObject(pMsgObj, "update attribute", false);

		CObjectMapObject pUserObj = new CObjectMapObject();
		pUserObj.addEntry(new CStrWChar("id"), new CObjectMapInt(GetClientID()));
		pMsgObj.addEntry(new CStrWChar("user"), pUserObj);


		CNGSLocalUserFunctor persistFunctor = new CNGSLocalUserFunctor(this, HandleQueryUserAttributeResponse, snType, null);
		return SendMessageObjectToServer(pMsgObj, "resources/user/queryattributes/", persistFunctor);
	}

	public void HandleQueryUserAttributeResponse(CObjectMap pResponseMessage, CNGSLocalUserFunctor pFunctor)
	{
		CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleQueryUserAttributeResponse");
		CompleteReadRequestOutstanding();
	}

	/// <summary>
	/// Public, overridable entry points into the outstanding-read counting used throughout this
	/// class.
	/// </summary>
	public virtual void AddReadRequest()
	{
		AddReadRequestOutstanding();
	}

	public virtual void CompleteReadRequest()
	{
		CompleteReadRequestOutstanding();
	}

	public override void GetSKUBonusItems(CStrWChar sku, CVector<CNGSAttribute> bonusItems)
	{
	}

	/// <summary>
	/// Returns the same fixed text for every attribute.
	/// </summary>
	public override CStrWChar GetSKUBonusNameForItem(CNGSAttribute pAttribute)
	{
		CStrWChar wstrSKUName = "??";
		return wstrSKUName;
	}

	/// <summary>
	/// Empties the three lists, clears status bits 0 to 6 and invalidates each social interface
	/// that exists. It then invalidates local profile data without a memory reset. The saved
	/// credentials and the session are left alone.
	/// </summary>
	public void Deauthenticate()
	{
		// Lists are emptied only while they are marked valid. Their valid flag is left unchanged.
		if (m_pFriendList.isValid())
		{
			// Removes from the front until the list is empty.
			while (m_pFriendList.size() != 0)
			{
				m_pFriendList.removeRemoteUser(0);
			}
		}
		if (m_pRandomNonFriendList.isValid())
		{
			while (m_pRandomNonFriendList.size() != 0)
			{
				m_pRandomNonFriendList.removeRemoteUser(0);
			}
		}
		if (m_pAllFriendsList.isValid())
		{
			while (m_pAllFriendsList.size() != 0)
			{
				m_pAllFriendsList.removeRemoteUser(0);
			}
		}

		// Clears status bits 0 to 6, the same range of types that GetSocialNetworkIdentity maps to
		// aliases.
		for (int i = 0; i < 7; i++)
		{
			m_socialNetworkStatus &= ~(1 << i);
			CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(i);
			if (socialInterface != null)
			{
				socialInterface.invalidate();
			}
		}
		invalidateLocalData(false);
	}

	/// <summary>
	/// Invalidates every registered profile collection. resetMemory is true only on a change of
	/// primary user.
	/// </summary>
	private void invalidateLocalData(bool resetMemory = false)
	{
		CProfileManager pPM = CNGS.GetInstance().GetProfileManager();
		CVector<int> registeredCollectionList = new CVector<int>();
		pPM.getAllRegisteredCollections(registeredCollectionList);
		pPM.invalidateLocalData(registeredCollectionList, resetMemory);
	}


	/// <summary>
	/// Prints the friend list, then the all-friends list. A friend with an avatar is in both lists
	/// and is printed twice. Invalid lists are skipped.
	/// </summary>
	public void DebugPrintFriends()
	{
		if (m_pFriendList.isValid())
		{
			int friendCount = m_pFriendList.size();
			for (int i = 0; i < friendCount; i++)
			{
				CNGSRemoteUser user = m_pFriendList.getElementAt(i);
				user.DebugPrint();
			}
		}
		if (m_pAllFriendsList.isValid())
		{
			int friendCount = m_pAllFriendsList.size();
			for (int i = 0; i < friendCount; i++)
			{
				CNGSRemoteUser user = m_pAllFriendsList.getElementAt(i);
				user.DebugPrint();
			}
		}
	}

	public bool CNGSHandlePostMessage(bool success, int snType)
	{

		// Bit 1 holds success and bit 0 is set for a message that is not sent to all. For example,
		// a successful targeted post gives 3.
		uint responseCode = (uint)((success ? 1 : 0) << 1);
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		if ((socialInterface != null) && !socialInterface.isMessageToAll())
		{
			responseCode++;
		}

		// The offer manager learns the outcome before the game's handler does.
		COfferManager.GetInstance().handlePostMessage(success);

		return m_pNotificationHandler.HandlePostMessage(success, snType);
	}

	/// <summary>
	/// Overridable default that is separate from CNGSHandlePostMessage, which reports to the
	/// notification handler instead.
	/// </summary>
	public virtual bool HandlePostMessage(bool success, int snType)
	{
		return true;
	}

	public bool CNGSHandleFriendPicUpdate(bool success, int snType)
	{
		return m_pNotificationHandler.HandleFriendPicUpdate(success, snType);
	}


	public override bool IsLocalUser()
	{
		return true;
	}

	public CNGSSession GetSession()
	{
		return m_pSession;
	}

	/// <summary>
	/// GetObjectMapRepresentationForUpdateUserInfo reads it back for modifyuserinfo requests.
	/// </summary>
	public void SetPassword(ref CStrWChar newPassword)
	{		
		m_password = newPassword;
	}

	public CStrWChar GetPassword()
	{		
		return m_password;
	}

	public CNGSRemoteUserList getFriendList() 
	{
		return m_pFriendList;
	}

	public CNGSRemoteUserList getRandomNonFriendList() 
	{
		return m_pRandomNonFriendList;
	}

	/// <summary>
	/// Later responses, logouts and Deauthenticate work on the list set here. The previous list is
	/// not reset.
	/// </summary>
	public void setFriendList(CNGSRemoteUserList pFriendList) 
	{
		m_pFriendList = pFriendList;
	}

	public void setRandomNonFriendList(CNGSRemoteUserList pPlayerList) 
	{
		m_pRandomNonFriendList = pPlayerList;
	}

	public bool IsFriendListValid()
	{
		return m_pFriendList.isValid();
	}

	public bool IsFriendListReady()
	{
		return m_pFriendList.isReady();
	}

	public bool IsRandomNonFriendListValid()
	{
		return m_pRandomNonFriendList.isValid();
	}

	public bool IsRandomNonFriendListReady()
	{
		return m_pRandomNonFriendList.isReady();
	}

	public CNGSRemoteUserList getAllFriendsList() 
	{
		return m_pAllFriendsList;
	}

	public void setAllFriendList(CNGSRemoteUserList pFriendList) 
	{
		m_pAllFriendsList = pFriendList;
	}

	/// <summary>
	/// This class has no setter for the queue, so it returns the object made in the constructor.
	/// </summary>
	public CNGSFromServerMessageQ GetMessageQueue() 
	{
		return m_pMessageQueue;
	}

};
