/*
 * Holds one player's identity: a numeric client id, avatar id, nickname, email, and one id and
 * alias slot per social network, indexed by eSocialNetworkType. The data moves between object maps
 * (CreateObjectRepresentation and InitFromObjectRepresentation), JSON files in application storage
 * (writeToFile and readFromFile, with the "last player" file built on them), and other instances
 * (isEqual, mergeWith, CopyCredentials). Every constructor calls alloc first, which sizes the
 * arrays and runs reset, so no slot is null before any method reads it. The value -1 means unset
 * for both numeric ids, and "" means unset for strings.
 */
using System;
using com.zenmetor.shared;

using System.IO.IsolatedStorage;
public class CNGSUserCredentials
{
    /// <summary>
    /// Fixed size of the byte buffer used for both writing and reading a credentials file; the
    /// whole buffer is written out and up to this many bytes are read back.
    /// </summary>
    const int CREDENTIALS_DATA_MAX = 4096;

    public int m_clientID;
    public int m_avatarId;
    public CStrWChar m_nickName;
    public CStrWChar m_email;
    /// <summary>
    /// One entry per eSocialNetworkType value, filled with "" by reset; an empty entry means no id
    /// for that network.
    /// </summary>
    public CStrWChar[] m_userIDs;
    public CStrWChar[] m_userAliases;

    public CNGSUserCredentials()
    {
        alloc();
    }

    public CNGSUserCredentials(ref CNGSUserCredentials userCredentials)
    {
        alloc();
    }
    
    /// <summary>
    /// The bool returned by InitFromObjectRepresentation is dropped here, so a partly filled
    /// instance is kept without any signal to the caller.
    /// </summary>
    public CNGSUserCredentials(CObjectMapObject pUserObject, bool isFromServer)
    {
        alloc();
        this.InitFromObjectRepresentation(pUserObject, isFromServer);
    }

    // synonym to NGS integration extension - C#
    public virtual void Dispose()
    {
    }

    public void alloc()
    {
        // Both arrays are sized to SOCIAL_NETWORK_COUNT, which is the bound every loop and index
        // cast in this class relies on.
        m_userIDs		= new CStrWChar[(int)eSocialNetworkType.SOCIAL_NETWORK_COUNT];
        m_userAliases	= new CStrWChar[(int)eSocialNetworkType.SOCIAL_NETWORK_COUNT];
        reset();
    }
    public void reset()
    {
        // -1 is the unset marker; compareZenmetorIds and GetAvatarObject need values above 0,
        // while mergeWith and isValid test against -1 or below 0.
        m_clientID	= -1;
        m_nickName	= ""; 
        m_email		= "";
        m_avatarId  = -1;
        for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
        {
            m_userIDs[i] = "";
            m_userAliases[i] = "";
        }
    }

    // This copies the contents of the passed in source to the current userCredentials and does not preserve NICK or SOCIAL NET INFO.
    public CNGSUserCredentials CopyCredentials(CNGSUserCredentials sourceCredentials)
    {
        this.m_clientID = sourceCredentials.m_clientID;
        this.m_avatarId = sourceCredentials.m_avatarId;
        // The nickname is first looked up from the source's Xbox Live slot; the source's own
        // nickname is used only when that lookup returns an empty string.
        this.m_nickName = XNAConnect.Instance.GetUsertagFromUid(sourceCredentials.m_userIDs[(int)eSocialNetworkType.SOCIAL_NETWORK_XBOXLIVE].ToString());
        if (this.m_nickName.GetLength() == 0)
        {
            this.m_nickName = sourceCredentials.m_nickName;
        }
        this.m_email = sourceCredentials.m_email;
        for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
        {
            m_userIDs[i] = sourceCredentials.m_userIDs[i];
            m_userAliases[i] = sourceCredentials.m_userAliases[i];
        }
        return this;
    }

    public static bool operator ==(CNGSUserCredentials lhs, CNGSUserCredentials rhs)
    {
        // Returns true only when both operands are null; any pair with a non-null operand,
        // including an instance compared with itself, gives false, so content comparisons go
        // through isEqual.
        return (((object)lhs == null) || ((object)rhs == null)) && (object)lhs == (object)rhs;
    }

    public static bool operator !=(CNGSUserCredentials lhs, CNGSUserCredentials rhs)
    {
        // Returns true only when exactly one operand is null; two non-null operands give false
        // whatever their contents.
        return (((object)lhs == null) || ((object)rhs == null)) && !((object)lhs == (object)rhs);
    }

    public bool isEqual(CNGSUserCredentials userCredentials, CredentialsComparisonType comparisonType = CredentialsComparisonType.CCT_ZENMETOR_ID_ONLY)
    {
        bool returnBool = false;
        // With the default, only client ids are compared; CCT_ANY_SOCIALNET_ID falls back to a
        // shared social id; an unlisted type leaves the result false.
        switch(comparisonType)
        {
            case CredentialsComparisonType.CCT_ZENMETOR_ID_ONLY:
            {
                returnBool = compareZenmetorIds(ref userCredentials);
                break;
            }
            case CredentialsComparisonType.CCT_ANY_SOCIALNET_ID:
            {
                returnBool = compareZenmetorIds(ref userCredentials);
                if (!returnBool)
                {
                    returnBool = compareSocialNetIds(ref userCredentials,false);
                }
                break;
            }
            case CredentialsComparisonType.CCT_EXACT:
            {
                returnBool = compareAllFields(ref userCredentials);
                break;
            }
            default:
            {
                break;
            }
        }
        return returnBool;
    }

    public bool compareZenmetorIds(ref CNGSUserCredentials userCredentials)
    {
        bool returnBool = false;

        // Both ids must be positive, so two freshly reset instances (both -1) never match, and
        // neither do two with id 0.
        if ((m_clientID > 0) && (userCredentials.m_clientID > 0))
        {
            returnBool = (m_clientID == userCredentials.m_clientID);
        }

        return returnBool;
    }

    public bool compareSocialNetIds(ref CNGSUserCredentials userCredentials, bool matchAllIds)
    {
        bool returnBool;

        if(matchAllIds)
        {
            returnBool = true;
            // All-ids mode: a slot empty on either side is skipped, so it fails only on a slot
            // filled on both sides with different values; two instances with all slots empty
            // match.
            for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
            {
                CStrWChar myID = m_userIDs[i];
                CStrWChar compareID = userCredentials.m_userIDs[i];
                if ((myID.GetLength() != 0) && (compareID.GetLength() != 0) && (myID != compareID))
                {
                    returnBool = false;
                    break;
                }
            }
        }
        else
        {
            returnBool = false;
            // Any-id mode needs at least one slot filled on both sides with equal values. Example:
            // mine {"a",""} and theirs {"a","b"} give true; mine {"",""} always gives false.
            for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
            {
                CStrWChar myID = m_userIDs[i];
                CStrWChar compareID = userCredentials.m_userIDs[i];
                if ((myID.GetLength() != 0) && (compareID.GetLength() != 0) && (myID == compareID))
                {
                    returnBool = true;
                    break;
                }
            }
        }

        return returnBool;
    }

    public bool compareAllFields(ref CNGSUserCredentials userCredentials)
    {
        bool returnBool = false;

        // Requires positive equal client ids, no conflicting social id, and equal avatar, nickname
        // and email, then checks aliases slot by slot, where "" differs from a non-empty alias.
        if( compareZenmetorIds(ref userCredentials) &&
            compareSocialNetIds(ref userCredentials, true) &&
            (m_avatarId == userCredentials.m_avatarId) &&
            (m_nickName == userCredentials.m_nickName) &&
            (m_email == userCredentials.m_email))
        {
            returnBool = true;
            for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
            {
                if (m_userAliases[i] != userCredentials.m_userAliases[i])
                {
                    returnBool = false;
                    break;
                }
            }
        }

        return returnBool;
    }

    
    public static bool lastPlayerExists()
    {
        // The throwaway instance is only a target for the read; the result tells whether the file
        // exists and parses into a record that passes InitFromObjectRepresentation.
        CNGSUserCredentials tempCredentials = new CNGSUserCredentials();
        return getLastPlayer(ref tempCredentials);
    }
    
    public bool isLastPlayer()
    {
        bool returnBool = false;
        CNGSUserCredentials lastPlayer = new CNGSUserCredentials();
        if (getLastPlayer(ref lastPlayer))
        {
            // Uses the default comparison, so the match is decided by positive client ids alone.
            returnBool = isEqual(lastPlayer);
        }
        return returnBool;
    }
    
    public static bool getLastPlayer(ref CNGSUserCredentials lastPlayer)
    {
        CStrWChar filename = "lastPlayerCredentials.dat";
        // Resetting first means any field absent from the file keeps its unset value instead of an
        // earlier player's data.
        lastPlayer.reset();
        // Reads from the top-level application data path, matching setLastPlayer, which also
        // writes without a subdirectory.
        return lastPlayer.readFromFile(ref filename);
    }
    
    public bool setLastPlayer()
    {
        CStrWChar filename = "lastPlayerCredentials.dat";
        return writeToFile(ref filename);
    }

    public bool isValid()
    {
        // Unlike compareZenmetorIds, any client id other than -1 counts here, so id 0 gives true;
        // failing that, a non-empty email or any non-empty social id is enough.
        bool returnBool = (m_clientID != -1) || (m_email.GetLength() != 0);

		if (!returnBool)
		{
			for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
			{
				if (m_userIDs[i].GetLength() != 0)
				{
					returnBool = true;
					break;
				}
			}
        }

        return returnBool;
    }
    
    public bool hasValidAvatar()
    {
        bool returnBool = (m_avatarId > 0);
        return returnBool;
    }
    
    public CStrWChar getIDForSocialNetwork(eSocialNetworkType socialNetwork)
    {
        // The enum value is used directly as the index, so it must be below SOCIAL_NETWORK_COUNT
        // or the array access throws.
        return m_userIDs[(int)socialNetwork];
    }
    
    public void setIDForSocialNetwork(eSocialNetworkType socialNetwork, CStrWChar socialNetID)
    {
        m_userIDs[(int)socialNetwork] = socialNetID;
    }

    public void setIDForSocialNetwork(CStrWChar socialNetwork, CStrWChar socialNetID)
    {
        // The network name is mapped to its enum value first, and the id is then stored in that
        // slot.
        eSocialNetworkType socialNetType = CNGSSocialInterface.getSocialNetworkTypeFor(socialNetwork);
        setIDForSocialNetwork(socialNetType, socialNetID);
    }

    public CStrWChar getAliasForSocialNetwork(eSocialNetworkType socialNetwork)
    {
        return m_userAliases[(int)socialNetwork];
    }
    
    public void setAliasForSocialNetwork(eSocialNetworkType socialNetwork, CStrWChar socialNetAlias)
    {
        m_userAliases[(int)socialNetwork] = socialNetAlias;
    }
    
    public CObjectMapObject CreateObjectRepresentation()
    {
        CObjectMapObject returnObject = new CObjectMapObject();
        // These key names, together with the per-slot names from CNGSConst, are the ones
        // InitFromObjectRepresentation reads back when isFromServer is false.
        returnObject.addEntry("clientid", new CObjectMapInt(m_clientID));
        returnObject.addEntry("avatarid", new CObjectMapInt(m_avatarId));
        returnObject.addEntry("nickname", new CObjectMapString(m_nickName));
        returnObject.addEntry("email", new CObjectMapString(m_email));
        
        for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
        {
            returnObject.addEntry(CNGSConst.SocialNetworkIDNames[i], new CObjectMapString(m_userIDs[i].ToString()));
            returnObject.addEntry(CNGSConst.SocialNetworkAliasNames[i], new CObjectMapString(m_userAliases[i].ToString()));
        }
        return returnObject;
    }

    // This is true for items encoded in the format of the CreateObjectRepresentation above.
    // It is also NGS/Server encoded, hence the isFromServer.
    public bool InitFromObjectRepresentation(CObjectMapObject pSourceObjectRepresentation, bool isFromServer)
    {
        bool returnBool = false;
        // A null source returns false and leaves every field untouched.
        if (pSourceObjectRepresentation == null)
        {
            return (returnBool);
        }

        returnBool = true;
        // The encoded result is not kept; the object map is read directly below.
        CNGSJSONParser.encodeValue(pSourceObjectRepresentation);
        CStrWChar strClientId = "clientid";
        CStrWChar strAvatarId = "avatarid";
        CStrWChar strNickName = "nickname";
        CStrWChar strEmail = "email";
        CStrWChar strSocialNetworkName = "socialnetworkname";
        CStrWChar strSocialNetworkId = "socialnetworkid";

        if (isFromServer)
        {
            // Server records use different keys for the client id and nickname, and carry a single
            // social network id instead of per-slot entries.
            strClientId = "id";
            strAvatarId = "avatarid";
            strNickName = "gamertag";
        }

        CObjectMapValue pObjectMapValue = pSourceObjectRepresentation.getEntry(strClientId);
        if (pObjectMapValue != null && CObjectMapValue.CObjectMapType.COM_TYPE_INT == pObjectMapValue.getType())
        {
            // The field is assigned even when the value is 0 or below, and only the return flag
            // records the failure; nothing already read is rolled back.
            m_clientID = (int)((CObjectMapInt)pObjectMapValue).get();
			if (m_clientID <= 0)
			{
				returnBool = false;
			}
        }
        else
        {
            returnBool = false;
        }

        pObjectMapValue = pSourceObjectRepresentation.getEntry(strAvatarId);
        if (pObjectMapValue != null && CObjectMapValue.CObjectMapType.COM_TYPE_INT == pObjectMapValue.getType())
        {
            m_avatarId = (int)((CObjectMapInt)pObjectMapValue).get();
			// As with the client id, a non-positive avatar id is stored yet makes the result
			// false, so a true result needs both ids above 0 and a nickname string.
			if (m_avatarId <= 0)
			{
				returnBool = false;
			}
        }
        else
        {
            returnBool = false;
        }

        pObjectMapValue = pSourceObjectRepresentation.getEntry(strNickName);
        if (pObjectMapValue != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pObjectMapValue.getType())
        {
            m_nickName = ((CObjectMapString)pObjectMapValue).get();
        }
        else
        {
            returnBool = false;
        }

        // Email is optional: a missing or non-string entry keeps the current value and does not
        // affect the result.
        pObjectMapValue = pSourceObjectRepresentation.getEntry(strEmail);
        if (pObjectMapValue != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pObjectMapValue.getType())
        {
            m_email = ((CObjectMapString)pObjectMapValue).get();
        }
        

        if (isFromServer)
        {
            CStrWChar socialNetworkName;
            // Starts empty, so a name without an id still overwrites the matching slot with an
            // empty string.
            CStrWChar socialNetworkId = new CStrWChar();

            // Set the socialNetworkId
            pObjectMapValue = pSourceObjectRepresentation.getEntry(strSocialNetworkId);
            if (pObjectMapValue != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pObjectMapValue.getType())
            {
                socialNetworkId = ((CObjectMapString)pObjectMapValue).get();
            }

            // If the server sends back a socialNetworkName, store the socialNetworkId
            // in the matching social network slot of the user ID array.
            pObjectMapValue = pSourceObjectRepresentation.getEntry(strSocialNetworkName);
            if (pObjectMapValue != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pObjectMapValue.getType())
            {
                // Retrieves the NGS ID of the social network based on its name, so we can use the eSocialNetworkType enum value
                // as an index into the user ID and alias arrays.
                socialNetworkName = ((CObjectMapString)pObjectMapValue).get();
                for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
                {
                    // The id goes only into the first slot whose NGS token equals the name; if no
                    // token matches, no slot changes.
                    if (socialNetworkName == CNGSConst.SocialNetwork_NGS_ID_TOKEN[i])
                    {
                        // Store as m_userIDs[socialNetworkID]
                        m_userIDs[i] = socialNetworkId;
                        break;
                    }
                }
            }
        }
        else
        {
            // User IDs
            for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
            {
                // A missing or non-string entry leaves that slot's current value, so reading into
                // a reset instance keeps "" there.
                pObjectMapValue = pSourceObjectRepresentation.getEntry(CNGSConst.SocialNetworkIDNames[i]);
                if (pObjectMapValue != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pObjectMapValue.getType())
                {
                    m_userIDs[i] = ((CObjectMapString)pObjectMapValue).get();
                }
            }

            // Aliases
            for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
            {
                pObjectMapValue = pSourceObjectRepresentation.getEntry(CNGSConst.SocialNetworkAliasNames[i]);
                if (pObjectMapValue != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pObjectMapValue.getType())
                {
                    m_userAliases[i] = ((CObjectMapString)pObjectMapValue).get();
                }
            }
        }

        return returnBool;
    }
    
    public bool mergeWith(ref CNGSUserCredentials sourceCredentials, bool overwrite)
    {
        // Don't merge if the zenmetor clientIds don't match
        if ((m_clientID > 0) && (sourceCredentials.m_clientID > 0) && (m_clientID != sourceCredentials.m_clientID))
        {
            return false;
        }
        
        // A source value is copied only when it is set (0 or above), and only into an unset target
        // (below 0) unless overwrite is true. Example: this -1, source 42 gives 42; this 7, source
        // 42 without overwrite keeps 7.
        if(sourceCredentials.m_clientID >= 0)
        {
            if ((m_clientID < 0) || overwrite)
            {
                m_clientID = sourceCredentials.m_clientID;
            }
        }
        
        if (sourceCredentials.m_avatarId >= 0)
        {
            if ((m_avatarId < 0) || overwrite)
            {
                m_avatarId = sourceCredentials.m_avatarId;
            }
        }
        
        // Strings follow the same rule: empty source strings are never copied, and a non-empty
        // target is replaced only with overwrite.
        if (sourceCredentials.m_nickName.GetLength() > 0)
        {
            if ((m_nickName.GetLength() == 0) || overwrite)
            {
                m_nickName = sourceCredentials.m_nickName;
            }
        }
        
        if (sourceCredentials.m_email.GetLength() > 0)
        {
            if ((m_email.GetLength() == 0) || overwrite)
            {
                m_email = sourceCredentials.m_email;
            }
        }
        
        // Each id and alias slot is merged on its own, so a source can add one network's id
        // without touching the others.
        for (int i = 0; i < (int)eSocialNetworkType.SOCIAL_NETWORK_COUNT; ++i)
        {
            CStrWChar sourceID = sourceCredentials.m_userIDs[i];
            if (sourceID.GetLength() > 0)
            {
                CStrWChar thisId = m_userIDs[i];
                if ((thisId.GetLength() == 0) || overwrite)
                {
                    m_userIDs[i] = sourceID;
                }
            }
            
            CStrWChar sourceAlias = sourceCredentials.m_userAliases[i];
            if (sourceAlias.GetLength() > 0)
            {
                CStrWChar thisAlias = m_userAliases[i];
                if ((thisAlias.GetLength() == 0) || overwrite)
                {
                    m_userAliases[i] = sourceAlias;
                }
            }
        }

        return true;
    }

    public bool writeToFile(ref CStrWChar filename, bool useSubdirectory = false)
    {
        bool returnBool = false;
        byte[] pBuffer = new byte [CREDENTIALS_DATA_MAX];
        // Zeroing the first byte keeps the buffer marked empty until the stream writes into it.
        pBuffer[0] = 0;
        CArrayOutputStream pArrayOutputStream = new CArrayOutputStream();
        if (pArrayOutputStream.Open(pBuffer, CREDENTIALS_DATA_MAX))
        {
            CObjectMapObject credentialsObject = CreateObjectRepresentation();
            // The object is encoded to JSON and written into the fixed buffer; all
            // CREDENTIALS_DATA_MAX bytes are then saved, whatever the JSON length.
            pArrayOutputStream.WriteJMUtf(CNGSJSONParser.encodeValue(credentialsObject).ToString());

            string elem = null;
            // The subdirectory name comes from the current client id, so with the id still at -1
            // it is "GLUID-1".
            CStrWChar subdirpath = getSubDirectoryPath();
            if (useSubdirectory)
            {
                // With a subdirectory, the full path under the application data folder is created
                // before writing, and only the subdirectory name is passed to the writer.
                ICFileMgr.GetInstance().MkDir(getFullDirectoryPath().ToString());
                elem = subdirpath.ToString();
            }

            // Success depends only on this write; if the output stream fails to open, false is
            // returned without writing anything.
            returnBool = CFileUtil_gServe.WriteApplicationDataFile(filename.ToString(), pBuffer, (uint)CREDENTIALS_DATA_MAX,elem);

			pArrayOutputStream.Close();
        }

        return returnBool;
    }
    
    public bool readFromFile(ref CStrWChar filename, bool useSubdirectory = false)
    {
        bool returnBool = false;
        byte[] pBuffer = new byte[CREDENTIALS_DATA_MAX];

        pBuffer[0] = 0;
        string subdirectory = null;
        // To find a file written with a subdirectory, the instance must already hold the same
        // client id as when it was written, since the name is built from m_clientID.
        CStrWChar subdirpath = getSubDirectoryPath();
        if (useSubdirectory)
        {
            subdirectory = subdirpath.ToString();
        }
        if (CFileUtil_gServe.ReadApplicationDataFile(filename.ToString(), pBuffer, 4096u, subdirectory))
        {
            CArrayInputStream pArrayInputStream = new CArrayInputStream();
            if (pArrayInputStream.Open(pBuffer, CREDENTIALS_DATA_MAX))
            {
                char[] cBuffer = new char[CREDENTIALS_DATA_MAX];
                // The returned length trims the char buffer before parsing, and a zero length
                // leaves the result false.
                int len = (int)pArrayInputStream.ReadJMUtf(cBuffer, CREDENTIALS_DATA_MAX);
                System.Array.Resize(ref cBuffer, len);
                if (len > 0)
                {
                    // The decoded value is cast to an object map and loaded with the client-side
                    // key names used by CreateObjectRepresentation.
                    CObjectMapObject pLastPlayer = (CObjectMapObject)CNGSJSONParser.decodeValue(cBuffer);
                    returnBool = this.InitFromObjectRepresentation(pLastPlayer, false);
                }
                pArrayInputStream.Close();
            }
        }
        return returnBool;
    }
    
    public CObjectMapObject GetUserObject()
    {
        CObjectMapObject pUserObject = new CObjectMapObject();
        // Holds only the client id, under the server-style "id" key.
        pUserObject.addEntry("id", new CObjectMapInt(m_clientID));
        return pUserObject;
    }
    
    public CObjectMapObject GetAvatarObject()
    {
        // this could be null if no avatar id
        CObjectMapObject pAvatarObject = null;
        // An avatar id of 0 or below returns null instead of an object.
        if (m_avatarId > 0)
        {
            pAvatarObject = new CObjectMapObject();
            pAvatarObject.addEntry("id", new CObjectMapInt(m_avatarId));
        }
        return pAvatarObject;
    }

    public static CStrWChar getSubDirectoryPath(int zenmetorId)
    {
        // The path is "GLUID" followed by the decimal id, so 42 gives "GLUID42" and -1 gives
        // "GLUID-1".
        string fileID = zenmetorId.ToString();
        CStrWChar subdirpath = new CStrWChar();
        subdirpath = "GLUID";
        subdirpath += fileID;
        return subdirpath;
    }

    public CStrWChar getSubDirectoryPath()
    {
        return getSubDirectoryPath(m_clientID);
    }

    public CStrWChar getFullDirectoryPath()
    {
        CStrWChar subdirpath = this.getSubDirectoryPath();
        return getFullDirectoryPathForSubdir(subdirpath);
    }

    public static CStrWChar getFullDirectoryPathForSubdir(CStrWChar subdirpath)
    {
        // Joins the application data path and the subdirectory with the platform separator, giving
        // the folder that writeToFile creates.
        CStrWChar dirpath = ICFileMgr.GetInstance().GetApplicationDataPath();
        dirpath += ICFileMgr.GetInstance().GetPathSeparator();
        dirpath += subdirpath;
        return dirpath;
        	
    }
    public void debugPrint()
    {
        CObjectMapObject credentialsObject = CreateObjectRepresentation();
        CNGSJSONParser.encodeValue(credentialsObject);
    }
}
