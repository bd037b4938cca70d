/// <summary>
/// Receives camera selections, save requests and sub-contract placements with a radius.
/// </summary>
public interface CGPSCameraListener
{
	void OnCameraSelected(CGPSHauntCamera pCamera);

	void NeedSave();

	void PlaceSubContract(CGPSSubContract subContract, uint radius);
}
