using System;
using com.zenmetor.shared;

/////////////////////////////////////////////
// May the Source be with you!             //
// LF / CRLF / Tabs = 4                    //
// 789012345678901234567890123456789012345 //
/////////////////////////////////////////////

public partial class CNGSJSONData : CNGSServerObject
{
	/// <summary>
	/// Written into every save file header by SaveToDisk and compared by LoadFromDisk, so changing
	/// it makes existing cache files be rejected.
	/// </summary>
	public uint CURRENT_FILE_VERSION = 256;
	public string EXPIRATON_FORMAT = "%a, %d %b %Y %H:%M:%S %Z";
	public string MASK = "x0x0x0x0";
	public int TEMPBUFFERSIZE = 65536;
	/// <summary>
	/// Fallback base URL used by GetContent when no download URL is set; request paths are appended
	/// with no separator, so it must end with a slash.
	/// </summary>
	public string SERVER_URL = "http://downloads.example/content/";
	
	/// <summary>
	/// Free runs first so that a rejected or missing cache leaves no stale parsed data. The disk
	/// result is passed on as bForce. LoadFromDisk returns false when the file cannot be opened and
	/// true when it rejects the file (clock behind, version or CRC mismatch); otherwise it returns
	/// the stream's GetFail value.
	/// </summary>
	public void Load()
	{
		Free();
		bool retVal = LoadFromDisk(m_filename);
		LoadFromServer(retVal);
		// The event is sent right after the request starts, without waiting for the reply;
		// HandleValidateCNGSJSONDataResponse sends it again if the same step is still current.
		if (CNGSLoginFlow.GetInstance().IsRunning() && CNGSLoginFlow.GetInstance().GetCurrentStep().GetClassId() == CNGSLoginStep.ClassId_CNGSLoginStep_CheckOverrideData)
		{
            CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "Override");
		}
	}
	
	public void Free()
	{
		m_pObjectMapValue = null;
	}
	
	/// <summary>
	/// True only while a transfer is flagged and a transport exists; HandleUpdate drops the
	/// transport once a response is handled, which makes this false.
	/// </summary>
	public bool IsBusy()
	{
		return (m_isBusy && m_pContentHTTPtransport != null);
	}
	
	// IntAttribute
	public bool FindIntAttribute(CStrWChar name, CStrWChar attr, out ulong pOut)
	{
		pOut = 0;
		if (m_pObjectMapValue != null)
		{
			// pData only wraps the root so that getDataAt can be called on it.
			CObjectMap pData = new CObjectMap(m_pObjectMapValue);
			if (m_pObjectMapValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
			{
				CObjectMapValue pCat = pData.getDataAt(name);
				if((pCat != null) && (pCat.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT))
				{
					CObjectMapObject pItemObj = (CObjectMapObject)pCat;
					if (entryIsExpired(pItemObj)) { return false; }
					CObjectMapValue pAttrValue = null;
					if (entryHasActiveSale(pItemObj))
					{ // sale attributes take precedence (but inherit if not in sale)
						pItemObj = (CObjectMapObject)pItemObj.getEntry((CStrWChar)"sale");
				   }
					pAttrValue = pItemObj.getEntry(attr);
					if (pAttrValue != null && pAttrValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
					{
						CObjectMapInt pValue = (CObjectMapInt)pAttrValue;
						pOut = pValue.get();
						return true;
					}
				}
			}
		}
		return false;
	}
	
	// StringAttribute
	public bool FindStringAttribute(CStrWChar name, CStrWChar attr, out CStrWChar pOut)
	{
		pOut = null;
		if (m_pObjectMapValue != null)
		{
			CObjectMap pData = new CObjectMap(m_pObjectMapValue);
			if (m_pObjectMapValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
			{
				CObjectMapValue pCat = pData.getDataAt(name);
				if ((pCat != null) && (pCat.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT))
				{
					CObjectMapObject pItemObj = (CObjectMapObject)pCat;
					CObjectMapValue pAttrValue = pItemObj.getEntry(attr);
					if((pAttrValue != null) && (pAttrValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING))
					{
						CObjectMapString pValue = (CObjectMapString)pAttrValue;
						pOut = pValue.get();
						return true;
					}
				} 
				else
				{
					if((pCat != null) && (pCat.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING))
					{
						CObjectMapString pValue = (CObjectMapString)pCat;
						pOut = pValue.get();
						return true;
					}
					else
					{
						if((pCat != null) && (pCat.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY))
						{
							CObjectMapString pValue = pCat as CObjectMapString;
							if (pValue != null)
							{
								pOut = pValue.get();
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}
	
	// BoolAttribute
	public bool FindBoolAttribute(CStrWChar name, CStrWChar attr, out bool pOut)
	{
		pOut = false;
		if (m_pObjectMapValue != null)
		{
			CObjectMap pData = new CObjectMap(m_pObjectMapValue);
			if (m_pObjectMapValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
			{
				CObjectMapValue pCat = pData.getDataAt(name);
				if ((pCat != null) && (pCat.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT))
				{
					CObjectMapObject pItemObj = (CObjectMapObject)pCat;
					if (entryIsExpired(pItemObj)) { return false; }
					CObjectMapValue pAttrValue = null;
					if (entryHasActiveSale(pItemObj))
					{ // sale attributes take precedence (but inherit if not in sale)
						pItemObj = (CObjectMapObject)pItemObj.getEntry((CStrWChar)"sale");
				   }
					pAttrValue = pItemObj.getEntry(attr);
					if((pAttrValue != null) && (pAttrValue.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_BOOL))
					{
						CObjectMapBool pValue = (CObjectMapBool)pAttrValue;
						pOut = pValue.get();
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Only the RESPONSE status is handled; any other status leaves the transport running for the
	/// next call. The reply is copied out and handed to the callback functor. The functor is then
	/// cleared so that the next GetContent installs a fresh default one; with no functor set, the
	/// reply is dropped. The transport and request are released afterwards.
	/// </summary>
	public void HandleUpdate(int timeElapsedMS)
	{
		if (m_pContentHTTPtransport != null)
		{
			m_pContentHTTPtransport.HandleUpdate( timeElapsedMS );

			// check for a finished transport to handle decoding
			int bytesCollected = 0;
			switch ( m_pContentHTTPtransport.GetStatus( out bytesCollected ) )
			{
			case SwpError.SWPHTTPTRANSPORT_RESPONSE:
				// A 304 reply is passed on as notModified, which makes the default handler keep
				// the current data.
				UInt32 notModified = (UInt32)(m_pContentHTTPtransport.GetResponseCode() == 304 ? 1 : 0);  // 304 is notModified
				int bytes = (int)m_pContentHTTPtransport.GetResponseLen();
				char[] cResponse = null;
				if (bytes > 0)
				{
					cResponse = new char[bytes];
					System.Array.Copy((System.Array)m_pContentHTTPtransport.GetResponsePtr(), (System.Array)cResponse, bytes);
				}

				if (m_pCallbackFunctor != null)
				{
					((CNGSJSONDataRequestFunctor)m_pCallbackFunctor).requestCompleteCallback(cResponse, bytes, notModified == 0 ? false : true);
					// Clearing here means a callback set through SetRequestCallback serves one
					// request only.
					m_pCallbackFunctor = null;
					if(bytes > 0)
					{
						m_pResponseData = new char[bytes];
						cResponse.CopyTo (m_pResponseData, 0);
					}
					else
					{
						m_pResponseData = null;
					}
					m_responseLength = bytes;
					m_responseReady = true;
				}
				m_pContentHTTPtransport.ClearResponse();  // prepare for next request
				m_pContentHTTPtransport.Cancel(); // clean things up
				m_pContentHTTPrequest = null;
				m_pContentHTTPtransport = null;
				
				break;		
			} // switch
		} // m_pContentHTTPtransport	
	}
	
	/// <summary>
	/// Returns a new string on each call, empty when no text has been loaded.
	/// </summary>
	public CStrWChar GetDataString()
	{
		if (m_datastring != null)
			return new CStrWChar(m_datastring);
		else
            return new CStrWChar("");
	}

    /// <summary>
    /// Replaces the raw text and reparses it at once; nothing is saved to disk.
    /// </summary>
    public void SetDataString(CStrWChar datastring)
    {
        m_datastring = ((CStrChar)datastring).ToCharArray();
        m_pObjectMapValue = CNGSJSONParser.decodeValue(m_datastring);
    }

	/// <summary>
	/// Only sets the field; SaveToDisk stamps the file with getCurrentTime, not with this value.
	/// </summary>
	public void SetLastAccessTime( int accessTime )
	{
		m_lastaccess = accessTime;
	}
	
	/// <summary>
	/// The path is m_datapath + "/570/XNA/" + m_dataname, e.g. "override/570/XNA/override.json"
	/// with the defaults; GetContent appends it to the base URL.
	/// </summary>
	public bool LoadFromServer(CStrWChar carrier, CStrWChar gameid, CStrWChar platform, bool bForce = false)
	{
		CStrWChar path = new CStrWChar( ((CStrChar)m_datapath).ToString() + "/570/XNA/" + ((CStrChar)m_dataname).ToString() );
		return LoadFromServer(path, bForce);
	}

	/// <summary>
	/// An empty URL makes GetContent fall back to SERVER_URL on the next request.
	/// </summary>
	public void SetDownloadServerURL(string url)
	{
		m_downloadServerURL = new CStrChar(url);
	}
	#region Protected methods
	/// <summary>
	/// Subclasses may change m_dataname through SetRequestName, but m_filename keeps naming the one
	/// cache file.
	/// </summary>
	protected CNGSJSONData()
	{
		m_pResponseData = null;
		m_pContentHTTPtransport = null;
		m_pContentHTTPrequest = null;
		m_pCallbackFunctor = null;
		m_responseLength = 0;
		m_responseReady = false;
		m_pObjectMapValue = null;
		m_datastring = null;
		m_disableSaving = false;
		m_isBusy = false;
		m_localVersion = 0;
		m_lastaccess = 0;
		m_filename = new CStrWChar("gbsio.dat");
        m_dataname = new CStrWChar("override.json");
        m_datapath = new CStrWChar("override");
	}

	public override void Dispose()
	{
	}

	protected void SetRequestName(CStrWChar requestName)
	{
		m_dataname = requestName;
	}
	
	protected CStrWChar GetRequestName()
	{
		return m_dataname;
	}

	/// <summary>
	/// GetContent keeps a functor set here instead of installing the default handler. HandleUpdate
	/// casts it to CNGSJSONDataRequestFunctor, so any other type throws InvalidCastException there.
	/// </summary>
	protected void SetRequestCallback(CNGSServerRequestFunctor pFunctor)
	{
		m_pCallbackFunctor = pFunctor;
	}
	
	/// <summary>
	/// A not-modified or empty reply keeps the current data. Otherwise the text is copied and
	/// parsed, then saved unless parsing gave null or saving is disabled. m_isBusy is cleared in
	/// every case.
	/// </summary>
	protected void HandleValidateCNGSJSONDataResponse(char[] pContentData, int sizeOfData, bool notModified )
	{
		if ( notModified == false && sizeOfData > 0 )
		{
			m_datastring = new char[sizeOfData];
			// CopyTo throws ArgumentException if pContentData is longer than sizeOfData;
			// HandleUpdate passes an array of exactly that length.
			pContentData.CopyTo(m_datastring, 0);
			m_pObjectMapValue = CNGSJSONParser.decodeValue(m_datastring);
			if(m_pObjectMapValue != null && m_disableSaving == false)
			{
				SaveToDisk();
			}
		}
		m_isBusy = false;
        if (CNGSLoginFlow.GetInstance().IsRunning() && CNGSLoginFlow.GetInstance().GetCurrentStep().GetClassId() == CNGSLoginStep.ClassId_CNGSLoginStep_CheckOverrideData)
		{
            CNGSLoginFlow.GetInstance().OnEvent(eLoginFlowEvent.LFW_Success, "Override");
		}
	}
	
	protected bool LoadFromDisk(CStrWChar cstr_filename)
	{
        string sFullPath;
		CFileUtil.GetApplicationDataPathForFile(out sFullPath, ((CStrChar)cstr_filename).ToString());
		CFileInputStream fileIS = new CFileInputStream();
		bool bSuccess = false; 
		if (fileIS.Open(sFullPath))
		{
			m_lastaccess = (int)fileIS.ReadUInt32();
			// make sure you didn't get abducted by aliens and check the time
			uint ui_now = getCurrentTime();
			// A negative difference means the saved time is later than the current network time,
			// and the cache is abandoned.
			double seconds = ((long)ui_now - m_lastaccess); 
			if(seconds < 0)
			{ // note that (now - m_lastaccess) >= 0 when (now != m_lastaccess)
				fileIS.Close();
				return true;
			}
			// check if the local file still matches with the game data version
			m_localVersion = (ulong)fileIS.ReadInt32();
			if((long)m_localVersion == GetCurrentVersion())
			{
				fileIS.ReadUInt32(); // size of the data
				uint uiCrcCalculated = 0;
				uint uiCrcStored = fileIS.ReadUInt32();
				// read the PAD
				uint uiPaddingStored = (uint)fileIS.ReadInt32();
				fileIS.Skip(uiPaddingStored);
				// read the message size
				uint uiDataSize = fileIS.ReadUInt32();
				uint uiMaskSize = fileIS.ReadUInt32();
				// Two bytes are reserved per char; e.g. 100 data chars and 10 mask chars give a
				// 220-byte buffer.
				uint uiTotalSize = 2 * (uiDataSize + uiMaskSize);
				// read the message content
				byte[] buff = new byte[uiTotalSize];
				fileIS.Read(buff, uiTotalSize);
				System.IO.MemoryStream ms = new System.IO.MemoryStream(buff);
				System.IO.BinaryReader br = new System.IO.BinaryReader(ms);
				char[] ciphertext = br.ReadChars((int)(uiDataSize + uiMaskSize));
				CStrWChar defMask = new CStrWChar(MASK);
				tDataBlock message;
				int retval = (int)CNGSUtil.DeObfuscateString(out message, ciphertext, defMask.ToWCharPtr(), uiDataSize, uiMaskSize);
				// A nonzero result leaves uiCrcCalculated at 0, so the file is rejected below
				// unless the stored CRC is also 0.
				if(retval == 0)
				{
					//build the message string again
					System.IO.MemoryStream ms2 = new System.IO.MemoryStream(message.pData);
					System.IO.BinaryReader br2 = new System.IO.BinaryReader(ms2);
					br2.ReadChars((int)uiMaskSize);
					m_datastring = br2.ReadChars((int)uiDataSize);
					byte[] message8 = System.Text.Encoding.UTF8.GetBytes(m_datastring);
					// The CRC covers the UTF-8 bytes of the text, the same bytes SaveToDisk
					// hashes.
					uiCrcCalculated = CCrc32.GetInstance().Crc32(message8, (uint)message8.Length);
				}
				// compare CRCs
				if(uiCrcCalculated != uiCrcStored)
				{
					// Free clears only the parsed map, so lookups fail until a server reply is
					// parsed.
					Free(); // no need to do a bool check if dataAttributes were loaded
					fileIS.Close();
					return true;
				}	
				m_pObjectMapValue = CNGSJSONParser.decodeValue(m_datastring);
			}
			else
			{
				fileIS.Close();
				return true;
			}
			bSuccess = fileIS.GetFail();
			fileIS.Close();
		}
		return bSuccess;
	}
	
	protected bool LoadFromServer()
	{
		return LoadFromServer(false);
	}
	
	/// <summary>
	/// Builds a fresh header, turns its gameId into a string and uses "att" when the header has no
	/// carrier. It is virtual so that subclasses can choose other request parameters.
	/// </summary>
	protected virtual bool LoadFromServer(bool bForce) 
	{ 
		CNGSHeader header = new CNGSHeader();
		CStrWChar gameId = new CStrWChar();
		CNGSUtil.IntegerToString(header.gameId, ref gameId);
		CStrWChar carrier = header.deviceCarrier;
		if(((CStrChar)carrier).GetLength() == 0)
		{
        	carrier = new CStrWChar("att");
		}
        return LoadFromServer(carrier, gameId, header.devicePlatformName, bForce);
	}
	
	/// <summary>
	/// m_isBusy stays true only if GetContent returned SWP_OK, and the return value reports the
	/// same.
	/// </summary>
	protected bool LoadFromServer(CStrWChar path, bool bForce = false)
	{
		m_isBusy = true;
		SwpError retVal = GetContent(((CStrChar)path).ToString(), bForce);
		m_isBusy = retVal == SwpError.SWP_OK;
		return m_isBusy;
	}
	
	protected bool isEmpty()
	{
		return m_datastring == null;
	}
	
	protected bool SaveToDisk()
	{
		bool bSuccess = false;
		if (m_datastring != null)
		{
			// set the data
			CNGSJSONSaveData saveData;
			saveData.m_now = getCurrentTime();
			saveData.m_version = GetCurrentVersion();
			saveData.m_datasize = 0;
			saveData.m_crc = 0;
			saveData.m_paddingsize = 0;
			saveData.m_data = null;
			saveData.m_buffersize = 0;
			saveData.mask = new CStrWChar(MASK);
			tDataBlock ciphertext;
			CStrWChar tempv = new CStrWChar(m_datastring);
			int retValue = (int)CNGSUtil.ObfuscateString(out ciphertext, ((CStrChar)tempv).ToCharArray(), ((CStrChar)saveData.mask).ToCharArray());
			if(retValue == 0)
			{
				// 1. data size 
				saveData.m_datasize = (int)ciphertext.length + 1;
		
				// 2. padding size (& alignment)
				int total_size = saveData.m_datasize + (512 - saveData.m_datasize % 512); // ensure the size is a multiple of 512
				int hdr = 5 * sizeof(uint); // 5: time, version, data size, crc, padding size
				saveData.m_buffersize = (uint)(total_size + hdr);
				saveData.m_paddingsize = ((total_size) >> 1) - (saveData.m_datasize >> 1);
        
				// 3. Calculate the CRC
				byte[] chars = System.Text.Encoding.UTF8.GetBytes(m_datastring);
				int length = chars.Length;
				saveData.m_crc = CCrc32.GetInstance().Crc32(chars, (uint)length);
				saveData.m_data = ciphertext.pData;

				bSuccess = SaveToDisk(saveData);
			}
		}
		return bSuccess;
	}
	
	protected bool SaveToDisk(CNGSJSONSaveData data)
	{
		// create the data buffer as an array of unsigned characters
		byte[] buffer = new byte[data.m_buffersize];
		CArrayOutputStream ostream = new CArrayOutputStream();
		ostream.Open(buffer, data.m_buffersize);
		// The header order must match what LoadFromDisk reads: time, version, data size, CRC,
		// padding size.
		ostream.WriteInt32((int)data.m_now);
		ostream.WriteInt32(data.m_version);
		ostream.WriteInt32(data.m_datasize);
		ostream.WriteUInt32(data.m_crc);
		ostream.WriteInt32(data.m_paddingsize);
		CRandGen rand = CRandGen.GetInstance();
		// Padding is written as random 32-bit words, then zero bytes for the remainder; a padding
		// of 162 gives 40 words (160 bytes) and 2 zero bytes.
		int numSteps = data.m_paddingsize / 4;
		for (int i = 0; i < numSteps; i++)
		{
			ostream.WriteInt32((int)rand.GetRand(0x7fff));
		}
		for (int i = 0; i < data.m_paddingsize - (numSteps * 4); i++)
		{
			ostream.WriteUInt8((byte)0x0);
		}
		// Writes m_datasize - 1 bytes, which is exactly the ciphertext length.
		ostream.Write(data.m_data, (uint)(data.m_datasize - 1));
        bool bRet = CFileUtil.WriteApplicationDataFile(((CStrChar)m_filename).ToString(), buffer, data.m_buffersize);			
		
		return bRet;
	}
	
	// Declared virtual for subclasses to override
	protected virtual void CheckForUpdate() {}
	
	// CObjectMapObject helper functions for checking sale and expiry status
	protected bool entryIsActive(CObjectMapObject pItemObj)
	{
		return !entryIsExpired(pItemObj);
	}

	/// <summary>
	/// Seconds from the given date until now, so positive once the date has passed. A date that
	/// does not parse counts as now.
	/// </summary>
	protected double convertDateToSecondsFromNow(CStrWChar date)
	{
		DateTime when;
		if (!DateTime.TryParse(date.ToString(), System.Globalization.CultureInfo.InvariantCulture,
			System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out when))
		{
			return 0;
		}
		// E.g. a date one hour ago gives about 3600, and one hour ahead about -3600.
		return (DateTime.UtcNow - when).TotalSeconds;
	}

	/// <summary>
	/// Checks "expiration", "start" and "end" in that order and ignores missing or non-string
	/// values. The first "expiration" or "end" found decides at once: true when its date has
	/// passed, false otherwise. A "start" in the future returns false at once, while a past one
	/// falls through to "end". With no keys the result is false, and an unparseable date counts as
	/// now, which never expires the entry.
	/// </summary>
	protected bool entryIsExpired(CObjectMapObject pItemObj)
	{
		string[] timeAspect = { "expiration", "start", "end" }; // these are the keys used by sale and availability checks
		int num_keys = 3;
		for (int i = 0; i < num_keys; i++)
		{
			CObjectMapValue eAspect = pItemObj.getEntry((CStrWChar)timeAspect[i]);
			if (eAspect != null && eAspect.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING)
			{
				CObjectMapString pAspect = (CObjectMapString)eAspect;
				double seconds = convertDateToSecondsFromNow(pAspect.get());
				if (i == 1)  // key is start date -- date in the future means not active 
				{
					if (seconds < 0) { return false; }
				}
				else  // key is close date -- date in the past means not active
				{
					if (seconds > 0) { return true; }
					else { return false; }			
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A "sale" object with no date keys counts as active; a missing or non-object "sale" gives
	/// false.
	/// </summary>
	protected bool entryHasActiveSale(CObjectMapObject pItemObj)
	{
		CObjectMapValue eSale = pItemObj.getEntry((CStrWChar)"sale");
		if(eSale != null && eSale.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
		{
			CObjectMapObject pSaleObj = (CObjectMapObject)eSale;
			return !entryIsExpired(pSaleObj);
		}
		return false;
	}
	#endregion

	#region Private methods
	/// <summary>
	/// Resets the response state and installs the default functor when none is set. It then
	/// prefixes the base URL and starts a GET with 60-second timeouts on a new transport, returning
	/// the transport's result. The reply itself arrives later through HandleUpdate.
	/// </summary>
	private SwpError GetContent( string serverURL, bool bForce = false)
	{
		SwpError retVal = SwpError.SWP_OK;
		m_responseLength = 0;
		m_responseReady = false;
		
		if(m_pCallbackFunctor == null)
		{
			m_pCallbackFunctor = new CNGSJSONDataRequestFunctor(this, HandleValidateCNGSJSONDataResponse);
		}

		if ( ((CStrChar)m_downloadServerURL).GetLength() == 0 )
		{
			m_downloadServerURL = new CStrChar(SERVER_URL);
		}
		CStrChar url = new CStrChar(m_downloadServerURL);
		// The path is appended as is, so the base URL must supply the separating slash.
		url += (CStrChar)serverURL;
		CNetMessageServer serverInfo = new CNetMessageServer(url.ToString());
		serverInfo.setEncoding( CNetMessageServer.EncodingType.ENCODING_XML );
		serverInfo.setTransport( CNetMessageServer.TransportType.TRANSPORT_TCP );
		serverInfo.setMethod( CNetMessageServer.MethodType.METHOD_GET );

		// setup network connection
		int timeoutMS = 60000;

		SwpDeviceInfo devInfo = new SwpDeviceInfo();
		devInfo.timeoutMS = (uint)timeoutMS;
		devInfo.connectTimeoutMS = (uint)timeoutMS;

		m_pContentHTTPtransport = new CHttpTransport_gServe();
		retVal = (SwpError)m_pContentHTTPtransport.Get( devInfo, serverInfo.getServerURL().ToString(), false );

		return retVal;
	}
	
	private int GetCurrentVersion()
	{
		return (int)CURRENT_FILE_VERSION;
	}
	
	/// <summary>
	/// Reads the session's network clock through the local user, so a local user with a session
	/// must exist before the cache is saved or loaded.
	/// </summary>
	private uint getCurrentTime()
	{
		uint nowSecs = 0;
		CNGSLocalUser luser = CNGS.GetInstance().GetLocalUser();
		CNGSSession session = luser.GetSession();
		nowSecs = (uint)session.getNetworkCurrentTimeMS();
		return nowSecs;
	}
	#endregion

	#region Member variables
    protected CNGSServerRequestFunctor m_pCallbackFunctor;
	protected CStrWChar m_filename; // aka GBSIO 
	protected CStrWChar m_dataname; // aka categoriesPlatform.json
	protected CStrWChar m_datapath; // aka category
	/// <summary>
	/// Stays empty until SetDownloadServerURL sets it; GetContent replaces an empty value with
	/// SERVER_URL.
	/// </summary>
	private CStrChar m_downloadServerURL = new CStrChar("");
	
	private char[] m_pResponseData;
	private int m_responseLength;
	private bool m_responseReady;
	
	private byte[] m_pContentHTTPrequest ;

	// 	Content
	protected bool m_disableSaving;  // no-game-id passed in; fail on any server message or error codes 
	protected bool m_isBusy;  // network transfer flag
	/// <summary>
	/// Null after Free or before any load; every Find lookup returns false while it is null.
	/// </summary>
	protected CObjectMapValue m_pObjectMapValue; // translated from message
	protected char[] m_datastring;  // raw message
	private ulong	m_localVersion; // file content version
	private int m_lastaccess;

	private CHttpTransport_gServe m_pContentHTTPtransport;
	#endregion
}
