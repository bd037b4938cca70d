namespace com.zenmetor.shared
{
    /// <summary>
    /// Draw parameters for DGHelper.DrawImage: left/top alignment adds no offset and no scissor adds
    /// no align flag, so all three are 0.
    /// </summary>
    public static class DrawParams
    {
        public const int DP_ALIGN_LEFT = 0;
        public const int DP_ALIGN_TOP = 0;
        public const uint kNoScissor = 0;
    }
}
