/*
 * Tracks how many server reads and writes an object still has in flight, and fires one registered
 * callback when the reads drain and another when the writes drain. It also builds and reads server
 * messages. Callers raise a count with the Add methods or with WaitForNotify, and lower it with
 * the Complete methods or the child-completion handlers. The notify functor is checked only at
 * those completions. The static reply checkers read the errorcode field and push user validity and
 * connection state onto the CNGS singleton and its local user. Subclasses supply the real sync
 * logic; the base versions do nothing or return false.
 */
using System;
using com.zenmetor.shared;

    /// <summary>
    /// Base for objects synchronised with the server. It counts pending reads and writes and fires
    /// a one-shot notify functor when reads drain.
    /// </summary>
    public class CNGSServerObject
    {
        /// <summary>
        /// Reads in flight. isReady is true only at zero, and CompleteReadRequestOutstanding never
        /// lets it drop below zero.
        /// </summary>
        protected int m_readRequestsOutstanding;
        /// <summary>
        /// Public so outside callers can register a read callback. It is checked only inside
        /// CompleteReadRequestOutstanding, so setting it while the count is already zero does
        /// nothing until another completion arrives.
        /// </summary>
        public CNGSNotifyFunctor m_pReadNotifyFunctor;
        /// <summary>
        /// Protected write callback, fired from CompleteWriteRequestOutstanding when the write
        /// count lands on exactly zero, then cleared.
        /// </summary>
        protected CNGSNotifyFunctor m_pWriteNotifyFunctor;
        /// <summary>
        /// Writes in flight. Unlike the read count, this can go negative.
        /// </summary>
        protected int m_writeRequestsOutstanding;
        /// <summary>
        /// Starts false. Changed only through SetIsValid, which Reset calls with false.
        /// </summary>
        private bool m_objectIsValid;
        
        /// <summary>
        /// A new object starts invalid, with no pending requests and no callbacks.
        /// </summary>
        public CNGSServerObject(){ 
            m_objectIsValid = false;
            m_readRequestsOutstanding = 0;
            m_pReadNotifyFunctor = null;
            m_pWriteNotifyFunctor = null;
            m_writeRequestsOutstanding = 0;
        }
        /// <summary>
        /// Empty here, for subclasses to override.
        /// </summary>
        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Only counts. No notification happens until a matching CompleteReadRequestOutstanding
        /// call.
        /// </summary>
        public void AddReadRequestOutstanding()
        {
            m_readRequestsOutstanding++;
        }

        public void CompleteReadRequestOutstanding()
        {
            // Clamped at zero, so extra completions cannot drive the count negative and block
            // isReady.
            m_readRequestsOutstanding--;
            if (m_readRequestsOutstanding < 0)
                m_readRequestsOutstanding = 0;

            if (isReady() && m_pReadNotifyFunctor != null)
            {
                // The functor is cleared after firing, so each registration is notified at most
                // once.
                m_pReadNotifyFunctor.notify();
                m_pReadNotifyFunctor = null;
            }
        }

        /// <summary>
        /// Only counts. The write functor is checked on completion, not here.
        /// </summary>
        public void AddWriteRequestOutstanding()
        {
            m_writeRequestsOutstanding++;
        }

        public void CompleteWriteRequestOutstanding()
        {
            // No clamp here, unlike reads; an extra completion leaves a negative count, which
            // isBusyWriting reports as busy.
            m_writeRequestsOutstanding--;
            // Write notification waits until no writes are pending.
            if (hasWritten() && m_pWriteNotifyFunctor != null)
            {
                m_pWriteNotifyFunctor.notify();
                m_pWriteNotifyFunctor = null;
            }
        }

        /// <summary>
        /// Zeroes both counters and clears validity, but leaves both functors registered. A later
        /// read completion clamps the count back to zero and fires a read functor set before the
        /// reset.
        /// </summary>
        public virtual void Reset()
        {
            m_readRequestsOutstanding = 0;
            m_writeRequestsOutstanding = 0;
            SetIsValid(false);
        }
        
        /// <summary>
        /// Ready means no reads pending; pending writes do not count.
        /// </summary>
        public bool isReady()
        {
            return m_readRequestsOutstanding == 0;
        }

        /// <summary>
        /// Virtual so subclasses can add their own validity rules.
        /// </summary>
        public virtual bool isValid()
        {
            return m_objectIsValid;
        }
        public virtual void SetIsValid(bool valid)
        {
            m_objectIsValid = valid;
        }

        /// <summary>
        /// Wraps the object as the root of a new CObjectMap and returns SendMessageToServer's
        /// message id.
        /// </summary>
        public uint SendMessageObjectToServer(CObjectMapObject pObject, String serverURL, CNGSServerRequestFunctor pFunctor)
        {
            CObjectMap myMsg = new CObjectMap(pObject);
            uint retVal = SendMessageToServer(myMsg, serverURL, pFunctor);
            return retVal;
        }

        public uint SendMessageToServer(CObjectMap pMsg, String serverURL, CNGSServerRequestFunctor pFunctor)
        {
            // The request path is the CNGS base server URL followed directly by serverURL. This
            // code adds no separator, so serverURL must carry one if the base lacks it.
            CStrChar cPath = new CStrChar(CNGS.GetInstance().GetServerURL());
            cPath += (CStrChar)(CStr)serverURL;
            String myPath = cPath.ToString();
            // The id comes from the CNGSServerRequest built here; the reply goes to pFunctor.
            CNGSServerRequest request = new CNGSServerRequest(myPath, pMsg, pFunctor, false, true);
            return (request.MessageID());
        }

        /// <summary>
        /// Returns 0 on success, -2 for a null reply, -1 for a non-string errorcode, otherwise the
        /// parsed server code. Side effects update local-user validity and the global connection
        /// state.
        /// </summary>
        public static int WasErrorInResponse(CObjectMap pResponseMessage, CNGSServerRequestFunctor pFunctor, String processString)
        {
            int retVal = 0;
            CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

            // A null reply always returns -2. User and connection state change only in the nested
            // case below.
            if (pResponseMessage == null)
            {
                if (localUser != null)
                {
                    // Not valid if there is no error from the server
                    if (pFunctor == null || pFunctor.getErrorCode() != -1)
                    {
                        // Acts only on the first failure. If the user is already invalid or the
                        // state is already disconnected, nothing is set again.
                        if (localUser.isValid() &&
                            CNGS.GetInstance().GetNetworkConnectionState() != eNetworkConnectionState.NETWORK_CONNECTION_DISCONNECTED)
                        {
                            localUser.SetIsValid(false);
                            CNGS.GetInstance().SetNetworkConnectionState(eNetworkConnectionState.NETWORK_CONNECTION_DISCONNECTED, processString);
                        }
                    }
                }
                retVal = -2;
            }
            else
            {
                // An errorcode entry of any type means the reply is an error. Only its absence
                // leads to the success branch.
                CObjectMapValue pError = pResponseMessage.getDataAt(new CStrWChar("errorcode"));
                if (pError != null)
                {
                    if (CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pError.getType())
                    {
                        // Reads the same errorcode key again and parses it, so a non-numeric
                        // string throws here.
                        retVal = GetErrorCodeInResponse(pResponseMessage);

                        switch (retVal)
                        {
                            // 1009 marks the session as bad: the session is invalidated and all
                            // queued network messages are discarded before the user's handler
                            // runs.
                            case 1009:
                                {
                                    CNGS.GetInstance().SetNetworkConnectionState(eNetworkConnectionState.NETWORK_CONNECTION_ERROR_SESSION, processString);
                                    if (localUser != null)
                                    {
                                        CNGSSession session = localUser.GetSession();
                                        localUser.SetIsValid(false);

                                        if (session != null)
                                        {
                                            session.invalidate();
                                            if (CNGSServerRequest.AreNetworkMessagesWaitingForProcessing())
                                                CNGSServerRequest.DeleteAll();
                                        }

                                        localUser.CNGSHandleSessionInvalid(processString);
                                    }
                                } break;
                            // 1008 is treated as a version mismatch. Queued messages are discarded
                            // first, and the handler and invalidation run only on the first 1008
                            // seen.
                            case 1008:
                                {
                                    if (localUser != null)
                                    {
                                        if (CNGSServerRequest.AreNetworkMessagesWaitingForProcessing())
                                            CNGSServerRequest.DeleteAll();

                                        // The guard keeps the version-check handler from running
                                        // again for a repeated 1008, although the state is still
                                        // set again below.
                                        if (CNGS.GetInstance().GetNetworkConnectionState() != eNetworkConnectionState.NETWORK_CONNECTION_ERROR_VERSION)
                                        {
                                            localUser.SetIsValid(false);
                                            localUser.CNGSHandleVersionCheck(false, processString);
                                            CNGS.GetInstance().SetNetworkConnectionState(eNetworkConnectionState.NETWORK_CONNECTION_ERROR_VERSION, processString);
                                        }
                                    }
                                    // Sets the version state even when there is no local user.
                                    CNGS.GetInstance().SetNetworkConnectionState(eNetworkConnectionState.NETWORK_CONNECTION_ERROR_VERSION, processString);
                                } break;
                            // 1010 and 1011 leave user and connection state untouched while still
                            // returning the code.
                            case 1010:
                            case 1011:
                                {
                                } break;
                            // Any other parsed code invalidates the user, calls the generic error
                            // handler and sets the generic error state.
                            default:
                                {
                                    if (localUser != null)
                                    {
                                        localUser.SetIsValid(false);
                                        localUser.CNGSHandleGenericServerError(processString);
                                    }
                                    CNGS.GetInstance().SetNetworkConnectionState(eNetworkConnectionState.NETWORK_CONNECTION_ERROR_GENERIC, processString);
                                } break;
                        }

                        CObjectMapValue pErrorMessage = pResponseMessage.getDataAt(new CStrWChar("message"));
                        if (pErrorMessage != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pErrorMessage.getType())
                        {
                            CStrWChar pErrorMessageStr = CNGSUtil.GetMessageDataString(pResponseMessage, new CStrWChar("message"));
                        }
                    }
                    else
                    {
                        // An errorcode that is not a string gives -1 and changes no user or
                        // connection state.
                        retVal = -1;
                    }
                }
                else
                {
                    // A reply with no errorcode counts as success and always restores the user as
                    // valid and connected.
                    retVal = 0;
                    if (localUser != null)
                    {
                        if (!localUser.isValid() || CNGS.GetInstance().GetNetworkConnectionState() == eNetworkConnectionState.NETWORK_CONNECTION_DISCONNECTED)
                        {
                            localUser.SetIsValid(true);
                        }
                        localUser.SetIsValid(true);
                    }
                    CNGS.GetInstance().SetNetworkConnectionState(eNetworkConnectionState.NETWORK_CONNECTION_CONNECTED, processString);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns -2 for a null reply, 0 when there is no string errorcode, and otherwise the
        /// parsed integer. It has none of WasErrorInResponse's side effects.
        /// </summary>
        public static int GetErrorCodeInResponse(CObjectMap pResponseMessage)
        {
            int retVal = 0;

            if (pResponseMessage != null)
            {
                CObjectMapValue pError = pResponseMessage.getDataAt(new CStrWChar("errorcode"));

                if (pError != null && CObjectMapValue.CObjectMapType.COM_TYPE_STRING == pError.getType())
                {
                    CStrWChar pErrorCodeStr = CNGSUtil.GetMessageDataString(pResponseMessage, new CStrWChar("errorcode"));
                    // Int32.Parse throws on a non-numeric errorcode string. A reply without a
                    // string errorcode gives 0.
                    retVal = Int32.Parse(((CStrChar)pErrorCodeStr).ToString());
                }
            }
            else
            {
                retVal = -2;
            }
            return retVal;
        }

        /// <summary>
        /// Returns without change when the message or its root is null.
        /// </summary>
        public void InsertHeaderIntoMessage(CObjectMap pMsg, string messageType, bool sessionOverride = false)
        {
            if (pMsg == null)
                return;
            CObjectMapObject pObject = (CObjectMapObject)pMsg.getRoot();
            if (pObject == null)
                return;
            // The sessionOverride argument is forwarded to the object header builder.
            InsertHeaderIntoMessageObject (pObject, messageType, sessionOverride);
        }
        
        public void InsertHeaderIntoMessageObject(CObjectMapObject pObject, String messageType, bool sessionOverride=false)
        {
            // The local user is needed only when sessionOverride is false. Its session and session
            // config are then dereferenced.
            CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();
            CNGSHeader commonHeader = new CNGSHeader();
            CStrWChar messageTypeWStr = (CStrWChar)(CStr)messageType;
            CObjectMapObject newHeader = commonHeader.createObjectRepresentationLegacy(messageTypeWStr);
            // With sessionOverride, the header carries the literal session id "0" instead of the
            // local user's session key.
            if(sessionOverride)
                newHeader.addEntry(new CStrWChar("sessionid"), new CObjectMapString(new CStrWChar("0")));
            else
                newHeader.addEntry(new CStrWChar("sessionid"), new CObjectMapString(localUser.GetSession().getSessionConfig().sessionKey));
            newHeader.addEntry(new CStrWChar("mac"), new CObjectMapString(new CStrWChar("")));
            // The type entry repeats messageType, which also goes to
            // createObjectRepresentationLegacy above.
            newHeader.addEntry(new CStrWChar("type"), new CObjectMapString(new CStrWChar(messageType)));
            // The header is added under the key "header" of the given object, not as a separate
            // root.
            pObject.addEntry(new CStrWChar("header"), newHeader);
        }

        /// <summary>
        /// The base has nothing to read and returns false. Overrides decide what the return value
        /// means.
        /// </summary>
        public virtual bool SyncAllFromServer(CNGSNotifyFunctor pParentNotifyFunctor = null)
        {
            return false;
        }
        /// <summary>
        /// Each child completion counts as one read completion. The child functor argument is not
        /// used.
        /// </summary>
        public virtual void NotifyOfChildReadCompletion(CNGSNotifyFunctor pChildNotifyFunctor)
        {
            CompleteReadRequestOutstanding();
        }
        /// <summary>
        /// Each call adds one pending read. The returned functor's completion removes it through
        /// NotifyOfChildReadCompletion, so every call must be matched by exactly one completion.
        /// </summary>
        public CNGSServerObjectNotifyFunctor WaitForNotify ()
	    {
	            // The functor is bound to this object and calls NotifyOfChildReadCompletion. The
	            // pending count rises at once, so isReady is false until that callback runs.
	            CNGSServerObjectNotifyFunctor pNotifyFunctor = new CNGSServerObjectNotifyFunctor(this, new CNGSServerObjectNotifyFunctor.ResponseHandler(NotifyOfChildReadCompletion), null);
		        AddReadRequestOutstanding ();
		        return pNotifyFunctor;
	    }
        /// <summary>
        /// Empty in the base. Subclasses count their writes with AddWriteRequestOutstanding.
        /// </summary>
        public virtual void SyncAllToServer(CNGSNotifyFunctor pParentNotifyFunctor = null)
        {
        }
        /// <summary>
        /// Each child write completion lowers the write count by one. WaitForNotify has no write
        /// version, so callers must raise the count themselves.
        /// </summary>
        public virtual void NotifyOfChildWriteCompletion(CNGSNotifyFunctor pChildNotifyFunctor)
        {
            CompleteWriteRequestOutstanding();
        }
        public bool isBusyReading()
        {
            return !isReady();
        }
        public bool isBusyWriting()
        {
            return m_writeRequestsOutstanding != 0;
        }
        /// <summary>
        /// True only when the write count is exactly zero. This is the condition that fires the
        /// write functor.
        /// </summary>
        public bool hasWritten()
        {
            return !isBusyWriting();
        }

        /// <summary>
        /// Virtual. The base counts an object as busy while either count is not at rest.
        /// </summary>
        public virtual bool isBusy()
        {
            return isBusyReading() || isBusyWriting();
        }
}
