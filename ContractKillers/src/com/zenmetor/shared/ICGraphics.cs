namespace com.zenmetor.shared
{
    /// <summary>
    /// The graphics device layer: the surface the frame is drawn to and the end of a frame.
    /// </summary>
    public abstract class ICGraphics
    {
        /// <summary>
        /// The graphics API under the device. MonoGame DesktopGL draws through OpenGL.
        /// </summary>
        public enum Abstraction
        {
            DirectX,
            OpenGL
        }

        private static CGraphics m_instance;

        public static ICGraphics GetInstance()
        {
            if (m_instance == null)
                m_instance = new CGraphics();
            return m_instance;
        }

        public abstract bool Initialize();
        public abstract ICRenderSurface GetTargetSurface();
        public abstract Abstraction GetDefaultActiveAbstractionLayer();
        public abstract void SwapBuffers();
    }
}
