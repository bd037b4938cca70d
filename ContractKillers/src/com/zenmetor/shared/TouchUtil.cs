namespace com.zenmetor.shared
{
    /// <summary>
    /// Packs a touch position into the second parameter of a touch event: x in the low 16 bits,
    /// y in the high 16 bits, each signed, so a drag that leaves the screen keeps its sign.
    /// </summary>
    public static class TouchUtil
    {
        public static uint TOUCH_EVENT_PARAM(int x, int y)
        {
            return (uint)(ushort)x | ((uint)(ushort)y << 16);
        }

        public static int TOUCH_EVENT_GET_X(uint param)
        {
            return (short)(param & 0xFFFF);
        }

        public static int TOUCH_EVENT_GET_Y(uint param)
        {
            return (short)(param >> 16);
        }
    }
}
