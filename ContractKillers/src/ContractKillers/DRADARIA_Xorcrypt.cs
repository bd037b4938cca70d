/*
 * Reversibly scrambles a byte buffer in place. Cipher XORs each byte with a repeating key byte and
 * with the previous output byte, seeded by the XOR of all input bytes, and returns that seed.
 * Decypher undoes this given the same mask.
 */
namespace ContractKillers
{
	public class DRADARIA_XorCrypt
	{
		// do not modify!
		public static string KEY = "XOR_KEY_PLACEHOLDER_XOR_KEY_PLACEHOLDER";
		public static int KEY_LENGTH = 20;
		
		public static int Cipher(byte[] input, int size)
		{
			byte mask = 0;
			int i;
			for(i = 0; i < size; ++i)
			{
				mask ^= input[i];
			}
			
			byte priv_temp = mask;
			for(i = 0; i < size; ++i)
			{	
				input[i] ^= (byte)KEY[i % KEY_LENGTH];
				input[i] ^= priv_temp;
				priv_temp = input[i];
			}
			
			return mask;
		}
		
		public static int Decypher(byte[] input, int size, byte mask)
		{
			byte priv_temp = mask;
			
			for(int i = 0; i < size;++i)
			{
				byte input_save = input[i];
				input[i] ^= priv_temp;
				input[i] ^= (byte)KEY[i % KEY_LENGTH];
				priv_temp = input_save;
			}
			
			return 0;
		}
	}
}
