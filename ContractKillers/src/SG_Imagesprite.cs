/// <summary>
/// Reads a 16-bit tint id, then the transform byte and then the tag byte, and returns false if the
/// stream failed.
/// </summary>
public class SG_Imagesprite
{
	public ushort tintID;
	public byte tag;
	public byte transform;
	
	public SG_Imagesprite()
	{
		tintID = 0;
        tag = 0;
        transform = SquareTransform.TRANS_NONE;
	}
	
	public bool Load(DataInputStream dis)
	{
		tintID = dis.ReadUInt16();
		transform = dis.ReadUInt8(); 
		tag = dis.ReadUInt8(); 

		return !(dis.GetFail());
	}
}
