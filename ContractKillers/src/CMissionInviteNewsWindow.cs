/* 
 * Notification Window that is displayed when invited to
 * coop mission by other user
 */
public class CMissionInviteNewsWindow : Window
    {
        private const uint ACCEPT_BUTTON_COMMAND = GlobalEventIds.EventId_AcceptPressed, DECLINE_BUTTON_COMMAND = GlobalEventIds.EventId_DeclinePressed;
        private const uint CLOSE_WINDOW_COMMAND = 2535475076u;

        /// <summary>
        /// The sender and mission ids are copied from the message. m_pSender is found by id in the
        /// local friend list and stays null when the id isn't there.
        /// </summary>
        private int m_senderId;
        private int m_missionId;
        private CNGSRemoteUser m_pSender;
        /// <summary>
        /// Kept so that either button removes this exact message from the news feed.
        /// </summary>
        private SMissionInviteMessage m_pMessage;
        
        // 
        // PRIVATE METHODS
        //
        private void CreateUserInterface()
        {
            SetHeightByContent();

       
            XString name = new XString(); 
            // With no matching friend, the name stays empty and the invitation text is formatted
            // with it.
            if (m_pSender != null)
            {
                name = m_pSender.GetNickName().ToString();
            }

            XString msg = XString.Format(Window.ResString("IDS_FRIENDS_INVITE_TO_MISSION"), name.ToChar());
           
            TextWindow textWindow = new TextWindow(msg, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            textWindow.SetAlign((int)EAlignment.ALIGN_CENTERED);
            AddToFront(textWindow,0,0);

            StretchImageButton yesButton = new StretchImageButton(Window.ResString("IDS_DIALOG_BUTTON_ACCEPT"),
               "IDB_HUD_TRANSPARENT_BLACK_LEFT",
               "IDB_HUD_TRANSPARENT_BLACK_TILE",
               "IDB_HUD_TRANSPARENT_BLACK_RIGHT");

            yesButton.SetAlign((int)EAlignment.ALIGN_CENTERED);
            yesButton.setCommand(ACCEPT_BUTTON_COMMAND, null, null, null);
            AddToFront(yesButton,1,0);

            StretchImageButton noButton = new StretchImageButton(Window.ResString("IDS_DIALOG_BUTTON_IGNORE"),
                "IDB_HUD_TRANSPARENT_BLACK_LEFT",
                "IDB_HUD_TRANSPARENT_BLACK_TILE",
                "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
            noButton.SetAlign((int)EAlignment.ALIGN_CENTERED);
            noButton.setCommand(DECLINE_BUTTON_COMMAND, null, null, null);
            AddToFront(noButton,2,0);

        }


        //
        // Event handlers
        //
        public override void OnCommand(ref Event e)
        {

            switch (e.m_cmd)
            {
                // Decline and close share one path: the feed message is removed and the window
                // closed, with no reply sent to the sender.
                case DECLINE_BUTTON_COMMAND:
                case CLOSE_WINDOW_COMMAND:

                    // remove this message
                    App.NewsFeedManager().RemoveMessage(m_pMessage);

                    Close();
                    break;

                case ACCEPT_BUTTON_COMMAND:
                    {
                        // send a message back to user confirming his mission invite
                        CNGSRemoteUserList friendsList = CNGS.GetInstance().GetLocalUser().getFriendList();
                        for (int i = 0; i < friendsList.size(); ++i)
                        {
                            CNGSRemoteUser user = friendsList.getElementAt(i);
                            // A sender listed more than once gets one reply per match. A sender
                            // not listed gets nothing, yet the message is still removed below.
                            if (user.GetClientID() == m_senderId)
                            {

                                CObjectMapString rejectMessage = new CObjectMapString(m_missionId.ToString());

                                // 604800 seconds = TTL 
                                user.SendMessage(rejectMessage, 604800, IDS.INCENTIVIZED_CHALLENGE_INVITE_CONFIRMATION, false, null);
                            }
                        }

                        // remove this message
                        App.NewsFeedManager().RemoveMessage(m_pMessage);

                        Close();
                        break;
                    }

                default:
                    break;
            }
        }


        //
        // Constructor
        //
        public CMissionInviteNewsWindow(SMissionInviteMessage pMessage)
            : base(false)
        {
            m_pSender = null;
            m_senderId = pMessage.senderId;
            m_missionId = pMessage.missionId;
            m_pMessage = pMessage;

            CNGSRemoteUserList friendsList = CNGS.GetInstance().GetLocalUser().getFriendList();
            m_pSender = friendsList.findRemoteUserByID(m_senderId); 


            CreateUserInterface();
        }
      

}  // eof
