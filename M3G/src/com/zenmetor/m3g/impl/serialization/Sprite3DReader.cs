/*
 * Deserializes a Sprite3D by giving ReaderHelpers.ReadWithFactory the content reader and a lambda
 * that constructs a new Sprite3D; the existingInstance argument goes unused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class Sprite3DReader : ContentTypeReader<Sprite3D>
    {
        protected override Sprite3D Read(ContentReader input, Sprite3D existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<Sprite3D>(input, () => new Sprite3D());
        }
    }
}
