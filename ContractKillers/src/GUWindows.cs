/*
 * Provides reusable widgets built on the Window tree. There are helpers that wrap content in
 * layout cells, buttons that turn a press followed by a release into a tunnel command, stretched
 * image strips and labels, and an animated container. Most widgets add their children first and
 * then size themselves with SetWidthByContent and SetHeightByContent. The widgets that create
 * surfaces through App.SurfaceManager release the same ids or surfaces in Dispose. AnimatedWindow
 * drives its opening and closing easing through a three-state machine. The last two classes build
 * social rows: a gift or award notice, and a friend entry whose Target button starts a targeting
 * mission.
 */
using com.zenmetor.shared;
using System;
using System.IO;

public static class ServiceWindows
{
    public static SScreenAdaptingConstant MARGIN_BARTEXT = new SScreenAdaptingConstant(2, 4);
    /// <summary>
    /// These fonts are fetched when the class's static fields are first initialized, so CFontMgr
    /// must already hold them by the first use of ServiceWindows.
    /// </summary>
    public static CFont DLG_NAMES_28_WHITE = CFontMgr.GetInstance().GetFont((int)(eGameFont.FONT_NAMES_28_WHITE));
    public static CFont DLG_STAT_NUMBERS = CFontMgr.GetInstance().GetFont((int)(eGameFont.FONT_STAT_NUMBERS));

    /// <summary>
    /// Bit flags combined with | and tested by SetSizesByContent; CONTENT_BY_BOTH evaluates to 3,
    /// which sizes both axes.
    /// </summary>
    public static int CONTENT_BY_HEIGHT = 1;
    public static int CONTENT_BY_WIDTH = 2;
    public static int CONTENT_BY_BOTH = CONTENT_BY_HEIGHT | CONTENT_BY_WIDTH;
    public static int NOT_SOUND = -1;

    /// <summary>
    /// Tests each bit on its own: 2 sizes the width, 1 sizes the height, 3 sizes both, and the
    /// default 0 leaves the size alone; a null window is ignored.
    /// </summary>
    public static void SetSizesByContent(Window wnd, int setSizesByContent = 0)
    {
        if (wnd != null)
        {
            if (ServiceWindows.CONTENT_BY_WIDTH == (setSizesByContent & ServiceWindows.CONTENT_BY_WIDTH))
                wnd.SetWidthByContent(0, 0);
            if (ServiceWindows.CONTENT_BY_HEIGHT == (setSizesByContent & ServiceWindows.CONTENT_BY_HEIGHT))
                wnd.SetHeightByContent(0, 0);
        }
    }
    /// <summary>
    /// Wraps content, when given, in a fresh container so it can be placed and sized as one table
    /// cell; sizing runs after the child is added so content-based sizes include it.
    /// </summary>
    public static Window createTD(Window content, int setSizesByContent = 0)
    {
        Window tdw = new Window(false);
        if (content != null)
            tdw.AddToFront(content);
        SetSizesByContent(tdw, setSizesByContent);
        return tdw;
    }
    public static Window createTD(Window content, int col, int row, int setSizesByContent = 0)
    {
        Window tdw = createTD(content, setSizesByContent);
        // Places the wrapper in the parent's grid at (col, row), spanning one column and one row.
        tdw.SetCellPos(col, row, 1, 1);
        return tdw;
    }
}
/// <summary>
/// Hosts an SG_Presenter and forwards drawing and per-frame updates to it.
/// </summary>
public class PresenterWindow : WindowTransparent
{
    public PresenterWindow(SG_Presenter presenter_, bool deletePresenter_ = true)
    {
        this.presenter = presenter_;
        this.deletePresenter = deletePresenter_;

        // The presenter is required; every Paint and Update call dereferences it.
        GlobalFunctions.CHECK(this.presenter != null, "SG_Presenter pointer");
    }
    public override void Dispose()
    {
        // Only an owned presenter reference is dropped here; when deletePresenter is false the
        // reference is left as it is.
        if(this.deletePresenter)
            this.presenter = null;
        base.Dispose();
    }
    public override void Paint(ref com.zenmetor.shared.ICGraphics2d g)
    {
        // Draws at the centre of the application screen rather than of this window; for example, a
        // 1024x768 app draws at (512, 384).
        presenter.Draw(WindowApp.Width() / 2, WindowApp.Height() / 2);
    }

    public override void Update()
    {
        // Advances the presenter by the frame's elapsed milliseconds once per window update.
        presenter.Update(WindowApp.DeltaTimeMS());
    }

    protected SG_Presenter presenter;
    bool deletePresenter;
}
/// <summary>
/// Inset panel holding one replaceable TextWindow plus a pressed flag, which is shown by switching
/// the text's font.
/// </summary>
public class StretchTextControl : InsetPanel
{
    public StretchTextControl()
    {
        m_state = false;
        m_pTxtWnd = null;
    }

    public StretchTextControl(TextWindow w)
    {
        m_state = false;
        m_pTxtWnd = null;
        setTextWindow(w);
    }

    public void setPressed(bool state)
    {
        m_state = state;
        // Font index 1 is used while pressed and 0 otherwise; before a text window is set, only
        // the flag changes.
        if (m_pTxtWnd != null)
            m_pTxtWnd.SetSelectedFontNum(m_state ? 1 : 0);
    }

    public bool getPressed()
    {
        return m_state;
    }

    public void setTextWindow(TextWindow pTxtWnd)
    {
        // Any previous text window is closed before the new one is adopted, so only one text child
        // remains; pTxtWnd must be non-null because it is aligned at once.
        if (m_pTxtWnd != null)
        {
            m_pTxtWnd.Close();
        }
        m_pTxtWnd = pTxtWnd;
        m_pTxtWnd.SetAlign(CAlign.HVCENTER);
        AddToFront(m_pTxtWnd);
        // Resizing after AddToFront makes the panel fit the new text.
        SetWidthByContent();
        SetHeightByContent();
    }

    public void setTextWindowWithIcon(TextWindow pTxtWnd, ImageRes icon, int iconOffsetX = 20)
    {
        if (m_pTxtWnd != null)
        {
            m_pTxtWnd.Close();
        }
        m_pTxtWnd = pTxtWnd;
        // The icon is added before the text, aligned left and centred vertically, and pushed in by
        // iconOffsetX, while the text stays centred over the whole panel.
        ImageWindow icoWnd = new ImageWindow(ImageWindow.EFillType.FT_SINGLE, icon);
        AddToFront(icoWnd);
        icoWnd.SetAlign(CAlign.LEFT | CAlign.CENTER_VERTICAL);
        icoWnd.SetOutsetSpacing(0, iconOffsetX);
        AddToFront(m_pTxtWnd);
        m_pTxtWnd.SetAlign(CAlign.HVCENTER);
        SetWidthByContent();
        SetHeightByContent();
    }

    public TextWindow getTextWindow()
    {
        return m_pTxtWnd;
    }
    TextWindow m_pTxtWnd;
    bool m_state;
};

/// <summary>
/// Wraps a window and fires a tunnel command carrying m_command and three integer parameters when a
/// press on it is followed by a release inside its bounds.
/// </summary>
public class CommandWindow : WindowTransparent
{
    public CommandWindow(Window w, int command, int p0 = 0, int p1 = 0, int p2 = 0, string sound = "IDM_BUTTON_PRESSED")
    {
        m_command = command;
        m_p0 = p0;
        m_p1 = p1;
        m_p2 = p2;
        m_sound = sound;
        m_wnd = w;
        m_pressed = false;

        // Activate inner window
        if (m_wnd != null)
        {
            (this).AddToFront(m_wnd);
        }

        // Auto width and height
        ServiceWindows.SetSizesByContent(this, ServiceWindows.CONTENT_BY_BOTH);

        // Reset flags
        m_flags &= ~(ID_FLAG_AUTO_POINTER_PRESSED);
        m_flags &= ~(ID_FLAG_STRICT_POINTERS_COORD);
    }

    /// <summary>
    /// Only records the press and consumes the event; the command is decided on release.
    /// </summary>
    public override void OnPointerPressed(ref Event e)
    {
        string sound = this.m_sound;
        m_pressed = true;
        e.Clear();
    }
    public override void OnPointerReleased(ref Event e)
    {
        if (m_pressed)
        {
            // The coordinates are cast from uint to int, so a release left of or above the window
            // becomes negative and fails the test. For example, with Width 100 a release at x=120
            // cancels the command. The press state is cleared either way.
            if ((int)e.ParamsUint(0) >= 0 && (int)e.ParamsUint(0) < Width() &&
                (int)e.ParamsUint(1) >= 0 && (int)e.ParamsUint(1) < Height())
            {
                WindowApp.HandleTunnelCommand((uint)m_command, m_p0, m_p1, m_p2);
            }
            m_pressed = false;
            e.Clear();
        }
    }
    public override void OnUnhandledEvent(ref Event e)
    {
        Event.EType eType = e.m_type;
        return;
    }

    private int m_command;
    private int m_p0;
    private int m_p1;
    private int m_p2;
    private string m_sound;
    private bool m_pressed;

    protected Window m_wnd;
};


// cell based command window that redirects the callback into the child
// usefull for tunnel commands (container and children are in the same cell)
public class CommandWindowPressed : CommandWindow
{
    public CommandWindowPressed(Window w, int command, int p0 = 0, int p1 = 0, int p2 = 0, string sound = "IDM_BUTTON_PRESSED") :
        base(w, command, p0, p1, p2, sound)
    {
    }

    /// <summary>
    /// Handles only EventId_CommandWindowPressedOff, sending a release to the inner window itself
    /// (not to its children) so it can drop its pressed look; other commands are ignored here.
    /// </summary>
    public override void OnCommand(ref Event e)
    {
        uint cmd = e.m_cmd;
        if (cmd == GlobalEventIds.EventId_CommandWindowPressedOff)
        {
            if (m_wnd != null)
            {
                m_wnd.OnPointerReleased(ref e);
            }
        }
    }
    /// <summary>
    /// Forwards the press to the inner window and then to each of its direct children, front to
    /// back, before the base class records the press.
    /// </summary>
    public override void OnPointerPressed(ref Event e)
    {
        if (m_wnd != null)
        {
            m_wnd.OnPointerPressed(ref e);
            for (Window childWnd = m_wnd.FrontChild(); childWnd != null; childWnd = childWnd.Next())
            {
                childWnd.OnPointerPressed(ref e);
            }
        }
        base.OnPointerPressed(ref e);
    }
    /// <summary>
    /// Mirrors the press path, so inner controls see the release before the base class decides
    /// whether to fire the command.
    /// </summary>
    public override void OnPointerReleased(ref Event e)
    {
        if (m_wnd != null)
        {
            m_wnd.OnPointerReleased(ref e);
            for (Window childWnd = m_wnd.FrontChild(); childWnd != null; childWnd = childWnd.Next())
            {
                childWnd.OnPointerReleased(ref e);
            }
        }
        base.OnPointerReleased(ref e);
    }
}

/// <summary>
/// Horizontal button strip built from three top-row images around a text child.
/// </summary>
public class StretchButton : StretchTextControl
{
    public StretchButton(string leftImageID, string centerImageID, string rightImageID)
    {
        // Only the top row of the panel's images is loaded; the bottom row, side borders and
        // filler are disabled or released, so the button draws as one horizontal strip.
        this.imgCornerLeftTop.Create(leftImageID);
        this.imgBorderTop.Create(centerImageID);
        this.imgCornerRightTop.Create(rightImageID);
        DisableBottom(); imgBorderLeft.Release(); imgBorderRight.Release(); imgFiller.Release();

        int widthicon;
        int height;
        // Spacing comes from the left corner image: a 40x60 corner gives height/4 = 15 and width/2
        // = 20, and the spacer child added below is 40x30.
        GetImageSize(this.imgCornerLeftTop, out widthicon, out height);
        this.SetInsetSpacing(height / 4, widthicon / 2);
        this.AddToFront(new SpacerWindow(widthicon, height / 2));
    }
}

/// <summary>
/// Transparent window that draws a three-part image line at an origin and length set by SetSizes.
/// </summary>
public class WindowLine : WindowTransparent
{
    public WindowLine(ImageRes corner1, ImageRes middle, ImageRes corner2, bool vertical = true)
    {
        m_corner1 = corner1;
        m_middle = middle;
        m_corner2 = corner2;
        m_vertical = vertical;
    }

    /// <summary>
    /// m_left and m_top are the draw origin, and size is the line length along the chosen axis.
    /// </summary>
    public void SetSizes(int x, int y, int size)
    {
        // The origin is narrowed to short, so an x or y outside -32768..32767 wraps around.
        m_left = (short)x;
        m_top = (short)y;
        m_size = size;
    }

    public override void Paint(ref com.zenmetor.shared.ICGraphics2d g)
    {
        // Passes the three image surfaces, the origin and the length to the vertical or the
        // horizontal line drawer; vertical is the constructor's default.
        if (m_vertical)
            DrawLineImageVert(ref g, m_corner1.Surface, m_middle.Surface, m_corner2.Surface, (int)m_left, (int)m_top, m_size);
        else
            DrawLineImageHoriz(ref g, m_corner1.Surface, m_middle.Surface, m_corner2.Surface, (int)m_left, (int)m_top, m_size);
    }

    private bool m_vertical;
    private int m_size;
    private ImageRes m_middle = new ImageRes();
    private ImageRes m_corner1 = new ImageRes();
    private ImageRes m_corner2 = new ImageRes();
};

/// <summary>
/// Empty transparent window that reserves width x height in a layout; the fixed-size and
/// fixed-position flags are cleared after the desired size is set.
/// </summary>
public class SpacerWindow : WindowTransparent
{
    public SpacerWindow(int width, int height)
    {
        SetDesiredHeight((int)height);
        SetDesiredWidth((int)width);
        ClearFlags(Window.ID_FLAG_WIDTH_FIXED | Window.ID_FLAG_HEIGHT_FIXED | Window.ID_FLAG_BOTTOM_FIXED | Window.ID_FLAG_LEFT_FIXED);
    }
}

public class StretchWindowRed : InsetPanel
{
    public StretchWindowRed()
    {
        SetWidthByContent(0, 0);
        SetHeightByContent(0, 0);
    }
}

/// <summary>
/// Separator drawn from three stretched images across the window's width.
/// </summary>
public class SeparateLineRed : Window
{
    public SeparateLineRed()
        : base(false)
    {
        imgLineCenter = new ImageRes("IDB_BOUNTY_MENU_SEPARATE_LINE_CENTER");
        imgLineRight = new ImageRes("IDB_BOUNTY_MENU_SEPARATE_LINE_RIGHT");
        imgLineLeft = new ImageRes("IDB_BOUNTY_MENU_SEPARATE_LINE_LEFT");
    }

    public override void Paint(ref ICGraphics2d g)
    {
        // Stretches the left, centre and right images across the full width from (0,0), with 1
        // passed as the height.
        DrawRectImageHoriz(ref g, imgLineLeft.Surface, imgLineCenter.Surface, imgLineRight.Surface, 0, 0, this.Width(), 1);
    }

    private ImageRes imgLineCenter;
    private ImageRes imgLineLeft;
    private ImageRes imgLineRight;
}

/// <summary>
/// Base image with an optional icon centred on top, sized to fit both.
/// </summary>
public class ImageWindowWithIcon : Window
{
    public ImageWindowWithIcon(string imageId, string iconId)
        : base(false)
    {
        m_imageId = "";
        m_iconId = "";
        m_imageId = imageId;
        m_iconId = iconId;

        // Surfaces are created by id here and released by the same ids in Dispose, so m_imageId
        // and m_iconId must keep these values.
        ICRenderSurface img = App.SurfaceManager().CreateSurface(imageId);

        ImageWindow imgwnd = new ImageWindow();
        imgwnd.SetFillType(ImageWindow.EFillType.FT_SINGLE);
        imgwnd.SetImage(img);
        this.AddToFront(imgwnd);

        // A null iconId skips the icon and leaves only the base image; Dispose makes the same
        // check before releasing.
        if (m_iconId != null)
        {
            ICRenderSurface iconimg = App.SurfaceManager().CreateSurface(iconId);
            ImageWindow icon = new ImageWindow();
            icon.SetImage(iconimg);
            icon.SetLayoutType(Window.ELayoutType.LT_ALIGN);
            icon.SetAlign(CAlign.HVCENTER);

            this.AddToFront(icon);
        }

        // Sizing happens after both children are added so the window fits them.
        SetHeightByContent();
        SetWidthByContent();
    }

    private string m_imageId;
    private string m_iconId;
    public override void Dispose()
    {
        App.SurfaceManager().ReleaseSurface(m_imageId);
        if (m_iconId != null)
        {
            App.SurfaceManager().ReleaseSurface(m_iconId);
        }
        base.Dispose();
    }
}

/// <summary>
/// Button drawn as a horizontally stretched three-part image behind a single line of text, with a
/// width taken from the text unless forced.
/// </summary>
public class StretchImageButton : DRADARIA_Button
{
    private ICRenderSurface leftImage;
    private ICRenderSurface rightImage;
    private ICRenderSurface centerImage;
    private CFont m_pFont;
    private XString m_text = new XString();
    private int m_forceWidth;

    public StretchImageButton(XString text, String leftImageID, String centerImageID, String rightImageID)
    {
        m_forceWidth = 0;
        leftImage = App.SurfaceManager().CreateSurface(leftImageID);
        rightImage = App.SurfaceManager().CreateSurface(rightImageID);
        centerImage = App.SurfaceManager().CreateSurface(centerImageID);
        m_text.CopyFrom(ref text);

        SetLayoutType(Window.ELayoutType.LT_ALIGN);
        SetAlign(CAlign.CENTER_HORIZONTAL | CAlign.TOP);

        m_pFont = (CFontMgr.GetInstance()).GetFont(eGameFont.FONT_ITEMS_22_WHITE);

        // The initial width is the text width plus one left-cap width, for example 100 + 10 = 110;
        // the SetRect override computes its own width whenever it runs.
        int w = m_pFont.MeasureTextWidth((m_text));
        w += (Window.ImageWidth(leftImage));

        TextWindow pTexWind = new TextWindow(m_text, m_pFont);
        pTexWind.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        pTexWind.SetAlign(CAlign.CENTER_HORIZONTAL | CAlign.TOP);
        pTexWind.SetOutsetSpacing(4 * App.Scale(), 0, 0, 0);
        pTexWind.SetSize(w, Window.ImageHeight(centerImage));
        this.AddToFront(pTexWind);

        SetSize(w, Window.ImageHeight(centerImage));
    }
    public override void Dispose()
    {
        App.SurfaceManager().ReleaseSurface(leftImage);
        App.SurfaceManager().ReleaseSurface(rightImage);
        App.SurfaceManager().ReleaseSurface(centerImage);
        base.Dispose();
    }

    /// <summary>
    /// Stores the width and re-runs SetRect with forced layout so it applies at once; a value of 0
    /// or less returns to the measured width.
    /// </summary>
    public void ForceSetWidth(int width)
    {
        m_forceWidth = width;
        SetRect(Left(), Top(), Width(), Height(), true);
    }

    public override void Paint(ref ICGraphics2d g)
    {
        if (IsPressed())
        {
            // While pressed, only the stretched background is drawn inside the blend; EndBlend
            // comes before base.Paint, so the text child draws outside it.
            BeginBlend(ref g, 0.7f, 0, 0, 0, false, false);
        }

        DrawRectImageHoriz(ref g, leftImage, centerImage, rightImage, 0, 0, Width(), Height());

        if (IsPressed())
        {
            EndBlend(ref g);
        }

        base.Paint(ref g);
    }
    /// <summary>
    /// Ignores the requested size. The width is the text width plus four left-cap widths (100 +
    /// 4*10 = 140), unless ForceSetWidth set a positive width such as 180. The height is always the
    /// centre image's height.
    /// </summary>
    public override void SetRect(int p_x, int p_y, int p_width, int p_height, bool forceLayout)
    {
        int w = m_pFont.MeasureTextWidth((m_text));
        w += ((Window.ImageWidth(leftImage) * 4));
        if (m_forceWidth > 0)
        {
            w = m_forceWidth;
        }

        base.SetRect(p_x, p_y, w, Window.ImageHeight(centerImage), forceLayout);
    }
};

/// <summary>
/// Text label with an optional image beside it, laid out in one grid row.
/// </summary>
public class LabelWithIcon : Window
{
    public LabelWithIcon(string imageResId, XString str, bool textFirst = true, CFont font = null, int textOutsetTop = 0)
        : base(false)
    {
        Create(imageResId, str, textFirst, font, textOutsetTop);
    }

    public LabelWithIcon(string imageResId, int amount)
        : base(false)
    {
        // Shows a gain with a leading plus sign, so 25 becomes "+25".
        XString str = "+" + new XString(amount);
        Create(imageResId, str, true, null, 0);
    }
    public void Create(string imageResId, XString str, bool textFirst = true, CFont font = null, int textOutsetTop = 0)
    {
        m_imageResId = imageResId;

        // Without a font argument, FONT_STAT_NUMBERS is used.
        if (font == null)
        {
            font = CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS);
        }
        m_txtWin = new TextWindow(str, font);
        m_txtWin.SetAlign(CAlign.HVCENTER);
        m_txtWin.SetOutsetSpacing(textOutsetTop, 0, 0, 0);

        if (imageResId != null)
        {
            ImageWindow imgWin = new ImageWindow();
            imgWin.SetImage(App.SurfaceManager().CreateSurface(m_imageResId));
            imgWin.SetAlign(CAlign.HVCENTER);
            // Text and image take grid cells (0,0) and (1,0), with textFirst deciding which comes
            // first; without an image the text sits alone in (0,0).
            if (textFirst)
            {
                AddToFront(m_txtWin, 0, 0);
                AddToFront(imgWin, 1, 0);
            }
            else
            {
                AddToFront(imgWin, 0, 0);
                AddToFront(m_txtWin, 1, 0);
            }
        }
        else
        {
            AddToFront(m_txtWin, 0, 0);
        }

        SetWidthByContent();
        SetHeightByContent();
    }
    public override void Dispose()
    {
        // Releases the surface that Create made, using the same id.
        App.SurfaceManager().ReleaseSurface(m_imageResId);
        base.Dispose();
    }

    /// <summary>
    /// Always switches to FONT_STAT_NUMBERS, even if Create was given another font;
    /// SetTextWithSameFont keeps the current font.
    /// </summary>
    public void SetText(XString text)
    {
        m_txtWin.SetText(text, CFontMgr.GetInstance().GetFont(eGameFont.FONT_STAT_NUMBERS));
    }
    public void SetTextWithSameFont(ref XString text)
    {
        m_txtWin.SetText(text);
    }

    private TextWindow m_txtWin;
    private string m_imageResId = "";
};

/// <summary>
/// Transparent container that plays an optional easing when it opens and when it closes, stepping
/// through STARTING, WORKING and CLOSING.
/// </summary>
public class AnimatedWindow : WindowTransparent
{
    public enum EState
    {
        STATE_STARTING = 0,
        STATE_WORKING = 1,
        STATE_CLOSING = 2
    };

    public enum EMode
    {
        MODE_START_AND_WAIT = 0,
        MODE_START_AND_DIE = 1,
        MODE_START_AND_CLOSE = 2
    };

    public AnimatedWindow.EMode m_mode;
    public AnimatedWindow.EState m_state;

    /// <summary>
    /// Builds the easing around the current position. A start easing moves from the offset back to
    /// where the window is, and a close easing moves from here to the offset. For example, at
    /// (100,50) with dy=-200, start runs from (100,-150) to (100,50) and close runs from (100,50)
    /// to (100,-150).
    /// </summary>
    void StartCustomEasy(ref SEasyParams @params)
    {
        EasyParams easy = new EasyParams(this, @params.method);
        easy.SetFullTime(@params.time);
        easy.SetOpacity(@params.opacityFrom, @params.opacityTo);
        easy.SetDelayTime(@params.delay);

        int oldLeft = this.Left();
        int oldTop = this.Top();
        if (@params.isStartEasy)
            easy.SetMoving(oldLeft + @params.dx, oldTop + @params.dy, oldLeft, oldTop);
        else
            easy.SetMoving((float)oldLeft, (float)oldTop, oldLeft + @params.dx, oldTop + @params.dy);
        StartEasy(ref easy, AnimatedWindow.FLAG_OPENING);
    }

    /// <summary>
    /// Fills the given parameters in place and sets isSet, which decides whether OnStartupEasy and
    /// Close animate or act at once.
    /// </summary>
    void SetCustomEasy(ref SEasyParams @params, int dx, int dy, float time, float opacityFrom = 1.0f, float opacityTo = 1.0f, float delay = 0.0f, EasyLib.EMethod method = EasyLib.EMethod.LINEAR)
    {
        @params.dx = dx;
        @params.dy = dy;
        @params.opacityFrom = opacityFrom;
        @params.opacityTo = opacityTo;
        @params.time = time;
        @params.delay = delay;
        @params.isSet = true;
        @params.method = method;
    }

    /// <summary>
    /// Settings for one easing; isSet stays false until SetStartEasy or SetCloseEasy fills it.
    /// </summary>
    class SEasyParams
    {
        public SEasyParams()
        {
            isSet = false;
            isStartEasy = false;
        }

        public int dx;
        public int dy;
        public float opacityFrom;
        public float opacityTo;
        public float time;
        public float delay;
        public bool isStartEasy;
        public EasyLib.EMethod method;
        public bool isSet;
    }
    /// <summary>
    /// Both parameter sets start unset, so without SetStartEasy or SetCloseEasy the window opens
    /// and closes without motion.
    /// </summary>
    SEasyParams m_startEasy = new SEasyParams();
    SEasyParams m_closeEasy = new SEasyParams();

    /// <summary>
    /// Begins in STATE_STARTING; the startup easing moves it on from there.
    /// </summary>
    public AnimatedWindow(AnimatedWindow.EMode mode)
    {
        m_mode = mode;
        m_state = AnimatedWindow.EState.STATE_STARTING;

        SetWidthByContent();
        SetHeightByContent();
    }
    public void SetStartEasy(int dx, int dy, float time, float opacityFrom = 1.0f, float opacityTo = 1.0f, float delay = 0.0f, EasyLib.EMethod method = EasyLib.EMethod.LINEAR)
    {
        SetCustomEasy(ref m_startEasy, dx, dy, time, opacityFrom, opacityTo, delay, method);
        // Marks the direction, so StartCustomEasy slides in toward the current position.
        m_startEasy.isStartEasy = true;
    }

    public void SetCloseEasy(int dx, int dy, float time, float opacityFrom = 1.0f, float opacityTo = 1.0f, float delay = 0.0f, EasyLib.EMethod method = EasyLib.EMethod.LINEAR)
    {
        SetCustomEasy(ref m_closeEasy, dx, dy, time, opacityFrom, opacityTo, delay, method);
    }

    /// <summary>
    /// Acts only in STATE_STARTING; without a start easing it calls OnEasyFinished directly so the
    /// state machine still advances.
    /// </summary>
    public override void OnStartupEasy()
    {
        if (m_state == AnimatedWindow.EState.STATE_STARTING)
        {
            if (m_startEasy.isSet)
                StartCustomEasy(ref m_startEasy);
            else
                OnEasyFinished();
        }
    }
    /// <summary>
    /// STARTING turns into WORKING, then the mode decides: START_AND_WAIT stays until Close,
    /// START_AND_DIE closes at once, and START_AND_CLOSE plays the close easing (entering CLOSING)
    /// or closes at once. A finish in CLOSING performs the real close.
    /// </summary>
    public override void OnEasyFinished()
    {
        if (m_state == AnimatedWindow.EState.STATE_STARTING)
        {
            m_state = AnimatedWindow.EState.STATE_WORKING;
            if (m_mode == AnimatedWindow.EMode.MODE_START_AND_DIE)
                base.Close();
            else if (m_mode == AnimatedWindow.EMode.MODE_START_AND_CLOSE)
            {
                if (m_closeEasy.isSet)
                {
                    StartCustomEasy(ref m_closeEasy);
                    m_state = AnimatedWindow.EState.STATE_CLOSING;
                }
                else
                    base.Close();
            }
        }
        else if (m_state == AnimatedWindow.EState.STATE_CLOSING)
        {
            base.Close();
        }
    }
    /// <summary>
    /// With a close easing set, closing is deferred: the easing plays first, and base.Close runs
    /// when OnEasyFinished sees STATE_CLOSING.
    /// </summary>
    public override void Close()
    {
        if (m_closeEasy.isSet)
        {
            StartCustomEasy(ref m_closeEasy);
            m_state = AnimatedWindow.EState.STATE_CLOSING;
        }
        else
            base.Close();
    }
    /// <summary>
    /// True only between the end of the opening easing and the start of closing.
    /// </summary>
    public bool IsWaitingState()
    {
        return m_state == AnimatedWindow.EState.STATE_WORKING;
    }
    public void OnLayoutEasy(int oldLeft, int oldTop, int oldWidth, int oldHeight)
    {
    }
};

/// <summary>
/// One newsfeed row for a received gift or for an award message, built by one of the two
/// constructors.
/// </summary>
public class CGiftRecievenewsWindow : Window
{
    /// <summary>
    /// CMD_SEND_GIFT_BACK is checked in OnCommand; the accept and send-back ids are attached to the
    /// buttons of the award layout.
    /// </summary>
    private const uint CMD_SEND_GIFT_BACK = 3870434425u;
    private const uint CMD_ACCEPT = 1968860452u;
    private const uint CMD_SEND_BACK = 592635684u;

    CItem m_pGiftItem = null;
    private CNGSMessageAward m_pAwardItem;
    private int m_messageIdx;
    SGiftReceivedMessage m_pMessage;
    StretchImageButton
    m_pAcceptButton = null;
    StretchImageButton
    m_pSendGiftBackButton = null;

    /// <summary>
    /// Builds the gift row: a text line on the left, a send-back button on the right for friends,
    /// and a separator line below.
    /// </summary>
    void CreateUserInterface(XString sender, XString itemName, bool from_friend)
    {
        this.SetHeightByContent();
        XString labeltext = new XString();
        if (from_friend)
        {
            // The friend message takes the item name and then the sender name; the server message
            // takes only the item name.
            labeltext = XString.Format(ResString("IDS_GIFT_FROM_FRIEND_NEWSFEED"), itemName.ToChar(), sender.ToChar());
        }
        else
        {
            labeltext = XString.Format(ResString("IDS_GIFT_FROM_SERVER_NEWSFEED"), itemName.ToChar());
        }

        TextWindow txtWind = new TextWindow(labeltext, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        txtWind.SetAlign(CAlign.CENTER_VERTICAL | CAlign.LEFT);
        this.AddToFront(txtWind, 0, 0);
        // The text takes 60% of the row in cell (0,0), and the right-side container takes 40% in
        // cell (1,0).
        txtWind.SetPercentWidth(60, 0, 0);

        Window rightSide = new Window(false);

        if (from_friend)
        {
            m_pSendGiftBackButton = new StretchImageButton((XString)ResString("IDS_FRIENDS_SEND_GIFT_BACK"), "IDB_HUD_TRANSPARENT_BLACK_LEFT", "IDB_HUD_TRANSPARENT_BLACK_TILE", "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
            m_pSendGiftBackButton.SetAlign(Window.CAlign.RIGHT | Window.CAlign.CENTER_VERTICAL);

            // The button's first parameter is this window, which OnCommand compares against so
            // that only this row's button acts.
            m_pSendGiftBackButton.setCommand(CMD_SEND_GIFT_BACK, this, null, null);
            m_pSendGiftBackButton.ForceSetWidth((int)new SScreenAdaptingConstant(180, 360));
            rightSide.AddToFront(m_pSendGiftBackButton, 0, 0);
        }

        this.AddToFront(rightSide, 1, 0);
        rightSide.SetHeightByContent();
        rightSide.SetPercentWidth(40, 0, 0);

        Window separateLine = new SeparateLineRed();
        separateLine.SetOutsetSpacing((int)new SScreenAdaptingConstant(5, 10), 0, 0, 0);
        separateLine.SetDesiredHeight((int)new SScreenAdaptingConstant(5, 10));
        // The separator sits on row 1 and spans both columns under the text and the button.
        separateLine.SetCellPos(0, 1, 2, 1);
        AddToFront(separateLine);
    }

    /// <summary>
    /// Builds three cells in row 0: message text, accept button and send-back button; a null award
    /// leaves the window empty.
    /// </summary>
    void CreateUserInterface(CNGSMessageAward msg)
    {
        if (msg != null)
        {
            this.SetHeightByContent();
            TextWindow txtWind = new TextWindow((XString)msg.GetMessageText().ToString(),
                                 CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
            txtWind.SetAlign(Window.CAlign.HVCENTER);
            this.AddToFront(txtWind, 0, 0);

            StretchImageButton
            m_pAcceptButton = new StretchImageButton((XString)"Accept1",
                                 "IDB_HUD_TRANSPARENT_BLACK_LEFT", "IDB_HUD_TRANSPARENT_BLACK_TILE", "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
            m_pAcceptButton.SetAlign(Window.CAlign.HVCENTER);

            m_pAcceptButton.setCommand(CMD_ACCEPT, null, null, null);
            this.AddToFront(m_pAcceptButton, 1, 0);

            StretchImageButton
            m_pSendGiftBackButton = new StretchImageButton((XString)"Send back1",
                                 "IDB_HUD_TRANSPARENT_BLACK_LEFT", "IDB_HUD_TRANSPARENT_BLACK_TILE", "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
            m_pSendGiftBackButton.SetAlign(Window.CAlign.HVCENTER);

            m_pSendGiftBackButton.setCommand(CMD_SEND_BACK, null, null, null);
            this.AddToFront(m_pSendGiftBackButton, 2, 0);
        }

    }

    /// <summary>
    /// True only when network time is available and the friend was never gifted (last day negative)
    /// or was last gifted on an earlier day. For example, current day 120 with last day 119 gives
    /// delta 1 and true, while last day 120 gives false.
    /// </summary>
    bool CanSendGiftToUser(int socialUserGUID)
    {
        int currDay = App.GetCurrentDay();

        if (App.IsNetTimeAvailable())
        {
            int friendLastDay = DRADARIA_Player.GetInstance().GetFriendGiftLastDay(socialUserGUID);
            int deltaDay = currDay - friendLastDay;

            if ((friendLastDay < 0) || ((friendLastDay >= 0) && (deltaDay > 0)))
                return true;
        }

        return false;
    }

    public override void OnCommand(ref Event e)
    {
        uint cmd = e.m_cmd;
        if (cmd == CMD_SEND_GIFT_BACK)
        {
            Window pSenderWindow = (Window)e.m_params[0];
            if (pSenderWindow == this)
            {
                // Passes the sender's id on with a tunnel command and consumes the event.
                WindowApp.HandleTunnelCommand((uint)Commands.CMD_CGIFT_FRIEND_WINDOW_ACTION, m_pMessage.senderId, null, null);
                e.Clear();
            }
        }
    }

    CVector<int> m_friendSelectedForGifting = new CVector<int>();

    public CGiftRecievenewsWindow(SGiftReceivedMessage message)
        : base(false)
    {
        m_pMessage = message;

        SGift gift = App.SocialGiftManager().GetGift(message.item_id);
        // An unknown gift id leaves the row without UI, but m_messageIdx is still recorded below.
        if (gift != null)
        {
            CItemManager itemManager = gift.manager;
            int itemId = gift.itemId;
            CItem item = itemManager.getItemById(itemId);
            m_pGiftItem = item;
            XString senderName = (XString)"";
            bool isFriend = false;

            CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
            // A linear scan marks the sender as a friend only if their client id is in the local
            // friend list; the name is then looked up again and stays empty if that lookup fails.
            for (int i = 0; i < friends.size(); ++i)
            {
                CNGSRemoteUser ru = friends.getElementAt(i);
                if (ru.GetClientID() == m_pMessage.senderId)
                {
                    isFriend = true;
                    break;
                }
            }
            if (isFriend)
            {
                CNGSRemoteUserList friendsList = CNGS.GetInstance().GetLocalUser().getFriendList();
                CNGSRemoteUser data = friendsList.findRemoteUserByID(m_pMessage.senderId);
                if (data != null)
                {
                    senderName = (XString)data.GetNickName().ToString();
                }
            }
            this.CreateUserInterface(senderName, item.getName(), isFriend);
        }

        m_pAwardItem = null;
        m_messageIdx = message.gserv_message_id;
    }

    /// <summary>
    /// Builds the award variant from the notification handler's award at messageIdx.
    /// </summary>
    public CGiftRecievenewsWindow(int messageIdx)
        : base(false)
    {
        m_pAwardItem = CNGS.GetInstance().GetLocalUser().getNotificationHandler().GetAward(messageIdx);
        this.CreateUserInterface(m_pAwardItem);
        m_messageIdx = messageIdx;
    }
};

/// <summary>
/// Friend entry showing avatar, name, level and contract count, plus a Target button that starts a
/// mission against this friend.
/// </summary>
public class CFriendWindow : Window
{
    private const uint CMD_KILL_FRIEND = 3998480995u;

    int m_clientId;
    DRADARIAFriend m_remoteUser;

    Window CreateFriendIcon(int userId, bool isGamecenter, bool isFacebook)
    {
        Window iconArea = new Window(false);
        CFriendAvatarWindow icon = new CFriendAvatarWindow(userId);
        icon.ShowBorder();
        icon.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        icon.SetAlign(CAlign.HVCENTER);
        icon.SetDefaultImage("IDB_AVATAR_10");
        iconArea.AddToFront(icon);
        return iconArea;
    }

    Window CreateFriendInfo(ref XString name, int level, int contracts)
    {
        Window area = new Window(false);

        Window line1 = new Window(false);
        TextWindow nameWidget = new TextWindow(name, CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        line1.AddToFront(nameWidget);
        area.AddToFront(line1, 0, 0);

        Window line2 = new Window(false);
        // These texts show the values known at construction; Update replaces them once the
        // friend's data is populated.
        m_level = new TextWindow((XString)(string.Format("Level {0}", level)), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        line2.AddToFront(m_level);
        area.AddToFront(line2, 0, 1);

        Window line3 = new Window(false);
        m_contract = new TextWindow((XString)(string.Format("Contracts {0}", contracts)), CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE));
        line3.AddToFront(m_contract);
        area.AddToFront(line3, 0, 2);
        m_isPopulated = 0;
        return area;
    }

    /// <summary>
    /// Starts targeting the given client id on the GPS map, then returns to the remote menu through
    /// a tunnel command.
    /// </summary>
    void HandleKillFriendPressed(int clientId)
    {
        // pass clientId
        DRADARIA_GPSMap.GetInstance().StartTargettingMission(clientId, false);
        WindowApp.HandleTunnelCommand((uint)Commands.CMD_BACK_TO_REMOTE_MENU, null, null, null);
    }



    public override void OnCommand(ref Event e)
    {
        uint cmd = e.m_cmd;
        if (cmd == CMD_KILL_FRIEND)
        {
            // The client id arrives as the first command parameter, which the constructor attached
            // to the Target button.
            HandleKillFriendPressed(e.ParamsUint(0));
            e.Clear();
        }
    }

    public CFriendWindow(int userId)
        : base(false)
    {
        m_clientId = 0;

        Window top = new Window(false);
        top.SetHeightByContent();
        this.AddToFront(top);

        CNGSRemoteUserList friends = CNGS.GetInstance().GetLocalUser().getFriendList();
        m_remoteUser = (DRADARIAFriend)(friends.findRemoteUserByID(userId));
        // An unknown user leaves only the empty top container with m_clientId 0; m_remoteUser
        // stays null, so Update does nothing.
        if (m_remoteUser == null)
        {
            return;
        }

        bool isGamecenter = false;
        bool isFacebook = false;
        m_clientId = m_remoteUser.GetClientID();
        isGamecenter = m_remoteUser.IsFromSocialNetwork(2);
        isFacebook = m_remoteUser.IsFromSocialNetwork(1);

        // The avatar takes 30% of the row's width in cell (0,0), and the info column goes in cell
        // (1,0).
        Window avatar = CreateFriendIcon(m_clientId, isGamecenter, isFacebook);
        top.AddToFront(avatar, 0, 0);
        avatar.SetPercentWidth(30, 0, 0);
        avatar.SetHeightByContent();

        XString name = (XString)"win32 user";
        int level = 0;
        int contract = 0;
        name = (XString)m_remoteUser.GetNickName().ToString();
        level = (int)m_remoteUser.m_friendData.m_level;
        contract = (int)m_remoteUser.m_friendData.m_contract;
        Window info = CreateFriendInfo(ref name, level, contract);
        top.AddToFront(info, 1, 0);
        info.SetHeightByContent();
        // The Target button is anchored bottom-right and carries m_clientId as its first parameter
        // for OnCommand.
        StretchImageButton target = new StretchImageButton(
            (XString)"Target",
            "IDB_HUD_TRANSPARENT_BLACK_LEFT", "IDB_HUD_TRANSPARENT_BLACK_TILE", "IDB_HUD_TRANSPARENT_BLACK_RIGHT");
        target.SetLayoutType(Window.ELayoutType.LT_ALIGN);
        target.SetAlign(CAlign.RIGHT | CAlign.BOTTOM);
        target.setCommand(CMD_KILL_FRIEND, (object)(m_clientId), null, null);
        top.AddToFront(target);
    }

    /// <summary>
    /// Polls each frame until the friend's data is populated. The level and contract texts are then
    /// rewritten once and polling stops; until then, a deep populate is requested whenever the
    /// friend is available.
    /// </summary>
    public override void Update()
    {
        if (m_isPopulated == 0 && m_remoteUser != null)
        {
            if (m_remoteUser.IsPopulated())
            {
                m_isPopulated = 1;
                m_level.SetText((XString)XString.Format("Level %u", (m_remoteUser.m_friendData.m_level.ToString())), (CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE)));
                m_contract.SetText((XString)XString.Format("Contracts %u", (m_remoteUser.m_friendData.m_contract.ToString())), (CFontMgr.GetInstance().GetFont(eGameFont.FONT_ITEMS_22_WHITE)));
            }
            else if (m_remoteUser.isAvailable())
            {
                m_remoteUser.deepPopulate(false);
            }
        }
    }
    /// <summary>
    /// Stays 0 until the populated data has been shown once; Update then stops polling.
    /// </summary>
    byte m_isPopulated;
    TextWindow m_level;
    TextWindow m_contract;
};
