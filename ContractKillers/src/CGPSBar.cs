using com.zenmetor.shared;

/// <summary>
/// Map icon for the bar, where the guild is met. A click goes to the listener.
/// </summary>
public class CGPSBar : CGPSItem
{
    CGPSBarListener m_listener;

    CFont m_pFont;
    int m_captionWidth;
    XString m_caption = new XString();

    public CGPSBar()
    {
        m_listener = null;
        SetImage("IDB_BAR");
        SetPressImage("IDB_GPS_ROUND_ICON_ANIM");

        m_pFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
        m_caption = (XString)CUtility.GetString("IDS_BUTTON_BAR");
        m_captionWidth = App.DGH().GetTextWidth((string)m_caption, m_pFont);
    }

    public override void Update(int deltaMs) {}
    public override void Save(XDictionary root) {}
    public override void Load(XDictionary root) {}

    public override void OnClick()
    {
        if (m_listener != null) m_listener.OnBarItemSelected(this);
    }

    /// <summary>
    /// The caption is centred under the icon.
    /// </summary>
    public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
    {
        App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy, 1.0f, 0, 0, 0.0f, 0);
        base.Paint(ref g, sx, sy);
        m_pFont.PaintText((string)m_caption, -1, GetX() + GetWidth() / 2 - m_captionWidth / 2 + sx, GetY() + GetHeight() + sy);
    }

    public void SetListener(CGPSBarListener listener) { m_listener = listener; }
}
