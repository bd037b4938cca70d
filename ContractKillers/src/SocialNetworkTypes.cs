/// <summary>
/// Social interface index of a network, as CNGS_Platform.getSocialInterface takes it (the
/// eSocialNetworkType number).
/// </summary>
public static class SocialNetworkTypes
{
    public const int FACEBOOK = 2;      // eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK
}
