/*
 * Receives callbacks from the server and social-network layer and turns them into game actions:
 * tunnel commands to the UI, login-flow success events, news-feed entries, currency and experience
 * grants, and acks on the local user's message queue. Handlers return fixed values, except
 * HandleGameSpecificMessage and HandleFacebookLoginPageClose, whose results depend on their input.
 * HandleNewMessagesReceived uses the first of these to decide whether a message is marked for ack.
 * Gift and award message ids collected while messages are processed go into m_giftMessageIds,
 * which RefreshGift, GetAward and ConsumeGift then address by index. Profile conflict handling
 * records local and server figures for the getters, and several paths set
 * App.Instance().m_disableSave to block or allow saving.
 */
using System;
using com.zenmetor.shared;


public class CNotificationHandler
{
    // Methods
    public CNotificationHandler()
    {
        // All six conflict figures start at zero, so the getters return 0 until
        // HandleProfileDataConflict sees a collection 0x3e9 conflict. The Facebook login page
        // status also starts at 0, the value OnEnterForeground resets it to.
        this.m_localCash = 0;
        this.m_localCredits = 0;
        this.m_localXp = 0;
        this.m_serverCash = 0;
        this.m_serverCredits = 0;
        this.m_serverXp = 0;
        this.SetFacebookLoginPageStatus(0);
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// The login-flow check only decides whether the connect dialog is closed and a finish event is
    /// sent; the analytics log and the prompt-message processing below run on every call.
    /// </summary>
    public virtual bool HandleUserLogin(int code, int snType, string message = null)
    {
        if (!CNGSLoginFlow.GetInstance().IsRunning())
        {
            App.GServeHandler().CloseCurrentSocialNetworkConnectDialog();
            // snType 2 goes with the Facebook finish event and 1 with the GameCenter one; any
            // other value sends neither.
            if (snType == 2)
            {
                WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFinishLoginFacebook);
            }
            else
            {
                if (snType == 1)
                {
                    WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFinishLoginGameCenter);
                }
            }
        }
        // loginStatus becomes 3 when the other network is already authenticated as well. Otherwise
        // it is 1 for snType 2 and 2 for snType 1, and it stays 0 for any other snType. Example:
        // snType 1 with Facebook already authenticated gives 3; without Facebook it gives 2.
        int loginStatus = 0;
        if (snType == 2)
        {
            if (CNGS.GetInstance().GetLocalUser().isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_GAMECENTER))
            {
                loginStatus = 3;
            }
            else
            {
                loginStatus = 1;
            }
        }
        else
        {
            if (snType == 1)
            {
                if (CNGS.GetInstance().GetLocalUser().isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK))
                {
                    loginStatus = 3;
                }
                else
                {
                    loginStatus = 2;
                }
            }
        }
        CGameAnalytics.logGservLogin(loginStatus);

        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSFromServerMessageQ ProcessingMessageQ = localUser.GetMessageQueue();

        // Prompt messages queued on the local user are processed after every login callback,
        // whether or not the login flow is running.
        ProcessingMessageQ.ProcessPromptMessages();

        return true;
    }

    public virtual bool HandleUserLogout(bool success, int snType)
    {
        // Logout uses the single-network codes only: 1 for snType 2, 2 for snType 1, 0 otherwise;
        // it never takes the combined value 3.
        int loginStatus = 0;
        if (snType == 2)
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFinishLogoutFacebook);
            loginStatus = 1;
        }
        else
        {
            if (snType == 1)
            {
                WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_ChangeGCLoginButton);
                GServeStates tmpGserveStatus = App.GServeHandler().m_status;
                loginStatus = 2;
            }
        }
        CGameAnalytics.logGservLogout(loginStatus);
        return true;
    }

    public virtual bool HandlePrimaryUserLogout()
    {
        return true;
    }

    public virtual bool HandlePrimaryUserChanged(int snType)
    {
        // Saving is switched off before the forced reload login starts. In this class, only
        // HandleContentFileDownloadedSelf and the fresh-install branch of
        // HandleProfileDataConflict set it back to 0.
        App.Instance().m_disableSave = 1;
        App.Instance().StartLogin(App.EGServeLoginType.Gserve_LoginType_ForceReload, true);
        return true;
    }

    public virtual bool HandleFriendListUpdate(bool success, int snType)
    {
        // The social network type is passed along as the command's argument.
        WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFriendsListUpdated, snType);
        return true;
    }

    public virtual bool HandleFriendDeepPopulated(CNGSRemoteUser pFriend, bool success)
    {
        // Any remote user that is not a DRADARIAFriend makes this cast throw InvalidCastException.
        DRADARIAFriend friend = (DRADARIAFriend) pFriend;
        friend.SetPopulated(true);
        // A friend whose guild list contains the local user's client id is added to the local
        // public guild list under the friend's own client id.
        for (int i = 0; i < friend.m_friendData.m_guildFriendsIds.Size(); i++)
        {
            int friendguildid = friend.m_friendData.m_guildFriendsIds.ElementAt(i);
            CNGS cngs = CNGS.GetInstance();
            if (cngs.GetLocalUser().GetClientID() == friendguildid && !App.Instance().m_pPublicData.isInGuildFriendList(friendguildid))
            {
                App.Instance().m_pPublicData.addGuildFriend(pFriend.GetClientID());
            }
        }
		
        WindowApp.HandleTunnelCommand(4);
        return true;
    }

    public virtual bool HandleGuestDeepPopulated(CNGSRemoteUser pFriend, bool success)
    {
        return true;
    }

    public virtual bool HandleRandomNonFriendListUpdate(bool success, int snType)
    {
        return true;
    }

    public virtual bool HandleSessionInvalid()
    {
        if (!CNGS.GetInstance().GetLocalUser().isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_GAMECENTER))
        {
            CNGS.GetInstance().GetLocalUser().isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK);
        }
        // Saves are disabled before the session-invalid dialog is shown, and nothing in this
        // method enables them again.
        App.Instance().m_disableSave = 1;
        App.GServeHandler().ShowSocialNetworkSessionInvalidDialog();
        return true;
    }

    public virtual bool HandleSessionError()
    {
        return true;
    }

    public virtual bool HandleGenericServerError()
    {
        return true;
    }

    public virtual bool HandleServerConnectionError()
    {
        return true;
    }

    public virtual bool HandleServerConnectionRestore()
    {
        return true;
    }

    public virtual bool HandleVersionInvalid()
    {
        // The forced-update dialog is shown only outside the login flow; while the flow runs, a
        // version failure sends no tunnel command from here.
        if (!CNGSLoginFlow.GetInstance().IsRunning())
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeShowForcedUpdateDialog);
        }
        return true;
    }

    public virtual bool HandleVersionSuccess()
    {
        return true;
    }

    public virtual bool HandleProfileLoaded(bool loadOk, CVector<int> collectionsLoaded)
    {
        // loadOk is not checked: while the login flow runs, every profile-loaded callback reports
        // success to it.
        if (CNGSLoginFlow.GetInstance().IsRunning())
        {
            CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "HandleProfileLoaded");
        }
        return true;
    }

    public virtual bool HandleProfileDataConflict(CVector<int> collectionsWithConflicts)
    {
        // Both strings are cleared first, so afterwards they hold only the private-data text from
        // this call's conflicts.
        this.m_localProfileDataAsString = "";
        this.m_serverProfileDataAsString = "";
        // An empty list goes straight to the login-flow success at the end. A non-empty list marks
        // the content file as unresolved before any entry is examined, even if the entries later
        // turn out to be a fresh install.
        if (collectionsWithConflicts.Size() > 0)
        {
            App.Instance().m_pPlayerProgress.setContentFileConflictStatus(ContentManagerConflict.CMC_CONFLICT_UNRESOLVED);
            bool conflictsUnresolved = false;
            bool freshInstall = false;
            int i = 0;
            while (i < collectionsWithConflicts.Size())
            {
                // Collection ids below 0x3e8 are skipped entirely and cannot set either flag.
                // Example: a list holding only id 5 leaves both flags false, so the else branch
                // only reports login-flow success.
                if (collectionsWithConflicts[i] >= 0x3e8)
                {
                    CSaveRestoreInterface localObject = App.ProfileManager().getManagedObjectFromBuffer(CProfileManager.ProfileDataSaveStatus.PDSS_LOCAL, collectionsWithConflicts.Get(i));
                    CSaveRestoreInterface serverObject = App.ProfileManager().getManagedObjectFromBuffer(CProfileManager.ProfileDataSaveStatus.PDSS_SERVER, collectionsWithConflicts.Get(i));
                    // A local copy with invalid save status counts as a fresh install when it has
                    // zero experience (0x3e9) or zero level (0x3e8). The loop then stops at once
                    // and clears conflictsUnresolved, so a fresh install wins even over conflicts
                    // already seen at earlier indexes.
                    if (localObject.getDataSaveStatus() == CProfileManager.ProfileDataSaveStatus.PDSS_INVALID)
                    {
                        if (collectionsWithConflicts[i] == 0x3e9)
                        {
                            CPrivateData1 localPrivateCheck = (CPrivateData1) localObject;
                            if (localPrivateCheck.getExperience() == 0)
                            {
                                freshInstall = true;
                                conflictsUnresolved = false;
                                break;
                            }
                        }
                        else if (collectionsWithConflicts[i] == 0x3e8)
                        {
                            CPublicData1 localPublicCheck = (CPublicData1) localObject;
                            if (localPublicCheck.m_level == 0)
                            {
                                freshInstall = true;
                                conflictsUnresolved = false;
                                break;
                            }
                        }
                    }
                    // Only collection 0x3e9 adds text and the cash, credit and experience figures.
                    // With several 0x3e9 entries, the strings gain one line each, while the six
                    // figures keep the last entry's values.
                    if (collectionsWithConflicts[i] == 0x3e9)
                    {
                        CPrivateData1 localPrivate = (CPrivateData1) localObject;
                        CPrivateData1 serverPrivate = (CPrivateData1) serverObject;
                        this.m_localProfileDataAsString += localPrivate.asString() + "\n";
                        this.m_serverProfileDataAsString += serverPrivate.asString() + "\n";
                        this.m_localCash = (int) localPrivate.getSoftCurrency();
                        this.m_localCredits = (int) localPrivate.getHardCurrency();
                        this.m_localXp = (int) localPrivate.getExperience();
                        this.m_serverCash = (int) serverPrivate.getSoftCurrency();
                        this.m_serverCredits = (int) serverPrivate.getHardCurrency();
                        this.m_serverXp = (int) serverPrivate.getExperience();
                    }
                    // Any id at or above 0x3e8 that does not end the loop as a fresh install marks
                    // the conflict unresolved. Example: [0x3e8, 0x3e9] with valid local saves sets
                    // the flag on both passes and fills the figures from the second.
                    conflictsUnresolved = true;
                }
                i++;
            }
            // Unresolved conflicts close the connect dialog, raise the global conflict flag and
            // send the conflict tunnel command without advancing the login flow; only the other
            // branches report success to the flow.
            if (conflictsUnresolved)
            {
                App.GServeHandler().CloseCurrentSocialNetworkConnectDialog();
                CGameApp.gserveDataConflict = true;
                WindowApp.HandleTunnelCommand(132218312u);
            }
            else
            {
                // A fresh install selects the server copy of every registered collection and
                // re-enables saving, then reaches the same login-flow success as the no-conflict
                // case.
                if (freshInstall)
                {
                    CVector < int > allCollections = new CVector < int > ();
                    App.ProfileManager().getAllRegisteredCollections(allCollections);
                    App.GServeHandler().SelectProfileServerData(allCollections);
                    App.Instance().m_disableSave = 0;
                }
                // In both the fresh-install and the plain case, success is reported only while the
                // login flow is running; outside it, the method returns without further action.
                if (CNGSLoginFlow.GetInstance().IsRunning())
                {
                    CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "HandleProfileDataConflict");
                }
            }
        }
        else if (CNGSLoginFlow.GetInstance().IsRunning())
        {
            CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "HandleProfileDataConflict");
        }
        return true;
    }

    public virtual bool HandleProfileSaved(bool saveOk, CVector<int> collectionsSaved)
    {
        return true;
    }

    public virtual bool HandleAddExperienceGiftMessage(long experienceToAward, int senderId, string desc = "")
    {
        // The long amount is cast to int; in C#'s default unchecked context, a value beyond int
        // range wraps instead of failing. The credit and money handlers below cast the same way.
        DRADARIA_Player.GetInstance().AddXp((int) experienceToAward);
        return true;
    }

    public virtual bool HandleAddItemsGiftMessage(long itemIdentifierToAward, long itemCountToAward, int senderId, string desc = "")
    {
        return true;
    }

    public virtual bool HandleAddRareCurrencyGiftMessage(long rareCurrencyToAward, int senderId, string desc = "")
    {
        DRADARIA_Player.GetInstance().AddCredits((int) rareCurrencyToAward);
        return true;
    }

    public virtual bool HandleAddCommonCurrencyGiftMessage(long commonCurrencyToAward, int senderId, string desc = "")
    {
        DRADARIA_Player.GetInstance().AddMoney((int) commonCurrencyToAward);
        return true;
    }

    public virtual bool HandleGift(int quantity, CStrWChar desc, int gameRewardId)
    {
        return true;
    }

    public virtual bool HandleIncentive(bool success, int count)
    {
        WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeGetIncentive, count);
        return true;
    }

    public virtual bool HandleGenericNotifyMessage(int senderId, CStrWChar msgString)
    {
        return true;
    }

    public virtual bool HandleContentFileUploaded(bool success)
    {
        // A finished upload clears the conflict status whatever success says.
        App.Instance().m_pPlayerProgress.setContentFileConflictStatus(ContentManagerConflict.CMC_NO_CONFLICT);
        return true;
    }

    public virtual bool HandleContentFileDownloadedSelf(bool success, byte[] pData, int size)
    {
        // On failure nothing is stored and saving stays as it was, but the tunnel command at the
        // end is sent in both cases.
        if (success)
        {
            App.SaveManager().SetData(pData, size);
            // The server's save is written past the login's pauses: the restart that follows reads the saves afresh.
            CNGSLoginFlow.GetInstance().Reset();
            // The disable flag and the GServe pause are both lifted before SaveAll(true) runs, and
            // the sync flag and conflict status are cleared only after it.
            App.Instance().m_disableSave = 0;
            App.SaveManager().PauseByGServe(false);
            App.SaveManager().SaveAll(true);
            CGameApp.syncServerFlag = false;
            App.Instance().m_pPlayerProgress.setContentFileConflictStatus(ContentManagerConflict.CMC_NO_CONFLICT);
        }
        WindowApp.HandleTunnelCommand(1113917746u);
        return true;
    }

    public virtual bool HandleContentFileDownloadedFriend(bool success, int friendId, byte[] pData, int size)
    {
        return true;
    }

    public virtual bool HandleContentFileDeleted(bool success)
    {
        return true;
    }

    /// <summary>
    /// snType is not consulted, so every network gets the same success or failure event.
    /// </summary>
    public virtual bool HandlePostMessage(bool success, int snType)
    {
        if (success)
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFacebookMessagePostSuccess);
        }
        else
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFacebookMessagePostFail);
        }
        return true;
    }

    public virtual bool HandleFriendPicUpdate(bool success, int snType)
    {
        return true;
    }

    public virtual bool HandleInitializeZenmetorOffers(bool success, int info)
    {
        // Unconsumed incentives are fetched only on success, but the login flow receives success
        // on failure too.
        if (success)
        {
            COfferManager.GetInstance().getUnconsumedIncentives();
        }
        if (CNGSLoginFlow.GetInstance().IsRunning())
        {
            CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "HandleInitializeZenmetorOffers");
        }
        return true;
    }

    public virtual bool HandleSendInvite(bool success, int info)
    {
        if (success)
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFriendInvitePostSuccess);
        }
        else
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeFriendInvitePostFail);
        }
        return true;
    }

    public virtual bool HandleZenmetorOffersReset(bool success, int reason)
    {
        return true;
    }

    public virtual bool HandleAutoPollStart()
    {
        return true;
    }

    public virtual bool HandleProfileSaved(CProfileManager.ProfileDataSaveStatus status, CVector<int> collectionTypes)
    {
        return true;
    }

    public virtual bool HandleReceivedEnvelope()
    {
        return true;
    }

    public virtual bool HandleNewMessagesReceived()
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSFromServerMessageQ ProcessingMessageQ = localUser.GetMessageQueue();
        CVector<long> messageIds = new CVector<long>();
        // Fills messageIds with the ids of matching queued messages; each message is then looked
        // up again by id, and a missing one is skipped.
        ProcessingMessageQ.GetAllMessagesByUserAndType(messageIds, 0, 0, CNGSFromServerMessage.CNGS_MSG_SUBTYPE.IGNORED);
        for (int i = 0; i < messageIds.Size(); i++)
        {
            CNGSFromServerMessage message = ProcessingMessageQ.GetMessageById(messageIds[i]);

            if (message != null)
            {
                // Only the default branch can mark a message for ack; the listed envelope types,
                // 300 included, leave their messages unacked here. Types 1008 and 1011 are at or
                // above 1000 but never reach HandleGameSpecificMessage, because they have their
                // own cases.
                switch (message.GetEnvelopeType())
                {
                
                    case 1008:
                    {
                        CNewsFeedManager newsFeedManager1 = App.NewsFeedManager();
                        if (newsFeedManager1 != null)
                        {
                            CStrWChar inviteMessageString = message.GetMessageText();
                            long senderClientId = message.GetSender();

                            XString messageIDstring = inviteMessageString.ToString();
                            // The text carries the id with one character on each side, which
                            // SubString(1, Len - 2) strips. Example: the quoted text "42" has
                            // length 4, so SubString(1, 2) gives 42. Text shorter than two
                            // characters is ignored.
                            if (messageIDstring.Len() >= 2)
                            {
                                int messageIDint = messageIDstring.SubString(1, (messageIDstring.Len() - 2)).ToInt();
                                newsFeedManager1.AddChallengeInviteMessage((int)senderClientId, messageIDint, (int) (message.GetId()));
                            }

                        }
                        break;
                    }   
              

                    case 1011:
                    {
                        CNewsFeedManager newsFeedManager = App.NewsFeedManager();
                        if (newsFeedManager != null)
                        {
                            CStrWChar completeMessageString = message.GetMessageText();
                            long senderClientId = message.GetSender();

                            XString messageIDstring = completeMessageString.ToString();
                            if (messageIDstring.Len() >= 2)
                            {
                                int messageIDint = messageIDstring.SubString(1, (messageIDstring.Len() - 2)).ToInt();
                                // Unlike the invite case, the full message text is also passed by
                                // ref together with the parsed id.
                                newsFeedManager.AddFriendCompletedChallengeMessage((int)senderClientId, messageIDint, ref completeMessageString, (int) (message.GetId()));
                            }

                        }
                        break;
                    }
                    

                    //gift from friend
                    case 40:
                    case 100:
                    {
                        CNGSMessageAward award = (CNGSMessageAward) message;                        
                        // Every 40 or 100 message is listed whatever its subtype, so RefreshGift,
                        // GetAward and ConsumeGift can later reach it by its index in
                        // m_giftMessageIds.
                        if (!this.m_giftMessageIds.Contains(messageIds[i]))
                        {
                            this.m_giftMessageIds.Add(messageIds[i]);
                        }
                        if (award.GetMessageSubType() == CNGSFromServerMessage.CNGS_MSG_SUBTYPE.GIFT)
                        {

                            int senderClientId = (int) (message.GetSender());
                            CNewsFeedManager newsFeedManager2 = App.NewsFeedManager();
                            // A gift with item type 0 adds no news-feed entry; otherwise the type
                            // is shifted down by one, so 3 is passed as 2.
                            if ((newsFeedManager2 != null) && (award.GetItemType() > 0))
                            {
                                newsFeedManager2.AddGiftReceivedMessage(senderClientId, (int) award.GetItemType() - 1, (int) message.GetId());
                            }
                        }
                        else
                            if (award.GetMessageSubType() == CNGSFromServerMessage.CNGS_MSG_SUBTYPE.AWARD)
                            {
                                //extract award currency amounts first
                                int softCurrency = (int) (award.GetSoftCurrencyQuantity());
                                int hardCurrency = (int) (award.GetHardCurrencyQuantity());
                                int experienceQuantity = (int) (award.GetExperienceQuantity());

                                //itemtype is 1 indexed, so we have to adjust accordingly
                                int itemType = (int) (award.GetItemType()) - 1;


                                // Unlike the gift branch, there is no item-type check here, so an
                                // award with item type 0 reaches the news feed as -1.
                                CNewsFeedManager newsFeedManager3 = App.NewsFeedManager();
                                if (newsFeedManager3 != null)
                                {
                                    newsFeedManager3.AddServerAwardMessage(message.GetMessageText(), softCurrency, hardCurrency, experienceQuantity, itemType, (int) (message.GetId()));
                                }
                            }


                        break;
                    }

            
                    case 41:
                    {   
                        //normal 1.0 gift
                        CNGSMessageAward award = (CNGSMessageAward) message;                        
                        if (!this.m_giftMessageIds.Contains(messageIds[i]))
                        {
                            this.m_giftMessageIds.Add(messageIds[i]);
                        }
                        // Subtypes other than gift or award stop here after the id has already
                        // been listed, so such a message is still reachable by index but produces
                        // no news entry.
                        if ((award.GetMessageSubType() != CNGSFromServerMessage.CNGS_MSG_SUBTYPE.GIFT) && (award.GetMessageSubType() != CNGSFromServerMessage.CNGS_MSG_SUBTYPE.AWARD))
						{
							break;
						}

						//extract award currency amounts first
						int softCurrency = (int)(award.GetSoftCurrencyQuantity());
						int hardCurrency = (int)(award.GetHardCurrencyQuantity());
						int experienceQuantity = (int)(award.GetExperienceQuantity());
						
						//itemtype is 1 indexed, so we have to adjust accordingly
						int itemType = (int)(award.GetItemType())-1;		

						CNewsFeedManager newsFeedManager4 = App.NewsFeedManager();
						if (newsFeedManager4!=null)
						{
                            // The award notification is sent only when the news-feed manager
                            // exists, and before the entry is added; type 41 treats gift and award
                            // subtypes alike.
                            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeShowServerAwardNotification);
                            newsFeedManager4.AddServerAwardMessage(message.GetMessageText(), softCurrency, hardCurrency, experienceQuantity, itemType, (int)(message.GetId()));
						}

                        break;
                    }


                    // Type 300 is neither handled nor marked for ack.
                    case 300:
                        break;
               

                    default:
                    {
                        bool doMarkMessageForAck = true;    // If the Game wants to handle the precessing of a message, then the game (gameLib) can have handled the message already
                        // or can have handled the message at a later point in time.  In any case, the App or GameLib is render itself as being capable of processing the
                        // message in its own way, so it will mark the message for ack.  The game can choose to ack the message at a later time, but it will be at the
                        // risk of not getting the message again should the tunnel has to re-authenticate.
                        if (message.GetEnvelopeType() >= 1000)
                        {
                            // pass game-specific messages over to the game for it to handle
                            doMarkMessageForAck = this.HandleGameSpecificMessage(message.GetEnvelopeType(), message.GetMessageText(), message.GetSender());
                        }

                        // Once handled, the message will be marked for ack so the server and GServe doesn't resend the ack.
                        if (doMarkMessageForAck)
                        {
                            ProcessingMessageQ.MarkMessageForAck(message.GetId());
                        }
                    }
                
                    break;
                }
            }
        }
        return true;
    }

    public virtual bool HandleOldUnackedMessages()
    {
        // Old unacked messages go through the same routing. Gift ids already in the list are not
        // appended again.
        this.HandleNewMessagesReceived();
        return true;
    }

    public virtual bool HandleGameSpecificMessage(long msgType, CStrWChar MessageString, long senderClientId)
    {
        // The return value decides whether HandleNewMessagesReceived marks the message for ack.
        // 1006, 1007, 1009 and 1010 return true; 1001, 1004, 1005, 1002 and any unlisted type fall
        // through to false and stay unacked.
        switch (msgType)
        {
            case 1001:
            case 1004:
            {
                CNewsFeedManager newsFeedManager = App.NewsFeedManager();
                if (newsFeedManager != null)
                {
                    // 1001 and 1004 differ only in the flag passed to AddTargettedMessage: true
                    // for 1001, false for 1004.
                    if (msgType == 1001)
					{
						newsFeedManager.AddTargettedMessage((int)senderClientId, ref MessageString, true);
					}
					else
					{
						newsFeedManager.AddTargettedMessage((int)senderClientId, ref MessageString, false);
					}
                }
                break;
            }
		



            case 1005:
            {
                CNewsFeedManager newsFeedManager = App.NewsFeedManager();
				// A guild invite from a sender already in the guild friend list is dropped without
				// a news entry.
				if (newsFeedManager!=null && !App.Instance().m_pPublicData.isInGuildFriendList((int)senderClientId))
				{
					newsFeedManager.AddGuildInviteMessage((int)senderClientId, ref MessageString);
				}
                break;
            }
		

            case 1006:
            {
				// The sender is added to the guild friend list before the news-feed check, so this
				// happens even when no manager exists.
				App.Instance().m_pPublicData.addGuildFriend((int)senderClientId);
				CNewsFeedManager newsFeedManager = App.NewsFeedManager();
				if (newsFeedManager!=null)
				{
					newsFeedManager.AddGuildInviteResponseMessage((int)senderClientId, true);
				}

				return true;
            }
		

            case 1007:
            {
				CNewsFeedManager newsFeedManager = App.NewsFeedManager();
				if (newsFeedManager!=null)
				{
					newsFeedManager.AddGuildInviteResponseMessage((int)senderClientId, false);
				}

				return true;
            }
		
        

            //mission invite is a guild message since it is from friends only
            case 1002:
            {
                // Text shorter than two characters has nothing between its wrapping characters and
                // is skipped.
                if (MessageString == null || MessageString.GetLength() < 2)
                {
                    break;
                }
                CNGSRemoteUserList friendsList = CNGS.GetInstance().GetLocalUser().getFriendList();
                // Only a sender found in the local friend list produces an invite, and text that
                // does not parse as an int is ignored.
                for (int f = 0; f < friendsList.size(); f++)
                {
                    CNGSRemoteUser friend = friendsList.getElementAt(f);
                    if (friend.GetClientID() == senderClientId)
                    {
                        CStrWChar missionIDString = MessageString.GetSubString(1, MessageString.GetLength() - 2);   // Strip off the beginning and trailing "s
                        int missionID;
                        if (int.TryParse(missionIDString.ToString(), out missionID))	// Convert string to int value
                        {
                            if (App.NewsFeedManager() != null) App.NewsFeedManager().AddMissionInviteMessage((int)senderClientId, missionID);
                        }
                    }
                }
                break;
            }
		
		
            case 1009:
            {
				CNewsFeedManager newsFeedManager = App.NewsFeedManager();
				if (newsFeedManager!=null)
				{
						
					// Same unwrapping as the challenge messages in HandleNewMessagesReceived; 1009
					// passes true as the response and 1010 passes false.
					XString completeMessageString = MessageString.ToString();
					if (completeMessageString.Len() >= 2)
					{
						int messageIDint = completeMessageString.SubString(1, (completeMessageString.Len() - 2)).ToInt();
						newsFeedManager.AddChallengeResponseMessage((int)senderClientId, messageIDint, true);
					}
				}
	
				return true;
            }
		
			
            case 1010:
            {
				CNewsFeedManager newsFeedManager = App.NewsFeedManager();
				if (newsFeedManager!=null)
				{
					XString completeMessageString = MessageString.ToString();
					if (completeMessageString.Len() >= 2)
					{
						int messageIDint = completeMessageString.SubString(1, (completeMessageString.Len() - 2)).ToInt();
						newsFeedManager.AddChallengeResponseMessage((int)senderClientId, messageIDint, false);
					}
				}

				return true;
            }
		
        } //end switch(msgType)
        return false;
    }

    public virtual bool HandleFacebookLoginPageClose()
    {
        // Only status 3 is consumed: it becomes 1 and true is returned. Any other status is left
        // alone and false is returned.
        if (this.GetFacebookLoginPageStatus() == 3)
        {
            this.SetFacebookLoginPageStatus(1);
            return true;
        }
        return false;
    }
    /// <summary>
    /// The lock-manager, download, avatar and data-format callbacks from here down all return
    /// false, except HandleFeaturedGameSelected, which returns true.
    /// </summary>
    public virtual bool HandleLockMgrGetSharedData(CNGSLockMgrResponse responseInfo, CNGSLock @lock)
    {
        return false;
    }

    public virtual bool HandleLockMgrSaveSharedData(CNGSLockMgrResponse responseInfo, CNGSLock @lock)
    {
        return false;
    }

    public virtual bool HandleLockMgrQueryAllSharedData(CNGSLockMgrResponse responseInfo, CVector<CNGSSharedData> sharedData)
    {
        return false;
    }

    public virtual bool HandleLockMgrReleaseLock(CNGSLockMgrResponse responseInfo, CNGSLock @lock)
    {
        return false;
    }

    public virtual bool HandleLockMgrQueryLock(CNGSLockMgrResponse response, CNGSLock pfuncLock, CNGSLock pLock)
    {
        return false;
    }

    public virtual bool HandleFeaturedGameSelected(bool success, int info)
    {
        return true;
    }

    public virtual bool HandleFileDownloadedMessage(bool success, CNGSDirectFileDownloadRequest request)
    {
        return false;
    }

    public virtual bool HandleBatchFileDownloadStartedMessage(CStrWChar name, int numberToDownload)
    {
        return false;
    }

    public virtual bool HandleBatchFileDownloadCompleteMessage(CStrWChar name, int numberDownloaded)
    {
        return false;
    }

    public virtual bool HandleGetAvatarIdFromServerForRemoteUserResponse(CNGSUser remoteUser, bool success)
    {
        return false;
    }

    public virtual bool HandleProfileDataFormatIncorrect(CStrWChar fn, CStrWChar subdirectory, ref byte[] newData, ref uint newSize)
    {
        return false;
    }

    public virtual bool HandleLoginFlowNextStep()
    {
        return true;
    }

    private CStrWChar getCollectionsAsString(CVector<int> collections)
    {
        // The result starts with a newline and each id is followed by a space. Example: ids 3 and
        // 7 give a newline then "3 7 " with a trailing space; an empty list gives only the
        // newline.
        CStrWChar returnString = "\n";
        for (int i = 0; i < collections.Size(); i++)
        {
            CStrWChar tempString = new CStrWChar();
            CNGSUtil.IntegerToString(collections.Get(i), ref tempString);
            returnString = returnString + tempString + " ";
        }
        return returnString;
    }

    private void showPopup(CStrWChar messageString)
    {
    }

    // Fields
    public CStrWChar m_localProfileDataAsString;
    /// <summary>
    /// Each holds one asString line per collection 0x3e9 conflict from the latest
    /// HandleProfileDataConflict call, and both are emptied at its start.
    /// </summary>
    public CStrWChar m_serverProfileDataAsString;
    /// <summary>
    /// Facebook login page status. This class uses the values 0 to 3: OnEnterForeground may set 2
    /// and then always sets 0, and HandleFacebookLoginPageClose turns 3 into 1.
    /// </summary>
    private uint m_facebookLoginPageClosed;
    /// <summary>
    /// The six figures below are set only from a collection 0x3e9 conflict and read through the
    /// getters at the end of the class.
    /// </summary>
    private int m_localCash;
    private int m_localCredits;
    private int m_localXp;
    private int m_serverCash;
    private int m_serverCredits;
    private int m_serverXp;
    /// <summary>
    /// Ids of gift and award messages in arrival order. A consumed entry becomes -1 so that later
    /// indexes keep their meaning, and only trailing -1 entries are removed.
    /// </summary>
    private CVector<long> m_giftMessageIds = new CVector<long>();

    // Properties
    public uint GetFacebookLoginPageStatus()
    {
        return this.m_facebookLoginPageClosed;
    }

    public void SetFacebookLoginPageStatus(uint facebookLoginPageStatus)
    {
        this.m_facebookLoginPageClosed = facebookLoginPageStatus;
    }

    public void RemoveGameSpecificMessage(int messageid)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSFromServerMessageQ ProcessingMessageQ = localUser.GetMessageQueue();
        // Negative ids are ignored; any other id is marked for ack, for example a message whose
        // HandleGameSpecificMessage call returned false.
        if (messageid < 0)
        {
            return;
        }
        ProcessingMessageQ.MarkMessageForAck((long) messageid);
    }

    public void RefreshGift()
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSFromServerMessageQ ProcessingMessageQ = localUser.GetMessageQueue();
        // The award event is sent once for each listed message still queued as a gift or award,
        // each time with the whole list size, -1 slots included, as its argument. Example: three
        // listed ids that are all queued gifts send the event three times, each with argument 3.
        for (int i = 0; i < this.m_giftMessageIds.Size(); i++)
        {
            CNGSMessageAward award = (CNGSMessageAward) ProcessingMessageQ.GetMessageById(this.m_giftMessageIds[i]);
            if ((award != null) && ((award.GetMessageSubType() == CNGSFromServerMessage.CNGS_MSG_SUBTYPE.GIFT) || (award.GetMessageSubType() == CNGSFromServerMessage.CNGS_MSG_SUBTYPE.AWARD)))
            {
                WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_GServeGetAward, this.m_giftMessageIds.Size());
            }
        }
    }

    public void ConsumeGift(int messageIdx)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSFromServerMessageQ ProcessingMessageQ = localUser.GetMessageQueue();
        // Negative or out-of-range indexes do nothing.
        if (messageIdx >= 0)
        {
            if (messageIdx < this.m_giftMessageIds.Size())
            {
                long idx = this.m_giftMessageIds[messageIdx];
                ProcessingMessageQ.MarkMessageForAck(idx);
                // The slot is set to -1 instead of being removed, so later entries keep their
                // indexes; the loop then trims -1 entries from the end only. Example: consuming
                // index 1 of [10, 11, 12] gives [10, -1, 12]; consuming index 2 next gives [10,
                // -1, -1], trimmed to [10].
                this.m_giftMessageIds[messageIdx] = -1;
                for (int i = this.m_giftMessageIds.Size() - 1; i >= 0; i--)
                {
                    if (this.m_giftMessageIds[i] != -1)
                    {
                        break;
                    }
                    this.m_giftMessageIds.RemoveAt(i);
                }
            }
        }
    }

    public CNGSMessageAward GetAward(int messageIdx)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSFromServerMessageQ ProcessingMessageQ = localUser.GetMessageQueue();
        // An index outside 0 to Size - 1 returns null.
        if ((messageIdx >= 0) && (messageIdx < this.m_giftMessageIds.Size()))
        {
            return (CNGSMessageAward) ProcessingMessageQ.GetMessageById(this.m_giftMessageIds[messageIdx]);
        }
        return null;
    }

    public void OnEnterForeground()
    {
        uint tmpVar = this.GetFacebookLoginPageStatus();
        // When the status is not 1 while dialog type 2 is current, the dialog type is cleared to
        // -1 and a running login flow gets PrepareStep(-1). Either way, the status is left at 0
        // when the method returns.
        if ((tmpVar != 1) && (App.Instance().m_CurrGServeDialogType == 2))
        {
            this.SetFacebookLoginPageStatus(2);
            App.Instance().m_CurrGServeDialogType = -1;
            if (CNGSLoginFlow.GetInstance().IsRunning())
            {
                CNGSLoginFlow.GetInstance().PrepareStep(-1);
            }
        }
        this.SetFacebookLoginPageStatus(0);
        GServeStates eGserveStatus = App.GServeHandler().m_status;
    }

    public int GetLocalCash()
    {
        return this.m_localCash;
    }

    public int GetLocalCredits()
    {
        return this.m_localCredits;
    }

    public int GetLocalXp()
    {
        return this.m_localXp;
    }

    public int GetServerCash()
    {
        return this.m_serverCash;
    }

    public int GetServerCredits()
    {
        return this.m_serverCredits;
    }

    public int GetServerXp()
    {
        return this.m_serverXp;
    }
}
