/// <summary>
/// Sprite transforms of the sprite player; TRANS_NONE draws a sprite as stored.
/// </summary>
public static class SquareTransform
{
    public const byte TRANS_NONE = 0;
}
