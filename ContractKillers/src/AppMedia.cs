/*
 * Plays game audio and vibration on top of a shared media player, gating everything on an
 * activation flag and on the app's sound, music and vibration settings. Play and PlayVibration
 * only record what should happen and when; the per-frame Update starts each request once its start
 * time has passed, polls the player until it finishes, and then frees the slot. Music and one
 * game-ball sound each own a fixed channel, while environment sounds sit in a growing list. The
 * last requested music is kept in musicRes, so it can be restarted after being blocked by settings
 * or after a resume.
 */
using System.Collections.Generic;
using com.zenmetor.shared;

public class AppMedia
{

  /// <summary>
  /// MUSIC is 0 and GAME_BALL is 1, so CHANNELS_NUMBER is 2. ENVIRONMENT also equals 2, so any
  /// value at or above CHANNELS_NUMBER selects the environment list rather than a fixed channel.
  /// </summary>
  public enum ESoundChannel
  {
    MUSIC,
    GAME_BALL,
    CHANNELS_NUMBER,
    ENVIRONMENT = CHANNELS_NUMBER
  }

  public enum ESoundLoopType
  {
    PLAY_SINGLE,
    PLAY_LOOP
  }

  public enum EStartType
  {
    ST_START_IF_EMPTY,
    ST_START_ALWAYS,
    ST_CONTINUE_SOUND
  }

  /// <summary>
  /// Holds one scheduled or playing sound. An eventId of 0 means it has not been handed to the
  /// player yet, and an invalid media means the slot is free.
  /// </summary>
  protected class SoundChannel
  {
    public AppMedia owner;

    public MediaRes media = new MediaRes();
    public float startTimeSec;
    public int eventId;
    public bool isLooped;

    public SoundChannel()
    {
      owner = null;
      startTimeSec = 0;
      eventId = 0;
      isLooped = false;
    }

    public SoundChannel(AppMedia p_owner, ref MediaRes p_media, float p_startTimeSec)
    {
      media = p_media;
      owner = p_owner;
      startTimeSec = p_startTimeSec;
      eventId = 0;
      isLooped = false;
    }

    public SoundChannel(ref SoundChannel b)
    {
      media = b.media;
      owner = b.owner;
      startTimeSec = b.startTimeSec;
      eventId = b.eventId;
      isLooped = b.isLooped;
    }

    public bool IsValid()
    {
      return media.IsValid();
    }

    /// <summary>
    /// Stops the player event only if it has started and is still playing, then releases the media
    /// and resets every field, so IsValid becomes false and the slot counts as empty.
    /// </summary>
    public void Stop()
    {
      if (eventId != 0)
      {
        ICMediaPlayer mediaPlayer = ICMediaPlayer.GetInstance();
        if (mediaPlayer.IsPlaying((uint)eventId))
        {
          mediaPlayer.Stop((uint)eventId);
        }
      }
      media.Release();

      startTimeSec = 0;
      eventId = 0;
      isLooped = false;
    }

    /// <summary>
    /// Does nothing on an empty slot. It starts playback once the clock reaches startTimeSec, and
    /// it frees the slot when the player stops reporting the event as playing, which also ends
    /// sounds that play once.
    /// </summary>
    public void Update()
    {
      if (media.IsValid())
      {
        ICMediaPlayer mediaPlayer = ICMediaPlayer.GetInstance();
        if (eventId == 0)
        {
          if (startTimeSec <= WindowApp.TimeSec())
          {
            eventId = (int)mediaPlayer.Play((CMedia)media.Res().GetData(), (byte)(isLooped ? 1 : 0), (byte)(0));
          }
        }
        else
        {
          if (!mediaPlayer.IsPlaying((uint)eventId))
          {
            media.Release();
            startTimeSec = 0;
            eventId = 0;
            isLooped = false;
          }
        }
      }
    }
  }

  /// <summary>
  /// Only while this is true can Play, PlayVibration and the media player settings enable any
  /// output.
  /// </summary>
  protected bool activated = false;

  /// For vibration support also :)
  protected float vibrationStartTimeSec;
  /// <summary>
  /// Duration in milliseconds. It is nonzero while a vibration is pending or running.
  /// </summary>
  protected int vibrationDuration;
  /// <summary>
  /// Set to 0 until Update hands the vibration to the player.
  /// </summary>
  protected int vibrationEventId;

  /// <summary>
  /// Indexed by the ESoundChannel value, with one slot each for MUSIC and GAME_BALL.
  /// </summary>
  protected SoundChannel[] soundChannels = new SoundChannel[(int)ESoundChannel.CHANNELS_NUMBER];
  /// <summary>
  /// Environment sounds, one entry per distinct media, removed by Update once they become invalid.
  /// </summary>
  protected List<SoundChannel> envSounds = new List<SoundChannel>();

  /// Music should be resumed
  protected MediaRes musicRes = new MediaRes();

  public AppMedia()
  {
    activated = false;
    DHUtility.For(0, (int)ESoundChannel.CHANNELS_NUMBER, delegate(int i)
    {
      soundChannels[i] = new SoundChannel();
      soundChannels[i].owner = this;
    });
    vibrationStartTimeSec = 0;
    vibrationDuration = 0;
    vibrationEventId = 0;
  }

  public void Dispose()
  {
    StopAll();
  }

  /// <summary>
  /// Is called after graphics initialization
  /// </summary>
  public void Init()
  {
    UpdateMediaPlayerSettings();
  }

  public void Shutdown()
  {
    StopAll();
  }

  public void Pause()
  {
    var mp = ICMediaPlayer.GetInstance();
    mp.Pause();
    mp.PauseVibrate();
  }

  /// <summary>
  /// Settings are switched off, pushed with Update, then restored and pushed again. This makes
  /// UpdateMediaPlayerSettings see a change on each pass and rewrite the player's flags and volume.
  /// The off pass also stops every channel and environment sound. When activated and enabled, the
  /// on pass restarts music from musicRes through ResumeMusic.
  /// </summary>
  public void Resume()
  {
    var mp = ICMediaPlayer.GetInstance();
    mp.Resume();
    mp.ResumeVibrate();

    /// restore sounds
    AppSettings _settings = App.Settings();
    bool bSoundEnabled = _settings.IsSoundEnabled();
    bool bMusicEnabled = _settings.IsMusicEnabled();
    bool bVibrationsEnabled = _settings.IsVibrationEnabled();
    float fVolume = _settings.Volume();

    // force media player update
    _settings.SetSoundEnabled(false);
    _settings.SetMusicEnabled(false);
    _settings.SetVibrationEnabled(false);
    _settings.SetVolume(0);
    Update();

    /** set saved settings **/
    _settings.SetSoundEnabled(bSoundEnabled);
    _settings.SetMusicEnabled(bMusicEnabled);
    _settings.SetVibrationEnabled(bVibrationsEnabled);
    _settings.SetVolume((int)fVolume);
    Update();
  }

  public bool IsActivated()
  {
    return activated;
  }

  public void SetActivated(bool value)
  {
    activated = value;
    UpdateMediaPlayerSettings();
  }

  /// <summary>
  /// Expects to be called every frame. It syncs the player settings, then advances or stops each
  /// channel and the pending vibration.
  /// </summary>
  public void Update()
  {
    UpdateMediaPlayerSettings();

    AppSettings s = App.Settings();
    bool musicEnabled = activated && s.IsMusicEnabled();
    bool soundEnabled = activated && s.IsSoundEnabled();
    bool vibEnabled = activated && s.IsVibrationEnabled();

    int i;
    float timeSec = WindowApp.TimeSec();

    /// music & game ball    
    for (i = 0; i < (int)ESoundChannel.CHANNELS_NUMBER; ++i)
    {
      // The music channel follows the music setting and every other fixed channel follows the
      // sound setting. A disabled channel is stopped, which drops its media.
      bool channelEnabled = (i == (int)ESoundChannel.MUSIC) ? musicEnabled : soundEnabled;
      if (channelEnabled)
      {
        soundChannels[i].Update();
      }
      else
      {
        soundChannels[i].Stop();
      }
    }

    /// environment
    for (i = envSounds.Count - 1; i >= 0; --i)
    {
      if (soundEnabled)
      {
        envSounds[i].Update();
      }
      else
      {
        envSounds[i].Stop();
      }
      // The list is walked from the end, so RemoveAt does not shift entries that are still to be
      // visited.
      if (!envSounds[i].IsValid())
      {
        envSounds.RemoveAt(i);
      }
    }

    /// vibration
    if (vibrationDuration != 0)
    {
      // StopVibration only clears a vibration that has already started. A pending one keeps its
      // duration and fires once vibration is enabled again.
      if (!vibEnabled)
      {
        StopVibration();
        return;
      }

      ICMediaPlayer mediaPlayer = ICMediaPlayer.GetInstance();
      // For example, PlayVibration(0.2f, 1) at time 10 waits until time 11, then starts a 200 ms
      // vibration. It is cleared once the player reports that it is no longer vibrating.
      if (vibrationEventId == 0)
      {
        if (vibrationStartTimeSec <= timeSec)
        {
          vibrationEventId = (int)mediaPlayer.Vibrate((uint)vibrationDuration, (byte)0);
        }
      }
      else
      {
        if (!mediaPlayer.IsVibrating((uint)vibrationEventId))
        {
          vibrationEventId = 0;
          vibrationDuration = 0;
        }
      }
    }
  }

  /// <summary>
  /// Passing CHANNELS_NUMBER to Stop clears the environment list. The loop then stops both fixed
  /// channels, and stopping MUSIC also releases musicRes.
  /// </summary>
  public void StopAll()
  {
    Stop(ESoundChannel.CHANNELS_NUMBER);
    for (int i = 0; i != (int)ESoundChannel.CHANNELS_NUMBER; ++i)
    {
      Stop((ESoundChannel)i);
    }
    StopVibration();
  }

  /// <summary>
  /// Schedules media to start delaySec from now. startType decides what happens to a sound already
  /// on the target: ST_START_IF_EMPTY keeps it, ST_START_ALWAYS replaces it, and ST_CONTINUE_SOUND
  /// keeps it only if it is the same media.
  /// </summary>
  public void Play(ESoundChannel sc, MediaRes media, float delaySec = 0, ESoundLoopType soundLoopType = ESoundLoopType.PLAY_SINGLE, EStartType startType = EStartType.ST_START_IF_EMPTY)
  {
    AppSettings s = App.Settings();
    if (sc == ESoundChannel.MUSIC)
    {
      // Blocked music is remembered, so ResumeMusic can start it once music is enabled. Other
      // sounds requested while disabled are dropped.
      if (!activated || !s.IsMusicEnabled())
      {
        musicRes = media;
        return;
      }
    }
    else
    {
      if (!activated || !s.IsSoundEnabled())
      {
        return;
      }
    }

    float timeSec = WindowApp.TimeSec();
    float startTimeSec = timeSec + delaySec;

    if (sc >= ESoundChannel.ENVIRONMENT)
    {
      int i;
      for (i = 0; i < envSounds.Count; i++)
      {
        SoundChannel current = envSounds[i];
        // An existing entry for the same media, compared with ==, is reused rather than
        // duplicated, so the method returns here whether or not it rescheduled.
        if (current.media == media)
        {
          if (current.media.IsValid())
          {
            if (startType == EStartType.ST_START_ALWAYS || current.startTimeSec > startTimeSec)
            {
              current.Stop();
            }
          }
          if (!current.media.IsValid() && media.IsValid())
          {
            current.startTimeSec = startTimeSec;
            current.media = media;
            current.isLooped = soundLoopType == ESoundLoopType.PLAY_LOOP;
          }
          return;
        }
      }

      if(media.IsValid()){
        envSounds.Add(new SoundChannel(this, ref media, startTimeSec));
      }
      return;
    }

    switch (startType)
    {
      case EStartType.ST_START_IF_EMPTY:
        break;

      case EStartType.ST_START_ALWAYS:
        {
          if (soundChannels[(int)sc].media.IsValid())
          {
            soundChannels[(int)sc].Stop();
          }
        }
        break;

      case EStartType.ST_CONTINUE_SOUND:
        {
          if (soundChannels[(int)sc].media.IsValid() && soundChannels[(int)sc].media != media)
          {
            soundChannels[(int)sc].Stop();
          }
        }
        break;
    }

    // An earlier request wins. If the channel holds a sound scheduled for 5 s and Play at 3 s asks
    // for a 0.5 s delay, the start time is 3.5 s, so the old sound is stopped and the new one
    // takes the slot.
    if (soundChannels[(int)sc].media.IsValid() && soundChannels[(int)sc].startTimeSec > startTimeSec)
    {
      soundChannels[(int)sc].Stop();
    }

    // The slot is filled only when it is free at this point. Otherwise, under ST_START_IF_EMPTY
    // for example, the new request is ignored.
    if (!soundChannels[(int)sc].media.IsValid() && media.IsValid())
    {
      soundChannels[(int)sc].startTimeSec = startTimeSec;
      soundChannels[(int)sc].media = media;
      soundChannels[(int)sc].isLooped = soundLoopType == ESoundLoopType.PLAY_LOOP;

      if (sc == ESoundChannel.MUSIC)
      {
        musicRes = media;
      }
    }
  }

  /// <summary>
  /// Values at or above CHANNELS_NUMBER clear the whole environment list. Stopping MUSIC also
  /// releases musicRes, so ResumeMusic will not restart it.
  /// </summary>
  public void Stop(ESoundChannel sc)
  {
    if (sc >= ESoundChannel.CHANNELS_NUMBER)
    {
      for (int i = 0; i < envSounds.Count; i++)
      {
        envSounds[i].Stop();
      }
      envSounds.Clear();
      return;
    }
    soundChannels[(int)sc].Stop();
    if (sc == ESoundChannel.MUSIC)
    {
      musicRes.Release();
    }
  }

  /// Stop all sounds except music
  public void StopSounds()
  {
    Stop(ESoundChannel.CHANNELS_NUMBER); /// envoronment sounds
    for (int i = 0; i < (int)ESoundChannel.CHANNELS_NUMBER; i++)
    {
      if (i != (int)ESoundChannel.MUSIC)
      {
        Stop((ESoundChannel)i);
      }
    }
  }

  /// <summary>
  /// Music loops, and ST_CONTINUE_SOUND lets the same track keep playing uninterrupted when it is
  /// requested again.
  /// </summary>
  public void PlayMusic(MediaRes media, float delaySec = 0.1f)
  {
    Play(ESoundChannel.MUSIC, media, delaySec, ESoundLoopType.PLAY_LOOP, EStartType.ST_CONTINUE_SOUND);
  }

  public void StopMusic()
  {
    Stop(ESoundChannel.MUSIC);
  }

  /// <summary>
  /// Returns true when a restart of the remembered music was requested. If that music is still on
  /// the channel, ST_CONTINUE_SOUND leaves it playing.
  /// </summary>
  public bool ResumeMusic()
  {
    if (musicRes.IsValid() && activated && App.Settings().IsMusicEnabled())
    {
      PlayMusic(musicRes, 0.1f);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Any started vibration is cancelled first. The new one is only recorded here, and Update starts
  /// it.
  /// </summary>
  public void PlayVibration(float durationSec, float delaySec = 0)
  {
    StopVibration();
    if (activated && App.Settings().IsVibrationEnabled())
    {
      vibrationStartTimeSec = WindowApp.TimeSec() + delaySec;
      // Seconds are turned into milliseconds, so 0.25 s gives 250.
      vibrationDuration = (int)(durationSec * 1000.0f);
    }
  }

  public void StopVibration()
  {
    if (vibrationEventId != 0)
    {
      ICMediaPlayer.GetInstance().StopVibrate((uint)vibrationEventId);
      vibrationStartTimeSec = 0;
      vibrationDuration = 0;
      vibrationEventId = 0;
    }
  }

  public void UpdateMediaPlayerSettings()
  {
    AppSettings s = App.Settings();
    // The player's sound output stays on if either sounds or music are enabled. Per-channel gating
    // happens in Update.
    bool soundEnabled = activated && (s.IsSoundEnabled() || s.IsMusicEnabled());
    bool vibEnabled = activated && s.IsVibrationEnabled();
    int volume = (int)s.Volume();

    ICMediaPlayer mediaPlayer = ICMediaPlayer.GetInstance();
    if (mediaPlayer.GetSoundEnabled() != soundEnabled)
    {
      mediaPlayer.SetSoundEnabled(soundEnabled);
      // When the player's sound switches, the remembered music is offered for restart. It only
      // plays if music is enabled and activated.
      ResumeMusic();
    }

    if (mediaPlayer.GetVibrationEnabled() != vibEnabled)
    {
      mediaPlayer.SetVibrationEnabled(vibEnabled);
    }

    if (mediaPlayer.GetVolume() != volume)
    {
      mediaPlayer.SetVolume((byte)volume);
    }
  }
}
