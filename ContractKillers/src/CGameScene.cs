/*
 * Runs the game's top-level state stack. Init starts with a license check in demo builds and with
 * loading otherwise. OnCreateState builds the window for each state, and OnStateInterrupt acts on
 * what that child window reports by replacing, pushing or popping states, or by raising this
 * scene's own interrupt. Loading hands off to the game screen, which can push a GPS pause or a
 * hunt pause. Both pauses freeze game time at speed 0 and restore speed 1 when the pause window
 * reports back. States that have no case in OnCreateState produce a null window.
 */
using System;
using com.zenmetor.m3g;
using com.zenmetor.shared;

public class CGameScene : Window
{

    private enum eGameState
    {
        GAME_NONE,
        GAME_LICENSE_CHECK,
        GAME_LICENSE_CHECK_FINISHED,
        GAME_DEMO_PLAY_CONFIRM,
        GAME_DEMO_PLAY_EXPIRED,
        GAME_DEMO_TIME_EXPIRED,
        GAME_DEMO_UPGRADE,
        GAME_LOAD,
        GAME_PLAYING,
        GAME_PAUSED_IN_GPS,
        GAME_PAUSED_IN_HUNT,
        GAME_OPTIONS,
        GAME_QUIT_CONFIRM,
        GAME_SAVE_WARNING,
        GAME_SAVE_SUCCESS,
        GAME_SAVE_ERROR,
        GAME_ENTER_SCORE,
        GAME_ENTER_SCORE_ERROR,
        GAME_LOW_SCORES,
    };

    /// <summary>
    /// Menu string IDs for the two pause screens; the hunt table has an extra entry for returning
    /// to GPS.
    /// </summary>
    public static String[] kTableMenuPause_GPS = { "IDS_PAUSE_MENU_RESUME", "IDS_MENU_OPTIONS", "IDS_PAUSE_MENU_QUIT" };
    public static String[] kTableMenuPause_Hunt = { "IDS_PAUSE_MENU_RESUME", "IDS_MENU_OPTIONS", "IDS_MENU_RETURN_TO_GPS", "IDS_PAUSE_MENU_QUIT" };

    private App m_pGlobalNav;
    private CResBank m_bank;

    public CGameScene()
        : base(false)
    {
    }

    public override void Dispose()
    {
    }

    public void AtExitGGN(int pUserData)
    {
        // Show the game layer
        CGameApp.GetInstance().SetRenderingEnabled(true);
    }

    public override void Init()
    {
        
        if (CDemoMgr.GetInstance().IsDemo() == true)
        {
            ChangeState((int)eGameState.GAME_LICENSE_CHECK, WindowColor.eStateTransitionType.STATE_CHANGE_ADD);
        }
        else
        {
            ChangeState((int)eGameState.GAME_LOAD, WindowColor.eStateTransitionType.STATE_CHANGE_ADD);
        }
    }

    public override void Shutdown()
    {
        // The keysets are released only when a bank has been set.
        if (m_bank != null)
        {
            m_bank.removeAllKeysets();
        }
    }

    public virtual bool HandleEvent(uint id, object param1, object param2)
    {
        return false;
    }

    public override void Update()
    {
        base.Update();
        UInt32 deltaTimeMS = (UInt32)WindowApp.DeltaTimeMS();
    }

    public override void OnCreateState(out Window pOut, int id)
    {
        Window window = null;

        // Runs for every state window created, before the switch, so the free-hunt game type is
        // set again on each state change.
        App.DGH().GetGamePlayManager().SetGameType(game_type_t.GAME_TYPE_FREE_HUNT);

        switch ((eGameState)id)
        {

            case eGameState.GAME_LOAD:
                CDH_LoadingScreen loadingscreen = new CDH_LoadingScreen(false);
                // The loading screen preloads the "KEYSET_RES_PRELOAD" keyset from this scene's
                // bank.
                loadingscreen.SetResInfo(m_bank, "KEYSET_RES_PRELOAD", 0);
                window = loadingscreen;
                break;

            case eGameState.GAME_PLAYING:

                CGameScreen gamescreen = new CGameScreen();
                window = gamescreen;
                break;

            case eGameState.GAME_PAUSED_IN_GPS:
                // Speed 0 stops game time while the pause screen is up; OnStateInterrupt sets it
                // back to 1.
                App.SetTimeSpeed(0.0f);

                bool isForceExit = false;

                CDH_PauseScreen pausescreen = new CDH_PauseScreen(false, isForceExit);

                window = pausescreen;
                break;

            case eGameState.GAME_PAUSED_IN_HUNT:
                {
                    // A hunt pause also silences all sounds, stops media playback and stops
                    // vibration before it freezes time.
                    App.SoundManager().StopAll();

                    com.zenmetor.shared.ICMediaPlayer.GetInstance().Stop();
                    com.zenmetor.shared.ICMediaPlayer.GetInstance().StopVibrate();

                    App.SetTimeSpeed(0.0f);
                    // isForceExit was declared in the GPS case above, and C# switch sections share
                    // one scope, so here it is only assigned.
                    isForceExit = false;

                    game_type_t gameType = App.DGH().GetGameType();
                    // Force exit ends up true only in free hunt outside the tutorial: free hunt
                    // with the tutorial active gives false, because the tutorial check comes
                    // second and overrides it.
                    if (gameType == game_type_t.GAME_TYPE_FREE_HUNT)
                    {
                        isForceExit = true;
                    }

                    if (App.TutorialManager().IsPlayerInTutorial())
                    {
                        isForceExit = false;
                    }

                    CDH_PauseScreen pausehuntscreen = new CDH_PauseScreen(true, isForceExit);

                    window = pausehuntscreen;
                    break;
                }
        }

        pOut = window;

    }

    public override void OnStateInterrupt(int id, Window pState)
    {
        switch ((eGameState)id)
        {
            case eGameState.GAME_LOAD:
                // Interrupt 1 from the loading screen replaces it with the game screen; any other
                // value pushes a hunt pause on top of it.
                switch (pState.GetInterrupt())
                {
                    case 1:
                        ChangeState((int)eGameState.GAME_PLAYING, WindowColor.eStateTransitionType.STATE_CHANGE_REPLACE);
                        break;
                    default:
                        ChangeState((int)eGameState.GAME_PAUSED_IN_HUNT, WindowColor.eStateTransitionType.STATE_CHANGE_ADD);
                        break;
                }
                break;

            case eGameState.GAME_PLAYING:
                switch ((CGameScreen.eGameScreenInterrupt)pState.GetInterrupt())
                {
                    case CGameScreen.eGameScreenInterrupt.GAMESCREEN_INTERRUPT_FINISHED:
                        // A finished game screen is reported upward as this scene's interrupt 1.
                        SetInterrupt(1);
                        break;

                    case CGameScreen.eGameScreenInterrupt.GAMESCREEN_INTERRUPT_PAUSE:
                        ChangeState((int)eGameState.GAME_PAUSED_IN_GPS, WindowColor.eStateTransitionType.STATE_CHANGE_ADD);
                        break;

                    case CGameScreen.eGameScreenInterrupt.GAMESCREEN_INTERRUPT_PAUSE_IN_HUNT:
                        ChangeState((int)eGameState.GAME_PAUSED_IN_HUNT, WindowColor.eStateTransitionType.STATE_CHANGE_ADD);
                        break;
                }
                break;

            case eGameState.GAME_PAUSED_IN_GPS:

                switch ((eNodeInterrupt)pState.GetInterrupt())
                {
                    case eNodeInterrupt.NODE_INTERRUPT_BACK:
                        // BACK pops the pause and resumes play underneath; ADVANCE reports
                        // interrupt 2 upward.
                        PopState();
                        break;
                    case eNodeInterrupt.NODE_INTERRUPT_ADVANCE:
                        SetInterrupt(2);
                        break;

                }

                // Time speed is restored after any interrupt from the GPS pause, including values
                // that match neither case.
                App.SetTimeSpeed(1.0f);
                break;

            case eGameState.GAME_PAUSED_IN_HUNT:

                
                switch ((eNodeInterrupt)pState.GetInterrupt())
                {
                    case eNodeInterrupt.NODE_INTERRUPT_BACK:
                        App.SetTimeSpeed(1.0f);
                        PopState();
                        break;
                    case eNodeInterrupt.NODE_INTERRUPT_ADVANCE:
                        App.SetTimeSpeed(1.0f);
                        // An exit to GPS pops the pause and then ends the bounty as a defeat for
                        // refusing to fight; any other ADVANCE reports interrupt 2 upward.
                        if (((CDH_PauseScreen)pState).isWasExitToGPS())
                        {
                            PopState();
                            App.DGH().getCSwerveGame().FinishGameWithResult(EBountyResult.BOUNTY_RESULT_PLAYER_WAS_DEFEATED_BY_REFUSING_FIGHT, true);
                        }
                        
                        else
                        {
                            SetInterrupt(2);
                        }
                        break;
                }
                break;
        }

    }

    public override void OnPause()
    {
    }

}
