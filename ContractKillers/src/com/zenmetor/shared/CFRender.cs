namespace com.zenmetor.shared
{
    /// <summary>
    /// Render primitive modes; the normal mode is 0, DGHelper.DrawImage's default.
    /// </summary>
    public static class CFRender
    {
        public const int RENDER_PRIMITIVE_NORMAL = 0;
    }
}
