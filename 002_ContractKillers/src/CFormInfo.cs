/// <summary>
/// Command that makes the shop refresh its medkit caption.
/// </summary>
public static class CFormInfo
{
    public const uint EVENT_CHANGE_MEDKIT_CAPTION = 1035950647u;
}
