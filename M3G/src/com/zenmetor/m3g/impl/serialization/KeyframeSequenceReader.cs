/*
 * Deserializes a KeyframeSequence by handing the content reader to ReaderHelpers.ReadWithFactory
 * together with a lambda creating an empty KeyframeSequence; the existingInstance argument goes
 * unused.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Support;

namespace com.zenmetor.m3g.impl.serialization
{
    internal sealed class KeyframeSequenceReader : ContentTypeReader<KeyframeSequence>
    {
        protected override KeyframeSequence Read(ContentReader input, KeyframeSequence existingInstance)
        {
            return ReaderHelpers.ReadWithFactory<KeyframeSequence>(input, () => new KeyframeSequence());
        }
    }
}
