/// <summary>
/// Modal dialog that asks the player to choose between the local and the server save. The
/// constructor lays out a message and two side-by-side panels. Each panel shows level, cash and
/// credits from SConflictInfo and has a button carrying USE_LOCAL_SAVE_COMMAND or
/// USE_SERVER_SAVE_COMMAND. OnCommand closes the dialog for either choice and for both close
/// commands. Opening slides the dialog up from the parent's bottom edge while it fades in, and
/// EasyClose reverses the movement after a delay.
/// </summary>
public class CSaveConflictWindow : CTextDialog
    {
        /// <summary>
        /// The local fields feed the panel in column 0 and the server fields the panel in column 1.
        /// </summary>
        public class SConflictInfo
        {
            public int localLevel;
            public int localCash;
            public int localCredits;
            public int serverLevel;
            public int serverCash;
            public int serverCredits;
        }

        /// <summary>
        /// Used as the duration of both moves and as the close delay. Opening takes 0.1 + 0.7 = 0.8
        /// seconds and closing 0.7 + 0.7 = 1.4 seconds.
        /// </summary>
        public const float DLG_MOVE_TIME_SEC = 0.7f;

        private const uint USE_LOCAL_SAVE_COMMAND = 2071676913u;
        private const uint USE_SERVER_SAVE_COMMAND = 3058662389u;
        private const uint CLOSE_DIALOG_COMMAND = 2106385489u;
        private const uint CLOSE_WINDOW_COMMAND = 2535475076u;

        /// <summary>
        /// Places a Local button in column 0 and a Server button in column 1, each wrapped by
        /// CreateButton. The captions are literal text, not resource strings.
        /// </summary>
        private Window CreateButtons()
        {
            Window window = new Window(false);

            uint id = USE_LOCAL_SAVE_COMMAND;
            Window local = CreateButton(new XString("Local"), id);
            window.AddToFront(local, 0, 0);

            id = USE_SERVER_SAVE_COMMAND;
            Window server = CreateButton(new XString("Server"), id);
            window.AddToFront(server, 1, 0);

            return window;
        }

        /// <summary>
        /// Wraps one centered image button that fires command with no parameters, with the caption
        /// drawn centered on it.
        /// </summary>
        private Window CreateButton(XString caption, uint command)
        {
            Window window = new Window(false);

            CImageButton button = new CImageButton();
            button.AddImage("IDB_SHOP_MONEY_BUTTON", 0, 0);
            button.setCommand(command, null, null, null);
            button.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            button.SetAlign((int)EAlignment.ALIGN_CENTERED);

            button.SetText(caption, (int)EAlignment.ALIGN_CENTERED, null, 0, 0);

            window.AddToFront(button);

            return window;
        }

        /// <summary>
        /// The inner container is half the outer width, sized to content in height and centered. It
        /// holds the icon in column 0 and the label in column 1.
        /// </summary>
        private Window CreateLabelWithIcon(string iconId, XString label)
        {
            // icon+label mini container
            Window mainWnd = new Window(false);

            Window container = new Window(false);
            container.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            container.SetAlign((int)EAlignment.ALIGN_CENTERED);
            container.SetHeightByContent(0,0);
            container.SetPercentWidth(50, 0,0);
            mainWnd.AddToFront(container);

            ImageWindow imageWindow = new ImageWindow();
            imageWindow.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            imageWindow.SetImageById(iconId);
            container.AddToFront(imageWindow, 0, 0);

            TextWindow textWindow = new TextWindow(label, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            container.AddToFront(textWindow, 1, 0);

            return mainWnd;
        }

        /// <summary>
        /// Stacks rows 0 to 4 in one column: title, cash, credits, the level as "lvl. " plus the
        /// number, then a button firing cmd. Level 12, for example, reads "lvl. 12".
        /// </summary>
        private Window CreateSaveInfoWindow(XString title, XString buttonCaption,  int level, int cash, int credits, uint cmd)
        {
            Window window = new Window(false);

            TextWindow titleWindow = new TextWindow(title, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            titleWindow.SetAlign((int)EAlignment.ALIGN_CENTERED);
            window.AddToFront(titleWindow, 0, 0);

            Window cashWindow = CreateLabelWithIcon("IDB_HUD_ICON_MONEY", new XString(cash)); 
            cashWindow.SetHeightByContent(0,0);
            window.AddToFront(cashWindow, 0,1);

            Window creditsWindow = CreateLabelWithIcon("IDB_HUD_ICON_CREDITS", new XString(credits));
            creditsWindow.SetHeightByContent(0,0);
            window.AddToFront(creditsWindow, 0,2);

            Window levelWindow = CreateLabelWithIcon("IDB_HUD_ICON_EXP", new XString("lvl. ").Append((string)new XString(level)));
            levelWindow.SetHeightByContent(0,0);
            window.AddToFront(levelWindow, 0,3);

            Window buttonWnd = new Window(false);
            buttonWnd.SetHeightByContent(0, 0);

            StretchImageButton button = new StretchImageButton(
                    buttonCaption,
                    "IDB_HUD_TRANSPARENT_BLACK_LEFT",
                    "IDB_HUD_TRANSPARENT_BLACK_TILE",
                    "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
            button.SetAlign((int)EAlignment.ALIGN_CENTERED);
            button.setCommand(cmd, null, null, null);

            buttonWnd.AddToFront(button);        

            window.AddToFront(buttonWnd, 0,4);

            return window;
        }

        /// <summary>
        /// Starts with its y at the parent's height, below the visible area, and eases with back
        /// overshoot to its laid-out Top. The move runs 0.7 seconds after a 0.1-second delay, while
        /// opacity goes from 0 to 1.
        /// </summary>
        public override void OnStartupEasy()
        {
            EasyParams easyParams = new EasyParams(this, EasyLib.EMethod.OUT_BACK);
            easyParams.SetMoving((float)Left(), (float)Parent().Height(), (float)Left(), (float)Top());
            easyParams.SetFullTime(DLG_MOVE_TIME_SEC);
            easyParams.SetDelayTime(0.1f);
            easyParams.SetOpacity(0f, 1f);
            StartEasy(ref easyParams, FLAG_OPENING);
        }

        /// <summary>
        /// Mirror of the opening: moves from the current Top down to the parent's height and fades
        /// from 1 to 0. It starts only after a 0.7-second delay.
        /// </summary>
        public override void EasyClose()
        {
            EasyParams easyParams = new EasyParams(this, EasyLib.EMethod.IN_BACK);
            easyParams.SetMoving((float)Left(), (float)Top(), (float)Left(), (float)Parent().Height());
            easyParams.SetFullTime(DLG_MOVE_TIME_SEC);
            easyParams.SetDelayTime((float)DLG_MOVE_TIME_SEC);
            easyParams.SetOpacity(1f, 0f);
            StartEasy(ref easyParams, FLAG_OPENING);
        }

        /// <summary>
        /// The close-window id has the same value as the one CMissionInviteNewsWindow treats as a
        /// close command.
        /// </summary>
        public override void OnCommand(ref Event e)
        {
            switch (e.m_cmd)
            {
                case USE_LOCAL_SAVE_COMMAND:
                case CLOSE_DIALOG_COMMAND:
                case CLOSE_WINDOW_COMMAND:
                case USE_SERVER_SAVE_COMMAND: 
                    Close();
                break;
            }
        }

        /// <summary>
        /// Reads the info but does not change it. The shop background image goes into the dialog's
        /// background, and the message is aligned top-center with an outset. Below it, a panel 60
        /// percent wide and 50 percent high, aligned bottom-center, holds the local and server
        /// panels.
        /// </summary>
        public CSaveConflictWindow(ref SConflictInfo conflictInfo)
        {
            SetTitleText("IDS_SAVE_CONFLICT_TITLE");

            Window backWindow = new Window(false);
            backWindow.SetPercentWidth(100, 0, 0);
            backWindow.SetPercentHeight(100, 0, 0);
            AddToFront(backWindow);

            ImageWindow iw = new ImageWindow();
            iw.SetFillType(ImageWindow.EFillType.FT_SINGLE);
            iw.SetImageById("IDB_SHOP_BACKGROUND");
            iw.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            iw.SetAlign((int)EAlignment.ALIGN_CENTERED);
            iw.SetOutsetSpacing((int)new SScreenAdaptingConstant(0, 0, -1), 0, 0, 0);

            GetBackgroundImage().AddToFront(iw);

            TextWindow messageWnd = new TextWindow(Window.ResString("IDS_SAVE_CONFLICT_MESSAGE"), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            messageWnd.setDebugBorders(true);
            messageWnd.SetWidthByContent(0, 0);
	        messageWnd.SetHeightByContent(0, 0);
            messageWnd.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            messageWnd.SetAlign((int) EAlignment.ALIGN_TOP_CENTER);
            messageWnd.SetOutsetSpacing((int)new SScreenAdaptingConstant(65, 80, -1), 0, 0, 0);
        
            AddToFront(messageWnd);
            
            Window conflictInfoWindow = new Window(false);
            conflictInfoWindow.SetPercentHeight(50,0,0);
            conflictInfoWindow.SetPercentWidth(60,0,0);
            conflictInfoWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            conflictInfoWindow.SetAlign((int) EAlignment.ALIGN_BOTTOM_CENTER);
            conflictInfoWindow.SetOutsetSpacing(0,0,(int)new SScreenAdaptingConstant(75, 120, -1),0);


            // The local panel's button carries USE_LOCAL_SAVE_COMMAND and the server panel's
            // button USE_SERVER_SAVE_COMMAND, and OnCommand handles both.
            const uint LOCAL_SAVE_ID = USE_LOCAL_SAVE_COMMAND;
            const uint SERVER_SAVE_ID = USE_SERVER_SAVE_COMMAND;

            Window localSaveInfo = CreateSaveInfoWindow(
                Window.ResString("IDS_SAVE_CONFLICT_LOCAL_TITLE"),
                Window.ResString("IDS_SAVE_CONFLICT_LOCAL_BUTTON"),
                conflictInfo.localLevel, 
                conflictInfo.localCash, 
                conflictInfo.localCredits,
                LOCAL_SAVE_ID
                );
            conflictInfoWindow.AddToFront(localSaveInfo, 0, 0);

            Window serverSaveInfo = CreateSaveInfoWindow(
                Window.ResString("IDS_SAVE_CONFLICT_SERVER_TITLE"),
                Window.ResString("IDS_SAVE_CONFLICT_SERVER_BUTTON"),
                conflictInfo.serverLevel, 
                conflictInfo.serverCash, 
                conflictInfo.serverCredits,
                SERVER_SAVE_ID);
            conflictInfoWindow.AddToFront(serverSaveInfo, 1, 0);

            AddToFront(conflictInfoWindow);



        }

    }
