/*
 * Reads single pixels from a palette-indexed bitmap described by BMP file and info header fields.
 * GetPixelARGB turns a top-down coordinate into a position in the bottom-up pixel data and unpacks
 * the index for the bit depth given in the info header. It then returns the palette colour at that
 * index.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using com.zenmetor.shared;

//-----------------------
public class BitmapFileHeader
{
	public ushort bfType;
	public uint   bfSize;
	public ushort bfReserved1;
	public ushort bfReserved2;
	public uint   bOffBits;
}
//-----------------------
public class BitmapInfoHeader
{
	public uint biSize;
	public int  biWidth;
	public int  biHeight;
	public ushort biPlanes;
	public ushort biBitCount;
	public uint biCompression;
	public uint biSizeImage;
	public int  biXPelsPerMeter;
	public int  biYPelsPerMeter;
	public uint biClrUsed;
	public uint biClrImportant;
}
//-----------------------
public class CBitmapLoader
{
	private BitmapFileHeader m_header = new BitmapFileHeader();
	private BitmapInfoHeader m_info_header = new BitmapInfoHeader();

	/// <summary>
	/// Packed palette indices with rows stored bottom-up, addressed as one run of pixels with no
	/// padding between rows.
	/// </summary>
	private byte[] m_data;
	/// <summary>
	/// Colours looked up by the indices unpacked from m_data.
	/// </summary>
	private uint[] m_palette;

	public CBitmapLoader(CArrayInputStream ais)
		:base()
	{
		m_data = null;
		m_palette = null;
                
		Load(ais);
	}

	public void Dispose()
	{

		m_data = null;
		m_palette = null;
        
    	}

	public uint GetPixelARGB (uint x, uint y)
	{
		// Rows are stored bottom-up, so with biHeight 100 the top row y = 0 reads stored row 99.
		y = (uint)(m_info_header.biHeight - y - 1);

		uint result = 0;
		// Pixel position counted from the start of the data, e.g. width 16, x 3 and flipped y 2
		// give 35.
		Int32 offset = (Int32)(y * m_info_header.biWidth + x);

		switch(m_info_header.biBitCount){
        	        	
		case 1: //0x01:
		{
			// Eight pixels per byte, taken from the low bit up: offset 10 is bit 2 of byte 1.
			int byte_index = (int) offset >> 3;
			int bit_index = (int) offset & 7;
						
			int data_22_22_index = (m_data[byte_index] >> bit_index) & 1;
			result = this.m_palette[data_22_22_index];
			break;
			}
		case 2: // 0x03:
		{
			int byte_index = (int) (offset >> 2);
			// Four pixels per byte, two bits each: offset 5 reads bits 2 and 3 of byte 1.
			int bit_index = (((int) offset) & 3) * 2;
					            
			int data_22_22_index = (m_data[byte_index] >> bit_index) & 3;
			result = m_palette[data_22_22_index];

			break;
		}

		case 4: // 0x0F:
		{
			int byte_index = (int) (offset >> 1);
			// Two pixels per byte: even offsets use the low nibble and odd offsets the high one,
			// masked on the next line.
			int bit_index = (((int)offset & 1) == 0) ? m_data[byte_index] : (m_data[byte_index] >> 4);
						
			int data_22_22_index = bit_index & 15;
			result = m_palette[data_22_22_index];

			break;
		}

		case 8: // 0xFF:
			result = m_palette[m_data[((int)offset)]];
			break;
			
		// Depth 3, like any depth with no case, leaves the result at 0.
		case 3:
			break;
		}

		return result;
	}


	private bool Load(CArrayInputStream ais)
	{
            throw new NotImplementedException("Probably shouldn't load bitmaps in an XNA project!");
	}

	/// <summary>
	/// Palette size for a bit depth; any depth not listed gives 0.
	/// </summary>
	private static int GetColorsCount(int bitsCount)
	{
		switch(bitsCount)
		{
		case 1:
			return 1;
		
		case 2:
			return 4;
		
		case 4:
			return 16;
		
		case 8:
			return 256;
		
		case 16:
			return 65536;
		
		default: return 0;
		}
	}
}
