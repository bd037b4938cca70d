namespace com.zenmetor.shared
{
    /// <summary>
    /// Life-cycle events the applet sends to the app. The values are the engine's system event ids
    /// (GlobalEventIds.EventId_AppStart, _AppStop, _AppSuspend, _AppResume and _DeviceClosed), in
    /// the order CGameApp_InterestingEvents lists them.
    /// </summary>
    public static class CEvents
    {
        public const uint CAPP_START = 1733568088u;
        public const uint CAPP_STOP = 913654400u;
        public const uint CAPP_SUSPEND = 1411673571u;
        public const uint CAPP_RESUME = 1967276899u;
        public const uint CAPP_TERMINATE = 1364371259u;
    }
}
