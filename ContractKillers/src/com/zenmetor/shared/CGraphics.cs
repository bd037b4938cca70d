using Microsoft.Xna.Framework.Graphics;

namespace com.zenmetor.shared
{
    /// <summary>
    /// ICGraphics on the applet's XNA device. The target surface is the back buffer.
    /// </summary>
    public class CGraphics : ICGraphics
    {
        private GraphicsDevice m_device;
        private CRenderSurface m_targetSurface;

        public override bool Initialize()
        {
            m_device = CApplet.GetInstance().GraphicsDevice;
            m_targetSurface = new CRenderSurface(m_device);
            return m_device != null;
        }

        public GraphicsDevice GetGraphicsDeviceXNA()
        {
            return m_device;
        }

        public override ICRenderSurface GetTargetSurface()
        {
            return m_targetSurface;
        }

        public override Abstraction GetDefaultActiveAbstractionLayer()
        {
            return Abstraction.OpenGL;
        }

        /// <summary>
        /// Each 2D draw reaches the back buffer when it is made, and the XNA Game presents the back
        /// buffer after Draw, so nothing is left to do here.
        /// </summary>
        public override void SwapBuffers()
        {
        }
    }
}
