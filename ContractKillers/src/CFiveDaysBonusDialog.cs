/// <summary>
/// Builds a five-day daily-bonus dialog. A centered container holds a message block in cell (0,0)
/// and a row of day icons in cell (0,1), and a single OK button sits below them. The zero-based day
/// argument picks the message text. For each icon column it also picks the font color, the image,
/// whether a bonus caption shows, and whether a "today" or "tomorrow" label appears. m_pContainer
/// must be created before CreateMessage and CreateIcons run, because both add their windows into
/// it.
/// </summary>
public class CFiveDaysBonusDialog : CTextDialog
{
    public CFiveDaysBonusDialog(int day)
    {
        // create container window
        m_pContainer = new Window(false);
        m_pContainer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_pContainer.setDebugBorders( true );
        m_pContainer.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
        m_pContainer.SetPercentWidth(80, 0, 0);
        m_pContainer.SetPercentHeight(50, 0, 0);
        AddToFront(m_pContainer);

        // create title text window
        CreateTitle();

        // create message window
        CreateMessage(day);
        
        // create icons window
        CreateIcons(day);

        // setups buttons
        SetButtons( EDialogButton.BUTTON_OK, EDialogButton.BUTTON_NONE, EDialogButton.BUTTON_NONE);

        // This overrides the left alignment that CreateTitle set, so the title ends up top and
        // horizontally centered.
        m_titleTextWindow.SetAlign(CDesignerEnum.Align.ALIGN_TOP | CDesignerEnum.Align.ALIGN_HCENTER);
        m_messageContainerWindow.SetWidthByContent();
        m_messageContainerWindow.SetHeightByContent();

        // Centers the button horizontally: x = (dialog width − button width) / 2. For example, 600
        // and 200 give 200. The vertical corner comes from a screen-adapting constant.
        int width = m_positiveButton.GetWidth();
        SScreenAdaptingConstant bottomOffset = new SScreenAdaptingConstant(210, 310, 420);
        m_positiveButton.SetCorner((Width() - width)/2, (int)bottomOffset);
    }

    private void CreateTitle()
    {
        m_titleTextWindow.SetAlign(CDesignerEnum.Align.ALIGN_LEFT);
        SetTitleText("IDS_DAILY_BONUS_TITLE");
    }

    private void CreateMessage(int day)
    {
        Window pMessageContainer = new Window(false);
        pMessageContainer.SetPercentWidth(100, 0, 0);
        pMessageContainer.SetHeightByContent();
        pMessageContainer.SetOutsetSpacing(0, 0, 0, 0);

        XString bonusName = App.FiveDaysBonus().GetDayBonusNameForMessage(day);
        XString dayMessage = new XString();

        // Day 0 uses its own first-day text. Later days format the day one-based, so day 2 shows
        // 3.
        if (day == 0)
            dayMessage = (XString)Window.ResString("IDS_FIVE_DAYS_BONUS_FIRST_DAY");
        else
            dayMessage = XString.Format(Window.ResString("IDS_DAILY_BONUS_TEXT_DAYS"), day + 1);

        // The bonus name is set in the green line under the white day message.
        XString extraMessage = XString.Format(Window.ResString("IDS_DAILY_BONUS_BONUS"), bonusName.ToChar());
        TextWindow pDayMessageText  = new TextWindow();
        TextWindow pExtraMessageText = new TextWindow();

        CFont pWhiteFont            = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        CFont pGreenFont            = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN);

        pDayMessageText.SetText(dayMessage, pWhiteFont);
        pExtraMessageText.SetText(extraMessage, pGreenFont);
        
        pDayMessageText.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
        pExtraMessageText.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);

        pDayMessageText.SetPercentWidth(80, 0, 0);
        pDayMessageText.SetDesiredHeight((int)new SScreenAdaptingConstant(35,60));
       
        pExtraMessageText.SetWidthByContent();
        pExtraMessageText.SetDesiredHeight((int)new SScreenAdaptingConstant(10,20));

        // In the grid, the day message is in row 0 and the bonus line in row 1 beneath it.
        pMessageContainer.AddToFront(pDayMessageText, 0, 0);
        pMessageContainer.AddToFront(pExtraMessageText, 0, 1);

        pExtraMessageText.SetHeightByContent();
        pExtraMessageText.SetOutsetSpacing(-5, 0, 0, 0);

        m_pContainer.AddToFront(pMessageContainer, 0, 0);
    }

    private void CreateIcon(int pos, int day)
    {
        TextWindow pDayText = new TextWindow();
        TextWindow pFutureBonusText = null;
        ImageWindow pIcon = new ImageWindow();

        // Labels are one-based: column 0 reads "Day 1".
        XString dayStr = XString.Format("Day {0}", pos + 1);

        CFont pGreenFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_GREEN);
        CFont pBlueFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_BLUE);
        CFont pFont;

        // Columns up to and including today are green, and later ones are blue. For example, day 2
        // makes columns 0–2 green.
        if (pos <= day) pFont = pGreenFont;
        else pFont = pBlueFont;
        pDayText.SetText(dayStr, pFont);
        pDayText.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);

        // Column 4 always gets the chance icon, even after it has passed. Earlier past columns get
        // the last-day icon, and today and future columns get the cash icon. For example, with day
        // 2, columns 0–1 show last-day, 2–3 show cash, and 4 shows chance.
        if (4 == pos)
            pIcon.SetImageById( "IDB_DAILY_BONUS_CHANCE_ICON" );
        else if (pos < day)
            pIcon.SetImageById( "IDB_DAILY_BONUS_LAST_DAY_ICON" );
        else
            pIcon.SetImageById( "IDB_SHOP_ICON_12000_CASH" );
        
        pIcon.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
        SScreenAdaptingConstant bottomSpacing = new SScreenAdaptingConstant(-5,-5,-10);
        pIcon.SetOutsetSpacing(-5, (int)bottomSpacing, 0, (int)bottomSpacing);

        // Only today and future columns get a bonus caption; past columns show the icon alone.
        if (pos >= day)
        {
            pFutureBonusText = new TextWindow();
            pFutureBonusText.SetText(App.FiveDaysBonus().GetDayBonusNameForIcon(pos), pFont);
            pFutureBonusText.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
            pFutureBonusText.SetWidthByContent();
            pFutureBonusText.SetHeightByContent();
        }

        Window pIconBonusContainer = new Window(false);
        pIconBonusContainer.AddToFront(pIcon);
        if (pFutureBonusText != null)
            pIconBonusContainer.AddToFront(pFutureBonusText);

        pIconBonusContainer.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
        pIconBonusContainer.SetWidthByContent();
        pIconBonusContainer.SetHeightByContent();

        // Each column stacks the day label in row 0, the icon with its caption in row 1, and at
        // most one extra label in row 2.
        m_pIconContainer.AddToFront(pDayText,          pos, 0);
        m_pIconContainer.AddToFront(pIconBonusContainer, pos, 1);

        // Only the column equal to day gets "today", and only the next one gets "tomorrow". When
        // day is the last column, no "tomorrow" label appears, because the loop stops before day +
        // 1.
        if (day == pos)
        {
           TextWindow pTodayText = new TextWindow();
           pTodayText.SetText(Window.ResString("IDS_FIVE_DAYS_BONUS_TODAY"), pGreenFont);
           pTodayText.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
           pTodayText.SetOutsetSpacing((int)new SScreenAdaptingConstant(-7,-7), 0, 0, 0);
           m_pIconContainer.AddToFront(pTodayText, pos, 2);
        }
        else if (day + 1 == pos) 
        {
            TextWindow pTomorrowText = new TextWindow();
            pTomorrowText.SetText(Window.ResString("IDS_FIVE_DAYS_BONUS_TOMORROW"), pBlueFont);
            pTomorrowText.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
            pTomorrowText.SetOutsetSpacing((int)new SScreenAdaptingConstant(-7,-7), 0, 0, 0);
            m_pIconContainer.AddToFront(pTomorrowText, pos, 2);        
        }
    }

    private void CreateIcons(int day)
    {
        // This row must exist before the loop, since CreateIcon adds every column into it.
        m_pIconContainer = new Window(false);
        m_pIconContainer.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        m_pIconContainer.SetAlign(CDesignerEnum.Align.ALIGN_CENTER);
        m_pIconContainer.SetWidthByContent();
        m_pIconContainer.SetHeightByContent();
        m_pIconContainer.SetOutsetSpacing(0, 0, 0, 0);
        m_pContainer.AddToFront(m_pIconContainer, 0, 1);

        // Builds one column per bonus day, with pos running from 0 to MAX_FIVE_DAYS_BONUS − 1.
        for (int i=0; i < DRADARIA_Player.MAX_FIVE_DAYS_BONUS; i++)
            CreateIcon(i, day);

        m_downMessageContainerWindow.SetWidthByContent();
        m_downMessageContainerWindow.SetHeightByContent();
    }

    Window m_pContainer;
    Window m_pIconContainer;
};
