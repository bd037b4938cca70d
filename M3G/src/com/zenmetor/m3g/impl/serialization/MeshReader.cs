/*
 * Deserializes a Mesh by passing the content reader and a lambda that constructs a new Mesh to
 * ReaderHelpers.ReadWithFactory; existingInstance is ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class MeshReader : ContentTypeReader<Mesh>
    {
        protected override Mesh Read(ContentReader input, Mesh existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<Mesh>(input, () => new Mesh());
        }
    }
}
