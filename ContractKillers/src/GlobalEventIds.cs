/*
 * Gathers event identifiers as public const uint fields on a static class, which can't be
 * instantiated and holds no mutable state, so callers only read these values. Being const, each
 * value is copied into the calling code at compile time and may serve as a case label in a switch,
 * so a changed value reaches a caller only when that caller is rebuilt. Blank lines and a few
 * section comments group the entries, but no code ties a group to a range of values.
 * SUPPORT_DEBUG_INFO is defined first because C# accepts #define only before any other code in a
 * file, and the symbol applies to this file alone.
 */
#define SUPPORT_DEBUG_INFO

//-----------------------------------------------------------------
/// <summary>
/// Ids of the events. Each entry has a unique id to aid in tracking and
/// uniquely identifying an event.
/// </summary>

public static class GlobalEventIds
{
    /// <summary>
    /// Each value is written out in full, so adding, removing or reordering entries never changes
    /// another entry's value, unlike enum members that count up implicitly; the order of lines in
    /// this class means nothing to the code.
    /// </summary>
    public const uint EventId_Back                    = 1599225049u;
    /// <summary>
    /// The four bar ids lie far apart, from 879522598 for credits to 3524645490 for scans, so no
    /// range test can tell that an event belongs to this set; each one has to be matched by its own
    /// constant.
    /// </summary>
    public const uint EventId_EnergyBarPressed        = 2486790502u;
    public const uint EventId_ScansBarPressed         = 3524645490u;
    public const uint EventId_MoneyBarPressed         = 3436865650u;
    public const uint EventId_CreditsBarPressed       = 879522598u;
    public const uint EventId_ShowAdColonyVideo = 1912075794u;
    public const uint EventId_ShowPlayheaven = 1912075797u;

    /// <summary>
    /// Test locations 01 to 06 count down by one, from 118274494 to 118274489, but 07 is 118272273
    /// rather than 118274488, so the id for location n can't be computed as 01 minus (n - 1); code
    /// has to name each constant.
    /// </summary>
    public const uint EventId_StartTestLocation01     = 118274494u;
    public const uint EventId_StartTestLocation02     = 118274493u;
    public const uint EventId_StartTestLocation03     = 118274492u;
    public const uint EventId_StartTestLocation04     = 118274491u;
    public const uint EventId_StartTestLocation05     = 118274490u;
    public const uint EventId_StartTestLocation06     = 118274489u;
    public const uint EventId_StartTestLocation07     = 118272273u;

    /// <summary>
    /// This id (3695319464) is separate from EventId_FriendGatedMission (4167327657) further down,
    /// so raising one never reaches a listener that tests for the other.
    /// </summary>
    public const uint EventId_StartFriendGatedMission = 3695319464u;

    /// <summary>
    /// The map dialog has its own Ok, Cancel and Extra ids, and they share no value with
    /// EventId_OkButton, EventId_CancelButton and EventId_ExtraButton further down, so a handler
    /// for those generic buttons does not see these.
    /// </summary>
    public const uint EventId_GPSMapDialogOk          = 627042559u;
    public const uint EventId_GPSMapDialogCancel      = 3895704675u;
    public const uint EventId_GPSMapDialogExtra       = 4270108900u;

    /// <summary>
    /// EventId_Cancel, EventId_CancelButton (945448219) and EventId_CancelPressed (2547465575) hold
    /// three different values, so a listener has to test the exact one its sender raises.
    /// </summary>
    public const uint EventId_Cancel = 39290172u;
    public const uint EventId_TargettingMissionFriendSelected = 2481473497u;

    /// <summary>
    /// All of these button ids are plain uint values, so swapping two literals would send one
    /// button's press to another button's handler with no compile error; only the number reaches
    /// the code that receives it.
    /// </summary>
    public const uint EventId_ViewChallengesButton    = 2033819196u;
    public const uint EventId_BountiesButton          = 756681649u;
    public const uint EventId_ShopButton              = 2219982272u;
    public const uint EventId_FactionsButton          = 2639622247u;
    public const uint EventId_FriendsButton           = 935558566u;
    public const uint EventId_BadgesButton            = 660239807u;
    public const uint EventId_StatsButton             = 928175800u;
    public const uint EventId_GlobalNavButton         = 3556472086u;
    public const uint EventId_TrophiesButton          = 744928369u;
    public const uint EventId_CareerButton            = 643458269u;
    public const uint EventId_ChangeAvatarButton      = 507724962u;

    /// <summary>
    /// Slot values don't follow name order: weapon slot 1 is 1773488455 and slot 2 is 1773488452,
    /// while gear slot 1 (913680544) is below gear slot 2 (913680547). The id for slot n can't be
    /// derived by adding n to a base.
    /// </summary>
    public const uint EventId_WeaponSlot1         = 1773488455u;
    public const uint EventId_WeaponSlot2         = 1773488452u;
    public const uint EventId_GearSlot1           = 913680544u;
    public const uint EventId_GearSlot2           = 913680547u;

    public const uint EventId_SwapWeapons         = 1362529669u;

    public const uint EventId_AddCreditsButton    = 800807u;

    public const uint EventId_ShopInfo            = 2404875668u;

    public const uint EventId_WeaponFilterPressed = 518250272u;
    public const uint EventId_OtherFilterPressed  = 2502076564u;

    /// <summary>
    /// EventId_ShowPlayhaven (1912076004) and EventId_ShowPlayheaven (1912075797) are two constants
    /// with different values, so a sender using one and a receiver testing the other never match.
    /// </summary>
    public const uint EventId_ShowPlayhaven = 1912076004u;

    public const uint EventId_ScrollMovedToNextPage  = 141824676u;
    public const uint EventId_ScrollMovedToPrevPage  = 4272296613u;
    public const uint EventId_ScrollToBeyound        = 594053606u;
    public const uint EventId_ScrollLeftButton       = 1142659624u;
    public const uint EventId_ScrollRightButton      = 3033048874u;
    public const uint EventId_UpdateItemLabel         = 2180519458u;

    public const uint EventId_ShopItemInfoWindowWasClosed = 2290145149u;

    /// <summary>
    /// These buy ids are distinct from EventId_BuyPressed (4266477638) and
    /// EventId_BuyFullGameCommand, so each purchase path is told apart only by which constant is
    /// raised.
    /// </summary>
    public const uint EventId_BuyIAP        = 38985024u;
    public const uint EventId_BuyWeapon     = 3356715212u;
    public const uint EventId_BuyGear       = 1388909422u;
    public const uint EventId_BuyAmmo       = 1388936115u;
    public const uint EventId_BUY_CREDITS   = 2487474975u;
    public const uint EventId_GET_CREDITS = 2487475986u;
    public const uint EventId_BUY_POINTS = 3362387809u;

    public const uint EventId_EquipButton       = 1499075744u;

    public const uint EventId_TutorialFinished = 1034293593u;

    public const uint EventId_ItemButtonPressed  = 2353785u;
    public const uint EventId_MainItemButtonPressed  = 2513181107u;

    public const uint EventId_UpgadeSave         = 387995939u;
    public const uint EventId_UpgadeCancel         = 559850283u;
    public const uint EventId_UpgradeWeapon      = 546375385u;
    public const uint EventId_UpdateWeaponBar      = 2483799651u;
    public const uint EventId_UpdateWeaponCaption      = 3345447829u;
    public const uint EventId_UpdateWeaponImage      = 198031201u;

    public const uint EventId_AdColony_DisableFeaturedInstall = 5447855u;

    /// <summary>
    /// OnViewVideoDialogAccepted and OnViewVideoDialogDeclined carry no EventId_ prefix, and
    /// Eventid_ButtonClickHere and EVentId_WidgetUnpause differ from it in letter case, so a
    /// case-sensitive search for EventId_ misses these four.
    /// </summary>
    public const uint OnViewVideoDialogAccepted = 4270795148u;
    public const uint OnViewVideoDialogDeclined = 2827461516u;


    public const uint EventId_EventIdAvatarButton = 1716654844u;

    public const uint EventId_CheckBoxSelected = 227980973u;
    public const uint EventId_CheckBoxDeselected = 1599654760u;

    public const uint EventId_EqupWindowCancel = 2164595508u;
    public const uint EventId_EqupWindowOk          = 3132754117u;

    public const uint EventId_ButtonSlot1           = 1968363318u;
    public const uint EventId_ButtonSlot2            = 1968297782u;
    public const uint EventId_ButtonSkip            = 2696085u;

    public const uint Eventid_ButtonClickHere = 37062022u;

    public const uint EventId_LoadNextFriends = 2312872172u;

    public const uint EventId_FriendsGuildButtonPressed = 32482045u;

    public const uint EventId_ShowSendGiftBack = 1638603741u;
    public const uint EventId_ShowFriendsGuildTab = 2722463150u;

    public const uint EventId_IncentivizedInvitePressed = 1098185223u;
    public const uint EventId_GiftIncentivizedAccepted = 4171392587u;

    public const uint EventId_ImportantDialogOkPressed = 534625896u;
    public const uint EventId_BuyPressed = 4266477638u;

    public const uint EventId_CheatButton      = 1616037757u;
    public const uint EventId_CheatGet200kCash = 1297700715u;
    public const uint EventId_CheatGet2kCredits = 388185362u;
    public const uint EventId_CheatNextLvl     = 136795450u;
    public const uint EventId_CheatWinScene    = 522236132u;
    public const uint EventId_CheatNextBounty  = 1168857531u;
    public const uint EventId_CheatFlushInformantsTimers = 4163327272u;

    /// <summary>
    /// Camera cheats 01 to 04 climb by one, from 1462214993 to 1462214996, so 01 + (n - 1) does
    /// give camera n; that holds only for these four and not for the location cheats below.
    /// </summary>
    public const uint EventId_CheatCamera01    = 1462214993u;
    public const uint EventId_CheatCamera02    = 1462214994u;
    public const uint EventId_CheatCamera03    = 1462214995u;
    public const uint EventId_CheatCamera04    = 1462214996u;

    /// <summary>
    /// Location cheat values don't follow name order: 01 is 3520032104, 02 is 3520032107 and 03 is
    /// 3520032106, so no fixed offset from 01 reaches location n.
    /// </summary>
    public const uint EventId_CheatLocation01  = 3520032104u;
    public const uint EventId_CheatLocation02  = 3520032107u;
    public const uint EventId_CheatLocation03  = 3520032106u;
    public const uint EventId_CheatLocation04  = 3520032109u;
    public const uint EventId_CheatLocation05  = 3520032108u;
    public const uint EventId_CheatLocation06  = 3520032111u;
    public const uint EventId_CheatLocation07  = 3520032112u;

    /// <summary>
    /// Five back-named ids hold five different values: EventId_Back (1599225049), this one
    /// (1839866507), EventId_WidgetBack (555763780), EventId_InputBack (2535475076) and
    /// EventId_InputSoftkeyBack (3563016926). Code that should react to every back request has to
    /// test each one it can receive.
    /// </summary>
    public const uint EventId_BackButton       = 1839866507u;
    public const uint EventId_DoneButton       = 3014271717u;
    public const uint EventId_ContinueButton   = 990617703u;

    public const uint EventId_SettingsButton   = 201326694u;
    public const uint EventId_ReturnToGps      = 615666768u;
    public const uint EventId_QuitApplication  = 634018128u;
    public const uint EventId_OptionMenuHelp   = 3105279018u;
    public const uint EventId_ShowObjective    = 1286719036u;

    public const uint EventId_ResetProgress    = 1947494242u;

    public const uint EventId_ChallengeAcceptPressed = 2100762435u;
    public const uint EventId_ChallengeDeclinePressed = 224468941u;
    public const uint EventId_ChallengeWindowPressed = 870327211u;
    public const uint EventId_ShowShareChallengeDialog = 254361664u;
    public const uint EventId_ShareChallengePressed = 4069758330u;
    public const uint EventId_ForceCompleteChallenge = 2095605274u;

    public const uint EventId_KillFriendPressed = 3998480995u;
    public const uint EventId_InviteToGuildPressed = 3998480996u;

    public const uint EventId_GiftAccepted = 1968860452u;
    public const uint EventId_GiftDeclined = 592635684u;
    public const uint EventId_SendGiftBackPressed = 3870434425u;

	public const uint EventId_GiftsButtonPressed = 2755096578u;

    /// <summary>
    /// EventId_AcceptPressed is 2100762434, one below EventId_ChallengeAcceptPressed (2100762435);
    /// they are separate ids, and a one-digit slip in either literal would make one event arrive as
    /// the other.
    /// </summary>
    public const uint EventId_AcceptPressed = 2100762434u;

	public const uint EventId_RecruitPressed = 469827594u;
	public const uint EventId_HirePressed = 121813968u;
	public const uint EventId_FriendGatedMission = 4167327657u;
    public const uint EventId_HireFriendWindowClosed = 1897259693u;

    public const uint EventId_NextPage = 2731042842u;
    public const uint EventId_PrevPage = 1411016731u;
    public const uint EventId_SelectAllPressed = 1411015967u;

    /// <summary>
    /// EventId_OkPressed (22345) is one of several ok ids, alongside EventId_OkButton (2672964242),
    /// EventId_GPSMapDialogOk, EventId_EqupWindowOk and the dialog-specific ok entries; none share
    /// a value, so handlers must name the exact id.
    /// </summary>
    public const uint EventId_OkPressed = 22345u;
    /// <summary>
    /// EventId_DeclinePressed is 224468940, one below EventId_ChallengeDeclinePressed (224468941);
    /// the two are separate ids and must keep separate values.
    /// </summary>
    public const uint EventId_DeclinePressed = 224468940u;
    public const uint EventId_RevengePressed = 253788090u;
    public const uint EventId_ForgivePressed = 241843675u;
    public const uint EventId_NextQueueDialog = 3137600597u;



    /// <summary>
    /// These game input ids don't overlap the logical EventId_InputUp, EventId_InputDown,
    /// EventId_InputLeft and EventId_InputRight further down: for example, EventId_InputGameDown is
    /// 388939582 and EventId_InputDown is 2535467201. A listener for one set does not see the
    /// other.
    /// </summary>
    public const uint EventId_InputGameUp                 = 538398647u;
    public const uint EventId_InputGameDown               = 388939582u;
    public const uint EventId_InputGameLeft               = 388903988u;
    public const uint EventId_InputGameRight              = 1912439797u;
    public const uint EventId_InputGameFire               = 388929893u;
    public const uint EventId_InputGameFireStopped        = 88317858u;
    public const uint EventId_InputGameBuzz               = 388941306u;
    public const uint EventId_InputGamePause              = 1912541268u;
    public const uint EventId_InputGameEnd                = 24374006u;
    public const uint EventId_InputGameGfxTestRenderState = 3494280347u;
    public const uint EventId_InputGameGfxTestAlphaState  = 23528374u;
    public const uint EventId_InputGameGfxTestRotateLeft  = 1224902580u;
    public const uint EventId_InputGameGfxTestRotateRight = 2419502064u;
    public const uint EventId_InputGameGfxTestScaleXUp    = 3172281862u;
    public const uint EventId_InputGameGfxTestScaleXDown  = 355404963u;
    public const uint EventId_InputGameGfxTestScaleYUp    = 3172282118u;
    public const uint EventId_InputGameGfxTestScaleYDown  = 355339427u;

    /// <summary>
    /// SGTest1 to 4 count down by one, from 4266665246 to 4266665243, and InputBtn1 to 3 below
    /// count up from 4266665249 to 4266665251. The two runs don't overlap, and a new entry must not
    /// take a value inside either run.
    /// </summary>
    public const uint EventId_InputGameSGTest1           = 4266665246u;
    public const uint EventId_InputGameSGTest2           = 4266665245u;
    public const uint EventId_InputGameSGTest3           = 4266665244u;
    public const uint EventId_InputGameSGTest4           = 4266665243u;

    public const uint EventId_InputBtn1 = 4266665249u;
    public const uint EventId_InputBtn2 = 4266665250u;
    public const uint EventId_InputBtn3 = 4266665251u;

    public const uint EventId_OkButton        = 2672964242u;
    public const uint EventId_CancelButton    = 945448219u;
    public const uint EventId_ExtraButton     = 945448218u;

    public const uint EventId_ShowTutorialAccepted = 1198220238u;
    public const uint EventId_ShowTutorialDeclined = 291760590u;

    public const uint EventId_AvatarChanged = 19091182u;

    public const uint EventId_HideGPSMapTabs = 1904871030u;
    public const uint EventId_ShowGPSMapTabs = 1882956918u;

    public const uint EventId_AppLoadingFinished = 1159292880u;

    public const uint EventId_SwitchToNetworkTab = 3554270897u;

    public const uint EventId_ChangeCover = 2165667269u;
    public const uint EventId_ScopeOn     = 626549150u;
    public const uint EventId_ScopeOff    = 1434851595u;
    public const uint EventId_ScopeZoom   = 1482738008u;
    public const uint EventId_ScopeShoot  = 2248533713u;

    public const uint EventId_StartSlide  = 1695916135u;
    public const uint EventId_FinishSlide = 3855966173u;

    public const uint EventId_TabPressed  = 2000833043u;

    public const uint EventId_ShowCharacter = 3871517207u;

    public const uint EventId_TravelLocationChanged = 779199950u;

    public const uint EventId_GamesMore = 2066200724u;

    public const uint EventId_MissionFinalDialogOk = 3603617190u;

    public const uint EventId_CityMapReturnAccepted = 285582245u;

    public const uint EventId_QuitAppAccepted = 532095231u;

    public const uint EventId_LevelUpDialogOkPressed = 3071799199u;

    public const uint EventId_ExitApp = 854460016u;

    public const uint EventId_RestartApp = 1113917746u;
    public const uint EventId_ShowRestartAppDialog  = 914112787u;

    public const uint EventId_GoToMobileShop = 1169847609u;

    public const uint EventId_MainMenuExitSK = 2610502600u;

    public const uint EventId_ContinueFromNoSpaceDialog = 2174241844u;

    public const uint EventId_TapjoyCommand = 3575238988u;
    public const uint EventId_TapjoyCheckPointsCommand = 1712432468u;

    /// <summary>
    /// The purchase outcomes error, cancelled, completed and request error each have their own
    /// value, so a listener that tests only EventId_PurchaseCompleted ignores the other outcomes.
    /// </summary>
    public const uint EventId_PurchaseTransaction = 3406842877u;
    public const uint EventId_ShowPurhaseItems = 1000100344u;

    public const uint EventId_PurchaseError = 1704292572u;
    public const uint EventId_PurchaseCancelled = 1604140884u;
    public const uint EventId_PurchaseCompleted = 3191096934u;
    /// <summary>
    /// 4282398065 exceeds int.MaxValue (2147483647). An unchecked cast to int gives -12569231, and
    /// a checked cast throws OverflowException, so code that stores these ids has to keep them as
    /// uint.
    /// </summary>
    public const uint EventId_ProductRequestCompleted = 4282398065u;
    public const uint EventId_PurchaseRequestError = 3259196580u;

    public const uint EventId_GServeUseServerSave = 2388997u;
    public const uint EventId_GServeUseLocalSave = 2960745786u;
    public const uint EventId_GServeShowOfflineDialog = 1531193916u;
    public const uint EventId_GServeReconnect = 2278216512u;
    public const uint EventId_GServePlayOffline = 2337319025u;
    public const uint EventId_GServeShowForcedUpdateDialog = 1683552924u;
    public const uint EventId_GServeForceUpdate = 41302003u;
    public const uint EventId_GServeUserChangedDialog = 1343802645u;
    public const uint EventId_GServeSessionInvalidDialog = 746628749u;
    public const uint EventId_GServeExitApp = 310137888u;

    public const uint EventId_GServeLoginFacebook = 3350829104u;
    public const uint EventId_GServeLoginFacebookLater = 2202409344u;
    public const uint EventId_GServeLogoutFacebook = 167335079u;
    public const uint EventId_GServeLoginGameCenter = 1541552629u;
    public const uint EventId_GServeLogoutGameCenter = 424586811u;
    public const uint EventId_GServeFinishLoginFacebook = 3008969593u;
    public const uint EventId_GServeFinishLogoutFacebook = 1207198512u;
    public const uint EventId_GServeAccountsConflict = 769493629u;
    public const uint EventId_GServeAccountsConflictHelp = 2323247725u;
    public const uint EventId_GServePrimaryUserChanged = 2610842669u;
    public const uint EventId_GServeFinishLoginGameCenter = 3139522689u;

    public const uint EventId_GServeProfileDataUseLocal = 2071676913u;
    public const uint EventId_GServeProfileDataUseServer = 3058662389u;
    public const uint EventId_GServeProfileDataConflictHelp = 2106385489u;
    public const uint EventId_GServeProfileDataConflict = 132218312u;
    public const uint EventId_GServeProfileDataUseLocalConfirm = 1378859579u;
    public const uint EventId_GServeProfileDataUseServerConfirm = 519895362u;

    /// <summary>
    /// Six ids fill the run 1853706755 to 1853706760: PostMessageInitiate is the lowest, then
    /// PostMessage, PostMessageTargetted, PostMessageAvenged, SendMessageTargetted and
    /// SendMessageAvenged. EventId_GServeFriendsListUpdated sits among them with an unrelated
    /// value, 3841791739.
    /// </summary>
    public const uint EventId_GServeFacebookPostMessage = 1853706756u;
    public const uint EventId_GServeFacebookPostMessageInitiate = 1853706755u;
    public const uint EventId_GServeFacebookPostMessageTargetted = 1853706757u;
    public const uint EventId_GServeFacebookPostMessageAvenged = 1853706758u;
    public const uint EventId_GServeFriendsListUpdated = 3841791739u;
    public const uint EventId_GServeSendMessageTargetted = 1853706759u;
    public const uint EventId_GServeSendMessageAvenged = 1853706760u;
    public const uint EventId_GServeFacebookMessagePostSuccess = 2804468339u;
    public const uint EventId_GServeFacebookMessagePostFail = 1890661813u;
    public const uint EventId_GServeFriendInvitePostSuccess = 2483699352u;
    public const uint EventId_GServeFriendInvitePostFail = 3451388682u;

    public const uint EventId_GServeInviteFriends = 3516983424u;
    public const uint EventId_GServeInviteFriendsByGC = 2827259027u;
    public const uint EventId_GServeInviteFriendsByFB = 2827259010u;
    public const uint EventId_GServeInviteFriendsBySMS = 2286476726u;
    public const uint EventId_GServeInviteFriendsByMail = 2223772852u;
    public const uint EventId_GServeGetIncentive = 2570533135u;
    public const uint EventId_GServeGetGift = 3783282388u;
    public const uint EventId_GServeGetAward = 453184074u;
    public const uint EventId_GServeShowServerAwardNotification = 1844663135u;

    /// <summary>
    /// These four use the small literals 1 to 4. No other entry takes 1, 2, 3 or 4, and 0 belongs
    /// to EventId_None and EventId_BroadcastToAll, so the four stay distinct.
    /// </summary>
    public const uint EventId_GServeConnectionErrorOffline = 1u;
    public const uint EventId_GServeConnectionErrorRetry = 2u;
    public const uint EventId_GServeLoginFlowFinised = 3u;
    public const uint EventId_UpdateGuildMemberList = 4u;

    /// <summary>
    /// These two continue the run begun by EventId_GiftIncentivizedAccepted (4171392587), so the
    /// three ids take 4171392587 to 4171392589, and a new entry must avoid those values.
    /// </summary>
    public const uint EventId_ChangeFBLoginButton = 4171392588u;
    public const uint EventId_ChangeGCLoginButton = 4171392589u;

    public const uint EventId_UpdateMapItems = 3177710978u;

    public const uint EventId_TabChanged = 1558744371u;
    public const uint EventId_CancelPressed = 2547465575u;

    public const uint EventId_InGameMenuCommand = 3034623458u;

    public const uint EventId_IncDemoPlaysCommand = 1444979309u;
    public const uint EventId_BreakDemoPlayCommand = 665863445u;

    public const uint EventId_StartNewGameCommand = 1159258841u;

    public const uint EventId_ToMainMenuCommand = 2934185471u;
    public const uint EventId_IsGameLostCommand = 1960881246u;
    public const uint EventId_QueryRestartLevelCommand = 3236876734u;
    public const uint EventId_RestartLevelCommand = 2747953571u;
    public const uint EventId_CloseOtherMenuDlgCommand = 1236090524u;

    public const uint EventId_ResetOptionsDataCommand = 1579672928u;

    public const uint EventId_UpdateItemCommand = 4160334053u;

    public const uint EventId_ShopActionCommand = 1306326072u;

    public const uint EventId_ShowAlertUICommand = 1457620427u;
    public const uint EventId_HideAlertUICommand = 4108420218u;


    public const uint EventId_GetItemRowCommand = 360287901u;

    public const uint EventId_BuyFullGameCommand = 3298893997u;
    public const uint EventId_FullGameInfoCommand = 887216446u;
    public const uint EventId_QueryBuyFullGameCommand = 3801312172u;
    public const uint EventId_SubmitBuyFullGameCommand = 2280314544u;

    public const uint EventId_FindMenuCommand = 2774777021u;

    // Widget Commands
    public const uint EventId_WidgetAdvance = 129075783u;
    public const uint EventId_WidgetBack = 555763780u;
    public const uint EventId_WidgetOptions = 150145921u;
    public const uint EventId_WidgetHelp = 555805871u;
    public const uint EventId_WidgetTravel = 557678365u;
    public const uint EventId_WidgetPause = 303465383u;
    public const uint EVentId_WidgetUnpause = 320311367u;
    public const uint EventId_WidgetYes = 4061274082u;
    public const uint EventId_WidgetNo = 522264706u;

    // Soft touch control
    public const uint EventId_TouchSoftkeysContainerCommand = 1687787964u;
    public const uint EventId_UpdateSoftkeysContainerCommand = 2117942465u;

    public const uint EventId_CreateLangDialogCommand = 2045387318u;

// System events (engine)
    public const uint EventId_None = 0;
    public const uint EventId_AppStart                = 1733568088u;
    public const uint EventId_AppStop                 = 913654400u;
    public const uint EventId_AppLostFocus            = 2215179113u;
    public const uint EventId_AppFocus                = 1732285487u;
    public const uint EventId_AppSuspend              = 1411673571u;
    public const uint EventId_AppResume               = 1967276899u;
    public const uint EventId_DeviceOpened            = 1368267323u;
    public const uint EventId_DeviceClosed            = 1364371259u;
    public const uint EventId_LowMemoryWarning        = 1767879702u;
    public const uint EventId_AppEnterForeground      = 9876459u;
    public const uint EventId_AppEnterBackground      = 513192868u;

    // Input events (framework)
    public const uint EventId_KeyPressed              = 3343010790u;
    public const uint EventId_KeyReleased             = 1134794776u;
    public const uint EventId_Char                    = 24162u;

    public const uint EventId_MouseMove               = 2186393822u;
    public const uint EventId_MouseWheel              = 620883332u;
    public const uint EventId_MouseButtonDown         = 2300082508u;
    public const uint EventId_MouseButtonUp           = 1386813809u;
    public const uint EventId_MouseButtonDoubleClick  = 2072258765u;

    public const uint EventId_TouchBegan              = 902053462u;
    public const uint EventId_TouchMoved              = 902532892u;
    public const uint EventId_TouchEnded              = 902008092u;
    public const uint EventId_TouchCancelled          = 1460124008u;

    public const uint EventId_DeviceOrientationChanged = 1954198101u;

    // Misc
    public const uint EventId_RenderSurfaceChanged    = 850690755u;
    public const uint EventId_Refresh                 = 607208024u;
    public const uint EventId_ServerNotification      = 1601220835u;

    public const uint EventId_DeviceAcceleration      = 2903985391u;
    public const uint EventId_DeviceRotation          = 1107566798u;

    // Logical input events (game)
    public const uint EventId_InputUp                 = 1066869024u;
    public const uint EventId_InputDown               = 2535467201u;
    public const uint EventId_InputLeft               = 2535498699u;
    public const uint EventId_InputRight              = 1913978637u;
    public const uint EventId_InputAction             = 544526345u;
    public const uint EventId_InputBack               = 2535475076u;

    // Soft touch input events
    public const uint EventId_InputSoftkeyAction      = 1600235594u;
    public const uint EventId_InputSoftkeyBack        = 3563016926u;

    // Window manager events
    public const uint EventId_ApplicationListChanged  = 1970880805u;

    public const uint EventId_MissionWin = 1173995328u;

    public const uint EventId_LockedTabPressed = 3726603271u;
    public const uint EventId_AmmoBought = 3142074255u;
    public const uint EventId_WeaponBought = 2587959954u;

    public const uint EventId_CloseShopButtonPressed = 1297998616u;
    public const uint EventId_CloseWeaponChoiceButtonPressed = 1852065525u;
    public const uint EventId_CloseNetworkButtonPressed = 2615600633u;

    public const uint EventId_HomeOpened = 2978363101u;

    public const uint EventId_AvatarChoiceOpened = 870346955u;

    public const uint EventId_MissionSetOnCamera = 3752727007u;

    public const uint EventId_WeaponSlot1Pressed = 567871648u;
    public const uint EventId_SlotWeaponChanged = 234272280u;

    public const uint EventId_ShopOpened = 2223388522u;

    public const uint EventId_NetworkWindowFocused = 3026542381u;

    public const uint EventId_GPSMapFocused   = 1074164354u;

    public const uint EventId_InstantInformantBought = 2368862010u;

    public const uint EventId_TutorialStateUpdate = 2765148449u;
    public const uint EventId_TutorialBlockedElementPressed = 3514824148u;

    public const uint EventId_SomethingBoughtInShop = 511544723u;
    /// <summary>
    /// EventId_WeaponBoughtInShop (2522939810), EventId_WeaponBought (2587959954) and
    /// EventId_BuyWeapon (3356715212) are three distinct ids, so a listener for one is not told of
    /// the others.
    /// </summary>
    public const uint EventId_WeaponBoughtInShop    = 2522939810u;
    public const uint EventId_ConfirmBuyingInShop = 2377349607u;

    public const uint EventId_CashMoneyChanged = 2210085026u;
    public const uint EventId_CreditsMoneyChanged = 4224797941u;
    public const uint EventId_EnergyChanged = 3581150068u;

    public const uint EventId_UnitReceivedDamage = 3513054157u;

    public const uint EventId_EnemyKilled = 2917095863u;

    public const uint EventId_Headshot = 3815988872u;

    public const uint EventId_HealthRestored = 1218576153u;

    public const uint EventId_BossRunAwayMessage = 2641880907u;

    public const uint EventId_BossSpawnedWhenAllDead = 3563287761u;
    public const uint EventId_AchievementGiven = 1290715153u;
    public const uint EventId_KillWithXPMultiplier = 2900075560u;

    public const uint EventId_PlayerLevelUp = 1789304786u;
    public const uint EventId_CloseFriendsMenu = 1655874254u;
    public const uint EventId_CommandWindowPressedOff = 239746290u;

    /// <summary>
    /// EventId_BroadcastToAll has the same value, 0, as EventId_None. Comparing ids can't tell the
    /// two apart, and the compiler rejects them as duplicate case labels if both appear in one
    /// switch.
    /// </summary>
    public const uint EventId_BroadcastToAll = 0;

    /// <summary>
    /// EventId_IAPProductRequestCompleted (2403347364) differs from EventId_ProductRequestCompleted
    /// (4282398065) declared earlier, so the two have to be matched separately.
    /// </summary>
    public const uint EventId_IAPProductRequestCompleted = 2403347364u;
    public const uint EventId_IAPProductRequestFailed    = 2207308741u;
    public const uint EventId_IAPImageDownloadCompleted  = 2369792932u;
    public const uint EventId_IAPImageDownloadFailed     = 2353015716u;

    /// <summary>
    /// A new id can go anywhere in the class, because line order has no effect on values, but it
    /// needs a value no other entry uses, or a switch naming both constants fails to compile.
    /// </summary>
    public const uint EventId_FrameWindowClose = 3621912929u;
    //-----------------------------------------------------------------
};
