/// <summary>
/// Reads a 16-bit id into the image and a signed palette id, where -1 means none.
/// </summary>
public class SG_Tint
{
	public SG_Image	image;
	public sbyte				paletteID;				// -1 if none
	
	public SG_Tint()
	{
        image = new SG_Image();
        paletteID = -1;
	}
	
	public bool Load(DataInputStream dis)
	{
        image.m_imageID = dis.ReadUInt16();
		paletteID = (sbyte)dis.ReadInt8();

		return !(dis.GetFail());
	}
}
