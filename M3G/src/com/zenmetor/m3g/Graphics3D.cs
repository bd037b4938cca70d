/*
 * Keeps the rendering state for one bound output and forwards draw calls to an M3gRenderer. That
 * state is a target (the device back buffer or a mutable Image2D), the viewport and depth range, a
 * clip rectangle derived from the target, and a camera with a list of lights and their transforms.
 * bindTarget must come before clear or the node and vertex render calls, and releaseTarget before
 * the next bind. Setters record values and raise dirty flags; ApplyViewport and
 * UpdateCameraAndLights push the changed parts to the device and renderer just before each draw.
 * One lazily created instance wraps the engine's GraphicsDevice.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Support;

namespace com.zenmetor.m3g
{
    public class Graphics3D
    {
        #region Constants

        /// <summary>
        /// Hint bits for bindTarget. Any other bit makes bindTarget throw, and getHints rebuilds
        /// the same mask from the stored booleans.
        /// </summary>
        public const int ANTIALIAS = 2;
        public const int DITHER = 4;
        public const int TRUE_COLOR = 8;
        public const int OVERWRITE = 16;

        #endregion

        #region Fields

        private GraphicsDevice device;
        private M3gRenderer renderer;
        private object target;
        private bool trueColorTarget;
        /// <summary>
        /// Depth range in [0,1]. ApplyViewport copies it into the device viewport's MinDepth and
        /// MaxDepth when depthRangeChanged is set.
        /// </summary>
        private float depthNear;
        private float depthFar;
        private bool depthRangeChanged;
        private bool depthBufferEnabled;
        private bool antialias;
        private bool dither;
        private bool trueColor;
        private bool overwrite;
        private Camera camera;
        private Transform2 cameraTransform;
        /// <summary>
        /// Parallel lists: lightTransforms at index i is the transform for the light at index i.
        /// addLight, setLight, resetLights and SetupWorld change both together to keep them in
        /// step.
        /// </summary>
        private ResizableList<Light> lights;
        private ResizableList<Transform2> lightTransforms;
        /// <summary>
        /// Raised by every camera or light-list change; while it is set, UpdateCameraAndLights
        /// resends both the camera and the lights.
        /// </summary>
        private bool lightsChanged;
        private ClipRect viewport;
        private bool viewportChanged;
        private bool partialScissor;
        /// <summary>
        /// Reciprocals of the viewport width and height, refreshed by setViewport.
        /// </summary>
        private float inverseViewportWidth;
        private float inverseViewportHeight;
        /// <summary>
        /// targetRect is the whole bound surface, clipRect is the requested clip, clippedTargetRect
        /// is targetRect narrowed by the clip, and activeScissor is that area narrowed further by
        /// the viewport.
        /// </summary>
        private ClipRect targetRect;
        private ClipRect clipRect;
        private ClipRect clippedTargetRect;
        private ClipRect activeScissor;
        /// <summary>
        /// Marks activeScissor as stale; GetActiveScissor and IsScissorEmpty recompute it on
        /// demand.
        /// </summary>
        private bool scissorChanged;
        private bool scissorEmpty;

        private static Graphics3D instance;
        private static Dictionary<string, object> properties = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Dirty flags start true, so the first draw pushes the viewport, depth range, scissor,
        /// camera and lights. The viewport itself is only set once a target is bound.
        /// </summary>
        private Graphics3D(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
            renderer = new M3gRenderer(this);
            target = null;
            trueColorTarget = false;
            depthNear = 0f;
            depthFar = 1f;
            depthRangeChanged = true;
            depthBufferEnabled = true;
            antialias = false;
            dither = false;
            trueColor = false;
            overwrite = false;
            camera = null;
            cameraTransform = Transform2.Identity;
            lights = new ResizableList<Light>();
            lightTransforms = new ResizableList<Transform2>();
            lightsChanged = true;
            viewportChanged = true;
            partialScissor = false;
            scissorChanged = true;
            scissorEmpty = false;
        }

        #endregion

        /// <summary>
        /// Created on the first call around the engine's device and reused afterwards.
        /// </summary>
        public static Graphics3D getInstance()
        {
            if (instance == null)
            {
                instance = new Graphics3D(com.zenmetor.m3g.impl.engine.Engine.GetGraphicsDevice());
            }
            return instance;
        }

        public void bindTarget(object target)
        {
            bindTarget(target, true, 0);
        }

        /// <summary>
        /// Hints are split into booleans first; for example, hints 6 sets only antialias and
        /// dither. A GraphicsDevice target draws to its back buffer, and its clip starts from the
        /// device's current scissor rectangle. An Image2D target must be mutable, RGB or RGBA, and
        /// at most 1024 on each side; its clip covers the whole image. In both cases
        /// ApplyClipToViewport then derives the viewport from the clip.
        /// </summary>
        public void bindTarget(object target, bool depthBuffer, int hints)
        {
            if (this.target != null)
            {
                throw new InvalidOperationException();
            }
            if (target == null)
            {
                throw new NullReferenceException();
            }
            if ((hints & ~(ANTIALIAS | DITHER | TRUE_COLOR | OVERWRITE)) != 0)
            {
                throw new ArgumentException();
            }

            this.depthBufferEnabled = depthBuffer;
            this.antialias = !(((hints & 2) == 0));
            this.dither = !(((hints & 4) == 0));
            this.trueColor = !(((hints & 8) == 0));
            this.overwrite = !(((hints & OVERWRITE) == 0));
            if (target is GraphicsDevice)
            {
                this.target = target;
                GraphicsDevice targetDevice = (GraphicsDevice)target;
                // Clears any render target so drawing goes to the back buffer, whose size is read
                // next.
                targetDevice.SetRenderTarget(null);
                PresentationParameters pp = targetDevice.PresentationParameters;
                this.targetRect = new ClipRect(0, 0, pp.BackBufferWidth, pp.BackBufferHeight);
                this.trueColorTarget = false;
                Rectangle sr = targetDevice.ScissorRectangle;
                SetClip(sr.X, sr.Y, sr.Width, sr.Height);
                ApplyClipToViewport();
                return;
            }

            if (target is Image2D)
            {
                Image2D image2d = (Image2D)target;
                int format = image2d.getFormat();
                if (!image2d.isMutable() || format != Image2D.RGB && format != Image2D.Rgba)
                {
                    throw new ArgumentException();
                }
                int width = image2d.getWidth();
                int height = image2d.getHeight();
                if (width > 1024 || height > 1024)
                {
                    throw new ArgumentException();
                }
                GraphicsDevice graphicsDevice = GetDevice();
                // The image's texture is cast to RenderTarget2D, so it must be a render target or
                // the cast throws InvalidCastException.
                graphicsDevice.SetRenderTarget((RenderTarget2D)image2d.GetTexture(graphicsDevice));
                this.target = target;
                this.targetRect = new ClipRect(0, 0, width, height);
                // Only an RGBA image counts as a true-colour target, as reported by
                // IsTrueColorTarget.
                this.trueColorTarget = format == Image2D.Rgba;
                SetClip(0, 0, width, height);
                ApplyClipToViewport();
                return;
            }

            throw new ArgumentException();
        }

        /// <summary>
        /// Only an Image2D target needs the device's render targets cleared. Clearing target lets
        /// bindTarget accept a new one; with nothing bound this just leaves target null.
        /// </summary>
        public void releaseTarget()
        {
            if (target is Image2D)
            {
                GetDevice().SetRenderTargets((RenderTargetBinding[])null);
            }
            target = null;
        }

        public object getTarget()
        {
            return target;
        }

        public int getHints()
        {
            int flags = 0;

            if (this.antialias)
            {
                flags |= 2;
            }

            if (this.dither)
            {
                flags |= 4;
            }

            if (this.trueColor)
            {
                flags |= 8;
            }

            if (this.overwrite)
            {
                flags |= 16;
            }

            return flags;
        }

        public bool isDepthBufferEnabled()
        {
            return this.depthBufferEnabled;
        }

        /// <summary>
        /// Only the upper bound of 1024 is checked. The scissor is recomputed at once from the new
        /// viewport, while the device itself is updated later by ApplyViewport.
        /// </summary>
        public void setViewport(int x, int y, int width, int height)
        {
            if (width > 1024 || height > 1024)
            {
                throw new ArgumentException();
            }
            this.viewport = new ClipRect(x, y, width, height);
            this.inverseViewportWidth = 1f / (float)width;
            this.inverseViewportHeight = 1f / (float)height;
            UpdateScissor();
            this.viewportChanged = true;
        }

        public int getViewportX()
        {
            return this.viewport.GetLeft();
        }

        public int getViewportY()
        {
            return this.viewport.GetTop();
        }

        public int getViewportWidth()
        {
            return this.viewport.GetWidth();
        }

        public int getViewportHeight()
        {
            return this.viewport.GetHeight();
        }

        /// <summary>
        /// Both values must lie in [0,1]; the device sees them at the next ApplyViewport.
        /// </summary>
        public void setDepthRange(float near, float far)
        {
            if (near < 0f || near > 1f)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (far < 0f || far > 1f)
            {
                throw new ArgumentOutOfRangeException();
            }
            this.depthNear = near;
            this.depthFar = far;
            this.depthRangeChanged = true;
        }

        public float getDepthRangeNear()
        {
            return this.depthNear;
        }

        public float getDepthRangeFar()
        {
            return this.depthFar;
        }

        /// <summary>
        /// Needs a bound target. The viewport and depth range are flushed to the device before the
        /// background is drawn.
        /// </summary>
        public void clear(Background background)
        {
            if (target == null)
            {
                throw new InvalidOperationException();
            }
            this.ApplyViewport();
            this.renderer.DrawBackground(background);
        }

        /// <summary>
        /// Takes the camera and lights from the world through SetupWorld, replacing any set with
        /// setCamera or addLight, then flushes the viewport and renders.
        /// </summary>
        public void render(World world)
        {
            this.SetupWorld(world);
            this.ApplyViewport();
            this.renderer.RenderWorld(world);
        }

        /// <summary>
        /// The world's UpdateComposite returns its lights. Each light is stored with its transform
        /// relative to the world, at the same index in both lists, and the world's active camera
        /// gets its transform relative to the world in the same way.
        /// </summary>
        private void SetupWorld(World world)
        {
            ResizableList<Light> worldLights = world.UpdateComposite();
            resetLights();
            int count = worldLights.Count;
            if (count > 0)
            {
                this.lights.SetCount(0);
                this.lights.Resize(count);
                this.lightTransforms.SetCount(0);
                this.lightTransforms.Resize(count);
                for (int i = 0; i < count; i++)
                {
                    Transform2 lightTransform;
                    Node.GetTransformBetween((Node)worldLights.Get(i), (Node)world, out lightTransform);
                    this.lights.Add(worldLights.Get(i));
                    this.lightTransforms.Add(lightTransform);
                }
            }
            this.camera = world.getActiveCamera();
            Node.GetTransformBetween((Node)this.camera, (Node)world, out this.cameraTransform);
        }

        /// <summary>
        /// The camera is resent when MarkBoundsDirty returns true or lightsChanged is set;
        /// MarkBoundsDirty is the left operand, so it runs on every call. The loop calls
        /// UpdateComposite on non-null lights until one returns true and then stops, so later
        /// lights are not updated in that pass. The lights are resent after such a change or when
        /// lightsChanged is set.
        /// </summary>
        private void UpdateCameraAndLights()
        {
            if (this.camera != null)
            {
                if (this.camera.MarkBoundsDirty() || this.lightsChanged)
                {
                    this.renderer.SetCamera(this.camera, ref this.cameraTransform);
                }
            }

            int num = this.lights.Count;
            bool changed = false;
            for (int i = 0; i < num; i++)
            {
                Light light = this.lights.Get(i);
                if (light != null && light.UpdateComposite())
                {
                    changed = true;
                    break;
                }
            }

            if (changed || this.lightsChanged)
            {
                this.renderer.SetLights(this.lights, this.lightTransforms);
            }
        }

        /// <summary>
        /// Needs a bound target. Uses whatever camera and lights are currently stored, whether they
        /// came from setCamera, addLight and setLight or from the last render(World).
        /// </summary>
        public void render(Node node, Transform transform)
        {
            if (target == null)
            {
                throw new InvalidOperationException();
            }
            this.UpdateCameraAndLights();
            this.ApplyViewport();
            this.renderer.RenderNode(node, transform);
        }

        public void render(VertexBuffer vertices, IndexBuffer triangles, Appearance appearance, Transform transform, int scope)
        {
            if (target == null)
            {
                throw new InvalidOperationException();
            }
            this.UpdateCameraAndLights();
            this.ApplyViewport();
            this.renderer.RenderVertices(vertices, triangles, appearance, transform, scope);
        }

        /// <summary>
        /// A scope of -1 is passed when none is given.
        /// </summary>
        public void render(VertexBuffer vertices, IndexBuffer triangles, Appearance appearance, Transform transform)
        {
            render(vertices, triangles, appearance, transform, -1);
        }

        /// <summary>
        /// A transform that fails IsAffine throws ArithmeticException, and a null transform means
        /// identity. lightsChanged is raised so the next draw resends the camera and the lights.
        /// </summary>
        public void setCamera(Camera camera, Transform transform)
        {
            this.camera = camera;
            if (transform != null)
            {
                if (!transform.IsAffine())
                {
                    throw new ArithmeticException("uninvertible");
                }
                this.cameraTransform = transform.Matrix;
            }
            else
            {
                this.cameraTransform = Transform2.Identity;
            }
            this.lightsChanged = true;
        }

        /// <summary>
        /// Writes the stored camera transform into transform when one is given. Returns null if no
        /// camera has been set.
        /// </summary>
        public Camera getCamera(Transform transform)
        {
            if (transform != null)
            {
                transform.Matrix = this.cameraTransform;
            }
            return this.camera;
        }

        /// <summary>
        /// Returns the index the light is stored at, which is the count before adding, so the first
        /// light after resetLights gets 0. A null transform stores identity.
        /// </summary>
        public int addLight(Light light, Transform transform)
        {
            int num = this.lightTransforms.Count;
            this.lights.Add(light);
            Transform2 lightTransform;
            if (transform != null)
            {
                lightTransform = transform.Matrix;
            }
            else
            {
                lightTransform = Transform2.Identity;
            }

            this.lightTransforms.Add(lightTransform);
            this.lightsChanged = true;
            return num;
        }

        /// <summary>
        /// Replaces the light and its transform at the same index, keeping the two lists in step; a
        /// null transform stores identity.
        /// </summary>
        public void setLight(int index, Light light, Transform transform)
        {
            this.lights[index] = light;
            if (transform != null)
            {
                this.lightTransforms[index] = transform.Matrix;
            }
            else
            {
                this.lightTransforms[index] = Transform2.Identity;
            }

            this.lightsChanged = true;
        }

        /// <summary>
        /// Empties both lists. lightsChanged makes the next draw resend an empty light set.
        /// </summary>
        public void resetLights()
        {
            this.lights.SetCount(0);
            this.lightTransforms.SetCount(0);
            this.lightsChanged = true;
        }

        public int getLightCount()
        {
            return this.lights.Count;
        }

        public Light getLight(int index, Transform transform)
        {
            if (transform != null)
            {
                transform.Matrix = this.lightTransforms.Get(index);
            }
            return this.lights.Get(index);
        }

        /// <summary>
        /// Built once, on the first call. The 1024 limits here match the checks in setViewport,
        /// bindTarget and ApplyClipToViewport.
        /// </summary>
        public static Dictionary<string, object> getProperties()
        {
            if (properties == null)
            {
                lock (typeof(Graphics3D))
                {
                    properties = new Dictionary<string, object>();
                    properties.Add("supportAntialiasing", false);
                    properties.Add("supportTrueColor", false);
                    properties.Add("supportDithering", false);
                    properties.Add("supportMipmapping", true);
                    properties.Add("supportPerspectiveCorrection", false);
                    properties.Add("supportLocalCameraLighting", false);
                    properties.Add("maxLights", 3);
                    properties.Add("maxViewportDimension", 1024);
                    properties.Add("maxTextureDimension", 1024);
                    properties.Add("maxSpriteCropDimension", 1024);
                    properties.Add("numTextureUnits", 2);
                    properties.Add("maxTransformsPerVertex", 2);
                    properties.Add("maxViewportWidth", 1024);
                    properties.Add("maxViewportHeight", 1024);
                }
            }

            return properties;
        }

        /// <summary>
        /// Stores the clip, narrows a copy of targetRect by it into clippedTargetRect, and marks
        /// the scissor stale. setViewport, which bindTarget calls next through ApplyClipToViewport,
        /// recomputes the scissor.
        /// </summary>
        private void SetClip(int x, int y, int width, int height)
        {
            this.clipRect = new ClipRect(x, y, width, height);
            this.scissorChanged = true;
            this.clippedTargetRect = this.targetRect;
            this.clippedTargetRect.IntersectInPlace(ref this.clipRect);
        }

        internal GraphicsDevice GetDevice()
        {
            return this.device;
        }

        internal ClipRect GetTargetRect()
        {
            return this.targetRect;
        }

        internal ClipRect GetViewport()
        {
            return this.viewport;
        }

        /// <summary>
        /// Recomputes the scissor first if it is stale.
        /// </summary>
        internal ClipRect GetActiveScissor()
        {
            if (this.scissorChanged)
            {
                this.UpdateScissor();
            }

            return this.activeScissor;
        }

        internal bool IsScissorEmpty()
        {
            if (this.scissorChanged)
            {
                this.UpdateScissor();
            }

            return this.scissorEmpty;
        }

        internal bool IsTrueColorTarget()
        {
            return this.trueColorTarget;
        }

        /// <summary>
        /// activeScissor starts as clippedTargetRect and is narrowed by the viewport. When
        /// IntersectInPlace returns false the scissor counts as empty, and partialScissor is only
        /// refreshed for a non-empty result, recording whether the scissor differs from the
        /// viewport.
        /// </summary>
        private void UpdateScissor()
        {
            this.scissorChanged = false;
            this.activeScissor = this.clippedTargetRect;
            this.scissorEmpty = !this.activeScissor.IntersectInPlace(ref this.viewport);
            if (!this.scissorEmpty)
            {
                this.partialScissor = this.activeScissor != this.viewport;
            }
        }

        /// <summary>
        /// Clamps the clip size to 1..1024 so setViewport never throws here. For example, a
        /// 1280-wide back buffer gives a 1024-wide viewport, and a zero-height clip gives height 1.
        /// The position comes from the clip unchanged.
        /// </summary>
        private void ApplyClipToViewport()
        {
            int width = this.clipRect.GetWidth();
            int height = this.clipRect.GetHeight();
            if (width > 1024)
            {
                width = 1024;
            }
            else if (width < 1)
            {
                width = 1;
            }

            if (height > 1024)
            {
                height = 1024;
            }
            else if (height < 1)
            {
                height = 1;
            }
            this.setViewport(this.clipRect.GetLeft(), this.clipRect.GetTop(), width, height);
        }

        /// <summary>
        /// Does nothing unless the viewport or depth range changed. The XNA Viewport is a struct,
        /// so a copy is edited and assigned back to the device at the end. When only the depth
        /// range changed, the bounds stay as they were.
        /// </summary>
        private void ApplyViewport()
        {
            if (this.viewportChanged || this.depthRangeChanged)
            {
                Viewport deviceViewport = this.device.Viewport;
                if (this.viewportChanged)
                {
                    M3gRenderer.RenderFlags flags;
                    // A scissor covering the whole target needs no scissor rectangle and no flags.
                    // Otherwise the device scissor is set, and the flags are Lighting alone when
                    // the viewport equals clippedTargetRect, or Lighting plus Shading when it does
                    // not.
                    if (this.targetRect == this.activeScissor)
                    {
                        flags = M3gRenderer.RenderFlags.None;
                    }
                    else
                    {
                        this.device.ScissorRectangle = this.activeScissor.Bounds;
                        if (this.viewport == this.clippedTargetRect)
                        {
                            flags = M3gRenderer.RenderFlags.Lighting;
                        }
                        else
                        {
                            flags = M3gRenderer.RenderFlags.Lighting | M3gRenderer.RenderFlags.Shading;
                        }
                    }
                    this.renderer.SetOptions(flags);
                    deviceViewport.Bounds = this.viewport.Bounds;
                    this.viewportChanged = false;
                }

                if (this.depthRangeChanged)
                {
                    deviceViewport.MinDepth = this.depthNear;
                    deviceViewport.MaxDepth = this.depthFar;
                    this.depthRangeChanged = false;
                }
                this.device.Viewport = deviceViewport;
            }
        }
    }
}
