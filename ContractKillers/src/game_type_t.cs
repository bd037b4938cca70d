/// <summary>
/// Game types; GAME_TYPES_COUNT is 3, counting GAME_TYPE_NONE at 0.
/// </summary>
public enum game_type_t : int
{
    GAME_TYPE_NONE = 0,
    GAME_TYPE_FREE_HUNT,
    GAME_TYPE_REPLAY,
    GAME_TYPES_COUNT
};
