/// <summary>
/// Social interfaces of the game service, by their eSocialNetworkType numbers (the game's own
/// service is SOCIAL_NETWORK_ZENMETOR).
/// </summary>
public enum SocialInterfaceIDs
{
    NGS_SOCIAL_INTERFACE_GSERVE = 0,
    NGS_SOCIAL_INTERFACE_GAMECENTER = 1,
    NGS_SOCIAL_INTERFACE_FACEBOOK = 2
}
