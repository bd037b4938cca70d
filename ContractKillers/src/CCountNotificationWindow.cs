using com.zenmetor.shared;

/// <summary>
/// Red badge with a count, painted by its owner at the corner it sets with SetPos. A count of zero
/// or less paints nothing.
/// </summary>
public class CCountNotificationWindow : Window
{
    private const int PADDING = 4;

    private int m_count;
    private int m_posX;
    private int m_posY;
    private CFont m_font;

    public CCountNotificationWindow() : base(false)
    {
        m_count = 0;
        m_posX = 0;
        m_posY = 0;
        m_font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
    }

    public void SetCount(int count)
    {
        m_count = count;
    }

    /// <summary>
    /// The badge is centred on this point.
    /// </summary>
    public void SetPos(int x, int y)
    {
        m_posX = x;
        m_posY = y;
    }

    public override void Paint(ref ICGraphics2d g)
    {
        if (m_count <= 0 || m_font == null)
            return;

        string text = m_count.ToString();
        int h = m_font.GetFontHeight() + PADDING;
        int w = System.Math.Max(m_font.MeasureTextWidth(text) + PADDING * 2, h);
        FillRect(ref g, m_posX - w / 2, m_posY - h / 2, w, h, ARGB(255, 200, 0, 0));
        DrawFontText(ref g, m_font, text, m_posX, m_posY, ALIGN_CENTER);
    }
}
