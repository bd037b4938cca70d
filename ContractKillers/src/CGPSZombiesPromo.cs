/*
 * A fixed GPS map icon with a normal and a glow image that reports clicks to its listener only
 * while visible. It keeps no state to update, save or load.
 */
using com.zenmetor.shared;

public class CGPSZombiesPromo : CGPSItem
{
    private CGPSZombiesPromoListener m_pListener;

    public CGPSZombiesPromo()
    {
        m_pListener = null;

        SetImage("IDB_ZOMBIES_ICON");
        SetPressImage("IDB_ZOMBIES_ICON_GLOW");
    }

    public override void OnClick()
    {
        if (m_visible && m_pListener != null)
        {
            m_pListener.OnZombiesItemSelected(this);
        }
    }
    public override void Update(int deltaMs)
    {
    }

    public override void Save(XDictionary root)
    {
    }
    public override void Load(XDictionary root)
    {
    }

    /// <summary>
    /// The base paint runs first, so the icon image is drawn on top of it.
    /// </summary>
    public override void Paint(ref ICGraphics2d g, int sx = 0, int sy = 0)
    {
        base.Paint(ref g, sx, sy);

        if (m_visible)
        {
            App.DGH().DrawImage(GetImage(), GetX() + sx, GetY() + sy, 1.0f, 0, 0, 0.0f, 0);
        }
    }

    public void SetListener(CGPSZombiesPromoListener listener)
    {
        m_pListener = listener;
    }
}
