/*
 * Holds one tip read from an XML node: the localized desc text and the resource id found for the
 * picture attribute. A null node leaves the text unset.
 */
using com.zenmetor.shared;

public class CTip
{
    public CTip(XDictionary pNode) 
    {
        m_picResID = null;
        Parse(pNode);
    }
    
    public string GetDesc()
    {
        return m_tip;
    }
    
    public string GetPictureResID()
    {
        return m_picResID;
    }
    
    void Parse(XDictionary pNode)
    {
        if (!GlobalFunctions.CHECK(pNode != null, "Invalid Tip node pointer"))
        {
            return;
        }

        m_tip = Window.ResString(CXmlHelper.GetAttributeValue(pNode, "desc"));

        XString stringPIC = CXmlHelper.GetAttributeValue(pNode, "picture");
        m_picResID = App.RM().getResourceID(stringPIC);

        GlobalFunctions.ASSERT(m_picResID != null, "Can't find tip's picture resource");
    }
    
    string m_tip;
    string m_picResID;
};
