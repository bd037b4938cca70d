/// <summary>
/// A plane stored as normal and dist, where a point p lies on it when normal·p = dist. Dist returns
/// the signed offset, which is scaled by the normal's length, and it drives side tests, ray and
/// segment intersection, and projection. The static helpers reflect a direction and test whether a
/// point falls inside a triangle.
/// </summary>
public struct Plane
{
	public vec3 normal;
	public float dist;

	public Plane( float a, float b, float c, float d )
	{
		normal = new vec3( a, b, c );
		dist = d;
	}

	public Plane( vec3 p1, vec3 p2, vec3 p3, bool fixDegenerateNormal = true )
	{
		normal = new vec3();
		dist = 0;

		Init( p1, p2, p3, fixDegenerateNormal );
	}

	public Plane( vec3 n, vec3 p )
	{
		normal = new vec3();
		dist = 0;

		Init( n, p );
	}

	// Normal = (p1 - p2)^(p3 - p2)
	public void Init( vec3 p1, vec3 p2, vec3 p3, bool fixDegenerateNormal = true )
	{
		vec3 normal;

		// The edges start at p2, so the order of the points sets the orientation. p1 (1,0,0), p2
		// at the origin and p3 (0,1,0) give normal (0,0,1) and dist 0.
		normal = (p1.Sub(p2)).Cross(p3.Sub(p2)).Norm();

		if( fixDegenerateNormal )
		{
			normal.FixDegenerateNormal();
		}

		Init( normal, p2 );
	}

	// Normal = n
	public void Init( vec3 n, vec3 p )
	{
		normal = n;
		dist = n.Dot( p );
	}

	// l - number of axe, 0 for YZ plane, 1 for XZ, 2 for XY
	public int PlaneAxeNum()
	{
		float[] vals = { MathLib.Abs(normal.x), MathLib.Abs(normal.y), MathLib.Abs(normal.z) };
		
		// Ties go to the later axis. Equal |x| and |y| fall through to compare y with z, and equal
		// y and z return 2.
		if ( vals[0] > vals[1] )
		{
			if ( vals[0] > vals[2] )
				return 0;
			else
				return 2;
		}
		else
		{
			if ( vals[1] > vals[2] )
				return 1;
			else
				return 2;
		}
	}

	public float Dist( vec3 p )
	{
		return normal.Dot( p ) - dist;
	}

	// returns 0 - undefined, 1 - positive, 2 - negative
	public int Side( vec3 p )
	{
		float d = Dist( p );

		// Points within 0.001 of the plane are reported as 0.
		if ( d > 0.001f )
			return 1;
		if ( d < -0.001f )
			return 2;
		return 0;
	}

	public bool CompareEps( ref Plane b, float distEps, float minNormalDot = 0.98f )
	{
		// Two planes match when their dists differ by at most distEps and their normals' dot
		// product is at least minNormalDot.
		if( MathLib.Abs(dist - b.dist) > distEps || normal.Dot(b.normal) < minNormalDot )
			return false;
		return true;
	}

	public Plane Neg( )
	{
		return new Plane( -normal.x, -normal.y, -normal.z, -dist );
	}

	public bool RayIntersection( ref vec3 start, ref vec3 dir, ref float scale )
	{
		float d1 = Dist( start );
		float d2 = normal.Dot( dir );
		
		if ( d2 == 0 )
			return false;

		// scale is the t at which start + dir*t meets the plane. With normal (0,0,1), dist 0,
		// start z 5 and dir (0,0,-1), d1 is 5, d2 is -1 and scale is 5. A zero d2 means dir is
		// parallel to the plane.
		scale = -d1 / d2;
		return true;
	}

	public bool SplitLine( ref vec3 start, ref vec3 end, ref vec3 mid, ref float dot )
	{
		int i, onSide;
		float[] sides = { Dist ( start ), Dist( end ) };

		float axis;

		// A distance of exactly zero counts as the front side. The XOR is 1 only when the two ends
		// lie on opposite sides.
		int[] onSides = new int[] { (sides[0] >= 0) ? 1 : 0, (sides[1] >= 0) ? 1 : 0 };

		onSide = onSides[0] ^ onSides[1];

		if ( onSide == 1 )
		{
			if( onSides[0] == 1 )
			{
				// dot is the fraction of the way from the front end to the crossing, so distances
				// 3 and -1 give 0.75. Components where the normal is exactly ±1 are set straight
				// to ±dist instead of being interpolated.
				dot = sides[0] / ( sides[0] - sides[1] );
				for( i = 0; i < 3; i++ )	
				{
					axis = normal.At( i );
					if ( axis == 1 )
					{
						mid.Set( i, dist );
					}	
					else if ( axis == -1 )
					{
						mid.Set( i, -dist );
					}
					else
					{
						mid.Set( i, start.At(i) + (dot * (end.At(i) - start.At(i)))  );
					}
				}		
			}
			else
			{
				dot = sides[1] / ( sides[1] - sides[0] );
				for( i = 0; i < 3; i++  )	
				{
					axis = normal.At( i );
					if ( axis == 1 )
					{
						mid.Set( i, dist );
					}	
					else if ( axis == -1 )
					{
						mid.Set( i, -dist );
					}
					else
					{
						mid.Set( i, end.At(i) + (dot * (start.At(i) - end.At(i))) );
					}
				}
			}
			return true;
		}
		return false;
	}

	public static vec3 Reflect( ref vec3 dirToPlane, ref vec3 normal )
	{
		// Computes d - 2(n·d)n and normalizes it. This is a mirror reflection only when normal has
		// unit length.
		return dirToPlane.Sub( normal.Mul( 2 * normal.Dot( dirToPlane ) ) ).Norm();
	}

	public static bool IsProjectionBelongsToPlane( vec3 a, vec3 b, vec3 c, vec3 proj )
	{
		// For each vertex, the ray to proj is crossed with both adjacent edges. The two crosses
		// must point in opposite directions (dot < 0), so a point exactly on an edge or vertex
		// returns false.
		vec3[] points = { a, b, c};
		int[,] pairs = { { 1, 2 }, { 0, 2 }, { 0, 1 } };

		for( int i = 0; i < 3; ++i )
		{
			int n0 = pairs[ i, 0 ];
			int n1 = pairs[ i, 1 ];

			vec3 edge0 = points[ n0 ] - points[ i ];
			vec3 edge1 = points[ n1 ] - points[ i ];
			vec3 ray = proj - points[ i ];
			vec3 pr0 = ray.Cross( edge0 );
			vec3 pr1 = ray.Cross( edge1 );
			float d = pr0.Dot( pr1 );
			if( d >= 0 )
			{
				return false;
			}
		}
		return true;
	}

	public vec3 Projection( vec3 pos )
	{
		vec3 intersect = pos;

		float normDotNorm = normal.Dot( normal );

		if( GlobalFunctions.CHECK( 0 != normDotNorm, "Plane normal isn't correct. It is not a plane" ) )
		{
			// Dividing by n·n moves pos along the normal onto the plane even when the normal is
			// not unit length. If the check fails, pos is returned unchanged.
			float discretion = dist - normal.Dot( pos );

			float coeff = discretion / normDotNorm;
		
			intersect = pos + normal * coeff;
		}

		return intersect;
	}

};
