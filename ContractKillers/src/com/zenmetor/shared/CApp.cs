namespace com.zenmetor.shared
{
    /// <summary>
    /// The application: one instance, made by the applet through its creator delegate. It owns the
    /// registry, the resource manager and the executor, takes the applet's system events
    /// (OnSystemEvent) and is driven by the applet's timer (OnTimer), which runs the executor.
    /// </summary>
    public class CApp
    {
        // App-level notices the applet or services may send; AppNode turns them into window events.
        // The first two are the engine's EventId_AppEnterBackground and EventId_AppEnterForeground.
        public const uint EVENT_ENTER_BACKGROUND = 513192868u;
        public const uint EVENT_APP_ACTIVATE = 9876459u;
        public const uint EVENT_APP_DEACTIVATE = 0x41500001u;
        public const uint EVENT_ACCEL = 0x41500002u;
        public const uint EVENT_LOCALE_CHANGED = 0x41500003u;
        public const uint EVENT_MEDIA_STARTED = 0x41500004u;
        public const uint EVENT_MEDIA_STOPPED = 0x41500005u;
        public const uint EVENT_LISTENER_READY = 0x41500006u;
        public const uint EVENT_GESTURE_DOUBLE_TAP = 0x41500007u;
        public const uint EVENT_CAN_PURCHASE_CHANGED = 0x41500008u;

        protected static CApp s_instance;

        public CRegistry m_registry;
        public CResourceManager m_resourceManager;
        public CAppExecutor m_executor;
        public CAccelerometer m_pAccelerometer;

        public CApp()
        {
            s_instance = this;
        }

        public static CApp GetInstance()
        {
            return s_instance;
        }

        public static CApp Instance
        {
            get { return s_instance; }
        }

        public static CSystem GetRegistry()
        {
            return s_instance.m_registry;
        }

        public static CResourceManager GetResourceManager()
        {
            return s_instance.m_resourceManager;
        }

        public static CAppExecutor GetExecutor()
        {
            return s_instance.m_executor;
        }

        public virtual uint OnInit()
        {
            return AppDefs.SUCCESS;
        }

        public virtual void OnFree()
        {
        }

        /// <summary>
        /// Called by the applet on every update and every draw; the executor decides which one runs.
        /// </summary>
        public virtual void OnTimer()
        {
            if (m_executor != null)
            {
                m_executor.Run();
            }
        }

        public virtual void OnSystemEvent(uint id, uint param1, uint param2)
        {
        }

        public virtual void HandleUpdate()
        {
        }

        public virtual void HandleRender()
        {
        }
    }
}
