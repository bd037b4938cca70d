/*
 * A GPS map item with a home icon and a caption centered beneath it. Clicks are passed to an
 * optional listener. The constructor sets the normal and pressed images and caches the font,
 * caption text and caption pixel width, so painting needs no re-measuring. While the tutorial is
 * active, each update syncs blinking with the tutorial's map-network flag. Saving and loading
 * store nothing.
 */
using com.zenmetor.shared;

public class CGPSNetwork : CGPSItem 
{
	CGPSNetworkListener m_listener;

    CFont m_pFont;
    int m_captionWidth;
    XString m_caption = new XString();
	
	public CGPSNetwork() 
{
        m_listener = null; 
        SetImage("IDB_HOME");

        m_pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        m_caption = CUtility.GetString("IDS_MENU_HOME");
        // Width is measured once here, so the caption stays centered only while m_caption and
        // m_pFont keep these values.
        m_captionWidth = App.DGH().GetTextWidth(m_caption.ToChar(), m_pFont);

        SetPressImage("IDB_GPS_ROUND_ICON_ANIM");
    }

	public override void Dispose()  
    {
        base.Dispose();
    }	

	public override void Update(int deltaMs) 
	{
        // Outside the tutorial the blinking state is left as it is.
        if (App.TutorialManager().IsPlayerInTutorial())
        {
            if (App.TutorialManager().IsMapNetworkBlink())
            {
                SetBlinking(true);
            }
            else
            {
                SetBlinking(false);
            }
        }
	}

	public override void Save(XDictionary root) {}
	public override void OnClick() 
{
        // With no listener set, a click has no effect.
        if (m_listener != null) m_listener.OnGPSNetworkSelected(this);
    }

    public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
    {
        App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy);
        base.Paint(ref g, sx, sy);
        // Centers the caption on the item: for width 80 and caption width 40 it starts 20 pixels
        // right of GetX, placed at the item's bottom edge.
        m_pFont.PaintText(m_caption, -1, GetX() + GetWidth() / 2 - m_captionWidth / 2 + sx, GetY() + GetHeight() + sy);
    }

    public override void Load(XDictionary root) {}

	public override void SetBlinking(bool blink) 
    {
        // Repeating the current state returns early, so per-frame calls from Update cost nothing.
        if (m_isBlinking == blink) return;
        m_isBlinking = blink;
        if (blink)
        {
            // Only turning blinking on sets the tutorial blinking image, and turning it off only
            // clears the flag.
            SetBlinkingImage("IDB_GPS_ROUND_ICON_ANIM_TUTORIAL");
        }
    }
	
	public void SetListener(CGPSNetworkListener listener) { m_listener = listener; }
}
