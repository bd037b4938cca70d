/*
 * Render surface that only records a width and height: it reports those sizes, a fixed X8R8G8B8
 * colour format and the graphics layer's default abstraction, and it passes initialisation to the
 * base class.
 */
using com.zenmetor.shared;

public class CBigImage : CRenderSurface
{
    ICRenderSurface m_surface;
    byte[] m_data;
    byte m_lockedRegion;
    int m_pitch;
    uint m_width, m_height;
    int m_maxTileWidth;
    int m_minTileWidth;
    ICRenderSurface.Description m_desc = new ICRenderSurface.Description();

    /// <summary>
    /// Width and height are cast to uint, so a negative value becomes a very large size.
    /// </summary>
    public CBigImage(int width, int height)
    {
        m_width = (uint)width;
        m_height = (uint)height;
    }

    public virtual void Dispose()
    {
        m_data = null;
    }

    public virtual ICGraphics.Abstraction GetAbstraction()
    {
        return ICGraphics.GetInstance().GetDefaultActiveAbstractionLayer();
    }

    public virtual int GetColorFormat()
    {
        return (int)Color.Format.X8R8G8B8;
    }

    /// <summary>
    /// Leaves desc untouched and returns false, so callers get no description from this surface.
    /// </summary>
    public virtual bool GetDescription(ref ICRenderSurface.Description desc)
    {
        return false;
    }

    public override bool GetWidthAndHeight(out uint width, out uint height)
    {
        width = m_width;
        height = m_height;

        return true;
    }

    public override bool Initialize(ICRenderSurface.Param[] param)
    {
        return base.Initialize(param);
    }

    public void UpdateTextureWithTarget()
    {

    }

    public void Unlock()
    {

    }

    public void Lock(byte[] data, ref int pitch, ICRenderSurface.LockType type = ICRenderSurface.LockType.REPLACE,
        CRectangle rect = default(CRectangle))
    {
    }
}
