/*
 * Draws a scrolling list of rows, each a background box holding an optional icon, a name and a
 * word-wrapped description. SetIconsAndText stores the rows and measures the largest icon. Those
 * maxima set the row height and where text starts in every row, and the same call resets the
 * scroll and sets the virtual height from the row count. DrawLine then lays out one row inside the
 * background image.
 */
using com.zenmetor.shared;

public struct IconTextLine
{
    public ICRenderSurface Icon {get;set;}
    public string Name{get; set;}
    public string Description{get;set;}
    public uint TextColor{ get; set;}
    public float Opacity { get; set; }
}

public class IconTextArea : SimpleTextArea
{
	public IconTextArea(CFont font) : base (font) {}

    private const int PADDING_X = 5;
    private const int PADDING_Y = 65;
    protected int m_maxIconW;
    protected int m_maxIconH;
    protected int m_xOffset;

    private const int BOX_OFFSET_X = 0;
    private const int BOX_OFFSET_Y = 0;
    
    protected System.Collections.Generic.List<IconTextLine> m_iconTextLines = new System.Collections.Generic.List<IconTextLine>();
    private ImageRes m_bgBox = new ImageRes("SUR_ACHIEVEMENT_BG");

    public void SetIconsAndText(System.Collections.Generic.List<IconTextLine> lines)
    {
        m_maxIconW = m_maxIconH = 0;
        if(lines == null)
        {
            m_iconTextLines.Clear();
        }
        else
        {
            m_iconTextLines =new System.Collections.Generic.List<IconTextLine>(lines);

            // Only rows with an icon take part in the maxima, so with no icons both stay zero and
            // the row height depends on the font alone.
            for(int i = lines.Count - 1; i >= 0; i--)
            {
                IconTextLine line = lines[i];
                if(line.Icon != null)
                {
                    uint w = 0, h = 0;
                    lines[i].Icon.GetWidthAndHeight(out w, out h);
                    m_maxIconW = (int)MathLib.Max((float)m_maxIconW, (float)w);
                    m_maxIconH = (int)MathLib.Max((float)m_maxIconH, (float)h);
                }
            }
        }
        m_virtualScrollY = 0;
        m_virtualHeight = LinesNumber() * LineHeight();
        if (m_iconTextLines.Count > 0)
        {
            // The first row's opacity is used for the whole area.
            m_opacity = m_iconTextLines[0].Opacity;
        }
    }

    public override int LinesNumber()
    {
        return m_iconTextLines.Count;
    }

    public override void OnLayout()
    {
        SetIconsAndText(m_iconTextLines);
    }

    public override int LineHeight()
    {
        // Row height is the taller of the largest icon and two font lines, plus 65; for a 64-pixel
        // icon and a 24-pixel font that is max(64, 48) + 65 = 129.
        return MathLib.Max<int>(m_maxIconH, (m_font.GetFontHeight()*2)) + PADDING_Y;
    }

    public override void DrawLine(ref ICGraphics2d g, float ay, int i)
    {
        int ax = 150;
        CGraphics2d g2d = (CGraphics2d)g;
        
        bool oldColorState = g2d.m_useColorState;
        g2d.m_useColorState = true;
        g.SetColor(m_iconTextLines[i].TextColor);

        DrawImage(ref g, m_bgBox, ax, (int)ay, BOX_OFFSET_X, BOX_OFFSET_Y);

        //Calc icon pos
        ICRenderSurface icon = m_iconTextLines[i].Icon;

        //Calc text pos
        string name = (string)m_iconTextLines[i].Name;
        string descr = (string)m_iconTextLines[i].Description;

        uint bgBoxW = 0, bgBoxH = 0;
        m_bgBox.Surface.GetWidthAndHeight(out bgBoxW, out bgBoxH);

        // Content starts 8% in and 25% down the box: a 400 by 120 box gives offsets of 32 and 30,
        // so content begins at x = 182.
        int offX = (int)(bgBoxW * 0.08f);
        int offY = (int)(bgBoxH * 0.25f);

        ax += offX;
        ay += offY;

        //Draw icon
        if (icon != null)
        {
            DrawImage(ref g, icon, ax, (int)ay, 0, 0);
            // The widest icon is used, not this one, so text lines up across all rows that have
            // icons.
            ax += m_maxIconW + PADDING_X;
        }

        //Draw Name
        if (name != null)
        {
            DrawFontText(ref g, m_font, name, ax, (int)ay);
            ay += m_font.GetFontHeight();
        }
        
        //DrawDescription
        if (descr != null)
        {
            CFont font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE);
            XString sDescr = (XString)descr;
            CVector<XString> rows = null;
            // The wrap width is the box width less the widest icon, double padding and the left
            // offset; with the numbers above and a 64-pixel icon, 400 - (64 + 10 + 32) = 294.
            sDescr.Split(ref rows, (int)bgBoxW - (m_maxIconW + PADDING_X*2 + offX), font);
            for (int k = 0; k < rows.Size(); k++)
            {
                DrawFontText(ref g, font, (string)rows[k], ax, (int)ay);
                ay += font.GetFontHeight();
            }
        }

        g.SetColor(com.zenmetor.shared.Color.ARGB_fixed_t.GetWhite());
        g2d.m_useColorState = oldColorState;
        
    } //end void
}
