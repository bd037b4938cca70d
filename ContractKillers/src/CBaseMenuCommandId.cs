/// <summary>
/// Command of a menu dialog's close buttons.
/// </summary>
public static class CBaseMenuCommandId
{
    public const uint CLOSE_MENU = 3401910072u;
}
