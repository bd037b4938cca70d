/*
 * Loads offers for the local user from a game-offers service and runs invites, featured-game
 * selections and incentive rewards against them as a singleton state machine held in m_state.
 * Initialization fetches the offer list, then walks the offers in order, paging each invite
 * offer's previously invited friends per social network in chunks of 1000, and finishes in READY
 * by calling HandleInitializeZenmetorOffers. Invites and featured-game selections go through their
 * delegates in BUSY and come back through finishedExecuting. A select request follows, then a
 * purchase request where an incentive applies, before the registered handler is notified.
 * Unconsumed incentives are fetched, queued by index and reported as rewarded through separate
 * requests. Every request is built by sendRequest, and replies come back to the handleResponse_
 * methods through functors bound to this instance.
 */
using System;
using com.zenmetor.shared;

/// <summary>
/// Holds the loaded offers, the selected offer index and the unconsumed incentives. Callers reach
/// it through GetInstance, register a notification handler, then call initializeZenmetorOffers.
/// Most actions then require STATE_READY, and each asynchronous step moves m_state forward until a
/// response handler puts it back to READY.
/// </summary>
public class COfferManager : CSingleton
{
	/// <summary>
	/// Typed as the base class, so GetInstance casts it back on each call.
	/// </summary>
	static CSingleton mInstance = null;
	/// <summary>
	/// Key derived from the class name and passed to the base constructor, which ties this instance
	/// to that id.
	/// </summary>
	static uint ClassId_COfferManager = (uint)new CStringToKey("COfferManager");
	/// <summary>
	/// Creates the instance on the first call and returns that same object afterwards; nothing in
	/// this class clears mInstance.
	/// </summary>
	public static COfferManager GetInstance()
	{
		if(mInstance == null)
		{
			mInstance = new COfferManager();
		}
		return (COfferManager)mInstance;
	}
	
	/// <summary>
	/// Size of one page of previously invited friends. A request starting at friend 0 asks for
	/// indices 0 to 1000, the next for 1000 to 2000, and so on. A network returning at least this
	/// many ids is treated as having more to fetch.
	/// </summary>
	public const int PREVIOUSLY_INVITED_FRIENDS_LIST_CHUNK_SIZE=1000;
	/// <summary>
	/// Only reported to callers through getQueuedInvitationsLimit; the delegate's queue is not
	/// checked against it here.
	/// </summary>
	public const int MAX_QUEUED_INVITATIONS=100;
	
	/// <summary>
	/// Shared "not found" value: findOfferIndex, the incentive-index helpers and the offer/friend
	/// index pair in extractInvitedFriendsFromResponse all use -1.
	/// </summary>
	public const int INVALID = -1;
	
	//manager states
	const int STATE_IDLE = 0;
	/// <summary>
	/// IDLE until offers are loaded, FETCHING_* while initialization or incentive requests are in
	/// flight, BUSY while a delegate executes, SELECTED_OFFER and SET_PURCHASED_OFFER while those
	/// requests are pending. canProceed accepts only READY.
	/// </summary>
	const int STATE_FETCHING_OFFERS = 1;
	const int STATE_FETCHING_DETAILS_FOR_OFFERS = 2;
	const int STATE_READY = 3;
	const int STATE_BUSY = 4;
	const int STATE_SELECTED_OFFER = 5;
	const int STATE_SET_PURCHASED_OFFER = 6;
	const int STATE_FETCHING_INCENTIVES = 7;
	
	//error codes
	const int ERROR_NO_ERROR = 0;
	/// <summary>
	/// Returned by the action methods and passed to handler callbacks. On success HandleSendInvite
	/// receives the number of successful invitations in the same argument, so a count can equal one
	/// of these codes.
	/// </summary>
	const int ERROR_INVALID_STATE = 1;
	const int ERROR_INVALID_METHOD_CALL = 2;
	const int ERROR_BUSY = 3;
	const int ERROR_OFFER_INDEX_NOT_SET = 4;
	const int ERROR_INVALID_INVITE_MESSAGE = 5;
	const int ERROR_INVALID_ACCOUNT = 11;
	
	//offer types
	const int OFFER_TYPE_INVITE = 1;
	const int OFFER_TYPE_FEATURED_GAME = 2;
	
	//offer categories
	const int CATEGORY_INVITE = 1;
	const int CATEGORY_INSTALL = 2;
	const int CATEGORY_FEATURED_GAME = 3;
	
	//delegate types and states
	const int DELEGATE_TYPE_INVITE = 1;
	const int DELEGATE_TYPE_FEATURED_GAME = 2;
	const int DELEGATE_STATE_EXECUTE_COMPLETED = 1;
	
	/// <summary>
	/// Social network types are the numbers 0 to 6; friend replies with a type of 7 or above are
	/// ignored.
	/// </summary>
	const int NUM_SOCIAL_NETWORKS = 7;
	
	//service types
	const int TYPE_GET_OFFERS_GAME = 0;
	const int TYPE_SET_SELECTED = 1;
	const int TYPE_SET_PURCHASED = 2;
	const int TYPE_SET_REWARDED = 3;
	const int TYPE_GET_INCENTIVES = 4;
	const int TYPE_GET_ALL_OFFER_NETWORKS = 5;
	const int TYPE_GET_OFFER_NETWORK_GAME = 6;
	const int TYPE_GET_INVITEES = 7;
	
	/// <summary>
	/// Starts IDLE with offer index 0, so the getters read the first offer once any offers are
	/// loaded, even if none was selected.
	/// </summary>
	public COfferManager() : base(ClassId_COfferManager)
	{
		m_pNotificationHandler = null;
		m_initialized = false;
		m_state = STATE_IDLE;
		m_offerIndex = 0;        
		m_inviteDelegate = new InviteDelegate();
		m_featuredGameDelegate = new FeaturedGameDelegate();
	}

	//Action API
	public void registerNotificationHandler(CNotificationHandler pNotificationHandler)
	{
		// handleResponse_getIncentive is the only place that checks this for null. Every other
		// notification calls it directly, so a handler must be registered before any request is
		// started.
		m_pNotificationHandler = pNotificationHandler;
	}
	
	/// <summary>
	/// Reports an install purchase for the local player on network snType, sending that network's
	/// player id and the install category but no offer item id.
	/// </summary>
	public void setPurchasedOfferInstall(int snType)
	{
		// The player id comes from the social interface of the given network type.
		CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(snType);
		CStrWChar snID = socialInterface.getPlayerID();
		COfferDataSetPurchased offerDataPurchased = new COfferDataSetPurchasedInstall();
		((COfferDataSetPurchasedInstall)offerDataPurchased).snType = snType;
		((COfferDataSetPurchasedInstall)offerDataPurchased).snID = snID;
		offerDataPurchased.offerCategoryId = CATEGORY_INSTALL;
		// The reply reaches handleResponse_purchase, which puts the state to READY whatever it
		// was. CATEGORY_INSTALL matches none of its cases, so the handler is not notified.
		setPurchasedOffer(offerDataPurchased, new CNGSServerRequestCompleteFunctor<COfferManager>
			                            	(this,
			 	                            new CNGSServerRequestCompleteFunctor<COfferManager>.Handler(handleResponse_purchase)));
	}
	
	/// <summary>
	/// This restarts the detail walk at offer 0 and reuses the initialisation path, so
	/// HandleInitializeZenmetorOffers fires again when it ends. Networks already populated are not
	/// requested again, so only newly authenticated networks are fetched. This only runs from
	/// READY; otherwise INVALID is returned without any notification.
	/// </summary>
	public int refreshPreviouslyInvitedFriends()
	{	//This function is used to de an auto refresh of the invitiees list when Gifting To Friends screen is up
		if (m_state == STATE_READY)
		{
			// With no offers loaded, getDetailsForOffer(0) ends at once and reports success before
			// this returns.
			getDetailsForOffer(0);	//fetch only for invite offers (featured game offers filtered
									//out by getPreviouslyInvitedFriendsListForOffer
			return 0;	//0 = success so that we dont do a pop huge error alert callback for this action
		}
		else
		{
			return INVALID;	//HANDLING UNCONDITIONAL REFRESH, NO ERROR MESSAGE NEEDED
		}
	}

	public void handlePostMessage(bool success)
	{
		// Forwards the result of posting the invite message to the invite delegate.
		m_inviteDelegate.handlePostMessage(success);
	}
	
	/******************************
	 * GETTERS
	 ******************************/
    public bool isInitialized()
    {
    	return m_initialized;
    }
    
    public bool isBusy()
    {
		// Any non-zero code counts as busy, including ERROR_INVALID_STATE while IDLE, so this is
		// true before initialization.
		if(canProceed()!=0)
			return true;
		return false;
    }
	
	/*
	* Action API
	*/
	public bool resetOffers()
	{
        // Clears the offer list and drops back to IDLE, so canProceed refuses actions until
        // initialization runs again. m_offerIndex and the invite delegate's selected offer are
        // left as they were.
        m_offers.RemoveAllElements();
        m_state = STATE_IDLE;
		m_initialized = false;
		return true;
	}
	
	/// <summary>
	/// Looks the offer up by its server item id. An unknown id returns false and keeps the current
	/// selection.
	/// </summary>
	public bool setOfferId(int offerId)
	{
		bool success = false;
		//find offer index with id
		int offerIndex = findOfferIndex(offerId);
		if(offerIndex!=INVALID)
		{
			m_offerIndex = offerIndex;
			CDataOffer offer = (CDataOffer)m_offers.Get(m_offerIndex);
			// Only invite offers are handed to the invite delegate. Choosing a featured-game offer
			// leaves the delegate's previously selected invite offer in place.
			switch(offer.offerType)
			{
				case OFFER_TYPE_INVITE:
					m_inviteDelegate.m_selectedOffer = (CInviteOffer)offer;
					break;
				case OFFER_TYPE_FEATURED_GAME:
					break;
			}
			success = true;
		}
		return success;
	}
	
	public bool setOfferIndex(int offerIndex)
	{
		bool success = false;
		// Accepts indices 0 to Size()-1; with three offers, index 3 returns false and changes
		// nothing.
		if(offerIndex>=0 && offerIndex < m_offers.Size())
		{
			m_offerIndex = offerIndex;
			CDataOffer offer = (CDataOffer)m_offers.Get(m_offerIndex);
			switch(offer.offerType)
			{
				case OFFER_TYPE_INVITE:
					m_inviteDelegate.m_selectedOffer = (CInviteOffer)offer;
					break;
				case OFFER_TYPE_FEATURED_GAME:
					break;
			}
			success = true;
		}
		return success;
	}
	
	public void initializeZenmetorOffers()
	{
		// Only m_initialized is checked, so a call made while the offer list is still being
		// fetched sends another offers request.
		if(!m_initialized)
		{
			//get local user
			CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
			//check to see if user is authenticated
			if(localUser.isValid())
			{
				//retrieve offers which are not dependent on the invited network's friend list.
				getOffersForGame();	//async
			}
			else
			{
				// An unauthenticated local user is reported as ERROR_INVALID_METHOD_CALL (2), not
				// as an account error.
				m_pNotificationHandler.HandleInitializeZenmetorOffers(false, ERROR_INVALID_METHOD_CALL);
			}
		}
		else
		{
			// Once initialized, the login flow is told of success directly instead of the
			// notification handler being called.
			CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "HandleInitializeZenmetorOffers");
		}
	}
	
	/// <summary>
	/// Runs only when the selected offer is a featured game; it moves to BUSY and returns the
	/// delegate's result. Any other offer type returns ERROR_NO_ERROR with nothing done. canProceed
	/// is not consulted here.
	/// </summary>
	public int featuredGameSelected()
	{
		CDataOffer offer = (CDataOffer)m_offers.Get(m_offerIndex);
		if(offer.offerType == OFFER_TYPE_FEATURED_GAME)
		{
			m_state = STATE_BUSY;
			return m_featuredGameDelegate.execute();
		}

		return ERROR_NO_ERROR;
	}	
	
	public bool isPotentialInvitee(int snType, CStrWChar snID)
	{
		// Both checks run against the selected invite offer and the local friend list; either one
		// being true rules the friend out.
		bool previouslyInvited = wasPreviouslyInvited(snType, snID);
		bool alreadyPlaying = isAlreadyPlayingGame(snType, snID);
		
		return !previouslyInvited && !alreadyPlaying;
	}
    
    public bool wasPreviouslyInvited(int snType, CStrWChar snID)
    {
    	// Reads the invite offer chosen through setOfferId or setOfferIndex, so an invite offer
    	// must be selected first.
    	return m_inviteDelegate.m_selectedOffer.wasPreviouslyInvited(snType, snID);
    }
	
	public bool isAlreadyPlayingGame(int snType, CStrWChar snID)
    {
    	//get local users friend list
    	CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
    	CNGSRemoteUserList friendList = localUser.getFriendList();
    	// Being in the local user's friend list for that network counts as already playing.
    	CNGSRemoteUser remoteUser=friendList.findRemoteUserBySNID(snType, snID);
		if(remoteUser != null)
		{
			return true;
		}
    	return false;
    }
	
	/*
	* INVITE SPECIFIC API
	*/

	public int sendInvite(int snType, CStrWChar snID, CStrWChar message, bool forceInvite, CStrWChar pLink=null, CStrWChar pLinkDescription=null, CStrWChar pImageUrl=null)
	{
    	// Short form: link name, link caption and privacy string are passed as null.
    	return sendInvite(snType, snID, message, forceInvite, pLink, null, null, pLinkDescription, pImageUrl, null);
    }
	
	public int sendInvite(int snType, CStrWChar snID, CStrWChar message, bool forceInvite, CStrWChar pLink, CStrWChar pLinkName, CStrWChar pLinkCaption, CStrWChar pLinkDescription, CStrWChar pImageUrl, CStrWChar pPrivacyStr)
	{
		// The invite is queued first; the queue is sent only when queueing succeeded, and the
		// queueing result is what the caller gets back, not the send result.
		int queueResult = queueInvite(snType, snID, forceInvite);
		if(queueResult == ERROR_NO_ERROR)
		{
			sendQueuedInvitations(message, pLink, pLinkName, pLinkCaption, pLinkDescription, pImageUrl, pPrivacyStr);
		}
		
		return queueResult;
	}
	
	public int queueInvite(int snType, CStrWChar snID, bool forceInvite)
    {
		// The delegate is reached only when canProceed returns ERROR_NO_ERROR, that is, in READY
		// with an offer index set.
		int canProceedResult = canProceed();
		if(canProceedResult == ERROR_NO_ERROR)
		{
			canProceedResult = m_inviteDelegate.queueInvite(snType, snID, forceInvite);
		}
		return canProceedResult;
    }
	
	public int unqueueInvite(int snType, CStrWChar snID)
	{
		// Same READY gate as queueInvite before the delegate removes the entry.
		int canProceedResult = canProceed();
		if(canProceedResult == ERROR_NO_ERROR)
		{
			canProceedResult = m_inviteDelegate.unqueueInvite(snType, snID);
		}
		return canProceedResult;
	}
	
	public int sendQueuedInvitations(CStrWChar message, CStrWChar pLink=null, CStrWChar pLinkDescription=null, CStrWChar pImageUrl=null)
	{
		// Short form: link name, link caption and privacy string are passed as null.
		return sendQueuedInvitations(message, pLink, null, null, pLinkDescription, pImageUrl, null);
	}
	
	public int sendQueuedInvitations(CStrWChar message, CStrWChar pLink, CStrWChar pLinkName, CStrWChar pLinkCaption, CStrWChar pLinkDescription, CStrWChar pImageUrl, CStrWChar pPrivacyStr)
	{
		int canProceedResult = canProceed();
		if(canProceedResult == ERROR_NO_ERROR)
		{
			// A null message is refused with ERROR_INVALID_INVITE_MESSAGE and the state stays
			// READY.
			if(message != null)
			{
				// BUSY is set before the delegate runs so finishedExecuting will act on the
				// delegate's result; it ignores calls in any other state.
				m_state = STATE_BUSY;
				m_inviteDelegate.setInviteParams(message, pLink, pLinkName, pLinkCaption, pLinkDescription, pImageUrl, pPrivacyStr);
				canProceedResult = m_inviteDelegate.execute();
			}
			else
			{
				canProceedResult = ERROR_INVALID_INVITE_MESSAGE;
			}
		}
		return canProceedResult;
	}
    
    public bool getUnconsumedIncentives()
	{
		// Fetching incentives is allowed only from READY. Any other state, or an invalid user, is
		// answered at once with HandleIncentive(false, 0).
		if(m_state == STATE_READY)
		{
		    //get local user
			CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
			//check to see if user is authenticated
			if(localUser.isValid())
			{
                // While the request is pending the state is FETCHING_INCENTIVES, so a second call
                // is refused until handleResponse_getIncentive restores READY.
                m_state = STATE_FETCHING_INCENTIVES;
                //Setup up Json for this method
                COfferDataGetIncentives dataGetIncentive = new COfferDataGetIncentives();
                getIncentive(dataGetIncentive, new CNGSServerRequestCompleteFunctor<COfferManager>
					                            	(this,
					 	                            new CNGSServerRequestCompleteFunctor<COfferManager>.Handler(handleResponse_getIncentive)));
                return true;
			}
            else
            {
               m_pNotificationHandler.HandleIncentive(false, 0);
			   return false;
            }
		}
		else
		{
            m_pNotificationHandler.HandleIncentive(false, 0);
		}
		return false;
	}
   
	
	/*
	* GETTERS
	*/
	
	public int getOffersCount()
	{
		// Counts every parsed offer, both invite and featured-game offers.
		return m_offers.Size();
	}
	
	public CStrWChar getShortDescriptionOfOffer()
	{
		int i = m_offerIndex;
		// The getters below check only the upper bound. With no offers loaded, for example after
		// resetOffers, they return null or 0 instead of reading an offer.
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			return offer.shortDescription;
		}
		return null;
	}
	
	public CStrWChar getLongDescriptionOfOffer()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			return offer.longDescription;
		}
		return null;
	}
	
	public int getNumIncentivesInOffer()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			// Counts every incentive of the offer, whatever its kind.
			return offer.incentives.Size();
		}
		return 0;
	}
	
	public bool offerHasFriendInviteIncentive()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			// The offer returns the index of the matching incentive or a negative value, so any
			// index of 0 or more means it has one.
			if(offer.hasFriendInviteIncentive() >= 0)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool offerHasFriendInstallIncentive()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			if(offer.hasFriendInstallIncentive() >= 0)
			{
				return true;
			}
		}
		return false;
	}
	
	public int getFriendInviteIncentiveQuantityForOffer()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			//retrieve the friend invite incentive index
			int friendInviteIncentiveIndex = hasFriendInviteIncentive(i);
			//verify index is not out of bounds
			if(friendInviteIncentiveIndex >= 0 && friendInviteIncentiveIndex < offer.incentives.Size())
			{
				CDataIncentive incentive = (CDataIncentive)offer.incentives.Get(friendInviteIncentiveIndex);
				return incentive.quantity;
			}
		}
		return 0;
	}
	
	public CStrWChar getFriendInviteIncentiveUnitForOffer()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			//retrieve the friend invite incentive index
			int friendInviteIncentiveIndex = hasFriendInviteIncentive(i);
			//verify index is not out of bounds
			if(friendInviteIncentiveIndex >= 0 && friendInviteIncentiveIndex < offer.incentives.Size())
			{
				CDataIncentive incentive = (CDataIncentive)offer.incentives.Get(friendInviteIncentiveIndex);
				return incentive.unitOfMeasurement;
			}
		}
		return null;
	}
	
	public int getFriendInstallIncentiveQuantityForOffer()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			//retrieve the friend install incentive index
			int friendInstallIncentiveIndex = hasFriendInstallIncentive(i);
			//verify index is not out of bounds
			if(friendInstallIncentiveIndex >= 0 && friendInstallIncentiveIndex < offer.incentives.Size())
			{
				CDataIncentive incentive = (CDataIncentive)offer.incentives.Get(friendInstallIncentiveIndex);
				return incentive.quantity;
			}
		}
		return 0;
	}
	
	public CStrWChar getFriendInstallIncentiveUnitForOffer()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			//retrieve the friend install incentive index
			int friendInstallIncentiveIndex = hasFriendInstallIncentive(i);
			//verify index is not out of bounds
			if(friendInstallIncentiveIndex >= 0 && friendInstallIncentiveIndex < offer.incentives.Size())
			{
				CDataIncentive incentive = (CDataIncentive)offer.incentives.Get(friendInstallIncentiveIndex);
				return incentive.unitOfMeasurement;
			}
		}
		return null;
	}
	
	public int getSelectedOfferType()
	{
		// Returns 0, which is neither offer type, when no offer exists at the current index.
		if(m_offerIndex < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(m_offerIndex);
			return offer.offerType;
		}
		return 0;
	}
	
	public CStrWChar getDeepLink()
	{
		int i = m_offerIndex;
		if(i < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(i);
			return offer.deepLink;
		}
		return null;
	}
	
	/// <summary>
	/// On a featured-game offer the image bytes go out through the ref argument and the length is
	/// returned; any other offer gives null and 0.
	/// </summary>
	public int getFeaturedInstallImage(ref byte[] image)
	{
		CDataOffer offer = (CDataOffer)m_offers.Get(m_offerIndex);
		if(offer.offerType == OFFER_TYPE_FEATURED_GAME)
		{
			image = ((CFeaturedInstallOffer)offer).getImage();
			return ((CFeaturedInstallOffer)offer).getLength();
		}
		else
		{
			image = null;
			return 0;
		}
	}
	
	public int getQueuedInvitationsLimit()
	{
		return MAX_QUEUED_INVITATIONS;
	}
    
    public int getUnconsumedIncentivesCount()
    {
        // Holds the incentives from the last successful incentives reply; the index getters below
        // index it directly with no range check.
        return m_uncomsumedIncentives.Size();
    }
    
    public int getUnconsumedIncentiveQuantity(int index)
    {
        return m_uncomsumedIncentives[index].quantity;
    }
    
    public CStrWChar getUnconsumedIncentiveUnit(int index)
    {
        return m_uncomsumedIncentives[index].unitOfMeasurement;
    }
    
    public CStrWChar getUnconsumedIncentiveOfferedGameName(int index)
    {
        return m_uncomsumedIncentives[index].offeredGameName;
    }
    
    public int getUnconsumedIncentiveOfferCategoryId(int index)
    {
        return m_uncomsumedIncentives[index].offerCategoryId;
    }
    
    public CStrWChar getUnconsumedIncentiveFriendIdentifier(int index)
    {
        return m_uncomsumedIncentives[index].invitedFriendIdentifier;
    }
    
    public bool queueUnconsumedIncentiveRewarded(int index)
    {
        bool ret = false;
        // Queues the reward id of incentive index for the next rewarded report. With three
        // incentives, index 2 is queued and index 3 returns false.
        if(m_uncomsumedIncentives.Size() > 0)
        {
            if (index < m_uncomsumedIncentives.Size())
            {
                // The stored int id is cast to uint for the request data.
                m_offerDataSetRewarded.userGameRewardIds.Add((uint)m_uncomsumedIncentives[index].gameRewardedId);
                ret = true;
            }
        }
        return ret;
    }
    
    public void allUnconsumedIncentivesRewarded()
    {
        // Sends only when at least one id is queued. The ids stay queued after sending and are
        // cleared only by resetUnconsumedIncentives, which runs on the next successful incentives
        // reply or on Dispose.
        if(m_offerDataSetRewarded.userGameRewardIds.Size() > 0)
        {
            setRewardedOffer(m_offerDataSetRewarded);
        }
    }
    
    public void setTemporaryGameId(uint gameId)
    {
        // Stores the id as an int; values above int.MaxValue wrap to negative numbers.
        m_tempGameId = (int)gameId;
    }
    
	/*
	 * HELPERS
	 */
	
	/*
	 * the offer id is globally stored and is not relative to length of offer array
	 */
	int findOfferIndex(int offerId)
	{
		// Linear scan that returns the first match. Offers parsed without an offerItemId all get
		// id 0, so asking for 0 finds the first of them.
		for(int i = 0; i < m_offers.Size(); ++i)
		{
			if(m_offers[i].offerItemId == offerId)
			{
				return i;
			}
		}
		return INVALID;
	}
	
	int hasFriendInviteIncentive(int offerIndex)
	{
		// Returns the offer's own incentive index, or -1 when offerIndex is past the end of the
		// list.
		if(offerIndex < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(offerIndex);
			return offer.hasFriendInviteIncentive();
		}
		return -1;
	}

	int hasFriendInstallIncentive(int offerIndex)
	{
		if(offerIndex < m_offers.Size())
		{
			CDataOffer offer = (CDataOffer)m_offers.Get(offerIndex);
			return offer.hasFriendInstallIncentive();
		}
		return -1;
	}
	
	/// <summary>
	/// One step of the initialization walk. Each invite offer starts a paged friend fetch whose
	/// reply handler calls back here with the next index. Featured-game offers move on at once.
	/// Walking past the last offer marks the manager READY and initialized and reports success.
	/// </summary>
	void getDetailsForOffer(int offerIndex)
	{
		if(offerIndex < m_offers.Size())
		{
			// The state shows that the walk is in progress until the final step sets READY.
			m_state = STATE_FETCHING_DETAILS_FOR_OFFERS;
			CDataOffer offer = (CDataOffer)m_offers.Get(offerIndex);
			if(offer.offerType == OFFER_TYPE_INVITE)
			{
				// Paging for this offer begins at friend 0; handleResponse_invitedFriends
				// continues it.
				getPreviouslyInvitedFriendsForOffer(offerIndex, 0);
			}
			else if(offer.offerType == OFFER_TYPE_FEATURED_GAME)
			{
				getListOfFeaturedGamesForOffer(offerIndex);
			}
		}
		else
		{
			m_state = STATE_READY;
			m_initialized = true;
			// Marks the invite delegate as completed so it starts idle once offers are ready.
			m_inviteDelegate.m_state = DELEGATE_STATE_EXECUTE_COMPLETED;
			m_pNotificationHandler.HandleInitializeZenmetorOffers(true, ERROR_NO_ERROR);
		}
	}
	
	void getPreviouslyInvitedFriendsForOffer(int offerIndex, int nextFriendIndex)
	{
		// Builds one page request for this offer. With nextFriendIndex 1000 the range sent is 1000
		// to 2000.
		CInviteOffer offer = (CInviteOffer)m_offers.Get(offerIndex);
		COfferDataSetInvitedFriends offerDataSetInvitedFriends = new COfferDataSetInvitedFriends();
		offerDataSetInvitedFriends.offerItemId = offer.offerItemId;
		offerDataSetInvitedFriends.friendEndIndex = nextFriendIndex+PREVIOUSLY_INVITED_FRIENDS_LIST_CHUNK_SIZE;
		offerDataSetInvitedFriends.friendStartIndex = nextFriendIndex;
		CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
		//populate the ids to fetch
		for(int i = 0; i < NUM_SOCIAL_NETWORKS; ++i)
		{
			bool invitedFriendsPopulated = offer.isPreviouslyInvitedFriendsListPopulated(i);
			//be sure to grab the friends from user is authenticated with a particular SN if we haven't already
			//done so previously for this offer
			if(localUser.isAuthenticated(i) && !invitedFriendsPopulated)
			{
				offerDataSetInvitedFriends.snTypes.Add(i);
			}
		}
		
		// The reply goes to handleResponse_invitedFriends, which either requests the next page or
		// moves to the next offer.
		getInvitedFriendsForGame(offerDataSetInvitedFriends, new CNGSServerRequestCompleteFunctor<COfferManager>
			                            	(this,
			 	                            new CNGSServerRequestCompleteFunctor<COfferManager>.Handler(handleResponse_invitedFriends)));
	}
	
	void getListOfFeaturedGamesForOffer(int offerIndex)
	{
		// Featured games need no extra details here, so the walk moves straight to the next offer.
		getDetailsForOffer(offerIndex+1);
	}
	
	void getOffersForGame()
	{
		// Set before the request so canProceed reports busy until handleResponse_offers finishes
		// the walk.
		m_state = STATE_FETCHING_OFFERS;
		COfferDataGetOffers dataGetOffers = new COfferDataGetOffers();
		getOffersForGame(dataGetOffers, new CNGSServerRequestCompleteFunctor<COfferManager>
			                            	(this,
			 	                            new CNGSServerRequestCompleteFunctor<COfferManager>.Handler(handleResponse_offers)));
	}
	
	bool selectOffer(int offerIndex)
	{
		// The state stays SELECTED_OFFER until handleResponse_select either finishes or starts a
		// purchase request.
		m_state = STATE_SELECTED_OFFER;
		CDataOffer offer = (CDataOffer)m_offers.Get(offerIndex);
		switch(offer.offerType)
		{
			case OFFER_TYPE_INVITE:
			{
				// The delegate's own set-selected data object is reused and overwritten for each
				// selection.
				m_inviteDelegate.m_offerDataSetSelected.offerItemId = offer.offerItemId;
				m_inviteDelegate.m_offerDataSetSelected.sourceGameId = offer.sourceGameId;
				m_inviteDelegate.m_offerDataSetSelected.offerType = OFFER_TYPE_INVITE;
				setSelectedOffer(m_inviteDelegate.m_offerDataSetSelected, new CNGSServerRequestCompleteFunctor<COfferManager>
			                            	(this,
			 	                            new CNGSServerRequestCompleteFunctor<COfferManager>.Handler(handleResponse_select)));
			}	break;
			case OFFER_TYPE_FEATURED_GAME:
			{
				m_featuredGameDelegate.m_offerDataSetSelected.offerItemId = offer.offerItemId;
				m_featuredGameDelegate.m_offerDataSetSelected.sourceGameId = offer.sourceGameId;
				m_featuredGameDelegate.m_offerDataSetSelected.offerType = OFFER_TYPE_FEATURED_GAME;
				setSelectedOffer(m_featuredGameDelegate.m_offerDataSetSelected, new CNGSServerRequestCompleteFunctor<COfferManager>
			                            	(this,
			 	                            new CNGSServerRequestCompleteFunctor<COfferManager>.Handler(handleResponse_select)));
			}	break;
		}
		// Returns true whatever the offer type; a type matching neither case sends nothing.
		return true;
	}
	
	void setPurchasedOffer(int offerCategoryId, int offerItemId)
	{
		// Only CATEGORY_INSTALL gets the install subtype; invite and featured-game purchases use
		// the base data with category and item id.
		m_state = STATE_SET_PURCHASED_OFFER;
		COfferDataSetPurchased offerDataSetPurchased;
		switch(offerCategoryId)
		{
		case CATEGORY_INSTALL:
			offerDataSetPurchased = new COfferDataSetPurchasedInstall();
			break;
		default:
			offerDataSetPurchased = new COfferDataSetPurchased();
			break;
		}
		offerDataSetPurchased.offerCategoryId = offerCategoryId;
		offerDataSetPurchased.offerItemId = offerItemId;
		setPurchasedOffer(offerDataSetPurchased, new CNGSServerRequestCompleteFunctor<COfferManager>
			                            	(this,
			 	                            new CNGSServerRequestCompleteFunctor<COfferManager>.Handler(handleResponse_purchase)));
	}
    
    void resetUnconsumedIncentives()
    {
        // Also drops the queued reward ids, since they refer to incentives of the list being
        // cleared.
        m_uncomsumedIncentives.RemoveAllElements();
        
        m_offerDataSetRewarded.userGameRewardIds.RemoveAllElements();
    }
    
	/// <summary>
	/// Checks in order: IDLE gives ERROR_INVALID_STATE (1), any state other than READY gives
	/// ERROR_BUSY (3), and an index equal to INVALID gives ERROR_OFFER_INDEX_NOT_SET (4). Otherwise
	/// it returns 0.
	/// </summary>
	int canProceed()
	{
		int err = ERROR_NO_ERROR;
		if(m_state == STATE_IDLE)
		{
			err = ERROR_INVALID_STATE;
		}
		else if(m_state != STATE_READY)
		{
			err = ERROR_BUSY;
		}
		else if(m_offerIndex == INVALID)
		{
			err = ERROR_OFFER_INDEX_NOT_SET;
		}
		
		return err;	
	}
	
	/*
	 * RESPONSE HANDLERS
	 */
	void handleResponse_offers(CObjectMap pReturnObject, CNGSServerRequestFunctor pFunctor)
	{
		CStrWChar failed = new CStrWChar("failed");
		// The header check runs first; offers are extracted only from a reply whose header is OK.
		bool success = CNGSHeader.checkResponseOk(pReturnObject, ref failed);
		if(success)
		{
			// A reply whose content success flag is false counts as a failure even when the header
			// passed.
			success = extractOffersFromResponse(pReturnObject);
		}
		if(!success)
		{
			// Failure is reported once and the walk does not start, so the state stays
			// FETCHING_OFFERS and m_initialized stays false.
			m_pNotificationHandler.HandleInitializeZenmetorOffers(success, ERROR_INVALID_ACCOUNT);
			return;
		}
		
		// The details walk starts at the first offer; its last step reports the outcome of
		// initialization.
		getDetailsForOffer(0);
	}
	
	void handleResponse_select(CObjectMap pReturnObject, CNGSServerRequestFunctor pFunctor)
	{
		// A fresh COffer takes the type, item id and category from the reply.
		COffer offer = new COffer();
		bool success = parseResponse(pReturnObject, offer);
		if(!success)
		{
			// When the reply failed, the offer type falls back to the selected offer's so the
			// right handler hears of the failure.
			offer.offerType = getSelectedOfferType();
		}
		switch(offer.offerType)
		{
			case OFFER_TYPE_INVITE:
			{
				if(success)
				{
					// An invite offer with an invite incentive needs a purchase request before the
					// sender is notified. Without one, the invitation count is reported now.
					if(hasFriendInviteIncentive(m_offerIndex) != INVALID)
					{
						// The item id comes from the reply, not from the locally selected offer.
						setPurchasedOffer(CATEGORY_INVITE, offer.offerItemId);
					}
					else
					{
						m_state = STATE_READY;
						// Success passes the count stored in finishedExecuting as the second
						// argument.
						m_pNotificationHandler.HandleSendInvite(success, m_numSuccesfullInvitations);
                    }
				}
				else
				{
					m_state = STATE_READY;
					m_pNotificationHandler.HandleSendInvite(success, ERROR_INVALID_ACCOUNT);
				}
			}	break;
			case OFFER_TYPE_FEATURED_GAME:
			{
				if(success)
				{
					// Featured-game selections always go on to a purchase request when the select
					// succeeded; handleResponse_purchase sends the notification.
					setPurchasedOffer(CATEGORY_FEATURED_GAME, offer.offerItemId);
				}
				else
				{
					m_state = STATE_READY;
					m_pNotificationHandler.HandleFeaturedGameSelected(success, ERROR_INVALID_ACCOUNT);
				}
			}	break;
		}
	}
    
    void handleResponse_purchase(CObjectMap pReturnObject, CNGSServerRequestFunctor pFunctor)
    {
        // READY is restored before parsing, so even a category with no case below ends the action.
        m_state = STATE_READY;

        int errorCode;
        
        COffer offer = new COffer();
        bool success = parseResponse(pReturnObject, offer);
        
        // The category comes from the reply; when the reply failed or had none, the COffer default
        // is used and no case may match.
        switch(offer.offerCategoryId)
		{
			case CATEGORY_INVITE:
			{   
                if(success)
                {
                    // On success the invite handler gets the invitation count, as in
                    // handleResponse_select.
                    errorCode = m_numSuccesfullInvitations;
                }
                else
                {
                    errorCode = ERROR_INVALID_ACCOUNT;
                }
                
                m_state = STATE_READY;
                m_pNotificationHandler.HandleSendInvite(success, errorCode);
                
                break;
            }
            case CATEGORY_FEATURED_GAME:
            {
                if(success)
                {
                    errorCode = ERROR_NO_ERROR;
                }
                else
                {
                    errorCode = ERROR_INVALID_ACCOUNT;
                }
                
                m_state = STATE_READY;
                m_pNotificationHandler.HandleFeaturedGameSelected(success, errorCode);
                break;
            }
        }
    }
	
	void handleResponse_invitedFriends(CObjectMap pReturnObject, CNGSServerRequestFunctor pFunctor)
	{
		CStrWChar failed = new CStrWChar("failed");
		bool success = CNGSHeader.checkResponseOk(pReturnObject, ref failed);
		if(success)
		{
			// Filled in as [offer index, next friend index]; both start as INVALID.
			int[] invitedFriendsInfo = new int[] {INVALID, INVALID};
			success = extractInvitedFriendsFromResponse(pReturnObject, invitedFriendsInfo);
			// A non-zero next index means some network returned a full page, so the same offer is
			// requested again from that index.
			if(success && invitedFriendsInfo[1]!=0)
			{
				//I.E. we have not fetched all friends the user has authenticated with
				getPreviouslyInvitedFriendsForOffer(invitedFriendsInfo[0], invitedFriendsInfo[1]);
			}
			else if(success)
			{
				// The offer's friends are complete, so the walk moves to the following offer.
				getDetailsForOffer(invitedFriendsInfo[0]+1);
			}
			else
			{
				// A failed parse, such as an unknown offer item id, ends the walk without reaching
				// READY.
				m_pNotificationHandler.HandleInitializeZenmetorOffers(success, ERROR_INVALID_ACCOUNT);
			}
			
		}
		else
		{
			//invalid login, session id is observed as expired, gluaccountid is unrecognized, gameid does not exist, etc
			m_pNotificationHandler.HandleInitializeZenmetorOffers(success, ERROR_INVALID_ACCOUNT);
		}
	}
    
    //parses result of call for incentives of game
    void handleResponse_getIncentive(CObjectMap pReturnObject, CNGSServerRequestFunctor pFunctor)
    {
        CStrWChar failed = new CStrWChar("failed");
        // Regardless of the outcome, the state returns to READY at the end so incentives can be
        // fetched again.
        bool success = CNGSHeader.checkResponseOk(pReturnObject, ref failed);
        
        if(success)
        {
            //Clear out unconsumed incentives
            resetUnconsumedIncentives();
            
            // The old list and queued reward ids are cleared first, so the list holds only this
            // reply's incentives.
            extractIncentivesFromResponse(pReturnObject, m_uncomsumedIncentives);
            
            // A success with an empty list is reported the same way as a failure, as
            // HandleIncentive(false, 0).
            if(m_pNotificationHandler != null && m_uncomsumedIncentives.Size() > 0)
            {
                m_pNotificationHandler.HandleIncentive(true, m_uncomsumedIncentives.Size());
            }
            else
            {
               if (m_pNotificationHandler != null)
               {
                  m_pNotificationHandler.HandleIncentive(false, 0);
               }
            }
        }
        else
        {
           if (m_pNotificationHandler != null)
           {
              m_pNotificationHandler.HandleIncentive(false, 0);
           }
        }
    
        //Set State back so we can feth incentives again
        m_state = STATE_READY;        
    }
    
    //does absolutly nothing, just serves as a stub for call back
    void handleResponse_setRewardedOffer(CObjectMap pReturnObject, CNGSServerRequestFunctor pFunctor)
    {
        // The result of the check is not passed on; the queued ids stay as they are either way.
        CStrWChar failed = new CStrWChar("failed");
        bool success = CNGSHeader.checkResponseOk(pReturnObject, ref failed);
    }

	
	/*
	 * SERVICES
	 */
    uint setRewardedOffer(COfferDataSetRewarded offerDataSetRewarded)
    {
        // Binds the rewarded report to handleResponse_setRewardedOffer, which only checks the
        // reply.
        return  setRewardedOffer(offerDataSetRewarded, new CNGSServerRequestCompleteFunctor<COfferManager>
            											(this,
														new CNGSServerRequestCompleteFunctor<COfferManager>.Handler(handleResponse_setRewardedOffer)));
    }
	uint setPurchasedOffer(COfferDataSetPurchased offerDataSetPurchased, CNGSServerRequestFunctor pFunctor)
	{
        // The service methods below only map a request type to sendRequest; the functor passed in
        // receives the reply.
        return  sendRequest(TYPE_SET_PURCHASED, offerDataSetPurchased, pFunctor);
	}
    uint getIncentive(COfferDataGetIncentives offerDataGetIncentive, CNGSServerRequestFunctor pFunctor)
	{
        return  sendRequest(TYPE_GET_INCENTIVES, offerDataGetIncentive, pFunctor);
	}
    uint setRewardedOffer(COfferDataSetRewarded offerDataSetRewarded, CNGSServerRequestFunctor pFunctor)
	{
        return  sendRequest(TYPE_SET_REWARDED, offerDataSetRewarded, pFunctor);
	}
	uint getInvitedFriendsForGame(COfferDataSetInvitedFriends offerDataSetInvitedFriends, CNGSServerRequestFunctor pFunctor)
	{
		return sendRequest(TYPE_GET_INVITEES, offerDataSetInvitedFriends, pFunctor);
	}
    uint setSelectedOffer(COfferDataSetSelected offerDataSetSelected, CNGSServerRequestFunctor pFunctor)
	{
		return sendRequest(TYPE_SET_SELECTED, offerDataSetSelected, pFunctor);
	}
	uint getAllOfferNetworks(COfferDataDefault offerDataGetAllOfferNetworks, CNGSServerRequestFunctor pFunctor)
	{
		return sendRequest(TYPE_GET_ALL_OFFER_NETWORKS, offerDataGetAllOfferNetworks, pFunctor);
	}
	uint getOfferNetworksForGame(COfferDataDefault offerDataGetOfferNetworksForGame, CNGSServerRequestFunctor pFunctor)
	{
		return sendRequest(TYPE_GET_OFFER_NETWORK_GAME, offerDataGetOfferNetworksForGame, pFunctor);
	}
	uint getOffersForGame(COfferDataGetOffers offerDataGetOffersForGame, CNGSServerRequestFunctor pFunctor)
	{
		return sendRequest(TYPE_GET_OFFERS_GAME, offerDataGetOffersForGame, pFunctor);
	}
	uint sendRequest(int serviceType, COfferDataBase data, CNGSServerRequestFunctor functor)
	{
        // Every request body is an object with a "header" entry from CNGSHeader and a "content"
        // entry from the request data's JSON.
        CNGSHeader header = new CNGSHeader();
		header.deviceCarrier = "winmobile";
		CObjectMapObject json = new CObjectMapObject();
		json.addEntry("header", header.createObjectRepresentation(true));
		json.addEntry("content", data.generateJSON());
		// The service type picks the URL for the request.
		CStrChar url = CNGSURLMgr.GetInstance().getGOfferURL((eGOfferServiceType)serviceType);
		CObjectMap body = new CObjectMap(json);
		// The constructed request is not kept here. Its message id is returned, and the functor
		// receives the reply.
		CNGSServerRequest request = new CNGSServerRequest(url.ToString(), body, functor, false, true);
		return request.MessageID();
	}

	/// <summary>
	/// Offers are appended to m_offers, which is cleared only by resetOffers. Offers with no
	/// featureType, or an unknown one, are skipped. Missing string fields become empty strings,
	/// except effectiveDate, which becomes "0". Missing numbers become 0.
	/// </summary>
	/// <summary>
	/// Reads the "incentives" array of the reply's content with the entry names an offer's incentives
	/// use (extractOffersFromResponse). A missing entry gets the same default as there.
	/// </summary>
	void extractIncentivesFromResponse(CObjectMap pResponseMessage, CVector<CDataIncentive> incentives)
	{
		// A null reply or missing content or "incentives" array yields no incentives and leaves
		// the list empty.
		CObjectMapObject content = (pResponseMessage != null) ? (CObjectMapObject)pResponseMessage.getDataAt("content") : null;
		CObjectMapArray array = (content != null) ? (CObjectMapArray)content.getEntry("incentives") : null;
		for (int j = 0; array != null && j < array.getLength(); ++j)
		{
			CObjectMapObject incentiveJson = (CObjectMapObject)array.getElementAt(j);
			// Entries that are not objects are skipped, not counted as errors.
			if (incentiveJson == null)
				continue;
			CObjectMapInt quantity = (CObjectMapInt)incentiveJson.getEntry("quantity");
			CObjectMapString unitOfMeasurement = (CObjectMapString)incentiveJson.getEntry("unitOfMeasurement");
			CObjectMapInt userGameRewardId = (CObjectMapInt)incentiveJson.getEntry("userGameRewardId");
			CObjectMapString offeredGameName = (CObjectMapString)incentiveJson.getEntry("offeredGameName");
			CObjectMapInt offerCategoryId = (CObjectMapInt)incentiveJson.getEntry("offerCategoryId");
			CObjectMapString offerCategoryName = (CObjectMapString)incentiveJson.getEntry("offerCategoryName");
			CDataIncentive incentive = new CDataIncentive();
			// Ints are narrowed from the map's integer type. Missing ints become 0 and missing
			// strings become empty strings.
			incentive.quantity = (quantity != null) ? (int)quantity.get() : 0;
			incentive.unitOfMeasurement = (unitOfMeasurement != null) ? unitOfMeasurement.get() : new CStrWChar("");
			incentive.gameRewardedId = (userGameRewardId != null) ? (int)userGameRewardId.get() : 0;
			incentive.offeredGameName = (offeredGameName != null) ? offeredGameName.get() : new CStrWChar("");
			incentive.offerCategoryId = (offerCategoryId != null) ? (int)offerCategoryId.get() : 0;
			incentive.offerCategoryName = (offerCategoryName != null) ? offerCategoryName.get() : new CStrWChar("");
			incentives.Add(incentive);
		}
	}

	bool extractOffersFromResponse(CObjectMap pResponseMessage)
	{
        bool ret = false;
		if (pResponseMessage != null)
		{
			CObjectMapValue content = pResponseMessage.getDataAt("content");
			if (content != null)
			{
				// The content's "success" flag is the return value. When it is true but there is
				// no "offer" array, the result is true with no offers added.
				CObjectMapValue data = ((CObjectMapObject)content).getEntry("success");
				ret = ((CObjectMapBool)data).get();
				if (ret)
				{
					CObjectMapArray offers = (CObjectMapArray)((CObjectMapObject)content).getEntry("offer");
					if (offers != null)
				    {
				    	// Offers are appended after any already held, so a second successful reply
				    	// without resetOffers doubles the list.
				    	for (int i = 0; i < offers.getLength(); i++)
				    	{
							CObjectMapObject offerJson = (CObjectMapObject)offers.getElementAt(i);
							//retrieve the entries of the json string
							CObjectMapString deepLink = (CObjectMapString)offerJson.getEntry("deepLink");
							CObjectMapString effectiveDate = (CObjectMapString)offerJson.getEntry("effectiveDate");
							CObjectMapInt gameId = (CObjectMapInt)offerJson.getEntry("gameId");
							CObjectMapString longDescription = (CObjectMapString)offerJson.getEntry("longDescription");
							CObjectMapInt newOfferedGameId = (CObjectMapInt)offerJson.getEntry("newOfferedGameId");
							CObjectMapString newOfferedGameName = (CObjectMapString)offerJson.getEntry("newOfferedGameName");
							CObjectMapInt offerItemId = (CObjectMapInt)offerJson.getEntry("offerItemId");
							CObjectMapString shortDescription = (CObjectMapString)offerJson.getEntry("shortDescription");
							CObjectMapInt sourceGameId = (CObjectMapInt)offerJson.getEntry("sourceGameId");
							//parse the data from the response
							CDataOffer offer = null;
							CObjectMapInt featureType = (CObjectMapInt)offerJson.getEntry("featureType");
							// Without a featureType the offer is skipped, since its type decides
							// which offer class to create.
							if(featureType!=null)
							{
								int type = (int)featureType.get();
								//depending on the type we need to cast the data differently
								switch(type)
								{
									case OFFER_TYPE_INVITE:
									{
										offer = new CInviteOffer();
									}	break;
									case OFFER_TYPE_FEATURED_GAME:
									{
										offer = new CFeaturedInstallOffer();
										CObjectMapString image = (CObjectMapString)offerJson.getEntry("image");
										throw new NotFiniteNumberException();
									}
									default:
										// An unknown featureType skips the offer and moves to the
										// next array element.
										continue;
								}
								// Only invite offers reach this point, so the stored type is
								// always one of the known values.
								offer.offerType = (int)type;
							}
							else
							{
								continue;
							}
							
							//create it based on type. cast to its derived class, that is where deepLink and image are stored
							
							if(deepLink!=null)
							{
								offer.deepLink = deepLink.get();
							}
							else
							{
								offer.deepLink = new CStrWChar("");
							}
							if(effectiveDate!=null)
							{
								offer.effectiveDate = effectiveDate.get();
							}
							else
							{
								// A missing effectiveDate is stored as the string "0"; every other
								// missing string field becomes empty.
								offer.effectiveDate = new CStrWChar("0");
							}
							if(gameId!=null)
							{
								offer.gameId = (int)gameId.get();
							}
							else
							{
								offer.gameId = 0;
							}
							if(longDescription!=null)
							{
								offer.longDescription = longDescription.get();
							}
							else
							{
								offer.longDescription = new CStrWChar("");
							}
							if(offerItemId!=null)
							{
								offer.offerItemId = (int)offerItemId.get();
							}
							else
							{
								offer.offerItemId=0;
							}
							if(shortDescription!=null)
							{
								offer.shortDescription = shortDescription.get();
							}
							else
							{
								offer.shortDescription = new CStrWChar("");
							}
							if(sourceGameId!=null)
							{
								offer.sourceGameId = (int)sourceGameId.get();
							}
							else
							{
								offer.sourceGameId = 0;
							}
							// Each incentive entry is parsed like those in
							// extractIncentivesFromResponse and attached to this offer; entries
							// that are not objects are skipped.
							CObjectMapArray incentives = (CObjectMapArray)offerJson.getEntry("incentives");
							//parse incentives
							if(incentives!=null)
							{
								for(int j = 0; j<incentives.getLength(); ++j)
								{
									CObjectMapObject incentiveJson = (CObjectMapObject)incentives.getElementAt(j);
									if(incentiveJson!=null)
									{
										CObjectMapInt quantity = (CObjectMapInt)incentiveJson.getEntry("quantity");
										CObjectMapString unitOfMeasurement = (CObjectMapString)incentiveJson.getEntry("unitOfMeasurement");
										CObjectMapInt userGameRewardId = (CObjectMapInt)incentiveJson.getEntry("userGameRewardId");
                                        CObjectMapString offeredGameName = (CObjectMapString)incentiveJson.getEntry("offeredGameName");
                                        CObjectMapInt offerCategoryId = (CObjectMapInt)incentiveJson.getEntry("offerCategoryId");
                                        CObjectMapString offerCategoryName = (CObjectMapString)incentiveJson.getEntry("offerCategoryName");
										//create incentive
										CDataIncentive incentive = new CDataIncentive();
										if(quantity!=null)
										{
											incentive.quantity = (int)quantity.get();
										}
										else
										{
											incentive.quantity = 0;
										}
										if(unitOfMeasurement!=null)
										{
											incentive.unitOfMeasurement = unitOfMeasurement.get();
										}
										else
										{
											incentive.unitOfMeasurement = new CStrWChar("");
										}
										if(userGameRewardId!=null)
										{
											incentive.gameRewardedId = (int)userGameRewardId.get();
										}
										else
										{
											incentive.gameRewardedId = 0;
										}
                                        if(offeredGameName!=null)
                                        {
                                            incentive.offeredGameName = offeredGameName.get();
                                        }
                                        else
                                        {
                                            incentive.offeredGameName = new CStrWChar("");
                                        } 
                                        if(offerCategoryId!=null)
                                        {
                                            incentive.offerCategoryId = (int)offerCategoryId.get();
                                        }
                                        else
                                        {
                                            incentive.offerCategoryId = 0;
                                        }
                                        if(offerCategoryName!=null)
                                        {
                                            incentive.offerCategoryName = offerCategoryName.get();
                                        }
                                        else
                                        {
                                            incentive.offerCategoryName = new CStrWChar("");
                                        }
										//add it to the offer
										offer.incentives.Add(incentive);
									}
								}
							}
							//add offer to offers array
							m_offers.Add(offer);
				    	}
				    }
				}
			}
		}
		// Reflects the reply's success flag only, not whether any offer was parsed.
		return ret;
	}
	
	//Function responsible for parsing the json output of ZENMETOR.Game.Services.InvitedFriendsGame
	//returns -1 for offerIndex or nextFriendIndex if the parsing fails or encounters a INVALID state. offerIndex != 0,
	//and nextFriendIndex == 0 when the processing is finally finished.
	bool extractInvitedFriendsFromResponse(CObjectMap pResponseMessage, int[] offerAndFriendIndices)
	{
        // Adds the friend ids in the reply to the matching invite offer. A network returning fewer
        // than 1000 ids is marked complete. It returns true when the reply named a known offer.
        bool ret = false;
        int snType = INVALID;
        int offerIndex = INVALID;
        // Both results start as INVALID so an early exit leaves them marked as not found.
        offerAndFriendIndices[0] = INVALID;
        offerAndFriendIndices[1] = INVALID;
        // Holds the size of the last friend array that filled a whole page; it stays 0 when every
        // network returned a short page.
        int nextFriendIndex = 0;
		if (pResponseMessage != null)
		{
			CObjectMapValue content = pResponseMessage.getDataAt("content");
			if (content != null)
			{
				CObjectMapValue success = ((CObjectMapObject)content).getEntry("success");
				ret = ((CObjectMapBool)success).get();
				if(ret)
				{
					CObjectMapValue enduser = ((CObjectMapObject)content).getEntry("enduser");
					if(enduser!=null)
					{
						CObjectMapInt offeritemId = (CObjectMapInt)((CObjectMapObject)enduser).getEntry("offerItemId");
						if(offeritemId!=null)
						{
							int offerItemId = (int)((CObjectMapInt)offeritemId).get();
							// The reply names the offer by its item id, which is mapped back to
							// its position in m_offers.
							offerIndex = findOfferIndex(offerItemId);
							//find offer index inside m_offers array
							CDataOffer offer = null;
							if(offerIndex!=INVALID)
							{
								offer = (CDataOffer)m_offers.Get(offerIndex);
							}
							if((int)offer.offerType == OFFER_TYPE_INVITE)
							{
								offer = (CInviteOffer)offer;
							}
							else
							{
								offer = null;
							}
							// Friend lists are stored only on invite offers.
							if(offer!=null)
							{
								CObjectMapArray friends = (CObjectMapArray)((CObjectMapObject)enduser).getEntry("friends");
								//check to see if any pagination of invitees needed
								if(friends!=null)
								{
									for(int i = 0; i<friends.getLength(); ++i)
									{
										CObjectMapObject friend = (CObjectMapObject)friends.getElementAt(i);
										//retrieve the sn type
										CObjectMapValue socialNetworkTypeId = friend.getEntry("socialNetworkTypeId");
										if(socialNetworkTypeId!=null)
										{
											snType = (int)((CObjectMapInt)socialNetworkTypeId).get();
											//retrieve the friend identifiers associated with this sn type
											CObjectMapArray friendIdentifiers = (CObjectMapArray)friend.getEntry("friendIdentifiers");
											// Networks numbered 7 or above are ignored.
											if(friendIdentifiers!=null && snType<NUM_SOCIAL_NETWORKS)
											{
												for(int j = 0; j < friendIdentifiers.getLength(); ++j)
												{
													CObjectMapString friendIdentifier = (CObjectMapString)friendIdentifiers.getElementAt(j);
													//add friend to correct social network id
													((CInviteOffer)offer).addPreviouslyInvitedFriend(snType, friendIdentifier.get());
												}
												//check to see if number of ids in this array matches the requested chunk size. if so
												//mark the friends "list" as NOT populated
												if(friendIdentifiers.getLength() >= PREVIOUSLY_INVITED_FRIENDS_LIST_CHUNK_SIZE)
												{
													nextFriendIndex = friendIdentifiers.getLength();
													offerAndFriendIndices[1] = ((CInviteOffer)offer).getNumInviteesInSN(snType);
												}
												else
												{
													((CInviteOffer)offer).setPreviouslyInvitedFriendsListPopulated(snType,true);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		offerAndFriendIndices[0] = offerIndex;
		// Example: networks 0 and 3 return 400 and 1000 ids. Network 0 is marked complete,
		// nextFriendIndex is 1000 and [1] becomes network 3's count, say 1000, so the next page
		// starts at 1000. If both had returned short pages, [1] is forced to 0 and the walk moves
		// on.
		if(offerIndex != INVALID && nextFriendIndex < PREVIOUSLY_INVITED_FRIENDS_LIST_CHUNK_SIZE)
		{
			offerAndFriendIndices[1] = 0;
		}

		// Success means only that the reply named a known offer; the reply's own success flag does
		// not appear in the result.
		if(offerIndex!=INVALID)
		{
			return true;
		}
		
		return false;
	}
	
	//parses result of calls made to update the selected/purchased/invited offer
	bool parseResponse(CObjectMap pResponseMessage, COffer offer)
	{
		// Fills offer from the reply content when the content's success flag is true. Fields
		// missing from the reply keep the values the COffer already had.
		bool ret = false;
		if (pResponseMessage != null)
		{
			CObjectMapValue content = pResponseMessage.getDataAt("content");
			if (content != null)
			{
				CObjectMapValue success = ((CObjectMapObject)content).getEntry("success");
				// A false success flag returns false without touching offer.
				ret = ((CObjectMapBool)success).get();
				if(ret)
				{
					//get offer
					CObjectMapValue featureType = ((CObjectMapObject)content).getEntry("featureType");
					CObjectMapValue offeritemId = ((CObjectMapObject)content).getEntry("offerItemId");
					CObjectMapValue offerCategoryId = ((CObjectMapObject)content).getEntry("offerCategoryId");
					if(featureType!=null)
					{
						offer.offerType = (int)((CObjectMapInt)featureType).get();
					}
					if(offeritemId!=null)
					{
						offer.offerItemId = (int)((CObjectMapInt)offeritemId).get();
					}
                    if(offerCategoryId!=null)
                    {
                        offer.offerCategoryId = (int)((CObjectMapInt)offerCategoryId).get();
                    }
					// Returns true once the success flag is set, whether or not any of the three
					// fields was present.
					return true;
				}
			}
		}
		return ret;
	}
	
    public void Dispose()
    {
        // Clears the offers and incentives; the singleton reference itself is kept.
        resetOffers();
        resetUnconsumedIncentives();
    }
	/// <summary>
	/// Called when a delegate has finished executing. It acts only in BUSY, so calls in any other
	/// state are ignored. On success the flow continues with selectOffer for the current offer
	/// index. On error the matching handler is notified and the state returns to READY.
	/// </summary>
	public void finishedExecuting(int delegateType, int errorCode, int info)
	{
		//this function is reached when this offer delegates(which are all of them) are finished executing
		//this also depends on responses that the server makes. This should call the Notification handler with info
		//specific to this function call.
		if(m_state == STATE_BUSY)
		{
			// The delegate type decides which handler is notified on error.
			switch(delegateType)
			{
				case DELEGATE_TYPE_INVITE:
				{
					switch(errorCode)
					{	//THIS IS A CASE WHERE THE INVITE DELEGATE INVOKES THIS CALLBACK
						case ERROR_NO_ERROR:
						{
							//invite successfuly.
							//no error code so need to tell server to set this offer
							m_numSuccesfullInvitations = info;
							// Selection runs for whatever offer index is current at this moment.
							selectOffer(m_offerIndex);
						}	break;
						default:
						{
                            // The delegate's own error code is passed to the handler unchanged.
                            m_pNotificationHandler.HandleSendInvite(false, errorCode);
							m_state = STATE_READY;
						}	break;
					}
				}	break;
				case DELEGATE_TYPE_FEATURED_GAME:
				{
					switch(errorCode)
					{	//THIS IS A CASE WHERE THE FEATURED GAME DELEGATE INVOKES THIS CALLBACK
						case ERROR_NO_ERROR:
						{
							//selected successfuly.
							//no error code so need to tell server to set this offer
							selectOffer(m_offerIndex);
						}	break;
						default:
						{
							m_pNotificationHandler.HandleFeaturedGameSelected(false, errorCode);
							m_state = STATE_READY;
						}	break;
					}
				}	break;
			}
		}
		//FUNCTION IS NOT EXPECTED TO BE CALLED HERE
	}
	
	//MEMBER VARIABLES
	CVector<CDataOffer> m_offers = new CVector<CDataOffer>();
	
	/// <summary>
	/// Receives every completion callback; set only through registerNotificationHandler.
	/// </summary>
	CNotificationHandler m_pNotificationHandler;
	
	/// <summary>
	/// Created once in the constructor and reused for every invite; it also keeps the selected
	/// invite offer and the set-selected request data.
	/// </summary>
	InviteDelegate m_inviteDelegate;
	FeaturedGameDelegate m_featuredGameDelegate;
	
	int m_tempGameId;
	bool m_initialized;
	
	/// <summary>
	/// One of the STATE_ values; canProceed and the response handlers read and move it.
	/// </summary>
	int m_state;
	/// <summary>
	/// Written only in finishedExecuting after a successful invite run.
	/// </summary>
	int m_numSuccesfullInvitations;
	/// <summary>
	/// Position in m_offers of the selected offer; used by the getters, selectOffer and
	/// handleResponse_select.
	/// </summary>
	int m_offerIndex;
    /// <summary>
    /// Filled only by handleResponse_getIncentive and read by the index-based getters.
    /// </summary>
    CVector<CDataIncentive> m_uncomsumedIncentives = new CVector<CDataIncentive>();
    /// <summary>
    /// Reused request data whose reward id list collects entries from
    /// queueUnconsumedIncentiveRewarded until resetUnconsumedIncentives clears it.
    /// </summary>
    COfferDataSetRewarded   m_offerDataSetRewarded = new COfferDataSetRewarded();
}
