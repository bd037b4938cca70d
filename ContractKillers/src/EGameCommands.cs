/// <summary>
/// Command of the avatar button of the player info panel.
/// </summary>
public enum EGameCommands : uint
{
    COMMAND_ON_CHANGE_AVATAR = 507724962u   // GlobalEventIds.EventId_ChangeAvatarButton, CStatWindow.OPEN_AVATAR_WIN
}
