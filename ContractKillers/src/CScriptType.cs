/*
 * Holds one script definition parsed from an XML node. The definition has a name, an "info" block
 * with location, camera, level range and loop flag, a swarm map point, and an ordered list of
 * waypoints. Each waypoint pairs a map point id with an idle behaviour id. Everything is read once
 * in the constructor and exposed through getters, and the indexed waypoint getters return -1 for
 * an index outside the list.
 */
using com.zenmetor.shared;

public class CScriptType
{
	public CScriptType(XDictionary pNode)
	{
		// These defaults hold only until Parse reads the real values.
		m_cameraID = 0;
		m_swarmPointID = -1;
		Parse(pNode);
	}

	public void Dispose()
	{
	}

    public XString GetName()
    {
        return m_name;
    }

    public XString GetLocation()
    {
        return m_location;
    }

    public int GetSwarmPointID()
    {
        return m_swarmPointID;
    }

    public int GetWayPointCount()
    {
        return m_wayPoint.Size();
    }

    /// <summary>
    /// After reporting it through CHECK, returns -1 for an index outside 0 to count-1.
    /// </summary>
    public int GetWayPointID(int index)
    {
        if (GlobalFunctions.CHECK(index >= 0 && index < m_wayPoint.Size(), "Wrong way point index") == false)
        {
            return -1;
        }
        else
        {
            return m_wayPoint.ElementAt(index).mapID;
        }
    }

    /// <summary>
    /// Follows the same bounds rule as GetWayPointID and returns the idle id paired with that
    /// waypoint.
    /// </summary>
    public int GetEldeBehaviorID(int index)
    {
        if (GlobalFunctions.CHECK(index >= 0 && index < m_wayPoint.Size(), "Wrong way point index") == false)
        {
            return -1;
        }
        else
        {
            return m_wayPoint.ElementAt(index).idleID;
        }
    }

    public bool IsWayPointLooped()
    {
        return m_bIsLooped;
    }

    public int GetCameraId()
    {
        return m_cameraID;
    }

	public int GetMinLevel()
	{
		return m_minLevel;
	}

	public int GetMaxLevel()
	{
		return m_maxLevel;
	}

	private void Parse(XDictionary pNode)
	{
		// Sections are read in the order name, info, swarmPoint, points, and each missing section
		// is reported by ASSERT.
		GlobalFunctions.ASSERT(pNode != null, "Algorithm works wrong. This pointer must be non zero");	
		// name
		m_name = CXmlHelper.GetAttributeValue(pNode, "name");

		//info
		XDictionary pInfoNode = pNode.Dict("info");
		GlobalFunctions.ASSERT(pInfoNode != null, "Xml-file doesn't contain 'info' section");
		ParseInfo(pInfoNode);

		// swarmPoint
		XDictionary psPointNode = pNode.Dict("swarmPoint");
		GlobalFunctions.ASSERT(psPointNode != null, "Can't find node swarmPoint");
		m_swarmPointID = CXmlHelper.GetAttributeValue(psPointNode, "mapPointID").ToInt();

		// points 
		XDictionary pPointsNode = pNode.Dict("points");
		GlobalFunctions.ASSERT(pPointsNode != null, "Xml-file doesn't contain 'points' section");
		ParsePoints(pPointsNode);
	}

	private void ParseInfo(XDictionary pNode)
	{
        m_location = CXmlHelper.GetAttributeValue(pNode, "location");

		m_cameraID = CXmlHelper.GetAttributeValue(pNode, "cameraID").ToInt();

		m_minLevel = CXmlHelper.GetAttributeValue(pNode, "minLevel").ToInt();

		m_maxLevel = CXmlHelper.GetAttributeValue(pNode, "maxLevel").ToInt();

		int looped = CXmlHelper.GetAttributeValue(pNode, "looped").ToInt();
		// Only the value 1 turns looping on; 0 or any other number leaves it off.
		if(looped == 1)
		{
			m_bIsLooped = true;
		}
		else
		{
			m_bIsLooped = false;
		}
	}

	private void ParsePoints(XDictionary pNode)
	{
		GlobalFunctions.ASSERT(pNode != null, "Algorithm works wrong. This pointer must be non zero");

		// Waypoints keep their file order, which is the order GetWayPointID indexes.
		int count = pNode.ItemCount("waypoint");
		for (int i = 0; i < count; ++i)
		{
			XDictionary pPointNode = pNode.GetListItem("waypoint", i) as XDictionary;
			SMapPoint mapPoint = new SMapPoint();
			
			mapPoint.mapID	= CXmlHelper.GetAttributeValue(pPointNode, "mapPointID").ToInt();
			mapPoint.idleID = CXmlHelper.GetAttributeValue(pPointNode, "idleID").ToInt();

			m_wayPoint.AddElement(mapPoint);
		}
	}

	struct SMapPoint
	{
        public int mapID;
        public int idleID;
	};
	
    private int m_cameraID;
    private int m_swarmPointID;
	private bool m_bIsLooped;

	private int m_minLevel;
	private int m_maxLevel;

    XString m_name = new XString();
    XString m_location = new XString();
	CVector<SMapPoint> m_wayPoint = new CVector<SMapPoint>();
}
