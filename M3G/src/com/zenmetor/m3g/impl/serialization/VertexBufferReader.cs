/*
 * Deserializes this namespace's VertexBuffer through ReaderHelpers.ReadWithActivator, which is
 * given only the content reader, so any existingInstance passed in is never reused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class VertexBufferReader : ContentTypeReader<VertexBuffer>
    {
        protected override VertexBuffer Read(ContentReader input, VertexBuffer existingInstance)
        {
            return ReaderHelpers.ReadWithActivator<VertexBuffer>(input);
        }
    }
}
