/// <summary>
/// Callback a listener implements to be told an achievements item was selected.
/// </summary>
public interface CGPSCGPSAchievementsListener
{
	void OnAchievementsItemSelected(CGPSAchievements pAchievements);
}
