/// <summary>
/// Shows a news-feed entry for a mission invite: the constructor keeps the message, looks up its
/// sender in the local user's friend list, and then builds a centered text line naming the sender
/// and the mission, with a red separator line below it.
/// </summary>
public class CChallengeInviteNewsWindow : Window
{
    private int m_senderId;
    private CNGSRemoteUser m_pSender;
    private SMissionInviteMessage m_pMessage;
    private int m_gserv_message_id;

    private void CreateUserInterface()
    {
        SetHeightByContent(0, 0);

        XString name = new XString();

        // A sender who is not in the friend list leaves the name empty rather than failing.
        if (m_pSender != null)
        {
            name = m_pSender.GetNickName().ToString();
        }

        //Get the current challenge in my challenge list
        CChallenge challenge = App.ChallengeManager().GetChallengeById(m_pMessage.missionId);

        //Get the name of the mission to show to the user
        XString missionName = new XString();
        // A mission id that is missing from the challenge list likewise gives an empty mission
        // name in the text.
        if (challenge != null)
        {
            missionName = challenge.GetName();
        }

        //Setup the newsfeed window text
        XString txt = XString.Format(Window.ResString("IDS_CHALLENGE_INVITE_NEWS_FEED"), name.ToChar(), missionName.ToChar());
        TextWindow text_wnd = new TextWindow(txt, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        text_wnd.SetAlign((int)(EWindowAlign.WA_CENTER | EWindowAlign.WA_VCENTER));
        text_wnd.SetPercentWidth(100);
        AddToFront(text_wnd);

        //red line below the mission text
        Window next_pipe = new SeparateLineRed();
        next_pipe.SetOutsetSpacing(new SScreenAdaptingConstant(5, 10, -1), 0, 0, 0);
        next_pipe.SetDesiredHeight(new SScreenAdaptingConstant(5, 10, -1));
        next_pipe.SetCellPos(0, 1, 2, 1);
        AddToFront(next_pipe);
    }

    public CChallengeInviteNewsWindow(SMissionInviteMessage message)
        : base(false)
    {
        m_pSender = null;

        m_senderId = message.senderId;
        // The message must be stored before CreateUserInterface runs, since that method reads its
        // mission id.
        m_pMessage = message;

        CNGSRemoteUserList l = CNGS.GetInstance().GetLocalUser().getFriendList();
        m_pSender = l.findRemoteUserByID(m_senderId);

        CreateUserInterface();
    }
}
