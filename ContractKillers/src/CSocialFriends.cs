/// <summary>
/// Singleton friends screen. Construction fills two header labels with the player's GAMECENTER and
/// FACEBOOK aliases, or "LOG IN". When a third network type is authenticated it adds four tabs, one
/// of them the friends list; otherwise it shows a login prompt. The friends list turns the local
/// user's friends into text labels packed into rows. Dispose clears the instance, so the next
/// GetInstance builds a fresh screen.
/// </summary>
public class CSocialFriends : CBaseScreen
{
	public static CSocialFriends GetInstance()
	{
		if (m_instance == null)
		{
			m_instance = new CSocialFriends();
		}
		return m_instance;
	}

	public override void Dispose()
	{
		m_instance = null;
		base.Dispose();
	}

	private CSocialFriends() : base(false, true, true, true, true)
	{
		SetTitleText(Window.ResString("IDS_TITLE_FRIENDS"));

		CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

		com.zenmetor.shared.CFont MenuFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		m_offlineWindow = null;
		m_gcWindow = new TextWindow(MenuFont);
		m_gcWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
		m_gcWindow.SetRect((int)GC_NAME_LEFT, 10, (int)GC_NAME_WIDTH, 20, false);
		// Each label needs a valid user who is authenticated on that network.
		if (localUser.isValid() && localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_GAMECENTER))
		{
			m_gcWindow.SetText(localUser.GetCredentials().getAliasForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_GAMECENTER).ToString());
		}
		else
		{
			m_gcWindow.SetText("LOG IN");
		}
		AddToFront(m_gcWindow);

		m_fbWindow = new TextWindow(MenuFont);
		m_fbWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
		m_fbWindow.SetRect((int)FB_NAME_LEFT, 10, (int)FB_NAME_WIDTH, 20, false);
		if (localUser.isValid() && localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK))
		{
			m_fbWindow.SetText(localUser.GetCredentials().getAliasForSocialNetwork(eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK).ToString());
		}
		else
		{
			m_fbWindow.SetText("LOG IN");
		}
		AddToFront(m_fbWindow);

		// Only this branch creates m_friendsTabsWindow and m_friendsListWindow, which AddTab and
		// UpdateFriendsListWindoe use. The other branch leaves both null and sets m_offlineWindow
		// instead.
		if (localUser.isValid() && localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_ZENMETOR))
		{
			m_friendsTabsWindow = new CTabWindow(false);
			m_friendsTabsWindow.SetPercentHeight(100);
			m_friendsTabsWindow.SetPercentWidth(100);
			GetContentContainter().AddToFront(m_friendsTabsWindow);
			m_friendsListWindow = new CScrollWindow(true);
			m_friendsListWindow.SetCorner(m_friendsTabsWindow.Left(), m_friendsTabsWindow.Top());
			m_friendsListWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
			// The list is filled before the tabs are added, so the FRIENDS tab gets a populated
			// window.
			UpdateFriendsListWindoe();
			AddTab("NEWS FEED", null);
			AddTab("FRIENDS", m_friendsListWindow);
			AddTab("MISSIONS", null);
			AddTab("GIFTS", null);
			// Index 1 is FRIENDS, the second tab added, so the screen opens on the list.
			m_friendsTabsWindow.SetCurrTab(1, false);
		}
		else
		{
			m_offlineWindow = new TextWindow("Please login to your Facebook and/or Gamecenter account to get friends for Contract Killer.", MenuFont);
			m_offlineWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
			m_offlineWindow.SetOutsetSpacing(10, 10, 10, 10);
			m_offlineWindow.SetPercentWidth(100);
			m_offlineWindow.SetPercentHeight(100);
			m_offlineWindow.SetAlign(TEXT_ALIGN_CENTER | TEXT_ALIGN_VCENTER);
			GetContentContainter().AddToFront(m_offlineWindow);
		}
}

	private void AddTab( string title, Window win )
	{
		// NEWS FEED, MISSIONS and GIFTS pass null and get a placeholder holding an empty scrolling
		// container at the tab area's corner.
		if (win == null)
		{
			win = new Window(false);
			win.SetCorner(m_friendsTabsWindow.Left(), m_friendsTabsWindow.Top());
			win.SetLayoutType(ELayoutType.LT_SIMPLE);
			ScrollingContainer window = new ScrollingContainer();
			window.SetCellPos(0, 0, 1, 1);
			window.SetOutsetSpacing(10, 10, 10, 10);
			window.SetPercentWidth(100);
			window.SetPercentHeight(100);
			win.AddToFront(window);
		}
		m_friendsTabsWindow.AddTab(title, win, (int)new SScreenAdaptingConstant(15, 20, -1));
	}

	private void UpdateFriendsListWindoe()
	{
		if (m_friendsListWindow != null)
		{
			// Flushing the pages makes a repeat call rebuild the list instead of appending to the
			// earlier rows.
			m_friendsListWindow.FlushPages();
		}
		CNGSRemoteUserList list = CNGS.GetInstance().GetLocalUser().getFriendList();
		com.zenmetor.shared.CFont MenuFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		CAutoArrangedWindow curr_row = CreateItemsContainer();
		for (int i = 0; i < list.size(); i++)
		{
			CNGSRemoteUser friend = list.getElementAt(i);
			TextWindow window = new TextWindow(MenuFont);
			
			com.zenmetor.shared.CStrWChar name = friend.GetNickName();

			if (friend.IsFromSocialNetwork((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK))
			{
				// Each tag starts a new line, so a friend on both networks shows the nickname,
				// "(fb)" and "(gc)" on three lines.
				name = name+(com.zenmetor.shared.CStrWChar)"\n(fb)";
			}
			if (friend.IsFromSocialNetwork((int)eSocialNetworkType.SOCIAL_NETWORK_GAMECENTER))
			{
				name = name+(com.zenmetor.shared.CStrWChar)"\n(gc)";
			}
			window.SetText(name.ToString());

			window.SetOutsetSpacing(20, 20, 20, 20);
			window.SetLayoutType(ELayoutType.LT_SIMPLE);
			window.SetRect(0, 10, (int)FB_NAME_WIDTH * 5, 20, false);
			// A false return means the row is full: that row goes into the scroll window and the
			// label starts a new row.
			if (!curr_row.Add(window))
			{
				m_friendsListWindow.Add(curr_row);
				curr_row = CreateItemsContainer();
				curr_row.Add(window);
			}
		}
		// The last row is always added, so an empty friend list still yields one empty row.
		m_friendsListWindow.Add(curr_row);
	}

	private CAutoArrangedWindow CreateItemsContainer()
	{
		// Each row container is the screen width less a margin, holds at most two rows of labels
		// and is offset from the left edge.
		CAutoArrangedWindow container = new CAutoArrangedWindow( Width() - (int)new SScreenAdaptingConstant(50, 100, 100), (int)new SScreenAdaptingConstant(220, 440, 550));
		container.SetMaxRows(2);
		container.SetCorner((int)new SScreenAdaptingConstant(25, 50, -1), 0);
		return container;
	}

	static CSocialFriends m_instance;

	TextWindow m_offlineWindow;
	TextWindow m_gcWindow;
	TextWindow m_fbWindow;
	CTabWindow m_friendsTabsWindow;
	CScrollWindow m_friendsListWindow;

	SScreenAdaptingConstant GC_NAME_LEFT = new SScreenAdaptingConstant(240, 480, -1);
	SScreenAdaptingConstant GC_NAME_WIDTH = new SScreenAdaptingConstant(60, 120, -1);
	SScreenAdaptingConstant FB_NAME_LEFT = new SScreenAdaptingConstant(320, 640, -1);
	SScreenAdaptingConstant FB_NAME_WIDTH = new SScreenAdaptingConstant(60, 120, -1);

}
