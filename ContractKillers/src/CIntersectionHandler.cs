/// <summary>
/// Base for collision callbacks; each overload receives the contact point, its normal and the id of
/// the triangle that was hit.
/// </summary>
public abstract class CIntersectionHandler
{
    // A Line intersection supplies the exact intersection point and its normal vector.
    public abstract void OnIntersection(ref CCollision.Line line, ref vec3 hit, ref vec3 normal, int triangleId);
    // A line swept sphere intersection supplies the exact contact point and its normal vector.
    public abstract void OnIntersection(ref CCollision.Sphere sphere, ref vec3 hit, ref vec3 normal, int triangleId);

    /// <summary>
    /// Transform variant of the callback; gets the same hit point, normal and triangle id as the
    /// line and sphere forms.
    /// </summary>
    public abstract void OnIntersection(ref Mat4x4 transform, ref vec3 hit, ref vec3 normal, int triangleId);
    public virtual void Dispose()
    {
    }
}
