/*
 * Moves per-user content files between the game and the server and hands the results back through
 * small callback objects. A download runs on an HTTP transport that the content manager creates in
 * GetContent. HandleUpdate must be called repeatedly with the elapsed time to drive it, and when
 * the transport reports done the result goes to the download handler, which routes it by target id
 * and caller flags. Uploads and deletes go out as server requests whose functors call back into
 * the manager's upload and delete handlers, which then lower the write or read counter raised when
 * the request was sent. The reported status comes from the transport and those counters, with the
 * lock flag overriding them. Each functor class holds a handler delegate and an optional cookie,
 * and passes itself to the handler so the handler can read that cookie back.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using com.zenmetor.shared;

/// <summary>
/// Holds a local user and an optional handler. notify calls the handler with this functor and does
/// nothing when no handler was given.
/// </summary>
public class CNGSLocalUserNotifyFunctor : CNGSNotifyFunctor
{
    public delegate void ResponseHandler(CNGSLocalUserNotifyFunctor localUserNotifyFunctor);

    private CNGSLocalUser m_pUser;
    private ResponseHandler m_pResponseHandler;

    /// <summary>
    /// The cookie goes to the base class, while the user and the handler are kept here.
    /// </summary>
    public CNGSLocalUserNotifyFunctor(CNGSLocalUser pUser, ResponseHandler pResponseHandler = null, Object pCookie = null) :
        base(pCookie)
    {
        m_pUser = pUser;
        m_pResponseHandler = pResponseHandler;
    }

    public override void Dispose()
    {
    }

    public override void notify()
    {
        if (m_pResponseHandler != null)
        {
            m_pResponseHandler(this);
        }
    }
}

/// <summary>
/// Server request callback for local-user requests, carrying a message type (-1 when none is given)
/// and a cookie that the handler reads back through GetMsgType and GetCookie.
/// </summary>
public class CNGSLocalUserFunctor : CNGSServerRequestFunctor
{
    public delegate void ResponseHandler(CObjectMap objectMap,
                                         CNGSLocalUserFunctor
                                             localUserFunctor);

    private CNGSLocalUser m_pUser;
    private int m_msgType;
    private ResponseHandler m_pResponseHandler;
    private Object m_pCookie;

    public CNGSLocalUserFunctor(CNGSLocalUser pUser, ResponseHandler pResponseHandler = null, int msgType = -1,
                                Object pCookie = null)
    {
        m_pUser = pUser;
        m_pResponseHandler = pResponseHandler;
        m_msgType = msgType;
        m_pCookie = pCookie;
    }

    public override void Dispose()
    {
    }

    public override void requestCompleteCallback(CObjectMap pResponse)
    {
        // The response is dropped unless both a handler and a user were supplied at construction.
        if (m_pResponseHandler != null && m_pUser != null)
        {
            m_pResponseHandler(pResponse, this);
        }
    }

    public Object GetCookie()
    {
        return m_pCookie;
    }

    public int GetMsgType()
    {
        return m_msgType;
    }
}

/// <summary>
/// Base for dialog-close callbacks: the dialog reports the index of the pressed button, each
/// subclass decides where it goes, and the cookie is kept for the receiver to read back.
/// </summary>
public abstract class CDialogFunctor
{
    protected Object m_pCookie;

    public abstract void dialogCompleteCallback(int buttonIndex);

    public CDialogFunctor(Object pCookie = null)
    {
        m_pCookie = pCookie;
    }

    public virtual Object GetCookie()
    {
        return m_pCookie;
    }
}

public class CUserDialogCallbackFunctor : CDialogFunctor
{
    public delegate void DialogCompletedHandler(int buttonIndex,
                                                CUserDialogCallbackFunctor
                                                    pCallbackFunctor);

    private CNGSLocalUser m_pUser;
    private DialogCompletedHandler m_pDialogCompletedHandler;

    public CUserDialogCallbackFunctor(CNGSLocalUser pUser,
                                      DialogCompletedHandler pDialogCompletedHandler = null, Object pCookie = null)
        : base(pCookie)
    {
        m_pUser = pUser;
        m_pDialogCompletedHandler = pDialogCompletedHandler;
    }

    public virtual void Dispose()
    {
    }

    /// <summary>
    /// With a handler set, the button index and this functor go to that handler. Otherwise they go
    /// to the user's HandleMessageDialogClosed, so a functor built without a handler needs a
    /// non-null user.
    /// </summary>
    public override void dialogCompleteCallback(int buttonIndex)
    {
        if (m_pDialogCompletedHandler != null)
        {
            m_pDialogCompletedHandler(buttonIndex, this);
        }
        else
        {
            m_pUser.HandleMessageDialogClosed(buttonIndex, this);
        }
    }
}

/// <summary>
/// Callback for content requests: when a request completes, the response and this functor go to the
/// handler, which can then read the cookie. With no handler the response is ignored.
/// </summary>
public class CNGSContentRequestFunctor : CNGSServerRequestFunctor
{
    public delegate void ResponseHandler(CObjectMap objectMap,
                                         CNGSContentRequestFunctor
                                             contentRequestFunctor);

    private CNGSContentManager m_pContentManager;
    private ResponseHandler m_pResponseHandler;
    private Object m_pCookie;

    public CNGSContentRequestFunctor(CNGSContentManager pContentManager, ResponseHandler pResponseHandler = null,
                                     Object pCookie = null)
    {
        m_pContentManager = pContentManager;
        m_pResponseHandler = pResponseHandler;
        m_pCookie = pCookie;
    }

    public override void Dispose()
    {
    }

    public override void requestCompleteCallback(CObjectMap pResponse)
    {
        if (m_pResponseHandler != null)
        {
            m_pResponseHandler(pResponse, this);
        }
    }

    public Object GetCookie()
    {
        return m_pCookie;
    }
}

/// <summary>
/// Keeps the state of the current download in its fields, together with the caller flags and the
/// target id that the download handler reads to decide who receives the result.
/// </summary>
public class CNGSContentManager : CNGSServerObject
{
    #region Public member variables:

    /// <summary>
    /// Public response fields; GetContent zeroes the length at the start of each download, and
    /// Clear resets both fields.
    /// </summary>
    public byte[] m_pResponseData;
    public int m_responseLength;

    #endregion

    #region Private member variables:

    private const uint ClassId_CNGSContentManager = 740423009;

    private const string CONTENT_TYPE_JSON = "application/json";
    private const string cszPut = "PUT";

    /// <summary>
    /// Unprefixed filename from the last upload call or the last accepted download, returned by
    /// GetCurrentFileName.
    /// </summary>
    private CStrWChar m_filename;

    /// <summary>
    /// Set while a download is in flight; getContentManagerStatus reports downloading whenever this
    /// field is non-null.
    /// </summary>
    private CHttpTransport m_pContentHTTPtransport;
    private byte[] m_pContentHTTPrequest;

    protected CNGSContentRequestFunctor m_pCallbackFunctor;

    /// <summary>
    /// Target client id of the last accepted download, compared with the local user's id to route
    /// the result; Clear does not reset it.
    /// </summary>
    private int m_currentZenmetorId;
    private static CNGSContentManager mInstance;
    /// <summary>
    /// Caller flags set by the private wrappers before they delegate; the download and upload
    /// handlers and Clear reset them.
    /// </summary>
    private bool m_isProfileManagerCalling;
    private bool m_isRemoteUserCalling;

    /// <summary>
    /// When set, getContentManagerStatus reports CMS_LOCK whatever else is happening; Lock and
    /// Unlock set and clear it, and Clear resets it.
    /// </summary>
    private bool m_isLocked;

    #endregion

    #region Public member functions:

    // The following are public member functions.
    // --------------------------------------------------------------------------------

    // ****************************************************************************
    // CONSTRUCTION/DESTRUCTION
    // ****************************************************************************

    public static CNGSContentManager GetInstance()
    {
        // Creates the instance on the first call and returns that same instance afterwards; the
        // public constructor can still create separate instances.
        if (mInstance == null)
        {
            mInstance = new CNGSContentManager();
        }
        return mInstance;
    }

    public CNGSContentManager()
    {
        Clear();
    }

    public override void Dispose()
    {
    }

    /// <summary>
    /// Checks in priority order: an active download transport, then isBusyWriting (reported as
    /// uploading), then isBusyReading (reported as deleting; DeleteContent raises the read
    /// counter). The lock flag overrides the result, so a delete pending while locked reports
    /// CMS_LOCK.
    /// </summary>
    public ContentManagerStatus getContentManagerStatus()
    {
        var contentManagerStatus = ContentManagerStatus.CMS_IDLE;

        if (m_pContentHTTPtransport != null)
        {
            contentManagerStatus = ContentManagerStatus.CMS_DOWNLOADING;
        }
        else if (isBusyWriting())
        {
            contentManagerStatus = ContentManagerStatus.CMS_UPLOADING;
        }
        else if (isBusyReading())
        {
            contentManagerStatus = ContentManagerStatus.CMS_DELETING;
        }

        if (m_isLocked)
        {
            contentManagerStatus = ContentManagerStatus.CMS_LOCK;
        }

        return contentManagerStatus;
    }

    public void HandleUpdate(int timeElapsedMS)
    {
        // Drives the download transport by the elapsed milliseconds; once it reports
        // IO_STATUS_DONE, the response is copied out and the transport is torn down before the
        // result is reported.
        if (m_pContentHTTPtransport != null)
        {
            m_pContentHTTPtransport.HandleUpdate(timeElapsedMS);

            int dummy7;

            var st7 = m_pContentHTTPtransport.GetStatus(out dummy7);
            if (st7 == EIoStatus.IO_STATUS_DONE)
            {
                var length = (int) m_pContentHTTPtransport.GetResponseLen();
                byte[] byteResponseBuffer = null;
                var error = m_pContentHTTPtransport.GetError();

                // A response counts as a success only with a positive length and error 0, so an
                // empty body with no error still reports failure with a null buffer.
                if (length > 0 && error == 0)
                {
                    // Leaves one spare byte past the data; new arrays are zero-filled, so the
                    // copied bytes are followed by a zero byte.
                    byteResponseBuffer = new byte[length + 1];
                    Array.Copy(m_pContentHTTPtransport.GetResponsePtr(), byteResponseBuffer, length);

                    
                    if (m_pCallbackFunctor != null)
                    {
                        m_pCallbackFunctor = null;
                    }
                }

                // Transport and request are released before the handler runs, so the status no
                // longer reports downloading and the handler may start another download.
                m_pContentHTTPtransport.ClearResponse();
                m_pContentHTTPtransport.Cancel();
                m_pContentHTTPrequest = null;
                m_pContentHTTPtransport = null;
                // Example: 120 bytes with error 0 report success with a 121-byte buffer and size
                // 120, while error 5 reports failure with a null buffer and the length the
                // transport gave.
                CNGSHandleContentDownloadResponse(length > 0 && error == 0, byteResponseBuffer, length);
            }
        }
    }

    /// <summary>
    /// Sends the single message as JSON with PUT to the content get path. Returns false before
    /// touching any state when busy or when a callback is still stored, and otherwise returns true
    /// only if the transport accepts the send.
    /// </summary>
    private bool GetContent(CObjectMap pMessage, CNGSContentRequestFunctor pCallbackFunctor)
    {
        var bResult = false;

        if (isBusy() || m_pCallbackFunctor != null)
        {
            return bResult;
        }
        m_responseLength = 0;

        string cszURL = CNGS.GetInstance().GetServerURL();
        cszURL += "resources/content/get";

        CNetMessageServer obServerMessage
            =
            new
                CNetMessageServer(cszURL);

        obServerMessage.setEncoding(CNetMessageServer.EncodingType.ENCODING_JSON);
        obServerMessage.setTransport(CNetMessageServer.TransportType.TRANSPORT_TCP);
        obServerMessage.setMethod(CNetMessageServer.MethodType.METHOD_PUT);

        // The encoder takes a list of messages, so the one message is wrapped in a vector.
        var vObjectNotice = new CVector<CObjectMap>();
        vObjectNotice.AddElement(pMessage);

        CStrWChar strJson = CNGSJSONParser.encodeMessages(vObjectNotice);

        SwpDeviceInfo tDeviceInfo = new SwpDeviceInfo();

        tDeviceInfo.timeoutMS = 60000; // value is 60 seconds.
        tDeviceInfo.connectTimeoutMS = 60000; // this is the timeout to actually establish the connection

        var uRequestLen = (uint) (((CStrChar) strJson).GetLength());

        // Both byte buffers are sized from the character count of the JSON plus one byte.
        m_pContentHTTPrequest = new byte[uRequestLen + 1];
        m_pContentHTTPtransport = new CHttpTransport();

        CUtf.WcsToUtf8(strJson.ToWCharPtr(), (uint)((CStrChar)strJson).GetLength(), ref m_pContentHTTPrequest, uRequestLen + 1);

        var bToNetLen = (uint) ((CStrChar) strJson).GetLength();
        var bToNetLenRealloc = bToNetLen + 1;

        var cszToNet = new byte[bToNetLenRealloc];

        // The JSON is encoded to UTF-8 a second time into a separate buffer, and those bytes are
        // then written through a stream over the request buffer; the stream's fail flag decides
        // whether the send happens.
        CUtf.WcsToUtf8(strJson.ToWCharPtr(), bToNetLen, ref cszToNet, bToNetLenRealloc);

        var errorHandlingStream = new CArrayOutputStream();
        // The stream's capacity is the JSON length, the same number of bytes written next.
        errorHandlingStream.Open(m_pContentHTTPrequest, (uint) bToNetLen);

        errorHandlingStream.m_BigEndian = true;
        errorHandlingStream.Write(cszToNet, bToNetLen);

        if (!errorHandlingStream.GetFail())
        {
            int statusCode = m_pContentHTTPtransport.Send(tDeviceInfo, // pDeviceInfo,
                                                          obServerMessage.getServerURL().ToString(), // pUrl,
                                                          m_pContentHTTPrequest, // pData,
                                                          bToNetLen, // dataLen,
                                                          false, // notify,
                                                          null, // datafile,
                                                          CONTENT_TYPE_JSON, // contentType,
                                                          cszPut // type
                );

            // A zero status from Send means the request went out; only then is the callback stored
            // and true returned.
            if (statusCode
                == 0)
            {
                m_pCallbackFunctor = pCallbackFunctor;

                bResult = true;
            }
        }

        errorHandlingStream.Close();

        // After a stream failure or a non-zero status, the transport and request are dropped so
        // the status stops reporting downloading.
        if (!bResult)
        {
            m_pContentHTTPrequest = null;
            m_pContentHTTPtransport = null;
        }

        return bResult;
    }

    /// <summary>
    /// Builds the content part of an upload: the game id from a fresh header, the filename with the
    /// local user's prefix, and the first dataLength bytes encoded as Base64 text.
    /// </summary>
    private CObjectMapObject createContentUploadMessageObject(string filename, byte[] pData, int dataLength,
                                                                CNGSContentRequestFunctor pFunctor)
    {
        var localUser = CNGS.GetInstance().GetLocalUser();

        var fileName = generateFilename(localUser.GetClientID(), filename);
        var hdr = new CNGSHeader();
        char[] encodedData = CNGSUtil.Base64Encode(pData, (uint) dataLength);
        var obContentJSON = new CObjectMapObject();

        obContentJSON.addEntry("gameid", new CObjectMapInt(hdr.gameId));
        obContentJSON.addEntry("filename", new CObjectMapString(fileName));
        obContentJSON.addEntry("data", new CObjectMapString(new CStrWChar(encodedData)));
        return obContentJSON;
    }

    public uint UploadContent(string filename, byte[] pData, int dataLength)
    {
        // Returns 0 when busy. Otherwise the return value is the server request's message id, and
        // the functor routes the reply to CNGSHandleContentUploadResponse.
        if (isBusy())
        {
            return 0;
        }

        m_filename = filename; // for CallBack

        var objectMap = new CObjectMapObject();

        // The header is put in before the user token and content entries.
        InsertHeaderIntoMessageObject(objectMap, "upload content", false);

        var localUser = CNGS.GetInstance().GetLocalUser();
        var objectUserToken = localUser.GetCredentials().GetUserObject();
        var pFunctor =
            new CNGSContentRequestFunctor(this,
                                          CNGSHandleContentUploadResponse);

        objectMap.addEntry("user", objectUserToken);
        objectMap.addEntry("content",
                           createContentUploadMessageObject(filename, pData,
                                                            dataLength, pFunctor));

        var newObjectMap = new CObjectMap(objectMap);

        CStrChar cszURL = new CStrChar(CNGS.GetInstance().GetServerURL());
        cszURL += "resources/content/upload";

        var obServerRequest = new CNGSServerRequest(cszURL.ToString(),
                                                    newObjectMap,
                                                    pFunctor, false, true);

        // Raises the write counter so the status reports uploading until the upload handler lowers
        // it.
        AddWriteRequestOutstanding();
        return obServerRequest.MessageID();
    }

    public bool GetContentSelf(string filename)
    {
        // Uses the local user's own client id as the target, which the download handler routes to
        // the self notification.
        var localUser = CNGS.GetInstance().GetLocalUser();

        return GetContentFriend(localUser.GetClientID(), filename);
    }

    /// <summary>
    /// Ids and filename are stored once the request is sent and read back when the download
    /// completes, so a call refused as busy leaves those of the running download alone.
    /// </summary>
    public bool GetContentFriend(int friendId, string filename)
    {
        var localUser = CNGS.GetInstance().GetLocalUser();

        var hdr = new CNGSHeader();

        var fileName = generateFilename(friendId, filename);

        // The user entry always holds the local user's id, while the filename prefix and targetId
        // use the friend's id.
        var objectMap = new CObjectMap();

        objectMap.beginObject();
        {
            objectMap.beginObject("user");
            {
                objectMap.addEntry("id", new CObjectMapInt(localUser.GetClientID()));
            }
            objectMap.endObject();

            objectMap.beginObject("content");
            {
                objectMap.addEntry("gameid", new CObjectMapInt(hdr.gameId));
                objectMap.addEntry("filename", new CObjectMapString(fileName));
                objectMap.addEntry("targetId", new CObjectMapInt(friendId));
            }
            objectMap.endObject();

            // The header is added inside the outer object, after the user and content entries.
            InsertHeaderIntoMessage(objectMap, "get content", false);
        }
        objectMap.endObject();

        // No callback functor is passed; the result arrives through HandleUpdate and
        // CNGSHandleContentDownloadResponse.
        if (!GetContent(objectMap, null))
        {
            return false;
        }

        m_filename = filename; // for CallBack
        m_currentZenmetorId = friendId;
        return true;
    }

    /// <summary>
    /// Example: client 42 with "save.dat" gives "GLUID42_save.dat". Upload, download and delete must use
    /// this same form to match.
    /// </summary>
    private CStrWChar generateFilename(int clientId, string filename)
    {
        var strClient = clientId.ToString();
        strClient = "GLUID" + strClient + "_" + filename;
        return strClient;
    }

    /// <summary>
    /// Returns 0 when busy. The filename gets the same per-user prefix that upload and download
    /// add. The read counter is raised here and lowered in the delete response handler.
    /// </summary>
    public uint DeleteContent(string filename)
    {
        if (isBusy())
        {
            return 0;
        }

        var localUser = CNGS.GetInstance().GetLocalUser();
        var hdr = new CNGSHeader();

        var objectMap = new CObjectMap();
        CNGSContentRequestFunctor pFunctor;

        objectMap.beginObject();
        {
            // Unlike the get message, this message has the header first.
            InsertHeaderIntoMessage(objectMap, "delete content", false);

            pFunctor = new CNGSContentRequestFunctor(this,
                                                     CNGSHandleContentDeleteResponse);

            objectMap.beginObject("user");
            objectMap.addEntry("id",
                               new CObjectMapInt(localUser.GetClientID()));
            objectMap.endObject();

            objectMap.beginObject("content");
            objectMap.addEntry("gameid", new CObjectMapInt(hdr.gameId));
            objectMap.addEntry("filename", new CObjectMapString(generateFilename(localUser.GetClientID(), filename)));
            objectMap.endObject();
        }
        objectMap.endObject();

        // The read counter is raised before the send, so the status reports deleting until the
        // delete handler lowers it.
        AddReadRequestOutstanding();
        return SendMessageToServer(objectMap, "resources/content/delete", pFunctor);
    }

    public CStrWChar GetCurrentFileName()
    {
        // Returns the unprefixed name, or an empty string after Clear.
        return m_filename;
    }

    // download response
    //
    public void CNGSHandleContentDownloadResponse(bool success, byte[] pContentData, int sizeOfData)
    {
        // A target equal to the local user's id goes to the notification handler's self method.
        // Otherwise, when a remote user started the request, the result goes to that remote user.
        // In all other cases it goes to the notification handler's friend method.
        var localUser = CNGS.GetInstance().GetLocalUser();

        if (m_currentZenmetorId == localUser.GetClientID())
        {
            CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleContentFileDownloadedSelf(success,
                                                                                                       pContentData,
                                                                                                       sizeOfData);
        }
        else if (m_isRemoteUserCalling)
        {
            var remoteUserList = localUser.getFriendList();

            CNGSRemoteUser pRemoteUser = null;
            
            // The remote user is looked up in the friend list when that list is valid. Without a
            // match, or with an invalid list, the factory looks the user up by credentials, and if
            // neither finds one the result is dropped.
            if (remoteUserList.isValid())
            {
                pRemoteUser = remoteUserList.findRemoteUserByID(m_currentZenmetorId);

                if (pRemoteUser != null)
                {
                    pRemoteUser.HandleContentFileDownloadedFriend(success, m_currentZenmetorId, pContentData,
                                                                  sizeOfData);
                }
                else
                {
                    var credential = new CNGSUserCredentials {m_clientID = m_currentZenmetorId};

                    var remoteUser = CNGS.GetInstance().GetFactory().getRemoteUserByCredentials(credential);
                    if (remoteUser != null)
                    {
                        remoteUser.HandleContentFileDownloadedFriend(success, m_currentZenmetorId, pContentData,
                                                                     sizeOfData);
                    }
                }
            }
            else
            {
                var credential = new CNGSUserCredentials {m_clientID = m_currentZenmetorId};

                var remoteUser = CNGS.GetInstance().GetFactory().getRemoteUserByCredentials(credential);
                if (remoteUser != null)
                {
                    remoteUser.HandleContentFileDownloadedFriend(success, m_currentZenmetorId, pContentData,
                                                                 sizeOfData);
                }
            }
        }
        else
        {
            CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleContentFileDownloadedFriend(success,
                                                                                                  m_currentZenmetorId,
                                                                                                  pContentData,
                                                                                                  sizeOfData);
        }

        // Both flags are reset after every download result, whichever branch ran.
        m_isProfileManagerCalling = false;
        m_isRemoteUserCalling = false;
    }

    public void CNGSHandleContentUploadResponse(CObjectMap pReturnObject, CNGSContentRequestFunctor pFunctor)
    {
        bool bReturnValue = false;

        // The upload counts as successful only when WasErrorInResponse returns 0.
        if (WasErrorInResponse(pReturnObject, pFunctor, "CNGSHandleContentUploadResponse") == 0)
        {
            bReturnValue = true;
        }

        CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleContentFileUploaded(bReturnValue);

        m_isProfileManagerCalling = false;
        m_isRemoteUserCalling = false;

        // Lowers the write counter raised in UploadContent, so the status can leave uploading.
        CompleteWriteRequestOutstanding();
    }

    public void CNGSHandleContentDeleteResponse(CObjectMap pReturnObject, CNGSContentRequestFunctor pFunctor)
    {
        var bReturnValue = false;

        // Success needs a non-null response with no errorcode entry, so a null response counts as
        // failure.
        if (pReturnObject != null)
        {
            var errorCode = pReturnObject.getDataAt("errorcode");

            if (errorCode == null)
            {
                bReturnValue = true;
            }
        }

        CNGS.GetInstance().GetLocalUser().getNotificationHandler().HandleContentFileDeleted(bReturnValue);

        // Lowers the read counter raised in DeleteContent.
        CompleteReadRequestOutstanding();
    }

    private uint UploadProfileContent(string filename, byte[] pData, int dataLength, CSaveRestoreInterface pUser)
    {
        // Marks the call as coming from the profile path before uploading; the upload or download
        // handler, or Clear, clears the flag again.
        m_isProfileManagerCalling = true;
        return UploadContent(filename, pData, dataLength);
    }

    private bool GetProfileContentSelf(string filename, CSaveRestoreInterface pUser)
    {
        m_isProfileManagerCalling = true;

        return GetContentSelf(filename);
    }

    private bool GetRemoteUserContentFriend(int friendId, string filename)
    {
        // With this flag set, the download handler delivers a friend's file to a CNGSRemoteUser
        // object instead of the notification handler, unless the target is the local user.
        m_isRemoteUserCalling = true;
        return GetContentFriend(friendId, filename);
    }

    public void Lock()
    {
        m_isLocked = true;
    }

    public void Unlock()
    {
        m_isLocked = false;
    }

    public override void Reset()
    {
        // Get status to avoid any wrong message while changing state
        var currentState = getContentManagerStatus();
		
        // Only a download has anything to stop: its transport is cancelled before base.Reset and
        // Clear drop it.
        switch (currentState)
        {
            case ContentManagerStatus.CMS_DOWNLOADING:
                if (m_pContentHTTPtransport != null)
                {
                    m_pContentHTTPtransport.Cancel();
                }
                break;
            case ContentManagerStatus.CMS_UPLOADING:
                break;
            case ContentManagerStatus.CMS_DELETING:
                break;
            case ContentManagerStatus.CMS_IDLE:
                break;
            case ContentManagerStatus.CMS_LOCK:
                break;
        }

        base.Reset();
        // Also unlocks and clears the caller flags and the filename.
        Clear();
    }

    #endregion

    // ********************************************************************
    // *
    // *  PRIVATE METHODS
    // *
    // ********************************************************************

    private void Clear()
    {
        // Returns every field except m_currentZenmetorId to the state the constructor leaves,
        // including unlocking.
        m_pContentHTTPtransport = null;
        m_pContentHTTPrequest = null;
        m_pCallbackFunctor = null;
        m_filename = "";
        m_pResponseData = null;
        m_responseLength = 0;
        m_isProfileManagerCalling = false;
        m_isRemoteUserCalling = false;
        m_isLocked = false;
    }
}
