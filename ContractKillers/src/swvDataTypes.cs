public struct swvVector3D
{
    public swvVector3D(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    // Will throw an exception unless len(array) >= 3
    public swvVector3D(float[] array)
    {
        x = array[0];
        y = array[1];
        z = array[2];
    }

    public static explicit operator float[] (swvVector3D v)
    {
        float[] array = { v.x, v.y, v.z };
        return array;
    }

    // Will only use elements 0 - 2, and will throw an exception if less than 3 are
    // provided.
    public static explicit operator swvVector3D(float[] array)
    {
        swvVector3D v = new swvVector3D(array);
        return v;
    }

    /// <summary>
    /// Copies x, y and z into a new vec3.
    /// </summary>
    public static implicit operator vec3(swvVector3D v) {
        vec3 v2 = new vec3(v.x, v.y, v.z);
        return v2;
    }

    public float x, y, z;
};

/// <summary>
/// Stored as an angle followed by an axis; the float array keeps that order, angle first.
/// </summary>
public struct swvOrientation
{
    public static explicit operator float[] (swvOrientation o)
    {
        float[] array = {o.angle, o.axis.x, o.axis.y, o.axis.z};
        return array;
    }

    // Will throw an exception if len(f) < 4
    public static explicit operator swvOrientation(float[] f)
    {
        swvOrientation o = new swvOrientation();
        o.angle = f[0];
        o.axis.x = f[1];
        o.axis.y = f[2];
        o.axis.z = f[3];
        return o;
    }

    public float angle;
    public swvVector3D axis;
};
