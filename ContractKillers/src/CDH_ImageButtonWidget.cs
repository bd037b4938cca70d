/*
 * Turns a pointer press on this image into a tunnel command that carries the stored command ID and
 * this window's ID, then consumes the press; other pointer events pass on untouched.
 */
using com.zenmetor.shared;
using com.zenmetor.m3g;


public class CDH_ImageButtonWidget : ImageWindow
{
    public void setCommand(uint command)
    {
        m_command = command;
    }

    public override void OnPointerEvent(ref Event e)
    {
        switch (e.m_type)
        {
            case Event.EType.POINTER_PRESSED:
                WindowApp.HandleEvent(Event.EType.TUNNEL_COMMAND, m_command, getWindowID());
                e.Clear();
                break;
            default:
                break;
        }
    }

    private uint m_command;
}
