using com.zenmetor.shared;

/// <summary>
/// Vector 3.
/// </summary>
public struct vec3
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
    /// z coordinate
    /// </summary>
    public float z;

    /// <summary>
    /// Constructor with all coordinates initialized to val.
    /// </summary>
    public vec3(float val) { x = y = z = val; }

    /// <summary>
    /// Constructor
    /// </summary>
    public vec3(float ax, float ay, float az) { x = ax; y = ay; z = az; }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    public vec3(vec3 v) { x = v.x; y = v.y; z = v.z; }

    public float At(int i) { return this[i]; }

    public void Set(int i, float f) { this[i] = f; }

    public vec3 Add(vec3 b) { return new vec3(x + b.x, y + b.y, z + b.z); }
    public vec3 Add(float b) { return new vec3(x + b, y + b, z + b); }
    public vec3 Sub(vec3 b) { return new vec3(x - b.x, y - b.y, z - b.z); }
    public vec3 Sub(float b) { return new vec3(x - b, y - b, z - b); }
    public vec3 Mul(vec3 b) { return new vec3(x * b.x, y * b.y, z * b.z); }
    public vec3 Mul(float b) { return new vec3(x * b, y * b, z * b); }
    public vec3 Div(float b) { b = 1f / b; return new vec3(x * b, y * b, z * b); }

    public float Dot(vec3 b) { return (x * b.x) + (y * b.y) + (z * b.z); }

    /// <summary>
    /// Cross product, right-handed: X cross Y gives Z.
    /// </summary>
    public vec3 Cross(vec3 b) { return new vec3(y * b.z - z * b.y, z * b.x - x * b.z, x * b.y - y * b.x); }

    public float InvLen() { return MathLib.InvSqrt(Dot(this)); }
    public float Len() { return MathLib.Sqrt(Dot(this)); }
    public float SqrLen() { return Dot(this); }

    /// <summary>
    /// Returns a normalized copy; this vector is unchanged.
    /// </summary>
    public vec3 Norm() { return Mul(InvLen()); }

    public vec3 Neg() { return new vec3(-x, -y, -z); }

    public vec3 Min(vec3 b) { return new vec3(MathLib.Min(x, b.x), MathLib.Min(y, b.y), MathLib.Min(z, b.z)); }
    public vec3 Max(vec3 b) { return new vec3(MathLib.Max(x, b.x), MathLib.Max(y, b.y), MathLib.Max(z, b.z)); }

    /// <summary>
    /// Snaps a nearly axis-aligned unit normal to the exact axis. Returns true if it changed the vector.
    /// </summary>
    public bool FixDegenerateNormal()
    {
        if (x == 0f)
        {
            if (y == 0f)
            {
                if (z > 0f) { if (z != 1f) { z = 1f; return true; } }
                else { if (z != -1f) { z = -1f; return true; } }
                return false;
            }
            else if (z == 0f)
            {
                if (y > 0f) { if (y != 1f) { y = 1f; return true; } }
                else { if (y != -1f) { y = -1f; return true; } }
                return false;
            }
        }
        else if (y == 0f)
        {
            if (z == 0f)
            {
                if (x > 0f) { if (x != 1f) { x = 1f; return true; } }
                else { if (x != -1f) { x = -1f; return true; } }
                return false;
            }
        }
        if (MathLib.Abs(x) == 1f)
        {
            if (y != 0f || z != 0f) { y = z = 0f; return true; }
            return false;
        }
        else if (MathLib.Abs(y) == 1f)
        {
            if (x != 0f || z != 0f) { x = z = 0f; return true; }
            return false;
        }
        else if (MathLib.Abs(z) == 1f)
        {
            if (x != 0f || y != 0f) { x = y = 0f; return true; }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Gets/sets the component at the index; any index other than 0 and 1 is z.
    /// </summary>
    public float this[int idx]
    {
        get { return idx == 0 ? x : idx == 1 ? y : z; }
        set
        {
            if (idx == 0) { x = value; }
            else if (idx == 1) { y = value; }
            else { z = value; }
        }
    }

    public static vec3 operator +(vec3 a, vec3 b) { return a.Add(b); }
    public static vec3 operator -(vec3 a, vec3 b) { return a.Sub(b); }
    public static vec3 operator -(vec3 a) { return a.Neg(); }
    public static vec3 operator *(vec3 a, float b) { return a.Mul(b); }
    public static vec3 operator *(float a, vec3 b) { return b.Mul(a); }
    public static vec3 operator /(vec3 a, float b) { return a.Div(b); }

    public static explicit operator swvVector3D(vec3 v) { return new swvVector3D(v.x, v.y, v.z); }
}
