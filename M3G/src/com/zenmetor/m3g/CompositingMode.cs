/*
 * Holds the per-fragment compositing settings: blending mode, alpha threshold, colour, alpha and
 * depth write switches, the depth test switch and a depth offset. Setters check ranges where
 * needed and mark one of two lazily rebuilt caches dirty. GetBlendFlags and GetDepthFlags rebuild
 * packed keys from those caches on demand, each with two variants picked by whether blending or
 * the depth buffer is active. ApplyBlendState, ApplyDepthState and ApplyDepthOffset write the same
 * settings into XNA BlendState, DepthStencilState and RasterizerState objects. The copy
 * constructor duplicates every serialized field and leaves both caches dirty.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Content;

namespace com.zenmetor.m3g
{
	/// <summary>
	/// The blend and depth switches feed both the packed keys and the XNA state objects, so a
	/// change must go through a setter that marks the matching cache dirty.
	/// </summary>
	public class CompositingMode : Object3D
	{
        /// <summary>
        /// Depth key. One marks the variant with the depth buffer enabled, so it differs from the
        /// plain key even when both switches are off.
        /// </summary>
        [Flags]
        internal enum DepthFlags
        {
            None = 0x0,
            /// <summary>
            /// Only the depth-enabled variant built by GetDepthFlags sets this bit; the plain
            /// variant never does.
            /// </summary>
            One = 0x1,
            Write = 0x2,
            Test = 0x4,
            All = -1
        }

        /// <summary>
        /// Blend key. Bits 0-2 hold the blending mode minus ALPHA (0..4), and bits 3-4 hold the
        /// colour and alpha write switches.
        /// </summary>
        [Flags]
        internal enum BlendFlags
        {
            None = 0x0,
            One = 0x1,
            Two = 0x2,
            Three = 0x3,
            Four = 0x4,
            ColorChannelsMask = 0x7,
            ColorWriteFlag = 0x8,
            AlphaWriteFlag = 0x10,
            AllBits = -1
        }

        /// <summary>
        /// The blending constants are consecutive, so one range test validates them and subtracting
        /// ALPHA maps them to 0..4 for both the name table and the blend key.
        /// </summary>
        public const int ALPHA = 64;
        public const int ALPHA_ADD = 65;
        public const int MODULATE = 66;
        public const int MODULATE_X2 = 67;
        public const int REPLACE = 68;

        [ContentSerializer(ElementName = "DepthTestEnabled")]
        private bool depthTestEnabled;

        [ContentSerializer(ElementName = "DepthWriteEnabled")]
        private bool depthWriteEnabled;

        [ContentSerializer(ElementName = "ColorWriteEnabled")]
        private bool colorWriteEnabled;

        [ContentSerializer(ElementName = "AlphaWriteEnabled")]
        private bool alphaWriteEnabled;

        /// <summary>
        /// Starts as REPLACE, which both ApplyBlendState and the default switch branch treat as
        /// plain overwrite.
        /// </summary>
        [ContentSerializer(ElementName = "Blending")]
        private int blending = REPLACE;

        /// <summary>
        /// Kept within 0..1 only by setAlphaThreshold; ReadContent and the copy constructor store
        /// whatever value they are given.
        /// </summary>
        [ContentSerializer(ElementName = "AlphaThreshold")]
        private float alphaThreshold = 0;

        [ContentSerializer(ElementName = "DepthOffsetFactor")]
        private float depthOffsetFactor = 0.0f;

        [ContentSerializer(ElementName = "DepthOffsetUnits")]
        private float depthOffsetUnits = 0.0f;

        /// <summary>
        /// Starting dirty makes the first GetBlendFlags or GetDepthFlags call build its cache
        /// before anything reads it.
        /// </summary>
        private bool blendFlagsDirty = true;

        private bool depthFlagsDirty = true;

        /// <summary>
        /// Key returned when blending is enabled; ALPHA stays as 0 in the low bits.
        /// </summary>
        private BlendFlags blendFlags;

        /// <summary>
        /// Key returned when blending is disabled; ALPHA is folded into REPLACE, so both modes
        /// share one value.
        /// </summary>
        private BlendFlags opaqueBlendFlags;

        /// <summary>
        /// Key for the depth-buffer-enabled case; it always carries DepthFlags.One.
        /// </summary>
        private DepthFlags depthFlags;

        /// <summary>
        /// Key for the depth-buffer-disabled case; it never carries DepthFlags.One.
        /// </summary>
        private DepthFlags plainDepthFlags;
        /// <summary>
        /// The read order must match the writer. Blending is not range-checked here, although
        /// AppendFields indexes blendingNames with it.
        /// </summary>
        internal override void ReadContent(ContentReader reader)
        {
            base.ReadContent(reader);
            depthTestEnabled = reader.ReadBoolean();
            depthWriteEnabled = reader.ReadBoolean();
            colorWriteEnabled = reader.ReadBoolean();
            alphaWriteEnabled = reader.ReadBoolean();
            blending = reader.ReadInt32();
            alphaThreshold = reader.ReadSingle();
            depthOffsetFactor = reader.ReadSingle();
            depthOffsetUnits = reader.ReadSingle();
        }

        private static string[] blendingNames = { "ALPHA", "ALPHA_ADD", "MODULATE", "MODULATE_X2", "REPLACE" };

        /// <summary>
        /// The four bool fields have no initializers, so this constructor is what turns every write
        /// and test switch on.
        /// </summary>
        public CompositingMode()
        {
            blending = REPLACE;
            alphaThreshold = 0;
            depthOffsetFactor = 0;
            depthOffsetUnits = 0;

            depthTestEnabled = true;
            depthWriteEnabled = true;
            colorWriteEnabled = true;
            alphaWriteEnabled = true;

            blendFlagsDirty = true;
            depthFlagsDirty = true;
        }

        /// <summary>
        /// The cached keys are not copied; marking them dirty makes the copy build its own from the
        /// copied switches.
        /// </summary>
        internal CompositingMode(CompositingMode source)
            : base(source)
        {
            colorWriteEnabled = source.colorWriteEnabled;
            alphaWriteEnabled = source.alphaWriteEnabled;
            depthTestEnabled = source.depthTestEnabled;
            depthWriteEnabled = source.depthWriteEnabled;
            blending = source.blending;
            alphaThreshold = source.alphaThreshold;
            depthOffsetFactor = source.depthOffsetFactor;
            depthOffsetUnits = source.depthOffsetUnits;
            blendFlagsDirty = true;
            depthFlagsDirty = true;
        }

        /// <summary>
        /// Only blending changes here, so only the blend cache is invalidated; the depth key stays
        /// valid.
        /// </summary>
        public void setBlending(int mode)
        {
            if (mode < ALPHA || mode > REPLACE)
            {
                throw new ArgumentOutOfRangeException("mode");
            }
            blending = mode;
            blendFlagsDirty = true;
        }

        public int getBlending()
        {
            return blending;
        }

        /// <summary>
        /// The threshold is not part of either cached key, so no dirty flag is set.
        /// </summary>
        public void setAlphaThreshold(float threshold)
        {
            // The range is inclusive. Both 0 and 1 are accepted.
            if (threshold < 0 || threshold > 1)
            {
                throw new ArgumentOutOfRangeException("threshold");
            }
            alphaThreshold = threshold;
        }

        public float getAlphaThreshold()
        {
            return alphaThreshold;
        }

        /// <summary>
        /// The alpha write switch sets bit 4 in both blend keys, so the cache must be rebuilt.
        /// </summary>
        public void setAlphaWriteEnable(bool enable)
        {
            alphaWriteEnabled = enable;
            blendFlagsDirty = true;
        }

        public bool isAlphaWriteEnabled()
        {
            return alphaWriteEnabled;
        }

        public void setColorWriteEnable(bool enable)
        {
            colorWriteEnabled = enable;
            blendFlagsDirty = true;
        }

        public bool isColorWriteEnabled()
        {
            return colorWriteEnabled;
        }

        /// <summary>
        /// The depth write switch sets the Write bit in both depth keys, so the depth cache must be
        /// rebuilt.
        /// </summary>
        public void setDepthWriteEnable(bool enable)
        {
            depthWriteEnabled = enable;
            depthFlagsDirty = true;
        }

        public bool isDepthWriteEnabled()
        {
            return depthWriteEnabled;
        }

        public void setDepthTestEnable(bool enable)
        {
            depthTestEnabled = enable;
            depthFlagsDirty = true;
        }

        public bool isDepthTestEnabled()
        {
            return depthTestEnabled;
        }

        /// <summary>
        /// The offsets are not part of the cached keys. PolygonMode.ComputeFlags takes them as
        /// arguments.
        /// </summary>
        public void setDepthOffset(float factor, float units)
        {
            depthOffsetFactor = factor;
            depthOffsetUnits = units;
        }

        public float getDepthOffsetFactor()
        {
            return depthOffsetFactor;
        }

        public float getDepthOffsetUnits()
        {
            return depthOffsetUnits;
        }

        /// <summary>
        /// Every property and value passed in is ignored, so animation tracks aimed at this object
        /// change nothing.
        /// </summary>
        internal override void ApplyTrackValues(int property, float[] values)
        {
        }

        internal override Object3D CreateCopy()
        {
            return new CompositingMode(this);
        }

        internal override void AppendFields(StringBuilder builder)
        {
            builder.Append("DepthTestEnabled:");
            builder.Append(depthTestEnabled);
            builder.Append(" DepthWriteEnabled:");
            builder.Append(depthWriteEnabled);
            builder.Append(" ColorWriteEnabled:");
            builder.Append(colorWriteEnabled);
            builder.Append(" AlphaWriteEnabled:");
            builder.Append(alphaWriteEnabled);
            builder.Append(" Blending:");
            // Example: MODULATE (66) minus ALPHA (64) gives index 2, which names "MODULATE".
            builder.Append(CompositingMode.blendingNames[blending - ALPHA]);
            builder.Append(" AlphaThreshold:");
            builder.Append(alphaThreshold);
            builder.Append(" DepthOffsetFactor:");
            builder.Append(depthOffsetFactor);
            builder.Append(" DepthOffsetUnits:");
            builder.Append(depthOffsetUnits);
            builder.Append(' ');
            base.AppendFields(builder);
        }

        /// <summary>
        /// Example: ALPHA with colour and alpha writes on gives blendFlags 0 | 8 | 16 = 24 and
        /// opaqueBlendFlags 4 | 8 | 16 = 28.
        /// </summary>
        internal BlendFlags GetBlendFlags(bool blendEnabled)
        {
            if (blendFlagsDirty)
            {
                int mode = blending;
                // The result is 0..4 for any blending value accepted by setBlending, which fits in
                // the ColorChannelsMask bits.
                blendFlags = (BlendFlags)(mode - CompositingMode.ALPHA);
                // Without blending, ALPHA is treated as REPLACE, so the opaque key uses 4 instead
                // of 0.
                if (mode == CompositingMode.ALPHA)
                {
                    mode = CompositingMode.REPLACE;
                }
                opaqueBlendFlags = (BlendFlags)(mode - CompositingMode.ALPHA);
                if (colorWriteEnabled)
                {
                    blendFlags |= BlendFlags.ColorWriteFlag;
                    opaqueBlendFlags |= BlendFlags.ColorWriteFlag;
                }
                if (alphaWriteEnabled)
                {
                    blendFlags |= BlendFlags.AlphaWriteFlag;
                    opaqueBlendFlags |= BlendFlags.AlphaWriteFlag;
                }
                blendFlagsDirty = false;
            }
            // Both variants are rebuilt together, so switching blendEnabled between calls needs no
            // recomputation.
            if (!blendEnabled)
            {
                return opaqueBlendFlags;
            }
            return blendFlags;
        }

        /// <summary>
        /// The same ALPHA-to-REPLACE substitution as GetBlendFlags happens here, so the cached key
        /// and the applied state agree when blending is off.
        /// </summary>
        internal void ApplyBlendState(Microsoft.Xna.Framework.Graphics.BlendState state, bool blendEnabled)
        {
            int mode;
            mode = (blending);
            if (!blendEnabled)
            {
                if (mode == ALPHA)
                {
                    mode = REPLACE;
                }
            }
            switch (mode)
            {
                // The source factor is One, not SourceAlpha, so colours are expected to be
                // premultiplied by alpha.
                case ALPHA:
                    state.ColorSourceBlend = Microsoft.Xna.Framework.Graphics.Blend.One;
                    state.AlphaSourceBlend = Microsoft.Xna.Framework.Graphics.Blend.One;
                    state.ColorDestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.InverseSourceAlpha;
                    state.AlphaDestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.InverseSourceAlpha;
                    break;
                // Source and destination are each weighted by one, so the incoming colour is added
                // to what is already in the target.
                case ALPHA_ADD:
                    state.ColorSourceBlend = Microsoft.Xna.Framework.Graphics.Blend.One;
                    state.AlphaSourceBlend = Microsoft.Xna.Framework.Graphics.Blend.One;
                    state.ColorDestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.One;
                    state.AlphaDestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.One;
                    break;
                // MODULATE_X2 shares the MODULATE factors here, so no doubling is applied by this
                // state.
                case MODULATE_X2:
                // The source is weighted by the destination colour and the destination by zero, so
                // the result is their product.
                case MODULATE:
                    state.ColorSourceBlend = Microsoft.Xna.Framework.Graphics.Blend.DestinationColor;
                    state.AlphaSourceBlend = Microsoft.Xna.Framework.Graphics.Blend.DestinationAlpha;
                    state.ColorDestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.Zero;
                    state.AlphaDestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.Zero;
                    break;
                case REPLACE:
                // Any value outside the handled modes falls back to the REPLACE factors, so the
                // source overwrites the target.
                default:
                    state.ColorSourceBlend = Microsoft.Xna.Framework.Graphics.Blend.One;
                    state.AlphaSourceBlend = Microsoft.Xna.Framework.Graphics.Blend.One;
                    state.ColorDestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.Zero;
                    state.AlphaDestinationBlend = Microsoft.Xna.Framework.Graphics.Blend.Zero;
                    break;
            }
            // Starting from None means turning off both switches masks every channel, while depth
            // writes are governed separately by ApplyDepthState.
            Microsoft.Xna.Framework.Graphics.ColorWriteChannels channels = Microsoft.Xna.Framework.Graphics.ColorWriteChannels.None;
            if (colorWriteEnabled)
            {
                channels |= Microsoft.Xna.Framework.Graphics.ColorWriteChannels.Red;
                channels |= Microsoft.Xna.Framework.Graphics.ColorWriteChannels.Green;
                channels |= Microsoft.Xna.Framework.Graphics.ColorWriteChannels.Blue;
            }
            if (alphaWriteEnabled)
            {
                channels |= Microsoft.Xna.Framework.Graphics.ColorWriteChannels.Alpha;
            }
            // The write mask is set on every call, whatever the blending mode, so a reused state
            // never keeps a stale mask.
            state.ColorWriteChannels = channels;
        }

        /// <summary>
        /// Example: write and test both on gives depthFlags 1 | 2 | 4 = 7 and plainDepthFlags 2 | 4
        /// = 6; both off gives 1 and 0.
        /// </summary>
        internal DepthFlags GetDepthFlags(bool depthEnabled)
        {
            if (depthFlagsDirty)
            {
                depthFlags = DepthFlags.One;
                plainDepthFlags = DepthFlags.None;
                if (depthWriteEnabled)
                {
                    depthFlags |= DepthFlags.Write;
                    plainDepthFlags |= DepthFlags.Write;
                }
                if (depthTestEnabled)
                {
                    depthFlags |= DepthFlags.Test;
                    plainDepthFlags |= DepthFlags.Test;
                }
                depthFlagsDirty = false;
            }
            // As with the blend key, both variants are built together and the argument only picks
            // one.
            if (!depthEnabled)
            {
                return plainDepthFlags;
            }
            return depthFlags;
        }

        /// <summary>
        /// Whether the depth buffer is used at all comes from the caller, not from this object's
        /// switches.
        /// </summary>
        internal void ApplyDepthState(Microsoft.Xna.Framework.Graphics.DepthStencilState state, bool depthBufferEnabled)
        {
            // When the test is disabled, Always still lets depth writes happen if they are
            // enabled.
            state.DepthBufferFunction = (depthTestEnabled ? Microsoft.Xna.Framework.Graphics.CompareFunction.LessEqual : Microsoft.Xna.Framework.Graphics.CompareFunction.Always);
            state.DepthBufferWriteEnable = depthWriteEnabled;
            // With the buffer disabled, neither the compare function nor the write switch set
            // above has any effect.
            state.DepthBufferEnable = depthBufferEnabled;
        }

        internal void ApplyDepthOffset(Microsoft.Xna.Framework.Graphics.RasterizerState state)
        {
            // The factor is passed through unscaled, while the units are multiplied by a fixed
            // constant before becoming DepthBias.
            state.SlopeScaleDepthBias = depthOffsetFactor;
            state.DepthBias = 1.5259022E-05f * depthOffsetUnits;
        }

        /// <summary>
        /// A single shared instance built by the public constructor: REPLACE, every switch on and
        /// zero offsets; changing it through a setter affects every user of Default.
        /// </summary>
        internal static readonly CompositingMode Default = new CompositingMode();
    }
}
