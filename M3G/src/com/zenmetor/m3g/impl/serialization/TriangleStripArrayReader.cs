/*
 * Deserializes a TriangleStripArray by handing the content reader to ReaderHelpers.ReadWithFactory
 * together with a lambda that constructs a new TriangleStripArray; the existingInstance argument
 * is never used.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class TriangleStripArrayReader : ContentTypeReader<TriangleStripArray>
    {
        protected override TriangleStripArray Read(ContentReader input, TriangleStripArray existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<TriangleStripArray>(input, () => new TriangleStripArray());
        }
    }
}
