/*
 * Represents a region as a set of triangles. Hit tests and picking scan the triangles in insertion
 * order, and the bounds are the extremes over all of them. A random interior point comes from one
 * triangle picked by index. Paint draws the mask image, when one is set, at the area's position
 * shifted by the caller's offset.
 */
using System;
using com.zenmetor.shared;
using Microsoft.Xna.Framework;

public class Area
{
    private int m_type;
    private int m_uid;
    private int m_x;
    private int m_y;
    private int m_width;
    private int m_height;
    private ICRenderSurface m_maskImage;

    // store triangles as CVector to iterate
    public CVector<Triangle> m_triangles = new CVector<Triangle>();
    public Area(int type, int uid, int x, int y, int width, int height)
    {
        m_maskImage = null;

        m_type = type;
        m_uid = uid;
        m_x = x;
        m_y = y;
        m_width = width;
        m_height = height;
    }

    public virtual void Dispose()
    {
        m_maskImage = null;
    }

    public int GetAreaType()
    {
        return m_type;
    }
    public int GetUid()
    {
        return m_uid;
    }

    // paints areas
    public void Paint(int sx, int sy)
    {
        if (m_maskImage != null)
        {
            App.DGH().DrawImage(m_maskImage, m_x + sx, m_y + sy, 1.0f, 0, 0, 0.0f, 0);
        }
    }

    /// <summary>
    /// Returns at the first triangle containing the point, so an area with no triangles contains
    /// nothing.
    /// </summary>
    public bool Contains(int x, int y)
    {
        CPoint point = new CPoint(x, y);
        for (int i = 0; i < m_triangles.Size(); i++)
        {
            Triangle t = m_triangles.ElementAt(i);
            if (t.Contains(point))
            {
                return true;
            }
        }

        return false;
    }

    // find leftmost x in all triangles
    public int GetLeftX()
    {
        // With no triangles the result stays int.MaxValue; GetTopY behaves the same way.
        var left = int.MaxValue;

        for (int i = 0; i < m_triangles.Size(); ++i)
        {
            var t = m_triangles.ElementAt(i);
            left = CMath.Min(left, t.GetLeftX());
        }

        return left;
    }

    public int GetRightX()
    {
        // Starts from 0, so an empty area yields 0 and coordinates below zero never lower the
        // result; GetBottomY works the same way.
        var right = 0;

        for (int i = 0; i < m_triangles.Size(); ++i)
        {
            var t = m_triangles.ElementAt(i);
            right = CMath.Max(right, t.GetRightX());
        }

        return right;
    }

    public int GetTopY()
    {
        var top = int.MaxValue;

        for (int i = 0; i < m_triangles.Size(); ++i)
        {
            var t = m_triangles.ElementAt(i);
            top = CMath.Min(top, t.GetTopY());
        }

        return top;
    }

    public int GetBottomY()
    {
        var bottom = 0;

        for (int i = 0; i < m_triangles.Size(); ++i)
        {
            var t = m_triangles.ElementAt(i);
            bottom = CMath.Max(bottom, t.GetBottomY());
        }

        return bottom;
    }

    /// <summary>
    /// Where triangles overlap, the one added first wins; null means no triangle holds the point.
    /// </summary>
    public Triangle GetTriangleAt(int x, int y)
    {
        CPoint point = new CPoint(x, y);

        for (int i = 0; i < m_triangles.Size(); i++)
        {
            Triangle t = m_triangles.ElementAt(i);
            if (t.Contains(point))
            {
                return t;
            }
        }

        return null;
    }

    public void GetRandomPointInside(ref CPoint crossPoint)
    {
        // Triangles are chosen by index rather than by size, so a small triangle receives points
        // as often as a large one.
        int triIndex = CRandGen.GetInstance().GetRandRange(0, m_triangles.Size() - 1);

        GlobalFunctions.ASSERT(triIndex < m_triangles.Size(), "Triangle not in range GetRandomPointInside( )");
        m_triangles.ElementAt(triIndex).GetRandomPointInside(ref crossPoint);
    }

}
