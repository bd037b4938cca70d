/*
 * Draws scene-graph content through the XNA graphics API in four ways: a background, a whole World
 * seen from its active camera, a single node subtree, or one vertex and index buffer with an
 * appearance. For scene drawing, SetCamera and SetLights fill shared view, projection and light
 * fields. CollectNodes then walks the node tree into a pooled array of RenderEntry records, linked
 * into a list sorted by layer, opacity, distance and appearance. DrawEntries follows that list,
 * culls each mesh by a bounding sphere against the view-projection, and hands the draw to
 * DrawSubmesh or DrawSprite. Backgrounds and sprites are drawn as textured quads through two
 * effects owned by the renderer and released by Dispose. RenderWorld runs the steps in the order
 * camera, lights, collect, draw, because each later step reads fields the earlier ones set.
 */
using System;

using com.zenmetor.m3g;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Support
{
    sealed class M3gRenderer : IDisposable
    {
        /// <summary>
        /// Supplies the device, viewport, scissor and depth-buffer setting that every drawing path
        /// reads.
        /// </summary>
        private Graphics3D graphics;
        /// <summary>
        /// Running product of node alpha factors during collection. During drawing it is reloaded
        /// from each entry and passed to vertex binding and to the sprite effects' Alpha. Example:
        /// a group with alpha 0.5 around a node with alpha 0.5 gives 0.25 for that node's entries.
        /// </summary>
        private float alphaFactor;
        /// <summary>
        /// Inverse of the camera's world transform, set in SetCamera. It is used as the View matrix
        /// and as the base of each sprite's model-view transform.
        /// </summary>
        private Transform2 viewTransform;
        /// <summary>
        /// View combined with projection. Only IsInFrustum reads it, to bound spheres in clip
        /// space.
        /// </summary>
        private Transform2 viewProjection;
        /// <summary>
        /// Camera projection. SetCamera refreshes it only when rendering is not skipped, so it can
        /// still hold an earlier camera's values.
        /// </summary>
        private Transform2 projection;
        /// <summary>
        /// Set by SetCamera. While it is true, RenderNode, RenderVertices and CollectNodes produce
        /// nothing.
        /// </summary>
        private bool skipRendering;
        /// <summary>
        /// Scope bits of the current camera. A mesh or sprite is collected only when its scope
        /// shares at least one bit with these.
        /// </summary>
        private int cameraScope;
        /// <summary>
        /// Value from camera.UpdateComposite(). Project and GetProjectedSize branch on 48, 49 and
        /// other values.
        /// </summary>
        private int projectionType;
        /// <summary>
        /// Camera origin in world space. Blended entries are ordered by their squared distance from
        /// this point.
        /// </summary>
        private Vector cameraPosition;
        /// <summary>
        /// True when SetLights kept any light whose mode is not 128. It is passed to
        /// GetActiveVertexBuffer to choose a mesh's buffer.
        /// </summary>
        private bool hasNonAmbientLights;
        /// <summary>
        /// Buffer about to be drawn. RenderVertices or DrawEntries sets it before DrawSubmesh binds
        /// it and checks it for normals.
        /// </summary>
        private com.zenmetor.m3g.VertexBuffer vertexBuffer;

        /// <summary>
        /// False until EnsureEffects runs, and false again after Dispose. The background and sprite
        /// paths check it and recreate the effects on demand.
        /// </summary>
        private bool effectsReady;
        /// <summary>
        /// Textured effect used for background tiles and for sprites whose alpha threshold is zero.
        /// </summary>
        private BasicEffect basicEffect;
        private AlphaTestEffect alphaTestEffect;
        /// <summary>
        /// Four reusable vertices forming one triangle-strip quad. Every DrawQuad call overwrites
        /// them.
        /// </summary>
        private VertexPositionTexture[] quadVertices;
        /// <summary>
        /// Count of used entries including the sentinel at index 0, so a fresh collection starts at
        /// 1.
        /// </summary>
        private int entryCount;
        /// <summary>
        /// Index of the most recently inserted entry. Insertion can start its search here when keys
        /// arrive in order.
        /// </summary>
        private int lastEntryIndex;
        /// <summary>
        /// First entry inserted for the current run of one node with one sort key. Entries of that
        /// run are ordered starting from here.
        /// </summary>
        private int groupStartIndex;
        /// <summary>
        /// Flags set by SetOptions. DrawSubmesh passes the Shading bit to ApplyRasterizerState.
        /// </summary>
        private RenderFlags options;

        ~M3gRenderer()
        {
            // Passes false, so the finalizer touches no managed effect objects; those are disposed
            // only through Dispose.
            this.ReleaseEffects(false);
        }

        public void Dispose()
        {
            // Disposes both effects and clears effectsReady. Drawing afterwards still works on the
            // background and sprite paths, which recreate the effects when that flag is false.
            this.ReleaseEffects(true);
            // Both effects are released at this point, so the finalizer call is suppressed.
            GC.SuppressFinalize(this);
        }

        protected void ReleaseEffects(bool disposing)
        {
            // The effects are managed objects, so they are handled only on the Dispose path. The
            // fields are nulled so that a later EnsureEffects sees them as missing.
            if (disposing)
            {
                if (basicEffect != null)
                {
                    basicEffect.Dispose();
                    basicEffect = null;
                }

                if (alphaTestEffect != null)
                {
                    alphaTestEffect.Dispose();
                    alphaTestEffect = null;
                }

                effectsReady = false;
            }
        }

        /// <summary>
        /// Lights kept by the last SetLights call. Each is stored with a transform whose vector
        /// field ApplyLights uses as the light direction.
        /// </summary>
        private ResizableList<LightTransform> lights = new ResizableList<LightTransform>();
        /// <summary>
        /// Pool of sort records reused across frames. Index 0 is the head sentinel of the sorted
        /// linked list, and a NextIndex of 0 ends the list. The array doubles when full and never
        /// shrinks.
        /// </summary>
        private RenderEntry[] entries = new RenderEntry[1024];

        public M3gRenderer(Graphics3D graphics)
        {
            this.graphics = graphics;
            // Every slot gets an object up front, so AddRenderEntry can overwrite fields in place.
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = new RenderEntry();
            }

            basicEffect = null;
            alphaTestEffect = null;
            quadVertices = new VertexPositionTexture[4];
            // Creates both effects on the device immediately. Later, only the background and
            // sprite paths recreate them, and only after Dispose has released them.
            EnsureEffects(this.graphics.GetDevice());
        }

        private void EnsureEffects(GraphicsDevice device)
        {
            // An effect is rebuilt when it is missing or already disposed; otherwise the existing
            // one is kept together with its settings.
            if (basicEffect == null || basicEffect.IsDisposed)
            {
                basicEffect = new BasicEffect(device);
                basicEffect.TextureEnabled = true;
            }

            if (alphaTestEffect == null || alphaTestEffect.IsDisposed)
            {
                alphaTestEffect = new AlphaTestEffect(device);
                // With GreaterEqual, a pixel passes when its alpha is at or above ReferenceAlpha,
                // which DrawSprite derives from the compositing threshold.
                alphaTestEffect.AlphaFunction = CompareFunction.GreaterEqual;
            }

            effectsReady = true;
        }

        /// <summary>
        /// Clears the target. When the background has an image and color clearing is on, it also
        /// draws that image, cropped and tiled, over the viewport clipped to the scissor. With a
        /// null background, color and depth are both cleared, color to transparent black.
        /// </summary>
        public void DrawBackground(com.zenmetor.m3g.Background background)
        {
            if (background != null)
            {
                com.zenmetor.m3g.Image2D image = background.getImage();
                if (image != null)
                {
                    // The image format must be 100 for a true-color target and 99 otherwise, and
                    // an EmptyImage2D is exempt. This check runs before the empty-scissor return,
                    // so a mismatched image throws even when nothing would be drawn.
                    int expectedFormat = graphics.IsTrueColorTarget() ? 100 : 99;

                    if (!(image is EmptyImage2D) && image.getFormat() != expectedFormat)
                    {
                        throw new ArgumentException();
                    }
                }
            }

            // Nothing can be written through an empty scissor, so neither clearing nor drawing
            // happens.
            if (graphics.IsScissorEmpty())
            {
                return;
            }

            // Defaults for a null background: clear both depth and color, with the color set to
            // all zero channels.
            bool clearDepth = true;
            bool clearColor = true;
            Microsoft.Xna.Framework.Color color = new Microsoft.Xna.Framework.Color();
            color.R = 0;
            color.G = 0;
            color.B = 0;
            color.A = 0;
            if (background != null)
            {
                clearDepth = background.isDepthClearEnabled();
                clearColor = background.isColorClearEnabled();
                if (clearColor)
                {
                    background.CopyColorTo(out color);
                    com.zenmetor.m3g.Image2D backgroundImage = background.getImage();
                    if (backgroundImage != null)
                    {
                        int modeX = background.getImageModeX();
                        int modeY = background.getImageModeY();
                        ClipRect viewport = graphics.GetViewport();
                        int left = viewport.GetLeft();
                        int top = viewport.GetTop();
                        int width = viewport.GetWidth();
                        int height = viewport.GetHeight();
                        Microsoft.Xna.Framework.Vector2 cropOrigin = background.GetCropOrigin();
                        Microsoft.Xna.Framework.Vector2 cropSize = background.GetCropSize();
                        float cropX = cropOrigin.X;
                        float cropY = cropOrigin.Y;
                        float cropWidth = cropSize.X;
                        float cropHeight = cropSize.Y;
                        int imageWidth = backgroundImage.getWidth();
                        int imageHeight = backgroundImage.getHeight();
                        // When the X image mode is 32, the horizontal crop span is clipped to the
                        // image and the screen span is shrunk in proportion (see ClipTileSpan).
                        // With another mode the crop may run past the image and is tiled.
                        if (modeX == 32)
                        {
                            ClipTileSpan(ref left, ref width, ref cropX, ref cropWidth, imageWidth);
                        }

                        // Same clipping for the vertical axis when the Y image mode is 32.
                        if (modeY == 32)
                        {
                            ClipTileSpan(ref top, ref height, ref cropY, ref cropHeight, imageHeight);
                        }

                        // Crop origins are clamped to plus or minus 32767. This bounds the tile
                        // indices derived from them below.
                        if (cropX > 32767f)
                        {
                            cropX = 32767f;
                        }

                        if (cropX < -32767f)
                        {
                            cropX = -32767f;
                        }

                        if (cropY > 32767f)
                        {
                            cropY = 32767f;
                        }

                        if (cropY < -32767f)
                        {
                            cropY = -32767f;
                        }

                        // When the scissor differs from the viewport, each side of the destination
                        // rectangle is pulled in to the scissor, and the crop rectangle is cut by
                        // the same fraction. The mapping from image to screen therefore does not
                        // change.
                        ClipRect scissor = graphics.GetActiveScissor();
                        if (viewport != scissor)
                        {
                            // Example: left 0, width 200, cropWidth 100 and scissor left 50 give
                            // skipX = 100 * 50 / 200 = 25. So cropX grows by 25, cropWidth becomes
                            // 75, width 150 and left 50.
                            if (left < scissor.GetLeft())
                            {
                                float skipX = (cropWidth * (scissor.GetLeft() - left)) / width;
                                cropX += skipX;
                                cropWidth -= skipX;
                                width -= scissor.GetLeft() - left;
                                left = scissor.GetLeft();
                            }

                            if (top < scissor.GetTop())
                            {
                                float skipY = (cropHeight * (scissor.GetTop() - top)) / height;
                                cropY += skipY;
                                cropHeight -= skipY;
                                height -= scissor.GetTop() - top;
                                top = scissor.GetTop();
                            }

                            // The overflow past the scissor's right edge is removed; an exact fit
                            // gives an overflow of 0 and changes nothing.
                            if ((left + width) >= (scissor.GetLeft() + scissor.GetWidth()))
                            {
                                int overflowX = (left + width) - (scissor.GetLeft() + scissor.GetWidth());
                                cropWidth -= (overflowX * cropWidth) / width;
                                width -= overflowX;
                            }

                            if ((top + height) >= (scissor.GetTop() + scissor.GetHeight()))
                            {
                                int overflowY = (top + height) - (scissor.GetTop() + scissor.GetHeight());
                                cropHeight -= (overflowY * cropHeight) / height;
                                height -= overflowY;
                            }
                        }

                        // Color is cleared only when the clipped image rectangle differs from the
                        // scissor, since otherwise the quads below cover it. Depth follows the
                        // background's flag.
                        this.Clear(scissor != new ClipRect(left, top, width, height), clearDepth, ref color);
                        // A span clipped away entirely, with width or height of 0 or less, leaves
                        // only the clear.
                        if (width > 0 && height > 0)
                        {
                            GraphicsDevice device = graphics.GetDevice();
                            if (!effectsReady)
                            {
                                this.EnsureEffects(device);
                            }

                            // Device state is set directly here, so the appearance cache is reset
                            // first. Blending is opaque, there is no depth test or depth write,
                            // and sampling is linear and clamped.
                            this.ResetAppearance();
                            device.BlendState = BlendState.Opaque;

                            device.DepthStencilState = DepthStencilState.None;

                            device.RasterizerState = RasterizerState.CullCounterClockwise;

                            device.SamplerStates[0] = SamplerState.LinearClamp;
                            basicEffect.Texture = backgroundImage.GetTexture(device);

                            basicEffect.World = Matrix.Identity;

                            basicEffect.Alpha = 1f;
                            basicEffect.FogEnabled = false;

                            // Converts the destination rectangle from pixels to clip space
                            // relative to the viewport, shifted by half a pixel, with Y flipped so
                            // screen-down becomes clip-down. Example: viewport 0,0,100x100 and
                            // left 0 give (0 - 0.5) / 100 = -0.005, then (-0.005 - 0.5) * 2 =
                            // -1.01.
                            float clipLeft = (float)(left - viewport.GetLeft() - 0.5f) / viewport.GetWidth();
                            float clipTop = (float)(top - viewport.GetTop() - 0.5f) / viewport.GetHeight();
                            float clipRight = (float)(left + width - viewport.GetLeft() - 0.5f) / viewport.GetWidth();
                            float clipBottom = (float)(top + height - viewport.GetTop() - 0.5f) / viewport.GetHeight();
                            clipLeft = (clipLeft - 0.5f) * 2f;
                            clipTop = -(clipTop - 0.5f) * 2f;
                            clipRight = (clipRight - 0.5f) * 2f;
                            clipBottom = -(clipBottom - 0.5f) * 2f;
                            // Integer division truncates toward zero, so a negative crop start is
                            // stepped down one tile. The loops then begin at a tile boundary at or
                            // below the crop start.
                            int tileX = (int)cropX / imageWidth;
                            if (cropX < 0f)
                            {
                                --tileX;
                            }

                            int tileY = (int)cropY / imageHeight;
                            if (cropY < 0f)
                            {
                                --tileY;
                            }

                            // The outer loop walks rows of image tiles and the inner loop walks
                            // columns. Each cell covers the part of one tile that lies inside the
                            // crop rectangle and maps linearly onto the destination. Example:
                            // cropX 50, cropWidth 250 and imageWidth 100 give source columns
                            // 50..100 of tile 0, then 0..100 of tiles 1 and 2. These fill 1/5, 2/5
                            // and 2/5 of the width.
                            float rowTop = clipTop;
                            float rowStart = cropY;
                            float rowOrigin = rowStart;
                            float rowEnd = tileY * imageHeight;
                            float rowLimit = cropY + cropHeight;
                            float tileTop = rowEnd;
                            while (rowStart < rowLimit)
                            {
                                rowEnd += imageHeight;
                                if (rowEnd > rowLimit)
                                {
                                    rowEnd = rowLimit;
                                }

                                // The row's bottom edge is computed from the row origin and the
                                // crop height consumed so far, not added to the previous row's
                                // edge.
                                float rowBottom = clipTop + (((rowEnd - rowOrigin) * (clipBottom - clipTop)) / cropHeight);
                                float cellLeft = clipLeft;
                                float cellStart = cropX;
                                float cellOrigin = cellStart;
                                float cellEnd = tileX * imageWidth;
                                float cellLimit = cropX + cropWidth;
                                float tileLeft = cellEnd;
                                while (cellStart < cellLimit)
                                {
                                    cellEnd += imageWidth;
                                    if (cellEnd > cellLimit)
                                    {
                                        cellEnd = cellLimit;
                                    }

                                    float cellRight = clipLeft + (((cellEnd - cellOrigin) * (clipRight - clipLeft)) / cropWidth);
                                    // Source offset and size are measured from the current tile's
                                    // origin, so DrawQuad receives coordinates within one copy of
                                    // the texture.
                                    Microsoft.Xna.Framework.Vector2 sourceOffset = new Microsoft.Xna.Framework.Vector2(cellStart - tileLeft, rowStart - tileTop);
                                    Microsoft.Xna.Framework.Vector2 sourceSize = new Microsoft.Xna.Framework.Vector2(cellEnd - tileLeft, rowEnd - tileTop) - sourceOffset;
                                    Microsoft.Xna.Framework.Vector2 topLeft = new Microsoft.Xna.Framework.Vector2(cellLeft, rowTop);
                                    Microsoft.Xna.Framework.Vector2 bottomRight = new Microsoft.Xna.Framework.Vector2(cellRight, rowBottom);
                                    this.DrawQuad(device, basicEffect, imageWidth, imageHeight, ref sourceOffset, ref sourceSize, ref topLeft, ref bottomRight);
                                    cellLeft = cellRight;
                                    cellStart = cellEnd;
                                    tileLeft += imageWidth;
                                }

                                rowTop = rowBottom;
                                rowStart = rowEnd;
                                tileTop += imageHeight;
                            }
                        }

                        // The image path has done its own clear, so it skips the fallback Clear
                        // below.
                        return;
                    }
                }
            }

            this.Clear(clearColor, clearDepth, ref color);
        }

        /// <summary>
        /// Restricts a span to the image on one axis and trims the matching screen span by the same
        /// fraction. A span lying wholly outside the image, or of zero length, is emptied: the crop
        /// start moves to imageSize and the screen length becomes 0. Example: length 200,
        /// imageStart -50, imageLength 200, imageSize 100. First 50 screen pixels are skipped, then
        /// the overflow of 50 past 100 trims 50 more, leaving start + 50, length 100 and crop
        /// 0..100.
        /// </summary>
        private static void ClipTileSpan(ref int start, ref int length, ref float imageStart, ref float imageLength, int imageSize)
        {
            if (imageStart + imageLength < 0f || imageStart >= imageSize || imageLength == 0f)
            {
                imageStart = imageSize;
                start += length;
                length = 0;
                return;
            }

            if (imageStart < 0f)
            {
                int skipped = (int)(length * -imageStart / imageLength);
                imageLength += imageStart;
                imageStart = 0f;
                length -= skipped;
                start += skipped;
            }

            if (imageStart + imageLength > imageSize)
            {
                float overflow = imageStart + imageLength - imageSize;
                length -= (int)(length * overflow / imageLength);
                imageLength -= overflow;
            }
        }

        /// <summary>
        /// Clears the selected buffers with the given color, depth 1 and stencil 0. With neither
        /// flag set, nothing is cleared.
        /// </summary>
        private void Clear(bool clearColor, bool clearDepth, ref Microsoft.Xna.Framework.Color color)
        {
            if (clearColor || clearDepth)
            {
                ClearOptions flags = 0;
                if (clearColor)
                {
                    flags |= ClearOptions.Target;
                }

                if (clearDepth)
                {
                    flags |= ClearOptions.DepthBuffer;
                }

                if (graphics.GetActiveScissor() != graphics.GetTargetRect())
                {
                    graphics.GetDevice().Clear(flags, color, 1f, 0);
                    return;
                }

                graphics.GetDevice().Clear(flags, color, 1f, 0);
            }
        }

        /// <summary>
        /// Draws a whole world. The active camera must exist and lie under this world, or
        /// InvalidOperationException is thrown. Background, camera, lights, collection and drawing
        /// then run in that order, since collection reads camera scope and position and drawing
        /// reads the lights.
        /// </summary>
        public void RenderWorld(com.zenmetor.m3g.World world)
        {
            this.ResetAppearance();
            com.zenmetor.m3g.Camera camera = world.getActiveCamera();
            if (camera == null || !camera.HasAncestor(world))
            {
                throw new System.InvalidOperationException();
            }

            // This early return also skips the background, so the target keeps its previous
            // contents.
            if (camera.UpdateComposite() != 48 && camera.IsModified() == camera.ClearModified())
            {
                return;
            }

            if (graphics.IsScissorEmpty())
            {
                return;
            }

            this.DrawBackground(world.getBackground());
            ((com.zenmetor.m3g.Node)camera).ClearModified();
            this.SetCamera(camera, ref camera.worldTransform);
            // No transform list is passed, so each light uses its own worldTransform.
            this.SetLights(world.UpdateComposite(), null);
            // Collection depends on the cameraScope and cameraPosition that SetCamera has just
            // stored.
            this.CollectNodes(world);
            this.DrawEntries();
        }

        /// <summary>
        /// Draws one node subtree with the camera and lights left by earlier SetCamera and
        /// SetLights calls. A null transform gives the node an identity world transform.
        /// </summary>
        public void RenderNode(com.zenmetor.m3g.Node node, com.zenmetor.m3g.Transform transform)
        {
            this.ResetAppearance();
            if (skipRendering)
            {
                return;
            }

            if (graphics.IsScissorEmpty())
            {
                return;
            }

            // Traversal alpha starts at 1 for the root of this call.
            alphaFactor = 1f;
            if (transform != null)
            {
                node.SetWorldTransform(ref transform.Matrix);
            }
            else
            {
                node.SetIdentityWorld();
            }

            this.CollectNodes(node);
            this.DrawEntries();
            node.MarkBoundsDirty();
        }

        /// <summary>
        /// Draws one vertex buffer and index buffer with an appearance, outside any scene graph. It
        /// returns quietly for a null vertex buffer or appearance. It throws
        /// InvalidOperationException when positions are missing or an index reaches past the vertex
        /// count.
        /// </summary>
        public void RenderVertices(com.zenmetor.m3g.VertexBuffer vertices, com.zenmetor.m3g.IndexBuffer triangles, com.zenmetor.m3g.Appearance appearance, com.zenmetor.m3g.Transform transform, int scope)
        {
            this.ResetAppearance();
            if (skipRendering)
            {
                return;
            }

            if (graphics.IsScissorEmpty())
            {
                return;
            }

            if (vertices == null || appearance == null)
            {
                return;
            }

            // DrawSubmesh binds the buffer held in this field, so the field is set before the
            // checks.
            vertexBuffer = vertices;
            com.zenmetor.m3g.VertexArray positions = vertexBuffer.GetPositionArray();
            if (positions == null)
            {
                throw new System.InvalidOperationException();
            }

            // Example: with 10 vertices, a maximum index of 10 throws and 9 is accepted.
            if (triangles.GetMaxIndex() >= vertexBuffer.getVertexCount())
            {
                throw new System.InvalidOperationException();
            }

            alphaFactor = 1f;
            bool visible;
            float scale = vertexBuffer.GetPositionScale();
            Vector bias;
            vertexBuffer.GetPositionBias(out bias);
            // With a transform whose flag value 2 is clear, culling is skipped. Otherwise a sphere
            // is tested: its center is the position bias and its radius is the largest position
            // magnitude times the scale. When a transform is given, the center is moved by it and
            // the radius is scaled by its infinity norm.
            if (transform != null && (transform.Matrix.GetFlags() & 2) == 0)
            {
                visible = true;
            }
            else
            {
                Vector center = bias;
                float radius = positions.ComputeMaxMagnitude() * scale;
                if (transform != null)
                {
                    center = transform.Matrix * center;
                    radius *= transform.Matrix.GetInfinityNorm();
                }

                visible = this.IsInFrustum(radius, ref center);
            }

            if (visible)
            {
                // The model transform uses the same scale and bias as the sphere, followed by the
                // caller's transform when one is given.
                Transform2 model = Transform2.Identity;
                model.ScaleUniform(scale);
                model.TranslateBy(ref bias);
                if (transform != null)
                {
                    model.Multiply(ref transform.Matrix);
                }

                GraphicsDevice device = graphics.GetDevice();
                // This path always passes true for the blended flag.
                this.DrawSubmesh(device, triangles, appearance, ref model, scope, true);
                // Unbinds the buffers so later drawing starts with nothing bound.
                device.SetVertexBuffer(null);
                device.Indices = null;
            }
        }

        /// <summary>
        /// Stores view, projection and camera data for later culling, sorting and drawing. A null
        /// camera leaves all previous state unchanged.
        /// </summary>
        public void SetCamera(Camera camera, ref Transform2 transform)
        {
            if (camera != null)
            {
                viewTransform = transform;
                // The translation is read before inversion, so cameraPosition is the camera's
                // position in world space.
                viewTransform.GetTranslation(out cameraPosition);
                // A singular camera transform throws ArithmeticException after viewTransform and
                // cameraPosition have already changed.
                if (!viewTransform.Invert())
                {
                    throw new ArithmeticException("uninvertible");
                }

                cameraScope = camera.getScope();
                projectionType = camera.UpdateComposite();
                skipRendering = false;
                // Only projection types 49 and 50 can turn rendering off, when ClearModified()
                // equals IsModified(). For every other type, rendering stays on.
                if (projectionType == 49 || projectionType == 50)
                {
                    skipRendering = camera.ClearModified() == camera.IsModified();
                }

                if (!skipRendering)
                {
                    camera.GetProjectionMatrix(out this.projection);
                }

                // viewProjection is rebuilt even when the projection was not refreshed, so in that
                // case it pairs the new view with the previous projection.
                viewProjection = viewTransform;
                viewProjection.Multiply(ref this.projection);
            }
        }

        /// <summary>
        /// Rebuilds the light list from lightList. When transforms is given, it must be indexed
        /// like lightList, because entry i of its storage is used for light i.
        /// </summary>
        public void SetLights(ResizableList<com.zenmetor.m3g.Light> lightList, ResizableList<Transform2> transforms)
        {
            hasNonAmbientLights = false;
            int count = lightList.Count;
            lights.SetCount(0);
            lights.Resize(count);
            for (int i = 0; i < count; i++)
            {
                com.zenmetor.m3g.Light light = lightList.Get(i);
                if (light != null && light.isRenderingEnabled())
                {
                    // Lights of any mode other than 128 are dropped when their intensity is within
                    // 1.5e-05 of zero or their color is 0. Mode 128 lights are kept regardless of
                    // either.
                    if (light.getMode() != 128)
                    {
                        if (System.Math.Abs(light.getIntensity()) < 1.5e-05f || light.getColor() == 0)
                        {
                            continue;
                        }

                        hasNonAmbientLights = true;
                    }

                    if (transforms != null)
                    {
                        this.AddLight(light, ref transforms.GetStorage()[i]);
                    }
                    else
                    {
                        ((com.zenmetor.m3g.Node)light).ClearModified();
                        this.AddLight(light, ref light.worldTransform);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a new collection. Entry 0 is reset as the sentinel head and the counters point at
        /// it, so the list is empty even when skipRendering stops the traversal.
        /// </summary>
        private void CollectNodes(com.zenmetor.m3g.Node root)
        {
            alphaFactor = 1f;
            entryCount = 1;
            entries[0].Reset();
            lastEntryIndex = 0;
            groupStartIndex = 0;
            if (!skipRendering)
            {
                CollectNode(root);
            }
        }

        /// <summary>
        /// Depth-first walk that adds one entry per submesh of each in-scope mesh and one per
        /// in-scope sprite. It multiplies alphaFactor down the tree and restores it on the way out.
        /// A node with rendering disabled is skipped along with its whole subtree. Example: a group
        /// with alpha 0.5 around a mesh with alpha 0.8 records entries with alpha 0.4.
        /// </summary>
        private void CollectNode(com.zenmetor.m3g.Node node)
        {
            if (node.isRenderingEnabled())
            {
                float savedAlpha = alphaFactor;
                float nodeAlpha = node.getAlphaFactor();
                if (nodeAlpha != 1.0f)
                {
                    alphaFactor *= nodeAlpha;
                }

                // A skinned mesh's skeleton subtree is collected before the checks below handle
                // the node itself.
                if (node is com.zenmetor.m3g.SkinnedMesh)
                {
                    com.zenmetor.m3g.SkinnedMesh skinnedMesh = (com.zenmetor.m3g.SkinnedMesh)node;
                    skinnedMesh.ClearModified();
                    CollectNode(skinnedMesh.getSkeleton());
                }

                if (node is com.zenmetor.m3g.Mesh)
                {
                    if ((node.getScope() & this.cameraScope) != 0)
                    {
                        com.zenmetor.m3g.Mesh mesh = (com.zenmetor.m3g.Mesh)node;
                        // Shared by all submeshes of this mesh, so AddRenderEntry computes the
                        // camera distance once and reuses it.
                        int depthKey = 0;
                        for (int submeshCount = mesh.getSubmeshCount(), submesh = 0; submesh < submeshCount; ++submesh)
                        {
                            com.zenmetor.m3g.Appearance appearance = mesh.getAppearance(submesh);
                            if (appearance != null)
                            {
                                int layer = appearance.getLayer();
                                // A submesh counts as blended unless its blending is 68, or its
                                // blending is 64 and nothing adds alpha. Sources of alpha are:
                                // traversal alpha below 1, a material color (2048) whose top byte
                                // is not 0xFF, a four-component color array, a default color whose
                                // top byte is not 0xFF, or an image with alpha on either texture
                                // unit. Any other blending value stays blended.
                                bool blended = true;
                                com.zenmetor.m3g.CompositingMode compositing = appearance.getCompositingMode();
                                if (compositing == null)
                                {
                                    compositing = com.zenmetor.m3g.CompositingMode.Default;
                                }

                                int blending = compositing.getBlending();
                                if (blending == 68)
                                {
                                    blended = false;
                                }
                                else if (blending == 64)
                                {
                                    bool opaque = true;
                                    com.zenmetor.m3g.Material material = appearance.getMaterial();
                                    if (this.alphaFactor < 1f)
                                    {
                                        opaque = false;
                                    }
                                    else if (material != null && (material.getColor(2048) & 4278190080L) != 4278190080L)
                                    {
                                        opaque = false;
                                    }
                                    else
                                    {
                                        com.zenmetor.m3g.VertexBuffer meshVertices = mesh.getVertexBuffer();
                                        com.zenmetor.m3g.VertexArray colors = meshVertices.getColors();
                                        if (colors != null)
                                        {
                                            // A four-component color array counts as alpha
                                            // whatever its values are.
                                            if (colors.ReadComponentCount() == 4)
                                            {
                                                opaque = false;
                                            }
                                        }
                                        else if ((meshVertices.getDefaultColor() & 4278190080L) != 4278190080L)
                                        {
                                            opaque = false;
                                        }
                                    }

                                    if (opaque)
                                    {
                                        for (int unit = 0; unit < 2; ++unit)
                                        {
                                            com.zenmetor.m3g.Texture2D texture = appearance.getTexture(unit);
                                            if (texture != null)
                                            {
                                                com.zenmetor.m3g.Image2D textureImage = texture.getImage();
                                                if (textureImage != null && !textureImage.HasNoAlpha())
                                                {
                                                    opaque = false;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (opaque)
                                    {
                                        blended = false;
                                    }
                                }

                                // Opaque entries carry the appearance instance id as Order, so
                                // entries with one appearance sort next to each other under the
                                // same key. Blended entries use 0, which DrawEntries reads as
                                // blended.
                                int order = 0;
                                if (!blended)
                                {
                                    order = appearance.GetInstanceId();
                                }

                                this.AddRenderEntry(mesh, submesh, blended, layer, ref depthKey, order);
                            }
                        }
                    }
                }
                else if (node is com.zenmetor.m3g.Sprite3D)
                {
                    if ((node.getScope() & this.cameraScope) != 0)
                    {
                        com.zenmetor.m3g.Sprite3D sprite = (com.zenmetor.m3g.Sprite3D)node;
                        com.zenmetor.m3g.Appearance spriteAppearance = sprite.getAppearance();
                        com.zenmetor.m3g.Image2D spriteImage = sprite.getImage();
                        if (spriteAppearance != null && spriteImage != null)
                        {
                            int spriteLayer = spriteAppearance.getLayer();
                            int spriteDepthKey = 0;
                            // Sprites use a shorter rule: only blending 68 makes them opaque.
                            bool spriteBlended = true;
                            com.zenmetor.m3g.CompositingMode spriteCompositing = spriteAppearance.getCompositingMode();
                            if (spriteCompositing == null)
                            {
                                spriteCompositing = com.zenmetor.m3g.CompositingMode.Default;
                            }

                            if (spriteCompositing.getBlending() == 68)
                            {
                                spriteBlended = false;
                            }

                            int spriteOrder = 0;
                            if (!spriteBlended)
                            {
                                // Opaque sprites are ordered by the appearance's hash code instead
                                // of an instance id.
                                spriteOrder = spriteAppearance.GetHashCode();
                            }

                            this.AddRenderEntry(sprite, 0, spriteBlended, spriteLayer, ref spriteDepthKey, spriteOrder);
                        }
                    }
                }
                else if (node is Group)
                {
                    // Children are visited in sibling order. Under equal key and Order, a later
                    // entry is inserted after earlier ones.
                    for (com.zenmetor.m3g.Node child = node.FirstChild(); child != null; child = child.NextSibling())
                    {
                        CollectNode(child);
                    }
                }

                // Restores the parent's alpha so that siblings are not affected by this node's
                // factor.
                alphaFactor = savedAlpha;
            }
        }

        /// <summary>
        /// Inserts one entry into the linked list, which stays sorted by SortKey and then Order,
        /// both ascending. The key holds the layer from bit 25 up, a blended flag in bit 24 and,
        /// for blended entries only, a 24-bit inverted distance in bits 0 to 23. Within a layer,
        /// opaque entries therefore come first and blended entries follow from far to near.
        /// </summary>
        private void AddRenderEntry(com.zenmetor.m3g.Node node, int submesh, bool blended, int layer, ref int depthKey, int order)
        {
            int depth = 0;
            if (blended)
            {
                // While depthKey is still 0, the distance is computed and stored so later
                // submeshes of the mesh reuse it.
                if (depthKey == 0)
                {
                    node.ClearModified();
                    Vector offset;
                    node.worldTransform.GetTranslation(out offset);
                    offset.Subtract(ref cameraPosition);
                    // For a non-negative float, the bit pattern grows with the value, so the top
                    // 24 bits of the squared distance sort like the distance. Example: 1.0 has
                    // bits 1065353216; shifted right by 8 that is 4161536, and depth becomes
                    // 16777215 - 4161536 = 12615679.
                    FloatMath.FloatBits bits = new FloatMath.FloatBits();
                    bits.Value = offset.LengthSquared();
                    int key = bits.Bits >> 8;
                    if (key > 16777215)
                    {
                        key = 16777215;
                    }

                    depthKey = key;
                }

                depth = 16777215 - depthKey;
            }

            int index = this.entryCount;
            // When the pool is full it doubles. Old entries are copied by reference and the new
            // slots get fresh objects, so indices already stored in NextIndex stay valid.
            if (this.entryCount == entries.Length)
            {
                RenderEntry[] grown = new RenderEntry[entryCount * 2];
                System.Array.Copy(entries, grown, entryCount);
                for (int i = this.entryCount; i < grown.Length; ++i)
                {
                    grown[i] = new RenderEntry();
                }

                this.entries = grown;
            }

            this.entryCount = index + 1;
            // Example: layer 1, blended, depth 12615679 gives 33554432 + 16777216 + 12615679 =
            // 62947327.
            int sortKey = layer << 25 | (depth & 16777215);
            if (blended)
            {
                sortKey |= 16777216;
            }

            RenderEntry entry = this.entries[index];
            entry.SortKey = sortKey;
            entry.Order = order;
            entry.NextIndex = 0;
            entry.SubmeshIndex = submesh;
            entry.EntryAlpha = this.alphaFactor;
            entry.Node = node;
            int previous = 0;
            int next = 0;
            RenderEntry last = this.entries[this.lastEntryIndex];
            // Consecutive entries from one node with one key stay together. An equal Order goes
            // right after the last entry. Otherwise the walk starts at the run's first entry and
            // inserts after the last run entry whose Order is not greater.
            if (last.Node == node && last.SortKey == sortKey)
            {
                if (last.Order == order)
                {
                    previous = this.lastEntryIndex;
                }
                else
                {
                    int search = this.groupStartIndex;
                    RenderEntry candidate = this.entries[search];
                    do
                    {
                        previous = search;
                        search = candidate.NextIndex;
                        candidate = this.entries[search];
                        if (search == 0 || candidate.Node != node || candidate.SortKey != sortKey)
                        {
                            break;
                        }
                    }
                    while (candidate.Order <= order);
                }
            }
            else
            {
                // A new run starts here. When keys arrive in non-decreasing order, the search may
                // start from the last inserted entry instead of the head. An exact key and Order
                // match inserts directly after that entry.
                this.groupStartIndex = index;
                int search = 0;
                bool found = false;
                if (last.SortKey <= sortKey)
                {
                    if (last.SortKey == sortKey && last.Order == order)
                    {
                        previous = this.lastEntryIndex;
                        found = true;
                    }
                    else if (last.Order < order)
                    {
                        search = this.lastEntryIndex;
                    }
                }

                if (!found)
                {
                    // Walks from the chosen start until the next entry has a larger key, or an
                    // equal key with a larger Order, or the list ends; the new entry goes just
                    // before it.
                    RenderEntry candidate = this.entries[search];
                    do
                    {
                        previous = search;
                        search = candidate.NextIndex;
                        candidate = this.entries[search];
                        if (candidate.SortKey > sortKey || candidate.SortKey == sortKey && candidate.Order > order)
                        {
                            break;
                        }
                    }
                    while (search != 0);
                }
            }

            // Splices the new entry in after previous. previous is the sentinel 0 when the entry
            // belongs at the front.
            next = this.entries[previous].NextIndex;
            this.entries[previous].NextIndex = index;
            entry.NextIndex = next;
            this.lastEntryIndex = index;
        }

        /// <summary>
        /// Draws entries in list order, starting after the sentinel. Mesh buffer, bounds test and
        /// model transform are set up only when the node changes. Consecutive submeshes of one mesh
        /// share them, and an invisible mesh skips all of its submeshes.
        /// </summary>
        private void DrawEntries()
        {
            int index = 0;
            com.zenmetor.m3g.Node previousNode = null;
            bool visible = true;
            Transform2 model = Transform2.Identity;
            GraphicsDevice device = graphics.GetDevice();
            while ((index = entries[index].NextIndex) != 0)
            {
                RenderEntry entry = entries[index];
                alphaFactor = entry.EntryAlpha;
                com.zenmetor.m3g.Node node = entry.Node;
                if (node is com.zenmetor.m3g.Mesh)
                {
                    if (node != previousNode || visible)
                    {
                        com.zenmetor.m3g.Mesh mesh = (com.zenmetor.m3g.Mesh)node;
                        com.zenmetor.m3g.IndexBuffer triangles = mesh.getIndexBuffer(entry.SubmeshIndex);
                        com.zenmetor.m3g.Appearance appearance = mesh.getAppearance(entry.SubmeshIndex);
                        if (node != previousNode)
                        {
                            // The buffer chosen depends on whether SetLights kept any light of a
                            // mode other than 128.
                            vertexBuffer = mesh.GetActiveVertexBuffer(hasNonAmbientLights);
                            com.zenmetor.m3g.VertexArray positions = vertexBuffer.GetPositionArray();
                            if (positions == null)
                            {
                                throw new System.InvalidOperationException();
                            }

                            // The index range is checked against the active buffer only for the
                            // first submesh of each run of the same node.
                            if (triangles.GetMaxIndex() >= vertexBuffer.getVertexCount())
                            {
                                throw new System.InvalidOperationException();
                            }

                            float scale = vertexBuffer.GetPositionScale();
                            Vector bias;
                            vertexBuffer.GetPositionBias(out bias);
                            Vector center = bias;
                            mesh.ClearModified();
                            center = mesh.worldTransform * center;
                            float radius = positions.ComputeMaxMagnitude();
                            // The sphere center is the bias moved by the mesh world transform. Its
                            // radius is the largest position magnitude times the position scale
                            // and the value returned by mesh.IsModified().
                            radius *= scale * mesh.IsModified();
                            visible = this.IsInFrustum(radius, ref center);
                            if (visible)
                            {
                                model = new Transform2(scale, scale, scale);
                                model.TranslateBy(ref bias);
                                model.Multiply(ref mesh.worldTransform);
                            }
                        }

                        if (visible)
                        {
                            // Order 0 marks a blended entry, so this comparison becomes the
                            // blended flag.
                            this.DrawSubmesh(device, triangles, appearance, ref model, mesh.getScope(), entry.Order == 0);
                        }
                    }
                }
                else if (node is com.zenmetor.m3g.Sprite3D)
                {
                    com.zenmetor.m3g.Sprite3D sprite = (com.zenmetor.m3g.Sprite3D)node;
                    this.DrawSprite(sprite, entry.Order == 0);
                }

                previousNode = node;
                // Drops the node reference so the pooled entry does not keep the node reachable
                // until the slot is reused.
                entry.Node = null;
            }

            // Unbinds the buffers after the last entry.
            device.SetVertexBuffer(null);
            device.Indices = null;
        }

        /// <summary>
        /// Draws one index buffer with the vertexBuffer field, which the caller must set first.
        /// State goes on in this order: vertex binding with alphaFactor, blend, depth, rasterizer,
        /// samplers for two units, then the effect chosen from appearance and buffer. Lighting is
        /// configured only if that effect supports lights. The effect must implement
        /// IEffectMatrices or the cast throws.
        /// </summary>
        private void DrawSubmesh(GraphicsDevice device, com.zenmetor.m3g.IndexBuffer triangles, com.zenmetor.m3g.Appearance appearance, ref Transform2 model, int scope, bool blended)
        {
            vertexBuffer.Bind(device, alphaFactor, appearance);
            appearance.ApplyBlendState(device, blended);
            appearance.ApplyDepthState(device, graphics.isDepthBufferEnabled());
            appearance.ApplyRasterizerState(device, !((this.Options() & RenderFlags.Shading) == 0));
            int unit;
            for (unit = 0; unit < 2; ++unit)
            {
                appearance.ApplySamplerState(device, unit);
            }

            Effect effect = appearance.SelectEffect(device, vertexBuffer);
            if (effect is IEffectLights)
            {
                this.ApplyLights((IEffectLights)effect, appearance.getMaterial(), vertexBuffer.getNormals() != null, scope);
            }

            IEffectMatrices matrices = (IEffectMatrices)effect;
            matrices.World = model.Matrix;
            matrices.View = viewTransform.Matrix;
            matrices.Projection = this.projection.Matrix;
            triangles.Draw(device, effect);
        }

        /// <summary>
        /// Draws a sprite as a screen-aligned quad centered on the projection of its origin. It is
        /// skipped when the crop size is zero, the crop rectangle misses the image, the projected W
        /// is zero, negated Z lies outside [-1, 1], or the quad lies wholly off screen.
        /// </summary>
        private void DrawSprite(com.zenmetor.m3g.Sprite3D sprite, bool blended)
        {
            com.zenmetor.m3g.Appearance appearance = sprite.getAppearance();
            Microsoft.Xna.Framework.Vector2 size = sprite.ClearModified();
            if (size == Microsoft.Xna.Framework.Vector2.Zero)
            {
                return;
            }

            com.zenmetor.m3g.Image2D image = sprite.getImage();
            int imageWidth = image.getWidth();
            int imageHeight = image.getHeight();
            ClipRect imageRect = new ClipRect(0, 0, imageWidth, imageHeight);
            // Intersects the sprite rectangle from IsModified() with the image bounds; an empty
            // result skips the sprite.
            if (!sprite.IsModified().IntersectInPlace(ref imageRect))
            {
                return;
            }

            // Model-view is the view transform times the sprite's world transform. Its translation
            // is the sprite origin in eye space.
            Transform2 modelView = new Transform2(ref viewTransform);
            ((com.zenmetor.m3g.Node)sprite).ClearModified();
            modelView *= sprite.worldTransform;
            Vector eyePosition = new Vector();
            eyePosition.vector = modelView.Matrix.Translation;
            System.Nullable<Vector> projected = this.Project(ref modelView, ref eyePosition);
            if (!projected.HasValue)
            {
                return;
            }

            Vector clipPosition = projected.Value;
            float nearLimit = -1f;
            float farLimit = 1f;
            if ((-clipPosition.Z < nearLimit) || (-clipPosition.Z > farLimit))
            {
                return;
            }

            float halfWidth;
            float halfHeight;
            // A scaled sprite takes its size from its projected model-view axes. Otherwise the
            // crop size is read as pixels. Example: crop width 64 on a 320-pixel viewport gives
            // halfWidth 0.2, so the quad spans 0.4 of the 2-unit clip width, which is 64 pixels.
            if (sprite.isScaled())
            {
                Microsoft.Xna.Framework.Vector2 projectedSize = this.GetProjectedSize(ref modelView, ref eyePosition, ref clipPosition);
                halfWidth = projectedSize.X / 2f;
                halfHeight = projectedSize.Y / 2f;
            }
            else
            {
                halfWidth = Math.Abs(sprite.ClearModified().X) / graphics.getViewportWidth();
                halfHeight = Math.Abs(sprite.ClearModified().Y) / graphics.getViewportHeight();
            }

            // The quad is culled when its rectangle lies wholly beyond one side of the [-1, 1]
            // square.
            if (clipPosition.X + halfWidth < -1)
            {
                return;
            }

            if (clipPosition.X - halfWidth > 1)
            {
                return;
            }

            if (clipPosition.Y + halfHeight < -1)
            {
                return;
            }

            if (clipPosition.Y - halfHeight > 1)
            {
                return;
            }

            GraphicsDevice device = graphics.GetDevice();
            if (!effectsReady)
            {
                this.EnsureEffects(device);
            }

            // Some device state is set directly here, so the appearance cache is reset first.
            // Culling and sampling are fixed, while blending and depth come from the appearance.
            this.ResetAppearance();
            appearance.ApplyBlendState(device, blended);
            appearance.ApplyDepthState(device, graphics.isDepthBufferEnabled());
            device.RasterizerState = RasterizerState.CullCounterClockwise;
            device.SamplerStates[0] = SamplerState.LinearClamp;
            Effect effect;
            IEffectFog fogEffect;
            IEffectMatrices matrices;
            com.zenmetor.m3g.CompositingMode compositing = appearance.getCompositingMode();
            if (compositing == null)
            {
                compositing = com.zenmetor.m3g.CompositingMode.Default;
            }

            // A zero threshold uses the plain textured effect. Otherwise the alpha-test effect
            // discards pixels whose alpha is below ReferenceAlpha. Example: threshold 0.5 gives
            // (int)127.5 = 127.
            float alphaThreshold = compositing.getAlphaThreshold();
            if (alphaThreshold == 0)
            {
                basicEffect.Texture = image.GetTexture(device);
                basicEffect.Alpha = alphaFactor;
                effect = basicEffect;
                fogEffect = basicEffect;
                matrices = basicEffect;
            }
            else
            {
                alphaTestEffect.Texture = image.GetTexture(device);
                alphaTestEffect.ReferenceAlpha = (int)(alphaThreshold * 255);
                alphaTestEffect.Alpha = alphaFactor;
                effect = alphaTestEffect;
                fogEffect = alphaTestEffect;
                matrices = alphaTestEffect;
            }

            // Fog amount is linear in eye depth between the fog's near and far distances, clamped
            // to 0 and 1. A reversed range works the same way with signs flipped, and a zero range
            // gives no fog. Example: near 10, far 50, sprite at eye Z -30: distance 20 over range
            // 40 gives 0.5.
            com.zenmetor.m3g.Fog fog = appearance.getFog();
            float fogAmount = 0f;
            if (fog != null)
            {
                float fogNear = fog.getNearDistance();
                float fogRange = fog.getFarDistance() - fogNear;
                float range = fogRange;
                float distance = -eyePosition.Z - fogNear;
                if (range > 0f)
                {
                    if (distance <= 0f)
                    {
                        fogAmount = 0f;
                    }
                    else if (distance >= range)
                    {
                        fogAmount = 1f;
                    }
                    else
                    {
                        fogAmount = distance / range;
                    }
                }
                else if (range < 0f)
                {
                    if (distance >= 0f)
                    {
                        fogAmount = 0f;
                    }
                    else if (distance <= range)
                    {
                        fogAmount = 1f;
                    }
                    else
                    {
                        fogAmount = distance / range;
                    }
                }
            }

            if (fogAmount > 0f)
            {
                if (fogAmount > 1f)
                {
                    fogAmount = 1f;
                }

                // End and start differ by -1, so linear fog evaluated at depth -clipPosition.Z
                // gives (-Z - start) / (end - start) = -fogAmount / -1 = fogAmount.
                fogEffect.FogStart = -(clipPosition.Z - fogAmount);
                fogEffect.FogEnd = -(clipPosition.Z + 1f - fogAmount);
                fogEffect.FogColor = fog.GetColorVector();
                fogEffect.FogEnabled = true;
            }
            else
            {
                fogEffect.FogEnabled = false;
            }

            // World moves the quad to the projected position, with corners at plus and minus the
            // half sizes and the top edge at positive Y. The crop origin comes from
            // sprite.UpdateComposite(), and the crop size is the one read from ClearModified()
            // above.
            matrices.World = Microsoft.Xna.Framework.Matrix.CreateTranslation(clipPosition.vector);
            Microsoft.Xna.Framework.Vector2 cropOrigin = sprite.UpdateComposite();
            Microsoft.Xna.Framework.Vector2 topLeft = new Microsoft.Xna.Framework.Vector2(-halfWidth, halfHeight);
            Microsoft.Xna.Framework.Vector2 bottomRight = new Microsoft.Xna.Framework.Vector2(halfWidth, -halfHeight);
            this.DrawQuad(device, effect, imageWidth, imageHeight, ref cropOrigin, ref size, ref topLeft, ref bottomRight);
        }

        /// <summary>
        /// Fills the shared four-vertex strip for one rectangle and draws it once per effect pass.
        /// Texture coordinates are the source rectangle divided by the texture size, and a negative
        /// source size mirrors the mapping. Example: offset 10, size -20 on a 100-wide texture give
        /// sourceX 30, u0 0.3 and u1 0.1.
        /// </summary>
        private void DrawQuad(GraphicsDevice device, Effect effect, int textureWidth, int textureHeight, ref Microsoft.Xna.Framework.Vector2 sourceOffset, ref Microsoft.Xna.Framework.Vector2 sourceSize, ref Microsoft.Xna.Framework.Vector2 topLeft, ref Microsoft.Xna.Framework.Vector2 bottomRight)
        {
            float sourceX = System.Math.Max(sourceOffset.X, sourceOffset.X - sourceSize.X);
            float sourceY = System.Math.Max(sourceOffset.Y, sourceOffset.Y - sourceSize.Y);
            float u0 = sourceX / textureWidth;
            float u1 = (sourceX + sourceSize.X) / textureWidth;
            float v0 = sourceY / textureHeight;
            float v1 = (sourceY + sourceSize.Y) / textureHeight;
            // The vertex order top-left, top-right, bottom-left, bottom-right makes two triangles
            // as a strip, and quadVertices.Length - 2 gives that primitive count of 2.
            quadVertices[0].Position = new Microsoft.Xna.Framework.Vector3(topLeft.X, topLeft.Y, 0f);
            quadVertices[0].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(u0, v0);
            quadVertices[1].Position = new Microsoft.Xna.Framework.Vector3(bottomRight.X, topLeft.Y, 0f);
            quadVertices[1].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(u1, v0);
            quadVertices[2].Position = new Microsoft.Xna.Framework.Vector3(topLeft.X, bottomRight.Y, 0f);
            quadVertices[2].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(u0, v1);
            quadVertices[3].Position = new Microsoft.Xna.Framework.Vector3(bottomRight.X, bottomRight.Y, 0f);
            quadVertices[3].TextureCoordinate = new Microsoft.Xna.Framework.Vector2(u1, v1);
            EffectPassCollection passes = effect.CurrentTechnique.Passes;
            int passCount = passes.Count;
            for (int pass = 0; pass < passCount; ++pass)
            {
                passes[pass].Apply();
                device.DrawUserPrimitives(PrimitiveType.TriangleStrip, quadVertices, 0, quadVertices.Length - 2);
            }
        }

        /// <summary>
        /// Projects an eye-space point, returning null when the resulting W is zero by
        /// FloatMath.IsZero. Type 48 uses the full projection. Other types read only M11, M22, M33
        /// and M43, plus either M44 (type 49) or Z times M34.
        /// </summary>
        private System.Nullable<Vector> Project(ref Transform2 modelView, ref Vector point)
        {
            // When flag value 2 is set, the point's W is taken as 1. Otherwise modelView.M44
            // serves as the point's W, which the non-48 types use.
            bool isAffine = (modelView.GetFlags() & 2) != 0;
            Vector result;
            if (isAffine)
            {
                if (projectionType == 48)
                {
                    result = this.projection.TransformPoint(ref point, 1f);
                }
                else
                {
                    float clipW = projectionType == 49 ? this.projection.Matrix.M44 : point.Z * this.projection.Matrix.M34;
                    if (FloatMath.IsZero(clipW))
                    {
                        return null;
                    }

                    result = new Vector(point.X * this.projection.Matrix.M11, point.Y * this.projection.Matrix.M22, point.Z * this.projection.Matrix.M33 + this.projection.Matrix.M43, clipW);
                }
            }
            else
            {
                float pointW = modelView.Matrix.M44;
                if (projectionType == 48)
                {
                    result = this.projection.TransformPoint(ref point, 1f);
                }
                else
                {
                    float clipW = projectionType == 49 ? pointW * this.projection.Matrix.M44 : point.Z * this.projection.Matrix.M34;
                    if (FloatMath.IsZero(clipW))
                    {
                        return null;
                    }

                    result = new Vector(point.X * this.projection.Matrix.M11, point.Y * this.projection.Matrix.M22, point.Z * this.projection.Matrix.M33 + pointW * this.projection.Matrix.M43, clipW);
                }
            }

            return result;
        }

        /// <summary>
        /// Estimates a scaled sprite's projected width and height. The model-view images of the
        /// unit X and Y axes, minus the center, give the eye-space lengths of those axes. Those
        /// lengths are laid along eye X and Y from the center, projected, and measured from
        /// projectedCenter. Example: a uniform scale of 2 in modelView gives eye-space lengths of 2
        /// on both axes.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 GetProjectedSize(ref Transform2 modelView, ref Vector center, ref Vector projectedCenter)
        {
            Vector axisX = new Vector(modelView.Matrix.M11 + modelView.Matrix.M41, modelView.Matrix.M12 + modelView.Matrix.M42, modelView.Matrix.M13 + modelView.Matrix.M43);
            Vector axisY = new Vector(modelView.Matrix.M21 + modelView.Matrix.M41, modelView.Matrix.M22 + modelView.Matrix.M42, modelView.Matrix.M23 + modelView.Matrix.M43);
            bool isProjective = (modelView.GetFlags() & 2) == 0;
            if (isProjective)
            {
                axisX = new Vector(ref axisX, modelView.Matrix.M14 + modelView.Matrix.M44);
                axisY = new Vector(ref axisY, modelView.Matrix.M24 + modelView.Matrix.M44);
            }

            axisX.Subtract(ref center);
            axisY.Subtract(ref center);
            float scaleX = axisX.Length();
            float scaleY = axisY.Length();
            axisX = center;
            axisX.X += scaleX;
            axisY = center;
            axisY.Y += scaleY;
            // Uses the same per-type shortcuts as Project, except that the type 49 branch always
            // takes W from M44 alone.
            switch (projectionType)
            {
                case 49:
                    axisX = new Vector(axisX.X * this.projection.Matrix.M11, axisX.Y * this.projection.Matrix.M22, axisX.Z * this.projection.Matrix.M33 + this.projection.Matrix.M43, this.projection.Matrix.M44);
                    axisY = new Vector(axisY.X * this.projection.Matrix.M11, axisY.Y * this.projection.Matrix.M22, axisY.Z * this.projection.Matrix.M33 + this.projection.Matrix.M43, this.projection.Matrix.M44);

                    break;
                case 50:
                    axisX = new Vector(axisX.X * this.projection.Matrix.M11, axisX.Y * this.projection.Matrix.M22, axisX.Z * this.projection.Matrix.M33 + this.projection.Matrix.M43, axisX.Z * this.projection.Matrix.M34);
                    axisY = new Vector(axisY.X * this.projection.Matrix.M11, axisY.Y * this.projection.Matrix.M22, axisY.Z * this.projection.Matrix.M33 + this.projection.Matrix.M43, axisY.Z * this.projection.Matrix.M34);

                    break;
                default:
                    axisX = this.projection.TransformPoint(ref axisX, 1f);
                    axisY = this.projection.TransformPoint(ref axisY, 1f);

                    break;
            }

            axisX.Subtract(ref projectedCenter);
            axisY.Subtract(ref projectedCenter);
            return new Microsoft.Xna.Framework.Vector2(axisX.Length(), axisY.Length());
        }

        private void AddLight(com.zenmetor.m3g.Light light, ref Transform2 transform)
        {
            lights.Add(new LightTransform(light, ref transform));
        }

        /// <summary>
        /// Maps slots 0 to 2 onto the effect's three directional lights; any other index yields
        /// null, so callers stay below 3.
        /// </summary>
        private static DirectionalLight GetDirectionalLight(IEffectLights effect, int index)
        {
            int slot = index;
            switch (slot)
            {
                case 0:
                    return effect.DirectionalLight0;
                case 1:
                    return effect.DirectionalLight1;
                case 2:
                    return effect.DirectionalLight2;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sets up effect lighting only when there is a material and the buffer has normals. Lights
        /// outside the mesh's scope are ignored. Mode 128 lights add color times intensity to the
        /// ambient sum. The first three other lights fill the directional slots, later ones are
        /// dropped, and unused slots are disabled. Example: a mode 128 light of color (0.2, 0.2,
        /// 0.2) and intensity 2 adds (0.4, 0.4, 0.4).
        /// </summary>
        private void ApplyLights(IEffectLights effect, com.zenmetor.m3g.Material material, bool hasNormals, int scope)
        {
            bool lighting = material == null ? false : hasNormals;
            if (lighting)
            {
                Microsoft.Xna.Framework.Vector3 ambient = Microsoft.Xna.Framework.Vector3.Zero;
                int directionalCount = 0;
                if (lights.Count > 0)
                {
                    for (int i = 0; i < lights.Count; i++)
                    {
                        com.zenmetor.m3g.Light light = lights.Get(i).SourceLight;
                        if ((light.getScope() & scope) != 0)
                        {
                            Microsoft.Xna.Framework.Vector3 lightColor = light.ClearModified().ToVector3();
                            lightColor *= light.getIntensity();
                            if (light.getMode() == 128)
                            {
                                ambient += lightColor;
                            }
                            else if (directionalCount != 3)
                            {
                                DirectionalLight directional = GetDirectionalLight(effect, directionalCount);
                                directional.DiffuseColor = lightColor;
                                directional.SpecularColor = lightColor;
                                // The direction comes from the vector field stored with the
                                // light's transform when SetLights ran.
                                directional.Direction = lights.Get(i).transform.vector;
                                directional.Enabled = true;
                                directionalCount++;
                            }
                        }
                    }
                }
                else
                {
                    lighting = false;
                }

                // The material's ambient color is added only when vertex color tracking is off.
                // With no kept lights, the ambient is still set but lighting ends up disabled.
                if (!material.isVertexColorTrackingEnabled())
                {
                    ambient += material.ambientColor.ToVector3();
                }

                effect.AmbientLightColor = ambient;
                while (directionalCount < 3)
                {
                    DirectionalLight unused = GetDirectionalLight(effect, directionalCount);
                    unused.Enabled = false;

                    directionalCount++;
                }
            }

            effect.LightingEnabled = lighting;
        }

        /// <summary>
        /// Sphere test against the view-projection. For each clip coordinate it forms an interval:
        /// element times center, plus or minus the absolute value of element times radius. The
        /// sphere is rejected only when the X, Y or Z interval lies wholly above max W or wholly
        /// below minus max W. Example: identity matrix, center (3, 0, 0), radius 1: X spans 2 to 4
        /// and max W is 1, so the sphere is culled.
        /// </summary>
        private bool IsInFrustum(float radius, ref Vector center)
        {
            Microsoft.Xna.Framework.Vector4 min = Microsoft.Xna.Framework.Vector4.Zero;
            Microsoft.Xna.Framework.Vector4 max = Microsoft.Xna.Framework.Vector4.Zero;
            // Entries are read column by column (M11, M21, M31, M41 for X), with the center as a
            // row vector whose W is 1.
            float element = viewProjection.Matrix.M11;
            float term = element * center.vector.X;
            float extent;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.X += (term + extent);
            min.X += (term - extent);
            element = viewProjection.Matrix.M21;
            term = element * center.vector.Y;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.X += (term + extent);
            min.X += (term - extent);
            element = viewProjection.Matrix.M31;
            term = element * center.vector.Z;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.X += (term + extent);
            min.X += (term - extent);
            max.X += viewProjection.Matrix.M41;
            min.X += viewProjection.Matrix.M41;
            element = viewProjection.Matrix.M12;
            term = element * center.vector.X;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.Y += (term + extent);
            min.Y += (term - extent);
            element = viewProjection.Matrix.M22;
            term = element * center.vector.Y;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.Y += (term + extent);
            min.Y += (term - extent);
            element = viewProjection.Matrix.M32;
            term = element * center.vector.Z;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.Y += (term + extent);
            min.Y += (term - extent);
            max.Y += viewProjection.Matrix.M42;
            min.Y += viewProjection.Matrix.M42;
            element = viewProjection.Matrix.M13;
            term = element * center.vector.X;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.Z += (term + extent);
            min.Z += (term - extent);
            element = viewProjection.Matrix.M23;
            term = element * center.vector.Y;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.Z += (term + extent);
            min.Z += (term - extent);
            element = viewProjection.Matrix.M33;
            term = element * center.vector.Z;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.Z += (term + extent);
            min.Z += (term - extent);
            max.Z += viewProjection.Matrix.M43;
            min.Z += viewProjection.Matrix.M43;
            element = viewProjection.Matrix.M14;
            term = element * center.vector.X;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.W += (term + extent);
            min.W += (term - extent);
            element = viewProjection.Matrix.M24;
            term = element * center.vector.Y;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.W += (term + extent);
            min.W += (term - extent);
            element = viewProjection.Matrix.M34;
            term = element * center.vector.Z;
            if ((extent = element * radius) < 0f)
            {
                extent = -extent;
            }

            max.W += (term + extent);
            min.W += (term - extent);
            max.W += viewProjection.Matrix.M44;
            min.W += viewProjection.Matrix.M44;
            if (min.X > max.W || max.X < -max.W)
            {
                return false;
            }

            if (min.Y > max.W || max.Y < -max.W)
            {
                return false;
            }

            if (min.Z > max.W || max.Z < -max.W)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Clears the static appearance cache. It runs at the start of RenderWorld, RenderNode and
        /// RenderVertices, and before the background and sprite paths set some device state
        /// directly.
        /// </summary>
        internal void ResetAppearance()
        {
            com.zenmetor.m3g.Appearance.ResetCache();
        }

        /// <summary>
        /// Bit flags, which may be combined with bitwise OR.
        /// </summary>
        [Flags]
        public enum RenderFlags
        {
            None = 0,
            Lighting = 1,
            Shading = 2
        }

        public RenderFlags Options()
        {
            return this.options;
        }

        /// <summary>
        /// Replaces all flags at once; DrawSubmesh reads the Shading bit on every draw.
        /// </summary>
        public void SetOptions(RenderFlags flags)
        {
            this.options = flags;
        }

        /// <summary>
        /// One pooled draw record. SortKey and Order decide its position, NextIndex links it into
        /// the sorted list, and it keeps the submesh, the alpha captured during collection and the
        /// node to draw.
        /// </summary>
        private sealed class RenderEntry
        {
            public int SortKey;
            public int Order;
            public int NextIndex;
            public int SubmeshIndex;
            public float EntryAlpha;
            public com.zenmetor.m3g.Node Node;

            public RenderEntry()
            {
            }

            /// <summary>
            /// Used on entry 0 to make it an empty list head with key 0, no successor and alpha 1.
            /// </summary>
            public void Reset()
            {
                this.SortKey = 0;
                this.Order = 0;
                this.NextIndex = 0;
                this.SubmeshIndex = 0;
                this.EntryAlpha = 1f;
                this.Node = null;
            }
        }
    }
}
