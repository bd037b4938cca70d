/*
 * Coordinates the online login flow and its dialogs. The Show methods open modal windows whose
 * buttons carry command IDs, and OnCommand receives those IDs and drives CNGSLoginFlow, the
 * profile manager and the save manager. m_status remembers a pending Facebook or Game Center
 * logout so that later button presses take a different branch, and App holds the current login and
 * connect dialogs so other methods can close them. HandleUpdate must run each frame to notice when
 * the login flow stops. Profile-data conflicts pass through a chain of dialogs whose cancel
 * buttons lead back to the conflict window.
 */
using com.zenmetor.shared;

public class CGServeHandler
{
	/// <summary>
	/// Values of m_status; a nonzero value records that a logout was requested from the
	/// account-conflict prompt.
	/// </summary>
	public const int GSERVE_NONE = 0;
	public const int GSERVE_WAITING_GAMECENTER_LOGOUT = 1;
	public const int GSERVE_WAITING_FACEBOOK_LOGOUT = 2;
	
	/// <summary>
	/// GSERVE_PLAY_OFFLINE shares the value 1 with GSERVE_LOGOUT_CANCEL, and GSERVE_RECONNECT
	/// shares 2 with GSERVE_CHECK_LOGIN_FLOW, so in OnCommand the offline button resets the login
	/// flow and the reconnect button re-executes its step.
	/// </summary>
	private const uint EXIT_GSERVE_LOGIN_FLOW = 3u;
	private const uint GSERVE_LOGOUT_CANCEL = 1u;
	private const uint GSERVE_CHECK_LOGIN_FLOW = 2u;
	private const uint GSERVE_PLAY_OFFLINE = 1u;
	private const uint GSERVE_RECONNECT = 2u;
	private const uint GSERVE_PROFILE_DATA_CONFLICT = 132218312u;
	private const uint GSERVE_LOGOUT_FBUSER = 167335079u;
	private const uint GSERVE_LOGOUT_GCUSER = 424586811u;
	private const uint BUTTON_LOGIN_PROFILE_USE_SERVER = 519895362u;
	private const uint GSERVE_ACCOUNT_CONFLICT_HELP_CLOSED = 769493629u;
	private const uint EVENT_WINDOW_CANCEL = 1113917746u;
	private const uint BUTTON_LOGIN_PROFILE_USE_LOCAL = 1378859579u;
	private const uint GSERVE_PROFILE_DATA_CONFLICT_USE_LOCAL_CONFIRM = 2071676913u;
	private const uint SHOW_GSERVE_PROFILE_DATA_CONFLICT_HELP = 2106385489u;
	private const uint BUTTON_LOGIN_FACEBOOK_LATER = 2202409344u;
	private const uint SHOW_GSERVE_ACCOUNT_CONFLICT_HELP = 2323247725u;
	private const uint GSERVE_OFFLINE_USER = 2337319025u;
	private const uint GSERVE_PROFILE_DATA_CONFLICT_USE_SERVER_CONFIRM = 3058662389u;
	private const uint BUTTON_LOGIN_FACEBOOK_NOW = 3350829104u;
	
	/// <summary>
	/// Previous frame's IsRunning result, used by HandleUpdate to detect the change from running to
	/// stopped.
	/// </summary>
	protected bool m_isLoginFlowRunningAtLastFrame = false;
	/// <summary>
	/// Set by ShowSocialNetworkAccountsConflictDialogs; both logout commands close it, so it must
	/// exist before they arrive.
	/// </summary>
	protected CConflictLogoutPrompt m_accountConflict;
	public bool m_isOffline = false;
	public uint m_status = 0;
	
	public CGServeHandler()
	{
	}

	public void Dispose()
	{
	}

	/// <summary>
	/// Resets the offline flag, conflict prompt and status, and passes app ID and secret strings to
	/// the GServe social interface when one exists.
	/// </summary>
	public void Init()
	{
		m_isOffline = false;
		CNGS_Platform.GetInstance().getSocialInterface((int)SocialInterfaceIDs.NGS_SOCIAL_INTERFACE_GSERVE)?.setAppID(new CStrWChar("ID"), new CStrWChar("SECRET"));		
		m_accountConflict = null;
		m_status = GSERVE_NONE;
	}

	public void HandleUpdate()
	{
		// Fires only on the frame the flow goes from running to stopped; a sequence of running,
		// stopped, stopped closes the dialog and posts the exit command once.
		if (!CNGSLoginFlow.GetInstance().IsRunning())
		{
			if (m_isLoginFlowRunningAtLastFrame)
			{
				CloseCurrentSocialNetworkConnectDialog();
				WindowApp.HandleTunnelCommand(EXIT_GSERVE_LOGIN_FLOW, null, null, null);
			}
		}
			
		// Stored after the check so the next frame compares against this frame's state.
		m_isLoginFlowRunningAtLastFrame = CNGSLoginFlow.GetInstance().IsRunning();
	}
	
	/// <summary>
	/// Returns false for every command, handled or not.
	/// </summary>
	public bool OnCommand(Event e)
	{
		switch (e.m_cmd)
		{
			case BUTTON_LOGIN_FACEBOOK_NOW:
			{
				// Closes any open login dialog before acting.
				if( App.Instance().m_CurrLoginFlowDialog != null )
				{
					App.Instance().m_CurrLoginFlowDialog.Close();
					App.Instance().m_CurrLoginFlowDialog = null;
				}
				
				// After a Facebook logout from the conflict prompt this restarts login of the
				// after-tutorial type; otherwise it advances a running flow or starts a
				// Facebook-only login.
				if (m_status == GSERVE_WAITING_FACEBOOK_LOGOUT)
				{
					App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_AfterTutorial,true);
				}
				else
				{
					if (CNGSLoginFlow.GetInstance().IsRunning())
					{
						CNGSLoginFlow.GetInstance().ExcuteStep(-1);
					}
					else
					{
						App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_Facebook_Only,true);
					}
				}
				break;
			}
			case BUTTON_LOGIN_FACEBOOK_LATER:
			{
				// Clears the reference without calling Close, unlike the Facebook-now case.
				App.Instance().m_CurrLoginFlowDialog = null;
				
				// In the logout path this resets the status and logs in with Game Center only;
				// otherwise the running flow receives a cancel event.
				if (m_status == GSERVE_WAITING_FACEBOOK_LOGOUT)
				{
					m_status = GSERVE_NONE;
					App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_GameCenter_Only,true);
				}
				else
				{
					CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Cancel, "EventId_GServeLoginFacebookLater");
				}
				break;
			}
			case SHOW_GSERVE_ACCOUNT_CONFLICT_HELP:
			{	
				App.GServeHandler().ShowSocialNetworkAccountsConflictHelpDialogs(); 
				break; 
			}
			// Logs out of Facebook, closes the prompt and sets the status, then posts
			// BUTTON_LOGIN_FACEBOOK_LATER; when that command reaches OnCommand with this status,
			// it resets the status and starts a Game Center-only login.
			case GSERVE_LOGOUT_FBUSER:
			{
				CNGS.GetInstance().GetLocalUser().Logout((int)SocialInterfaceIDs.NGS_SOCIAL_INTERFACE_FACEBOOK);
				m_accountConflict.Close();
				m_status = GSERVE_WAITING_FACEBOOK_LOGOUT;
				WindowApp.HandleTunnelCommand(BUTTON_LOGIN_FACEBOOK_LATER, null, null, null);
				break;
			}
			// Only records the pending Game Center logout; no logout call or further command
			// follows here.
			case GSERVE_LOGOUT_GCUSER:
			{
				m_accountConflict.Close();
				m_status = GSERVE_WAITING_GAMECENTER_LOGOUT;
				break;
			}
			// Keeps local data: it clears the conflict flag, applies local data to every
			// registered collection, saves them, records the local resolution and reports success
			// to a running flow.
			case BUTTON_LOGIN_PROFILE_USE_LOCAL:
			{
				App.Instance().m_CurrLoginFlowDialog = null;
				CGameApp.gserveDataConflict = false;

				// Filled with the IDs of all registered collections so the next calls act on each
				// of them.
				CVector<int> registeredCTs = new CVector<int>();
				App.ProfileManager().getAllRegisteredCollections(registeredCTs);
				App.ProfileManager().useDataFromLocal(registeredCTs);
				App.ProfileManager().save(registeredCTs,true);

				App.Instance().m_pPlayerProgress.setContentFileConflictStatus(ContentManagerConflict.CMC_CONFLICT_RESOLVED_LOCAL);
			
				if (CNGSLoginFlow.GetInstance().IsRunning())
				{
					CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "EventId_GServeProfileDataUseLocalConfirm");
				}
				break;
			}
			case BUTTON_LOGIN_PROFILE_USE_SERVER:
			{
				App.Instance().m_CurrLoginFlowDialog = null;
				CGameApp.gserveDataConflict = false;
		
				App app = App.Instance();
				CVector<int> registeredCTs = new CVector<int>();
                App.ProfileManager().getAllRegisteredCollections(registeredCTs);
                // Loads server data and also applies the server profile's settings.
                SelectProfileServerData(registeredCTs);
				app.m_pPlayerProgress.setContentFileConflictStatus(ContentManagerConflict.CMC_CONFLICT_RESOLVED_SERVER);
				
				// Set serverdata flag to force a new gamesave after login
				CNGSContentManager cm = CNGSContentManager.GetInstance();
				cm.GetContentSelf("savebh.dat");
				CGameApp.syncServerFlag = true;
				// Not really a pause, just avoid calling App.SaveManager().Resume before EVENT_ALL_REGISTERED_CONTENT_COLLECTIONS_LOADED event handled 
				App.SaveManager().PauseByGServe(true);
				break;
			}
			case SHOW_GSERVE_PROFILE_DATA_CONFLICT_HELP:
			{	
				App.GServeHandler().ShowSocialNetworkProfileDataConflictHelp(); 
				break; 
			}
			case GSERVE_PROFILE_DATA_CONFLICT:
			{	
				App.GServeHandler().ShowSocialNetworkProfileDataConflict(); 
				break; 
			}
			case GSERVE_PROFILE_DATA_CONFLICT_USE_LOCAL_CONFIRM:
			{	
				App.GServeHandler().ShowSocialNetworkProfileDataConflictUseLocal(); 
				break; 
			}
			case GSERVE_PROFILE_DATA_CONFLICT_USE_SERVER_CONFIRM:
			{	
				App.GServeHandler().ShowSocialNetworkProfileDataConflictUseServer(); 
				break; 
			}
			// Resets the login flow entirely, whichever dialog sent the value 1.
			case GSERVE_LOGOUT_CANCEL:
			{
				CNGSLoginFlow.GetInstance().Reset();		
				break;
			}
			case GSERVE_CHECK_LOGIN_FLOW:
			{
				// Re-executes the current step with -1 only while the flow runs; otherwise the
				// command does nothing.
				if (CNGSLoginFlow.GetInstance().IsRunning())
					CNGSLoginFlow.GetInstance().ExcuteStep(-1);
				break;
			}
		}

		return false;
	}

	//////////////////////////////////////////////////////////////////////////
	public void ShowFacebookLoginDialog()
	{
		// The Later and OK buttons map to the Facebook later and now commands, with uint.MaxValue
		// for the unused third button; the window is stored so the now handler can close it.
		CDialogWindow window = new CDialogWindow(true /*last added window to stack*/);
		window.SetButtons(CDialogWindow.EDialogButton.LATER, CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE);
		window.SetMessageText( Window.ResString( "IDS_GSERV_LOGIN_FB" ) );
		window.SetButtonsCommands(BUTTON_LOGIN_FACEBOOK_LATER, BUTTON_LOGIN_FACEBOOK_NOW, uint.MaxValue);
		App.GameLayer().AddModal(window);
		App.Instance().m_CurrLoginFlowDialog = window;
	}

	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkConnectDialogs(int snType)
	{
		// Closes any earlier connect dialog first, so App tracks only one.
		CloseCurrentSocialNetworkConnectDialog();
		
		CDialogWindow window = new CDialogWindow(true /*last added window to stack*/);
		window.SetMessageText( Window.ResString( "IDS_CONNECTING" ) );
		
		// Titles the dialog by network: Facebook, Game Center, or -1 for a generic connect; any
		// other value sets no title here.
		if (snType == (int)SocialInterfaceIDs.NGS_SOCIAL_INTERFACE_FACEBOOK)
		{
			window.SetTitleText("IDS_FB");
		}
		else if (snType == (int)SocialInterfaceIDs.NGS_SOCIAL_INTERFACE_GAMECENTER)
		{
			window.SetTitleText("IDS_GC");
		}
		else if (snType == -1)
		{
			window.SetTitleText("IDS_CONNECTING");
		}
		
		App.GameLayer().AddModal(window);
		App.Instance().m_CurrGServeDialog = window;
		// The type is stored with the window; CloseCurrentSocialNetworkConnectDialog resets it to
		// -1.
		App.Instance().m_CurrGServeDialogType = snType;
	}

	//////////////////////////////////////////////////////////////////////////
	public bool CloseCurrentSocialNetworkConnectDialog()
	{
		// Resets the type to -1 even when no dialog is open; returns true only if a dialog was
		// closed.
		CDialogWindow dlg = App.Instance().m_CurrGServeDialog;
		App.Instance().m_CurrGServeDialogType = -1;
		
		if (dlg != null)
		{
			dlg.Close();
			App.Instance().m_CurrGServeDialog = null;
			
			return true;
		}
		
		return false;
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkSessionInvalidDialog()
	{
		CloseCurrentSocialNetworkConnectDialog();
		
		CDialogWindow window = new CDialogWindow(true /*last added window to stack*/);
		window.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
		window.SetButtonsCommands(EVENT_WINDOW_CANCEL, uint.MaxValue, uint.MaxValue);
		window.SetMessageText( Window.ResString( "IDS_SESSION_INVALID" ) );
		App.GameLayer().AddModal(window);	
	}

	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkAccountsConflictDialogs()
	{
		// Pauses saving before asking the user to log out of one of the conflicting accounts.
		App.SaveManager().PauseByGServe(true);
		m_accountConflict = new CConflictLogoutPrompt();
		m_accountConflict.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		m_accountConflict.SetAlign(Window.ALIGN_HCENTER|Window.ALIGN_VCENTER);
		m_accountConflict.SetTitle(Window.ResString("IDS_DIALOG_TITLE_WARNING"));
		m_accountConflict.SetPercentWidth(70,0,0);
		m_accountConflict.SetPercentHeight(80,0,0);
		App.GameLayer().AddModal(m_accountConflict);
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkAccountsConflictHelpDialogs()
	{
		CImportantDialog window = new CImportantDialog();
		window.SetTitle(Window.ResString("IDS_MENU_HELP"));
		window.SetMessageText(Window.ResString("IDS_ACCOUNT_SAVE_CONFLICT_INSTRUCTIONS"));
		window.SetPercentWidth(70,0,0);
		window.SetPercentHeight(70,0,0);
		window.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		window.SetAlign(Window.ALIGN_HCENTER|Window.ALIGN_VCENTER);
		window.SetCommand(GSERVE_ACCOUNT_CONFLICT_HELP_CLOSED);
		App.GameLayer().AddModal(window);
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkProfileDataConflict()
	{
		// Collects local and server cash, credits and level, with levels derived from XP by the
		// progress system, and passes them to the conflict window.
		CSaveConflictWindow.SConflictInfo info = new CSaveConflictWindow.SConflictInfo();

		CNotificationHandler ns = CNGS.GetInstance().GetLocalUser().getNotificationHandler();
		CProgressSystem ps = App.Instance().InitProgressSystem();
		
		info.localCash = ns.GetLocalCash();
		info.localCredits = ns.GetLocalCredits();
		info.localLevel = ps.GetLevel(ns.GetLocalXp());
		
		info.serverCash = ns.GetServerCash();
		info.serverCredits = ns.GetServerCredits();
		info.serverLevel = ps.GetLevel(ns.GetServerXp());
		
		CSaveConflictWindow window = new CSaveConflictWindow(ref info);

		window.SetLayoutType(Window.ELayoutType.LT_ALIGN);
		window.SetAlign(Window.ALIGN_HCENTER|Window.ALIGN_VCENTER);
		App.GameLayer().AddModal(window);
		App.Instance().m_CurrLoginFlowDialog = window;
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkProfileDataConflictHelp()
	{		
		CImportantDialog window = new CImportantDialog();
		window.SetMessageText(Window.ResString("IDS_ACCOUNT_CONFLICT_INSTRUCTIONS"));
		window.SetTitle(Window.ResString("IDS_DIALOG_TITLE_WARNING"));
		// Dismissing the help posts GSERVE_PROFILE_DATA_CONFLICT, which reopens the conflict
		// window.
		window.SetCommand(GSERVE_PROFILE_DATA_CONFLICT);
		window.SetPercentWidth(60,0,0);
		window.SetPercentHeight(60,0,0);
		App.GameLayer().AddModal(window);
		App.Instance().m_CurrLoginFlowDialog = window;
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkProfileDataConflictUseLocal()
	{
		CDialogWindow window = new CDialogWindow(true /*last added window to stack*/);
		window.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
		window.SetMessageText(Window.ResString("IDS_USE_LOCAL_SAVE_CONFIRMATION"));
		window.SetTitleText("IDS_ARE_YOU_SURE");
		// OK confirms with BUTTON_LOGIN_PROFILE_USE_LOCAL; Cancel returns to the conflict window.
		window.SetButtonsCommands(BUTTON_LOGIN_PROFILE_USE_LOCAL, GSERVE_PROFILE_DATA_CONFLICT, uint.MaxValue);
		App.GameLayer().AddModal(window);
		App.Instance().m_CurrLoginFlowDialog = window;
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkProfileDataConflictUseServer()
	{
		CDialogWindow window = new CDialogWindow(true /*last added window to stack*/);
		window.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.CANCEL, CDialogWindow.EDialogButton.BUTTON_NONE);
		window.SetMessageText(Window.ResString("IDS_USE_SERVER_SAVE_CONFIRMATION"));
		window.SetTitleText("IDS_ARE_YOU_SURE");
		// OK confirms with BUTTON_LOGIN_PROFILE_USE_SERVER; Cancel returns to the conflict window.
		window.SetButtonsCommands(BUTTON_LOGIN_PROFILE_USE_SERVER, GSERVE_PROFILE_DATA_CONFLICT, uint.MaxValue);
		App.GameLayer().AddModal(window);
		App.Instance().m_CurrLoginFlowDialog = window;
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkPrimaryUserChanged()
	{
		CloseCurrentSocialNetworkConnectDialog();
		
		CDialogWindow window = new CDialogWindow(true /*last added window to stack*/);
		window.SetMessageText(Window.ResString("IDS_ACCOUNT_LOGOUT_DESC"));
		window.SetTitleText("");
		window.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
		window.SetButtonsCommands(EVENT_WINDOW_CANCEL, uint.MaxValue, uint.MaxValue);
		App.GameLayer().AddModal(window);
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void ShowSocialNetworkConnectionErrorDialog()
	{
		CloseCurrentSocialNetworkConnectDialog();
		
		CDialogWindow window = new CDialogWindow(true /*last added window to stack*/);
		// Reconnect posts 2 and Play Offline posts 1, which OnCommand handles as a login step and
		// a login flow reset.
		window.SetButtons(CDialogWindow.EDialogButton.RECONNECT, CDialogWindow.EDialogButton.PLAY_OFFLINE, CDialogWindow.EDialogButton.BUTTON_NONE);
		window.SetButtonsCommands(GSERVE_RECONNECT, GSERVE_PLAY_OFFLINE, uint.MaxValue);
		window.SetMessageText(Window.ResString("IDS_CONNECTION_ERROR_MESSAGE"));
		App.GameLayer().AddModal(window);
	}
	
	//////////////////////////////////////////////////////////////////////////
	public void SelectProfileServerData( CVector<int> cts)
	{
		App app = App.Instance();
		AppSettings settings = App.Settings();
		
		// Turns saving off before server data is swapped in; this method does not turn it back on.
		App.Instance().m_disableSave = 1;
		App.ProfileManager().useDataFromServer(cts);
		
		// Copies the server profile's sound, music, fire-button and notification settings into the
		// app settings, where zero means off, then saves them.
		settings.SetSoundEnabled(!(app.m_pPlayerProgress.getSoundSetting() == 0));				
		settings.SetMusicEnabled(!(app.m_pPlayerProgress.getMusicSetting() == 0));	

		settings.SetFireButtonEnabled(!(app.m_pPlayerProgress.getFireBtnSetting() == 0));
		settings.SetLocalPushEnabled(!(app.m_pPlayerProgress.getNotificationSetting() == 0));
		
		settings.Save();
	}
	
	public void ShowOfflineModeDialog()
	{
		CloseCurrentSocialNetworkConnectDialog();
		
		CDialogWindow window = new CDialogWindow(true /*last added window to stack*/);
		window.SetButtons(CDialogWindow.EDialogButton.BUTTON_OK, CDialogWindow.EDialogButton.BUTTON_NONE, CDialogWindow.EDialogButton.BUTTON_NONE);
		window.SetTitleText("IDS_ACCOUNT_OFFLINE_TITLE");
		window.SetMessageText(Window.ResString("IDS_ACCOUNT_OFFLINE_DESC"));
		window.SetButtonsCommands(GSERVE_OFFLINE_USER, uint.MaxValue, uint.MaxValue);
		App.GameLayer().AddModal(window);
	}
}
