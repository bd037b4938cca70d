/// <summary>
/// Command that makes the shop refresh its medkit caption.
/// </summary>
public static class CFormInfo
{
    public const uint EVENT_CHANGE_MEDKIT_CAPTION = EventIDs.EVENT_UPDATE_STATUS_WINDOW;
}
