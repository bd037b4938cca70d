/*
 * Registers one content reader per scene object type. Each reader ignores any existing instance
 * and returns an object built by ReaderHelpers, so every type shares the same layout: a boolean,
 * then an external path or an inline body.
 */
namespace com.zenmetor.m3g.impl.serialization
{
    using com.zenmetor.m3g;
    using Microsoft.Xna.Framework.Content;

    internal sealed class AnimationControllerReader : ContentTypeReader<AnimationController>
    {
        protected override AnimationController Read(ContentReader input, AnimationController existingInstance)
        {
            // existingInstance is never used, so each read produces a fresh controller or one
            // loaded from an external file.
            return Support.ReaderHelpers.ReadWithActivator<AnimationController>(input);
        }
    }

    internal sealed class AnimationTrackReader : ContentTypeReader<AnimationTrack>
    {
        protected override AnimationTrack Read(ContentReader input, AnimationTrack existingInstance)
        {
            // AnimationTrack is built through a factory lambda rather than the new() constraint
            // the other readers use, and both paths read the same layout.
            return Support.ReaderHelpers.ReadWithFactory<AnimationTrack>(input, () => { return new AnimationTrack(); });
        }
    }

    internal sealed class AppearanceReader : ContentTypeReader<Appearance>
    {
        protected override Appearance Read(ContentReader input, Appearance existingInstance)
        {
            // Appearance qualifies for ReadWithActivator through its public parameterless
            // constructor, which gives the new instance its id before ReadContent fills its
            // fields.
            return Support.ReaderHelpers.ReadWithActivator<Appearance>(input);
        }
    }

    internal sealed class BackgroundReader : ContentTypeReader<Background>
    {
        protected override Background Read(ContentReader input, Background existingInstance)
        {
            return Support.ReaderHelpers.ReadWithActivator<Background>(input);
        }
    }

    internal sealed class CameraReader : ContentTypeReader<Camera>
    {
        protected override Camera Read(ContentReader input, Camera existingInstance)
        {
            return Support.ReaderHelpers.ReadWithActivator<Camera>(input);
        }
    }

    internal sealed class CompositingModeReader : ContentTypeReader<CompositingMode>
    {
        protected override CompositingMode Read(ContentReader input, CompositingMode existingInstance)
        {
            return Support.ReaderHelpers.ReadWithActivator<CompositingMode>(input);
        }
    }

    internal sealed class FogReader : ContentTypeReader<Fog>
    {
        protected override Fog Read(ContentReader input, Fog existingInstance)
        {
            return Support.ReaderHelpers.ReadWithActivator<Fog>(input);
        }
    }
}
