/*
 * Deserializes a MorphingMesh by passing the content reader plus a lambda constructing a new
 * MorphingMesh to ReaderHelpers.ReadWithFactory; the existingInstance argument is never used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class MorphingMeshReader : ContentTypeReader<MorphingMesh>
    {
        protected override MorphingMesh Read(ContentReader input, MorphingMesh existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<MorphingMesh>(input, () => new MorphingMesh());
        }
    }
}
