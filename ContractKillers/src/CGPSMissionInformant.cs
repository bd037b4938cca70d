/*
 * A GPS map icon for a mission informant, built from an XML node with an "id" attribute and an
 * "info" child. The "info" child supplies the mission, camera, unlock level, name, images,
 * position and start text. The visible state gates both drawing and clicks. During the tutorial,
 * the tutorial manager can force the icon hidden and decides whether it blinks. A listener is told
 * when a visible informant is clicked, and IsAvailable combines the player's level with whether
 * the linked mission is already completed.
 */
using com.zenmetor.shared;

public class CGPSMissionInformant : CGPSItem
{
	public CGPSMissionInformant(XDictionary informantNode)
	{
		m_listener = null;
		ParseNode(informantNode);
		// Starts hidden until SetVisible is called.
		m_state = EInformantState.STATE_INVISIBLE;
		m_pNameFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
		SetPressImage("IDB_GPS_ROUND_ICON_ANIM");
	}
	public override void Dispose()
	{
		base.Dispose();
	}
    public XString GetStartText()
    {
        return m_startText;
    }

    public XString GetCameraImage()
    {
        return m_cameraImage;
    }

    public int GetId()
    {
        return m_id;
    }

	public int GetMissionId()
	{
		return m_missionId;
	}

	public int GetCameraId()
	{
		return m_cameraId;
	}

	public int GetUnlockLevel()
	{
		return m_unlockLvl;
	}

	enum EInformantState
	{
		STATE_VISIBLE,
		STATE_INVISIBLE
	};
	public override void SetVisible(bool visible)
	{
		// During the tutorial, the tutorial manager overrides a request to show an informant it
		// does not allow; outside the tutorial the request is taken as given.
		if (App.TutorialManager().IsPlayerInTutorial() == true && App.TutorialManager().IsMissionInformantVisible(m_id) == false)
		{
			visible = false;
		}
		if(visible)
		{
			m_state = EInformantState.STATE_VISIBLE;
		}
		else
		{
			m_state = EInformantState.STATE_INVISIBLE;
		}
		m_visible = visible;
	}

	public void		SetListener(IGPSMissionInformantListener pListener)
	{
		m_listener = pListener;
	}

	public override void Update(int deltaMs)
    {
        // Blinking is driven only during the tutorial; outside it, the current blink state is left
        // as it is.
        if (App.TutorialManager().IsPlayerInTutorial())
        {
            if (App.TutorialManager().IsMissionInformantBlink(m_id) == true)
            {
                SetBlinking(true);
            }
            else
            {
                SetBlinking(false);
            }
        }
    }

	public override void OnClick()
	{
		// Hidden informants ignore clicks.
		if(m_state == EInformantState.STATE_INVISIBLE)
		{
			return;
		}
		if(m_listener != null)
		{
			m_listener.OnGpsMissionInformantSelected(this);
		}
	}

	public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
    {
		if(m_state == EInformantState.STATE_VISIBLE)
		{
			App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy, 1.0f, 0, 0, 0, 0);
			int width = App.DGH().GetTextWidth(m_name.ToChar(), m_pNameFont);
			// The name is centred under the icon, and its vertical offset uses the icon width.
			m_pNameFont.PaintText(m_name, -1, GetX() + GetWidth()/2 - width/2 + sx, GetY() + GetWidth() + sy);
            // Base painting runs after the icon and the name, so it draws over them.
            base.Paint(ref g, sx, sy);
		}
	}

	public override void Save(XDictionary root)
	{
	}
	public override void Load(XDictionary root)
	{
	}

    public override void SetBlinking(bool blink)
    {
        // Repeated calls with the same value do nothing.
        if (m_isBlinking == blink)
        {
            return;
        }

        m_isBlinking = blink;
        if (blink == true)
        {
            // Switching blinking off only clears the flag; the blinking image is not reset here.
            SetBlinkingImage("IDB_GPS_ROUND_ICON_ANIM_TUTORIAL");
        }
    }

    public bool IsAvailable()
    {
        // Available means the player's level has reached the unlock level and the linked mission
        // is not yet completed.
        return DRADARIA_Player.GetInstance().GetLvl() >= m_unlockLvl && !DRADARIA_Player.GetInstance().IsMissionCompleted(m_missionId);
    }

	private void ParseNode(XDictionary pNode)
	{
		// The id sits on the informant node itself, and the other settings sit on its "info"
		// child.
		XDictionary pInfoNode = pNode.Dict("info");
		m_id = CXmlHelper.GetAttributeValue(pNode, "id").ToInt();
		ParseInfo(pInfoNode);
	}

	private void ParseInfo(XDictionary pInfoNode)
	{
        m_missionId = CXmlHelper.GetAttributeValue(pInfoNode, "missionId").ToInt();

        m_cameraId = CXmlHelper.GetAttributeValue(pInfoNode, "camera_id").ToInt();

		m_unlockLvl = CXmlHelper.GetAttributeValue(pInfoNode, "unlock_lvl").ToInt();

        m_name = CXmlHelper.GetAttributeValue(pInfoNode, "name");

		XString imageName = CXmlHelper.GetAttributeValue(pInfoNode, "image");
        m_cameraImage = CXmlHelper.GetAttributeValue(pInfoNode, "imageCamera");

		SetImage(imageName.ToChar());

		int x = CXmlHelper.GetAttributeValue(pInfoNode, "posX").ToInt();
		int y = CXmlHelper.GetAttributeValue(pInfoNode, "posY").ToInt();

		SetPos(x, y);
        m_startText =  CXmlHelper.GetAttributeValue(pInfoNode, "start_text");
	}

    XString m_name = new XString();
    XString m_startText = new XString();
    XString m_cameraImage = new XString();
	

    int m_id;
	int m_cameraId;
	int m_unlockLvl;
    int m_missionId;
    ICRenderSurface m_image;
    CFont m_pNameFont;
	IGPSMissionInformantListener m_listener;
	EInformantState m_state;

}
