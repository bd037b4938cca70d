/// <summary>
/// One row of the career list: a red frame image holding a left group and a right group. The left
/// group has an optional Game Center icon and the upper-cased label; the right group has an
/// optional grey percent bar and the value text. The row index from the career window staggers a
/// slide-up animation that runs only once.
/// </summary>
public class StatItem : Window
{
	public static SScreenAdaptingConstant STAT_ITEM_INSET_VERT = new SScreenAdaptingConstant(4, 8, -1);
	
	public static SScreenAdaptingConstant STAT_ITEM_INSET_HORIZ = new SScreenAdaptingConstant(5, 10, -1);
	
	private int m_num;
	private bool m_easyDone;
	
	public StatItem(CCareerWindow.StatItemInfo statInfo, int num) : base(false)
	{
		m_num = num;
		CFont leftFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);
		CFont fontGrey = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY);
		ImageWindow iwRed = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_FRAME_RED_CAREER"));
		iwRed.SetInsetSpacing((int)STAT_ITEM_INSET_VERT, (int)STAT_ITEM_INSET_HORIZ);
		// LEFT PART
		WindowTransparent lpwt = new WindowTransparent();
		lpwt.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		lpwt.SetAlign(1);
		lpwt.SetWidthByContent(0, 0);
		lpwt.SetHeightByContent(0, 0);
		// ind counts columns, so the label moves one column right when the icon is present.
		int ind = 0;
		if (statInfo.showGameCenter)
		{
			ImageWindow iwGC = new ImageWindow();
			iwGC.SetImage(new ImageRes("SUR_GAMECENTER_ICON"));
			iwGC.SetOutsetSpacing(4 * App.Scale(), 0, 0, 0);
			lpwt.AddToFront(iwGC, ind++, 0);
		}
		Window textWnd = new TextWindow(Window.ResString(statInfo.textResId).ToUpper(), leftFont);
		lpwt.AddToFront(textWnd, ind++, 0);
		iwRed.AddToFront(lpwt);
		// RIGHT PART
		Window rpwt = new Window(false);
		rpwt.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		rpwt.SetAlign(16 + 18);
		rpwt.SetHeightByContent(0, 0);
		// The right group takes 42 percent of the row width and aligns its contents using the same
		// value as the statistic text.
		rpwt.SetPercentWidth(42, 0, 0);
		int j = 0;
		if (statInfo.showBar)
		{
			// For bar rows val is a 0–100 percent, scaled to the bar's 0–1 fraction; for example,
			// 75 becomes 0.75.
			Window pb = new SimpleGreyProgressBar(statInfo.val * 0.01f);
			pb.SetLayoutType(Window.ELayoutType.LT_ALIGN);
			pb.SetAlign(18 + 18);
			rpwt.AddToFront(ServiceWindows.createTD(pb, ServiceWindows.CONTENT_BY_BOTH), j++, 0);
		}
		XString text = new XString(statInfo.val);
		// Bar rows show the number followed by a percent sign, for example "75 %".
		if (statInfo.showBar)
			text += " %";
		Window statWnd = new TextWindow(text, fontGrey);
		statWnd.SetAlign(16 + 18);
		statWnd.SetPercentWidth(22, 0, 0);
		rpwt.AddToFront(statWnd, j++, 0);
		iwRed.AddToFront(rpwt);
		AddToFront(iwRed);
		SetHeightByContent(0, 0);
		SetWidthByContent(0, 0);
		m_easyDone = false;
	}
	
	public override void OnStartupEasy()
	{
		// m_easyDone keeps later startup calls from restarting the animation.
		if (m_easyDone)
			return;
		EasyParams ep = new EasyParams(this, EasyLib.EMethod.OUT_CUBIC);
		// Row n waits 0.05 * n seconds, and its full time grows by the same amount; for example,
		// row 4 waits 0.2 s with a full time of 0.5 s.
		ep.SetDelayTime(CCareerWindow.ITEM_ANIMATION_DELAY_TIME * m_num);
		ep.SetFullTime(CCareerWindow.ITEM_ANIMATION_TIME + CCareerWindow.ITEM_ANIMATION_DELAY_TIME * m_num);
		// Slides from the bottom edge of the app window up to the row's laid-out position, keeping
		// x unchanged.
		ep.SetMoving(Left(), WindowApp.Height(), Left(), Top());
		StartEasy(ref ep, Window.FLAG_OPENING);
		m_easyDone = true;
	}
}
