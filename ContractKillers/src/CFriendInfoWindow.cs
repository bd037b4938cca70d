/*
 * Builds a friend info screen once in the constructor from nested windows placed by cell
 * positions. A left block holds a user picture beside a column of name text, red separators and a
 * bounties row. A two-by-two status grid holds XP, energy, money and credits bars. A second column
 * holds primary and secondary weapon slots, and a set-bounty button sits at the bottom. The bars
 * read DRADARIA_Player.GetInstance() only during construction, so they show the values from when
 * the screen was built. Paint tiles the background under the title bar and then draws the child
 * windows over it.
 */
using System.Windows;
using com.zenmetor.shared;

public class CFriendInfoWindow : CBaseScreen  //CBasePopUp
{
    // Bar colours, as DRADARIA_NetworkWindow gives its XP and other bars.
    private enum eGameTexture { TEX_DASH_SPRITE1 = (int)DRADARIA_ProgressBar.BarColors.COL_BLUE, TEX_DASH_SPRITE3 = (int)DRADARIA_ProgressBar.BarColors.COL_GREEN }

    // members
    public const int PROGRESS_BAR_WIDTH = 120;
    /// <summary>
    /// Bars with both a maximum and a current value, unlike the money and credits bars.
    /// </summary>
    DRADARIA_ProgressBar m_pXPBar;
    DRADARIA_ProgressBar m_pEnergyBar;

    DRADARIA_WeaponButton m_pWeaponSlot1;
    DRADARIA_WeaponButton m_pWeaponSlot2;
    DRADARIA_WeaponButton m_pGearSlot1;
    DRADARIA_WeaponButton m_pGearSlot2;

    DRADARIA_PlayerInfoPanel m_pPlayerInfoPanel;
    /// <summary>
    /// Created from BACKGROUND_ID and tiled below the title bar in Paint.
    /// </summary>
    private ImageRes m_backgroundImage = new ImageRes();
    //-----------------------
    public CFriendInfoWindow()
        : base(false, false, true, false, true)
    {
        SetTitleText((XString)ResString("IDS_TITLE_FRIEND_INFO"));
        m_backgroundImage.Create(BACKGROUND_ID);

        CFontMgr fontMgr = CFontMgr.GetInstance();
        CFont fontSubTxt = fontMgr.GetFont(eGameFont.FONT_TEXT);
        CFont fontSubTxtW = fontMgr.GetFont(eGameFont.FONT_WHITE);
        CFont fontSkillsBig = fontMgr.GetFont(eGameFont.FONT_STATUS_17_GREY);
        CFont fontSkillsBigRed = fontMgr.GetFont(eGameFont.FONT_STATUS_17_RED);
        CFont fontSkillsHuge = fontMgr.GetFont(eGameFont.FONT_NAMES_28_WHITE);

        // Left block: the picture sits in column 0 across six rows, beside a column of six cells
        // at column 1.
        Window wnd = new Window(false);
        Window pWnd = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_BOUNTY_MENU_FRIEND_USER_PIC"));
        pWnd.SetAlign((int)TextAlign.TEXT_ALIGN_CENTER);
        pWnd.SetCellPos(0, 0, 1, 6);
        wnd.AddToFront(pWnd);
        
        // Empty windows fill the first and last cells of column 1.
        pWnd = new Window(false);
        pWnd.SetCellPos(1, 0, 1, 1);
        wnd.AddToFront(pWnd);
        pWnd = new TextWindow((XString)"FREDDY KRUGER LVL 30", fontSkillsBig);
        pWnd.SetAlign((int)TextAlign.TEXT_ALIGN_CENTER);
        pWnd.SetCellPos(1, 1, 1, 1);
        pWnd.SetPercentHeight(30);
        wnd.AddToFront(pWnd);

        pWnd = new SeparateLineRed();
        pWnd.SetAlign((int)TextAlign.TEXT_ALIGN_CENTER);
        pWnd.SetPercentWidth(80);
        pWnd.SetPercentHeight(2);
        pWnd.SetCellPos(1, 2, 1, 1);
        wnd.AddToFront(pWnd);
        
        pWnd = new WindowTransparent();
        pWnd.SetAlign((int)TextAlign.TEXT_ALIGN_CENTER);
        pWnd.SetPercentWidth(80);
        pWnd.SetHeightByContent();
        pWnd.SetCellPos(1, 3, 1, 1);
        // A single-row grid: an empty cell, the bounties label, then the bounties value.
        Window pSubWnd = new Window(false);
        pSubWnd.SetCellPos(0, 0, 1, 1);
        pWnd.AddToFront(pSubWnd);
        pSubWnd = new TextWindow((XString)ResString("IDS_MENU_FRIEND_BOUNTIES"), fontSkillsBigRed);
        pSubWnd.SetAlign((int)(ALIGN_TOP | ALIGN_HCENTER));
        pSubWnd.SetCellPos(1, 0, 1, 1);
        pWnd.AddToFront(pSubWnd);
        pSubWnd = new TextWindow((XString)"60", fontSkillsBigRed);
        pSubWnd.SetAlign((int)(ALIGN_TOP | ALIGN_HCENTER));
        pSubWnd.SetCellPos(2, 0, 1, 1);
        pWnd.AddToFront(pSubWnd);
        wnd.AddToFront(pWnd);
        pWnd = new SeparateLineRed();
        pWnd.SetAlign((int)TextAlign.TEXT_ALIGN_CENTER);
        pWnd.SetPercentWidth(80);
        pWnd.SetPercentHeight(2);
        pWnd.SetCellPos(1, 4, 1, 1);
        wnd.AddToFront(pWnd);
        pWnd = new Window(false);
        pWnd.SetCellPos(1, 5, 1, 1);
        wnd.AddToFront(pWnd);

        
        Window wnd2 = new Window(false);

        // #weapons
        pWnd = new TextWindow((XString)ResString("IDS_MENU_WEAPON_PRIMARY"), fontSkillsHuge);
        pWnd.SetAlign((int)TextAlign.TEXT_ALIGN_LEFT);
        // Spacing of 10 scaled by App.Scale(), so it grows with screen scale.
        pWnd.SetOutsetSpacing(0, 0, 0, 10 * App.Scale());
        pWnd.SetPercentHeight(15);
        // Labels and slots alternate down column 0: primary label, primary slot, secondary label,
        // secondary slot.
        wnd2.AddToFront(pWnd, 0, 0);
        m_pWeaponSlot1 = new DRADARIA_WeaponButton(0, 0, false, false, 0);
        wnd2.AddToFront(m_pWeaponSlot1,0,1);
        
        pWnd = new TextWindow((XString)ResString("IDS_MENU_WEAPON_SECONDARY"), fontSkillsHuge);
        pWnd.SetAlign((int)TextAlign.TEXT_ALIGN_LEFT);
        pWnd.SetOutsetSpacing(0, 0, 0, 10 * App.Scale());
        pWnd.SetPercentHeight(15);
        wnd2.AddToFront(pWnd, 0, 2);
        m_pWeaponSlot2 = new DRADARIA_WeaponButton(0, 1, false, false, 0);
        wnd2.AddToFront(m_pWeaponSlot2, 0, 3);
        
        // ---- gaze ---
        Window statusWnd = new Window(false);
        
        //==================================================
        m_pXPBar = new DRADARIA_ProgressBar ( (int) eGameTexture.TEX_DASH_SPRITE3, (int) (PROGRESS_BAR_WIDTH * App.Scale ()), -1 );
        // The XP bar fills toward the XP needed for the next level.
        m_pXPBar.SetMaxValue ( DRADARIA_Player.GetInstance().GetXpForNextLvl() );
        m_pXPBar.SetCurrValue ( DRADARIA_Player.GetInstance().GetXp () );
        m_pXPBar.SetDescImage ( "IDB_HUD_ICON_EXP" );
        // Status grid: XP at (0,0), energy at (1,0), money at (0,1), credits at (1,1).
        statusWnd.AddToFront ( m_pXPBar , 0 , 0 );
         
        m_pEnergyBar = new DRADARIA_ProgressBar ( (int) eGameTexture.TEX_DASH_SPRITE1, (int) (PROGRESS_BAR_WIDTH * App.Scale ()), -1 );
        m_pEnergyBar.SetMaxValue ( DRADARIA_Player.GetInstance().GetMaxEnergy () );
        m_pEnergyBar.SetCurrValue ( DRADARIA_Player.GetInstance().GetEnergy () );
        m_pEnergyBar.SetDescImage ( "IDB_HUD_ICON_ENERGY" );
        statusWnd.AddToFront ( m_pEnergyBar , 1 , 0 );
         
        m_pMoneyBar = new DRADARIA_ProgressBar ( (int) eGameTexture.TEX_DASH_SPRITE1 , (int) (PROGRESS_BAR_WIDTH * App.Scale ()), -1 );
        // Money and credits bars show only a right-aligned amount and get no maximum.
        m_pMoneyBar.SetDisplayMode ( DRADARIA_ProgressBar.DisplayMode.MONEY );
        m_pMoneyBar.SetTextAlign ( TextAlign.TEXT_ALIGN_RIGHT );
        m_pMoneyBar.SetCurrValue ( DRADARIA_Player.GetInstance().GetMoney() );
        m_pMoneyBar.SetDescImage ( "IDB_HUD_ICON_MONEY" );
        statusWnd.AddToFront ( m_pMoneyBar, 0 , 1 );
         
        m_pCreditsBar = new DRADARIA_ProgressBar( (int) eGameTexture.TEX_DASH_SPRITE1 , (int) (PROGRESS_BAR_WIDTH * App.Scale ()), -1 );
        m_pCreditsBar.SetDisplayMode ( DRADARIA_ProgressBar.DisplayMode.MONEY );
        m_pCreditsBar.SetTextAlign ( TextAlign.TEXT_ALIGN_RIGHT );
        m_pCreditsBar.SetCurrValue ( DRADARIA_Player.GetInstance().GetCredits() );
        m_pCreditsBar.SetDescImage ( "IDB_HUD_ICON_CREDITS" );
        statusWnd.AddToFront ( m_pCreditsBar, 1 , 1 );

        //==================================================

        wnd.SetCellPos ( 0 , 0, 1, 1 );
        // Status grid goes beneath the left block; the weapons column at (1,0) spans both rows to
        // their right at 42% width.
        statusWnd.SetCellPos ( 0 , 1, 1, 1 );

        wnd2.SetCellPos ( 1 , 0, 1, 2 );
        wnd2.SetHeightByContent();
        wnd2.SetPercentWidth ( 42 );
        
        statusWnd.SetHeightByContent();
        statusWnd.SetPercentHeight ( 35 );
        wnd.SetHeightByContent();
        wnd.SetWidthByContent();

        Window wndTotal = new Window ( false ) ;
        wndTotal.AddToFront ( wnd );
        wndTotal.AddToFront ( statusWnd );
        wndTotal.AddToFront( wnd2 );
        // Offset by the title bar height plus 5 so the content clears the title bar.
        wndTotal.SetOutsetSpacing ( m_titleBarHeight + 5, 0, 0, 20 );
        wndTotal.SetPercentHeight ( 60 );
        AddToFront ( wndTotal );
        
        // Aligned to the bottom centre of the screen itself, outside wndTotal.
        DRADARIA_MenuButton pSetBountyButton = new DRADARIA_MenuButton ( );
        pSetBountyButton.SetLayoutType ( Window.ELayoutType.LT_ALIGN );
        pSetBountyButton.setImage ( "IDB_BUTTON_SET_BOUNTY" ); 
        pSetBountyButton.SetCaption ( "IDS_BUTTON_SET_BOUNTY" );
        pSetBountyButton.SetAlign ( (int)(ALIGN_BOTTOM | ALIGN_HCENTER) ); 
        AddToFront ( pSetBountyButton );
    }
    
    public override void OnCommand ( ref Event e )  
    {
        // This screen handles no commands itself and forwards them all to the base class.
        base.OnCommand( ref e ); //propogate commands ..
    }
    
    // overriden methods
    public override void Update ()
    {
        base.Update ();
    }
    
    public override void OnClosed ()
    {
    }
    
    //------------------------------------------
  
    public override void Paint (ref com.zenmetor.shared.ICGraphics2d g)
    {
        // Covers the area from the title bar down to the bottom edge before the children draw on
        // top.
        DrawTileImageRect(ref g, m_backgroundImage.Surface, 0, m_titleBarHeight, Width(), Height() - m_titleBarHeight);

        base.Paint(ref g);
    }
}
