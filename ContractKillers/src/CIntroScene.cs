/// <summary>
/// Sequences the intro screens as child states. Init starts at the logo screen. When the logo or
/// licensor screen raises interrupt 1, control moves to PRELOAD_SPLASH. Creating that state builds
/// no window and immediately raises interrupt 1 on this scene. Any other interrupt value from a
/// child raises interrupt 2 on the scene. Ids without a case here produce a null state.
/// </summary>
public class CIntroScene : Window
{
    private enum eIntroState
    {
        INTRO_NONE = 0,
        INTRO_ENABLE_SOUND,
        INTRO_LANGUAGE_SELECT,
        INTRO_ZENMETOR_LOGO,
        INTRO_PRELOAD_SPLASH,
        INTRO_LICENSOR,
        INTRO_DATA_CORRUPTED,
        INTRO_LAST
    }

	public CIntroScene() : base(false)
	{
	}

	public override void Init()
	{
		base.Init();
		ChangeState((int)eIntroState.INTRO_ZENMETOR_LOGO, eStateTransitionType.STATE_CHANGE_REPLACE);
	}

	public override void OnCreateState(out Window pOut, int id)
	{
		Window pState = null;
		switch ((eIntroState)id)
		{
		case eIntroState.INTRO_ZENMETOR_LOGO:
		{
			CZenmetorLogoScreen logoScreen = new CZenmetorLogoScreen();
			pState = logoScreen;
			break;
		}
		case eIntroState.INTRO_PRELOAD_SPLASH:
			// No window is created for this state; the scene signals completion to its own parent
			// straight away.
			SetInterrupt(1);
			break;
		case eIntroState.INTRO_LICENSOR:
		{
			// Opaque black background for the licensor image screen, shown with a parameter of
			// 2000.
			uint color = new com.zenmetor.shared.Color_A8R8G8B8(255,0,0,0).color;
			CDH_ImageScreen imageScreen = new CDH_ImageScreen(color, "SUR_LICENSOR", 2000);
			pState = imageScreen;
			break;
		}
		}
		pOut = pState;
	}

	public override void OnStateInterrupt(int id, Window pState)
	{
		switch ((eIntroState)id)
		{
		case eIntroState.INTRO_ZENMETOR_LOGO:
			if (pState.GetInterrupt() == 1)
			{
				ChangeState((int)eIntroState.INTRO_PRELOAD_SPLASH, eStateTransitionType.STATE_CHANGE_REPLACE);
			}
			else
			{
				SetInterrupt(2);
			}
			break;
		case eIntroState.INTRO_PRELOAD_SPLASH:
			if (pState.GetInterrupt() == 1)
			{
				SetInterrupt(1);
			}
			else
			{
				SetInterrupt(2);
			}
			break;
		case eIntroState.INTRO_LICENSOR:
			if (pState.GetInterrupt() == 1)
			{
				ChangeState((int)eIntroState.INTRO_PRELOAD_SPLASH, eStateTransitionType.STATE_CHANGE_REPLACE);
			}
			else
			{
				SetInterrupt(2);
			}
			break;
		case eIntroState.INTRO_DATA_CORRUPTED:
			if (pState.GetInterrupt() == 1)
			{
				SetInterrupt(1);
			}
			else
			{
				SetInterrupt(2);
			}
			break;
		}
	}
}
