/*
 * Deserializes a World from XNA content through ReaderHelpers.ReadWithActivator; the helper
 * receives only the reader, so existingInstance is never reused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class WorldReader : ContentTypeReader<World>
    {
        protected override World Read(ContentReader input, World existingInstance)
        {
            return ReaderHelpers.ReadWithActivator<World>(input);
        }
    }
}
