/*
 * Implements a scope cursor whose aim stays fixed at the screen centre, while pointer drags steer
 * the game camera and a HUD zoom slider sets the field of view. InitImpl loads the scope surfaces,
 * reads zoom bounds from the active weapon and sets the camera viewport, target and wandering.
 * DeInitImpl restores the camera view and releases the surfaces, and Dispose runs that teardown
 * before the base one. Each frame, UpdateImpl advances a shot-effect timer and maps the slider
 * onto the camera FOV.
 */
using System;
using Bool = System.Int32;

namespace com.zenmetor.games.cw
{
	using com.zenmetor.games.cw;

	public class DGScopeCursor : DGCursor
	{
		/// <summary>
		/// Starts with a FOV of 30 and equal min and max bounds, so the slider cannot change the
		/// FOV until InitImpl reads the weapon's range; -1 marks the shot timer as idle.
		/// </summary>
		public DGScopeCursor() : base()
		{
			this.m_shotAnimTimeMS = -1;
			this.m_pScopeAim = null;
			this.m_pScopePin = null;
			this.m_pScopeDot = null;
			this.m_pScopeArrows = null;
			this.m_fov = 30.0f;

			this.m_fov_max = this.m_fov;
			this.m_fov_min = this.m_fov;

			this.m_scope_pin_angle = 0;

			this.m_is_resources_created = false;
			this.m_pointer_pressed = false;
			this.m_is_pointer_moved = false;
			this.m_bIsShooting = false; //SWERVE_CHANGE FOR DOUBLE TAPPING FIX
		}

	
		public override void Dispose()
		{
			DeInit();
			base.Dispose();
		}

		public override void onConstraintReached(int constraintsMask)
		{
			return;
		}

		public override int GetAimX()
		{
			// Half the screen width by shift, e.g. 1280 gives 640; the aim never follows the
			// pointer.
			return (App.DGH().GetScreenWidth() >> 1);
		}

		public override int GetAimY()
		{
			return (App.DGH().GetScreenHeight() >> 1);
		}

		
		public override void onFire()
		{
			CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
			if (!GlobalFunctions.CHECK(pWeapon != null, "Invlid pointer to current weapon"))
				return;

			// Firing is refused unless IsNeedHide is true and IsInProgress is false.
			if (!DRADARIA_Player.GetInstance().IsNeedHide() || DRADARIA_Player.GetInstance().IsInProgress())
				return;

			if (pWeapon.IsReadyForUse() && App.DGH().GetGamePlayManager().GetActiveWeapon().bulletsLeft() > 0)
			{
				App.DGH().getCSwerveGame().GetHUD().Shot();
				// The shot lands on the same centre point that GetAimX and GetAimY return.
				App.DGH().getCSwerveGame().Shot(App.DGH().GetScreenWidth() >> 1, App.DGH().GetScreenHeight() >> 1);
				m_bIsShooting = true;
			}
		}
		
		public override void DrawImpl()
		{
		}

		public override void UpdateImpl(int timeElapsedMS)
		{
			// A negative timer means no shot effect is playing; once counting, it resets to -1
			// after passing DGSC_AIM_SHOT_EFFECT_TIME_MS, and only then does onPointerMove steer
			// again.
			if (m_shotAnimTimeMS >= 0)
			{
				m_shotAnimTimeMS += timeElapsedMS;

				if (m_shotAnimTimeMS > DGSC_AIM_SHOT_EFFECT_TIME_MS)
				{
					m_shotAnimTimeMS = -1;
				}

			}

			float fZoomSliderProgress = App.DGH().getCSwerveGame().GetHUD().GetZoomSliderProgress();
			float fScopeSliderSpeed = this.m_fov_max - this.m_fov_min;
			// Linear map of slider progress onto the zoom range, e.g. min 10, max 30, progress
			// 0.25 gives 10 + 20 * 0.25 = 15; the clamp holds out-of-range progress inside the
			// bounds.
			float fNewScopeFov = this.m_fov_min + fScopeSliderSpeed * fZoomSliderProgress;
			this.m_fov = MathLib.Clamp<float>(fNewScopeFov, this.m_fov_min, this.m_fov_max);
			App.DGH().getCSwerveGame().m_pCamera.SetFOV(this.m_fov);
		}

		public override void onPointerPressed(int x, int y)
		{
			this.m_pointer_pressed = true;
			this.m_is_pointer_moved = false;
		}

		//perform a shot on pointer release only in tap mode
		public override void onPointerReleased()
		{
			// Tap firing needs the fire button setting off, a press seen first and no recorded
			// move; with acceleration enabled moves are never recorded, so every release after a
			// press fires.
			if(App.Settings().IsFireButtonEnabled() == false && this.m_pointer_pressed && this.m_is_pointer_moved == false)
				this.onFire();
			
			this.m_pointer_pressed = false;
			this.setPosition(0, 0, true);
		}

		public override void onPointerMove(int x, int y, int dx, int dy)
		{
			if(App.Settings().IsAccelerationEnabled() == false)
				this.m_is_pointer_moved = true;

			if (this.m_shotAnimTimeMS < 0) 
			{
				//SWERVE NEW SCOPE AIM
				setTargetAndTime (FGetTargetX () + dx, FGetTargetY () + dy, 1);
				// The drag delta becomes a screen fraction offset from 0.5, e.g. dx 80 on an
				// 800-wide screen gives 0.6, and no movement gives 0.5.
				float fNormalizedMoveDeltaX = ((float)dx / (float)App.DGH().GetScreenWidth())+0.5f;
				float fNormalizedMoveDeltaY = ((float)dy / (float)App.DGH().GetScreenHeight())+0.5f;
				App.DGH().getCSwerveGame().m_pCamera.SetTargetPoint (fNormalizedMoveDeltaX,fNormalizedMoveDeltaY);
			}
		}

		public override void onPointerBreak()
		{
			m_pointer_pressed = false;
			m_is_pointer_moved = false;
		}

		public override void InitImpl()
		{
			this.CreateResources();

			//SWERVE_CHANGE INIT SCOPE FIELD OF VIEW
			float fofv_last = m_fov;
			// InitFovValues sets m_fov to the weapon maximum; the saved value is put back below,
			// so the camera ends init at the earlier FOV.
			InitFovValues();

			//SWERVE_CHANGE INIT TARGET ON CAMERA
			int deviceWidth = App.DGH().GetScreenWidth();
			int deviceHeight = App.DGH().GetScreenHeight(); 

			uint pScopeWidth = (uint)299;
			uint pScopeHeight = (uint)299;

			// The viewport is a fraction of the screen, e.g. (299 - 42) / 1024 ≈ 0.251 on a
			// 1024-wide display.
			App.DGH().getCSwerveGame().m_pCamera.SetViewPortWidthAndHeight(((float)pScopeWidth-42.0f) / deviceWidth, ((float)pScopeHeight-42.0f) / deviceHeight);


			App.DGH().getCSwerveGame().m_pCamera.SetTargetPoint ((float)GetX () / deviceWidth,(float)GetY () / deviceHeight);
			//SWERVE_CHANGE INIT CAMERA FIELD OF VIEW
			App.DGH().getCSwerveGame().m_pCamera.SetFOV (m_fov);
			//SWERVE CHANGE INIT CAMERA WANDERING FROM ACTIVE WEAPON
			App.DGH().getCSwerveGame().m_pCamera.SetWanderngByActiveWeapon ();


			//SWERVE_CHANGE RESTORE FOV
			m_fov = fofv_last;
			App.DGH().getCSwerveGame().m_pCamera.SetFOV (fofv_last);
		}
		
		public override void DeInitImpl()
		{
			//SWERVE_CHANGE RESTORE CAMERA DIRECTION
			DGHelper dgHelper = App.DGH();
			dgHelper.getCSwerveGame().m_pCamera.restoreView (true);

			this.ReleaseResources();
		}

		//SWERVE_CHANGE DYNAMIC CAMERA SENSITIVITY
		public override void onWeaponSwitch()
		{
			App.DGH().getCSwerveGame().m_pCamera.SetWanderngByActiveWeapon ();
		}

		private void CreateResources()
		{
			// The flag makes repeated inits load the surfaces once; ReleaseResources clears it so
			// the next init reloads them.
			if (!this.m_is_resources_created)
			{
				App.DGH().LoadImageSurface(ref this.m_pScopePin, "SUR_AIM_SCOPE_PIN", false);
				App.DGH().LoadImageSurface(ref this.m_pScopeDot, "SUR_AIM_SCOPE_DOT", false);
				App.DGH().LoadImageSurface(ref this.m_pScopeArrows, "SUR_AIM_SCOPE_ARROWS", false);
				this.m_is_resources_created = true;
			}
		}

		private void ReleaseResources()
		{
			if (this.m_is_resources_created)
			{
				com.zenmetor.shared.CResourceManager resourceManager = com.zenmetor.shared.CApp.GetResourceManager();
				resourceManager.ReleaseResource("SUR_AIM_SCOPE_PIN");
				resourceManager.ReleaseResource("SUR_AIM_SCOPE_DOT");
				resourceManager.ReleaseResource("SUR_AIM_SCOPE_ARROWS");
				this.m_is_resources_created = false;
			}
		}

		private void InitFovValues()
		{
			CDH_Weapon pWeapon = App.DGH().GetGamePlayManager().GetActiveWeapon();
			// With no active weapon the bounds stay unchanged, which after construction means both
			// are 30.
			if (!GlobalFunctions.CHECK(pWeapon != null, "Invalid weapon pointer"))
				return;

			this.m_fov_max = pWeapon.GetZoomFovMax();
			this.m_fov_min = pWeapon.GetZoomFovMin();
			this.m_fov = this.m_fov_max;
		}

		internal const int DGSC_AIM_SHOT_EFFECT_TIME_MS =100;
		internal const int DGSC_AIM_CAMERA_SCROLL_AREA_WIDTH = 1;
		public const int SCOPE_FOV_CHANGING_CIRCLE_WIDTH = 21;
		public const int SCOPE_FOV_CHANGING_CIRCLE_TOUCH_WIDTH = 60;
		public const int SCOPE_PIN_RADIAL_OFFSET = 3;
		public const int SCOPE_PIN_ANGLE_MIN_VALUE = 0;
		public const int SCOPE_PIN_ANGLE_MAX_VALUE = 360 * 1024 * 2;
		public const int DG_SCOPE_CURSOR_TAP_ZONE_SIZE = 10;
		public const int DG_SCOPE_CURSOR_STEADY_BUTTON_BOTTOM_OFFSET = 10;
		public const float DG_SCOPE_PIN_START_ANGLE = -22.5f;
		public const float DG_SCOPE_DOT_START_ANGLE = -(180.0f - 45.0f);
		public const int SCOPE_ARROWS_RADIAL_OFFSET = 7;
		public const int CDH_SCOPE_CURSOR_FILL_ALPHA = 163;

		private MovingEntity m_crossPos = new MovingEntity();
		private float m_fov_max;
		private float m_fov_min;
		private vec3 m_fov_change_start_vec = new vec3();
		private bool m_is_resources_created;

		private com.zenmetor.shared.ICRenderSurface m_pScopeAim;     // aim
		private com.zenmetor.shared.ICRenderSurface m_pScopePin;     // scope pin (right)
		private com.zenmetor.shared.ICRenderSurface m_pScopeDot;     // scope dot (left)
		private com.zenmetor.shared.ICRenderSurface m_pScopeArrows;  // scope arrows (up/down)

		private bool m_pointer_pressed;
		private bool m_is_pointer_moved;
		private int m_shotAnimTimeMS;

		private int m_scope_pin_angle;
		private float m_fov;
        // SWERVE_CHANGE FOR DOUBLE TAPPING FIX +
		private bool m_bIsShooting;
	    // SWERVE_CHANGE FOR DOUBLE TAPPING FIX -
	}
}
