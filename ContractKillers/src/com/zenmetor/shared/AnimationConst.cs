namespace com.zenmetor.shared
{
    /// <summary>
    /// Sprite player ids of the scope cursor: archetype (CIID), character (ISID) and animation
    /// (ANTIID). The scope-off cursor is the first archetype and character; its animations are the
    /// normal loop, then the shot.
    /// </summary>
    public class AnimationConst
    {
        public static class CIID
        {
            public const int CID_PISTOLS = 0;
        }

        public static class ISID
        {
            public const int ISID_SCOPE_OFF = 0;
        }

        public static class ANTIID
        {
            public const int ANTID_SCOPE_OFF_NORMAL = 0;
            public const int ANTID_SCOPE_OFF_ON_SHOT = 1;
        }
    }
}
