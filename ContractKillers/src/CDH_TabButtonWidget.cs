/// <summary>
/// A clickable tab caption. Init builds a text child from the stored caption and sizes both the
/// child and this window to their content. Pressing the tab raises a tab-pressed tunnel command
/// that carries this window's id.
/// </summary>
public class CDH_TabButtonWidget : Window
{
    XString m_caption = new XString();

    public CDH_TabButtonWidget()
        : base(false)
    {

    }

    public void setCaption(XString caption)
    {
        m_caption = caption;
    }

    public XString getCaption()
    {
        return m_caption;
    }

    public override void OnPointerEvent(ref Event e)
    {
        Event.EType type = e.m_type;
        switch (type)
        {
            case Event.EType.POINTER_PRESSED:
                WindowApp.HandleEvent(Event.EType.TUNNEL_COMMAND, GlobalEventIds.EventId_TabPressed,
                    getWindowID(), null, null);
                e.Clear();
                return;

            default:
                return;
        }
    }

    /// <summary>
    /// Reads m_caption only once, so setCaption must run before Init. A later setCaption replaces
    /// the field but not the text that is already built.
    /// </summary>
    public override void Init()
    {
        TextWindow caption = new TextWindow(m_caption, CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT));
        caption.SetAlign(12);
        caption.SetWidthByContent(0, 0);
        caption.SetHeightByContent(0, 0);
        SetWidthByContent(0, 0);
        SetHeightByContent(0, 0);
        SetInsetSpacing(3, 9, 3, 9);
        AddToFront(caption);
    }
}
