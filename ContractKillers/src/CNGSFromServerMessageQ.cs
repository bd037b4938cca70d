/*
 * Keeps the client's inbox of server-delivered messages and the list of message ids still to be
 * acknowledged. A poll request fetches envelopes. Its response handler turns each envelope into a
 * message object, stores new ones in both a vector (for index order) and a hash (for id lookup),
 * and queues ids that are not kept for acknowledgement. Ack ids go out one batch at a time, and
 * the batch size is remembered so that only those entries are dropped when the server confirms.
 * Pending ack ids are saved to a per-user file when a batch fails, or after a confirmed batch once
 * that file is in use, and can be reloaded later. Each sent request adds an outstanding read or
 * write that its response handler must release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.zenmetor.shared;

public class CNGSFromServerMessageQ : CNGSServerObject
{
    public CNGSFromServerMessageQ()
    {
        // Starts with an empty inbox, no pending acks and no ack batch in flight; the hash is set
        // up here before any message can be inserted.
        m_msgVector.Clear();
        m_msgAckVector.Clear();
        m_messageTable.Init(10, 10, true);
        m_needToClearMessagesFromFS = false;
        m_msgCountBeingAcked = 0;
    }

    public override void Dispose()
    {
    }

    /// <summary>
    /// Builds a poll request carrying the local user's client id and sends it. The returned request
    /// id is zero when nothing was sent, which is what SyncAllFromServer tests for.
    /// </summary>
    public uint CheckForEnvelopesFromServer()
    {
        CObjectMap message = new CObjectMap();
        message.beginObject();
        {
            InsertHeaderIntoMessage(message, "message poll", false);
            message.beginObject("user");
            {
                message.addEntry("id", new CObjectMapInt(CNGS.GetInstance().GetLocalUser().GetClientID()));

            }
            message.endObject();
        }
        message.endObject();

        // The functor routes the server's reply back to HandleCheckForEnvelopesFromServerResponse
        // on this queue.
        CNGSFromServerMessageQFunctor functor = new CNGSFromServerMessageQFunctor(this, new CNGSFromServerMessageQFunctor.ResponseHandler(HandleCheckForEnvelopesFromServerResponse));
        uint requestID = SendMessageToServer(message, "resources/message/poll", functor);

        // The outstanding read is counted only when a request really went out, because the
        // matching CompleteReadRequestOutstanding runs in the response handler.
        if (requestID > 0)
        {
            AddReadRequestOutstanding();
        }

        return requestID;
    }

    /// <summary>
    /// Converts every envelope in the reply's list array into a message and sorts it by CheckTime.
    /// A negative result drops it, a positive one queues its id for acknowledgement without keeping
    /// the message, and zero stores it as a new message. Ids already in the hash are skipped
    /// entirely, so a repeated delivery neither duplicates the entry nor counts as new.
    /// </summary>
    public void HandleCheckForEnvelopesFromServerResponse(CObjectMap pResponseMessage, CNGSFromServerMessageQFunctor pFunctor)
    {
        bool bNewMessages = false;

        // An error reply skips all parsing but still falls through to release the outstanding read
        // at the end.
        if (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleCheckForEnvelopesFromServerResponse") == 0)
        {
            CObjectMapValue pListObjMap = pResponseMessage.getDataAt("list");
            // A reply without a list array is treated as empty; the read is released here because
            // the early return bypasses the release at the end.
            if (pListObjMap == null || pListObjMap.getType() != CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
            {
                CompleteReadRequestOutstanding();
                return;
            }
            CObjectMapArray pEnvelopeList = (CObjectMapArray)pListObjMap;
            int numEnvelopes = pEnvelopeList.getLength();

            for (int i = 0; i < numEnvelopes; i++)
            {
                CObjectMapObject pEnvelope = (CObjectMapObject)pEnvelopeList.getElementAt(i);
                // A null result, whether from an unusable envelope or from a type handled
                // immediately, is skipped.
                CNGSFromServerMessage pMsg = CreateMessageFromObjectEnvelopeObject(pEnvelope);

                if (pMsg != null)
                {
                    object pOut = null;

                    //could have previously gotten message but failed to ack it.  rather than wasting space by just skipping it...let's just stuff it in to our array but not beep.
                    if (m_messageTable.Find((uint)pMsg.GetId(), ref pOut) == false)
                    {
                        int timeResult = pMsg.CheckTime();
                        if (timeResult >= 0)
                        {
                            if (timeResult > 0)  //mark this message for deletion.
                            {
                                m_msgAckVector.Add(pMsg.GetId());
                            }
                            else
                            {
                                // Only stored messages set bNewMessages; both the hash and the
                                // vector must receive the message so that id and index lookups
                                // stay consistent.
                                bNewMessages = true;
                                m_messageTable.Insert((uint)pMsg.GetId(), pMsg);
                                m_msgVector.Add(pMsg);
                            }
                        }
                    }

                }
            }

            // HandleReceivedEnvelope fires after every successful poll, even one with no
            // envelopes, while HandleNewMessagesReceived fires only when at least one message was
            // stored.
            CNotificationHandler pNotifyHandler = CNGS.GetInstance().GetLocalUser().getNotificationHandler();
            pNotifyHandler.HandleReceivedEnvelope();
            if (bNewMessages)
                pNotifyHandler.HandleNewMessagesReceived();

        }

        CompleteReadRequestOutstanding();

    }// HandleCheckForEnvelopesFromServerResponse

    /// <summary>
    /// Turns a list of ids into the array form used both by the ack request and by the saved file.
    /// For ids 7 and 9 it yields two objects, each holding a single id entry of 7 and 9
    /// respectively.
    /// </summary>
    private CObjectMapArray GetObjectMapRepresentationOfIdList(CVector<long> envelopIDs)
    {
        int numIDs = envelopIDs.Size();
        CObjectMapArray pOut = new CObjectMapArray();

        for (int i = 0; i < numIDs; i++)
        {
            CObjectMapObject pIdObj = new CObjectMapObject();
            pIdObj.addEntry("id", new CObjectMapInt(envelopIDs[i]));
            pOut.addElement(pIdObj);
        }

        return pOut;
    }

    /// <summary>
    /// Adds only the fields whose value is nonzero. An Item entry appears when itemId is nonzero
    /// and then always carries Quantity, even a zero one. For itemId 5, quantity 2 and experience
    /// 10, the result holds Item with ItemType 5 and Quantity 2, plus Experience 10, and no
    /// currency entries.
    /// </summary>
    public CObjectMapObject CreateAwardMsgObject(long itemId = 0, long quantity = 0, long softCurrency = 0, long hardCurrency = 0, long experience = 0)
    {
        CObjectMapObject pMsgObj = new CObjectMapObject();

        if (itemId != 0)
        {
            CObjectMapObject pItem = new CObjectMapObject();
            pItem.addEntry("ItemType", new CObjectMapInt(itemId));
            pItem.addEntry("Quantity", new CObjectMapInt(quantity));
            pMsgObj.addEntry("Item", pItem);
        }

        if (softCurrency != 0)
        {
            pMsgObj.addEntry("CurrencyCommon", new CObjectMapInt(softCurrency));
        }

        if (hardCurrency != 0)
        {
            pMsgObj.addEntry("CurrencyRare", new CObjectMapInt(hardCurrency));
        }

        if (experience != 0)
        {
            pMsgObj.addEntry("Experience", new CObjectMapInt(experience));
        }

        return pMsgObj;
    }

    /// <summary>
    /// The gift's Award carries the given amounts. When a receipt is required, an OnReceipt Award
    /// is added with quantity and both currencies negated and experience passed as zero. With
    /// quantity 3 and softCurrency 50 it holds Quantity -3, CurrencyCommon -50 and no Experience.
    /// MessageText is added only for a non-empty string.
    /// </summary>
    public CObjectMapObject CreateGiftMsgObject(string messageText = "", bool isReceiptRequired = true, long itemId = 0, long quantity = 0, long softCurrency = 0, long hardCurrency = 0, long experience = 0)
    {
        CObjectMapObject pMsgObj = new CObjectMapObject();

        CObjectMapObject pGift = new CObjectMapObject();
        pGift.addEntry("Award", CreateAwardMsgObject(itemId, quantity, softCurrency, hardCurrency, experience));
        if (isReceiptRequired)
        {
            CObjectMapObject pOnReceipt = new CObjectMapObject(); 
            pOnReceipt.addEntry("Award", CreateAwardMsgObject(itemId, -quantity, -softCurrency, -hardCurrency, 0));
            pGift.addEntry("OnReceipt", pOnReceipt);
        }

        if (messageText != "")
        {
            pMsgObj.addEntry("MessageText", new CObjectMapString(messageText));
        }
        pMsgObj.addEntry("Gift", pGift);

        return pMsgObj;
    }

    /// <summary>
    /// On success, the batch that was sent is dropped from the front of the ack list, and ids
    /// queued since it was sent are kept. With 5 ids queued and 3 being acked, entries 3 and 4 move
    /// to slots 0 and 1 and the size becomes 2.
    /// </summary>
    public void HandleAcknowledgeEnvelopesFromServerResponse(CObjectMap pResponseMessage, CNGSFromServerMessageQFunctor pFunctor)
    {
        if (CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleAcknowledgeFromServerEnvelopesResponse") == 0)
        {
            int leftOverMessagesNotAcked = m_msgAckVector.Size() - m_msgCountBeingAcked;
            for (int i = 0; i < leftOverMessagesNotAcked; i++)
            {
                m_msgAckVector[i] = m_msgAckVector[i + m_msgCountBeingAcked];
            }

            m_msgAckVector.SetSize(leftOverMessagesNotAcked);
            m_msgCountBeingAcked = 0;

            // The file is rewritten only while it is in use, so it then holds just the ids still
            // pending; WriteMessageIdsToAckToFS clears the flag once the list is empty.
            if (m_needToClearMessagesFromFS)
            {
                WriteMessageIdsToAckToFS();
            }
        }
        else
        {
            // On failure nothing is removed. The whole pending list is saved so that
            // LoadMessagesToAckFromFileSystem can restore it, and clearing the batch count lets
            // AckMessages send again.
            m_msgCountBeingAcked = 0;
            WriteMessageIdsToAckToFS();
        }

        // Released on every path, matching the AddReadRequestOutstanding in AckMessages.
        CompleteReadRequestOutstanding();
    }

    // main entry point for refreshing message list
    public override bool SyncAllFromServer(CNGSNotifyFunctor pParentNotifyFunctor = null)
    {
        // Returns false without polling while busy. Otherwise it stores the parent functor and
        // returns true only if the poll request was actually sent.
        bool bIsBusy = isBusy();

        if (bIsBusy)
        {

            return false;
        }

        m_pReadNotifyFunctor = pParentNotifyFunctor;

        return (CheckForEnvelopesFromServer() != 0);

    }

    /// <summary>
    /// Builds one envelope for PostEnvelopes from a ready string. The notification entry is
    /// included only when push is requested and details are supplied; pushok is always sent, as 0
    /// or 1.
    /// </summary>
    public CObjectMapObject CreateEnvelopeObject(int addressee, CStrWChar msgStringToDeliver, uint duration = 1440, long messageType = 0, bool pushNotify = false, CNGSPushNotificationDetails pNotifyDetails = null)
    {
        CObjectMapObject pEnvelope = new CObjectMapObject();

        pEnvelope.addEntry("recipientid", new CObjectMapInt(addressee));
        pEnvelope.addEntry("duration", new CObjectMapInt(duration));
        pEnvelope.addEntry("type", new CObjectMapInt(messageType));
        pEnvelope.addEntry("pushok", new CObjectMapInt(pushNotify ? 1 : 0));
        if (pushNotify && pNotifyDetails != null)
        {
            pEnvelope.addEntry("notification", pNotifyDetails.GetObjectMapRepresentation());
        }
        pEnvelope.addEntry("message", new CObjectMapString(msgStringToDeliver));

        return pEnvelope;
    }

    /// <summary>
    /// Builds the same envelope as the string overload, but first encodes the payload value to a
    /// JSON string, so the message entry is always a string.
    /// </summary>
    public CObjectMapObject CreateEnvelopeObject(int addressee, CObjectMapValue pMessageToDeliver, uint duration = 1440, long messageType = 0, bool pushNotify = false, CNGSPushNotificationDetails pNotifyDetails = null)
    {
        CObjectMapObject pEnvelope = new CObjectMapObject();

        pEnvelope.addEntry("recipientid", new CObjectMapInt(addressee));
        pEnvelope.addEntry("duration", new CObjectMapInt(duration));
        pEnvelope.addEntry("type", new CObjectMapInt(messageType));
        pEnvelope.addEntry("pushok", new CObjectMapInt(pushNotify ? 1 : 0));
        if (pushNotify && pNotifyDetails != null)
        {
            pEnvelope.addEntry("notification", pNotifyDetails.GetObjectMapRepresentation());
        }

        CStrWChar pMessageStr = CNGSJSONParser.encodeValue(pMessageToDeliver);
        pEnvelope.addEntry("message", new CObjectMapString(pMessageStr));

        return pEnvelope;
    }


    /// <summary>
    /// Wraps all envelopes in one post request, together with the local user object, and sends it.
    /// </summary>
    public uint PostEnvelopes(CVector<CObjectMapObject> envelopesToDeliver)
    {
        CObjectMapArray pEnvelopeList = new CObjectMapArray();
        CObjectMapObject pMessageObj = new CObjectMapObject();


        // The write is counted before sending. If no request id comes back it is released at once;
        // otherwise HandlePostEnvelopeResponse releases it.
        AddWriteRequestOutstanding();

        for (int i = 0; i < envelopesToDeliver.Size(); i++)
        {
            CObjectMapObject pEnvelope = envelopesToDeliver.ElementAt(i);
            pEnvelopeList.addElement(pEnvelope);
        }

        pMessageObj.addEntry("messages", pEnvelopeList);
        pMessageObj.addEntry("user", CNGS.GetInstance().GetLocalUser().GetUserObject());

        InsertHeaderIntoMessageObject(pMessageObj, "message post", false);

        CObjectMap pMessage = new CObjectMap(pMessageObj);

        uint requestID = SendMessageToServer(pMessage, "resources/message/post", new CNGSFromServerMessageQFunctor(this, new CNGSFromServerMessageQFunctor.ResponseHandler(HandlePostEnvelopeResponse)));

        if (requestID == 0)
        {
            CompleteWriteRequestOutstanding();
        }

        return requestID;
    }

    public void HandlePostEnvelopeResponse(CObjectMap pResponseMessage, CNGSFromServerMessageQFunctor pFunctor = null)
    {
        // An error is only reported through WasErrorInResponse; apart from releasing the
        // outstanding write, the reply changes no state.
        CNGSServerObject.WasErrorInResponse(pResponseMessage, pFunctor, "HandleAcknowledgeFromServerEnvelopesResponse");

        CompleteWriteRequestOutstanding();
    }



    /// <summary>
    /// The loader and the writer share this fixed buffer size and file name in the user's
    /// credential subdirectory, so the two must stay in step.
    /// </summary>
    const int kMessageIdListBufSize = 4096;
    private static string kMessageIdListFile = "CNG_IdList.dat";

    /// <summary>
    /// Reloads ids left unacknowledged by an earlier session into the ack list. The file must hold
    /// an array of objects, each with an integer id; entries of any other shape are skipped. The
    /// return value reports only whether the file was read, not whether any id was recovered.
    /// </summary>
    public bool LoadMessagesToAckFromFileSystem()
    {
        bool bSuccess = false;

        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

        if (localUser != null)
        {
            CNGSUserCredentials credentials = localUser.GetCredentials();
            // Without valid credentials there is no subdirectory to read from, so nothing is
            // loaded.
            if (credentials.isValid())
            {
                byte[] byteBuf = new byte[kMessageIdListBufSize];

                bSuccess = CFileUtil_gServe.ReadApplicationDataFile(kMessageIdListFile, byteBuf, kMessageIdListBufSize, credentials.getSubDirectoryPath());

                if (bSuccess)
                {
                    //convert
                    CArrayInputStream pByteStream = new CArrayInputStream();
                    char[] jsonBuf = new char[kMessageIdListBufSize];
                    // The bytes are decoded as JMUtf text into chars, and the char buffer is then
                    // trimmed to the characters actually read before JSON decoding.
                    if (pByteStream.Open(byteBuf, kMessageIdListBufSize))
                    {
                        int numCharsRead = (int)pByteStream.ReadJMUtf(jsonBuf, kMessageIdListBufSize);

                        if (numCharsRead > 0)
                        {
                            System.Array.Resize(ref jsonBuf, numCharsRead);
                            CStrWChar jsonBufStr = new CStrWChar(jsonBuf);
                            CObjectMapValue pMsgList = CNGSJSONParser.decodeValue(jsonBufStr);

                            if (pMsgList != null && pMsgList.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_ARRAY)
                            {

                                CObjectMapArray pMsgArray = (CObjectMapArray)pMsgList;
                                int numMessagesToLoad = pMsgArray.getLength();

                                for (int i = 0; i < numMessagesToLoad; i++)
                                {
                                    CObjectMapValue pMessage = pMsgArray.getElementAt(i);

                                    if (pMessage != null && pMessage.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
                                    {
                                        CObjectMapObject pMessageObj = (CObjectMapObject)pMessage;
                                        CObjectMapValue pEntry = pMessageObj.getEntry("id");
                                        if (pEntry != null && pEntry.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
                                        {
                                            m_msgAckVector.Add((long)((CObjectMapInt)pEntry).get());
                                        }
                                    }
                                }
                                // This flag makes the next confirmed ack batch rewrite the file,
                                // so acked ids drop out of it; it is set even when the array is
                                // empty.
                                m_needToClearMessagesFromFS = true;
                                if (numMessagesToLoad > 0)
                                {
                                    // Old unacked messages are reported whenever the array has
                                    // elements, even if none of them held a usable id.
                                    CNotificationHandler pNotifyHandler = CNGS.GetInstance().GetLocalUser().getNotificationHandler();
                                    pNotifyHandler.HandleOldUnackedMessages();
                                }
                            }
                        }
                    }
                }
            }
        }

        return bSuccess;//ok
    }

    /// <summary>
    /// m_msgVector keeps stored messages in arrival order for index access, m_msgAckVector holds
    /// ids waiting to be acknowledged, and m_messageTable maps each id's low 32 bits to the same
    /// message objects as the vector.
    /// </summary>
    private CVector<CNGSFromServerMessage> m_msgVector = new CVector<CNGSFromServerMessage>();
    private CVector<long> m_msgAckVector = new CVector<long>();
    private CHash m_messageTable = new CHash();

    public CNGSFromServerMessage GetMessageByIndex(int msgIndex)
    {
        CNGSFromServerMessage pMessage = null;

        // An index at or past the end of the vector yields null.
        if (msgIndex < m_msgVector.Size())
        {
            pMessage = m_msgVector[msgIndex];
        }

        return pMessage;
    }

    /// <summary>
    /// Looks the id up in the hash under its uint-cast key and casts whatever is found back to a
    /// message.
    /// </summary>
    public CNGSFromServerMessage GetMessageById(long msgId)
    {
        object pMessage = null;
        m_messageTable.Find((uint)msgId, ref pMessage);

        return (CNGSFromServerMessage)pMessage;
    }

    /// <summary>
    /// Returns 0 when no message sits at the index, so 0 serves as the not-found value.
    /// </summary>
    public long GetMessageIdByIndex(int msgIndex)
    {
        long msgId = 0;

        CNGSFromServerMessage pMessage = GetMessageByIndex(msgIndex);
        if (pMessage != null)
        {
            msgId = pMessage.GetId();
        }

        return msgId;
    }

    /// <summary>
    /// Appends matching ids to the caller's vector without clearing it, and returns how many were
    /// added. A nonzero type filters by type, then optionally by sender and subtype. With type 0
    /// and a sender, only the sender is matched and subtype is ignored; with both 0, every stored
    /// id is returned. For type 300 and sender 0, every message of envelope type 300 is added.
    /// </summary>
    public int GetAllMessagesByUserAndType(CVector<long> msgResultVect, long senderId = 0, long type = 0, CNGSFromServerMessage.CNGS_MSG_SUBTYPE subtype = 0)
    {
        int resultCount = 0;

        if (type != 0)
        {
            for (int i = 0; i < m_msgVector.Size(); i++)
            {
                if (m_msgVector[i].GetEnvelopeType() == type)
                {
                    if (senderId == 0 || senderId == m_msgVector[i].GetSender())
                    {
                        if (subtype == 0 || subtype == m_msgVector[i].GetMessageSubType())
                        {
                            msgResultVect.Add(m_msgVector[i].GetId());
                            resultCount++;
                        }
                    }
                }
            }
        }
        else if (senderId != 0)
        {
            for (int i = 0; i < m_msgVector.Size(); i++)
            {
                if (senderId == m_msgVector[i].GetSender())
                {
                    if (type == 0 || type == m_msgVector[i].GetEnvelopeType())
                    {
                        msgResultVect.Add(m_msgVector[i].GetId());
                        resultCount++;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < m_msgVector.Size(); i++)
            {
                msgResultVect.Add(m_msgVector[i].GetId());
                resultCount++;
            }
        }

        return resultCount;
    }


    /// <summary>
    /// Removes a stored message from both the hash and the vector before queueing its id for
    /// acknowledgement, so it can no longer be found by index or id. Returns false when the id is
    /// not stored.
    /// </summary>
    public bool MarkMessageForAck(long msgId)
    {
        bool bSuccess = false;

        object pMessage = null;
        m_messageTable.Find((uint)msgId, ref pMessage);

        if (pMessage != null)
        {
            m_messageTable.Remove((uint)((CNGSFromServerMessage)pMessage).GetId());
            m_msgVector.RemoveElement((CNGSFromServerMessage)pMessage);
            AckMessageById(((CNGSFromServerMessage)pMessage).GetId());
            bSuccess = true;
        }


        return bSuccess;
    }

    /// <summary>
    /// Saves the current ack list in the same array-of-id-objects form the loader expects, creating
    /// the user's subdirectory first; if that directory cannot be made, nothing is saved.
    /// </summary>
    public bool WriteMessageIdsToAckToFS()
    {
        bool bSuccess = false;
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

        if (localUser != null)
        {
            CObjectMapArray pAckList = GetObjectMapRepresentationOfIdList(m_msgAckVector);
            CNGSUserCredentials credentials = localUser.GetCredentials();
            CStrWChar pJsonStr = CNGSJSONParser.encodeValue(pAckList);

            CArrayOutputStream pByteStream = new CArrayOutputStream();
            byte[] byteBuf = new byte[kMessageIdListBufSize];

            if (pByteStream.Open(byteBuf, kMessageIdListBufSize))
            {
                CStrWChar fullSubDirPath = CNGSUserCredentials.getFullDirectoryPathForSubdir(credentials.getSubDirectoryPath());

                bool mkDirOk = com.zenmetor.shared.ICFileMgr.GetInstance().MkDir(fullSubDirPath);

                if (mkDirOk)
                {
                    // The JSON text is written into the fixed byte buffer, and the whole buffer is
                    // then written out, matching the full-buffer read in
                    // LoadMessagesToAckFromFileSystem.
                    pByteStream.WriteJMUtf(pJsonStr);

                    bSuccess = CFileUtil_gServe.WriteApplicationDataFile(kMessageIdListFile, byteBuf, kMessageIdListBufSize, credentials.getSubDirectoryPath());
                    if (bSuccess)
                    {
                        // After a successful write the flag stays set only while ids remain, so an
                        // empty list stops triggering rewrites.
                        m_needToClearMessagesFromFS = m_msgAckVector.Size() > 0;
                    }
                }
            }
        }

        return bSuccess;
    }

    /// <summary>
    /// Clears stored messages and pending acks. The hash entries are removed using ids taken from
    /// the vector, so this loop must run before the vector is emptied.
    /// </summary>
    public override void Reset()
    {
        for (int i = 0; i < m_msgVector.Size(); i++)
        {
            m_messageTable.Remove((uint)m_msgVector[i].GetId());
        }
        m_msgVector.Clear();
        m_msgAckVector.Clear();
        m_needToClearMessagesFromFS = false;
        m_msgCountBeingAcked = 0;
    }


    public CNGSFromServerMessage CreateMessageFromObjectEnvelopeString(CStrWChar envelopeString)
    {
        // Decodes the JSON string and hands the result to CreateMessageFromObjectEnvelopeObject,
        // which returns null for anything that is not an object.
        CObjectMapValue pMessage = CNGSJSONParser.decodeValue(envelopeString);

        return CreateMessageFromObjectEnvelopeObject(pMessage);
    }

    /// <summary>
    /// Reads id, sender, type, recipient and sender gamertag from the envelope, using 0 or an empty
    /// string for missing or mistyped fields, and builds a message only from a string payload.
    /// Types 40, 41, 100 and 300 are parsed as JSON messages. Types 11, 20 and anything from 1000
    /// up become plain messages. Type 30 opens the payload as a URL and is acked at once, and every
    /// other type is acked and dropped. Only the paths that build a message return non-null.
    /// </summary>
    public CNGSFromServerMessage CreateMessageFromObjectEnvelopeObject(CObjectMapValue pEnvelope)
    {
        CNGSFromServerMessage pMsg = null;

        if (pEnvelope != null && pEnvelope.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_OBJECT)
        {
            long sender = 0;
            long recipient = 0;
            long msgType = 0;
            long msgId = 0;
            CStrWChar senderGamertag = new CStrWChar("");

            CObjectMapValue pMsgId = ((CObjectMapObject)pEnvelope).getEntry("id");
            if (pMsgId != null && pMsgId.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
            {
                // Integer fields are cast through uint, so each keeps only its low 32 bits, as a
                // non-negative value.
                msgId = (uint)((CObjectMapInt)pMsgId).get();
            }
            CObjectMapValue pSender = ((CObjectMapObject)pEnvelope).getEntry("senderid");
            if (pSender != null && pSender.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
            {
                sender = (uint)((CObjectMapInt)pSender).get();
            }
            CObjectMapValue pSenderGamertag = ((CObjectMapObject)pEnvelope).getEntry("senderGamertag");
            if (pSenderGamertag != null && pSenderGamertag.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING)
            {
                senderGamertag = ((CObjectMapString)pSenderGamertag).get();
            }
            CObjectMapValue pType = ((CObjectMapObject)pEnvelope).getEntry("type");
            if (pType != null && pType.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
            {
                msgType = (uint)((CObjectMapInt)pType).get();
            }
            CObjectMapValue pRecipient = ((CObjectMapObject)pEnvelope).getEntry("recipientid");
            if (pRecipient != null && pRecipient.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_INT)
            {
                recipient = (uint)((CObjectMapInt)pRecipient).get();
            }
            CObjectMapValue pMessageVal = ((CObjectMapObject)pEnvelope).getEntry("message");

            if (pMessageVal != null && pMessageVal.getType() == CObjectMapValue.CObjectMapType.COM_TYPE_STRING)
            {
                CStrWChar pMessageStr = ((CObjectMapString)pMessageVal).get();
                CStrWChar msgString = new CStrWChar();

                // the messages are double quoted, and the qoutes are escaped, need to unescape them
                int findIndex = 0;
                // When the payload holds no escaped quote it is used as is. Otherwise it is
                // rebuilt from substrings cut around each occurrence, starting past position 0
                // when an occurrence sits there.
                int findRet = pMessageStr.Find("\\\"\0", findIndex);
                if (findRet < 0)
                {
                    msgString = pMessageStr;
                }
                else
                {
                    if (findRet == 0)
                    {
                        findIndex = 1;
                        findRet = pMessageStr.Find("\\\"\0", findIndex);
                    }
                    while (findRet >= 0)
                    {
                        msgString += pMessageStr.GetSubString(findIndex, findRet - 1);
                        findIndex = findRet + 1;
                        findRet = pMessageStr.Find("\\\"\0", findIndex + 1);
                    }
                    msgString += pMessageStr.GetSubString(findIndex, pMessageStr.GetLength() - 1);
                }

                switch (msgType)
                {
                    case 40:
                    case 41:
                    case 100:
                    case 300:
                        {
                            pMsg = CNGSMessageJSONBase.CreateFromString(msgString);
                            pMsg.Init(msgId, msgType, sender, recipient, senderGamertag, msgString);
                        }
                        break;

                    case 11:
                    case 20:
                        {
                            pMsg = new CNGSFromServerMessage();
                            pMsg.Init(msgId, msgType, sender, recipient, senderGamertag, msgString);
                        }
                        break;

                    case 30:
                        {
                            // Nothing is stored for this type, so its id is acked right away and
                            // the poll handler receives null.
                            ICCore.GetInstance().LaunchURL(msgString.ToString());
                            AckMessageById(msgId);
                        }
                        break;
                    default:
                        {
                            if (msgType >= 1000)
                            {
                                pMsg = new CNGSFromServerMessage();
                                pMsg.Init(msgId, msgType, sender, recipient, senderGamertag, msgString);
                            }
                            else
                            {
                                AckMessageById(msgId);
                            }

                        }
                        break;
                }
            }
        }

        return pMsg;
    }


    private int m_numMessagesToProcess;
    /// <summary>
    /// Number of ack-list entries in the batch currently sent to the server; 0 means no batch is in
    /// flight, which AckMessages requires before it sends another.
    /// </summary>
    private int m_msgCountBeingAcked;
    /// <summary>
    /// True while the saved ack file may still hold ids, so a confirmed batch must rewrite it.
    /// </summary>
    private bool m_needToClearMessagesFromFS;

    public int GetNumMessagesToProcess()
    {
        // Counts stored messages straight from the vector.
        return m_msgVector.Size();
    }

    public int GetNumMessagesToAck()
    {
        return m_msgAckVector.Size();
    }

    /// <summary>
    /// Queues the id and tries to send at once; while busy, the id waits for a later AckMessages
    /// call.
    /// </summary>
    public void AckMessageById(long msgId)
    {
        m_msgAckVector.Add(msgId);
        if (!isBusy())
        {
            AckMessages();
        }
    }

    /// <summary>
    /// Sends the whole ack list as one batch, but only when not busy, the local user is valid, no
    /// batch is in flight and the list is non-empty. The batch size is recorded so the response
    /// handler removes only those entries. On a failed send it is reset to 0 so the ids stay
    /// queued. A sent request counts as an outstanding read.
    /// </summary>
    public uint AckMessages()
    {
        int requestID = 0;

        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

        if (!isBusy() && localUser != null && localUser.isValid() && m_msgCountBeingAcked == 0 && m_msgAckVector.Size() > 0)
        {
            m_msgCountBeingAcked = m_msgAckVector.Size();

            requestID = (int)AcknowledgeMessageList(GetObjectMapRepresentationOfIdList(m_msgAckVector));
            if (requestID > 0)
            {
                m_msgCountBeingAcked = m_msgAckVector.Size();
                AddReadRequestOutstanding();
            }
            else
            {
                m_msgCountBeingAcked = 0;
            }

        }

        return (uint)requestID;
    }

    /// <summary>
    /// Builds the ack request from the header, the id array and the user object, and routes the
    /// reply to HandleAcknowledgeEnvelopesFromServerResponse. Returns 0 without sending when busy
    /// or when there is no valid local user.
    /// </summary>
    public uint AcknowledgeMessageList(CObjectMapArray pAckList)
    {
        int requestId = 0;
        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

        if (!isBusy() && localUser != null && localUser.isValid())
        {
            CObjectMapObject messageObject = new CObjectMapObject();

            InsertHeaderIntoMessageObject(messageObject, "message ack", false);

            messageObject.addEntry("messages", pAckList);
            messageObject.addEntry("user", localUser.GetUserObject());

            CNGSFromServerMessageQFunctor pFunctor = new CNGSFromServerMessageQFunctor(this, new CNGSFromServerMessageQFunctor.ResponseHandler(HandleAcknowledgeEnvelopesFromServerResponse));

            requestId = (int)SendMessageObjectToServer(messageObject, "resources/message/ack", pFunctor);
        }

        return (uint)requestId;
    }

    /// <summary>
    /// Applies only the first stored message of envelope type 300, and only for a user
    /// authenticated on the network checked below. Returns whether Apply succeeded, and false when
    /// no such message exists.
    /// </summary>
    public bool ProcessPromptMessages()
    {
        bool bSuccess = false;

        CNGSLocalUser localUser = CNGS.GetInstance().GetLocalUser();

        if (localUser != null && localUser.isAuthenticated((int)eSocialNetworkType.SOCIAL_NETWORK_ZENMETOR))
        {
            CVector<long> msgVect = new CVector<long>();

            int numMessages = GetAllMessagesByUserAndType(msgVect, 0, 300);

            if (numMessages > 0)
            {
                CNGSFromServerMessage pMessage = GetMessageById(msgVect[0]);
                bSuccess = pMessage.Apply();
            }
        }

        return bSuccess;

    }

}//CNGSFromServerMessageQ
