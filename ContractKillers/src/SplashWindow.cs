/*
 * Shows one of two logo sequences on a colour window. Each sequence is played by a nested
 * ZenmetorLogo child that closes its parent once the logo screen reports it is finished. Taps and
 * the action command close the splash early once enough time has passed; the back command tunnels
 * an app-exit command. When the splash shuts down, it starts the network server and adds the root
 * node as a modal on the game layer, so the next screen follows the splash.
 */
using System;
using com.zenmetor.shared;
using com.zenmetor.m3g;

public class SplashWindow : WindowColor
{
	//timing
    public static float SPLASH_MIN_SHOW_TIME_SEC = 2.7f;
    public static float SPLASH_MIN_MOVIE_SHOW_TIME_SEC = 2.0f;
    public static float SPLASH_MAX_SHOW_TIME_SEC = 4.0f;
    public static float SPLASH_EASY_TIME_SEC = 1.0f;

	public enum EType
	{
		SPLASH_ZENMETOR_LOGO,
		SPLASH_GAME_LOGO,
		
		SPLASH_COUNT,
		SPLASH_FIRST = SPLASH_ZENMETOR_LOGO,
	};

	public class ZenmetorLogo : Window
	{
		protected CZenmetorLogoScreen zenmetorLogo;
		protected string m_filenameXGA;
		protected string m_filenameVGA;
		protected string m_filenameHVGA;
		protected string m_filenameAudio;

		public ZenmetorLogo(string filenameHVGA, string filenameVGA, string filenameXGA, string filenameAudio = null) : base( false )
		{
			m_filenameHVGA = filenameHVGA;
			m_filenameVGA = filenameVGA;
			m_filenameXGA = filenameXGA;
			m_filenameAudio = filenameAudio;
			zenmetorLogo = null;
		}

		public override void Init()
		{
			base.Init();
			zenmetorLogo = new CZenmetorLogoScreen();
			zenmetorLogo.CreateResources();
			zenmetorLogo.Start();
		}

		public override void Shutdown()
		{
			App.Media().StopAll();
			zenmetorLogo.Stop();
			zenmetorLogo.ReleaseResources();
			zenmetorLogo.Dispose();
			zenmetorLogo = null;
			base.Shutdown();
		}

		public override void Update()
		{
			base.Update();
			// The logo screen is created and started in Init and released in Shutdown; each update
			// also checks whether it has finished, and a finished logo closes the splash window.
			zenmetorLogo.HandleUpdate( WindowApp.DeltaTimeMS() != 0 );
			if( zenmetorLogo.IsFinished() )
				Parent().StartClosing();
		}

		public override void Paint(ref ICGraphics2d g)
		{
			zenmetorLogo.Paint(ref g);
		}
	}

	protected bool allowAutoClose;
	protected bool openCharacters;

	// params
	protected EType type;

	// state
	protected float startTimeSec;
	protected int framesNumber;
	protected bool registerKeys;

	protected void TryClose(float timeSec)
	{
		// Closing is skipped while any bit of this flag mask is set.
		if( (Flags() & 1536) != 0 )
		{
			return;
		}
		// Needs more than 5 frames and more than timeSec elapsed. With the 2.7 s minimum, a tap at
		// 2.0 s is ignored, while a tap at 3.0 s after 6 or more frames closes the splash.
		if (framesNumber > 5 && WindowApp.TimeSec() - startTimeSec > timeSec)
		{
			StartClosing();
		}
	}
	
	public SplashWindow(EType p_type) : base( new Color_A8R8G8B8() )
	{
		ClearFlags( 24 );
		type = p_type;
		registerKeys = true;
		// Timing starts when the splash is constructed, not at Init.
		startTimeSec = WindowApp.TimeSec();
		framesNumber = 0;
		allowAutoClose = false;
		openCharacters = false;

	 	switch( type )
		{
		case EType.SPLASH_ZENMETOR_LOGO:
			AddToFront( new ZenmetorLogo("zenmetor_logo_landscape.m4v", "zenmetor_logo_landscape.m4v", "zenmetor_logo_landscape.m4v", "zenmetor_logo_audio.wav") );
			break;
				
		case EType.SPLASH_GAME_LOGO:
			AddToFront( new ZenmetorLogo("ck_logo_480x320.m4v", "ck_logo_960x640.m4v", "ck_logo_1024x768.m4v") );
			break;
		default:
			// Any other type returns without adding a logo child.
			return;
		}
	}

	public override void Shutdown()
	{
		// This runs as the splash closes, so the server starts and the root node appears only
		// after the splash.
		App.StartNGServer(App.Instance());
		App.GameLayer().AddModal( new CDH_RootNode() );

		base.Shutdown();
	}

	public override void Update()
	{
		base.Update();
		framesNumber++;
		// Auto-close uses the longer 4.0 s limit instead of the tap minimum.
		if( allowAutoClose )
			TryClose(SPLASH_MAX_SHOW_TIME_SEC);
	}

	public override void OnPointerEvent(ref Event e)
	{
		base.OnPointerEvent(ref e);
		if( e.m_type == Event.EType.POINTER_PRESSED )
			TryClose(SPLASH_MIN_SHOW_TIME_SEC);
		e.Clear();
	}

	public override void OnCommand(ref Event e)
	{
		base.OnCommand(ref e);
		switch ((Event.ECommand)e.m_cmd)
		{
		case Event.ECommand.COMMAND_INPUT_ACTION:
			TryClose(SPLASH_MIN_SHOW_TIME_SEC);
			e.Clear();
			break;
		case Event.ECommand.COMMAND_INPUT_BACK:
			// Unlike the action command, the back command is not cleared here.
			WindowApp.HandleTunnelCommand( App.EventId_ExitApp );
			break;
		}
	}
}
