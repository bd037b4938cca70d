/// <summary>
/// Callback a listener implements to be told a bar item was selected.
/// </summary>
public interface CGPSBarListener
{
	void OnBarItemSelected(CGPSBar pBar);
}
