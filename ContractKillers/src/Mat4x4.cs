/// <summary>
/// A 4x4 float matrix kept row-major in a 16-element array, with entry (row, col) at index
/// 4*row+col. Columns 0, 1 and 2 hold the right, forward and up basis vectors and column 3 holds
/// the translation. Matrices are built from Vectors or Angles and read back as vectors, angles, a
/// quaternion or a position. RotateFast and TransformFast multiply a column vector. A
/// default-constructed value has no array, so one of the constructors must run first.
/// </summary>
public struct Mat4x4
{
	public float this[ int row, int col ] 
	{
		get 
		{ 
			return elements[ 4 * row + col ];
		}
		set 
		{ 
			elements[ 4 * row + col ] = value; 
		}
	}

	private float[] elements;

	public Mat4x4( float s )
	{
		elements = new float[16];
		// Ident writes only the diagonal. Here the other entries are zero because the array is
		// new, but calling Ident on an existing matrix leaves its off-diagonal entries as they
		// were.
		Ident( s );
	}

	public Mat4x4( float[] vals )
	{
		elements = new float[16];
		// Copies vals.Length entries. A shorter array leaves the remaining entries zero, and a
		// longer one makes Array.Copy throw.
		System.Array.Copy( vals, elements, vals.Length );
	}

	public Mat4x4( Vectors v, vec3 pos )
	{
		elements = new float[16];

		// Sets the bottom row to (0,0,0,1), because SetVectors fills only the first three rows.
		int j = 3;
		for ( int i = 0; i < 4; i++ )
			elements[ 4 * j + i ] = i == 3 ? 1 : 0;

		SetVectors( v, pos );
	}

	public Mat4x4( Angles a, vec3 pos )
	{
		elements = new float[16];

		int j = 3;
		for ( int i = 0; i < 4; i++ )
			elements[ 4 * j + i ] = i == 3 ? 1 : 0;

		SetAngles( a, pos );
	}

	public void Ident()
	{
		Ident( 1 );
	}

	public void Ident( float s )
	{
		this[0,0] = s;
		this[1,1] = s;
		this[2,2] = s;
		this[3,3] = 1;
	}

	public Vectors ToVectors( ref Vectors @out )
	{	
		// Reads the basis back out of the columns: column 1 is forward, column 0 is right and
		// column 2 is up.
		@out.forward.x = elements[1];
		@out.forward.y = elements[5];
		@out.forward.z = elements[9];

		@out.right.x = elements[0];
		@out.right.y = elements[4];
		@out.right.z = elements[8];

		@out.up.x = elements[2];
		@out.up.y = elements[6];
		@out.up.z = elements[10];

		return @out;
	}

	public void SetVectors( Vectors v )
	{
		elements[0] = v.right.x;	elements[1] = v.forward.x;	elements[2]  = v.up.x;
		elements[4] = v.right.y;	elements[5] = v.forward.y;	elements[6]  = v.up.y;
		elements[8] = v.right.z;	elements[9] = v.forward.z;	elements[10] = v.up.z;
	}

	public void SetVectors( Vectors v, vec3 pos )
	{
		elements[0] = v.right.x;	elements[1] = v.forward.x;	elements[2]  = v.up.x;		elements[3] = pos.x;
		elements[4] = v.right.y;	elements[5] = v.forward.y;	elements[6]  = v.up.y;		elements[7] = pos.y;
		elements[8] = v.right.z;	elements[9] = v.forward.z;	elements[10] = v.up.z;		elements[11] = pos.z;
	}

	public Angles ToAngles( ref Angles @out )
	{
		Vectors vec = new Vectors();

		return ToVectors( ref vec ).ToAngles( ref @out );
	}

	public void SetAngles( Angles a )
	{
		Vectors vec = new Vectors();
		SetVectors( a.ToVectors( ref vec ) );
	}

	public void SetAngles( Angles a, vec3 pos )
	{
		Vectors vec = new Vectors();
		SetVectors( a.ToVectors( ref vec ), pos );
	}

	public Quaternion ToQuaternion( ref Quaternion @out )
	{
		int i, j, k;
		float t, s;

		float trace = this[0,0] + this[1, 1] + this[2,2];

		// Example: the identity has trace 3, so t = 4 and s = 0.5 * 0.5 = 0.25. That gives w = 1
		// and x = y = z = 0.
		if ( trace > 0.0f )
		{
			t = trace + 1.0f;
			s = MathLib.InvSqrt( t ) * 0.5f;
			@out.w = s * t;
			@out.x = ( this[1,2] - this[2,1] ) * s;
			@out.y = ( this[2,0] - this[0,2] ) * s;
			@out.z = ( this[0,1] - this[1,0] ) * s;
		}
		else
		{
			// Picks i as the largest diagonal entry, then takes j and k cyclically after it, so i
			// = 2 gives j = 0 and k = 1. Set(3, ...) writes w.
			int[] vec = { 1, 2, 0 };
			int[] nxt = vec;

			i = 0;

			if ( this[1,1] > this[0,0] )
				i = 1;

			if ( this[2,2] > this[i,i] )
				i = 2;

			j = nxt[i];
			k = nxt[j];

			t = this[i,i] - (this[j,j] + this[k,k]) + 1.0f;
			s = MathLib.InvSqrt( t ) * 0.5f;
		
			@out.Set( i, s * t );
			@out.Set( 3, ( this[j,k] - this[k,j] ) * s );			
			@out.Set( j, ( this[i,j] + this[j,i] ) * s );
			@out.Set( k, ( this[i,k] + this[k,i] ) * s );
		}			

		return @out;
	}

	public vec3 Translation()
	{
		return new vec3( this[0,3], this[1,3], this[2,3] );
	}

	public void SetTranslation( vec3 pos )
	{
		this[0,3] = pos.x;
		this[1,3] = pos.y;
		this[2,3] = pos.z;
	}

	public void Scale( vec3 s )
	{
		this[0,0] *= s.x;
		this[1,1] *= s.y;
		this[2,2] *= s.z;
	}

	/// <summary>	Multiplies matrix by the supplied vector (no checks). </summary>
	/// 
	/// <param name="p">	The vec3 to transform. </param>
	/// 
	/// <returns>
	/// 	The transformed vector.
	/// </returns>
	public vec3 RotateFast( vec3 p )
	{
		// Uses only the upper-left 3x3 block, so any translation is ignored.
		return new vec3( 
			this[0,0] * p.x + this[0,1] * p.y + this[0,2] * p.z,
			this[1,0] * p.x + this[1,1] * p.y + this[1,2] * p.z,
			this[2,0] * p.x + this[2,1] * p.y + this[2,2] * p.z );
	}

	/// <summary>	Transforms the supplied vector (no checks). </summary>
	/// 
	/// <param name="p">	The vec3 to transform. </param>
	/// 
	/// <returns>
	/// 	The transformed vector.
	/// </returns>
	public vec3 TransformFast( vec3 p )
	{
		// Same as RotateFast, plus column 3 added as the translation.
		return new vec3( 
			this[0,0] * p.x + this[0,1] * p.y + this[0,2] * p.z + this[0,3],
			this[1,0] * p.x + this[1,1] * p.y + this[1,2] * p.z + this[1,3],
			this[2,0] * p.x + this[2,1] * p.y + this[2,2] * p.z + this[2,3] );
	}

	public float[] FloatArray
	{
		// Returns and replaces the array itself, so writes made through the array change this
		// matrix and every copy that shares the array.
		get { return elements; }
		set { elements = value; }
	}

	public static explicit operator float[]( Mat4x4 m )
	{
		// Unlike FloatArray, this conversion hands out an independent copy.
		float[] elms = new float[ m.FloatArray.Length ];
		System.Array.Copy( m.FloatArray, elms, m.FloatArray.Length );

		return elms;
	}

	public static explicit operator Mat4x4( float[] f )
	{
		// Goes through the array constructor, so the new matrix gets its own copy of f.
		Mat4x4 mat = new Mat4x4( f );
		return mat;
	}
}
