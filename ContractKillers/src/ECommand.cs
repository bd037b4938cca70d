/// <summary>
/// Command the career window tunnels when it closes.
/// </summary>
public static class ECommand
{
    public const uint BACK_TO_MENU = 1903760200u;
}
