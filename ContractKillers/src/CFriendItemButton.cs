/// <summary>
/// Builds a fixed-layout friend entry as a pressable button. The constructor sizes the button to
/// the normal frame image and fills one inner cell-layout window with a picture and a column of
/// texts and separators. Paint draws the frame that matches the pressed state beneath those
/// children. The name, level and bounty count shown are fixed literals, not read from any friend
/// data.
/// </summary>
public class CFriendItemButton : DRADARIA_Button
{
    private ImageWindow m_frameWin;
    private ImageRes m_frameImg = new ImageRes();
    private ImageRes m_frameImgActive = new ImageRes();

    private int m_type;

    public override void Update()
    {
        base.Update();
    }

    public CFriendItemButton()
    {
        SetLayoutType(ELayoutType.LT_SIMPLE);

        var whiteFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_TEXT);
        whiteFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_WHITE);
        var stdRedFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_GREY);
        var redFont = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STATUS_17_RED);

        m_frameImgActive = new ImageRes("SUR_FRAME_RED_FRIENDS_ACTIVE");
        m_frameImg = new ImageRes("SUR_FRAME_RED_FRIENDS");
        
        Window wnd = new Window(false);
        // The button takes the size of the normal frame, and the inner window is placed inside it
        // with top-center alignment.
        SetSize(Window.ImageWidth(m_frameImg.Surface), Window.ImageHeight(m_frameImg.Surface));
        wnd.SetLayoutType(Window.ELayoutType.LT_CELL);
        wnd.SetInsetSpacing(5,6,5,0);

            Window ico = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, new ImageRes("SUR_BOUNTY_MENU_FRIEND_USER_PIC"));
            ico.SetAlign((int)Window.EWindowAlign.WA_TOP|(int)Window.EWindowAlign.WA_CENTER);
            // The picture fills column 0 and spans all five rows used by column 1.
            ico.SetCellPos(0, 0, 1, 5);
            wnd.AddToFront(ico);

            ico = new TextWindow(new XString("FREDDY KRUGER"), stdRedFont);
            ico.SetAlign((int)Window.EWindowAlign.WA_TOP|(int)Window.EWindowAlign.WA_CENTER);
            ico.SetCellPos(1, 0, 1, 1);
            ico.SetPercentHeight(30, 0, 0);
            wnd.AddToFront(ico);
            
            ico = new TextWindow(new XString("LVL 30"), stdRedFont);
            ico.SetAlign((int)Window.EWindowAlign.WA_TOP|(int)Window.EWindowAlign.WA_CENTER);
            ico.SetCellPos(1, 1, 1, 1);
            wnd.AddToFront(ico);

            ico = new SeparateLineRed();
            ico.SetAlign((int)Window.EWindowAlign.WA_TOP| (int)Window.EWindowAlign.WA_CENTER);
            ico.SetPercentWidth(80);
            ico.SetPercentHeight(2);
            ico.SetCellPos(1, 2, 1, 1);
            wnd.AddToFront(ico);

            ico = new WindowTransparent();
            ico.SetAlign((int)Window.EWindowAlign.WA_TOP | (int)Window.EWindowAlign.WA_CENTER);
            ico.SetPercentWidth(80);
            ico.SetHeightByContent();
            ico.SetCellPos(1, 3, 1, 1);
                // This nested row puts the bounties label at the left of its own cell 0 and the
                // count at the right of cell 1.
                var elem = new TextWindow(Window.ResString("IDS_MENU_FRIEND_BOUNTIES"), redFont);
                elem.SetAlign((int)Window.EWindowAlign.WA_LEFT);
                elem.SetCellPos(0, 0, 1, 1);                
                ico.AddToFront(elem);

                elem = new TextWindow(new XString("60"), redFont);
                elem.SetAlign((int)Window.EWindowAlign.WA_RIGHT);
                elem.SetCellPos(1, 0, 1, 1);                
                ico.AddToFront(elem);
            wnd.AddToFront(ico);

            ico = new SeparateLineRed();
            ico.SetAlign((int)Window.EWindowAlign.WA_TOP| (int)Window.EWindowAlign.WA_CENTER);
            ico.SetPercentWidth(80);
            ico.SetPercentHeight(17);
            // Rows 2 and 4 of column 1 are both red separators; this lower one takes 17 percent of
            // the height, against 2 percent for the upper one.
            ico.SetCellPos(1, 4, 1, 1);
            wnd.AddToFront(ico);
        
        wnd.SetAlign((int)Window.EWindowAlign.WA_TOP | (int)Window.EWindowAlign.WA_CENTER);
        AddToFront(wnd);
    }
    
    public override void Paint(ref ICGraphics2d g)
    {
        // The frame is drawn before base.Paint so the child windows appear over it; the pressed
        // state switches to the active frame image.
        if (IsPressed())
            DrawImage(ref g, m_frameImgActive, 0, 0);
        else
            DrawImage(ref g, m_frameImg, 0, 0);

        base.Paint(ref g);
    }
    public override void OnPointerEvent(ref Event e)
    {
        base.OnPointerEvent(ref e);
    }
}
