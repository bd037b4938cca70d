namespace com.zenmetor.shared
{
    /// <summary>
    /// A node of the app: started and stopped by the app, fed its events, updates and renders,
    /// and able to raise an interrupt (a result code) for its owner to read.
    /// </summary>
    public class CNode
    {
        protected bool m_started;
        protected bool m_active;
        protected int m_interrupt;

        public CNode()
        {
            m_started = false;
            m_active = false;
            m_interrupt = 0;
        }

        public virtual void Dispose()
        {
        }

        public virtual uint Start()
        {
            m_started = true;
            m_active = true;
            return AppDefs.SUCCESS;
        }

        public virtual void Stop()
        {
            m_active = false;
            m_started = false;
        }

        public virtual void Activate()
        {
            m_active = true;
        }

        public virtual void Deactivate()
        {
            m_active = false;
        }

        /// <summary>
        /// Returns true when the node handled the event.
        /// </summary>
        public virtual bool HandleEvent(uint id, uint param1, uint param2)
        {
            return false;
        }

        public virtual bool HandleUpdate(int timeElapsedMS)
        {
            return false;
        }

        public virtual bool HandleRender()
        {
            return false;
        }

        /// <summary>
        /// Brackets a node's drawing. The frame itself (target surface, swap) is opened and closed
        /// by the app's HandleRender, so a plain node adds nothing here.
        /// </summary>
        public virtual void RenderBegin()
        {
        }

        public virtual void RenderEnd()
        {
        }

        public virtual void SetInterrupt(int interrupt)
        {
            m_interrupt = interrupt;
        }

        public virtual int GetInterrupt()
        {
            return m_interrupt;
        }

        public virtual void ClearInterrupt()
        {
            m_interrupt = 0;
        }
    }
}
