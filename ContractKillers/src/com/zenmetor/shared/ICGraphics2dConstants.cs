namespace com.zenmetor.shared
{
    /// <summary>
    /// Position flags; callers pass them to Window.SetAlign, so they carry Window's ALIGN_* values.
    /// </summary>
    public static class ICGraphics2dConstants
    {
        public const int POS_LEFT = 0x0001;
        public const int POS_RIGHT = 0x0002;
        public const int POS_HCENTER = 0x0004;
        public const int POS_TOP = 0x0008;
        public const int POS_BOTTOM = 0x0010;
        public const int POS_VCENTER = 0x0020;
        public const int POS_CENTER = POS_HCENTER | POS_VCENTER;
    }
}
