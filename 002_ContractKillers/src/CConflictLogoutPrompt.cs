using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;
using DorreVan;

public class CConflictLogoutPrompt : CBloodWindow
{
	private Window CreateTexts()
	{
		Window window = new Window(false);
		TextWindow textWindow = new TextWindow(Window.ResString("IDS_ACCOUNT_SAVE_CONFLICT_DESC"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
		textWindow.SetPercentWidth(100);
		textWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		textWindow.SetAlign(12);
		textWindow.SetCellPos(0, 0, 1, 1);
		window.AddToFront(textWindow);
		WindowTransparent windowTransparent = new WindowTransparent();
		CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		// A network this platform has no interface for has no alias.
		CStrWChar playerAlias = CNGS_Platform.GetInstance().getSocialInterface(2)?.getPlayerAlias() ?? (CStrWChar)"";
		CStrWChar playerAlias2 = CNGS_Platform.GetInstance().getSocialInterface(1)?.getPlayerAlias() ?? (CStrWChar)"";
		XString xstring = new XString();
		XString xstring2 = new XString();
		// The name is converted only when the alias is non-empty. Otherwise the empty XString
		// keeps its cell so the layout still has two columns.
		if (playerAlias.GetLength() > 0)
		{
			xstring = playerAlias.ToString();
		}
		if (playerAlias2.GetLength() > 0)
		{
			xstring2 = playerAlias2.ToString();
		}
		// Each name is cropped to a quarter of the dialog width so both fit side by side in row 1.
		DGHelper.CropString(ref xstring, font, Width() / 4);
		DGHelper.CropString(ref xstring2, font, Width() / 4);
		TextWindow textWindow2 = new TextWindow(xstring, font);
		textWindow2.SetCellPos(0, 1, 1, 1);
		textWindow2.SetAlign(17);
		textWindow2.SetFlag(FLAG_USE_DISPLAY_CLIP_AREA, true);
		windowTransparent.AddToFront(textWindow2);
		TextWindow textWindow3 = new TextWindow(xstring2, font);
		textWindow3.SetCellPos(1, 1, 1, 1);
		textWindow3.SetAlign(18);
		textWindow3.SetFlag(FLAG_USE_DISPLAY_CLIP_AREA, true);
		// This sets row 1, under the description text in row 0.
		windowTransparent.SetCellPos(0, 1, 1, 1);
		windowTransparent.AddToFront(textWindow3);
		window.AddToFront(windowTransparent);
		return window;
	}

	private Window CreateButtons()
	{
		Window window = new Window(false);
		// Both buttons share the same logout caption. They differ only by icon and command id, and
		// each id must match what the command handler expects.
		uint command = 167335079u;
		Window window2 = this.CreateButton("IDB_FACEBOOK_ICON", Window.ResString("IDS_ACCOUNT_LOGOUT"), command);
		window.AddToFront(window2, 0, 0);
		uint command2 = 424586811u;
		Window window3 = this.CreateButton("IDB_GAMECENTER_ICON", Window.ResString("IDS_ACCOUNT_LOGOUT"), command2);
		window.AddToFront(window3, 1, 0);
		return window;
	}

	private Window CreateButton(string imageId, XString caption, uint command)
	{
		Window window = new Window(false);
		LabelWithIcon labelWithIcon = new LabelWithIcon(imageId, caption, true, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE), 0);
		labelWithIcon.SetPercentHeight(80);
		labelWithIcon.SetPercentWidth(70);
		labelWithIcon.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		labelWithIcon.SetAlign(12);
		CImageButton cimageButton = new CImageButton();
		cimageButton.AddImage("IDB_SHOP_MONEY_BUTTON", 0, 0);
		cimageButton.AddToFront(labelWithIcon);
		cimageButton.setCommand(command, null, null, null);
		cimageButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		cimageButton.SetAlign(36);
		window.AddToFront(cimageButton);
		return window;
	}

	public override void OnStartupEasy()
	{
		EasyParams easyParams = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
		// The dialog slides from the parent's bottom edge up to its laid-out position. Left and
		// Top are read before the animation starts, so they act as the target. OUT_BACK overshoots
		// slightly past the target before settling.
		easyParams.SetMoving((float)this.Left(), (float)base.Parent().Height(), (float)this.Left(), (float)this.Top());
		easyParams.SetFullTime(DLG_MOVE_TIME_SEC);
		easyParams.SetDelayTime(0.1f);
		easyParams.SetOpacity(0f, 1f);
		this.StartEasy(ref easyParams, FLAG_OPENING);
	}

	protected virtual void EasyClose()
	{
		EasyParams easyParams = new EasyParams(this, EasyLib.EMethod.IN_BACK);
		// Closing reverses the opening path, and IN_BACK pulls up briefly before dropping. The
		// delay equals DLG_MOVE_TIME_SEC, so the drop starts 0.7 s after the call.
		easyParams.SetMoving((float)this.Left(), (float)this.Top(), (float)this.Left(), (float)base.Parent().Height());
		easyParams.SetFullTime(DLG_MOVE_TIME_SEC);
		easyParams.SetDelayTime(DLG_MOVE_TIME_SEC);
		easyParams.SetOpacity(1f, 0f);
		this.StartEasy(ref easyParams, FLAG_OPENING);
	}

	public CConflictLogoutPrompt()
	{
		SetTitle(Window.ResString("IDS_MENU_HELP"));
		Window window = new Window(false);
		// The container is attached before its children are built and added to it.
		base.AddToFront(window);
		Window window2 = this.CreateTexts();
		window2.SetPercentWidth(80);
		window2.SetPercentHeight(50);
		window2.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		window2.SetAlign(36);
		window.AddToFront(window2);
		Window window3 = this.CreateButtons();
		window3.SetPercentHeight(20);
		window3.SetPercentWidth(100);
		window3.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		window3.SetAlign(16);
		window.AddToFront(window3);
		DRADARIA_MenuButton dradaria_MenuButton = new DRADARIA_MenuButton();
		dradaria_MenuButton.setImage("IDB_BUTTON_QUESTION");
		dradaria_MenuButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		dradaria_MenuButton.SetAlign(10);
		dradaria_MenuButton.SetOutsetSpacing(new SScreenAdaptingConstant(10, 20, -1), new SScreenAdaptingConstant(10, 20, -1), 0, 0);
		dradaria_MenuButton.setCommand(2323247725u, null, null, null);
		window.AddToFront(dradaria_MenuButton);
	}

	public const float DLG_MOVE_TIME_SEC = 0.7f;
}
