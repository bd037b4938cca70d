/*
 * Runs one 3D shooting mission inside a window: a loading state runs a fixed list of steps that
 * load the location world, objects, AI map and units, then the window moves through intro,
 * get-ready and hunting states. Each Update dispatches on the current state; while hunting,
 * HuntingUpdate ticks the player, timers, projectiles, units, objects and world, and
 * DefineWinnerSide asks for an end result. Pointer input goes first to the HUD and then to the
 * active cursor, which fires Shot; Shot collects picked units, sorts them nearest first and
 * applies damage. A requested result waits in m_FinishResult until its delay runs out, then
 * FinishGameWithResult queues end dialogs. Dialogs are queued first-in first-out, shown one at a
 * time, and advanced by OnCommand until the result screen or the return to the city map ends the
 * hunt.
 */
using System;
using System.Linq;
using System.Resources;


using com.zenmetor.m3g;
using com.zenmetor.shared;
using com.zenmetor.swerve;

public partial class CSwerveGame : Window
{
    /// <summary>
    /// Cached player singleton, taken in the constructor right after the game registers itself
    /// through initSwerveGame; the cover methods and Update query cover progress through it.
    /// </summary>
    DRADARIA_Player m_fpsPlayer;
    public const int MAX_ANIMALS_DUMMIES_COUNT = 20;
    /// <summary>
    /// Only the initial capacity reserved for m_units in the constructor; more units can still be
    /// added past it.
    /// </summary>
    private const int MAX_ESTIMATE_UNITS_COUNT = 10;
    /// <summary>
    /// Number of touch slots tracked per finger; OnPointerEvent drops any event whose finger ID
    /// falls outside 0 to 9.
    /// </summary>
    private const int MAX_FINGERS_COUNT = 10;

    /// <summary>
    /// Both constructors are private, so instances can only be created from code inside this nested
    /// class.
    /// </summary>
    private class AnimalNum
    {
	    private int num;
        private String resId;

	    private AnimalNum()
        {
            num = 0;
            resId = null;
        }

        private AnimalNum(int p_num, String p_resId)
        {
            num = p_num;
            resId = p_resId;
        }
    };

    public delegate void LoadFunc();

    public const int DG_GAME_PLAY_HUD_HEIGHT = 50;
    /// <summary>
    /// Length of the intro fade; Paint divides the remaining intro time by this value, so with 750
    /// ms left the intro screenshot is drawn with a factor of 0.5.
    /// </summary>
    public const int DG_GAME_PLAY_INTRO_TIME_MS = 1500;
    public const int CDH_GAMEPLAY_AMBIENT_SOUNDS_RESTART_MIN_TIME_MS = 5000;
    public const int CDH_GAMEPLAY_AMBIENT_SOUNDS_RESTART_MAX_TIME_MS = 10000;
    public const int CDH_TUTORIAL_DURATION_MS = 240000;
	public const int CHARGE_FADE_IN_TIME_MS = 100;
	/// <summary>
	/// Time the charge overlay stays at full brightness in CHARGE_STATE_WAIT before
	/// updateChargeState switches to fade out.
	/// </summary>
	public const int CHARGE_FADE_SLEEP_TIME_MS = 800;
	/// <summary>
	/// Interpolation length that setChargeState uses for the fade-out stage.
	/// </summary>
	public const int CHARGE_FADE_OUT_TIME_MS = 1300;
    /// <summary>
    /// Default delay between requesting an end result and showing it; an out-of-ammo defeat is
    /// requested with twice this value, 6000 ms.
    /// </summary>
    public const int FINISH_GAME_DELAY_MS = 3000;
    /// <summary>
    /// Converted to the int 5 in BlastGrenade; Explode then compares squared distances against 25.
    /// </summary>
    public const float GRENADE_DAMAGE_RADIUS = 5.0f;
    /// <summary>
    /// Minimum gap in up-time milliseconds between two boss-escape popups in UpdatePopups.
    /// </summary>
    public const uint BOSS_ESCAPE_POPUP_INTERVAL_MS = 3000;
    /// <summary>
    /// Tagging range: ShowUnitInfo reports a unit as tagged in range only when its distance is
    /// below 350, and passes the same value to the info screen.
    /// </summary>
    public const float g_maxTaggingDistance = 350;
    public const int CSG_ROTATE_CAMERA_AREA_WIDTH = 50;
    public const int CSG_ROTATE_CAMERA_AREA_HIGHT = 25;
    public const int CSG_CURSOR_SPEED_X = 8192;
    public const int CSG_CURSOR_SPEED_Y = 8192;
    /// <summary>
    /// Also serves as the average time step in PreliminaryUnitsSumulation.
    /// </summary>
    public const int CSG_CURSOR_REACH_TIME_MS = 60;
    public const int CDH_DECOY_MODE_MESSAGE_SHOW_TIME_MS = 2500;
    /// <summary>
    /// Command attached to mission final dialogs, challenge dialogs and the last level-up dialog;
    /// OnCommand handles it to decide between the result screen and the city map.
    /// </summary>
    public const uint EventId_MissionFinalDialogOk = 3603617190u;
	
    /// <summary>
    /// Cleared by setCamera and set again at the end of every Update.
    /// </summary>
    public bool canShoot;
    public CStrWChar hpText;

    /// <summary>
    /// State IDs handed to ChangeState and compared with GetCurState as ints; NONE is -1, so
    /// LOADING_ON_START is 0 and the rest count up from there.
    /// </summary>
    public enum game_states_type_t
    {
        GAMEPLAY_STATE_NONE = -1,
        GAMEPLAY_STATE_LOADING_ON_START,
        GAMEPLAY_STATE_INTRO,
        GAMEPLAY_STATE_GET_READY,
        GAMEPLAY_STATE_TUTORIAL_OVER_ASK,
        GAMEPLAY_STATE_HUNTING,
        GAMEPLAY_STATE_DIALOG,
        GAMEPLAY_STATE_LEVEL_UP,
    };
    /// <summary>
    /// Set by both finishing methods; once set, Shot returns at its first check.
    /// </summary>
    private bool m_bWasGameFinished;
    private bool m_bWasBossSpawned;
    private bool m_bPlayerWasInCover;

    private CWaitWindow m_pWaitWindow;

    /// <summary>
    /// Commands attached to the success and fail message dialogs after a social post; OnCommand
    /// sets both before opening the wait window.
    /// </summary>
    private uint m_commandOnPostSuccess;
    private uint m_commandOnPostFail;

    /// <summary>
    /// Set by PlayInjureEffect only for unarmored hits; GatherChallengeStats uses it to credit a
    /// mission without injury.
    /// </summary>
    private bool m_bIsPlayerWasInjured;
    /// <summary>
    /// Medkit count captured in the constructor; GatherChallengeStats compares it with the count at
    /// a win.
    /// </summary>
    private int m_medkitsBeforeScene;
    /// <summary>
    /// Seconds timestamp taken when the loading state finishes; a win's completion time is measured
    /// from it.
    /// </summary>
    private uint m_sceneStartTime;
    /// <summary>
    /// Seconds timestamp; UpdateChallenges treats a challenge as newly completed only if its
    /// completion time is later than this.
    /// </summary>
    private uint m_lastChallengeCompletionTime;
    
    public CVector<ICRenderSurface> m_cameraImages;
    public DGCamera m_pCamera;
    public World m_swerveWorld;
    /// <summary>
    /// Every unit in the scene (boss, minions, civilians); UnitGarbageCollector compacts it each
    /// hunting tick, so indexes are not stable across ticks.
    /// </summary>
    private CVector<CUnit> m_units = new CVector<CUnit>();
    private CSkyBox m_skyBox;
    protected CRectangle m_clip;
    /// <summary>
    /// Surface IDs released in DeleteScene, one for each entry.
    /// </summary>
    public static readonly String[] CAMERA_IMAGES_ID = {
        "IDB_HUD_DOWNTOWN_01_CAMERA_01",
        "IDB_HUD_DOWNTOWN_01_CAMERA_02",
        "IDB_HUD_DOWNTOWN_01_CAMERA_03",
        "IDB_HUD_DOWNTOWN_01_CAMERA_04",
    };
    protected DGWorld pDGWorld;
    /// <summary>
    /// A single intersection result reused by every pick in GetDistanceToCollision; each pick
    /// overwrites the previous distance.
    /// </summary>
    private RayIntersection m_rayIntersection;

    /// <summary>
    /// Named scene group used for picking and occlusion; DefineCollisionGeometry keeps it pickable
    /// but not rendered.
    /// </summary>
    private Group m_collisionGeometry;
    private CPathCalculator m_pathCalculator;
    private CGameAIMap m_gameAIMap;
    /// <summary>
    /// Units hit by the current shot; Shot rebuilds it for each shot and sorts it nearest first.
    /// </summary>
    private CVector<CUnit> m_pickedUnit = new CVector<CUnit>();
    /// <summary>
    /// Units inside the current blast radius; Explode empties it at the start of each explosion.
    /// </summary>
    private CVector<CUnit> m_exploitedUnit = new CVector<CUnit>();

    private CDH_Animation m_pCameraAnim;

    private CBountyResultScreen m_pResultScreen;
    private bool m_resultScreenShown;

    private CUnitInfoScreen m_pUnitInfoScreen;

    /// <summary>
    /// Starts at 3 and steps down through 2 to 1 in UpdateMultiplierTimer; Init sets it straight to
    /// 1 when the war timer is off.
    /// </summary>
    private int m_xpMultiplier;
    private int m_multiplierTimerMS;

    /// <summary>
    /// UNIT_MIND_TYPE_COUNT here means no first kill is recorded; RegisterUnitNeutralization
    /// compares against that value.
    /// </summary>
    private EUnitMindType m_firstKilledMindType;
    private CVector<IGameObject> m_objects = new CVector<IGameObject>();
    private bool m_bIsSlowMode;
    private bool m_bIsPeaceTime;
    private bool m_bIsPreliminarySimulation;
    private bool m_bCanBossRunAway;
    private bool m_bWasAtLeastOneShot;

    private CSquad m_pSquad;
    /// <summary>
    /// Number of minions created in InitUnits; IsRequiredSpawnNewMinion compares the alive minion
    /// count with it.
    /// </summary>
    private int m_initialMinionCount;

    private CSquadType m_pSquadType;
    /// <summary>
    /// Peace time accumulates only while the player needs to hide; war time accumulates only while
    /// the countdown is active.
    /// </summary>
    private int m_peaceTimeMS;
    private int m_warTimeMS;

    private bool m_bIsCountdownTimerActive;

    /// <summary>
    /// Unit under the tag point on the previous tick, and how long the same unit has stayed there.
    /// </summary>
    CUnit m_pLastTaggedUnit;
    private int m_taggingTimeMS;

    /// <summary>
    /// Reload handling: when a reload starts in scope mode, the scope is left and
    /// m_needToRestoreScopeMode marks it for return once the reload ends.
    /// </summary>
    private bool m_reloading;
    private bool m_needToRestoreScopeMode;
    /// <summary>
    /// Player level at Init; the number of level-ups earned this hunt is the current level minus
    /// this value.
    /// </summary>
    private int m_playerLevelOnStart;
    private bool m_wasAmbushDialogShown;
    private bool m_bWasBossSwarmed;
    private bool m_bBossIsRunAway;

    /// <summary>
    /// When set, the final dialog's OK returns to the city map instead of opening the result
    /// screen.
    /// </summary>
    private bool m_breakHuntAfterLevelUpDialog;
    /// <summary>
    /// Dialog queue: AddDialogInQueue inserts at index 0 and ShowNextQueueDialog takes the last
    /// element, so dialogs come out in the order they were added.
    /// </summary>
    private CVector<Window> m_dialogsQueue = new CVector<Window>();
    /// <summary>
    /// Condition numbers whose in-mission dialogs were already shown; condition 4 is removed again
    /// when its countdown expires.
    /// </summary>
    private CVector<int> m_firedConditions = new CVector<int>();
    private uint m_lastBossEscapePopupTime;

    private int m_missCount;

    /// <summary>
    /// Pending end result; BOUNTY_RESULT_COUNT means none is pending.
    /// </summary>
    private EBountyResult m_FinishResult;
    private int m_FinishTimeoutMS;

    protected int m_timeElapsed;
    /// <summary>
    /// While positive, HuntingUpdate counts it down and returns before the world simulation runs.
    /// </summary>
    protected int m_validity;

    private CCollision m_pCollision;
    private GrenadeLauncher m_pGrenadeLauncher;
    /// <summary>
    /// Number of dialogs shown and not yet dismissed; OnCommand decrements it on each OK or cancel.
    /// </summary>
    public int m_shownDialogsCount;

    private bool m_need_to_break_scope_mode;
    private CVector<AnimationImpl> m_anims_location = new CVector<AnimationImpl>();
    /// <summary>
    /// Stack of HUD visibility flags: Deactivate pushes one and Activate pops the latest, so nested
    /// deactivations restore in reverse order.
    /// </summary>
    private CVector<bool> m_restore_hud_visibility = new CVector<bool>();

    /// <summary>
    /// Per-finger last pointer position and drag flag, indexed by finger ID.
    /// </summary>
    private int[] m_lastPointerX = new int[MAX_FINGERS_COUNT];
    private int[] m_lastPointerY = new int[MAX_FINGERS_COUNT];
    private bool[] m_moveWithPointer = new bool[MAX_FINGERS_COUNT];

    /// <summary>
    /// The active cursor is one of m_reticul or m_scope, switched by setCursor.
    /// </summary>
    private DGCursor m_cursor;
    private DGCursor m_reticul;
    private DGCursor m_scope;
    private vec3 m_shot_inter_pos;
    private vec3 m_shot_outer_pos;
    private bool m_isGoodShot;
    private bool m_isInited;

    private GamePlayHUD m_gp_hud;
    private bool m_DEBUG_CAN_UPDATE;
    private int m_camerasCount;
    private ParticleSystem m_particle_system;

    private ICRenderSurface m_intro_screen_shot;
    private int m_intro_time_ms;

    /// <summary>
    /// Zero-based camera index; scene camera names are one-based, so index 0 is "Camera01".
    /// </summary>
    private sbyte m_camera_idx;
    private Node[] m_effectsModels = new Node[CSwerveGame.EXPLOSION_COUNT];

    private CDH_Animation[] m_pExplosionAnimation = new CDH_Animation[CSwerveGame.EXPLOSION_COUNT];
    /// <summary>
    /// With one slot, the explosion effect ring in PlayInternalExplosion reuses slot 0 for every
    /// blast.
    /// </summary>
    public const int EXPLOSION_COUNT = 1;

    private game_states_type_t m_state_after_replay;
    private bool m_is_tutorial_back_msg_shown;
    private bool m_need_to_break_hunt;

    CAchievements.achievements_type_t m_active_achievement;

    /// <summary>
    /// Challenge dialogs added by UpdateChallenges; AddCompletedChallengesDialogs queues all of
    /// them.
    /// </summary>
    protected CVector<CTextDialog> m_challengeCompleteDialogs = new CVector<CTextDialog>();

    private CResBank m_bank;

    /// <summary>
    /// XY bounds of the playable area, taken from two dummy nodes in CreateScene, or -100 to 100
    /// when they are absent.
    /// </summary>
    private vec3 m_worldRectLB;
    private vec3 m_worldRectRT;

    /// <summary>
    /// Set when the charge fade-in starts; while set, Shot plays an empty-fire sound instead of
    /// shooting.
    /// </summary>
    private bool m_disable_shooting;
    
    /// <summary>
    /// Timeout for the current state: -1 disables it; Update counts it down and calls fireInterrupt
    /// once it drops below zero.
    /// </summary>
    private int m_state_duration_ms;

    private bool m_bIsWeaponVisible;
    /// <summary>
    /// Countdown that re-arms in-mission dialog condition 4; CheckDialogConditions resets it to
    /// 30000 ms.
    /// </summary>
    private int m_dialogCondition4CountDown;
    /// <summary>
    /// Levels waiting to be shared; the front entry is removed on a level-up OK or when a post is
    /// sent.
    /// </summary>
    private CVector<int> m_levelsToShare = new CVector<int>();

    /// <summary>
    /// Divisor applied to elapsed time in speed mode, read from the game config in the constructor.
    /// </summary>
    private int m_speedUpCoef;
    /// <summary>
    /// Scene clock passed to world and camera animations; in hunting it advances by game time, not
    /// real time.
    /// </summary>
    private int m_sceneGlobalTimeMS;
    /// <summary>
    /// Base duration of the cover camera track; ChangeCover scales it in speed mode.
    /// </summary>
    private int m_cameraCoverTrackOriginalDurationMS;
	
	
    public bool m_wasScopeUsed;
    public bool m_wasSteadyUsed;

    public bool m_isGamePaused;

    private CVector<CVehicleType> m_vehicleType = new CVector<CVehicleType>();
    private CVector<Group> m_vehicleModel = new CVector<Group>();

    private eChargeState m_chargeState;
    private Interpolation m_chargeFader;
    private uint m_chargeStateTime;

    /// <summary>
    /// Follow-up code recorded before a social login starts; Init resets it to 0.
    /// </summary>
    private int m_postStatus;

	enum eChargeState
	{
		CHARGE_STATE_NONE = 0,
		CHARGE_STATE_FADE_IN,
		CHARGE_STATE_WAIT,
		CHARGE_STATE_FADE_OUT,
	};

    /// <summary>
    /// Sets every field to its start value, records the hunt start in the player's stats, and
    /// registers this game through initSwerveGame before it caches the player and reads the config.
    /// </summary>
    public CSwerveGame(ICRenderSurface intro_screen_shot, sbyte cameraIdx = -1) : base(false)
    {
        m_skyBox = new CSkyBox();
        m_gameAIMap = new CGameAIMap();
        m_pathCalculator = new CPathCalculator();
        m_pCamera = null;
        m_timeElapsed = 0;
        m_validity = 0;
        pDGWorld = null;
        m_cursor = null;
        m_reticul = null;
        m_scope = null;
        m_isGoodShot = false;
        m_isInited = false;
        m_DEBUG_CAN_UPDATE = false;
        m_intro_screen_shot = intro_screen_shot;
        m_intro_time_ms = DG_GAME_PLAY_INTRO_TIME_MS;
        m_camera_idx = cameraIdx;
        m_need_to_break_scope_mode = false;
        m_active_achievement = CAchievements.achievements_type_t.ACHIEVEMENT_NONE;
        m_state_duration_ms = -1;
        m_state_after_replay = game_states_type_t.GAMEPLAY_STATE_NONE;
        m_is_tutorial_back_msg_shown = false;
        m_need_to_break_hunt = false;
        m_disable_shooting = false;
        m_chargeState = eChargeState.CHARGE_STATE_NONE;
        m_isGamePaused = false;
        m_pCameraAnim = null;
        m_firstKilledMindType = EUnitMindType.UNIT_MIND_TYPE_COUNT;
        m_pSquad = null;
        m_bIsSlowMode = false;
        m_bIsPeaceTime = true;
        m_bIsPreliminarySimulation = false;
        m_bCanBossRunAway = false;
        m_bWasAtLeastOneShot = false;
        m_pResultScreen = null;
        m_resultScreenShown = false;
        m_pUnitInfoScreen = null;
        m_initialMinionCount = 0;

        // Seconds from hunting info converted to milliseconds; 20 seconds gives a timer of 20000
        // ms for the x3 stage.
        m_multiplierTimerMS = 1000 * App.HuntingInfo().GetXpMultiX3Sec();
        m_xpMultiplier = 3;
        m_bIsCountdownTimerActive = false;
        m_pSquadType = null;
        m_peaceTimeMS = 0;
        m_warTimeMS = 0;
        m_pLastTaggedUnit = null;
        m_taggingTimeMS = 0;
        m_rayIntersection = new RayIntersection();
        m_reloading = false;
        m_needToRestoreScopeMode = false;
        m_bWasBossSwarmed = false;
        m_FinishResult = EBountyResult.BOUNTY_RESULT_COUNT;
        m_FinishTimeoutMS = 0;
        m_wasAmbushDialogShown = false;
        m_breakHuntAfterLevelUpDialog = false;
        m_shownDialogsCount = 0;
        m_bIsWeaponVisible = true;
        m_bWasGameFinished = false;
        m_bWasBossSpawned = false;
        m_bBossIsRunAway = false;
        m_bPlayerWasInCover = false;
        m_lastBossEscapePopupTime = 0;
        m_speedUpCoef = 0;
        m_sceneGlobalTimeMS = 0;
        m_cameraCoverTrackOriginalDurationMS = 0;
        m_pWaitWindow = null;
        m_pCollision = null;
        m_pGrenadeLauncher = null;
        m_medkitsBeforeScene = 0;
        m_sceneStartTime = 0;
        // Starting at the current time means only challenges completed after the hunt starts
        // produce in-game dialogs.
        m_lastChallengeCompletionTime = ICStdUtil.GetTimeSeconds();
        m_bIsPlayerWasInjured = false;
        m_missCount = 0;
        m_currentEffectID = 0;

        for (int finger = 0; finger < MAX_FINGERS_COUNT; ++finger)
        {
            m_lastPointerX[finger] = 0;
            m_lastPointerY[finger] = 0;
            m_moveWithPointer[finger] = false;
        }

        DRADARIA_Player.GetInstance().GetGameStats().RegisterHuntStart();
        DRADARIA_Player.GetInstance().GetChallengeStats().RegisterHuntStart(App.HuntingInfo().GetLocationName());

        // Retrieving initialized swerve world
        App.DGH().initSwerveGame(this);

        m_fpsPlayer = DRADARIA_Player.GetInstance();
        m_units.EnsureCapacity(MAX_ESTIMATE_UNITS_COUNT);

		// Speed mode divides elapsed times and the cover duration by this value, so a value of
		// zero or less is replaced by 1 to keep those divisions valid.
		m_speedUpCoef = App.DGH().GetGameConfig().GetIntegerValueByToken("GO_PILL_SPEED_MULTIPLIER", true);
		if (!GlobalFunctions.CHECK(m_speedUpCoef > 0, "Very strange speeding-up coefficient"))
		{
			m_speedUpCoef = 1;
		}

        // Snapshot for the medkit challenge check in GatherChallengeStats.
        m_medkitsBeforeScene = DRADARIA_Player.GetInstance().GetMedkitsCount();
    }
    public override void Dispose()
    {
        // Base disposal runs first, then CleanUp tears down the scene, sounds and weapon
        // resources.
        base.Dispose();
        CleanUp();
    }
    public int getScreenWidth()
    {
        return App.DGH().GetScreenWidth();
    }
    public int getScreenHeight()
    {
        return App.DGH().GetScreenHeight();
    }
    public AnimationImpl GetAnimationByName(String animName)
    {
        CVector<AnimationImpl> anim_loc = m_anims_location;
        return AnimationImpl.getAnimationByName(animName, ref anim_loc);
    }
    /// <summary>
    /// Projects a world point to pixels: homogeneous transform, divide by w, then map clip space
    /// from -1..1 to 0..size with Y flipped. With clip (0.5, 0.5) on an 800x480 screen, x =
    /// 1.5*0.5*800 = 600 and y = 0.5*0.5*480 = 120.
    /// </summary>
    public static void vector3DtoScreen(swvVector3D pos, ref Transform camprojection,
                                 ref int screenX, ref int screenY, ref float screenZ)
    {
        float[] vec = { pos.x, pos.y, pos.z, 1.0f };
        float w;
        float clip_x, clip_y;

        camprojection.transform(vec);

        w = vec[3];
        clip_x = vec[0] / w;
        clip_y = vec[1] / w;

        screenX = (int)((1.0f + clip_x) * 0.5f * WindowApp.Width());
        screenY = (int)((1.0f - clip_y) * 0.5f *  WindowApp.Height());
        // screenZ acts as an opt-in flag: only a caller that passes a non-zero value gets w back
        // in it.
        if (0.0f != screenZ)
        {
            screenZ = vec[3];
        }
    }

    /// <summary>
    /// Applies damage to a unit already picked by a shot and reports whether it landed; Shot calls
    /// it after CalcDamageAndKillingPosibility, so CanBeKilled reflects the damage just computed.
    /// </summary>
    public bool DefineShotProbability(EHitType ht, CDH_Weapon pWeapon, CUnit pUnit)
    {
        if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid CDH_Weapon pointer"))
        {
            return false;
        }

        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
        {
            return false;
        }
        vec3 victim2gun = App.DGH().getCSwerveGame().GetCurrentCameraPos() - pUnit.GetBody().GetWorldPosition();
        // Squared camera-to-unit distance, scaled by a fixed factor before comparing it with the
        // squared effective range. With range 100 (10000) and a raw distance of 30 (900 * 10.7584,
        // about 9683) the hit lands without a roll.
        float sqrDistance = 10.7584f *victim2gun.SqrLen();
        float sqrESR = pWeapon.effectiveRange() * pWeapon.effectiveRange();
        // Within effective range the hit always lands. Beyond it, DRADARIA_Math.GetProbabiliyOutcome(4)
        // decides, and a landed out-of-range hit on a killable unit is recorded as an out-of-range
        // kill.
        if (sqrDistance <= sqrESR)
        {
            pUnit.SetHitType(ht);
            pUnit.ReceivedDamage();
            return true;
        }
        else
        {
            if (DRADARIA_Math.GetProbabiliyOutcome(4))
            {
                // The out-of-range stats are counted only when the computed damage can kill; the
                // damage itself is applied either way.
                if (pUnit.CanBeKilled())
                {
                    App.TrickShotManager().RegisterEvent(CTrickShotManager.EEvent.EVENT_KILL_WHO_OUT_OF_RANGE);
                    DRADARIA_Player.GetInstance().GetGameStats().RegisterOutOfRangeKill();
                    DRADARIA_Player.GetInstance().GetChallengeStats().AddKillsOutOfRange(1);
                }
                pUnit.SetHitType(ht);
                pUnit.ReceivedDamage();
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Handles one trigger pull at screen point x,y. Projectile weapons hand off to LaunchGrenade;
    /// other weapons collect picked units, damage barrels and other objects, then apply damage to
    /// the units nearest first and update miss, multi-kill and boat statistics.
    /// </summary>
    public void Shot(int x, int y)
    {
        if (m_bWasGameFinished)
        {
            return;
        }

        // While the charge effect blocks shooting, the player hears an empty-fire sound and no
        // ammo is used.
        if (m_disable_shooting)
        {
            App.SoundManager().PlaySound("IDM_FIRE_EMPTY", false, false);
            return;
        }

        CDH_Weapon weapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
        if (!GlobalFunctions.CHECK(weapon != null, "Invalid pointer to active weapon"))
        {
            return;
        }

        bool isShotDone = false;
        // A pending scope break also blocks the shot until HuntingUpdate finishes switching the
        // scope.
        bool canShot = weapon.IsReadyForUse() && !m_need_to_break_scope_mode;

        if (canShot)
        {
            isShotDone = weapon.MakeShot();
            if (isShotDone)
            {
                // The camera shot effect plays only when the weapon actually fired.
                m_pCamera.Shot(1.2f, 200);
            }
        }

        if (isShotDone)
        {
            // Grenades deal no damage here; damage comes later through BlastGrenade and Explode
            // when the projectile hits.
            if (weapon.IsProjectile())
            {
                LaunchGrenade(weapon);
                return;
            }

            pDGWorld.shot(x, y);

            // A fresh list per shot, so units picked by an earlier shot are never carried over.
            m_pickedUnit = new CVector<CUnit>();

            DRADARIA_Player.GetInstance().GetGameStats().AddShotsNumber(1);
            // First pass: collect hittable units. Spread weapons test the unit against the gun
            // camera and collision geometry; other weapons rely on pick data that UpdateUnits
            // resets and refreshes with ResetPickInfo and Pick each hunting tick.
            for (int n = 0; n < m_units.Size(); ++n)
            {
                EHitType hitType = EHitType.HIT_REGULAR;
                CUnit pUnit = m_units.ElementAt(n);
                if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointere to CUnit"))
                    continue;

                if (!pUnit.CanBeHandled())
                {
                    continue;
                }

                Camera pGunCam = m_swerveWorld.getActiveCamera();
                float screenX = m_cursor.GetTagX();
                float screenY = m_cursor.GetTagY();

                if (weapon.IsSpread())
                {
                    if (pUnit.SpreadPick(ref pGunCam, ref m_collisionGeometry))
                    {
                        m_pickedUnit.AddElement(pUnit);
                    }
                }
                else
                {
                    if (pUnit.GetPickInfo(ref hitType))
                    {
                        m_pickedUnit.AddElement(pUnit);
                    }
                }
            }

            // Barrels and other scene objects are hit independently of units.
            HandleGameObjectShot(weapon, x, y);

            // Sorting nearest first lets the tranquilizer rule below keep only the closest unit;
            // with three units picked, only the nearest is processed.
            SortUnitPickDistance(m_pickedUnit);
            CPlayerGameStats cStats = DRADARIA_Player.GetInstance().GetGameStats();
            int beforeHSCount = cStats.GetHeadshotsNumber();
            int pickedUnitCount = m_pickedUnit.Size();
            if (weapon.isTranquillize() &&
                pickedUnitCount > 1)
            {
                pickedUnitCount = 1;
            }
            int killedUnitCount = 0;
            bool isUnitHit = false;
            // For each processed unit: read its hit type, clear trick-shot events, compute damage,
            // then apply it through DefineShotProbability. isUnitHit stays true once any unit is
            // hit.
            for (int index = 0; index < pickedUnitCount; ++index)
            {
                CUnit pUnit = m_pickedUnit.ElementAt(index);
                if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
                    return;

                EHitType curHitType = EHitType.HIT_REGULAR;
                pUnit.GetPickInfo(ref curHitType);
                App.TrickShotManager().ResetEvents();
                pUnit.CalcDamageAndKillingPosibility(curHitType, weapon);
                isUnitHit |= DefineShotProbability(curHitType, weapon, pUnit);
                // Units that entered neutralization with this shot count as kills for trick shots,
                // the remaining-units popup and multi-kill stats.
                if (pUnit.IsDuringNeutralization())
                    ++killedUnitCount;
            }
            App.TrickShotManager().SetKillCount(killedUnitCount);
            ShowLeftUnitPopUp(killedUnitCount);
            // A shot that damaged no unit counts as a miss and breaks the headshots-in-a-row
            // streak.
            if (!isUnitHit)
            {
                cStats.RegisterShootMissed();
                ++m_missCount;
                DRADARIA_Player.GetInstance().GetChallengeStats().ResetHeadshotsInRow();
            }

            cStats.RegisterMultiKill(killedUnitCount);
            // On the boat, headshots earned by this shot are the difference in the headshot
            // counter: 4 before and 6 after registers 2.
            if (IsOnBoat())
            {
                int afterHSCount = cStats.GetHeadshotsNumber();
                int shotsOnBoat = afterHSCount - beforeHSCount;
                if (0 < shotsOnBoat)
                    cStats.RegisterHeadshotsOnBoat(shotsOnBoat);
            }
        }
    }

    /// <summary>
    /// Shows a directional injury marker when a unit hits the player. Both directions are flattened
    /// to the horizontal plane; the cosine decides whether to show anything, and the sign of the
    /// cross product's Z picks the left or right marker.
    /// </summary>
    public void PlayInjureEffect(CUnit pUnit, bool isArmor)
    {
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
        {
            return;
        }

        vec3 dir = GetCurrentCameraPos() - pUnit.GetBody().GetWorldPosition();
        dir.z = 0;
        vec3 norm_dir = dir.Norm();

        vec3 cam_dir = m_pCamera.GetViewDirection();
        cam_dir.z = 0;
        vec3 norm_cam_dir = cam_dir.Norm();
        float cosAngle = norm_cam_dir.Dot(norm_dir);
        vec3 cross = norm_cam_dir.Cross(norm_dir);
        // Cosines below 0.1 (an angle of more than about 84 degrees) produce no marker and no
        // injury flag.
        if (cosAngle < 0.1f)
        {
            return;
        }

        if (null != m_gp_hud)
        {
            if (cross.z < 0)
            {
                m_gp_hud.PlayEnjureEffect((float)-90, isArmor);
            }
            else
            {
                m_gp_hud.PlayEnjureEffect((float)90, isArmor);
            }
        }

        // Armor hits still show the marker but do not spoil the no-injury challenge.
        if (!isArmor)
        {
            m_bIsPlayerWasInjured = true;
        }
    }

    public GamePlayHUD GetHUD()
    {
        return m_gp_hud;
    }

    public int GetCurLocationBonusPts()
    {
        return 0;
    }

    public bool IsGamePaused()
    {
        // Any state other than hunting counts as paused here; this is separate from
        // m_isGamePaused, which OnCommand toggles.
        return GetCurState() != (int)game_states_type_t.GAMEPLAY_STATE_HUNTING;
    }

    public ParticleSystem GetParticleSystem()
    {
        return m_particle_system;
    }

    /// <summary>
    /// Pushes the current HUD visibility and hides the HUD; Activate pops the saved value. Both
    /// call PointerBreak on the active cursor.
    /// </summary>
    public virtual void Deactivate()
    {
        m_restore_hud_visibility.AddElement(m_gp_hud.IsVisible());
        m_gp_hud.Hide(true);
        if (m_cursor != null)
        {
            m_cursor.PointerBreak();
        }
    }
    public virtual void Activate()
    {
        if (!m_restore_hud_visibility.IsEmpty())
        {
            int last_index = m_restore_hud_visibility.Size() - 1;
            bool need_to_show = m_restore_hud_visibility.ElementAt(last_index);
            m_restore_hud_visibility.RemoveElementAt(last_index);
            if (need_to_show)
            {
                m_gp_hud.Show();
            }
        }
        if (m_cursor != null)
        {
            m_cursor.PointerBreak();
        }
    }
    /// <summary>
    /// Ends the hunt with a result: returns at once if the result screen is already shown, records
    /// hunt-end and challenge stats, then routes to the win dialogs, the fail dialog, or, for a
    /// refused fight, the return confirmation.
    /// </summary>
    public void FinishGameWithResult(EBountyResult result, bool enforceQuery = true)
    {
		if (m_resultScreenShown)
		{
			return;
		}

        // The hunt end is registered with the result passed to this call.
        DRADARIA_Player.GetInstance().GetChallengeStats().RegisterHuntEnd(result);
        GatherChallengeStats(result);

        if (m_bWasGameFinished && !enforceQuery)
        {
            return;
        }
        m_bWasGameFinished = true;
        App.HuntingInfo().SetBountyResult(result);

        // A refused fight skips rewards and result dialogs and asks for confirmation to return
        // instead.
        if (EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT != result)
        {
            if (!m_resultScreenShown)
            {
                // A win adds the rewarded XP before the final dialogs are built, so
                // AddLevelUpDialogs sees any new levels.
                if (App.HuntingInfo().IsPlayerWin())
                {
                    DRADARIA_Player.GetInstance().AddXp(App.HuntingInfo().GetRewardedXp());
                    ShowMissionFinalDialogs();
                }
                else
                {
                    if (0 == DRADARIA_Player.GetInstance().GetHp()) // Player dead, not bosses
                    {
                        DRADARIA_Player.GetInstance().GetGameStats().AddWoundedFailBounties(1);
                    }

                    ShowFailResultDialog();
                }
            }
        }
        else
        { 
            ShowReturnToGpsConfirmation();
        }
    }

    /// <summary>
    /// Requests a delayed end result; UpdateGameFinishing applies it once the delay runs out. A
    /// request is accepted when none is pending, when death replaces a non-death result, or when
    /// anything replaces a pending out-of-ammo. A pending win followed by a death becomes the
    /// death; a pending death ignores later requests; repeating the same result does not restart
    /// the timer.
    /// </summary>
    public void FinishGameWithResultAndDelayMS(EBountyResult result, int delayMS = -1)
    {
        if (m_FinishResult == EBountyResult.BOUNTY_RESULT_COUNT ||
            ((m_FinishResult != EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_DEATH) && (result == EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_DEATH)) ||
            ((m_FinishResult == EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_OUT_OF_AMMO) && (result != EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_OUT_OF_AMMO)))
        {
            m_FinishResult = result;
            // -1 selects the default of 3000 ms.
            m_FinishTimeoutMS = (delayMS != -1)? delayMS : FINISH_GAME_DELAY_MS;
            m_bWasGameFinished = true;
        }
    }

    public bool IsShootingDisabled()
    {
        return m_disable_shooting;
    }

    public void getWorldRect(out vec3 lb, out vec3 rt)
    {
        lb = m_worldRectLB;
        rt = m_worldRectRT;
    }

    /// <summary>
    /// Activates scene camera "CameraNN" with NN = idx+1 in two digits (0 gives "Camera01", 9 gives
    /// "Camera10"). If no camera has that name, the active camera stays as it was, but the DGCamera
    /// wrapper is still rebuilt around whatever camera is active, using the hunting info angle
    /// limits.
    /// </summary>
    public void setCamera(int idx)
    {
        String camID = String.Format("Camera{0}", (idx + 1).ToString("00"));
        Camera cam = (Camera)m_swerveWorld.find(DGHelper.getSwerveID(camID));

        if (cam != null)
        {
            m_camera_idx = (sbyte)idx;
            m_swerveWorld.setActiveCamera(cam);
            Camera activeCam = m_swerveWorld.getActiveCamera();
            App.DGH().SetCameraSize(ref activeCam, getScreenWidth(), getScreenHeight(),
                                camera_size_update_type_t.CAMERA_NEW_SIZE);
        }

        m_pCamera = null;
        float maxAngleRL = App.HuntingInfo().GetMaxCameraHorzAngle();
        float maxAngleUD = App.HuntingInfo().GetMaxCameraVertAngle();
        m_pCamera = new DGCamera(m_swerveWorld.getActiveCamera(), maxAngleRL, maxAngleUD);

        canShoot = false;
    }

    /// <summary>
    /// Ends the preview by calling the two camera hooks and then replacing the state with the
    /// intro.
    /// </summary>
    public void finishPreviewScene()
    {
        hideAnimalsForCurrentCamera();

        checkCharge();

        Camera cam = m_swerveWorld.getActiveCamera();

        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_INTRO, eStateTransitionType.STATE_CHANGE_REPLACE);
    }

    /// <summary>
    /// Counts scene cameras named Camera01, Camera02 and so on, stopping at the first missing
    /// number; a scene with Camera01, Camera02 and Camera04 gives 2.
    /// </summary>
    public int getCamerasCount()
    {
        String camID = String.Empty;
        int count = 0;
        Camera cam = new Camera();

        do
        {
            camID = String.Format("Camera{0}", (count + 1).ToString("00"));
            cam = (Camera)m_swerveWorld.find(DGHelper.getSwerveID(camID));
            if (cam != null)
            {
                ++count;
            }
        } while (cam != null);
        return count;
    }

    /// <summary>
    /// Picks the targetting or hunt objective dialog; when none is created nothing changes.
    /// Otherwise it enters the dialog state and shows the dialog through the queue.
    /// </summary>
    public void ShowObjective()
    {
        Window pObjDlg = null;
        if (App.HuntingInfo().IsTargetting())
        {
            pObjDlg = DRADARIA_GPSMap.CreateBeforeTargettingDialog(false);   
        }
        else
        {
            pObjDlg = DRADARIA_GPSMap.CreateBeforeHuntDialog(false);
        }
        if (null == pObjDlg)
        {
            return;
        }

        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_DIALOG, eStateTransitionType.STATE_CHANGE_REPLACE);
        AddDialogInQueue(pObjDlg);
        ShowNextQueueDialog();
    }

    public DGCamera GetDGCamera()
    {
        return m_pCamera;
    }

    /// <summary>
    /// Moves the player into or out of cover by playing the cover camera track. IsNeedHide picks
    /// the direction: going into hiding centers the view and plays the track forward, coming out
    /// returns to the saved view and plays it reversed. Needs the animation, camera and HUD to
    /// exist.
    /// </summary>
    public void ChangeCover()
    {
        if (null == m_pCameraAnim || 
            null == m_pCamera ||
            null == m_gp_hud)
        {
            return;
        }
        if (m_fpsPlayer.IsNeedHide())
        {
            CGameAnalytics.logCoverUsed(App.HuntingInfo().GetAAMissionId(), App.DGH().GetGamePlayManager().GetActiveWeapon().getId());
        }

        // In speed mode the track is shortened by the speed divisor: a 1200 ms track with divisor
        // 3 plays in 400 ms.
        int durationMS = 0;
        if (DRADARIA_Player.GetInstance().IsSpeedMode())
        {
            durationMS = m_cameraCoverTrackOriginalDurationMS / m_speedUpCoef;
        }
        else
        {
            durationMS = m_cameraCoverTrackOriginalDurationMS;
        }
        m_pCameraAnim.setControllerDuration(0, durationMS);
        if (m_fpsPlayer.IsNeedHide())
        {
            m_pCamera.centerView(durationMS);
        }
        else
        {
            m_pCamera.returnToSavedView(durationMS);
        }
        // The cover button stays disabled until Update sees the track finish and calls EndCover.
        m_gp_hud.EnableDockCoverButton(false);
        if (m_fpsPlayer.IsNeedHide())
        {
            m_pCameraAnim.setCurrentController(m_sceneGlobalTimeMS, 0, false);
        }
        else
        {
            m_pCameraAnim.setCurrentController(m_sceneGlobalTimeMS, 0, true);
        }
        m_fpsPlayer.StartCover();
        m_bPlayerWasInCover = true;
        DRADARIA_Player.GetInstance().GetGameStats().AddCoversUsed(1);
        m_gp_hud.ChangeDockCoverButtonState();
    }

    public bool IsCoverInProgress()
    {
        return m_fpsPlayer.IsInProgress();
    }

    public bool IsInCover()
    {
        return m_fpsPlayer.IsInHide();
    }

    public int GetSceneTimeMS()
    {
        return m_sceneGlobalTimeMS;
    }

    public bool IsSlowMode()
    {
        return m_bIsSlowMode;
    }

    public void SetSlowMode(bool bEnable)
    {
        m_bIsSlowMode = bEnable;
    }

    public bool IsPreliminarySimulation()
    {
        return m_bIsPreliminarySimulation;
    }

    public bool IsPeaceTime()
    {
        return m_bIsPeaceTime;
    }

    public bool CanBossRunAway()
    {
        return m_bCanBossRunAway;
    }

    public bool WasAtLeastOneShot()
    {
        return m_bWasAtLeastOneShot;
    }

    /// <summary>
    /// True when fewer combat minions are alive than were created at start; with 4 created and 3
    /// alive it returns true. Tranquillized minions do not count as alive, and ambush missions
    /// always return false.
    /// </summary>
    public bool IsRequiredSpawnNewMinion()
    {
        if (App.HuntingInfo().IsAmbush())
        {
            return false;
        }

        int aliveMinionCount = 0;
        for (int index = 0; index < m_units.Size(); ++index)
        {
            CUnit pUnit = m_units.ElementAt(index);
            if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer to CUnit in CSwerveGame::m_units"))
            {
                continue;
            }
            if (!pUnit.IsDead() && !pUnit.IsTranquillized() && (EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION == pUnit.GetMindType()))
            {
                ++aliveMinionCount;
            }
        }
        return aliveMinionCount < m_initialMinionCount;
    }

    public bool WasBossSpawned()
    {
        return m_bWasBossSpawned;
    }

    public bool IsBossRunAway()
    {
        return m_bBossIsRunAway;
    }

    /// <summary>
    /// Opens the info screen for a tagged unit. If the open screen already shows this unit, its
    /// close timer is flushed and nothing else happens; a screen for another unit is closed first.
    /// </summary>
    public void ShowUnitInfo(CUnit pUnit, int deltaHp = 0)
    {
        if (null != m_pUnitInfoScreen && !m_pUnitInfoScreen.IsClosingState())
        {
            if (m_pUnitInfoScreen.GetUnit() == pUnit)
            {
                m_pUnitInfoScreen.FlushBeforeCloseTimer();
                return;
            }
            m_pUnitInfoScreen.Close();
        }

        float distance = GetDistanceToUnit(pUnit);
        // The unit is marked as the target boss only when its screen name matches the mission boss
        // and the mission is a targetting or revenge one.
        bool isTargetBoss = (pUnit.GetScreenName() == App.HuntingInfo().GetBossScreenName()) &&
            (App.HuntingInfo().IsTargetting() || App.HuntingInfo().IsRevenge());
        m_pUnitInfoScreen = new CUnitInfoScreen(this, pUnit, distance, g_maxTaggingDistance, true, deltaHp, isTargetBoss);
        AddToFront(m_pUnitInfoScreen);
        bool isInTaggingRange = distance < g_maxTaggingDistance;
        pUnit.GetBody().OnTagged(isInTaggingRange);
    }

    public void ShowUnitKillScreen(CUnit pUnit)
    {
        if (null != m_pUnitInfoScreen)
        {
            m_pUnitInfoScreen.Close();
        }
        float distance = GetDistanceToUnit(pUnit);
        m_pUnitInfoScreen = new CUnitInfoScreen(this, pUnit, distance, g_maxTaggingDistance, false, 0, false);
        AddToFront(m_pUnitInfoScreen);
    }

    public void OnUnitInfoScreenClosed()
    {
        m_pUnitInfoScreen = null;
    }

    public ICRenderSurface GetCameraSnapshot(int camId)
    {
        return m_cameraImages.ElementAt(camId);
    }

    public void SetPeaceTimeEnable(bool bEnable)
    {
        m_bIsPeaceTime = bEnable;
    }

    public void RegisterAtLeastOneShot()
    {
        m_bWasAtLeastOneShot = true;
    }

    /// <summary>
    /// Applies the mission rules for a neutralized unit, in order. Killing a forbidden civilian
    /// requests a defeat and stops there; a first non-boss kill in a boss-first mission outside an
    /// ambush lets the boss run away and also stops, so the civilian penalty below is skipped in
    /// both cases.
    /// </summary>
    public void RegisterUnitNeutralization(EUnitMindType mindType)
    {
        if ((EUnitMindType.UNIT_MIND_TYPE_CIVILIAN == mindType) && App.HuntingInfo().IsCivilianKillingForbidden())
        {
            FinishGameWithResultAndDelayMS(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_CIVILIAN_KILLING, -1);
            return;
        }

        if ((EUnitMindType.UNIT_MIND_TYPE_COUNT == m_firstKilledMindType) &&
            (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS != mindType) &&
            App.HuntingInfo().IsBossKillingFirst() &&
            !App.HuntingInfo().IsAmbush())
        {
            m_bCanBossRunAway = true;
            return;
        }

        if ((EUnitMindType.UNIT_MIND_TYPE_CIVILIAN == mindType) && App.HuntingInfo().IsCivilianKillingPenalty())
        {
            int penalty = App.HuntingInfo().GetCivilianKillingPenalty();
            App.HuntingInfo().ReduceRewardMoney(penalty);
        }
    }

    public int GetXpMultiplier()
    {
        return m_xpMultiplier;
    }

    /// <summary>
    /// Euclidean distance from the current camera position to the unit; a null unit gives 0.
    /// </summary>
    public float GetDistanceToUnit(CUnit pUnit)
    {
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid unit pointer"))
        {
            return 0;
        }
        vec3 unit2cam = GetCurrentCameraPos() - pUnit.GetBody().GetWorldPosition();
        float sqrDistance = unit2cam.Dot(unit2cam);
        float distance = DGHelper.sqrt(sqrDistance);
        return distance;
    }

    /// <summary>
    /// Counts units of one mind type that are neither dead nor tranquillized; an out-of-range type
    /// returns 0.
    /// </summary>
    public int GetAlivaUnitByType(EUnitMindType type)
    {
        if (!GlobalFunctions.CHECK(type >= 0 && type < EUnitMindType.UNIT_MIND_TYPE_COUNT, "Wrong unit mind type"))
        {
            return 0;
        }

        int aliveCount = 0;
        for (int index = 0; index < m_units.Size(); ++index)
        {
            CUnit pUnit = m_units.ElementAt(index);
            if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer to CUnit. Pointer has to be valid"))
            {
                continue;
            }
            if (!pUnit.IsDead() && !pUnit.IsTranquillized() && (pUnit.GetMindType() == type))
            {
                ++aliveCount;
            }
        }

        return aliveCount;
    }

    public int GetAliveMinionCount()
    {
        return GetAlivaUnitByType(EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION);
    }

    public int GetAliveBossCount()
    {
        return GetAlivaUnitByType(EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS);
    }

    virtual protected void Build()
    {
    }

    /// <summary>
    /// Insertion sort by ascending pick distance; the strict comparison keeps equal distances in
    /// their original order. Distances 30, 10, 20 end up as 10, 20, 30.
    /// </summary>
    private void SortUnitPickDistance(CVector<CUnit> unitVec)
    {
        for (int index = 0; index < unitVec.Size(); ++index)
        {
            CUnit pUnit = unitVec.ElementAt(index);
            if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
            {  
                return;
            }

            float pickDistance = pUnit.GetBody().GetPickDistance();
            int curPos = index - 1;
            for (; (curPos >= 0) && (unitVec.ElementAt(curPos).GetBody().GetPickDistance() > pickDistance); --curPos)
            {
                unitVec[curPos + 1] = unitVec.ElementAt(curPos);
            }
            unitVec[curPos + 1] = pUnit;
        }
    }
    /// <summary>
    /// Queues the return confirmation first, then any level-up and challenge dialogs, so the
    /// confirmation is shown first. If anything else was queued or levels were gained, the last
    /// final OK returns to the map; otherwise the confirmation's own buttons send the return
    /// command.
    /// </summary>
    public void ShowReturnToGpsConfirmation()
    {
        CTextDialog pDialog = new CTextDialog();
        pDialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
        pDialog.SetMessageText(ResString("IDS_RETURN_TO_GPS_TEXT"), null);
        pDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
        AddDialogInQueue(pDialog);
        int newLevels = AddLevelUpDialogs();
        AddCompletedChallengesDialogs();
        if (m_dialogsQueue.Size() > 1 || newLevels > 0)
        {
            m_breakHuntAfterLevelUpDialog = true;
        }
        else
        {
            pDialog.SetButtonsCommands(GlobalEventIds.EventId_CityMapReturnAccepted);
        }
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_DIALOG, eStateTransitionType.STATE_CHANGE_REPLACE);
        ShowNextQueueDialog();
    }

    /// <summary>
    /// Queues a quit confirmation whose buttons send the quit command, then enters the dialog state
    /// and shows it.
    /// </summary>
    public void ShowQuitAppConfirmation()
    {
        CTextDialog pDialog = new CTextDialog();
        pDialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
        pDialog.SetMessageText(ResString("IDS_QUIT_APP_TEXT"), null);
        pDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
        AddDialogInQueue(pDialog);
        pDialog.SetButtonsCommands(GlobalEventIds.EventId_QuitAppAccepted);
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_DIALOG, eStateTransitionType.STATE_CHANGE_REPLACE);
        ShowNextQueueDialog();
    }

    /// <summary>
    /// Records challenge stats, but only for the two win results: completion time in seconds since
    /// the scene started, no medkits used, the completed bounty, no injury, and a miss-free ambush.
    /// </summary>
    private void GatherChallengeStats(EBountyResult huntResult)
    {
        if (huntResult == EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_ALL ||
            huntResult == EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_BOSS)
        {
            uint currTimeSec = ICStdUtil.GetTimeSeconds();
            uint missionPerfomanceTime = currTimeSec - m_sceneStartTime;
            DRADARIA_Player.GetInstance().GetChallengeStats().RegisterMissionCompletionTime(missionPerfomanceTime);

            int medkitsPicked = DRADARIA_Player.GetInstance().GetMedkitsCount();
            // Equal medkit counts before and after count as a mission without medkits.
            if (m_medkitsBeforeScene == medkitsPicked)
            {
                DRADARIA_Player.GetInstance().GetChallengeStats().AddMissionsWithoutMedkitsUsed(1);
            }

            DRADARIA_Player.GetInstance().GetChallengeStats().AddCompletedBounties(1);
            if (!m_bIsPlayerWasInjured)
            {
                DRADARIA_Player.GetInstance().GetChallengeStats().AddMissionsWithoutInjure(1);
            }

            // A war timer with zero alert time counts as an ambush for the miss-free challenge.
            bool isWarTimerSwitchedOn = (App.HuntingInfo().IsWarTimerEnabled() && (App.HuntingInfo().GetAlertTimeSec() == 0));
            if (m_missCount == 0)
            {
                if (App.HuntingInfo().IsAmbush() || isWarTimerSwitchedOn)
                {
                    DRADARIA_Player.GetInstance().GetChallengeStats().AddAmbushWithoutMiss(1);
                }
            }
        }
    }

    /// <summary>
    /// Runs every hunting tick to decide whether the hunt is over. Player death ends it at once;
    /// otherwise each non-civilian unit is checked for mission rule breaks or a boss win, which
    /// request a delayed result and return. After the loop, no living non-civilians means a win by
    /// killing all, and no ammo left in either weapon's active ammo means an out-of-ammo defeat.
    /// </summary>
    private void DefineWinnerSide()
    {
        if (DRADARIA_Player.GetInstance().GetHp() <= 0)
        {
            FinishGameWithResult(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_DEATH,  true);
            return;
        }

        int aliveCount = 0;
        for (int index = 0; index < m_units.Size(); ++index)
        {
            CUnit pUnit = m_units.ElementAt(index);
            if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer to CUnit. Pointer has to be valid"))
            {
                continue;
            }
            EUnitMindType type = pUnit.GetMindType();
            if (EUnitMindType.UNIT_MIND_TYPE_CIVILIAN == type)
            {
                continue;
            }
            // Tranquillized units count as neutralized for the all-killed win.
            if (!pUnit.IsDead() && !pUnit.IsTranquillized())
            {
                ++aliveCount;
            }

            if (!App.HuntingInfo().IsAmbush() && App.HuntingInfo().IsBossNeedToBeTranquillized() && (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == type) && (pUnit.IsDead()))
            {
                FinishGameWithResultAndDelayMS(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_KILL_BOSS_INSTEAD_TRANQUILLIZE, -1);
                return;
            }

            if (!App.HuntingInfo().IsAmbush() && !App.HuntingInfo().IsBossNeedToBeTranquillized() && (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == type) && (pUnit.IsTranquillized()))
            {
                FinishGameWithResultAndDelayMS(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_TRANQUILLIZE_BOSS_INSTEAD_KILL, -1);
                return;
            }

            if (!App.HuntingInfo().IsAmbush() && (EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION == type) && !App.HuntingInfo().IsBossKillingWin() && (pUnit.IsTranquillized()))
            {
                FinishGameWithResultAndDelayMS(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_TRANQUILLIZE_MINION_INSTEAD_KILL, -1);
                return;
            }

            if (!App.HuntingInfo().IsAmbush() && (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == type) && (App.HuntingInfo().IsBossKillingWin()))
            {
                if (pUnit.IsDead() || pUnit.IsTranquillized())
                {
                    FinishGameWithResultAndDelayMS(EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_BOSS, -1);
                    return;
                }
            }
        }

        // Because this check repeats every tick, FinishGameWithResultAndDelayMS ignores repeats of
        // the same pending result, so the delay is not restarted.
        if (0 == aliveCount)
        {
            int addXp = 0;
            App.ProgressSystem().RegisterGameEvent(CProgressSystem.EGameEvent.GAME_EVENT_MISSION_COMPLETED, addXp, -1);
            FinishGameWithResultAndDelayMS(EBountyResult.BOUNTY_RESULT_PLAYER_WIN_BY_KILLING_ALL, -1);
        }
        else
        {
            CAmmo activeAmmo01 = App.DGH().GetGamePlayManager().GetWeapon01().GetActiveAmmo();
            CAmmo activeAmmo02 = App.DGH().GetGamePlayManager().GetWeapon02().GetActiveAmmo();
            int availableAmmo =
                DRADARIA_Player.GetInstance().GetAvailableAmmo(activeAmmo01) +
                DRADARIA_Player.GetInstance().GetAvailableAmmo(activeAmmo02);
            if (availableAmmo <= 0)
            {
	            FinishGameWithResultAndDelayMS(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_OUT_OF_AMMO, FINISH_GAME_DELAY_MS*2);
            }
        }
    }

    /// <summary>
    /// Counts the pending result's delay down in real time and, once it reaches zero, finishes the
    /// game with enforceQuery and clears the pending result. A 3000 ms delay at 16 ms frames takes
    /// about 188 ticks.
    /// </summary>
    private void UpdateGameFinishing(int timeElapsedMS)
    {
        if (EBountyResult.BOUNTY_RESULT_COUNT == m_FinishResult)
        {
            return;
        }

        m_FinishTimeoutMS -= timeElapsedMS;

        if (m_FinishTimeoutMS <= 0)
        {
            FinishGameWithResult(m_FinishResult, true);
            m_FinishResult = EBountyResult.BOUNTY_RESULT_COUNT;
        }
    }

    /// <summary>
    /// Damages every handled scene object under the shot point with the weapon's full damage. The
    /// very large pick distance removes any range limit.
    /// </summary>
    void HandleGameObjectShot(CDH_Weapon pWeapon, float x, float y)
    {
        if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid CDH_Weapon pointer"))
        {
            return;
        }
        for (int index=0; index<m_objects.Size(); ++index)
        {
            IGameObject pObj = m_objects[index];
            if (!GlobalFunctions.CHECK(pObj != null, "Invalud IGameObject"))
            {
                continue;
            }
            if (!pObj.CanBeHandled())
            {
                continue;
            }
            if (pObj.Pick(x, y, 999999.0f, m_swerveWorld.getActiveCamera()))
            {
                pObj.ReceivedDamage(pWeapon.damage(), 0);
            }
        }
    }

    private string GetAmbientSoundId()
    {
        return App.HuntingInfo().GetAmbientResource();
    }

    /// <summary>
    /// One hunting tick. Finishing, the player and dialog timers use real time, while the
    /// simulation uses game time, which speed mode divides by m_speedUpCoef (33 ms with divisor 3
    /// gives 11 ms). Boss spawning, win checks, the XP multiplier, firing and scope restore happen
    /// before the m_validity early return; the world simulation only runs after it.
    /// </summary>
    private void HuntingUpdate(int timeElapsedMS)
    {
        int realTimeMS = timeElapsedMS;
        int gameTimeMS = DRADARIA_Player.GetInstance().IsSpeedMode() ? timeElapsedMS / m_speedUpCoef : timeElapsedMS;

        TickInternalExplosion();
        UpdateGameFinishing(realTimeMS);
        DRADARIA_Player.GetInstance().GamePlayTick(realTimeMS);

        // Clamped at zero so CheckDialogConditions can test for exactly 0 to re-arm condition 4.
        m_dialogCondition4CountDown -= timeElapsedMS;
        if (m_dialogCondition4CountDown < 0)
        {
            m_dialogCondition4CountDown = 0;
        }

        // The boss is spawned once when minions run out; CreateUnitByType sets m_bWasBossSwarmed
        // for a boss, which blocks repeats. A tunnel command is broadcast before the scripted or
        // regular boss is created.
        if (!m_bWasBossSwarmed && App.HuntingInfo().IsBossSpawnWhenAllDead() && (0 == GetAliveMinionCount()))
        {
            WindowApp.HandleTunnelCommand(3563287761u, null, null, null);
            if (App.HuntingInfo().GetScriptType() != null)
            {
                CreateScriptedBoss();
            }
            else
            {
                CreateOriginalBoss();
            }
        }

        DefineWinnerSide();
        UpdateMultiplierTimer(realTimeMS);

        // Automatic weapons keep firing while the HUD fire button is held and the weapon is ready;
        // single-shot weapons fire from HandleTouchPressed instead.
        if (App.Settings().IsFireButtonEnabled() &&
            m_gp_hud.IsFireButtonPressed() &&
            App.DGH().GetGamePlayManager().GetActiveWeapon().isAutomatic() &&
            App.DGH().GetGamePlayManager().GetActiveWeapon().IsReadyForUse())
        {
            m_cursor.Fire();
        }

        if (null != m_cursor && App.DGH().GetGamePlayManager().GetActiveWeapon().IsReadyForAutoShot())
        {
            int aimX = m_cursor.GetAimX();
            int aimY = m_cursor.GetAimY();
            Shot(aimX, aimY);
        }

        // Starting a reload leaves scope mode and marks it for restore; when the reload ends,
        // scope mode comes back only if the player did not re-enter it meanwhile.
        if (App.DGH().GetGamePlayManager().GetActiveWeapon().IsReloading() && !m_reloading)
        {
            m_reloading = true;
            if (m_gp_hud.isScopeMode())
            {
                m_gp_hud.switchScope();
                m_needToRestoreScopeMode = true;
            }
        }
        else if (!App.DGH().GetGamePlayManager().GetActiveWeapon().IsReloading() && m_reloading)
        {
            if (!m_gp_hud.isScopeMode() && m_needToRestoreScopeMode)
            {
                m_gp_hud.switchScope();
                m_needToRestoreScopeMode = false;
            }
            m_reloading = false;
        }

        if (m_need_to_break_scope_mode && App.DGH().GetGamePlayManager().GetActiveWeapon().IsReadyForUse())
        {
            m_gp_hud.switchScope();
            m_need_to_break_scope_mode = false;
        }

        if (m_validity > 0)
        {
            m_validity -= timeElapsedMS;
            return;
        }

        m_timeElapsed += timeElapsedMS;
        // Sampled before the camera update so weapon and cursor updates skip any tick that began
        // during a shot effect.
        bool isShotEffectOver = !m_pCamera.IsShotEffectInProgress();

        UpdateWarTime(gameTimeMS);
        UpdatePeaceTime(gameTimeMS);
        UpdateProjectiles(gameTimeMS);
        UpdateUnits(gameTimeMS);
        UpdateObjects(gameTimeMS);
        // Runs after units tick so units that asked to be removed this tick are disposed in the
        // same pass.
        UnitGarbageCollector();
        UpdateEnvironment(gameTimeMS, true);
        UpdatePopups(realTimeMS);

        if (isShotEffectOver)
        {
            CDH_Weapon weapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
            weapon.update((uint)realTimeMS);
            if (null != m_cursor && GetCurState() == (int)game_states_type_t.GAMEPLAY_STATE_HUNTING)
            {
                m_cursor.update(realTimeMS);
            }
        }
    }

    /// <summary>
    /// Builds the window for a state and resets the state timeout. Loading gets a loading screen
    /// whose steps run in listed order; GET_READY creates the cursors and a 1000 ms timeout whose
    /// interrupt moves to hunting; states without their own window get an empty Window.
    /// </summary>
    public override void OnCreateState(out Window pOut, int id)
    {
        Window pState = null;
        m_state_duration_ms = -1;
        switch(id)
        {
        case (int)game_states_type_t.GAMEPLAY_STATE_LOADING_ON_START:
			{
				CLoadingScreen pLoadingState = new CLoadingScreen(this);
                // Order matters: LoadLocation sets the world and collision geometry that
                // LoadCollision, LoadObjects, LoadSkyBox and LoadAIMap use; LoadSounds reads the
                // object list; InitUnits needs the AI map and path calculator; the preliminary
                // simulation needs the units.
                pLoadingState.AddLoadingStep(delegate{LoadWeapon();});
                pLoadingState.AddLoadingStep(delegate{LoadLocation();});
                pLoadingState.AddLoadingStep(delegate{LoadCollision();});
                pLoadingState.AddLoadingStep(delegate{LoadObjects();});
                pLoadingState.AddLoadingStep(delegate{LoadSkyBox();});
                pLoadingState.AddLoadingStep(delegate{LoadAIMap();});
                pLoadingState.AddLoadingStep(delegate{LoadSounds();});
                pLoadingState.AddLoadingStep(delegate{CreateExplosionEffects();});
                pLoadingState.AddLoadingStep(delegate{CreateVehicles();});
                pLoadingState.AddLoadingStep(delegate{CreateCameraAnimation();});
                pLoadingState.AddLoadingStep(delegate{InitUnits();});
                pLoadingState.AddLoadingStep(delegate{InitScope();});
                pLoadingState.AddLoadingStep(delegate{PreliminaryUnitsSumulation(); });

                pState = pLoadingState;
                break;
			}
        case (int)game_states_type_t.GAMEPLAY_STATE_GET_READY:
            {
                CreateCursors();
                setCursorReticul();
                App.DGH().GetGamePlayManager().GetActiveWeapon().fetchWeaponModel();
                m_state_duration_ms = 1000;
            }
            break;
        case (int)game_states_type_t.GAMEPLAY_STATE_HUNTING:
            {
                m_gp_hud.Show();
            }
            break;
        case (int)game_states_type_t.GAMEPLAY_STATE_DIALOG:
            break;
        }

        if (null == pState)
        {
            pState = new Window(false);
        }
        pOut = pState;
    }

    /// <summary>
    /// Reacts when a state's window finishes: loading leads to initHunting and the scene start
    /// time, GET_READY moves to hunting, a cancelled tutorial or level-up dialog pops the state,
    /// and leaving hunting hides the HUD.
    /// </summary>
    public override void OnStateInterrupt(int id, Window pWindow)
    {
        switch(id)
        {
        case (int)game_states_type_t.GAMEPLAY_STATE_LOADING_ON_START:
			{
				int gameType = (int)App.DGH().GetGamePlayManager().GetGameType();
				initHunting();
				m_sceneStartTime = ICStdUtil.GetTimeSeconds();
				break;
			}
        case (int)game_states_type_t.GAMEPLAY_STATE_TUTORIAL_OVER_ASK:
            switch (pWindow.GetInterrupt())
            {
            case (int)Event.EInterrupt.INTERRUPT_OK:
                SetInterrupt((int)Event.EInterrupt.INTERRUPT_OK);
                break;
            case (int)Event.EInterrupt.INTERRUPT_CANCEL:
                Activate();
                PopState();
                break;
            }
            break;
        case (int)game_states_type_t.GAMEPLAY_STATE_HUNTING:
            {
                m_gp_hud.Hide(false);
            }
            break;
        case (int)game_states_type_t.GAMEPLAY_STATE_GET_READY:
            {
                ChangeState((int)CSwerveGame.game_states_type_t.GAMEPLAY_STATE_HUNTING, eStateTransitionType.STATE_CHANGE_GOTO);
            }
            break;
        case (int)game_states_type_t.GAMEPLAY_STATE_LEVEL_UP:
            if (pWindow.GetInterrupt() == (int)Event.EInterrupt.INTERRUPT_CANCEL)
            {
                PopState();
            }    
            Activate();
            break;
        case (int)game_states_type_t.GAMEPLAY_STATE_INTRO:
        case (int)game_states_type_t.GAMEPLAY_STATE_DIALOG:
            break;
        }
    }
    /// <summary>
    /// De-initializes the current cursor, then switches to and initializes the new one if it
    /// differs.
    /// </summary>
    private void setCursor(DGCursor cursor)
    {
        if (null != m_cursor)
        {
            m_cursor.DeInit();
        }
        if (m_cursor != cursor)
        {
            m_cursor = cursor;
            m_cursor.Init();
        }
    }

    public void setCursorReticul()
    {
        setCursor(m_reticul);
    }

    public void setCursorScope()
    {
        setCursor(m_scope);
    }

    /// <summary>
    /// The scope starts at the origin with constraints from -10 to 10 on both axes.
    /// </summary>
    private void CreateCursors()
    {
        m_reticul = new CFPSCursor();
        m_scope = new DGScopeCursor();
        m_scope.setPosition(0, 0, true);
        m_scope.setConstraints(-10, -10, 10, 10);
    }

    private void DeleteCursors()
    {
        if (m_reticul != null)
        {
            m_reticul.Dispose();
            m_reticul = null;
        }
        if (m_scope != null)
        {
            m_scope.Dispose();
            m_scope = null;
        }
        if (m_cursor != null)
        {
            m_cursor.Dispose();
            m_cursor = null;
        }
    }
    /// <summary>
    /// Walks backwards so removing an element does not shift the indexes still to be visited.
    /// </summary>
    private void DeleteAnimations()
    {
        for (int i = m_anims_location.Size() - 1; i >= 0; --i)
        {
            m_anims_location[i].Dispose();
            m_anims_location.RemoveAt(i);
        }
    }

    /// <summary>
    /// Resets the translation of the node named worldTransform to the origin.
    /// </summary>
    private void FixWorldPosition()
    {
        Transformable worldTransform = (Transformable)m_swerveWorld.find(DGHelper.getSwerveID("worldTransform"));
        worldTransform.setTranslation(0,0,0);
    }

    /// <summary>
    /// Clears texture unit 1 on every mesh under the scene's RootNode.
    /// </summary>
    private void FixExtraTextureIssue()
    {
        Group RootNode = (Group)m_swerveWorld.find(DGHelper.getSwerveID("RootNode"));
        RecurseChildren(ref RootNode, RootNode.getChildCount());
    }

    /// <summary>
    /// Walks a group by exact runtime type name: groups are descended, meshes get texture unit 1
    /// cleared; a node whose type name is neither is skipped.
    /// </summary>
    private void RecurseChildren(ref Group gr, int children)
    {
        if (children > 0)
        {
            for (int i = 0; i < children; ++i)
            {
                Node node = gr.getChild(i);
                Type nodeType = node.GetType();
                if (nodeType.Name == "Group")
                {
                    Group subgroup = (Group)node;
                    int subgroupChildren = subgroup.getChildCount();
                    RecurseChildren(ref subgroup, subgroupChildren);
                }
                else if (nodeType.Name == "Mesh")
                {
                    SetTex1Null(ref node);
                }
            }
        }
        else
        {
            Type groupType = gr.GetType();
            if (groupType.Name == "Mesh")
            {
                Node node = gr;
                SetTex1Null(ref node);
            }
        }
        return;
    }

    /// <summary>
    /// Removes the texture in slot 1 from each submesh appearance that has one; slot 0 is
    /// untouched.
    /// </summary>
    private void SetTex1Null(ref Node node)
    {
        Mesh mesh = (Mesh)node;

        int submeshCount = mesh.getSubmeshCount();
        for (int k = 0; k < submeshCount; ++k)
        {
            Appearance apEd = mesh.getAppearance(k);
            Texture2D baseTex = apEd.getTexture(1);
            if (null != baseTex)
            {
                int id = 0;
                id = ((Object3D)baseTex).getUserID();
                apEd.setTexture(1, null);
            }
        }
    }

    /// <summary>
    /// Detaches the LightSourceTransform and EyeCandyTransform groups from their parents;
    /// LoadLocation calls it only on low-end devices.
    /// </summary>
    private void SwitchOffEyeCandyGeometry()
    {
        if(!GlobalFunctions.CHECK(null != m_swerveWorld, "world should be loaded before"))
        {
            return;
        }
        Group LightSourceTransform = (Group)m_swerveWorld.find(DGHelper.getSwerveID("LightSourceTransform"));
        Group EyeCandyTransform = (Group)m_swerveWorld.find(DGHelper.getSwerveID("EyeCandyTransform"));
        if(null != LightSourceTransform)
        {
            Group parentGroup = (Group)LightSourceTransform.getParent();
            if (null != parentGroup)
            {
                parentGroup.removeChild(LightSourceTransform);
            }
            parentGroup = null;
        }
        if (null != EyeCandyTransform)
        {
            Group parentGroup = (Group)EyeCandyTransform.getParent();
            if (null != parentGroup)
            {
                parentGroup.removeChild(EyeCandyTransform);
            }
            parentGroup = null;
        }
        LightSourceTransform = null;
        EyeCandyTransform = null;
    }

    /// <summary>
    /// Finds the collision group, makes it pickable but not rendered, and hides the firegeometry
    /// mesh inside it.
    /// </summary>
    private void DefineCollisionGeometry()
    {
        if(!GlobalFunctions.CHECK(null != m_swerveWorld, "You should load geometry previously"))
        {
            return;
        }
        m_collisionGeometry = (Group)m_swerveWorld.find(DGHelper.getSwerveID("firegeometryTransform"));
        if(!GlobalFunctions.CHECK(null != m_collisionGeometry, "Can't find collision geometry"))
        {
            return;
        }
        m_collisionGeometry.setPickingEnable(true);
        m_collisionGeometry.setRenderingEnable(false);

        Object3D mesh_ = m_collisionGeometry.find(DGHelper.getSwerveID("firegeometry"));
        Mesh firegeometry = mesh_ as Mesh;
        firegeometry.setRenderingEnable(false);
    }

    /// <summary>
    /// Distance from the active camera to the nearest surface under screen point x,y, or -1 when
    /// nothing is hit. Screen coordinates are normalized, so x 400 on an 800-wide screen becomes
    /// 0.5. Vehicles are checked too: with the world hit at 50 and a vehicle at 30 the result is
    /// 30. UpdateUnits passes it to Pick as the occlusion distance.
    /// </summary>
    private float GetDistanceToCollision(float x, float y)
    {
        Camera cam = m_swerveWorld.getActiveCamera();
        float normX = x / App.DGH().GetScreenWidth();
        float normY = y / App.DGH().GetScreenHeight();
        float distance = -1.0f;
        if (m_collisionGeometry.pick(-1, normX, normY, cam, m_rayIntersection))
        {
            if (!GlobalFunctions.CHECK(null != m_rayIntersection, "Intersection invalid pointer"))
            {
                return -1.0f;
            }
            distance = m_rayIntersection.getDistance();
        }

        for (int index = 0; index < m_vehicleModel.Size(); ++index)
        {
            Group vehicleModel = m_vehicleModel.ElementAt(index);
            if (!GlobalFunctions.CHECK(null != vehicleModel, "Can't find vehicle's model"))
            {
                continue;
            }
            if (vehicleModel.pick(-1, normX, normY, cam, m_rayIntersection))
            {
                float vehicleDistance = m_rayIntersection.getDistance();
                // Any vehicle hit replaces a miss, and a closer vehicle replaces a farther hit.
                if (distance < 0 || (distance >= 0 && distance > vehicleDistance))
                {
                    distance = vehicleDistance;
                }
            }
        }
        return distance;
    }

    /// <summary>
    /// Picks at most one in-mission dialog condition per tick. The ambush dialog comes first and
    /// only once; missions with ID -1 have no in-mission dialogs. Each later check overwrites
    /// conditionToShow, so the last matching check wins, and a condition already in
    /// m_firedConditions is not shown again.
    /// </summary>
    private void CheckDialogConditions()
    {
        if (!m_wasAmbushDialogShown && App.HuntingInfo().IsAmbush())
        {
            ShowAmbushDialog();
            m_wasAmbushDialogShown = true;
            return;
        }

        if (-1 == App.HuntingInfo().GetMissionId())
        {
            return;
        }

        int conditionToShow = -1;
        if (!m_firedConditions.Contains(1))
        {
            for (int index = 0; index < m_units.Size(); ++index)
            {
                CUnit pUnit = m_units.ElementAt(index);
                if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer to CUnit. Pointer has to be valid"))
                {
                    continue;
                }
                EUnitMindType type = pUnit.GetMindType();
                if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == type)
                {
                    // Condition 1 matches when a boss is below a quarter of its maximum HP, for
                    // example 24 of 100.
                    if (pUnit.GetHP() < pUnit.GetHPMax() * 0.25f)
                    {
                        conditionToShow = 1;
                    }
                }
            }
        }
        if ((!m_firedConditions.Contains(2) && m_gp_hud.isScopeMode()))
        {
            conditionToShow = 2;
        }
        if (!m_firedConditions.Contains(3))
        {
            conditionToShow = 3;
        }
        // Condition 4 also re-arms: once its countdown reaches zero it is removed from the fired
        // list and the countdown restarts at 30000 ms.
        if (!m_firedConditions.Contains(4) || (0 == m_dialogCondition4CountDown))
        {
            conditionToShow = 4;
            if (m_firedConditions.Contains(4))
            {
                m_firedConditions.RemoveElementAt(m_firedConditions.IndexOf(4));
            }
            m_dialogCondition4CountDown = 30000;
        }
        if (!m_firedConditions.Contains(5))
        {
            if ((DRADARIA_Player.GetInstance().GetHp() < DRADARIA_Player.GetInstance().GetMaxHp()) ||
                DRADARIA_Player.GetInstance().WasShotAt())
            {
                conditionToShow = 5;
            }
        }
        if (-1 == conditionToShow)
        {
            return;
        }
        if (m_firedConditions.Contains(conditionToShow))
        {
            return;
        }
        m_firedConditions.AddElement(conditionToShow);
        ShowDialogs(conditionToShow);
    }

    /// <summary>
    /// Enters the dialog state and queues every in-mission dialog of the current mission whose
    /// condition matches, with the boss's name and gender filled into the text. If nothing matches,
    /// ShowNextQueueDialog finds an empty queue and can return to hunting.
    /// </summary>
    private void ShowDialogs(int condition)
    {
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_DIALOG, eStateTransitionType.STATE_CHANGE_REPLACE);
        CMission pCurMission = App.MissionManager().GetMissionById(App.HuntingInfo().GetMissionId());
        for (int index = 0; index < pCurMission.GetInMissionDialogs().Size(); ++index)
        {
            CMission.Dialog pMissDialog = pCurMission.GetInMissionDialogs().ElementAt(index);
            if (pMissDialog.condition == condition)
            {
                CDialogWindow pDialog = new CDialogWindow(true);
                pDialog.SetExtraImageFromImageID(pMissDialog.imageRes);
                XString msgTtl = pMissDialog.title;
                pDialog.SetExtraImageFromImageID(pMissDialog.imageRes);
                pDialog.SetTitleText(msgTtl);
                bool isMale = App.PersonTypeManager().GetType(pCurMission.GetBossName()).GetVisualObject().IsMan();
                XString parameterizedText = CGPSHuntingItem.ParametrizeTextWithParams(pMissDialog.text, pCurMission.GetBossScreenName(), isMale);
                pDialog.SetMessageText(parameterizedText, null);
                pDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
                AddDialogInQueue(pDialog);
            }
        }
        ShowNextQueueDialog();
    }

    private void ShowTutorialAskDialog()
    {
    }

    private void ShowAmbushDialog()
    {
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_DIALOG, eStateTransitionType.STATE_CHANGE_REPLACE);

        CDialogWindow pDialog = new CDialogWindow(true);
        pDialog.SetTitleText("IDS_DIALOG_TITLE_AMBUSH");
        pDialog.SetMessageText(App.HuntingInfo().GetAmbushStartText(), null);
        pDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
        AddDialogInQueue(pDialog);
        ShowNextQueueDialog();
    }

    private void AddDialogInQueue(Window dlg)
    {
        m_dialogsQueue.InsertElementAt(dlg, 0);
    }

    private bool IsDialogQueueEmpty()
    {
        return m_dialogsQueue.IsEmpty();
    }

    /// <summary>
    /// Shows the oldest queued dialog as a modal and counts it as open. With an empty queue it
    /// returns to hunting, but only when no dialog is still open and the result screen has not been
    /// shown.
    /// </summary>
    private bool ShowNextQueueDialog()
    {
        if (IsDialogQueueEmpty())
        {
            if ((0 == m_shownDialogsCount) && !m_resultScreenShown)
            {
                ChangeState((int)game_states_type_t.GAMEPLAY_STATE_HUNTING, eStateTransitionType.STATE_CHANGE_REPLACE);
            }

            return false;
        }
        AddModal(m_dialogsQueue.LastElement());
        ++m_shownDialogsCount;
        m_dialogsQueue.RemoveElementAt(m_dialogsQueue.Size() - 1);
        return true;
    }

    /// <summary>
    /// Builds the fail dialog from a reason line for the stored result plus the generic fail text;
    /// results without a case get only the generic text. It marks the result screen as shown so
    /// later finish calls return early, queues challenge and level-up dialogs, and logs the
    /// failure.
    /// </summary>
    private void ShowFailResultDialog()
    {
        CTextDialog pDialog = new CTextDialog();
        pDialog.SetTitleText("IDS_DIALOG_TITLE_FAIL");
        EBountyResult curResult = App.HuntingInfo().GetBountyResult();
        XString failReasonMessage = new XString();
        
        switch(curResult)
        {
        case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_DEATH:
            {
                failReasonMessage = ResString("IDS_BOUNTY_DEATH") + "\n";
            }
            break;
        case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_KILL_BOSS_INSTEAD_TRANQUILLIZE:
            {
                failReasonMessage = ResString("IDS_BOUNTY_KILL_INSTEAD_TRANQ") + "\n";
            }
            break;
        case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_TRANQUILLIZE_BOSS_INSTEAD_KILL:
            {
                failReasonMessage = ResString("IDS_BOUNTY_TRANQ_INSTEAD_KILL_BOSS") + "\n";
            }
            break;
        case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_TRANQUILLIZE_MINION_INSTEAD_KILL:
            {
                failReasonMessage = ResString("IDS_BOUNTY_TRANQ_INSTEAD_KILL_HENCHMAN") + "\n";
            }
            break;
        case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_BOSS_RUN_AWAY:
            {
                failReasonMessage = ResString("IDS_BOUNTY_BOSS_RUNAWAY") + "\n";
            }
            break;
        case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_CIVILIAN_KILLING:
            {
                failReasonMessage = ResString("IDS_BOUNTY_CIVILIAN_KILLED") + "\n";
            }
            break;
        case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_OUT_OF_AMMO:
            {
                failReasonMessage = ResString("IDS_BOUNTY_OUT_OF_AMMO") + "\n";
            }
            break;
        }

        failReasonMessage += ResString("IDS_BOUNTY_FAIL");
        pDialog.SetMessageText(failReasonMessage, null);
        pDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
        AddDialogInQueue(pDialog);
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_DIALOG, eStateTransitionType.STATE_CHANGE_REPLACE);
        m_resultScreenShown = true;
        AddCompletedChallengesDialogs();
        int newLevels = AddLevelUpDialogs();
        if (m_dialogsQueue.Size() > 1 || newLevels > 0)
        {
            m_breakHuntAfterLevelUpDialog = true;
        }
        else
        {
            pDialog.SetButtonsCommands(GlobalEventIds.EventId_CityMapReturnAccepted);
        }
        ShowNextQueueDialog();
		CGameAnalytics.logMissionFailed(App.HuntingInfo().GetAAMissionId(), (int)curResult);
    }

    /// <summary>
    /// Refreshes challenges and queues every stored challenge-complete dialog, including ones added
    /// earlier in the hunt.
    /// </summary>
    private void AddCompletedChallengesDialogs()
    {
        UpdateChallenges();
        for (int index = 0; index < m_challengeCompleteDialogs.Size(); ++index)
        {
            CTextDialog pDlg = m_challengeCompleteDialogs.ElementAt(index);
            AddDialogInQueue(pDlg);
        }
    }

    /// <summary>
    /// Queues one level-up dialog per level gained since Init. Every dialog gets the level-up
    /// command, and the last one is then switched to the final-dialog command: starting at 5 and
    /// ending at 7, level 6 uses the level-up command and level 7 the final one.
    /// </summary>
    private int AddLevelUpDialogs()
    {
        int newLevels = GetLevelUpsOnWin();
        if (!GlobalFunctions.CHECK(newLevels >= 0, "Wrong level up count"))
        {
            newLevels = 0;
        }

        CLevelUpWindow lastLevelUpWindow = null;
        for (int i = 0; i < newLevels; ++i)
        {
            lastLevelUpWindow = AddLevelUpDialogInQueue((m_playerLevelOnStart + i + 1));
            lastLevelUpWindow.SetCommand(GlobalEventIds.EventId_LevelUpDialogOkPressed);
        }
        if (null != lastLevelUpWindow)
        {
            lastLevelUpWindow.SetCommand(EventId_MissionFinalDialogOk);
        }
        if (newLevels > 0)
        {
            App.HuntingInfo().OnPlayerLevelUp();
        }

        return newLevels;
    }

    /// <summary>
    /// Builds the reward text for one new level and queues its dialog. The level is also added to
    /// m_levelsToShare for a later post.
    /// </summary>
    private CLevelUpWindow AddLevelUpDialogInQueue(int level)
    {
        XString rewards = new XString();
        rewards += XString.Format(ResString("IDS_DIALOG_NEW_LEVEL"), level.ToString()) + "\n";
        rewards += ResString("IDS_DIALOG_NEW_LEVEL_ENERGY") + "\n";
        if (App.AvatarManager().IsNewAvatarUnlocked(level))
        {
            rewards += ResString("IDS_DIALOG_NEW_LEVEL_AVATAR_UNLOCKED") + "\n";
        }
        if (App.HuntingInfo().WillInformantUnlockOnLevelUp())
        {
            rewards += ResString("IDS_DIALOG_NEW_INFORMANT_UNLOCKED") + "\n";
        }
        CVector<XString> unlockedWeapons = App.WeaponsManager().GetUnlockedWeapons(level);
        XString readyText = new XString();
        for (int weapon = 0; weapon < unlockedWeapons.Size(); ++weapon)
        {
            if (weapon > 0)
            {
                readyText += ", ";
            }
            readyText += unlockedWeapons[weapon];
        }
        if (!readyText.IsEmpty())
        {
            rewards += (XString.Format(ResString("IDS_DIALOG_NEW_LEVEL_WEAPON_UNLOCKED"), readyText.ToChar()) + "\n");
        }
        // HP gain per level is shown in thousandths: going from 100000 to 105000 max HP shows
        // "+5".
        int hpBonus = (DRADARIA_Player.GetInstance().GetMaxHpForLevel(level) - DRADARIA_Player.GetInstance().GetMaxHpForLevel(level - 1)) / 1000;
        rewards += "+" + hpBonus + " " + ResString("IDS_DIALOG_LEVEL_UP_HP");
        int mpBonus = DRADARIA_Player.GetInstance().GetMaxEnergyForLevel(level) - DRADARIA_Player.GetInstance().GetMaxEnergyForLevel(level - 1);
        // The energy line appears only when the level adds energy.
        if (mpBonus > 0)
        {
            rewards += " , +" + mpBonus + " " + ResString("IDS_DIALOG_LEVEL_UP_ENERGY") + "\n";
        }

        bool needToShowGSPostDialog = false;
        CNGSLocalUser pUserData = CNGS.GetInstance().GetLocalUser();
        bool bIsFacebookAuthenticated = pUserData.isValid() && pUserData.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK);
        bool isAvailableLevel = DRADARIA_Player.GetInstance().GetTutorialState() >= 13;
        bool bIsNetworkAvailable = App.Instance().m_NetworkCheck.IsAvailable();
        // The share option is offered only when the player is authenticated with the social
        // network, has tutorial state 13 or later, and the network is available.
        needToShowGSPostDialog = bIsFacebookAuthenticated && isAvailableLevel && bIsNetworkAvailable;
        CLevelUpWindow pLevelUpDlg = new CLevelUpWindow(rewards, needToShowGSPostDialog);
        m_levelsToShare.AddElement(level);

        AddDialogInQueue(pLevelUpDlg);
        return pLevelUpDlg;
    }

    /// <summary>
    /// Opens the result screen as a modal and enters the dialog state; Update ends the hunt once
    /// the screen reports done.
    /// </summary>
    public void ShowResultScreen(bool withEasy=false)
    {
        m_pResultScreen = new CBountyResultScreen(withEasy);
        AddModal(m_pResultScreen);
        m_resultScreenShown = true;
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_DIALOG, eStateTransitionType.STATE_CHANGE_REPLACE);
    }
    /// <summary>
    /// Queues the mission's final dialogs on a win, then challenge and level-up dialogs. The break
    /// flag is cleared so the last OK opens the result screen; with nothing queued the result
    /// screen opens at once.
    /// </summary>
    private void ShowMissionFinalDialogs()
    {
        int curMissionId = App.HuntingInfo().GetMissionId();
        if (curMissionId >= 0)
        {
            CMission curMission = App.MissionManager().GetMissionById(curMissionId);
            for (int index = 0; index < curMission.GetFinalDialogs().Size(); ++index)
            {
                CMission.Dialog pMissDialog = curMission.GetFinalDialogs().ElementAt(index);
                CDialogWindow pDialog = new CDialogWindow(true);
                pDialog.SetExtraImageFromImageID(pMissDialog.imageRes);
                pDialog.SetTitleText(curMission.GetScreenName().Upper());
                bool isMale = App.PersonTypeManager().GetType(curMission.GetBossName()).GetVisualObject().IsMan();
                XString parameterizedText = CGPSHuntingItem.ParametrizeTextWithParams(pMissDialog.text, curMission.GetBossScreenName(), isMale);
                pDialog.SetMessageText(parameterizedText, null);
                pDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
                pDialog.SetButtonsCommands(EventId_MissionFinalDialogOk);
                AddDialogInQueue(pDialog);
            }
        }

        AddCompletedChallengesDialogs();
        AddLevelUpDialogs();
        m_breakHuntAfterLevelUpDialog = false;
        if (IsDialogQueueEmpty())
        {
            ShowResultScreen();
            return;
        }
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_DIALOG, eStateTransitionType.STATE_CHANGE_REPLACE);
        ShowNextQueueDialog();
        m_resultScreenShown = true;
    }

    private int GetLevelUpsOnWin()
    {
        int level = DRADARIA_Player.GetInstance().GetLvl();
        int levelsPassed = level - m_playerLevelOnStart;
        return levelsPassed;
    }

    /// <summary>
    /// Broadcasts how many enemies remain after a kill: alive minions plus alive bosses, plus one
    /// when the boss is still to spawn, minus this shot's kills. Three minions alive, a boss
    /// pending and one kill gives 3. Negative counts are not sent.
    /// </summary>
    private void ShowLeftUnitPopUp(int killedUnitCount)
    {
        if (killedUnitCount <= 0)
        {
            return;
        }
        int aliveMinionCount = App.DGH().getCSwerveGame().GetAliveMinionCount();
        int aliveBossCount = App.DGH().getCSwerveGame().GetAliveBossCount();
        int allUnitCount = aliveMinionCount + aliveBossCount;
        if (App.HuntingInfo().IsBossSpawnWhenAllDead() && !WasBossSpawned())
        {
            ++allUnitCount;
        }
        int leftCount = allUnitCount - killedUnitCount;
        if (leftCount >= 0)
        {
            WindowApp.HandleTunnelCommand(2917095863u, (object)leftCount, null, null);
        }
    }

	private void LoadWeapon()
	{
		App.WeaponsManager().load3dResources(App.DGH().GetGamePlayManager().GetWeapon01().getId());
		App.WeaponsManager().load3dResources(App.DGH().GetGamePlayManager().GetWeapon02().getId());
	}
	
	/// <summary>
	/// Loads the location's world, resets its position, sets up collision geometry, strips
	/// decorative groups on low-end devices and precaches the ambient sound.
	/// </summary>
	private void LoadLocation()
	{
		XString locationName = App.HuntingInfo().GetLocationName();
		CLocation pQuickHuntLoc = App.LocationManager().GetLocation(locationName);
		if(!GlobalFunctions.CHECK(null != pQuickHuntLoc, "Invalid location pointer"))
        {
			return;
		}

		m_swerveWorld = (com.zenmetor.m3g.World)App.LoadObject3D(pQuickHuntLoc.GetStringID().ToChar());
        FixWorldPosition();
        DefineCollisionGeometry();

        if (App.IsLowEnd())
        {
            SwitchOffEyeCandyGeometry();
        }
        App.SoundManager().PrecacheSound(GetAmbientSoundId());
	}

    private void LoadCollision()
    {
        if (!GlobalFunctions.CHECK(null != m_collisionGeometry, "You should init collision geometry before"))
        {
            return;
        }

        // The grenade launcher gets the live m_units vector, so later unit changes are visible to
        // it.
        m_pCollision = new CCollision(m_collisionGeometry, 30);
		m_pGrenadeLauncher = new GrenadeLauncher(m_pCollision, m_units, "BIN_M3G_GRENADE");
    }

    /// <summary>
    /// Creates a barrel object for each node named barrel_01Transform, barrel_02Transform and so
    /// on, stopping at the first missing number, then does the same for citybarrel nodes.
    /// </summary>
    private void LoadObjects()
    {
        // Loading barrels
        Group node = new Group();
        uint barrel_number = 1;
        do
        {
            String str = String.Format("barrel_{0}Transform", barrel_number.ToString("00"));
            ++barrel_number;
            node = (Group)m_swerveWorld.find(DGHelper.getSwerveID(str));
            if (null != node)
            {
                IGameObject pObj = App.GameObjectManager().CreateObjectByName("barrel");
                pObj.Bind();
                pObj.SetToPos(node);
                m_objects.AddElement(pObj);
            }
        } while (null != node);

        barrel_number = 1;
        Group city_node = new Group();
        do
        {
            String str = String.Format("citybarrel_{0}Transform", barrel_number.ToString("00"));
            ++barrel_number;
            node = (Group)m_swerveWorld.find(DGHelper.getSwerveID(str));
            if (null != node)
            {
                IGameObject pObj = App.GameObjectManager().CreateObjectByName("citybarrel");
                pObj.Bind();
                pObj.SetToPos(node);
                m_objects.AddElement(pObj);
            }
        } while (null != node);
    }

    private void LoadSkyBox()
    {
        m_skyBox.Init(m_swerveWorld);
    }

    /// <summary>
    /// The AI map is initialized first because the path calculator is built from it.
    /// </summary>
    private void LoadAIMap()
    {
        m_gameAIMap.Init(m_swerveWorld);
        m_pathCalculator.Init(m_gameAIMap);
    }

    /// <summary>
    /// Precaches only the sounds this hunt can use: armor, speed mode, barrels and grenades depend
    /// on the player, scene objects and weapons, and civilian alerts depend on CanSpawnCivilians.
    /// </summary>
    private void LoadSounds()
    {
        if (DRADARIA_Player.GetInstance().IsArmorAvailable())
        {
            App.SoundManager().PrecacheSound("IDM_ARMOR_HIT");
        }
        if (DRADARIA_Player.GetInstance().IsSpeedModeAvailable())
        {
            App.SoundManager().PrecacheSound("IDM_SLOW_START");
            App.SoundManager().PrecacheSound("IDM_SLOW_END");
            App.SoundManager().PrecacheSound("IDM_SLOW_GUNSHOT");
            App.SoundManager().PrecacheSound("IDM_HEART_BEAT");
        }
        if (m_objects.Size() > 0)
        {
            App.SoundManager().PrecacheSound("IDM_BARREL_EXPLOSION");
        }
        if (App.DGH().GetGamePlayManager().GetWeapon01().IsProjectile() ||
            App.DGH().GetGamePlayManager().GetWeapon02().IsProjectile())
        {
            App.SoundManager().PrecacheSound("IDM_GRENADE_EXPLOSION");
        }
        App.SoundManager().PrecacheSound("IDM_CHARACTER_BULLET_CLOSE");
        App.SoundManager().PrecacheSound("IDM_CHARACTER_ENEMY_WOUND_MAN_01");
        App.SoundManager().PrecacheSound("IDM_SPECIAL_DUCK");
        App.SoundManager().PrecacheSound("IDM_SPECIAL_AP_MEDKIT");
        App.SoundManager().PrecacheSound("IDM_HEADSHOT");
        App.SoundManager().PrecacheSound("IDM_MEN_HIT1_37");


        App.SoundManager().PrecacheKeyset("KEYSET_SOUND_WOMEN_HIT_FULL_HEALTH");
        App.SoundManager().PrecacheKeyset("KEYSET_SOUND_WOMEN_HIT_LOW_HEALTH");
        App.SoundManager().PrecacheKeyset("KEYSET_SOUND_MEN_HIT_FULL_HEALTH");
        App.SoundManager().PrecacheKeyset("KEYSET_SOUND_MEN_HIT_LOW_HEALTH");

        App.SoundManager().PrecacheKeyset("KEYSET_SOUND_WOMEN_ALERT");
        App.SoundManager().PrecacheKeyset("KEYSET_SOUND_BAD_GUY_ALERT");
        if (CanSpawnCivilians())
        {
            App.SoundManager().PrecacheKeyset("KEYSET_SOUND_CIVIC_ALERT");
        }
    }
    /// <summary>
    /// Prepares the loaded scene for play: weapon 0, peace time off in ambushes, the logic world,
    /// the camera from hunting info, full player HP, the world bounds and the camera count.
    /// m_isInited turns on Update, Paint and input handling.
    /// </summary>
    private void CreateScene(bool replayMode = false)
    {
        App.DGH().GetGamePlayManager().SetActiveWeapon(0);
        m_wasScopeUsed = false;
        m_wasSteadyUsed = false;
        if (App.HuntingInfo().IsAmbush())
        {
            SetPeaceTimeEnable(false);
        }

        // Logic preparation
        pDGWorld = new DGWorld(m_swerveWorld, null);
        m_clip = new CRectangle(0, 0, (int)((short)getScreenWidth()), (int)((short)getScreenHeight()));

        // SetRandomCamera also disables sprite picking and applies fog before setCamera picks the
        // location's camera.
        SetRandomCamera();
        setCamera(App.HuntingInfo().GetLocationCameraId());
        DRADARIA_Player.GetInstance().AddHp(DRADARIA_Player.GetInstance().GetMaxHp());
        DRADARIA_Player.GetInstance().ResetWasShotAt();
        // Setting camera and weapon limits
        Object3D worldTransform = m_swerveWorld.find(DGHelper.getSwerveID("worldTransform"));

        int israin = -1;
        App.DGH().getUserParameter(worldTransform, "rain", ref israin);
        Transform tr = new Transform();
        vec3 point1 = new vec3(), point2 = new vec3();
        Node dummy_size1 = (Node)m_swerveWorld.find(DGHelper.getSwerveID("dummy_size_1Transform"));
        Node dummy_size2 = (Node)m_swerveWorld.find(DGHelper.getSwerveID("dummy_size_2Transform"));
        // Min and max make the result independent of which dummy is which: dummies at (10,-5) and
        // (-20,30) give LB (-20,-5) and RT (10,30).
        if (null != dummy_size1 && null != dummy_size2)
        {
            dummy_size1.getTransformTo(m_swerveWorld, tr);
            DGHelper.TransformPoint(ref tr, ref point1);
            dummy_size2.getTransformTo(m_swerveWorld, tr);
            DGHelper.TransformPoint(ref tr, ref point2);
            m_worldRectLB.x = MathLib.Min(point1.x, point2.x);
            m_worldRectLB.y = MathLib.Min(point1.y, point2.y);
            m_worldRectRT.x = MathLib.Max(point1.x, point2.x);
            m_worldRectRT.y = MathLib.Max(point1.y, point2.y);
        }
        else
        {
            m_worldRectLB.x = -100;
            m_worldRectLB.y = -100;
            m_worldRectRT.x = 100;
            m_worldRectRT.y = 100;
        }

        m_camerasCount = getCamerasCount();
        m_gp_hud.setCamerasCount(m_camerasCount);

        m_isInited = true;
        FixPlotUnitPositon();
		CGameAnalytics.logGameplayEnter(App.HuntingInfo().GetAAMissionId(), App.HuntingInfo().GetRewardedMoney(), App.HuntingInfo().GetRewardedXp());
    }

    /// <summary>
    /// Releases camera surfaces, records scope and steady usage, marks the scene uninitialized,
    /// disposes units, objects, cursors, physics, camera, world and animations, detaches the
    /// graphics camera and forces a garbage collection.
    /// </summary>
    void DeleteScene()
    {
        for (int image_id = 0; image_id < CAMERA_IMAGES_ID.Length; ++image_id)
        {
            App.SurfaceManager().ReleaseSurface(CAMERA_IMAGES_ID[image_id]);
        }
        if (null != m_cameraImages)
           m_cameraImages.RemoveAllElements();
        if (m_wasScopeUsed)
        {
            App.DGH().GetPlayerData().IncScopeUsedTimes();
        }
        if (m_wasSteadyUsed)
        {
            App.DGH().GetPlayerData().IncSteadyUsedTimes();
        }
		
		m_isInited = false;
        //Release game objects
        DGHelper.SAFE_DELETE_VECTOR(ref m_units);
        DGHelper.SAFE_DELETE_VECTOR(ref m_objects);

        DeleteCursors();

        if (m_pGrenadeLauncher != null)
        {
            m_pGrenadeLauncher.Dispose();
            m_pGrenadeLauncher = null;
        }
        if (m_pCollision != null)
        {
            m_pCollision.Dispose();
            m_pCollision = null;
        }
        if (m_pCamera != null)
        {
            m_pCamera.Dispose();
            m_pCamera = null;
        }
        if (pDGWorld != null)
        {
	        pDGWorld.Dispose();
            pDGWorld = null;
        }
        if (m_pCameraAnim != null)
        {
            m_pCameraAnim.Dispose();
            m_pCameraAnim = null;
        }

        for (int n = m_units.Size() - 1; n >= 0; --n)
        {
            m_units[n].Dispose();
            m_units.RemoveAt(n);
        }

        DeleteAnimations();

        CleanupInternalExplosion();

        DeleteVehicles();
        
        CSwerveGraphics3D.GetInstance().setCamera(null,null);

        m_pSquad = null;

        System.GC.Collect();
    }
    /// <summary>
    /// A targetting mission always uses the RivalSniper person type; other missions use the boss
    /// type from hunting info.
    /// </summary>
    private DRADARIA_PersonType GetPersonaForBoss()
    {
        DRADARIA_PersonType pPersona = null;
        if (App.HuntingInfo().IsTargetting())
        {
            pPersona = App.PersonTypeManager().GetType((XString)"RivalSniper");
        }
        else
        {
            pPersona = App.HuntingInfo().GetBossType();
        }
        return pPersona;
    }

    /// <summary>
    /// Adds one combat minion of the squad's minion type at a random swarm point, with a random
    /// name of its nationality; it is not added to any squad. Each missing piece of data stops it.
    /// </summary>
    public void SpawnNewMinion()
    {
        if (!GlobalFunctions.CHECK(m_pSquadType != null, "Invalid squad pointer"))
        {
            return;
        }
        if (m_pSquadType.GetMinionCount() <= 0)
        {
            return;
        }
        XString miniomName = m_pSquadType.GetMiniomName();
        if (!GlobalFunctions.CHECK(miniomName != "", "Empty minion's name in the squad"))
        {
            return;
        }
        DRADARIA_PersonType pType = App.PersonTypeManager().GetType(miniomName);
        if (!GlobalFunctions.CHECK(pType != null, "Invalid DRADARIA_PersonType pointer"))
        {
            return;
        }
        if (!GlobalFunctions.CHECK(pType.GetVisualObject() != null, "Invalid CVisualCharacterType pointer"))
        {
            return;
        }
        int anySwarmPointID = m_gameAIMap.GetAnySwarmPointID();
        if (!GlobalFunctions.CHECK(-1 != anySwarmPointID, "Can't find any swarm point"))
        {
            return;
        }

        CUnit pUnit = new CUnit(pType, m_pathCalculator, m_gameAIMap);
        pUnit.Init(EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION, anySwarmPointID, false, false);
        bool isMan = pType.GetVisualObject().IsMan();
        pUnit.SetScreenName(pType.GetNationality().GetRandomFullName(isMan));

        m_units.AddElement(pUnit);
    }

    /// <summary>
    /// Creates the boss at a random swarm point as a non-scripted unit; the check stops a second
    /// boss.
    /// </summary>
    private void CreateOriginalBoss()
    {
        if (!GlobalFunctions.CHECK(!m_bWasBossSpawned, "Incorrect behaviour. There are two bosses"))
        {
            return;
        }
        DRADARIA_PersonType pType = GetPersonaForBoss();
        if (!GlobalFunctions.CHECK(pType != null, "Invalid boss pointer"))
        {
            return;
        }
        bool isScripted = false;
        CreateUnitByType(pType, EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS, App.HuntingInfo().GetBossScreenName(), isScripted, m_pSquad);
        m_bWasBossSpawned = true;
    }

    /// <summary>
    /// Like CreateOriginalBoss but scripted, so CreateUnitByType starts it at the script's swarm
    /// point; it does nothing when the mission has no script.
    /// </summary>
    private void CreateScriptedBoss()
    {
        if (null == App.HuntingInfo().GetScriptType())
        {
            return;
        }
        if (!GlobalFunctions.CHECK(!m_bWasBossSpawned, "Incorrect behaviour. There are two bosses"))
        {
            return;
        }
        DRADARIA_PersonType pType = GetPersonaForBoss();
        if (!GlobalFunctions.CHECK(pType != null, "Invalid boss pointer"))
        {
            return;
        }
        bool isScripted = true;
        CreateUnitByType(pType, EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS, App.HuntingInfo().GetBossScreenName(), isScripted, m_pSquad);
        m_bWasBossSpawned = true;
        
    }

    /// <summary>
    /// False when the location forbids civilians or any existing unit's person type forbids them;
    /// with no location found only the units are checked.
    /// </summary>
    bool CanSpawnCivilians()
    {
        XString locationName = App.HuntingInfo().GetLocationName();
        CLocation location = App.LocationManager().GetLocation(locationName);
        if (location != null)
        {
            if (!location.CanSpawnCivilians())
            {
                return false;
            }
        }

        for (int i = 0; i < m_units.Size(); ++i)
        {
            if (!m_units.ElementAt(i).GetBody().GetPersonType().AllowToSpawnCivilians())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Creates the number of civilians from hunting info, each from a name drawn from the
    /// CivilianSquad type; empty names are skipped.
    /// </summary>
    private void CreateCivilians()
    {
        CSquadType pSquadType = App.SquadTypeManager().GetType((XString)"CivilianSquad");
        if (!GlobalFunctions.CHECK(pSquadType != null, "Can't find civilian squad"))
        {
            return;
        }
        if (pSquadType.GetMinionCount() <= 0)
        {
            return;
        }
        int totalCount = App.HuntingInfo().GetCivilianCount();
        for (int index = 0; index < totalCount; ++index)
        {
            XString str = pSquadType.GetMiniomName();
            if ("" != str)
            {
                CreateUnitByName(str, EUnitMindType.UNIT_MIND_TYPE_CIVILIAN, null);
            }
        }
    }

    /// <summary>
    /// While the countdown runs, adds game time and shows the remaining time clamped to 0..max.
    /// With 60 s allowed and 45000 ms elapsed it shows 15000; past the limit it shows 0 and lets
    /// the boss run away on every tick.
    /// </summary>
    private void UpdateWarTime(int timeMS)
    {
        if (!m_bIsCountdownTimerActive)
        {
            return;
        }

        m_warTimeMS += timeMS;
        int maxTimeMS = App.HuntingInfo().GetRunAwayTimeSec() * 1000;
        if (m_warTimeMS > maxTimeMS)
        {
            DRADARIA_Player.GetInstance().GetGameStats().RegisterWarTimerEnd();
            m_bCanBossRunAway = true;
        }

        m_gp_hud.SetCountdownTimerValue(MathLib.Clamp(maxTimeMS - m_warTimeMS, 0, maxTimeMS));
        m_gp_hud.SetCountdownTimerLimit(maxTimeMS);
    }

    /// <summary>
    /// Outside ambushes and with the war timer on, peace time grows only while the player needs to
    /// hide; past the alert time peace ends.
    /// </summary>
    private void UpdatePeaceTime(int timeMS)
    {
        if (!IsPeaceTime())
        {
            return;
        }
        if (App.HuntingInfo().IsAmbush() || !App.HuntingInfo().IsWarTimerEnabled())
        {
            return;
        }

        if (DRADARIA_Player.GetInstance().IsNeedHide())
        {
            m_peaceTimeMS += timeMS;
        }
        
        int maxPeaceTimeMS = App.HuntingInfo().GetAlertTimeSec() * 1000;
        if (m_peaceTimeMS > maxPeaceTimeMS)
        {
            SetPeaceTimeEnable(false);
        }
    }

    private void UpdateProjectiles(int timeMS)
    {
        if (!GlobalFunctions.CHECK(m_pGrenadeLauncher != null, "Invalid GrenadeLauncher pointer"))
        {
            return;
        }
        // Milliseconds to seconds: 33 ms becomes 0.033.
        m_pGrenadeLauncher.Simulate(timeMS * 0.001f);
    }

    /// <summary>
    /// Ticks every handled unit once per hunting tick. The tag point's occlusion distance is
    /// computed once, each unit's pick is refreshed against it, and the last unit in the list that
    /// picks becomes the tagged unit. A unit tagged for longer than the tagging time opens its info
    /// screen, and the timer restarts so it repeats each period.
    /// </summary>
    private void UpdateUnits(int timeMS)
    {
        int unitCount = m_units.Size();
        float tagX = m_cursor.GetTagX();
        float tagY = m_cursor.GetTagY();
        float collisionDistance = GetDistanceToCollision(tagX, tagY);
        CUnit pTaggedUnit = null;
        for (int index = 0; index < unitCount; ++index)
        {
            CUnit pUnit = m_units.ElementAt(index);
            if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer to CUnit in CSwerveGame::m_units"))
            {
                continue;
            }
            pUnit.ResetPickInfo();
            if (!pUnit.CanBeHandled())
            {
                continue;
            }
            pUnit.GetBody().CheckVisibility(m_pCamera.GetFrustumCuller());
            if (null != m_cursor)
            {
                Camera cam = m_swerveWorld.getActiveCamera();
                if (pUnit.Pick(tagX, tagY, collisionDistance, ref cam))
                {
                    pTaggedUnit = pUnit;
                }
            }
            AvoidCollision(pUnit);
            // Any boss that is alive, not being neutralized and running away sets the flag;
            // otherwise a boss clears it.
            if (pUnit.GetMindType() == EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS)
            {
                if (!pUnit.IsDead() && !pUnit.IsDuringNeutralization() && pUnit.IsRunAway())
                {
                    m_bBossIsRunAway = true;
                }
                else
                {
                    m_bBossIsRunAway = false;
                }
            }
            pUnit.Tick(timeMS);
        }

        UpdateAutoAim(timeMS);

        if (null != pTaggedUnit && pTaggedUnit == m_pLastTaggedUnit)
        {
            m_taggingTimeMS += timeMS;
            if (m_taggingTimeMS > App.ProgressSystem().GetTaggingTimeMS())
            {
                m_taggingTimeMS = 0;
                ShowUnitInfo(pTaggedUnit, 0);
            }
        }
        else
        {
            m_taggingTimeMS = 0;
        }
        m_pLastTaggedUnit = pTaggedUnit;
    }

    private void UpdateObjects(int timeMS)
    {
        for (int index = 0; index < m_objects.Size(); ++index)
        {
            m_objects[index].Tick(timeMS);
        }
    }

    /// <summary>
    /// Removes units that asked for removal without shifting the list: a removable unit swaps with
    /// the last unit still kept, and the kept range shrinks. [A,B,C,D] with B removable becomes
    /// [A,D,C,B] with 3 kept. The tail is then disposed and the vector truncated, so unit order
    /// changes.
    /// </summary>
    private void UnitGarbageCollector()
    {
        int unitCount = m_units.Size();
        int aliveCount = unitCount;
        int index = 0;
        while (index < aliveCount)
        {
            CUnit pUnit = m_units.ElementAt(index);
            if (GlobalFunctions.CHECK(pUnit != null, "Invalid pointer to CUnit"))
            {
                if (pUnit.IsReqiredRemove())
                {
                    // Outside ambushes a removed boss means it escaped, which requests a defeat.
                    if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == pUnit.GetMindType() && !App.HuntingInfo().IsAmbush())
                    {
                        FinishGameWithResultAndDelayMS(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_BOSS_RUN_AWAY, -1);
                    }
                    int lastIndex = aliveCount - 1;
                    if (aliveCount > 1 && index < lastIndex)
                    {
                        CUnit pLastUnit = m_units.ElementAt(lastIndex);
                        m_units[lastIndex] = m_units.ElementAt(index);
                        m_units[index] = pLastUnit;
                    }
                    --aliveCount;
                }
                else
                {
                    ++index;
                }
            }
        }

        for (int i = aliveCount; i < unitCount; ++i)
        {
            CUnit pUnit = m_units.ElementAt(i);
            if (GlobalFunctions.CHECK(pUnit != null, "Invalid pointer to CUnit"))
            {
                m_units[i].Dispose();
                m_units[i] = null;
            }
        }
        if (aliveCount < unitCount)
        {
            m_units.SetSize(aliveCount);
        }
    }

    private void UpdateAutoAim(int timeMS)
    {
    }

    /// <summary>
    /// Shows the boss-escape popup at most once per 3000 ms while the boss runs away; unsigned
    /// subtraction of up-times gives the gap.
    /// </summary>
    private void UpdatePopups(int timeMS)
    {
        if (timeMS <= 0)
        {
            return;
        }
        if (IsBossRunAway())
        {
            uint currentTime = ICStdUtil.GetUpTimeMS();
            if (currentTime - m_lastBossEscapePopupTime > BOSS_ESCAPE_POPUP_INTERVAL_MS)
            {
                WindowApp.HandleTunnelCommand(2641880907u, null, null, null);
                m_lastBossEscapePopupTime = currentTime;
            }
        }
    }

    /// <summary>
    /// Pushes this unit's body away from each other handled unit; called for every unit, so each
    /// tick does pairwise checks across all units.
    /// </summary>
    private void AvoidCollision(CUnit pUnit)
    {
        if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
        {
            return;
        }
        for (int index = 0; index < m_units.Size(); ++index)
        {
            CUnit pOther = m_units.ElementAt(index);
            if (pOther != null && pOther.CanBeHandled() && pUnit != pOther)
            {
                pUnit.GetBody().AvoidCollision(pOther.GetBody());
            }
        }
    }

    /// <summary>
    /// Shows the HUD countdown only the first time the timer starts.
    /// </summary>
    private void StartWarTimer()
    {
        if (!m_bIsCountdownTimerActive)
        {
            m_gp_hud.ShowCountdownTimer(true);
        }
        m_bIsCountdownTimerActive = true;
    }

    /// <summary>
    /// Lowers the XP multiplier when its timer runs out; the timer pauses in slow mode and stops at
    /// 1. From 3 it drops to 2 and gets the x2 duration from hunting info; from 2 it drops to 1.
    /// The HUD is only told about an actual change.
    /// </summary>
    private void UpdateMultiplierTimer(int timeMS)
    {
        if (IsSlowMode())
        {
            return;
        }
        if (1 == m_xpMultiplier)
        {
            return;
        }
        m_multiplierTimerMS -= timeMS;
        if (m_multiplierTimerMS < 0)
        {
            m_multiplierTimerMS = 0;
            int newMultiplier = m_xpMultiplier - 1;
            if (newMultiplier < 1)
            {
                newMultiplier = 1;
            }
            if (newMultiplier == 2)
            {
                m_multiplierTimerMS = 1000 * App.HuntingInfo().GetXpMultiX2Sec();
            }
            if (GetXpMultiplier() != newMultiplier)
            {
                m_gp_hud.SetCountdownTimerMultiplier(newMultiplier);
            }
            m_xpMultiplier = newMultiplier;
        }
    }

    /// <summary>
    /// Activates camera index 0, disables sprite picking under RootNode, and applies the scene's
    /// fog appearance to every mesh when both the root and fog exist.
    /// </summary>
    private void SetRandomCamera()
    {
        m_camera_idx = 0;
        Group rootNode = (Group)m_swerveWorld.find(SwerveHelper.Id("RootNode"));
        disableSpritePicking(rootNode);
        Appearance fogAppearance = (Appearance)m_swerveWorld.find(SwerveHelper.Id("fog"));
        if (null != fogAppearance)
        {
            Fog fog = fogAppearance.getFog();
            if (null != rootNode && null != fog)
            {
                SetChildsFog(rootNode, fog);
            }
        }
        XString camId = XString.Format("Camera{0}", (m_camera_idx + 1).ToString("00"));
        Camera cam = (Camera)m_swerveWorld.find(SwerveHelper.Id(camId.ToChar()));
        m_swerveWorld.setActiveCamera(cam);
        App.DGH().SetCameraSize(ref cam, WindowApp.Width(), WindowApp.Height(), camera_size_update_type_t.CAMERA_NEW_SIZE);
    }

    /// <summary>
    /// Draws the sky box first, then the world, then any grenades in flight.
    /// </summary>
    private void RenderEnvironment(ref Graphics3D g3d)
    {
        m_skyBox.Update();
        m_skyBox.Render(ref g3d);
        App.RenderWorld(ref g3d, ref m_swerveWorld);
        if (m_pGrenadeLauncher != null)
        {
            m_pGrenadeLauncher.Paint3D(ref g3d);
        }
    }

    /// <summary>
    /// Advances the scene clock by the given time, animates the world at that clock, and updates
    /// the logic world and camera; achievements update only for positive time.
    /// </summary>
    private void UpdateEnvironment(int timeElapsedMS, bool updateCamera = true)
    {
        if (timeElapsedMS > 0)
        {
            App.AchievementManager().Update();
        }
        m_sceneGlobalTimeMS += timeElapsedMS;
        m_swerveWorld.animate(m_sceneGlobalTimeMS);
        pDGWorld.update();
        m_pCamera.Update(timeElapsedMS);
    }

    /// <summary>
    /// Creates a dialog for each active challenge completed after m_lastChallengeCompletionTime,
    /// then moves that time to now so the same challenge is not reported twice.
    /// </summary>
    private void UpdateChallenges()
    {
        App.ChallengeManager().Update();
        CVector<CChallenge> activeChallenges = App.ChallengeManager().GetActiveChallenges();
        bool wasCompleted = false;
        for (int index = 0; index < activeChallenges.Size(); ++index)
        {
            CChallenge pChallenge = activeChallenges.ElementAt(index);
            int completionTimeSec = pChallenge.GetChallengeCompletionTimeSec();
            if (completionTimeSec > m_lastChallengeCompletionTime)
            {
                CTextDialog pDialog = new CTextDialog();
                pDialog.SetTitleText("IDS_CHALLENGE_COMPLETE_TITLE");
                SChallengeReward reward = pChallenge.GetSoloReward();
                XString rewardText = pChallenge.GetRewardString(reward);
                XString message = XString.Format(ResString("IDS_CHALLENGE_COMPLETED_SOLO_INGAME"), pChallenge.GetName().ToChar(), rewardText.ToChar());
                pDialog.SetMessageText(message, null);
                pDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
                pDialog.SetButtonsCommands(EventId_MissionFinalDialogOk);
                m_challengeCompleteDialogs.AddElement(pDialog);
                wasCompleted = true;
            }
        }
        if (wasCompleted)
        {
            m_lastChallengeCompletionTime = ICStdUtil.GetTimeSeconds();
        }
    }

    /// <summary>
    /// Order of teardown: scene first, then deregistering the game, the intro screenshot, sounds,
    /// references, weapon 3D resources, any wait window, the estimated weapon, challenge dialogs,
    /// and finally unloading the 3D system.
    /// </summary>
    private void CleanUp()
    {
        DeleteScene();
        App.DGH().initSwerveGame(null);
        if (null != m_intro_screen_shot)
        {
            CResourceManager resManager = CApp.GetResourceManager();
            resManager.ReleaseResource("gps_scr_shot");
            m_intro_screen_shot = null;
        }
        App.SoundManager().StopAllSoundsAndRelease();
        m_swerveWorld = null;
        m_rayIntersection = null;
        m_collisionGeometry = null;
        App.WeaponsManager().release3dResources(App.DGH().GetGamePlayManager().GetWeapon01().getId());
        App.WeaponsManager().release3dResources(App.DGH().GetGamePlayManager().GetWeapon02().getId());
        if (m_pWaitWindow != null)
        {
            m_pWaitWindow.CloseSafely();
        }
        DRADARIA_Player.GetInstance().SetEstimatedWeapon(null, 0);
        m_challengeCompleteDialogs.RemoveAllElements();
        CSwerve.GetInstance().Unload();
    }

    /// <summary>
    /// With time frozen at speed 0 nothing changes. In speed mode the heartbeat plays and the
    /// ambient loop pauses; otherwise the ambient loop is resumed if needed and the heartbeat
    /// stops.
    /// </summary>
    private void AmbientSoundsUpdate(int timeElapsedMS)
    {
        string ambientSoundId = GetAmbientSoundId();
        string heartBeatSoundId = "IDM_HEART_BEAT";
        if (App.TimeSpeed() != 0.0f)
        {
            if (DRADARIA_Player.GetInstance().IsSpeedMode())
            {
                if (!App.SoundManager().IsPlaying(heartBeatSoundId))
                {
                    App.SoundManager().PlaySound(heartBeatSoundId, false, false);
                }
                App.SoundManager().Pause(ambientSoundId);
                return;
            }
            if (!App.SoundManager().IsPlaying(ambientSoundId) || App.SoundManager().IsPaused(ambientSoundId))
            {
                App.SoundManager().PlayMusic(ambientSoundId, true, false);
            }
            App.SoundManager().Stop(heartBeatSoundId);
        }
    }

    /// <summary>
    /// The cover track is controller 0; its base duration is kept so ChangeCover can scale it in
    /// speed mode.
    /// </summary>
    private void CreateCameraAnimation()
    {
        m_pCameraAnim = new CDH_Animation(m_swerveWorld);
        if (null == m_pCameraAnim)
        {
            return;
        }
        m_pCameraAnim.addController((XString)"anim_hide01");
        m_cameraCoverTrackOriginalDurationMS = m_pCameraAnim.getControllerBaseDuration(0);
    }

    /// <summary>
    /// True only at the Bridge location on the first camera.
    /// </summary>
    private bool IsOnBoat()
    {
        return (App.HuntingInfo().GetLocationName() == "Bridge") && (0 == m_camera_idx);
    }

    public void OnExplosionOccured(CExplosiveObject pObj)
    {
        if (!GlobalFunctions.CHECK(pObj != null, "Invalid CExplosiveObject pointer"))
        {
            return;
        }
        Explode(pObj.GetWorldPosition(), pObj.GetDamage(), pObj.GetDamageRadius());
    }

    /// <summary>
    /// Plays the blast effect and sound at the impact point, then damages everything within the
    /// grenade radius using the weapon's damage.
    /// </summary>
    public void BlastGrenade(vec3 pos, vec3 normal, CDH_Weapon weapon)
    {
        PlayInternalExplosion(pos, normal);
        App.SoundManager().PlaySound("IDM_GRENADE_EXPLOSION", false, false);
        Explode(pos, weapon.damage(), (int)GRENADE_DAMAGE_RADIUS, weapon);
    }

    /// <summary>
    /// Fires a grenade from the camera. A camera-relative basis is built from the view direction
    /// and world down; outside scope mode the start point is shifted by the weapon's X and Y
    /// offsets along it. The velocity is the view direction scaled by -33 and the mass is 1.
    /// </summary>
    private void LaunchGrenade(CDH_Weapon weapon)
    {
        if (!GlobalFunctions.CHECK(m_pGrenadeLauncher != null, "GrenadeLauncher invalid pointer"))
        {
            return;
        }

        float offsetX = weapon.GetProjectileStartOffsetX();
        float offsetY = weapon.GetProjectileStartOffsetY();

        vec3 camDir = m_pCamera.GetViewDirection().Norm();
        vec3 _Z = new vec3(0,0,-1);
        vec3 _X = _Z.Cross(camDir);
        _X = _X.Norm();
        _Z = camDir.Cross(_X);
        _Z = _Z.Norm();
        vec3 deltaY = _Z*offsetY;
        vec3 deltaX = _X*offsetX;
        vec3 camPos = GetCurrentCameraPos();
        vec3 pos = camPos;
        if (!GetHUD().isScopeMode())
        {
           pos = pos + deltaY + deltaX;
        }
        vec3 vel = camDir * -33;
        float mass = 1.0f;
        m_pGrenadeLauncher.AddProjectile(pos, vel, mass, weapon);
    }

    /// <summary>
    /// Damages units and objects within radius of pos, comparing squared distances: radius 5 gives
    /// 25, so a unit offset by (3,4,0) is inside. Damage is computed for all units first, kills are
    /// counted and reported, then damage is applied, so trick-shot and popup counts come before any
    /// unit changes.
    /// </summary>
    private void Explode(vec3 pos, int damage, int radius, CDH_Weapon weapon = null)
    {
        float sqrRadius = radius*radius;

        m_exploitedUnit.SetSize(0);
        for (int n = 0; n < m_units.Size(); ++n)
        {
            CUnit pUnit = m_units[n];
            if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
            {
                continue;
            }

            // Dead units and units already being neutralized are left out of the blast.
            if(pUnit.IsDead() || pUnit.IsDuringNeutralization())
                continue;

            vec3 projectileAndBodyIntersector = pUnit.GetBody().GetWorldPosition() - pos;
            float sqrDistance = projectileAndBodyIntersector.Dot(projectileAndBodyIntersector);
            if (sqrDistance > sqrRadius)
                continue;

            pUnit.CalcDamageAndKillingPosibility(damage, weapon);
            m_exploitedUnit.AddElement(pUnit);
        }

        int killCount = 0;
        for(int i=0; i<m_exploitedUnit.Size(); ++i)
        {
            CUnit pUnit = m_exploitedUnit[i];
            if(null == pUnit)
            {
                continue;
            }
            if (!pUnit.CanBeHandled())
            {
                continue;
            }
            if (!pUnit.CanBeKilled())
            {
                continue;
            }
            ++killCount;
        }

        if (0 < killCount)
        {
            DRADARIA_Player.GetInstance().GetGameStats().RegisterKillsByExplosion(killCount);
            ShowLeftUnitPopUp(killCount);
        }

        App.TrickShotManager().SetKillByExplosionCount(killCount);
        for (int i = 0; i < m_exploitedUnit.Size(); ++i)
        {
            CUnit pUnit = m_exploitedUnit[i];
            if (pUnit != null && pUnit.CanBeHandled())
            {
                pUnit.ReceivedDamage();
            }
        }

        // Objects inside the radius take the blast damage with attack type 90.
        for (int n = 0; n < m_objects.Size(); ++n)
        {
            IGameObject pOb = m_objects[n];
            if (pOb == null || !pOb.CanBeHandled())
            {
                continue;
            }
            vec3 projectileAndBodyIntersector = pOb.GetWorldPosition() - pos;
            float sqrDistance = projectileAndBodyIntersector.Dot(projectileAndBodyIntersector);
            if (sqrDistance < sqrRadius)
            {
                int attackType = 90;
                pOb.ReceivedDamage(damage, attackType);
            }
        }
    }

    /// <summary>
    /// effects positions and orientations are static and discribed in the model in local space
    /// but we need to move and orient them
    /// </summary>
    private void CreateExplosionEffects()
    {
        Group world_node = (Group)m_swerveWorld.find(DGHelper.getSwerveID("worldTransform"));
        Object3D blast_obj = App.LoadObject3D("BIN_M3G_HIT_EFFECT_BLAST");

        for (int i = 0; i < CSwerveGame.EXPLOSION_COUNT; ++i)
        {
            // Each slot takes the dummy_blastTransform node from the loaded blast model, moves it
            // under the world transform, and gets a blast animation controller.
            m_effectsModels[i] = (Node)blast_obj.find(SwerveHelper.Id("dummy_blastTransform"));
            if (!GlobalFunctions.CHECK(null != m_effectsModels[i], "Can't find dummy_blastTransform"))
            {
                continue;
            }
            SwerveHelper.SetParent(m_effectsModels[i], world_node);
            m_pExplosionAnimation[i] = new CDH_Animation(m_effectsModels[i]);
            m_pExplosionAnimation[i].addController((XString)"blast");
        }
    }

    /// <summary>
    /// Advances every explosion animation to the current scene clock.
    /// </summary>
    private void TickInternalExplosion()
    {
        for (int i = 0; i < CSwerveGame.EXPLOSION_COUNT; ++i)
        {
            m_pExplosionAnimation[i].animate(m_sceneGlobalTimeMS);
        }
    }
    /// <summary>
    /// Ring index of the next explosion slot to use.
    /// </summary>
    private int m_currentEffectID = 0;
    /// <summary>
    /// Places the next explosion effect at pos, oriented from the surface normal, and restarts its
    /// animation at the current scene time; the ring index then wraps with modulo EXPLOSION_COUNT.
    /// </summary>
    private void PlayInternalExplosion(vec3 pos, vec3 nor)
    {
        if(!GlobalFunctions.CHECK(null!=m_pExplosionAnimation[m_currentEffectID], "Invalid CDH_Animation pointer"))
        {
            return;
        }
        if(!GlobalFunctions.CHECK(null!=m_effectsModels[m_currentEffectID], "Invalid Node pointer"))
        {
            return;
        }

        Transform tr = SwerveHelper.NewTransform();
        tr.setIdentity();
        Angles angle = new Angles(new vec3(nor.x, nor.y, nor.z), new vec3(nor.y, nor.z, nor.x));
        Quaternion quat = new Quaternion();
        quat = angle.ToQuaternion(ref quat);
        tr.postTranslate(pos.x, pos.y, pos.z);
        tr.postRotate(quat.w, quat.x, quat.y, quat.z);
        m_effectsModels[m_currentEffectID].setTransform(tr);
        m_pExplosionAnimation[m_currentEffectID].setCurrentController(m_sceneGlobalTimeMS, 0, false);

        ++m_currentEffectID;
        m_currentEffectID %= CSwerveGame.EXPLOSION_COUNT;
    }
    private void CleanupInternalExplosion()
    {
        for (int i = 0; i < CSwerveGame.EXPLOSION_COUNT; ++i)
        {
            m_pExplosionAnimation[i] = null;
            m_effectsModels[i] = null;
        }
    }

    /// <summary>
    /// Creates the squad when required, the boss when it is neither scripted nor spawned later, one
    /// minion per non-empty name in the squad type, and civilians if allowed. Scripted bosses are
    /// created in initHunting and late bosses in HuntingUpdate.
    /// </summary>
    private void InitUnits()
    {
        if (App.HuntingInfo().HasToUnionToSquad())
        {
            m_pSquad = new CSquad();
        }

        if ((null == App.HuntingInfo().GetScriptType()) && !App.HuntingInfo().IsBossSpawnWhenAllDead())
        {
            CreateOriginalBoss();
        }
        m_pSquadType = App.HuntingInfo().GetSquadType();
        if (!GlobalFunctions.CHECK(m_pSquadType != null, "This boss doesn't have any squad associate with them"))
        {
            return;
        }
        m_initialMinionCount = 0;
        for (int index = 0; index < m_pSquadType.GetMinionCount(); ++index)
        {
            XString str = m_pSquadType.GetMiniomNameByIndex(index);
            if ("" == str)
            {
                continue;
            }
            CreateUnitByName(str, EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION, m_pSquad);
            // Only created minions are counted, so empty names lower the count
            // IsRequiredSpawnNewMinion compares against.
            ++m_initialMinionCount;
        }
        if (CanSpawnCivilians())
        {
            CreateCivilians();
        }
    }
    /// <summary>
    /// Creates and registers one unit. The start point is the script's swarm point for scripted
    /// units, any path point for civilians, and any swarm point otherwise; a squad takes minions as
    /// members and the boss as leader, and squad units are told to move.
    /// </summary>
    private void CreateUnitByType(DRADARIA_PersonType pPersonType, EUnitMindType mindType, XString screenName, bool isScripted, CSquad pSquad)
    {
        if (!GlobalFunctions.CHECK(pPersonType != null, "Invalid DRADARIA_PersonType pointer"))
        {
            return;
        }

        int startSwarRegPointID = -1;
        if (isScripted && (App.HuntingInfo().GetScriptType() != null))
        {
            startSwarRegPointID = App.HuntingInfo().GetScriptType().GetSwarmPointID();
        }
        else if (EUnitMindType.UNIT_MIND_TYPE_CIVILIAN == mindType)
        {
            startSwarRegPointID = m_gameAIMap.GetAnyPathPointID();
        }
        else
        {
            startSwarRegPointID = m_gameAIMap.GetAnySwarmPointID();
        }

        CUnit pUnit = new CUnit((DRADARIA_PersonType)pPersonType, m_pathCalculator, m_gameAIMap);
        if (pSquad != null)
        {
            switch(mindType)
            {
            case EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION:
                pSquad.AddMember(pUnit);
                break;
            case EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS:
                pSquad.AddLeader(pUnit);
                break;
            }
        }
        bool hasToMove = pSquad != null;
        pUnit.Init(mindType, startSwarRegPointID, isScripted, hasToMove);
        pUnit.SetScreenName(screenName);

        m_units.AddElement(pUnit);
        if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == mindType)
        {
            m_bWasBossSwarmed = true;
        }
    }
    /// <summary>
    /// Looks up a person type by name, gives it a random name of its nationality and gender, and
    /// creates a non-scripted unit.
    /// </summary>
    private void CreateUnitByName(XString name, EUnitMindType mindType, CSquad pSquad)
    {
        DRADARIA_PersonType pType = App.PersonTypeManager().GetType(name);
        if (!GlobalFunctions.CHECK(pType != null, "Invalid person pointer"))
        {
            return;
        }
        if (!GlobalFunctions.CHECK(pType.GetVisualObject() != null, "Invalid visual object"))
        {
            return;
        }
        bool isMan = pType.GetVisualObject().IsMan();
        XString screenName = pType.GetNationality().GetRandomFullName(isMan);
        bool isScripted = false;
        CreateUnitByType(pType, mindType, screenName, isScripted, pSquad);

    }
    private void InitScope()
    {
        CDH_Weapon pWeapon01 = App.DGH().GetGamePlayManager().GetWeapon01();
        CDH_Weapon pWeapon02 = App.DGH().GetGamePlayManager().GetWeapon02();
        GlobalFunctions.CHECK(pWeapon01 != null && pWeapon02 != null, "Invalid weapon's pointers");
    }

    /// <summary>
    /// Moves each squad member to its position inside the squad.
    /// </summary>
    private void PutAllSquadsInPlace()
    {
        for(int index=0; index<m_units.Size(); ++index)
        {
            CUnit pUnit = m_units[index];
            if (!GlobalFunctions.CHECK(pUnit != null, "Invalid CUnit pointer"))
            {
                continue;
            }
            CSquad pSquad = pUnit.GetSquad();
            if(null == pSquad)
            {
                continue;
            }
            vec3 unitPos = pSquad.GetLocalSquadPosition(pUnit);
            CUnitBody pUnitBody = pUnit.GetBody();
            if (!GlobalFunctions.CHECK(pUnitBody != null, "Invalid CUnitBody pointer"))
            {
                return;
            }
            pUnitBody.SetWorldPosition(unitPos);
        }
    }

    /// <summary>
    /// Runs units ahead before play so they start spread out: 2000 rounds, each ticking every unit
    /// by about 60 ms with up to 10 ms of random jitter, roughly 120 s of simulated time. The flag
    /// lets code read IsPreliminarySimulation during this run.
    /// </summary>
    private void PreliminaryUnitsSumulation()
    {
        m_bIsPreliminarySimulation = true;
        int unitCount = m_units.Size();
        int durationPreliminaryMS = 2000;
        int averageTimeStep = CSG_CURSOR_REACH_TIME_MS;
        int timeDeviation = 10;
        for(int i=0; i<durationPreliminaryMS; ++i)
        {
            for (int index = 0; index < unitCount; ++index)
            {
                CUnit pUnit = m_units.ElementAt(index);
                if (!GlobalFunctions.CHECK(pUnit != null, "Invalid pointer to CUnit in CSwerveGame::m_units"))
                {
                    continue;
                }
                int rand_time = CRandGen.GetInstance().GetRandRange(0, timeDeviation);
                int timeStep = averageTimeStep - timeDeviation/2 + rand_time;
                if (!GlobalFunctions.CHECK((timeStep >= 0), "Algorithm works wrong. Time step must be more than zero"))
                {
                    timeStep = 0;
                }
                pUnit.Tick(timeStep);
            }
        }
        m_bIsPreliminarySimulation = false;
    }

    /// <summary>
    /// For plain missions (no script, ambush or squad), moves the first boss, or the first minion
    /// if there is no boss, to a random attack point for the current camera and restarts its
    /// non-scripted, stationary behaviour.
    /// </summary>
    private void FixPlotUnitPositon()
    {
        if ((App.HuntingInfo().GetScriptType() != null) ||
            App.HuntingInfo().IsAmbush() ||
            App.HuntingInfo().HasToUnionToSquad())
        {
            return;
        }

        CUnit pBossUnit = null;
        int unitCount = m_units.Size();
        int index;
        for (index = 0; index < unitCount; ++index)
        {
            if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_BOSS == m_units[index].GetMindType())
            {
                pBossUnit = m_units[index];
                break;
            }
        }
        if (pBossUnit == null)
        {
            for (index = 0; index < unitCount; ++index)
            {
                if (EUnitMindType.UNIT_MIND_TYPE_COMBAT_MINION == m_units[index].GetMindType())
                {
                    pBossUnit = m_units[index];
                    break;
                }
            }
        }
        if (!GlobalFunctions.CHECK(null != pBossUnit, "Inconsistent behaviour. The scene have no boss neither minions"))
        {
            return;
        }
        int camId = App.DGH().getCSwerveGame().GetCurrCamId();
        int anyPointId = m_gameAIMap.GetAnyAttackPointID(camId);
        pBossUnit.GetMind().CancelAllExecutors();
        pBossUnit.GetBody().SetToPoint(anyPointId);
        bool isScripted = false;
        bool hasToMove = false;
        pBossUnit.InitBehaviour(isScripted, hasToMove);
    }

    /// <summary>
    /// Places a random vehicle model copy under each node named vehicle_01Transform,
    /// vehicle_02Transform and so on, stopping at the first missing number. Types and models are
    /// kept in parallel vectors so DeleteVehicles can release each copy through its type. maxCount
    /// only reserves capacity. Low-end devices get no vehicles.
    /// </summary>
    private void CreateVehicles()
    {
        if(App.IsLowEnd())
        {
            return;
        }

        int maxCount = 10; //upper limit of vehicles that can be placed on the scene. can specify any how.
        m_vehicleType.EnsureCapacity(maxCount);
        m_vehicleModel.EnsureCapacity(maxCount);
        int index = 1;
        while (true)
        {
            String str = String.Format("vehicle_{0}Transform", index.ToString("00"));
            Group node = (Group)m_swerveWorld.find(DGHelper.getSwerveID(str));
            if (null == node)
            {
                break;
            }
            // The index advances before the checks, so a failed lookup skips that node and moves
            // to the next.
            ++index;
            CVehicleType pCar = App.VehicleManager().GetRandomVehicle();
            if(!GlobalFunctions.CHECK((pCar != null), "Invalid vehicle pointer"))
            {
                continue;
            }

            Group carModel = pCar.GetModelCopy();
            if(!GlobalFunctions.CHECK((carModel != null), "Invalid vehicle group"))
            {
                continue;
            }
            carModel.setPickingEnable(true);
            node.addChild(carModel);
            m_vehicleType.AddElement(pCar);
            m_vehicleModel.AddElement(carModel);
        }
    }
    /// <summary>
    /// Releases each model copy through the vehicle type at the same index, then empties both
    /// vectors.
    /// </summary>
    private void DeleteVehicles()
    {
        for (int index = 0; index < m_vehicleModel.Size(); ++index)
        {
            Group vehicleModel = m_vehicleModel.ElementAt(index);
            CVehicleType pType = m_vehicleType.ElementAt(index);
            pType.ReleaseVehicleModelCopy();
        }
        m_vehicleModel.RemoveAllElements();
        m_vehicleType.RemoveAllElements();
    }

    /// <summary>
    /// Resets the player, creates and shows the HUD, enters the loading state, and starts the war
    /// timer or fixes the XP multiplier at 1. It also records the starting level for level-up
    /// counting.
    /// </summary>
    public override void Init()
    {
        DRADARIA_Player.GetInstance().ResetBeforeHunting();
        m_gp_hud = new GamePlayHUD();
        AddToFront(m_gp_hud);
        if(App.IsLowEnd())
        {
            m_bIsWeaponVisible = false;
            m_gp_hud.SetWeaponModelDrawn(m_bIsWeaponVisible);
        }
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_LOADING_ON_START, eStateTransitionType.STATE_CHANGE_REPLACE);
        this.Activate();

        if (App.HuntingInfo().IsWarTimerEnabled())
        {
            StartWarTimer();
        }
        else
        {
            m_xpMultiplier = 1;
        }
        m_playerLevelOnStart = DRADARIA_Player.GetInstance().GetLvl();
        m_postStatus = 0;
    }

    public override void Shutdown()
    {
        if (m_bank != null)
        {
            m_bank.removeAllKeysets();
        }
        App.SoundManager().StopAllSoundsAndRelease();
    }
    /// <summary>
    /// Per-frame driver: refreshes challenges, finishes cover moves, runs state timeouts, then
    /// works by state. Nothing past the timeout runs until the scene is initialized, and a broken
    /// hunt or a finished result screen ends the window with an OK interrupt.
    /// </summary>
    public override void Update()
    {
        UpdateChallenges();
        base.Update();
        int timeElapsedMS = WindowApp.DeltaTimeMS();
        if(m_fpsPlayer.IsInProgress())
        {
            if( m_pCameraAnim != null &&
                m_pCameraAnim.isAnimationComplete(m_sceneGlobalTimeMS))
            {
                m_gp_hud.EnableDockCoverButton(true);
                m_fpsPlayer.EndCover();
            }
        }
        if (m_state_duration_ms >= 0)
        {
            m_state_duration_ms -= timeElapsedMS;
            if(m_state_duration_ms < 0)
            {
                fireInterrupt();
            }
        }

        if (!m_isInited)
        {
            return;
        }
		
		AmbientSoundsUpdate(timeElapsedMS);

        if (m_need_to_break_hunt || (null != m_pResultScreen && m_pResultScreen.IsDone()))
        {
            SetInterrupt((int)Event.EInterrupt.INTERRUPT_OK);
            return;
        }

        switch (GetCurState())
		{
        case (int)game_states_type_t.GAMEPLAY_STATE_HUNTING:
            if (null == m_pResultScreen)
            {
                CheckDialogConditions();
                HuntingUpdate(timeElapsedMS);
            }
            break;
        case (int)game_states_type_t.GAMEPLAY_STATE_INTRO:
            {
                m_intro_time_ms -= timeElapsedMS;
                if (m_intro_time_ms < 0)
                {
                    m_intro_time_ms = 0;
                }
                UpdateEnvironment(timeElapsedMS, true);
                // Setting the timeout to 0 makes the next Update push it below zero and fire the
                // interrupt.
                m_state_duration_ms = 0;
				break;
            }
        case (int)game_states_type_t.GAMEPLAY_STATE_TUTORIAL_OVER_ASK:
            {
                UpdateEnvironment(timeElapsedMS, false);
                break;
            }
        case (int)game_states_type_t.GAMEPLAY_STATE_LEVEL_UP:
            {
                UpdateEnvironment(timeElapsedMS, true);
                break;
            }
        case (int)game_states_type_t.GAMEPLAY_STATE_LOADING_ON_START:
                break;
		case (int)game_states_type_t.GAMEPLAY_STATE_DIALOG:
			break;			
        // States without their own case, such as GET_READY, also run HuntingUpdate.
        default:
            {
                HuntingUpdate(timeElapsedMS);
            }
            break;
        }
        canShoot = true;
	
    }
    /// <summary>
    /// Draws the 3D scene for every state except loading. In hunting and dialog it draws the cursor
    /// when the HUD or scope is visible; with shooting blocked and the reticle active, the cursor
    /// and HUD are hidden instead. During the intro the screenshot fades out over the intro time.
    /// </summary>
    public override void Paint(ref ICGraphics2d g2d)
    {
        if (!m_isInited)
        {
            return;
        }
        switch (GetCurState())
        {
            case ((int)game_states_type_t.GAMEPLAY_STATE_INTRO):
                {
                    RunPaint3D(ref g2d);
                    if (m_intro_time_ms > 0 && null != m_intro_screen_shot)
                    {
                        App.DGH().DrawImage(m_intro_screen_shot, 0, 0, m_intro_time_ms/(float)DG_GAME_PLAY_INTRO_TIME_MS);
                    }
                }
                break;
            case ((int)game_states_type_t.GAMEPLAY_STATE_GET_READY):
                RunPaint3D(ref g2d);
                break;

            case ((int)game_states_type_t.GAMEPLAY_STATE_TUTORIAL_OVER_ASK):
                RunPaint3D(ref g2d);
                break;
            case ((int)game_states_type_t.GAMEPLAY_STATE_HUNTING):
            case ((int)game_states_type_t.GAMEPLAY_STATE_DIALOG):
                RunPaint3D(ref g2d);
                if (null != m_cursor && (m_gp_hud.IsVisible() || m_gp_hud.isScopeMode()))
                {
                    if (m_disable_shooting && (m_cursor == m_reticul))
                    {
                        m_cursor.Hide();
                        m_gp_hud.Hide(true);
                    }
                    else if (!m_gp_hud.isAnimatingModel())
                    {
                        m_cursor.draw();
                    }
                }
                break;

            case ((int)game_states_type_t.GAMEPLAY_STATE_LEVEL_UP):
                RunPaint3D(ref g2d);
                break;
            case (int)game_states_type_t.GAMEPLAY_STATE_LOADING_ON_START:
                break;
            default:
                return;
        }
    }
    /// <summary>
    /// Draws the world and hit effects, then the weapon model when weapons are visible, outside
    /// slow mode, and either the HUD shows the model or the weapon has no scope.
    /// </summary>
    public override void Paint3D(ref Graphics3D g3d)
    {
		RenderEnvironment( ref g3d);
        pDGWorld.paintHitEffects(ref g3d);
        if(m_bIsWeaponVisible)
        {
            if ( m_gp_hud.isWeaponModelVisible() || !App.DGH().GetGamePlayManager().GetActiveWeapon().isScopeAttached())
            {
                if(!IsSlowMode())
                  App.DGH().GetGamePlayManager().GetActiveWeapon().paintWeaponModel(ref g3d);
            }
        }
    }

    /// <summary>
    /// Outside the loading state, a pause request is sent as a command.
    /// </summary>
    public override void OnPause()
    {
        if (GetCurState() != (int)game_states_type_t.GAMEPLAY_STATE_LOADING_ON_START)
        {
            WindowApp.HandleEvent(Event.EType.COMMAND, GlobalEventIds.EventId_WidgetPause, null, null, null);
        }
    }
    private void ResetTouchMovement(int fingerID)
    {
        m_moveWithPointer[fingerID] = false;
        m_lastPointerX[fingerID] = 0;
        m_lastPointerY[fingerID] = 0;
    }
    /// <summary>
    /// Gives the press to the HUD first. Fire and health buttons are handled and return without
    /// drag tracking; any other result, including HUD controls, starts drag tracking for this
    /// finger.
    /// </summary>
    private void HandleTouchPressed(int pointX, int pointY, int fingerID)
    {
        GamePlayHUD.gp_hud_event_type_t eventType = m_gp_hud.PointerPressed(pointX, pointY, fingerID);
        switch (eventType)
        {
        case GamePlayHUD.gp_hud_event_type_t.EVENT_NOTHING:
            {
                if (null != m_cursor)
                {
                    //neither cover and shot
                    if (fingerID > 0)
                    {
                        //secondary finger - using swipes, shooting with it
                        if(!App.Settings().IsFireButtonEnabled())
                          m_cursor.Fire();
                    }
                    else
                    {
                        //primary finger
                        if (!IsInCover())
                        {
                            m_cursor.PointerPressed(pointX, pointY);
                        }
                    }

                }
            }
            break;

        case GamePlayHUD.gp_hud_event_type_t.EVENT_FIRE_PRESSED:
            {
                // Automatic weapons are fired by HuntingUpdate while the button is held, so only
                // single-shot weapons fire here.
                if (!App.DGH().GetGamePlayManager().GetActiveWeapon().isAutomatic())
                {
                    m_cursor.Fire();
                }
                ResetTouchMovement(fingerID);
            }
            return;
        case GamePlayHUD.gp_hud_event_type_t.EVENT_HEALTH_REPLENISH:
            {
                DRADARIA_Player.GetInstance().RestoreHealth();
                ResetTouchMovement(fingerID);
            }
            return;
        }

        m_moveWithPointer[fingerID] = true;
        m_lastPointerX[fingerID] = pointX;
        m_lastPointerY[fingerID] = pointY;
    }

    /// <summary>
    /// Tells the HUD about the release, stops drag tracking for the finger, and releases the
    /// cursor.
    /// </summary>
    private void HandleTouchReleased(int pointX, int pointY, int fingerID)
    {
        m_gp_hud.CheckContollStateOnPointerReleased(pointX, pointY, fingerID);
        ResetTouchMovement(fingerID);
        if (m_cursor != null)
        {
            m_cursor.PointerReleased();
        }
    }

    /// <summary>
    /// Ignored while in cover or moving into it. Movement is a delta from the finger's last
    /// position: from (100,200) to (110,190) gives dx 10 and dy -10, passed to the cursor outside
    /// slow mode.
    /// </summary>
    private void HandleTouchDragged(int pointX, int pointY, int fingerID)
    {
        if (DRADARIA_Player.GetInstance().IsInHide() || DRADARIA_Player.GetInstance().IsInProgress())
        {
            return;
        }
        // Y beyond the window height is reset to 0 before use.
        if (pointY > Height())
        {
            pointY = 0;
        }
        m_gp_hud.CheckContollStateOnPointerMove(pointX, pointY, m_lastPointerX[fingerID], m_lastPointerY[fingerID], fingerID);
        if (m_moveWithPointer[fingerID])
        {
            int dx = pointX - m_lastPointerX[fingerID];
            int dy = pointY - m_lastPointerY[fingerID];
            if (null != m_cursor && !IsSlowMode())
            {
                m_cursor.PointerMove(pointX, pointY, dx, dy);
            }

            m_lastPointerX[fingerID] = pointX;
            m_lastPointerY[fingerID] = pointY;
        }
    }

    /// <summary>
    /// Reads position and finger ID from the event, rejects finger IDs outside the tracked range,
    /// dispatches by event type and consumes the event. Nothing happens before the scene is
    /// initialized or while the HUD tutorial runs.
    /// </summary>
    public override void OnPointerEvent(ref Event e)
    {
        base.OnPointerEvent(ref e);
        if (!m_isInited)
        {
            return;
        }
        if(m_gp_hud.IsTutorialInProgress())
        {
            return;
        }

        int pointX = e.ParamsUint(0);
        int pointY = e.ParamsUint(1);
        int fingerID = e.ParamsUint(2);
        if (!GlobalFunctions.CHECK((fingerID >= 0) && (fingerID < MAX_FINGERS_COUNT), "Wrong finger ID. Increase MAX_FINGERS_COUNT"))
        {
            return;
        }

        switch(e.m_type)
        {
        case Event.EType.POINTER_PRESSED:
            {
                HandleTouchPressed(pointX, pointY, fingerID);
            }
            break;
        case Event.EType.POINTER_RELEASED:
            {
                HandleTouchReleased(pointX, pointY, fingerID);
            }
            break;
        case Event.EType.POINTER_DRAGGED:
            {
                HandleTouchDragged(pointX, pointY, fingerID);
            }
            break;
        }
        e.Clear();
    }

    /// <summary>
    /// Handles game commands once the scene is initialized and no HUD tutorial runs: debug pause
    /// toggles, dialog OK and cancel, return and quit confirmations, final dialogs, social posting
    /// and its results, and a save conflict message.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
        if (!m_isInited)
        {
            return;
        }
        if (m_gp_hud.IsTutorialInProgress())
        {
            return;
        }

        switch (e.m_cmd)
        {
        case GlobalEventIds.EventId_InputLeft:
            {
                m_isGamePaused = true;
                e.Clear();
                break;
            }
        case GlobalEventIds.EventId_InputRight:
            {
                m_isGamePaused = false;
                e.Clear();
                break;
            }
        case GlobalEventIds.EventId_InputUp:
            {
                m_DEBUG_CAN_UPDATE = true;
                e.Clear();
                break;
            }
        case GlobalEventIds.EventId_InputAction:
        case GlobalEventIds.EventId_InputDown:
            {
				e.Clear();
                break;
            }
        case GlobalEventIds.EventId_LevelUpDialogOkPressed:
        case GlobalEventIds.EventId_CancelButton:
        case 2535475076u:
        case GlobalEventIds.EventId_OkButton:
            {
                // A level-up OK consumes the front level waiting to be shared.
                if (e.m_cmd == GlobalEventIds.EventId_LevelUpDialogOkPressed)
                {
                    m_levelsToShare.RemoveElementAt(0);
                }
                // Closing a dialog shows the next queued one; with no dialog counted as open the
                // command becomes a pause request instead.
                if (m_shownDialogsCount > 0)
                {
                    --m_shownDialogsCount;
                    ShowNextQueueDialog();
                }
                else
                {
                    e.m_cmd = GlobalEventIds.EventId_WidgetPause;
                    HandleTunnelCommand(e.m_cmd, null, null, null);
                    return;
                }
                e.Clear();
            }
            break;
        case GlobalEventIds.EventId_CityMapReturnAccepted:
            {
                e.Clear();
                // Update sees this flag and ends the hunt; the refused fight result leads
                // FinishGameWithResult to the return confirmation path.
                m_need_to_break_hunt = true;
				CGameAnalytics.logMissionFailed(App.HuntingInfo().GetAAMissionId(), 40);
                FinishGameWithResult(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT, true);
            }
            break;
        case GlobalEventIds.EventId_QuitAppAccepted:
            {
                e.Clear();
                ICCore.GetInstance().ExitApp();
            }
            break;
        // Acts only once every queued dialog is gone: returns to the map when the hunt must end
        // after level-ups, otherwise opens the result screen with the easy option.
        case EventId_MissionFinalDialogOk:
            e.Clear();
            if (IsDialogQueueEmpty())
            {
                if (m_breakHuntAfterLevelUpDialog)
                {
                    WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_CityMapReturnAccepted, null, null, null);
                    break;
                }
                ShowResultScreen(true);
            }
            break;
        // Post result handlers act only while a wait window is open; they close it and show a
        // message whose button sends the command stored when the post started.
        case GlobalEventIds.EventId_GServeFacebookMessagePostSuccess:
            {
                if (m_pWaitWindow != null)
                {
                    m_pWaitWindow.Close();
                    m_pWaitWindow = null;

                    CTextDialog pSuccessMsg = new CTextDialog();
                    pSuccessMsg.SetTitleText("IDS_FACEBOOK_POST_SUCCESS_TITLE");
                    pSuccessMsg.SetMessageText((XString)ResString("IDS_FACEBOOK_POST_SUCCESS_MESSAGE"), null);
                    pSuccessMsg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
                    pSuccessMsg.SetButtonsCommands(m_commandOnPostSuccess);
                    App.GameLayer().AddModal(pSuccessMsg);
                }
            }
            break;
        case GlobalEventIds.EventId_GServeFacebookMessagePostFail:
            {
                if (m_pWaitWindow != null)
                {
                    m_pWaitWindow.Close();
                    m_pWaitWindow = null;

                    CTextDialog pFailMsg = new CTextDialog();
                    pFailMsg.SetTitleText("IDS_FACEBOOK_POST_FAIL_TITLE");
                    pFailMsg.SetMessageText((XString)ResString("IDS_FACEBOOK_POST_FAIL_MESSAGE"), null);
                    pFailMsg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
                    pFailMsg.SetButtonsCommands(m_commandOnPostFail);
                    App.GameLayer().AddModal(pFailMsg);
                }
            }
            break;
        case GlobalEventIds.EventId_GServeFacebookPostMessage:
            {
                // An authenticated player posts the front waiting level and waits for the result;
                // otherwise code 1 is recorded and a login starts.
                if (CNGS.GetInstance().GetLocalUser().isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK))
                {
                    int level = m_levelsToShare.ElementAt(0);
                    m_levelsToShare.RemoveElementAt(0);
                    PostFacebookMessage(level);
                    m_pWaitWindow = new CWaitWindow();

                    App.GameLayer().AddModal(m_pWaitWindow);
                    m_commandOnPostSuccess = m_commandOnPostFail = EventId_MissionFinalDialogOk;
                }
                else
                {
                    m_postStatus = 1; // post level up
                    App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_Facebook_Only, true);
                }
            }
            break;
        case 1853706759u:
            {
                SendMessageToTarget(true);
                WindowApp.HandleTunnelCommand(555763780u, null, null, null);
            }
            break;
        case 1853706760u:
            {
                SendMessageToTarget(false);
                WindowApp.HandleTunnelCommand(555763780u, null, null, null);
            }
            break;
        // Both commands post about the last hunt's target: to a social friend if one is recorded,
        // to the targetted user if one is set, otherwise a general post. Without authentication
        // the matching post code is recorded and a login starts.
        case 1853706757u:
        case 1853706758u:
            {
                if (CNGS.GetInstance().GetLocalUser().isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK))
                {
                    if (e.m_cmd == 1853706757u)
                    {
                        if (((CStrChar)DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetFBUserId).GetLength() > 0)
                        {
                            PostFacebookMessageRandomFriend(DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetFBUserId);
                        }
                        else if (DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetUserId > 0)
                        {
                            PostFacebookMessageTargettedMission(true);
                            SendMessageToTarget(true);
                        }
                        else
                        {
                            PostFacebookMessage(-1);
                        }
                    }
                    else
                    {
                        if (((CStrChar)DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetFBUserId).GetLength() > 0)
                        {
                            PostFacebookMessageRandomFriend(DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetFBUserId);
                        }
                        else if (DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetUserId > 0)
                        {
                            PostFacebookMessageTargettedMission(false);
                            SendMessageToTarget(false);
                        }
                        else
                        {
                            PostFacebookMessage(-1);
                        }
                    }
                    m_pWaitWindow = new CWaitWindow();
                    App.GameLayer().AddModal(m_pWaitWindow);
                    m_commandOnPostSuccess = m_commandOnPostFail = 555763780u;
                }
                else
                {
                    if (e.m_cmd == 1853706757u)
                    {
                        m_postStatus = 2; // post killed
                    }
                    else
                    {
                        m_postStatus = 3; // post avenged
                    }
                    App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_Facebook_Only, true);
                }
            }
            break;
        // Shows an exit message and sets time speed to 0, which also freezes AmbientSoundsUpdate.
        case 3u:
            {
                CDialogWindow dlg = new CDialogWindow(true);
                dlg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
                dlg.SetMessageText((XString)"Save game data conflict occured. The game will now exit. Please re-launch the game.", null);
                dlg.SetTitleText("Ok");
                dlg.SetButtonsCommands(1113917746u);
                App.GameLayer().AddToFront(dlg);
                App.SetTimeSpeed(0.0f);
            }
            break;
        }
    }

    public virtual void onStartClosing()
    {
        CleanUp();
    }

    /// <summary>
    /// Runs when loading finishes: builds the scene, adds the scripted boss unless the boss waits
    /// for all minions to die, restores ammo, places squads and moves to GET_READY.
    /// </summary>
    private void initHunting()
    {
        CreateScene(false);
        if (!App.HuntingInfo().IsBossSpawnWhenAllDead())
        {
            CreateScriptedBoss();
        }
        App.DGH().GetGamePlayManager().RestoreAmmo();
        PutAllSquadsInPlace();
        ChangeState((int)game_states_type_t.GAMEPLAY_STATE_GET_READY, eStateTransitionType.STATE_CHANGE_GOTO);
    }

    void SaveFiringConditions()
    {
    }
    public void TestInvertRendering(String name)
    {
        Node node = (Node)m_swerveWorld.find(DGHelper.getSwerveID(name));
        node.setRenderingEnable(!node.isRenderingEnabled());
    }
    
    public int GetCurrCamId()
    {
        return m_camera_idx;
    }

    /// <summary>
    /// Reads the camera's world translation from the row-major 4x4 matrix, at elements 3, 7 and 11.
    /// A missing camera gives the zero vector.
    /// </summary>
    public vec3 GetCurrentCameraPos()
    {
        vec3 camPos;
        camPos = new vec3();
        String camId = String.Format("Camera{0}", (m_camera_idx + 1).ToString("00"));
        Camera cam = (Camera)m_swerveWorld.find(SwerveHelper.Id(camId));
        if (!GlobalFunctions.CHECK(null != cam, "Camera wasn't found"))
        {
            return camPos;
        }
        Transform tr = new Transform();
        cam.getTransformTo(m_swerveWorld, tr);
        float[] m = new float[16];
        tr.get(m);

        camPos.x = m[3];
        camPos.y = m[7];
        camPos.z = m[11];
        return camPos;
    }

    public vec3 GetCurrentCameraRight()
    {
        if (!GlobalFunctions.CHECK(m_pCamera != null, ""))
        {
            return new vec3();
        }
        return m_pCamera.GetRightDirection();
    }

    public void onWeaponSwitch()
    {
        if (m_cursor != null)
        {
            m_cursor.onWeaponSwitch();
        }
    }

    /// <summary>
    /// Entering scope records the challenge stat and informs the HUD. Weapons without a scope only
    /// hide the crosshair; scoped weapons enable the zoom slider and switch to the scope cursor
    /// placed at the reticle's aim point.
    /// </summary>
    public void onSwitchToScope()
    {
        DRADARIA_Player.GetInstance().GetChallengeStats().RegisterPlayerEnterScope();
        m_gp_hud.OnScopeSwitched();
        if (!App.DGH().GetGamePlayManager().GetActiveWeapon().isScopeAttached())
        {
            if (m_bIsWeaponVisible)
            {
                m_cursor.ShowCross(false);
            }
            return;
        }
        m_gp_hud.SetZoomSliderEnable(true);

        m_scope.setPosition((float)m_reticul.GetAimX(), (float)m_reticul.GetAimY(), true);
        setCursorScope();
    }

    public void onSwitchFromScope()
    {
        m_cursor.ShowCross(true);
        m_gp_hud.OnScopeSwitched();
    }
    public void ResetInScopeRoutine()
    {
        m_reloading = false;
        m_needToRestoreScopeMode = false;
    }

    public void hideAnimalsForCurrentCamera()
    {
    }

    public void checkCharge()
    {
    }

    /// <summary>
    /// Enters a charge overlay stage and resets its clock. Fade in blocks shooting and interpolates
    /// 0 to 255 over 100 ms; fade out interpolates over 1300 ms.
    /// </summary>
    void setChargeState(eChargeState chargeState)
    {
        m_chargeState = chargeState;
        switch (m_chargeState)
        {
            case eChargeState.CHARGE_STATE_FADE_IN:
                {
                    m_chargeStateTime = 0;
                    m_disable_shooting = true;
                    m_chargeFader.SetInterval(0, 255);
                    m_chargeFader.Init(Interpolation.Type.LINEAR, 0, 100, 0, 0, 0, true);
                    break;
                }
            case eChargeState.CHARGE_STATE_WAIT:
                {
                    m_chargeStateTime = 0;
                    break;
                }
            case eChargeState.CHARGE_STATE_FADE_OUT:
                {
                    m_chargeStateTime = 0;
                    m_chargeFader.SetInterval(0, 255);
                    m_chargeFader.Init(Interpolation.Type.LINEAR, 0, (float)CHARGE_FADE_OUT_TIME_MS, 0, 0, 0, true);
                    break;
                }
            default:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// Advances the charge stage: fade in moves to wait when its interpolation ends, and wait moves
    /// to fade out after 800 ms. The clock is advanced after the checks.
    /// </summary>
    void updateChargeState(uint timeElapsedMS)
    {
        switch (m_chargeState)
        {
            case eChargeState.CHARGE_STATE_FADE_IN:
                {
                    if (m_chargeFader.IsFinishedForTime((float)m_chargeStateTime))
                    {
                        setChargeState(eChargeState.CHARGE_STATE_WAIT);
                    }
                    break;
                }
            case eChargeState.CHARGE_STATE_WAIT:
                {
                    if (m_chargeStateTime >= CHARGE_FADE_SLEEP_TIME_MS)
                    {
                        setChargeState(eChargeState.CHARGE_STATE_FADE_OUT);
                    }
                    break;
                }
            case eChargeState.CHARGE_STATE_FADE_OUT:
            default:
                {
                    break;
                }
        }
        m_chargeStateTime += timeElapsedMS;
    }

    /// <summary>
    /// Fills the screen with red at a brightness that rises during fade in, holds 255 during wait,
    /// and falls as 255 minus the interpolated value during fade out.
    /// </summary>
    void paintChargeState()
    {
        int channelBrightness = 0;
        switch (m_chargeState)
        {
            case eChargeState.CHARGE_STATE_FADE_IN:
                {
                    channelBrightness = (int)m_chargeFader.Value((float)m_chargeStateTime);
                    break;
                }
            case eChargeState.CHARGE_STATE_WAIT:
                {
                    channelBrightness = 255;
                    break;
                }
            case eChargeState.CHARGE_STATE_FADE_OUT:
                {
                    channelBrightness = 255 - (int)m_chargeFader.Value((float)m_chargeStateTime);
                    break;
                }
        }
        CDrawUtil.FillRect(0, 0, WindowApp.Width(), WindowApp.Height(), new Color_A8R8G8B8(channelBrightness, 200, 0, 0).color);
    }

    /// <summary>
    /// Recursively turns off picking on every sprite under the group, so shots and tagging pass
    /// through sprites.
    /// </summary>
    void disableSpritePicking(Group g)
    {
        if (null == g)
        {
            return;
        }
        for (int i = 0; i < g.getChildCount(); ++i)
        {
            Sprite3D sprite = g.getChild(i) as Sprite3D;
            if (null != sprite)
            {
                sprite.setPickingEnable(false);
            }
            else
            {
                disableSpritePicking(g.getChild(i) as Group);
            }
        }
    }

    /**
     * this is a recursive funciton, which will set the given fog to all
     * the children of the given group of 3D object.
     *
     * @param group, parent group of the 3D object
     * @param fog, fog value for all 3D group children
     */
    void SetChildsFog(Group group, Fog fog)
    {
        // Nodes that are neither groups nor meshes are skipped; a null group does nothing.
        if (null != group)
        {
            for (int i = 0; i < group.getChildCount(); ++i)
            {
                Group subGroup = group.getChild(i) as Group;
                if (null != subGroup)
                {
                    SetChildsFog(subGroup, fog);
                }
                else
                {
                    Mesh mesh = group.getChild(i) as Mesh;
                    if (null != mesh)
                    {
                        ApplyFog(mesh, fog);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets the fog on every appearance of the mesh; submeshes without an appearance are skipped.
    /// </summary>
    void ApplyFog(Mesh mesh, Fog fog)
    {
        for (int i = 0; i < mesh.getSubmeshCount(); ++i)
        {
            Appearance appearance = mesh.getAppearance(i);
            if (null != appearance)
            {
                appearance.setFog(fog);
            }
        }
    }

    /// <summary>
    /// Sends a message to the friend whose client ID matches the last hunt's target user, marked as
    /// killer or not. The message expiry is 7*24*60*60 = 604800 seconds, one week.
    /// </summary>
    private void SendMessageToTarget(bool isKiller)
    {
        CNGSRemoteUserList pFriends = CNGS.GetInstance().GetLocalUser().getFriendList();
        for (int index = 0; index < pFriends.size(); ++index)
        {
            CNGSRemoteUser pFriend = pFriends.getElementAt(index);
            if (pFriend.GetClientID() == DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetUserId)
            {
                if (isKiller)
                {
                    XString pushMsg = XString.Format("tk:%d", ICStdUtil.GetTimeSeconds().ToString()); 
                    CObjectMapString message = new CObjectMapString(pushMsg.ToChar());
                    pFriend.SendMessage(message, 7 * 24 * 60 * 60, 1001L, false, null);
                }
                else
                {
                    XString pushMsg = XString.Format("rk:%d", ICStdUtil.GetTimeSeconds().ToString());
                    CObjectMapString message = new CObjectMapString(pushMsg.ToChar());
                    pFriend.SendMessage(message, 7 * 24 * 60 * 60, 1004L, false, null);
                }
            }
        }
    }
}
