/// <summary>
/// Reads a 32-bit color, a 16-bit width and height, and a tag byte; color stays -1 until it is
/// loaded.
/// </summary>
public class SG_Rectsprite
{
	public int color;
	public ushort width, height;
	public byte tag;
	
	public SG_Rectsprite()
	{
		color = -1;
        width = 0;
        height = 0;
        tag = 0; 
	}
	
	public bool Load(DataInputStream dis)
	{
		color = dis.ReadInt32();
		width = dis.ReadUInt16();
		height = dis.ReadUInt16();
		tag = (byte)dis.ReadInt8(); 

		return !(dis.GetFail());
	}
}
