using com.zenmetor.shared;
using Microsoft.Xna.Framework.Audio;
using Xunit;

namespace Tests.Graphics
{
    // Runs beside the game's tests, which come first (GameFirst): MonoGame shuts OpenAL down when a game ends.
    [Collection("Game")]
    public class MediaPlayerTest
    {
        // Sound events end with Stop or the sound switch; a vibration runs down with HandleUpdate.
        [Fact]
        public void SoundAndVibrationEventsFollowTheirSwitches()
        {
            ICMediaPlayer player = ICMediaPlayer.GetInstance();
            player.SetSoundEnabled(true);
            player.SetVibrationEnabled(true);
            CMedia media = new CMedia(new SoundEffect(new byte[22050 * 2], 22050, AudioChannels.Mono));

            uint looped = player.Play(media, 1);
            uint once = player.Play(media, 0, 0);
            Assert.True(looped != 0 && once != 0 && looped != once);
            Assert.True(player.IsPlaying(looped));
            player.Stop(once);
            Assert.False(player.IsPlaying(once));
            player.SetSoundEnabled(false);
            Assert.False(player.IsPlaying(looped));
            Assert.Equal(0u, player.Play(media, 0));
            player.SetSoundEnabled(true);

            uint vibration = player.Vibrate(100, 0);
            player.HandleUpdate(60);
            Assert.True(player.IsVibrating(vibration));
            player.PauseVibrate();
            player.HandleUpdate(60);
            Assert.True(player.IsVibrating(vibration));
            player.ResumeVibrate();
            player.HandleUpdate(60);
            Assert.False(player.IsVibrating(vibration));
        }
    }
}
