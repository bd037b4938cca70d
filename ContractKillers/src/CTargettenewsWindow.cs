/*
 * Shows a news feed entry saying that a friend killed the player, or that a kill was avenged. The
 * isKiller flag chooses the server envelope type to search for, the message text, and whether
 * revenge and forgive buttons appear. Setup runs only when the sender is found in the friend list.
 * Revenge starts a targeting mission against the sender and removes the entry only if that mission
 * starts. Forgive always removes the notification and the entry and closes the window.
 */
using com.zenmetor.shared;

public class CTargettenewsWindow : Window
{
    public CTargettenewsWindow(STargettedMessage message)
        : base(false)
    {
        // Example: isKiller true searches envelope type 1001, otherwise 1004.
        int messageTypeToSearch;
        if (message.isKiller)
        {
            messageTypeToSearch = SERVER_MSG_NEWS_FEED_KILLED_REVENGE;
        }
        else
        {
            messageTypeToSearch = SERVER_MSG_NEWS_FEED_ASSASSIN_REVENGE;
        }

        CNGSRemoteUserList friendList = CNGS.GetInstance().GetLocalUser().getFriendList();
        for (int index = 0; index < friendList.size(); ++index)
        {
            CNGSRemoteUser user = friendList.getElementAt(index);
            // Fields are stored and the UI is built only for a matching friend; otherwise the
            // window has no children and the message fields keep their defaults.
            if (user.GetClientID() == message.senderId)
            {
                //find current gserv id
                CNGSLocalUser local_user = CNGS.GetInstance().GetLocalUser();
                CNGSFromServerMessageQ msg_q = local_user.GetMessageQueue();

                CVector<long> msgIds = new CVector<long>();
                msg_q.GetAllMessagesByUserAndType(msgIds, 0, 0, CNGSFromServerMessage.CNGS_MSG_SUBTYPE.IGNORED);
                for (int msgIdIndex = 0; msgIdIndex < msgIds.Size(); ++msgIdIndex)
                {
                    CNGSFromServerMessage msg = msg_q.GetMessageById(msgIds[msgIdIndex]);
                    // Unlike the guild invite window, the envelope type must match too. The last
                    // matching message wins, and the id stays 0 if none matches.
                    if (msg != null &&
                        msg.GetEnvelopeType() == messageTypeToSearch &&
                        msg.GetSender() == message.senderId &&
                        msg.GetMessageText() == message.MessageString)
                    {
                        m_gserv_message_id = (int)msg.GetId();
                    }
                }

                m_senderId = message.senderId;
                m_pMessage = message;

                CNGSRemoteUserList getFriends = CNGS.GetInstance().GetLocalUser().getFriendList();
                // A second lookup by id in the same friend list gives the remote user used for the
                // nickname.
                m_pSender = getFriends.findRemoteUserByID(m_senderId);

                // If the friend list held this client id twice, this would run twice and add a
                // second set of children.
                CreateUserInterface();
            }
        }
    }

    private void CreateUserInterface()
    {
        SetHeightByContent(0, 0);

        XString sender_nickname = new XString();
        if (m_pSender != null)
        {
            sender_nickname = m_pSender.GetNickName().ToString();
        }

        XString fullMessage = new XString();

        if (m_pMessage.isKiller)
        {
            fullMessage = XString.Format(ResString("IDS_FRIENDS_YOU_KILLED_BY_FRIEND"), sender_nickname.ToChar());
        }
        else
        {
            fullMessage = XString.Format(ResString("IDS_FRIENDS_YOU_KILLED_BY_FRIEND_AVENGED"), sender_nickname.ToChar());
        }

        // first row - message text
        TextWindow text_window = new TextWindow(fullMessage, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        text_window.SetAlign(Window.EJust.JUST_LEFT);
        AddToFront(text_window, 0, 0);
        // The text takes 60 percent of the width, and the button holder takes the other 40.
        text_window.SetPercentWidth(60, 0, 0);
        
        // Only the killed-by-friend case gets buttons; the avenged case shows only text and the
        // separator, so no command comes from it.
        if (m_pMessage.isKiller)
        {
            // revenge button
            Window button_holder = new Window(false);

            StretchImageButton revenge_btn = new StretchImageButton(ResString("IDS_REVENGE"), "IDB_HUD_TRANSPARENT_BLACK_LEFT", "IDB_HUD_TRANSPARENT_BLACK_TILE", "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
            revenge_btn.SetAlign(Window.EJust.JUST_CENTER);
            revenge_btn.setCommand(CMD_REVENGE_FROM_NEWS_FEED, null);
            // Both buttons get the same fixed, screen-adapting width, so they line up in columns 0
            // and 1 of the holder.
            revenge_btn.ForceSetWidth((int)new SScreenAdaptingConstant(90, 180, -1));
            button_holder.AddToFront(revenge_btn, 0, 0);

            // forgive button
            StretchImageButton forgive_btn = new StretchImageButton(ResString("IDS_FORGIVE"), "IDB_HUD_TRANSPARENT_BLACK_LEFT", "IDB_HUD_TRANSPARENT_BLACK_TILE", "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
            forgive_btn.SetAlign(Window.EJust.JUST_CENTER);
            forgive_btn.setCommand(CMD_FORGIVE_FROM_NEWS_FEED, null);
            forgive_btn.ForceSetWidth((int)new SScreenAdaptingConstant(90, 180, -1));
            button_holder.AddToFront(forgive_btn, 1, 0);

            AddToFront(button_holder, 1, 0);
            button_holder.SetHeightByContent(0, 0);
            button_holder.SetPercentWidth(40, 0, 0);
        }

        Window seperator = new SeparateLineRed();
        seperator.SetOutsetSpacing((int)new SScreenAdaptingConstant(5, 10, -1), 0, 0, 0);
        seperator.SetDesiredHeight((int)new SScreenAdaptingConstant(5, 10, -1));
        // Placed by an explicit cell position rather than by the column and row arguments used for
        // the other children.
        seperator.SetCellPos(0, 1, 2, 1);
        AddToFront(seperator);
    }

    private void HandleRevengePressed()
    {
        // If the mission does not start, nothing is removed and the entry stays open, so forgive
        // is still available.
        if (DRADARIA_GPSMap.GetInstance().StartTargettingMission(m_senderId, true))
        {
            CNewsFeedManager feedManager = App.NewsFeedManager();
            feedManager.RemoveMessage(m_pMessage);
            CNGS.GetInstance().GetLocalUser().getNotificationHandler().RemoveGameSpecificMessage(m_gserv_message_id);
            Close();
        }
    }

    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
            case CMD_REVENGE_FROM_NEWS_FEED:
                HandleRevengePressed();
                // The event is cleared whether or not the mission started.
                e.Clear();
                break;

            case CMD_FORGIVE_FROM_NEWS_FEED:
                {
                    CNewsFeedManager feedManager = App.NewsFeedManager();
                    feedManager.RemoveMessage(m_pMessage);
                    CNGS.GetInstance().GetLocalUser().getNotificationHandler().RemoveGameSpecificMessage(m_gserv_message_id);
                    Close();
                    e.Clear();
                }
                break;
        }
    }

    private const uint CMD_REVENGE_FROM_NEWS_FEED = 253788090;
    private const uint CMD_FORGIVE_FROM_NEWS_FEED = 241843675;
    private const int SERVER_MSG_NEWS_FEED_KILLED_REVENGE = 1001;
    /// <summary>
    /// Envelope types matched in the constructor for the killer and avenged cases.
    /// </summary>
    private const int SERVER_MSG_NEWS_FEED_ASSASSIN_REVENGE = 1004;

    private int m_senderId;
    private bool m_targettingHandled = false;
    private CNGSRemoteUser m_pSender = null;
    private STargettedMessage m_pMessage;
    private int m_gserv_message_id;
}
