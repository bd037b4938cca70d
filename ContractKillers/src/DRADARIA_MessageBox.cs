/*
 * A message screen whose settings are collected before its Init builds the layout. The lowercase
 * init sets defaults, and the setters store text, font, alignment and XP. The overridden Init
 * measures the text and builds a centered layout from those values. The right button resolves the
 * screen as accepted and the left button as canceled.
 */
using com.zenmetor.shared;

public class DRADARIA_MessageBox : CDH_BaseScreen
{
    private XString m_text;
    private TextWindow m_textWindow;
    int m_xpGained;
    int m_maxWidth;
    private int m_fontID;
    private int m_textAlign;

    public DRADARIA_MessageBox()
    {
        init();
    }

    public DRADARIA_MessageBox(string strCaption, string strText)
    {
        init();

        setCaptionText(strCaption, false);
        setText(strText);        
    }

    public void setText(ref XString text)
    {
        m_text = text;
    }

    public void setText(string textID)
    {
        // The argument is a string ID, resolved through CUtility.GetString before it is stored.
        XString text = CUtility.GetString(textID);
        setText(ref text);
    }

    public void setTextAlign(int align)
    {
        m_textAlign = align;
    }

    public void setFont(int fontID)
    {
        m_fontID = fontID;
    }

    public void SetXP(int xpGained)
    {
        m_xpGained = xpGained;
    }

    public void init()
    {
        m_xpGained = 0;
        // Both constructors call this. 400 is the text width above which the screen is pinned to
        // that width.
        m_maxWidth = 400;
        m_fontID = (int)eGameFont.FONT_WHITE;
        m_textAlign = Window.ALIGN_CENTER;
    }

    /// <summary>
    /// This reads the text, font, alignment and XP once, so any setter calls must come before Init
    /// to take effect.
    /// </summary>
    public override void Init()
    {
        base.Init();

        Window textWindow = new Window(false);

        textWindow.SetWidthByContent(0);
        textWindow.SetHeightByContent(0);

        CFont font = CFontMgr.GetInstance().GetFont(m_fontID);
        TextWindow text = new TextWindow();
        text.SetText((string)m_text, font);

        text.SetAlign(m_textAlign);
        int fullTextWidth = font.MeasureTextWidth((string)m_text);

        // For example, a text 520 wide fills the full width of a screen fixed at 400 and takes its
        // height from its content. A text 300 wide keeps its natural width.
        if (fullTextWidth > m_maxWidth)
        {
            text.SetPercentWidth(100);            
            text.SetHeightByContent(0);

            SetDesiredWidth(m_maxWidth);
        }
        else
        {
            text.SetWidthByContent(0);        
            text.SetHeightByContent(0);
        }
        
        textWindow.AddToFront(text, 0, 0);

        // The XP widget goes in the cell below the text, and only for a nonzero amount, so
        // negative values still show it.
        if (m_xpGained != 0)
        {
            CDH_XPWidget xpWidget = new CDH_XPWidget(m_xpGained);
            textWindow.AddToFront(xpWidget, 0, 1);
        }     

        setLayoutWidget(textWindow, eLayoutPosition.LAYOUT_CENTER);
    }

    public override void OnCommand(ref Event e)
    {        
        switch (e.m_cmd)
        {
            case ButtonMappingHelper.RightButton:
                // Each button sets its interrupt result and clears the event. Any other command
                // falls through untouched.
                SetInterrupt(IResult.ACCEPTED);
                e.Clear();
                break;
            case ButtonMappingHelper.LeftButton:
                SetInterrupt(IResult.CANCELED);
                e.Clear();
                break;
        }
    }

    public override SoftkeysContainer PopulateSofkeys()
    {
        return new SoftkeysContainer(this);
    }
}
