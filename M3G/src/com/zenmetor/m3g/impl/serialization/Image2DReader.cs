/*
 * Deserializes an Image2D by handing the content reader to ReaderHelpers.ReadWithFactory with a
 * lambda that constructs a new Image2D; existingInstance is ignored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class Image2DReader : ContentTypeReader<Image2D>
    {
        protected override Image2D Read(ContentReader input, Image2D existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<Image2D>(input, () => new Image2D());
        }
    }
}
