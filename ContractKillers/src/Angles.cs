/// <summary>
/// Holds an Euler rotation as yaw, pitch and roll, and turns it into a forward vector, a full
/// forward/right/up basis (Vectors) or a Quaternion, using the sines and cosines from
/// MathLib.SinCos. It also goes the other way by building a basis from forward and up vectors and
/// reading the angles back out. SetDiff and the two Slerp methods step between two rotations one
/// component at a time.
/// </summary>
public struct Angles
{
	public float yaw;
	public float pitch;
	public float roll;

	public Angles( float p_yaw, float p_pitch, float p_roll )
	{
		yaw = p_yaw;
		pitch = p_pitch;
		roll = p_roll;
	}

	public Angles( vec3 forward, vec3 up )
	{
		// The angles are read into a temporary and then copied field by field, because a struct
		// constructor must assign every field of this.
		Angles angles = new Angles();
		new Vectors( ref forward, ref up ).ToAngles( ref angles );
		pitch = angles.pitch;
		yaw = angles.yaw;
		roll = angles.roll;
	}

	public Angles SetDiff( Angles a, Angles b )
	{
		// Each component is computed separately by MathLib.AnglesDiff. The receiver itself is
		// overwritten, and a copy of it is returned.
		yaw = MathLib.AnglesDiff( a.yaw, b.yaw );
		pitch = MathLib.AnglesDiff( a.pitch, b.pitch );
		roll = MathLib.AnglesDiff( a.roll, b.roll );
		return this;
	}

	public vec3 Forward()
	{
		float spitch = 0.0f, cpitch = 0.0f, syaw = 0.0f, cyaw = 0.0f;
		MathLib.SinCos( yaw, ref syaw, ref cyaw );
		MathLib.SinCos( pitch, ref spitch, ref cpitch );

		// With yaw 0 and pitch 0: cpitch is 1, syaw is 0 and cyaw is 1, which gives (0, 1, 0), the
		// same as Vectors.VEC3_FORWARD. Roll never enters this result.
		vec3 res = new vec3(-cpitch * syaw, cpitch * cyaw, -spitch);
		res.FixDegenerateNormal();

		return res;
	}

	public Vectors ToVectors( ref Vectors @out )
	{
		float sp = 0, cp = 0, sy = 0, cy = 0, sr = 0, cr = 0;

		MathLib.SinCos( yaw, ref sy, ref cy );
		MathLib.SinCos( pitch, ref sp, ref cp );
		MathLib.SinCos( roll, ref sr, ref cr );

		// With all three angles at 0 these rows give forward (0,1,0), right (1,0,0) and up
		// (0,0,1), which match the VEC3_FORWARD, VEC3_RIGHT and VEC3_UP constants in Vectors.
		@out.forward = new vec3(		 -cp * sy,				cp * cy,		-sp);
		@out.right = new vec3(			 sr * sp * sy + cr * cy,	-sr * sp * cy + cr * sy,	-sr * cp);
		@out.up = new vec3(			 sr * cy - cr * sp * sy,	cr * sp * cy + sr * sy,	cr * cp);

		@out.forward.FixDegenerateNormal();
		@out.right.FixDegenerateNormal();
		@out.up.FixDegenerateNormal();

		return @out;
	}

	public Quaternion ToQuaternion( ref Quaternion @out )
	{
		Vectors tmp = new Vectors();

		return ToVectors( ref tmp ).ToQuaternion( ref @out );
	}

	public float At( int i )
	{
		return this[i];
	}

	public Angles SlerpTo( ref Angles to, float t )
	{
		Angles diff = new Angles();
		diff.SetDiff( this, to );

		return SlerpByDiff( ref diff, t );
	}

	public Angles SlerpByDiff( ref Angles diff, float t )
	{
		// Each component is stepped linearly. For example, yaw 10 with diff.yaw 20 and t 0.5 gives
		// a yaw of 20.
		return new Angles( yaw + diff.yaw * t, pitch + diff.pitch * t, roll + diff.roll * t );
	}

	public float this[ int idx ]
	{
		get
		{
			// Any index other than 0 or 1 reads roll, and the setter below likewise writes roll.
			return (idx == 0) ? yaw : (idx == 1) ? pitch : roll;
		}
		set 
		{ 
			if( idx == 0 ) 
				yaw = value;
			else if( idx == 1 )
				pitch = value;
			else
				roll = value;
		}
	}
}
