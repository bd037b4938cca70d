/*
 * Shows a news feed entry inviting the player into a guild, with accept and ignore buttons. The
 * constructor stores the sender, looks the sender up in the friend list for a nickname, and scans
 * the server message queue for the message that matches the sender and text, keeping its id. That
 * id is used later to remove the notification. All three invite commands reply to the sender,
 * remove the notification and the news feed entry, and close the window.
 */
using com.zenmetor.shared;

public class CGuildInviteNewsWindow : Window
{
    public CGuildInviteNewsWindow(STargettedMessage message)
        : base(false)
    {
        m_senderId = message.senderId;
        m_pMessage = message;
        CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
        // Null when the sender is not in the friend list; the text then formats with an empty
        // nickname.
        m_pSender = friends.findRemoteUserByID(m_senderId);

        //find current gserv id
        CNGSLocalUser local_user = CNGS.GetInstance().GetLocalUser();
        CNGSFromServerMessageQ msg_q = local_user.GetMessageQueue();

        CVector<long> msgIds = new CVector<long>();
        // Fills msgIds with the ids the queue returns for these arguments; only sender and text
        // are checked below.
        msg_q.GetAllMessagesByUserAndType(msgIds, 0, 0, CNGSFromServerMessage.CNGS_MSG_SUBTYPE.IGNORED);
        for (int msgIdIndex = 0; msgIdIndex < msgIds.Size(); ++msgIdIndex)
        {
            CNGSFromServerMessage msg = msg_q.GetMessageById(msgIds[msgIdIndex]);
            if (msg != null &&
                msg.GetSender() == message.senderId &&
                msg.GetMessageText() == message.MessageString)
            {
                // The loop does not break, so the last matching message wins. With no match, the
                // id keeps its default of 0. The long id is narrowed to int.
                m_gserv_message_id = (int)msg.GetId();
            }
        }

        CreateUserInterface();
    }

    public void CreateUserInterface()
    {
        // Height follows the content, so the entry sizes to its text and buttons.
        SetHeightByContent(0, 0);

        XString sender_nickname = new XString();
        if (m_pSender != null)
        {
            sender_nickname = m_pSender.GetNickName().ToString();
        }

        XString fullMessage = XString.Format(ResString("IDS_YOU_ARE_INVITED_INTO_GUILD"), sender_nickname.ToChar());

        // first row - message text
        TextWindow text_window = new TextWindow(fullMessage, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        text_window.SetAlign(Window.EJust.JUST_CENTER);
        // Text, accept and ignore sit in columns 0, 1 and 2 of a single row.
        AddToFront(text_window, 0, 0);

        // accept button
        StretchImageButton accept_button = new StretchImageButton(ResString("IDS_DIALOG_BUTTON_ACCEPT"),
                                                                  "IDB_HUD_TRANSPARENT_BLACK_LEFT",
                                                                  "IDB_HUD_TRANSPARENT_BLACK_TILE",
                                                                  "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
        accept_button.SetAlign(Window.EJust.JUST_CENTER);
        // Pressing the button raises this command, with no parameters, to OnCommand.
        accept_button.setCommand(CMD_INVITE_TO_GUILD_ACCEPT, null);
        AddToFront(accept_button, 1, 0);

        // ignore button
        StretchImageButton ignore_button = new StretchImageButton(ResString("IDS_DIALOG_BUTTON_IGNORE"),
                                                                  "IDB_HUD_TRANSPARENT_BLACK_LEFT",
                                                                  "IDB_HUD_TRANSPARENT_BLACK_TILE",
                                                                  "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
        ignore_button.SetAlign(Window.EJust.JUST_CENTER);
        ignore_button.setCommand(CMD_INVITE_TO_GUILD_IGNORE, null);
        AddToFront(ignore_button, 2, 0); 
    }

    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            // Ignore, accept and dismiss all run the same code. Accept replies 1006 (accepted),
            // the others 1007 (declined); each logs the same analytics call.
            case CMD_INVITE_TO_GUILD_IGNORE:
            case CMD_INVITE_TO_GUILD_ACCEPT:
            case CMD_INVITE_TO_GUILD_DISMISS:
                {
                    CNGSRemoteUserList friendList = CNGS.GetInstance().GetLocalUser().getFriendList();
                    // The reply goes only to friends whose client id matches; a sender missing
                    // from the list gets no reply, but the entry is still removed and closed.
                    for (int index = 0; index < friendList.size(); ++index)
                    {
                        CNGSRemoteUser user = friendList.getElementAt(index);

                        if (user.GetClientID() == m_senderId)
                        {
                            CObjectMapString message_data = new CObjectMapString(new CStrWChar("gid"));
                            // Sent with GUILD_INVITE_REPLY_LIFETIME and a payload built from the
                            // string "gid".
                            user.SendMessage(message_data, GUILD_INVITE_REPLY_LIFETIME, e.m_cmd == CMD_INVITE_TO_GUILD_ACCEPT ? SERVER_MSG_GUILD_INVITE_ACCEPT : SERVER_MSG_GUILD_INVITE_DECLINE, false, null);
                            CNGS.GetInstance().GetLocalUser().getNotificationHandler().RemoveGameSpecificMessage(m_gserv_message_id);

                            // send analytics
                            CGameAnalytics.logAssassinsInviteDeclined(m_senderId);
                        }
                    }

                    CNewsFeedManager feedManager = App.NewsFeedManager();
                    feedManager.RemoveMessage(m_pMessage);

                    Close();
                    // Cleared after the window closes, so the command is treated as handled.
                    e.Clear();
                }
                break;
        }
    }

    private const uint CMD_INVITE_TO_GUILD_ACCEPT = 2100762434;
    private const uint CMD_INVITE_TO_GUILD_IGNORE = 224468940;
    private const uint CMD_INVITE_TO_GUILD_DISMISS = 2535475076;
    /// <summary>
    /// Lifetime value passed with every reply message.
    /// </summary>
    private const uint GUILD_INVITE_REPLY_LIFETIME = 604800;
    private const long SERVER_MSG_GUILD_INVITE_ACCEPT = 1006;
    private const long SERVER_MSG_GUILD_INVITE_DECLINE = 1007;

    private int m_senderId;
    private CNGSRemoteUser m_pSender = null;
    private STargettedMessage m_pMessage;
    /// <summary>
    /// Stays 0 when no queue message matched in the constructor.
    /// </summary>
    private int m_gserv_message_id;
}
