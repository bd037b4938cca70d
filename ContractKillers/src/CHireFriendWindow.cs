/*
 * Builds a dialog that previews one generated virtual friend (avatar, name, level and a credit
 * price) with a hire button and a back button. The constructor asks the virtual friend manager for
 * a candidate, creates the buttons and then builds the content panel from that candidate. Button
 * presses come back through OnCommand. Hiring checks the player's credits, adds the previewed
 * friend, generates the next candidate and rebuilds the panel, so the dialog stays open for
 * further hires. Cancel tunnels a closed notification and closes the window.
 */
using System;
using com.zenmetor.shared;

public class CHireFriendWindow : CTextDialog
{
    public const int HIRE_LEVEL_GAP = 5;
    /// <summary>
    /// Price of one hire in credits, set once in the constructor; CreateCostInfoWindow shows it and
    /// HandleHirePressed compares it with the player's credits.
    /// </summary>
    private int m_cost;
    /// <summary>
    /// Kept so CreateUI can close the previous panel before it builds a new one.
    /// </summary>
    private Window m_pContent;
    /// <summary>
    /// Candidate currently on display; the constructor replaces the initializer object with a
    /// generated one, and each successful hire replaces it again.
    /// </summary>
    private SVirtualFriendInfo m_FriendInfo = new SVirtualFriendInfo();

    public CHireFriendWindow()
    {
        m_pContent = null;
        m_cost = 4;

        // The candidate must exist before CreateUI runs, because CreateUI reads its avatar, name
        // and level.
        m_FriendInfo = App.VirtualFriendManager().GenerateVirtualFriend();

        CreateButtons(Window.ResString("IDS_FRIENDS_HIRE_FRIEND").ToUpper(), Window.ResString("IDS_MENU_BACK"));
        CreateUI(ref m_FriendInfo);
        SetTitleText("IDS_FRIENDS_HIRE_FRIEND");
    }

    /// <summary>
    /// Text column for the candidate: the name in white, the level in red, then the cost block,
    /// added at positions (0,0), (0,1) and (0,2).
    /// </summary>
    private Window CreateTexts(ref SVirtualFriendInfo hireInfo)
    {
        Window texts = new Window(false);
        texts.SetHeightByContent(0,0);

        TextWindow name = new TextWindow(hireInfo.name, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        texts.AddToFront(name, 0,0);

        TextWindow level = new TextWindow(string.Format(Window.ResString("IDS_DIALOG_LEVEL") + " {0}", hireInfo.level), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_RED));
        texts.AddToFront(level, 0,1);

        Window costInfo = CreateCostInfoWindow();
        texts.AddToFront(costInfo, 0,2);

        return texts;
    }

    /// <summary>
    /// Label at (0,0), aligned bottom and centre, and the credit icon with the price at (1,0),
    /// aligned top and centre.
    /// </summary>
    private Window CreateCostInfoWindow()
    {
        Window costInfo = new Window(false);

        Window label = new Window(false);
        TextWindow tw = new TextWindow(Window.ResString("IDS_DIALOG_IT_WILL_COST"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        label.AddToFront(tw);
        label.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        label.SetAlign(Window.EAlign.ALIGN_BOTTOM | Window.EAlign.ALIGN_H_CENTER);
        costInfo.AddToFront(label, 0, 0);

        Window pair = new Window(false);

        // The price becomes text by string concatenation, so a cost of 4 shows as "4" next to the
        // credits icon.
        LabelWithIcon lwi = new LabelWithIcon("IDB_HUD_ICON_CREDITS", new XString("" + m_cost), false, null, 0);
        lwi.SetWidthByContent(0,0);
        lwi.SetHeightByContent(0,0);
        lwi.setDebugBorders(true);
        pair.AddToFront(lwi);

        pair.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pair.SetAlign(Window.EAlign.ALIGN_TOP | Window.EAlign.ALIGN_H_CENTER);
        costInfo.AddToFront(pair, 1, 0);

        return costInfo;
    }

    public override void OnCommand(ref Event e)
    {
        uint i = e.m_cmd;
        // Hire goes to HandleHirePressed and the event is not cleared; any other command id is
        // left untouched.
        if (i != GlobalEventIds.EventId_HirePressed)
        {
            // Cancel and one further command id take the same closing path.
            if (i == 2535475076u || i == GlobalEventIds.EventId_CancelPressed)
            {
                // The closed notification is tunnelled before Close() runs.
                WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_HireFriendWindowClosed, null, null, null);
                Close();
                e.Clear();
                return;
            }
        }
        else
        {
            HandleHirePressed();
            return;
        }
    }

    private void CreateButtons(XString acceptButtonName, XString cancelButtonName)
    {
        // Hire button
        CImageButton hireButton = new CImageButton();
        hireButton.AddImage("IDB_DIALOG_BUY_BUTTON", 0, 0);
        hireButton.SetText(acceptButtonName, 20, null, 0, 0);
        hireButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        hireButton.SetAlign(Window.EAlign.ALIGN_TOP | Window.EAlign.ALIGN_RIGHT);
        // Hire sits top-right and back sits bottom-right; each outset value is a pair of a smaller
        // and a larger figure passed through SScreenAdaptingConstant.
        hireButton.SetOutsetSpacing(0, 0, (int)new SScreenAdaptingConstant(25, 50, -1), (int)new SScreenAdaptingConstant(175, 350, -1));
        hireButton.setCommand(GlobalEventIds.EventId_HirePressed, null, null, null);
        AddToFront(hireButton);

        // Cancel button
        CImageButton ignoreButton = new CImageButton();
        ignoreButton.AddImage("IDB_DIALOG_IGNORE_BUTTON", 0, 0);
        ignoreButton.SetText(cancelButtonName, 20, null, 0, 0);
        ignoreButton.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        ignoreButton.SetAlign(Window.EAlign.ALIGN_BOTTOM | Window.EAlign.ALIGN_RIGHT);
        ignoreButton.SetOutsetSpacing(0, (int)new SScreenAdaptingConstant(125, 250, -1), (int)new SScreenAdaptingConstant(25, 50, -1), 0);
        ignoreButton.setCommand(GlobalEventIds.EventId_CancelPressed, null, null, null);
        AddToFront(ignoreButton);
    }

    private void CreateUI(ref SVirtualFriendInfo hireInfo)
    {
        // On the first call the field is still null; after a hire the old panel is closed before
        // its replacement is added.
        if (m_pContent != null)
        {
            m_pContent.Close();
        }

        m_pContent = new Window(false);
        m_pContent.setDebugBorders(true);

        // The panel takes 50% of the height and 65% of the width, centred, with the avatar at
        // (0,0) on the left and the text column at (1,0).
        m_pContent.SetPercentHeight(50, 0, 0);
        m_pContent.SetPercentWidth(65, 0, 0);

        m_pContent.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_pContent.SetAlign(Window.EAlign.ALIGN_V_CENTER | Window.EAlign.ALIGN_H_CENTER);

        AddToFront(m_pContent);

        ImageWindow iw = new ImageWindow();
        iw.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        iw.SetImageById(hireInfo.avatarId.ToChar());
        iw.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        iw.SetAlign(Window.EAlign.ALIGN_LEFT | Window.EAlign.ALIGN_V_CENTER);
        m_pContent.AddToFront(iw, 0, 0);

        Window bottomAlign = new Window(false);
        Window texts = CreateTexts(ref hireInfo);
        texts.SetOutsetSpacing(0,0,0,(int) new SScreenAdaptingConstant(25,50,-1));
        texts.SetPercentHeight(50,0,0);
        bottomAlign.AddToFront(texts);

        m_pContent.AddToFront(bottomAlign, 1, 0);
    }

    private void HandleHirePressed()
    {
        // With too few credits the press is ignored and nothing changes on screen.
        if (DRADARIA_Player.GetInstance().GetCredits() >= m_cost)
        {
            // Add the previewed friend, then create the next one to preview
            App.VirtualFriendManager().AddVirtualFriend(ref m_FriendInfo);
            // A fresh candidate replaces the hired one before the UI is rebuilt, so the next press
            // hires a different friend.
            m_FriendInfo = App.VirtualFriendManager().GenerateVirtualFriend();
            
            // Log
            CGameAnalytics.logAssassinHired(1,m_cost);

            // change ui
            CreateUI(ref m_FriendInfo);
        }
    }

}
