/// <summary>
/// A basis of forward, right and up vectors, where the constants put forward on +y, right on +x and
/// up on +z. It is built by copying, from forward and up vectors, or from Angles. It converts to
/// Angles and, through a Mat4x4, to a Quaternion. The indexer maps 0 to forward, 1 to right and any
/// other index to up.
/// </summary>
public struct Vectors
{
	public vec3 forward;
	public vec3 right;
	public vec3 up;

	public Vectors( Vectors vec )
	{
		forward = vec.forward;
		right = vec.right;
		up = vec.up;
	}

	public Vectors( vec3 __forward, vec3 __right, vec3 __up )
	{
		forward = new vec3( __forward );
		right = new vec3( __right );
		up = new vec3( __up );
	}

	public Vectors( ref vec3 __forward, ref vec3 __up )
	{
		forward = new vec3( __forward );
		// right is forward × up, and up is then recomputed from right and forward. When
		// |forward·up| is 0.99 or more, (0,1,0) replaces up as the reference vector. forward
		// itself is copied without being normalized.
		right = __forward.Cross( MathLib.Abs(__forward.Dot( __up )) < 0.99f ? __up : new vec3( 0.0f, 1.0f, 0.0f ) ).Norm();
		up = right.Cross( forward ).Norm();
	}
	
	public Vectors( ref Angles a )
	{
		Vectors v = new Vectors();
		a.ToVectors( ref v );

		forward = v.forward;
		right = v.right;
		up = v.up;
	}

	public static vec3 VEC3_ZERO = new vec3( 0.0f, 0.0f, 0.0f );

	public static readonly vec3 VEC3_FORWARD	= new vec3( 0.0f, 1.0f, 0.0f );
	public static readonly vec3 VEC3_RIGHT		= new vec3( 1.0f, 0.0f, 0.0f );
	public static readonly vec3 VEC3_UP			= new vec3( 0.0f, 0.0f, 1.0f );

	public vec3 At( int i )
	{
		return this[i];
	}

	public float At( int i, int j )
	{
		return At( i ).At( j );
	}

	public bool FixDegenerateNormal()
	{
		bool t0 = forward.FixDegenerateNormal();
		bool t1 = right.FixDegenerateNormal();
		bool t2 = up.FixDegenerateNormal();

		return t0 || t1 || t2;
	}

	public Angles ToAngles( ref Angles @out )
	{
		// The clamp keeps forward.z inside ArcSin's domain even when rounding pushes it slightly
		// past ±1.
		float x = forward.z;
		
		if ( x > 1.0f )
			x = 1.0f;
		else if ( x < -1.0f )
			x = -1.0f;

		@out.pitch = MathLib.NormAngle180( -MathLib.ArcSin( x ) );

		// Inside ±89 pitch, yaw comes from forward and roll from right.z and up.z; for the
		// identity basis that gives pitch, yaw and roll all 0. Beyond that range forward is almost
		// vertical, so yaw is taken from right and roll is fixed at 0.
		if( @out.pitch >= -89.0f && @out.pitch <= 89.0f )
		{
			// not a perfect vertical
			@out.yaw = MathLib.NormAngle180( MathLib.ArcTan( -forward.x, forward.y ) );
			@out.roll = MathLib.NormAngle180( -MathLib.ArcTan( right.z, up.z ) );
		}
		else
		{
			// a perfect vertical
			@out.yaw = MathLib.NormAngle180( -MathLib.ArcTan( right.x, right.y ) );
			@out.roll = 0;
		}

		return @out;
	}

	public Angles ToAngles_ByBrilano( ref Angles @out )
	{
		float x = forward.z;
		
		if ( x > 1.0f )
			x = 1.0f;
		else if ( x < -1.0f )
			x = -1.0f;

		@out.pitch = MathLib.NormAngle180( -MathLib.ArcSin( x ) );
		// Same as ToAngles, but it always uses the non-vertical formulas.
		@out.yaw = MathLib.NormAngle180( MathLib.ArcTan( -forward.x, forward.y ) );
		@out.roll = MathLib.NormAngle180( -MathLib.ArcTan( right.z, up.z ) );

		return @out;
	}

	public Quaternion ToQuaternion( ref Quaternion @out )
	{
		Vectors vecs = new Vectors( this );

		// Builds a rotation matrix with zero translation and reuses Mat4x4.ToQuaternion.
		Mat4x4 mat = new Mat4x4( vecs, new vec3() );

		return mat.ToQuaternion( ref @out );
	}

	public vec3 this[ int idx ]
	{
		get
		{
			return (idx == 0) ? forward : (idx == 1) ? right : up;
		}
		set 
		{ 
			if( idx == 0 ) 
				forward = value;
			else if( idx == 1 )
				right = value;
			else
				up = value;
		}
	}
};
