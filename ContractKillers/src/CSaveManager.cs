/*
 * Keeps the game's save data as seven XDictionary roots, one per RootType bit, each written to its
 * own isolated-storage file under a trueroot element. Init loads them and leaves saving paused for
 * GServe. Save writes one root unless a pause, the app's disable flag or a running login flow
 * blocks it, and it can then sync to the server. The sync copies player stats into the profile
 * data, saves the profile collections and, for an authenticated social user, uploads all roots
 * merged into one chunk, which SetData splits back into roots. SaveOnNextUpdate queues root bits
 * that Update flushes.
 */
using com.zenmetor.shared;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework;
using System.IO.IsolatedStorage;

public class CSaveManager
{
    // ===============================================
    // Defines
    // ===============================================
    internal const string SAVE_FILE_NAME = "savebh.dat";
    internal const string TMP_FILE_NAME = "savebh_tmp.dat";

    /// <summary>
    /// Position i here and in ROOT_ROOTNAMES belongs to the RootType with bit 1 &lt;&lt; i, so both
    /// arrays must follow the enum's bit order.
    /// </summary>
    protected readonly string[] ROOT_FILENAMES =
        { 
            "file_gps", 
            "file_social_mission", 
            "file_player", 
            "file_districts", 
            "file_virtual_friends", 
            "file_challenges",
            "file_weapons"
        };

    protected readonly string[] ROOT_ROOTNAMES =
        {
            "root_gps", 
            "root_social_mission", 
            "root_player", 
            "root_districts", 
            "root_virtual_friends", 
            "root_challenges",
            "root_weapons" 
        };

    /// <summary>
    /// Each value is a single bit so roots combine with |; All sets every low bit and therefore
    /// matches every root in bit tests.
    /// </summary>
    public enum RootType
    {
        None = 0,

        GPS = 1,
        SocialMission = 2,
        Player = 4,
        Districts = 8,
        VirtualFriends = 16,
        Challenges = 32,
        Weapons = 64,
        All = 0xFFFF
    };

    /// <summary>
    /// Must equal the length of both name arrays and the number of single-bit RootType values.
    /// </summary>
    const int NUM_ROOT_TYPES = 7;

    /// <summary>
    /// Element name used both when merging the roots for upload and when parsing a downloaded
    /// chunk.
    /// </summary>
    private string SERVER_ROOT_NAME = "massive_chunkalot";



    // ===============================================
    // Members
    // ===============================================
	
    private RootType m_needToSave;
    /// <summary>
    /// Whether the next Update flush also syncs to the server; each SaveOnNextUpdate call
    /// overwrites it instead of combining with it.
    /// </summary>
    private bool m_needToSaveToServer;

    private bool m_paused; // is save manager paused
    private bool m_pausedByGServe; // GServe can pause this manager

    private XDictionary[] m_root = new XDictionary[NUM_ROOT_TYPES];

    private XString m_saveFilePath = new XString();

    /// <summary>
    /// Cached result of SaveExists: -1 unknown, 0 no, 1 yes; a successful Save sets it to 1.
    /// </summary>
    private int m_save_exists;

    public CSaveManager()
    {
        this.m_paused = false;
        this.m_pausedByGServe = false;

        this.m_needToSave = RootType.None;
        this.m_needToSaveToServer = false;

        m_save_exists = -1;
    }

    public static void LOG(string str)
    {
    }

    private void ShowSaveErrorMessage(ESaveResult errorCode)
    {
    }

    private void Log(ref string @string)
    {
        ICStdUtil.StrLen(@string);
    }

    /// <summary>
    /// Replaces every in-memory root with the roots from a downloaded chunk. If the data can't be
    /// parsed, the roots stay untouched and the method returns SAVE_PARSING_ERROR.
    /// </summary>
    public ESaveResult SetData( byte[] data, int size)
    {
        // The range copies the first size bytes into a new array, so any bytes past size are
        // ignored.
        XDictionary massiveChunk = DataLoader.Instance.LoadDict(data[..size], SERVER_ROOT_NAME);

        ESaveResult status = massiveChunk == null ? ESaveResult.SAVE_PARSING_ERROR : ESaveResult.SAVE_OK;

        if (ESaveResult.SAVE_OK == status)
        {
            SetSaveFilesFromMassiveChunk(massiveChunk);
        }

        return status;
    }

    //
    //  Utility methods
    //

    int RootTypeToIndex( RootType type)
    {
        int index = -1;

        // Finds the lowest set bit among the seven root bits: Districts (8) maps to 3, a combined
        // GPS|Player maps to 0, and None maps to -1.
        for ( int i = 0; i < NUM_ROOT_TYPES; i++)
        {
            if ( (((int)type) & (1 << i)) != 0)
            {
                index = i;
                break;
            }
        }

        return index;
    }

    RootType IndexToRootType( int index)
    {
        // Inverse of RootTypeToIndex for a single bit; for example, index 2 gives Player (4).
        return (RootType)(1 << index);
    }

    public XDictionary GetRootElement( RootType rootType, bool forSave)
    {
        int rootTypeIndex = RootTypeToIndex(rootType);

        // For saving, the root is replaced by an empty dictionary that the caller fills, so
        // nothing from the old root survives; otherwise the loaded root is returned for reading.
        if ( forSave)
        {
            m_root[rootTypeIndex] = new XDictionary();
        }

        return m_root[rootTypeIndex];
    }

    public ESaveResult Init()
    {
        this.m_needToSave = RootType.None;
        this.m_needToSaveToServer = false;

        // Saving stays blocked from here until PauseByGServe(false) is called.
        PauseByGServe(true);

        // load root nodes
        {
            XString p_id = (XString)"default";

            XString subDir = p_id;

            CNGS gserve = CNGS.GetInstance();

            // The subdirectory comes from the user's credentials when the client ID is valid;
            // otherwise it stays default.
            if ( gserve.GetLocalUser().GetClientID() != -1 /*invalid id*/)
            {
                subDir = (XString)gserve.GetLocalUser().GetCredentials().getSubDirectoryPath().ToString();
            }

            CStrWChar fullPath = ICFileMgr.GetInstance().GetApplicationDataPath();
            if (fullPath.GetLength() > 0)
            {
                fullPath += ICFileMgr.GetInstance().GetPathSeparator() + new CStrWChar((string)subDir);
            }

            if (ICFileMgr.GetInstance().Exists(fullPath.ToString()))
            {
                fullPath += ICFileMgr.GetInstance().GetPathSeparator() + new CStrWChar((string)SAVE_FILE_NAME);
            }
            else
            {
                fullPath = ICFileMgr.GetInstance().GetApplicationDataPath();
                if (fullPath.GetLength() > 0)
                {
                    fullPath += ICFileMgr.GetInstance().GetPathSeparator() + new CStrWChar((string)subDir);
                }

                if (ICFileMgr.GetInstance().Exists(fullPath.ToString()))
                {
                    fullPath += ICFileMgr.GetInstance().GetPathSeparator() + new CStrWChar((string)SAVE_FILE_NAME);
                }
            }

            // The computed path is stored, but the roots below are read from isolated storage by
            // file name alone.
            this.m_saveFilePath = (XString)fullPath.ToString();
        }

        for( int i=0; i<NUM_ROOT_TYPES; ++i)
        {
            // store dictionaries
            string rootFilename = ROOT_FILENAMES[i];

            // A missing root file leaves an empty dictionary, so a fresh install starts with seven
            // empty roots.
            if ( System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication().FileExists(rootFilename ))
            {
                XDictionary dict = DataLoader.Instance.LoadDictFromTextFile( rootFilename, "trueroot");
                XDictionary value = (XDictionary)dict["trueroot"];

                m_root[i] = value;
            }
            else
            {
                m_root[i] = new XDictionary();
            }
        }

        return ESaveResult.SAVE_OK;
    }

    public ESaveResult ReInit()
    {
        // Dropping the array discards every in-memory root; Init then reloads each one from
        // storage and pauses saving for GServe again.
        this.m_root = new XDictionary[NUM_ROOT_TYPES];

        Init();

        return ESaveResult.SAVE_OK;
    }

    public ESaveResult SaveAll(bool includeProfileMgs = true)
    {
        // Holds the result of the last root whose save did not return SAVE_OK, or SAVE_OK if every
        // root succeeded.
        ESaveResult bestResult = ESaveResult.SAVE_OK;

        for (int i = 0; i < NUM_ROOT_TYPES; ++i)
        {
            // Each root is saved without its own server sync, so the sync below happens at most
            // once.
            ESaveResult result = Save(IndexToRootType(i), false);

            if (result != ESaveResult.SAVE_OK)
            {
                bestResult = result;
            }
        }

        // The server sync runs even when every root save came back paused.
        if (includeProfileMgs)
        {
            SaveToServer();
        }

        return bestResult;
    }

    public ESaveResult Save(RootType rootType, bool includeProfileMgr = true)
    {
        // All goes through SaveAll with its default, which includes the server sync whatever
        // includeProfileMgr says.
        if (rootType == RootType.All)
        {
            return SaveAll();
        }

        // Any of these four blocks (manager pause, GServe pause, the app's disable flag or a
        // running login flow) returns SAVE_PAUSED and writes nothing.
        if (m_paused)
        {
            LOG("PAUSED m_paused");
            return ESaveResult.SAVE_PAUSED;
        }

        if (m_pausedByGServe)
        {
            LOG("PAUSED m_paused");
            return ESaveResult.SAVE_PAUSED;
        }

        if (App.Instance().m_disableSave != 0)
        {
            LOG("PAUSED App::Instance()->m_disableSave");
            return ESaveResult.SAVE_PAUSED;
        }

        // no saving while flow is in progress
        if (CNGSLoginFlow.GetInstance().IsRunning())
        {
            LOG("PAUSED CNGSLoginFlow.GetInstance().IsRunning()");
            return ESaveResult.SAVE_PAUSED;
        }

        // Only the lowest bit of a combined rootType is saved; Update splits combined requests
        // into single bits before calling this.
        int rootTypeIndex = RootTypeToIndex(rootType);

        LOG("SAVED");

        string filename = ROOT_FILENAMES[rootTypeIndex];

        XDictionary saveDict = new XDictionary();
        // The root is wrapped under trueroot, matching what Init unwraps when it loads.
        saveDict["trueroot"] = m_root[rootTypeIndex];

        bool saved = XmlParser.SaveDictToTextFile(filename, saveDict, "trueroot");

        if (!saved)
        {
            return ESaveResult.SAVE_WRITTING_ERROR;
        }

        m_save_exists = 1;

        if (includeProfileMgr)
        {
            SaveToServer();
        }

        return ESaveResult.SAVE_OK;
    }

    private void SaveToServer()
    {
        // Runs only while syncServerFlag is false and sets it to true below, so repeated calls do
        // nothing while it stays true.
        if (CGameApp.syncServerFlag == false)
        {
            GlobalFunctions.ASSERT((App.Instance() != null), " App invalid pointer");
            GlobalFunctions.ASSERT((App.Instance() != null && App.Instance().m_pPlayerProgress != null), "Player progress invalid pointer");
            GlobalFunctions.ASSERT((App.Instance() != null && App.Instance().m_pPublicData != null), "Public Data invalid pointer");
            if (App.Instance() != null && App.Instance().m_pPlayerProgress != null && App.Instance().m_pPublicData != null)
            {
                CPrivateData1 pPrivateData = App.Instance().m_pPlayerProgress;
                CPublicData1 pPublicData = App.Instance().m_pPublicData;

                XDictionary rootPlayer = m_root[RootTypeToIndex(RootType.Player)];
                XDictionary player = rootPlayer.Dict("player");

                // Values come from the player root's attributes: hunt_credits as hard currency,
                // points as soft currency and xp as experience.
                int hard = CXmlHelper.GetAttributeValue(player, "hunt_credits").ToInt();
                int exp = CXmlHelper.GetAttributeValue(player, "xp").ToInt();
                int soft = CXmlHelper.GetAttributeValue(player, "points").ToInt();
                pPrivateData.setExperience((ulong)exp);
                pPrivateData.setSoftCurrency((ulong)soft);
                pPrivateData.setHardCurrency((ulong)hard);
                pPrivateData.m_isPopulated = true;

                // Each setting is stored as one byte, 1 for enabled and 0 for disabled.
                pPrivateData.setSoundSetting((byte)(App.Settings().IsSoundEnabled() ? 1 : 0));
                pPrivateData.setMusicSetting((byte)(App.Settings().IsMusicEnabled() ? 1 : 0));
                pPrivateData.setFireBtnSetting((byte)(App.Settings().IsFireButtonEnabled() ? 1 : 0));

                pPrivateData.setNotificationSetting((byte)(App.Settings().IsLocalPushEnabled() ? 1 : 0));

                pPublicData.m_level = (short)CXmlHelper.GetAttributeValue(player, "level").ToInt();

                XDictionary game_stats = player.Dict("game_stats");
                if (game_stats != null)
                {
                    pPublicData.m_contract = CXmlHelper.GetAttributeValue(game_stats, "m_successBounties").ToInt();
                }

                CVector<int> all = new CVector<int>();
                App.ProfileManager().getAllRegisteredCollections(all);

                // Every registered profile collection is saved, and the current network
                // availability is passed along with them.
                App.ProfileManager().save(all, App.Instance().m_NetworkCheck.IsAvailable());

                CGameApp.syncServerFlag = true;

                // The full chunk is uploaded only for a Facebook or Zenmetor Mobile login. It is
                // uploaded only when the content manager is idle; otherwise this sync simply skips
                // the upload.
                if (CNGS.GetInstance().GetLocalUser().isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_FACEBOOK)
                    || CNGS.GetInstance().GetLocalUser().isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_ZENMETOR))
                {
                    CNGSContentManager cntManager = CNGSContentManager.GetInstance();
                    if (cntManager.getContentManagerStatus() == ContentManagerStatus.CMS_IDLE)
                    {
                        XDictionary massiveChunk = GetMassiveChunkOfAllSaveFiles();

                        // The merged roots are serialised under SERVER_ROOT_NAME, the same element
                        // SetData expects when it reads a downloaded chunk.
                        byte[] data;
                        XmlParser.SaveDictToBytes(massiveChunk, SERVER_ROOT_NAME, out data);

                        int size = data.Length;
                        cntManager.UploadContent(SAVE_FILE_NAME, data, size);
                    }
                }

            }
        }
    }

    /// <summary>
    /// Merges all roots into one dictionary keyed by ROOT_ROOTNAMES, the shape
    /// SetSaveFilesFromMassiveChunk reads back.
    /// </summary>
    XDictionary GetMassiveChunkOfAllSaveFiles()
    {
        XDictionary massive = new XDictionary();

        for (int i = 0; i < NUM_ROOT_TYPES; ++i)
        {
            massive[ROOT_ROOTNAMES[i]] = m_root[i];
        }

        return massive;
    }

    void SetSaveFilesFromMassiveChunk(XDictionary massive)
    {
        for (int i = 0; i < NUM_ROOT_TYPES; ++i)
        {
            // A root missing from the chunk becomes an empty dictionary instead of null.
            m_root[i] = massive.Dict(ROOT_ROOTNAMES[i]) ?? new XDictionary();
        }
    }

    public void Reset()
    {
        // reset all root types

        for (int i = 0; i < NUM_ROOT_TYPES; ++i)
        {
            // Both the files and the in-memory roots are cleared, so a later Save writes empty
            // roots.
            ICFileMgr.GetInstance().Delete(ROOT_FILENAMES[i]);

            m_root[i] = new XDictionary();
        }
    }

    public bool IsSavePaused()
    {
        // The app's disable flag and a running login flow also block Save but are not reflected
        // here.
        return this.m_paused || this.m_pausedByGServe;
    }

    // pause save manager
    public void PauseSaving()
    {
        // Saving comes before setting the flag because, once paused, SaveAll's root saves would
        // return SAVE_PAUSED.
        this.SaveAll();
        this.m_paused = true;
    }

    // resume save manager
    public void ResumeSaving()
    {
        // Unpausing first lets the following SaveAll actually write.
        this.m_paused = false;
        this.SaveAll();
    }

    public void PauseByGServe(bool paused)
    {
        this.m_pausedByGServe = paused;
    }

    public void SaveOnNextUpdate( RootType rootType, bool includeServer = false)
    {
        // Requests add up as bits until the next Update, so Player then GPS gives 5. The server
        // flag is replaced, so Player with true followed by GPS with false ends with no sync.
        this.m_needToSave |= rootType;

        this.m_needToSaveToServer = includeServer;
    }

    public bool IsSaveValid(string savePath)
    {
        return true;
    }

    // does user have save file on device ?
    public bool SaveExists()
    {
        if (m_save_exists < 0)
        {
            XString p_id = (XString)"default";

            CNGS gserve = CNGS.GetInstance();
            // The cache is filled from whether the credentials' subdirectory exists under the app
            // data path, not from whether the save file exists.
            p_id = (XString)gserve.GetLocalUser().GetCredentials().getSubDirectoryPath().ToString();

            CStrWChar path = ICFileMgr.GetInstance().GetApplicationDataPath();
            if (path.GetLength() > 0)
            {
                path += ICFileMgr.GetInstance().GetPathSeparator() + new CStrWChar((string)p_id);
            }

            bool exists = ICFileMgr.GetInstance().Exists(path.ToString());

            if (exists)
            {
                m_save_exists = 1;
            }
            else
            {
                m_save_exists = 0;
            }
        }

        if (m_save_exists == 1)
        {
            return true;
        }

        return false;
    }

    public void Update()
    {
        if (m_needToSave != RootType.None)
        {
            // Only an exact All triggers SaveAll; bits OR'd together from separate calls, even all
            // seven (127), go through the loop instead.
            if (m_needToSave == RootType.All)
            {
                SaveAll(m_needToSaveToServer);
            }
            else
            {
                for (int i = 0; i < NUM_ROOT_TYPES; ++i)
                {
                    RootType type = IndexToRootType(i);
                    if ((m_needToSave & type) != 0)
                    {
                        // Queued roots are saved in bit order, and with the server flag set each
                        // of these calls also calls SaveToServer.
                        Save(type, m_needToSaveToServer);
                    }
                }
            }

            // The queue is cleared whatever the results were, so a save that came back SAVE_PAUSED
            // is not retried here.
            m_needToSave = RootType.None;
            m_needToSaveToServer = false;
        }
    }

    public void CheckOfflineSaving()
    {
        CNGS gserve = CNGS.GetInstance();

        // Compares the current credentials' subdirectory with that of freshly created credentials;
        // a difference starts the file copy below.
        string oldSaveDir = gserve.GetLocalUser().GetCredentials().getSubDirectoryPath().ToString();

        CNGSUserCredentials cred = new CNGSUserCredentials();

        string newSaveDir = cred.getSubDirectoryPath().ToString();

        if (oldSaveDir != newSaveDir)
        {
            // move the save to new dir
            string mainDir = ICFileMgr.GetInstance().GetApplicationDataPath();
            if (mainDir.Length > 0)
            {
                mainDir += ICFileMgr.GetInstance().GetPathSeparator();
            }

            // The source is the save file under the fresh credentials' subdirectory, and the
            // target is under the current user's subdirectory, whose folder is created if missing.
            string oldPath = mainDir + newSaveDir + ICFileMgr.GetInstance().GetPathSeparator() + SAVE_FILE_NAME;

            string newPath = mainDir + oldSaveDir + ICFileMgr.GetInstance().GetPathSeparator() + SAVE_FILE_NAME;

            mainDir = mainDir + oldSaveDir;

            if (ICFileMgr.GetInstance().Exists(oldPath))
            {
                if (!ICFileMgr.GetInstance().Exists(mainDir))
                {
                    if (!ICFileMgr.GetInstance().MkDir(mainDir))
                    {
                        GlobalFunctions.ASSERT(false, "Error creating save folder");
                    }
                }

                ICFile oldSave = ICFileMgr.GetInstance().Open(oldPath, ICFile.modeRead);
                ICFile newSave = ICFileMgr.GetInstance().Open(newPath, ICFile.modeWrite);

                // Seeking to the end gives the file size; the whole file is then read into one
                // buffer and written out in a single call.
                oldSave.Seek(0, ICFile.seekEnd);
                uint size = oldSave.Tell();
                oldSave.Seek(0, ICFile.seekBegin);

                byte[] data = new byte[size];
                oldSave.Read(data, size);

                newSave.Write(data, size);
                data = null;

                ICFileMgr.GetInstance().Close(oldSave);
                ICFileMgr.GetInstance().Close(newSave);
            }
        }
    }
}
