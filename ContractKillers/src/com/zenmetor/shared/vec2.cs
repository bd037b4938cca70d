namespace com.zenmetor.shared
{
    /// <summary>
    /// Vector2 class.
    /// </summary>
    public struct vec2
    {
        /// <summary>
        /// x coordinate
        /// </summary>
        public float x;
        /// <summary>
        /// y coordinate
        /// </summary>
        public float y;

        /// <summary>
        /// Constructor with one float initialization.
        /// </summary>
        /// <param name="val">the value to initialize the x and y coordinates of the vector.</param>
        public vec2(float val) { x = y = val; }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ax">x coordinate</param>
        /// <param name="ay">y coordinate</param>
        public vec2(float ax, float ay) { x = ax; y = ay; }

        /// <summary>
        /// Constructor using a 3D point
        /// </summary>
        /// <param name="p">3D point to use for initializing the values</param>
        public vec2(vec3 p) { x = p.x; y = p.y; }

        /// <summary>
        /// Returns the float value at the given index
        /// </summary>
        /// <param name="i">the index</param>
        /// <returns>the float value at the given index</returns>
        public float At(int i) { return this[i]; }

        /// <summary>
        /// Sets the value at the specified index
        /// </summary>
        /// <param name="i">the index</param>
        /// <param name="f">the float to set the value at the given index</param>
        public void Set(int i, float f) { this[i] = f; }

        /// <summary>
        /// Add a given vector
        /// </summary>
        /// <param name="b">the vector to add.</param>
        /// <returns>A vector that is sum of this vector and the vector b.</returns>
        public vec2 Add(vec2 b) { return new vec2(x + b.x, y + b.y); }

         /// <summary>
        /// Add a given value to both coordinates.
        /// </summary>
        /// <param name="b">the value to add.</param>
        /// <returns>A vector that is sum of this vector on adding b to both coordinates.</returns>
        public vec2 Add(float b) { return new vec2(x + b, y + b); }

        /// <summary>
        /// Subtract a given vector
        /// </summary>
        /// <param name="b">the vector to subtract.</param>
        /// <returns>A vector that results from subtracting the vector b from this vector.</returns>
        public vec2 Sub(vec2 b) { return new vec2(x - b.x, y - b.y); }

         /// <summary>
        /// Subtract a given value from both coordinates.
        /// </summary>
        /// <param name="b">the value to subtract.</param>
        /// <returns>A vector that is a result of subtraction of value b from this vector.</returns>
        public vec2 Sub(float b) { return new vec2(x - b, y - b); }

        /// <summary>
        /// Multiply by a given vector
        /// </summary>
        /// <param name="b">the vector to multiply.</param>
        /// <returns>A vector that results from multiplying this vector with the vector b.</returns>
        public vec2 Mul(vec2 b) { return new vec2(x * b.x, y * b.y); }

        /// <summary>
        /// Multiply with given float value.
        /// </summary>
        /// <param name="b">the float value to multiply.</param>
        /// <returns>A vector that results from multiplying this vector with the value b.</returns>
        public vec2 Mul(float b) { return new vec2(x * b, y * b); }

        /// <summary>
        /// Divide by a given vector
        /// </summary>
        /// <param name="b">the vector to divide.</param>
        /// <returns>A vector that results from dividing this vector with the vector b.</returns>
        public vec2 Div(vec2 b) { return new vec2(x / b.x, y / b.y); }

        /// <summary>
        /// Divide by a given float value
        /// </summary>
        /// <param name="b">the float value to divide by.</param>
        /// <returns>A vector that results from this vector dividied by the value b.</returns>
        public vec2 Div(float b) { b = 1f / b; return new vec2(x * b, y * b); }

        /// <summary>
        /// Returns dot product.
        /// </summary>
        /// <param name="b">The vector we need to calc the dot product with</param>
        /// <returns>The dot product of the two vectors.</returns>
        public float Dot(vec2 b) { return (x * b.x) + (y * b.y); }

        /// <summary>
        /// 1/Length.
        /// </summary>
        /// <returns>1/length of the vector.</returns>
        public float InvLen() { return MathLib.InvSqrt(Dot(this)); }

        /// <summary>
        /// Returns the length of the vector.
        /// </summary>
        /// <returns>the length of the vector.</returns>
        public float Len() { return MathLib.Sqrt(Dot(this)); }

        /// <summary>
        /// Returns the square of the length of the vector.
        /// </summary>
        /// <returns>the square of the length of the vector.</returns>
        public float SqrLen() { return Dot(this); }

        /// <summary>
        /// Returns a normalizad version of this vector.
        /// </summary>
        /// <returns>the normalized version of this vector with the length 1</returns>
        public vec2 Norm() { return Mul(InvLen()); }

        /// <summary>
        /// Calculates the length of the vector and computes a vector normalized to length 1.
        /// </summary>
        /// <param name="dir">Vector receiving the normalized values.</param>
        /// <returns>the length of the original vector.</returns>
        public float LenNorm(ref vec2 dir)
        {
            // One sqrt serves both the normalization and the returned length: sqrLen * (1 / len) =
            // len.
            float sqrLen = Dot(this);
            float invLen = MathLib.InvSqrt(sqrLen);
            dir.x = x * invLen;
            dir.y = y * invLen;
            return (sqrLen * invLen);
        }

        /// <summary>
        /// Returns a vector with componentwise minimum of both coordinates of this vector and given vector.
        /// </summary>
        /// <param name="b">the vector to get the componentwise minimum.</param>
        /// <returns>a vector containing componentwise minimum of both coordinates.</returns>
        public vec2 Min(vec2 b) { return new vec2(MathLib.Min(x, b.x), MathLib.Min(y, b.y)); }

        /// <summary>
        /// Returns a vector with componentwise maximum of both coordinates of this vector and given vector.
        /// </summary>
        /// <param name="b">the vector to get the componentwise maximum.</param>
        /// <returns>a vector containing componentwise maximum of both coordinates.</returns>
        public vec2 Max(vec2 b) { return new vec2(MathLib.Max(x, b.x), MathLib.Max(y, b.y)); }

        /// <summary>
        /// Negate the vector
        /// </summary>
        /// <returns>the negative of the vector</returns>
        public vec2 Neg() {return new vec2 (-x, -y);}

        /// <summary>
        /// Gets/sets the component at the specified index
        /// </summary>
        /// <param name="idx">the index</param>
        /// <returns>the float at the specified index</returns>
        public float this[int idx]
        {
            // Any index other than 0 reads y.
            get { return idx == 0 ? x : y; }
            // Any index other than 0 writes y.
            set { if (idx == 0) { x = value; } else { y = value; } }
        }
    }
}
