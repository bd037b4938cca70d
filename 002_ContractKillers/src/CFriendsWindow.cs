using com.zenmetor.shared;

/// <summary>
/// The social screen: one tab per page (news feed, the challenges to cooperate on, guild, gifts, friends). The
/// tab order is ETabType, so a tab type is the tab's index; the news feed is tab 0, which the map
/// reads to mark the news as read when that tab is selected.
/// </summary>
public class CFriendsWindow : CBaseScreen
{
    public enum ETabType
    {
        TAB_TYPE_NEWS_FEED = 0,
        TAB_TYPE_COOPERATION,
        TAB_TYPE_GUILD,
        TAB_TYPE_GIFTS,
        TAB_TYPE_FRIENDS,
    }

    private CTabWindow m_tab;

    public CFriendsWindow() : base(false, true, true, false, true)
    {
        SetTitleText(Window.ResString("IDS_TITLE_FRIENDS"));

        // The tabs are sized before they are added: CTabWindow places captions and pages by its
        // own size.
        m_tab = new CTabWindow(false);
        m_tab.SetRect(0, 0, App.Width(), App.Height() - GetTitleBarHeight(), true);
        GetContentContainter().AddToFront(m_tab);

        // Added in ETabType order.
        AddTab("NEWS FEED", new CNewsFeedWindow());
        AddTab("COOPERATION", new CChallengesWindow());
        AddTab("GUILD", new CGuildWindow());
        AddTab("GIFTS", new CGiftsWindow());
        AddTab("FRIENDS", new CFriendListWindow());
    }

    /// <summary>
    /// Opens on the news feed unless the caller chose a tab.
    /// </summary>
    public override void Init()
    {
        base.Init();
        if (m_tab.GetCurrTab() < 0)
        {
            SetTab(ETabType.TAB_TYPE_NEWS_FEED);
        }
    }

    public void SetTab(ETabType tab)
    {
        m_tab.SetCurrTab((int)tab);
    }

    private void AddTab(string caption, Window page)
    {
        m_tab.AddTab(caption, page, (int)new SScreenAdaptingConstant(15, 20, -1));
    }
}
