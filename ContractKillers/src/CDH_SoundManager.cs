using System.Collections.Generic;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using com.zenmetor.shared;
using Color = com.zenmetor.shared.Color;
using MediaPlayer = Microsoft.Xna.Framework.Media.MediaPlayer;

/// <summary>
/// Manages all we do with sound
/// </summary>
public class CDH_SoundManager : CClass
{
    /// <summary>
    /// Identifier stored into m_classId by the constructor so this instance can be recognised as a
    /// sound manager.
    /// </summary>
    public static uint ClassId_CDH_SoundManager = 2074224910u;
    /// <summary>
    ///     Cached sounds that has been loaded
    /// </summary>
    private Dictionary<string, SSound> m_precachedSounds = new Dictionary<string, SSound>();

    /// <summary>
    ///     Sounds that currently overlapp playing
    /// </summary>
    private CVector<SSound> m_playingSounds = new CVector<SSound>();

    private ContentManager m_contentManager;

    /// <summary>
    ///     Accessor fpor the content manager for loading sounds
    /// </summary>
    private ContentManager ContentManager
    {
        get
        {
            // Created lazily on first use, so the applet's service container must exist before any
            // sound is loaded.
            if (m_contentManager == null)
            {
                m_contentManager = new ContentManager(CApplet.GetInstance().Services, "Content\\");
            }
            return m_contentManager;
        }
    }

    /// <summary>
    ///     Creates a new Sound class that references one of the cached sounds
    /// </summary>
    /// <param name="resId">Id of the cached sound</param>
    /// <returns>Sound</returns>
    private SSound CreateSound(string resId)
    {
        var sound = new SSound();

        // The resource manager returns a file name that may carry an extension.
        // ContentManager.Load expects the asset name without one.
        string path = App.RM().getFilename(resId);
        StripExtension(ref path);
        
        var soundEffect = ContentManager.Load<SoundEffect>(path);
        var media = new CMedia(soundEffect);

        sound.pMedia = media;
        sound.resId = resId;
        // Zero until Play stores the event ID that the media player returns.
        sound.eventId = 0u;

        return sound;
    }

    /// <summary>
    /// Not pretty as the ContentManager do this automatically but the 
    /// CResourceManager is used to get the path to the sound hence the desire to strip the file extension
    /// </summary>
    /// <param name="path"></param>
    private void StripExtension(ref string path)
    {
        // Only the four-character ".mp3" and ".wav" suffixes are removed. For example,
        // "sfx/hit.wav" becomes "sfx/hit". Any other extension is passed through unchanged.
        if (path.EndsWith(".mp3") || path.EndsWith(".wav"))
        {
            path = path.Substring(0, path.Length - 4); //Remove extensions
        }
    }

    /// <summary>
    ///     Releases all resources that 
    /// </summary>
    private void ReleaseResources()
    {
        // Playback is stopped before the cache is cleared and the content unloaded, so that no
        // playing event still refers to a SoundEffect being released.
        StopAllSounds();
        StopAllMusic();

        m_precachedSounds.Clear();
        
        // Goes through the property, so a manager that never loaded anything creates a
        // ContentManager here just to unload it.
        ContentManager.Unload();        
    }    
    
    /// <summary>
    ///     Removes sound from cache.
    /// </summary>
    /// <param name="resId"></param>
    private void RemoveFromCache(string resId)
    {
        var sound = GetFromCache(resId);
        if (sound != null)
        {
            // Drops the media reference before the entry is removed, so any other holder of this
            // SSound sees no media.
            sound.pMedia = null;
            m_precachedSounds.Remove(resId);
        }
    }
    
    /// <summary>
    ///     Get sound from the sounds that are playing.
    /// </summary>
    /// <param name="resId"></param>
    /// <param name="soundIdx"></param>
    /// <returns></returns>
    private SSound GetFromPlayingSounds(string resId, int soundIdx = 0)
    {
        // Only the first entry whose resource ID matches is returned. Later duplicates are never
        // reached.
        for (int i = 0; i < m_playingSounds.Size(); ++i)
        {
            SSound currentSound = m_playingSounds.ElementAt(i);

            if (GlobalFunctions.RESID_IS_EQUAL(currentSound.resId, resId))
            {
                return currentSound;
            }
        }

        return null;
    }

    /// <summary>
    ///     Get sound from the cache.
    /// </summary>
    /// <param name="resId"></param>
    /// <returns></returns>
    private SSound GetFromCache(string resId)
    {
        // A missing key gives null rather than the KeyNotFoundException that the indexer would
        // throw.
        if(m_precachedSounds.ContainsKey(resId))
        {
            var sound = m_precachedSounds[resId];
            if(sound != null)
            {
                return sound;
            }
        }

        return null;
    }
    
    /// <summary>
    ///     Removes sound from the playing sounds.
    /// </summary>
    /// <param name="resId"></param>
    /// <param name="soundIdx"></param>
    private void RemoveFromPlayingSounds(string resId, int soundIdx = 0)
    {
        // Removes only the first matching entry. The remaining branches just leave the loop,
        // because a precached sound stays in m_precachedSounds either way.
        for (int i = 0; i < m_playingSounds.Size(); i++)
        {
            SSound currentSound = m_playingSounds.ElementAt(i);
            if (GlobalFunctions.RESID_IS_EQUAL(currentSound.resId, resId))
            {
                m_playingSounds.RemoveElementAt(i);
                if (currentSound.precached)
                {
                    break;
                }
                else
                {
                    currentSound = null;
                    return;
                }
            }
        }
    }

    /// <summary>
    ///     Actually plays a sound, this is the entry function for the playSound and playMusic functions.
    /// </summary>
    /// <param name="resId"></param>
    /// <param name="loop"></param>
    /// <param name="isMusic"></param>    
    /// <param name="exclusive"></param>
    private void Play(string resId, bool loop, bool isMusic, bool exclusive = false)
    {
        // The checks run in a fixed order: the global media-player switch, then the music or sound
        // setting, then control of the music hardware, then exclusivity. The first one that fails
        // cancels the call without any error.
        if (!ICMediaPlayer.GetInstance().GetSoundEnabled())
        {
            return;            
        }
        else if (isMusic && !App.Settings().IsMusicEnabled())
        {
            return;
        }
        else if (!isMusic && !App.Settings().IsSoundEnabled())
        {
            return;
        }
        //We do not want to stop the music if the XBOX Music is already playing.
        else if (isMusic && !MediaPlayer.GameHasControl)
        {
            return;
        }
        //If we are not allowing overlapping sounds with the same ID we return if we are already playing
        else if(exclusive && IsPlaying(resId))
        {
            return;
        }

        // The media player receives 1 for a looping sound and 0 for a one-shot sound.
        byte loopsToPlay = 0;
        if (loop)
        {
            loopsToPlay = 1;
        }

        //Handle/and play music here         
        var sound = GetFromCache(resId);
        // A sound played without precaching is loaded and cached on first play, so every later
        // play of that ID reuses the same SSound.
        if(sound == null)
        {
            sound = PrecacheAndGetSound(resId);
        }

        // A loop of an ID that is already tracked is stopped before its entry takes the new
        // event ID, so no loop is left playing without an ID that can stop it.
        if(loop && m_playingSounds.Contains(sound))
        {
            ICMediaPlayer.GetInstance().Stop(sound.eventId);
        }

        // The flag is rewritten on every play. An ID played as music and then as an effect
        // switches which Stop-all method will stop it.
        sound.isMusic = isMusic;

        sound.eventId = ICMediaPlayer.GetInstance().Play(sound.pMedia, loopsToPlay);

        //Only add to be tracked by the sound manager if we actually want to stop it on error or the like
        if(!m_playingSounds.Contains(sound))
        {
            m_playingSounds.AddElement(sound);
        }
    }

    /// <summary>
    ///     Precaches a sound.
    /// </summary>
    /// <param name="resId"></param>
    /// <returns></returns>
    private SSound PrecacheAndGetSound(string resId)
    {
        SSound sound = null;
        // Loads and caches the sound on a miss, or returns the existing entry. Either way the
        // result is marked precached.
        if (!m_precachedSounds.ContainsKey(resId))
        {
            sound = CreateSound(resId);
            m_precachedSounds.Add(resId, sound);
        }
        else
        {
            sound = GetFromCache(resId);
        }

        sound.precached = true;

        return sound;
    }

    /******************************************************************************/
    /*    Public functions                                                        */
    /******************************************************************************/

    public CDH_SoundManager()
    {
        m_classId = CDH_SoundManager.ClassId_CDH_SoundManager;
    }

    public void Dispose()
    {
        //Clea up the sounds.
        StopAllSoundsAndRelease();
    }

    /// <summary>
    /// Plays a random sound based on a keyset.
    /// </summary>
    /// <param name="keysetId"></param>
    /// <param name="exclusive"></param>
    public void PlayRandomSound(string keysetId, bool exclusive = false)
    {
        var res = (CKeysetResource)App.CRM().getResourceData(keysetId, false);
        
        // Picks an index in 0..count-1. This assumes GetRandRange includes both ends and that the
        // keyset is not empty.
        int selectedIdx = (int)CRandGen.GetInstance().GetRandRange(0, res.GetCount() - 1);

        string resId = res.GetKey((uint)selectedIdx);

        PlaySound(resId, exclusive: exclusive);

        // The keyset is released after its key has been used to play the sound.
        App.CRM().releaseResource(keysetId);
    }

    /// <summary>
    /// Gets whether or not we are allowed to plays sounds.
    /// </summary>
    /// <returns></returns>
    public bool IsSoundEnabled()
    {
        return App.Settings().IsSoundEnabled();
    }

    /// <summary>
    /// Returns whether or not we are allowed to play music.
    /// </summary>
    /// <returns></returns>
    public bool IsMusicEnabled()
    {
        return App.Settings().IsMusicEnabled();
    }

    /// <summary>
    /// Enables or disables all sounds
    /// </summary>
    /// <param name="enable"></param>
    public void SetSoundEnabled(byte enable)
    {
        // Only 0 stops playback. The setting is stored as enable == 1, so any value other than 0
        // or 1 turns the setting off without stopping the sounds already playing.
        if(enable == 0)
        {
            StopAllSounds();            
        }

        App.Settings().SetSoundEnabled(enable == 1);
    }

    /// <summary>
    ///     Enables or disables all music
    /// </summary>
    /// <param name="enable"></param>
    public void SetMusicEnabled(byte enable)
    {
        if (enable == 0)
        {
            StopAllMusic();
        }

        App.Settings().SetMusicEnabled(enable == 1);
    }

    /// <summary>
    ///     Stops all sounds.
    /// </summary>
    public void StopAllSoundsAndRelease()
    {
        StopAllSounds();

        StopAllMusic();

        // ReleaseResources stops everything again, which has no further effect once the list is
        // empty, and then empties the cache and unloads the content.
        ReleaseResources();
    }

    /// <summary>
    ///     Returns whether or not a sound is already precached.
    /// </summary>
    /// <param name="resId"></param>
    /// <returns></returns>
    public bool IsPrecached(string resId)
    {
        return m_precachedSounds.ContainsKey(resId);
    }    
    
    /// <summary>
    ///     Precaches a sound
    /// </summary>
    /// <param name="resId"></param>
    public void PrecacheSound(string resId)
    {
        PrecacheAndGetSound(resId);
    }

    /// <summary>
    ///     Precache all sounds in a keyset.
    /// </summary>
    /// <param name="keysetId"></param>
    public void PrecacheKeyset(string keysetId)
    {
        var keysetResourceData = (CKeysetResource)App.CRM().getResourceData(keysetId, false);
        // If the keyset is not found, CHECK reports it and the method returns without precaching
        // anything.
        if(!GlobalFunctions.CHECK(keysetResourceData != null, "Can't find keyset"))
        {
            return;
        }
        
        int count = (int)keysetResourceData.GetCount();
        // Each key goes through PrecacheSound, so keys that are already cached are only re-marked
        // as precached and are not reloaded.
        for (int i = 0; i < count; i++)
        {
            var resId = keysetResourceData.GetKey((uint)i);
            PrecacheSound(resId);
        }

        App.CRM().releaseResource(keysetId);
    }

    /// <summary>
    ///     Plays a sound.
    /// </summary>
    /// <param name="resId"></param>
    /// <param name="loop"></param>
    public void PlaySound(string resId, bool loop = false, bool exclusive = false)
    {
        Play(resId, loop, false, exclusive);
    }

    /// <summary>
    ///     Plays music.
    /// </summary>
    /// <param name="resId"></param>
    /// <param name="loop"></param>
    public void PlayMusic(string resId, bool loop = false, bool exclusive = false)
    {
        Play(resId, loop, true, exclusive);
    }

    /// <summary>
    ///     Stops all sounds playing with the given resource ID.
    /// </summary>
    /// <param name="resId"></param>
    public void Stop(string resId)
    {
        // Only the latest event of the first matching entry is stopped. Earlier overlapping plays
        // of the same ID keep their own event IDs and are not stopped here.
        SSound sound = GetFromPlayingSounds(resId);

        if(sound != null)
        {
            ICMediaPlayer.GetInstance().Stop(sound.eventId);
            RemoveFromPlayingSounds(resId);
        }
    }

    /// <summary>
    ///     Stops all sounds
    /// </summary>
    public void StopAllSounds()
    {
        // temp refers to the same list as m_playingSounds. After each removal, i-- steps back so
        // the element that shifts into slot i is not skipped.
        CVector<SSound> temp = m_playingSounds;          
        for (int i = 0; i < temp.Size(); i++)
        {
            SSound sound = temp.ElementAt(i);
            
            if (!sound.isMusic)
            {
                ICMediaPlayer.GetInstance().Stop(sound.eventId);

                int index = m_playingSounds.IndexOf(sound);
                if (index > -1)
                {
                    m_playingSounds.RemoveElementAt(index);
                    i--;
                }
                
                // Only sounds that were never precached lose their media. Cached sounds keep it
                // for reuse.
                if (!sound.precached)
                {
                    sound.pMedia = null;
                    sound = null;
                }
            }
        }        
    }
    
    /// <summary>
    ///     Stops all music
    /// </summary>
    public void StopAllMusic()
    {
        // Mirrors StopAllSounds, but acts on entries flagged as music.
        CVector<SSound> temp = m_playingSounds;    
        for (int i = 0; i < temp.Size(); i++)
        {
            SSound sound = temp.ElementAt(i);
            
            if (sound.isMusic)
            {
                ICMediaPlayer.GetInstance().Stop(sound.eventId);

                int index = m_playingSounds.IndexOf(sound);
                if (index > -1)
                {
                    m_playingSounds.RemoveElementAt(index);
                    i--;
                }

                if (!sound.precached)
                {
                    sound.pMedia = null;
                    sound = null;
                }
            }
        }        
    }

    public void StopAll()
    {
        StopAllSounds();
        StopAllMusic();
    }

    /// <summary>
    ///     Pauses all sounds having this resource ID.
    /// </summary>
    /// <param name="resId"></param>
    public void Pause(string resId)
    {
        // Pauses only the event ID stored on the first matching entry.
        SSound sound = GetFromPlayingSounds(resId);
        if(sound != null)
        {
            ICMediaPlayer.GetInstance().Pause(sound.eventId);    
        }
    }

    /// <summary>
    ///     Pauses all music .
    /// </summary>    
    public void PauseAllMusic()
    {
        //iOS have multiple background music streams. This is not needed in windows phone.      
    }

    public void ResumeMusic(string resId)
    {
        SSound sound = GetFromPlayingSounds(resId);
        if(sound != null)
        {
            //Don nothing if the XBox music has control
            if(!MediaPlayer.GameHasControl)
            {
                return;
            }
            
            ICMediaPlayer.GetInstance().Resume(sound.eventId); 
        }
    }

    /// <summary>
    ///     Resumes all sounds with the resource ID.
    /// </summary>
    /// <param name="resId"></param>
    public void Resume(string resId)
    {
        SSound sound = GetFromPlayingSounds(resId);
        if(sound != null)
        {
            ICMediaPlayer.GetInstance().Resume(sound.eventId); 
        }
    }

    /// <summary>
    /// True while the ID is still tracked. Tracking ends only through Stop or the stop-all methods,
    /// not when a one-shot sound finishes.
    /// </summary>
    public bool IsPlaying(string resId)
    {
        return (GetFromPlayingSounds(resId) != null);
    }

    /// <summary>
    ///     Returns whether or not a sound with the resource ID is paused.
    /// </summary>
    /// <param name="resId"></param>
    /// <returns></returns>
    public bool IsPaused(string resId)
    {
        SSound sound = GetFromPlayingSounds(resId);
        if(sound != null)
        {
            return ICMediaPlayer.GetInstance().IsPaused(sound.eventId);   
        }
        return false;
    }

    /// <summary>
    /// Per-resource playback record shared between the cache and the playing list.
    /// </summary>
    private class SSound
    {
        //If the sound is managed outside the SoundManager
        public uint eventId;

        //This will only be empty on play error
        public CMedia pMedia;
        /// <summary>
        /// Set once a sound enters the cache, and never cleared afterwards.
        /// </summary>
        public bool precached;        
        public bool isMusic;
        public string resId = "";
    }
}
