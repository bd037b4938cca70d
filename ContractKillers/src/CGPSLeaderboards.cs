/// <summary>
/// A GPS map button that stays hidden until the player's tutorial state reaches 13, then draws its
/// image, a caption centred below it and a badge counting unread friend-completed-challenge news
/// messages. Update refreshes that count from the news feed manager at most once per UPDATE_TIME_MS
/// rather than every frame, and OnClick notifies the listener given to SetListener only while the
/// item is visible. Save and Load store nothing.
/// </summary>
public class CGPSLeaderboards : CGPSItem
{
    XString                      		m_caption = new XString();
    CGPSCGPSLeaderboardsListener 		m_pListener;
    com.zenmetor.shared.CFont          		m_pFont;
    int                           		m_captionWidth;
    int                                	m_updateTimeMS;
    static int UPDATE_TIME_MS = 2000;
    CCountNotificationWindow      		m_countNotificationWindow = new CCountNotificationWindow();

    public CGPSLeaderboards ()
    {
        m_pListener = null;
        m_pFont = null;
        m_captionWidth = 0;
	    // Starting the timer at the limit makes the first Update with a positive delta refresh the
	    // badge at once: 2000 + 16 > 2000.
	    m_updateTimeMS = UPDATE_TIME_MS;
	    m_visible = false;
        SetImage ("IDB_COOPERATION");
	    SetPressImage ("IDB_GPS_ROUND_ICON_ANIM");

	    m_caption = (XString)CUtility.GetString ("IDS_BUTTON_STATS");
	    m_pFont = CFontMgr.GetInstance().GetFont (eGameFont.FONT_ITEMS_22_WHITE );
	    if ( !GlobalFunctions.CHECK(m_pFont != null, "Invlaid CFont pointer") ) return;
	    m_captionWidth = App.DGH().GetTextWidth((string) m_caption, m_pFont);

    }

    public override void  OnClick()
    {
        if ( m_visible && m_pListener != null )
	    {
	        m_pListener.OnLeaderboardsItemSelected (this);
	    }
    }


    public override void  Update(int deltaMs)
    {

        // count window is visible after the first time player completes friend event:
	    if ( DRADARIA_Player.GetInstance().GetTutorialState() >= 13 )
	    {
	        m_visible = true;
	    }
	
	    // update UI
	    m_updateTimeMS += deltaMs;
	    if ( m_updateTimeMS > UPDATE_TIME_MS )
	    {
	        // The timer resets to 0 instead of subtracting 2000, so any overshoot past the limit
	        // is dropped.
	        m_updateTimeMS = 0;
	        CNewsFeedManager newsFeedManager =App.NewsFeedManager();
	        if ( newsFeedManager != null )
	        {
	            m_countNotificationWindow.SetCount (newsFeedManager.GetUnreadNonEmptyMessageCount (ENewsType.MESSAGE_TYPE_FRIEND_COMPLETED_CHALLENGE));
	        }
	        else
	        {
	            GlobalFunctions.ASSERT (false, "At this stage of the game this pointer must be valid");
	            m_countNotificationWindow.SetCount (0);
	        }
	
	    }
    }

    public override void  Save(XDictionary  root)
    {
        // not implemented
        
    }

    public override void  Load(XDictionary  root)
    {
        // not implemented
        
    }



    public override void  Paint(ref com.zenmetor.shared.ICGraphics2d  g, int sx = 0, int sy = 0)
    {
        base.Paint(ref g, sx, sy );
        // Base painting still happens while hidden; only this item's own image, caption and badge
        // are skipped.
        if ( !m_visible ) return;
        App.DGH().DrawImage (GetImage (), GetX () + sx, GetY () + sy, 1.0f, 0, CFRender.RENDER_PRIMITIVE_NORMAL, 0.0f, 0);
        
        int y = GetY () + GetHeight () + sy;

	    if ( (com.zenmetor.shared.CFont)null != m_pFont )
	    {
	        // Centres the caption: with width 80 and caption width 40 the text starts 20 px right
	        // of the left edge.
	        m_pFont.PaintText ((string) m_caption, -1, GetX () + GetWidth() / 2 - m_captionWidth / 2 + sx, y);
	    }

	    // count notification:
        DRADARIA_GPSMap map = DRADARIA_GPSMap.GetInstance();
	    if ( !GlobalFunctions.CHECK(map != null, "DRADARIA_GPSMap pointer must be valid") ) return;
	    // The badge sits 70% of the item height to the right of its left edge, on its top edge;
	    // height 60 gives 42 px.
	    int offsetX = (int)(GetHeight() * 0.7f);
	    int x = GetX () + offsetX + sx;
		y = GetY () + sy;
	
	    m_countNotificationWindow.SetPos (x, y );
	    m_countNotificationWindow.Paint (ref g );
    }

    public void SetListener(CGPSCGPSLeaderboardsListener pListener)
    {
        m_pListener = pListener;
    }

}
