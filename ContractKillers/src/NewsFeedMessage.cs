// CNewsFeedManager
using System;
using System.Linq;
using com.zenmetor.shared;

/// <summary>
/// Base record for every news entry; type selects how the entry is read, and bWasRead starts false
/// until MarkAllMessagesAsRead sets it.
/// </summary>
public class SMessage
{
	public ENewsType type;
	public int senderId;
	public bool bWasRead;
	public SMessage ()
    {
        bWasRead = false;
    }
}

/// <summary>
/// Carries a text body and is used for both targetted and guild-invite news; isKiller is set only
/// for the targetted kind.
/// </summary>
public class STargettedMessage : SMessage
{
	public bool isKiller;
    public CStrWChar MessageString = new CStrWChar ();
}

/// <summary>
/// Shared by mission invites, challenge invites, challenge responses and friend-completed-challenge
/// news; not every add method fills every field, and unset ints and bools keep their defaults of 0
/// and false.
/// </summary>
public class SMissionInviteMessage : SMessage
{
	public int missionId;
	public bool isNotificationShown;
	public int gserv_message_id;
}

/// <summary>
/// Used for both friend-joined and friend-invited news, which are told apart only by type.
/// </summary>
public class SFriendJoinedGameMessage : SMessage
{
    public CStrWChar friend_name = new CStrWChar ();
}

public class SGiftReceivedMessage : SMessage
{
	public int gserv_message_id;
	public bool isNotificationShown;
	public int item_id;
}

/// <summary>
/// Filled only by AddServerAwardMessage, which leaves senderId at 0.
/// </summary>
public class SServerAwardMessage : SMessage
{
    public CStrWChar MessageString = new CStrWChar ();
	public int money;
	public int credits;
	public int xp;
	public int item_id;
	public int gserv_message_id;
}

public class CNewsFeedManager
{
	// member variables
    private CVector<SMessage> m_news = new CVector<SMessage> ();
	/// <summary>
	/// The placeholder currently tracked, or null; only the latest one made by AddEmptyNewsMessage
	/// is kept here, so calling that twice leaves the earlier placeholder in m_news where
	/// RemoveEmptyNewsMessage no longer reaches it.
	/// </summary>
	private SMessage m_emptyMessage;

    // Public members

    public void Dispose ()
    {
        DGHelper.SAFE_DELETE_VECTOR<SMessage> ( ref m_news );
    }

    /// <summary>
    /// The text is taken by ref but only assigned to the message; the caller's variable is not
    /// changed.
    /// </summary>
    public void AddTargettedMessage ( int senderId, ref CStrWChar MessageString, bool isKiller )
    {
        STargettedMessage message = new STargettedMessage ();
        message.type = ENewsType.MESSAGE_TYPE_TARGETTED;
        message.senderId = senderId;
        message.isKiller = isKiller;
        message.MessageString = MessageString;
        m_news.AddElement ( message );
        // Every add method except AddEmptyNewsMessage ends this way, so the tracked placeholder is
        // dropped as soon as real news arrives; the new message is appended first, and that append
        // is not undone.
        RemoveEmptyNewsMessage ();
    }
    public void AddMissionInviteMessage ( int senderId, int missionInvite )
    {
        SMissionInviteMessage message = new SMissionInviteMessage ();
        message.type = ENewsType.MESSAGE_TYPE_MISSION_INVITE;
        message.senderId = senderId;
        message.missionId = missionInvite;
        message.isNotificationShown = false;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }
    public void AddFriendJoinedGame ( CStrWChar name )
    {
        SFriendJoinedGameMessage message = new SFriendJoinedGameMessage ();
        message.type = ENewsType.MESSAGE_TYPE_FRIEND_JOINED_GAME;
        message.friend_name = name;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }
    public void AddFriendInvitedToGame ( CStrWChar name )
    {
        SFriendJoinedGameMessage message = new SFriendJoinedGameMessage ();
        message.type = ENewsType.MESSAGE_TYPE_FRIEND_INVITED_TO_GAME;
        message.friend_name = name;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }

    public void AddGiftReceivedMessage ( int senderId, int item_id, int gserv_msg_id )
    {
        SGiftReceivedMessage message = new SGiftReceivedMessage ();
        message.type = ENewsType.MESSAGE_TYPE_GIFT_RECEIVED;
        message.gserv_message_id = gserv_msg_id;
        message.item_id = item_id;
        message.senderId = senderId;
        message.isNotificationShown = false;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }
    public void AddServerAwardMessage ( CStrWChar MessageString, int money, int credits, int xp, int item_id, int gserv_msg_id )
    {
        SServerAwardMessage message = new SServerAwardMessage ();
        message.type = ENewsType.MESSAGE_TYPE_SERVER_AWARD_RECEIVED;
        message.money = money;
        message.credits = credits;
        message.item_id = item_id;
        message.xp = xp;
        message.MessageString = MessageString;
        message.gserv_message_id = gserv_msg_id;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }
    public void AddGuildInviteMessage ( int senderId, ref CStrWChar MessageString )
    {
        STargettedMessage message = new STargettedMessage ();
        message.type = ENewsType.MESSAGE_TYPE_GUILD_INVITE;
        message.senderId = senderId;
        message.MessageString = MessageString;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }
    /// <summary>
    /// Only type and sender are stored; the accepted flag picks between the two response types.
    /// </summary>
    public void AddGuildInviteResponseMessage ( int senderId, bool accepted )
    {
        SMessage message = new SMessage ();
        if ( accepted ) {
		    message.type = ENewsType.MESSAGE_TYPE_GUILD_INVITE_ACCEPTED;
	    }
	    else {
		    message.type = ENewsType.MESSAGE_TYPE_GUILD_INVITE_DECLINED;
	    }
        message.senderId = senderId;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }
    /// <summary>
    /// isNotificationShown is not set here and stays false from its default.
    /// </summary>
    public void AddChallengeInviteMessage ( int senderId, int mission_id, int gserv_msg_id )
    {
	    SMissionInviteMessage message = new SMissionInviteMessage ();
	    message.type = ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE;
	    message.senderId = senderId;
	    message.gserv_message_id = gserv_msg_id;
	    message.missionId = mission_id;
        m_news.AddElement ( message );
	    RemoveEmptyNewsMessage ();
    }
    /// <summary>
    /// No server message id is stored, so gserv_message_id stays 0.
    /// </summary>
    public void AddChallengeResponseMessage ( int senderId, int mission_id, bool accepted )
    {
        SMissionInviteMessage message = new SMissionInviteMessage ();
        if ( accepted ) {
            message.type = ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE_ACCEPTED;
        }
        else {
            message.type = ENewsType.MESSAGE_TYPE_CHALLENGE_INVITE_DECLINED;
        }
        message.senderId = senderId;
        message.missionId = mission_id;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }
    public void AddFriendCompletedChallengeMessage ( int senderId, int missionid, ref CStrWChar MessageString, int gserv_msg_id )
    {
        SMissionInviteMessage message = new SMissionInviteMessage ();
        message.type = ENewsType.MESSAGE_TYPE_FRIEND_COMPLETED_CHALLENGE;
        message.senderId = senderId;
        message.missionId = missionid;
        message.gserv_message_id = gserv_msg_id;
        m_news.AddElement ( message );
        RemoveEmptyNewsMessage ();
    }
    public void AddEmptyNewsMessage ()
    {
        // Each call creates a fresh placeholder and appends it at the end of the feed.
        m_emptyMessage = new SMessage ();
        m_emptyMessage.type = ENewsType.MESSAGE_TYPE_EMPTY;
        m_news.AddElement ( m_emptyMessage );
    }
    public void RemoveEmptyNewsMessage ()
    {
        // Does nothing when no placeholder is tracked, so the calls made by every add method after
        // the first do nothing.
        if ( m_emptyMessage != null ) {
            RemoveMessage ( m_emptyMessage );
            m_emptyMessage = null;
        }
    }
    public void MarkAllMessagesAsRead ()
    {
	    // Marks every entry, the placeholder included.
	    for ( int count = m_news.Size (), i = 0; i < count; i++ ) {
		    m_news [ i ].bWasRead = true;
	    }
    }
    public void RemoveMessage ( SMessage pNews )
    {
        // Messages not in the feed are ignored; otherwise the first match found by IndexOf is
        // removed.
        if ( m_news.Contains ( pNews ) ) {
            m_news.RemoveElementAt ( m_news.IndexOf ( pNews ) );
        }
    }
    public int GetNewsCount ()
    {
        return m_news.Size ();
    }
    public int GetUnreadNonEmptyMessageCount ()
    {
        int count = 0;
        for ( int i = 0; i < m_news.Size (); i++ ) {
            // The placeholder is excluded: with three entries where one is read and one is the
            // placeholder, the result is 1.
            if ( !m_news [ i ].bWasRead && m_news [ i ].type != ENewsType.MESSAGE_TYPE_EMPTY ) {
                count++;
            }
        }
        return count;
    }
    public int GetUnreadNonEmptyMessageCount ( ENewsType type )
    {
        int count = 0;
        for ( int i = 0; i < m_news.Size (); i++ ) {
            // Passing MESSAGE_TYPE_EMPTY always yields 0, since the two type tests then contradict
            // each other.
            if ( !m_news [ i ].bWasRead && m_news [ i ].type != ENewsType.MESSAGE_TYPE_EMPTY && m_news [ i ].type == type ) {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// Unlike the unread counters, this counts read entries and the placeholder too.
    /// </summary>
    public int GetNewsCount ( ENewsType type )
    {
        int result = 0;
        for ( int i = 0; i < m_news.Size (); i++ ) {
            if ( m_news [ i ].type == type ) {
                result++;
            }
        }
        return result;
    }
    public int GetNewsByType ( ENewsType type, ref CVector<SMessage> news )
    {
        // Appends matches to the caller's vector without clearing it and returns that vector's
        // full size: if it already held 2 entries and 3 news items match, the result is 5.
        for ( int i = 0; i < GetNewsCount (); i++ ) {
            SMessage message = GetNewsAt ( i );
            if ( message.type == type ) {
                news.AddElement ( message );
            }
        }
        return news.Size ();
    }
    public SMessage GetNewsAt ( int idx )
    {
        // The assertion checks only that idx is below the current count.
        GlobalFunctions.ASSERT ( m_news.Size () > idx, "Trying to reqest frong news" );
        return m_news.ElementAt ( idx );
    }
};
