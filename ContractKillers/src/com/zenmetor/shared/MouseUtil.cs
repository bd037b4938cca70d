namespace com.zenmetor.shared
{
    /// <summary>
    /// Reads the cursor position of a mouse event's second parameter, packed as TouchUtil packs a
    /// touch: x in the low 16 bits, y in the high 16 bits, each signed.
    /// </summary>
    public static class MouseUtil
    {
        public static int MOUSE_EVENT_GET_X(uint param)
        {
            return (short)(param & 0xFFFF);
        }

        public static int MOUSE_EVENT_GET_Y(uint param)
        {
            return (short)(param >> 16);
        }
    }
}
