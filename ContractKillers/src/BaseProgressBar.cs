/// <summary>
/// Text modes of a progress bar, as the DRADARIA_ProgressBar.PB_MODE_* flags they stand for.
/// </summary>
public class BaseProgressBar
{
    public static class DisplayModeFlags
    {
        public const int DISPLAY_NONE = 0;
        public const int DISPLAY_CURR_VALUE = 1;            // PB_MODE_CURRVALUE
        public const int DISPLAY_CURR_VALUE_AND_DESC = 3;   // PB_MODE_CURRVALUE | PB_MODE_MAX_VALUE
    }
}
