/*
 * Runs the game's front-end menu: a window that loads a 3D scene as its background, animates and
 * renders it every frame, and hosts a transparent dialog layer on which menu pages appear as modal
 * dialogs. Navigation works by adding the next page as a modal of the current page's parent; the
 * menu dialog classes broadcast command 0x49ad3e9c with themselves as sender when initialised, and
 * any other open menu dialog that receives it starts closing, so a new page replaces the old one.
 * Several pages check whether their MenuWindow reference is null and then switch items, placement
 * and entry animation to a second mode that offers resume, restart and pause-quit items. Music is
 * started through a black loading overlay that plays the track on its second update and then
 * closes. The options page applies sound, music, vibration and volume changes at once and restores
 * the values captured at its construction when Back is chosen.
 */
using System.Runtime.CompilerServices;
using com.zenmetor.shared;

public class MenuWindow : Window
{
    public enum ECameraType
    {
        CAMERA_SKY,
        CAMERA_WINTER,
        CAMERA_TIKI,
        CAMERA_CHEESE,
        CAMERA_ROOF,
        CAMERA_COUNT,
        CAMERA_NOTHING
    }

    public const int SIMULATED_THIS_POINTER = int.MaxValue;

    public static string CHEATS_STRING = "1113131";
    public static float MENU_CHEATS_KEY = 2.9033564e+09f;

    /// <summary>
    /// Transparent child layer in front of the background; Init puts the main menu on it as a
    /// modal, so for the first dialog Parent() is this layer rather than the menu window.
    /// </summary>
    protected Window dialogLayer;
    protected SoftkeysContainer softkeysContainer;
    /// <summary>
    /// The empty World assigned here is replaced in the constructor by the loaded scene; Update
    /// animates it, Paint3D renders it, and its active camera is resized whenever the window size
    /// changes.
    /// </summary>
    protected com.zenmetor.m3g.World backgroundLayer = new com.zenmetor.m3g.World();

    /// <summary>
    /// Does not play the track directly: it adds a MusicLoadingBlack overlay as a modal of the menu
    /// window, which shows a loading text on black and starts the track on its second update.
    /// MenuOptions also calls this when music is switched back on and cannot simply be resumed.
    /// </summary>
    protected void LoadAndPlayMusic(string music)
    {
        AddModal(new MusicLoadingBlack(this, music));
    }

    /// <summary>
    /// Stops all playing media and resets the media cache before loading the scene, so menu music
    /// starts from silence.
    /// </summary>
    public MenuWindow() : base(false)
    {
        // Enables the 3D paint pass; Paint3D draws the background scene while the 2D Paint does
        // nothing.
        SetFlags(FLAG_PAINT_3D);
        App.Media().StopAll();
        App.ResetMediaCache();
        SetLayoutType(ELayoutType.LT_ALIGN);
        SetAlign(64);
        backgroundLayer = (com.zenmetor.m3g.World)App.LoadObject3D("menu_scene.m3g");
        // The camera is sized to the window right after loading; OnSizeChanged repeats the same
        // call so the projection keeps following the window's size.
        SwerveHelper.SetCameraSize(backgroundLayer.getActiveCamera(), Width(), Height(), SwerveHelper.ECameraSizeUpdate.CAMERA_NEW_SIZE);
        // Dialogs are placed on this layer instead of the menu window, aligned the same way and
        // added in front so they draw over the background.
        dialogLayer = new WindowTransparent();
        dialogLayer.SetLayoutType(ELayoutType.LT_ALIGN);
        dialogLayer.SetAlign(64);
        AddToFront(dialogLayer);
    }

    public override void Init()
    {
        base.Init();
        // Pending events are cleared before the first dialog appears, so nothing queued earlier
        // reaches the new main menu.
        WindowApp.ClearAllEvents();
        // The main menu receives this window as its menu reference, so its non-null branches
        // (single play, profile, exit, right-side placement, drop-in animation) apply.
        dialogLayer.AddModal(new MenuMain(this));
        LoadAndPlayMusic("IDM_MUSIC_MENU");
    }

    public static AppSettings.EGameTheme ThemeByStrId(float strId)
    {
        return AppSettings.EGameTheme.THEME_TIKI;
    }

    public static float StrIdByTheme(AppSettings.EGameTheme theme)
    {
        return (int)CBigFile.Hash("IDS_MENU_TIKI");
    }

    public override void OnSizeChanged()
    {
        base.OnSizeChanged();
        SwerveHelper.SetCameraSize(backgroundLayer.getActiveCamera(), Width(), Height(), SwerveHelper.ECameraSizeUpdate.CAMERA_NEW_SIZE);
    }

    /// <summary>
    /// The base handler runs first; EventId_FindMenuCommand is then cleared here, and every other
    /// command is left as it was.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
        var cmd = e.m_cmd;
        if (cmd != GlobalEventIds.EventId_FindMenuCommand)
        {
            return;
        }
        e.Clear();
    }

    public override void Update()
    {
        base.Update();
        // animate is given the application's absolute millisecond time, so no per-frame delta has
        // to be stored.
        backgroundLayer.animate(WindowApp.TimeMS());
    }

    /// <summary>
    /// Nothing is drawn in the 2D pass; the whole background comes from Paint3D.
    /// </summary>
    public override void Paint(ref ICGraphics2d g)
    {
    }

    public override void Paint3D(ref com.zenmetor.m3g.Graphics3D g)
    {
        App.RenderWorld(ref g, ref backgroundLayer);
    }

    #region class BaseMenuDialog

    /// <summary>
    /// Base for menu pages built on BaseDialog (MenuAbout uses it). It keeps the owning MenuWindow,
    /// sizes itself to the parent minus room for the back softkey image, and closes itself when
    /// another dialog broadcasts 0x49ad3e9c.
    /// </summary>
    public class BaseMenuDialog : BaseDialog
    {
        protected MenuWindow menu;

        protected override void PopulateSoftkeysLayer()
        {
            base.PopulateSoftkeysLayer();
        }

        /// <summary>
        /// Leaves a 5 px margin and reserves a strip for the SUR_SK_BACK image: in landscape the
        /// image's width (plus 1 px and the margin) comes off the third argument, in portrait its
        /// height comes off the fourth. Example: parent 480x320 with a 40 px wide image gives
        /// SetRect(5, 5, 434, 310); parent 320x480 with a 40 px tall image gives SetRect(5, 5, 310,
        /// 434).
        /// </summary>
        protected virtual void InitRect()
        {
            int parentWidth = ParentWidth();
            int parentHeight = ParentHeight();
            int dx = 5;
            int dy = 5;
            if (parentWidth > parentHeight)
            {
                SetRect(dx, dy, parentWidth - ImageWidth(new ImageRes("SUR_SK_BACK")) - 1 - dx, parentHeight - dy * 2, false);
            }
            else
            {
                SetRect(dx, dy, parentWidth - dx * 2, parentHeight - ImageHeight(new ImageRes("SUR_SK_BACK")) - 1 - dy, false);
            }
        }

        public BaseMenuDialog(MenuWindow p_menu)
        {
            menu = p_menu;
        }

        public override void Init()
        {
            base.Init();
            // Broadcasts 0x49ad3e9c with this dialog as first parameter; OnCommand of every menu
            // dialog that gets it compares that parameter by reference and starts closing unless
            // it is the sender.
            WindowApp.HandleTunnelCommand(0x49ad3e9c, this, null, null);
            // The rect is computed after base.Init and again on every layout, so a change of the
            // parent's size or orientation moves the reserved strip.
            InitRect();
        }

        public override void OnLayout()
        {
            base.OnLayout();
            InitRect();
        }

        /// <summary>
        /// Three outcomes after the base handler: 0x49ad3e9c from another sender starts closing
        /// (the event is not cleared, so others can still see it), 0x49ad3e9c from this dialog is
        /// ignored, EventId_FindMenuCommand is cleared, and anything else returns untouched.
        /// </summary>
        public override void OnCommand(ref Event e)
        {
            base.OnCommand(ref e);
            var cmd = e.m_cmd;
            if (cmd != 0x49ad3e9c)
            {
                if (cmd != GlobalEventIds.EventId_FindMenuCommand)
                {
                    return;
                }
                e.Clear();
            }
            else if (e.m_params[0] != (object)this)
            {
                StartClosing();
            }
        }
    }

    #endregion class BaseMenuDialog

    #region class MenuDialog

    /// <summary>
    /// Base for the list-style menu pages. Subclasses fill items in PopulateContent, choose a
    /// centre in InitCenter and handle choices in ClickItem; this class places the dialog, applies
    /// a delayed preselection and takes part in the 0x49ad3e9c close broadcast.
    /// </summary>
    public class MenuDialog : SimpleDialog
    {
        protected MenuWindow menu;
        protected bool isMainMenu;
        /// <summary>
        /// Item key to select once the items exist; -999999 is the value meaning none was set, and
        /// Init passes whatever is stored straight to SetSelectedKey.
        /// </summary>
        protected int delayedKey;

        public MenuDialog(MenuWindow p_menu) : base(EDialogType.DT_COMPLEX)
        {
            menu = p_menu;
            isMainMenu = false;
            delayedKey = -999999;
        }

        /// <summary>
        /// Must be called before the dialog is initialised, because Init is the only place the
        /// stored key is applied.
        /// </summary>
        public void SetDelayedKey(int key)
        {
            delayedKey = key;
        }

        public override void Init()
        {
            base.Init();
            // Same broadcast as in BaseMenuDialog; the sender is compared by reference, so
            // only this instance ignores it.
            WindowApp.HandleTunnelCommand(0x49ad3e9c, this, null, null);
            // Order matters here: a starting size is set, items are added, the dialog is centred
            // and fitted to the default rect, and the delayed key is applied last, once the items
            // it can name exist.
            SetSize(100, 100);
            PopulateContent();
            InitCenter();
            AdjustByDefRect();
            SetSelectedKey(delayedKey);
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        /// <summary>
        /// Centres on the parent, truncating: a 481x321 parent gives 240.5 and 160.5, which become
        /// (240, 160).
        /// </summary>
        public virtual void InitCenter()
        {
            SetCenter((int)(Parent().Width() * 0.5f), (int)(Parent().Height() * 0.5f));
        }

        public virtual void PopulateContent()
        {
        }

        /// <summary>
        /// Cancel is routed through ClickItem with the hash of IDS_MENU_BACK, so a subclass that
        /// handles that key in ClickItem gets Back for free; subclasses with their own item keys
        /// override this instead.
        /// </summary>
        public override void CancelDialog()
        {
            ClickItem((int)CBigFile.Hash("IDS_MENU_BACK"), false);
        }

        /// <summary>
        /// Same handling as BaseMenuDialog.OnCommand; the two classes derive from different bases
        /// and so cannot share it.
        /// </summary>
        public override void OnCommand(ref Event e)
        {
            base.OnCommand(ref e);
            var cmd = e.m_cmd;
            if (cmd != 0x49ad3e9c)
            {
                if (cmd != GlobalEventIds.EventId_FindMenuCommand)
                {
                    return;
                }
                e.Clear();
            }
            else if (e.m_params[0] != (object)this)
            {
                StartClosing();
            }
        }

        public override void OnLayout()
        {
            base.OnLayout();
            // Clears FLAG_OPENING, the flag the entry animations are started with, before
            // recentring and refitting to the default rect.
            ClearFlags(FLAG_OPENING);
            InitCenter();
            AdjustByDefRect();
        }

        /// <summary>
        /// Fits the dialog into the whole application area with 5 px on each side, 10 px at the top
        /// and 30 px kept free below. Example: a 480x320 application gives AdjustByRect(5, 10, 470,
        /// 280).
        /// </summary>
        public override void AdjustByDefRect()
        {
            int clientY = 10;
            int clientOffset = 30;
            int sideLeft = 5;
            AdjustByRect(sideLeft, clientY, WindowApp.Width() - sideLeft*2, WindowApp.Height() - clientOffset - clientY);
        }
    }

    #endregion class MenuDialog

    #region class MenuMain

    /// <summary>
    /// Main menu page, and with a null menu reference the in-game variant; isMainMenu is set to
    /// true for it.
    /// </summary>
    public class MenuMain : MenuDialog
    {
        public MenuMain(MenuWindow p_menu) : base(p_menu)
        {
            isMainMenu = true;
        }

        /// <summary>
        /// With a menu window the list is Continue (only when a saved game exists), Single play,
        /// Profile, the shared items and Exit; without one it is Resume, Restart, the shared items
        /// and Pause quit. Other code refers to these entries by the hash of their resource id, as
        /// CancelDialog and MenuHelp do.
        /// </summary>
        public override void PopulateContent()
        {
            if ((menu != null) && App.Settings().IsGameSaved())
            {
                AddResourceItem("IDS_MENU_CONTINUE", -1, 0);
            }
            if (menu != null)
            {
                AddResourceItem("IDS_MENU_SINGLE_PLAY", -1, 0);
            }
            else
            {
                AddResourceItem("IDS_MENU_RESUME", -1, 0);
                AddResourceItem("IDS_MENU_RESTART", -1, 0);
            }
            if (menu != null)
            {
                AddResourceItem("IDS_MENU_PROFILE", -1, 0);
            }
            AddResourceItem("IDS_MENU_OPTIONS", -1, 0);
            AddResourceItem("IDS_MENU_HELP", -1, 0);
            AddResourceItem("IDS_MENU_FACEBOOK", -1, 0);
            if (menu != null)
            {
                AddResourceItem("IDS_MENU_EXIT", -1, 0);
            }
            else
            {
                AddResourceItem("IDS_MENU_PAUSE_QUIT", -1, 0);
            }
        }

        /// <summary>
        /// Menu mode places the centre right of middle and slightly low: a 480x320 parent gives
        /// (336, 192); otherwise the dialog is centred at (240, 160).
        /// </summary>
        public override void InitCenter()
        {
            if (menu != null)
            {
                SetCenter((int)(Parent().Width() * 0.7f), (int)(Parent().Height() * 0.6f));
            }
            else
            {
                SetCenter((int)(Parent().Width() * 0.5f), (int)(Parent().Height() * 0.5f));
            }
        }

        /// <summary>
        /// Menu mode drops the page in from above: the start y of -Height()-1 puts it fully off the
        /// top edge, it bounces down to its place over 1.4 s (the second full time is 0.7 s) after
        /// a 0.455 s delay, fading from 0 to 1. The other mode slides in from the left edge,
        /// starting at x = -Width()-1.
        /// </summary>
        public override void OnStartupEasy()
        {
            EasyParams p;
            if (menu != null)
            {
                p = new EasyParams(this, EasyLib.EMethod.OUT_BOUNCE, EasyLib.EMethod.IN_BACK);
                p.SetFullTimes(1.4f, 0.7f);
                p.SetMoving((float)Left(), (float) (-Height() - 1), (float)Left(),(float) Top());
                p.SetDelayTime(0.455f);
                p.SetOpacity(0f, 1f);
                StartEasy(ref p, FLAG_OPENING);
            }
            else
            {
                p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
                p.SetMoving((float)(-Width() - 1), (float) Top(),(float) Left(), (float)Top());
                p.SetFullTime(0.7f);
                p.SetDelayTime(0.455f);
                p.SetOpacity(0f, 1f);
                StartEasy(ref p, FLAG_OPENING);
            }
        }

        public override void OnGetFocus()
        {
            base.OnGetFocus();
            // Broadcasts 0x56e185cb after gaining focus; OnLostFocus sends the hide-alert command
            // before the base handler, the mirror order.
            WindowApp.HandleTunnelCommand(0x56e185cb, null, null, null);
        }

        public override void OnLostFocus()
        {
            WindowApp.HandleTunnelCommand(GlobalEventIds.EventId_HideAlertUICommand, null, null, null);
            base.OnLostFocus();
        }

        public override void OnCommand(ref Event e)
        {
            var cmd = e.m_cmd;
            // 0x4518e2d9 is handled before the base handler and never reaches it: every child of
            // the game layer is closed, a new GameWindow is added there, and this page starts
            // closing. The event is not cleared.
            if (cmd == 0x4518e2d9)
            {
                App.GameLayer().CloseChilds();
                App.GameLayer().AddModal(new GameWindow(false));
                StartClosing();
                return;
            }
            base.OnCommand(ref e);
        }

        public override void ClickItem(int key, bool isPointerClick = false)
        {
        }

        /// <summary>
        /// Cancel picks Exit in menu mode and Resume otherwise, both by the hash of their resource
        /// id, and goes through ClickItem like a real click.
        /// </summary>
        public override void CancelDialog()
        {
            if (menu != null)
            {
                ClickItem((int)CBigFile.Hash("IDS_MENU_EXIT"), false);
            }
            else
            {
                ClickItem((int)CBigFile.Hash("IDS_MENU_RESUME"), false);
            }
        }
    }

    #endregion class MenuMain

    #region class MenuHelp

    /// <summary>
    /// Lists the help topics; a choice opens CDH_HelpScreen with the topic key, and cancel goes
    /// back to the main menu with Help preselected.
    /// </summary>
    public class MenuHelp : MenuDialog
    {
        public MenuHelp(MenuWindow p_menu) : base(p_menu)
        {
            
        }

        public override void PopulateContent()
        {
            // Keys 0 to 5 follow the same order as the values of MenuHelpPage.EHelpPage and
            // MenuAbout.EHelpTab, MODES through ABOUT.
            AddItem(0, ResString("IDS_HELP_MODES"),0);
            AddItem(1, ResString("IDS_HELP_EQUIPMENT"), 0);
            AddItem(2, ResString("IDS_HELP_OVERVIEW"), 0);
            AddItem(3, ResString("IDS_HELP_SKILLS"), 0);
            AddItem(4, ResString("IDS_HELP_CONTROLS"), 0);
            AddItem(5, ResString("IDS_HELP_ABOUT"), 0);
        }

        public override void OnStartupEasy()
        {
            var p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
            // Slides up from the parent's bottom edge (start y = Parent().Height()) to its placed
            // position while fading in.
            p.SetMoving((float)Left(), (float) Parent().Height(),(float) Left(), (float)Top());
            p.SetFullTime(0.7f);
            p.SetDelayTime(0.455f);
            p.SetOpacity(0f, 1f);
            StartEasy(ref p, FLAG_OPENING);
        }

        public override void ClickItem(int key, bool isPointerClick = false)
        {
            // The key is passed unchanged to CDH_HelpScreen, which is added on the same parent
            // before this page starts closing.
            Parent().AddModal(new CDH_HelpScreen(key));
            StartClosing();
        }

        /// <summary>
        /// StartClosing is not called here: the new MenuMain broadcasts 0x49ad3e9c from its Init,
        /// and this page closes when it receives it. The delayed key puts the selection back on the
        /// Help entry.
        /// </summary>
        public override void CancelDialog()
        {
            var p = new MenuWindow.MenuMain(menu);
            p.SetDelayedKey((int)CBigFile.Hash("IDS_MENU_HELP"));
            Parent().AddModal(p);
        }
    }

    #endregion class MenuHelp

    #region class MenuProfile

    /// <summary>
    /// Profile page with a title and seven entries; InitCenter reads the menu window's size, so
    /// this page needs a non-null menu reference.
    /// </summary>
    public class MenuProfile : MenuDialog
    {
        public MenuProfile(MenuWindow p_menu) : base(p_menu)
        {
        }

        public override void PopulateContent()
        {
            SetTitle(ResString("IDS_MENU_PROFILE"));
            AddResourceItem("IDS_MENU_CHARACTER", -1, 0);
            AddResourceItem("IDS_MENU_WEAPONS", -1, 0);
            AddResourceItem("IDS_MENU_EQUIPMENT", -1, 0);
            AddResourceItem("IDS_MENU_INVENTORY", -1, 0);
            AddResourceItem("IDS_MENU_SKILLS", -1, 0);
            AddResourceItem("IDS_MENU_ACHIEVEMENTS", -1, 0);
            AddResourceItem("IDS_MENU_TROPHY_WALL", -1, 0);
        }

        public override void InitCenter()
        {
            // Centres on the menu window rather than the parent: a 480x320 menu gives (144, 224).
            SetCenter((int)(menu.Width() * 0.3f), (int)(menu.Height() * 0.7f));
        }

        public override void OnStartupEasy()
        {
            var p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
            p.SetMoving((float)Left(), (float)Parent().Height(), (float)Left(), (float)Top());
            p.SetFullTime(0.7f);
            p.SetDelayTime(0.455f);
            p.SetOpacity(0f, 1f);
            StartEasy(ref p, FLAG_OPENING);
        }

        public override void ClickItem(int key, bool isPointerClick = false)
        {
        }
    }

    #endregion class MenuProfile

    #region class MenuPlay

    /// <summary>
    /// Theme selection page; like MenuProfile it sizes from the menu window, so a non-null menu
    /// reference is required.
    /// </summary>
    public class MenuPlay : MenuDialog
    {
        protected void AddThemeItem(AppSettings.EGameTheme gameTheme)
        {
        }

        public MenuPlay(MenuWindow p_menu):base(p_menu)
        {
        }

        public override void PopulateContent()
        {
            AddThemeItem(AppSettings.EGameTheme.THEME_TIKI);
            AddThemeItem(AppSettings.EGameTheme.THEME_SKY);
            AddThemeItem(AppSettings.EGameTheme.THEME_WINTER);
            // After the items are added, SelectedItemChanged is called with the current selection,
            // so whatever depends on it is brought in line for the initial item.
            SelectedItemChanged(SelectedKey());
        }

        public override void Shutdown()
        {
            base.Shutdown();
        }

        public override void InitCenter()
        {
            // 480x320 menu gives 100.8 and 192, truncated to (100, 192).
            SetCenter((int)(menu.Width() * 0.21f), (int)(menu.Height() * 0.6f));
        }

        public override void OnStartupEasy()
        {
            var p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
            p.SetMoving((float)Left(), (float)Parent().Height(), (float)Left(), (float)Top());
            p.SetFullTime(0.7f);
            p.SetDelayTime(0.455f);
            p.SetOpacity(0f, 1f);
            StartEasy(ref p, FLAG_OPENING);
        }

        public override void ClickItem(int key, bool isPointerClick = false)
        {
        }
    }

    #endregion class MenuPlay

    #region class MenuLanguage
    /// <summary>
    /// Language page. A choice of a different locale goes through a Confirmation page that applies
    /// it; choosing the current locale, or cancelling, goes straight back to the options page.
    /// </summary>
    public class MenuLanguage : MenuDialog
    {
        #region class Confirmation
        /// <summary>
        /// Loading-style dialog that applies the chosen locale, then opens the options page and
        /// closes. The locale is applied at most once: Update sets it to -1 after applying, and
        /// Shutdown applies it only if that has not happened yet.
        /// </summary>
        protected class Confirmation : SimpleDialog
        {
            protected MenuWindow menu;
            protected int locale;
            protected int ticks;

            public Confirmation(MenuWindow p_menu, int p_locale) : base(EDialogType.DT_COMPLEX)
            {
                menu = p_menu;
                locale = p_locale;
                ticks = 0;
                m_textArea.SetFont(CFontMgr.GetInstance().GetFont(eGameFont.FONT_YELLOW));
                // The second and third spacing values are set to one and a half font heights in
                // integer arithmetic: a 15 px font gives 22.
                SetSpaces(m_sideSpace, m_textArea.Font().GetFontHeight() * 3 / 2, m_textArea.Font().GetFontHeight() * 3 / 2, m_splitSpace, m_itemsSpace, m_topTitleSpace);
                SetText(ResString("IDS_LOADING"));
            }
            
            public override void Init()
            {
                base.Init();
                InitCenter();
                AdjustByDefRect();
            }

            public override void Shutdown()
            {
                // Covers the case where the dialog is shut down before Update reached its second
                // tick, so the chosen locale is still applied.
                if (locale >= 0)
                {
                    App.Settings().SetLocale((CGameApp.localeType)locale);
                }
                base.Shutdown();
            }

            public virtual void InitCenter()
            {
                SetCenter((int)(Parent().Width() * 0.5f), (int)(Parent().Height() * 0.5f));
            }

            public override void OnStartupEasy()
            {
                var p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
                // Grows out of the dialog's own centre point instead of sliding; only the starting
                // opacity is set, to 0.
                p.SetBubble(Left() + Width() / 2, Top() + Height() / 2, 0f, 0f);
                p.SetFullTime(0.7f);
                p.SetDelayTimes(0.2f, 0.1f);
                p.opacity[0] = 0f;
                StartEasy(ref p, FLAG_OPENING);
            }

            /// <summary>
            /// The key is ignored: any click opens a new options page on the same parent and closes
            /// this dialog.
            /// </summary>
            public override void ClickItem(int key, bool isPointerClick = false)
            {
                var op = new MenuOptions(menu);
                Parent().AddModal(op);
                StartClosing();
            }

            public override void Update()
            {
                // ticks only advances while no opening or closing animation is running, because
                // the && skips the increment otherwise; the body runs on the second such update,
                // and since ticks then keeps growing past 2 it runs once.
                if (!IsOpeningOrClosing() && ((ticks = ticks + 1) == 2))
                {
                    if (locale >= 0)
                    {
                        App.Settings().SetLocale((CGameApp.localeType)locale);
                        locale = -1;
                    }
                    ClickItem(-1, false);
                }
            }
        }
        #endregion class Confirmation

        public MenuLanguage(MenuWindow p_menu):base(p_menu)
        {
        }

        public override void PopulateContent()
        {
        }

        public override void OnStartupEasy()
        {
            var p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
            p.SetFullTime(0.7f);
            p.SetDelayTime(0.455f);
            p.SetMoving((float)Left(), (float)Parent().Height(), (float) Left(),(float) Top());
            p.SetOpacity(0f, 1f);
            StartEasy(ref p, FLAG_OPENING);
        }

        public override void ClickItem(int key, bool isPointerClick = false)
        {
            // Item keys are treated as locale values: a non-negative key that differs from the
            // current locale opens Confirmation, anything else (including the -1 from
            // CancelDialog) returns to the options page. This page starts closing in both cases.
            if ((key >= 0) && (key != App.Settings().Locale()))
            {
                Parent().AddModal(new Confirmation(menu, key));
            }
            else
            {
                var op = new MenuOptions(menu);
                Parent().AddModal(op);
            }
            StartClosing();
        }

        public override void CancelDialog()
        {
            ClickItem(-1, false);
        }
    }
    #endregion class MenuLanguage

    #region class MenuOptions
    /// <summary>
    /// Settings page. Changes are applied to the settings as soon as a subitem changes; Back
    /// restores the values captured at construction, while Save and Cancel keep the current ones
    /// and return to the main menu.
    /// </summary>
    public class MenuOptions : MenuDialog
    {
        /// <summary>
        /// The values double as item keys (SOUND is 0, BACK 8, SAVE 9), and SOUND's value 0 is also
        /// used as the off subitem key.
        /// </summary>
        public enum Options
        {
            SOUND,
            MUSIC,
            VIBRATION,
            VOLUME,
            ORIENTATION,
            SEPARATOR,
            LANGUAGE,
            RESET,
            BACK,
            SAVE
        }

        /// <summary>
        /// Snapshot of the settings taken in the constructor; Back writes these back, and a
        /// confirmed reset refreshes them so Back then restores the reset values.
        /// </summary>
        protected bool savedSoundEnabled;
        protected bool savedMusicEnabled;
        protected bool savedVibrationEnabled;
        protected int savedVolume;
        protected int savedOrientation;

        public MenuOptions(MenuWindow p_menu) : base(p_menu)
        {
            savedSoundEnabled = App.Settings().IsSoundEnabled();
            savedMusicEnabled = App.Settings().IsMusicEnabled();
            savedVibrationEnabled = App.Settings().IsVibrationEnabled();
            savedVolume = App.Settings().Volume();
            savedOrientation = 0;
        }

        public override void PopulateContent()
        {
            SetTitle(ResString("IDS_TITLE_SETTINGS"));
            AddItem((int)Options.SOUND, ResString("IDS_MENU_SOUND"), 0);
            // (int)Options.SOUND is 0 here, so subitem key 0 means off and 1 means on;
            // SelectedSubitemChanged tests subitemKey != 0 the same way.
            AddSubitemByKey((int)Options.SOUND, (int)Options.SOUND, ResString("IDS_OPTION_OFF"), false);
            AddSubitemByKey((int)Options.SOUND, 1, ResString("IDS_OPTION_ON"), false);
            AddItem((int)Options.MUSIC, ResString("IDS_MENU_MUSIC"), 0);
            AddSubitemByKey((int)Options.MUSIC, (int)Options.SOUND, ResString("IDS_OPTION_OFF"), false);
            AddSubitemByKey((int)Options.MUSIC, 1, ResString("IDS_OPTION_ON"), false);
            if (menu != null)
            {
                // Language selection and data reset are only offered with a menu window.
                AddItem((int)Options.LANGUAGE, ResString("IDS_MENU_LANGUAGE_SELECT"), 0);
                AddItem((int)Options.RESET, ResString("IDS_MENU_RESET_DATA"), 0);
            }
            // Initial subitems come from the snapshot, true mapping to key 1 and false to key 0.
            SetSubitemSelectedKey((int)Options.SOUND, (savedSoundEnabled ? 1 : 0));
            SetSubitemSelectedKey((int)Options.MUSIC, (savedMusicEnabled ? 1 : 0));
            SetSubitemSelectedKey((int)Options.VIBRATION, (savedVibrationEnabled ? 1 : 0));
            SetSubitemSelectedKey((int)Options.VOLUME, savedVolume);
            // Paired with Shutdown, which sets the flag back to false before the base shutdown.
            CGameData.GetInstance().SetOptionsActive(true);
        }

        public override void Shutdown()
        {
            CGameData.GetInstance().SetOptionsActive(false);
            base.Shutdown();
        }

        public override void InitCenter()
        {
            if (menu != null)
            {
                // 480x320 parent gives (100, 192) in menu mode; otherwise the page is centred.
                SetCenter((int)(Parent().Width() * 0.21f), (int)(Parent().Height() * 0.6f));
            }
            else
            {
                SetCenter((int)(Parent().Width() * 0.5f), (int)(Parent().Height() * 0.5f));
            }
        }

        public override void OnStartupEasy()
        {
            EasyParams p;
            if (menu != null)
            {
                p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
                p.SetMoving((float)Left(), (float)Parent().Height(), (float)Left(), (float)Top());
                p.SetFullTime(0.7f);
                p.SetDelayTime(0.455f);
                p.SetOpacity(0f, 1f);
                StartEasy(ref p, FLAG_OPENING);
            }
            else
            {
                p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
                // Without a menu window the page slides in from the parent's right edge (start x =
                // Parent().Width()) instead of from below.
                p.SetMoving((float)Parent().Width(), (float)Top(), (float)Left(),(float)Top());
                p.SetFullTime(0.7f);
                p.SetDelayTime(0.455f);
                p.SetOpacity(0f, 1f);
                StartEasy(ref p, FLAG_OPENING);
            }
        }

        /// <summary>
        /// Key codes 0x12 and 0x13 step the volume up or down by one, kept within 0..10, with a
        /// click sound and the volume subitem updated; at a limit nothing changes but the key is
        /// still cleared. Example: volume 9 and 0x12 gives 10, and a further 0x12 does nothing.
        /// Other keys are left to the base handler.
        /// </summary>
        public override void OnKeyPressed(ref Event e)
        {
            base.OnKeyPressed(ref e);
            switch (e.m_cmd)
            {
                case 0x12:
                    if (App.Settings().Volume() < 10)
                    {
                        App.Settings().SetVolume(App.Settings().Volume() + 1);
                        App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, new MediaRes("IDM_MENU_CLICK"), 0f, AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY);
                        SetSubitemSelectedKey((int)Options.VOLUME, App.Settings().Volume());
                    }
                    e.Clear();
                    return;

                case 0x13:
                    if (App.Settings().Volume() > 0)
                    {
                        App.Settings().SetVolume(App.Settings().Volume() - 1);
                        App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, new MediaRes("IDM_MENU_CLICK"), 0f, AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY);
                        SetSubitemSelectedKey((int)Options.VOLUME, App.Settings().Volume());
                    }
                    e.Clear();
                    return;
            }
        }

        public override void OnCommand(ref Event e)
        {
            base.OnCommand(ref e);
            // The base handler may already have consumed the event, so only an uncleared
            // 0x5e27e560 is handled; that is the command id the reset YesNoDialog is created with
            // in ClickItem.
            if (!e.IsClear())
            {
                uint a = e.m_cmd;
                if (a != 0x5e27e560)
                {
                    return;
                }
                else
                {
                    // Sound and music are switched back on after the reset and before saving, so
                    // the saved settings have both enabled.
                    App.Settings().Reset();
                    App.Settings().SetSoundEnabled(true);
                    App.Settings().SetMusicEnabled(true);
                    App.Settings().Save();
                    // The snapshot is refreshed from the reset settings and the subitems are
                    // redrawn from it, so a later Back does not bring back the values from before
                    // the reset.
                    savedSoundEnabled = App.Settings().IsSoundEnabled();
                    savedMusicEnabled = App.Settings().IsMusicEnabled();
                    savedVibrationEnabled = App.Settings().IsVibrationEnabled();
                    savedVolume = App.Settings().Volume();
                    SetSubitemSelectedKey((int)Options.SOUND, (savedSoundEnabled ? 1 : 0));
                    SetSubitemSelectedKey((int)Options.MUSIC, (savedMusicEnabled ? 1 : 0));
                    SetSubitemSelectedKey((int)Options.VIBRATION, (savedVibrationEnabled ? 1 : 0));
                    SetSubitemSelectedKey((int)Options.VOLUME, savedVolume);
                    e.Clear();
                }
            }
        }

        public override void SelectedSubitemChanged(int key, int subitemKey)
        {
            // The row is reported as selected first, then the change for that row is applied
            // immediately.
            SelectedItemChanged(key);
            switch (key)
            {
                case (int)Options.SOUND:
                    // Enabled for any subitem key other than 0; the click plays only if sound is
                    // now on, so switching it off is silent.
                    App.Settings().SetSoundEnabled(subitemKey != (int)Options.SOUND);
                    if (App.Settings().IsSoundEnabled())
                    {
                        App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, new MediaRes("IDM_MENU_CLICK"), 0f, AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY);
                    }
                    break;

                case (int)Options.MUSIC:
                    App.Settings().SetMusicEnabled(subitemKey != (int)Options.SOUND);
                    // When music is turned on and ResumeMusic returns false, the menu track is
                    // started again: through the loading overlay with a menu window, otherwise
                    // directly with the same cached resource and 0.1f argument MusicLoadingBlack
                    // uses.
                    if (App.Settings().IsMusicEnabled() && !App.Media().ResumeMusic())
                    {
                        if(menu != null)
                        {
                            menu.LoadAndPlayMusic("IDM_MUSIC_MENU");
                        }
                        else
                        {
                            App.Media().PlayMusic(App.MediaCacheRes("IDM_MUSIC_MENU", true), 0.1f);
                        }
                    }
                    break;

                case (int)Options.VIBRATION:
                    App.Settings().SetVibrationEnabled(subitemKey != (int)Options.SOUND);
                    if (App.Settings().IsVibrationEnabled())
                    {
                        // A short vibration is played as feedback only when vibration has just
                        // been enabled.
                        App.Media().PlayVibration(0.5f, 0f);
                    }
                    break;

                case (int)Options.VOLUME:
                    // The subitem key is used directly as the volume value.
                    App.Settings().SetVolume(subitemKey);
                    App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, App.MediaCacheRes("IDM_MENU_CLICK", true), 0f, AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY);
                    break;

                case (int)Options.ORIENTATION:
                    break;

                default:
                    break;
            }
        }

        public override void ClickItem(int key, bool isPointerClick = false)
        {
            ICMediaPlayer.GetInstance();

            switch (key)
            {
                case (int)Options.LANGUAGE:
                    // No StartClosing here: MenuLanguage's Init broadcasts 0x49ad3e9c, which
                    // closes this page when it receives it.
                    Parent().AddModal(new MenuLanguage(menu));
                    break;

                case (int)Options.RESET:
                    // YesNoDialog is not one of the menu dialog classes here, so nothing closes
                    // this page; when the confirm command 0x5e27e560 comes back, OnCommand
                    // performs the reset.
                    var d = new YesNoDialog(ResString("IDS_DLG_TEXT_RESET_DATA"), 0x5e27e560, 0, 0, null);
                    d.SetSelectedKey(2);
                    Parent().AddModal(d);
                    break;

                case (int)Options.BACK:
                    // Back first writes the construction-time snapshot back into the settings,
                    // then continues as Save to return to the main menu.
                    App.Settings().SetSoundEnabled(savedSoundEnabled);
                    App.Settings().SetMusicEnabled(savedMusicEnabled);
                    App.Settings().SetVibrationEnabled(savedVibrationEnabled);
                    App.Settings().SetVolume(savedVolume);
                    ClickItem((int)Options.SAVE, false);
                    break;

                case (int)Options.SAVE:
                    // The new MenuMain closes this page through its 0x49ad3e9c broadcast when
                    // initialised.
                    var m = new MenuWindow.MenuMain(menu);
                    Parent().AddModal(m);
                    break;

                default:
                    // Cycles the selected item's subitems: the next index wraps around the count,
                    // so with two subitems and index 1 the new index is (1+1)%2 = 0. It works on
                    // the currently selected item and not on an item looked up by key.
                    var item = SelectedItem();
                    if (item != null)
                    {
                        SetSubitemSelectedKey(key, item.m_subitems.ElementAt((item.m_selectedSubitemIndex + 1) % item.m_subitems.Size()).m_key);
                    }
                    break;
            }
        }

        public override void ClickSubitem(int key, int subitemKey, bool isPointerClick = false)
        {
            // Clicking a subitem behaves exactly like clicking its row, so it also cycles to the
            // next value.
            ClickItem(key, isPointerClick);
        }

        public override void CancelDialog()
        {
            // Cancel keeps the changes already applied, unlike Back, which restores the snapshot.
            ClickItem((int)Options.SAVE, false);
        }
    }
    #endregion class MenuOptions

    #region class MenuAbout
    /// <summary>
    /// Tabbed help/about page on BaseMenuDialog: the constructor chooses the tabs, and every tab
    /// switch rebuilds the content layer for the selected tab.
    /// </summary>
    public class MenuAbout : BaseMenuDialog
    {
        public enum EHelpTab
        {
            MODES,
            EQUIPMENT,
            OVERVIEW,
            SKILLS,
            CONTROLS,
            ABOUT
        }

        private string m_cheat_str = string.Empty;

        protected void PopulateControlsPage()
        {
            PopulatePageByText(ResString("IDS_DLG_HELP_CONTROLS_TEXT"));
        }

        protected void PopulateRulesPage()
        {
            PopulatePageByText(ResString("IDS_DLG_HELP_RULES_TEXT"));
        }

        protected void PopulateAboutPage()
        {
            var text = new XString();
            text.Append(ResString("IDS_VERSION_TEXT"));
            string str = "";
            CUtility.GetVersionString(ref str);
            text.Append(str);
            text.Append(ResString("IDS_ABOUT_TEXT"));
            text.Append(ResString("IDS_COPYRIGHT_TEXT"));
            CUtility.GetTimestampString(ref str);
            text.Append(str);
            PopulatePageByText(text);
        }

        /// <summary>
        /// Builds a full-size panel with a scrolling container in cell (0,0) holding a full-width
        /// text window, and a vertical scroller in cell (1,0) bound to that container; the panel is
        /// added to the content layer.
        /// </summary>
        protected void PopulatePageByText(XString text)
        {
            var panel = new InsetPanel();
            panel.SetPercentWidth(100, 0, 0);
            panel.SetPercentHeight(100, 0, 0);
            panel.SetOutsetSpacing(20, 10, 0, 10);
            panel.SetInsetSpacing(4, 0, 4, 10);
            var container = new ScrollingContainer();
            container.SetCellPos(0, 0, 1, 1);
            container.SetPercentWidth(100, 0, 0);
            container.SetPercentHeight(100, 0, 0);
            var textWindow = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT));
            textWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
            textWindow.SetPercentWidth(100, 0, 0);
            container.AddToFront(textWindow);
            panel.AddToFront(container);
            var scroller = new ScrollingContainer.VertScroller(container);
            scroller.SetCellPos(1, 0, 1, 1);
            scroller.SetOutsetSpacing(3, 5, 3, 4);
            panel.AddToFront(scroller);
            m_contentLayer.AddToFront(panel);
        }

        /// <summary>
        /// The page is chosen by the key of the selected tab; keys without their own case get the
        /// about page.
        /// </summary>
        protected override void PopulateContentLayer()
        {
            base.PopulateContentLayer();
            switch (m_tabs[m_selectedTab].key)
            {
                case (int)EHelpTab.CONTROLS:
                    PopulateControlsPage();
                    break;

                case (int)EHelpTab.OVERVIEW:
                    PopulateControlsPage();
                    break;

                case (int)EHelpTab.ABOUT:
                    PopulateAboutPage();
                    break;

                default:
                    PopulateAboutPage();
                    break;
            }
        }

        public override void OnKeyReleased(ref Event e)
        {
            App.Settings().CheatsEnabled();
        }

        /// <summary>
        /// The tab font is set before any tab is added. A negative page gives two tabs, Controls
        /// and About; any other page gives one tab, with MODES, EQUIPMENT, SKILLS and unknown
        /// values all falling to the About tab. Example: page 1 (EQUIPMENT) yields only the About
        /// tab.
        /// </summary>
        public MenuAbout(MenuWindow p_menu, int page = -1) : base(p_menu)
        {
            m_tabFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE);
            if (page < 0)
            {
                AddTab((int)EHelpTab.CONTROLS, ResString("IDS_TAB_CONTROLS"));
                AddTab((int)EHelpTab.ABOUT, ResString("IDS_TAB_ABOUT"));
                return;
            }
            switch (page)
            {
                case (int)EHelpTab.OVERVIEW:
                    AddTab((int)EHelpTab.OVERVIEW, ResString("IDS_HELP_OVERVIEW"));
                    break;

                case (int)EHelpTab.CONTROLS:
                    AddTab((int)EHelpTab.CONTROLS, ResString("IDS_HELP_CONTROLS"));
                    break;

                case (int)EHelpTab.ABOUT:
                    AddTab((int)EHelpTab.ABOUT, ResString("IDS_HELP_ABOUT"));
                    break;

                default:
                    AddTab((int)EHelpTab.ABOUT, ResString("IDS_HELP_ABOUT"));
                    break;
            }
        }

        public override void OnStartupEasy()
        {
            EasyParams p;
            if (menu != null)
            {
                p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
                p.SetMoving((float)Left(),(float)Parent().Height(), (float) Left(), (float)Top());
                p.SetFullTime(0.7f);
                p.SetDelayTime(0.455f);
                p.SetOpacity(0f, 1f);
                StartEasy(ref p, FLAG_OPENING);
            }
            else
            {
                p = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
                // Without a menu window the page slides in from the parent's right edge instead of
                // rising from the bottom.
                p.SetMoving((float)Parent().Width(), (float)Top(), (float)Left(), (float)Top());
                p.SetFullTime(0.7f);
                p.SetDelayTime(0.455f);
                p.SetOpacity(0f, 1f);
                StartEasy(ref p, FLAG_OPENING);
            }
        }

        public override void OnTabSelected()
        {
            // Each tab switch rebuilds the content layer for the newly selected tab.
            PopulateContentLayer();
        }

        public override void OnCommand(ref Event e)
        {
            base.OnCommand(ref e);
        }

        /// <summary>
        /// StartClosing is not called: the new MenuMain's 0x49ad3e9c broadcast closes this page
        /// through BaseMenuDialog.OnCommand. No delayed key is set, so the main menu opens with its
        /// default selection.
        /// </summary>
        public override void OnCancelDialog()
        {
            var p = new MenuWindow.MenuMain(menu);
            Parent().AddModal(p);
        }
    }
    #endregion class MenuAbout

    #region class MenuHelpPage
    /// <summary>
    /// A single help topic drawn as a plain Window rather than a dialog: a framed panel with a
    /// title, an underline and scrolling text, plus a back button that returns to MenuHelp.
    /// </summary>
    public class MenuHelpPage : Window
    {
        public enum EHelpPage
        {
            MODES,

            EQUIPMENT,

            OVERVIEW,
            SKILLS,
            CONTROLS,
            ABOUT
        }

        public MenuWindow menu;
        /// <summary>
        /// Used for the title in Paint; its height also decides how far below the title the
        /// underline is drawn.
        /// </summary>
        public CFont m_titleFont;
        public XString m_title = new XString();
        public XString m_text = new XString();
        /// <summary>
        /// Frame, corner, filler and underline pieces, loaded from resources in the constructor and
        /// drawn by Paint.
        /// </summary>
        public ImageRes m_imgBorderLeft = new ImageRes();
        public ImageRes m_imgBorderRight = new ImageRes();
        public ImageRes m_imgBorderTop = new ImageRes();
        public ImageRes m_imgBorderBottom = new ImageRes();
        public ImageRes m_imgCornerLeftTop = new ImageRes();
        public ImageRes m_imgCornerRightTop = new ImageRes();
        public ImageRes m_imgCornerLeftBottom = new ImageRes();
        public ImageRes m_imgCornerRightBottom = new ImageRes();
        public ImageRes m_imgCornerTitleRightInner = new ImageRes();
        public ImageRes m_imgFiller = new ImageRes();
        public ImageRes m_imgSelectorLeftBottom = new ImageRes();
        public ImageRes m_imgSelectorMiddleBottom = new ImageRes();
        public ImageRes m_imgSelectorRightBottom = new ImageRes();

        public MenuHelpPage(MenuWindow p_menu, int page = -1) : base(false)
        {
            menu = p_menu;
            m_titleFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD);
            // Sets title and body text by page; ABOUT is the only case with a different body, and
            // any unlisted page, including the default -1, gets the overview title.
            switch (page)
            {
                case (int)EHelpPage.MODES:
                    m_title = ResString("IDS_HELP_MODES");
                    m_text = ResString("IDS_DLG_HELP_CONTROLS_TEXT");
                    break;
                case (int)EHelpPage.EQUIPMENT:
                    m_title = ResString("IDS_HELP_EQUIPMENT");
                    m_text = ResString("IDS_DLG_HELP_CONTROLS_TEXT");
                    break;
                case (int)EHelpPage.OVERVIEW:
                    m_title = ResString("IDS_HELP_OVERVIEW");
                    m_text = ResString("IDS_DLG_HELP_CONTROLS_TEXT");
                    break;
                case (int)EHelpPage.SKILLS:
                    m_title = ResString("IDS_HELP_SKILLS");
                    m_text = ResString("IDS_DLG_HELP_CONTROLS_TEXT");
                    break;
                case (int)EHelpPage.CONTROLS:
                    m_title = ResString("IDS_HELP_CONTROLS");
                    m_text = ResString("IDS_DLG_HELP_CONTROLS_TEXT");
                    break;
                case (int)EHelpPage.ABOUT:
                    m_title = ResString("IDS_HELP_ABOUT");
                    m_text = ResString("IDS_ABOUT_TEXT");
                    break;
                default:
                    m_title = ResString("IDS_HELP_OVERVIEW");
                    m_text = ResString("IDS_DLG_HELP_CONTROLS_TEXT");
                    break;
            }
            // Takes 90% of the parent's width and 80% of its height.
            SetPercentWidth(90, 0, 0);
            SetPercentHeight(80, 0, 0);
            SetInsetSpacing(30);
            SetAlign(36);
            m_imgBorderLeft.Create("SUR_DLG_SIDE_LEFT");
            m_imgBorderRight.Create("SUR_DLG_SIDE_RIGHT");
            m_imgBorderTop.Create("SUR_DLG_SIDE_TOP");
            m_imgBorderBottom.Create("SUR_DLG_SIDE_BOTTOM");
            m_imgCornerLeftTop.Create("SUR_DLG_CORNER_LEFT_TOP");
            m_imgCornerRightTop.Create("SUR_DLG_CORNER_RIGHT_TOP");
            m_imgCornerLeftBottom.Create("SUR_DLG_CORNER_LEFT_BOTTOM");
            m_imgCornerRightBottom.Create("SUR_DLG_CORNER_RIGHT_BOTTOM");
            m_imgCornerTitleRightInner.Create("SUR_DLG_CORNER_TITLE_INNER_RIGHT");
            m_imgFiller.Create("SUR_DLG_FILLER");
            m_imgSelectorLeftBottom.Create("SUR_DLG_TITLE_SELECTOR_LEFT");
            m_imgSelectorMiddleBottom.Create("SUR_DLG_TITLE_SELECTOR_MIDDLE");
            m_imgSelectorRightBottom.Create("SUR_DLG_TITLE_SELECTOR_RIGHT");
        }

        /// <summary>
        /// Same panel, scroller and text structure as MenuAbout.PopulatePageByText, but with a
        /// first outset of 50 and the other three at -5, and added straight to this window instead
        /// of a content layer.
        /// </summary>
        public void PopulatePageByText(ref XString text)
        {
            var panel = new InsetPanel();
            panel.SetPercentWidth(100, 0, 0);
            panel.SetPercentHeight(100, 0, 0);
            panel.SetOutsetSpacing(50, -5, -5, -5);
            panel.SetInsetSpacing(4, 0, 4, 10);
            var container = new ScrollingContainer();
            container.SetCellPos(0, 0, 1, 1);
            container.SetPercentWidth(100, 0, 0);
            container.SetPercentHeight(100, 0, 0);
            var textWindow = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT));
            textWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
            textWindow.SetPercentWidth(100, 0, 0);
            container.AddToFront(textWindow);
            panel.AddToFront(container);
            var scroller = new ScrollingContainer.VertScroller(container);
            scroller.SetCellPos(1, 0, 1, 1);
            scroller.SetOutsetSpacing(3, 5, 3, 4);
            panel.AddToFront(scroller);
            AddToFront(panel);
        }

        /// <summary>
        /// Returns to the topic list by adding a new MenuHelp on the parent, then closes this page.
        /// </summary>
        public override void OnClosed()
        {
            var p = new MenuWindow.MenuHelp(menu);
            Parent().AddModal(p);
            StartClosing();
        }

        /// <summary>
        /// The base handler is not called: only 0x97204784 is handled, closing the page and
        /// clearing the event, and every other command is dropped.
        /// </summary>
        public override void OnCommand(ref Event e)
        {
            uint a = e.m_cmd;
            if (a != 0x97204784)
            {
                return;
            }
            else
            {
                OnClosed();
                e.Clear();
            }
        }

        public override void Init()
        {
            // The back button is added before the text panel; the body text comes from the
            // constructor's choice.
            AddToFront(App.NewBackButton(10, 0, 0));
            PopulatePageByText(ref m_text);
        }

        public override void Paint(ref ICGraphics2d g)
        {
            // The frame is drawn over the whole window first, so title and underline are painted
            // on top of it.
            DrawBorderFillRect(ref g, m_imgBorderLeft, m_imgCornerLeftTop, m_imgBorderTop, m_imgCornerRightTop, m_imgBorderRight, m_imgCornerRightBottom, m_imgBorderBottom, m_imgCornerLeftBottom, m_imgFiller, 0, 0, Width(), Height());
            // Title origin is (26, 26) in window coordinates.
            var x = 0x1a;
            var y = 0x1a;
            DrawFontText(ref g, m_titleFont, m_title, x, y, 9);
            // With an empty title the font height counts as 0, so the underline moves up to y =
            // 31. Example: a 20 px title font in a 400 px wide page puts the underline at y =
            // 26+20+5 = 51 with length 400-52 = 348.
            var fh = m_title.IsEmpty() ? 0 : m_titleFont.GetFontHeight();
            DrawLineImageHoriz(ref g, m_imgSelectorLeftBottom, m_imgSelectorMiddleBottom, m_imgSelectorRightBottom, x, y + fh + 5, Width() - x * 2);
        }
    }
    #endregion class MenuHelpPage

    #region class MusicLoadingBlack
    /// <summary>
    /// Opaque black overlay with a centred loading text that starts a music track on its second
    /// update and then closes itself; MenuWindow.LoadAndPlayMusic creates it.
    /// </summary>
    public class MusicLoadingBlack : WindowColor
    {
        protected MenuWindow menu;
        protected string music;
        /// <summary>
        /// Counts Update calls since construction; only the value 2 triggers loading.
        /// </summary>
        protected int ticks;

        public MusicLoadingBlack(MenuWindow p_menu, string p_music) :
            base(ARGB(255, 0, 0, 0)) 
        {
            menu = p_menu;
            music = p_music;
            ticks = 0;
            Window loadingText = new TextWindow(ResString("IDS_LOADING"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE));
            loadingText.SetLayoutType(ELayoutType.LT_ALIGN);
            loadingText.SetAlign(36);
            AddToFront(loadingText);
        }
        
        public override void Init()
        {
            base.Init();
            // Only a null track closes the overlay as soon as it is initialised, because there is
            // nothing to load; any other track is loaded by the delayed step in Update.
            if (music == null)
            {
                Close();
            }
        }
        
        public override void Update()
        {
            // The track is loaded on the second update rather than in Init, so the overlay exists
            // for at least one update before the load; ticks keeps growing afterwards, so
            // PlayMusic runs at most once per overlay.
            if ((ticks = ticks + 1) == 2)
            {
                App.Media().PlayMusic(App.MediaCacheRes(music, true), 0.1f);
                Close();
            }
        }
    }
    #endregion class MusicLoadingBlack
}
