/*
 * Holds an XNA 4×4 matrix together with a byte of flags that says how special the transform is, so
 * the identity case and other simple cases can skip arithmetic. The flag values nest: each more
 * special kind (translation, scale, identity) also carries the bits of the more general kinds.
 * AND-ing two flag sets, as Multiply, Scale and Translate do, therefore keeps only what both still
 * promise. Constructors and most mutators keep Flags in step with the matrix, while SetElement,
 * SetFlags and Invert leave it unchanged and UpdateFlags rebuilds it from the entries. The layout
 * is XNA's row-vector one, with translation in M41–M43 and the projective column in M14, M24, M34,
 * M44.
 */
using System;

using Microsoft.Xna.Framework.Content;

namespace Support
{
	[System.Reflection.DefaultMemberAttribute( "Item" )]
	struct Transform2
	{
		/// <summary>
		/// These are single kind bits, and the combined values below are ORs of them, e.g.
		/// ScaleFlags 15 = 1|2|4|8, RotationScaleFlags 7 = 1|2|4, TranslationScaleFlags 19 =
		/// 1|2|16; GeneralFlag has the same value as UnitFlag.
		/// </summary>
		public const byte UnitFlag				= 1;
		public const byte AffineFlag			= 2;
		public const byte LinearFlag			= 4;
		public const byte DiagonalFlag			= 8;
		public const byte TranslationFlag		= 16;
		public const byte IdentityFlag			= 32;
		public const byte NoFlags				= 0;
		public const byte GeneralFlag			= 1;
		public const byte AffineTransformFlags	= 3;
		public const byte RotationScaleFlags	= 7;
		public const byte ScaleFlags			= 15;
		public const byte TranslationScaleFlags	= 19;
		public const byte AllFlags				= 63;
		/// <summary>
		/// Shared identity with all flags set; ResetToIdentity copies it into this struct, so the
		/// static value itself is never altered through an instance.
		/// </summary>
		public static readonly Transform2 Identity = new Transform2( (byte)63 );


		/// <summary>
		///  Matrix as defined in Microsoft's Framework
		/// </summary>
		[ContentSerializer( ElementName = "Matrix" )]
		internal Microsoft.Xna.Framework.Matrix Matrix;

		/// <summary>
		///  Flags describing the kind of transformation held
		/// </summary>
		[ContentSerializer( ElementName = "Type" )]
		internal byte Flags;

		/// <summary>
		/// Reads the matrix first and then the flag byte, and keeps the stored flags as read
		/// without recomputing them.
		/// </summary>
		internal void Read( Microsoft.Xna.Framework.Content.ContentReader reader )
		{
			Matrix = reader.ReadMatrix();
			Flags = reader.ReadByte();
		}

		///<summary>
		///  Creates an identity transformation.
		/// </summary>
		public Transform2( Byte type )
		{
			Matrix = Microsoft.Xna.Framework.Matrix.Identity;
			Flags = AllFlags;
		}

		/// <summary>
		/// The result is flagged as ScaleFlags even when every factor is 1, so it does not take the
		/// identity shortcuts.
		/// </summary>
		public Transform2( Single scaleX, Single scaleY, Single scaleZ )
		{
			Microsoft.Xna.Framework.Matrix.CreateScale( scaleX, scaleY, scaleZ, out this.Matrix );
			Flags = ScaleFlags;
		}

		/// <summary>
		///  Creates a translation
		/// </summary>
		public Transform2( ref Vector translation )
		{
			// XNA puts the translation in M41–M43, and the flags are TranslationScaleFlags even
			// for a zero vector.
			Microsoft.Xna.Framework.Matrix.CreateTranslation( ref translation.vector, out this.Matrix );
			Flags = TranslationScaleFlags;
		}

		public Transform2( ref Transform2 val )
		{
			this.Matrix = val.Matrix;
			this.Flags = val.Flags;
		}

		/// <summary>
		/// Elements are given row by row in XNA order, so m41–m43 are the translation; nothing is
		/// inspected, so only GeneralFlag is set until UpdateFlags runs.
		/// </summary>
		public Transform2( 
			float m11, float m12, float m13, float m14,
			float m21, float m22, float m23, float m24,
			float m31, float m32, float m33, float m34,
			float m41, float m42, float m43, float m44
		)
		{
			this.Matrix = new Microsoft.Xna.Framework.Matrix( 
				m11, m12, m13, m14,
				m21, m22, m23, m24,
				m31, m32, m33, m34,
				m41, m42, m43, m44 );
			Flags = GeneralFlag;
		}

		/// <summary>
		///  Get the transform flags.
		/// </summary>
		public byte GetFlags()
		{
			return Flags;
		}

		///<summary>
		///  Set the transform flags.
		/// </summary>
		public void SetFlags( byte type )
		{
			Flags = type;
		}

		///<summary>
		///  Recompute the transform flags from the matrix values.
		/// </summary>
		public void UpdateFlags()
		{
			// The transform counts as affine when the projective column M14, M24, M34 is about 0
			// and M44 is about 1, each judged by FloatMath's near-zero test.
			bool isAffine =
				FloatMath.ApproximatelyEqual0( Matrix.M14 ) && 
				FloatMath.ApproximatelyEqual0( Matrix.M24 ) &&
				FloatMath.ApproximatelyEqual0( Matrix.M34 ) &&
				FloatMath.ApproximatelyEqual0( Matrix.M44 - 1f );
			if ( isAffine ) {
				bool isTranslationUsed = 
					!FloatMath.ApproximatelyEqual0( Matrix.M41 ) ||
					!FloatMath.ApproximatelyEqual0( Matrix.M42 ) ||
					!FloatMath.ApproximatelyEqual0( Matrix.M43 );
				bool isAxisAligned = 
					FloatMath.ApproximatelyEqual0( Matrix.M12 ) &&
					FloatMath.ApproximatelyEqual0( Matrix.M13 ) &&
					FloatMath.ApproximatelyEqual0( Matrix.M21 ) &&
					FloatMath.ApproximatelyEqual0( Matrix.M23 ) &&
					FloatMath.ApproximatelyEqual0( Matrix.M31 ) &&
					FloatMath.ApproximatelyEqual0( Matrix.M32 );
				bool isUnitScale = 
					FloatMath.ApproximatelyEqual0( Matrix.M11 - 1f ) &&
					FloatMath.ApproximatelyEqual0( Matrix.M22 - 1f ) &&
					FloatMath.ApproximatelyEqual0( Matrix.M33 - 1f );
				// Worked cases: identity with M41 = 5 gives TranslationScaleFlags 19; diag(2,2,2)
				// gives ScaleFlags 15; a rotation about Z gives RotationScaleFlags 7; a rotation
				// plus translation gives AffineTransformFlags 3; the exact identity gives AllFlags
				// 63.
				if ( isTranslationUsed ) {
					if ( isAxisAligned && isUnitScale )
						Flags = TranslationScaleFlags;
					else
						Flags = AffineTransformFlags;
					return;
				}
				if ( isAxisAligned ) {
					if ( isUnitScale )
						Flags = AllFlags;
					else
						Flags = ScaleFlags;
					return;
				}
				Flags = RotationScaleFlags;
				return;
			}
			// A projective matrix only gets GeneralFlag, which disables every shortcut that tests
			// the other bits.
			Flags = GeneralFlag;
		}

		///<summary>
		///  Reset this Transform to the identity matrix.
		/// </summary>
		public void ResetToIdentity()
		{
			this = Identity;
		}

		/// <summary>
		///  Set a single element of the matrix by row and column.
		/// </summary>
		public void SetElement( Int32 row, Int32 column, Single value ) {
			// Row and column are 0-based, e.g. row 3, column 0 gives 12, which is M41, the X
			// translation.
			Int32 i = row * 4 + column;
			// Indices outside 0–15 match no case and change nothing, and Flags is left as it was,
			// so UpdateFlags is needed to bring the flags back in step with new values.
			switch (i) {
				case 0:
					Matrix.M11 = value;
					break;

				case 1:
					Matrix.M12 = value;
					break;

				case 2:
					Matrix.M13 = value;
					break;

				case 3:
					Matrix.M14 = value;
					break;

				case 4:
					Matrix.M21 = value;
					break;

				case 5:
					Matrix.M22 = value;
					break;

				case 6:
					Matrix.M23 = value;
					break;

				case 7:
					Matrix.M24 = value;
					break;

				case 8:
					Matrix.M31 = value;
					break;

				case 9:
					Matrix.M32 = value;
					break;

				case 10:
					Matrix.M33 = value;
					break;

				case 11:
					Matrix.M34 = value;
					break;

				case 12:
					Matrix.M41 = value;
					break;

				case 13:
					Matrix.M42 = value;
					break;

				case 14:
					Matrix.M43 = value;
					break;

				case 15:
					Matrix.M44 = value;
					break;
			}
		}

		/// <summary>
		/// Transpose Matrix in place
		/// </summary>
		public void Transpose()
		{
			// The identity is its own transpose, so it is skipped; otherwise flags are recomputed
			// because a translation moves into the projective column, e.g. a 19 transform becomes
			// GeneralFlag.
			if ((Flags & IdentityFlag) == 0) {
				Microsoft.Xna.Framework.Matrix.Transpose( ref Matrix, out Matrix );
				UpdateFlags();
			}
		}

		public void ScaleUniform( Single scaleFactor )
		{
			Scale( scaleFactor, scaleFactor, scaleFactor );
		}

		public void Scale( Single scaleX, Single scaleY, Single scaleZ )
		{
			// On the identity the result is just the scale matrix, built directly.
			if ((Flags & IdentityFlag) != 0) {
				Matrix = Microsoft.Xna.Framework.Matrix.CreateScale( scaleX, scaleY, scaleZ );
				Flags = ScaleFlags;
				return;
			}

			// Column j is multiplied by factor j, which equals Matrix × diag(scaleX, scaleY,
			// scaleZ), e.g. M12 = 0.5 with scaleY = 2 becomes 1.
			Matrix.M11 *= scaleX;
			Matrix.M12 *= scaleY;
			Matrix.M13 *= scaleZ;
			Matrix.M21 *= scaleX;
			Matrix.M22 *= scaleY;
			Matrix.M23 *= scaleZ;
			Matrix.M31 *= scaleX;
			Matrix.M32 *= scaleY;
			Matrix.M33 *= scaleZ;

			if ((Flags & TranslationScaleFlags) != 0) {
				Matrix.M41 *= scaleX;
				Matrix.M42 *= scaleY;
				Matrix.M43 *= scaleZ;
			}
			// Clears the translation and identity bits, e.g. 19 & 15 = 3 and 63 & 15 = 15.
			Flags &= ScaleFlags;
		}

		public void GetTranslation( out Vector translateVector )
		{
			translateVector = new Vector();
			translateVector.vector.X = Matrix.M41;
			translateVector.vector.Y = Matrix.M42;
			translateVector.vector.Z = Matrix.M43;
		}

		public void TranslateBy( ref Vector translateVector ) 
		{
			Translate( translateVector.vector.X, translateVector.vector.Y, translateVector.vector.Z );
		}

		public void Translate( Single translateX, Single translateY, Single translateZ )
		{
			// On the identity the result is a pure translation, flagged 19.
			if ((Flags & IdentityFlag) != 0) {
				Matrix = Microsoft.Xna.Framework.Matrix.CreateTranslation( translateX, translateY, translateZ );
				Flags = TranslationScaleFlags;
				return;
			}
			// The offset is added to the translation row without touching the 3×3 part.
			Matrix.M41 += translateX;
			Matrix.M42 += translateY;
			Matrix.M43 += translateZ;
			// Keeps only the unit, affine and translation bits, e.g. a scale with flags 15 becomes
			// 15 & 19 = 3.
			Flags &= TranslationScaleFlags;
		}


		public static Transform2 operator +( Transform2 left, Transform2 right )
		{
			// left is a by-value copy, so the caller's transform is untouched while the
			// element-wise sum is built in it.
			left.Matrix += right.Matrix;
			// The flags are recomputed from the summed matrix.
			left.UpdateFlags();
			return left;
		}

		public static Vector operator *( Transform2 left, Vector right )
		{
			if ((left.Flags & IdentityFlag) == 0)
			{
				// Vector3.Transform treats the vector as a point with w = 1 and drops the
				// resulting w; identity transforms return the vector as given.
				Microsoft.Xna.Framework.Vector3.Transform( ref right.vector, ref left.Matrix, out right.vector );
			}
			return right;
		}


		public Vector TransformPoint( ref Vector vec, Single w )
		{
              // Unlike the * operator, the caller chooses w, so w = 0 transforms a direction with
              // no translation.
              Microsoft.Xna.Framework.Vector4 xyz = new Microsoft.Xna.Framework.Vector4(vec.vector, w);
              Microsoft.Xna.Framework.Vector4.Transform(ref xyz, ref Matrix, out xyz);


              // The divide only runs when W is neither about 0 nor about 1; W near 1 would change
              // little, and W near 0 would blow up, so xyz is returned undivided, e.g. W = 2
              // halves x, y and z.
              if ( !FloatMath.ApproximatelyEqual0( xyz.W ) && !FloatMath.ApproximatelyEqual1( xyz.W ) )
              {
                  float rw = 1.0f / xyz.W;
                  xyz.X = xyz.X * rw;
                  xyz.Y = xyz.Y * rw;
                  xyz.Z = xyz.Z * rw;
              }
              Vector l = new Vector(xyz.X, xyz.Y, xyz.Z);
              return l;
          }

		public static Transform2 operator *( Transform2 left, Transform2 right )
		{
			// The result is right.Matrix × left.Matrix, so under the row-vector convention a point
			// goes through right first and then left.
			right.Multiply( ref left );
			return right;
		}

		public void Multiply( ref Transform2 valueTransMatrix )
		{
			// If either operand carries the identity bit, the product is simply the other one, and
			// no multiplication is needed.
			int t = Flags | valueTransMatrix.Flags;
			if ((t & IdentityFlag) != 0) {
				if ((valueTransMatrix.Flags & IdentityFlag) == 0) {  // This one is the identity
					this = valueTransMatrix;
					return;
				}
			} else {
				// Computes this.Matrix × other.Matrix, and the flags keep only the bits both
				// share, e.g. scale 15 & translation 19 = 3, which is affine.
				Microsoft.Xna.Framework.Matrix.Multiply( ref Matrix, ref valueTransMatrix.Matrix, out Matrix );
				Flags &= valueTransMatrix.Flags;
			}
		}



		public bool IsInvertible()
		{
			// All flags means identity, its own inverse, so the determinant is skipped.
			if ( Flags == AllFlags )
				return true;
			float value = Matrix.Determinant();
			// The test is for an exact zero, so a nearly singular matrix still counts as
			// invertible.
			return (value != 0.0f);
		}
		/// <summary>
		/// Invert Matrix in place
		/// </summary>
		public bool Invert()
		{
			if ( Flags == AllFlags )
				return true;
			if ( Matrix.Determinant() != 0 ) {
				// Flags are not touched here; an affine or scale matrix keeps the flags it had
				// before.
				Microsoft.Xna.Framework.Matrix.Invert( ref this.Matrix, out Matrix );
				return true;
			} else {
				return false;
			}
		}


		/// <summary>
		///  Calculate a Matrix norm for use in tests for near equality.
		/// </summary>
		public float GetInfinityNorm()
		{
			// With the identity or translation bit set the 3×3 part is taken as the identity,
			// whose norm is 1.
			if (( Flags & IdentityFlag ) != 0 || ( Flags & TranslationFlag ) != 0 )
				return 1;
			
			// The result is the largest sum of absolute values among the three columns of the
			// upper-left 3×3 part, ignoring translation and the projective column, e.g. diag(2,
			// -3, 1) gives 3.
			float saveMax = 0.0f;
			float sum = 0.0f;
			float temp;
			
			// first column
			if ( Matrix.M11 < 0.0f )
				temp = -Matrix.M11;
			else
				temp = Matrix.M11;
			
			sum += temp;
			
			if ( Matrix.M21 < 0.0f )
				temp = -Matrix.M21;
			else
				temp = Matrix.M21;
			
			sum += temp;
			
			if ( Matrix.M31 < 0.0f )
				temp = -Matrix.M31;
			else
				temp = Matrix.M31;
			
			sum += temp;
			
			if ( sum > saveMax )
				saveMax = sum;
			
			// second column
			sum = 0.0f;

			if ( Matrix.M12 < 0.0f )
				temp = -Matrix.M12;
			else
				temp = Matrix.M12;
			
			sum += temp;
			
			if ( Matrix.M22 < 0.0f )
				temp = -Matrix.M22;
			else
				temp = Matrix.M22;
			
			sum += temp;
			
			if ( Matrix.M32 < 0.0f )
				temp = -Matrix.M32;
			else
				temp = Matrix.M32;
			
			sum += temp;
			
			if ( sum > saveMax )
				saveMax = sum;
			
			// third column
			sum = 0.0f;

			if ( Matrix.M13 < 0.0f )
				temp = -Matrix.M13;
			else
				temp = Matrix.M13;
			
			sum += temp;
			
			if ( Matrix.M23 < 0.0f )
				temp = -Matrix.M23;
			else
				temp = Matrix.M23;
			
			sum += temp;
			
			if ( Matrix.M33 < 0.0f )
				temp = -Matrix.M33;
			else
				temp = Matrix.M33;

			sum += temp;
			
			if ( sum > saveMax )
				saveMax = sum;
			
			return saveMax;
		}

		public void TransformVertex( Single x, Single y, Single z, Single w, float[] transformedResult, Int32 bias )
		{
			// Row vector (x, y, z, w) times the full matrix, written to transformedResult[bias]
			// through [bias+3], so the array needs bias + 4 entries.
			transformedResult[bias++] = Matrix.M11 * x + Matrix.M21 * y + Matrix.M31 * z + Matrix.M41 * w;
			transformedResult[bias++] = Matrix.M12 * x + Matrix.M22 * y + Matrix.M32 * z + Matrix.M42 * w;
			transformedResult[bias++] = Matrix.M13 * x + Matrix.M23 * y + Matrix.M33 * z + Matrix.M43 * w;
			transformedResult[bias] = Matrix.M14 * x + Matrix.M24 * y + Matrix.M34 * z + Matrix.M44 * w;
		}


		/// <summary>
		///  Copy the values of this matrix in column-major order.
		///  Parameters:
		///  values - the target array for the values. Must be at least 16 units in
		///       length.
		/// </summary>
		public void CopyToArray( float[] values )
		{
			// values[0..3] is XNA's first column, so the translation lands at indices 3, 7 and 11.
			values[0] = Matrix.M11;
			values[1] = Matrix.M21;
			values[2] = Matrix.M31;
			values[3] = Matrix.M41;
			values[4] = Matrix.M12;
			values[5] = Matrix.M22;
			values[6] = Matrix.M32;
			values[7] = Matrix.M42;
			values[8] = Matrix.M13;
			values[9] = Matrix.M23;
			values[10] = Matrix.M33;
			values[11] = Matrix.M43;
			values[12] = Matrix.M14;
			values[13] = Matrix.M24;
			values[14] = Matrix.M34;
			values[15] = Matrix.M44;
		}

		/// <summary>
		///  Transform a three-element vector by this matrix and return the
		///  resulting x, y, z together with the resulting w.
		/// </summary>
		public Vector TransformHomogeneous( ref Vector vectorInOut, out float w )
		{
			Microsoft.Xna.Framework.Vector4 xyz;
			// The Vector3 overload uses w = 1, and W is returned without dividing, which leaves
			// the perspective divide to the caller, unlike TransformPoint.
			Microsoft.Xna.Framework.Vector4.Transform( ref vectorInOut.vector, ref Matrix, out xyz );
			Vector result = new Vector( xyz.X, xyz.Y, xyz.Z );
			w = xyz.W;
			return result;
		}

		/// <summary>
		/// Clears the projective column, making the transform affine
		/// </summary>
		public void SetAffine()
		{
			// Clears the projective column so M44 alone scales w, which matches the affine test in
			// UpdateFlags.
			Matrix.M14 = Matrix.M24 = Matrix.M34 = 0.0f;
			Matrix.M44 = 1.0f;
			// Only the affine bit is added; any other bits already set stay as they were.
			Flags |= AffineFlag;
		}

		/// <summary>
		/// Compares the elements relevant to the flags of both transforms
		/// </summary>
		public bool IsEqualTo( ref Transform2 refMatrix3D )
		{
			// Flags must match exactly, and then only the entries the most specific bit allows to
			// vary are compared exactly, checked in order identity, translation, diagonal, linear,
			// affine; e.g. two 19 transforms compare just M41–M43.
			if ( Flags == refMatrix3D.Flags ) {
				if ( ( Flags & IdentityFlag ) != 0 )
					return true;
				if ( ( Flags & TranslationFlag ) != 0 ) {
					return
						 Matrix.M41 == refMatrix3D.Matrix.M41 &&
						 Matrix.M42 == refMatrix3D.Matrix.M42 &&
						 Matrix.M43 == refMatrix3D.Matrix.M43;
				}
				if ( ( Flags & DiagonalFlag ) != 0 ) {
					return
						 Matrix.M11 == refMatrix3D.Matrix.M11 &&
						 Matrix.M22 == refMatrix3D.Matrix.M22 &&
						 Matrix.M33 == refMatrix3D.Matrix.M33;
				}
				if ( ( Flags & LinearFlag ) != 0 ) {
					return
						 Matrix.M11 == refMatrix3D.Matrix.M11 &&
						 Matrix.M22 == refMatrix3D.Matrix.M22 &&
						 Matrix.M33 == refMatrix3D.Matrix.M33 &&
						 Matrix.M12 == refMatrix3D.Matrix.M12 &&
						 Matrix.M13 == refMatrix3D.Matrix.M13 &&
						 Matrix.M21 == refMatrix3D.Matrix.M21 &&
						 Matrix.M23 == refMatrix3D.Matrix.M23 &&
						 Matrix.M31 == refMatrix3D.Matrix.M31 &&
						 Matrix.M32 == refMatrix3D.Matrix.M32;
				}
				if ( ( Flags & AffineFlag ) != 0 ) {
					return
						 Matrix.M11 == refMatrix3D.Matrix.M11 &&
						 Matrix.M22 == refMatrix3D.Matrix.M22 &&
						 Matrix.M33 == refMatrix3D.Matrix.M33 &&
						 Matrix.M12 == refMatrix3D.Matrix.M12 &&
						 Matrix.M13 == refMatrix3D.Matrix.M13 &&
						 Matrix.M21 == refMatrix3D.Matrix.M21 &&
						 Matrix.M23 == refMatrix3D.Matrix.M23 &&
						 Matrix.M31 == refMatrix3D.Matrix.M31 &&
						 Matrix.M32 == refMatrix3D.Matrix.M32 &&
						 Matrix.M41 == refMatrix3D.Matrix.M41 &&
						 Matrix.M42 == refMatrix3D.Matrix.M42 &&
						 Matrix.M43 == refMatrix3D.Matrix.M43;
				}
				// general transformation
				return
					 Matrix.M11 == refMatrix3D.Matrix.M11 &&
					 Matrix.M22 == refMatrix3D.Matrix.M22 &&
					 Matrix.M33 == refMatrix3D.Matrix.M33 &&
					 Matrix.M12 == refMatrix3D.Matrix.M12 &&
					 Matrix.M13 == refMatrix3D.Matrix.M13 &&
					 Matrix.M21 == refMatrix3D.Matrix.M21 &&
					 Matrix.M23 == refMatrix3D.Matrix.M23 &&
					 Matrix.M31 == refMatrix3D.Matrix.M31 &&
					 Matrix.M32 == refMatrix3D.Matrix.M32 &&
					 Matrix.M41 == refMatrix3D.Matrix.M41 &&
					 Matrix.M42 == refMatrix3D.Matrix.M42 &&
					 Matrix.M43 == refMatrix3D.Matrix.M43 &&
					 Matrix.M14 == refMatrix3D.Matrix.M14 &&
					 Matrix.M24 == refMatrix3D.Matrix.M24 &&
					 Matrix.M34 == refMatrix3D.Matrix.M34 &&
					 Matrix.M44 == refMatrix3D.Matrix.M44;
			} else {
				// Flags are different, so the transforms are considered different
				return false;
			}
		}

		public override bool Equals( Object obj )
		{
			// A Transform2 in obj is unboxed to a copy, which is then compared with IsEqualTo.
			return
				( obj != null )
				&& ( obj is Transform2 )
				&& this.EqualsTransform( (Transform2)obj );
		}

		public bool EqualsTransform( Transform2 other )
		{
			return IsEqualTo( ref other );
		}

		public override Int32 GetHashCode() {
			return Matrix.GetHashCode();
		}

		/// <summary>
		/// For debug purpose, "I" stands for the identity
		/// </summary>
		public override string ToString( )
		{
			// The identity prints as "I" without reading the matrix.
			if ((Flags & IdentityFlag) == 0) {
				return Matrix.ToString();
			} else {
				return "I";
			}
		}

		/// <summary>
		/// Derived from Matrix on each read, so these properties are kept out of content
		/// serialization.
		/// </summary>
		[ContentSerializerIgnore]
		public Vector Right {
			get {
				return new Vector( Matrix.Right );
			}
		}

		[ContentSerializerIgnore]
		public Vector Up {
			get {
				return new Vector( Matrix.Up );
			}
		}

		[ContentSerializerIgnore]
		public Vector Backward {
			get {
				return new Vector( Matrix.Backward );
			}
		}

		[ContentSerializerIgnore]
		public Vector Translation {
			get {
				return new Vector( Matrix.Translation );
			}
		}
	}	// struct
}	// namespace
