/*
 * Wraps either an XNA texture or a graphics device that stands for its back buffer. The device
 * form reports the back-buffer size and is returned as the bind target. The texture form reports
 * the texture's size and hands out the texture.
 */
using Microsoft.Xna.Framework.Graphics;

namespace com.zenmetor.shared
{
    /// <summary>
    /// A surface over an XNA Texture2D, or the device's back buffer.
    /// </summary>
    public class CRenderSurface : ICRenderSurface
    {
        private Texture2D m_texture;
        /// <summary>
        /// Each constructor sets at most one of these fields. The parameterless one sets neither
        /// and leaves Initialize to supply the texture.
        /// </summary>
        private GraphicsDevice m_backBufferDevice;

        public CRenderSurface()
        {
        }

        public CRenderSurface(Texture2D texture)
        {
            m_texture = texture;
        }

        public CRenderSurface(GraphicsDevice backBufferDevice)
        {
            m_backBufferDevice = backBufferDevice;
        }

        /// <summary>
        /// Takes the image from an INIT_FROM_TEXTURE2D parameter; the other parameters describe
        /// formats an XNA texture already has.
        /// </summary>
        public override bool Initialize(Param[] param)
        {
            // A later INIT_FROM_TEXTURE2D entry overwrites an earlier one. A value that is not a
            // Texture2D becomes null through as, and Initialize then returns false.
            foreach (Param p in param)
            {
                if (p != null && p.m_id == ParamId.INIT_FROM_TEXTURE2D)
                    m_texture = p.m_val as Texture2D;
            }
            return m_texture != null;
        }

        public override bool GetWidthAndHeight(out uint width, out uint height)
        {
            // The device is checked first, so its back-buffer size wins even when a texture is
            // also set.
            if (m_backBufferDevice != null)
            {
                width = (uint)m_backBufferDevice.PresentationParameters.BackBufferWidth;
                height = (uint)m_backBufferDevice.PresentationParameters.BackBufferHeight;
                return true;
            }
            width = m_texture != null ? (uint)m_texture.Width : 0;
            height = m_texture != null ? (uint)m_texture.Height : 0;
            // With neither field set, both sizes are 0 and the result is false.
            return m_texture != null;
        }

        public override Texture2D GetTextureXNA()
        {
            return m_texture;
        }

        public override object GetBindTarget()
        {
            // This is null for a surface made from a texture.
            return m_backBufferDevice;
        }
    }
}
