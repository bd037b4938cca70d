/*
 * A window that fills its whole area with one ARGB colour. Color and SetColor read and replace
 * that colour as a packed 32-bit integer.
 */
using com.zenmetor.shared;
using System.Runtime.CompilerServices;

public class WindowColor : Window
{
    public WindowColor(Color_A8R8G8B8 p_color)
        : base(false)
    {
        m_color = p_color;
    }

    public virtual int Color()
    {
        return ((int)m_color.color);
    }

    public virtual void SetColor(int value)
    {
        m_color = new Color_A8R8G8B8((uint)value);
    }

    public override void Paint(ref ICGraphics2d g)
    {
        FillRect(ref g, 0, 0, Width(), Height(), m_color);
    }

    protected Color_A8R8G8B8 m_color = new Color_A8R8G8B8();
}
