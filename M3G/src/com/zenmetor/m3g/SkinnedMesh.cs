/*
 * Skins a mesh on the CPU. Each vertex takes up to two weighted bone influences, and vertices that
 * share the same pair share one blended matrix. That matrix is quantized to 16.16 fixed point, so
 * 8-bit or 16-bit source positions and normals can be transformed into a second vertex buffer of
 * 16-bit values. Influences come from addTransform or ReadContent and are stored as records that
 * point into a list of bone nodes, while the skeleton is kept as the mesh's first child.
 * getVertices builds the per-vertex blend table on demand, and ClearModified marks the blends
 * whose bones moved. GetActiveVertexBuffer then refreshes bone and blend matrices, picks one
 * shared quantization scale, reskins only dirty blends and publishes the output with the inverse
 * of that scale.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Support;

namespace com.zenmetor.m3g
{
    /// <summary>
    /// Besides the vertex buffer and appearances inherited from Mesh, an instance owns its skeleton
    /// as its first child and a separate VertexBuffer that receives the skinned output.
    /// </summary>
    public class SkinnedMesh : Mesh
    {
        /*
         * Public Methods
         */

        public Group getSkeleton()
        {
            // setSkeleton puts the skeleton in the first-child position, and this just casts that
            // child back. With no children the result is null.
            return (Group)FirstChild();
        }

        /// <summary>
        /// Registers an influence of weight over a run of vertices and captures the bind pose for
        /// its bone. The bone is found or appended through getBoneTransformIndex, which also marks
        /// it. The record's own position in boneData is what VertexBlend slots refer to.
        /// </summary>
        public void addTransform(Node bone, int weight, int firstVertex, int numVertices)
        {
            // The bone must be the skeleton itself or one of its descendants, so both the marking
            // walk and the mesh-to-bone transform stay inside this mesh's subtree.
            if (bone != getSkeleton() && !bone.HasAncestor(getSkeleton()))
            {
                throw new ArgumentException("bone");
            }

            // Zero and negative weights are refused, so totalWeight in getVertices is positive
            // whenever a vertex has at least one influence.
            if (weight <= 0)
            {
                throw new ArgumentOutOfRangeException("weight");
            }

            if (numVertices <= 0)
            {
                throw new ArgumentOutOfRangeException("numVertices");
            }

            // The last vertex must fit below 0xFFFF, because 0xFFFF marks an empty blend slot and
            // vertex indices are stored as ushort.
            if (firstVertex < 0 || firstVertex + numVertices >= ushort.MaxValue)
            {
                throw new ArgumentOutOfRangeException("firstVertex");
            }

            // An existing entry is reused when the same node was added before, so several
            // influences can share one BoneEntry and one bind pose.
            int boneIndex = getBoneTransformIndex(bone);

            boneData.Add(new BoneInfluence(weight, firstVertex, numVertices, boneIndex));

            // BoneEntry is a class, so writing through transform updates the entry held in bones.
            BoneEntry transform = bones[boneIndex];

            // This captures the bind pose: the transform from the mesh to the bone at the moment
            // the influence is added.
            Node.GetTransformBetween(this, bone, out transform.BoneTransform);
            transform.BoneTransform.SetAffine();

            // For example, firstVertex 10 with 5 vertices covers 10 through 14, and 14 replaces
            // boneData_maxIndex only if it is higher.
            ushort lastVertex = (ushort)(firstVertex + numVertices - 1);

            if (lastVertex > boneData_maxIndex)
            {
                boneData_maxIndex = lastVertex;
            }

            // Forces per-vertex blends to be rebuilt on next use, because the new influence may
            // change any vertex in its range.
            boneIndex_v_initialized = false;
            skinnedVBDirty = true;
        }

        /// <summary>
        /// Copies the bind transform that addTransform or AdvanceTracks captured for the bone. If
        /// the node lies in the skeleton but has no entry in bones, the loop finds nothing and
        /// transform is left as it was.
        /// </summary>
        public void getBoneTransform(Node bone, Transform transform)
        {
            if (bone != getSkeleton() && !bone.HasAncestor(getSkeleton()))
            {
                throw new ArgumentException("bone");
            }

            int c = bones.Count;

            for (int i = 0; i < c; ++i)
            {
                BoneEntry boneTransform = bones[i];

                if (boneTransform.BoneNode == bone)
                {
                    transform.Matrix = boneTransform.BoneTransform;
                    return;
                }
            }
        }

        /// <summary>
        /// Counts the vertex slots that reference bone after the two-per-vertex limit is applied,
        /// and can also list them. Each match writes the vertex index and its normalized weight at
        /// the next position. A vertex appears twice only if both of its slots point to influences
        /// on this bone.
        /// </summary>
        public int getBoneVertices(Node bone,
                                   int[] indices,
                                   float[] weights)
        {
            if (bone != getSkeleton() && !bone.HasAncestor(getSkeleton()))
            {
                throw new ArgumentException("bone");
            }

            int numRefs = 0;
            
            // This builds the blend tables first, so that boneIndex_v and boneRef_v cover every
            // vertex.
            getVertices();

            int ipos = 0;

            int numVertices = getVertexBuffer().getVertexCount();

            for (int i = 0; i < numVertices; ++i)
            {
                // boneIndex_v maps the vertex to its shared blend, whose two slots hold indices
                // into boneData or 0xFFFF when empty. Vertices without influence point to blend 0,
                // whose slots are both empty, so they add nothing.
                VertexBlend boneRef = boneRef_v.Get(boneIndex_v.Get(i));

                for (int j = 0; j < 2; ++j)
                {
                    int b = boneRef.BoneIndices[j];

                    if (b == 0xFFFF)
                    {
                        continue;
                    }

                    BoneInfluence data = boneData[b];
                    // Matching is by node identity through the record's BoneIndex, so influences
                    // added separately for the same node all count.
                    BoneEntry boneTransform = bones[data.BoneIndex];

                    if (boneTransform.BoneNode == bone)
                    {
                        ++numRefs;
                        
                        // When either array is null, only the count is returned. The length checks
                        // run only as entries are written.
                        if (indices != null && weights != null)
                        {
                            if (indices.Length < numRefs)
                            {
                                throw new ArgumentException("indices.Length");
                            }
                            
                            if (weights.Length < numRefs)
                            {
                                throw new ArgumentException("weights.Length");
                            }
                            
                            indices[ipos] = i;
                            // The weight is normalized by the vertex's total weight, so the values
                            // returned for a vertex add up to 1 across its two slots.
                            weights[ipos] = boneRef.WeightScale * data.Weight;

                            ++ipos;
                        }
                    }
                }
            }

            return numRefs;
        }

        /*
         * friends and internal
         */

        internal override void ReadContent(ContentReader input)
        {
            // Reads the bone list and the influence records that follow the Mesh data. Unlike
            // addTransform, this path neither marks bone nodes nor captures bind poses, so each
            // BoneTransform stays identity until AdvanceTracks recaptures it.
            base.ReadContent(input);

            // One delegate is created and reused for every bone. addBoneNode appends in the order
            // the nodes arrive.
            Action<Node> onBoneNode = addBoneNode;

            int boneCount = input.ReadInt32();

            for (int i = 0; i < boneCount; ++i)
            {
                // Bones must be read before the influence records, because each record's BoneIndex
                // points into this list.
                input.ReadSharedResource<Node>(onBoneNode);
            }

            int boneDataCount = input.ReadInt32();

            for (int i = 0; i < boneDataCount; ++i)
            {
                // The weight is read as 32 bits, while the vertex range and bone index are read as
                // 16 bits, matching the widths of BoneInfluence's fields.
                int weight = input.ReadInt32();
                int firstVertex = input.ReadUInt16();
                int numVertices = input.ReadUInt16();
                int boneIndex = input.ReadUInt16();

                boneData.Add(new BoneInfluence(weight, firstVertex, numVertices, boneIndex));
            }

            // The highest covered vertex index is taken as stored and is not recomputed from the
            // records.
            boneData_maxIndex = input.ReadUInt32();
        }

        /// <summary>
        /// Leaves the mesh without a skeleton or influences. getVertices skips building tables
        /// until a skeleton is present.
        /// </summary>
        internal SkinnedMesh()
        {
        }

        /// <summary>
        /// Builds a single-submesh skinned mesh and attaches skeleton as its first child.
        /// Influences are added afterwards through addTransform.
        /// </summary>
        public SkinnedMesh(VertexBuffer vertices,
                           IndexBuffer submesh,
                           Appearance appearance,
                           Group skeleton)
            : base(vertices, submesh, appearance)
        {
            setSkeleton(skeleton);
        }

        /// <summary>
        /// Same as the single-submesh form, with one index buffer per appearance passed to Mesh.
        /// </summary>
        public SkinnedMesh(VertexBuffer vertices,
                           IndexBuffer[] submeshes,
                           Appearance[] appearances,
                           Group skeleton)
            : base(vertices, submeshes, appearances)
        {
            setSkeleton(skeleton);
        }

        /// <summary>
        /// Duplicates the skeleton and rebuilds every influence against the duplicate, so the new
        /// mesh's bones come from the copied hierarchy.
        /// </summary>
        internal SkinnedMesh(SkinnedMesh obj)
            : base(obj)
        {
            Group skeleton = obj.getSkeleton();
            
            // The skeleton copy is detached so that setSkeleton accepts it as a root and makes it
            // this mesh's first child.
            Group skeleton_dup = (Group)skeleton.duplicate();
            
            skeleton_dup.Detach();
            
            setSkeleton(skeleton_dup);
            
            // These are the source's lists. This instance's own boneData starts empty and is
            // filled only through the addTransform calls below.
            List<BoneInfluence> boneData = obj.boneData;
            
            int bdc = boneData.Count;
            
            for (int i = 0; i < bdc; ++i)
            {
                // Each influence is re-bound to the matching node in the copied skeleton, and
                // addTransform re-captures its bind pose.
                Node transformNode = FindCounterpart(obj.bones[obj.boneData[i].BoneIndex].BoneNode,
                                                     obj.getSkeleton(),
                                                     getSkeleton());

                int weight = obj.boneData[i].Weight;
                int firstVertex = obj.boneData[i].FirstVertex;
                int numVertices = obj.boneData[i].VertexCount;
                
                // Replaying the records in source order keeps the copy's boneData indices equal to
                // the original's.
                addTransform(transformNode,
                             weight,
                             firstVertex,
                             numVertices);
            }
        }

        private void setSkeleton(Group skeleton)
        {
            // The skeleton must be an unparented root that is not above this mesh, otherwise
            // attaching the mesh would form a cycle.
            if (skeleton.Parent() != null || skeleton.IsAncestorOf(this))
            {
                throw new ArgumentException("skeleton");
            }

            // The skeleton becomes this mesh's first child, and getSkeleton depends on that
            // position.
            skeleton.AddChild(this, false);
        }

        /// <summary>
        /// Returns the skinned vertex buffer, recomputing it only when skinnedVBDirty is set, or
        /// when normals are requested and have not been built yet. The steps run in a fixed order:
        /// blend tables, position transform, blend matrices with their shared scale, positions,
        /// then normals. The per-blend Dirty flags are cleared only at the very end, so every
        /// skinning step still sees which blends changed.
        /// </summary>
        internal override VertexBuffer GetActiveVertexBuffer(bool isBufferVolatile)
        {
            // A rebuilt table sets skinnedVBDirty, so a fresh table always leads into the
            // recompute below.
            getVertices();
            
            // Normals are only rebuilt when the caller says the buffer is volatile. Non-volatile
            // calls reskin positions only.
            if (skinnedVBDirty || (!skinnedNormalsInitialized && isBufferVolatile != false))
            {
                VertexBuffer origVB = getVertexBuffer();

                VertexArray origVA = origVB.getPrimaryArray();

                // Skinning needs source positions to transform.
                if (origVA == null)
                {
                    throw new InvalidOperationException();
                }

                /*
                 * Check whether the static VertexBuffer needs to be
                 * (re)initialized.
                 */
                
                if (skinnedVB == null || skinnedVB.getPrimaryArray() == null)
                {
                    // Only the missing pieces are created. An existing skinnedVB that merely lost
                    // its primary array keeps its other arrays.
                    if (skinnedVB == null)
                    {
                        skinnedVB = new VertexBuffer();
                    }
                    
                    // The output array has the source's vertex and component counts with 2-byte
                    // components, so the 16-bit skinned values fit.
                    VertexArray staticVA = new VertexArray(origVA.ReadVertexCount(),
                                                           origVA.ReadComponentCount(),
                                                           2);

                    Vector bias;
                    
                    origVB.getPositionBias(out bias);

                    skinnedVB.setPrimaryArray(staticVA,
                                              origVB.getDefaultPositionScale(),
                                              ref bias);

                    // Colors and texture coordinates are set from the source buffer's arrays with
                    // their scale and bias, because skinning changes only positions and normals.
                    skinnedVB.setColors(origVB.getColors());

                    for (int i = 0; i < 2; ++i)
                    {
                        VertexArray origArray = origVB.getVertexArray(i);

                        if (origArray != null)
                        {
                            origVB.getTexCoordBias(i, out bias);
                            skinnedVB.setArray(i, origArray, origVB.getDefaultTextureCoordScale(i), ref bias);
                        }
                    }
                }

                Color color;
                // The default color is refreshed on every recompute, unlike the arrays above,
                // which are set only when the output buffer is first built.
                origVB.getDefaultColor(out color);
                
                skinnedVB.setDefaultColor(ref color);

                VertexArray staticPositions = skinnedVB.getPrimaryArray();

                Vector positionBias;
                
                origVB.getPositionBias(out positionBias);
                
                // A change in source scale or bias here marks every blend dirty, so all vertices
                // are requantized.
                updatePositionTransform(origVB.getDefaultPositionScale(), ref positionBias);

                // The largest source component bounds how far any blended coordinate can reach.
                updateFixedPointMatrices(origVA.ComputeMaxMagnitude());

                // Only vertices whose blend is Dirty are rewritten. The other vertices keep their
                // earlier values in staticPositions.
                skinPositionsX(staticPositions, origVA);

                /*
                 * Initialization and update of normals
                 */
                
                float positionScale = 1.0f / boneData_minScale;

                // The array was rewritten in place, so it is flagged as changed.
                staticPositions.MarkDirty();

                // A change in output scale means the published vertex buffer changed shape, so the
                // node is marked dirty further down.
                bool genSkinningPose = !(skinnedVB.getDefaultPositionScale() == positionScale);
   
                Vector zeroBias = Vector.Zero;
                
                // The stored shorts are model coordinates multiplied by boneData_minScale, and the
                // source bias is already inside the fixed matrices. Publishing with scale
                // 1/boneData_minScale and zero bias therefore yields model units. For example,
                // with boneData_minScale 4000 a stored 4000 reads back as 1.0.
                skinnedVB.setPrimaryArray(staticPositions,
                                          positionScale,
                                          ref zeroBias);
                
                VertexArray origNormals = origVB.getNormals();
                
                // A source buffer without normals skips all normal work, and
                // skinnedNormalsInitialized keeps its value.
                if (origNormals != null)
                {
                    if (isBufferVolatile)
                    {
                        origSkinNormalLengths.SetCount(origNormals.ReadVertexCount());
                        
                        skinnedNormalsInitialized = true;
                        
                        VertexArray staticNormals = skinnedVB.getNormals();
                        
                        // The normal output array is created on first use with the source's counts
                        // and 16-bit components, and is reused afterwards.
                        if (staticNormals == null)
                        {
                            staticNormals = new VertexArray(origNormals.ReadVertexCount(), origNormals.ReadComponentCount(), 2);
                            skinnedVB.setNormals(staticNormals);
                        }
                        
                        // For example, normals reaching 32767 against positions reaching 1000 give
                        // a matrix shift of 6, because 32767>>5 is 1023 and 32767>>6 is 511.
                        int normalsShiftAmount = 0;

                        int origVAlength = origVA.ComputeMaxMagnitude();
                        
                        int origNormalsLength = origNormals.ComputeMaxMagnitude();

                        // The matrix is shifted right until the normal magnitude no longer exceeds
                        // the position magnitude, so normals stay inside the range that the
                        // position scale was sized for.
                        while ((origNormalsLength >> normalsShiftAmount) > origVAlength)
                        {
                            ++normalsShiftAmount;
                        }

                        int skinnedNormalsShiftAmount = 0;

                        // Small normals are shifted left until the next doubling would reach the
                        // position magnitude. For example, a normal of 127 against positions of
                        // 1000 gives a shift of 2, because 127<<3 = 1016 is not below 1000.
                        while ((origNormalsLength << (skinnedNormalsShiftAmount + 1)) < origVAlength)
                        {
                            ++skinnedNormalsShiftAmount;
                        }

                        // Normals use the same fixed matrices as positions, without translation,
                        // with the matrix shifted down and the source shifted up by these amounts.
                        skinNormalsX(staticNormals,
                                     origNormals,
                                     normalsShiftAmount,
                                     skinnedNormalsShiftAmount);

                        staticNormals.MarkDirty();

                        // All normals are now current, so NormalsDirty is cleared on every blend,
                        // including blends that were already clean and were skipped.
                        for (int i = 0; i < boneRef_v.Count; ++i)
                        {
                            VertexBlend boneRef = boneRef_v.Get(i);

                            boneRef.NormalsDirty = false;
                        }
                    }
                }

                // Cleared before the per-blend flags, so later calls return the cached buffer
                // until ClearModified, addTransform, AdvanceTracks or a table rebuild sets it
                // again.
                skinnedVBDirty = false;

                if (genSkinningPose)
                {
                    MarkDirty();
                }

                // Dirty is cleared last because both skinPositionsX and skinNormalsX use it to
                // choose which vertices to rewrite.
                for (int i = 0; i < boneRef_v.Count; ++i)
                {
                    VertexBlend boneRef = boneRef_v.Get(i);

                    boneRef.Dirty = false;
                }
            }

            return skinnedVB;
        }

        /// <summary>
        /// Builds the two blend tables: boneRef_v holds each distinct pair of influences once, and
        /// boneIndex_v maps every vertex to its entry. It does nothing once built, or while there
        /// is no position array or skeleton. addTransform and AdvanceTracks clear
        /// boneIndex_v_initialized to force a rebuild.
        /// </summary>
        private void getVertices()
        {
            VertexArray positions = null;
            
            VertexBuffer vertexBuffer = getVertexBuffer();
            
            if (vertexBuffer != null)
            {
                positions = vertexBuffer.getPrimaryArray();
            }

            if (!boneIndex_v_initialized && positions != null && getSkeleton() != null)
            {
                int numVertices = vertexBuffer.getVertexCount();

                // Slot 0 is reserved for the unskinned identity blend. Vertices with no influence
                // point at it, and setBoneRefX starts its search at 1 so it never reuses it.
                boneRef_v.SetCount(0);
                
                VertexBlend nullRef = new VertexBlend();

                boneRef_v.Add(nullRef);
                
                boneIndex_v.SetCount(numVertices);
                
                // Every vertex starts at blend 0 before its own references are found.
                Array.Clear(boneIndex_v.GetStorage(), 0, boneIndex_v.Count);

                // The static two-slot array receives the kept influence indices for the current
                // vertex and is overwritten on each iteration.
                ushort[] boneData = ushortTemp;

                for (ushort svertex = 0; svertex < numVertices; ++svertex)
                {
                    // At most two references come back, held in the first nreferences slots of the
                    // scratch array.
                    int nreferences = findBoneReferences(svertex, boneData);

                    int totalWeight = 0;

                    VertexBlend bref = new VertexBlend();

                    for (int i = 0; i < nreferences; ++i)
                    {
                        ushort j = boneData[i];

                        BoneInfluence boneData_j = this.boneData[j];

                        // Error-check values as conservatively as possible.
                        
                        if (boneData_j.FirstVertex >= numVertices)
                        {
                            throw new InvalidOperationException();
                        }
                        
                        if (boneData_j.VertexCount == 0 ||
                            boneData_j.FirstVertex + boneData_j.VertexCount > numVertices)
                        {
                            throw new InvalidOperationException();
                        }
                        
                        // Slots past nreferences keep the 0xFFFF that the VertexBlend constructor
                        // put there, which marks them empty.
                        bref.BoneIndices[i] = j;
                        totalWeight += boneData_j.Weight;
                    }

                    if (totalWeight > 0)
                    {
                        // Weights are normalized per vertex. For example, weights of 3 and 1 give
                        // a scale of 1/4, so the blend factors are 0.75 and 0.25.
                        bref.WeightScale = 1.0f / totalWeight;
                    }

                    // A new blend starts dirty so it gets matrices on the next update. If it
                    // equals an existing blend it is discarded and the existing index is used
                    // instead.
                    bref.Dirty = true;
                    bref.NormalsDirty = true;

                    if (nreferences > 0)
                    {
                        // Vertices with an equal pair of bone and weight share one blend, so each
                        // distinct blend is computed and quantized only once.
                        boneIndex_v[(int)svertex] = setBoneRefX(bref);
                    }
                    else
                    {
                        boneIndex_v[(int)svertex] = (ushort)0;
                    }
                }

                // After a rebuild, the blends need matrices, the output must be reskinned, and
                // normals must be rebuilt on the next volatile request.
                boneIndex_v_initialized = true;
                skinTransformsDirty = true;
                skinnedVBDirty = true;
                skinnedNormalsInitialized = false;
            }
        }

        /// <summary>
        /// Scans every influence record for those whose range covers svertex and writes up to two
        /// of their indices into bones, returning how many were kept. For example, with weights 5,
        /// 2 and 7 covering a vertex, the first two fill the slots, and 7 then replaces the 2
        /// because it is heavier, leaving 5 and 7. Every record is validated on each call, so cost
        /// grows with vertices times records.
        /// </summary>
        private int findBoneReferences(ushort svertex, ushort[] bones)
        {
            int numRefs = 0;
            int weight = 0;

            VertexBuffer vertexBuffer = getVertexBuffer();

            int numVertices = vertexBuffer.getVertexCount();

            ushort numBoneData = (ushort)boneData.Count;

            for (ushort j = 0; j < numBoneData; ++j)
            {
                BoneInfluence bone = boneData[j];

                // Any influence range that falls outside the buffer makes every vertex lookup
                // fail, not just the vertices inside that range.
                if (bone.FirstVertex >= numVertices)
                {
                    throw new InvalidOperationException();
                }
                
                if (bone.VertexCount == 0 || bone.FirstVertex + bone.VertexCount > numVertices)
                {
                    throw new InvalidOperationException();
                }

                // The range is half-open: FirstVertex 10 with VertexCount 5 covers vertices 10
                // through 14.
                if (bone.FirstVertex <= svertex && svertex < bone.FirstVertex + bone.VertexCount)
                {
                    int ri = -1;
                    
                    // Each vertex keeps at most two influences. A third influence replaces the
                    // lighter of the two kept ones, but only if it is heavier than that lighter
                    // one.
                    if (numRefs < 2)
                    {
                        ri = numRefs++;
                    }
                    else
                    {
                        for (int k = 0; k < 2; ++k)
                        {
                            // Because ri is -1 on the first pass, slot 0 is always taken first,
                            // and then slot 1 if its weight is lower.
                            if (ri < 0 || boneData[bones[k]].Weight < boneData[bones[ri]].Weight)
                            {
                                ri = k;
                            }
                        }

                        // On an equal weight the newcomer is dropped, so earlier records win ties.
                        if (boneData[bones[ri]].Weight >= bone.Weight)
                        {
                            ri = -1;
                        }
                    }
                    
                    if (ri != -1)
                    {
                        bones[ri] = j;

                        if (weight < bone.Weight)
                        {
                            weight = bone.Weight;
                        }
                    }
                }
            }
            
            return numRefs;
        }

        /// <summary>
        /// Rebuilds positionTransform from the source buffer's scale and bias only when either
        /// differs from the previous call, comparing the bias approximately. This transform is
        /// multiplied into every blend matrix, so a change marks all blends dirty.
        /// </summary>
        private void updatePositionTransform(float scale,
                                             ref Vector bias)
        {
            if (scale != positionScale_prev || !bias.ApproxEquals(ref positionBias_prev))
            {
                this.skinTransformsDirty = true;

                this.positionScale_prev = scale;

                positionBias_prev = bias;

                // Starts from identity, applies a uniform scale and then a translation by the
                // bias, replacing the earlier value.
                positionTransform = Transform2.Identity;

                positionTransform.ScaleUniform(positionScale_prev);

                positionTransform.TranslateBy(ref positionBias_prev);

                for (int i = 0; i < boneRef_v.Count; ++i)
                {
                    boneRef_v.Get(i).Dirty = true;
                    boneRef_v.Get(i).NormalsDirty = true;
                }
            }
        }

        /// <summary>
        /// Computes the blend matrix for one entry of boneRef_v when it is dirty, from the bones'
        /// skinning transforms. It leaves Dirty set, so the later steps still treat the blend as
        /// changed.
        /// </summary>
        private void genBoneRef(int boneReferenceIdx)
        {
            getVertices();

            if (boneRef_v.Get(boneReferenceIdx).Dirty)
            {
                // Blend 0 serves vertices without influence and uses identity, so those vertices
                // receive only the position scale and bias applied below.
                if (boneReferenceIdx == 0)
                {
                    boneRef_v.Get(boneReferenceIdx).BlendMatrix = Transform2.Identity;
                }
                else
                {
                    VertexBlend boneRef = boneRef_v.Get(boneReferenceIdx);

                    BoneInfluence firstBone = boneData[boneRef.BoneIndices[0]];

                    // The bone's SkinTransform is recomputed first, but only if its entry is
                    // marked dirty.
                    genBoneTransform(firstBone);

                    boneRef.BlendMatrix = bones[firstBone.BoneIndex].SkinTransform;

                    // With a single influence the bone transform is used unscaled, which means its
                    // weight is effectively normalized to 1.
                    if (boneRef.BoneIndices[0] != 0xFFFF && boneRef.BoneIndices[1] != 0xFFFF)
                    {
                        // For example, weights 2 and 6 give WeightScale 1/8, so the first bone's
                        // transform is scaled by 0.25 and the second by 0.75 before they are
                        // added.
                        boneRef.BlendMatrix.ScaleUniform(boneRef.WeightScale * firstBone.Weight);
                        for (int j = 1; j < 2; ++j)
                        {
                            int k = boneRef.BoneIndices[j];

                            if (k == 0xFFFF)
                            {
                                break;
                            }

                            BoneInfluence boneData_k = boneData[k];

                            genBoneTransform(boneData_k);

                            Transform2 skinToModelTransform = bones[boneData_k.BoneIndex].SkinTransform;

                            skinToModelTransform.ScaleUniform(boneRef.WeightScale * boneData_k.Weight);

                            // The scaled matrices are summed element by element, which blends the
                            // two bone transforms linearly.
                            boneRef.BlendMatrix += skinToModelTransform;
                        }

                        // The sum of weighted matrices is forced back to affine, because scaling
                        // also scaled the homogeneous row and column.
                        boneRef.BlendMatrix.SetAffine();
                    }
                }

                // Applying the position scale and bias after blending lets the source shorts or
                // bytes be fed in directly.
                boneRef_v.Get(boneReferenceIdx).BlendMatrix *= positionTransform;

                // Cleared as soon as any blend is regenerated. ClearModified,
                // updatePositionTransform and table rebuilds set it again.
                skinTransformsDirty = false;
            }
        }

        /// <summary>
        /// For example, a blend using records 3 and 7 equals one using records 4 and 7 when records
        /// 3 and 4 share weight and bone. Slots are compared position by position, so a swapped
        /// pair does not match, while two empty slots always do.
        /// </summary>
        private bool blendsEqual(VertexBlend first, VertexBlend second)
        {
            bool equal = true;

            for (int i = 0; i < 2 && equal; ++i)
            {
                ushort a = first.BoneIndices[i];
                ushort b = second.BoneIndices[i];

                // Two blend slots match when they hold the same influence index, or when two
                // distinct influences have the same weight and the same bone.
                equal = equal && (a == b ||
                                  (a != 0xFFFF && b != 0xFFFF &&
                                   boneData[a].Weight == boneData[b].Weight &&
                                   boneData[a].BoneIndex == boneData[b].BoneIndex));
            }

            return equal;
        }

        /// <summary>
        /// Returns the index of an existing blend equal to boneRef, or appends boneRef and returns
        /// its new index. The linear search makes table building proportional to vertices times
        /// distinct blends.
        /// </summary>
        private ushort setBoneRefX(VertexBlend boneRef)
        {
            ushort count = (ushort)boneRef_v.Count;

            for (ushort i = 1; i < count; ++i)
            {
                if (blendsEqual(boneRef_v.Get(i), boneRef))
                {
                    return i;
                }
            }

            boneRef_v.Add(boneRef);

            return count;
        }

        /// <summary>
        /// Carries node movement into the skinning state. Bones with a modified node on the path to
        /// the mesh are marked first, then blends using any marked bone are marked, and finally the
        /// output is flagged. The upward walk ends at this mesh and casts every node it passes to
        /// Transformable.
        /// </summary>
        internal void ClearModified()
        {
            for (int i = 0; i < bones.Count; ++i)
            {
                // A bone is stale if any transformable between it and this mesh was modified.
                for (Node node = bones[i].BoneNode; node != this; node = node.Parent())
                {
                    if (((Transformable)node).IsModified())
                    {
                        bones[i].IsDirty = true;
                        break;
                    }
                }
            }

            for (int i = 0; i < boneRef_v.Count; ++i)
            {
                VertexBlend boneRef = boneRef_v.Get(i);

                for (int j = 0; j < 2; ++j)
                {
                    ushort k = boneRef.BoneIndices[j];

                    if (k == 0xFFFF)
                    {
                        break;
                    }

                    if (bones[boneData[k].BoneIndex].IsDirty)
                    {
                        boneRef.Dirty = true;
                        boneRef.NormalsDirty = true;
                        skinTransformsDirty = true;
                        break;
                    }
                }
            }

            // This must run after the bone scan above, because that scan is what sets
            // skinTransformsDirty.
            skinnedVBDirty = skinnedVBDirty || skinTransformsDirty;
            // Set unconditionally, so normals are rebuilt on the next volatile request even when
            // no bone moved.
            skinnedNormalsInitialized = false;
        }

        /// <summary>
        /// Recomputes a bone's skinning transform only when its entry is dirty. ClearModified and
        /// the BoneEntry constructors are what set IsDirty.
        /// </summary>
        private void updateBoneEntry(BoneEntry bone)
        {
            if (bone.IsDirty)
            {
                Node node = bone.BoneNode;

                // Bone-to-mesh times the bind-pose inverse stored in BoneTransform gives the
                // skinning transform for this bone.
                Node.GetTransformBetween(node, this, out bone.SkinTransform);

                bone.SkinTransform *= bone.BoneTransform;

                bone.IsDirty = false;

                // Clearing the modified flags up the chain stops ClearModified from marking this
                // bone again until something moves.
                for (; node != this; node = node.Parent())
                {
                    ((Transformable)node).ClearModified();
                }
            }
        }

        /// <summary>
        /// Several influence records on the same bone share one entry, so after the first refresh
        /// the others find it clean.
        /// </summary>
        private void genBoneTransform(BoneInfluence bone)
        {
            updateBoneEntry(bones[bone.BoneIndex]);
        }

        /// <summary>
        /// Regenerates every dirty blend matrix and measures how far each can move a coordinate. It
        /// then shrinks the shared scale if needed and converts the affected matrices to 16.16
        /// fixed point. maxMagnitude is the largest component of the source positions.
        /// </summary>
        private void updateFixedPointMatrices(int maxMagnitude)
        {
            // Reset on each call, so it covers only the blends regenerated now. Clean blends were
            // sized for an earlier scale, which is never smaller than the current one.
            boneData_maxExtent = 0f;

            for (int i = 0; i < boneRef_v.Count; ++i)
            {
                VertexBlend boneRef = boneRef_v.Get(i);

                if (boneRef.Dirty)
                {
                    genBoneRef(i);

                    // The three bounds below repeat the same estimate for X, Y and Z, each using
                    // one column of the matrix.
                    Matrix matrix = boneRef.BlendMatrix.Matrix;

                    // This is the largest magnitude the transformed X can reach: the sum of the
                    // absolute column terms times the largest source coordinate, plus the
                    // translation.
                    float extent = (Math.Abs(matrix.M11) + Math.Abs(matrix.M21) + Math.Abs(matrix.M31)) * maxMagnitude + Math.Abs(matrix.M41);

                    if (extent > boneData_maxExtent)
                    {
                        // The 25% padding leaves headroom so that small bone movements on later
                        // frames do not need a new scale straight away.
                        boneData_maxExtent = extent * 1.25f;
                    }

                    extent = (Math.Abs(matrix.M12) + Math.Abs(matrix.M22) + Math.Abs(matrix.M32)) * maxMagnitude + Math.Abs(matrix.M42);

                    if (extent > boneData_maxExtent)
                    {
                        boneData_maxExtent = extent * 1.25f;
                    }

                    extent = (Math.Abs(matrix.M13) + Math.Abs(matrix.M23) + Math.Abs(matrix.M33)) * maxMagnitude + Math.Abs(matrix.M43);

                    if (extent > boneData_maxExtent)
                    {
                        boneData_maxExtent = extent * 1.25f;
                    }
                }
            }

            bool scaleChanged = false;

            // With no dirty blends the extent stays 0 and the scale is left alone.
            if (boneData_maxExtent != 0f)
            {
                // The blended positions are stored as 16-bit shorts, so the scale maps the largest
                // padded extent to 32000, just inside the short range. For example, an extent of 8
                // gives 4000 units per model unit.
                float scale = 32000f / boneData_maxExtent;

                // The scale only ever shrinks. Once it shrinks, every blend must be requantized,
                // including the clean ones, because all of them share this scale.
                if (scale < boneData_minScale)
                {
                    boneData_minScale = scale;
                    scaleChanged = true;
                }
            }

            for (int i = 0; i < boneRef_v.Count; ++i)
            {
                VertexBlend boneRef = boneRef_v.Get(i);

                if (boneRef.Dirty || scaleChanged)
                {
                    // 65536 turns the float matrix into 16.16 fixed point, and the skinning
                    // routines undo it with ">> 16". Adding 0.5 before the cast rounds positive
                    // values to the nearest integer, while negative values are still truncated
                    // toward zero.
                    float fixedScale = boneData_minScale * 65536f;

                    // For example, with a source scale of 0.001, an identity bone and
                    // boneData_minScale 4000, M11 is 0.001 and FixedM11 becomes 262144. A source x
                    // of 1000 then gives 262144000 >> 16 = 4000, which the published scale of
                    // 1/4000 turns back into 1.0.
                    Matrix matrix = boneRef.BlendMatrix.Matrix;

                    boneRef.FixedM11 = (int)(matrix.M11 * fixedScale + 0.5f);
                    boneRef.FixedM12 = (int)(matrix.M12 * fixedScale + 0.5f);
                    boneRef.FixedM13 = (int)(matrix.M13 * fixedScale + 0.5f);
                    boneRef.FixedM21 = (int)(matrix.M21 * fixedScale + 0.5f);
                    boneRef.FixedM22 = (int)(matrix.M22 * fixedScale + 0.5f);
                    boneRef.FixedM23 = (int)(matrix.M23 * fixedScale + 0.5f);
                    boneRef.FixedM31 = (int)(matrix.M31 * fixedScale + 0.5f);
                    boneRef.FixedM32 = (int)(matrix.M32 * fixedScale + 0.5f);
                    boneRef.FixedM33 = (int)(matrix.M33 * fixedScale + 0.5f);
                    boneRef.FixedM41 = (int)(matrix.M41 * fixedScale + 0.5f);
                    boneRef.FixedM42 = (int)(matrix.M42 * fixedScale + 0.5f);
                    boneRef.FixedM43 = (int)(matrix.M43 * fixedScale + 0.5f);

                    // This forces every requantized blend to be reskinned in skinPositionsX and
                    // skinNormalsX, even when only the shared scale changed.
                    boneRef.Dirty = true;
                    boneRef.NormalsDirty = true;
                }
            }
        }

        /// <summary>
        /// Writes skinned 16-bit positions for every vertex whose blend is Dirty, reading the
        /// source as 8-bit or 16-bit components. Source and output share one offset that grows by
        /// three per vertex, so both arrays are taken as three components per vertex.
        /// </summary>
        private void skinPositionsX(VertexArray positions_out,
                                    VertexArray source_positions)
        {
            int numVertices = getVertexBuffer().getVertexCount();

            // Ensures the blend tables exist before they are indexed by vertex.
            ushort[] boneIndex_v = getBoneVertexReferencesX();
            
            // The raw storage arrays are used directly in the per-vertex loops.
            VertexBlend[] boneRef_v = this.boneRef_v.GetStorage();
            
            short[] positions_out_elements = positions_out.GetComponents16Array();
            
            int positions_out_index = 0;

            // Component type 1 selects the sbyte path, and any other type is read as shorts.
            if (source_positions.ReadComponentType() == 1)
            {
                sbyte[] positions_elements = source_positions.GetComponents8Array();
                
                for (int i = 0; i < numVertices; ++i)
                {
                    int boneRef = boneIndex_v[i];

                    if (boneRef_v[boneRef].Dirty)
                    {
                        boneRef_v[boneRef].SkinPositionBytes(positions_out_index,
                                                             positions_elements,
                                                             positions_out_elements);
                    }

                    positions_out_index += 3;
                }
            }
            else
            {
                short[] positions_elements = source_positions.GetComponents16Array();
                
                for (int i = 0; i < numVertices; ++i)
                {
                    int boneRef = boneIndex_v[i];

                    if (boneRef_v[boneRef].Dirty)
                    {
                        boneRef_v[boneRef].SkinPositionShorts(positions_out_index,
                                                              positions_elements,
                                                              positions_out_elements);
                    }

                    positions_out_index += 3;
                }
            }
        }

        /// <summary>
        /// Follows the same walk as skinPositionsX, but rewrites a vertex when its blend is Dirty
        /// or only NormalsDirty, passing the shifts chosen in GetActiveVertexBuffer to the scaled
        /// routines.
        /// </summary>
        private void skinNormalsX(VertexArray normals_out,
                                  VertexArray normals,
                                  int matrixShift,
                                  int sourceShift)
        {
            int numVertices = getVertexBuffer().getVertexCount();
            
            ushort[] boneIndex_v = getBoneVertexReferencesX();
            
            VertexBlend[] boneRef_v = this.boneRef_v.GetStorage();

            short[] normals_out_elements = normals_out.GetComponents16Array();
            int normals_out_index = 0;

            if (normals.ReadComponentType() == 1)
            {
                sbyte[] normals_elements = normals.GetComponents8Array();
                
                for (int i = 0; i < numVertices; ++i)
                {
                    int boneRef = boneIndex_v[i];

                    if (boneRef_v[boneRef].Dirty || this.boneRef_v.Get(boneRef).NormalsDirty)
                    {
                        boneRef_v[boneRef].SkinPositionScaledBytes(normals_out_index,
                                                                   normals_elements,
                                                                   normals_out_elements,
                                                                   matrixShift,
                                                                   sourceShift);
                    }

                    normals_out_index += 3;
                }
            }
            else
            {
                short[] normals_elements = normals.GetComponents16Array();
                
                for (int i = 0; i < numVertices; ++i)
                {
                    int boneRef = boneIndex_v[i];

                    if (boneRef_v[boneRef].Dirty || this.boneRef_v.Get(boneRef).NormalsDirty)
                    {
                        boneRef_v[boneRef].SkinPositionScaledShorts(normals_out_index,
                                                                    normals_elements,
                                                                    normals_out_elements,
                                                                    matrixShift,
                                                                    sourceShift);
                    }

                    normals_out_index += 3;
                }
            }
        }

        /// <summary>
        /// Returns the per-vertex blend indices, building the tables first if needed.
        /// </summary>
        private ushort[] getBoneVertexReferencesX()
        {
            getVertices();
            
            return boneIndex_v.GetStorage();
        }

        /// <summary>
        /// Combines the Mesh result with the skeleton's through MinUpdateTime, the same way Group
        /// does for each of its children.
        /// </summary>
        internal override int GetLocalUpdateTime(int level, int view)
        {
            int result = base.GetLocalUpdateTime(level, view);

            result = Object3D.MinUpdateTime(FirstChild(), level, view, result);

            return result;
        }

        internal override Object3D CreateCopy()
        {
            return new SkinnedMesh(this);
        }

        /// <summary>
        /// Picks against the mesh through Mesh, then hands the same picking context to the
        /// skeleton, whose Group.Render visits each child with its own bounds transform.
        /// </summary>
        internal override void Render(PickingContext pickStack)
        {
            base.Render(pickStack);

            Node skeleton = getSkeleton();
            
            if (skeleton != null)
            {
                skeleton.Render(pickStack);
            }
        }

        /// <summary>
        /// After the base class advances animation, each bone's BoneTransform is recaptured from
        /// the current mesh-to-bone transform, the same way addTransform captures it.
        /// </summary>
        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();

            for (int i = 0; i < bones.Count; ++i)
            {
                BoneEntry boneTransform = bones[i];

                Node.GetTransformBetween(this, boneTransform.BoneNode, out boneTransform.BoneTransform);

                boneTransform.BoneTransform.SetAffine();
            }

            // Animated tracks may move bones, so the bind transforms and blend tables are
            // recaptured and rebuilt.
            boneIndex_v_initialized = false;

            skinnedVBDirty = true;
        }

        /// <summary>
        /// Writes the skeleton header and one block per influence record, with each record's
        /// BoneIndex resolved to its node, before the Mesh fields.
        /// </summary>
        internal override void AppendFields(StringBuilder sb)
        {
            sb.Append("Skeleton:");
            
            Object3D.AppendObjectHeader(sb, getSkeleton());

            sb.Append("\nBones:\n{");

            int boneDataCount = boneData.Count;
            
            for (int i = 0; i < boneDataCount; ++i)
            {
                sb.Append('\n');
                sb.Append("{\nTransformNode:");
                Object3D.AppendObjectHeader(sb, bones[boneData[i].BoneIndex].BoneNode);
                sb.Append("\nFirstVertex:");
                sb.Append(boneData[i].FirstVertex);
                sb.Append("\nVertexCount:");
                sb.Append(boneData[i].VertexCount);
                sb.Append("\nWeight:");
                sb.Append(boneData[i].Weight);
                sb.Append("\n}");
            }

            sb.Append("\n}");
            sb.Append('\n');

            base.AppendFields(sb);
        }

        /// <summary>
        /// Visits the skeleton first and returns false without visiting the Mesh references if the
        /// visitor stops.
        /// </summary>
        internal override bool VisitReferences(Object3D.IObject3DVisitor cb)
        {
            return cb.Visit(getSkeleton()) && base.VisitReferences(cb);
        }

        /*
         * Preserves future boneData order.
         * Defaults to identity transform.
         */

        private int getBoneTransformIndex(Node transformNode)
        {
            // Returns the index of transformNode in bones and appends a new entry when it is
            // absent. A new entry starts with identity transforms and IsDirty set, and
            // addTransform then writes the bind pose into it.
            int boneDataCount = bones.Count;

            for (int i = 0; i < boneDataCount; ++i)
            {
                if (bones[i].BoneNode == transformNode)
                {
                    return i;
                }
            }
            
            bones.Add(new BoneEntry(transformNode));

            // Marking the bone and its ancestors up to the skeleton makes Group.removeChild refuse
            // to detach nodes that skinning depends on.
            transformNode.SetMarked(true);
            
            Group skeleton = getSkeleton();
            
            // The walk relies on addTransform's check that the node is the skeleton or lies below
            // it. When the node is the skeleton itself, the loop body does not run.
            while (transformNode != skeleton)
            {
                transformNode = transformNode.Parent();
                
                transformNode.SetMarked(true);
            }
            
            // The old count is the index of the entry just appended.
            return boneDataCount;
        }

        /// <summary>
        /// Appends a bone read from content without checking for duplicates or marking any node.
        /// </summary>
        private void addBoneNode(Node boneNode)
        {
            bones.Add(new BoneEntry(boneNode));
        }

        /// <summary>
        /// One entry per bone node, in the order nodes were first added or read.
        /// BoneInfluence.BoneIndex indexes this list.
        /// </summary>
        [ContentSerializer(ElementName = "Bones")]
        private List<BoneEntry> bones = new List<BoneEntry>();
        
        /// <summary>
        /// Influence records in insertion order. VertexBlend.BoneIndices hold indices into this
        /// list.
        /// </summary>
        [ContentSerializer(ElementName = "BoneData")]
        private List<BoneInfluence> boneData = new List<BoneInfluence>();
        
        /// <summary>
        /// Highest vertex index covered by any influence, as updated by addTransform or read from
        /// content.
        /// </summary>
        [ContentSerializer(ElementName = "MaxIndex")]
        private uint boneData_maxIndex = 0;
        
        /// <summary>
        /// Shared quantization scale in stored units per model unit. Starting at float.MaxValue
        /// means the first measured extent always sets it, and afterwards it only decreases.
        /// </summary>
        private float boneData_minScale = float.MaxValue;
        
        /// <summary>
        /// Padded largest reach of the blends regenerated by the latest updateFixedPointMatrices
        /// call.
        /// </summary>
        private float boneData_maxExtent = 0f;
        
        /// <summary>
        /// Distinct blends, where entry 0 is the identity blend for vertices without influence.
        /// </summary>
        private ResizableList<VertexBlend> boneRef_v = new ResizableList<VertexBlend>();

        /// <summary>
        /// For each vertex, the index of its blend in boneRef_v.
        /// </summary>
        private ResizableList<ushort> boneIndex_v = new ResizableList<ushort>();

        /// <summary>
        /// False until getVertices builds the tables. addTransform and AdvanceTracks reset it.
        /// </summary>
        private bool boneIndex_v_initialized = false;
        
        /// <summary>
        /// Set when bone or position transforms change, so blend matrices must be regenerated.
        /// ClearModified folds it into skinnedVBDirty.
        /// </summary>
        private bool skinTransformsDirty = true;
        
        /// <summary>
        /// While set, GetActiveVertexBuffer recomputes the skinned output instead of returning the
        /// cached buffer.
        /// </summary>
        private bool skinnedVBDirty = true;

        /// <summary>
        /// Output buffer, created on the first recompute and reused afterwards.
        /// </summary>
        private VertexBuffer skinnedVB = null;

        /// <summary>
        /// Source scale and bias seen by the last updatePositionTransform call, kept to detect
        /// changes.
        /// </summary>
        private float positionScale_prev = 1.0f;
        
        private Vector positionBias_prev = Vector.Zero;
        
        /// <summary>
        /// Source scale and bias as one transform, multiplied into each blend matrix.
        /// </summary>
        private Transform2 positionTransform = Transform2.Identity;

        /// <summary>
        /// True once normals have been skinned for a volatile request. ClearModified and table
        /// rebuilds clear it.
        /// </summary>
        private bool skinnedNormalsInitialized = false;

        private ResizableList<Vector> origSkinNormalLengths = new ResizableList<Vector>();

        /// <summary>
        /// Two-slot scratch array filled by findBoneReferences. Being static, it is a single array
        /// used by all instances.
        /// </summary>
        static private ushort[] ushortTemp = new ushort[2];

        /*
         * BoneEntry class
         */

        private sealed class BoneEntry
        {
            /// <summary>
            /// Serialized as a shared resource rather than inline.
            /// </summary>
            [ContentSerializer(ElementName = "Node", SharedResource = true)]
            public Node BoneNode;

            /// <summary>
            /// Bind-pose transform from the mesh to the bone, captured by addTransform and
            /// AdvanceTracks and not serialized.
            /// </summary>
            [ContentSerializerIgnoreAttribute]
            public Transform2 BoneTransform;

            /// <summary>
            /// Current bone-to-mesh transform multiplied by BoneTransform, computed in
            /// updateBoneEntry.
            /// </summary>
            [ContentSerializerIgnoreAttribute]
            public Transform2 SkinTransform;

            /// <summary>
            /// While set, updateBoneEntry recomputes SkinTransform. New entries start dirty.
            /// </summary>
            [ContentSerializerIgnoreAttribute]
            public bool IsDirty;

            private BoneEntry()
            {
                this.BoneNode = null;
                this.BoneTransform = Transform2.Identity;
                this.SkinTransform = Transform2.Identity;
                this.IsDirty = true;
            }

            public BoneEntry(Node boneNode)
            {
                this.BoneNode = boneNode;
                this.BoneTransform = Transform2.Identity;
                this.SkinTransform = Transform2.Identity;
                this.IsDirty = true;
            }
        }

        /*
         * BoneInfluence class
         */

        private sealed class BoneInfluence
        {
            /// <summary>
            /// Relative weight, normalized in getVertices against the other influence kept for the
            /// same vertex.
            /// </summary>
            [ContentSerializer(ElementName = "Weight")]
            public int Weight;
            
            [ContentSerializer(ElementName = "Start")]
            public ushort FirstVertex;
            
            [ContentSerializer(ElementName = "Count")]
            public ushort VertexCount;
            
            [ContentSerializer(ElementName = "BoneIndex")]
            public ushort BoneIndex;

            private BoneInfluence()
            {
                this.Weight = 0;
                this.FirstVertex = 0;
                this.VertexCount = 0;
                this.BoneIndex = 0;
            }

            /// <summary>
            /// The vertex range and bone index are cast to ushort, so callers must keep them within
            /// that range. addTransform checks the vertex range before constructing.
            /// </summary>
            public BoneInfluence(int weight, int firstVertex, int numVertices, int transformIndex)
            {
                this.Weight = weight;
                this.FirstVertex = (ushort)firstVertex;
                this.VertexCount = (ushort)numVertices;
                this.BoneIndex = (ushort)transformIndex;
            }
        }

        /*
         * VertexBlend class
         */

        private sealed class VertexBlend
        {
            /// <summary>
            /// Up to two indices into boneData, with 0xFFFF marking an empty slot. Blend 0 keeps
            /// both slots empty.
            /// </summary>
            public ushort[] BoneIndices;
            // The blended skinning transform for all vertices that use this
            // combination of bones.
            public Transform2 BlendMatrix;
            /// <summary>
            /// Reciprocal of the summed weights of the filled slots, or 1 when no weight was added.
            /// </summary>
            public float WeightScale;

            // Whether these need to be regenerated.
            public bool Dirty;
            /// <summary>
            /// Dirty covers the matrix and positions, while NormalsDirty on its own means only
            /// normals need rewriting.
            /// </summary>
            public bool NormalsDirty;

            /*
             * Skinning transform matrix as 16.16 fixed point values.
             * Positions and normals get transformed by the same matrix.
             */

            public int FixedM11;
            public int FixedM12;
            public int FixedM13;
            public int FixedM21;
            public int FixedM22;
            public int FixedM23;
            public int FixedM31;
            public int FixedM32;
            public int FixedM33;
            /// <summary>
            /// M41 to M43 are the translation terms. The position routines add them after the
            /// products, and the normal routines leave them out.
            /// </summary>
            public int FixedM41;
            public int FixedM42;
            public int FixedM43;

            /// <summary>
            /// A new blend has empty slots, an identity matrix, a unit weight scale and both dirty
            /// flags set.
            /// </summary>
            public VertexBlend()
            {
                BoneIndices = new ushort[2];

                for (int i = 0; i < 2; ++i)
                {
                    BoneIndices[i] = 0xFFFF;
                }

                BlendMatrix = Transform2.Identity;
                WeightScale = 1.0f;
                Dirty = NormalsDirty = true;
            }

            /// <summary>
            /// Transforms one vertex at Offset, reading three sbyte components from source and
            /// writing three shorts at the same Offset in destination.
            /// </summary>
            public void SkinPositionBytes(int Offset,
                                          sbyte[] source,
                                          short[] destination)
            {
                int x = source[Offset];
                int y = source[Offset + 1];
                int z = source[Offset + 2];

                // In 16.16 fixed point, the product sum shifted right by 16 gives the output
                // short. The result is truncated to 16 bits if it goes beyond the short range.
                destination[Offset] = (short)((FixedM11 * x +
                                               FixedM21 * y +
                                               FixedM31 * z + FixedM41) >> 16);
                destination[Offset + 1] = (short)((FixedM12 * x +
                                                   FixedM22 * y +
                                                   FixedM32 * z + FixedM42) >> 16);
                destination[Offset + 2] = (short)((FixedM13 * x +
                                                   FixedM23 * y +
                                                   FixedM33 * z + FixedM43) >> 16);
            }

            /// <summary>
            /// Same arithmetic as SkinPositionBytes, with 16-bit source components.
            /// </summary>
            public void SkinPositionShorts(int Offset,
                                           short[] source,
                                           short[] destination)
            {
                int x = source[Offset];
                int y = source[Offset + 1];
                int z = source[Offset + 2];

                destination[Offset] = (short)((FixedM11 * x +
                                               FixedM21 * y +
                                               FixedM31 * z + FixedM41) >> 16);
                destination[Offset + 1] = (short)((FixedM12 * x +
                                                   FixedM22 * y +
                                                   FixedM32 * z + FixedM42) >> 16);
                destination[Offset + 2] = (short)((FixedM13 * x +
                                                   FixedM23 * y +
                                                   FixedM33 * z + FixedM43) >> 16);
            }

            public void SkinPositionScaledBytes(int Offset,
                                                sbyte[] source,
                                                short[] destination,
                                                int matrixShift,
                                                int sourceShift)
            {
                // Normals use no translation, so only the 3x3 part applies. The shifts set by
                // GetActiveVertexBuffer keep the products inside the int range.
                int x = source[Offset] << sourceShift;
                int y = source[Offset + 1] << sourceShift;
                int z = source[Offset + 2] << sourceShift;

                destination[Offset] = (short)(((FixedM11 >> matrixShift) * x +
                                               (FixedM21 >> matrixShift) * y +
                                               (FixedM31 >> matrixShift) * z) >> 16);
                destination[Offset + 1] = (short)(((FixedM12 >> matrixShift) * x  +
                                                   (FixedM22 >> matrixShift) * y  +
                                                   (FixedM32 >> matrixShift) * z) >> 16);
                destination[Offset + 2] = (short)(((FixedM13 >> matrixShift) * x +
                                                   (FixedM23 >> matrixShift) * y +
                                                   (FixedM33 >> matrixShift) * z) >> 16);
            }

            /// <summary>
            /// Same as SkinPositionScaledBytes, with 16-bit normal components.
            /// </summary>
            public void SkinPositionScaledShorts(int Offset,
                                                 short[] source,
                                                 short[] destination,
                                                 int matrixShift,
                                                 int sourceShift)
            {
                int x = source[Offset] << sourceShift;
                int y = source[Offset + 1] << sourceShift;
                int z = source[Offset + 2] << sourceShift;

                destination[Offset] = (short)(((FixedM11 >> matrixShift) * x +
                                               (FixedM21 >> matrixShift) * y +
                                               (FixedM31 >> matrixShift) * z) >> 16);
                destination[Offset + 1] = (short)(((FixedM12 >> matrixShift) * x  +
                                                   (FixedM22 >> matrixShift) * y  +
                                                   (FixedM32 >> matrixShift) * z) >> 16);
                destination[Offset + 2] = (short)(((FixedM13 >> matrixShift) * x +
                                                   (FixedM23 >> matrixShift) * y +
                                                   (FixedM33 >> matrixShift) * z) >> 16);
            }
        }
    }
}
