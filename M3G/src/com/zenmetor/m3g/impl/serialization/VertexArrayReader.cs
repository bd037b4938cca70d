/*
 * Deserializes a VertexArray by giving ReaderHelpers.ReadWithFactory the content reader and a
 * lambda that constructs a new VertexArray; the existingInstance argument goes unused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class VertexArrayReader : ContentTypeReader<VertexArray>
    {
        protected override VertexArray Read(ContentReader input, VertexArray existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<VertexArray>(input, () => new VertexArray());
        }
    }
}
