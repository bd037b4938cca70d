/*
 * Deserializes a Light from XNA content through ReaderHelpers.ReadWithActivator, given only the
 * reader, so any existingInstance passed in is never reused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class LightReader : ContentTypeReader<Light>
    {
        protected override Light Read(ContentReader input, Light existingInstance)
        {
            return ReaderHelpers.ReadWithActivator<Light>(input);
        }
    }

}
