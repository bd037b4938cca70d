/*
 * Shows the help screen as five scrolling text tabs, one of them an About tab whose text is
 * replaced by a longer version once the embedded unlock window reports its gesture done. The
 * constructor builds both About texts up front. AddTab keeps a reference to the About text window,
 * and Update swaps in the longer text at most once. Closing the screen sends the command that
 * reopens the menu window.
 */
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;
using Color = com.zenmetor.shared.Color;
using MediaPlayer = Microsoft.Xna.Framework.Media.MediaPlayer;
using Song = Microsoft.Xna.Framework.Media.Song;

public class CHelpScreen : CBaseScreen
{
    private TextWindow m_pAboutWnd;
    private CTabWindow m_tabWindow;
    private XString m_advancedAbountText = new XString();
    private ImageRes m_honeycombUp = new ImageRes();

    private CUnlockWindow m_pUnlockWnd;
    private bool m_isHiddenTextLocked;

    /// <summary>
    /// Each tab is a simple-layout window holding a scrolling container in cell 0 and its vertical
    /// scroller in cell 1; the returned text window lets the caller change that tab's text later.
    /// </summary>
    private TextWindow AddTab(XString title, XString text)
    {
        Window tab = new Window(false);
        tab.SetCorner(m_tabWindow.Left(), m_tabWindow.Top());
        tab.SetLayoutType(ELayoutType.LT_SIMPLE);

        ScrollingContainer scroll = new ScrollingContainer();
        scroll.SetCellPos(0, 0, 1, 1);
        scroll.SetOutsetSpacing(10,10,10,10);

        scroll.SetPercentWidth(100, 0, 0);
        scroll.SetPercentHeight(100, 0, 0);

        TextWindow window = new TextWindow(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        window.SetPercentWidth(100, 0, 0);
        window.SetLayoutType(ELayoutType.LT_SIMPLE);

        scroll.AddToFront(window);
        tab.AddToFront(scroll);

        ScrollingContainer.VertScroller vert = new ScrollingContainer.VertScroller(scroll);
        vert.SetCellPos(1, 0, 1, 1);
        vert.SetOutsetSpacing(3,5,3,4);
        tab.AddToFront(vert);

        m_tabWindow.AddTab(title, tab, new SScreenAdaptingConstant(15, 20, -1));

        return window;
    }    
    
    private void ShowHiddenInfo()
    {
        m_pAboutWnd.SetText(m_advancedAbountText.ToChar());
    }
    
    public CHelpScreen()
        : base(false, false, true, false, true)
    {
        m_pAboutWnd = null;
        m_isHiddenTextLocked = true;
        m_pUnlockWnd = null;

        SetTitleText(Window.ResString("IDS_MENU_HELP"));
        
        m_tabWindow = new CTabWindow(false);
        m_tabWindow.SetPercentHeight(100);
        m_tabWindow.SetPercentWidth(100);
        GetContentContainter().AddToFront(m_tabWindow);

        var now = System.DateTime.Now;
        int year = 1;
        int month = 1;
        int day = 0;
        
        XString dateString = XString.Format(Window.ResString("IDS_HELP_TEXT_ABOUT"), year, month, day);
        // The basic About text appends the local time at which the screen was built, so it does
        // not change while the screen stays open.
        dateString += "\n" + new XString(now.ToString());

        dateString += "\n" + Window.ResString("IDS_ZENMETOR_ID");
        // A client ID of -1 means none is known, so the unavailable string is shown instead of a
        // number.
        if(CNGS.GetInstance().GetLocalUser().GetClientID() != -1)
        {
            dateString += XString.Format("%d", CNGS.GetInstance().GetLocalUser().GetClientID());
        }
        else
        {
            dateString += Window.ResString("IDS_ZENMETOR_ID_UNAVAILABLE");
        }

        // The longer text starts with the whole basic text and adds server and service
        // identifiers; it is only displayed after unlocking.
        m_advancedAbountText = dateString + "\n";
        m_advancedAbountText += new XString("NGServ url:") + "http://ngserv.example/bounty/";
        m_advancedAbountText += new XString("\ngOffer url:") + "http://offers.example/offers/";
        m_advancedAbountText += new XString("\ngOffer id: " + "YOUR_GOFFER_APP_ID");
        m_advancedAbountText += "\nFlurry ID:" + new XString("YOUR_FLURRY_APP_KEY");
    
        AddTab(Window.ResString("IDS_HELP_TITLE_INTRO"), Window.ResString("IDS_HELP_TEXT_INTRO"));
        // Only the About tab's text window is kept, since it is the one whose text changes.
        m_pAboutWnd = AddTab(Window.ResString("IDS_TITLE_ABOUT"), dateString);
        AddTab(Window.ResString("IDS_HELP_CONTROLS"), Window.ResString("IDS_HELP_TEXT_CONTROLS"));
        AddTab(Window.ResString("IDS_MENU_EQUIPMENT"), Window.ResString("IDS_HELP_TEXT_EQUIPMENT"));
        AddTab(Window.ResString("IDS_HELP_TITLE_MISSIONS"), Window.ResString("IDS_HELP_TEXT_MISSIONS"));
        
        m_tabWindow.SetCurrTab(0, false);

        m_honeycombUp.Create("SUR_MENU_HONEYCOMD_UP");


        m_pUnlockWnd = new CUnlockWindow();
        AddToFront(m_pUnlockWnd);
    }

    public override void Paint(ref ICGraphics2d g)
    {
        DrawTileImageHoriz(ref g, m_honeycombUp, 0, 0, Width());
    }

    public override void Dispose()
    {
        WindowApp.HandleTunnelCommand(eCKCommands.CK_CMD_OPEN_WINDOW_MENU, null, null, null);

        base.Dispose();
    }

    public override void Update()
    {
        // Clearing the flag first makes the swap happen once, even though IsUnlocked stays true
        // afterwards.
        if (m_pUnlockWnd.IsUnlocked() && m_isHiddenTextLocked)
        {
            m_isHiddenTextLocked = false;
            ShowHiddenInfo();
        }
    }
}
