/*
 * A collision shape made of axis-aligned rectangles plus one box that encloses them all. append
 * shifts each rectangle by an offset and grows the enclosing box; SetPosition moves everything by
 * the change from the previous position; checkCollision rejects early on the enclosing boxes
 * before it tests pairs of rectangles.
 */
using com.zenmetor.shared;

public class Collision
{
	private const uint COLOR_DEBUG_SMALL_BOX = 0xffff00ff;
	private const uint COLOR_DEBUG_BORDER_BOX = 0xffffffff;
	
	int		m_posX;
	int		m_posY;
	CVector<CRectangle> m_boundingBoxes = new CVector<CRectangle>();
	CRectangle m_bBox = new CRectangle();
	
	public Collision ()
	{
		m_posX = 0;
		m_posY = 0;
		clear();
	}
	
	public Collision(CRectangle rect, int sx, int sy) 
	{
		m_posX = 0;
		m_posY = 0;
		clear();
		append(rect, sx, sy);
	}

	public virtual void Dispose()
	{
	}

	public virtual bool checkCollision(ref Collision col)
	{
		// If the enclosing boxes miss, no pair can touch; otherwise each own rectangle that meets
		// the other shape's enclosing box is tested against that shape's rectangles.
		if (!m_bBox.Intersects(col.m_bBox))
			return false;

		for (int i = 0; i < m_boundingBoxes.Size(); i++) 
		{
			CRectangle rect1 = m_boundingBoxes.ElementAt(i);
			if (rect1.Intersects(col.m_bBox))
			{
				for (int j = 0; j < col.m_boundingBoxes.Size(); j++) 
				{
					CRectangle rect2 = col.m_boundingBoxes.ElementAt(j);
					if (rect1.Intersects(rect2))
						return true;
				}
			}
		}
		
		return false;
	}
	
	public virtual bool checkCollision(int x, int y)
	{
		// Tests the point only against the enclosing box, with edges inclusive, and not against
		// the individual rectangles.
		if (m_bBox.GetLeft() > x || m_bBox.GetRight() < x || m_bBox.GetTop() > y || m_bBox.GetBottom() < y)
			return false;
		
		if (m_bBox.GetLeft() <= x && m_bBox.GetRight() >= x && m_bBox.GetTop() <= y && m_bBox.GetBottom() >= y)
			return true;
		
		return false;
	}

	public virtual void append(ref Collision c, int sx = 0, int sy = 0)
	{
		for (int i = 0; i < c.m_boundingBoxes.Size(); i++) 
		{
			append(c.m_boundingBoxes.ElementAt(i));
		}
	}
	
	public virtual void append(CRectangle rect, int sx = 0, int sy = 0)
	{
	    // Stores a shifted copy, so later changes to rect do not affect this shape.
	    CRectangle aabb = new CRectangle(rect.m_x + sx, rect.m_y + sy, rect.m_dx, rect.m_dy);
	    m_boundingBoxes.AddElement(aabb);
		m_bBox.Combine(aabb);
	}
	
	public virtual void clear()
	{
		m_boundingBoxes.RemoveAllElements();
		m_bBox.Clear();
	}
	
	public virtual void Draw()
	{
		for (int i = 0; i < m_boundingBoxes.Size(); i++) 
		{
			CDrawUtil.DrawFrame(m_boundingBoxes.ElementAt(i), COLOR_DEBUG_SMALL_BOX, 1);
		}
		
		CDrawUtil.DrawFrame(m_bBox, COLOR_DEBUG_BORDER_BOX, 1);
	}
	
	//
	public void SetPosition(int x, int y)
	{
		// Moves by the change from the stored position, so boxes appended at (0,0) end up offset
		// by (x,y); moving from (10,5) to (12,5) shifts everything by (2,0).
		int dx = x - m_posX;
		int dy = y - m_posY;
		
		m_posX = x;
		m_posY = y;
		
		m_bBox.Move(dx, dy);
		for (int i = 0; i < m_boundingBoxes.Size(); i++) 
		{
			m_boundingBoxes.ElementAt(i).Move(dx, dy);
		}
		
		// Subclasses hook in here after the boxes have moved.
		onSetPosition(x, y);
	}
	
	public int GetMinX()	{ return m_bBox.GetLeft();	 }
	public int GetMinY()	{ return m_bBox.GetTop();	 }
	public int GetMaxX()	{ return m_bBox.GetRight();	 }
	public int GetMaxY()	{ return m_bBox.GetBottom(); }
	public int GetCenterX()	{ return m_bBox.GetCenterX(); }
	public int GetCenterY()	{ return m_bBox.GetCenterY(); }
	
	protected virtual void onSetPosition(int x, int y) {}
}
