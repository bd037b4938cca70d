/// <summary>
/// A mutable integer 2D point; Swap exchanges the coordinates of two points in place by XOR,
/// without a temporary variable.
/// </summary>
public class CPoint
{
	public int x;
	
	public int y;
	
	public CPoint()
	{
		
	}
	
	public CPoint(int nx, int ny)
	{
		x = nx;
		y = ny;
	}
	
	public static void Swap(CPoint p1, CPoint p2)
	{
		p1.x = p1.x ^ p2.x;
		p2.x = p2.x ^ p1.x;
		p1.x = p1.x ^ p2.x;
		
		p1.y = p1.y ^ p2.y;
		p2.y = p2.y ^ p1.y;
		p1.y = p1.y ^ p2.y;
	}
}
