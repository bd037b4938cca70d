/*
 * Holds two render-state objects read from content. PolygonMode stores culling, shading, winding
 * and lighting switches. Background stores a clear color, an optional image with a crop rectangle
 * and tiling modes, and color and depth clear switches. Each reads its fields in a fixed order in
 * ReadContent, copies them in a copy constructor used by CreateCopy, and prints them in
 * AppendFields before the base class. PolygonMode also packs culling and two offsets into a cached
 * flag key and maps its settings onto an XNA RasterizerState. Background takes animated color,
 * alpha and crop values through ApplyTrackValues.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Content;

namespace com.zenmetor.m3g
{
    public class PolygonMode : Object3D
    {
        /// <summary>
        /// This is the layout ComputeFlags builds. Bits 0–1 hold culling as 1 to 3, bit 2 (Four)
        /// marks the full key, LowMask covers bits 4–17 and HighMask covers bits 18–31, where the
        /// two offset values are packed.
        /// </summary>
        [Flags]
        internal enum FlagBits
        {
            None = 0x0,
            One = 0x1,
            Two = 0x2,
            Three = 0x3,
            Four = 0x4,
            LowMask = 0x3FFF0,
            HighMask = unchecked((int)0xFFFC0000)
        }

        /**<p>Back-facing polygons are culled. This is the default value.</p> */
        public const int CULL_BACK = 160;
        /**<p>Enables front face culling. Front-facing polygons are culled, while
        back-facing polygons are rendered.</p> */
        public const int CULL_FRONT = 161;
        /**<p>Disables face culling. All polygons are drawn, regardless of their front-
        or back-facing status.</p> */
        public const int CULL_NONE = 162;

        /**<p>Flat shading. Colors of vertices result directly in polygon coloring.</p> */
        public const int SHADE_FLAT = 164;
        /**<p>Smooth shading. Colors of vertices are
        interpolated across the face. This is the default value.</p> */
        public const int SHADE_SMOOTH = 165;

        /**<p>Polygons with vertices defined in counter-clockwise winding are considered front
        facing. This is the default value.</p> */
        public const int WINDING_CCW = 168;
        /**<p>Polygons with vertices defined in clockwise winding are considered front facing.</p> */
        public const int WINDING_CW = 169;



        /// <summary>
        /// The modes are stored as bytes holding the constant values themselves (160 to 169), not
        /// indexes; name lookups and ComputeFlags subtract the start of each range.
        /// </summary>
        [ContentSerializer(ElementName="Culling")]
        private byte cullingMode = (byte)CULL_BACK;

        [ContentSerializer(ElementName = "Shading")]
        private byte shadingMode = (byte)SHADE_SMOOTH;

        [ContentSerializer(ElementName = "Winding")]
        private byte windingMode = (byte)WINDING_CCW;

        [ContentSerializer(ElementName = "TwoSidedLightingEnabled")]
        private bool twoSidedLighting = false;

        [ContentSerializer(ElementName = "LocalCameraLightingEnabled")]
        private bool localCameraLighting = false;

        [ContentSerializer(ElementName = "PerspectiveCorrectionEnabled")]
        private bool perspectiveCorrection = false;

        /// <summary>
        /// Culling and nonzero depth offsets affect the cached key, so setCulling and ComputeFlags mark it dirty.
        /// </summary>
        private bool flagsDirty = true;
        
        /// <summary>
        /// ComputeFlags writes both this and baseFlags, and the two differ only in the Four bit.
        /// </summary>
        private FlagBits fullFlags;

        private FlagBits baseFlags;
        /// <summary>
        /// Reads the three modes and then the three switches in this exact order after the base
        /// data, so the stream must follow the same order.
        /// </summary>
        internal override void ReadContent(ContentReader reader)
        {
            base.ReadContent(reader);
            cullingMode = reader.ReadByte();
            shadingMode = reader.ReadByte();
            windingMode = reader.ReadByte();
            twoSidedLighting = reader.ReadBoolean();
            localCameraLighting = reader.ReadBoolean();
            perspectiveCorrection = reader.ReadBoolean();
        }

        /// <summary>
        /// These arrays are indexed by mode minus the start of its range; for example, CULL_FRONT
        /// gives 161 − 160 = 1, which is "CULL_FRONT".
        /// </summary>
        private static string[] cullingNames = { "CULL_BACK", "CULL_FRONT", "CULL_NONE" };
        private static string[] shadingNames = { "SHADE_FLAT", "SHADE_SMOOTH" };
        private static string[] windingNames = { "WINDING_CCW", "WINDING_CW" };

        public PolygonMode()
        {
        }

        /// <summary>
        /// Used by CreateCopy. It copies every mode and switch, while the flag cache starts dirty
        /// and is rebuilt on the first ComputeFlags call.
        /// </summary>
        internal PolygonMode(PolygonMode source)
            : base(source)
        {
            cullingMode = source.cullingMode;
            windingMode = source.windingMode;
            shadingMode = source.shadingMode;
            twoSidedLighting = source.twoSidedLighting;
            localCameraLighting = source.localCameraLighting;
            perspectiveCorrection = source.perspectiveCorrection;
        }

        /// <summary>
        /// Accepts only 160 to 162. Marking the key dirty makes the next ComputeFlags rebuild it
        /// with the new culling value.
        /// </summary>
        public void setCulling(int culling)
        {
            if (culling < CULL_BACK || culling > CULL_NONE)
            {
                throw new ArgumentOutOfRangeException("culling");
            }
            cullingMode = (byte)culling;
            flagsDirty = true;
        }

        public int getCulling()
        {
            return cullingMode;
        }

        /// <summary>
        /// Accepts only 168 or 169 and leaves the flag key alone, since winding is not part of it.
        /// </summary>
        public void setWinding(int winding)
        {
            if (winding < WINDING_CCW || winding > WINDING_CW)
            {
                throw new ArgumentOutOfRangeException("winding");
            }
            windingMode = (byte)winding;
        }

        public int getWinding()
        {
            return windingMode;
        }

        /// <summary>
        /// Accepts only 164 or 165; like winding, shading is not part of the flag key.
        /// </summary>
        public void setShading(int shading)
        {
            if (shading < SHADE_FLAT || shading > SHADE_SMOOTH)
            {
                throw new ArgumentOutOfRangeException("shading");
            }
            shadingMode = (byte)shading;
        }

        public int getShading()
        {
            return shadingMode;
        }

        public void setTwoSidedLightingEnable(bool enable)
        {
            twoSidedLighting = enable;
        }

        public bool isTwoSidedLightingEnabled()
        {
            return twoSidedLighting;
        }

        public void setLocalCameraLightingEnable(bool enable)
        {
            localCameraLighting = enable;
        }

        public bool isLocalCameraLightingEnabled()
        {
            return localCameraLighting;
        }

        public void setPerspectiveCorrectionEnable(bool enable)
        {
            perspectiveCorrection = enable;
        }

        public bool isPerspectiveCorrectionEnabled()
        {
            return perspectiveCorrection;
        }

        /// <summary>
        /// This type has no animatable properties, so any track values are ignored.
        /// </summary>
        internal override void ApplyTrackValues(int property, float[] values)
        {
        }

        internal override Object3D CreateCopy()
        {
            return new PolygonMode(this);
        }

        /// <summary>
        /// Each name comes from the byte value minus the start of its range, and setCulling,
        /// setShading and setWinding keep those values in range.
        /// </summary>
        internal override void AppendFields(StringBuilder builder)
        {
            builder.Append("Culling:");
            builder.Append(PolygonMode.cullingNames[cullingMode - CULL_BACK]);
            builder.Append(" Shading:");
            builder.Append(PolygonMode.shadingNames[shadingMode - SHADE_FLAT]);
            builder.Append(" Winding:");
            builder.Append(PolygonMode.windingNames[windingMode - WINDING_CCW]);
            builder.Append(" TwoSidedLightingEnabled:");
            builder.Append(twoSidedLighting);
            builder.Append(" LocalCameraLightingEnabled:");
            builder.Append(localCameraLighting);
            builder.Append(" PerspectiveCorrectionEnabled:");
            builder.Append(perspectiveCorrection);
            builder.Append(' ');
            base.AppendFields(builder);
        }

        /// <summary>
        /// Example: CULL_NONE with both offsets zero gives baseFlags 3 and fullFlags 7, and the
        /// cache is then reused until the key is dirty again. With nonzero offsets the key is
        /// rebuilt on every call, and the offset bits are OR-ed into both results.
        /// </summary>
        internal FlagBits ComputeFlags(bool full, float offsetFactor, float offsetUnits)
        {
            if (flagsDirty || offsetFactor != 0 || offsetUnits != 0)
            {
                fullFlags = baseFlags = (FlagBits)(cullingMode - CULL_BACK + 1);
                fullFlags |= FlagBits.Four;
                flagsDirty = offsetFactor != 0 || offsetUnits != 0;
                Support.FloatMath.FloatBits bits = default(Support.FloatMath.FloatBits);
                bits.F = offsetFactor;
                int high;
                // The mask −262144 is 0xFFFC0000, which keeps the top 14 bits of the first value
                // in place as the high field.
                high = (bits.kg & -262144);
                bits.F = offsetUnits;
                int low;
                // Shifting right by 14 and masking with 262128 (0x3FFF0) moves the top 14 bits of
                // the second value into bits 4–17, clear of the high field and the culling bits.
                low = bits.kg >> 14 & 262128;
                int offsetBits;
                offsetBits = (high | low);
                fullFlags = (FlagBits)((int)fullFlags | offsetBits);
                baseFlags = (FlagBits)((int)baseFlags | offsetBits);
            }
            if (!full)
            {
                return baseFlags;
            }
            return fullFlags;
        }

        /// <summary>
        /// A shared instance with the default modes: back culling, smooth shading and
        /// counter-clockwise winding.
        /// </summary>
        internal static readonly PolygonMode Default = new PolygonMode();

        /// <summary>
        /// Writes the scissor flag and the cull mode into the caller's state, then checks that
        /// winding and shading can be expressed in it.
        /// </summary>
        internal void ApplyTo(Microsoft.Xna.Framework.Graphics.RasterizerState state, bool scissorTest)
        {
            state.ScissorTestEnable = scissorTest;
            switch (cullingMode)
            {
                // CULL_FRONT culls counter-clockwise faces and CULL_BACK culls clockwise ones,
                // which fits counter-clockwise front faces; any other byte turns culling off.
                case CULL_FRONT:
                    state.CullMode = Microsoft.Xna.Framework.Graphics.CullMode.CullCounterClockwiseFace;
                    break;
                case CULL_BACK:
                    state.CullMode = Microsoft.Xna.Framework.Graphics.CullMode.CullClockwiseFace;
                    break;
                case CULL_NONE:
                default:
                    state.CullMode = Microsoft.Xna.Framework.Graphics.CullMode.None;
                    break;
            }
            // Only counter-clockwise winding and smooth shading are accepted; the other modes
            // throw after the cull state has already been written.
            if (windingMode != WINDING_CCW)
            {
                throw new NotSupportedException(windingNames[windingMode - WINDING_CCW] + " is not supported");
            }
            if (shadingMode != SHADE_SMOOTH)
            {
                throw new NotSupportedException(shadingNames[shadingMode - SHADE_FLAT] + " is not supported");
            }
        }
    }
    /// <summary>
    /// Clear settings for a World: a color, an optional image shown through a crop rectangle, and
    /// per-axis BORDER or REPEAT modes.
    /// </summary>
    public class Background : Object3D
    {
        public const int BORDER = 32;
        public const int REPEAT = 33;
        [ContentSerializer(ElementName = "BackgroundColor")]
        private Microsoft.Xna.Framework.Color backgroundColor;
        [ContentSerializer(ElementName = "BackgroundImage", SharedResource = true)]
        private Image2D backgroundImage;
        [ContentSerializer(ElementName = "BackgroundImageModeX")]
        private int imageModeX = BORDER;
        [ContentSerializer(ElementName = "BackgroundImageModeY")]
        private int imageModeY = BORDER;
        /// <summary>
        /// Crop is kept as float, which ApplyTrackValues writes directly; the public getters
        /// truncate it to int, so 10.7 reads back as 10.
        /// </summary>
        [ContentSerializer(ElementName = "CropX")]
        private float cropLeft = 0;
        [ContentSerializer(ElementName = "CropY")]
        private float cropTop = 0;
        [ContentSerializer(ElementName = "CropWidth")]
        private float cropWidth = 0;
        [ContentSerializer(ElementName = "CropHeight")]
        private float cropHeight = 0;
        [ContentSerializer(ElementName = "DepthClearEnabled")]
        private bool depthClearEnabled = true;
        [ContentSerializer(ElementName = "ColorClearEnabled")]
        private bool colorClearEnabled = true;
        private static string[] modeNames = { "BORDER", "REPEAT" };
        /// <summary>
        /// The stream must follow this field order. The image arrives through AssignImage once the
        /// shared resource is resolved, which can happen after this method returns.
        /// </summary>
        internal override void ReadContent(ContentReader reader)
        {
            base.ReadContent(reader);
            backgroundColor = reader.ReadColor();
            reader.ReadSharedResource<Image2D>(AssignImage);
            imageModeX = reader.ReadInt32();
            imageModeY = reader.ReadInt32();
            cropLeft = reader.ReadSingle();
            cropTop = reader.ReadSingle();
            cropWidth = reader.ReadSingle();
            cropHeight = reader.ReadSingle();
            depthClearEnabled = reader.ReadBoolean();
            colorClearEnabled = reader.ReadBoolean();
        }

        public Background()
        {
            colorClearEnabled = true;
            depthClearEnabled = true;
            backgroundColor = default(Microsoft.Xna.Framework.Color);
            backgroundImage = (Image2D)null;
            imageModeX = BORDER;
            imageModeY = BORDER;
            cropLeft = 0;
            cropTop = 0;
            cropWidth = 0;
            cropHeight = 0;
        }

        internal Background(Background source)
            : base(source)
        {
            backgroundColor = source.backgroundColor;
            backgroundImage = source.backgroundImage;
            imageModeX = source.imageModeX;
            imageModeY = source.imageModeY;
            cropLeft = source.cropLeft;
            cropTop = source.cropTop;
            cropWidth = source.cropWidth;
            cropHeight = source.cropHeight;
            colorClearEnabled = source.colorClearEnabled;
            depthClearEnabled = source.depthClearEnabled;
        }

        public void setColorClearEnable(bool enable)
        {
            colorClearEnabled = enable;
        }

        public bool isColorClearEnabled()
        {
            return colorClearEnabled;
        }

        public void setDepthClearEnable(bool enable)
        {
            depthClearEnabled = enable;
        }

        public bool isDepthClearEnabled()
        {
            return depthClearEnabled;
        }

        /// <summary>
        /// Splits the packed ARGB into bytes; for example, 0x80FF0000 gives alpha 0x80, red 0xFF
        /// and green and blue 0.
        /// </summary>
        public void setColor(int ARGB)
        {
            var a = (byte)((ARGB & 0xFF000000) >> 24);
            var r = (byte)((ARGB & 0x00FF0000) >> 16);
            var g = (byte)((ARGB & 0x0000FF00) >> 8);
            var b = (byte)((ARGB & 0x000000FF));
            backgroundColor = new Microsoft.Xna.Framework.Color(r, g, b, a);
        }

        /// <summary>
        /// Packs the color back into ARGB order; an alpha of 128 or more sets the sign bit, so such
        /// colors come back as negative ints.
        /// </summary>
        public int getColor()
        {
            return (backgroundColor.A << 24) | (backgroundColor.R << 16) | (backgroundColor.G << 8) | backgroundColor.B;
        }

        /// <summary>
        /// Setting an image resets the crop to the whole image, and clearing the image resets the
        /// crop to an empty rectangle.
        /// </summary>
        public void setImage(Image2D image)
        {
            backgroundImage = image;
            cropLeft = 0;
            cropTop = 0;
            if (image != null)
            {
                cropWidth = image.getWidth();
                cropHeight = image.getHeight();
            }
            else
            {
                cropWidth = cropHeight = 0;
            }
        }

        public Image2D getImage()
        {
            return backgroundImage;
        }

        /// <summary>
        /// The modes are stored without checks; AppendFields expects BORDER or REPEAT, because it
        /// indexes modeNames with mode − BORDER.
        /// </summary>
        public void setImageMode(int modeX, int modeY)
        {
            imageModeX = modeX;
            imageModeY = modeY;
        }

        public int getImageModeX()
        {
            return imageModeX;
        }

        public int getImageModeY()
        {
            return imageModeY;
        }

        /// <summary>
        /// The crop is stored as given, with no check against the image size.
        /// </summary>
        public void setCrop(int cropX, int cropY, int width, int height)
        {
            cropLeft = cropX;
            cropTop = cropY;
            cropWidth = width;
            cropHeight = height;
        }

        public int getCropX()
        {
            return (int)cropLeft;
        }

        public int getCropY()
        {
            return (int)cropTop;
        }

        public int getCropWidth()
        {
            return (int)cropWidth;
        }

        public int getCropHeight()
        {
            return (int)cropHeight;
        }

        /// <summary>
        /// Property 258 sets RGB from three values, 256 sets alpha from one, and 259 sets the crop
        /// from four; any other property is ignored.
        /// </summary>
        internal override void ApplyTrackValues(int property, float[] values)
        {
            switch (property)
            {
                case 258:
                    {
                        // The three-float Color constructor sets alpha to fully opaque, so this
                        // also overwrites any earlier alpha.
                        backgroundColor = new Microsoft.Xna.Framework.Color(values[0], values[1], values[2]);
                        break;
                    }
                case 256:
                    {
                        // The value is clamped to 0..1, scaled by 255 and truncated, so 0.5 gives
                        // 127.
                        backgroundColor.A = (byte)(255f * Microsoft.Xna.Framework.MathHelper.Clamp(values[0], 0, 1));
                        break;
                    }
                case 259:
                    {
                        cropLeft = values[0];
                        cropTop = values[1];
                        cropWidth = values[2];
                        cropHeight = values[3];
                        break;
                    }
            }
        }

        internal override Object3D CreateCopy()
        {
            return new Background(this);
        }

        /// <summary>
        /// Advances the image's tracks along with this object's own.
        /// </summary>
        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();
            if (backgroundImage != null)
            {
                backgroundImage.AdvanceTracks();
            }
        }

        internal override void AppendFields(StringBuilder builder)
        {
            builder.Append("BackgroundColor:");
            // XNA's PackedValue keeps red in the low byte, so this hex is in a different byte
            // order from the ARGB that getColor returns.
            builder.AppendFormat("0x{0:X8}", backgroundColor.PackedValue);
            builder.Append(" BackgroundImage:");
            AppendObjectHeader(builder, backgroundImage);
            builder.Append(" BackgroundImageModeX:");
            builder.Append(modeNames[imageModeX - BORDER]);
            builder.Append(" BackgroundImageModeY:");
            builder.Append(modeNames[imageModeY - BORDER]);
            builder.Append(" CropX:");
            builder.Append(cropLeft);
            builder.Append(" CropY:");
            builder.Append(cropTop);
            builder.Append(" CropWidth:");
            builder.Append(cropWidth);
            builder.Append(" CropHeight:");
            builder.Append(cropHeight);
            builder.Append(" DepthClearEnabled:");
            builder.Append(depthClearEnabled);
            builder.Append(" ColorClearEnabled:");
            builder.Append(colorClearEnabled);
            builder.Append(' ');
            base.AppendFields(builder);
        }

        /// <summary>
        /// Returns false, without visiting the base references, as soon as the visitor returns
        /// false for the image.
        /// </summary>
        internal override bool VisitReferences(IObject3DVisitor visitor)
        {
            return visitor.Visit(backgroundImage) && base.VisitReferences(visitor);
        }

        internal Microsoft.Xna.Framework.Vector2 GetCropOrigin()
        {
            return new Microsoft.Xna.Framework.Vector2(cropLeft, cropTop);
        }

        internal Microsoft.Xna.Framework.Vector2 GetCropSize()
        {
            return new Microsoft.Xna.Framework.Vector2(cropWidth, cropHeight);
        }

        internal void CopyColorTo(out Microsoft.Xna.Framework.Color color)
        {
            color = backgroundColor;
        }

        /// <summary>
        /// Callback passed to ReadSharedResource in ReadContent.
        /// </summary>
        private void AssignImage(Image2D image)
        {
            backgroundImage = image;
        }
    }
}
