using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;

namespace com.zenmetor.shared
{
    /// <summary>
    /// Plays sounds as events with ids (0 is no event) and keeps the sound and vibration switches.
    /// Volume runs from 0 to 10, the game's AppSettings.MAX_MEDIA_VOLUME. This machine has no
    /// vibrator: a vibration is only timed, so IsVibrating answers as the phone would.
    /// </summary>
    public class ICMediaPlayer
    {
        private const int MAX_VOLUME = 10;

        private static ICMediaPlayer m_instance;

        private Dictionary<uint, SoundEffectInstance> m_sounds = new Dictionary<uint, SoundEffectInstance>();
        private Dictionary<uint, int> m_vibrations = new Dictionary<uint, int>();   // id -> ms left
        private uint m_nextId = 1;
        private bool m_soundEnabled = true;
        private bool m_vibrationEnabled = true;
        private bool m_vibrationPaused;
        private int m_volume = MAX_VOLUME;

        public static ICMediaPlayer GetInstance()
        {
            if (m_instance == null)
                m_instance = new ICMediaPlayer();
            return m_instance;
        }

        /// <summary>
        /// Plays once, or looped when loops is not 0. Gives 0 while sound is switched off.
        /// </summary>
        public uint Play(CMedia media, byte loops, byte priority = 0)
        {
            if (!m_soundEnabled)
                return 0;
            SoundEffectInstance instance = media.m_sound.CreateInstance();
            instance.IsLooped = loops != 0;
            instance.Volume = (float)m_volume / MAX_VOLUME;
            instance.Play();
            m_sounds[m_nextId] = instance;
            return m_nextId++;
        }

        /// <summary>
        /// True until the sound has ended or been stopped; a paused sound is still playing.
        /// </summary>
        public bool IsPlaying(uint id)
        {
            SoundEffectInstance instance;
            return m_sounds.TryGetValue(id, out instance) && instance.State != SoundState.Stopped;
        }

        public bool IsPaused(uint id)
        {
            SoundEffectInstance instance;
            return m_sounds.TryGetValue(id, out instance) && instance.State == SoundState.Paused;
        }

        public void Stop(uint id)
        {
            SoundEffectInstance instance;
            if (m_sounds.TryGetValue(id, out instance))
            {
                instance.Stop();
                m_sounds.Remove(id);
            }
        }

        public void Stop()
        {
            foreach (SoundEffectInstance instance in m_sounds.Values)
                instance.Stop();
            m_sounds.Clear();
        }

        public void Pause(uint id)
        {
            SoundEffectInstance instance;
            if (m_sounds.TryGetValue(id, out instance) && instance.State == SoundState.Playing)
                instance.Pause();
        }

        public void Pause()
        {
            foreach (uint id in m_sounds.Keys)
                Pause(id);
        }

        public void Resume(uint id)
        {
            SoundEffectInstance instance;
            if (m_sounds.TryGetValue(id, out instance) && instance.State == SoundState.Paused)
                instance.Resume();
        }

        public void Resume()
        {
            foreach (uint id in m_sounds.Keys)
                Resume(id);
        }

        public bool GetSoundEnabled()
        {
            return m_soundEnabled;
        }

        /// <summary>
        /// Switching sound off stops every sound.
        /// </summary>
        public void SetSoundEnabled(bool enabled)
        {
            m_soundEnabled = enabled;
            if (!enabled)
                Stop();
        }

        public int GetVolume()
        {
            return m_volume;
        }

        public void SetVolume(byte volume)
        {
            m_volume = volume;
            foreach (SoundEffectInstance instance in m_sounds.Values)
                instance.Volume = (float)m_volume / MAX_VOLUME;
        }

        public bool GetVibrationEnabled()
        {
            return m_vibrationEnabled;
        }

        public void SetVibrationEnabled(bool enabled)
        {
            m_vibrationEnabled = enabled;
            if (!enabled)
                StopVibrate();
        }

        /// <summary>
        /// Vibrates for durationMs; gives 0 while vibration is switched off.
        /// </summary>
        public uint Vibrate(uint durationMs, byte priority)
        {
            if (!m_vibrationEnabled)
                return 0;
            m_vibrations[m_nextId] = (int)durationMs;
            return m_nextId++;
        }

        public bool IsVibrating(uint id)
        {
            return m_vibrations.ContainsKey(id);
        }

        public void StopVibrate(uint id)
        {
            m_vibrations.Remove(id);
        }

        public void StopVibrate()
        {
            m_vibrations.Clear();
        }

        public void PauseVibrate()
        {
            m_vibrationPaused = true;
        }

        public void ResumeVibrate()
        {
            m_vibrationPaused = false;
        }

        /// <summary>
        /// Forgets sounds that have ended and runs vibrations down by the elapsed time.
        /// </summary>
        public void HandleUpdate(int elapsedMs)
        {
            foreach (uint id in new List<uint>(m_sounds.Keys))
            {
                if (m_sounds[id].State == SoundState.Stopped)
                    m_sounds.Remove(id);
            }
            if (m_vibrationPaused)
                return;
            foreach (uint id in new List<uint>(m_vibrations.Keys))
            {
                m_vibrations[id] -= elapsedMs;
                if (m_vibrations[id] <= 0)
                    m_vibrations.Remove(id);
            }
        }

        public void HandleSuspend()
        {
            Pause();
            PauseVibrate();
        }

        public void HandleResume()
        {
            Resume();
            ResumeVibrate();
        }
    }
}
