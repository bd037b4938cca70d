/// <summary>
/// Window commands of the pause/settings menu, the screens' back and options buttons and the
/// in-game popups. Where another file sends or handles the same command by its number, the value
/// is that number; the values named after a GlobalEventIds entry are that entry's.
/// </summary>
public static class Commands
{
    public const uint Back = 555763780u;                            // GlobalEventIds.EventId_WidgetBack ("// Back" in CDH_SliderScreen)
    public const uint Cancel = 39290172u;                           // GlobalEventIds.EventId_Cancel
    public const uint Done = 3014271717u;                           // GlobalEventIds.EventId_DoneButton
    public const uint ResumeGame = 990617703u;                      // GlobalEventIds.EventId_ContinueButton
    public const uint Settings = 201326694u;                        // GlobalEventIds.EventId_SettingsButton
    public const uint ReturnToGps = 615666768u;                     // GlobalEventIds.EventId_ReturnToGps
    public const uint QuitGame = 634018128u;                        // GlobalEventIds.EventId_QuitApplication
    public const uint ShowHelp = 3105279018u;                       // GlobalEventIds.EventId_OptionMenuHelp
    public const uint Objective = 1286719036u;                      // GlobalEventIds.EventId_ShowObjective
    public const uint ResetProgress = 1947494242u;                  // GlobalEventIds.EventId_ResetProgress
    public const uint RestartGame = 914112787u;                     // DisplayWindow shows the restart dialog for it
    public const uint PauseClosed = 320311367u;                     // GlobalEventIds.EVentId_WidgetUnpause (CDH_PauseScreen resumes on it)
    public const uint FactionsClosed = 2470049666u;
    public const uint ShowInviteFriends = 340644356u;

    public const uint CMD_BACK = 2535475076u;                       // CMD_BACK of CShopBloodWindows
    public const uint CMD_PP_EXIT_BACK = 2137870063u;
    public const uint CMD_OPTIONS = 150145921u;                     // GlobalEventIds.EventId_WidgetOptions
    public const uint CMD_BACK_TO_REMOTE_MENU = 2951093184u;
    public const uint CMD_CGIFT_FRIEND_WINDOW_ACTION = 2330129582u;

    // Sent with WindowApp.HandleTunnelCommand by the game and shown by CPopupController.
    public const uint ZENMETOR_CMD_HEADSHOT = 3815988872u;          // GlobalEventIds.EventId_Headshot
    public const uint ZENMETOR_CMD_LEVEL_UP = 1789304786u;          // CProgressSystem.EV_LEVEL_UP
    public const uint ZENMETOR_CMD_MULTIPLIER_FOR_XP = 2900075560u; // CProgressSystem.EV_MULTIPLE_BONUS
    public const uint ZENMETOR_CMD_UPDATE_ENEMY_COUNT = 2917095863u;// sent by CSwerveGame with the enemies left
    public const uint ZENMETOR_CMD_MEDKIT_PICKED = 1218576153u;     // sent by DRADARIA_Player with the health restored
    public const uint ZENMETOR_CMD_BOSS_ESCAPE = 2641880907u;       // sent by CSwerveGame while the boss runs away
    public const uint ZENMETOR_CMD_BOSS_ARRIVED = 3563287761u;      // sent by CSwerveGame when the boss spawns
}
