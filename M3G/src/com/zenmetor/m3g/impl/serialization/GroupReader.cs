/*
 * Deserializes a Group from XNA content by passing the reader to ReaderHelpers.ReadWithActivator;
 * existingInstance is ignored, so it is never reused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class GroupReader : ContentTypeReader<Group>
    {
        protected override Group Read(ContentReader input, Group existingInstance)
        {
            return ReaderHelpers.ReadWithActivator<Group>(input);
        }
    }
}
