namespace com.zenmetor.shared
{
    /// <summary>
    /// Events of the game application core that services such as analytics listen to.
    /// </summary>
    public class CBaseGameApp
    {
        public class CoreEvents
        {
            /// <summary>
            /// The app going to the background, coming back and closing: the ids the applet sends
            /// for those (CEvents).
            /// </summary>
            public enum EventTypes : uint
            {
                UIEvent_MinimizeApp = CEvents.CAPP_SUSPEND,
                UIEvent_MaximizeApp = CEvents.CAPP_RESUME,
                GameEvent_Exit = CEvents.CAPP_STOP,
            }
        }
    }
}
