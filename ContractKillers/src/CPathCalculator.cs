/*
 * Wraps an AI map and forwards path queries to it. Init must be called first, or every query fails
 * its map check and returns false. The attack-point query also moves the path's unit body
 * registration to the chosen destination point.
 */
#region CPathCalculator
public class CPathCalculator : ICDisposable
{
	private CGameAIMap		m_pMap;
	
//	Constructor(s) / Destructor

    public CPathCalculator()
    {
        m_pMap = null;
    }
	
//  ICDisposable implementation
	public virtual void Dispose()
    {
    }
	
//	Methods
	
	public void Init(CGameAIMap pMap)
	{
		// The assert only reports a null map; the assignment still happens, so later queries catch
		// it through their CHECK.
		GlobalFunctions.ASSERT(pMap != null, "Pointer must to be non zero");
		m_pMap = pMap;
	}
	
	public bool FindPath(CPath pPath, int fromCellID, int toPointID)
	{
		if (!GlobalFunctions.CHECK(m_pMap != null, "Invalid pointer to AI map"))
			return false;
        GlobalFunctions.ASSERT(pPath != null, "Pointer to CPath must be valid");
        return m_pMap.FindPath(ref pPath, fromCellID, toPointID);
	}
	
    public bool FindPathToNearestExitPoint(CPath pPath, int fromCellID)
    {
        if (!GlobalFunctions.CHECK(m_pMap != null, "Invalid pointer to AI map"))
            return false;
        GlobalFunctions.ASSERT(pPath != null, "Pointer to CPath must be valid");
        return m_pMap.FindPathToNearestExitPoint(ref pPath, fromCellID);
    }

    public bool FindPathToNearestAttackPoint(CPath pPath, int fromCellID, int cameraID, bool isPosSafe)
    {
        if (!GlobalFunctions.CHECK(m_pMap != null, "Invalid pointer to AI map"))
			return false;
        GlobalFunctions.ASSERT(pPath != null, "Pointer to CPath must be valid");
        bool bRes = m_pMap.FindPathToNearestAttackPoint(ref pPath, fromCellID, cameraID, isPosSafe);
        // On success the body is unregistered first and then registered in the path's destination
        // point, so the map does not keep it at its old place.
        if (bRes)
        {
            CUnitBody pUnitBody = pPath.GetBody();
            m_pMap.UnregisterUnitBody(ref pUnitBody);
            int DestinationPointID = pPath.GetDestinationPointID();
            m_pMap.RegisterUnitBodyInPoint(ref pUnitBody, DestinationPointID);
        }
        return bRes;
    }
};
#endregion //CPathCalculator
