/*
 * A GPS map button that opens achievements and shows a badge with the count of unread
 * friend-completed-challenge news messages. It stays hidden and ignores clicks until the player's
 * tutorial state reaches the first map visit. Update refreshes the badge count from the news feed
 * manager on a timer, and Paint draws the icon, a centred caption and the badge.
 */
using com.zenmetor.shared;
public class CGPSAchievements : CGPSItem
{
	public CGPSAchievements()
	{
		m_pListener = null;
		m_pFont = null;
		m_captionWidth = 0;
		// Starting at the full interval means the first Update with a positive delta refreshes the
		// count right away.
		m_updateTimeMS = UPDATE_TIME_MS;

		m_visible = false;
		SetImage("IDB_COOPERATION");
		SetPressImage("IDB_GPS_ROUND_ICON_ANIM");
		m_caption = (XString)CUtility.GetString("IDS_BUTTON_ACHIEVEMENTS");
		m_pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		if(GlobalFunctions.CHECK(m_pFont != null, "Invlaid CFont pointer") == false)
		{
			return;
		}
		// The width is measured once here for centring in Paint; if the font is missing it stays
		// 0.
		m_captionWidth = App.DGH().GetTextWidth(m_caption, m_pFont);
	}

	public override void OnClick()
	{
		if(m_visible && m_pListener != null)
		{
			m_pListener.OnAchievementsItemSelected(this);
		}
	}
	
	public override void Update(int deltaMs)
	{
        // Once the button is visible, this code never hides it again.
        if (DRADARIA_Player.GetInstance().GetTutorialState() >= (int)ETutorialStateId.TSTATE_MAP_FIRST_TIME)
        {
            m_visible = true;
        }

		m_updateTimeMS += deltaMs;
		m_updateTimeMS += deltaMs;
		if (m_updateTimeMS > UPDATE_TIME_MS)
		{
			m_updateTimeMS = 0;
			CNewsFeedManager pNewsFeedManager = App.NewsFeedManager();
			if (pNewsFeedManager != null)
			{
				m_countNotificationWindow.SetCount(pNewsFeedManager.GetUnreadNonEmptyMessageCount(ENewsType.MESSAGE_TYPE_FRIEND_COMPLETED_CHALLENGE));
			}
			else
			{
				GlobalFunctions.ASSERT(false, "At this stage of the game this pointer must be valid");
				m_countNotificationWindow.SetCount(0);
			}
		}
	}
	
	public override void Save(XDictionary root)
	{
	}
    public override void Load(XDictionary root)
	{
	}

	public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
	{
		base.Paint(ref g, sx, sy);
		if(m_visible == false)
		{
			return;
		}
		App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy, 1.0f, 0, 0, 0, 0);
		if(m_pFont != null)
		{
			// The caption is centred horizontally just below the icon.
			m_pFont.PaintText(m_caption, -1, GetX() + GetWidth()/2 - m_captionWidth/2 + sx, GetY() +  GetHeight() + sy);
		}
		DRADARIA_GPSMap pMap = DRADARIA_GPSMap.GetInstance();
		if(GlobalFunctions.CHECK(pMap != null, "DRADARIA_GPSMap pointer must be valid") == false)
		{
			return;
		}
        // The badge is offset from the icon's left edge by 70% of the icon height.
        int offsetFromLeftEdge = (int)(GetHeight() * 0.7f);
        int x = GetX() + offsetFromLeftEdge + sx;
		int y = GetY() + sy;
		m_countNotificationWindow.SetPos(x, y);
		m_countNotificationWindow.Paint(ref g);
	}

	public void		SetListener(CGPSCGPSAchievementsListener pListener)
	{
		m_pListener = pListener;
	}

	static int UPDATE_TIME_MS = 2000;

	CGPSCGPSAchievementsListener m_pListener;
	CFont m_pFont;
	int m_captionWidth;
	int m_updateTimeMS;
	XString m_caption = new XString();
	CCountNotificationWindow m_countNotificationWindow = new CCountNotificationWindow();
}
