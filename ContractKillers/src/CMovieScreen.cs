/*
 * Holds a video file name, an audio file name and a mime key for a movie screen. The lifecycle
 * methods do no work in this base class: Start returns 0, Stop and Dispose are empty, and
 * IsFinished and HandleUpdate return true. Start, Stop, HandleUpdate and Dispose are virtual, so a
 * derived screen can replace them.
 */
using System;

public class CMovieScreen
{
    protected uint m_mimeKey;
    protected uint m_eventId;

    protected string m_videoFileName = "";
    protected string m_audioFileName = "";

    public CMovieScreen()
    {
        m_mimeKey = 0;
        m_eventId = 0;
    }

    public virtual void Dispose()
    {
    }

    public void SetFileName(String wcsFileName)
    {
        m_videoFileName = wcsFileName; // Copy the filename
    }

    public void SetAudioFileName(String wcsAudioFileName)
    {
        m_audioFileName = wcsAudioFileName; // Copy the filename
    }

    public void SetMimeKey(uint mimeKey)
    {
        m_mimeKey = mimeKey;
    }

    public virtual uint Start()
    {
        uint success = 0;
        return success;
    }

    public virtual void Stop()
    {
    }

    public virtual bool HandleUpdate(int timeElapsedMS)
    {
        // The result of IsFinished is discarded, so this base version returns true on every call.
        IsFinished();
        return true;
    }

    public bool IsFinished()
    {
        return true;
    }
}
