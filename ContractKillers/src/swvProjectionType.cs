/// <summary>
/// Slots of the parameter array that Camera.getProjection fills: field of view, aspect ratio,
/// near and far distance, in that order.
/// </summary>
public enum swvProjectionType
{
	SWV_CP_FOV,
	SWV_CP_ASPECT,
	SWV_CP_NEAR,
	SWV_CP_FAR,
	SWV_CP_COUNT
}
