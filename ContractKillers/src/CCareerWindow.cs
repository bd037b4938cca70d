/// <summary>
/// Builds the career statistics screen. FillStats reads the player's game stats into a list of
/// StatItemInfo rows. The constructor then lays out a header, a red separator line and a scrolling
/// column with one StatItem per row and a red vertical scroller beside it. Each StatItem slides in
/// with a delay based on its row index, so child events on the scroll area start disabled and
/// Update turns them back on once the total animation time has passed. Closing the screen sends the
/// main-menu tunnel command.
/// </summary>
public class CCareerWindow : CBaseScreen
{
	public static SScreenAdaptingConstant ITEM_SPACING_Y = new SScreenAdaptingConstant(6, 12, -1);
	
	public static SScreenAdaptingConstant PROGRESS_BAR_WIDTH = new SScreenAdaptingConstant(300, 600, -1);
	
	public static SScreenAdaptingConstant RATING_SPACING_Y = new SScreenAdaptingConstant(5, 10, -1);
	
	public static SScreenAdaptingConstant BOTTOM_PADDING = new SScreenAdaptingConstant(10, 20, -1);
	
	/// <summary>
	/// Both times are in seconds. StatItem delays row n by n * ITEM_ANIMATION_DELAY_TIME, and
	/// Update uses both values to decide when every row has finished moving.
	/// </summary>
	public static float ITEM_ANIMATION_TIME = 0.3f;
	
	public static float ITEM_ANIMATION_DELAY_TIME = 0.05f;
	
	/// <summary>
	/// One list row: the label's resource string id, the integer value, whether to draw a percent
	/// bar (val is then read as 0–100), and whether to show the Game Center icon.
	/// </summary>
	public class StatItemInfo
	{
		public string textResId;
		public int val;
		public bool showBar;
		public bool showGameCenter;
		public StatItemInfo(string t, int v, bool b, bool gc = false)
		{
			textResId = t;
			val = v;
			showBar = b;
			showGameCenter = gc;
		}
	}
	
	/// <summary>
	/// Rows in display order; a row's index here is also its StatItem animation index.
	/// </summary>
	private CVector<CCareerWindow.StatItemInfo> m_stats = new CVector<CCareerWindow.StatItemInfo>();
	private Window m_scrollWindow;
	/// <summary>
	/// Milliseconds added up in Update since construction; compared against the animation length to
	/// unlock input.
	/// </summary>
	private int m_timeFromStart;
	private void FillStats()
	{
		// Clearing first means a repeated call rebuilds the rows instead of appending a second
		// copy.
		m_stats.RemoveAllElements();
		CPlayerGameStats playerStats = DRADARIA_Player.GetInstance().GetGameStats();
		// Total kills is derived as enemies killed plus targets killed. Only the first four rows
		// set the Game Center flag.
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CAREER_STAT_TOTAL_KILLS", playerStats.GetEnemyKilled() + playerStats.GetTargetsKilled(), false, true));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_HEADSHOTS_NUMBER", playerStats.GetHeadshotsNumber(), false, true));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CAREER_STAT_CONTRACTS_COMPLETED", playerStats.GetSuccessBounties(), false, true));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_HUMANS_CAPTURED", playerStats.GetEnemyTranquillized(), false, true));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CAREER_STAT_ENCOUNTERS_NUMBER", playerStats.GetTotalBounties(), false, false));
		// Percent rows go through GetPercent, so a zero denominator shows 0; for example, 3
		// successful bounties out of 4 gives 75.
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CAREER_STAT_SUCCESS_CONTRACTS", GetPercent(playerStats.GetSuccessBounties(), playerStats.GetTotalBounties()), true, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CAREER_STAT_TARGETS_KILLED", playerStats.GetTargetsKilled(), false, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_FOES_KILLED", playerStats.GetEnemyKilled(), false, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_CIVILIANS_KILLED", playerStats.GetCiviliansKilled(), false, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_SHOTS_NUMBER", playerStats.GetShotsNumber(), false, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_HITS_NUMBER", playerStats.GetHitsNumber(), false, false));
		// Accuracy is hits over shots; precision on the next row is headshots over hits.
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_ACCURACY", GetPercent(playerStats.GetHitsNumber(), playerStats.GetShotsNumber()), true, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_PRECISION", GetPercent(playerStats.GetHeadshotsNumber(), playerStats.GetHitsNumber()), true, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_MONEY_EARNED", playerStats.GetMoneyEarned(), false, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_WEAPONS_OWNED", playerStats.GetWeaponsEarned(), false, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_X3_MULTIPLY_KILLS", playerStats.GetX3MultiplierKills(), false, false));
		m_stats.AddElement(new CCareerWindow.StatItemInfo("IDS_CARRER_STAT_MEDKITS_USED", playerStats.GetMedkitsUsed(), false, false));
	}
	
	public CCareerWindow() : base(false, true, true, false, true)
	{
		m_timeFromStart = 0;
		SetTitleText(Window.ResString("IDS_TITLE_CAREER"));
		// m_stats must be filled before the loop below creates one StatItem per entry.
		FillStats();
		// The top inset equals the title bar height, so the content starts below the title.
		SetInsetSpacing(m_titleBarHeight, 0, (int)BOTTOM_PADDING, 0);
		CFont headerFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_29_WHITE);
		// Game statistics text
		Window headerTextWnd = new Window(false);
		headerTextWnd.SetPercentHeight(12, 0, 0);
		Window statsText = new TextWindow("GAME STATISTICS", headerFont);
		statsText.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		statsText.SetAlign(18 + 18);
		headerTextWnd.AddToFront(ServiceWindows.createTD(statsText, ServiceWindows.CONTENT_BY_BOTH), 0, 0);
		AddToFront(headerTextWnd, 0, 0);
		headerTextWnd.SetOutsetSpacing(0, 0, (int)RATING_SPACING_Y, 0);
		//Red line
		Window lineRed = new SeparateLineRed();
		lineRed.SetPercentHeight(2, 0, 0);
		AddToFront(lineRed, 0, 1);
		// Holds the scrolling container in cell (0,0) and the scroller in cell (1,0), so they sit
		// side by side.
		m_scrollWindow = new Window(false);
		m_scrollWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		m_scrollWindow.SetAlign(18 + 18);
		m_scrollWindow.SetPercentHeight(100, 0, 0);
		m_scrollWindow.SetWidthByContent(0, 0);
		ScrollingContainer sc = new ScrollingContainer();
		sc.SetCellPos(0, 0, 1, 1);
		// The container is as wide as the red frame image that each StatItem uses as its
		// background.
		sc.SetDesiredWidth(Window.ImageWidth(new ImageRes("SUR_FRAME_RED_CAREER")));
		WindowTransparent content = new WindowTransparent();
		content.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
		content.SetHeightByContent(0, 0);
		content.SetWidthByContent(0, 0);
		for (int i = 0; i < m_stats.Size(); i++)
		{
			// Passing i as the row number staggers each row's slide-in animation.
			Window statWnd = new StatItem(m_stats[i], i);
			statWnd.SetOutsetSpacing(0, 0, (int)ITEM_SPACING_Y, 0);
			content.AddToFront(statWnd, 0, i);
		}
		sc.AddToFront(content);
		m_scrollWindow.AddToFront(sc);
		// The scroller keeps sc and reads its scroll position and heights every time it paints.
		VertScrollerSimpleRed sb = new VertScrollerSimpleRed(sc);
		sb.SetOutsetSpacing(0, 0, 0, (int)VertScrollerSimpleRed.VERT_SCROLL_PADDING_X);
		sb.SetCellPos(1, 0, 1, 1);
		m_scrollWindow.AddToFront(sb);
		// headerTextWnd is reused here for the wrapper around the scroll area, so the height set
		// below applies to that wrapper, not to the header.
		AddToFront(headerTextWnd = ServiceWindows.createTD(m_scrollWindow, ServiceWindows.CONTENT_BY_BOTH), 0, 2);
		// Children of the scroll area ignore events until Update re-enables them, so rows cannot
		// be touched while they are still moving.
		m_scrollWindow.SetFlag(FLAG_CHILD_ENABLE_EVENTS, false);
		headerTextWnd.SetPercentHeight(100 - 8, 0, 0);
	}

	/// <summary>
	/// Returns a as a whole percent of b, clamped to 0–100 and truncated by the int cast; b == 0
	/// gives 0. Examples: a = 2, b = 3 gives 66.67, which becomes 66; a = 5, b = 4 gives 125, which
	/// is clamped to 100.
	/// </summary>
	private int GetPercent(int a, int b)
	{
		if (b == 0)
			return 0;
		return (int)MathLib.Clamp((float)a / (float)b * 100.0f, 0.0f, 100.0f);
	}
	
	public override void OnCommand(ref Event e)
	{
		base.OnCommand(ref e);
	}
	
	public override void Update()
	{
		m_timeFromStart += WindowApp.DeltaTimeMS();
		// The threshold is in milliseconds. With the 17 rows from FillStats it is 1000 * (17 *
		// 0.05 * 2 + 0.3) = 2000 ms. After that point the flag is set again on every frame.
		if (m_timeFromStart >= 1000 * (m_stats.Size() * ITEM_ANIMATION_DELAY_TIME * 2 + ITEM_ANIMATION_TIME))
			m_scrollWindow.SetFlag(FLAG_CHILD_ENABLE_EVENTS, true);
		base.Update();
	}
	
	public override void OnClosed()
	{
		// Instead of calling the base handler, closing routes back to the main menu through the
		// tunnel command.
		WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_ToMainMenuCommand, null, null, null);
	}
}
