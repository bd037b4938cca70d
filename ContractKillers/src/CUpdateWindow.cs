/// <summary>
/// Commands that ask the shop to rebuild its pages after the data behind them changed.
/// </summary>
public static class CUpdateWindow
{
    public const uint EVENT_UPDATE = 761058883u;
    public const uint EVENT_UPDATE_AMMO_PACK = 2464380058u;
    public const uint EVENT_UPDATE_CURRENCIES = 3959198223u;
}
