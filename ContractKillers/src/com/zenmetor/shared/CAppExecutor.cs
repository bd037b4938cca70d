namespace com.zenmetor.shared
{
    /// <summary>
    /// Runs the app: each Run calls the app's execute delegate, which alternates between an update
    /// and a render step (Mode). It runs only between OnStart and OnStop and not while suspended.
    /// With a constant time step every update is given the same elapsed time, the applet's frame
    /// period.
    /// </summary>
    public class CAppExecutor
    {
        public delegate void OnExecute();
        public delegate uint InitRegistry();

        public enum Mode
        {
            UPDATE,
            RENDER
        }

        public enum ModeQualifier
        {
            MQ_USE_CONSTANT_TIMESTEP
        }

        protected OnExecute m_onExecute;
        protected CSystem m_registry;
        protected object m_userData;
        protected Mode m_mode;
        protected ModeQualifier m_modeQualifier;
        protected bool m_started;
        protected bool m_suspended;
        protected int m_timeStepMS;

        public CAppExecutor()
        {
            m_mode = Mode.UPDATE;
            m_modeQualifier = ModeQualifier.MQ_USE_CONSTANT_TIMESTEP;
            m_started = false;
            m_suspended = false;
            m_timeStepMS = 33;
        }

        /// <summary>
        /// Keeps the execute delegate and builds the executor's registry through initRegistry.
        /// </summary>
        public bool Init(OnExecute onExecute, InitRegistry initRegistry, object userData)
        {
            m_onExecute = onExecute;
            m_userData = userData;
            m_registry = new CRegistry();
            return initRegistry() == AppDefs.SUCCESS;
        }

        public CSystem GetRegistry()
        {
            return m_registry;
        }

        public Mode GetMode()
        {
            return m_mode;
        }

        public void SetMode(Mode mode)
        {
            m_mode = mode;
        }

        public ModeQualifier GetModeQualifier()
        {
            return m_modeQualifier;
        }

        /// <summary>
        /// The applet sets the step to its frame period.
        /// </summary>
        public void SetTimeStepMillis(int ms)
        {
            m_timeStepMS = ms;
        }

        public int GetElapsedUpdateTimeMillis()
        {
            return m_timeStepMS;
        }

        public bool IsRunning()
        {
            return m_started && !m_suspended;
        }

        public void Run()
        {
            if (IsRunning())
            {
                m_onExecute();
            }
        }

        /// <summary>
        /// Starting begins with an update, so the first frame is never rendered before it is updated.
        /// </summary>
        public void OnStart()
        {
            m_started = true;
            m_suspended = false;
            m_mode = Mode.UPDATE;
        }

        public void OnStop()
        {
            m_started = false;
        }

        public void OnSuspend()
        {
            m_suspended = true;
        }

        public void OnResume()
        {
            m_suspended = false;
        }
    }
}
