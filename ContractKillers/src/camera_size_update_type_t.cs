/// <summary>
/// Chooses whether a camera update sets new size, width or height.
/// </summary>
public enum camera_size_update_type_t
{
    CAMERA_NEW_SIZE,
    CAMERA_SET_WIDTH,
    CAMERA_SET_HEIGHT
}
