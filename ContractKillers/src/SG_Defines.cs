/// <summary>
/// Distinct bit flags (1 to 32) that choose draw callbacks before and after a frame, a layer or a
/// sprite; OR them together to combine.
/// </summary>
public class SG_Defines
{
    public static readonly byte DRAW_CALLBACK_FRAME_PRE = (1 << 0);
    public static readonly byte DRAW_CALLBACK_FRAME_POST = (1 << 1);

    public static readonly byte DRAW_CALLBACK_LAYER_PRE = (1 << 2);
    public static readonly byte DRAW_CALLBACK_LAYER_POST = (1 << 3);

    public static readonly byte DRAW_CALLBACK_SPRITE_PRE = (1 << 4);
    public static readonly byte DRAW_CALLBACK_SPRITE_POST = (1 << 5);
}
