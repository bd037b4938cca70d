namespace com.zenmetor.shared
{
    /// <summary>
    /// 32-bit colour, alpha in the top byte, then red, green, blue. A value type, so SetAlpha on a
    /// copy leaves shared constants alone.
    /// </summary>
    public struct Color_A8R8G8B8
    {
        public uint color;

        public Color_A8R8G8B8(uint c) { color = c; }

        /// <summary>
        /// Each component is cut to its low 8 bits.
        /// </summary>
        public Color_A8R8G8B8(int a, int r, int g, int b)
        {
            color = ((uint)(a & 0xFF) << 24) | ((uint)(r & 0xFF) << 16) | ((uint)(g & 0xFF) << 8) | (uint)(b & 0xFF);
        }

        public int GetAlpha() { return (int)(color >> 24); }

        public void SetAlpha(int a) { color = (color & 0x00FFFFFF) | ((uint)(a & 0xFF) << 24); }
    }
}
