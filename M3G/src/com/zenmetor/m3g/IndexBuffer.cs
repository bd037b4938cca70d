/*
 * Abstract base for index data in the scene graph. It adds a serialized highest vertex index to
 * Object3D and reads that value after the base content. On each track advance it pushes the
 * subclass's indices to the engine's graphics device.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.m3g.impl.engine;

namespace com.zenmetor.m3g
{
    public abstract class IndexBuffer : Object3D
    {
        /// <summary>
        /// Highest vertex index the stored indices reference; it stays zero until a subclass or
        /// ReadContent sets it.
        /// </summary>
        [ContentSerializer(ElementName = "MaxIndex")]
        internal uint MaxIndex;

        internal override void ReadContent(ContentReader reader)
        {
            base.ReadContent(reader);

            MaxIndex = reader.ReadUInt32();
        }

        internal IndexBuffer()
            : base()
        {
            MaxIndex = 0;
        }

        internal IndexBuffer(IndexBuffer source)
            : base((Object3D)source)
        {
            MaxIndex = source.MaxIndex;
        }

        internal override void AdvanceTracks()
        {
            base.AdvanceTracks();

            UploadToDevice(Engine.GetGraphicsDevice());
        }

        public abstract int getIndexCount();
        public abstract void getIndices(int[] indices);
        internal abstract void UploadToDevice(GraphicsDevice device);
        internal abstract void Draw(GraphicsDevice device, Effect effect);

        internal uint GetMaxIndex()
        {
            return MaxIndex;
        }
    }
}
