/// <summary>
/// Window flags by their framework names.
/// </summary>
public static class ZENMETORFlags
{
    /// <summary>
    /// Window.FLAG_CAN_GET_FOCUS: cleared, the window takes no input focus (events still reach it).
    /// </summary>
    public const int ZENMETOR_WINDOW_DONT_HANDLE_INPUT = 64;
}
