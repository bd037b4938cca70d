/*
 * Shows text in one of two fonts, split into lines. The SetText family stores the text and fonts,
 * clears the cached lines and width, and requests layout. SetRect, called by layout, rebuilds
 * m_textLines. Normally it wraps to the given width. When width is auto-by-content, it splits on
 * explicit line breaks and measures the widest line in both fonts, wrapping only if a maximum
 * width caps it. Paint draws the lines by alignment plus m_offs.
 */
using System;
using com.zenmetor.shared;

public class TextWindow : Window
{
    /// <summary>
    /// Index into m_fonts, so it must be 0 or 1. SetSelectedFontNum does not check the range.
    /// </summary>
    protected int m_selectedFontNum;
    /// <summary>
    /// Widest measured line across both fonts. 0 means not measured yet.
    /// </summary>
    protected int m_contentWidth;
    protected CFont[] m_fonts = new CFont[2];
    
    protected XString m_text = "";
    /// <summary>
    /// Filled by SetRect. Empty until the first SetRect after a text or font change.
    /// </summary>
    protected CVector<XString> m_textLines = new CVector<XString>();
	
	protected Point m_offs = new Point();

    public TextWindow() : base(false)
    {
		m_offs.x = m_offs.y = 0;
		m_fonts[0] = m_fonts[1] = null;
        m_selectedFontNum = 0;
        m_contentWidth = 0;
        SetLayoutType(ELayoutType.LT_ALIGN);
        SetAlign(Window.ALIGN_LEFT_TOP);
        SetWidthByContent();
        SetHeightByContent();
        // Runs one line split at construction. With width set by content, this gives the window
        // its measured width.
        SetRect(0, 0, 0, 0, false);
    }

    public TextWindow(XString text, CFont font) : base(false)
    {
        m_offs.x = m_offs.y = 0;
		m_fonts[0] = m_fonts[1] = null;
        m_selectedFontNum = 0;
        m_contentWidth = 0;
        SetLayoutType(ELayoutType.LT_ALIGN);
        SetAlign(Window.ALIGN_LEFT_TOP);
        SetWidthByContent();
        SetHeightByContent();
        // Text is set before SetRect so that first split uses it.
        SetText(text, font);
        SetRect(0, 0, 0, 0, false);
    }
    
	public TextWindow(XString text, CFont font, CFont font2) : base(false)
	{
		m_offs.x = m_offs.y = 0;
        m_fonts[0] = m_fonts[1] = null;
        m_selectedFontNum = 0;
        m_contentWidth = 0;
        SetLayoutType(ELayoutType.LT_ALIGN);
        SetAlign(Window.ALIGN_LEFT_TOP);
        SetWidthByContent();
        SetHeightByContent();
        SetText(text, font, font2);
        SetRect(0, 0, 0, 0, false);
   }

    public TextWindow(CFont font) : base(false)
    {
        m_offs.x = m_offs.y = 0;
		m_fonts[0] = m_fonts[1] = null;
        m_selectedFontNum = 0;
        m_contentWidth = 0;
        SetLayoutType(ELayoutType.LT_ALIGN);
        SetAlign(Window.ALIGN_LEFT_TOP);
        SetWidthByContent();
        SetHeightByContent();
        SetFont(font);
        SetRect(0, 0, 0, 0, false);
    }

	public TextWindow(CFont font, CFont font2) : base(false)
	{
        m_offs.x = m_offs.y = 0;
		m_fonts[0] = m_fonts[1] = null;
        m_selectedFontNum = 0;
        m_contentWidth = 0;
        SetLayoutType(ELayoutType.LT_ALIGN);
        SetAlign(Window.ALIGN_LEFT_TOP);
        SetWidthByContent();
        SetHeightByContent();
    	SetFonts(font, font2);
        SetRect(0, 0, 0, 0, false);
   }

    

    
    public Point Offs()
    {
        return m_offs;
    }
    
    public void SetOffs(ref Point offs)
    {
        m_offs = offs;
    }
    public void SetOffs(int x, int y)
    {
        m_offs.x = x;
        m_offs.y = y;
    }
    
    public float SelectedFontNum()
    {
        return m_selectedFontNum;
    }
    
    /// <summary>
    /// The lines are re-split with the new font on the next SetRect, via the layout request.
    /// </summary>
    public void SetSelectedFontNum(int selectedFontNum)
    {
        if (m_selectedFontNum != selectedFontNum) {
            m_selectedFontNum = selectedFontNum;
            LayoutChanged();
        }
    }
    
    public CFont Font()
    {
        return m_fonts[m_selectedFontNum];
    }
    
    public XString Text()
    {
        return m_text;
    }
    
    /// <summary>
    /// Keeps the current fonts and font index.
    /// </summary>
    public void SetText(string text)
    {
        SetText(text, m_fonts[0], m_fonts[1], m_selectedFontNum);
    }
    
    public void SetText(string text, CFont font)
    {
        // Drops any second font, and the index returns to 0.
        SetText(text, font, null);
    }
    
    public void SetText(string text, CFont font, CFont font2, int selectedFontNum = 0)
    {
        // A text or font change clears the lines and cached width. A change of index alone keeps
        // the width, because it was measured in both fonts.
        if (m_fonts[0] != font || m_fonts[1] != font2 || m_text != text) {
            m_fonts[0] = font;
			m_fonts[1] = font2;
            m_text = text;
            m_selectedFontNum = selectedFontNum;
            m_textLines.SetSize(0);
            m_contentWidth = 0;
            LayoutChanged();
        } else if (m_selectedFontNum != selectedFontNum) {
            m_selectedFontNum = selectedFontNum;
            LayoutChanged();
        }
    }
    
    public void SetFont(CFont font)
    {
		// Drops the second font and selects index 0.
		SetText(m_text, font, null, 0);
    }
		
	public void SetFonts(CFont font, CFont font2, int selectedFontNum = 0)
	{
		SetText(m_text, font, font2, selectedFontNum);
	}
    
    public override void SetRect(int p_x, int p_y, int p_width, int p_height, bool forceLayout)
    {
        // A fixed or percent width, or no layout at all, wraps to p_width using the selected font.
        if (m_layout == null || m_layout.width.type != EUnitType.UT_AUTO_BY_CONTENT) {
            m_text.Split(ref m_textLines, p_width, m_fonts[m_selectedFontNum]);
        } else {
            // Measures in both fonts so switching the index needs no new measurement. Example:
            // line widths 120 and 140 give 140.
            if (m_contentWidth == 0) {
                m_text.SplitLines(ref m_textLines);
                for (int i = 0; i < m_textLines.Size(); i++){
                	XString line = m_textLines.ElementAt(i);
                	if (m_fonts[0] != null){
                		m_contentWidth = CMath.Max(m_contentWidth, m_fonts[0].MeasureTextWidth(line));	
                	}
                	if (m_fonts[1] != null){
                		m_contentWidth = CMath.Max(m_contentWidth, m_fonts[1].MeasureTextWidth(line));	
                	}
                }
            }
            
            bool isMax = false;
            int contentWidth = m_contentWidth;
            // Example: maxValue 100 with content 140 gives width 100, and the lines are wrapped to
            // it below.
            if (m_layout.width.maxValue > 0 && contentWidth > m_layout.width.maxValue) {
                contentWidth = m_layout.width.maxValue;
                isMax = true;
            }
            
            // Cell layout keeps a larger offered width. Other layouts take exactly the content
            // width.
            if (LayoutType() == ELayoutType.LT_CELL) {
                p_width = CMath.Max(p_width, contentWidth);
            } else {
                p_width = contentWidth;
            }
            
            if (isMax) {
                // Assume that when max width is specified, it does not expand like that
                m_text.Split(ref m_textLines, p_width, m_fonts[m_selectedFontNum]);
            }
        }
        
        if (m_layout != null) {
            if (m_layout.height.type == EUnitType.UT_AUTO_BY_CONTENT && m_fonts[m_selectedFontNum] != null) {
                // Example: 3 lines with font height 12 give 36, lowered to maxValue when one is
                // set and exceeded.
                int textH = m_fonts[m_selectedFontNum].GetFontHeight() * m_textLines.Size();
                if (m_layout.height.maxValue > 0 && textH > m_layout.height.maxValue) {
                    textH = m_layout.height.maxValue;
                }
                if (LayoutType() == ELayoutType.LT_CELL) {
                    p_height = CMath.Max(p_height, textH);
                } else {
                    p_height = textH;
                }
            }
        }
        
        base.SetRect(p_x, p_y, p_width, p_height, forceLayout);
    }
    
    public override void Paint(ref ICGraphics2d g)
    {
        base.Paint( ref g);
        if (m_fonts[m_selectedFontNum] != null) {
            CFont font = m_fonts[m_selectedFontNum];
            int startY = 0;
            int fontH = font.GetFontHeight();
            // Text taller than the window starts at 0. Bottom placement requires BOTTOM without
            // TOP.
            if ((m_align & ALIGN_VCENTER) != 0) {
                int textH = m_textLines.Size() * fontH;
                startY = CMath.Max(0, (Height() - textH) / 2);
            } else if ((m_align & (ALIGN_TOP | ALIGN_BOTTOM)) == ALIGN_BOTTOM) {
                int textH = m_textLines.Size() * fontH;
                startY = CMath.Max(0, Height() - textH);
            }
                        
            for (int i = 0; i < m_textLines.Size(); i++) {
                int startX = 0;
                XString line = m_textLines.ElementAt(i);
                // Alignment is computed per line. Right placement requires RIGHT without LEFT. A
                // centred line wider than the window gets a negative start.
                if ((m_align & ALIGN_HCENTER) != 0) {
                    startX = (Width() - font.MeasureTextWidth(line)) / 2;
                } else if ((m_align & (ALIGN_LEFT | ALIGN_RIGHT)) == ALIGN_RIGHT) {
                    startX = (Width() - font.MeasureTextWidth(line));
                }
                DrawFontText(ref g, font, line, startX + m_offs.x, startY + m_offs.y);
                startY += fontH;
            }
        }
    }
}
