/// <summary>
/// Holds a spacer window that only reserves layout space, and the help screen. The spacer is sized
/// either in pixels or by percentages inside a grid cell. The help screen's constructor turns a
/// page number into a title resource and a body text resource. Init builds a centred panel whose
/// text sits in a scrolling container with a vertical scroller beside it, registers that panel, and
/// only then calls the base Init. OnCommand answers two command codes by setting an interrupt and
/// consuming the event.
/// </summary>
public class CDH_SpacerWidget : Window
{
    // CONSTRUCTORS 

    // INPUT:
    // int desiredWidth        - desired width of the widget (window)
    // int desiredHeight    - desired height of the widget (window)
    // RESULT:     
    public CDH_SpacerWidget(int desiredWidth, int desiredHeight)
        : base(false)
    {
        SetDesiredWidth(desiredWidth);
        SetDesiredHeight(desiredHeight);
    }

    /// <summary>
    /// Grid variant: the spacer takes one cell at (col, row), and its size is given as percentages
    /// instead of pixels.
    /// </summary>
    public CDH_SpacerWidget(int col, int row, int percentWidth, int percentHeight)
        : base(false)
    {
        SetPercentWidth(percentWidth, 0, 0);
        SetPercentHeight(percentHeight, 0, 0);
        SetCellPos(col, row, 1, 1);
    }
}


public class CDH_HelpScreen : CDH_BaseScreen
{
    /// <summary>
    /// The constructor casts its int argument straight to this enum, so the declaration order fixes
    /// which number opens which page.
    /// </summary>
    public enum ePage
    {
        MODES,
        EQUIPMENT,
        OVERVIEW,
        SKILLS,
        CONTROLS,
        ABOUT,
    }

    // PUBLIC HELPERS
    // INPUT:
    // int page       - page to show
    public CDH_HelpScreen(int page)
    {
        // Example: page 4 selects CONTROLS. Any number outside 0–5 falls to the default and gets
        // the OVERVIEW title. Every page but ABOUT uses the same body text resource, and ABOUT
        // gets empty text.
        switch ((ePage)page)
        {
        case ePage.MODES:
            m_title  = (XString)Window.ResString("IDS_HELP_MODES");
            m_text = (XString)Window.ResString("IDS_DLG_HELP_CONTROLS_TEXT");
            break;
        case ePage.EQUIPMENT:
            m_title  = (XString)Window.ResString("IDS_HELP_EQUIPMENT");
            m_text = (XString)Window.ResString("IDS_DLG_HELP_CONTROLS_TEXT");
            break;
        case ePage.OVERVIEW:
            m_title  = (XString)Window.ResString("IDS_HELP_OVERVIEW");
            m_text = (XString)Window.ResString("IDS_DLG_HELP_CONTROLS_TEXT");
            break;
        case ePage.SKILLS:
            m_title  = (XString)Window.ResString("IDS_HELP_SKILLS");
            m_text = (XString)Window.ResString("IDS_DLG_HELP_CONTROLS_TEXT");
            break;
        case ePage.CONTROLS:
            m_title  = (XString)Window.ResString("IDS_HELP_CONTROLS");
            m_text = (XString)Window.ResString("IDS_DLG_HELP_CONTROLS_TEXT");
            break;
        case ePage.ABOUT:
            m_title  = (XString)Window.ResString("IDS_HELP_ABOUT");
            m_text = (XString)"";
            break;
        default:
            m_title  = (XString)Window.ResString("IDS_HELP_OVERVIEW");
            m_text = (XString)Window.ResString("IDS_DLG_HELP_CONTROLS_TEXT");
            break;
        }
    }

    // BASE CLASS API
    public override void Init()
    {
        // The caption and buttons come from the title chosen in the constructor. The widget tree
        // below must be built and passed to setLayoutWidget before base.Init() runs at the end.
        setCaptionText((string)m_title, false);
        setButtons("IDS_BTN_BACK", null);

        // Outer box of fixed size, 300 by 200. The inset inside it fills it completely.
        Window everythingwindow = new Window(false);
        everythingwindow.SetAlign(1);
        everythingwindow.SetDesiredWidth(300);
        everythingwindow.SetDesiredHeight(200);

        InsetPanel outerinset = new InsetPanel();
        outerinset.SetPercentWidth(100, 0, 0);
        outerinset.SetPercentHeight(100, 0, 0);
        outerinset.SetOutsetSpacing(5, 0, 0, 0);

        ScrollingContainer scrollwindow = new ScrollingContainer();
        // The text area sits in cell (0,0). The vertical scroller added later takes cell (1,0) to
        // its right.
        scrollwindow.SetCellPos(0, 0, 1, 1);
        scrollwindow.SetPercentWidth(100, 0, 0);
        scrollwindow.SetPercentHeight(100, 0, 0);
        
        // Only the text width is tied to the container. The scrolling container moves the text
        // when it is taller than the visible area.
        TextWindow textwindow = new TextWindow(m_text, SimpleDialog.DLG_MESSAGE_FONT_ACTIVE);
        textwindow.SetLayoutType(Window.ELayoutType.LT_SIMPLE);
        textwindow.SetPercentWidth(100, 0, 0);
        scrollwindow.AddToFront(textwindow);

        outerinset.AddToFront(scrollwindow);

        // The scroller is bound to scrollwindow, so it drives that container's vertical offset.
        ScrollingContainer.VertScroller s = new ScrollingContainer.VertScroller(scrollwindow);
        s.SetCellPos(1, 0, 1, 1);
        s.SetOutsetSpacing(3, 5, 3, 4);
        outerinset.AddToFront(s);

        everythingwindow.AddToFront(outerinset);

        setLayoutWidget(everythingwindow, CDH_WidgetScreen.eLayoutPosition.LAYOUT_CENTER);
        base.Init();
    }

    public override SoftkeysContainer PopulateSofkeys()
    {
        return new SoftkeysContainer(this);
    }
    
    /// <summary>
    /// Only these two command codes are handled. Other events pass through uncleared, so later
    /// handlers can still see them.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        switch (e.m_cmd)
        {
        case 129075783:
        case 555763780:
            SetInterrupt(2);
            e.Clear();  // clear the event to prevent it from being processed further
            break;
        }
    }
    

    // DATA:
    private XString        m_title = new XString();
    private XString        m_text = new XString();
}
