/*
 * Loads every nationality from the nationality config at construction and keys each
 * CNationalityType by its parsed name. GetType looks one up by that name, so lookups depend on
 * each config entry carrying a distinct name attribute.
 */
using com.zenmetor.shared;

public class CNationalityTypeManager
{
    internal static string NATIONALITY_FILENAME = "res/common/configs/nationality.xml";

    private HashTable<string, CNationalityType> m_nationalityType = new HashTable<string, CNationalityType>();      

    public CNationalityTypeManager()
    {
       XDictionary nationalityListNode = DataLoader.Instance.LoadDictFromTextFile(NATIONALITY_FILENAME, "nationalitylist");
       GlobalFunctions.ASSERT(nationalityListNode != null, "Can't load Nationality's data file");
       int cntNationality = nationalityListNode.ItemCount("nationality");

       for (int cntItem = 0; cntItem < cntNationality; cntItem++)
       {
           XDictionary pNode = nationalityListNode.GetListItem("nationality", cntItem);
           GlobalFunctions.ASSERT(pNode != null, "No one person node was found in xml-file");

           CNationalityType pType = new CNationalityType(pNode);
           m_nationalityType.Set(pType.GetName(), pType);
       }
    }

    /// <summary>
    /// Deletes the stored nationality objects through the table's DeleteContents.
    /// </summary>
    public virtual void Dispose()
    {
        m_nationalityType.DeleteContents();
    }

    /// <summary>
    /// name is passed by ref but only read here.
    /// </summary>
    public CNationalityType GetType(ref XString name)
    {
        return m_nationalityType.GetValue(name);
    }
};
