using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g
{
    /// <summary>
    /// <para>Mesh represents a 3D polygonal mesh, the most important visible <seealso cref="Node"/> type in M3G.
    ///  A mesh consists of a vertex buffer, an object that defines the vertex data, and one or more submeshes,
    ///  which define its connectivity. In addition, each submesh is associated with an <seealso cref="Appearance"/>.
    ///  If the <code>Appearance</code> has no <seealso cref="PolygonMode"/>, counter-clockwise winding and
    ///  back face culling are assumed.</para>
    ///  
    /// <para>A submesh is defined by an <seealso cref="IndexBuffer"/> object. Subclasses of <code>IndexBuffer</code> are used
    ///  to represent faces and line segments.</para>
    /// </summary>
    public class Mesh : Node
    {
        /// <summary>
        /// Shared resource, so several meshes read from one file can point to the same vertex
        /// buffer instance.
        /// </summary>
        [ContentSerializer(ElementName = "VertexBuffer", SharedResource = true)]
        private VertexBuffer vertexBuffer;
        [ContentSerializer(ElementName = "Submeshes")]
        private List<Submesh> submeshes;

        /// <summary>
        /// Pairs one index buffer with the appearance used to draw it. A null Appearance means the
        /// default appearance.
        /// </summary>
        internal sealed class Submesh
        {
            [ContentSerializer(ElementName = "IndexBuffer", SharedResource = true)]
            public IndexBuffer Indices;
            [ContentSerializer(ElementName = "Appearance", SharedResource = true, Optional = true)]
            public Appearance Appearance;

            public Submesh()
            {
                this.Indices = null;
                this.Appearance = null;
            }

            public Submesh(IndexBuffer indexBuffer, Appearance appearance)
            {
                this.Indices = indexBuffer;
                this.Appearance = appearance;
            }

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder(128);
                this.AppendTo(sb);
                return sb.ToString();
            }

            public void AppendTo(StringBuilder sb)
            {
                sb.Append("{ IndexBuffer:");
                Object3D.AppendObjectHeader(sb, this.Indices);
                sb.Append(" Appearance:");
                Object3D.AppendObjectHeader(sb, this.Appearance);
                sb.Append(" }");
            }
        }

        /// <summary>
        /// The read order must match the write order: base fields, then the vertex buffer, then the
        /// submesh count, then an index buffer and an appearance for each submesh. Shared resources
        /// arrive through callbacks, so the fields of sm and vertexBuffer may be filled in after
        /// this method returns.
        /// </summary>
        internal override void ReadContent(ContentReader input)
        {
            base.ReadContent(input);

            input.ReadSharedResource<VertexBuffer>(setVertexBuffer);
            // A count of zero leaves the mesh with no submeshes.
            int count = input.ReadInt32();
            for (int i = 0; i < count; ++i)
            {
                Submesh sm = new Submesh();
                input.ReadSharedResource<IndexBuffer>((ib) => { sm.Indices = ib; });
                input.ReadSharedResource<Appearance>((a) => { sm.Appearance = a; });
                submeshes.Add(sm);
            }
        }

        internal Mesh() : base()
        {
            this.vertexBuffer = null;
            this.submeshes = new List<Submesh>();
        }

        /// <summary>
        /// <para>Constructs a new <code>Mesh</code> with the given vertex buffer, submesh, and appearance components.
        /// The mesh will contain exactly one submesh.</para></summary>
        /// <param name="vertices"> the vertex data for this mesh. </param>
        /// <param name="submesh"> the connectivity for the submesh. </param>
        /// <param name="appearance"> the appearance. </param>
        public Mesh(VertexBuffer vertices, IndexBuffer submesh, Appearance appearance)
            : base()
        {
            this.vertexBuffer = vertices;
            this.submeshes = new List<Submesh>(1);
            this.submeshes.Add(new Submesh(submesh, appearance));
        }

        /// <summary>
        /// <para>Constructs a new <code>Mesh</code> with the given vertex buffer and arrays of submesh and
        /// appearance components. The number of submeshes is set to the length <code>n</code> of the
        /// <code>submeshes</code> array; submesh i uses <code>submeshes[i]</code> and <code>appearances[i]</code>
        /// for all indices 0 &lt;= i &lt; <code>n</code>.</para></summary>
        /// <param name="vertices"> the vertex data for this mesh. </param>
        /// <param name="submeshes"> the connectivity for each of the submeshes. </param>
        /// <param name="appearances"> the appearance for each of the submeshes, or null for no appearances.
        /// May contain null elements.
        /// </param>
        public Mesh(VertexBuffer vertices, IndexBuffer[] submeshes, Appearance[] appearances) : base()
        {
            this.vertexBuffer = vertices;
            // The submeshes array sets the count. If appearances is not null, it must be at least
            // as long as submeshes, or indexing it throws.
            this.submeshes = new List<Submesh>(submeshes.Length);
            for (int i = 0; i < submeshes.Length; ++i)
            {
                Appearance a = (appearances == null) ? null : appearances[i];
                this.submeshes.Add(new Submesh(submeshes[i], a));
            }
        }

        /// <summary>
        /// The copy gets the same vertex buffer and its own Submesh objects that share the index
        /// buffers and appearances, so setAppearance on the copy leaves the original as it is.
        /// </summary>
        internal Mesh(Mesh mesh)
            : base(mesh)
        {
            this.vertexBuffer = mesh.vertexBuffer;
            List<Submesh> tmp = mesh.submeshes;
            if (tmp == null)
            {
                this.submeshes = new List<Submesh>();
            }
            else
            {
                this.submeshes = new List<Submesh>(tmp.Count);
                for (int i = 0; i < tmp.Count; ++i)
                {
                    this.submeshes.Add(new Submesh(tmp[i].Indices, tmp[i].Appearance));
                }
            }
        }

        /// <summary>
        /// Sets the appearance to be rendered using the specified submesh. A null
        /// appearance signals that a default appearance should be used.
        /// </summary>
        /// <param name="index"> the index of the submesh whose appearance this is.
        /// </param>
        /// <param name="appearance"> the appearance to use when rendering the specified submesh.
        /// 
        /// @since 1.1 </param>
        public void setAppearance(int index, Appearance appearance)
        {
            // An index outside 0..getSubmeshCount()-1 throws from the list indexer.
            this.submeshes[index].Appearance = appearance;
        }

        /// <summary>
        /// <para>Returns the appearance to be used when rendering the specified submesh.</para>
        /// </summary>
        /// <param name="index"> the index of the submesh whose appearance this is.
        /// </param>
        /// <returns> the appearance to use when rendering the specified submesh.
        /// 
        /// @since 1.1 </returns>
        public Appearance getAppearance(int index)
        {
            return this.submeshes[index].Appearance;
        }

        /// <summary>
        /// Returns the submesh component used by this mesh
        /// </summary>
        /// <param name="index"> the index of the submesh.
        /// </param>
        /// <returns> the submesh part of this mesh.
        /// 
        /// @since 1.1 </returns>
        public IndexBuffer getIndexBuffer(int index)
        {
            return this.submeshes[index].Indices;
        }

        /// <summary>
        /// Returns the vertex buffer, which contains the vertex attributes of this mesh.
        /// 
        /// @since 1.1
        /// </summary>
        public VertexBuffer getVertexBuffer()
        {
            return this.vertexBuffer;
        }


        /// <summary>
        /// Returns the number of submeshes
        /// 
        /// @since 1.1
        /// </summary>
        public int getSubmeshCount()
        {
            return this.submeshes.Count;
        }

        internal virtual VertexBuffer GetActiveVertexBuffer(bool quiet)
        {
            return this.vertexBuffer;
        }

        /// <summary>
        /// Takes the minimum over the base node, the vertex buffer and every submesh appearance.
        /// </summary>
        internal override int GetLocalUpdateTime(int id, int ix)
        {
            int o = base.GetLocalUpdateTime(id, ix);

            o = Object3D.MinUpdateTime(this.vertexBuffer, id, ix, o);

            int n = submeshes.Count;
            for (int i = 0; i < n; i++)
            {
                o = Object3D.MinUpdateTime(submeshes[i].Appearance, id, ix, o);
            }

            return o;
        }

        internal override Object3D CreateCopy()
        {
            return new Mesh(this);
        }

        /// <summary>
        /// Uses the triangle recorded by renderSubmeshes_fast: the vertex indices stored through
        /// Mode/Layer/Flags, and the weights stored through MinDistance/MaxDistance. It must run
        /// only after a hit has been recorded. The point is P3 + (P1-P3)*alpha + (P2-P3)*beta. For
        /// example, alpha 0.25 and beta 0.5 give 0.25*P1 + 0.5*P2 + 0.25*P3.
        /// </summary>
        internal override void Pick(RayIntersection ri, PickingContext context)
        {
            VertexBuffer vb = this.GetActiveVertexBuffer(false);
            Appearance app = this.getAppearance(ri.getSubmeshIndex());

            int i0 = context.Mode;
            int i1 = context.Layer;
            int i2 = context.Flags;
            float alpha = context.MinDistance;
            float beta = context.MaxDistance;

            // Compute texture coordinates at the intersection point if required:
            for (int i = 0; i < 2; i++)
            {
                // Cleared first, so a unit with no texture, image or coordinates reports (0, 0).
                ri.SetTextureS(i, 0);
                ri.SetTextureT(i, 0);

                Texture2D t = app.getTexture(i);
                VertexArray tc = vb.getTexCoords(i);
                if (t != null)
                {
                    Image2D img = t.getImage();
                    if (img != null && tc != null)
                    {
                        // Okay, we need to find the texture coords at the
                        // intersection point! First, let's get the texture
                        // transformation matrix:
                        ((Transformable)t).UpdateComposite();

                        // Get the texture coordinate scale and bias:
                        float scale = vb.getTexCoordScale(i);
                        Vector bias;
                        vb.getTexCoordBias(i, out bias);

                        // Vertex texture coordinates are scaled, then biased, then put through the
                        // texture's own composite transform, in that order.
                        Transform2 tscale = new Transform2(scale, scale, scale);
                        tscale.TranslateBy(ref bias);
                        tscale.Multiply(ref t.compositeTransform);

                        Vector P1;
                        Vector P2;
                        Vector P3;
                        tc.ReadVertex(i0, out P1);
                        tc.ReadVertex(i1, out P2);
                        tc.ReadVertex(i2, out P3);
                        float q1, q2, q3;
                        P1 = tscale.TransformHomogeneous(ref P1, out q1);
                        P2 = tscale.TransformHomogeneous(ref P2, out q2);
                        P3 = tscale.TransformHomogeneous(ref P3, out q3);
                        // Both the coordinates and the homogeneous q are interpolated, and the
                        // divide comes last. This keeps projective texture matrices correct. When
                        // every q is 1, the divide changes nothing.
                        Vector P_uv = P3 + (P1 - P3) * alpha + (P2 - P3) * beta;
                        float q_uv = q3 + (q1 - q3) * alpha + (q2 - q3) * beta;
                        ri.SetTextureS(i, P_uv.X / q_uv);
                        ri.SetTextureT(i, P_uv.Y / q_uv);
                    }
                }
            }

            // Compute normal at the intersection point: We will interpolate the
            // normals between the vertices so that the surface looks smooth.

            Vector n;
            VertexArray normals = vb.getNormals();
            if (normals != null)
            {
                Vector n1, n2, n3;
                normals.ReadVertex(i0, out n1);
                normals.ReadVertex(i1, out n2);
                normals.ReadVertex(i2, out n3);
                // Each vertex normal is normalized before blending, so vertices with longer stored
                // normals do not pull the result toward themselves.
                n1.Normalize();
                n2.Normalize();
                n3.Normalize();
                n = n3 + (n1 - n3) * alpha + (n2 - n3) * beta;
            }
            else
            {
                // Since there is not normal data, use the geometric normal
                VertexArray positions = vb.getPositions();
                Vector vx, vy, vz;
                positions.ReadVertex(i0, out vx);
                positions.ReadVertex(i1, out vy);
                positions.ReadVertex(i2, out vz);
                // Geometric normal from the two edges that meet at the third vertex. Its direction
                // follows the vertex order.
                n = (vx - vz) % (vy - vz);
            }

            // Since 'n' is interpolated from the unit normals, it will not remain
            // a unit vector. We have to rescale it in order to avoid trouble in
            // lighting and other computation.
            n.Normalize();
            ri.SetNormal(ref n);
        }

        /// <summary>
        /// The ray is tested against the scaled, biased position bounds first. Only on a hit does
        /// it go into the raw vertex space and test triangles.
        /// </summary>
        internal override void Render(PickingContext context)
        {
            VertexBuffer vb = this.GetActiveVertexBuffer(false);
            // A mesh without a vertex buffer can never be hit.
            if (vb == null)
            {
                return;
            }
            VertexArray va = vb.getPositions();
            if (va == null)
            {
                throw new InvalidOperationException("getVertexBuffer().getPositions() == null");
            }
            float scale = vb.getPositionScale();
            Vector bias;
            vb.getPositionBias(out bias);

            bool inside = PickingContext.IntersectBox(context.CurrentBounds.Min, context.CurrentBounds.Extent, va.ScaledMin(scale, ref bias), va.ScaledMax(scale, ref bias));
            if (inside)
            {
                context.PushBounds();

                // Inverse of position*scale + bias: subtract the bias, then divide by the scale.
                // With scale 2 and bias (1,0,0), a world x of 3 maps to a raw x of 1.
                Transform2 ti = Transform2.Identity;
                bias = -bias;
                ti.TranslateBy(ref bias);
                ti.ScaleUniform(1.0f / scale);
                context.TransformBounds(ref ti);

                // The bounds are pushed and popped around the transform, so later nodes see the
                // untransformed ray. PushBounds and PopBounds must stay paired.
                this.renderSubmeshes_fast(context, vb);

                context.PopBounds();
            }
        }

        /// <summary>
        /// Reads each submesh's indices as a flat triangle list, three per triangle, so the array
        /// length must be a multiple of 3. Submeshes with a null appearance are skipped.
        /// </summary>
        private void renderSubmeshes_fast(PickingContext context, VertexBuffer vb)
        {
            VertexArray positions = vb.getPositions();

            Vector cameraPos = context.CurrentBounds.Min;
            Vector viewMin, viewMax;
            context.GetPickBounds(out viewMin, out viewMax);
            int submeshCount = this.getSubmeshCount();
            for (int i = 0; i < submeshCount; i++)
            {
                Appearance appMesh = this.getAppearance(i);
                if (appMesh != null)
                {
                    PolygonMode pMesh = appMesh.getPolygonMode();
                    // With no PolygonMode, counter-clockwise winding and back-face culling apply.
                    int winding = PolygonMode.WINDING_CCW;
                    int culling = PolygonMode.CULL_BACK;
                    if (pMesh != null)
                    {
                        winding = pMesh.getWinding();
                        culling = pMesh.getCulling();
                    }

                    TriangleStripArray buf = (TriangleStripArray)this.getIndexBuffer(i);
                    // Every index must be below the vertex count, or the position reads would go
                    // out of range.
                    if (vb.getVertexCount() <= (long)((IndexBuffer)buf).GetMaxIndex())
                    {
                        throw new InvalidOperationException();
                    }

                    ushort[] indices = buf.GetMaxIndex();
                    for (int j = 0; j < indices.Length; j += 3)
                    {
                        ushort vi_0 = indices[j];
                        ushort vi_1 = indices[j + 1];
                        ushort vi_2 = indices[j + 2];

                        // Clockwise winding: exchange v0 and v2:
                        if (winding == PolygonMode.WINDING_CW)
                        {
                            ushort vi_tmp = vi_0; // v0->v2
                            vi_0 = vi_2;
                            vi_2 = vi_tmp;
                        }

                        // Is this triangle degenerate?
                        if (vi_2 == vi_0 || vi_2 == vi_1 || (vi_1 == vi_0))
                        {
                            continue;
                        }

                        Vector n1;
                        Vector n2;
                        Vector n3;
                        positions.ReadVertex(vi_0, out n1);
                        positions.ReadVertex(vi_1, out n2);
                        positions.ReadVertex(vi_2, out n3);

                        // Skip a triangle if all vertices are "left", "right",
                        // "over", "under", "in front", or "behind" the picking
                        // bounds.
                        bool reject = n1.X > viewMax.X && n2.X > viewMax.X && n3.X > viewMax.X ||
                                      n1.X < viewMin.X && n2.X < viewMin.X && n3.X < viewMin.X ||
                                      n1.Y > viewMax.Y && n2.Y > viewMax.Y && n3.Y > viewMax.Y ||
                                      n1.Y < viewMin.Y && n2.Y < viewMin.Y && n3.Y < viewMin.Y ||
                                      n1.Z > viewMax.Z && n2.Z > viewMax.Z && n3.Z > viewMax.Z ||
                                      n1.Z < viewMin.Z && n2.Z < viewMin.Z && n3.Z < viewMin.Z;

                        // If this triangle seems to be visible, we will try to
                        // intersect it:
                        if (!reject)
                        {
                            float t;
                            float alpha;
                            float beta;
                            Vector rayExtent = context.CurrentBounds.Extent;
                            bool hit = PickingContext.IntersectTriangle(ref rayExtent, ref cameraPos, ref n1, ref n2, ref n3, culling, out t, out alpha, out beta);

                            // Keeps only the nearest hit. The distance already in Intersection is
                            // the upper limit that a new hit must beat.
                            if (hit && t < context.Intersection.getDistance())
                            {
                                RayIntersection ri = context.Intersection;
                                ri.SetIntersected(this);
                                ri.SetSubmeshIndex(i);
                                ri.SetDistance(t);

                                // Remember the hit triangle for the call-back:
                                context.Mode = vi_0;
                                context.Layer = vi_1;
                                context.Flags = vi_2;
                                context.MinDistance = alpha;
                                context.MaxDistance = beta;

                                // Update the bounding box:
                                context.GetPickBounds(out viewMin, out viewMax);
                            }
                        }
                    }
                }
            }
        }

        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();

            if (this.vertexBuffer != null)
            {
                this.vertexBuffer.AdvanceTracks();
            }

            int n = this.submeshes.Count;
            for (int i = 0; i < n; i++)
            {
                Submesh sm = this.submeshes[i];
                sm.Indices.AdvanceTracks();
                if (sm.Appearance != null)
                {
                    sm.Appearance.AdvanceTracks();
                }
            }
        }

        internal override void AppendFields(StringBuilder sb)
        {
            sb.Append("VertexBuffer:");
            Object3D.AppendObjectHeader(sb, this.vertexBuffer);

            sb.Append(" Submeshes:{");
            int n = this.submeshes.Count;
            for (int i = 0; i < n; ++i)
            {
                sb.Append(' ');
                this.submeshes[i].AppendTo(sb);
            }
            sb.Append(" }");

            sb.Append(' ');
            base.AppendFields(sb);
        }

        /// <summary>
        /// Stops at the first visit that returns false. The vertex buffer is visited first, then
        /// each submesh's index buffer and appearance, then the base.
        /// </summary>
        internal override bool VisitReferences(Object3D.IObject3DVisitor c)
        {
            if (!c.Visit(this.vertexBuffer))
            {
                return false;
            }

            int n = this.submeshes.Count;
            for (int i = 0; i < n; i++)
            {
                if (!c.Visit(this.submeshes[i].Indices) || !c.Visit(this.submeshes[i].Appearance))
                {
                    return false;
                }
            }

            return base.VisitReferences(c);
        }

        private void setVertexBuffer(VertexBuffer v)
        {
            vertexBuffer = v;
        }
    }
}
