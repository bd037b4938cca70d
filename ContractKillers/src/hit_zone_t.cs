/// <summary>
/// Hit zones: kill (0), vital (1), non-vital (2) and milk (3).
/// </summary>
public enum hit_zone_t : int
{
    ZONE_KILL = 0,
    ZONE_VITAL,
    ZONE_NON_VITAL,
    ZONE_MILK
};
