/// <summary>
/// Commands of the shop item info window, its buttons and dialogs. The values the window's own
/// switch also handles by number are those numbers.
/// </summary>
public static class EventIDs
{
    public const uint EVENT_NONE = 0u;                              // GlobalEventIds.EventId_None
    public const uint EVENT_BACK = 1599225049u;                     // GlobalEventIds.EventId_Back
    public const uint EVENT_EQUIP = 1499075744u;                    // GlobalEventIds.EventId_EquipButton
    public const uint EVENT_CREDITS_BUTTON = 2487474975u;           // GlobalEventIds.EventId_BUY_CREDITS
    public const uint EVENT_BUY_WEAPON_CONFIRM = 2377349607u;       // GlobalEventIds.EventId_ConfirmBuyingInShop
    public const uint EVENT_ITEM_WAS_PURCHASED = 2180519458u;       // CShopItemButton.Label updates its count on it
    public const uint EVENT_BUY_OR_USE_WEAPON = 2849870099u;
    public const uint EVENT_BUY_IAPCURRENCY = 365426748u;
    public const uint EVENT_CLOSE = 24953018u;
    public const uint EVENT_UPDATE_STATUS_WINDOW = 3827798207u;
    public const uint EVENT_REFRESH_CREDITS_LABEL = 764166533u;
    public const uint EVENT_WEAPON_IS_BOUGHT = 3270832243u;
    public const uint EVENT_BUY_AMMO = 1985090113u;
}
