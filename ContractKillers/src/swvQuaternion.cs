/// <summary>
/// Quaternion with four float components stored in x, y, z, w order.
/// </summary>
internal struct swvQuaternion 
{
    public float x;
    public float y;
    public float z;
    public float w;
}
