/// <summary>
/// Content manager states; NUM_CMS equals 5, the count before it, and CMS_INVALID follows.
/// </summary>
public enum ContentManagerStatus
{
	CMS_UPLOADING,
	CMS_DOWNLOADING,
	CMS_DELETING,
	CMS_IDLE,
	CMS_LOCK,
	NUM_CMS,
	CMS_INVALID
}
