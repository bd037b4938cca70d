/*
 * Implements a clickable window that draws a grey/blue colour block, one centred image or a
 * left/centre/right tiled strip, with a text label in a normal or pressed look. A pointer press
 * marks the pointer as inside and a drag updates that flag. A release inside the bounds plays a
 * sound, posts a tunnel command and calls OnPressed or OnUnpressed. In sleeped mode the button
 * toggles: one release latches m_isPressed, the next clears it and posts the unpress command, and
 * OnCommand can also set or clear the latch. In softkey mode one chosen command is forwarded as
 * the press command.
 */
using com.zenmetor.shared;

public class ButtonWindow : Window
{
    public ButtonWindow()
        : base(false)
    {        
        m_isSK = false;
        ClearFlags(64);
        m_imageType = EImageType.IMG_COLOR;
        m_fontNormal = null;
        m_fontPressed = null;
        // Zero in either slot means no command is posted for that edge, because the release
        // handler checks for 0 before posting.
        m_commands[0] = m_commands[1] = 0;
        m_textOffs.x = 0;
        m_textOffs.y = 0;
        m_backgroundOpacity = 1.0f;
        m_isInner = false;
        m_isSleeped = false;
        m_isPressed = false;
        m_pressedTimeMS = 0;
        m_unpressedTimeMS = 0;
    }

    public bool IsPressed()
    {
        // Reports pressed while latched, or while this window holds pointer capture 0 even if no
        // latch is set.
        return m_isPressed || (WindowApp.PointerCapture(0) == this);
    }

    public void SetPressed(bool value)
    {
        // Only a sleeped (toggle) button keeps an external pressed state; for ordinary buttons the
        // call is ignored.
        if (m_isSleeped)
        {
            m_isPressed = value;
        }
    }

    public void SetSK(bool val)
    {
        m_isSK = val;
    }

    public void SetImage(ref ImageRes image)
    {
        // Single mode reads only slot 0, so slots 1 and 2 are cleared; the same image serves both
        // states.
        m_imageType = EImageType.IMG_SINGLE;
        m_imgNormal[0] = image;
        m_imgNormal[1] = null;
        m_imgNormal[2] = null;
        m_imgPressed[0] = image;
        m_imgPressed[1] = null;
        m_imgPressed[2] = null;
    }

    public void SetImages(ImageRes normal, ImageRes pressed)
    {
        // If pressed is invalid, Paint falls back to the normal image for the pressed look.
        m_imageType = EImageType.IMG_SINGLE;
        m_imgNormal[0] = normal;
        m_imgNormal[1] = null;
        m_imgNormal[2] = null;
        m_imgPressed[0] = pressed;
        m_imgPressed[1] = null;
        m_imgPressed[2] = null;
    }

    public void SetImages(ImageRes normalLeft, ImageRes normalCenter, ImageRes normalRight, ImageRes pressedLeft, ImageRes pressedCenter, ImageRes pressedRight)
    {
        m_imageType = EImageType.IMG_LEFT_CENTER_RIGHT;
        m_imgNormal[0] = normalLeft;
        m_imgNormal[1] = normalCenter;
        m_imgNormal[2] = normalRight;
        m_imgPressed[0] = pressedLeft;
        m_imgPressed[1] = pressedCenter;
        m_imgPressed[2] = pressedRight;
    }

    public void SetBackgroundOpacity(float value)
    {
        m_backgroundOpacity = value;
    }

    public void SetNames(string normal, XString pressed)
    {
        // The plain string is converted to XString, while the pressed name is stored as given.
        m_nameNormal = (XString)normal;
        m_namePressed = pressed;
    }

    public void SetName(string value)
    {
        m_nameNormal = (XString)value;
        m_namePressed = (XString)value;
    }

    public void SetParam(int value)
    {
        param = value;
    }

    public void SetTextOffs(int px, int py)
    {
        m_textOffs.x = px;
        m_textOffs.y = py;
    }

    public void SetFonts(CFont normal, CFont pressed)
    {
        m_fontNormal = normal;
        m_fontPressed = pressed;
    }

    public void SetFont(CFont font)
    {
        m_fontNormal = font;
        m_fontPressed = font;
    }

    public void SetName(string value, CFont font)
    {
        SetName(value);
        SetFont(font);
    }

    public void SetSounds(MediaRes pressed, MediaRes released, MediaRes canceled)
    {
        m_sndPressed = pressed;
        m_sndReleased = released;
        m_sndCanceled = canceled;
    }

    public void SetSounds(MediaRes pressed, MediaRes released)
    {
        m_sndPressed = pressed;
        m_sndReleased = released;
        // The canceled sound defaults to the released sound.
        m_sndCanceled = released;
    }

    public void SetCommands(uint onPress, uint onUnpress)
    {
        m_commands[0] = onPress;
        m_commands[1] = onUnpress;
    }

    public void SetCommand(uint onPress)
    {
        m_commands[0] = onPress;
        // With the unpress command cleared, releasing a latched button posts nothing and only
        // plays the sound and calls OnUnpressed.
        m_commands[1] = 0;
    }

    public void SetSleeped(bool value)
    {
        m_isSleeped = value;
    }

    public override void Shutdown()
    {
        base.Shutdown();
    }

    public override void Paint(ref ICGraphics2d g)
    {
        int[] borderWidth = new int[3];
        // The pressed look is used when a sleeped button is latched, or when the pointer is still
        // inside and IsPressed holds; dragging outside clears m_isInner and restores the normal
        // look.
        if ((m_isSleeped && m_isPressed) || (m_isInner && IsPressed()))
        {
            switch (m_imageType)
            {
                case EImageType.IMG_COLOR:
                    {
                        // Pressed colour mode fills the whole window with opaque dark grey through
                        // g, while the normal branch fills blue through CDrawUtil.
                        FillRect(ref g, 0, 0, Width(), Height(), Window.ARGB(255, 50, 50, 50));
                        break;
                    }
                case EImageType.IMG_SINGLE:
                    {
                        BeginBlend(ref g, m_backgroundOpacity);
                        // Falls back to the normal image when no valid pressed image was set, as
                        // with SetImage or an invalid pressed argument.
                        DrawImage(ref g, ((m_imgPressed[0].IsValid()) ? m_imgPressed[0] : m_imgNormal[0]), Width() / 2, Height() / 2, ALIGN_CENTER);
                        EndBlend(ref g);
                        break;
                    }
                case EImageType.IMG_LEFT_CENTER_RIGHT:
                    {
                        BeginBlend(ref g, m_backgroundOpacity);
                        borderWidth[0] = ImageWidth(m_imgPressed[0]);
                        borderWidth[2] = ImageWidth(m_imgPressed[2]);
                        // The centre piece is tiled between the caps, e.g. Width 200, left 20 and
                        // right 30 tile 150 px starting at x=20; the caps are drawn afterwards on
                        // top.
                        DrawTileImageHoriz(ref g, m_imgPressed[1], borderWidth[0], 0, Width() - borderWidth[0] - borderWidth[2]);
                        DrawImage(ref g, m_imgPressed[0], 0, 0, LEFT | TOP);
                        DrawImage(ref g, m_imgPressed[2], Width(), 0, RIGHT | TOP);
                        EndBlend(ref g);
                        break;
                    }
            }
            App.Inc2DLayer();
            // Pressed text is shifted one pixel right and down relative to the normal text
            // position.
            DrawFontText(ref g, m_fontPressed, m_namePressed, Width() / 2 + m_textOffs.x + 1, Height() / 2 + m_textOffs.y + 1, ALIGN_CENTER);
        }
        else
        {
            switch (m_imageType)
            {
                case EImageType.IMG_COLOR:
                    {
                        CDrawUtil.FillRect(0, 0, Width(), Height(), Window.ARGB(255, 50, 50, 255));
                        break;
                    }
                case EImageType.IMG_SINGLE:
                    {
                        BeginBlend(ref g, m_backgroundOpacity);
                        DrawImage(ref g, m_imgNormal[0], Width() / 2, Height() / 2, ALIGN_CENTER);
                        EndBlend(ref g);
                        break;
                    } case EImageType.IMG_LEFT_CENTER_RIGHT:
                    {
                        BeginBlend(ref g, m_backgroundOpacity);
                        borderWidth[0] = ImageWidth(m_imgNormal[0]);
                        borderWidth[2] = ImageWidth(m_imgNormal[2]);
                        DrawTileImageHoriz(ref g, m_imgNormal[1], borderWidth[0], 0, Width() - borderWidth[0] - borderWidth[2]);
                        DrawImage(ref g, m_imgNormal[0], 0, 0, LEFT | TOP);
                        DrawImage(ref g, m_imgNormal[2], Width(), 0, RIGHT | TOP);
                        EndBlend(ref g);
                        break;
                    }
            }
            App.Inc2DLayer();
            DrawFontText(ref g, m_fontNormal, m_nameNormal, Width() / 2 + m_textOffs.x, Height() / 2 + m_textOffs.y, ALIGN_CENTER);
        }
    }

    public override void OnCommand(ref Event e)
    {
        // The base handler runs first, so it may already have cleared the event before the checks
        // below.
        base.OnCommand(ref e);
        //Softkey
        if (m_isSK && !e.IsClear() && (Align() & 36) == 0)
        {
            // One of two fixed command ids is picked by whether Align() has bit 2 set; a match
            // posts the press command and consumes the event so later handlers do not see it.
            if (e.m_cmd == new uint[] { 0x5F61A84A, 0xD45F52DE }[(Align() & 2) == 0 ? 0 : 1])
            {
                WindowApp.PutEvent(Event.EType.TUNNEL_COMMAND, m_commands[0]);
                e.Clear();
                return;
            }
        }
        
        // A sleeped button latches on its press command id and unlatches on its unpress id; the
        // early return means that when both ids are equal, receiving it only latches.
        if (!e.IsClear() && m_isSleeped)
        {
            // Pressed
            if (e.m_cmd == m_commands[0])
            { 
                m_isPressed = true;
                return;
            }
            if (e.m_cmd == m_commands[1])
            {
                m_isPressed = false;
            }
        }
    }
    public override void OnPointerPressed(ref Event e)
    {
        m_isInner = true;
        e.Clear();
    }
    public override void OnPointerDragged(ref Event e)
    {
        // m_isInner is true only while the drag point lies within 0..Width()-1 and 0..Height()-1.
        m_isInner = e.ParamsUint(0) >= 0 && e.ParamsUint(0) < Width() && e.ParamsUint(1) >= 0 && e.ParamsUint(1) < Height();
        e.Clear();
    }
    public override void OnPointerReleased(ref Event e)
    {
        // A release outside the bounds triggers nothing but still resets m_isInner and consumes
        // the event.
        if (e.ParamsUint(0) >= 0 && e.ParamsUint(0) < Width() && e.ParamsUint(1) >= 0 && e.ParamsUint(1) < Height())
        {
            int nowMS = WindowApp.TimeMS();
            if (m_isSleeped && m_isPressed)
            {
                // A second release in the same millisecond as the last handled one is ignored, so
                // one tap cannot fire twice.
                if (m_pressedTimeMS != nowMS)
                {
                    m_pressedTimeMS = nowMS;
                    App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, m_sndReleased, 0, AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY);
                    if (m_commands[1] != 0)
                    {
                        WindowApp.PutEvent(Event.EType.TUNNEL_COMMAND, m_commands[1]);
                    }
                    m_isPressed = false;

                    OnUnpressed();
                }
            }
            else
            {
                if (m_pressedTimeMS != nowMS)
                {
                    m_pressedTimeMS = nowMS;
                    App.Media().Play(AppMedia.ESoundChannel.CHANNELS_NUMBER, m_sndPressed, 0, AppMedia.ESoundLoopType.PLAY_SINGLE, AppMedia.EStartType.ST_START_IF_EMPTY);
                    if (m_commands[0] != 0)
                    {
                        // Only the press command carries param; the unpress command is posted
                        // without it.
                        WindowApp.PutEvent(Event.EType.TUNNEL_COMMAND, m_commands[0], param); 
                    }
                    // Only a sleeped button stays latched after a press; ordinary buttons fire and
                    // stay unpressed.
                    m_isPressed = m_isSleeped;

                    OnPressed();
                }
            }
        }//end if
        m_isInner = false;
        e.Clear();
    }

    /// <summary>
    /// Subclass hooks called after the sound and command for the matching release.
    /// </summary>
    public virtual void OnPressed() { }
    public virtual void OnUnpressed() { }

    protected enum EImageType
    {
        IMG_COLOR = 0,
        IMG_SINGLE = 1,
        IMG_LEFT_CENTER_RIGHT = 2,
    }

    protected EImageType m_imageType;
    /// <summary>
    /// Slot 0 is the single image or left cap, slot 1 the tiled centre and slot 2 the right cap.
    /// </summary>
    protected ImageRes[] m_imgNormal = new ImageRes[3];
    protected ImageRes[] m_imgPressed = new ImageRes[3];
    protected XString m_nameNormal = new XString();
    protected XString m_namePressed = new XString();
    protected CFont m_fontNormal;
    protected CFont m_fontPressed;
    protected MediaRes m_sndPressed = new MediaRes();
    protected MediaRes m_sndReleased = new MediaRes();
    protected MediaRes m_sndCanceled = new MediaRes();
    /// <summary>
    /// Index 0 is the press command and index 1 the unpress command.
    /// </summary>
    protected uint[] m_commands = new uint[2];
    protected Window.Point m_textOffs = new Window.Point();
    protected float m_backgroundOpacity;
    /// <summary>
    /// Time of the last handled release, used to drop duplicate releases within one millisecond.
    /// </summary>
    protected int m_pressedTimeMS;
    protected int m_unpressedTimeMS;
    protected bool m_isInner;
    protected bool m_isSK;
    /// <summary>
    /// Toggle mode: the button latches on one release and unlatches on the next.
    /// </summary>
    protected bool m_isSleeped;
    protected bool m_isPressed;
    protected int param;
}
