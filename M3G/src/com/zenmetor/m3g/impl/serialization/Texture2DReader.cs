/*
 * Deserializes this namespace's Texture2D by giving ReaderHelpers.ReadWithFactory the content
 * reader and a lambda constructing a new Texture2D; existingInstance is ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class Texture2DReader : ContentTypeReader<Texture2D>
    {
        protected override Texture2D Read(ContentReader input, Texture2D existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<Texture2D>(input, () => new Texture2D());
        }
    }
}
