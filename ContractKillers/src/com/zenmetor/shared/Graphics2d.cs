namespace com.zenmetor.shared
{
    /// <summary>
    /// Anchor flags passed to Window.DrawImage, so they carry Window's ALIGN_* values.
    /// </summary>
    public static class Graphics2d
    {
        public const int LEFT = 0x0001;
        public const int TOP = 0x0008;
    }
}
