/*
 * Lays out the guild screen: a left column with two mission buttons, and a right panel with a
 * Recruit button over a scrolling list of friends already invited to the guild. Recruit opens an
 * invite window listing friends not yet invited. That window's accept command comes back to
 * OnCommand, which marks each selected friend as invited, sends each one a message and logs how
 * many invites went out. A hire command closes the invite window and opens a hire-friend window;
 * when that window closes, the invite list is rebuilt. The friends-gated mission button forwards a
 * tunnel command.
 */
using System;

using com.zenmetor.shared;


/** CGuildWindow
      *  A window that shows up when we click on the Guild Menu
    */
public partial class CGuildWindow : Window 
{
    private CIncentivizedWindow m_pInviteWnd;
    private Window m_pMemberContainer;

    /// <summary>
    /// Returns a two-row holder: the image button sending the given command in row 0, and its
    /// caption beneath it in row 1.
    /// </summary>
    private Window CreateMissionButton(string imgId, XString text, uint command)
    {
        Window ret = new Window(false);

        CImageButton btn = new CImageButton();
        btn.AddImage(imgId,0,0);
        btn.setCommand(command,null,null,null);

        ret.AddToFront(btn,0,0);
        
        Window bottom = new Window(false);
        ret.AddToFront(bottom,0,1);

        TextWindow tw = new TextWindow(text,CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN));
        tw.SetHeightByContent(0,0);
        tw.SetAlign(12);
        bottom.AddToFront(tw);

        return ret;
    }

    private Window CreateRightPanelContent()
    {
        Window ret = new Window(false);

        // The Recruit button sends EventId_RecruitPressed, which OnCommand turns into the invite
        // window.
        StretchImageButton btn = new StretchImageButton((XString)"RECRUIT", "IDB_HUD_TRANSPARENT_BLACK_LEFT", "IDB_HUD_TRANSPARENT_BLACK_TILE", "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
        btn.ForceSetWidth((int)new SScreenAdaptingConstant(300, 600, -1));
        btn.SetLayoutType(ELayoutType.LT_ALIGN);
        btn.SetAlign(36);
        btn.setCommand(GlobalEventIds.EventId_RecruitPressed, null, null, null);
        
        Window btnweird = new Window(false);
        btnweird.AddToFront(btn);
        

        ret.AddToFront(btnweird,0,0);
        // The button holder takes 20 percent of the panel's height, and the member list fills row
        // 1 below it.
        btnweird.SetPercentHeight(20, 0, 0);
        
        ScrollingContainer memberContainer = new ScrollingContainer();
        memberContainer.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        memberContainer.SetPercentHeight(100, 0, 0);
        memberContainer.SetPercentWidth(100, 0, 0);
        
        Window memberList = UpdateMemberList();
        memberList.SetLayoutType(ELayoutType.LT_SIMPLE);
        memberList.SetPercentWidth(100, 0, 0);
        
        
        memberContainer.AddToFront(memberList);
        
        Window weird = new Window(false);
        weird.SetPercentWidth(100, 0, 0);
        weird.AddToFront(memberContainer, 0, 0);
        
        // The scroller is bound to memberContainer and sits beside it, in column 1 of the same
        // row.
        VertScrollerSimpleRed vscroller = new VertScrollerSimpleRed(memberContainer);
        vscroller.SetOutsetSpacing(3, 5, 3, 4);
        weird.AddToFront(vscroller, 1, 0);
        
        ret.AddToFront(weird, 0, 1);
        
        return ret;
    }
    
    /// <summary>
    /// One row per friend already asked into the guild; the player keeps no other guild roster.
    /// </summary>
    private Window UpdateMemberList()
    {
        Window list = new Window(false);
        CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
        // row advances only for invited friends, so rows stay contiguous. For example, friends A
        // (invited), B (not invited) and C (invited) put A at row 0 and C at row 1.
        int row = 0;
        for (int i = 0; i < friends.size(); i++)
        {
            CNGSRemoteUser cur = friends.getElementAt(i);
            if (DRADARIA_Player.GetInstance().IsFriendInvitedToGuild(cur.GetClientID()))
            {
                list.AddToFront(new PXNA.CGuildMemberWindow(cur.GetClientID()), 0, row++);
            }
        }
        return list;
    }

    /// <summary>
    /// Lists the friends not yet invited; its accept button sends the invite command handled in
    /// OnCommand. With no such friend nothing opens.
    /// </summary>
    private void ShowHireFriendWindow()
    {
        // The field is reset first so that a window from an earlier call is not reused, and the
        // null test after the loop reflects only this call's friends.
        m_pInviteWnd = null;
        CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
        for (int i = 0; i < friends.size(); i++)
        {
            CNGSRemoteUser cur = friends.getElementAt(i);
            if (!DRADARIA_Player.GetInstance().IsFriendInvitedToGuild(cur.GetClientID()))
            {
                if (m_pInviteWnd == null)
                {
                    m_pInviteWnd = new CIncentivizedWindow(new XString("INVITE"));
                    // Making this window the receiver routes the invite window's command back to
                    // OnCommand, which casts e.m_params[0] to that window.
                    m_pInviteWnd.SetEventReciever(this);
                }
                m_pInviteWnd.AddFriend(cur.GetNickName().ToString(), cur.GetClientID());
            }
        }
        if (m_pInviteWnd != null)
        {
            // The command is set once, after all friends have been added; it reaches
            // HandleInviteToGuild through OnCommand.
            m_pInviteWnd.SetCommand(GlobalEventIds.EventId_InviteToGuildPressed);
            m_pInviteWnd.ShowSelectAllButton();
            App.GameLayer().AddModal(m_pInviteWnd);
        }
    }

    /// <summary>
    /// The city map starts the friend-gated mission on this command.
    /// </summary>
    private void HandleFriendGatedMission()
    {
        WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_StartFriendGatedMission, null, null, null);
    }

    private void HandleRecruitPressed()
    {
        ShowHireFriendWindow();
    }
    
    private void HandleHirePressed()
    {
        // The invite window may not exist if Recruit was never pressed or found no uninvited
        // friend.
        if (m_pInviteWnd != null)
        {
            m_pInviteWnd.Close();
        }
        
        CHireFriendWindow hireFriendWindow = new CHireFriendWindow();
        App.GameLayer().AddModal(hireFriendWindow);
    }
    
    private void HandleHireWindowClosed()
    {   
        UpdateMemberList();
        // Reopening the invite list after the hire window closes rebuilds it from the friend list,
        // so friends invited in the meantime drop out of it.
        ShowHireFriendWindow();
    }
    
    private void HandleInviteToGuild(ref CVector<int> checkedIds)
    {
        // m_pInviteWnd has to be set here; it is, because this runs from the command that window
        // sends.
        m_pInviteWnd.Close();

        CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
        uint inviteCount = 0;
        
        for(int i = 0; i < friends.size(); i++)
        {
            CNGSRemoteUser cur = friends.getElementAt(i);
                        
            // Selected ids are matched against the current friend list, so an id no longer among
            // the friends is ignored.
            if(checkedIds.Contains(cur.GetClientID()))
            {
                DRADARIA_Player.GetInstance().FriendsInvitedToGuild(cur.GetClientID());
                
                // Set the invite message
                XString invitemsg = XString.Format("gi:%d", ICStdUtil.GetTimeSeconds().ToString());									   
                // The message text is a short prefix followed by the current time in seconds.
                CObjectMapString objMsg = new CObjectMapString(invitemsg.ToChar()); // friend invite guild
                cur.SendMessage(objMsg, 604800u, 1005L, false, null);
                ++inviteCount;
            }
        }
        
        
        // Analytics is logged only when at least one invite went out, passing the sent count and
        // the total number of friends.
        if(inviteCount != 0)
        { 
            CGameAnalytics.logAssassinsInviteSent(inviteCount, (uint) friends.size());
        }
    }
    
    
    public CGuildWindow() : base(false)
    {
        m_pInviteWnd = null;
        m_pMemberContainer = null;
        m_pMemberContainer = new Window(false);
        
        // The left panel takes leftWidth percent and the right panel the remaining 100 -
        // leftWidth, giving 30 and 70 percent.
        int leftWidth = 30;
        
        // ------------------------
        // LEFT Panel
        // ------------------------
        Window left = new Window(false);
        this.AddToFront(left, 0, 0);
        left.SetPercentWidth(leftWidth, 0, 0);
        
        Window btnId = CreateMissionButton("IDB_FRIENDS_GATED_MISSIONS", (XString)"FRIENDS GATED\n MISSION", GlobalEventIds.EventId_FriendGatedMission);
		left.AddToFront(btnId, 0, 0);

        Window btnmId = CreateMissionButton("IDB_COOP_MISSION", (XString)"CO-OP\n Mission", 0u);
		left.AddToFront(btnmId, 0, 1);
        
        // ------------------------
        // RIGHT Panel
        // ------------------------
        Window right = new Window(false);
        this.AddToFront(right, 1, 0);
        right.SetPercentWidth(100-leftWidth, 0, 0);
        
        Window innerRight = CreateRightPanelContent();
		right.AddToFront(innerRight);
    }
    
    public override void OnCommand(ref Event e) 
    {
        switch (e.m_cmd)
        {
            case 4u:
                UpdateMemberList();
                break;

            case GlobalEventIds.EventId_HirePressed:
                HandleHirePressed();
                break;

            case GlobalEventIds.EventId_RecruitPressed:
                HandleRecruitPressed();
                break;

            case GlobalEventIds.EventId_HireFriendWindowClosed:
                HandleHireWindowClosed();
                break;

            case GlobalEventIds.EventId_InviteToGuildPressed:
                // The invite window sends itself as the first parameter, and its selected ids
                // decide who is invited.
                CIncentivizedWindow window = (CIncentivizedWindow)e.m_params[0];
                CVector<int> selectedIds = window.GetSelectedIds();
                HandleInviteToGuild(ref selectedIds);
                break;

            case GlobalEventIds.EventId_FriendGatedMission:
                HandleFriendGatedMission();
                break;
        }
    }
}
