using Microsoft.Xna.Framework.Audio;

namespace com.zenmetor.shared
{
    /// <summary>
    /// A sound the media player can play.
    /// </summary>
    public class CMedia
    {
        public SoundEffect m_sound;

        public CMedia(SoundEffect sound)
        {
            m_sound = sound;
        }
    }
}
