/*
 * Builds a centred dialog screen that shows one block of text, optionally followed by an XP
 * widget, and turns two command ids into screen interrupts. The setters for font, alignment, text
 * and XP only store values. Init reads those values when it builds the layout, so they must be set
 * before Init runs.
 */
using com.zenmetor.shared;

public class CDH_TextScreen : CDH_BaseScreen
{
	private XString m_text;
	private TextWindow m_textWindow;
	private int m_xpGained;
	private int m_maxWidth;
	private int m_fontID;
	private int m_textAlign;

	public CDH_TextScreen()
	{
		init();
	}

	public void setFont(int fontID)
	{
		m_fontID = fontID;
	}

	public CDH_TextScreen(string strCaption, string strText)
	{
		init();
		setCaptionText(strCaption, false);
		setText(strText);
	}

	public void init()
	{
		m_xpGained = 0;
		m_maxWidth = 400;
		m_fontID = 0;
		m_textAlign = 36;
	}

	public void setText(XString text)
	{
		m_text = text;
	}

	public void setText(string textID)
	{
		// The argument is a string id, resolved to text through CUtility.GetString.
		setText((XString)CUtility.GetString(textID));
	}

	public override SoftkeysContainer PopulateSofkeys()
	{
		return new SoftkeysContainer(this);
	}

	public override void Init()
	{
		base.Init();

		Window outerWindow = new Window(false);
		outerWindow.SetWidthByContent(0, 0);
		outerWindow.SetHeightByContent(0, 0);

		CFont font = CFontMgr.GetInstance().GetFont(m_fontID);
		TextWindow textWindow = new TextWindow();
		textWindow.SetText((string)m_text, font);
		textWindow.SetAlign(m_textAlign);

		// The width is measured as one unwrapped line. With the default limit of 400, a text
		// measuring 520 takes the first branch: it fills the window width and the screen is held
		// to 400. A text measuring 300 keeps its natural size.
		int width = font.MeasureTextWidth((string)m_text);

		if (width > m_maxWidth)
		{
			textWindow.SetPercentWidth(100, 0, 0);
			textWindow.SetHeightByContent(0, 0);
			SetDesiredWidth(m_maxWidth);
		}
		else
		{
			textWindow.SetWidthByContent(0, 0);
			textWindow.SetHeightByContent(0, 0);
		}

		outerWindow.AddToFront(textWindow, 0, 0);

		if (m_xpGained != 0)
		{
			CDH_XPWidget xpWidget = new CDH_XPWidget(m_xpGained);
			outerWindow.AddToFront(xpWidget, 0, 1);
		}

		setLayoutWidget(outerWindow, CDH_WidgetScreen.eLayoutPosition.LAYOUT_CENTER);
	}

	public void SetXP(int xpGained)
	{
		m_xpGained = xpGained;
	}

	public override void OnCommand(ref Event e)
	{
		switch (e.m_cmd)
		{
			case 129075783:
				{
					SetInterrupt(1);
					// Clearing the event marks it handled once the interrupt is set.
					e.Clear();
				}
				break;
			case 555763780:
				{
					SetInterrupt(2);
					e.Clear();
				}
				break;
		}
	}

	public void setTextAlign(int align)
	{
		m_textAlign = align;
	}
}
