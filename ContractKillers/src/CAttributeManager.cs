/*
 * Builds the attribute messages for saving, querying and probing avatar attributes, sends them to
 * the game server, and turns the server's replies back into attribute objects. Each send method
 * builds a CObjectMapObject with a header from the local user, "user" and "registeravatar"
 * credential entries and an "avatarattributes" array. It wraps that in a CObjectMap, posts it to a
 * path under the server URL, and returns the request's message ID. The reply side has three
 * extractAttributeValuesAsArray overloads that end in the array overload. The two hash-map methods
 * reuse that result and key it by attribute name.
 */
using System;
using com.zenmetor.shared;

public class CAttributeManager : CSingleton
{
    /// <summary>
    /// Class id passed to the CSingleton base, computed from the class name once when the type is
    /// initialised.
    /// </summary>
    private static uint ClassId_CAttributeManager = CStringToKey.HashBytes("CAttributeManager");
    private static CSingleton mInstance = null;

    /// <summary>
    /// Creates the instance on the first call and returns that same instance on every later call.
    /// </summary>
    public static CAttributeManager GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new CAttributeManager();
        }
        return mInstance as CAttributeManager;
    }

    public CAttributeManager() : base(ClassId_CAttributeManager)
    {
    }

    public virtual void Dispose()
    {
    }

    // Turns our attribute vector into a CObjectMapObject
    public static CObjectMapObject createAttributeMessageObject(ref CVector<CNGSAttribute> attributes)
    {
        //attributes array
        CObjectMapArray attrArray = new CObjectMapArray();
        for(int i = 0; i < attributes.Size(); i++)
        {
           attrArray.addElement(attributes.ElementAt(i).getDataObject());
        }
        //add that to the attributes entry in our object
        CObjectMapObject myMessageObj = new CObjectMapObject();
        myMessageObj.addEntry(new CStrWChar("avatarattributes"), attrArray);
        return myMessageObj;
    }

    // Saves attributes to server
    public uint saveDataToServer(CVector<CNGSAttribute> attributes, CNGSServerRequestFunctor pFunctor, CNGSUserCredentials pUserCredentials, bool sessionOverride = false)
    {
        CObjectMapObject myMessageObj = createAttributeMessageObject(ref attributes);

        // The header is inserted before the credential entries, and sessionOverride is passed
        // straight through to it.
        CNGS.GetInstance().GetLocalUser().InsertHeaderIntoMessageObject(myMessageObj, "ngs.avatar.update.item.stats", sessionOverride);

        CObjectMapObject myUserObj = pUserCredentials.GetUserObject();
        CObjectMapObject myAvatarObj = pUserCredentials.GetAvatarObject();

        myMessageObj.addEntry(new CStrWChar("user"), myUserObj);
        // The avatar object is added without a null check here, whereas getDataFromServer adds
        // "registeravatar" only when the avatar object is non-null.
        myMessageObj.addEntry(new CStrWChar("registeravatar"), myAvatarObj);

        CObjectMap myMsg = new CObjectMap(myMessageObj);

        CStrChar cPath = new CStrChar(CNGS.GetInstance().GetServerURL());
        cPath += (CStrChar)(CStr)"resources/avatar/avatarattributes";
        String myPath = cPath.ToString();

        // The returned message ID is the caller's handle for matching the reply that pFunctor
        // receives.
        CNGSServerRequest request = new CNGSServerRequest(myPath, myMsg, pFunctor, false, true);
        return (request.MessageID());
    }

    // Queries server for attributes
    public uint getDataFromServer(CVector<int> collectionTypes, CNGSServerRequestFunctor pFunctor, CNGSUserCredentials pUserCredentials)
    {
        //collection types
        CVector<uint> typeArray = new CVector<uint>();

        for(int i = 0; i < collectionTypes.Size(); i++)
        {
            // Each collection type is cast to uint unchecked, so a negative value wraps; for
            // example -1 becomes 4294967295.
            typeArray.AddElement((uint)collectionTypes.ElementAt(i));
        }

        //add the user object
        CObjectMapObject myMessageObj = new CObjectMapObject();
        CObjectMapArray myAttrObj = new CObjectMapArray();

        // One small object per collection type, each holding only "collectiontype", so a request
        // for types {2, 5} sends two elements.
        for (int i = 0; i < typeArray.Size(); i++)
        {
            CObjectMapObject temp = new CObjectMapObject();
            temp.addEntry(new CStrWChar("collectiontype"), new CObjectMapInt(typeArray.ElementAt(i)));
            myAttrObj.addElement(temp);
        }

        CObjectMapObject myUserObj = pUserCredentials.GetUserObject();
        CObjectMapObject myAvatarObj = pUserCredentials.GetAvatarObject();

        myMessageObj.addEntry(new CStrWChar("user"), myUserObj);

        if (myAvatarObj != null)
        {
            myMessageObj.addEntry(new CStrWChar("registeravatar"), myAvatarObj);
        }

        myMessageObj.addEntry(new CStrWChar("avatarattributes"), myAttrObj);

        // Unlike saveDataToServer, the header goes in after all other entries and takes no session
        // override.
        CNGS.GetInstance().GetLocalUser().InsertHeaderIntoMessageObject(myMessageObj, "ngs.avatar.query.attributes");

        CObjectMap myMsg = new CObjectMap(myMessageObj);

        CStrChar cPath = new CStrChar(CNGS.GetInstance().GetServerURL());
        cPath += (CStrChar)(CStr)"resources/avatar/queryattributes";
        String myPath = cPath.ToString();

        CNGSServerRequest request = new CNGSServerRequest(myPath, myMsg, pFunctor, false, true);
        return (request.MessageID());
    }

    //See if an attribute exists on the server & get the value(s)
    public uint attributeExists(ref CStrWChar attributeName, CNGSServerRequestFunctor pFunctor, bool crossUserSearch = false)
    {
        // A high-score query limited to one result on the first page is enough to see whether the
        // attribute is present and to get its top value.
        int scoresPerPage = 1;
        int page = 1;
        int sortOrder = 1;
        uint filter = 7;

        CObjectMapObject myMessageObj = new CObjectMapObject();
        // A placeholder attribute that carries only the name, with a byte value of 0 and
        // collection type -1, so it can be handed to createRankedQueryObject.
        CNGSAttribute attrOut = new CNGSAttribute(attributeName, (byte)0, -1);

        CObjectMapObject myAttrObj = CNGSAttribute.createRankedQueryObject(ref attrOut, scoresPerPage, page, sortOrder, (CStrChar)(CStr)"desc", filter);

        CNGS.GetInstance().GetLocalUser().InsertHeaderIntoMessageObject(myMessageObj, "ngs.avatar.high.score");

        //add the user object
        myMessageObj.addEntry(new CStrWChar("user"), CNGS.GetInstance().GetLocalUser().GetUserObject());
        // Credentials come from the local user, not from a caller-supplied credentials object as
        // in the other send methods.
        myMessageObj.addEntry(new CStrWChar("registeravatar"), CNGS.GetInstance().GetLocalUser().GetAvatarObject());


        CObjectMapArray myAttrArray = new CObjectMapArray();
        myAttrArray.addElement(myAttrObj);

        myMessageObj.addEntry(new CStrWChar("avatarattributes"), myAttrArray);

        CObjectMap myMsg = new CObjectMap(myMessageObj);

        CStrChar cPath = new CStrChar(CNGS.GetInstance().GetServerURL());
        cPath += (CStrChar)(CStr)"resources/avatar/highscore";
        String myPath = cPath.ToString();

        CNGSServerRequest request = new CNGSServerRequest(myPath, myMsg, pFunctor, false, true);
        return (request.MessageID());
    }

    public void extractAttributeValuesAsArray(CObjectMap pResponseMessage, CNGSServerRequestFunctor pFunctor, CVector<CNGSAttribute> attributeValuesArray)
    {
        // A return of 0 means the response held no error. Otherwise nothing is added to
        // attributeValuesArray and the caller is told nothing by this method.
        if (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleAvatarQueryAttributesResponse") == 0)
        {
            CObjectMapValue valuesList = pResponseMessage.getDataAt(new CStrWChar("list"));

            if (valuesList != null && valuesList.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
            {
                CObjectMapValue attArray = pResponseMessage.getDataAt(new CStrWChar("list"));
                // The "list" value is passed on only when it is an array. The bool returned by the
                // array overload is discarded.
                extractAttributeValuesAsArray((CObjectMapArray)attArray, attributeValuesArray, true);
            }
        }
    }

    public bool extractAttributeValuesAsArray(CObjectMapObject pAttributesObject, CVector<CNGSAttribute> attributeValuesArray, bool sourceIsServer)
    {
        CObjectMapArray attributesArray = null;
        // When sourceIsServer is true, the value passed in is itself treated as the attribute
        // array. Otherwise the array is read from its "avatarattributes" entry, the layout
        // createAttributeMessageObject builds.
        if (sourceIsServer)
        {
            CObjectMapValue tempObj = pAttributesObject;
            attributesArray = (CObjectMapArray)tempObj;
        }
        else
        {
            attributesArray = (CObjectMapArray)pAttributesObject.getEntry(new CStrWChar("avatarattributes"));
        }
        return extractAttributeValuesAsArray(attributesArray, attributeValuesArray, sourceIsServer);
    }

    /// <summary>
    /// Appends one CNGSAttribute per parsed element to attributeValuesArray. It returns false if
    /// the array is null, if any element is not an object, or if any element has an unknown type.
    /// Elements before and after a bad one are still processed, and attributes already appended
    /// stay in the vector.
    /// </summary>
    public bool extractAttributeValuesAsArray(CObjectMapArray pAttributesArray, CVector<CNGSAttribute> attributeValuesArray, bool sourceIsServer)
    {
        bool retVal = true;
        
        if (pAttributesArray != null)
        {
            for (int i = 0; i < pAttributesArray.getLength(); i++)
            {
                CObjectMapValue attObjMapVal = pAttributesArray.getElementAt(i);
                if (attObjMapVal != null && attObjMapVal.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
                {
                    CObjectMapObject attObj = (CObjectMapObject)attObjMapVal;
                    // Each element object is assumed to carry "name", "type" and "collectiontype"
                    // entries; their values are read without null checks.
                    CObjectMapString attNameObjMapStr = (CObjectMapString)attObj.getEntry(new CStrWChar("name"));
                    CStrWChar attNameStr = attNameObjMapStr.get();

                    CObjectMapInt attTypeObjMapVal = (CObjectMapInt)attObj.getEntry(new CStrWChar("type"));
                    int attType = (int)attTypeObjMapVal.get();

                    CObjectMapInt attCollectionTypeObjMapVal = (CObjectMapInt)attObj.getEntry(new CStrWChar("collectiontype"));
                    int attCollectionType = (int)attCollectionTypeObjMapVal.get();

                    CNGSAttribute nextAtt = null;

                    if (attType == (int)eDataType.NGS_STRING || attType == (int)eDataType.NGS_BASE64)
                    {

                        CObjectMapString attObjMapStr = (CObjectMapString)attObj.getEntry(new CStrWChar("stringValue"));
                        CStrWChar attStr = attObjMapStr.get();

                        // Only NGS_BASE64 sets this flag; NGS_STRING values are built with it
                        // false.
                        bool readIsSafe = ((attType == (int)eDataType.NGS_BASE64) ? true : false);

                        nextAtt = new CNGSAttribute(attNameStr, attStr, readIsSafe, attCollectionType);
                    }
                    else
                    {
                        CObjectMapInt attObjMapInt = (CObjectMapInt)attObj.getEntry(new CStrWChar("intValue"));
                        // Every numeric type is read as a long and then narrowed by an unchecked
                        // cast. For example, an intValue of 300 tagged NGS_UINT8 becomes byte 44.
                        long attIntVal = (long)attObjMapInt.get();

                        switch (attType)
                        {
                            case (int)eDataType.NGS_UINT8:
                                nextAtt = new CNGSAttribute(attNameStr, (byte)attIntVal, attCollectionType);
                                break;
                            case (int)eDataType.NGS_UINT16:
                                nextAtt = new CNGSAttribute(attNameStr, (ushort)attIntVal, attCollectionType);
                                break;
                            case (int)eDataType.NGS_UINT32:
                                nextAtt = new CNGSAttribute(attNameStr, (uint)attIntVal, attCollectionType);
                                break;
                            case (int)eDataType.NGS_UINT64:
                                nextAtt = new CNGSAttribute(attNameStr, (ulong)attIntVal, attCollectionType);
                                break;
                            case (int)eDataType.NGS_INT8:
                                // NGS_INT8 is stored as a C# char, so a value of -1 becomes 65535.
                                nextAtt = new CNGSAttribute(attNameStr, (char)attIntVal, attCollectionType);
                                break;
                            case (int)eDataType.NGS_INT16:
                                nextAtt = new CNGSAttribute(attNameStr, (short)attIntVal, attCollectionType);
                                break;
                            case (int)eDataType.NGS_INT32:
                                nextAtt = new CNGSAttribute(attNameStr, (int)attIntVal, attCollectionType);
                                break;
                            case (int)eDataType.NGS_INT64:
                                nextAtt = new CNGSAttribute(attNameStr, (long)attIntVal, attCollectionType);
                                break;
                            default:
                                // An unrecognised type adds no attribute and makes the whole call
                                // return false, but the loop goes on to the next element.
                                nextAtt = null;
                                retVal = false;
                                break;
                        }
                    }
                    if (nextAtt != null)
                    {
                        // Attributes with an empty name are printed for debugging but not added to
                        // the result.
                        if (((CStrChar)nextAtt.getName()).GetLength() > 0)
                        {
                            attributeValuesArray.Add(nextAtt);
                            nextAtt.debugPrint();
                        }
                        else
                        {
                            nextAtt.debugPrint();
                        }
                    }
                }
                else
                {
                    retVal = false;
                }
            }
        }
        else
        {
            retVal = false;
        }
        return retVal;
    }

    public int extractAttributeValuesAsHashMap(CObjectMapObject pAttributesObject, CHash attributeValuesHashMap)
    {
        CVector<CNGSAttribute> resultVector = new CVector<CNGSAttribute>();
        // Reads the "avatarattributes" entry of the object, because sourceIsServer is false. The
        // bool result is ignored.
        extractAttributeValuesAsArray(pAttributesObject, resultVector, false);

        for (int i = 0; i < resultVector.Size(); i++)
        {
            CNGSAttribute temp = resultVector.ElementAt(i);
            CStrChar tempName = CNGSUtil.WStrToCStr(temp.getName());
            // The key is the attribute name converted to a narrow string. How a repeated name is
            // handled is left to CHash.Insert.
            attributeValuesHashMap.Insert(((CStr)tempName).ToString(), temp);
        }

        // The count is the number of parsed attributes, which can be more than the number of
        // distinct keys when names repeat.
        return ((int)resultVector.Size());
    }

    public int extractAttributeValuesAsHashMap(CObjectMap pResponseMessage, CNGSServerRequestFunctor pFunctor, CHash attributeValuesHashMap)
    {
        CVector<CNGSAttribute> resultVector = new CVector<CNGSAttribute>();
        // Goes through the response-message path, so an error response or a missing "list" array
        // leaves resultVector empty and the method returns 0.
        extractAttributeValuesAsArray(pResponseMessage, pFunctor, resultVector);

        for (int i = 0; i < resultVector.Size(); i++)
        {
            CNGSAttribute temp = resultVector.ElementAt(i);
            CStrChar tempName = CNGSUtil.WStrToCStr(temp.getName());
            attributeValuesHashMap.Insert(((CStr)tempName).ToString(), temp);
        }

        return ((int)resultVector.Size());
    }
}
