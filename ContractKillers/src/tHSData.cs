/*
 * Holds five score totals and packs them into a fixed 20-byte array.
 */
using System;
using com.zenmetor.shared;

public class tHSData {
	private const int ARRAY_SIZE = 20;
	
	public uint m_checksum = 0;
	public int m_totalScore = 0;
	public int m_totalKills = 0;
	public int m_totalHeadShots = 0;
	public int m_bestHunt = 0;
	
	public byte[] ToByteArray(){
		
		// We need five variables with 4bytes each. 
		byte[] arrayA = System.BitConverter.GetBytes(m_checksum);
		byte[] arrayB = System.BitConverter.GetBytes(m_totalScore);
		byte[] arrayC = System.BitConverter.GetBytes(m_totalKills);
		byte[] arrayD = System.BitConverter.GetBytes(m_totalHeadShots);
		byte[] arrayE = System.BitConverter.GetBytes(m_bestHunt);
		// Each value takes 4 bytes, at offsets 0, 4, 8, 12 and 16, in BitConverter's platform byte
		// order.
		byte[] array = new byte[ARRAY_SIZE];
		
		System.Array.Copy(arrayA, 0, array, 0, 4);
		System.Array.Copy(arrayB, 0, array, 4, 4);
		System.Array.Copy(arrayC, 0, array, 8, 4);
		System.Array.Copy(arrayD, 0, array, 12, 4);
		System.Array.Copy(arrayE, 0, array, 16, 4);

		return array;
	}
	
	/// <summary>
	/// Returns the packed length, which matches ToByteArray's output.
	/// </summary>
	public int GetArrSize(){
		return ARRAY_SIZE;
	}
}
