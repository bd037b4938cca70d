namespace com.zenmetor.shared
{
    /// <summary>
    /// An event as the listeners receive it (CMessage is the kind the app sends), and the ids of
    /// the platform events. Ids that the engine also lists in GlobalEventIds keep its values, so
    /// the app's listener (CGameApp_InterestingEvents) hears them; the others only need to differ.
    /// </summary>
    public class CEvent
    {
        // Life cycle (same ids as CEvents)
        public const uint EVENT_DEACTIVATE = 2215179113u;            // EventId_AppLostFocus
        public const uint EVENT_ACTIVATE = 1732285487u;              // EventId_AppFocus
        public const uint EVENT_SUSPEND = CEvents.CAPP_SUSPEND;
        public const uint EVENT_RESUME = CEvents.CAPP_RESUME;

        // Keys
        public const uint EVENT_KEY_PRESS = 3343010790u;             // EventId_KeyPressed
        public const uint EVENT_KEY_RELEASE = 1134794776u;           // EventId_KeyReleased

        // Mouse
        public const uint EVENT_MOUSE_MOVE = 2186393822u;            // EventId_MouseMove
        public const uint EVENT_MOUSE_LPRESS = 2300082508u;          // EventId_MouseButtonDown
        public const uint EVENT_MOUSE_LRELEASE = 1386813809u;        // EventId_MouseButtonUp
        public const uint EVENT_MOUSE_RPRESS = 0x4D520001u;
        public const uint EVENT_MOUSE_RRELEASE = 0x4D520002u;
        public const uint EVENT_MOUSE_ADD = 0x4D520003u;

        // Touch: param1 is the touch id, param2 the position (TouchUtil)
        public const uint EVENT_TOUCH_BEGAN = 902053462u;            // EventId_TouchBegan
        public const uint EVENT_TOUCH_MOVE = 902532892u;             // EventId_TouchMoved
        public const uint EVENT_TOUCH_ENDED = 902008092u;            // EventId_TouchEnded
        public const uint EVENT_TOUCH_REMOVE = 1460124008u;          // EventId_TouchCancelled
        public const uint EVENT_TOUCH_ADD = 0x54430001u;
        public const uint EVENT_TOUCH_RESIZED = 0x54430002u;

        // Device
        public const uint EVENT_ACCELERATION = 2903985391u;          // EventId_DeviceAcceleration
        public const uint EVENT_ROTATION = 1107566798u;              // EventId_DeviceRotation
        public const uint EVENT_VIEW_CHANGED = 850690755u;           // EventId_RenderSurfaceChanged
        public const uint EVENT_ORIENTATION_CHANGED = 1954198101u;   // EventId_DeviceOrientationChanged

        // Other platform notices
        public const uint EVENT_APP_CREATE = 0x45560001u;
        public const uint EVENT_LOCALE_CHANGED = 0x45560002u;
        public const uint EVENT_MEDIA_STARTED = 0x45560003u;
        public const uint EVENT_MEDIA_STOPPED = 0x45560004u;
        public const uint EVENT_LISTENER_READY = 0x45560005u;
        public const uint EVENT_GESTURE_DOUBLE_TAP = 0x45560006u;
        public const uint EVENT_CAN_PURCHASE_CHANGED = 0x45560007u;

        protected uint m_id;

        public CEvent(uint id)
        {
            m_id = id;
        }

        public uint GetId()
        {
            return m_id;
        }
    }
}
