/*
 * Shows a full-screen background, a progress bar and a random tip while running a queue of load
 * callbacks, one per Update call. AddLoadingStep registers the steps, and Update runs them in
 * order while advancing the bar. When the queue is empty, Update switches the bar to its waiting
 * state and sets the finished flag. After that, a pointer press or either handled command
 * interrupts the screen through SetInterrupt(1).
 */
using com.zenmetor.shared;

public class CLoadingScreen : Window
{
	private CSwerveGame m_pSwerveGame;
	private CDH_LoadingBarWidget m_pLoadingBar;
	private XString m_bgResourceId = new XString();
	private CTip m_pTip;
	/// <summary>
	/// Index of the next step to run. It is incremented before the step is invoked, so it also
	/// counts steps already started.
	/// </summary>
	private int m_stepNum;
	private CVector<CSwerveGame.LoadFunc> m_loadStep = new CVector<CSwerveGame.LoadFunc>();
	/// <summary>
	/// Latched true once every step has run. It stops Update, and it is the only condition under
	/// which input dismisses the screen.
	/// </summary>
	private bool m_bIsLoadingFinished;

    public CLoadingScreen(CSwerveGame pSwerveGame) : base(false)
	{
		m_pSwerveGame = pSwerveGame;
		m_pLoadingBar = null;
		m_stepNum = 0;
        m_bIsLoadingFinished = false;
        GlobalFunctions.ASSERT(m_pSwerveGame!=null,"Invalid CSwerveGame pointer");

        m_loadStep.EnsureCapacity(10);
	}

    public override void Dispose()
	{
        CResourceManager pResMan = CApp.GetResourceManager();
        // Releases the title resource and the background surface chosen in Init, found again
        // through the stored id.
        pResMan.ReleaseResource("SUR_TITLE");

        // Background image
        App.SurfaceManager().ReleaseSurface(m_bgResourceId.ToChar());

        //The other loading scrren items are part of the parent and are being disposed there
        base.Dispose();
    }

    /// <summary>
    /// Steps added after the finished flag is set never run. Adding steps during loading enlarges
    /// the divisor, so the bar can move backwards.
    /// </summary>
    public void AddLoadingStep(CSwerveGame.LoadFunc pFunc)
	{
        m_loadStep.AddElement(pFunc);
	}

    public override void Init()
    {
        //Create image window with background image and adding it to the base as background
        ImageWindow backgroundWin = new ImageWindow();
        m_bgResourceId = (XString)(App.DGH().GetRandomBackgroundResId());

        App.SurfaceManager().PushIndex(3);
        ICRenderSurface rsBackground = App.SurfaceManager().CreateSurface(m_bgResourceId.ToChar(), true);
        App.SurfaceManager().PopIndex();

        backgroundWin.SetImage(rsBackground);
        backgroundWin.SetAlign(WindowConstants.ALIGN_VCENTER_HCENTER);
        backgroundWin.SetScale(App.GetFullScreenScaleX(rsBackground), App.GetFullScreenScaleY(rsBackground));

        AddToFront(backgroundWin);
        //init loading bar

        m_pLoadingBar = new CDH_LoadingBarWidget();
        m_pLoadingBar.setPercent(0);
        AddToFront(m_pLoadingBar);

        m_pTip = App.TipManager().GetRandomTip();
        // Without a tip or a font, Init stops here and leaves the background and bar in place with
        // no tip text.
        if (!GlobalFunctions.CHECK(m_pTip != null, "Ivalid tip pointer"))
        {
            return;
        }
        CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        if (!GlobalFunctions.CHECK(font != null, "Invalid font pointer"))
        {
            return;
        }

        Window wndText = new WindowTransparent();
        wndText.SetAlign(34);
        wndText.SetPercentWidth(50, 0, 0);

        TextWindow textWindow = new TextWindow();
        textWindow.SetText(m_pTip.GetDesc(), font);
        textWindow.SetAlign(WindowConstants.ALIGN_VCENTER_HCENTER);
        textWindow.SetPercentWidth(100, 0, 0);
        textWindow.SetPercentHeight(100, 0, 0);
        wndText.AddToFront(textWindow);

        AddToFront(wndText);
    }

	public override void Update()
	{
        if (m_bIsLoadingFinished)
        {
            return;
        }

        GlobalFunctions.ASSERT(m_pLoadingBar != null, "Invalid loading bar pointer");
        GlobalFunctions.ASSERT(m_pSwerveGame != null, "Invalid CSwerveGame pointer");
        // With zero registered steps, the first call lands here directly, so the bar goes from 0
        // straight to the waiting state.
        if (m_stepNum >= m_loadStep.Size())
        {
            // Wait for user
            m_pLoadingBar.setState(CDH_LoadingBarWidget.eState.STATE_WAITING_FOR_INPUT);
            m_bIsLoadingFinished = true;
            return;
        }

        GlobalFunctions.ASSERT(m_loadStep.Size() > 0, "Empty vector. Algorithm works wrong");
        GlobalFunctions.ASSERT(m_stepNum >= 0 && m_stepNum < m_loadStep.Size(), "Invalid vector index");

        CSwerveGame.LoadFunc pFunc = m_loadStep.ElementAt(m_stepNum);
        m_stepNum++;
        pFunc.Invoke();
        // Integer percent of steps started. For example, with 3 steps the bar reads 33, then 66,
        // then 100.
        int percent = ((m_stepNum) * 100 / m_loadStep.Size());
        m_pLoadingBar.setPercent(percent);
	}

    public override void OnPointerPressed(ref Event e)
    {
        base.OnPointerPressed(ref e);
        OnAdvanceEvent(ref e);
    }

    public override void OnCommand(ref Event e)
    {
        uint evId = e.m_cmd;
        switch (evId)
        {
            case 2535475076u: //GE_INPUT_TOUCH_OUTSIDE
            case 1599225049u: //GE_INPUT_BACK_BUTTON
                OnAdvanceEvent(ref e);
                break;
        }
    }

    /// <summary>
    /// Before loading finishes this does nothing, so input is ignored. Afterwards it interrupts the
    /// screen and clears the event so nothing else handles it.
    /// </summary>
    private void OnAdvanceEvent(ref Event e)
    {
        if (m_bIsLoadingFinished)
        {
            SetInterrupt(1);
            e.Clear();
        }
    }
}
