/*
 * Deserializes a PolygonMode from XNA content through ReaderHelpers.ReadWithActivator; the helper
 * sees only the reader, so existingInstance is never reused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class PolygonModeReader : ContentTypeReader<PolygonMode>
    {
        protected override PolygonMode Read(ContentReader input, PolygonMode existingInstance)
        {
            return ReaderHelpers.ReadWithActivator<PolygonMode>(input);
        }
    }
}
