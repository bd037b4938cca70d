/*
 * Runs the gameplay screen as a stack of child states. The GPS map leads through an intermediate
 * screen into hunting, then through another intermediate screen back to the map. Lose, win,
 * level-up and informant screens are pushed on top. OnCreateState builds each child and switches
 * the surface cache it uses. OnStateInterrupt chooses the next state when a child finishes.
 * PopState frees caches under low memory. Pause, finish and break requests go up to the parent as
 * interrupts.
 */
using com.zenmetor.shared;

public class CGameScreen : Window
{
	public enum unlock_awarding_type
	{
		/// <summary>
		/// Starting at -1 puts the first real entry at 0, so UNLOCKS_COUNT equals the four real
		/// unlock types.
		/// </summary>
		UNLOCK_NONE = -1,
		UNLOCK_LOCATION_1,
		UNLOCK_LOCATION_2,
		UNLOCK_EQUIPMENT,
		UNLOCK_WEAPON,

		UNLOCKS_COUNT
	};

	public enum eGameScreenState
	{
		GAMESCREEN_STATE_NONE,
		GAMESCREEN_STATE_GPS_MAP,
		GAMESCREEN_STATE_GPS_LOSE,
		GAMESCREEN_STATE_FREEHUNT_WIN,
		GAMESCREEN_STATE_INTERMEDIATE_BEFORE_HUNTING,
		GAMESCREEN_STATE_INTERMEDIATE_AFTER_HUNTING,
		GAMESCREEN_STATE_HUNTING,
		GAMEPLAY_STATE_PAUSE,
		GAMESCREEN_STATE_LEVEL_UP,
		GAMESCREEN_INFORMANT_PROMPT
	}

	public enum eGameScreenInterrupt
	{
		GAMESCREEN_INTERRUPT_NONE,
		GAMESCREEN_INTERRUPT_FINISHED,
		GAMESCREEN_INTERRUPT_PAUSE,
		GAMESCREEN_INTERRUPT_PAUSE_IN_HUNT
	};

	private const int CDH_PREPARE_TO_HUNT_DIALOG_WIDTH = 300;
	private const int CDH_PREPARE_TO_HUNT_DIALOG_HEIGHT = 100;

	private unlock_awarding_type m_cur_unlock_awarding_type = unlock_awarding_type.UNLOCK_NONE;
	private ICRenderSurface m_gps_map_scr_shot = null;
	/// <summary>
	/// Created fresh with each GPS map state and shared with that screen; the BACK interrupt and
	/// SaveGPSMapData read it.
	/// </summary>
	private CGPSMapScreen.CachedData m_gpsMapScreen_cachedData = null;


	public CGameScreen() : base( false)
	{

	}

	public override void	Dispose()	{
		// Releases the dialog background surface that Init creates.
		App.SurfaceManager().ReleaseSurface( "IDB_DIALOG_WINDOW_BG" );
		m_gpsMapScreen_cachedData = null;
	}

	public override void	Init()	{
		App.SurfaceManager().CreateSurface( "IDB_DIALOG_WINDOW_BG", true );
		ChangeState((int)eGameScreenState.GAMESCREEN_STATE_GPS_MAP, eStateTransitionType.STATE_CHANGE_REPLACE);
	}

	public override void	Shutdown()
	{
	}

	public void	Activate()
	{

	}

	public void	Deactivate()
	{
	}

	public override void OnCommand(ref Event e)
	{
		uint cmd = e.m_cmd;

		switch (cmd)
		{
		case 303465383://MainMenuWidget.kPAUSE_GAME_COMMAND
		case 2535475076:
		case Commands.CMD_OPTIONS:	// the map's title-bar options button (CBaseScreen)
		{
			e.Clear();
			if (GetCurState() == (int)eGameScreenState.GAMESCREEN_STATE_HUNTING)	//hunting
			{
				// When a swerve game exists and has left its hunting state, or time speed is 0 (as
				// DisplayWindow sets while its modal dialogs are up), the request is dropped
				// instead of raising a pause.
				if( App.DGH().getCSwerveGame() != null && App.DGH().getCSwerveGame().GetCurState() != (int)CSwerveGame.game_states_type_t.GAMEPLAY_STATE_HUNTING || App.TimeSpeed() == 0 )
				{
					//already ended and a resume is in progress..
					e.Clear();
				}
				else
				{
					SetInterrupt((int)eGameScreenInterrupt.GAMESCREEN_INTERRUPT_PAUSE_IN_HUNT);
				}
			}
			else
			{
				SetInterrupt((int)eGameScreenInterrupt.GAMESCREEN_INTERRUPT_PAUSE);
			}
			break;
		}
		}
	}

	public bool SaveGame()
	{
		return true;
	}

	/// <summary>Load game.</summary>
	public void	LoadGame()
	{
	}

	public override void PopState()
	{
		// An empty stack leaves id at -1, which matches no case, so only the base pop runs.
		int id = -1;
		if( m_stateStackSize > 0 )
		{
			id = m_stateStack[m_stateStackSize - 1].m_id;
		}

		switch((eGameScreenState)id)
		{
		case eGameScreenState.GAMESCREEN_STATE_INTERMEDIATE_BEFORE_HUNTING:
			{
				if ( App.IsLowMemory() )
				{
					// Leaving the pre-hunt screen under low memory frees cache 1, which the GPS
					// map uses, and cache 3; the post-hunt case frees the hunting cache 2 instead.
					App.SurfaceManager().ClearCache( 1 );
					App.SurfaceManager().ClearCache( 3 );
				}
			}
			break;
		case eGameScreenState.GAMESCREEN_STATE_INTERMEDIATE_AFTER_HUNTING:
			{
				if ( App.IsLowMemory() )
				{
					App.SurfaceManager().ClearCache( 2 );
					App.SurfaceManager().ClearCache( 3 );
				}
			}
			break;
		case eGameScreenState.GAMESCREEN_STATE_GPS_MAP:
			break;
		case eGameScreenState.GAMESCREEN_STATE_GPS_LOSE:
			break;
		case eGameScreenState.GAMESCREEN_STATE_FREEHUNT_WIN:
			break;
		case eGameScreenState.GAMESCREEN_STATE_HUNTING:
			break;
		case eGameScreenState.GAMEPLAY_STATE_PAUSE:
			break;
		case eGameScreenState.GAMESCREEN_STATE_LEVEL_UP:
			break;
		case eGameScreenState.GAMESCREEN_INFORMANT_PROMPT:
			break;
		}

		base.PopState();
	}

	public override void OnCreateState( out Window pOut, int id )
	{
		Window pChild = null;

		switch((eGameScreenState)id)
		{
			case eGameScreenState.GAMESCREEN_STATE_GPS_LOSE:
			{
				CDH_TextScreen pTextScreen = new CDH_TextScreen("IDS_TEXT_GAME_OVER_HUNT_DAY_TITLE", "IDS_TEXT_GAME_OVER_HUNT_DAY");	//"doh!", "You got caught" );
				pTextScreen.setButtons(null, "IDS_DONE");
				pChild = pTextScreen;
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_FREEHUNT_WIN:
			{
				CDH_TextScreen pTextScreen = new CDH_TextScreen();
				pTextScreen.setCaptionText( "Free hunt completed", false );
				pTextScreen.setText( "You successfuly complete free hunt!" );
				pTextScreen.setButtons(null, "IDS_DONE");
				pChild = pTextScreen;
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_LEVEL_UP:
			{
				CDH_LevelUpScreen pLevelUp = new CDH_LevelUpScreen();
				pChild = pLevelUp;
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_GPS_MAP:
			{
				// The map runs on cache 1 after cache 3 is emptied; hunting does the same with
				// cache 2.
				App.SurfaceManager().ClearCache( 3 );
				App.SurfaceManager().SetCurCache( 1 );

				m_gpsMapScreen_cachedData = new CGPSMapScreen.CachedData();
				CGPSMapScreen pGPSScreen = new CGPSMapScreen( m_gpsMapScreen_cachedData );
				pChild = pGPSScreen;
				break;
			}
			case eGameScreenState.GAMESCREEN_INFORMANT_PROMPT:
			{
				CDH_TextScreen pTextScreen = new CDH_TextScreen();
				pTextScreen.setText( "Informant found" );
				pTextScreen.setButtons("IDS_NO", "IDS_YES");
				pChild = pTextScreen;
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_INTERMEDIATE_BEFORE_HUNTING:
			case eGameScreenState.GAMESCREEN_STATE_INTERMEDIATE_AFTER_HUNTING:
			{
				CIntermediateState pIntermediateState = new CIntermediateState();
				pChild = pIntermediateState;
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_HUNTING:
			{
				App.SurfaceManager().ClearCache( 3 );
				App.SurfaceManager().SetCurCache( 2 );

				// Saving stays paused for the whole hunt; OnStateInterrupt resumes it when the
				// hunting state interrupts.
				App.SaveManager().PauseSaving();
				
				CSwerveGame pHunting = new CSwerveGame(m_gps_map_scr_shot, -1);
				// The screenshot is handed to the hunting game once, and this screen drops its
				// reference.
				m_gps_map_scr_shot = null;
				pChild = pHunting;

				App.SoundManager().StopAllMusic( );
				break;
			}
		}

		// Ids with no case, such as GAMEPLAY_STATE_PAUSE, give a null child.
		pOut = pChild;
	}

	////////////////////////////////////////////////////////////////////////////////
	////////////////////////////////////////////////////////////////////////////////
	public override void OnStateInterrupt( int id, Window pState)
	{
		switch((eGameScreenState)id)
		{
			default:
				return;
			case eGameScreenState.GAMESCREEN_STATE_GPS_LOSE:
			case eGameScreenState.GAMESCREEN_STATE_FREEHUNT_WIN:
			case eGameScreenState.GAMESCREEN_STATE_LEVEL_UP:
			{
				// While a level-up is pending, its flag is reset and a level-up screen is pushed;
				// when that screen finishes, this check runs again, so the game only ends once no
				// level-up remains.
				if(App.DGH().GetGamePlayManager().GetLevelUp())
				{
					App.DGH().GetGamePlayManager().ResetLevelUp();
					ChangeState((int)eGameScreenState.GAMESCREEN_STATE_LEVEL_UP, eStateTransitionType.STATE_CHANGE_ADD);
					return;
				}
				EndGame();
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_GPS_MAP:
			{
				int interrupt = pState.GetInterrupt();

				switch( interrupt )
				{
				case (int)CGPSMapScreen.Interrupts.NODE_INTERRUPT_ADVANCE:
				{
					CGPSMapScreen pGPSScreen = (CGPSMapScreen)pState;

					// An advance from the map in the informant state pushes the prompt on top of
					// the map; otherwise the map is replaced by the pre-hunt screen.
					if (pGPSScreen.GetState() == CGPSMapScreen.GPS_STATE_INFORMANT)
					{
						ChangeState((int)eGameScreenState.GAMESCREEN_INFORMANT_PROMPT, eStateTransitionType.STATE_CHANGE_ADD);
					}
					else
					{
						ChangeState((int)eGameScreenState.GAMESCREEN_STATE_INTERMEDIATE_BEFORE_HUNTING, eStateTransitionType.STATE_CHANGE_REPLACE);
					}
					break;
				}
				case (int)CGPSMapScreen.Interrupts.NODE_INTERRUPT_BACK:
					if( m_gpsMapScreen_cachedData.isHuntingTimeElapsed() )
					{
						// special case, it could be that 1 day lots of locations got found. In this case, game play manager already ended this session.
						// so no need to finish again
						int gameType = (int)App.DGH().GetGameType();
						// Only game type 1 finishes the game and shows the lose screen here; other
						// types leave the map state as it is.
						if( gameType != 1 )
						{
							break;
						}
						App.DGH().GetGamePlayManager().FinishGame(true);
						ChangeState((int)eGameScreenState.GAMESCREEN_STATE_GPS_LOSE, eStateTransitionType.STATE_CHANGE_ADD);
					}
					else
					{
						// With hunting time left, going back breaks the game and asks the parent
						// to pause.
						BreakGame();
					}
					break;
				}
				break;
			}
			case eGameScreenState.GAMESCREEN_INFORMANT_PROMPT:
			{
				switch(pState.GetInterrupt())
				{
					// Only interrupt value 2 returns to the previous state; other values leave the
					// prompt open.
					case 2:
					{
						ChangeState((int)eGameScreenState.GAMESCREEN_STATE_NONE, eStateTransitionType.STATE_CHANGE_PREVIOUS);
						break;
					}
				}
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_INTERMEDIATE_BEFORE_HUNTING:
			{
				CreateHunting();
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_INTERMEDIATE_AFTER_HUNTING:
			{
				// Low memory adds a fresh map state; otherwise it returns to the previous one, and
				// CreateHunting makes the same choice for hunting.
				eStateTransitionType trans = App.IsLowMemory() ? eStateTransitionType.STATE_CHANGE_ADD : eStateTransitionType.STATE_CHANGE_PREVIOUS;
				ChangeState((int)eGameScreenState.GAMESCREEN_STATE_GPS_MAP, trans);
				break;
			}
			case eGameScreenState.GAMESCREEN_STATE_HUNTING:
			{
				// Matches the PauseSaving call made when the hunting state was created.
				App.SaveManager().ResumeSaving();
				App.HuntingInfo().AfterSceneActivity();
				ChangeState((int)eGameScreenState.GAMESCREEN_STATE_INTERMEDIATE_AFTER_HUNTING, eStateTransitionType.STATE_CHANGE_REPLACE);
			}
			break;
			case eGameScreenState.GAMEPLAY_STATE_PAUSE:
			break;
		}
	}

	public void	CreateGPSMapScreenShot( CGPSMapScreen pGPSScreen )
	{
	}

	public void	BreakGame()
	{
		App.DGH().GetGamePlayManager().BreakGame();
		SetInterrupt((int)eGameScreenInterrupt.GAMESCREEN_INTERRUPT_PAUSE);
	}

	public void CreateHunting()
	{
		eStateTransitionType trans = App.IsLowMemory() ? eStateTransitionType.STATE_CHANGE_ADD : eStateTransitionType.STATE_CHANGE_PREVIOUS;
		ChangeState((int)eGameScreenState.GAMESCREEN_STATE_HUNTING, trans);
	}

	public void	EndGame()
	{
		SetInterrupt((int)eGameScreenInterrupt.GAMESCREEN_INTERRUPT_FINISHED);
	}

	public void SaveGPSMapData()
	{
		// Relies on m_gpsMapScreen_cachedData set by the GPS map state; Dispose sets it to null.
		CDH_GameDayData pTempGameDayData = (CDH_GameDayData)App.DGH().GetGamePlayManager().GetGameData();
		DataOutputStream dos = new DataOutputStream();
		m_gpsMapScreen_cachedData.Serialize ( dos );

		byte[] data = dos.GetData();
		uint size = dos.GetDataSize();

		pTempGameDayData.SetGPSMapData(ref data, size);
	}

	public object GetAwardedAchievementScreen(unlock_awarding_type type)
	{
		return null;
	}
}
