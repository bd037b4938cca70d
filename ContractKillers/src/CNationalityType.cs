/*
 * Holds one nationality read from config: its name plus lists of male first names, female first
 * names and surnames. GetRandomFullName joins a random first name for the requested gender with a
 * random surname, separated by a space.
 */
using System.Linq;
using com.zenmetor.shared;

public class CNationalityType : ICDisposable
{
    public CNationalityType(XDictionary pNode)
    {
        Parse(pNode);
    }

    public virtual void Dispose()
    {
    }

    public XString GetName() {  return m_name; }

    /// <summary>
    /// Draws the first name and the surname independently, so each list used must hold at least one
    /// entry; each random index spans 0 to count minus one.
    /// </summary>
    public XString GetRandomFullName(bool isMan)
    {
        XString firstName = GetFirstName(isMan);
        int cntName = m_surName.Size();
        int randomIndex = CRandGen.GetInstance().GetRandRange(0, cntName - 1);
        XString surName = m_surName.ElementAt(randomIndex);
        XString fullName = firstName + " " + surName;
        return fullName;
    }

    private void Parse(XDictionary pNode)
    {
        GlobalFunctions.ASSERT(pNode != null, "Algorithm works wrong. This pointer must be non zero");

        // Name
        m_name = CXmlHelper.GetAttributeValue(pNode, "name");

        ParseName(ref m_firstManName, "firstNameManData", pNode);
        ParseName(ref m_firstWomanName, "firstNameWomanData", pNode);
        ParseName(ref m_surName, "surnameData", pNode);
    }

    /// <summary>
    /// Appends the name attribute of every list item under pPrefix, in file order; a prefix with no
    /// items leaves the vector unchanged.
    /// </summary>
    private void ParseName(ref CVector<XString> vec, string pPrefix, XDictionary pNode)
    {
        int cntName = pNode.ItemCount(pPrefix);

        for (int cntItem = 0; cntItem < cntName; cntItem++)
        {
            XDictionary pManNode = pNode.GetListItem(pPrefix, cntItem);
            XString name = CXmlHelper.GetAttributeValue(pManNode, "name");
            vec.AddElement(name);
        }
    }

    /// <summary>
    /// A true isMan picks from the male list; false falls through to the female list.
    /// </summary>
    private XString GetFirstName(bool isMan)
    {
        int randIndex;
        if (isMan)
        {
            int cntFirstManName = m_firstManName.Size();
            randIndex = CRandGen.GetInstance().GetRandRange(0, cntFirstManName - 1);
            return m_firstManName.ElementAt(randIndex);
        }
        int cntFirstWomanName = m_firstWomanName.Size();
        randIndex = CRandGen.GetInstance().GetRandRange(0, cntFirstWomanName - 1);
        return m_firstWomanName.ElementAt(randIndex);
    }

    private XString m_name = new XString();
    private CVector<XString> m_firstManName = new CVector<XString>();
    private CVector<XString> m_firstWomanName = new CVector<XString>();
    private CVector<XString> m_surName = new CVector<XString>();
};
