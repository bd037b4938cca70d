/*
 * Builds a dialog window out of stacked child layers: a background layer holding an optional row
 * of tabs above an inset panel, a content layer whose outset spacing is derived from the tab
 * images, and a lazily created close button. Tabs are kept in a list and drawn by nested title
 * windows that use their layout column as the tab index. AddTab and the populate flags defer
 * rebuilding to Update, which always repopulates the background before the content because the
 * content reads outsets and cells that the background sets up. Content open and close animations
 * are routed from the nested content window back through overridable dialog methods, and pointer
 * and key events select tabs or cancel the dialog.
 */
using System.Collections.Generic;
using com.zenmetor.shared;

public class BaseDialog : WindowTransparent
{
    /// <summary>
    /// Font shared by tab titles; the constructor stores it in m_tabFont, which both title window
    /// types use to measure and draw tab names.
    /// </summary>
    public static CFont DIALOG_TAB_FONT()
    {
        return CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE);
    }

    /// <summary>
    /// Same value that GetBackButtonAlign returns.
    /// </summary>
    public const int ALIGN_SK_BACK = 9;

    /// <summary>
    /// Same value the close button passes to SetAlign in EnableCloseButton.
    /// </summary>
    public const int ALIGN_SK_NEXT = 10;

    /// <summary>
    /// Last value given to EnableCloseButton; Update passes it back in every frame so the setting
    /// survives layer rebuilds.
    /// </summary>
    protected bool canClose;

    protected ButtonWindow closeButton;

    protected SoftkeysContainer m_softkeysLayer;

    protected Window m_bgLayer;

    protected Window m_contentLayer;

    protected CFont m_tabFont;

    /// <summary>
    /// Index into m_tabs, kept at zero or above by SetSelectedTab; tab windows compare it with
    /// their layout column to choose the selected look.
    /// </summary>
    protected int m_selectedTab;

    /// <summary>
    /// Read by TextItemWindow to decide which row uses its second font.
    /// </summary>
    protected int m_selectedRow;

    protected int m_contentOutsetTop;

    protected int m_contentOutsetRight;

    protected int m_contentOutsetBottom;

    protected int m_contentOutsetLeft;

    /// <summary>
    /// When true, UI keys and softkeys are registered on focus gain and unregistered on focus loss.
    /// </summary>
    protected bool m_registerKeys;

    /// <summary>
    /// Set by AddTab so the next Update rebuilds the tabs row; Init clears both flags because it
    /// populates both layers itself.
    /// </summary>
    protected bool m_bgNeedPopulated;

    protected bool m_contentNeedPopulated;

    /// <summary>
    /// True between OnEasyFinished and the next OnEasyStarted; OnContentStartupEasy adds a slide-in
    /// only in that state.
    /// </summary>
    protected bool m_easyFinished;

    /// <summary>
    /// Tab order here is also the column order of the tab title windows, which index this list by
    /// their cellX.
    /// </summary>
    protected List<TabItem> m_tabs;

    protected MediaRes m_sndEasyStarted;

    public Window GetContentContainer()
    {
        return m_contentLayer;
    }

    protected virtual void PopulateSoftkeysLayer()
    {
    }

    /// <summary>
    /// Creates the background layer on first use and on later calls empties it, so it can run
    /// repeatedly without stacking children. It also sets the content outsets that
    /// PopulateContentLayer applies, so it must run first.
    /// </summary>
    protected virtual void PopulateBackgroundLayer()
    {
        if (m_bgLayer == null)
        {
            m_bgLayer = new WindowTransparent();
            m_bgLayer.SetLayoutType(ELayoutType.LT_ALIGN);
            m_bgLayer.SetAlign(64);
            AddToFront(m_bgLayer);
        }
        else
        {
            m_bgLayer.CloseChilds();
        }
        // Inset panel sits in cell (0,1) below the tab row cell (0,0), spanning three cells at
        // full size.
        Window window = new InsetPanel();
        window.SetPercentWidth(100);
        window.SetPercentHeight(100);
        window.SetCellPos(0, 1, 3, 1);
        m_bgLayer.AddToFront(window);
        // With no tabs there is no tab row, and all four outsets equal the height of the tab
        // control image.
        if (m_tabs.Count == 0)
        {
            m_contentOutsetTop = m_contentOutsetBottom = Window.ImageHeight(new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_ON")));
            m_contentOutsetRight = m_contentOutsetLeft = Window.ImageHeight(new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_ON")));
        }
        else
        {
            Window tabsRow = new WindowTransparent();
            tabsRow.SetCellPos(0, 0, 3, 1);
            tabsRow.SetPercentWidth(100);
            tabsRow.SetHeightByContent();
            tabsRow.SetInsetSpacing(0, 5);
            m_bgLayer.AddToFront(tabsRow);
            // Column doubles as the tab index that each title window later reads from
            // m_layout.cellX.
            int tabCount = m_tabs.Count;
            int column = 0;
            for (; column < tabCount; column++)
            {
                Window tabWindow;
                // A single tab is drawn as a framed title (TabTitle); two or more tabs are drawn
                // as clickable buttons (TabButtonTitle).
                if (tabCount != 1)
                {
                    tabWindow = new TabButtonTitle(this);
                }
                else
                {
                    tabWindow = new TabTitle(this);
                }
                tabWindow.SetCellPos(column, 0, 1, 1);
                tabWindow.SetAlign(20);
                tabsRow.AddToFront(tabWindow);
            }
            // After the loop, column equals the tab count, so the stretched strip and the end
            // image take the next two columns and never collide with a tab index. With 3 tabs they
            // land in columns 3 and 4.
            window = new ImageWindow(ImageWindow.EFillType.FT_HORIZ, new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_ON")));
            window.SetAlign(16);
            window.SetCellPos(column++, 0, 1, 1);
            tabsRow.AddToFront(window);
            window = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_ON")));
            window.SetAlign(18);
            window.SetCellPos(column++, 0, 1, 1);
            tabsRow.AddToFront(window);
            tabsRow.SetOutsetSpacing(0, 0, -2, 0);
            // Only the top outset changes here; right, bottom and left keep whatever they held
            // before, which is zero unless the no-tabs branch ran earlier.
            m_contentOutsetTop = Window.ImageHeight(new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_ON")));
        }
    }

    /// <summary>
    /// Replaces the content layer with a fresh ContentWindow sized to the dialog and inset by the
    /// outsets computed in PopulateBackgroundLayer. Subclasses override this to fill the layer, and
    /// they can reach it later through GetContentContainer.
    /// </summary>
    protected virtual void PopulateContentLayer()
    {
        // Old layer is asked to close instead of being dropped at once, so it can run its closing
        // animation while the new layer is added.
        if (m_contentLayer != null)
        {
            m_contentLayer.StartClosing();
        }
        m_contentLayer = new ContentWindow();
        m_contentLayer.SetLayoutType(ELayoutType.LT_ALIGN);
        m_contentLayer.SetAlign(36);
        m_contentLayer.SetPercentWidth(100);
        m_contentLayer.SetPercentHeight(100);
        m_contentLayer.SetOutsetSpacing(m_contentOutsetTop, m_contentOutsetRight, m_contentOutsetBottom, m_contentOutsetLeft);
        AddToFront(m_contentLayer);
        // Calling with false only clears canClose; the following true call creates the button if
        // it does not exist yet, so after a repopulate canClose ends up true.
        EnableCloseButton(false);
        EnableCloseButton(true);
    }

    /// <summary>
    /// Content fades from 0 to 1 opacity over half of DLG_MOVE_TIME_SEC after a delay of 0.6 of it.
    /// If that value were 1 second, the fade would start at 0.6 s and last 0.5 s.
    /// </summary>
    protected virtual void OnContentStartupEasy()
    {
        EasyParams easyParams = new EasyParams(m_contentLayer, EasyLib.EMethod.OUT_QUINT);
        if (m_easyFinished)
        {
            // Once a previous animation has finished, the layer also slides in horizontally from
            // one layer width to the left of its current spot to its current left edge, keeping
            // the same top.
            easyParams.SetMoving(-m_contentLayer.Width(), m_contentLayer.Top(), m_contentLayer.Left(), m_contentLayer.Top());
        }
        easyParams.SetFullTime(SimpleDialog.DLG_MOVE_TIME_SEC * 0.5f);
        easyParams.SetDelayTime(SimpleDialog.DLG_MOVE_TIME_SEC * 0.6f);
        easyParams.SetOpacity(0f, 1f);
        m_contentLayer.StartEasy(ref easyParams, FLAG_OPENING);
    }

    /// <summary>
    /// Hook that ContentWindow.ReverseEasy calls; the default runs the layer's base reverse
    /// animation through GenericReverseEasy, and overrides may replace it.
    /// </summary>
    protected virtual void OnContentReverseEasy(int flags)
    {
        ((ContentWindow)m_contentLayer).GenericReverseEasy(flags);
    }

    /// <summary>
    /// Marks the dialog as cancelable by the back command and loads the fly-out sound played by
    /// OnEasyStarted. The easy-finished flag starts false, so the first content animation only
    /// fades.
    /// </summary>
    public BaseDialog()
        : base()
    {
        m_tabs = new List<TabItem>();
        m_sndEasyStarted = new MediaRes();
        SetFlags(FLAG_CLR_CANCEL_DIALOG);
        SetAlign(0);
        m_softkeysLayer = null;
        m_bgLayer = null;
        m_contentLayer = null;
        m_tabFont = DIALOG_TAB_FONT();
        m_selectedTab = 0;
        m_selectedRow = 0;
        m_bgNeedPopulated = false;
        m_contentNeedPopulated = false;
        m_registerKeys = true;
        m_easyFinished = false;
        closeButton = null;
        m_sndEasyStarted = App.MediaCacheRes("IDM_WINDOW_FLYOUT");
    }

    public int SelectedTab()
    {
        return m_selectedTab;
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when there are no tabs or the selected index is past the
    /// end of m_tabs, because only the lower bound is clamped.
    /// </summary>
    public int SelectedTabKey()
    {
        return m_tabs[m_selectedTab].key;
    }

    public int SelectedRow()
    {
        return m_selectedRow;
    }

    /// <summary>
    /// Comparison happens before clamping: with tab 0 selected, passing -1 still plays the click
    /// sound and calls OnTabSelected, though the stored index stays 0.
    /// </summary>
    public void SetSelectedTab(int value)
    {
        if (m_selectedTab != value)
        {
            App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, App.MediaCacheRes("IDM_BUTTON_PRESSED"), 0f, AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY);
            m_selectedTab = CMath.Max(0, value);
            OnTabSelected();
        }
    }

    /// <summary>
    /// Same clamp to zero as SetSelectedTab, but without a sound; OnRowSelected runs only when the
    /// value differs.
    /// </summary>
    public void SetSelectedRow(int value)
    {
        if (m_selectedRow != value)
        {
            m_selectedRow = CMath.Max(0, value);
            OnRowSelected();
        }
    }

    public void SetEasyStartedSound(MediaRes snd)
    {
        m_sndEasyStarted = snd;
    }

    /// <summary>
    /// Returns the tab's index. A key that already exists renames that tab in place and returns its
    /// old index, so the list never holds two tabs with the same key. The background rebuild is
    /// requested even when only a name changes.
    /// </summary>
    public int AddTab(int tabKey, string name)
    {
        m_bgNeedPopulated = true;
        for (int i = 0; i < m_tabs.Count; i++)
        {
            TabItem tabItem = m_tabs[i];
            if (tabItem.key == tabKey)
            {
                tabItem.name = name;
                return i;
            }
        }
        m_tabs.Add(new TabItem(tabKey, name));
        return m_tabs.Count - 1;
    }

    /// <summary>
    /// Uses the current tab count as the key. If that key is already taken, this renames that tab:
    /// with keys 5 and 2 present the count is 2, so the key-2 tab at index 1 is renamed and 1 is
    /// returned.
    /// </summary>
    public int AddTab(string name)
    {
        return AddTab(m_tabs.Count, name);
    }

    /// <summary>
    /// Builds both layers at once and clears the pending flags first, so tabs added before Init do
    /// not cause a second rebuild in the first Update.
    /// </summary>
    public override void Init()
    {
        base.Init();
        m_bgNeedPopulated = false;
        m_contentNeedPopulated = false;
        PopulateBackgroundLayer();
        PopulateContentLayer();
    }

    /// <summary>
    /// Runs deferred rebuilds in background-then-content order, then reapplies canClose so a close
    /// button exists whenever it was last enabled.
    /// </summary>
    public override void Update()
    {
        if (m_bgNeedPopulated)
        {
            m_bgNeedPopulated = false;
            PopulateBackgroundLayer();
        }
        if (m_contentNeedPopulated)
        {
            m_contentNeedPopulated = false;
            PopulateContentLayer();
        }
        EnableCloseButton(canClose);
    }

    /// <summary>
    /// Registration happens after the base focus handling and unregistration before it, so the two
    /// stay in mirror order.
    /// </summary>
    public override void OnGetFocus()
    {
        base.OnGetFocus();
        if (m_registerKeys)
        {
            CUtility.RegisterUIKeys();
            CUtility.RegisterUISoftkeys();
        }
    }

    public override void OnLostFocus()
    {
        if (m_registerKeys)
        {
            CUtility.UnregisterUISoftkeys();
            CUtility.UnregisterUIKeys();
        }
        base.OnLostFocus();
    }

    /// <summary>
    /// The back command is handled only while the cancel flag set in the constructor is still
    /// present; clearing the event marks it consumed after OnCancelDialog runs.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
        switch ((Event.ECommand)e.m_cmd)
        {
            case Event.ECommand.COMMAND_INPUT_BACK:
                {
                    if ((m_flags & FLAG_CLR_CANCEL_DIALOG) != 0)
                    {
                        OnCancelDialog();
                        e.Clear();
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Sound plays only on forward animations and only if a valid sound is set. Inside the branch
    /// the direction is forward, so fullTimes[0] is always the one used.
    /// </summary>
    public override void OnEasyStarted()
    {
        base.OnEasyStarted();
        if (m_easyParams.dirType == EasyLib.EDirType.FORWARD && m_sndEasyStarted.IsValid())
        {
            // Delay equals the mean of the horizontal and vertical delays plus 30 percent of the
            // forward duration. Delays of 0.2 and 0.4 with a duration of 1.0 give 0.3 + 0.3 = 0.6.
            App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, m_sndEasyStarted, (m_easyParams.horizDelayTime + m_easyParams.vertDelayTime) * 0.5f + m_easyParams.fullTimes[(m_easyParams.dirType == EasyLib.EDirType.BACK) ? 1 : 0] * 0.3f, AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY);
        }
        m_easyFinished = false;
    }

    public override void OnEasyFinished()
    {
        base.OnEasyFinished();
        m_easyFinished = true;
    }

    /// <summary>
    /// Base behaviour just closes the dialog; the back command reaches it through OnCommand, while
    /// CloseButtonWindow calls StartClosing directly and bypasses any override of this method.
    /// </summary>
    public virtual void OnCancelDialog()
    {
        StartClosing();
    }

    public virtual void OnTabSelected()
    {
    }

    public virtual void OnRowSelected()
    {
    }

    public virtual string GetBackButtonNameId()
    {
        return "IDS_SK_BACK";
    }

    public virtual int GetBackButtonAlign()
    {
        return 9;
    }

    /// <summary>
    /// Creates the button only on the first enabling call. Later calls, including false ones, never
    /// remove it and only update canClose, which Update keeps reapplying.
    /// </summary>
    public virtual void EnableCloseButton(bool flag)
    {
        if (flag && closeButton == null)
        {
            ImageRes imageRes = new ImageRes(App.SurfaceManager().CreateSurface("IDB_BUTTON_BACK"));
            ImageRes imageRes2 = new ImageRes(App.SurfaceManager().CreateSurface("IDB_BUTTON_BACK_ACTIVE"));
            closeButton = new CloseButtonWindow(this);
            closeButton.SetImages(imageRes, imageRes2);
            // Pressed and released commands are both the frame close event; the button's OnPressed
            // also closes the dialog directly.
            closeButton.SetCommands(GlobalEventIds.EventId_FrameWindowClose, GlobalEventIds.EventId_FrameWindowClose);
            closeButton.SetDesiredWidth(Window.ImageWidth(imageRes));
            closeButton.SetDesiredHeight(Window.ImageHeight(imageRes));
            closeButton.SetLayoutType(ELayoutType.LT_ALIGN);
            closeButton.SetAlign(10);
            closeButton.SetSounds(App.MediaCacheRes("IDM_BUTTON_PRESSED"), new MediaRes());
            AddToFront(closeButton);
            BackCommand = 3621912929u;
        }
        canClose = flag;
    }

    /// <summary>
    /// Key and display name of one tab; the default constructor leaves the name null.
    /// </summary>
    public class TabItem
    {
        public int key;

        public string name;

        public TabItem()
        {
            key = 0;
        }

        public TabItem(int k, string n)
        {
            name = n;
            key = k;
        }
    }

    /// <summary>
    /// Framed title used when the dialog has exactly one tab. It finds its tab through its layout
    /// column in the owning dialog's m_tabs, and it consumes pointer events so they do not reach
    /// windows behind it.
    /// </summary>
    public class TabTitle : Window
    {
        protected BaseDialog m_dialog;

        protected ImageRes m_imgCornerLeftTop;

        protected ImageRes m_imgCornerRightTop;

        protected ImageRes m_imgBorderLeft;

        protected ImageRes m_imgBorderRight;

        protected ImageRes m_imgBorderTop;

        protected ImageRes m_imgFiller;

        protected ImageRes m_imgCornerLeftInner;

        protected ImageRes m_imgCornerRightInner;

        protected ImageRes m_imgCornerLeftOutside;

        protected ImageRes m_imgSelectorLeftBottom;

        protected ImageRes m_imgSelectorMiddleBottom;

        protected ImageRes m_imgSelectorRightBottom;

        public TabTitle(BaseDialog dialog)
            : base(false)
        {
            m_imgCornerLeftTop = new ImageRes();
            m_imgCornerRightTop = new ImageRes();
            m_imgBorderLeft = new ImageRes();
            m_imgBorderRight = new ImageRes();
            m_imgBorderTop = new ImageRes();
            m_imgFiller = new ImageRes();
            m_imgCornerLeftInner = new ImageRes();
            m_imgCornerRightInner = new ImageRes();
            m_imgCornerLeftOutside = new ImageRes();
            m_imgSelectorLeftBottom = new ImageRes();
            m_imgSelectorMiddleBottom = new ImageRes();
            m_imgSelectorRightBottom = new ImageRes();
            m_dialog = dialog;
            ClearFlags(FLAG_HANDLE_EVENTS_FOR_CAPTURED_POINTER);
            m_imgCornerLeftTop = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_LEFT_TOP_CORNER"));
            m_imgCornerRightTop = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_RIGHT_TOP_CORNER"));
            m_imgBorderLeft = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_LEFT_BORDER"));
            m_imgBorderRight = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_RIGHT_BORDER"));
            m_imgBorderTop = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_TOP_BORDER"));
            m_imgFiller = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_FILL"));
            m_imgCornerLeftInner = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_CORNER_TITLE_INNER_LEFT"));
            m_imgCornerRightInner = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_CORNER_TITLE_INNER_RIGHT"));
            m_imgCornerLeftOutside = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_CORNER_TITLE_OUTER_LEFT"));
            m_imgSelectorLeftBottom = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_TITLE_SELECTOR_LEFT"));
            m_imgSelectorMiddleBottom = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_TITLE_SELECTOR_MIDDLE"));
            m_imgSelectorRightBottom = new ImageRes(App.SurfaceManager().CreateSurface("IDB_DLG_TITLE_SELECTOR_RIGHT"));
        }

        public override void Init()
        {
            base.Init();
            // Relies on the layout column having been set to the tab index before Init, as
            // PopulateBackgroundLayer does.
            TabItem tabItem = m_dialog.m_tabs[m_layout.cellX];
            // Width equals the measured name plus the title side space on both sides.
            SetDesiredWidth(m_dialog.m_tabFont.MeasureTextWidth(tabItem.name) + SimpleDialog.DLG_DEF_TITLE_SIDE_SPACE * 2);
            // Height equals the top border image, one font line and 7 extra units.
            SetDesiredHeight(Window.ImageHeight(m_imgBorderTop) + m_dialog.m_tabFont.GetFontHeight() + 7);
        }

        /// <summary>
        /// Consumes every press that is still unhandled, which stops it from reaching other
        /// windows.
        /// </summary>
        public override void OnPointerPressed(ref Event e)
        {
            base.OnPointerPressed(ref e);
            if (!e.IsClear())
            {
                e.Clear();
            }
        }

        /// <summary>
        /// Drags are consumed only while the pointer stays inside the title.
        /// </summary>
        public override void OnPointerDragged(ref Event e)
        {
            base.OnPointerDragged(ref e);
            if (!e.IsClear() && IsLocalPos((int)e.m_params[0], (int)e.m_params[1]))
            {
                e.Clear();
            }
        }

        /// <summary>
        /// Tab selection happens only when the release lands inside the title, so dragging off
        /// cancels the selection.
        /// </summary>
        public override void OnPointerReleased(ref Event e)
        {
            base.OnPointerReleased(ref e);
            if (!e.IsClear() && IsLocalPos((int)e.m_params[0], (int)e.m_params[1]))
            {
                m_dialog.SetSelectedTab(m_layout.cellX);
                e.Clear();
            }
        }

        /// <summary>
        /// Selected or pointer-captured titles get a full frame reaching down to the border line,
        /// plus a selector strip when selected; other titles get a lower frame starting 6 units
        /// down.
        /// </summary>
        public override void Paint(ref ICGraphics2d g)
        {
            bool selected = m_dialog.m_selectedTab == m_layout.cellX;
            bool isFirst = m_layout.cellX == 0;
            if (selected || WindowApp.PointerCapture(0) == this)
            {
                int borderHeight = Window.ImageHeight(m_imgBorderTop);
                int bodyHeight = Height() - borderHeight;
                int sideWidth = Window.ImageWidth(m_imgBorderLeft);
                // Frame covers the height above the bottom border band; the two clipped draws
                // below fill only that band at the left and right edges.
                DrawBorderFillRect(ref g, m_imgBorderLeft.Surface, m_imgCornerLeftTop.Surface, m_imgBorderTop.Surface, m_imgCornerRightTop.Surface, m_imgBorderRight.Surface, null, null, null, m_imgFiller.Surface, 0, 0, Width(), bodyHeight);
                SaveClipRect savedClip = new SaveClipRect(ref g);
                // Each edge draw is clipped to a side-width by border-height box at its corner,
                // and the saved clip is restored right after, so the next draw is unclipped.
                if (!ClipRect(ref g, 0, bodyHeight, sideWidth, borderHeight))
                {
                    DrawImage(ref g, m_imgBorderLeft, 0, Height(), 17, 0);
                }
                savedClip.Dispose();
                savedClip = new SaveClipRect(ref g);
                if (!ClipRect(ref g, Width() - sideWidth, bodyHeight, sideWidth, borderHeight))
                {
                    DrawImage(ref g, m_imgCornerRightInner, Width(), Height(), 18, 0);
                }
                savedClip.Dispose();
                DrawTileImageHoriz(ref g, m_imgFiller.Surface, sideWidth, bodyHeight, Width() - sideWidth * 2);
                if (selected)
                {
                    // Layer counter is raised before each overlay so the selector and text draw
                    // above the frame.
                    App.Inc2DLayer();
                    int selectorInset = 5;
                    DrawLineImageHoriz(ref g, m_imgSelectorLeftBottom.Surface, m_imgSelectorMiddleBottom.Surface, m_imgSelectorRightBottom.Surface, selectorInset, Height() - Window.ImageHeight(m_imgBorderTop), Width() - selectorInset * 2);
                }
                App.Inc2DLayer();
                // Text blends with the dialog's current opacity, so it fades along with the
                // dialog.
                BeginBlend(ref g, m_dialog.Opacity(), 0f, 0f, 0f, false, true);
                DrawFontText(ref g, m_dialog.m_tabFont, m_dialog.m_tabs[m_layout.cellX].name, Width() / 2, Height() - Window.ImageHeight(m_imgBorderTop), 20);
                EndBlend(ref g);
                return;
            }
            int topHeight = Window.ImageHeight(m_imgBorderTop);
            int lineTop = Height() - topHeight;
            DrawBorderFillRect(ref g, m_imgBorderLeft.Surface, m_imgCornerLeftTop.Surface, m_imgBorderTop.Surface, m_imgCornerRightTop.Surface, m_imgBorderRight.Surface, null, null, null, m_imgFiller.Surface, 0, 6, Width(), lineTop - 6);
            // Only the first tab gets the outer left corner and a left top corner. The top border
            // line then starts after that corner's width instead of at zero.
            if (isFirst)
            {
                DrawImage(ref g, m_imgCornerLeftOutside, 0, lineTop, 0, 0);
            }
            int lineLeft = 0;
            if (isFirst)
            {
                DrawImage(ref g, m_imgCornerLeftTop, 0, Height(), 17, 0);
                lineLeft = Window.ImageWidth(m_imgCornerLeftTop);
            }
            DrawTileImageHoriz(ref g, m_imgBorderTop.Surface, lineLeft, lineTop, Width() - lineLeft);
            App.Inc2DLayer();
            DrawFontText(ref g, m_dialog.m_tabFont, m_dialog.m_tabs[m_layout.cellX].name, Width() / 2, Height() - Window.ImageHeight(m_imgBorderTop) + 2, 20);
        }
    }

    /// <summary>
    /// Button-style title used when there are two or more tabs, picking ON or OFF images by
    /// selection. Pointer handling matches TabTitle: presses are always consumed, and a release
    /// inside selects this column's tab.
    /// </summary>
    public class TabButtonTitle : Window
    {
        protected BaseDialog m_dialog;

        protected ImageRes m_imgCornerLeftTop;

        protected ImageRes m_imgCornerRightTop;

        protected ImageRes m_imgBorderTop;

        protected ImageRes[] m_imgButtonSel = new ImageRes[3];

        protected ImageRes[] m_imgButton = new ImageRes[3];

        protected int m_overSpacing;

        public TabButtonTitle(BaseDialog dialog)
            : base(false)
        {
            m_dialog = dialog;
            m_imgCornerLeftTop = new ImageRes("IDB_TABCONTROL_LEFT_ON");
            m_imgCornerRightTop = new ImageRes("IDB_TABCONTROL_RIGHT_ON");
            m_imgBorderTop = new ImageRes("IDB_TABCONTROL_ON");
            m_imgButtonSel[0] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_LEFT_ON"));
            m_imgButtonSel[1] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_ON"));
            m_imgButtonSel[2] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_RIGHT_ON"));
            m_imgButton[0] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_LEFT_OFF"));
            m_imgButton[1] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_OFF"));
            m_imgButton[2] = new ImageRes(App.SurfaceManager().CreateSurface("IDB_TABCONTROL_RIGHT_OFF"));
            m_overSpacing = 10;
        }

        public override void Init()
        {
            base.Init();
            TabItem tabItem = m_dialog.m_tabs[m_layout.cellX];
            // Width equals the name width plus the widths of the left and right selected caps.
            SetDesiredWidth(m_dialog.m_tabFont.MeasureTextWidth(tabItem.name) + Window.ImageWidth(m_imgButtonSel[0]) + Window.ImageWidth(m_imgButtonSel[2]));
            // m_overSpacing overlaps the border strip and button images. With a border 8 high and
            // a middle image 40 high, the height is 8 + 40 - 10 = 38.
            SetDesiredHeight(Window.ImageHeight(m_imgBorderTop) + Window.ImageHeight(m_imgButtonSel[1]) - m_overSpacing);
        }

        public override void OnPointerPressed(ref Event e)
        {
            base.OnPointerPressed(ref e);
            if (!e.IsClear())
            {
                e.Clear();
            }
        }

        public override void OnPointerDragged(ref Event e)
        {
            base.OnPointerDragged(ref e);
            if (!e.IsClear() && IsLocalPos((int)e.m_params[0], (int)e.m_params[1]))
            {
                e.Clear();
            }
        }

        public override void OnPointerReleased(ref Event e)
        {
            base.OnPointerReleased(ref e);
            if (!e.IsClear() && IsLocalPos((int)e.m_params[0], (int)e.m_params[1]))
            {
                m_dialog.SetSelectedTab(m_layout.cellX);
                e.Clear();
            }
        }

        public override void Paint(ref ICGraphics2d g)
        {
            bool flag = m_dialog.m_selectedTab == m_layout.cellX;
            int buttonHeight = Window.ImageHeight(m_imgButton[0]);
            int num = Window.ImageHeight(m_imgButtonSel[0]);
            if (flag || WindowApp.PointerCapture(0) == this)
            {
                // Selected: the border strip is drawn first and the ON button over it, anchored to
                // the bottom by the selected image height.
                DrawTileImageHoriz(ref g, m_imgBorderTop.Surface, 0, Height() - Window.ImageHeight(m_imgBorderTop), Width());
                DrawLineImageHoriz(ref g, m_imgButtonSel[0].Surface, m_imgButtonSel[1].Surface, m_imgButtonSel[2].Surface, 0, Height() - num, Width());
                App.Inc2DLayer();
                DrawFontText(ref g, m_dialog.m_tabFont, m_dialog.m_tabs[m_layout.cellX].name, Width() / 2, Height() - num / 2, 36);
                return;
            }
            // Unselected: the OFF button is drawn first and the border strip on a higher layer
            // over it; the text is centred on the OFF button's height.
            DrawLineImageHoriz(ref g, m_imgButton[0].Surface, m_imgButton[1].Surface, m_imgButton[2].Surface, 0, Height() - buttonHeight, Width());
            App.Inc2DLayer();
            DrawTileImageHoriz(ref g, m_imgBorderTop.Surface, 0, Height() - Window.ImageHeight(m_imgBorderTop), Width());
            App.Inc2DLayer();
            DrawFontText(ref g, m_dialog.m_tabFont, m_dialog.m_tabs[m_layout.cellX].name, Width() / 2, Height() - buttonHeight / 2, 36);
        }
    }

    /// <summary>
    /// Content layer of the dialog. It must be a direct child of a BaseDialog, because Init,
    /// OnStartupEasy and ReverseEasy cast Parent() to one.
    /// </summary>
    public class ContentWindow : WindowTransparent
    {
        protected bool bindSpacing;

        public ContentWindow()
            : base()
        {
            bindSpacing = true;
        }

        public void SetBindSpacing(bool value)
        {
            bindSpacing = value;
        }

        /// <summary>
        /// When binding is on and the background layer has a window in cell (0,0), which
        /// PopulateBackgroundLayer creates only when tabs exist, a listener is attached to it and
        /// run once immediately, so the top outset adjusts right away and again on each later
        /// event.
        /// </summary>
        public override void Init()
        {
            base.Init();
            if (bindSpacing)
            {
                Window window = ((BaseDialog)Parent()).m_bgLayer.FindCell(0, 0);
                if (window != null)
                {
                    ListenerRectChanged listenerRectChanged = new ListenerRectChanged(this);
                    window.AddEventListener(listenerRectChanged);
                    listenerRectChanged.RunEvent(window);
                }
            }
        }

        /// <summary>
        /// Startup animation is delegated to the dialog so subclasses can change it in
        /// OnContentStartupEasy.
        /// </summary>
        public override void OnStartupEasy()
        {
            ((BaseDialog)Parent()).OnContentStartupEasy();
        }

        public override void ReverseEasy()
        {
            ReverseEasy(FLAG_CLOSING);
        }

        /// <summary>
        /// Delegates to the dialog's overridable hook; the default hook calls GenericReverseEasy,
        /// which reaches the base implementation directly and so does not loop back here.
        /// </summary>
        public override void ReverseEasy(int flags)
        {
            ((BaseDialog)Parent()).OnContentReverseEasy(flags);
        }

        public void GenericReverseEasy()
        {
            GenericReverseEasy(FLAG_CLOSING);
        }

        public void GenericReverseEasy(int flags)
        {
            base.ReverseEasy(flags);
        }

        protected class ListenerRectChanged : Window.EventListener
        {
            public ListenerRectChanged(ContentWindow p_owner)
                : base(p_owner, Event.EType.SYSTEM_COMMAND, 2147483549)
            {
            }

            /// <summary>
            /// Each event raises the owner's top outset by 1 and keeps the other three sides, so
            /// repeated events add up: top 20 becomes 21, then 22.
            /// </summary>
            public override void OnEvent(Window p_sender, ref Event e)
            {
                Window.Spacing spacing = new Window.Spacing();
                ((ContentWindow)m_owner).GetOutsetSpacing(ref spacing);
                ((ContentWindow)m_owner).SetOutsetSpacing(spacing.top + 1, (int)spacing.right, (int)spacing.bottom, (int)spacing.left);
            }
        }
    }

    /// <summary>
    /// Text row tied to a row number. It must be placed inside an ItemsWindow, because Update casts
    /// Parent() to one to reach the dialog.
    /// </summary>
    public class TextItemWindow : TextWindow
    {
        protected int rowNum;

        public int RowNum()
        {
            return rowNum;
        }

        public TextItemWindow(string text, int p_rowNum, CFont genericFont)
            : this(text, p_rowNum, genericFont, null)
        {
        }

        public TextItemWindow(string text, int p_rowNum)
            : this(text, p_rowNum, null, null)
        {
        }

        public TextItemWindow(string text, int p_rowNum, CFont genericFont, CFont selectedFont)
            : base(text, genericFont, selectedFont)
        {
            ClearFlags(FLAG_HANDLE_EVENTS_FOR_CAPTURED_POINTER);
            SetAlign(32);
            rowNum = p_rowNum;
        }

        /// <summary>
        /// Font 1 is used while the pointer holds this row or when its row number equals the
        /// dialog's selected row; otherwise font 0 is used.
        /// </summary>
        public override void Update()
        {
            base.Update();
            int fontNum = 0;
            if (WindowApp.PointerCapture(0) == this)
            {
                fontNum = 1;
            }
            else if (((ItemsWindow)Parent()).Dialog().SelectedRow() == RowNum())
            {
                fontNum = 1;
            }
            SetSelectedFontNum(fontNum);
        }
    }

    /// <summary>
    /// Content-sized container that gives its TextItemWindow children access to the dialog.
    /// </summary>
    public class ItemsWindow : WindowTransparent
    {
        protected BaseDialog m_dialog;

        public ItemsWindow(BaseDialog dialog)
            : base()
        {
            SetWidthByContent();
            SetHeightByContent();
            m_dialog = dialog;
        }

        public BaseDialog Dialog()
        {
            return m_dialog;
        }
    }

    /// <summary>
    /// Close button that closes its dialog directly when pressed.
    /// </summary>
    public class CloseButtonWindow : ButtonWindow
    {
        public BaseDialog parent;

        public CloseButtonWindow(BaseDialog wnd)
        {
            parent = wnd;
        }

        public override void OnPressed()
        {
            parent.StartClosing();
        }
    }
}
