/// <summary>
/// Callback a listener implements to be told a cooperation item was selected.
/// </summary>
public interface CGPSCGPSCooperationListener
{
	void OnCooperationItemSelected(CGPSCooperation pCooperation);
}
