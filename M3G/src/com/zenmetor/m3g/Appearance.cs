/*
 * Holds the render settings for a submesh (layer, compositing, fog, polygon mode, material and two
 * texture units) and turns them into XNA device state and one of three built-in effects. Content
 * loading fills the fields through ReadContent, and AdvanceTracks also makes sure the three effect
 * objects exist. At draw time the Apply*State methods map each setting to a key and reuse a
 * matching state object from a static cache, while SelectEffect picks alpha-test, basic or
 * dual-texture rendering. Static fields remember the last appearance, effect, fog, material,
 * textures and state keys, so calls that repeat them skip work, and ResetCache clears that memory.
 */
using System;
using System.Text;
using com.zenmetor.m3g.impl.engine;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g
{
    /// <summary>
    /// <para>An Appearance object defines the visual attributes of a <seealso cref="Mesh"/> object when it is rendered. This
    /// object may contain references to other objects that together define the final appearance for the
    /// mesh. An Appearance may contain references to a <seealso cref="PolygonMode"/> and a
    /// <seealso cref="Material"/> object, both of which specify per-vertex attributes of the
    /// mesh; a <seealso cref="CompositingMode"/> object, which defines how the object will be
    /// blended to the frame buffer; and a <seealso cref="Fog"/> object, which defines the depth
    /// blending to a fog color. Default state component values are used for null references.</para>
    /// </summary>
    public class Appearance : Object3D, IDisposable
    {
        /// <summary>
        /// The ContentSerializer attributes name the XML elements. Component references are
        /// optional shared resources, so they may stay null, and the render code substitutes each
        /// class's Default object for null.
        /// </summary>
        [ContentSerializer(ElementName = "Layer")]
        private int layer;
        [ContentSerializer(ElementName = "CompositingMode", SharedResource = true, Optional = true)]
        private CompositingMode compositingMode;
        [ContentSerializer(ElementName = "Fog", SharedResource = true, Optional = true)]
        private Fog fog;
        [ContentSerializer(ElementName = "PolygonMode", SharedResource = true, Optional = true)]
        private PolygonMode polygonMode;
        [ContentSerializer(ElementName = "Material", SharedResource = true, Optional = true)]
        private Material material;

        /// <summary>
        /// Number of texture units. It sizes the slot array and the per-unit sampler arrays, and
        /// SelectEffect reads exactly units 0 and 1.
        /// </summary>
        private const int NTEXTURES = 2;

        /// <summary>
        /// Holds one unit's texture, so ReadContent callbacks and setTexture can replace the
        /// texture without replacing the slot, and a copy can get slots of its own.
        /// </summary>
        internal sealed class TextureSlot
        {
            [ContentSerializer(ElementName = "Texture", SharedResource = true, Optional = true)]
            public Texture2D Texture;

            public TextureSlot()
            {
                this.Texture = null;
            }

            public TextureSlot(Texture2D texture)
            {
                this.Texture = texture;
            }
        }

        /// <summary>
        /// Key/state pairs stored in the static caches below. The key is the flag set computed from
        /// the settings, and the state is the XNA object built for that key.
        /// </summary>
        private struct DepthStencilEntry
        {
            public CompositingMode.DepthFlags Mode;
            public DepthStencilState State;
        }

        private struct BlendEntry
        {
            public CompositingMode.BlendFlags Mode;
            public BlendState State;
        }

        private struct RasterizerEntry
        {
            public PolygonMode.FlagBits Mode;
            public RasterizerState State;
        }

        private struct SamplerEntry
        {
            public Texture2D.TextureFlags Key;
            public SamplerState State;
        }

        /// <summary>
        /// Both constructors fill this with NTEXTURES slots, so getTexture and setTexture throw
        /// only for an index outside 0..1.
        /// </summary>
        [ContentSerializer(ElementName = "Textures")]
        private TextureSlot[] textures = new TextureSlot[NTEXTURES];
        /// <summary>
        /// Instance id taken from s_id_counter at construction and returned by GetInstanceId.
        /// </summary>
        private int m_id;
        /// <summary>
        /// Cleared by Dispose(true) and set by EnsureEffects. SelectEffect calls EnsureEffects
        /// while it is false.
        /// </summary>
        private bool m_xnaInitialized;
        /// <summary>
        /// Per-instance effects: m_ac for alpha testing, m_bc for the one-texture path and m_cc for
        /// two textures. EnsureEffects creates them lazily, and only Dispose(true) disposes them.
        /// </summary>
        private AlphaTestEffect m_ac;
        private BasicEffect m_bc;
        private DualTextureEffect m_cc;

        private static int s_id_counter;

        /// <summary>
        /// Static record of what the last SelectEffect applied: the appearance, fog, material and
        /// textures. Comparing against it lets a repeated appearance return at once and lets a
        /// switch skip reapplying parts that have not changed.
        /// </summary>
        private static Appearance m_sCurrent;
        private static Fog m_sFog;
        private static Material m_sMaterial;
        private static Texture2D[] m_sTextures;

        /// <summary>
        /// Created in the static constructor. ResetCache makes it the current appearance, so every
        /// appearance created elsewhere differs from it.
        /// </summary>
        private static readonly Appearance m_sDefaultAppearance;

        private static Microsoft.Xna.Framework.Graphics.Effect m_sCurrentEffect;

        /// <summary>
        /// For each kind of state there are three fields: the key last applied, the state object
        /// bound for it, and a cache of every key/state pair built so far. The caches only grow,
        /// and all appearances share them.
        /// </summary>
        private static CompositingMode.BlendFlags m_lastBlenState;
        private static BlendState m_lastBlendSettings;
        private static ResizableList<BlendEntry> s_blendCache;
        private static CompositingMode.DepthFlags m_lastDepthState;
        private static DepthStencilState m_lastDepthStencilSettings;
        private static ResizableList<DepthStencilEntry> s_depthCache;
        private static PolygonMode.FlagBits m_lastCull;
        private static RasterizerState m_lastRasterizerSettings;
        private static ResizableList<RasterizerEntry> s_cullCache;
        /// <summary>
        /// Sampler keys and states are kept per texture unit, but one sampler cache serves both
        /// units.
        /// </summary>
        private static Texture2D.TextureFlags[] m_lastSampler;
        private static SamplerState[] m_lastSamplerSettings;
        private static ResizableList<SamplerEntry> s_samplerCache;

        /// <summary>
        /// After the base fields, reads the layer, then four optional shared components in a fixed
        /// order, then a texture count and that many texture references. The stream must hold them
        /// in exactly this order.
        /// </summary>
        internal override void ReadContent(ContentReader input)
        {
            base.ReadContent(input);

            this.layer = input.ReadInt32();

            // XNA may resolve a shared resource after this call returns, so each one is stored
            // through a callback that runs the setter once the object is available.
            input.ReadSharedResource<CompositingMode>((cm) => { setCompositingMode(cm); });
            input.ReadSharedResource<Fog>((fog) => { setFog(fog); });
            input.ReadSharedResource<PolygonMode>((pm) => { setPolygonMode(pm); });
            input.ReadSharedResource<Material>((m) => { setMaterial(m); });

            int count = input.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                // The slot is picked before the callback is registered, and because t is declared
                // inside the loop each callback keeps its own slot. Texture references beyond the
                // second are read and dropped; for example, a count of 3 leaves the third
                // reference unused.
                TextureSlot t = (i < this.textures.Length) ? this.textures[i] : null;
                input.ReadSharedResource<Texture2D>((tt) =>
                {
                    if (t != null)
                    {
                        t.Texture = tt;
                    }
                });
            }
        }

        /// <summary>
        /// The finalizer passes false, which frees nothing, because the effects are managed objects
        /// and are left to the garbage collector.
        /// </summary>
        ~Appearance()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// With disposing true, disposes and clears the three effects and marks the instance
        /// uninitialized, so a later SelectEffect or AdvanceTracks recreates them through
        /// EnsureEffects.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Free managed resources
                if (m_ac != null)
                {
                    m_ac.Dispose();
                    m_ac = null;
                }
                if (m_bc != null)
                {
                    m_bc.Dispose();
                    m_bc = null;
                }
                if (m_cc != null)
                {
                    m_cc.Dispose();
                    m_cc = null;
                }
                m_xnaInitialized = false;
            }
        }

        /// <summary>
        /// Constructs an Appearance object with default component values.
        /// All component references are set to null.
        /// </summary>
        public Appearance()
            : base()
        {
            this.layer = 0;
            this.compositingMode = null;
            this.fog = null;
            this.polygonMode = null;
            this.material = null;
            for (int i = 0; i < NTEXTURES; i++)
            {
                this.textures[i] = new TextureSlot();
            }

            // Post-increment: the default appearance built in the static constructor is the first
            // instance, so it gets 0 and the counter becomes 1.
            m_id = s_id_counter++;

            m_xnaInitialized = false;
            m_ac = null;
            m_bc = null;
            m_cc = null;
        }

        /// <summary>
        /// Copy used by CreateCopy. The layer and component objects are shared by reference, the
        /// texture slots are new ones holding the same textures, and the copy gets a fresh id and
        /// no effects of its own.
        /// </summary>
        internal Appearance(Appearance appearance)
            : base(appearance)
        {
            this.layer = appearance.layer;
            this.compositingMode = appearance.compositingMode;
            this.fog = appearance.fog;
            this.polygonMode = appearance.polygonMode;
            this.material = appearance.material;
            for (int i = 0; i < NTEXTURES; i++)
            {
                this.textures[i] = new TextureSlot(appearance.textures[i].Texture);
            }

            m_id = s_id_counter++;

            m_ac = null;
            m_bc = null;
            m_cc = null;
        }

        /// <summary>
        /// Sets the layer of this appearance. The layer affects the order in which objects are drawn
        /// during rendering. Whenever two objects overlap and have the same layer, the order
        /// of rendering is undefined.
        /// </summary>
        public void setLayer(int layer)
        {
            this.layer = layer;
        }

        /// <summary>
        /// Returns the layer of this appearance. </summary>
        /// <returns> the layer of this appearance. </returns>
        public int getLayer()
        {
            return this.layer;
        }

        /// <summary>
        /// Sets the fog attribs of this appearance. </summary>
        /// <param name="fog"> the fog attribs, or null to use the default values.
        ///        @since 1.1 </param>
        public void setFog(Fog fog)
        {
            this.fog = fog;
        }

        /// <summary>
        /// Returns the current fog attribs.
        /// </summary>
        /// <returns>
        ///  the current fog attribs, or null for default values.
        ///  @since 1.1
        /// </returns>
        public Fog getFog()
        {
            return this.fog;
        }

        /// <summary>
        /// Sets the polygon mode parameters of this appearance. </summary>
        /// <param name="polygonMode"> the polygon mode attribs, or null to use the default values.
        ///        @since 1.1 </param>
        public void setPolygonMode(PolygonMode polygonMode)
        {
            this.polygonMode = polygonMode;
        }

        /// <summary>
        /// Returns the polygon mode parameters.
        /// </summary>
        /// <returns>
        ///  the polygon mode attribs, or null for default values.
        ///  @since 1.1
        /// </returns>
        public PolygonMode getPolygonMode()
        {
            return this.polygonMode;
        }

        /// <summary>
        /// Sets the compositing mode parameters of this appearance. </summary>
        /// <param name="compositingMode"> the compositing mode attribs, or null to use the default values.
        ///        @since 1.1 </param>
        public void setCompositingMode(CompositingMode compositingMode)
        {
            this.compositingMode = compositingMode;
        }

        /// <summary>
        /// Returns the compositing mode parameters.
        /// </summary>
        /// <returns>
        ///  the compositing mode attribs, or null the default values.
        ///  @since 1.1
        /// </returns>
        public CompositingMode getCompositingMode()
        {
            return this.compositingMode;
        }

        /// <summary>
        /// Sets the texture of the specified index. Values 0 and 1 of index refer to the two texture
        /// units. A null texture value removes any texture associated with that index.
        /// </summary>
        /// <param name="index"> the texture unit to be associated with the specified texture.
        /// </param>
        /// <param name="texture"> the texture to set, or null to remove any texture associated with the specified
        /// texture index.
        ///        @since 1.1 </param>
        public void setTexture(int index, Texture2D texture)
        {
            // The index must be 0 or 1. The slot object is kept and only its texture changes, so
            // ReadContent callbacks that are still pending target the same slot.
            this.textures[index].Texture = texture;
        }

        /// <summary>
        /// Returns the Texture2D object associated with the specified texture index.
        /// </summary>
        /// <param name="index"> the texture unit to be queried.
        /// </param>
        /// <returns> the the Texture2D object associated with the specified texture index.
        ///  @since 1.1 </returns>
        public Texture2D getTexture(int index)
        {
            return this.textures[index].Texture;
        }

        /// <summary>
        /// Sets the material. </summary>
        /// <param name="material"> the material attribs, or null to use the default values.
        ///        @since 1.1 </param>
        public void setMaterial(Material material)
        {
            this.material = material;
        }

        /// <summary>
        /// Returns the current material attribs. </summary>
        /// <returns> the current material attribs, or null for default values.
        ///  @since 1.1 </returns>
        public Material getMaterial()
        {
            return this.material;
        }

        /// <summary>
        /// Starts from the base result and folds in, through MinUpdateTime, the fog, the material
        /// and both textures, passing each reference even when it is null.
        /// </summary>
        internal override int GetLocalUpdateTime(int id, int ix)
        {
            int o = base.GetLocalUpdateTime(id, ix);

            o = Object3D.MinUpdateTime(this.fog, id, ix, o);
            o = Object3D.MinUpdateTime(this.material, id, ix, o);
            for (int i = 0; i < NTEXTURES; i++)
            {
                o = Object3D.MinUpdateTime(this.textures[i].Texture, id, ix, o);
            }

            return o;
        }

        internal override void ApplyTrackValues(int baseUserID, float[] references)
        {
        }

        internal override Object3D CreateCopy()
        {
            return new Appearance(this);
        }

        /// <summary>
        /// Makes sure the effects exist on the engine's graphics device, then advances the tracks
        /// of every non-null component and texture.
        /// </summary>
        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();

            this.EnsureEffects(Engine.GetGraphicsDevice());

            if (this.compositingMode != null)
            {
                this.compositingMode.AdvanceTracks();
            }
            if (this.fog != null)
            {
                this.fog.AdvanceTracks();
            }
            if (this.polygonMode != null)
            {
                this.polygonMode.AdvanceTracks();
            }
            if (this.material != null)
            {
                this.material.AdvanceTracks();
            }
            for (int i = 0; i < NTEXTURES; i++)
            {
                Texture2D t = this.getTexture(i);
                if (t != null)
                {
                    t.AdvanceTracks();
                }
            }
        }

        /// <summary>
        /// Writes, for example, "Layer:0 CompositingMode:... Fog:... PolygonMode:... Material:...
        /// Texture0:... Texture1:... " followed by the base fields.
        /// </summary>
        internal override void AppendFields(StringBuilder sb)
        {
            sb.Append("Layer:");
            sb.Append(this.layer);

            sb.Append(" CompositingMode:");
            Object3D.AppendObjectHeader(sb, this.compositingMode);

            sb.Append(" Fog:");
            Object3D.AppendObjectHeader(sb, this.fog);

            sb.Append(" PolygonMode:");
            Object3D.AppendObjectHeader(sb, this.polygonMode);

            sb.Append(" Material:");
            Object3D.AppendObjectHeader(sb, this.material);

            for (int i = 0; i < NTEXTURES; i++)
            {
                sb.Append(" Texture");
                sb.Append(i);
                sb.Append(':');
                Object3D.AppendObjectHeader(sb, this.textures[i].Texture);
            }

            sb.Append(' ');
            base.AppendFields(sb);
        }

        /// <summary>
        /// Visits compositing, fog, polygon mode, material, texture 0, texture 1 and then the base
        /// references, in that order. The first visit that returns false stops the walk, and the
        /// method returns false.
        /// </summary>
        internal override bool VisitReferences(Object3D.IObject3DVisitor c)
        {
            if (c.Visit(this.compositingMode) && c.Visit(this.fog) && c.Visit(this.polygonMode) && c.Visit(this.material))
            {
                for (int i = 0; i < NTEXTURES; i++)
                {
                    if (!c.Visit(this.textures[i].Texture))
                    {
                        return false;
                    }
                }
                return base.VisitReferences(c);
            }
            return false;
        }

        /// <summary>
        /// Sets up the blend state of the device from the compositing mode, reusing cached
        /// states where possible.
        /// </summary>
        internal void ApplyBlendState(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice, bool isFullyTransparent)
        {
            // A null compositing mode falls back to CompositingMode.Default, so every appearance
            // yields a key.
            CompositingMode cm = this.compositingMode != null ? this.compositingMode : CompositingMode.Default;
            CompositingMode.BlendFlags newBlendState = cm.GetBlendFlags(isFullyTransparent);
            // If the key is the same as last time, the device is taken to still hold the matching
            // BlendState and nothing is done.
            if (newBlendState != m_lastBlenState)
            {
                // Look up in the cache:
                BlendEntry[] items = s_blendCache.GetStorage();
                int n = s_blendCache.Count;
                for (int i = 0; i < n; ++i)
                {
                    if (items[i].Mode == newBlendState)
                    {
                        m_lastBlenState = newBlendState;
                        m_lastBlendSettings = items[i].State;
                        graphicsDevice.BlendState = items[i].State;
                        return;
                    }
                }

                // A key not seen before gets a new state object, which is bound and then cached.
                // XNA state objects cannot be changed once bound, so each key keeps its own.
                // Example: keys A, B, A build two objects, and the third call reuses the first.
                BlendState bs = new BlendState();
                cm.ApplyBlendState(bs, isFullyTransparent);
                m_lastBlenState = newBlendState;
                m_lastBlendSettings = bs;
                graphicsDevice.BlendState = bs;

                BlendEntry entry = new BlendEntry();
                entry.Mode = newBlendState;
                entry.State = bs;
                s_blendCache.Add(entry);
            }
        }

        /// <summary>
        /// Follows the same scheme as ApplyBlendState, using the depth flags. isMeshOpaque goes
        /// into both the key and the built state, so the same mode used opaque and non-opaque may
        /// produce two entries.
        /// </summary>
        internal void ApplyDepthState(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice, bool isMeshOpaque)
        {
            CompositingMode cm = this.compositingMode != null ? this.compositingMode : CompositingMode.Default;
            CompositingMode.DepthFlags newDepthState = cm.GetDepthFlags(isMeshOpaque);
            if (newDepthState != m_lastDepthState)
            {
                // Look up in the cache:
                DepthStencilEntry[] items = s_depthCache.GetStorage();
                int n = s_depthCache.Count;
                for (int i = 0; i < n; ++i)
                {
                    if (items[i].Mode == newDepthState)
                    {
                        m_lastDepthState = newDepthState;
                        m_lastDepthStencilSettings = items[i].State;
                        graphicsDevice.DepthStencilState = items[i].State;
                        return;
                    }
                }

                DepthStencilState ds = new DepthStencilState();
                cm.ApplyDepthState(ds, isMeshOpaque);
                m_lastDepthState = newDepthState;
                m_lastDepthStencilSettings = ds;
                graphicsDevice.DepthStencilState = ds;

                DepthStencilEntry entry = new DepthStencilEntry();
                entry.Mode = newDepthState;
                entry.State = ds;
                s_depthCache.Add(entry);
            }
        }

        /// <summary>
        /// The key combines the polygon mode, the wireframe switch and the compositing mode's depth
        /// offset factor and units, because the RasterizerState built for a new key takes settings
        /// from both pMode.ApplyTo and cMode.ApplyDepthOffset.
        /// </summary>
        internal void ApplyRasterizerState(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice, bool isWireFrameMode)
        {
            CompositingMode cMode = this.compositingMode != null ? this.compositingMode : CompositingMode.Default;
            PolygonMode pMode = this.polygonMode != null ? this.polygonMode : PolygonMode.Default;

            PolygonMode.FlagBits culling = pMode.ComputeFlags(isWireFrameMode, cMode.getDepthOffsetFactor(), cMode.getDepthOffsetUnits());
            if (culling != m_lastCull)
            {
                // Look up in the cache:
                RasterizerEntry[] items = s_cullCache.GetStorage();
                int n = s_cullCache.Count;
                for (int i = 0; i < n; ++i)
                {
                    if (items[i].Mode == culling)
                    {
                        m_lastCull = culling;
                        m_lastRasterizerSettings = items[i].State;
                        graphicsDevice.RasterizerState = items[i].State;
                        return;
                    }
                }

                RasterizerState rs = new RasterizerState();
                pMode.ApplyTo(rs, isWireFrameMode);
                cMode.ApplyDepthOffset(rs);
                m_lastCull = culling;
                m_lastRasterizerSettings = rs;
                graphicsDevice.RasterizerState = rs;

                RasterizerEntry entry = new RasterizerEntry();
                entry.Mode = culling;
                entry.State = rs;
                s_cullCache.Add(entry);
            }
        }

        /// <summary>
        /// unit must be 0 or 1 to match the per-unit arrays. An empty slot uses
        /// Texture2D.Placeholder, so the unit still gets a sampler.
        /// </summary>
        internal void ApplySamplerState(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice, int unit)
        {
            Texture2D texture = this.textures[unit].Texture;
            if (texture == null)
            {
                texture = Texture2D.Placeholder;
            }
            // The flags returned by UpdateComposite serve as the sampler key. Since both units
            // share one cache, a state built for unit 0 can later be bound to unit 1.
            Texture2D.TextureFlags newSampler = texture.UpdateComposite();
            // The comparison is per unit, so a change on one unit does not disturb what is
            // remembered for the other.
            if (newSampler != m_lastSampler[unit])
            {
                SamplerEntry[] items = s_samplerCache.GetStorage();
                int n = s_samplerCache.Count;
                for (int i = 0; i < n; ++i)
                {
                    if (items[i].Key == newSampler)
                    {
                        m_lastSampler[unit] = newSampler;
                        m_lastSamplerSettings[unit] = items[i].State;
                        graphicsDevice.SamplerStates[unit] = items[i].State;
                        return;
                    }
                }

                SamplerState ss = new SamplerState();
                texture.ApplySamplerState(ss);
                m_lastSampler[unit] = newSampler;
                m_lastSamplerSettings[unit] = ss;
                graphicsDevice.SamplerStates[unit] = ss;

                SamplerEntry entry = new SamplerEntry();
                entry.Key = newSampler;
                entry.State = ss;
                s_samplerCache.Add(entry);
            }
        }

        /// <summary>
        /// Clears the static record of what was applied. The current appearance becomes the private
        /// default one, fog, material and textures become the Empty and Blank objects, and the last
        /// keys return to the static constructor's start values, so any other key is looked up
        /// again. The caches and their state objects are kept.
        /// </summary>
        internal static void ResetCache()
        {
            m_sCurrentEffect = null;
            m_sCurrent = m_sDefaultAppearance;
            m_sFog = Fog.EmptyFog;
            m_sMaterial = Material.EmptyMaterial;
            for (int i = 0; i < NTEXTURES; i++)
            {
                m_sTextures[i] = Texture2D.BlankTexture;
                m_lastSampler[i] = Texture2D.TextureFlags.AllBits;
            }
            m_lastBlenState = CompositingMode.BlendFlags.AllBits;
            m_lastDepthState = CompositingMode.DepthFlags.All;
            m_lastCull = PolygonMode.FlagBits.None;
        }

        /// <summary>
        /// Creates any effect that is missing or was disposed. Each creation calls ResetCache,
        /// because the static record may claim parameters were applied that a fresh effect lacks;
        /// clearing the record makes SelectEffect apply everything again.
        /// </summary>
        internal void EnsureEffects(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice)
        {
            if (m_ac == null || m_ac.IsDisposed)
            {
                m_ac = new Microsoft.Xna.Framework.Graphics.AlphaTestEffect(graphicsDevice);
                // GreaterEqual keeps pixels whose alpha is at least ReferenceAlpha.
                m_ac.AlphaFunction = Microsoft.Xna.Framework.Graphics.CompareFunction.GreaterEqual;

                ResetCache();
            }
            if (m_bc == null || m_bc.IsDisposed)
            {
                m_bc = new Microsoft.Xna.Framework.Graphics.BasicEffect(graphicsDevice);

                ResetCache();
            }
            if (m_cc == null || m_cc.IsDisposed)
            {
                m_cc = new Microsoft.Xna.Framework.Graphics.DualTextureEffect(graphicsDevice);

                ResetCache();
            }

            m_xnaInitialized = true;
        }

        /// <summary>
        /// Decides the needsAlphaFromColorWorkaround argument passed to the material. It is true
        /// for FUNC_MODULATE with any image format but ALPHA, or for FUNC_DECAL with an RGB image,
        /// and false for every other blend function; for example, a MODULATE texture with an RGB
        /// image gives true.
        /// </summary>
        internal static bool UsesAlphaBlending(Texture2D tex)
        {
            bool res = false;
            // The placeholder of an empty unit has no image, and so no alpha.
            if (tex == Texture2D.Placeholder) return false;
            int blend = tex.getBlending();
            if (blend == Texture2D.FUNC_MODULATE)
            {
                res = tex.getImage().getFormat() != Image2D.ALPHA;
            }
            else if (blend == Texture2D.FUNC_DECAL)
            {
                res = tex.getImage().getFormat() == Image2D.RGB;
            }
            return res;
        }

        /// <summary>
        /// Decides the needsColorFromLuminanceWorkaround argument. It is true only for
        /// FUNC_MODULATE textures whose image reports alpha, and the placeholder gives false before
        /// any image is read.
        /// </summary>
        internal static bool HasAlphaChannel(Texture2D tex)
        {
            bool res = false;
            if (tex == Texture2D.Placeholder) return false;
            if (tex.getBlending() == Texture2D.FUNC_MODULATE)
            {
                res = !tex.getImage().HasNoAlpha();
            }
            return res;
        }

        /// <summary>
        /// Returns the effect to draw with and makes sure its parameters reflect this appearance. A
        /// non-zero alpha threshold with texture coordinates on unit 0 selects the alpha-test
        /// effect; otherwise an empty unit 1 selects the basic effect and a filled unit 1 the
        /// dual-texture effect. Inside a branch, each part is reapplied only when the effect
        /// changes or the static record differs.
        /// </summary>
        internal Microsoft.Xna.Framework.Graphics.Effect SelectEffect(Microsoft.Xna.Framework.Graphics.GraphicsDevice graphicsDevice, VertexBuffer vertexBuffer)
        {
            if (!m_xnaInitialized)
            {
                EnsureEffects(graphicsDevice);
            }

            // The same appearance twice in a row returns the effect chosen last time at once.
            if (this != m_sCurrent)
            {
                // Caching of effects only works to some degree - it does not completely capture that effects depend on the vertex format

                CompositingMode compositing = this.compositingMode != null ? this.compositingMode : CompositingMode.Default;
                // Null components and empty texture units become their default or placeholder
                // objects, so the comparisons and Apply calls below never see null.
                Fog fog = this.fog != null ? this.fog : Fog.DefaultFog;
                Material material = this.material != null ? this.material : Material.DefaultMaterial;
                Texture2D tex0 = textures[0].Texture != null ? textures[0].Texture : Texture2D.Placeholder;
                Texture2D tex1 = textures[1].Texture != null ? textures[1].Texture : Texture2D.Placeholder;
                VertexArray texcoords = vertexBuffer.getTexCoords(0);
                float alphaThreshold = compositing.getAlphaThreshold();
                if (alphaThreshold != 0 && texcoords != null)
                {
                    // *** Alpha test part ***

                    if (m_sCurrentEffect != m_ac || m_sFog != fog)
                    {
                        fog.ApplyFog(m_ac);
                        m_sFog = fog;
                    }
                    // The threshold is scaled by 255 and truncated toward zero, so a threshold of
                    // 0.5 gives 127.
                    int referenceAlpha = (int)(alphaThreshold * 255);
                    if (m_sCurrentEffect != m_ac || m_ac.ReferenceAlpha != referenceAlpha)
                    {
                        bool needsAlphaFromColorWorkaround = UsesAlphaBlending(tex0);
                        bool nedsColorFromLuminanceWorkaround = HasAlphaChannel(tex0);
                        m_ac.ReferenceAlpha = referenceAlpha;
                        material.ApplyAlphaTest(graphicsDevice, m_ac, vertexBuffer.getNormals() != null, needsAlphaFromColorWorkaround, nedsColorFromLuminanceWorkaround);
                        tex0.ApplyAlphaTest(graphicsDevice, m_ac, 0);
                        m_sMaterial = material;
                        m_sTextures[0] = tex0;
                        // The alpha-test path uses only unit 0, and unit 1 is recorded as
                        // BlankTexture, which a later dual-texture pass compares tex1 against.
                        m_sTextures[1] = Texture2D.BlankTexture;

                        m_sCurrentEffect = m_ac;
                    }
                }
                else
                {
                    // Placeholder here means unit 1 is empty, so the single-texture effect is
                    // used.
                    if (tex1 == Texture2D.Placeholder)
                    {
                        // *** Basic part ***
                        if (m_sCurrentEffect != m_bc || m_sFog != fog)
                        {
                            fog.ApplyFog(m_bc);
                            m_sFog = fog;
                        }
                        if (m_sCurrentEffect != m_bc || m_sMaterial != material)
                        {
                            bool needsAlphaFromColorWorkaround = UsesAlphaBlending(tex0);
                            bool needsColorFromLuminanceWorkaround = HasAlphaChannel(tex0);
                            material.ApplyBasic(graphicsDevice, m_bc, vertexBuffer.getNormals() != null, needsAlphaFromColorWorkaround, needsColorFromLuminanceWorkaround);
                            m_sMaterial = material;
                        }
                        if (m_sCurrentEffect != m_bc || m_sTextures[0] != tex0)
                        {
                            // Passes whether the vertex buffer has coordinates for unit 0.
                            tex0.ApplyBasic(graphicsDevice, m_bc, 0, vertexBuffer.getTexCoords(0) != null);
                            m_sTextures[0] = tex0;
                        }

                        m_sTextures[1] = Texture2D.BlankTexture;

                        m_sCurrentEffect = m_bc;
                    }
                    else
                    {
                        // *** DualTexture part ***
                        if (m_sCurrentEffect != m_cc || m_sFog != fog)
                        {
                            fog.ApplyFog(m_cc);
                            m_sFog = fog;
                        }
                        if (m_sCurrentEffect != m_cc || m_sMaterial != material)
                        {
                            bool needsAlphaFromColorWorkaround = UsesAlphaBlending(tex0) || UsesAlphaBlending(tex1);
                            bool needsColorFromLuminanceWorkaround = HasAlphaChannel(tex0) || HasAlphaChannel(tex1);
                            material.ApplyDualTexture(graphicsDevice, m_cc, vertexBuffer.getNormals() != null, needsAlphaFromColorWorkaround, needsColorFromLuminanceWorkaround);
                            m_sMaterial = material;
                        }
                        if (m_sCurrentEffect != m_cc || m_sTextures[0] != tex0)
                        {
                            // The last argument is true only when unit 0 has texture coordinates
                            // and unit 1 uses a blend function other than FUNC_MODULATE.
                            tex0.ApplyDualTexture(graphicsDevice, m_cc, 0, texcoords != null && tex1.getBlending() != Texture2D.FUNC_MODULATE);
                            m_sTextures[0] = tex0;
                        }
                        if (m_sCurrentEffect != m_cc || m_sTextures[1] != tex1)
                        {
                            tex1.ApplyDualTexture(graphicsDevice, m_cc, 1, vertexBuffer.getTexCoords(1) != null);
                            m_sTextures[1] = tex1;
                        }

                        m_sCurrentEffect = m_cc;
                    }
                }
                // Recorded last, so the next call with this appearance takes the early return.
                m_sCurrent = this;
            }
            return m_sCurrentEffect;
        }

        internal int GetInstanceId()
        {
            return m_id;
        }

        /// <summary>
        /// Runs before the first Appearance is created. The id counter starts at 0, the default
        /// appearance takes id 0, each cache is created before any Apply call, and the last keys
        /// start at the same values ResetCache uses.
        /// </summary>
        static Appearance()
        {
            s_id_counter = 0;
            m_sDefaultAppearance = new Appearance();
            m_sTextures = new Texture2D[NTEXTURES];
            m_lastBlenState = CompositingMode.BlendFlags.AllBits;
            m_lastBlendSettings = null;
            s_blendCache = new ResizableList<BlendEntry>();
            s_blendCache.Resize(8);
            m_lastDepthState = CompositingMode.DepthFlags.All;
            m_lastDepthStencilSettings = null;
            s_depthCache = new ResizableList<DepthStencilEntry>();
            s_depthCache.Resize(8);
            m_lastCull = PolygonMode.FlagBits.None;
            m_lastRasterizerSettings = null;
            s_cullCache = new ResizableList<RasterizerEntry>();
            s_cullCache.Resize(8);
            m_lastSampler = new Texture2D.TextureFlags[NTEXTURES];
            m_lastSamplerSettings = new SamplerState[NTEXTURES];
            s_samplerCache = new ResizableList<SamplerEntry>();
            s_samplerCache.Resize(8);
            for (int i = 0; i < NTEXTURES; ++i)
            {
                m_lastSampler[i] = Texture2D.TextureFlags.AllBits;
                m_lastSamplerSettings[i] = null;
            }
        }
    }
}
