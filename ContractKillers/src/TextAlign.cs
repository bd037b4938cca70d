/// <summary>
/// Horizontal text alignment: left (the zero default), right or center.
/// </summary>
public enum TextAlign
{
    TEXT_ALIGN_LEFT,
    TEXT_ALIGN_RIGHT,
    TEXT_ALIGN_CENTER
}
