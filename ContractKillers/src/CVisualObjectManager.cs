/*
 * Keeps one CVisualObject per resource id and forwards model-copy requests and releases to it.
 * Create adds the entry on the first request for an id and reuses it afterwards. Release forwards
 * only for an id already in the table. Entries are never removed one by one, and Dispose deletes
 * the whole table's contents.
 */
using Group = com.zenmetor.m3g.Group;

public class CVisualObjectManager
{
    private HashTable<string, CVisualObject> m_visualObject = new HashTable<string, CVisualObject>();

    public CVisualObjectManager()
    {
        // Replaces the table from the field initializer with one sized START_ALLOCATED_COUNT,
        // which is 20.
        m_visualObject = new HashTable<string, CVisualObject>(START_ALLOCATED_COUNT);
    }
    public virtual void Dispose()
    {
        Cleanup();
    }

	public Group Create(string resID, string pDummy)
	{
		CVisualObject pObj = null;
		if (m_visualObject.Get(resID) != null)
		{
			pObj = m_visualObject.GetValue(resID);
		}
		else
		{
			pObj = new CVisualObject();
			m_visualObject.Set(resID, pObj);
		}

		if (!GlobalFunctions.CHECK(pObj != null, "Invalid CVisualObject pointer")) return null;
		// The dummy name is passed on every call, so the table is keyed by resource id alone.
		return pObj.GetModelCopy(resID, pDummy);
	}

    public void Release(string resID)
	{
		if (!GlobalFunctions.CHECK( m_visualObject.Get(resID) != null, "You try to release CVisualObject that doesn't exist")) return;

		CVisualObject pObj = m_visualObject.GetValue(resID);
		if (!GlobalFunctions.CHECK(pObj != null, "Invalid CVisualObject pointer")) return;

		pObj.ReleaseModelCopy();
	}

    private void Cleanup()
    {
        m_visualObject.DeleteContents();
    }

    private static int START_ALLOCATED_COUNT = 20;

};
