/*
 * Keeps override data that arrives as JSON from the server, with a disk copy in
 * "store_override.dat". It exposes a change counter that callers can compare to learn when new
 * data has arrived. checkUpdates first loads from disk when nothing is held in memory, then asks
 * the server unless a request is already running.
 */
using com.zenmetor.shared;

public class COverrideManager : CNGSJSONData
{
    public COverrideManager() : base()
    {
        m_changesMark = 0;
        m_datapath = (CStrWChar)"override";
        m_dataname = (CStrWChar)"override.json";
        m_filename = (CStrWChar)"store_override.dat";
    }

    public virtual void checkUpdates()
    {
        bool loadedFromFile = false;
        if (m_pObjectMapValue == null)
        {
            loadedFromFile = LoadFromDisk(m_filename);
            // Having no disk copy also counts as a change.
            if (!loadedFromFile)
            {
                changed();
            }
        }
        if (!IsBusy())
            LoadFromServer(loadedFromFile);
    }

    public uint changesMark() { return m_changesMark; }

    protected override bool LoadFromServer(bool force)
    {
        // The callback is set before every request so that HandleResponse receives the reply.
        SetRequestCallback(new CNGSJSONDataRequestFunctor(this, HandleResponse));
        return base.LoadFromServer(force);
    }

    protected virtual void HandleResponse(char[] pContentData, int sizeOfData, bool notModified)
    {
        //parse our json data into objects so that we can use them
        HandleValidateCNGSJSONDataResponse(pContentData, sizeOfData, notModified);
        // Only new, non-empty content that parsed into objects increments the counter.
        if (!notModified && sizeOfData != 0 && m_pObjectMapValue != null)
        {
            changed();
        }
    }

    protected void changed() { m_changesMark++; }

    /// <summary>
    /// Unsigned, so in the default unchecked context increments wrap around after uint.MaxValue.
    /// </summary>
    private uint m_changesMark;
}
