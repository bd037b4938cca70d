/*
 * Turns triangle strips into a 16-bit triangle-list index array, which it stores and draws. Strips
 * come either as consecutive vertex runs or as explicit index lists. Both public constructors
 * check their input, record MaxIndex and call BuildTriangleList, which replaces indexData with the
 * expanded list; ReadContent instead loads a stored array. Draw uploads on demand, binds the
 * buffer and draws once per effect pass, and Dispose releases the device buffer.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace com.zenmetor.m3g
{
    public class TriangleStripArray : IndexBuffer, IDisposable
    {
        [ContentSerializer(ElementName = "Indices")]
        private ushort[] indexData;

        private bool uploaded;
        private Microsoft.Xna.Framework.Graphics.IndexBuffer deviceIndexBuffer;

        internal override void ReadContent(ContentReader reader)
        {
            base.ReadContent(reader);

            // An element count comes first, then two bytes per index, low byte first; a count of
            // zero or less leaves indexData as it was.
            int len = reader.ReadInt32();

            if (len > 0)
            {
                byte[] bytes = reader.ReadBytes(len * sizeof(ushort));
                ushort[] array = new ushort[len];

                int bi = 0;

                for (int i = 0; i < len; i++)
                {
                    // For example, the bytes 0x34 then 0x12 give the index 0x1234.
                    ushort iValue = bytes[bi++];
                    iValue |= (ushort)(bytes[bi++] << 8);

                    array[i] = iValue;
                }

                indexData = array;
            }
        }

        ~TriangleStripArray() 
        { 
            Dispose(false); 
        }

        public void Dispose() 
        { 
            Dispose(true); 
            GC.SuppressFinalize(this); 
        }

        /// <summary>
        /// Only an explicit Dispose releases the device buffer, since the finalizer path touches no
        /// managed objects; clearing uploaded makes the next Draw upload again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (deviceIndexBuffer != null)
                {
                    deviceIndexBuffer.Dispose();
                    deviceIndexBuffer = null;
                }

                uploaded = false;
            }
        }


        internal TriangleStripArray()
        {
            indexData = null;
            uploaded = false;
            deviceIndexBuffer = null;
        }

        public TriangleStripArray(int firstIndex, int[] stripLengths)
        {
            if (firstIndex < 0)
            {
                throw new ArgumentOutOfRangeException("firstIndex");
            }

            if (stripLengths.Length < 1)
            {
                throw new ArgumentException("stripLengths.Length");
            }

            // The running total ends as firstIndex plus every strip length, and one less is the
            // last vertex used: firstIndex 10 with strips {3, 4} gives 16, which must fit in 16
            // bits.
            int value = firstIndex;
            indexData = null;

            for (int i = 0; i < stripLengths.Length; i++)
            {
                value += stripLengths[i];

                if (stripLengths[i] < 3)
                {
                    throw new ArgumentOutOfRangeException("stripLengths[" + i + "]");
                }
            }

            value--;

            if (value < 0 || value > 65535)
            {
                throw new ArgumentOutOfRangeException();
            }

            this.MaxIndex = (uint)value;
            this.BuildTriangleList(firstIndex, stripLengths);
            this.uploaded = false;
            this.deviceIndexBuffer = null;
        }

        public TriangleStripArray(int[] indices, int[] stripLengths)
        {
            indexData = new ushort[indices.Length];
            MaxIndex = 0;

            // Each index must fit in an unsigned 16-bit value, and MaxIndex is the largest of
            // every supplied index, even ones past the strips' total.
            for (int i = 0; i < indices.Length; i++)
            {
                if (indices[i] < 0 || indices[i] > 65535)
                {
                    throw new ArgumentOutOfRangeException();
                }

                if ((uint)indices[i] > MaxIndex)
                {
                    MaxIndex = (uint)indices[i];
                }

                indexData[i] = (ushort)indices[i];
            }

            int value = 0;

            for (int i = 0; i < stripLengths.Length; i++)
            {
                if (stripLengths[i] < 3)
                {
                    throw new ArgumentOutOfRangeException("stripLengths[" + i + "]");
                }

                value += stripLengths[i];
            }

            // The strips may use fewer indices than were supplied; BuildTriangleList drops the
            // rest.
            if (value > indices.Length)
            {
                throw new ArgumentException();
            }

            BuildTriangleList(0, stripLengths);
            uploaded = false;
            deviceIndexBuffer = null;
        }

        internal TriangleStripArray(TriangleStripArray source)
            : base((IndexBuffer)source)
        {
            // The copy shares the source's index array but builds its own device buffer on its
            // first upload.
            indexData = source.indexData;
            uploaded = false;
            deviceIndexBuffer = null;
        }

        /// <summary>
        /// A strip of n vertices yields n − 2 triangles of three indices each, so strips {3, 4}
        /// give 9 indices.
        /// </summary>
        private void BuildTriangleList(int firstIndex, int[] stripLengths)
        {
            int value = 0;

            for (int i = 0; i < stripLengths.Length; i++)
            {
                value += (stripLengths[i] - 2);
            }

            value *= 3;

            ushort[] array = new ushort[value];

            int j = 0;

            if (indexData == null)
            {
                for (int i = 0; i < stripLengths.Length; i++)
                {
                    int iValue = stripLengths[i];

                    for (int k = 2; k < iValue; k++)
                    {
                        // Odd k swaps the first two vertices so each triangle keeps the strip's
                        // winding: for firstIndex 10 and one strip of 4, k = 2 gives (10, 11, 12)
                        // and k = 3 gives (12, 11, 13).
                        int kValue = k % 2;

                        array[j++] = (ushort)(firstIndex + k - 2 + kValue);
                        array[j++] = (ushort)(firstIndex + k - 1 - kValue);
                        array[j++] = (ushort)(firstIndex + k);
                    }

                    firstIndex += iValue;
                }
            }
            else
            {
                // In explicit mode the parameter is ignored, and positions count from the start of
                // indexData, strip after strip.
                firstIndex = 0;

                for (int i = 0; i < stripLengths.Length; i++)
                {
                    int iValue = stripLengths[i];

                    for (int k = 2; k < iValue; k++)
                    {
                        int kValue = k % 2;

                        array[j++] = indexData[firstIndex + k - 2 + kValue];
                        array[j++] = indexData[firstIndex + k - 1 - kValue];
                        array[j++] = indexData[firstIndex + k];
                    }

                    firstIndex += iValue;
                }
            }

            // indexData is replaced, so from here on it holds the triangle list, not the strip
            // data.
            indexData = new ushort[value];

            for (int i = 0; i < value; i++)
            {
                indexData[i] = array[i];
            }
        }

        /// <summary>
        /// This counts triangle-list indices, for example 6 for one strip of 4, not the strip's
        /// vertex count.
        /// </summary>
        public override int getIndexCount()
        {
            return this.indexData.Length;
        }

        /// <summary>
        /// The caller's array must hold at least getIndexCount() elements, or an
        /// IndexOutOfRangeException is thrown.
        /// </summary>
        public override void getIndices(int[] indices)
        {
            for (int i = 0; i < this.indexData.Length; i++)
            {
                indices[i] = indexData[i];
            }
        }

        internal override void ApplyTrackValues(int property, float[] values) { }

        internal override Object3D CreateCopy()
        {
            return new TriangleStripArray(this);
        }

        internal override void UploadToDevice(GraphicsDevice device)
        {
            // The upload happens only when no live device buffer exists, so later changes to
            // indexData are not sent while that buffer lives.
            if (deviceIndexBuffer == null || deviceIndexBuffer.IsDisposed)
            {
                DynamicIndexBuffer dynBuffer = new DynamicIndexBuffer(device, IndexElementSize.SixteenBits, indexData.Length, BufferUsage.None);
                dynBuffer.SetData<ushort>(indexData, 0, indexData.Length, SetDataOptions.Discard);

                deviceIndexBuffer = dynBuffer;
            }

            uploaded = true;
        }

        internal override void Draw(GraphicsDevice device, Effect effect)
        {
            if (!uploaded)
            {
                UploadToDevice(device);
            }

            device.Indices = deviceIndexBuffer;

            EffectPassCollection passes = effect.CurrentTechnique.Passes;
            int count = passes.Count;

            for (int i = 0; i < count; i++)
            {
                passes[i].Apply();

                int primitiveCount = indexData.Length / 3;
                // The vertex range 0 to MaxIndex covers every referenced vertex, and each three
                // indices form one triangle.
                device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, (int)MaxIndex + 1, 0, primitiveCount);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        internal ushort[] GetMaxIndex()
        {
            return indexData;
        }
    }
}
