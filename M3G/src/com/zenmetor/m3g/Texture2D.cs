/*
 * Describes how an Image2D is sampled and blended as a texture: wrap modes, level and image
 * filters, blend function and blend color, each held as an integer constant. Setters check the
 * ranges and set m_dirty only when a wrap or filter value changes. UpdateComposite turns these
 * values into cached TextureFlags, and ApplySamplerState maps them onto an XNA SamplerState. The
 * Apply methods for AlphaTestEffect, BasicEffect and DualTextureEffect bind the image's device
 * texture, or a fallback for Placeholder or a disabled unit. Copies share the source's Image2D.
 */
namespace com.zenmetor.m3g
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.IO;
    using System.Text;

    public class Texture2D : Transformable
    {
        [ContentSerializer(ElementName="Image", SharedResource=true)]
        private Image2D image;

        [ContentSerializer(ElementName="BlendColor")]
        private Color blendColor;

        [ContentSerializer(ElementName="Blending")]
        private int blending;

        [ContentSerializer(ElementName="WrappingS")]
        private int wrappingS;

        [ContentSerializer(ElementName="WrappingT")]
        private int wrappingT;

        [ContentSerializer(ElementName="LevelFilter")]
        private int levelFilter;

        [ContentSerializer(ElementName="ImageFilter")]
        private int imageFilter;
        /// <summary>
        /// Covers the wrap and filter settings only, since UpdateComposite reads nothing else.
        /// Blending and blend color leave it unchanged.
        /// </summary>
        private bool m_dirty;
        /// <summary>
        /// Each group of constants forms a contiguous range (0xd0..0xd2, 0xe0..0xe4, 240..241). The
        /// setters use these ranges for checks, and AppendFields uses them to index the name
        /// tables.
        /// </summary>
        public const int FILTER_BASE_LEVEL = 0xd0;
        public const int FILTER_LINEAR = 0xd1;
        public const int FILTER_NEAREST = 210;
        public const int FUNC_ADD = 0xe0;
        public const int FUNC_BLEND = 0xe1;
        public const int FUNC_DECAL = 0xe2;
        public const int FUNC_MODULATE = 0xe3;
        public const int FUNC_REPLACE = 0xe4;
        public const int WRAP_CLAMP = 240;
        public const int WRAP_REPEAT = 0xf1;
        /// <summary>
        /// Placeholder is compared by reference in the Apply methods. Neither sentinel has an image
        /// set.
        /// </summary>
        internal static readonly Texture2D Placeholder = new Texture2D();
        internal static readonly Texture2D BlankTexture = new Texture2D();
        /// <summary>
        /// Indexed by the constant minus the first constant of its group.
        /// </summary>
        internal static string[] BlendingNames = new string[] { "FUNC_ADD", "FUNC_BLEND", "FUNC_DECAL", "FUNC_MODULATE", "FUNC_REPLACE" };
        private static string[] WRAPPING_NAMES = new string[] { "WRAP_CLAMP", "WRAP_REPEAT" };
        private static string[] FILTER_NAMES = new string[] { "FILTER_BASE_LEVEL", "FILTER_LINEAR", "FILTER_NEAREST" };
        /// <summary>
        /// Flags cached by UpdateComposite and rebuilt only while m_dirty is set.
        /// </summary>
        private TextureFlags m_enablement;

        internal override void ReadContent(ContentReader input)
        {
            base.ReadContent(input);
            // The image arrives through setImage, so a serialized image is checked for null and
            // power-of-two size as well.
            input.ReadSharedResource<Image2D>(new Action<Image2D>(this.setImage));
            this.blendColor = input.ReadColor();
            // The integer fields are read in this fixed order after the image and blend color.
            this.blending = ((BinaryReader)input).ReadInt32();
            this.wrappingS = ((BinaryReader)input).ReadInt32();
            this.wrappingT = ((BinaryReader)input).ReadInt32();
            this.levelFilter = ((BinaryReader)input).ReadInt32();
            this.imageFilter = ((BinaryReader)input).ReadInt32();
        }

        /// <summary>
        /// Unlike the public constructor, wraps with WRAP_CLAMP and leaves the image null.
        /// </summary>
        internal Texture2D()
        {
            this.wrappingS = 240;
            this.wrappingT = 240;
            this.levelFilter = FILTER_BASE_LEVEL;
            this.imageFilter = 210;
            this.blending = 0xe3;
            this.blendColor = new Color();
            this.image = null;
            this.m_dirty = true;
        }

        public Texture2D(Image2D image)
        {
            // setImage runs first, so a null or non-power-of-two image throws before any other
            // field is set.
            this.setImage(image);
            this.wrappingS = 0xf1;
            this.wrappingT = 0xf1;
            this.levelFilter = FILTER_BASE_LEVEL;
            this.imageFilter = 210;
            this.blending = 0xe3;
            this.blendColor = new Color();
            this.m_dirty = true;
        }

        internal Texture2D(Texture2D original) : base(original)
        {
            // The Image2D is shared, not duplicated. Flags are rebuilt on the first
            // UpdateComposite because m_dirty starts true.
            this.image = original.image;
            this.blendColor = original.blendColor;
            this.blending = original.blending;
            this.wrappingS = original.wrappingS;
            this.wrappingT = original.wrappingT;
            this.levelFilter = original.levelFilter;
            this.imageFilter = original.imageFilter;
            this.m_dirty = true;
        }

        public void setImage(Image2D image)
        {
            if (image == null)
            {
                // A null image throws NullReferenceException rather than ArgumentNullException.
                throw new NullReferenceException("image");
            }
            if (!image.HasPowerOfTwoSize())
            {
                throw new ArgumentException("image must be pot");
            }
            this.image = image;
        }

        public Image2D getImage()
        {
            return this.image;
        }

        public void setFiltering(int levelFilter, int imageFilter)
        {
            // levelFilter accepts all three filter constants.
            if ((levelFilter < 0xd0) || (levelFilter > 210))
            {
                throw new ArgumentOutOfRangeException("levelFilter");
            }
            // imageFilter rejects FILTER_BASE_LEVEL, so only FILTER_LINEAR and FILTER_NEAREST
            // pass.
            if ((imageFilter < 0xd1) || (imageFilter > 210))
            {
                throw new ArgumentOutOfRangeException("imageFilter");
            }
            // Marks dirty only when a value actually changes, which keeps the cached flags valid
            // otherwise.
            if ((levelFilter != this.levelFilter) || (imageFilter != this.imageFilter))
            {
                this.levelFilter = levelFilter;
                this.imageFilter = imageFilter;
                this.m_dirty = true;
            }
        }

        public int getLevelFilter()
        {
            return this.levelFilter;
        }

        public int getImageFilter()
        {
            return this.imageFilter;
        }

        public void setWrapping(int wrapS, int wrapT)
        {
            if ((wrapS < 240) || (wrapS > 0xf1))
            {
                throw new ArgumentOutOfRangeException("wrapS");
            }
            if ((wrapT < 240) || (wrapT > 0xf1))
            {
                throw new ArgumentOutOfRangeException("wrapT");
            }
            // Setting the same pair again leaves the cached flags in place.
            if ((wrapS != this.wrappingS) || (wrapT != this.wrappingT))
            {
                this.wrappingS = wrapS;
                this.wrappingT = wrapT;
                this.m_dirty = true;
            }
        }

        public int getWrappingS()
        {
            return this.wrappingS;
        }

        public int getWrappingT()
        {
            return this.wrappingT;
        }

        public void setBlending(int func)
        {
            // Accepts FUNC_ADD through FUNC_REPLACE; blending is not part of TextureFlags, so
            // m_dirty is not touched.
            if ((func < 0xe0) || (func > 0xe4))
            {
                throw new ArgumentOutOfRangeException("func");
            }
            this.blending = func;
        }

        public int getBlending()
        {
            return this.blending;
        }

        /// <summary>
        /// Reads 0xRRGGBB and ignores the top byte. For example, 0x12345678 gives R 0x34, G 0x56
        /// and B 0x78, and XNA's three-channel Color constructor sets alpha to 255.
        /// </summary>
        public void setBlendColor(int RGB)
        {
            byte r = (byte) ((RGB >> 0x10) & 0xff);
            byte g = (byte) ((RGB >> 8) & 0xff);
            byte b = (byte) (RGB & 0xff);
            this.blendColor = new Color((int) r, (int) g, (int) b);
        }

        public int getBlendColor()
        {
            // Returns XNA's packed color value reinterpreted as an int.
            return (int) this.blendColor.PackedValue;
        }

        internal override void ApplyTrackValues(int component, float[] data)
        {
            int num = component;
            // Component 0x102 sets the blend color from the first three floats; every other
            // component goes to the base class.
            if (num == 0x102)
            {
                this.blendColor = new Color(data[0], data[1], data[2]);
            }
            else
            {
                base.ApplyTrackValues(component, data);
            }
        }

        internal override Object3D CreateCopy()
        {
            return new Texture2D(this);
        }

        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();
            // Also advances the image's tracks, which requires an image to be set.
            this.image.AdvanceTracks();
        }

        internal override void AppendFields(StringBuilder stringBuilder)
        {
            stringBuilder.Append("Image:");
            Object3D.AppendObjectHeader(stringBuilder, this.image);
            stringBuilder.Append(" BlendColor:");
            StringBuilder builder = stringBuilder;
            string str1 = "0x{0:X8}";
            object[] args = new object[] { this.blendColor.PackedValue };
            builder.AppendFormat(str1, args);
            stringBuilder.Append(" Blending:");
            // Each name lookup subtracts its group's first constant. For example, blending 0xe3
            // gives index 3, FUNC_MODULATE.
            stringBuilder.Append(BlendingNames[this.blending - 0xe0]);
            stringBuilder.Append(" WrappingS:");
            stringBuilder.Append(WRAPPING_NAMES[this.wrappingS - 240]);
            stringBuilder.Append(" WrappingT:");
            stringBuilder.Append(WRAPPING_NAMES[this.wrappingT - 240]);
            stringBuilder.Append(" LevelFilter:");
            stringBuilder.Append(FILTER_NAMES[this.levelFilter - 0xd0]);
            stringBuilder.Append(" ImageFilter:");
            stringBuilder.Append(FILTER_NAMES[this.imageFilter - 0xd0]);
            stringBuilder.Append(' ');
            base.AppendFields(stringBuilder);
        }

        internal override bool VisitReferences(Object3D.IObject3DVisitor visitor)
        {
            return (visitor.Visit(this.image) && base.VisitReferences(visitor));
        }

        /// <summary>
        /// Picks exactly one bit each for wrap S, wrap T, image filter and level filter, then
        /// caches the result until a setter changes something. For example, repeat S, clamp T,
        /// linear image filter and base level give WrapSRepeat|WrapTClamp|ImageLinear|LevelBase =
        /// 1+8+16+256 = 281.
        /// </summary>
        internal new TextureFlags UpdateComposite()
        {
            if (this.m_dirty)
            {
                this.m_enablement = TextureFlags.None;
                if (this.wrappingS == 0xf1)
                {
                    this.m_enablement |= TextureFlags.WrapSRepeat;
                }
                else
                {
                    this.m_enablement |= TextureFlags.WrapSClamp;
                }
                if (this.wrappingT == 0xf1)
                {
                    this.m_enablement |= TextureFlags.WrapTRepeat;
                }
                else
                {
                    this.m_enablement |= TextureFlags.WrapTClamp;
                }
                // Only FILTER_LINEAR maps to ImageLinear; any other value counts as nearest.
                if (this.imageFilter == 0xd1)
                {
                    this.m_enablement |= TextureFlags.ImageLinear;
                }
                else
                {
                    this.m_enablement |= TextureFlags.ImageNearest;
                }
                // Any value other than nearest or linear, including FILTER_BASE_LEVEL, maps to
                // LevelBase.
                if (this.levelFilter == 210)
                {
                    this.m_enablement |= TextureFlags.LevelNearest;
                }
                else if (this.levelFilter == 0xd1)
                {
                    this.m_enablement |= TextureFlags.LevelLinear;
                }
                else
                {
                    this.m_enablement |= TextureFlags.LevelBase;
                }
                this.m_dirty = false;
            }
            return this.m_enablement;
        }

        internal void ApplySamplerState(SamplerState dest)
        {
            // Only WRAP_CLAMP clamps; any other value maps to Wrap.
            dest.AddressU = (this.wrappingS == 240) ? TextureAddressMode.Clamp : TextureAddressMode.Wrap;
            dest.AddressV = (this.wrappingT == 240) ? TextureAddressMode.Clamp : TextureAddressMode.Wrap;
            // The image filter chooses the point or linear sampling part, and the level filter
            // chooses the mip part of the XNA filter.
            switch (this.imageFilter)
            {
                case 0xd1:
                    switch (this.levelFilter)
                    {
                        case 0xd0:
                            dest.Filter = TextureFilter.LinearMipPoint;
                            // A bias of −16 pushes level-of-detail selection toward mip level 0,
                            // so base-level filtering samples the full-size image.
                            dest.MipMapLevelOfDetailBias = -16f;
                            return;

                        case 210:
                            dest.Filter = TextureFilter.LinearMipPoint;
                            return;

                        case 0xd1:
                            dest.Filter = TextureFilter.Linear;
                            return;
                    }
                    return;

                case 210:
                    switch (this.levelFilter)
                    {
                        case 0xd0:
                            dest.Filter = TextureFilter.Point;
                            dest.MipMapLevelOfDetailBias = -16f;
                            return;

                        case 210:
                            dest.Filter = TextureFilter.Point;
                            return;

                        case 0xd1:
                            dest.Filter = TextureFilter.PointMipLinear;
                            return;
                    }
                    break;
            }
        }

        internal void ApplyAlphaTest(GraphicsDevice device, AlphaTestEffect effect, int unit)
        {
            // Placeholder binds no texture; otherwise the image supplies its texture for this
            // device.
            effect.Texture = (this == Placeholder) ? null : this.image.GetTexture(device);
        }

        internal void ApplyBasic(GraphicsDevice device, BasicEffect effect, int unit, bool enabled)
        {
            // Placeholder or a disabled unit turns texturing off entirely rather than binding a
            // fallback.
            if ((this == Placeholder) || !enabled)
            {
                effect.Texture = null;
                effect.TextureEnabled = false;
            }
            else
            {
                effect.Texture = this.image.GetTexture(device);
                effect.TextureEnabled = true;
            }
        }

        internal void ApplyDualTexture(GraphicsDevice device, DualTextureEffect effect, int unit, bool enabled)
        {
            // Unit 0 falls back to a gray texture and unit 1 to none; other unit numbers change
            // nothing.
            switch (unit)
            {
                case 0:
                    effect.Texture = ((this != Placeholder) && enabled) ? this.image.GetTexture(device) : Image2D.GetGrayTexture(device);
                    break;

                case 1:
                    effect.Texture2 = ((this != Placeholder) && enabled) ? this.image.GetTexture(device) : null;
                    break;
            }
        }

        /// <summary>
        /// Holds one pair of mutually exclusive bits per wrap axis and image filter, plus three
        /// level-filter bits. UpdateComposite sets one bit from each group, and AllBits sets every
        /// bit.
        /// </summary>
        [Flags]
        internal enum TextureFlags
        {
            None = 0,
            WrapSRepeat = 1,
            WrapSClamp = 2,
            WrapTRepeat = 4,
            WrapTClamp = 8,
            ImageLinear = 16,
            ImageNearest = 32,
            LevelNearest = 64,
            LevelLinear = 128,
            LevelBase = 256,
            AllBits = -1
        }
    }
}
