/// <summary>
/// Shows the SUR_TITLE splash with a loading bar and drives a state machine. It waits loadDelayMS,
/// handles the online connection and login dialogs, starts game-data init, and polls the resource
/// bank until it finishes or fails. Finally it either waits for a tap or raises interrupt 1 on its
/// own. m_gserve_dialog_active gates the CONNECTING state: while it is set, nothing advances, and
/// OnCommand or the network/offline checks clear it. Init must run before Update because Update
/// drives m_loadingBar.
/// </summary>
public class CDH_LoadingScreen : Window
{
    private enum eState
    {
        STATE_DELAY,
        STATE_LOADING,
        STATE_CONNECTING,
        STATE_WAIT_FOR_INPUT,
    }

    private bool m_bWaitForKeyAfterLoad;
    private com.zenmetor.shared.ICRenderSurface m_splashImage;
    /// <summary>
    /// Set while a connection or login dialog or flow is pending. CONNECTING only moves on to
    /// LOADING when this is false.
    /// </summary>
    private bool m_gserve_dialog_active;
    private CDH_LoadingBarWidget m_loadingBar;
    private int m_loadDelayMS;
    private int m_timeElapsedMS;
    private bool m_isLoading;
    private bool m_error;
    private CResBank m_pBank;
    private eState m_state;
    /// <summary>
    /// Set by a command in OnCommand. It suppresses the offline-login step in CONNECTING.
    /// </summary>
    private bool m_gameWillRestart;
    /// <summary>
    /// Ensures the offline login in CONNECTING is started only once.
    /// </summary>
    private bool m_loadGameDataStepAdded;

    public CDH_LoadingScreen(bool waitForKeyAfterLoad) : base(false)
	{
		m_bWaitForKeyAfterLoad = waitForKeyAfterLoad;
		m_state = eState.STATE_DELAY;
		m_loadDelayMS = 0;
		m_timeElapsedMS = 0;
		m_isLoading = false;
		m_error = false;
		m_pBank = null;
		// Surface index 3 is pushed only around loading SUR_TITLE and popped right after, so later
		// surface loads are unaffected.
		App.SurfaceManager().PushIndex(3);
		ImageRes res = new ImageRes("SUR_TITLE");
		m_splashImage = res.Surface;
		App.SurfaceManager().PopIndex();
		m_gserve_dialog_active = false;
		m_gameWillRestart = false;
		m_loadGameDataStepAdded = false;
	}
	
	public override void Dispose()
	{
		com.zenmetor.shared.CResourceManager resourceManager = com.zenmetor.shared.CApp.GetResourceManager();
		resourceManager.ReleaseResource("SUR_TITLE");
	}
	
	public override void Init()
	{
		m_loadingBar = new CDH_LoadingBarWidget();
		AddToFront(m_loadingBar);
	}

	/// <summary>
	/// Starts the bank loading the keyset immediately. The delay only postpones leaving
	/// STATE_DELAY; it does not postpone the load.
	/// </summary>
	public void SetResInfo(CResBank pBank, string keysetId, int loadDelayMS)
	{
		m_pBank = pBank;
		if (m_pBank != null && keysetId != null)
		{
			m_pBank.load(keysetId);
		}
		m_loadDelayMS = loadDelayMS;
	}

	public override void OnPointerPressed(ref Event e)
	{
		base.OnPointerPressed(ref e);
		if (m_state == eState.STATE_WAIT_FOR_INPUT)
		{
			SetInterrupt(1);
		}
		// Every press is consumed, including presses outside the wait-for-input state.
		e.Clear();
	}
	
	public override void Update()
	{
		int deltaMS = (int)WindowApp.DeltaTimeMS();
		switch (m_state)
		{
		case eState.STATE_DELAY:
			m_timeElapsedMS += deltaMS;
			if (m_timeElapsedMS >= m_loadDelayMS)
			{
				App.Instance().InitPlayerIndependentGameData();
				m_state = eState.STATE_CONNECTING;
				m_loadingBar.setState(CDH_LoadingBarWidget.eState.STATE_CONNECTING);
			}
			break;
		case eState.STATE_LOADING:
		{
			// With no bank, done stays true, so LOADING finishes on its first update.
			bool failed = false;
			bool done = true;
			if (m_pBank != null)
			{
				m_pBank.HandleUpdate((int)deltaMS);
				failed = (m_pBank.GetState() == eResBankState.BANK_LOAD_FAILURE);
				if (failed)
				{
					// A failed load fills the bar, records m_error, and still leaves LOADING as if
					// it had finished.
					m_loadingBar.setPercent(100);
					m_error = true;
				}
				else
				{
					m_loadingBar.setPercent((int)m_pBank.GetProgressPercent());
					done = ((int)m_pBank.GetProgressPercent() >= 100);
				}
			}
			// LOADING leaves only once the bank has finished or failed.
			if (!done)
			{
				break;
			}
			if (m_bWaitForKeyAfterLoad)
			{
				m_state = eState.STATE_WAIT_FOR_INPUT;
				m_loadingBar.setState(CDH_LoadingBarWidget.eState.STATE_WAITING_FOR_INPUT);
			}
			else
			{
				SetInterrupt(1);
			}
			break;
		}
		case eState.STATE_CONNECTING:
			if (!m_gserve_dialog_active && !App.GServeHandler().m_isOffline)
			{
				if (!App.Instance().m_NetworkCheck.IsAvailable())
				{
					App.GServeHandler().ShowOfflineModeDialog();
					m_gserve_dialog_active = true;
				}
				else if (!CNGSLoginFlow.GetInstance().IsRunning())
				{
					App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_GameStart, false);
					m_gserve_dialog_active = true;
				}
			}
			// Losing the network while a login flow runs aborts the flow and falls back to the
			// offline dialog.
			if (!App.Instance().m_NetworkCheck.IsAvailable() && !App.GServeHandler().m_isOffline && CNGSLoginFlow.GetInstance().IsRunning())
			{
				CNGSLoginFlow.GetInstance().Reset();
				App.GServeHandler().ShowOfflineModeDialog();
				m_gserve_dialog_active = true;
			}
			// The gate also clears by itself once the network is back, or offline mode is chosen,
			// and no login flow is running.
			if (m_gserve_dialog_active && (App.Instance().m_NetworkCheck.IsAvailable() || App.GServeHandler().m_isOffline) && !CNGSLoginFlow.GetInstance().IsRunning())
			{
				m_gserve_dialog_active = false;
			}
			// When no game is loaded yet, one offline login is started, which re-arms the gate
			// before data init can happen.
			if (!m_gserve_dialog_active && App.Instance().m_gameLoaded == 0 && !m_gameWillRestart && !m_loadGameDataStepAdded)
			{
				App.Instance().StartLogin(App.EGServeLoginType.GServe_LoginType_Offline, false);
				m_gserve_dialog_active = true;
				m_loadGameDataStepAdded = true;
			}
			if (!m_gserve_dialog_active)
			{
				App.SaveManager().PauseByGServe(false);
				App.Instance().InitGameData();
				m_state = eState.STATE_LOADING;
				m_loadingBar.setState(CDH_LoadingBarWidget.eState.STATE_LOADING);
			}
			break;
		}
	}
	
	public override void Paint(ref com.zenmetor.shared.ICGraphics2d g)
	{
		int fullScreenScaleX = App.GetFullScreenScaleX(m_splashImage);
		int fullScreenScaleY = App.GetFullScreenScaleY(m_splashImage);
		g.Scale((float)fullScreenScaleX, (float)fullScreenScaleY);
		DrawImage(ref g, m_splashImage, 0, 0, 0, 0);
		// Undoes the full-screen scaling so later painting uses the original scale.
		g.Scale((float)App.GetScaleBack(fullScreenScaleX), (float)App.GetScaleBack(fullScreenScaleY));
	}
	
	public override void OnCommand(ref Event e)
	{
		uint cmd = e.m_cmd;
		if (cmd != GlobalEventIds.EventId_GServeUseServerSave)
		{
			// This command only sets m_gameWillRestart, which blocks the offline-login step in
			// CONNECTING.
			if (cmd != 1113917746u)
			{
				switch (cmd)
				{
				case GlobalEventIds.EventId_GServeReconnect:
					m_gserve_dialog_active = false;
					break;
				// Closes the social-network dialog and switches to offline mode. This lets the
				// CONNECTING checks clear the gate.
				case 2337319025u:
					App.GServeHandler().CloseCurrentSocialNetworkConnectDialog();
					App.GServeHandler().m_isOffline = true;
					break;
				case 2535475076u:
					com.zenmetor.shared.CApplet.GetInstance().backKeyExit = true;
					break;
				case GlobalEventIds.EventId_GServeUseLocalSave:
					m_gserve_dialog_active = false;
					break;
				}
			}
			else
			{
				m_gameWillRestart = true;
			}
		}
		else
		{
			m_gserve_dialog_active = false;
		}
	}
}
