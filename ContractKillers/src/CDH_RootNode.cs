/*
 * Drives the application's top-level scene states. Init registers the preload bank with CGameData
 * and opens ROOT_PLAY directly. OnCreateState builds the window for each state id.
 * OnStateInterrupt picks the next state when a child scene raises an interrupt. Shutdown empties
 * the preload bank.
 */
using com.zenmetor.shared;

public class CDH_RootNode : Window
{
	public enum eRootState
	{
		ROOT_NONE,
		ROOT_INTRO,
		ROOT_SHELL,
		ROOT_PLAY,
		ROOT_EXIT
	}

	private CResBank m_preloadBank = new CResBank();


	public CDH_RootNode() : base(false)
	{
	}
	public override void	Dispose()
	{
		base.Dispose();
	}

	public override void	OnCreateState( out Window pOut, int id )
	{		
		// ROOT_EXIT, ROOT_NONE and ROOT_SHELL produce no window, so pOut is null for them.
		Window pRet = null;
		switch( (eRootState)id )
		{
			case eRootState.ROOT_INTRO:
			{
				CIntroScene pIntro = new CIntroScene();
				pRet = pIntro;
				break;
			}
			case eRootState.ROOT_PLAY:
			{
				// Music playback and vibration are stopped before the play scene is built.
				ICMediaPlayer.GetInstance().Stop();
				ICMediaPlayer.GetInstance().StopVibrate();
				CGameScene pPlay = new CGameScene();
				pRet = pPlay;
				break;
			}
			case eRootState.ROOT_EXIT:
			{
				ICCore.GetInstance().ExitApp();
				break;
			}
			case eRootState.ROOT_NONE:
			{
				// Do nothing.
				break;
			}
		}
		pOut = pRet;
	}
	public override void	OnStateInterrupt( int id, Window pState )
	{
		switch( (eRootState)id )
		{
			default:
				return;
			case eRootState.ROOT_INTRO:
			{
				CIntroScene pIntro = (CIntroScene) pState;
				// An advance interrupt from the intro moves to play; any other value replaces it
				// with the exit state, which closes the app.
				if( pIntro.GetInterrupt() == (int)eNodeInterrupt.NODE_INTERRUPT_ADVANCE)
				{
					ChangeState((int)eRootState.ROOT_PLAY, eStateTransitionType.STATE_CHANGE_REPLACE );	
				}
				else
				{
					ChangeState((int)eRootState.ROOT_EXIT, eStateTransitionType.STATE_CHANGE_REPLACE );	
				}
				break;
			}
			case eRootState.ROOT_NONE:
			{
				// Do nothing.
				break;
			}
			case eRootState.ROOT_SHELL:
			{
				break;
			}
			case eRootState.ROOT_PLAY:
			{
				// Leaving play replaces it with ROOT_SHELL, for which OnCreateState creates no
				// window.
				ChangeState((int)eRootState.ROOT_SHELL, eStateTransitionType.STATE_CHANGE_REPLACE );	
				break;
			}
			case eRootState.ROOT_EXIT:
			{
				break;
			}
		}
	}

	public override void	Init()
	{
		base.Init();
	
		CGameData.GetInstance().SetPreloadBank( m_preloadBank );

		// Added rather than replaced, since no state exists yet at startup.
		ChangeState((int)eRootState.ROOT_PLAY, eStateTransitionType.STATE_CHANGE_ADD);
	}

	/// <summary>Shutdown this instance.</summary>
	public override void	Shutdown()
	{
		// Releases every keyset the preload bank holds; the bank itself stays registered with
		// CGameData.
		m_preloadBank.removeAllKeysets();
	}
}
