/*
 * Keeps a list of social network ids, each with a save status, for one client and one social
 * network, and persists it as a fixed-size application data file. init must run before loading or
 * saving, because the file name is built from the client id and network it stores. The file holds
 * a one-byte version, the client id, the network and a 16-bit entry count, then each entry as a
 * JMUtf string followed by its status as a 32-bit integer. saveCache writes this layout and
 * loadCache reads it back in the same order.
 */
using com.zenmetor.shared;

// Holds a single sanp social network entry, as considered by the client.
public class CNGSFriendCacheEntry
{
    /// <summary>
    /// Holds the reference given to the public constructor; the private constructor uses
    /// '&lt;invalid&gt;' with an undefined status.
    /// </summary>
    public CStrWChar socialNetworkId;
    public eCacheStatus saveStatus;

    private CNGSFriendCacheEntry() 
    {
        socialNetworkId = new CStrWChar("<invalid>");
        saveStatus = eCacheStatus.CACHE_STATUS_UNDEFINED;
    }
    public CNGSFriendCacheEntry(ref CStrWChar socialNetworkId_in, eCacheStatus saveStatus_in) 
    {
        socialNetworkId = socialNetworkId_in;
        saveStatus = saveStatus_in;

    }
};

public class CFriendCacheManager
{
    public const byte CACHE_CURRENT_VERSION = 1;    // version of *this code* that wrote the cache
    /// <summary>
    /// The buffer size for both reading and writing; each save writes all 4096 bytes, whatever the
    /// entries take.
    /// </summary>
    public const int CACHE_DATA_MAX = 4096;

    bool m_isInitialized = false;
    byte m_cacheVersion;
    int  m_cacheClientID;
    eSocialNetworkType m_cacheSocialNetwork;

    CVector<CNGSFriendCacheEntry> m_cacheData = new CVector<CNGSFriendCacheEntry>();

    public CFriendCacheManager() 
    {
        m_isInitialized = false;
    }

    public  void init(ref CNGSUserCredentials userCredentials, eSocialNetworkType socialNet) 
    {
        m_cacheVersion = CACHE_CURRENT_VERSION;
        m_cacheClientID = userCredentials.m_clientID;
        m_cacheSocialNetwork = socialNet;
        m_isInitialized = true;
    }

    public bool loadCache() 
    {
        bool readSuccess = true;
        byte[] buff = new byte[CACHE_DATA_MAX];

        CStrWChar cacheName = getCacheName();

        // A failed read is handled as a missing file: the cache is reset, a blank file is written,
        // and the method still returns true.
        if(CFileUtil.ReadApplicationDataFile(((CStrChar)cacheName).ToString(), buff, CACHE_DATA_MAX))
        {
            CArrayInputStream arrInputStream = new CArrayInputStream();

            if(arrInputStream.Open(buff, CACHE_DATA_MAX))
            {
                // Version, client id and network from the file overwrite the values init set.
                m_cacheVersion = arrInputStream.ReadUInt8();
                m_cacheClientID = arrInputStream.ReadInt32();
                m_cacheSocialNetwork = (eSocialNetworkType)arrInputStream.ReadInt32();
                short entrySize = arrInputStream.ReadInt16();

                // Entries are appended to whatever m_cacheData already holds; a count of zero or
                // below reads none.
                for (int i = 0 ; i < entrySize ; i++)
                {
                    char[] jmStr = new char[128];
                    // Each id is read into a 128-char buffer; a length of zero or below stops the
                    // loop and returns false, keeping the entries read so far.
                    int jmStrLen = (int)arrInputStream.ReadJMUtf(jmStr,128);
                    if (jmStrLen <= 0)
                    {
                        readSuccess = false;
                        break;
                    }
                    CStrWChar socialIdStr = new CStrWChar(jmStr);
                    eCacheStatus saveStatus = (eCacheStatus)arrInputStream.ReadInt32();

                    CNGSFriendCacheEntry entry = new CNGSFriendCacheEntry(ref socialIdStr, saveStatus);
                    m_cacheData.Add(entry);
                }

                arrInputStream.Close();
            } 
        }
        else 
        {
            // the cache file doesn't exist, reset to a blank state!
            resetCache(false);
        }

        return readSuccess;
    }

    public bool saveCache()
    {
        bool writeSuccess = false;
        byte[] buff = new byte[CACHE_DATA_MAX];

        CStrWChar cacheName = getCacheName();

        CArrayOutputStream arrOutputStream = new CArrayOutputStream();

        if(arrOutputStream.Open(buff, CACHE_DATA_MAX))
        {
            arrOutputStream.WriteUInt8(m_cacheVersion);
            arrOutputStream.WriteInt32(m_cacheClientID);
            arrOutputStream.WriteInt32((int)m_cacheSocialNetwork);

            // The entry count is narrowed to 16 bits, matching the ReadInt16 in loadCache.
            arrOutputStream.WriteInt16((short)m_cacheData.Size());
            foreach(CNGSFriendCacheEntry entry in m_cacheData)
            {
                arrOutputStream.WriteJMUtf(((CStrChar)entry.socialNetworkId).ToString()); 
                arrOutputStream.WriteInt32((int)entry.saveStatus);
            }

            // Returns the file write result; if the stream fails to open, nothing is written and
            // false is returned.
            writeSuccess = CFileUtil.WriteApplicationDataFile(((CStrChar)cacheName).ToString(), buff, CACHE_DATA_MAX);

            arrOutputStream.Close();
        }

        return writeSuccess;
    }

    public bool resetCache(bool memoryOnly = false) 
    {
        bool success = true;
        // The client id and network are kept, so the blank file is written under the same name.
        m_cacheVersion = CACHE_CURRENT_VERSION;
        m_cacheData.Clear();

        if (!memoryOnly)
        {
            success = saveCache(); 
        }

        return success;
    }

    /// <summary>
    /// For example, client 42 on facebook gives "friendCache_zenmetorID42_facebook.dat"; init must
    /// run first, or the id and network are unset.
    /// </summary>
    CStrWChar getCacheName() 
    {
        CStrWChar cacheClientIDStr = new CStrWChar();
        CNGSUtil.IntegerToString(m_cacheClientID, ref cacheClientIDStr);

        CStrWChar cacheName = new CStrWChar("friendCache_zenmetorID");
        cacheName += cacheClientIDStr;

        cacheName += "_"; 

        switch (m_cacheSocialNetwork) 
        {
            case eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK:
                cacheName += "facebook"; 
                break;
            case eSocialNetworkType.SOCIAL_NETWORK_GAMECENTER:
                cacheName += "gamecenter"; 
                break;
            case eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE:
                cacheName += "xboxlive"; 
                break;
            case eSocialNetworkType.SOCIAL_NETWORK_TWITTER:
                cacheName += "twitter"; 
                break;
            // Any network other than the four named ones gives the name suffix 'invalid'.
            default:
                cacheName += "invalid"; 
                break;
        }

        cacheName += ".dat";
        CNGSUtil.WStrToCStr(cacheName);
        return cacheName;
    }

    public CVector<CNGSFriendCacheEntry> getData()
    {
        return m_cacheData;
    }

    public void debugPrint()
    {
        CStrWChar cacheName = getCacheName(); 
        CNGSUtil.WStrToCStr(cacheName);
    }
};
