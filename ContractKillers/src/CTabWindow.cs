/*
 * Draws a row of caption tabs along the top edge, each owning a content window placed below the
 * caption strip, and shows only the selected tab's content. AddTab sizes each caption from its
 * images, text and optional icon, then recentres the whole row and chains the tabs left to right
 * with a small overlap; SetTabsWidthByWindowWidth can later give them equal widths. Pointer
 * presses and SetCurrTab switch tabs by moving FLAG_ENABLED_IN_SET_CURR_CHILD between content
 * windows, fading the new one in and sending tunnel commands. An optional info tab at the left
 * shows player level, money and credits.
 */
using com.zenmetor.shared;

public class CTabWindow : Window
{
    public static SScreenAdaptingConstant TAB_CAPTION_SPACING_X = new SScreenAdaptingConstant(3, 4);
    public static SScreenAdaptingConstant TAB_CAPTION_SPACING_Y = new SScreenAdaptingConstant(5, 10);
    public static SScreenAdaptingConstant TAB_ADDITIONAL_WIDTH = new SScreenAdaptingConstant(7, 10);//to make tabs little broader than caption itself
    public static SScreenAdaptingConstant INFO_TAB_LEFT = new SScreenAdaptingConstant(10, 20);
    public static SScreenAdaptingConstant INFO_TAB_WIDTH = new SScreenAdaptingConstant(150, 300);
    public static SScreenAdaptingConstant MONEY_BAR_WIDTH = new SScreenAdaptingConstant(100, 200);
    public static SScreenAdaptingConstant CREDITS_BAR_WIDTH = new SScreenAdaptingConstant(100, 200);
    /// <summary>
    /// Negative, so each tab starts 7 units before the previous one ends and neighbouring captions
    /// overlap.
    /// </summary>
    public const int TAB_SPACING = -7;

    /// <summary>
    /// Command ids sent through WindowApp.HandleTunnelCommand: the first when a locked tab is
    /// pressed, the second with the new index after every switch.
    /// </summary>
    private const uint CMD_SHOP_LOCKED_TAB_PRESSED = 3726603271u;
    private const uint CMD_TAB_SELECTED = 1558744371u;

    /// <summary>
    /// Tabs in insertion order; m_currTabIdx indexes this vector and stays -1 until a tab is first
    /// selected, which keeps Paint from drawing anything.
    /// </summary>
    private CVector<TTab> m_tabs = new CVector<TTab>();
    private ImageRes m_imgBackground = new ImageRes();
    /// <summary>
    /// Left, middle and right pieces for inactive (Off), active (On) and tall active (OnHigh)
    /// captions, each set drawn as one strip with DrawLineImageHoriz.
    /// </summary>
    private ImageRes m_imgLeftOff = new ImageRes();
    private ImageRes m_imgOff = new ImageRes();
    private ImageRes m_imgRightOff = new ImageRes();
    private ImageRes m_imgLeftOn = new ImageRes();
    private ImageRes m_imgOn = new ImageRes();
    private ImageRes m_imgRightOn = new ImageRes();
    private ImageRes m_imgOnHigh = new ImageRes();
    private ImageRes m_imgRightOnHigh = new ImageRes();
    private ImageRes m_imgLeftOnHigh = new ImageRes();
    private ImageRes m_imgBorder = new ImageRes();

    //used when INFO_TAB is enabled
    private TTab m_infoTab;
    private bool m_infoTabEnabled;
    private Window m_infoContent;
    private DRADARIA_ProgressBar m_pMoneyBar;
    private DRADARIA_ProgressBar m_pCreditsBar;

    private int m_currTabIdx;
    private CFont m_pTabsCaptionFont;

    /// <summary>
    /// The caption strip is as tall as the inactive middle piece; content and background start this
    /// far below Top().
    /// </summary>
    private int GetCaptionHeight()
    {
        return ImageHeight(m_imgOff);
    }

    /// <summary>
    /// Sum of caption widths with TAB_SPACING added once per tab: captions of 100 and 80 give 100 -
    /// 7 + 80 - 7 = 166.
    /// </summary>
    private int GetTabWidth()
    {
        int sumWidth = 0;
        for (int i = 0; i < m_tabs.Size(); ++i)
        {
            TTab pTab = m_tabs.ElementAt(i);
            sumWidth += pTab.captionRect.m_dx + TAB_SPACING;
        }
        return sumWidth;
    }

    /// <summary>
    /// Builds the info panel over a caption-sized rect at the left, with a level cell holding an
    /// image and the level number and a bars cell holding money above credits. Values are read once
    /// here; UpdateInfoTab later refreshes only the two bars.
    /// </summary>
    private void CreateInfoTab()
    {
        m_infoTab = new TTab();
        m_infoTab.captionRect.m_x = (int)INFO_TAB_LEFT;
        m_infoTab.captionRect.m_dx = (int)INFO_TAB_WIDTH;
        m_infoTab.captionRect.m_y = Top();
        m_infoTab.captionRect.m_dy = ImageHeight(m_imgOnHigh);

        m_infoContent = new Window(false);
        m_infoContent.SetLayoutType(ELayoutType.LT_SIMPLE);
        m_infoContent.SetRect(m_infoTab.captionRect.m_x, m_infoTab.captionRect.m_y, m_infoTab.captionRect.m_dx,
            m_infoTab.captionRect.m_dy, false);

        //level image and text
        Window levelTab = new Window(false);
        levelTab.SetPercentWidth(27);

        ImageWindow levelImage = new ImageWindow();
        levelImage.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        string scopeImageId = "IDB_MENU_SCOPE_LEVEL";
        levelImage.SetImage(new ImageRes(scopeImageId));
        levelImage.SetAlign(Window.ALIGN_VCENTER | Window.ALIGN_HCENTER);
        levelTab.AddToFront(levelImage);

        XString levelString = (XString)(DRADARIA_Player.GetInstance().GetLvl().ToString());
        TextWindow levelText = new TextWindow(levelString,
            CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE));
        levelText.SetLayoutType(ELayoutType.LT_ALIGN);
        levelText.SetAlign(Window.ALIGN_HCENTER | Window.ALIGN_VCENTER);
        levelText.SetOutsetSpacing(0, 0, 0, 0);
        levelTab.AddToFront(levelText);
        levelTab.SetLayoutType(ELayoutType.LT_CELL);
        levelTab.SetCellPos(0, 0, 1, 1);
        levelTab.SetOutsetSpacing(0, 0, 0, 0);

        m_infoContent.AddToFront(levelTab);

        //progress bars
        Window progressBarsTab = new Window(false);
        progressBarsTab.SetLayoutType(ELayoutType.LT_CELL);
        progressBarsTab.SetCellPos(1, 0, 1, 1);
        progressBarsTab.SetPercentWidth(75);

        m_pMoneyBar = new DRADARIA_ProgressBar(DRADARIA_ProgressBar.EIndicatorType.IT_PROGRESS_BAR, (int)MONEY_BAR_WIDTH);
        m_pMoneyBar.SetCorner(0, 0);
        m_pMoneyBar.SetDescImage("IDB_HUD_ICON_MONEY");
        m_pMoneyBar.SetDisplayMode(DRADARIA_ProgressBar.EDisplayMode.DM_PER_FULL);
        m_pMoneyBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
        m_pMoneyBar.SetCurrValue(DRADARIA_Player.GetInstance().GetMoney());
        progressBarsTab.AddToFront(m_pMoneyBar);

        m_pCreditsBar = new DRADARIA_ProgressBar(DRADARIA_ProgressBar.EIndicatorType.IT_PROGRESS_BAR, (int)CREDITS_BAR_WIDTH);
        m_pCreditsBar.SetCorner(0, 31);
        m_pCreditsBar.SetDescImage("IDB_HUD_ICON_CREDITS");
        m_pCreditsBar.SetDisplayMode(DRADARIA_ProgressBar.EDisplayMode.DM_PER_FULL);
        m_pCreditsBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
        m_pCreditsBar.SetCurrValue(DRADARIA_Player.GetInstance().GetCredits());
        progressBarsTab.AddToFront(m_pCreditsBar);

        m_infoContent.AddToFront(progressBarsTab);

        m_infoContent.SetInsetSpacing(0, (int)new SScreenAdaptingConstant(5, 10, 10), (int)new SScreenAdaptingConstant(5, 10, 10),
            (int)new SScreenAdaptingConstant(5, 10, 10));

        AddToFront(m_infoContent);
    }

    /// <summary>
    /// Uses the tall pieces raised by their height difference from the normal strip, the same way a
    /// tall active tab is drawn.
    /// </summary>
    private void DrawInfoTab(ref ICGraphics2d g2d)
    {
        DrawLineImageHoriz(ref g2d, m_imgLeftOnHigh, m_imgOnHigh, m_imgRightOnHigh, m_infoTab.captionRect.m_x,
            Top() - (ImageHeight(m_imgOnHigh) - ImageHeight(m_imgOff)), m_infoTab.captionRect.m_dx);
    }

    /// <summary>
    /// A tab is low unless it has both a caption and a valid image; low tabs use normal-height
    /// pieces with centred text, the others use the tall pieces.
    /// </summary>
    private bool IsTabLow(TTab tab)
    {
        return tab.caption.IsEmpty() || !tab.image.IsValid();
    }

    private int GetMaxTabCaptionWidth()
    {
        int maxWidth = 0;
        for (int i = 0; i < m_tabs.Size(); ++i)
        {
            TTab pTab = m_tabs.ElementAt(i);
            CRectangle tabCaptionRect = pTab.captionRect;
            if (tabCaptionRect.m_dx > maxWidth)
            {
                maxWidth = tabCaptionRect.m_dx;
            }
        }

        return maxWidth;
    }

    /// <summary>
    /// Inactive tabs always use the Off pieces, and text is drawn only for low tabs, so an inactive
    /// tab with both caption and image shows just its image.
    /// </summary>
    private void PaintInactiveTab(ref ICGraphics2d g2d, TTab pTab)
    {
        if (!GlobalFunctions.CHECK(pTab != null, "Invalid TTab pointer"))
        {
            return;
        }

        DrawLineImageHoriz(ref g2d, m_imgLeftOff, m_imgOff, m_imgRightOff, pTab.captionRect.m_x, pTab.captionRect.m_y,
            pTab.captionRect.m_dx);

        //caption text
        if (IsTabLow(pTab))
        {
            DrawFontText(ref g2d, m_pTabsCaptionFont, (string)pTab.caption, pTab.captionRect.m_x + pTab.captionRect.m_dx / 2,
                pTab.captionRect.m_y + pTab.captionRect.m_dy / 2, ALIGN_HCENTER | ALIGN_VCENTER);
        }

        //caption image
        if (pTab.image.IsValid())
        {
            // The image is anchored at the caption's horizontal centre on its bottom edge.
            DrawImage(ref g2d, pTab.image, pTab.captionRect.m_x + pTab.captionRect.m_dx / 2 - 0, pTab.captionRect.m_y + pTab.captionRect.m_dy, 20, 0);
        }

        //notification count
        if (pTab.pCountNotification != null)
        {
            PaintCountNotification(ref g2d, pTab);
        }
    }

    private void PaintActiveTab(ref ICGraphics2d g2d, TTab pTab)
    {
        if (!GlobalFunctions.CHECK(pTab != null, "Invalid TTab pointer"))
        {
            return;
        }

        if (IsTabLow(pTab))
        {
            DrawLineImageHoriz(ref g2d, m_imgLeftOn, m_imgOn, m_imgRightOn, pTab.captionRect.m_x, pTab.captionRect.m_y,
                pTab.captionRect.m_dx);
            DrawFontText(ref g2d, m_pTabsCaptionFont, (string)pTab.caption, pTab.captionRect.m_x + pTab.captionRect.m_dx / 2,
                pTab.captionRect.m_y + pTab.captionRect.m_dy / 2, ALIGN_HCENTER | ALIGN_VCENTER);
        }
        else //only done for tabs with Image, not the single Info Tab
        {
            // Raises the tall piece so its bottom lines up with the normal strip: with OnHigh 60
            // high and Off 40 high, it starts 20 above the caption top.
            int posy = pTab.captionRect.m_y - (ImageHeight(m_imgOnHigh) - ImageHeight(m_imgOff));
            DrawLineImageHoriz(ref g2d, m_imgLeftOnHigh, m_imgOnHigh, m_imgRightOnHigh, pTab.captionRect.m_x, 
                posy, pTab.captionRect.m_dx);
            //caption text
            DrawFontText(ref g2d, m_pTabsCaptionFont, (string)pTab.caption, pTab.captionRect.m_x + pTab.captionRect.m_dx / 2,
                pTab.captionRect.m_y + (int)new SScreenAdaptingConstant(5, 5), ALIGN_HCENTER | ALIGN_VCENTER);
        }

        //caption image
        if (pTab.image.IsValid())
        {
            DrawImage(ref g2d, pTab.image, pTab.captionRect.m_x + pTab.captionRect.m_dx / 2, pTab.captionRect.m_y + pTab.captionRect.m_dy, 20, 0);
        }

        //notification count
        if (pTab.pCountNotification != null)
        {
            PaintCountNotification(ref g2d, pTab);
        }
    }

    /// <summary>
    /// Moves the notification to the caption's top-left corner on every paint, so it follows tabs
    /// repositioned by AddTab or SetTabsWidthByWindowWidth.
    /// </summary>
    private void PaintCountNotification(ref ICGraphics2d g2d, TTab pTab)
    {
        GlobalFunctions.ASSERT(pTab != null, "Invalid TTab pointer");
        GlobalFunctions.ASSERT(pTab.pCountNotification != null, "Invalid TTab pointer");

        pTab.pCountNotification.SetPos(pTab.captionRect.GetLeft(), pTab.captionRect.GetTop());
        pTab.pCountNotification.Paint(ref g2d);
    }

    /// <summary>
    /// Every tab whose caption strictly contains the press is selected in turn; since neighbours
    /// overlap by TAB_SPACING, a press in the overlap ends on the later tab. Presses on locked tabs
    /// reach SetCurrTab with fromPointerEvent true.
    /// </summary>
    public override void OnPointerEvent(ref Event e)
    {
        switch (e.m_type)
        {
            case Event.EType.POINTER_PRESSED:
            {
                int x = e.ParamsUint(0);
                int y = e.ParamsUint(1);

                for (int i = 0; i < m_tabs.Size(); ++i)
                {
                    TTab pTab = m_tabs.ElementAt(i);
                    CRectangle caption = pTab.captionRect;
                    if (x > caption.m_x && x < caption.m_x + caption.m_dx && y > caption.m_y &&
                        y < caption.m_y + caption.m_dy)
                    {
                        SetCurrTab(i, true);
                    }
                }
            }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The order sets the layering: background below the strip, inactive tabs, the border along the
    /// strip's bottom over them, the active tab over the border, and the info tab last.
    /// </summary>
    public override void Paint(ref ICGraphics2d g2d)
    {
        if (-1 == m_currTabIdx)
        {
            return;
        }

        //Background image
        DrawTileImageRect(ref g2d, m_imgBackground.Surface, this.Left(), this.Top() + GetCaptionHeight(), 
            this.Width(), this.Height());

        //Inactive tabs
        for (int i = 0; i < m_tabs.Size(); ++i)
        {
            if (m_currTabIdx != i)
            {
                PaintInactiveTab(ref g2d, m_tabs[i]);
            }
        }

        //Border
        DrawTileImageRect(ref g2d, m_imgBorder.Surface, this.Left(),
            this.Top() + GetCaptionHeight() - ImageHeight(m_imgBorder), this.Width(), ImageHeight(m_imgBorder));

        //Active tab
        TTab pTab = m_tabs[m_currTabIdx];
        PaintActiveTab(ref g2d, pTab);

        if (m_infoTabEnabled)
        {
            DrawInfoTab(ref g2d);
        }
    }

    /// <summary>
    /// Loads every caption piece before CreateInfoTab, which reads the OnHigh height; the info
    /// panel takes Top() as it is during construction, and AddTab later moves it back to the
    /// current Top().
    /// </summary>
    public CTabWindow(bool enableTitleTab = false ) : base(false)
    {
        m_currTabIdx = -1;
        m_infoTab = null;
        m_infoTabEnabled = false;

        SetLayoutType(ELayoutType.LT_SIMPLE);

        m_imgBackground.Create("SUR_MENU_HONEYCOMD_BOTTOM");
        m_imgLeftOff.Create("SUR_TABCONTROL_LEFT_OFF");
        m_imgOff.Create("SUR_TABCONTROL_OFF");
        m_imgRightOff.Create("SUR_TABCONTROL_RIGHT_OFF");
        m_imgLeftOn.Create("SUR_TABCONTROL_LEFT_ON");
        m_imgOn.Create("SUR_TABCONTROL_ON");
        m_imgRightOn.Create("SUR_TABCONTROL_RIGHT_ON");
        m_imgBorder.Create("SUR_BG_BORDER");
        m_imgOnHigh.Create("SUR_TABCONTROL_ON_HIGH"); 
        m_imgRightOnHigh.Create("SUR_TABCONTROL_RIGHT_ON_HIGH"); 
        m_imgLeftOnHigh.Create("SUR_TABCONTROL_LEFT_ON_HIGH");

        m_pTabsCaptionFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);

        m_infoTabEnabled = enableTitleTab;
        if (m_infoTabEnabled)
        {
            CreateInfoTab();
        }
    }

    public override void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR(ref m_tabs);
        m_tabs.RemoveAllElements();

        //m_infoContent is added with AddToFront to tabControl. So will be deleted in its destructor
        if (m_infoTab != null)
        {
            m_infoTab = null;
        }

        base.Dispose();
    }

    /// <summary>
    /// Width is the larger of the three On pieces and the icon, replaced by text width plus
    /// TAB_CAPTION_SPACING_X when the text is wider, then widened by any positive outsetX and by
    /// TAB_ADDITIONAL_WIDTH. Example: pieces totalling 40 with text 60 give 60 plus the spacing.
    /// The row is then recentred and re-chained, and content goes under the strip with its enabled
    /// flag cleared so it stays hidden until selected.
    /// </summary>
    public void AddTab(XString caption, Window content, string surface = null, bool locked = false, int outsetX = -1)
    {
        TTab newTab = new TTab();
        newTab.caption = caption;
        newTab.content = content;
        newTab.locked = locked;
        if (surface != null)
        {
            newTab.image.Create(surface);
        }

        CRectangle captionRect = new CRectangle();

        //calculate width
        int width = (ImageWidth(m_imgLeftOn) + ImageWidth(m_imgOn) + ImageWidth(m_imgRightOn));
        int textWidth = m_pTabsCaptionFont.MeasureTextWidth(caption.ToChar());
        int imageWidth = ImageWidth(newTab.image);
        if (imageWidth > width)
        {
            width = imageWidth;
        }

        if (width < textWidth)
        {
            width = textWidth + (int)TAB_CAPTION_SPACING_X;
        }

        if (outsetX > 0)
        {
            width += outsetX;
        }

        captionRect.m_dx = width + (int)TAB_ADDITIONAL_WIDTH;
        captionRect.m_dy = GetCaptionHeight();

        //calculate pos
        captionRect.m_y = Top();

        int infoTabWidth = 0;
        if (m_infoTabEnabled)
        {
            infoTabWidth = (int)INFO_TAB_LEFT + (int)INFO_TAB_WIDTH;
        }

        // Centres the whole row, new tab included, in the space right of the info tab. Example
        // with Width 400, no info tab, one tab of 100 and a new one of 80: (93 + 80 - 7) / 2 = 83,
        // so the first tab moves to 117 and the chaining loop puts the new one at 210.
        if (0 == m_tabs.Size())
        {
            captionRect.m_x = infoTabWidth + (Width() - infoTabWidth) / 2 - captionRect.m_dx / 2;
        }
        else
        {
            TTab pFirstTab = m_tabs.ElementAt(0);
            pFirstTab.captionRect.m_x = infoTabWidth + (Width() - infoTabWidth) / 2 -
                                        (GetTabWidth() + captionRect.m_dx + TAB_SPACING) / 2;
        }

        newTab.captionRect = captionRect;

        AddToFront(content);
        m_tabs.AddElement(newTab);

        //spacing of new tab from previous and shifting of all other tabs
        for (int i = 1; i < m_tabs.Size(); ++i)
        {
            TTab prevTab = m_tabs.ElementAt(i - 1);
            newTab = m_tabs.ElementAt(i);
            newTab.captionRect.m_x = prevTab.captionRect.m_x + prevTab.captionRect.m_dx + TAB_SPACING;
        }

        //disable flag and set size and position
        content.ClearFlags(Window.FLAG_ENABLED_IN_SET_CURR_CHILD);
        content.SetLayoutType(ELayoutType.LT_SIMPLE);
        content.SetSize(Width(), Height() - Top() - GetCaptionHeight());
        content.SetCorner(Left(), Top() + GetCaptionHeight());
        
        // Keeps the info panel level with the caption row at the current Top().
        if (m_infoTabEnabled)
        {
            m_infoContent.SetCorner(m_infoContent.Left(), Top());
        }
    }

    public void AddTab(XString caption, Window content, int outsetX)
    {
        AddTab(caption, content, null, false, outsetX);
    }

    public int GetCurrTab()
    {
        return m_currTabIdx;
    }

    /// <summary>
    /// idx must be a valid index, and reselecting the current tab does nothing. A locked tab
    /// refuses only pointer presses, which send CMD_SHOP_LOCKED_TAB_PRESSED instead; calls from
    /// code still select it. The old content loses the enabled flag before the new one gains it, so
    /// one content stays active, then a click sound plays and the content fades from opacity 0 to 1
    /// over 0.5.
    /// </summary>
    public void SetCurrTab(int idx, bool fromPointerEvent = false)
    {
        if (m_currTabIdx == idx)
        {
            return;
        }

        if (m_tabs.ElementAt(idx).locked)
        {
            if (fromPointerEvent)
            {
                WindowApp.HandleTunnelCommand(CMD_SHOP_LOCKED_TAB_PRESSED, null, null, null);
                return;
            }
        }

        if (m_currTabIdx >= 0)
        {
            m_tabs.ElementAt(m_currTabIdx).content.ClearFlags(Window.FLAG_ENABLED_IN_SET_CURR_CHILD);
        }

        Window pWindow = m_tabs.ElementAt(idx).content;

        pWindow.SetFlags(Window.FLAG_ENABLED_IN_SET_CURR_CHILD);
        m_currTabIdx = idx;

        App.SoundManager().PlaySound("IDM_MENU_WINDOW_BUTTON", false, false);

        //alpha animation of the tab
        EasyParams tabAlphaShowParams = new EasyParams(pWindow, EasyLib.EMethod.OUT_CUBIC);
        tabAlphaShowParams.SetFullTime(0.5f);
        tabAlphaShowParams.SetOpacity(0, 1);
        pWindow.StartEasy(ref tabAlphaShowParams, FLAG_OPENING);

        WindowApp.HandleTunnelCommand(CMD_TAB_SELECTED, (object) idx, null, null);
    }

    /// <summary>
    /// Affects only later selections; the current tab stays selected even if it becomes locked.
    /// </summary>
    public void SetTabLock(int idx, bool locked)
    {
        m_tabs.ElementAt(idx).locked = locked;
    }

    /// <summary>
    /// Needs at least one tab, since it divides by the count and reads tab 0. Each tab gets (Width
    /// - count * gap) / count with the screen-adapted gap, but never less than the widest caption:
    /// Width 400, three tabs and gap 7 give 126. The row is then re-chained with the TAB_SPACING
    /// overlap.
    /// </summary>
    public void SetTabsWidthByWindowWidth()
    {
        HandleUpdate(false);
        int count = m_tabs.Size();
        int tabWidth = (Width() - count * (int)new SScreenAdaptingConstant(7, 20)) / count;
        int maxLength = GetMaxTabCaptionWidth();
        if (maxLength > tabWidth)
        {
            tabWidth = maxLength;
        }

        TTab pFirstTab = m_tabs.ElementAt(0);
        pFirstTab.captionRect.m_x = Width() / 2 - tabWidth * count / 2 - TAB_SPACING;
        pFirstTab.captionRect.m_dx = tabWidth;

        for (int i = 1; i < m_tabs.Size(); ++i)
        {
            TTab pPrevTab = m_tabs.ElementAt(i - 1);
            TTab pNewTab = m_tabs.ElementAt(i);
            pNewTab.captionRect.m_x = pPrevTab.captionRect.m_x + tabWidth + TAB_SPACING;
            pNewTab.captionRect.m_dx = tabWidth;
        }
    }

    /// <summary>
    /// Bad ids report through CHECK and return an empty rectangle; otherwise the tab's own caption
    /// rect is returned.
    /// </summary>
    public CRectangle GetCaptionRectangle(int tabID)
    {
        if (!GlobalFunctions.CHECK(tabID >= 0 && tabID < m_tabs.Size(), "Wrong tab ID"))
        {
            return new CRectangle();
        }

        return m_tabs[tabID].captionRect;
    }

    /// <summary>
    /// Does nothing without the info tab; otherwise reloads the money and credits bars from the
    /// player, and it runs each time the window gets focus.
    /// </summary>
    public void UpdateInfoTab()
    {
        if (m_infoTabEnabled)
        {
            m_pMoneyBar.SetCurrValue(DRADARIA_Player.GetInstance().GetMoney());
            m_pCreditsBar.SetCurrValue(DRADARIA_Player.GetInstance().GetCredits());
        }
    }

    public override void OnGetFocus()
    {
        UpdateInfoTab();
    }

    /// <summary>
    /// Creates at most one notification per tab; a second call reports through CHECK and keeps the
    /// existing one.
    /// </summary>
    public void CreateCountNotification(int tabID)
    {
        if (!GlobalFunctions.CHECK(tabID >= 0 && tabID < m_tabs.Size(), "Wrong TTab ID"))
        {
            return;
        }

        TTab pTab = m_tabs[tabID];

        if (!GlobalFunctions.CHECK(pTab != null, "Invalid TTab pointer"))
        {
            return;
        }

        if (!GlobalFunctions.CHECK(pTab.pCountNotification == null, "Repeated initialization"))
        {
            return;
        }

        pTab.pCountNotification = new CCountNotificationWindow();
    }

    /// <summary>
    /// CreateCountNotification must have run for this tab first, since the count is set on its
    /// notification window.
    /// </summary>
    public void SetCountToNotification(int tabID, int count)
    {
        if (!GlobalFunctions.CHECK(tabID >= 0 && tabID < m_tabs.Size(), "Wrong TTab ID"))
        {
            return;
        }

        TTab pTab = m_tabs[tabID];

        if (!GlobalFunctions.CHECK(pTab != null, "Invalid TTab pointer"))
        {
            return;
        }

        pTab.pCountNotification.SetCount(count);
    }

    /// <summary>
    /// Per-tab state: caption text and optional icon, the content window, the locked flag, and the
    /// caption rectangle that AddTab and SetTabsWidthByWindowWidth rewrite.
    /// </summary>
    private class TTab
    {
        public XString caption = new XString();
        public Window content;
        public CCountNotificationWindow pCountNotification;
        public CRectangle captionRect = new CRectangle();
        public ImageRes image = new ImageRes();
        public bool locked;

        public TTab()
        {
            content = null;
            pCountNotification = null;
        }

        public void Dispose()
        {
            pCountNotification = null;//its deleted as window child
        }
    }
}
