/*
 * Turns game events into custom analytics events. Each public static method maps its arguments
 * onto the four slots of logEvent: an event type id, an info text, an integer value and an integer
 * external reference. logEvent then passes them to CFlurry.LogCustomEvent. The one piece of shared
 * state is a deferred push token: SendPushStatistics stores it, and a later call to
 * SendDeferredPushToken sends it once and clears it. Many social, sub-contract and challenge
 * events put a local timestamp from GetTimeString in the info slot instead of a name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Linq;
using com.zenmetor.shared;
using DorreVan;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
public partial class CGameAnalytics
{
	/// <summary>
	/// Every method shown here is static, so logging needs no instance.
	/// </summary>
	public CGameAnalytics()
	{
	}

	// PUSH STATS
	private static void SendPushTokenImpl(string pushToken)
	{
		// The token travels as the info text; value and reference fall back to 0.
		logEvent(BOUNTY_EVT_TYPE_PUSH_TOKEN, pushToken);		
	}

	/// <summary>
	/// Every logging method funnels through here, so a change of analytics backend or payload
	/// layout is confined to this one call. Callers that omit trailing arguments send an empty info
	/// string and zeros.
	/// </summary>
	private static void logEvent(string eventTypeId, string info = "", int eventValue = 0, int externalReference = 0)
	{
		CFlurry.LogCustomEvent(eventTypeId, info, eventValue, externalReference);
	}

	private static XString GetTimeString()
	{
		// Builds a "HH:MM:SS DD.MM.YY" stamp from the local clock; for example 9:05:03 on day 7
		// with tm_mon 2 gives "09:05:03 07.03." followed by the year.
		CStdTime changeTime = CStdTime.Now();
		uint dwHour = changeTime.tm_hour;
		uint dwMinute = changeTime.tm_min;
		uint dwSecond = changeTime.tm_sec;
		uint dwYear = changeTime.tm_year; 
		// tm_mon is zero-based, so 1 is added to print the calendar month.
		uint dwMonth = changeTime.tm_mon + 1; 
		uint dwDay = changeTime.tm_mday; 
		// The "00" format pads to at least two digits but never truncates, so a year of more than
		// two digits prints in full.
		return XString.Format("{0}:{1}:{2} {3}.{4}.{5}", dwHour.ToString("00"), dwMinute.ToString("00"), dwSecond.ToString("00"), dwDay.ToString("00"), dwMonth.ToString("00"), dwYear.ToString("00"));
	}

	public static void SendTapJoyID(XString szTapJoyID)
	{
		// The id is sent as info text, with value and reference left at 0.
		logEvent(BOUNTY_EVT_TYPE_TAPJOY_ID, szTapJoyID.ToChar());
	}

	public static void SendAdMarvelID(int nId)
	{
		// The numeric id is turned into text so it lands in the info slot rather than the integer
		// value slot.
		XString szId = XString.ToString(nId);
		logEvent(BOUNTY_EVT_TYPE_ADMARVEL_ID, szId.ToChar());
	}

	// Not the best approach as the CGameAnalytics does not hold any state, but it's simple and will work
	public static void SendPushStatistics(string push_token)
	{
		// Only stores the token; nothing is sent until SendDeferredPushToken runs, and a second
		// call before that replaces the first token.
		m_deferredToken = (CStrChar)push_token;
	}

	public static void SendDeferredPushToken()
	{
		// An empty token sends nothing. Clearing after the send makes repeated calls harmless,
		// since each stored token goes out once.
		if (m_deferredToken.GetLength() > 0)
		{
			SendPushTokenImpl(m_deferredToken.ToString());
			m_deferredToken = (CStrChar)"";
		}	
	}

	// Currency
	public static void logCurrencyChange(XString itemName, int amount, ECurrencyType type)
	{
        // A zero change is dropped, but negative amounts still pass through and are logged.
        if (amount == 0)
        {
            return;
        }

		// The amount goes in the value slot and the currency enum, cast to int, in the reference
		// slot.
		logEvent(BOUNTY_EVT_TYPE_CURRENCY_IAP_BOUGHT, itemName.ToChar(), amount, (int)type);
	}

	public static void logCurrentCash(int currentCash)
	{
		// The balance travels as text in the info slot, so the integer value slot stays 0.
		logEvent(BOUNTY_EVT_TYPE_CURRENCY_TOTAL_SOFT, (string)XString.Format("{0}", currentCash));
	}

	public static void logCurrentContractCredits(int currentContractCredits)
	{
		logEvent(BOUNTY_EVT_TYPE_CURRENCY_TOTAL_HARD, (string)XString.Format("{0}", currentContractCredits));
	}

	public static void logIAPPurchased(XString itemName, int playerLevel)
	{
		// The player level rides in the value slot beside the item name.
		logEvent(BOUNTY_EVT_TYPE_IAP_PURCHASED, itemName.ToChar(), playerLevel);
	}
	
	public static void logIAPBuyClicked(XString purchaseItemName)
	{
		logEvent(BOUNTY_EVT_TYPE_CURRENCY_IAP_BUY_CLICKED, purchaseItemName.ToChar());
	}

	public static void logIAPPurchaseCanceled(XString purchaseItemName)
	{
		logEvent(BOUNTY_EVT_TYPE_CURRENCY_IAP_PURCHASE_CANCELLED, purchaseItemName.ToChar());
	}

	public static void logIAPPurchaseFailed(XString purchaseItemName)
	{
		logEvent(BOUNTY_EVT_TYPE_CURRENCY_IAP_PURCHASE_FAILED, purchaseItemName.ToChar());
	}
	
	// Item transactions
	public static void logItemViewed(XString itemName, int cost, ECurrencyType type)
	{
        // Cost and currency type fill the value and reference slots for this event.
        logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ITEM_VIEWED, itemName.ToChar(), cost, (int)type);
	}
	
	public static void logBuyItemClicked(XString itemName, int cost, ECurrencyType type)
	{
        logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ITEM_BUY_CLICKED, itemName.ToChar());
	}
	
	public static void logItemPurchased(XString itemName, int cost, ECurrencyType type)
	{
        logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ITEM_PURCHASED, itemName.ToChar());
	}
	
	public static void logItemUsed(XString itemName)
	{
        logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ITEM_USED, itemName.ToChar());
	}
	
	public static void logItemEquipped(XString itemName, int cost, ECurrencyType type)
	{
        logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ITEM_EQUIPPED, itemName.ToChar());
	}

	// Player progression
	public static void logXPGain(int xp, int xpToNextLevel)
	{
		// Gained xp goes in the value slot, while xpToNextLevel is converted to text for the info
		// slot.
		logEvent(BOUNTY_EVT_TYPE_PROGRESSION_EXP_GAINED, (new XString(xpToNextLevel)).ToChar(), xp);
	}
	
	public static void logLevelGained(int level, int money, int credits)
	{
		// Money is sent as info text, the new level as the value and credits as the reference.
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_PROGRESSION_LEVEL_ACHIEVED, (new XString(money)).ToChar(), level, credits);
	}
	
	public static void logCameraUnlocked(int cameraId)
	{
		// The fixed value of 1 lets the backend count unlocks by summing values.
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ACTIVITY_CAMERA_UNLOCKED, (new XString(cameraId)).ToChar(), 1);
	}
	
	public static void logMissionReceived(XString missionId, int informantId)
	{
		// The value stays 0 and the informant id goes in the reference slot.
		logEvent(BOUNTY_EVT_TYPE_ACTIVITY_MISSION_RECEIVED, missionId.ToChar(), 0, informantId);
	}
	
	public static void logInformantUnlocked(int infId)
	{
		// Here the informant id uses the value slot, with empty info.
		logEvent(BOUNTY_EVT_TYPE_ACTIVITY_INFORMANT_UNLOCKED, "", infId);
	}
	
	public static void logSafehouseEnter()
	{
		logEvent(BOUNTY_EVT_TYPE_ACTIVITY_SAFEHOUSE_ENTER);
	}
	
	public static void logStoreEnter(EShopEnterFrom from)
	{
		// The entry point enum is sent as its integer value.
		logEvent(BOUNTY_EVT_TYPE_ACTIVITY_STORE_ENTER, "", (int)from);
	}
	
	public static void logGameplayEnter(XString missionId, int moneyReward, int xpReward)
	{
		// The money reward goes in the value slot and the xp reward in the reference slot.
		logEvent(BOUNTY_EVT_TYPE_ACTIVITY_GAMEPLAY_ENTER, missionId.ToChar(), moneyReward, xpReward);
	}
	
	public static void logMissionStarted(XString missionId)
	{
		logEvent(BOUNTY_EVT_TYPE_ACTIVITY_MISSION_STARTED, missionId.ToChar());
	}
	
	public static void logMissionFailed(XString missionId, int reason)
	{
		// The failure reason code travels in the reference slot with value 0.
		logEvent(BOUNTY_EVT_TYPE_ACTIVITY_MISSION_FAILED, missionId.ToChar(), 0, reason);
	}
	
	/// <summary>
	/// Overload picked by argument types: (int, XString) logs a different event type. The numeric
	/// mission id goes in the value slot and the mission type text in info.
	/// </summary>
	public static void logMissionFailed(int missionId, XString missionType)
	{
		logEvent(BOUNTY_EVT_TYPE_MISSION_FAILURE, missionType.ToChar(), missionId);
	}

	public static void logMissionComplete(XString missionId)
	{
		logEvent(BOUNTY_EVT_TYPE_ACTIVITY_MISSION_COMPLETE, missionId.ToChar());
	}

	public static void logNotEnoughEnergy(int currentAmountOfEnergy)
	{
		// Energy level at the moment the player ran short goes in the value slot.
		logEvent(BOUNTY_EVT_TYPE_NOT_ENOUGH_ENERGY, "", currentAmountOfEnergy);
	}

	public static void logEnergyValue(int currentAmountOfEnergy)
	{
		logEvent(BOUNTY_EVT_TYPE_ENERGY_VALUE, "", currentAmountOfEnergy);
	}

	public static void logPrimaryWeaponHits(int hits, XString missionId, int weaponId)
	{
		// Hit count is the value and the weapon id the reference; the three sibling hit and kill
		// methods use the same layout.
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ACTIVITY_HIT_TARGET_PRIMARY, missionId.ToChar(), hits, weaponId);
	}

	public static void logSecondaryWeaponHits(int hits, XString missionId, int weaponId)
	{
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ACTIVITY_HIT_TARGET_SECONDARY, missionId.ToChar(), hits, weaponId);
	}
	
	public static void logPrimaryWeaponKills(int kills, XString missionId, int weaponId)
	{
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ACTIVITY_KILL_TARGET_PRIMARY, missionId.ToChar(), kills, weaponId);
	}
	
	public static void logSecondaryWeaponKills(int kills, XString missionId, int weaponId)
	{
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ACTIVITY_KILL_TARGET_SECONDARY, missionId.ToChar(), kills, weaponId);
	}
	
	public static void logHeadshots(int headshots, XString missionId)
	{
		// Headshot count is the value; no weapon id is attached.
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_ACTIVITY_HEADSHOT, missionId.ToChar(), headshots);
	}
	
	public static void logScopeActivated(XString missionId, int weaponId)
	{
		// Unlike the hit and kill events, the weapon id sits in the value slot here, as it does
		// for the next three events.
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_GAMEPLAY_SCOPE_ACTIVATED, missionId.ToChar(), weaponId);
	}
	
	public static void logCoverUsed(XString missionId, int weaponId)
	{
		// Cover use is reported under the crouch event type.
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_GAMEPLAY_CROUCH, missionId.ToChar(), weaponId);
	}
	
	public static void logSteadyActivated(XString missionId, int weaponId)
	{
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_GAMEPLAY_STEADY_ACTIVATED, missionId.ToChar(), weaponId);
	}
	
	public static void logSwitchWeapon(XString missionId, int weaponId)
	{
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_GAMEPLAY_SWITCH_WEAPON, missionId.ToChar(), weaponId);
	}
	
	/*
	 * Game Center or Google Plus
	 */
	public static void logLeaderboards()
	{
		logEvent(BOUNTY_EVT_TYPE_LEADERBOARDS);
	}
	
	public static void logGMGEntered()
	{
		logEvent(BOUNTY_EVT_TYPE_GMG_ENTERED);
	}
	
	public static void logGameRated(bool positive)
	{
        // The rating is encoded as the text "yes" or "no".
        logEvent(BOUNTY_EVT_TYPE_GAME_RATED, positive ? "yes" : "no");
	}

	public static void logFeedbackSummitted()
	{
		logEvent(BOUNTY_EVT_TYPE_FEEDBACK_SUBMITTED);
	}

	/*
	 * Settings
	 */
	 public static void logSoundSwitch(bool enabled)
	 {
		// Each settings switch reports its new state as the text "on" or "off".
		XString szMode = (XString)(enabled ? "on" : "off");
		logEvent(BOUNTY_EVT_TYPE_SOUND_SETTING_SWITCHED, szMode.ToChar());
	 }
	
	public static void logMusicSwitch(bool enabled)
	{
		XString szMode = (XString)(enabled ? "on" : "off");
		logEvent(BOUNTY_EVT_TYPE_MUSIC_SETTING_SWITCHED, szMode.ToChar());
	}
	
	public static void logFireButtonSwitch(bool enabled)
	{
		XString szMode = (XString)(enabled ? "on" : "off");
		logEvent(BOUNTY_EVT_TYPE_FIRE_BUTTON_SETTING_CHANGED, szMode.ToChar());
	}
	 	
	 	
	 /*
	 * FACEBOOK  
     */
     
    public static void logGservLogin(int snType)
    {
    	// The network type is the value, and the info carries a timestamp instead of a name.
    	logEvent(BOUNTY_EVT_TYPE_GSERV_LOGIN, GetTimeString().ToChar(), snType);
    }
    
    public static void logGservFbImported()
    {
    	// Value 1 marks a single import, so counts can be summed.
    	logEvent(BOUNTY_EVT_TYPE_GSERV_FB_IMPORTED, GetTimeString().ToChar(), 1);
    }
    
    public static void logGservGcImported()
    {
    	logEvent(BOUNTY_EVT_TYPE_GSERV_GC_IMPORTED, GetTimeString().ToChar(), 1);
    }
    
    public static void logGservLogout(int snType)
    {
    	logEvent(BOUNTY_EVT_TYPE_GSERV_LOGOUT, GetTimeString().ToChar(), snType);
    }

// Friends
    
	public static void logFriendInvited(XString name)
	{
		logEvent(BOUNTY_EVT_TYPE_FRIEND_INVITED, name.ToChar(), 1);
	}
	
	public static void logFriendInvited(int invitedAtOnce, int totalCount)
	{
		// For example, 3 and 10 produce "At once: 3, Remains: 10".
		XString szMessage = XString.Format("At once: {0}, Remains: {1}", invitedAtOnce, totalCount);
		logEvent(GSERV_INVITE, szMessage.ToChar());
	}

	public static void logFriendAccepted(XString uid, int creditsAwarded)
	{
		// The uid travels as info text and the credits awarded as the value.
		logEvent(BOUNTY_EVT_TYPE_GSERV_SUCCESSFUL_INSTALL, uid.ToChar(), creditsAwarded);
	}
	
	// walls
	public static void logPostFbWall(XString typeOfShare)
	{
		logEvent(BOUNTY_EVT_TYPE_POST_FB_WALL, typeOfShare.ToChar(), 1);
	}
	
	/*
	* GIFTS
	*/
	public static void logGiftSentIngame(int uid, XString giftName)
	{
		// The numeric uid is placed in the value slot, with the gift name as info.
		logEvent(BOUNTY_EVT_TYPE_GIFT_SENT_INGAME, giftName.ToChar(), uid);
	}
	
	public static void logGiftAccepted(int uid, XString giftName)
	{
		logEvent(BOUNTY_EVT_TYPE_GIFT_ACCEPTED, giftName.ToChar(), uid);
	}

	/*
	 * Friends targets
	 */
	public static void logRandomFriendTargetSet(XString uid, int missionType)
	{
		// In this method the uid is text and the mission type numeric, the reverse of the two
		// methods that follow.
		logEvent(BOUNTY_EVT_TYPE_FRIEND_TARGET_RANDOM, uid.ToChar(), missionType);
	}
	
	public static void logFriendTargetMission(int uid, XString missionType)
	{
		logEvent(BOUNTY_EVT_TYPE_FRIEND_TARGET_SET, missionType.ToChar(), uid);
	}
	
	public static void logFriendTargetRevenge(int uid, XString missionType)
	{
		logEvent(BOUNTY_EVT_TYPE_FRIEND_TARGET_REVENGE, missionType.ToChar(), uid);
	}
	
	
	public static void logDailyBonus(XString item, int numberOfDay)
	{
		// Day number of the bonus streak goes in the value slot.
		logEvent(BOUNTY_EVT_TYPE_DAILY_BONUS_ITEM, item.ToChar(), numberOfDay);
	}
	
	public static void logTotalFriendsCount(int facebookFriendsCount, int gamecenterFriendsCount)
	{
		// For example, 12 and 4 produce "FB: 12, GC 4".
		XString szMessage = XString.Format("FB: {0}, GC {1}", facebookFriendsCount, gamecenterFriendsCount);
		logEvent(BOUNTY_EVT_TYPE_GSERV_FRIENDS_TOTAL_NEW, szMessage.ToChar());
	}

	public static void logTotalFriendsCount(int xboxliveFriendsCount)
	{
		// Shares its event type with the two-count overload, so only the "XL:" prefix in the text
		// tells the two apart.
		XString szMessage = XString.Format("XL: {0}", xboxliveFriendsCount);
		logEvent(BOUNTY_EVT_TYPE_GSERV_FRIENDS_TOTAL_NEW, szMessage.ToChar());
	}

	public static void logCurrencyRecieved(int cash, int credits)
	{
		XString szMessage = XString.Format("Cash: {0}, Credits: {1}", cash, credits);
		// Both amounts are packed into one text, for example "Cash: 50, Credits: 2".
		logEvent(GSERV_CURRENCY_RECEIVED, szMessage.ToChar());
	}
	
	public static void logPersonalMessageSent()
	{
	}

	public static void logReactixUsed(int missionId, int playerLevel)
	{
		// Info is empty; mission id and player level fill value and reference.
		logEvent(CGameAnalytics.BOUNTY_EVT_TYPE_GAMEPLAY_REACTIX_USED, "", missionId, playerLevel);
	}

	public static void logSubContractAppear(uint index)
	{
		// The unsigned index is cast to int; in an unchecked context, values above int.MaxValue
		// wrap to negative numbers.
		logEvent(CGameAnalytics.EVENT_SUBCONTRACT_APPEAR, GetTimeString().ToChar(), (int)index);
	}

	public static void logSubContractDisappear(uint index)
	{
		logEvent(CGameAnalytics.EVENT_SUBCONTRACT_DISAPPEAR, GetTimeString().ToChar(), (int)index);
	}
	
	public static void logSubContractCollected(uint index)
	{
		logEvent(CGameAnalytics.EVENT_SUBCONTRACT_COLLECTED, GetTimeString().ToChar(), (int)index);
	}

	public static void logAssassinsInviteSent(uint invitedCount, uint guildFriendsCount)
	{
		// Number of invites sent is the value and guild friend count the reference.
		logEvent(CGameAnalytics.EVENT_ASSASSINS_INVITE_SENT, GetTimeString().ToChar(), (int)invitedCount, (int)guildFriendsCount);
	}

	public static void logAssassinsInviteAccepted(int friendId)
	{
		logEvent(CGameAnalytics.EVENT_ASSASSINS_INVITE_ACCEPTED, GetTimeString().ToChar(), friendId);
	}
	
	public static void logAssassinsInviteDeclined(int friendId)
	{
		logEvent(CGameAnalytics.EVENT_ASSASSINS_INVITE_DECLINED, GetTimeString().ToChar(), friendId);
	}


	public static void logAssassinHired(uint count, int cost)
	{
		// Hire count is the value and cost the reference, with a timestamp as info.
		logEvent(CGameAnalytics.EVENT_ASSASSIN_HIRED, GetTimeString().ToChar(), (int)count, cost);
	}
	
	public static void logChalengeCompleted(EChallengeCompleteState completeState)
	{
		// The info slot holds the formatted completion state, and the value slot holds seconds
		// from GetTimeSeconds cast to int rather than a timestamp string.
		logEvent(CGameAnalytics.EVENT_CHALLENGE_COMPLETED, (string)XString.Format("{0}", completeState), (int)ICStdUtil.GetTimeSeconds());
	}


	public static void logChalengeShared(uint friendsCount)
	{
		// Number of friends the challenge was shared with is the value.
		logEvent(CGameAnalytics.EVENT_CHALLENGE_SHARED, GetTimeString().ToChar(), (int)friendsCount);
	}
	
	public static void logChalengeAccepted(int friendId)
	{
		logEvent(CGameAnalytics.EVENT_CHALLENGE_ACCEPTED, GetTimeString().ToChar(), friendId);
	}
	
	public static void logChalengeDeclined(int friendId)
	{
		logEvent(CGameAnalytics.EVENT_CHALLENGE_DECLINED, GetTimeString().ToChar(), friendId);
	}

	public static void logFriendsGatedCompleted(int missionId)
	{
        // The mission is fetched by id so that its friend count, not the id itself, becomes the
        // logged value.
        CFriendGatedMission mission = App.FriendGatedMissionManager().GetMissionById(missionId);
        GlobalFunctions.ASSERT(mission != null, "Invalid CFriendGatedMission pointer");
		logEvent(CGameAnalytics.EVENT_FRIENDS_GATED_COMPLETED, GetTimeString().ToChar(), mission.GetFriendCount());
	}

	public static void logWeaponGatedCompleted(XString weaponType)
	{
		// Seconds from GetTimeSeconds go in the value slot, as they do for trick shots.
		logEvent(CGameAnalytics.EVENT_WEAPON_GATED_COMPLETED, weaponType.ToChar(), (int)ICStdUtil.GetTimeSeconds());
	}

	public static void logTrickShotEarned(XString trickShotName)
	{
		logEvent(CGameAnalytics.EVENT_TRICK_SHOT_EARNED, trickShotName.ToChar(), (int)ICStdUtil.GetTimeSeconds());
	}

	public static void logZombiesPromoPressed()
	{
		// Carries only the event type; every other slot takes its default.
		logEvent(CGameAnalytics.EVENT_CK_ZOMBIES_PROMO);
	}
	
	public static void logTutorialEvents(ETutorialEvent  @event)
	{
		// The tutorial step enum is sent as its integer value next to a timestamp.
		logEvent(CGameAnalytics.EVENT_TUTORIAL_EVENTS, GetTimeString().ToChar(), (int)@event);
	}
}
