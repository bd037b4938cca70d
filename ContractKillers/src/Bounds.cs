/// <summary>
/// Axis-aligned boxes in 2D and 3D, each stored as a two-element array b where b[0] is the minimum
/// corner and b[1] the maximum. They grow by taking component-wise Min/Max with points or other
/// boxes, and they test whether they contain or overlap a point or another box; Bounds3 can also
/// classify itself against a Plane. Because b is an array, copying the struct copies only the
/// reference, so the copies that Init and Add return share corners with the receiver. A
/// default-constructed value has a null b, so the constructor must run before any other member.
/// </summary>
public struct Bounds2
{
	public vec2[] b;
	
	public Bounds2( vec2 p_a, vec2 p_b )
	{
		b = new vec2[2];
		b[0] = p_a;
		b[1] = p_b;
	}	
	
	public Bounds2 Init( vec2 p )
	{
		// Both corners are set to the same point, giving a zero-size box that later Add calls
		// widen.
		b[0] = p;
		b[1] = p;
		return this;
	}
	
	public Bounds2 Add( vec2 p )
	{		
		b[0] = b[0].Min(p);
		b[1] = b[1].Max(p);
		return this;
	}
	
	public Bounds2 Add( Bounds2 a )
	{
		b[0] = b[0].Min(a.b[0]);
		b[1] = b[1].Max(a.b[1]);
		return this;
	}
	
	public void Expand( float f )
	{
		b[0] = b[0].Sub(f);
		b[1] = b[1].Add(f);
	}
	
	public bool ContainsPoint( ref vec2 p )
	{
		// The comparisons are inclusive, so a point lying exactly on an edge counts as inside.
		return p.x >= b[0].x && p.y >= b[0].y && p.x <= b[1].x && p.y <= b[1].y;
	}
	
	public bool ContainsBounds( ref Bounds2 a )
	{
		if( a.b[0].x >= b[0].x && a.b[0].y >= b[0].y && a.b[1].x <= b[1].x && a.b[1].y <= b[1].y )
			return true;
		else
			return false;
	}
	
	public bool IntersectsBounds( ref Bounds2 a )
	{
		// Only a strict gap on some axis makes the test fail, so boxes that merely touch count as
		// intersecting.
		if( a.b[1].x < b[0].x || a.b[1].y < b[0].y || a.b[0].x > b[1].x || a.b[0].y > b[1].y )
			return false;
		return true;
	}
}

/// <summary>
/// Uses the same min/max array layout and the same sharing behaviour as Bounds2, with a z axis
/// added.
/// </summary>
public struct Bounds3
{
	public vec3[] b;

	public Bounds3( vec3 p_a, vec3 p_b )
	{
		b = new vec3[2];
		b[0] = p_a;
		b[1] = p_b;
	}
	
	public Bounds3 Init( vec3 p )
	{
		b[0] = p;
		b[1] = p;
		return this;
	}
	
	public Bounds3 Add( vec3 p )
	{
		b[0] = b[0].Min(p);
		b[1] = b[1].Max(p);
		return this;
	}
	
	public Bounds3 Add( Bounds3 a )
	{
		b[0] = b[0].Min(a.b[0]);
		b[1] = b[1].Max(a.b[1]);
		return this;
	}

	public void Expand( float f )
	{
		b[0] = b[0].Sub(f);
		b[1] = b[1].Add(f);
	}

	public bool ContainsPoint( vec3 p )
	{
		return p.x >= b[0].x && p.y >= b[0].y && p.z >= b[0].z && p.x <= b[1].x && p.y <= b[1].y && p.z <= b[1].z;
	}
	
	public bool ContainsBounds( Bounds3 a )
	{
		if( a.b[0].x >= b[0].x && a.b[0].y >= b[0].y && a.b[0].z >= b[0].z && a.b[1].x <= b[1].x && a.b[1].y <= b[1].y && a.b[1].z <= b[1].z )
			return true;
		else
			return false;
	}
	
	public bool IntersectsBounds( Bounds3 a )
	{
		if( a.b[1].x < b[0].x || a.b[1].y < b[0].y || a.b[1].z < b[0].z || a.b[0].x > b[1].x || a.b[0].y > b[1].y || a.b[0].z > b[1].z )
			return false;
		return true;
	}
	
	// Returns 1 - if on front side, 2 - if on back side, 3 - if on both sides
	public int PlaneSide( Plane plane, float epsilon = 0.001f )
	{
		vec3 center;
	  
		// d1 is the plane's signed distance to the box centre, and d2 is the box's half-extent
		// projected onto the normal. Example: the box (0,0,0)-(2,2,2) against normal (1,0,0) with
		// dist 5 gives centre (1,1,1), d1 = -4 and d2 = 1. Since d1 + d2 = -3 < -epsilon, the
		// result is 2 (back).
		center = new vec3( (b[0].x + b[1].x) * 0.5f, (b[0].y + b[1].y) * 0.5f, (b[0].z + b[1].z) * 0.5f );
		float d1 = plane.Dist( center );
		float d2 = MathLib.Abs( (b[1].x - center.x) * plane.normal.x ) + MathLib.Abs( (b[1].y - center.y) * plane.normal.y ) + MathLib.Abs( (b[1].z - center.z) * plane.normal.z );
	  
		if ( d1 - d2 > epsilon )
		{
			return 1;
		}
		if ( d1 + d2 < -epsilon )
		{
			return 2;
		}
		return 3;
	}
};
