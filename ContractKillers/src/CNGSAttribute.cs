/*
 * Wraps one named value, either an integer or a string, in a CObjectMapObject so it can be sent in
 * messages. The map has the fixed keys "name", "type", "collectiontype", and then "intValue" or
 * "stringValue". Each constructor calls init to write the first three keys and then adds the
 * value. The getters read the same keys back and cast them, so a getter only makes sense when it
 * matches the stored type. createRankedQueryObject builds a separate query map from an attribute's
 * name.
 */
using System;
using com.zenmetor.shared;

public class CNGSAttribute
{
    // collectiontype = COLLECTIONTYPE_NOT_USED indicates a single data point, not a collection
	const int COLLECTIONTYPE_NOT_USED = -1;

	/// <summary>
	/// The numeric constructors differ only in the type tag they store. Every one of them keeps the
	/// value under "intValue", so the tag is the only record of the width the caller intended.
	/// </summary>
	public CNGSAttribute(CStrWChar name, byte dataValue, int collectionType = COLLECTIONTYPE_NOT_USED)
	{
		init(name, eDataType.NGS_UINT8, collectionType);		
        m_dataObject.addEntry("intValue", new CObjectMapInt((int)dataValue));		
	}
	public CNGSAttribute(CStrWChar name, ushort dataValue, int collectionType = COLLECTIONTYPE_NOT_USED)
	{
		init(name, eDataType.NGS_UINT16, collectionType);		
        m_dataObject.addEntry("intValue", new CObjectMapInt((int)dataValue));			
	}
	public CNGSAttribute(CStrWChar name, uint dataValue, int collectionType = COLLECTIONTYPE_NOT_USED)
	{
		init(name, eDataType.NGS_UINT32, collectionType);		
        m_dataObject.addEntry("intValue", new CObjectMapInt(dataValue));		
	}
	public CNGSAttribute(CStrWChar name, ulong dataValue, int collectionType = COLLECTIONTYPE_NOT_USED)
	{
		init(name, eDataType.NGS_UINT64, collectionType);		
        m_dataObject.addEntry("intValue", new CObjectMapInt(dataValue));
	}
	public CNGSAttribute(CStrWChar name, char dataValue, int collectionType = COLLECTIONTYPE_NOT_USED)
	{
		// A char is tagged NGS_INT8 and stored as its character code, and getVal_int8 casts that
		// code back to char.
		init(name, eDataType.NGS_INT8, collectionType);
        m_dataObject.addEntry("intValue", new CObjectMapInt((int)dataValue));
	}
	public CNGSAttribute(CStrWChar name, short dataValue, int collectionType = COLLECTIONTYPE_NOT_USED)
	{
		init(name, eDataType.NGS_INT16, collectionType);		
        m_dataObject.addEntry("intValue", new CObjectMapInt((int)dataValue));			
	}
	public CNGSAttribute(CStrWChar name, int dataValue, int collectionType = COLLECTIONTYPE_NOT_USED)
	{
		init(name, eDataType.NGS_INT32, collectionType);		
        m_dataObject.addEntry("intValue", new CObjectMapInt((int)dataValue));			
	}
	public CNGSAttribute(CStrWChar name, long dataValue, int collectionType = COLLECTIONTYPE_NOT_USED)
	{
		init(name, eDataType.NGS_INT64, collectionType);		
        m_dataObject.addEntry("intValue", new CObjectMapInt(dataValue));	
	}
	/// <summary>
	/// The caller supplies the text. With isBase64 true it is tagged NGS_BASE64 and is expected to
	/// be Base64 already; it is not encoded here.
	/// </summary>
	public CNGSAttribute(CStrWChar name, CStrWChar dataValue, bool isBase64, int collectionType)
	{
        eDataType type = isBase64 ? eDataType.NGS_BASE64 : eDataType.NGS_STRING;
		init(name, type, collectionType);		
        m_dataObject.addEntry("stringValue", new CObjectMapString(dataValue));			
	}
	/// <summary>
	/// Only the first dataLength bytes of pDataToEncode are Base64-encoded, and the resulting text
	/// is stored like any other string value.
	/// </summary>
	public CNGSAttribute(CStrWChar name, /*in*/ byte[] pDataToEncode, int dataLength, int collectionType)
	{
		// Encode and convert to ascii
		init(name, eDataType.NGS_BASE64, collectionType);
        char[] encodedPtr = CNGSUtil.Base64Encode(pDataToEncode, (uint)dataLength);
        CStrWChar wcsEncodedString = new CStrWChar(encodedPtr);
		m_dataObject.addEntry("stringValue", new CObjectMapString(wcsEncodedString));
	}

	/// <summary>
	/// Writes the shared keys and resets the change timestamp to 0. Because every constructor calls
	/// it before adding the value entry, the keys that the getters rely on are always present.
	/// </summary>
	public void init(CStrWChar name, eDataType dataType, int colletionType)
	{
		m_dataObject.addEntry("name", new CObjectMapString(name));
		m_dataObject.addEntry("type", new CObjectMapInt((int)dataType));
		m_dataObject.addEntry("collectiontype", new CObjectMapInt(colletionType));
		m_lastUpdateTimestamp = 0;
	}
	
	// Type checking
	public bool typeCheck(eDataType dataType) { return ((long)((CObjectMapInt)m_dataObject.getEntry("type")).Value == (long)dataType); }
	
	// return the internal data representation so that attributes can be sent in messages
	public CObjectMapObject getDataObject() { return m_dataObject; }

	// Attribute info retrieval
	public CStrWChar getName() { return ((CObjectMapString)m_dataObject.getEntry("name")).get(); }
	public eDataType getDataType() { return ((eDataType)((CObjectMapInt)m_dataObject.getEntry("type")).Value); }
		
	public int getCollectionType() { return (int) ((CObjectMapInt)m_dataObject.getEntry("collectiontype")).Value; }
	public ulong getLastUpdatedInMS() { return m_lastUpdateTimestamp; }
	/// <summary>
	/// Integer division truncates the milliseconds, so 12345 ms gives 12 seconds.
	/// </summary>
	public uint getLastUpdatedInSeconds() { return (uint)(m_lastUpdateTimestamp / 1000); }

	// Get values for the attribute
	public char getVal_int8() { return (char)((CObjectMapInt)m_dataObject.getEntry("intValue")).Value; }
	public short getVal_int16() { return (short)((CObjectMapInt)m_dataObject.getEntry("intValue")).Value; }
	public int getVal_int32() { return (int)((CObjectMapInt)m_dataObject.getEntry("intValue")).Value; }
	public long getVal_int64() { return (long)((CObjectMapInt)m_dataObject.getEntry("intValue")).Value; }
	
	/// <summary>
	/// The unsigned getters keep only the low bits of the stored value. For example, a stored 300
	/// read through getVal_uint8 gives 44, which is 300 minus 256.
	/// </summary>
	public byte getVal_uint8() { return (byte)((CObjectMapInt)m_dataObject.getEntry("intValue")).Value; }
	public ushort getVal_uint16() { return (ushort)((CObjectMapInt)m_dataObject.getEntry("intValue")).Value; }
	public uint getVal_uint32() { return (uint)((CObjectMapInt)m_dataObject.getEntry("intValue")).Value; }
	public ulong getVal_uint64() { return (ulong)((CObjectMapInt)m_dataObject.getEntry("intValue")).Value; }

	public CStrWChar getVal_string() { return ((CObjectMapString)m_dataObject.getEntry("stringValue")).get(); }

	/// <summary>
	/// The Base64 text is converted to narrow characters and then decoded. numBytesReturned is set
	/// to the decoded length.
	/// </summary>
	public byte[] getVal_base64(ref int numBytesReturned) 
	{ 
		CStrWChar wcstrInputString = ((CObjectMapString)m_dataObject.getEntry("stringValue")).get();
        CStrChar cstrInputString = CNGSUtil.WStrToCStr(wcstrInputString);

		// The buffer is as long as the encoded text, which is always enough because n Base64
		// characters decode to at most 3n/4 bytes. For example, 8 characters decode to at most 6
		// bytes. Bytes past numBytesReturned are not part of the result.
		byte[] outputPtr = new byte[cstrInputString.GetLength()];
        numBytesReturned = CNGSUtil.Base64Decode(ref outputPtr, cstrInputString.ToCharArray(), cstrInputString.GetLength());
        return outputPtr; 
	}

	// returns parameters for the global getRankings function of Query
	public static CObjectMapObject createRankedQueryObject(ref CNGSAttribute attribute, int count = 1, int lowerlimit = 1, int upperlimit = 1, string sortorder = CNGSAttribute.ATTRIBUTE_SORT_DESCENDING, uint attrType = 0x07)
	{
		// Only the attribute's name is taken from the attribute. The type code stored in the query
		// comes from attrType, not from the attribute's own type.
		CObjectMapObject queryMap = new CObjectMapObject();
		queryMap.addEntry("type", new CObjectMapInt(attrType));
		queryMap.addEntry("name", new CObjectMapString(attribute.getName()));
		queryMap.addEntry("sortorder", new CObjectMapString(sortorder));		// sortorder is stored as a string
		queryMap.addEntry("count", new CObjectMapInt(count));

		// The lowerlimit and upperlimit entries are added only when count exceeds 1. With the
		// default count of 1, the map holds just type, name, sortorder and count.
		if(count > 1)
		{
			queryMap.addEntry("lowerlimit", new CObjectMapInt(lowerlimit));
			queryMap.addEntry("upperlimit", new CObjectMapInt(upperlimit));
		}
		
		return queryMap;
	}

	public void debugPrint()
	{
		// Check the name and type first
		CStrWChar wcsName = getName();
        CStrChar cstrName = CNGSUtil.WStrToCStr(wcsName);

		// For Base64 data, a fixed placeholder is used instead of the decoded bytes.
		if((getDataType() == eDataType.NGS_STRING) || (getDataType() == eDataType.NGS_BASE64))
		{
			CStrWChar wcsVal;
			if (getDataType() == eDataType.NGS_STRING)
				wcsVal = getVal_string();
			else
				wcsVal = new CStrWChar("<base64 data>");
            CStrChar cstrVal = CNGSUtil.WStrToCStr(wcsVal);
		}
		else
		{
			// Every non-string type is read as a single unsigned value from "intValue", whatever
			// its tag.
			ulong intVal = ((CObjectMapInt)m_dataObject.getEntry("intValue")).Value;
		}
	}


	/// <summary>
	/// This is the only store for the attribute's name, type, collection type and value.
	/// getDataObject returns this same instance, so changes made to it by callers affect the
	/// attribute.
	/// </summary>
	private CObjectMapObject m_dataObject = new CObjectMapObject();

	// avoid stringly typed interface by declaring a public static variable for the sort orders
	public const string ATTRIBUTE_SORT_DESCENDING = "desc";
	public const string ATTRIBUTE_SORT_ASCENDING = "asc";

	// local time of last data change
	private ulong m_lastUpdateTimestamp;
};
