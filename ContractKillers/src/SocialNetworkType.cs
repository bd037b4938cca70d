/// <summary>
/// Social networks of the login steps, by their eSocialNetworkType numbers.
/// </summary>
public enum SocialNetworkType
{
    SNT_GAMECENTER = 1,     // eSocialNetworkType.SOCIAL_NETWORK_GAMECENTER
    SNT_FACEBOOK = 2,       // eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK
    SNT_XBOXLIVE = 6        // eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE
}
