/// <summary>
/// Analytics commands of the shop's exit and back-of-tabs buttons.
/// </summary>
public static class CZenmetorMenuScreen
{
    public const uint ANALYTICS_BUTTON_EXIT_SHOP = 1320441722u;
    public const uint ANALYTICS_BUTTON_BACK_OF_TABS = 4138047975u;
}
