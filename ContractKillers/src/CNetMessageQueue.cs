/*
 * Queues outgoing message maps for servers, sends them as JSON over HTTP in small batches, and
 * collects replies into an incoming queue that callers drain with fetchMessage. queueMessage
 * stamps each map with a sequence id and inserts it by priority; flush pulls envelopes from the
 * back of outgoingQueue, groups them by server, and flushBatch starts one HTTP transport per
 * group. HandleUpdate must be called regularly: it ticks each transport, matches response messages
 * to sent envelopes by sequence id, re-queues failed batches and starts new flushes. onStart
 * creates the network check, reloads messages saved in three data files, then deletes those files.
 */
using System.Collections.Generic;
using System.Text;

using com.zenmetor.shared;

#region Classes
/// <summary>
/// Shared instance reached through GetInstance; the constructor is protected, so outside code does
/// not create its own.
/// </summary>
public class CNetMessageQueue_gServe : CSingleton
{
    private const uint ClassId_CNetMessageQueue_gServe = 1773620483u;

    /// <summary>
    /// One queued message with its destination server, priority, whether a reply is expected, and
    /// whether a failed send may be put back in the queue.
    /// </summary>
    protected class CNetMessageEnvelope
    {
        public CObjectMap message = new CObjectMap();
        public CNetMessageServer server = new CNetMessageServer();
        public ushort priority;
        public bool reply;
        public bool m_resendPermitted;
        
        public CNetMessageEnvelope()
        {
            message = new CObjectMap();
            server = new CNetMessageServer();
            // Default priority 8 matches the defaults of queueMessage and flush.
            priority = 8;
            reply = false;
            m_resendPermitted = false;
        }

        /// <summary>
        /// Fills the envelope's own freshly created map and server objects from the arguments
        /// through CopyObjectMap and CopyMessageServer, rather than storing the passed references.
        /// </summary>
        public CNetMessageEnvelope(CObjectMap m, CNetMessageServer serv,
                              ushort pri, bool needsReply, bool resendPermitted)
        {
            message.CopyObjectMap(m);
            	server.CopyMessageServer(serv);
            priority = pri;
            reply = needsReply;
            m_resendPermitted = resendPermitted;
        }
    };

    /// <summary>
    /// flush and HandleUpdate read from the back, and queueMessage places each envelope after every
    /// envelope with a larger priority value, so smaller priority numbers go out first.
    /// </summary>
    protected TCList<CNetMessageEnvelope> outgoingQueue = new TCList<CNetMessageEnvelope>();
    /// <summary>
    /// HandleUpdate adds replies at the front and the parameterless fetchMessage pulls from the
    /// back, so replies come out oldest first.
    /// </summary>
    protected TCList<CNetMessageEnvelope> incomingQueue = new TCList<CNetMessageEnvelope>();
    /// <summary>
    /// Last sequence id handed out; 0 is skipped on wrap-around so queueMessage never assigns it.
    /// </summary>
    protected uint messageId;

    /// <summary>
    /// These two vectors and m_beingSent are indexed together: entry i of each belongs to the same
    /// in-flight request, so they are added and removed in step. The request bytes stay here while
    /// the transport sends them.
    /// </summary>
    protected CVector<CHttpTransport> m_HTTPtransports = new CVector<CHttpTransport>(); protected CVector<byte[]> m_HTTPrequests = new CVector<byte[]>();

    protected CVector<CVector<CNetMessageEnvelope>> m_beingSent = new CVector<CVector<CNetMessageEnvelope>>();

    /// <summary>
    /// Zero until HandleUpdate first flushes or a batch fails; once non-zero it accumulates the
    /// elapsed time passed to HandleUpdate toward RESEND_DELAY.
    /// </summary>
    protected uint timeSinceFailure;
    
    /// <summary>
    /// timeSinceFailure must exceed this, in the units passed to HandleUpdate, before a delayed
    /// flush.
    /// </summary>
    private const int RESEND_DELAY = 9999;
    /// <summary>
    /// flush stops adding envelopes once a batch holds more than this many.
    /// </summary>
    private const int MAX_MESSAGES_IN_BUNDLE = 4;
    /// <summary>
    /// Limit on the outgoing queue size while failed envelopes are put back; envelopes past it are
    /// not re-queued.
    /// </summary>
    private const int MAX_MESSAGES_TO_KEEP = 128;
    /// <summary>
    /// Files under the application data path that onStart reads: the encoded messages, one priority
    /// byte per message, and newline-separated server URLs.
    /// </summary>
    private const string MessagesFileName = "messages.txt";
    private const string PrioritiesFileName = "priority.dat";
    private const string ServersFileName = "servers.txt";

    private static CSingleton mInstance;

    private object flushLock = new object();

    private CNetworkAvailability network;

    private CStrWChar prioritiesFilePath;
    private CStrWChar messagesFilePath;
    private CStrWChar serversFilePath;

#region Prototypes

    /// <summary>
    /// Creates the instance on the first call and returns the same one afterwards.
    /// </summary>
    public static CNetMessageQueue_gServe GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new CNetMessageQueue_gServe();
        }
        return mInstance as CNetMessageQueue_gServe;
    }

    protected CNetMessageQueue_gServe() : base(ClassId_CNetMessageQueue_gServe)
    {
        messageId = 0;
        timeSinceFailure = 0;
        network = null;
    }

    public virtual void Dispose()
{
}

    //Adds the message to the outgoing queue, returns the id it will be assigned
    public uint queueMessage(CObjectMap message, CNetMessageServer server,
                           ushort priority = 8, bool needsReply = false, bool resendPermitted=true)
    {
        // Example: after id 4294967295 the increment wraps to 0, which is replaced by 1.
        messageId++;
        if (messageId == 0)
        {
            messageId = 1;
        }
        // The caller's map is stamped with the id before the envelope is built, so the id also
        // appears on the passed object.
        message.sequenceId = messageId;
        return queueMessage(new CNetMessageEnvelope(message, server, priority, needsReply, resendPermitted));
    }

    /// <summary>
    /// Scans from the front to the first envelope whose priority is less than or equal to the new
    /// one and inserts there, or appends at the back when none is found. Example: front-to-back
    /// priorities [9, 8, 3] and a new 5 stop at the 3.
    /// </summary>
    protected uint queueMessage(CNetMessageEnvelope envelope)
    {
        TCListItr<CNetMessageEnvelope> itr = outgoingQueue.Begin();
        while (itr.HasData())
        {
            if (itr.Peek().priority <= envelope.priority)
            {
                break;
            }
            itr.Next();
        }
        if (itr.HasData())
        {
            outgoingQueue.InsertAt(envelope, itr);
        }
        else
        {
            outgoingQueue.PushLast(envelope);
        }
        // Returns the id already on the envelope's map, so envelopes re-queued by HandleUpdate
        // keep their original id.
        return envelope.message.sequenceId;
    }

    //Puts the message in the firts arg, returns true or false if a value was available to pop or not
    public bool fetchMessage(ref CObjectMap msgPtr)
    {
        // Returns a new map built from the oldest reply; that envelope is taken off incomingQueue.
        if (incomingQueue.Size() > 0)
        {
            msgPtr = new CObjectMap(incomingQueue.PullLast().message);
            return true;
        }
        msgPtr = null;
        return false;
    }

    //Puts the message in the first arg, returns true or false is a value was available to pop or not
    public bool fetchMessage(ref CObjectMap msgPtr, uint id)
    {
        // Searches from the back, where the oldest replies sit, and removes only the first match;
        // msgPtr is set to null when no reply has that id.
        TCListItr<CNetMessageEnvelope> itr = incomingQueue.End();
        while (itr.HasData())
        {
            if (itr.Peek().message.sequenceId == id)
            {
                msgPtr = new CObjectMap(itr.Peek().message);
                incomingQueue.Remove(itr);
                return true;
            }
            itr.Previous();
        }
        msgPtr = null;
        return false;
    }

    //Puts the message in the first arg, returns true or false is a value was available to pop or not
    public bool fetchMessage(ref CObjectMap msgPtr, ref CNetMessageServer serverURL)
    {
        TCListItr<CNetMessageEnvelope> itr = incomingQueue.End();
        while (itr.HasData())
        {   
            // Compares a server rebuilt from the stored URL against serverURL with ==, so equality
            // is whatever CNetMessageServer defines for that operator.
            if (new CNetMessageServer(itr.Peek().server.getServerURL().ToString()) == serverURL)
            {
                msgPtr = new CObjectMap(itr.Peek().message);
                incomingQueue.Remove(itr);
                return true;
            }
            itr.Previous();
        }
        msgPtr = null;
        return false;
    }

    //For use only when it hasn't been sent yet
    public bool cancelMessage(uint id)
    {
        // Only envelopes still in outgoingQueue can be removed; once flush has moved one into
        // m_beingSent this returns false for it.
        bool rslt = false;
        TCListItr<CNetMessageEnvelope> itr = outgoingQueue.Begin();
        while (itr.HasData())
        {
            if (itr.Peek().message.sequenceId == id)
            {
                outgoingQueue.Remove(itr);
                rslt = true;
                break;
            }
            itr.Next();
        }
        return rslt;
    }

    //Forces a flush of the queue
    public int flush(ushort priority = 8)
    {
        int rslt = 0;

        // Both flush overloads take flushLock, so their pulling and sending don't interleave;
        // queueMessage and HandleUpdate don't take it.
        lock (flushLock)
        {
            CVector<CNetMessageEnvelope> batch = new CVector<CNetMessageEnvelope>();
            // Takes envelopes from the back while their priority value is at most the argument,
            // stopping at the first larger one. Example: back-to-front priorities [2, 5, 9] with
            // priority 8 take the 2 and the 5.
            while (outgoingQueue.Size() != 0 && outgoingQueue.PeekLast().priority <= priority && batch.Size() <= MAX_MESSAGES_IN_BUNDLE)
            {
                batch.AddElement(outgoingQueue.PullLast());
            }

            // The return value counts every envelope pulled, across all servers.
            rslt = batch.Size();
            if (rslt > 0)
            {
                CNetMessageServer firstServer;

                // Splits the batch by server: each pass takes the server of the first remaining
                // envelope, moves every envelope whose server == it into subBatch, and sends that
                // group. Example: [A1, B1, A2] sends A1 and A2 together, then B1.
                do
                {
                    firstServer = batch.ElementAt(0).server;
                    CVector<CNetMessageEnvelope> subBatch = new CVector<CNetMessageEnvelope>();

                    int i = 0;
                    while (i < batch.Size())
                    {
                        if (batch.ElementAt(i).server == firstServer)
                        {
                            subBatch.AddElement(batch.ElementAt(i));
                            // i is not advanced after a removal because the next element has
                            // shifted into slot i.
                            batch.RemoveElementAt(i);
                        }
                        else
                            ++i;
                    }
                    flushBatch(ref subBatch, ref firstServer);
                } while (batch.Size() > 0);
            }
        }
        return rslt;
    }

    public int flush(ref CNetMessageServer server)
    {
        int rslt = 0;

        lock (flushLock)
        {
            CVector<CNetMessageEnvelope> batch = new CVector<CNetMessageEnvelope>();
            // Walks backward from the end and takes only envelopes for the given server, whatever
            // their priority, stepping past the others.
            TCListItr<CNetMessageEnvelope> itr = outgoingQueue.End();

            while (outgoingQueue.Size() > 0 && itr.HasData() && batch.Size() <= MAX_MESSAGES_IN_BUNDLE)
            {
                if (itr.Peek().server == server)
                {
                    batch.AddElement(itr.Peek());
                    TCListItr<CNetMessageEnvelope> tmpitr = itr;
                    itr.Previous();
                    outgoingQueue.Remove(tmpitr);
                }
                else
                {
                    itr.Previous();
                }
            }

            rslt = batch.Size();
            // The pulled envelopes are passed to flushBatch only for a JSON server on TCP
            // transport; the count is returned either way.
            if (rslt > 0 && server.getEncoding() == CNetMessageServer.EncodingType.ENCODING_JSON && server.getTransport() == CNetMessageServer.TransportType.TRANSPORT_TCP)
            {
                flushBatch(ref batch, ref server);
            }
        }
        return rslt;
    }

    /// <summary>
    /// Starts one HTTP send for a batch bound for one server; HandleUpdate later polls its status
    /// by index.
    /// </summary>
    private void flushBatch(ref CVector<CNetMessageEnvelope> batch, ref CNetMessageServer server)
    {
        CVector<CObjectMap> messages = new CVector<CObjectMap>();
        for (int i = 0; i < batch.Size(); i++)
        {
            messages.AddElement(batch.ElementAt(i).message);
        }
        // All messages of the batch travel in a single JSON body.
        CStrWChar json = CNGSJSONParser.encodeMessages(messages);

        SwpDeviceInfo dInfo = new SwpDeviceInfo();
        dInfo.timeoutMS = 60000;
        dInfo.connectTimeoutMS = 60000;

        // The buffer gets one byte more than the UTF-8 length, but only lenUtf8 bytes are sent.
        int lenNeeded = (int)CUtf.GetUtfLen(json.ToWCharPtr(), (uint)json.GetLength());
        byte[] request = new byte[lenNeeded + 1];
        int /*len of utf8*/ lenUtf8 = (int)CUtf.WcsToUtf8(json.ToWCharPtr(), (uint)json.GetLength(), ref request, (uint)(lenNeeded + 1));

        // The three vectors are appended together so the new request sits at the same index in
        // each, which HandleUpdate relies on.
        m_HTTPrequests.AddElement(request);
        m_HTTPtransports.AddElement(new CHttpTransport());
        m_beingSent.AddElement(batch);

        m_HTTPtransports.LastElement().Send(dInfo,
            server.getServerURL().ToString(), m_HTTPrequests.LastElement(), (uint)lenUtf8, false, null, "application/json", server.getMethod());
    }

    public void onStart()
    {
        // network stays null until this runs, and HandleUpdate's delayed flush requires it.
        network = new CNetworkAvailability();

        //Load up here 
        string path;
        CFileUtil.GetApplicationDataPathForFile(out path, PrioritiesFileName);
        prioritiesFilePath = (CStrWChar)path;
        CFileUtil.GetApplicationDataPathForFile(out path, MessagesFileName);
        messagesFilePath = (CStrWChar)path;
        CFileUtil.GetApplicationDataPathForFile(out path, ServersFileName);
        serversFilePath = (CStrWChar)path;

        // Restoring needs all three files; if any is missing nothing is loaded, though the deletes
        // below still run.
        if (ICFileMgr.GetInstance().Exists(messagesFilePath.ToString()) &&
            ICFileMgr.GetInstance().Exists(prioritiesFilePath.ToString()) && 
            ICFileMgr.GetInstance().Exists(serversFilePath.ToString()))
        {
            int messageSize = (int)ICFileMgr.GetInstance().Size(messagesFilePath.ToString());
            // The messages and servers buffers get a trailing zero byte beyond the read length;
            // the priorities buffer does not.
            byte[] messageBytes = new byte[messageSize+1];
            messageBytes[messageSize] = 0;

            int serverSize = (int)ICFileMgr.GetInstance().Size(serversFilePath.ToString());
            byte[] serverBytes = new byte[serverSize+1];
            serverBytes[serverSize] = 0;

            int prioritiesSize = (int)ICFileMgr.GetInstance().Size(prioritiesFilePath.ToString());
            byte[] priorityBytes = new byte[prioritiesSize];

            bool loadFilesWorked = CFileUtil.ReadFile(messagesFilePath.ToString(), messageBytes, (uint)messageSize);
            if (loadFilesWorked)
            {
                loadFilesWorked = CFileUtil.ReadFile(serversFilePath.ToString(), serverBytes, (uint)serverSize);
            }
            if (loadFilesWorked)
            {
                loadFilesWorked = CFileUtil.ReadFile(prioritiesFilePath.ToString(), priorityBytes, (uint)priorityBytes.Length);
            }

            if (loadFilesWorked)
            {
                CVector<CObjectMap> messages = new CVector<CObjectMap>();
                //Restore all messages
                int messageCount = CNGSJSONParser.decodeMessages(messageBytes, ref messages);
                // Restores only when there is exactly one priority byte per decoded message;
                // otherwise nothing from the files is queued.
                if (messageCount != 0 &&  priorityBytes.Length == messageCount)
                {
                    int serverLoc = 0;
                    CStrChar serverStr = new CStrChar(System.Text.Encoding.UTF8.GetChars(serverBytes));

                    for (int i = 0; i < messages.Size(); i++)
                    {
                        // Messages left after the server text runs out are not queued.
                        if (serverLoc < serverSize)
                        {
                            // serverLoc marks the start of the current server line; the newline
                            // search bounds it, and a negative result makes the line run to the
                            // end of the text.
                            int serverLength = (int)serverStr.Find("\n", serverLoc)-1;
                            if (serverLength < 0)
                            {
                                serverLength = serverStr.GetLength()-1;
                            }

                            //Set server locations
                            CNetMessageServer tmp = new CNetMessageServer(serverStr.GetSubString(serverLoc, serverLength).ToString());
                            // Restored messages go through the public queueMessage, so they
                            // receive new sequence ids, expect no reply and may be resent.
                            queueMessage(messages.ElementAt(i), tmp, (ushort)priorityBytes[i], false, true);
                            // Moves past the newline to the start of the next server line.
                            serverLoc = serverLength + 2;
                        }
                    }
                }
            }   
        }
        // The files are deleted whether or not they loaded, so saved messages are restored at most
        // once.
        ICFileMgr.GetInstance().Delete(messagesFilePath.ToString());
        ICFileMgr.GetInstance().Delete(prioritiesFilePath.ToString());
        ICFileMgr.GetInstance().Delete(serversFilePath.ToString());
    }

    /// <summary>
    /// Must be called regularly with the elapsed time; it polls in-flight requests and drives
    /// retries.
    /// </summary>
    public void HandleUpdate(int timeElapsed)
    {

        //iterate over the list
        int i = 0;
        // i only advances past transports still waiting; a finished entry is removed from all
        // three vectors at index i, shifting the next one into its place.
        while (m_beingSent.Size() > i)
        {
            m_HTTPtransports.ElementAt(i).HandleUpdate(timeElapsed);
            int /*u32*/ responseCode;
            int /*u32*/ status = (int)m_HTTPtransports.ElementAt(i).GetStatus(out responseCode);

            if (status == (int)CobraHttpStatus.COBRAHTTP_STATUS_READY_WITH_RESPONSE)
            {
                int /*u32*/ len = (int)m_HTTPtransports.ElementAt(i).GetResponseLen();
                int /*u32*/ err = m_HTTPtransports.ElementAt(i).GetError();
                // A non-empty response with no error counts as success for the whole batch, even
                // for envelopes that get no matching reply.
                if (len != 0 && err == 0)
                {
                    //Parse the messages and remove from outgoing queue
                    char[] serverUtf = new char[len + 1];
                    int responseUtf8To16 = (int)CUtf.Utf8ToWcs(m_HTTPtransports.ElementAt(i).GetResponsePtr(), (uint)len, ref serverUtf, (uint)(len + 1));

                    
                    //parse the list of jsonStr into list<CObjectMap>
                    CVector<CObjectMap> returnedMessages = new CVector<CObjectMap>();
                    // If the UTF-8 to wide conversion yields zero characters, the raw response
                    // bytes are decoded instead.
                    if(responseUtf8To16 == 0)
                    {
                        CNGSJSONParser.decodeMessages(m_HTTPtransports.ElementAt(i).GetResponsePtr(), ref returnedMessages);
                    }
                    else
                    {
                        CNGSJSONParser.decodeMessages((CStrWChar)serverUtf, ref returnedMessages);
                    }


                    // Each returned message is matched by sequence id to a sent envelope; only
                    // envelopes that asked for a reply produce an incoming entry, and the first
                    // match ends the inner search.
                    for (int k = 0; k < returnedMessages.Size(); k++)
                    {
                        for (int j = 0; j < m_beingSent.ElementAt(i).Size(); j++)
                        {
                            if (m_beingSent.ElementAt(i).ElementAt(j).message.sequenceId == returnedMessages.ElementAt(k).sequenceId
                                && m_beingSent.ElementAt(i).ElementAt(j).reply)
                            {
                                //Read through the list, but only queue if WasReply
                                incomingQueue.PushFirst(new CNetMessageEnvelope(returnedMessages.ElementAt(k),
                                                                                  m_beingSent.ElementAt(i).ElementAt(j).server,
                                                                                                 8, 
                                                                                                 m_beingSent.ElementAt(i).ElementAt(j).reply,
                                                                                                 m_beingSent.ElementAt(i).ElementAt(j).m_resendPermitted));
                                break;
                            }
                        }
                    }
                }
                else
                {
                    //read through list and reque
                    for (int j = 0; j < m_beingSent.ElementAt(i).Size() &&
                                    outgoingQueue.Size() < MAX_MESSAGES_TO_KEEP; ++j)
                    {
                        // On an empty or failed response, resend-permitted envelopes go back into
                        // the outgoing queue with their ids until it reaches MAX_MESSAGES_TO_KEEP;
                        // the rest of the batch is dropped.
                        if(m_beingSent.ElementAt(i).ElementAt(j).m_resendPermitted)
                        {
                            queueMessage(m_beingSent.ElementAt(i).ElementAt(j));
                        }
                    }
                    // Starts the retry delay counted by timeSinceFailure.
                    timeSinceFailure = 1;
                }

                // Clean up
                m_HTTPtransports.ElementAt(i).ClearResponse();
                // The transport is cancelled and its entry removed from all three vectors at the
                // same index.
                m_HTTPtransports.ElementAt(i).Cancel();
                m_HTTPrequests.RemoveElementAt(i);
                m_HTTPtransports.RemoveElementAt(i);
                m_beingSent.RemoveElementAt(i);
            }
            else
            {
                i++;
            }
        }

        //  If we have outgoing messages but no active net messages and the network is not currently available,
        //  this means that the last batch in flight failed and we have not delayed our retry yet.
        if (outgoingQueue.Size() > 0)
        {
            // Time accumulates only once the counter has been started.
            if (timeSinceFailure != 0)
            {
                timeSinceFailure += (uint)timeElapsed;
            }

            // Flushes at once only while the counter is 0; otherwise the network must report
            // available and more than RESEND_DELAY must have built up. Since it is set to 1 after
            // every flush here and nothing here resets it to 0, only the first flush is immediate.
            // Example: at 16 per update, 1 + 625 * 16 = 10001 exceeds 9999.
            if (timeSinceFailure == 0 || network !=null && network.IsAvailable() && timeSinceFailure > RESEND_DELAY) 
            {
                // Uses the back envelope's priority, the smallest value queued, so this flush
                // takes envelopes with that value, up to the bundle limit.
                flush((ushort)outgoingQueue.PeekLast().priority );
                timeSinceFailure = 1;
            }
        }
    }
#endregion
} // class CNetMessageQueue
#endregion
