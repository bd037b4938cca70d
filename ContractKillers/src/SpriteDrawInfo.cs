/// <summary>
/// A sprite ID with signed 16-bit X and Y drawing offsets.
/// </summary>
public struct SpriteDrawInfo
{
    public ushort spriteID;
    public short offsetX;
    public short offsetY;
}
