/*
 * Builds a button card for one trophy record, with the frame image setting the button's size. A
 * cell layout stacks five rows: target name with level, a red divider, status with experience,
 * another divider, and the owner. Paint draws the frame stretched over the button first, then lets
 * the base button draw the text windows on top. Update and OnPointerEvent pass straight through to
 * the base button.
 */
using com.zenmetor.shared;
using com.zenmetor.m3g;
using com.zenmetor.swerve;

public class CTrophyItemButton : DRADARIA_Button
{
	private ImageRes m_frameImg = new ImageRes();
	private ImageWindow m_frameWin;
	private int m_type;

	public CTrophyItemButton(CPlayerGameStats.STrophy trophy)
	{
		SetLayoutType(Window.ELayoutType.LT_SIMPLE);

		CFont nameFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);
		CFont greyFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY);
		CFont redFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_RED);

		m_frameImg = new ImageRes("SUR_FRAME_RED_TROPHIES");

		Window mainWindow = new Window(false);

		// The button takes the frame image's dimensions, so the frame stretched to Width and
		// Height in Paint covers the button exactly.
		SetSize(Window.ImageWidth(m_frameImg.Surface), Window.ImageHeight(m_frameImg.Surface));

		mainWindow.SetLayoutType(Window.ELayoutType.LT_CELL);		
		mainWindow.SetInsetSpacing(2, 6, 2, 0);

		Window mainWindowPart1 = new WindowTransparent();
		mainWindowPart1.SetAlign(Window.ALIGN_CENTER);
		// Cell rows 0 to 4 in column 0 fix the vertical order: name and level, divider, status and
		// experience, divider, owner.
		mainWindowPart1.SetCellPos(0, 0, 1, 1);		
		// The row heights of 40, 2, 26, 2 and 26 percent add up to 96 percent of the layout.
		mainWindowPart1.SetPercentHeight(40);		

		Window nameWin = new TextWindow(trophy.targetName.Upper(), nameFont);
		nameWin.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		nameWin.SetAlign(Window.ALIGN_CENTER);
		mainWindowPart1.AddToFront(nameWin);

		// The level shares the name's row: the name is centered, while the level is aligned to the
		// left edge with an extra outset.
		Window lvlWin = new TextWindow("LVL " + new XString(trophy.lvl), greyFont);
		lvlWin.SetOutsetSpacing(8, 0, 0, 0);
		lvlWin.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		lvlWin.SetAlign(Window.ALIGN_CENTER_LEFT);
		mainWindowPart1.AddToFront(lvlWin);		

		mainWindow.AddToFront(mainWindowPart1);		

		Window mainWindowPart2 = new SeparateLineRed();
		mainWindowPart2.SetAlign(Window.ALIGN_CENTER);
		mainWindowPart2.SetPercentWidth(80);
		mainWindowPart2.SetPercentHeight(2);
		mainWindowPart2.SetCellPos(0, 1, 1, 1);

		mainWindow.AddToFront(mainWindowPart2);

		Window mainWindowPart3 = new WindowTransparent();
		mainWindowPart3.SetAlign(Window.ALIGN_CENTER);
		mainWindowPart3.SetCellPos(0, 2, 1, 1);
		mainWindowPart3.SetPercentHeight(26);

		// isCaptured picks between two fixed status labels, and any false value reads as killed.
		XString statusString = trophy.isCaptured?"STATUS:CAPTURED":"STATUS:KILLED";

		Window statusWin = new TextWindow(statusString, redFont);
		statusWin.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		statusWin.SetAlign(Window.ALIGN_CENTER);
		mainWindowPart3.AddToFront(statusWin);

		Window expWin = new TextWindow(new XString(trophy.exp), redFont);
		expWin.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		expWin.SetAlign(2);
		mainWindowPart3.AddToFront(expWin);

		mainWindow.AddToFront(mainWindowPart3);

		Window mainWindowPart4 = new SeparateLineRed();
		mainWindowPart4.SetAlign(Window.ALIGN_CENTER);
		mainWindowPart4.SetPercentWidth(80);
		mainWindowPart4.SetPercentHeight(2);
		mainWindowPart4.SetCellPos(0, 3, 1, 1);

		mainWindow.AddToFront(mainWindowPart4);

		Window mainWindowPart5 = new WindowTransparent();
		mainWindowPart5.SetAlign(Window.ALIGN_CENTER);
		mainWindowPart5.SetCellPos(0, 4, 1, 1);
		mainWindowPart5.SetPercentHeight(26);

		// Trophies owned by the player show PLAYER. Otherwise the faction name is uppercased and
		// followed by " BOSS", so "north" becomes "NORTH BOSS".
		XString ownerString = (XString)(trophy.isPlayer ? "PLAYER" : trophy.factionName.ToChar().ToUpper() + " BOSS");

		Window ownerWin = new TextWindow(ownerString, redFont);
		ownerWin.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		ownerWin.SetAlign(Window.ALIGN_CENTER);
		mainWindowPart5.AddToFront(ownerWin);

		mainWindow.AddToFront(mainWindowPart5);

		mainWindow.SetAlign(36);
		AddToFront(mainWindow);
	}

	public override void Paint(ref ICGraphics2d graphics)
	{
		// The frame is drawn before base.Paint so that the child text windows render over it.
		DrawImage(ref graphics, m_frameImg, 0, 0, Width(), Height());	
		base.Paint(ref graphics);
	}

	public override void Update()
	{
		base.Update();
	}

	public override void OnPointerEvent(ref Event e)
	{
		base.OnPointerEvent(ref e);
	}
}
