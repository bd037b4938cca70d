/// <summary>
/// Callback a listener implements to be told a leaderboards item was selected.
/// </summary>
public interface CGPSCGPSLeaderboardsListener
{
	void OnLeaderboardsItemSelected(CGPSLeaderboards pLeaderboards);
}
