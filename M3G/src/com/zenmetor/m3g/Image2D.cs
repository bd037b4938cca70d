/*
 * Holds a two-dimensional image in one of five pixel formats, backed by an XNA Texture2D that
 * always stores full Color pixels. The constructors check the format and size before building the
 * texture. It can be filled from raw bytes through WriteToTexture, from palette indices one pixel
 * at a time, or from an existing texture that is drawn into a render target and then recoloured by
 * ConvertTextureToFormat. A mutable image is an empty render target that set() can later overwrite
 * in part. Immutable copies share one texture and one use counter, and the texture is disposed
 * when the last of them is disposed.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using com.zenmetor.m3g.impl.engine;
using XnaTexture2D = Microsoft.Xna.Framework.Graphics.Texture2D;

namespace com.zenmetor.m3g
{
    public class Image2D : Object3D, IDisposable
    {
        /// <summary>
        /// The five format codes are consecutive, 96 to 100; the range checks, BytesPerPixel and
        /// the names lookup in AppendFields rely on this.
        /// </summary>
        public const int ALPHA = 96;
        public const int LUMINANCE = 97;
        public const int LUMINANCE_ALPHA = 98;
        public const int RGB = 99;
        public const int Rgba = 100;

        [ContentSerializer(ElementName = "Format")]
        private int fFormat;
        [ContentSerializer(ElementName = "Mutable")]
        internal bool Mutable;
        [ContentSerializer(ElementName = "Width")]
        internal uint Width;
        [ContentSerializer(ElementName = "Height")]
        internal uint Height;
        /// <summary>
        /// Per-pixel alpha values in row-major order; UpdateAnimation reads these instead of the
        /// texture when they are present.
        /// </summary>
        [ContentSerializer(ElementName = "Alpha")]
        private byte[] fAlphaMask;
        [ContentSerializer(ElementName = "Texture")]
        private XnaTexture2D fTexture;
        // How many images use fTexture; copies of an immutable image share the texture and the count.
        [ContentSerializerIgnore]
        private int[] fTextureUsers = { 1 };

        internal enum Origin
        {
            Default = 0,
        }

        #region Construction
        /// <summary>
        /// Reads fields in the order they were written: base data, format, mutable flag, width,
        /// height, then an alpha-mask length and its bytes, then the texture. A length of zero or
        /// less leaves the mask null.
        /// </summary>
        internal override void ReadContent(ContentReader input)
        {
            base.ReadContent(input);
            fFormat = input.ReadInt32();
            Mutable = input.ReadBoolean();
            Width = input.ReadUInt32();
            Height = input.ReadUInt32();
            int count = input.ReadInt32();
            if (count > 0)
            {
                fAlphaMask = input.ReadBytes(count);
            }
            fTexture = input.ReadObject<XnaTexture2D>();
        }

        ~Image2D()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only managed disposal releases the texture, and only by the last image using it; the
        /// finalizer path does not touch it, since it may already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (fTexture != null)
                {
                    if (--fTextureUsers[0] == 0)
                        fTexture.Dispose();
                    fTexture = null;
                }
            }
        }

        // Serialization constructor
        internal Image2D()
        {
            Mutable = false;
            fFormat = ALPHA;
            Width = 0;
            Height = 0;
            fTexture = null;
        }

        // M3G required constructor
        public Image2D(int format, int width, int height, byte[] image)
        {
            Mutable = false; // Immutable
            // A format is rejected before BytesPerPixel is called, so the byte-count check below
            // never sees the value 0 that an unknown format would give.
            if (format < ALPHA || format > Rgba)
                throw new ArgumentOutOfRangeException("format");
            fFormat = format;
            if (width < 1)
                throw new ArgumentOutOfRangeException("width");
            if (height < 1)
                throw new ArgumentOutOfRangeException("height");
            // For example, a 4 by 2 RGB image needs at least 4 * 2 * 3 = 24 bytes; any extra bytes
            // are ignored.
            if (image.Length < width * height * BytesPerPixel())
                throw new ArgumentOutOfRangeException("image.Length");
            Width = (uint)width;
            Height = (uint)height;
            fTexture = new XnaTexture2D(Engine.GetGraphicsDevice(), width, height, false, SurfaceFormat.Color);
            WriteToTexture(0, 0, Width, Height, image);
        }

        // M3G required constructor
        public Image2D(int format, int width, int height, byte[] image, byte[] palette)
        {
            Mutable = false; // Immutable
            if (format < ALPHA || format > Rgba)
                throw new ArgumentOutOfRangeException("format");
            fFormat = format;
            if (width < 1)
                throw new ArgumentOutOfRangeException("width");
            if (height < 1)
                throw new ArgumentOutOfRangeException("height");
            // Each pixel is a single index byte into the palette, whatever the format.
            if (image.Length < width * height)
                throw new ArgumentOutOfRangeException("image.Length");
            Width = (uint)width;
            Height = (uint)height;
            uint bytesPerPixel = BytesPerPixel();
            if (palette.Length < 256 * bytesPerPixel && palette.Length % bytesPerPixel != 0)
                throw new ArgumentOutOfRangeException("palette.Length");
            fTexture = new XnaTexture2D(Engine.GetGraphicsDevice(), width, height, false, SurfaceFormat.Color);

            // Need to convert the image into a raw image first
            int x = 0;
            int y = 0;
            uint w = Width * Height;
            for (uint i = 0; i < w; i++)
            {
                uint index = image[i] * bytesPerPixel;
                int r = 0xff;
                int g = 0xff;
                int b = 0xff;
                int a = 0xff;
                // LUMINANCE sets only the colour, so its pixels stay opaque.
                switch (fFormat)
                {
                    case ALPHA:
                        a = palette[index]; break;
                    case LUMINANCE:
                        r = g = b = palette[index]; break;
                    case LUMINANCE_ALPHA:
                        {
                            byte lum = palette[index++];
                            r = lum; g = lum; b = lum;
                        }
                        a = palette[index]; break;
                    case RGB:
                        r = palette[index++];
                        g = palette[index++];
                        b = palette[index]; break;
                    case Rgba:
                        r = palette[index++];
                        g = palette[index++];
                        b = palette[index++];
                        a = palette[index]; break;
                }
                backbuffer[0] = Color.FromNonPremultiplied(r, g, b, a);
                // Each pixel is uploaded on its own as a 1 by 1 rectangle through the shared
                // one-element backbuffer.
                fTexture.SetData<Color>(0, new Rectangle(x, y, 1, 1), backbuffer, 0, 1);
                x++;
                if (x >= width)
                {
                    x = 0; y++;
                }
            }
        }

        public Image2D(int format, int width, int height)
        {
            Mutable = true; // Mutable
            if (format < ALPHA || format > Rgba)
                throw new ArgumentOutOfRangeException("format");
            fFormat = format;
            if (width < 1)
                throw new ArgumentOutOfRangeException("width");
            if (height < 1)
                throw new ArgumentOutOfRangeException("height");
            Width = (uint)width;
            Height = (uint)height;
            // The texture is a render target with a depth buffer, so it can be drawn into as well
            // as sampled; its pixels are not initialised here.
            fTexture = new RenderTarget2D(Engine.GetGraphicsDevice(), width, height, false, SurfaceFormat.Color, DepthFormat.Depth16);
        }

        public Image2D(int format, object image)
        {
            Mutable = false; // Immutable
            if (format < ALPHA || format > Rgba)
                throw new ArgumentOutOfRangeException("format");
            fFormat = format;
            // Only XNA textures are accepted. The source is copied, so the caller's texture is
            // left unchanged.
            if (!(image is XnaTexture2D))
                throw new ArgumentException("image");
            XnaTexture2D reference = (XnaTexture2D) image;
            Width = (uint)reference.Width;
            Height = (uint)reference.Height;
            XnaTexture2D tex = CopyToRenderTarget(reference);
            ConvertTextureToFormat(tex, format);
            fTexture = tex;
        }

        internal Image2D(int format, XnaTexture2D image, Origin origin)
        {
            Mutable = false; // Immutable
            if (format < ALPHA || format > Rgba)
                throw new ArgumentOutOfRangeException("format");
            fFormat = format;
            Width = (uint)image.Width;
            Height = (uint)image.Height;
            // A source that is already in Color format is recoloured in place and becomes this
            // image's texture. Any other format is first redrawn into a new Color render target.
            if (image.Format != SurfaceFormat.Color)
                image = CopyToRenderTarget(image);
            ConvertTextureToFormat(image, format);
            fTexture = image;
        }

        /// <summary>
        /// Draws the image into a new Color render target of the same size and returns that target.
        /// The device's current render targets are saved first and restored afterwards, so a caller
        /// that is rendering elsewhere keeps its target. The static SpriteBatch is created on first
        /// use and then reused.
        /// </summary>
        private static XnaTexture2D CopyToRenderTarget(XnaTexture2D image)
        {
            GraphicsDevice gd = Engine.GetGraphicsDevice();
            
            if (spriteBatch == null)
            {
                spriteBatch = new SpriteBatch(gd);
            }
            RenderTargetBinding[] targets = gd.GetRenderTargets();
            RenderTarget2D tex = new RenderTarget2D(gd, image.Width, image.Height, false, SurfaceFormat.Color, DepthFormat.None);
            gd.SetRenderTarget(tex);
            spriteBatch.Begin();
            spriteBatch.Draw(image, new Vector2(0, 0), Color.White);
            spriteBatch.End();
            gd.SetRenderTargets(targets);
            return tex;
        }

        /// <summary>
        /// Rewrites every pixel so it holds only the channels that the format keeps, and returns
        /// early for RGBA. RGB forces alpha to opaque, ALPHA makes the colour white and keeps
        /// alpha, and the luminance formats replace the colour with a weighted grey.
        /// </summary>
        private static void ConvertTextureToFormat(XnaTexture2D image, int format)
        {
            if (format != Rgba)
            {
                Color[] colors = new Color[image.Width * image.Height];
                image.GetData<Color>(colors);
                int index = 0;
                for (int y = 0; y < image.Height; y++)
                {
                    for (int x = 0; x < image.Width; index++, x++)
                    {
                        switch (format)
                        {
                            case Rgba: continue;
                            case RGB: colors[index].A = 255; continue;
                            case LUMINANCE:
                                {
                                    // The weights add up to 65536, so the shift by 16 gives a
                                    // weighted average: white stays 255, while pure red (255, 0,
                                    // 0) gives 19595 * 255 >> 16 = 76.
                                    byte b = (byte)((19595 * colors[index].R + 38470 * colors[index].G + 7471 * colors[index].B) >> 16);
                                    colors[index] = Color.FromNonPremultiplied(b, b, b, 255);
                                } continue;
                            case LUMINANCE_ALPHA:
                                {
                                    byte b = (byte)((19595 * colors[index].R + 38470 * colors[index].G + 7471 * colors[index].B) >> 16);
                                    colors[index] = Color.FromNonPremultiplied(b, b, b, colors[index].A);
                                } continue;
                            case ALPHA: colors[index] = Color.FromNonPremultiplied(255, 255, 255, colors[index].A); continue;
                        }
                    }
                }
                image.SetData<Color>(colors);
            }

        }

        // Copy constructor
        internal Image2D(Image2D that)
            : base(that)
        {
            fFormat = that.fFormat;
            Mutable = that.Mutable;
            Width = that.Width;
            Height = that.Height;
            // A mutable copy gets its own render target holding a copy of the pixels, so a later
            // set() on either image does not affect the other.
            if (isMutable())
            {
                int w = (int)Width;
                int h = (int)Height;
                fTexture = new RenderTarget2D(Engine.GetGraphicsDevice(), w, h, false, SurfaceFormat.Color, DepthFormat.Depth16);
                Color[] imageData = new Color[w * h];
                that.fTexture.GetData<Color>(imageData);
                fTexture.SetData<Color>(imageData);
            }
            else {
                // The shared texture is then owned by both images, and only the last of them to be
                // disposed disposes it.
                fTexture = that.fTexture;
                // Both images now point to the same counter array, so a Dispose on either one
                // decrements the shared count.
                fTextureUsers = that.fTextureUsers;
                fTextureUsers[0]++;
                fAlphaMask = that.fAlphaMask;
            }
        }
        #endregion // Construction

        /// <summary>
        /// Sets the pixel values of a subrectangle of this image.
        /// </summary>
        public void set(int x, int y, int width, int height, byte[] image)
        {
            // Writes are rejected unless the image is mutable and the rectangle fits. For example,
            // on a 4 by 4 image, x = 2 with width 3 gives 5 > 4 and throws.
            if (!Mutable)
                throw new InvalidOperationException("isMutable() == false");
            if (image.Length < width * height * BytesPerPixel())
                throw new ArgumentOutOfRangeException("image.Length");
            if (x < 0)
                throw new ArgumentOutOfRangeException("x");
            if (y < 0)
                throw new ArgumentOutOfRangeException("y");
            if (width <= 0)
                throw new ArgumentOutOfRangeException("width");
            if (height <= 0)
                throw new ArgumentOutOfRangeException("height");
            if (x + width > Width || y + height > Height)
                throw new ArgumentOutOfRangeException("out of bounds");
            WriteToTexture((uint)x, (uint)y, (uint)width, (uint)height, image);
        }
        /// <summary>
        /// Turns tightly packed bytes, read row by row at BytesPerPixel bytes each, into Color
        /// values and uploads them to the rectangle in one call. Color.FromNonPremultiplied
        /// multiplies the colour by alpha: LUMINANCE_ALPHA bytes 200 and 50 become (39, 39, 39,
        /// 50).
        /// </summary>
        private void WriteToTexture(uint x, uint y, uint w, uint h, byte[] image)
        {
            uint index = 0;
            uint index2 = 0;
            Color[] colors = new Color[w * h];
            for (uint i = 0; i < h; i++)
            {
                for (uint j = 0; j < w; j++)
                {
                    int r = 0xff;
                    int g = 0xff;
                    int b = 0xff;
                    int a = 0xff;
                    switch (fFormat)
                    {
                        case ALPHA: a = image[index++]; break;
                        case LUMINANCE:
                            {
                                byte lum = image[index++];
                                r = lum; g = lum; b = lum;
                            }
                            break;
                        case LUMINANCE_ALPHA:
                            {
                                byte lum = image[index++];
                                r = lum; g = lum; b = lum;
                            }
                            a = image[index++];
                            break;
                        case RGB:
                            r = image[index++];
                            g = image[index++];
                            b = image[index++];
                            break;
                        case Rgba:
                            r = image[index++];
                            g = image[index++];
                            b = image[index++];
                            a = image[index++];
                            break;
                    }
                    colors[index2] = Color.FromNonPremultiplied(r, g, b, a);
                    index2++;
                }
            }
            fTexture.SetData<Color>(0,new Rectangle((int)x, (int)y, (int)w, (int)h), colors, 0, colors.Length);
        }

        public bool isMutable()
        {
            return Mutable;
        }

        public int getFormat()
        {
            return fFormat;
        }

        public int getWidth()
        {
            return (int) Width;
        }

        public int getHeight()
        {
            return (int) Height;
        }

        internal override void ApplyTrackValues(int time, float[] fs)
        {
            // Nothing to do for image2Ds
        }

        internal override Object3D CreateCopy()
        {
            return new Image2D(this);
        }

        /// <summary>
        /// Returns the alpha of the pixel at (x, y): 255 for RGB and LUMINANCE, otherwise the value
        /// from the alpha mask at y * width + x, or a single pixel read back from the texture.
        /// </summary>
        internal byte UpdateAnimation(int x, int y)
        {
            byte alpha = 0xff;
            if (!HasNoAlpha())
            {
                int index = y * getWidth() + x;
                if (fAlphaMask != null)
                    alpha = fAlphaMask[index];
                else
                {
                    fTexture.GetData<Color>(0, new Rectangle(x, y, 1, 1), backbuffer, 0, 1);
                    alpha = backbuffer[0].A;
                }
            }
            return alpha;
        }

        internal override void AppendFields(StringBuilder buffer)
        {
            buffer.Append("Format:");
            // For example, format 99 gives names[3], "RGB"; a code outside the range is written as
            // eight hex digits.
            if (fFormat >= ALPHA && fFormat <= Rgba)
                buffer.Append(names[fFormat - ALPHA]);
            else
                buffer.AppendFormat("{0:X8}", fFormat);
            buffer.Append(" Mutable:");
            buffer.Append(Mutable);
            buffer.Append(" Width:");
            buffer.Append(Width);
            buffer.Append(" Height:");
            buffer.Append(Height);
            buffer.Append(' ');
            base.AppendFields(buffer);
        }

        /// <summary>
        /// A positive power of two has a single bit set, so clearing its lowest set bit with value
        /// - 1 leaves zero: 8 &amp; 7 = 0 gives true, while 6 &amp; 5 = 4 gives false. Zero and
        /// negative values give false.
        /// </summary>
        private static bool _isPowerOfTwo(int value)
        {
            bool result = false;
            if (value > 0)
            {
                uint uint_value = (uint)value;
                uint uint_value_minus_one = uint_value - 1;
                if ((uint_value & uint_value_minus_one) == 0)
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Whether both dimensions are powers of two.
        /// </summary>
        internal bool HasPowerOfTwoSize()
        {
            return _isPowerOfTwo(getWidth()) && _isPowerOfTwo(getHeight());
        }

        /// <summary>
        /// Cached 1 by 1 placeholder textures, created on first request with the device passed to
        /// that call and created again once disposed.
        /// </summary>
        static XnaTexture2D fsTexWhite;
        static XnaTexture2D fsTexGray;
        private static SpriteBatch spriteBatch;

        internal static XnaTexture2D GetGrayTexture(GraphicsDevice gd)
        {
            if (fsTexGray == null || fsTexGray.IsDisposed)
            {
                fsTexGray = new RenderTarget2D(gd, 1, 1, false, SurfaceFormat.Color, DepthFormat.Depth16);
                fsTexGray.SetData<Color>(new Color[] { new Color(128, 128, 128, 255) });
            }
            return fsTexGray;
        }

        internal static XnaTexture2D GetWhiteTexture(GraphicsDevice gd)
        {
            if (fsTexWhite == null || fsTexWhite.IsDisposed)
            {
                fsTexWhite = new RenderTarget2D(gd, 1, 1, false, SurfaceFormat.Color, DepthFormat.Depth16);
                fsTexWhite.SetData<Color>(new Color[] { Color.White });
            }
            return fsTexWhite;
        }

        internal XnaTexture2D GetTexture(GraphicsDevice gd)
        {
            // While this mutable image is the current target of Graphics3D, a white placeholder is
            // returned instead of its own texture, so the image is not sampled while it is being
            // drawn into.
            if (Mutable && Graphics3D.getInstance().getTarget() == this)
                return GetWhiteTexture(gd);
            return fTexture;
        }

        /// <summary>
        /// Shared by all instances for single-pixel uploads and read-backs, so no array is
        /// allocated for each pixel.
        /// </summary>
        private static Color[] backbuffer = new Color[1]; // Backbuffer for alpha lookup

        virtual internal bool HasNoAlpha()
        {
            return fFormat == RGB || fFormat == LUMINANCE;
        }

        /// <summary>
        /// The number of source bytes per pixel in raw image data and in each palette entry; an
        /// unknown format gives 0.
        /// </summary>
        private uint BytesPerPixel()
        {
            switch (fFormat)
            {
                case ALPHA:
                case LUMINANCE: return 1;
                case LUMINANCE_ALPHA: return 2;
                case RGB: return 3;
                case Rgba: return 4;
            }
            return 0;
        }

        private static string[] names = { "ALPHA", "LUMINANCE", "LUMINANCE_ALPHA", "RGB", "RGBA" };
    }
}
