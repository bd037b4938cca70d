/*
 * Declares the 2D drawing interface and hands out one shared instance through GetInstance. Callers
 * see only the abstract methods here, and the instance created is a CGraphics2d.
 */
namespace com.zenmetor.shared
{
    /// <summary>
    /// 2D drawing: a transform stack, a clip rectangle in screen pixels, a colour, and switchable
    /// states saved and restored one by one. Translate, Scale and Rotate take 16.16 fixed-point
    /// values (Rotate in degrees), whether passed as int or float.
    /// </summary>
    public abstract class ICGraphics2d
    {
        /// <summary>
        /// Flip values combine as bits: FLIP_XY is 1 | 2 = 3. Each alias has the same value as the
        /// name it repeats.
        /// </summary>
        public enum Flip
        {
            FLIP_NONE = 0,
            FLIP_X = 1,
            FLIP_HORIZONTAL = FLIP_X,
            FLIP_Y = 2,
            FLIP_VERTICAL = FLIP_Y,
            FLIP_XY = FLIP_X | FLIP_Y,
            FLIP_BOTH = FLIP_XY
        }

        /// <summary>
        /// The aliases share values: State_Blending is 1, like BLENDING_ENABLED, and
        /// State_AlphaTest is 2, like TRANSPARENCY_ENABLED. State_DepthBufferWrites follows as 3.
        /// </summary>
        public enum State
        {
            COLOR_ENABLED,
            BLENDING_ENABLED,
            State_Blending = BLENDING_ENABLED,
            TRANSPARENCY_ENABLED,
            State_AlphaTest = TRANSPARENCY_ENABLED,
            State_DepthBufferWrites
        }

        public enum BlendArg
        {
            AlphaBlend,
            EMULATED
        }

        /// <summary>
        /// The first call to GetInstance creates the object, and every later call returns that same
        /// one.
        /// </summary>
        private static CGraphics2d m_instance;

        public static ICGraphics2d GetInstance()
        {
            if (m_instance == null)
                m_instance = new CGraphics2d();
            return m_instance;
        }

        public abstract bool Initialize();
        public abstract void RenderEnd();

        public abstract void LoadIdentity();
        public abstract void PushTransform();
        public abstract void PopTransform();
        public abstract void Translate(float x, float y);
        public abstract void Scale(float sx, float sy);
        public abstract void Rotate(float degrees);
        /// <summary>
        /// A transform is split into a matrix and a translation. A pair read with GetTransform can
        /// be passed back to LoadTransform to restore it.
        /// </summary>
        public abstract void GetTransform(out CMatrix2d matrix, out CVector2d translation);
        public abstract void LoadTransform(CMatrix2d matrix, CVector2d translation);

        public abstract CRectangle GetClip();
        public abstract void SetClip(CRectangle clip);
        /// <summary>
        /// The clip can be given as a position and size, in int or uint, or as a CRectangle.
        /// </summary>
        public abstract void SetClip(int x, int y, int width, int height);
        public abstract void SetClip(uint x, uint y, uint width, uint height);

        /// <summary>
        /// The colour can be given as separate channels, as one packed argb value, or as an
        /// ARGB_fixed_t.
        /// </summary>
        public abstract void SetColor(int a, int r, int g, int b);
        public abstract void SetColor(uint argb);
        public abstract void SetColor(Color.ARGB_fixed_t color);

        public abstract void Enable(State state);
        public abstract void Disable(State state);
        public abstract void PushState(State state);
        public abstract void PopState(State state);
        public abstract void SetBlendArg(BlendArg arg);

        public abstract void Draw(ICRenderSurface surface);
        public abstract void Draw(ICRenderSurface surface, Flip flip);
        /// <summary>
        /// The source rectangle selects the part of the surface to draw.
        /// </summary>
        public abstract void Draw(ICRenderSurface surface, Flip flip, CRectangle source);
    }
}
