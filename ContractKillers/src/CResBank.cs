/*
 * Loads the resources listed in keysets a few at a time across frames. addKeyset fetches a keyset
 * from the resource manager, or builds one from a name array, appends it, adds its key count to
 * the total and moves the state from idle to in progress. Each HandleUpdate loads keys from the
 * front keyset until 100 ms have passed. It drops the front keyset when it is exhausted, reports
 * success when the list empties and failure when a load returns null. removeAllKeysets releases
 * keysets owned by the resource manager and returns to idle.
 */
using com.zenmetor.shared;

public class CResBank
{
    /// <summary>
    /// A null m_resId marks a keyset built from a name array, which is never released through the
    /// resource manager.
    /// </summary>
    protected class TKeyset
    {
        public TKeyset()
        {
            m_resId = null;
            m_pKeyset = null;
            m_data = null;
        }

        public TKeyset(string resId)
        {
            m_resId = resId;
            m_pKeyset = null;
            m_data = null;
        }

        public string m_resId;
        public CKeysetResource m_pKeyset;
        public byte[] m_data;
    }

    /// <summary>
    /// m_inKeysetidx indexes keys in the front keyset, m_globalIdx counts all keys loaded, and
    /// m_count is the total across all added keysets.
    /// </summary>
    protected uint m_inKeysetidx;
    protected uint m_globalIdx;
    protected uint m_count;
    protected eResBankState m_state;

    protected CVector<TKeyset> m_keysetsList = new CVector<TKeyset>();

    public CResBank()
    {
        m_inKeysetidx = 0;
        m_globalIdx = 0;
        m_count = 0;
        m_state = eResBankState.BANK_LOAD_IDLE;
    }

    public virtual void Dispose()
    {
        removeAllKeysets();
    }

    public void addKeyset(string keysetId)
    {
        TKeyset tKeyset = new TKeyset(keysetId);

        // load keyset resource
        tKeyset.m_pKeyset = (CKeysetResource)App.CRM().getResourceData(keysetId, false /* no pack */);

        m_keysetsList.AddElement(tKeyset);

        // The total grows with every keyset added, including during a load, so the progress
        // denominator can rise.
        m_count += tKeyset.m_pKeyset.GetCount();

        if (m_state == eResBankState.BANK_LOAD_IDLE)
        {
            m_state = eResBankState.BANK_LOAD_IN_PROGRESS;
        }
    }

    public void addKeyset(string[] res_arr, int count)
    {
        TKeyset tKeyset = new TKeyset();
        // Only the first count names are used.
        tKeyset.m_pKeyset = new CKeysetResource(res_arr[..count]);

        m_keysetsList.AddElement(tKeyset);

        m_count += tKeyset.m_pKeyset.GetCount();

        if (m_state == eResBankState.BANK_LOAD_IDLE)
        {
            m_state = eResBankState.BANK_LOAD_IN_PROGRESS;
        }
    }

    public void removeAllKeysets()
    {
        for (int i = 0; i < m_keysetsList.Size(); i++)
        {
            TKeyset tKeyset = m_keysetsList.ElementAt(i);

            // Releases only keysets fetched through the resource manager; ones holding their own
            // data or built from a name array (no resource id) are skipped.
            if (tKeyset.m_data == null && tKeyset.m_pKeyset != null && tKeyset.m_resId != null)
            {
                App.CRM().releaseResource(tKeyset.m_resId);
                tKeyset.m_pKeyset = null;
            }
        }

        m_keysetsList.RemoveAllElements();

        m_globalIdx = 0;
        m_inKeysetidx = 0;
        m_count = 0;
        m_state = eResBankState.BANK_LOAD_IDLE;
    }

    public void load(string keysetId)
    {
        // load replaces the current queue; addKeyset appends to it.
        removeAllKeysets();

        addKeyset(keysetId);
    }

    public void load(string[] res_arr, int count)
    {
        removeAllKeysets();

        addKeyset(res_arr, count);
    }

    public void flush(string keysetId)
    {
        // The keyset is fetched to read its key list, then each key and finally the keyset itself
        // are released.
        CKeysetResource keyset = (CKeysetResource)App.CRM().getResourceData(keysetId, false /* no pack */);

        for (uint i = 0; i < keyset.GetCount(); i++)
        {
            App.CRM().releaseResource(keyset.GetKey(i));
        }

        App.CRM().releaseResource(keysetId);
    }

    public void HandleUpdate(int @float)
    {
        if (m_keysetsList.Size() <= 0)
        {
            return;
        }

        uint timeStart = ICStdUtil.GetUpTimeMS();

        TKeyset tKeyset = m_keysetsList.ElementAt(0);

        uint keysetCount = tKeyset.m_pKeyset.GetCount();

        // Unsigned subtraction keeps the elapsed time correct across a timer wraparound. Work left
        // when the budget runs out continues on the next call.
        while (m_state == eResBankState.BANK_LOAD_IN_PROGRESS && (ICStdUtil.GetUpTimeMS() - timeStart < kResMaxTimePerUpdateMS))
        {
            if (loadNextResource())
            {
                if (m_inKeysetidx >= keysetCount)
                {
                    startNextKeyset();
                    if (m_keysetsList.Size() <= 0)
                    {
                        m_state = eResBankState.BANK_LOAD_SUCCESS;
                        return; // no more keysets to load
                    }
                }
            }
            else
            {
                m_state = eResBankState.BANK_LOAD_FAILURE;
                return;  // resource failed to load or not a valid resource
            }
        }
    }

    public eResBankState GetState()
    {
        return m_state;
    }

    public float GetProgressPercent()
    {
        int percentage = 100;

        if (m_state == eResBankState.BANK_LOAD_IN_PROGRESS)
        {
            // E.g. 30 of 120 keys loaded gives 25. Every state except in progress reports 100.
            percentage = (int)(m_globalIdx * 100 / m_count);
        }

        return percentage;
    }

    protected bool loadNextResource()
    {
        TKeyset tKeyset = m_keysetsList.ElementAt(0);

        // The index advances even when the load fails.
        if (App.CRM().getResourceData(tKeyset.m_pKeyset.GetKey(m_inKeysetidx++), false /* no pack */) == null)
        {
            return false;
        }

        m_globalIdx++;

        return true;
    }

    protected void startNextKeyset()
    {
        TKeyset tKeyset = m_keysetsList.ElementAt(0);

        if (tKeyset.m_pKeyset != null && tKeyset.m_resId != null)
        {
            App.CRM().releaseResource(tKeyset.m_resId);
            tKeyset.m_pKeyset = null;
        }

        // Removing the front makes the next keyset element 0. m_globalIdx is kept, so progress
        // continues across keysets.
        m_keysetsList.RemoveElementAt(0);

        m_inKeysetidx = 0;
    }

    /// <summary>
    /// Time budget for each HandleUpdate call, in milliseconds.
    /// </summary>
    internal static uint kResMaxTimePerUpdateMS = 100;
}
