/// <summary>
/// The commands a CDialogWindow's first and second buttons report to the dialog's subclasses.
/// </summary>
public static class EvCmd
{
    public const uint REP_BUTTON0 = WindowApp.WINDOW_COMMAND_ACCEPT;
    public const uint REP_BUTTON1 = WindowApp.WINDOW_COMMAND_REJECT;
}
