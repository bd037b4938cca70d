namespace com.zenmetor.shared
{
    /// <summary>
    /// Vector 4
    /// </summary>
    public struct vec4
    {
        /// <summary>
        /// first component of the vector
        /// </summary>
        public float x;
        /// <summary>
        /// second component of the vector
        /// </summary>
        public float y;
        /// <summary>
        /// third component of the vector
        /// </summary>
        public float z;
        /// <summary>
        /// fourth component of the vector
        /// </summary>
        public float w;

        /// <summary>
        /// Constructor with all float values initialized to val
        /// </summary>
        /// <param name="val">the value to initialize this vector</param>
        public vec4(float val) { x = y = z = w = val; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ax">x-coordinate of the vector</param>
        /// <param name="ay">y-coordinate of the vector</param>
        /// <param name="az">z-coordinate of the vector</param>
        /// <param name="aw">w-coordinate of the vector</param>
        public vec4(float ax, float ay, float az, float aw) { x = ax; y = ay; z = az; w = aw; }

        /// <summary>
        /// Returns the float value at the index
        /// </summary>
        /// <param name="i">the index</param>
        /// <returns>the value at the specified index</returns>
        public float At(int i) { return this[i]; }

        /// <summary>
        /// Set the float value at the index
        /// </summary>
        /// <param name="i">the index</param>
        /// <param name="f">the value to set</param>
        public void Set(int i, float f) { this[i] = f; }

        /// <summary>
        /// Gets/sets the element of the vector at specified index
        /// </summary>
        /// <param name="idx">the index</param>
        /// <returns>the value of the given index</returns>
        public float this[int idx]
        {
            // Indices 0 to 2 pick x, y and z; any other index, including negative ones, reads w.
            get { return idx == 0 ? x : idx == 1 ? y : idx == 2 ? z : w; }
            set
            {
                // Any index other than 0 to 2 writes w.
                if (idx == 0) { x = value; }
                else if (idx == 1) { y = value; }
                else if (idx == 2) { z = value; }
                else { w = value; }
            }
        }
    }
}
