using System;
using System.Linq;
using System.Collections.Generic;
using LinkList = com.zenmetor.shared.CLinkList;
using LinkListNode = com.zenmetor.shared.CLinkListNode;

public class CNGSServerRequest
{
	private const ulong kTimeout = 30000;
	private const string cszPut = "PUT ";

	public enum ErrorCode
	{
		CNGS_REQUEST_ERRCODE_NO_ERROR = 0,
		CNGS_REQUEST_ERRCODE_CANCELLED = -1,
		CNGS_REQUEST_ERRCODE_TIMEOUT = -2
	};

	public CNGSServerRequest(
			string serverURL,
			CObjectMap pRequest,
			CNGSServerRequestFunctor pCallbackFunctor,
			bool deferred = false,
			bool forgetMessageOnShutdown = true)
	{
		m_server = new CNetMessageServer(serverURL);
		m_pRequest = pRequest;
		m_forgetMessageOnShutdown = forgetMessageOnShutdown;
		m_pCallbackFunctor = pCallbackFunctor;
		m_hasMessageBeenQueued = false;

		if (!deferred)
		{
			Send();
		}
	}

	public virtual void Dispose()
	{
		//cancel the message if you want
		if (m_forgetMessageOnShutdown)
		{
			// When the queue refuses the cancel, the cancelled callback still runs so the caller
			// is told; a callback that has already fired is skipped because the functor is nulled.
			if (!CancelMessage())
				OnCommandCancelled();
		}
	}

	public uint Send()
	{
		// Sending twice is a no-op that returns 0, so a deferred request can be sent once on
		// demand.
		if (m_hasMessageBeenQueued)
			return 0;

		m_server.setEncoding(CNetMessageServer.EncodingType.ENCODING_JSON);
		m_server.setTransport(CNetMessageServer.TransportType.TRANSPORT_TCP);
		m_server.setMethod(CNetMessageServer.MethodType.METHOD_PUT);

		//queue up the request
		m_messageID = CNetMessageQueue_gServe.GetInstance().queueMessage(m_pRequest, m_server, CNGSConst.NGS_MESSAGE_PRIORITY, true, false);
		ms_mostRecentMessage = m_messageID;

		//queue it up in our local queue so we can churn it later
		CNGSServerRequest.QueueServerRequest(this);
		CNetMessageQueue_gServe.GetInstance().flush(ref m_server);

		m_hasMessageBeenQueued = true;

		// A negative timer is raised to 0 before counting starts.
		if (ms_timer < 0)
			ms_timer = 0;

		return m_messageID;
	}

  public void OnCommandTimeout()
  {
    //the client request is timing out, notify the functor
    if (m_pCallbackFunctor != null)
    {
      m_pCallbackFunctor.setErrorCode((int)CNGSServerRequest.ErrorCode.CNGS_REQUEST_ERRCODE_TIMEOUT);

      m_pCallbackFunctor.requestTimeoutCallback(m_pRequest);
      // The functor is dropped after its first notification, so each request reports at most one
      // of complete, timeout or cancel.
      m_pCallbackFunctor = null;
    }
  }

	public void OnCommandCancelled()
	{
		if (m_pCallbackFunctor != null)
		{
			m_pCallbackFunctor.setErrorCode((int)CNGSServerRequest.ErrorCode.CNGS_REQUEST_ERRCODE_CANCELLED);

			m_pCallbackFunctor.requestCancelledCallback(m_pRequest);
			m_pCallbackFunctor = null;
		}
	}

	public void OnCommandCompleted(CObjectMap pMessageToProcess)
	{
		//the message is complete, notify the functor
		if (m_pCallbackFunctor != null)
		{
			m_pCallbackFunctor.requestCompleteCallback(pMessageToProcess);
			m_pCallbackFunctor = null;
		}
	}

	/// <summary>
	/// Drives the shared queue, then delivers finished replies; requests time out as a batch, not
	/// one by one, on one shared timer.
	/// </summary>
	public static void HandleUpdate(int timeElapsedMS)
	{
		CNetMessageQueue_gServe.GetInstance().HandleUpdate(timeElapsedMS);

		//check to see if any of the frontdoor messages are complete
		CObjectMap pMessageToProcess = null;
		CNGSServerRequest serverRequest = null;

		// Walks every pending request each frame; the next node is read before any work so the
		// current node can be removed safely.
		for (LinkListNode current = ms_ServerRequestsTable.GetHead(); current != null; )
		{
			serverRequest = (CNGSServerRequest)current.GetData();
			current = current.GetNext();

			if (CNetMessageQueue_gServe.GetInstance().fetchMessage(ref pMessageToProcess, serverRequest.m_messageID))
			{
				if (pMessageToProcess != null)
				{
					//remove it from our queued list
					RemoveMessageIDFromQueuedList(pMessageToProcess.sequenceId);

					// The completion callback runs before Dispose, so a cancel triggered by
					// Dispose finds no functor and gives no second callback.
					serverRequest.OnCommandCompleted(pMessageToProcess);
					serverRequest.Dispose();
					serverRequest = null;

					// Stops early once the table is empty, because completion and Dispose can
					// remove more than one entry.
					if (ms_ServerRequestsTable.Size() == 0)
						break;
				}

				// Any fetched reply, even a null one, counts as activity and restarts the timeout.
				ms_timer = 0;
			}
		}

		//any messages waiting?
		if (AreNetworkMessagesWaitingForProcessing())
		{
			// One timer covers every pending request and is reset to 0 whenever any reply is
			// fetched, so 30000 ms means 30 s with no reply at all.
			ms_timer += timeElapsedMS;
			if ((ulong)ms_timer >= kTimeout)
			{
				// Every pending request gets the timeout callback; the list is copied first so
				// callbacks and removals cannot disturb the walk. Requests that the callbacks send
				// stay queued, on the restarted timer.
				List<CNGSServerRequest> timedOutRequests = new List<CNGSServerRequest>();
				for (LinkListNode node = ms_ServerRequestsTable.GetHead(); node != null; node = node.GetNext())
					timedOutRequests.Add((CNGSServerRequest)node.GetData());

				foreach (CNGSServerRequest timedOut in timedOutRequests)
				{
					//remove it from our queued list
					RemoveMessageIDFromQueuedList(timedOut.m_messageID);

					//do it
					timedOut.OnCommandTimeout();

					timedOut.Dispose();
				}

				//reset the timer
				ms_timer = 0;
			}
			else
			{
				CNetMessageQueue_gServe.GetInstance().flush(CNGSConst.NGS_MESSAGE_PRIORITY);
			}
		}
	}

	/// <summary>
	/// Callbacks are detached before the table is emptied, so nothing is notified for the dropped
	/// requests.
	/// </summary>
	public static void ClearAllMessages()
	{
		//basically go through but null out all the callbacks so things don't get corrupted when we reset
		for (LinkListNode current = ms_ServerRequestsTable.GetHead(); current != null; current = current.GetNext())
		{
			CNGSServerRequest serverRequest = (CNGSServerRequest)current.GetData();
			serverRequest.m_pCallbackFunctor = null;
		}

		ms_ServerRequestsTable.RemoveAll();
	}

	//removes the FrontDoor messages that are out there turning....
	//this only removes them from the table, and can be used for an emergency
	public static void DeleteAll()
	{
		//kill off the old stuff
		ms_ServerRequestsTable.RemoveAll();
	}

	public bool CancelMessage()
	{
		//doing delete should cancel the message
		bool cancelled = CNetMessageQueue_gServe.GetInstance().cancelMessage(MessageID());

		if (cancelled)
			OnCommandCancelled();

		return cancelled;
	}

	public static void QueueServerRequest(CNGSServerRequest pServerRequest)
	{
		//just stuff it in the back
		LinkListNode pNodeToInsert = new LinkListNode();
		ms_ServerRequestsTable.InsertAtEnd(pNodeToInsert, pServerRequest);
	}

	//searching the list for a list node that has the given NGSServerRequest object with this ID
	public static bool isServerRequestWeWant(LinkListNode pNode, System.Object pKey)
	{
		// The key must be a boxed uint; any other type throws on unboxing.
		uint idToFind = (uint)pKey;

		CNGSServerRequest pServerRequest = (CNGSServerRequest)pNode.GetData();
		return (pServerRequest.MessageID() == idToFind);
	}

	public static CNGSServerRequest GetServerRequestFromQueuedList(uint id)
	{
		CNGSServerRequest pRequest = null;
		LinkListNode pNodeWeWant = ms_ServerRequestsTable.Find(ms_ServerRequestsTable.GetHead(), new com.zenmetor.shared.tfnLinkListCompareKey(isServerRequestWeWant), id);
		if (pNodeWeWant != null)
			pRequest = (CNGSServerRequest)pNodeWeWant.GetData();

		return pRequest;
	}

	public static bool RemoveMessageIDFromQueuedList(uint id)
	{
		LinkListNode pNodeWeWant = ms_ServerRequestsTable.Find(ms_ServerRequestsTable.GetHead(), new com.zenmetor.shared.tfnLinkListCompareKey(isServerRequestWeWant), id);
		if (pNodeWeWant != null)
		{
			//found it, remove it from the list
			ms_ServerRequestsTable.Remove(pNodeWeWant);
			return true;
		}

		return false;
	}

	public static bool MessageIDIsInQueuedList(uint id)
	{
		return (GetServerRequestFromQueuedList(id) != null);
	}

	/// <summary>
	/// Also true for an ID that was never queued, since only the absence of the ID is checked.
	/// </summary>
	public static bool HasMessageBeenProcessed(uint messageIDToCheck)
	{
		bool processed;

		//not in the queued list means it's been processed
		processed = !MessageIDIsInQueuedList(messageIDToCheck);

		return processed;
	}

	public static bool AreNetworkMessagesWaitingForProcessing()
	{
		return (ms_ServerRequestsTable.Size() > 0);
	}

	public uint MessageID()
	{
		return m_messageID;
	}

	/// <summary>
	/// Holds every request that has been sent and has neither finished nor been removed, in send
	/// order.
	/// </summary>
	static private LinkList ms_ServerRequestsTable = new LinkList();

	protected uint m_messageID;
	protected CObjectMap m_pRequest;
	protected CNGSServerRequestFunctor m_pCallbackFunctor;

	protected bool m_forgetMessageOnShutdown;
	protected bool m_hasMessageBeenQueued;

	protected CNetMessageServer m_server;

	protected long m_timestampOfMessage;

	static long ms_timer = 0;
	static uint ms_mostRecentMessage = 0;
};
