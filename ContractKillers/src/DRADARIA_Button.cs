/*
 * A touch button that fires its stored tunnel command, with up to three parameters, when a press
 * is released on it. A press records the button's global position, plays a click sound and calls
 * OnPointerPressed. Drags update the pressed state. A release calls OnPointerReleased and fires
 * the command only if the pointer lies inside the button (twice its size with the double release
 * zone) and the button has not moved MAX_DRAG_DELTA scaled units or more since the press.
 */
using System;

using com.zenmetor.shared;


public class DRADARIA_Button : Window
{
    public const int MAX_DRAG_DELTA = 10;

    private TRect m_rect = new TRect();
    private bool m_isDoubleReleaseZone;
    private object[] m_params = new object[3];
    private uint m_command;
    private bool m_pressed;
    private int m_pressedX;
    private int m_pressedY;

    override public void OnPointerEvent(ref Event e)
    {
        bool isUP = false;

        switch (e.m_type)
        {
            case Event.EType.POINTER_DRAGGED:
            case Event.EType.POINTER_RELEASED:
                {
                    int width = Width();
                    int height = Height();

                    if (m_isDoubleReleaseZone)
                    {
                        width *= 2;
                        height *= 2;
                    }

                    // The pointer coordinates in params 0 and 1 are compared against the size from
                    // the top-left corner, so doubling extends the zone only right and down: a
                    // 100x40 button accepts up to 199x79. At scale 2 the button must have moved
                    // less than 20 units on each axis since the press.
                    if ((e.ParamsUint(0) >= 0) && (e.ParamsUint(0) < width) &&
                        (e.ParamsUint(1) >= 0) && (e.ParamsUint(1) < height) &&
                        (MathLib.Abs(m_pressedX - Parent().LocalToGlobalX(this.m_left)) < MAX_DRAG_DELTA * App.Scale()) &&
                        (MathLib.Abs(m_pressedY - Parent().LocalToGlobalY(this.m_top)) < MAX_DRAG_DELTA * App.Scale()))
                    {
                        isUP = true;
                    }
                }
                break;
            default:
                break;
        };

        switch (e.m_type)
        {
            case Event.EType.POINTER_DRAGGED:
                {
                    // During a drag, the pressed state follows whether a release right now would
                    // count, so IsPressed turns false once the pointer leaves the zone.
                    m_pressed = isUP;
                    e.Clear();
                }
                break;
            case Event.EType.POINTER_PRESSED:
                {
                    m_pressed = true;
                    m_pressedX = Parent().LocalToGlobalX(this.m_left);
                    m_pressedY = Parent().LocalToGlobalY(this.m_top);
                    App.SoundManager().PlaySound("IDM_MENU_WINDOW_BUTTON", false, false);
                    OnPointerPressed(ref e);
                    e.Clear();
                }
                break;
            case Event.EType.POINTER_RELEASED:
                {
                    OnPointerReleased(ref e);
                    m_pressed = false;
                    if (isUP)
                    {
                        // A zero command means none was set, so the release is consumed without
                        // firing anything.
                        if (m_command > 0)
                        {
                            WindowApp.HandleTunnelCommand(m_command, m_params[0], m_params[1], m_params[2]);
                        }
                        // Only a valid release is consumed; a release outside the zone passes on
                        // to other handlers.
                        e.Clear();
                    }
                }
                break;
            default:
                break;
        }
    }

    class TRect
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }

    protected bool HasCommand()
    {
        return m_command != 0;
    }

    protected bool IsPressed()
    {
        return m_pressed;
    }

    public DRADARIA_Button()
        : base(false)
    {
        this.SetLayoutType(ELayoutType.LT_SIMPLE);

        // The parameters start as boxed zeros, but setCommand replaces all three, so unset ones
        // become null.
        m_params[0] = m_params[1] = m_params[2] = 0;
        m_pressed = false;
        m_isDoubleReleaseZone = false;
        m_command = 0;
    }

    public int getX()
    {
        return this.Left();
    }

    public int getY()
    {
        return this.Top();
    }

    /// <summary>
    /// The value is kept in m_rect and applied at once, leaving the other dimension as it is.
    /// </summary>
    public void SetWidth(int width)
    {
        m_rect.width = width;
        this.SetSize(m_rect.width, this.Height());
    }

    public void SetHeight(int height)
    {
        m_rect.height = height;
        this.SetSize(this.Width(), m_rect.height);
    }

    /// <summary>
    /// Replaces the command and all three parameters together; these are the values passed to
    /// HandleTunnelCommand on a valid release.
    /// </summary>
    public void setCommand(uint command, Object p0 = null, Object p1 = null, Object p2 = null)
    {
        m_command = command;
        m_params[0] = p0;
        m_params[1] = p1;
        m_params[2] = p2;
    }

    /// <summary>
    /// Doubles the width and height that a release is checked against.
    /// </summary>
    public void SetDoubleReleaseZone(bool val)
    {
        m_isDoubleReleaseZone = val;
    }

    public uint GetCommand()
    {
        return m_command;
    }

    /// <summary>
    /// Valid indexes are 0 to 2; a larger index throws IndexOutOfRangeException from the array.
    /// </summary>
    public Object GetCommandParam(uint index)
    {
        return m_params[index];
    }


}
