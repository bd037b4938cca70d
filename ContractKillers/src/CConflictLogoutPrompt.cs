/*
 * Builds a dialog titled with the help string that shows an account description, the player's
 * Facebook and Game Center aliases side by side, one logout button per network and a question-mark
 * help button. The constructor assembles the content by calling CreateTexts, then CreateButtons,
 * which calls CreateButton once per network. Each button only stores a command id through
 * setCommand. OnStartupEasy slides the dialog up from its parent's height to its current Top while
 * fading it in, and EasyClose plays the mirrored motion; both take their timing from
 * DLG_MOVE_TIME_SEC.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;
using DorreVan;

public class CConflictLogoutPrompt : CBloodWindow
{
	/// <summary>
	/// Returns a two-row window: the description goes in cell row 0, and a transparent panel
	/// holding both names goes in row 1, with the Facebook name in column 0 and the Game Center
	/// name in column 1.
	/// </summary>
	private Window CreateTexts()
	{
		Window window = new Window(false);
		TextWindow description = new TextWindow(Window.ResString("IDS_ACCOUNT_SAVE_CONFLICT_DESC"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
		description.SetPercentWidth(100);
		description.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		description.SetAlign(12);
		description.SetCellPos(0, 0, 1, 1);
		window.AddToFront(description);
		WindowTransparent names = new WindowTransparent();
		CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		// A network this platform has no interface for has no alias.
		CStrWChar facebookAlias = CNGS_Platform.GetInstance().getSocialInterface((int)SocialInterfaceIDs.NGS_SOCIAL_INTERFACE_FACEBOOK)?.getPlayerAlias() ?? (CStrWChar)"";
		CStrWChar gameCenterAlias = CNGS_Platform.GetInstance().getSocialInterface((int)SocialInterfaceIDs.NGS_SOCIAL_INTERFACE_GAMECENTER)?.getPlayerAlias() ?? (CStrWChar)"";
		XString facebookName = new XString();
		XString gameCenterName = new XString();
		// When an alias has zero length, its name keeps the freshly constructed XString, so
		// CropString and TextWindow always receive an object rather than null.
		if (facebookAlias.GetLength() > 0)
		{
			facebookName = facebookAlias.ToString();
		}
		if (gameCenterAlias.GetLength() > 0)
		{
			gameCenterName = gameCenterAlias.ToString();
		}
		// Each name is cropped to a quarter of this dialog's Width() as it stands when CreateTexts
		// runs, which is during construction, so a later resize does not re-crop it.
		DGHelper.CropString(ref facebookName, font, Width() / 4);
		DGHelper.CropString(ref gameCenterName, font, Width() / 4);
		TextWindow facebookNameText = new TextWindow(facebookName, font);
		facebookNameText.SetCellPos(0, 1, 1, 1);
		facebookNameText.SetAlign(17);
		facebookNameText.SetFlag(FLAG_USE_DISPLAY_CLIP_AREA, true);
		names.AddToFront(facebookNameText);
		TextWindow gameCenterNameText = new TextWindow(gameCenterName, font);
		gameCenterNameText.SetCellPos(1, 1, 1, 1);
		gameCenterNameText.SetAlign(18);
		gameCenterNameText.SetFlag(FLAG_USE_DISPLAY_CLIP_AREA, true);
		names.SetCellPos(0, 1, 1, 1);
		names.AddToFront(gameCenterNameText);
		window.AddToFront(names);
		return window;
	}

	/// <summary>
	/// Both buttons get the same logout caption and differ only in icon and command id. They sit in
	/// column 0 and column 1 of row 0.
	/// </summary>
	private Window CreateButtons()
	{
		Window window = new Window(false);
		Window facebookButton = this.CreateButton("IDB_FACEBOOK_ICON", Window.ResString("IDS_ACCOUNT_LOGOUT"), 167335079u);
		window.AddToFront(facebookButton, 0, 0);
		Window gameCenterButton = this.CreateButton("IDB_GAMECENTER_ICON", Window.ResString("IDS_ACCOUNT_LOGOUT"), 424586811u);
		window.AddToFront(gameCenterButton, 1, 0);
		return window;
	}

	/// <summary>
	/// The icon label is sized to 80% height and 70% width of the image button it sits in. It is
	/// wrapped in a plain Window so the caller can place it by cell with AddToFront.
	/// </summary>
	private Window CreateButton(string imageId, XString caption, uint command)
	{
		Window window = new Window(false);
		LabelWithIcon labelWithIcon = new LabelWithIcon(imageId, caption, true, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE), 0);
		labelWithIcon.SetPercentHeight(80);
		labelWithIcon.SetPercentWidth(70);
		labelWithIcon.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		labelWithIcon.SetAlign(12);
		CImageButton button = new CImageButton();
		button.AddImage("IDB_SHOP_MONEY_BUTTON", 0, 0);
		button.AddToFront(labelWithIcon);
		button.setCommand(command, null, null, null);
		button.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		button.SetAlign(36);
		window.AddToFront(button);
		return window;
	}

	/// <summary>
	/// The dialog starts with its Top at the parent's Height and rises to its current Top. OUT_BACK
	/// overshoots slightly before it settles, and opacity goes from 0 to 1 after a 0.1 s delay.
	/// </summary>
	public override void OnStartupEasy()
	{
		EasyParams easyParams = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
		easyParams.SetMoving(this.Left(), base.Parent().Height(), this.Left(), this.Top());
		easyParams.SetFullTime(DLG_MOVE_TIME_SEC);
		easyParams.SetDelayTime(0.1f);
		easyParams.SetOpacity(0f, 1f);
		this.StartEasy(ref easyParams, FLAG_OPENING);
	}

	/// <summary>
	/// This reverses the opening path with IN_BACK, which dips back slightly before moving down. It
	/// waits DLG_MOVE_TIME_SEC before starting, so the close lasts 1.4 s in all.
	/// </summary>
	protected virtual void EasyClose()
	{
		EasyParams easyParams = new EasyParams(this, EasyLib.EMethod.IN_BACK);
		easyParams.SetMoving(this.Left(), this.Top(), this.Left(), base.Parent().Height());
		easyParams.SetFullTime(DLG_MOVE_TIME_SEC);
		easyParams.SetDelayTime(DLG_MOVE_TIME_SEC);
		easyParams.SetOpacity(1f, 0f);
		this.StartEasy(ref easyParams, FLAG_OPENING);
	}

	/// <summary>
	/// The content window holds the texts at 80% width and 50% height, the buttons at full width
	/// and 20% height, and a help button offset by screen-adapting spacing.
	/// </summary>
	public CConflictLogoutPrompt()
	{
		SetTitle(Window.ResString("IDS_MENU_HELP"));
		Window content = new Window(false);
		base.AddToFront(content);
		Window texts = this.CreateTexts();
		texts.SetPercentWidth(80);
		texts.SetPercentHeight(50);
		texts.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		texts.SetAlign(36);
		content.AddToFront(texts);
		Window buttons = this.CreateButtons();
		buttons.SetPercentHeight(20);
		buttons.SetPercentWidth(100);
		buttons.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		buttons.SetAlign(16);
		content.AddToFront(buttons);
		DRADARIA_MenuButton helpButton = new DRADARIA_MenuButton();
		helpButton.setImage("IDB_BUTTON_QUESTION");
		helpButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		helpButton.SetAlign(10);
		helpButton.SetOutsetSpacing(new SScreenAdaptingConstant(10, 20, -1), new SScreenAdaptingConstant(10, 20, -1), 0, 0);
		helpButton.setCommand(2323247725u, null, null, null);
		content.AddToFront(helpButton);
	}

	public const float DLG_MOVE_TIME_SEC = 0.7f;
}
