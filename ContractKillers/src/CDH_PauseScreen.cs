/// <summary>
/// Implements a modal pause screen that adds a settings window and flips the HUD button setting
/// when built, flipping it back on close. Its state machine builds menus for the pause list,
/// cheats, options and exit confirmation. A main-menu selection is looked up by index in
/// m_pauseMenuItems, the array passed to that menu, so both must match. Continue, a back interrupt
/// and either of two commands raise interrupt 2. Return to GPS and a confirmed exit raise interrupt
/// 1, and isWasExitToGPS tells them apart. Other items push substates, which pop on back; the exit
/// confirmation also pops on No.
/// </summary>
public class CDH_PauseScreen : CDH_SoftkeysScreen
{
	public CDH_PauseScreen(bool fromGameplay, bool canReturnToGPS)
	{
		settingsWindow = new CSettingsWindow(fromGameplay, canReturnToGPS);
		settingsWindow.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		settingsWindow.SetAlign(36);
		AddModal(settingsWindow);
		m_pauseMenuItems = canReturnToGPS ? PAUSE_MENU_ITEMS_WITH_RETURN : PAUSE_MENU_ITEMS;
		m_pauseMenuItemsCount = canReturnToGPS ? PAUSE_MENU_ITEMS_WITH_RETURN_COUNT : PAUSE_MENU_ITEMS_COUNT;

		
		App.Settings().SetHUDButtonEnabled(!App.Settings().IsHUDButtonEnabled());
	}

	public override bool ShouldBeModal()
	{
		return true;
	}

	public bool isWasExitToGPS()
	{
		return m_bExitToGPS;
	}

	public override void OnClosed()
	{
		App.Settings().SetHUDButtonEnabled(!App.Settings().IsHUDButtonEnabled());
	}

	public override SoftkeysContainer PopulateSofkeys()
	{
		return new SoftkeysContainer(this);
	}

	public override void OnCreateState(out Window pOut, int id)
	{
		Window res = null;
		switch (id)
		{
			case (int)eState.STATE_MAIN_WINDOW:
				{
					CDH_MenuScreen pMenu = new CDH_MenuScreen();
					pMenu.setTitleDelayed("IDS_PAUSE_MENU");
					// The main menu reads m_pauseMenuItems, which the constructor picks according
					// to whether a return to GPS is offered.
					pMenu.setMenuItems(ref m_pauseMenuItems, m_pauseMenuItemsCount);
					res = pMenu;
				}
				break;
            case (int)eState.STATE_CHEAT_WINDOW:
                {
                    CDH_MenuScreen pMenu = new CDH_MenuScreen();
                    pMenu.setTitleDelayed("IDS_MENU_CHEAT");
                    pMenu.setMenuItems(ref CHEAT_MENU_ITEMS, CHEAT_MENU_ITEMS.Length);
                    res = pMenu;
                } 
                break;
            case (int)eState.STATE_OPTIONS:
                {
                    CDH_OptionsScreen pOptions = new CDH_OptionsScreen();
					res = pOptions;
                }
                break;

            case (int)eState.STATE_EXIT_CONFIRM:
				{
					CDH_MenuScreen pMenu = new CDH_MenuScreen();
					pMenu.setBackButton(false);
					pMenu.setTitleDelayed("IDS_EXIT_MENU");
					pMenu.setMenuItems(ref EXIT_CONFIRM_MENU_ITEMS, EXIT_CONFIRM_MENU_ITEMS.Length);
					res = pMenu;
				}
                break;
			case (int)eState.STATE_NONE:
				break;
		}
		pOut = res;
	}

	public override void OnStateInterrupt(int id, Window pWindow)
	{
		switch (id)
		{
			case (int)eState.STATE_MAIN_WINDOW:
				switch (pWindow.GetInterrupt())
				{
					case 1:                 
						string selItem = m_pauseMenuItems[((CDH_MenuScreen)pWindow).getSelection()];
						if (GlobalFunctions.RESID_IS_EQUAL(selItem, "IDS_MENU_CONTINUE"))
						{
							SetInterrupt(2);      
						}
                        else if (GlobalFunctions.RESID_IS_EQUAL(selItem, "IDS_MENU_RETURN_TO_GPS"))
                        {
                            m_bExitToGPS = true;
                            SetInterrupt(1);
                        }
						else if (GlobalFunctions.RESID_IS_EQUAL(selItem, "IDS_MENU_OPTIONS"))
						{
							ChangeState((int)eState.STATE_OPTIONS, eStateTransitionType.STATE_CHANGE_ADD);
						}
						else if (GlobalFunctions.RESID_IS_EQUAL(selItem, "IDS_MENU_CHEAT"))
						{
							ChangeState((int)eState.STATE_CHEAT_WINDOW, eStateTransitionType.STATE_CHANGE_ADD);
						}
						else if (GlobalFunctions.RESID_IS_EQUAL(selItem, "IDS_MENU_EXIT"))
						{                            
                            ChangeState((int)eState.STATE_EXIT_CONFIRM, eStateTransitionType.STATE_CHANGE_ADD);
						}
						break;
					case 2:
                        {
                            App.SetTimeSpeed(1);
                            SetInterrupt(2);
                            break;
                        }
				}
				break;
            case (int)eState.STATE_OPTIONS:
                switch (pWindow.GetInterrupt())
                {
                    case 1:
                        PopState();                        
                        break;
                    case 2:
                        PopState();
                        break;
                }
                break;
            case (int)eState.STATE_CHEAT_WINDOW:
                {
                    switch (pWindow.GetInterrupt())
                    {
                        case 1:
                            break;
                        case 2:
                            PopState();
                            break;
                    }
                }
                break;
            case (int)eState.STATE_EXIT_CONFIRM:
                {
                    switch (pWindow.GetInterrupt())
                    {
                        case 1:
                            string selItem = EXIT_CONFIRM_MENU_ITEMS[((CDH_MenuScreen)pWindow).getSelection()];
                            if (GlobalFunctions.RESID_IS_EQUAL(selItem, "IDS_YES"))
                            {
                                m_bExitToGPS = false;
                                SetInterrupt(1);
                            }
                            else if (GlobalFunctions.RESID_IS_EQUAL(selItem, "IDS_NO"))                            
                            {
                                PopState();                                
                            }
                            break;
                        case 2:
                            PopState();
                            break;
                    }
                }
                break;
		}
	}

	public override void OnCommand(ref Event e)
	{
		if (e.m_cmd == 320311367u || e.m_cmd == 2535475076u)
		{
			SetInterrupt(2);
		}
	}

	private static string[] PAUSE_MENU_ITEMS = new string[] { "IDS_MENU_CONTINUE", "IDS_MENU_OPTIONS", "IDS_MENU_CHEAT" };
	private static int PAUSE_MENU_ITEMS_COUNT = PAUSE_MENU_ITEMS.Length;
	private static string[] PAUSE_MENU_ITEMS_WITH_RETURN = new string[] { "IDS_MENU_CONTINUE", "IDS_MENU_RETURN_TO_GPS", "IDS_MENU_OPTIONS", "IDS_MENU_CHEAT" };
	private static int PAUSE_MENU_ITEMS_WITH_RETURN_COUNT = PAUSE_MENU_ITEMS_WITH_RETURN.Length;
	private static string[] CHEAT_MENU_ITEMS = new string[] { "IDS_CHEAT_SHOW_WEAPON", "IDS_CHEAT_SHOW_ANIMALS", "IDS_CHEAT_SHOW_TREES", "IDS_CHEAT_SHOW_BRANCHES", "IDS_CHEAT_SHOW_GROUND" };
	private static string[] EXIT_CONFIRM_MENU_ITEMS = new string[] { "IDS_YES", "IDS_NO" };

	private enum eState
	{
		STATE_NONE = 0,
		STATE_MAIN_WINDOW,
		STATE_OPTIONS,
        STATE_CHEAT_WINDOW,
		STATE_EXIT_CONFIRM,
	};

    string[] m_pauseMenuItems;
    int m_pauseMenuItemsCount;

	CSettingsWindow settingsWindow;
	bool m_bExitToGPS = false;

    SScreenAdaptingConstant SPACING = new SScreenAdaptingConstant(10, 20, -1);

    SScreenAdaptingConstant BORDER_OFFSET = new SScreenAdaptingConstant(3, 6, -1);
    SScreenAdaptingConstant INFO_WINDOW_WIDTH = new SScreenAdaptingConstant(350, 700,   -1);
    SScreenAdaptingConstant INFO_WINDOW_HEIGHT = new SScreenAdaptingConstant(290, 580, -1);
    SScreenAdaptingConstant INFO_WINDOW_OUTSET_Y = new SScreenAdaptingConstant(20, 40, -1);

}
