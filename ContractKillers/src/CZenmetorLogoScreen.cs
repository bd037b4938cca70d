using com.zenmetor.shared;

/// <summary>
/// The company logo shown at start: the logo image centred on black for LOGO_SHOW_TIME_MS, then
/// finished. SplashWindow drives it by hand (CreateResources, Start, HandleUpdate, Paint) without
/// adding it to the window tree; as a state of CIntroScene the tree runs it.
/// </summary>
public class CZenmetorLogoScreen : Window
{
    public const int LOGO_SHOW_TIME_MS = 3000;

    private ImageRes m_logo;
    private int m_timeMS;
    private bool m_started;
    private bool m_finished;

    public CZenmetorLogoScreen() : base(false)
    {
        m_logo = null;
        m_timeMS = 0;
        m_started = false;
        m_finished = false;
        SetDesiredWidth(WindowApp.Width());
        SetDesiredHeight(WindowApp.Height());
    }

    public void CreateResources()
    {
        if (m_logo == null)
            m_logo = new ImageRes("SUR_ZENMETOR_LOGO");
    }

    public void ReleaseResources()
    {
        if (m_logo != null)
        {
            App.SurfaceManager().ReleaseSurface("IDB_ZENMETOR_LOGO");
            m_logo = null;
        }
    }

    public void Start()
    {
        m_timeMS = 0;
        m_finished = false;
        m_started = true;
    }

    public void Stop()
    {
        m_started = false;
    }

    public bool IsFinished()
    {
        return m_finished;
    }

    public override void Paint(ref ICGraphics2d g)
    {
        FillRect(ref g, 0, 0, WindowApp.Width(), WindowApp.Height(), ARGB(255, 0, 0, 0));
        if (m_logo != null && m_logo.IsValid())
            DrawImage(ref g, m_logo, WindowApp.Width() / 2, WindowApp.Height() / 2, ALIGN_CENTER);
    }

    public override void Init()
    {
        base.Init();
        CreateResources();
        Start();
    }

    /// <summary>
    /// Window.HandleUpdate calls it when updates are enabled (SplashWindow enables them only on
    /// frames where time passed). Time counts only while started; a state reports interrupt 1.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (!m_started || m_finished)
            return;
        m_timeMS += WindowApp.DeltaTimeMS();
        if (m_timeMS >= LOGO_SHOW_TIME_MS)
        {
            m_finished = true;
            if (Parent() != null)
                SetInterrupt(1);
        }
    }

    public override void Shutdown()
    {
        Stop();
        ReleaseResources();
        base.Shutdown();
    }

    public override void Dispose()
    {
        ReleaseResources();
        base.Dispose();
    }
}
