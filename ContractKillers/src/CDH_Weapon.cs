/*
 * Represents one weapon item: its stats, parts, upgrade tracks and compatible ammo are parsed from
 * data dictionaries, and its availability and upgrade levels are stored through the save manager.
 * Firing, reloading and scoping run on a timed state machine. MakeShot, Reload, ScopeIn and
 * ScopeOut set a pending state and a countdown, and update passes elapsed time to UpdateState,
 * which commits the state and lets AfterStateChanged start the next step. A reload while scoped
 * runs scope out, then reload, then scope back in, tied together by m_bIsScopeReloadRoutine. The
 * 3D model is reference counted, and ItemsGroup and ItemDesc map attachment parts to model nodes
 * whose rendering follows the active item.
 */
using System;
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class CDH_Weapon : CItem
{
	/// <summary>
	/// One level of an upgrade track: the stat value at that level and its prices. The level number
	/// is the position in the owning vector, so index 0 is the base value.
	/// </summary>
	public class Upgrade
	{
		public int value;
		public int pricePoints;
		public int priceCredits;
		
		public Upgrade()
		{
			value = 0;
			pricePoints = 0;
			priceCredits = 0;
		}
		
		public Upgrade(int value_, int pricePoints_, int priceCredits_)
		{
			value = value_;
			pricePoints = pricePoints_;
			priceCredits = priceCredits_;
		}
	}

	/// <summary>
	/// A set of interchangeable attachment items of one part type, such as "scope" or "stock".
	/// Exactly one index is active at a time, and only that item's model nodes are rendered.
	/// </summary>
	public class ItemsGroup
	{
		public string m_groupType = "";
		private string m_name = "";
		/// <summary>
		/// Index into m_items of the item whose nodes are currently rendered; setActiveID is what
		/// keeps this in step with node visibility.
		/// </summary>
		private int m_activeItemID;

		public CVector<ItemDesc> m_items = new CVector<ItemDesc>();

		public ItemsGroup(XString groupType, XString groupName)
		{
			m_groupType = groupType;
			m_name = groupName;
		}

		public void Dispose()
		{
			for (int i = 0; i < m_items.Size(); ++i)
				m_items.ElementAt(i).Dispose();
		}

		public float itemsCount()
		{
			return m_items.Size();
		}

		//when switching to a new view all Weapon::ItemsGroup with the ID set to similar value
		public void setActiveID(int id)
		{
			// Shows every node of the item at index id and hides the nodes of all other items. An
			// id outside 0..Size()-1 hides every item. Null entries in m_objects are skipped.
			m_activeItemID = id;
			for (int i = 0; i < m_items.Size(); ++i)
			{
				bool isActive = (i == m_activeItemID);
				ItemDesc item = m_items.ElementAt(i);
				for (int j = 0; j < item.m_objects.Size(); ++j)
				{
					Node node = item.m_objects.ElementAt(j);
					if (node != null)
						node.setRenderingEnable(isActive);
				}
			}
		}

		public float getActiveID()
		{
			return m_activeItemID;
		}

		public CVector<ItemDesc> items()
		{
			return m_items;
		}

		public XString name()
		{
			return m_name;
		}


		public CVector<ItemDesc> getItems()
		{
			return m_items;
		}

		/// <summary>
		/// Stream layout: one int for the active index, then one availability byte per item in list
		/// order. Deserialize must read the same item count in the same order.
		/// </summary>
		private void Serialize(DataOutputStream dos)
		{
			dos.writeInt(m_activeItemID);
			for (int i = 0; i < m_items.Size(); ++i)
				m_items.ElementAt(i).Serialize(dos);
		}

		/// <summary>
		/// Goes through setActiveID rather than assigning the field, so node visibility is restored
		/// along with the index before each item reads its availability byte.
		/// </summary>
		private void Deserialize(JDataInputStream jdis)
		{
			setActiveID(jdis.readInt());
			for (int i = 0; i < m_items.Size(); ++i)				
				m_items.ElementAt(i).Deserialize(jdis);
		}
	}

	/// <summary>
	/// One selectable attachment: its description, image resource, prices, availability, and the
	/// model node IDs it stands for. The IDs are resolved into m_objects only while the weapon
	/// model is loaded.
	/// </summary>
	public class ItemDesc
	{
		private XString m_desc = new XString();
		private string m_imageResID;
		private com.zenmetor.shared.ICRenderSurface m_image;
		/// <summary>
		/// m_swerveIDs holds the node names from data. m_objects holds the matching nodes found in
		/// the loaded model, which loadWeaponModel fills and releaseWeaponModel empties.
		/// </summary>
		public CVector<XString> m_swerveIDs = new CVector<XString>();
		public CVector<Node> m_objects = new CVector<Node>();
		private int m_priceCredits;
		private int m_pricePoints;
		/// <summary>
		/// Whether the player owns this item. ParseParts passes true for items whose credit and
		/// point prices are both zero.
		/// </summary>
		private bool m_available;

		public ItemDesc(XString desc, CVector<XString> swerveIDs, string imageResID, int priceCredits, int pricePoints, bool available = false)
		{
			m_desc.CopyFrom(desc);
			m_swerveIDs = swerveIDs;
			m_imageResID = imageResID;
			m_priceCredits = priceCredits;
			m_pricePoints = pricePoints;
			m_available = available;
		}

		/// <summary>
		/// Releases the image resource by the ID kept from parsing. ItemsGroup.Dispose calls this
		/// for every item.
		/// </summary>
		public void Dispose()
		{
			App.CRM().releaseResource(m_imageResID);
		}

		public void loadResources()
		{
		}

		public XString desc()
		{
			return m_desc;
		}	

		public com.zenmetor.shared.ICRenderSurface image()
		{
			return m_image;
		}

		public string imageResID()
		{
			return m_imageResID;
		}

		public float getPriceCredits()
		{
			return m_priceCredits;
		}

		public float getPricePoints()
		{
			return m_pricePoints;
		}

		public bool isAvailable()
		{
			return m_available;
		}

		public void setAvailable(bool available)
		{
			m_available = available;
		}

		/// <summary>
		/// Availability is written as a single byte, 1 or 0; Deserialize treats any nonzero byte as
		/// available.
		/// </summary>
		public void Serialize(DataOutputStream dos)
		{
			dos.writeByte(m_available ? (byte)1 : (byte)0);
		}

		public void Deserialize(JDataInputStream jdis)
		{
			m_available = jdis.readByte() != 0;
		}
	}

	/// <summary>
	/// Set by casting the integer "projectile_type" from data, so 0 means none, 1 rocket and 2
	/// grenade. IsProjectile is true for any nonzero value.
	/// </summary>
	private enum EProjectileType
	{
		PROJECTILE_TYPE_NONE,
		PROJECTILE_TYPE_ROCKET,
		PROJECTILE_TYPE_GRENADE,
		PROJECTILE_TYPE_COUNT
	};

	/// <summary>
	/// Bit flags, so categories can be combined into a filter. CATEGORY_ALL is 1+4+8+16+32 = 61,
	/// every single category.
	/// </summary>
	public enum EWeaponCategory
	{
		CATEGORY_HANDGUN = 1,
		CATEGORY_AUTOMATIC = 4,
		CATEGORY_SNIPER = 8,
		CATEGORY_SHOTGUN = 16,
		CATEGORY_EXOTIC = 32,
		CATEGORY_ALL = 61
	};

	/// <summary>
	/// The READY states are resting states. SHOT, SHOT_SCOPE, SCOPE_IN, SCOPE_OUT and RELOADING are
	/// only set as m_nextState and become m_thisState when their timer runs out. COUNT bounds the
	/// check in SetWeaponState.
	/// </summary>
	enum EWeaponState
	{
		WEAPON_STATE_NONE,
		WEAPON_STATE_READY_FOR_SHOT,
		WEAPON_STATE_READY_FOR_SHOT_SCOPE,
		WEAPON_STATE_RELOADING,
		WEAPON_STATE_SHOT,
		WEAPON_STATE_SHOT_SCOPE,
		WEAPON_STATE_SCOPE_IN,
		WEAPON_STATE_SCOPE_OUT,
		WEAPON_STATE_COUNT
	};

	enum ShootType
	{
		ST_SINGLE,
		ST_SEMI,
		ST_AUTO
	}

	/// <summary>
	/// Shared by all weapons and only ever incremented: once per setAvailable and once per Load
	/// that finds a saved record. Comparing two readings of availabilityChangesCount shows whether
	/// availability may have changed in between.
	/// </summary>
	static uint g_availabilityChangesCount = 0;
	/// <summary>
	/// Controller indices in the order loadWeaponModel adds them to the model animation: shoot 0,
	/// reload 1, fetch 2. ANIM_SCOPE_ID indexes the camera animation, whose only controller is
	/// "scope".
	/// </summary>
	internal static int ANIM_SHOOT_ID = 0;
	internal static int ANIM_RELOAD_ID = 1;
	internal static int ANIM_FETCH_ID = 2;
	internal static int ANIM_SCOPE_ID = 0;
	internal static int CDH_WEAPON_FIRE_DELAY_DUE_VITAL_KILL = 500;

	//Vectors
	CVector<CAmmo> m_compatibleAmmo = new CVector<CAmmo>();
	/// <summary>
	/// Upgrade tracks in parse order. The matching m_*Upgrade integer selects the current level.
	/// </summary>
	CVector<Upgrade> m_vDamage = new CVector<Upgrade>();
	CVector<Upgrade> m_vEffectiveRange = new CVector<Upgrade>();
	CVector<Upgrade> m_vWanderAmount = new CVector<Upgrade>();
	/// <summary>
	/// Static and shared by every weapon. InitUniversalAmmo fills it with all ammo types flagged
	/// universal, in ammo manager ID order.
	/// </summary>
	static CVector<CAmmo> m_universalAmmo = new CVector<CAmmo>();
	private XString m_saveRecordName = new XString();

	XString m_statsString = new XString();

	//Properties
	int m_damageUpgrade;
	int m_effectiveRangeUpgrade;
	int m_wanderAmountUpgrade;	
	private bool m_available;
	private bool m_hidden;
	/// <summary>
	/// Index into m_compatibleAmmo of the default ammo. It is never changed after construction, so
	/// it stays 0 and the first compatible type listed in data is used.
	/// </summary>
	int m_compatibleAmmoIndex;

	/// <summary>
	/// First universal ammo the player still has, refreshed by UpdateUniversalAmmo on each update.
	/// It is null when the player has none, and while set it overrides the compatible ammo unless
	/// the weapon tranquillizes.
	/// </summary>
	CAmmo m_pCurrectUniversalAmmo;

	//Stats
	ShootType mc_shootType;
	int mc_numberOfShots;
	int mc_rateOfFire;
	int mc_reloadTime;
	int m_scopeAnimTimeMS;
	int m_autoShotAdditionalCount;
	bool m_isAutoShot;
	bool m_bIsSpread;
	int m_wander_time_x_ms;
	int m_wander_time_y_ms;
	int m_bonusXp;

	float m_zoom_fov_min;
	float m_zoom_fov_max;
	bool m_bIsTranquillize;
	bool m_bScopeAttached;
	int m_TranquillizingHPSpeed;
	/// <summary>
	/// Number of shots in one automatic burst from a single fire press, read from "count_in_queue"
	/// and used by HandleAutoShot.
	/// </summary>
	int m_countOfShotsInQueue;

	/// <summary>
	/// Index into m_recordsNames; RECORDS_COUNT is the array length InitStorageNames allocates.
	/// </summary>
	public const int RID_IS_AVAILABLE = 0;
	public const int RECORDS_COUNT = 1;

	XString[] m_recordsNames;

	const string CATEGORY_HANDGUN 	= "handgun";
	const string CATEGORY_AUTOMATIC	= "automatic";
	const string CATEGORY_SNIPER 	= "sniper";
	const string CATEGORY_SHOTGUN 	= "shotgun";
	const string CATEGORY_EXOTIC 	= "exotic";

	/// <summary>
	/// Rounds left in the magazine. It is refilled to min(player's available ammo,
	/// mc_numberOfShots) by init and AfterReloading. A weapon with no compatible ammo is set to 1
	/// and never decremented.
	/// </summary>
	int m_bulletsLeft;

	private string m_modelResourceID;
	private string m_gameImageResourceID;
	private string m_menuImageResourceID;
	private string m_bulletOnImageResourceID;
	private string m_bulletOffImageResourceID;
	private int m_scopeSpriteArchetype;

	private com.zenmetor.shared.ICRenderSurface m_gameImage = null;
	private com.zenmetor.shared.ICRenderSurface m_menuImage = null;
	private com.zenmetor.shared.ICRenderSurface m_bulletOnImage = null;
	private com.zenmetor.shared.ICRenderSurface m_bulletOffImage = null;
	private com.zenmetor.shared.ICRenderSurface m_aimImage = null;
	private com.zenmetor.shared.ICRenderSurface m_aimCrossImage = null;
	private com.zenmetor.shared.ICRenderSurface m_aimScopeImage = null;
	private com.zenmetor.shared.ICRenderSurface m_shopImage = null;
	private com.zenmetor.shared.ICRenderSurface m_bigImage = null;

	private com.zenmetor.m3g.World m_modelWorld = null;
	private com.zenmetor.m3g.Transformable m_modelController = null;
	private CDH_Animation m_modelAnimation = null;
	private CDH_Animation m_cameraAnimation = null;
	private Camera m_eyeCam = null;
	private Camera m_menuCam = null;

	XString m_hud_scope_name;
	
	string m_soundReload;
	string m_soundShoot;
	string m_soundNoAmmo;

	static string[] PartNames = new string[] { "scope", "stock" };


	int m_category;

	/// <summary>
	/// Counts balanced loadWeaponModel/releaseWeaponModel calls. The model is built on the 0→1 step
	/// and dropped on the 1→0 step.
	/// </summary>
	int m_loadRefCounter;

	EProjectileType m_projectileType = EProjectileType.PROJECTILE_TYPE_NONE;
	float m_projectileStartOffsetX = 0.0f;
	float m_projectileStartOffsetY = 0.0f;

	/// <summary>
	/// m_thisState is the committed state. m_nextState with m_timeForNextStateMS is a pending
	/// transition that UpdateState commits when the countdown reaches zero.
	/// </summary>
	EWeaponState m_thisState = EWeaponState.WEAPON_STATE_READY_FOR_SHOT;
	EWeaponState m_nextState = EWeaponState.WEAPON_STATE_NONE;
	int m_timeForNextStateMS = 0;

	/// <summary>
	/// Set when a reload is needed while scoped. It makes SCOPE_OUT lead into Reload and RELOADING
	/// lead back into ScopeIn, and ScopeIn and ResetInScropeRoutine clear it.
	/// </summary>
	bool m_bIsScopeReloadRoutine = false;

	bool m_bIsScopeMode = false;
	CVector<ItemsGroup> m_groups = new CVector<ItemsGroup>();

	/// <summary>
	/// Sets defaults that parsing later overrides. The weapon starts ready to fire with nothing
	/// pending and is unavailable until Load or setAvailable says otherwise.
	/// </summary>
	public CDH_Weapon(int weaponID) 
		: base(weaponID) 
	{
		m_bIsTranquillize = false;
		m_TranquillizingHPSpeed = 0;
		m_bScopeAttached = false;
		m_autoShotAdditionalCount = 0;
		m_isAutoShot = false;
		m_bIsSpread = false;
		m_compatibleAmmoIndex = 0;
		m_scopeSpriteArchetype = -1;
		m_damageUpgrade = 0;
		m_effectiveRangeUpgrade = 0;
		m_wanderAmountUpgrade = 0;
		m_scopeAnimTimeMS = 0;

		m_countOfShotsInQueue = 0;

		m_loadRefCounter = 0;

		// Default scope field of view. It is kept when the stats don't mark a scope as attached,
		// because ParseStats reads the zoom values only in that case.
		m_zoom_fov_min = 52.5f;
		m_zoom_fov_max = 52.5f;
		
		m_projectileType = EProjectileType.PROJECTILE_TYPE_NONE;
		m_projectileStartOffsetX = 0.0f;
		m_projectileStartOffsetY = 0.0f;

		m_thisState = EWeaponState.WEAPON_STATE_READY_FOR_SHOT;
		m_nextState = EWeaponState.WEAPON_STATE_NONE;
		m_timeForNextStateMS = 0;

		m_bIsScopeReloadRoutine = false;

		m_pCurrectUniversalAmmo = null;

		m_bIsScopeMode = false;

		m_gameImage = m_menuImage = m_bulletOnImage = m_bulletOffImage = null;
		
		m_modelAnimation = null;
		m_cameraAnimation = null;

		m_bScopeAttached = false;

		m_available = false;
	}

	/// <summary>
	/// Empties the compatible ammo list and disposes every part group, which releases each item's
	/// image, before base disposal.
	/// </summary>
	public override void Dispose()
	{
		m_compatibleAmmo.Clear();
		for (int i = 0; i < m_groups.Size(); ++i)
			m_groups.ElementAt(i).Dispose();		

		base.Dispose();
	}

	/// <summary>
	/// Runs the base initialisation and then Load, so saved availability and upgrade levels replace
	/// the constructor defaults.
	/// </summary>
	public override void init(XDictionary data)
	{
		base.init(data);
		Load();
	}

	/// <summary>
	/// Matches the already lowercased category text against the five names. Unknown text asserts
	/// and falls back to handgun; for example "Sniper" becomes "sniper" in ParseCategory and yields
	/// CATEGORY_SNIPER.
	/// </summary>
	public static EWeaponCategory GetWeaponCategoryType(XString category)
	{		
		if (CDH_Weapon.CATEGORY_HANDGUN == category)
			return EWeaponCategory.CATEGORY_HANDGUN;
		if (CDH_Weapon.CATEGORY_AUTOMATIC == category)
			return EWeaponCategory.CATEGORY_AUTOMATIC;
		if (CDH_Weapon.CATEGORY_SNIPER == category)
			return EWeaponCategory.CATEGORY_SNIPER;
		if (CDH_Weapon.CATEGORY_SHOTGUN == category)
			return EWeaponCategory.CATEGORY_SHOTGUN;
		if (CDH_Weapon.CATEGORY_EXOTIC == category)
			return EWeaponCategory.CATEGORY_EXOTIC;
		
		GlobalFunctions.ASSERT(false, "No category for weapon");
		return EWeaponCategory.CATEGORY_HANDGUN;
	}
	/// <summary>
	/// Returns the localized filter label for a single category. Combined values such as
	/// CATEGORY_ALL fall through to an empty string.
	/// </summary>
	public static XString GetWeaponCategoryName(EWeaponCategory category)
	{
		switch (category)
		{
			case EWeaponCategory.CATEGORY_HANDGUN:
				return Window.ResString("IDS_FILTER_HANDGUN");
			case EWeaponCategory.CATEGORY_AUTOMATIC:
				return Window.ResString("IDS_FILTER_AUTOMATIC");
			case EWeaponCategory.CATEGORY_SNIPER:
				return Window.ResString("IDS_FILTER_SNIPER");
			case EWeaponCategory.CATEGORY_SHOTGUN:
				return Window.ResString("IDS_FILTER_SHOTGUN");
			case EWeaponCategory.CATEGORY_EXOTIC:
				return Window.ResString("IDS_FILTER_EXOTIC");
			default:
				break;
		}
		return "";
	}
	public int GetCategory(){return m_category;}
	
	#region implementing CItem
		/// <summary>
		/// Resets magazine and state through the private init, not the dictionary overload.
		/// </summary>
		public override void loadResources()
		{
			init();
		}

		/// <summary>
		/// Releases the surfaces by the same IDs that getGameImage, getMenuImage, the bullet image
		/// getters, getShopImage and getBigImage pass to CreateSurface.
		/// </summary>
		public override void releaseResources()
		{			
			App.SurfaceManager().ReleaseSurface(m_gameImageResourceID);

			App.SurfaceManager().ReleaseSurface(m_menuImageResourceID);

			App.SurfaceManager().ReleaseSurface(m_bulletOnImageResourceID);

			App.SurfaceManager().ReleaseSurface(m_bulletOffImageResourceID);
			
			App.SurfaceManager().ReleaseSurface(getShopImageResId());			

			App.SurfaceManager().ReleaseSurface(getBigImageResId());
		}
	#endregion
		

	/// <summary>
	/// Rebuilds the shared universal list from scratch by scanning ammo IDs 0..count-1. Null
	/// entries are reported and skipped.
	/// </summary>
	public static void InitUniversalAmmo()
	{
		if (m_universalAmmo.Size() > 0)
		{
			m_universalAmmo.Clear();
		}

		int count = App.AmmoManager().getItemsCount();
		for (int i = 0; i < count; ++i)
		{
			CAmmo ammo = App.AmmoManager().getAmmoById(i);
			if (GlobalFunctions.CHECK(ammo != null, "Invalid CAmmo pointer"))
			{
				if (ammo.IsUniversal())
				{
					m_universalAmmo.Add(ammo);
				}
			}		
		}
	}


	/// <summary>
	/// True only mid-burst: the weapon is automatic, has no pending transition, and HandleAutoShot
	/// has left m_isAutoShot set.
	/// </summary>
	public bool IsReadyForAutoShot()
	{
		return isAutomatic() && IsReadyForUse() && m_isAutoShot;
	}

	/// <summary>
	/// A weapon can fire only when resting in a ready state with no transition pending. While the
	/// SHOT timer from MakeShot runs, m_nextState is set, so this is false for the rate-of-fire
	/// interval.
	/// </summary>
	public bool IsReadyForUse()
	{
		return (EWeaponState.WEAPON_STATE_READY_FOR_SHOT == m_thisState ||
			EWeaponState.WEAPON_STATE_READY_FOR_SHOT_SCOPE == m_thisState)
			&& EWeaponState.WEAPON_STATE_NONE == m_nextState;
	}

	/// <summary>
	/// Also true during the scope-out phase of a scoped reload, because the routine flag is set
	/// before the reload itself is queued. DoesShowReloadingMessage is true only while RELOADING is
	/// pending.
	/// </summary>
	public bool IsReloading()
	{
		return m_bIsScopeReloadRoutine ||
			EWeaponState.WEAPON_STATE_RELOADING == m_nextState;
	}

	public bool DoesShowReloadingMessage()
	{
		return EWeaponState.WEAPON_STATE_RELOADING == m_nextState;
	}

	/// <summary>
	/// Fires one shot. Returns false when not in a ready state or out of rounds, and true after
	/// queuing SHOT or SHOT_SCOPE. Only m_thisState is tested here, so a call while a transition is
	/// pending passes this check and restarts the timer.
	/// </summary>
	public bool MakeShot()
	{
		if (EWeaponState.WEAPON_STATE_READY_FOR_SHOT != m_thisState && EWeaponState.WEAPON_STATE_READY_FOR_SHOT_SCOPE != m_thisState)
			return false;

		// An empty magazine plays the empty click, ends any burst, and tries to start a reload.
		// The shot still counts as failed even if the reload begins.
		if (0 >= m_bulletsLeft)
		{
			App.SoundManager().PlaySound("IDM_FIRE_EMPTY", false);
			ResetAutoShot();

			CheckForReload();

			return false;
		}

		// Bursts are tracked only when the fire button setting is off.
		if (!App.Settings().IsFireButtonEnabled())
		{
			HandleAutoShot();
		}

		// Non-tranquillizing shots end the peace time and register that a shot was fired.
		if (!isTranquillize())
		{
			App.DGH().getCSwerveGame().SetPeaceTimeEnable(false);
			App.DGH().getCSwerveGame().RegisterAtLeastOneShot();
		}

		// Weapons without compatible ammo skip this block, so their magazine never empties.
		if (m_compatibleAmmo.Size() > 0)
		{
			--m_bulletsLeft;
			CAmmo pAmmo = GetActiveAmmo();			
			DRADARIA_Player.GetInstance().UseAmmo(pAmmo);
		}

		PlayShootAnimation();
		playFireSound();

		// For example, with rate_of_fire_ms 150 the weapon returns to ready 150 ms of update time
		// later, and AfterStateChanged then checks for a reload.
		m_timeForNextStateMS = mc_rateOfFire;
		
		if (EWeaponState.WEAPON_STATE_READY_FOR_SHOT == m_thisState)
		{
			m_nextState = EWeaponState.WEAPON_STATE_SHOT;
		}
		else
		{
			m_nextState = EWeaponState.WEAPON_STATE_SHOT_SCOPE;
		}
		
		return true;
	}

	/// <summary>
	/// Returns false only when a reload is needed and the player has none of the active ammo. It
	/// returns true when no reload is needed, when the weapon uses no ammo, or when a reload or
	/// scope-out was started. Passing isForceReload reloads even with rounds left.
	/// </summary>
	public bool CheckForReload(bool isForceReload = false)
	{
		//don't care about this
		if (m_compatibleAmmo.Size() == 0)
			return true;

		if (!isForceReload && m_bulletsLeft > 0)
		{
			//no need to reload
			return true;
		}

		//if no any type of ammo - return false
		CAmmo pAmmo = GetActiveAmmo();
		int availableAmmoCount = DRADARIA_Player.GetInstance().GetAvailableAmmo(pAmmo);
		if (availableAmmoCount <= 0)
			return false;

		//if available ammo count not zero
		if (EWeaponState.WEAPON_STATE_READY_FOR_SHOT_SCOPE == m_thisState)
		{
			//scope out
			m_bIsScopeReloadRoutine = true;
			// A reload can't start while scoped: the flag marks the routine and ScopeOut queues
			// SCOPE_OUT, whose completion calls Reload.
			ScopeOut();
			
		}
		else
		{
			Reload();
		}

		return true;
	}

	/// <summary>
	/// Queues the scope-in transition for m_scopeAnimTimeMS, which is 1000 on low-end devices and
	/// otherwise the camera "scope" animation length when one exists.
	/// </summary>
	public void ScopeIn()
	{
		// RELOADING is accepted because AfterStateChanged calls ScopeIn while the just-committed
		// state is still RELOADING, at the end of a scoped reload.
		if (m_thisState != EWeaponState.WEAPON_STATE_READY_FOR_SHOT && m_thisState != EWeaponState.WEAPON_STATE_RELOADING)
			return;
		
		m_bIsScopeMode = true;
		PlayScopeAnimation(false);
        CGameAnalytics.logScopeActivated(App.HuntingInfo().GetAAMissionId(), App.DGH().GetGamePlayManager().GetActiveWeapon().getId());

		m_timeForNextStateMS = m_scopeAnimTimeMS;
		m_nextState = EWeaponState.WEAPON_STATE_SCOPE_IN;
		if (isScopeAttached())
			App.SoundManager().PlaySound("IDM_SCOPE_ON", false);//play scope on sound

		// Reaching this point ends a scoped reload routine, so the flag is cleared.
		if (m_bIsScopeReloadRoutine)
			m_bIsScopeReloadRoutine = false;
	}

	/// <summary>
	/// Only allowed from the scoped ready state. A second call while SCOPE_OUT is already pending
	/// is ignored, so the animation and sound aren't restarted.
	/// </summary>
	public void ScopeOut()
	{
		if (m_thisState != EWeaponState.WEAPON_STATE_READY_FOR_SHOT_SCOPE ||
			EWeaponState.WEAPON_STATE_SCOPE_OUT == m_nextState)
			return;

		m_bIsScopeMode = false;
		PlayScopeAnimation(true);
		m_timeForNextStateMS = m_scopeAnimTimeMS;
		m_nextState = EWeaponState.WEAPON_STATE_SCOPE_OUT;
		if (isScopeAttached())
			App.SoundManager().PlaySound("IDM_SCOPE_OFF", false);//play scope off sound
	}

	/// <summary>
	/// Ends a scoped reload routine that finished without scoping back in. This happens when the
	/// player is hiding after the reload: AfterStateChanged then sets READY_FOR_SHOT but leaves the
	/// flag set.
	/// </summary>
	public void ResetInScropeRoutine()
	{
		if (EWeaponState.WEAPON_STATE_READY_FOR_SHOT == m_thisState)
		{
			if (m_bIsScopeReloadRoutine)
			{
				m_bIsScopeReloadRoutine = false;
				App.DGH().getCSwerveGame().ResetInScopeRoutine();
			}
		}
	}

	public bool IsProjectile()
	{
		return m_projectileType != EProjectileType.PROJECTILE_TYPE_NONE;
	}

	public float GetProjectileStartOffsetX()
	{
		return m_projectileStartOffsetX;
	}

	public float GetProjectileStartOffsetY()
	{
		return m_projectileStartOffsetY;
	}

	public bool IsInScopeMode()
	{
		return m_bIsScopeMode;
	}

	/// <summary>
	/// Refreshes the universal ammo choice first, so the magazine refill in init counts the ammo
	/// that GetActiveAmmo will actually use.
	/// </summary>
	public void restoreAmmo()
	{
		UpdateUniversalAmmo();
		init();
	}

	public bool isSilent()
	{
		return false;
	}

	public bool isAutomatic()
	{
		return ShootType.ST_AUTO == mc_shootType;
	}

	public bool IsSpread()
	{
		return m_bIsSpread;
	}

	//weapon parameters adjusted by upgrades
	//take into account weapon::upgrade value (m_wanderAmountUpgrade)
	public float wanderAmount()
	{
		// Uses the current wander level as a direct index, so the level must lie within
		// m_vWanderAmount.
		return m_vWanderAmount[WanderAmountUpgrade()].value;
	}

	public float wanderAmountMax()
	{
		// Returns level 0, which is the maximum if wander values fall as levels rise. An empty
		// track gives 0.
		return m_vWanderAmount.Size() == 0 ? 0 : m_vWanderAmount[0].value;
	}

	public int wanderTimeXMS() //x time between wander changes
	{
		return m_wander_time_x_ms;
	}

	public int wanderTimeYMS()
	{
		return m_wander_time_y_ms;
	}

	//take into account weapon::upgrade value (m_effectiveRangeUpgrade)
	public float effectiveRange()
	{
		return m_vEffectiveRange[EffectiveRangeUpgrade()].value;
	}

	public float effectiveRangeInMeters()
	{
		// Scales effectiveRange by 3.28; for example, 100 becomes 328.
		return effectiveRange()*3.28f;
	}

	//m_zoom_fov for animation field of view change
	public float GetZoomFovMin()
	{
		return m_zoom_fov_min;
	}

	public float GetZoomFovMax()
	{
		return m_zoom_fov_max;
	}
	
	//take into account weapon::upgrade value (m_damageUpgrade)
	public int damage()
	{
		// Base damage at the current level plus the active ammo's extra damage. For example,
		// levels [10,15,20] at level 1 with ammo extra 5 give 20. An out-of-range level returns 0
		// with no ammo bonus.
		int i = DamageUpgrade();
		if (i < 0 || i >= m_vDamage.Size())
			return 0;

		int res = m_vDamage[i].value;
		
		//add damage from universal ammo
		int extraDamage = 0;		
		CAmmo pAmmo = GetActiveAmmo();
		if (pAmmo != null)
		{
			extraDamage = pAmmo.getExtraDamage();
		}
		
		return res + extraDamage;
	}	

	public override bool isAvailable() 
	{ 
		return m_available; 
	}

	//weapon::upgrade value (m_damageUpgrade)
	public int DamageUpgrade() 
	{ 
		return m_damageUpgrade; 
	}
	
	public void DamageUpgrade(int val) 
	{ 
		m_damageUpgrade = val;
	}
	
	//weapon::upgradeRange value (m_effectiveRangeUpgrade)
	public int EffectiveRangeUpgrade() 
	{ 
		return m_effectiveRangeUpgrade; 
	}
	
	public void EffectiveRangeUpgrade(int val) 
	{ 
		m_effectiveRangeUpgrade = val;
	}
	
	//weapon::upgradeWander value (m_wanderAmountUpgrade)
	public int WanderAmountUpgrade() 
	{ 
		return m_wanderAmountUpgrade; 
	}
	
	public void WanderAmountUpgrade(int val) 
	{
		m_wanderAmountUpgrade = val;
	}
	
	/// <summary>
	/// Sets every track to its last index. An empty track gets -1, which damage() treats as out of
	/// range.
	/// </summary>
	public void MaximizeAllUpgrades() 
	{ 
		WanderAmountUpgrade(m_vWanderAmount.Size() - 1);
		EffectiveRangeUpgrade(m_vEffectiveRange.Size() - 1);
		DamageUpgrade(m_vDamage.Size() - 1);
	}
	
	public void FlushAllUpgrades()
	{
		WanderAmountUpgrade(0);
		EffectiveRangeUpgrade(0);
		DamageUpgrade(0);
	}
	
	/// <summary>
	/// Level 0 damage, or 0 for an empty track.
	/// </summary>
	public float BaseDamage()
	{
		if (m_vDamage.Size() == 0)
			return 0.0f;

		return m_vDamage[0].value;
	}
	
	public float BaseRange()
	{
		return m_vEffectiveRange[0].value;
	}
	
	public float BaseWander()
	{
		return m_vWanderAmount[0].value;
	}

	public CVector<Upgrade> UpgradesDamage()
	{
		return m_vDamage;
	}
	
	public CVector<Upgrade> UpgradesEffectiveRange()
	{
		return m_vEffectiveRange;
	}
		
	public CVector<Upgrade> UpgradesWanderAmount()
	{
		return m_vWanderAmount;
	}							

	/// <summary>
	/// Any change also bumps the shared counter, may mark all ammo types open in the game stats,
	/// and saves with a disk write on the next update.
	/// </summary>
	public override void setAvailable(bool available)
	{
		m_available = available;

		++g_availabilityChangesCount;

		if (App.AmmoManager().IsAllAmmoTypesOpen())
			DRADARIA_Player.GetInstance().GetGameStats().SetAllAmmoTypesOpen(true);

		Save();
	}

	public static uint availabilityChangesCount()
	{
		return g_availabilityChangesCount;
	}

	public bool isTranquillize()
	{
		return m_bIsTranquillize;
	}

	public bool isScopeAttached()
	{
		return m_bScopeAttached;
	}

	public int getBonusXp()
	{
		return m_bonusXp;
	}

	public int getTranquillizingHPSpeed()
	{
		return m_TranquillizingHPSpeed;
	}

	public XString GetHudScopeName()
	{
		return m_hud_scope_name;
	}

	//3D functions
	public void checkForScopeAttachment()
	{
		// Activates item 1 of the scope group, overriding the item 0 that loadWeaponModel
		// activated for every group. Weapons without a scope group are left as they are.
		ItemsGroup group = getGroup("scope");
		if (group != null)
			group.setActiveID(1);
	}

	/// <summary>
	/// Stops any camera animation, runs one animate step with the shoot controller selected, then
	/// deselects it with -1. ResetModelAnimation and paintWeaponModelInMenu use the same pattern.
	/// </summary>
	public void animationReset()
	{
		if (m_cameraAnimation != null)
			m_cameraAnimation.stopAllAnimation();
		
		if (m_modelAnimation != null)
		{
			m_modelAnimation.setCurrentController(ANIM_SHOOT_ID);
			m_modelAnimation.animate();
			m_modelAnimation.setCurrentController(-1);				
		}
	}

	public void hideWeaponModel()
	{
		if (m_cameraAnimation != null)
		{
			m_cameraAnimation.stopAllAnimation();
		}
		
		if (m_modelAnimation != null)
		{
			m_modelAnimation.setCurrentController(ANIM_FETCH_ID);
			m_modelAnimation.animate();
			m_modelAnimation.setCurrentController(-1);
		}
	}

	public void fetchWeaponModel()
	{
		if (m_cameraAnimation != null)
		{
			m_cameraAnimation.stopAllAnimation();
		}
		if (m_modelAnimation != null)
		{
			m_modelAnimation.setCurrentController(ANIM_FETCH_ID);
		}
	}

	public void unfetchWeaponModel()
	{
		if (m_cameraAnimation != null)
		{
			m_cameraAnimation.stopAllAnimation();
		}
		if (m_modelAnimation != null)
		{
			m_modelAnimation.setCurrentController(ANIM_FETCH_ID, true);
		}
	}

	public void scopeReset()
	{
		if (m_modelAnimation != null)
			m_modelAnimation.stopAllAnimation();
		if (m_cameraAnimation != null)
		{
			m_cameraAnimation.setCurrentController(ANIM_SCOPE_ID);
			m_cameraAnimation.animate();
			m_cameraAnimation.setCurrentController(-1);
		}
	}
	
	/// <summary>
	/// Unlike the other model helpers, this does not check m_modelAnimation for null, so it relies
	/// on loadWeaponModel having run.
	/// </summary>
	public void animateWeaponModel()
	{
		m_modelAnimation.animate();
		if (m_cameraAnimation != null)
			m_cameraAnimation.animate();
	}

	public void paintWeaponModel(ref Graphics3D g)
	{
		if (CDH_Cheats.CHEAT_SHOW_WEAPON)
            App.RenderWorld(ref g, ref m_modelWorld);
	}

	/// <summary>
	/// Poses the model with one shoot step, renders it through the menu camera, then restores the
	/// eye camera so in-game rendering is unaffected.
	/// </summary>
	public void paintWeaponModelInMenu(ref Graphics3D g)
	{
		if (m_cameraAnimation != null)
			m_cameraAnimation.stopAllAnimation();
		m_modelAnimation.setCurrentController(ANIM_SHOOT_ID);
		m_modelAnimation.animate();
		m_modelAnimation.setCurrentController(-1);

		m_modelWorld.setActiveCamera(m_menuCam);
		App.RenderWorld(ref g, ref m_modelWorld);
		m_modelWorld.setActiveCamera(m_eyeCam);
	}

	public bool isModelAnimationComplete()
	{
		if (m_modelAnimation == null)
			return true;
		return m_modelAnimation.isAnimationComplete();
	}

	/// <summary>
	/// Advances animation and the weapon state machine by the elapsed time. The universal ammo
	/// choice is refreshed on every call.
	/// </summary>
	public void update(uint timeElapsedMS)
	{
        // In slow mode the method returns before UpdateState, so pending state timers don't
        // advance.
        if (App.DGH().getCSwerveGame().IsSlowMode())
            return;

        if (!App.IsLowEnd())
        {
            animateWeaponModel();
        }
		
		UpdateUniversalAmmo();
		UpdateState((int)timeElapsedMS);
	}

	/// <summary>
	/// Builds the shop stats text. An optional bonus XP line comes first, then the formatted block
	/// with range, scope yes/no, magazine size, reload rating and wander rating.
	/// </summary>
	public XString statsStr() 
	{
		XString scopeStatsStr = m_bScopeAttached ? 
			Window.ResString("IDS_SHOP_WEAPON_STATS_YES") : Window.ResString("IDS_SHOP_WEAPON_STATS_NO");

		XString reloadingTimeRating = new XString();
		// Shorter reloads rate higher. For example, 1200 ms is high, 2000 ms is medium and 3000 ms
		// is low. mc_reloadTime may already have been raised to the reload animation length by
		// loadWeaponModel.
		if (mc_reloadTime < 1500)
		{
			reloadingTimeRating = Window.ResString("IDS_SHOP_WEAPON_STATS_HIGH");
		}
		else if (mc_reloadTime >= 1500 && mc_reloadTime <= 2500)
		{
			reloadingTimeRating = Window.ResString("IDS_SHOP_WEAPON_STATS_MEDIUM");
		}
		else 
		{
			reloadingTimeRating = Window.ResString("IDS_SHOP_WEAPON_STATS_LOW");
		}

		XString wanderRating = new XString();
		if (wanderAmount() < 5)
		{
			wanderRating = Window.ResString("IDS_SHOP_WEAPON_STATS_HIGH");
		}
		else if (wanderAmount() >= 6 && wanderAmount() <= 10)
		{
			wanderRating = Window.ResString("IDS_SHOP_WEAPON_STATS_MEDIUM");
		}
		else 
		{
			wanderRating = Window.ResString("IDS_SHOP_WEAPON_STATS_LOW");
		}

		// A weapon with no active ammo shows an infinite magazine instead of num_of_shots.
		XString magazineCapacityStr = new XString();
		if (GetActiveAmmo() == null)
			magazineCapacityStr = "∞";
		else 
			magazineCapacityStr = new XString(mc_numberOfShots);

		XString retStr = new XString();
		
		if (getBonusXp() > 0)
		{
			string bonusStr = Window.ResString("IDS_SHOP_WEAPON_STATS_BONUS_XP");
			retStr = retStr + XString.Format(bonusStr, getBonusXp()) + "\n";
		}
		
		retStr =  retStr + XString.Format(Window.ResString("IDS_SHOP_WEAPON_STATS"), 
			(int)effectiveRange() , 
			scopeStatsStr.ToChar(),
			magazineCapacityStr.ToChar(),
			reloadingTimeRating.ToChar(),
			wanderRating.ToChar());

		return retStr;
	}

	public string menuImageID()
	{
		return m_menuImageResourceID;
	}

	public string gameImageID()
	{
		return m_gameImageResourceID;
	}

	public string bulletOnImageID()
	{
		return m_bulletOnImageResourceID;
	}

	/// <summary>
	/// Each call creates a surface from the stored ID; releaseResources releases by the same IDs.
	/// </summary>
	public override com.zenmetor.shared.ICRenderSurface getBigImage()
	{
		com.zenmetor.shared.ICRenderSurface retVal = App.SurfaceManager().CreateSurface(getBigImageResId());
		return retVal;
	}

	public override com.zenmetor.shared.ICRenderSurface getShopImage()
	{
		com.zenmetor.shared.ICRenderSurface retVal = App.SurfaceManager().CreateSurface(getShopImageResId());
		return retVal;
	}

	public com.zenmetor.shared.ICRenderSurface getGameImage()
	{
		com.zenmetor.shared.ICRenderSurface retVal = App.SurfaceManager().CreateSurface(m_gameImageResourceID);
		return retVal;
	}

	public com.zenmetor.shared.ICRenderSurface getMenuImage()
	{
		com.zenmetor.shared.ICRenderSurface retVal = App.SurfaceManager().CreateSurface(m_menuImageResourceID);
		return retVal;
	}

	public com.zenmetor.shared.ICRenderSurface getBulletOnImage()
	{
		com.zenmetor.shared.ICRenderSurface retVal = App.SurfaceManager().CreateSurface(m_bulletOnImageResourceID);
		return retVal;
	}

	public com.zenmetor.shared.ICRenderSurface getBulletOffImage()
	{
		com.zenmetor.shared.ICRenderSurface retVal = App.SurfaceManager().CreateSurface(m_bulletOffImageResourceID);
		return retVal;
	}

	/// <summary>
	/// Converts the delay between shots in milliseconds to shots per minute. For example, 150 ms
	/// gives 60000/150 = 400.
	/// </summary>
	public int getRPM() 
	{
		return 60000/mc_rateOfFire; 
	}

	public string modelResourceID()
	{
		return m_modelResourceID;
	}

	public float scopeSpriteArchetype()
	{
		return m_scopeSpriteArchetype;
	}

	/// <summary>
	/// Writes availability and the three upgrade levels under "weapons"/"weapon&lt;id&gt;". The
	/// whole record is replaced each time. With saveToDisk false the data changes only in memory
	/// until a later save is scheduled.
	/// </summary>
	public void Save(bool saveToDisk = true)
	{
		XDictionary saveLocation = App.SaveManager().GetRootElement(CSaveManager.RootType.Weapons, false);
		XDictionary weaponsElement = saveLocation.Dict("weapons");

		if(weaponsElement == null)
		{	
			weaponsElement = new XDictionary();
		}
		
		string weaponId = "weapon" + getId();
		XDictionary weaponElement = new XDictionary();
		weaponElement.AddInt("available", isAvailable() ? 1 : 0);
		weaponElement.AddInt("damageUpgrade", DamageUpgrade());
		weaponElement.AddInt("effectiveRangeUpgrade", EffectiveRangeUpgrade());
		weaponElement.AddInt("wanderAmountUpgrade", WanderAmountUpgrade());
		weaponsElement[weaponId] = weaponElement;
		saveLocation["weapons"] = weaponsElement;
		
		if (saveToDisk)
			App.SaveManager().SaveOnNextUpdate(CSaveManager.RootType.Weapons);
	}
	
	/// <summary>
	/// Reads back the record written by Save. A missing "weapons" or per-weapon entry returns early
	/// and keeps the current values. Levels are restored without range checks against the upgrade
	/// tracks.
	/// </summary>
	public void Load()
	{
		XDictionary saveLocation = App.SaveManager().GetRootElement(CSaveManager.RootType.Weapons, false);
		XDictionary weaponsElement = CXmlHelper.GetElement(saveLocation, "weapons");
		if(weaponsElement == null)
			return;

		string weaponId = "weapon" + getId();
		XDictionary weaponElement = CXmlHelper.GetElement(weaponsElement, weaponId);
		if(weaponElement == null)
			return;

		string availableAttr = "available";
		m_available = CXmlHelper.GetAttributeValue(weaponElement, availableAttr).ToInt() == 1;
		
		// Counts as an availability change even when the loaded value equals the previous one.
		++g_availabilityChangesCount;

		WanderAmountUpgrade(CXmlHelper.GetAttributeValue(weaponElement, "wanderAmountUpgrade").ToInt());
		EffectiveRangeUpgrade(CXmlHelper.GetAttributeValue(weaponElement, "effectiveRangeUpgrade").ToInt());
		DamageUpgrade(CXmlHelper.GetAttributeValue(weaponElement, "damageUpgrade").ToInt());	
	}

	public override EItemTypes getType()
	  		{
	  			return EItemTypes.TYPE_WEAPON;
	  		}

	//Load\Unload model from memory
	public void loadWeaponModel()
	{		
		// these 3d models are not in use.
		if (App.IsLowEnd())
		{
			// No model is loaded on low-end devices; only the scope transition time gets a fixed
			// 1000 ms, and the reference counter is not touched.
			m_scopeAnimTimeMS = 1000;
			return;
		}
		// Only the first of several nested loads builds the model. Later calls just count, to be
		// matched by releaseWeaponModel.
		m_loadRefCounter++;
		if (m_loadRefCounter > 1)
			return;

        m_modelWorld = (World)App.LoadObject3D(m_modelResourceID);

		GlobalFunctions.ASSERT(m_modelWorld != null, "Can't load weapon model");

		m_modelWorld.getBackground().setColorClearEnable(false);
		
		m_eyeCam = (Camera)m_modelWorld.find(DGHelper.getSwerveID("eyecam"));

		Transform t = new Transform();
		m_eyeCam.getTransform(t);
		t.postTranslate(-0.00001f , 0.0f, 0.0f);
		m_eyeCam.setTransform(t);

		m_menuCam = (Camera)m_modelWorld.find(DGHelper.getSwerveID("menu_cam"));

		m_modelWorld.setActiveCamera(m_eyeCam);		
		m_modelController = (Transformable)m_modelWorld.find(DGHelper.getSwerveID("weaponControllerTransform"));
		m_modelAnimation = new CDH_Animation(m_modelController);
		m_modelAnimation.addController("shoot");
		m_modelAnimation.addController("reload");
		m_modelAnimation.addController("fetch");

		if (CDH_Animation.HaveController(m_eyeCam.getParent(), "scope"))
		{
			m_cameraAnimation = new CDH_Animation(m_eyeCam.getParent());
			m_cameraAnimation.addController("scope");
			m_scopeAnimTimeMS = m_cameraAnimation.getControllerBaseDuration(ANIM_SCOPE_ID);
		}

		// The shoot animation is shortened to fit the rate of fire. For example, a 300 ms
		// animation at 150 ms per shot runs in 150 ms, so it ends before the next shot is allowed.
		int shootAnimDuration = m_modelAnimation.getControllerBaseDuration(ANIM_SHOOT_ID);
		if (shootAnimDuration > mc_rateOfFire)
			m_modelAnimation.setControllerDuration(ANIM_SHOOT_ID, mc_rateOfFire);

		// The reload time is raised to at least the reload animation length, then the animation is
		// set to that time, so both end together. For example, 1000 ms with a 1400 ms animation
		// becomes 1400 ms for both.
		int reloadingAnimDuration = m_modelAnimation.getControllerBaseDuration(ANIM_RELOAD_ID);
		if (mc_reloadTime < reloadingAnimDuration)
			mc_reloadTime = reloadingAnimDuration;

		m_modelAnimation.setControllerDuration(ANIM_RELOAD_ID, mc_reloadTime);

		//Reset all weapon::ItemsGroup;
		for(int i = 0; i < m_groups.Size(); ++i)
		{
			// Resolves each item's node names in the newly loaded world. The first item of every
			// group is then made available and shown.
			ItemsGroup group = m_groups.ElementAt(i);
			
			for(int j = 0; j < group.m_items.Size(); ++j)
			{
				ItemDesc item = group.m_items.ElementAt(j);
				item.m_objects.RemoveAllElements();

				for(int k = 0; k < item.m_swerveIDs.Size(); ++k)
				{
					XString swerveID = item.m_swerveIDs.ElementAt(k);
					
					item.m_objects.AddElement((Node)m_modelWorld.find(DGHelper.getSwerveID(swerveID.ToChar())));
				}

				item.loadResources();
			}
			group.getItems().ElementAt(0).setAvailable(true);
			group.setActiveID(0);
		}

		//hide weapon model by default
		hideWeaponModel();
		if (m_cameraAnimation != null)
			scopeReset();

		// Runs after the group reset so the scope group ends with item 1 active.
		checkForScopeAttachment();
	}

	/// <summary>
	/// The model references are dropped only when the counter returns to zero. The item node lists
	/// below are cleared on every call.
	/// </summary>
	public void releaseWeaponModel()
	{
		//keeps for not loaded object
		if (App.IsLowEnd())
			return;

		m_loadRefCounter--;
		if (m_loadRefCounter == 0)
		{
			m_cameraAnimation = null;
			m_modelAnimation = null;
			m_modelController = null;
			m_eyeCam = null;
			m_menuCam = null;
			m_modelWorld = null;
		}
		// Cleared on every release, even when other loads still hold the model; the lists are
		// filled again only by loadWeaponModel.
		for(int i = 0; i < m_groups.Size(); ++i)
		{
			ItemsGroup group = m_groups.ElementAt(i);
			
			for(int j = 0; j < group.m_items.Size(); ++j)
			{
				ItemDesc item = group.m_items.ElementAt(j);
				item.m_objects.Clear();
			}
		}
	}

	// for cheats.
	public void IncreaseDamageUpgrade()
	{
		// Each of these steps one level up and stops at the last index. With three levels, the
		// level stops at 2.
		if (DamageUpgrade() < m_vDamage.Size() - 1)
			DamageUpgrade(DamageUpgrade() + 1);
	}
	public void IncreaseEffectiveRangeUpgrade()
	{
		if (EffectiveRangeUpgrade() < m_vEffectiveRange.Size() - 1)
			EffectiveRangeUpgrade(EffectiveRangeUpgrade() + 1);
	}
	public void IncreaseWanderAmountUpgrade()
	{
		if (WanderAmountUpgrade() < m_vWanderAmount.Size() - 1)
			WanderAmountUpgrade(WanderAmountUpgrade() + 1);
	}

	/// <summary>
	/// Returns null when the weapon uses no ammo or the index is invalid. A universal ammo the
	/// player owns takes precedence over the weapon's own type, except on tranquillizing weapons.
	/// </summary>
	public CAmmo GetActiveAmmo()
	{
		if (m_compatibleAmmo.Size() == 0)
		{
			return null;
		}
		
		if (!GlobalFunctions.CHECK(m_compatibleAmmoIndex >= 0 && m_compatibleAmmoIndex < m_compatibleAmmo.Size(), "Wrong index of active weapon"))
			return null;

		if (!isTranquillize() && m_pCurrectUniversalAmmo != null)
		{
			return m_pCurrectUniversalAmmo;
		}

		return m_compatibleAmmo[m_compatibleAmmoIndex];
	}

	/// <summary>
	/// Checks the weapon's own list by reference only, so universal ammo that isn't listed for this
	/// weapon returns false.
	/// </summary>
	public bool CanUseAmmo(CAmmo pAmmo)
	{
		if (!GlobalFunctions.CHECK(pAmmo != null, "Invalid CAmmo pointer"))
			return false;
		for (int i = 0; i < m_compatibleAmmo.Size(); ++i)
		{
			if (m_compatibleAmmo[i] == pAmmo)
				return true;
		}
		return false;
	}
	
	public int bulletsLeft() 
	{ 
		return m_bulletsLeft; 
	}
	public int  numOfShots() {return mc_numberOfShots;}

	/// <summary>
	/// Returns the first group whose type matches, or null. Types come from PartNames, so only
	/// "scope" and "stock" can match.
	/// </summary>
	public ItemsGroup getGroup(string groupType)
	{
		for (int i = 0; i < m_groups.Size(); ++i)
		{
			if (m_groups.ElementAt(i).m_groupType == groupType)
				return m_groups.ElementAt(i);
		}
		return null;
	}

	public ItemsGroup getGroupByID(int id)
	{
		return m_groups.ElementAt(id);
	}

	public float getGroupsSize()
	{
		return m_groups.Size();
	}

	public void Serialize(DataOutputStream dos)
	{
	}

	public void Deserialize(JDataInputStream jdis)
	{
	}

	/// <summary>
	/// Finds the item by reference and activates it in the first group that contains it. An item
	/// that isn't found changes nothing.
	/// </summary>
	public void setActiveItemInGroup(CDH_Weapon.ItemDesc item)
	{
		for(int i = 0; i < m_groups.Size(); ++i)
		{
			CVector<ItemDesc> items = m_groups.ElementAt(i).items();
			for(int j = 0; j < items.Size(); ++j)
			{
				if (items.ElementAt(j) == item)
				{
					m_groups.ElementAt(i).setActiveID(j);
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// The category is parsed before the base parse. "sounds" and "upgrades" are used without null
	/// checks, while "parts" and each upgrade track are optional. Compatible ammo is read from
	/// "ammo" list entries of the same dictionary.
	/// </summary>
	protected override void Parse (XDictionary data)
	{
		ParseCategory(data);
		
		base.Parse(data);
		
		XDictionary sounds = data.Dict("sounds");
		ParseSounds(sounds);
		
		XDictionary parts = data.Dict("parts");
		if (parts != null)
			ParseParts(parts);
		
		XDictionary upgrades = data.Dict("upgrades");
		XDictionary upgradeDamage = upgrades.Dict("damage");		
		if (upgradeDamage != null)
			ParseUpgrades(ref upgradeDamage, ref m_vDamage);
		
		XDictionary upgradeWander = upgrades.Dict("wander_amount");
		if (upgradeWander != null)
			ParseUpgrades(ref upgradeWander, ref m_vWanderAmount);
		
		XDictionary upgradeRange = upgrades.Dict("effective_range");
		if (upgradeRange != null)
			ParseUpgrades(ref upgradeRange, ref m_vEffectiveRange);	
		
		ParseCompatibleAmmo(ref data);
	}
	
	/// <summary>
	/// Lowercases the "category" text so matching ignores case, and stores the enum as an int flag.
	/// </summary>
	protected virtual void ParseCategory(XDictionary data)
	{
		XString categoryName = CXmlHelper.GetAttributeValue(data, "category").Lower();
		m_category = (int)GetWeaponCategoryType(categoryName);
	}
	
	protected override void ParseTexts(XDictionary texts)
	{
		base.ParseTexts(texts);

		m_statsString = CXmlHelper.GetAttributeValue(texts, "stats");
	}
		
	/// <summary>
	/// Reads the firing and scope parameters. Missing numeric attributes are converted with ToInt
	/// or ToFloat like present ones, except the projectile offsets, which default to "0.0".
	/// </summary>
	protected override void ParseStats(XDictionary stats)
	{
		base.ParseStats(stats);

		//weapon stats
		mc_shootType	 = (ShootType)CXmlHelper.GetAttributeValue( stats, "shoot_type" ).ToInt();
		mc_numberOfShots	 = CXmlHelper.GetAttributeValue( stats, "num_of_shots" ).ToInt();
		mc_rateOfFire	 = CXmlHelper.GetAttributeValue( stats, "rate_of_fire_ms" ).ToInt();
		mc_reloadTime	 = CXmlHelper.GetAttributeValue( stats, "reloading_time_ms" ).ToInt();
		m_wander_time_x_ms = CXmlHelper.GetAttributeValue( stats, "wander_time_x_ms" ).ToInt();
		m_wander_time_y_ms = CXmlHelper.GetAttributeValue( stats, "wander_time_y_ms" ).ToInt();
		m_bonusXp			= CXmlHelper.GetAttributeValue( stats, "bonus_xp" ).ToInt();
		
		// Each flag is set only when its value is exactly 1; any other value leaves the
		// constructor's false.
		int isSpread = CXmlHelper.GetAttributeValue(stats, "isSpread").ToInt();
		if (1 == isSpread)
			m_bIsSpread = true;
		
		int tranquillize = CXmlHelper.GetAttributeValue(stats, "tranquillize").ToInt();
		if (1 == tranquillize)
			m_bIsTranquillize = true;
		
		// The zoom field of view values are read only for weapons with an attached scope.
		int isScopeAttached = CXmlHelper.GetAttributeValue(stats, "scopeAttached").ToInt();
		if (1 == isScopeAttached)
		{
			m_bScopeAttached = true;
			m_zoom_fov_min = CXmlHelper.GetAttributeValue(stats, "zoom_fov_min").ToFloat();
			m_zoom_fov_max = CXmlHelper.GetAttributeValue(stats, "zoom_fov_max").ToFloat();
		}
		
		m_TranquillizingHPSpeed = CXmlHelper.GetAttributeValue(stats, "tranquillizingHPSpeed").ToInt();
		m_hud_scope_name		= CXmlHelper.GetAttributeValue(stats, "scope_hud_model");
		m_countOfShotsInQueue = CXmlHelper.GetAttributeValue(stats, "count_in_queue").ToInt();//how much shots will owner made with one fire press

		// The integer is cast straight to EProjectileType; see that enum for the value meanings.
		m_projectileType = (EProjectileType)CXmlHelper.GetAttributeValue(stats, "projectile_type").ToInt();
		m_projectileStartOffsetX = CXmlHelper.GetAttributeValueOrUseDefault(stats, "projectile_start_offset_x", "0.0").ToFloat();
		m_projectileStartOffsetY = CXmlHelper.GetAttributeValueOrUseDefault(stats, "projectile_start_offset_y", "0.0").ToFloat();

	}
	
	protected override void ParseGraphics(XDictionary g)
	{
		XString modelResourceID = CXmlHelper.GetAttributeValue(g, "model");
		XString imageShopResourceID = CXmlHelper.GetAttributeValue(g, "image_shop");
		XString imageBigResourceID = CXmlHelper.GetAttributeValue(g, "image_big");
		XString imageGameResourceID = CXmlHelper.GetAttributeValue(g, "image_game");
		XString imageMenuResourceID = CXmlHelper.GetAttributeValue(g, "image_menu");
		XString imageBulletOnResourceID = CXmlHelper.GetAttributeValue(g, "image_bullet_on");
		XString imageBulletOffResourceID = CXmlHelper.GetAttributeValue(g, "image_bullet_off");

		m_scopeSpriteArchetype = CXmlHelper.GetAttributeValue(g, "sprite_scope_arch").ToInt();

		m_modelResourceID = App.RM().getResourceID(modelResourceID);
		
		setShopImageResId(App.RM().getResourceID(imageShopResourceID));
		setBigImageResId(App.RM().getResourceID(imageBigResourceID));
		
		m_gameImageResourceID = App.RM().getResourceID(imageGameResourceID);
		m_menuImageResourceID = App.RM().getResourceID(imageMenuResourceID);
		
		m_bulletOnImageResourceID = App.RM().getResourceID(imageBulletOnResourceID);
		m_bulletOffImageResourceID = App.RM().getResourceID(imageBulletOffResourceID);
	}
	
	protected virtual void ParseSounds(XDictionary sounds)
	{
		XString soundShoot = CXmlHelper.GetAttributeValue(sounds, "shoot");
		XString soundReload = CXmlHelper.GetAttributeValue(sounds, "reload");
		XString soundNoAmmo = CXmlHelper.GetAttributeValue(sounds, "no_ammo");
		
		string resShoot = App.RM().getResourceID(soundShoot);
		m_soundShoot = resShoot;
		
		string resReload = App.RM().getResourceID(soundReload);
		m_soundReload = resReload;
		
		string resNoAmmo = App.RM().getResourceID(soundNoAmmo);
		m_soundNoAmmo = resNoAmmo;
	}
	
	/// <summary>
	/// Builds one group for each part name present under "parts", in PartNames order. Each "item"
	/// entry becomes an ItemDesc carrying its "object" node IDs, resolved later against the loaded
	/// model.
	/// </summary>
	protected virtual void ParseParts(XDictionary parts) 
	{
		foreach (string itPart in PartNames)
		{
			XDictionary partData = parts.Dict(itPart);
			if (partData != null)
			{
				string partType = itPart;
				string partName = partData.String("name");
				ItemsGroup part = new ItemsGroup(partType, partName);
				
				int numItems = partData.ItemCount("item");
				for (int j = 0; j < numItems; ++j)
				{
					XDictionary itemData = partData.GetListItem("item", j);
					
					XString itemDesc 		= CXmlHelper.GetAttributeValue(itemData, "desc");
					XString itemImage 		= CXmlHelper.GetAttributeValue(itemData, "image");
					int itemPriceCredit 	= CXmlHelper.GetAttributeValue(itemData, "price_credits").ToInt();
					int itemPricePoints 	= CXmlHelper.GetAttributeValue(itemData, "price_points").ToInt();
					// An item with both prices at zero is free and so starts available.
					bool itemCreditOrPoint 	= itemPriceCredit == 0 && itemPricePoints == 0;
					
					int numObjects = itemData.ItemCount("object");
					
					CVector<XString> swerveIDs = new CVector<XString>();
					for (int k = 0; k < numObjects; ++k)
					{
						XDictionary idData = itemData.GetListItem("object", k);				
						
						swerveIDs.AddElement(idData.String("id"));
					}
					
					ItemDesc item = new ItemDesc(itemDesc, swerveIDs, App.RM().getResourceID(itemImage), itemPriceCredit, itemPricePoints, itemCreditOrPoint);
					part.m_items.AddElement(item);
				}
				
				m_groups.AddElement(part);
			}
		}
	}
	
	/// <summary>
	/// Appends one Upgrade per child key, in the order the underlying dictionary enumerates its
	/// keys. That position becomes the level index. Missing or empty price strings leave the price
	/// at 0.
	/// </summary>
	protected virtual void ParseUpgrades(ref XDictionary data, ref CVector<Upgrade> upgrades)
	{
		System.Collections.Generic.Dictionary<string,System.Collections.Generic.List<object>> dataDict = data.data;
		foreach(string itDict in dataDict.Keys)
		{
				{
					XDictionary upgradeData = data.Dict(itDict);
					Upgrade u = new Upgrade();
					
					XDictionary temp = upgradeData;
					u.value = CXmlHelper.GetAttributeValue(temp, "value").ToInt();
					string temp3 = null;
					temp3 = upgradeData.String("price_points");
					if (!string.IsNullOrEmpty(temp3))
					{
						u.pricePoints = (new XString(temp3)).ToInt();
					}
					
					temp3 = upgradeData.String("price_credits") ?? "";
					if (!string.IsNullOrEmpty(temp3))
					{
						u.priceCredits = (new XString(temp3)).ToInt();
					}
					upgrades.AddElement(u);
				}
		}
	}
	
	/// <summary>
	/// Resolves each "ammo" entry's type through the ammo manager. Unknown types are reported and
	/// skipped, so list order, and with it which type is at index 0, follows the data order of the
	/// known types.
	/// </summary>
	protected virtual void ParseCompatibleAmmo(ref XDictionary data)
	{
		int j, k;
		XDictionary ammoData;
		
		for (j = data.ItemCount("ammo"), k = 0; k < j; ++k)
		{
			ammoData = data.GetListItem("ammo", k);
			XString ammoCaliber = CXmlHelper.GetAttributeValue(ammoData, "type");
			
			CAmmo pAmmo = App.AmmoManager().GetAmmoByType(ammoCaliber);
			if (GlobalFunctions.CHECK(pAmmo != null, "Unknown type of ammo. Please make sure that this type is described in ammo.xml"))
			{
				m_compatibleAmmo.AddElement(pAmmo);
			}
		}
		
	}

	/// <summary>
	/// Produces for example "weapon_5" for ID 5. Save and Load use a different key form, "weapon5".
	/// </summary>
	protected override XString getUIDString()
	  		{
	  			return XString.Format("weapon_{0}", getId());
	  		}
	
	/// <summary>
	/// Advances the timed state machine: a pending transition to m_nextState fires once
	/// m_timeForNextStateMS counts down to zero or below. A timer of exactly zero with no next state
	/// means nothing is pending, so the method returns without touching the states.
	/// </summary>
	private void UpdateState(int timeMS)
	{
		GlobalFunctions.ASSERT(EWeaponState.WEAPON_STATE_NONE != m_thisState, "Inconsistence behaviour");
		
		if (0 == m_timeForNextStateMS && EWeaponState.WEAPON_STATE_NONE == m_nextState)
		{
			return;
		}
		
		// For example, a 150 ms SHOT countdown with 100 ms updates leaves 50 after the first
		// update; the second takes it to -50, which is clamped to 0 before the transition fires. A
		// pending state queued with a zero timer fires on the next update.
		m_timeForNextStateMS -= timeMS;
		
		if (0 >= m_timeForNextStateMS)
		{
			m_timeForNextStateMS = 0;
			m_thisState = m_nextState;
			m_nextState = EWeaponState.WEAPON_STATE_NONE;					
			AfterStateChanged();
		}
	}
	
	/// <summary>
	/// Runs the follow-up for the state just committed. Transitional states move to a ready state
	/// or start the next step, and the resting ready states need nothing.
	/// </summary>
	private void AfterStateChanged()
	{
		switch(m_thisState)
		{
		// After the magazine refill, a scoped reload routine scopes back in unless the player is
		// hiding; otherwise the weapon returns to unscoped ready, and the flag stays set for
		// ResetInScropeRoutine.
		case EWeaponState.WEAPON_STATE_RELOADING:
			{
				AfterReloading();
				if (m_bIsScopeReloadRoutine && !DRADARIA_Player.GetInstance().IsInHide())
				{
					ScopeIn();
				}
				else
				{
					SetWeaponState(EWeaponState.WEAPON_STATE_READY_FOR_SHOT);				
				}
			}
			break;
		// After the shot delay, an empty magazine triggers an automatic reload or, when scoped,
		// the scope-out reload routine.
		case EWeaponState.WEAPON_STATE_SHOT:
			{				
				SetWeaponState(EWeaponState.WEAPON_STATE_READY_FOR_SHOT);
				CheckForReload();
			}
			break;
		case EWeaponState.WEAPON_STATE_SHOT_SCOPE:
			{
				SetWeaponState(EWeaponState.WEAPON_STATE_READY_FOR_SHOT_SCOPE);
				CheckForReload();
			}
			break;
		case EWeaponState.WEAPON_STATE_SCOPE_IN:
			{
				SetWeaponState(EWeaponState.WEAPON_STATE_READY_FOR_SHOT_SCOPE);
				App.DGH().getCSwerveGame().onSwitchToScope();
			}
			break;
		// During a scoped reload routine, the scope-out is followed directly by Reload instead of
		// resting in the ready state.
		case EWeaponState.WEAPON_STATE_SCOPE_OUT:
			{			
				if (m_bIsScopeReloadRoutine)
				{
					Reload();				
				}
				else
				{
					SetWeaponState(EWeaponState.WEAPON_STATE_READY_FOR_SHOT);
				}
				App.DGH().getCSwerveGame().onSwitchFromScope();
			}
			break;
		case EWeaponState.WEAPON_STATE_READY_FOR_SHOT:
			{
				//No need for additional actions
			}
			break;
		case EWeaponState.WEAPON_STATE_READY_FOR_SHOT_SCOPE:
			{
				//No need for additional actions
			}
			break;
		default:
			{
				GlobalFunctions.ASSERT(false, "Unknown state");
			}
			break;
		}
	}

	/// <summary>
	/// Queues the RELOADING transition for mc_reloadTime and starts the animation and sound. The
	/// magazine is refilled only when the transition completes, in AfterReloading.
	/// </summary>
	private void Reload()
	{
		if (m_compatibleAmmo.Size() == 0)
			return;
		if (!GlobalFunctions.CHECK(m_compatibleAmmoIndex >= 0 && m_compatibleAmmoIndex < m_compatibleAmmo.Size(), "wrong compatible ammo index"))
			return;

		PlayReloadAnimation();
		m_timeForNextStateMS = mc_reloadTime;
		m_nextState = EWeaponState.WEAPON_STATE_RELOADING;
		
		playReloadSound();
	}
		
	/// <summary>
	/// Refills the magazine from the player's stock without taking ammo from it. For example, a
	/// 30-round magazine with 12 available gets 12. Any burst in progress is ended.
	/// </summary>
	private void AfterReloading()
	{
		if (!GlobalFunctions.CHECK(m_compatibleAmmo.Size() > 0, "we shouldn't reload without any ammo type"))
			return;
		
		CAmmo pAmmo = GetActiveAmmo();
		if (!GlobalFunctions.CHECK(pAmmo != null, "Invalid CAmmo pointer"))
			return;

		int availableAmmoCount = DRADARIA_Player.GetInstance().GetAvailableAmmo(pAmmo);
		if (availableAmmoCount < mc_numberOfShots)
			m_bulletsLeft = availableAmmoCount;
		else
			m_bulletsLeft = mc_numberOfShots;

		ResetAutoShot();
	}
		
	/// <summary>
	/// Asserts that the state lies strictly between NONE and COUNT, then commits it directly with
	/// no timer.
	/// </summary>
	private void SetWeaponState(EWeaponState state)
	{
		GlobalFunctions.ASSERT(state > EWeaponState.WEAPON_STATE_NONE && state < EWeaponState.WEAPON_STATE_COUNT, "Wrong weapon state");
		
		m_thisState = state;
	}

	private void ResetModelAnimation()
	{
		if (m_modelAnimation != null)
		{
			m_modelAnimation.setCurrentController(ANIM_SHOOT_ID);
			m_modelAnimation.animate();
			m_modelAnimation.setCurrentController(-1);
		}
	}

	/// <summary>
	/// Stops the camera scope animation and selects the shoot controller, which then runs as
	/// animateWeaponModel steps the model.
	/// </summary>
	private void PlayShootAnimation()
	{
		if (m_cameraAnimation != null)
		{
			m_cameraAnimation.stopAllAnimation();
		}

		if (m_modelAnimation != null)
		{
			m_modelAnimation.setCurrentController(ANIM_SHOOT_ID);
		}

	}

	/// <summary>
	/// Resets the model to its shoot pose and stops it, then plays the camera scope animation,
	/// reversed for scoping out.
	/// </summary>
	private void PlayScopeAnimation(bool isReverse)
	{
		ResetModelAnimation();

		if (m_modelAnimation != null)
		{
			m_modelAnimation.stopAllAnimation();
		}
		
		if (m_cameraAnimation != null)
		{
			m_cameraAnimation.setCurrentController(ANIM_SCOPE_ID, isReverse);
		}
	}

	private void PlayReloadAnimation()
	{
		ResetModelAnimation();

		if (m_cameraAnimation != null)
		{
			m_cameraAnimation.stopAllAnimation();
		}

		if (m_modelAnimation != null)
		{
			m_modelAnimation.setCurrentController(ANIM_RELOAD_ID);
		}
	}
	
	//hanlding of automatic shooting...
	private void ResetAutoShot()
	{
		m_autoShotAdditionalCount = 0;
		m_isAutoShot = false;
	}
	
	/// <summary>
	/// Counts down a burst. The first shot loads m_countOfShotsInQueue and every shot decrements
	/// it, ending the burst at zero. With 3: after the first shot 2 remain, then 1, and the third
	/// shot ends it, so IsReadyForAutoShot is true for the next two shots only.
	/// </summary>
	private void HandleAutoShot()
	{
		if (!isAutomatic())
			return;

		if (!m_isAutoShot)
		{
			m_isAutoShot = true;
			m_autoShotAdditionalCount = m_countOfShotsInQueue;
		}

		if (m_isAutoShot) //is Auto Shot
		{
			--m_autoShotAdditionalCount;
			if (0 >= m_autoShotAdditionalCount)
			{
				ResetAutoShot();
			}
		}		
	}
	
	/// <summary>
	/// Refills the magazine to min(available ammo, mc_numberOfShots), or 1 for weapons without
	/// ammo, and clears any pending transition and scoped reload routine.
	/// </summary>
	private void init()
	{
		if (m_compatibleAmmo.Size() != 0)
		{
			CAmmo pAmmo = GetActiveAmmo();
			int availableAmmoCount = DRADARIA_Player.GetInstance().GetAvailableAmmo(pAmmo);
			if (availableAmmoCount < mc_numberOfShots)
				m_bulletsLeft = availableAmmoCount;
			else
				m_bulletsLeft = mc_numberOfShots;
		}
		else
		{
			m_bulletsLeft = 1;
		}

		m_thisState = EWeaponState.WEAPON_STATE_READY_FOR_SHOT;
		m_nextState = EWeaponState.WEAPON_STATE_NONE;
		m_timeForNextStateMS = 0;
		m_bIsScopeReloadRoutine = false;
	}

	private void playReloadSound()
	{
		App.SoundManager().PlaySound(m_soundReload, false);
	}

	/// <summary>
	/// In speed mode a shared slow gunshot sound replaces the weapon's own shoot sound.
	/// </summary>
	private void playFireSound()
	{
		if (DRADARIA_Player.GetInstance().IsSpeedMode())
		{
			App.SoundManager().PlaySound("IDM_SLOW_GUNSHOT", false);
		}
		else
		{
			App.SoundManager().PlaySound(m_soundShoot, false);
		}
	}
		
	/// <summary>
	/// Picks the first universal ammo in the shared list with a positive player count. If none has
	/// any, it stays null so the compatible ammo is used.
	/// </summary>
	private void UpdateUniversalAmmo()
	{
		//find first available ammo
		m_pCurrectUniversalAmmo = null;
		int size = m_universalAmmo.Size();
		for (int i = 0; i < size; ++i)
		{
			if (GlobalFunctions.CHECK(m_universalAmmo[i] != null, "Invalid universal "))
			{
				int count = DRADARIA_Player.GetInstance().GetAvailableAmmo(m_universalAmmo[i]);
				if (count > 0)
				{
					m_pCurrectUniversalAmmo = m_universalAmmo[i];
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Builds the record path from the weapon name with spaces replaced by slashes; for example,
	/// "Big Gun" gives "items/weapons/Big/Gun/available".
	/// </summary>
	private void InitStorageNames()
	{
		m_recordsNames = new XString[1];
			
		XString buff = "items/weapons/" + getName().Replace(" ", "/", true);
		m_recordsNames[0] = buff + "/available";
		
		buff.ToChar();
	}

	private XString GetStorageName(int storageId)
	{
		return m_recordsNames[storageId];
	}

	private void addGroups() 
	{
	}   	
}
