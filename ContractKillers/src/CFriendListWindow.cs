/*
 * Shows friends as a vertically scrolling list. Each AddFriend call appends a friend window and a
 * red separator at the next free rows of the inner list. The constructor must run first, because
 * it creates that list through CreateFriendsWindow. RefreshFriend pushes updated data to the
 * buttons in m_friendButtons, and it falls back to the default avatar surface when none has
 * loaded. Helpers build image buttons with a caption below them, as well as friend buttons from
 * SFriendInfo. A Back command is turned into the load-next-friends event.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography;


using com.zenmetor.shared;

/// <summary>
/// Data for one friend entry. A null avatarImage falls back to the default avatar when a button is
/// built.
/// </summary>
public class SFriendInfo
{
    public XString name = new XString();
    public ICRenderSurface avatarImage;
    public int id;
    public int level;
    public int contractsFinished;
    public bool hasFacebookAccount;
    public bool hasGamecenterAccount;
    public int gserveIndex;
    public byte isPopulated;
};

public class CFriendListWindow : Window
{
    /// <summary>
    /// Values for the three screen size classes taken by SScreenAdaptingConstant.
    /// </summary>
    public static SScreenAdaptingConstant ARRANGED_WINDOW_HEIGHT = new SScreenAdaptingConstant(220, 440, 550);
    public const int FRIEND_BUTTON_COUNT = 5;
    /// <summary>
    /// Copied from GlobalEventIds so that callers can refer to them through this class.
    /// </summary>
    public static uint EventId_LoadNextFriends = GlobalEventIds.EventId_LoadNextFriends;
    public static uint EventId_FriendsGuildButtonPressed = GlobalEventIds.EventId_FriendsGuildButtonPressed;

    /// <summary>
    /// Next free grid row in m_pFriendList. It starts at 0 and grows by two per friend.
    /// </summary>
    private int m_row;

    /// <summary>
    /// Created in CreateFriendsWindow. AddFriend places rows into it.
    /// </summary>
    private Window m_pFriendList;
    private CScrollWindow m_scrollWindow;
    private CAutoArrangedWindow m_lastPage;
    private List<CFriendBountyItemButton> m_friendButtons = new List<CFriendBountyItemButton>();

    /// <summary>
    /// Each friend button takes one fifth of this window's width, for example 800 / 5 = 160.
    /// </summary>
    int FRIEND_BUTTON_WIDTH()
    {
        return Width() / FRIEND_BUTTON_COUNT;
    }


    /// <summary>
    /// Uses the default avatar surface when the friend has none yet.
    /// </summary>
    private CFriendBountyItemButton CreateFriendIcon(ref SFriendInfo friendInfo)
    {
        ICRenderSurface avatarSurface = friendInfo.avatarImage;
        if (avatarSurface == null)
        {
            // Asks the surface manager for the default avatar resource in place of the missing
            // image.
            avatarSurface = App.SurfaceManager().CreateSurface("IDB_AVATAR_01", true);
        }

        CFriendBountyItemButton item = new CFriendBountyItemButton(
                                            friendInfo.id,
                                            avatarSurface,
                                            friendInfo.name,
                                            friendInfo.level,
                                            friendInfo.contractsFinished);
        return item;
    }

    private Window CreateInviteButton()
    {
        // The image button sits in cell (0,0) and its caption holder sits in cell (0,1) below it.
        Window buttonHolder = new Window(false);
        CImageButton button = new CImageButton();
        button.AddImage("IDB_INVITE_FRIEND", 0, 0);
        button.setCommand(Commands.ShowInviteFriends, null, null, null);
        buttonHolder.AddToFront(button, 0, 0);

        Window holder = new Window(false);
        buttonHolder.AddToFront(holder, 0, 1);
        TextWindow textWindow = new TextWindow(ResString("IDS_FRIENDS_INVITE_BUTTON"),
            CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN));
        // The caption is sized to its text in both directions and pinned top-centre within its
        // holder.
        textWindow.SetHeightByContent();
        textWindow.SetWidthByContent();
        textWindow.SetAlign(Window.EAlign.TOP | Window.EAlign.CENTER_HORIZ);
        holder.AddToFront(textWindow);

        return buttonHolder;
    }

    /// <summary>
    /// Same layout as the invite button, but the image, caption and command are passed in. The
    /// caption width is not set by content.
    /// </summary>
    private Window CreateMissionButton(string imgId, XString text, uint command)
    {
        Window buttonHolder = new Window(false);
        CImageButton button = new CImageButton();
        button.AddImage(imgId, 0, 0);
        button.setCommand(command, null, null, null);
        buttonHolder.AddToFront(button, 0, 0);

        Window holder = new Window(false);
        buttonHolder.AddToFront(holder, 0, 1);
        TextWindow textWindow = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN));
        textWindow.SetHeightByContent();
        textWindow.SetAlign(Window.EAlign.TOP | Window.EAlign.CENTER_HORIZ);
        holder.AddToFront(textWindow);

        return buttonHolder;
    }

    private Window CreateFriendsWindow()
    {
        Window friendsList = new Window(false);
        friendsList.SetLayoutType(ELayoutType.LT_SIMPLE);

        // Height follows content, so the list grows as friends are added and the scroller handles
        // any overflow.
        m_pFriendList = new Window(false);
        m_pFriendList.SetPercentWidth(100);
        m_pFriendList.SetHeightByContent();
        m_pFriendList.SetLayoutType(Window.ELayoutType.LT_SIMPLE);

        ScrollingContainer scroller = new ScrollingContainer();
        scroller.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        scroller.SetPercentHeight(100);
        scroller.SetPercentWidth(100);
        scroller.AddToFront(m_pFriendList);
        // The scroller goes in cell (0,0) and the scrollbar in cell (1,0) beside it.
        friendsList.AddToFront(scroller, 0, 0);

        // The scrollbar is bound to this scroller, so it tracks the scroll position of
        // m_pFriendList.
        VertScrollerSimpleRed scrollbar = new VertScrollerSimpleRed(scroller);
        scrollbar.SetOutsetSpacing(3, 5, 3, 4);
        friendsList.AddToFront(scrollbar, 1, 0);

        return friendsList;
    }

    public CFriendListWindow()
        : base(false)
    {
        Window mainHolder = new Window(false);

        Window friendsList = CreateFriendsWindow();
        mainHolder.AddToFront(friendsList);

        AddToFront(mainHolder, 0, 0);
        mainHolder.SetPercentWidth(100);
    }

    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            case CommandTypes.Back:
                // Back asks the app to load the next friends instead of closing this window.
                WindowApp.HandleTunnelCommand(EventId_LoadNextFriends);
                break;
        }
    }

    /// <summary>
    /// Each friend takes two rows, the entry and then a red separator, so m_row advances by 2 per
    /// call.
    /// </summary>
    public void AddFriend(int id)
    {
        Window aWindow = new CFriendWindow(id);
        // Post-increment: the first friend lands in row 0 with its separator in row 1, and the
        // second friend in row 2.
        m_pFriendList.AddToFront(aWindow, 0, m_row++);
        aWindow.SetHeightByContent();

        SeparateLineRed separator = new SeparateLineRed();
        // The separator height depends on the screen size class.
        separator.SetDesiredHeight((int)new SScreenAdaptingConstant(10, 20, -1));

        m_pFriendList.AddToFront(separator, 0, m_row++);
    }

    public void AddFriend(ref SFriendInfo friendInfo)
    {
        // Only the id is taken from friendInfo. CFriendWindow is built from that id alone.
        Window aWindow = new CFriendWindow(friendInfo.id);
        m_pFriendList.AddToFront(aWindow, 0, m_row++);
        aWindow.SetHeightByContent();

        SeparateLineRed separator = new SeparateLineRed();
        separator.SetDesiredHeight((int)new SScreenAdaptingConstant(10, 20, -1));

        m_pFriendList.AddToFront(separator, 0, m_row++);
    }

    /// <summary>
    /// Updates every button with a matching id. The avatar falls back to the default when it has
    /// not loaded yet.
    /// </summary>
    public void RefreshFriend(ref SFriendInfo friendInfo)
    {
        // The loop does not stop at the first match, so duplicate ids are all refreshed.
        for (int i = 0; i < m_friendButtons.Count; i++)
        {
            CFriendBountyItemButton button = m_friendButtons[i];
            if (button.GetId() == friendInfo.id)
            {
                ICRenderSurface avatarSurface = friendInfo.avatarImage;
                if (avatarSurface == null)
                {
                    avatarSurface = App.SurfaceManager().CreateSurface("IDB_AVATAR_01", true);
                }
                button.Refresh(friendInfo.id, avatarSurface, friendInfo.name, friendInfo.level, friendInfo.contractsFinished);
            }
        }
    }
}
