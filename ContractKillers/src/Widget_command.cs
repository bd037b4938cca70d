/// <summary>
/// Commands of the level-up window's buttons and of the store's downloadable content.
/// </summary>
public enum Widget_command : uint
{
    CMD_CLOSE_ACK_DIALOG = 2021576573u,
    CMD_FB_PUSH_LEVEL_UP = 4013862418u,
    CMD_ON_DLC_AVAILABLE = 2764005389u,
    CMD_ON_DLC_FAILED = 3514450743u,
    CMD_SHOW_DLC_ERROR = 3696098796u,
    CMD_UPDATE_SHOP_ASSET_BALANCE = 1247627640u
}
