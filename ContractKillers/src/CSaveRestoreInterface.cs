/*
 * Base for profile data collections that turn their state into named attributes and back.
 * getAllData adds four header attributes (collection type, save status, version, backing store)
 * and then calls the subclass getData. setAllData resets, reads the same four headers and then
 * calls the subclass setData. Every attribute name is built from the collection's base name, which
 * is looked up from the collection type, so names depend on that type being valid. A missing
 * attribute marks the save status as no data instead of failing.
 */
using com.zenmetor.shared;

public abstract class CSaveRestoreInterface
{
    private const string COLLECTIONTYPE = "COLLECTIONTYPE";
    private const string DATASAVESTATUS = "DATASAVESTATUS";
    private const string VERSION = "VERSION";
    private const string BACKINGSTORE = "BACKINGSTORE";

    /// <summary>
    /// The version this collection writes; it is set by the constructor and used by resetCommonData
    /// to restore m_version.
    /// </summary>
    int CURRENT_VERSION;

    protected int m_collectionType;
    protected CProfileManager.ProfileDataSaveStatus m_dataSaveStatus;
    protected int m_version;
    protected BackingStoreType m_bstBackingStoreType;

    public abstract void resetData();
    public abstract bool compareData(CSaveRestoreInterface pData);
    public abstract bool copyData(CSaveRestoreInterface pSource);
    public abstract void getData(CVector<CNGSAttribute> attributes);
    public abstract void setData(CHash attributes);

    void resetCommonData()
    {
        m_dataSaveStatus = CProfileManager.ProfileDataSaveStatus.PDSS_NO_DATA;
        m_version = CURRENT_VERSION;
    }

    public abstract CStrWChar asString();
    
    void init(CSaveRestoreInterface data)
    {
        resetCommonData();

        m_collectionType = data.m_collectionType;
        CURRENT_VERSION = data.CURRENT_VERSION;
        //notice: m_version is not copied. this allows data to be translated on the way in/out of CProfileData.  Instead, m_version is initialized to the current version. this matches the current behavior of async read/write operations.
        m_version = CURRENT_VERSION;

        m_bstBackingStoreType = data.m_bstBackingStoreType;
    }
    
    protected CSaveRestoreInterface()
    {
        // not allowed implicitly, must have pased version: DO NOT USE.
        throw new System.NotFiniteNumberException();
    }

    /// <summary>
    /// Subclasses pass their type and version here; the backing store defaults to BST_ATTRIBUTE,
    /// and CFileData1 passes BST_FILE.
    /// </summary>
    public CSaveRestoreInterface(int collectionType, int currentVersion, BackingStoreType bst = BackingStoreType.BST_ATTRIBUTE)
    {
        //leave these. CProfileManager relys on this to be safe.
        resetCommonData();

        m_collectionType = collectionType;
        CURRENT_VERSION = currentVersion;
        m_version = CURRENT_VERSION;
        m_bstBackingStoreType = bst;
    }

    protected void dataNotFound()
    {
        m_dataSaveStatus = CProfileManager.ProfileDataSaveStatus.PDSS_NO_DATA;
    }

    public int getCollectionType() { return m_collectionType; }

    public CProfileManager.ProfileDataSaveStatus getDataSaveStatus() { return m_dataSaveStatus; }

    public void setDataSaveStatus(CProfileManager.ProfileDataSaveStatus status) { m_dataSaveStatus = status; }

    public void getAllData(CVector<CNGSAttribute> attributes)
    {
        CStrWChar wCOLLECTIONTYPE = (CStrWChar)getwTokenNameFor(COLLECTIONTYPE);
        CStrWChar wDATASAVESTATUS = (CStrWChar)getwTokenNameFor(DATASAVESTATUS);
        CStrWChar wVERSION = (CStrWChar)getwTokenNameFor(VERSION);
        CStrWChar wBACKINGSTORE = (CStrWChar)getwTokenNameFor(BACKINGSTORE);

        CNGSAttribute attCollectionType = new CNGSAttribute(wCOLLECTIONTYPE, m_collectionType, m_collectionType);
        CNGSAttribute attDSS = new CNGSAttribute(wDATASAVESTATUS, (int)m_dataSaveStatus, m_collectionType);
        CNGSAttribute attVersion = new CNGSAttribute(wVERSION, m_version, m_collectionType);
        CNGSAttribute attBST = new CNGSAttribute(wBACKINGSTORE, (int)m_bstBackingStoreType, m_collectionType);

        attributes.Add(attCollectionType);
        attributes.Add(attDSS);
        attributes.Add(attVersion);
        attributes.Add(attBST);

        getData(attributes);
    }

    public void setAllData(CHash attributes)
    {
        resetAllData();

        CNGSAttribute pAttribute = null;
        CNGSAttribute pAttribute2 = null;
        CNGSAttribute pAttribute3 = null;
        CNGSAttribute pAttribute4 = null;

        // All four names are built before any lookup, from the collection type held on entry; a
        // collection type read below only affects the names used by the subclass setData at the
        // end.
        CStrChar tokenCOLLECTIONTYPE = getTokenNameFor(COLLECTIONTYPE);
        CStrChar tokenDATASAVESTATUS = getTokenNameFor(DATASAVESTATUS);
        CStrChar tokenVERSION = getTokenNameFor(VERSION);
        CStrChar tokenBST = getTokenNameFor(BACKINGSTORE);

        if (attributes.Find<CNGSAttribute>(tokenCOLLECTIONTYPE.ToString(), ref pAttribute))
        {
            m_collectionType = pAttribute.getVal_int32();
        }
        else
        {
            dataNotFound();
        }

        if (attributes.Find<CNGSAttribute>(tokenDATASAVESTATUS.ToString(), ref pAttribute2))
        {
            m_dataSaveStatus = (CProfileManager.ProfileDataSaveStatus)pAttribute2.getVal_int32();
        }
        else
        {
            dataNotFound();
        }

        if (attributes.Find<CNGSAttribute>(tokenVERSION.ToString(), ref pAttribute3))
        {
            m_version = pAttribute3.getVal_int32();
        }
        else
        {
            // The checks run in order, and a later miss overrides an earlier read: if
            // DATASAVESTATUS is found but VERSION is missing, the status ends as no data.
            dataNotFound();
        }

        if (attributes.Find<CNGSAttribute>(tokenBST.ToString(), ref pAttribute4))
        {
            m_bstBackingStoreType = (BackingStoreType)pAttribute4.getVal_int32();
        }
        else
        {
            dataNotFound();

        }

        setData(attributes);
    }

    public void resetAllData()
    {
        resetCommonData(); //must do before reset data

        resetData();
    }

    public bool compareAllData(CSaveRestoreInterface data)
    {
        // Only collection type and version take part here; save status and backing store are not
        // compared.
        bool bResult = m_collectionType == data.m_collectionType && m_version == data.m_version;
        if (bResult)
        {
            bResult = compareData(data);
        }
        return bResult;
    }

    public bool copyAllData(CSaveRestoreInterface sourceData)
    {
        if (this == sourceData)
        {
            return true;
        }
        else
        {
            m_collectionType = sourceData.m_collectionType;
            m_dataSaveStatus = sourceData.m_dataSaveStatus;
            // Unlike the private init, this copies the source's version as well, so a copied
            // collection keeps the version it was read with.
            m_version = sourceData.m_version;
            
            m_bstBackingStoreType = sourceData.m_bstBackingStoreType;

            bool bResult = copyData(sourceData);

            return bResult;
        }
    }

    /// <summary>
    /// Builds base name, underscore, then token; for a base name X and the token VERSION the key is
    /// X_VERSION.
    /// </summary>
    public CStrChar getTokenNameFor(string token)
	{
        CStrChar key = new CStrChar();
        key += getBaseName();
        key += (CStrChar)"_";
        key += (CStrChar)token;

        return key;
	}

    public CStrWChar getwTokenNameFor(string token)
    {
        CStrChar key = getTokenNameFor(token);
        CStrWChar wKey = (CStrWChar)key.ToString();

        return wKey;
    }

    public CStrWChar getFilename()
	{
        // For a base name X the file name is X.dat.
        CStrWChar filename = (CStrWChar)getBaseName().ToString();
        filename += (CStrWChar)(".dat");
        return filename;
    }

    public void debugPrintBase()
    {

    }

    public void setBackingStoreType(BackingStoreType bst)
    {
        m_bstBackingStoreType = bst;
    }
    public BackingStoreType getBackingStoreType()
    {
        return m_bstBackingStoreType;
    }

    public virtual CStrChar getBaseName()
    {
        CProfileManager profileManager = CNGS.GetInstance().GetProfileManager();
        // TypeStrings is indexed relative to the profile manager's base collection: with a base
        // collection of 100 and a type of 103, entry 3 is used.
        return (CStrChar)ProfileDataCollection.TypeStrings[m_collectionType - profileManager.getBaseCollection()];
    }

    public virtual bool isValidJsonData(byte[] jsonData, uint size)
    {
        if (jsonData == null)
        { 
            return false; 
        }
        // At least three bytes are needed because the last three are checked; this also keeps size
        // - 3 from wrapping around in unsigned arithmetic.
        if (size < 3)
        {
            return false;
        }
        byte c0 = jsonData[size - 3];
        byte c1 = jsonData[size - 2];
        byte c2 = jsonData[size - 1];
        // A zero among the last three bytes passes without any further check.
        if (c0 == 0 || c1 == 0 || c2 == 0)
        { //no foul
            return true;
        }

        // Otherwise the data must end exactly in these three characters, so a buffer ending in ]}
        // followed by a newline fails.
        if (c0 == '}' && c1 == ']' && c2 == '}')
        { //input end appears valid
            return true;
        }
        return false;
    }

    public virtual void debugPrint()
    {

    }
}
