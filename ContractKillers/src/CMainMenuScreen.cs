/// <summary>
/// Commands the network (home) window tunnels to the main menu screen and the tutorial.
/// </summary>
public static class CMainMenuScreen
{
    public enum eMainMenuScreenCommand : uint
    {
        MM_cmdBack = GlobalCommands.CMD_NETWORK_OPENED,             // focus is back on the network window
        MM_cmdNetworkBack = GlobalCommands.CMD_CLOSE_NETWORK,
        MM_cmdWeaponChoicePressed = GlobalCommands.CMD_WEAPON_CHOICE_OPENED,
        MM_cmdAvatarChoicePressed = GlobalCommands.CMD_AVATAR_PICK,
        MM_cmdStopTut = GlobalCommands.CMD_TUTORIAL_SHOW_HINT,      // a menu button the tutorial blocks was pressed
        MM_cmdFocusOverlay = 3808389299u,
        MM_cmdAvatar = 2831623354u
    }
}
