/// <summary>
/// Traversal purposes: draw (0), collide, collision-rect info or bounds.
/// </summary>
public enum SG_TraverseMode
{
    SG_TraverseMode_DRAW,
    SG_TraverseMode_COLLIDE,
    SG_TraverseMode_COLLISION_RECT_INFO,
    SG_TraverseMode_BOUNDS
}
