/*
 * Builds a full-screen menu window: a tiled title bar, an optional honeycomb background, and a
 * content child window placed below the title bar for subclasses to fill. Constructor flags decide
 * whether the player's level, money and credits HUD, a back button and an options button are
 * added. Update copies the player's money and credits into the two bars each frame. Both back
 * commands start closing the screen, and opening and closing play the same sound. The opening
 * fades the screen in over half a second.
 */
using com.zenmetor.shared;

public class CBaseScreen : Window
{
   /// <summary>
   /// Back button and back key both give the back command; the swap button has its GlobalEventIds id.
   /// </summary>
   public enum EBSEvent : uint
   {
      BS_BUTTON_BACK_PRESSED = Commands.CMD_BACK,
      BS_KEY_BACK_PRESSED = (uint)Event.ECommand.COMMAND_INPUT_BACK,
      BS_BUTTON_WEAPON_SWAP_PRESSED = GlobalEventIds.EventId_SwapWeapons,
   }
   public static class eCKCommands { public const uint CK_CMD_OPEN_WINDOW_MENU = 1412930166u; } // nothing else uses this id

   /// <summary>
   /// Each flag only adds or skips a child or a paint step, so they are independent. The title bar
   /// height is read from the title image before the content window is placed, because the content
   /// rectangle depends on it.
   /// </summary>
   public CBaseScreen(bool showWealth = false, bool fillBackground = false, bool showBackButton = true, bool showButtons = false, bool fillTitleBackgroung=true)
      : base(false)
   {
      m_fillBackground = fillBackground;
      m_pBackButton = null;
      m_fillTitleBackground = fillTitleBackgroung;
      string backgroundIdTitle = "IDB_HUD_TAB_TILE";
      m_titleBackgroundImage.Create(backgroundIdTitle);

      if (m_fillBackground)
      {
         m_backgroundImage.Create("SUR_MENU_HONEYCOMD_BOTTOM");
      }

      m_buttonBack.Create("SUR_BUTTON_BACK");
      // The title bar height comes from the tiled title image rather than a constant. Paint and
      // the content window both use it as the top of the area under the title bar.
      m_titleBarHeight = Window.ImageHeight(m_titleBackgroundImage);

      // setup content window
      m_contentWindow = new Window(false);
      m_contentWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
      // The content window starts at y = title bar height and fills the rest of the height. For
      // example, a 480-pixel screen with a 60-pixel title bar gives a content area 420 pixels tall
      // starting at y = 60.
      m_contentWindow.SetRect(0, GetTitleBarHeight(), Width() - Left(), Height() - GetTitleBarHeight(), false);
      AddToFront(m_contentWindow);

      m_pCreditsBar = null;
      m_pMoneyBar = null;
      if (showWealth)
      {
         FrameRed fr = new FrameRed();
         // The red frame starts one scaled pixel left of the edge and has its top border turned
         // off. It sits behind the level icon and the two bars, which are added after it and so
         // end up in front.
         fr.SetRect(-1 * App.Scale(), 40*App.Scale(), 150*App.Scale(),52*App.Scale(), false);
         fr.DisableTop();         
         AddToFront(fr);

         Window levelIconWindow = new Window(false);
         levelIconWindow.SetLayoutType(ELayoutType.LT_SIMPLE);
         ImageWindow levelIcon = new ImageWindow();
         levelIcon.SetFillType(ImageWindow.EFillType.FT_SINGLE);
         string levelImage = "IDB_MENU_SCOPE_LEVEL";
         levelIcon.SetImage(new ImageRes(levelImage));
         levelIconWindow.AddToFront(levelIcon);

         // The level number is turned into a string by concatenating it to an empty string. It is
         // read only here, so the shown level does not change while the screen is open.
         XString playerLevel = (XString) ("" + DRADARIA_Player.GetInstance().GetLvl());

         var levelText = new TextWindow(playerLevel, CFontMgr.GetInstance().GetFont(eGameFont.FONT_NAMES_28_WHITE));

         levelText.SetLayoutType(ELayoutType.LT_ALIGN);
         levelText.SetAlign(36);
         
         levelIconWindow.AddToFront(levelText);
         levelIconWindow.SetRect(App.Scale(1), App.Scale(37), App.Scale(CBaseScreen.LEVEL_BAR_WIDTH), App.Scale(CBaseScreen.LEVEL_BAR_WIDTH), false);
         AddToFront(levelIconWindow);

         // The money and credits bars start at x = LEVEL_BAR_WIDTH, just right of the level icon.
         // They sit at y = 42 and y = 62 scaled, so they stack inside the red frame.
         m_pMoneyBar = new DRADARIA_ProgressBar(3, CBaseScreen.MONEY_BAR_WIDTH * App.Scale(), -1);
         m_pMoneyBar.SetCorner(App.Scale(CBaseScreen.LEVEL_BAR_WIDTH),App.Scale(42));
         m_pMoneyBar.SetDescImage("IDB_HUD_ICON_MONEY");
         m_pMoneyBar.SetDisplayMode(DRADARIA_ProgressBar.eDisplayMode.CURR_FRACTION);
         m_pMoneyBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);

         // The bars are seeded here so the first frame shows real values before Update runs.
         m_pMoneyBar.SetCurrValue(DRADARIA_Player.GetInstance().GetMoney());
         AddToFront(m_pMoneyBar);

         m_pCreditsBar = new DRADARIA_ProgressBar(3, CBaseScreen.CREDITS_BAR_WIDTH * App.Scale(), -1);
         m_pCreditsBar.SetCorner(App.Scale(CBaseScreen.LEVEL_BAR_WIDTH), App.Scale(62));
         m_pCreditsBar.SetDescImage("IDB_HUD_ICON_CREDITS");
         m_pCreditsBar.SetDisplayMode(DRADARIA_ProgressBar.eDisplayMode.CURR_FRACTION);
         m_pCreditsBar.SetTextAlign(TextAlign.TEXT_ALIGN_RIGHT);
         m_pCreditsBar.SetCurrValue(DRADARIA_Player.GetInstance().GetCredits());
         AddToFront(m_pCreditsBar);
      }

      if (showBackButton)
      {
          m_pBackButton = new DRADARIA_MenuButton();
          m_pBackButton.SetExtraTouchAreaSize(25*App.Scale());
          AddToFront(m_pBackButton);
          m_pBackButton.setImage("IDB_BUTTON_BACK");
          // The back button is centred vertically in the title image. For example, a 60-pixel
          // title image and a 40-pixel button give y = 30 - 20 = 10.
          m_pBackButton.SetCorner(10 , Window.ImageHeight(m_titleBackgroundImage) / 2 - m_pBackButton.GetHeight() / 2);
          m_pBackButton.setCommand(Commands.CMD_BACK, null, null, null);
          m_pBackButton.SetBlinkingImage("IDB_BUTTON_BACK_ACTIVE_TUTORIAL");
      }

      if (showButtons)
      {
          DRADARIA_MenuButton pOptionsButton = new DRADARIA_MenuButton();
          pOptionsButton.SetExtraTouchAreaSize(15*App.Scale());
          pOptionsButton.setImage("IDB_BUTTON_OPTIONS");
          // The options button is right-aligned 10 scaled pixels from the app's width and centred
          // in the title bar. For example, width 800, scale 1 and a 50-pixel button give x = 740.
          pOptionsButton.SetCorner(WindowApp.Width() -10*App.Scale() - pOptionsButton.GetWidth() , GetTitleBarHeight() / 2 - pOptionsButton.GetHeight() / 2);
          pOptionsButton.setCommand(Commands.CMD_OPTIONS, null, null, null);
          AddToFront(pOptionsButton);
      }
      m_titleTextWindow = new TextWindow(CFontMgr.GetInstance().GetFont(eGameFont.FONT_HEAD_GRAY));
      m_titleTextWindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
      // The title text starts 10 pixels right of the back button when there is one. For example, a
      // button at left 10 and 40 wide gives x = 60.
      if (showBackButton)
      {
          m_titleTextWindow.SetCorner(m_pBackButton.Left() + m_pBackButton.GetWidth() + 10, 0);
      }
      else
      {
          m_titleTextWindow.SetCorner(10, 0);
      }

      
      AddToFront(m_titleTextWindow);
   }

   public override void Dispose()
   {
      base.Dispose();
   }

   public Window GetContentContainter()
   {
      return m_contentWindow;
   }

   public void AddToContentContainer(Window w)
   {
      m_contentWindow.AddToFront(w);
   }

   public int GetTitleBarHeight()
   {
      return m_titleBarHeight;
   }

   public override void Init()
   {
      // Init and Shutdown play the same sound, so opening and closing sound alike.
      App.SoundManager().PlaySound("IDM_MENU_WINDOW_OPEN_CLOSE", false, false);
   }

   public override void Paint(ref ICGraphics2d g)
   {
      // The title strip is tiled across the full width from the top-left corner. The background
      // fills only the area below the title bar, so the two never overlap.
      if (m_fillTitleBackground)
      {
         DrawTileImageHoriz(ref g, m_titleBackgroundImage, 0, 0, Width());
      }
      if (m_fillBackground)
      {
         DrawTileImageRect(ref g, m_backgroundImage.Surface, 0, m_titleBarHeight, Width(), Height() - m_titleBarHeight);
      }
   }

   public override void OnCommand(ref Event e)
   {      
      switch (e.m_cmd)
      {
         // Both back commands close the screen. Clearing the event consumes it, so it does not
         // reach other handlers. Commands not listed here are left untouched.
         case Commands.CMD_BACK:
         case Commands.CMD_PP_EXIT_BACK:
            {
               StartClosing();
               e.Clear();
               break;
            }
      }
   }

   public override void Update()
   {
      // Both bars are checked because they are created together only when the wealth HUD is shown.
      // Without that HUD, Update does nothing.
      if (m_pCreditsBar != null && m_pMoneyBar != null)
      {
         m_pMoneyBar.SetCurrValue(DRADARIA_Player.GetInstance().GetMoney());
         m_pCreditsBar.SetCurrValue(DRADARIA_Player.GetInstance().GetCredits());
      }
   }

   public override void Shutdown()
   {
      App.SoundManager().PlaySound("IDM_MENU_WINDOW_OPEN_CLOSE", false, false);
   }

   /// <summary>
   /// The defaults of -1 skip setting a grid cell, so the splitter can also be used outside a grid
   /// layout. Each call loads its own three images and returns a new window 20 units tall.
   /// </summary>
   public static Window createLineSplitter(int col = -1,int row = -1)
   {
       ImageRes m_ImgSplitterLeft = new ImageRes();
       m_ImgSplitterLeft.Create("SUR_DLG_ITEM_SPLITTER_LEFT");
       ImageRes m_ImgSplitterMiddle = new ImageRes();
       m_ImgSplitterMiddle.Create("SUR_DLG_ITEM_SPLITTER_MIDDLE");
       ImageRes m_ImgSplitterRight = new ImageRes();
       m_ImgSplitterRight.Create("SUR_DLG_ITEM_SPLITTER_RIGHT");

       HorizImageWindow wd = new HorizImageWindow(m_ImgSplitterLeft, m_ImgSplitterMiddle, m_ImgSplitterRight, false);
       if (col > -1 && row > -1)
       {
           wd.SetCellPos(col, row, 1, 1);
       }
       wd.SetDesiredHeight(20);

       return wd;
   }

   public override void OnStartupEasy()
   {
      // The screen fades in from fully transparent to opaque over 0.5 seconds with a cubic
      // ease-out. It is flagged as opening.
      EasyParams e = new EasyParams(this, EasyLib.EMethod.OUT_CUBIC);
      e.SetFullTime(0.5f);
      e.SetOpacity(0.0f, 1.0f);
      StartEasy(ref e, CBaseScreen.FLAG_OPENING);
   }

   /// <summary>
   /// Changing the title also moves it to y = 5 scaled. The constructor placed it at y = 0, so
   /// calling this method shifts the text down. Without a back button, x becomes 20 scaled instead
   /// of the constructor's 10.
   /// </summary>
   public void SetTitleText(XString text)
   {
      m_titleTextWindow.SetText((string)text);
      if (m_pBackButton != null)
      {
          m_titleTextWindow.SetCorner(m_pBackButton.Left() + m_pBackButton.GetWidth() + 10, App.Scale(5));
          
      }
      else
      {
         m_titleTextWindow.SetCorner( App.Scale(20), App.Scale(5));
      }
   }

   private ImageRes m_titleBackgroundImage = new ImageRes();
   private ImageRes m_backgroundImage = new ImageRes();
   private ImageRes m_buttonBack = new ImageRes();

   Window m_contentWindow;
   TextWindow m_titleTextWindow; 

   bool m_fillBackground;
   bool m_fillTitleBackground;
   /// <summary>
   /// This field is protected, so subclasses can read the title bar height directly as well as
   /// through GetTitleBarHeight.
   /// </summary>
   protected int m_titleBarHeight;

   public const int MONEY_BAR_WIDTH = 100;
   public const int CREDITS_BAR_WIDTH = 100;

   public const int LEVEL_BAR_WIDTH = 50;

   public const string BACKGROUND_ID = "IDB_HUD_BACKGROUND";

   protected DRADARIA_ProgressBar m_pMoneyBar;
   protected DRADARIA_ProgressBar m_pCreditsBar;

   protected DRADARIA_MenuButton m_pBackButton;


   #region "Internal Classes"
   /// <summary>
   /// FrameRed is a bordered panel with eight border and corner images around a tiled filler. It is
   /// used here as the backing for the level and wealth HUD.
   /// </summary>
   class FrameRed : InsetPanel
   {
      public FrameRed()
      {
         imgCornerLeftTop.Create("SUR_TITLE_CORNER02_LEFT_TOP");
         imgCornerLeftBottom.Create("SUR_TITLE_CORNER02_LEFT_DOWN");
         imgCornerRightTop.Create("SUR_TITLE_CORNER02_RIGHT_TOP");
         imgCornerRightBottom.Create("SUR_TITLE_CORNER02_RIGHT_DOWN");

         imgBorderLeft.Create("SUR_TITLE_LINE02_LEFT");
         imgBorderRight.Create("SUR_TITLE_LINE02_RIGHT");
         imgBorderTop.Create("SUR_TITLE_LINE01_TOP");
         imgBorderBottom.Create("SUR_TITLE_LINE01_DOWN");

         imgFiller.Create(CBaseScreen.BACKGROUND_ID);
         SetLayoutType(ELayoutType.LT_SIMPLE);

         // The outset is two scaled pixels and keeps the filler inside the border art.
         m_borderOutset = 2 * App.Scale();
      }

      public override void Paint(ref ICGraphics2d g)
      {
         // The filler is drawn first so the border images are painted over its edges.
         DrawTileImageRect(ref g, imgFiller.Surface, m_borderOutset, 2, Width() - m_borderOutset * 2, Height()- m_borderOutset * 2);
         DrawBorderFillRect(ref g, imgBorderLeft, imgCornerLeftTop, imgBorderTop, imgCornerRightTop, imgBorderRight, imgCornerRightBottom, imgBorderBottom, imgCornerLeftBottom, null, 0, 0, Width(), Height());
      }

      int m_borderOutset;
   }
   #endregion
   
}
