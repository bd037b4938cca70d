using com.zenmetor.shared;

///<summary>
/// A simple class for text presentation with scrolling.
///</summary>

public class SimpleTextArea : Window
{
	protected CFont m_font;
	
	protected XString m_text = new XString();
	protected CVector<XString> m_lines = new CVector<XString>();

	protected int m_virtualHeight;
	protected float m_virtualScrollY;

	protected bool m_isPointerPressed;
    
    public override void OnPointerEvent(ref Event e)
    {
        base.OnPointerEvent(ref e);

        int pointerX, pointerY;

        // pointerY is read as the drag offset and subtracted from the scroll.
        WindowApp.GetPointerOffset(e.ParamsUint(2), out pointerX, out pointerY);

        switch (e.m_type)
        {
            case Event.EType.POINTER_PRESSED:
                m_isPointerPressed = true;
                break;

            case Event.EType.POINTER_DRAGGED:
                SetVirtualScrollY(VirtualScrollY() - pointerY);
                break;

            case Event.EType.POINTER_RELEASED:
                m_isPointerPressed = false;
                // Release and other events return early and are not cleared, so other handlers
                // still receive them.
                return;

            default:
                return;
        }

        e.Clear();
    }

	public SimpleTextArea (CFont font) : base(false)
    {		
		FreeLayout();
		m_font = null;	
		
		m_virtualHeight = 0;
		m_virtualScrollY = 0;
		
		m_isPointerPressed = false;
		
		SetFont(font);
	}

	public CFont Font()
    {
		return m_font; 
	}
	
	public virtual void SetFont(CFont f_font)
    {
		m_font = f_font;
	}
	
	public override void Init()
    {
		base.Init(); 
	}

	public override void OnLayout()
    {
		SetText(m_text);
	}

	public virtual void SetText(XString f_text)
    {
		m_text.CopyFrom(ref f_text);
		// Re-wraps the text to the width m_width for the current font and resets scrolling to the top.
		m_text.Split(ref m_lines, (int)m_width, m_font);
		m_virtualScrollY = 0;
		m_virtualHeight = LinesNumber() * LineHeight();
	}
	
	public XString Text()
    {
		return m_text;
	}
	
	public virtual int LinesNumber()
    {
		return m_lines.Size();
	}
	
	public virtual int LineHeight()
    {
		return m_font.GetFontHeight();
	}
	
	public virtual int MinHeight()
    {
		return LineHeight();
	}
	public virtual int MinWidth()
    {
		return 0;
	}

	// State Check
	public bool IsFullVisible()
    {
		// m_height is compared as the visible height.
		return m_virtualHeight <= m_height;
	}
	
	// Scroll
	// returns [0..1]
	public float ScrollPos()
    {	
		if(IsFullVisible())
			return 1;
	
		// With 10 lines of 20 px and m_height = 100, virtual height is 200, so a scroll of 50 gives 0.5.
		return ((float)m_virtualScrollY) / (m_virtualHeight - m_height);
	}

	public int VirtualHeight()
    {
		return m_virtualHeight;
	}
	public float VirtualScrollY()
    {
		return m_virtualScrollY;
	}
	
	public void SetVirtualScrollY(float ay)
    {
		// Clamps the scroll so the last page stays filled, then to zero; zero wins when the text
		// is shorter than m_height.
		float invY = m_virtualHeight - ay;
		if(invY < m_height)
			ay = m_virtualHeight - m_height;
		
		if(ay < 0)
			ay  = 0;

		m_virtualScrollY = ay;
	}

	public void SetScrollLine(float i)
    {
		SetVirtualScrollY(i * LineHeight());
	}

	// Painting

	public virtual void DrawLine(ref ICGraphics2d g, float ay, int i)
    {
		float dx = 0;
		XString dl = m_lines.ElementAt(i);
		
		// Any non-zero flag centres the line within width m_width.
		if(m_flags != 0)
			dx = (m_width - m_font.MeasureTextWidth((string)dl)) / 2;		

		DrawFontText(ref g, m_font, (string)dl, (int)dx, (int)ay);
	}

	public override void Paint(ref ICGraphics2d g)
    {
		// Text area line height
		float lineHeight = LineHeight();
		
		//Start from top of clipping.
		// On subsequent lines, add in lineHeight.  this way we cover a whole clipping region.
		
		//on the first line, start at -m_virtualScrollY%LineHeight
		float ay = -m_virtualScrollY % lineHeight;

		//Start with 0, add to m_virtualScrollY as we progress
		int line = (int)(m_virtualScrollY / lineHeight);
		float linesNumber = LinesNumber();
		
		while(ay < m_height && line < linesNumber)
		{
			DrawLine(ref g, ay, line);

	
			ay+= lineHeight;
			line++;
		}
	}
	public override void OnCommand(ref Event e)
    {
		if ((m_flags & Window.FLAG_SCROLLABLE) == 0 && m_parent != null && (m_parent.Flags() & Window.FLAG_SCROLLABLE)!=0)
        { 
        }
	}

	public override void Dispose()
    {
		base.Dispose();
	}
}
