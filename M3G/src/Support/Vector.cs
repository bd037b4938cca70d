/*
 * Wraps an XNA Vector3 as a mutable value type that offers both in-place methods, which change
 * this instance, and operators, which change a copy and return it. Only the inner vector field is
 * serialized, and the X, Y and Z accessors are excluded from content serialization. Equals
 * compares component by component through FloatMath.ApproxEquals. IsZero and IsOne test against a
 * fixed absolute tolerance instead. The four-argument constructor turns homogeneous coordinates
 * into 3D ones by dividing by w.
 */
namespace Support
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    internal struct Vector
    {
        /// <summary>
        /// Absolute limit per component for IsZero and IsOne; a component passes only when its
        /// distance is strictly below this value.
        /// </summary>
        private const float Tolerance = 1.5e-05f;

        [ContentSerializer(ElementName="Vector")]
        internal Vector3 vector;

        public static readonly Vector Zero = default(Vector);
        public static readonly Vector One = new Vector(1f, 1f, 1f);
        public static readonly Vector UnitX = new Vector(1f, 0f, 0f);
        public static readonly Vector UnitY = new Vector(0f, 1f, 0f);
        public static readonly Vector UnitZ = new Vector(0f, 0f, 1f);
        public static readonly Vector NegUnitX = new Vector(-1f, 0f, 0f);
        public static readonly Vector NegUnitY = new Vector(0f, -1f, 0f);
        public static readonly Vector NegUnitZ = new Vector(0f, 0f, -1f);

        internal void ReadContent(ContentReader input)
        {
            // Replaces all three components at once from the content stream.
            this.vector = input.ReadVector3();
        }

        public Vector(float x, float y, float z)
        {
            this.vector = new Vector3() { X = x, Y = y, Z = z };
        }

        /// <summary>
        /// Uses the source's components and applies the same division by w as the four-argument
        /// constructor.
        /// </summary>
        public Vector(ref Vector source, float w) : this(source.vector.X, source.vector.Y, source.vector.Z, w)
        {
        }

        public Vector(float x, float y, float z, float w)
        {
            // Divides only when FloatMath treats w as neither zero nor one. With w 2, (4,6,8)
            // becomes (2,3,4). With w near 0 the components stay as given instead of being divided
            // by zero.
            if (!FloatMath.IsZero(w) && !FloatMath.IsOne(w))
            {
                // Takes the reciprocal once, so the three components cost one division and three
                // multiplications.
                w = 1f / w;
                x *= w;
                y *= w;
                z *= w;
            }
            this.vector = new Vector3() { X = x, Y = y, Z = z };
        }

        internal Vector(Vector3 source)
        {
            this.vector = source;
        }

        [ContentSerializerIgnore]
        public float X
        {
            get { return this.vector.X; }
            set { this.vector.X = value; }
        }

        [ContentSerializerIgnore]
        public float Y
        {
            get { return this.vector.Y; }
            set { this.vector.Y = value; }
        }

        [ContentSerializerIgnore]
        public float Z
        {
            get { return this.vector.Z; }
            set { this.vector.Z = value; }
        }

        public float LengthSquared()
        {
            return this.vector.LengthSquared();
        }

        public float Length()
        {
            return this.vector.Length();
        }

        public void Normalize()
        {
            // Leaves a zero vector unchanged; normalizing it would divide by a zero length and
            // give NaN components.
            if (this.LengthSquared() > 0f)
            {
                this.vector.Normalize();
            }
        }

        public void Negate()
        {
            Vector3.Negate(ref this.vector, out this.vector);
        }

        public void Add(ref Vector other)
        {
            Vector3.Add(ref this.vector, ref other.vector, out this.vector);
        }

        public void Subtract(ref Vector other)
        {
            Vector3.Subtract(ref this.vector, ref other.vector, out this.vector);
        }

        public void Multiply(ref Vector other)
        {
            Vector3.Multiply(ref this.vector, ref other.vector, out this.vector);
        }

        public void Scale(float factor)
        {
            Vector3.Multiply(ref this.vector, factor, out this.vector);
        }

        /// <summary>
        /// Because v is passed by value, the operator changes only its own copy, and the caller's
        /// operand is not modified.
        /// </summary>
        public static Vector operator *(Vector v, float factor)
        {
            Vector3.Multiply(ref v.vector, factor, out v.vector);
            return v;
        }

        /// <summary>
        /// Between two vectors, * is the dot product and yields a scalar rather than a vector.
        /// </summary>
        public static float operator *(Vector a, Vector b)
        {
            return Vector3.Dot(a.vector, b.vector);
        }

        /// <summary>
        /// % is the cross product a × b, computed into a's copy and returned.
        /// </summary>
        public static Vector operator %(Vector a, Vector b)
        {
            Vector3.Cross(ref a.vector, ref b.vector, out a.vector);
            return a;
        }

        public static Vector operator -(Vector v)
        {
            Vector3.Negate(ref v.vector, out v.vector);
            return v;
        }

        public static Vector operator +(Vector a, Vector b)
        {
            Vector3.Add(ref a.vector, ref b.vector, out a.vector);
            return a;
        }

        public static Vector operator -(Vector a, Vector b)
        {
            Vector3.Subtract(ref a.vector, ref b.vector, out a.vector);
            return a;
        }

        /// <summary>
        /// All three components must pass FloatMath.ApproxEquals; the first mismatch ends the test.
        /// </summary>
        public bool ApproxEquals(ref Vector other)
        {
            return FloatMath.ApproxEquals(this.vector.X, other.vector.X) && FloatMath.ApproxEquals(this.vector.Y, other.vector.Y) && FloatMath.ApproxEquals(this.vector.Z, other.vector.Z);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector && this.IsEqualTo((Vector) obj);
        }

        public bool IsEqualTo(Vector other)
        {
            return this.ApproxEquals(ref other);
        }

        /// <summary>
        /// Hashes the exact components, while equality is approximate.
        /// </summary>
        public override int GetHashCode()
        {
            return this.vector.GetHashCode();
        }

        public override string ToString()
        {
            return this.vector.ToString();
        }

        /// <summary>
        /// Takes each component's absolute value and stops at the first one reaching Tolerance. For
        /// example, (1e-5, 0, -2e-5) passes X and Y and fails on Z.
        /// </summary>
        internal bool IsZero
        {
            get
            {
                float m;
                if ((m = this.vector.X) < 0f)
                {
                    m = -m;
                }
                if (m >= Tolerance)
                {
                    return false;
                }
                if ((m = this.vector.Y) < 0f)
                {
                    m = -m;
                }
                if (m >= Tolerance)
                {
                    return false;
                }
                if ((m = this.vector.Z) < 0f)
                {
                    m = -m;
                }
                return m < Tolerance;
            }
        }

        /// <summary>
        /// Runs the same test on each component minus one. For example, (1, 1.00001, 1) counts as
        /// one, because 1e-5 is below 1.5e-5.
        /// </summary>
        internal bool IsOne
        {
            get
            {
                float m;
                if ((m = this.vector.X - 1f) < 0f)
                {
                    m = -m;
                }
                if (m >= Tolerance)
                {
                    return false;
                }
                if ((m = this.vector.Y - 1f) < 0f)
                {
                    m = -m;
                }
                if (m >= Tolerance)
                {
                    return false;
                }
                if ((m = this.vector.Z - 1f) < 0f)
                {
                    m = -m;
                }
                return m < Tolerance;
            }
        }
    }
}
