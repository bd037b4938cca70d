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

    // A gift button of the gifts page (CGiftsWindow) sends this with the gift's id.
    private const uint CMD_USE_GIFT = 3122616409u;

    private CTabWindow m_tab;
    private int m_giftId;

    public CFriendsWindow() : base(false, true, true, false, true)
    {
        SetTitleText(Window.ResString("IDS_TITLE_FRIENDS"));

        // The tabs are sized before they are added: CTabWindow places captions and pages by its
        // own size.
        m_tab = new CTabWindow(false);
        m_tab.SetRect(0, 0, App.Width(), App.Height() - GetTitleBarHeight(), true);
        GetContentContainter().AddToFront(m_tab);

        // Added in ETabType order.
        AddTab("NEWS FEED", CreateNewsPage());
        AddTab("COOPERATION", new CChallengesWindow());
        AddTab("GUILD", new CGuildWindow());
        AddTab("GIFTS", new CGiftsWindow());
        AddTab("FRIENDS", CreateFriendsPage());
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

    /// <summary>
    /// A gift's button asks which friends get it; the friends chosen are each sent the gift, as
    /// its 1-based item type (CNotificationHandler reads the gift's id back from it).
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            case CMD_USE_GIFT:
            {
                m_giftId = (int)e.ParamsUint(0);
                CIncentivizedWindow choice = new CIncentivizedWindow(new XString("SEND"));
                CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
                for (int i = 0; i < friends.size(); i++)
                {
                    choice.AddFriend(friends.getElementAt(i).GetNickName().ToString(), friends.getElementAt(i).GetClientID());
                }
                choice.SetEventReciever(this);
                choice.SetCommand(GlobalEventIds.EventId_GiftIncentivizedAccepted);
                App.GameLayer().AddModal(choice);
                e.Clear();
                return;
            }
            case GlobalEventIds.EventId_GiftIncentivizedAccepted:
            {
                CIncentivizedWindow choice = (CIncentivizedWindow)e.m_params[0];
                CVector<int> selectedIds = choice.GetSelectedIds();
                CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
                for (int i = 0; i < friends.size(); i++)
                {
                    if (selectedIds.Contains(friends.getElementAt(i).GetClientID()))
                    {
                        friends.getElementAt(i).SendGift(new CStrWChar(""), m_giftId + 1, 1);
                    }
                }
                choice.Close();
                e.Clear();
                return;
            }
        }
        base.OnCommand(ref e);
    }

    public void SetTab(ETabType tab)
    {
        m_tab.SetCurrTab((int)tab);
    }

    /// <summary>
    /// The news of the news feed manager, oldest first, each as the feed shows its type.
    /// </summary>
    private Window CreateNewsPage()
    {
        CNewsFeedWindow page = new CNewsFeedWindow();
        CNewsFeedManager news = App.NewsFeedManager();
        for (int i = 0; i < news.GetNewsCount(); i++)
        {
            SMessage message = news.GetNewsAt(i);
            switch (message.type)
            {
                case ENewsType.MESSAGE_TYPE_TARGETTED: page.Targetted((STargettedMessage)message); break;
                case ENewsType.MESSAGE_TYPE_MISSION_INVITE: page.MissionInvite((SMissionInviteMessage)message); break;
                case ENewsType.MESSAGE_TYPE_FRIEND_JOINED_GAME: page.FriendInstall((SFriendJoinedGameMessage)message); break;
                case ENewsType.MESSAGE_TYPE_FRIEND_INVITED_TO_GAME: page.FriendInvite((SFriendJoinedGameMessage)message); break;
                case ENewsType.MESSAGE_TYPE_GIFT_RECEIVED: page.ReceiveGift((SGiftReceivedMessage)message); break;
                case ENewsType.MESSAGE_TYPE_SERVER_AWARD_RECEIVED: page.ReceiveAward((SServerAwardMessage)message); break;
                case ENewsType.MESSAGE_TYPE_GUILD_INVITE: page.ShowGuildInvite((STargettedMessage)message); break;
                case ENewsType.MESSAGE_TYPE_GUILD_INVITE_ACCEPTED: page.ShowGuildInviteResponse(message, true); break;
                case ENewsType.MESSAGE_TYPE_GUILD_INVITE_DECLINED: page.ShowGuildInviteResponse(message, false); break;
                case ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE: page.ShowChallengeInvite((SMissionInviteMessage)message); break;
                case ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE_ACCEPTED: page.ShowChallengeInviteResponse((SMissionInviteMessage)message, true); break;
                case ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE_DECLINED: page.ShowChallengeInviteResponse((SMissionInviteMessage)message, false); break;
                case ENewsType.MESSAGE_TYPE_EMPTY: page.ShowEmptyNews(); break;
            }
        }
        if (news.GetNewsCount() == 0)
        {
            page.ShowEmptyNews();
        }
        return page;
    }

    /// <summary>
    /// A row for each friend of the local user.
    /// </summary>
    private Window CreateFriendsPage()
    {
        CFriendListWindow page = new CFriendListWindow();
        CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
        for (int i = 0; i < friends.size(); i++)
        {
            page.AddFriend(friends.getElementAt(i).GetClientID());
        }
        return page;
    }

    private void AddTab(string caption, Window page)
    {
        m_tab.AddTab(caption, page, (int)new SScreenAdaptingConstant(15, 20, -1));
    }
}
