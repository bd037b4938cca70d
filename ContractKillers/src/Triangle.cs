/*
 * Integer triangle used for scanline filling, outline drawing, hit testing and picking a random
 * interior point. The constructor sorts the vertices by y so p1 is topmost and p3 bottommost, and
 * Fill, Contains and GetRandomPointInside rely on that order.
 */
using System.Linq;
using com.zenmetor.shared;

public class Triangle
{
	private CPoint p1 = new CPoint();
	private CPoint p2 = new CPoint();
	private CPoint p3 = new CPoint();
	
	// ==Funs=================
	public Triangle( int x1, int y1, int x2, int y2, int x3, int y3 )
	{
		p1.x = x1;
		p1.y = y1;
		p2.x = x2;
		p2.y = y2;
		p3.x = x3;
		p3.y = y3;
		
		// Sorting here sets the order every other method assumes; changing the points later
		// requires calling SortY again.
		SortY();
	}

	public int Square()
	{
		return DRADARIA_Math.TriangleScquare( p1, p2, p3 );
	}
	
	// Dont support clipping
	public void Fill( uint color, int sx = 0, int sy = 0 )
	{
		// Scanline fill, one row per y from top to bottom. If all three points share one y, the
		// single row is drawn from the leftmost to the rightmost point.
		if( p3.y == p1.y )
		{
			CDrawUtil.FillLine( GetLeftX()+sx, p1.y+sy, GetRightX()+sx, p1.y+sy, color );
			return;
		}
		for( int i = p1.y; i <= p3.y; i++ )
		{
			// Edge p1-p3 spans every row, while the other boundary follows p1-p2 above p2 and
			// p2-p3 from p2 down. Example: p1(0,0), p2(4,2), p3(0,4) on row 1 gives line1 = 0 and
			// line2 = 0 + 1*4/2 = 2.
			int line1 = p1.x+(i-p1.y)*(p3.x-p1.x)/(p3.y - p1.y);
			int line2;
			if( i < p2.y )	
			{
				line2 = p1.x+(i-p1.y)*(p2.x-p1.x)/(p2.y - p1.y);
			}
			else if( p3.y == p2.y )
			{
				// When p2 and p3 share a y, this row is the last one, and taking p2.x avoids
				// dividing by zero.
				line2 = p2.x;
			}
			else
			{
				line2 = p2.x+(i-p2.y)*(p3.x-p2.x)/(p3.y - p2.y);
			}
			
			// Either edge may lie on the left, so the pair is ordered before drawing.
			if( line1 > line2 )
			{
				int line_swap_tmp = line1;
				line1 = line2;
				line2 = line_swap_tmp;
			}

			CDrawUtil.FillLine( line1+sx, i+sy, line2+sx, i+sy, color );
		}
	}

	public void Paint( int sx = 0, int sy = 0 )
	{
		CDrawUtil.FillLine( p1.x + sx, p1.y + sy, p2.x + sx, p2.y + sy, ( new Color_A8R8G8B8( 100, 0xFF0F, 0, 0 ) ).color );
		CDrawUtil.FillLine( p2.x + sx, p2.y + sy, p3.x + sx, p3.y + sy, ( new Color_A8R8G8B8( 100, 0xFF0F, 0, 0 ) ).color );
		CDrawUtil.FillLine( p3.x + sx, p3.y + sy, p1.x + sx, p1.y + sy, ( new Color_A8R8G8B8( 100, 0xFF0F, 0, 0 ) ).color );
	}
	
	public void SortY()
	{
		// Four compare-swaps leave p1.y <= p2.y <= p3.y; for y values 3, 2, 1 they go to 2, 3, 1,
		// then 2, 1, 3, then 1, 2, 3.
		if( p2.y < p1.y )
		{
			CPoint.Swap( p1, p2 );
		}
		if( p3.y < p2.y )
		{
			CPoint.Swap( p3, p2 );
		}
		if( p3.y < p1.y )
		{
			CPoint.Swap( p3, p1 );
		}		
		if( p2.y < p1.y )
		{
			CPoint.Swap( p1, p2 );
		}
	}
	
	public bool Contains( CPoint p )
	{
		// Quick rejection for points outside the vertical span.
		if( p.y < p1.y || p.y > p3.y )
		{
			return false;
		}

		// The point counts as inside when the three sub-triangles it forms with the edges add up
		// to the whole area.
		int sq = DRADARIA_Math.TriangleScquare( p, p2, p3 ) + DRADARIA_Math.TriangleScquare( p1, p, p3 ) + DRADARIA_Math.TriangleScquare( p1, p2, p );	

		if( Square() == sq )
		{
			return true;
		}

		return false;
	}
	
	public int GetLeftX()
	{
		int left = CMath.Min( p1.x, p2.x );
		left = CMath.Min( left, p3.x );
		return left;
	}

	public int GetRightX()
	{
		int right = CMath.Max( p1.x, p2.x );
		right = CMath.Max( right, p3.x );
		return right;
	}

	public int GetTopY()
	{
		int top = CMath.Min( p1.y, p2.y );
		top = CMath.Min( top, p3.y );
		return top;
	}

	public int GetBottomY()
	{
		int bottom = CMath.Max( p1.y, p2.y );
		bottom = CMath.Max( bottom, p3.y );
		return bottom;
	}

	public void GetRandomPointInside( ref CPoint crossPoint )
	{
		int topY = GetTopY();
		int bottomY = GetBottomY();
		// The random row is kept two pixels inside the top and bottom.
		int randY = CRandGen.GetInstance().GetRandRange( topY + 2, bottomY - 2 );

		CPoint p_left = new CPoint( GetLeftX(), randY );
		CPoint p_right = new CPoint( GetRightX(), randY );

		CPoint p_cross1 = new CPoint( 0, 0 );
		CPoint p_cross2 = new CPoint( 0, 0 );
		// The first crossing uses edge p1-p2, falling back to p2-p3 when the row lies outside it;
		// the second always uses p1-p3, which spans every row.
		CrossType crossType = DRADARIA_Math.VectorCross( p1, p2, p_left, p_right, ref p_cross1 ); 
		if( crossType == CrossType.ctOutBounds ) 
		{
			crossType = DRADARIA_Math.VectorCross( p2, p3, p_left, p_right, ref p_cross1 );
		}
		DRADARIA_Math.VectorCross( p1, p3, p_left, p_right, ref p_cross2 );
		int minX = CMath.Min( p_cross1.x, p_cross2.x );
		int maxX = CMath.Max( p_cross1.x, p_cross2.x );

		// When both crossings coincide the range would be empty, so that single x is used
		// directly.
		int cx = ( p_cross1.x == p_cross2.x ) ? p_cross1.x : CRandGen.GetInstance().GetRandRange( minX, maxX - 1 );
		crossPoint.x = cx;
		crossPoint.y = randY;
	}
}
