using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using XnaColor = Microsoft.Xna.Framework.Color;

namespace com.zenmetor.shared
{
    /// <summary>
    /// ICGraphics2d on an XNA SpriteBatch, drawing into the bound target (the back buffer). Every
    /// draw is its own batch, so it lands at once and keeps its order with 3D drawing in between.
    /// Colours are drawn premultiplied. The colour set by SetColor: its alpha fades draws while
    /// blending is enabled, and its red, green and blue tint them while m_useColorState is set.
    /// Images keep their own transparency while blending or transparency is enabled. COLOR_ENABLED
    /// and State_DepthBufferWrites are kept for the callers but change nothing in 2D drawing.
    /// </summary>
    public class CGraphics2d : ICGraphics2d
    {
        public bool m_useColorState;

        private GraphicsDevice m_device;
        private SpriteBatch m_batch;
        private Texture2D m_white;
        private RasterizerState m_scissor;

        // transform: screen = (m_a*x + m_c*y + m_tx, m_b*x + m_d*y + m_ty), in pixels
        private float m_a, m_b, m_c, m_d, m_tx, m_ty;
        private Stack<float[]> m_transforms = new Stack<float[]>();

        private int m_clipX, m_clipY, m_clipW, m_clipH;
        private int m_colorA, m_colorR, m_colorG, m_colorB;

        private bool[] m_states = { false, false, true, false };
        private Stack<bool>[] m_stateStacks = { new Stack<bool>(), new Stack<bool>(), new Stack<bool>(), new Stack<bool>() };

        public override bool Initialize()
        {
            m_device = ((CGraphics)ICGraphics.GetInstance()).GetGraphicsDeviceXNA();
            m_batch = new SpriteBatch(m_device);
            m_white = new Texture2D(m_device, 1, 1);
            m_white.SetData(new[] { XnaColor.White });
            m_scissor = new RasterizerState { CullMode = CullMode.None, ScissorTestEnable = true };
            LoadIdentity();
            SetClip(0, 0, m_device.PresentationParameters.BackBufferWidth, m_device.PresentationParameters.BackBufferHeight);
            SetColor(Color.ARGB_fixed_t.GetWhite());
            return true;
        }

        /// <summary>
        /// Ends the frame: transforms and states still pushed are dropped.
        /// </summary>
        public override void RenderEnd()
        {
            m_transforms.Clear();
            foreach (Stack<bool> s in m_stateStacks)
                s.Clear();
        }

        public override void LoadIdentity()
        {
            m_a = m_d = 1f;
            m_b = m_c = m_tx = m_ty = 0f;
        }

        public override void PushTransform()
        {
            m_transforms.Push(new[] { m_a, m_b, m_c, m_d, m_tx, m_ty });
        }

        public override void PopTransform()
        {
            float[] t = m_transforms.Pop();
            m_a = t[0]; m_b = t[1]; m_c = t[2]; m_d = t[3]; m_tx = t[4]; m_ty = t[5];
        }

        public override void Translate(float x, float y)
        {
            x /= 65536f;
            y /= 65536f;
            m_tx += m_a * x + m_c * y;
            m_ty += m_b * x + m_d * y;
        }

        public override void Scale(float sx, float sy)
        {
            sx /= 65536f;
            sy /= 65536f;
            m_a *= sx; m_b *= sx;
            m_c *= sy; m_d *= sy;
        }

        public override void Rotate(float degrees)
        {
            double angle = degrees / 65536.0 * Math.PI / 180.0;
            float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
            float a = m_a, b = m_b;
            m_a = a * cos + m_c * sin;
            m_b = b * cos + m_d * sin;
            m_c = -a * sin + m_c * cos;
            m_d = -b * sin + m_d * cos;
        }

        public override void GetTransform(out CMatrix2d matrix, out CVector2d translation)
        {
            matrix = new CMatrix2d();
            matrix.m_a = (int)(m_a * 65536f); matrix.m_b = (int)(m_b * 65536f);
            matrix.m_c = (int)(m_c * 65536f); matrix.m_d = (int)(m_d * 65536f);
            translation = new CVector2d();
            translation.m_i = (int)(m_tx * 65536f);
            translation.m_j = (int)(m_ty * 65536f);
        }

        public override void LoadTransform(CMatrix2d matrix, CVector2d translation)
        {
            m_a = matrix.m_a / 65536f; m_b = matrix.m_b / 65536f;
            m_c = matrix.m_c / 65536f; m_d = matrix.m_d / 65536f;
            m_tx = translation.m_i / 65536f;
            m_ty = translation.m_j / 65536f;
        }

        public override CRectangle GetClip()
        {
            return new CRectangle(m_clipX, m_clipY, m_clipW, m_clipH);
        }

        public override void SetClip(CRectangle clip)
        {
            SetClip((int)clip.m_x, (int)clip.m_y, (int)clip.m_dx, (int)clip.m_dy);
        }

        public override void SetClip(uint x, uint y, uint width, uint height)
        {
            SetClip((int)x, (int)y, (int)width, (int)height);
        }

        public override void SetClip(int x, int y, int width, int height)
        {
            m_clipX = x; m_clipY = y; m_clipW = width; m_clipH = height;
        }

        public override void SetColor(int a, int r, int g, int b)
        {
            m_colorA = a; m_colorR = r; m_colorG = g; m_colorB = b;
        }

        public override void SetColor(uint argb)
        {
            SetColor((int)((argb >> 24) * 0x10000 / 255), (int)(((argb >> 16) & 0xFF) * 0x10000 / 255),
                (int)(((argb >> 8) & 0xFF) * 0x10000 / 255), (int)((argb & 0xFF) * 0x10000 / 255));
        }

        public override void SetColor(Color.ARGB_fixed_t color)
        {
            SetColor(color.a, color.r, color.g, color.b);
        }

        public override void Enable(State state)
        {
            m_states[(int)state] = true;
        }

        public override void Disable(State state)
        {
            m_states[(int)state] = false;
        }

        public override void PushState(State state)
        {
            m_stateStacks[(int)state].Push(m_states[(int)state]);
        }

        public override void PopState(State state)
        {
            m_states[(int)state] = m_stateStacks[(int)state].Pop();
        }

        /// <summary>
        /// Both blend arguments blend by alpha, the only blending drawn here, so there is nothing to
        /// switch.
        /// </summary>
        public override void SetBlendArg(BlendArg arg)
        {
        }

        public override void Draw(ICRenderSurface surface)
        {
            Draw(surface, Flip.FLIP_NONE);
        }

        public override void Draw(ICRenderSurface surface, Flip flip)
        {
            Texture2D texture = surface.GetTextureXNA();
            if (texture != null)
                DrawTexture(texture, null, 0, 0, 1f, 1f, (SpriteEffects)flip, Modulate(XnaColor.White, true));
        }

        public override void Draw(ICRenderSurface surface, Flip flip, CRectangle source)
        {
            Texture2D texture = surface.GetTextureXNA();
            if (texture != null)
                DrawTexture(texture, new Rectangle((int)source.m_x, (int)source.m_y, (int)source.m_dx, (int)source.m_dy),
                    0, 0, 1f, 1f, (SpriteEffects)flip, Modulate(XnaColor.White, true));
        }

        /// <summary>
        /// Fills a rectangle given in the current transform's coordinates with an 0xAARRGGBB colour.
        /// </summary>
        public void FillRect(int x, int y, int width, int height, uint argb)
        {
            XnaColor color = new XnaColor((int)((argb >> 16) & 0xFF), (int)((argb >> 8) & 0xFF), (int)(argb & 0xFF), (int)(argb >> 24));
            DrawTexture(m_white, null, x, y, width, height, SpriteEffects.None, Modulate(color, false));
        }

        /// <summary>
        /// Draws a text line with its top left at (x, y) in the current transform's coordinates.
        /// </summary>
        public void DrawText(SpriteFont font, string text, int x, int y, XnaColor color)
        {
            float sx, sy, rotation;
            SpriteEffects effects;
            Vector2 position;
            if (Place(x, y, 1f, 1f, out position, out rotation, out sx, out sy, out effects) && Begin())
            {
                m_batch.DrawString(font, text, position, Modulate(color, true), rotation, Vector2.Zero, new Vector2(sx, sy), effects, 0f);
                m_batch.End();
            }
        }

        // Applies the colour state to a colour and returns it premultiplied.
        private XnaColor Modulate(XnaColor color, bool tint)
        {
            float r = color.R / 255f, g = color.G / 255f, b = color.B / 255f, a = color.A / 255f;
            if (tint && m_useColorState)
            {
                r *= m_colorR / 65536f; g *= m_colorG / 65536f; b *= m_colorB / 65536f;
            }
            if (m_states[(int)State.BLENDING_ENABLED])
                a *= MathHelper.Clamp(m_colorA / 65536f, 0f, 1f);
            return new XnaColor(r * a, g * a, b * a, a);
        }

        private void DrawTexture(Texture2D texture, Rectangle? source, int x, int y, float scaleX, float scaleY, SpriteEffects flip, XnaColor color)
        {
            float sx, sy, rotation;
            SpriteEffects effects;
            Vector2 position;
            if (Place(x, y, scaleX, scaleY, out position, out rotation, out sx, out sy, out effects) && Begin())
            {
                m_batch.Draw(texture, position, source, color, rotation, Vector2.Zero, new Vector2(sx, sy), effects ^ flip, 0f);
                m_batch.End();
            }
        }

        // Splits the current transform into SpriteBatch's position, rotation and scale; a mirrored
        // transform flips vertically.
        private bool Place(int x, int y, float scaleX, float scaleY, out Vector2 position, out float rotation, out float sx, out float sy, out SpriteEffects effects)
        {
            position = new Vector2(m_a * x + m_c * y + m_tx, m_b * x + m_d * y + m_ty);
            sx = (float)Math.Sqrt(m_a * m_a + m_b * m_b);
            rotation = (float)Math.Atan2(m_b, m_a);
            sy = sx == 0f ? 0f : (m_a * m_d - m_b * m_c) / sx;
            effects = sy < 0f ? SpriteEffects.FlipVertically : SpriteEffects.None;
            sx *= scaleX;
            sy = Math.Abs(sy) * scaleY;
            return sx != 0f && sy != 0f;
        }

        // Starts a batch on the whole target with the clip as scissor; false when the clip is empty.
        private bool Begin()
        {
            int width = m_device.PresentationParameters.BackBufferWidth;
            int height = m_device.PresentationParameters.BackBufferHeight;
            Rectangle scissor = Rectangle.Intersect(new Rectangle(m_clipX, m_clipY, m_clipW, m_clipH), new Rectangle(0, 0, width, height));
            if (scissor.Width <= 0 || scissor.Height <= 0)
                return false;
            m_device.Viewport = new Viewport(0, 0, width, height);
            m_device.ScissorRectangle = scissor;
            bool blend = m_states[(int)State.BLENDING_ENABLED] || m_states[(int)State.TRANSPARENCY_ENABLED];
            m_batch.Begin(SpriteSortMode.Deferred, blend ? BlendState.AlphaBlend : BlendState.Opaque, SamplerState.LinearClamp,
                DepthStencilState.None, m_scissor);
            return true;
        }
    }
}
