/*
 * Colour helpers: named 0xAARRGGBB colours with an alpha setter, and a four-channel fixed-point
 * colour whose white has every channel full.
 */
namespace com.zenmetor.shared
{
    /// <summary>
    /// Colour formats and helpers. A8R8G8B8_t packs a colour into a uint as 0xAARRGGBB;
    /// ARGB_fixed_t holds four 16.16 fixed-point channels (65536 = 1.0).
    /// </summary>
    public static class Color
    {
        public enum Format
        {
            X8R8G8B8
        }

        public static class A8R8G8B8_t
        {
            public const uint White = 0xFFFFFFFF;
            public const uint Black = 0xFF000000;
            public const uint Grey = 0xFF808080;

            public static void SetAlpha(ref uint color, byte alpha)
            {
                // The mask keeps red, green and blue and replaces only the top byte; for example,
                // Grey with alpha 0x80 gives 0x80808080.
                color = (color & 0x00FFFFFF) | ((uint)alpha << 24);
            }
        }

        public struct ARGB_fixed_t
        {
            public int a, r, g, b;

            public ARGB_fixed_t(int a, int r, int g, int b)
            {
                this.a = a; this.r = r; this.g = g; this.b = b;
            }

            public static ARGB_fixed_t GetWhite()
            {
                // All four channels are at 1.0, so this is opaque white.
                return new ARGB_fixed_t(0x10000, 0x10000, 0x10000, 0x10000);
            }
        }
    }
}
