/// <summary>
/// Three spritelink modes: replace, overlay or underlay, with replace as 0.
/// </summary>
public enum SG_SpritelinkType
{
    SPRITELINK_TYPE__REPLACE,
    SPRITELINK_TYPE__OVERLAY,
    SPRITELINK_TYPE__UNDERLAY
}
