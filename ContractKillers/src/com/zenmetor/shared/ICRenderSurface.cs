using Microsoft.Xna.Framework.Graphics;

namespace com.zenmetor.shared
{
    /// <summary>
    /// A surface that 2D drawing reads from (an image) or draws to (the back buffer).
    /// </summary>
    public abstract class ICRenderSurface
    {
        public enum Type
        {
            Static,
            STANDARD
        }

        public enum Targetability
        {
            Colorable,
            NOT_RENDERTARGET
        }

        public enum LockType
        {
            REPLACE
        }

        public enum ParamId
        {
            Null,
            Type,
            DataStream,
            ColorMipmapQuantity,
            ImageTransform,
            ColorTransparentKeyARGB,
            INIT_FROM_TEXTURE2D,
            TARGETABILITY
        }

        public class Param
        {
            public ParamId m_id;
            public object m_val;

            public Param(ParamId id, object val)
            {
                m_id = id;
                m_val = val;
            }
        }

        public class Description
        {
        }

        /// <summary>
        /// Every abstraction, type and targetability gives the same kind of surface: an image that
        /// Initialize fills.
        /// </summary>
        public static ICRenderSurface CreateInstance(ICGraphics.Abstraction abstraction, Type type, Targetability targetability)
        {
            return new CRenderSurface();
        }

        /// <summary>
        /// The stream holds either a PNG file or width x height RGBA pixels (4 bytes each). Without
        /// alpha every pixel is made opaque.
        /// </summary>
        public static ICRenderSurface CreateSurfaceFromPNGStream(CArrayInputStream stream, uint width, uint height, bool hasAlpha)
        {
            System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
            for (byte b = stream.ReadUInt8(); !stream.GetFail(); b = stream.ReadUInt8())
                bytes.Add(b);
            byte[] data = bytes.ToArray();
            GraphicsDevice device = ((CGraphics)ICGraphics.GetInstance()).GetGraphicsDeviceXNA();
            Texture2D texture;
            if (data.Length >= 4 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                texture = Texture2D.FromStream(device, new System.IO.MemoryStream(data));
                data = new byte[texture.Width * texture.Height * 4];
                texture.GetData(data);
            }
            else
            {
                texture = new Texture2D(device, (int)width, (int)height);
            }
            // Drawing blends premultiplied colours.
            for (int i = 0; i + 3 < data.Length; i += 4)
            {
                if (!hasAlpha)
                    data[i + 3] = 255;
                int a = data[i + 3];
                data[i] = (byte)(data[i] * a / 255);
                data[i + 1] = (byte)(data[i + 1] * a / 255);
                data[i + 2] = (byte)(data[i + 2] * a / 255);
            }
            texture.SetData(data);
            return new CRenderSurface(texture);
        }

        public abstract bool Initialize(Param[] param);
        public abstract bool GetWidthAndHeight(out uint width, out uint height);

        /// <summary>
        /// The image 2D drawing reads; null for the back buffer.
        /// </summary>
        public abstract Texture2D GetTextureXNA();

        /// <summary>
        /// What com.zenmetor.m3g.Graphics3D.bindTarget takes for this surface: the device for the
        /// back buffer; an image cannot be a 3D target, so null.
        /// </summary>
        public abstract object GetBindTarget();
    }
}
