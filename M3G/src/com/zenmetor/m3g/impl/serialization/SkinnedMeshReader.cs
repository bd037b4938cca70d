/*
 * Deserializes a SkinnedMesh by giving ReaderHelpers.ReadWithFactory the content reader and a
 * lambda that constructs a new SkinnedMesh; existingInstance goes unused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class SkinnedMeshReader : ContentTypeReader<SkinnedMesh>
    {
        protected override SkinnedMesh Read(ContentReader input, SkinnedMesh existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<SkinnedMesh>(input, () => new SkinnedMesh());
        }
    }
}
