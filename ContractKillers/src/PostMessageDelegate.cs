/*
 * Base for offer actions that post one message through a social network's interface. PostMessage
 * reads the stored message and link fields and sends them to m_inviteeSNID on the network
 * m_inviteeSNType. It then marks the delegate busy, and handlePostMessage clears the flag when the
 * result arrives.
 */
using com.zenmetor.shared;

public abstract class PostMessageDelegate : COfferDelegate
{
    /// <summary>
    /// Marks m_inviteeSNType as holding no invitee.
    /// </summary>
    public int INVALID = -1;
	public CStrWChar m_message;
	public CStrWChar m_link;
	public CStrWChar m_linkDescription;
	public CStrWChar m_imageURL;
	public CStrWChar m_linkName;
	public CStrWChar m_linkCaption;
	public CStrWChar m_privacyStr;
	public CStrWChar m_inviteeSNID;
	public int m_inviteeSNType;
	public bool m_busy;

    public PostMessageDelegate()
    {
		m_busy = false;
        m_inviteeSNType = INVALID;
    }

    public virtual bool isBusy()
    {
        return m_busy;
    }

    /// <summary>
    /// Every string field except m_inviteeSNID must be non-null before this call, because GetLength
    /// is called on each one. Empty fields are passed to the social interface as null.
    /// </summary>
    public void PostMessage()
	{
		if (!isBusy())
		{
			CNGSSocialInterface socialInterface = CNGS_Platform.GetInstance().getSocialInterface(m_inviteeSNType);
			CStrWChar tempMessage = (m_message.GetLength() == 0) ? null : m_message;
			CStrWChar tempLink = (m_link.GetLength() == 0) ? null : m_link;
			CStrWChar tempLinkDescription = (m_linkDescription.GetLength() == 0) ? null : m_linkDescription;
			CStrWChar tempImageURL = (m_imageURL.GetLength() == 0) ? null : m_imageURL;
			CStrWChar tempLinkName = (m_linkName.GetLength() == 0) ? null : m_linkName;
			CStrWChar tempLinkCaption = (m_linkCaption.GetLength() == 0) ? null : m_linkCaption;
			CStrWChar tempPrivacyString = (m_privacyStr.GetLength() == 0) ? null : m_privacyStr;
            socialInterface.postMessage(tempMessage, m_inviteeSNID, tempLink, tempLinkName, tempLinkCaption, tempLinkDescription, tempImageURL, tempPrivacyString);
			// The busy flag stays set until handlePostMessage runs, and while it is set, further
			// calls to PostMessage do nothing.
			m_busy = true;
		}
	}
    virtual public void handlePostMessage(bool success)
	{
		m_busy = false;
	}
}
