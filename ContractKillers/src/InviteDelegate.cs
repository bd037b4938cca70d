/*
 * Sends social-network invitations for an invite offer. queueInvite adds candidates to the
 * selected offer's list of potential invitees. execute starts a run, and sendNextInvite takes
 * invitees from that list one by one, setting state 4 and calling PostMessage. Each
 * handlePostMessage callback records a success and moves to the next invitee. When the list is
 * empty, state returns to 1 and the offer manager gets kind 1, the status, and the count of
 * successful invitations.
 */
using com.zenmetor.shared;

public class InviteDelegate : PostMessageDelegate
{
    public CInviteOffer m_selectedOffer;
    
	/// <summary>
	/// The number of invitees accepted by queueInvite since the last execute; execute refuses to
	/// start while it is 0.
	/// </summary>
	int m_numInvitees;
	int m_numSuccesfullInvitations;

    public InviteDelegate()
    {
        // State starts at 0. In that state isBusy reports true and queueInvite returns 10 until
        // m_state becomes 1 or 2.
        m_state = 0;
        m_selectedOffer = null;

        m_offerDataSetSelected = new CInviteOfferDataSetSelected();
    }

	public void Dispose()
	{
	}
	public override int execute()
	{
		if (isBusy())
		{
			return 3;
		}
		// With nothing queued, execute returns 6 and leaves all state unchanged.
		if (m_numInvitees <= 0)
		{
			return 6;
		}
		m_state = 3;
		((CInviteOfferDataSetSelected)m_offerDataSetSelected).resetInvitees();
		m_numSuccesfullInvitations = 0;
		// The counter is cleared here. From this point the invitees come from the offer's
		// potential-invitee list, not from this count.
		m_numInvitees = 0;
		sendNextInvite();

		return 0;
	}
	public int queueInvite(int snType, CStrWChar snID, bool forceInvite)
	{
		int status = 13;
		// The checks run in order, and the first match decides the status: already playing gives
		// 9, previously invited without forceInvite gives 8, and 100 or more invitees queued on
		// that network gives 12. For example, a 101st friend on the same network gets 12.
		if (m_state == 2 || m_state == 1)
		{
			if (COfferManager.GetInstance().isAlreadyPlayingGame(snType, snID))
			{
				status = 9;
			}
			else if (!forceInvite && m_selectedOffer.wasPreviouslyInvited(snType, snID))
			{
				status = 8;
			}
			else if (m_selectedOffer.getNumQueuedInviteesInSN(snType) >= 100)
			{
				status = 12;
			}
			else
			{
				m_numInvitees++;
				m_selectedOffer.addPotentialInvitee(snType, snID);
				status = 0;
			}
		}
		else
		{
			status = 10;
		}
		return status;
	}
	public int unqueueInvite(int snType, CStrWChar snID)
	{
		m_selectedOffer.removePotentialInvitee(snType, snID);
		return 0;
	}
    public override void handlePostMessage(bool success)
	{
		m_busy = false;

		// Callbacks that arrive outside state 4 only clear the busy flag.
		if (4 == m_state)
		{
			if (success)
			{
				((CInviteOfferDataSetSelected)m_offerDataSetSelected).addInvitee(m_inviteeSNType, m_inviteeSNID);
				m_selectedOffer.addPreviouslyInvitedFriend(m_inviteeSNType, m_inviteeSNID);
				m_numSuccesfullInvitations++;
			}
			// The next invitee is taken whether or not this post succeeded, so one failure does
			// not stop the run.
			sendNextInvite();
		}
	}
	public void setInviteParams(CStrWChar message, CStrWChar pLink, CStrWChar pLinkName, CStrWChar pLinkCaption, CStrWChar pLinkDescription, CStrWChar pImageUrl, CStrWChar pPrivacyStr)
	{
		// Null arguments are stored as empty strings. PostMessage calls GetLength on these fields
		// and turns empty values back into null.
		m_linkName = (pLinkName == null) ? "" : pLinkName;
		m_linkCaption = (pLinkCaption == null) ? "" : pLinkCaption;
		m_message = (message == null) ? "" : message;
		m_link = (pLink == null) ? "" : pLink;
		m_linkDescription = (pLinkDescription == null) ? "" : pLinkDescription;
		m_imageURL = (pImageUrl == null) ? "" : pImageUrl;
		m_privacyStr = (pPrivacyStr == null) ? "" : pPrivacyStr;
	}

    public override bool isBusy()
    {
        if (m_state == 1 && !m_busy)
        {
            return false;
        }
        return true;
    }
    private void sendNextInvite()
	{
		m_inviteeSNType = m_selectedOffer.getPotentialInvitee(ref m_inviteeSNID);
        if (m_inviteeSNType != INVALID)
		{
			m_state = 4;
			PostMessage();
		}
		else
		{
			m_state = 1;
			int status = 0;
			// A run in which no invitation succeeded is reported with status 7; otherwise the
			// status is 0.
			if (m_numSuccesfullInvitations <= 0)
			{
				status = 7;
			}
			COfferManager.GetInstance().finishedExecuting(1, status, m_numSuccesfullInvitations);
		}
	}
}
