/*
 * Deserializes a Material from XNA content through ReaderHelpers.ReadWithActivator; the helper
 * receives only the reader, so existingInstance plays no part.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class MaterialReader : ContentTypeReader<Material>
    {
        protected override Material Read(ContentReader input, Material existingInstance)
        {
            return ReaderHelpers.ReadWithActivator<Material>(input);
        }
    }

}
