/*
 * Builds a scrollable vertical feed of news entries and appends one entry per incoming social
 * message. The constructor creates an outer window holding a scrolling container in column 0 and a
 * red vertical scrollbar beside it in column 1. All entries go into the inner window m_win, which
 * grows with its content. Each entry method places its widgets at column m_col and the next m_row,
 * so entries stack in the order the methods are called. Server awards are the exception: they open
 * a modal dialog instead of adding a row.
 */
using System;

using com.zenmetor.shared;

public class CNewsFeedWindow : Window
{
    /// <summary>
    /// Inner content window inside the scrolling container; every feed entry is added here.
    /// </summary>
    protected Window m_win;

    /// <summary>
    /// Next free row in m_win, incremented once per widget added; m_col stays 0, so the feed is a
    /// single column.
    /// </summary>
    protected int m_row;
    protected int m_col;

    private void CreateUserInterface()
    {
        Window outsetW = new Window(false);

        // window insets
        outsetW.SetInsetSpacing((int)new SScreenAdaptingConstant(15, 30, -1),
            0,
            0,
            0);
        outsetW.SetLayoutType(ELayoutType.LT_SIMPLE);
        outsetW.SetPercentHeight(100);

        m_win = new Window(false);
        // Height follows the entries added, while the scrolling container around it fills the
        // outer window.
        m_win.SetHeightByContent();
        m_win.SetLayoutType(ELayoutType.LT_SIMPLE);

        m_row = 0;
        m_col = 0;

        ScrollingContainer scrollCont = new ScrollingContainer();
        scrollCont.SetLayoutType(ELayoutType.LT_SIMPLE);
        scrollCont.SetPercentHeight(100);
        scrollCont.SetPercentWidth(100);
        scrollCont.AddToFront(m_win);

        outsetW.AddToFront(scrollCont, 0, 0);

        // create scrollbar
        VertScrollerSimpleRed scrollBar = new VertScrollerSimpleRed(scrollCont);
        scrollBar.SetOutsetSpacing(3, 5, 3, 4);
        outsetW.AddToFront(scrollBar, 1, 0);

        AddToFront(outsetW);
    }

    public CNewsFeedWindow()
        : base(false)
    {
        CreateUserInterface();
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public void ReceiveGift(SGiftReceivedMessage message)
    {
        CGiftRecievenewsWindow gift = new CGiftRecievenewsWindow(message);
        gift.SetOutsetSpacing(0, 0, 0, (int)new SScreenAdaptingConstant(5, 10, -1));
        // Gift entries use bottom outset spacing instead of a separator, so they take one row. The
        // friend, guild response, mission, challenge response and empty-news entries take two
        // rows: text, then a red separator.
        m_win.AddToFront(gift, m_col, m_row++);
    }

    public void ReceiveAward(SServerAwardMessage message)
    {
        // Nothing is shown unless at least one reward is present; an item_id of 0 counts, since
        // only negative ids mean no item.
        if (message.credits > 0 || message.money > 0 || message.xp > 0 || message.item_id >= 0)
        {
            CServerGiftDialog giftDialog = new CServerGiftDialog(message);
            giftDialog.SetTitleText("IDS_AWARD_FROM_SERVER_TITLE");
            
            // A non-empty server string is used as the message text.
            if (message.MessageString != null && message.MessageString.GetLength() > 0) // If not null then use the server message.
            {
                giftDialog.SetMessageText(message.MessageString.ToString());
            }
            else // else construct a string.
            {
                // Each present reward adds a line. For example, credits 50 and xp 10 give "\n 50 "
                // plus the credits label, then "\n 10 " plus the xp label. The result follows the
                // IDS_AWARD_FROM_SERVER text and a space.
                XString newsfeedString = new XString();

                if (message.credits > 0)
                {
                    newsfeedString += XString.Format("\n {0} {1}", message.credits, ResString("IDS_AWARD_CREDITS"));
                }

                if (message.money > 0)
                {
                    newsfeedString += XString.Format("\n {0} {1}", message.money, ResString("IDS_AWARD_MONEY"));
                }

                if (message.xp > 0)
                {
                    newsfeedString += XString.Format("\n {0} {1}", message.xp, ResString("IDS_AWARD_XP"));
                }

                if (message.item_id >= 0)
                {
                    // The item line is added only when the gift manager knows the id; otherwise
                    // the item is left out of the text.
                    SGift gift = App.SocialGiftManager().GetGift(message.item_id);
                    if (gift != null)
                    {
                        CItemManager manager = gift.manager;
                        Int32 itemId = gift.itemId;
                        CItem item = manager.getItemById(itemId);
                        newsfeedString += XString.Format("\n {0}", item.getName());
                    }
                }

                giftDialog.SetMessageText(string.Format("{0} {1}",ResString("IDS_AWARD_FROM_SERVER"),newsfeedString.ToChar()));
            }

            giftDialog.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
            // Shown as a modal on the game layer, not as a feed row, so m_row is unchanged.
            App.GameLayer().AddModal(giftDialog);
        }
    }

    public void FriendInvite(SFriendJoinedGameMessage message)
    {
        XString msg = XString.Format(ResString("IDS_YOU_INVITED_FRIEND"), message.friend_name.ToString());
        TextWindow friendWindow = new TextWindow(msg, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        friendWindow.SetAlign(36);

        m_win.AddToFront(friendWindow, m_col, m_row++);

        Window separateLineWindow = new SeparateLineRed();
        separateLineWindow.SetDesiredHeight((int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(separateLineWindow, m_col, m_row++);
    }

    public void FriendInstall(SFriendJoinedGameMessage message)
    {
        XString msg = XString.Format(ResString("IDS_FRIEND_JOINED_GAME_NEWSFEED"), message.friend_name.ToString());
        TextWindow friendWindow = new TextWindow(msg, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        friendWindow.SetAlign(33);
        friendWindow.SetOutsetSpacing(0, 0, 0, (int)new SScreenAdaptingConstant(5, 10, -1));

        m_win.AddToFront(friendWindow, m_col, m_row++);

        Window separateLineWindow = new SeparateLineRed();
        separateLineWindow.SetDesiredHeight((int)new SScreenAdaptingConstant(5, 10, -1));
        separateLineWindow.SetOutsetSpacing(0, 0, 0, (int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(separateLineWindow, m_col, m_row++);
    }

    /// <summary>
    /// Target, guild invite and challenge invite entries draw debug borders and take one row each,
    /// separated only by bottom outset spacing.
    /// </summary>
    public void Targetted(STargettedMessage message)
    {
        CTargettenewsWindow tn = new CTargettenewsWindow(message);
        tn.setDebugBorders(true);
        tn.SetAlign(36);
        tn.SetOutsetSpacing(0, 0, 0, (int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(tn, m_col, m_row++);
    }

    public void ShowGuildInvite(STargettedMessage message)
    {
        CGuildInviteNewsWindow win = new CGuildInviteNewsWindow(message);
        win.setDebugBorders(true);
        win.SetAlign(36);
        win.SetOutsetSpacing(0, 0, 0, (int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(win, m_col, m_row++);
    }

    public void ShowGuildInviteResponse(SMessage message, bool accepted)
    {
        XString friendName = new XString();
        CNGSRemoteUser remote = null;
        // Looks up the sender in the local user's friend list; a sender not found there leaves the
        // name empty in the message.
        CNGSRemoteUserList rlist = CNGS.GetInstance().GetLocalUser().getFriendList();
        remote = rlist.findRemoteUserByID(message.senderId);
        if (remote != null)
        {
            friendName = remote.GetNickName().ToString();
        }

        XString msg = new XString();
        if (accepted)
        {
            msg = XString.Format(ResString("IDS_INVITATION_ACCEPTED"), friendName.ToChar());
        }
        else
        {
            msg = XString.Format(ResString("IDS_INVITATION_DECLINED"), friendName.ToChar());
        }

        TextWindow responseWin = new TextWindow(msg, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        responseWin.SetAlign(36);

        m_win.AddToFront(responseWin, m_col, m_row++);

        Window separateLineWindow = new SeparateLineRed();
        separateLineWindow.SetDesiredHeight((int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(separateLineWindow, m_col, m_row++);

        // A decline also cancels the pending friend invitation for that sender on the player
        // object.
        if (!accepted)
        {
            DRADARIA_Player player = DRADARIA_Player.GetInstance();
            player.CancelFriendInvitation(message.senderId);
        }

    }

    public void MissionInvite(SMissionInviteMessage message)
    {
        CMissionInviteNewsWindow win = new CMissionInviteNewsWindow(message);

        m_win.AddToFront(win, m_col, m_row++);

        Window separateLineWindow = new SeparateLineRed();
        separateLineWindow.SetDesiredHeight((int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(separateLineWindow, m_col, m_row++);

    }

    public void ShowChallengeInvite(SMissionInviteMessage message)
    {
        // Invites for inactive challenges, or from senders outside the friend list, are dropped
        // without adding anything.
        if (!App.ChallengeManager().IsChallengeActive(message.missionId))
        {
            return;
        }

        // Show an invite only if the sender is in our friend list
        CNGSRemoteUserList rlist = CNGS.GetInstance().GetLocalUser().getFriendList();
        if (rlist.findRemoteUserByID(message.senderId) == null)
        {
            return;
        }

        CChallengeInviteNewsWindow win = new CChallengeInviteNewsWindow(message);
        win.setDebugBorders(true);
        win.SetAlign(36);
        win.SetOutsetSpacing(0, 0, 0, (int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(win, m_col, m_row++);
    }

    public void ShowChallengeInviteResponse(SMissionInviteMessage message, bool accepted)
    {
        // Responses to inactive challenges are ignored. Otherwise the sender is recorded on the
        // challenge as invited, whether the answer was accept or decline, before the text is
        // built.
        if (!App.ChallengeManager().IsChallengeActive(message.missionId))
        {
            return;
        }


        App.ChallengeManager().GetChallengeById(message.missionId).FriendInvited(message.senderId);
        int missionId = message.missionId;

        // Send NewsFeed
        XString friendName = new XString();
        {
            CNGSRemoteUser remote = null;
            CNGSRemoteUserList rlist = CNGS.GetInstance().GetLocalUser().getFriendList();
            remote = rlist.findRemoteUserByID(message.senderId);
            if (remote != null)
            {
                friendName = remote.GetNickName().ToString();
            }
        }

        XString msg = new XString();
        {
            CChallenge challenge = App.ChallengeManager().GetChallengeById(missionId);
            XString challengeName = new XString("");
            // A missing challenge leaves the challenge name empty in the formatted text.
            if (challenge != null)
            {
                challengeName = challenge.GetName();
            }

            if (accepted)
            {
                msg = XString.Format(ResString("IDS_CHALLENGE_INVITE_ACCEPTED"), friendName.ToChar(), challengeName.ToChar());
            }
            else
            {
                msg = XString.Format(ResString("IDS_CHALLENGE_INVITE_DECLINED"), friendName.ToChar(), challengeName.ToChar());
            }
        }

        TextWindow responseWin = new TextWindow(msg, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        // The response text is given a desired width rather than an alignment, as the empty-news
        // text is too.
        responseWin.SetDesiredWidth((int)new SScreenAdaptingConstant(350, 800, -1));

        m_win.AddToFront(responseWin, m_col, m_row++);

        Window separateLineWindow = new SeparateLineRed();
        separateLineWindow.SetDesiredHeight((int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(separateLineWindow, m_col, m_row++);
    }

    /// <summary>
    /// Adds a placeholder row and separator like any other entry; it removes nothing already in the
    /// feed.
    /// </summary>
    public void ShowEmptyNews()
    {
        TextWindow textWin = new TextWindow(ResString("IDS_NEWSFEED_NO_NEWS"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        textWin.SetDesiredWidth((int)new SScreenAdaptingConstant(350, 800, -1));
        textWin.SetAlign(36);
        m_win.AddToFront(textWin, m_col, m_row++);

        Window separateLineWindow = new SeparateLineRed();
        separateLineWindow.SetDesiredHeight((int)new SScreenAdaptingConstant(5, 10, -1));
        m_win.AddToFront(separateLineWindow, m_col, m_row++);
    }
};
