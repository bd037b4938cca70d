/// <summary>
/// Callback a listener implements to be told an instant informant was selected.
/// </summary>
public interface CGPSInstantInformantListener
{
	void OnGPSInstantInformantSelected(CGPSInstantInformant pInformant);
}
