/*
 * Runs the scrollable city-map screen. It draws a tiled map with clickable items (bar, shop,
 * safehouse, informants, haunts with their cameras, and menu icons), scrolls it by drag, fling,
 * spring-back and glide-to-item, and turns item taps into dialog chains that end in a hunt. The
 * constructor reads the map size and registers resource managers. Init then creates the items in a
 * fixed order, restores their saved state, handles the result of the previous hunt and opens at
 * most one post-hunt shop. Each frame, Update clamps and advances the scroll, updates items, shows
 * idle popups while nothing else is pending, and saves when flagged. Dialogs report back through
 * OnCommand, which routes OK, cancel and extra-button commands to handlers that branch on m_state;
 * a hunt starts only after the energy, weapon and ammo checks pass.
 */
using System;
using System.Collections.Generic;
using com.zenmetor.shared;

public class DRADARIA_GPSMap : CBaseScreen,
	CGPSHauntListener,
	CGPSCameraListener,
	IGPSMissionInformantListener,
	CGPSShopListener,
	CGPSNetworkListener,
	CGPSInstantInformantListener,
	CGPSBarListener,
	CGPSZombiesPromoListener,
	CGPSCGPSCooperationListener,
	CGPSCGPSLeaderboardsListener,
	CGPSCGPSAchievementsListener
{
	/// <summary>
	/// An opaque mid-grey: alpha 255 and each colour channel 102, packed into one A8R8G8B8 value.
	/// </summary>
	public static uint FILL_COLOR = new Color_A8R8G8B8(255, 102, 102, 102).color;

	/// <summary>
	/// The top scroll limit and the map's starting y. UpdateScroll springs the map back once m_y is
	/// greater than this value, and the constructor starts m_y at it.
	/// </summary>
	public static SScreenAdaptingConstant MENU_TITLE_Y = new SScreenAdaptingConstant(0, 0, -1);

	private CRandEventGen m_scanRandEventGenDefault = new CRandEventGen();
	private CRandEventGen m_scanRandEventGenMissionSeek = new CRandEventGen();

	private int TUTORIAL_MISSION_ID = 1;


	/// <summary>
	/// Holds the what's-new, rocket-launcher intro, new-challenges, gift and challenge-news
	/// dialogs; each caller adds its window and then calls Start. It is null until the constructor
	/// creates it and adds it as a child, so none of those callers may run before construction
	/// finishes.
	/// </summary>
	private CWindowQueue m_pWindowQueue;

	/// <summary>
	/// Saved as 1 or 0 under "show_featured_install". Load falls back to on when the key is
	/// missing.
	/// </summary>
	private bool m_showFeaturedInstall;

	/// <summary>
	/// Counted up by OnEnterBackground and by the first Load in a process, and saved under
	/// "FI_minimizes_count".
	/// </summary>
	private int m_appResumesCount;

	/// <summary>
	/// The challenge day for which the new-challenges dialog was last queued. -1 means it has never
	/// been queued, so any real day differs from it and triggers the dialog once.
	/// </summary>
	private int m_currentChallengeDay;

	/// <summary>
	/// Created only in Init when the tutorial is not auto-starting a mission, so it stays null on
	/// that path.
	/// </summary>
	private DRADARIA_GPSHud	m_pGPSHud;

	/// <summary>
	/// The full map size in pixels, read from the map description. It sets the scroll bounds, the
	/// attraction clamp and the map limits used when placing sub-contracts.
	/// </summary>
	private int	m_width;
	private int	m_height;

	/// <summary>
	/// The tile grid size. Paint walks it row by row, and GetTilesCount multiplies the two.
	/// </summary>
	private int	m_tileCountX;
	private int	m_tileCountY;

	/// <summary>
	/// Tile surfaces in row-major order as AddMapPatch receives them. Dispose frees them.
	/// </summary>
	private CVector<ICRenderSurface> m_gpsTiles = new CVector<ICRenderSurface>();

	/// <summary>
	/// The drawn map origin in screen pixels, always even after Update rounds it. Items paint
	/// relative to it, and touch points are turned into map coordinates by subtracting it.
	/// </summary>
	private int	m_x;
	private int	m_y;

	/// <summary>
	/// The map origin saved at the moment of the press. Both the drag threshold and the tap test
	/// compare the current origin against it.
	/// </summary>
	private int	m_onClickX;
	private int	m_onClickY;

	private int	m_time;

	/// <summary>
	/// Story dialogs waiting to be shown. The back element is the one on screen, and it is removed
	/// only when its OK or cancel command arrives.
	/// </summary>
	private List<CDialogWindow> m_dialogsQueue = new List<CDialogWindow>();

	/// <summary>
	/// Persisted, and on by default. Update clears it and shows the intro once the player is out of
	/// the tutorial.
	/// </summary>
	private bool m_needToShowRocketLauncherIntro;

	/// <summary>
	/// True from a press until its release. While it is set, Update samples the finger speed
	/// instead of running UpdateScroll.
	/// </summary>
	private bool m_pointerEventHandled;

	private int	m_distX;
	private int	m_distY;

	private bool m_scanStarted;

	/// <summary>
	/// The fling velocity in px/ms. It is sampled while a finger is down and decays in
	/// SCROLL_INERTIA.
	/// </summary>
	private vec2 m_inertiaSpeed = new vec2();
	/// <summary>
	/// The per-axis glide speed in px/s for SCROLL_ATTRACTION. An axis is zeroed once it is within
	/// 4 px of m_target.
	/// </summary>
	private vec2 m_speed = new vec2();
	/// <summary>
	/// The map origin an attraction glide heads for, already clamped so that no map edge shows.
	/// </summary>
	private vec2 m_target = new vec2();

	/// <summary>
	/// The unrounded map origin. Drags, glides, flings and spring-back all write here, and Update
	/// derives m_x/m_y from it.
	/// </summary>
	private vec2 m_mapPos = new vec2();
	/// <summary>
	/// The previous frame's unrounded origin. The fling speed is measured from it.
	/// </summary>
	private vec2 m_lastMapPos = new vec2();

	/// <summary>
	/// The scroll modes run by UpdateScroll. NONE only applies spring-back, ATTRACTION glides to
	/// m_target, and INERTIA lets a fling decay; spring-back applies in all three.
	/// </summary>
	private enum EScrollState
	{
		SCROLL_NONE,
		SCROLL_ATTRACTION,
		SCROLL_INERTIA
	}
	private EScrollState m_scrollState;

	private int m_curInformantReliability;

	/// <summary>
	/// The current EMapState stored as an int. The OK, cancel and buy handlers branch on it, and
	/// Update only runs idle popups while it is STATE_NONE.
	/// </summary>
	private int m_state;
	private bool m_active;
	/// <summary>
	/// Milliseconds the map has spent focused in STATE_NONE. It resets to 0 on any frame that is
	/// not.
	/// </summary>
	private uint m_timeActive;
	/// <summary>
	/// Milliseconds gathered toward the next five-day bonus teaser attempt. It restarts at 0 after
	/// each attempt.
	/// </summary>
	private int m_fiveDayBonusTeaserDelay;
	private bool m_ammoWarningWasShown;
	/// <summary>
	/// Set when the player presses OK on an ammo warning. It lets the next OnCameraSelected skip
	/// the ammo check that one time.
	/// </summary>
	private bool m_ammoWarningIgnored;
	/// <summary>
	/// The camera the current dialog chain is about. OK in STATE_BEFORE_HUNT_DIALOG starts the hunt
	/// on it, and the before-hunt fill reads its haunt name.
	/// </summary>
	private CGPSHauntCamera m_selectedCamera;
	/// <summary>
	/// The informant the buy and "still searching" dialogs act on when their buttons come back.
	/// </summary>
	private CGPSInstantInformant m_selectedInstantInformant;
	/// <summary>
	/// The targeting informant waiting for a friend to be picked. The picker result hands the
	/// mission to m_selectedCamera with this informant.
	/// </summary>
	private CGPSInstantInformant m_pLastInstantInformant;
	private CGPSBounty m_ambushItem;
	/// <summary>
	/// Draws scan effects over the items at the map origin. It is created in the constructor and
	/// dropped in Dispose.
	/// </summary>
	private DRADARIA_GPSScan m_pGPSScan;
	private bool m_rateMeShowed;
	/// <summary>
	/// False from a press until the first move, so each press adds at most one map drag to the
	/// stats.
	/// </summary>
	private bool m_dragCounted;
	/// <summary>
	/// The item shown pressed since the touch went down. It is released once the drag passes the
	/// threshold or the finger lifts.
	/// </summary>
	private CGPSItem m_pressedItem;
	/// <summary>
	/// The friend-gated mission chosen in ShowBeforeFriendsGatedMission, held until OK starts it
	/// and then cleared.
	/// </summary>
	private CFriendGatedMission m_lastFriendGatedMission;
	private DRADARIA_PersonType m_lastBossType;
	/// <summary>
	/// Guards Init against running twice on the same instance. Dispose clears it.
	/// </summary>
	private bool m_initialized;

	private string GPS_MAP_STORE_NAME = "GPS_MAP";
	private string GPS_MAP_ITEMS_RECORD = "ITEMS";

	/// <summary>
	/// Setting the current state again is a no-op. Update calls this with SCROLL_NONE every frame
	/// while a finger is down, and re-seeding m_mapPos then would throw away the drag.
	/// </summary>
	private void SetScrollState(EScrollState state)
	{
		if (m_scrollState == state) { return; }
		
		m_scrollState = state;
		// On any state change, the float position is re-seeded from the rounded screen position,
		// so each mode starts from what is drawn.
		m_mapPos.x = m_x;
		m_mapPos.y = m_y;
	}

	/// <summary>
	/// Advances m_mapPos by one frame. Overshoot is measured from the rounded origin, the active
	/// mode moves the position, and then spring-back pulls it inside the edges. Update rounds the
	/// result into m_x/m_y afterwards, so the overshoot always lags by one frame.
	/// </summary>
	private void UpdateScroll()
	{
		int deltaTimeMs = WindowApp.DeltaTimeMS();

		vec2 backOff = new vec2();

		// backOff is the signed overshoot past a screen edge. Example: with m_x = 30 it is -30,
		// and with a 960 px map on an 800 px screen at m_x = -200 it is +40.
		if (m_x > 0)
		{
			backOff.x = -m_x;
		}
		else if (m_x + m_width < WindowApp.Width())
		{
			backOff.x = WindowApp.Width() - (m_x + m_width);
		}

		// The top limit is MENU_TITLE_Y, not 0, so the map may rest below the title area. Past
		// either edge, backOff is the distance needed to return.
		if (m_y > (int)MENU_TITLE_Y)
		{
			backOff.y = -m_y;
		}
		else if (m_y + m_height < WindowApp.Height())
		{
			backOff.y = WindowApp.Height() - (m_height + m_y);
		}

		// The attraction glide moves each axis at a fixed speed toward m_target and never passes
		// it.
		if (m_scrollState == EScrollState.SCROLL_ATTRACTION)
		{
			// The remaining distance is taken from the unrounded position, so the capped step
			// lands exactly on the target.
			float dx = m_target.x - m_mapPos.x;
			float dy = m_target.y - m_mapPos.y;

			// m_speed is in px per second, so the shift this frame is speed × ms / 1000. It is
			// capped below at the remaining distance so the map never passes the target.
			float shiftX = MathLib.Sign(dx) * m_speed.x * deltaTimeMs / 1000;
			float shiftY = MathLib.Sign(dy) * m_speed.y * deltaTimeMs / 1000;

			if (MathLib.Abs(shiftX) > MathLib.Abs(dx))
			{
				shiftX = dx;
			}

			if (MathLib.Abs(shiftY) > MathLib.Abs(dy))
			{
				shiftY = dy;
			}

			m_mapPos.x += shiftX;
			m_mapPos.y += shiftY;

			// The axis stops within 4 px of the target, measured against the rounded m_x/m_y. The
			// state only returns to none once both axes have stopped.
			if (MathLib.Abs(m_target.x - m_x) < 4)
			{
				m_speed.x = 0;
			}
			if (MathLib.Abs(m_target.y - m_y) < 4)
			{
				m_speed.y = 0;
			}
			// Len is zero only when both axes have been zeroed by the 4 px tests above.
			if (m_speed.Len() == 0)
			{
				SetScrollState(EScrollState.SCROLL_NONE);
			}
		}
		else if (m_scrollState == EScrollState.SCROLL_INERTIA)
		{
			// This is friction per ms, scaled to the screen. Example at scale 1 and 16 ms:
			// 0.8/1000 × 17 = 0.0136 px/ms lost per frame while inside the bounds.
			float shiftOffStateK = 0.8f / 1000 * App.Scale();
			// The divisor grows with screen scale, so at scale 2 it is 4000 and 100 px of
			// overshoot gives 3.5× friction instead of 6×.
			float dumpOutOfRangeK = 2.0f * 1000 * App.Scale();
			
			// The +1 keeps movement and friction non-zero on a frame with a 0 ms delta.
			m_mapPos.x += m_inertiaSpeed.x * (deltaTimeMs + 1);
			m_mapPos.y += m_inertiaSpeed.y * (deltaTimeMs + 1);

			vec2 inertiaDelta = new vec2();
			// Friction grows with the square of the overshoot: an extra backOff² / 2000 in
			// proportion. At 100 px past the edge it is 6× stronger, so a fling beyond the edge
			// stops quickly.
			inertiaDelta.x = MathLib.Sign(m_inertiaSpeed.x) * shiftOffStateK * (deltaTimeMs + 1) * ((dumpOutOfRangeK + backOff.x * backOff.x) / dumpOutOfRangeK);
			// When friction would flip the sign, that axis is set to zero instead, so inertia
			// never reverses.
			if (MathLib.Abs(inertiaDelta.x) > MathLib.Abs(m_inertiaSpeed.x))
			{
				m_inertiaSpeed.x = 0;
			}
			else
			{
				m_inertiaSpeed.x -= inertiaDelta.x;
			}

			// The y axis uses the same friction rule as x, with its own overshoot.
			inertiaDelta.y = MathLib.Sign(m_inertiaSpeed.y) * shiftOffStateK * (deltaTimeMs + 1) * ((dumpOutOfRangeK + backOff.y * backOff.y) / dumpOutOfRangeK);
			if (MathLib.Abs(inertiaDelta.y) > MathLib.Abs(m_inertiaSpeed.y))
			{
				m_inertiaSpeed.y = 0;
			}
			else
			{
				m_inertiaSpeed.y -= inertiaDelta.y;
			}

			// Below 0.01 px/ms the fling is treated as finished. Both axes are zeroed so a later
			// inertia state starts from rest.
			if (m_inertiaSpeed.Len() < 0.01)
			{
				m_inertiaSpeed.Set(0, 0);
				SetScrollState(EScrollState.SCROLL_NONE);
			}
		}

		// Spring-back runs after the mode step, so a glide or fling that ends past an edge is
		// still pulled back the same frame.
		if (backOff.Len() > 0.0f)
		{
			vec2 backOffDelta = new vec2();
			// The spring-back runs at 0.5 px/ms in every scroll state, capped at the overshoot.
			// Example: 30 px past the edge at 16 ms moves 8 px this frame.
			backOffDelta.x = 0.5f * deltaTimeMs * MathLib.Sign(backOff.x);
			if (MathLib.Abs(backOffDelta.x) > MathLib.Abs(backOff.x))
			{
				backOffDelta.x = backOff.x;
			}

			backOffDelta.y = 0.5f * deltaTimeMs * MathLib.Sign(backOff.y);
			if (MathLib.Abs(backOffDelta.y) > MathLib.Abs(backOff.y))
			{
				backOffDelta.y = backOff.y;
			}

			m_mapPos = m_mapPos.Add(backOffDelta);
		}
	}

	/// <summary>
	/// Update calls this first each frame, so a drag that went past the limit since the last frame
	/// is cut back before scrolling or the fling sample use it. The softer spring-back in
	/// UpdateScroll then returns the map fully inside.
	/// </summary>
	private void CheckMapPosBounds()
	{
		// This is a hard limit applied before scrolling: the map always covers at least 40% of the
		// screen on each axis. Example: on an 800 px width, the left edge may go no further right
		// than 480.
		if (m_mapPos.x > WindowApp.Width() * 0.6f)
		{
			m_mapPos.x = WindowApp.Width() * 0.6f;
		}
		if (m_mapPos.x + m_width < WindowApp.Width() * 0.4f)
		{
			m_mapPos.x = WindowApp.Width() * 0.4f - m_width;
		}
		// The vertical limits mirror the horizontal ones. Example: on a 480 px height the top edge
		// may sit no lower than 288 and the bottom edge no higher than 192.
		if (m_mapPos.y > WindowApp.Height() * 0.6f)
		{
			m_mapPos.y = WindowApp.Height() * 0.6f;
		}
		if (m_mapPos.y + m_height < WindowApp.Height() * 0.4f)
		{
			m_mapPos.y = WindowApp.Height() * 0.4f - m_height;
		}
	}

	private void CreateZombiesPromoIcon()
	{
	}

	/// <summary>
	/// Icon positions are in map coordinates, since items paint offset by the map origin. This icon
	/// goes only into m_items, so it is drawn, hit-tested and saved but never pulls the map toward
	/// itself.
	/// </summary>
	private void CreateAchievementsIcon()
	{
		CGPSAchievements achievements = new CGPSAchievements();
		achievements.SetPos(50, 30);
		achievements.SetListener(this);
		m_items.AddElement(achievements);
	}

	/// <summary>
	/// The same as the achievements icon: a fixed map position, this screen as listener, and
	/// m_items only.
	/// </summary>
	private void CreateLeaderboardsIcon()
	{
		CGPSLeaderboards icon = new CGPSLeaderboards();
		icon.SetPos(50, 300);
		icon.SetListener(this);
		m_items.AddElement(icon);
	}
	/// <summary>
	/// A fixed-position icon in m_items only. Its selection callback opens the friends window on
	/// the cooperation tab.
	/// </summary>
	private void CreateCooperationIcon()
	{
		CGPSCooperation cooperation = new CGPSCooperation();
		cooperation.SetPos(290, 270);
		cooperation.SetListener(this);
		m_items.AddElement(cooperation);
	}
	private void CreateBar()
	{
		// The bar item. Selecting it asks for the friends window on the guild tab, once the
		// network and login checks pass.
		CGPSBar pBar = new CGPSBar();
		pBar.SetPos(280, 130);
		pBar.SetListener(this);
		m_items.AddElement(pBar);
	}

	/// <summary>
	/// Builds one haunt per "haunt" entry of the haunt config. Each haunt goes into three lists:
	/// drawn and saved, looked up by name or id, and able to pull the map. Its cameras are not put
	/// in m_items; they are reached through the haunt for lookups, random selection and
	/// sub-contract placement, and are only made attractable here.
	/// </summary>
	private void CreateHaunts()
	{
		XDictionary dict = DataLoader.Instance.LoadDictFromTextFile(HAUNT_CONFIG, "hauntlist");
		int hauntsCount = dict.ItemCount("haunt");
		for (int hauntListIndex = 0; hauntListIndex < hauntsCount; ++hauntListIndex)
		{
			XDictionary curHauntItem = dict.GetListItem("haunt", hauntListIndex);
			CGPSHaunt pHaunt = new CGPSHaunt(curHauntItem);
			pHaunt.SetHauntListener(this);
			m_items.AddElement(pHaunt);
			m_haunts.AddElement(pHaunt);
			m_attractableItems.AddElement(pHaunt);
			CVector<CGPSHauntCamera> cameras = pHaunt.GetCameras();
			for (int cameraItemInd = 0; cameraItemInd < cameras.Size(); ++cameraItemInd)
			{
				cameras.ElementAt(cameraItemInd).SetCameraListener(this);
				m_attractableItems.AddElement(cameras.ElementAt(cameraItemInd));
			}
		}
	}

	/// <summary>
	/// Shared loader for story-line informants. The ref vector must already exist, and the ASSERTs
	/// only flag a null one. Every informant is also added to m_items and m_attractableItems, so
	/// informants from all story lines are drawn, saved and able to pull the map.
	/// </summary>
	private void CreateInformantsImpl(ref CVector<CGPSMissionInformant> pInformantVec, string pFilename)
	{
		GlobalFunctions.ASSERT(pInformantVec != null, "TStoryInformantVec pointer must be valid");
		GlobalFunctions.ASSERT(pFilename != null, "Filename string must be valid");

		XDictionary dict = DataLoader.Instance.LoadDictFromTextFile(pFilename, "informantlist");
		int inCount = dict.ItemCount("informant");
		for (int i = 0; i < inCount; ++i)
		{
			XDictionary curIn = dict.GetListItem("informant", i);
			CGPSMissionInformant pInformant = new CGPSMissionInformant(curIn);
			pInformant.SetListener(this);
			m_items.AddElement(pInformant);
			pInformantVec.AddElement(pInformant);
			m_attractableItems.AddElement(pInformant);
		}
	}

	private void CreateMainStoryLineInformants()
	{
		CreateInformantsImpl(ref m_missionInformants, "res/common/configs/informants.xml");
		GlobalFunctions.ASSERT(m_missionInformants.Size() > 0, "Can't find any main story line informant");
	}

	private void CreateAlternativeStoryLineInformants()
	{
		for (int i = 0; i < (int)EAlternativeStoryLine.ALTERNATIVE_STORY_COUNT; ++i)
		{
			// The array field starts with null slots, so each story line's vector is created here
			// before CreateInformantsImpl adds to it. ALTERNATIVE_STORY_COUNT is the count
			// sentinel, not a story line.
			m_alternatinveInformants[i] = new CVector<CGPSMissionInformant>();
		}
		CreateInformantsImpl(ref m_alternatinveInformants[(int)EAlternativeStoryLine.ALTERNATIVE_STORY_BRIDGE], "res/common/configs/informants_bridge.xml");
		CreateInformantsImpl(ref m_alternatinveInformants[(int)EAlternativeStoryLine.ALTERNATIVE_STORY_CLUB], "res/common/configs/informants_club.xml");
		GlobalFunctions.ASSERT(m_alternatinveInformants[(int)EAlternativeStoryLine.ALTERNATIVE_STORY_BRIDGE].Size() > 0, "Can't find bridge alternative story line informant");
		GlobalFunctions.ASSERT(m_alternatinveInformants[(int)EAlternativeStoryLine.ALTERNATIVE_STORY_CLUB].Size() > 0, "Can't find club alternative story line informant");
	}

	/// <summary>
	/// The main line is created before the alternatives. That order fixes where their entries sit
	/// in m_items, which Save and Load walk.
	/// </summary>
	private void CreateInformants()
	{
		CreateMainStoryLineInformants();
		CreateAlternativeStoryLineInformants();
	}
	private void CreateShop()
	{
		CGPSShop pShop = new CGPSShop();
		pShop.SetPos(220, 130);
		pShop.SetListener(this);
		m_items.AddElement(pShop);
	}

	private void CreateNetwork()
	{
		// During the tutorial, the safehouse item is only created once the tutorial has made home
		// visible.
		if (App.TutorialManager().IsPlayerInTutorial() && !App.TutorialManager().IsHomeVisible())
		{
			return;
		}

		// When this item is skipped, the safehouse stays out of m_items for the whole life of this
		// screen. Init runs once per instance, so it only appears after the screen is rebuilt.
		CGPSNetwork pNetwork = new CGPSNetwork();
		pNetwork.SetPos(260, 200);
		pNetwork.SetListener(this);
		m_items.AddElement(pNetwork);
	}

	private void CreateInstantInformants()
	{
		XDictionary dict = DataLoader.Instance.LoadDictFromTextFile("res/common/configs/instant_informant.xml", "instant_informant_list");
		int inCount = dict.ItemCount("instant_informant");
		for (int i = 0; i < inCount; ++i)
		{
			XDictionary curIn = dict.GetListItem("instant_informant", i);
			CGPSInstantInformant pInformant = new CGPSInstantInformant(curIn);
			pInformant.SetListener(this);
			m_items.AddElement(pInformant);
			m_instantInformants.AddElement(pInformant);
			m_attractableItems.AddElement(pInformant);
			// If several entries have the targeting type, the last one in the file becomes
			// m_pTargettingInformant. StartTargettingMission calls through it, so the config is
			// expected to hold at least one.
			if (CGPSInstantInformant.EType.TYPE_TARGETTING == pInformant.GetType())
			{
				m_pTargettingInformant = pInformant;
			}
		}
	}

	private void StartTutorialMission()
	{
		DRADARIA_Player.GetInstance().SetPlayerStartParams();

		int tutorialMissionCameraId = CTutorialManager.TUTORIAL_MISSION_1_CAMERA_ID;
		CGPSHauntCamera camera = GetCameraById(tutorialMissionCameraId);
		// The tutorial mission is placed only on a camera with no hunting item, and with no
		// informant attached. A camera that already carries an item keeps it and is hunted as is.
		if (!camera.HasHuntingItem())
		{
			camera.SetMissionOnCamera(CTutorialManager.TUTORIAL_MISSION_1_MISSION_ID, null);
		}
		// StartHunt raises the parent interrupt. The Save after it writes the freshly placed
		// tutorial mission and the updated player state.
		StartHunt(camera);

		Save();
	}

	private void StartTestLocation(XString locationName)
	{
	}

	/// <summary>
	/// A linear search that returns the first haunt whose name equals the given one, or null.
	/// Callers use the result straight away for the [LocationName] text.
	/// </summary>
	private CGPSHaunt GetHauntByName(XString name)
	{
		for (int hauntIndex = 0; hauntIndex < m_haunts.Size(); ++hauntIndex)
		{
			CGPSHaunt pHaunt = m_haunts.ElementAt(hauntIndex);
			if (pHaunt.GetName().Equals(name))
			{
				return pHaunt;
			}
		}
		return null;
	}

	/// <summary>
	/// Only the map size and tile counts come from the description file. The tile surfaces arrive
	/// later, one by one, through AddMapPatch.
	/// </summary>
	private void LoadTiles()
	{
		m_width = m_height = 0;

		XString mapDescriptionFilename = App.RM().getFilename("GPS_MAP_DESCRIPTION");
		XDictionary dictAll = new XDictionary();
		XDictionary dictMaps = DataLoader.Instance.LoadDictFromTextFile(mapDescriptionFilename, "maps");
		GlobalFunctions.ASSERT(dictMaps != null, "Can't find <maps> element");
		XDictionary dictMap = dictMaps.Dict("map");
		GlobalFunctions.ASSERT(dictMap != null, "Can't find <map> element");
		m_width = dictMap.Int("width");
		m_height = dictMap.Int("height");
		m_tileCountX = dictMap.Int("tiles_count_x");
		m_tileCountY = dictMap.Int("tiles_count_y");
	}

	private void OnItemSelected(int id)
	{
	       
	}

	private void MakeDailyUpdate()
	{
	}

	/// <summary>
	/// Maps ids 0–4 to fixed location names. Any other id, negative ones included, falls back to
	/// OldTown, so id 7 gives the same location as id 2.
	/// </summary>
	private CLocation LocationIdToLocation(int locationId)
	{
		CLocation pLocation = null;
		int id = locationId;
		switch (id)
		{
			case 0:
				pLocation = App.LocationManager().GetLocation("DownTown1");
				break;
			case 1:
				pLocation = App.LocationManager().GetLocation("DownTown2");
				break;
			case 2:
				pLocation = App.LocationManager().GetLocation("OldTown");
				break;
			case 3:
				pLocation = App.LocationManager().GetLocation("Docks1");
				break;
			case 4:
				pLocation = App.LocationManager().GetLocation("Docks2");
				break;
			default:
				pLocation = App.LocationManager().GetLocation("OldTown");
				break;
		}
		return pLocation;

	}

	/// <summary>
	/// The location is resolved through LocationIdToLocation, so unknown ids also give the OldTown
	/// name.
	/// </summary>
	private XString GetLocationNameByID(int locationId)
	{
		CLocation pLocation = LocationIdToLocation(locationId);
		GlobalFunctions.ASSERT(pLocation != null, "Invalid Location pointer");
		return pLocation.GetName();
	}

	/// <summary>
	/// Returns null when the location manager has no location for the mapped name.
	/// </summary>
	private string LocationIdToAmbientResId(int locationId)
	{
		string ambRes = null;
		CLocation pLocation = LocationIdToLocation(locationId);
		if (pLocation != null)
		{
			ambRes = pLocation.GetAmbientId();
		}

		return ambRes;
	}

	/// <summary>
	/// True when any instant informant unlocks at exactly the next level. Example: at level 4 an
	/// informant with unlock level 5 gives true, and one at 6 does not.
	/// </summary>
	private bool WillInformantUnlockOnLevelUp()
	{
		int currentLvl = DRADARIA_Player.GetInstance().GetLvl();
		for (int inIndex = 0; inIndex < m_instantInformants.Size(); ++inIndex )
		{
			if (m_instantInformants[inIndex].GetUnlockLevel() == currentLvl + 1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Builds the hunt description for a camera, applies its costs and analytics, then hands
	/// control away by raising the parent interrupt. pLocation overrides the camera's location, and
	/// isScriptEnabled = false leaves the script unset.
	/// </summary>
	private void StartHunt(CGPSHauntCamera camera,CLocation pLocation = null, bool isScriptEnabled = true)
	{
		bool isAmbush = false;
		CGPSHuntingItem huntingItem = camera.GetGPSHuntingItem();
		// Rewards come from this item, while weapon, rules and punishments come from huntingItem.
		// The two differ only when a temporary mission or an ambush replaces one of them.
		CGPSHuntingItem pRewardItem = huntingItem;
		CHuntingInfo.SAssignedData huntingData = new CHuntingInfo.SAssignedData();

		// A camera with a temporary mission takes its rewards from the temporary item and never
		// rolls an ambush.
		if (camera.HasTempMission())
		{
			if (camera.GetTemporaryHuntingItem() != null)
			{
				pRewardItem = camera.GetTemporaryHuntingItem();
			}
		}
		else if (huntingItem == null || !huntingItem.IsWeaponGated())
		{
			// The ambush roll only runs on cameras without a temporary mission whose item is
			// missing or not weapon-gated.
			int lvlLimitationForAmbushes = App.DGH().GetGameConfig().GetIntegerValueByToken("LEVEL_FROM_AMBUSHES_CAN_APPEAR", true);
			if (DRADARIA_Player.GetInstance().GetLvl() >= lvlLimitationForAmbushes && camera.GetGPSHuntingItem().GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_BOUNTY)
			{

				float ambientAppearProb = App.DGH().GetGameConfig().GetFloatValueByToken("AMBUSH_APPEAR_PROB", true);
				// The configured probability is a fraction turned into a percent. Example: 0.15
				// becomes a 15% chance, and it only applies to bounties at or above the configured
				// level.
				if (DRADARIA_Math.GetProbabiliyOutcome((int)(ambientAppearProb * 100)))
				{

					isAmbush = true;
					// The ambush is a new bounty of a random ambush type on this camera. Its start
					// text has [LocationName] replaced by the haunt's screen name.
					CGPSBounty tpAmbushItem = new CGPSBounty(camera, App.BountyManager().GetRandomAmbushTypeId(), null);
					XString ambushStartText = tpAmbushItem.GetBountyMessage();
					huntingData.ambushStartText = ambushStartText.Replace("[LocationName]", GetHauntByName(camera.GetHauntName()).GetScreenName());
					// The ambush replaces the camera's item for this hunt only. Rewards still come
					// from pRewardItem, which keeps the original item.
					huntingItem = tpAmbushItem;

				}
			}
		}


		// The estimated weapon and its ammo count come from the item in play, so for an ambush
		// from the ambush bounty.
		if (huntingItem != null)
		{
			int weaponId = huntingItem.GetEstimatedWeaponID();
			int availableAmmoCount = huntingItem.GetEstimatedAmmonCount();
			
			CDH_Weapon weapon = App.WeaponsManager().getWeaponById(weaponId);
			DRADARIA_Player.GetInstance().SetEstimatedWeapon(weapon, availableAmmoCount);
			// A gated hunt forces the required category into both hands and records it. Init uses
			// that record to offer the shop after a failed gated hunt.
			if (camera != null && huntingItem.IsWeaponGated())
			{
				SetWeaponWithCategoryInBothHands(camera.GetWeaponCategory());
				huntingData.weaponGatedCategory = (int)CDH_Weapon.GetWeaponCategoryType(camera.GetWeaponCategory());
				huntingData.isWeaponGated = true;
			}
		}
		
		// The camera id is kept so that Init, on return, can find the camera again and apply the
		// hunt result to it.
		DRADARIA_Player.GetInstance().SetLastHuntCameraId(camera.GetUniqueId());
		// The result is set to failed before the hunt. If the hunt never reports a result, Init on
		// return treats the last camera as a failed hunt.
		DRADARIA_Player.GetInstance().SetLastHuntResult(EHuntResult.RESULT_FAIL);

		// The analytics id is level-AAId-camera with zero padding. Example: level 7, AA id 12,
		// camera 3 gives "07-012-03".
		huntingData.aa_missionId =
			XString.Format("{0}-{1}-{2}",
			               DRADARIA_Player.GetInstance().GetLvl().ToString("00"),
			               huntingItem.GetAAId().ToString("000"),
			               camera.GetUniqueId().ToString("00"));

		// Without an override, the location is looked up from the camera's location name.
		CLocation pChosenLocation = pLocation != null ? pLocation : App.LocationManager().GetLocation(camera.GetLocationName());

		huntingData.locationName = pChosenLocation.GetName();
		huntingData.ambientResource = pChosenLocation.GetAmbientId();
		huntingData.civilianCount = huntingItem.GetCiviliansCount();
		huntingData.timeXpMultiX3Sec = App.DGH().GetGameConfig().GetIntegerValueByToken("TIME_XP_MULTI_X3_SEC");
		huntingData.timeXpMultiX2Sec = App.DGH().GetGameConfig().GetIntegerValueByToken("TIME_XP_MULTI_X2_SEC");
		int playerLevel = DRADARIA_Player.GetInstance().GetLvl();
		// Civilian rules are fixed here: the penalty amount is 0, the penalty is off, and killing
		// civilians is forbidden.
		uint civilianKillingPenalty = 0;
		huntingData.civilianKillingPenalty = (int)civilianKillingPenalty;
		huntingData.isCivilianKillingPenalty = false;
		huntingData.isCivilianKillingForbidden = true;
		// Ambushes never run the war timer, whatever the replaced item says.
		huntingData.isWarTimerEnabled = !isAmbush && huntingItem.IsWarTimerEnabled();
		huntingData.timeSecAlert = huntingItem.GetTimeSecAlert();
		huntingData.timeSecRunAway = huntingItem.GetTimeSecRunAway();
		huntingData.isBossKillingFirst = huntingItem.IsBossKillingFirst();
		huntingData.isBossKillingWin = huntingItem.IsBossKillingWin();
		huntingData.isBossSpawnWhenAllDead = huntingItem.IsBossSpawnWhenAllDead();
		// The hunt counts as targeting when the item has a target friend id other than -1, or a
		// non-empty target user string.
		huntingData.isTargetting = huntingItem.GetTargetFriendId() != -1 || huntingItem.GetTargetFBUser().GetLength() > 0;
		huntingData.isRevenge = huntingItem.IsRevengeMode();
		huntingData.maxCameraHorzAngle = camera.GetMaxCameraHorzAngle();
		huntingData.maxCameraVertAngle = camera.GetMaxCameraVertAngle();


		// The script name may depend on the camera. An empty name leaves pScriptType unset.
		if (isScriptEnabled)
		{
			XString scriptName = huntingItem.GetScriptName(camera);
			if (!scriptName.IsEmpty())
			{
				CScriptType pScript = App.ScriptManager().GetType(scriptName);
				huntingData.pScriptType = pScript;
			}
		}
		
		// Returning here leaves the last-hunt camera and the FAIL result already recorded, but no
		// energy is taken and no interrupt is raised.
		CSquadType squad = App.SquadTypeManager().GetType(huntingItem.GetSquadName());
		if(!GlobalFunctions.CHECK(squad != null, "This boss doesn't have any squad associated with them"))
		{
			return;
		}

		// The difficulty randomizer comes from the item in play and is set before the hunting data
		// is handed over.
		App.ProgressSystem().SetDiffRandomizer(huntingItem.GenerateDiffRandomizer());
		huntingData.pBossType = huntingItem.GetBossType();
		huntingData.pSquadType = squad;
		huntingData.bossScreenName = huntingItem.GetBossScreenName().ToChar();
		huntingData.rewardXp = pRewardItem.GetRewardXp();
		huntingData.rewardMoney = pRewardItem.GetRewardMoney();
		// Punishments come from huntingItem, so a rolled ambush uses its own punishment values,
		// while rewards stay those of the replaced item.
		huntingData.punishXp = huntingItem.GetPunishmentXP();
		huntingData.punishMoney = huntingItem.GetPunishmentMoney();
		huntingData.isAmbush = isAmbush;
		huntingData.isTranquillize = !isAmbush && huntingItem.IsTranquillizeGoal();
		huntingData.missionId = huntingItem.GetMissionId();
		// Four cameras are always passed to the hunt.
		huntingData.camerasCount = 4;
		huntingData.locationCameraId = camera.GetLocationCameraId();
		huntingData.willInformantUnlockOnLevelUp = WillInformantUnlockOnLevelUp();

		// Only real missions (id 0 or more) can carry a reward weapon. Bounties and ambushes skip
		// this block.
		if (huntingData.missionId >= 0)
		{
			CMission pCurentMision = App.MissionManager().GetMissionById(huntingData.missionId);
			int rewardWeaponId = pCurentMision.GetRewardWeaponId();
			if (rewardWeaponId >= 0)
			{
				App.DGH().GetGamePlayManager().SetWeapon01(App.WeaponsManager().getWeaponById(rewardWeaponId).getId());
				App.WeaponsManager().getWeaponById(rewardWeaponId).setAvailable(true);
				// A mission that rewards a weapon equips it in the first slot and grants 2 ammo
				// for it before the hunt starts.
				DRADARIA_Player.GetInstance().SetAmmoForWeaponId(rewardWeaponId, 2);
			}
		}

		huntingData.isFakeBoss = false;
		// A mission counts as having a fake boss when its fake boss name is non-null and
		// non-empty.
		if (huntingData.missionId >= 0)
		{
			CMission pCurentMision = App.MissionManager().GetMissionById(huntingData.missionId);
			if (pCurentMision.GetFakeBossName() != null && pCurentMision.GetFakeBossName().Length > 0)
			{
				huntingData.isFakeBoss = true;
			}
		}

		// Hunting data must be set before the energy cost, session counter and analytics below,
		// which may read the mission id from it.
		App.HuntingInfo().SetHuntingData(huntingData); // should be before GPS conditions getting due to using mission_id

		// Reduce energy amount
		DRADARIA_Player.GetInstance().ReduceEnergy(huntingItem.GetEnergyReduce());
		
		// Inc counter for not completed bounties in this game session
		DRADARIA_Player.GetInstance().IncThisGameSessionBounties();

		// Analytics gets the padded level-AA-camera id built above, and the tunnel command
		// announces that the hunt has started.
		CGameAnalytics.logMissionStarted(huntingData.aa_missionId);
		WindowApp.HandleTunnelCommand(GlobalCommands.CMD_ASSASSINATION_START, null, null, null);

		if (isAmbush)
		{
			huntingItem = null;
		}

		// The interrupt is raised last, once all hunting data and player state are in place.
		m_parent.SetInterrupt(1);

		// The queue is flushed when a hunt starts, so no leftover story dialog appears over the
		// hunt or on return.
		FlushDialogsQueue();
	}

	private CGPSInstantInformant m_pTargettingInformant;

	/// <summary>
	/// Values are stored in m_state as int and cast back in the command handlers. STATE_NONE is the
	/// only state in which Update shows idle popups.
	/// </summary>
	private enum EMapState
	{
		STATE_NONE = 0,
		STATE_INFORMANT_DIALOG = 1,
		STATE_AMBUSH = 2,
		STATE_CASH = 3,
		STATE_AMMO = 4,
		STATE_INFORMANT_BOUNTY = 5,
		STATE_DAILY_BOUNTY = 6,
		STATE_INSTANT_BOUNTY = 7,
		STATE_RANDOM_BOUNTY = 8,
		STATE_SECRET_BOUNTY = 9,
		STATE_BOUNTY = 10,
		STATE_MISSION_PRIOR_DIALOGS = 11,
		STATE_MISSION_START_DIALOGS = 12,
		STATE_BOUNTY_PRIOR_DIALOGS = 13,
		STATE_RATE_ME_DIALOG = 14,
		STATE_BEFORE_HUNT_DIALOG = 15,
		STATE_AMMO_CHECK = 16,
		STATE_ENERGY_CHECK = 17,
		STATE_TRANQ_CHECK_AMMO = 18,
		STATE_TRANQ_CHECK_WEAPON = 19,
		STATE_SHOW_SHOP_WITH_MOST_EXPENSIVE_WEAPON_IN_CATEGORY = 20,
		STATE_TRANQ_CHECK_WEAPON_WITHIN = 21,
		STATE_BUY_INFORMANT_DIALOG = 22,
		STATE_INFORMANT_SEARCHING_DIALOG = 23,
		STATE_BUY_INFORMANT_FREE_DIALOG = 24,
		STATE_LOW_MONEY_DIALOG = 25,
		STATE_BEFORE_FRIENDS_GATED_MISSION_DIALOG = 26
	}

	private void SetState(EMapState state)
	{
		SetState((int)state);
	}
	/// <summary>
	/// The int overload stores any value as is; the enum overload only forwards its cast.
	/// </summary>
	private void SetState(int state)
	{
		m_state = state;
	}

	private void StartScan(int x, int y)
	{
		switch (m_state)
		{
			default:
				break;
		}
	}

	/// <summary>
	/// Resolves the title from a string id with CUtility.GetString, then builds the same one-button
	/// dialog.
	/// </summary>
	private void ShowMessage(string titleId, XString message, string imageId = null, CFont pFont = null)
	{
		ShowMessage(new XString(CUtility.GetString(titleId)), message, imageId, pFont);
	}

	/// <summary>
	/// A single OK button, whose command OnCommand sends to OnOkCommand, so closing it runs
	/// whatever m_state expects next. It is added to the game layer rather than to Parent().
	/// </summary>
	private void ShowMessage(XString title, XString message, string imageId = null, CFont pFont = null)
	{
		CDialogWindow dlg = new CDialogWindow(true);
		if (imageId != null)
		{
			dlg.SetExtraImageFromImageID(imageId);
		}
		dlg.SetTitleText(title);
		dlg.SetMessageText(message, pFont);
		dlg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
		dlg.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogCancel, 0xFFFFFFFF);

		App.GameLayer().AddModal(dlg);
	}
	
	/// <summary>
	/// OK and Cancel buttons. OK goes to OnOkCommand and Cancel to OnCancelCommand, both keyed on
	/// the current m_state.
	/// </summary>
	private void ShowDialog(XString title, XString message, string extraImage = null)
	{
		CDialogWindow dlg = new CDialogWindow(true);
		if (extraImage != null)
		{
			dlg.SetExtraImage(extraImage);
		}
		dlg.SetTitleText(title);
		dlg.SetMessageText(message, null);
		dlg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
		dlg.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogCancel, 0xFFFFFFFF);

		Parent().AddModal(dlg);
	}

	/// <summary>
	/// Fills the shared before-hunt info from m_selectedCamera, picks the targeting or the regular
	/// dialog, and adds a sub-contract countdown when one applies. The targeting dialog is chosen
	/// when the stored target user string is non-empty.
	/// </summary>
	private void ShowBeforeHuntDialog()
	{
		FillBeforeHuntInfo();
		App.SurfaceManager().PushIndex(0);
		
		Window pDlg;
		if (DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetFBUserId.GetLength() > 0)
		{
			pDlg = CreateBeforeTargettingDialog();
		}
		else
		{
			pDlg = CreateBeforeHuntDialog();
		}
		// Only cameras with a sub-contract that is not active yet get the label, progress bar and
		// countdown.
		if (m_selectedCamera != null)
		{
			CGPSSubContract subContract = m_selectedCamera.SubContract();
			if (subContract != null)
			{
				uint timeToActivate = subContract.GetActivateTime();
				// The countdown is shown only when activation is more than a second away. Example:
				// at time 1000, an activate time of 1002 shows it and 1001 does not.
				if ((int)App.GetTime() + 1 < timeToActivate)
				{
					TextWindow label = new TextWindow(ResString("IDS_DIALOG_NEXT_SUB_CONTRACT"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
					label.SetLayoutType(ELayoutType.LT_ALIGN);
					label.SetAlign(17);
					label.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(101, 202, -1), (int)new SScreenAdaptingConstant(57, 90, -1));
					label.SetWidthByContent(0, 180);
					pDlg.AddToFront(label);
					CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS);
					HorizImageWindow progressBar = new HorizImageWindow(new ImageRes("SUR_HUD_PROGRESSBAR_LEFT"),
						new ImageRes("SUR_HUD_PROGRESSBAR"),
						new ImageRes("SUR_HUD_PROGRESSBAR_RIGHT"), false);
					progressBar.SetLayoutType(ELayoutType.LT_ALIGN);
					progressBar.SetAlign(17);
					progressBar.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(83, 166, -1), (int)new SScreenAdaptingConstant(82, 120, -1));
					progressBar.SetDesiredWidth(App.DGH().GetTextWidth("00:00:00", font) + (int)new SScreenAdaptingConstant(16, 32, -1));
					pDlg.AddToFront(progressBar);
					// The timer counts down to the sub-contract's activate time, drawn over the
					// progress bar background added above.
					CTimerWindow timer = new CTimerWindow(timeToActivate, font);
					timer.SetLayoutType(ELayoutType.LT_ALIGN);
					timer.SetAlign(17);
					timer.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(83, 166, -1), (int)new SScreenAdaptingConstant(90, 135, -1));
					pDlg.AddToFront(timer);
				}
			}
		}

		// Widget creation is wrapped in PushIndex(0)/PopIndex, the same bracket
		// CreateBeforeHuntDialog uses inside.
		App.SurfaceManager().PopIndex();
		Parent().AddModal(pDlg);
		// Prevent all actions until dialog will be closed
		SetState(EMapState.STATE_BEFORE_HUNT_DIALOG);
	}
	
	/// <summary>
	/// Writes the player's shared before-hunt info, which CreateBeforeHuntDialog and
	/// CreateBeforeTargettingDialog read later, so a fill must come before every create.
	/// </summary>
	private void FillBeforeHuntInfo(CGPSHuntingItem item, string extraImageId, ICRenderSurface extraImageSurface = null)
	{
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImageId = extraImageId;
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImage = extraImageSurface;
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().titleText = item.GetObjectiveTitle();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().energy = item.GetEnergyReduce();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().xp = item.GetRewardXp();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().money = item.GetRewardMoney();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetUserId = item.GetTargetFriendId();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetFBUserId = item.GetTargetFBUser();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().hasBonus = item.HasBonus();
		XString goal = new XString();
		// Mission goals are used as written. Other items get [LocationName] replaced from
		// m_selectedCamera's haunt, so m_selectedCamera must be set and its haunt must exist.
		if (item.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_MISSION)
		{
			goal = item.GetObjectiveGoal();
		}
		else
		{
			goal = item.GetObjectiveGoal().Replace("[LocationName]", GetHauntByName(m_selectedCamera.GetHauntName()).GetScreenName());
		}
		XString msgStr = ResString("IDS_DIALOG_NAME") + new XString(": ") + item.GetObjectiveBossScreenName();
		msgStr += new XString("\n");
		msgStr += ResString("IDS_DIALOG_GOAL") + ": " + goal + "";
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().message = msgStr;
	}

	/// <summary>
	/// The notebook image is used for targeting items (a non-empty target user string or a friend
	/// id above -1); otherwise the boss type's screen image is used.
	/// </summary>
	private void FillBeforeHuntInfo(CGPSHuntingItem item)
	{
		string extraId = null;
		if (item.GetTargetFBUser().GetLength() > 0 || item.GetTargetFriendId() > -1)
		{
			extraId = "IDB_DIALOG_NOTEBOOK";
		}
		else
		{
			extraId = item.GetObjectiveBossType().GetVisualObject().GetScreenImageResourceId();
		}
		FillBeforeHuntInfo(item, extraId);
	}
	
	/// <summary>
	/// Reads the hunting item from m_selectedCamera, which must have been set by the caller.
	/// </summary>
	private void FillBeforeHuntInfo()
	{
		CGPSHuntingItem item = m_selectedCamera.GetGPSHuntingItem();
		FillBeforeHuntInfo(item);
	}

	/// <summary>
	/// Targeting version of the fill. It uses a fixed notebook image and avatar surface, and a
	/// random targeting message as text and title. hasBonus and targetFBUserId are not written here
	/// and keep their previous values.
	/// </summary>
	private void FillBeforeTargetHuntInfo(CGPSHuntingItem item)
	{
		int targetUserId = item.GetTargetFriendId();

		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImageId = "IDB_DIALOG_NOTEBOOK";
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImage = App.SurfaceManager().CreateSurface("IDB_AVATAR_01", true);

		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().energy = item.GetEnergyReduce();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().xp = item.GetRewardXp();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().money = item.GetRewardMoney();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetUserId = targetUserId;

		XString bossProfession = new XString();
		bossProfession = item.GetBossScreenName();
		item.GetObjectiveGoal().Replace("[LocationName]", GetHauntByName(m_selectedCamera.GetHauntName()).GetScreenName());

		// A random targeting message supplies both the body line and the dialog title.
		CBountyManager.SMessage message = App.BountyManager().GetRandomTargettingMessage();
		XString msgStr = ResString("IDS_DIALOG_NAME") + new XString(": ") + bossProfession;
		msgStr += new XString("\n");
		msgStr += new XString(CUtility.GetString(message.text));
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().message = msgStr;

		XString titleStr = message.title;
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().titleText = titleStr;
	}
	
	private void AddDialogInQueue(CDialogWindow dlg)
	{
		// New dialogs go to the front and are shown and popped from the back, so the queue is
		// first-in, first-out. The first dialog added is the first one shown.
		m_dialogsQueue.Insert(0, dlg);
	}
	
	private bool IsDialogQueueEmpty()
	{
		return m_dialogsQueue.Count == 0;
	}

	/// <summary>
	/// Disposes and removes the dialog at the back, the one last shown. It does nothing on an empty
	/// queue, so OK on an unrelated dialog is harmless.
	/// </summary>
	private void PopLastQueueDialog()
	{
		if (m_dialogsQueue.Count > 0)
		{
			m_dialogsQueue[m_dialogsQueue.Count - 1].Dispose();
			m_dialogsQueue.RemoveAt(m_dialogsQueue.Count - 1);
		}
	}

	private void FlushDialogsQueue()
	{
		// Dialogs not yet attached to the parent are closed by hand; the two forced updates let
		// them finish closing. Attached ones are left to the window system, and the list is then
		// emptied either way.
		for (int dialogIndex = 0; dialogIndex < m_dialogsQueue.Count; ++dialogIndex)
		{
			if (!Parent().IsChildExisting(m_dialogsQueue[dialogIndex]))
			{
				m_dialogsQueue[dialogIndex].CloseChilds();
				m_dialogsQueue[dialogIndex].HandleUpdate(true);
				m_dialogsQueue[dialogIndex].HandleUpdate(true);
				m_dialogsQueue[dialogIndex].Close();
			}
		}
		m_dialogsQueue.Clear();
	}
	
	/// <summary>
	/// Shows the back dialog without removing it; removal waits for its OK or cancel. Returning
	/// false on an empty queue is how OnOkCommand knows the chain is over.
	/// </summary>
	private bool ShowNextQueueDialog(bool isFirst = false)
	{
		if (m_dialogsQueue.Count == 0)
		{
			return false;
		}
		// Easy style is (is first, is last). A lone dialog gets (true, true), and the final one of
		// a chain gets (false, true).
		CDialogWindow pDialog = m_dialogsQueue[m_dialogsQueue.Count - 1];
		if (isFirst)
		{
			if (m_dialogsQueue.Count == 1)
			{
				pDialog.SetEasyStyle(true, true);
			}
			else
			{
				pDialog.SetEasyStyle(true, false);
			}
		}
		else
		{
			if (m_dialogsQueue.Count == 1)
			{
				pDialog.SetEasyStyle(false, true);
			}
			else
			{
				pDialog.SetEasyStyle(false, false);
			}
		}

		App.GameLayer().AddModal(pDialog);
		return true;
	}

	/// <summary>
	/// Builds one OK-only dialog per mission start dialog, titled with the upper-cased mission
	/// name. The text is filled with the boss name and gendered wording. When the chain ends,
	/// OnOkCommand in STATE_MISSION_START_DIALOGS glides the map to the selected camera.
	/// </summary>
	private void ShowMissionStartDialogs(int missionId)
	{
		// This does nothing while other dialogs are queued, so start dialogs never mix with
		// another chain.
		if (!IsDialogQueueEmpty())
		{
			return;
		}
		App.SoundManager().PlaySound("IDM_MENU_WINDOW_OPEN_CLOSE", false, false);
		
		CMission pCurrentMission = App.MissionManager().GetMissionById(missionId);
		for (int dialogIndex = 0; dialogIndex < pCurrentMission.GetStartDialogs().Size(); ++dialogIndex )
		{
			CMission.Dialog dlgData = pCurrentMission.GetStartDialogs().ElementAt(dialogIndex);
			CDialogWindow dialog = new CDialogWindow(true);
			dialog.SetExtraImageFromImageID(dlgData.imageRes);
			dialog.SetTitleText(pCurrentMission.GetScreenName().Upper());
			// The boss type's visual decides whether the man or woman wording is used.
			bool isMan = App.PersonTypeManager().GetType(pCurrentMission.GetBossName()).GetVisualObject().IsMan();
			XString message = CGPSHuntingItem.ParametrizeTextWithParams(dlgData.text, pCurrentMission.GetBossScreenName(), isMan);
			dialog.SetMessageText(message, null);
			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
			// Only the first button has a command, and it goes to OnOkCommand.
			dialog.SetButtonsCommands(0x255FE8FF, 0xFFFFFFFF, 0xFFFFFFFF);
			AddDialogInQueue(dialog);
		}
		// With no start dialogs, nothing is shown and the state stays STATE_MISSION_START_DIALOGS
		// until the next OK or cancel command.
		SetState(EMapState.STATE_MISSION_START_DIALOGS);
		ShowNextQueueDialog(true);
	}

	/// <summary>
	/// The state is set before the dialogs are built, so OK on the last prior dialog runs
	/// ShowBeforeHuntDialog and cancel flushes the chain.
	/// </summary>
	private void ShowMissionPriorDialogs(int missionId)
	{
		SetState(EMapState.STATE_MISSION_PRIOR_DIALOGS);
		CMission pCurrentMission = App.MissionManager().GetMissionById(missionId);
		App.SoundManager().PlaySound("IDM_MENU_WINDOW_OPEN_CLOSE", false, false);
		for (int dialogIndex = 0; dialogIndex < pCurrentMission.GetPriorDialogs().Size(); ++dialogIndex )
		{
			CMission.Dialog dlgData = pCurrentMission.GetPriorDialogs().ElementAt(dialogIndex);
			CDialogWindow dialog = new CDialogWindow(true);
			dialog.SetExtraImageFromImageID(dlgData.imageRes);
			dialog.SetTitleText(pCurrentMission.GetScreenName().Upper());

			bool isMan = App.PersonTypeManager().GetType(pCurrentMission.GetBossName()).GetVisualObject().IsMan();
			XString message = CGPSHuntingItem.ParametrizeTextWithParams(dlgData.text, pCurrentMission.GetBossScreenName(), isMan);
			dialog.SetMessageText(message, null);
			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
			dialog.SetButtonsCommands(0x255FE8FF, 0xFFFFFFFF, 0xFFFFFFFF);
			AddDialogInQueue(dialog);
		}

		// A mission with no prior dialogs goes straight to the before-hunt dialog.
		if (IsDialogQueueEmpty())
		{
			ShowBeforeHuntDialog();
			return;
		}
		
		ShowNextQueueDialog(true);
	}

	/// <summary>
	/// [LocationName] in the bounty message becomes the haunt's screen name, and the title is
	/// upper-cased.
	/// </summary>
	private void ShowBountyPriorDialogs(CGPSBounty bounty, XString hauntName, CFont pFont = null)
	{
		XString message = bounty.GetBountyMessage().Replace("[LocationName]", GetHauntByName(hauntName).GetScreenName());
		XString title = bounty.GetObjectiveTitle().Upper();

		ShowBountyPriorDialogs(message, title, pFont);
	}

	/// <summary>
	/// In STATE_BOUNTY_PRIOR_DIALOGS, OK glides the map to m_selectedCamera and returns to
	/// STATE_NONE.
	/// </summary>
	private void ShowBountyPriorDialogs(XString message, XString title, CFont pFont = null)
	{
		SetState(EMapState.STATE_BOUNTY_PRIOR_DIALOGS);
		ShowMessage(title, new XString(message), null, pFont);
	}

	/// <summary>
	/// The same text building as the bounty overload, always with the default font.
	/// </summary>
	private void ShowTargettingPriorDialogs(CGPSBounty bounty, ref XString hauntName)
	{
		XString message = bounty.GetBountyMessage().Replace("[LocationName]", GetHauntByName(hauntName).GetScreenName());
		XString title = bounty.GetObjectiveTitle().Upper();

		ShowBountyPriorDialogs(message, title);
	}

	/// <summary>
	/// Remembers the informant for the OK handler, then lists only the costs above zero. Example:
	/// money 500 and credits 0 adds one "$500" line.
	/// </summary>
	private void ShowBuyInformantDialog(CGPSInstantInformant pInformant)
	{
		m_selectedInstantInformant = pInformant;

		CDialogWindow dlg = new CDialogWindow(true);
		dlg.SetTitleText(pInformant.GetName().Upper());

		int moneyCost = pInformant.GetMoneyCost();
		int creditsCost = pInformant.GetCreditsCost();

		XString msg = pInformant.GetStartMessage();
		if (moneyCost > 0)
		{
			msg += "\n" + ResString("IDS_DIALOG_IT_WILL_COST") + " $" + new XString(moneyCost);
		}
		if (creditsCost > 0)
		{
			msg += "\n" + ResString("IDS_DIALOG_IT_WILL_COST") + " " + new XString(creditsCost) + " " + ResString("IDS_DIALOG_CREDITS") + ".";
		}
		dlg.SetMessageText(msg, null);
		dlg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
		dlg.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogCancel, 0xFFFFFFFF);

		Parent().AddModal(dlg);
		// OK in this state tries the purchase in OnOkCommand.
		SetState(EMapState.STATE_BUY_INFORMANT_DIALOG);
	}

	/// <summary>
	/// BUY sends the extra command, which OnBuyCommand turns into BuyInfoFaster. CANCEL sends the
	/// OK command id, so closing it reaches OnOkCommand's default case and only resets the state.
	/// </summary>
	private void ShowInformantIsSearchingDialog(CGPSInstantInformant pInformant)
	{
		m_selectedInstantInformant = pInformant;

		CDialogWindow dlg = new CDialogWindow(true);
		dlg.SetTitleText(pInformant.GetName().Upper());
		XString msg = pInformant.GetComeLaterMessage();
		int creditsCost = pInformant.GetResetTimerCreditsCost();
		msg += "\n" + ResString("IDS_DIALOG_CREDITS") + ":" + new XString(creditsCost);
		dlg.SetMessageText(msg, null);
		dlg.SetButtons(CDialogWindow.EDialogButton.BUY, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
		// The first command is the extra one, so the BUY button carries no weapon-category
		// parameter.
		dlg.SetButtonsCommands(GlobalEventIds.EventId_GPSMapDialogExtra, 0x255FE8FF, 0xFFFFFFFF);

		Parent().AddModal(dlg);
		SetState(EMapState.STATE_INFORMANT_SEARCHING_DIALOG);
	}

	private bool NeedToShowRateMeDialog()
	{
		// Rating is only asked after the 4th, 5th or 6th completed mission.
		int numCompletedMissions = DRADARIA_Player.GetInstance().GetNumCompletedMissions();
		if (numCompletedMissions == 4 ||
			numCompletedMissions == 5 ||
			numCompletedMissions == 6)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// The BUY button sends the OK command id, so OnOkCommand in STATE_LOW_MONEY_DIALOG opens the
	/// credits tab of the shop. CANCEL resets the state.
	/// </summary>
	private void ShowLowMoneyDialog()
	{
		SetState(EMapState.STATE_LOW_MONEY_DIALOG);
		CDialogWindow pDialog = new CDialogWindow(true);
		pDialog.SetButtons(CDialogWindow.EDialogButton.BUY, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
		pDialog.SetMessageText(ResString("IDS_MENU_LOW_MONEY_DIALOG"), null);
		pDialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
		pDialog.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogCancel, 0xFFFFFFFF);
		Parent().AddModal(pDialog);
	}

	private void HandleBonuses(int timeMS)
	{
		bool fiveDaysTimeAvailable = false;
		// The five-day bonus is given as soon as it can be. Otherwise, while it is still pending,
		// a teaser is tried every 60 s of idle map time; ShowFiveDaysBonusTeaser limits it to once
		// per day.
		if (DRADARIA_Player.GetInstance().TryMakeFiveDaysBonus(ref fiveDaysTimeAvailable))
		{
			ShowFiveDaysBonusMessage();
		}
		else if (fiveDaysTimeAvailable)
		{
			// Example: at 16 ms frames the teaser is tried after about 3751 frames. The counter
			// restarts at 0 after each try, whether or not the teaser is shown.
			m_fiveDayBonusTeaserDelay += timeMS;
			if (m_fiveDayBonusTeaserDelay > 60000)
			{
				m_fiveDayBonusTeaserDelay = 0;
				ShowFiveDaysBonusTeaser();
			}
		}
	}

	/// <summary>
	/// The dialog is given the current bonus day from the five-day bonus manager.
	/// </summary>
	private void ShowFiveDaysBonusMessage()
	{
		int currentNumber = App.FiveDaysBonus().GetDay();
		CFiveDaysBonusDialog fiveDaysBonus = new CFiveDaysBonusDialog(currentNumber);
		Parent().AddModal(fiveDaysBonus);
	}

	private void ShowFiveDaysBonusTeaser()
	{
		// The teaser is shown at most once per calendar day, tracked on the player.
		int curDay = App.GetCurrentDay();
		// Example: last shown on day 120, a current day of 120 returns, and 121 shows the teaser
		// and stores 121.
		if (curDay <= DRADARIA_Player.GetInstance().GetFiveDailyBonusTeaserLastDay())
		{
			return;
		}

		DRADARIA_Player.GetInstance().SetFiveDailyBonusTeaserLastDay(curDay);
		CTextDialog textDialog = new CTextDialog();
		textDialog.SetTitleText("IDS_FIVE_DAYS_BONUS_OFFLINE_TITLE");
		textDialog.SetMessageText(ResString("IDS_FIVE_DAYS_BONUS_OFFLINE_TEXT"), null);
		textDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
		Parent().AddModal(textDialog);
	}

	/// <summary>
	/// Makes the weapon with id 28 available, tops up its active ammo, and queues the intro window
	/// for item 28.
	/// </summary>
	private void ShowRocketLauncherInroduce()
	{
		CDH_Weapon pRocketLauncher = App.WeaponsManager().getWeaponById(28);
		if (pRocketLauncher != null)
		{
			pRocketLauncher.setAvailable(true);
			CAmmo pRocketLauncherAmmo = pRocketLauncher.GetActiveAmmo();
			DRADARIA_Player player = DRADARIA_Player.GetInstance();
			// The rocket launcher is topped up to at least 3 shots for its intro, and a larger
			// stock is left alone.
			if (player.GetAvailableAmmo(pRocketLauncherAmmo) < 3)
			{
				DRADARIA_Player.GetInstance().SetAmmoCount(pRocketLauncherAmmo, 3);
			}
		}

		CIntroduceItemWindow pIntro = new CIntroduceItemWindow(App.WeaponsManager().getItemById(28));
		// The close command is the OK command, so closing the intro passes through OnOkCommand,
		// which only acts on the current m_state.
		pIntro.SetOnCloseCommand(0x255FE8FF);

		m_pWindowQueue.Add(pIntro);
		m_pWindowQueue.Start();
	}

	/// <summary>
	/// Buttons appear only after the 4000 ms delay. OnWhatsNewShown is called right after queueing,
	/// not when the dialog closes.
	/// </summary>
	private void ShowWhatsNewDialog()
	{
		int tutorialShowDelayMs = 4000;
		CDialogWithDelayedButtons dlg = new CDialogWithDelayedButtons(tutorialShowDelayMs);
		dlg.SetTitleText("IDS_WHATS_NEW_TITLE");
		dlg.SetMessageText(ResString("IDS_WHATS_NEW_TEXT"), null);
		dlg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
		dlg.SetButtonsCommands(0x255FE8FF, 0xFFFFFFFF, 0xFFFFFFFF);
		m_pWindowQueue.Add(dlg);
		m_pWindowQueue.Start();

		DRADARIA_Player.GetInstance().OnWhatsNewShown();
	}
	
	/// <summary>
	/// Uses the shared shop instance, switches it to the tab, and adds it as a modal of the game
	/// layer.
	/// </summary>
	private void ShowShop(CShopWindow.ETab tab = CShopWindow.ETab.TAB_WEAPONS, bool showTapJoy = false)
	{
		CRegularShop dlg = CRegularShop.GetInstance();
		dlg.SetTab(tab);
		App.GameLayer().AddModal(dlg);
		if (showTapJoy)
		{
			dlg.TryOpenTapJoy();
		}
	}

	/// <summary>
	/// Opens the weapons tab with one info window stacked on the shop for each unlocked weapon id.
	/// </summary>
	private void ShowShopWithUnlockedWeapons(ref CVector<int> weaponIds)
	{
		CRegularShop dlg = CRegularShop.GetInstance();
		dlg.SetTab(CShopWindow.ETab.TAB_WEAPONS);
		App.GameLayer().AddModal(dlg);

		for (int i = 0; i < weaponIds.Size(); ++i)
		{
			int weaponId = weaponIds.ElementAt(i);
			CDH_Weapon pWeapon = App.WeaponsManager().getWeaponById(weaponId);
			CShopItemInfoWindow info = new CShopItemInfoWindow(App.WeaponsManager(), 0, weaponId, pWeapon.statsStr(), false);
			dlg.AddModal(info);
		}
	}

	private void ShowShopWithUnlockedWeapon(int weaponId)
	{
		CRegularShop dlg = CRegularShop.GetInstance();
		dlg.SetTab(CShopWindow.ETab.TAB_WEAPONS);
		App.GameLayer().AddModal(dlg);

		CDH_Weapon pWeapon = App.WeaponsManager().getWeaponById(weaponId);
		CShopItemInfoWindow info = new CShopItemInfoWindow(App.WeaponsManager(), 0, weaponId, pWeapon.statsStr(), false);
		dlg.AddModal(info);
	}

	/// <summary>
	/// Switches the shop's weapon filter to the weapon's category before showing it, then stacks
	/// that weapon's info window on top.
	/// </summary>
	private static void ShowShopWithWeapon(ref CDH_Weapon weapon)
	{
		CRegularShop dlg = CRegularShop.GetInstance();
		dlg.SetTab(CShopWindow.ETab.TAB_WEAPONS);
		dlg.SwitchWeaponFilter(weapon.GetCategory());
		App.GameLayer().AddModal(dlg);

		CShopItemInfoWindow info = new CShopItemInfoWindow(App.WeaponsManager(), 0, weapon.getId(), weapon.statsStr(), false);
		dlg.AddModal(info);
	}

	/// <summary>
	/// Opens the weapons tab filtered to one category, with no info window.
	/// </summary>
	private static void ShowShopWithWeaponCategory(int category)
	{
		CRegularShop dlg = CRegularShop.GetInstance();
		dlg.SetTab(CShopWindow.ETab.TAB_WEAPONS);
		dlg.SwitchWeaponFilter(category);
		App.GameLayer().AddModal(dlg);
	}

	private void ShowNetwork()
	{
		DRADARIA_NetworkWindow dlg = new DRADARIA_NetworkWindow();
		App.GameLayer().AddModal(dlg);
	}

	/// <summary>
	/// Example: credit prices 0, 50 and 50 give the first 50-credit weapon. A category whose
	/// weapons all cost 0 credits still returns the first of them, since resultPrice starts at -1.
	/// </summary>
	private CDH_Weapon GetMostExpensiveWeaponInCategory(int category)
	{
		CDH_Weapon pResultWeapon = null;
		int resultPrice = -1;
		for (CDH_Weapon pCurrent = (CDH_Weapon)App.WeaponsManager().firstItem(); pCurrent != null; pCurrent = (CDH_Weapon)App.WeaponsManager().nextItem())
		{
			if (pCurrent.GetCategory() == category)
			{
				// This keeps the first weapon with the highest credit price in the category. Null
				// is returned only if the category has no weapons.
				if (resultPrice < pCurrent.getPriceCredits())
				{
					pResultWeapon = pCurrent;
					resultPrice = pCurrent.getPriceCredits();
				}
			}
		}
		return pResultWeapon;
	}
	
	/// <summary>
	/// Returns a new vector of the unlocked haunts, in m_haunts order.
	/// </summary>
	private CVector<CGPSHaunt> GetUnlockedHaunts()
	{
		CVector<CGPSHaunt> haunts = new CVector<CGPSHaunt>();
		for (int hauntIndex = 0; hauntIndex < m_haunts.Size(); ++hauntIndex)
		{
			CGPSHaunt pHaunt = m_haunts.ElementAt(hauntIndex);
			if (pHaunt.IsUnlocked())
			{
				haunts.AddElement(pHaunt);
			}
		}
		return haunts;
	}

	/// <summary>
	/// Picks uniformly among all unlocked cameras of all haunts. Returns null when none is
	/// unlocked.
	/// </summary>
	private CGPSHauntCamera GetRandomUnlockedCamera()
	{
		CVector<CGPSHauntCamera> cameras = new CVector<CGPSHauntCamera>();
		for (int hauntIndex = 0; hauntIndex < m_haunts.Size(); ++hauntIndex)
		{
			CVector<CGPSHauntCamera> hauntCameras = m_haunts[hauntIndex].GetCameras();
			for (int cameraIndex = 0; cameraIndex < hauntCameras.Size(); ++cameraIndex)
			{
				CGPSHauntCamera pCamera = hauntCameras.ElementAt(cameraIndex);
				if (!pCamera.IsLocked())
				{
					cameras.AddElement(pCamera);
				}
			}
		}
		
		if (cameras.Size() == 0)
		{
			return null;
		}
		int cameraIndex2 = CRandGen.GetInstance().GetRandRange(0, cameras.Size() - 1);
		return cameras.ElementAt(cameraIndex2);
	}

	/// <summary>
	/// Picks among cameras with no hunting item, locked or not. Returns null when every camera is
	/// busy.
	/// </summary>
	private CGPSHauntCamera GetRandomCamera()
	{
		CVector<CGPSHauntCamera> cameras = new CVector<CGPSHauntCamera>();
		for (int hauntIndex = 0; hauntIndex < m_haunts.Size(); ++hauntIndex)
		{
			CVector<CGPSHauntCamera> hauntCameras = m_haunts[hauntIndex].GetCameras();
			for (int cameraIndex = 0; cameraIndex < hauntCameras.Size(); ++cameraIndex)
			{
				CGPSHauntCamera pCamera = hauntCameras.ElementAt(cameraIndex);
				if (!pCamera.HasHuntingItem())
				{
					cameras.AddElement(pCamera);
				}
			}
		}

		if (cameras.Size() == 0)
		{
			return null;
		}
		int cameraIndex2 = CRandGen.GetInstance().GetRandRange(0, cameras.Size() - 1);
		return cameras.ElementAt(cameraIndex2);
	}
	
	/// <summary>
	/// true selects from cameras where IsAvailable holds, and false from those where
	/// IsLockedAvailable holds. Returns null when the chosen set is empty.
	/// </summary>
	private CGPSHauntCamera GetRandomCamera(bool fromUnlocked)
	{
		
		CVector<CGPSHauntCamera> cameras = new CVector<CGPSHauntCamera>();
		for (int hauntIndex = 0; hauntIndex < m_haunts.Size(); ++hauntIndex)
		{
			CVector<CGPSHauntCamera> hauntCameras = m_haunts[hauntIndex].GetCameras();
			for (int cameraIndex = 0; cameraIndex < hauntCameras.Size(); ++cameraIndex)
			{
				if (hauntCameras.ElementAt(cameraIndex).IsAvailable() && fromUnlocked == true)
				{
					cameras.AddElement(hauntCameras.ElementAt(cameraIndex));
				}
				else if (hauntCameras.ElementAt(cameraIndex).IsLockedAvailable() && !fromUnlocked)
				{
					cameras.AddElement(hauntCameras.ElementAt(cameraIndex));
				}
			}
		}
		if (cameras.Size() == 0)
		{
			return null;
		}
		int cameraIndex2 = CRandGen.GetInstance().GetRandRange(0, cameras.Size() - 1);
		return cameras.ElementAt(cameraIndex2);
	}

	/// <summary>
	/// Tries available cameras first, then any camera without a hunting item. It can still return
	/// null when both sets are empty.
	/// </summary>
	private CGPSHauntCamera GetCameraForBlueInformant()
	{
		CGPSHauntCamera camera = GetRandomCamera(true);
		if (camera == null)
		{
			camera = GetRandomCamera();
		}
		return camera;
	}

	private void Save()
	{
		// The flag is cleared first, so a NeedSave raised while items save is not lost on the next
		// frame.
		m_needSave = false;
		XDictionary root = App.SaveManager().GetRootElement(CSaveManager.RootType.GPS, true);
		XDictionary gpsMap = new XDictionary();

		gpsMap.AddInt("show_featured_install", m_showFeaturedInstall ? 1 : 0);
		gpsMap.AddInt("FI_minimizes_count", m_appResumesCount);
		gpsMap.AddInt("currentChallengeDay", m_currentChallengeDay);
		gpsMap.AddInt("needToShowRocketLauncherIntro", m_needToShowRocketLauncherIntro ? 1 : 0);
		
		// Each map item writes its own state into the same dictionary. Load reads it back in the
		// same order over m_items, so item creation order in Init must stay stable.
		for (int i = 0; i < m_items.Size(); ++i)
		{
			m_items.ElementAt(i).Save(gpsMap);
		}

		// The whole "gps_map" entry is replaced each time, and the write to storage is deferred to
		// the save manager's next update.
		root["gps_map"] = gpsMap;
		App.SaveManager().SaveOnNextUpdate(CSaveManager.RootType.GPS, false);
		
	}

	/// <summary>
	/// Lets items ask for a save; the flag is handled at the end of the next Update.
	/// </summary>
	public virtual void NeedSave()
	{
		m_needSave = true;
	}
	
	private void Load()
	{
		XDictionary root = App.SaveManager().GetRootElement(CSaveManager.RootType.GPS, false);
		// Without a saved "gps_map", the fields keep their constructor defaults, no item loads,
		// and the first-loading flag is still cleared, so that first load does not count as a
		// resume.
		XDictionary gpsMap = root.Dict("gps_map");
		if (gpsMap != null)
		{
			// Missing keys fall back to defaults: featured install and rocket intro on, challenge
			// day -1 (never shown).
			m_showFeaturedInstall = CXmlHelper.GetAttributeValueOrUseDefault(gpsMap, "show_featured_install", (XString)"1").ToBool();
			m_appResumesCount = CXmlHelper.GetAttributeValueOrUseDefault(gpsMap, "FI_minimizes_count", (XString)"0").ToInt();
			m_currentChallengeDay = CXmlHelper.GetAttributeValueOrUseDefault(gpsMap, "currentChallengeDay", (XString)"-1").ToInt();
			m_needToShowRocketLauncherIntro = CXmlHelper.GetAttributeValueOrUseDefault(gpsMap, "needToShowRocketLauncherIntro", (XString)"1").ToBool();
			
			// m_isFirstLoading is static, so only the first load in a process counts as an app
			// resume. A screen rebuilt later does not add one.
			if (m_isFirstLoading)
			{
				m_appResumesCount++;
			}

			for (int i = 0; i < m_items.Size(); ++i)
			{
				m_items.ElementAt(i).Load(gpsMap);
			}
		}
		m_isFirstLoading = false;
	}
	
	/// <summary>
	/// Example: weapons priced (credits, points) (0, 300) and (20, 0) give the 20-credit one. With
	/// only (0, 300) and (0, 100), the 300-point one is returned.
	/// </summary>
	private int GetMostExpensiveWeaponId(ref CVector<int> weapons)
	{
		CDH_Weapon pMostExpensiveSilenceled = null;
		CDH_Weapon pMostExpensiveConventional = null;
		int maxPointsSilenced = 0;
		int maxPointsConventional = 0;
		for (int weaponIter = 0; weaponIter < weapons.Size(); ++weaponIter)
		{
			CDH_Weapon pTestWeapon = App.WeaponsManager().getWeaponById(weapons.ElementAt(weaponIter));
			// A credit price is preferred; a points price is used only when none of the weapons
			// has a credit price above 0.
			if (pTestWeapon.getPriceCredits() > maxPointsConventional)
			{
				pMostExpensiveConventional = pTestWeapon;
				maxPointsConventional = pTestWeapon.getPriceCredits();
			}
			if (pTestWeapon.getPricePoints() > maxPointsSilenced)
			{
				pMostExpensiveSilenceled = pTestWeapon;
				maxPointsSilenced = pTestWeapon.getPricePoints();
			}
		}
		if (pMostExpensiveConventional == null)
		{
			return pMostExpensiveSilenceled.getId();
		}
		return pMostExpensiveConventional.getId();
	}

	/// <summary>
	/// Gathers upcoming events as SLocalPush entries in seconds from now: the soonest
	/// instant-informant cooldown, the blue informant's cooldown, the energy refill and the
	/// sub-contract appear and disappear times. They are then sorted soonest first. Nothing is
	/// collected when local pushes are turned off in settings.
	/// </summary>
	private void SetupLocalPushNotifications()
	{

		if (App.Settings().IsLocalPushEnabled())
		{
			// MaxValue marks "none found yet", so any positive cooldown replaces it.
			uint nextInformantReadyTime = UInt32.MaxValue;
			CGPSInstantInformant dailyInformant = null;
			CGPSInstantInformant blueInformant = null;
			for (int i = 0; i < m_instantInformants.Size(); ++i)
			{
				CGPSInstantInformant pInformant = m_instantInformants[i];
				if (pInformant != null)
				{
					// Only the soonest cooldown among all instant informants gets a push. The blue
					// informant gets its own push unless it is that same one.
					if (pInformant.GetCooldownTimeLeft() > 0 && pInformant.GetCooldownTimeLeft() < nextInformantReadyTime)
					{
						nextInformantReadyTime = pInformant.GetCooldownTimeLeft();
						dailyInformant = pInformant;
					}
					if (CGPSInstantInformant.EType.TYPE_BLUE == pInformant.GetType() && pInformant.GetCooldownTimeLeft() > 0)
					{
						blueInformant = pInformant;
					}
				}
			}

			// Time left until energy is full.
			uint energyIsFullTime = DRADARIA_Player.GetInstance().GetEnergyCooldownTimeLeft();

			List<SLocalPush> notifications = new List<SLocalPush>();
			if (dailyInformant != null)
			{
				XString dailyInformantReadyText = XString.Format(ResString("IDS_PUSH_INFORMANT_READY"), dailyInformant.GetName().ToChar());
				notifications.Add(new SLocalPush(dailyInformantReadyText, (int)nextInformantReadyTime));
			}
			if (blueInformant != null && dailyInformant != blueInformant)
			{
				XString blueInformantReadyText = XString.Format(ResString("IDS_PUSH_INFORMANT_READY"), blueInformant.GetName().ToChar());
				notifications.Add(new SLocalPush(blueInformantReadyText, (int)blueInformant.GetCooldownTimeLeft()));
			}
			// An energy push is only made if refill is more than 10 s away.
			if (energyIsFullTime > 10)
			{
				notifications.Add(new SLocalPush(ResString("IDS_PUSH_ENERGY_REFILLED"), (int)energyIsFullTime));
			}
			CollectSubContractsNotifications(ref notifications);
			if (notifications.Count == 0)
			{
				return;
			}
			// Pushes are sorted by time left, soonest first (see SLocalPush.CompareTo).
			notifications.Sort();
		}
	}

	/// <summary>
	/// This is a pending local notification: its text and seconds from now. It sorts by that delay.
	/// </summary>
	private class SLocalPush : IComparable<SLocalPush>
	{
		/// <summary>
		/// Seconds from now until the event.
		/// </summary>
		public int timeSecs;
		public XString text = new XString();

		public SLocalPush(XString t, int secs)
		{
			text = t;
			timeSecs = secs;
		}

		#region IComparable<SLocalPush> Members

		/// <summary>
		/// Ascending by delay, so a 30 s push sorts before a 120 s one.
		/// </summary>
		public int CompareTo(SLocalPush b)
		{
			return timeSecs.CompareTo(b.timeSecs);
		}

		#endregion
	}
	
	/// <summary>
	/// Set by NeedSave and by Update's rocket intro. Save clears it, and Update calls Save at the
	/// end of any frame where it is set.
	/// </summary>
	private bool m_needSave;

	private ICRenderSurface m_pBackground;

	/// <summary>
	/// These remember which action waits for login. OnCommand's case 3 checks them after
	/// authentication and opens the matching window; Init clears both.
	/// </summary>
	private bool m_barClicked;
	private bool m_targettingClicked;

	/// <summary>
	/// Resource managers registered by InitPrefetchedManager and loaded one per call of
	/// LoadPrefetchedManagerResource.
	/// </summary>
	private CVector<CItemManager> m_pPrefetchedManager = new CVector<CItemManager>();
	private int m_prefetchedManagerLoadStep;

	/// <summary>
	/// The friends-window tab to open once the pending bar or cooperation click goes ahead.
	/// </summary>
	private CFriendsWindow.ETabType m_friendTabType;
	/// <summary>
	/// With no friends, only an info dialog is shown. Otherwise a single-choice picker lists every
	/// friend by nickname, and its command brings the pick back to OnCommand as
	/// EventId_TargettingMissionFriendSelected.
	/// </summary>
	private void ShowSelectFriendDialog()
	{
		CNGSRemoteUserList pFriends = CNGS.GetInstance().GetLocalUser().getFriendList();
		if (pFriends.size() == 0)
		{
			CTextDialog dialog = new CTextDialog();
			dialog.SetMessageText(ResString("IDS_FRIENDS_NO_FRIENDS_TO_TARGET_TEXT"), null);
			dialog.SetTitleText("IDS_FRIENDS_NO_FRIENDS_TO_TARGET_TITLE");
			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);

			App.GameLayer().AddModal(dialog);
			return;
		}
		CIncentivizedWindow dialog2= new CIncentivizedWindow(ResString("IDS_FRIENDS_TARGET"));
		dialog2.SetSingleChoiceMode(true);
		dialog2.SetTitleText("IDS_FRIENDS_TARGET_TITLE");
		dialog2.SetCommand(GlobalEventIds.EventId_TargettingMissionFriendSelected);
		for (int i = 0; i < pFriends.size(); ++i)
		{
			CNGSRemoteUser pFriend = pFriends.getElementAt(i);
			dialog2.AddFriend(new XString(pFriend.GetNickName().ToString()), pFriend.GetClientID());
		}
		AddModal(dialog2);
	}

	/// <summary>
	/// Fills the targeting info and shows the targeting dialog. OK in STATE_BEFORE_HUNT_DIALOG then
	/// starts the hunt on m_selectedCamera.
	/// </summary>
	private void ShowBeforeTargettingDialogs(CGPSHuntingItem item, XString targetName)
	{
		FillBeforeTargetHuntInfo(item);
		Parent().AddModal(CreateBeforeTargettingDialog());
		SetState(EMapState.STATE_BEFORE_HUNT_DIALOG);
	}

	/// <summary>
	/// Collects the obstacles inside a region: every item of m_items that overlaps it, plus cameras
	/// and their sub-contracts. These are held by the haunts, not by m_items.
	/// </summary>
	private void FilterRegionItems(int left, int top, int right, int bottom, ref CVector<CGPSItem> regionItems)
	{
		for (int seed = 0; seed < m_items.Size(); ++seed)
		{
			CGPSItem pItem = m_items.ElementAt(seed);
			if (IsItemIntersects(pItem, left, top, right, bottom))
			{
				regionItems.AddElement(pItem);
			}
		}

		// Cameras and sub-contracts are checked one by one, since they are not in m_items.
		for (int hauntIndex = 0; hauntIndex < m_haunts.Size(); ++hauntIndex)
		{
			CGPSHaunt pHaunt = m_haunts.ElementAt(hauntIndex);
			CVector<CGPSHauntCamera> cameras = pHaunt.GetCameras();
			for (int cameraIndex = 0; cameraIndex < cameras.Size(); ++cameraIndex)
			{
				CGPSHauntCamera pCamera = cameras.ElementAt(cameraIndex);
				if (IsItemIntersects(pCamera, left, top, right, bottom))
				{
					regionItems.AddElement(pCamera);
				}
				CGPSSubContract pSubContract = pCamera.SubContract();
				if (pSubContract != null)
				{
					if (IsItemIntersects(pSubContract, left, top, right, bottom))
					{
						regionItems.AddElement(pSubContract);
					}
				}
			}
		}
	}

	/// <summary>
	/// True only when none of the given items overlaps the rectangle. An empty list is always free.
	/// </summary>
	private static bool IsRegionFree(int left, int top, int right, int bottom, ref CVector<CGPSItem> items)
	{
		for (int i = 0; i < items.Size(); ++i)
		{
			CGPSItem pItem = items.ElementAt(i);
			if (IsItemIntersects(pItem, left, top, right, bottom))
			{
				return false;
			}
		}
		return true;
	}

	private static bool IsItemIntersects(CGPSItem item, int left, int top, int right, int bottom)
	{
		// Touching edges count as overlapping because the comparisons are strict, so placed items
		// keep at least a 1 px gap.
		if (right < item.GetX() || bottom < item.GetY())
		{
			return false;
		}
		// Example: an item at x 100 with width 20 spans 100–120. A region with left 120 overlaps
		// it, and left 121 does not.
		if (item.GetX() + item.GetWidth() < left ||
			item.GetY() + item.GetHeight() < top)
		{
			return false;
		}
		return true;
	}

	private void CollectSubContractsNotifications(ref List<SLocalPush> notifications)
	{
		int curTime = (int)App.GetTime();
		// Events less than 10 s away are skipped. Only the earliest appear time and earliest
		// disappear-warning time across all sub-contracts become pushes.
		uint nextSubContractActivateTime = (uint)(curTime + 10); // 10 seconds from current time to avoid event push spamming
		uint subContractsOnScreenNotifyTime = App.SubContractManager().DisappearNotifyTimeLeft();
		uint nextSubContractAppearTime = uint.MaxValue;
		uint nextSubContractDisappearTime = uint.MaxValue;
		for (int hauntIndex = 0; hauntIndex < m_haunts.Size(); ++hauntIndex)
		{
			CGPSHaunt pHaunt = m_haunts.ElementAt(hauntIndex);
			CVector<CGPSHauntCamera> cameras = pHaunt.GetCameras();
			for (uint cameraIndex = 0; cameraIndex < cameras.Size(); ++cameraIndex)
			{
				CGPSHauntCamera pCamera = cameras[(int)cameraIndex];
				CGPSSubContract pSubContract = pCamera.SubContract();
				if (pSubContract != null)
				{
					uint subContractActivateTime = pSubContract.GetActivateTime();
					if (nextSubContractActivateTime < subContractActivateTime && subContractActivateTime < nextSubContractAppearTime)
					{
						nextSubContractAppearTime = subContractActivateTime;
					}

					// The disappear push fires the manager's notice time before the contract
					// disappears.
					subContractActivateTime = pSubContract.GetDisappearTime() - subContractsOnScreenNotifyTime;
					if (nextSubContractActivateTime < subContractActivateTime && subContractActivateTime < nextSubContractDisappearTime)
					{
						nextSubContractDisappearTime = subContractActivateTime;
					}
				}
			}
		}
		// Push delays are absolute times minus now. Example: an appear time of 5000 at time 4900
		// gives a push in 100 s.
		if (nextSubContractAppearTime != uint.MaxValue)
		{
			notifications.Add(new SLocalPush(new XString(string.Format(ResString("IDS_PUSH_SUB_CONTRACT_APPEARED"))), (int)(nextSubContractAppearTime - curTime)));
		}
		if (nextSubContractDisappearTime != uint.MaxValue)
		{
			notifications.Add(new SLocalPush(new XString(string.Format(ResString("IDS_PUSH_SUB_CONTRACT_WILL_DISAPPEAR"))), (int)(nextSubContractDisappearTime - curTime)));
		}
	}

	/// <summary>
	/// Fills the screen grey, then draws the tiles at twice their size row by row from the map
	/// origin. Items and scan effects come next with the same origin, and the base children (HUD,
	/// dialogs) last, on top.
	/// </summary>
	public override void Paint(ref ICGraphics2d g2d)
	{
		if (!IsVisible())
		{
			return;
		}

		CDrawUtil.FillRect(0, 0, WindowApp.Width(), WindowApp.Height(), new Color_A8R8G8B8(255, 102, 102, 102).color);
		int x = m_x;
		int y = m_y;

		if (m_gpsTiles.Size() > 0)
		{
			for (int j = 0; j < m_tileCountY; j++)
			{
				ICRenderSurface img = null;
				for (int i = 0; i < m_tileCountX; i++)
				{
					// Tiles are indexed row-major. Example: with 4 columns, row 2 column 1 is tile
					// 9. Missing tiles are skipped, so a partly loaded map draws what it has.
					int n = (j * m_tileCountX) + i;
					if (n < m_gpsTiles.Size())
					{
						img = m_gpsTiles.ElementAt(n);
						App.DGH().DrawImageScaled(img, 2, 2, x, y, 1f, 0, 0, 0.0f, 0);
						// Each tile is drawn at twice its image size, so the next column starts
						// twice its width further on.
						x += Window.ImageWidth(img) * 2;
					}
				}
				x = m_x;
				y += Window.ImageHeight(img) * 2;
			}
		}
		// Items draw in m_items order, so later items paint over earlier ones.
		for (int i = 0; i < m_items.Size(); ++i)
		{
			m_items.ElementAt(i).Paint(ref g2d, m_x, m_y);
		}
		m_pGPSScan.Paint(m_x, m_y);

		base.Paint(ref g2d);
	}

	/// <summary>
	/// The per-frame order is: clamp the position, check news, update items, start any requested
	/// glide, then sample the finger speed or run the scroll, round the origin, run idle popups,
	/// and save if flagged.
	/// </summary>
	public override void Update()
	{
		int deltaTimeMs = WindowApp.DeltaTimeMS();

		CheckMapPosBounds();
		CheckNews();

		// Items update before the attraction check, so a glide requested during their update
		// starts this same frame.
		for (int i = 0; i < m_items.Size(); ++i)
		{
			CGPSItem items = m_items[i];
			items.Update(deltaTimeMs);
		}

		for (int i = 0; i < m_attractableItems.Size(); ++i)
		{
			float speed = m_attractableItems[i].AttractSpeed();

			if (speed > 0)
			{
				// The target puts the item's centre at the screen centre. It is then clamped so
				// the map edge never enters the screen; an item near the edge is brought only as
				// close to centre as the map allows.
				m_target.x = -m_attractableItems[i].GetRect().GetCenterX() + WindowApp.Width() / 2;
				m_target.y = -m_attractableItems[i].GetRect().GetCenterY() + WindowApp.Height() / 2;


				// Example: a 1600 px map on an 800 px screen keeps the target x in [-800, 0], so
				// an item centred at x 100, which asks for +300, ends at 0.
				m_target.x = MathLib.Clamp<float>(m_target.x, -(m_width - WindowApp.Width()), 0);
				m_target.y = MathLib.Clamp<float>(m_target.y, -(m_height - WindowApp.Height()), 0);

				float dx = m_target.x - m_x;
				float dy = m_target.y - m_y;

				// The speed is set so that both axes arrive together in about 1 / attract-speed
				// seconds. Example: dx = 400 with 0.2 gives 80 px/s, about 5 s; with the camera's
				// 1.1 it is under a second.
				m_speed.x = MathLib.Abs(dx * speed);
				m_speed.y = MathLib.Abs(dy * speed);
				m_mapPos.x = m_x;
				m_mapPos.y = m_y;

				// The request is used up here, so each SetAttractSpeed call starts one glide. If
				// several items ask in one frame, the last one in the list wins.
				m_attractableItems[i].SetAttractSpeed(0f);

				SetScrollState(EScrollState.SCROLL_ATTRACTION);
			}
		}

		// While a finger is down, the scroll state is held at NONE and only the fling speed is
		// sampled.
		if (m_pointerEventHandled)
		{
			SetScrollState(EScrollState.SCROLL_NONE);
			// While a finger is down, the fling speed is the map movement since last frame in
			// px/ms. It is clamped to ±1 px/ms, so a 40 px jump in 16 ms becomes 1.0, not 2.35.
			m_inertiaSpeed = m_mapPos.Sub(m_lastMapPos).Div(deltaTimeMs + 1);
			m_inertiaSpeed.x = MathLib.Clamp(m_inertiaSpeed.x, -1.0f, 1.0f);
			m_inertiaSpeed.y = MathLib.Clamp(m_inertiaSpeed.y, -1.0f, 1.0f);
		}
		else
		{
			UpdateScroll();
		}

		// This must be taken after the scroll step and before rounding. The next frame's fling
		// speed is the difference between two unrounded positions.
		m_lastMapPos = m_mapPos;
		// Rounding down to an even pixel keeps the origin on the grid of the tiles, which Paint
		// draws at twice their size. Both signs round down: 7 gives 6 and -7 gives -8.
		m_x = (int)((int)m_mapPos.x & 0xFFFFFFFE);
		m_y = (int)((int)m_mapPos.y & 0xFFFFFFFE);

		App.AchievementManager().Update();
		App.ChallengeManager().Update();

		// Idle popups only run while the map is focused and no dialog state is pending. Any other
		// frame resets the idle timer.
		if (IsFocused() && m_state == (int)EMapState.STATE_NONE)
		{
			m_timeActive += (uint)deltaTimeMs;
			bool isVersionUpdated = DRADARIA_Player.GetInstance().IsGameVersionNew();
			bool isFirstGameStarted = DRADARIA_Player.GetInstance().IsFirstGameStart();
			
			// "What's new" waits until the map has been idle and focused for 200 ms. It returns
			// early so no other popup opens in the same frame.
			if (m_timeActive > 200)
			{
				if (isVersionUpdated || isFirstGameStarted)
				{
					ShowWhatsNewDialog();
					return;
				}
			}

			App.AchievementManager().Update();
			App.ChallengeManager().Update();

			// Bonuses wait for 2 s of idle focus. Leaving idle resets m_timeActive below.
			if (m_timeActive >= 2000)
			{
				HandleBonuses(deltaTimeMs);
			}

			
			if (!App.TutorialManager().IsPlayerInTutorial() && m_needToShowRocketLauncherIntro)
			{
				// The flag is cleared and saved before the intro is shown, so the intro appears
				// once even if the app is stopped.
				m_needToShowRocketLauncherIntro = false;
				ShowRocketLauncherInroduce();
				m_needSave = true;
			}
		}
		else
		{
			m_timeActive = 0;
		}
		// Saving at the end of the frame writes every change flagged during it at once.
		if (m_needSave)
		{
			Save();
		}
	}

	public override void OnGetFocus()
	{
	}

	/// <summary>
	/// Rebuilds the push list on shutdown, the same as on pause.
	/// </summary>
	public override void Shutdown()
	{
		SetupLocalPushNotifications();
	}

	public override void OnPause()
	{
		SetupLocalPushNotifications();
	}

	public override void OnCommand(ref Event e)
	{
		// While time is stopped, only the test-location commands and the map refresh command are
		// handled. Everything else, including dialog buttons, is dropped.
		if (App.TimeSpeed() == 0f &&
			e.m_cmd != GlobalEventIds.EventId_StartTestLocation01 && e.m_cmd != GlobalEventIds.EventId_StartTestLocation02 && e.m_cmd != GlobalEventIds.EventId_StartTestLocation03 &&
			e.m_cmd != GlobalEventIds.EventId_StartTestLocation04 && e.m_cmd != GlobalEventIds.EventId_StartTestLocation05 && e.m_cmd != GlobalEventIds.EventId_StartTestLocation06 &&
			e.m_cmd != GlobalEventIds.EventId_StartTestLocation07 && e.m_cmd != GlobalEventIds.EventId_UpdateMapItems)
		{
			return;
		}

		switch (e.m_cmd)
		{
			// Does nothing unless the local user is authenticated on the network Init's login
			// targets. It then opens the friends window on the saved tab if a bar or cooperation
			// click is pending, or else the friend picker if a targeting click is pending, and
			// clears that flag.
			case 3:
			{
				CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
				if (!localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE))
				{
					return;
				}
				if (m_barClicked)
				{
					CFriendsWindow friendsWindow = new CFriendsWindow();
					friendsWindow.SetTab(m_friendTabType);
					Parent().AddModal(friendsWindow);
					m_barClicked = false;
					return;
				}
				if (m_targettingClicked)
				{
					ShowSelectFriendDialog();
					m_targettingClicked = false;
				}
			}
			break;

			case GlobalEventIds.EventId_StartTestLocation07:
				StartTestLocation("Skyscraper");
				break;
			case GlobalEventIds.EventId_StartTestLocation06:
				StartTestLocation("Bridge");
				break;
			case GlobalEventIds.EventId_StartTestLocation05:
				StartTestLocation("Docks2");
				break;
			case GlobalEventIds.EventId_StartTestLocation04:
				StartTestLocation("Docks1");
				break;
			case GlobalEventIds.EventId_StartTestLocation03:
				StartTestLocation("OldTown");
				break;
			case GlobalEventIds.EventId_StartTestLocation02:
				StartTestLocation("DownTown2");
				break;
			case GlobalEventIds.EventId_StartTestLocation01:
				StartTestLocation("DownTown1");
				break;

			// The OK command. Every dialog here that uses 0x255FE8FF on a button ends up in
			// OnOkCommand.
			case 0x255FE8FF:
				OnOkCommand();
				break;

			// Pops the back story dialog first. A login then starts only when the network is
			// available and the user is not yet authenticated.
			case 1034293593u:
			{
				PopLastQueueDialog();
				if (!App.Instance().m_NetworkCheck.IsAvailable())
				{
					return;
				}
				CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
				if (localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE))
				{
					return;
				}
				App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_AfterTutorial, true);
			}
			break;

			// Only a first parameter of 0 marks all news read; any other value is ignored.
			case 1558744371u:
			{
				if (e.ParamsUint(0) != 0)
				{
					return;
				}
				if (!GlobalFunctions.CHECK(App.NewsFeedManager() != null, "Invalid NewsFeedManager"))
				{
					return;
				}
				App.NewsFeedManager().MarkAllMessagesAsRead();
			}
			break;

			case GlobalEventIds.EventId_ViewChallengesButton:
			{
				CFriendsWindow friendsWindow = new CFriendsWindow();
				friendsWindow.SetTab(CFriendsWindow.ETabType.TAB_TYPE_COOPERATION);
				App.GameLayer().AddModal(friendsWindow);
			}
			break;

			// Only the first selected friend is used. The targeting mission goes on
			// m_selectedCamera with m_pLastInstantInformant, runs the usual camera checks, and
			// glides the map there. The picker is closed whether or not a friend was picked.
			case GlobalEventIds.EventId_TargettingMissionFriendSelected:
			{
				CIncentivizedWindow friendsDialog = (CIncentivizedWindow)e.m_params[0];
				CVector<int> selectedIds = friendsDialog.GetSelectedIds();
				if (selectedIds.Size() > 0)
				{
					int userId = selectedIds.ElementAt(0);
					m_selectedCamera.SetTargettingMissionOnCamera(m_pLastInstantInformant, userId, false, false);
					m_pLastInstantInformant.OnBountyGiven(m_selectedCamera.GetUniqueId());
					OnCameraSelected(m_selectedCamera);
					m_selectedCamera.SetAttractSpeed(CAMERA_ATTRACTION_SPEED);
				}
				friendsDialog.Close();
			}
			break;

			case 2535475076u:
				CApplet.GetInstance().backKeyExit = true;
				break;

			case GlobalEventIds.EventId_UpdateMapItems:
				UpdateMapItems();
				break;

			case GlobalEventIds.EventId_StartFriendGatedMission:
				ShowBeforeFriendsGatedMission();
				break;

			case GlobalEventIds.EventId_GPSMapDialogCancel:
				OnCancelCommand();
				break;

			// Parameter 0 carries the weapon category that MakePlayerWeaponCategoryCheck attached
			// to the extra button.
			case GlobalEventIds.EventId_GPSMapDialogExtra:
				OnBuyCommand((int)e.ParamsUint(0));
				break;
		}
	}

	private void OnOkCommand()
	{
		// The finished dialog is popped first. If more are queued, the next one is shown and the
		// state machine waits until the last one is closed.
		PopLastQueueDialog();
		if (ShowNextQueueDialog())
		{
			return;
		}

		switch ((EMapState)m_state)
		{
			case EMapState.STATE_NONE:
				break;

			// Accepting the rating marks it on the player, logs it and launches the rating flow.
			case EMapState.STATE_RATE_ME_DIALOG:
				SetState(EMapState.STATE_NONE);
				DRADARIA_Player.GetInstance().OnRateMeAccepted();
				CGameAnalytics.logGameRated(true);
				App.DGH().LaunchRateMe();
				break;

			// Closing a bounty dialog or the last mission prior dialog opens the before-hunt
			// dialog for m_selectedCamera.
			case EMapState.STATE_BOUNTY:
			case EMapState.STATE_MISSION_PRIOR_DIALOGS:
				ShowBeforeHuntDialog();
				break;

			// The state is not reset here, and StartHunt flushes any queued story dialogs.
			case EMapState.STATE_BEFORE_HUNT_DIALOG:
				StartHunt(m_selectedCamera);
				break;

			// Adds AMMO_PACKS_GIFT_IN_MISSION (2) to the ammo of type "pistol". If that ammo is
			// missing, the state stays STATE_AMMO.
			case EMapState.STATE_AMMO:
			{
				int ammoPacksCount = AMMO_PACKS_GIFT_IN_MISSION;
				CAmmo pAmmo = App.AmmoManager().GetAmmoByType("pistol");
				if (!GlobalFunctions.CHECK(pAmmo != null, "Can't find default handgun's ammo"))
				{
					return;
				}
				DRADARIA_Player.GetInstance().IncAmmo(pAmmo, ammoPacksCount);
				SetState(EMapState.STATE_NONE);
			}
			break;

			// OK on the energy warning opens the energy tab of the shop.
			case EMapState.STATE_ENERGY_CHECK:
				SetState(EMapState.STATE_NONE);
				ShowShop(CShopWindow.ETab.TAB_ENERGY);
				CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_POPUP);
				break;

			// Closing the last start or bounty dialog glides the map to m_selectedCamera.
			case EMapState.STATE_MISSION_START_DIALOGS:
			case EMapState.STATE_BOUNTY_PRIOR_DIALOGS:
				m_selectedCamera.SetAttractSpeed(CAMERA_ATTRACTION_SPEED);
				SetState(EMapState.STATE_NONE);
				break;

			case EMapState.STATE_BUY_INFORMANT_DIALOG:
			{
				// In the tutorial, the tutorial informant is given free when money is short, so
				// the tutorial cannot get stuck.
				bool isBought = m_selectedInstantInformant.Buy();
				SetState(EMapState.STATE_NONE);
				if (!isBought)
				{
					if (App.TutorialManager().IsTutorialInstantInformant(m_selectedInstantInformant.GetId()))
					{
						SetState(EMapState.STATE_BUY_INFORMANT_FREE_DIALOG);
						m_selectedInstantInformant.BuyFree();
						ShowMessage("IDS_TUTORIAL_TITLE", ResString("IDS_TUTORIAL_INFORMANT_NO_MONEY"), "IDB_DIALOG_TELEPHONE", null);
						WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_InstantInformantBought, null, null, null);
						Save();
						return;
					}
					ShowLowMoneyDialog();
					return;
				}
				// After a successful purchase, the selection is run again, now as a bought
				// informant, so a bounty can be handed out at once.
				OnGPSInstantInformantSelected(m_selectedInstantInformant);
				WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_InstantInformantBought, null, null, null);
				Save();
			}
			break;

			// Closing the free-informant message carries on as if the informant had been bought.
			case EMapState.STATE_BUY_INFORMANT_FREE_DIALOG:
				SetState(EMapState.STATE_NONE);
				OnGPSInstantInformantSelected(m_selectedInstantInformant);
				break;

			// OK on the low-money dialog (its BUY button) opens the credits tab.
			case EMapState.STATE_LOW_MONEY_DIALOG:
				SetState(EMapState.STATE_NONE);
				ShowShop(CShopWindow.ETab.TAB_CREDITS);
				CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_POPUP);
				break;

			// OK on the friend-gated before-hunt dialog starts that hunt.
			case EMapState.STATE_BEFORE_FRIENDS_GATED_MISSION_DIALOG:
				SetState(EMapState.STATE_NONE);
				StartNextFriendGatedMission();
				break;

			default:
				SetState(EMapState.STATE_NONE);
				break;
		}
	}

	private void OnCancelCommand()
	{
		switch ((EMapState)m_state)
		{
			case EMapState.STATE_RATE_ME_DIALOG:
				CGameAnalytics.logGameRated(false);
				SetState(EMapState.STATE_NONE);
				break;

			// Cancelling a mission prior dialog drops the rest of the chain, so no before-hunt
			// dialog follows.
			case EMapState.STATE_MISSION_PRIOR_DIALOGS:
				FlushDialogsQueue();
				SetState(EMapState.STATE_NONE);
				break;

			// This is reached by the OK button of the ammo warnings, whose commands are crossed.
			// It returns early so the queued dialog is not popped and the camera is selected again
			// past the ammo check.
			case EMapState.STATE_AMMO_CHECK:
				SetState(EMapState.STATE_NONE);
				m_ammoWarningIgnored = true;
				OnCameraSelected(m_selectedCamera);
				return;

			default:
				SetState(EMapState.STATE_NONE);
				break;
		}
		// For the states that reach here, the closed story dialog is removed and the next queued
		// one, if any, is shown.
		PopLastQueueDialog();
		ShowNextQueueDialog();
	}

	/// <summary>
	/// Handles the third-position extra button; which shop opens depends on the warning that set
	/// m_state.
	/// </summary>
	private void OnBuyCommand(int weaponCategory)
	{
		switch ((EMapState)m_state)
		{
			// The ammo button of an ammo or tranquillizer-ammo warning opens the ammo tab.
			case EMapState.STATE_AMMO_CHECK:
			case EMapState.STATE_TRANQ_CHECK_AMMO:
				SetState(EMapState.STATE_NONE);
				ShowShop(CShopWindow.ETab.TAB_AMMO);
				CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_POPUP);
				break;

			case EMapState.STATE_INFORMANT_SEARCHING_DIALOG:
			{
				SetState(EMapState.STATE_NONE);
				// Paying to skip the search. On success the state is saved and the informant is
				// selected again, so it can hand out its bounty.
				bool isBought = m_selectedInstantInformant.BuyInfoFaster();
				if (!isBought)
				{
					ShowLowMoneyDialog();
					return;
				}
				Save();
				OnGPSInstantInformantSelected(m_selectedInstantInformant);
			}
			break;

			// Weapon buttons of the tranquillizer, range and permitted-weapon warnings all open
			// the weapons tab.
			case EMapState.STATE_TRANQ_CHECK_WEAPON:
				SetState(EMapState.STATE_NONE);
				ShowShop(CShopWindow.ETab.TAB_WEAPONS);
				CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_POPUP);
				break;

			// Opens the shop on the priciest weapon of the category the warning asked for.
			case EMapState.STATE_SHOW_SHOP_WITH_MOST_EXPENSIVE_WEAPON_IN_CATEGORY:
			{
				SetState(EMapState.STATE_NONE);
				CDH_Weapon pMostExpensiveWeapon = GetMostExpensiveWeaponInCategory(weaponCategory);
				if (!GlobalFunctions.CHECK(pMostExpensiveWeapon != null, "You dhould add at least one paid weapon to category"))
				{
					return;
				}
				ShowShopWithWeapon(ref pMostExpensiveWeapon);
				CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_POPUP);
			}
			break;

			// Opens the credits tab with the shop's extra open call turned on.
			case EMapState.STATE_LOW_MONEY_DIALOG:
				SetState(EMapState.STATE_NONE);
				ShowShop(CShopWindow.ETab.TAB_CREDITS, true);
				CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_POPUP);
				break;

			default:
				SetState(EMapState.STATE_NONE);
				break;
		}
	}

	public override void OnEnterBackground()
	{
		m_appResumesCount++;
	}

	/// <summary>
	/// Attraction speeds are the fraction of the remaining distance covered per second, read in
	/// Update. A higher value glides faster.
	/// </summary>
	public const float INFORMANT_ATTRACTION_SPEED = 0.2f;
	public const float HAUNT_ATTRACTION_SPEED = 0.2f;
	public const float CAMERA_ATTRACTION_SPEED = 1.1f;
	public const int AD_SHOW_DELAY = 3000;
	/// <summary>
	/// Added to the "pistol" ammo when OK closes a dialog in STATE_AMMO.
	/// </summary>
	public const int AMMO_PACKS_GIFT_IN_MISSION = 2;
	/// <summary>
	/// Scaled by App.Scale(). Example: at scale 2, the map must move 30 px from the press position
	/// on either axis before the press stops counting as a tap.
	/// </summary>
	public const int MAX_DRAG_DELTA = 15;
	public const int RATE_ME_CASH_COUNT = 1000;
	
	/// <summary>
	/// Set by the constructor and cleared by Dispose. GetInstance returns null outside that window.
	/// </summary>
	private static DRADARIA_GPSMap m_instance = null;
	/// <summary>
	/// Static, so it stays false for the rest of the process after the first Load.
	/// </summary>
	private static bool m_isFirstLoading = true;

	/// <summary>
	/// Every map item that is drawn, updated, saved and hit-tested. Its order fixes paint order,
	/// tap priority and Save/Load order.
	/// </summary>
	private CVector<CGPSItem> m_items = new CVector<CGPSItem>();
	private CVector<CGPSMissionInformant> m_missionInformants = new CVector<CGPSMissionInformant>();
	/// <summary>
	/// One vector per alternative story line. The slots stay null until
	/// CreateAlternativeStoryLineInformants fills them.
	/// </summary>
	private CVector<CGPSMissionInformant>[] m_alternatinveInformants = new CVector<CGPSMissionInformant>[(int)EAlternativeStoryLine.ALTERNATIVE_STORY_COUNT];
	/// <summary>
	/// All instant informants, used for push times, bounty completion and unlock-level checks.
	/// </summary>
	private CVector<CGPSInstantInformant> m_instantInformants = new CVector<CGPSInstantInformant>();
	private CVector<CGPSHaunt> m_haunts = new CVector<CGPSHaunt>();
	/// <summary>
	/// The items whose attraction requests Update reads: haunts, their cameras, and mission and
	/// instant informants.
	/// </summary>
	private CVector<CGPSItem> m_attractableItems = new CVector<CGPSItem>();
	private XString m_lastBossName = new XString();

	private string HAUNT_CONFIG = "res/common/configs/haunts.xml";

	/// <summary>
	/// Sets defaults, reads the map size, creates the scan painter and the window queue, and
	/// registers the prefetched managers. Map items are only created later, in Init.
	/// </summary>
	public DRADARIA_GPSMap()
		: base(false, false, false, true, false)
	{
		m_x = 0;
		m_y = (int)MENU_TITLE_Y;
		m_scanStarted = false;
		m_pGPSScan = null;

		m_state = (int)EMapState.STATE_NONE;
		m_timeActive = 0;
		m_ambushItem = null;
		m_rateMeShowed = false;
		m_active = false;
		m_ammoWarningIgnored = false;

		m_selectedInstantInformant = null;
		m_selectedCamera = null;
		m_pressedItem = null;
		m_dragCounted = true;

		m_showFeaturedInstall = true;

		m_appResumesCount = 0;

		m_pLastInstantInformant = null;
		m_pTargettingInformant = null;

		m_fiveDayBonusTeaserDelay = 0;

		m_lastFriendGatedMission = null;
		m_lastBossType = null;

		m_needSave = false;

		m_prefetchedManagerLoadStep = 0;

		m_currentChallengeDay = -1;

		m_friendTabType = CFriendsWindow.ETabType.TAB_TYPE_GUILD;
		m_pWindowQueue = null;
		m_needToShowRocketLauncherIntro = true;
		SetFlag(64, true);
		LoadTiles();
		m_pGPSScan = new DRADARIA_GPSScan();
		SetScrollState(EScrollState.SCROLL_NONE);

		// The instance is published before the window queue and managers are set up.
		m_instance = this;

		m_pWindowQueue = new CWindowQueue();
		AddToFront(m_pWindowQueue);
		InitPrefetchedManager();
	
	}

	/// <summary>
	/// The number of tiles the grid expects. Paint draws only as many as AddMapPatch has supplied.
	/// </summary>
	public int GetTilesCount()
	{
		return m_tileCountX * m_tileCountY;
	}

	public int GetX()
	{
		return m_x;
	}

	public int GetY()
	{
		return m_y;
	}

	public int GetWidth()
	{
		return m_width;
	}

	public int GetHeight()
	{
		return m_height;
	}

	public void SetActive(bool active)
	{
		m_active = active;
	}

	public int GetPrefetchedManagerCount()
	{
		return m_pPrefetchedManager.Size();
	}

	public static DRADARIA_GPSMap GetInstance()
	{
		return m_instance;
	}

	public override void Init()
	{
		// Init runs once per instance, and Dispose resets this flag. Item creation order matters
		// here because Load and Save walk m_items in this order.
		if (m_initialized)
		{
			return;
		}
		m_initialized = true;

		// Create stationary items
		CreateBar();
		CreateShop();
		CreateNetwork();
		CreateInstantInformants();
		CreateHaunts();
		CreateInformants();
		CreateZombiesPromoIcon();
		CreateCooperationIcon();
		CreateAchievementsIcon();
		CreateLeaderboardsIcon();

		// Load saved states
		Load();

		// push energy out of range counter
		if (DRADARIA_Player.GetInstance().GetThisGameSessionBounties() > 0 && DRADARIA_Player.GetInstance().GetEnergy() < 3)
		{
			// Example: two bounties this session with energy 2 count one out-of-energy time, while
			// energy 3 counts none.
			DRADARIA_Player.GetInstance().GetGameStats().AddOutOfEnergyTimes(1);
		}

		// A finished hunt is anything but RESULT_FAIL with a valid camera id. StartHunt sets FAIL
		// in advance, so an abandoned hunt counts as failed.
		bool hasLastHuntBeenSucceeded = DRADARIA_Player.GetInstance().GetLastHuntResult() != EHuntResult.RESULT_FAIL &&
											DRADARIA_Player.GetInstance().GetLastHuntCameraId() >= 0;
		// The level-up flag is read from the hunting info the finished hunt left behind.
		bool hasPlayerLevelUp = App.HuntingInfo().IsPlayerLevelUp();
		// Only one shop or window is opened after a hunt. The tutorial's request comes first, then
		// a level-up weapon, then the gated-weapon offer, then ammo.
		if (App.TutorialManager().IsShowShop())
		{
			ShowShop(App.TutorialManager().GetCurrentShopTab());
			CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_MISSION_END);
		}
		else if (App.TutorialManager().IsShowHome())
		{
			ShowNetwork();
		}
		else if (hasPlayerLevelUp)
		{
			// The unlocked weapon shown is picked by credit price first and points price second.
			CVector<int> unlockedWeaponIds = new CVector<int>();
			App.WeaponsManager().GetUnlockedWeaponsIdOnLevel(DRADARIA_Player.GetInstance().GetLvl(), ref unlockedWeaponIds);
			if (unlockedWeaponIds.Size() > 0)
			{
				int weaponId = GetMostExpensiveWeaponId(ref unlockedWeaponIds);
				ShowShopWithUnlockedWeapon(weaponId);
				CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_MISSION_END);
			}
		}
		else if (!hasLastHuntBeenSucceeded && App.HuntingInfo().IsWeaponGated())
		{
			// The gated offer only opens the shop when the player does not yet have the category's
			// priciest weapon.
			CDH_Weapon pMostExpensiveWeapon = GetMostExpensiveWeaponInCategory(App.HuntingInfo().GetWeaponGatedCategory());
			if (!GlobalFunctions.CHECK(pMostExpensiveWeapon != null, "You dhould add at least one paid weapon to category"))
			{
				// Returning here skips the rest of Init, including the HUD, the informant update
				// and the save.
				return;
			}
			if (!pMostExpensiveWeapon.isAvailable())
			{
				ShowShopWithWeapon(ref pMostExpensiveWeapon);
			}
		}
		else if (hasLastHuntBeenSucceeded && 
			App.DGH().GetGamePlayManager().GetWeapon01().GetActiveAmmo() != null &&
			App.DGH().GetGamePlayManager().GetWeapon02().GetActiveAmmo() != null)
		{
			// The ammo tab opens after a success only when both held weapons have an active ammo
			// type.
			ShowShop(CShopWindow.ETab.TAB_AMMO);
			CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_MISSION_END);
		}

		// Log result of hunt. should go after shop becaue some of gpsmap items are updated by LYTICS params
		if (DRADARIA_Player.GetInstance().GetLastHuntResult() == EHuntResult.RESULT_FAIL &&
			DRADARIA_Player.GetInstance().GetLastHuntCameraId() >= 0)
		{
			if (!hasLastHuntBeenSucceeded)
			{
				int cameraId = DRADARIA_Player.GetInstance().GetLastHuntCameraId();
				CGPSHauntCamera camera = GetCameraById(cameraId);
				CGPSHuntingItem pHuntingItem = camera.GetGPSHuntingItem();
				XString itemName = new XString();
				if (pHuntingItem != null)
				{
					if (pHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_BOUNTY)
					{
						int bountyType = ((CGPSBounty)pHuntingItem).GetBountyType();
						CBountyManager.SBountyGeneralInfo pBounty = App.BountyManager().GetInfo(bountyType);
						itemName = pBounty.name;
					}
					else
					{
						// Missions are named by id for analytics. Example: mission 12 gives
						// "mission_12".
						itemName = XString.Format("mission_{0}", pHuntingItem.GetMissionId());				
					}
				}
				
				CGameAnalytics.logMissionFailed(App.HuntingInfo().GetMissionId(), itemName);
			}
			
			if (App.TutorialManager().IsPlayerInTutorial() && !DRADARIA_Player.GetInstance().HasAnyAmmo())
			{
				// A tutorial player left with no ammo after a failure gets 1 ammo for the first
				// weapon slot.
				DRADARIA_Player.GetInstance().SetAmmoForWeaponId(App.DGH().GetGamePlayManager().GetWeapon01().getId(), 1);
			}
		}
		if (DRADARIA_Player.GetInstance().GetLastHuntResult() != EHuntResult.RESULT_FAIL &&
			DRADARIA_Player.GetInstance().GetLastHuntCameraId() >= 0)
		{
			// On success, the camera recorded by StartHunt gets the result applied. The player is
			// told of finished missions, and informants whose bounty was on this camera are told
			// of completed bounties.
			int cameraId = DRADARIA_Player.GetInstance().GetLastHuntCameraId();
			CGPSHauntCamera camera = GetCameraById(cameraId);
			CGPSHuntingItem pHuntingItem = camera.GetGPSHuntingItem();
			if (pHuntingItem != null)
			{
				if (pHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_MISSION)
				{
					// A finished mission is reported to the player and logged as unlocking this
					// camera.
					DRADARIA_Player.GetInstance().OnMissionFinished(pHuntingItem.GetMissionId());
					CGameAnalytics.logCameraUnlocked(camera.GetUniqueId());
				}
				else if (pHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_BOUNTY)
				{
					// Every instant informant whose bounty sat on this camera is marked completed.
					for (int inIndex = 0; inIndex < m_instantInformants.Size(); ++inIndex)
					{
						CGPSInstantInformant pInformant = m_instantInformants[inIndex];
						if (pInformant.GetBountyCameraId() == cameraId)
						{
							pInformant.OnBountyCompleted();
						}
					}
				}
				camera.HasTargettingMission(); // to finish targetting
				camera.OnCameraBountyComplete();
				// The camera id is reset so the same result is not handled again on the next Init.
				DRADARIA_Player.GetInstance().SetLastHuntCameraId(-1);
			}
		}


		// Handle try move to tutorial from map
		if (App.TutorialManager().IsAutoStartMission())
		{
			// The tutorial mission starts directly from Init, so no HUD is created on this path.
			StartTutorialMission();
		}
		else
		{
			// Create hud
			m_pGPSHud = new DRADARIA_GPSHud(false);
			// The HUD sits just below the title bar.
			m_pGPSHud.SetPos(0, GetTitleBarHeight());
			AddToFront(m_pGPSHud);
			CheckGameCenterAccounts();
		}

		// The informants are set after Load, since their visibility depends on restored mission
		// state.
		UpdateMissionInformants();

		// The challenge manager and the map are both saved after the hunt result has been applied.
		App.ChallengeManager().Save();
		Save();

		// Tutorial players get the tutorial's init message instead of the new-challenges check.
		if (App.TutorialManager().IsPlayerInTutorial())
		{
			App.TutorialManager().ShowStateInitMessage();
		}
		else
		{
			CheckForNewChallenges();
		}

		// Pending login actions from before the hunt are dropped, so a later login does not open
		// an old window.
		m_barClicked = false;
		m_targettingClicked = false;
	}

	/// <summary>
	/// The two alternative story lines, plus a count used to size and walk
	/// m_alternatinveInformants.
	/// </summary>
	private enum EAlternativeStoryLine
	{
		ALTERNATIVE_STORY_BRIDGE,
		ALTERNATIVE_STORY_CLUB,
		ALTERNATIVE_STORY_COUNT
	};

	/// <summary>
	/// Hides every informant in the vector. UpdateMissionInformants always calls this before
	/// choosing the one to show.
	/// </summary>
	private void HideAllInformantsImpl(CVector<CGPSMissionInformant> pVec)
	{
		GlobalFunctions.ASSERT(pVec != null, "Pointer must be valid");
		for (int inIndex = 0; inIndex < pVec.Size(); ++inIndex)
		{
			pVec[inIndex].SetVisible(false);
		}
	}

	private void UnhideInformantImpl(CVector<CGPSMissionInformant> pVec)
	{
		GlobalFunctions.ASSERT(pVec != null, "Pointer must be valid");

		int minMissionId = int.MaxValue;
		CGPSMissionInformant pLastInformant = null;
		for (int inIndex = 0; inIndex < pVec.Size(); ++inIndex)
		{
			// From each story line, only the available informant with the lowest mission id is
			// shown. If none is available, all stay hidden.
			if (pVec[inIndex].IsAvailable() && pVec[inIndex].GetMissionId() < minMissionId)
			{
				pLastInformant = pVec[inIndex];
				minMissionId = pVec[inIndex].GetMissionId();
			}
		}
		// Example: available mission ids 7, 3 and 5 show the one with 3. On equal ids the first
		// one in the vector is kept, since the comparison is strict.
		if (pLastInformant != null)
		{
			pLastInformant.SetVisible(true);
		}
	}

	/// <summary>
	/// Each story line ends with at most one visible informant, chosen by the lowest available
	/// mission id.
	/// </summary>
	private void UpdateMissionInformants()
	{
		HideAllInformantsImpl(m_missionInformants);
		UnhideInformantImpl(m_missionInformants);

		for (int ASLIndex = 0; ASLIndex < (int)EAlternativeStoryLine.ALTERNATIVE_STORY_COUNT ; ++ASLIndex)
		{
			HideAllInformantsImpl(m_alternatinveInformants[ASLIndex]);
			// Alternative story lines stay hidden for the whole tutorial.
			if (!App.TutorialManager().IsPlayerInTutorial())
			{
				UnhideInformantImpl(m_alternatinveInformants[ASLIndex]);
			}
		}

	}

	/// <summary>
	/// Saves after base disposal, frees tiles and items, releases manager resources, and clears the
	/// static instance and the init guard.
	/// </summary>
	public override void Dispose()
	{
		base.Dispose();
		Save();
		DGHelper.SAFE_DELETE_VECTOR<ICRenderSurface>(ref m_gpsTiles);
		m_pGPSScan = null;
		DGHelper.SAFE_DELETE_VECTOR<CGPSItem>(ref m_items);

		ReleasePrefetchedManagerResource();
		m_instance = null;
		m_initialized = false;
	}

	/// <summary>
	/// Tiles must arrive in row-major order, since Paint places them by index. A null surface is
	/// refused.
	/// </summary>
	public void AddMapPatch(ICRenderSurface pSurface)
	{
		if (!GlobalFunctions.CHECK(pSurface != null, "Invalid surface pointer"))
		{
			return;
		}
		m_gpsTiles.AddElement(pSurface);
	}

	/// <summary>
	/// Turns touch events into map drags, taps and presses. Positions are converted to map
	/// coordinates by subtracting the drawn origin.
	/// </summary>
	public void OnPointerEvent(ref PointerEventController.Event e)
	{
		// Touch is ignored while any modal child is open or the game is paused.
		if (HasModalChild())
		{
			return;
		}

		if (App.TimeSpeed() == 0f)
		{
			return;
		}

		// Handle default events
		switch (e.m_eventType)
		{
			// Drag deltas go into the unrounded position; the clamp and rounding happen in the
			// next Update.
			case PointerEventController.event_type_t.EVENT_MOVE:
			{
				m_mapPos.x += e.m_delta.m_x;
				m_mapPos.y += e.m_delta.m_y;
				if (!m_dragCounted)
				{
					DRADARIA_Player.GetInstance().GetGameStats().AddMapDrags(1);
					m_dragCounted = true;
				}
				// The drag threshold is measured by how far the map has moved since the press, not
				// by the finger. Under 15 px scaled the press still counts as a tap, and the
				// pressed item is kept.
				if (MathLib.Abs(m_x - m_onClickX) < MAX_DRAG_DELTA * App.Scale() &&
					MathLib.Abs(m_y - m_onClickY) < MAX_DRAG_DELTA * App.Scale())
				{
					return;
				}
				else
				{
					if (m_pressedItem != null)
					{
						m_pressedItem.SetPressed(false);
						m_pressedItem = null;
					}
				}

			}
			break;

			case PointerEventController.event_type_t.EVENT_UP:
			{
				m_pointerEventHandled = false;
				m_dragCounted = true;
				m_pressedItem = null;
				// The fling uses the speed Update sampled while the finger was down.
				SetScrollState(EScrollState.SCROLL_INERTIA);
				
				// A release counts as a tap only if the map moved less than the drag threshold on
				// both axes. Only the first item in m_items that reports a hit gets OnClick.
				if (MathLib.Abs(m_x - m_onClickX) < MAX_DRAG_DELTA * App.Scale()
					&& MathLib.Abs(m_y - m_onClickY) < MAX_DRAG_DELTA * App.Scale())
				{
					for (int i = 0; i < m_items.Size(); ++i)
					{
						CGPSItem item = m_items.ElementAt(i);
						CGPSItem pCheckItem = null;
						// Hit tests take map coordinates, so the screen touch point is shifted by
						// the map origin.
						if (item.CheckHit(e.m_pos.m_x - m_x, e.m_pos.m_y - m_y, ref pCheckItem))
						{
							// The clicked item's pressed look is cleared right after its OnClick.
							pCheckItem.OnClick();
							pCheckItem.SetPressed(false);
							break;
						}
					}
				}
			}
			break;

			case PointerEventController.event_type_t.EVENT_DOWN:
			{
				// This flag makes Update track the finger speed instead of scrolling. The release
				// clears it and starts inertia from that speed.
				m_pointerEventHandled = true;
				m_onClickX = m_x;
				m_onClickY = m_y;

				// The drag is counted once per press: this is cleared on press and set by the
				// first move.
				m_dragCounted = false;
				// The first item hit in m_items order is shown pressed, and any previously pressed
				// item is released.
				for (int i = 0; i < m_items.Size(); ++i)
				{
					CGPSItem item = m_items.ElementAt(i);
					CGPSItem pCheckItem = null;
					if (item.CheckHit(e.m_pos.m_x - m_x, e.m_pos.m_y - m_y, ref pCheckItem))
					{
						if (m_pressedItem != null)
						{
							m_pressedItem.SetPressed(false);
						}
						m_pressedItem = pCheckItem;
						m_pressedItem.SetPressed(true);
						break;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Runs every Update. Each check returns at once when it has no news of its type.
	/// </summary>
	private void CheckNews()
	{
		CheckGiftReceivenews();
		CheckChallengeNews(ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE, "IDS_CHALLENGE_INVITE_DIALOG_TITLE", "IDS_CHALLENGE_INVITE_DIALOG_TEXT",
						   "IDS_CHALLENGE_MULTIPLE_INVITE_DIALOG_TITLE", "IDS_CHALLENGE_MULTIPLE_INVITE_DIALOG_TEXT");
		CheckChallengeNews(ENewsType.MESSAGE_TYPE_FRIEND_COMPLETED_CHALLENGE, "IDS_CHALLENGE_FRIEND_COMPLETED_POPUP_TITLE", "IDS_CHALLENGE_FRIEND_COMPLETED_POPUP_MESSAGE",
						   "IDS_CHALLENGE_COMPLETE_MULTIPLE_TITLE", "IDS_CHALLENGE_COMPLETE_MULTIPLE_TEXT");
	}

	/// <summary>
	/// Built from the player's shared before-hunt info. A friend id above -1 selects the friend-id
	/// constructor, otherwise the target user string is used. withCancel adds a LATER button that
	/// sends the cancel command.
	/// </summary>
	public static CBeforeTargettingDialog CreateBeforeTargettingDialog(bool withCancel = true)
	{
		DRADARIA_Player.SLastBeforeHuntInfo lastBeforeHuntInfo = DRADARIA_Player.GetInstance().LastBeforeHuntInfo();
		int targetUserId = lastBeforeHuntInfo.targetUserId;
		CStrWChar targetUserFBId = lastBeforeHuntInfo.targetFBUserId;

		CBeforeTargettingDialog dlg = null;
		if (targetUserId > -1)
		{
			dlg = new CBeforeTargettingDialog(targetUserId);
		}
		else
		{
			dlg = new CBeforeTargettingDialog(targetUserFBId);
		}

		if (lastBeforeHuntInfo.extraImageId != null)
		{
			dlg.SetExtraImageFromImageID(lastBeforeHuntInfo.extraImageId);
		}

		CFont desriptionFont = null;
		dlg.SetTitleText(new XString(CUtility.GetString(lastBeforeHuntInfo.titleText)));
		dlg.SetMessageText(lastBeforeHuntInfo.message, desriptionFont);

		if (withCancel)
		{
			dlg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.LATER, CDialogWindow.EDialogButton.BUTTON_NONE);
		}
		else
		{
			dlg.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
		}

		dlg.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogCancel, 0xFFFFFFFF);

		int money = lastBeforeHuntInfo.money;
		int xp = lastBeforeHuntInfo.xp;
		int energy = lastBeforeHuntInfo.energy;
		// Reward lines turn green when the hunting item has a bonus.
		eGameFont itemColor = lastBeforeHuntInfo.hasBonus ? eGameFont.FONT_ITEMS_22_GREEN : eGameFont.FONT_ITEMS_22_WHITE;

		// Get items list
		dlg.AddDownTextWithIcon("+" + money, "IDB_HUD_ICON_MONEY", false, true, itemColor);
		dlg.AddDownTextWithIcon("+" + xp, "IDB_HUD_ICON_EXP", false, true, itemColor);
		dlg.AddDownTextWithIcon("   " + ResString("IDS_DIALOG_COST") + ":", null, false, false, eGameFont.FONT_ITEMS_22_WHITE);
		dlg.AddDownTextWithIcon("" + energy, "IDB_HUD_ICON_ENERGY", false, false, eGameFont.FONT_ITEMS_22_WHITE);
		return dlg;
	}

	/// <summary>
	/// Reads the same shared before-hunt info. An image id takes priority over a ready surface, and
	/// the whole build sits inside a PushIndex(0)/PopIndex pair.
	/// </summary>
	public static CBeforeHuntDialog CreateBeforeHuntDialog(bool withCancel = true)
	{
		App.SurfaceManager().PushIndex(0);
		CBeforeHuntDialog dlg = new CBeforeHuntDialog();

		DRADARIA_Player.SLastBeforeHuntInfo lastBeforeHuntInfo = DRADARIA_Player.GetInstance().LastBeforeHuntInfo();
		if (lastBeforeHuntInfo.extraImageId != null)
		{
			dlg.SetExtraImageFromImageID(lastBeforeHuntInfo.extraImageId);
		}
		else if (lastBeforeHuntInfo.extraImage != null)
		{
			dlg.SetExtraImage(lastBeforeHuntInfo.extraImage);
		}
		dlg.SetTitleText(lastBeforeHuntInfo.titleText);
		dlg.SetMessageText(lastBeforeHuntInfo.message, null);

		if (withCancel)
		{
			dlg.SetButtons(
				CDialogWindow.EDialogButton.BUTTON_OK,
				CDialogWindow.EDialogButton.LATER,
				CDialogWindow.EDialogButton.BUTTON_NONE);
		}
		else
		{
			dlg.SetButtons(
				CDialogWindow.EDialogButton.BUTTON_OK,
				CDialogWindow.EDialogButton.BUTTON_NONE,
				CDialogWindow.EDialogButton.BUTTON_NONE);
		}
		dlg.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogCancel, 0xFFFFFFFF);

		int money = lastBeforeHuntInfo.money;
		int xp = lastBeforeHuntInfo.xp;
		int energy = lastBeforeHuntInfo.energy;
		eGameFont itemColor = lastBeforeHuntInfo.hasBonus ? eGameFont.FONT_ITEMS_22_GREEN : eGameFont.FONT_ITEMS_22_WHITE;

		// Get items list
		dlg.AddDownTextWithIcon("+" + money, "IDB_HUD_ICON_MONEY", false, true, itemColor);
		dlg.AddDownTextWithIcon("+" + xp, "IDB_HUD_ICON_EXP", false, true, itemColor);
		dlg.AddDownTextWithIcon(ResString("IDS_DIALOG_COST") + ":", null, false, true, eGameFont.FONT_ITEMS_22_WHITE);
		dlg.AddDownTextWithIcon("" + energy, "IDB_HUD_ICON_ENERGY", false, false, eGameFont.FONT_ITEMS_22_WHITE);

		App.SurfaceManager().PopIndex();
		return dlg;
	}

	public virtual void OnHauntSelected(CGPSHaunt pHaunt)
	{
		ShowMessage(pHaunt.GetScreenName(), pHaunt.GetDescription(), null, null);
		// The map glides to the haunt at haunt speed while its description is shown.
		pHaunt.SetAttractSpeed(HAUNT_ATTRACTION_SPEED);

	}

	/// <summary>
	/// Warns when the available ammo for the weapon's active ammo type is below numOfShots.
	/// Example: 2 rounds for a weapon that returns 3 opens the warning.
	/// </summary>
	private bool MakeLowAmmoCheck(CDH_Weapon weapon)
	{
		CAmmo pAmmo = weapon.GetActiveAmmo();
		int availableAmmoCount = DRADARIA_Player.GetInstance().GetAvailableAmmo(pAmmo);
		if (availableAmmoCount < weapon.numOfShots())
		{
			CDialogWindow notEnoughAmmoDialog = new CDialogWindow(true);
			notEnoughAmmoDialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
			notEnoughAmmoDialog.SetMessageText(XString.Format(ResString("IDS_MESSAGE_LOW_AMMO_IN_MAIN_WEAPON"), weapon.getName().ToChar()), null);
			// The AMMO button sends the extra command, which opens the ammo shop through
			// OnBuyCommand in STATE_AMMO_CHECK.
			notEnoughAmmoDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.AMMO);
			// The commands are crossed here: OK sends the cancel command and CANCEL sends the OK
			// command. OnCancelCommand in STATE_AMMO_CHECK then sets m_ammoWarningIgnored and
			// re-runs OnCameraSelected, so OK means "go on anyway".
			notEnoughAmmoDialog.SetButtonsCommands(GlobalEventIds.EventId_GPSMapDialogCancel, 0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogExtra);
			Parent().AddModal(notEnoughAmmoDialog);
			SetState(EMapState.STATE_AMMO_CHECK);
			return false;
		}
		return true;
	}

	private bool MakePlayerAmmoCheck()
	{
		// The flag is cleared first so that each fresh selection warns again. Only the re-entry
		// from OnCancelCommand skips the check.
		m_ammoWarningIgnored = false;
		CDialogWindow notEnoughAmmoDialog;
		if (!DRADARIA_Player.GetInstance().HasAmmoInBothWeapons() || !DRADARIA_Player.GetInstance().HasAnyAmmo())
		{
			notEnoughAmmoDialog = new CDialogWindow(true);
			notEnoughAmmoDialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
			if (!DRADARIA_Player.GetInstance().HasAnyAmmo())
			{
				notEnoughAmmoDialog.SetMessageText(ResString("IDS_MESSAGE_NO_AMMO"), null);
				// With no ammo at all, OK goes to OnOkCommand and only resets the state, so there
				// is no way to carry on past this warning.
				notEnoughAmmoDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.AMMO, CDialogWindow.EDialogButton.BUTTON_NONE);
				notEnoughAmmoDialog.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogExtra, 0xFFFFFFFF);
			}
			else
			{
				notEnoughAmmoDialog.SetMessageText(ResString("IDS_MESSAGE_NO_AMMO_IN_ONE_WEAPON"), null);
				notEnoughAmmoDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.AMMO);
				// The commands are crossed as in MakeLowAmmoCheck. OK continues past the warning
				// through OnCancelCommand, and CANCEL just resets the state.
				notEnoughAmmoDialog.SetButtonsCommands(GlobalEventIds.EventId_GPSMapDialogCancel, 0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogExtra);
			}
			
			Parent().AddModal(notEnoughAmmoDialog);
			SetState(EMapState.STATE_AMMO_CHECK);
			return false;
		}

		// The first slot is checked before the second, and only the first warning found is shown.
		bool result = MakeLowAmmoCheck(App.DGH().GetGamePlayManager().GetWeapon01());
		if (result)
		{
			result = MakeLowAmmoCheck(App.DGH().GetGamePlayManager().GetWeapon02());
		}

		return result;
	}

	/// <summary>
	/// OK opens the energy shop through STATE_ENERGY_CHECK, and Cancel only resets the state.
	/// Example: energy 2 with 3 required opens the warning and logs 2.
	/// </summary>
	private bool MakePlayerEnergyCheck(int energy)
	{
		if (DRADARIA_Player.GetInstance().GetEnergy() < energy)
		{
			CDialogWindow noEnergyDialog = new CDialogWindow(true);
			noEnergyDialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
			noEnergyDialog.SetMessageText(XString.Format(ResString("IDS_MESSAGE_NO_ENERGY"), energy), null);
			noEnergyDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
			noEnergyDialog.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogCancel, 0xFFFFFFFF);
			Parent().AddModal(noEnergyDialog);
			SetState(EMapState.STATE_ENERGY_CHECK);
			CGameAnalytics.logNotEnoughEnergy(DRADARIA_Player.GetInstance().GetEnergy());
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks the tranquillizer kit in three steps: owning a tranquillizer weapon, having one in
	/// hand, and having ammo for it. Each failure sets its own state and text.
	/// </summary>
	private bool MakePlayerTranqMissionCheck()
	{
		XString errorText = new XString();
		bool hasNoWeapon = true;
		bool andAmmo = false;
		if (!DRADARIA_Player.GetInstance().HasTranqWeapon())
		{
			errorText = ResString("IDS_MESSAGE_NOT_READY_TO_TRANQ_NO_WEAPON");
			SetState(EMapState.STATE_TRANQ_CHECK_WEAPON);
		}
		else if (!DRADARIA_Player.GetInstance().HasTranqWeaponWithin())
		{
			errorText = ResString("IDS_MESSAGE_NOT_READY_TO_TRANQ_NO_WEAPON_WITHIN");
			SetState(EMapState.STATE_TRANQ_CHECK_WEAPON_WITHIN);
			hasNoWeapon = false;
		}
		else if (!DRADARIA_Player.GetInstance().HasAmmoForTranqWeaponWithin())
		{
			errorText = ResString("IDS_MESSAGE_NOT_READY_TO_TRANQ_NO_AMMO");
			SetState(EMapState.STATE_TRANQ_CHECK_AMMO);
			andAmmo = true;
			hasNoWeapon = false;
		}
		else
		{
			return true;
		}
		CDialogWindow dialog = new CDialogWindow(true);
		dialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
		dialog.SetMessageText(errorText, null);
		// The missing-weapon case gets a WEAPON button and the missing-ammo case an AMMO button.
		// "Not in hand" only gets OK, which resets the state.
		if (hasNoWeapon)
		{
			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.WEAPON, CDialogWindow.EDialogButton.BUTTON_NONE);
		}
		else if (andAmmo)
		{
			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.AMMO, CDialogWindow.EDialogButton.BUTTON_NONE);
		}
		else
		{
			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
		}
		// The extra button reaches OnBuyCommand, which opens the weapons or ammo shop for these
		// states.
		dialog.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogExtra, 0xFFFFFFFF);
		Parent().AddModal(dialog);
		return false;
	}

	private bool MakePlayerWeaponRangeCheck(float minimalEffectiveRange)
	{
		// minimalEffectiveRange < 0 means this level have no limitations on these
		if (minimalEffectiveRange < 0)
		{
			return true;
		}
        
		bool hasWeapon = DRADARIA_Player.GetInstance().HasWeaponWithRange(minimalEffectiveRange);
		bool hasWeaponInHands = DRADARIA_Player.GetInstance().HasWeaponWithRangeInHands(minimalEffectiveRange);

		bool result = hasWeapon && hasWeaponInHands;

		if (!hasWeapon || !hasWeaponInHands)
		{
			SetState(EMapState.STATE_TRANQ_CHECK_WEAPON);
			CDialogWindow dialog = new CDialogWindow(true);
			dialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
			// The range is cut to an int for the message. Example: 30.7 is shown as 30.
			int r = (int)minimalEffectiveRange;
			XString title = XString.Format(ResString("IDS_MESSAGE_NOT_READY_TO_SMALL_RANGE_WEAPON"), r);
			dialog.SetMessageText(title, null);
			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.WEAPON, CDialogWindow.EDialogButton.BUTTON_NONE);
			dialog.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogExtra, 0xFFFFFFFF);
			Parent().AddModal(dialog);
		}

		return result;
	}

	private bool MakePlayerWeaponCheck(int missonID)
	{
		CMission pMission = App.MissionManager().GetMissionById(missonID);
		if (!GlobalFunctions.CHECK(pMission != null, "Wrong mission ID"))
		{
			return false;
		}

		CDH_Weapon pWeapon01 = App.DGH().GetGamePlayManager().GetWeapon01();
		CDH_Weapon pWeapon02 = App.DGH().GetGamePlayManager().GetWeapon02();
		if (!GlobalFunctions.CHECK(pWeapon01 != null && pWeapon02 != null, "Invalid weapon pointer"))
		{
			return false;
		}

		int weaponId1 = pWeapon01.getId();
		int weaponId2 = pWeapon02.getId();

		CVector<int> weapons = pMission.GetPermitedWeapon();

		int entriesCount = weapons.Size();
		// An empty permitted-weapon list allows any weapon. Otherwise one of the two held weapons
		// must be on the list.
		if (entriesCount == 0)
		{
			return true;
		}
		// Either held weapon on the permitted list is enough.
		for (int entry = 0; entry < entriesCount; ++entry)
		{
			if (weaponId1 == weapons[entry] || weaponId2 == weapons[entry])
			{
				return true;
			}
		}

		// The message lists every permitted weapon. Example: three names A, B and C give the
		// prefix followed by " A, B, C.".
		CDialogWindow permitionDialog = new CDialogWindow(true);
		permitionDialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");

		string weaponNeededMessage = "";
		if (entriesCount > 1)
		{
			weaponNeededMessage = ResString("IDS_MESSAGE_YOU_NEED_ONE_OF_WEAPON");
			for (int entry = 0; entry < entriesCount; ++entry)
			{
				CDH_Weapon pWeapon = App.WeaponsManager().getWeaponById(weapons[entry]);
				if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid weapon pointer"))
				{
					return false;
				}

				string weaponOrComma = "";
				if (entry != entriesCount - 1)
				{
					weaponOrComma = string.Format(" {0},", pWeapon.getName().ToChar());
				}
				else
				{
					weaponOrComma = string.Format(" {0}.", pWeapon.getName().ToChar());
				}
				weaponNeededMessage += weaponOrComma;
			}
		}
		else
		{
			CDH_Weapon pWeapon = App.WeaponsManager().getWeaponById(weapons[0]);
			if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid weapon pointer"))
			{
				return false;
			}
			weaponNeededMessage = (string)XString.Format(ResString("IDS_MESSAGE_YOU_NEED_WEAPON"), pWeapon.getName().ToChar());
		}

		permitionDialog.SetMessageText(weaponNeededMessage, null);
		permitionDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.WEAPON, CDialogWindow.EDialogButton.BUTTON_NONE);
		// The state is set before the dialog is shown, so its WEAPON button opens the weapons tab.
		SetState(EMapState.STATE_TRANQ_CHECK_WEAPON);
		permitionDialog.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogExtra, 0xFFFFFFFF);
		Parent().AddModal(permitionDialog);
		return false;
	}

	private bool MakePlayerWeaponCategoryCheck(CDH_Weapon.EWeaponCategory category)
	{
		CDH_Weapon pWeapon01 = App.DGH().GetGamePlayManager().GetWeapon01();
		CDH_Weapon pWeapon02 = App.DGH().GetGamePlayManager().GetWeapon02();
		if (!GlobalFunctions.CHECK(pWeapon01 != null && pWeapon02 != null, "Invalid weapon pointer"))
		{
			return false;
		}

		if ((int)category == pWeapon01.GetCategory() || (int)category == pWeapon02.GetCategory())
		{
			return true;
		}

		CDialogWindow permitionDialog = new CDialogWindow(true);
		permitionDialog.SetTitleText("IDS_DIALOG_TITLE_WARNING");
		XString weaponCategoryString = CDH_Weapon.GetWeaponCategoryName(category);
		XString message = XString.Format(ResString("IDS_MESSAGE_YOU_NEED_WEAPON"), weaponCategoryString.ToChar());
		permitionDialog.SetMessageText(message, null);
		permitionDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.WEAPON, CDialogWindow.EDialogButton.BUTTON_NONE);
		SetState(EMapState.STATE_SHOW_SHOP_WITH_MOST_EXPENSIVE_WEAPON_IN_CATEGORY);
		permitionDialog.SetButtonsCommands(0x255FE8FF, GlobalEventIds.EventId_GPSMapDialogExtra, 0xFFFFFFFF);
		// The required category rides on the extra button's first parameter, so OnBuyCommand knows
		// which category to open.
		permitionDialog.SetButtonsCommandFirstParam(0, (uint)category, 0);
		Parent().AddModal(permitionDialog);
		return false;
	}

	/// <summary>
	/// Sets the estimated weapon to whichever held weapon matches the required category, with its
	/// current ammo count.
	/// </summary>
	private void SetWeaponWithCategoryInBothHands(XString category)
	{
		CDH_Weapon.EWeaponCategory requiredType = CDH_Weapon.GetWeaponCategoryType(category);
		CDH_Weapon[] pTestWeapons = new CDH_Weapon[2];
		pTestWeapons[0] = App.DGH().GetGamePlayManager().GetWeapon01();
		pTestWeapons[1] = App.DGH().GetGamePlayManager().GetWeapon02();
		if (!GlobalFunctions.CHECK(pTestWeapons[0] != null && pTestWeapons[1] != null, "Invalid weapon pointer"))
		{
			return;
		}

		// fast check
		if (pTestWeapons[0].GetCategory() == pTestWeapons[1].GetCategory())
		{
			// When both held weapons share a category, nothing is changed.
			return;
		}

		CDH_Weapon pRequiredWeapon = null;
		for (int iterator = 0; iterator < 2; ++iterator)
		{
			if ((int)requiredType == pTestWeapons[iterator].GetCategory())
			{
				pRequiredWeapon = pTestWeapons[iterator];
			}
		}

		if (!GlobalFunctions.CHECK(pRequiredWeapon != null, "Algorithm works wrong. Pointer must be valid"))
		{
			return;
		}

		// The estimate uses the ammo available for the weapon's active ammo type.
		int availableAmmoCount = DRADARIA_Player.GetInstance().GetAvailableAmmo(pRequiredWeapon.GetActiveAmmo());
		DRADARIA_Player.GetInstance().SetEstimatedWeapon(pRequiredWeapon, availableAmmoCount);
	}

	public virtual void OnCameraSelected(CGPSHauntCamera pCamera)
	{
		// Taps on empty cameras are ignored.
		if (!pCamera.HasHuntingItem())
		{
			return;
		}
		CGPSHuntingItem pHuntingItem = pCamera.GetGPSHuntingItem();
		if (!GlobalFunctions.CHECK(pHuntingItem != null, "Invalid CGPSHuntingItem pointer"))
		{
			return;
		}

		// The camera is stored before the checks, so the OK, cancel and buy handlers of their
		// dialogs act on it.
		m_selectedCamera = pCamera;

		int hardCodedRequiredEnegry = pHuntingItem.GetEnergyReduce();
		// The checks run in order: energy, tranquillizer kit, weapon range, then the weapon
		// category or ammo. Each failing check opens its own dialog, sets its state, and stops
		// here.
		if (!MakePlayerEnergyCheck(hardCodedRequiredEnegry))
		{
			return;
		}

		// Check weapon for some missions and check permitions
		if (pHuntingItem.IsTranquillizeGoal())
		{
			if (!MakePlayerTranqMissionCheck())
			{
				return;
			}
		}

		// Check for weapon with enough range
		if (!MakePlayerWeaponRangeCheck(pCamera.GetMinimalWeaponRange()))
		{
			return;
		}

		if (pHuntingItem.IsWeaponGated())
		{
			CDH_Weapon.EWeaponCategory requiredCategory = CDH_Weapon.GetWeaponCategoryType(pCamera.GetWeaponCategory());
			if (!MakePlayerWeaponCategoryCheck(requiredCategory))
			{
				return;
			}
			// In a gated hunt, only the weapon of the required category is checked for ammo. The
			// first slot is used if it matches, otherwise the second.
			if (!m_ammoWarningIgnored)
			{
				CDH_Weapon pRequiredWeapon = App.DGH().GetGamePlayManager().GetWeapon01();
				if (pRequiredWeapon.GetCategory() == (int)requiredCategory)
				{
					if (!MakeLowAmmoCheck(pRequiredWeapon))
					{
						return;
					}
				}
				else
				{
					pRequiredWeapon = App.DGH().GetGamePlayManager().GetWeapon02();
					if (!MakeLowAmmoCheck(pRequiredWeapon))
					{
						return;
					}
				}
			}
		}
		else
		{
			if (!m_ammoWarningIgnored)
			{
				if (!MakePlayerAmmoCheck())
				{
					return;
				}
			}
			// The ignore flag lasts for one selection only. The next camera tap checks ammo again.
			m_ammoWarningIgnored = false;
		}

		// pass information to informant dialog based on item type
		if (pCamera.HasTargettingMission())
		{
			// Targeting missions go first, then missions with their prior dialogs, then bounties
			// straight to the before-hunt dialog.
			ShowBeforeTargettingDialogs(pCamera.GetGPSHuntingItem(), new XString(""));
			return;

		}
		else if (pHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_MISSION)
		{
			ShowMissionPriorDialogs(pHuntingItem.GetMissionId());
		}
		else if (pHuntingItem.GetType() == CGPSHuntingItem.EGPSHuntingItemType.ITEM_BOUNTY)
		{
			ShowBeforeHuntDialog();
		}
	}

	public virtual void OnGpsMissionInformantSelected(CGPSMissionInformant pInformant)
	{
		if (!GlobalFunctions.CHECK(pInformant != null, "Invalid CGPMissionInformant pointer"))
		{
			return;
		}

		// Tutorial state 3 is the story-mission step; only then is this event logged.
		if (DRADARIA_Player.GetInstance().GetTutorialState() == 3)
		{
			CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_SELECT_STORY_MISSION);
		}

		// The permitted-weapon check runs before anything is placed, so a failure leaves the
		// camera unchanged.
		if (!MakePlayerWeaponCheck(pInformant.GetMissionId()))
		{
			return;
		}
		CGPSHauntCamera busyCamera = GetCameraById(pInformant.GetCameraId());
		// A blue bounty on the informant's camera blocks the mission. The map glides to that
		// camera at camera speed instead.
		if (busyCamera.HasBlueBounty())
		{
			ShowMessage("IDS_DIALOG_TITLE_WARNING", ResString("IDS_MESSAGE_CAN_NOT_TAKE_RED_MISSION_BECAUSE_OF_BLUE"), null, null);
			busyCamera.SetAttractSpeed(CAMERA_ATTRACTION_SPEED);
			return;
		}

		// The mission is only placed on the camera the first time. Picking the same informant
		// again just replays the start dialogs.
		if (!busyCamera.HasMission())
		{
			ShowMissionStartDialogs(pInformant.GetMissionId());
			busyCamera.SetMissionOnCamera(pInformant.GetMissionId(), pInformant);
			// After placing the mission, a tunnel command is sent and the state is saved so the
			// placed mission persists.
			WindowApp.HandleTunnelCommand(0xDFAE11DF, null, null, null);
			Save();
		}
		else
		{
			ShowMissionStartDialogs(pInformant.GetMissionId());
		}
		// The informant's camera becomes the selected one, so closing the start dialogs glides to
		// it.
		m_selectedCamera = busyCamera;
		pInformant.SetAttractSpeed(INFORMANT_ATTRACTION_SPEED);
	}

	public virtual void OnShopItemSelected(CGPSShop pShop)
	{
		CGameAnalytics.logStoreEnter(CGameAnalytics.EShopEnterFrom.FROM_CITY_MAP);

		CRegularShop dlg = CRegularShop.CreateInstance();
		// During the tutorial the shop opens on the tab the tutorial asks for.
		if (App.TutorialManager().IsPlayerInTutorial())
		{
			dlg.SetTab(App.TutorialManager().GetCurrentShopTab());
		}
		Parent().AddModal(dlg);
	}

	public virtual void OnGPSNetworkSelected(CGPSNetwork listener)
	{
		// Only in tutorial state 7 is the safehouse selection logged.
		if (DRADARIA_Player.GetInstance().GetTutorialState() == 7)
		{
			CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_SELECT_SAFEHOUSE);
		}
		ShowNetwork();
		WindowApp.HandleTunnelCommand(0xB18636DD, null, null, null);
	}

	/// <summary>
	/// The branches run by priority: an unbought informant offers a purchase, an available bounty
	/// is placed on a camera, an already placed bounty is shown again, and a searching informant
	/// offers to pay to hurry. A camera is picked up front even when the branch taken does not use
	/// it.
	/// </summary>
	public virtual void OnGPSInstantInformantSelected(CGPSInstantInformant pInformant)
	{
		CGPSHauntCamera busyCamera = null;
		// Blue informants fall back from available cameras to any camera without a hunting item.
		// Other types use only available cameras.
		if (CGPSInstantInformant.EType.TYPE_BLUE == pInformant.GetType())
		{
			busyCamera = GetCameraForBlueInformant();
		}
		else
		{
			busyCamera = GetRandomCamera(true);
		}

		// In tutorial state 11, opening the purchase dialog is also logged.
		if (!pInformant.IsBought())
		{
			if (DRADARIA_Player.GetInstance().GetTutorialState() == 11)
			{
				CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_SELECT_INSTANT_INFORMANT);
			}
			ShowBuyInformantDialog(pInformant);
		}
		else if (pInformant.IsBountyAvailable())
		{
			// Without a free camera, only a warning is shown.
			if (busyCamera != null)
			{
				m_selectedCamera = busyCamera;
				if (CGPSInstantInformant.EType.TYPE_GATED == pInformant.GetType())
				{
					// Gated informants put a gated mission on the camera, with 0 as the second
					// argument.
					busyCamera.SetGatedMissionOnCamera(pInformant, 0);
				}
				else
				{
					if (CGPSInstantInformant.EType.TYPE_TARGETTING == pInformant.GetType())
					{
						m_pLastInstantInformant = pInformant;
						// For targetting, this remembers that a friend picker is pending. Once
						// login finishes, command 3 opens the picker.
						m_targettingClicked = true;
						// m_targettingClicked is already set, so a login finished later comes back
						// through OnCommand's case 3 to the picker.
						if (!App.Instance().m_NetworkCheck.IsAvailable())
						{
							App.GServeHandler().ShowOfflineModeDialog();
							return;
						}
						CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
						if (!localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK))
						{
							App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_AfterTutorial);
							return;
						}
						if (!localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE))
						{
							App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_AfterTutorial);
							return;
						}

						ShowSelectFriendDialog();
						return;
					}
					// Regular informants put a plain bounty on the camera.
					busyCamera.SetBountyOnCamera(pInformant);
				}
				// The informant records the camera id, which Init later matches to mark the bounty
				// completed.
				pInformant.OnBountyGiven(busyCamera.GetUniqueId());
				CGPSBounty pHuntingItem = ((CGPSBounty)busyCamera.GetGPSHuntingItem());
				CFont font = null;
				ShowBountyPriorDialogs(pHuntingItem, busyCamera.GetHauntName(), font);
				App.SoundManager().PlaySound("IDM_MAP_INFO_POPUP", false);
			}
			else
			{
				ShowMessage("IDS_DIALOG_TITLE_WARNING", ResString("IDS_MESSAGE_NO_FREE_CAMERAS"), null, null);
			}
		}
		else if (pInformant.GetBountyCameraId() >= 0)
		{
			// The bounty is already placed, so its dialog is shown again for the camera it sits
			// on.
			busyCamera = GetCameraById(pInformant.GetBountyCameraId());
			m_selectedCamera = busyCamera;
			if (busyCamera != null)
			{
				CGPSBounty pHuntingItem = ((CGPSBounty)busyCamera.GetGPSHuntingItem());
				CFont font = null;
				// If that camera no longer has a hunting item, the informant's bounty is cancelled
				// and nothing is shown.
				if (pHuntingItem == null)
				{
					pInformant.OnBountyCanceled();
					return;
				}

				ShowBountyPriorDialogs(pHuntingItem, busyCamera.GetHauntName(), font);
			}
		}
		else if (pInformant.IsSearching())
		{
			ShowInformantIsSearchingDialog(pInformant);
		}

		// Every path that gets here saves and glides the map to the informant; the early returns
		// skip both.
		Save();

		pInformant.SetAttractSpeed(INFORMANT_ATTRACTION_SPEED);
	}
	
	/// <summary>
	/// Returns the camera from the first haunt that has the id, or null when none does.
	/// </summary>
	private CGPSHauntCamera GetCameraById(int cameraId)
	{
		for (int hauntIndex = 0; hauntIndex < m_haunts.Size(); ++hauntIndex)
		{
			CGPSHaunt pHaunt = m_haunts[hauntIndex];
			CGPSHauntCamera pCamera = pHaunt.GetCameraById(cameraId);
			if (pCamera != null)
			{
				return pCamera;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Reapplies informant visibility, has each item refresh its state, and saves.
	/// </summary>
	private void UpdateMapItems()
	{
		UpdateMissionInformants();
		for (int itemIndex = 0; itemIndex < m_items.Size(); ++itemIndex)
		{
			m_items[itemIndex].UpdateState();
		}
		Save();
	}

	/// <summary>
	/// Shows the offline dialog with no network, or starts a login when the user is not
	/// authenticated; in both cases m_barClicked stays set for OnCommand's case 3. Otherwise it
	/// opens the friends window on the saved tab at once.
	/// </summary>
	private void OnGPSSocialNetworkSelected()
	{
		if (!App.Instance().m_NetworkCheck.IsAvailable())
		{
			App.GServeHandler().ShowOfflineModeDialog();
			return;
		}
		CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
		if (!localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE))
		{
			App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_AfterTutorial);
			return;
		}
		if (!localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE))
		{
			App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_AfterTutorial);
			return;
		}

		if (m_barClicked)
		{
			CFriendsWindow friendsWindow = new CFriendsWindow();
			friendsWindow.SetTab(m_friendTabType);
			Parent().AddModal(friendsWindow);
		}

		m_barClicked = false;
	}

	public virtual void OnBarItemSelected(CGPSBar pBar)
	{
		if (!App.Instance().m_NetworkCheck.IsAvailable())
		{
			App.GServeHandler().ShowOfflineModeDialog();
			return;
		}
		m_barClicked = true;
		// The bar leads to the guild tab, and the cooperation icon to the cooperation tab.
		m_friendTabType = CFriendsWindow.ETabType.TAB_TYPE_GUILD;
		OnGPSSocialNetworkSelected();
	}

	/// <summary>
	/// Draws a random faction boss and a random full name that fits the boss's gender, fills the
	/// shared before-hunt info from the friend-gated mission, and shows the before-hunt dialog. OK
	/// then starts the hunt in STATE_BEFORE_FRIENDS_GATED_MISSION_DIALOG.
	/// </summary>
	private void ShowBeforeFriendsGatedMission()
	{
		int missionId = DRADARIA_Player.GetInstance().GetCurrentFriendGatedMissionID();
		m_lastFriendGatedMission = App.FriendGatedMissionManager().GetMissionById(missionId);
		// The boss type comes from a random faction's boss, so repeated calls may show different
		// bosses.
		m_lastBossType = App.PersonTypeManager().GetType(App.FactionTypeManager().GetRandomFaction().GetBoss());
		CVisualCharacterType pVisual = m_lastBossType.GetVisualObject();

		m_lastBossName = m_lastBossType.GetNationality().GetRandomFullName(pVisual.IsMan());

		WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_CloseFriendsMenu, null, null, null);
		CBountyManager.SBountyGeneralInfo bountyGeneralInfo = App.BountyManager().GetInfo(m_lastFriendGatedMission.GetBountyType());
		string imageId = pVisual.GetScreenImageResourceId();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImageId = imageId;
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImage = App.SurfaceManager().CreateSurface(imageId, true);
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().energy = bountyGeneralInfo.baseEnergyReduce;
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().xp = m_lastFriendGatedMission.GetRewardXP();
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().money = m_lastFriendGatedMission.GetRewardMoney();

		CBountyManager.SMessage message = App.BountyManager().GetRandomTargettingMessage();
		XString msgStr = ResString("IDS_DIALOG_NAME") + ": " + m_lastBossName;
		msgStr += new XString("\n");
		msgStr += ResString("IDS_DIALOG_GOAL") + ": " + CUtility.GetString(message.text);
		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().message = msgStr;

		DRADARIA_Player.GetInstance().LastBeforeHuntInfo().titleText = CUtility.GetString(message.title);
		// The regular before-hunt dialog is used, and it reads the info just written.
		Parent().AddModal(CreateBeforeHuntDialog());
		SetState(EMapState.STATE_BEFORE_FRIENDS_GATED_MISSION_DIALOG);
	}

	private void StartNextFriendGatedMission()
	{
		if (!GlobalFunctions.CHECK(m_lastFriendGatedMission != null, "Invalid CFriendGatedMission pointer"))
		{
			return;
		}
		if (!GlobalFunctions.CHECK(m_lastBossType != null, "Invalid DRADARIA_PersonType pointer"))
		{
			return;
		}

		CBountyManager.SBountyGeneralInfo bountyGeneralInfo = App.BountyManager().GetInfo(m_lastFriendGatedMission.GetBountyType());
		CHuntingInfo.SAssignedData huntingData = new CHuntingInfo.SAssignedData();

		// Friend-gated hunts use a camera that passes IsLockedAvailable, picked at random.
		CGPSHauntCamera activeCamera = GetRandomCamera(false);
		if (!GlobalFunctions.CHECK(activeCamera != null, "Invalid CGPSHauntCamera pointer"))
		{
			return;
		}

		CLocation pSelectedLocation = App.LocationManager().GetLocation(activeCamera.GetLocationName());
		if (!GlobalFunctions.CHECK(pSelectedLocation != null, "Invalid CLocation pointer"))
		{
			return;
		}

		// The seed is limited to 28 bits.
		uint bountySeed = CRandGen.GetInstance().GetRand(268435455); // 268435455 = 0x0FFFFFFF
		// The script is chosen from the bounty type, location, camera, level and the random seed.
		XString scriptName = CBountyManager.GetRandomScriptWithSeed(
			bountyGeneralInfo,
			m_lastFriendGatedMission.GetBountyType(),
			pSelectedLocation.GetName(),
			activeCamera.GetUniqueId(),
			DRADARIA_Player.GetInstance().GetLvl(),
			bountySeed);

		// The squad is looked up under the boss type's own name.
		huntingData.pBossType = m_lastBossType;
		huntingData.bossScreenName.CopyFrom(ref m_lastBossName);
		huntingData.pSquadType = App.SquadTypeManager().GetType(m_lastBossType.GetName());
		if (!scriptName.IsEmpty())
		{
			CScriptType pScript = App.ScriptManager().GetType(scriptName);
			huntingData.pScriptType = pScript;
		}
		// The civilian count comes from the progress system for the player's level, not from a
		// hunting item.
		huntingData.civilianCount = App.ProgressSystem().GetCivilianCount(DRADARIA_Player.GetInstance().GetLvl());
		huntingData.rewardXp = m_lastFriendGatedMission.GetRewardXP();
		huntingData.rewardMoney = m_lastFriendGatedMission.GetRewardMoney();
		huntingData.locationName = pSelectedLocation.GetName();
		huntingData.ambientResource = pSelectedLocation.GetAmbientId();
		huntingData.maxCameraHorzAngle = activeCamera.GetMaxCameraHorzAngle();
		huntingData.maxCameraVertAngle = activeCamera.GetMaxCameraVertAngle();

		// Friend-gated hunts have no story mission, so -1 marks the hunt as not tied to one.
		huntingData.missionId = -1;
		huntingData.timeSecAlert = bountyGeneralInfo.baseTimeSecAlert;
		huntingData.timeSecRunAway = bountyGeneralInfo.baseTimeSecRunAway;

		huntingData.timeXpMultiX3Sec = App.DGH().GetGameConfig().GetIntegerValueByToken("TIME_XP_MULTI_X3_SEC");
		huntingData.timeXpMultiX2Sec = App.DGH().GetGameConfig().GetIntegerValueByToken("TIME_XP_MULTI_X2_SEC");

		huntingData.isAmbush = false;
		huntingData.isTranquillize = bountyGeneralInfo.isTranquillize;
		huntingData.isWarTimerEnabled = !huntingData.isAmbush;
		huntingData.isBossKillingFirst = bountyGeneralInfo.isBossKillingFirst;
		huntingData.isBossKillingWin = bountyGeneralInfo.isBossKillingWin;
		huntingData.isBossSpawnWhenAllDead = bountyGeneralInfo.isBossSpawnWhenAllDead;
		huntingData.isTargetting = false;
		huntingData.isFrinedGated = true;

		// The hunting data is handed over before energy is taken and the session counter is
		// raised.
		App.HuntingInfo().SetHuntingData(huntingData);
		
		// Reduce energy amount
		DRADARIA_Player.GetInstance().ReduceEnergy(bountyGeneralInfo.baseEnergyReduce);
		
		// Inc counter for not completed bounties in this game session
		DRADARIA_Player.GetInstance().IncThisGameSessionBounties();

		CGameAnalytics.logMissionStarted(huntingData.aa_missionId);

		// The pending mission and boss are cleared once used, so a second OK cannot start the same
		// gated hunt twice. StartNextFriendGatedMission checks them for null first.
		m_lastFriendGatedMission = null;
		m_lastBossType = null;

		// Raising the interrupt is the last step, after the pending mission has been cleared.
		m_parent.SetInterrupt(1);
	}

	public bool LoadPrefetchedManagerResource()
	{
		// One prefetched manager is loaded per call. False means all are loaded.
		if (m_prefetchedManagerLoadStep >= m_pPrefetchedManager.Size())
		{
			return false;
		}
		// Loads the manager at the current step, then moves on. Example: with the nine registered
		// managers, calls 1–9 return true and the 10th returns false.
		m_pPrefetchedManager[m_prefetchedManagerLoadStep].loadResources();
		++m_prefetchedManagerLoadStep;
		return true;
	}

	public void InitPrefetchedManager()
	{
		// Managers are only added on an empty list, so calling this twice does not duplicate them.
		if (!GlobalFunctions.CHECK(0 == m_pPrefetchedManager.Size(), "Repeated initialization"))
		{
			return;
		}

		int prefetchedCount = 10;
		m_pPrefetchedManager.EnsureCapacity(prefetchedCount);

		m_pPrefetchedManager.AddElement(App.WeaponsManager());
		m_pPrefetchedManager.AddElement(App.AmmoManager());
		m_pPrefetchedManager.AddElement(App.AmmoPackManager());
		m_pPrefetchedManager.AddElement(App.IAPCurrencyManager());
		m_pPrefetchedManager.AddElement(App.CurrencyManager());
		m_pPrefetchedManager.AddElement(App.MedicantManager());
		m_pPrefetchedManager.AddElement(App.GoPillManager());
		m_pPrefetchedManager.AddElement(App.ArmorManager());
		m_pPrefetchedManager.AddElement(App.EnergyManager());
	}

	private void ReleasePrefetchedManagerResource()
	{
		int size = m_pPrefetchedManager.Size();
		// Managers are freed in reverse order of loading.
		for (int inManagerIndex = size-1; inManagerIndex >= 0; --inManagerIndex)
		{
			m_pPrefetchedManager[inManagerIndex].freeResources();
		}
	}

	private void StartRandomMission()
	{
		int missionId = CRandGen.GetInstance().GetRandRange(1, (App.MissionManager().getMissionsCount() - 1));
	}

	private void CheckGameCenterAccounts()
	{
	}

	/// <summary>
	/// Puts a targeting mission on a random available camera using the informant found at load
	/// time. It then runs the usual selection checks and glides there. If no camera is free, it
	/// warns and returns false.
	/// </summary>
	public bool StartTargettingMission(int userId, bool isRevenge)
	{
		CGPSHauntCamera activeCamera = GetRandomCamera(true);
		if (activeCamera != null)
		{
			m_selectedCamera = activeCamera;
			// This uses the informant found by type in CreateInstantInformants.
			m_selectedCamera.SetTargettingMissionOnCamera(m_pTargettingInformant, userId, isRevenge);
			// The informant records the camera id, so completion can be matched on return.
			m_pTargettingInformant.OnBountyGiven(m_selectedCamera.GetUniqueId());
			OnCameraSelected(m_selectedCamera);
			m_selectedCamera.SetAttractSpeed(CAMERA_ATTRACTION_SPEED);
			return true;
		}
		ShowMessage("IDS_DIALOG_TITLE_WARNING", ResString("IDS_MESSAGE_NO_FREE_CAMERAS"), null, null);
		return false;
	}

	/// <summary>
	/// Finds a free spot for a sub-contract icon around its camera, in map coordinates. Random
	/// polar samples come first; after 998 misses, a polar sweep and then a pixel-by-pixel scan
	/// follow. The radius doubles over up to five rounds. If no spot fits, the last point tried is
	/// used anyway.
	/// </summary>
	public void PlaceSubContract(CGPSSubContract subContract, uint radius)
	{
		CGPSHauntCamera camera = subContract.GetHauntCamera();
		// cameraTopY holds the camera's vertical centre (its y plus half its height), paired with
		// cameraCenterX.
		int cameraWidthHalf = camera.GetWidth() / 2;
		int cameraCenterX = camera.GetX() + cameraWidthHalf;
		int cameraTopY = camera.GetY() + camera.GetHeight() / 2;

		int width = subContract.GetWidth();
		int widthHalf = width / 2;
		int height = subContract.GetHeight();
		int heightHalf = height / 2;

		// The search radius is at least three sub-contract widths, so there is room around the
		// camera.
		if (radius < 3 * width)
		{
			// Example: a 24 px wide sub-contract with radius 50 raises the radius to 72.
			radius = 3 * (uint)width;
		}

		int x = 0;
		int y = 0;
		bool isPlaced = false;

		CRandGen randGen = CRandGen.GetInstance();
		// Up to 5 rounds are tried, doubling the radius each time. Example: 60 → 120 → 240 → 480 →
		// 960.
		for (uint attemptNumber = 0; attemptNumber != 5; ++attemptNumber)
		{
			// The scan region is the square of the radius around the camera centre, widened by
			// half the icon's size.
			int scanRegionLeft = (int)(cameraCenterX - radius - widthHalf);
			if (scanRegionLeft < 0)
			{
				scanRegionLeft = 0;
			}

			// The right limit is the largest allowed left edge, so the icon stays inside the map
			// width.
			int scanRegionRight = (int)(cameraCenterX + radius + widthHalf);
			if (scanRegionRight > GetWidth() - width)
			{
				scanRegionRight = GetWidth() - width;
			}

			int scanRegionTop = (int)(cameraTopY - radius - heightHalf);
			// The top of the scan region keeps clear of a fixed top strip, and the bottom keeps
			// clear of the ad banner.
			int lowerClampOffset = (int)new SScreenAdaptingConstant(40, 80, -1);
			if (scanRegionTop < lowerClampOffset)
			{
				scanRegionTop = lowerClampOffset;
			}

			int scanRegionBottom = (int)(cameraTopY + radius + heightHalf);
			if (scanRegionBottom > GetHeight() - height)
			{
				scanRegionBottom = GetHeight() - height;
			}

			int upperClampOffset = (int)new SScreenAdaptingConstant(GetHeight() - AdInterface.getAdBannerHeight(), -1, -1) - height;
			if (scanRegionBottom > upperClampOffset)
			{
				scanRegionBottom = upperClampOffset;
			}

			// The obstacle list is rebuilt each round, since the region grows with the radius.
			CVector<CGPSItem> regionItems = new CVector<CGPSItem>();
			// The camera itself is added as an obstacle so the sub-contract never covers it.
			regionItems.AddElement(camera);
			FilterRegionItems(scanRegionLeft, scanRegionTop, scanRegionRight, scanRegionBottom, ref regionItems);

			for (uint attemptCounter = 0; attemptCounter < 1000; ++attemptCounter)
			{
				// A random polar point is taken between the camera's half-width plus the
				// contract's half-width and the radius. It is clamped into the scan region, so
				// points past the edges bunch along them.
				int distance = (int)randGen.GetRandRange(cameraWidthHalf + widthHalf, (long)radius);
				int angle = (int)randGen.GetRand(360);
				x = cameraCenterX + (int)(MathLib.Sin(angle) * distance) - widthHalf;
				if (x < scanRegionLeft)
				{
					x = scanRegionLeft;
				}
				else if (x > scanRegionRight)
				{
					x = scanRegionRight;
				}
				y = cameraTopY + (int)(MathLib.Cos(angle) * distance) - heightHalf;
				if (y < scanRegionTop)
				{
					y = scanRegionTop;
				}
				else if (y > scanRegionBottom)
				{
					y = scanRegionBottom;
				}
				if (IsRegionFree(x, y, x + width, y + height, ref regionItems))
				{
					isPlaced = true;
					break;
				}
				else
				{
					// look in fixed grid, but in full area instead circle
					if (attemptCounter == 998)
					{
						// The sweep walks the distance from the radius down to the minimum in
						// steps of 2 and the angle values 0 to 358 in steps of 2, clamping each
						// point like the random samples.
						distance = (int)radius;
						for (; distance > cameraWidthHalf + widthHalf; distance -= 2)
						{
							for (angle = 0; angle < 360; angle += 2)
							{
								x = cameraCenterX + (int)(MathLib.Sin(angle) * distance) - widthHalf;
								if (x < scanRegionLeft)
								{
									x = scanRegionLeft;
								}
								else if (x > scanRegionRight)
								{
									x = scanRegionRight;
								}
								y = cameraTopY + (int)(MathLib.Cos(angle) * distance) - heightHalf;
								if (y < scanRegionTop)
								{
									y = scanRegionTop;
								}
								else if (y > scanRegionBottom)
								{
									y = scanRegionBottom;
								}

								if (IsRegionFree(x, y, x + width, y + height, ref regionItems))
								{
									isPlaced = true;
									break;
								}
							}
							if (isPlaced)
							{
								break;
							}
						}
						if (isPlaced)
						{
							break;
						}
						// As a last resort, every left-top position in the scan region is tried
						// pixel by pixel.
						x = scanRegionLeft;
						for (; x < scanRegionRight; ++x)
						{
							y = scanRegionTop;
							for (; y < scanRegionBottom; ++y)
							{
								if (IsRegionFree(x, y, x + width, y + height, ref regionItems))
								{
									isPlaced = true;
									break;
								}
							}
							if (isPlaced)
							{
								break;
							}
						}
						if (isPlaced)
						{
							break;
						}
					}
				}
			}
			if (isPlaced)
			{
				break;
			}
			// The region is recomputed from the doubled radius on the next round.
			radius *= 2;
		}
		// The position is applied even when isPlaced is false, so it then holds the last point
		// tried.
		subContract.SetScaledPos(x, y);
	}

	public virtual void OnZombiesItemSelected(CGPSZombiesPromo pZombiesPromo)
	{
		CGameAnalytics.logZombiesPromoPressed();
	}

	/// <summary>
	/// Runs only with a network connection, and at most once per challenge day. It queues a dialog
	/// naming the first three active challenges and saves the day.
	/// </summary>
	private void CheckForNewChallenges()
	{
		if (!App.Instance().m_NetworkCheck.IsAvailable())
		{
			return;
		}
		int curDayOfTheYear = App.ChallengeManager().GetCurrentChallengeDay();
		// The day is compared with the saved value, so after a restart on the same day the dialog
		// does not return.
		if (curDayOfTheYear != m_currentChallengeDay)
		{
			CVector<CChallenge> activeChallenges = App.ChallengeManager().GetActiveChallenges();
			// At least three active challenges are needed to fill the message. The day is only
			// marked as shown after the dialog is queued.
			if (activeChallenges.Size() < 3)
			{
				return;
			}

			CChallengesDialog dlg = new CChallengesDialog();
			dlg.SetTitleText("IDS_CHALLENGE_NEW_CHALLENGES_TITLE");
			XString message = XString.Format(ResString("IDS_CHALLENGE_LIST_TEXT"),
				activeChallenges[0].GetName().ToChar(),
				activeChallenges[1].GetName().ToChar(),
				activeChallenges[2].GetName().ToChar());
			dlg.SetChallengeText(ref message);
			m_pWindowQueue.Add(dlg);
			m_pWindowQueue.Start();
			// The day is recorded after queueing. Too few challenges leaves it unchanged, so the
			// check repeats on a later Init.
			m_currentChallengeDay = curDayOfTheYear;
			Save();
		}
	}

	public virtual void OnCooperationItemSelected(CGPSCooperation pCooperation)
	{
		if (!App.Instance().m_NetworkCheck.IsAvailable())
		{
			App.GServeHandler().ShowOfflineModeDialog();
			return;
		}
		m_barClicked = true;
		m_friendTabType = CFriendsWindow.ETabType.TAB_TYPE_COOPERATION;
		OnGPSSocialNetworkSelected();
	}

	public virtual void OnAchievementsItemSelected(CGPSAchievements pCooperation)
	{
		// The achievements window is added to the game layer, while the leaderboards window below
		// is added to this screen.
		CAchievementsWindow achievementsWindow = new CAchievementsWindow();
		App.GameLayer().AddModal(achievementsWindow);
	}

	public virtual void OnLeaderboardsItemSelected(CGPSLeaderboards pCooperation)
	{
		AddModal(new LeaderboardWindow());
	}

	/// <summary>
	/// Turns unshown gift-received news into gifts and dialogs. Each message whose gift exists is
	/// given, counted per shop item, marked shown and removed. Messages with no matching gift are
	/// left unmarked and are checked again next frame.
	/// </summary>
	private void CheckGiftReceivenews()
	{
		if (App.NewsFeedManager().GetNewsCount(ENewsType.MESSAGE_TYPE_GIFT_RECEIVED) == 0)
		{
			return;
		}

		CVector<SMessage> messages = new CVector<SMessage>();
		App.NewsFeedManager().GetNewsByType(ENewsType.MESSAGE_TYPE_GIFT_RECEIVED, ref messages);

		HashTable<int, int> shopIdToCount = new HashTable<int, int>();
		HashTable<int, int> shopIdToSenderId = new HashTable<int, int>();
		for (int i = 0; i < messages.Size(); i++)
		{
			SGiftReceivedMessage msg = (SGiftReceivedMessage)messages.ElementAt(i);

			// Messages already shown are skipped. Each processed message is marked and removed
			// from the notifications, so it pops up once.
			if (msg.isNotificationShown == true)
			{
				continue;
			}

			int shopId = msg.item_id;

			SGift gift = App.SocialGiftManager().GetGift(shopId);
			if (gift != null)
			{
				App.SocialGiftManager().GiveGift(shopId);

				// Gifts are counted per shop item. One dialog per item shows the sender and how
				// many more came with it.
				int value = shopIdToCount.GetValue(msg.item_id, 0);
				shopIdToCount.Set(msg.item_id, ++value);

				shopIdToSenderId.Add(msg.item_id, msg.senderId);

				msg.isNotificationShown = true;

				// Mark this message "shown" in CGserveMessage to properly remove processed notifications
				CNGS.GetInstance().GetLocalUser().getNotificationHandler().
					RemoveGameSpecificMessage(msg.gserv_message_id);
			}
		}

		// With no gifts handed out, nothing is queued.
		if (shopIdToCount.Count() == 0)
		{
			return;
		}
		
		string title = "Title";
		string text = "Text";
		string senderName = "Win32 user"; 
		string senderItemName = "trololol challenge";
		CVector<int> keys = new CVector<int>();
		shopIdToCount.ToKeys(ref keys);
		// One dialog is queued per shop item, and the queue is started once after the loop.
		for (int i = 0; i < keys.Size(); ++i)
		{
			int shopId = keys.ElementAt(i);
			SGift shopData = App.SocialGiftManager().GetGift(shopId);
			string shopObject = shopData.manager.getItemById(shopData.itemId).getName().ToChar();
			senderItemName = shopObject;

			int clientId = shopIdToSenderId.GetValue(shopId, 0);
			CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

			CNGSRemoteUser friend = localUser.getFriendList().findRemoteUserByID(clientId);
			
			// Returning here skips the remaining items' dialogs and the queue start, although
			// every gift has already been given.
			if (friend == null)
			{
				// We failed to find the client, should not happend
				return;
			}

			senderName = friend.GetNickName().ToString(); 

			// Example: three gifts of the same item show the multiple-gift text with a count of 2.
			int numGifts = shopIdToCount.GetValue(shopId);
			if (numGifts > 1)
			{
				title = ResString("IDS_GIFT_RECIEVED_MULTIPLE_TITLE");
				text = (string)XString.Format(ResString("IDS_GIFT_RECIEVED_MULTIPLE_TEXT"), shopObject, senderName, numGifts - 1);
			}
			else
			{
				title = ResString("IDS_GIFT_RECIEVED_TITLE");
				text = (string)XString.Format(ResString("IDS_GIFT_RECIEVED_TEXT"), shopObject, senderName);
			}
			CFont font = null;
			CTextDialog dialog = new CTextDialog();
			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
			dialog.SetTitleText(new XString(title));
			dialog.SetMessageText(text, font);
			m_pWindowQueue.Add(dialog);
		}

		m_pWindowQueue.Start();
	}

	/// <summary>
	/// The same flow for challenge news, using string ids for the single and grouped titles and
	/// texts. Each message tied to a known challenge is marked shown and removed. Only active
	/// challenges record the inviting friend and count toward a dialog, and completed-challenge
	/// news also records the friend's completion.
	/// </summary>
	private void CheckChallengeNews(ENewsType newsType,
		string singleTitle, string singleMessage, string multipleTitle, string multipleMessage)
	{
		if (App.NewsFeedManager().GetNewsCount(newsType) == 0)
		{
			return;
		}

		CVector<SMessage> messages = new CVector<SMessage>();
		App.NewsFeedManager().GetNewsByType(newsType, ref messages);

		HashTable<int, int> challengeId = new HashTable<int, int>();
		HashTable<int, int> challengeIdToSenderId = new HashTable<int, int>();
		HashTable<int, SMissionInviteMessage> challengeIdToMessage = new HashTable<int, SMissionInviteMessage>();
		for (int i = 0; i < messages.Size(); i++)
		{
			SMissionInviteMessage msg = (SMissionInviteMessage)messages.ElementAt(i);
	
			if (msg.isNotificationShown == true)
			{
				continue;
			}

			int missionId = msg.missionId;
			// Messages whose challenge id is unknown stay unmarked and are checked again next
			// frame.
			CChallenge pChallenge = App.ChallengeManager().GetChallengeById(missionId);
			if (pChallenge != null)
			{
				// Inactive challenges are still marked shown and removed, but produce no dialog.
				if (pChallenge.IsActive())
				{
					int value = challengeId.GetValue(msg.missionId, 0);
					challengeId.Set(msg.missionId, ++value);

					challengeIdToSenderId.Set(msg.missionId, msg.senderId);
					challengeIdToMessage.Set(msg.missionId, msg);

					pChallenge.FriendInvited(msg.senderId);
					if (ENewsType.MESSAGE_TYPE_FRIEND_COMPLETED_CHALLENGE == newsType)
					{
						pChallenge.FriendCompleteChallenge(msg.senderId);
					}
				}
				msg.isNotificationShown = true;

				// Mark this message "shown" in CGserveMessage to properly remove processed notifications
				CNGS.GetInstance().GetLocalUser().getNotificationHandler().
					RemoveGameSpecificMessage(msg.gserv_message_id);
			}
		}

		// With nothing counted, for example only inactive challenges, no dialog is queued.
		if (challengeId.Count() == 0)
		{
			return;
		}
		string title = "Title";
		string text = "Text";
		string senderName = "Win32 user";
		string challengeName = "Unknown challenge";
		CVector<int> keys = new CVector<int>();
		challengeId.ToKeys(ref keys);
		for (int i = 0; i < keys.Size(); ++i)
		{
			int mission = keys.ElementAt(i);
			// The challenge is looked up again by id to fetch its name and rewards for the dialog.
			CChallenge chaneng = App.ChallengeManager().GetChallengeById(mission);
			challengeName = chaneng.GetName().ToChar ();

			int clientId = 0;
			clientId = challengeIdToSenderId.GetValue(mission, 0);
			CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

			CNGSRemoteUser friend = localUser.getFriendList().findRemoteUserByID(clientId);

			if (friend == null)
			{
				// We failed to find the client, should not happend
				return;
			}

			senderName = friend.GetNickName().ToString();

			int numChallenges = challengeId.GetValue(mission);
			// Grouped news names one sender plus "N more". Example: 3 invites show the last
			// sender and 2.
			if (numChallenges > 1)
			{
				// Grouped news shows the challenge's two reward tiers. Single news shows the
				// reward tied to that friend.
				string x1 = chaneng.GetRewardString(chaneng.GetX1Reward()).ToChar();
				string x2 = chaneng.GetRewardString(chaneng.GetX2Reward()).ToChar();
				title = ResString(multipleTitle);
				text = (string)XString.Format(ResString(multipleMessage), senderName, numChallenges - 1, challengeName, x1, x2);
			}
			else
			{
				title = ResString(singleTitle);
				string x1 = chaneng.GetRewardString(chaneng.GetRewardForFriend(clientId)).ToChar();
				text = (string)XString.Format(ResString(singleMessage), senderName, challengeName, x1);
			}
			CFont font = null;
			CDialogWindow dialog = null;
			// Completed-challenge news uses a dialog built from the last message stored for that
			// challenge; invites use a plain text dialog.
			if (ENewsType.MESSAGE_TYPE_FRIEND_COMPLETED_CHALLENGE == newsType)
			{
				dialog = new CChallengeCompletedDialog(challengeIdToMessage.GetValue(mission));
			}
			else
			{
				dialog = new CTextDialog();
			}

			dialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
			dialog.SetTitleText(new XString(title));
			dialog.SetMessageText(text, font);
			m_pWindowQueue.Add(dialog);
		}

		// The queue is started once, after all challenge dialogs are added.
		m_pWindowQueue.Start();
	}
}
