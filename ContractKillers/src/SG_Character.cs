/*
 * Reads one character record: a bit vector sized by the imagesprite count, then a signed
 * sprite-map id, with success taken from the stream's fail flag.
 */
using System;

public class SG_Character
{
	public BitVector imagespriteUseBitVector;
	public Boolean loaded;
	public sbyte spritemapID;   /* -1 if none */
	
	public SG_Character()
	{
        loaded = false;
		spritemapID = -1;
	}
	
	public Boolean Load(DataInputStream dis, ushort imagespriteCount)
	{
		Boolean s = false;
		loaded = false;
		
		imagespriteUseBitVector = new BitVector();
		imagespriteUseBitVector.Init((uint)imagespriteCount, dis);

		spritemapID = dis.ReadInt8();
		s = !(dis.GetFail());
		
		return s;
	}
}
