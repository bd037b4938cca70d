/// <summary>
/// Server message (envelope) types of challenge invites, as CNotificationHandler reads them:
/// 1008 adds a challenge invite to the news feed, 1009 an accepted answer.
/// </summary>
public static class IDS
{
    public const long INCENTIVIZED_CHALLENGE_INVITE = 1008;
    public const long INCENTIVIZED_CHALLENGE_INVITE_CONFIRMATION = 1009;
}
