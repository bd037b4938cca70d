namespace com.zenmetor.shared
{
    /// <summary>
    /// Commands of the two on-screen soft buttons: the left one is the soft back key
    /// (EventId_InputSoftkeyBack), the right one the soft action key (EventId_InputSoftkeyAction).
    /// </summary>
    public static class ButtonMappingHelper
    {
        public const uint LeftButton = 3563016926u;
        public const uint RightButton = 1600235594u;
    }
}
