/// <summary>
/// Command of the challenges dialog's view button (below 2^31: the caller casts it to int).
/// </summary>
public static class ButtonMenuCommandIds
{
    public const uint CHALLENGES = GlobalEventIds.EventId_ViewChallengesButton;
}
