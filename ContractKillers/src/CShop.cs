/// <summary>
/// Commands the regular shop handles. CRegularShop.SWITCH_OTHER_FILTER must have the value of
/// SWITCH_OTHER_FILTER: the shop's buttons send this one and its switch tests that one.
/// </summary>
public static class CShop
{
    public const uint SWITCH_OTHER_FILTER = 2449910572u;
    public const uint HIDE_WAIT_WINDOW = 2261650781u;
    public const uint IAP_ERROR = 747146655u;
    public const uint SHOW_TAB_INFO_WINDOW = 1006561415u;
    public const uint TUTORIAL_CHANGED = 2868378965u;
}
