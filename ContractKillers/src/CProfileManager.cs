using System;
using com.zenmetor.shared;
using DorreVan;

public class CProfileManager : CNGSServerObject
{
    public enum ProfileDataLoadedStatus
    {
        PDLS_SOURCE_LOCAL_COMPLETE = 0,
        PDLS_SOURCE_LOCAL_PARTIAL,
        PDLS_SOURCE_SERVER_OK,
        PDLS_SOURCE_SERVER_FAIL,
        NUM_PDLS,
        PDLS_INVALID
    };

    public enum ProfileDataSaveStatus
    {
        PDSS_NO_DATA = 0,
        PDSS_LOCAL,
        PDSS_SERVER,
        NUM_PDSS,
        PDSS_INVALID
    };

    public enum ProfileSyncToServerStatus
    {
        PSSS_SYNC_OK = 0,
        PSSS_SYNC_FAILED_LOCAL_DATA_INVALID,
        PSSS_SYNC_FAILED_SERVER_ERROR,
        NUM_PSSS,
        PSSS_INVALID
    };

    /// <summary>
    /// These strings must stay in the same order as ProfileDataLoadedStatus. Only values below
    /// NUM_PDLS have a string.
    /// </summary>
    private static String[] PDLSStrings =
    {
        "PDLS_SOURCE_LOCAL_COMPLETE",
        "PDLS_SOURCE_LOCAL_PARTIAL",
        "PDLS_SOURCE_SERVER_OK",
        "PDLS_SOURCE_SERVER_FAIL"
    };

    /// <summary>
    /// These strings must stay in the same order as ProfileSyncToServerStatus. Only values below
    /// NUM_PSSS have a string.
    /// </summary>
    private static String[] PSSSStrings =
    {
        "PSSS_SYNC_OK",
        "PSSS_SYNC_FAILED_LOCAL_DATA_INVALID",
        "PSSS_SYNC_FAILED_SERVER_ERROR"
    };

    private enum GameDataSource
    {
        GDS_MEMORY = 0,
        GDS_LOCAL,
        GDS_SERVER
    }

    private const String KEY = "KEY_PLACEHOLDER";

    /**
     * @note This is here temporarily to allow us to turn off JSON obfuscation.
     **/
    public bool m_Obfuscate;

    // Game specific variables
    private int m_baseCollection;
    private int m_maxCollection;

    // Data Buffers
    private CVector<CSaveRestoreInterface> m_gameData = new CVector<CSaveRestoreInterface>();
    private CVector<CSaveRestoreInterface> m_gameDataFromServerTemp = new CVector<CSaveRestoreInterface>();
    private CVector<CSaveRestoreInterface> m_gameDataFromLocalTemp = new CVector<CSaveRestoreInterface>();

    // holds the last batch of collection types that were requested - allows us to report back groups of data
    private CVector<int> m_runningCollectionTypes = new CVector<int>();
    private CVector<int> m_requestedCollectionTypes = new CVector<int>();
    private CVector<int> m_pendingCollectionTypes = new CVector<int>();

    public CProfileManager(CNGSUserCredentials pUserCredentials = null)
    {
        m_Obfuscate = false;
    }

    override public void Dispose()
    {
    }

    /**
     * @brief Registers pGameData for save/load on the specified collection id
     **/
    public void registerSaveRestoreInterface(CSaveRestoreInterface pGameData, CSaveRestoreInterface pDataFromServerTemp, CSaveRestoreInterface pDataFromLocalTemp )
    {
        // Each collection sits at slot collectionType - base in all three buffers. Example: base
        // 3, collection 5 gives slot 2.
        m_gameData.Set(pGameData.getCollectionType() - getBaseCollection(), pGameData);
        m_gameDataFromServerTemp.Set( pDataFromServerTemp.getCollectionType() - getBaseCollection(), pDataFromServerTemp );
        m_gameDataFromLocalTemp.Set(pDataFromLocalTemp.getCollectionType() - getBaseCollection(), pDataFromLocalTemp);
    }

    public void getAllRegisteredCollections(CVector<int> collectionTypes)
    {
        // The range is inclusive at both ends and is appended to the caller's list without
        // clearing it.
        for (int i = getBaseCollection(); i <= getMaxCollection(); ++i)
        {
            collectionTypes.Add(i);
        }
    }

    public void getFileBackedRegisteredCollections(CVector<int> collectionTypes)
    {
        for (int a = getBaseCollection(); a <= getMaxCollection(); a++)
        {
            // Every slot must already be registered, because the memory object is used here
            // without a null check.
            if (this.getGameData(a, GameDataSource.GDS_MEMORY).getBackingStoreType() == BackingStoreType.BST_FILE)
            {
                collectionTypes.Add(a);
            }
        }
    }

    /**
     * @brief Loads the data for the specified collection. Usage:
     * CVector<int> collectionTypes;
     * collectionTyps.Add(pGameData->getCollectionType());
     * gProfileManager->load(collectionTypes);
     * @return Success indicator
     **/
    public bool load(CVector<int> collectionTypes)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();
        bool retval = true;

        if (!isAvailable())
        {
            return false;
        }

        // Promotion writes the anonymous save into the signed-in user's directory and then removes
        // the anonymous directory. The second check then finds no anonymous data, so the recursive
        // load runs the normal path once. This relies on that directory really being removed.
        if (checkAnonymousLocalData() == true)
        {
            // Once the save has been correctly dealt with, start the load again to deal with the merged user
            return this.load(collectionTypes);
        }

        loadSaveStart();

        CVector<int> collectionTypesLocalLoad = new CVector<int>();
        CVector<int> collectionTypesServerLoad = new CVector<int>();
        CVector<int> collectionTypesLocalOutOfDate = new CVector<int>();
        CVector<int> collectionTypesNoData = new CVector<int>();

        for (int nIndex = 0; nIndex < collectionTypes.Size(); ++nIndex)
        {
            CSaveRestoreInterface pGameDataLocal = this.getGameData(collectionTypes.Get(nIndex), GameDataSource.GDS_LOCAL);
            CSaveRestoreInterface pGameDataInMemory = this.getGameData(collectionTypes.Get(nIndex), GameDataSource.GDS_MEMORY);

            bool bLoadFromFileSystemSuccess = loadFromFileSystem(collectionTypes.Get(nIndex), credentials.m_clientID);
            if (bLoadFromFileSystemSuccess == true)
            {
                // Status of the file copy. PDSS_LOCAL holds changes the server has not seen.
                // PDSS_SERVER matches the last sync. PDSS_INVALID must be compared with the
                // server. A file that cannot be read counts as no data.
                switch (pGameDataLocal.getDataSaveStatus())
                {
                    case ProfileDataSaveStatus.PDSS_NO_DATA:
                        collectionTypesNoData.Add(collectionTypes.Get(nIndex));
                        break;

                    case ProfileDataSaveStatus.PDSS_LOCAL:
                        pGameDataInMemory.copyAllData(pGameDataLocal);
                        collectionTypesLocalLoad.Add(collectionTypes.Get(nIndex));
                        collectionTypesLocalOutOfDate.Add(collectionTypes.Get(nIndex));
                        break;

                    case ProfileDataSaveStatus.PDSS_SERVER:
                        pGameDataInMemory.copyAllData(pGameDataLocal);
                        collectionTypesLocalLoad.Add(collectionTypes.Get(nIndex));
                        break;

                    case ProfileDataSaveStatus.PDSS_INVALID:
                        collectionTypesServerLoad.Add(collectionTypes.Get(nIndex));
                        break;
                }
            }
            else
            {
                collectionTypesNoData.Add(collectionTypes.Get(nIndex));
            }
        }

        // Both lists are rebuilt on every load, so results are reported only for the latest batch.
        m_requestedCollectionTypes.Clear();
        m_runningCollectionTypes.Clear();

        if (collectionTypesLocalLoad.Size() > 0)
        {
            m_requestedCollectionTypes.AddAll(collectionTypesLocalLoad);
        }

        if (collectionTypesServerLoad.Size() > 0)
        {
            // if invalid, need to grab data from server and then compare to local data
            m_requestedCollectionTypes.AddAll(collectionTypesServerLoad);
            if (localUser.isValid())
            {
                m_runningCollectionTypes.AddAll(collectionTypesServerLoad);
                // need server connection and the data there yet
                resolveLocalServerDataConflicts(collectionTypesServerLoad);
            }
            else
            {
                // if not logged in, put it in data buffer - can't actually save it.
                copyDataBuffer(collectionTypes, m_gameData, m_gameDataFromLocalTemp);
            }
        }

        if (collectionTypesNoData.Size() > 0)
        {
            // means there's no local data, so just grab it straight from the server
            // add these to final collection data set

            m_requestedCollectionTypes.AddAll(collectionTypesNoData);
            if (localUser.isValid())
            {
                m_runningCollectionTypes.AddAll(collectionTypesNoData);
                retval = loadFromServer(collectionTypesNoData);
            }
            else
            {
                // When signed out, empty collections are marked PDSS_LOCAL so a later save()
                // writes them, and load() reports false.
                for (int nIndex = 0; nIndex < collectionTypesNoData.Size(); ++nIndex)
                {
                    CSaveRestoreInterface pGameData = this.getGameData(collectionTypesNoData.Get(nIndex), GameDataSource.GDS_MEMORY);
                    pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_LOCAL);
                }
                retval = false;
            }
        }

        // m_runningCollectionTypes holds the collections still waiting on a server response. When
        // it is empty nothing is outstanding, so the load finishes here. When it is not empty, the
        // response handlers send the loaded notification.
        if (m_runningCollectionTypes.Size() == 0)
        {
            // we to check this for situations where only some data needs to be updated
            // AND there's no server data to load
            loadSaveEnd();
            if (retval)
            {
                localUser.getNotificationHandler().HandleProfileLoaded(retval, m_requestedCollectionTypes);
            }
        }

        return retval;
    }

    /**
     * @brief Loads the data for the specified collection. Usage:
     * CVector<int> collectionTypes;
     * collectionTyps.Add(pGameData->getCollectionType());
     * gProfileManager->load(collectionTypes);
     * @note The data is saved to persistent storage and if we are logged in, changes are synced with the server
     * @return Success indicator
     **/
    public bool save(CVector<int> collectionTypes, bool includeServer = false)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();
        bool retval = true;

        if (!isAvailable())
        {
            return false;
        }

        // Check if any collection has no data first. If so, just return false
        for (int i = 0; i < collectionTypes.Size(); i++)
        {
            CSaveRestoreInterface pGameData;
            pGameData = this.getGameData(collectionTypes.Get(i), GameDataSource.GDS_MEMORY);
			if (pGameData.getDataSaveStatus() == ProfileDataSaveStatus.PDSS_NO_DATA)
			{
				return false;
			}
        }

        loadSaveStart();
        
        for (int i = 0; i < collectionTypes.Size(); ++i)
        {
            bool savedSuccessfully = false;
            CSaveRestoreInterface pGameData = this.getGameData(collectionTypes.Get(i), GameDataSource.GDS_MEMORY);

            switch (pGameData.getDataSaveStatus())
            {
                case ProfileDataSaveStatus.PDSS_NO_DATA:
                    pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_LOCAL);
                    savedSuccessfully = saveToFileSystem(pGameData, credentials.getSubDirectoryPath());
                    break;

                case ProfileDataSaveStatus.PDSS_LOCAL:
                    savedSuccessfully = saveToFileSystem(pGameData, credentials.getSubDirectoryPath());
                    break;

                // A copy loaded from the server is now being changed locally, so it is downgraded
                // to PDSS_LOCAL until the next successful sync.
                case ProfileDataSaveStatus.PDSS_SERVER:
                    pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_LOCAL);
                    savedSuccessfully = saveToFileSystem(pGameData, credentials.getSubDirectoryPath());
                    break;

                // A PDSS_INVALID status is kept on write, so the pending server comparison still
                // happens on the next load.
                case ProfileDataSaveStatus.PDSS_INVALID:
                    savedSuccessfully = saveToFileSystem(pGameData, credentials.getSubDirectoryPath());
                    break;

                default:
                    savedSuccessfully = false;
                    break;
            }

            if (!savedSuccessfully)
            {
                retval = false;
            }
        }

        // The server sync runs only when every file write succeeded and the user is signed in.
        // Otherwise the save finishes here, and the saved notification is sent only on success.
        if (includeServer && retval != false && localUser.isValid())
        {
            // need server connection - when it comes back with success return back to caller
            m_runningCollectionTypes.Clear();
            // This assigns the caller's vector itself. handleResponseSyncWithServer reports
            // failures against this same list.
            m_requestedCollectionTypes = collectionTypes;

            this.syncWithServer(collectionTypes);
        }
        else
        {
            // Done loading - successfully or not
            loadSaveEnd();
            if (retval)
            {
                localUser.getNotificationHandler().HandleProfileSaved(retval, collectionTypes);
            }
        }

        return retval;
    }

    public bool convertSave(CVector<int> collectionTypes)
    {
        CNGSUserCredentials credentials = new CNGSUserCredentials();
        // Client id -1 is the anonymous user's directory. Every collection is written there as
        // PDSS_LOCAL. Write results are ignored, so this always returns true.
        credentials.m_clientID = -1;

        bool result = true;
        for (int i = 0; i < collectionTypes.Size(); ++i)
        {
            CSaveRestoreInterface pGameData = this.getGameData(collectionTypes.Get(i), GameDataSource.GDS_MEMORY);
            pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_LOCAL);
            this.saveToFileSystem(pGameData, credentials.getSubDirectoryPath());
        }

        return result;
    }

    /// <summary>
    /// The local buffer is copied into memory and marked PDSS_LOCAL, meaning not yet on the server.
    /// Nothing is written to disk here.
    /// </summary>
    public void useDataFromLocal(CVector<int> collectionTypes)
    {
        copyDataBuffer(collectionTypes, m_gameData, m_gameDataFromLocalTemp);
        
        for (int i = 0; i < collectionTypes.Size(); ++i)
        {
            CSaveRestoreInterface pGameData = this.getGameData(collectionTypes.Get(i), GameDataSource.GDS_MEMORY);
            pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_LOCAL);
        }
    }

    /// <summary>
    /// The server buffer is copied into memory, marked PDSS_SERVER and written under the current
    /// user's directory, so the file matches the server.
    /// </summary>
    public void useDataFromServer(CVector<int> collectionTypes)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();

        copyDataBuffer(collectionTypes, m_gameData, m_gameDataFromServerTemp);

        for (int i = 0; i < collectionTypes.Size(); ++i)
        {
            CSaveRestoreInterface pGameData = this.getGameData(collectionTypes.Get(i), GameDataSource.GDS_MEMORY);
            pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_SERVER);
            this.saveToFileSystem(pGameData, credentials.getSubDirectoryPath());
        }
    }

    public bool invalidateLocalData(CVector<int> collectionTypes, bool resetInMemory)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();

        bool retval = true;
        for (int i = 0; i < collectionTypes.Size(); ++i)
        {
            CSaveRestoreInterface pGameData = null;
            pGameData = this.getGameData(collectionTypes.Get(i), GameDataSource.GDS_MEMORY);

            // The anonymous user (id -1) cannot be invalidated. Nothing is written for it and the
            // call reports failure, though resetInMemory still applies.
            if (credentials.m_clientID != -1)
            {
                CSaveRestoreInterface pLocalGameData;

                // An empty in-memory copy is first filled from this user's file, so the invalid
                // marker is written over the real local data and not over an empty set.
                if (pGameData.getDataSaveStatus() == ProfileDataSaveStatus.PDSS_NO_DATA)
                {
                    bool retVal = loadFromFileSystem(collectionTypes.Get(i), credentials.m_clientID);
                    if (retVal == true)
                    {
                        pLocalGameData = this.getGameData(collectionTypes.Get(i), GameDataSource.GDS_LOCAL);
                        pGameData.copyAllData(pLocalGameData);
                    }
                }

                // Marking the collection PDSS_INVALID and writing it to disk makes the next load()
                // send it through the server comparison instead of trusting the file.
                pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_INVALID);
                bool success = this.saveToFileSystem(pGameData, credentials.getSubDirectoryPath());
                if (!success)
                {
                    retval = false;
                }
            }
            else
            {
                retval = false;
            }

            if (resetInMemory == true && pGameData != null)
            {
                pGameData.resetAllData();
            }
        }

        return retval;
    }

    public static CStrWChar getProfileDataLoadedStatusAsString(ProfileDataLoadedStatus status)
    {
        return new CStrWChar(PDLSStrings[(int)status]);
    }

    public static CStrWChar getProfileSyncToServerStatusAsString(ProfileSyncToServerStatus status)
    {
        return new CStrWChar(PSSSStrings[(int)status]);
    }

    public bool uploadFileBackedData(CVector<int> collectionTypes)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();
        bool result = false;

        return result;
    }

    public bool downloadFileBackedData(CVector<int> collectionTypes, CSaveRestoreInterface pDestGameData)
    {
        bool result;

        result = false;
        return result;
    }

    public bool downloadFileBackedDataFriend(CVector<int> collectionTypes, int friendId)
    {
        CNGSContentManager cNGSContentManager = CNGSContentManager.GetInstance();
        bool result = false;

        for (int i = 0; i < collectionTypes.Size(); i++)
        {
            CSaveRestoreInterface pGameData = this.getGameData(collectionTypes.Get(i), GameDataSource.GDS_MEMORY);
            string sFilename = pGameData.getFilename().ToString();

            // A friend download starts only while the content manager is idle. The result reflects
            // the last collection only.
            if (cNGSContentManager.getContentManagerStatus() == ContentManagerStatus.CMS_IDLE)
            {
                cNGSContentManager.GetContentFriend(friendId, sFilename);
                result = true;
            }
            else
            {
                result = false;
            }
        }

        return result;
    }

    public bool checkAnonymousLocalData()
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();

        bool result = false;

        // If we're loading and we think the user is anonymous, check if there's an anonymous user saved
        if (credentials.isValid() && credentials.m_clientID != -1 && anonymousLocalDataExists() == true)
        {
            if (this.dataExistsForUser(credentials.m_clientID) == false)
            {
                // If there is no existing save data for this user, promote the anonymous save
                this.anonymousLocalDataPromote();
                result = true;
            }
            else
            {
                // Delete it because the actual user has data and we don't want to merge the anonymous set
                this.anonymousLocalDataDelete();
            }
        }

        return result;
    }

    public void debugPrintGameData()
    {
        for (int i = 0; i < m_gameData.Size(); ++i)
        {
            m_gameData.Get(i).debugPrint();
        }
    }

    public void debugPrintLocalBuffer()
    {
        for (int i = 0; i < m_gameDataFromLocalTemp.Size(); ++i)
        {
            m_gameDataFromLocalTemp.Get(i).debugPrint();
        }
    }

    public void debugPrintServerBuffer()
    {
        for (int i = 0; i < m_gameDataFromServerTemp.Size(); ++i)
        {
            m_gameDataFromServerTemp.Get(i).debugPrint();
        }
    }

    /// <summary>
    /// The range is inclusive, and all three buffers are resized to match. Example: base 3 and max
    /// 7 give 5 slots. Call this before registering any collection.
    /// </summary>
    public void setCollectionRange(int baseCollection, int maxCollection)
    {
        m_baseCollection = baseCollection;
        m_maxCollection = maxCollection;
        m_gameData.SetSize(getNumCollections());
        m_gameDataFromServerTemp.SetSize(getNumCollections());
        m_gameDataFromLocalTemp.SetSize(getNumCollections());
    }

    public int getBaseCollection()
    {
        return m_baseCollection;
    }

    public int getMaxCollection()
    {
        return m_maxCollection;
    }

    /// <summary>
    /// One past the maximum, so this value never maps to a slot.
    /// </summary>
    public int getInvalidCollection()
    {
        return getMaxCollection() + 1;
    }

    public int getNumCollections()
    {
        return getMaxCollection() - getBaseCollection() + 1;
    }

    private bool loadFromFileSystem(int collectionType, int clientId)
    {
        CSaveRestoreInterface pGameData = this.getGameData(collectionType, GameDataSource.GDS_LOCAL);

        // The local buffer is reset before reading, so attributes from an earlier file do not
        // survive into this one.
        if (pGameData != null)
        {
            // make sure there's no extra attributes.
            pGameData.resetAllData();
        }

        CStrChar cstrFileName = pGameData.getFilename();
        string strFileName = cstrFileName.ToString();

        CStrWChar cstrSubDirsSpecial = CNGSUserCredentials.getSubDirectoryPath(clientId);
        string strSubDirsSpecial = cstrSubDirsSpecial.ToString();

        // asses file size and allocate data to be read in
        uint filesize = CFileUtil_gServe.GetFilesize(strSubDirsSpecial, strFileName);
        bool retval = false;
        byte[] data = null;

        // A missing or empty file gives size 0, and the load fails without reading anything.
        if (filesize > 0)
        {
            data = new byte[(long)filesize];
            retval = CFileUtil_gServe.ReadApplicationDataFile(strFileName, data, filesize, strSubDirsSpecial);
        }

        if (retval == true)
        {
            // If the bytes are not valid JSON, the notification handler decides whether the load
            // continues. If it refuses, the load fails.
            if (pGameData.isValidJsonData(data, filesize) == false)
            {
                byte[] newData = null;
                filesize = 0;
                if (CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleProfileDataFormatIncorrect(pGameData.getFilename(), CNGSUserCredentials.getSubDirectoryPath(clientId), ref newData, ref filesize) == true)
                {
                    // Also return the data
                    data = newData;
                }
                else
                {
                    retval = false;
                }
            }

            if (retval == true)
            {
                retval = ReadRawFileDataToAttributes(data, filesize, pGameData);
            }
        }

        return retval;
    }

    private bool saveToFileSystem(CSaveRestoreInterface pGameData, CStrWChar subdirectory)
    {
        bool retval = false;
        byte[] data = null;
        uint size = 0;

        // A collection that serialises to no bytes is never written, and the save fails.
        if (WriteAttributesToRawFileData(pGameData, ref data, out size) == true && data != null && size > 0)
        {
            CStrWChar dirPath = CNGSUserCredentials.getFullDirectoryPathForSubdir(subdirectory);

            // MkDir runs only when the directory does not exist yet. The write needs the directory
            // in place first.
            retval = ICFileMgr.GetInstance().Exists(dirPath.ToString()) || ICFileMgr.GetInstance().MkDir(dirPath.ToString());

            if (retval == true)
            {
                retval = CFileUtil_gServe.WriteApplicationDataFile(pGameData.getFilename().ToString(), data, size, subdirectory.ToString());
            }
        }

        BackingStoreType storageType = pGameData.getBackingStoreType();

        return retval;
    }

    private bool loadFromServer(CVector<int> collectionTypes)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();

        bool returnValue = false;
        CVector<int> requestedCollectionTypes = collectionTypes;

        if (!isBusy())
        {
            CAttributeManager pAttributeManager = CAttributeManager.GetInstance();
            CNGSServerRequestFunctor requestFunctor;

            // The server buffer is cleared before the request, so the response fills clean
            // objects.
            resetDataBuffer(requestedCollectionTypes, CProfileManager.ProfileDataSaveStatus.PDSS_SERVER);
            // This is balanced by CompleteReadRequestOutstanding at the end of the response
            // handler.
            this.AddReadRequestOutstanding();

            requestFunctor = new ProfileManagerFunctor(this, new ProfileManagerFunctor.Handler(handleResponseLoadFromServer), requestedCollectionTypes);
            pAttributeManager.getDataFromServer(requestedCollectionTypes, requestFunctor, credentials);

            returnValue = true;
        }
        else
        {
            // Removes the load call by removing the requested collection types from the current collection types loading from the server that was running
            m_runningCollectionTypes.RemoveAll( collectionTypes );
            
            if (m_runningCollectionTypes.Size() == 0)
            {
                loadSaveEnd();
                localUser.getNotificationHandler().HandleProfileLoaded(false, m_requestedCollectionTypes);
            }
        }

        return returnValue;
    }

    private void handleResponseLoadFromServer(CObjectMap returnObject, ProfileManagerFunctor functor)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CAttributeManager attributeManager = CAttributeManager.GetInstance();
        bool retval = false; // Assume that it didn't work

        if (WasErrorInResponse(returnObject, functor, "CProfileManager.handleResponseLoadFromServer") == 0)
        {
            retval = true;
            CHash profileData = new CHash();

            profileData.Init(20, 20, true);
            attributeManager.extractAttributeValuesAsHashMap (returnObject, functor, profileData);

            for (int collectionIndex = 0; collectionIndex < functor.collectionTypes.Size(); ++collectionIndex)
            {
                CSaveRestoreInterface pGameData = this.getGameData(functor.collectionTypes.Get(collectionIndex), GameDataSource.GDS_SERVER);
                pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_SERVER);
                pGameData.setData(profileData);

                bool anotherRequestRunning = false;

                if (pGameData.getBackingStoreType() == BackingStoreType.BST_ATTRIBUTE)
                {
                    if (pGameData.getDataSaveStatus() != ProfileDataSaveStatus.PDSS_NO_DATA)
                    {
                        // If there is valid data from the server, copy it to the version that might have local changes
                        CSaveRestoreInterface pGameDataServer = this.getGameData(functor.collectionTypes.Get(collectionIndex), GameDataSource.GDS_MEMORY);
                        
                        // A memory copy marked PDSS_INVALID is waiting for conflict resolution, so
                        // server data must not overwrite it here.
                        if (pGameDataServer.getDataSaveStatus() != ProfileDataSaveStatus.PDSS_INVALID)
                        {
                            pGameDataServer.copyAllData(pGameData);
                            pGameDataServer.setDataSaveStatus(ProfileDataSaveStatus.PDSS_SERVER);
                        }
                    }
                    else
                    {
                        CSaveRestoreInterface pGameDataLocal = this.getGameData(functor.collectionTypes.Get(collectionIndex), GameDataSource.GDS_LOCAL);
                        CSaveRestoreInterface pGameDataMemory = this.getGameData(functor.collectionTypes.Get(collectionIndex), GameDataSource.GDS_MEMORY);

                        // if it's not my first rodeo, don't muck with the memory...
                        if (pGameDataLocal.getDataSaveStatus() == ProfileDataSaveStatus.PDSS_NO_DATA)
                        {
                            pGameDataMemory.resetAllData();
                            pGameDataMemory.setDataSaveStatus(ProfileDataSaveStatus.PDSS_LOCAL);
                        }
                    }
                }

                if (!anotherRequestRunning)
                {
                    // Every collection in the response leaves the running set, whatever its
                    // backing store type.
                    m_runningCollectionTypes.RemoveElement(functor.collectionTypes[collectionIndex]);
                }
            }
        }
        else
        {
            CVector<int> unRequestedCollectionTypes = functor.collectionTypes;

            m_runningCollectionTypes.RemoveAll( unRequestedCollectionTypes );
        }

        if (m_runningCollectionTypes.Size() == 0)
        {
            loadSaveEnd();
            localUser.getNotificationHandler().HandleProfileLoaded(retval, m_requestedCollectionTypes);
        }

        // The request is completed after the loaded notification, so the manager still counts as
        // busy while that notification runs.
        this.CompleteReadRequestOutstanding();
    }

    private bool syncWithServer(CVector<int> collectionsNeedSyncWithServer)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();

        bool result;
        CAttributeManager pAttributeManager = CAttributeManager.GetInstance();
        CVector<CNGSAttribute> attributes = new CVector<CNGSAttribute>();

        CVector<int> listToSendToServer = collectionsNeedSyncWithServer;

        // Any collection marked PDSS_INVALID blocks the whole sync, and the save is reported as
        // failed.
        if (this.isLocalDataValid(listToSendToServer) == true)
        {
            result = false;
            m_pendingCollectionTypes.RemoveAllElements();
            for (int a = 0; a < listToSendToServer.Size(); a++)
            {
                CSaveRestoreInterface pGameData = this.getGameData(listToSendToServer.Get(a), GameDataSource.GDS_MEMORY);

                // Only attribute-backed collections send data and wait for a response. The functor
                // still receives the full list.
                if (pGameData.getBackingStoreType() == BackingStoreType.BST_ATTRIBUTE)
                {
                    pGameData.getAllData(attributes);
                    m_runningCollectionTypes.Add(listToSendToServer.Get(a));
                }
                else
                {
                    pGameData.getBackingStoreType();
                }
            }

            // If no collection produced attributes, no request is sent and the method returns
            // false.
            if (attributes.Size() > 0)
            {
                this.AddWriteRequestOutstanding();

                CNGSServerRequestFunctor requestFunctor = new ProfileManagerFunctor(this, new ProfileManagerFunctor.Handler(handleResponseSyncWithServer), listToSendToServer);
                pAttributeManager.saveDataToServer(attributes, requestFunctor, credentials);
                result = true;
            }
        }
        else
        {
            // Can't sync with server, data invalid - just report it back as being ok?
            result = true;
            this.loadSaveEnd();
            localUser.getNotificationHandler().HandleProfileSaved(false, collectionsNeedSyncWithServer);
        }

        return result;
    }

    private void handleResponseSyncWithServer(CObjectMap returnObject, ProfileManagerFunctor functor)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();

        CVector<int> collectionsWithConnectionIssues = new CVector<int>();

        bool connectionSuccessful = WasErrorInResponse(returnObject, functor, "CProfileManager.handleResponseSyncWithServer") == 0;

        if (connectionSuccessful)
        {
            // It's okay to sync with the server!
            for (int collectionIndex = 0; collectionIndex < functor.collectionTypes.Size(); ++collectionIndex)
            {
                CSaveRestoreInterface pGameData = this.getGameData(functor.collectionTypes.Get(collectionIndex), GameDataSource.GDS_MEMORY);

                // After a successful sync the collection is marked PDSS_SERVER and rewritten to
                // disk, so the next load treats the file as in step with the server. Collections
                // whose write fails are gathered here but not reported.
                if (pGameData.getBackingStoreType() == BackingStoreType.BST_ATTRIBUTE)
                {
                    pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_SERVER);
                    if (!this.saveToFileSystem(pGameData, credentials.getSubDirectoryPath()))
                    {
                        collectionsWithConnectionIssues.Add(functor.collectionTypes.Get(collectionIndex));
                    }

                    m_runningCollectionTypes.RemoveElement(functor.collectionTypes[collectionIndex]);
                }
            }
        }

        // This matches the AddWriteRequestOutstanding call in syncWithServer and must run once per
        // response, success or failure.
        this.CompleteWriteRequestOutstanding();

        if (connectionSuccessful)
        {
            if (m_runningCollectionTypes.Size() == 0)
                loadSaveEnd();
        }
        else
        {
            loadSaveEnd();
            localUser.getNotificationHandler().HandleProfileSaved(false, m_requestedCollectionTypes);
        }
    }

    private void resolveLocalServerDataConflicts(CVector<int> collectionsWithConflicts)
    {
        // Use server data to compare against local data and decide which to replace
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CNGSUserCredentials credentials = localUser.GetCredentials();
        CAttributeManager pAttributeManager = CAttributeManager.GetInstance();

        this.AddReadRequestOutstanding();

        CVector<int> requestedCollectionTypes = collectionsWithConflicts;
        CNGSServerRequestFunctor requestFunctor = new ProfileManagerFunctor(this, new ProfileManagerFunctor.Handler(handleResponseResolveLocalServerDataConflicts), requestedCollectionTypes);
        pAttributeManager.getDataFromServer(requestedCollectionTypes, requestFunctor, credentials);
    }

    private void handleResponseResolveLocalServerDataConflicts(CObjectMap returnObject, ProfileManagerFunctor functor)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CAttributeManager attributeManager = CAttributeManager.GetInstance();

        bool retval = WasErrorInResponse(returnObject, functor, "CProfileManager.handleResponseResolveLocalServerDataConflicts") == 0;

        if (retval)
        {
            // Store data from server and pass back to main thread so it can do the actual conflict handling
            bool anotherRequestRunning = false;
            // The server buffer is cleared before being filled, so attributes from an earlier
            // response cannot leak into this comparison.
            this.resetDataBuffer(functor.collectionTypes, CProfileManager.ProfileDataSaveStatus.PDSS_SERVER);

            CHash profileData = new CHash();

            profileData.Init(20, 20, true);
            attributeManager.extractAttributeValuesAsHashMap (returnObject, functor, profileData);

            for (int collectionIndex = 0; collectionIndex < functor.collectionTypes.Size(); ++collectionIndex)
            {
                CSaveRestoreInterface pGameData = this.getGameData(functor.collectionTypes.Get(collectionIndex), GameDataSource.GDS_SERVER);

                if (pGameData.getBackingStoreType() == BackingStoreType.BST_ATTRIBUTE)
                {
                    pGameData.setDataSaveStatus(ProfileDataSaveStatus.PDSS_SERVER);
                    pGameData.setData(profileData);
                }

                if (!anotherRequestRunning)
                {
                    m_runningCollectionTypes.RemoveElement(functor.collectionTypes[collectionIndex]);
                }
            }

            this.CNGSHandleProfileDataConflict(functor.collectionTypes);
        }
        else
        {
            // Also due to lack of connection, just going to use the local data. Report back and load now
            CVector<int> unRequestedCollectionTypes = functor.collectionTypes;
            this.useDataFromLocal(unRequestedCollectionTypes);  // This will just copy it from the local buffer to the memory buffer - so just grabbing this for safety
            this.invalidateLocalData(unRequestedCollectionTypes, false);

            m_runningCollectionTypes.RemoveAll( unRequestedCollectionTypes );

            if (m_runningCollectionTypes.Size() == 0)
            {
                // we're done here!
                loadSaveEnd();
                localUser.getNotificationHandler().HandleProfileLoaded(false, m_requestedCollectionTypes);
            }
        }

        this.CompleteReadRequestOutstanding();
    }

    private void CNGSHandleProfileDataConflict(CVector<int> collectionsWithPotentialConflicts)
    {
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
        CVector<int> collectionsWithActualConflicts = new CVector<int>();
        CVector<int> collectionsUseServer = new CVector<int>();
        CVector<int> collectionsUseLocal = new CVector<int>();

        for (int collectionIndex = 0; collectionIndex < collectionsWithPotentialConflicts.Size(); ++collectionIndex)
        {
            CSaveRestoreInterface pGameDataLocal = this.getGameData(collectionsWithPotentialConflicts.Get(collectionIndex), GameDataSource.GDS_LOCAL);
            CSaveRestoreInterface pGameDataServer = this.getGameData(collectionsWithPotentialConflicts.Get(collectionIndex), GameDataSource.GDS_SERVER);

            // Three outcomes. If the server has nothing, local data wins and is saved. If both
            // copies compare equal, the server copy is adopted and marked synced. If they differ,
            // the collection is handed to the notification handler to decide.
            if (pGameDataServer.getDataSaveStatus() == ProfileDataSaveStatus.PDSS_NO_DATA)
            {
                collectionsUseLocal.Add(collectionsWithPotentialConflicts.Get(collectionIndex));
            }
            else if (pGameDataLocal.compareAllData(pGameDataServer))
            {
                collectionsUseServer.Add(collectionsWithPotentialConflicts.Get(collectionIndex));
            }
            else
            {
                collectionsWithActualConflicts.Add(collectionsWithPotentialConflicts.Get(collectionIndex));
            }

            pGameDataLocal.debugPrint();
            pGameDataServer.debugPrint();
        }

        if (collectionsUseServer.Size() > 0)
        {
            this.useDataFromServer(collectionsUseServer);
        }

        if (collectionsUseLocal.Size() > 0)
        {
            this.useDataFromLocal(collectionsUseLocal);
            this.save(collectionsUseLocal);
        }

        // Actual conflicts are reported only once no server request is still running. Otherwise
        // they replace m_requestedCollectionTypes, and the handler that finishes last reports that
        // list.
        if (m_runningCollectionTypes.Size() == 0)
        {
            loadSaveEnd();
            localUser.getNotificationHandler().HandleProfileDataConflict(collectionsWithActualConflicts);
        }
        else
        {
            this.m_requestedCollectionTypes = collectionsWithActualConflicts;
        }
    }

    private bool anonymousLocalDataPromote()
    {
        bool result = false;

        CVector<int> registeredCollections = new CVector<int>();
        this.getAllRegisteredCollections(registeredCollections);

        for (int i = 0; i < registeredCollections.Size(); ++i)
        {
            this.loadFromFileSystem(registeredCollections.Get(i), -1);
        }

        this.useDataFromLocal(registeredCollections);
        // Order matters here. The anonymous data is first copied into memory, then written under
        // the signed-in user's directory marked PDSS_INVALID, so the next load compares it with
        // the server. Only after that is the anonymous directory deleted.
        this.invalidateLocalData(registeredCollections, false);

        // Delete the collection
        this.anonymousLocalDataDelete();

        return result;
    }

    private bool anonymousLocalDataDelete()
    {
        bool result = false;
        CStrWChar subDir = CNGSUserCredentials.getSubDirectoryPath(-1);
        CStrWChar fullDir = CNGSUserCredentials.getFullDirectoryPathForSubdir(subDir);

        if (ICFileMgr.GetInstance().RmDir(fullDir.ToString()))
        {
            result = true;
        }

        return result;
    }

    private bool anonymousLocalDataExists()
    {
        return this.dataExistsForUser(-1);
    }

    /// <summary>
    /// Data exists only if the directory exists and holds at least one registered collection's
    /// file.
    /// </summary>
    private bool dataExistsForUser(int clientId)
    {
        CStrWChar subDir = CNGSUserCredentials.getSubDirectoryPath(clientId);
        CStrWChar fullPath = CNGSUserCredentials.getFullDirectoryPathForSubdir(subDir);
        bool retval = false;

        bool exists = ICFileMgr.GetInstance().ExistsDir(fullPath.ToString());
        if (exists)
        {
            retval = contentExistsWithinDir(fullPath.ToString());
        }

        return exists ? retval : false;
    }

    private bool contentExistsWithinDir(string wcsDirectoryName)
    {
        CStrWChar dir = new CStrWChar(wcsDirectoryName);
        dir += (CStrWChar)ICFileMgr.GetInstance().GetPathSeparator();
        bool retval = false;

        // File names come from the memory slots, so every slot must be registered before this is
        // called.
        for (int i = 0; i < m_gameData.Size(); ++i)
        {
            CStrWChar filename = m_gameData[i].getFilename();
            filename = dir + filename;
            if (ICFileMgr.GetInstance().Exists(filename.ToString()))
            {
                retval = true;
                break;
            }
        }

        return retval;
    }

    private void setDataBufferForCollection(int collectionType, CHash pAttributes)
    {
        CSaveRestoreInterface saveableObj = this.getGameData(collectionType, GameDataSource.GDS_MEMORY);

        saveableObj.setAllData(pAttributes);
    }

    private void copyDataBuffer(CVector<int> collectionTypes, CVector<CSaveRestoreInterface> pDestination, CVector<CSaveRestoreInterface> pSource)
    {
        for (int a = 0; a < collectionTypes.Size(); a++)
        {
            int collectionType = collectionTypes.Get(a);

            // Data is copied into the existing destination objects. The buffers keep their own
            // object references.
            CSaveRestoreInterface pSourceObj = pSource[collectionType - this.getBaseCollection()];
            CSaveRestoreInterface pDestinationObj = pDestination[collectionType - this.getBaseCollection()];

            pDestinationObj.copyAllData(pSourceObj);
        }
    }

    private void compareDataBuffers(CVector<int> collectionTypesToCompare, CVector<CSaveRestoreInterface> pBuffer1, CVector<CSaveRestoreInterface> pBuffer2, CVector<int> collectionsWithDataConflicts)
    {
        collectionsWithDataConflicts.Clear();

        // Slots are walked by position across the whole buffer, so collectionTypesToCompare must
        // list every slot in order. A PDSS_INVALID status on either side always counts as a
        // conflict.
        for (int a = 0; a < pBuffer1.Size(); a++)
        {
            CSaveRestoreInterface saveableObj1 = pBuffer1[a];
            CSaveRestoreInterface saveableObj2 = pBuffer2[a];

            saveableObj1.debugPrint();
            saveableObj2.debugPrint();

            if (saveableObj1.getDataSaveStatus() == ProfileDataSaveStatus.PDSS_INVALID || saveableObj2.getDataSaveStatus() == ProfileDataSaveStatus.PDSS_INVALID)
            {
                collectionsWithDataConflicts.Add(collectionTypesToCompare.Get(a));
            }
            else if (!saveableObj1.compareAllData(saveableObj2))
            {
                collectionsWithDataConflicts.Add(collectionTypesToCompare.Get(a));
            }
        }
    }

    private void resetDataBuffer(CVector<int> collectionTypes, ProfileDataSaveStatus bufferToReset)
    {
        CVector<CSaveRestoreInterface> gameDataBufferToUse = null;

        // The save status only picks a buffer: PDSS_LOCAL is the file buffer, PDSS_SERVER the
        // server buffer, anything else the in-memory data.
        switch (bufferToReset)
        {
            case CProfileManager.ProfileDataSaveStatus.PDSS_LOCAL:
                gameDataBufferToUse = m_gameDataFromLocalTemp;
                break;

            case CProfileManager.ProfileDataSaveStatus.PDSS_SERVER:
                gameDataBufferToUse = m_gameDataFromServerTemp;
                break;

            default:
                gameDataBufferToUse = m_gameData;
                break;
        }

        for (int a = 0; a < collectionTypes.Size(); a++)
        {
            CSaveRestoreInterface pGameData;
            int collectionType = collectionTypes.Get(a);

            pGameData = gameDataBufferToUse[collectionType - this.getBaseCollection()];
            // Slots with no registered object are skipped.
            if (pGameData != null)
            {
                pGameData.resetAllData();
            }
        }
    }

    private bool isLocalDataValid( CVector<int> collectionTypes )
    {
        // An empty list counts as valid.
        bool retval = true;
        for (int i = 0; i < collectionTypes.Size(); ++i)
        {
            CSaveRestoreInterface pGameData = getGameData(collectionTypes.Get(i), GameDataSource.GDS_MEMORY ); 
            if ( pGameData != null && pGameData.getDataSaveStatus() == ProfileDataSaveStatus.PDSS_INVALID )
            {
                retval = false;
                break;
            }
        }
        return retval;
    }

    /// <summary>
    /// ct must lie in the base..max collection range. The slot is ct minus the base collection.
    /// </summary>
    private CSaveRestoreInterface getGameData(int ct, GameDataSource source)
    {
        int index = ct;
        int boundsCheckerOnly = ct;

        int offset = this.getBaseCollection();

        CSaveRestoreInterface retVal = null;

        switch (source)
        {
            case GameDataSource.GDS_LOCAL:
                retVal = this.m_gameDataFromLocalTemp[index - this.getBaseCollection()];
                break;

            case GameDataSource.GDS_SERVER:
                retVal = this.m_gameDataFromServerTemp[index - this.getBaseCollection()];
                break;

            case GameDataSource.GDS_MEMORY:
                retVal = this.m_gameData[index - this.getBaseCollection()];
                break;
        }

        return retVal;
    }

    public CSaveRestoreInterface getManagedObjectFromBuffer(ProfileDataSaveStatus sourceBuffer, int collectionType)
    {
        CSaveRestoreInterface returnObject = null;

        // Any status other than PDSS_LOCAL returns the server buffer.
        if (sourceBuffer == ProfileDataSaveStatus.PDSS_LOCAL)
        {
            returnObject = this.getGameData(collectionType, GameDataSource.GDS_LOCAL);
        }
        else
        {
            returnObject = this.getGameData(collectionType, GameDataSource.GDS_SERVER);
        }

        return returnObject;
    }

    /**
     * State check
     **/
    virtual public bool isAvailable()
    {
        if (!isBusy())
        {
            return true;
        }
        return false;
    }

    public bool ReadRawFileDataToAttributes(byte[] pData, uint size, CSaveRestoreInterface pGameData)
    {
        bool retval = false;
        CAttributeManager mgr = CAttributeManager.GetInstance();
        CArrayInputStream_gServe inputStream = new CArrayInputStream_gServe();

        // One extra char beyond the byte count is reserved, and the array is zero-filled. The
        // decoded text is later trimmed to the length the reader returns, so the trailing zeros
        // never reach the JSON parser.
        uint decryptedLength = size + 1;
        char[] s_decryptedData = new char[decryptedLength];

        System.Array.Clear(s_decryptedData, 0, s_decryptedData.Length);

        if (inputStream.Open(pData, size))
        {
            // read the utf8 data into memory
            int utf32Length = 0;

            // Large files are read with the 32-bit length form that WriteAttributesToRawFileData
            // uses for big payloads. Smaller files are read with the short form.
            if (size > 65537u)
            {
                utf32Length = (int)inputStream.ReadJMUtf32(s_decryptedData, decryptedLength);
            }
            else
            {
                utf32Length = (int)inputStream.ReadJMUtf(s_decryptedData, decryptedLength);
            }

            if (utf32Length > 0)
            {
                System.Array.Resize(ref s_decryptedData, utf32Length); // fix for bounds issues with decoding

                CHash pAttributes = new CHash();

                pAttributes.Init(10, 10, true);

                CStrWChar wStrData = new CStrWChar(s_decryptedData);

                CObjectMapObject attributeObj = (CObjectMapObject)CNGSJSONParser.decodeValue(wStrData);

                mgr.extractAttributeValuesAsHashMap(attributeObj, pAttributes);
                pGameData.setAllData(pAttributes);
                retval = true;

                for (int hashIdx = 0; hashIdx < pAttributes.GetTableSize(); ++hashIdx)
                {
                    for (CHash.Node pNode = pAttributes.GetTableEntry(hashIdx); pNode != null; pNode = pNode.m_next)
                    {
                        CNGSAttribute attrib = (CNGSAttribute)pNode.m_data;
                    }
                }
            }

            inputStream.Close();
        }

        return retval;
    }

    public bool WriteAttributesToRawFileData(CSaveRestoreInterface pGameData, ref byte[] data, out uint size)
    {
        data = null;
        size = 0;

        CVector<CNGSAttribute> vec = new CVector<CNGSAttribute>();
        pGameData.getAllData(vec);

        // Turn attributes into json data
        CAttributeManager m = CAttributeManager.GetInstance();
        CObjectMapObject jsonNode = CAttributeManager.createAttributeMessageObject(ref vec);
        
        CStrWChar jsonString = CNGSJSONParser.encodeValue(jsonNode);

        uint pDataSize = 0;

        // NO ENCRYPT
        pDataSize = CUtf.GetUtfLen(jsonString.ToCharArray(), (uint)jsonString.GetLength());

        // Calculate the size of the data before we need it
        if (pDataSize > 0)
        {
            // Worked size for a JSON string whose UTF length is 100: 100 + 2 + 1 = 103 bytes. For
            // a UTF length of 70000: 70000 + 3 + 2 = 70005 bytes, written in the 32-bit form. A
            // UTF length of 0 leaves pDataSize at 0 and the method returns false.
            pDataSize += 2; // Add enough space to write a u8 size
            pDataSize++; // One more for good measure?!
            if (pDataSize > 65535u)
            {
                pDataSize += 2; // Need 4 bytes to write a u32 size
            }
        }

        if (pDataSize > 0)
        {
            // Write out the JSON data
            byte[] fileData = new byte[(long)pDataSize];

            System.Array.Clear(fileData, 0, fileData.Length);

            CArrayOutputStream_gServe outStream = new CArrayOutputStream_gServe();

            if (outStream.Open(fileData, pDataSize))
            {
                if (pDataSize > 65535u)
                {
                    outStream.WriteJMUtf32(jsonString.ToWCharPtr());
                }
                else
                {
                    outStream.WriteJMUtf((jsonString).ToString());
                }

                outStream.Close();

                data = fileData;
                size = pDataSize;

                return true;
            }
        }
        return false;
    }

    override public void Reset()
    {
        base.Reset();
    }

    private void loadSaveStart()
    {
    }

    private void loadSaveEnd()
    {
    }

#if false
    // Really silly class that gives us delegate functions
    // This is kind of annoying but I didn't want to do a whole project-wide change of
    // CNGSNotificationHandler
    public class ProfileManagerFunctor : CNGSServerRequestFunctor
    {
        public delegate void Handler(CObjectMap returnObject, ProfileManagerFunctor pFunctor);

        private Handler handlerFunction;
        private CProfileManager profileManager;

        /// <summary>
        /// The collection list is kept by reference, not copied. When save() syncs,
        /// m_requestedCollectionTypes, this functor and the caller's vector are all the same
        /// object, so Kill() empties all of them.
        /// </summary>
        public ProfileManagerFunctor(CProfileManager manager, Handler handlerFunction, CVector<int> collectionTypes)
        {
            this.collectionTypes = collectionTypes;
            this.handlerFunction = handlerFunction;
            this.profileManager = manager;
        }

        //Even though this class is derived from CNGSServerRequestFunctor we are just calling the method that 
        //any child of CServerRequestFunctor implements
        override public void HandleResponse(CObjectMap returnObject)
        {
            // This routes the server response to the handler that was bound when the request was
            // made, passing this functor so the handler knows which collections it covers.
            this.handlerFunction(returnObject, this);
        }

        public override void Kill()
        {
            collectionTypes.Clear();
            base.Kill();
        }
    }
#endif
}
