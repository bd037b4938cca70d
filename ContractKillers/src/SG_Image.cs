using com.zenmetor.shared;

/// <summary>
/// An image of a sprite set, by its id in the set. Its surface is the image resource
/// "&lt;set name&gt;_IMG_&lt;id&gt;", there while a character that draws it is loaded.
/// </summary>
public class SG_Image
{
	public ushort m_imageID;
	public ICRenderSurface m_surface;
}
