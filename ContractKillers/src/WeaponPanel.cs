/// <summary>
/// Shows four stats of the weapon in one slot as a row of icon and number pairs and refreshes them
/// by weapon id. The constructor lays out cells 0 to 7, alternating icon and text for drift,
/// accuracy, damage and rate of fire, with every text starting as "100". It then picks the slot's
/// weapon from the gameplay manager and fills in the numbers through SetCaption. A
/// CMD_UPDATE_WEAPON_CAPTION event refills them from the weapon id in its first parameter.
/// </summary>
public class WeaponPanel : WindowTransparent
{
	public static int SET_WEAPON_DAMAGE = 1;
	public static int SET_WEAPON_ACCURACY = 2;
	public static int SET_WEAPON_DRIFT = 4;

	public static SScreenAdaptingConstant MARGIN_ICON_LEFT = new SScreenAdaptingConstant(10, 20);
	public static SScreenAdaptingConstant MARGIN_BOTTOM = new SScreenAdaptingConstant(2, 4);
	public static SScreenAdaptingConstant WIDTH = new SScreenAdaptingConstant(100, 200);
	public static SScreenAdaptingConstant MARGIN_WEAPON_PANEL = new SScreenAdaptingConstant(2, 4);
	public static SScreenAdaptingConstant MARGIN_BARTEXT = new SScreenAdaptingConstant(2, 4);

	public TextWindow m_damageTextWnd;
	public TextWindow m_accuracyTextWnd;
	public TextWindow m_driftTextWnd;
	public TextWindow m_rateOfFireWnd;

	private TextWindow m_wndCaption;

	private int m_slot;

	public WeaponPanel(int slot)
	{
		m_slot = slot;

		Window mainDataWnd = new Window(false);
		mainDataWnd.SetLayoutType(Window.ELayoutType.LT_CELL);

		ImageWindow driftIcon = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_ICON_DRIFT"));
		mainDataWnd.AddToFront(driftIcon, 0, 0);

		m_driftTextWnd = CreateTextWindow(new XString("100"));
		mainDataWnd.AddToFront(m_driftTextWnd, 1, 0);

		ImageWindow accuracyIcon = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_ICON_ACCURACY"));
		mainDataWnd.AddToFront(accuracyIcon, 2, 0);

		m_accuracyTextWnd = CreateTextWindow(new XString("100"));
		mainDataWnd.AddToFront(m_accuracyTextWnd, 3, 0);

		ImageWindow damageIcon = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_ICON_DAMAGE"));
		mainDataWnd.AddToFront(damageIcon, 4, 0);

		m_damageTextWnd = CreateTextWindow(new XString("100"));
		mainDataWnd.AddToFront(m_damageTextWnd, 5, 0);

		ImageWindow rateOfFireIcon = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_ICON_RATE_OF_FIRE"));
		mainDataWnd.AddToFront(rateOfFireIcon, 6, 0);

		m_rateOfFireWnd = CreateTextWindow(new XString("100"));
		mainDataWnd.AddToFront(m_rateOfFireWnd, 7, 0);

		AddToFront(mainDataWnd);

		// Slot 0 shows weapon 1; any other slot value shows weapon 2.
		CDH_Weapon weapon = (m_slot == 0) ? App.DGH().GetGamePlayManager().GetWeapon01() : App.DGH().GetGamePlayManager().GetWeapon02();
		SetCaption(weapon.getId());
	}

	public override void OnCommand(ref Event e)
	{
		uint cmd = e.m_cmd;
		if (cmd == GlobalCommands.CMD_UPDATE_WEAPON_CAPTION)
		{
			// The id is applied whatever this panel's slot is.
			int wid = e.ParamsUint(0);
			SetCaption(wid);
		}
	}

	public TextWindow CreateTextWindow(XString text)
	{
		// Each number uses the FONT_ITEMS_22_WHITE font and sits centered at the bottom of its
		// cell.
		TextWindow pText = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
		pText.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		pText.SetAlign(Window.EAlign.ALIGN_CENTER_BOTTOM);
		return pText;
	}

	void SetCaption(int wid)
	{
		CDH_Weapon weapon = App.WeaponsManager().getWeaponById(wid);
		// The accuracy text shows the effective range and the drift text shows the wander amount.
		// The int casts drop any fraction, so 12.7 shows as 12.
		m_accuracyTextWnd.SetText(""+(int)weapon.effectiveRange());
		m_damageTextWnd.SetText("" + weapon.damage());
		m_driftTextWnd.SetText("" + (int)weapon.wanderAmount());
		m_rateOfFireWnd.SetText("" + weapon.getRPM());
	}
};
