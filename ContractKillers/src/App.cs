using System.Collections.Generic;
using System.Xml.Linq;
using com.zenmetor.shared;
using com.zenmetor.m3g;
using Microsoft.Phone.Info;
using Zenmetor.Plugins.AExternal.NGS;

/// <summary>
/// The game's application layer, which AppNode creates and drives: the window tree (the display,
/// the game layer every screen goes on, the tutorial and popup layers), game time with its speed,
/// and the one instance of each manager. Most managers are created on first use; the progress
/// system, the login data and the player come in at the loading screen's steps
/// (InitPlayerIndependentGameData, StartLogin, InitGameData), after StartNGServer at the end of the
/// splash.
/// </summary>
public class App : WindowApp
{
    /// <summary>
    /// The command that quits the game (kLEVEL_RESTART_EXIT_COMMAND); DisplayWindow handles it.
    /// </summary>
    public const uint EventId_ExitApp = 854460016u;

    public enum EGServeLoginType
    {
        GServe_LoginType_GameStart,
        GServe_LoginType_Offline,
        GServe_LoginType_AfterTutorial,
        GServe_LoginType_Facebook_Only,
        GServe_LoginType_GameCenter_Only,
        Gserve_LoginType_ForceReload,
    }

    /// <summary>
    /// Below this limit a phone counts as a 256 MB device (WP7 gives apps 90 MB there).
    /// </summary>
    private const long LOW_MEMORY_LIMIT_BYTES = 90L * 1024 * 1024;

    private const string SETTINGS_FILE = "XboxLIVESettings.xml";
    private const string GAME_RUNNING_FILE = "game_running.dat";

    public CNetworkAvailability m_NetworkCheck;
    /// <summary>
    /// Non-zero once the login's game data step has the saved data ready.
    /// </summary>
    public int m_gameLoaded;
    /// <summary>
    /// Non-zero while server data replaces local data; CSaveManager writes nothing then.
    /// </summary>
    public int m_disableSave;
    public Window m_CurrLoginFlowDialog;
    public CDialogWindow m_CurrGServeDialog;
    public int m_CurrGServeDialogType;
    public CPrivateData1 m_pPlayerProgress;
    public CPublicData1 m_pPublicData;

    private static float s_timeSpeed = 1.0f;
    private static bool s_ngServerStarted;
    private static bool s_gameDataInitialized;
    private static Window s_gameLayer;
    private static Dictionary<string, MediaRes> s_mediaCache = new Dictionary<string, MediaRes>();

    private static AppMedia s_media;
    private static AppSettings s_settings;
    private static ResMap s_resMap;
    private static CDH_ResourceManager s_crm;
    private static DRADARIA_SurfaceManager s_surfaceManager;
    private static DGHelper s_dgh;
    private static CDH_SoundManager s_soundManager;
    private static CSaveManager s_saveManager;
    private static CGServeHandler s_gserveHandler;
    private static CTutorialManager s_tutorialManager;
    private static CPopupController s_popupController;
    private static CHuntingInfo s_huntingInfo;
    private static CProgressSystem s_progressSystem;
    private static CDH_WeaponsManager s_weaponsManager;
    private static CAmmoManager s_ammoManager;
    private static CAmmoPackManager s_ammoPackManager;
    private static CArmorManager s_armorManager;
    private static CMedicantManager s_medicantManager;
    private static CGoPillManager s_goPillManager;
    private static CEnergyManager s_energyManager;
    private static CCurrencyManager s_currencyManager;
    private static CIAPCurrencyManager s_iapCurrencyManager;
    private static CAvatarManager s_avatarManager;
    private static CMissionManager s_missionManager;
    private static CBountyManager s_bountyManager;
    private static CSubContractManager s_subContractManager;
    private static CFriendGatedMissionManager s_friendGatedMissionManager;
    private static CChallengeManager s_challengeManager;
    private static CAchievementManager s_achievementManager;
    private static CLocationManager s_locationManager;
    private static CPersonTypeManager s_personTypeManager;
    private static CVisualCharacterTypeManager s_visualCharacterTypeManager;
    private static CFactionTypeManager s_factionTypeManager;
    private static CNationalityTypeManager s_nationalityTypeManager;
    private static CSquadTypeManager s_squadTypeManager;
    private static CEnemyWeaponTypeManager s_enemyWeaponTypeManager;
    private static CVisualObjectManager s_visualObjectManager;
    private static CVehicleManager s_vehicleManager;
    private static CGameObjectManager s_gameObjectManager;
    private static CScriptManager s_scriptManager;
    private static CTipManager s_tipManager;
    private static CTrickShotManager s_trickShotManager;
    private static CNewsFeedManager s_newsFeedManager;
    private static CSocialGiftManager s_socialGiftManager;
    private static CVirtualFriendManager s_virtualFriendManager;
    private static COverrideManager s_overrideManager;
    private static CFiveDaysBonus s_fiveDaysBonus;

    /// <summary>
    /// The node is AppNode, which owns this layer and passes it events, updates and renders.
    /// </summary>
    public App(CNode node)
    {
        m_instance = this;
        m_NetworkCheck = new CNetworkAvailability();
        m_gameLoaded = 0;
        m_disableSave = 0;
        m_CurrLoginFlowDialog = null;
        m_CurrGServeDialog = null;
        m_CurrGServeDialogType = -1;
        m_pPlayerProgress = null;
        m_pPublicData = null;
    }

    public static new App Instance()
    {
        return (App)m_instance;
    }

    //==================================//
    // Application layer
    //==================================//

    /// <summary>
    /// Runs after the graphics are up and before the display exists. The game asks no sound question
    /// at start (GameStartSoundDialog), so the media player follows the settings from here on.
    /// </summary>
    public override void Init()
    {
        SurfaceManager();
        Media().SetActivated(true);
    }

    public override Window NewDisplayWindow()
    {
        return new DisplayWindow();
    }

    /// <summary>
    /// Layers from back to front: the tutorial (it only listens to commands), the game layer, and
    /// the popups, which take no input. The start delay then opens the splash on the game layer.
    /// The tutorial's update reads the player, so it waits for InitGameData.
    /// </summary>
    public override void Start()
    {
        Window display = Display();
        display.AddToFront(TutorialManager());
        TutorialManager().ClearFlags(Window.FLAG_ENABLE_UPDATE);
        s_gameLayer = new WindowTransparent();
        display.AddToFront(s_gameLayer);
        display.AddToFront(PopupController());

        s_gameLayer.AddModal(new StartDelayWindow());
    }

    public override void Update()
    {
        if (s_ngServerStarted)
        {
            // The online service counts real time: it keeps polling while the game is paused.
            CNGS.GetInstance().HandleUpdate(m_frameTimeMS[COLLECT_NUMBER - 1]);
            GServeHandler().HandleUpdate();
        }
        if (s_saveManager != null)
        {
            s_saveManager.Update();
        }
        Media().Update();
    }

    /// <summary>
    /// AppNode renders through here, between its RenderBegin and RenderEnd.
    /// </summary>
    public void HandleRender()
    {
        HandlePaint();
    }

    /// <summary>
    /// Game time runs at the time speed: 0 stops it (pause and modal dialogs), 1 is real time.
    /// </summary>
    public override void UpdateTime()
    {
        m_dtMS = (int)(m_frameTimeMS[COLLECT_NUMBER - 1] * s_timeSpeed);
        m_timeMS += m_dtMS;
    }

    public override void OnPause()
    {
        Media().Pause();
    }

    public override void OnResume()
    {
        Media().Resume();
    }

    /// <summary>
    /// The phone may end the game while it is in the background, so the game is saved now.
    /// </summary>
    public override void OnEnterBackground()
    {
        SaveGame();
    }

    public override void Shutdown()
    {
        SaveGame();
        Media().Shutdown();
    }

    private void SaveGame()
    {
        // Only data that was loaded is written, so an early exit never overwrites a save with
        // defaults.
        if (s_gameDataInitialized)
        {
            DRADARIA_Player.GetInstance().Save();
            SaveManager().SaveAll();
        }
    }

    public static Window GameLayer()
    {
        return s_gameLayer;
    }

    /// <summary>
    /// Drops every manager and all loaded game data, so the next start loads them again
    /// (RestartApplication calls it between destroying and creating the windows).
    /// </summary>
    public static void ClearGameData()
    {
        ResetMediaCache();
        s_gameLayer = null;
        s_ngServerStarted = false;
        s_gameDataInitialized = false;
        s_media = null;
        s_settings = null;
        s_resMap = null;
        s_crm = null;
        s_surfaceManager = null;
        s_dgh = null;
        s_soundManager = null;
        s_saveManager = null;
        s_gserveHandler = null;
        s_tutorialManager = null;
        s_popupController = null;
        s_huntingInfo = null;
        s_progressSystem = null;
        s_weaponsManager = null;
        s_ammoManager = null;
        s_ammoPackManager = null;
        s_armorManager = null;
        s_medicantManager = null;
        s_goPillManager = null;
        s_energyManager = null;
        s_currencyManager = null;
        s_iapCurrencyManager = null;
        s_avatarManager = null;
        s_missionManager = null;
        s_bountyManager = null;
        s_subContractManager = null;
        s_friendGatedMissionManager = null;
        s_challengeManager = null;
        s_achievementManager = null;
        s_locationManager = null;
        s_personTypeManager = null;
        s_visualCharacterTypeManager = null;
        s_factionTypeManager = null;
        s_nationalityTypeManager = null;
        s_squadTypeManager = null;
        s_enemyWeaponTypeManager = null;
        s_visualObjectManager = null;
        s_vehicleManager = null;
        s_gameObjectManager = null;
        s_scriptManager = null;
        s_tipManager = null;
        s_trickShotManager = null;
        s_newsFeedManager = null;
        s_socialGiftManager = null;
        s_virtualFriendManager = null;
        s_overrideManager = null;
        s_fiveDaysBonus = null;

        App app = Instance();
        app.m_gameLoaded = 0;
        app.m_disableSave = 0;
        app.m_CurrLoginFlowDialog = null;
        app.m_CurrGServeDialog = null;
        app.m_CurrGServeDialogType = -1;
    }

    /// <summary>
    /// Marks that the game has been started on this device.
    /// </summary>
    public static void CreateGameRunningFile()
    {
        using (System.IO.IsolatedStorage.IsolatedStorageFile store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
        {
            if (!store.FileExists(GAME_RUNNING_FILE))
            {
                store.CreateFile(GAME_RUNNING_FILE).Dispose();
            }
        }
    }

    //==================================//
    // Online service, login and game data
    //==================================//

    /// <summary>
    /// Called when the splash closes. The game's own server is reached at the ServicesURL of
    /// XboxLIVESettings.xml; the app's profile collections (public and private data) are
    /// registered with the profile manager, which loads and saves them.
    /// </summary>
    public static void StartNGServer(App app)
    {
        CNGS ngs = CNGS.GetInstance();
        ngs.SetFactory(new CBountyGameFactory());
        ngs.SetServerURL(ReadSetting(SETTINGS_FILE, "ServicesURL"));
        int version = DRADARIA_Player.GAME_VERSION;
        ngs.setVersion(new CStrWChar((version / 100).ToString()), new CStrWChar((version / 10 % 10).ToString()), new CStrWChar((version % 10).ToString()));
        // The service's and the offers' answers come to the game through one notification handler.
        CNotificationHandler notificationHandler = new CNotificationHandler();
        ngs.GetLocalUser().registerNotificationHandler(notificationHandler);
        COfferManager.GetInstance().registerNotificationHandler(notificationHandler);

        app.m_pPublicData = new CPublicData1();
        app.m_pPlayerProgress = new CPrivateData1();
        CProfileManager profileManager = ProfileManager();
        profileManager.setCollectionRange((int)ProfileDataCollectionType.PDCT_PUBLICDATA1, (int)ProfileDataCollectionType.PDCT_PRIVATEDATA1);
        profileManager.registerSaveRestoreInterface(app.m_pPublicData, new CPublicData1(), new CPublicData1());
        profileManager.registerSaveRestoreInterface(app.m_pPlayerProgress, new CPrivateData1(), new CPrivateData1());

        s_ngServerStarted = true;
    }

    /// <summary>
    /// Reads the Value of the Item whose Key is key from a settings file beside the program.
    /// </summary>
    private static string ReadSetting(string file, string key)
    {
        XElement root = XElement.Load(file);
        foreach (XElement item in root.Descendants("Item"))
        {
            if ((string)item.Element("Key") == key)
            {
                return (string)item.Element("Value");
            }
        }
        return null;
    }

    /// <summary>
    /// Queues the login steps of the given kind and starts them. showDialog puts up the
    /// "connecting" dialog, which the GServe handler closes when the flow ends.
    /// </summary>
    public void StartLogin(EGServeLoginType type, bool showDialog = false)
    {
        CNGSLoginFlow flow = CNGSLoginFlow.GetInstance();
        flow.Reset();
        switch (type)
        {
            case EGServeLoginType.GServe_LoginType_GameStart:
                flow.Queue(new VersionCheckStep());
                flow.Queue(new DeviceOnlineCheckStep());
                flow.Queue(new XboxLiveLoginStep());
                flow.Queue(new LoadFriendsListStep((int)SocialNetworkType.SNT_XBOXLIVE));
                flow.Queue(new LoadPrivateGameDataStep());
                flow.Queue(new LoadGameDataStep());
                flow.Queue(new InitIncentiveOffersStep());
                flow.Queue(new CheckOverrideDataStep());
                break;
            case EGServeLoginType.GServe_LoginType_Offline:
                flow.Queue(new LoadGameDataStep());
                break;
            case EGServeLoginType.GServe_LoginType_AfterTutorial:
                flow.Queue(new XboxLiveLoginStep());
                flow.Queue(new LoadFriendsListStep((int)SocialNetworkType.SNT_XBOXLIVE));
                flow.Queue(new InitIncentiveOffersStep());
                break;
            case EGServeLoginType.GServe_LoginType_Facebook_Only:
                flow.Queue(new CNGSLoginStep_SocialNetwork((int)SocialNetworkType.SNT_FACEBOOK));
                flow.Queue(new LoadFriendsListStep((int)SocialNetworkType.SNT_FACEBOOK));
                break;
            case EGServeLoginType.GServe_LoginType_GameCenter_Only:
                flow.Queue(new CNGSLoginStep_SocialNetwork((int)SocialNetworkType.SNT_GAMECENTER));
                flow.Queue(new LoadFriendsListStep((int)SocialNetworkType.SNT_GAMECENTER));
                break;
            case EGServeLoginType.Gserve_LoginType_ForceReload:
                flow.Queue(new XboxLiveLoginStep());
                flow.Queue(new LoadGameDataStep());
                flow.Queue(new GameReloadStep());
                break;
        }
        if (showDialog)
        {
            GServeHandler().ShowSocialNetworkConnectDialogs(-1);
        }
        flow.Start();
    }

    /// <summary>
    /// Loading screen, first step: the game's configuration, which is the same for every player.
    /// </summary>
    public void InitPlayerIndependentGameData()
    {
        InitProgressSystem();
        WeaponsManager();
        AmmoManager();
        AmmoPackManager();
        ArmorManager();
        MedicantManager();
        GoPillManager();
        EnergyManager();
        CurrencyManager();
        IAPCurrencyManager();
        AvatarManager();
        FactionTypeManager();
        NationalityTypeManager();
        EnemyWeaponTypeManager();
        SquadTypeManager();
        LocationManager();
        MissionManager();
        BountyManager();
        SubContractManager();
        FriendGatedMissionManager();
        AchievementManager();
        FiveDaysBonus();
        TipManager();
    }

    /// <summary>
    /// The level table from progress.xml; login needs it to compare local and server progress, so
    /// it may come before the loading screen's first step.
    /// </summary>
    public CProgressSystem InitProgressSystem()
    {
        if (s_progressSystem == null)
        {
            s_progressSystem = new CProgressSystem();
        }
        return s_progressSystem;
    }

    /// <summary>
    /// Loading screen, after login: the player and the managers that read the player's save.
    /// </summary>
    public void InitGameData()
    {
        DRADARIA_Player.GetInstance();
        ChallengeManager();
        VirtualFriendManager();
        TutorialManager().SetFlags(Window.FLAG_ENABLE_UPDATE);
        s_gameDataInitialized = true;
    }

    //==================================//
    // Game time
    //==================================//

    public static void SetTimeSpeed(float speed)
    {
        s_timeSpeed = speed;
    }

    public static float TimeSpeed()
    {
        return s_timeSpeed;
    }

    public static bool IsNetTimeAvailable()
    {
        CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();
        return user != null && user.GetSession() != null && user.GetSession().isValidNetworkTime();
    }

    /// <summary>
    /// Calendar time in seconds: the server's time when known, so timers cannot be skipped by
    /// changing the phone's clock; the phone's clock otherwise.
    /// </summary>
    public static ulong GetTime()
    {
        if (IsNetTimeAvailable())
        {
            return CNGS.GetInstance().GetLocalUser().GetSession().getNetworkCurrentTimeSeconds();
        }
        return ICStdUtil.GetTimeSeconds();
    }

    public static int GetCurrentDay()
    {
        return DGHelper.GetDaysFromTimestamp((uint)GetTime());
    }

    //==================================//
    // Screen and device
    //==================================//

    /// <summary>
    /// The layouts come in three sizes: HVGA (480x320, the base), VGA (800x480 to 960x640) and XGA
    /// (1024x768). The phone's 800x480 uses the VGA layout.
    /// </summary>
    public static bool IsXGA()
    {
        return System.Math.Min(Width(), Height()) >= 768;
    }

    public static bool IsVGA()
    {
        int shortSide = System.Math.Min(Width(), Height());
        return shortSide >= 480 && shortSide < 768;
    }

    public static bool IsHD()
    {
        return IsVGA() || IsXGA();
    }

    /// <summary>
    /// Layout sizes are written for the base layout and doubled on HD screens.
    /// </summary>
    public static int Scale()
    {
        return IsHD() ? 2 : 1;
    }

    public static int Scale(int value)
    {
        return value * Scale();
    }

    public static bool IsLowMemory()
    {
        return DeviceStatus.ApplicationMemoryUsageLimit < LOW_MEMORY_LIMIT_BYTES;
    }

    /// <summary>
    /// The low-end phones are the low-memory ones; they get fewer effects.
    /// </summary>
    public static bool IsLowEnd()
    {
        return IsLowMemory();
    }

    /// <summary>
    /// 16.16 fixed-point scale that stretches the surface to the screen's width (a missing surface
    /// is not scaled).
    /// </summary>
    public static int GetFullScreenScaleX(ICRenderSurface surface)
    {
        uint w, h;
        if (surface == null || !surface.GetWidthAndHeight(out w, out h) || w == 0)
            return CMathFixed.ONE;
        return CMathFixed.FloatToFixed((float)Width() / w);
    }

    public static int GetFullScreenScaleY(ICRenderSurface surface)
    {
        uint w, h;
        if (surface == null || !surface.GetWidthAndHeight(out w, out h) || h == 0)
            return CMathFixed.ONE;
        return CMathFixed.FloatToFixed((float)Height() / h);
    }

    /// <summary>
    /// The 16.16 scale that undoes scale; for example 2.0 gives 0.5.
    /// </summary>
    public static int GetScaleBack(int scale)
    {
        return (int)(((long)CMathFixed.ONE << 16) / scale);
    }

    /// <summary>
    /// ICGraphics2d draws in the order of the calls, so there is no 2D layer depth to advance
    /// between the background and the text of a widget.
    /// </summary>
    public static void Inc2DLayer()
    {
    }

    //==================================//
    // 3D
    //==================================//

    /// <summary>
    /// Loads an M3G object by resource id (looked up in res_map) or by file name.
    /// </summary>
    public static Object3D LoadObject3D(string resourceId)
    {
        string fileName = RM().getFilename(resourceId);
        if (string.IsNullOrEmpty(fileName))
        {
            fileName = resourceId;
        }
        return SwerveHelper.LoadObject3D(fileName);
    }

    public static void RenderWorld(ref Graphics3D g, ref World world)
    {
        g.render(world);
    }

    //==================================//
    // Media
    //==================================//

    public static AppMedia Media()
    {
        if (s_media == null)
        {
            s_media = new AppMedia();
            s_media.Init();
        }
        return s_media;
    }

    /// <summary>
    /// Sounds kept loaded by id. With create false a sound not yet cached is not loaded, and an
    /// empty (invalid) one is returned.
    /// </summary>
    public static MediaRes MediaCacheRes(string id, bool create = true)
    {
        MediaRes res;
        if (s_mediaCache.TryGetValue(id, out res))
        {
            return res;
        }
        if (!create)
        {
            return new MediaRes();
        }
        res = new MediaRes(id);
        if (res.IsValid())
        {
            s_mediaCache.Add(id, res);
        }
        return res;
    }

    public static void ResetMediaCache()
    {
        foreach (MediaRes res in s_mediaCache.Values)
        {
            res.Release();
        }
        s_mediaCache.Clear();
    }

    //==================================//
    // Buttons
    //==================================//

    /// <summary>
    /// Image button of the given width and the image's height; a tap sends command with param.
    /// </summary>
    public static ButtonWindow NewButton(uint command, string imageId, int param, int width)
    {
        ImageRes image = new ImageRes(imageId);
        ButtonWindow button = new ButtonWindow();
        button.SetImage(ref image);
        button.SetCommand(command);
        button.SetParam(param);
        button.SetDesiredWidth(width);
        button.SetDesiredHeight(Window.ImageHeight(image));
        button.SetSounds(MediaCacheRes("IDM_BUTTON_PRESSED"), new MediaRes());
        return button;
    }

    /// <summary>
    /// Text softkey; an align with ALIGN_RIGHT makes it the back softkey, otherwise the action one.
    /// </summary>
    public static ButtonWindow NewSoftkeyButton(XString text, uint command, int align)
    {
        CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_MENU);
        ButtonWindow button = new ButtonWindow();
        button.SetSK(true);
        button.SetName(text, font);
        button.SetCommand(command);
        button.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        button.SetAlign(align);
        button.SetDesiredWidth(font.MeasureTextWidth(text) + Scale(20));
        button.SetDesiredHeight(font.GetFontHeight() + Scale(10));
        button.SetSounds(MediaCacheRes("IDM_BUTTON_PRESSED"), new MediaRes());
        return button;
    }

    public static int SoftkeyMenuBackAlign()
    {
        return Window.ALIGN_RIGHT_BOTTOM;
    }

    public static int SoftkeyPauseMenuAlign()
    {
        return Window.ALIGN_LEFT_BOTTOM;
    }

    /// <summary>
    /// Back button at (x, y) with spacing around it; a tap sends the back key's command.
    /// </summary>
    public static ButtonWindow NewBackButton(int spacing, int x, int y)
    {
        ImageRes normal = new ImageRes("SUR_BUTTON_BACK");
        ImageRes pressed = new ImageRes("SUR_BUTTON_BACK_ACTIVE");
        ButtonWindow button = new ButtonWindow();
        button.SetImages(normal, pressed);
        button.SetCommand(Commands.CMD_BACK);
        button.SetDesiredWidth(Window.ImageWidth(normal));
        button.SetDesiredHeight(Window.ImageHeight(normal));
        button.SetOutsetSpacing(spacing);
        button.SetCorner(x, y);
        button.SetSounds(MediaCacheRes("IDM_BUTTON_PRESSED"), new MediaRes());
        return button;
    }

    //==================================//
    // Managers
    //==================================//

    public static AppSettings Settings()
    {
        if (s_settings == null)
        {
            s_settings = new AppSettings();
            s_settings.Load();
        }
        return s_settings;
    }

    public static ResMap RM()
    {
        if (s_resMap == null)
        {
            s_resMap = new ResMap();
            s_resMap.init();
        }
        return s_resMap;
    }

    public static CDH_ResourceManager CRM() { return s_crm ?? (s_crm = new CDH_ResourceManager()); }

    /// <summary>
    /// One image cache per content manager of CGameApplet.ContentType.
    /// </summary>
    public static DRADARIA_SurfaceManager SurfaceManager()
    {
        if (s_surfaceManager == null)
        {
            s_surfaceManager = new DRADARIA_SurfaceManager();
            s_surfaceManager.SetNumCaches((int)PXNA.CGameApplet.ContentType.NumContentTypes);
        }
        return s_surfaceManager;
    }

    /// <summary>
    /// The sprite player's default instance, initialised on first use (CGameApp frees it).
    /// </summary>
    public static SG_Instance SGInstance()
    {
        SG_Home home = SG_Home.GetInstance();
        if (!home.IsInitialized())
        {
            home.Init();
        }
        return home.GetDefaultSGInstance();
    }

    public static DGHelper DGH() { return s_dgh ?? (s_dgh = new DGHelper()); }
    public static CDH_SoundManager SoundManager() { return s_soundManager ?? (s_soundManager = new CDH_SoundManager()); }

    /// <summary>
    /// Reads the saved roots of the signed-in player (or the default one), so it needs the online
    /// service's local user: StartNGServer comes first.
    /// </summary>
    public static CSaveManager SaveManager()
    {
        if (s_saveManager == null)
        {
            s_saveManager = new CSaveManager();
            s_saveManager.Init();
        }
        return s_saveManager;
    }

    public static CProfileManager ProfileManager()
    {
        return CNGS.GetInstance().GetProfileManager();
    }

    public static CGServeHandler GServeHandler()
    {
        if (s_gserveHandler == null)
        {
            s_gserveHandler = new CGServeHandler();
            s_gserveHandler.Init();
        }
        return s_gserveHandler;
    }

    public static CTutorialManager TutorialManager() { return s_tutorialManager ?? (s_tutorialManager = new CTutorialManager()); }
    public static CPopupController PopupController() { return s_popupController ?? (s_popupController = new CPopupController()); }
    public static CHuntingInfo HuntingInfo() { return s_huntingInfo ?? (s_huntingInfo = new CHuntingInfo()); }

    /// <summary>
    /// Null until InitProgressSystem.
    /// </summary>
    public static CProgressSystem ProgressSystem()
    {
        return s_progressSystem;
    }

    public static CDH_WeaponsManager WeaponsManager() { return s_weaponsManager ?? (s_weaponsManager = new CDH_WeaponsManager()); }
    public static CAmmoManager AmmoManager() { return s_ammoManager ?? (s_ammoManager = new CAmmoManager()); }
    public static CAmmoPackManager AmmoPackManager() { return s_ammoPackManager ?? (s_ammoPackManager = new CAmmoPackManager()); }
    public static CArmorManager ArmorManager() { return s_armorManager ?? (s_armorManager = new CArmorManager()); }
    public static CMedicantManager MedicantManager() { return s_medicantManager ?? (s_medicantManager = new CMedicantManager()); }
    public static CGoPillManager GoPillManager() { return s_goPillManager ?? (s_goPillManager = new CGoPillManager()); }
    public static CEnergyManager EnergyManager() { return s_energyManager ?? (s_energyManager = new CEnergyManager()); }
    public static CCurrencyManager CurrencyManager() { return s_currencyManager ?? (s_currencyManager = new CCurrencyManager()); }
    public static CIAPCurrencyManager IAPCurrencyManager() { return s_iapCurrencyManager ?? (s_iapCurrencyManager = new CIAPCurrencyManager()); }

    /// <summary>
    /// The item manager for an item type name of the configs ("ammo", "medkit", "weapon",
    /// "ammo_pack", "armor"); null for any other name.
    /// </summary>
    public static CItemManager GetItemManagerByName(string name)
    {
        switch (name)
        {
            case "ammo": return AmmoManager();
            case "medkit": return MedicantManager();
            case "weapon": return WeaponsManager();
            case "ammo_pack": return AmmoPackManager();
            case "armor": return ArmorManager();
        }
        return null;
    }

    public static CAvatarManager AvatarManager() { return s_avatarManager ?? (s_avatarManager = new CAvatarManager()); }
    public static CMissionManager MissionManager() { return s_missionManager ?? (s_missionManager = new CMissionManager()); }
    public static CBountyManager BountyManager() { return s_bountyManager ?? (s_bountyManager = new CBountyManager()); }
    public static CSubContractManager SubContractManager() { return s_subContractManager ?? (s_subContractManager = new CSubContractManager()); }
    public static CFriendGatedMissionManager FriendGatedMissionManager() { return s_friendGatedMissionManager ?? (s_friendGatedMissionManager = new CFriendGatedMissionManager()); }

    /// <summary>
    /// Reads the saved challenges when created.
    /// </summary>
    public static CChallengeManager ChallengeManager() { return s_challengeManager ?? (s_challengeManager = new CChallengeManager()); }

    public static CAchievementManager AchievementManager() { return s_achievementManager ?? (s_achievementManager = new CAchievementManager()); }
    public static CLocationManager LocationManager() { return s_locationManager ?? (s_locationManager = new CLocationManager()); }
    public static CPersonTypeManager PersonTypeManager() { return s_personTypeManager ?? (s_personTypeManager = new CPersonTypeManager()); }
    public static CVisualCharacterTypeManager VisualCharacterTypeManager() { return s_visualCharacterTypeManager ?? (s_visualCharacterTypeManager = new CVisualCharacterTypeManager()); }
    public static CFactionTypeManager FactionTypeManager() { return s_factionTypeManager ?? (s_factionTypeManager = new CFactionTypeManager()); }
    public static CNationalityTypeManager NationalityTypeManager() { return s_nationalityTypeManager ?? (s_nationalityTypeManager = new CNationalityTypeManager()); }
    public static CSquadTypeManager SquadTypeManager() { return s_squadTypeManager ?? (s_squadTypeManager = new CSquadTypeManager()); }
    public static CEnemyWeaponTypeManager EnemyWeaponTypeManager() { return s_enemyWeaponTypeManager ?? (s_enemyWeaponTypeManager = new CEnemyWeaponTypeManager()); }
    public static CVisualObjectManager VisualObjectManager() { return s_visualObjectManager ?? (s_visualObjectManager = new CVisualObjectManager()); }
    public static CVehicleManager VehicleManager() { return s_vehicleManager ?? (s_vehicleManager = new CVehicleManager()); }
    public static CGameObjectManager GameObjectManager() { return s_gameObjectManager ?? (s_gameObjectManager = new CGameObjectManager()); }
    public static CScriptManager ScriptManager() { return s_scriptManager ?? (s_scriptManager = new CScriptManager()); }
    public static CTipManager TipManager() { return s_tipManager ?? (s_tipManager = new CTipManager()); }
    public static CTrickShotManager TrickShotManager() { return s_trickShotManager ?? (s_trickShotManager = new CTrickShotManager()); }
    public static CNewsFeedManager NewsFeedManager() { return s_newsFeedManager ?? (s_newsFeedManager = new CNewsFeedManager()); }
    public static CSocialGiftManager SocialGiftManager() { return s_socialGiftManager ?? (s_socialGiftManager = new CSocialGiftManager()); }


    /// <summary>
    /// Reads the saved virtual friends when created.
    /// </summary>
    public static CVirtualFriendManager VirtualFriendManager() { return s_virtualFriendManager ?? (s_virtualFriendManager = new CVirtualFriendManager()); }
    public static COverrideManager OverrideManager() { return s_overrideManager ?? (s_overrideManager = new COverrideManager()); }
    public static CFiveDaysBonus FiveDaysBonus() { return s_fiveDaysBonus ?? (s_fiveDaysBonus = new CFiveDaysBonus()); }
}
