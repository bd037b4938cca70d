/// <summary>
/// Reads a 16-bit byte count and then that many raw bytes; a zero count succeeds without reading
/// and leaves bytes null.
/// </summary>
public class SG_Palette
{
	public ushort byteCount;
	public byte[] bytes;
	
	public SG_Palette()
	{
        byteCount = 0;
		bytes = null;
	}
	
	public bool Load(DataInputStream dis)
	{
		bool s = false;
		byteCount = dis.ReadUInt16();
		if(byteCount > 0)
		{
			bytes = new byte[byteCount];
			if(bytes != null)
			{
				dis.Read(bytes, byteCount);
			}
			s = !(dis.GetFail());
		}
		else
		{
			s = true;
		}
		
		return s;
	}
};
