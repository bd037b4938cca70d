using com.zenmetor.shared;

/// <summary>
/// This is a manager to work around GServe lack of a queue for message sharing for social networks
/// Right now the way they send requests is they add them to the queue when the function is called. What I noticed that happens is that they will then try to post all of them at the same time instead if waiting for the completion of an existing message post
/// Facebook is particularly picky with this, when two fb request aren't sent at the same time it counts it as a new conversation, however a fb request post when one is already in progress shows up in the same conversation
/// Right now it's not quite a queue: a message is only posted once no other post is in progress
/// </summary>
public class CGServeMessageManager
{
    // getPostConnectionState value of a network whose post is still running, its waiting state.
    private enum ePostConnectionState { PCS_IN_PROGRESS = CNGSSocialInterface.CNGSSocialInterfaceState.INTERFACE_STATE_WAITING }

    /// <summary>
    /// Holds one queued post: the message and the network it goes to.
    /// </summary>
    class MessageItem
    {
        public CNGSSocialMessage msg;
        public eSocialNetworkType sn;

        public MessageItem()
        {
        }

        public MessageItem(MessageItem src)
        {
            msg = src.msg;
            sn = src.sn;
        }
    }

    private CVector<MessageItem> m_msgQueue = new CVector<MessageItem>();

	public CGServeMessageManager() 
    {
	}
	
	public virtual void Dispose() 
    {
	}
	
	/// <summary>
	/// Only the head of the queue is looked at, and at most one message is posted per update. It is
	/// posted only when that network has no post in progress, so one busy network also holds back
	/// messages queued behind it for other networks.
	/// </summary>
	public void HandleUpdate()             
    {
        if (m_msgQueue.Size() > 0)
        {
            MessageItem item = m_msgQueue.FirstElement();
            CNGSSocialInterface socialIface = CNGS_Platform.GetInstance().getSocialInterface((int) item.sn);
            if (socialIface.getPostConnectionState() != (int)ePostConnectionState.PCS_IN_PROGRESS)
            {
                socialIface.postMessage(item.msg);
                m_msgQueue.RemoveAt(0);
            }
        }
    }
	
	public void AddMessage(CNGSSocialMessage msg, eSocialNetworkType snType)
    {
        MessageItem item = new MessageItem();
        item.msg = msg;
        item.sn = snType;
        // The queue stores a copy of the item, though the message object inside is shared with the
        // caller.
        m_msgQueue.Add(new MessageItem(item));
    }
}
