using System;
using Microsoft.Xna.Framework;
using Support;
namespace com.zenmetor.m3g
{
    /// <summary>
    /// Wraps a Transform2 value; every post* method multiplies onto the right, so the newest
    /// operation applies to vertices first.
    /// </summary>
    public class Transform
    {
        internal Transform2 Matrix;

        public Transform()
        {
            this.Matrix = Transform2.Identity;
        }

        public Transform(Transform transform)
        {
            // Transform2 is assigned by value here, so later changes to either transform do not
            // affect the other.
            this.Matrix = transform.Matrix;
        }

        /// <summary>
        /// Sets the matrix to the identity
        /// </summary>
        public void setIdentity()
        {
            this.Matrix = Transform2.Identity;
        }

        /// <summary>
        /// Sets the matrix equal to another transform
        /// </summary>
        /// <param name="transform">Source transform.</param>
        public void set(Transform transform)
        {
            this.Matrix = transform.Matrix;
        }

        /// <summary>
        /// Sets the contents of this transform to that specified in the argument.
        /// </summary>
        public void set(float[] matrix)
        {
            // Flags are set before the elements are written and recomputed after, so intermediate
            // writes are not treated as a known matrix kind.
            Matrix.SetFlags((byte)1);
            int index = 0;
            // Input is column-major: matrix[0..3] fills column 0, so matrix[4] lands at row 0,
            // column 1.
            for (int column = 0; column < 4; column++)
            {
                for (int row = 0; row < 4; row++)
                {
                    // Reads exactly 16 floats; a shorter array throws IndexOutOfRangeException
                    // part way through the writes.
                    Matrix.SetElement(row, column, matrix[index++]);
                }
            }
            Matrix.UpdateFlags();
        }

        /// <summary>
        /// Copies the contents of this matrix into the argument array.
        /// </summary>
        public void get(float[] matrix)
        {
            // Only the lower bound is checked; extra elements beyond 16 are left untouched.
            if (matrix.Length < 16)
                throw new ArgumentException("matrix.Length");
            Matrix.CopyToArray(matrix);
        }

        public void invert()
        {
            // On a singular matrix this throws, and the flags are not recomputed.
            if (!Matrix.Invert())
                throw new ArithmeticException("uninvertible");
            Matrix.UpdateFlags();
        }
        public void transpose()
        {
            Matrix.Transpose();
        }

        /// <summary>
        /// Postmultiplies this transform by a transform.
        /// </summary>
        public void postMultiply(Transform transform)
        {
            // Applying A then B as this.postMultiply(B) gives this = this * B.
            this.Matrix *= transform.Matrix;
        }

        /// <summary>
        /// Applies a scale.
        /// </summary>
        public void postScale(float sx, float sy, float sz)
        {
            this.Matrix *= new Transform2(sx, sy, sz);
        }

        /// <summary>
        /// Applies a rotation about an arbitrary axis.
        /// </summary>
        public void postRotate(float angle, float ax, float ay, float az)
        {
            Transform2 rotMatrix;
            Vector axis = new Vector(ax, ay, az);
            // Angle is given in degrees and converted to radians before building the rotation.
            new Orientation(MathHelper.ToRadians(angle), axis).ToMatrix(out rotMatrix);
            this.Matrix *= rotMatrix;
        }

        /// <summary>
        /// Applies a rotation specified in quaternion form about an arbitrary axis.
        /// </summary>
        public void postRotateQuat(float qx, float qy, float qz, float qw)
        {
            Orientation quat = new Orientation(qw, qx, qy, qz);
            // Normalized first, so a quaternion such as (0,0,0,2) gives the same rotation as
            // (0,0,0,1).
            quat.Normalize();
            Transform2 rotMatrix;
            quat.ToMatrix(out rotMatrix);
            this.Matrix *= rotMatrix;
        }


        /// <summary>
        /// Applies a translation.
        /// </summary>
        public void postTranslate(float tx, float ty, float tz)
        {
            Vector translate = new Vector(tx, ty, tz);
            this.Matrix *= new Transform2(ref translate);
        }

        /// <summary>
        /// Transforms the vertices contained in an array using the
        /// current transformation matrix.
        /// </summary>
        public void transform(VertexArray input, float[] output, bool W)
        {
            int vertexCount = input.ReadVertexCount();
            int componentCount = input.ReadComponentCount();
            // W true treats inputs as points (w = 1) so translation applies; false treats them as
            // directions (w = 0).
            float w = W ? 1f : 0f;
            int vertex = 0;
            int offset = 0;
            while (vertex < vertexCount)
            {
                // Two-component vertices get z = 0; output receives four floats per vertex, so it
                // needs at least 4 × vertexCount elements.
                this.Matrix.TransformVertex(input.ComponentAt(vertex, 0), input.ComponentAt(vertex, 1),
                    componentCount > 2 ? input.ComponentAt(vertex, 2) : 0f, w, output, offset);
                vertex++;
                offset += 4;
            }
        }

        /// <summary>
        /// Transforms a vector or array of vectors using the transformation defined by this object.
        /// </summary>
        public void transform(float[] vectors)
        {
            // Length is divided by 4 and any trailing 1–3 floats are ignored, e.g. 10 floats
            // transform 2 vectors.
            int count = vectors.Length >> 2;
            int source = 0;
            int target = 0;
            while (count-- > 0)
            {
                // Results overwrite the input in place; source and target advance together.
                this.Matrix.TransformVertex(vectors[source], vectors[source + 1],
                    vectors[source + 2], vectors[source + 3], vectors, target);
                source += 4;
                target += 4;
            }
        }

        internal bool IsAffine()
        {
            // Returns invertibility, not an affinity test.
            return this.Matrix.IsInvertible();
        }
    }
}
