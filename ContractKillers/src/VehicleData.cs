using System;
using System.Linq;
using Microsoft.Xna.Framework;

#if false
//
// CVehicleType
//
public class CVehicleType
{
    private XString m_name = new XString();
    private XString m_modelResourceID = new XString();
    private XString m_mapResourceID = new XString();
    private XString m_anmResourceID = new XString();
    private XString m_imageResourceID = new XString();
    
    public XString GetName()
    {
        return m_name;
    }
    
    public XString GetModelResourceID()
    {
        return m_modelResourceID;
    }
    
    public XString GetMapResourceID()
    {
        return m_mapResourceID;
    }
    
    public XString GetAnmResourceID()
    {
        return m_anmResourceID;
    }
    
    public String GetImageResourceID()
    {
        return (string)m_imageResourceID;
    }

    // Parse CVehicleType instance by the xml node
    // Requirement: 
    //  pNode shouldn't be NULL
    public void Parse(XDictionary pNode)
    {
        m_name = CXmlHelper.GetAttributeValue(pNode, "name");

        XDictionary pModelNode = pNode.Dict("model");
        
        if(GlobalFunctions.CHECK(pModelNode != null,
            "There is none 'model' node"))
        {
            m_modelResourceID = CXmlHelper.GetAttributeValue(pModelNode, "res");
            m_mapResourceID = CXmlHelper.GetAttributeValue(pModelNode, "map");
            m_anmResourceID = CXmlHelper.GetAttributeValue(pModelNode, "anm");
        }
        
        XDictionary pImageNode = pNode.Dict("image");
        
        if(GlobalFunctions.CHECK(pImageNode != null,
            "There is none 'image' node"))
        {
            m_imageResourceID = GlobalFunctions.prepareImageResourceID(CXmlHelper.GetAttributeValue(pImageNode, "res"));
        }
    }
}
#endif

//
// CVehicleManager
//
public class CVehicleManager
{
    internal static string VEHICLE_FILENAME = "res/common/configs/vehicles.xml";
    internal const string VEHICLE_ROOT_NODE = "vehiclelist";
    internal const string VEHICLE_KEY = "vehicle";
    
    private com.zenmetor.shared.CVector<CVehicleType> m_vehicle = new com.zenmetor.shared.CVector<CVehicleType>();

    /// <summary>
    /// Loads every "vehicle" item from the vehicle config, in file order. The file and its root
    /// node are expected to exist.
    /// </summary>
    public CVehicleManager()
    {
        XDictionary pNodeVehicleList = DataLoader.Instance.LoadDictFromTextFile(VEHICLE_FILENAME, VEHICLE_ROOT_NODE);
        
        int count = pNodeVehicleList.ItemCount(VEHICLE_KEY);
        
        for(int i = 0; i < count; ++i)
        {
            var pNodeItem = pNodeVehicleList.GetListItem(VEHICLE_KEY, i);
            
            CVehicleType type = new CVehicleType();
            type.Parse(pNodeItem);
            m_vehicle.AddElement(type);
        }
    }

    public virtual void Dispose()
    {
        DGHelper.SAFE_DELETE_VECTOR(ref m_vehicle);
    }

    /// <summary>
    /// Returns null when no vehicles were loaded. Otherwise each vehicle is picked with equal
    /// chance, since the range is inclusive of both ends.
    /// </summary>
    public CVehicleType GetRandomVehicle()
    {
        int count = m_vehicle.Size();
        
        if (!GlobalFunctions.CHECK(count > 0, 
            "Manager dosn't have any vehicle"))
            return null;
        
        com.zenmetor.shared.CRandGen rand = com.zenmetor.shared.CRandGen.GetInstance();

        int index = rand.GetRandRange(0, count - 1);

        if (!GlobalFunctions.CHECK(index >= 0 && index < count, 
            "Random works wrong"))
        {
            index = MathLib.Clamp(index, 0, count - 1);
        }
        
        return m_vehicle.ElementAt(index);
    }
}
