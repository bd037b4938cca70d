/*
 * Holds one daily challenge: it reads its id, goal, reward definitions and difficulty from a data
 * dictionary, tracks progress against the player's challenge stats, and pays out a solo reward
 * plus two friend rewards. The constructor must run ParseRoot before ParseRewards, because the
 * computed rewards depend on the difficulty coefficient and soft-currency cap. Completion reaches
 * OnComplete either through CheckCompletion's goal test or through the per-id check in
 * CallExternalCheckFunc. Every state change (start, invite, completion, friend payout) ends in
 * App.ChallengeManager().Save(), which serialises through Save/Load. Server overrides may later
 * rewrite the third reward and the difficulty coefficient.
 */
using System;
using com.zenmetor.shared;
using Microsoft.Xna.Framework;
using DorreVan;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input.Touch;
using FlurryWP7SDK.Models;

/// <summary>
/// A challenge has three reward slots: solo XP for the player, then soft currency and a
/// data-defined reward for the first and second friend who complete it.
/// </summary>
public class CChallenge
{

    /// <summary>
    /// The fields are reset before parsing so that any value a parse step leaves unset keeps a
    /// known default; -1 marks a friend slot as free.
    /// </summary>
    public CChallenge(XDictionary pRoot) 
    {
        m_id = 0;
        m_finishTimeSec = 0;
        m_pReward = null;
        m_isActive = false;
        m_isHaveCheckFunc = false;
        m_x1FriendId = -1;
        m_x2FriendId = -1;
        m_day = 0;
        m_challengeCompletionTimeSec = 0;
        m_difficultyCoef = 0f;
        m_overrideMark = 0u;
        m_softCurrencyCap = 0;

        // ParseRoot has to come first: CalculateSoloReward, called inside ParseRewards, reads
        // m_difficultyCoef and m_softCurrencyCap.
        ParseRoot(pRoot);
        ParseRewards(pRoot);
        
        m_pLuaState = OpenLuaState();
        RegisterNativeClasses(m_pLuaState);
        ParseScript(pRoot, m_pLuaState);
        // Only ids 17 and 32 have a custom check, so this flag sends CheckCompletion down the
        // CallExternalCheckFunc path for them.
        m_isHaveCheckFunc = FindExternalCheckFunc();
    }

    public void Dispose()
    {
	    if(m_pReward != null)
	    {
		    if(m_pReward.pSoloItem != null)
			    m_pReward.pSoloItem = null;
		    if(m_pReward.pX1Item != null)
			    m_pReward.pX1Item = null;
		    if(m_pReward.pX2Item != null)
			    m_pReward.pX2Item = null;

		    m_pReward = null;
	    }

	    CloseLuaState(m_pLuaState);
    }

    /// <summary>
    /// Does nothing while the challenge is inactive. For the ordinary ids it completes once the
    /// mapped stat reaches m_goalValue; for example, goal 5 with progress 5 completes.
    /// </summary>
    public void CheckCompletion()
    {
	    if(!m_isActive)
		    return;

	    if(m_isHaveCheckFunc)
	    {
		    CallExternalCheckFunc();
		    return;
	    }

	    if(GetCurrProgress() >= GetGoalValue())
	    {
		    OnComplete();
	    }
    }

    /// <summary>
    /// UpdateRewards runs first so the solo XP matches the player's level at the moment of
    /// completion. The isAwarded flag makes this a one-shot action: later calls pay nothing, do not
    /// move the completion time and do not message anyone again.
    /// </summary>
    public void OnComplete()
    {
	    UpdateRewards();
	    if(!m_pReward.pSoloItem.isAwarded)
	    {
		    m_pReward.pSoloItem.isAwarded = true;
		    GiveReward( m_pReward.pSoloItem );

		    // This stamp is in memory only; Save does not write it.
		    m_challengeCompletionTimeSec = (int)ICStdUtil.GetTimeSeconds();
		    SendCompletionMessageToFriends();

            CGameAnalytics.logChalengeCompleted(CGameAnalytics.EChallengeCompleteState.SOLO_COMPLETE_CHALLENGE);

            App.ChallengeManager().Save();
	    }
    }

    public void ForceCompleteChallenge()
    {	
	    OnComplete();
    }

    /// <summary>
    /// A duplicate id is ignored. If the solo reward was already won, a newly invited friend is
    /// messaged at once, because SendCompletionMessageToFriends only ran at completion time.
    /// </summary>
    public void FriendInvited(int friendId)
    {
	    if(!m_invitedFriends.Contains(friendId))
	    {
            if( m_pReward.pSoloItem.isAwarded )
			    SendCompletionMessage( friendId );

		    m_invitedFriends.AddElement(friendId);
		    App.ChallengeManager().Save();

	    }
    }

    public bool IsFriendInvited( int friendId )
    {
	    return m_invitedFriends.Contains(friendId);
    }
    /// <summary>
    /// Stays true until both friend slots have been paid out, whatever the solo state.
    /// </summary>
    public bool IsAwardsAvailable()
    {
	    return !GetX1Reward().isAwarded || !GetX2Reward().isAwarded;
    }
    public int GetGoalValue()
    {
	    return m_goalValue;
    }

    /// <summary>
    /// Maps the challenge id to one counter in the player's challenge stats. Several ids share a
    /// counter, and an id with no case (5, or anything above 42) yields 0. The numeric arguments
    /// are passed to the stat getters as they stand.
    /// </summary>
    public int GetCurrProgress()
    {
	    int result = 0;	
	    CChallengeStats session = DRADARIA_Player.GetInstance().GetChallengeStats();

	    switch( m_id )
	    {
	    case 0:
		    result = session.GetKillsByWeaponType(4);
		    break;

	    case 1:
		    result = session.GetHeadshotsInRow();
		    break;

	    case 2:
		    result = session.GetMissionsWithoutInjure();
		    break;			

	    case 3:
		    result = session.GetHeadshotsByWeaponType(4);
		    break;

	    case 4:
		    result = session.GetKillsByWeaponType(16);
		    break;

	    case 6:
		    result = session.GetKillsByWeaponType(1);
		    break;

	    case 7:
		    result = session.GetHeadshotsByWeaponType(16);
		    break;

	    case 8:
		    result = session.GetMissionsWithoutMedkitsUsed();
		    break;

	    case 9:
		    result = session.GetOneShotsInRow();
		    break;
	    case 10:
		    result = session.GetMissionsWithSameWeaponCategory(16);
		    break;
	    case 11:
		    result = session.GetKillsBeforeTakeCoverInMission();
		    break;
	    case 12:
		    result = session.GetOneShots();
		    break;
	    case 13:
		    result = session.GetMissionsCompleteWithoutPlayerTakeCover();
		    break;
	    case 14:
		    result = session.GetMissionsWithHeadshotsOnly();
		    break;
	    case 15:
		    result = session.GetHeadshotsByWeaponType(1);
		    break;
	    case 16:
		    result = session.GetBossKillsWithHeadshotsWOScope();
		    break;
	    case 17:
		    result = session.GetMissionsWithoutEnemyGettingCover();
		    break;
	    case 18:
		    result = session.GetNonScopeBossHeadshotsWhileEscaping();
		    break;
	    case 19:
		    result = session.GetAmbushWithoutMiss();
		    break;
	    case 20:
		    result = session.GetMissionsCompletedFor30Seconds();
		    break;
	    case 21:
		    result = session.GetKillsOutOfRange();
		    break;
	    case 22:
		    result = session.GetMissionsCompletedFor30Seconds();
		    break;
	    case 23:
		    result = session.GetMissionsWithSameWeaponCategory(16);
		    break;
	    case 24:
		    result = session.GetHeadshotsInRow();
		    break;
	    case 25:
		    result = session.GetMissionsWithHeadshotsOnly();
		    break;
	    case 26:
		    result = session.GetKillsByWeaponType(4);
		    break;
	    case 27:
		    result = session.GetKillsByWeaponType(16);
		    break;
	    case 28:
		    result = session.GetKillsOutOfRange();
		    break;
	    case 29:
		    result = session.GetOneShots();
		    break;
	    case 30:
		    result = session.GetHeadshotsByWeaponType(1);
		    break;
	    case 31:
		    result = session.GetAmbushWithoutMiss();
		    break;
	    case 32:
		    result = session.GetMissionsWithoutEnemyGettingCover();
		    break;
	    case 33:
		    result = session.GetMissionsWithSameWeaponCategory(16);
		    break;
	    case 34:
		    result = session.GetOneShotsInRow();
		    break;
	    case 35:
		    result = session.GetMissionsWithHeadshotsOnly();
		    break;
	    case 36:
		    result = session.GetMissionsWithoutMedkitsUsed();
		    break;
	    case 37:
		    result = session.GetMissionsCompleteWithoutPlayerTakeCover();
		    break;
	    case 38:
		    result = session.GetKillsOutOfRange();
		    break;
	    case 39:
		    result = session.GetOneShots();
		    break;
	    case 40:
		    result = session.GetKillsBeforeTakeCoverInMission();
		    break;
	    case 41:
		    result = session.GetHeadshotsByWeaponType(1);
		    break;
	    case 42:
		    result = session.GetKillsByWeaponType(4);
		    break;

	    }

	    return result;
    }

    public int GetId()
    {
	    return m_id;
    }

    public int GetDay()
    {
	    return m_day;
    }

    public int GetChallengeCompletionTimeSec()
    {
	    return m_challengeCompletionTimeSec;
    }

    public XString GetName()
    {
	    return m_name;
    }

    /// <summary>
    /// The reward getters call UpdateRewards first, so the solo XP and first-friend currency they
    /// return always follow the current player level and coefficient. That needs pSoloItem and
    /// pX1Item to be non-null.
    /// </summary>
    public SChallengeReward GetSoloReward()
    {
	    UpdateRewards();
	    return m_pReward.pSoloItem;
    }

    public SChallengeReward GetX1Reward()
    {
	    UpdateRewards();
	    return m_pReward.pX1Item;
    }

    public SChallengeReward GetX2Reward()
    {
	    UpdateRewards();
	    return m_pReward.pX2Item;
    }

    public int GetFinishTime()
    {
	    return m_finishTimeSec;
    }

    public void SetFinishTime( int finishTimeSec )
    {	
	    m_finishTimeSec = finishTimeSec;
    }

    /// <summary>
    /// Starting a new run clears the invite list, so friends from a previous run are not messaged
    /// on this completion.
    /// </summary>
    public void Start( int finishTimeSec )
    {
	    SetFinishTime(finishTimeSec);
	    m_isActive = true;

	    m_invitedFriends.RemoveAllElements();
	    App.ChallengeManager().Save();
    }

    public void Finish()
    {
	    m_isActive = false;
    }

    public bool IsActive()
    {
	    return m_isActive;
    }

    public void Update()
    {
    }

    /// <summary>
    /// Writes straight into pParent instead of a child node. The keys, including the spelling
    /// "isAcive", must match the ones Load reads, or the saved state is lost.
    /// </summary>
    public void Save( XDictionary pParent )
    {
	    XDictionary node;
	    node = pParent;
	    node.AddBool("isAcive", m_isActive);
	    node.AddInt("finishTime",m_finishTimeSec);

	    //solo
	    XDictionary inNode = new XDictionary();
	    // Flags are stored as 1/0 ints; Load reads them back through ToBool.
	    inNode.AddInt("isAwarded",m_pReward.pSoloItem.isAwarded?1:0);
	    node.AddDict("solo_reward",inNode);
	    inNode = null;

	    //x1
	    XDictionary inNode1 = new XDictionary();
	    inNode1.AddInt("isAwarded",m_pReward.pX1Item.isAwarded?1:0);
	    // A friend id of -1 is written for a free slot, and Load restores it as free.
	    inNode1.AddInt("friendId",m_x1FriendId);
	    node.AddDict("x1_reward",inNode1);
	    inNode1 = null;

	    //x2
	    XDictionary inNode2 = new XDictionary();
	    inNode2.AddInt("isAwarded",m_pReward.pX2Item.isAwarded?1:0);
	    inNode2.AddInt("friendId",m_x2FriendId);
	    node.AddDict("x2_reward",inNode2);
	    inNode2 = null;

	    SaveInvitedFriends(node);
    }

    /// <summary>
    /// A null root leaves the state as built. Each reward sub-dictionary must exist, because
    /// GetAttributeValueOrUseDefault asserts on a null node. Missing attributes fall back to "0"
    /// (false) or "-1" (free slot).
    /// </summary>
    public void Load( XDictionary pRoot )
    {
	    XDictionary node = pRoot;

	    if(node != null)
	    {
		    //solo
		    XDictionary inNode =  node.Dict("solo_reward");
		    m_pReward.pSoloItem.isAwarded = CXmlHelper.GetAttributeValueOrUseDefault(inNode,"isAwarded",(XString)"0").ToBool();

		    m_isActive = CXmlHelper.GetAttributeValueOrUseDefault(node,"isAcive",(XString)"0").ToBool();
		    m_finishTimeSec = CXmlHelper.GetAttributeValueOrUseDefault(node,"finishTime",(XString)"0").ToInt();
		    
		    //x1
		    XDictionary inNode1 = node.Dict("x1_reward");
		    m_pReward.pX1Item.isAwarded = CXmlHelper.GetAttributeValueOrUseDefault(inNode1,"isAwarded",(XString)"0").ToBool();
		    m_x1FriendId = CXmlHelper.GetAttributeValueOrUseDefault(inNode1,"friendId",(XString)"-1").ToInt();
		    
		    //x2
		    XDictionary inNode2 = node.Dict("x2_reward");
		    m_pReward.pX2Item.isAwarded = CXmlHelper.GetAttributeValueOrUseDefault(inNode2,"isAwarded",(XString)"0").ToBool();
		    m_x2FriendId = CXmlHelper.GetAttributeValueOrUseDefault(inNode2,"friendId",(XString)"-1").ToInt();

		    LoadInvitedFirends(node);
	    }
    }

    /// <summary>
    /// Pays the slot chosen by GetRewardForFriend. The first free slot is claimed for the friend,
    /// and the analytics event tells first from second. With both slots held by other friends the
    /// reward is null: nothing is paid, the method returns false, and the state is still saved.
    /// </summary>
    public bool FriendCompleteChallenge(int friendId)
    {
	    bool isSuccess = false;
	    SChallengeReward pReward = GetRewardForFriend(friendId);

	    if(pReward != null)
	    {
		    if( m_x1FriendId == -1 )
		    { 
			    m_x1FriendId = friendId;
                CGameAnalytics.logChalengeCompleted(CGameAnalytics.EChallengeCompleteState.FIRST_FRIEND_COMPLETE_CHALLENGE);
		    }		
		    else if( m_x2FriendId == -1 && m_x1FriendId != friendId )
		    {
			    m_x2FriendId = friendId;
                CGameAnalytics.logChalengeCompleted(CGameAnalytics.EChallengeCompleteState.SECOND_FRIEND_COMPLETE_CHALLENGE);
		    }

		    GiveReward(pReward);

		    pReward.isAwarded = true;
		    isSuccess = true;
	    }

	    App.ChallengeManager().Save();

	    return isSuccess;
    }

    /// <summary>
    /// A friend keeps the slot they already hold. For example, friend 7 completes first and gets
    /// the x1 reward, then friend 9 gets x2, and a later call for friend 7 resolves to x1 again. A
    /// third distinct friend gets null.
    /// </summary>
    public SChallengeReward GetRewardForFriend(int friendId)
    {
	    if(m_x1FriendId == -1 || m_x1FriendId == friendId)
		    return GetX1Reward();
	    else if(m_x2FriendId == -1 || m_x2FriendId == friendId)
		    return GetX2Reward();
	    return null;
    }

    /// <summary>
    /// Describes a reward by its first non-zero kind in the order XP, soft, credits, item. This
    /// order differs from GiveReward, which pays every non-zero kind. An empty reward gives an
    /// empty string.
    /// </summary>
    public XString GetRewardString( SChallengeReward pReward )
    {
	    if(pReward.xpRewardAmount > 0)
		    return XString.Format(Window.ResString("IDS_CHALLENGE_REWARD_XP"),pReward.xpRewardAmount);
	    else if(pReward.softRewardAmount > 0)
		    return XString.Format(Window.ResString("IDS_CHALLENGE_REWARD_SOFT"),pReward.softRewardAmount);
	    else if(pReward.hardRewardAmount > 0)
		    return XString.Format(Window.ResString("IDS_CHALLENGE_REWARD_CREDITS"), pReward.hardRewardAmount);
	    else if(pReward.pItemManager != null)
	    {
		    CItem pItem = pReward.pItemManager.getItemById(pReward.itemId);

            GlobalFunctions.ASSERT(pItem != null, "Can't find reward item");

            return pItem.getName();

	    }

	    return (XString)"";
    }

    /// <summary>
    /// DoOverride runs only when the override manager's change mark differs from the cached one.
    /// Because m_overrideMark starts at 0, the first call applies overrides whenever the mark is
    /// non-zero. The result is true only if an override attribute was found.
    /// </summary>
    public bool CheckOverride()
    {
	    COverrideManager overrideManager = App.OverrideManager();
	    if ( ((COverrideManager) overrideManager).changesMark() != m_overrideMark )
	    {
		    m_overrideMark = overrideManager.changesMark();
    		
		    return DoOverride(overrideManager, GetUIDString());
	    }

	    return false;
    }

    #region private methods

    private lua_State GetLuaState()
    {
	    return m_pLuaState;
    }

    private lua_State OpenLuaState()
    {
	    return null;
    }

    private void CloseLuaState( lua_State pLuaState )
    {
    }
    private void RegisterNativeClasses(lua_State pLuaState)
    {
    }

    /// <summary>
    /// Turns per-mission kill counts into "missions without enemy cover". Id 17 needs 10 kills
    /// before an enemy takes cover, and id 32 needs 7. Each time that count is reached, one mission
    /// is credited and the kill count is reset. Two credited missions complete the challenge.
    /// </summary>
    private void CallExternalCheckFunc()
    {
	    CChallengeStats challengeStats = DRADARIA_Player.GetInstance().GetChallengeStats();

	    switch(m_id)
	    {
	    case 17: //Enemy Getting in Cover
		    if(challengeStats.GetKillsBeforeTakeCoverInMission() >= 10)
		    {
			    challengeStats.AddMissionsWihoutEnemyGettingCover(1);
			    challengeStats.ResetKillsBeforeTakeCoverInMission();
		    }

		    if(challengeStats.GetMissionsWithoutEnemyGettingCover() >= 2)
			    OnComplete();
		    break;
	    case 32:
		    if(challengeStats.GetKillsBeforeTakeCoverInMission() >= 7)
		    {
			    challengeStats.AddMissionsWihoutEnemyGettingCover(1);
			    challengeStats.ResetKillsBeforeTakeCoverInMission();
		    }

		    if(challengeStats.GetMissionsWithoutEnemyGettingCover() >= 2)
			    OnComplete();
		    break;
	    }
    }
    private bool FindExternalCheckFunc()
    {
	    return m_id == 17 || m_id == 32;
    }

    /// <summary>
    /// Each attribute is required, since GetAttributeValue asserts when one is missing. The name
    /// attribute is a resource key that is turned into display text here.
    /// </summary>
    private void ParseRoot(XDictionary pRoot)
    {
	    m_id = CXmlHelper.GetAttributeValue(pRoot, "id").ToInt();
	    m_name = (XString)Window.ResString((string)CXmlHelper.GetAttributeValue(pRoot, "name"));
	    m_goalValue = CXmlHelper.GetAttributeValue(pRoot, "goal_value").ToInt();
	    m_day = CXmlHelper.GetAttributeValue(pRoot, "day").ToInt();	
	    m_difficultyCoef = CXmlHelper.GetAttributeValue(pRoot, "difficulty_coef").ToFloat();

	    m_softCurrencyCap = CXmlHelper.GetAttributeValue(pRoot, "soft_reward_cap").ToInt();
    }

    /// <summary>
    /// For solo and x1, only the presence of the node is checked; their amounts are computed, not
    /// read from it. Only the x2 node's contents are parsed. A missing node leaves that slot null.
    /// </summary>
    private void ParseRewards(XDictionary pRoot)
    {	
	    m_pReward = new SReward();
	    XDictionary pRewardNode;
	    pRewardNode = pRoot.Dict((string)"solo_reward");
        GlobalFunctions.ASSERT(pRewardNode != null, "Can't find solo reward node");

	    if(pRewardNode != null)
	    {
		    m_pReward.pSoloItem = CreateEmptyReward();
		    // The solo image is stored as a literal id, while ParseReward resolves images through
		    // App.RM().
		    m_pReward.pSoloItem.imageId = "IDB_COOP_EXP_ICON";

		    m_pReward.pSoloItem.xpRewardAmount = CalculateSoloReward();
	    }

	    pRewardNode = pRoot.Dict((string)"x1_reward");
        GlobalFunctions.ASSERT(pRewardNode != null, "Can't find x1 reward node");

        if (pRewardNode != null)
	    {
		    m_pReward.pX1Item = CreateEmptyReward();
		    m_pReward.pX1Item.imageId = "IDB_COOP_SOFT_CURRENCY_ICON";

		    m_pReward.pX1Item.softRewardAmount = CalculateX1Reward();
	    }

	    pRewardNode = pRoot.Dict((string)"x2_reward");
        GlobalFunctions.ASSERT(pRewardNode != null, "Can't find x2 reward node");

        if(pRewardNode != null)
	    {
		    m_pReward.pX2Item = ParseReward( pRewardNode );
	    }
    }

    private void ParseScript( XDictionary pRoot, lua_State pLuaState )
    {
    }

    /// <summary>
    /// Every kind of reward node present is read into one reward. Each node overwrites imageId, so
    /// when several exist the last one in the order xp, cash, soft, item sets the image.
    /// </summary>
    private SChallengeReward ParseReward(XDictionary pRoot)
    {
	    SChallengeReward pReward = CreateEmptyReward();

	    XDictionary pXpRewardNode = pRoot.Dict((string)"xp_reward");
	    if(pXpRewardNode != null)
	    {	
		    pReward.xpRewardAmount = CXmlHelper.GetAttributeValue(pXpRewardNode, "amount").ToInt();
		    XString imageName = CXmlHelper.GetAttributeValue(pXpRewardNode, "image");
		    pReward.imageId = App.RM().getResourceID((string)imageName);
	    }

	    XDictionary pCashRewardNode = pRoot.Dict((string)"cash_reward");
	    if(pCashRewardNode != null)
	    {	
		    pReward.hardRewardAmount = CXmlHelper.GetAttributeValue(pCashRewardNode, "amount").ToInt();
		    XString imageName = CXmlHelper.GetAttributeValue(pCashRewardNode, "image");
		    pReward.imageId = App.RM().getResourceID((string)imageName);
	    }

	    XDictionary pSoftRewardNode = pRoot.Dict((string)"soft_reward");
	    if(pSoftRewardNode != null)
	    {	
		    pReward.softRewardAmount = CXmlHelper.GetAttributeValue(pSoftRewardNode, "amount").ToInt();
		    XString imageName = CXmlHelper.GetAttributeValue(pSoftRewardNode, "image");
		    pReward.imageId = App.RM().getResourceID((string)imageName);
	    }

	    XDictionary pItemRewardNode = pRoot.Dict((string)"item_reward");
	    if(pItemRewardNode != null)
	    {
		    XString itemType = CXmlHelper.GetAttributeValue(pItemRewardNode, "item_type");
    		
		    pReward.pItemManager = App.GetItemManagerByName((string)itemType);
		    pReward.itemId = CXmlHelper.GetAttributeValue(pItemRewardNode, "item_id").ToInt();
		    XString imageName = CXmlHelper.GetAttributeValue(pItemRewardNode, "image");
		    pReward.imageId = App.RM().getResourceID((string)imageName);
		    pReward.itemRewardAmount = CXmlHelper.GetAttributeValue(pItemRewardNode, "amount").ToInt();
	    }

	    return pReward;
    }

    /// <summary>
    /// ResetReward leaves imageId untouched, so a fresh reward's image stays at the
    /// SChallengeReward default.
    /// </summary>
    private SChallengeReward CreateEmptyReward()
    {
	    SChallengeReward pReward = new SChallengeReward();
	    ResetReward(pReward);
	    return pReward;
    }

    private void ResetReward( SChallengeReward pReward )
    {	
	    pReward.xpRewardAmount = 0;
	    pReward.hardRewardAmount = 0;
	    pReward.softRewardAmount = 0;
	    pReward.itemRewardAmount = 0;
	    pReward.itemId = 0;
	    pReward.pItemManager = null;
	    pReward.isAwarded = false;
    }

    /// <summary>
    /// Pays every non-zero part, so a reward with both XP and credits gives both. An item reward
    /// only marks the item available; itemRewardAmount is not used here.
    /// </summary>
    private void GiveReward( SChallengeReward pReward )
    {
	    if(pReward.xpRewardAmount > 0)
	    {
		    DRADARIA_Player.GetInstance().AddXp(pReward.xpRewardAmount);
	    }
	    if(pReward.softRewardAmount > 0)
	    {
		    DRADARIA_Player.GetInstance().AddMoney(pReward.softRewardAmount);
	    }
	    if(pReward.hardRewardAmount > 0)
	    {
		    DRADARIA_Player.GetInstance().AddCredits(pReward.hardRewardAmount);
	    }
	    if(pReward.pItemManager != null)
	    {
		    CItem pItem = pReward.pItemManager.getItemById(pReward.itemId);
			GlobalFunctions.ASSERT(pItem != null, "Can't find reward item");
		    pItem.setAvailable(true);
	    }
    }

    /// <summary>
    /// XP is the gap between the next level's and the current level's max XP, divided by 63 +
    /// 2·level and scaled by the coefficient. For example, level 5 with a gap of 1000 and a
    /// coefficient of 1.5 gives 1.5 × 1000 / 73 ≈ 20.5 before MathLib.Round. At level 1 or below
    /// the result is 0.
    /// </summary>
    private int CalculateSoloReward()
    {
	    float currentLvl = DRADARIA_Player.GetInstance().GetLvl();

	    if(currentLvl > 1)
	    {
		    float xpForCurrentLvl = App.ProgressSystem().GetMaxXPForLevel((int)currentLvl + 1);
		    float xpForLastLvl = App.ProgressSystem().GetMaxXPForLevel((int)currentLvl);		
		    return MathLib.Round(m_difficultyCoef * ((xpForCurrentLvl - xpForLastLvl)/(63f + currentLvl*2f)));
	    }

    	return 0;
    }

    /// <summary>
    /// Four times the solo XP, capped by the data's soft_reward_cap. For example, solo 21 gives 84,
    /// and a cap of 50 reduces it to 50.
    /// </summary>
    private int CalculateX1Reward()
    {
	    return MathLib.Min(CalculateSoloReward() * 4, m_softCurrencyCap);
    }

    /// <summary>
    /// Negative ids are ignored. Otherwise the local user's friend list is scanned for the matching
    /// client id, and a push message is sent carrying the challenge id and a localised text with
    /// the sender's nickname and the challenge name.
    /// </summary>
    private void SendCompletionMessage(int friendid)
    {
	    if(friendid >= 0)
	    {
		    CNGSLocalUser lu = CNGS.GetInstance().GetLocalUser();
		    CNGSRemoteUserList pList = lu.getFriendList();

		    for(int i=0; i < pList.size(); i++ )
		    {
			    CNGSRemoteUser pUser = pList.getElementAt(i);
				
			    if( pUser.GetClientID() == friendid )
			    {
				    XString idStr = XString.Format("%i", m_id.ToString() ); 
				    CObjectMapString objectData= new CObjectMapString((CStrWChar)idStr.ToChar());

				    XString text = XString.Format(Window.ResString("IDS_CHALLENGE_COMPLETE_PUSH_TEXT"), ((CStrChar)lu.GetNickName()).ToString(), GetName().ToChar());
				    XString btnText = (XString)Window.ResString("IDS_CHALLENGE_PUSH_BUTTON");

				    // The message is handed to SendMessage with this caching time and handler id.
				    const int cachingTime = 60 * 60 * 24; // 1 day in seconds
				    const long pushChallengeCompleteHandlerId = 1011;

				    pUser.SendMessage((CObjectMapValue)objectData, (uint)cachingTime, pushChallengeCompleteHandlerId, true, new CNGSPushNotificationDetails(text.ToChar(), btnText.ToChar()));

			    }
		    }
	    }
    }

    private void SendCompletionMessageToFriends()
    {
	    for(int i=0; i<m_invitedFriends.Size(); i++)
	    {
		    SendCompletionMessage(m_invitedFriends.ElementAt(i));
	    }
    }

    /// <summary>
    /// ObtainElement reuses an existing "invited_friends" node, so friend entries are appended to
    /// whatever that node already holds.
    /// </summary>
    private void SaveInvitedFriends( XDictionary pParent  )
    {
	    XDictionary pInvitedNode = CXmlHelper.ObtainElement(pParent, (XString)"invited_friends");

	    for( int i = 0; i<m_invitedFriends.Size(); ++i )
	    {
		    int id = m_invitedFriends.ElementAt(i);
    		
		    XDictionary pfriendNode  = new XDictionary();
		    pfriendNode.AddInt("id", id);
	    	
		    pInvitedNode.AddListItem("friend",pfriendNode);

	    }
    }

    /// <summary>
    /// The list is cleared before reading, so it mirrors the saved data exactly. Entries with a
    /// missing id come back as -1 and are skipped.
    /// </summary>
    private void LoadInvitedFirends(XDictionary pRoot) 
    {
	    m_invitedFriends.RemoveAllElements();

	    XDictionary pInvitedNode = pRoot.Dict("invited_friends");
	    if( pInvitedNode != null )
	    {
		    int count = pInvitedNode.ItemCount("friend");
		    for (int i = 0; i < count; i++) 
		    {
                XDictionary pfriend = pInvitedNode.GetListItem("friend", i);
			    int friendId = CXmlHelper.GetAttributeValueOrUseDefault(pfriend, "id", (XString)"-1").ToInt();
			    if(friendId != -1)
				    m_invitedFriends.AddElement(friendId);
		    }
	    }
    }

    /// <summary>
    /// Only the solo XP and first-friend currency are recomputed; the x2 reward changes only
    /// through overrides.
    /// </summary>
    private void UpdateRewards()
    {
	    m_pReward.pSoloItem.xpRewardAmount = CalculateSoloReward();
	    m_pReward.pX1Item.softRewardAmount = CalculateX1Reward();
    }	

    /// <summary>
    /// Builds the key that override attributes are looked up under, from the challenge id.
    /// </summary>
    private XString GetUIDString()
    {
	    return XString.Format((string)"challenge_{0}", GetId());
    }    

    /// <summary>
    /// The "reward" override reshapes only the x2 reward, by type cash, soft or item. An
    /// unrecognised type still counts as found. A difficulty_coef override takes effect at the next
    /// UpdateRewards.
    /// </summary>
    private bool DoOverride(COverrideManager overrideManager, XString uidString)
    {
	    bool bFound = false;

	    CStrWChar pRewardType = new CStrWChar();
	    if ( overrideManager.FindStringAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "reward", out pRewardType) ) 
	    {
		    if (((CStrChar) pRewardType) == "cash")
		    {
			    this.DoOverrideCashReward(m_pReward.pX2Item, overrideManager, uidString);
		    }
		    else if (((CStrChar) pRewardType) == "soft")
		    {
			    this.DoOverrideSoftReward(m_pReward.pX2Item, overrideManager, uidString);
		    }
		    else if (((CStrChar) pRewardType) == "item")
		    {
			    this.DoOverrideItemReward(m_pReward.pX2Item, overrideManager, uidString);
		    }

		    bFound = true;
	    }

	    CStrWChar pFindOverride = new CStrWChar();
	    if ( overrideManager.FindStringAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "difficulty_coef", out pFindOverride) ) 
	    {
		    m_difficultyCoef = new XString(((CStrChar) pFindOverride).ToString()).ToFloat();
		    bFound = true;
	    }

	    return bFound;
    }
    private bool DoOverrideCashReward(SChallengeReward pReward, COverrideManager overrideManager, XString uidString)
    {
	    bool bFound = false;

	    // A reward of another kind is cleared first, so a switch to cash does not also keep its
	    // old XP, soft or item parts. An existing cash reward keeps its fields and only has them
	    // overwritten.
	    if ( pReward.hardRewardAmount == 0 ) 
		    this.ResetReward(pReward);

	    ulong nFindOverride;
	    if ( overrideManager.FindIntAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "amount", out nFindOverride) ) 
	    {
		    // The override value arrives as ulong and is narrowed to int.
		    pReward.hardRewardAmount = (int) nFindOverride;
		    bFound = true;
	    }

	    CStrWChar pFindOverride = new CStrWChar();
	    if ( overrideManager.FindStringAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "image", out pFindOverride) )
	    {
		    pReward.imageId = App.RM().getResourceID(((CStrChar) pFindOverride).ToString());
		    bFound = true;
	    }

	    return bFound;
    }

    private bool DoOverrideSoftReward(SChallengeReward pReward, COverrideManager overrideManager, XString uidString)
    {
	    bool bFound = false;

	    // As with cash, a reward that is not already soft currency is reset before the override is
	    // applied.
	    if ( pReward.softRewardAmount == 0 ) 
		    this.ResetReward(pReward);

	    ulong nFindOverride;
	    if ( overrideManager.FindIntAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "amount", out nFindOverride) ) 
	    {
		    pReward.softRewardAmount = (int) nFindOverride;
		    bFound = true;
	    }

	    CStrWChar pFindOverride = new CStrWChar();
	    if ( overrideManager.FindStringAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "image", out pFindOverride) )
	    {
		    pReward.imageId = App.RM().getResourceID(((CStrChar) pFindOverride).ToString());
		    bFound = true;
	    }

        return bFound;
    }

    private bool DoOverrideItemReward(SChallengeReward pReward, COverrideManager overrideManager, XString uidString)
    {
	    bool bFound = false;

	    // A reward with no item manager is reset first, so XP and currency parts do not survive
	    // the switch to an item reward.
	    if ( pReward.pItemManager == null ) 
		    this.ResetReward(pReward);

	    CStrWChar pFindOverride = new CStrWChar();

	    if ( overrideManager.FindStringAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "item_type", out pFindOverride) ) 
	    {
		    pReward.pItemManager = App.GetItemManagerByName(((CStrChar) pFindOverride).ToString());
		    bFound = true;
	    }

	    ulong nFindOverride;
	    if ( overrideManager.FindIntAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "amount", out nFindOverride) ) 
	    {
		    pReward.itemRewardAmount = (int) nFindOverride;
		    bFound = true;
	    }

	    if ( overrideManager.FindIntAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "item_id", out nFindOverride) ) 
	    {
		    pReward.itemId = (int) nFindOverride;
		    bFound = true;
	    }

	    pFindOverride = new CStrWChar();
	    if ( overrideManager.FindStringAttribute((CStrWChar) uidString.ToChar(), (CStrWChar) "image", out pFindOverride) )
	    {
		    pReward.imageId = App.RM().getResourceID(((CStrChar) pFindOverride).ToString());
		    bFound = true;
	    }

	    return bFound;
    }
    #endregion

    #region private Data

    /// <summary>
    /// Selects both the progress stat in GetCurrProgress and the custom check, and forms the
    /// override key.
    /// </summary>
    private int m_id;
    private XString m_name = new XString();
    private int m_goalValue;
    private int m_finishTimeSec;
    private int m_challengeCompletionTimeSec;
    /// <summary>
    /// The three reward slots. The solo and x1 slots must be non-null for UpdateRewards, Save and
    /// Load.
    /// </summary>
    private SReward m_pReward;
    private bool m_isActive;
    private bool m_isHaveCheckFunc;
    private CVector<int> m_invitedFriends = new CVector<int>();
    /// <summary>
    /// Friend holding the first or second reward slot; -1 means the slot is free.
    /// </summary>
    private int m_x1FriendId;
    private int m_x2FriendId;
    private int m_day;
    private float m_difficultyCoef;
    /// <summary>
    /// Last override change mark that was applied; compared in CheckOverride.
    /// </summary>
    private uint m_overrideMark;

    /// <summary>
    /// Upper bound for the first-friend soft reward, read from soft_reward_cap.
    /// </summary>
    private int m_softCurrencyCap;

    private lua_State m_pLuaState;

    private class SReward
    {
	    public SChallengeReward pSoloItem;
	    public SChallengeReward pX1Item;
	    public SChallengeReward pX2Item;
    }

    #endregion
};
