/// <summary>
/// Tunnel commands the tutorial follows. A command that another window sends under its own name
/// is that name's value.
/// </summary>
public static class GlobalCommands
{
    public const uint CMD_UPDATE_WEAPON_CAPTION = 3345447829u;      // sent by CChoiseItemScreen with the weapon id
    public const uint CMD_WEAPON_PICK = 2483799651u;                // sent by CChoiseItemScreen when a weapon is picked
    public const uint CMD_NET_INFORMANT_CLICK = 2978363101u;        // GlobalEventIds.EventId_HomeOpened, sent by DRADARIA_GPSMap when the safehouse opens
    public const uint CMD_MAP_SHOWN = 1074164354u;                  // sent by DRADARIA_GPSHud when the map gets focus
    public const uint CMD_TUTORIAL_UPDATE = CShop.TUTORIAL_CHANGED; // the regular shop updates its tab locks on it
    public const uint CMD_SHOP_BUY_CLICK = EventIDs.EVENT_WEAPON_IS_BOUGHT;
    public const uint CMD_WEAPON_UPGRADE_CLICK = EventIDs.EVENT_BUY_AMMO;
    public const uint CMD_SHOP_CLOSE_CLICK = CZenmetorMenuScreen.ANALYTICS_BUTTON_EXIT_SHOP;
    public const uint CMD_SHOP_PREV_STATE = 3726603271u;            // GlobalEventIds.EventId_LockedTabPressed, sent by CTabWindow
    public const uint CMD_NETWORK_OPENED = 2637908045u;
    public const uint CMD_CLOSE_NETWORK = 3274655600u;
    public const uint CMD_WEAPON_CHOICE_OPENED = 2899257689u;
    public const uint CMD_AVATAR_PICK = 2533788482u;
    public const uint CMD_TUTORIAL_SHOW_HINT = 1595235597u;
    public const uint CMD_SHOP_OPENED = CZenmetorMenuScreen.ANALYTICS_BUTTON_BACK_OF_TABS; // sent by CRegularShop.Init in the tutorial
    public const uint CMD_HOME_PRESS_WEAPON = 2323221493u;
    public const uint CMD_MAP_INFORMANT_PICK = 3752727007u;         // GlobalEventIds.EventId_MissionSetOnCamera, sent by DRADARIA_GPSMap
    public const uint CMD_UPDATE_MAP = 3142495143u;
    public const uint CMD_ASSASSINATION_START = 2611162860u;
    public const uint CMD_UNBLOCK_UI = 1034293593u;                 // GlobalEventIds.EventId_TutorialFinished: the map starts the after-tutorial login
}
