/*
 * A window that turns horizontal pointer drags into tunnel commands and tracks a pressed state
 * through command events. A press records the pointer's x. Each drag that stays inside the window
 * posts one of two commands, chosen by whether the pointer is left of that x, and passes along the
 * value from SetParam. OnCommand can also turn a soft-key command into this window's press
 * command. The setters store images, names, fonts, sounds and commands, but Paint here only defers
 * to the base window.
 */
using System;
using com.zenmetor.shared;

public class SlideWindow : ImageWindow
{
    protected enum EImageType
    {
        IMG_COLOR = 0,
        IMG_SINGLE = 1,
        IMG_LEFT_CENTER_RIGHT = 2
    };
    protected EImageType m_imageType;
    protected ImageRes[] m_imgNormal = new ImageRes[3];	// normal images: 0 - left,  1 - center,  2 - right
    protected ImageRes[] m_imgPressed = new ImageRes[3];	// pressed images

    protected XString m_nameNormal = new XString();
    protected XString m_namePressed = new XString();

    protected MediaRes m_sndPressed = new MediaRes();
    protected MediaRes m_sndReleased = new MediaRes();
    protected MediaRes m_sndCanceled = new MediaRes();

    protected uint[] m_commands = new uint[2];
    protected Point m_textOffs = new Point();
    protected CFont m_fontNormal;
    protected CFont m_fontPressed;
    protected int m_pressedTimeMS;
    protected int m_unpressedTimeMS;
    protected float m_backgroundOpacity;
    protected Boolean m_isInner;

    protected int m_DragX;

    protected Boolean m_isSK;
    public SlideWindow()
        : base()
    {
        m_isSK = false;
        ClearFlags(64);
        m_imageType = (SlideWindow.EImageType.IMG_COLOR);
        m_fontNormal = null;
        m_fontPressed = null;

        m_commands[0] = m_commands[1] = 0;
        m_textOffs.x = 0;
        m_textOffs.y = 0;
        m_backgroundOpacity = 1.0f;
        m_isInner = false;
        m_isSleeped = false;
        m_isPressed = false;
        m_pressedTimeMS = (0);
        m_unpressedTimeMS = (0);
    }

    public Boolean IsPressed()
    {
        // Counts as pressed if the flag is set or if this window holds pointer capture slot 0.
        return (m_isPressed || WindowApp.PointerCapture(0) == this);
    }


    public void SetPressed(Boolean value)
    {
        // The flag changes only while the window is sleeped; otherwise the call is ignored.
        if (m_isSleeped)
            m_isPressed = value;
    }

    public void SetSK(Boolean val)
    {
        m_isSK = val;
    }

    /*!
    * Установить картинки
    */
    public void SetImages(ImageRes normal, ImageRes pressed)
    {
        m_imageType = EImageType.IMG_SINGLE;
        m_imgNormal[0] = (normal);
        // Single-image mode keeps only slot 0. The center and right slots are cleared.
        m_imgNormal[1] = null;
        m_imgNormal[2] = null;

        m_imgPressed[0] = (pressed);
        m_imgPressed[1] = null;
        m_imgPressed[2] = null;
    }
    public void SetImages(ImageRes normalLeft, ImageRes normalCenter, ImageRes normalRight,
                      ImageRes pressedLeft, ImageRes pressedCenter, ImageRes pressedRight)
    {
        m_imageType = (EImageType.IMG_LEFT_CENTER_RIGHT);
        m_imgNormal[0] = (normalLeft);
        m_imgNormal[1] = (normalCenter);
        m_imgNormal[2] = (normalRight);
        m_imgPressed[0] = (pressedLeft);
        m_imgPressed[1] = (pressedCenter);
        m_imgPressed[2] = (pressedRight);
    }

    public void SetBackgroundOpacity(float value)	// [0-1]
    {
        m_backgroundOpacity = value;
    }

    /*!
    * Текст
    */
    public void SetNames(XString normal, XString pressed)
    {
        m_nameNormal = normal;
        m_namePressed = pressed;
    }

    public void SetName(XString value)
    {
        // The same text is used for both the normal and the pressed state.
        m_nameNormal = value;
        m_namePressed = value;
    }

    protected int param;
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

    public void SetName(XString value, CFont font)
    {
        SetName(value);
        SetFont(font);
    }

    /*!
    * Звуки
    */
    public void SetSounds(ref MediaRes pressed,
                           ref MediaRes released,
                           ref MediaRes canceled)
    {
        m_sndPressed = pressed;
        m_sndReleased = released;
        m_sndCanceled = canceled;
    }

    public void SetSounds(ref MediaRes pressed,
                           ref MediaRes released)
    {
        m_sndPressed = pressed;
        m_sndReleased = released;
        // The two-sound overload reuses the released sound for cancel.
        m_sndCanceled = released;
    }

    /*!
    * Команды
    */
    public void SetCommands(uint onPress,
                            uint onUnpress)
    {
        m_commands[0] = onPress;
        m_commands[1] = onUnpress;
    }
    public void SetCommand(uint onPress)
    {
        m_commands[0] = onPress;
        // With only a press command, the unpress command is reset to 0.
        m_commands[1] = 0;
    }

    protected Boolean m_isSleeped;
    public void SetSleeped(Boolean value)
    {
        m_isSleeped = value;
    }

    protected Boolean m_isPressed;

    /*!
    * Реакции
    */
    public override void Shutdown()
    {
        base.Shutdown();
    }

    public override void Paint(ref ICGraphics2d g)
    {
        base.Paint(ref g);
    }

    public override void OnCommand(ref Event e)
    {
        base.OnCommand(ref e);
        // Soft-key handling applies only when SetSK(true) was called, the event has not been
        // consumed and none of the Align bits 36 are set. Align bit 2 selects which of the two
        // command ids counts as this soft key. On a match, the press command is reposted as a
        // tunnel command and the event is cleared, so the pressed-state check below skips it.
        if (m_isSK && !e.IsClear() &&
            (Align() & 36) == 0)	// Non-Aligned SoftKey windows
        {
            uint[] onKey = new uint[2];
            onKey[1] = 3563016926u;
            onKey[0] = 1600235594u;
            if (e.m_cmd == onKey[((Align() & 2) == 0) ? 0 : 1])
            {
                WindowApp.PutEvent(Event.EType.TUNNEL_COMMAND, m_commands[0]);
                e.Clear();
            }
        }
        // While sleeped, the press command sets m_isPressed and the unpress command clears it. The
        // press check comes first, so if both commands are equal, the event always counts as a
        // press.
        if (!e.IsClear() && m_isSleeped)
        {
            if (e.m_cmd == m_commands[0]) //если она выполнится из onClick, то начнётся лишняя игра
            {
                m_isPressed = true;
            }
            else if (e.m_cmd == m_commands[1])
            {
                m_isPressed = false;
            }
        }
    }

    public override void OnPointerPressed(ref Event e)
    {
        m_isInner = true;
        // The drag origin is set only here and never moved during a drag, so the direction is
        // always measured from the press point.
        m_DragX = e.ParamsUint(0);
        e.Clear();
    }

    public override void OnPointerDragged(ref Event e)
    {
        // Params 0 and 1 are treated as window-local x and y and compared against Width and
        // Height.
        m_isInner = (e.ParamsUint(0) >= 0) && (e.ParamsUint(0) < Width()) &&
                     (e.ParamsUint(1) >= 0) && (e.ParamsUint(1) < Height());
        if (m_isInner)
        {
            // With a press at x = 100, a drag to 80 posts the first command id, while a drag to
            // 100 or 120 posts the second. A command is posted on every drag event inside the
            // window, so one long drag posts many.
            WindowApp.PutEvent(Event.EType.TUNNEL_COMMAND, (uint)(m_DragX > e.ParamsUint(0) ? 1913978637 : -1759468597), param);
        }
        e.Clear();
    }

    public override void OnPointerReleased(ref Event e)
    {
        // A release only clears the inside flag and consumes the event; it posts no command.
        m_isInner = false;
        e.Clear();
    }
    public virtual void OnPressed()
    {
    }
    public virtual void OnUnpressed()
    {
    }

};
