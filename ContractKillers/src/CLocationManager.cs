/*
 * Loads every location from the location config and keys each one by the name its CLocation
 * reports, so a location can be found by name or by its position in the table. The constructor
 * asserts that the file and each node were read before it builds a location.
 */
using System;
using System.Linq;
using com.zenmetor.shared;

public class CLocationManager
{

    internal static string LOCATION_FILENAME = "res/common/configs/location.xml"; 


    private HashTable<string, CLocation> m_location = new HashTable<string, CLocation>();

    public CLocationManager()
    {
        XDictionary locationListNode = DataLoader.Instance.LoadDictFromTextFile(LOCATION_FILENAME, "locationlist");
        GlobalFunctions.ASSERT(locationListNode != null, "Can't load location's data file");
        int cntLocation = locationListNode.ItemCount("location");

        for (int cntItem = 0; cntItem < cntLocation; cntItem++)
        {
            XDictionary pNode = locationListNode.GetListItem("location", cntItem);
            GlobalFunctions.ASSERT(pNode != null, "No one location node was found in xml-file");
    
            CLocation pType = new CLocation(pNode);
            m_location.Set(pType.GetName(), pType);
        }
    }

    public virtual void Dispose()
    {
        m_location.DeleteContents();
    }

    public CLocation GetLocation(XString name)
    {
        return m_location.GetValue(name);
    }

    /// <summary>
    /// The ID is a position in m_location, not a value read from the config; an ID outside 0 to
    /// Count()-1 fails the CHECK and returns null instead of indexing.
    /// </summary>
    public CLocation GetLocationByID(int id)
    {
        if (!GlobalFunctions.CHECK(id >= 0 && id < m_location.Count(), "Wrong location ID"))
        {
            return null;
        }
        return m_location.GetValueAt(id);
    }
};
