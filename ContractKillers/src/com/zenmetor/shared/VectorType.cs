namespace com.zenmetor.shared
{
    /// <summary>
    /// A vector value of an animation channel: x, y and z.
    /// </summary>
    public enum VectorType
    {
        COMPONENT_COUNT = 3
    }
}
