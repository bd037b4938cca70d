using com.zenmetor.shared;

/// <summary>
/// Loads every person type (bosses, minions, rivals) from persons.xml and looks them up by name. A
/// later person with the same name replaces the earlier one.
/// </summary>
public class CPersonTypeManager
{
    internal static string PERSONS_FILENAME = "res/common/configs/persons.xml";

    private HashTable<string, DRADARIA_PersonType> m_personType = new HashTable<string, DRADARIA_PersonType>();

    public CPersonTypeManager()
    {
        XDictionary personListNode = DataLoader.Instance.LoadDictFromTextFile(PERSONS_FILENAME, "personList");
        GlobalFunctions.ASSERT(personListNode != null, "Can't load Person's data file");
        int cntPerson = personListNode.ItemCount("person");

        for (int cntItem = 0; cntItem < cntPerson; cntItem++)
        {
            XDictionary pNode = personListNode.GetListItem("person", cntItem);
            GlobalFunctions.ASSERT(pNode != null, "No one person node was found in xml-file");

            DRADARIA_PersonType pType = new DRADARIA_PersonType(pNode);
            m_personType.Set(pType.GetName(), pType);
        }
    }

    public virtual void Dispose()
    {
        m_personType.DeleteContents();
    }

    public DRADARIA_PersonType GetType(XString name)
    {
        return m_personType.GetValue(name);
    }
}
