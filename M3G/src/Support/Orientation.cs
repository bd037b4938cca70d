/*
 * Wraps an XNA quaternion as a rotation value type. It can be built from components, float arrays,
 * axis-angle or a Transform2 matrix, and converted back to axis-angle or a Transform2. Slerp is
 * the core interpolation, SlerpTo writes its result into this instance, and Squad runs three
 * Slerps. Logarithm and Exponentiate convert between a unit quaternion and a W-zero vector of axis
 * times half-angle. SetRelativeTo uses Logarithm to store the difference between two orientations
 * in that form.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace Support
{
    internal struct Orientation
    {
        /// <summary>
        /// The constructor takes W first, so this is w = 1 with a zero vector part, the no-rotation
        /// quaternion.
        /// </summary>
        public static readonly Orientation Identity = new Orientation(1f, 0f, 0f, 0f);

        [ContentSerializer(ElementName = "Quaternion")]
        internal Microsoft.Xna.Framework.Quaternion Value;

        internal void Read(ContentReader reader)
        {
            Value = reader.ReadQuaternion();
        }

        public Orientation(float w, float x, float y, float z)
        {
            Value = new Microsoft.Xna.Framework.Quaternion { W = w, X = x, Y = y, Z = z };
        }

        /// <summary>
        /// The array layout is x, y, z, w, with W taken from index 3, so the array must hold at
        /// least four elements.
        /// </summary>
        public Orientation(float[] values)
        {
            Value = new Microsoft.Xna.Framework.Quaternion { W = values[3], X = values[0], Y = values[1], Z = values[2] };
        }

        /// <summary>
        /// Uses the same x, y, z, w layout starting at offset, so values must hold offset + 4
        /// elements.
        /// </summary>
        public Orientation(float[] values, int offset)
        {
            Value = new Microsoft.Xna.Framework.Quaternion { W = values[offset + 3], X = values[offset], Y = values[offset + 1], Z = values[offset + 2] };
        }

        /// <summary>
        /// The axis is normalized before CreateFromAxisAngle, which expects a unit axis; angle is
        /// in radians.
        /// </summary>
        public Orientation(float angle, Vector axis)
        {
            axis.Normalize();
            Microsoft.Xna.Framework.Quaternion.CreateFromAxisAngle(ref axis.vector, angle, out Value);
        }

        public Orientation(ref Transform2 transform)
        {
            Microsoft.Xna.Framework.Quaternion.CreateFromRotationMatrix(ref transform.Matrix, out Value);
        }

        public float GetW()
        {
            return Value.W;
        }

        public float GetX()
        {
            return Value.X;
        }

        public float GetY()
        {
            return Value.Y;
        }

        public float GetZ()
        {
            return Value.Z;
        }

        /// <summary>
        /// The angle is 2·atan2(|xyz|, w); for w = 0.7071, z = 0.7071 that gives 2·π/4 = π/2 with
        /// axis (0,0,1). When FloatMath.o accepts the length, UnitZ is returned instead of dividing
        /// by it.
        /// </summary>
        public void ToAxisAngle(out Vector axis, out float angle)
        {
            float length = (float)Math.Sqrt(Value.X * Value.X + Value.Y * Value.Y + Value.Z * Value.Z);
            angle = 2f * (float)Math.Atan2(length, Value.W);
            if (FloatMath.o(length))
            {
                axis = Vector.UnitZ;
            }
            else
            {
                axis = new Vector(Value.X, Value.Y, Value.Z);
                axis = axis * (1f / length);
            }
        }

        /// <summary>
        /// left is a struct copy, so writing the product into it leaves the caller's value
        /// unchanged; the result is left·right.
        /// </summary>
        public static Orientation operator *(Orientation left, Orientation right)
        {
            Microsoft.Xna.Framework.Quaternion.Multiply(ref left.Value, ref right.Value, out left.Value);
            return left;
        }

        public static Orientation operator *(Orientation left, float factor)
        {
            Microsoft.Xna.Framework.Quaternion.Multiply(ref left.Value, factor, out left.Value);
            return left;
        }

        /// <summary>
        /// The order is other·this, stored in place, so the other rotation is composed on the left
        /// of the current one.
        /// </summary>
        public void MultiplyBy(ref Orientation other)
        {
            Microsoft.Xna.Framework.Quaternion.Multiply(ref other.Value, ref Value, out Value);
        }

        /// <summary>
        /// A unit quaternion with W equal to ±1 has a zero vector part, so the identity transform
        /// is used without building a matrix.
        /// </summary>
        public void ToMatrix(out Transform2 transform)
        {
            if (Value.W == 1f || Value.W == -1f)
            {
                transform = Transform2.Identity;
            }
            else
            {
                Microsoft.Xna.Framework.Matrix.CreateFromQuaternion(ref Value, out transform.Matrix);
                transform.Flags = 7;
            }
        }

        public void SlerpTo(ref Orientation from, ref Orientation to, float amount)
        {
            Slerp(out this, ref from, ref to, amount);
        }

        /// <summary>
        /// Example: from identity to 90° about Z (w = z = 0.7071), amount 0.5 gives dot 0.7071 and
        /// angle π/4, with both scales sin(π/8)/0.7071 = 0.5412. That yields w = 0.9239, z =
        /// 0.3827, a 45° turn about Z. Amounts of exactly 0 or 1 return an endpoint unchanged.
        /// </summary>
        public static void Slerp(out Orientation result, ref Orientation from, ref Orientation to, float amount)
        {
            if (amount == 0f)
            {
                result = from;
                return;
            }
            if (amount == 1f)
            {
                result = to;
                return;
            }
            float fromW = from.Value.W;
            float fromX = from.Value.X;
            float fromY = from.Value.Y;
            float fromZ = from.Value.Z;
            float toW = to.Value.W;
            float toX = to.Value.X;
            float toY = to.Value.Y;
            float toZ = to.Value.Z;
            float dot = fromW * toW + fromX * toX + fromY * toY + fromZ * toZ;
            float fromScale;
            float toScale;
            // Nearly parallel inputs, or a sine too small to divide by, fall back to a linear
            // blend of the components.
            if (dot < 0.9999f)
            {
                float sinAngle = (float)Math.Sqrt(1f - dot * dot);
                if (Math.Abs(sinAngle) > 0.00003f)
                {
                    float angle = (float)Math.Atan2(sinAngle, dot);
                    fromScale = (float)Math.Sin((1f - amount) * angle) / sinAngle;
                    toScale = (float)Math.Sin(amount * angle) / sinAngle;
                }
                else
                {
                    fromScale = 1f - amount;
                    toScale = amount;
                }
            }
            else
            {
                fromScale = 1f - amount;
                toScale = amount;
            }
            float resultW;
            float resultX;
            float resultY;
            float resultZ;
            resultW = fromW * fromScale + toW * toScale;
            resultX = fromX * fromScale + toX * toScale;
            resultY = fromY * fromScale + toY * toScale;
            resultZ = fromZ * fromScale + toZ * toScale;
            float normScale;
            normScale = resultW * resultW + resultX * resultX + resultY * resultY + resultZ * resultZ;
            // (3 − n)/2 is the first-order approximation of 1/√n near n = 1. For example, n = 0.98
            // gives 1.01 against an exact 1.0102, which pulls the blended result back toward unit
            // length.
            normScale = (3f - normScale) * (float)(1 << 29) / (float)(1 << 30);
            result.Value = new Microsoft.Xna.Framework.Quaternion(resultX, resultY, resultZ, resultW);
            Microsoft.Xna.Framework.Quaternion.Multiply(ref result.Value, normScale, out result.Value);
        }

        public void Normalize()
        {
            Value.Normalize();
        }

        /// <summary>
        /// Slerps the outer pair and the inner pair, then blends them with weight 2t(1−t). That
        /// weight is 0 at both ends and 0.5 at t = 0.5, so the curve passes through q0 at t = 0 and
        /// q3 at t = 1.
        /// </summary>
        public void Squad(ref Orientation q0, ref Orientation q1, ref Orientation q2, ref Orientation q3, float amount)
        {
            Orientation outer;
            Slerp(out outer, ref q0, ref q3, amount);
            Orientation inner;
            Slerp(out inner, ref q1, ref q2, amount);
            this.SlerpTo(ref outer, ref inner, 2f * amount * (1f - amount));
        }

        /// <summary>
        /// Computes inverse(from)·to, normalizes it, then takes the logarithm, leaving the rotation
        /// from one to the other as axis times half-angle with W = 0.
        /// </summary>
        public void SetRelativeTo(ref Orientation from, ref Orientation to)
        {
            Microsoft.Xna.Framework.Quaternion.Inverse(ref from.Value, out Value);
            Value *= to.Value;
            Normalize();
            Logarithm();
        }

        /// <summary>
        /// Inverse of Logarithm: a vector of length L becomes (xyz·sin L / L, cos L). For example,
        /// z = 0.7854 gives z = 0.7071, w = 0.7071. Below the threshold the vector part is kept as
        /// is and W becomes cos L, close to 1.
        /// </summary>
        public void Exponentiate()
        {
            float length = (float)Math.Sqrt(Value.X * Value.X + Value.Y * Value.Y + Value.Z * Value.Z);
            if (length > 0.000015f)
            {
                float scale = (float)Math.Sin((double)length) / length;
                Value.X *= scale;
                Value.Y *= scale;
                Value.Z *= scale;
            }
            Value.W = (float)Math.Cos((double)length);
        }

        /// <summary>
        /// Scales xyz by atan2(len, w)/len, so w = z = 0.7071 becomes z = π/4 = 0.7854, the
        /// half-angle along the axis. W is always cleared, even when the vector part is too short
        /// to rescale.
        /// </summary>
        public void Logarithm()
        {
            float length = (float)Math.Sqrt(Value.X * Value.X + Value.Y * Value.Y + Value.Z * Value.Z);
            if (length > 0.000015f)
            {
                float scale = (float)Math.Atan2(length, Value.W) / length;
                Value.X *= scale;
                Value.Y *= scale;
                Value.Z *= scale;
            }
            Value.W = 0f;
        }

        /// <summary>
        /// Compares components exactly, so q and −q, which give the same rotation, compare unequal.
        /// </summary>
        public bool EqualsExact(ref Orientation other)
        {
            return Value.W == other.Value.W && Value.X == other.Value.X && Value.Y == other.Value.Y && Value.Z == other.Value.Z;
        }

        /// <summary>
        /// Equals and EqualsValue both end in EqualsExact, in line with GetHashCode hashing the
        /// same Value.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj != null && obj is Orientation && EqualsValue((Orientation)obj);
        }

        public bool EqualsValue(Orientation other)
        {
            return EqualsExact(ref other);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
