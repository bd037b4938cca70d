/// <summary>
/// Callback a listener implements to be told a haunt was selected.
/// </summary>
public interface CGPSHauntListener
{
	void OnHauntSelected(CGPSHaunt pHaunt);
}
