/*
 * Builds the weapon or gear button of the attack menu and keeps it in step with the player's
 * loadout. The constructor stacks a background ImageWindow, the weapon image inside it, an
 * optional ammo count label and a bonus-XP icon, and Weapon() resolves the weapon to show from
 * m_slot. Update does the per-frame work: pressed opacity, ammo text and tutorial blinking. When
 * the resolved weapon id differs from m_currWeaponId, it also refreshes the image, the XP icon and
 * any stats labels. The nested Label shows the same ammo count inside a FillerBar.
 */
using com.zenmetor.shared;

/**
* Represents Weapon Button on Attack Menu Screen
*/
public class DRADARIA_WeaponButton : DRADARIA_Button
{
	public const int BUTTON_TYPE_WEAPON = 0;
	public const int BUTTON_TYPE_GEAR = 1;
	public static SScreenAdaptingConstant LABEL_OUTSET_CENTER = new SScreenAdaptingConstant(15, 30, -1);
	public static SScreenAdaptingConstant WEAPON_LABEL_OUTSET_BOTTOM = new SScreenAdaptingConstant(15, 30, -1);
	public static SScreenAdaptingConstant WEAPON_LABEL_OUTSET_SIDE = new SScreenAdaptingConstant(1, 14, -1);
	public static SScreenAdaptingConstant LABEL_OUTSET_RIGHT = new SScreenAdaptingConstant(5, 10, -1);
	public static SScreenAdaptingConstant STATS_HEIGHT = new SScreenAdaptingConstant(22, 60, -1);
	public static SScreenAdaptingConstant XP_IMAGE_X = new SScreenAdaptingConstant(12, 23, 18);
	public static SScreenAdaptingConstant XP_IMAGE_Y = new SScreenAdaptingConstant(8, 19, -1);
	public static SScreenAdaptingConstant COUNT_LABEL_OUTSET_TOP = new SScreenAdaptingConstant(3, 6, -1);
	private ICRenderSurface m_pBackground;
	private ICRenderSurface m_pLockedImage;
	private ICRenderSurface m_pWeaponImage;
	private bool m_locked;
	private CImageButton m_xpImage;
	private int m_currWeaponId;
	private int m_slot; // 1st 0 2nd slot 1 prime wpn = -1
	private int m_ammoCount;
	private LabelWithIcon m_label;
	private CDH_Weapon m_weapon;
	private ImageWindow m_bgWindow;
	private ImageWindow m_weaponImageWindow;
	private bool m_isBlinking;
	private bool m_showStats;
	private Window m_statsContainer;
	private LabelWithIcon m_WanderAmountLabel;
	private LabelWithIcon m_EffectiveRangeLabal;
	private LabelWithIcon m_DamageLabel;
	private LabelWithIcon m_RateOfFireLabel;

	protected virtual void ReleaseResources()
	{
		App.SurfaceManager().ReleaseSurface("IDB_ICON_LOCKED");
		App.SurfaceManager().ReleaseSurface(m_pBackground);
	}

	public override void Paint(ref ICGraphics2d g)
	{
		base.Paint(ref g);
	}

	/// <summary>
	/// Input is dropped while the button is locked, or while a tutorial runs that does not yet
	/// allow choosing a weapon.
	/// </summary>
	public override void OnPointerEvent(ref Event e)
	{
		if (App.TutorialManager().IsPlayerInTutorial() && !App.TutorialManager().CanChooseWeapon())
		{
			return;
		}
		if (m_locked)
		{
			return;
		}
		base.OnPointerEvent(ref e);
	}

	public override void Update()
	{
		// Both windows dim to 70% opacity while the button is pressed.
		if (IsPressed())
		{
			m_weaponImageWindow.SetOpacity(0.7f);
			m_bgWindow.SetOpacity(0.7f);
		}
		else
		{
			m_weaponImageWindow.SetOpacity(1);
			m_bgWindow.SetOpacity(1);
		}
		CDH_Weapon weapon = Weapon();
		if (weapon == null)
		{
			return;
		}
		if (weapon.GetActiveAmmo() != null)
		{
			if (m_label != null)
			{
				m_label.Show();
			}
			// Update label
			int count = DRADARIA_Player.GetInstance().GetAvailableAmmo(weapon.GetActiveAmmo());
			// The label text is rewritten only when the available count changes.
			if (count != m_ammoCount)
			{
				m_ammoCount = count;
				XString text = "" + count;
				if (m_label != null)
				{
					m_label.SetText(text);
				}
			}
		}
		else
		{
			if (m_label != null)
			{
				// A weapon with no active ammo type shows infinite ammo; m_ammoCount is reset so
				// the count is written again once an ammo type returns.
				m_label.SetText("∞");
			}
			m_ammoCount = -1;
		}
		// Only the slot -1 button follows the tutorial's blink request for its weapon id.
		if (m_slot == -1)
		{

			if (App.TutorialManager().IsWeaponButtonBlink(weapon.getId()))
			{
				SetBlinking(true);
			}
			else
			{
				SetBlinking(false);
				
			}
		}

		// For slots 0 and 1 this catches the game play manager swapping the equipped weapon, and
		// the refresh below runs once per change.
		if (weapon.getId() == m_currWeaponId)
		{
			return;
		}
        m_currWeaponId = Weapon().getId();
		if (m_showStats)
		{
			
			XString wanderText = new XString((int)weapon.wanderAmount());
			m_WanderAmountLabel.SetText((string)wanderText);

			// Example: a base range of 50 and an effectiveRange() of 62.7 give the text for 50,
			// then "+" and 62 - 50 = 12, the int cast applying before the subtraction.
			XString effectiveRange = new XString(weapon.BaseRange(), 2);
			if (weapon.EffectiveRangeUpgrade() != 0)
			{
				effectiveRange += "+" + new XString((int)weapon.effectiveRange() - weapon.BaseRange(), 2);
			}
			m_EffectiveRangeLabal.SetText((string)effectiveRange);

			XString damage = new XString(weapon.BaseDamage(), 2);
			if (weapon.DamageUpgrade() != 0)
			{
				damage += "+" + new XString(weapon.damage() - weapon.BaseDamage(), 2);
			}
			m_DamageLabel.SetText((string)damage);

			XString rpm = new XString(weapon.getRPM());
			m_RateOfFireLabel.SetText((string)rpm);
		}
		m_weaponImageWindow.SetImage(weapon.getMenuImage());
		if (weapon.getBonusXp() > 0)
		{
			m_xpImage.Show();
		}
		else
		{
			m_xpImage.Hide();
		}
	}

	/// <summary>
	/// The requested width and height are ignored: the button always takes the background surface
	/// size, plus STATS_HEIGHT on the height once ShowStats has run.
	/// </summary>
	public override void SetRect(int p_x, int p_y, int p_width, int p_height, bool forceLayout)
	{
		int extraHeight = 0;
		if (m_showStats)
		{
			extraHeight += STATS_HEIGHT;
		}
		base.SetRect(p_x, p_y, (int)App.SurfaceManager().GetSurfaceWidth(m_pBackground),
				(int)App.SurfaceManager().GetSurfaceHeight(m_pBackground) + extraHeight, forceLayout);
	}

	public override void Dispose()
	{
		ReleaseResources();
		base.Dispose();
	}

	private XString m_text = new XString();
	public DRADARIA_WeaponButton(int type, int slot, bool showCount = true, bool locked = false, int weaponId = 0)
	{
		m_weapon = null;
		m_label = null;
		m_locked = locked;
		m_isBlinking = false;
		m_showStats = false;

		// Any type other than BUTTON_TYPE_WEAPON gets the gear background.
		if (type == BUTTON_TYPE_WEAPON)
		{
			m_pBackground = App.SurfaceManager().CreateSurface("IDB_BUTTON_WEAPON", true);
		}
		else
		{
			m_pBackground = App.SurfaceManager().CreateSurface("IDB_BUTTON_GEAR", true);
		}
		SetSize((int)App.SurfaceManager().GetSurfaceWidth(m_pBackground), (int)App.SurfaceManager().GetSurfaceHeight(m_pBackground));
		m_pLockedImage = App.SurfaceManager().CreateSurface("IDB_ICON_LOCKED", true);

		// m_slot, and for slot -1 m_currWeaponId, must be set before Weapon() is called, since the
		// lookup reads them; slots 0 and 1 fall back to weaponId when no weapon is equipped.
		m_slot = slot;
		if (m_slot == -1)
		{
			m_currWeaponId = weaponId;
		}
		else
		{
			m_currWeaponId = Weapon() != null ? Weapon().getId() : weaponId;
		}

		m_bgWindow = new ImageWindow();
		m_bgWindow.SetFillType(ImageWindow.EFillType.FT_SINGLE);
		m_bgWindow.SetImage(m_pBackground);
		AddToFront(m_bgWindow);

		m_weaponImageWindow = new ImageWindow();
		m_weaponImageWindow.SetFillType(ImageWindow.EFillType.FT_SINGLE);
		if (Weapon() != null)
		{
			m_weaponImageWindow.SetImage(Weapon().getMenuImage());
		}
		m_bgWindow.AddToFront(m_weaponImageWindow);

		// A missing weapon ends construction here, after the background and image windows are added.
		CDH_Weapon weapon = Weapon();
		// In that case m_label and m_xpImage stay null.
		if (weapon == null)
		{
			return;
		}
		m_currWeaponId = weapon.getId();

		if (showCount)
		{
			CAmmo ammo = weapon.GetActiveAmmo();
			m_ammoCount = DRADARIA_Player.GetInstance().GetAvailableAmmo(ammo);
			XString count = m_ammoCount.ToString();

			// With no active ammo the label shows infinity instead of the fetched count.
			if (ammo == null)
			{
				count = "∞";
			}
			m_label = new LabelWithIcon("IDB_HUD_HANDGUN_BULLET_ICON", count, true);
			m_label.SetAlign(10);
			m_label.SetOutsetSpacing(COUNT_LABEL_OUTSET_TOP, 0, 0, 0);
			m_bgWindow.AddToFront(m_label);
		}

		m_xpImage = new CImageButton();
		m_xpImage.AddImage("IDB_EXP_PLUS_CHANGE_ICON", 0, 0);
		m_xpImage.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
		m_xpImage.SetCorner(XP_IMAGE_X, XP_IMAGE_Y);
		m_bgWindow.AddToFront(m_xpImage);
		// The XP icon shows only for a weapon with positive bonus XP, the same rule Update applies
		// again on a weapon change.
		if (weapon.getBonusXp() <= 0)
		{
			m_xpImage.Hide();
		}
	}

	/// <summary>
	/// A weapon held in m_weapon takes priority. Otherwise slot -1 looks the weapon up by
	/// m_currWeaponId, slots 0 and 1 take the first and second equipped weapons, and any other slot
	/// yields null.
	/// </summary>
	public CDH_Weapon Weapon()
	{
		CDH_Weapon weapon = null;
		if (m_weapon == null)
		{
			if (m_slot == -1)
			{
				weapon = App.WeaponsManager().getWeaponById(m_currWeaponId);
			}
			else if (m_slot == 0)
			{
				weapon = App.DGH().GetGamePlayManager().GetWeapon01();
			}
			else if (m_slot == 1)
			{
				weapon = App.DGH().GetGamePlayManager().GetWeapon02();
			}
		}
		else
		{
			weapon = m_weapon;
		}
		
		return weapon;
	}

	public void SetLocked(bool locked)
	{
		m_locked = locked;
	}

	/// <summary>
	/// Builds the stats row only once; later calls return at once because m_showStats is set at the
	/// end. The four labels hold wander amount, range, damage and RPM, and Update keeps them
	/// current after a weapon change.
	/// </summary>
	public void ShowStats(bool showStats)
	{
		if (m_showStats)
		{
			return;
		}

		Window container = new WindowTransparent();

		// The weapon is fetched again from the weapons manager, by the id of the weapon Weapon()
		// currently resolves.
		CDH_Weapon weapon = App.WeaponsManager().getWeaponById(Weapon().getId());

		
		XString wanderText = new XString((int)weapon.wanderAmount());
		m_WanderAmountLabel = new LabelWithIcon("IDB_ICON_DRIFT", wanderText);
		container.AddToFront(m_WanderAmountLabel, 0, 0);

		XString effectiveRange = new XString(weapon.BaseRange(), 2);
		if (weapon.EffectiveRangeUpgrade() != 0)
		{
			effectiveRange += "+" + new XString((int)weapon.effectiveRange() - weapon.BaseRange(), 2);
		}
		m_EffectiveRangeLabal = new LabelWithIcon("IDB_ICON_ACCURACY", effectiveRange);
		m_EffectiveRangeLabal.SetOutsetSpacing(0, WEAPON_LABEL_OUTSET_SIDE, 0, WEAPON_LABEL_OUTSET_SIDE);
		container.AddToFront(m_EffectiveRangeLabal, 1, 0);

		XString damage = new XString(weapon.BaseDamage(), 2);
		if (weapon.DamageUpgrade() != 0)
		{
			damage += "+" + new XString(weapon.damage() - weapon.BaseDamage(), 2);
		}
		m_DamageLabel = new LabelWithIcon("IDB_ICON_DAMAGE", damage);
		container.AddToFront(m_DamageLabel, 2, 0);

		XString rpm = new XString(weapon.getRPM());
		m_RateOfFireLabel = new LabelWithIcon("IDB_ICON_RATE_OF_FIRE", rpm);
		container.AddToFront(m_RateOfFireLabel, 3, 0);

		ServiceWindows.SetSizesByContent(container, ServiceWindows.CONTENT_BY_BOTH);
		container.SetAlign(12);
		container.SetOutsetSpacing(0, LABEL_OUTSET_RIGHT, 0, 0);
		AddToFront(container);
		m_showStats = true;
	}

	/// <summary>
	/// Adds the weapon name as a text window placed at a y offset equal to the background image
	/// height.
	/// </summary>
	public void ShowName()
	{
		TextWindow name = new TextWindow(Weapon().getName(), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
		SScreenAdaptingConstant outset = new SScreenAdaptingConstant(Window.ImageHeight(m_pBackground), -1, -1);
		name.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
		name.SetCorner(0, outset);
		name.SetAlign(4);

		AddToFront(name);
	}

	/// <summary>
	/// Blinking is applied to the background and weapon image windows together.
	/// </summary>
	public void SetBlinking(bool blink)
	{
		m_bgWindow.SetBlinking(blink);
		m_weaponImageWindow.SetBlinking(blink);
	}

	//======================================================================
	// LABEL CLASS
	//======================================================================
	public class Label : FillerBar
	{
		public static SScreenAdaptingConstant MARGIN_BARTEXT = new SScreenAdaptingConstant(2, 4, -1);
		private int m_slot;
		int m_amount;
		private CDH_Weapon m_weapon;
		private TextWindow m_wndText;

		/// <summary>
		/// Shows the ammo count of a given weapon, or of the equipped weapon for slot 0 or 1,
		/// inside a FillerBar. SetAmount runs before sizing so the size is taken from the filled-in
		/// text.
		/// </summary>
		public Label(int slot, CDH_Weapon weapon = null)
		{
			m_slot = slot;
			m_weapon = weapon;
			m_amount = -1;
			m_wndText = new TextWindow("", CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS));
			m_wndText.SetAlign(36);
			m_wndText.SetOutsetSpacing(MARGIN_BARTEXT, 0, 0, 0);
			AddToFront(m_wndText);
			SetAmount();

			ServiceWindows.SetSizesByContent(this, ServiceWindows.CONTENT_BY_BOTH);
		}

		/// <summary>
		/// Refreshes the text only when the available count for the active ammo differs from the
		/// last one shown.
		/// </summary>
		public override void Update()
		{
			CDH_Weapon weapon = Weapon();
			{
				if (weapon != null)
				{
					int count = DRADARIA_Player.GetInstance().GetAvailableAmmo(weapon.GetActiveAmmo());
					if (count != m_amount)
					{
						SetAmount();
					}
				}
			}
		}

		/// <summary>
		/// Requires Weapon() to resolve, since the weapon is used without a null check; with no
		/// active ammo the text is infinity and m_amount keeps its old value.
		/// </summary>
		private void SetAmount()
		{
			if (m_wndText != null)
			{
				CDH_Weapon weapon = Weapon();
				if (weapon.GetActiveAmmo() != null)
				{
					m_amount = DRADARIA_Player.GetInstance().GetAvailableAmmo(weapon.GetActiveAmmo());
					m_wndText.SetText((string)new XString(m_amount));
				}
				else
				{
					m_wndText.SetText("∞");
				}
			}
		}

		/// <summary>
		/// Same rule as the outer Weapon() but without the slot -1 lookup, so other slots give null
		/// unless a weapon was passed in.
		/// </summary>
		private CDH_Weapon Weapon()
		{
			CDH_Weapon weapon = null;
			if (m_weapon == null)
			{
				if (m_slot == 0)
				{
					weapon = App.DGH().GetGamePlayManager().GetWeapon01();
				}
				else if (m_slot == 1)
				{
					weapon = App.DGH().GetGamePlayManager().GetWeapon02();
				}
			}
			else
			{
				weapon = m_weapon;
			}
			return weapon;
		}
	};
};
