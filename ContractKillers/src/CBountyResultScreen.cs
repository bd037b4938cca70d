/*
 * Builds and runs the result panel shown when a contract ends. The constructor loads the frame
 * images, sets the insets, makes the panel transparent when fading is requested and then calls
 * Create. Create picks an avatar or frame image from the hunting info and the last before-hunt
 * info, then adds a heading or defeat line, the statistic rows and a button row. The rows share
 * one counter, m_row: every row that is added is placed at m_row and then advances it, so the
 * order of the calls is the order on screen. Update fades the panel in, OnCommand marks it done
 * when a close or exit command arrives, and CStampAnimWindow plays a sound on its first update.
 */
using System;

/// <summary>
/// Result panel shown after a contract. Rows are added top to bottom through m_row; the avatar sits
/// in column 0 and the statistics move one column right when it is shown.
/// </summary>
public class CBountyResultScreen : InsetPanel
{
    /// <summary>
    /// These are public, writable statics, so changing one affects every result panel created
    /// afterwards; the constructor casts them to int when it sets the insets.
    /// </summary>
    public static SScreenAdaptingConstant SIDE_INSET_SPACING   = new SScreenAdaptingConstant(15, 30);
    public static SScreenAdaptingConstant BOTTOM_INSET_SPACING = new SScreenAdaptingConstant(15, 30);


    // Creation and destruction
    public CBountyResultScreen(bool withEasy = false)
    {
        // m_row must be 0 before Create runs, because Create lays out its rows starting from the
        // current m_row.
        m_row = 0;
        m_bIsDone = false;
        m_withEasy = withEasy;
        m_easyStarted = false;
        m_existTime = 0;

        // Init screen graphics
        imgBorderLeft.Create("SUR_FRAME_PAUSE_LEFT");
        imgBorderRight.Create("SUR_FRAME_PAUSE_RIGHT");
        imgBorderTop.Create("SUR_FRAME_PAUSE_TOP");
        imgBorderBottom.Create("SUR_FRAME_PAUSE_DOWN");

        imgCornerLeftBottom.Create("SUR_FRAME_PAUSE_LEFT_DOWN");
        imgCornerLeftTop.Create("SUR_FRAME_PAUSE_LEFT_TOP");
        imgCornerRightBottom.Create("SUR_FRAME_PAUSE_RIGHT_DOWN");
        imgCornerRightTop.Create("SUR_FRAME_PAUSE_RIGHT_TOP");

        imgFiller.Create("SUR_FRAME_PAUSE_CENTER");

        SetInsetSpacing(0, (int)SIDE_INSET_SPACING, (int)BOTTOM_INSET_SPACING, (int)SIDE_INSET_SPACING);

        // With fading, the panel starts invisible and Update raises its opacity.
        if (withEasy)
            SetOpacity(0.0f);
        // Create runs inside the constructor and sets m_fontID back to 9, so a setFont call made
        // after construction cannot change rows that already exist.
        Create();
    }
    
    public override void Dispose()
    {
        base.Dispose();
    }

    public void setFont(int fontID)
    {
       m_fontID = fontID;
    }
    
    /// <summary>
    /// Rows must be added in display order, because each Add method uses m_row and then advances
    /// it.
    /// </summary>
    public void Create()
    {
        SetAlign(CDesignerEnum.Align.ALIGN_CENTER);

        m_maxWidth = 400;
        m_fontID = 9;
        m_textAlign = CDesignerEnum.Align.ALIGN_CENTER;
        // Width and height follow the content, so the panel grows with each row added below.
        SetWidthByContent();
        SetHeightByContent();

        CFont whiteFont   = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        CFont XLWhiteFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE);

        ImageWindow pAvatarContainer = new ImageWindow();
        pAvatarContainer.SetFillType(ImageWindow.EFillType.FT_SINGLE);

        // showAvatar reserves column 0 and moves the statistics to column 1; avatarExists records
        // that a friend avatar window was built, and it is passed to the stamp window.
        bool showAvatar = false;
        bool avatarExists = false;

        // The fake boss never gets an avatar.
        if (App.HuntingInfo().IsFakeBoss())
        {
            showAvatar = false;
        }
        else if (App.HuntingInfo().IsTargetting() || DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetFBUserId.GetLength() > 0)
        {
            // If this branch is entered with a target id of -1 and an empty social id, pAvatar
            // stays null, no column is reserved and the panel is laid out without an avatar.
            int targetId = DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetUserId;
            CStrWChar targetFriendId = DRADARIA_Player.GetInstance().LastBeforeHuntInfo().targetFBUserId;
            CFriendAvatarWindow pAvatar = null;
            // A target user id takes priority over the social-network id; if neither is valid, no
            // avatar is shown.
            if (targetId > -1)
                pAvatar = new CFriendAvatarWindow(targetId);
            else
            {
                if (targetFriendId.GetLength() > 0)
                   pAvatar = new CFriendAvatarWindow(targetFriendId);
            }
            
            if (pAvatar != null)
            {
                pAvatar.SetLayoutType(Window.ELayoutType.LT_ALIGN);
                pAvatar.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
                pAvatar.SetOutsetSpacing((int)new SScreenAdaptingConstant(-28, -40), 
                                         0,
                                         0,
                                         (int)new SScreenAdaptingConstant(-10, -25));
                pAvatar.setDebugBorders( true );
                pAvatar.SetDefaultImage("IDB_TARGETTING_DEFAULT_AVATAR");
                pAvatarContainer.AddToFront(pAvatar);
                showAvatar = true;
                avatarExists = true;

                // The extra image draws as a frame behind the avatar.
                pAvatarContainer.SetImageById(DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImageId);
                pAvatarContainer.SetOutsetSpacing((int)new SScreenAdaptingConstant(-9,-18), 0, 0, 0);
            }
        }
        else if (DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImageId != null)
        {
            // The notebook image is the only extra image that gets a placeholder avatar.
            if (DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImageId == "IDB_DIALOG_NOTEBOOK")
            {
                // Id -1 is the value the targetting branch rejects as no user, so this avatar
                // depends on the default image that is set below.
                CFriendAvatarWindow pAvatar = new CFriendAvatarWindow(-1);
                pAvatar.SetLayoutType(Window.ELayoutType.LT_ALIGN);
                pAvatar.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
                pAvatar.SetOutsetSpacing((int)new SScreenAdaptingConstant(-28, -40), 
                                         0, 
                                         0, 
                                         (int)new SScreenAdaptingConstant(-10, -25));
                pAvatar.setDebugBorders( true );
                pAvatar.SetDefaultImage("IDB_TARGETTING_DEFAULT_AVATAR");
                pAvatarContainer.AddToFront(pAvatar);
        
                pAvatarContainer.SetImageById(DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImageId);
                pAvatarContainer.SetOutsetSpacing((int)new SScreenAdaptingConstant(-9,-18), 0, 0, 0);
                showAvatar = true;
                avatarExists = true;
            }
            else
            {
                // Other extra images are shown on their own. showAvatar is true but avatarExists
                // stays false, so column 0 is still reserved and the stamp window receives false.
                pAvatarContainer.SetImageById(DRADARIA_Player.GetInstance().LastBeforeHuntInfo().extraImageId);
                showAvatar = true;
            }
        }

        // column is the starting column for the statistics and the button row: 0 without an avatar
        // and 1 with one.
        int column = 0;
        if (showAvatar)
        {
            // Row span m_row - 1 is 0 because no rows exist yet; this is only meaningful when
            // Create starts at m_row 0.
            pAvatarContainer.SetCellPos(0, 1, 1, m_row - 1);
            pAvatarContainer.SetAlign(CDesignerEnum.Align.ALIGN_TOP);
            AddToFront(pAvatarContainer);
            column = 1;
        }

        if (App.HuntingInfo().IsPlayerWin())
        {
            // Shown count is the player's successful bounties plus 1.
            XString lable = XString.Format(Window.ResString("IDS_BOUNTY_CONTRACT_COMPLETE"), 
                                           DRADARIA_Player.GetInstance().GetGameStats().GetSuccessBounties() + 1);
            // The XString overload is used because the text is already formatted. Heading lines
            // start at column 0 and span three columns, so they also cover the avatar column.
            AddTextLine(this, XLWhiteFont, lable);
     
            AddStatisticLine(this, column, whiteFont, "IDS_BOUNTY_REWARDED_MONEY",
                                   App.HuntingInfo().GetRewardedMoney(), "$ ");
            AddStatisticLine(this, column, whiteFont, "IDS_BOUNTY_REWARDED_XP", (int)App.HuntingInfo().GetRewardedXp());
        }
        else
        {
            // Each known result adds exactly one text line. An unknown result asserts and adds no
            // row, so the statistics start one row higher.
            EBountyResult result = App.HuntingInfo().GetBountyResult();
            switch (result)
            {
            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_DEATH:
                AddTextLine(this, whiteFont, "IDS_BOUNTY_DEFEAT_DEATH");
                break;

            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_KILL_BOSS_INSTEAD_TRANQUILLIZE:
                AddTextLine(this, whiteFont, "IDS_BOUNTY_DEFEAT_TRANQUILLIZE");
                break;

            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_BOSS_RUN_AWAY:
                AddTextLine(this, whiteFont, "IDS_BOUNTY_DEFEAT_ESCAPE");
                break;

            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_CIVILIAN_KILLING:
                AddTextLine(this, whiteFont, "IDS_BOUNTY_DEFEAT_KILLING_CIVILIAN");
                break;

            case EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_OUT_OF_AMMO:
                AddTextLine(this, whiteFont, "IDS_BOUNTY_DEFEAT_OUT_OF_AMMO");
                break;

            default:
               GlobalFunctions.ASSERT(false, "Unknown result");
               break;
            }
        }

        // These three lines show for a win and for a loss.
        AddStatisticLine(this, column, whiteFont, "IDS_BOUNTY_XP", (int)App.HuntingInfo().GetXpGained());
        AddStatisticLine(this, column, whiteFont, "IDS_BOUNTY_KILLED", App.HuntingInfo().GetEnemyKilledCount());
        AddStatisticLine(this, column, whiteFont, "IDS_BOUNTY_TRANQUILLIZED", App.HuntingInfo().GetEnemyTranquillizedCount());

        // The button row goes last because it takes the m_row value left after all the statistic
        // rows.
        AddButton(this, column);

        // The stamp window only plays the completion sound once.
        if (showAvatar) 
           AddToFront( new CStampAnimWindow( avatarExists ) );
    }

    public bool IsDone() 
    { 
        // This stays false until OnCommand handles a close or exit command, and nothing here sets
        // it back to false.
        return m_bIsDone; 
    }

    // Values and controls draw
    
    public void AddTextLine(Window pContainer, CFont pFont, string id)
    {
        // A failed check returns before m_row advances, so a row that is skipped leaves no gap in
        // the grid.
        if (!GlobalFunctions.CHECK(pContainer != null, "Pointer to window must be valid"))
            return;

        if (!GlobalFunctions.CHECK(pFont != null, "Pointer to CFont must be valid"))
            return;

        if (!GlobalFunctions.CHECK(id != null, "String aren't exists"))
            return;

        // The string is looked up once and handed to the XString overload, which advances m_row.
        // This overload therefore does not advance it itself.
        AddTextLine(pContainer, pFont, new XString(Window.ResString(id)));
    }

    public void AddTextLine(Window pContainer, CFont pFont, XString str)
    {
        if (!GlobalFunctions.CHECK(pContainer != null, "Pointer to window must be valid"))
            return;

        if (!GlobalFunctions.CHECK(pFont != null, "Pointer to CFont must be valid"))
            return;

        // The text is upper-cased and spans 3 columns of its row.
        TextWindow textWindow = new TextWindow(str.Upper(), pFont);
        textWindow.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
        textWindow.SetCellPos(0,  m_row,  3,  1);
        pContainer.AddToFront(textWindow);
        ++m_row;
    }

    public void AddStatisticLine(Window pContainer, int startingColumn, CFont pFont, string id, int value, string extraStr="")
    {
        if (!GlobalFunctions.CHECK(pContainer != null, "Pointer to window must be valid"))
            return;

        if (!GlobalFunctions.CHECK(pFont != null, "Pointer to CFont must be valid"))
            return;

        if (!GlobalFunctions.CHECK(id != null, "String aren't exists"))
            return;

        // buffer holds the resource caption first and is then reused for the value text.
        XString buffer = Window.ResString(id);
        TextWindow nameItem  = new TextWindow(buffer, pFont);
        // Prefix and value are joined, e.g. "$ " and 150 give "$ 150".
        buffer = extraStr+value;
        TextWindow valueItem = new TextWindow(buffer, pFont);

        nameItem.SetAlign(CDesignerEnum.Align.ALIGN_LEFT);
        valueItem.SetAlign(CDesignerEnum.Align.ALIGN_RIGHT);

        // The margin scales with the screen, e.g. 20 at scale 2.
        nameItem.SetOutsetSpacing(0, 10*App.Scale(),0,0);
        // The name goes in startingColumn and the value in the next column. With an avatar these
        // are columns 1 and 2, which fit inside the three-column span of the text lines.
        pContainer.AddToFront(nameItem, startingColumn, m_row);
        pContainer.AddToFront(valueItem, startingColumn+1, m_row);
        ++m_row;
    }

    public void AddButton(Window pContainer, int startingColumn)
    {
        if (!GlobalFunctions.CHECK(pContainer != null, "Pointer to window must be valid"))
            return;

        StretchImageButton pButton = new StretchImageButton(Window.ResString("IDS_SK_OK"),
                                                            "IDB_HUD_TRANSPARENT_BLACK_LEFT",
                                                            "IDB_HUD_TRANSPARENT_BLACK_TILE",
                                                            "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
        pButton.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
        // The close event depends on the mode, targetting or revenge, so the right screen handles
        // the close.
        if (App.HuntingInfo().IsTargetting() && !App.HuntingInfo().IsRevenge())
            pButton.setCommand(CEventIDHash.EVENT_CLOSE_TARGETTING_RESULT);
        else if (App.HuntingInfo().IsTargetting() && App.HuntingInfo().IsRevenge())
            pButton.setCommand(CEventIDHash.EVENT_CLOSE_REVENGE_RESULT);
        else
            pButton.setCommand(CEventIDHash.EVENT_CLOSE_RESULT_MISSION_SCREEN);
        pButton.SetOutsetSpacing(10*App.Scale(),0,0,0);
        // The width scales with the screen: at scale 2 the OK button is 200 wide.
        pButton.SetWidth(100*App.Scale());

        CNGSLocalUser user = CNGS.GetInstance().GetLocalUser();
        // The share button is added only when the local user is authenticated with the identity
        // service; the OK button is added whenever the network is up.
        bool zenmetor_validated = user.isValid() && user.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_ZENMETOR);
        bool post_available = (App.HuntingInfo().IsRevenge() || App.HuntingInfo().IsTargetting());
        bool network_avail = App.Instance().m_NetworkCheck.IsAvailable();
        
        // Sharing needs both a network connection and a targetting or revenge result.
        if (network_avail && post_available != false)
        {
            // The OK button sits below a blank spacer line in a two-row container: the spacer is
            // row 0 and the button is row 1.
            Window pLabelContainer = new WindowTransparent();

            TextWindow nl1 = new TextWindow(" ", CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE));
            // An empty line above the button acts as a spacer.
            nl1.SetCellPos(0, 0, 1, 1);

            Window nl2 = ServiceWindows.createTD(pButton,  ServiceWindows.CONTENT_BY_BOTH);
                   nl2.SetCellPos(0, 1, 1, 1);

            pLabelContainer.AddToFront(nl1);
            pLabelContainer.AddToFront(nl2);

            pLabelContainer.SetHeightByContent();
            pLabelContainer.SetWidthByContent();

            // The OK container takes startingColumn on this row, and the share button, when added,
            // takes startingColumn + 1 on the same row.
            pContainer.AddToFront(pLabelContainer, startingColumn, m_row);

            // In the sharing layout the OK button is realigned to the left and centred vertically,
            // replacing the centred alignment set earlier.
            pButton.SetAlign(CDesignerEnum.Align.ALIGN_LEFT | CDesignerEnum.Align.ALIGN_VCENTER);

            StretchImageButton pButtonFB = new StretchImageButton("",
                                                            "IDB_HUD_TRANSPARENT_BLACK_LEFT",
                                                            "IDB_HUD_TRANSPARENT_BLACK_TILE",
                                                            "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
            pButtonFB.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
            // The share button gets a fixed width that scales with the screen, set by
            // ForceSetWidth rather than SetWidth.
            pButtonFB.ForceSetWidth((int)new SScreenAdaptingConstant(75,150));
            // This branch needs revenge or targetting, so the share command is the revenge one
            // when revenge is set and the targetting one otherwise.
            if (App.HuntingInfo().IsRevenge())
                pButtonFB.setCommand(CEventIDHash.EVENT_ON_SEND_REVENGE);
            else
                pButtonFB.setCommand(CEventIDHash.EVENT_ON_SEND_TARGETTING);
                
            LabelWithIcon pLabelFB = new LabelWithIcon("IDB_FACEBOOK_ICON",
                                                         Window.ResString("IDS_DIALOG_BUTTON_FB_SHARE"),
                                                       false,
                                                       CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE),
                                                       0
                                                       );
            // The icon label fills 80% of the button's height and 73% of its width, aligned to the
            // top and centred horizontally.
            pLabelFB.SetPercentHeight(80, 0, 0);
            pLabelFB.SetPercentWidth(73, 0, 0);
            pLabelFB.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            pLabelFB.SetAlign(CDesignerEnum.Align.ALIGN_TOP | CDesignerEnum.Align.ALIGN_HCENTER);
            pButtonFB.AddToFront(pLabelFB);
            pButtonFB.SetOutsetSpacing(0, 
                                       0,
                                       0,
                                       0);

            // The share container holds only the button cell, at row 1, which is the same row
            // index as the OK button in its own container.
            Window pLabelContainerFB = new WindowTransparent();
            Window nl2FB = ServiceWindows.createTD(pButtonFB,  ServiceWindows.CONTENT_BY_BOTH);
                   nl2FB.SetCellPos(0, 1, 1, 1);

            pLabelContainerFB.AddToFront(nl2FB);
            pLabelContainerFB.SetHeightByContent();
            pLabelContainerFB.SetWidthByContent();

            // Without validation the share button is built but never added, so startingColumn + 1
            // stays empty on this row.
            if (zenmetor_validated)
                pContainer.AddToFront(pLabelContainerFB, startingColumn+1, m_row);
        }
        else
        {
            Window pLabelContainer = new WindowTransparent();

            TextWindow nl1 = new TextWindow(" ", CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE));
            nl1.SetCellPos(0, 0, 1, 1);

            Window nl2 = ServiceWindows.createTD(pButton,  ServiceWindows.CONTENT_BY_BOTH);
                   nl2.SetCellPos(0, 1, 1, 1);

            pLabelContainer.AddToFront(nl1);
            pLabelContainer.AddToFront(nl2);

            pLabelContainer.SetHeightByContent();
            pLabelContainer.SetWidthByContent();

            // The cell position is set after the container is added. With an avatar the container
            // covers columns 1 and 2.
            pContainer.AddToFront(pLabelContainer);
            // Without sharing, OK spans both value columns.
            pLabelContainer.SetCellPos(startingColumn, m_row, 2, 1);
        }
        // m_row advances once for the whole button row, whichever branch ran.
        ++m_row;
    }

    public override void OnStartupEasy()
    {
    }

    public override void Update()
    {
        if (m_withEasy)
        {
            // m_existTime counts milliseconds since construction and grows only while fading is
            // on.
            m_existTime += WindowApp.DeltaTimeMS();

            // Opacity stays at or below zero for the first 180 ms, then rises to full at 780 ms,
            // e.g. 480 ms gives 0.5. The negative start gives a short delay before the fade.
            float opacity = m_existTime/600.0f - 0.3f;
            if (opacity > 1.0f)
                opacity = 1.0f;

            // When withEasy is false the opacity is never changed here, so the panel keeps its
            // default opacity.
            SetOpacity(opacity);
        }
    }
    public override void OnEasyFinished() 
    {
    }

    public override void OnCommand(ref Event e)
    {
        // Only the two close commands are handled. Any other command is left uncleared and does
        // not change the done flag.
        uint cmd = e.m_cmd;
        switch (cmd)
        {
            case CEventIDHash.EVENT_EXIT_TO_BEFORE_HUNT_SCREEN:
            case CEventIDHash.EVENT_CLOSE_RESULT_MISSION_SCREEN:
                // The event is cleared and the done flag set before the analytics call, so the
                // tutorial logging does not affect the close.
                m_bIsDone = true;
                e.Clear();
                // Tutorial state 0 counts as the first mission; any state below 13 counts as the
                // second mission.
                if (DRADARIA_Player.GetInstance().GetTutorialState() == 0)
                {
                    CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_COMPLETE_FIRST_MISSION);
                }
                else if (DRADARIA_Player.GetInstance().GetTutorialState() < 13)
                {
                    CGameAnalytics.logTutorialEvents(CGameAnalytics.ETutorialEvent.TUTORIAL_EVENT_COMPLETE_SECOND_MISSION);
                }
                break;

            default:
                break;
        }
    }

    // Private fields

    int m_row;
    /// <summary>
    /// This is read through IsDone and set only in OnCommand.
    /// </summary>
    bool m_bIsDone;
    int m_maxWidth;
    int m_fontID;
    int m_textAlign;
    bool m_easyStarted;
    bool m_withEasy;
    /// <summary>
    /// This is elapsed time in milliseconds; it starts at 0 in the constructor and feeds the fade
    /// formula in Update.
    /// </summary>
    int  m_existTime;
};


/// <summary>
/// The window draws nothing, because Paint is empty. Its only effect is the completion sound, which
/// it plays on its first Update.
/// </summary>
public class CStampAnimWindow : Window
{
    /// <summary>
    /// This guard keeps the sound to one play for the life of the window, however many times Update
    /// is called.
    /// </summary>
    bool sound_played;

    public CStampAnimWindow(bool isFriendATarget)
        : base( false )
    {
        sound_played = false;
    }

    public override void Dispose()
    {
        base.Dispose();
    }

    public override void Paint( ref com.zenmetor.shared.ICGraphics2d g )
    {
    }

    public override void Update()
    {
        // The sound plays on the first Update only, not in the constructor.
        if( !sound_played )
        {
            App.SoundManager().PlaySound("IDM_MISSION_COMPLETE");
            sound_played = true;
        }
    }
}
