/*
 * Holds one binary blob and its byte count as a profile data collection that is stored in a file.
 * getData writes the blob as a single DATA attribute, and setData(CHash) reads it back by base64
 * decoding. copyData and setData(byte[], int) copy the bytes into a fresh array owned by this
 * object. compareData checks the size first and then each byte.
 */
using com.zenmetor.shared;

public class CFileData1 : CSaveRestoreInterface
{
	public CFileData1() : base((int)COLLECTION_TYPE, FILEDATA1_CURRENT_VERSION, BackingStoreType.BST_FILE)
    {        
        m_data = null;
        resetData();
	}

	public override void resetData() 
	{
        // Only the count is cleared; m_data keeps its old array, and m_size alone decides how many
        // of its bytes count.
        m_size = 0;
	}

	public override void getData(CVector<CNGSAttribute> attributes) 
    {
        CStrWChar wDATA = (CStrWChar)getwTokenNameFor(DATA);

        CNGSAttribute attData = new CNGSAttribute(wDATA, m_data, m_size, m_collectionType);

        attributes.Add(attData);
    }

	public override void setData(CHash attributes) 
    {
        resetData();
        string key = getTokenNameFor(DATA).ToString();

        object pObj = null;

        if (attributes.Find<object>(key, ref pObj))
        {
            // getVal_base64 decodes the attribute and writes the decoded length into m_size
            // through the ref argument.
            m_data = ((CNGSAttribute)pObj).getVal_base64(ref m_size);
        }
        else
        {
            dataNotFound();
        }
	}

    public override bool compareData(CSaveRestoreInterface pData)
    {
        // The sizes are compared first, then the bytes of the blobs.
        CFileData1 pCFileData1 = (CFileData1)pData;

        bool bResult = m_size == pCFileData1.m_size;
        for (int i = 0; bResult && i < m_size; i++)
        {
            bResult = m_data[i] == pCFileData1.m_data[i];
        }
        
        return bResult;
	}

	public override bool copyData(CSaveRestoreInterface pSource) 
    {
        CFileData1 pCFileData1 = (CFileData1)pSource;

        init(pCFileData1);

        return true;
	}

	public override CStrWChar asString() 
    {
        CStrWChar pResult = new CStrWChar("size=" + m_size);
        return pResult;
	}

    public override void debugPrint() 
	{
		debugPrintBase();
	}

	public void setData(byte[] data, int size)
	{
        m_size = size;
        // When given this object's own array, only the size changes, so the array is not copied
        // onto itself.
        if (data == m_data)
        {
            return;
        }

        m_data = new byte[m_size];
        data.CopyTo(m_data, 0);
	}

    public int getSize()
    {
        return m_size;
    }

	public byte[] getData()
	{
        return m_data;
	}

	// Private functions
	private void init(CFileData1 data)
	{
        if (this == data)
        {
            return;
        }

        setData(data.m_data, data.m_size);
        
    }
	private static string DATA = "DATA";

	private static ProfileDataCollectionType COLLECTION_TYPE = ProfileDataCollectionType.PDCT_FILEDATA1;
	private static int FILEDATA1_CURRENT_VERSION = 1;

	byte[] m_data;
    int m_size;
}
