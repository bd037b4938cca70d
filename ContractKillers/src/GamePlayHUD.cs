/*
 * Game-play heads-up display. It builds the touch buttons as images paired with Collision
 * rectangles, places child widgets (pause button, zoom slider, dock cover button, health, armor
 * and countdown bars, the map HUD) in front, and keeps two 3D overlay windows for the scope view
 * and for hit effects. Each frame, Update refreshes the bars from the player singleton, moves the
 * health replenish button, advances the weapon-switch animation state machine, fades the alpha and
 * counts down steady time and tutorial hints. Paint draws the scope window first and then the
 * buttons under one pushed alpha blend. PointerPressed tests the collisions in a fixed priority
 * order and returns a gp_hud_event_type_t for the caller to act on. The constructor's Init calls
 * must keep their order, because later ones read collisions and sizes built by earlier ones.
 */
using System;
using com.zenmetor.shared;
using com.zenmetor.m3g;

public partial class GamePlayHUD : Window
{
	/// <summary>
	/// Flipped only by OnScopeSwitched, not by switchScope, so while the scope camera animation
	/// runs it still holds the old mode.
	/// </summary>
	private bool scopeMode = false;
	/// <summary>
	/// Slot 0 holds the image of weapon 01 and slot 1 that of weapon 02, matching the index
	/// GetActiveWeaponIndex returns.
	/// </summary>
	private ICRenderSurface[] pWeaponImages = new ICRenderSurface[2] {null, null};
	private ICRenderSurface       pWeaponSwitchButton = null;
	private bool bIsHealthReplenishVisible = false;
	private ICRenderSurface       pSteadyButtonOn = null;
	private ICRenderSurface       pSteadyButtonOff = null;
	private ICRenderSurface       pScopeButtonEnter = null;
	private ICRenderSurface       pScopeButtonExit = null;
	private ICRenderSurface       pBulletIcon = null;
	private ICRenderSurface       pReloadButton = null;
	private ICRenderSurface		  pHealthReplenishButton = null;
	private ICRenderSurface		  pGoPillButton = null;
	private ICRenderSurface       pFireButtonOn = null;
	private ICRenderSurface       pFireButtonOff = null;
	private ICRenderSurface       pTutorialTapToShoot = null; //used in case when fire button was disabled
	private ICRenderSurface       pCameraFrame = null;
	private ICRenderSurface       pCameraFrameSelected = null;
	private CVector<ICRenderSurface>pCameraIcon = null;

	/// <summary>
	/// Width of the scope enter image. It is used as the horizontal shift of the health replenish
	/// collision, so that button sits right of the scope button.
	/// </summary>
	private int                   scopeButtonWidth = 0;
	/// <summary>
	/// Cleared when both weapon slots hold the same weapon. It then blocks the switch button's
	/// drawing, its touch and the automatic switch on an empty magazine.
	/// </summary>
	private bool				  bCanSwitchWeapon = true;
	/// <summary>
	/// When false and the active weapon has no scope attached, DrawScopeButton hides the scope
	/// button and so disables its touch.
	/// </summary>
	private bool                  bIsWeaponModelDrawn = true;
	/// <summary>
	/// Refreshed by DrawScopeButton on each paint. PointerPressed tests the scope collision only
	/// when this flag is set, so the scope button can be touched only if the last frame showed it.
	/// </summary>
	private bool                  m_bIScopeVisible = false;
	private bool				  bPreviousScopeButtonVisibleState = false;
	private Collision             m_pWeaponSwitchButtonCol = null;
	/// <summary>
	/// One box per weapon slot, both at the top right corner and each sized to its own weapon
	/// image.
	/// </summary>
	private Collision[]           weaponButtonCol = new Collision[2];
	private Collision             scopeButtonCol = null;
	private Collision             fireButtonCol = null;
	private Collision			  healthReplenishButtonCol = null;
	private Collision		      goPillButtonCol = null;
	private int					  goPillButtonOffset = 0; //distance between healthReplenish & goPill buttons(in case if healthReplenish is visible)
	/// <summary>
	/// Filled by setCamerasCount, one box per camera, stacked from top to bottom.
	/// </summary>
	private CVector<Collision>    cameraCol = new CVector<Collision>();

	//---------------------------not released in destructor-------------------------
	private DRADARIA_TriggerButton     m_pDockCoverButton = null;
	private CZoomSliderControl    m_pZoomSlider = null;
	private DRADARIA_ProgressBar       m_pHealthBar = null;
	private DRADARIA_ProgressBar       m_pArmorBar = null;
	private DRADARIA_ProgressBar       m_pXpCountdownBar = null;
	private DRADARIA_GPSHud            m_pHUD = null;
	private CDH_GameSofkeyWidget  m_pPauseButton = null;
	//------------------------------------------------------------------------------
	private bool                  m_bIsXpCountDownBarShown = false;
	/// <summary>
	/// No code here reads this field. SetCountdownTimerMultiplier changes the bar icon directly.
	/// </summary>
	private int                   m_xpMultiplier = 1;
	private bool                  m_bIsCountdownTimerActive = false;

	private int		m_fireButtonFingerID = -1; //initialize to show that control wasn't pressed
	/// <summary>
	/// Set when a touch starts on the fire button. It is cleared when the same finger lifts inside
	/// the button or drags out of it. IsFireButtonPressed exposes it.
	/// </summary>
	private bool	m_bIsFireButtonPressed = false;

	/// <summary>
	/// Not added as a child window. Paint draws it directly through Paint3DImpl, and Update updates
	/// it only while it is visible.
	/// </summary>
	private CZoomedScopeWindow    m_pZoomWindow = null;
	/// <summary>
	/// Wound and armor-hit overlays share one class; the constructor flag picks which 3D file each
	/// one loads.
	/// </summary>
	private WoundingWindow        m_pWoundWindow = null;
	private WoundingWindow        m_pArmorHitWindow = null;

	/// <summary>
	/// The pause button, the wound windows and the later widgets are added to the front in
	/// construction order.
	/// </summary>
	public GamePlayHUD():base(false)
	{
		m_pPauseButton = new CDH_GameSofkeyWidget();
		m_pPauseButton.SetAlign(ALIGN_LEFT_TOP);
		m_pPauseButton.SetOutsetSpacing((int)(5 * App.Scale()), 0);
		AddToFront(m_pPauseButton);
		// Its constructor reads the active weapon to load that weapon's scope model, so a weapon
		// must already be active when the HUD is built.
		m_pZoomWindow = new CZoomedScopeWindow();
		m_pWoundWindow = new WoundingWindow(false);
		m_pArmorHitWindow = new WoundingWindow(true);
		AddToFront(m_pWoundWindow);
		AddToFront(m_pArmorHitWindow);

		CApp.GetResourceManager();
		// These calls depend on each other's results. InitWeaponButton reads fireButtonCol and
		// pFireButtonOn. InitHealthReplehishButton reads pScopeButtonEnter and scopeButtonWidth.
		// InitGoPillButton reads healthReplenishButtonCol. InitZoomAndDock reads scopeButtonCol.
		InitFireButton();
		InitWeaponButton();
		InitSteadyButton();
		InitScopeButton();
		InitHealthReplehishButton();
		InitGoPillButton();
		InitCameraButton();
		InitReloadButton();

        App.DGH().LoadImageSurface(ref pTutorialTapToShoot, "SUR_TUTORIAL_TAP_TO_SHOT", false);

		InitZoomAndDock();
		InitBars();
		m_pHUD = new DRADARIA_GPSHud(true);

		m_pHUD.SetOutsetSpacing(0, (int)new SScreenAdaptingConstant(150, 300, -1));
		AddToFront(m_pHUD);
	}

	/// <summary>
	/// Releases the camera icons, then disposes the zoom window, then releases the named surfaces
	/// loaded by the Init methods.
	/// </summary>
	public override void Dispose()
	{
		int i;
		if (null != pCameraIcon)
		{
			// Camera icons come from the surface manager, so they are released there and not
			// through the resource manager.
			for (i = 0; i<pCameraIcon.Size(); i++)
			{
				ICRenderSurface pSurface = pCameraIcon.ElementAt(i);
				App.SurfaceManager().ReleaseSurface(pSurface);
			}
			pCameraIcon.RemoveAllElements();
		}
		m_pZoomWindow.Dispose(); m_pZoomWindow = null;
		CResourceManager mgr = CApp.GetResourceManager();
        
		mgr.ReleaseResource("SUR_HUD_WEAPON_SWITCH_BUTTON");
		mgr.ReleaseResource("SUR_HUD_STEADY_BUTTON_ON");
		mgr.ReleaseResource("SUR_HUD_STEADY_BUTTON_OFF");
		mgr.ReleaseResource("SUR_HUD_SCOPE_BUTTON_ENTER");
		mgr.ReleaseResource("SUR_HUD_SCOPE_BUTTON_EXIT");
		mgr.ReleaseResource("SUR_HUD_FIRE_BUTTON_ON");
		mgr.ReleaseResource("SUR_HUD_FIRE_BUTTON_OFF");
        mgr.ReleaseResource("SUR_TUTORIAL_TAP_TO_SHOT");
		mgr.ReleaseResource("SUR_HUD_CAMERA_FRAME");
		mgr.ReleaseResource("SUR_HUD_CAMERA_FRAME_SELECT");
		mgr.ReleaseResource("SUR_HUD_DOWNTOWN_01_CAMERA_01");
		mgr.ReleaseResource("SUR_HUD_DOWNTOWN_01_CAMERA_02");
		mgr.ReleaseResource("SUR_HUD_DOWNTOWN_01_CAMERA_03");
		mgr.ReleaseResource("SUR_HUD_DOWNTOWN_01_CAMERA_04");
		mgr.ReleaseResource("SUR_HUD_HEALTH_REPLENISH_BUTTON");
		mgr.ReleaseResource("SUR_HUD_TABLET_BUTTON");

		CDH_Weapon pGun1 = App.DGH().GetGamePlayManager().GetWeapon01();
		CDH_Weapon pGun2 = App.DGH().GetGamePlayManager().GetWeapon02();
		// Weapon images and bullet images are released only when both weapon slots return a
		// weapon. With one slot empty, neither weapon's resources are released here.
		if (pGun1 != null && pGun2 != null)
		{
			mgr.ReleaseResource(pGun1.gameImageID());
			mgr.ReleaseResource(pGun2.gameImageID());
			mgr.ReleaseResource(pGun1.bulletOnImageID());
			mgr.ReleaseResource(pGun2.bulletOnImageID());

			pGun1.releaseResources();
			pGun2.releaseResources();
		}

        mgr.ReleaseResource("IDB_HUD_HANDGUN_BULLET_ICON");

		// Dropping the hint list makes IsTutorialInProgress return false.
		m_tut_hints = null;

		// The reload image was created through the surface manager in InitReloadButton, so it is
		// released by id there.
		App.SurfaceManager().ReleaseSurface("IDB_HUD_RELOAD_BUTTON_ON");
	}

	public override void Init()
	{
	}

	public override void Update()
	{
		// Runs first so the visibility flags reflect the current settings before the armor bar
		// check below can hide it again.
		UpdateHUDsVisibility();

		// The zoom window is driven only while visible, which SetZoomSliderEnable ties to the
		// slider being enabled. Slider progress is passed straight in as the zoom value.
		if (m_pZoomSlider != null && m_pZoomWindow != null && m_pZoomWindow.IsVisible())
		{
			m_pZoomWindow.SetZoom(m_pZoomSlider.GetProgress());
			m_pZoomWindow.Update();
		}

		if (m_pHealthBar != null)
		{
			// Player values are scaled down by 1000 with integer division; for example 2500
			// becomes 2. The maximum is reset every frame, so changes in max HP show at once.
			m_pHealthBar.SetMaxValue(DRADARIA_Player.GetInstance().GetMaxHp() / 1000);
			m_pHealthBar.SetCurrValue(DRADARIA_Player.GetInstance().GetHp() / 1000);
		}
		if (m_pArmorBar != null)
		{
			// Integer division means any proof count under 1000 gives 0 and hides the bar.
			// UpdateHUDsVisibility sets the flag again at the start of each frame, so this later
			// call is what keeps the bar hidden.
			int armorDamgeProof = DRADARIA_Player.GetInstance().GetArmorDamageProofCount() / 1000;
			if (armorDamgeProof > 0)
			{
				m_pArmorBar.SetCurrValue(armorDamgeProof);
			}
			else
			{
				m_pArmorBar.SetFlag(Window.eFlag_Visible, false);
			}
		}
		//----------------------------Buttons Position Changes------------------------------

        UpdateButtonPosition();
        // processModelAnimation handles only the two weapon states. ST_CAMERA_SWITCHING_SCOPE
        // stays set until OnScopeSwitched clears it.
        if (m_modelAnimationState != eModelAnimState.ST_NONE)
        {
            processModelAnimation();
        }

		//-----------------------------Processing Show/Hide animation ---------------------
		int deltaTime = WindowApp.DeltaTimeMS();
		// Alpha moves toward 1 when shown and toward 0 when hidden, by deltaTime over 1000 ms. A
		// 16 ms frame changes it by 0.016, so a full fade takes about one second before the clamps
		// below.
		m_cur_alpha += ((m_is_visible) ? 1.0f : -1.0f) * deltaTime / CDH_GP_HUD_SHOW_HIDE_TIME_MS;
		if (m_cur_alpha < 0) m_cur_alpha = 0.0f;
		if (m_cur_alpha > 1) m_cur_alpha = 1.0f;

		// Steady time is spent only while steady is active. Once it drops below zero, steady turns
		// off and isSteadyAvailable turns false. Nothing but InitSteadyButton sets the time back.
		if (isSteadyActive())
		{
			m_steady_time_ms -= deltaTime;
			if (m_steady_time_ms < 0)
			{
				m_is_steady_active = false;
			}
		}
		//-------------------------- Processing tips ----------------------------------
		if (m_cur_hint != null)
		{
			// Each hint accumulates frame time in ms. When it reaches its show time (4000 ms for
			// every hint built here), the next hint in the list takes over.
			m_cur_hint.m_cur_time += (uint)deltaTime;
			if (m_cur_hint.m_cur_time >= m_cur_hint.m_time_to_show)
			{
				// If the current hint is no longer in the list, IndexOf gives -1 and the hint is
				// simply cleared. After the last hint, the whole list is dropped and the tutorial
				// ends.
				int idx = m_tut_hints.IndexOf(m_cur_hint);
				m_cur_hint = null;
				if (idx >= 0)
				{
					++idx;
					if (idx < m_tut_hints.Size())
					{
						m_cur_hint = m_tut_hints.ElementAt(idx);
					}
					else
					{
						m_tut_hints = null;
					}
				}
			}
		}
        // Automatic switch when the magazine runs dry, skipped while the game is paused. Both
        // weapon slots are dereferenced directly here.
        if (!App.DGH().getCSwerveGame().IsGamePaused())
        {
            CAmmo weapon1Ammo = App.DGH().GetGamePlayManager().GetWeapon01().GetActiveAmmo();
            CAmmo weapon2Ammo = App.DGH().GetGamePlayManager().GetWeapon02().GetActiveAmmo();
            int totalAmmoLeft = DRADARIA_Player.GetInstance().GetAvailableAmmo(weapon1Ammo) + DRADARIA_Player.GetInstance().GetAvailableAmmo(weapon2Ammo);

            CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
            // Switches only when the weapon is ready and empty, switching is allowed, no model
            // animation runs, either weapon still has ammo in stock, and CheckForReload(false)
            // returns false.
            if (pWeapon != null && pWeapon.IsReadyForUse() && pWeapon.bulletsLeft() == 0 && bCanSwitchWeapon &&
                m_modelAnimationState == eModelAnimState.ST_NONE && totalAmmoLeft > 0 && !pWeapon.CheckForReload(false))
            {
                // Outside scope mode it starts a weapon swap; in scope mode it leaves the scope
                // instead.
                if (!scopeMode)
                {
                    switchWeapons();
                }
                else if (scopeMode)
                {
                    switchScope();
                }
            }
        }
	}

	public override void Paint(ref ICGraphics2d g)
	{
		// Keeps drawing after Hide until the fade reaches zero.
		if (m_is_visible || m_cur_alpha > 0)
		{
			// The 3D scope view is painted before the alpha blend is pushed, so the HUD fade does
			// not apply to it.
			m_pZoomWindow.Paint3DImpl(ref g);
			int width = App.DGH().GetScreenWidth();
			int height = App.DGH().GetScreenHeight();
			App.DGH().PushAlphaBlend(m_cur_alpha);
			CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
			CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT);
			DrawWeaponButton(pWeapon);
			// The steady button disappears during any model animation and, for good, once steady
			// time has run out.
			if (isSteadyAvailable() && !isAnimatingModel()) DrawSteadyButton();
			DrawScopeButton();
			// A weapon with no active ammo has no reload button; DrawWeaponButton shows the
			// infinity sign for it instead.
			if (pWeapon != null && pWeapon.GetActiveAmmo() != null)
			{
				DrawReloadButton();
			}
			if (App.Settings().IsFireButtonEnabled())
			{
				DrawFireButton();
			}
			if (bIsHealthReplenishVisible == true)
			{
				DrawHealthReplenishButton();
			}
			// Drawn while a pill can be taken or while speed mode is running, so the countdown
			// timer stays visible during the effect.
			if (DRADARIA_Player.GetInstance().IsSpeedModeAvailable() || DRADARIA_Player.GetInstance().IsSpeedMode() == true)
			{
				DrawGoPillButton();
			}

			// Drawing tutorial tooltips
			if (m_cur_hint != null)
			{
				// Each hint image has its own anchor position. Hint ids with no branch here still
				// take up their time in Update without anything being drawn.
				if (GlobalFunctions.RESID_IS_EQUAL(m_cur_hint.m_img_id, "SUR_TUTORIAL_SLIDE_TO_LOOK_AROUND"))
				{
					App.DGH().DrawImage(m_cur_hint.m_img,
											width / 2, TUTORIAL_SLIDE_TO_LOOK_AROUND_TOP_OFFS,
											TUTORIAL_TIPS_ALPHA);
				}
				else if (GlobalFunctions.RESID_IS_EQUAL(m_cur_hint.m_img_id, "SUR_TUTORIAL_SLIDE_TO_ZOOM_OUT"))
				{
					App.DGH().DrawImage(m_cur_hint.m_img,
											TUTORIAL_SLIDE_TO_ZOOM_OUT_LEFT_OFFS, TUTORIAL_SLIDE_TO_ZOOM_OUT_TOP_OFFS,
											TUTORIAL_TIPS_ALPHA, 0, 0, 0, DGHelper.ALIGN_TOP | DGHelper.ALIGN_LEFT);
				}
				else if (GlobalFunctions.RESID_IS_EQUAL(m_cur_hint.m_img_id, "SUR_TUTORIAL_SLIDE_TO_ZOOM_IN"))
				{
					App.DGH().DrawImage(m_cur_hint.m_img,
											width - TUTORIAL_SLIDE_TO_ZOOM_IN_RIGHT_OFFS, TUTORIAL_SLIDE_TO_ZOOM_IN_TOP_OFFS,
											TUTORIAL_TIPS_ALPHA, 0, 0, 0, DGHelper.ALIGN_TOP | DGHelper.ALIGN_RIGHT);
				}
				else if (GlobalFunctions.RESID_IS_EQUAL(m_cur_hint.m_img_id, "SUR_TUTORIAL_SLIDE_TO_AIM"))
				{
					App.DGH().DrawImage(m_cur_hint.m_img,
											width / 2, TUTORIAL_SLIDE_TO_AIM_TOP_OFFS,
											TUTORIAL_TIPS_ALPHA);
				}
				else if (GlobalFunctions.RESID_IS_EQUAL(m_cur_hint.m_img_id, "SUR_TUTORIAL_BUTTON_TO_SHOT"))
				{
                    //switch to shot if control fire button is hidden since this text is hidden
                    if (!App.Settings().IsFireButtonEnabled())
                    {
                        // Centered on screen instead of beside the fire button, which is not drawn
                        // when the setting is off.
                        App.DGH().DrawImage(pTutorialTapToShoot, width / 2, height / 2,
											TUTORIAL_TIPS_ALPHA, 0, 0, 0, DGHelper.ALIGN_HCENTER | DGHelper.ALIGN_VCENTER);
                    }
                    else
                    {
                        App.DGH().DrawImage(m_cur_hint.m_img,
                                                            width - TUTORIAL_SHOT_TO_ZOOM_IN_RIGHT_OFFS, height - TUTORIAL_TAP_TO_SHOT_BOTTOM_OFFS,
                                                            TUTORIAL_TIPS_ALPHA, 0, 0, 0, DGHelper.ALIGN_BOTTOM | DGHelper.ALIGN_RIGHT);
                    }
				}
			}

			// Pops the blend pushed at the start of this block; each push is paired with this pop.
			App.DGH().PopAlphaBlend();
		}
	}

	/// <summary>
	/// Full fade time in ms, used as the divisor of the alpha step in Update.
	/// </summary>
	private static int CDH_GP_HUD_SHOW_HIDE_TIME_MS = 1000;
	/// <summary>
	/// The dock cover button's command is handled here and cleared so it does not travel further.
	/// Every other command goes to the base window.
	/// </summary>
	public override void OnCommand(ref Event e)
	{
		uint command = e.m_cmd;
		if (command == GlobalEventIds.EventId_ChangeCover)
		{
			App.DGH().getCSwerveGame().ChangeCover();
			e.Clear();
		}
		else
		{
			base.OnCommand(ref e);
		}
	}

	public override void Show()
	{
		m_is_visible = true;
	}

	/// <summary>
	/// With immediate set, alpha drops to zero so Paint stops drawing on the next frame. Otherwise
	/// the HUD fades out over the show/hide time.
	/// </summary>
	public void Hide(bool immediate = false)
	{
		m_is_visible = false;
		if (immediate)
		{
			m_cur_alpha = 0;
		}
	}

	/// <summary>
	/// Reports the target state, not the fade. It returns false while a hidden HUD is still fading
	/// out.
	/// </summary>
	public override bool IsVisible()
	{
		return m_is_visible;
	}

	/// <summary>
	/// Only the first matching branch runs, in this priority: scope, weapon switch, fire, health
	/// replenish, steady, go pill, reload. The result tells the caller what happened. EVENT_NOTHING
	/// means no button took the touch or the HUD is hidden.
	/// </summary>
	public gp_hud_event_type_t PointerPressed(int x, int y, int finger)
	{
        // During any weapon or scope animation every touch is reported as EVENT_ANIMATING_MODEL,
        // before visibility or collisions are checked.
        if (isAnimatingModel())
        {
            return gp_hud_event_type_t.EVENT_ANIMATING_MODEL;
        }
		gp_hud_event_type_t event_ret = gp_hud_event_type_t.EVENT_NOTHING;
        CAmmo weapon1Ammo = App.DGH().GetGamePlayManager().GetWeapon01().GetActiveAmmo();
        CAmmo weapon2Ammo = App.DGH().GetGamePlayManager().GetWeapon02().GetActiveAmmo();
        int totalAmmoLeft = DRADARIA_Player.GetInstance().GetAvailableAmmo(weapon1Ammo) + DRADARIA_Player.GetInstance().GetAvailableAmmo(weapon2Ammo);
		if (IsVisible())
		{
			// Scope toggles only if the last paint showed the button and the weapon is ready. A
			// press on a visible button with an unready weapon still takes the touch and returns
			// EVENT_NOTHING.
			if (m_bIScopeVisible && scopeButtonCol.checkCollision(x, y))
			{
				CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
				if (pWeapon != null && pWeapon.IsReadyForUse())
				{
					App.DGH().getCSwerveGame().m_wasScopeUsed = true;
					switchScope();
					event_ret = gp_hud_event_type_t.EVENT_ANIMATING_MODEL;
				}
			}
			else if (!isScopeMode() && IsWeaponButtonPressed(x, y) && totalAmmoLeft > 0)
			{
				CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
				if (pWeapon != null && pWeapon.IsReadyForUse())
				{
					switchWeapons();
					event_ret = gp_hud_event_type_t.EVENT_ANIMATING_MODEL;
				}
			}
			else if(App.Settings().IsFireButtonEnabled() && fireButtonCol.checkCollision(x, y))
			{
				event_ret = gp_hud_event_type_t.EVENT_FIRE_PRESSED;
				m_bIsFireButtonPressed = true;
				// The finger id is stored so that only this finger's release or drag-out clears
				// the pressed state.
				m_fireButtonFingerID = finger;
			}
			else if (bIsHealthReplenishVisible && healthReplenishButtonCol.checkCollision(x, y))
			{
				event_ret = gp_hud_event_type_t.EVENT_HEALTH_REPLENISH;
			}
			else if (isSteadyAvailable() && !isSteadyActive() && m_steady_button_col.checkCollision(x, y))
			{
				if (!isSteadyActive())
				{
					App.DGH().getCSwerveGame().m_wasSteadyUsed = true;
					event_ret = gp_hud_event_type_t.EVENT_ACTIVATE_STEADY_MODE;
					m_is_steady_active = true;
					CGameAnalytics.logSteadyActivated(App.HuntingInfo().GetAAMissionId(), App.DGH().GetGamePlayManager().GetActiveWeapon().getId());
				}
				else
				{
					event_ret = gp_hud_event_type_t.EVENT_SKIP_TOUCH;
				}
			}
			else if (DRADARIA_Player.GetInstance().IsSpeedModeAvailable() && goPillButtonCol.checkCollision(x, y))
			{
				// The pill is taken here and not by the caller, which only receives
				// EVENT_SKIP_TOUCH.
				DRADARIA_Player.GetInstance().ConsumeGoPill();
				event_ret = gp_hud_event_type_t.EVENT_SKIP_TOUCH;
			}
			else if (m_reload_button_big_col.checkCollision(x, y))
			{
				CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
				// A missing weapon returns EVENT_NOTHING, because event_ret has not changed yet at
				// this point.
				if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid weapon pointer")) return event_ret;
				int bulletsLeft = pWeapon.bulletsLeft();
				int bulletsAvailable = DRADARIA_Player.GetInstance().GetAvailableAmmo(pWeapon.GetActiveAmmo());
				int neededBulletsCount = pWeapon.numOfShots();
				// Reload starts only if the magazine holds fewer rounds than numOfShots and the
				// stock exceeds what is loaded. For example, with 2 loaded, numOfShots 5 and 30 in
				// stock, the reload starts. The touch is taken either way.
				bool bIsAmmoFound = bulletsLeft < neededBulletsCount && bulletsAvailable > bulletsLeft;
				if (pWeapon.IsReadyForUse() && !pWeapon.IsReloading())
				{
					if (bIsAmmoFound)
					{
						pWeapon.CheckForReload(true);
					}
				}

				event_ret = gp_hud_event_type_t.EVENT_SKIP_TOUCH;
			}
		}

		return event_ret;
	}

	/// <summary>
	/// Clears the fire state only when the pressing finger lifts inside the fire button. A lift
	/// outside is handled when CheckContollStateOnPointerMove sees the finger leave.
	/// </summary>
	public void CheckContollStateOnPointerReleased(int x, int y, int finger)
	{
		if ( App.Settings().IsFireButtonEnabled() 
			&& fireButtonCol.checkCollision(x, y) 
			&& finger == m_fireButtonFingerID )
		{
			m_bIsFireButtonPressed = false;
			m_fireButtonFingerID = -1;
		}
	}

	public void CheckContollStateOnPointerMove(int x, int y, int oldX, int oldY, int finger) //should be called each time tap control on game screen
	{
		if ( !App.Settings().IsFireButtonEnabled() ) return;

		// Clears the state when the previous point was inside the fire button and the new one is
		// outside, for the same finger.
		if ( !fireButtonCol.checkCollision(x, y) 
			&& fireButtonCol.checkCollision(oldX, oldY) 
			&& finger == m_fireButtonFingerID)
		{
			m_bIsFireButtonPressed = false;
			m_fireButtonFingerID = -1;
		}
	}

	public bool isScopeMode() { return scopeMode; }

	public bool isSteadyActive() { return m_is_steady_active; }

	/// <summary>
	/// Starts at -1, which means unavailable, until InitSteadyButton sets the scaled duration. It
	/// turns false again only when Update counts the time below zero.
	/// </summary>
	public bool isSteadyAvailable() { return m_steady_time_ms >= 0; }

	/// <summary>
	/// Ties the zoom window's visibility to the slider, so Update and Paint3D drive the 3D scope
	/// view only while zooming is possible.
	/// </summary>
	public void SetZoomSliderEnable( bool bEnable )
	{
		m_pZoomSlider.Enable(bEnable);
		m_pZoomWindow.SetVisible(bEnable);
	}

	public float GetZoomSliderProgress()
	{
		// Returns 0 when the slider is missing, after CHECK has reported it.
		if ( !GlobalFunctions.CHECK( m_pZoomSlider != null, "Invalid pointer to zoom slider" ) ) return 0.0f;
		
		return m_pZoomSlider.GetProgress();
	}

	/// <summary>
	/// Can be rebuilt any number of times until InitScopeHints runs. It replaces the list contents
	/// and restarts at the first hint. The steady hint is added only while steady is available and
	/// not in use.
	/// </summary>
	public void InitReticuleHints()
	{
		if (m_dont_init_hints_more == false)
		{
			m_cur_tutorial_type = tutorial_type_t.TUTORIAL_RETICULE;
			if (m_tut_hints == null) m_tut_hints = new CVector<TutorialHint>();
			m_tut_hints.Clear();
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_SLIDE_TO_AIM", 4000));
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_SLIDE_TO_LOOK_AROUND", 4000));
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_BUTTON_TO_SHOT", 4000));
			if (isSteadyAvailable() && !isSteadyActive()) m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_TAP_TO_STEADY", 4000));
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_TAP_TO_USE_SCOPE", 4000));
			m_cur_hint = m_tut_hints.ElementAt(0);
		}
	}

	public void InitScopeHints()
	{
		if (m_dont_init_hints_more == false)
		{
			m_cur_tutorial_type = tutorial_type_t.TUTORIAL_SCOPE;
			// Blocks both hint builders from then on, so the scope tutorial is shown at most once
			// and the reticule tutorial cannot restart after it.
			m_dont_init_hints_more = true;
			if (m_tut_hints == null) m_tut_hints = new CVector<TutorialHint>();
			m_tut_hints.Clear();
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_SLIDE_TO_AIM", 4000));
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_BUTTON_TO_SHOT", 4000));
			if (isSteadyAvailable() && !isSteadyActive()) m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_TAP_TO_STEADY", 4000));
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_SLIDE_TO_ZOOM_IN", 4000));
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_SLIDE_TO_ZOOM_OUT", 4000));
			m_tut_hints.AddElement(new TutorialHint("SUR_TUTORIAL_LEAVE_SCOPE", 4000));
			m_cur_hint = m_tut_hints.ElementAt(0);
		}
	}

	/// <summary>
	/// Builds a small box for drawing and a large one for touches. For example, a 40×40 image with
	/// the small box at y 60 gives a small box 40 wide ending 40 px lower. If GetMaxY returns its
	/// bottom edge of 100, the big box is 80 wide and 180 tall, anchored at the top right corner.
	/// </summary>
	public void InitReloadButton()
	{
		pReloadButton = App.SurfaceManager().CreateSurface("IDB_HUD_RELOAD_BUTTON_ON", true);
		uint width = 0, height = 0;
		pReloadButton.GetWidthAndHeight(out width, out height);

		//---create reload button collision
		m_reload_button_col = new Collision();
		m_reload_button_col.append(new CRectangle(0, 0, (int)width, (int)height), 0, 0);
		m_reload_button_col.SetPosition(WindowApp.Width() - (int)width, (int)new SScreenAdaptingConstant(60, 120, -1));

		//---create reload button expanded collision
		m_reload_button_big_col = new Collision();
		m_reload_button_big_col.append(new CRectangle(0, 0, (int)width*2, (int)m_reload_button_col.GetMaxY() + (int)height*2), 0, 0);
		m_reload_button_big_col.SetPosition(WindowApp.Width() - (int)width*2, 0);
	}

	/// <summary>
	/// True from the moment a hint builder runs until the last hint times out in Update or Dispose
	/// drops the list.
	/// </summary>
	public bool IsTutorialInProgress() { return m_tut_hints != null && !m_tut_hints.IsEmpty(); }

	/// <summary>
	/// Stacks the camera frames vertically, centered on screen, 2 px from the left edge. For
	/// example, a 50 px frame, 4 cameras and a 480 px screen give a 200 px stack starting at y 140,
	/// with frames at 140, 190, 240 and 290. Each call appends further boxes.
	/// </summary>
	public void setCamerasCount(int count)
	{
		GlobalFunctions.ASSERT((pCameraFrame != null && pCameraFrameSelected != null), "You should call InitCameraButtons first");
		uint width = 0, height = 0;
		pCameraFrame.GetWidthAndHeight(out width, out height);
		int fullHeight = (int)(height * count);
		int border = GetBorderSize();
		int top = ((int)App.DGH().GetScreenHeight() - fullHeight) / 2;
		for (int i = 0; i < count; i++)
		{
			int currTop = (int)(height * i);
			Collision col = new Collision(new CRectangle(border, top + currTop, (int)width, (int)height), 0, 0);
			cameraCol.AddElement(col);
		}
	}

	/// <summary>
	/// camId is not used. Icons are appended in call order, so icon i matches camera i only when
	/// calls come in camera order.
	/// </summary>
	public void setCameraImage(int camId, ICRenderSurface surf)
	{
		if (pCameraIcon == null) pCameraIcon = new CVector<ICRenderSurface>();
		pCameraIcon.AddElement(surf);
	}

	public void setCameraImage(int camId, string imageId)
	{
		ICRenderSurface pSurface = App.SurfaceManager().CreateSurface(imageId, true);
		if (pCameraIcon == null) pCameraIcon = new CVector<ICRenderSurface>();
		pCameraIcon.AddElement(pSurface);
	}

	/// <summary>
	/// getCameraSurface returns null, so this adds one null icon per camera. DrawCameraButton skips
	/// null icons and draws only the frames.
	/// </summary>
	public void CreateCameraImages(int camerasCount, int locationId)
	{
		setCamerasCount(camerasCount);
		for (int i = 0; i < camerasCount; i++)
		{
			setCameraImage(i, getCameraSurface(i, locationId));
		}
	}

	/// <summary>
	/// Starts the scoped recoil animation; CZoomedScopeWindow.Update plays it over the following
	/// frames.
	/// </summary>
	public void Shot()
	{
		if (m_pZoomWindow != null)
		{
			m_pZoomWindow.PlayShotEffect();
		}
	}

	/// <summary>
	/// Armor hits and body hits use separate overlays, each with its own 3D file.
	/// </summary>
	public void PlayEnjureEffect(float angle, bool isArmor)
	{
		if ( isArmor )
		{
			if ( m_pArmorHitWindow != null ) m_pArmorHitWindow.StartEffect(angle);
		}
		else
		{
			if ( m_pWoundWindow != null ) m_pWoundWindow.StartEffect(angle);
		}
	}

	public tutorial_type_t GetCurTutorialType() { return m_cur_tutorial_type; }

	/// <summary>
	/// Only records the wish. The bar's visibility changes on the next UpdateHUDsVisibility, which
	/// also requires the HUD setting to be on.
	/// </summary>
	public void ShowCountdownTimer(bool isShown)
	{
		if ( !GlobalFunctions.CHECK( m_pXpCountdownBar != null, "Invalid countdown bar pointer" ) ) return;

		m_bIsXpCountDownBarShown = isShown;
	}

	public void SetCountdownTimerValue(int timeMS)
	{
		if ( !GlobalFunctions.CHECK( m_pXpCountdownBar != null, "Invalid countdown bar pointer" ) ) return;

		// Milliseconds become whole seconds by integer division; for example 12500 shows as 12.
		m_pXpCountdownBar.SetCurrValue(timeMS/1000);
	}

	public void SetCountdownTimerLimit(int timeMS)
	{
		if ( !GlobalFunctions.CHECK( m_pXpCountdownBar != null, "Invalid countdown bar pointer" ) ) return;

		m_pXpCountdownBar.SetMaxValue(timeMS/1000);
	}

	public void SetCountdownTimerMultiplier(int multi)
	{
		if ( !GlobalFunctions.CHECK( m_pXpCountdownBar != null, "Invalid countdown bar pointer" ) ) return;

		// Only multipliers 1 and 2 change the icon. Any other value leaves the current icon, which
		// starts as the x3 icon set in InitBars.
		switch( multi )
		{
		case 1:  m_pXpCountdownBar.SetDescImage("IDB_HUD_ICON_XP_MULTY_1"); break;
		case 2:  m_pXpCountdownBar.SetDescImage("IDB_HUD_ICON_XP_MULTY_2"); break;
		default: return;
		}
	}

	public void SetWeaponModelDrawn(bool isDrawn)
	{
		bIsWeaponModelDrawn = isDrawn;
	}
	public bool IsFireButtonPressed(){ return m_bIsFireButtonPressed; }

	/// <summary>
	/// Called once the scope camera move has finished. It flips the mode and clears
	/// ST_CAMERA_SWITCHING_SCOPE, which otherwise keeps blocking touches and the automatic switch.
	/// </summary>
	public void OnScopeSwitched()
	{
		scopeMode = !scopeMode;
		m_modelAnimationState = eModelAnimState.ST_NONE;
	}

	private int GetActiveWeaponIndex()
	{
		CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetWeapon01();
		CDH_Weapon pWeapon2 = App.DGH().GetGamePlayManager().GetWeapon02();
		CDH_Weapon pActiveWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
		// Any active weapon that is not weapon 01 maps to slot 1, a null active weapon included.
		if (pActiveWeapon == pWeapon)
		{
			return 0;
		}
		return 1;
	}

	private void DrawPictureImpl(ICRenderSurface pSurface, int centerX, int centerY)
	{
		GlobalFunctions.ASSERT(pSurface != null, "Invalid pointer to surface");
		// Draws at full alpha, centered on the given point, for all the HUD buttons.
		App.DGH().DrawImage(pSurface, centerX, centerY, 1, 0, 0, 0, DGHelper.ALIGN_HCENTER | DGHelper.ALIGN_VCENTER);
	}

	private bool IsWeaponButtonPressed( int x, int y )
	{
		if (!bCanSwitchWeapon) return false;
		return m_pWeaponSwitchButtonCol.checkCollision(x, y);
	}

	private int GetBorderSize()
	{
		// Fixed 2 px margin used for button placement and text offsets.
		return 2;
	}

	/// <summary>
	/// Places the switch button on the right edge, above the fire button. For example, on a 480 px
	/// screen with a 100 px fire image and a 60 px switch image, the switch box starts at y 290,
	/// which leaves 30 px between it and the fire button at y 380. This relies on InitFireButton
	/// having built fireButtonCol.
	/// </summary>
	private void InitWeaponButton()
	{
		//---weapon switch button---
		CDH_Weapon pWeapon1 = App.DGH().GetGamePlayManager().GetWeapon01();
		CDH_Weapon pWeapon2 = App.DGH().GetGamePlayManager().GetWeapon02();

		// Both slots hold the same weapon, so there is nothing to switch to.
		if (pWeapon1 == pWeapon2)
		{
			bCanSwitchWeapon = false;
		}

		pWeaponImages[0] = pWeapon1.getGameImage();
		pWeaponImages[1] = pWeapon2.getGameImage();

		App.DGH().LoadImageSurface(ref pWeaponSwitchButton, "SUR_HUD_WEAPON_SWITCH_BUTTON", false);

		int maxFireButtonX = fireButtonCol.GetMaxX();

		int fireButtonMinX = fireButtonCol.GetMinX();
		int fireButtonMaxY = fireButtonCol.GetMaxY();
		int fireButtonMinY = fireButtonCol.GetMinY();
		int fireButtonCenterX = fireButtonCol.GetCenterX();
		int fireButtonCenterY = fireButtonCol.GetCenterY();

		//---create weapon switch button---
		int switchWeaponButtonX = (int)App.DGH().GetScreenWidth() - Window.ImageWidth(pWeaponSwitchButton);

		int switchWeaponButtonY = (int)App.DGH().GetScreenHeight()
									- Window.ImageHeight(pFireButtonOn)
									- Window.ImageHeight(pWeaponSwitchButton)
									- Window.ImageHeight(pWeaponSwitchButton)/2;

		m_pWeaponSwitchButtonCol = new Collision();
		m_pWeaponSwitchButtonCol.append(new CRectangle(switchWeaponButtonX, switchWeaponButtonY,
													  Window.ImageWidth(pWeaponSwitchButton), Window.ImageHeight(pWeaponSwitchButton)),
													  0,
													  0);

		//---weapon images collision---
		uint imageWidth = 0, imageHeight = 0;
		int borderSize = (int)(5 * App.Scale());
		// Both weapon boxes sit at the top right with a margin of 5 px times the scale, each sized
		// to its own image, so the one matching the active weapon is drawn there.
		for (int i = 0; i < 2; ++i)
		{
			pWeaponImages[i].GetWidthAndHeight(out imageWidth, out imageHeight);
            int posX = (int)(App.DGH().GetScreenWidth() - imageWidth - borderSize);
            int posY = GetBorderSize();
			weaponButtonCol[i] = new Collision();
			weaponButtonCol[i].append(new CRectangle(posX, posY, (int)imageWidth, (int)imageHeight), 0, 0);
		}
	}

	/// <summary>
	/// Steady time is 5000 ms stretched by the endurance skill: coef = 1 + skill × 1.5. A skill
	/// coefficient of 0.4 gives 1.6 and 8000 ms. Time and active flag are reset here, which is the
	/// only place steady becomes available again.
	/// </summary>
	private void InitSteadyButton()
	{
		App.DGH().LoadImageSurface(ref pSteadyButtonOn, "SUR_HUD_STEADY_BUTTON_ON", false);
		App.DGH().LoadImageSurface(ref pSteadyButtonOff, "SUR_HUD_STEADY_BUTTON_OFF", false);
		GlobalFunctions.ASSERT(pSteadyButtonOn != null && pSteadyButtonOff != null, "Invalid steady button image pointer(s)");

		uint width = 0, height = 0;
		pSteadyButtonOn.GetWidthAndHeight(out width, out height);

		m_steady_start_time_value_ms = 5000;
		float coef = 1.0f + App.DGH().GetPlayerData().GetSkillLevelCoef(CDH_PlayerData.skill_type_t.SKILL_ENDURANCE)*1.5f;
		m_steady_start_time_value_ms = (int)(coef * m_steady_start_time_value_ms);
		m_steady_time_ms = m_steady_start_time_value_ms;
		m_is_steady_active = false;

		m_steady_button_col = new Collision();
		// The rectangle is offset by half its size, so the collision's position is the button
		// center. SetPosition below places that center at mid-screen, half a height plus the
		// border above the bottom.
		m_steady_button_col.append(new CRectangle(0, 0, (int)width, (int)height), -(int)width/2, -(int)height/2);
		m_modelAnimationState = eModelAnimState.ST_NONE;

        int screenWidth = (int)App.DGH().GetScreenWidth();
        int screenHeight = (int)App.DGH().GetScreenHeight();

        m_steady_button_col.SetPosition((screenWidth >> 1), (int)(screenHeight - height / 2 - GetBorderSize()));

	}

	/// <summary>
	/// The scope button sits in the bottom left corner. Its width is kept in scopeButtonWidth for
	/// the health replenish placement.
	/// </summary>
	private void InitScopeButton()
	{
		App.DGH().LoadImageSurface(ref pScopeButtonEnter, "SUR_HUD_SCOPE_BUTTON_ENTER", false);
		App.DGH().LoadImageSurface(ref pScopeButtonExit, "SUR_HUD_SCOPE_BUTTON_EXIT", false);
		// The bullet icon drawn next to the ammo text comes from the surface manager, and Dispose
		// releases it by id through the resource manager.
		pBulletIcon = App.SurfaceManager().CreateSurface("IDB_HUD_HANDGUN_BULLET_ICON", true);

		if (!GlobalFunctions.CHECK(pScopeButtonEnter != null, "Can't fing scope button enter")) return;
		if (!GlobalFunctions.CHECK(pScopeButtonExit != null, "Can't fing scope button exit")) return;

		uint width = 0, height = 0;
		pScopeButtonEnter.GetWidthAndHeight(out width, out height);
		scopeButtonWidth = (int)width;

		int posX = 0; int posY = (int)App.DGH().GetScreenHeight() - (int)height;
		scopeButtonCol = new Collision();
		scopeButtonCol.append(new CRectangle(posX, posY, (int)width, (int)height), 0, 0);
	}

	/// <summary>
	/// Leaving the scope restores the camera view for weapons without a scope, or turns off the
	/// zoom slider and window for scoped ones, then scopes out and restores the reticule cursor.
	/// Entering only calls ScopeIn. In both cases, touches are blocked until OnScopeSwitched runs.
	/// </summary>
	public void switchScope()
	{
		CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
		GlobalFunctions.ASSERT(pWeapon != null, "Invalid active weapon pointer");

        if (scopeMode)
        {
            if (!pWeapon.isScopeAttached())
            {
                App.DGH().getCSwerveGame().m_pCamera.restoreView(true);
            }
            else
            {
                SetZoomSliderEnable(false);
            }
            pWeapon.ScopeOut();
            App.DGH().getCSwerveGame().setCursorReticul();
        }
        else
        {
            pWeapon.ScopeIn();
        }
        m_modelAnimationState = eModelAnimState.ST_CAMERA_SWITCHING_SCOPE;
	}

	/// <summary>
	/// The fire button fills the bottom right corner at its image size. If either image fails to
	/// load, fireButtonCol stays null.
	/// </summary>
	private void InitFireButton()
	{
		App.DGH().LoadImageSurface(ref pFireButtonOn, "SUR_HUD_FIRE_BUTTON_ON", false);
		App.DGH().LoadImageSurface(ref pFireButtonOff, "SUR_HUD_FIRE_BUTTON_OFF", false);

		if (!GlobalFunctions.CHECK(pFireButtonOn != null, "Can't fing fire button on")) return;
		if (!GlobalFunctions.CHECK(pFireButtonOff != null, "Can't fing fire button off")) return;

		uint width = 0, height = 0;
		pFireButtonOn.GetWidthAndHeight(out width, out height);

		int posX = (int)(App.DGH().GetScreenWidth() - width);
		int posY = (int)(App.DGH().GetScreenHeight() - height);
		fireButtonCol = new Collision();
		fireButtonCol.append(new CRectangle(posX, posY, (int)width, (int)height), 0, 0);
	}

	/// <summary>
	/// XGA is checked before VGA, and any other screen gets the smallest value. GetZoomRadius
	/// follows the same tiers.
	/// </summary>
	private static int GetZoomOffset()
	{
		if (App.IsXGA())
		{
			return 370;
		}
		else if (App.IsVGA())
		{
			return 290;
		}
		return 168;
	}

	private static int GetZoomRadius()
	{
		if (App.IsXGA())
		{
			return 463;
		}
		else if (App.IsVGA())
		{
			return 355;
		}
		return 216;
	}

	private void InitZoomAndDock()
	{
		m_pZoomSlider = new CZoomSliderControl(new ImageRes("SUR_ZOOM_SLIDER"), new ImageRes("SUR_ZOOM_TRACK"));
		// The slider starts at progress 1, which SetZoom turns into zoom position 0. It stays
		// disabled until SetZoomSliderEnable(true).
		m_pZoomSlider.SetParams(21, GetZoomOffset(), GetZoomRadius());
		m_pZoomSlider.SetProgress(1);
		m_pZoomSlider.Enable(false);
		AddToFront(m_pZoomSlider);

        //PAUSE BUTTON
        CDH_GameSofkeyWidget.GetPauseButtonHeight();

		//------------------------------DOCK COVER Button--------------------------------
		ImageRes hide_img = new ImageRes("SUR_DOCKCOVER_HIDE");
		ImageRes unhide_img = new ImageRes("SUR_DOCKCOVER_UNHIDE");
		m_pDockCoverButton = new DRADARIA_TriggerButton(unhide_img, hide_img);
		m_pDockCoverButton.SetAlign(ALIGN_CENTER);

		App.DGH().GetScreenHeight();

        // The dock cover button's outset is the scope button's height plus half its own height,
        // keeping it clear of the scope button.
        int margin = scopeButtonCol.GetMaxY() - scopeButtonCol.GetMinY() + m_pDockCoverButton.Height()/2;
        
        m_pDockCoverButton.SetOutsetSpacing(margin, 0);

		// Presses come back through OnCommand, which calls ChangeCover.
		m_pDockCoverButton.SetCommand(GlobalEventIds.EventId_ChangeCover);
		AddToFront(m_pDockCoverButton);
	}

	/// <summary>
	/// The left bars start right of the pause button image and stack downward: health first, then
	/// armor if the player had armor when the HUD was built. The countdown bar uses the armor row's
	/// height at a fixed right-hand offset.
	/// </summary>
	private void InitBars()
	{
		ImageRes img = new ImageRes("SUR_HUD_PAUSE_BUTTON");
		ICRenderSurface surf = img.Surface;
		uint w = 0, h = 0;
		// If the pause image is missing, w stays 0 and the bars start just past the border and the
		// spacing constant.
		if (null != surf)
		{
			surf.GetWidthAndHeight(out w, out h);
		}

		// LEFT BARS
		int hor_offs = (int)(w + GetBorderSize() + (int)new SScreenAdaptingConstant(11, 22, -1));
		int ver_offs = GetBorderSize();
		ver_offs += (int)new SScreenAdaptingConstant(6, 12, -1);

		int bar_width = (int)new SScreenAdaptingConstant(110, 220, -1);
		m_pHealthBar = new DRADARIA_ProgressBar(DRADARIA_ProgressBar.BAR_HEALTH, bar_width);
		m_pHealthBar.SetCorner(hor_offs, ver_offs);
		m_pHealthBar.SetMaxValue(DRADARIA_Player.GetInstance().GetMaxHp() / 1000);
		m_pHealthBar.SetCurrValue(DRADARIA_Player.GetInstance().GetHp() / 1000);
		m_pHealthBar.SetDescImage("IDB_HUD_ICON_HEALTH");
		AddToFront(m_pHealthBar);

		// Moves down one bar height, so armor sits directly under health.
		ver_offs += m_pHealthBar.Height();
	
		if (DRADARIA_Player.GetInstance().IsArmorAvailable())
		{
			m_pArmorBar = new DRADARIA_ProgressBar(DRADARIA_ProgressBar.BAR_ARMOR, bar_width);
			m_pArmorBar.SetCorner(hor_offs, ver_offs);
			m_pArmorBar.SetStyle(DRADARIA_ProgressBar.EStyle.STYLE_SLASH);
			m_pArmorBar.SetMaxValue(DRADARIA_Player.GetInstance().GetArmorDamageProofMax() / 1000);
			m_pArmorBar.SetCurrValue(DRADARIA_Player.GetInstance().GetArmorDamageProofCount() / 1000);
			m_pArmorBar.SetDescImage("IDB_HUD_ICON_ARMOR");
			AddToFront(m_pArmorBar);
		}

		//-------------------------------------------------------------------------------
		// RIGHT STACK OF BARS

		SScreenAdaptingConstant hor_offs_r = new SScreenAdaptingConstant(158, 316, -1);

		int count_down_timeMS = App.HuntingInfo().GetXpMultiX3Sec();

		m_pXpCountdownBar = new DRADARIA_ProgressBar(DRADARIA_ProgressBar.BAR_COUNTDOWN, bar_width);
		m_pXpCountdownBar.SetCorner((int)hor_offs_r, ver_offs);
		m_pXpCountdownBar.SetStyle(DRADARIA_ProgressBar.EStyle.STYLE_TIMER);
		m_pXpCountdownBar.SetCurrValue(count_down_timeMS);
		m_pXpCountdownBar.SetMaxValue(count_down_timeMS);
		m_pXpCountdownBar.SetDescImage("IDB_HUD_ICON_XP_MULTY_3");
		AddToFront(m_pXpCountdownBar);
	}

	/// <summary>
	/// Loads only the frame images. The collisions are built later by setCamerasCount, which
	/// asserts that both images are loaded.
	/// </summary>
	private void InitCameraButton()
	{
		App.DGH().LoadImageSurface(ref pCameraFrame, "SUR_HUD_CAMERA_FRAME", false);
		App.DGH().LoadImageSurface(ref pCameraFrameSelected, "SUR_HUD_CAMERA_FRAME_SELECT", false);

		if (!GlobalFunctions.CHECK(pCameraFrame != null, "Can't fing fire button on")) return;
		GlobalFunctions.CHECK(pCameraFrameSelected != null, "Can't fing fire button off");
	}

	/// <summary>
	/// The button sits at the bottom left inside the border and is then shifted right by
	/// scopeButtonWidth so it clears the scope button. UpdateButtonPosition changes this shift
	/// every frame.
	/// </summary>
	private void InitHealthReplehishButton()
	{
		App.DGH().LoadImageSurface(ref pHealthReplenishButton, "SUR_HUD_HEALTH_REPLENISH_BUTTON", false);

		if ( !GlobalFunctions.CHECK(pHealthReplenishButton != null, "Can't fing health replenish button") ) return;

		uint width= 0, height = 0;
		pHealthReplenishButton.GetWidthAndHeight(out width, out height);

		int posX = (int)(GetBorderSize() );
		int posY = (int)(App.DGH().GetScreenHeight() - (int)height - GetBorderSize());

		uint secondHeight = 0;
		pScopeButtonEnter.GetWidthAndHeight(out width, out secondHeight);

		healthReplenishButtonCol = new Collision();
		healthReplenishButtonCol.append(new CRectangle(posX, posY, (int)width, (int)height), 0, 0);

		healthReplenishButtonCol.SetPosition(scopeButtonWidth, 0);
	}

	/// <summary>
	/// The go-pill box starts just right of the replenish box. goPillButtonOffset holds the
	/// distance between their centers, and the box is then shifted left by that distance toward the
	/// replenish slot.
	/// </summary>
	private void InitGoPillButton()
	{
		App.DGH().LoadImageSurface(ref pGoPillButton, "SUR_HUD_TABLET_BUTTON", false);

		if ( !GlobalFunctions.CHECK(pGoPillButton != null, "Can't fing go pill button") ) return;

		uint width = 0, height = 0;
		pGoPillButton.GetWidthAndHeight(out width, out height);

		int posX = healthReplenishButtonCol.GetMaxX() + (int)GetBorderSize();
		int posY = (int)(App.DGH().GetScreenHeight() - (int)height - GetBorderSize());

		goPillButtonCol = new Collision();
		goPillButtonCol.append(new CRectangle(posX, posY, (int)width, (int)height), 0, 0);
		goPillButtonOffset = goPillButtonCol.GetCenterX() - healthReplenishButtonCol.GetCenterX();

		goPillButtonCol.SetPosition(-goPillButtonOffset, 0);
	}

	/// <summary>
	/// Runs every frame. Replenish shows only when the player can heal and is below max HP. When
	/// the go-pill button also shows, the replenish box is shifted further right by the go-pill
	/// center X so the two do not overlap.
	/// </summary>
	private void UpdateButtonPosition()
	{
		bIsHealthReplenishVisible = DRADARIA_Player.GetInstance().CanRestoreHealth()
									&& DRADARIA_Player.GetInstance().GetHp() < DRADARIA_Player.GetInstance().GetMaxHp();

		bool activateGoPill = DRADARIA_Player.GetInstance().IsSpeedModeAvailable() || DRADARIA_Player.GetInstance().IsSpeedMode();

		if ( bIsHealthReplenishVisible && activateGoPill )
		{
			healthReplenishButtonCol.SetPosition(scopeButtonWidth + goPillButtonCol.GetCenterX(), 0);
		}
		else
		{
			healthReplenishButtonCol.SetPosition(scopeButtonWidth, 0);
		}
	}

	/// <summary>
	/// Every child widget follows the HUD setting. The countdown bar also needs
	/// ShowCountdownTimer(true). The wound overlays are not switched here; StartEffect checks the
	/// setting itself.
	/// </summary>
	private void UpdateHUDsVisibility()
	{
		GlobalFunctions.ASSERT(m_pXpCountdownBar != null && m_pXpCountdownBar != null, "Invalid HUD element pointer");

		if (m_pPauseButton != null) m_pPauseButton.SetFlag(eFlag_Visible, App.Settings().IsHUDButtonEnabled());
		if (m_pHealthBar != null) m_pHealthBar.SetFlag(eFlag_Visible, App.Settings().IsHUDButtonEnabled());
		if (m_pArmorBar != null) m_pArmorBar.SetFlag(eFlag_Visible, App.Settings().IsHUDButtonEnabled());
		if (m_pXpCountdownBar != null) m_pXpCountdownBar.SetFlag(eFlag_Visible, App.Settings().IsHUDButtonEnabled() && m_bIsXpCountDownBarShown);
		if (m_pHUD != null) m_pHUD.SetFlag(eFlag_Visible, App.Settings().IsHUDButtonEnabled());
	}

	private void DrawReloadButton()
	{
		// Hidden in scope mode. The big reload collision still takes touches there.
		if ( !isScopeMode() && App.Settings().IsHUDButtonEnabled() )
		{
			DrawPictureImpl(pReloadButton, m_reload_button_col.GetCenterX(), m_reload_button_col.GetCenterY());
		}
	}

	private void DrawScopeButton()
	{
		// When HUD buttons are off, it returns before touching m_bIScopeVisible, so the last value
		// stays in effect for PointerPressed.
		if ( !App.Settings().IsHUDButtonEnabled() ) return;

		m_bIScopeVisible = false;
		if (!bIsWeaponModelDrawn && !App.DGH().GetGamePlayManager().GetActiveWeapon().isScopeAttached())
		{
			return;
		}
		m_bIScopeVisible = true;
		ICRenderSurface pScopeSurface = scopeMode ? pScopeButtonExit : pScopeButtonEnter;
		int centerX = scopeButtonCol.GetCenterX();
		int centerY = scopeButtonCol.GetCenterY();
		DrawPictureImpl(pScopeSurface, centerX, centerY);
	}

    /// <summary>
    /// Centers the number on the collision center, nudged 2 × scale right and 3 × scale up. For
    /// example, center 100, text width 20 and scale 1 give x 92.
    /// </summary>
    private static void DrawNumberWithinThe(Collision collision, int num)
    {
        CFont ammoFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS);
        if (!GlobalFunctions.CHECK(ammoFont != null, "Can't find font")) return;
        string numberStr = String.Format("{0}", num);
        int numWidth = ammoFont.MeasureTextWidth(numberStr);
        int numHeight = ammoFont.GetFontHeight();
        int x = collision.GetCenterX() - numWidth / 2 + 2 * App.Scale();
        int y = collision.GetCenterY() - numHeight / 2 - 3 * App.Scale();
        ammoFont.PaintText(numberStr, numberStr.Length, x, y);
    }

    /// <summary>
    /// Same horizontal placement as DrawNumberWithinThe, but vertically centered on the collision's
    /// top edge, so the text straddles the button top.
    /// </summary>
    private static void DrawStringAboveThe(Collision collision, string pStr)
    {
        CFont ammoFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS);
        if (!GlobalFunctions.CHECK(ammoFont != null, "Can't find font")) return;
        int numWidth = ammoFont.MeasureTextWidth(pStr);
        int numHeight = ammoFont.GetFontHeight();
        int x = collision.GetCenterX() - numWidth / 2 + 2 * App.Scale();
        int y = collision.GetMinY() - numHeight / 2 - 3 * App.Scale();
        ammoFont.PaintText(pStr, pStr.Length, x, y);
    }

    
	private void DrawHealthReplenishButton()
	{
		if ( !App.Settings().IsHUDButtonEnabled() ) return;
        DrawPictureImpl(pHealthReplenishButton, healthReplenishButtonCol.GetCenterX(), healthReplenishButtonCol.GetCenterY());
        // The medkit count is printed over the button image.
        int healthPacksCnt = DRADARIA_Player.GetInstance().GetMedkitsCount();
        DrawNumberWithinThe(healthReplenishButtonCol, healthPacksCnt);
	}

	private void DrawGoPillButton()
	{
        if (!App.Settings().IsHUDButtonEnabled()) return;

        DrawPictureImpl(pGoPillButton, goPillButtonCol.GetCenterX(), goPillButtonCol.GetCenterY());

        int goPillCount = DRADARIA_Player.GetInstance().GetRemainingPillCount();
        // Remaining speed time in whole seconds. A value under 1000 ms gives 0, and the timer is
        // then not drawn.
        int timeToSpend = DRADARIA_Player.GetInstance().GetSpeedTimeMS() / 1000;

        DrawNumberWithinThe(goPillButtonCol, goPillCount);
        if (timeToSpend > 0)
        {
            int TIMER_MINUTE = 60;
            // Splits seconds into minutes and zero-padded seconds; 125 s gives "2 : 05".
            int minutes = timeToSpend / TIMER_MINUTE;
            int seconds = timeToSpend % TIMER_MINUTE;

            const string TIMER_STR_FORMAT = "{0} : {1}";
            string pStr = (string)(XString.Format(TIMER_STR_FORMAT, minutes, seconds < 10 ? ("0" + seconds) : "" + seconds));
            DrawStringAboveThe(goPillButtonCol, pStr);
        }
    }
	
	private void DrawFireButton()
	{
		if ( !App.Settings().IsHUDButtonEnabled() ) return;

		// The on image shows while the active weapon is ready and the off image otherwise. The
		// active weapon is dereferenced without a null check.
		bool weaponIsReady = App.DGH().GetGamePlayManager().GetActiveWeapon().IsReadyForUse();
		ICRenderSurface pSurface = weaponIsReady ? pFireButtonOn : pFireButtonOff;
		DrawPictureImpl(pSurface, fireButtonCol.GetCenterX(), fireButtonCol.GetCenterY());        
    }

	private void DrawCameraButton()
	{
		if ( !App.Settings().IsHUDButtonEnabled() ) return;
		if ( !GlobalFunctions.CHECK(pCameraFrame != null, "Invalid pointer to CameraFrame image") ) return;
		if ( !GlobalFunctions.CHECK(pCameraFrameSelected != null, "Invalid pointer to CameraFrameSelected image") ) return;

		// For each camera it draws the frame, then the icon if one exists for that index, then the
		// selected frame on top for the current camera id.
		for (int i = 0; i < cameraCol.Size(); i++)
		{
			int centerX = cameraCol.ElementAt(i).GetCenterX();
			int centerY = cameraCol.ElementAt(i).GetCenterY();
			DrawPictureImpl(pCameraFrame, centerX, centerY);

			if (i < pCameraIcon.Size())
			{
				ICRenderSurface cameraIcon = pCameraIcon.ElementAt(i);
				if (cameraIcon != null)
				{
					DrawPictureImpl(cameraIcon, centerX, centerY);
				}
			}
			if (App.DGH().getCSwerveGame().GetCurrCamId() == i)
			{
				DrawPictureImpl(pCameraFrameSelected, centerX, centerY);
			}
		}
	}

	private void DrawWeaponButton(CDH_Weapon pWeapon)
	{
		if ( !App.Settings().IsHUDButtonEnabled() ) return;

		// Picks the slot of the active weapon, so its image and box are used.
		int gunIdx = GetActiveWeaponIndex();
		ICRenderSurface pSurface = pWeaponImages[gunIdx];
		Collision col = weaponButtonCol[gunIdx];
		// The weapon image and switch button are hidden in scope mode. The ammo text below is
		// still drawn.
		if (pSurface != null && !isScopeMode())
		{
			DrawPictureImpl(pSurface, col.GetCenterX(), col.GetCenterY());

			if (bCanSwitchWeapon)
			{
				DrawPictureImpl(pWeaponSwitchButton, m_pWeaponSwitchButtonCol.GetCenterX(), m_pWeaponSwitchButtonCol.GetCenterY());
			}
		}
		CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS);
		if (pWeapon != null && font != null)
		{
			CAmmo pAmmo = pWeapon.GetActiveAmmo();
			String pStr = "";
			if (pAmmo != null)
			{
				int bullets = pWeapon.bulletsLeft();

				int bulletsInStock = DRADARIA_Player.GetInstance().GetAvailableAmmo(pAmmo);
				// Shows loaded rounds over stock beyond them, clamped at 0. For example, 5 loaded
				// and 30 in stock show "5 / 25 ".
				int bulletsLeft = bulletsInStock - bullets;
				if (bulletsLeft < 0) bulletsLeft = 0;
				pStr = (string)XString.Format("{0} / {1} ", bullets, bulletsLeft);
			}
			else
			{
				pStr = "∞";
			}

			int w = font.MeasureTextWidth(pStr);
			// The text is right-aligned to the box's right edge minus 6 × scale and placed 2 px
			// below it. The bullet icon is centered just left of the text, at half the font
			// height.
			int px = col.GetMaxX() - GetBorderSize() * 3 * App.Scale() - w;
			int py = col.GetMaxY() + GetBorderSize();
			font.PaintText(pStr, pStr.Length, px, py);

			int iconW = Window.ImageWidth(pBulletIcon);
			int fontH = font.GetFontHeight();
			DrawPictureImpl(pBulletIcon, px - iconW, py + fontH/2);
		}
	}
	
	/// <summary>
	/// Shows the remaining steady time as a split image. For example, width 100 with 2500 of 5000
	/// ms left gives diff 50: the right 50 px use the on image and the left 50 px the off image.
	/// The caller's clip is restored afterwards.
	/// </summary>
	private void DrawSteadyButton()
	{
		if ( !App.Settings().IsHUDButtonEnabled() ) return;

		uint width, height;
		pSteadyButtonOn.GetWidthAndHeight(out width, out height);
		// The collision center minus half the image size gives the top-left corner, which suits
		// the alignment 0 used in the DrawImage calls.
		int centerX = (int)(m_steady_button_col.GetCenterX() - width/2);
		int centerY = (int)(m_steady_button_col.GetCenterY() - height/2);

		int diff = (int)(width*m_steady_time_ms/m_steady_start_time_value_ms);

		ICGraphics2d graphics = ICGraphics2d.GetInstance();
		CRectangle clip = new CRectangle( graphics.GetClip() );
		graphics.SetClip( (uint)(centerX + (width - diff)), (uint)centerY, (uint)diff, height);

		App.DGH().DrawImage(pSteadyButtonOn, centerX, centerY, 1.0f, 0, 0, 0.0f, 0);
		graphics.SetClip((uint)centerX, (uint)centerY, (uint)(width - diff), height);
		App.DGH().DrawImage(pSteadyButtonOff, centerX, centerY, 1.0f, 0, 0, 0.0f, 0);

		graphics.SetClip(clip);
	}

	private ICRenderSurface getCameraSurface(int cameraId, int locationId)
	{
		// Returns null for every camera, so CreateCameraImages stores only null icons.
		return null;
	}


	/// <summary>
	/// Only starts hiding the current model. The actual swap happens in processModelAnimation once
	/// that animation completes. The stats count the change when it starts.
	/// </summary>
	private void switchWeapons()
	{
		CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
		pWeapon.unfetchWeaponModel();
		m_modelAnimationState = eModelAnimState.ST_WEAPON_HIDE_OLD;
		DRADARIA_Player.GetInstance().GetGameStats().AddInMIssionWeaponChanges( 1 );
	}

    /// <summary>
    /// Two-step swap: wait for the old model's hide animation, switch weapons and fetch the new
    /// model, then wait for its show animation before returning to ST_NONE.
    /// </summary>
    private void processModelAnimation()
    {
		switch (m_modelAnimationState)
		{
			case eModelAnimState.ST_WEAPON_HIDE_OLD:
				{
					if (App.DGH().GetGamePlayManager().GetActiveWeapon().isModelAnimationComplete())
					{
						App.DGH().GetGamePlayManager().SwitchWeapons();
						App.DGH().GetGamePlayManager().GetActiveWeapon().fetchWeaponModel();
						m_modelAnimationState = eModelAnimState.ST_WEAPON_SHOW_NEW;
					}
				}
				break;
			case eModelAnimState.ST_WEAPON_SHOW_NEW:
				{
					if (App.DGH().GetGamePlayManager().GetActiveWeapon().isModelAnimationComplete())
					{
						m_modelAnimationState = eModelAnimState.ST_NONE;
					}
				}
				break;
		}
	}

	public void EnableDockCoverButton(bool isEnable)
	{
		if (m_pDockCoverButton != null)
			m_pDockCoverButton.Enable(isEnable);
	}

	public void ChangeDockCoverButtonState()
	{
		if (m_pDockCoverButton != null)
			m_pDockCoverButton.ChangeState();
	}

	public bool isAnimatingModel()
	{
		// Also true during the scope camera switch, which PointerPressed and Paint treat the same
		// as a weapon swap.
		return m_modelAnimationState != eModelAnimState.ST_NONE;
	}

	public bool isWeaponModelVisible()
	{
		// The weapon model stays visible outside scope mode and during any model animation,
		// including the move into or out of the scope.
		return !scopeMode || m_modelAnimationState != eModelAnimState.ST_NONE;
	}

	/// <summary>
	/// One timed tutorial image. Its surface loads in the constructor, and Dispose releases it
	/// through the resource manager by the same id. Times are in ms.
	/// </summary>
	class TutorialHint
	{
		public TutorialHint(string imgId, uint timeToShow)
		{
			m_img_id = imgId;
			m_time_to_show = timeToShow;
			m_cur_time = 0;
			m_img = null;
			App.DGH().LoadImageSurface(ref m_img, m_img_id, false);
		}

		public void Dispose()
		{
			CApp.GetResourceManager().ReleaseResource(m_img_id);
		}

		public ICRenderSurface m_img;
		public string m_img_id;
		public uint m_time_to_show;
		public uint m_cur_time;
	}
}

partial class GamePlayHUD
{
	/// <summary>
	/// Alpha passed to DrawImage for every tutorial hint image.
	/// </summary>
	public const float TUTORIAL_TIPS_ALPHA=0.6f;

	//-------------------------------parameters shared between different versions------------------
	public int TUTORIAL_SLIDE_TO_LOOK_AROUND_TOP_OFFS = 10;

	public int TUTORIAL_SLIDE_TO_AIM_TOP_OFFS = 80;

	public int TUTORIAL_TAP_TO_SHOT_BOTTOM_OFFS = 5;

	public int TUTORIAL_SHOT_TO_ZOOM_IN_RIGHT_OFFS = 50;

	public int TUTORIAL_SLIDE_TO_ZOOM_OUT_LEFT_OFFS = 11;

	public int TUTORIAL_SLIDE_TO_ZOOM_OUT_TOP_OFFS = 144;

	public int TUTORIAL_SLIDE_TO_ZOOM_IN_RIGHT_OFFS = 11;

	public int TUTORIAL_SLIDE_TO_ZOOM_IN_TOP_OFFS = 144;

	/// <summary>
	/// Length of the wound and armor-hit effect in ms. WoundingWindow uses it as both start time
	/// and animation length.
	/// </summary>
	public const int DURATION_OF_WOUNDING = 667;

	//-------------------------------------------------------------------------------

	public enum gp_hud_event_type_t
	{
		EVENT_NOTHING				= -1,
		EVENT_ACTIVATE_STEADY_MODE	= 0,
		EVENT_SKIP_TOUCH			= 1,
		EVENT_FIRE_PRESSED			= 2,
		EVENT_FIRE_RELEASED			= 3,
		EVENT_HEALTH_REPLENISH		= 4,
		EVENT_ANIMATING_MODEL 		= 5
	}

	public enum tutorial_type_t
	{
		TUTORIAL_NONE = 0,
		TUTORIAL_RETICULE,
		TUTORIAL_SCOPE
	}

	//-------------------------------additional classes-----------------------
	private class CZoomedScopeWindow : ViewWindow
	{
		private static World nullWorld = null;
		private SwerveAnimations m_scopeAnimation = null;
		private SwerveAnimations.Animation m_pScopeAnimShot = null;
		private SwerveAnimations.Animation m_pScopeAnimZoom = null;
		private float                      m_zoomPosition = 0.0f;
		private float                      m_shotPosition = 0.0f;
		private float                      m_additionalZoom = 0.0f;
		private int                        m_cachedWeaponID = 0;
		private int                        m_pos = 0;
		private int                        m_time = 0;
		private int                        m_shootTime = 0;
		private bool                       m_bWasShoot = false;
		private bool					   m_bIsVisible = false;
		/// <summary>
		/// Reads the active weapon once to load its scope model. If no weapon is active, the
		/// animations stay null and Update returns early after CHECK.
		/// </summary>
		public CZoomedScopeWindow() :base(ref nullWorld)
		{
			CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
			if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid active weapon pointer")) return;
			InitResources(pWeapon);
		}

		public override void Dispose()
		{
			base.Dispose();
			CleanAnimation();
		}

		public void SetVisible(bool isVisible){
			m_bIsVisible = isVisible;
		}

		public override bool IsVisible() { return m_bIsVisible; }

		public void PlayShotEffect()
		{
			m_bWasShoot = true;
			m_shootTime = 0;
		}

		/// <summary>
		/// Ignored during the shot effect, so zoom holds still while the recoil plays. Zoom 1 maps
		/// to position 0, and zoom 0 maps to half the zoom animation's length. For example, zoom
		/// 0.5 on a 2 s animation gives 0.5 s. Values above 1 clamp to 0.
		/// </summary>
		public void SetZoom(float zoom)
		{
			if (m_bWasShoot) return;

			float position = 1.0f - zoom;
			if (position < 0) position = 0;
			m_zoomPosition = m_pScopeAnimZoom.DurationSec() * position / 2.0f;
		}

		public void Paint3DImpl(ref ICGraphics2d g)
		{
			RunPaint3D(ref g);
		}

		public override void Update()
		{
			if (!GlobalFunctions.CHECK(m_pScopeAnimShot != null, "Invalid pointer scoped shot animation")) return;
			if (!GlobalFunctions.CHECK(m_pScopeAnimZoom != null, "Invalid pointer scoped zoom animation")) return;
			
			CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();

			// A weapon change reloads the scope model and animations for the new weapon.
			if (pWeapon.getId() != m_cachedWeaponID)
				InitResources(pWeapon);

			if (m_bWasShoot && m_pScopeAnimShot.DurationSec() > 0)
			{
				// n runs 0→1 through the shot, so z runs roughly −π→π, and (cos z + 1)/2 rises
				// from 0 to 1 at mid-shot and falls back to 0. At n 0.5 the extra zoom equals P,
				// the shot duration minus the current zoom position.
				float n = m_shotPosition / m_pScopeAnimShot.DurationSec();
				float z = 3.14158f * (2.0f * n - 1.0f);
				float P = (m_pScopeAnimShot.DurationSec() - m_zoomPosition);
				m_additionalZoom = (float)(P * (System.Math.Cos(z) + 1) / 2.0f);
			}
			else
			{
				m_additionalZoom = 0.0f;
			}
				
			// Restart, seek and pause on every frame turns both animations into poses picked by
			// time, not running playback.
			m_pScopeAnimShot.Start(0.0f, 1.0f, 0.0f, 0.0f, 1.0f);
			m_pScopeAnimZoom.Start(0.0f, 1.0f, 0.0f, 0.0f, 1.0f);

			m_pScopeAnimZoom.SetPositionSec(m_zoomPosition + m_additionalZoom);
			m_pScopeAnimShot.SetPositionSec(m_shotPosition);

			m_pScopeAnimShot.Pause();
			m_pScopeAnimZoom.Pause();

			if (m_bWasShoot)
			{
				// The shot position uses the time from before this frame's delta is added, so it
				// trails real time by one frame. The effect ends once the position passes the shot
				// duration.
				m_shotPosition = m_shootTime * 0.001f;
				m_shootTime += WindowApp.DeltaTimeMS();
				if (m_shotPosition > m_pScopeAnimShot.DurationSec())
				{
					m_shootTime = 0;
					m_bWasShoot = false;
					m_shotPosition = 0.0f;
				}
			}

			// The world is animated by accumulated time, separate from the seek positions set
			// above.
			m_time += WindowApp.DeltaTimeMS();
			m_world.animate(m_time);
		}

		/// <summary>
		/// Caches the weapon id so Update reloads only on a change. It clears the old animations
		/// and world before loading the new model by the weapon's scope name.
		/// </summary>
		private void InitResources(CDH_Weapon pWeapon)
		{
			if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid weapon pointer")) return;
			m_cachedWeaponID = pWeapon.getId();
			CleanAnimation();
			CleanWorld();
			XString sScopeObject = pWeapon.GetHudScopeName();
			m_world = (World)App.LoadObject3D(sScopeObject.ToChar());
			if (!GlobalFunctions.CHECK(m_world != null, "Can't find zoomed scope m3g")) return;
			m_scopeAnimation = new SwerveAnimations();
			m_scopeAnimation.LoadFrom(m_world);
			m_pScopeAnimShot = m_scopeAnimation.Anim("shoot");
			m_pScopeAnimZoom = m_scopeAnimation.Anim("zoom");
			GlobalFunctions.ASSERT(m_pScopeAnimShot != null, "Can't find shot animation");
			GlobalFunctions.ASSERT(m_pScopeAnimZoom != null, "Can't find zoom animation");
		}

		private void CleanWorld()
		{
			m_world = null;
		}

		/// <summary>
		/// Drops both animation handles and resets the container, so stale animations are not
		/// seeked after a reload.
		/// </summary>
		private void CleanAnimation()
		{
			m_pScopeAnimShot = null;
			m_pScopeAnimZoom = null;
			if (m_scopeAnimation != null)
			{
				m_scopeAnimation.Reset();
			}
		}

		public override void Paint3D(ref Graphics3D g)
		{
			// Draws nothing unless SetVisible(true) was called by SetZoomSliderEnable.
			if (!m_bIsVisible) return;
			base.Paint3D(ref g);
		}
	}

	/// <summary>
	/// Plays a short 3D hit overlay. The armor variant may lack the screen animation group, so that
	/// group is checked for null before use. The arrow group must exist in both variants.
	/// </summary>
	private class WoundingWindow : ViewWindow
	{
		private static World nullWorld = null;
		private int m_woundingTime = 0;
		private Group m_woundingAnimation;
		private Group m_hitArrow;

		public WoundingWindow( bool isArmor ) : base(ref nullWorld)
		{
			m_woundingTime = 0;
			if (isArmor)
			{
                m_world = (World)App.LoadObject3D("BIN_ARMOR_HIT");
			}
			else
			{
				m_world = (World)App.LoadObject3D("BIN_WOUNDING");
			}

			m_woundingAnimation = (Group)m_world.find(DGHelper.getSwerveID("injure_screenTransform"));
			m_hitArrow = (Group)m_world.find(DGHelper.getSwerveID("arrowTransform"));
			if (!isArmor && m_woundingAnimation == null)
			{
				GlobalFunctions.ASSERT(false, "Can't find injure_screenTransform in m3g file");
			}
			GlobalFunctions.ASSERT(m_hitArrow != null, "Can't find arrowTransform in m3g file");
		}

		public void StartEffect(float angle)
		{
			// Skipped when HUD buttons are off. Otherwise it restarts the timer and turns the
			// arrow by the given angle around the z axis.
			if ( !App.Settings().IsHUDButtonEnabled() ) return;

			m_woundingTime = DURATION_OF_WOUNDING;

			Transform transform = new Transform();
			transform.postRotate(angle, 0, 0, 1);
			m_hitArrow.setTransform(transform);
		}

		public override void Update()
		{
			// Remaining time counts down, and elapsed time = 667 − remaining drives both groups.
			// For example, 100 ms after start they are animated at 100.
			if (0 < m_woundingTime)
			{
				m_woundingTime -= WindowApp.DeltaTimeMS();
				if (m_woundingAnimation != null)
				{
					m_woundingAnimation.animate(DURATION_OF_WOUNDING - m_woundingTime);
				}
				m_hitArrow.animate(DURATION_OF_WOUNDING - m_woundingTime);

				if (0 >= m_woundingTime)
				{
					// Resets both groups to time 0, so no hit pose lingers once the effect ends.
					StopEffect();
				}
			}
		}

		private void StopEffect()
		{
			m_woundingTime = 0;
			if (m_woundingAnimation != null)
			{
				m_woundingAnimation.animate(0);
			}
			m_hitArrow.animate(0);
		}
	}
	//---------------------------internal variables--------------------------
	private Collision             m_steady_button_col = null;
	/// <summary>
	/// -1 means steady is unavailable. InitSteadyButton sets the scaled duration, and Update counts
	/// it down while steady is active.
	/// </summary>
	private int                   m_steady_time_ms = -1;
	/// <summary>
	/// Full steady duration, the divisor DrawSteadyButton uses to size the lit part of the button.
	/// </summary>
	private int                   m_steady_start_time_value_ms = -1;
	private bool                  m_is_steady_active = false;

	/// <summary>
	/// Current fade level, clamped to 0..1 by Update and pushed as the blend alpha in Paint.
	/// </summary>
	private float                 m_cur_alpha = 0.0f;
	private bool                  m_is_visible = false;
	private CVector<TutorialHint> m_tut_hints = null;
	private TutorialHint          m_cur_hint = null;
	/// <summary>
	/// Set once by InitScopeHints, after which neither hint builder runs again.
	/// </summary>
	private bool		          m_dont_init_hints_more = false;
	private tutorial_type_t	      m_cur_tutorial_type = tutorial_type_t.TUTORIAL_NONE;
	private Collision             m_reload_button_col = null;
	private Collision			  m_reload_button_big_col = null;

	/// <summary>
	/// Weapon swap runs HIDE_OLD → SHOW_NEW → NONE through processModelAnimation.
	/// CAMERA_SWITCHING_SCOPE is set by switchScope and cleared only by OnScopeSwitched.
	/// </summary>
	private enum eModelAnimState
	{
		ST_NONE, 
		ST_WEAPON_HIDE_OLD,     //1
		ST_WEAPON_SHOW_NEW,     //2
		ST_CAMERA_SWITCHING_SCOPE    //3
	}

	/// <summary>
	/// Starts at ST_NONE as the enum's first value, and InitSteadyButton sets it to ST_NONE again.
	/// </summary>
	private eModelAnimState m_modelAnimationState;
}
