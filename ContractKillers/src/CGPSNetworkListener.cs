/// <summary>
/// Callback a listener implements to be told a network item was selected.
/// </summary>
public interface CGPSNetworkListener
{
	void OnGPSNetworkSelected(CGPSNetwork listener);
}
