/// <summary>
/// Holds a collision box as short x, y, w and h values, plus its sprite ID.
/// </summary>
public struct CollisionInfo
{
	public short x;

	public short y;

	public short w;

	public short h;

	public short spriteID;
}
