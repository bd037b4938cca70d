/// <summary>
/// Invite delegate states from unknown (0) through post message (4).
/// </summary>
public enum eInviteDelegateState : int
{
	UNKNOWN = 0,
	READY,
	QUEUE_INVITE,
	SEND_QUEUED_INVITATIONS,
    POST_MESSAGE
};
