/// <summary>
/// A quaternion with x, y, z and w, supporting component arithmetic, the Hamilton product, slerp,
/// and conversion to a Vectors basis and through it to Angles. Set and the indexer map 0 to 2 onto
/// x to z and any other index onto w, and Mat4x4.ToQuaternion relies on Set(3) to write w.
/// </summary>
public struct Quaternion
{
	public float x;
	public float y;
	public float z;
	public float w;

	public Quaternion( float val )
	{
		x = y = z = w = val;
	}

	public Quaternion( float ax, float ay, float az, float aw )
	{
		x = ax;
		y = ay;
		z = az;
		w = aw;
	}

	public void Set( int i, float a )
	{
		this[i] = a;
	}

	public Quaternion Neg()
	{
		return new Quaternion( -x, -y, -z, -w );
	}

	public Quaternion Add( Quaternion a )
	{				
		return new Quaternion( x + a.x, y + a.y, z + a.z, w + a.w );
	}

	public Quaternion Sub( Quaternion a )
	{
		return new Quaternion( x - a.x, y - a.y, z - a.z, w - a.w );
	}

	public Quaternion Mul( float a )
	{
		return new Quaternion( x * a, y * a, z * a, w * a );
	}

	public Quaternion Mul( Quaternion a )
	{
		// This is the product this*a with w as the scalar part, and the order of the factors
		// changes the result.
		return new Quaternion( 
			w * a.x + x * a.w + y * a.z - z * a.y,
			w * a.y + y * a.w + z * a.x - x * a.z,
			w * a.z + z * a.w + x * a.y - y * a.x,
			w * a.w - x * a.x - y * a.y - z * a.z );
	}
	
	public Quaternion SlerpTo( ref Quaternion to, float t )
	{
		Quaternion toc = new Quaternion();
		
		Quaternion tthis = this;

		// When t is outside (0, 1), the matching endpoint is returned unchanged.
		if ( t <= 0.0f )
		{
			return tthis;
		}

		if ( t >= 1.0f )
		{
			return to;
		}   

		float cosom;
		cosom = tthis.x * to.x + tthis.y * to.y + tthis.z * to.z + tthis.w * to.w;

		// q and -q are the same rotation, so a negative dot product flips the target, which keeps
		// the blend on the shorter arc.
		if ( cosom < 0.0f )
		{
			toc = to.Neg();
			cosom = -cosom;
		}
		else
		{
			toc = to;
		}

		float sc1, sc2, sinom;
			
		if (( 1.0f - cosom ) > 1e-06f )
		{
			sinom = 1.0f - cosom * cosom;
			float I =  MathLib.InvSqrt( sinom );
			float omega = MathLib.ArcTan( sinom * I, cosom );
			sc1 = MathLib.Sin(( 1.0f - t ) * omega ) * I;
			sc2 = MathLib.Sin( t * omega ) * I;
		}
		else
		{        
			// When the two are almost equal, linear weights are used so the code never divides by
			// a near-zero sine.
			sc1 = 1.0f - t;
			sc2 = t;
		}
			
		return tthis.Mul( sc1 ).Add( toc.Mul( sc2 ) ); 
	}

	/// <summary>	Converts quaternion to 3 axes vector (right-handed).</summary>
	/// 
	/// <param name="out">	Resulting vectors.</param>
	///
	/// <returns>	Vectors.</returns>
	public Vectors ToVectors( ref Vectors @out )
	{		
		// The local names do not match their products: xy holds 2x², xz holds 2xy and xw holds
		// 2xz. The identity (0,0,0,1) gives right (1,0,0), forward (0,1,0) and up (0,0,1).
		float xx = x + x;
		float yy = y + y;
		float zz = z + z;
		
		float xy = x * xx;
		float xz = x * yy;
		float xw = x * zz;
		float yy2 = y * yy;
		float yz = y * zz;
		float zz2 = z * zz;
		float wx = w * xx;
		float wy = w * yy;
		float wz = w * zz;

		@out.right.x = 1.0f - ( yy2 + zz2 );
		@out.right.y = xz - wz;
		@out.right.z = xw + wy;

		@out.forward.x = xz + wz;
		@out.forward.y = 1.0f - ( xy + zz2 );
		@out.forward.z = yz - wx;

		@out.up.x = xw - wy;
		@out.up.y = yz + wx;
		@out.up.z = 1.0f - ( xy + yy2 );

		return @out;
	}

	/// <summary>	Converts quaternion to left-handed Euler angles.</summary>
	/// 
	/// <param name="out">	Resulting angles.</param>
	/// 
	///	<returns>	Angles.</returns>
	public Angles ToAngles( ref Angles @out )
	{
		Vectors vec = new Vectors();

		return ToVectors( ref vec ).ToAngles( ref @out );
	}

	/// <summary>	Converts quaternion to left-handed Euler angles. Alternative variant.</summary>
	/// 
	/// <param name="out">	Resulting angles.</param>
	/// 
	///	<returns>	Angles.</returns>
	public Angles ToAngles_ByBrilano( ref Angles @out )
	{
		Vectors vec = new Vectors();

		// Builds the same basis, then reads it with the extraction that has no special case for a
		// vertical pitch.
		return ToVectors( ref vec ).ToAngles_ByBrilano( ref @out );
	}

	public float this[ int idx ]
	{
		get
		{
			return (idx == 0) ? x : (idx == 1) ? y : (idx == 2) ? z : w; 
		}
		set 
		{ 
			if( idx == 0 ) 
				x = value;
			else if( idx == 1 )
				y = value;
			else if( idx == 2 )
				z = value;
			else
				w = value;
		}
	}
};
