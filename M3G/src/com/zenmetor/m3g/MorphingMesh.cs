/*
 * Blends a base vertex buffer with weighted morph targets and serves the result as a cached
 * VertexBuffer. Changing the weights or targets, or applying a track value, marks the cache dirty.
 * GetActiveVertexBuffer then rebuilds it: morph_color mixes the default colors, and morph_array
 * mixes each vertex array through the shared integer scratch list and morph_accumulate. A target
 * with nonzero weight must match the base array in component type, component count and vertex
 * count, or the rebuild throws. The target buffers also take part in update-time queries, track
 * advancing, reference visits and debug text.
 */
namespace com.zenmetor.m3g
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using System;
    using System.IO;
    using System.Text;

    public class MorphingMesh : Mesh
    {
        [ContentSerializer(ElementName="MorphTargets")]
        private MorphTarget[] morphTargets;

        [ContentSerializer(ElementName="MorphWeights")]
        private float[] morphWeights;
        /// <summary>
        /// Starts true, so the first GetActiveVertexBuffer call builds m_morpher. Setting weights
        /// or targets, or applying a track value, sets it again, and each rebuild clears it.
        /// </summary>
        private bool m_dirty;
        /// <summary>
        /// Output buffer, created on the first rebuild and then reused; its arrays are replaced
        /// only when their shape changes.
        /// </summary>
        private VertexBuffer m_morpher;
        /// <summary>
        /// Accumulator reused by every morph_array call, holding one int per component in fixed
        /// point with 8 fractional bits.
        /// </summary>
        private Support.ResizableList<int> m_scratch = new Support.ResizableList<int>();

        /// <summary>
        /// Reads the base mesh first, then the number of targets, one shared-resource buffer per
        /// target, and finally the weight array.
        /// </summary>
        internal override void ReadContent(ContentReader input)
        {
            base.ReadContent(input);
            int length = ((BinaryReader) input).ReadInt32();
            this.morphTargets = new MorphTarget[length];
            for (int i = 0; i < length; i++)
            {
                MorphTarget target = new MorphTarget();
                this.morphTargets[i] = target;
                // The shared buffer can arrive after this method returns, so the callback fills in
                // the MorphTarget object captured for this loop step.
                input.ReadSharedResource<VertexBuffer>(res => target.Buffer = res);
            }
            this.morphWeights = input.ReadObject<float[]>();
        }

        internal MorphingMesh()
        {
            this.morphTargets = null;
            this.morphWeights = null;
            this.m_morpher = null;
            this.m_dirty = true;
        }

        public MorphingMesh(VertexBuffer basemesh, VertexBuffer[] targets, IndexBuffer submesh, Appearance appearance) : base(basemesh, submesh, appearance)
        {
            this.setMorphTargets(targets);
        }

        public MorphingMesh(VertexBuffer basemesh, VertexBuffer[] targets, IndexBuffer[] submeshes, Appearance[] appearances) : base(basemesh, submeshes, appearances)
        {
            this.setMorphTargets(targets);
        }

        /// <summary>
        /// Array.Clone is shallow, so the copy shares the MorphTarget objects and their buffers. It
        /// gets its own weights and its own morph cache.
        /// </summary>
        internal MorphingMesh(MorphingMesh original) : base(original)
        {
            this.morphTargets = (MorphTarget[]) original.morphTargets.Clone();
            this.morphWeights = (float[]) original.morphWeights.Clone();
            this.m_morpher = null;
            this.m_dirty = true;
        }

        /// <summary>
        /// Every weight starts at zero, so the first rebuild reproduces the base mesh.
        /// </summary>
        private void setMorphTargets(VertexBuffer[] targets)
        {
            int length = targets.Length;
            this.morphTargets = new MorphTarget[length];
            this.morphWeights = new float[length];
            for (int i = 0; i < length; i++)
            {
                this.morphTargets[i] = new MorphTarget(targets[i]);
            }
            this.m_morpher = null;
            this.m_dirty = true;
        }

        public VertexBuffer getMorphTarget(int index)
        {
            return this.morphTargets[index].Buffer;
        }

        public int getMorphTargetCount()
        {
            return this.morphTargets.Length;
        }

        /// <summary>
        /// Copies one weight per target from the caller's array; a shorter array throws, and extra
        /// entries are ignored.
        /// </summary>
        public void setWeights(float[] weights)
        {
            for (int i = 0; i < this.morphWeights.Length; i++)
            {
                this.morphWeights[i] = weights[i];
            }
            this.m_dirty = true;
        }

        /// <summary>
        /// Fills the first getMorphTargetCount entries of the caller's array, which must be at
        /// least that long.
        /// </summary>
        public void getWeights(float[] weights)
        {
            for (int i = 0; i < this.morphWeights.Length; i++)
            {
                weights[i] = this.morphWeights[i];
            }
        }

        internal override VertexBuffer GetActiveVertexBuffer(bool allow_updates)
        {
            // When the cache is clean, the buffer from the last rebuild is returned unchanged.
            if (this.m_dirty)
            {
                VertexBuffer vertexBuffer = this.getVertexBuffer();
                if (vertexBuffer.getPositions() == null)
                {
                    throw new InvalidOperationException("getVertexBuffer().getPositions() == null");
                }
                if (this.m_morpher == null)
                {
                    this.m_morpher = new VertexBuffer();
                }
                // morph_color writes into m_morpher, so it must run after m_morpher has been
                // created above.
                this.morph_color();
                Support.Vector scale_bias;
                // Positions keep the base buffer's scale and bias, because the morph works on the
                // raw stored integers.
                vertexBuffer.getDefaultPositionScaleBias(out scale_bias);
                this.m_morpher.setPositions(this.morph_array(VertexBuffer.WhichData.POSITIONS), vertexBuffer.getDefaultPositionScale(), ref scale_bias);
                this.m_morpher.setNormals(this.morph_array(VertexBuffer.WhichData.NORMALS));
                this.m_morpher.setColors(this.morph_array(VertexBuffer.WhichData.COLORS));
                // Only texture units 0 and 1 are morphed, so i never reaches the default branch.
                for (int i = 0; i < 2; i++)
                {
                    VertexBuffer.WhichData tex;
                    switch (i)
                    {
                        case 0:
                            tex = VertexBuffer.WhichData.TEXCOORDS0;
                            break;

                        case 1:
                            tex = VertexBuffer.WhichData.TEXCOORDS1;
                            break;

                        default:
                            tex = VertexBuffer.WhichData.TEXCOORDS_NULL;
                            break;
                    }
                    // Each texture unit keeps its own scale and bias from the base buffer.
                    vertexBuffer.getDefaultTextureCoordinateScaleBias(i, out scale_bias);
                    this.m_morpher.setTextureCoordinates(i, this.morph_array(tex), vertexBuffer.getDefaultTextureCoordinateScale(i), ref scale_bias);
                }
                this.m_dirty = false;
            }
            return this.m_morpher;
        }

        /// <summary>
        /// Each channel becomes base + Σ weight × (target − base), with each term truncated to an
        /// int, and the result is clamped to 0..255. For example, base R 100 and target R 200 at
        /// weight 0.5 give 150. Two such targets at weight 1 give 300, which clamps to 255.
        /// </summary>
        private void morph_color()
        {
            Color color;
            this.getVertexBuffer().getDefaultColor(out color);
            int r = color.R;
            int g = color.G;
            int b = color.B;
            int a = color.A;
            for (int i = 0; i < this.morphTargets.Length; i++)
            {
                float morphWeight = this.morphWeights[i];
                // Zero-weight targets are skipped, so their buffers are not read.
                if (morphWeight != 0f)
                {
                    Color color2;
                    this.morphTargets[i].Buffer.getDefaultColor(out color2);
                    r += (int) (((color2.R - color.R) * morphWeight));
                    g += (int) (((color2.G - color.G) * morphWeight));
                    b += (int) (((color2.B - color.B) * morphWeight));
                    a += (int) (((color2.A - color.A) * morphWeight));
                }
            }
            if (r < 0)
            {
                r = 0;
            }
            else if (r > 0xff)
            {
                r = 0xff;
            }
            if (g < 0)
            {
                g = 0;
            }
            else if (g > 0xff)
            {
                g = 0xff;
            }
            if (b < 0)
            {
                b = 0;
            }
            else if (b > 0xff)
            {
                b = 0xff;
            }
            if (a < 0)
            {
                a = 0;
            }
            else if (a > 0xff)
            {
                a = 0xff;
            }
            this.m_morpher.setDefaultColor(r, g, b, a);
        }

        private VertexArray morph_array(VertexBuffer.WhichData data)
        {
            VertexArray vertexArray = this.getVertexBuffer().getArray(data);
            if (vertexArray != null)
            {
                // With no targets, or when the first target lacks this array, the base array is
                // returned as it is and becomes shared with m_morpher.
                if ((this.morphTargets.Length <= 0) || (this.morphTargets[0].Buffer.getArray(data) == null))
                {
                    return vertexArray;
                }
                int element_size = vertexArray.ReadComponentType();
                int components = vertexArray.ReadComponentCount();
                int vertexCount = vertexArray.ReadVertexCount();
                int vertexComponentCount = vertexCount * components;
                // Signed components are shifted into unsigned range before weighting: the offset
                // is 128 for 8-bit components and 32768 for 16-bit ones. Colors use offset 0.
                int offset = (data == VertexBuffer.WhichData.COLORS) ? 0 : (1 << (element_size * 8 - 1));
                // Sizes the scratch list to one int per component and zeroes it before
                // accumulation.
                this.m_scratch.SetCount(vertexComponentCount);
                System.Array.Clear(this.m_scratch.GetStorage(), 0, this.m_scratch.Count);
                float weightSum = 0f;
                for (int i = 0; i < this.morphTargets.Length; i++)
                {
                    float morphWeight = this.morphWeights[i];
                    if (morphWeight != 0f)
                    {
                        VertexArray array = this.morphTargets[i].Buffer.getArray(data);
                        if (array == null)
                        {
                            throw new InvalidOperationException();
                        }
                        if (array.ReadComponentType() != element_size)
                        {
                            throw new InvalidOperationException();
                        }
                        if (array.ReadComponentCount() != components)
                        {
                            throw new InvalidOperationException();
                        }
                        if (array.ReadVertexCount() != vertexCount)
                        {
                            throw new InvalidOperationException();
                        }
                        // A target that shares the base array adds nothing, and its weight is left
                        // out of weightSum. The base keeps that share in the final step.
                        if (object.ReferenceEquals(vertexArray, array))
                        {
                            continue;
                        }
                        weightSum += morphWeight;
                        this.morph_accumulate(array, vertexComponentCount, morphWeight, offset, element_size);
                    }
                }
                // The base gets the remaining weight. For example, target weights 0.3 and 0.5
                // leave 0.2 for the base, and weights summing above 1 give the base a negative
                // share.
                if (weightSum != 1f)
                {
                    this.morph_accumulate(vertexArray, vertexComponentCount, 1f - weightSum, offset, element_size);
                }
                VertexArray morphed = this.m_morpher.getArray(data);
                // Reuses the previous output array only when its vertex count, component count and
                // type still match; otherwise a new array is allocated.
                if (((morphed == null) || (morphed.ReadVertexCount() != vertexCount)) || ((morphed.ReadComponentCount() != components) || (morphed.ReadComponentType() != element_size)))
                {
                    morphed = new VertexArray(vertexCount, components, element_size);
                }
                // Writes the accumulated values back with clamping; the last argument is true only
                // for colors.
                morphed.SetComponentsClamped(0, vertexCount, this.m_scratch.GetStorage(), data == VertexBuffer.WhichData.COLORS);
                return morphed;
            }
            // When the base has no such array, every target must lack it too, and null is
            // returned.
            for (int j = 0; j < this.morphTargets.Length; j++)
            {
                VertexArray array4 = this.morphTargets[j].Buffer.getArray(data);
                if (array4 != null)
                {
                    throw new InvalidOperationException();
                }
            }
            return vertexArray;
        }

        /// <summary>
        /// Adds weight × value for n components into the scratch list. Each component is offset
        /// into unsigned range, masked to its width and shifted left 8, and the weighted offset
        /// num3 is subtracted back. For example, an 8-bit −2 with offset 128 becomes 126, then
        /// 32256 after the shift; at weight 0.5 that gives 16128 − 16384 = −256, which is −1.0 with
        /// 8 fractional bits.
        /// </summary>
        private void morph_accumulate(VertexArray src, int n, float morphWeight, int offset, int element_size)
        {
            int num;
            int num2;
            float num3 = (int) ((offset << 8) * morphWeight);
            // An element_size of 1 reads 8-bit components; any other size reads 16-bit ones.
            if (element_size != 1)
            {
                short[] numArray = src.GetComponents16Array();
                for (num2 = 0; num2 < n; num2++)
                {
                    num = ((numArray[num2] + offset) & 0xffff) << 8;
                    this.m_scratch[num2] += (int) (((int) (num * morphWeight)) - num3);
                }
            }
            else
            {
                sbyte[] numArray2 = src.GetComponents8Array();
                for (num = 0; num < n; num++)
                {
                    num2 = ((numArray2[num] + offset) & 0xff) << 8;
                    this.m_scratch[num] += (int) (((int) (num2 * morphWeight)) - num3);
                }
            }
        }

        internal override int GetLocalUpdateTime(int time, int validity)
        {
            // Folds each target buffer into the result through Object3D.MinUpdateTime, starting
            // from the mesh's own value.
            int num = base.GetLocalUpdateTime(time, validity);
            for (int i = 0; i < this.morphTargets.Length; i++)
            {
                num = Object3D.MinUpdateTime(this.morphTargets[i].Buffer, time, validity, num);
            }
            return num;
        }

        internal override void ApplyTrackValues(int component, float[] data)
        {
            int num = component;
            // Component 0x10a is not passed to the base class, and every call marks the morph
            // dirty.
            if (num != 0x10a)
            {
                base.ApplyTrackValues(component, data);
            }
            this.m_dirty = true;
        }

        internal new float[] ClearModified()
        {
            // Returns the live weights array, not a copy.
            return this.morphWeights;
        }

        internal override Object3D CreateCopy()
        {
            return new MorphingMesh(this);
        }

        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();
            // Target buffers advance their tracks together with the mesh.
            for (int i = 0; i < this.morphTargets.Length; i++)
            {
                this.morphTargets[i].Buffer.AdvanceTracks();
            }
        }

        internal override void AppendFields(StringBuilder stringBuilder)
        {
            // Writes each target's header and weight before the inherited fields.
            stringBuilder.Append("MorphTargets:{");
            for (int i = 0; i < this.morphTargets.Length; i++)
            {
                stringBuilder.Append(' ');
                stringBuilder.Append("{ VertexBuffer:");
                Object3D.AppendObjectHeader(stringBuilder, this.morphTargets[i].Buffer);
                stringBuilder.Append(" Weight:");
                stringBuilder.Append(this.morphWeights[i]);
                stringBuilder.Append(" }");
            }
            stringBuilder.Append(" }");
            stringBuilder.Append(' ');
            base.AppendFields(stringBuilder);
        }

        internal override bool VisitReferences(Object3D.IObject3DVisitor visitor)
        {
            // Stops at the first target the visitor rejects; otherwise the targets are visited
            // before the base references.
            for (int i = 0; i < this.morphTargets.Length; i++)
            {
                if (!visitor.Visit(this.morphTargets[i].Buffer))
                {
                    return false;
                }
            }
            return base.VisitReferences(visitor);
        }

        /// <summary>
        /// Holder object, so a target's buffer can be set after creation by the shared-resource
        /// callback in ReadContent.
        /// </summary>
        internal sealed class MorphTarget
        {
            /// <summary>
            /// Serialized as a shared resource, so the content pipeline writes this buffer as a
            /// reference rather than inline.
            /// </summary>
            [ContentSerializer(SharedResource=true)]
            public VertexBuffer Buffer;

            public MorphTarget()
            {
                this.Buffer = null;
            }

            public MorphTarget(VertexBuffer vb)
            {
                this.Buffer = vb;
            }
        }
    }
}
