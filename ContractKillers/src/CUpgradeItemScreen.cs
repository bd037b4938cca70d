/*
 * A weapon upgrade screen for one slot: it shows the weapon's image, three UpgradeBar rows
 * (damage, accuracy, drift) and a weapon panel. Pressing a bar's button spends from tempMoney and
 * tempCredits, copies of the player's balances taken at construction, and only records the
 * purchase with StackUpgrade. Closing with a non-empty stack opens a confirmation; its OK command
 * runs MakeUpgrades, which charges the player and raises the weapon's upgrade levels, while Cancel
 * closes and drops the stack. Only type 0, weapons, is handled by the slot lookups.
 */
using com.zenmetor.shared;

public class CUpgradeItemScreen : CBaseScreen
{
    public static SScreenAdaptingConstant MARGIN_WEAPON_PANEL = new SScreenAdaptingConstant(2, 4, -1);
    public static SScreenAdaptingConstant MARGIN_UPGRADE_PANEL = new SScreenAdaptingConstant(7, 14, -1);
    public static SScreenAdaptingConstant MARGIN_UPGRADE_CAPTION = new SScreenAdaptingConstant(10, 20, -1);
    public static SScreenAdaptingConstant MARGIN_UPGRADE_INDICATOR = new SScreenAdaptingConstant(2, 4, -1);
    public static SScreenAdaptingConstant MARGIN_UPGRADE_BUTTON = new SScreenAdaptingConstant(10, 20, -1);

    private ImageWindow m_weaponImageWindow;
    private int m_type = 0;
    private int m_slot = 0;

    /// <summary>
    /// Working balances: UpgradeBar deducts from these when a purchase is stacked, while the
    /// player's real balances change only in MakeUpgrades.
    /// </summary>
    public int tempMoney ;
    public int tempCredits ;

    private void SetImageItem(int id)
    {
        // The image window is filled in the constructor, so this must run only after
        // createWeaponImage has set m_weaponImageWindow.
        ICRenderSurface surface = App.WeaponsManager().getWeaponById(id).getBigImage();

        m_weaponImageWindow.SetImage(surface);
    }


    private int GetCurrentItemInSlotId()
    {
        if (m_type == 0 /* weapons */)
        {
            // Slot 0 maps to the first weapon and any other slot to the second; every non-weapon
            // type falls through to id 0.
            return m_slot == 0 ? App.DGH().GetGamePlayManager().GetWeapon01().getId() : App.DGH().GetGamePlayManager().GetWeapon02().getId();
        }
        return 0;
    }
	
	bool ItemAvailable(int i)
	{
		if(m_type == 0)
		{
			// Only type 0 consults the weapons manager; any other type reports unavailable.
			bool mIsAvailable = App.WeaponsManager().getItemById(i).isAvailable();
			return mIsAvailable;
		}
	
		return false;
	}

    

    private void CreateUpgradeBars ()
    {
        // background:
        Window wndBckgTD = ServiceWindows.createTD (null, ServiceWindows.CONTENT_BY_HEIGHT);
        ImageWindow wnd = new ImageWindow(ImageWindow.EFillType.FT_CONTENT, new ImageRes(BACKGROUND_ID));
        wndBckgTD.AddToFront (wnd);
        wnd.SetAlign (64);
        
        // frame:
        HorizImageWindow wnd1 = new HorizImageWindow(new ImageRes("SUR_DLG_ITEM_SPLITTER_LEFT" ), new ImageRes("SUR_DLG_ITEM_SPLITTER_MIDDLE"), new ImageRes("SUR_DLG_ITEM_SPLITTER_RIGHT"), false);
        wndBckgTD.AddToFront (wnd1);
        wnd1.SetAlign(9);
        
        UpgradeBar bar ;
        int posY = 0;
		// posY++ places the three bars in rows 0, 1 and 2; each bar looks up the weapon for m_slot
		// on its own.
		wndBckgTD.AddToFront (ServiceWindows.createTD (bar = new UpgradeBar(this,UpgradeBar.TYPE.DAMAGE, m_slot), 0, posY++, ServiceWindows.CONTENT_BY_HEIGHT));
		wndBckgTD.AddToFront (ServiceWindows.createTD (bar = new UpgradeBar(this,UpgradeBar.TYPE.ACCURANCY, m_slot), 0, posY++, ServiceWindows.CONTENT_BY_HEIGHT));
		wndBckgTD.AddToFront (ServiceWindows.createTD (bar = new UpgradeBar(this,UpgradeBar.TYPE.DRIFT, m_slot), 0, posY++, ServiceWindows.CONTENT_BY_HEIGHT));
        
        // frame:
        HorizImageWindow wnd2 = new HorizImageWindow(new ImageRes("SUR_DLG_ITEM_SPLITTER_LEFT" ), new ImageRes("SUR_DLG_ITEM_SPLITTER_MIDDLE"), new ImageRes("SUR_DLG_ITEM_SPLITTER_RIGHT"), false);
		wndBckgTD.AddToFront (wnd2);
        wnd2.SetAlign(17);
        
        wndBckgTD.SetAlign (17);
		wndBckgTD.SetOutsetSpacing ((int)MARGIN_UPGRADE_PANEL, 0);

		// add to scene
		AddToFront (wndBckgTD);
    }


    ImageRes m_backgroundImage = new ImageRes();

    public override void Paint(ref ICGraphics2d g)
    {
        // The background is tiled over the whole screen before base painting so child windows draw
        // over it.
        DrawTileImageRect(ref g, m_backgroundImage.Surface, 0, 0, Width(), Height());
        // call base paint
        base.Paint(ref g);
    }

    public override void OnCommand(ref Event e)
    {
        if (198031201 == e.m_cmd)
        {
            // The image is re-read from whichever weapon currently occupies the slot.
            SetImageItem(GetCurrentItemInSlotId ());
        }
        else if ( 0x5F523CD9 == e.m_cmd || 0x97204784 == e.m_cmd )
        {
            // With nothing stacked there is nothing to confirm, so the screen closes; otherwise
            // the dialog's OK and Cancel send EventId_UpgadeSave and EventId_UpgadeCancel back to
            // this method.
            if ( m_upgradesStack.Size() == 0 )
            {
    	        this.StartClosing ();
	        }
	        else
	        {
		        CDialogWindow wndConfirm = new CDialogWindow (true);
		        wndConfirm.SetTitleText (ResString ("IDS_DIALOG_TITLE_WARNING"));
		        wndConfirm.SetMessageText (ResString("IDS_UPGRADES_CONFIRMATION"), null);
		        wndConfirm.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
		        wndConfirm.SetButtonsCommands (GlobalEventIds.EventId_UpgadeSave, GlobalEventIds.EventId_UpgadeCancel, 0xFFFFFFFF);
		        AddModal (wndConfirm);
	        }
	        // event is processed
	        e.Clear ();
        }
        else if ( GlobalEventIds.EventId_UpgadeSave == e.m_cmd )
        {
            // Upgrades are applied before closing so the player's charges and the weapon's levels
            // take effect.
            MakeUpgrades();
            StartClosing ();
            e.Clear ();
        }
        else if ( GlobalEventIds.EventId_UpgadeCancel == e.m_cmd )
        {
            // Closes without MakeUpgrades, so the player's balances and the weapon's levels stay
            // as they were.
            StartClosing ();
            e.Clear ();
        }
        
        // call base implementation
        base.OnCommand(ref e);
    }
    
    
    
    /// <summary>
    /// The bars show the temporary balances, that is, what is left after the purchases stacked so
    /// far.
    /// </summary>
    public override void Update ()
    {
        //Global update of window content
        m_pCreditsBar.SetCurrValue(tempCredits);
        m_pMoneyBar.SetCurrValue(tempMoney );
    }

    /// <summary>
    /// Each button press adds one element for a single level step, so one stat can appear several
    /// times in the stack.
    /// </summary>
    public void StackUpgrade(UpgradeBar.TYPE type, CDH_Weapon weapon, int priceCredits, int priceMoney)
    {
        SStackUpgradeElem inf = new SStackUpgradeElem();
	    inf.type        = type;
	    inf.weapon      = weapon;
	    inf.priceCredits = priceCredits;
	    inf.priceMoney   = priceMoney;
        m_upgradesStack.AddElement(inf);
    }

    public void MakeUpgrades ()
    {
        // Elements are applied in the order stacked: each charges its recorded money and credit
        // prices, raises the matching stat by one level and saves the weapon; two damage purchases
        // therefore give two damage levels and two saves.
        for (int i =0; i < m_upgradesStack.Size(); i++)
        {
	        UpgradeBar.TYPE type = m_upgradesStack[i].type;
            CDH_Weapon weapon = m_upgradesStack[i].weapon;

	        DRADARIA_Player.GetInstance().ReduceMoney (m_upgradesStack[i].priceMoney );
	        DRADARIA_Player.GetInstance().ReduceCredits (m_upgradesStack[i].priceCredits );
	        if ( UpgradeBar.TYPE.DAMAGE == type )
	        {
		        weapon.IncreaseDamageUpgrade (  );
	        }
	        else if ( UpgradeBar.TYPE.ACCURANCY == type )
	        {
		        weapon.IncreaseEffectiveRangeUpgrade (  );
	        }
	        else if ( UpgradeBar.TYPE.DRIFT == type )
	        {
		        weapon.IncreaseWanderAmountUpgrade (  );
	        }
	        weapon.Save (true );

        }
    }

	private CVector<SStackUpgradeElem> m_upgradesStack = new CVector<SStackUpgradeElem>();


    /// <summary>
    /// The weapon image window must exist before SetImageItem, and the temporary balances are read
    /// from the player last and shown in the money and credits bars.
    /// </summary>
    public CUpgradeItemScreen(int type,int slot) : base(true, false, true, false, true)
    {        
        m_type = type;
        m_slot = slot;
	    SetTitleText (ResString ("IDS_MENU_UPGRADE"));
        Window centratedWindow = new Window (false);centratedWindow.SetLayoutType (Window.ELayoutType.LT_CELL);
		AddToFront (CMainItemScreen.createWeaponImage(ref m_weaponImageWindow));
		SetImageItem(GetCurrentItemInSlotId ());

		centratedWindow.AddToFront(CBaseScreen.createLineSplitter());

		AddToFront (centratedWindow);
        
        m_backgroundImage.Create(BACKGROUND_ID);
        CreateUpgradeBars ();
        Window wndWeaponPanel = new WeaponPanel(this.m_slot);

		AddToFront (wndWeaponPanel);
        // Top spacing is the title bar height plus 23 times the margin: a 40 px title bar and a
        // margin of 2 give 86.
        wndWeaponPanel.SetOutsetSpacing(GetTitleBarHeight() + 23 * (int)MARGIN_WEAPON_PANEL, 0, 0, (int)MARGIN_WEAPON_PANEL);

        tempMoney= DRADARIA_Player.GetInstance().GetMoney();
        tempCredits = DRADARIA_Player.GetInstance().GetCredits();
        m_pMoneyBar.SetCurrValue(tempMoney );
        m_pCreditsBar.SetCurrValue(tempCredits );
    }


    /// <summary>
    /// One row for one stat: caption, a strip of level indicators and a price button; it keeps the
    /// weapon's upgrade list for that stat and the level reached so far, including levels stacked
    /// on this screen.
    /// </summary>
    public class UpgradeBar : WindowTransparent
    {
		public enum TYPE {DAMAGE=0, ACCURANCY, DRIFT};
	    private TYPE                            m_type;
	    private int                             m_slot;
	    private CVector<CDH_Weapon.Upgrade>     m_upgrades;
        private int                             m_numberUpgrade;
	    private Window                     		m_wndIndicatorsTD;
        private Button                          m_wndButton;
        private CUpgradeItemScreen              m_upgradeWindow;

	
        public UpgradeBar(CUpgradeItemScreen upgradeWindow, TYPE type, int slot)
	    {
	        
            m_type = type;
            m_slot = slot;
            m_wndButton = null;
            m_upgradeWindow = upgradeWindow;
		    Window padded;
		    CDH_Weapon pWeapon = m_slot == 0 ? App.DGH().GetGamePlayManager().GetWeapon01() : App.DGH().GetGamePlayManager().GetWeapon02();
			// If the slot has no weapon the bar returns before building any children, leaving
			// m_upgrades unset.
			if ( !GlobalFunctions.CHECK(pWeapon != null, "Invalid CDH_Weapon ptr") ) return;
			
		    // init number
			InitUpgradeNumber(pWeapon);
			InitUpgrades(pWeapon);
		    // caption:

			Window wnd;
		    int pos = 0;
	        wnd = new TextWindow ((type == TYPE.DAMAGE) ? ("DAMAGE") : ((type == TYPE.ACCURANCY) ? ("ACCURACY") : ("DRIFT")), ServiceWindows.DLG_NAMES_28_WHITE);
        	wnd.SetAlign (34);wnd.SetOutsetSpacing(0, (int)MARGIN_UPGRADE_CAPTION, 0, 0);
        	// The caption cell takes a quarter of the application width.
        	padded =  ServiceWindows.createTD(wnd,pos++, 0, ServiceWindows.CONTENT_BY_HEIGHT);padded.SetDesiredWidth(WindowApp.Width () / 4);this.AddToFront (padded);

        	// indicators:
        	padded = ServiceWindows.createTD(m_wndIndicatorsTD = ServiceWindows.createTD (null, ServiceWindows.CONTENT_BY_BOTH),pos++, 0, ServiceWindows.CONTENT_BY_BOTH);m_wndIndicatorsTD.SetAlign (36);
        	this.AddToFront (padded);
        	SetIndicators ();

        	// button:
        	m_wndButton = new Button((int)m_type);m_wndButton.SetAlign (34);
      		m_wndButton.SetOutsetSpacing((int)MARGIN_UPGRADE_BUTTON / 4, 2 * (int)MARGIN_UPGRADE_BUTTON, (int)MARGIN_UPGRADE_BUTTON / 4, (int)MARGIN_UPGRADE_BUTTON / 4);
       	    padded = ServiceWindows.createTD(m_wndButton,pos++, 0, ServiceWindows.CONTENT_BY_HEIGHT);
        	this.AddToFront (padded);
       	    SetPrice ();

		    ServiceWindows.SetSizesByContent (this,ServiceWindows.CONTENT_BY_HEIGHT);
        }

	    public override void OnCommand (ref Event e)
	    {
	        // Every bar sees the button command, which carries the bar type in m_params[0]; only
	        // the matching bar buys, then rebuilds its indicators and price and sends a tunnel
	        // command before clearing the event.
	        if ( 0x209106D9  == e.m_cmd && m_type == (TYPE)e.m_params[0] )
		    {
		        UpgradeWeapon ();
		        SetIndicators ();
		        SetPrice ();
		        WindowApp.HandleTunnelCommand (0x940BC663, null, null, null);
		        e.Clear ();
		    }
	    }

		/// <summary>
		/// Level 0 gets no indicator: for a list of N upgrades it draws a left cap in cell 0, cells
		/// 1 to N-1 lit while the level is at least i, and a right cap in cell N. With N = 4 and
		/// level 2: cap, on, on, off, cap. A list of one or none draws nothing.
		/// </summary>
		void SetIndicators ()
        {	
		    m_wndIndicatorsTD.CloseChilds ();
		    if ( 1 < m_upgrades.Size () ) 
            {
		        Window indicator = new ImageWindow ( ImageWindow.EFillType.FT_SINGLE, new ImageRes ( "SUR_UPG_INDICATOR_LEFT" ) );
		        indicator.SetCellPos (0, 0, 1, 1);
		        m_wndIndicatorsTD.AddToFront (indicator);
		    }
	        
	        for ( int i = 1; i < m_upgrades.Size (); i ++ )
            {
	            Window indicator = new ImageWindow ( ImageWindow.EFillType.FT_SINGLE, new ImageRes ( m_numberUpgrade < i ? ( "SUR_UPG_INDICATOR_OFF" ) : ( "SUR_UPG_INDICATOR_ON" ) ) );
		        indicator.SetCellPos (i, 0, 1, 1);
		        m_wndIndicatorsTD.AddToFront (indicator);
	        }
	        if ( 1 < m_upgrades.Size () )
            {
		        Window indicator = new ImageWindow ( ImageWindow.EFillType.FT_SINGLE, new ImageRes ( "SUR_UPG_INDICATOR_RIGHT" ) );
		        indicator.SetCellPos (m_upgrades.Size (), 0, 1, 1);
		        m_wndIndicatorsTD.AddToFront (indicator);
	        }
        }
	
		void SetPrice ()
        {
		    if ( m_wndButton != null )
		    {
		        // The next level is m_numberUpgrade + 1; once that is past the list the button
		        // shows no price. With 4 upgrades and level 3, 4 >= 4 clears it.
		        if ( m_numberUpgrade + 1 >= m_upgrades.Size () )
			        m_wndButton.SetPrice (null );
		        else
			        m_wndButton.SetPrice (m_upgrades.ElementAt (m_numberUpgrade + 1) );
		    }
        }
	
	    void UpgradeWeapon()
	    {
		    if ( m_numberUpgrade >= m_upgrades.Size () - 1 )
			    return;
		    CDH_Weapon pWeapon = m_slot == 0 ? App.DGH().GetGamePlayManager().GetWeapon01() : App.DGH().GetGamePlayManager().GetWeapon02();
			if ( !GlobalFunctions.CHECK(pWeapon != null, "Invalid CDH_Weapon ptr") ) 
				return;
			int cred = m_upgrades.ElementAt (m_numberUpgrade+1).priceCredits ;
			int mon  = m_upgrades.ElementAt (m_numberUpgrade+1).pricePoints ;

			// Only positive prices are checked, each against its own temporary balance; an upgrade
			// may cost both.
			if ( cred > 0 )
			{
			    if ( m_upgradeWindow.tempCredits < cred )
				    return;
			}
			if ( mon  > 0 )
			{
			    if ( m_upgradeWindow.tempMoney   < mon  )
				    return;
			}
			// Deductions hit only the screen's temporary balances; the player is charged later in
			// MakeUpgrades.
			m_upgradeWindow.tempCredits -= cred ;
			m_upgradeWindow.tempMoney   -= mon  ;

		    App.SoundManager().PlaySound ("IDM_MENU_PURCHASE_COMPLETE", false);

		    m_upgradeWindow.StackUpgrade (m_type, pWeapon, cred, mon);
		    App.SoundManager().PlaySound ("IDM_MENU_WEAPON_SMITH", false);

		    // The weapon's own level is unchanged until MakeUpgrades; this counter only drives the
		    // indicators and the next price.
		    m_numberUpgrade++;
	    }
	
	    void InitUpgradeNumber (CDH_Weapon weapon)
	    {
		    // Reads the weapon's current level for this bar's stat; the indicators and next price
		    // are counted from it.
		    if ( (int)m_type == (int)TYPE.DAMAGE )
		    {
			    m_numberUpgrade = weapon.DamageUpgrade ();
		    }
		    else if ( TYPE.ACCURANCY == m_type )
		    {
			    m_numberUpgrade = weapon.EffectiveRangeUpgrade ();
		    }
		    else if ( TYPE.DRIFT == m_type )
		    {
			    m_numberUpgrade = weapon.WanderAmountUpgrade ();
		    }
	    }
	
		void InitUpgrades (CDH_Weapon weapon)
	    {
		    // The list for the stat; its element at index level + 1 is the next purchase.
		    if ( (int)m_type == (int)TYPE.DAMAGE )
		    {
			    m_upgrades = weapon.UpgradesDamage ();
		    }
		    else if ( TYPE.ACCURANCY == m_type )
		    {
			    m_upgrades = weapon.UpgradesEffectiveRange ();
		    }
		    else if ( TYPE.DRIFT == m_type )
		    {
			    m_upgrades = weapon.UpgradesWanderAmount ();
		    }
	    }

        private class Button : DRADARIA_Button
	    {
		    private ImageWindow m_wndBckg;
		    private Window m_wndPriceTD;

		    public Button(int type)
		    {
			    m_wndPriceTD = null;
			    SetLayoutType (ELayoutType.LT_ALIGN);
			    // The bar type is passed with the command; UpgradeBar.OnCommand compares it with
			    // m_params[0] to pick the row.
			    setCommand(0x209106D9 ,type);
			    ServiceWindows.SetSizesByContent (this,ServiceWindows.CONTENT_BY_BOTH);
			    AddToFront (m_wndBckg = new ImageWindow (ImageWindow.EFillType.FT_SINGLE, new ImageRes ("SUR_SHOP_MONEY_BUTTON")) );

			    Window wnd;
			    m_wndPriceTD = new WindowTransparent ();
			    wnd = m_wndPriceTD;
				AddToFront (wnd);m_wndPriceTD.SetAlign(64);

		    }


		    public void SetPrice (CDH_Weapon.Upgrade upgrade)
		    {
			    // Old price widgets are removed first; a null upgrade leaves only the background,
			    // whose image keeps its last choice.
			    m_wndPriceTD.CloseChilds ();
			    if ( upgrade == null )
			    {
				    return;
			    }

			    Window wnd = null;
			    int pos = 0;


			    // A non-zero credits price selects card art and shows priceCredits; otherwise
			    // money art and pricePoints are shown.
			    bool isCredits = 0 != upgrade.priceCredits ;
			    m_wndBckg.SetImage (new ImageRes (isCredits ? ("SUR_SHOP_CARD_BUTTON") : ("SUR_SHOP_MONEY_BUTTON")));

			    // icon:
			    m_wndPriceTD.AddToFront (ServiceWindows.createTD (wnd = new ImageWindow (ImageWindow.EFillType.FT_SINGLE, 
						    new ImageRes (isCredits ? ("SUR_ICON_CARD_BUTTON") : ("SUR_ICON_MONEY_BUTTON"))), 
						    pos++, 0, ServiceWindows.CONTENT_BY_BOTH));
			    wnd.SetAlign (36);
			    // caption:
			    m_wndPriceTD.AddToFront (ServiceWindows.createTD (wnd = new TextWindow (new XString(isCredits ? upgrade.priceCredits : upgrade.pricePoints) , ServiceWindows.DLG_NAMES_28_WHITE), 
						    pos++, 0, ServiceWindows.CONTENT_BY_BOTH));
		        wnd.SetAlign (36);
		        // icon:
		        m_wndPriceTD.AddToFront (ServiceWindows.createTD (wnd = new ImageWindow (ImageWindow.EFillType.FT_SINGLE, 
						    new ImageRes ("SUR_ICON_UPGRADE_BUTTON")), 
						    pos++, 0, ServiceWindows.CONTENT_BY_BOTH));
		        wnd.SetAlign (36);
		    }
	    }
    }

    /// <summary>
    /// One pending purchase, recorded by StackUpgrade and applied by MakeUpgrades.
    /// </summary>
    private class SStackUpgradeElem
    {
        public UpgradeBar.TYPE type;
        public CDH_Weapon weapon;
        public int priceMoney;
        public int priceCredits;
    }
    
}
